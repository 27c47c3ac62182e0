/*
 * Decodes RTCM 3.2 GPS MSM3 (1073) and MSM4 (1074) messages into GpsObsev records and groups them
 * into EpochObserv epochs. Each method turns the message bytes into a string of '0' and '1'
 * characters and walks it with one bit cursor n. It reads the header fields, the satellite, signal
 * and cell masks, then per-satellite and per-cell blocks in the fixed order the message lays them
 * out. Rebuilt code and phase ranges are sorted into L1, L2 and L5 fields by signal id and
 * appended to a per-method list held in class state. When the multiple-message flag is 0, the
 * method packs that list, with the matching CMP, GLO and GAL lists, into one epoch, adds it to
 * GNSSObservs, clears the lists and sets its finished flag.
 */
using GPSData;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Code
{
    public partial class RTCM32Decoder
    {
        /// <summary>
        /// Reads one MSM3 message from _data at index. Fields are consumed strictly in sequence, so
        /// changing any width or position shifts every later read. Returns -1 when the cell count
        /// is out of range, without touching the observation lists, but isEndEpoch_MSM3 has already
        /// been set by then. Returns 1 otherwise.
        /// </summary>
        public int DecodeRTCM32_1073Msg()//GPS MSM3  对流动站GPS观测值
        {

            // Bits are read starting three bytes past index, so position 0 is the first bit of the
            // 12-bit message number. A string shorter than the fields read makes Substring throw,
            // and nothing here catches it.
            string qinjinzhi = GetRawBitString(_data, (int)(index + 3), _MsgLength);//qinjinzhi是完整byte2进制字符串的起始位置

            //计算qinjinzhi的长度
            int n = 0;
            // 消息号
            Convert.ToInt16(qinjinzhi.Substring(n, 12).PadLeft(16, '0'), 2);
            // n must advance by exactly each field's width: 12, 12, 30, 1, 3, 7, 2, 2, 1 and 3
            // bits. That puts the satellite mask at bit 73, the signal mask at bit 137 and the
            // cell mask at bit 169.
            n += 12;
            // 参考站ID
            Convert.ToInt16(qinjinzhi.Substring(n, 12).PadLeft(16, '0'), 2);
            n += 12;


            //时间戳
            Int32 timestap = Convert.ToInt32(qinjinzhi.Substring(n, 30).PadLeft(32, '0'), 2);
            n += 30;
            //多电文标志
            Int16 MsgMark = Convert.ToInt16(qinjinzhi.Substring(n, 1).PadLeft(16, '0'), 2);
                n++;
            // With the flag set, the epoch stays open and this call only adds to the GPS list.
            // With 0, the epoch is closed at the end of this call.
            if (MsgMark == 1) isEndEpoch_MSM3 = false;
            else isEndEpoch_MSM3 = true;
            // 历元计时器
            Convert.ToInt16(qinjinzhi.Substring(n, 3).PadLeft(16, '0'), 2);
            n += 3;
            //时钟锁定时间标示
            Convert.ToInt16(qinjinzhi.Substring(n, 7).PadLeft(16, '0'), 2);
            n += 7;
            //电离层延迟校正标示
            Convert.ToInt16(qinjinzhi.Substring(n, 2).PadLeft(16, '0'), 2);
            n += 2;
            //参考站标识
            Convert.ToInt16(qinjinzhi.Substring(n, 2).PadLeft(16, '0'), 2);
            n += 2;
            //滚动指示符
            Convert.ToInt16(qinjinzhi.Substring(n, 1).PadLeft(16, '0'), 2);
            n++;
            //IODS
            Convert.ToInt16(qinjinzhi.Substring(n, 3).PadLeft(16, '0'), 2);
            n += 3;
            //卫星掩码
            UInt64 RreserveN = Convert.ToUInt64(qinjinzhi.Substring(n, 64).PadLeft(64, '0'), 2);
            n += 64;
            //信号掩码
            UInt32 MaskOfSatellite = Convert.ToUInt32(qinjinzhi.Substring(n, 32).PadLeft(32, '0'), 2);
            n += 32;




            //卫星id
            List<int> MaskOfSateallitesList = new List<int>();////卫星掩码表值为1的卫星prn列表////数据从高位向量低位，值为1时，表示此位代表序号(1-64)的卫星在观测数据内，相反则不在。 
            // RreserveN holds the 64 satellite-mask bits, with the first bit read as its most
            // significant bit. The 32-bit value read after it is walked further down to build the
            // signal id list.
            int variableName3 = 0;
            for (int i = 0; i < 64; i++)//遍历卫星掩码，提取卫星prn
            {
                variableName3 = i + 1;
                UInt32 Value_Mask;
                // Shifting left by i then right by 63 leaves bit i counted from the top. A mask
                // whose two top bits are 1 yields PRNs 1 and 2, and the list always comes out in
                // ascending PRN order.
                Value_Mask = (UInt32)((RreserveN << i) >> 63) & 1;//左移i位后右移63位，得到左移前第i+1位的值
                if (1 == Value_Mask)//True则说明prn=i+1的卫星有观测值
                {
                    MaskOfSateallitesList.Add(variableName3);//第i位对应的卫星prn=i+1
                }
            }

            //信号id
            List<int> MaskOfSignalList = new List<int>();////数据从高位向量低位，值为1时，表示此位代表序号(1-32)的信号在观测数据内，相反则不在。
            int variableName4 = 0;
            for (int i = 0; i < 32; i++)//遍历信号掩码，提取信号id
            {
                variableName4 = i + 1;
                uint Value_Mask;
                // Same extraction on 32 bits, giving ids 1..32 in ascending order. This order
                // fixes the Signal index used in every per-cell array and in the final loop.
                Value_Mask = ((MaskOfSatellite << i) >> 31) & 1;//左移i位后右移31位，得到左移前第i+1位的值
                if (1 == Value_Mask)//True则说明id=i+1的信号有观测值
                {
                    MaskOfSignalList.Add(variableName4);//第i位对应的信号id=i+1
                }
            }




            int Num_SatMask = MaskOfSateallitesList.Count();//卫星个数
            int Num_SigMask = MaskOfSignalList.Count();
            // Each satellite and signal pair is one cell bit. For example, 6 satellites and 2
            // signals give a 12-bit cell mask.
            int Nc_CellMask = Num_SatMask * Num_SigMask;//卫星和信号的乘积
            // More than 64 cells cannot fit the ulong used for the cell mask. Zero means the
            // satellite or signal mask was empty. Both cases return -1.
            if (Nc_CellMask <= 0 || Nc_CellMask > 64) return -1;
            // The Nc bits sit right-aligned in CellMaskN. Satellite s owns the Nsig bits starting
            // s*Nsig positions below the top of that field.
            UInt64 CellMaskN = Convert.ToUInt64(qinjinzhi.Substring(n, Nc_CellMask).PadLeft(64, '0'), 2);
            n += Nc_CellMask;

            //****************************卫星部分****************************
            UInt16[] GnssRough_RangeN = new UInt16[Num_SatMask];//GNSS卫星的粗测距毫秒余数
            // The 2-D arrays are indexed by satellite order in MaskOfSateallitesList and signal
            // order in MaskOfSignalList, not by PRN or id. Cells left out by the cell mask keep 0.
            Int16[,] GnssModulo1ms_RangeN = new Int16[Num_SatMask, Num_SigMask];
            Int32[,] GnssFineRangeN = new Int32[Num_SatMask, Num_SigMask];
            UInt16[,] GnssLockTimeN = new UInt16[Num_SatMask, Num_SigMask];
            //DF398 GNSS卫星粗测距的毫秒余数，长度10位，单位1/1024毫秒
            for (int Signal = 0; Signal < Num_SatMask; Signal++)
            {
                // One 10-bit value per satellite, in satellite order, read before any cell data.
                // It is later divided by 2^10 as a fraction of a millisecond.
                GnssRough_RangeN[Signal] = Convert.ToUInt16(qinjinzhi.Substring(n, 10).PadLeft(16, '0'), 2);
                n += 10;
            }


            //                                                         //******精测距******
            //DF400GNSS卫星的剩余的精测距观测值，单位ms
            for (int SatelliteOrder = 0; SatelliteOrder < Num_SatMask; SatelliteOrder++)
            {
                // Worked example with 2 satellites, 3 signals and cell bits 101110. For satellite
                // 0 the result is 0b101. For satellite 1, the left shift by 3 and right shift by 3
                // give 0b101110, whose low bits 110 are its own. The higher bits of earlier
                // satellites are dropped by the next shift.
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << SatelliteOrder * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    // Because + binds tighter than <<, the shift is 64 - Nsig + SignalMask. 64 -
                    // Nsig moves this satellite's bits to the top, SignalMask selects one, and >>
                    // 63 leaves 0 or 1. With bits 110, signals 0 and 1 give 1 and signal 2 gives
                    // 0.
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值
                    if (1 == Value_Mask)
                    {
                        // The 15-bit two's-complement field is sign-extended by padding with its
                        // own first character. "100000000000000" becomes "1100000000000000", which
                        // is -16384.
                        GnssModulo1ms_RangeN[SatelliteOrder, SignalMask] = Convert.ToInt16(qinjinzhi.Substring(n, 15).PadLeft(16, qinjinzhi[n]), 2);
                        n += 15;
                    }
                    else
                    {
                        // Absent cells take no bits, so n advances only for present cells. Every
                        // cell block must walk the cells in the same satellite-major order, or
                        // later fields are read from the wrong bits.
                        GnssModulo1ms_RangeN[SatelliteOrder, SignalMask] = 0;
                    }
                }
            }
            //                                                         //*******精相位距离***********
            //DF401GNSS卫星的精相位距离观测值，单位ms
            for (int Satellite = 0; Satellite < Num_SatMask; Satellite++)
            {
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << Satellite * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值

                    //***执行对应
                    if (1 == Value_Mask)
                    {
                        // The 22-bit signed field is sign-extended to 32 bits the same way. Its
                        // most negative value is -2097152.
                        GnssFineRangeN[Satellite, SignalMask] = Convert.ToInt32(qinjinzhi.Substring(n, 22).PadLeft(32, qinjinzhi[n]), 2);
                        n += 22;
                    }
                    else
                    {
                        GnssFineRangeN[Satellite, SignalMask] = 0;
                    }
                }
            }



            //                                                         //*******卫星信号锁定时间*********
            //锁定时间值_的单位是对数单位，并被定义为DF402和DF407。DF402表示以秒为单位对应的无符号+符号的比例计量值， 而DF407表示以秒为单位对应的非线性无符号值。
            for (int Satellite = 0; Satellite < Num_SatMask; Satellite++)
            {
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << Satellite * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值

                    //***执行对应
                    if (1 == Value_Mask)
                    {
                        // A 4-bit per-cell value, 0..15. Each present cell in MSM3 takes 15 + 22 +
                        // 4 + 1 = 42 bits across the four blocks.
                        GnssLockTimeN[Satellite, SignalMask] = Convert.ToUInt16(qinjinzhi.Substring(n, 4).PadLeft(4, '0'), 2);
                        n += 4;
                    }
                    else
                    {
                        GnssLockTimeN[Satellite, SignalMask] = 0;
                    }
                }
            }

            //***************卫星相关部分****************
            //DF420GNSS 模糊检测度的标识符,最高位为1时源于模糊指示符的若干偏差
            //***保存的为各个信号的状态标识符***
            UInt16[,] GnssModuleSymbol = new UInt16[Num_SatMask, Num_SigMask];
            for (int Satellite = 0; Satellite < Num_SatMask; Satellite++)
            {
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << Satellite * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值

                    //***执行对应
                    if (1 == Value_Mask)
                    {
                        // A 1-bit per-cell value and the last cell field of MSM3. PadLeft(1)
                        // leaves the single character as it is.
                        GnssModuleSymbol[Satellite, SignalMask] = Convert.ToUInt16(qinjinzhi.Substring(n, 1).PadLeft(1, '0'), 2);
                        n += 1;
                    }
                    else
                    {
                        GnssModuleSymbol[Satellite, SignalMask] = 0;
                    }
                }
            }


            //   ***************信号部分*****************************



            //确认统一性
            GPStime obstime = new GPStime();
            // castedtime only supplies the week and a reference second. It comes from the system
            // clock in real-time mode and from utcDataTime otherwise, with leapSeconds added to
            // the UTC value.
            GPStime castedtime = new GPStime();
            if (isReal)
            {
                castedtime = new GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            }
            else
            {
                castedtime = new GPStime(utcDataTime.AddSeconds(leapSeconds));
            }
            obstime.Week = castedtime.Week;
            // The timestamp is milliseconds of week. For example, 345600000 gives second 345600.0.
            obstime.Second = timestap / 1000.0;
            // In real-time mode, a gap of more than half a week (302400 s) between the message
            // time and the clock is taken to mean the epoch belongs to the adjacent week. For
            // example, the clock at second 10 and a message at 604790 gives week-1, and the
            // clock at 604790 and a message at second 10 gives week+1.
            if (isReal && obstime.Second - castedtime.Second > 302400)
            {
                obstime.Week--;
            }
            else if (isReal && castedtime.Second - obstime.Second > 302400)
            {
                obstime.Week++;
            }
            // Only the second of week is compared with the previous MSM3 message, not the week. A
            // new value discards GPS observations gathered for an earlier epoch that never closed.
            // A repeated second keeps adding to the same list.
            if (Math.Abs(lastMsgTime_MSM3.Second - obstime.Second) >= 1e-6)
            {
                listobs_MSM3_GPS.Clear();
                lastMsgTime_MSM3 = obstime.Clone();
            }



            //解码
            for (int SatelliteOrder = 0; SatelliteOrder < Num_SatMask; SatelliteOrder++)
            {
                GpsObsev obs = new GpsObsev();

                //伪距
                obs.Prn = (short) MaskOfSateallitesList[SatelliteOrder];
                // One GpsObsev is built per satellite in the mask. It is added to the list even if
                // none of its cells pass the check below.
                for (int Signal = 0; Signal < Num_SigMask; Signal++)
                {
                    // Pseudorange in metres: Nms_GPS[Prn] whole milliseconds, plus rough/2^10 ms,
                    // plus fine/2^24 ms, times c/1000. For example, 70 ms with rough 512 and fine
                    // 0 gives 70.5 ms × 299792.458 = 21135368.289 m.
                    double dRange = (Nms_GPS[obs.Prn] + GnssRough_RangeN[SatelliteOrder] / (Math.Pow(2, 10)) + GnssModulo1ms_RangeN[SatelliteOrder, Signal] / (Math.Pow(2, 24))) * (2.99792458e8) / 1000;
                    // The phase range uses the same millisecond base, but the 22-bit value is
                    // scaled by 2^29 instead of 2^24.
                    double dPhaseRange = (Nms_GPS[obs.Prn] + GnssRough_RangeN[SatelliteOrder] / (Math.Pow(2, 10)) + GnssFineRangeN[SatelliteOrder, Signal] / (Math.Pow(2, 29))) * (2.99792458e8) / 1000;                                        

                    // Cells where both fine values are 0 are skipped. This covers every absent
                    // cell and any present cell whose two fields both read 0. Signal ids matching
                    // gpsSigMask entries 0–2 or 12–14 fill L1, entries 3–8 fill L2 and entries
                    // 9–11 fill L5. Ids matching none are dropped.
                    if (GnssModulo1ms_RangeN[SatelliteOrder, Signal] != 0 || GnssFineRangeN[SatelliteOrder, Signal] != 0)
                    {

                        //GPS L1C/A
                        if (MaskOfSignalList[Signal] == gpsSigMask[0] ||
                            MaskOfSignalList[Signal] == gpsSigMask[1] ||
                            MaskOfSignalList[Signal] == gpsSigMask[2] ||
                            MaskOfSignalList[Signal] == gpsSigMask[12] ||
                            MaskOfSignalList[Signal] == gpsSigMask[13] ||
                            MaskOfSignalList[Signal] == gpsSigMask[14])
                        {
                            // A code or phase field at its most negative value, -16384 or
                            // -2097152, gives a range of 0 in place of the computed one. The cell
                            // is still stored.
                            if (Math.Abs((int)GnssModulo1ms_RangeN[SatelliteOrder, Signal]) == 16384)
                                dRange = 0;
                            if (Math.Abs(GnssFineRangeN[SatelliteOrder, Signal]) == 2097152)
                                dPhaseRange = 0;
                            Channel num = GetGPSCode(MaskOfSignalList[Signal]);
                            // Signals arrive in ascending id order. The first L1 match fills C1,
                            // L1 and Ch1. Once C1 is non-zero, a later match goes to P1, L1A and
                            // Ch1A, and a third would overwrite those. If the first had its dRange
                            // zeroed, C1 stays 0 and the next L1 match takes the primary slot.
                            if (obs.C1 != 0)
                            {
                                obs.P1 = dRange;
                                obs.L1A = dPhaseRange / BaseData.gl1;
                                obs.Ch1A = num;
                            }
                            else
                            {
                                obs.C1 = dRange;
                                obs.L1 = (dPhaseRange / BaseData.gl1);
                                obs.Ch1 = num;
                            }
                        }


                        //GPS L2C/A
                        else if (MaskOfSignalList[Signal] == gpsSigMask[3] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[4] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[5] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[6] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[7] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[8])
                        {
                            if (Math.Abs((int)GnssModulo1ms_RangeN[SatelliteOrder, Signal]) == 16384)
                                dRange = 0;
                            if (Math.Abs(GnssFineRangeN[SatelliteOrder, Signal]) == 2097152)
                                dPhaseRange = 0;
                            Channel num = GetGPSCode(MaskOfSignalList[Signal]);
                            // For L2 the primary slot is P2, L2 and Ch2, and the secondary is C2A,
                            // L2A and Ch2A. The same first-come ordering applies.
                            if (obs.P2 != 0)
                            {
                                obs.C2A = dRange;
                                obs.L2A = (dPhaseRange / BaseData.gl2);
                                obs.Ch2A = num;
                            }
                            else
                            {
                                obs.P2 = dRange;
                                obs.L2 = (dPhaseRange / BaseData.gl2);
                                obs.Ch2 = num;
                            }
                        }


                        //GPS L5
                        else if (MaskOfSignalList[Signal] == gpsSigMask[9] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[10] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[11])
                        {
                            if (Math.Abs((int)GnssModulo1ms_RangeN[SatelliteOrder, Signal]) == 16384)
                                dRange = 0;
                            if (Math.Abs(GnssFineRangeN[SatelliteOrder, Signal]) == 2097152)
                                dPhaseRange = 0;
                            Channel num = GetGPSCode(MaskOfSignalList[Signal]);
                            // For L5 the primary slot is P5, L5 and Ch5, and the secondary is P5A,
                            // L5A and Ch5A. It is chosen by whether P5 is already non-zero.
                            if (obs.P5 != 0)
                            {
                                obs.P5A = dRange;
                                obs.L5A = (dPhaseRange / BaseData.gl5);
                                obs.Ch5A = num;
                            }
                            else
                            {
                                obs.P5 = dRange;
                                obs.L5 = (dPhaseRange / BaseData.gl5);
                                obs.Ch5 = num;
                            }
                        }


                    }
                }

                // The list keeps growing across messages with the same second of week until a
                // message with the flag at 0 closes the epoch.
                listobs_MSM3_GPS.Add(obs);
            }

            if (isEndEpoch_MSM3)
            {
                // The epoch gets its own copies of obstime and array snapshots of all four MSM3
                // lists, including whatever the CMP, GLO and GAL lists hold at this point. The Glo
                // block is given no Gpstime here.
                GnssEpoch_MSM3 = null;
                
                GnssEpoch_MSM3 = new EpochObserv();
                GnssEpoch_MSM3.EpochTime = obstime.Clone();

                GnssEpoch_MSM3.Cmp.CmpObsevN = listobs_MSM3_CMP.ToArray();
                GnssEpoch_MSM3.Cmp.obsnum = listobs_MSM3_CMP.Count;
                GnssEpoch_MSM3.Cmp.Gpstime = obstime.Clone();

                GnssEpoch_MSM3.Gps.GpsObsevN = listobs_MSM3_GPS.ToArray();
                GnssEpoch_MSM3.Gps.obsnum = listobs_MSM3_GPS.Count;
                GnssEpoch_MSM3.Gps.Gpstime = obstime.Clone();

                GnssEpoch_MSM3.Glo.GlonassObsevN = listobs_MSM3_GLO.ToArray();
                GnssEpoch_MSM3.Glo.obsnum = listobs_MSM3_GLO.Count;

                GnssEpoch_MSM3.Gal.GALObsevN = listobs_MSM3_GAL.ToArray();
                GnssEpoch_MSM3.Gal.obsnum = listobs_MSM3_GAL.Count;
                GnssEpoch_MSM3.Gal.Gpstime = obstime.Clone();

                // ToArray produced separate arrays, so clearing the lists below leaves the stored
                // epoch's arrays intact.
                GNSSObservs.Add(GnssEpoch_MSM3);

                listobs_MSM3_CMP.Clear();
                listobs_MSM3_GPS.Clear();
                listobs_MSM3_GLO.Clear();
                listobs_MSM3_GAL.Clear();
                // This flag is set only when an epoch is emitted; this method never resets it.
                _bIs_MSM3Finished = true;
            }
            
            // Returns 1 whether or not an epoch was closed by this message.
            return 1;


        }
         /// <summary>
         /// MSM4 uses the same header, masks and cell layout as MSM3. It also carries an 8-bit
         /// whole-millisecond count per satellite and a 6-bit per-cell value kept as signal
         /// strength. State handling and return values mirror DecodeRTCM32_1073Msg, using the MSM4
         /// lists, flags and last time.
         /// </summary>
         public int DecodeRTCM32_1074Msg()//GPS MSM4  对流动站GPS观测值
        {
         
            // Same starting offset and header widths as MSM3, so the cell mask again begins at bit
            // 169.
            String qinjinzhi = GetRawBitString(_data, (index + 3), _MsgLength);//qinjinzhi是完整byte2进制字符串的起始位置
            int n = 0;
            //消息号
            Convert.ToUInt16(qinjinzhi.Substring(n, 12).PadLeft(16, '0'), 2);
            n += 12;
            //参考站ID
            Convert.ToUInt16(qinjinzhi.Substring(n, 12).PadLeft(16, '0'), 2);
            n += 12;
            //时间戳
            UInt32 time_stap = Convert.ToUInt32(qinjinzhi.Substring(n, 30).PadLeft(32, '0'), 2);
            // The 30-bit millisecond-of-week count is read unsigned here. Its values fit either
            // type.
            n += 30;
            //多电文标志
            ushort blockflag = Convert.ToUInt16(qinjinzhi.Substring(n, 1).PadLeft(16, '0'), 2);
                n++;
            // A flag of 1 keeps the MSM4 epoch open; 0 closes it at the end of this call.
            if (blockflag == 1) isEndEpoch_MSM4 = false;
            else isEndEpoch_MSM4 = true;
            //历元计时器
            Convert.ToUInt16(qinjinzhi.Substring(n, 3).PadLeft(16, '0'), 2);
            n += 3;
            //时钟锁定时间标示
            Convert.ToUInt16(qinjinzhi.Substring(n, 7).PadLeft(16, '0'), 2);
            n += 7;
            //电离层延迟校正标示
            Convert.ToUInt16(qinjinzhi.Substring(n, 2).PadLeft(16, '0'), 2);
            n += 2;
            //参考站标识
            Convert.ToUInt16(qinjinzhi.Substring(n, 2).PadLeft(16, '0'), 2);
            n += 2;
            //滚动指示符
            Convert.ToUInt16(qinjinzhi.Substring(n, 1).PadLeft(16, '0'), 2);
            n++;
            //IODS
            Convert.ToUInt16(qinjinzhi.Substring(n, 3).PadLeft(16, '0'), 2);
            n += 3;
            //卫星掩码
            UInt64 RreserveN = Convert.ToUInt64(qinjinzhi.Substring(n, 64).PadLeft(64, '0'), 2);
            n += 64;
            //信号掩码
            UInt32 MaskOfSatellite = Convert.ToUInt32(qinjinzhi.Substring(n, 32).PadLeft(32, '0'), 2);
            n += 32;
            //卫星id
            List<int> MaskOfSatellieList = new List<int>();////数据从高位向量低位，值为1时，表示此位代表序号(1-64)的卫星在观测数据内，相反则不在。
            int variableName3 = 0;
            for (int i = 0; i < 64; i++)//遍历卫星掩码，提取卫星prn
            {
                variableName3 = i + 1;
                uint Value_Mask = 0;
                // The same top-down bit test as in MSM3 gives ascending PRNs 1..64.
                Value_Mask = (uint)((RreserveN << i) >> 63) & 1;

                if (1 == Value_Mask)//True则说明prn=i+1的卫星有观测值
                {
                    MaskOfSatellieList.Add(variableName3);//第i位对应的卫星prn=i+1
                }
            }

            List<int> MaskOfSignalList = new List<int>();////数据从高位向量低位，值为1时，表示此位代表序号(1-32)的信号在观测数据内，相反则不在。
            int variableName4 = 0;
            for (int i = 0; i < 32; i++)//遍历信号掩码，提取信号id
            {
                variableName4 = i + 1;
                uint Value_Mask = 0;
                Value_Mask = ((MaskOfSatellite << i) >> 31) & 1;
                if (1 == Value_Mask)//True则说明id=i+1的信号有观测值
                {
                    MaskOfSignalList.Add(variableName4);//第i位对应的信号id=i+1
                }
            }
           
            int Num_SatMask = MaskOfSatellieList.Count();//卫星个数
            int Num_SigMask = MaskOfSignalList.Count();
           int Nc_CellMask = Num_SatMask * Num_SigMask;//卫星和信号的乘积
            // Same limit as MSM3: 1..64 cells, otherwise -1 after isEndEpoch_MSM4 is already set.
            if (Nc_CellMask <= 0 || Nc_CellMask > 64) return -1;
            UInt64 CellMaskN = Convert.ToUInt64(qinjinzhi.Substring(n, Nc_CellMask).PadLeft(64, '0'), 2);
            n += Nc_CellMask;


           
            //卫星相关信息
            UInt16[] GnssRough_RangeN = new UInt16[Num_SatMask];//GNSS卫星的整数部分
            // Gnss_PhaseRangeRateN receives the per-satellite 10-bit values read second. It is
            // divided by 2^10 in the range formulas.
            UInt16[] Gnss_PhaseRangeRateN = new UInt16[Num_SatMask];


            Int16[,] GnssModulo1ms_RangeN = new Int16[Num_SatMask, Num_SigMask];
            Int32[,] GnssFineRangeN = new Int32[Num_SatMask, Num_SigMask];
            UInt16[,] GnssHppRange_N = new UInt16[Num_SatMask, Num_SigMask];
            UInt16[,] GnssLockTimeN = new UInt16[Num_SatMask, Num_SigMask];
            UInt16[,] GnssModuleSymbol = new UInt16[Num_SatMask, Num_SigMask];

            //DF397 GNSS卫星粗测距的整毫秒数,长度8位,单位ms
            for (int Signal = 0; Signal < Num_SatMask; Signal++)
            {
                // The 8-bit count, 0..255 ms, is read for every satellite before any 10-bit value.
                // Satellite data comes block by block, so each satellite uses 18 bits in total.
                GnssRough_RangeN[Signal] = Convert.ToUInt16(qinjinzhi.Substring(n, 8).PadLeft(16, '0'), 2);
                n += 8;
            }
            //DF398 GNSS卫星粗测距的毫秒余数，长度10位，单位1/1024毫秒
            for (int Signal = 0; Signal < Num_SatMask; Signal++)
            {
                Gnss_PhaseRangeRateN[Signal] = Convert.ToUInt16(qinjinzhi.Substring(n, 10).PadLeft(16, '0'), 2);
                n += 10;
            }

            //DF400GNSS卫星的剩余的精测距观测值，单位ms
            for (int SatelliteOrder = 0; SatelliteOrder < Num_SatMask; SatelliteOrder++)
            {
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << SatelliteOrder * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值
                    if (1 == Value_Mask)
                    {
                        // Sign extension as in MSM3. The most negative value, -16384, later zeroes
                        // the pseudorange.
                        GnssModulo1ms_RangeN[SatelliteOrder, SignalMask] = Convert.ToInt16(qinjinzhi.Substring(n, 15).PadLeft(16, qinjinzhi[n]), 2);
                        n += 15;
                    }
                    else
                    {
                        GnssModulo1ms_RangeN[SatelliteOrder, SignalMask] = 0;
                    }
                }
            }


            //DF401GNSS卫星的精相位距离观测值，单位ms
            for (int SatelliteOrder = 0; SatelliteOrder < Num_SatMask; SatelliteOrder++)
            {
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << SatelliteOrder * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值
                    if (1 == Value_Mask)
                    {
                        // 22-bit signed phase field. -2097152 later zeroes the phase range.
                        GnssFineRangeN[SatelliteOrder, SignalMask] = Convert.ToInt32(qinjinzhi.Substring(n, 22).PadLeft(32, qinjinzhi[n]), 2);
                        n += 22;
                    }
                    else
                    {
                        GnssFineRangeN[SatelliteOrder, SignalMask] = 0;
                    }
                }
            }

            //*******相位距离锁定时间标志***********
            for (int Satellite = 0; Satellite < Num_SatMask; Satellite++)
            {
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << Satellite * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值

                    //***执行对应
                    if (1 == Value_Mask)
                    {
                        // A 4-bit per-cell value stored in GnssHppRange_N. Each present MSM4 cell
                        // takes 15 + 22 + 4 + 1 + 6 = 48 bits in total; 10 present cells use 480
                        // bits.
                        GnssHppRange_N[Satellite, SignalMask] = Convert.ToUInt16(qinjinzhi.Substring(n, 4).PadLeft(16, '0'), 2);
                        n += 4;
                    }
                    else
                    {
                        GnssHppRange_N[Satellite, SignalMask] = 0;
                    }
                }
            }



            //*******半周模糊度标志*********
            for (int Satellite = 0; Satellite < Num_SatMask; Satellite++)
            {
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << Satellite * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值

                    //***执行对应
                    if (1 == Value_Mask)
                    {
                        // A 1-bit per-cell value stored in GnssLockTimeN.
                        GnssLockTimeN[Satellite, SignalMask] = Convert.ToUInt16(qinjinzhi.Substring(n, 1).PadLeft(1, '0'), 2);
                        n += 1;
                    }
                    else
                    {
                        GnssLockTimeN[Satellite, SignalMask] = 0;
                    }
                }
            }

           
            //DF403 GNSS信号载噪比，作为信号强度保存
            for (int Satellite = 0; Satellite < Num_SatMask; Satellite++)
            {
                UInt64 CellMask_binary_eachsignal =
                    CellMaskN << Satellite * (Num_SigMask) >> (Nc_CellMask - Num_SigMask);//截取每颗卫星的Signal部分，（1）左移，第SatelliteOrder颗卫星对应信号的标识符置于最左；（2）右移，取Signal各位bit
                for (int SignalMask = 0; SignalMask < Num_SigMask; SignalMask++)
                {
                    UInt64 Value_Mask = 0;
                    Value_Mask = (CellMask_binary_eachsignal << (64 - Num_SigMask) + SignalMask) >> 63;//（左移）ChMask[SignalXX]提取最高位为这次for循环对应的信号，右移63为提取对应的信号掩码值

                    //***执行对应
                    if (1 == Value_Mask)
                    {
                        // A 6-bit per-cell value, 0..63. It is stored unscaled and copied into the
                        // S1, S2 or S5 fields below.
                        GnssModuleSymbol[Satellite, SignalMask] = Convert.ToUInt16(qinjinzhi.Substring(n, 6).PadLeft(16, '0'), 2);
                        n += 6;
                    }
                    else
                    {
                        GnssModuleSymbol[Satellite, SignalMask] = 0;
                    }
                }
            }

            //************************************信号执行部分******************************
            //确认统一性
            GPStime obstime = new GPStime();
            // Week selection and the half-week rollover match MSM3, based on the real-time clock
            // or on utcDataTime.
            GPStime castedtime = new GPStime();
            if (isReal)
            {
                castedtime = new GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            }
            else
            {
                castedtime = new GPStime(utcDataTime.AddSeconds(leapSeconds));
            }
            obstime.Week = castedtime.Week;
            obstime.Second = time_stap / 1000.0;
            // More than 302400 s from the clock means the epoch belongs to the previous or next
            // week, in real-time mode only.
            if (isReal && obstime.Second - castedtime.Second > 302400)
            {
                obstime.Week--;
            }
            else if (isReal && castedtime.Second - obstime.Second > 302400)
            {
                obstime.Week++;
            }
            // Compared with lastMsgTime_MSM4 only, so MSM3 and MSM4 epochs accumulate
            // independently.
            if (Math.Abs(lastMsgTime_MSM4.Second - obstime.Second) >= 1e-6)
            {
                listobs_MSM4_GPS.Clear();
                lastMsgTime_MSM4 = obstime.Clone();
            }
            //解码
            for (int SatelliteOrder = 0; SatelliteOrder < Num_SatMask; SatelliteOrder++)
            {
                GpsObsev obs = new GpsObsev();

                //伪距
                obs.Prn = (short) MaskOfSatellieList[SatelliteOrder];
                for (int Signal = 0; Signal < Num_SigMask; Signal++)
                {
                    // Here the whole milliseconds come from the message. For example, 75 ms with
                    // remainder 256 gives 75.25 ms × 299792.458 = 22559382.4645 m.
                    double dRange = (GnssRough_RangeN[SatelliteOrder] + Gnss_PhaseRangeRateN[SatelliteOrder] / (double) (Math.Pow(2, 10)) + GnssModulo1ms_RangeN[SatelliteOrder, Signal] / (double) (Math.Pow(2, 24))) * (2.99792458e8) / 1000;
                    double dPhaseRange = (GnssRough_RangeN[SatelliteOrder] + Gnss_PhaseRangeRateN[SatelliteOrder] / (double) (Math.Pow(2, 10)) + GnssFineRangeN[SatelliteOrder, Signal] / (double) (Math.Pow(2, 29))) * (2.99792458e8) / 1000;
                    // The strength is taken per cell and is 0 for absent cells, which are skipped
                    // by the check below anyway.
                    double Gnsssignalstrength = GnssModuleSymbol[SatelliteOrder, Signal];//信号强度
                    if (GnssModulo1ms_RangeN[SatelliteOrder, Signal] != 0 || GnssFineRangeN[SatelliteOrder, Signal] != 0)
                    {
                        //GPS L1C/A
                        if (MaskOfSignalList[Signal] == gpsSigMask[0] ||
                            MaskOfSignalList[Signal] == gpsSigMask[1] ||
                            MaskOfSignalList[Signal] == gpsSigMask[2] ||
                            MaskOfSignalList[Signal] == gpsSigMask[12] ||
                            MaskOfSignalList[Signal] == gpsSigMask[13] ||
                            MaskOfSignalList[Signal] == gpsSigMask[14])
                        {
                            if (Math.Abs((int)GnssModulo1ms_RangeN[SatelliteOrder, Signal]) == 16384)
                                dRange = 0;
                            if (Math.Abs(GnssFineRangeN[SatelliteOrder, Signal]) == 2097152)
                                dPhaseRange = 0;
                            Channel num = GetGPSCode(MaskOfSignalList[Signal]);
                            // Slot choice follows MSM3, and the strength lands beside the range it
                            // belongs to: S1 for the primary slot, S1A for the secondary.
                            if (obs.C1 != 0)
                            {
                                obs.P1 = dRange;
                                obs.L1A = dPhaseRange / BaseData.gl1;
                                obs.S1A = Gnsssignalstrength;
                                obs.Ch1A = num;
                            }
                            else
                            {
                                obs.C1 = dRange;
                                obs.L1 = (dPhaseRange / BaseData.gl1);
                                obs.S1 = Gnsssignalstrength;
                                obs.Ch1 = num;
                            }
                        }


                        //GPS L2C/A
                        else if (MaskOfSignalList[Signal] == gpsSigMask[3] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[4] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[5] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[6] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[7] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[8])
                        {
                            if (Math.Abs((int)GnssModulo1ms_RangeN[SatelliteOrder, Signal]) == 16384)
                                dRange = 0;
                            if (Math.Abs(GnssFineRangeN[SatelliteOrder, Signal]) == 2097152)
                                dPhaseRange = 0;
                            Channel num = GetGPSCode(MaskOfSignalList[Signal]);
                            // The L2 primary slot is P2 with S2, and the secondary is C2A with
                            // S2A.
                            if (obs.P2 != 0)
                            {
                                obs.C2A = dRange;
                                obs.L2A = (dPhaseRange / BaseData.gl2);
                                obs.S2A = Gnsssignalstrength;
                                obs.Ch2A = num;
                            }
                            else
                            {
                                obs.P2 = dRange;
                                obs.L2 = (dPhaseRange / BaseData.gl2);
                                obs.S2 = Gnsssignalstrength;
                                obs.Ch2 = num;
                            }
                        }


                        //GPS L5
                        else if (MaskOfSignalList[Signal] == gpsSigMask[9] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[10] ||
                                 MaskOfSignalList[Signal] == gpsSigMask[11])
                        {
                            if (Math.Abs((int)GnssModulo1ms_RangeN[SatelliteOrder, Signal]) == 16384)
                                dRange = 0;
                            if (Math.Abs(GnssFineRangeN[SatelliteOrder, Signal]) == 2097152)
                                dPhaseRange = 0;
                            Channel num = GetGPSCode(MaskOfSignalList[Signal]);
                            // The L5 primary slot is P5 with S5, and the secondary is P5A with
                            // S5A.
                            if (obs.P5 != 0)
                            {
                                obs.P5A = dRange;
                                obs.L5A = (dPhaseRange / BaseData.gl5);
                                obs.S5A = Gnsssignalstrength;
                                obs.Ch5A = num;
                            }
                            else
                            {
                                obs.P5 = dRange;
                                obs.L5 = (dPhaseRange / BaseData.gl5);
                                obs.S5 = Gnsssignalstrength;
                                obs.Ch5 = num;
                            }
                        }
                    }
                }

                // Each satellite is added once per message, with any L1, L2 or L5 fields that
                // passed.
                listobs_MSM4_GPS.Add(obs);
            }

            //判断是否完成一次MSM4历元完毕，例如完成一次gps MSM4来判断，（这样，就知道gps里面的数据已经完成了）
            if (isEndEpoch_MSM4)
            {
                // The closing step mirrors MSM3, using the MSM4 lists. Glo again gets no Gpstime.
                GnssEpoch_MSM4 = null;
                GnssEpoch_MSM4 = new EpochObserv();
                GnssEpoch_MSM4.EpochTime = obstime.Clone();

                GnssEpoch_MSM4.Cmp.CmpObsevN = listobs_MSM4_CMP.ToArray();
                GnssEpoch_MSM4.Cmp.obsnum = listobs_MSM4_CMP.Count;
                GnssEpoch_MSM4.Cmp.Gpstime = obstime.Clone();

                GnssEpoch_MSM4.Gps.GpsObsevN = listobs_MSM4_GPS.ToArray();
                GnssEpoch_MSM4.Gps.obsnum = listobs_MSM4_GPS.Count;
                GnssEpoch_MSM4.Gps.Gpstime = obstime.Clone();

                GnssEpoch_MSM4.Glo.GlonassObsevN = listobs_MSM4_GLO.ToArray();
                GnssEpoch_MSM4.Glo.obsnum = listobs_MSM4_GLO.Count;

                GnssEpoch_MSM4.Gal.GALObsevN = listobs_MSM4_GAL.ToArray();
                GnssEpoch_MSM4.Gal.obsnum = listobs_MSM4_GAL.Count;
                GnssEpoch_MSM4.Gal.Gpstime = obstime.Clone();

                // The epoch is stored before the four MSM4 lists are cleared; the arrays taken
                // above are unaffected by the clearing.
                GNSSObservs.Add(GnssEpoch_MSM4);

                listobs_MSM4_CMP.Clear();
                listobs_MSM4_GPS.Clear();
                listobs_MSM4_GLO.Clear();
                listobs_MSM4_GAL.Clear();
                // Set only when an epoch is emitted. Like the MSM3 flag, it is not reset here.
                _bIs_MSM4Finished = true;
            }
            // Returns 1 for every message that passed the cell-count check.
            return 1;

        }
    }
}
