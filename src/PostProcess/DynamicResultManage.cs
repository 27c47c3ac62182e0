/*
 * Holds the outcome of one dynamic post-processing job: the solve mode, two status flags and an
 * ordered list of result objects. The list elements may be any DynamicSloveBaseResult subclass.
 * GetLastResult reads the newest entry. The ISerializable members store all four values under
 * fixed string keys, so the key names in the constructor and in GetObjectData must stay identical.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// 动态事后处理GPSData类型的结果管理类
    /// </summary>
    [Serializable]
    public class DynamicResultManage : ISerializable
    {
        public DynamicSloveMode SolveMode;

        /// <summary>
        /// 是否已经解算过了
        /// </summary>
        public bool IsHaveSolved = false;
        /// <summary>
        /// 该解是否正确
        /// </summary>
        public bool IsSolveCorrect = false;

        /// <summary>
        /// 动态解算结果，一次解算存储一个结果
        /// </summary>
        public List<DynamicSloveBaseResult> DynamicResultList = new List<DynamicSloveBaseResult>();
        public DynamicResultManage()
        { }
        /// <summary>
        /// 返回动态计算的最后一个结果，没有则返回null
        /// </summary>
        /// <returns></returns>
        public DynamicSloveBaseResult GetLastResult()
        {
            // An empty list returns null instead of throwing an index error, so callers must check
            // for null; otherwise the element at Count - 1 is returned.
            if (DynamicResultList.Count == 0)
                return null;
            else
                return DynamicResultList[DynamicResultList.Count - 1];
        }

        #region 序列化与反序列化
        public DynamicResultManage(SerializationInfo info, StreamingContext context)
        {
            // If the SolveMode key is missing or cannot be read, the exception is swallowed and
            // SolveMode keeps its default enum value. The three keys read below are still required
            // and throw when absent.
            try
            {
                SolveMode = (DynamicSloveMode)info.GetValue("SolveMode", typeof(DynamicSloveMode));
            }
            catch (Exception)
            {
            }
            IsHaveSolved = info.GetBoolean("IsHaveSolved");
            IsSolveCorrect = info.GetBoolean("IsSolveCorrect");
            // The formatter rebuilds each element through the serialization constructor of its own
            // runtime type, so the list can mix RTD, PPK and stop-and-go results.
            DynamicResultList = (List<DynamicSloveBaseResult>)info.GetValue("DynamicResultList", typeof(List<DynamicSloveBaseResult>));
        }
        /// <summary>
        /// 将数据添加到序列化信息中
        /// </summary>
        /// <param name="info">序列化的数据保存在SerializationInfo 对象的键值对中，而且可以从中获得此键值</param>
        /// <param name="context">流化的目标</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("SolveMode", SolveMode);
            info.AddValue("IsHaveSolved", IsHaveSolved);
            info.AddValue("IsSolveCorrect", IsSolveCorrect);
            info.AddValue("DynamicResultList", DynamicResultList);
        }
        #endregion
    }
}
