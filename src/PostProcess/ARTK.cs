/*
 * Packs base and rover GNSS observations and broadcast ephemerides into delimited text, and
 * declares the native post-processing entry points whose string parameters take that text.
 * ConstructString is the main path. On its first call it merges base and rover ephemerides for
 * each system into the static Mixed lists. For each epoch it then formats every satellite's
 * observation through the per-system observation formatters, picks the nearest ephemeris for each
 * observed PRN through the select methods, and formats those records with the ephemeris
 * formatters. Isfirst and the three Mixed lists are static state kept across calls, so the
 * ephemerides passed on the first call decide what later calls use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace PostProcess
{
    /// <summary>
    /// Holds only static and constant members, so it is used without creating an instance, and all
    /// callers share the same ephemeris lists and flag.
    /// </summary>
    public class ARTK
    {		
        /// <summary>
        /// selectNavData reads this on every call and widens it by 1 s, so a GPS record is accepted
        /// when its reference second lies within 7201 s of the epoch second. It is a mutable
        /// static, so a change takes effect on the next lookup.
        /// </summary>
        public static	double MAXDTOE = 7200.0;//超过该时间则认为星历已经过期
        /// <summary>
        /// Window used by selectCMPData for BDS records, widened by 1 s to 4801 s in the same way
        /// as the GPS limit.
        /// </summary>
        public static	double MAXDTOE_CMP = 4800.0;//超过该时间则认为星历已经过期
        /// <summary>
        /// Window used by selectGLOData, widened to 3601 s, which is tighter than GPS and BDS.
        /// </summary>
        public static  double MAXDTOE_GLO = 3600.0;//GLONESS超过该时间则认为星历已经过期

        /// <summary>
        /// Stays 0 until ConstructString has merged all three ephemeris sets, and is set to 1 right
        /// after the BDS merge. While it is 1 the Mixed lists are not rebuilt. Because it is
        /// public, setting it back to 0 makes the next ConstructString call merge its ephemeris
        /// arguments again.
        /// </summary>
        public static  int Isfirst = 0;
        /// <summary>
        /// Speed of light in m/s. The TGD checks in the ephemeris formatters write the same number
        /// as a literal, so changing this constant does not change them.
        /// </summary>
        public const double C = 299792458;		// m/s

         /// <summary>
         /// ConstructString assigns this from GetGPSEphemeris on the first call and reads it on
         /// every call: for PRN lookup when isIMU is 0, and as the full GPS ephemeris string
         /// otherwise.
         /// </summary>
         static  public List<GPSData.NavData> MixedbroadcastEphemeris = new List<GPSData.NavData>();//导航数据列表，保存时间最新的导航星历
        /// <summary>
        /// BDS counterpart of the merged GPS list, assigned from GetCompassEphemeris on the first
        /// ConstructString call and read on every call after that.
        /// </summary>
        static  public List<GPSData.CMPNav> MixedCMPEphemeris = new List<GPSData.CMPNav>();//导航数据列表，保存时间最新的导航星历
        /// <summary>
        /// GLONASS counterpart of the merged GPS list, assigned from GetGlonassEphemeris on the
        /// first ConstructString call and read on every call after that.
        /// </summary>
        static  public List<GPSData.GLONav> MixedGLOEphemeris = new List<GPSData.GLONav>();//导航数据列表，保存时间最新的导航星历


        /// <summary>
        /// Binds the PPKProcess export of RelPOSDLLF.dll. Each string is marshaled as a
        /// null-terminated ANSI char pointer that is valid for the call. Each ref argument is
        /// passed by pointer, and the managed variable sees any value the native code writes before
        /// it returns. The Cdecl convention and the parameter order and types must match the export
        /// exactly, or the stack and the results are corrupted.
        /// </summary>
        [DllImport("RelPOSDLLF.dll", EntryPoint = "PPKProcess", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int PPKProcessF(
        string  IonAB
        , string basestring
        , string roverstring
        , string GPSEphmerics
        , string GlonassEphmerics
        , string BDSEphmerics
        , string filepath
        , double X
        , double Y
        , double Z
        , int num
        , int sys
        , double ele
        , double snr
        , double samp
        , int comType
        , int ephflag
        , int soflag
            , ref int nsat,
            ref int maxSat,
            ref int stat,
            ref double age,
            ref double pdop,
            ref double ECEF_X,
            ref double ECEF_Y,
            ref double ECEF_Z,
            ref double pX,
            ref double pY,
            ref double pZ
        );
        /// <summary>
        /// Same signature and entry point name as PPKProcessF, bound to RelPOSDLLB.dll instead. The
        /// distinct managed names let both libraries be called from one process, and the method
        /// called decides which library runs.
        /// </summary>
        [DllImport("RelPOSDLLB.dll", EntryPoint = "PPKProcess", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int PPKProcessB(
        string IonAB
        , string basestring
        , string roverstring
        , string GPSEphmerics
        , string GlonassEphmerics
        , string BDSEphmerics
        , string filepath
        , double X
        , double Y
        , double Z
        , int num
        , int sys
        , double ele
        , double snr
        , double samp
        , int comType
        , int ephflag
        , int soflag
            , ref int nsat,
            ref int maxSat,
            ref int stat,
            ref double age,
            ref double pdop,
            ref double ECEF_X,
            ref double ECEF_Y,
            ref double ECEF_Z,
            ref double pX,
            ref double pY,
            ref double pZ
        );
        /// <summary>
        /// Binds CombinePPK from the same library as PPKProcessB. It takes a count and a path with
        /// the same ANSI and Cdecl marshaling, and its int result is returned as is.
        /// </summary>
        [DllImport("RelPOSDLLB.dll", EntryPoint = "CombinePPK", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        public extern static int CombinePPK(
        int num
        , string filepath

        );


        /// <summary>
        /// Set once when the class is first used. AppDomain BaseDirectory normally ends with a
        /// directory separator, so plain concatenation places the file next to the executable.
        /// </summary>
        static public string imuconfigFilepath = AppDomain.CurrentDomain.BaseDirectory + "GINSol.conf";

        /// <summary>
        /// Formats one GPS satellite as twelve comma-separated fields: the letter G, eight
        /// measurements with three decimals, two lock times, and the PRN. The leading block lets
        /// the unsuffixed measurements take priority over the C1/C2A/L1A-style fields, and the
        /// suffixed fields are the ones written out.
        /// </summary>
        static public string oneGPSSatOberservationString(GPSData.GpsObsev oneSatObserv)
        {
            // Each copy happens only when the source is non-zero, so a zero P1 leaves an existing
            // C1 in place as the fallback value.
            if (oneSatObserv.P1 != 0)
                oneSatObserv.C1 = oneSatObserv.P1;
            if (oneSatObserv.P2 != 0)
                oneSatObserv.C2A = oneSatObserv.P2;
            if (oneSatObserv.L1 != 0)
                oneSatObserv.L1A = oneSatObserv.L1;
            if (oneSatObserv.L2 != 0)
                oneSatObserv.L2A = oneSatObserv.L2;
            if (oneSatObserv.D1 != 0)
                oneSatObserv.D1A = oneSatObserv.D1;
            if (oneSatObserv.D2 != 0)
                oneSatObserv.D2A = oneSatObserv.D2;
            if (oneSatObserv.S1 != 0)
                oneSatObserv.S1A = oneSatObserv.S1;
            if (oneSatObserv.S2 != 0)
                oneSatObserv.S2A = oneSatObserv.S2;
            // Empty or non-positive values are written as the placeholder 0.00 instead of being
            // dropped, so every record keeps the same field count and positions.
            String oneSatOberstring = String.Empty;
            oneSatOberstring += "G,";
            if (oneSatObserv.C1 > 0)
            {
                // InvariantCulture keeps '.' as the decimal separator. A comma-decimal culture
                // would add extra commas and shift every later field. Example: C1 = 20123456.78912
                // is written as 20123456.789.
                oneSatOberstring += oneSatObserv.C1.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                // The placeholder has two decimals while real values have three, so any reader
                // must parse these fields as numbers rather than compare their text.
                oneSatOberstring += ("0.00") + ",";
            }
            if (oneSatObserv.C2A > 0)
            {
                oneSatOberstring += oneSatObserv.C2A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.L1A > 0)
            {
                oneSatOberstring += oneSatObserv.L1A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.L2A > 0)
            {
                oneSatOberstring += oneSatObserv.L2A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            // A Doppler shift can be negative, so this test uses the magnitude: -1234.5 is written
            // as -1234.500. Negative ranges, phases and SNR fall to 0.00 instead.
            if (Math.Abs(oneSatObserv.D1A) > 0.0)
            {
                oneSatOberstring += oneSatObserv.D1A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (Math.Abs(oneSatObserv.D2A) > 0.0)
            {
                oneSatOberstring += oneSatObserv.D2A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.S1A > 0)
            {
                oneSatOberstring += oneSatObserv.S1A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.S2A > 0)
            {
                oneSatOberstring += oneSatObserv.S2A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            // Lock times use the type's default invariant format with no fixed decimals, and 0
            // when not positive.
            if (oneSatObserv.Locktime1 > 0)
            {
                oneSatOberstring += oneSatObserv.Locktime1.ToString(CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0,";
            }
            if (oneSatObserv.Locktime2 > 0)
            {
                oneSatOberstring += oneSatObserv.Locktime2.ToString(CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0,";
            }
            // The PRN is padded to three digits, so 7 becomes 007, and a PRN of 0 or less becomes
            // a single 0. It is the last field and has no trailing comma, so the caller supplies
            // the separator between satellites.
            if (oneSatObserv.Prn > 0)
            {
                oneSatOberstring += oneSatObserv.Prn.ToString("D3");
            }
            else
            {
                oneSatOberstring += "0";
            }
            return oneSatOberstring;
        }

        /// <summary>
        /// Same twelve-field layout as the GPS formatter, starting with R. Only the first range
        /// keeps the GPS-style rule that P1 overwrites C1. For every other measurement the suffixed
        /// field (C2A, L1A, L2A, D1A, D2A, S1A, S2A) overwrites the unsuffixed one when non-zero,
        /// and the unsuffixed field is written. Example: L1 = 5 and L1A = 7 produce 7.000.
        /// </summary>
        static public string oneGlonassSatOberservationString(GPSData.GlonassObsev oneSatObserv)
        {
            if (oneSatObserv.P1 != 0)
                oneSatObserv.C1 = oneSatObserv.P1;
            // From here on the priority runs the other way from the GPS and BDS formatters.
            if (oneSatObserv.C2A != 0)
                oneSatObserv.P2 = oneSatObserv.C2A;
            if (oneSatObserv.L1A != 0)
                oneSatObserv.L1 = oneSatObserv.L1A;
            if (oneSatObserv.L2A != 0)
                oneSatObserv.L2 = oneSatObserv.L2A;
            if (oneSatObserv.D1A != 0)
                oneSatObserv.D1 = oneSatObserv.D1A;
            if (oneSatObserv.D2A != 0)
                oneSatObserv.D2 = oneSatObserv.D2A;
            if (oneSatObserv.S1A != 0)
                oneSatObserv.S1 = oneSatObserv.S1A;
            if (oneSatObserv.S2A != 0)
                oneSatObserv.S2 = oneSatObserv.S2A;
            String oneSatOberstring = String.Empty;
            oneSatOberstring += "R,";
            if (oneSatObserv.C1 > 0)
            {
                oneSatOberstring += oneSatObserv.C1.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += ("0.00") + ",";
            }
            if (oneSatObserv.P2 > 0)
            {
                oneSatOberstring += oneSatObserv.P2.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.L1 > 0)
            {
                oneSatOberstring += oneSatObserv.L1.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.L2 > 0)
            {
                oneSatOberstring += oneSatObserv.L2.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (Math.Abs(oneSatObserv.D1) > 0.0)
            {
                oneSatOberstring += oneSatObserv.D1.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            // Doppler is tested by magnitude, as in the GPS formatter, so negative shifts are
            // kept.
            if (Math.Abs(oneSatObserv.D2) > 0)
            {
                oneSatOberstring += oneSatObserv.D2.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.S1 > 0)
            {
                oneSatOberstring += oneSatObserv.S1.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.S2 > 0)
            {
                oneSatOberstring += oneSatObserv.S2.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.Locktime1 > 0)
            {
                oneSatOberstring += oneSatObserv.Locktime1.ToString(CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0,";
            }
            if (oneSatObserv.Locktime2 > 0)
            {
                oneSatOberstring += oneSatObserv.Locktime2.ToString(CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0,";
            }
            // The PRN is padded to three digits, so a GLONASS slot number such as 3 becomes 003.
            if (oneSatObserv.Prn > 0)
            {
                oneSatOberstring += oneSatObserv.Prn.ToString("D3");
            }
            else
            {
                oneSatOberstring += "0";
            }
            return oneSatOberstring;
        }

        /// <summary>
        /// Same fields, priority and zero placeholders as the GPS formatter, with the record
        /// starting with C. An overload further down with the same name takes a CMPNav, and the
        /// compiler picks between the two by argument type.
        /// </summary>
        static public string oneCompassSatOberservationString(GPSData.CmpObsev oneSatObserv)
        {
            if (oneSatObserv.P1 != 0)
                oneSatObserv.C1 = oneSatObserv.P1;
            if (oneSatObserv.P2 != 0)
                oneSatObserv.C2A = oneSatObserv.P2;
            if (oneSatObserv.L1 != 0)
                oneSatObserv.L1A = oneSatObserv.L1;
            if (oneSatObserv.L2 != 0)
                oneSatObserv.L2A = oneSatObserv.L2;
            if (oneSatObserv.D1 != 0)
                oneSatObserv.D1A = oneSatObserv.D1;
            if (oneSatObserv.D2 != 0)
                oneSatObserv.D2A = oneSatObserv.D2;
            if (oneSatObserv.S1 != 0)
                oneSatObserv.S1A = oneSatObserv.S1;
            if (oneSatObserv.S2 != 0)
                oneSatObserv.S2A = oneSatObserv.S2;
            String oneSatOberstring = String.Empty;
            oneSatOberstring += "C,";
            if (oneSatObserv.C1 > 0)
            {
                oneSatOberstring += oneSatObserv.C1.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += ("0.00") + ",";
            }
            if (oneSatObserv.C2A > 0)
            {
                oneSatOberstring += oneSatObserv.C2A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.L1A > 0)
            {
                oneSatOberstring += oneSatObserv.L1A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.L2A > 0)
            {
                oneSatOberstring += oneSatObserv.L2A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (Math.Abs(oneSatObserv.D1A) > 0)
            {
                oneSatOberstring += oneSatObserv.D1A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (Math.Abs(oneSatObserv.D2A) > 0)
            {
                oneSatOberstring += oneSatObserv.D2A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.S1A > 0)
            {
                oneSatOberstring += oneSatObserv.S1A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.S2A > 0)
            {
                oneSatOberstring += oneSatObserv.S2A.ToString("f3", CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0.00,";
            }
            if (oneSatObserv.Locktime1 > 0)
            {
                oneSatOberstring += oneSatObserv.Locktime1.ToString(CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0,";
            }
            if (oneSatObserv.Locktime2 > 0)
            {
                oneSatOberstring += oneSatObserv.Locktime2.ToString(CultureInfo.InvariantCulture) + ",";
            }
            else
            {
                oneSatOberstring += "0,";
            }
            if (oneSatObserv.Prn > 0)
            {
                oneSatOberstring += oneSatObserv.Prn.ToString("D3");
            }
            else
            {
                oneSatOberstring += "0";
            }
            return oneSatOberstring;
        }

        /// <summary>
        /// Builds one epoch for a single receiver: TotalSecond with three decimals, the combined
        /// satellite count of all three systems, a '#', and then each system's satellites joined by
        /// '|' with a '#' after the last one. A system with no observations adds nothing, not even
        /// a '#'. For two GPS satellites and one BDS satellite the shape is t,03#G...|G...#C...#.
        /// </summary>
        static public string BaseObservationString(GPSData.EpochObserv oneEpochObservation)
        {
            string onEpochString = String.Empty;
            // The count is formatted with D2, so 7 gives 07 and 112 gives 112. It comes from the
            // obsnum fields, and each loop indexes the arrays up to obsnum - 1, so obsnum must not
            // exceed the number of filled entries.
            onEpochString = oneEpochObservation.EpochTime.TotalSecond.ToString("f3", CultureInfo.InvariantCulture) + "," + (oneEpochObservation.Gps.obsnum + oneEpochObservation.Glo.obsnum + oneEpochObservation.Cmp.obsnum).ToString("D2");
            onEpochString += ("#");
            for (int j = 0; j < oneEpochObservation.Gps.obsnum; j++)
            {
                // Only the last satellite of a system is followed by '#', which closes that
                // system's group. All the others are followed by '|'.
                if (j == oneEpochObservation.Gps.obsnum - 1)
                {
                    onEpochString += (oneGPSSatOberservationString(oneEpochObservation.Gps.GpsObsevN[j])) + "#";
                }
                else
                {
                    onEpochString += (oneGPSSatOberservationString(oneEpochObservation.Gps.GpsObsevN[j])) + "|";
                }
            }
            for (int j = 0; j < oneEpochObservation.Glo.obsnum; j++)
            {
                if (j == oneEpochObservation.Glo.obsnum - 1)
                {
                    onEpochString += (oneGlonassSatOberservationString(oneEpochObservation.Glo.GlonassObsevN[j])) + "#";
                }
                else
                {
                    onEpochString += (oneGlonassSatOberservationString(oneEpochObservation.Glo.GlonassObsevN[j])) + "|";
                }
            }
            for (int j = 0; j < oneEpochObservation.Cmp.obsnum; j++)
            {
                if (j == oneEpochObservation.Cmp.obsnum - 1)
                {
                    onEpochString += (oneCompassSatOberservationString(oneEpochObservation.Cmp.CmpObsevN[j])) + "#";
                }
                else
                {
                    onEpochString += (oneCompassSatOberservationString(oneEpochObservation.Cmp.CmpObsevN[j])) + "|";
                }
            }
            return onEpochString;
        }


       

        /// <summary>
        /// Returns the record for PRN whose reference second of week is nearest to time.Second, and
        /// sets flag to show whether one was found. Only the seconds are subtracted. A candidate
        /// passes if it comes from another week or lies within MAXDTOE + 1, and it must also be no
        /// farther than the best distance so far. Because the test is &lt;=, an equal distance
        /// later in the list replaces an earlier one. Example: time.Second 10000 with records at
        /// 7200 and 14400 gives distances 2800 and 4400, so the 7200 record is returned.
        /// </summary>
        static public GPSData.NavData selectNavData(GPSData.GPStime time, int PRN, List<GPSData.NavData> broadcastEphemeris, ref bool flag)
        {
            double dTime;
            double PredTime, FutrTime;
            int i;
            int reult = -1;
            flag = false;
            // FutrTime is the acceptance window and PredTime the best distance found so far.
            // Starting PredTime one second above the window means the first same-week candidate
            // inside the window is always taken.
            FutrTime = ARTK.MAXDTOE + 1.0;
            PredTime = FutrTime + 1.0; //Future and Predict Time

            for (i = 0; i < broadcastEphemeris.Count; i++)
            {
                if ((int)broadcastEphemeris[i].ulPRN == PRN)
                {
                    // The distance is absolute, so records dated before and after the epoch
                    // compete equally.
                    dTime = Math.Abs(broadcastEphemeris[i].referenceTime.Second - time.Second);
                    if (broadcastEphemeris[i].lWeek != time.Week || Math.Abs(broadcastEphemeris[i].referenceTime.Second - time.Second) <= FutrTime)
                    {
                        if (dTime <= PredTime)
                        {
                            reult = i;
                            PredTime = dTime;
                        }
                    }
                }
            }
            // When nothing qualifies, a newly constructed record is returned with flag false.
            // Callers must check flag or the returned PRN instead of using the record's contents.
            if (reult < 0)
            {
                GPSData.NavData navData = new GPSData.NavData();
                flag = false;
                return navData;
            }

            flag = true;
            return broadcastEphemeris[reult];
        }

        /// <summary>
        /// Same search as selectNavData over BDS records, using MAXDTOE_CMP. The window is 4801 s
        /// and the starting best distance is 4802 s.
        /// </summary>
        static public GPSData.CMPNav selectCMPData(GPSData.GPStime time, int PRN, List<GPSData.CMPNav> CMPEphemeris, ref bool flag)
        {
            double dTime;
            double PredTime, FutrTime;
            int i;
            int reult = -1;
            flag = false;
            FutrTime = ARTK.MAXDTOE_CMP + 1.0;
            PredTime = FutrTime + 1.0; //Future and Predict Time

            for (i = 0; i < CMPEphemeris.Count; i++)
            {
                if ((int)CMPEphemeris[i].ulPRN == PRN)
                {
                    dTime = Math.Abs(CMPEphemeris[i].referenceTime.Second - time.Second);
                    if (CMPEphemeris[i].lWeek != time.Week || Math.Abs(CMPEphemeris[i].referenceTime.Second - time.Second) <= FutrTime)
                    {
                        if (dTime <= PredTime)
                        {
                            reult = i;
                            PredTime = dTime;
                        }
                    }
                }
            }
            if (reult < 0)
            {
                GPSData.CMPNav navData = new GPSData.CMPNav();
                flag = false;
                return navData;
            }
            flag = true;
            return CMPEphemeris[reult];
        }

        /// <summary>
        /// Same search over GLONASS records, matched on prn and windowed by MAXDTOE_GLO to 3601 s.
        /// The week compared is referenceTime.Week, because this record type is used here without a
        /// separate week field.
        /// </summary>
        static public GPSData.GLONav selectGLOData(GPSData.GPStime time, int PRN, List<GPSData.GLONav> GLOEphemeris, ref bool flag)
        {
            double dTime;
            double PredTime, FutrTime;
            int i;
            int reult = -1;
            flag = false;
            FutrTime = ARTK.MAXDTOE_GLO + 1.0;
            PredTime = FutrTime + 1.0; //Future and Predict Time
            for (i = 0; i < GLOEphemeris.Count; i++)
            {
                if (GLOEphemeris[i].prn == PRN)
                {
                    dTime = Math.Abs(GLOEphemeris[i].referenceTime.Second - time.Second);
                    if (GLOEphemeris[i].referenceTime.Week != time.Week || Math.Abs(GLOEphemeris[i].referenceTime.Second - time.Second) <= FutrTime)
                    {
                        if (dTime <= PredTime)
                        {
                            reult = i;
                            PredTime = dTime;
                        }
                    }
                }
            }
            if (reult < 0)
            {
                GPSData.GLONav navData = new GPSData.GLONav();
                flag = false;
                return navData;
            }
            flag = true;
            return GLOEphemeris[reult];
        }

        /// <summary>
        /// Merges rover GPS records into the base records and returns the combined list. A rover
        /// record is skipped only when an entry with the same referenceTime and ulPRN is already
        /// present and the rover record has health 0. A rover record with non-zero health is
        /// appended even when it matches. Records appended earlier in the loop are also compared
        /// against later rover records, so two identical healthy rover records are added once. The
        /// cost grows with the product of the two list sizes.
        /// </summary>
        static public List<GPSData.NavData> GetGPSEphemeris(List<GPSData.NavData> BasebroadcastEphemeris, List<GPSData.NavData> RoverbroadcastEphemeris)
        {
            // This local has the same name as the static field and hides it inside the method. The
            // static field changes only when ConstructString assigns the returned list to it.
            List<GPSData.NavData> MixedbroadcastEphemeris = new List<GPSData.NavData>();//导航数据列表，保存时间最新的导航星历
            MixedbroadcastEphemeris = BasebroadcastEphemeris;
            for (int i = 0; i < RoverbroadcastEphemeris.Count; i++)
            {
                int Isfind = 0;
                for (int j = 0; j < MixedbroadcastEphemeris.Count; j++)
                {
                    if (MixedbroadcastEphemeris[j].referenceTime == RoverbroadcastEphemeris[i].referenceTime && MixedbroadcastEphemeris[j].ulPRN == RoverbroadcastEphemeris[i].ulPRN && RoverbroadcastEphemeris[i].iSatHealth == 0)
                    {
                        Isfind = 1;
                        break;
                    }
                }
                // Isfind stays 0 when no healthy duplicate was found, including the case of an
                // empty list on the first pass.
                if (Isfind == 0)
                {
                    MixedbroadcastEphemeris.Add(RoverbroadcastEphemeris[i]);
                }
            }
            return MixedbroadcastEphemeris;
        }

        /// <summary>
        /// GLONASS version of the GPS merge, matching on referenceTime and prn. A rover record with
        /// a non-zero status is always appended.
        /// </summary>
        static public List<GPSData.GLONav> GetGlonassEphemeris(List<GPSData.GLONav> BaseGLOEphemeris, List<GPSData.GLONav> RoverGLOEphemeris)
        {
            List<GPSData.GLONav> MixedGLOEphemeris = new List<GPSData.GLONav>();//导航数据列表，保存时间最新的导航星历
            MixedGLOEphemeris = BaseGLOEphemeris;
            for (int i = 0; i < RoverGLOEphemeris.Count; i++)
            {
                int Isfind = 0;
                for (int j = 0; j < MixedGLOEphemeris.Count; j++)
                {
                    if (MixedGLOEphemeris[j].referenceTime == RoverGLOEphemeris[i].referenceTime && MixedGLOEphemeris[j].prn == RoverGLOEphemeris[i].prn && RoverGLOEphemeris[i].status == 0)
                    {
                        Isfind = 1;
                        break;
                    }
                }
                if (Isfind == 0)
                {
                    MixedGLOEphemeris.Add(RoverGLOEphemeris[i]);
                }
            }
            return MixedGLOEphemeris;
        }

        /// <summary>
        /// BDS version of the GPS merge, matching on referenceTime and ulPRN. A rover record with
        /// non-zero iSatHealth is always appended.
        /// </summary>
        static public List<GPSData.CMPNav> GetCompassEphemeris(List<GPSData.CMPNav> BaseCompassEphemeris, List<GPSData.CMPNav> RoverCompassEphemeris)
        {
            List<GPSData.CMPNav> MixedCMPEphemeris = new List<GPSData.CMPNav>();//导航数据列表，保存时间最新的导航星历
            MixedCMPEphemeris = BaseCompassEphemeris;
            for (int i = 0; i < RoverCompassEphemeris.Count; i++)
            {
                int Isfind = 0;
                for (int j = 0; j < MixedCMPEphemeris.Count; j++)
                {
                    if (MixedCMPEphemeris[j].referenceTime == RoverCompassEphemeris[i].referenceTime && MixedCMPEphemeris[j].ulPRN == RoverCompassEphemeris[i].ulPRN && RoverCompassEphemeris[i].iSatHealth == 0)
                    {
                        Isfind = 1;
                        break;
                    }
                }
                if (Isfind == 0)
                {
                    MixedCMPEphemeris.Add(RoverCompassEphemeris[i]);
                }
            }
            return MixedCMPEphemeris;
        }

        /// <summary>
        /// Writes one GPS ephemeris as 33 comma-separated fields, clock and orbit terms first and
        /// ulPRN last with no trailing comma. Values use the default invariant number format with
        /// no fixed decimals, so small values can appear in exponent form such as 1.2E-09. A zero
        /// becomes 0.00 for real-valued terms and 0 for integer-like ones. The field order is the
        /// only thing that identifies each value, so it must stay in step with whatever parses it.
        /// </summary>
        static public string oneGPSSatEphemerisString(GPSData.NavData oneSatNavData)
        {
            String oneSatNavString = String.Empty;
            // Clock and orbit terms can be negative, so each is tested by magnitude and only an
            // exact zero becomes a placeholder.
            if (Math.Abs(oneSatNavData.dAf0) > 0.0) { oneSatNavString += oneSatNavData.dAf0.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dAf1) > 0.0) { oneSatNavString += oneSatNavData.dAf1.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dAf2) > 0.0) { oneSatNavString += oneSatNavData.dAf2.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dCic) > 0.0) { oneSatNavString += oneSatNavData.dCic.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dCis) > 0.0) { oneSatNavString += oneSatNavData.dCis.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dCrc) > 0.0) { oneSatNavString += oneSatNavData.dCrc.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dCrs) > 0.0) { oneSatNavString += oneSatNavData.dCrs.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dCuc) > 0.0) { oneSatNavString += oneSatNavData.dCuc.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dCus) > 0.0) { oneSatNavString += oneSatNavData.dCus.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dDlta_N) > 0.0) { oneSatNavString += oneSatNavData.dDlta_N.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dE) > 0.0) { oneSatNavString += oneSatNavData.dE.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dI) > 0.0) { oneSatNavString += oneSatNavData.dI.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dIdot) > 0.0) { oneSatNavString += oneSatNavData.dIdot.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dIODC) > 0.0) { oneSatNavString += oneSatNavData.dIODC.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dM0) > 0.0) { oneSatNavString += oneSatNavData.dM0.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dOmega) > 0.0) { oneSatNavString += oneSatNavData.dOmega.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dOmegaDot) > 0.0) { oneSatNavString += oneSatNavData.dOmegaDot.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dSatPrec) > 0.0) { oneSatNavString += oneSatNavData.dSatPrec.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dSqr_A) > 0.0) { oneSatNavString += oneSatNavData.dSqr_A.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            // Unlike the other fields, TGD is kept only when its delay times the speed of light is
            // under 10 m. Example: 5e-9 s is about 1.5 m and is written, while 1e-7 s is about 30
            // m and is replaced by 0.00. A TGD of exactly zero passes the test and is written as
            // 0.
            if (Math.Abs(oneSatNavData.dTGD) * 299792458.0 < 10.0) { oneSatNavString += oneSatNavData.dTGD.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.dW) > 0.0) { oneSatNavString += oneSatNavData.dW.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.Fit_Interval) > 0.0) { oneSatNavString += oneSatNavData.Fit_Interval.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatNavData.iIODE) > 0.0) { oneSatNavString += oneSatNavData.iIODE.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (Math.Abs(oneSatNavData.iL2) > 0.0) { oneSatNavString += oneSatNavData.iL2.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (Math.Abs(oneSatNavData.iL2p) > 0.0) { oneSatNavString += oneSatNavData.iL2p.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            // Health is written only when positive, so zero and negative codes both come out as 0.
            if (oneSatNavData.iSatHealth > 0.0) { oneSatNavString += oneSatNavData.iSatHealth.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (Math.Abs(oneSatNavData.lToc) > 0.0) { oneSatNavString += oneSatNavData.lToc.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (Math.Abs(oneSatNavData.lToe) > 0.0) { oneSatNavString += oneSatNavData.lToe.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            // The week fields and the reference second are tested for being positive, not by
            // magnitude, so a negative value is written as 0.
            if (oneSatNavData.lWeek > 0.0) { oneSatNavString += oneSatNavData.lWeek.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (oneSatNavData.referenceTime.Week > 0.0) { oneSatNavString += oneSatNavData.referenceTime.Week.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (oneSatNavData.referenceTime.Second > 0.0) { oneSatNavString += oneSatNavData.referenceTime.Second.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (Math.Abs(oneSatNavData.tom) > 0.0) { oneSatNavString += oneSatNavData.tom.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            // D2 turns PRN 3 into 03. ConstructString puts '|' between records.
            if (oneSatNavData.ulPRN > 0.0) { oneSatNavString += oneSatNavData.ulPRN.ToString("D2"); } else { oneSatNavString += "0"; }
            return oneSatNavString;
        }

        /// <summary>
        /// Writes one GLONASS record as 21 comma-separated fields with prn fourth rather than last,
        /// and every zero written as 0. Signed values such as position, velocity, clock and
        /// frequency terms are tested by magnitude, so negatives are kept. prn, the reference week
        /// and second, rundays, status, Tb and Tk are written only when positive.
        /// </summary>
        static public string oneGlonassSatGLONavString(GPSData.GLONav oneSatGLONav)
        {

            String oneSatGLONavString = String.Empty;
            if (Math.Abs(oneSatGLONav.channel) > 0.0) { oneSatGLONavString += oneSatGLONav.channel.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.GammaN) > 0.0) { oneSatGLONavString += oneSatGLONav.GammaN.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.leapseconds) > 0.0) { oneSatGLONavString += oneSatGLONav.leapseconds.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            // prn is padded to two digits, so 5 becomes 05, and is followed by a comma because
            // more fields come after it.
            if (oneSatGLONav.prn > 0.0) { oneSatGLONavString += oneSatGLONav.prn.ToString("D2") + ","; } else { oneSatGLONavString += "0,"; }
            if (oneSatGLONav.referenceTime.Week > 0.0) { oneSatGLONavString += oneSatGLONav.referenceTime.Week.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (oneSatGLONav.referenceTime.Second > 0.0) { oneSatGLONavString += oneSatGLONav.referenceTime.Second.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (oneSatGLONav.rundays > 0.0) { oneSatGLONavString += oneSatGLONav.rundays.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (oneSatGLONav.status > 0.0) { oneSatGLONavString += oneSatGLONav.status.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.TauC) > 0.0) { oneSatGLONavString += oneSatGLONav.TauC.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.TauN) > 0.0) { oneSatGLONavString += oneSatGLONav.TauN.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (oneSatGLONav.Tb > 0.0) { oneSatGLONavString += oneSatGLONav.Tb.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (oneSatGLONav.Tk > 0.0) { oneSatGLONavString += oneSatGLONav.Tk.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.u) > 0.0) { oneSatGLONavString += oneSatGLONav.u.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.v) > 0.0) { oneSatGLONavString += oneSatGLONav.v.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.w) > 0.0) { oneSatGLONavString += oneSatGLONav.w.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.x) > 0.0) { oneSatGLONavString += oneSatGLONav.x.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.xls) > 0.0) { oneSatGLONavString += oneSatGLONav.xls.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.y) > 0.0) { oneSatGLONavString += oneSatGLONav.y.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.yls) > 0.0) { oneSatGLONavString += oneSatGLONav.yls.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            if (Math.Abs(oneSatGLONav.z) > 0.0) { oneSatGLONavString += oneSatGLONav.z.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatGLONavString += "0,"; }
            // The last field has no trailing comma, matching the other formatters.
            if (Math.Abs(oneSatGLONav.zls) > 0.0) { oneSatGLONavString += oneSatGLONav.zls.ToString(CultureInfo.InvariantCulture); } else { oneSatGLONavString += "0"; }
            return oneSatGLONavString;
        }

        /// <summary>
        /// Writes one BDS ephemeris as 33 fields. The order matches the GPS formatter up to TGD,
        /// then adds a second group delay, puts tom before dW, and has no fit-interval field, so
        /// GPS and BDS records cannot be read with one field map. It overloads the BDS observation
        /// formatter's name, and the CMPNav argument selects this version.
        /// </summary>
        static public string oneCompassSatOberservationString(GPSData.CMPNav oneSatCMPNav)
        {
            String oneSatNavString = String.Empty;
            if (Math.Abs(oneSatCMPNav.dAf0) > 0.0) { oneSatNavString += oneSatCMPNav.dAf0.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dAf1) > 0.0) { oneSatNavString += oneSatCMPNav.dAf1.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dAf2) > 0.0) { oneSatNavString += oneSatCMPNav.dAf2.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dCic) > 0.0) { oneSatNavString += oneSatCMPNav.dCic.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dCis) > 0.0) { oneSatNavString += oneSatCMPNav.dCis.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dCrc) > 0.0) { oneSatNavString += oneSatCMPNav.dCrc.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dCrs) > 0.0) { oneSatNavString += oneSatCMPNav.dCrs.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dCuc) > 0.0) { oneSatNavString += oneSatCMPNav.dCuc.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dCus) > 0.0) { oneSatNavString += oneSatCMPNav.dCus.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dDlta_N) > 0.0) { oneSatNavString += oneSatCMPNav.dDlta_N.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dE) > 0.0) { oneSatNavString += oneSatCMPNav.dE.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dI) > 0.0) { oneSatNavString += oneSatCMPNav.dI.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dIdot) > 0.0) { oneSatNavString += oneSatCMPNav.dIdot.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dIODC) > 0.0) { oneSatNavString += oneSatCMPNav.dIODC.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dM0) > 0.0) { oneSatNavString += oneSatCMPNav.dM0.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dOmega) > 0.0) { oneSatNavString += oneSatCMPNav.dOmega.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dOmegaDot) > 0.0) { oneSatNavString += oneSatCMPNav.dOmegaDot.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dSatPrec) > 0.0) { oneSatNavString += oneSatCMPNav.dSatPrec.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dSqr_A) > 0.0) { oneSatNavString += oneSatCMPNav.dSqr_A.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            // Both group delays get the same 10 m test as the GPS TGD: seconds times the speed of
            // light must be under 10.
            if (Math.Abs(oneSatCMPNav.dTGD) * 299792458.0 < 10.0) { oneSatNavString += oneSatCMPNav.dTGD.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dTGD2) * 299792458.0 < 10.0) { oneSatNavString += oneSatCMPNav.dTGD2.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.tom) > 0.0) { oneSatNavString += oneSatCMPNav.tom.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.dW) > 0.0) { oneSatNavString += oneSatCMPNav.dW.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.iIODE) > 0.0) { oneSatNavString += oneSatCMPNav.iIODE.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (Math.Abs(oneSatCMPNav.iL2) > 0.0) { oneSatNavString += oneSatCMPNav.iL2.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            // Zero placeholders in this record mix the two forms. iL2p, lToc, lToe and the
            // reference week and second use 0.00 here, where the GPS record writes 0.
            if (Math.Abs(oneSatCMPNav.iL2p) > 0.0) { oneSatNavString += oneSatCMPNav.iL2p.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (oneSatCMPNav.iSatHealth > 0.0) { oneSatNavString += oneSatCMPNav.iSatHealth.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (Math.Abs(oneSatCMPNav.lToc) > 0.0) { oneSatNavString += oneSatCMPNav.lToc.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (Math.Abs(oneSatCMPNav.lToe) > 0.0) { oneSatNavString += oneSatCMPNav.lToe.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (oneSatCMPNav.lWeek > 0.0) { oneSatNavString += oneSatCMPNav.lWeek.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0,"; }
            if (oneSatCMPNav.referenceTime.Week > 0.0) { oneSatNavString += oneSatCMPNav.referenceTime.Week.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (oneSatCMPNav.referenceTime.Second > 0.0) { oneSatNavString += oneSatCMPNav.referenceTime.Second.ToString(CultureInfo.InvariantCulture) + ","; } else { oneSatNavString += "0.00,"; }
            if (oneSatCMPNav.ulPRN > 0.0) { oneSatNavString += oneSatCMPNav.ulPRN.ToString("D2"); } else { oneSatNavString += "0"; }
            return oneSatNavString;
        }

        /// <summary>
        /// Builds, for one epoch, the base and rover observation strings and the GPS, GLONASS and
        /// BDS ephemeris strings, all returned through the ref parameters. Each observation string
        /// is week,second,count# followed by one group per system, with satellites joined by '|'
        /// and each group closed by '#'. When isIMU is 0, each ephemeris string holds only the
        /// records chosen for PRNs observed this epoch. Otherwise it holds every merged record. A
        /// system's observations are written only when its merged ephemeris list is non-empty.
        /// </summary>
        static public void ConstructString(GPSData.EpochObserv BaseGNSSOdata
    , int LeapSec
    , List<GPSData.NavData> BasebroadcastEphemeris
    , List<GPSData.GLONav> BaseGLOEphemeris
    , List<GPSData.CMPNav> BaseCMPEphemeris
    , GPSData.EpochObserv RoverGNSSOdata
    , List<GPSData.NavData> RoverbroadcastEphemeris
    , List<GPSData.GLONav> RoverGLOEphemeris
    , List<GPSData.CMPNav> RoverCMPEphemeris, ref string basedstring, ref string roverstring, ref string GPSEphemerisString, ref string GlonassEphemerisString, ref string CompassEphemerisString,int isIMU)
        {
            
            // All outputs are reset first. An exception is passed on, so the caller solves no
            // epoch from strings built only in part.
            basedstring = String.Empty;
            roverstring = String.Empty;

            // These snapshots record how long each string was before a system's loop, so the code
            // can tell whether that system added a group.
            string basedstringnoEphe = String.Empty;
            string roverstringnoEphe = String.Empty;
            GPSEphemerisString = String.Empty;
            GlonassEphemerisString = String.Empty;
            CompassEphemerisString = String.Empty;
            // Running counts of satellites written for each receiver across all systems. They
            // become the count field in the epoch headers.
            int baseobsnum = 0;
            int roverobsnum = 0;
            int gnssepoch = 0;
            try
            {
                int index;
                //基站观测文件一历元的字符串
                if (Isfirst == 0)
                {
                    // Only the first call merges. Later calls reuse the list built then, so GPS
                    // ephemerides passed after that are ignored until Isfirst is reset to 0.
                    ARTK.MixedbroadcastEphemeris = GetGPSEphemeris(BasebroadcastEphemeris, RoverbroadcastEphemeris);
                }
                // Per-call list of GPS records to send, shared by the base and rover loops, so a
                // satellite seen by both receivers normally contributes one record.
                List<GPSData.NavData> neededNavData = new List<GPSData.NavData>();
                // If no GPS ephemeris is available, both receivers' GPS observations are left out
                // of this epoch's strings and counts.
                if (ARTK.MixedbroadcastEphemeris.Count > 0)
                {
                    for (index = 0; index < BaseGNSSOdata.Gps.obsnum; index++)
                    {
                        if (isIMU == 0)
                        {
                            bool useEphe = false;
                            int needF1 = 0;
                            // A lookup that finds nothing still returns a record. The PRN test
                            // below decides whether it is kept.
                            GPSData.NavData useEpheBase = selectNavData(BaseGNSSOdata.Gps.Gpstime, BaseGNSSOdata.Gps.GpsObsevN[index].Prn, ARTK.MixedbroadcastEphemeris, ref useEphe);

                            if (neededNavData.Count > 0)
                            {
                                for (gnssepoch = 0; gnssepoch < neededNavData.Count; gnssepoch++)
                                {
                                    // A candidate counts as a duplicate only when its PRN is
                                    // already listed and the candidate itself has health 0. An
                                    // unhealthy record for a listed PRN is added as another entry.
                                    if (useEpheBase.ulPRN == neededNavData[gnssepoch].ulPRN && useEpheBase.iSatHealth == 0)
                                    {
                                        needF1 = 1;

                                        break;
                                    }
                                }
                            }
                            // Results with ulPRN of 0 or less are never added to the list.
                            if (needF1 == 0 && useEpheBase.ulPRN > 0)
                            {
                                neededNavData.Add(useEpheBase);
                            }
                        }

                        // Every observed satellite is written whether or not an ephemeris was
                        // found for it, and the base count grows with it.
                        basedstring += (oneGPSSatOberservationString(BaseGNSSOdata.Gps.GpsObsevN[index]) + "|"); baseobsnum++;
                    }
                    // Any GPS record is longer than 10 characters, so this test means at least one
                    // was written. The trailing '|' is then replaced by '#' to close the GPS
                    // group.
                    if (basedstring.Length > 10)
                    {
                        basedstring = basedstring.Remove(basedstring.LastIndexOf("|"));
                        basedstring = basedstring + "#";
                    }

                    // Snapshot after the GPS group. The GLONASS step compares the string length
                    // against it.
                    basedstringnoEphe = basedstring;

                    // Rover satellites go through the same lookup and duplicate test, adding to
                    // the same neededNavData list.
                    for (index = 0; index < RoverGNSSOdata.Gps.obsnum; index++)
                    {
                        if (isIMU == 0)
                        {
                            bool useEphe = false;
                            int needF1 = 0;
                            GPSData.NavData useEpheRover = selectNavData(RoverGNSSOdata.EpochTime, RoverGNSSOdata.Gps.GpsObsevN[index].Prn, ARTK.MixedbroadcastEphemeris, ref useEphe);
                            

                            if (neededNavData.Count > 0)
                            {
                                for (gnssepoch = 0; gnssepoch < neededNavData.Count; gnssepoch++)
                                {
                                    if (useEpheRover.ulPRN == neededNavData[gnssepoch].ulPRN && useEpheRover.iSatHealth == 0)
                                    {
                                        needF1 = 1;
                                        
                                        break;
                                    }
                                }
                            }
                            if (needF1 == 0 && useEpheRover.ulPRN > 0)
                            {
                                neededNavData.Add(useEpheRover);
                            }
                        }
                        
                        roverstring += (oneGPSSatOberservationString(RoverGNSSOdata.Gps.GpsObsevN[index]) + "|"); roverobsnum++;
                    }
                    // Same closing rule as the base string: drop the last '|' and add '#' when a
                    // GPS record was written.
                    if (roverstring.Length > 10)
                    {
                        roverstring = roverstring.Remove(roverstring.LastIndexOf("|"));
                        roverstring = roverstring + "#";
                    }

                    roverstringnoEphe = roverstring;
                }

                if (Isfirst == 0)
                {
                    // The GLONASS merge also happens only on the first call, and Isfirst is still
                    // 0 at this point.
                    ARTK.MixedGLOEphemeris = GetGlonassEphemeris(BaseGLOEphemeris, RoverGLOEphemeris);
                }
                List<GPSData.GLONav> neededglonassNavData = new List<GPSData.GLONav>();

                // Without any merged GLONASS ephemeris, GLONASS observations are left out just as
                // GPS ones are above.
                if (ARTK.MixedGLOEphemeris.Count > 0)
                {
                    for (index = 0; index < BaseGNSSOdata.Glo.obsnum; index++)
                    {
                        if (isIMU == 0)
                        {
                            bool useEphe = false;
                            int needF1 = 0;
                            GPSData.GLONav useEpheBase = selectGLOData(BaseGNSSOdata.EpochTime, BaseGNSSOdata.Glo.GlonassObsevN[index].Prn, ARTK.MixedGLOEphemeris, ref useEphe);

                            if (neededglonassNavData.Count > 0)
                            {
                                for (gnssepoch = 0; gnssepoch < neededglonassNavData.Count; gnssepoch++)
                                {
                                    // For GLONASS the status field is the health test, and 0 is
                                    // the value that marks a duplicate.
                                    if (useEpheBase.prn == neededglonassNavData[gnssepoch].prn && useEpheBase.status == 0)
                                    {
                                        needF1 = 1;
                                        break;
                                    }
                                }
                            }
                            // Results with a prn of 0 or less are never added.
                            if (needF1 == 0 && useEpheBase.prn > 0)
                            {
                                neededglonassNavData.Add(useEpheBase);
                            }
                        }
                        basedstring += (oneGlonassSatOberservationString(BaseGNSSOdata.Glo.GlonassObsevN[index]) + "|"); baseobsnum++;

                    }
                    // Closes the GLONASS group only when this step lengthened the string. The
                    // fixed-length test used for GPS cannot be used here because GPS text may
                    // already be present.
                    if (basedstring.Length > basedstringnoEphe.Length)
                    {
                        basedstring = basedstring.Remove(basedstring.LastIndexOf("|"));
                        basedstring = basedstring + "#";
                    }
                    // New snapshot so the BDS step can make the same length comparison.
                    basedstringnoEphe = basedstring;

                    for (index = 0; index < RoverGNSSOdata.Glo.obsnum; index++)
                    {
                        if (isIMU == 0)
                        {
                            bool useEphe = false;
                            int needF1 = 0;
                            GPSData.GLONav useEpheRover = selectGLOData(RoverGNSSOdata.EpochTime, RoverGNSSOdata.Glo.GlonassObsevN[index].Prn, ARTK.MixedGLOEphemeris, ref useEphe);

                            if (neededglonassNavData.Count > 0)
                            {
                                for (gnssepoch = 0; gnssepoch < neededglonassNavData.Count; gnssepoch++)
                                {
                                    if (useEpheRover.prn == neededglonassNavData[gnssepoch].prn && useEpheRover.status == 0)
                                    {
                                        needF1 = 1;
                                        break;
                                    }
                                }
                            }
                            if (needF1 == 0 && useEpheRover.prn > 0)
                            {
                                neededglonassNavData.Add(useEpheRover);
                            }
                        }
                        roverstring += (oneGlonassSatOberservationString(RoverGNSSOdata.Glo.GlonassObsevN[index]) + "|"); roverobsnum++;

                    }
                    // The rover string is closed the same way, measured against its own snapshot.
                    if (roverstring.Length > roverstringnoEphe.Length)
                    {
                        roverstring = roverstring.Remove(roverstring.LastIndexOf("|"));
                        roverstring = roverstring + "#";
                    }

                    roverstringnoEphe = roverstring;

                }

                if (Isfirst == 0)
                {
                    // The BDS merge is the last of the three, so Isfirst becomes 1 only after all
                    // three lists are built. If an earlier step throws, the next call merges
                    // again.
                    ARTK.MixedCMPEphemeris = GetCompassEphemeris(BaseCMPEphemeris, RoverCMPEphemeris);
                    Isfirst = 1;
                }
                List<GPSData.CMPNav> neededCompassNavData = new List<GPSData.CMPNav>();
                if (ARTK.MixedCMPEphemeris.Count > 0)
                {
                    for (index = 0; index < BaseGNSSOdata.Cmp.obsnum; index++)
                    {
                        if (isIMU == 0)
                        {
                            bool useEphe = false;
                            int needF1 = 0;
                            GPSData.CMPNav useEpheBase = selectCMPData(BaseGNSSOdata.EpochTime, BaseGNSSOdata.Cmp.CmpObsevN[index].Prn, ARTK.MixedCMPEphemeris, ref useEphe);


                            if (neededCompassNavData.Count > 0)
                            {
                                for (gnssepoch = 0; gnssepoch < neededCompassNavData.Count; gnssepoch++)
                                {
                                    // Here the health test reads the listed record, not the
                                    // candidate, and the loop does not stop at a match. needF1
                                    // ends as 1 if any listed record for this PRN has health 0.
                                    if (useEpheBase.ulPRN == neededCompassNavData[gnssepoch].ulPRN && neededCompassNavData[gnssepoch].iSatHealth == 0)
                                    {
                                        needF1 = 1;
                                    }
                                }
                            }
                            if (needF1 == 0 && useEpheBase.ulPRN > 0)
                            {
                                neededCompassNavData.Add(useEpheBase);
                            }
                        }

                        basedstring += (oneCompassSatOberservationString(BaseGNSSOdata.Cmp.CmpObsevN[index]) + "|"); baseobsnum++;
                    }
                    // Closes the BDS group when this step added text. Because BDS is the last
                    // system, the string now ends with '#'.
                    if (basedstring.Length > basedstringnoEphe.Length)
                    {
                        basedstring = basedstring.Remove(basedstring.LastIndexOf("|"));
                        basedstring = basedstring + "#";
                    }

                    for (index = 0; index < RoverGNSSOdata.Cmp.obsnum; index++)
                    {
                        if (isIMU == 0)
                        {
                            bool useEphe = false;
                            int needF1 = 0;
                            GPSData.CMPNav useEpheRover = selectCMPData(RoverGNSSOdata.EpochTime, RoverGNSSOdata.Cmp.CmpObsevN[index].Prn, ARTK.MixedCMPEphemeris, ref useEphe);

                            if (neededCompassNavData.Count > 0)
                            {
                                for (gnssepoch = 0; gnssepoch < neededCompassNavData.Count; gnssepoch++)
                                {
                                    if (useEpheRover.ulPRN == neededCompassNavData[gnssepoch].ulPRN && neededCompassNavData[gnssepoch].iSatHealth == 0)
                                    {
                                        needF1 = 1;
                                    }
                                }
                            }
                            if (needF1 == 0 && useEpheRover.ulPRN > 0)
                            {
                                neededCompassNavData.Add(useEpheRover);
                            }
                        }

                        roverstring += (oneCompassSatOberservationString(RoverGNSSOdata.Cmp.CmpObsevN[index]) + "|"); roverobsnum++;
                    }
                    // The rover BDS group is closed by the same comparison with the rover
                    // snapshot.
                    if (roverstring.Length > roverstringnoEphe.Length)
                    {
                        roverstring = roverstring.Remove(roverstring.LastIndexOf("|"));
                        roverstring = roverstring + "#";
                    }

                }

                // The snapshots are no longer needed once all three groups are built.
                basedstringnoEphe = String.Empty;
                roverstringnoEphe = String.Empty;

                //基站和流动站一历元的字符串
                basedstring = BaseGNSSOdata.EpochTime.Week.ToString() + "," + BaseGNSSOdata.EpochTime.Second.ToString(CultureInfo.InvariantCulture) + "," + baseobsnum.ToString("D2") + "#" + basedstring;
                // The header is the week, the second of week in default invariant format, and the
                // satellite count padded to two digits, then '#'. Example: week 2200, second
                // 345600.5 and 9 satellites give 2200,345600.5,09# ahead of the groups. The count
                // covers only systems whose merged ephemeris list was non-empty.
                roverstring = RoverGNSSOdata.EpochTime.Week.ToString() + "," + RoverGNSSOdata.EpochTime.Second.ToString(CultureInfo.InvariantCulture) + "," + roverobsnum.ToString("D2") + "#" + roverstring;

                //多系统星历的字符串
                if (isIMU == 0)
                {
                    // With isIMU 0, only the records picked for this epoch's PRNs are formatted,
                    // each followed by '|'.
                    for (gnssepoch = 0; gnssepoch < neededNavData.Count; gnssepoch++)
                    {
                        GPSEphemerisString += (oneGPSSatEphemerisString(neededNavData[gnssepoch])) + "|";
                    }
                    // Any formatted record is longer than two characters, so this removes the
                    // final '|' whenever a record was written. An empty list leaves an empty
                    // string.
                    if (GPSEphemerisString.Length > 2)
                    {
                        GPSEphemerisString = GPSEphemerisString.Remove(GPSEphemerisString.LastIndexOf("|"));
                    }

                    for (gnssepoch = 0; gnssepoch < neededglonassNavData.Count; gnssepoch++)
                    {
                        // GLONASS records are joined the same way, with the prn inside each record
                        // rather than at its end.
                        GlonassEphemerisString += (oneGlonassSatGLONavString(neededglonassNavData[gnssepoch])) + "|";
                    }
                    if (GlonassEphemerisString.Length > 2)
                    {
                        GlonassEphemerisString = GlonassEphemerisString.Remove(GlonassEphemerisString.LastIndexOf("|"));
                    }

                    for (gnssepoch = 0; gnssepoch < neededCompassNavData.Count; gnssepoch++)
                    {
                        // This calls the CMPNav overload, which produces the 33-field BDS
                        // ephemeris record, not an observation record.
                        CompassEphemerisString += (oneCompassSatOberservationString(neededCompassNavData[gnssepoch])) + "|";
                    }
                    if (CompassEphemerisString.Length > 2)
                    {
                        CompassEphemerisString = CompassEphemerisString.Remove(CompassEphemerisString.LastIndexOf("|"));
                    }
                }
                else
                {
                    // With isIMU non-zero, every merged record is sent, including records for
                    // satellites not observed this epoch and several records for the same PRN. The
                    // strings then grow with the size of the merged lists, not with the number of
                    // satellites.
                    for (gnssepoch = 0; gnssepoch < ARTK.MixedbroadcastEphemeris.Count; gnssepoch++)
                    {
                        GPSEphemerisString += (oneGPSSatEphemerisString(MixedbroadcastEphemeris[gnssepoch])) + "|";
                    }
                    if (GPSEphemerisString.Length > 2)
                    {
                        GPSEphemerisString = GPSEphemerisString.Remove(GPSEphemerisString.LastIndexOf("|"));
                    }

                    // The full merged GLONASS list is joined with '|', and the last separator is
                    // trimmed below.
                    for (gnssepoch = 0; gnssepoch < ARTK.MixedGLOEphemeris.Count; gnssepoch++)
                    {
                        GlonassEphemerisString += (oneGlonassSatGLONavString(MixedGLOEphemeris[gnssepoch])) + "|";
                    }
                    if (GlonassEphemerisString.Length > 2)
                    {
                        GlonassEphemerisString = GlonassEphemerisString.Remove(GlonassEphemerisString.LastIndexOf("|"));
                    }

                    // The full merged BDS list goes through the CMPNav overload and is trimmed in
                    // the same way.
                    for (gnssepoch = 0; gnssepoch < ARTK.MixedCMPEphemeris.Count; gnssepoch++)
                    {
                        CompassEphemerisString += (oneCompassSatOberservationString(MixedCMPEphemeris[gnssepoch])) + "|";
                    }
                    if (CompassEphemerisString.Length > 2)
                    {
                        CompassEphemerisString = CompassEphemerisString.Remove(CompassEphemerisString.LastIndexOf("|"));
                    }
                }
            }
            
            catch (Exception)
            {
                throw;
            }
        }



        
    }



}
