/*
 * Holds one epoch's RTK solution: the epoch time Gt, status and solve mode, satellite count and
 * quality figures, the b, l, h, N, E and U values, the baseline components sdx, sdy and sdz, the
 * base station's baseb, basel and baseh, and the rover antenna height. Equality and ordering both
 * use Gt alone, matching the per-epoch upsert in the stop-and-go and PPK result classes, so
 * sorting a list gives time order. GetStrSolveStaus repeats the status-to-text mapping of
 * OnePeriodResult. The ISerializable members store every field under a key equal to its name, and
 * all of them are required when reading.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using GPSData;

namespace PostProcess
{
    /// <summary>
    /// 单历元的RTK解算结果
    /// </summary>
    [Serializable]
    public class OneRTKResult : ISerializable, IComparable
    {
        /// <summary>
        /// 用于库间求差时的校验
        /// </summary>
        public byte ResultCk = 0;
        /// <summary>
        /// Apart from serialization, this value is used only by GetStrSolveStaus, which shows its
        /// enum name when Status is 4 or 5.
        /// </summary>
        public StaticSloveMode SolveMode;
        public byte Status = 0;     // 解状态
        /// <summary>
        /// A byte, so the count is limited to 0–255; it is written with AddValue(byte) and read
        /// back with GetByte.
        /// </summary>
        public byte SateNum = 0; // 本历元参与定位的卫星数目
        /// <summary>
        /// Dop, Ratio, Rms and the two Std fields are ushort, so each lies in 0–65535 and
        /// round-trips through GetUInt16.
        /// </summary>
        public ushort Dop;//几何精度因子 
        public ushort Ratio;// Ratio对于RTK没有意义
        public ushort Rms;
        public ushort Std_Hori;
        public ushort Std_Ver;

        public double b = 0.0d;
        public double l = 0.0d;
        public double h = 0.0d;
        public double N = 0.0d;
        public double E = 0.0d;
        public double U = 0.0d;
        /// <summary>
        /// 流动站与基准站的基线矢量，XYZ大地坐标系
        /// </summary>
        public double sdx;
        public double sdy;
        public double sdz;

        public GPStime Gt = new GPSData.GPStime();
        public string PtName = "";//点名

        public double baseb;         //基站经纬度
        public double basel;
        public double baseh;         //基站高
        public double roverAntHeight;// 流动站天线高
        public OneRTKResult()
        { }
        #region IComparable 成员

        /// <summary>
        /// Orders by Gt only, so List.Sort over OneRTKResult items yields chronological order, and
        /// two results at the same epoch compare as 0. An argument of any other type, or null,
        /// throws a plain Exception.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is OneRTKResult)
            {
                OneRTKResult tmp = (OneRTKResult)obj;
                return Gt.CompareTo(tmp.Gt);
            }
            else
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        #endregion


        /// <summary>
        /// Uses the same key as the UpdateRTKResult methods. It does not override object.Equals, so
        /// List.Contains and similar calls fall back to reference equality.
        /// </summary>
        public bool Equals(OneRTKResult other)
        {
            if (Gt.Equals(other.Gt))
                return true;
            else
                return false;
        }
        /// <summary>
        /// 获取本时段解算固定或是浮点
        /// </summary>
        /// <returns>返回字符串</returns>
        public string GetStrSolveStaus()
        {
            // Uses the same mapping as OnePeriodResult. For example, Status 5 gives the name of
            // SolveMode followed by the strFloat resource, while an unlisted status such as 3
            // yields a single space.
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
        public OneRTKResult(SerializationInfo info, StreamingContext context)
        {
            // Every key is required, including the base-station and antenna-height doubles. A
            // stream written without one of them throws, so a new field must be read leniently if
            // older data must still load. The time key here is "Gt", unlike "gt" in
            // OneEpochResult.
            Gt = (GPStime)info.GetValue("Gt", typeof(GPSData.GPStime));
            PtName = info.GetString("PtName");
            ResultCk = info.GetByte("ResultCk");
            SolveMode = (StaticSloveMode)info.GetValue("SolveMode", typeof(StaticSloveMode));
            Status = info.GetByte("Status");
            SateNum = info.GetByte("SateNum");
            Dop = info.GetUInt16("Dop");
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
            sdx = info.GetDouble("sdx");
            sdy = info.GetDouble("sdy");
            sdz = info.GetDouble("sdz");
            baseb = info.GetDouble("baseb");
            basel = info.GetDouble("basel");
            baseh = info.GetDouble("baseh");
            roverAntHeight = info.GetDouble("roverAntHeight");
        }

        /// <summary>
        /// Writes the twenty-four keys that the constructor above reads. The two lists of names
        /// must stay identical, because a key written under a different spelling is never found on
        /// reading.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Gt", Gt);
            info.AddValue("PtName", PtName);
            info.AddValue("ResultCk", ResultCk);
            info.AddValue("SolveMode", SolveMode);
            info.AddValue("Status", Status);
            info.AddValue("SateNum", SateNum);
            info.AddValue("Dop", Dop);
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
            info.AddValue("sdx", sdx);
            info.AddValue("sdy", sdy);
            info.AddValue("sdz", sdz);
            info.AddValue("baseb", baseb);
            info.AddValue("basel", basel);
            info.AddValue("baseh", baseh);
            info.AddValue("roverAntHeight", roverAntHeight);
        }
        #endregion
    }
}
