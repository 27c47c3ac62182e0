/*
 * Shared types for post-processing: two event signatures for step and info notifications, and
 * enums naming where a message comes from and how severe it is, the dynamic and static solve
 * modes, the ephemeris kind, the origin of a station position, and the status codes each stage of
 * a static solve reports.
 */
namespace PostProcess
{
    /// <summary>
    /// Uses the standard (sender, args) shape, so it can back a C# event that handlers join with
    /// +=.
    /// </summary>
    public delegate void ProStepEvent(object sender, ProStepEventArgs e);
    public delegate void ProcessInfoEvent(object sender, ProcessInfoEventArgs e);

    public enum ProInfoSourceType
    {
        ObsFile = 0,//rinex文件
        Baseline = 1,//基线文件
        Eph = 2,//星历文件
        other = 3
    };

    public enum ProInfoType
    {
        Content = 0,
        Error = 1,
        Alarm = 2
    };

    /// <summary>
    /// Auto is 0 here and in StaticSloveMode, so a default-initialized field of either type means
    /// Auto.
    /// </summary>
    public enum DynamicSloveMode
    {
        Auto = 0,
        RTD = 1,
        StopAndGO = 2,
        RTK = 3
    };
    public enum StaticSloveMode
    {
        Auto = 0,
        L1 = 1,
        L2 = 2,
        L1L2 = 3,
        Ln = 4,
        Lw = 5,
        Lc = 6
    };
    public enum EphemerisInfoType
    {
        Broadcast = 0,
        PreciseEph = 1
    }
    public enum StationPosSourceType
    {
        Rinex = 0,
        QUADATIA = 1,
        SPP = 2,
        UserInput = 3,
        BaseLine = 4,
        /// <summary>
        /// The NetAjust_ members take 5 to 8, so as the values stand, value &gt;= 5 marks any
        /// network-adjusted source.
        /// </summary>
        NetAjust_Free = 5,
        NetAjust_84Cont = 6,
        NetAjust_LocalCont = 7,
        NetAjust_2DCont = 8
    }

    /// <summary>
    /// Codes are grouped by stage in tens and leave gaps such as 15 to 19 and 36 to 39, so a range
    /// check or a cast from int can land on a value with no member.
    /// </summary>
    public enum StaticSolveState
    {
        /**********SplitPeriod**************/
        SOL_SpltPeriod_NO_SDDATA = 10,		//解算失败:分段错误，基线单差数据为空
        SOL_SpltPeriod_NO_Period = 11,		//解算失败:分段错误，没有分段
        SOL_SpltPeriod_Suc = 12,			//SplitPeriod成功

        /**********Preprocess***************/
        SOL_Preprocess_NO_Refsat = 13,		//解算失败:预处理错误，没有参考卫星
        SOL_Preprocess_Suc = 14,			//预处理成功

        /*********SolveAmbiguity************/
        SOL_ProcTriple_Fail = 20,			//处理三差失败
        SOL_ProcTriple_Suc = 21,			//处理三差成功
        /// <summary>
        /// Float codes pair an even Fail with a Suc one higher, for example L1 is 40 and 41.
        /// </summary>
        SOL_FLOAT_Lw_Fail = 30,				//Lw浮点解失败
        SOL_FLOAT_Lw_Suc = 31,				//Lw浮点解成功
        SOL_FLOAT_Lc_Fail = 32,				//Lc浮点解失败
        SOL_FLOAT_Lc_Suc = 33,				//Lc浮点解成功
        SOL_FLOAT_Ln_Fail = 34,				//Ln浮点解失败
        SOL_FLOAT_Ln_Suc = 35,				//Ln浮点解成功
        SOL_FLOAT_L1_Fail = 40,				//L1浮点解失败
        SOL_FLOAT_L1_Suc = 41,				//L1浮点解成功
        SOL_FLOAT_L2_Fail = 42,				//L2浮点解失败
        SOL_FLOAT_L2_Suc = 43,				//L2浮点解成功
        SOL_FLOAT_L1L2_Fail = 44,			//L1L2浮点解失败
        SOL_FLOAT_L1L2_Suc = 45,			//L1L2浮点解成功

        /// <summary>
        /// Ambiguity codes come in Error, Fail, Suc triplets, for example Lw is 50, 51, 52 and L1
        /// is 60, 61, 62.
        /// </summary>
        SOL_SolveAmbiguity_Lw_Error = 50,	//解算失败:解算模糊度错误，Lw
        SOL_SolveAmbiguity_Lw_Fail = 51,	//单差求解Lw模糊度失败
        SOL_SolveAmbiguity_Lw_Suc = 52,		//单差求解Lw模糊度成功
        SOL_SolveAmbiguity_Lc_Error = 53,	//解算失败:解算模糊度错误，Lc
        SOL_SolveAmbiguity_Lc_Fail = 54,	//单差求解Lc模糊度失败
        SOL_SolveAmbiguity_Lc_Suc = 55,		//单差求解Lc模糊度成功
        SOL_SolveAmbiguity_Ln_Error = 56,	//解算失败:解算模糊度错误，Ln
        SOL_SolveAmbiguity_Ln_Fail = 57,	//单差求解Ln模糊度失败
        SOL_SolveAmbiguity_Ln_Suc = 58,		//单差求解Ln模糊度成功
        SOL_SolveAmbiguity_L1_Error = 60,	//解算失败:解算模糊度错误，L1
        SOL_SolveAmbiguity_L1_Fail = 61,	//单差求解L1模糊度失败
        SOL_SolveAmbiguity_L1_Suc = 62,		//单差求解L1模糊度成功
        SOL_SolveAmbiguity_L2_Error = 63,	//解算失败:解算模糊度错误，L2
        SOL_SolveAmbiguity_L2_Fail = 64,	//单差求解L2模糊度失败
        SOL_SolveAmbiguity_L2_Suc = 65,		//单差求解L2模糊度成功
        SOL_SolveAmbiguity_L1L2_Error = 66,	//解算失败:解算模糊度错误，L1L2
        SOL_SolveAmbiguity_L1L2_Fail = 67,	//单差求解L1L2模糊度失败
        SOL_SolveAmbiguity_L1L2_Suc = 68,	//单差求解L1L2模糊度成功

        /**********FIXED解*****************/
        SOL_FIXED_Lw_Fail = 70,				//Lw固定解失败
        /// <summary>
        /// Fixed codes repeat the float layout 40 higher, so SOL_FLOAT_L1_Suc at 41 lines up with
        /// SOL_FIXED_L1_Suc at 81.
        /// </summary>
        SOL_FIXED_Lw_Suc = 71,				//Lw固定解成功
        SOL_FIXED_Lc_Fail = 72,				//Lc固定解失败
        SOL_FIXED_Lc_Suc = 73,				//Lc固定解成功
        SOL_FIXED_Ln_Fail = 74,				//Ln固定解失败
        SOL_FIXED_Ln_Suc = 75,				//Ln固定解成功
        SOL_FIXED_L1_Fail = 80,				//L1固定解失败
        SOL_FIXED_L1_Suc = 81,				//L1固定解成功
        SOL_FIXED_L2_Fail = 82,				//L2固定解失败
        SOL_FIXED_L2_Suc = 83,				//L2固定解成功
        SOL_FIXED_L1L2_Fail = 84,			//L1L2固定解失败
        SOL_FIXED_L1L2_Suc = 85,			//L1L2固定解成功
    };
}
