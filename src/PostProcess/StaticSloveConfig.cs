/*
 * Holds the settings for static baseline solving and saves and loads them with ISerializable.
 * These cover the cut-off angle, period and epoch minimums, ambiguity and outlier thresholds,
 * noise levels, troposphere inputs and an optional time window. Most keys are required on loading.
 * Only the time-window group and BDSRefSate are optional, and they are reset together when any one
 * of them is missing. MaxUseNumLine is not serialized.
 */
using System;
using System.Runtime.Serialization;
using TropAndIon;

namespace PostProcess
{
    /// <summary>
    /// 静态基线解算类型
    /// </summary>
    [Serializable]
    public class StaticSloveConfig : ISerializable
    {
        /// <summary>
        /// 单历元解算卫星高度角限值
        /// </summary>
        public double eleLimit = 15.0 / 180.0 * Math.PI;
        /// <summary>
        /// 组成基线解算最小时段长度（分）
        /// </summary>
        public double SloveEpochGap = 30;
        /// <summary>
        /// 最少解算历元数
        /// </summary>
        public int MinSloveEpoch = 10;
        /// <summary>
        /// 自动处理方式(0为升序，1为降序）
        /// </summary>
        public int AutoProcessMode = 1;
        /// <summary>
        /// 求解方式
        /// </summary>
        public StaticSloveMode SloveMode;
        /// <summary>
        /// 采用LC模糊度固定的基线长度限制（m）
        /// </summary>
        public double LcModeDistance = 10000;
        /// <summary>
        /// 采用L1固定模糊度的方式的基线长度限制（m）
        /// </summary>
        public double L1FixedDistance = 30000;
        /// <summary>
        /// 星历
        /// </summary>
        public int OrbitType = 0;
        /// <summary>
        /// 已用系统定义[GLONASS, GPS, BD2, BD3，Galileo，QZSS]
        /// </summary>
        public int[] UsedSystem = new int[] { 1, 1, 1, 1, 0, 0 };
        public int RefSate = -1;
        public int BDSRefSate = -1;
        /// <summary>
        /// Both window bounds start at the same fixed DateTime that the loading fallback restores,
        /// and both enable flags start false.
        /// </summary>
        public System.DateTime PStartTime = new System.DateTime(1980, 1, 1);
        public System.DateTime PEndTime = new System.DateTime(1980, 1, 1);
        public bool EnStartTime = false;
        public bool EnEndTime = false;
        /// <summary>
        /// 组差粗差判断粗差阈值
        /// </summary>
        public double GrossErrorTolerance = 3.5;
        /// <summary>
        /// 周跳粗差阈值
        /// </summary>
        public double Cyclelimit = 0.25;
        /// <summary>
        /// 模糊度可靠最小比值
        /// </summary>
        public double MinRatio = 2.0;
        /// <summary>
        /// 单历元单差浮点解残差中误差检验系数
        /// </summary>
        public double SingleX2CheckCoef = 25;
        /// <summary>
        /// 双差残差中误差检验系数
        /// </summary>
        public double DoubleX2CheckCoef = 10;
        /// <summary>
        /// 伪距测量噪声(单位:m)
        /// </summary>
        public double PsStd = 10;
        /// <summary>
        /// 相位测量噪声(单位:m)
        /// </summary>
        public double PhaseStd = 0.01;
        /// <summary>
        /// 星历最大使用时间,单位s
        /// </summary>
        public double PeriodTime = 4 * 3600;
        /// <summary>
        /// 对流层改正模型
        /// </summary>
        public TropType TroptypeUsed;
        /// <summary>
        /// 气压(单位:hPa)
        /// </summary>
        public double Trop_PS = 1013.250;
        /// <summary>
        /// 温度(单位:摄氏度)
        /// </summary>
        public double Trop_TS = 18;
        /// <summary>
        /// 湿度(单位:%)
        /// </summary>
        public double Trop_HS = 50;

        /// <summary>
        /// Not written by GetObjectData, so a loaded instance always has the initializer value 1.
        /// </summary>
        public int MaxUseNumLine = 1;
        /// <summary>
        /// Every field keeps its initializer. For example, eleLimit is 15.0/180.0·π ≈ 0.2618 rad;
        /// the floating-point literals matter, since integer 15/180 would be 0.
        /// </summary>
        public StaticSloveConfig()
        {

        }

