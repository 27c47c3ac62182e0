/*
 * Decodes BeiDou MSM5 (message 1125) and MSM6 (message 1126) observation messages into
 * per-satellite CmpObsev records, and when an epoch's last message arrives, into an EpochObserv
 * appended to GNSSObservs. Each decoder copies the message body into a string of '0'/'1'
 * characters and walks it with a running bit offset: header, satellite mask, signal mask, cell
 * mask, then the satellite-level and cell-level blocks. Each field is converted with Convert and
 * radix 2. Observations for one epoch build up across calls in per-message-type lists; a new epoch
 * time clears the BeiDou list, and the end-of-epoch flag packs all four system lists and clears
 * them. Both methods return -1 when the bits are too short or the masks give no usable cells, and
 * 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;

namespace Code
{
    /// <summary>
    /// RTCM32 MSM几种消息的解码
    /// </summary>
    public partial class RTCM32Decoder
    {
        /// <summary>
        /// 解析RTCM32 1125消息，实际上是BDS的MSM5
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1125Msg()
        {
            int i = 0;

            //从第3个字节开始
            string buf = RTCM32Decoder.GetRawBitString(_data, index + 3, _MsgLength);

            //消息头固定169位
            if (buf.Length < 169)
            {
                // Returning here leaves every shared list and flag untouched, since nothing has
                // been written yet.
                return -1;
            }

            // Running bit position into buf; every read below advances it by exactly the field
            // width, so the reads must stay in this order.
            int offset = 0;

            //1 12+4+8+3+7+2+2+1+3+64+32
            //维度解析
            UInt16 DF002 = Convert.ToUInt16((buf.Substring(offset, 12)).PadLeft(16, '0'), 2);//参考站  指的是基准站的ID信息，它用于指定参考站号，即观测值是在哪个基准站上采集的
            // DF002 and DF003 are parsed but not used again in this method.
            offset += 12;
            UInt16 DF003 = Convert.ToUInt16((buf.Substring(offset, 12)).PadLeft(16, '0'), 2);//L基准站
            offset += 12;
            // Milliseconds of week, divided by 1000 further down to give seconds of week.
            UInt32 DF004 = Convert.ToUInt32((buf.Substring(offset, 30)).PadLeft(32, '0'), 2);//历元时间（单位：ms）
            offset += 30;
            UInt16 DF393 = Convert.ToUInt16((buf.Substring(offset, 1)).PadLeft(16, '0'), 2);// 多消息标示
            offset += 1;
            // Value 1 means more messages of this epoch follow, so the epoch stays open; 0 closes
            // it once this message has been processed.
            if (DF393 == 1)
            {
                isEndEpoch_MSM5 = false;
            }
            else
            {
                isEndEpoch_MSM5 = true;//一个历元的数据已经接收到
            }
            // DF409 through DF394 are read only to move offset past them; none is used later in
            // this method.
            UInt16 DF409 = Convert.ToUInt16((buf.Substring(offset, 3)).PadLeft(16, '0'), 2);//IOD发射端ID 多消息传输，改帧版本更新
            offset += 3;
            UInt16 DF411 = Convert.ToUInt16((buf.Substring(offset, 7)).PadLeft(16, '0'), 2);//ESST 测站服务期
            offset += 7;
            UInt16 DF412 = Convert.ToUInt16((buf.Substring(offset, 2)).PadLeft(16, '0'), 2);//站点指示符
            offset += 2;
            UInt16 DF417 = Convert.ToUInt16((buf.Substring(offset, 2)).PadLeft(16, '0'), 2);//DV数据有效状态，用于表示设备位移向量（DV）的状态信息，通常表示当前数据是否可信。
            //D_V是设备的三维位移向量，通常是设备位置相对于某个参考坐标系的变化量。该字段用于描述D_V是否处于有效状态。
            offset += 2;
            UInt16 DF418 = Convert.ToUInt16((buf.Substring(offset, 1)).PadLeft(16, '0'), 2);//MMI多消息指示符。 在一个消息帧中，可能包含来自不同类型的数据（如不同观测模式、不同系统或不同时刻的数据），该指示符帮助接收方区分和处理这些数据。
            offset += 1;
            UInt16 DF394 = Convert.ToUInt16((buf.Substring(offset, 3)).PadLeft(16, '0'), 2);//Reserved
            offset += 3;
            //64 卫星掩码
            UInt64 DF395 = Convert.ToUInt64((buf.Substring(offset, 64)).PadLeft(64, '0'), 2);
            offset += 64;

            //32 信号掩码
            UInt32 DF396 = Convert.ToUInt32((buf.Substring(offset, 32)).PadLeft(32, '0'), 2);
            // The header ends here at bit 169 (12+12+30+1+3+7+2+2+1+3+64+32), which is why shorter
            // buffers were rejected above.
            offset += 32;

            // Satellite numbers are 1-based positions in DF395, counted from its most significant
            // bit.
            List<int> listsatindex = new List<int>();

            i = 0;
            UInt32 valueBit;
            for (int j = 0; j < 64; j++)
            {
                i = j + 1;
                // Shifting left by j and then right by 63 isolates bit j counted from the MSB; a
                // mask with only its top two bits set yields satellites 1 and 2.
                valueBit = (uint)(DF395 << j >> 63) & 1u;
                if (valueBit == 1)
                {
                    listsatindex.Add(i);
                }
            }

            int k = 0;
            List<int> listsignalindex = new List<int>();

            // Same MSB-first scan over the 32-bit signal mask, giving 1-based signal IDs that are
            // later compared with bdSigMask.
            for (int j = 0; j < 32; j++)
            {
                k = j + 1;
                valueBit = DF396 << j >> 31 & 1;
                if (valueBit == 1)
                {
                    listsignalindex.Add(k);
                }
            }

            // The cell mask has one bit per satellite/signal pair; 5 satellites and 4 signals give
            // a 20-bit mask.
            int celllength = listsignalindex.Count * listsatindex.Count;
            // Zero cells leave nothing to decode, and more than 64 would not fit the UInt64 used
            // for DF405, so both cases are rejected.
            if (celllength <= 0 || celllength>64)
            {
                return -1;
            }
            if (offset + celllength > buf.Length)
            {
                return -1;
            }
            //单元掩码，是celllength个bits组成的整数
            UInt64 DF405 = Convert.ToUInt64((buf.Substring(offset, celllength)).PadLeft(64, '0'), 2);
            offset += celllength;

            //卫星级每颗36位，信号级每个单元63位
            int cellcount = 0;
            // Counts the set bits of the cell mask; only cells whose bit is set carry signal data,
            // so this count sizes the signal-level block.
            for (UInt64 cellbits = DF405; cellbits != 0; cellbits >>= 1)
            {
                cellcount += (int)(cellbits & 1UL);
            }
            // Checks the whole remaining body up front: 36 bits per satellite (8+4+10+14) and 63
            // per present cell (15+22+4+1+6+15). Because of this check, no Substring below can run
            // past buf.
            if (offset + listsatindex.Count * 36 + cellcount * 63 > buf.Length)
            {
                return -1;
            }

            //卫星级信息 
            UInt16[] DF398 = new UInt16[listsatindex.Count]; //8
            // Trailing numbers give each field's bit width; signal-level arrays are indexed
            // [satellite, signal position], and cells absent from the mask stay 0.
            UInt16[] DF419 = new UInt16[listsatindex.Count];//4
            Int16[] DF397 = new Int16[listsatindex.Count];//14
            UInt16[] DF399 = new UInt16[listsatindex.Count];//10

            //信号级信息
            Int16[,] DF400 = new Int16[listsatindex.Count, listsignalindex.Count];//15
            Int32[,] DF401 = new Int32[listsatindex.Count, listsignalindex.Count];//22
            UInt16[,] DF420 = new UInt16[listsatindex.Count, listsignalindex.Count];//4
            UInt16[,] DF404 = new UInt16[listsatindex.Count, listsignalindex.Count];//1
            UInt16[,] DF402 = new UInt16[listsatindex.Count, listsignalindex.Count];//6
            Int16[,] DF406 = new Int16[listsatindex.Count, listsignalindex.Count];//15

            //卫星数据
            for (int j = 0; j < listsatindex.Count; j++)
            {
                // Fields are packed one field at a time for all satellites before the next field
                // begins, so each loop must finish before the next one starts.
                DF398[j] = Convert.ToUInt16((buf.Substring(offset, 8)).PadLeft(16, '0'), 2);
                offset += 8;
            }
            for (int j = 0; j < listsatindex.Count; j++)
            {
                // DF419 is read only to keep offset aligned; it is not used later.
                DF419[j] = Convert.ToUInt16((buf.Substring(offset, 4)).PadLeft(16, '0'), 2);
                offset += 4;
            }
            for (int j = 0; j < listsatindex.Count; j++)
            {
                DF399[j] = Convert.ToUInt16((buf.Substring(offset, 10)).PadLeft(16, '0'), 2);
                offset += 10;
            }
            for (int j = 0; j < listsatindex.Count; j++)
            {
                // Signed 14-bit value: padding with its own first bit sign-extends it to 16 bits
                // before the two's-complement parse. For example, 11111111111110 becomes
                // 1111111111111110, which parses as -2.
                DF397[j] = Convert.ToInt16((buf.Substring(offset, 14)).PadLeft(16, buf[offset]), 2);
                offset += 14;
            }

            UInt64 valueBit_;
            ulong subdf395;
            for (int j = 0; j < listsatindex.Count; j++)
            {
                // Moves satellite j's row of the cell mask into the lowest listsignalindex.Count
                // bits, with rows of earlier satellites above it or dropped off the top. With 2
                // satellites, 3 signals and DF405 = 101011, j=0 gives 101 and j=1 gives 101011,
                // whose low bits are 011.
                subdf395 = (DF405 << j * listsignalindex.Count) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    // Shifting the row to the top plus k1 more positions, then right by 63, leaves
                    // bit k1 of the row counted from its MSB; row 011 gives 0, 1, 1 for k1 = 0, 1,
                    // 2.
                    valueBit_ = subdf395 << 64 - listsignalindex.Count + k1 >> 63;
                    if (valueBit_ == 1)
                    {
                        // Signed 15-bit fine pseudorange, sign-extended like DF397; offset
                        // advances only for present cells, so absent cells consume no bits.
                        DF400[j, k1] = Convert.ToInt16((buf.Substring(offset, 15)).PadLeft(16, buf[offset]), 2);
                        offset += 15;
                    }
                    else
                    { DF400[j, k1] = 0; }
                }
            }

            //信号数据
            //相位
            for (int j = 0; j < listsatindex.Count; j++)
            {
                // The row extraction is repeated for every cell field because all present cells'
                // values of one field are packed before the next field begins.
                subdf395 = (DF405 << j * listsignalindex.Count) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_= subdf395 << 64 - listsignalindex.Count + k1 >> 63;
                    if (valueBit_ == 1)
                    {
                        // Signed 22-bit fine phase, sign-extended to 32 characters so
                        // Convert.ToInt32 reads it as two's complement.
                        DF401[j, k1] =Convert.ToInt32((buf.Substring(offset, 22)).PadLeft(32, buf[offset]), 2);
                        offset += 22;
                    }
                    else
                    { DF401[j, k1] = 0; }
                }
            }
            //PhR
            for (int j = 0; j < listsatindex.Count; j++)
            {
                subdf395 = (DF405 << j * listsignalindex.Count) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = subdf395 << 64 - listsignalindex.Count + k1 >> 63;
                    if (valueBit_ == 1)
                    {
                        // This 4-bit field is stored but not used further in this method.
                        DF420[j, k1] = Convert.ToUInt16((buf.Substring(offset, 4)).PadLeft(16, '0'), 2);
                        offset += 4;
                    }
                    else
                    { DF420[j, k1] = 0; }
                }
            }
            //Ph模糊度指示符
            for (int j = 0; j < listsatindex.Count; j++)
            {
                subdf395 = (DF405 << j * listsignalindex.Count) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = subdf395 << 64 - listsignalindex.Count + k1 >> 63;
                    if (valueBit_ == 1)
                    {
                        // One bit per present cell, stored but not used further in this method.
                        DF404[j, k1] = Convert.ToUInt16((buf.Substring(offset, 1)).PadLeft(16, '0'), 2);
                        offset += 1;
                    }
                    else
                    { DF404[j, k1] = 0; }
                }
            }
            //CNR
            for (int j = 0; j < listsatindex.Count; j++)
            {
                subdf395 = (DF405 << j * listsignalindex.Count) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = subdf395 << 64 - listsignalindex.Count + k1 >> 63;
                    if (valueBit_ == 1)
                    {
                        // 6-bit value later copied unscaled into the S fields.
                        DF402[j, k1] = Convert.ToUInt16((buf.Substring(offset, 6)).PadLeft(16, '0'), 2);
                        offset += 6;
                    }
                    else
                    { DF402[j, k1] = 0; }
                }
            }
            //多普勒
            for (int j = 0; j < listsatindex.Count; j++)
            {
                subdf395 = (DF405 << j * listsignalindex.Count) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = subdf395 << 64 - listsignalindex.Count + k1 >> 63;
                    if (valueBit_ == 1)
                    {
                        // Signed 15-bit fine Doppler, combined with DF397 and scaled by 0.0001
                        // further down.
                        DF406[j, k1] = Convert.ToInt16((buf.Substring(offset, 15)).PadLeft(16, buf[offset]), 2);
                        offset += 15;
                    }
                    else
                    { DF406[j, k1] = 0; }
                }
            }


            //卫星数据 毫秒数dm
            double rrom_dm;
            // nowtime_tmp approximates GPS time as UTC plus leapSeconds; only its week and its
            // distance from the message time are used.
            GPStime nowtime = new GPStime();
            GPStime nowtime_tmp = new GPStime();
            if (isReal)
            {
                // Real-time mode takes the week from the system clock.
                nowtime_tmp = new GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            }
            else
            {
                // Playback takes the week from utcDataTime instead, and the half-week correction
                // below does not apply.
                nowtime_tmp = new GPStime(utcDataTime.AddSeconds(leapSeconds));
            }

            nowtime.Week = nowtime_tmp.Week;
            // For example, DF004 = 100000 gives 100 s into the week, and adding 14 on the next
            // line makes it 114 s.
            nowtime.Second = DF004/1000.0;//周内秒
            nowtime += 14.0;//从北斗时算过来，要加14秒
            // If the message time and the clock differ by more than half a week (302400 s), the
            // epoch belongs to the neighbouring week on that side. This is corrected only in
            // real-time mode.
            if (isReal && nowtime - nowtime_tmp > 302400.0)
            {
                nowtime.Week = nowtime.Week-1;
            }
            else if (isReal && nowtime_tmp - nowtime > 302400.0)
            {
                nowtime.Week = nowtime.Week+1;
            }
            //说明已经解算过来上一历元
            if (Math.Abs(lastMsgTime_MSM5.Second - nowtime.Second) >= 0.000001)
            {
                //代表时间已经更新
                listobs_MSM5_CMP.Clear();
                //更新当前解算完的认为是上一历元的时间
                lastMsgTime_MSM5 = nowtime.Clone();
            }

            // The seconds comparison just above clears listobs_MSM5_CMP whenever the time moves by
            // 1 µs or more, so the list holds only earlier messages of this same epoch. Each
            // satellite in the mask yields one CmpObsev, even if none of its signals matches
            // bdSigMask.
            for (int j = 0; j < listsatindex.Count; j++)
            {
                CmpObsev obs = new CmpObsev();
                // The PRN is the 1-based position in the satellite mask.
                obs.Prn = (short)listsatindex[j];

                //所有的伪距、相位和多普勒要依次进行正确移位，以及有效性判断再进行赋值。以下针对一个卫星所有信号的观测值。先得到所有的观测值（用可能存在的最大值计算）
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    // Range in milliseconds is integer ms + DF399/1024 + fine/2^24, then scaled by
                    // BaseData.C/1000. For example, DF398=70, DF399=512 and DF400=0 give 70.5 ms,
                    // which becomes 70.5 × BaseData.C / 1000.
                    rrom_dm = (DF398[j] + DF399[j] / Math.Pow(2, 10) + DF400[j, k1] / Math.Pow(2, 24)) * BaseData.C / 1000;
                    // Phase uses the same rough range with the 22-bit fine phase scaled by 2^-29.
                    double L1_0 = (DF398[j] + DF399[j] / Math.Pow(2, 10) + DF401[j, k1] / Math.Pow(2, 29)) * BaseData.C / 1000.0;
                    // Signal strength is taken as the raw 6-bit value.
                    double rsig_val_1 = DF402[j, k1];
                    // Doppler is the negated 14-bit rough rate plus 15-bit fine rate in steps of
                    // 0.0001. Both the rough and fine values are signed.
                    double rdop = -(DF397[j] + DF406[j, k1] * 0.0001);

                    //如果相位和伪距是不为0的时候再赋值
                    if (DF400[j, k1] != 0 || DF401[j, k1] != 0)
                    {
                        // Signal IDs matching bdSigMask[0..2] fill the band-1 fields, [3..5] band
                        // 5 and [6..8] band 2; any other signal ID is dropped.
                        if (listsignalindex[k1] == bdSigMask[0] || listsignalindex[k1] == bdSigMask[1] || listsignalindex[k1] == bdSigMask[2])
                        {
                            //7.6.8 修改
                            if (Math.Abs((int)DF400[j, k1]) == 16384)
                            {
                                // -16384 is the most negative value a 15-bit signed field can hold
                                // (+16384 cannot occur), and that extreme zeroes the pseudorange.
                                rrom_dm = 0.0;
                            }
                            // Likewise, -2097152 is the 22-bit field's most negative value, and it
                            // zeroes the phase.
                            if (Math.Abs(DF401[j, k1]) == 2097152)
                            {
                                L1_0 = 0.0;
                            }
                            // GetBDSCode maps the signal ID to the Channel stored alongside the
                            // values.
                            GPSData.Channel bdCode = GetBDSCode(listsignalindex[k1]);

                            // The first matching signal of the band fills C1/L1/S1/Ch1, and later
                            // ones fill P1/L1A/S1A/Ch1A. Because the test is on C1, a first signal
                            // whose pseudorange was zeroed lets the next one write the first slots
                            // again.
                            if (obs.C1 != 0.0)
                            {
                                obs.P1 = rrom_dm;
                                obs.L1A = L1_0 / BaseData.cl1;
                                obs.S1A = rsig_val_1;
                                obs.Ch1A = bdCode;
                                obs.D1 = rdop / BaseData.cl1;//Rate of Pseudorange Change Relative to Self-Oscillator
                            }
                            else
                            {
                                obs.C1 = rrom_dm;
                                obs.L1 = L1_0 / BaseData.cl1;
                                obs.S1 = rsig_val_1;
                                obs.Ch1 = bdCode;
                                // D1 is written in both branches, so the last matching signal's
                                // Doppler is the one kept.
                                obs.D1 = rdop / BaseData.cl1;
                            }
                        }
                        else if (listsignalindex[k1] == bdSigMask[3] || listsignalindex[k1] == bdSigMask[4] || listsignalindex[k1] == bdSigMask[5])
                        {
                            //7.6.8 修改
                            if (Math.Abs((int)DF400[j, k1]) == 16384)
                            {
                                rrom_dm = 0.0;
                            }
                            if (Math.Abs(DF401[j, k1]) == 2097152)
                            {
                                L1_0 = 0.0;
                            }

                            GPSData.Channel bdCode = GetBDSCode(listsignalindex[k1]);

                            // Band 5 is keyed on P5: the first signal fills P5/L5/S5/Ch5 and later
                            // ones the A fields, with D5 taken from the last.
                            if (obs.P5 != 0.0)
                            {
                                obs.P5A = rrom_dm;
                                obs.L5A = L1_0 / BaseData.cl5;
                                obs.S5A = rsig_val_1;
                                obs.Ch5A = bdCode;
                                obs.D5 = rdop / BaseData.cl5;//Rate of Pseudorange Change Relative to Self-Oscillator

                            }
                            else
                            {
                                obs.P5 = rrom_dm;
                                obs.L5 = L1_0 / BaseData.cl5;
                                obs.S5 = rsig_val_1;
                                obs.Ch5 = bdCode;
                                obs.D5 = rdop / BaseData.cl5;

                            }
                        }
                        else if (listsignalindex[k1] == bdSigMask[6] || listsignalindex[k1] == bdSigMask[7] || listsignalindex[k1] == bdSigMask[8])
                        {
                            //7.6.8 修改
                            if (Math.Abs((int)DF400[j, k1]) == 16384)
                            {
                                rrom_dm = 0.0;
                            }
                            if (Math.Abs(DF401[j, k1]) == 2097152)
                            {
                                L1_0 = 0.0;
                            }
                            GPSData.Channel bdCode = GetBDSCode(listsignalindex[k1]);

                            // Band 2 is keyed on P2: the first signal fills P2/L2/S2/Ch2, later
                            // ones C2A/L2A/S2A/Ch2A, and D2 comes from the last.
                            if (obs.P2 != 0.0)
                            {
                                obs.C2A = rrom_dm;
                                obs.L2A = L1_0 / BaseData.cl2;
                                obs.S2A = rsig_val_1;
                                obs.Ch2A = bdCode;
                                obs.D2 = rdop / BaseData.cl2;//Rate of Pseudorange Change Relative to Self-Oscillator

                            }
                            else
                            {
                                obs.P2 = rrom_dm;
                                obs.L2 = L1_0 / BaseData.cl2;
                                obs.S2 = rsig_val_1;
                                obs.Ch2 = bdCode;
                                obs.D2 = rdop / BaseData.cl2;
                            }
                        }
                    }
                }

                // Added once per satellite after all its signals, so each message contributes one
                // record per masked satellite.
                listobs_MSM5_CMP.Add(obs);
            }

            //如果在这个消息中，是一个完整的历元
            if (isEndEpoch_MSM5)
            {
                //---------------读取出完整的一个历元的GNSS观测值----------------
                GnssEpoch_MSM5 = null;

                // A fresh object per epoch, so earlier entries in GNSSObservs are not changed.
                GnssEpoch_MSM5 = new EpochObserv();

                GnssEpoch_MSM5.EpochTime = nowtime.Clone();
                GnssEpoch_MSM5.Cmp.CmpObsevN = listobs_MSM5_CMP.ToArray();
                GnssEpoch_MSM5.Cmp.obsnum = (short)listobs_MSM5_CMP.Count;
                GnssEpoch_MSM5.Cmp.Gpstime = nowtime.Clone();

                // listobs_MSM5_GPS, _GLO and _GAL are not filled in this method; whatever they
                // hold is packed here with the BeiDou data.
                GnssEpoch_MSM5.Gps.GpsObsevN = listobs_MSM5_GPS.ToArray();
                GnssEpoch_MSM5.Gps.obsnum = (short)listobs_MSM5_GPS.Count;
                GnssEpoch_MSM5.Gps.Gpstime = nowtime.Clone();

                // GLONASS gets no Gpstime assignment here, unlike the other three systems.
                GnssEpoch_MSM5.Glo.GlonassObsevN = listobs_MSM5_GLO.ToArray();
                GnssEpoch_MSM5.Glo.obsnum = (short)listobs_MSM5_GLO.Count;

                GnssEpoch_MSM5.Gal.GALObsevN = listobs_MSM5_GAL.ToArray();
                GnssEpoch_MSM5.Gal.obsnum = (short)listobs_MSM5_GAL.Count;
                GnssEpoch_MSM5.Gal.Gpstime = nowtime.Clone();

                // The epoch is appended only when DF393 was 0 in this message.
                GNSSObservs.Add(GnssEpoch_MSM5);

                // ToArray has already copied the lists, so clearing them starts the next epoch
                // empty without touching the stored epoch.
                listobs_MSM5_CMP.Clear();
                listobs_MSM5_GPS.Clear();
                listobs_MSM5_GLO.Clear();
                listobs_MSM5_GAL.Clear();

                // Set to true here; this method never resets it.
                _bIs_MSM5Finished = true;
            }

            // Also returned for messages that leave the epoch open.
            return 1;
        }

        /// <summary>
        /// 解析RTCM32 1126消息，实际上是BDS的MSM6
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1126Msg()
        {
            int i = 0;

            //从第3个字节开始
            string buf = RTCM32Decoder.GetRawBitString(_data, index + 3, _MsgLength);

            //消息头固定169位
            if (buf.Length < 169)
            {
                // Same early exit as for MSM5; no shared state has been changed yet.
                return -1;
            }
            int offset = 0;

            //1 12+4+8+3+7+2+2+1+3+64+32
            //维度解析
            UInt16 DF002 = Convert.ToUInt16((buf.Substring(offset, 12)).PadLeft(16, '0'), 2);//参考站  指的是基准站的ID信息，它用于指定参考站号，即观测值是在哪个基准站上采集的
            offset += 12;
            UInt16 DF003 = Convert.ToUInt16((buf.Substring(offset, 12)).PadLeft(16, '0'), 2);//基准站
            offset += 12;
            UInt32 DF004 = Convert.ToUInt32((buf.Substring(offset, 30)).PadLeft(32, '0'), 2);//历元时间（单位：ms）
            offset += 30;
            UInt16 DF393 = Convert.ToUInt16((buf.Substring(offset, 1)).PadLeft(16, '0'), 2);// 多消息标示
            offset += 1;
            // Same multiple-message rule as in the MSM5 decoder, kept in the separate
            // isEndEpoch_MSM6 flag.
            if (DF393 == 1)
            {
                isEndEpoch_MSM6 = false;
            }
            else
            {
                isEndEpoch_MSM6 = true;//一个历元的数据已经接收到
            }
            UInt16 DF409 = Convert.ToUInt16((buf.Substring(offset, 3)).PadLeft(16, '0'), 2);//IOD发射端ID 多消息传输，改帧版本更新
            offset += 3;
            UInt16 DF411 = Convert.ToUInt16((buf.Substring(offset, 7)).PadLeft(16, '0'), 2);//ESST 测站服务期
            offset += 7;
            UInt16 DF412 = Convert.ToUInt16((buf.Substring(offset, 2)).PadLeft(16, '0'), 2);//站点指示符
            offset += 2;
            UInt16 DF417 = Convert.ToUInt16((buf.Substring(offset, 2)).PadLeft(16, '0'), 2);//DV数据有效状态，用于表示设备位移向量（DV）的状态信息，通常表示当前数据是否可信。
            //D_V是设备的三维位移向量，通常是设备位置相对于某个参考坐标系的变化量。该字段用于描述D_V是否处于有效状态。
            offset += 2;
            UInt16 DF418 = Convert.ToUInt16((buf.Substring(offset, 1)).PadLeft(16, '0'), 2);//MMI多消息指示符。 在一个消息帧中，可能包含来自不同类型的数据（如不同观测模式、不同系统或不同时刻的数据），该指示符帮助接收方区分和处理这些数据。
            offset += 1;
            UInt16 DF394 = Convert.ToUInt16((buf.Substring(offset, 3)).PadLeft(16, '0'), 2);//Reserved
            offset += 3;
            //64 卫星掩码
            UInt64 DF395 = Convert.ToUInt64((buf.Substring(offset, 64)).PadLeft(64, '0'), 2);
            offset += 64;
            //32 信号掩码
            UInt32 DF396 = Convert.ToUInt32((buf.Substring(offset, 32)).PadLeft(32, '0'), 2);
            offset += 32;

            // Same MSB-first scans as in the MSM5 decoder give the 1-based satellite and signal
            // numbers.
            List<int> listsatindex = new List<int>();
            //解析出所有的有数据的卫星号
            i = 0;
            int valueBit;
            for (int j = 0; j < 64; j++)
            {
                i = j + 1;
                valueBit = (int)((DF395 << j) >> 63 & 1);
                if (valueBit == 1)
                {
                    listsatindex.Add(i);
                }
            }

            int k = 0;
            List<int> listsignalindex = new List<int>();
            //解析出所有的信号
            for (int j = 0; j < 32; j++)
            {
                k = j + 1;
                valueBit = (int)((DF396 << j) >> 31 & 1);
                if (valueBit == 1)
                {
                    listsignalindex.Add(k);
                }
            }

            int celllength = listsignalindex.Count * listsatindex.Count;

            // Rejects empty and over-wide cell masks for the same UInt64 reason as in the MSM5
            // decoder.
            if (celllength <= 0 || celllength>64)
            {
                return -1;
            }
            if (offset + celllength > buf.Length)
            {
                return -1;
            }
            //单元掩码，是celllength个bits组成的整数
            UInt64 DF405 = Convert.ToUInt64((buf.Substring(offset, celllength)).PadLeft(64, '0'), 2);
            offset += celllength;

            //卫星级每颗18位，信号级每个单元65位
            int cellcount = 0;
            // Popcount of the cell mask, used to size the signal-level block.
            for (UInt64 cellbits = DF405; cellbits != 0; cellbits >>= 1)
            {
                cellcount += (int)(cellbits & 1UL);
            }
            // MSM6 layout: 18 bits per satellite (8+10) and 65 per present cell (20+24+10+1+10).
            if (offset + listsatindex.Count * 18 + cellcount * 65 > buf.Length)
            {
                return -1;
            }

            //卫星级信息 
            UInt16[] DF398 = new UInt16[listsatindex.Count]; //8
            // There is no per-satellite extra field or rough rate here, only integer milliseconds
            // and the 10-bit fraction.
            UInt16[] DF416 = new UInt16[listsatindex.Count];//10

            //信号级信息
            Int32[,] DF408 = new Int32[listsatindex.Count, listsignalindex.Count];//20 伪距
            Int32[,] DF407 = new Int32[listsatindex.Count, listsignalindex.Count];//24 相位
            UInt16[,] DF420 = new UInt16[listsatindex.Count, listsignalindex.Count];//10
            UInt16[,] DF404 = new UInt16[listsatindex.Count, listsignalindex.Count];//1
            UInt16[,] DF403 = new UInt16[listsatindex.Count, listsignalindex.Count];//10

            //卫星数据
            for (int j = 0; j < listsatindex.Count; j++)
            {
                DF398[j] = Convert.ToUInt16((buf.Substring(offset, 8)).PadLeft(16, '0'), 2);
                offset += 8;
            }
            for (int j = 0; j < listsatindex.Count; j++)
            {
                DF416[j] = Convert.ToUInt16((buf.Substring(offset, 10)).PadLeft(16, '0'), 2);
                offset += 10;
            }
            //信号数据
            //伪距

            ulong subdf395 = 0;
            int valueBit_;
            for (int j = 0; j < listsatindex.Count; j++)
            {
                // Same row extraction as in the MSM5 decoder: satellite j's cell bits end up in
                // the lowest listsignalindex.Count bits.
                subdf395 = (DF405 << j * (listsignalindex.Count)) >> (celllength - listsignalindex.Count);

                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = (int)(subdf395 << (64 - listsignalindex.Count + k1) >> 63);
                    if (valueBit_ == 1)
                    {
                        // Signed 20-bit fine pseudorange, sign-extended to 32 characters; it is
                        // scaled by 2^-29 ms further down.
                        DF408[j, k1] = Convert.ToInt32((buf.Substring(offset, 20)).PadLeft(32, buf[offset]), 2);
                        offset += 20;
                    }
                    else
                    { DF408[j, k1] = 0; }
                }
            }
            //相位
            for (int j = 0; j < listsatindex.Count; j++)
            {
                subdf395 = (DF405 << j * (listsignalindex.Count)) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = (int)(subdf395 << (64 - listsignalindex.Count + k1) >> 63);
                    if (valueBit_ == 1)
                    {
                        // Signed 24-bit fine phase, scaled by 2^-31 ms further down.
                        DF407[j, k1] = Convert.ToInt32((buf.Substring(offset, 24)).PadLeft(32, buf[offset]), 2);
                        offset += 24;
                    }
                    else
                    { DF407[j, k1] = 0; }
                }
            }
            //PhR
            for (int j = 0; j < listsatindex.Count; j++)
            {
                subdf395 = (DF405 << j * (listsignalindex.Count)) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = (int)(subdf395 << (64 - listsignalindex.Count + k1) >> 63);
                    if (valueBit_ == 1)
                    {
                        // This 10-bit field is stored in DF403 and not used further.
                        DF403[j, k1] = Convert.ToUInt16((buf.Substring(offset, 10)).PadLeft(16, '0'), 2);
                        offset += 10;
                    }
                    else
                    { DF403[j, k1] = 0; }
                }
            }
            //Ph模糊度指示符
            for (int j = 0; j < listsatindex.Count; j++)
            {
                subdf395 = (DF405 << j * (listsignalindex.Count)) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = (int)(subdf395 << (64 - listsignalindex.Count + k1) >> 63);
                    if (valueBit_ == 1)
                    {
                        // One bit per present cell, stored but not used further.
                        DF404[j, k1] = Convert.ToUInt16((buf.Substring(offset, 1)).PadLeft(16, '0'), 2);
                        offset += 1;
                    }
                    else
                    { DF404[j, k1] = 0; }
                }
            }
            //CNR
            for (int j = 0; j < listsatindex.Count; j++)
            {
                subdf395 = (DF405 << j * (listsignalindex.Count)) >> (celllength - listsignalindex.Count);
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    valueBit_ = 0;
                    valueBit_ = (int)(subdf395 << (64 - listsignalindex.Count + k1) >> 63);
                    if (valueBit_ == 1)
                    {
                        // This last 10-bit field becomes the signal strength after division by 16.
                        DF420[j, k1] = Convert.ToUInt16((buf.Substring(offset, 10)).PadLeft(16, '0'), 2);
                        offset += 10;
                    }
                    else
                    { DF420[j, k1] = 0; }
                }
            }
            //卫星数据 毫秒数dm
            double rrom_dm;
            GPStime nowtime = new GPStime();
            GPStime nowtime_tmp = new GPStime();
            if (isReal)
            {
                nowtime_tmp = new GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            }
            else
            {
                nowtime_tmp = new GPStime(utcDataTime.AddSeconds(leapSeconds));
            }

            nowtime.Week = nowtime_tmp.Week;
            nowtime.Second = DF004/1000.0;//周内秒
            nowtime += 14.0;//从北斗时算过来，要加14秒
            // Real-time half-week correction as in the MSM5 decoder. For example, a message at
            // 604700 s against a clock at 100 s differs by 604600 > 302400, so the epoch is moved
            // into the previous week.
            if (isReal && nowtime - nowtime_tmp > 302400.0)
            {
                nowtime.Week = nowtime.Week-1;
            }
            else if (isReal && nowtime_tmp - nowtime > 302400.0)
            {
                nowtime.Week = nowtime.Week+1;
            }

            //说明已经解算过来上一历元
            if (Math.Abs(lastMsgTime_MSM6.Second - nowtime.Second) >= 0.000001)
            {
                //代表时间已经更新
                listobs_MSM6_CMP.Clear();

                //更新当前解算完的认为是上一历元的时间
                lastMsgTime_MSM6 = nowtime.Clone();
            }

            //----每个被访问导航系统卫星的观测值-----

            for (int j = 0; j < listsatindex.Count; j++)
            {
                CmpObsev obs = new CmpObsev();
                obs.Prn = (short)listsatindex[j];

                //所有的伪距、相位和多普勒要依次进行正确移位，以及有效性判断再进行赋值。以下针对一个卫星所有信号的观测值。先得到所有的观测值（用可能存在的最大值计算）
                for (int k1 = 0; k1 < listsignalindex.Count; k1++)
                {
                    // Same composition as in the MSM5 decoder, but the 20-bit fine value is scaled
                    // by 2^-29.
                    rrom_dm = (DF398[j] + DF416[j] / Math.Pow(2, 10) + DF408[j, k1] / Math.Pow(2, 29)) * BaseData.C / 1000.0;
                    // The 24-bit fine phase is scaled by 2^-31, giving a finer step than in MSM5.
                    double L1_0 = (DF398[j] + DF416[j] / Math.Pow(2, 10) + DF407[j, k1] / Math.Pow(2, 31)) * BaseData.C / 1000.0;
                    // For example, a raw value of 720 gives 45.0.
                    double rsig_val_1 = DF420[j, k1] / Math.Pow(2, 4);

                    //如果信号的伪距或相位不为0的时候再赋值
                    if (DF408[j, k1] != 0 || DF407[j, k1] != 0)
                    {
                        // MSM6 carries no Doppler, so no D field is written in any band.
                        if (listsignalindex[k1] == bdSigMask[0] || listsignalindex[k1] == bdSigMask[1] || listsignalindex[k1] == bdSigMask[2])
                        {
                            //7.6.8 修改
                            if (Math.Abs(DF408[j, k1]) == 524288)
                            {
                                // 524288 is the magnitude of the most negative 20-bit value, and
                                // that extreme zeroes the pseudorange.
                                rrom_dm = 0.0;
                            }
                            // 8388608 is the magnitude of the most negative 24-bit value, and it
                            // zeroes the phase.
                            if (Math.Abs(DF407[j, k1]) == 8388608)
                            {
                                L1_0 = 0.0;
                            }

                            GPSData.Channel bdCode = GetBDSCode(listsignalindex[k1]);
                            // Same slot rule as in the MSM5 decoder: keyed on C1, the first signal
                            // goes to the unsuffixed fields and later ones to P1 and the A fields.
                            if (obs.C1 != 0.0)
                            {
                                obs.P1 = rrom_dm;
                                obs.L1A = L1_0 / BaseData.cl1;
                                obs.S1A = rsig_val_1;
                                obs.Ch1A = bdCode;

                            }
                            else
                            {
                                obs.C1 = rrom_dm;
                                obs.L1 = L1_0 / BaseData.cl1;
                                obs.S1 = rsig_val_1;
                                obs.Ch1 = bdCode;

                            }
                        }
                        else if (listsignalindex[k1] == bdSigMask[3] || listsignalindex[k1] == bdSigMask[4] || listsignalindex[k1] == bdSigMask[5])
                        {
                            //7.6.8 修改
                            if (Math.Abs(DF408[j, k1]) == 524288)
                            {
                                rrom_dm = 0.0;
                            }
                            if (Math.Abs(DF407[j, k1]) == 8388608)
                            {
                                L1_0 = 0.0;
                            }
                            GPSData.Channel bdCode = GetBDSCode(listsignalindex[k1]);
                            // Band 5 is keyed on P5, so a zeroed first pseudorange lets the next
                            // band-5 signal overwrite the first slots.
                            if (obs.P5 != 0.0)
                            {
                                obs.P5A = rrom_dm;
                                obs.L5A = L1_0 / BaseData.cl5;
                                obs.S5A = rsig_val_1;
                                obs.Ch5A = bdCode;

                            }
                            else
                            {
                                obs.P5 = rrom_dm;
                                obs.L5 = L1_0 / BaseData.cl5;
                                obs.S5 = rsig_val_1;
                                obs.Ch5 = bdCode;

                            }
                        }
                        else if (listsignalindex[k1] == bdSigMask[6] || listsignalindex[k1] == bdSigMask[7] || listsignalindex[k1] == bdSigMask[8])
                        {
                            //7.6.8 修改
                            if (Math.Abs(DF408[j, k1]) == 524288)
                            {
                                rrom_dm = 0.0;
                            }
                            if (Math.Abs(DF407[j, k1]) == 8388608)
                            {
                                L1_0 = 0.0;
                            }
                            GPSData.Channel bdCode = GetBDSCode(listsignalindex[k1]);
                            // Band 2 is keyed on P2; later signals fill C2A and the other A
                            // fields.
                            if (obs.P2 != 0.0)
                            {
                                obs.C2A = rrom_dm;
                                obs.L2A = L1_0 / BaseData.cl2;
                                obs.S2A = rsig_val_1;
                                obs.Ch2A = bdCode;

                            }
                            else
                            {
                                obs.P2 = rrom_dm;
                                obs.L2 = L1_0 / BaseData.cl2;
                                obs.S2 = rsig_val_1;
                                obs.Ch2 = bdCode;

                            }
                        }
                    }
                }

                // One record per masked satellite is appended for this message.
                listobs_MSM6_CMP.Add(obs);
            }

            //如果在这个消息中，是一个完整的历元
            if (isEndEpoch_MSM6)
            {
                //---------------读取出完整的一个历元的GNSS观测值----------------
                GnssEpoch_MSM6 = null;

                GnssEpoch_MSM6 = new EpochObserv();

                GnssEpoch_MSM6.EpochTime = nowtime.Clone();
                GnssEpoch_MSM6.Cmp.CmpObsevN = listobs_MSM6_CMP.ToArray();
                // The count is cast to short, matching the obsnum field type.
                GnssEpoch_MSM6.Cmp.obsnum = (short)listobs_MSM6_CMP.Count;
                GnssEpoch_MSM6.Cmp.Gpstime = nowtime.Clone();

                // The MSM6 GPS, GLONASS and Galileo lists are packed and cleared here as well,
                // whatever they hold.
                GnssEpoch_MSM6.Gps.GpsObsevN = listobs_MSM6_GPS.ToArray();
                GnssEpoch_MSM6.Gps.obsnum = (short)listobs_MSM6_GPS.Count;
                GnssEpoch_MSM6.Gps.Gpstime = nowtime.Clone();

                GnssEpoch_MSM6.Glo.GlonassObsevN = listobs_MSM6_GLO.ToArray();
                GnssEpoch_MSM6.Glo.obsnum = (short)listobs_MSM6_GLO.Count;

                GnssEpoch_MSM6.Gal.GALObsevN = listobs_MSM6_GAL.ToArray();
                GnssEpoch_MSM6.Gal.obsnum = (short)listobs_MSM6_GAL.Count;
                GnssEpoch_MSM6.Gal.Gpstime = nowtime.Clone();

                // Appended only when this message closed the epoch.
                GNSSObservs.Add(GnssEpoch_MSM6);

                listobs_MSM6_CMP.Clear();
                listobs_MSM6_GPS.Clear();
                listobs_MSM6_GLO.Clear();
                listobs_MSM6_GAL.Clear();

                // Set to true here and never reset in this method.
                _bIs_MSM6Finished = true;
            }
            // Returned whether or not an epoch was completed.
            return 1;
        }

    }
}
