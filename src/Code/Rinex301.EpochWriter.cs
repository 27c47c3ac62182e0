/*
 * Writes one epoch as RINEX 3.01 text: an epoch line with time, flag and satellite count, then one
 * record per satellite for GPS, GLONASS, BeiDou, Galileo and QZS, in that order. A system is
 * written only when its UsedSys_Act entry is 1. The epoch-line count is summed under the same
 * flags, so it matches the records that follow. Each satellite gets a fresh array sized to its
 * system's observation type list in header; the array is filled by looking up each code's index,
 * then printed in header order. RinexBuilder.IsWriteDOP and IsWriteSNR gate Doppler and signal
 * values on the channel-driven path.
 */
using System;
using System.Globalization;
using System.IO;
using GPSData;

namespace Code
{
    public partial class Rinex301
    {
        /// <summary>
        /// 写RINEX3.01格式的一个历元的数据
        /// </summary>
        public static void WriteOneEpochData(EpochObserv data,StreamWriter sw,RinexHeader header)
        {
            // All five system blocks share these counters. i walks the satellites of the current
            // system, j walks the output columns, and k holds the column index of the code just
            // looked up. k is -1 when the header list lacks that code.
            int i = 0, j = 0;int k = 0;
            // Holds one slot per observation type of the current system, in header order. A slot
            // still at 0.0 when the record is printed is written as blank, so 0.0 is the marker
            // for "no value".
            double[] dat;
            // Receives the second value ConvertToDatetime hands back beside the DateTime. It is
            // used only to build the seconds field of the epoch line.
            double dt;
            // The epoch time is split into a DateTime and dt, and the epoch line prints
            // date.Second + dt as its seconds. With Second 30 and dt 0.25, the field reads "
            // 30.2500000".
            DateTime date = data.EpochTime.ConvertToDatetime(out dt);
            // line is reused for the epoch line and for every satellite record. Each record starts
            // with a plain assignment, so nothing carries over from the record before it.
            string line = "";
            
            //生成历元行
            int obsnum = 0;
            // Indices 0 to 4 of UsedSys_Act select GPS, GLONASS, BeiDou (Cmp), Galileo and QZS,
            // and only the value 1 switches a system on. The sum must equal the number of
            // satellite records written below. That holds because each block below writes exactly
            // obsnum lines under the same flag. With GPS at 8 and GLONASS at 5 both on and the
            // rest off, obsnum is 13.
            if (UsedSys_Act[0] == 1)
            {
                // Each obsnum is read as the number of records stored for that system. It is the
                // same bound the matching loop below uses, which keeps the count and the records
                // in step.
                obsnum = obsnum + data.Gps.obsnum;
            }
            if (UsedSys_Act[1] == 1)
            {
                obsnum = obsnum + data.Glo.obsnum;
            }
            if (UsedSys_Act[2] == 1)
            {
                // Index 2 counts the records in data.Cmp, which the BeiDou block below writes with
                // the C prefix.
                obsnum = obsnum + data.Cmp.obsnum;
            }
            if (UsedSys_Act[3] == 1)
            {
                // Index 3 counts data.Gal, whose records are printed below with the E prefix
                // against geo_obstypelist.
                obsnum = obsnum + data.Gal.obsnum;
            }
            if (UsedSys_Act[4] == 1)
            {
                // Index 4 counts data.QZS, whose records use the same GpsObsevN layout as GPS and
                // are printed with the J prefix.
                obsnum = obsnum + data.QZS.obsnum;
            }
            // The epoch record follows the RINEX 3 layout: ">", then the year in four columns,
            // then month, day, hour and minute as two zero-padded digits, then seconds as F11.7.
            // InvariantCulture keeps "." as the decimal separator under any system locale. With
            // month 3 and minute 5, those fields read "03" and "05".
            line = string.Format(CultureInfo.InvariantCulture, "> {0,4} {1,2:00} {2,2:00} {3,2:00} {4,2:00}{5,11:F7}", date.Year, date.Month, date.Day, date.Hour, date.Minute, date.Second + dt);
            // Appends the epoch flag 0 right-aligned in three columns and the satellite count in
            // three more. A count of 13 adds "  0 13" to the line.
            line = line + "0".PadLeft(3) + obsnum.ToString().PadLeft(3);
            // The epoch line must come before any satellite record, because a reader takes its
            // count as the number of records that belong to this epoch.
            sw.WriteLine(line);

            //GPS
            if (UsedSys_Act[0] == 1 && data.Gps.obsnum > 0)
            {
                // Each pass writes one GPS record for GpsObsevN[i], so that array must hold at
                // least obsnum entries. When obsnum is zero, the surrounding check skips the block
                // entirely.
                for (i = 0; i < data.Gps.obsnum; i++)
                {
                    //用于记录本次观测的各值
                    dat = new double[header.gps_obstypelist.Count];

                    //存数值
                    if (header.ishaveGPSch)
                    {
                        // When header.ishaveGPSch is set, each code comes from header.GetObsCode,
                        // built from a two-character prefix such as "C1" and a channel taken from
                        // the satellite record. When it is not set, the else branch below ties
                        // each field to one fixed code.
                        k = 0;
                        // Every band has two channel slots, plain and A, and each slot has its own
                        // value fields. A slot holding Channel.None is skipped. When both slots of
                        // a band give the same code, the A slot is assigned later, so its value
                        // wins.
                        if (data.Gps.GpsObsevN[i].Ch1 != Channel.None)
                        {
                            // IndexOf returns -1 when the header list has no such code, and the
                            // value is then dropped without error. Only the code's position in the
                            // header list sets the column. The order of these blocks never moves a
                            // column; it only decides which value wins when two slots share a
                            // code.
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C1", data.Gps.GpsObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].C1;
                        }
                        if (data.Gps.GpsObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C1", data.Gps.GpsObsevN[i].Ch1A));
                            // The A slot of band 1 supplies its range from P1, while the plain
                            // slot above supplies C1.
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].P1;
                        }
                        if (data.Gps.GpsObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C2", data.Gps.GpsObsevN[i].Ch2));
                            // For band 2, the plain slot Ch2 supplies P2 and the A slot Ch2A
                            // supplies C2A.
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].P2;
                        }
                        if (data.Gps.GpsObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C2", data.Gps.GpsObsevN[i].Ch2A));
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].C2A;
                        }
                        if (data.Gps.GpsObsevN[i].Ch5!= Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C5", data.Gps.GpsObsevN[i].Ch5));
                            // Band 5 reads P5 for Ch5 and P5A for Ch5A, both under the prefix C5.
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].P5;
                        }
                        if (data.Gps.GpsObsevN[i].Ch5A!= Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("C5", data.Gps.GpsObsevN[i].Ch5A));
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].P5A;
                        }

                        // Doppler values are filled only when RinexBuilder.IsWriteDOP is true.
                        // Otherwise any D column the header lists keeps 0.0 and prints as sixteen
                        // blanks, so the record still has the same number of columns.
                        if (RinexBuilder.IsWriteDOP)
                        {
                            if (data.Gps.GpsObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D1", data.Gps.GpsObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].D1;
                            }
                            if (data.Gps.GpsObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D1", data.Gps.GpsObsevN[i].Ch1A));
                                // Each slot reads its own Doppler field, D1 for Ch1 and D1A for
                                // Ch1A. This differs from the ranges, where the A slot reads P1.
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].D1A;
                            }
                            if (data.Gps.GpsObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D2", data.Gps.GpsObsevN[i].Ch2));
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].D2;
                            }
                            if (data.Gps.GpsObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D2", data.Gps.GpsObsevN[i].Ch2A));
                                // The A slot of band 2 uses D2A. When Ch2 and Ch2A produce one
                                // code, D2A is the value that ends up in the column.
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].D2A;
                            }
                            if (data.Gps.GpsObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D5", data.Gps.GpsObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].D5;
                            }
                            if (data.Gps.GpsObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("D5", data.Gps.GpsObsevN[i].Ch5A));
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].D5A;
                            }
                        }

                        // Carrier phase is filled for every active slot with no flag check. Plain
                        // slots read L1, L2 and L5; A slots read L1A, L2A and L5A.
                        if (data.Gps.GpsObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L1", data.Gps.GpsObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].L1;
                        }
                        if (data.Gps.GpsObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L1", data.Gps.GpsObsevN[i].Ch1A));
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].L1A;
                        }
                        if (data.Gps.GpsObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L2", data.Gps.GpsObsevN[i].Ch2));
                            // With both band-2 slots active and giving distinct codes, L2 and L2A
                            // land in two separate columns of the same record.
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].L2;
                        }
                        if (data.Gps.GpsObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L2", data.Gps.GpsObsevN[i].Ch2A));
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].L2A;
                        }
                        if (data.Gps.GpsObsevN[i].Ch5!= Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L5", data.Gps.GpsObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].L5;
                        }
                        if (data.Gps.GpsObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.gps_obstypelist.IndexOf(header.GetObsCode("L5", data.Gps.GpsObsevN[i].Ch5A));
                            if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].L5A;
                        }

                        // Signal values follow the same slot pattern and are gated by
                        // RinexBuilder.IsWriteSNR. When it is false, the S columns print blank.
                        if (RinexBuilder.IsWriteSNR)
                        {
                            if (data.Gps.GpsObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S1", data.Gps.GpsObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].S1;
                            }
                            if (data.Gps.GpsObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S1", data.Gps.GpsObsevN[i].Ch1A));
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].S1A;
                            }
                            if (data.Gps.GpsObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S2", data.Gps.GpsObsevN[i].Ch2));
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].S2;
                            }
                            if (data.Gps.GpsObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S2", data.Gps.GpsObsevN[i].Ch2A));
                                // S2A comes from the A slot. A value of 0.0 here still prints
                                // blank, even though the slot was active.
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].S2A;
                            }
                            if (data.Gps.GpsObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S5", data.Gps.GpsObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].S5;
                            }
                            if (data.Gps.GpsObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.gps_obstypelist.IndexOf(header.GetObsCode("S5", data.Gps.GpsObsevN[i].Ch5A));
                                // After this last signal lookup, dat is complete for the GPS
                                // record. Any column the header lists but nothing filled stays at
                                // 0.0.
                                if (k >= 0) dat[k] = data.Gps.GpsObsevN[i].S5A;
                            }
                        }
                    }
                    else
                    {
                        // Without channel information, each listed field is tied to one fixed
                        // code, looked up one at a time, and a code missing from gps_obstypelist
                        // is skipped. Neither IsWriteDOP nor IsWriteSNR is consulted here, so D
                        // and S values are written whenever the header lists their codes. Fields
                        // such as L1A, D1A and S1A are not read in this branch.
                        if ((k = header.gps_obstypelist.IndexOf("C1C")) >= 0) dat[k] = data.Gps.GpsObsevN[i].C1;
                        if ((k = header.gps_obstypelist.IndexOf("L1C")) >= 0) dat[k] = data.Gps.GpsObsevN[i].L1;
                        if ((k = header.gps_obstypelist.IndexOf("S1C")) >= 0) dat[k] = data.Gps.GpsObsevN[i].S1;
                        if ((k = header.gps_obstypelist.IndexOf("D1C")) >= 0) dat[k] = data.Gps.GpsObsevN[i].D1;
                        // P1 feeds C1P here; it is the same field the band-1 A slot supplies in
                        // the channel branch. P2, L2, S2 and D2 go to the P-attribute band-2
                        // codes.
                        if ((k = header.gps_obstypelist.IndexOf("C1P")) >= 0) dat[k] = data.Gps.GpsObsevN[i].P1;
                        if ((k = header.gps_obstypelist.IndexOf("L2P")) >= 0) dat[k] = data.Gps.GpsObsevN[i].L2;
                        if ((k = header.gps_obstypelist.IndexOf("C2P")) >= 0) dat[k] = data.Gps.GpsObsevN[i].P2;
                        if ((k = header.gps_obstypelist.IndexOf("S2P")) >= 0) dat[k] = data.Gps.GpsObsevN[i].S2;
                        if ((k = header.gps_obstypelist.IndexOf("D2P")) >= 0) dat[k] = data.Gps.GpsObsevN[i].D2;
                        // Band 5 uses I-attribute codes, with P5 as the range for C5I.
                        if ((k = header.gps_obstypelist.IndexOf("L5I")) >= 0) dat[k] = data.Gps.GpsObsevN[i].L5;
                        if ((k = header.gps_obstypelist.IndexOf("C5I")) >= 0) dat[k] = data.Gps.GpsObsevN[i].P5;
                        if ((k = header.gps_obstypelist.IndexOf("D5I")) >= 0) dat[k] = data.Gps.GpsObsevN[i].D5;
                        if ((k = header.gps_obstypelist.IndexOf("S5I")) >= 0) dat[k] = data.Gps.GpsObsevN[i].S5;
                    }

                    //写到一行
                    line = string.Format("G{0,2:00}", data.Gps.GpsObsevN[i].Prn);
                    // The record begins with the system letter and the PRN as two digits, so PRN 5
                    // gives "G05". After that, one sixteen-character field per header observation
                    // type is appended, in header order.
                    for (j = 0; j < header.gps_obstypelist.Count; j++)
                    {
                        // Magnitudes below 1e-20 count as not observed; this covers the 0.0 every
                        // slot starts with. A genuine zero observation is therefore also written
                        // as blank. The sixteen blanks keep later columns aligned.
                        if (Math.Abs(dat[j]) < 1e-20)
                        {
                            line += "                ";
                        }
                        else
                        {
                            // The value is printed as F14.3 with InvariantCulture, and two blanks
                            // then fill the loss-of-lock and signal-strength indicator columns of
                            // the RINEX 3 field. For example, 23456789.123 becomes "
                            // 23456789.123" followed by two spaces.
                            line = line + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", dat[j]) + "  ";
                        }
                    }

                    // Trailing blank fields are kept, so every record of a given system has the
                    // same length: three characters plus sixteen per observation type.
                    sw.WriteLine(line);
                }
            }

            //GLONASS
            if (UsedSys_Act[1] == 1 && data.Glo.obsnum > 0)
            {
                // GLONASS records follow the GPS pattern, with glo_obstypelist for columns and the
                // R prefix. Each pass writes one record for GlonassObsevN[i], which must hold at
                // least obsnum entries.
                for (i = 0; i < data.Glo.obsnum; i++)
                {
                    dat = new double[header.glo_obstypelist.Count];
                    // header.ishaveGLOch selects the channel-driven path. The else branch uses
                    // fixed codes for bands 1 and 2.
                    if (header.ishaveGLOch)
                    {
                        k = 0;
                        if (data.Glo.GlonassObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C1", data.Glo.GlonassObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].C1;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C1", data.Glo.GlonassObsevN[i].Ch1A));
                            // As for GPS, the A slot of band 1 takes its range from P1.
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].P1;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C2", data.Glo.GlonassObsevN[i].Ch2));
                            // Band 2 of GLONASS keeps the GPS pairing under the prefix C2: P2 for
                            // Ch2 and C2A for Ch2A.
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].P2;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C2", data.Glo.GlonassObsevN[i].Ch2A));
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].C2A;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch5!= Channel.None)
                        {
                            // The Ch5 and Ch5A slots of a GLONASS record are written under band-3
                            // prefixes: C3 here, and D3, L3 and S3 below. Their values still come
                            // from the P5, D5, L5 and S5 field families.
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C3", data.Glo.GlonassObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].P5;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch5A!= Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("C3", data.Glo.GlonassObsevN[i].Ch5A));
                            // The Ch5A slot takes its range from P5A. If GetObsCode gives the same
                            // code as for Ch5, P5A replaces P5.
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].P5A;
                        }

                        // Doppler is gated by IsWriteDOP exactly as for GPS, with D3 used for the
                        // two band-5 slots.
                        if (RinexBuilder.IsWriteDOP)
                        {
                            if (data.Glo.GlonassObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D1", data.Glo.GlonassObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].D1;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D1", data.Glo.GlonassObsevN[i].Ch1A));
                                // Each GLONASS slot reads its own Doppler field, D1 for the plain
                                // slot and D1A for the A slot.
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].D1A;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D2", data.Glo.GlonassObsevN[i].Ch2));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].D2;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D2", data.Glo.GlonassObsevN[i].Ch2A));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].D2A;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D3", data.Glo.GlonassObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].D5;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("D3", data.Glo.GlonassObsevN[i].Ch5A));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].D5A;
                            }
                        }

                        // Phase is filled whenever a slot is active. The band-3 code L3 takes L5
                        // and L5A.
                        if (data.Glo.GlonassObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L1", data.Glo.GlonassObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].L1;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L1", data.Glo.GlonassObsevN[i].Ch1A));
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].L1A;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L2", data.Glo.GlonassObsevN[i].Ch2));
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].L2;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L2", data.Glo.GlonassObsevN[i].Ch2A));
                            // L2A fills the band-2 phase of the A slot and is written even when
                            // IsWriteDOP and IsWriteSNR are both false.
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].L2A;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch5!= Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L3", data.Glo.GlonassObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].L5;
                        }
                        if (data.Glo.GlonassObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.glo_obstypelist.IndexOf(header.GetObsCode("L3", data.Glo.GlonassObsevN[i].Ch5A));
                            if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].L5A;
                        }

                        // Signal values need IsWriteSNR. S3 receives S5 and S5A.
                        if (RinexBuilder.IsWriteSNR)
                        {
                            if (data.Glo.GlonassObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S1", data.Glo.GlonassObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].S1;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S1", data.Glo.GlonassObsevN[i].Ch1A));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].S1A;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S2", data.Glo.GlonassObsevN[i].Ch2));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].S2;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S2", data.Glo.GlonassObsevN[i].Ch2A));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].S2A;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch5!= Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S3", data.Glo.GlonassObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].S5;
                            }
                            if (data.Glo.GlonassObsevN[i].Ch5A!= Channel.None)
                            {
                                k = header.glo_obstypelist.IndexOf(header.GetObsCode("S3", data.Glo.GlonassObsevN[i].Ch5A));
                                // S5A under prefix S3 closes the channel path, and dat now holds
                                // the GLONASS values found for this satellite.
                                if (k >= 0) dat[k] = data.Glo.GlonassObsevN[i].S5A;
                            }
                        }
                    }
                    else
                    {
                        // The fixed GLONASS codes match the GPS set for bands 1 and 2. C1C, L1C,
                        // S1C and D1C come from the plain band-1 fields, C1P comes from P1, and
                        // the P-attribute band-2 codes come from P2, L2, S2 and D2. No flag is
                        // checked here.
                        if ((k = header.glo_obstypelist.IndexOf("C1C")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].C1;
                        if ((k = header.glo_obstypelist.IndexOf("L1C")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].L1;
                        if ((k = header.glo_obstypelist.IndexOf("S1C")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].S1;
                        if ((k = header.glo_obstypelist.IndexOf("D1C")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].D1;
                        if ((k = header.glo_obstypelist.IndexOf("C1P")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].P1;
                        if ((k = header.glo_obstypelist.IndexOf("L2P")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].L2;
                        if ((k = header.glo_obstypelist.IndexOf("C2P")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].P2;
                        if ((k = header.glo_obstypelist.IndexOf("S2P")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].S2;
                        if ((k = header.glo_obstypelist.IndexOf("D2P")) >= 0) dat[k] = data.Glo.GlonassObsevN[i].D2;
                    }

                    //写到一行
                    line = string.Format("R{0,2:00}", data.Glo.GlonassObsevN[i].Prn);
                    // The record starts with R and the two-digit PRN, so PRN 7 gives "R07". One
                    // sixteen-character field per GLONASS observation type follows.
                    for (j = 0; j < header.glo_obstypelist.Count; j++)
                    {
                        if (Math.Abs(dat[j]) < 1e-20)
                        {
                            line += "                ";
                        }
                        else
                        {
                            // This uses the same F14.3 field plus two blank indicator columns as
                            // GPS, so GLONASS columns line up with the header types.
                            line = line + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", dat[j]) + "  ";
                        }
                    }

                    // One record is written per GLONASS satellite, matching the data.Glo.obsnum
                    // added to the epoch count.
                    sw.WriteLine(line);
                }
            }

            //北斗
            if (UsedSys_Act[2] == 1 && data.Cmp.obsnum > 0)
            {
                // BeiDou records come from data.Cmp.CmpObsevN and use cmp_obstypelist with the C
                // prefix. The record field names mirror GPS, but the bands they are written under
                // differ.
                for (i = 0; i < data.Cmp.obsnum; i++)
                {
                    dat = new double[header.cmp_obstypelist.Count];

                    // When header.ishaveCMPch is set, the slots map to bands 1, 7 and 6. Ch1 and
                    // Ch1A use prefixes ending in 1, Ch2 and Ch2A use band 7, and Ch5 and Ch5A use
                    // band 6.
                    if (header.ishaveCMPch)
                    {
                        k = 0;
                        if (data.Cmp.CmpObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C1", data.Cmp.CmpObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].C1;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C1", data.Cmp.CmpObsevN[i].Ch1A));
                            // The A slot of BeiDou band 1 again takes its range from P1.
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].P1;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch2 != Channel.None)
                        {
                            // Band 7 takes its range from P2 for the plain slot and from C2A for
                            // the A slot. This is the same field pairing GPS uses for band 2.
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C7", data.Cmp.CmpObsevN[i].Ch2));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].P2;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C7", data.Cmp.CmpObsevN[i].Ch2A));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].C2A;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5!= Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C6", data.Cmp.CmpObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].P5;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("C6", data.Cmp.CmpObsevN[i].Ch5A));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].P5A;
                        }

                        // Here phase is filled before signal and Doppler, which is a different
                        // order from GPS. Columns come from cmp_obstypelist positions, so the
                        // written record is the same either way.
                        if (data.Cmp.CmpObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L1", data.Cmp.CmpObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].L1;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L1", data.Cmp.CmpObsevN[i].Ch1A));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].L1A;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L7", data.Cmp.CmpObsevN[i].Ch2));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].L2;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L7", data.Cmp.CmpObsevN[i].Ch2A));
                            // Band 7 phase reads L2 for Ch2 and L2A for Ch2A.
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].L2A;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5!= Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L6", data.Cmp.CmpObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].L5;
                        }
                        if (data.Cmp.CmpObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.cmp_obstypelist.IndexOf(header.GetObsCode("L6", data.Cmp.CmpObsevN[i].Ch5A));
                            if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].L5A;
                        }

                        // Signal values need IsWriteSNR. S7 and S6 take the band-2 and band-5
                        // fields of the record.
                        if (RinexBuilder.IsWriteSNR)
                        {
                            if (data.Cmp.CmpObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S1", data.Cmp.CmpObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].S1;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S1", data.Cmp.CmpObsevN[i].Ch1A));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].S1A;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S7", data.Cmp.CmpObsevN[i].Ch2));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].S2;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S7", data.Cmp.CmpObsevN[i].Ch2A));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].S2A;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5!= Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S6", data.Cmp.CmpObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].S5;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("S6", data.Cmp.CmpObsevN[i].Ch5A));
                                // S6 receives S5A for the A slot of band 6, replacing S5 when both
                                // slots resolve to one code.
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].S5A;
                            }
                        }

                        // Doppler values need IsWriteDOP. D7 takes D2 and D2A, and D6 takes D5 and
                        // D5A.
                        if (RinexBuilder.IsWriteDOP)
                        {
                            if (data.Cmp.CmpObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D1", data.Cmp.CmpObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].D1;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D1", data.Cmp.CmpObsevN[i].Ch1A));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].D1A;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D7", data.Cmp.CmpObsevN[i].Ch2));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].D2;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D7", data.Cmp.CmpObsevN[i].Ch2A));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].D2A;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D6", data.Cmp.CmpObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].D5;
                            }
                            if (data.Cmp.CmpObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.cmp_obstypelist.IndexOf(header.GetObsCode("D6", data.Cmp.CmpObsevN[i].Ch5A));
                                // D5A fills the band-6 Doppler of the A slot. After it, dat holds
                                // all the BeiDou values found for this satellite.
                                if (k >= 0) dat[k] = data.Cmp.CmpObsevN[i].D5A;
                            }
                        }
                    }
                    else
                    {
                        if ((k = header.cmp_obstypelist.IndexOf("C1I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].C1;
                        if ((k = header.cmp_obstypelist.IndexOf("L1I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].L1;
                        if ((k = header.cmp_obstypelist.IndexOf("S1I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].S1;
                        if ((k = header.cmp_obstypelist.IndexOf("D1I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].D1;
                        if ((k = header.cmp_obstypelist.IndexOf("L7I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].L2;
                        if ((k = header.cmp_obstypelist.IndexOf("C7I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].P2;
                        if ((k = header.cmp_obstypelist.IndexOf("S7I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].S2;
                        if ((k = header.cmp_obstypelist.IndexOf("D7I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].D2;
                        if ((k = header.cmp_obstypelist.IndexOf("C6I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].P5;
                        if ((k = header.cmp_obstypelist.IndexOf("L6I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].L5;
                        if ((k = header.cmp_obstypelist.IndexOf("S6I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].S5;
                        if ((k = header.cmp_obstypelist.IndexOf("D6I")) >= 0) dat[k] = data.Cmp.CmpObsevN[i].D5;
                    }


                    //写到一行
                    line = string.Format("C{0,2:00}", data.Cmp.CmpObsevN[i].Prn);
                    // The record starts with C and the two-digit PRN, so PRN 11 gives "C11". One
                    // sixteen-character field per entry of cmp_obstypelist follows.
                    for (j = 0; j < header.cmp_obstypelist.Count; j++)
                    {
                        if (Math.Abs(dat[j]) < 1e-20)
                        {
                            line += "                ";
                        }
                        else
                        {
                            // Formatting matches the other systems: F14.3 right-aligned, two blank
                            // indicator columns, and an invariant decimal point.
                            line = line + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", dat[j]) + "  ";
                        }
                    }
                    // One line is written per BeiDou satellite, so the count added from
                    // data.Cmp.obsnum on the epoch line stays correct.
                    sw.WriteLine(line);
                }
            }

            //GALILEO
            if (UsedSys_Act[3] == 1 && data.Gal.obsnum > 0)
            {
                // Galileo records come from data.Gal.GALObsevN and fill the columns of
                // geo_obstypelist under the E prefix. Each band has only one channel slot.
                for (i = 0; i < data.Gal.obsnum; i++)
                {
                    dat = new double[header.geo_obstypelist.Count];

                    // header.ishaveGALch selects the channel-driven path. Bands 1, 5, 6, 7 and 8
                    // each have a channel (Ch1, Ch5, Ch6, Ch7, Ch8) and value fields of the same
                    // number.
                    if (header.ishaveGALch)
                    {
                        k = 0;
                        if (data.Gal.GALObsevN[i].Ch1 != Channel.None)
                        {
                            // Range and phase share one slot check, so both are looked up
                            // together. Each lookup sets k afresh, and a -1 from either one skips
                            // only that value.
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C1", data.Gal.GALObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].C1;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L1", data.Gal.GALObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].L1;
                        }
                        if (data.Gal.GALObsevN[i].Ch5 != Channel.None)
                        {
                            // Band 5 takes its range from C5 here, whereas the GPS block reads P5.
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C5", data.Gal.GALObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].C5;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L5", data.Gal.GALObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].L5;
                        }
                        if (data.Gal.GALObsevN[i].Ch6 != Channel.None)
                        {
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C6", data.Gal.GALObsevN[i].Ch6));
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].C6;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L6", data.Gal.GALObsevN[i].Ch6));
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].L6;
                        }
                        if (data.Gal.GALObsevN[i].Ch7 != Channel.None)
                        {
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C7", data.Gal.GALObsevN[i].Ch7));
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].C7;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L7", data.Gal.GALObsevN[i].Ch7));
                            // Band 7 range and phase are C7 and L7, read only when Ch7 is set.
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].L7;
                        }
                        if (data.Gal.GALObsevN[i].Ch8 != Channel.None)
                        {
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("C8", data.Gal.GALObsevN[i].Ch8));
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].C8;
                            k = header.geo_obstypelist.IndexOf(header.GetObsCode("L8", data.Gal.GALObsevN[i].Ch8));
                            // Band 8 is the last Galileo range and phase pair. Signal and Doppler
                            // for all five bands follow under their flags.
                            if (k >= 0) dat[k] = data.Gal.GALObsevN[i].L8;
                        }

                        // Signal values per band need IsWriteSNR, and each is checked against its
                        // own channel slot.
                        if (RinexBuilder.IsWriteSNR)
                        {
                            if (data.Gal.GALObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S1", data.Gal.GALObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].S1;
                            }
                            if (data.Gal.GALObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S5", data.Gal.GALObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].S5;
                            }
                            if (data.Gal.GALObsevN[i].Ch6 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S6", data.Gal.GALObsevN[i].Ch6));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].S6;
                            }
                            if (data.Gal.GALObsevN[i].Ch7 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S7", data.Gal.GALObsevN[i].Ch7));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].S7;
                            }
                            if (data.Gal.GALObsevN[i].Ch8 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("S8", data.Gal.GALObsevN[i].Ch8));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].S8;
                            }
                        }

                        // Doppler values per band need IsWriteDOP. With a single slot per band,
                        // D1, D5, D6, D7 and D8 come straight from the field of the same number.
                        if (RinexBuilder.IsWriteDOP)
                        {
                            if (data.Gal.GALObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D1", data.Gal.GALObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].D1;
                            }
                            if (data.Gal.GALObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D5", data.Gal.GALObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].D5;
                            }
                            if (data.Gal.GALObsevN[i].Ch6 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D6", data.Gal.GALObsevN[i].Ch6));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].D6;
                            }
                            if (data.Gal.GALObsevN[i].Ch7 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D7", data.Gal.GALObsevN[i].Ch7));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].D7;
                            }
                            if (data.Gal.GALObsevN[i].Ch8 != Channel.None)
                            {
                                k = header.geo_obstypelist.IndexOf(header.GetObsCode("D8", data.Gal.GALObsevN[i].Ch8));
                                if (k >= 0) dat[k] = data.Gal.GALObsevN[i].D8;
                            }
                        }
                    }
                    else
                    {
                        // These are fixed Galileo "X" codes for bands 1, 5, 6, 7 and 8.
                        if ((k = header.geo_obstypelist.IndexOf("C1X")) >= 0) dat[k] = data.Gal.GALObsevN[i].C1;
                        if ((k = header.geo_obstypelist.IndexOf("L1X")) >= 0) dat[k] = data.Gal.GALObsevN[i].L1;
                        if ((k = header.geo_obstypelist.IndexOf("S1X")) >= 0) dat[k] = data.Gal.GALObsevN[i].S1;
                        if ((k = header.geo_obstypelist.IndexOf("D1X")) >= 0) dat[k] = data.Gal.GALObsevN[i].D1;
                        // Each band takes range, phase, signal and Doppler from the fields of its
                        // own number, for example C5X from C5 and D8X from D8. Neither IsWriteSNR
                        // nor IsWriteDOP is checked on this path.
                        if ((k = header.geo_obstypelist.IndexOf("L5X")) >= 0) dat[k] = data.Gal.GALObsevN[i].L5;
                        if ((k = header.geo_obstypelist.IndexOf("C5X")) >= 0) dat[k] = data.Gal.GALObsevN[i].C5;
                        if ((k = header.geo_obstypelist.IndexOf("S5X")) >= 0) dat[k] = data.Gal.GALObsevN[i].S5;
                        if ((k = header.geo_obstypelist.IndexOf("D5X")) >= 0) dat[k] = data.Gal.GALObsevN[i].D5;
                        if ((k = header.geo_obstypelist.IndexOf("C6X")) >= 0) dat[k] = data.Gal.GALObsevN[i].C6;
                        if ((k = header.geo_obstypelist.IndexOf("L6X")) >= 0) dat[k] = data.Gal.GALObsevN[i].L6;
                        if ((k = header.geo_obstypelist.IndexOf("S6X")) >= 0) dat[k] = data.Gal.GALObsevN[i].S6;
                        if ((k = header.geo_obstypelist.IndexOf("D6X")) >= 0) dat[k] = data.Gal.GALObsevN[i].D6;
                        if ((k = header.geo_obstypelist.IndexOf("C7X")) >= 0) dat[k] = data.Gal.GALObsevN[i].C7;
                        if ((k = header.geo_obstypelist.IndexOf("L7X")) >= 0) dat[k] = data.Gal.GALObsevN[i].L7;
                        if ((k = header.geo_obstypelist.IndexOf("S7X")) >= 0) dat[k] = data.Gal.GALObsevN[i].S7;
                        if ((k = header.geo_obstypelist.IndexOf("D7X")) >= 0) dat[k] = data.Gal.GALObsevN[i].D7;
                        if ((k = header.geo_obstypelist.IndexOf("C8X")) >= 0) dat[k] = data.Gal.GALObsevN[i].C8;
                        if ((k = header.geo_obstypelist.IndexOf("L8X")) >= 0) dat[k] = data.Gal.GALObsevN[i].L8;
                        if ((k = header.geo_obstypelist.IndexOf("S8X")) >= 0) dat[k] = data.Gal.GALObsevN[i].S8;
                        if ((k = header.geo_obstypelist.IndexOf("D8X")) >= 0) dat[k] = data.Gal.GALObsevN[i].D8;
                    }

                    //写到一行
                    line = string.Format("E{0,2:00}", data.Gal.GALObsevN[i].Prn);
                    // The record starts with E and the two-digit PRN, so PRN 19 gives "E19".
                    // Sixteen characters per entry of geo_obstypelist follow.
                    for (j = 0; j < header.geo_obstypelist.Count; j++)
                    {
                        if (Math.Abs(dat[j]) < 1e-20)
                        {
                            line += "                ";
                        }
                        else
                        {
                            // Values are formatted exactly as for the other systems, which keeps
                            // every record in the file on the same sixteen-character grid.
                            line = line + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", dat[j]) + "  ";
                        }
                    }

                    // One record is written per Galileo satellite, in the order of GALObsevN.
                    sw.WriteLine(line);
                }
            }

            //QZS
            if (UsedSys_Act[4] == 1 && data.QZS.obsnum > 0)
            {
                // QZS records use data.QZS.GpsObsevN, which has the same field layout as GPS, and
                // qzs_obstypelist for columns. The code below follows the GPS block field for
                // field.
                for (i = 0; i < data.QZS.obsnum; i++)
                {
                    dat = new double[header.qzs_obstypelist.Count];
                    // header.ishaveQZSch selects the channel path. Both paths use the GPS prefixes
                    // (C1, C2, C5 and so on) and the same field pairings, so Ch1A supplies P1 as
                    // its range.
                    if (header.ishaveQZSch)
                    {
                        k = 0;
                        if (data.QZS.GpsObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C1", data.QZS.GpsObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].C1;
                        }
                        if (data.QZS.GpsObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C1", data.QZS.GpsObsevN[i].Ch1A));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].P1;
                        }
                        if (data.QZS.GpsObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C2", data.QZS.GpsObsevN[i].Ch2));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].P2;
                        }
                        if (data.QZS.GpsObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C2", data.QZS.GpsObsevN[i].Ch2A));
                            // As in GPS, Ch2A supplies C2A while the plain slot supplies P2.
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].C2A;
                        }
                        if (data.QZS.GpsObsevN[i].Ch5!= Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C5", data.QZS.GpsObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].P5;
                        }
                        if (data.QZS.GpsObsevN[i].Ch5A!= Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("C5", data.QZS.GpsObsevN[i].Ch5A));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].P5A;
                        }

                        // Doppler is gated by IsWriteDOP and filled before phase, as in the GPS
                        // block. D1A, D2A and D5A go with the A slots.
                        if (RinexBuilder.IsWriteDOP)
                        {
                            if (data.QZS.GpsObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D1", data.QZS.GpsObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].D1;
                            }
                            if (data.QZS.GpsObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D1", data.QZS.GpsObsevN[i].Ch1A));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].D1A;
                            }
                            if (data.QZS.GpsObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D2", data.QZS.GpsObsevN[i].Ch2));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].D2;
                            }
                            if (data.QZS.GpsObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D2", data.QZS.GpsObsevN[i].Ch2A));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].D2A;
                            }
                            if (data.QZS.GpsObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D5", data.QZS.GpsObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].D5;
                            }
                            if (data.QZS.GpsObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("D5", data.QZS.GpsObsevN[i].Ch5A));
                                // D5A fills the Doppler column of the QZS band-5 A slot when its
                                // code is listed.
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].D5A;
                            }
                        }

                        // Phase is always filled for active slots: L1 and L1A, L2 and L2A, L5 and
                        // L5A.
                        if (data.QZS.GpsObsevN[i].Ch1 != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L1", data.QZS.GpsObsevN[i].Ch1));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].L1;
                        }
                        if (data.QZS.GpsObsevN[i].Ch1A != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L1", data.QZS.GpsObsevN[i].Ch1A));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].L1A;
                        }
                        if (data.QZS.GpsObsevN[i].Ch2 != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L2", data.QZS.GpsObsevN[i].Ch2));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].L2;
                        }
                        if (data.QZS.GpsObsevN[i].Ch2A != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L2", data.QZS.GpsObsevN[i].Ch2A));
                            // L2A gives the band-2 phase of the A slot. Both band-2 phases can
                            // appear in one record if their codes differ.
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].L2A;
                        }
                        if (data.QZS.GpsObsevN[i].Ch5 != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L5", data.QZS.GpsObsevN[i].Ch5));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].L5;
                        }
                        if (data.QZS.GpsObsevN[i].Ch5A != Channel.None)
                        {
                            k = header.qzs_obstypelist.IndexOf(header.GetObsCode("L5", data.QZS.GpsObsevN[i].Ch5A));
                            if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].L5A;
                        }

                        // Signal values need IsWriteSNR; otherwise the S columns of
                        // qzs_obstypelist print blank.
                        if (RinexBuilder.IsWriteSNR)
                        {
                            if (data.QZS.GpsObsevN[i].Ch1 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S1", data.QZS.GpsObsevN[i].Ch1));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].S1;
                            }
                            if (data.QZS.GpsObsevN[i].Ch1A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S1", data.QZS.GpsObsevN[i].Ch1A));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].S1A;
                            }
                            if (data.QZS.GpsObsevN[i].Ch2 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S2", data.QZS.GpsObsevN[i].Ch2));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].S2;
                            }
                            if (data.QZS.GpsObsevN[i].Ch2A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S2", data.QZS.GpsObsevN[i].Ch2A));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].S2A;
                            }
                            if (data.QZS.GpsObsevN[i].Ch5 != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S5", data.QZS.GpsObsevN[i].Ch5));
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].S5;
                            }
                            if (data.QZS.GpsObsevN[i].Ch5A != Channel.None)
                            {
                                k = header.qzs_obstypelist.IndexOf(header.GetObsCode("S5", data.QZS.GpsObsevN[i].Ch5A));
                                // S5A is the last channel-path assignment for QZS. Any listed
                                // column not reached stays at 0.0 and prints blank.
                                if (k >= 0) dat[k] = data.QZS.GpsObsevN[i].S5A;
                            }
                        }
                    }
                    else
                    {
                        // The fixed QZS codes are the same thirteen as the fixed GPS branch: C1C,
                        // L1C, S1C, D1C, C1P, the four P-attribute band-2 codes and the four
                        // I-attribute band-5 codes. Each is filled from the matching QZS field.
                        if ((k = header.qzs_obstypelist.IndexOf("C1C")) >= 0) dat[k] = data.QZS.GpsObsevN[i].C1;
                        if ((k = header.qzs_obstypelist.IndexOf("L1C")) >= 0) dat[k] = data.QZS.GpsObsevN[i].L1;
                        if ((k = header.qzs_obstypelist.IndexOf("S1C")) >= 0) dat[k] = data.QZS.GpsObsevN[i].S1;
                        if ((k = header.qzs_obstypelist.IndexOf("D1C")) >= 0) dat[k] = data.QZS.GpsObsevN[i].D1;
                        if ((k = header.qzs_obstypelist.IndexOf("C1P")) >= 0) dat[k] = data.QZS.GpsObsevN[i].P1;
                        if ((k = header.qzs_obstypelist.IndexOf("L2P")) >= 0) dat[k] = data.QZS.GpsObsevN[i].L2;
                        if ((k = header.qzs_obstypelist.IndexOf("C2P")) >= 0) dat[k] = data.QZS.GpsObsevN[i].P2;
                        if ((k = header.qzs_obstypelist.IndexOf("S2P")) >= 0) dat[k] = data.QZS.GpsObsevN[i].S2;
                        if ((k = header.qzs_obstypelist.IndexOf("D2P")) >= 0) dat[k] = data.QZS.GpsObsevN[i].D2;
                        // The band-5 codes take L5, P5, D5 and S5, the plain-slot fields. P5A and
                        // L5A are not read on this path.
                        if ((k = header.qzs_obstypelist.IndexOf("L5I")) >= 0) dat[k] = data.QZS.GpsObsevN[i].L5;
                        if ((k = header.qzs_obstypelist.IndexOf("C5I")) >= 0) dat[k] = data.QZS.GpsObsevN[i].P5;
                        if ((k = header.qzs_obstypelist.IndexOf("D5I")) >= 0) dat[k] = data.QZS.GpsObsevN[i].D5;
                        if ((k = header.qzs_obstypelist.IndexOf("S5I")) >= 0) dat[k] = data.QZS.GpsObsevN[i].S5;
                    }

                    //写到一行
                    line = string.Format("J{0,2:00}", data.QZS.GpsObsevN[i].Prn);
                    // The record starts with J and the two-digit PRN, so PRN 3 gives "J03".
                    // Sixteen characters per entry of qzs_obstypelist follow.
                    for (j = 0; j < header.qzs_obstypelist.Count; j++)
                    {
                        if (Math.Abs(dat[j]) < 1e-20)
                        {
                            line += "                ";
                        }
                        else
                        {
                            // This is the same sixteen-character field as every other system.
                            // InvariantCulture makes "." the decimal point regardless of locale.
                            line = line + string.Format(CultureInfo.InvariantCulture, "{0,14:F3}", dat[j]) + "  ";
                        }
                    }

                    // This is the last record of the epoch. The method neither flushes nor closes
                    // sw, leaving the writer open for the caller.
                    sw.WriteLine(line);
                }
            }
        }
    }
}
