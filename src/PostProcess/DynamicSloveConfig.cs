/*
 * Holds the settings for dynamic post-processing, including RTK defaults and PPK cut-off, SNR and
 * system flags, and saves and loads them through ISerializable. Defaults come from the field
 * initializers. On loading, a fixed set of keys is required and the rest are read in try/catch
 * groups, so any group with a missing key keeps its defaults. GetObjectData writes every key the
 * constructor reads, so data it produces loads back in full.
 */
using System;
using System.Runtime.Serialization;
using TropAndIon;

namespace PostProcess
{
    /// <summary>
    /// 动态后处理解算配置
    /// </summary>
    [Serializable]
    public class DynamicSloveConfig : ISerializable
    {
        /// <summary>
        /// 高度角限值
        /// </summary>
        public double eleLimit = 10 * Math.PI / 180;
        /// <summary>
        /// RTK默认解算历元间隔（秒）
        /// </summary>
        public double SloveEpochGap = 1;
        /// <summary>
        /// RTK默认解算最少星历元个数
        /// </summary>
        public int MinSloveEpoch = 180;
        /// <summary>
        /// 动态处理方式
        /// </summary>
        public DynamicSloveMode SloveMode = DynamicSloveMode.RTK;
        /// <summary>
        /// 静态处理方式
        /// </summary>
        public StaticSloveMode StopGOSloveMode;
        /// <summary>
        /// 采用LC模糊度固定的基线长度限制（m）
        /// </summary>
        public double LcModeDistance = 10000;
        /// <summary>
        /// PPK卫星截止高度，单位为弧度
        /// </summary>
        public double PPKEle = 10 * Math.PI / 180;
        /// <summary>
        /// PPK信噪比阈值，单位为dB-Hz
        /// </summary>
        public double PPKSNR = 20;
        /// <summary>
        /// PPK卫星系统配置
        /// </summary>
        public int[] PPKUsedSystem = new int[] { 1, 1, 1, 0, 0, 0 };
        /// <summary>
        /// 星历类型
        /// </summary>
        public int OrbitType = 0;
        /// <summary>
        /// 已用系统定义[GLONASS, GPS, BD2, BD3，Galileo，QZSS]
        /// </summary>
        public int[] UsedSystem = new int[] { 1, 1, 1, 0, 0, 0 };
        /// <summary>
        /// 周跳粗差阈值
        /// </summary>
        public double GrossErrorTolerance = 3.5;
        #region 参数设置
        /// <summary>
        /// 模糊度可靠最小比值
        /// </summary>
        public double MinRatio = 1.8;
        /// <summary>
        /// 检验系数
        /// </summary>
        public double X2CheckCoef = 30;
        /// <summary>
        /// 伪距噪声
        /// </summary>
        public double PsStd = 10;
        /// <summary>
        /// 相位噪声
        /// </summary>
        public double PhaseStd = 0.01;
        /// <summary>
        /// 星历最大使用时间（秒）
        /// </summary>
        public double PeriodTime = 4 * 3600;
        /// <summary>
        /// 对流层模型
        /// </summary>
        public TropType TroptypeUsed;
        /// <summary>
        /// 气压
        /// </summary>
        public double Trop_PS = 1013.250;
        /// <summary>
        /// 温度
        /// </summary>
        public double Trop_TS = 18;
        /// <summary>
        /// 湿度
        /// </summary>
        public double Trop_HS = 50;
        /// <summary>
        /// 自动遍历基线组的顺序0为升序，1为降序
        /// </summary>
        public int AutoProcessMode = 1;
        #endregion
        /// <summary>
        /// Every field keeps its initializer. For example, eleLimit = 10·π/180 ≈ 0.1745 rad and
        /// PeriodTime = 4·3600 = 14400 s, and UsedSystem and PPKUsedSystem start as two separate
        /// arrays with their first three entries set to 1.
        /// </summary>
        public DynamicSloveConfig()
        {

        }

