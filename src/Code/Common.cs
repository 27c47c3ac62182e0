namespace Code
{
    /// <summary>  
    /// BDS星历文件头结构体
    /// </summary>
    public struct NFileHeader
    {
        /// <summary>  
        /// 电离层校正系数，a0
        /// </summary>
        public double A0;
        /// <summary>  
        /// 电离层校正系数，a1
        /// </summary>
        public double A1;
        /// <summary>  
        /// 电离层校正系数，a2
        /// </summary>
        public double A2;
        /// <summary>  
        /// 电离层校正系数,a3
        /// </summary>
        public double A3;
        /// <summary>  
        /// 电离层校正系数，b0
        /// </summary>
        public double B0;
        /// <summary>  
        /// 电离层校正系数，b1
        /// </summary>
        public double B1;
        /// <summary>  
        /// 电离层校正系数，b2
        /// </summary>
        public double B2;
        /// <summary>  
        /// 电离层校正系数，b3
        /// </summary>
        public double B3;
        /// <summary>  
        /// UTC参数,a0
        /// </summary>
        public double UTC_A0;
        /// <summary>  
        /// UTC参数,a1
        /// </summary>
        public double UTC_A1;
        /// <summary>  
        /// UTC参数基准时
        /// </summary>
        public ulong UTC_T;
        /// <summary>  
        /// UTC参数基准周
        /// </summary>
        public int UTC_W;
        /// <summary>  
        /// UTC参数新闰秒
        /// </summary>
        public double LeapSeconds;         //  NewLeapSeconds 
        /// <summary>  
        /// 用于格洛纳斯预留
        /// </summary> 
        public double EAI0;//结构体整体性扩展赋值，同样适用于其他系统
        /// <summary>
        /// Reserved extension fields that are kept so the struct layout is the same for every
        /// system.
        /// </summary>
        public double EAI1;//结构体整体性扩展赋值，同样适用于其他系统
        public double EAI2;//结构体整体性扩展赋值，同样适用于其他系统
    }

    /// <summary>  
    /// 格网改正数
    /// </summary>
    public struct Grid_Points_16
    {
        /// <summary>  
        /// 纬度改正数
        /// </summary>
        public double δφi;
        /// <summary>  
        /// 经度改正数
        /// </summary>
        public double δλi;
        /// <summary>  
        /// 高程改正数
        /// </summary>
        public double δhi;
    }


    /// <summary>  
    /// BDS观测类型
    /// </summary>   
    public enum BDSObsType
    {
        /// <summary>  
        /// B1I观测值类型
        /// </summary>   
        B1I = 1,
        /// <summary>  
        /// B2I观测值类型
        /// </summary>   
        B2I = 2,
        /// <summary>  
        /// B3I观测值类型
        /// </summary>   
        B3I = 3,
        /// <summary>  
        /// B1C观测值类型
        /// </summary>   
        B1C = 13,
        /// <summary>  
        /// B2a观测值类型
        /// </summary>   
        B2a = 53
    }

    /// <summary>  
    /// 星历操作
    /// </summary>   
    public delegate void ConStepEvent(object sender, ConStepEventArgs e);


}
