/*
 * Collects the results of a moving-baseline stop-and-go solve: a residual list, per-period
 * solutions and per-epoch RTK solutions. UpdatePeriodResult merges periods by start and end time,
 * and UpdateRTKResult merges epochs by Gt. Each replaces a match in place or appends.
 * Serialization follows the base pattern, and the key names match those of the PPK result class.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// 动基线停走运动模式事后处理解算结果
    /// </summary>
    [Serializable]
    public class DynamicSloveStopAndGoResult:DynamicSloveBaseResult
    {
        public ResidualList Reslist = new ResidualList();
        /// <summary>
        /// 解算结果
        /// </summary>
        public List<OnePeriodResult> PeriodResults=new List<OnePeriodResult>();
        /// <summary>
        /// 解算结果
        /// </summary>
        public List<OneRTKResult> GoResults=new List<OneRTKResult>();

        public DynamicSloveStopAndGoResult()
        { }
        #region 序列化与反序列化
        public DynamicSloveStopAndGoResult(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Reslist = (ResidualList)info.GetValue("Reslist", typeof(ResidualList));
            // PeriodResults and GoResults are required keys here, unlike the lenient list reading
            // in DynamicSloveRTDResult. A stream without either one throws a
            // SerializationException.
            PeriodResults = (List<OnePeriodResult>)info.GetValue("PeriodResults", typeof(List<OnePeriodResult>));
            GoResults = (List<OneRTKResult>)info.GetValue("GoResults", typeof(List<OneRTKResult>));
        }

        protected override void WriteObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext cxt)
        {
            info.AddValue("Reslist", Reslist);
            info.AddValue("PeriodResults", PeriodResults);
            info.AddValue("GoResults", GoResults);
        }

        #endregion
        #region 收集解算结果的方法
        /// <summary>
        /// Upserts by time span. Only the first entry whose StTime and EndTime both equal the new
        /// result's is overwritten, and it keeps its position, so list order stays insertion order.
        /// </summary>
        public void UpdatePeriodResult(OnePeriodResult onePeResult)
        {
            int i;
            for (i = 0; i < PeriodResults.Count; i++)
            {
                if (PeriodResults[i].StTime.Equals(onePeResult.StTime) && PeriodResults[i].EndTime.Equals(onePeResult.EndTime))
                {
                    PeriodResults[i] = onePeResult;
                    break;
                }
            }
            // Reached with i == Count only when the loop ran without a break. For example, a list
            // holding t1–t2 gets a t1–t3 result appended at index 1, while another t1–t2 result
            // replaces index 0.
            if (i == PeriodResults.Count)
            {
                PeriodResults.Add(onePeResult);
            }
        }
        /// <summary>
        /// 当新的历元解得到后调用此函数收集结果,
        /// </summary>
        /// <param name="oneRResult"></param>
        public void UpdateRTKResult(OneRTKResult oneRResult)
        {
            // Matches on the epoch time Gt alone, so a later solution for the same epoch
            // overwrites the earlier one in place instead of being appended.
            int i;
            for (i = 0; i < GoResults.Count; i++)
            {
                if (GoResults[i].Gt.Equals(oneRResult.Gt))
                {
                    GoResults[i] = oneRResult;
                    break;
                }
            }
            if (i == GoResults.Count)
            {
                GoResults.Add(oneRResult);
            }
        }
        #endregion
    }
}
