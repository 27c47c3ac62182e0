using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PostProcess
{
    /// <summary>
    /// 静态基线C语言编写的动态库接口说明：调用流程为：
    /// 1. 必须先调用CreateBLProcess()进行初始化；
    /// 2. 调用InputAntCorrData()，输入天线偏心改正数据(可以不调用，调用时则基准站和流动站分别输入天线改正值)
    /// 3. 调用InputSolveConfig()进行DLL功能参数配置
    /// 4. 调用InputIonCorrData()输入电离层参数
    /// 5. 调用InputOneNavDataGPS(),InputOneNavDataGLO(),InputOneNavDataBDS()，输入导航文件[两种模式：a).单系统计算, b).双系统联合计算]
    /// 6. 调用InputOneSatPreEphValue() 输入精密星历(有时需要，无时)
    /// 7. 调用InputDelSatList() 输入黑名单数据
    /// 8. 循环调用InputEpochObsData()输入观测数据
    /// 9. 调用StartProcess，启动计算
    /// 10.调用GetSolveResultsBaseData的函数获得相关运算结果[为了实现方便，在每一种模式下，DLL都输出结果。对于固定解而言，当求解失败时，结果也会输出（此时，如果用户输入了天线改正信息，则固定解的结果值为0;反之，若没有输入天线改正信息，则质心改正无法求取，则依据相位中心的结果输出）]。
    /// 11.调用DiposeProcess()释放内存
    /// </summary>     
    public class SBLProcess
    {
        //--------------------------------------------------------------
        // 基/距/流都共用的C++接口(引用C++动态库中的函数接口)
        //--------------------------------------------------------------
        public const Int32 BLCORE_NSAT_GPS = 35;
        /// <summary>
        /// Per-system satellite capacities. 33 holds the GPS value, 35 for GPS.
        /// </summary>
        public const int BLCORE_NSAT_GLO = 32;
        public const int BLCORE_NSAT_BDS = 64;
        public const int BLCORE_NSAT_GAL = 40;


        #region 单基线(距离测量)处理动态库接口
        /// <summary>
        /// 初始化数据--->一定是第一个调用的函数
        /// </summary>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateBLProcess();
        /// <summary>
        /// Same as CreateBLProcess, with the log file path and level passed to the engine.
        /// </summary>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CreateBLProcessWithTrace(string flog, int level);

        /// <summary>
        /// 输入天线偏心改正数据,分别为移动站，基准站
        /// </summary>
        /// <param name="RovXYZ">移动站坐标初值（X，Y，Z）</param>
        /// <param name="L1PCOR">移动站L1天线偏心改正信息（北，东，高）</param>
        /// <param name="L2PCOR"> 移动站L2天线偏心改正信息（北，东，高）</param>
        /// <param name="TrueHgtR"> 移动站天线高（单位：m）</param>
        /// <param name="RefXYZ">基准站XYZ坐标初值（X，Y，Z）</param>
        /// <param name="L1PCOB">基准站L1天线偏心改正信息（北，东，高）</param>
        /// <param name="L2PCOB">基准站L2天线偏心改正信息（北，东，高）</param>
        /// <param name="TrueHgtB"> 基准站天线高（单位：m）</param>
        /// <returns>
        /// 无含义
        /// </returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputAntCorrData(
            double[] RovXYZ, double[] L1PCOR, double[] L2PCOR, double TrueHgtR,
            double[] RefXYZ, double[] L1PCOB, double[] L2PCOB, double TrueHgtB
         );

        /// <summary>
        /// 输入DLL功能参数配置
        /// 注意：内函数中的curTime = start[0]是UTC时间系统，千万注意: GPStime = UTC + LeapSecond
        /// </summary>
        /// <param name="mode">0:移动站;1距离</param>
        /// <param name="elmin">高度角限制</param>
        /// <param name="tint">采样间隔</param>
        /// <param name="epmin">
        /// 历元采样间隔:最小取epmin个历元执行一次参数估计
        /// 当求坐标时：需要模糊度固定，需要满足定位历元间隔；
        /// 当求模糊度时：内务点坐标按",历元间隔策略“转为观测值
        /// </param>
        /// <param name="orbittype">0：广播星历；1：精密星历</param>
        /// <param name="usedsys">0：GPS；1：BD；2：GLO</param>
        /// <param name="PStd">伪码精度：还没有使用</param>
        /// <param name="LStd">载波精度：还没有使用</param>
        /// <param name="tropopt">对流层处理方式：(2.1.x不改变)还没有使用--0：改进型霍普菲尔德模型(HOPF)；1:带有分量参数的对流层模型</param>
        /// <param name="TropPS">气温压强参数：(2.1.x不改变)还没有使用</param>
        /// <param name="TropTS">气温参数(2.1.x不改变)还没有使用</param>
        /// <param name="TropHS">湿度参数(2.1.x不改变)还没有使用</param>
        /// <param name="lcModeDist">
        /// lcModeDistLimit=10公里，当基线长没有超过10公里时，电离摇层不会过大,在基线长没有超过10km时，可用LC或者LCWL.
        /// 理由：10km=》0.01% => 1m*0.0001=0.0001-0.001m
        /// </param>
        /// <param name="l1Fixeddist"></param>
        /// <param name="AutoProcMode">
        /// 自动解算模式：idThrCycles--15.5731;idRMSWL--0.3703;IdRMSNL--0.7962;IdRMSL1--5.2324;IdRMSL2--12.689;训练Cycles阈值 WL，NL，L1，L2残差阈值---不可更改
        /// idInitThrCyc--0==》15.5731;idInitThrWL--1==》 0.3703;idInitThrNL--2==》 0.7962;idInitThrL1--3==》 5.2324;idInitThrL2--4==》12.689;---初始阈值，可以稍微调整，效果不大
        /// IdMaxCycles--1==》idMaxThr_Cyc===》20.5731; idMaxRS_WL--2==》idMaxThr_WL===》0.4703;IdMaxRS_NL--3==》idMaxThr_NL===》0.8962;IdMaxRS_L1--4==》idMaxThr_L1===》5.3324;IdMaxRS_L2--5==》idMaxThr_L2===》13.889;最大阈值，可调整性很大--
        /// 阈值目前还没有使用
        /// </param>
        /// <param name="croosErrTol">周跳检测：两颗卫星的双差周跳量超过了这个门限值，一定存在周跳</param>
        /// <param name="csLimit">锁偿数：锁偿数超过了这个门限值之后，认为有周跳</param>
        /// <param name="ratio">固定解模糊度解算的自由度影响参数((2.1.x不改变)</param>
        /// <param name="SingleX2CheckCoef">单频检验参数</param>
        /// <param name="DoubleX2CheckCoef">双颇检验参数</param>
        /// <param name="tsw">事件驱动开始的周计数(GPS)，tew>0</param>
        /// <param name="tss">事件驱动开始的周计数(GPS)，tew=0时为忽略参数</param>
        /// <param name="tew">事件驱动开始的周秒(GPS)，tes>0</param>
        /// <param name="tes">事件驱动开始的周秒(GPS)，tew=0时为忽略参数</param>
        /// <param name="GalL1Ind">伽利略L1频段的类型：0--'C', 1--'X' </param>
        /// <param name="GalL2Ind">伽利略L2频段的类型：0--'Q', 1--'X' </param>
        /// <param name="CmpL1Ind">北斗L1频段的类型：0--'I',1--'Q',2--'X' </param>
        /// <param name="CmpL2Ind">北斗L2频段的类型：0--'I',1--'Q',2--'X' </param>
        /// <param name="GPSRefSate">GPS最高卫星(PRN)： >0; </param>
        /// <param name="BDSRefSate">BDS最高卫星(PRN)： >0; </param>
        /// <param name="BDSComSolve">北斗共星模式：0--非联合计算，1--联合计算 </param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputSolveConfig(
            Int32 mode, double elmin, double tint,
            Int32 epmin, double lcModeDist, double l1Fixeddist,
            int orbittype, int[] usedsys,
            double croosErrTol, double csLimit, double ratio,
                double SingleX2CheckCoef, double DoubleX2CheckCoef,
                double PStd, double LStd,
                double PeriodTime, int tropopt,
                double TropPS, double TropTS, double TropHS,
                int AutoProcMode, int tsw, double tss, int tew, double tes,
                Int32 GalL1Ind, Int32 GalL2Ind, Int32 CmpL1Ind, Int32 CmpL2Ind,
                int GPSRefSate, int BDSRefSate, int BDSComSolve);

        /// <summary>
        /// 输入电离层模型参数
        /// </summary>
        /// <param name="alpha">电离层alpha参数</param>
        /// <param name="beta">电离层beta参数</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputIonCorrData(double[] alpha, double[] beta);

        /// <summary>
        /// 输入一颗卫星的GPS广播星历
        /// </summary>
        /// <param name="prn">卫星prn</param>
        /// <param name="tocWeek">卫星星历中给出的周数</param>
        /// <param name="tocSow">卫星星历中给出的周秒</param>
        /// <param name="af0"></param>
        /// <param name="af1"></param>
        /// <param name="af2"></param>
        /// <param name="sqrtA"></param>
        /// <param name="dE"></param>
        /// <param name="dI"></param>
        /// <param name="dOmega"></param>
        /// <param name="dW"></param>
        /// <param name="dM0"></param>
        /// <param name="dDlta_N"></param>
        /// <param name="dOmegaDot"></param>
        /// <param name="dIdot"></param>
        /// <param name="dCrc"></param>
        /// <param name="dCrs"></param>
        /// <param name="dCuc"></param>
        /// <param name="dCus"></param>
        /// <param name="dCic"></param>
        /// <param name="dCis"></param>
        /// <param name="iIODE"></param>
        /// <param name="iIODC"></param>
        /// <param name="toeWeek"></param>
        /// <param name="toeSow"></param>
        /// <param name="tom"></param>
        /// <param name="iL2"></param>
        /// <param name="svh"></param>
        /// <param name="dSatPrec"></param>
        /// <param name="iL2p"></param>
        /// <param name="dTGD"></param>
        /// <param name="Fit_Interval">轨道拟合区间(拟合CRx-ERx差值时用)</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputOneNavDataGPS(int prn,
            Int32 tocWeek, double tocSow,
            double af0, double af1, double af2,
            double sqrtA, double dE, double dI, double dOmega, double dW, double dM0, double dDlta_N, double dOmegaDot, double dIdot,
            double dCrc, double dCrs, double dCuc, double dCus, double dCic, double dCis,
            Int32 iIODE, Int32 iIODC,
            Int32 toeWeek, double toeSow, double tom, int iL2, int svh, double dSatPrec, int iL2p, double dTGD, int Fit_Interval
            );

        /// <summary>
        /// 输入一颗卫星的Glonass广播星历
        /// </summary>
        /// <param name="prn">卫星prn</param>
        /// <param name="tocWeek">卫星星历中给出的周数</param>
        /// <param name="tocSow">卫星星历中给出的周秒</param>
        /// <param name="Tk"></param>
        /// <param name="Tb"></param>
        /// <param name="TauC"></param>
        /// <param name="TauN"></param>
        /// <param name="GammaN"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <param name="w"></param>
        /// <param name="xls"></param>
        /// <param name="yls"></param>
        /// <param name="zls"></param>
        /// <param name="status"></param>
        /// <param name="channel"></param>
        /// <param name="rundays"></param>
        /// <param name="leapseconds"></param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputOneNavDataGLO(int prn,
            Int32 tocWeek, double tocSow,
            double Tk, double Tb, double TauC, double TauN, double GammaN,
            double x, double y, double z, double u, double v, double w, double xls, double yls, double zls,
            Int32 status, Int32 channel, Int32 rundays, Int32 leapseconds);

        /// <summary>
        /// 输入一颗卫星的BDS广播星历
        /// </summary>
        /// <param name="prn">卫星prn</param>
        /// <param name="tocWeek">卫星星历中给出的周数</param>
        /// <param name="tocSow">卫星星历中给出的周秒</param>
        /// <param name="af0"></param>
        /// <param name="af1"></param>
        /// <param name="af2"></param>
        /// <param name="sqrtA"></param>
        /// <param name="dE"></param>
        /// <param name="dI"></param>
        /// <param name="dOmega"></param>
        /// <param name="dW"></param>
        /// <param name="dM0"></param>
        /// <param name="dDlta_N"></param>
        /// <param name="dOmegaDot"></param>
        /// <param name="dIdot"></param>
        /// <param name="dCrc"></param>
        /// <param name="dCrs"></param>
        /// <param name="dCuc"></param>
        /// <param name="dCus"></param>
        /// <param name="dCic"></param>
        /// <param name="dCis"></param>
        /// <param name="iAODE"></param>
        /// <param name="iAODC"></param>
        /// <param name="toeWeek"></param>
        /// <param name="toeSow"></param>
        /// <param name="tom"></param>
        /// <param name="iL2"></param>
        /// <param name="svh"></param>
        /// <param name="dSatPrec"></param>
        /// <param name="iL2p"></param>
        /// <param name="dTGD1"></param>
        /// <param name="dTGD2"></param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputOneNavDataBDS(int prn,
            Int32 tocWeek, double tocSow,
            double af0, double af1, double af2,
            double sqrtA, double dE, double dI, double dOmega, double dW, double dM0, double dDlta_N, double dOmegaDot, double dIdot,
            double dCrc, double dCrs, double dCuc, double dCus, double dCic, double dCis,
            Int32 iAODE, Int32 iAODC,
            Int32 toeWeek, double toeSow, double tom, int iL2, int svh, double dSatPrec, int iL2p, double dTGD1, double dTGD2
            );

        /// <summary>
        /// 输入一颗卫星的GAL广播星历
        /// </summary>
        /// <param name="prn">卫星prn</param>
        /// <param name="tocWeek">卫星星历中给出的周数</param>
        /// <param name="tocSow">卫星星历中给出的周秒</param>
        /// <param name="af0"></param>
        /// <param name="af1"></param>
        /// <param name="af2"></param>
        /// <param name="sqrtA"></param>
        /// <param name="dE"></param>
        /// <param name="dI"></param>
        /// <param name="dOmega"></param>
        /// <param name="dW"></param>
        /// <param name="dM0"></param>
        /// <param name="dDlta_N"></param>
        /// <param name="dOmegaDot"></param>
        /// <param name="dIdot"></param>
        /// <param name="dCrc"></param>
        /// <param name="dCrs"></param>
        /// <param name="dCuc"></param>
        /// <param name="dCus"></param>
        /// <param name="dCic"></param>
        /// <param name="dCis"></param>
        /// <param name="iIODnav"></param>
        /// <param name="toeWeek"></param>
        /// <param name="toeSow"></param>
        /// <param name="tom"></param>
        /// <param name="iL2"></param>
        /// <param name="svh"></param>
        /// <param name="dSatPrec"></param>
        /// <param name="iL2p"></param>
        /// <param name="dBGD1"></param>
        /// <param name="dBGD2"></param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputOneNavDataGAL(int prn,
            Int32 tocWeek, double tocSow,
            double af0, double af1, double af2,
            double sqrtA, double dE, double dI, double dOmega, double dW, double dM0, double dDlta_N, double dOmegaDot, double dIdot,
            double dCrc, double dCrs, double dCuc, double dCus, double dCic, double dCis,
            Int32 iIODnav,
            Int32 toeWeek, double toeSow, double tom, int iL2, int svh, double dSatPrec, int iL2p, double dBGD1, double dBGD2
            );

        /// <summary>
        /// 输入精密星历(将精密星历转为多项式进行轨道的求解)
        ///     输入一颗卫星的预报星历（采样时间为1/5分钟）
        /// </summary>
        /// <param name="type">0:x；1:y；2:z。3:c(钟差)</param>
        /// <param name="sys">系统定义：和书签文件一致,ObsSatelliteList中,sys=0:0x00，GPS；sys=1:0x01，BDS；sys=2:0x02，GLO</param>
        /// <param name="prn">卫星的SVPRN</param>
        /// <param name="num_of_epoch">该颗卫星的预报星历历元数</param>
        /// <param name="week">整周计数</param>
        /// <param name="sow">周秒</param>
        /// <param name="value">数值</param>
        /// <returns>卫星</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputOneSatPreEphValue(Int32 type, Int32 sys, Int32 prn,
            Int32 num_of_epoch, Int32[] week,
            double[] sow, double[] value);

        /// <summary>
        /// 输入一个历元的原始观测值数据
        /// </summary>
        /// <param name="weekR">及站观测历元整周计数</param>
        /// <param name="sowR">及站观测历元整秒计数</param>
        /// <param name="nsR"></param>
        /// <param name="satR"></param>
        /// <param name="PR"></param>
        /// <param name="LR"></param>
        /// <param name="weekB"></param>
        /// <param name="sowB"></param>
        /// <param name="nsB"></param>
        /// <param name="satB"></param>
        /// <param name="PB"></param>
        /// <param name="LB"></param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputEpochObsData(Int32 weekR, double sowR, Int32 nsR, Int32[] satR, double[,] PR, double[,] LR,
                                                   Int32 weekB, double sowB, Int32 nsB, Int32[] satB, double[,] PB, double[,] LB);

        /// <summary>
        /// 基于原始观测值进行基线解算
        /// 注意：星历计时系统使用GPS
        /// </summary>
        /// <param name="SolveState">解状态</param>
        /// <returns>该历元是否求解算成功</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int StartProcess(ref Int32 SolveState);

        /// <summary>
        /// 释放内存
        /// </summary>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int DiposeProcess();
        #endregion

        #region  求解结果获取
        /// <summary>
        ///  获得相关运算结果 [为了实现方便，在每一种模式下，DLL都输出结果。对于固定解而言，当求解失败时，结果也会输出（此时，如果用户输入了天线改正信息，则固定解的结果值为0;反之，若没有输入天线改正信息，则质心改正无法求取，则依据相位中心的结果输出）]。
        ///  方差的有效计算依赖:单位权中误差ppm(ref),观测值的权，参数的法方差矩阵(named cAX)
        ///  说明:对于RTK求解应该没用
        ///  在该模式下，方差往往达不到置信度，需要处理，否则输出至外业文件无法奏效
        /// </summary>
        /// <param name="mode">0：移动站；1.距离</param>
        /// <param name="IsHaveSolved">固定解是否已经求解的标识</param>
        /// <param name="IsSolveCorrect">求解是否正常</param>
        /// <param name="IsEligible">解是否合格</param>
        /// <param name="QcStandard">返回QC标准:1.QC_STANDARD_Null;2.QC_STANDARD_SUM;3.QC_STANDARD_CM</param>
        /// <param name="ratio">比率检验值(过小,则说明模糊度固定不可信)</param>
        /// <param name="ratiolimit">比率检验限值</param>
        /// <param name="FCB">伽利略频间差(GLO的FCB)</param>
        /// <param name="FCBLimitMax">限差阈值最大值，以度为单位</param>
        /// <param name="StdLength">距离精度(单位为m)</param>
        /// <param name="StdLengthlimit">距离精度独立限差</param>
        /// <param name="Stdpos">绝对坐标精度(单位为m)</param>
        /// <param name="Stdposlimit">绝对点精度独立限差</param>
        /// <param name="StdposHorizontal">绝对坐标精度(平差)H</param>
        /// <param name="StdposHorizontallimit">绝对坐标精度(平差)H</param>
        /// <param name="StdposVertical">绝对坐标精度(平差)V</param>
        /// <param name="StdposVerticallimit">绝对坐标精度(平差)V</param>

        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetSolveResultsBaseData(ref Int32 mode, ref bool IsHaveSolved, ref bool IsSolveCorrect, ref bool IsEligible,
            ref Int32 QcStandard, ref double ratio, ref double ratiolimit, ref double FCB, ref double FCBLimitMax,
            ref double StdLength, ref double StdLengthlimit, ref double Stdpos, ref double Stdposlimit,
            ref double StdposHorizontal, ref double StdposHorizontallimit, ref double StdposVertical, ref double StdposVerticallimit);

        /// <summary>
        /// 获取相位中心某种结果(固定解)
        /// 备注：当求解不成功时，也会有输出结果
        /// </summary>
        /// <param name="mode">模式：0-强制固定非固定解和(未求解出固定解和求解出的固定解未通过检验而被替换为非固定解)； 1-求解出固定解</param>
        /// <param name="DX">坐标差X</param>
        /// <param name="DY">y</param>
        /// <param name="DZ">z</param>
        /// <param name="Length">距离</param>
        /// <param name="LgtHor">水平距离</param>
        /// <param name="LgtVer">垂直距离</param>
        /// <param name="DOF">计算的自由度(未固定解DOF=观测值-3)</param>
        /// <param name="FCB">伽利略FCB</param>
        /// <param name="DXYZ00">XYZ-Cov,X:X</param>
        /// <param name="DXYZ01">XYZ-Cov,X:Y</param>
        /// <param name="DXYZ02">XYZ-Cov,X:Z</param>
        /// <param name="DXYZ10">XYZ-Cov,Y:X</param>
        /// <param name="DXYZ11">XYZ-Cov,Y:Y</param>
        /// <param name="DXYZ12">XYZ-Cov,Y:Z</param>
        /// <param name="DXYZ20">XYZ-Cov,Z:X</param>
        /// <param name="DXYZ21">XYZ-Cov,Z:Y</param>
        /// <param name="DXYZ22">XYZ-Cov,Z:Z</param>
        /// <param name="DxyH00">DxyH-Cov,X:N</param>
        /// <param name="DxyH01">DxyH-Cov,X:E</param>
        /// <param name="DxyH02">DxyH-Cov,X:H</param>
        /// <param name="DxyH10">DxyH-Cov,Y:N</param>
        /// <param name="DxyH11">DxyH-Cov,Y:E</param>
        /// <param name="DxyH12">DxyH-Cov,Y:H</param>
        /// <param name="DxyH20">DxyH-Cov,Z:N</param>
        /// <param name="DxyH21">DxyH-Cov,Z:E</param>
        /// <param name="DxyH22">DxyH-Cov,Z:H</param>
        /// <param name="StdPos">Pos Std</param>
        /// <param name="StdLgt">Lgt Std</param>
        /// <param name="ppm"></param>
        /// <param name="rms"></param>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetTripDiffSol(
            ref Int32 mode, ref double DX, ref double DY, ref double DZ,
            ref double Length, ref double LgtHor, ref double LgtVer,
            ref Int32 DOF, ref double FCB,
            ref double DXYZ00, ref double DXYZ01, ref double DXYZ02,
            ref double DXYZ10, ref double DXYZ11, ref double DXYZ12,
            ref double DXYZ20, ref double DXYZ21, ref double DXYZ22,
            ref double DxyH00, ref double DxyH01, ref double DxyH02,
            ref double DxyH10, ref double DxyH11, ref double DxyH12,
            ref double DxyH20, ref double DxyH21, ref double DxyH22,
            ref double StdPos, ref double StdLgt,  ref double ppm, ref double rms);


        /// <summary>
        /// 获取浮点解的地点数目(浮点Sol指浮点和)
        /// </summary>       
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatSolNum();

        /// <summary>
        /// 获取指定浮点解中卫星数目
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatSolSatNum(int index);

        /// <summary>
        /// 获取指定浮点解中各卫星列表
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="sys">缓存，指定浮点解中的卫星系统，0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">缓存，指定浮点解中的卫星PRN</param>
        /// <returns>返回实际系统数则大于等于0</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatSolSatList(int index, int maxsize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sys, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] prn);


        /// <summary>
        /// 获取指定浮点解中某卫星的chceck信息
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <param name="sys">0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">卫星PRN</param>
        /// <returns>返回实际系统数则大于等于0</returns>

        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatSolResListSize(int index, int sys, int prn, int type);

        /// <summary>
        /// 获取指定浮点解中某卫星的chceck信息
        /// </summary>
        /// <param name="index">解的代数</param>
        /// <param name="sys">伏星系统0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">浮点解卫星PRN</param>
        /// <param name="type">getdata -验后方差0 </param>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="week">缓存,时刻 整周数</param>
        /// <param name="sow">缓存,时刻 周数</param>
        /// <param name="res">缓存,结果</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatSolResList(int index, int sys, int prn, int type, int maxsize,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] res);

        /// <summary>
        /// 获取指定浮点解基本结果的方式
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <param name="mode">模式</param>
        /// <param name="DX">坐标差X</param>
        /// <param name="DY">y</param>
        /// <param name="DZ">z</param>
        /// <param name="Length">距离</param>
        /// <param name="LgtHor">水平距离</param>
        /// <param name="LgtVer">垂直距离</param>
        /// <param name="DOF">计算的自由度(未固定解DOF=观测值-3)</param>
        /// <param name="FCB">伽利略FCB</param>
        /// <param name="DXYZ00"></param>
        /// <param name="DXYZ01"></param>
        /// <param name="DXYZ02"></param>
        /// <param name="DXYZ10"></param>
        /// <param name="DXYZ11"></param>
        /// <param name="DXYZ12"></param>
        /// <param name="DXYZ20"></param>
        /// <param name="DXYZ21"></param>
        /// <param name="DXYZ22"></param>
        /// <param name="DxyH00"></param>
        /// <param name="DxyH01"></param>
        /// <param name="DxyH02"></param>
        /// <param name="DxyH10"></param>
        /// <param name="DxyH11"></param>
        /// <param name="DxyH12"></param>
        /// <param name="DxyH20"></param>
        /// <param name="DxyH21"></param>
        /// <param name="DxyH22"></param>
        /// <param name="StdPos"></param>
        /// <param name="StdLgt"></param>
        /// <param name="ppm"></param>
        /// <param name="rms"></param>
        /// <returns>返回值意义下一节</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatSolBaseData(
            int index, ref int mode, ref double DX, ref double DY, ref double DZ,
               ref double Length, ref double LgtHor, ref double LgtVer,
                ref int DOF, ref double FCB,
                ref double DXYZ00, ref double DXYZ01, ref double DXYZ02,
                ref double DXYZ10, ref double DXYZ11, ref double DXYZ12,
                ref double DXYZ20, ref double DXYZ21, ref double DXYZ22,
                ref double DxyH00, ref double DxyH01, ref double DxyH02,
                ref double DxyH10, ref double DxyH11, ref double DxyH12,
                ref double DxyH20, ref double DxyH21, ref double DxyH22,
                 ref double StdPos, ref double StdLgt, ref double ppm, ref double rms);


        /// <summary>
        /// 获取所有浮点解的模式
        /// </summary>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="mode">缓存,16进制的模式ID</param>
        /// <returns>返回所有浮点解的数量</returns>
        // the same native function as GetFloatSolNum() above, which the callers use
        //[DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        //public static extern int GetFloatSolNum(int maxsize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] mode);

        /// <summary>
        /// 获取制定模式浮点解卫星数目
        /// </summary>
        /// <param name="mode">模式BDS/GPS/GLO/ALL等,详情可以查看宏定义*_MODEIDL</param>
        /// <returns>卫星的数目，失败返回－１</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFloatSolSatNum(int mode);

        /// <summary>
        /// 获取制定模式浮点解卫星列表
        /// </summary>
        /// <param name="mode">模式BDS/GPS/GLO/ALL等,详情可以查看宏定义*_MODEIDL</param>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="sys">缓存，指定浮点解中的卫星系统，0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">缓存，指定浮点解中的卫星PRN</param>
        /// <returns>返回实际系统数则大于等于0</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFloatSolSatList(int mode, int maxsize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sys, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] prn);

        /// <summary>
        /// 获取制定模式某卫星的chceck信息
        /// </summary>
        /// <param name="mode">模式BDS/GPS/GLO/ALL等,详情可以查看宏定义*_MODEIDL</param>
        /// <param name="sys">0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">浮点解卫星PRN</param>
        /// <param name="type">getdata -验后方差0 </param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFloatSolResListSize(int mode, int sys, int prn, int type);

        /// <summary>
        /// 获取制定模式浮点解某卫星结果列表
        /// </summary>
        /// <param name="mode">模式BDS/GPS/GLO/ALL等,详情可以查看宏定义*_MODEIDL</param>
        /// <param name="sys">0=GPS;1=BD;2=GLO</param>
        /// <param name="prn">卫星的prn</param>
        /// <param name="type">0表示 CHK 1表示 X2 2表示 J</param>
        /// <param name="maxsize">数组的最大大小</param>
        /// <param name="week">（缓存）数据采集时刻的周数</param>
        /// <param name="sow"> （缓存）数据采集时刻的周秒</param>
        /// <param name="res">（缓存）检验值结果</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFloatSolResList(int mode, int sys, int prn, int type, int maxsize,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] res);

        /// <summary>
        /// 获取制定模式浮点解的基本结果
        /// </summary>
        /// <param name="mode">模式</param>
        /// <param name="DX">坐标差X</param>
        /// <param name="DY">y</param>
        /// <param name="DZ">z</param>
        /// <param name="Length">距离</param>
        /// <param name="LgtHor">水平距离</param>
        /// <param name="LgtVer">垂直距离</param>
        /// <param name="DOF">计算的自由度(未固定解DOF=观测值-3)</param>
        /// <param name="FCB">伽利略FCB</param>
        /// <param name="DXYZ00"></param>
        /// <param name="DXYZ01"></param>
        /// <param name="DXYZ02"></param>
        /// <param name="DXYZ10"></param>
        /// <param name="DXYZ11"></param>
        /// <param name="DXYZ12"></param>
        /// <param name="DXYZ20"></param>
        /// <param name="DXYZ21"></param>
        /// <param name="DXYZ22"></param>
        /// <param name="DxyH00"></param>
        /// <param name="DxyH01"></param>
        /// <param name="DxyH02"></param>
        /// <param name="DxyH10"></param>
        /// <param name="DxyH11"></param>
        /// <param name="DxyH12"></param>
        /// <param name="DxyH20"></param>
        /// <param name="DxyH21"></param>
        /// <param name="DxyH22"></param>
        /// <param name="StdPos"></param>
        /// <param name="StdLgt"></param>
        /// <param name="ppm"></param>
        /// <param name="rms"></param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFloatSolBaseData(
            ref int mode, ref double DX, ref double DY, ref double DZ,
               ref double Length, ref double LgtHor, ref double LgtVer,
                ref int DOF, ref double FCB,
                ref double DXYZ00, ref double DXYZ01, ref double DXYZ02,
                ref double DXYZ10, ref double DXYZ11, ref double DXYZ12,
                ref double DXYZ20, ref double DXYZ21, ref double DXYZ22,
                ref double DxyH00, ref double DxyH01, ref double DxyH02,
                ref double DxyH10, ref double DxyH11, ref double DxyH12,
                ref double DxyH20, ref double DxyH21, ref double DxyH22,
                 ref double StdPos, ref double StdLgt, ref double ppm, ref double rms);

        /// <summary>
        /// 获取固定解的地点数目(固定解,只能有一个)
        /// </summary>        
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFixedSolNum();

        /// <summary>
        /// 获取指定固定解中卫星数目
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFixedSolSatNum(int index);

        /// <summary>
        /// 获取指定固定解中各卫星列表
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="sys">缓存，指定固定解中的卫星系统，0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">缓存，指定固定解中的卫星PRN</param>
        /// <returns>返回实际系统数则大于等于0</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFixedSolSatList(int index, int maxsize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sys, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] prn);


        /// <summary>
        /// 获取指定固定解中某卫星的chceck信息
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <param name="sys">0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">卫星PRN</param>
        /// <returns>返回实际系统数则大于等于0</returns>

        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFixedSolResListSize(int index, int sys, int prn, int type);

        /// <summary>
        /// 获取指定固定解中某卫星的chceck信息
        /// </summary>
        /// <param name="index">解的代数</param>
        /// <param name="sys">伏星系统0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">浮点解卫星PRN</param>
        /// <param name="type">getdata -验后方差0 </param>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="week">缓存,时刻 整周数</param>
        /// <param name="sow">缓存,时刻 周数</param>
        /// <param name="res">缓存,结果</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFixedSolResList(int index, int sys, int prn, int type, int maxsize,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] res);

        /// <summary>
        /// 获取指定固定解基本结果的方式
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <param name="mode">模式</param>
        /// <param name="DX">坐标差X</param>
        /// <param name="DY">y</param>
        /// <param name="DZ">z</param>
        /// <param name="Length">距离</param>
        /// <param name="LgtHor">水平距离</param>
        /// <param name="LgtVer">垂直距离</param>
        /// <param name="DOF">计算的自由度(未固定解DOF=观测值-3)</param>
        /// <param name="FCB">伽利略FCB</param>
        /// <param name="DXYZ00"></param>
        /// <param name="DXYZ01"></param>
        /// <param name="DXYZ02"></param>
        /// <param name="DXYZ10"></param>
        /// <param name="DXYZ11"></param>
        /// <param name="DXYZ12"></param>
        /// <param name="DXYZ20"></param>
        /// <param name="DXYZ21"></param>
        /// <param name="DXYZ22"></param>
        /// <param name="DxyH00"></param>
        /// <param name="DxyH01"></param>
        /// <param name="DxyH02"></param>
        /// <param name="DxyH10"></param>
        /// <param name="DxyH11"></param>
        /// <param name="DxyH12"></param>
        /// <param name="DxyH20"></param>
        /// <param name="DxyH21"></param>
        /// <param name="DxyH22"></param>
        /// <param name="StdPos"></param>
        /// <param name="StdLgt"></param>
        /// <param name="ppm"></param>
        /// <param name="rms"></param>
        /// <returns>返回值意义下一节</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFixedSolBaseData(
            int index, ref int mode, ref double DX, ref double DY, ref double DZ,
               ref double Length, ref double LgtHor, ref double LgtVer,
                ref int DOF, ref double FCB,
                ref double DXYZ00, ref double DXYZ01, ref double DXYZ02,
                ref double DXYZ10, ref double DXYZ11, ref double DXYZ12,
                ref double DXYZ20, ref double DXYZ21, ref double DXYZ22,
                ref double DxyH00, ref double DxyH01, ref double DxyH02,
                ref double DxyH10, ref double DxyH11, ref double DxyH12,
                ref double DxyH20, ref double DxyH21, ref double DxyH22,
                 ref double StdPos, ref double StdLgt, ref double ppm, ref double rms);


        /// <summary>
        /// 获取所有固定解的模式
        /// </summary>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="mode">缓存,16进制的模式ID</param>
        /// <returns>返回所有固定解的数量</returns>
        // the same native function as GetFixedSolNum() above, which the callers use
        //[DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        //public static extern int GetFixedSolNum(int maxsize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] mode);

        /// <summary>
        /// 获取制定模式固定解卫星数目
        /// </summary>
        /// <param name="mode">模式BDS/GPS/GLO/ALL等,详情可以查看宏定义*_MODEIDL</param>
        /// <returns>卫星的数目，失败返回－１</returns>
        [DllImport("libALStaticSolve_cbb.dll", EntryPoint = "GetModeFixedSolSatNum", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFixedtSolSatNum(int mode);

        /// <summary>
        /// 获取制定模式固定解卫星列表
        /// </summary>
        /// <param name="mode">模式BDS/GPS/GLO/ALL等,详情可以查看宏定义*_MODEIDL</param>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="sys">缓存，指定固定解中的卫星系统，0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">缓存，指定固定解中的卫星PRN</param>
        /// <returns>返回实际系统数则大于等于0</returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFixedSolSatList(int mode, int maxsize, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sys, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] prn);

        /// <summary>
        /// 获取制定模式某卫星的chceck信息
        /// </summary>
        /// <param name="mode">模式BDS/GPS/GLO/ALL等,详情可以查看宏定义*_MODEIDL</param>
        /// <param name="sys">0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">固定解卫星PRN</param>
        /// <param name="type">getdata -验后方差0 </param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFixedSolResListSize(int mode, int sys, int prn, int type);

        /// <summary>
        /// 获取制定模式浮点解某卫星结果列表
        /// </summary>
        /// <param name="mode">模式BDS/GPS/GLO/ALL等,详情可以查看宏定义*_MODEIDL</param>
        /// <param name="sys">0=GPS;1=BD;2=GLO</param>
        /// <param name="prn">卫星的prn</param>
        /// <param name="type">0表示 CHK 1表示 X2 2表示 J</param>
        /// <param name="maxsize">数组的最大大小</param>
        /// <param name="week">（缓存）数据采集时刻的周数</param>
        /// <param name="sow"> （缓存）数据采集时刻的周秒</param>
        /// <param name="res">（缓存）检验值结果</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFixedSolResList(int mode, int sys, int prn, int type, int maxsize,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] res);

        /// <summary>
        /// 获取制定模式固定解的基本结果
        /// </summary>
        /// <param name="mode">模式</param>
        /// <param name="DX">坐标差X</param>
        /// <param name="DY">y</param>
        /// <param name="DZ">z</param>
        /// <param name="Length">距离</param>
        /// <param name="LgtHor">水平距离</param>
        /// <param name="LgtVer">垂直距离</param>
        /// <param name="DOF">计算的自由度(未固定解DOF=观测值-3)</param>
        /// <param name="FCB">伽利略FCB</param>
        /// <param name="DXYZ00"></param>
        /// <param name="DXYZ01"></param>
        /// <param name="DXYZ02"></param>
        /// <param name="DXYZ10"></param>
        /// <param name="DXYZ11"></param>
        /// <param name="DXYZ12"></param>
        /// <param name="DXYZ20"></param>
        /// <param name="DXYZ21"></param>
        /// <param name="DXYZ22"></param>
        /// <param name="DxyH00"></param>
        /// <param name="DxyH01"></param>
        /// <param name="DxyH02"></param>
        /// <param name="DxyH10"></param>
        /// <param name="DxyH11"></param>
        /// <param name="DxyH12"></param>
        /// <param name="DxyH20"></param>
        /// <param name="DxyH21"></param>
        /// <param name="DxyH22"></param>
        /// <param name="StdPos"></param>
        /// <param name="StdLgt"></param>
        /// <param name="ppm"></param>
        /// <param name="rms"></param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetModeFixedSolBaseData(
            ref int mode, ref double DX, ref double DY, ref double DZ,
               ref double Length, ref double LgtHor, ref double LgtVer,
                ref int DOF, ref double FCB,
                ref double DXYZ00, ref double DXYZ01, ref double DXYZ02,
                ref double DXYZ10, ref double DXYZ11, ref double DXYZ12,
                ref double DXYZ20, ref double DXYZ21, ref double DXYZ22,
                ref double DxyH00, ref double DxyH01, ref double DxyH02,
                ref double DxyH10, ref double DxyH11, ref double DxyH12,
                ref double DxyH20, ref double DxyH21, ref double DxyH22,
                 ref double StdPos, ref double StdLgt, ref double ppm, ref double rms);

        #endregion

        #region "提取浮点解模糊度与参数信息"
        /// <summary>
        /// 获取协因数矩阵（只有浮点解有）
        /// </summary>
        /// <param name="index">指定浮点解</param>
        /// <param name="maxambc">缓存最大值</param>
        /// <param name="Qb">缓存，模糊度的协因数矩阵</param> 
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatAmbCov(int index, int maxambc, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  double[] Qb);

        /// <summary>
        /// 获取浮点解的模糊度数目
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatSolAmbNum(int index);

        /// <summary>
        /// 获取浮点解的模糊度列表
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <param name="maxsize">缓存最大值</param>
        /// <param name="sys">缓存，指定固定解中的卫星系统，0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">缓存，指定固定解中的卫星PRN</param>
        /// <param name="sIdx">缓存，起始整数解在FCB中标识</param>
        /// <param name="eIdx">缓存，最后一个整数解在FCB中标识</param>
        /// <param name="week_ts">缓存，模糊度计算的起始时刻GPS周</param>
        /// <param name="sow_ts">缓存，模糊度计算的起始时刻GPS周秒</param>
        /// <param name="week_te">缓存，模糊度计算的终止时刻GPS周</param>
        /// <param name="sow_te">缓存，模糊度计算的终止时刻GPS周秒</param>
        /// <param name="RmsCM">缓存，自同以来，判断粗差的rms</param>
        /// <param name="RmsL2">缓存，互异关联，判断粗差的rms</param>
        /// <param name="RelatedObsNumCM">缓存，自同关联的观测值的个数</param> 
        /// <param name="RelatedObsNumL2">缓存，互异关联的观测值的个数</param> 
        /// <param name="DeletedObsNumCM">缓存，自同剪裁的观测值的个数</param> 
        /// <param name="DeletedObsNumL2">缓存，互异剪裁的观测值的个数</param> 
        /// <param name="NCCalued">缓存，宽窄巷值(多频场合需要)</param> 
        /// <param name="N2Calued">缓存，窄巷值(多频场合需要)</param>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFloatSolAmbListData(int index
            , int maxsize
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sys
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] prn
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sIdx
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] eIdx
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week_ts
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow_ts
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week_te
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow_te
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] RmsCM
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] RmsL2
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] RelatedObsNumCM
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] RelatedObsNumL2
             , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] DeletedObsNumCM
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] DeletedObsNumL2
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] NCCalued
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] N2Calued
            );

        /// <summary>
        /// 获取固定解的模糊度数目
        /// </summary> 
        /// <param name="index">浮点解的代数</param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFixedSolAmbNum(int index);

        /// <summary>
        /// 获取固定解的模糊度列表
        /// </summary>
        /// <param name="index">浮点解的代数</param>
        /// <param name="maxsize">缓存最大值</param> 
        /// <param name="ratio">模糊度固定值</param> 
        /// <param name="sys">缓存，指定固定解中的卫星系统，0--GPS,1--BD,2--GLO</param>
        /// <param name="prn">缓存，指定固定解中的卫星PRN</param>
        /// <param name="sIdx">缓存，起始整数解在FCB中标识</param>
        /// <param name="eIdx">缓存，最后一个整数解在FCB中标识</param>
        /// <param name="week_ts">缓存，模糊度计算的起始时刻GPS周</param>
        /// <param name="sow_ts">缓存，模糊度计算的起始时刻GPS周秒</param>
        /// <param name="week_te">缓存，模糊度计算的终止时刻GPS周</param>
        /// <param name="sow_te">缓存，模糊度计算的终止时刻GPS周秒</param>
        /// <param name="RmsCM">缓存，自同以来，判断粗差的rms</param>
        /// <param name="RmsL2">缓存，互异关联，判断粗差的rms</param>
        /// <param name="RelatedObsNumCM">缓存，自同关联的观测值的个数</param> 
        /// <param name="RelatedObsNumL2">缓存，互异关联的观测值的个数</param> 
        /// <param name="DeletedObsNumCM">缓存，自同剪裁的观测值的个数</param> 
        /// <param name="DeletedObsNumL2">缓存，互异剪裁的观测值的个数</param> 
        /// <param name="NCCalued">缓存，宽窄巷值(多频场合需要)</param> 
        /// <param name="N2Calued">缓存，窄巷值(多频场合需要)</param>      
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetFixedSolAmbListData(int index
            , int maxsize
            , ref double ratio
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sys
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] prn
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sIdx
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] eIdx
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week_ts
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow_ts
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week_te
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow_te
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] RmsCM
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] RmsL2
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] RelatedObsNumCM
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] RelatedObsNumL2
             , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] DeletedObsNumCM
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] DeletedObsNumL2
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] NCCalued
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] N2Calued
            );
        #endregion

        #region "此次计算中需要的Data提取与配置"

        #region 被删卫星黑名单
        /// <summary>
        /// 输入被删卫星列表(输入的黑名单)
        /// </summary>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int MarkDelSatList(int num_of_sat,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] sys, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] prn);

        /// <summary>
        /// 添加被删卫星 用于动态删除观测
        /// </summary>
        /// <param name="sys"></param>
        /// <param name="prn"></param>
        /// <returns></returns>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddOneDelSat( int sys, int prn );

        /// <summary>
        /// 输入被删卫星列表
        /// </summary>
        /// <param name="solveDeletePrnlist"></param>
        public static void InputDelSatList(List<int> solveDeletePrnlist)
        {
            int kk = 0;
            int itype = 0;
            int num_of_sat = solveDeletePrnlist.Count;
            int[] sys = new int[num_of_sat];
            int[] prn = new int[num_of_sat];
            for (kk = 0; kk < num_of_sat; kk++)
            {
                // GetSatSys splits the combined number into a system code and a PRN written into
                // prn[kk]. Each entry is then given an engine bit value.
                itype = GPSData.Constant.GetSatSys(solveDeletePrnlist[kk], ref prn[kk]);
                if (itype == 0)
                {
                    sys[kk] = 1;
                }
                else if (itype == 1)
                {
                    sys[kk] = 2;
                }
                else if (itype == 2)
                {
                    sys[kk] = 4;
                }
                else if (itype == 3)
                {
                    // This mapping tests code 3 for the value 8, as the track and precise-orbit
                    // mappings do.
                    sys[kk] = 8;
                }
                else
                {
                    sys[kk] = 0;
                }
            }
            // An empty list still calls MarkDelSatList with zero entries.
            MarkDelSatList(num_of_sat, sys, prn);
        }
        #endregion

        #region 卫星跟踪区间
        /// <summary>
        /// 清除过时的卫星跟踪列表
        /// </summary>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CleanSatTrackList();


        /// <summary>
        /// 构建一个卫星的追踪历经记录
        /// </summary>
        /// <param name="type">0表示基线，1表示基准站，2表示移动站</param>
        /// <param name="sys">系统1=GPS;2=BDS;4=GLO;8=GAL</param>
        /// <param name="prn">prn</param>
        /// <param name="IsDeleted">0=未删;1=已删</param>
        /// <param name="week_of_ts_all">总体观测区间起始周数</param>
        /// <param name="sow_of_ts_all">总体观测区间起始周秒</param>
        /// <param name="week_of_te_all">总体观测区间终止周数</param>
        /// <param name="sow_of_te_all">总体观测区间终止周秒</param>
        /// <param name="interval">观测采样间隔</param>
        /// <param name="num_of_period">被删记录个数 >=0</param>
        /// <param name="week_of_ts_del">被删记录起始周数[num_of_period 个]</param>
        /// <param name="sow_of_ts_del">被删记录起始周秒[num_of_period 个]</param>
        /// <param name="week_of_te_del">被删记录终止周数[num_of_period 个]</param>
        /// <param name="sow_of_te_del">被删记录终止周秒[num_of_period 个]</param>        
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddOneSatTrackInfo(int type, int sys, int prn, int IsDeleted,
            int week_of_ts_all, double sow_of_ts_all, int week_of_te_all, double sow_of_te_all, double interval, int num_of_period,
           [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week_of_ts_del,
           [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  double[] sow_of_ts_del,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week_of_te_del,
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  double[] sow_of_te_del
        );

        /// <summary>
        /// Sends one AddOneSatTrackInfo record per satellite in satInfoList. The overall span is
        /// taken from ObsL1PeriodList, and the deleted spans come from DeletedInfoList.
        /// </summary>
        static void InputSatTrackList(int type, SateTrackList satInfoList)
        {
            int j = 0;
            // This count is never used below; each record's period count comes from its own
            // DeletedInfoList.
            Int32 numofperiod = satInfoList.datas.Count; // i.e.the number of satellites
            double interval = satInfoList.Interval;
            foreach (int key in satInfoList.datas.Keys)//GPS系统中的卫星，可能是有些被删了，但输入都是一样的
            {
                //构建时间区间
                int prn = satInfoList.datas[key].Prn;
                int itype = 0;
                int absprn = 0;
                itype = GPSData.Constant.GetSatSys(prn, ref absprn);
                SateTrack track = satInfoList.datas[key];
                int IsDeleted = track.IsDeleted ? 1 : 0;
                // For the station lists (type > 0), a satellite that is neither deleted nor has
                // any deleted span is skipped. The baseline list (type 0) sends every satellite.
                if (type > 0 && IsDeleted == 0 && track.DeletedInfoList.Count <= 0)//前提条件
                {
                    continue;
                }
                // If ObsL1PeriodList is empty, ts and te stay as freshly constructed GPStime
                // values and are passed that way.
                GPSData.GPStime ts = new GPSData.GPStime();
                GPSData.GPStime te = new GPSData.GPStime();

                //非删除初始化赋值
                if (track.ObsL1PeriodList.Count > 0)
                {
                    for (j = 0; j < track.ObsL1PeriodList.Count; j++)
                    {
                        if (j == 0)
                        {
                            ts = track.ObsL1PeriodList[j][0];
                            te = track.ObsL1PeriodList[j][1];
                        }
                        else
                        {
                            // Keeps the earliest start over all L1 periods.
                            if( ts.CompareTo( track.ObsL1PeriodList[j][0] ) > 0 )
                            {
                                ts = track.ObsL1PeriodList[j][0];
                            }
                            // This test compares te with the start of period j, but when it holds,
                            // te takes that period's end.
                            if( te.CompareTo( track.ObsL1PeriodList[j][0] ) < 0 )
                            {
                                te = track.ObsL1PeriodList[j][1];
                            }
                        }
                    }
                }

                //构建删除区间
                int num_of_period = track.DeletedInfoList.Count;
                // Each deleted span is split into parallel week and second arrays of length
                // num_of_period. Zero periods gives empty arrays.
                int[] week_of_ts_del = new int[num_of_period];
                int[] week_of_te_del = new int[num_of_period];
                double[] sow_of_ts_del = new double[num_of_period];
                double[] sow_of_te_del = new double[num_of_period];
                for (j = 0; j < num_of_period; j++)
                {
                    week_of_ts_del[j] = track.DeletedInfoList[j][0].Week;
                    week_of_te_del[j] = track.DeletedInfoList[j][1].Week;
                    sow_of_ts_del[j] = track.DeletedInfoList[j][0].Second;
                    sow_of_te_del[j] = track.DeletedInfoList[j][1].Second;
                }

                //系统类型
                if (itype == 0)
                {
                    itype = 1;
                }
                else if (itype == 1)
                {
                    itype = 2;
                }
                else if (itype == 2)
                {
                    itype = 4;
                }
                else if (itype == 3)
                {
                    itype = 8;
                }
                else
                {
                    itype = 0;
                }

                //输入
                AddOneSatTrackInfo(type, itype, absprn, IsDeleted, ts.Week, ts.Second, te.Week, te.Second, interval, num_of_period,
                    week_of_ts_del, sow_of_ts_del, week_of_te_del, sow_of_te_del);
            }
        }


        /// <summary>
        /// 输入卫星非观测区间
        /// </summary>
        /// <param name="baseline"></param>
        public static void InputSatTrackListInfo( StaticLine baseline )
        {
            // The old track list is cleared first, so records from an earlier baseline do not mix
            // with this one.
            CleanSatTrackList();

            //基线卫星
            InputSatTrackList(0, baseline.SatetrackList);

            //基准站与移动站卫星
            InputSatTrackList(1, baseline.RefObsfile.SatetrackList);
            InputSatTrackList(2, baseline.MovObsfile.SatetrackList);
        }
        #endregion

        #region 轨道插值数据
        /// <summary>
        ///预报星历值（index of_onesat,type=0:x,1:y,2:z,3:c,sys 和书签文件一致）
        /// </summary>
        private static void InputOneSatPreEphValue(int type, GPSData.SP3List sp3list)
        {
            int i, absprn, itype;

            int num_of_epoch;
            int[] week = null;
            double[] sow = null;
            double[] value = null;
            int j;
            foreach (int a in sp3list.datas.Keys)
            {
                // Keys of 0 or below are skipped and never sent to the engine.
                if (a > 0)
                {
                    i = a;
                    absprn = 0;
                    itype = 0;
                    // Same 0..3 to 1, 2, 4, 8 system mapping as in the track input.
                    itype = GPSData.Constant.GetSatSys(i, ref absprn);
                    if (itype == 0)
                    {
                        itype = 1;
                    }
                    else if (itype == 1)
                    {
                        itype = 2;
                    }
                    else if (itype == 2)
                    {
                        itype = 4;
                    }
                    else if (itype == 3)
                    {
                        itype = 8;
                    }
                    else
                    {
                        itype = 0;
                    }
                    // The double assignment has no effect; this is the epoch count for the
                    // satellite.
                    num_of_epoch = num_of_epoch = sp3list.datas[a].Count;
                    week = new Int32[num_of_epoch];
                    sow = new double[num_of_epoch];
                    value = new double[num_of_epoch];
                    j = 0;
                    // Epochs are sent in the dictionary's key enumeration order, so week, sow and
                    // value stay index-aligned. j ends equal to num_of_epoch.
                    foreach (GPSData.GPStime time in sp3list.datas[a].Keys)
                    {
                        week[j] = time.Week;
                        sow[j] = time.Second;
                        value[j++] = sp3list.datas[a][time];
                    }

                    // This call resolves to the native overload with Int32 arrays, not to this
                    // private wrapper.
                    InputOneSatPreEphValue(type, itype, absprn, j, week, sow, value);
                }
            }
        }
        #endregion

        #region 导航参数
        /// <summary>
        /// 输入星历
        /// </summary>
        /// <param name="OrbitType">0=广播星历，1=预报星历</param>
        /// <param name="strStatMsg">返回错误信息</param>
        /// <returns>1=成功，0=失败</returns>
        public static Int32 InputEphemerisInfo(Int32 OrbitType, ref string strStatMsg)
        {
            // Returns 1 unless the check for the chosen orbit type finds no data; any other
            // OrbitType value skips both checks and still returns 1.
            Int32 IsFound = 1;
            strStatMsg = "";

            //广播星历
            if (OrbitType == 0)
            {
                // Broadcast mode fails only when all four constellations have no ephemerides at
                // all; one system with data is enough to return 1.
                if( ( GPSData.Satellite.broadcastEphemeris.Count ) + ( GPSData.GloSatellite.EphemerisLists.Count ) + ( GPSData.CmpSatellite.broadcastEphemeris.Count ) + ( GPSData.GalSatellite.BrdcEphemeris.Count ) <= 0 )
                {
                    IsFound = 0;
                    strStatMsg = strStatMsg + PostProcess.Properties.Resources.strNoBrdEph;
                }
            }
            
            //预报星历
            else if (OrbitType == 1)
            {
                // Precise mode needs all four series (x, y, z, clock); an empty one of them makes
                // the whole input report failure.
                if (GPSData.PreciseSatellite.xlist.datas.Count <= 0 || GPSData.PreciseSatellite.ylist.datas.Count <= 0 || GPSData.PreciseSatellite.zlist.datas.Count <= 0 || GPSData.PreciseSatellite.clist.datas.Count <= 0)
                {                    
                    IsFound = 0;
                    strStatMsg = strStatMsg + PostProcess.Properties.Resources.strNoPreEph;
                }
            }

            //输入GPS
            for (int j = 0; j < GPSData.Satellite.broadcastEphemeris.Count; j++)
            {
                GPSData.NavData gpsnav = GPSData.Satellite.broadcastEphemeris[j];
                InputOneNavDataGPS((Int32)gpsnav.ulPRN, (Int32)(gpsnav.lWeek), gpsnav.lToc, gpsnav.dAf0, gpsnav.dAf1, gpsnav.dAf2,
                                   gpsnav.dSqr_A, gpsnav.dE, gpsnav.dI, gpsnav.dOmega, gpsnav.dW, gpsnav.dM0,
                                   gpsnav.dDlta_N, gpsnav.dOmegaDot, gpsnav.dIdot, gpsnav.dCrc, gpsnav.dCrs, gpsnav.dCuc, gpsnav.dCus, gpsnav.dCic, gpsnav.dCis,
                                   (int)gpsnav.iIODE, (int)gpsnav.dIODC, (int)(gpsnav.ulRefWeek), gpsnav.lToe, gpsnav.tom, gpsnav.iL2, gpsnav.iSatHealth, gpsnav.dSatPrec, gpsnav.iL2p, gpsnav.dTGD, (int)gpsnav.Fit_Interval);
            }

            //输入GLO
            for (int j = 0; j < GPSData.GloSatellite.EphemerisLists.Count; j++)
            {
                GPSData.GLONav glonav = GPSData.GloSatellite.EphemerisLists[j];
                InputOneNavDataGLO((Int32)(glonav.prn), (Int32)(glonav.referenceTime.Week), glonav.referenceTime.Second,
                                    glonav.Tk, glonav.Tb, glonav.TauC, glonav.TauN, glonav.GammaN,
                                    glonav.x, glonav.y, glonav.z, glonav.u, glonav.v, glonav.w, glonav.xls, glonav.yls, glonav.zls,
                                    glonav.status, glonav.channel, glonav.rundays, glonav.leapseconds);
            }


            //输入CMP
            for (int j = 0; j < GPSData.CmpSatellite.broadcastEphemeris.Count; j++)
            {
                GPSData.CMPNav cmpnav = GPSData.CmpSatellite.broadcastEphemeris[j];
                // The adjusted reference week is passed as toeWeek, while lWeek goes through
                // unchanged as tocWeek.
                Int32 ulRefWeek = (int)(cmpnav.ulRefWeek);
                // When the message week and the reference week differ by 1356 or more, 1356 is
                // added to the reference week, so both are on the same week scale before they
                // reach the engine. For example lWeek 2200 with ulRefWeek 844 gives a difference
                // of 1356, and 2200 is passed as toeWeek.
                if ((cmpnav.lWeek - ulRefWeek) >= 1356)
                {
                    ulRefWeek = ulRefWeek + 1356;
                }
                InputOneNavDataBDS((Int32)cmpnav.ulPRN, (Int32)(cmpnav.lWeek), cmpnav.lToc, cmpnav.dAf0, cmpnav.dAf1, cmpnav.dAf2,
                                   cmpnav.dSqr_A, cmpnav.dE, cmpnav.dI, cmpnav.dOmega, cmpnav.dW, cmpnav.dM0,
                                   cmpnav.dDlta_N, cmpnav.dOmegaDot, cmpnav.dIdot, cmpnav.dCrc, cmpnav.dCrs, cmpnav.dCuc, cmpnav.dCus, cmpnav.dCic, cmpnav.dCis,
                                   (int)cmpnav.iIODE, (int)cmpnav.dIODC, ulRefWeek, cmpnav.lToe, cmpnav.tom, cmpnav.iL2, cmpnav.iSatHealth, cmpnav.dSatPrec, cmpnav.iL2p, cmpnav.dTGD, cmpnav.dTGD2);
            }

            //输入GAL
            for (int j = 0; j < GPSData.GalSatellite.BrdcEphemeris.Count; j++)
            {
                GPSData.GALNav galnav = GPSData.GalSatellite.BrdcEphemeris[j];
                Int32 ulRefWeek = (int)(galnav.ulRefWeek);
                // Galileo records carry no iL2, dSatPrec or iL2p, so fixed values 1, 0 and 0 are
                // passed in their place. TransTimeofMessage takes the tom slot.
                InputOneNavDataGAL((Int32)galnav.ulPRN, (Int32)(galnav.lWeek), galnav.lToc, galnav.dAf0, galnav.dAf1, galnav.dAf2,
                                   galnav.dSqr_A, galnav.dE, galnav.dI, galnav.dOmega, galnav.dW, galnav.dM0,
                                   galnav.dDlta_N, galnav.dOmegaDot, galnav.dIdot, galnav.dCrc, galnav.dCrs, galnav.dCuc, galnav.dCus, galnav.dCic, galnav.dCis,
                                   (int)galnav.IODnav, ulRefWeek, galnav.lToe,  galnav.TransTimeofMessage, 1, galnav.iSatHealth, 0, 0, galnav.BGD1, galnav.BGD2);
            }

            //预报星历(先读入精密星历)
            if (OrbitType == 1)
            {
                // The type codes 0..3 select x, y, z and clock in the engine, so each list must go
                // with its own code.
                InputOneSatPreEphValue(0, GPSData.PreciseSatellite.xlist);
                InputOneSatPreEphValue(1, GPSData.PreciseSatellite.ylist);
                InputOneSatPreEphValue(2, GPSData.PreciseSatellite.zlist);
                InputOneSatPreEphValue(3, GPSData.PreciseSatellite.clist);
            }

            return IsFound;
        }
        #endregion

        #region 各时段的卫星跟踪数据与参考星
        /// <summary>
        /// 获取处理时段的个数
        /// </summary>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetProcessPeriodNum();

        /// <summary>
        /// 获取各处理时段的数据
        /// </summary>
        /// <param name="week_ts">缓存，时段起始GPS周</param>
        /// <param name="sow_ts">缓存，时段起始GPS周秒</param>
        /// <param name="week_te">缓存，时段终止GPS周</param>
        /// <param name="sow_te">缓存，时段终止GPS周秒</param>
        /// <param name="sIdx">缓存，起始标识</param>
        /// <param name="eIdx">缓存，终止标识</param>
        /// <param name="EpochNum">缓存，历元数</param>
        /// <param name="RefSateG">缓存，GPS参考星</param>
        /// <param name="RefSateR">缓存，GLO参考星</param>
        /// <param name="RefSateC">缓存，BDS参考星</param>
        /// <param name="RefSateE">缓存，GAL参考星</param>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetProcessPeriodData(
              [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week_ts
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow_ts
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] week_te
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] sow_te
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] sIdx
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] eIdx
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] EpochNum
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] RefSateG
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] RefSateR
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] RefSateC
            , [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]  int[] RefSateE
            );

        /// <summary>
        /// 清除各时段的参考星信息
        /// </summary>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void ClearProcessPeriodRefsat();

        /// <summary>
        /// 输入一个时段的参考星与排除卫星
        /// </summary>
        [DllImport("libALStaticSolve_cbb.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void InputOneProcessPeriodRefsat(int week_ts, double sow_ts, int week_te, double sow_te,
            int RefSateG, int RefSateR, int RefSateC, int RefSateE,
            int exclude_satG_num, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] exclude_satG,
            int exclude_satR_num, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] exclude_satR,
            int exclude_satC_num, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] exclude_satC,
            int exclude_satE_num, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] int[] exclude_satE);

        /// <summary>
        /// 输入分时段的信息
        /// </summary>   
        public static int InputProcessPeriodRefsat(List<ProcessPeriodRefsat> PeriodRefsatList)
        {
            int i, kk;
            // The exclusion buffers are fixed at 60 slots and reused across periods. A list with
            // more than 60 entries overruns them.
            int[] exclude_satG = new int[60];
            int[] exclude_satR = new int[60];
            int[] exclude_satC = new int[60];
            int[] exclude_satE = new int[60];
            for (i = 0; i < PeriodRefsatList.Count; i++)
            {
                // Slots past the current list's Count keep values from an earlier period. Only the
                // Count passed with each buffer bounds what the engine should read.
                for (kk = 0; kk < PeriodRefsatList[i].ExcludedSatG.Count; kk++)
                {
                    exclude_satG[kk] = PeriodRefsatList[i].ExcludedSatG[kk];
                }
                for (kk = 0; kk < PeriodRefsatList[i].ExcludedSatR.Count; kk++)
                {
                    exclude_satR[kk] = PeriodRefsatList[i].ExcludedSatR[kk];
                }
                for (kk = 0; kk < PeriodRefsatList[i].ExcludedSatC.Count; kk++)
                {
                    exclude_satC[kk] = PeriodRefsatList[i].ExcludedSatC[kk];
                }
                for (kk = 0; kk < PeriodRefsatList[i].ExcludedSatE.Count; kk++)
                {
                    exclude_satE[kk] = PeriodRefsatList[i].ExcludedSatE[kk];
                }

                InputOneProcessPeriodRefsat(PeriodRefsatList[i].StartTime.Week, PeriodRefsatList[i].StartTime.Second,
                    PeriodRefsatList[i].EndTime.Week, PeriodRefsatList[i].EndTime.Second,
                    PeriodRefsatList[i].RefSate, PeriodRefsatList[i].RefSateGlo, PeriodRefsatList[i].RefSateCmp, PeriodRefsatList[i].RefSateGal,
                   PeriodRefsatList[i].ExcludedSatG.Count, exclude_satG,
                   PeriodRefsatList[i].ExcludedSatR.Count, exclude_satR,
                   PeriodRefsatList[i].ExcludedSatC.Count, exclude_satC,
                   PeriodRefsatList[i].ExcludedSatE.Count, exclude_satE);
            }
            // Always returns 0, whatever the engine did.
            return 0;
        }

        /// <summary>
        /// 设置各时段的信息
        /// </summary>   
        public static void SetProcessPeriodRefsat(List<StaticSolvePeriod> PeriodList, ref List<ProcessPeriodRefsat> PeriodRefsatList)
        {
            int iP, iR;
            List<int> exclude_satG = new List<int>();
            List<int> exclude_satR = new List<int>();
            List<int> exclude_satC = new List<int>();
            List<int> exclude_satE = new List<int>();
            bool IsFirstCreate = (PeriodRefsatList.Count == 0);
            for (iP = 0; iP < PeriodList.Count; iP++)
            {
                exclude_satG.Clear();
                exclude_satR.Clear();
                exclude_satC.Clear();
                exclude_satE.Clear();
                // Each period's BDS reference satellite is placed in its own BDS exclusion list.
                // The four reference satellites are passed as -1.
                exclude_satC.Add( PeriodList[iP].RefSateCmp );
                //首次创建
                if (IsFirstCreate)
                {
                    ProcessPeriodRefsat PeriodRefsat = new ProcessPeriodRefsat();
                    PeriodRefsat.Update(PeriodList[iP].StartTime, PeriodList[iP].EndTime, -1, -1, -1, -1, exclude_satG, exclude_satR, exclude_satC, exclude_satE );
                    PeriodRefsatList.Add(PeriodRefsat);
                }
                else
                {
                    for (iR = 0; iR < PeriodRefsatList.Count; iR++)
                    {

                        // A period updates only the first existing entry it fully covers, and that
                        // entry takes the period's bounds. A period that covers no entry adds
                        // nothing.
                        if ((PeriodList[iP].StartTime <= PeriodRefsatList[iR].StartTime) && (PeriodList[iP].EndTime >= PeriodRefsatList[iR].EndTime))
                        {
                            // The same list objects are passed on every iteration and cleared at
                            // the top of the loop. If Update keeps references rather than copies,
                            // earlier entries will change.
                            PeriodRefsatList[iR].Update(PeriodList[iP].StartTime, PeriodList[iP].EndTime, -1, -1, -1, -1, exclude_satG, exclude_satR, exclude_satC, exclude_satE);
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
