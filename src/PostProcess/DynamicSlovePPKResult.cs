/*
 * Collects the results of one dynamic PPK-type solve: a residual list, per-period solutions and
 * per-epoch RTK solutions. UpdatePeriodResult and UpdateRTKResult merge new items into their lists
 * by time, overwriting a matching entry in place or appending it. Serialization follows the base
 * pattern: WriteObjectData adds three keys after SolveMode, and the serialization constructor
 * reads them after base(info, context) has read SolveMode.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// 动态事后处理单点解或是精密单点解算结果
    /// 单点解或是精密单点解时采用直接计算静态解算时段的方式,GoResults数组未用到
    /// </summary>
    [Serializable]
    public class DynamicSlovePPKResult:DynamicSloveBaseResult
    {
        public ResidualList Reslist = new ResidualList();
        /// <summary>
        /// 解算结果
        /// </summary>
        public List<OnePeriodResult> PeriodResults=new List<OnePeriodResult>();
        /// <summary>
        /// 解算结果
        /// </summary>
        public List<OneRTKResult> GoResults = new List<OneRTKResult>();

        public DynamicSlovePPKResult()
        { }
        #region 序列化与反序列化
        public DynamicSlovePPKResult(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // All three keys are required here. A stream lacking any of them makes GetValue throw
            // a SerializationException, and this class does not catch it.
            Reslist = (ResidualList)info.GetValue("Reslist", typeof(ResidualList));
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
        /// Works as an upsert keyed on the time span. The first entry whose StTime and EndTime both
        /// equal the new one's is overwritten at the same index, so the list keeps insertion order
        /// and never holds two results for one span added through this method.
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
            // i reaches Count only when the loop finished without a break, which means no match.
            // For example, with periods [t1–t2, t3–t4], a new t3–t4 result replaces index 1, while
            // a t3–t5 result is appended at index 2.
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
            // Uses the same upsert pattern, keyed on the epoch time Gt alone; this is the same
            // test that OneRTKResult.Equals applies.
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
