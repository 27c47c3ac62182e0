/*
 * Declares static P/Invoke entry points into a native library, all cdecl with ANSI strings, plus
 * serializable classes that record per-satellite data over time. SateTrackList is the root: it
 * maps an int PRN key to a SateTrack, which holds a time-sorted list of SateEpochInfo samples,
 * per-signal lists of observation periods, and deletion markers. AddPrnSateInfo and
 * AddPrnObsPeriod create a track on first use, so callers need not call isHaveSateTrack first, and
 * isPrnDeleted reads the whole-track flag and the deleted intervals to answer per-epoch queries.
 * All three classes serialize through named entries, and the readers accept streams that lack the
 * SN7 and L7 entries and the ones after them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GPSData;
using System.Collections;

namespace PostProcess
{
    /// <summary>
    /// Holds only static extern declarations, so it is never instantiated for state; every call
    /// goes straight into the native library, and any state kept between calls lives on the native
    /// side, not in this class.
    /// </summary>
    public class RTKProcess
    {

        /// <summary>
        /// Every binding below repeats these attribute settings: cdecl calling convention, ANSI
        /// marshaling for string parameters, and SetLastError so Marshal.GetLastWin32Error can be
        /// read after a call.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int satno_f(int sys, int prn);

        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int satid2no_f(string id);

        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int satsys_f(int sat, ref int prn);
        /// <summary>
        /// The double[] arguments are passed to native code as pointers to the first element, so
        /// the caller must allocate both arrays with whatever length the native side reads or
        /// writes; the marshaler does not check sizes.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int pos2ecef_f(double[] pos, double[] r);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ecef2pos_f(double[] r, double[] pos);


        /// <summary>
        /// The seven arguments are positional ints and a double with no named structure, so their
        /// order must match the native signature exactly; swapping two ints compiles and runs
        /// without any error.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetOption(int slovetype, int navsys, int modear, int mode, int dynamic, int nf, double thresar);
        /// <summary>
        /// The file path is marshaled as a null-terminated ANSI string, so characters outside the
        /// current ANSI code page may not survive the conversion.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitialSolve(int epochnum, string fileoutput);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitialRTK();
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EndRTK();
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void EndSolve();

        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetAntennaInfo(int rover, string anName, double[] Fre1ENU, double[] Fre2ENU);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetBaseStationPos(double X, double Y, double Z);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetDeltaNEU(int rover, double[] NEU);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetLeapSecond(int leap);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetIonParms(double[] a, double[] b);
        /// <summary>
        /// This long parameter list is bound purely by position under cdecl; any change here must
        /// keep the same count, order and types as the native function, because a missing or
        /// swapped double shifts every later argument silently instead of raising an error.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddOneGPSNavData(int sat, int tocWeek, double tocSecond, double f0, double f1, double f2,
            double sqrtA, double dE, double dI, double dOmega, double dW, double dM0,
            double dDlta_N, double dOmegaDot, double dIdot, double dCrc, double dCrs,
            double dCuc, double dCus, double dCic, double dCis, int iIODE, double dIODC, double lToe,
            int ulRefWeek, double sendS, int iL2, int iSatHealth, double dSatPrec, int iL2p, double dTGD, double fit);
        /// <summary>
        /// Unlike AddOneGPSNavData, this takes a prn rather than a sat number as its first
        /// argument, so callers must pass the value each signature names.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddOneGLONavData(int prn, int tocWeek, double tocSecond, double Tk, double TauN, double GammaN, double x, double y, double z, double u, double v, double w,
             double xls, double yls, double zls, int status, int channel, int rundays);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UpdateNav();

        /// <summary>
        /// The int return value is handed back unchanged; this class defines no meaning for it, so
        /// callers must interpret it themselves.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int InputEpochOnePrnData(int rev, int week, double second, int prn, int rov, double CA, double L1, double CY, double L2, double D1, double D2, double s1, double s2, int nflag);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CombinedForwardAndBack();
        /// <summary>
        /// Values come back through the ref parameters and the two arrays; rr and qr are blittable
        /// arrays that the marshaler pins, so native writes into them are visible to the caller,
        /// who must supply arrays large enough for what native code fills in.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetNextRTKResult(ref int i, ref int week, ref double second, double[] rr, float[] qr, ref int stat, ref int ns, ref float age, ref float ratio);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void outheader(int stweek, double stsecond, int endweek, double endsecond,
                   string file1, string file2, string file3, string file4, string file5);

        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DecodeTPS(ref int ch);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InIRaw();

        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetEphSat();
        /// <summary>
        /// prn is a ref short, not an int, so the native side sees a 16-bit slot; widening it here
        /// would make native code write only part of the value or overrun it.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetTPSOneOBS(ref int i, ref short prn, ref double CA, ref double L1,
            ref double CY, ref double L2, ref double S1, ref double S2);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetTpsEpochTime(ref int week, ref double second);
        /// <summary>
        /// This is the output-side mirror of AddOneGPSNavData: the same fields in the same order,
        /// each passed by ref so native code fills them in place.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetOneGPSEph(ref int sat, ref int tocWeek, ref double tocSecond,
            ref double f0, ref double f1, ref double f2, ref double sqrtA,
            ref double dE, ref double dI, ref double dOmega, ref double dW, ref double dM0,
            ref double dDlta_N, ref double dOmegaDot, ref double dIdot, ref double dCrc, ref double dCrs,
            ref double dCuc, ref double dCus, ref double dCic, ref double dCis, ref int iIODE, ref double dIODC, ref double lToe,
            ref int ulRefWeek, ref double sendS, ref int iL2, ref int iSatHealth, ref double dSatPrec, ref int iL2p, ref double dTGD, ref double fit);
        /// <summary>
        /// Unlike AddOneGLONavData, this adds a trailing ref leap parameter, so the two signatures
        /// are not interchangeable.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetOneGLONavData(ref int prn, ref int tocWeek, ref double tocSecond, ref double Tk, ref double TauN, ref double GammaN, ref double x, ref double y, ref double z, ref double u, ref double v, ref double w,
             ref double xls, ref double yls, ref double zls, ref int status, ref int channel, ref int rundays, ref int leap);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetIonInfo(ref double A0, ref double A1, ref double A2, ref double A3, ref double B0, ref double B1, ref double B2, ref double B3);

        /// <summary>
        /// Takes a count argument; the M-suffixed functions below take an extra leading int index,
        /// which points at a native list that this call and FreeRawList presumably size and
        /// release.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void IniRawList(int Num_Sta);

        /// <summary>
        /// The M-suffixed variants mirror the unsuffixed ones but take an int index as their first
        /// argument; esat is an extra ref output that DecodeTPS does not have.
        /// </summary>
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DecodeTPSM(ref int ch, int index, ref int esat);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetTPSOneOBSM(int ind, ref int i, ref short prn, ref double CA, ref double L1,
            ref double CY, ref double L2, ref double S1, ref double S2);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetTpsEpochTimeM(int ind, ref int week, ref double second);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetOneGPSEphM(int ind, ref int sat, ref int tocWeek, ref double tocSecond,
            ref double f0, ref double f1, ref double f2, ref double sqrtA,
            ref double dE, ref double dI, ref double dOmega, ref double dW, ref double dM0,
            ref double dDlta_N, ref double dOmegaDot, ref double dIdot, ref double dCrc, ref double dCrs,
            ref double dCuc, ref double dCus, ref double dCic, ref double dCis, ref int iIODE, ref double dIODC, ref double lToe,
            ref int ulRefWeek, ref double sendS, ref int iL2, ref int iSatHealth, ref double dSatPrec, ref int iL2p, ref double dTGD, ref double fit);

        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetOneGLONavDataM(int ind, ref int prn, ref int tocWeek, ref double tocSecond, ref double Tk, ref double TauN, ref double GammaN,
            ref double x, ref double y, ref double z, ref double u, ref double v, ref double w,
            ref double xls, ref double yls, ref double zls, ref int status, ref int channel, ref int rundays, ref int leap);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void GetIonInfoM(int ind, ref double A0, ref double A1, ref double A2, ref double A3, ref double B0, ref double B1, ref double B2, ref double B3);
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern void FreeRawList(int Num_Sta);

        //////////////////////CMP
        [DllImport(@"HRTKDll.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl)]
        public static extern int AddOneCMPNavData(int sat, int tocWeek, double tocSecond, double f0, double f1, double f2,
            double sqrtA, double dE, double dI, double dOmega, double dW, double dM0,
            double dDlta_N, double dOmegaDot, double dIdot, double dCrc, double dCrs,
            double dCuc, double dCus, double dCic, double dCis, int iIODE, double dIODC, double lToe,
            int ulRefWeek, double sendS, int iL2, int iSatHealth, double dSatPrec, int iL2p, double dTGD, double fit);
    }



    [Serializable]
    public class SateEpochInfo : ISerializable
    {//SBAS,GAL,QZSS,CMP支持
        /// <summary>
        /// Ele and Azi are stored as unsigned 16-bit values, so they cannot hold negatives; any
        /// scaling applied to them happens outside this class.
        /// </summary>
        public UInt16 Ele;
        public UInt16 Azi;
        public byte SN1;
        public byte SN2;
        public byte SN5;
        public byte SN7;
        public byte SN8;
        public byte SN1_3;
        public byte SN5_3;
        /// <summary>
        /// Deserialization constructor. Ele, Azi, SN1, SN2 and SN5 are required, and a missing one
        /// throws out of this constructor.
        /// </summary>
        public SateEpochInfo(SerializationInfo info, StreamingContext context)
        {
            Ele = info.GetUInt16("Ele");
            Azi = info.GetUInt16("Azi");
            SN1 = info.GetByte("SN1");
            SN2 = info.GetByte("SN2");
            SN5 = info.GetByte("SN5");

            // The four later fields are read in order inside one try, so if SN7 is missing,
            // GetByte throws, the catch swallows it, and SN8, SN1_3 and SN5_3 stay at zero even if
            // they are present.
            try
            {
                SN7 = info.GetByte("SN7");
                SN8 = info.GetByte("SN8");
                SN1_3 = info.GetByte("SN1_3");
                SN5_3 = info.GetByte("SN5_3");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Always writes all nine entries, so anything serialized by this method can be read back
        /// without hitting the catch in the constructor above.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Ele", Ele);
            info.AddValue("Azi", Azi);
            info.AddValue("SN1", SN1);
            info.AddValue("SN2", SN2);
            info.AddValue("SN5", SN5);
            info.AddValue("SN7", SN7);
            info.AddValue("SN8", SN8);
            info.AddValue("SN1_3", SN1_3);
            info.AddValue("SN5_3", SN5_3);

        }
        public SateEpochInfo()
        { }
    }

    [Serializable]
    public class SateTrack : ISerializable
    {
        public byte Prn;
        /// <summary>
        /// Keyed by epoch time and kept in the order given by GPStime's default comparison;
        /// SortedList rejects duplicate keys, which is why AddPrnSateInfo removes an existing entry
        /// first.
        /// </summary>
        public SortedList<GPStime, SateEpochInfo> SateInfoList = new SortedList<GPStime, SateEpochInfo>();

        /// <summary>
        /// Each entry is a GPStime array that is stored by reference, so a caller that changes the
        /// array afterwards also changes what is stored here.
        /// </summary>
        public List<GPStime[]> ObsL1PeriodList = new List<GPStime[]>();
        public List<GPStime[]> ObsL2PeriodList = new List<GPStime[]>();
        public List<GPStime[]> ObsL5PeriodList = new List<GPStime[]>();
        public List<GPStime[]> ObsL7PeriodList = new List<GPStime[]>();
        public List<GPStime[]> ObsL8PeriodList = new List<GPStime[]>();
        public List<GPStime[]> ObsL1_3PeriodList = new List<GPStime[]>();
        public List<GPStime[]> ObsL5_3PeriodList = new List<GPStime[]>();

        /// <summary>
        /// When true, isPrnDeleted reports the satellite as deleted at every epoch, whatever
        /// DeletedInfoList holds.
        /// </summary>
        public bool IsDeleted = false;//如果整颗星是否全部删除
        /// <summary>
        /// Each array is read as [0] start and [1] end of an inclusive time range by isPrnDeleted,
        /// so every entry needs at least two elements.
        /// </summary>
        public List<GPStime[]> DeletedInfoList = new List<GPStime[]>();//预删除的区间

        public SateTrack(int temPrn)
        {
            // The int is narrowed to a byte without a check, so values above 255 wrap around (300
            // becomes 44) while the SateTrackList key keeps the full int.
            Prn = (byte)temPrn;
        }

        public SateTrack()
        {
        }

        /// <summary>
        /// Field initializers run before this body, so if the L7, L8, L1_3 or L5_3 entries are
        /// missing, the catch leaves those lists as empty new lists rather than null.
        /// </summary>
        public SateTrack(SerializationInfo info, StreamingContext context)
        {
            Prn = info.GetByte("Prn");
            SateInfoList = (SortedList<GPStime, SateEpochInfo>)info.GetValue("SateInfoList", typeof(SortedList<GPStime, SateEpochInfo>));

            ObsL1PeriodList = (List<GPStime[]>)info.GetValue("ObsL1PeriodList", typeof(List<GPStime[]>));
            ObsL2PeriodList = (List<GPStime[]>)info.GetValue("ObsL2PeriodList", typeof(List<GPStime[]>));
            ObsL5PeriodList = (List<GPStime[]>)info.GetValue("ObsL5PeriodList", typeof(List<GPStime[]>));
            IsDeleted = info.GetBoolean("IsDeleted");
            DeletedInfoList = (List<GPStime[]>)info.GetValue("DeletedInfoList", typeof(List<GPStime[]>));
            // As in SateEpochInfo, the four lists are read in order in one try, so the first
            // missing entry leaves the rest at their empty defaults.
            try
            {
                ObsL7PeriodList = (List<GPStime[]>)info.GetValue("ObsL7PeriodList", typeof(List<GPStime[]>));
                ObsL8PeriodList = (List<GPStime[]>)info.GetValue("ObsL8PeriodList", typeof(List<GPStime[]>));
                ObsL1_3PeriodList = (List<GPStime[]>)info.GetValue("ObsL1_3PeriodList", typeof(List<GPStime[]>));
                ObsL5_3PeriodList = (List<GPStime[]>)info.GetValue("ObsL5_3PeriodList", typeof(List<GPStime[]>));
            }
            catch (Exception)
            {
            }
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prn", Prn);
            info.AddValue("SateInfoList", SateInfoList);

            info.AddValue("ObsL1PeriodList", ObsL1PeriodList);
            info.AddValue("ObsL2PeriodList", ObsL2PeriodList);
            info.AddValue("ObsL5PeriodList", ObsL5PeriodList);
            info.AddValue("IsDeleted", IsDeleted);
            info.AddValue("DeletedInfoList", DeletedInfoList);
            info.AddValue("ObsL7PeriodList", ObsL7PeriodList);
            info.AddValue("ObsL8PeriodList", ObsL8PeriodList);
            info.AddValue("ObsL1_3PeriodList", ObsL1_3PeriodList);
            info.AddValue("ObsL5_3PeriodList", ObsL5_3PeriodList);
        }
    }

    [Serializable]
    public class SateTrackList : ISerializable
    {
        public  double Interval;
        /// <summary>
        /// Keys are the int PRN passed to the Add methods, and iteration over Values follows
        /// ascending key order.
        /// </summary>
        public SortedList<int, SateTrack> datas = new SortedList<int, SateTrack>();//key为prn

        /// <summary>
        /// The getter throws KeyNotFoundException for an absent prn; the setter adds a new entry or
        /// replaces an existing one.
        /// </summary>
        public SateTrack this[int prn]
        {
            get { return datas[prn]; }
            set { datas[prn] = value; }
        }
        public GPStime StartTime = new GPStime();//记录整个数据文件的开始时间
        public GPStime EndTime = new GPStime();//记录整个数据文件的结束时间

        /// <summary>
        /// delBlockTime and delBlockPrn are not written by GetObjectData, so after a serialization
        /// round-trip they come back as empty lists.
        /// </summary>
        public List<GPStime[]> delBlockTime = new List<GPStime[]>();//删除区块的时间范围
        public List<int[]> delBlockPrn = new List<int[]>();//删除区块的卫星范围
        

        public SateTrackList()
        { }
        #region 是否检测文件中只有北斗的数据，只有北斗数据pass掉结构体卫星必要个数检测
        /// <summary>
        /// Returns false for an empty list, and otherwise false as soon as any non-deleted track
        /// belongs to a satellite system other than 2. Deleted tracks are skipped, so a list whose
        /// tracks are all deleted returns true.
        /// </summary>
        public bool isOnlyHaveSateTrackBeidou()
        {
            if (datas.Count == 0) return false;

            // SortedList.Values is an IList, so indexing with s[i] walks the tracks in key order
            // without copying them.
            var s = datas.Values;
            for (int i = 0; i < s.Count; i++)
            {
                if (!s[i].IsDeleted && Constant.GetSatSys(s[i].Prn) != 2)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same test as above but with deleted tracks included: one deleted track from system 1
        /// makes this return false while isOnlyHaveSateTrackBeidou may still return true.
        /// </summary>
        public bool isOnlyHaveBeidouData()
        {
            if (datas.Count == 0) return false;

            var s = datas.Values;
            for (int i = 0; i < s.Count; i++)
            {
                if (Constant.GetSatSys(s[i].Prn) != 2)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion 





        /// <summary>
        /// Restores only datas, StartTime, EndTime and Interval; a missing entry throws, because
        /// none of these reads is wrapped in a try.
        /// </summary>
        public SateTrackList(SerializationInfo info, StreamingContext context)
        {
            datas = (SortedList<int, SateTrack>)info.GetValue("datas", typeof(SortedList<int, SateTrack>));
            StartTime = (GPStime)info.GetValue("StartTime", typeof(GPStime));
            EndTime = (GPStime)info.GetValue("EndTime", typeof(GPStime));
            Interval = info.GetDouble("Interval");
        }
        /// <summary>
        /// Writes the four entries read by the deserialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
             info.AddValue("datas", datas);
            info.AddValue("StartTime", StartTime);
            info.AddValue("EndTime", EndTime);
            info.AddValue("Interval", Interval);
        }

        /// <summary>
        /// 0 means deleted
        /// 1 means not deleted
        /// -1 means this prn is not exist
        /// </summary>
        /// <param name="prn"></param>
        /// <param name="gt"></param>
        /// <returns></returns>
        public int isPrnDeleted(int prn, GPStime gt)
        {
            // i is declared outside the loop so the check after the loop can tell that the loop
            // scanned every interval without an early return.
            int i = 0;
            if (datas.Keys.Contains(prn))
            {
                if (datas[prn].IsDeleted) return 0;
                for (i = 0; i < datas[prn].DeletedInfoList.Count; i++)
                {
                    // Both ends are inclusive: with an interval from 100 to 200, a gt of exactly
                    // 200 gives CompareTo results of -1 and 0, so the method returns 0 (deleted).
                    if (datas[prn].DeletedInfoList[i][0].CompareTo(gt) <= 0
                        && datas[prn].DeletedInfoList[i][1].CompareTo(gt) >= 0)
                    {
                        return 0;
                    }
                }
                // Reached only when no interval matched, at which point i equals Count, so an
                // existing, not wholly deleted track with no matching interval returns 1.
                if (i == datas[prn].DeletedInfoList.Count) return 1;
            }

            // Returns -1 only when the prn has no track at all.
            return -1;
        }

        public bool isHaveSateTrack(int prn)
        {
            return datas.ContainsKey(prn);
        }

        /// <summary>
        /// Creates the track on first use, then appends gts to the list chosen by type: 1, 2, 5, 7
        /// and 8 map to the matching lists, 13 to L1_3 and 53 to L5_3. Any other type still creates
        /// the track but stores nothing.
        /// </summary>
        public void AddPrnObsPeriod(int type, int temPrn, GPStime[] gts)
        {
            if (!datas.Keys.Contains(temPrn))
            {
                var tem = new SateTrack(temPrn);
                datas.Add(temPrn, tem);
            }
            if (type == 1) datas[temPrn].ObsL1PeriodList.Add(gts);
            else if (type == 2) datas[temPrn].ObsL2PeriodList.Add(gts);
            else if (type == 5) datas[temPrn].ObsL5PeriodList.Add(gts);
            else if (type == 7) datas[temPrn].ObsL7PeriodList.Add(gts);
            else if (type == 8) datas[temPrn].ObsL8PeriodList.Add(gts);
            else if (type == 13) datas[temPrn].ObsL1_3PeriodList.Add(gts);
            else if (type == 53) datas[temPrn].ObsL5_3PeriodList.Add(gts);
        }

        /// <summary>
        /// Creates the track if needed, then stores sateInfo under the given time, replacing any
        /// sample already held at an equal GPStime.
        /// </summary>
        public void AddPrnSateInfo(int temPrn, GPStime gt, SateEpochInfo sateInfo)
        {
            if (!datas.Keys.Contains(temPrn))
            {
                var tem = new SateTrack(temPrn);
                datas.Add(temPrn, tem);
            }
            // SortedList.Add throws ArgumentException on a duplicate key, so an existing entry at
            // this time is removed first, which makes a repeated epoch overwrite the earlier
            // sample.
            if (datas[temPrn].SateInfoList.ContainsKey(gt))
            {
                datas[temPrn].SateInfoList.Remove(gt);
            }
            // The key stored is gt.Clone() rather than the caller's gt instance, so the caller's
            // later changes to gt do not go through that reference into the sorted keys.
            datas[temPrn].SateInfoList.Add(gt.Clone(), sateInfo);
        }
    }
}
