/*
 * Collects the results of one dynamic RTD solve: a residual list, per-period solutions and
 * per-epoch OneEpochResult solutions. The two Update methods merge new items into their lists by
 * time, overwriting a matching entry in place or appending it. Serialization follows the base
 * pattern, but the two lists are read leniently, so data written without them still loads with
 * empty lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// 动态事后处理RTD单点解算结果
    /// </summary>
    [Serializable]
    public class DynamicSloveRTDResult:DynamicSloveBaseResult
    {
        public ResidualList Reslist = new ResidualList();
        /// <summary>
        /// 解算结果
        /// </summary>
        public List<OnePeriodResult> PeriodResults=new List<OnePeriodResult>();
        /// <summary>
        /// 历元的RTD结果
        /// </summary>
        public List<OneEpochResult> EpochResults = new List<OneEpochResult>();

        public DynamicSloveRTDResult()
        { }
        #region 序列化与反序列化
        public DynamicSloveRTDResult(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Reslist = (ResidualList)info.GetValue("Reslist", typeof(ResidualList));
            // Both lists share one try block. If PeriodResults is missing, EpochResults is skipped
            // as well, and both stay the empty lists from their initializers. If only EpochResults
            // is missing, PeriodResults loads and EpochResults stays empty. Reslist is read
            // outside the block and remains required.
            try
            {
                PeriodResults = (List<OnePeriodResult>)info.GetValue("PeriodResults", typeof(List<OnePeriodResult>));
                EpochResults = (List<OneEpochResult>)info.GetValue("EpochResults", typeof(List<OneEpochResult>));
            }
            catch (Exception)
            {
            }
        }

        protected override void WriteObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext cxt)
        {
            info.AddValue("Reslist", Reslist);
            info.AddValue("PeriodResults", PeriodResults);
            info.AddValue("EpochResults", EpochResults);
        }

        #endregion
        #region 收集解算结果的方法
        /// <summary>
        /// Replaces the first entry whose StTime and EndTime both match, keeping its index;
        /// otherwise the result is appended. Recomputing an unchanged period therefore never adds a
        /// duplicate through this method.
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
            if (i == PeriodResults.Count)
            {
                PeriodResults.Add(onePeResult);
            }
        }

        /// <summary>
        /// 当新的历元解得到后调用此函数收集结果,
        /// </summary>
        /// <param name="oneRTDEresult"></param>
        public void UpdateRTDEpochResult(OneEpochResult oneRTDEresult)
        {
            int i;
            // Epochs are matched with GPStime.Equals on Gt only; the position values play no part
            // in the match.
            for (i = 0; i < EpochResults.Count; i++)
            {
                if (EpochResults[i].Gt.Equals(oneRTDEresult.Gt))
                {
                    EpochResults[i] = oneRTDEresult;
                    break;
                }
            }
            // i equals Count only when no epoch time matched. For example, with entries at epochs
            // e1 and e2, a result for e2 overwrites index 1, and a result for e3 becomes index 2.
            if (i == EpochResults.Count)
            {
                EpochResults.Add(oneRTDEresult);
            }
        }
        #endregion
    }
}
