/*
 * Decodes GLONASS MSM5 (1085) and MSM6 (1086) RTCM 3 observation messages from the current raw
 * message into per-satellite GlonassObsev records. Each method reads the header and the satellite
 * and signal masks from a bit string. It then reads each data field in turn for every satellite or
 * every present cell, converts the rough and fine ranges into metres and cycles, and dates them
 * against a reference time. Records collect in a per-type list until a message whose
 * multiple-message bit is 0 closes the epoch. The method then packs that list, together with the
 * CMP, GPS and GAL lists of the same message type, into an EpochObserv appended to GNSSObservs and
 * empties all four lists. The two methods share the class's reference time, leap seconds,
 * gloSigMask and GloFreqChannelMap but keep separate lists, timestamps and flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GPSData;

namespace Code
{
    public partial class RTCM32Decoder
    {
        #region decoding

        /// <summary>
        /// Reads one 1085 message in a fixed order: header, masks, per-satellite fields, then
        /// per-cell fields in field-major order, so each loop must finish over all satellites and
        /// cells before the next field starts. Returns -1 when the cell count is 0 or above 64.
        /// Otherwise it returns 1 after adding this message's satellites to listobs_MSM5_GLO and,
        /// on the last message of an epoch, emitting the epoch.
        /// </summary>
        public int DecodeRTCM32_1085Msg()
        {
            // The message is handled as a string of '0'/'1' characters, and pos is the bit offset
            // into it. Each read moves pos by exactly the field width, so one wrong width shifts
            // every later field.
            string dataBuffer = GetRawBitString(_data, index + 3, _MsgLength);
            int pos = 0;
            ushort MsgNo = Convert.ToUInt16(dataBuffer.Substring(pos, 12).PadLeft(16, '0'), 2); pos += 12;//1085
            ushort BaseStaNo = Convert.ToUInt16(dataBuffer.Substring(pos, 12).PadLeft(16, '0'), 2); pos += 12;
            // UTCday (3 bits, 0..7) and UTCms (27 bits) together give the time of week used below
            // to build the epoch second.
            uint UTCday = Convert.ToUInt32(dataBuffer.Substring(pos, 3).PadLeft(32, '0'), 2); ; pos += 3;
            uint UTCms = Convert.ToUInt32(dataBuffer.Substring(pos, 27).PadLeft(32, '0'), 2); pos += 27;
            // A 1 here means more messages for the same epoch follow, so the epoch is only
            // assembled when a message arrives with this bit at 0.
            ushort IODS = Convert.ToUInt16(dataBuffer.Substring(pos, 1).PadLeft(16, '0'), 2); pos += 1;
            if (IODS == 1)
            {
                isEndEpoch_MSM5 = false;
            }
            else
            {
                isEndEpoch_MSM5 = true;
            }
            // These fields are read in order only so that the satellite mask starts at the right
            // bit.
            ushort IODS_Reserved = Convert.ToUInt16(dataBuffer.Substring(pos, 3).PadLeft(16, '0'), 2); pos += 3;
            ushort GLOcsCount = Convert.ToUInt16(dataBuffer.Substring(pos, 7).PadLeft(16, '0'), 2); pos += 7;
            ushort GLOceCount = Convert.ToUInt16(dataBuffer.Substring(pos, 2).PadLeft(16, '0'), 2); pos += 2;
            ushort Step1Indicator = Convert.ToUInt16(dataBuffer.Substring(pos, 2).PadLeft(16, '0'), 2); pos += 2;
            ushort DivergenceFreeSmoothingIndicator = Convert.ToUInt16(dataBuffer.Substring(pos, 1).PadLeft(16, '0'), 2); pos += 1;
            ushort SmoothingInterval = Convert.ToUInt16(dataBuffer.Substring(pos, 3).PadLeft(16, '0'), 2); pos += 3;
            // Mask bits are numbered from the most significant end: bit 63 of SatelliteMask is
            // satellite 1 and bit 31 of CellMask is signal 1.
            ulong SatelliteMask = Convert.ToUInt64(dataBuffer.Substring(pos, 64).PadLeft(64, '0'), 2); pos += 64;
            uint CellMask = Convert.ToUInt32(dataBuffer.Substring(pos, 32).PadLeft(32, '0'), 2); pos += 32;
            List<int> list_sat = new List<int>();
            int temp1 = 0;
            for (int i = 0; i < 64; i++)
            {
                temp1 = i + 1;
                // Shifting left by i drops the higher bits and shifting right by 63 leaves bit (63
                // - i) alone, so list_sat gets the 1-based IDs of set bits in ascending order; for
                // example, a mask starting 0110 gives 2 and 3.
                uint ttt = ((uint)(SatelliteMask << i >> 63) & 0x1);
                if (ttt == 1)
                {
                    list_sat.Add(temp1);
                }
            }
            int temp1_sig = 0;
            List<int> list_cell = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                temp1_sig = i + 1;
                // Same scan over the 32-bit signal mask; the order of list_cell defines the column
                // index j of every per-cell array below.
                uint ttt = ((uint)(CellMask << i >> 31) & 0x1);
                if (ttt == 1)
                {
                    list_cell.Add(temp1_sig);
                }
            }
            // Every satellite-signal pair owns one bit in the cell mask that follows. For example,
            // 3 satellites and 2 signals give 6 bits.
            int NCell = list_cell.Count * list_sat.Count;
            // The cell mask is read into one 64-bit ulong, so more than 64 pairs cannot be held.
            // An empty satellite or signal mask also stops decoding here.
            if (NCell <= 0 || NCell > 64)
            {
                return -1;
            }
            // PadLeft puts the NCell bits at the low end of the ulong, with satellite 0's row in
            // the highest of them and each row ordered as list_cell.
            ulong NCellFlag = Convert.ToUInt64(dataBuffer.Substring(pos, NCell).PadLeft(64, '0'), 2); pos += NCell;
            //观测值数据
            ushort[] GLOSatInformation_GLOsatellitesatelliteRangeModulo = new ushort[list_sat.Count];
            ushort[] GLOExtendedSatelliteInformation_GLOextendedsatellitesinformation = new ushort[list_sat.Count];
            short[] GLOsatellitesrelatedConstraintsGLOfrequencyID = new short[list_sat.Count];
            ushort[] GLOsatellitesderivedConstraintsGLORSRangemodulo = new ushort[list_sat.Count];

            // Per-cell arrays are indexed [satellite position, signal position]. Cells whose mask
            // bit is 0 keep 0, which the conversion loop later treats as absent.
            short[,] GLOCellPseudorangeData = new short[list_sat.Count, list_cell.Count];
            int[,] GLOCellphaserangeData = new int[list_sat.Count, list_cell.Count];
            ushort[,] GLOCellLockTime = new ushort[list_sat.Count, list_cell.Count];
            ushort[,] GLOCellHalfCycelAmbiguity = new ushort[list_sat.Count, list_cell.Count];
            ushort[,] GLOCellCNR = new ushort[list_sat.Count, list_cell.Count];
            short[,] GLOCellPhaserangerateData = new short[list_sat.Count, list_cell.Count];
            // Satellite data comes one field for all satellites, then the next field: 8-bit whole
            // milliseconds, 4-bit extended info, 10-bit fraction in units of 2^-10 ms, then a
            // 14-bit signed value.
            for (int i = 0; i < list_sat.Count; i++)
            {
                GLOSatInformation_GLOsatellitesatelliteRangeModulo[i] = Convert.ToUInt16(dataBuffer.Substring(pos, 8).PadLeft(16, '0'), 2); pos += 8;
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                GLOExtendedSatelliteInformation_GLOextendedsatellitesinformation[i] = Convert.ToUInt16(dataBuffer.Substring(pos, 4).PadLeft(16, '0'), 2); pos += 4;
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                GLOsatellitesderivedConstraintsGLORSRangemodulo[i] = Convert.ToUInt16(dataBuffer.Substring(pos, 10).PadLeft(16, '0'), 2); pos += 10;
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                // PadLeft with the field's own first bit sign-extends the 14-bit two's-complement
                // value to 16 bits; for example, 11111111111110 becomes 1111111111111110, which is
                // -2.
                GLOsatellitesrelatedConstraintsGLOfrequencyID[i] = Convert.ToInt16(dataBuffer.Substring(pos, 14).PadLeft(16, dataBuffer[pos]), 2); pos += 14;
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                // Isolates satellite i's row of cell bits. The left shift by i * nsig moves the
                // row to the top of the NCell-bit area, and the right shift by NCell - nsig brings
                // it down to the lowest nsig bits. Example with 2 satellites, 3 signals and flags
                // 110011 (51): row 0 is 110, and row 1 is 51 << 3 >> 3 = 110011, whose low bits
                // are 011.
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    // Additive operators bind tighter than shifts, so this is (tempNCell << (64 -
                    // nsig + j)) >> 63. Bits from earlier rows fall off the top and bit (nsig - 1
                    // - j) of the row is left, so j = 0 reads the row's highest bit. With row 011
                    // and nsig 3, j = 0 gives 0 and j = 1 and 2 give 1.
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // Only present cells consume bits. This is the 15-bit signed fine
                        // pseudorange, sign-extended the same way as the satellite value.
                        GLOCellPseudorangeData[i, j] = Convert.ToInt16(dataBuffer.Substring(pos, 15).PadLeft(16, dataBuffer[pos]), 2); pos += 15;
                    }
                    else
                    {
                        GLOCellPseudorangeData[i, j] = 0;
                    }
                }
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // 22-bit signed fine phase range, sign-extended to 32 bits from its first
                        // bit.
                        GLOCellphaserangeData[i, j] = Convert.ToInt32(dataBuffer.Substring(pos, 22).PadLeft(32, dataBuffer[pos]), 2); pos += 22;
                    }
                    else
                    {
                        GLOCellphaserangeData[i, j] = 0;
                    }
                }
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // 4-bit lock time indicator per present cell; its bits must be consumed
                        // for the following fields to line up.
                        GLOCellLockTime[i, j] = Convert.ToUInt16(dataBuffer.Substring(pos, 4).PadLeft(16, '0'), 2); pos += 4;
                    }
                    else
                    {
                        GLOCellLockTime[i, j] = 0;
                    }
                }
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // One half-cycle bit per present cell, consumed for the same alignment
                        // reason.
                        GLOCellHalfCycelAmbiguity[i, j] = Convert.ToUInt16(dataBuffer.Substring(pos, 1).PadLeft(16, '0'), 2); pos += 1;
                    }
                    else
                    {
                        GLOCellHalfCycelAmbiguity[i, j] = 0;
                    }
                }
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // 6-bit CNR, used below as the signal strength without scaling.
                        GLOCellCNR[i, j] = Convert.ToUInt16(dataBuffer.Substring(pos, 6).PadLeft(16, '0'), 2); pos += 6;
                    }
                    else
                    {
                        GLOCellCNR[i, j] = 0;
                    }
                }
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // 15-bit signed fine phase range rate, later scaled by 0.0001 in the
                        // Doppler.
                        GLOCellPhaserangerateData[i, j] = Convert.ToInt16(dataBuffer.Substring(pos, 15).PadLeft(16, dataBuffer[pos]), 2); pos += 15;
                    }
                    else
                    {
                        GLOCellPhaserangerateData[i, j] = 0;
                    }
                }
            }
            // The message only carries day and milliseconds, so the week comes from a reference
            // time: the current UTC when decoding live, otherwise utcDataTime. The reference is
            // moved 3 hours ahead to match the 3-hour offset the day and millisecond fields carry,
            // and the same 10800 s is taken off both times afterwards.
            GPStime gnsstime = new GPStime(), tempgpstime = new GPStime();
            if (isReal)
            {
                // DateTime.UtcNow is read on each call, so live decoding takes its week from the
                // machine clock.
                tempgpstime = new GPStime(DateTime.UtcNow.AddHours(3));
            }
            else
            {
                tempgpstime = new GPStime(utcDataTime.AddHours(3));
            }
            gnsstime.Week = tempgpstime.Week;
            // Example: UTCday 2 and UTCms 3600000 give 2 * 86400 + 3600 = 176400 s before the
            // offsets below.
            gnsstime.Second = UTCday * 86400 + UTCms / 1000.0;
            // Both times get the same -10800 s and +leapSeconds, so the half-week comparison that
            // follows is between like values.
            gnsstime -= 10800;
            tempgpstime -= 10800;
            gnsstime += leapSeconds;
            tempgpstime += leapSeconds;
            // A gap of more than half a week (302400 s) means the message time belongs to the
            // neighbouring week on that side of the reference. This correction is applied only
            // when decoding live.
            if (isReal && gnsstime - tempgpstime > 302400)
            {
                gnsstime.Week--;
            }
            else if (isReal && tempgpstime - gnsstime > 302400)
            {
                gnsstime.Week++;
            }
            // A new epoch time, compared on Second only with 1 µs tolerance, discards GLONASS
            // records gathered for an earlier time that never saw an end-of-epoch message. The
            // CMP, GPS and GAL lists are left as they are.
            if (Math.Abs(lastMsgTime_MSM5.Second - gnsstime.Second) >= 1.0e-6)
            {
                listobs_MSM5_GLO.Clear();
                lastMsgTime_MSM5 = gnsstime.Clone();
            }
            // One record per satellite in mask order, holding at most two L1-band and two L2-band
            // signals.
            for (int i = 0; i < list_sat.Count; i++)
            {
                GlonassObsev temp_GlOobs = new GlonassObsev();
                temp_GlOobs.Prn = (short)list_sat[i];
                for (int j = 0; j < list_cell.Count; j++)
                {
                    // Rough range (whole ms plus the 10-bit fraction) plus the fine value times
                    // 2^-24 ms, converted from light-milliseconds to metres. Example: 70 ms and
                    // 512/1024 with fine 0 give 70.5 * 299792.458 = 21135368.3 m.
                    double P = (GLOSatInformation_GLOsatellitesatelliteRangeModulo[i] + GLOsatellitesderivedConstraintsGLORSRangemodulo[i] / (double)Math.Pow(2, 10) + GLOCellPseudorangeData[i, j] / (double)Math.Pow(2, 24)) * 299792458.0 / 1000.0;
                    // Phase range uses the same rough range with the 22-bit fine phase at 2^-29
                    // ms. Dividing by the wavelength below turns these metres into cycles.
                    double L = (GLOSatInformation_GLOsatellitesatelliteRangeModulo[i] + GLOsatellitesderivedConstraintsGLORSRangemodulo[i] / (double)Math.Pow(2, 10) + GLOCellphaserangeData[i, j] / (double)Math.Pow(2, 29)) * 299792458.0 / 1000.0;
                    double L_SNR = GLOCellCNR[i, j];
                    // Doppler in units of the 14-bit satellite value plus the fine rate at 0.0001
                    // per unit, negated. It is divided by the wavelength below.
                    double D = -(GLOsatellitesrelatedConstraintsGLOfrequencyID[i] + GLOCellPhaserangerateData[i, j] * 0.0001);
                    // Absent cells were left at 0 in both arrays, so this test is what skips them.
                    if (GLOCellPseudorangeData[i, j] != 0 || GLOCellphaserangeData[i, j] != 0)
                    {
                        // The signal ID is compared with gloSigMask: entries 0 and 1 fill the L1
                        // fields, entries 2 and 3 fill the L2 fields, and any other signal is
                        // dropped.
                        if (list_cell[j] == gloSigMask[0] || list_cell[j] == gloSigMask[1])//L1
                        {
                            // 16384 is the magnitude of the most negative 15-bit value, the only
                            // one that reaches it after sign extension; such a pseudorange is
                            // stored as 0. The phase check uses 2^21 for the 22-bit field.
                            if (Math.Abs((int)GLOCellPseudorangeData[i, j]) == 16384)
                            {
                                P = 0;
                            }
                            if (Math.Abs(GLOCellphaserangeData[i, j]) == 2097152)
                            {
                                L = 0;
                            }
                            Channel chG1 = GetGLOCode(list_cell[j]);
                            // The wavelength depends on the satellite's frequency channel, looked
                            // up by PRN in GloFreqChannelMap.
                            double wavelength1 = GLO_WAVELENGTH_L1(GloFreqChannelMap[(int)temp_GlOobs.Prn]);
                            // The first L1 signal of a satellite fills C1/L1/S1/Ch1, and a later
                            // one, seen once C1 is nonzero, fills P1/L1A/S1A/Ch1A. Because the
                            // test is on the stored value, a first signal whose pseudorange was
                            // set to 0 leaves the primary slot open for the next. D1 is written by
                            // every L1 signal, so the last one wins.
                            if (temp_GlOobs.C1 != 0)
                            {
                                temp_GlOobs.P1 = P;
                                temp_GlOobs.L1A = L / wavelength1;
                                temp_GlOobs.S1A = L_SNR;
                                temp_GlOobs.Ch1A = chG1;
                                temp_GlOobs.D1 = D / wavelength1;
                            }
                            else
                            {
                                temp_GlOobs.C1 = P;
                                temp_GlOobs.L1 = L / wavelength1;
                                temp_GlOobs.S1 = L_SNR;
                                temp_GlOobs.Ch1 = chG1;
                                temp_GlOobs.D1 = D / wavelength1;
                            }
                        }
                        else if (list_cell[j] == gloSigMask[2] || list_cell[j] == gloSigMask[3])//L2
                        {
                            if (Math.Abs((int)GLOCellPseudorangeData[i, j]) == 16384)
                            {
                                P = 0;
                            }
                            if (Math.Abs(GLOCellphaserangeData[i, j]) == 2097152)
                            {
                                L = 0;
                            }
                            Channel chG2 = GetGLOCode(list_cell[j]);
                            double wavelength1 = GLO_WAVELENGTH_L2(GloFreqChannelMap[(int)temp_GlOobs.Prn]);
                            // For L2 the slot test is on P2: the first L2 signal fills
                            // P2/L2/S2/Ch2 and a later one fills C2A/L2A/S2A/Ch2A. D2 is taken
                            // from the last signal.
                            if (temp_GlOobs.P2 != 0)
                            {
                                temp_GlOobs.C2A = P;
                                temp_GlOobs.L2A = L / wavelength1;
                                temp_GlOobs.S2A = L_SNR;
                                temp_GlOobs.Ch2A = chG2;
                                temp_GlOobs.D2 = D / wavelength1;
                            }
                            else
                            {
                                temp_GlOobs.P2 = P;
                                temp_GlOobs.L2 = L / wavelength1;
                                temp_GlOobs.S2 = L_SNR;
                                temp_GlOobs.Ch2 = chG2;
                                temp_GlOobs.D2 = D / wavelength1;
                            }
                        }
                    }
                }
                // The record is added even when none of its signals matched gloSigMask.
                listobs_MSM5_GLO.Add(temp_GlOobs);
            }
            // End of epoch: snapshots all four MSM5 lists into a fresh EpochObserv, adds it to
            // GNSSObservs, then clears the lists so the next epoch starts empty. The GLONASS part
            // gets tk, the message's millisecond field in seconds, instead of a Gpstime.
            if (isEndEpoch_MSM5)
            {
                GnssEpoch_MSM5 = null;
                GnssEpoch_MSM5 = new EpochObserv();
                GnssEpoch_MSM5.EpochTime = gnsstime.Clone();
                // ToArray copies the current list contents, so clearing the lists afterwards does
                // not empty the stored epoch.
                GnssEpoch_MSM5.Cmp.CmpObsevN = listobs_MSM5_CMP.ToArray();
                GnssEpoch_MSM5.Cmp.obsnum = listobs_MSM5_CMP.Count;
                GnssEpoch_MSM5.Cmp.Gpstime = gnsstime.Clone();
                GnssEpoch_MSM5.Gps.GpsObsevN = listobs_MSM5_GPS.ToArray();
                GnssEpoch_MSM5.Gps.obsnum = listobs_MSM5_GPS.Count;
                GnssEpoch_MSM5.Gps.Gpstime = gnsstime.Clone();
                GnssEpoch_MSM5.Glo.GlonassObsevN = listobs_MSM5_GLO.ToArray();
                GnssEpoch_MSM5.Glo.obsnum = listobs_MSM5_GLO.Count;
                GnssEpoch_MSM5.Glo.tk = UTCms / 1000.0;
                GnssEpoch_MSM5.Gal.GALObsevN = listobs_MSM5_GAL.ToArray();
                GnssEpoch_MSM5.Gal.obsnum = listobs_MSM5_GAL.Count;
                GnssEpoch_MSM5.Gal.Gpstime = gnsstime.Clone();
                GNSSObservs.Add(GnssEpoch_MSM5);
                listobs_MSM5_CMP.Clear();
                listobs_MSM5_GPS.Clear();
                listobs_MSM5_GLO.Clear();
                listobs_MSM5_GAL.Clear();
                // Marks that a complete MSM5 epoch has been added to GNSSObservs; this method only
                // sets the flag.
                _bIs_MSM5Finished = true;
            }
            return 1;
        }

        /// <summary>
        /// Same flow as the 1085 decoder for 1086 messages, with these differences: no
        /// extended-info or satellite rate fields, wider cell fields, CNR scaled by 2^-4 and no
        /// Doppler. It uses its own MSM6 lists, timestamp and end-of-epoch flag, and returns -1 or
        /// 1 on the same conditions.
        /// </summary>
        public int DecodeRTCM32_1086Msg()
        {
            string dataBuffer = GetRawBitString(_data, index + 3, _MsgLength);
            int pos = 0;
            ushort MsgNo = Convert.ToUInt16(dataBuffer.Substring(pos, 12).PadLeft(16, '0'), 2); pos += 12;//1086
            ushort BaseStaNo = Convert.ToUInt16(dataBuffer.Substring(pos, 12).PadLeft(16, '0'), 2); pos += 12;
            uint UTCday = Convert.ToUInt32(dataBuffer.Substring(pos, 3).PadLeft(32, '0'), 2); ; pos += 3;
            uint UTCms = Convert.ToUInt32(dataBuffer.Substring(pos, 27).PadLeft(32, '0'), 2); pos += 27;
            // Same multiple-message rule, here driving isEndEpoch_MSM6.
            ushort IODS = Convert.ToUInt16(dataBuffer.Substring(pos, 1).PadLeft(16, '0'), 2); pos += 1;
            if (IODS == 1)
            {
                isEndEpoch_MSM6 = false;
            }
            else
            {
                isEndEpoch_MSM6 = true;
            }
            ushort IODS_Reserved = Convert.ToUInt16(dataBuffer.Substring(pos, 3).PadLeft(16, '0'), 2); pos += 3;
            ushort GLOcsCount = Convert.ToUInt16(dataBuffer.Substring(pos, 7).PadLeft(16, '0'), 2); pos += 7;
            ushort GLOceCount = Convert.ToUInt16(dataBuffer.Substring(pos, 2).PadLeft(16, '0'), 2); pos += 2;
            ushort Step1Indicator = Convert.ToUInt16(dataBuffer.Substring(pos, 2).PadLeft(16, '0'), 2); pos += 2;
            ushort DivergenceFreeSmoothingIndicator = Convert.ToUInt16(dataBuffer.Substring(pos, 1).PadLeft(16, '0'), 2); pos += 1;
            ushort SmoothingInterval = Convert.ToUInt16(dataBuffer.Substring(pos, 3).PadLeft(16, '0'), 2); pos += 3;
            ulong SatelliteMask = Convert.ToUInt64(dataBuffer.Substring(pos, 64).PadLeft(64, '0'), 2); pos += 64;
            uint CellMask = Convert.ToUInt32(dataBuffer.Substring(pos, 32).PadLeft(32, '0'), 2); pos += 32;
            List<int> list_sat = new List<int>();
            int temp1 = 0;
            int ttt;
            for (int i = 0; i < 64; i++)
            {
                temp1 = i + 1;
                // Same MSB-first scan as in the 1085 decoder, with ttt reused as an int for both
                // masks.
                ttt = ((int)(SatelliteMask << i >> 63) & 0x1);
                if (ttt == 1)
                {
                    list_sat.Add(temp1);
                }
            }
            int temp1_sig = 0;
            List<int> list_cell = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                temp1_sig = i + 1;
                ttt = ((int)(CellMask << i >> 31) & 0x1);
                if (ttt == 1)
                {
                    list_cell.Add(temp1_sig);
                }
            }
            int NCell = list_cell.Count * list_sat.Count;
            if (NCell <= 0 || NCell > 64)
            {
                return -1;
            }
            // Same right-aligned cell-mask layout; the row extraction below uses the same shifts.
            ulong NCellFlag = Convert.ToUInt64(dataBuffer.Substring(pos, NCell).PadLeft(64, '0'), 2); pos += NCell;
            //观测值数据
            ushort[] GLOSatInformation_GLOsatellitesatelliteRangeModulo = new ushort[list_sat.Count];
            ushort[] GLOsatellitesderivedConstraintsGLORSRangemodulo = new ushort[list_sat.Count];

            int[,] GLOCellPseudorangeData = new int[list_sat.Count, list_cell.Count];
            int[,] GLOCellphaserangeData = new int[list_sat.Count, list_cell.Count];
            ushort[,] GLOCellLockTime = new ushort[list_sat.Count, list_cell.Count];
            ushort[,] GLOCellHalfCycelAmbiguity = new ushort[list_sat.Count, list_cell.Count];
            ushort[,] GLOCellCNR = new ushort[list_sat.Count, list_cell.Count];
            // Only two satellite fields here, both unsigned: the 8-bit whole milliseconds, then
            // the 10-bit fraction, with no 4-bit or 14-bit fields between them.
            for (int i = 0; i < list_sat.Count; i++)
            {
                GLOSatInformation_GLOsatellitesatelliteRangeModulo[i] = Convert.ToUInt16(dataBuffer.Substring(pos, 8).PadLeft(16, '0'), 2); pos += 8;
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                GLOsatellitesderivedConstraintsGLORSRangemodulo[i] = Convert.ToUInt16(dataBuffer.Substring(pos, 10).PadLeft(16, '0'), 2); pos += 10;
            }

            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // 20-bit signed fine pseudorange, sign-extended to 32 bits from its first
                        // bit.
                        GLOCellPseudorangeData[i, j] = Convert.ToInt32(dataBuffer.Substring(pos, 20).PadLeft(32, dataBuffer[pos]), 2); pos += 20;
                    }
                    else
                    {
                        GLOCellPseudorangeData[i, j] = 0;
                    }
                }
            }

            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // 24-bit signed fine phase range, sign-extended the same way.
                        GLOCellphaserangeData[i, j] = Convert.ToInt32(dataBuffer.Substring(pos, 24).PadLeft(32, dataBuffer[pos]), 2); pos += 24;
                    }
                    else
                    {
                        GLOCellphaserangeData[i, j] = 0;
                    }
                }
            }

            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // 10-bit lock time indicator per present cell, consumed so the later
                        // fields line up.
                        GLOCellLockTime[i, j] = Convert.ToUInt16(dataBuffer.Substring(pos, 10).PadLeft(16, '0'), 2); pos += 10;
                    }
                    else
                    {
                        GLOCellLockTime[i, j] = 0;
                    }
                }
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        GLOCellHalfCycelAmbiguity[i, j] = Convert.ToUInt16(dataBuffer.Substring(pos, 1).PadLeft(16, '0'), 2); pos += 1;
                    }
                    else
                    {
                        GLOCellHalfCycelAmbiguity[i, j] = 0;
                    }
                }
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                ulong tempNCell = NCellFlag << i * list_cell.Count >> (NCell - list_cell.Count);
                for (int j = 0; j < list_cell.Count; j++)
                {
                    ulong tempBool = 0;
                    tempBool = tempNCell << 64 - list_cell.Count + j >> 63;
                    if (tempBool == 1)
                    {
                        // 10-bit CNR, divided by 16 below.
                        GLOCellCNR[i, j] = Convert.ToUInt16(dataBuffer.Substring(pos, 10).PadLeft(16, '0'), 2); pos += 10;
                    }
                    else
                    {
                        GLOCellCNR[i, j] = 0;
                    }
                }
            }
            // Same reference-time construction, offsets and half-week week adjustment as the 1085
            // decoder.
            GPStime gnsstime = new GPStime(), tempgpstime = new GPStime();
            if (isReal)
            {
                tempgpstime = new GPStime(DateTime.UtcNow.AddHours(3));
            }
            else
            {
                tempgpstime = new GPStime(utcDataTime.AddHours(3));
            }
            gnsstime.Week = tempgpstime.Week;
            gnsstime.Second = UTCday * 86400 + UTCms / 1000.0;
            gnsstime -= 10800;
            tempgpstime -= 10800;
            gnsstime += leapSeconds;
            tempgpstime += leapSeconds;
            if (isReal && gnsstime - tempgpstime > 302400)
            {
                gnsstime.Week--;
            }
            else if (isReal && tempgpstime - gnsstime > 302400)
            {
                gnsstime.Week++;
            }
            // A new epoch second clears only listobs_MSM6_GLO.
            if (Math.Abs(lastMsgTime_MSM6.Second - gnsstime.Second) >= 1.0e-6)
            {
                listobs_MSM6_GLO.Clear();
                lastMsgTime_MSM6 = gnsstime.Clone();
            }
            for (int i = 0; i < list_sat.Count; i++)
            {
                GlonassObsev temp_GlOobs = new GlonassObsev();
                temp_GlOobs.Prn = (short)list_sat[i];
                for (int j = 0; j < list_cell.Count; j++)
                {
                    // Fine pseudorange is scaled by 2^-29 ms and fine phase by 2^-31 ms, matching
                    // the wider fields. Example: a fine pseudorange of 524287 adds about 0.000977
                    // ms, about 292.8 m.
                    double P = (GLOSatInformation_GLOsatellitesatelliteRangeModulo[i] + GLOsatellitesderivedConstraintsGLORSRangemodulo[i] / Math.Pow(2, 10) + GLOCellPseudorangeData[i, j] / Math.Pow(2, 29)) * 299792458.0 / 1000.0;
                    double L = (GLOSatInformation_GLOsatellitesatelliteRangeModulo[i] + GLOsatellitesderivedConstraintsGLORSRangemodulo[i] / Math.Pow(2, 10) + GLOCellphaserangeData[i, j] / Math.Pow(2, 31)) * 299792458.0 / 1000.0;
                    // Example: a raw CNR of 720 gives 45.0.
                    double L_SNR = GLOCellCNR[i, j] / Math.Pow(2, 4);
                    if (GLOCellPseudorangeData[i, j] != 0 || GLOCellphaserangeData[i, j] != 0)
                    {
                        if (list_cell[j] == gloSigMask[0] || list_cell[j] == gloSigMask[1])//L1
                        {
                            // 524288 (2^19) is the magnitude of the most negative 20-bit value,
                            // and 8388608 (2^23) that of the most negative 24-bit value. Either
                            // one makes the value be stored as 0.
                            if (Math.Abs(GLOCellPseudorangeData[i, j]) == 524288)
                            {
                                P = 0;
                            }
                            if (Math.Abs(GLOCellphaserangeData[i, j]) == 8388608)
                            {
                                L = 0;
                            }
                            Channel chG1 = GetGLOCode(list_cell[j]);
                            double wavelength1 = GLO_WAVELENGTH_L1(GloFreqChannelMap[(int)temp_GlOobs.Prn]);
                            // Same primary/secondary slot rule as the 1085 decoder, without
                            // Doppler.
                            if (temp_GlOobs.C1 != 0)
                            {
                                temp_GlOobs.P1 = P;
                                temp_GlOobs.L1A = L / wavelength1;
                                temp_GlOobs.S1A = L_SNR;
                                temp_GlOobs.Ch1A = chG1;
                            }
                            else
                            {
                                temp_GlOobs.C1 = P;
                                temp_GlOobs.L1 = L / wavelength1;
                                temp_GlOobs.S1 = L_SNR;
                                temp_GlOobs.Ch1 = chG1;
                            }
                        }
                        else if (list_cell[j] == gloSigMask[2] || list_cell[j] == gloSigMask[3])//l2
                        {
                            if (Math.Abs(GLOCellPseudorangeData[i, j]) == 524288)
                            {
                                P = 0;
                            }
                            if (Math.Abs(GLOCellphaserangeData[i, j]) == 8388608)
                            {
                                L = 0;
                            }
                            Channel chG2 = GetGLOCode(list_cell[j]);
                            double wavelength1 = GLO_WAVELENGTH_L2(GloFreqChannelMap[(int)temp_GlOobs.Prn]);
                            // L2 again tests P2, filling P2/L2/S2/Ch2 first and C2A/L2A/S2A/Ch2A
                            // for a later signal.
                            if (temp_GlOobs.P2 != 0)
                            {
                                temp_GlOobs.C2A = P;
                                temp_GlOobs.L2A = L / wavelength1;
                                temp_GlOobs.S2A = L_SNR;
                                temp_GlOobs.Ch2A = chG2;
                            }
                            else
                            {
                                temp_GlOobs.P2 = P;
                                temp_GlOobs.L2 = L / wavelength1;
                                temp_GlOobs.S2 = L_SNR;
                                temp_GlOobs.Ch2 = chG2;
                            }
                        }
                    }
                }
                // As in the 1085 decoder, each satellite is added whether or not any signal
                // matched.
                listobs_MSM6_GLO.Add(temp_GlOobs);
            }
            // Same epoch assembly from the four MSM6 lists, ending with _bIs_MSM6Finished set.
            if (isEndEpoch_MSM6)
            {
                GnssEpoch_MSM6 = null;
                GnssEpoch_MSM6 = new EpochObserv();
                GnssEpoch_MSM6.EpochTime = gnsstime.Clone();
                GnssEpoch_MSM6.Cmp.CmpObsevN = listobs_MSM6_CMP.ToArray();
                GnssEpoch_MSM6.Cmp.obsnum = listobs_MSM6_CMP.Count;
                GnssEpoch_MSM6.Cmp.Gpstime = gnsstime.Clone();
                GnssEpoch_MSM6.Gps.GpsObsevN = listobs_MSM6_GPS.ToArray();
                GnssEpoch_MSM6.Gps.obsnum = listobs_MSM6_GPS.Count;
                GnssEpoch_MSM6.Gps.Gpstime = gnsstime.Clone();
                GnssEpoch_MSM6.Glo.GlonassObsevN = listobs_MSM6_GLO.ToArray();
                GnssEpoch_MSM6.Glo.obsnum = listobs_MSM6_GLO.Count;
                GnssEpoch_MSM6.Glo.tk = UTCms / 1000.0;
                GnssEpoch_MSM6.Gal.GALObsevN = listobs_MSM6_GAL.ToArray();
                GnssEpoch_MSM6.Gal.obsnum = listobs_MSM6_GAL.Count;
                GnssEpoch_MSM6.Gal.Gpstime = gnsstime.Clone();
                GNSSObservs.Add(GnssEpoch_MSM6);
                listobs_MSM6_CMP.Clear();
                listobs_MSM6_GPS.Clear();
                listobs_MSM6_GLO.Clear();
                listobs_MSM6_GAL.Clear();
                _bIs_MSM6Finished = true;
            }
            return 1;
        }
        #endregion


    }
}
