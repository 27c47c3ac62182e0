/*
 * Decodes two BeiDou multiple-signal observation messages from the current frame and turns them
 * into per-satellite CmpObsev records. Each method reads the payload as a string of '0'/'1'
 * characters: first a fixed 169-bit header ending in the satellite and signal masks, then a cell
 * mask and per-satellite and per-cell fields, which are read one field type at a time. Fine values
 * are scaled to metres, sorted into three signal groups by bdSigMask, and appended to the method's
 * own per-epoch lists. lastMsgTime_MSM3 and lastMsgTime_MSM4 decide when those lists restart. When
 * the multiple-message bit is 0, the GPS, GLONASS, Galileo and BeiDou lists for that method are
 * packed into an EpochObserv, added to GNSSObservs, cleared, and the matching finished flag is
 * set. Both methods return -1 when the bit string is too short or the masks are inconsistent, and
 * 1 otherwise.
 */
#region

using Code;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Code
{
    /// <summary>
    /// 解码RTCM32协议
    /// </summary>
    public partial class RTCM32Decoder
    {
        /// <summary>
        /// 10.2.1.5 MSM3观测数据帧
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1123Msg()
        {
            // The payload starts three bytes after index and is expanded into one character per
            // bit, so every field below is a Substring of this string at the running bit offset
            // startindex.
            var rawbitstring = GetRawBitString(_data, index + 3, _MsgLength);
            var startindex = 0;
            // 169 bits is exactly the fixed part read next: 73 bits of header fields plus the
            // 64-bit satellite mask and the 32-bit signal mask, so those reads cannot run past the
            // end.
            if (rawbitstring.Length < 169)
            {
                return -1;
            }
            // Each header field is cut out, left-padded with '0' and parsed in base 2, so it is
            // always read as a non-negative value; startindex grows by the field width after every
            // read so that it points at the next unread bit.
            short MILLISECONDS = Convert.ToInt16(rawbitstring.Substring(startindex, 12).PadLeft(16, '0'), 2);
            startindex += 12;
            short REFERENCE_STATION_ID = Convert.ToInt16(rawbitstring.Substring(startindex, 12).PadLeft(16, '0'), 2);
            startindex += 12;
            // The 30-bit epoch value is later divided by 1000 to give seconds of the week.
            int EpochTime = Convert.ToInt32(rawbitstring.Substring(startindex, 30).PadLeft(32, '0'), 2);
            startindex += 30;
            short nMultMessageBit = Convert.ToInt16(rawbitstring.Substring(startindex, 1).PadLeft(16, '0'), 2);
            startindex += 1;
            // isEndEpoch_MSM3 decides at the end of the method whether the collected epoch is
            // published; a 1 keeps collecting across further messages with the same time.
            if (nMultMessageBit == 1) //1 表示后面还有  0表示后面没有了
            {
                isEndEpoch_MSM3 = false;
            }
            else
            {
                isEndEpoch_MSM3 = true;
            }

            short nISS_ID = Convert.ToInt16(rawbitstring.Substring(startindex, 3).PadLeft(16, '0'), 2);
            startindex += 3;
            short nHealthFlag = Convert.ToInt16(rawbitstring.Substring(startindex, 7).PadLeft(16, '0'), 2);
            startindex += 7;
            short nSmoothInterval = Convert.ToInt16(rawbitstring.Substring(startindex, 2).PadLeft(16, '0'), 2);
            startindex += 2;
            short nClockSteerInd = Convert.ToInt16(rawbitstring.Substring(startindex, 2).PadLeft(16, '0'), 2);
            startindex += 2;
            short nExternClockInd = Convert.ToInt16(rawbitstring.Substring(startindex, 1).PadLeft(16, '0'), 2);
            startindex += 1;
            short nDivergenct_free = Convert.ToInt16(rawbitstring.Substring(startindex, 3).PadLeft(16, '0'), 2);
            startindex += 3;
            // Bit 0 of the string (the most significant bit of satMask) stands for satellite 1 and
            // the last bit for satellite 64.
            var satMask = Convert.ToUInt64(rawbitstring.Substring(startindex, 64).PadLeft(64, '0'), 2);
            startindex += 64;
            var sigMask = Convert.ToUInt32(rawbitstring.Substring(startindex, 32).PadLeft(32, '0'), 2);
            startindex += 32;
            var SatNums = new List<int>();
            int index0 = 0;


            // Walks the mask from its top bit, so SatNums comes out in ascending satellite order;
            // for example, a mask whose first two bits are "01" adds 2 and not 1.
            for (var i = 0; i < 64; i++)
            {
                index0 = i + 1;
                // Shifting left by i and then right by 63 leaves only the i-th bit counted from
                // the top, so tempu is 0 or 1.
                var tempu = (int) ((satMask << i) >> 63) & 0x01;
                if (tempu == 1)
                {
                    SatNums.Add(index0);
                }
            }

            var freqIndex = 0;
            var frequencyNo = new List<int>();


            // Same scan for the 32 signal bits; frequencyNo holds the 1-based positions of the set
            // bits, in ascending order.
            for (var j = 0; j < 32; j++)
            {
                freqIndex = j + 1;
                // The cast applies to the shifted value, the arithmetic right shift by 31 brings
                // the wanted bit down, and the mask with 0x01 discards the copied sign bits.
                var tempu = (int) (sigMask << j) >> 31 & 0x01;
                if (tempu == 1)
                {
                    frequencyNo.Add(freqIndex);
                }
            }

            var Nsig = frequencyNo.Count *
                       SatNums.Count; //number of bits of the GNSS Signal Mask (DF395). They are corresponding to the total number of cells in the Cell Mask;

            // The cell mask has one bit per satellite/signal pair, so it must hold between 1 and
            // 64 bits (an empty mask gives 0) and must fit in the remaining string; otherwise
            // decoding stops with -1.
            if (Nsig <= 0 || Nsig > 64 || startindex + Nsig > rawbitstring.Length)
            {
                return -1;
            }

            // Padding to 64 characters puts the Nsig cell bits in the low bits of cellMask, with
            // satellite rows in SatNums order and the first signal of each row in the highest bit.
            var cellMask = Convert.ToUInt64(rawbitstring.Substring(startindex, Nsig).PadLeft(64, '0'), 2);

            startindex += Nsig;

            // ncell, the number of cells actually present, sets how many per-cell values follow.
            var ncell = CountCellBits(cellMask);
            // Each satellite carries 10 bits and each present cell 42 bits (15+22+4+1); checking
            // the total here means none of the Substring calls below can run off the end.
            if (startindex + SatNums.Count * 10 + ncell * (15 + 22 + 4 + 1) > rawbitstring.Length)
            {
                return -1;
            }

            /* **************************store datas********************************** */

            var ranges_ms = new ushort[SatNums.Count];
            var cpc_pc = new short[SatNums.Count,
                                   frequencyNo.Count]; //GNSS Fine Pseudorange Observation 15 Scale factor: 2-24 ms, Type: INTEGER13
            var cpc_ph = new int[SatNums.Count,
                                 frequencyNo.Count]; //GNSS Fine PhaseRange Observation 22 Scale factor: 2-29 ms, Type: made using DF397
            var lli = new ushort[SatNums.Count,
                                 frequencyNo.Count]; //GNSS PhaseRange Lock Time Indicator  4 See Table 3.5-76, Type: made using DF398
            var halfcycle = new ushort[SatNums.Count,
                                       frequencyNo.Count]; //GNSS Half-Cycle Ambiguity Indicator 1  Type: made using DF420



            /* ***************************************************************** */
            for (var i = 0; i < SatNums.Count; i++)
            {
                // All satellites' 10-bit values come first, in SatNums order, before any per-cell
                // data; this is why each field type is read in its own pass.
                ranges_ms[i] =
                    Convert.ToUInt16(rawbitstring.Substring(startindex, 10).PadLeft(16, '0'), 2); //Rough Range Modulo 1 ms DF397
                startindex += 10;
            }

            // Per-cell data is grouped by field type: all fine pseudoranges for every present
            // cell, then all phase ranges, then lock, then half-cycle. Absent cells are set to 0
            // and consume no bits.
            for (var i = 0; i < SatNums.Count; i++)
            {
                // Brings satellite i's row of frequencyNo.Count bits down to the lowest bits;
                // earlier rows may remain above it but are removed by the next shift. Example with
                // 2 satellites, 2 signals and cell bits "1011": row 0 gives 0b10 and row 1 gives
                // 0b1011, whose low bits are "11".
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;
                    // Addition binds tighter than shift, so this shifts left by (64 - count + j)
                    // and then right by 63, leaving bit j of the row (j = 0 is the row's highest
                    // bit) as 0 or 1.
                    type = (ulong)temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        // Padding with the field's own first character sign-extends the 15-bit
                        // value to 16 bits, so the base-2 parse gives two's complement; for
                        // example, "1" followed by fourteen "0"s becomes -16384.
                        cpc_pc[i, j] =
                            Convert.ToInt16(rawbitstring.Substring(startindex, 15).PadLeft(16, rawbitstring[startindex]),
                                            2);
                        startindex += 15;
                    }
                    else
                    {
                        cpc_pc[i, j] = 0;
                    }
                }
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;
                    type = (ulong)temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        // Same sign extension for the 22-bit phase value padded to 32 bits; a
                        // leading 1 followed by zeros reads as -2097152.
                        cpc_ph[i, j] =
                            Convert.ToInt32(rawbitstring.Substring(startindex, 22).PadLeft(32, rawbitstring[startindex]),
                                            2);
                        startindex += 22;
                    }
                    else
                    {
                        cpc_ph[i, j] = 0;
                    }
                }
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;

                    type = (ulong)temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        // Lock values are 4-bit unsigned numbers, zero-padded.
                        lli[i, j] =
                            Convert.ToUInt16(rawbitstring.Substring(startindex, 4).PadLeft(16, '0'),
                                             2);
                        startindex += 4;
                    }
                    else
                    {
                        lli[i, j] = 0;
                    }
                }
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;
                    type = (ulong)temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        // A single bit per present cell; padding to width 1 leaves the character
                        // unchanged.
                        halfcycle[i, j] =
                            Convert.ToUInt16(rawbitstring.Substring(startindex, 1).PadLeft(1, '0'),
                                             2);
                        startindex += 1;
                    }
                    else
                    {
                        halfcycle[i, j] = 0;
                    }
                }
            }

            GPSData.GPStime gpstime = new GPSData.GPStime();
            GPSData.GPStime starttime = new GPSData.GPStime();
            // The reference time that supplies the week is the current UTC clock in real-time mode
            // and utcDataTime otherwise, each shifted by leapSeconds.
            if (isReal)
            {
                starttime = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            }
            else
            {
                starttime = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
            }

            // The message carries only time within the week, so the week number is taken from the
            // reference.
            gpstime.Week = starttime.Week;

            // Milliseconds become seconds; for example, 345600000 gives 345600.0 s.
            gpstime.Second = EpochTime / 1000.0;
            // The decoded time is moved forward by 14 s before the week check below, so that check
            // compares the shifted time with the reference.
            gpstime += 14;

            // If the decoded time lies more than half a week (302400 s) from the reference, the
            // message is taken to belong to the neighbouring week on that side. This is done only
            // in real-time mode.
            if (isReal && gpstime - starttime > 604800 / 2)
            {
                gpstime.Week--;
            }
            else if (isReal && starttime - gpstime > 604800 / 2)
            {
                gpstime.Week++;
            }

            // Only Second is compared, so a new time (differing by 1e-6 s or more) clears the
            // BeiDou list and starts a new epoch, while further messages with the same time keep
            // adding to it.
            if (Math.Abs(lastMsgTime_MSM3.Second - gpstime.Second) >= 1e-6)//新的历元开始
            {
                listobs_MSM3_CMP.Clear();
                lastMsgTime_MSM3 = gpstime.Clone(); //新的有效的一行
            }


            // Each satellite in the mask yields one CmpObsev, which is added to the list even if
            // none of its signals filled a field.
            for (var i = 0; i < SatNums.Count; i++)
            {
                var cmpObsev = new GPSData.CmpObsev();
                cmpObsev.Prn = (short) SatNums[i];
                for (int j = 0; j < frequencyNo.Count; j++)
                {
                    // Sums milliseconds: the Nms_CMP entry for the satellite, the 10-bit value in
                    // units of 2^-10 ms and the fine value in units of 2^-24 ms, then multiplies
                    // by metres per millisecond. Example: Nms 70, rough 256, fine 0 gives 70.25
                    // ms, which is about 21060420.17 m.
                    var ranges = (Nms_CMP[cmpObsev.Prn] + ranges_ms[i] / Math.Pow(2, 10) + cpc_pc[i, j] / Math.Pow(2, 24)) * 299792458.0 / 1000.0;
                    // Same sum with the 22-bit fine phase in units of 2^-29 ms.
                    var phaseranges = (Nms_CMP[cmpObsev.Prn] + ranges_ms[i] / Math.Pow(2, 10) + cpc_ph[i, j] / Math.Pow(2, 29)) * 299792458.0 / 1000.0;

                    // A cell whose fine pseudorange and fine phase are both 0 is skipped, which
                    // covers absent cells as well as present cells that decode to zero.
                    if (cpc_pc[i, j] != 0 || cpc_ph[i, j] != 0)
                    {

                        // bdSigMask entries 0-2, 3-5 and 6-8 define three signal groups; a signal
                        // id that matches none of them is dropped.
                        if (frequencyNo[j] == bdSigMask[0] || frequencyNo[j] == bdSigMask[1] || frequencyNo[j] == bdSigMask[2])
                        {
                            // -16384 is the most negative 15-bit value and -2097152 the most
                            // negative 22-bit value; these markers turn the range or phase into 0
                            // and not into a near-full-millisecond number.
                            if (Math.Abs((int)cpc_pc[i, j]) == 16384)
                            {
                                ranges = 0;
                            }

                            if (Math.Abs(cpc_ph[i, j]) == 2097152)
                            {
                                phaseranges = 0;
                            }
                            var ch = GetBDSCode(frequencyNo[j]);
                            // The first signal in the group fills C1, L1 and Ch1; a later one goes
                            // to P1, L1A and Ch1A. If the first range was zeroed, C1 is still 0,
                            // so the next signal takes the primary slot.
                            if (cmpObsev.C1 != 0)
                            {
                                cmpObsev.P1 = ranges;
                                cmpObsev.L1A = phaseranges / BaseData.cl1;
                                cmpObsev.Ch1A = ch;
                            }
                            else
                            {
                                cmpObsev.C1 = ranges;
                                cmpObsev.L1 = phaseranges / BaseData.cl1;
                                cmpObsev.Ch1 = ch;
                            }
                        }
                        else if (frequencyNo[j] == bdSigMask[3] || frequencyNo[j] == bdSigMask[4] || frequencyNo[j] == bdSigMask[5])
                        {
                            if (Math.Abs((int)cpc_pc[i, j]) == 16384)
                            {
                                ranges = 0;
                            }

                            if (Math.Abs(cpc_ph[i, j]) == 2097152)
                            {
                                phaseranges = 0;
                            }
                            var ch = GetBDSCode(frequencyNo[j]);
                            // The second group tests P5 to choose between the primary and the "A"
                            // fields, and divides phase by BaseData.cl5.
                            if (cmpObsev.P5 != 0)
                            {
                                cmpObsev.P5A = ranges;
                                cmpObsev.L5A = phaseranges / BaseData.cl5;
                                cmpObsev.Ch5A = ch;
                            }
                            else
                            {
                                cmpObsev.P5 = ranges;
                                cmpObsev.L5 = phaseranges / BaseData.cl5;
                                cmpObsev.Ch5 = ch;
                            }
                        }
                        else if (frequencyNo[j] == bdSigMask[6] || frequencyNo[j] == bdSigMask[7] || frequencyNo[j] == bdSigMask[8])
                        {
                            if (Math.Abs((int)cpc_pc[i, j]) == 16384)
                            {
                                ranges = 0;
                            }

                            if (Math.Abs(cpc_ph[i, j]) == 2097152)
                            {
                                phaseranges = 0;
                            }
                            var ch = GetBDSCode(frequencyNo[j]);
                            // The third group tests P2; its secondary range goes to C2A and its
                            // phase is divided by BaseData.cl2.
                            if (cmpObsev.P2 != 0)
                            {
                                cmpObsev.C2A = ranges;
                                cmpObsev.L2A = phaseranges / BaseData.cl2;
                                cmpObsev.Ch2A = ch;
                            }
                            else
                            {
                                cmpObsev.P2 = ranges;
                                cmpObsev.L2 = phaseranges / BaseData.cl2;
                                cmpObsev.Ch2 = ch;
                            }
                        }
                    }
                }

                listobs_MSM3_CMP.Add(cmpObsev);
            }

            // Publishing happens only on the last message of an epoch; earlier messages only add
            // to listobs_MSM3_CMP.
            if (isEndEpoch_MSM3)
            {
                GnssEpoch_MSM3 = null;
                GnssEpoch_MSM3 = new GPSData.EpochObserv();
                GnssEpoch_MSM3.EpochTime = gpstime.Clone();
                // ToArray gives the epoch its own arrays, so clearing the lists below does not
                // empty the published epoch.
                GnssEpoch_MSM3.Cmp.CmpObsevN = listobs_MSM3_CMP.ToArray();
                GnssEpoch_MSM3.Cmp.obsnum = listobs_MSM3_CMP.Count;
                GnssEpoch_MSM3.Cmp.Gpstime = gpstime.Clone();

                // The GPS, GLONASS and Galileo MSM3 lists are filled elsewhere in the class and
                // are published together with the BeiDou satellites under one epoch time.
                GnssEpoch_MSM3.Gps.GpsObsevN = listobs_MSM3_GPS.ToArray();
                GnssEpoch_MSM3.Gps.obsnum = listobs_MSM3_GPS.Count;
                GnssEpoch_MSM3.Gps.Gpstime = gpstime.Clone();

                GnssEpoch_MSM3.Glo.GlonassObsevN = listobs_MSM3_GLO.ToArray();
                GnssEpoch_MSM3.Glo.obsnum = listobs_MSM3_GLO.Count;

                GnssEpoch_MSM3.Gal.GALObsevN = listobs_MSM3_GAL.ToArray();
                GnssEpoch_MSM3.Gal.obsnum = listobs_MSM3_GAL.Count;
                GnssEpoch_MSM3.Gal.Gpstime = gpstime.Clone();
                GNSSObservs.Add(GnssEpoch_MSM3);
                #region 再一个新的历元开始

                // All four lists are cleared so that the next message starts a fresh epoch.
                listobs_MSM3_CMP.Clear();
                listobs_MSM3_GPS.Clear();
                listobs_MSM3_GLO.Clear();
                listobs_MSM3_GAL.Clear();

                #endregion
                // Signals to the rest of the class that a complete MSM3 epoch is in GNSSObservs.
                _bIs_MSM3Finished = true;

            }

            // 1 is returned for every message that passes the length checks, whether or not it
            // closed an epoch.
            return 1;
        }

        /// <summary>
        /// 10.2.1.6 MSM4观测数据帧
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1124Msg()
        {
            // Follows the same steps as the 1123 decoder; the differences are the per-satellite
            // fields, an extra 6-bit per-cell field, and the range formula.
            var rawbitstring = GetRawBitString(_data, index + 3, _MsgLength);
            var startindex = 0;
            if (rawbitstring.Length < 169)
            {
                return -1;
            }
            // Padding to the field's own width adds nothing; the base-2 parse still gives a
            // non-negative value, as in the other method.
            var MILLISECONDS = Convert.ToInt16(rawbitstring.Substring(startindex, 12).PadLeft(12, '0'), 2);
            startindex += 12;
            var REFERENCE_STATION_ID = Convert.ToInt16(rawbitstring.Substring(startindex, 12).PadLeft(12, '0'), 2);
            startindex += 12;
            var EpochTime = Convert.ToInt32(rawbitstring.Substring(startindex, 30).PadLeft(30, '0'), 2);
            startindex += 30;
   
            // Sets isEndEpoch_MSM4, which controls publishing at the end of this method
            // independently of the MSM3 flag.
            var nMultMessageBit = Convert.ToUInt16(rawbitstring.Substring(startindex, 1).PadLeft(16, '0'), 2);
            startindex += 1;
            if (nMultMessageBit == 1) //1 表示后面还有  0表示后面没有了
            {
                isEndEpoch_MSM4 = false;
            }
            else
            {
                isEndEpoch_MSM4 = true;
            }

            var nISS_ID = Convert.ToUInt16(rawbitstring.Substring(startindex, 3).PadLeft(16, '0'), 2);
            startindex += 3;
            var nHealthFlag = Convert.ToUInt16(rawbitstring.Substring(startindex, 7).PadLeft(16, '0'), 2);
            startindex += 7;
            var nSmoothInterval = Convert.ToUInt16(rawbitstring.Substring(startindex, 2).PadLeft(16, '0'), 2);
            startindex += 2;
            var nClockSteerInd = Convert.ToUInt16(rawbitstring.Substring(startindex, 2).PadLeft(16, '0'), 2);
            startindex += 2;
            var nExternClockInd = Convert.ToUInt16(rawbitstring.Substring(startindex, 1).PadLeft(16, '0'), 2);
            startindex += 1;
            var nDivergenct_free = Convert.ToUInt16(rawbitstring.Substring(startindex, 3).PadLeft(16, '0'), 2);
            startindex += 3;
            var satMask = Convert.ToUInt64(rawbitstring.Substring(startindex, 64).PadLeft(64, '0'), 2);
            startindex += 64;
            var sigMask = Convert.ToUInt32(rawbitstring.Substring(startindex, 32).PadLeft(32, '0'), 2);
            startindex += 32;
            var SatNums = new List<int>();
            var index0 = 0;

            uint tempu;

            for (var i = 0; i < 64; i++)
            {
                index0 = i + 1;
                tempu = (uint)(satMask << i >> 63) & 0x01;
                if (tempu == 1)
                {
                    SatNums.Add(index0);
                }
            }

            var freqIndex = 0;
            var frequencyNo = new List<int>();

            for (var j = 0; j < 32; j++)
            {
                freqIndex = j + 1;
                // On uint the right shift by 31 is logical, so the & 0x01 only confirms a single
                // bit.
                tempu = sigMask << j >> 31 & 0x01;
                if (tempu == 1)
                {
                    frequencyNo.Add(freqIndex);
                }
            }

            var Nsig = frequencyNo.Count *
                       SatNums.Count; //number of bits of the GNSS Signal Mask (DF395). They are corresponding to the total number of cells in the Cell Mask;

            // Same limit as in the 1123 decoder: between 1 and 64 cell bits, all within the
            // string.
            if (Nsig <= 0 || Nsig > 64 || startindex + Nsig > rawbitstring.Length)
            {
                return -1;
            }

            var cellMask = Convert.ToUInt64(rawbitstring.Substring(startindex, Nsig).PadLeft(64, '0'), 2);
            startindex += Nsig;

            var ncell = CountCellBits(cellMask);
            // Here each satellite carries 18 bits (8 + 10) and each present cell 48 bits
            // (15+22+4+1+6).
            if (startindex + SatNums.Count * (8 + 10) + ncell * (15 + 22 + 4 + 1 + 6) > rawbitstring.Length)
            {
                return -1;
            }

            /* **************************store datas********************************** */

            var ranges_ms = new ushort[SatNums.Count]; //不足1ms
            var PhaseRangeRates = new ushort[SatNums.Count]; //不足1ms

            var cpc_pc = new short[SatNums.Count,
                                   frequencyNo.Count]; //GNSS Fine Pseudorange Observation 15 Scale factor: 2-24 ms, Type: INTEGER13
            var cpc_ph = new int[SatNums.Count,
                                 frequencyNo.Count]; //GNSS Fine PhaseRange Observation 22 Scale factor: 2-29 ms, Type: made using DF397
            var lli = new ushort[SatNums.Count,
                                 frequencyNo.Count]; //GNSS PhaseRange Lock Time Indicator  4 See Table 3.5-76, Type: made using DF398
            var halfcycle = new ushort[SatNums.Count, frequencyNo.Count]; //GNSS Half-Cycle Ambiguity Indicator 1  Type: made using DF420
            var PhaseRangeRate = new ushort[SatNums.Count,
                                            frequencyNo.Count];

            /* ***************************************************************** */
            for (var i = 0; i < SatNums.Count; i++)
            {
                // The 8-bit per-satellite value is used as whole milliseconds in the range formula
                // below.
                ranges_ms[i] =
                    Convert.ToUInt16(rawbitstring.Substring(startindex, 8).PadLeft(16, '0'), 2); //Rough Range Modulo 1 ms DF397
                startindex += 8;
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                // The 10-bit per-satellite values follow all the 8-bit ones and are used in units
                // of 2^-10 ms.
                PhaseRangeRates[i] =
                    Convert.ToUInt16(rawbitstring.Substring(startindex, 10).PadLeft(16, '0'), 2); //Rough Range Modulo 1 ms DF397
                startindex += 10;
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;

                    // Same row and bit selection as in the 1123 decoder; temp_u is already ulong
                    // here.
                    type = temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        // Sign extension works as in the 1123 decoder: the first bit of the field
                        // is copied into the padding.
                        cpc_pc[i, j] =
                            Convert.ToInt16(rawbitstring.Substring(startindex, 15).PadLeft(16, rawbitstring[startindex]),
                                            2);
                        startindex += 15;
                    }
                    else
                    {
                        cpc_pc[i, j] = 0;
                    }
                }
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;
                    type = temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        cpc_ph[i, j] =
                            Convert.ToInt32(rawbitstring.Substring(startindex, 22).PadLeft(32, rawbitstring[startindex]),
                                            2);
                        startindex += 22;
                    }
                    else
                    {
                        cpc_ph[i, j] = 0;
                    }
                }
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;

                    type = temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        lli[i, j] =
                            Convert.ToUInt16(rawbitstring.Substring(startindex, 4).PadLeft(16, '0'),
                                             2);
                        startindex += 4;
                    }
                    else
                    {
                        lli[i, j] = 0;
                    }
                }
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;
                    type = temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        halfcycle[i, j] =
                            Convert.ToUInt16(rawbitstring.Substring(startindex, 1).PadLeft(16, '0'),
                                             2);
                        startindex += 1;
                    }
                    else
                    {
                        halfcycle[i, j] = 0;
                    }
                }
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var temp_u = cellMask << (i * frequencyNo.Count) >> (Nsig - frequencyNo.Count);
                for (var j = 0; j < frequencyNo.Count; j++)
                {
                    var type = 0ul;
                    type = temp_u << (64 - frequencyNo.Count) + j >> 63;
                    if (type == 1)
                    {
                        // The sixth per-cell field is 6 bits, zero-padded and unsigned, read after
                        // all half-cycle bits.
                        PhaseRangeRate[i, j] =
                            Convert.ToUInt16(rawbitstring.Substring(startindex, 6).PadLeft(16, '0'),
                                             2);
                        startindex += 6;
                    }
                    else
                    {
                        PhaseRangeRate[i, j] = 0;
                    }
                }
            }


            GPSData.GPStime gpstime = new GPSData.GPStime();
            GPSData.GPStime starttime = new GPSData.GPStime();
            if (isReal)
            {
                starttime = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            }
            else
            {
                starttime = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
            }

            gpstime.Week = starttime.Week;

            // The epoch time is converted and shifted by 14 s in the same way as in the 1123
            // decoder.
            gpstime.Second = EpochTime / 1000.0;
            gpstime += 14;

            // Example: the reference is at 100 s of week W and the decoded time is 604700 s; the
            // difference of 604600 s is more than 302400, so the week becomes W-1.
            if (isReal && gpstime - starttime > 604800 / 2)
            {
                gpstime.Week--;
            }
            else if (isReal && starttime - gpstime > 604800 / 2)
            {
                gpstime.Week++;
            }

            // Uses its own last time and list, so MSM3 and MSM4 epochs are grouped separately.
            if (Math.Abs(lastMsgTime_MSM4.Second - gpstime.Second) >= 1e-6)//新的历元开始
            {
                listobs_MSM4_CMP.Clear();
                lastMsgTime_MSM4 = gpstime.Clone(); //新的有效的一行
            }

            for (var i = 0; i < SatNums.Count; i++)
            {
                var cmpObsev = new GPSData.CmpObsev();
                cmpObsev.Prn = (short) SatNums[i];
                for (int j = 0; j < frequencyNo.Count; j++)
                {
                    // The range comes from the message alone: 8-bit whole ms plus 10-bit in 2^-10
                    // ms plus the fine value in 2^-24 ms. Example: 8 and 512 with fine 0 give 8.5
                    // ms, which is about 2548235.89 m.
                    double ranges = (ranges_ms[i] + PhaseRangeRates[i] / Math.Pow(2, 10) + cpc_pc[i, j] / Math.Pow(2, 24)) * 299792458.0 / 1000.0;
                    double phaseranges = (ranges_ms[i] + PhaseRangeRates[i] / Math.Pow(2, 10) + cpc_ph[i, j] / Math.Pow(2, 29)) * 299792458.0 / 1000.0;
                    // The 6-bit per-cell value is stored as is, with no scaling, in the S fields
                    // of whichever slot the signal fills.
                    double rangerRate = PhaseRangeRate[i, j];

                    if (cpc_pc[i, j] != 0 || cpc_ph[i, j] != 0)
                    {

                        // Group matching, invalid markers and primary/"A" slot selection work as
                        // in the 1123 decoder, with S1/S1A, S5/S5A and S2/S2A added.
                        if (frequencyNo[j] == bdSigMask[0] || frequencyNo[j] == bdSigMask[1] || frequencyNo[j] == bdSigMask[2])
                        {
                            if (Math.Abs((int)cpc_pc[i, j]) == 16384)
                            {
                                ranges = 0;
                            }

                            if (Math.Abs(cpc_ph[i, j]) == 2097152)
                            {
                                phaseranges = 0;
                            }
                            var ch = GetBDSCode(frequencyNo[j]);

                            if (cmpObsev.C1 != 0)
                            {
                                cmpObsev.P1 = ranges;
                                cmpObsev.L1A = phaseranges / BaseData.cl1;
                                cmpObsev.S1A = rangerRate;
                                cmpObsev.Ch1A = ch;
                            }
                            else
                            {
                                cmpObsev.C1 = ranges;
                                cmpObsev.L1 = phaseranges / BaseData.cl1;
                                cmpObsev.S1 = rangerRate;
                                cmpObsev.Ch1 = ch;
                            }
                        }
                        else if (frequencyNo[j] == bdSigMask[3] || frequencyNo[j] == bdSigMask[4] || frequencyNo[j] == bdSigMask[5])
                        {
                            if (Math.Abs((int)cpc_pc[i, j]) == 16384)
                            {
                                ranges = 0;
                            }

                            if (Math.Abs(cpc_ph[i, j]) == 2097152)
                            {
                                phaseranges = 0;
                            }
                            var ch = GetBDSCode(frequencyNo[j]);

                            if (cmpObsev.P5 != 0)
                            {
                                cmpObsev.P5A = ranges;
                                cmpObsev.L5A = phaseranges / BaseData.cl5;
                                cmpObsev.S5A = rangerRate;
                                cmpObsev.Ch5A = ch;
                            }
                            else
                            {
                                cmpObsev.P5 = ranges;
                                cmpObsev.L5 = phaseranges / BaseData.cl5;
                                cmpObsev.S5 = rangerRate;
                                cmpObsev.Ch5 = ch;
                            }
                        }
                        else if (frequencyNo[j] == bdSigMask[6] || frequencyNo[j] == bdSigMask[7] || frequencyNo[j] == bdSigMask[8])
                        {
                            if (Math.Abs((int)cpc_pc[i, j]) == 16384)
                            {
                                ranges = 0;
                            }

                            if (Math.Abs(cpc_ph[i, j]) == 2097152)
                            {
                                phaseranges = 0;
                            }
                            var ch = GetBDSCode(frequencyNo[j]);

                            if (cmpObsev.P2 != 0)
                            {
                                cmpObsev.C2A = ranges;
                                cmpObsev.L2A = phaseranges / BaseData.cl2;
                                cmpObsev.S2A = rangerRate;
                                cmpObsev.Ch2A = ch;
                            }
                            else
                            {
                                cmpObsev.P2 = ranges;
                                cmpObsev.L2 = phaseranges / BaseData.cl2;
                                cmpObsev.S2 = rangerRate;
                                cmpObsev.Ch2 = ch;
                            }
                        }
                    }
                }


                listobs_MSM4_CMP.Add(cmpObsev);
            }

            // Publishing, clearing of the four MSM4 lists and _bIs_MSM4Finished follow the same
            // rules as the 1123 branch, using the MSM4 state.
            if (isEndEpoch_MSM4)
            {
                GnssEpoch_MSM4 = null;
                GnssEpoch_MSM4 = new GPSData.EpochObserv();
                GnssEpoch_MSM4.EpochTime = gpstime.Clone();
                GnssEpoch_MSM4.Cmp.CmpObsevN = listobs_MSM4_CMP.ToArray();
                GnssEpoch_MSM4.Cmp.obsnum = listobs_MSM4_CMP.Count;
                GnssEpoch_MSM4.Cmp.Gpstime = gpstime.Clone();


                GnssEpoch_MSM4.Gps.GpsObsevN = listobs_MSM4_GPS.ToArray();
                GnssEpoch_MSM4.Gps.obsnum = listobs_MSM4_GPS.Count;
                GnssEpoch_MSM4.Gps.Gpstime = gpstime.Clone();

                GnssEpoch_MSM4.Glo.GlonassObsevN = listobs_MSM4_GLO.ToArray();
                GnssEpoch_MSM4.Glo.obsnum = listobs_MSM4_GLO.Count;

                GnssEpoch_MSM4.Gal.GALObsevN = listobs_MSM4_GAL.ToArray();
                GnssEpoch_MSM4.Gal.obsnum = listobs_MSM4_GAL.Count;
                GnssEpoch_MSM4.Gal.Gpstime = gpstime.Clone();
                GNSSObservs.Add(GnssEpoch_MSM4);
                #region 再一个新的历元开始

                listobs_MSM4_CMP.Clear();
                listobs_MSM4_GPS.Clear();
                listobs_MSM4_GLO.Clear();
                listobs_MSM4_GAL.Clear();

                #endregion
                _bIs_MSM4Finished = true;

            }

            // As in the 1123 decoder, 1 means the message was decoded, not that an epoch was
            // published.
            return 1;
        }

        /// <summary>
        /// Counts set bits, which gives the number of present cells in a cell mask; 0 gives 0.
        /// </summary>
        private static int CountCellBits(ulong mask)
        {
            var count = 0;
            // Shifts right until no set bit remains, so the loop runs as many times as the
            // position of the highest set bit; for example, 0b1011 takes four passes and returns
            // 3.
            while (mask != 0)
            {
                count += (int)(mask & 1ul);
                mask >>= 1;
            }
            return count;
        }
    }
}