        /// <summary>
        /// Field initializers run first, so anything left unread keeps its default. Every key read
        /// before the try block is required and throws if missing.
        /// </summary>
        public StaticSloveConfig(SerializationInfo info, StreamingContext context)
        {
            this.eleLimit = info.GetDouble("eleLimit");
            this.SloveEpochGap = info.GetDouble("SloveEpochGap");
            this.MinSloveEpoch = info.GetInt32("MinSloveEpoch");
            this.SloveMode = (StaticSloveMode)info.GetValue("SloveMode", typeof(StaticSloveMode));
            this.LcModeDistance = info.GetDouble("LcModeDistance");
            this.L1FixedDistance = info.GetDouble("L1FixedDistance");
            this.OrbitType = info.GetInt32("OrbitType");
            // The default array is replaced wholesale by the stored one.
            this.UsedSystem = (int[])info.GetValue("UsedSystem", typeof(int[]));
            this.RefSate = info.GetInt32("RefSate");
            this.AutoProcessMode = info.GetInt32("AutoProcessMode");

            this.GrossErrorTolerance = info.GetDouble("GrossErrorTolerance");
            this.Cyclelimit = info.GetDouble("Cyclelimit");
            this.MinRatio = info.GetDouble("MinRatio");
            this.SingleX2CheckCoef = info.GetDouble("SingleX2CheckCoef");
            this.DoubleX2CheckCoef = info.GetDouble("DoubleX2CheckCoef");
            this.PsStd = info.GetDouble("PsStd");
            this.PhaseStd = info.GetDouble("PhaseStd");
            this.PeriodTime = info.GetDouble("PeriodTime");
            this.TroptypeUsed = (TropType)info.GetValue("TroptypeUsed", typeof(TropType));
            this.Trop_PS = info.GetDouble("Trop_PS");
            this.Trop_TS = info.GetDouble("Trop_TS");
            this.Trop_HS = info.GetDouble("Trop_HS");
            // The two window bounds, their enable flags and BDSRefSate are read as one group.
            try
            {
                PStartTime = info.GetDateTime("PS");
                PEndTime = info.GetDateTime("PE");
                EnStartTime = info.GetBoolean("EnableST");
                EnEndTime = info.GetBoolean("EnableET");
                BDSRefSate = info.GetInt32("BDSRefSate");

            }
            catch (Exception)
            {
                // If any key in the group is missing, all five fields return to their defaults,
                // even those already read. For example, if PS and PE exist but BDSRefSate does
                // not, the stored start and end times are discarded.
                PStartTime = new System.DateTime(1980, 1, 1);
                PEndTime = new System.DateTime(1980, 1, 1);
                EnStartTime = false;
                EnEndTime = false;
                BDSRefSate = -1;
            }

        }

        #region ISerializable 成员

        /// <summary>
        /// 获取序列化数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Key names must match the constructor exactly; the time window uses the short keys
            // PS, PE, EnableST and EnableET instead of the field names.
            info.AddValue("eleLimit", this.eleLimit);
            info.AddValue("SloveEpochGap", this.SloveEpochGap);
            info.AddValue("MinSloveEpoch", this.MinSloveEpoch);
            info.AddValue("SloveMode", (object)this.SloveMode);
            info.AddValue("LcModeDistance", this.LcModeDistance);
            info.AddValue("L1FixedDistance", this.L1FixedDistance);
            info.AddValue("OrbitType", this.OrbitType);
            info.AddValue("UsedSystem", (object)this.UsedSystem);
            info.AddValue("RefSate", this.RefSate);
            info.AddValue("AutoProcessMode", this.AutoProcessMode);
            info.AddValue("GrossErrorTolerance", this.GrossErrorTolerance);
            info.AddValue("Cyclelimit", this.Cyclelimit);
            info.AddValue("MinRatio", this.MinRatio);
            info.AddValue("SingleX2CheckCoef", this.SingleX2CheckCoef);
            info.AddValue("DoubleX2CheckCoef", this.DoubleX2CheckCoef);
            info.AddValue("PsStd", this.PsStd);
            info.AddValue("PhaseStd", this.PhaseStd);
            info.AddValue("PeriodTime", this.PeriodTime);
            info.AddValue("TroptypeUsed", (object)this.TroptypeUsed);
            info.AddValue("Trop_PS", this.Trop_PS);
            info.AddValue("Trop_TS", this.Trop_TS);
            info.AddValue("Trop_HS", this.Trop_HS);
            info.AddValue("EnableST", this.EnStartTime);
            info.AddValue("EnableET", this.EnEndTime);
            // DateTime values go through the AddValue(string, DateTime) overload and are read back
            // with GetDateTime.
            info.AddValue("PS", PStartTime);
            info.AddValue("PE", PEndTime);
            info.AddValue("BDSRefSate", BDSRefSate);
        }

        #endregion
    }
}
