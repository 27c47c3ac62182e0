/*
 * Writes one observation epoch as RINEX 3 text: first an epoch line with the time, a zero flag and
 * the satellite total, then one line per satellite for each system enabled in UsedSys_Act. Systems
 * are written in the order GPS, GLONASS, Galileo, BeiDou, QZSS. Each satellite's values go into a
 * zeroed double array sized to that system's observation-type list in the header, placed by
 * IndexOf, so the header list order fixes the column order. When the header marks a system as
 * carrying channels, codes come from header.GetObsCode with a band prefix and the signal's
 * Channel; otherwise fixed code strings are looked up. Zero slots print blank.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GPSData;

namespace Code
{
    public partial class Rinex301
    {
        /// <summary>
        /// 写出一个历元文件数据  3.04
        /// </summary>
        public static void WriteOneEpochData304(EpochObserv data, StreamWriter sw,RinexHeader header)
        {
            // i walks satellites and j walks columns. k holds the latest IndexOf result and is
            // reused for every lookup; -1 means the code is not in the header list, and then the
            // value is dropped without any error.
            int i = 0, j = 0,k=0;
            // Row buffer for one satellite, indexed by position in the current system's
            // observation-type list, so its meaning changes from one system block to the next.
            double[] aa;
            //每个历元数据文件
            double ss;
            // ConvertToDatetime supplies the calendar fields through the returned DateTime and a
            // fractional second through ss. Only the whole Second of time is used below and its
            // milliseconds are never read, so the sub-second part of the printed epoch comes from
            // ss alone.
            DateTime time = data.EpochTime.ConvertToDatetime(out ss);
            string str = "";

            // num is the satellite total for the epoch line. It is summed only over systems
            // enabled in UsedSys_Act, where index 0 is GPS, 1 GLONASS, 2 BeiDou (Cmp), 3 Galileo
            // and 4 QZSS. Each such system later writes exactly one line per counted satellite, so
            // the total matches the number of lines that follow.
            int num = 0;
            if (UsedSys_Act[0]==1)
            {
                // A system that is enabled but has obsnum 0 adds nothing here, and its block below
                // is skipped by its obsnum > 0 test, so count and lines stay in step.
                num += data.Gps.obsnum;
            }
            if (UsedSys_Act[1]==1)
            {
                num += data.Glo.obsnum;
            }
            if (UsedSys_Act[2]==1)
            {
                num += data.Cmp.obsnum;
            }
            if (UsedSys_Act[3]==1)
            {
                num += data.Gal.obsnum;
            }
            // QZSS is counted from data.QZS.obsnum; its entries are later read from the GpsObsevN
            // array of that same object, the array name the GPS block also uses.
            if (UsedSys_Act[4] == 1)
            {
                num += data.QZS.obsnum;
            }
            // Builds the epoch line with invariant culture, so the decimal separator is always a
            // point. Year takes width 4; month, day, hour and minute are zero-padded to two
            // digits; seconds plus ss take width 11 with seven decimals. For example hour 9,
            // minute 7, Second 5 and ss 0.25 end the line with "09 07  5.2500000".
            str = string.Format(CultureInfo.InvariantCulture, "> {0,4} {1,2:00} {2,2:00} {3,2:00} {4,2:00}{5,11:F7}", 
                time.Year ,time.Month,time.Day,time.Hour,time.Minute,time.Second+ss);
            
            // Appends the epoch flag, a constant 0 right-aligned in three characters, giving "
            // 0"; no other flag value is produced here.
            str += "0".PadLeft(3);
            // Appends the satellite count right-aligned in three characters, so 12 becomes " 12".
            // PadLeft never truncates, so a count above 999 would widen the field. The count uses
            // the current culture, which does not affect plain integer digits.
            str += num.ToString().PadLeft(3);
            // The epoch line is written before any satellite line because the satellite lines that
            // follow are read as belonging to the most recent epoch line.
            sw.WriteLine(str);
            //GPS卫星数据

            if (UsedSys_Act[0]==1&&data.Gps.obsnum > 0)
            {
                // GPS block. It runs only when GPS is enabled and has observations, and it treats
                // obsnum as the number of valid entries in GpsObsevN, writing one line per entry.
                for (i = 0; i < data.Gps.obsnum; i++)
                {
                    // A new array per satellite starts every slot at 0.0. Slots that no lookup
                    // fills stay zero and print as blanks, so reusing one array across satellites
                    // would carry the previous satellite's values into this line. Its length
                    // follows gps_obstypelist, so the line always has one column per listed code.
                    aa = new double[header.gps_obstypelist.Count];
                    // ishaveGPSch, taken from the header, picks how codes are found for every GPS
                    // satellite. With channels, each signal's Channel is turned into a code by
                    // GetObsCode. Without channels, a fixed set of codes is searched.
                    if (header.ishaveGPSch)
                    {
                        // 带通道的情况
                        k = 0;

                        // Each signal block runs only when its Channel is set; Channel.None means
                        // the signal is absent and no lookup is made. The C1 field goes into the
                        // slot of the code GetObsCode builds from prefix C1 and Ch1, and only if
                        // that code appears in the header list.
                        if (data.Gps.GpsObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C1", data.Gps.GpsObsevN[i].Ch1));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].C1;
                        }
                        // Ch1A reuses the C1 prefix but writes the P1 field. If Ch1A and Ch1 yield
                        // the same code, both target one slot, and P1 is the value that remains
                        // because it is assigned later.
                        if (data.Gps.GpsObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C1", data.Gps.GpsObsevN[i].Ch1A));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].P1;
                        }
                        // The band 2 pseudorange from Ch2 is taken from P2, not from a C2 field.
                        // The C2 prefix only names the observation code.
                        if (data.Gps.GpsObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C2", data.Gps.GpsObsevN[i].Ch2));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].P2;
                        }
                        // The second band 2 signal, Ch2A, writes C2A under the same C2 prefix
                        // after P2, so it is the value kept when both channels give the same code.
                        if (data.Gps.GpsObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C2", data.Gps.GpsObsevN[i].Ch2A));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].C2A;
                        }
                        // Band 5 follows the same pattern: Ch5 writes P5 and, just below, Ch5A
                        // writes P5A, both under prefix C5.
                        if (data.Gps.GpsObsevN[i].Ch5 != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C5", data.Gps.GpsObsevN[i].Ch5));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].P5;
                        }
                        if (data.Gps.GpsObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C5", data.Gps.GpsObsevN[i].Ch5A));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].P5A;
                        }

                        // Doppler values are written only when RinexBuilder.IsWriteDOP is set, and
                        // this gate exists only in the channel branch. The fixed-code branch below
                        // fills D codes whenever the header lists them. When the gate is off, the
                        // D columns keep their zeros and print blank.
                        if (RinexBuilder.IsWriteDOP)
                        {
                            // 多普勒
                            if (data.Gps.GpsObsevN[i].Ch1 != Channel.None)
                            {
                                // Each Doppler lookup pairs a D prefix with the same Channel used
                                // for that signal's pseudorange and phase. The D value therefore
                                // lands in the column whose code shares that channel.
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D1", data.Gps.GpsObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].D1;
                            }
                            if (data.Gps.GpsObsevN[i].Ch1A != Channel.None)
                            {
                                // D1A belongs to Ch1A. As with the pseudoranges, an A value is
                                // assigned after its primary, so it wins when both channels yield
                                // one code.
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D1", data.Gps.GpsObsevN[i].Ch1A));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].D1A;
                            }
                            if (data.Gps.GpsObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D2", data.Gps.GpsObsevN[i].Ch2));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].D2;
                            }
                            if (data.Gps.GpsObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D2", data.Gps.GpsObsevN[i].Ch2A));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].D2A;
                            }
                            // Band 5 Doppler uses prefix D5 for both Ch5 (D5) and Ch5A (D5A).
                            if (data.Gps.GpsObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D5", data.Gps.GpsObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].D5;
                            }
                            if (data.Gps.GpsObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D5", data.Gps.GpsObsevN[i].Ch5A));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].D5A;
                            }
                        }
                       
                        // Carrier phase has no flag: whenever a channel is set and its L code is
                        // in the header list, the value is written. Values are placed by index,
                        // not by position in this code, so the order of these blocks only matters
                        // when two of them hit the same slot.
                        if (data.Gps.GpsObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L1", data.Gps.GpsObsevN[i].Ch1));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].L1;
                        }
                        // L1A from Ch1A follows L1 under the same L1 prefix. This is the same
                        // later-wins rule as for the pseudoranges.
                        if (data.Gps.GpsObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L1", data.Gps.GpsObsevN[i].Ch1A));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].L1A;
                        }
                        if (data.Gps.GpsObsevN[i].Ch2 != Channel.None)
                        {
                            // Band 2 phase comes from L2 for Ch2 and from L2A for Ch2A.
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L2", data.Gps.GpsObsevN[i].Ch2));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].L2;
                        }
                        if (data.Gps.GpsObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L2", data.Gps.GpsObsevN[i].Ch2A));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].L2A;
                        }
                        if (data.Gps.GpsObsevN[i].Ch5 != Channel.None)
                        {
                            // Band 5 phase comes from L5 for Ch5 and from L5A for Ch5A.
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L5", data.Gps.GpsObsevN[i].Ch5));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].L5;
                        }
                        if (data.Gps.GpsObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L5", data.Gps.GpsObsevN[i].Ch5A));
                            if (k >= 0)
                                aa[k] = data.Gps.GpsObsevN[i].L5A;
                        }
                        //信噪比数据
                        if (RinexBuilder.IsWriteSNR )
                        {
                            // Signal strength is written only when RinexBuilder.IsWriteSNR is set.
                            // S1, S2 and S5 pair with the primary channels, and S1A, S2A and S5A
                            // pair with the A channels.
                            if (data.Gps.GpsObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S1", data.Gps.GpsObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].S1;
                            }
                            if (data.Gps.GpsObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S1", data.Gps.GpsObsevN[i].Ch1A));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].S1A;
                            }
                            if (data.Gps.GpsObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S2", data.Gps.GpsObsevN[i].Ch2));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].S2;
                            }
                            if (data.Gps.GpsObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S2", data.Gps.GpsObsevN[i].Ch2A));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].S2A;
                            }
                            if (data.Gps.GpsObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S5", data.Gps.GpsObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].S5;
                            }
                            if (data.Gps.GpsObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S5", data.Gps.GpsObsevN[i].Ch5A));
                                if (k >= 0)
                                    aa[k] = data.Gps.GpsObsevN[i].S5A;
                            }
                        }
                    }
                    else
                    {
                        // 不带通道的情况
                        if ((k = header.gps_obstypelist.IndexOf("C1C"))>=0)
                            aa[k] = data.Gps.GpsObsevN[i].C1;
                        if ((k = header.gps_obstypelist.IndexOf("L1C")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].L1;
                        if ((k = header.gps_obstypelist.IndexOf("S1C")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].S1;
                        if ((k = header.gps_obstypelist.IndexOf("D1C")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].D1;
                        // C1P takes P1 while C1C takes C1, so both band 1 pseudoranges get their
                        // own columns when the header lists both codes.
                        if ((k = header.gps_obstypelist.IndexOf("C1P")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].P1;
                        // Band 2 has only P-code names here. The A fields used by the channel
                        // branch, such as C2A and L2A, are not written in this branch.
                        if ((k = header.gps_obstypelist.IndexOf("L2P")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].L2;
                        if ((k = header.gps_obstypelist.IndexOf("C2P")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].P2;
                        if ((k = header.gps_obstypelist.IndexOf("S2P")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].S2;
                        if ((k = header.gps_obstypelist.IndexOf("D2P")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].D2;

                        // Band 5 uses I-code names: L5 and P5 supply phase and pseudorange. P5A,
                        // L5A and the other A values are not used without channels.
                        if ((k = header.gps_obstypelist.IndexOf("L5I")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].L5;
                        if ((k = header.gps_obstypelist.IndexOf("C5I")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].P5;
                        if ((k = header.gps_obstypelist.IndexOf("D5I")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].D5;
                        if ((k = header.gps_obstypelist.IndexOf("S5I")) >= 0)
                            aa[k] = data.Gps.GpsObsevN[i].S5;
                    }
                    // Starts the satellite line with the system letter and the PRN zero-padded to
                    // two digits, so PRN 5 gives "G05". A PRN of 100 or more prints three digits
                    // and shifts every column after it by one.
                    str = string.Format("G{0,2:00}", data.Gps.GpsObsevN[i].Prn);
                    //数据
                    for (j = 0; j < header.gps_obstypelist.Count; j++)
                    {
                        // Each column is 16 characters. A value whose magnitude is below 1E-20 is
                        // treated as absent, which covers every slot never filled. A measurement
                        // that is exactly 0.0 also prints as blank.
                        if(Math.Abs(aa[j])<1E-20)
                        {
                            // Sixteen spaces match the width of a filled column, 14 characters
                            // plus two, so later columns stay aligned.
                            str += "                ";
                        }
                        else
                        {
                            // Formats the value with three decimals, right-aligned in 14
                            // characters under invariant culture, then adds two spaces for the two
                            // indicator columns RINEX 3 keeps after each value; they are left
                            // empty here. For example 21234567.123 becomes "  21234567.123  ".
                            // Negative values such as Dopplers keep their sign, and a value too
                            // long for 14 characters widens the column.
                            str = str + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", aa[j]) + "  ";
                        }
                    }
                    // The line is written as built, so trailing blanks from empty final columns
                    // stay in the file. Example: list C1C, L1C, S1C with C1 21234567.123, L1
                    // 111589012.456 and S1 0 gives "G05", then "  21234567.123  ", " 111589012.456
                    // " and 16 spaces.
                    sw.WriteLine(str);
                }
            }

            // GLONASS block. It follows the GPS steps with glo_obstypelist, ishaveGLOch,
            // GlonassObsevN and prefix R. The difference is in band naming: the fields numbered 5
            // are written under band 3 codes.
            if (UsedSys_Act[1]==1&&data.Glo.obsnum > 0)
            {
                for (i = 0; i < data.Glo.obsnum; i++)
                {
                    // Sized to glo_obstypelist, which can differ in length and order from the GPS
                    // list. Each system's row lines up only with its own header list.
                    aa = new double[header.glo_obstypelist.Count];
                    if (header.ishaveGLOch)
                    {
                        k = 0;
                        // 带通道的情况
                        if (data.Glo.GlonassObsevN[i].Ch1 != Channel.None)
                        {
                            // As for GPS, Ch1 writes C1 and Ch1A writes P1 under prefix C1, and P1
                            // is kept when both yield one code.
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C1", data.Glo.GlonassObsevN[i].Ch1));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].C1;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C1", data.Glo.GlonassObsevN[i].Ch1A));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].P1;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch2 != Channel.None)
                        {
                            // Band 2 mirrors GPS: P2 from Ch2 and then C2A from Ch2A, both under
                            // prefix C2.
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C2", data.Glo.GlonassObsevN[i].Ch2));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].P2;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C2", data.Glo.GlonassObsevN[i].Ch2A));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].C2A;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch5 != Channel.None)
                        {
                            // GLONASS band 3: the Ch5 signal writes P5 under prefix C3, and Ch5A
                            // writes P5A under the same prefix.
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C3", data.Glo.GlonassObsevN[i].Ch5));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].P5;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C3", data.Glo.GlonassObsevN[i].Ch5A));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].P5A;
                        }

                        // GLONASS Dopplers are gated by IsWriteDOP and use D1, D2 and D3. As with
                        // code and phase, the fields named 5 go to D3.
                        if (RinexBuilder.IsWriteDOP)
                        {
                            if (data.Glo.GlonassObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D1", data.Glo.GlonassObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].D1;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D1", data.Glo.GlonassObsevN[i].Ch1A));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].D1A;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D2", data.Glo.GlonassObsevN[i].Ch2));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].D2;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D2", data.Glo.GlonassObsevN[i].Ch2A));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].D2A;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch5 != Channel.None)
                            {
                                // D5 and D5A are written under D3, matching the band 3 mapping of
                                // the pseudoranges above.
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D3", data.Glo.GlonassObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].D5;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D3", data.Glo.GlonassObsevN[i].Ch5A));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].D5A;
                            }
                        }
                        // GLONASS phase is written whenever the channel is set and the code is
                        // listed. L1 and L2 come from the band 1 and 2 fields, and L3 comes from
                        // L5 and L5A.
                        if (data.Glo.GlonassObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L1", data.Glo.GlonassObsevN[i].Ch1));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].L1;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L1", data.Glo.GlonassObsevN[i].Ch1A));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].L1A;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L2", data.Glo.GlonassObsevN[i].Ch2));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].L2;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L2", data.Glo.GlonassObsevN[i].Ch2A));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].L2A;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch5 != Channel.None)
                        {
                            // L5 under prefix L3 keeps the phase in the same band 3 column family
                            // as C3 and D3 for this channel.
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L3", data.Glo.GlonassObsevN[i].Ch5));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].L5;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L3", data.Glo.GlonassObsevN[i].Ch5A));
                            if (k >= 0)
                                aa[k] = data.Glo.GlonassObsevN[i].L5A;
                        }
                        //信噪比数据
                        if (RinexBuilder.IsWriteSNR)
                        {
                            // GLONASS signal strength is gated by IsWriteSNR and uses S1, S2 and,
                            // for the fields named 5, S3.
                            if (data.Glo.GlonassObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S1", data.Glo.GlonassObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].S1;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S1", data.Glo.GlonassObsevN[i].Ch1A));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].S1A;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S2", data.Glo.GlonassObsevN[i].Ch2));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].S2;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S2", data.Glo.GlonassObsevN[i].Ch2A));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].S2A;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S3", data.Glo.GlonassObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].S5;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S3", data.Glo.GlonassObsevN[i].Ch5A));
                                if (k >= 0)
                                    aa[k] = data.Glo.GlonassObsevN[i].S5A;
                            }
                        }
                    }
                    else
                    {

                        // 不带通道的情况
                        if ((k = header.glo_obstypelist.IndexOf("C1C")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].C1;
                        // The GLONASS fixed-code branch uses the same band 1 and band 2 codes as
                        // the GPS fixed branch and writes nothing for band 3. The fields named 5
                        // therefore appear in the file only when the header has GLONASS channels.
                        if ((k = header.glo_obstypelist.IndexOf("L1C")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].L1;
                        if ((k = header.glo_obstypelist.IndexOf("S1C")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].S1;
                        if ((k = header.glo_obstypelist.IndexOf("D1C")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].D1;
                        // C1P from P1 sits beside C1C from C1, so a header listing both gets both
                        // pseudoranges.
                        if ((k = header.glo_obstypelist.IndexOf("C1P")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].P1;
                        if ((k = header.glo_obstypelist.IndexOf("L2P")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].L2;
                        if ((k = header.glo_obstypelist.IndexOf("C2P")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].P2;
                        if ((k = header.glo_obstypelist.IndexOf("S2P")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].S2;
                        if ((k = header.glo_obstypelist.IndexOf("D2P")) >= 0)
                            aa[k] = data.Glo.GlonassObsevN[i].D2;
                    }
                    // Prefix R with the PRN zero-padded to two digits, so PRN 7 gives "R07".
                    str = string.Format("R{0,2:00}", data.Glo.GlonassObsevN[i].Prn);
                    //考虑文件头 中文件的类型
                    for (j = 0; j < header.glo_obstypelist.Count; j++)
                    {
                        // Same blanking rule and 16-character column as the GPS lines, but counted
                        // over glo_obstypelist.
                        if (Math.Abs(aa[j]) < 1E-20)
                        {
                            str += "                ";
                        }
                        else
                        {
                            str = str + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", aa[j]) + "  ";
                        }
                    }
                    sw.WriteLine(str);
                }
            }

            // Galileo block. It reads GALObsevN from data.Gal, takes its columns from
            // header.geo_obstypelist and its branch from ishaveGALch, and writes lines with prefix
            // E. It is gated by UsedSys_Act[3] and written before BeiDou, even though BeiDou has
            // the lower index.
            if (UsedSys_Act[3]==1&&data.Gal.obsnum > 0)
            {
                for (i = 0; i < data.Gal.obsnum; i++)
                {
                    // Row sized to geo_obstypelist; every Galileo value is placed by its index in
                    // that list.
                    aa = new double[header.geo_obstypelist.Count];
                    if (header.ishaveGALch)
                    {
                        k = 0;
                        // 带通道的情况
                        if (data.Gal.GALObsevN[i].Ch1 != Channel.None)
                        {
                            // Galileo signals have no A variant here. One Channel per band drives
                            // both the pseudorange and the phase lookup inside the same block: C1
                            // and L1 for Ch1.
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C1", data.Gal.GALObsevN[i].Ch1));
                            if (k >= 0)
                            {
                                aa[k] = data.Gal.GALObsevN[i].C1;
                            }
                            // k is reused for the phase lookup right after the pseudorange. Each
                            // assignment has its own k >= 0 test, so a code missing from the list
                            // does not stop the matching L code being written.
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L1", data.Gal.GALObsevN[i].Ch1));
                            if (k >= 0)
                            {
                                aa[k] = data.Gal.GALObsevN[i].L1;
                            }
                        }
                        // Band 5 uses the same pairing: C5 and L5 from Ch5.
                        if (data.Gal.GALObsevN[i].Ch5 != Channel.None)
                        {
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C5", data.Gal.GALObsevN[i].Ch5));
                            if (k >= 0)
                                aa[k] = data.Gal.GALObsevN[i].C5;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L5", data.Gal.GALObsevN[i].Ch5));
                            if (k >= 0)
                            {
                                aa[k] = data.Gal.GALObsevN[i].L5;
                            }
                        }
                        // Band 6 pairs C6 and L6 from Ch6.
                        if (data.Gal.GALObsevN[i].Ch6 != Channel.None)
                        {
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C6", data.Gal.GALObsevN[i].Ch6));
                            if (k >= 0)
                                aa[k] = data.Gal.GALObsevN[i].C6;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L6", data.Gal.GALObsevN[i].Ch6));
                            if (k >= 0)
                            {
                                aa[k] = data.Gal.GALObsevN[i].L6;
                            }
                        }

                        // Band 7 pairs C7 and L7 from Ch7.
                        if (data.Gal.GALObsevN[i].Ch7 != Channel.None)
                        {
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C7", data.Gal.GALObsevN[i].Ch7));
                            if (k >= 0)
                                aa[k] = data.Gal.GALObsevN[i].C7;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L7", data.Gal.GALObsevN[i].Ch7));
                            if (k >= 0)
                            {
                                aa[k] = data.Gal.GALObsevN[i].L7;
                            }
                        }
                        // Band 8 pairs C8 and L8 from Ch8, the last of the five Galileo bands
                        // handled.
                        if (data.Gal.GALObsevN[i].Ch8 != Channel.None)
                        {
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C8", data.Gal.GALObsevN[i].Ch8));
                            if (k >= 0)
                                aa[k] = data.Gal.GALObsevN[i].C8;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L8", data.Gal.GALObsevN[i].Ch8));
                            if (k >= 0)
                            {
                                aa[k] = data.Gal.GALObsevN[i].L8;
                            }
                        }

                        //信噪比数据
                        if (RinexBuilder.IsWriteSNR)
                        {
                            // Signal strength is gated by IsWriteSNR, with one S code per band for
                            // bands 1, 5, 6, 7 and 8, each tied to the same Channel as that band's
                            // C and L.
                            if (data.Gal.GALObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S1", data.Gal.GALObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].S1;
                            }
                            if (data.Gal.GALObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S5", data.Gal.GALObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].S5;
                            }
                            if (data.Gal.GALObsevN[i].Ch6 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S6", data.Gal.GALObsevN[i].Ch6));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].S6;
                            }
                            if (data.Gal.GALObsevN[i].Ch7 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S7", data.Gal.GALObsevN[i].Ch7));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].S7;
                            }
                            if (data.Gal.GALObsevN[i].Ch8 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S8", data.Gal.GALObsevN[i].Ch8));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].S8;
                            }
                        }
                        // Doppler is gated by IsWriteDOP, with one D code per band. In this block
                        // it is written after signal strength, unlike GPS and GLONASS, where
                        // Doppler comes before phase.
                        if (RinexBuilder.IsWriteDOP)
                        {
                            if (data.Gal.GALObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D1", data.Gal.GALObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].D1;
                            }
                            if (data.Gal.GALObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D5", data.Gal.GALObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].D5;
                            }
                            if (data.Gal.GALObsevN[i].Ch6 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D6", data.Gal.GALObsevN[i].Ch6));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].D6;
                            }
                            if (data.Gal.GALObsevN[i].Ch7 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D7", data.Gal.GALObsevN[i].Ch7));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].D7;
                            }
                            if (data.Gal.GALObsevN[i].Ch8 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D8", data.Gal.GALObsevN[i].Ch8));
                                if (k >= 0)
                                    aa[k] = data.Gal.GALObsevN[i].D8;
                            }
                        }
                    }
                    else
                    {
                        // 不带通道的情况
                        if ((k = header.geo_obstypelist.IndexOf("C1X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].C1;
                        // The Galileo fixed-code branch looks up X codes for bands 1, 5, 6, 7 and
                        // 8, each with C, L, S and D, for 20 possible codes. S and D are written
                        // whenever listed, without checking IsWriteSNR or IsWriteDOP.
                        if ((k = header.geo_obstypelist.IndexOf("L1X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].L1;
                        if ((k = header.geo_obstypelist.IndexOf("S1X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].S1;
                        if ((k = header.geo_obstypelist.IndexOf("D1X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].D1;
                        if ((k = header.geo_obstypelist.IndexOf("L5X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].L5;
                        if ((k = header.geo_obstypelist.IndexOf("C5X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].C5;
                        if ((k = header.geo_obstypelist.IndexOf("S5X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].S5;
                        if ((k = header.geo_obstypelist.IndexOf("D5X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].D5;

                        // Band 6 X codes take C6, L6, S6 and D6 directly, with no field renaming.
                        if ((k = header.geo_obstypelist.IndexOf("C6X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].C6;
                        if ((k = header.geo_obstypelist.IndexOf("L6X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].L6;
                        if ((k = header.geo_obstypelist.IndexOf("S6X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].S6;
                        if ((k = header.geo_obstypelist.IndexOf("D6X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].D6;

                        if ((k = header.geo_obstypelist.IndexOf("C7X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].C7;
                        if ((k = header.geo_obstypelist.IndexOf("L7X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].L7;
                        if ((k = header.geo_obstypelist.IndexOf("S7X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].S7;
                        if ((k = header.geo_obstypelist.IndexOf("D7X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].D7;

                        if ((k = header.geo_obstypelist.IndexOf("C8X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].C8;
                        if ((k = header.geo_obstypelist.IndexOf("L8X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].L8;
                        if ((k = header.geo_obstypelist.IndexOf("S8X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].S8;
                        if ((k = header.geo_obstypelist.IndexOf("D8X")) >= 0)
                            aa[k] = data.Gal.GALObsevN[i].D8;
                    }
                    // Prefix E with the PRN zero-padded to two digits, so PRN 11 gives "E11".
                    str = string.Format("E{0,2:00}", data.Gal.GALObsevN[i].Prn);
                    //考虑文件头 中文件的类型
                    for (j = 0; j < header.geo_obstypelist.Count; j++)
                    {
                        // Columns follow geo_obstypelist with the same 16-character width and
                        // blanking rule as the other systems.
                        if (Math.Abs(aa[j]) < 1E-20)
                        {
                            str += "                ";
                        }
                        else
                        {
                            str = str + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", aa[j]) + "  ";
                        }
                    }
                    sw.WriteLine(str);
                }
            }

            // BeiDou block. It is gated by UsedSys_Act[2] and uses cmp_obstypelist, ishaveCMPch,
            // CmpObsevN and prefix C. Its field numbers do not match its code bands: fields 1, 2
            // and 5 go to bands 2, 7 and 6, and the fields named 1_3 and 5_3 go to bands 1 and 5.
            if (UsedSys_Act[2]==1&&data.Cmp.obsnum > 0)
            {
                for (i = 0; i < data.Cmp.obsnum; i++)
                {
                    aa = new double[header.cmp_obstypelist.Count];
                    if (header.ishaveCMPch)
                    {
                        k = 0;
                        // 带通道的情况
                        if (data.Cmp.CmpObsevN[i].Ch1 != Channel.None)
                        {
                            // The field 1 pseudorange C1 is placed under prefix C2 with Ch1, and
                            // P1 from Ch1A follows under the same prefix.
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C2", data.Cmp.CmpObsevN[i].Ch1));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].C1;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C2", data.Cmp.CmpObsevN[i].Ch1A));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].P1;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch2 != Channel.None)
                        {
                            // Field 2 goes to band 7: Ch2 writes P2 and Ch2A writes C2A, both
                            // under prefix C7.
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C7", data.Cmp.CmpObsevN[i].Ch2));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].P2;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C7", data.Cmp.CmpObsevN[i].Ch2A));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].C2A;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5 != Channel.None)
                        {
                            // Field 5 goes to band 6: Ch5 writes P5 and Ch5A writes P5A, both
                            // under prefix C6.
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C6", data.Cmp.CmpObsevN[i].Ch5));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].P5;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C6", data.Cmp.CmpObsevN[i].Ch5A));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].P5A;
                        }

                        // The _3 fields have their own channels and map straight to bands 1 and 5.
                        // Ch1_3 writes C1_3 under prefix C1, and Ch5_3 writes C5_3 under C5. They
                        // have no A variant.
                        if (data.Cmp.CmpObsevN[i].Ch1_3 != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C1", data.Cmp.CmpObsevN[i].Ch1_3));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].C1_3;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5_3 != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C5", data.Cmp.CmpObsevN[i].Ch5_3));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].C5_3;
                        }

                        if (data.Cmp.CmpObsevN[i].Ch1 != Channel.None)
                        {
                            // Phase follows the same band mapping: L1 and L1A under L2, L2 and L2A
                            // under L7, L5 and L5A under L6.
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L2", data.Cmp.CmpObsevN[i].Ch1));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].L1;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L2", data.Cmp.CmpObsevN[i].Ch1A));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].L1A;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L7", data.Cmp.CmpObsevN[i].Ch2));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].L2;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L7", data.Cmp.CmpObsevN[i].Ch2A));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].L2A;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5 != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L6", data.Cmp.CmpObsevN[i].Ch5));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].L5;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L6", data.Cmp.CmpObsevN[i].Ch5A));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].L5A;
                        }

                        if (data.Cmp.CmpObsevN[i].Ch1_3 != Channel.None)
                        {
                            // L1_3 and L5_3 go under L1 and L5, so with channels all five BeiDou
                            // bands can carry phase.
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L1", data.Cmp.CmpObsevN[i].Ch1_3));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].L1_3;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5_3 != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L5", data.Cmp.CmpObsevN[i].Ch5_3));
                            if (k >= 0)
                                aa[k] = data.Cmp.CmpObsevN[i].L5_3;
                        }

                        //信噪比数据
                        if (RinexBuilder.IsWriteSNR)
                        {
                            // Signal strength is gated by IsWriteSNR and uses the same band
                            // mapping: S2 for field 1, S7 for field 2, S6 for field 5.
                            if (data.Cmp.CmpObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S2", data.Cmp.CmpObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].S1;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S2", data.Cmp.CmpObsevN[i].Ch1A));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].S1A;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S7", data.Cmp.CmpObsevN[i].Ch2));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].S2;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S7", data.Cmp.CmpObsevN[i].Ch2A));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].S2A;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S6", data.Cmp.CmpObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].S5;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S6", data.Cmp.CmpObsevN[i].Ch5A));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].S5A;
                            }

                            // The _3 signal strengths S1_3 and S5_3 go under S1 and S5.
                            if (data.Cmp.CmpObsevN[i].Ch1_3 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S1", data.Cmp.CmpObsevN[i].Ch1_3));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].S1_3;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5_3 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S5", data.Cmp.CmpObsevN[i].Ch5_3));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].S5_3;
                            }
                        }
                        // Doppler is gated by IsWriteDOP and remapped the same way: D2 for field
                        // 1, D7 for field 2, D6 for field 5.
                        if(RinexBuilder.IsWriteDOP)
                        {
                            if (data.Cmp.CmpObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D2", data.Cmp.CmpObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].D1;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D2", data.Cmp.CmpObsevN[i].Ch1A));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].D1A;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D7", data.Cmp.CmpObsevN[i].Ch2));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].D2;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D7", data.Cmp.CmpObsevN[i].Ch2A));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].D2A;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D6", data.Cmp.CmpObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].D5;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D6", data.Cmp.CmpObsevN[i].Ch5A));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].D5A;
                            }

                            // D1_3 and D5_3 go under D1 and D5, completing the five-band layout
                            // for Doppler.
                            if (data.Cmp.CmpObsevN[i].Ch1_3 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D1", data.Cmp.CmpObsevN[i].Ch1_3));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].D1_3;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5_3 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D5", data.Cmp.CmpObsevN[i].Ch5_3));
                                if (k >= 0)
                                    aa[k] = data.Cmp.CmpObsevN[i].D5_3;
                            }
                        }
                    }
                    else
                    {
                        // 不带通道的情况

                        
                        if ((k = header.cmp_obstypelist.IndexOf("C2I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].C1;
                        // In the BeiDou fallback, the code for field 1 is looked up as C2I and
                        // its phase, SNR and Doppler as L2I, S2I and D2I. Only codes
                        // the header lists receive values.
                        if ((k = header.cmp_obstypelist.IndexOf("L2I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].L1;
                        if ((k = header.cmp_obstypelist.IndexOf("S2I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].S1;
                        if ((k = header.cmp_obstypelist.IndexOf("D2I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].D1;
                        if ((k = header.cmp_obstypelist.IndexOf("L7I")) >= 0)  //是2
                            aa[k] = data.Cmp.CmpObsevN[i].L2;
                        if ((k = header.cmp_obstypelist.IndexOf("C7I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].P2;
                        if ((k = header.cmp_obstypelist.IndexOf("S7I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].S2;
                        if ((k = header.cmp_obstypelist.IndexOf("D7I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].D2;

                        if ((k = header.cmp_obstypelist.IndexOf("C6I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].P5;
                        if ((k = header.cmp_obstypelist.IndexOf("L6I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].L5;
                        if ((k = header.cmp_obstypelist.IndexOf("S6I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].S5;
                        if ((k = header.cmp_obstypelist.IndexOf("D6I")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].D5;

                        // The _3 fields map to D-suffixed codes: C1D, L1D, S1D and D1D for 1_3,
                        // and the C5D group for 5_3. As in every fixed-code branch, the SNR and
                        // Doppler flags are not checked.
                        if ((k = header.cmp_obstypelist.IndexOf("C1D")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].C1_3;
                        if ((k = header.cmp_obstypelist.IndexOf("L1D")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].L1_3;
                        if ((k = header.cmp_obstypelist.IndexOf("S1D")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].S1_3;
                        if ((k = header.cmp_obstypelist.IndexOf("D1D")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].D1_3;

                        if ((k = header.cmp_obstypelist.IndexOf("C5D")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].C5_3;
                        if ((k = header.cmp_obstypelist.IndexOf("L5D")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].L5_3;
                        if ((k = header.cmp_obstypelist.IndexOf("S5D")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].S5_3;
                        if ((k = header.cmp_obstypelist.IndexOf("D5D")) >= 0)
                            aa[k] = data.Cmp.CmpObsevN[i].D5_3;
                    }

                    // Prefix C with the PRN zero-padded to two digits, so PRN 6 gives "C06".
                    str = string.Format("C{0,2:00}", data.Cmp.CmpObsevN[i].Prn);
                    //考虑文件头 中文件的类型
                    for (j = 0; j < header.cmp_obstypelist.Count; j++)
                    {
                        // Columns follow cmp_obstypelist with the same blanking rule as the other
                        // systems.
                        if (Math.Abs(aa[j]) < 1E-20)
                        {
                            str += "                ";
                        }
                        else
                        {
                            str = str + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", aa[j]) + "  ";
                        }
                    }
                    sw.WriteLine(str);
                }
            }
            // QZSS block. The enabled flag and the obsnum check are nested here rather than
            // combined, which has the same effect as the single condition used for the other
            // systems.
            if(UsedSys_Act[4]==1)
            {
                if (data.QZS.obsnum > 0)
                {
                    for (i = 0; i < data.QZS.obsnum; i++)
                    {
                        // Row sized to qzs_obstypelist. QZSS observations are stored as GpsObsevN
                        // entries of data.QZS, so every field name matches the GPS block.
                        aa = new double[header.qzs_obstypelist.Count];
                        // ishaveQZSch picks the QZSS branch independently of the GPS flag, so the
                        // two systems can use different lookup styles within one epoch.
                        if (header.ishaveQZSch)
                        {
                            // 带通道的情况
                            k = 0;

                            // The channel branch repeats the GPS mapping against qzs_obstypelist:
                            // C1 and P1 under C1, P2 and C2A under C2, P5 and P5A under C5.
                            if (data.QZS.GpsObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C1", data.QZS.GpsObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].C1;
                            }
                            // As for GPS, P1 from Ch1A is assigned after C1 and is kept when both
                            // channels yield the same code.
                            if (data.QZS.GpsObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C1", data.QZS.GpsObsevN[i].Ch1A));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].P1;
                            }
                            if (data.QZS.GpsObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C2", data.QZS.GpsObsevN[i].Ch2));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].P2;
                            }
                            if (data.QZS.GpsObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C2", data.QZS.GpsObsevN[i].Ch2A));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].C2A;
                            }
                            if (data.QZS.GpsObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C5", data.QZS.GpsObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].P5;
                            }
                            if (data.QZS.GpsObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C5", data.QZS.GpsObsevN[i].Ch5A));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].P5A;
                            }

                            // QZSS Doppler is gated by IsWriteDOP and uses D1, D2 and D5 with
                            // their A variants, as for GPS.
                            if (RinexBuilder.IsWriteDOP)
                            {
                                // 多普勒
                                if (data.QZS.GpsObsevN[i].Ch1 != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D1", data.QZS.GpsObsevN[i].Ch1));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].D1;
                                }
                                if (data.QZS.GpsObsevN[i].Ch1A != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D1", data.QZS.GpsObsevN[i].Ch1A));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].D1A;
                                }
                                if (data.QZS.GpsObsevN[i].Ch2 != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D2", data.QZS.GpsObsevN[i].Ch2));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].D2;
                                }
                                if (data.QZS.GpsObsevN[i].Ch2A != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D2", data.QZS.GpsObsevN[i].Ch2A));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].D2A;
                                }
                                if (data.QZS.GpsObsevN[i].Ch5 != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D5", data.QZS.GpsObsevN[i].Ch5));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].D5;
                                }
                                if (data.QZS.GpsObsevN[i].Ch5A != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D5", data.QZS.GpsObsevN[i].Ch5A));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].D5A;
                                }
                            }

                            // QZSS phase is written whenever listed, without a flag: L1, L2 and L5
                            // and their A variants.
                            if (data.QZS.GpsObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L1", data.QZS.GpsObsevN[i].Ch1));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].L1;
                            }
                            if (data.QZS.GpsObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L1", data.QZS.GpsObsevN[i].Ch1A));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].L1A;
                            }
                            if (data.QZS.GpsObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L2", data.QZS.GpsObsevN[i].Ch2));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].L2;
                            }
                            if (data.QZS.GpsObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L2", data.QZS.GpsObsevN[i].Ch2A));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].L2A;
                            }
                            if (data.QZS.GpsObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L5", data.QZS.GpsObsevN[i].Ch5));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].L5;
                            }
                            if (data.QZS.GpsObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L5", data.QZS.GpsObsevN[i].Ch5A));
                                if (k >= 0)
                                    aa[k] = data.QZS.GpsObsevN[i].L5A;
                            }
                            //信噪比数据
                            if (RinexBuilder.IsWriteSNR)
                            {
                                // QZSS signal strength is gated by IsWriteSNR, with the A values
                                // assigned after their primaries.
                                if (data.QZS.GpsObsevN[i].Ch1 != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S1", data.QZS.GpsObsevN[i].Ch1));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].S1;
                                }
                                if (data.QZS.GpsObsevN[i].Ch1A != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S1", data.QZS.GpsObsevN[i].Ch1A));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].S1A;
                                }
                                if (data.QZS.GpsObsevN[i].Ch2 != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S2", data.QZS.GpsObsevN[i].Ch2));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].S2;
                                }
                                if (data.QZS.GpsObsevN[i].Ch2A != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S2", data.QZS.GpsObsevN[i].Ch2A));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].S2A;
                                }
                                if (data.QZS.GpsObsevN[i].Ch5 != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S5", data.QZS.GpsObsevN[i].Ch5));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].S5;
                                }
                                if (data.QZS.GpsObsevN[i].Ch5A != Channel.None)
                                {
                                    k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S5", data.QZS.GpsObsevN[i].Ch5A));
                                    if (k >= 0)
                                        aa[k] = data.QZS.GpsObsevN[i].S5A;
                                }
                            }
                        }
                        else
                        {
                            // 不带通道的情况
                            if ((k = header.qzs_obstypelist.IndexOf("C1C")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].C1;
                            // The fixed-code QZSS branch searches exactly the codes of the GPS
                            // fixed branch, but in qzs_obstypelist.
                            if ((k = header.qzs_obstypelist.IndexOf("L1C")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].L1;
                            if ((k = header.qzs_obstypelist.IndexOf("S1C")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].S1;
                            if ((k = header.qzs_obstypelist.IndexOf("D1C")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].D1;
                            if ((k = header.qzs_obstypelist.IndexOf("C1P")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].P1;
                            if ((k = header.qzs_obstypelist.IndexOf("L2P")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].L2;
                            if ((k = header.qzs_obstypelist.IndexOf("C2P")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].P2;
                            if ((k = header.qzs_obstypelist.IndexOf("S2P")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].S2;
                            if ((k = header.qzs_obstypelist.IndexOf("D2P")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].D2;

                            if ((k = header.qzs_obstypelist.IndexOf("L5I")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].L5;
                            if ((k = header.qzs_obstypelist.IndexOf("C5I")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].P5;
                            if ((k = header.qzs_obstypelist.IndexOf("D5I")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].D5;
                            if ((k = header.qzs_obstypelist.IndexOf("S5I")) >= 0)
                                aa[k] = data.QZS.GpsObsevN[i].S5;
                        }
                        // Prefix J with the PRN zero-padded to two digits, so PRN 3 gives "J03". A
                        // PRN of 100 or more prints three digits.
                        str = string.Format("J{0,2:00}", data.QZS.GpsObsevN[i].Prn);
                        //数据
                        for (j = 0; j < header.qzs_obstypelist.Count; j++)
                        {
                            if (Math.Abs(aa[j]) < 1E-20)
                            {
                                str += "                ";
                            }
                            else
                            {
                                str = str + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", aa[j]) + "  ";
                            }
                        }
                        // Nothing is written after the last satellite line, so the epoch record
                        // ends here. The StreamWriter is neither flushed nor closed in this
                        // method.
                        sw.WriteLine(str);
                    }
                }
            }
            
        }

    }



}
