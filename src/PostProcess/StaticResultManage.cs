/*
 * Keeps the outcome of a static post-processing solve: status flags, quality figures with their
 * limits, and a list of float and fixed results tagged with a StaticSloveMode. The lookup helpers
 * scan StaticResultList by runtime type and mode, some from the front and some from the back. When
 * a mode appears more than once, which entry a method returns or removes therefore depends on the
 * method. The whole object, list included, is saved and loaded through ISerializable.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
namespace PostProcess
{
    /// <summary>
    /// 静态后处理解算结果
    /// </summary>
    [Serializable]
    public class StaticResultManage : ISerializable
    {
        /// <summary>
        /// 质量评定标准
        /// </summary>
        public int QcStandard = 2;
        public StaticSloveMode SolveMode;
        /// <summary>
        /// 是否已经解算
        /// </summary>
        public bool IsHaveSolved;
        public bool IsSolveCorrect;
        /// <summary>
        /// IsOnlyBeidouData is not written by GetObjectData, so it is false after loading.
        /// </summary>
        public bool IsOnlyBeidouData;
        public bool IsEligible;
        public List<StaticSloveBaseResult> StaticResultList = new List<StaticSloveBaseResult>();
        /// <summary>
        /// Each figure sits beside a matching limit field (ratio/ratiolimit,
        /// StdLength/StdLengthlimit and so on). This class only stores them and compares nothing
        /// itself.
        /// </summary>
        public double ratio, ratiolimit, FCB, FCBLimitMax, StdLength, StdLengthlimit, Stdpos, Stdposlimit, StdposHorizontal, StdposHorizontallimit, StdposVertical, StdposVerticallimit;
        public StaticResultManage()
        {

        }

        /// <summary>
        /// Scans from the front and returns the first float result whose SolveMode equals solvMode.
        /// Returns null when none matches or the list is empty.
        /// </summary>
        public StaticSloveFloatResult GetFloatResult(StaticSloveMode solvMode)
        {
            int i = 0;
            StaticSloveFloatResult ret = null;
            for (i = 0; i < StaticResultList.Count; i++)
            {
                if (StaticResultList[i] is StaticSloveFloatResult && StaticResultList[i].SolveMode == solvMode)
                {
                    ret = (StaticSloveFloatResult)StaticResultList[i];
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Scans from the back and removes only the last matching float result; any earlier entry
        /// for the same mode stays in the list.
        /// </summary>
        public void RemoveFloatResult(StaticSloveMode solvMode)
        {
            int i = 0;
            for (i = StaticResultList.Count - 1; i >= 0; i--)
            {
                if (StaticResultList[i] is StaticSloveFloatResult && StaticResultList[i].SolveMode == solvMode)
                {
                    StaticResultList.RemoveAt(i);
                    break;
                }
            }
        }
        /// <summary>
        /// Works like RemoveFloatResult but for fixed results: at most one removal, taken from the
        /// end.
        /// </summary>
        public void RemoveFixedResult(StaticSloveMode solvMode)
        {
            int i = 0;
            for (i = StaticResultList.Count - 1; i >= 0; i--)
            {
                if (StaticResultList[i] is StaticSloveFixedResult && StaticResultList[i].SolveMode == solvMode)
                {
                    StaticResultList.RemoveAt(i);
                    break;
                }
            }
        }

        /// <summary>
        /// Unlike GetFloatResult, this scans from the back, so with two fixed results for one mode
        /// the later one is returned. Returns null when there is none.
        /// </summary>
        public StaticSloveFixedResult GetFixedResult(StaticSloveMode solvMode)
        {
            int i = 0;
            StaticSloveFixedResult ret = null;

            for (i = StaticResultList.Count - 1; i >= 0; i--)
            {
                if (StaticResultList[i] is StaticSloveFixedResult && StaticResultList[i].SolveMode == solvMode)
                {
                    ret = (StaticSloveFixedResult)StaticResultList[i];
                    break;
                }
            }
            return ret;

        }

        /// <summary>
        /// Returns the most recently appended result of either kind, or null on an empty list.
        /// </summary>
        public StaticSloveBaseResult GetLastResult()
        {
            if (StaticResultList.Count == 0)
            {
                return null;
            }
            return StaticResultList[StaticResultList.Count - 1];
        }

        /// <summary>
        /// Ignores the mode and returns the latest float result in the list. Returns null if the
        /// list is empty or holds only fixed results.
        /// </summary>
        public StaticSloveBaseResult GetLastFloatResult()
        {
            int i = 0;
            StaticSloveBaseResult ret = null;

            for (i = StaticResultList.Count - 1; i >= 0; i--)
            {
                if (StaticResultList[i] is StaticSloveFloatResult)
                {
                    ret = (StaticSloveFloatResult)StaticResultList[i];
                    break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Every key is required; a missing one throws and loading fails. QcStandard is read from
        /// the stream, so its initializer value 2 is overwritten. StaticResultList is replaced by
        /// the stored list, so its element types must be serializable too.
        /// </summary>
        public StaticResultManage(SerializationInfo info, StreamingContext context)
        {

            SolveMode = (StaticSloveMode)info.GetValue("SolveMode", typeof(StaticSloveMode));
            IsHaveSolved = info.GetBoolean("IsHaveSolved");
            IsSolveCorrect = info.GetBoolean("IsSolveCorrect");
            IsEligible = info.GetBoolean("IsEligible");
            QcStandard = info.GetInt32("QcStandard");
            ratio = info.GetDouble("ratio");
            ratiolimit = info.GetDouble("ratiolimit");
            FCB = info.GetDouble("FCB");
            FCBLimitMax = info.GetDouble("FCBLimitMax");
            StdLength = info.GetDouble("StdLength");
            StdLengthlimit = info.GetDouble("StdLengthlimit");
            Stdpos = info.GetDouble("Stdpos");
            Stdposlimit = info.GetDouble("Stdposlimit");
            StdposHorizontal = info.GetDouble("StdposHorizontal");
            StdposHorizontallimit = info.GetDouble("StdposHorizontallimit");
            StdposVertical = info.GetDouble("StdposVertical");
            StdposVerticallimit = info.GetDouble("StdposVerticallimit");
            StaticResultList = (List<StaticSloveBaseResult>)info.GetValue("StaticResultList", typeof(List<StaticSloveBaseResult>));

        }


        /// <summary>
        /// Writes the same keys the constructor reads; IsOnlyBeidouData is left out.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("SolveMode", (object)SolveMode);
            info.AddValue("IsHaveSolved", IsHaveSolved);
            info.AddValue("IsSolveCorrect", IsSolveCorrect);
            info.AddValue("IsEligible", IsEligible);
            info.AddValue("QcStandard", QcStandard);
            info.AddValue("ratio", ratio);
            info.AddValue("ratiolimit", ratiolimit);
            info.AddValue("FCB", FCB);
            info.AddValue("FCBLimitMax", FCBLimitMax);
            info.AddValue("StdLength", StdLength);
            info.AddValue("StdLengthlimit", StdLengthlimit);
            info.AddValue("Stdpos", Stdpos);
            info.AddValue("Stdposlimit", Stdposlimit);
            info.AddValue("StdposHorizontal", StdposHorizontal);
            info.AddValue("StdposHorizontallimit", StdposHorizontallimit);
            info.AddValue("StdposVertical", StdposVertical);
            info.AddValue("StdposVerticallimit", StdposVerticallimit);
            info.AddValue("StaticResultList", (object)StaticResultList);


        }
    }
}