        /// <summary>
        /// Field initializers run before this body, so any value not read here stays at its
        /// default.
        /// </summary>
        public DynamicSloveConfig(SerializationInfo info, StreamingContext context)
        {
            this.eleLimit = info.GetDouble("eleLimit");
            // SloveEpochGap and MinSloveEpoch are read as a pair. If SloveEpochGap is missing,
            // GetDouble throws before MinSloveEpoch is read, and both keep their defaults (1 and
            // 180). Any exception in the block is swallowed.
            try
            {
                this.SloveEpochGap = info.GetDouble("SloveEpochGap");
                this.MinSloveEpoch = info.GetInt32("MinSloveEpoch");
            }
            catch (Exception)
            {
            }
            // SloveMode has no fallback: a missing key throws SerializationException out of the
            // constructor and loading fails.
            this.SloveMode = (DynamicSloveMode)info.GetValue("SloveMode", typeof(DynamicSloveMode));
            try
            {
                // The same pairing applies here: a missing StopGOSloveMode also skips
                // LcModeDistance, which then stays 10000 even if its key exists.
                this.StopGOSloveMode = (StaticSloveMode)info.GetValue("StopGOSloveMode", typeof(StaticSloveMode));
                this.LcModeDistance = info.GetDouble("LcModeDistance");
            }
            catch (Exception)
            {

            }

            // OrbitType and GrossErrorTolerance are required keys.
            this.OrbitType = info.GetInt32("OrbitType");
            this.GrossErrorTolerance = info.GetDouble("GrossErrorTolerance");
            #region 参数设置
            try
            {
                // MinRatio is optional on its own and falls back to 1.8.
                this.MinRatio = info.GetDouble("MinRatio");
            }
            catch (Exception)
            {

            }
            // X2CheckCoef through Trop_HS are required. The troposphere enum is read with GetValue
            // and cast back to TropType.
            this.X2CheckCoef = info.GetDouble("X2CheckCoef");
            this.PsStd = info.GetDouble("PsStd");
            this.PhaseStd = info.GetDouble("PhaseStd");
            this.PeriodTime = info.GetDouble("PeriodTime");
            this.TroptypeUsed = (TropType)info.GetValue("TroptypeUsed", typeof(TropType));
            this.Trop_PS = info.GetDouble("Trop_PS");
            this.Trop_TS = info.GetDouble("Trop_TS");
            this.Trop_HS = info.GetDouble("Trop_HS");

            try
            {
                // Optional; stays 1 (descending) if absent.
                this.AutoProcessMode = info.GetInt32("AutoProcessMode");
            }
            catch (Exception)
            {

            }
            #endregion
            // Required. The default array is replaced by the stored one, whose length is whatever
            // was saved.
            this.UsedSystem=(int[])info.GetValue("UsedSystem", typeof(int[]));
            try
            {
                 // These three keys are read in order, so a missing earlier key leaves the later
                 // ones at their defaults. For example, with no PPKUsedSystem entry, PPKEle stays
                 // 10·π/180 and PPKSNR stays 20 even if their keys exist.
                 this.PPKUsedSystem=(int[])info.GetValue("PPKUsedSystem", typeof(int[]));
                this.PPKEle= info.GetDouble("PPKEle");
                this.PPKSNR = info.GetDouble("PPKSNR");
            }
            catch (Exception)
            {

            }

        }

        #region ISerializable 成员

        /// <summary>
        /// Writes every key the constructor reads, in a different order. Order does not matter
        /// because SerializationInfo looks entries up by name. Enums and arrays are passed as
        /// object so their runtime type is recorded with them.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("eleLimit", this.eleLimit);
            info.AddValue("SloveEpochGap", this.SloveEpochGap);
            info.AddValue("MinSloveEpoch", this.MinSloveEpoch);
            info.AddValue("SloveMode", (object)this.SloveMode);
            info.AddValue("StopGOSloveMode", (object)this.StopGOSloveMode);
            info.AddValue("LcModeDistance", this.LcModeDistance);
            info.AddValue("OrbitType", this.OrbitType);
            info.AddValue("GrossErrorTolerance", this.GrossErrorTolerance);
            #region 处理参数
            info.AddValue("MinRatio", this.MinRatio);
            info.AddValue("X2CheckCoef", this.X2CheckCoef);
            info.AddValue("PsStd", this.PsStd);
            info.AddValue("PhaseStd", this.PhaseStd);
            info.AddValue("PeriodTime", this.PeriodTime);
            info.AddValue("TroptypeUsed", (object)this.TroptypeUsed);
            info.AddValue("Trop_PS", this.Trop_PS);
            info.AddValue("Trop_TS", this.Trop_TS);
            info.AddValue("Trop_HS", this.Trop_HS);
            info.AddValue("AutoProcessMode", this.AutoProcessMode);
            #endregion
            info.AddValue("PPKEle", PPKEle);
            info.AddValue("PPKSNR", PPKSNR);
            info.AddValue("UsedSystem", (object)this.UsedSystem);
            info.AddValue("PPKUsedSystem", (object)this.PPKUsedSystem);
        }

        #endregion
    }
}
