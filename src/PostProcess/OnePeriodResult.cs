/*
 * Describes the solution for one solving period between StTime and EndTime: a status byte, the
 * solve mode, ushort quality figures, the b, l, h, N, E and U values, and a point name. Two
 * results count as equal when both period bounds match, which is the same test the dynamic result
 * classes use to merge periods. CompareTo orders results by start time, so a list of them sorts
 * chronologically. GetStrSolveStaus turns Status into display text, and the ISerializable members
 * store every field under a key equal to its name.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using GPSData;
namespace PostProcess
{
    /// <summary>
    /// 一个解算段的解算结果
    /// </summary>
    [Serializable]
    public class OnePeriodResult : ISerializable, IComparable
    {
        #region 解结果
        public byte ResultCk = 0;//求差分解时用于检查结果正确性的临时计算的解状态字,
        public StaticSloveMode SolveMode;
        public byte Status = 0;     // 解状态
        public ushort Ratio;
        public ushort Rms;
        public ushort Std_Hori;
        public ushort Std_Ver;

        public double b = 0.0d;
        public double l = 0.0d;
        public double h = 0.0d;
        public double N = 0.0d;
        public double E = 0.0d;
        public double U = 0.0d;
        #endregion

        public GPStime StTime = new GPSData.GPStime();
	    public GPStime EndTime = new GPSData.GPStime();
        public string PtName = "";//点名

        public OnePeriodResult()
        { }
        /// <summary>
        /// Compares the two period bounds only and ignores the solution values. This is an
        /// overload, not an override of object.Equals, so List.Contains, IndexOf and similar calls
        /// still use reference equality.
        /// </summary>
        public bool Equals(OnePeriodResult other)
        {
            if (StTime.Equals(other.StTime) && EndTime.Equals(other.EndTime))
                return true;
            else
                return false;
        }

        #region IComparable 成员

        /// <summary>
        /// Orders by StTime alone, so two periods with the same start compare as 0 whatever their
        /// ends are. An argument of any other type, including null, throws a plain Exception.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is OnePeriodResult)
            {
                OnePeriodResult tmp = (OnePeriodResult)obj;
                return StTime.CompareTo(tmp.StTime);
            }
            else
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion
        /// <summary>
        /// 获取本时段解算固定或是浮点
        /// </summary>
        /// <returns>返回字符串</returns>
        public string GetStrSolveStaus()
        {
            // Maps the status byte to text. Status 0, 1 and 2 give fixed labels. Status 5 and 4
            // append a resource string to the enum name of SolveMode; for example, Status 4 gives
            // SolveMode.ToString() followed by strFixed. Any other value, such as 3, falls through
            // to a single space, not an empty string.
            if (Status == 0)
            {
                return "None";
            }
            if (Status == 1)
            {
                return "SPP";
            }
            if (Status == 2)
            {
                return "RTD";
            }
            if (Status == 5)
            {
                return SolveMode.ToString() + Properties.Resources.strFloat;
            }
            if (Status == 4)
            {
                return SolveMode.ToString() + Properties.Resources.strFixed;
            }
            return " ";
        }
        #region 序列化与反序列化
        public OnePeriodResult(SerializationInfo info, StreamingContext context)
        {
           
            // Every key is required, with none of the try-block fallbacks that OneEpochResult
            // uses. A stream lacking any one of these keys throws during deserialization.
            StTime = (GPStime)info.GetValue("StTime", typeof(GPSData.GPStime));
            EndTime = (GPStime)info.GetValue("EndTime", typeof(GPSData.GPStime));
            PtName = info.GetString("PtName");
            ResultCk = info.GetByte("ResultCk");
            SolveMode = (StaticSloveMode)info.GetValue("SolveMode", typeof(StaticSloveMode));
            Status = info.GetByte("Status");
            Ratio = info.GetUInt16("Ratio");
            Rms = info.GetUInt16("Rms");
            Std_Hori = info.GetUInt16("Std_Hori");
            Std_Ver = info.GetUInt16("Std_Ver");
            b = info.GetDouble("b");
            l = info.GetDouble("l");
            h = info.GetDouble("h");
            N = info.GetDouble("N");
            E = info.GetDouble("E");
            U = info.GetDouble("U");
        }

        /// <summary>
        /// Writes the same sixteen keys that the constructor above reads, so adding a field means
        /// changing both places with an identical key string.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("StTime", StTime);
            info.AddValue("EndTime", EndTime);
            info.AddValue("PtName", PtName);
            info.AddValue("ResultCk", ResultCk);
            info.AddValue("SolveMode", SolveMode);
            info.AddValue("Status", Status);
            info.AddValue("Ratio", Ratio);
            info.AddValue("Rms", Rms);
            info.AddValue("Std_Hori", Std_Hori);
            info.AddValue("Std_Ver", Std_Ver);
            info.AddValue("b", b);
            info.AddValue("l", l);
            info.AddValue("h", h);
            info.AddValue("N", N);
            info.AddValue("E", E);
            info.AddValue("U", U);

        }
        #endregion
    }
}
