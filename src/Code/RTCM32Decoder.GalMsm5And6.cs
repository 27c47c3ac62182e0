/*
 * Decodes RTCM 3 Galileo multiple-signal messages 1095 and 1096 from the frame at this.index in
 * _data into GPSData.GALObsev records, one per satellite. Each method turns the message body into
 * a string of bit characters and reads the header. It expands the satellite, signal and cell
 * masks, then reads each data field for all satellites or all present cells in stream order, so
 * changing any field width shifts every later read. The epoch second is tied to a GPS week from
 * the wall clock or from utcDataTime. Observations gather in listobs_MSM5_GAL or listobs_MSM6_GAL
 * until a message with its multiple-message bit clear closes the epoch into GNSSObservs.
 */
namespace Code
{
    using System;
    using System.Collections.Generic;

    public partial class RTCM32Decoder
    {
        /// <summary>
        /// Decodes a 1095 message. Returns -1 when the satellite-by-signal cell count is zero or
        /// above 64. Otherwise it returns 1 after adding one observation per masked satellite to
        /// listobs_MSM5_GAL and, at epoch end, appending a complete epoch. Substring throws if the
        /// bit string is shorter than the masks imply.
        /// </summary>
        public int DecodeRTCM32_1095Msg()
        {
            // Every later read indexes this string, one character per bit, with bufferindex as the
            // running bit offset.
            String buffer = GetRawBitString(this._data, this.index + 3, this._MsgLength); // remove head byte
            int bufferindex = 0;
            // Each header field is cut out by width, padded on the left with '0' to the target
            // type's width and parsed in base 2, so all header fields come out unsigned. The
            // header takes 73 bits before the masks.
            UInt16 referenceStationID = Convert.ToUInt16(buffer.Substring(bufferindex, 12).PadLeft(16, '0'), 2); bufferindex += 12;
            UInt16 reserve = Convert.ToUInt16(buffer.Substring(bufferindex, 12).PadLeft(16, '0'), 2); bufferindex += 12;
            // The 30-bit epoch time is in milliseconds; it becomes gpstime.Second further down
            // after division by 1000.
            UInt32 epochTime = Convert.ToUInt32(buffer.Substring(bufferindex, 30).PadLeft(32, '0'), 2); bufferindex += 30;
            UInt16 multipleMessageBit = Convert.ToUInt16(buffer.Substring(bufferindex, 1).PadLeft(16, '0'), 2); bufferindex += 1;
            // A set bit means more messages of this epoch follow; only a clear bit lets the epoch
            // be emitted at the end of the method.
            if (multipleMessageBit == 1) { isEndEpoch_MSM5 = false; }
            else { isEndEpoch_MSM5 = true; }
            UInt16 iodsMessage = Convert.ToUInt16(buffer.Substring(bufferindex, 3).PadLeft(16, '0'), 2); bufferindex += 3;
            UInt16 clockSteeringIndicator = Convert.ToUInt16(buffer.Substring(bufferindex, 7).PadLeft(16, '0'), 2); bufferindex += 7;
            UInt16 externalClockIndicator = Convert.ToUInt16(buffer.Substring(bufferindex, 2).PadLeft(16, '0'), 2); bufferindex += 2;
            UInt16 smoothPhaseIndicator = Convert.ToUInt16(buffer.Substring(bufferindex, 2).PadLeft(16, '0'), 2); bufferindex += 2;
            UInt16 smoothInterval = Convert.ToUInt16(buffer.Substring(bufferindex, 1).PadLeft(16, '0'), 2); bufferindex += 1;
            UInt16 reserve2 = Convert.ToUInt16(buffer.Substring(bufferindex, 3).PadLeft(16, '0'), 2); bufferindex += 3;
            // The 64-bit satellite mask and the 32-bit signal mask follow, so bufferindex is 169
            // when the cell mask starts.
            UInt64 satelliteMask = Convert.ToUInt64(buffer.Substring(bufferindex, 64).PadLeft(64, '0'), 2); bufferindex += 64; //64 bit
            UInt32 sigMask = Convert.ToUInt32(buffer.Substring(bufferindex, 32).PadLeft(32, '0'), 2); bufferindex += 32;  //32bit
          
            List<Int32> satelliteVcs = new List<Int32>(), sigVcs = new List<Int32>();
            Int32 count = 0;             
            // Walks the satellite mask from its most significant bit: shifting left by i and then
            // right by 63 isolates bit i counted from the top, and count makes the satellite
            // number 1-based. For a mask beginning 0110 followed by zeros, satelliteVcs becomes
            // {2, 3}.
            for (Int32 i = 0; i < 64; i++)
            {
                count++;
                UInt32 flag = (UInt32)(satelliteMask << i >> 63) & (UInt32)1;
                if (flag == 1)
                {
                    satelliteVcs.Add(count);
                }
            }
            count = 0;
            // The same scan over the 32-bit signal mask gives 1-based signal IDs in mask order,
            // top bit first.
            for (Int32 i = 0; i < 32; i++)
            {
                 
                count++;
                UInt32 flag = ((UInt32)(sigMask << i) >> 31) & (UInt32)1;
                if (flag == 1)
                {
                    sigVcs.Add(count);
                }
            }

            // The cell mask has one bit per satellite-signal pair, so its width is the product. It
            // must fit the 64-bit Cell, and a message with no satellites or no signals is rejected
            // here before any per-satellite read.
            int nCell = sigVcs.Count * satelliteVcs.Count;
            if (nCell <= 0 || nCell > 64) return -1;
            // Cell holds the nCell mask bits right-aligned, row by row, with satellite 0's signals
            // in the highest of those bits.
            UInt64 Cell = Convert.ToUInt64(buffer.Substring(bufferindex, nCell).PadLeft(64, '0'), 2); bufferindex += nCell;
            
                // Per-satellite arrays are indexed by position in satelliteVcs and per-cell arrays
                // by [satellite position, signal position]. Cells absent from the mask stay 0.
                UInt16[] DF_397 = new UInt16[satelliteVcs.Count];
                UInt16[] DF_398 = new UInt16[satelliteVcs.Count];
                Int16[] DF_394 = new Int16[satelliteVcs.Count];
                UInt16[] DF_399 = new UInt16[satelliteVcs.Count];

                Int16[,] DF_395 = new Int16[satelliteVcs.Count, sigVcs.Count];
                Int32[,] DF_396 = new Int32[satelliteVcs.Count, sigVcs.Count];
                UInt16[,] DF_402 = new UInt16[satelliteVcs.Count, sigVcs.Count];
                UInt16[,] DF_420 = new UInt16[satelliteVcs.Count, sigVcs.Count];
                UInt16[,] DF_404 = new UInt16[satelliteVcs.Count, sigVcs.Count];
                Int16[,] DF_405 = new Int16[satelliteVcs.Count, sigVcs.Count];

                // Each per-satellite field comes as one run over every satellite before the next
                // field starts. The order is 8-bit integer milliseconds, a 4-bit value, a 10-bit
                // value used below as the fraction of a millisecond, and a 14-bit signed value
                // used below as the whole part of the Doppler.
                for (int i = 0; i < satelliteVcs.Count; i++)
                {
                    DF_397[i] = Convert.ToUInt16(buffer.Substring(bufferindex, 8).PadLeft(16, '0'), 2); bufferindex += 8;
                }
                for (int i = 0; i < satelliteVcs.Count; i++)
                {
                    DF_398[i] = Convert.ToUInt16(buffer.Substring(bufferindex, 4).PadLeft(16, '0'), 2); bufferindex += 4;
                }
                for (int i = 0; i < satelliteVcs.Count; i++)
                {
                    DF_399[i] = Convert.ToUInt16(buffer.Substring(bufferindex, 10).PadLeft(16, '0'), 2); bufferindex += 10;
                }
                for (int i = 0; i < satelliteVcs.Count; i++)
                {
                    // Padding with the field's own first character extends its sign. A 14-bit
                    // 11111111111110 becomes fifteen ones and a zero, which Convert.ToInt16 reads
                    // in two's complement as -2, while a leading 0 keeps the value positive.
                    DF_394[i] = Convert.ToInt16(buffer.Substring(bufferindex, 14).PadLeft(16, buffer[bufferindex]), 2); bufferindex += 14;
                }

                // The cell mask is re-sliced for each satellite: shifting left by k times the
                // signal count and then right by nCell minus that count leaves satellite k's row
                // in the low sigVcs.Count bits. With 2 satellites, 3 signals and mask bits 101110
                // (Cell = 46), k = 0 gives 5 (101) and k = 1 gives 46, whose low bits are 110.
                for (int k = 0; k < satelliteVcs.Count; k++)
                {
                    UInt64 cell1 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                    for (int i = 0; i < sigVcs.Count; i++)
                    {
                        // Shifting the row left by 64 minus the signal count plus i puts the row's
                        // i-th bit from the left at bit 63. The shift right by 63 then discards
                        // everything else, including earlier rows still sitting above. In the
                        // example, satellite 0 has signals 0 and 2 present.
                        UInt64 flag = 0; flag = cell1 << (64 - sigVcs.Count + i) >> 63;
                        if (flag == 1)
                        {
                            // Only present cells consume bits, so the stream position depends on
                            // the cell mask. This 15-bit signed field is sign-extended the same
                            // way as the 14-bit value above.
                            DF_395[k, i] = Convert.ToInt16(buffer.Substring(bufferindex, 15).PadLeft(16, buffer[bufferindex]), 2); bufferindex += 15;
                        }
                        else
                        {
                            DF_395[k, i] = 0;
                        }
                    }
                }
                // Each later per-cell block repeats the same row and bit extraction and must keep
                // this order: 22-bit signed, 4-bit, 1-bit, 6-bit and 15-bit signed values. Each
                // block covers every present cell before the next one starts.
                for (int k = 0; k < satelliteVcs.Count; k++)
                {
                    UInt64 cell2 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                    for (int i = 0; i < sigVcs.Count; i++)
                    {
                        UInt64 flag = 0; flag = cell2 << 64 - sigVcs.Count + i >> 63;
                        if (flag == 1)
                        {
                            DF_396[k, i] = Convert.ToInt32(buffer.Substring(bufferindex, 22).PadLeft(32, buffer[bufferindex]), 2); bufferindex += 22;
                        }
                        else
                        {
                            DF_396[k, i] = 0;
                        }
                    }
                }

                for (int k = 0; k < satelliteVcs.Count; k++)
                {
                    UInt64 cell3 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                    for (int i = 0; i < sigVcs.Count; i++)
                    {
                        UInt64 flag = 0; flag = cell3 << 64 - sigVcs.Count + i >> 63;
                        if (flag == 1)
                        {
                            // The 4-bit and 1-bit cell values are padded with '0' and so read as
                            // unsigned; they still consume stream bits that later fields depend
                            // on.
                            DF_402[k, i] = Convert.ToUInt16(buffer.Substring(bufferindex, 4).PadLeft(16, '0'), 2); bufferindex += 4;
                        }
                        else
                        {
                            DF_402[k, i] = 0;
                        }
                    }
                }
                for (int k = 0; k < satelliteVcs.Count; k++)
                {
                    UInt64 cell4 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                    for (int i = 0; i < sigVcs.Count; i++)
                    {
                        UInt64 flag = 0; flag = cell4 << 64 - sigVcs.Count + i >> 63;
                        if (flag == 1)
                        {
                            DF_420[k, i] = Convert.ToUInt16(buffer.Substring(bufferindex, 1).PadLeft(16, '0'), 2); bufferindex += 1;
                        }
                        else
                        {
                            DF_420[k, i] = 0;
                        }
                    }
                }
                for (int k = 0; k < satelliteVcs.Count; k++)
                {
                    UInt64 cell5 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                    for (int i = 0; i < sigVcs.Count; i++)
                    {
                        UInt64 flag = 0; flag = cell5 << 64 - sigVcs.Count + i >> 63;
                        if (flag == 1)
                        {
                            // This 6-bit value becomes the signal strength stored for the cell,
                            // with no scaling.
                            DF_404[k, i] = Convert.ToUInt16(buffer.Substring(bufferindex, 6).PadLeft(16, '0'), 2); bufferindex += 6;
                        }
                        else
                        {
                            DF_404[k, i] = 0;
                        }
                    }
                }
                for (int k = 0; k < satelliteVcs.Count; k++)
                {
                    UInt64 cell6 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                    for (int i = 0; i < sigVcs.Count; i++)
                    {
                        UInt64 flag = 0; flag = cell6 << 64 - sigVcs.Count + i >> 63;
                        if (flag == 1)
                        {
                            // This 15-bit signed value is scaled by 0.0001 below and added to the
                            // satellite's 14-bit whole part to form the Doppler.
                            DF_405[k, i] = Convert.ToInt16(buffer.Substring(bufferindex, 15).PadLeft(16, buffer[bufferindex]), 2); bufferindex += 15;
                        }
                        else
                        {
                            DF_405[k, i] = 0;
                        }
                    }
                }

                // rcTime supplies the GPS week, from the current UTC clock when isReal or from
                // utcDataTime otherwise, each moved by leapSeconds. The message carries only
                // milliseconds, so 345600000 gives gpstime.Second = 345600.
                GPSData.GPStime gpstime = new GPSData.GPStime();
                GPSData.GPStime rcTime = new GPSData.GPStime();
                if (isReal)
                {
                    rcTime = new GPSData.GPStime(System.DateTime.UtcNow.AddSeconds(this.leapSeconds));
                }
                else
                {
                    rcTime = new GPSData.GPStime(this.utcDataTime.AddSeconds(this.leapSeconds));
                }
                gpstime.Week = rcTime.Week;
                gpstime.Second = epochTime / 1000.0;
                // A gap of more than half a week (302400 s) between the message second and the
                // clock second is taken to mean the epoch belongs to the neighbouring week on that
                // side.
                if (isReal && gpstime.Second - rcTime.Second > 302400) { gpstime.Week--; }
                else if (isReal && rcTime.Second - gpstime.Second > 302400) { gpstime.Week++; }

                // Only the second of week is compared. A message whose epoch differs by a
                // microsecond or more from the last one starts a new epoch. Galileo observations
                // left from an epoch that never closed are then dropped, while the other systems'
                // lists are not touched here.
                if (Math.Abs(lastMsgTime_MSM5.Second - gpstime.Second) >= 1e-6)
                {
                    listobs_MSM5_GAL.Clear();
                    lastMsgTime_MSM5 = gpstime.Clone();
                }
                #region add channel_obs
                // One observation is added per satellite in the mask, even when none of its cells
                // passes the checks below. Prn is the 1-based satellite number from the mask.
                for (int k = 0; k < satelliteVcs.Count; k++)
                {
                    GPSData.GALObsev obs = new GPSData.GALObsev();
                    obs.Prn = (Int16)satelliteVcs[k];

                    for (int i = 0; i < sigVcs.Count; i++)
                    {
                        // Pseudorange in metres is integer milliseconds plus the 10-bit fraction
                        // plus the fine cell value scaled by 2^-24, times light speed per
                        // millisecond. Values 70, 512 and 0 give 70.5 ms, about 21135368.3 m. The
                        // phase range uses the 22-bit value scaled by 2^-29 instead.
                        double pr = (double)(DF_397[k] + (double)DF_399[k] / Math.Pow(2, 10) + (double)DF_395[k, i] / Math.Pow(2, 24)) * 299792458.0 / 1000.0;
                        double adr = (double)(DF_397[k] + (double)DF_399[k] / Math.Pow(2, 10) + (double)DF_396[k, i] / Math.Pow(2, 29)) * 299792458.0 / 1000.0;

                        double signal_cno = (double)DF_404[k, i];
                        // Doppler here is the negated sum of the satellite's whole part and the
                        // cell's fine part in steps of 0.0001; 100 and 2500 give -100.25.
                        double doppler = -((double)DF_394[k] + (double)DF_405[k, i] * 0.0001);

                        // A cell whose fine pseudorange and fine phase are both zero is skipped.
                        // This covers every cell absent from the mask and also a present cell that
                        // carries two zeros.
                        if (DF_395[k, i] != 0 || DF_396[k, i] != 0)
                        {
                            // Signal IDs matching galSigMask entries 0 to 4 fill the 1 fields, 16
                            // to 18 the 5 fields, 10 to 12 the 7 fields and 13 to 15 the 8 fields;
                            // any other signal ID is dropped. When two signals of one satellite
                            // land in the same slot, the later one in sigVcs overwrites the
                            // earlier.
                            if (sigVcs[i] == galSigMask[0] || sigVcs[i] == galSigMask[1] || (sigVcs[i] == galSigMask[2]) || (sigVcs[i] == galSigMask[3]) || (sigVcs[i] == galSigMask[4]))
                            {
                                // -16384 is the lowest value a 15-bit signed field can hold and
                                // the only one with absolute value 16384, so it zeroes the
                                // pseudorange. Likewise -2097152 in the 22-bit phase field zeroes
                                // the phase range.
                                if (Math.Abs((int)DF_395[k, i]) == 16384)
                                {
                                    pr = 0;
                                }
                                if (Math.Abs(DF_396[k, i]) == 2097152)
                                {
                                    adr = 0;
                                }
                                GPSData.Channel code = GetGALCode(sigVcs[i]);
                                obs.C1 = pr;
                                // CLIGHT / 1e6 / 1575.42 is the wavelength for a frequency given
                                // in MHz. Dividing by it turns phase range into cycles and the
                                // Doppler into cycles per second for this slot.
                                obs.L1 = adr / ((GPSData.Constant.CLIGHT / 1e6) / 1575.42);
                                obs.S1 = signal_cno;
                                obs.Ch1 = code;
                                obs.D1 = doppler / ((GPSData.Constant.CLIGHT / 1e6) / 1575.42);
                            }
                            else if (sigVcs[i] == galSigMask[16] || (sigVcs[i] == galSigMask[17]) || (sigVcs[i] == galSigMask[18]))
                            {
                                if (Math.Abs((int)DF_395[k, i]) == 16384)
                                {
                                    pr = 0;
                                }
                                if (Math.Abs(DF_396[k, i]) == 2097152)
                                {
                                    adr = 0;
                                }
                                GPSData.Channel code = GetGALCode(sigVcs[i]);
                                obs.C5 = pr;
                                // Same conversion using 1176.45 MHz for the 5 slot.
                                obs.L5 = adr / ((GPSData.Constant.CLIGHT / 1e6) / 1176.45);
                                obs.S5 = signal_cno;
                                obs.Ch5 = code;
                                obs.D5 = doppler / ((GPSData.Constant.CLIGHT / 1e6) / 1176.45);
                            }
                            else if (sigVcs[i] == galSigMask[10] || (sigVcs[i] == galSigMask[11]) || (sigVcs[i] == galSigMask[12]))
                            {
                                if (Math.Abs((int)DF_395[k, i]) == 16384)
                                {
                                    pr = 0;
                                }
                                if (Math.Abs(DF_396[k, i]) == 2097152)
                                {
                                    adr = 0;
                                }
                                GPSData.Channel code = GetGALCode(sigVcs[i]);
                                obs.C7 = pr;
                                // Same conversion using 1207.14 MHz for the 7 slot.
                                obs.L7 = adr / ((GPSData.Constant.CLIGHT / 1e6) / 1207.14);
                                obs.S7 = signal_cno;
                                obs.Ch7 = code;
                                obs.D7 = doppler / ((GPSData.Constant.CLIGHT / 1e6) / 1207.14);
                            }
                            else if (sigVcs[i] == galSigMask[13] || (sigVcs[i] == galSigMask[14]) || (sigVcs[i] == galSigMask[15]))
                            {
                                if (Math.Abs((int)DF_395[k, i]) == 16384)
                                {
                                    pr = 0;
                                }
                                if (Math.Abs(DF_396[k, i]) == 2097152)
                                {
                                    adr = 0;
                                }
                                GPSData.Channel code = GetGALCode(sigVcs[i]);
                                obs.C8 = pr;
                                // Same conversion using 1191.795 MHz for the 8 slot.
                                obs.L8 = adr / ((GPSData.Constant.CLIGHT / 1e6) / 1191.795);
                                obs.S8 = signal_cno;
                                obs.Ch8 = code;
                                obs.D8 = doppler / ((GPSData.Constant.CLIGHT / 1e6) / 1191.795);
                            }
                        }
                    }
                    listobs_MSM5_GAL.Add(obs);
                }
                #endregion

                // The epoch takes this message's time. The Cmp, Gps, Glo and Gal lists of the MSM5
                // kind are copied to arrays as they stand, so whatever the other systems' lists
                // hold joins this epoch.
                if (this.isEndEpoch_MSM5)
                {
                    this.GnssEpoch_MSM5 = null;
                    this.GnssEpoch_MSM5 = new GPSData.EpochObserv();
                    this.GnssEpoch_MSM5.EpochTime = gpstime.Clone();
                    this.GnssEpoch_MSM5.Cmp.CmpObsevN = listobs_MSM5_CMP.ToArray();
                    this.GnssEpoch_MSM5.Cmp.obsnum = listobs_MSM5_CMP.Count;
                    this.GnssEpoch_MSM5.Cmp.Gpstime = gpstime.Clone();
                    this.GnssEpoch_MSM5.Gps.GpsObsevN = listobs_MSM5_GPS.ToArray();
                    this.GnssEpoch_MSM5.Gps.obsnum = listobs_MSM5_GPS.Count;
                    this.GnssEpoch_MSM5.Gps.Gpstime = gpstime.Clone();
                    this.GnssEpoch_MSM5.Glo.GlonassObsevN = listobs_MSM5_GLO.ToArray();
                    this.GnssEpoch_MSM5.Glo.obsnum = listobs_MSM5_GLO.Count;
                    this.GnssEpoch_MSM5.Gal.GALObsevN = listobs_MSM5_GAL.ToArray();
                    this.GnssEpoch_MSM5.Gal.obsnum = listobs_MSM5_GAL.Count;
                    this.GnssEpoch_MSM5.Gal.Gpstime = gpstime.Clone();
                    // After the epoch is appended, all four MSM5 lists are emptied so the next
                    // epoch starts fresh, and _bIs_MSM5Finished is raised; nothing in these
                    // methods lowers it again.
                    this.GNSSObservs.Add(this.GnssEpoch_MSM5);
                    listobs_MSM5_CMP.Clear();
                    listobs_MSM5_GPS.Clear();
                    listobs_MSM5_GLO.Clear();
                    listobs_MSM5_GAL.Clear();
                    this._bIs_MSM5Finished = true;
                }
                return 1;
        }

