/*
 * Decodes GLONASS MSM3 (1083) and MSM4 (1084) message bodies into per-satellite GlonassObsev
 * records, and groups them with the Cmp, Gps and Gal lists of the same message type into
 * EpochObserv entries appended to GNSSObservs. Each method turns the payload into a string of
 * '0'/'1' characters and reads it with a running bit cursor: fixed header fields, the satellite
 * and signal masks, a cell mask, then one pass per field over every occupied cell. Records build
 * up across calls while the multiple-message bit is 1. The first message with that bit clear turns
 * the lists into an epoch, clears them and sets the finished flag. Both methods return 1 on
 * success and -1 when the cell mask would be empty or wider than 64 bits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;

namespace Code
{
   public partial class RTCM32Decoder
    {
        //1083 Glonass Pseudoranges and PhaseRanges
        public int DecodeRTCM32_1083Msg()
        {
            // The bit string starts three bytes past index and spans _MsgLength. Every later read
            // is a Substring at bitindex followed by an advance of the same width, so the reads
            // must keep this exact order.
            string chBits = GetRawBitString(this._data, index + 3, _MsgLength);
            int bitindex = 0;

            //Reference Station ID Actually 12 bit
            short refStationID =Convert.ToInt16(chBits.Substring(bitindex, 12).PadLeft(16, '0'), 2);
            bitindex += 12;

            short timelatency = Convert.ToInt16(chBits.Substring(bitindex, 12).PadLeft(16, '0'), 2);
            bitindex += 12;

            // The 3-bit day and the 27-bit millisecond count are combined further down into
            // seconds of the week. Padding to 32 zeros keeps both values positive.
            Int32 dayofweek = Convert.ToInt32(chBits.Substring(bitindex, 3).PadLeft(32, '0'), 2);
            bitindex += 3;

            Int32 millisecond = Convert.ToInt32(chBits.Substring(bitindex, 27).PadLeft(32, '0'), 2);
            bitindex += 27;

            short MoreMessages = Convert.ToInt16(chBits.Substring(bitindex, 1).PadLeft(16, '0'), 2);
            bitindex += 1;
            //是否是最后一帧 0表示最后一帧，1表示还有后续。
            if (MoreMessages == 1)
            {
                // The flag is set before the mask check, so a message that later returns -1 still
                // decides whether the current one is the last of its epoch.
                isEndEpoch_MSM3 = false;
            }
            else
            {
                isEndEpoch_MSM3 = true;
            }

            //Same Value between One Data 
            short msgMultipleBit = Convert.ToInt16(chBits.Substring(bitindex, 3).PadLeft(16, '0'), 2);
            bitindex += 3;

            short clockSteering = Convert.ToInt16(chBits.Substring(bitindex, 7).PadLeft(16, '0'), 2);
            bitindex += 7;

            short AntennaDescriptor = Convert.ToInt16(chBits.Substring(bitindex, 2).PadLeft(16, '0'), 2);
            bitindex += 2;
            short AntennaSetupID = Convert.ToInt16(chBits.Substring(bitindex, 2).PadLeft(16, '0'), 2);
            bitindex += 2;

            short satNumberinMask = Convert.ToInt16(chBits.Substring(bitindex, 1).PadLeft(16, '0'), 2);
            bitindex += 1;
            short signalsNumberinMask = Convert.ToInt16(chBits.Substring(bitindex, 3).PadLeft(16, '0'), 2);
            bitindex += 3;


            // The 64-bit satellite mask and the 32-bit signal mask are read MSB-first. Their set
            // bits become 1-based satellite and signal numbers.
            UInt64 satellitesMask = Convert.ToUInt64(chBits.Substring(bitindex, 64).PadLeft(64, '0'), 2);
            bitindex += 64;

            UInt32 signalMask = Convert.ToUInt32(chBits.Substring(bitindex, 32).PadLeft(32, '0'), 2);
            bitindex += 32;

            List<int> satMaskList = new List<int>();
            int k = 0;
            for (int j = 0; j < 64; j++)
            {
                k = j + 1;
                // Shifting left by j and then right by 63 isolates bit j counted from the most
                // significant end. For example, a mask whose first and fifth bits are set gives
                // satMaskList = {1, 5}.
                UInt32 i = (UInt32)(satellitesMask << j >> 63) & 1;
                if (i == 1)
                {
                    satMaskList.Add(k);
                }

            }

            int n = 0;
            List<int> signalMaskList = new List<int>();
            for (int j = 0; j < 32; j++)
            {
                n = j + 1;
                UInt32 i = (UInt32)(signalMask << j >> 31) & 1;
                if (i == 1)
                {
                    signalMaskList.Add(n);
                }

            }
          
           
            #region Cell Mask

            // The cell mask holds one bit for each satellite/signal pair, row by row per
            // satellite. Its width must be 1..64 so that it fits in a ulong.
            int cellvalueLenght = signalMaskList.Count * satMaskList.Count;

            // Without this guard, zero satellites or signals, or more than 64 cells, would make
            // the Substring or the ulong conversion below invalid. The method returns -1 without
            // touching the observation lists.
            if (cellvalueLenght <= 0 || cellvalueLenght > 64)
            {
                return -1;
            }

            // Padding to 64 places the cell bits right-aligned, so the last cell of the last
            // satellite sits in bit 0.
            UInt64 cell_mask = Convert.ToUInt64(chBits.Substring(bitindex, cellvalueLenght).PadLeft(64, '0'), 2);
            bitindex += cellvalueLenght;
            #endregion

            #region GLONASS Satellite 1083

            // The data block is laid out field by field. Every satellite's value of one field
            // comes first, then every occupied cell's value of the next field. Each array is
            // filled by its own pass in that order.
            UInt16[] SatelliteRange_Integer = new UInt16[satMaskList.Count];
            Int16[,] SatelliteRange_Milliseconde = new Int16[satMaskList.Count, signalMaskList.Count];
            Int32[,] Satellite_PseudoRange = new Int32[satMaskList.Count, signalMaskList.Count];
            UInt16[,] Satellite_PhaseRange_LockTime = new UInt16[satMaskList.Count, signalMaskList.Count];
            UInt16[,] Signal_CNR = new UInt16[satMaskList.Count, signalMaskList.Count];
            for (int i = 0; i < satMaskList.Count; i++)
            {
                // This reads one 10-bit value per satellite in mask order. It is later scaled by
                // 2^-10 into milliseconds of range.
                SatelliteRange_Integer[i] = Convert.ToUInt16(chBits.Substring(bitindex, 10).PadLeft(16, '0'), 2);
                bitindex += 10;
            }
            for (int i = 0; i < satMaskList.Count; i++)
            {
                // This shifts satellite i's row of cell bits into the low signalMaskList.Count
                // bits. For example, with 2 satellites and 3 signals (6 cells), i = 1 first shifts
                // left by 3 and then right by 3, which leaves row 1 in bits 2..0. Bits above the
                // row are still present but are dropped by the shift in the next step.
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    // Shifting left by 64 - nsig + j moves the row's j-th bit, counted from its
                    // most significant end, into bit 63. Shifting right by 63 then yields 0 or 1.
                    // An empty cell uses no bits and stores 0.
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        // Padding with the field's own first character sign-extends the 15-bit
                        // value into an Int16. For example, "100000000000000" becomes
                        // 0b1100000000000000 = -16384, the most negative value, which the code
                        // later treats as an empty measurement.
                        SatelliteRange_Milliseconde[i, j] = Convert.ToInt16(chBits.Substring(bitindex, 15).PadLeft(16, chBits[bitindex]), 2);
                        bitindex += 15;
                    }
                    else
                    {
                        SatelliteRange_Milliseconde[i, j] =0;
                    }
                }

            }
            // This second per-cell pass reads 22-bit signed values, sign-extended to Int32 the
            // same way. The most negative value, -2097152, marks an empty value later.
            for (int i = 0; i < satMaskList.Count; i++)
            {
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        Satellite_PseudoRange[i, j] = Convert.ToInt32(chBits.Substring(bitindex, 22).PadLeft(32, chBits[bitindex]), 2);
                        bitindex += 22;
                    }
                    else
                    {
                        Satellite_PseudoRange[i, j] = 0;
                    }
                }

            }

            // The third pass reads a 4-bit value per occupied cell. A 4-character string needs no
            // padding.
            for (int i = 0; i < satMaskList.Count; i++)
            {
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        Satellite_PhaseRange_LockTime[i, j] = Convert.ToUInt16(chBits.Substring(bitindex, 4).PadLeft(4, '0'), 2);
                        bitindex += 4;
                    }
                    else
                    {
                        Satellite_PhaseRange_LockTime[i, j] = 0;
                    }
                }

            }

            for (int i = 0; i < satMaskList.Count; i++)
            {
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        // The fourth pass reads a single bit per occupied cell. It ends the 1083
                        // data block.
                        Signal_CNR[i, j] = Convert.ToUInt16(chBits.Substring(bitindex, 1).PadLeft(1, '0'), 2);
                        bitindex += 1;
                    }
                    else
                    {
                        Signal_CNR[i, j] = 0;
                    }
                }

            }

            #endregion

            #region  Decoded Satellite Observation 1083

            // Do some rudimentary processing to combine several MSM messages that make up an observation 
            GPStime observationTime = new GPStime();
            // nowTime supplies the GPS week, because the message carries only the day and the
            // milliseconds. In real-time mode nowTime comes from the system clock; otherwise it
            // comes from utcDataTime. Both are shifted three hours ahead before conversion.
            GPStime nowTime = new GPStime();
            if (isReal)
            {
                nowTime = new GPStime(DateTime.UtcNow.AddHours(3));
            }
            else
            {
                nowTime = new GPStime(utcDataTime.AddHours(3));
            }

            observationTime.Week = nowTime.Week;
            // For example, day 2 with 3,600,000 ms gives 2*86400 + 3600 = 176400 s.
            observationTime.Second = dayofweek * 24 * 60 * 60 + millisecond / 1000.0;
            // The three-hour offset is removed from both times after the week is taken from the
            // shifted clock. leapSeconds is then added to both, so they stay comparable.
            observationTime -= 3.0 * 60 * 60;
            nowTime -= 3.0 * 60 * 60;
        
            observationTime += leapSeconds;
            nowTime += leapSeconds;
            // handle week end
            if (isReal&&observationTime - nowTime > 302400)
            {
                // 302400 s is half of a 604800 s week. A gap larger than this means the
                // day/millisecond time belongs to the neighbouring week, so the week is moved
                // toward nowTime. This only happens in real-time mode.
                observationTime.Week--;
            }
            else if (isReal&&nowTime - observationTime > 302400)
            {
                observationTime.Week++;
            }

            // Only the seconds are compared, within 1 µs. A message with a new time discards
            // GLONASS records left from an earlier time before adding its own. The other
            // constellations' lists are not cleared here.
            if (Math.Abs(lastMsgTime_MSM3.Second - observationTime.Second) >= 1e-6)
            {
                listobs_MSM3_GLO.Clear();
                lastMsgTime_MSM3 = observationTime.Clone();
            }

            for (int i = 0;i< satMaskList.Count; i++)
            {
                // One record is made per masked satellite, and it is added even when none of its
                // cells yields a value. Prn is the 1-based position in the satellite mask.
                GlonassObsev satobs = new GlonassObsev();
                satobs.Prn = (short)satMaskList[i];
                
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    // Range in milliseconds is the Nms_GLO value for the PRN plus the 10-bit part
                    // at 2^-10 ms plus the 15-bit cell part at 2^-24 ms. Multiplying by the speed
                    // of light and dividing by 1000 converts milliseconds to metres.
                    double C = (Nms_GLO[satobs.Prn] + (SatelliteRange_Integer[i]) / Math.Pow(2, 10) + (SatelliteRange_Milliseconde[i, j]) / Math.Pow(2, 24)) * 2.99792458e+8 / 1000;
                    // The phase range uses the same coarse parts but takes the 22-bit cell value
                    // at 2^-29 ms. It is later divided by the carrier wavelength to give cycles.
                    double L = (Nms_GLO[satobs.Prn] + (SatelliteRange_Integer[i]) / Math.Pow(2, 10) + (Satellite_PseudoRange[i, j]) / Math.Pow(2, 29)) * 2.99792458e+8 / 1000;

                    // Cells where both fine values are zero are skipped. This covers every cell
                    // that was absent from the cell mask.
                    if (SatelliteRange_Milliseconde[i, j] != 0|| Satellite_PseudoRange[i, j]!=0)
                    {
                        // Signals matching gloSigMask[0] or [1] are treated as the first band.
                        // Those matching [2] or [3] are treated as the second band. Any other
                        // signal number is ignored.
                        if (signalMaskList[j] == gloSigMask[0] || signalMaskList[j] == gloSigMask[1])
                        {
                            // 16384 in absolute value can only come from the sign-extended
                            // minimum, -16384. The code zeroes C for it, and zeroes L for -2097152
                            // in the 22-bit field.
                            if (Math.Abs((int)SatelliteRange_Milliseconde[i, j]) == 16384)
                            {
                                C = 0;
                            }
                            if (Math.Abs(Satellite_PseudoRange[i, j]) == 2097152)
                            {
                                L = 0;
                            }

                            Channel ch = GetGLOCode(signalMaskList[j]);
                            // The wavelength depends on the satellite's frequency channel, looked
                            // up by PRN in GloFreqChannelMap. The first band-1 signal fills
                            // C1/L1/Ch1. Once C1 is nonzero, a further one fills P1/L1A/Ch1A, so a
                            // first signal whose C was zeroed leaves the primary slot open.
                            double GLOWavelengthL1 = GLO_WAVELENGTH_L1(GloFreqChannelMap[satobs.Prn]);
                            //first frequency of the same kind is for C and L
                            if (satobs.C1 != 0)
                            {
                                satobs.P1 = C;
                                satobs.L1A = L / GLOWavelengthL1;
                                satobs.Ch1A = ch;
                            }
                            else
                            {
                                satobs.C1 = C;
                                satobs.L1 = L / GLOWavelengthL1;
                                satobs.Ch1 = ch;
                            }
                        }
                        else if (signalMaskList[j] == gloSigMask[2] || signalMaskList[j] == gloSigMask[3])
                        {
                            if (Math.Abs((int)SatelliteRange_Milliseconde[i, j]) == 16384)
                            {
                                C = 0;
                            }
                            if (Math.Abs(Satellite_PseudoRange[i, j]) == 2097152)
                            {
                                L = 0;
                            }

                            // The second band mirrors the first. P2 is the primary slot here, and
                            // C2A/L2A/Ch2A take a further signal once P2 is nonzero.
                            Channel ch = GetGLOCode(signalMaskList[j]);
                            double GLOWavelengthL2 = GLO_WAVELENGTH_L2(GloFreqChannelMap[satobs.Prn]);
                            if (satobs.P2 != 0)
                            {
                                satobs.C2A = C;
                                satobs.L2A = L / GLOWavelengthL2;
                                satobs.Ch2A = ch;
                            }
                            else
                            {
                                satobs.P2 = C;
                                satobs.L2 = L / GLOWavelengthL2;
                                satobs.Ch2 = ch;
                            }
                        }
                    }

                  
                }
                // Records are kept in the instance list so that satellites from later messages
                // with the same time join the same epoch.
                listobs_MSM3_GLO.Add(satobs);
            }

            //list to Epoch
            if (isEndEpoch_MSM3)
            {

                // The epoch also picks up whatever the other decoders have stored in the MSM3 Cmp,
                // Gps and Gal lists. Each array is a snapshot taken before the lists are cleared
                // below.
                GnssEpoch_MSM3 = null;
                GnssEpoch_MSM3 = new EpochObserv();
                GnssEpoch_MSM3.EpochTime = observationTime.Clone();

                GnssEpoch_MSM3.Cmp.CmpObsevN = listobs_MSM3_CMP.ToArray();
                GnssEpoch_MSM3.Cmp.obsnum = listobs_MSM3_CMP.Count;
                GnssEpoch_MSM3.Cmp.Gpstime = observationTime.Clone();

                GnssEpoch_MSM3.Gps.GpsObsevN = listobs_MSM3_GPS.ToArray();
                GnssEpoch_MSM3.Gps.obsnum = listobs_MSM3_GPS.Count;
                GnssEpoch_MSM3.Gps.Gpstime = observationTime.Clone();

                GnssEpoch_MSM3.Glo.GlonassObsevN = listobs_MSM3_GLO.ToArray();
                GnssEpoch_MSM3.Glo.obsnum = listobs_MSM3_GLO.Count;
                // tk is the raw millisecond field expressed in seconds, without the offset or
                // leap-second adjustments used for EpochTime.
                GnssEpoch_MSM3.Glo.tk = millisecond / 1.0 / 1000.0;

                GnssEpoch_MSM3.Gal.GALObsevN = listobs_MSM3_GAL.ToArray();
                GnssEpoch_MSM3.Gal.obsnum = listobs_MSM3_GAL.Count;
                GnssEpoch_MSM3.Gal.Gpstime = observationTime.Clone();

                GNSSObservs.Add(GnssEpoch_MSM3);

               
                // All four lists are emptied after the snapshot, so the next message starts a new
                // epoch.
                listobs_MSM3_CMP.Clear();
                listobs_MSM3_GPS.Clear();
                listobs_MSM3_GLO.Clear();
                listobs_MSM3_GAL.Clear();

                // The flag is set here and never cleared in this code.
                _bIs_MSM3Finished = true;

            }
            #endregion
            // A return of 1 also covers messages that only added records without completing an
            // epoch.
            return 1;

        }
        //Glonass Full Pseudoranges and PhaseRanges plus CNR(Combination for GLONASS)
        public int DecodeRTCM32_1084Msg()
        {
            // 1084 shares the header, mask and cell-mask layout of 1083. It differs in the
            // satellite data, in one extra per-cell field, and in storing S values.
            string chBits = GetRawBitString(this._data, index + 3, this._MsgLength);
            int bitindex = 0;

            //Reference Station ID 
            short refStationID = Convert.ToInt16(chBits.Substring(bitindex, 12).PadLeft(12, '0'), 2);
            bitindex += 12;

            short timelatency = Convert.ToInt16(chBits.Substring(bitindex, 12).PadLeft(12, '0'), 2);
            bitindex += 12;

            Int32 dayofweek = Convert.ToInt32(chBits.Substring(bitindex, 3).PadLeft(30, '0'), 2);
            bitindex += 3;

            Int32 millisecond = Convert.ToInt32(chBits.Substring(bitindex, 27).PadLeft(30, '0'), 2);
            bitindex += 27;

            UInt16 MoreMessages = Convert.ToUInt16(chBits.Substring(bitindex, 1).PadLeft(16, '0'), 2);
            bitindex += 1;
            //是否是最后一帧 0表示最后一帧，1表示还有后续。
            if (MoreMessages == 1)
            {
                // As in 1083, this flag is updated before the mask check can return -1.
                isEndEpoch_MSM4 = false;
            }
            else
            {
                isEndEpoch_MSM4 = true;
            }

            //Same Value between One Data 
            UInt16 msgMultipleBit = Convert.ToUInt16(chBits.Substring(bitindex, 3).PadLeft(16, '0'), 2);
            bitindex += 3;

            UInt16 clockSteering = Convert.ToUInt16(chBits.Substring(bitindex, 7).PadLeft(16, '0'), 2);
            bitindex += 7;

            UInt16 AntennaDescriptor = Convert.ToUInt16(chBits.Substring(bitindex, 2).PadLeft(16, '0'), 2);
            bitindex += 2;
            UInt16 AntennaSetupID = Convert.ToUInt16(chBits.Substring(bitindex, 2).PadLeft(16, '0'), 2);
            bitindex += 2;

            UInt16 satNumberinMask = Convert.ToUInt16(chBits.Substring(bitindex, 1).PadLeft(16, '0'), 2);
            bitindex += 1;
            UInt16 signalsNumberinMask = Convert.ToUInt16(chBits.Substring(bitindex, 3).PadLeft(16, '0'), 2);
            bitindex += 3;


            UInt64 satellitesMask = Convert.ToUInt64(chBits.Substring(bitindex, 64).PadLeft(64, '0'), 2);
            bitindex += 64;

            UInt32 signalMask = Convert.ToUInt32(chBits.Substring(bitindex, 32).PadLeft(32, '0'), 2);
            bitindex += 32;

            // The mask bits are expanded MSB-first into 1-based numbers, exactly as in 1083.
            List<int> satMaskList = new List<int>();
            int k = 0;
            for (int j = 0; j < 64; j++)
            {
                k = j + 1;
                uint i = (uint)(satellitesMask << j >> 63) & 0x01U;
                if (i == 1)
                {
                    satMaskList.Add(k);
                }

            }

            int n = 0;
            List<int> signalMaskList = new List<int>();
            for (int j = 0; j < 32; j++)
            {
                n = j + 1;
                uint i = (signalMask << j >> 31) & 0x01U;
                if (i == 1)
                {
                    signalMaskList.Add(n);
                }

            }


            #region Cell Mask

            // The same 1..64 cell limit applies here. A failing message returns -1 and leaves the
            // MSM4 lists unchanged.
            int cellvalueLenght = signalMaskList.Count * satMaskList.Count;

            if (cellvalueLenght <= 0 || cellvalueLenght > 64)
            {
                return -1;
            }

            UInt64 cell_mask = Convert.ToUInt64(chBits.Substring(bitindex, cellvalueLenght).PadLeft(64, '0'), 2);
            bitindex += cellvalueLenght;
            #endregion

            #region GLONASS Satellite 1084

            // Two per-satellite passes come first, an 8-bit field and then a 10-bit field. Five
            // per-cell passes follow, and they must stay in this order for bitindex to line up.
            UInt16[] SatelliteRange_Integer = new UInt16[satMaskList.Count];
            UInt16[] SatelliteRange_Milliseconde = new UInt16[satMaskList.Count];
            Int16[,] SatelliteRange_MillisecondeDelta = new Int16[satMaskList.Count, signalMaskList.Count];
            Int32[,] Satellite_PseudoRange_DeltaRange = new Int32[satMaskList.Count, signalMaskList.Count];
            UInt16[,] Satellite_PhaseRange_DeltaRange = new UInt16[satMaskList.Count, signalMaskList.Count];
            UInt16[,] Satellite_LockTime_Indicator = new UInt16[satMaskList.Count, signalMaskList.Count];
            UInt16[,] Satellite_HalfCycleAmbiguity_Indicator = new UInt16[satMaskList.Count, signalMaskList.Count];
            for (int i = 0; i < satMaskList.Count; i++)
            {
                // The 8-bit value per satellite is used directly as whole milliseconds in the
                // range sum. No lookup table is involved here, unlike 1083.
                SatelliteRange_Integer[i] = Convert.ToUInt16(chBits.Substring(bitindex, 8).PadLeft(16, '0'), 2);
                bitindex += 8;
            }
            for (int i = 0; i < satMaskList.Count; i++)
            {
                // The 10-bit value per satellite is the fraction of a millisecond, scaled by
                // 2^-10.
                SatelliteRange_Milliseconde[i] = Convert.ToUInt16(chBits.Substring(bitindex, 10).PadLeft(16, '0'), 2);
                bitindex += 10;
            }

            for (int i = 0; i < satMaskList.Count; i++)
            {
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        // These are 15-bit signed cell values, sign-extended by padding with their
                        // first bit. For example, -16384 marks an empty value later.
                        SatelliteRange_MillisecondeDelta[i, j] = Convert.ToInt16(chBits.Substring(bitindex, 15).PadLeft(16, chBits[bitindex]), 2);
                        bitindex += 15;
                    }
                    else
                    {
                        SatelliteRange_MillisecondeDelta[i, j] =0;
                    }
                }

            }
            for (int i = 0; i < satMaskList.Count; i++)
            {
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        // These are 22-bit signed cell values, sign-extended to Int32. -2097152
                        // marks an empty value later.
                        Satellite_PseudoRange_DeltaRange[i, j] = Convert.ToInt32(chBits.Substring(bitindex, 22).PadLeft(32, chBits[bitindex]), 2);
                        bitindex += 22;
                    }
                    else
                    {
                        Satellite_PseudoRange_DeltaRange[i, j] = 0;
                    }
                }

            }

            for (int i = 0; i < satMaskList.Count; i++)
            {
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        // The third cell pass reads 4 bits per occupied cell, padded to 16 zeros.
                        Satellite_PhaseRange_DeltaRange[i, j] = Convert.ToUInt16(chBits.Substring(bitindex, 4).PadLeft(16, '0'), 2);
                        bitindex += 4;
                    }
                    else
                    {
                        Satellite_PhaseRange_DeltaRange[i, j] = 0;
                    }
                }

            }

            for (int i = 0; i < satMaskList.Count; i++)
            {
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        // The fourth cell pass reads 1 bit per occupied cell.
                        Satellite_LockTime_Indicator[i, j] = Convert.ToUInt16(chBits.Substring(bitindex, 1).PadLeft(16, '0'), 2);
                        bitindex += 1;
                    }
                    else
                    {
                        Satellite_LockTime_Indicator[i, j] = 0;
                    }
                }

            }

            for (int i = 0; i < satMaskList.Count; i++)
            {
                var cell_mask_1item = cell_mask << i * signalMaskList.Count >> (cellvalueLenght - signalMaskList.Count);
                for (int j = 0; j < signalMaskList.Count; j++)
                {
                    ulong tempV = 0;
                    tempV = cell_mask_1item << (64 - signalMaskList.Count + j) >> 63;
                    if (tempV == 1)
                    {
                        // The fifth cell pass reads 6 bits per occupied cell. These values are
                        // stored as S1/S2 below.
                        Satellite_HalfCycleAmbiguity_Indicator[i, j] = Convert.ToUInt16(chBits.Substring(bitindex, 6).PadLeft(16, '0'), 2);
                        bitindex += 6;
                    }
                    else
                    {
                        Satellite_HalfCycleAmbiguity_Indicator[i, j] = 0;
                    }
                }

            }
          

            #endregion

            #region  Decoded Satellite Observation 1084

            // Do some rudimentary processing to combine several MSM messages that make up an observation 
            GPStime observationTime = new GPStime();
            // The week and time are rebuilt exactly as in 1083: a clock shifted three hours ahead,
            // the offset removed, leap seconds added, and the week corrected by half-week
            // comparisons in real-time mode only.
            GPStime nowTime = new GPStime();
            if (isReal)
            {
                nowTime = new GPStime(DateTime.UtcNow.AddHours(3));
            }
            else
            {
                nowTime = new GPStime(utcDataTime.AddHours(3));
            }
            observationTime.Week = nowTime.Week;
            observationTime.Second = dayofweek * 24 * 60 * 60 + millisecond / 1000.0;
            observationTime -= 3.0 * 60 * 60;
            nowTime -= 3.0 * 60 * 60;

            observationTime += leapSeconds;
            nowTime += leapSeconds;
            // handle week end
            if (isReal && observationTime - nowTime > 302400)
            {
                observationTime.Week--;
            }
            else if (isReal && nowTime - observationTime > 302400)
            {
                observationTime.Week++;
            }
            // A change of more than 1 µs in seconds discards pending MSM4 GLONASS records and
            // remembers the new time.
            if (Math.Abs(lastMsgTime_MSM4.Second - observationTime.Second) >= 1e-6)
            {
                listobs_MSM4_GLO.Clear();
                lastMsgTime_MSM4 = observationTime.Clone();
            }
                // Each masked satellite gets one record, and the record is added even if it ends
                // up with no values.
                for (int i = 0; i < satMaskList.Count; i++)
                {
                    GlonassObsev satobs = new GlonassObsev();
                    satobs.Prn = (short)satMaskList[i];
                    for (int j = 0; j < signalMaskList.Count; j++)
                    {
                        // For example, an 8-bit value of 70 and a 10-bit value of 512 give 70.5
                        // ms. With a zero fine part, 70.5 * 299792.458 gives about 21,135,368.3 m.
                        double C = ((SatelliteRange_Integer[i]) + (SatelliteRange_Milliseconde[i]) / Math.Pow(2, 10) + (SatelliteRange_MillisecondeDelta[i, j]) / Math.Pow(2, 24)) * 2.99792458e+8 / 1000;
                        double L = ((SatelliteRange_Integer[i]) + ((SatelliteRange_Milliseconde[i]) / Math.Pow(2, 10)) + ((Satellite_PseudoRange_DeltaRange[i, j]) / Math.Pow(2, 29))) * 2.99792458e+8 / 1000;
                        // S is read even for empty cells, but it is stored only when the cell
                        // passes the check below.
                        UInt16 S = Satellite_HalfCycleAmbiguity_Indicator[i, j];
                        // Only cells with a nonzero fine range or phase value are stored. Zero
                        // values come from cells missing in the cell mask.
                        if (SatelliteRange_MillisecondeDelta[i, j] != 0 || Satellite_PseudoRange_DeltaRange[i, j] != 0)
                        {
                            if (signalMaskList[j] == gloSigMask[0] || signalMaskList[j] == gloSigMask[1])
                            {
                                if (Math.Abs((int)SatelliteRange_MillisecondeDelta[i, j]) == 16384)
                                {
                                    C = 0;
                                }
                                if (Math.Abs(Satellite_PseudoRange_DeltaRange[i, j]) == 2097152)
                                {
                                    L = 0;
                                }

                                Channel ch = GetGLOCode(signalMaskList[j]);
                                // Slot choice follows 1083: the first band-1 signal fills
                                // C1/L1/S1/Ch1, and a later one fills the A slots once C1 is
                                // nonzero. Phase is converted to cycles with the satellite's
                                // channel wavelength.
                                double GLOWavelengthL1 = GLO_WAVELENGTH_L1(GloFreqChannelMap[satobs.Prn]);
                                //first frequency of the same kind is for C and L
                                if (satobs.C1 != 0)
                                {
                                    satobs.P1 = C;
                                    satobs.L1A = L / GLOWavelengthL1;
                                    satobs.S1A = S;
                                    satobs.Ch1A = ch;
                                }
                                else
                                {
                                    satobs.C1 = C;
                                    satobs.L1 = L / GLOWavelengthL1;
                                    satobs.S1 = S;
                                    satobs.Ch1 = ch;
                                }
                            }
                            else if (signalMaskList[j] == gloSigMask[2] || signalMaskList[j] == gloSigMask[3])
                            {
                                if (Math.Abs((int)SatelliteRange_MillisecondeDelta[i, j]) == 16384)
                                {
                                    C = 0;
                                }
                                if (Math.Abs(Satellite_PseudoRange_DeltaRange[i, j]) == 2097152)
                                {
                                    L = 0;
                                }

                                // In the second band, P2 marks the primary slot. C2A/L2A/S2A/Ch2A
                                // take a further signal.
                                Channel ch = GetGLOCode(signalMaskList[j]);
                                double GLOWavelengthL2 = GLO_WAVELENGTH_L2(GloFreqChannelMap[satobs.Prn]);
                                if (satobs.P2 != 0)
                                {
                                    satobs.C2A = C;
                                    satobs.L2A = L / GLOWavelengthL2;
                                    satobs.S2A = S;
                                    satobs.Ch2A = ch;
                                }
                                else
                                {
                                    satobs.P2 = C;
                                    satobs.L2 = L / GLOWavelengthL2;
                                    satobs.S2 = S;
                                    satobs.Ch2 = ch;
                                }
                            }
                        }

                    }
                // Records are appended to the MSM4 list, which survives across calls until the
                // epoch is closed.
                listobs_MSM4_GLO.Add(satobs);
            }
            //list to Epoch
            if (isEndEpoch_MSM4)
            {
                // Closing the epoch snapshots the MSM4 lists of all four constellations into a
                // fresh EpochObserv and appends it to GNSSObservs.
                GnssEpoch_MSM4 = null;
                GnssEpoch_MSM4 = new EpochObserv();
                GnssEpoch_MSM4.EpochTime = observationTime.Clone();

                GnssEpoch_MSM4.Cmp.CmpObsevN = listobs_MSM4_CMP.ToArray();
                GnssEpoch_MSM4.Cmp.obsnum = listobs_MSM4_CMP.Count;
                GnssEpoch_MSM4.Cmp.Gpstime = observationTime.Clone();

                GnssEpoch_MSM4.Gps.GpsObsevN = listobs_MSM4_GPS.ToArray();
                GnssEpoch_MSM4.Gps.obsnum = listobs_MSM4_GPS.Count;
                GnssEpoch_MSM4.Gps.Gpstime = observationTime.Clone();

                GnssEpoch_MSM4.Glo.GlonassObsevN = listobs_MSM4_GLO.ToArray();
                GnssEpoch_MSM4.Glo.obsnum = listobs_MSM4_GLO.Count;
                // tk is the millisecond field in seconds. The Glo part gets no Gpstime here,
                // unlike Cmp, Gps and Gal.
                GnssEpoch_MSM4.Glo.tk = millisecond / 1.0 / 1000.0;
               
                GnssEpoch_MSM4.Gal.GALObsevN = listobs_MSM4_GAL.ToArray();
                GnssEpoch_MSM4.Gal.obsnum = listobs_MSM4_GAL.Count;
                GnssEpoch_MSM4.Gal.Gpstime = observationTime.Clone();

                GNSSObservs.Add(GnssEpoch_MSM4);

                // Clearing after ToArray leaves the stored epoch's arrays untouched and starts
                // collection for the next epoch.
                listobs_MSM4_CMP.Clear();
                listobs_MSM4_GPS.Clear();
                listobs_MSM4_GLO.Clear();
                listobs_MSM4_GAL.Clear();

                _bIs_MSM4Finished = true;

            }
            #endregion

            // 1 is returned for every message whose cell mask was valid, whether or not it closed
            // an epoch.
            return 1;

        }

    }
}
