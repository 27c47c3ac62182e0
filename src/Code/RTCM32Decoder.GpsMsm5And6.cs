/*
 * Decodes two GPS observation message types from an RTCM 3 bit stream into per-satellite
 * observation records and, once an epoch is complete, into an epoch object appended to
 * GNSSObservs. Both methods turn the frame payload into a string of '0' and '1' characters. They
 * read header fields, a satellite mask, a signal mask and a cell mask, then read fixed-width
 * blocks of per-satellite and per-cell values by advancing a single bit offset. Ranges are rebuilt
 * in metres from whole milliseconds plus fractions, phases become cycles by dividing by carrier
 * wavelengths, and signals are routed to L1, L2 or L5 fields through gpsSigMask. The methods share
 * this pattern but keep separate state: listobs_MSM5_*, lastMsgTime_MSM5 and isEndEpoch_MSM5 for
 * the first, and the MSM6 counterparts for the second.
 */
using System;

using System.Collections.Generic;

using System.Linq;



using System.Windows.Forms;



namespace Code

{
   public partial class RTCM32Decoder
    {
        /// <summary>
        /// Decodes one 1075-type message from the bit string GetRawBitString builds from _data,
        /// starting at index + 3, over _MsgLength. Returns 1 once the observations are stored.
        /// Returns -1 when the satellite count times the signal count is 0 or above 64; by then
        /// isEndEpoch_MSM5 has already been set from the sync bit. A bit string shorter than the
        /// fields read makes Substring throw ArgumentOutOfRangeException instead of returning -1.
        /// </summary>
        public int DecodeRTCM32_1075Msg()
        {
            //Get the bit stream in the RTCM3.0 message.
            string s1075BitStr = GetRawBitString(_data, index + 3, _MsgLength);

            // Every field below is read at offset, and offset then advances by that field's width,
            // so the reads must stay in message order. Skipping or reordering one read shifts
            // every later field.
            int offset = 0;

            // Unsigned fields are read as bit substrings left-padded with '0' to the target width
            // and parsed in base 2. This field and the next 12-bit one are not used further in
            // this method.
            UInt16 DF2_RefStaID = Convert.ToUInt16(s1075BitStr.Substring(offset, 12).PadLeft(16, '0'), 2);//12bit
            offset += 12;

            UInt16 DF4_EpochTimeTC = Convert.ToUInt16(s1075BitStr.Substring(offset, 12).PadLeft(16, '0'), 2);//12 bits
            offset += 12;

            // Time of week in milliseconds, divided by 1000 below to give the epoch second; for
            // example 302400000 becomes 302400.0 s.
            uint epochTime = Convert.ToUInt32(s1075BitStr.Substring(offset, 30).PadLeft(32, '0'), 2);//30 bits
            offset += 30;

            UInt16 DF393_syncIndator = Convert.ToUInt16(s1075BitStr.Substring(offset, 1).PadLeft(16, '0'), 2);//1 bits
            offset++;
            // A sync bit of 1 means more messages for this epoch follow, so the epoch stays open.
            // A 0 makes this message close the epoch and flush the lists below.
            if (DF393_syncIndator == 1)
            {
                isEndEpoch_MSM5 = false;//多电文
            }
            else
            {
                isEndEpoch_MSM5 = true;
            }
            // These header fields are read only to move offset past them; their values are not
            // used.
            UInt16 DF409_IODSIndic = Convert.ToUInt16(s1075BitStr.Substring(offset, 3).PadLeft(16, '0'), 2);//3 bits
            offset += 3;

            UInt16 DF001_SessIndic = Convert.ToUInt16(s1075BitStr.Substring(offset, 7).PadLeft(16, '0'), 2);// 7 bits
            offset += 7;

            UInt16 DF411_ClockSteward = Convert.ToUInt16(s1075BitStr.Substring(offset, 2).PadLeft(16, '0'), 2);    //   2 bit
            offset += 2;

            UInt16 DF412_externClockInd = Convert.ToUInt16(s1075BitStr.Substring(offset, 2).PadLeft(16, '0'), 2);   //   2 bit
            offset += 2;

            UInt16 DF417_smoothIndtor = Convert.ToUInt16(s1075BitStr.Substring(offset, 1).PadLeft(16, '0'), 2);   //   1 bit
            offset += 1;

            UInt16 DF418_smoothInternHour = Convert.ToUInt16(s1075BitStr.Substring(offset, 3).PadLeft(16, '0'), 2);   // 3 bits
            offset += 3;

            ulong DF394_Sig = Convert.ToUInt64(s1075BitStr.Substring(offset, 64).PadLeft(64, '0'), 2);    // 64 bit
            offset += 64;

            uint DF004 = Convert.ToUInt32(s1075BitStr.Substring(offset, 32).PadLeft(32, '0'), 2);   //   32 bit
            offset += 32;

            List<int> sv = new List<int>();
            int sat = 0;
            uint tempmask;
            // Bit i of the 64-bit satellite mask, counted from the most significant bit, is
            // isolated by shifting left i and then right 63. A set bit adds satellite number i +
            // 1, so a mask whose top two bits are 1 and 0 puts 1 in sv but not 2. sv comes out
            // ascending, which fixes the row order of every array below.
            for (int i = 0; i < 64; i++)
            {
                sat = i + 1;
                tempmask = (uint)((DF394_Sig << i) >> 63);

                tempmask = tempmask & 0x01;
                if (tempmask == 1)
                {
                    sv.Add(sat);
                }

            }//记录参考站每种系统的所有卫星信号

            int ii = 0;
            List<int> sig = new List<int>();
            // The same scan runs over the 32-bit signal mask, using an AND with the top bit
            // instead of a 64-bit shift. Signal IDs run from 1 to 32, and sig comes out ascending,
            // which fixes the column order.
            for (int i = 0; i < 32; i++)
            {
                ii = i + 1;
                tempmask = (DF004 << i) & 0x80000000;
                tempmask = tempmask >> 31;
                tempmask = tempmask & 0x01;
                if (tempmask == 1)
                {
                    sig.Add(ii);
                }
            }//记录信号

            // The cell mask has one bit per satellite and signal pair, so its width is their
            // product; for example 5 satellites with 3 signals give 15 bits. A product above 64
            // would not fit the ulong that holds the mask.
            int cellMask_M = sig.Count * sv.Count;
            if (cellMask_M > 0 && cellMask_M <= 64)
            {
                // The cell mask bits end up right-aligned in cellmask, with the top 64 -
                // cellMask_M bits zero. They run row by row per satellite in sv order, with
                // signals in sig order inside each row.
                ulong cellmask = Convert.ToUInt64(s1075BitStr.Substring(offset, cellMask_M).PadLeft(64, '0'), 2);//cellMask_M bits
                offset += cellMask_M;

                ushort[] DF397 = new ushort[sv.Count];
                ushort[] DF398 = new ushort[sv.Count];
                short[] DF399 = new short[sv.Count];
                ushort[] DF419 = new ushort[sv.Count];

                short[,] DF400 = new short[sv.Count, sig.Count];
                int[,] DF398_2 = new int[sv.Count, sig.Count];
                ushort[,] DF420 = new ushort[sv.Count, sig.Count];
                ushort[,] DF22 = new ushort[sv.Count, sig.Count];
                ushort[,] DF507 = new ushort[sv.Count, sig.Count];
                short[,] DF405 = new short[sv.Count, sig.Count];


                // Per-satellite data arrives one field at a time for all satellites, not one
                // satellite at a time, so each loop covers every sv entry before the next field
                // starts.
                for (int i = 0; i < sv.Count; i++)
                {
                    DF397[i] = Convert.ToUInt16(s1075BitStr.Substring(offset, 8).PadLeft(16, '0'), 2);    //8bit
                    offset += 8;
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    // The 4-bit values stored in DF398 are read only to advance offset. The
                    // fraction used below comes from the 10-bit DF419 values, in units of 1/1024
                    // ms.
                    DF398[i] = Convert.ToUInt16(s1075BitStr.Substring(offset, 4).PadLeft(16, '0'), 2);    //4bit
                    offset += 4;
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    DF419[i] = Convert.ToUInt16(s1075BitStr.Substring(offset, 10).PadLeft(16, '0'), 2);    //10bit
                    offset += 10;
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    // Signed fields are sign-extended by padding with their own first bit and then
                    // parsed as two's complement. For example, 14 ones become 16 ones, which
                    // Convert.ToInt16 reads as -1, while a leading 0 gives a positive value.
                    DF399[i] = Convert.ToInt16(s1075BitStr.Substring(offset, 14).PadLeft(16, s1075BitStr[offset]), 2);//14bits
                    offset += 14;
                }
                ulong tempCellMask;
                for (int i = 0; i < sv.Count; i++)
                {
                    // For satellite i, the left shift by i * sig.Count (C# applies * before <<)
                    // moves its row to the top of the cellMask_M-bit window. The right shift by
                    // cellMask_M - sig.Count (- before >>) then drops that row into the low
                    // sig.Count bits. Example: with 2 satellites, 3 signals and cellmask 101011,
                    // for i = 1 the value 101011 << 3 >> 3 is still 101011, and its low bits 011
                    // are row 1.
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        // The shift count is 64 - sig.Count + j, because + binds tighter than <<.
                        // It discards everything above the row and brings signal j to bit 63,
                        // which >> 63 extracts; with low bits 011 and 3 signals, j = 0 gives 0 and
                        // j = 1 and 2 give 1. The count stays within 0..63, so C#'s masking of
                        // ulong shift counts to six bits never changes it.
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // Only cells whose mask bit is set have data in the stream; unset
                            // cells are stored as 0 and consume no bits. This walk over the cell
                            // mask is repeated identically for each cell field, because the stream
                            // holds every cell of one field before the next field begins.
                            DF400[i, j] = Convert.ToInt16(s1075BitStr.Substring(offset, 15).PadLeft(16, s1075BitStr[offset]), 2);
                            offset += 15;
                        }
                        else
                            DF400[i, j] = 0;
                    }
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // A 22-bit signed value, sign-extended to 32 characters so that
                            // Convert.ToInt32 reads it correctly.
                            DF398_2[i, j] = Convert.ToInt32(s1075BitStr.Substring(offset, 22).PadLeft(32, s1075BitStr[offset]), 2);
                            offset += 22;
                        }
                        else
                            DF398_2[i, j] = 0;
                    }
                }
				for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // The 4-bit values in DF420 and the 1-bit values in DF22 below are
                            // kept only in these arrays. Building the observations does not read
                            // them.
                            DF420[i, j] = Convert.ToUInt16(s1075BitStr.Substring(offset, 4).PadLeft(16, '0'), 2);
                            offset += 4;
                        }
                        else
                            DF420[i, j] = 0;
                    }
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            DF22[i, j] = Convert.ToUInt16(s1075BitStr.Substring(offset, 1).PadLeft(16, '0'), 2);
                            offset += 1;
                        }
                        else
                            DF22[i, j] = 0;
                    }
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // A 6-bit unsigned value, used directly without scaling as the signal
                            // strength S1, S2 or S5.
                            DF507[i, j] = Convert.ToUInt16(s1075BitStr.Substring(offset, 6).PadLeft(16, '0'), 2);
                            offset += 6;
                        }
                        else
                            DF507[i, j] = 0;
                    }
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // A 15-bit signed value; below it is scaled by 0.0001 and added to the
                            // per-satellite DF399 value.
                            DF405[i, j] = Convert.ToInt16(s1075BitStr.Substring(offset, 15).PadLeft(16, s1075BitStr[offset]), 2);
                            offset += 15;
                        }
                        else
                            DF405[i, j] = 0;
                    }
                }

                // The GPS week is not in the message. It comes from the current UTC clock in
                // real-time mode, or from utcDataTime otherwise, shifted by leapSeconds; the
                // message supplies only the second of the week.
                GPSData.GPStime curObsTime = new GPSData.GPStime();
                GPSData.GPStime curUTC = new GPSData.GPStime();
                if (isReal)
                    curUTC = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
                else
                    curUTC = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
                curObsTime.Week = curUTC.Week;
                curObsTime.Second = epochTime / 1000.0;
                // If the message's time of week is more than half a week (302400 s) away from the
                // clock, the epoch is taken to belong to the neighbouring week on that side. This
                // only happens in real-time mode.
                if (isReal && curObsTime.Second - curUTC.Second > 604800 / 2)
                    curObsTime.Week = curObsTime.Week - 1;
                else if (isReal && curUTC.Second - curObsTime.Second > 604800 / 2)
                    curObsTime.Week = curObsTime.Week + 1;

                // A time of week that differs from the last one seen by at least a microsecond
                // starts a new epoch. Any GPS records left from an epoch whose closing message
                // never arrived are dropped, and only Second is compared, not Week. Messages with
                // the same second keep adding to the list.
                if (Math.Abs(lastMsgTime_MSM5.Second - curObsTime.Second) >= 0.000001)
                {
                    listobs_MSM5_GPS.Clear();
                    lastMsgTime_MSM5 = curObsTime.Clone();
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    GPSData.GpsObsev tempgps = new GPSData.GpsObsev();
                    tempgps.Prn = (short)sv[i];
                    for (int j = 0; j < sig.Count; j++)
                    {
                        // Pseudorange in metres is the whole ms plus DF419/1024 ms plus DF400 in
                        // units of 2^-24 ms (about 1.8 cm), times 299792.458 m per ms. Example:
                        // DF397 = 70, DF419 = 512 and DF400 = 0 give 70.5 ms, which is
                        // 21135368.289 m.
                        double fC = (DF397[i] + DF419[i] / Math.Pow(2.0, 10) + DF400[i, j] / (double)Math.Pow(2, 24)) * 299792458 / 1000;
                        // Phase range in metres uses the same coarse part plus DF398_2 in units of
                        // 2^-29 ms. It is turned into cycles below by dividing by a wavelength.
                        double fP = (DF397[i] + DF419[i] / Math.Pow(2.0, 10) + DF398_2[i, j] / (double)Math.Pow(2, 29)) * 299792458 / 1000; ;
                        double tempCno = DF507[i, j];//载噪比
                        // Rough rate plus fine rate, in m/s, negated so that the Doppler below is
                        // positive for an approaching satellite.
                        double tempD = -(DF405[i, j] * 0.0001 + DF399[i]);//相位距离变化率
                        // Cells absent from the cell mask were stored as 0 in both fine fields, so
                        // this test skips them. A present cell whose two fine values are both
                        // exactly 0 is skipped too.
                        if (DF400[i, j] != 0 || DF398_2[i, j] != 0)
                        {
                            // gpsSigMask entries 0-2 and 12-14 route to L1, entries 3-8 to L2 and
                            // entries 9-11 to L5. A signal ID that matches none of them is
                            // dropped.
                            if (sig[j] == gpsSigMask[0] || sig[j] == gpsSigMask[1] || sig[j] == gpsSigMask[2] || sig[j] == gpsSigMask[12] || sig[j] == gpsSigMask[13] || sig[j] == gpsSigMask[14])
                            {
                                // -16384 is the only 15-bit value with magnitude 16384, and it
                                // zeroes the pseudorange. Likewise -2097152, the most negative
                                // 22-bit value, zeroes the phase.
                                if (Math.Abs((int)DF400[i, j]) == 16384)
                                    fC = 0;
                                if (Math.Abs(DF398_2[i, j]) == 2097152)
                                    fP = 0;
                                GPSData.Channel L1Code = GetGPSCode(sig[j]);
                                // The first L1 signal fills C1, L1, S1 and Ch1; a later one, with
                                // C1 already nonzero, goes to P1, L1A, S1A and Ch1A. A first
                                // signal whose pseudorange was zeroed leaves C1 at 0, so the next
                                // L1 signal takes the primary fields. D1 holds the value from the
                                // last L1 signal routed.
                                if (tempgps.C1 != 0)
                                {
                                    tempgps.P1 = fC;
                                    // 0.19029367279836487 m is the L1 wavelength (299792458 m/s
                                    // over 1575.42 MHz), so dividing by it turns metres into
                                    // cycles and m/s into Hz. A tempD of 500 m/s gives about
                                    // 2627.5 Hz.
                                    tempgps.L1A = fP / 0.19029367279836487;
                                    tempgps.S1A = tempCno;
                                    tempgps.Ch1A = L1Code;
                                    tempgps.D1 = tempD / 0.19029367279836487;
                                }
                                else
                                {
                                    tempgps.C1 = fC;
                                    tempgps.L1 = fP / 0.19029367279836487;
                                    tempgps.S1 = tempCno;
                                    tempgps.Ch1 = L1Code;
                                    tempgps.D1 = tempD / 0.19029367279836487;
                                }
                            }
                            else if (sig[j] == gpsSigMask[3] || sig[j] == gpsSigMask[4] || sig[j] == gpsSigMask[5] || sig[j] == gpsSigMask[6] || sig[j] == gpsSigMask[7] || sig[j] == gpsSigMask[8])
                            {
                                if (Math.Abs((int)DF400[i, j]) == 16384)
                                    fC = 0;
                                if (Math.Abs(DF398_2[i, j]) == 2097152)
                                    fP = 0;
                                GPSData.Channel L2Code = GetGPSCode(sig[j]);
                                // The same primary-or-secondary choice applies for L2, keyed on
                                // P2, and the secondary pseudorange lands in C2A.
                                // 0.24421021342456825 m is the L2 wavelength (c over 1227.6 MHz).
                                if (tempgps.P2 != 0.0)
                                {
                                    tempgps.C2A = fC;
                                    tempgps.L2A = fP / 0.24421021342456825;
                                    tempgps.S2A = tempCno;
                                    tempgps.Ch2A = L2Code;
                                    tempgps.D2 = tempD / 0.24421021342456825;
                                }
                                else
                                {
                                    tempgps.P2 = fC;
                                    tempgps.L2 = fP / 0.24421021342456825;
                                    tempgps.S2 = tempCno;
                                    tempgps.Ch2 = L2Code;
                                    tempgps.D2 = tempD / 0.24421021342456825;
                                }
                            }
                            else if (sig[j] == gpsSigMask[9] || sig[j] == gpsSigMask[10] || sig[j] == gpsSigMask[11])
                            {
                                if (Math.Abs((int)DF400[i, j]) == 16384)
                                    fC = 0;
                                if (Math.Abs(DF398_2[i, j]) == 2097152)
                                    fP = 0;
                                GPSData.Channel L5Code = GetGPSCode(sig[j]);
                                // The same choice applies for L5, keyed on P5. 0.25482804879085386
                                // m is the L5 wavelength (c over 1176.45 MHz).
                                if (tempgps.P5 != 0.0)
                                {
                                    tempgps.P5A = fC;
                                    tempgps.L5A = fP / 0.25482804879085386;
                                    tempgps.S5A = tempCno;
                                    tempgps.Ch5A = L5Code;
                                    tempgps.D5 = tempD / 0.25482804879085386;
                                }
                                else
                                {
                                    tempgps.P5 = fC;
                                    tempgps.L5 = fP / 0.25482804879085386;
                                    tempgps.S5 = tempCno;
                                    tempgps.Ch5 = L5Code;
                                    tempgps.D5 = tempD / 0.25482804879085386;
                                }
                            }
                        }
                    }

                    // Every satellite in sv is added even if none of its signals was routed; in
                    // that case only Prn is set.
                    listobs_MSM5_GPS.Add(tempgps);
                }


                // This is the closing message of the epoch. It builds a new EpochObserv from the
                // four MSM5 system lists as they stand, appends it to GNSSObservs, then empties
                // the lists so the next epoch starts fresh.
                if (isEndEpoch_MSM5)
                {
                    GnssEpoch_MSM5 = null;
                    GnssEpoch_MSM5 = new GPSData.EpochObserv();

                    GnssEpoch_MSM5.EpochTime = curObsTime.Clone();

                    // ToArray copies the list contents, so clearing the lists afterwards leaves
                    // the stored epoch intact.
                    GnssEpoch_MSM5.Cmp.CmpObsevN = listobs_MSM5_CMP.ToArray();

                    GnssEpoch_MSM5.Cmp.obsnum = listobs_MSM5_CMP.Count;

                    GnssEpoch_MSM5.Cmp.Gpstime = curObsTime.Clone();

                    GnssEpoch_MSM5.Gps.GpsObsevN = listobs_MSM5_GPS.ToArray();


                    GnssEpoch_MSM5.Gps.obsnum = listobs_MSM5_GPS.Count;

                    GnssEpoch_MSM5.Gps.Gpstime = curObsTime.Clone();

                    GnssEpoch_MSM5.Glo.GlonassObsevN = listobs_MSM5_GLO.ToArray();

                    GnssEpoch_MSM5.Glo.obsnum = listobs_MSM5_GLO.Count;

                    GnssEpoch_MSM5.Gal.GALObsevN = listobs_MSM5_GAL.ToArray();

                    GnssEpoch_MSM5.Gal.obsnum = listobs_MSM5_GAL.Count;

                    GnssEpoch_MSM5.Gal.Gpstime = curObsTime.Clone();

                    GNSSObservs.Add(GnssEpoch_MSM5);

                    listobs_MSM5_CMP.Clear();
                    listobs_MSM5_GPS.Clear();
                    listobs_MSM5_GLO.Clear();
                    listobs_MSM5_GAL.Clear();
                    // Marks that a full epoch is available in GNSSObservs; this method only ever
                    // sets it to true.
                    _bIs_MSM5Finished = true;
                }

            }
            else
                return -1;

            return 1;

        }

        /// <summary>
        /// Decodes a 1076-type message with the same header, masks and cell-mask walk as
        /// DecodeRTCM32_1075Msg. It uses this message's layout: two per-satellite fields, wider
        /// cell fields, no Doppler, and state kept in the MSM6 fields. Returns 1 on success, or -1
        /// when the mask product is 0 or above 64, by which point isEndEpoch_MSM6 has already been
        /// updated.
        /// </summary>
        public int DecodeRTCM32_1076Msg()
        {
            //Get the bit stream in the RTCM3.0 message.
            string s1076BitStr = GetRawBitString(_data, index + 3, _MsgLength);

            int offset = 0;

            UInt16 DF2_RefStaID = Convert.ToUInt16(s1076BitStr.Substring(offset, 12).PadLeft(16, '0'), 2);//12bit   
            offset += 12;

            UInt16 DF4_EpochTimeTC = Convert.ToUInt16(s1076BitStr.Substring(offset, 12).PadLeft(16, '0'), 2);//12bits  
            offset += 12;

            uint epochTime = Convert.ToUInt32(s1076BitStr.Substring(offset, 30).PadLeft(32, '0'), 2);//30 bits
            offset += 30;

            UInt16 DF393_syncIndator = Convert.ToUInt16(s1076BitStr.Substring(offset, 1).PadLeft(16, '0'), 2);//1 bits
            offset++;
            // A sync bit of 1 keeps the MSM6 epoch open; a 0 makes this message close it.
            if (DF393_syncIndator == 1)
            {
                isEndEpoch_MSM6 = false;//多电文
            }
            else
            {
                isEndEpoch_MSM6 = true;
            }
            UInt16 DF409_IODSIndic = Convert.ToUInt16(s1076BitStr.Substring(offset, 3).PadLeft(16, '0'), 2);//3 bits
            offset += 3;

            UInt16 DF001_SessIndic = Convert.ToUInt16(s1076BitStr.Substring(offset, 7).PadLeft(16, '0'), 2);// 7 bits
            offset += 7;

            UInt16 DF411_ClockSteward = Convert.ToUInt16(s1076BitStr.Substring(offset, 2).PadLeft(16, '0'), 2);    //   2 bit
            offset += 2;

            UInt16 DF412_externClockInd = Convert.ToUInt16(s1076BitStr.Substring(offset, 2).PadLeft(16, '0'), 2);   //   2 bit
            offset += 2;

            UInt16 DF417_smoothIndtor = Convert.ToUInt16(s1076BitStr.Substring(offset, 1).PadLeft(16, '0'), 2);   //   1 bit
            offset += 1;

            UInt16 DF418_smoothInternHour = Convert.ToUInt16(s1076BitStr.Substring(offset, 3).PadLeft(16, '0'), 2);   // 3 bits
            offset += 3;

            ulong DF394_Sig = Convert.ToUInt64(s1076BitStr.Substring(offset, 64).PadLeft(64, '0'), 2);    // 64 bit
            offset += 64;

            uint DF004 = Convert.ToUInt32(s1076BitStr.Substring(offset, 32).PadLeft(32, '0'), 2);   //    32 bit
            offset += 32;
            List<int> sv = new List<int>();
            int sat = 0;
            uint tmask;
            // Satellite numbers 1 to 64 are taken from the mask bits, most significant bit first,
            // so sv comes out ascending.
            for (int i = 0; i < 64; i++)
            {
                sat = i + 1;
                tmask = (uint)((DF394_Sig << i) >> 63);

                tmask = tmask & 0x01;
                if (tmask == 1)
                {
                    sv.Add(sat);
                }
            }

            int ii = 0;
            List<int> sig = new List<int>();
            // Signal IDs 1 to 32 are taken from the 32-bit mask, most significant bit first.
            for (int i = 0; i < 32; i++)
            {
                ii = i + 1;
                tmask = (DF004 << i) & 0x80000000;
                tmask = tmask >> 31;
                tmask = tmask & 0x01;
                if (tmask == 1)
                {
                    sig.Add(ii);
                }
            }
            int cellMask_M = sig.Count * sv.Count;
            // The same 1 to 64 bound on the cell mask width applies here as in the MSM5 decoder.
            if (cellMask_M > 0 && cellMask_M <= 64)
            {
                ulong cellmask = Convert.ToUInt64(s1076BitStr.Substring(offset, cellMask_M).PadLeft(64, '0'), 2);//cellMask_M bits
                offset += cellMask_M;

                ushort[] DF397 = new ushort[sv.Count];
                ushort[] DF398 = new ushort[sv.Count];
                int[,] DF406 = new int[sv.Count, sig.Count];
                int[,] DF407 = new int[sv.Count, sig.Count];
                ushort[,] DF408 = new ushort[sv.Count, sig.Count];
                ushort[,] DF420 = new ushort[sv.Count, sig.Count];
                ushort[,] DF404 = new ushort[sv.Count, sig.Count];


                // Per-satellite data here is the 8-bit whole-millisecond field followed by the
                // 10-bit fraction in 1/1024 ms, with no other per-satellite field between or after
                // them.
                for (int i = 0; i < sv.Count; i++)
                {
                    DF397[i] = Convert.ToUInt16(s1076BitStr.Substring(offset, 8).PadLeft(16, '0'), 2);//单位 Millisecond
                    offset += 8;
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    DF398[i] = Convert.ToUInt16(s1076BitStr.Substring(offset, 10).PadLeft(16, '0'), 2);    //10bit
                    offset += 10;
                }



                ulong tempCellMask;
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        // This is the same row extraction as in the MSM5 decoder: row i is moved
                        // to the low sig.Count bits, then bit j to the top.
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // A 20-bit signed fine pseudorange, sign-extended to 32 characters;
                            // one unit is 2^-29 ms, about 0.56 mm.
                            DF406[i, j] = Convert.ToInt32(s1076BitStr.Substring(offset, 20).PadLeft(32, s1076BitStr[offset]), 2);
                            offset += 20;
                        }
                        else
                            DF406[i, j] = 0;
                    }
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // A 24-bit signed fine phase range, used below in units of 2^-31 ms.
                            DF407[i, j] = Convert.ToInt32(s1076BitStr.Substring(offset, 24).PadLeft(32, s1076BitStr[offset]), 2);
                            offset += 24;
                        }
                        else
                            DF407[i, j] = 0;
                    }
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // The 10-bit DF408 and 1-bit DF420 cell values are read to keep offset
                            // aligned but are not used in the observations.
                            DF408[i, j] = Convert.ToUInt16(s1076BitStr.Substring(offset, 10).PadLeft(16, '0'), 2);
                            offset += 10;
                        }
                        else
                            DF408[i, j] = 0;
                    }
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            DF420[i, j] = Convert.ToUInt16(s1076BitStr.Substring(offset, 1).PadLeft(16, '0'), 2);
                            offset += 1;
                        }
                        else
                            DF420[i, j] = 0;
                    }
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    tempCellMask = cellmask << i * sig.Count;
                    tempCellMask = tempCellMask >> cellMask_M - sig.Count;
                    for (int j = 0; j < sig.Count; j++)
                    {
                        ulong tempcellmask = 0;
                        tempcellmask = tempCellMask << (64 - sig.Count) + j;
                        tempcellmask = tempcellmask >> 63;
                        if (tempcellmask == 1)
                        {
                            // A 10-bit signal strength, scaled by 2^-4 below; for example 720
                            // becomes 45.0.
                            DF404[i, j] = Convert.ToUInt16(s1076BitStr.Substring(offset, 10).PadLeft(16, '0'), 2);
                            offset += 10;
                        }
                        else
                            DF404[i, j] = 0;
                    }
                }





                // The week comes from the live or stored UTC clock plus leapSeconds and the second
                // of week from the message, as in the MSM5 decoder.
                GPSData.GPStime curObsTime = new GPSData.GPStime();
                GPSData.GPStime curUTC = new GPSData.GPStime();
                if (isReal)
                    curUTC = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
                else
                    curUTC = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
                curObsTime.Week = curUTC.Week;
                curObsTime.Second = epochTime / 1000.0;
                // A gap of more than half a week puts the epoch in the neighbouring week on that
                // side, in real-time mode only.
                if (isReal && curObsTime.Second - curUTC.Second > 604800 / 2)
                    curObsTime.Week = curObsTime.Week - 1;
                else if (isReal && curUTC.Second - curObsTime.Second > 604800 / 2)
                    curObsTime.Week = curObsTime.Week + 1;

                // A new time of week drops any unflushed MSM6 GPS records and records the new
                // time; only Second is compared.
                if (Math.Abs(lastMsgTime_MSM6.Second - curObsTime.Second) >= 0.000001)
                {
                    listobs_MSM6_GPS.Clear();
                    lastMsgTime_MSM6 = curObsTime.Clone();
                }
                for (int i = 0; i < sv.Count; i++)
                {
                    GPSData.GpsObsev tempgps = new GPSData.GpsObsev();
                    tempgps.Prn = (short)sv[i];
                    for (int j = 0; j < sig.Count; j++)
                    {
                        // Pseudorange is the whole ms plus DF398/1024 ms plus DF406 in units of
                        // 2^-29 ms, times 299792.458 m per ms. For example, 70 + 256/1024 ms with
                        // DF406 = 0 gives 70.25 ms, about 21060420.17 m.
                        double fC = (DF397[i] + DF398[i] / Math.Pow(2.0, 10) + DF406[i, j] / (double)Math.Pow(2, 29)) * 299792458 / 1000;
                        double fP = (DF397[i] + DF398[i] / Math.Pow(2.0, 10) + DF407[i, j] / (double)Math.Pow(2, 31)) * 299792458 / 1000; ;
                        double cno = DF404[i, j] / Math.Pow(2, 4);
                        // Unmasked cells hold 0 in both fine fields and are skipped. This message
                        // type writes no Doppler fields.
                        if (DF406[i, j] != 0 || DF407[i, j] != 0)
                        {
                            if (sig[j] == gpsSigMask[0] || sig[j] == gpsSigMask[1] || sig[j] == gpsSigMask[2] || sig[j] == gpsSigMask[12] || sig[j] == gpsSigMask[13] || sig[j] == gpsSigMask[14])
                            {
                                // -524288 and -8388608 are the most negative 20-bit and 24-bit
                                // values, the only ones with these magnitudes. They zero the
                                // pseudorange and the phase respectively.
                                if (Math.Abs(DF406[i, j]) == 524288)
                                    fC = 0;
                                if (Math.Abs(DF407[i, j]) == 8388608)
                                    fP = 0;
                                GPSData.Channel L1Code = GetGPSCode(sig[j]);
                                // The primary L1 fields are filled first; once C1 is nonzero, the
                                // next L1 signal goes to P1, L1A, S1A and Ch1A, as in the MSM5
                                // decoder.
                                if (tempgps.C1 != 0.0)
                                {
                                    tempgps.P1 = fC;
                                    tempgps.L1A = fP / 0.19029367279836487;
                                    tempgps.S1A = cno;
                                    tempgps.Ch1A = L1Code;
                                }
                                else
                                {
                                    tempgps.C1 = fC;
                                    tempgps.L1 = fP / 0.19029367279836487;
                                    tempgps.S1 = cno;
                                    tempgps.Ch1 = L1Code;
                                }
                            }
                            else if (sig[j] == gpsSigMask[3] || sig[j] == gpsSigMask[4] || sig[j] == gpsSigMask[5] || sig[j] == gpsSigMask[6] || sig[j] == gpsSigMask[7] || sig[j] == gpsSigMask[8])
                            {
                                if (Math.Abs(DF406[i, j]) == 524288)
                                    fC = 0;
                                if (Math.Abs(DF407[i, j]) == 8388608)
                                    fP = 0;
                                GPSData.Channel L2Code = GetGPSCode(sig[j]);
                                // The second L2 signal goes to the A fields once P2 is nonzero.
                                if (tempgps.P2 != 0.0)
                                {
                                    tempgps.C2A = fC;
                                    tempgps.L2A = fP / 0.24421021342456825;
                                    tempgps.S2A = cno;
                                    tempgps.Ch2A = L2Code;
                                }
                                else
                                {
                                    tempgps.P2 = fC;
                                    tempgps.L2 = fP / 0.24421021342456825;
                                    tempgps.S2 = cno;
                                    tempgps.Ch2 = L2Code;
                                }
                            }
                            else if (sig[j] == gpsSigMask[9] || sig[j] == gpsSigMask[10] || sig[j] == gpsSigMask[11])
                            {
                                if (Math.Abs(DF406[i, j]) == 524288)
                                    fC = 0;
                                if (Math.Abs(DF407[i, j]) == 8388608)
                                    fP = 0;
                                GPSData.Channel L5Code = GetGPSCode(sig[j]);
                                // The second L5 signal goes to the A fields once P5 is nonzero.
                                if (tempgps.P5 != 0.0)
                                {
                                    tempgps.P5A = fC;
                                    tempgps.L5A = fP / 0.25482804879085386;
                                    tempgps.S5A = cno;
                                    tempgps.Ch5A = L5Code;
                                }
                                else
                                {
                                    tempgps.P5 = fC;
                                    tempgps.L5 = fP / 0.25482804879085386;
                                    tempgps.S5 = cno;
                                    tempgps.Ch5 = L5Code;
                                }
                            }
                        }
                    }

                    // Satellites with no routed signal are still added, carrying only Prn.
                    listobs_MSM6_GPS.Add(tempgps);
                }


                // Flushes the four MSM6 lists into a new epoch in GNSSObservs and clears them, as
                // the MSM5 decoder does with its own lists.
                if (isEndEpoch_MSM6)
                {
                    GnssEpoch_MSM6 = null;
                    GnssEpoch_MSM6 = new GPSData.EpochObserv();

                    GnssEpoch_MSM6.EpochTime = curObsTime.Clone();

                    GnssEpoch_MSM6.Cmp.CmpObsevN = listobs_MSM6_CMP.ToArray();

                    GnssEpoch_MSM6.Cmp.obsnum = listobs_MSM6_CMP.Count;

                    GnssEpoch_MSM6.Cmp.Gpstime = curObsTime.Clone();

                    GnssEpoch_MSM6.Gps.GpsObsevN = listobs_MSM6_GPS.ToArray();

                    GnssEpoch_MSM6.Gps.obsnum = listobs_MSM6_GPS.Count;

                    GnssEpoch_MSM6.Gps.Gpstime = curObsTime.Clone();

                    GnssEpoch_MSM6.Glo.GlonassObsevN = listobs_MSM6_GLO.ToArray();

                    GnssEpoch_MSM6.Glo.obsnum = listobs_MSM6_GLO.Count;

                    GnssEpoch_MSM6.Gal.GALObsevN = listobs_MSM6_GAL.ToArray();

                    GnssEpoch_MSM6.Gal.obsnum = listobs_MSM6_GAL.Count;

                    GnssEpoch_MSM6.Gal.Gpstime = curObsTime.Clone();

                    GNSSObservs.Add(GnssEpoch_MSM6);

                    listobs_MSM6_CMP.Clear();
                    listobs_MSM6_GPS.Clear();
                    listobs_MSM6_GLO.Clear();
                    listobs_MSM6_GAL.Clear();
                    // This method only ever sets this flag to true.
                    _bIs_MSM6Finished = true;
                }

            }
            else
                return -1;

            return 1;
        }
    }
}
