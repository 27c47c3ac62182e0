/*
 * Holds the settings of one processing project: folder and file paths, ephemeris file names and
 * defaults, time and baseline limits, datum parameters and quality-check thresholds. SetProPath
 * builds every path from the project name and the parent folder. It also creates any missing
 * folder, an empty .HGO project file and two initial ephemeris files. Persistence goes through
 * ISerializable, so GetObjectData and the deserialization constructor decide by key name which
 * fields are stored. ProName, the paths and the ephemeris data are not among them, so a loaded
 * instance has null paths until SetProPath runs.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using QUADATIA.CoordLib;
using System.IO.Compression;
using System.Windows.Forms;

namespace PostProcess
{
    /// <summary>
    /// Because the class implements ISerializable, only the keys added in GetObjectData are stored.
    /// The [NonSerialized] marks below therefore change nothing, and unmarked fields such as
    /// ChangeBDSCountVer or mBaselineImageFile are not stored either.
    /// </summary>
    [Serializable]
    public class ProjectInfo : ISerializable
    {
        public string ProName;                 //工程名称
        public string ProParentDirect;         //工程父路径文件夹
        public string ProMainDirect;           //工程主路径文件夹
        public string ProExeFullPath;          //全路径工程文件名
        public string ObsBinDataDirect;        //ObsBinData文件夹
        public string EphDataDirect;           //星历文件夹
        public string RinexDirect;             //Rinex文件夹
        public string BaselineDirect;          //BaseLine文件夹
        public string ReportDirect;            //Report文件夹
        public string ReportStaticDirect;      //static报告文件夹
        public string ReportMoveDirect;        //Move报告文件夹
        public int UTCLeap;
        public ushort QUADATIAPtNameType;
        public ushort SearchBsTupoType;
        public bool IsUseDefaultEph;
        public string m_szPName;
        public string m_szDoName;
        public string m_szJName;
        public string m_szCName;
        public string m_szTimeEnd;
        public string m_szTimeStart;
        public string m_szNote;
        public int TimeMin;
        public string CreatProTime;

        [NonSerialized]
        public double CurrentHitVersion = 5.0f;                //当前HIT文件版本
        public double ChangeBDSCountVer = 5.0f;                //历史修改BDS卫星数量的版本
        [NonSerialized]
        public double HitFileVersion = 5.0f;                   //HIT文件版本
        [NonSerialized]
        public double CurrentZsdVersion = 1.0f;                //当前抽稀文件版本
        [NonSerialized]
        public double CurrentEphVersion = 1.0f;                //当前广播星历文件版本 注意:该版本号改变会使星历重新打包 暂勿修改
        [NonSerialized]
        public double CurrentCPXMLFileVersion = 1.0f;          //当前的CPXML文件版本

        [NonSerialized]
        public EphemerisInfo TotalBrodEphData = new EphemerisInfo();//工程的广播星历数据
        [NonSerialized]
        public EphemerisInfo TotalSP3EphData = new EphemerisInfo(); //工程的精密星历数据

        public bool IsUseComEph = true;
        public ushort LeastStaticBaselineTime = 600;            //静态基线最少观测时间
        public ushort LeastDynamicBaselineTime = 30;            //动态基线最少观测时间
        public ushort MaxBaselineLength = 200;                  //基线最大允许长度

        public QUADATIA.CoordLib.QUADATIADatumPar myDatumPar = new QUADATIADatumPar();//坐标系统参数
        public QUADATIA.CoordLib.QUADATIATempPar myTempPar = new QUADATIATempPar(); //投影计算常数投影差
        public int TimeZone = 8;     //工程当地时区

        public double MaxDiffOfOneStationTwoObsFileAppPos = 100;    //同一站两个文件三维坐标所允许的最大点位差

        public string DefaultGpsNav = "";//缺省的GPS广播星历文件
        public string DefaultGloNav = "";//缺省的GLONASS广播星历文件
        public string DefaultCmpNav = "";//缺省的北斗广播星历文件
        public string DefaultGalNav = "";//缺省的Galileo广播星历文件
        public string datumName = "default1";

        /// <summary>
        /// Written as the enum value and read back through GetInt32 with a cast, so the file holds
        /// its numeric value.
        /// </summary>
        public QcStandardum QcStandard = QcStandardum.ChinaGlobalSurveyStandard2009;//检核标准
        public int QcLevel = 2;//检核级别
        /// <summary>
        /// GPS定位精准度
        /// </summary>
        public double m_GPSA = 0.01;           /*GPS定位精准度*/
        /// <summary>
        /// GPS定位精准度
        /// </summary>
        public double m_GPSB = 1.0;            /*GPS定位精准度*/
        /// <summary>
        /// 定位中误差限值
        /// </summary>
        public double MaxPosStd = 0.01;
        /// <summary>
        /// 相对定位中误差限值
        /// </summary>
        public double MaxRelativeStd = 2.0;
        /// <summary>
        /// 基线限值
        /// </summary>
        public double m_dBaselineA = 0.01;
        /// <summary>
        /// 基线限值
        /// </summary>
        public double m_dBaselineB = 10.0;
        /// <summary>
        /// 基线限值
        /// </summary>
        public double m_dBaselineS = 45000.0;
        /// <summary>
        /// 基线限值
        /// </summary>
        public double m_dBaselineKm = 10000.0;
        /// <summary>
        /// 水平精度（Grade E）
        /// </summary>
        public double MaxPosHorizontalStd = 0.02;
        /// <summary>
        /// 垂直精度（Grade E）
        /// </summary>
        public double MaxPosVerticalStd = 0.04;
        /// <summary>
        /// 环闭和差检核
        /// </summary>
        public int[] LoopLineNum = new int[] { 3, 3 };

        /// <summary>
        /// Project files store these numeric values, so existing members must keep their numbers. A
        /// stored number with no matching member still casts without error.
        /// </summary>
        public enum QcStandardum:int
        {
            UserDefine = 0,
            ChinaGlobalSurveyStandard2001 = 1,
            ChinaGlobalSurveyStandard2009 = 2,
            ChinaCitySurveyStandard1997Annulled = 3,
            ChinaCitySurveyStandard2010 = 4,
            ChinaSpecificationforHighwayReconnaissance2007 = 5,
            ChinaRailwayEngineeringSurvey2009 = 6,
            ChinaEngineeringSurvey2007 = 7,
            ChinaWaterandhydropowerEngineeringSurvey2013=8,
            ChinaHydropowerEngineeringSurvey2014 = 9,
            SpecificationsforPortandWaterwayEngineeringSurvey2012 = 10,
            TechnicalStandardForUrbanSurveyingUsingSatellitePositioningSystem2019 = 11,
            CodeForRailwayEngineeringSurvey2018 = 12,
            HLJ = 13,
            com = 14,
            ChinaGlobalSurveyStandard1992 = 15,
            Hebei2006 = 16,
            SH2009HYWanGaoChoukong = 17,
        };
        public string mBaselineImageFile = "BaselineImage.jpg";
        public int mBaselineImageWidth = 700;
        public int mBaselineImageHeight = 400;
        /// <summary>
        /// 设置工程很多文件夹和文件的路径
        /// </summary>
        /// <param name="proName">工程名称</param>
        /// <param name="proParentdictionary">到工程父文件夹目录</param>
        /// <returns>是否正确设置</returns>
        public bool SetProPath(string proName,string proParentdictionary)
        {
            this.ProName = proName;
            // A three-character parent is taken as a drive root that already ends in a separator.
            // For example, "D:\" and "Survey" give "D:\Survey\", while "D:\Work" gets a backslash
            // added and gives "D:\Work\Survey\".
            if (proParentdictionary.Length == 3)
            {
                this.ProParentDirect = proParentdictionary;
            }
            else
                this.ProParentDirect = proParentdictionary + @"\";//工程父路径文件夹
            this.ProMainDirect = this.ProParentDirect + proName + @"\";//工程主路径文件夹

            if (!Directory.Exists(this.ProMainDirect))//第一次工程要创建工程主目录
            {
                Directory.CreateDirectory(this.ProMainDirect);
            }
            this.ProExeFullPath = this.ProMainDirect + proName + ".HGO";//全路径工程文件名
            // Creates a zero-length project file only so that the file exists; nothing is written
            // into it here.
            if (!File.Exists(this.ProExeFullPath))
            {
                FileStream fs = new FileStream(this.ProExeFullPath, FileMode.Create);
                fs.Close();
            }
            this.ObsBinDataDirect = this.ProMainDirect + @"ObsBinData\";//ObsBinData文件夹
            if (!Directory.Exists(this.ObsBinDataDirect))
            {
                Directory.CreateDirectory(this.ObsBinDataDirect);
            }

            this.EphDataDirect = this.ProMainDirect + @"EphBinData\";//eph 二进制文件 后缀 binEph 或 Eph
            if (!Directory.Exists(this.EphDataDirect))
            {
                Directory.CreateDirectory(this.EphDataDirect);
            }
            //把工程所有保存的广播星历写进去
            this.TotalBrodEphData.EphProjectPath = this.EphDataDirect + @"TotalEph.eph";//该项目下所有观测数据用到的星历数据
            this.TotalBrodEphData.EphBinName = "TotalEph.eph";
            if (!File.Exists(this.TotalBrodEphData.EphProjectPath))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream fs = System.IO.File.Open(this.TotalBrodEphData.EphProjectPath, FileMode.Create);
                bf.Serialize(fs, this.CurrentEphVersion);
                bf.Serialize(fs, this.TotalBrodEphData);
                fs.Close();
            }
            //把工程精密星历写进去
            this.TotalSP3EphData.EphProjectPath = this.EphDataDirect + @"Sp3Eph.eph";//该项目下所有观测数据用到的精密星历数据
            this.TotalSP3EphData.EphBinName = "Sp3Eph.eph";
            if (!File.Exists(this.TotalSP3EphData.EphProjectPath))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream fs = System.IO.File.Open(this.TotalSP3EphData.EphProjectPath, FileMode.Create);
                bf.Serialize(fs, this.CurrentEphVersion);
                bf.Serialize(fs, this.TotalSP3EphData);
                fs.Close();
            }

            this.RinexDirect = this.ProMainDirect + @"Rinex\";//Rinex文件夹
            if (!Directory.Exists(this.RinexDirect))
            {
                Directory.CreateDirectory(this.RinexDirect);
            }
            this.BaselineDirect = this.ProMainDirect + @"BaseLine\";//BaseLine文件夹
            if (!Directory.Exists(this.BaselineDirect))
            {
                Directory.CreateDirectory(this.BaselineDirect);
            }
            this.ReportDirect = this.ProMainDirect + @"Report\";//Report文件夹
            if (!Directory.Exists(this.ReportDirect))
            {
                Directory.CreateDirectory(this.ReportDirect);
            }
            // Directory.CreateDirectory also creates any missing parent folders, so this step
            // would not fail even without the Report step above.
            this.ReportStaticDirect = this.ReportDirect + @"static\";//static报告文件夹
            if (!Directory.Exists(this.ReportStaticDirect))
            {
                Directory.CreateDirectory(this.ReportStaticDirect);
            }
            this.ReportMoveDirect = this.ReportDirect + @"Move\";//Move报告文件夹
            if (!Directory.Exists(this.ReportMoveDirect))
            {
                Directory.CreateDirectory(this.ReportMoveDirect);
            }

            return true;
        }
        #region 序列化和反序列化
        /// <summary>
        /// 获取单个实例化的工程类,用于序列化和反序列化
        /// </summary>
        public ProjectInfo()
        {

        }
        /// <summary>
        /// 自定义反序列化
        /// </summary>
        /// <param name="info"></param>
        /// <param name="ctxt"></param>
        public ProjectInfo(SerializationInfo info, StreamingContext ctxt)
        {
            UTCLeap = info.GetInt32("UTCLeap");
            IsUseComEph = info.GetBoolean("IsUseComEph");
            QUADATIAPtNameType = info.GetUInt16("QUADATIAPtNameType");
            LeastStaticBaselineTime = info.GetUInt16("LeastStaticBaselineTime");
            LeastDynamicBaselineTime = info.GetUInt16("LeastDynamicBaselineTime");
            MaxBaselineLength = info.GetUInt16("MaxBaselineLength");
            SearchBsTupoType = info.GetUInt16("SearchBsTupoType");
            MaxDiffOfOneStationTwoObsFileAppPos = info.GetDouble("MaxDiffOfOneStationTwoObsFileAppPos");

            //工程配制文件中的保存参数
            IsUseDefaultEph = info.GetBoolean("IsUseDefaultEph");
            DefaultGpsNav = info.GetString("DefaultGpsNav");
            DefaultGloNav = info.GetString("DefaultGloNav");
            DefaultCmpNav = info.GetString("DefaultCmpNav");

            datumName = info.GetString("datumName");
            m_szPName=info.GetString("m_szPName");
            m_szDoName=info.GetString("m_szDoName");
            m_szJName=info.GetString("m_szJName");
            m_szCName=info.GetString("m_szCName");
            m_szTimeStart = info.GetString("m_szTimeStart");
            m_szTimeEnd = info.GetString("m_szTimeEnd");
            m_szNote=info.GetString("m_szNote");
            TimeZone = info.GetInt32("TimeZone");
            try
            {
                // A stream without TimeMin gives 0.
                TimeMin = info.GetInt32("TimeMin");
            }
            catch (Exception)
            {
                TimeMin = 0;
            }
            try
            {
                // A missing key or a stored null is replaced with the current local time as a
                // string.
                CreatProTime = info.GetString("CreatProTime");
                if (CreatProTime == null)
                {
                    CreatProTime = DateTime.Now.ToString();
                }
            }
            catch (Exception)
            {
                CreatProTime = DateTime.Now.ToString();
            }
            // Any stored integer is accepted, even one with no matching QcStandardum member.
            QcStandard = (QcStandardum)info.GetInt32("QcStandard");
            QcLevel = info.GetInt32("QcLevel");
            m_GPSA = info.GetDouble("m_GPSA");
            m_GPSB = info.GetDouble("m_GPSB");
            MaxPosStd = info.GetDouble("MaxPosStd");
            MaxRelativeStd = info.GetDouble("MaxRelativeStd");
            m_dBaselineA = info.GetDouble("m_dBaselineA");
            m_dBaselineB = info.GetDouble("m_dBaselineB");
            m_dBaselineS = info.GetDouble("m_dBaselineS");
            m_dBaselineKm = info.GetDouble("m_dBaselineKm");
            MaxPosHorizontalStd = info.GetDouble("MaxPosHorizontalStd");
            MaxPosVerticalStd = info.GetDouble("MaxPosVerticalStd");
            // These four reads succeed or fail together in order, so a missing LoopLineNum also
            // skips DefaultGalNav. GetObjectData writes no mBaselineImage keys, so for data it
            // produced the width read throws after LoopLineNum and DefaultGalNav are set. The
            // catch then leaves the sizes at 700 and 400.
            try
            {
                LoopLineNum = (int[])info.GetValue("LoopLineNum", typeof(int[]));
                DefaultGalNav = info.GetString("DefaultGalNav");
                mBaselineImageWidth = info.GetInt32("mBaselineImageWidth");
                mBaselineImageHeight = info.GetInt32("mBaselineImageHeight");
            }
            catch (Exception)
            {
                mBaselineImageWidth = 700;
                mBaselineImageHeight = 400;
            }
        }
        /// <summary>
        /// 获取实例化对象时序列化数据
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("UTCLeap", UTCLeap);
            info.AddValue("IsUseComEph", IsUseComEph);
            info.AddValue("QUADATIAPtNameType", QUADATIAPtNameType);
            info.AddValue("LeastStaticBaselineTime",LeastStaticBaselineTime);
            info.AddValue("LeastDynamicBaselineTime", LeastDynamicBaselineTime);
            info.AddValue("MaxBaselineLength", MaxBaselineLength);
            info.AddValue("SearchBsTupoType", SearchBsTupoType);
            info.AddValue("MaxDiffOfOneStationTwoObsFileAppPos", MaxDiffOfOneStationTwoObsFileAppPos);
            //工程配制文件中的保存参数
            info.AddValue("IsUseDefaultEph", IsUseDefaultEph);
            info.AddValue("DefaultGpsNav", DefaultGpsNav);
            info.AddValue("DefaultGloNav", DefaultGloNav);
            info.AddValue("DefaultCmpNav", DefaultCmpNav);

            info.AddValue("datumName", datumName);
            info.AddValue("m_szPName", m_szPName);
            info.AddValue("m_szDoName", m_szDoName);
            info.AddValue("m_szJName", m_szJName);
            info.AddValue("m_szCName", m_szCName);
            info.AddValue("m_szTimeStart", m_szTimeStart);
            info.AddValue("m_szTimeEnd", m_szTimeEnd);
            info.AddValue("m_szNote", m_szNote);
            info.AddValue("TimeZone", TimeZone);
            info.AddValue("TimeMin", TimeMin);
            info.AddValue("CreatProTime", CreatProTime);
            // Stored as the boxed enum; the constructor converts it with GetInt32.
            info.AddValue("QcStandard", QcStandard);
            info.AddValue("QcLevel", QcLevel);
            info.AddValue("m_GPSA", m_GPSA);
            info.AddValue("m_GPSB", m_GPSB);
            info.AddValue("MaxPosStd", MaxPosStd);
            info.AddValue("MaxRelativeStd", MaxRelativeStd);
            info.AddValue("m_dBaselineA", m_dBaselineA);
            info.AddValue("m_dBaselineB", m_dBaselineB);
            info.AddValue("m_dBaselineS", m_dBaselineS);
            info.AddValue("m_dBaselineKm", m_dBaselineKm);
            info.AddValue("MaxPosHorizontalStd", MaxPosHorizontalStd);
            info.AddValue("MaxPosVerticalStd", MaxPosVerticalStd);
            // The whole array is stored as one value and read back with GetValue and a cast to
            // int[].
            info.AddValue("LoopLineNum", LoopLineNum);

            info.AddValue("DefaultGalNav", DefaultGalNav);
        }
        #endregion

    }

}