        /// <summary>
        /// Decodes a 1096 message the same way as 1095, with wider per-cell fields and no Doppler.
        /// Returns -1 for a cell count of zero or above 64, otherwise 1. Observations go to
        /// listobs_MSM6_GAL and epochs close into GnssEpoch_MSM6.
        /// </summary>
        public int DecodeRTCM32_1096Msg()
        {
            String buffer = GetRawBitString(this._data, this.index + 3, this._MsgLength); // remove head byte
            int bufferindex = 0;
            UInt16 referenceStationID = Convert.ToUInt16(buffer.Substring(bufferindex, 12).PadLeft(16, '0'), 2); bufferindex += 12;
            UInt16 reserve = Convert.ToUInt16(buffer.Substring(bufferindex, 12).PadLeft(16, '0'), 2); bufferindex += 12;
            UInt32 epochTime = Convert.ToUInt32(buffer.Substring(bufferindex, 30).PadLeft(32, '0'), 2); bufferindex += 30;
            UInt16 multipleMessageBit = Convert.ToUInt16(buffer.Substring(bufferindex, 1).PadLeft(16, '0'), 2); bufferindex += 1;
            // The same epoch-end rule is kept in its own flag, isEndEpoch_MSM6, separate from the
            // MSM5 one.
            if (multipleMessageBit == 1) { isEndEpoch_MSM6 = false; }
            else { isEndEpoch_MSM6 = true; }
            UInt16 iodsMessage = Convert.ToUInt16(buffer.Substring(bufferindex, 3).PadLeft(16, '0'), 2); bufferindex += 3;
            UInt16 clockSteeringIndicator = Convert.ToUInt16(buffer.Substring(bufferindex, 7).PadLeft(16, '0'), 2); bufferindex += 7;
            UInt16 externalClockIndicator = Convert.ToUInt16(buffer.Substring(bufferindex, 2).PadLeft(16, '0'), 2); bufferindex += 2;
            UInt16 smoothPhaseIndicator = Convert.ToUInt16(buffer.Substring(bufferindex, 2).PadLeft(16, '0'), 2); bufferindex += 2;
            UInt16 smoothInterval = Convert.ToUInt16(buffer.Substring(bufferindex, 1).PadLeft(16, '0'), 2); bufferindex += 1;
            UInt16 reserve2 = Convert.ToUInt16(buffer.Substring(bufferindex, 3).PadLeft(16, '0'), 2); bufferindex += 3;
            UInt64 satelliteMask = Convert.ToUInt64(buffer.Substring(bufferindex, 64).PadLeft(64, '0'), 2); bufferindex += 64; //64 bit
            UInt32 sigMask = Convert.ToUInt32(buffer.Substring(bufferindex, 32).PadLeft(32, '0'), 2); bufferindex += 32;  //32bit

            List<Int32> satelliteVcs = new List<Int32>(), sigVcs = new List<Int32>();
            Int32 count = 0;
            for (Int32 i = 0; i < 64; i++)
            {
                count++;
                UInt32 flag = (UInt32)(satelliteMask << i >> 63) & (UInt32)1;
                if (flag == 1)
                {
                    satelliteVcs.Add(count);
                }
            }
            count = 0;
            for (Int32 i = 0; i < 32; i++)
            {
                count++;
                UInt32 flag = ((UInt32)(sigMask << i) >> 31) & (UInt32)1;
                if (flag == 1)
                {
                    sigVcs.Add(count);
                }
            }

            // Same cell-count limit as for 1095, keeping the cell mask within the 64-bit Cell.
            int nCell = sigVcs.Count * satelliteVcs.Count;
            if (nCell <= 0 || nCell > 64) return -1;
            UInt64 Cell = Convert.ToUInt64(buffer.Substring(bufferindex, nCell).PadLeft(64, '0'), 2); bufferindex += nCell;

            // Per-satellite data here has two fields only: 8-bit integer milliseconds, then a
            // 10-bit fraction of a millisecond, each read as a run over all satellites.
            UInt16[] DF_397 = new UInt16[satelliteVcs.Count];
            UInt16[] DF_398 = new UInt16[satelliteVcs.Count];
            
            Int32[,] DF_401 = new Int32[satelliteVcs.Count, sigVcs.Count];
            Int32[,] DF_407 = new Int32[satelliteVcs.Count, sigVcs.Count];
            UInt16[,] DF_404 = new UInt16[satelliteVcs.Count, sigVcs.Count];
            UInt16[,] DF_420 = new UInt16[satelliteVcs.Count, sigVcs.Count];
            UInt16[,] DF_408 = new UInt16[satelliteVcs.Count, sigVcs.Count];

            for (int i = 0; i < satelliteVcs.Count; i++)
            {
                DF_397[i] = Convert.ToUInt16(buffer.Substring(bufferindex, 8).PadLeft(16, '0'), 2); bufferindex += 8;
            }
                       
            for (int i = 0; i < satelliteVcs.Count; i++)
            {
                DF_398[i] = Convert.ToUInt16(buffer.Substring(bufferindex, 10).PadLeft(16, '0'), 2); bufferindex += 10;
            }
            
            // Per-cell blocks follow in this order, each covering every present cell: 20-bit
            // signed pseudorange, 24-bit signed phase range, then 10-bit, 1-bit and 10-bit
            // unsigned values. Row and bit extraction from Cell is the same as in the 1095
            // decoder.
            for (int k = 0; k < satelliteVcs.Count; k++)
            {
                UInt64 cell2 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                for (int i = 0; i < sigVcs.Count; i++)
                {
                    UInt64 flag = 0; flag = cell2 << 64 - sigVcs.Count + i >> 63;
                    if (flag == 1)
                    {
                        // Sign extension to 32 bits repeats the field's first character, so a
                        // 20-bit 1 followed by 19 zeros reads as -524288.
                        DF_401[k, i] = Convert.ToInt32(buffer.Substring(bufferindex, 20).PadLeft(32, buffer[bufferindex]), 2); bufferindex += 20;
                    }
                    else
                    {
                        DF_401[k, i] = 0;
                    }
                }
            }

            for (int k = 0; k < satelliteVcs.Count; k++)
            {
                UInt64 cell3 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                for (int i = 0; i < sigVcs.Count; i++)
                {
                    UInt64 flag = 0; flag = cell3 << 64 - sigVcs.Count + i >> 63;
                    if (flag == 1)
                    {
                        DF_407[k, i] = Convert.ToInt32(buffer.Substring(bufferindex, 24).PadLeft(32, buffer[bufferindex]), 2); bufferindex += 24;
                    }
                    else
                    {
                        DF_407[k, i] = 0;
                    }
                }
            }

            for (int k = 0; k < satelliteVcs.Count; k++)
            {
                UInt64 cell4 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                for (int i = 0; i < sigVcs.Count; i++)
                {
                    UInt64 flag = 0; flag = cell4 << 64 - sigVcs.Count + i >> 63;
                    if (flag == 1)
                    {
                        // This 10-bit unsigned value must keep its width, since every later
                        // field's offset follows from it.
                        DF_404[k, i] = Convert.ToUInt16(buffer.Substring(bufferindex, 10).PadLeft(16, '0'), 2); bufferindex += 10;
                    }
                    else
                    {
                        DF_404[k, i] = 0;
                    }
                }
            }
            for (int k = 0; k < satelliteVcs.Count; k++)
            {
                UInt64 cell5 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                for (int i = 0; i < sigVcs.Count; i++)
                {
                    UInt64 flag = 0; flag = cell5 << 64 - sigVcs.Count + i >> 63;
                    if (flag == 1)
                    {
                        DF_420[k, i] = Convert.ToUInt16(buffer.Substring(bufferindex, 1).PadLeft(16, '0'), 2); bufferindex += 1;
                    }
                    else
                    {
                        DF_420[k, i] = 0;
                    }
                }
            }

            for (int k = 0; k < satelliteVcs.Count; k++)
            {
                UInt64 cell6 = Cell << k * sigVcs.Count >> nCell - sigVcs.Count;
                for (int i = 0; i < sigVcs.Count; i++)
                {
                    UInt64 flag = 0; flag = cell6 << 64 - sigVcs.Count + i >> 63;
                    if (flag == 1)
                    {
                        // The last 10-bit value is the signal strength, scaled below in steps of
                        // 1/16.
                        DF_408[k, i] = Convert.ToUInt16(buffer.Substring(bufferindex, 10).PadLeft(16, '0'), 2); bufferindex += 10;
                    }
                    else
                    {
                        DF_408[k, i] = 0;
                    }
                }
            }

            GPSData.GPStime gpstime = new GPSData.GPStime();
            GPSData.GPStime rcTime = new GPSData.GPStime();
            if (isReal)
            {
                rcTime = new GPSData.GPStime(System.DateTime.UtcNow.AddSeconds(this.leapSeconds));
            }
            else
            {
                rcTime = new GPSData.GPStime(this.utcDataTime.AddSeconds(this.leapSeconds));
            }
            // The week comes from the reference clock, and the half-week correction on the next
            // lines applies only when isReal.
            gpstime.Week = rcTime.Week;
            gpstime.Second = epochTime / 1000.0;
            // A message second of 600000 against a clock second of 1000 in real-time mode gives a
            // gap of 599000. That exceeds 302400, so the epoch is put in the previous week.
            if (isReal && gpstime.Second - rcTime.Second > 302400) { gpstime.Week--; }
            else if (isReal && rcTime.Second - gpstime.Second > 302400) { gpstime.Week++; }

            // Same microsecond check, using the MSM6 time and clearing only the MSM6 Galileo list.
            if (Math.Abs(lastMsgTime_MSM6.Second - gpstime.Second) >= 1e-6)
            {
                listobs_MSM6_GAL.Clear();
                lastMsgTime_MSM6 = gpstime.Clone();
            }
            #region add channel_obs
            for (int k = 0; k < satelliteVcs.Count; k++)
            {
                GPSData.GALObsev obs = new GPSData.GALObsev();
                obs.Prn = (Int16)satelliteVcs[k];

                for (int i = 0; i < sigVcs.Count; i++)
                {
                    // The millisecond sum matches 1095 but uses finer scaling: 2^-29 for the
                    // 20-bit pseudorange and 2^-31 for the 24-bit phase range. A fine value of
                    // 262144 adds 0.00048828125 ms, about 146.38 m.
                    double pr = (double)(DF_397[k] + (double)DF_398[k] / Math.Pow(2, 10) + (double)DF_401[k, i] / Math.Pow(2, 29)) * 299792458.0 / 1000.0;
                    double adr = (double)(DF_397[k] + (double)DF_398[k] / Math.Pow(2, 10) + (double)DF_407[k, i] / Math.Pow(2, 31)) * 299792458.0 / 1000.0;

                    
                    // A stored 720 gives 45.
                    double signal_cno = DF_408[k, i] / Math.Pow(2, 4);

                    // Same skip rule and slot mapping as 1095, but only the C, L, S and channel
                    // fields are set, since no Doppler is read.
                    if (DF_401[k, i] != 0 || DF_407[k, i] != 0)
                    {
                        if (sigVcs[i] == galSigMask[0] || sigVcs[i] == galSigMask[1] || (sigVcs[i] == galSigMask[2]) || (sigVcs[i] == galSigMask[3]) || (sigVcs[i] == galSigMask[4]))
                        {
                            // -524288 and -8388608 are the lowest values of the 20-bit and 24-bit
                            // fields and zero the pseudorange and phase range respectively.
                            if (Math.Abs(DF_401[k, i]) == 524288)
                            {
                                pr = 0;
                            }
                            if (Math.Abs(DF_407[k, i]) == 8388608)
                            {
                                adr = 0;
                            }
                            GPSData.Channel code = GetGALCode(sigVcs[i]);
                            obs.C1 = pr;
                            // Phase range in metres divided by the slot's wavelength gives cycles,
                            // with the same frequencies as the 1095 decoder.
                            obs.L1 = adr / ((GPSData.Constant.CLIGHT / 1e6) / 1575.42);
                            obs.S1 = signal_cno;
                            obs.Ch1 = code;
                        }
                        else if (sigVcs[i] == galSigMask[16] || (sigVcs[i] == galSigMask[17]) || (sigVcs[i] == galSigMask[18]))
                        {
                            if (Math.Abs(DF_401[k, i]) == 524288)
                            {
                                pr = 0;
                            }
                            if (Math.Abs(DF_407[k, i]) == 8388608)
                            {
                                adr = 0;
                            }
                            GPSData.Channel code = GetGALCode(sigVcs[i]);
                            obs.C5 = pr;
                            obs.L5 = adr / ((GPSData.Constant.CLIGHT / 1e6) / 1176.45);
                            obs.S5 = signal_cno;
                            obs.Ch5 = code;
                        }
                        else if (sigVcs[i] == galSigMask[10] || (sigVcs[i] == galSigMask[11]) || (sigVcs[i] == galSigMask[12]))
                        {
                            if (Math.Abs(DF_401[k, i]) == 524288)
                            {
                                pr = 0;
                            }
                            if (Math.Abs(DF_407[k, i]) == 8388608)
                            {
                                adr = 0;
                            }
                            GPSData.Channel code = GetGALCode(sigVcs[i]);
                            obs.C7 = pr;
                            obs.L7 = adr / ((GPSData.Constant.CLIGHT / 1e6) / 1207.14);
                            obs.S7 = signal_cno;
                            obs.Ch7 = code;
                        }
                        else if (sigVcs[i] == galSigMask[13] || (sigVcs[i] == galSigMask[14]) || (sigVcs[i] == galSigMask[15]))
                        {
                            if (Math.Abs(DF_401[k, i]) == 524288)
                            {
                                pr = 0;
                            }
                            if (Math.Abs(DF_407[k, i]) == 8388608)
                            {
                                adr = 0;
                            }
                            GPSData.Channel code = GetGALCode(sigVcs[i]);
                            obs.C8 = pr;
                            obs.L8 = adr / ((GPSData.Constant.CLIGHT / 1e6) / 1191.795);
                            obs.S8 = signal_cno;
                            obs.Ch8 = code;
                        }
                    }
                }
                listobs_MSM6_GAL.Add(obs);
            }
            #endregion

            // Same epoch closing as for MSM5, built from the MSM6 lists into GnssEpoch_MSM6 and
            // appended to the shared GNSSObservs. Afterwards all four MSM6 lists are emptied and
            // _bIs_MSM6Finished is raised.
            if (this.isEndEpoch_MSM6)
            {
                this.GnssEpoch_MSM6 = null;
                this.GnssEpoch_MSM6 = new GPSData.EpochObserv();
                this.GnssEpoch_MSM6.EpochTime = gpstime.Clone();
                this.GnssEpoch_MSM6.Cmp.CmpObsevN = listobs_MSM6_CMP.ToArray();
                this.GnssEpoch_MSM6.Cmp.obsnum = listobs_MSM6_CMP.Count;
                this.GnssEpoch_MSM6.Cmp.Gpstime = gpstime.Clone();
                this.GnssEpoch_MSM6.Gps.GpsObsevN = listobs_MSM6_GPS.ToArray();
                this.GnssEpoch_MSM6.Gps.obsnum = listobs_MSM6_GPS.Count;
                this.GnssEpoch_MSM6.Gps.Gpstime = gpstime.Clone();
                this.GnssEpoch_MSM6.Glo.GlonassObsevN = listobs_MSM6_GLO.ToArray();
                this.GnssEpoch_MSM6.Glo.obsnum = listobs_MSM6_GLO.Count;
                this.GnssEpoch_MSM6.Gal.GALObsevN = listobs_MSM6_GAL.ToArray();
                this.GnssEpoch_MSM6.Gal.obsnum = listobs_MSM6_GAL.Count;
                this.GnssEpoch_MSM6.Gal.Gpstime = gpstime.Clone();
                this.GNSSObservs.Add(this.GnssEpoch_MSM6);
                listobs_MSM6_CMP.Clear();
                listobs_MSM6_GPS.Clear();
                listobs_MSM6_GLO.Clear();
                listobs_MSM6_GAL.Clear();
                this._bIs_MSM6Finished = true;
            }
            return 1;
        }

    }
}
