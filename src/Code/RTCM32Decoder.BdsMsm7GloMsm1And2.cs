/*
 * Decodes three RTCM 3 Multiple Signal Messages from the current frame into per-satellite
 * observation objects: 1127 (BeiDou pseudorange, phase, Doppler and CNR), 1081 (GLONASS
 * pseudorange only) and 1082 (GLONASS phase only). Each method turns the frame into a bit string
 * and walks it with a running cursor. It reads the header, the satellite, signal and cell masks,
 * and the per-satellite and per-cell field blocks, in message order. It then builds the epoch time
 * from the message time and a wall-clock or playback reference. Observations collect in per-family
 * lists held as fields (MSM7, MSM1, MSM2). When the time's second changes, that family's list for
 * the decoded constellation is cleared. When the header says no further message of the epoch
 * follows, the family's lists are packed into an EpochObserv, appended to GNSSObservs, and the
 * family's finished flag is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using GPSData;

namespace Code
{
    /// <summary>
    /// 解析RTCM32
    /// </summary>
    public partial class RTCM32Decoder
    {
        /// <summary>
        /// Returns -1 when the satellite × signal cell count is 0 or above 64, and 1 otherwise.
        /// Before returning, it updates isEndEpoch_MSM7, lastMsgTime_MSM7 and the MSM7 lists, and
        /// may append one epoch to GNSSObservs.
        /// </summary>
        public int DecodeRTCM32_1127Msg()
        {
            // The body is read as a string of '0'/'1' characters starting 3 bytes after index.
            // Every field is cut out with Substring at startIndex, and startIndex then moves by
            // that field's width, so the reads must stay in exactly this order. A frame shorter
            // than the masks claim makes Substring throw, and nothing here catches it.
            string summedBits = GetRawBitString(_data, index + 3, _MsgLength);
            int startIndex = 0;
            // The message number and station ID are parsed only to move the cursor past them;
            // their values are discarded.
            Convert.ToUInt16(summedBits.Substring(startIndex, 12).PadLeft(16, '0'), 2);// 1127
            startIndex = startIndex + 12;

            Convert.ToUInt16(summedBits.Substring(startIndex, 12).PadLeft(16, '0'), 2);//基准站ID
            startIndex = startIndex + 12;

            // Milliseconds of week in 30 bits; divided by 1000 when the epoch time is built.
            uint tow_MSM7 = Convert.ToUInt32(summedBits.Substring(startIndex, 30).PadLeft(32, '0'), 2);//毫秒
            startIndex = startIndex + 30;

            UInt16 mutil_msg = Convert.ToUInt16(summedBits.Substring(startIndex, 1).PadLeft(16, '0'), 2);//为1时后面还有同一历元的电文，为0时是最后一个电文
            startIndex = startIndex + 1;

            // isEndEpoch_MSM7 is a field, so the flag survives to the publish step at the end of
            // this method.
            if (mutil_msg == 1)
            {
                isEndEpoch_MSM7 = false;
            }
            else
            {
                isEndEpoch_MSM7 = true;
            }

            // These six header fields of 3, 7, 2, 2, 1 and 3 bits (18 bits in all) are skipped the
            // same way; only their widths matter here.
            Convert.ToUInt16(summedBits.Substring(startIndex, 3).PadLeft(16, '0'), 2);
            startIndex = startIndex + 3;

            Convert.ToUInt16(summedBits.Substring(startIndex, 7).PadLeft(16, '0'), 2);
            startIndex = startIndex + 7;

            Convert.ToUInt16(summedBits.Substring(startIndex, 2).PadLeft(16, '0'), 2);
            startIndex = startIndex + 2;

            Convert.ToUInt16(summedBits.Substring(startIndex, 2).PadLeft(16, '0'), 2);
            startIndex = startIndex + 2;

            Convert.ToUInt16(summedBits.Substring(startIndex, 1).PadLeft(16, '0'), 2);
            startIndex = startIndex + 1;

            Convert.ToUInt16(summedBits.Substring(startIndex, 3).PadLeft(16, '0'), 2);
            startIndex = startIndex + 3;

            // Bit i of the satellite mask, counted from the most significant end, marks satellite
            // i + 1.
            ulong SatelliteMask = Convert.ToUInt64(summedBits.Substring(startIndex, 64).PadLeft(64, '0'), 2);
            startIndex = startIndex + 64;

            // The signal mask uses the same ordering: bit i from the top stands for signal ID i +
            // 1.
            uint SignalMask = Convert.ToUInt32(summedBits.Substring(startIndex, 32).PadLeft(32, '0'), 2);
            startIndex = startIndex + 32;

            List<int> sno = new List<int>();
            int SatelNumber = 0;
            uint isetMask;
            for (int i = 0; i < 64; i++)
            {
                SatelNumber = i + 1;
                // Shifting left by i moves bit i from the top into bit 63, and shifting right by
                // 63 brings it down to bit 0. For example, mask 0xA000000000000000 yields
                // satellites 1 and 3, in ascending order.
                isetMask = (uint)((SatelliteMask << i) >> 63) & 0x01;
                if (isetMask == 1)
                {
                    sno.Add(SatelNumber);
                }
            }
            int SignalID = 0;
            List<int> sig = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                SignalID = i + 1;
                // uint shifts are logical, so the same top-down walk works on 32 bits. For
                // example, SignalMask 0x60000000 gives signal IDs 2 and 3.
                isetMask = ((SignalMask << i) >> 31) & 0x01;
                if (isetMask == 1)
                {
                    sig.Add(SignalID);

                }
            }

            // Nsat is the number of cells and also the width of the cell mask that follows. Zero
            // cells leaves nothing to decode, and more than 64 would not fit the ulong used for
            // the mask, so both cases return -1 before any cell data is read.
            int Nsat = sno.Count * sig.Count;
            if (Nsat <= 0 || Nsat > 64)
            {
                return -1;
            }

            // The cell mask sits right-aligned in cell_MASK, row-major. Each satellite in sno
            // order has one row of sig.Count bits, and the first cell is the highest of the Nsat
            // bits.
            ulong cell_MASK = Convert.ToUInt64(summedBits.Substring(startIndex, Nsat).PadLeft(64, '0'), 2);
            startIndex = startIndex + Nsat;

            //Step3   求解 DF397,DF398

            UInt16[] Rough_Range_Int_ms_Vaule = new UInt16[sno.Count];
            // Per-satellite fields get one entry per set satellite bit. Per-cell fields get a
            // [satellite index, signal index] grid, indexed by list position rather than PRN or
            // signal ID; an entry stays 0 where its cell bit is clear.
            UInt16[] Rough_Range_Mudulo_ms = new UInt16[sno.Count];
            Int16[] Rough_PhaseRangeRate_Vaule = new Int16[sno.Count];
            UInt16[] Extended_Satellite_info_Vaule = new UInt16[sno.Count];

            int[,] Fine_Pseudorange_Vaule = new int[sno.Count, sig.Count];
            int[,] Fine_PhaseRange_Vaule = new int[sno.Count, sig.Count];
            UInt16[,] Finephaserange_lock_Time = new UInt16[sno.Count, sig.Count];
            UInt16[,] Half_Cycle_Ambiguity = new UInt16[sno.Count, sig.Count];
            UInt16[,] Carrier_Noise_Ratio = new UInt16[sno.Count, sig.Count];
            Int16[,] Finephaserate_Value = new Int16[sno.Count, sig.Count];


            // Satellite data comes field by field: all 8-bit integer-millisecond values, then all
            // 4-bit extended info values, then all 10-bit fractions, then all 14-bit rough rates.
            // Changing the loop order would misread every later field.
            for (int X = 0; X < sno.Count; X++)
            {
                Rough_Range_Int_ms_Vaule[X] = Convert.ToUInt16(summedBits.Substring(startIndex, 8).PadLeft(16, '0'), 2);
                startIndex = startIndex + 8;
            }
            for (int X = 0; X < sno.Count; X++)
            {
                Extended_Satellite_info_Vaule[X] = Convert.ToUInt16(summedBits.Substring(startIndex, 4).PadLeft(16, '0'), 2);
                startIndex = startIndex + 4;
            }
            for (int X = 0; X < sno.Count; X++)
            {
                Rough_Range_Mudulo_ms[X] = Convert.ToUInt16(summedBits.Substring(startIndex, 10).PadLeft(16, '0'), 2);
                startIndex = startIndex + 10;
            }

            for (int X = 0; X < sno.Count; X++)
            {
                // Signed 14-bit field. Padding with the field's own first bit sign-extends it, so
                // '1' followed by thirteen '0's becomes -8192 in the Int16.
                Rough_PhaseRangeRate_Vaule[X] = Convert.ToInt16(summedBits.Substring(startIndex, 14).PadLeft(16, summedBits[startIndex]), 2);
                startIndex = startIndex + 14;
            }

            //Step5 
            /*
            先根据卫星数量md_sat进行判断
            判断mdcell_mask的行数
            */

            for (int X = 0; X < sno.Count; X++)
            {
                // Moves row X of the cell mask into the low sig.Count bits; earlier rows stay
                // above it and later rows are shifted out to the right. Example with 2 satellites,
                // 3 signals and cell bits 101011 (Nsat 6): X = 0 gives 101, and X = 1 gives
                // 101011, whose low three bits 011 are row 1.
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;
                    // Shifting left by 64 - sig.Count + Y puts bit (sig.Count - 1 - Y) of row_mask
                    // at the top and drops everything above the row. Y = 0 therefore tests the
                    // row's first cell; for row 011 the results are 0, 1, 1.
                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;
                    if (bit_1_0 == 1)
                    {
                        // Only cells whose bit is set carry data, so the cursor advances only in
                        // this branch. The signed 20-bit value is sign-extended to 32 bits by
                        // padding with its first bit.
                        Fine_Pseudorange_Vaule[X, Y] = (int)Convert.ToInt32(summedBits.Substring(startIndex, 20).PadLeft(32, summedBits[startIndex]), 2);//DF405为20个bit
                        startIndex = startIndex + 20;
                    }
                    else
                    {
                        Fine_Pseudorange_Vaule[X, Y] = 0;
                    }
                }
            }
            // The fine phase block for all cells follows the whole pseudorange block. Each block
            // repeats the same mask walk, so cells are visited in the same order every time.
            for (int X = 0; X < sno.Count; X++)
            {
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;
                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;
                    if (bit_1_0 == 1)
                    {
                        // Signed 24-bit fine phase range, sign-extended the same way.
                        Fine_PhaseRange_Vaule[X, Y] = (int)Convert.ToInt32(summedBits.Substring(startIndex, 24).PadLeft(32, summedBits[startIndex]), 2);
                        startIndex = startIndex + 24;
                    }
                    else
                    {
                        Fine_PhaseRange_Vaule[X, Y] = 0;
                    }
                }

            }
            // The 10-bit lock times here and the 1-bit half-cycle flags below are read so that
            // startIndex reaches the CNR and fine-rate blocks at the right bit.
            for (int X = 0; X < sno.Count; X++)
            {
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;
                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;
                    if (bit_1_0 == 1)//finePRLI_PRLI为pr_lock
                    {
                        Finephaserange_lock_Time[X, Y] = Convert.ToUInt16(summedBits.Substring(startIndex, 10).PadLeft(16, '0'), 2);
                        startIndex = startIndex + 10;
                    }
                    else
                    {
                        Finephaserange_lock_Time[X, Y] = 0;
                    }
                }
            }
            for (int X = 0; X < sno.Count; X++)
            {
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;
                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;
                    if (bit_1_0 == 1)
                    {
                        Half_Cycle_Ambiguity[X, Y] = Convert.ToUInt16(summedBits.Substring(startIndex, 1).PadLeft(16, '0'), 2);
                        startIndex = startIndex + 1;
                    }
                    else
                    {
                        Half_Cycle_Ambiguity[X, Y] = 0;
                    }
                }

            }
            for (int X = 0; X < sno.Count; X++)
            {
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;
                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;
                    if (bit_1_0 == 1)//CNR 信号强度
                    {
                        // 10-bit unsigned CNR, later divided by 16, so a raw 720 becomes 45.0.
                        Carrier_Noise_Ratio[X, Y] = Convert.ToUInt16(summedBits.Substring(startIndex, 10).PadLeft(16, '0'), 2);
                        startIndex = startIndex + 10;
                    }
                    else
                    {
                        Carrier_Noise_Ratio[X, Y] = 0;
                    }
                }
            }

            //下面一行是finephaserate
            for (int X = 0; X < sno.Count; X++)
            {
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;
                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;
                    if (bit_1_0 == 1)//finephaserate
                    {
                        // Signed 15-bit fine rate, sign-extended into an Int16 and later scaled by
                        // 0.0001 when it is combined with the rough rate.
                        Finephaserate_Value[X, Y] = Convert.ToInt16(summedBits.Substring(startIndex, 15).PadLeft(16, summedBits[startIndex]), 2);
                        startIndex = startIndex + 15;
                    }
                    else
                    {
                        Finephaserate_Value[X, Y] = 0;
                    }
                }
            }

            // The week comes from a reference clock: the current UTC in real-time mode or
            // utcDataTime otherwise, each shifted by leapSeconds. The second of week comes from
            // the message.
            GPStime tAtomicTime = new GPStime();
            GPStime utcTime = new GPStime();
            if (isReal)
            {
                utcTime = new GPStime(DateTime.UtcNow.AddSeconds(leapSeconds)); //GPS时与UTC时
            }
            else
            {
                utcTime = new GPStime(utcDataTime.AddSeconds(leapSeconds)); //GPS时与UTC时
            }

            tAtomicTime.Week = utcTime.Week;
            // For example, tow_MSM7 345600500 gives 345600.5 s, before the 14 s added on the next
            // line.
            tAtomicTime.Second = tow_MSM7 / 1000.0;
            tAtomicTime = tAtomicTime + 14;
            //以下判断实时消警秒跨越
            if (isReal && tAtomicTime - utcTime > 604800 * 0.5)
            {
                // Real-time only. If the decoded time is more than half a week (302400 s) from the
                // reference, it belongs to the neighbouring week. For example, a reference early
                // in week W with a decoded second near 604790 differs by almost a full week, so
                // the week becomes W - 1. Playback times are taken as decoded.
                tAtomicTime.Week = tAtomicTime.Week - 1;
            }
            else if (isReal && utcTime - tAtomicTime > 604800 * 0.5)
            {
                tAtomicTime.Week = tAtomicTime.Week + 1;
            }

            //计算时间与上一个时刻时间是否相同
            if (Math.Abs(lastMsgTime_MSM7.Second - tAtomicTime.Second) >= 1e-6)
            {
                // A change of 1e-6 s or more in the second of week marks a new epoch. BeiDou
                // observations left from an earlier epoch are dropped, and the new time is
                // remembered. Only the Second fields are compared, not the weeks.
                listobs_MSM7_CMP.Clear();
                lastMsgTime_MSM7 = tAtomicTime.Clone();
            }

            //先发送卫星观测值
            for (int X = 0; X < sno.Count; X++)
            {

                // One CmpObsev is built per satellite in the mask; that satellite's signals fill
                // its band fields.
                CmpObsev observBds = new CmpObsev();
                observBds.Prn = (short)sno[X];

                for (int Y = 0; Y < sig.Count; Y++)
                {
                    // Pseudorange in metres is integer ms + fraction/1024 + fine/2^29 ms, times c,
                    // divided by 1000 to turn ms into s. For example, 70 ms with fraction 512 and
                    // fine 0 gives 70.5 ms, about 21135368.3 m.
                    double pseudoRange = ((Rough_Range_Int_ms_Vaule[X] + Rough_Range_Mudulo_ms[X] / Math.Pow(2, 10) + Fine_Pseudorange_Vaule[X, Y] / Math.Pow(2, 29)) * 2.99792458e8) / 1000.0;

                    // Phase range uses the same rough terms, with the 24-bit fine value at 2^-31
                    // ms resolution.
                    double phaseRange = (Rough_Range_Int_ms_Vaule[X] + Rough_Range_Mudulo_ms[X] / Math.Pow(2, 10) + Fine_PhaseRange_Vaule[X, Y] / Math.Pow(2, 31)) * 2.99792458e8 / 1000.0;

                    double iSnr = Carrier_Noise_Ratio[X, Y] / 16.0;

                    // The rough rate in m/s is combined with the fine rate × 0.0001 m/s and negated.
                    // Dividing by the carrier wavelength below turns it into Doppler in cycles per
                    // second.
                    double radialVelocity = -(Rough_PhaseRangeRate_Vaule[X] + Finephaserate_Value[X, Y] * 0.0001);

                    //剔除模糊伪距值很大和模糊的相位值都为0
                    if (Fine_Pseudorange_Vaule[X, Y] != 0 || Fine_PhaseRange_Vaule[X, Y] != 0)
                    {
                        // The check above skips cells whose fine pseudorange and fine phase are
                        // both 0, which includes every cell absent from the mask. Signal IDs are
                        // matched against bdSigMask entries 0-2, 3-5 and 6-8 to choose the band;
                        // IDs outside those nine are ignored.
                        if (sig[Y] == bdSigMask[0] || sig[Y] == bdSigMask[1] || sig[Y] == bdSigMask[2])
                        {

                            //剔除伪距很大
                            if (Math.Abs(Fine_Pseudorange_Vaule[X, Y]) == 524288)
                            {
                                // Only -524288, the most negative 20-bit value, has this
                                // magnitude, and that pseudorange is replaced by 0.
                                pseudoRange = 0;
                            }
                            //剔除相偏很大情况
                            if (Math.Abs(Fine_PhaseRange_Vaule[X, Y]) == 8388608)
                            {
                                // Likewise, only -8388608, the most negative 24-bit value, matches
                                // here, and its phase range becomes 0.
                                phaseRange = 0;
                            }

                            Channel QpsSignalType = GetBDSCode(sig[Y]);

                            // The first signal of band 1 fills C1, L1, S1 and Ch1. A later one,
                            // recognised by a non-zero C1, fills P1 and the A fields. D1 is
                            // written in both branches, so the last matching signal decides it.
                            if (observBds.C1 != 0)
                            {
                                observBds.P1 = pseudoRange;
                                observBds.L1A = phaseRange / BaseData.cl1;
                                observBds.S1A = iSnr;
                                observBds.Ch1A = QpsSignalType;
                                observBds.D1 = radialVelocity / BaseData.cl1;
                            }
                            else
                            {
                                observBds.C1 = pseudoRange;
                                observBds.L1 = phaseRange / BaseData.cl1;
                                observBds.S1 = iSnr;
                                observBds.Ch1 = QpsSignalType;
                                observBds.D1 = radialVelocity / BaseData.cl1;
                            }
                        }
                        else if (sig[Y] == bdSigMask[3] || sig[Y] == bdSigMask[4] || sig[Y] == bdSigMask[5])
                        {
                            //剔除伪距很大
                            if (Math.Abs(Fine_Pseudorange_Vaule[X, Y]) == 524288)
                            {
                                pseudoRange = 0;
                            }
                            //剔除相偏很大情况
                            if (Math.Abs(Fine_PhaseRange_Vaule[X, Y]) == 8388608)
                            {
                                phaseRange = 0;
                            }
                            Channel QpsSignalType = GetBDSCode(sig[Y]);

                            // Band 5 tests P5 to choose between the first slot and the
                            // P5A/L5A/S5A/Ch5A slot; D5 again takes the last signal.
                            if (observBds.P5 != 0)
                            {
                                observBds.P5A = pseudoRange;
                                observBds.L5A = phaseRange / BaseData.cl5;
                                observBds.S5A = iSnr;

                                observBds.Ch5A = QpsSignalType;

                                observBds.D5 = radialVelocity / BaseData.cl5;

                            }
                            else
                            {
                                observBds.P5 = pseudoRange;
                                observBds.L5 = phaseRange / BaseData.cl5;
                                observBds.S5 = iSnr;

                                observBds.Ch5 = QpsSignalType;

                                observBds.D5 = radialVelocity / BaseData.cl5;

                            }
                        }
                        else if (sig[Y] == bdSigMask[6] || sig[Y] == bdSigMask[7] || sig[Y] == bdSigMask[8])
                        {
                            //剔除伪距很大
                            if (Math.Abs(Fine_Pseudorange_Vaule[X, Y]) == 524288)
                            {
                                pseudoRange = 0;
                            }
                            //剔除相偏很大情况
                            if (Math.Abs(Fine_PhaseRange_Vaule[X, Y]) == 8388608)
                            {
                                phaseRange = 0;
                            }
                            Channel QpsSignalType = GetBDSCode(sig[Y]);

                            // Band 2 tests P2. A second signal's pseudorange goes to C2A, and its
                            // phase, CNR and code go to the A fields.
                            if (observBds.P2 != 0)
                            {
                                observBds.C2A = pseudoRange;
                                observBds.L2A = phaseRange / BaseData.cl2;
                                observBds.S2A = iSnr;

                                observBds.Ch2A = QpsSignalType;

                                observBds.D2 = radialVelocity / BaseData.cl2;
                            }
                            else
                            {
                                observBds.P2 = pseudoRange;
                                observBds.L2 = phaseRange / BaseData.cl2;
                                observBds.S2 = iSnr;

                                observBds.Ch2 = QpsSignalType;

                                observBds.D2 = radialVelocity / BaseData.cl2;
                            }
                        }
                    }
                }

                // The satellite is added even when none of its signals matched a band; its fields
                // then keep their defaults.
                listobs_MSM7_CMP.Add(observBds);

            }


            //发送消息解算 
            if (isEndEpoch_MSM7)
            {
                // Last message of the epoch: the MSM7 lists are copied into a new EpochObserv
                // stamped with tAtomicTime.
                GnssEpoch_MSM7 = null;
                GnssEpoch_MSM7 = new EpochObserv();
                GnssEpoch_MSM7.EpochTime = tAtomicTime.Clone();
                GnssEpoch_MSM7.Cmp.CmpObsevN = listobs_MSM7_CMP.ToArray();
                GnssEpoch_MSM7.Cmp.obsnum = listobs_MSM7_CMP.Count;
                GnssEpoch_MSM7.Cmp.Gpstime = tAtomicTime.Clone();

                GnssEpoch_MSM7.Gps.GpsObsevN = listobs_MSM7_GPS.ToArray();
                GnssEpoch_MSM7.Gps.obsnum = listobs_MSM7_GPS.Count;
                GnssEpoch_MSM7.Gps.Gpstime = tAtomicTime.Clone();

                GnssEpoch_MSM7.Glo.GlonassObsevN = listobs_MSM7_GLO.ToArray();
                GnssEpoch_MSM7.Glo.obsnum = listobs_MSM7_GLO.Count;

                GnssEpoch_MSM7.Gal.GALObsevN = listobs_MSM7_GAL.ToArray();
                GnssEpoch_MSM7.Gal.obsnum = listobs_MSM7_GAL.Count;
                GnssEpoch_MSM7.Gal.Gpstime = tAtomicTime.Clone();

                // ToArray copies the lists, so the arrays stored in the epoch keep their contents
                // after the Clear calls below.
                GNSSObservs.Add(GnssEpoch_MSM7);

                //发送结束后清空观测列表，准备下一秒的存储
                listobs_MSM7_CMP.Clear();
                listobs_MSM7_GPS.Clear();
                listobs_MSM7_GLO.Clear();
                listobs_MSM7_GAL.Clear();

                // Tells code outside this method that an MSM7 epoch has been appended to
                // GNSSObservs.
                _bIs_MSM7Finished = true;
            }


            // Returns 1 whether or not the epoch was closed.
            return 1;
        }

        /// <summary>
        /// 解析GLONASS MSM1电文(1081)
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1081Msg()
        {
            // GLONASS MSM1 uses the same layout as 1127 up to the cell mask, with two differences.
            // The 30-bit time is split into a 3-bit day and 27-bit milliseconds of day, and each
            // cell carries only a 15-bit fine pseudorange. The method returns -1 or 1 under the
            // same cell-count rule.
            string summedBits = GetRawBitString(_data, index + 3, _MsgLength);
            int startIndex = 0;
            Convert.ToInt16(summedBits.Substring(startIndex, 12).PadLeft(16, '0'), 2);// 1081
            startIndex = startIndex + 12;

            Convert.ToInt16(summedBits.Substring(startIndex, 12).PadLeft(16, '0'), 2);//基准站ID
            startIndex = startIndex + 12;

            // Day and milliseconds of day are combined later as day × 86400 + ms/1000. For
            // example, day 2 with 3600000 ms gives 176400 s.
            int predaytime = Convert.ToInt32(summedBits.Substring(startIndex, 3).PadLeft(32, '0'), 2);//天数3位
            startIndex = startIndex + 3;
            int tow_MSM1 = Convert.ToInt32(summedBits.Substring(startIndex, 27).PadLeft(32, '0'), 2);//日内毫秒27位
            startIndex = startIndex + 27;

            short mutil_msg = Convert.ToInt16(summedBits.Substring(startIndex, 1).PadLeft(16, '0'), 2);//为1时后面还有同一历元的电文，为0时是最后一个电文
            startIndex = startIndex + 1;

            if (mutil_msg == 1)
            {
                isEndEpoch_MSM1 = false;
            }
            else
            {
                isEndEpoch_MSM1 = true;
            }

            // The same 18 bits of header fields as in 1127 are skipped by width.
            Convert.ToInt16(summedBits.Substring(startIndex, 3).PadLeft(16, '0'), 2);
            startIndex = startIndex + 3;

            Convert.ToInt16(summedBits.Substring(startIndex, 7).PadLeft(16, '0'), 2);
            startIndex = startIndex + 7;

            Convert.ToInt16(summedBits.Substring(startIndex, 2).PadLeft(16, '0'), 2);
            startIndex = startIndex + 2;

            Convert.ToInt16(summedBits.Substring(startIndex, 2).PadLeft(16, '0'), 2);
            startIndex = startIndex + 2;

            Convert.ToInt16(summedBits.Substring(startIndex, 1).PadLeft(16, '0'), 2);
            startIndex = startIndex + 1;

            Convert.ToInt16(summedBits.Substring(startIndex, 3).PadLeft(16, '0'), 2);
            startIndex = startIndex + 3;

            ulong SatelliteMask = Convert.ToUInt64(summedBits.Substring(startIndex, 64).PadLeft(64, '0'), 2);
            startIndex = startIndex + 64;

            uint SignalMask = Convert.ToUInt32(summedBits.Substring(startIndex, 32).PadLeft(32, '0'), 2);
            startIndex = startIndex + 32;

            List<int> sno = new List<int>();
            int SatelNumber = 0;
            int isetMask;
            for (int i = 0; i < 64; i++)
            {
                SatelNumber = i + 1;
                // Same top-down satellite walk as in 1127, giving satellite numbers 1 to 64.
                isetMask = (int)((SatelliteMask << i) >> 63) & 0x01;
                if (isetMask == 1)
                {
                    sno.Add(SatelNumber);
                }
            }
            int SignalID = 0;
            List<int> sig = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                SignalID = i + 1;
                // The mask is cast to int, so >> 31 is an arithmetic shift that yields 0 or -1; &
                // 0x01, applied after the shift, turns -1 into 1.
                isetMask = ((int)SignalMask << i) >> 31 & 0x01;
                if (isetMask == 1)
                {
                    sig.Add(SignalID);
                }
            }

            // Same limit as in 1127: zero cells, or more than 64, returns -1 before any cell data
            // is read.
            int Nsat = sno.Count * sig.Count;
            if (Nsat <= 0 || Nsat > 64)
            {
                return -1;
            }

            ulong cell_MASK = Convert.ToUInt64(summedBits.Substring(startIndex, Nsat).PadLeft(64, '0'), 2);
            startIndex = startIndex + Nsat;

            // MSM1 has no integer-millisecond or rough-rate block; the 10-bit fraction per
            // satellite is the only per-satellite field before the cell data.
            UInt16[] Rough_Range_Mudulo_ms = new UInt16[sno.Count];
            Int16[,] Fine_Pseudorange_Vaule = new Int16[sno.Count, sig.Count];

            for (int X = 0; X < sno.Count; X++)
            {
                Rough_Range_Mudulo_ms[X] = Convert.ToUInt16(summedBits.Substring(startIndex, 10).PadLeft(16, '0'), 2);
                startIndex = startIndex + 10;
            }
            /*Step5 */
            /*
            先根据卫星数量md_sat进行判断
            判断mdcell_mask的行数
            */

            for (int X = 0; X < sno.Count; X++)
            {
                // Row extraction and bit test work as in 1127: row X lands in the low sig.Count
                // bits.
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;
                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;
                    if (bit_1_0 == 1)
                    {
                        // Signed 15-bit fine pseudorange, sign-extended into an Int16 by padding
                        // with its first bit.
                        Fine_Pseudorange_Vaule[X, Y] = Convert.ToInt16(summedBits.Substring(startIndex, 15).PadLeft(16, summedBits[startIndex]), 2);//DF400为15个bit
                        startIndex = startIndex + 15;
                    }
                    else
                    {
                        Fine_Pseudorange_Vaule[X, Y] = 0;
                    }
                }
            }
            //-----------------------------------------------------------------《《《解码完毕》》》-------------------------------------------------------------------------------------------------------

            GPStime tAtomicTime = new GPStime();
            GPStime utcTime = new GPStime();
            if (isReal)
            {
                // The reference clock is shifted forward 3 hours before its week is taken. The
                // decoded and reference times are then both moved back 10800 s (the same 3 hours)
                // and forward by leapSeconds, so the half-week comparison below works on one
                // scale.
                utcTime = new GPStime(DateTime.UtcNow.AddHours(3)); //GPS时与UTC时
            }
            else
            {
                utcTime = new GPStime(utcDataTime.AddHours(3)); //GPS时与UTC时
            }
            tAtomicTime.Week = utcTime.Week;
            // For example, day 2 with tow_MSM1 3600000 gives 176400 s, before the two shifts that
            // follow.
            tAtomicTime.Second = predaytime * 86400 + tow_MSM1 / 1000.0;
            tAtomicTime = tAtomicTime - 10800;
            utcTime = utcTime - 10800;
            tAtomicTime = tAtomicTime + leapSeconds;
            utcTime = utcTime + leapSeconds;
            //以下判断实时消警秒跨越
            if (isReal && tAtomicTime - utcTime > 604800 * 0.5)
            {
                tAtomicTime.Week = tAtomicTime.Week - 1;
            }
            else if (isReal && utcTime - tAtomicTime > 604800 * 0.5)
            {
                tAtomicTime.Week = tAtomicTime.Week + 1;
            }

            //计算时间与上一个时刻时间是否相同
            if (Math.Abs(lastMsgTime_MSM1.Second - tAtomicTime.Second) >= 1e-6)
            {
                // A new second of week clears the GLONASS MSM1 list and records the time, as in
                // 1127.
                listobs_MSM1_GLO.Clear();
                lastMsgTime_MSM1 = tAtomicTime.Clone();
            }

            //先发送卫星观测值
            for (int X = 0; X < sno.Count; X++)
            {
                // One GlonassObsev is built per satellite; its PRN is the satellite number from
                // the mask.
                GlonassObsev observGlo = new GlonassObsev();
                observGlo.Prn = (short)sno[X];
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    //解析伪距
                    double pseudoRange = ((Nms_GLO[observGlo.Prn] + Rough_Range_Mudulo_ms[X] / Math.Pow(2, 10) + Fine_Pseudorange_Vaule[X, Y] / Math.Pow(2, 24)) * 2.99792458e8) / 1000.0;

                    // The integer milliseconds come from Nms_GLO, indexed by PRN, rather than from
                    // this message; the fine value has 2^-24 ms resolution. Cells with a zero fine
                    // value, which includes every cell absent from the mask, are skipped.
                    if (Fine_Pseudorange_Vaule[X, Y] != 0)
                    {
                        // gloSigMask entries 0-1 select the band-1 fields, and entries 2-3 select
                        // the band-2 fields; other signal IDs are ignored.
                        if (sig[Y] == gloSigMask[0] || sig[Y] == gloSigMask[1])
                        {
                            //剔除伪距很大
                            if (Math.Abs((int)Fine_Pseudorange_Vaule[X, Y]) == 16384)
                            {
                                // Only -16384, the most negative 15-bit value, has this magnitude;
                                // that pseudorange becomes 0.
                                pseudoRange = 0;
                            }

                            Channel QpsSignalType = GetGLOCode(sig[Y]);

                            // The first band-1 signal goes to C1/Ch1. A later one, recognised by a
                            // non-zero C1, goes to P1/Ch1A.
                            if (observGlo.C1 != 0)
                            {
                                observGlo.P1 = pseudoRange;
                                observGlo.Ch1A = QpsSignalType;
                            }
                            else
                            {
                                observGlo.C1 = pseudoRange;
                                observGlo.Ch1 = QpsSignalType;
                            }
                        }
                        else if (sig[Y] == gloSigMask[2] || sig[Y] == gloSigMask[3])
                        {
                            //剔除伪距很大
                            if (Math.Abs((int)Fine_Pseudorange_Vaule[X, Y]) == 16384)
                            {
                                pseudoRange = 0;
                            }

                            Channel QpsSignalType = GetGLOCode(sig[Y]);

                            // Band 2 tests P2: the first signal fills P2/Ch2, and a later one
                            // fills C2A/Ch2A.
                            if (observGlo.P2 != 0)
                            {
                                observGlo.C2A = pseudoRange;
                                observGlo.Ch2A = QpsSignalType;
                            }
                            else
                            {
                                observGlo.P2 = pseudoRange;
                                observGlo.Ch2 = QpsSignalType;
                            }
                        }
                    }
                }

                listobs_MSM1_GLO.Add(observGlo);
            }

            //发送消息解算 

            if (isEndEpoch_MSM1)
            {
                // Last message of the epoch: the MSM1 lists are copied into a new EpochObserv.
                GnssEpoch_MSM1 = null;
                GnssEpoch_MSM1 = new EpochObserv();
                GnssEpoch_MSM1.EpochTime = tAtomicTime.Clone();

                GnssEpoch_MSM1.Cmp.CmpObsevN = listobs_MSM1_CMP.ToArray();
                GnssEpoch_MSM1.Cmp.obsnum = listobs_MSM1_CMP.Count;
                GnssEpoch_MSM1.Cmp.Gpstime = tAtomicTime.Clone();

                GnssEpoch_MSM1.Gps.GpsObsevN = listobs_MSM1_GPS.ToArray();
                GnssEpoch_MSM1.Gps.obsnum = listobs_MSM1_GPS.Count;
                GnssEpoch_MSM1.Gps.Gpstime = tAtomicTime.Clone();

                GnssEpoch_MSM1.Glo.GlonassObsevN = listobs_MSM1_GLO.ToArray();
                GnssEpoch_MSM1.Glo.obsnum = listobs_MSM1_GLO.Count;
                // Glo.tk gets the 27-bit milliseconds of day in seconds, not the week-based
                // tAtomicTime.
                GnssEpoch_MSM1.Glo.tk = tow_MSM1 / 1000.0;


                GnssEpoch_MSM1.Gal.GALObsevN = listobs_MSM1_GAL.ToArray();
                GnssEpoch_MSM1.Gal.obsnum = listobs_MSM1_GAL.Count;
                GnssEpoch_MSM1.Gal.Gpstime = tAtomicTime.Clone();

                // ToArray copied the lists, so the stored epoch is unaffected by the Clear calls
                // that follow.
                GNSSObservs.Add(GnssEpoch_MSM1);

                //发送结束后清空观测列表，准备下一秒的存储
                listobs_MSM1_CMP.Clear();
                listobs_MSM1_GPS.Clear();
                listobs_MSM1_GLO.Clear();

                // Tells code outside this method that an MSM1 epoch has been appended.
                _bIs_MSM1Finished = true;
            }

            // Returns 1 whether or not the epoch was closed.
            return 1;
        }

        /// <summary>
        /// 解析RTCM MSM Type2 类似1072 1082 1092 1102 1127 1112客户站需要
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1082Msg()
        {
            // GLONASS MSM2 uses the header, masks and time handling of 1081. Each cell then
            // carries a 22-bit fine phase range, a 4-bit lock time and a 1-bit half-cycle flag,
            // and only the phase goes into observations. Return values follow the same cell-count
            // rule.
            string summedBits = GetRawBitString(_data, index + 3, _MsgLength);
            int startIndex = 0;
            Convert.ToInt16(summedBits.Substring(startIndex, 12).PadLeft(16, '0'), 2);// 1082
            startIndex = startIndex + 12;

            Convert.ToInt16(summedBits.Substring(startIndex, 12).PadLeft(16, '0'), 2);//基准站ID
            startIndex = startIndex + 12;

            int predaytime = Convert.ToInt32(summedBits.Substring(startIndex, 3).PadLeft(32, '0'), 2);//天数3位
            startIndex = startIndex + 3;
            int tow_MSM1 = Convert.ToInt32(summedBits.Substring(startIndex, 27).PadLeft(32, '0'), 2);//日内毫秒27位
            startIndex = startIndex + 27;

            short mutil_msg = Convert.ToInt16(summedBits.Substring(startIndex, 1).PadLeft(16, '0'), 2);//为1时后面还有同一历元的电文，为0时是最后一个电文
            startIndex = startIndex + 1;

            // isEndEpoch_MSM2 carries the last-message flag to the publish step at the end.
            if (mutil_msg == 1)
            {
                isEndEpoch_MSM2 = false;
            }
            else
            {
                isEndEpoch_MSM2 = true;
            }

            Convert.ToInt16(summedBits.Substring(startIndex, 3).PadLeft(16, '0'), 2);
            startIndex = startIndex + 3;

            Convert.ToInt16(summedBits.Substring(startIndex, 7).PadLeft(16, '0'), 2);
            startIndex = startIndex + 7;

            Convert.ToInt16(summedBits.Substring(startIndex, 2).PadLeft(16, '0'), 2);
            startIndex = startIndex + 2;

            Convert.ToInt16(summedBits.Substring(startIndex, 2).PadLeft(16, '0'), 2);
            startIndex = startIndex + 2;

            Convert.ToInt16(summedBits.Substring(startIndex, 1).PadLeft(16, '0'), 2);
            startIndex = startIndex + 1;

            Convert.ToInt16(summedBits.Substring(startIndex, 3).PadLeft(16, '0'), 2);
            startIndex = startIndex + 3;

            ulong SatelliteMask = Convert.ToUInt64(summedBits.Substring(startIndex, 64).PadLeft(64, '0'), 2);
            startIndex = startIndex + 64;

            uint SignalMask = Convert.ToUInt32(summedBits.Substring(startIndex, 32).PadLeft(32, '0'), 2);
            startIndex = startIndex + 32;

            List<int> sno = new List<int>();
            int SatelNumber = 0;
            int isetMask;
            for (int i = 0; i < 64; i++)
            {
                SatelNumber = i + 1;
                isetMask = (int)((SatelliteMask << i) >> 63) & 0x01;
                if (isetMask == 1)
                {
                    sno.Add(SatelNumber);
                }
            }
            int SignalID = 0;
            List<int> sig = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                SignalID = i + 1;
                // Arithmetic shift on the int cast, masked to 1, as in 1081.
                isetMask = ((int)SignalMask << i) >> 31 & 0x01;
                if (isetMask == 1)
                {
                    sig.Add(SignalID);
                }
            }

            // Zero cells, or more than 64, returns -1 before any cell data is read.
            int Nsat = sno.Count * sig.Count;
            if (Nsat <= 0 || Nsat > 64)
            {
                return -1;
            }

            ulong cell_MASK = Convert.ToUInt64(summedBits.Substring(startIndex, Nsat).PadLeft(64, '0'), 2);
            startIndex = startIndex + Nsat;

            // Per-satellite data is only the 10-bit fraction; the per-cell blocks follow in the
            // order phase, lock time, half-cycle.
            UInt16[] Rough_Range_Mudulo_ms = new UInt16[sno.Count];
            int[,] Fine_PhaseRange_Vaule = new int[sno.Count, sig.Count];
            Int16[,] Finephaserange_lock_Time = new Int16[sno.Count, sig.Count];
            Int16[,] Half_Cycle_Ambiguity = new Int16[sno.Count, sig.Count];

            for (int X = 0; X < sno.Count; X++)
            {
                Rough_Range_Mudulo_ms[X] = Convert.ToUInt16(summedBits.Substring(startIndex, 10).PadLeft(16, '0'), 2);
                startIndex = startIndex + 10;
            }

            /*Step5 */
            /*
            先根据卫星数量md_sat进行判断
            判断mdcell_mask的行数
            */

            //finephase_r_value finephase_r_precise
            for (int X = 0; X < sno.Count; X++)
            {
                // Row extraction works as in 1127, with row X placed in the low sig.Count bits.
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;
                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;
                    if (bit_1_0 == 1)
                    {
                        // Signed 22-bit fine phase range, sign-extended to 32 bits by padding with
                        // its first bit.
                        Fine_PhaseRange_Vaule[X, Y] = Convert.ToInt32(summedBits.Substring(startIndex, 22).PadLeft(32, summedBits[startIndex]), 2);//DF401为22个bit
                        startIndex = startIndex + 22;
                    }
                    else
                    {
                        Fine_PhaseRange_Vaule[X, Y] = 0;
                    }
                }
            }

            //相位锁定时间指示
            for (int X = 0; X < sno.Count; X++)
            {
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;

                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;

                    if (bit_1_0 == 1)
                    {
                        // The 4-bit lock time and the 1-bit half-cycle flag below are read in full
                        // so the cursor walks every cell of both blocks.
                        Finephaserange_lock_Time[X, Y] = Convert.ToInt16(summedBits.Substring(startIndex, 4).PadLeft(16, '0'), 2);
                        startIndex = startIndex + 4;
                    }
                    else
                    {
                        Finephaserange_lock_Time[X, Y] = 0;
                    }
                }

            }

            //半周模糊度指示
            for (int X = 0; X < sno.Count; X++)
            {
                ulong row_mask = cell_MASK << (X * sig.Count) >> Nsat - sig.Count;
                for (int Y = 0; Y < sig.Count; Y++)
                {
                    ulong bit_1_0 = 0;

                    bit_1_0 = (row_mask << (64 - sig.Count + Y)) >> 63;

                    if (bit_1_0 == 1)
                    {
                        Half_Cycle_Ambiguity[X, Y] = Convert.ToInt16(summedBits.Substring(startIndex, 1).PadLeft(16, '0'), 2);
                        startIndex = startIndex + 1;
                    }
                    else
                    {
                        Half_Cycle_Ambiguity[X, Y] = 0;
                    }
                }
            }
            //-----------------------------------------------------------------《《《解码完毕》》》-------------------------------------------------------------------------------------------------------

            GPStime tAtomicTime = new GPStime();
            GPStime utcTime = new GPStime();
            if (isReal)
            {
                utcTime = new GPStime(DateTime.UtcNow.AddHours(3)); //GPS时与UTC时
            }
            else
            {
                utcTime = new GPStime(utcDataTime.AddHours(3)); //GPS时与UTC时
            }

            tAtomicTime.Week = utcTime.Week;
            // Same day × 86400 + ms/1000 second and 3-hour shift as in 1081, applied on the next
            // lines.
            tAtomicTime.Second = predaytime * 86400 + tow_MSM1 / 1000.0;
            tAtomicTime = tAtomicTime - 10800;
            utcTime = utcTime - 10800;
            tAtomicTime = tAtomicTime + leapSeconds;
            utcTime = utcTime + leapSeconds;
            //以下判断实时消警秒跨越
            if (isReal && tAtomicTime - utcTime > 604800 * 0.5)
            {
                tAtomicTime.Week = tAtomicTime.Week - 1;
            }
            else if (isReal && utcTime - tAtomicTime > 604800 * 0.5)
            {
                tAtomicTime.Week = tAtomicTime.Week + 1;
            }


            //计算时间与上一个时刻时间是否相同
            if (Math.Abs(lastMsgTime_MSM2.Second - tAtomicTime.Second) >= 1e-6)
            {
                // A new second of week clears the GLONASS MSM2 list and records the time.
                listobs_MSM2_GLO.Clear();
                lastMsgTime_MSM2 = tAtomicTime.Clone();
            }


            //先发送卫星观测值
            for (int X = 0; X < sno.Count; X++)
            {
                // One GlonassObsev per satellite, filled only with phase fields.
                GlonassObsev observGlo = new GlonassObsev();
                observGlo.Prn = (short)sno[X];


                for (int Y = 0; Y < sig.Count; Y++)
                {

                    double phaseRange = ((Nms_GLO[observGlo.Prn] + Rough_Range_Mudulo_ms[X] / Math.Pow(2, 10) + Fine_PhaseRange_Vaule[X, Y] / Math.Pow(2, 29)) * 2.99792458e8) / 1000;

                    // Phase range in metres is Nms_GLO integer ms + fraction/1024 + fine/2^29 ms,
                    // times c over 1000. Cells with a zero fine value, including those absent from
                    // the mask, are skipped.
                    if (Fine_PhaseRange_Vaule[X, Y] != 0)
                    {
                        if (sig[Y] == gloSigMask[0] || sig[Y] == gloSigMask[1])
                        {
                            //剔除相偏很大情况
                            if (Math.Abs(Fine_PhaseRange_Vaule[X, Y]) == 2097152)
                            {
                                // Only -2097152, the most negative 22-bit value, matches here, and
                                // its phase range becomes 0.
                                phaseRange = 0;
                            }

                            Channel QpsSignalType = GetGLOCode(sig[Y]);
                            // GLONASS wavelengths vary by frequency channel, so the PRN is mapped
                            // to its channel before GLO_WAVELENGTH_L1 gives the divisor that turns
                            // metres into cycles.
                            double waveLength = GLO_WAVELENGTH_L1(GloFreqChannelMap[observGlo.Prn]);

                            // The first band-1 phase fills L1/Ch1. A later signal, recognised by a
                            // non-zero L1, fills L1A/Ch1A.
                            if (observGlo.L1 != 0)
                            {
                                observGlo.L1A = phaseRange / waveLength;

                                observGlo.Ch1A = QpsSignalType;


                            }
                            else
                            {
                                observGlo.L1 = phaseRange / waveLength;

                                observGlo.Ch1 = QpsSignalType;

                            }
                        }
                        else if (sig[Y] == gloSigMask[2] || sig[Y] == gloSigMask[3])
                        {
                            //剔除相偏很大情况
                            if (Math.Abs(Fine_PhaseRange_Vaule[X, Y]) == 2097152)
                            {

                                phaseRange = 0;
                            }

                            Channel QpsSignalType = GetGLOCode(sig[Y]);
                            // The band-2 wavelength also depends on the satellite's frequency
                            // channel.
                            double waveLength = GLO_WAVELENGTH_L2(GloFreqChannelMap[observGlo.Prn]);

                            // The first band-2 phase fills L2/Ch2, and a later one fills L2A/Ch2A.
                            if (observGlo.L2 != 0)
                            {
                                observGlo.L2A = phaseRange / waveLength;

                                observGlo.Ch2A = QpsSignalType;

                            }
                            else
                            {
                                observGlo.L2 = phaseRange / waveLength;

                                observGlo.Ch2 = QpsSignalType;
                            }
                        }
                    }
                }

                // The satellite is added even when none of its signals matched a band.
                listobs_MSM2_GLO.Add(observGlo);
            }


            //发送消息解算 
            if (isEndEpoch_MSM2)
            {
                // Last message of the epoch: the MSM2 lists are copied into a new EpochObserv.
                GnssEpoch_MSM2 = null;
                GnssEpoch_MSM2 = new EpochObserv();
                GnssEpoch_MSM2.EpochTime = tAtomicTime.Clone();

                GnssEpoch_MSM2.Cmp.CmpObsevN = listobs_MSM2_CMP.ToArray();
                GnssEpoch_MSM2.Cmp.obsnum = listobs_MSM2_CMP.Count;
                GnssEpoch_MSM2.Cmp.Gpstime = tAtomicTime.Clone();

                GnssEpoch_MSM2.Gps.GpsObsevN = listobs_MSM2_GPS.ToArray();
                GnssEpoch_MSM2.Gps.obsnum = listobs_MSM2_GPS.Count;
                GnssEpoch_MSM2.Gps.Gpstime = tAtomicTime.Clone();

                GnssEpoch_MSM2.Glo.GlonassObsevN = listobs_MSM2_GLO.ToArray();
                GnssEpoch_MSM2.Glo.obsnum = listobs_MSM2_GLO.Count;
                // As in 1081, tk holds the milliseconds of day in seconds.
                GnssEpoch_MSM2.Glo.tk = tow_MSM1 / 1000.0;


                GnssEpoch_MSM2.Gal.GALObsevN = listobs_MSM2_GAL.ToArray();
                GnssEpoch_MSM2.Gal.obsnum = listobs_MSM2_GAL.Count;
                GnssEpoch_MSM2.Gal.Gpstime = tAtomicTime.Clone();

                // The stored arrays are copies, so the Clear calls below leave this epoch intact.
                GNSSObservs.Add(GnssEpoch_MSM2);

                //发送结束后清空观测列表，准备下一秒的存储
                listobs_MSM2_CMP.Clear();
                listobs_MSM2_GPS.Clear();
                listobs_MSM2_GLO.Clear();
                listobs_MSM2_GAL.Clear();

                // Tells code outside this method that an MSM2 epoch has been appended.
                _bIs_MSM2Finished = true;
            }

            // Returns 1 whether or not the epoch was closed.
            return 1;
        }
    }
}
