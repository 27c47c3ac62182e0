/*
 * Decodes three RTCM 3.2 multiple-signal messages (1077 for GPS, 1121 and 1122 for BDS) from the
 * current frame bytes into per-satellite observation objects. Each method turns the message body
 * into a '0'/'1' string and walks it with a running bit position: header, satellite mask, signal
 * mask, cell mask, per-satellite fields, then per-cell fields. The raw integers are scaled into
 * metres, cycles and signal strength, and buffered in per-message-kind lists shared across the
 * partial class. When the header's multiple-message bit is 0, the buffered lists are packed into
 * one EpochObserv, appended to GNSSObservs and cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;

namespace Code
{
    /// <summary>
    /// 解码器
    /// </summary>
    public partial class RTCM32Decoder
    {
        /// <summary>
        /// 解码RTCM3.2 1077帧的的GPS信息
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1077Msg()
        {
            // GetRawBitString yields one character per bit, which every Convert call below parses
            // in base 2. Starting at index + 3 skips the three leading bytes of the RTCM 3 frame,
            // so position 0 is the first bit of the 12-bit message number. Every Substring
            // afterwards depends on pos being advanced by exactly each field's width. A message
            // shorter than the fields read makes Substring throw ArgumentOutOfRangeException.
            string ss = GetRawBitString(_data, index + 3, _MsgLength);

            int pos = 0;
            // Header layout in bit order: 12-bit message number, 12-bit station ID, 30-bit epoch
            // time in milliseconds, 1-bit multiple-message flag, then 3, 7, 2, 2, 1 and 3-bit
            // fields. Only the epoch time and the multiple-message flag are used later. The others
            // are parsed only so that pos lands on the satellite mask at bit 169.
            UInt16 iMsgID = Convert.ToUInt16((ss.Substring(pos, 12)).PadLeft(16, '0'), 2);
            pos += 12;
            UInt16 iStaionID = Convert.ToUInt16((ss.Substring(pos, 12)).PadLeft(16, '0'), 2);
            pos += 12;
            UInt32 iTimestamp = Convert.ToUInt32((ss.Substring(pos, 30)).PadLeft(32, '0'), 2);
            pos += 30;
            UInt16 mutipliBit = Convert.ToUInt16((ss.Substring(pos, 1)).PadLeft(16, '0'), 2);
            pos += 1;
            // A 1 here keeps the current epoch open. The observations from this message stay in
            // listobs_MSM7_GPS, and no epoch is emitted at the end of the method.
            if (mutipliBit == 1)
            {//同一历元还有后续电文
                isEndEpoch_MSM7 = false;
            }
            else
            {
                isEndEpoch_MSM7 = true;
            }
            // The next five header fields are read into locals that nothing else in the method
            // uses. Their only effect is advancing pos by 16 bits in total.
            UInt16 issuId = Convert.ToUInt16((ss.Substring(pos, 3)).PadLeft(16, '0'), 2);
            pos += 3;
            UInt16 haltMark = Convert.ToUInt16((ss.Substring(pos, 7)).PadLeft(16, '0'), 2);
            pos += 7;
            UInt16 clkSteeringFlag = Convert.ToUInt16((ss.Substring(pos, 2)).PadLeft(16, '0'), 2);
            pos += 2;
            UInt16 extClkFlag = Convert.ToUInt16((ss.Substring(pos, 2)).PadLeft(16, '0'), 2);
            pos += 2;
            UInt16 smoothInd = Convert.ToUInt16((ss.Substring(pos, 1)).PadLeft(16, '0'), 2);
            pos += 1;
            UInt16 smoothInterval = Convert.ToUInt16((ss.Substring(pos, 3)).PadLeft(16, '0'), 2);
            pos += 3;

            // The 64-character substring already fills 64 bits, so PadLeft does nothing. The first
            // character becomes the most significant bit, and so stands for PRN 1.
            UInt64 satMask = Convert.ToUInt64((ss.Substring(pos, 64)).PadLeft(64, '0'), 2);
            pos += 64;
            UInt32 sigMask = Convert.ToUInt32((ss.Substring(pos, 32)).PadLeft(32, '0'), 2);
            pos += 32;

            //解析GPS的卫星Prn--------
            List<int> prnList = new List<int>();
            int posPrn = 0;
            UInt32 tempUIint = 0;
            // Scans the satellite mask from its most significant bit, so PRNs come out in
            // ascending order. For example, a mask starting "0110" followed by zeros gives prnList
            // = {2, 3}. The list order fixes the order of all per-satellite fields read below.
            for (int i = 0; i < 64; i++)
            {
                posPrn = i + 1;
                // Shifting left by i drops the higher bits, and shifting right by 63 leaves bit i
                // (counted from the top) alone in bit 0.
                tempUIint = (UInt32)((satMask << i) >> 63) & 0x01;
                if (tempUIint == 0x01)
                {
                    prnList.Add(posPrn);
                }
            }

            //解析信号掩码------------
            int posSig = 0;
            List<int> sigList = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                posSig = i + 1;
                // sigMask << i is computed as a 32-bit uint, so higher bits fall off before the
                // shift right by 31 isolates signal bit i + 1. sigList therefore holds 1-based
                // signal IDs in ascending order.
                tempUIint = (((uint)(sigMask << i)) >> 31) & 0x01;
                if (tempUIint == 0x01)
                {
                    sigList.Add(posSig);
                }
            }

            // The cell mask is one bit per satellite/signal pair and must fit the 64-bit cellMask.
            // With no satellites, no signals, or more than 64 pairs, the method returns -1 before
            // reading further. No list or epoch state is touched in that case.
            int lenCellMask = sigList.Count * prnList.Count;
            if (!(lenCellMask > 0 && lenCellMask <= 64))
            {
                return -1;
            }

            // The cell mask is right-aligned in the 64-bit value. Satellite 0's group of
            // sigList.Count bits sits highest, and within each group the first signal's bit is
            // highest.
            UInt64 cellMask = Convert.ToUInt64((ss.Substring(pos, lenCellMask)).PadLeft(64, '0'), 2);//信号是否可用
            //有哪些信号
            pos += lenCellMask;


            // Per-satellite arrays are indexed by position in prnList. Per-cell arrays are indexed
            // [satellite position, signal position]. A cell whose mask bit is 0 consumes no bits
            // and keeps the value 0.
            UInt16[] roughRage = new UInt16[prnList.Count];
            UInt16[] roughRagMod = new UInt16[prnList.Count];
            Int16[] roughPhaseRateRange = new Int16[prnList.Count];
            UInt16[] roughPsedoCarrRanRng = new UInt16[prnList.Count];
            int[,] fineRage = new int[prnList.Count, sigList.Count];
            int[,] carrRng = new int[prnList.Count, sigList.Count];
            UInt16[,] psedoCarrRng = new UInt16[prnList.Count, sigList.Count];
            UInt16[,] lockTimeInd = new UInt16[prnList.Count, sigList.Count];
            UInt16[,] numSig = new UInt16[prnList.Count, sigList.Count];
            Int16[,] phaseRange = new Int16[prnList.Count, sigList.Count];

            //解析每一颗的UInt8
            for (int i = 0; i < prnList.Count; i++)
            {
                // Satellite-level fields come as whole blocks, each covering every satellite in
                // turn: 8-bit rough range, 4-bit field, 10-bit rough-range remainder, then 14-bit
                // signed rate. Reading them out of this order would misalign pos for all following
                // fields.
                roughRage[i] = Convert.ToUInt16((ss.Substring(pos, 8)).PadLeft(16, '0'), 2);
                pos += 8;
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                roughRagMod[i] = Convert.ToUInt16((ss.Substring(pos, 4)).PadLeft(16, '0'), 2);
                pos += 4;
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                roughPsedoCarrRanRng[i] = Convert.ToUInt16((ss.Substring(pos, 10)).PadLeft(16, '0'), 2);
                pos += 10;
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                // Padding with the field's own first bit sign-extends it to 16 bits, and
                // Convert.ToInt16 in base 2 reads 16 bits as two's complement. For example,
                // "11111111111110" becomes "1111111111111110", which is -2. A leading '0' gives a
                // positive value.
                roughPhaseRateRange[i] = Convert.ToInt16((ss.Substring(pos, 14)).PadLeft(16, ss[pos]), 2);
                pos += 14;
            }
            //解析每一个卫星的每一个信号的测量值---------------------------------
            for (int i = 0; i < prnList.Count; i++)
            {
                // Selects satellite i's group of cell bits into the low sigList.Count bits of
                // tmp0; bits from earlier satellites may remain above them. Example with 2
                // satellites, 3 signals, cell bits 101 011: for i = 1, 0b101011 << 3 >> 3 =
                // 0b101011, whose low three bits are 011.
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    // The shift by 64 - sigList.Count moves the group to the top and discards the
                    // earlier satellites' bits above it. The extra shift by j then brings signal
                    // j's bit to the top, and >> 63 isolates it. With the group 011, j = 0 gives 0
                    // and j = 1 gives 1.
                    tmp1 = (((tmp0) << (64 - sigList.Count + j)) >> 63);
                    if (tmp1 == 0x01)
                    {
                        // A 20-bit signed value is sign-extended to 32 bits. Each cell block below
                        // reuses the same mask walk, so the blocks must stay in this order: 20,
                        // 24, 10, 1, 10 and 15 bits per present cell.
                        fineRage[i, j] = Convert.ToInt32((ss.Substring(pos, 20)).PadLeft(32, ss[pos]), 2);
                        pos += 20;
                    }
                    else
                    {
                        fineRage[i, j] = 0;
                    }
                }
            }
            for (int i = 0; i < prnList.Count; i++)
            {
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (((tmp0) << (64 - sigList.Count + j)) >> 63);
                    if (tmp1 == 0x01)
                    {
                        // A 24-bit signed value is sign-extended into int. It is scaled by 2^-31
                        // milliseconds when psedoPhaseRj is formed.
                        carrRng[i, j] = Convert.ToInt32((ss.Substring(pos, 24)).PadLeft(32, ss[pos]), 2);
                        pos += 24;
                    }
                    else
                    {
                        carrRng[i, j] = 0;
                    }
                }
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (((tmp0) << (64 - sigList.Count + j)) >> 63);
                    if (tmp1 == 0x01)
                    {
                        // 10 bits per present cell, unsigned. Reading it keeps pos aligned for the
                        // lock and numSig blocks that follow.
                        psedoCarrRng[i, j] = Convert.ToUInt16((ss.Substring(pos, 10)).PadLeft(16, '0'), 2);
                        pos += 10;
                    }
                    else
                    {
                        psedoCarrRng[i, j] = 0;
                    }
                }
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (((tmp0) << (64 - sigList.Count + j)) >> 63);
                    if (tmp1 == 0x01)
                    {
                        // A single bit per present cell.
                        lockTimeInd[i, j] = Convert.ToUInt16((ss.Substring(pos, 1)).PadLeft(16, '0'), 2);
                        pos += 1;
                    }
                    else
                    {
                        lockTimeInd[i, j] = 0;
                    }
                }
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (((tmp0) << (64 - sigList.Count + j)) >> 63);
                    if (tmp1 == 0x01)
                    {
                        // The 10-bit unsigned value is divided by 16 to give ssi, so 720 gives
                        // 45.0.
                        numSig[i, j] = Convert.ToUInt16((ss.Substring(pos, 10)).PadLeft(16, '0'), 2);
                        pos += 10;
                    }
                    else
                    {
                        numSig[i, j] = 0;
                    }
                }
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (((tmp0) << (64 - sigList.Count + j)) >> 63);
                    if (tmp1 == 0x01)
                    {
                        // A 15-bit signed value; the sign extension is the same as for the
                        // satellite rate. Multiplied by 0.0001 it refines roughPhaseRateRange for
                        // this signal.
                        phaseRange[i, j] = Convert.ToInt16((ss.Substring(pos, 15)).PadLeft(16, ss[pos]), 2);
                        pos += 15;
                    }
                    else
                    {
                        phaseRange[i, j] = 0;
                    }
                }
            }

            // The message carries only time of week, so the week number comes from a reference
            // clock. In real-time mode that is the system UTC clock; otherwise it is utcDataTime.
            // In both cases leapSeconds is added first.
            GPStime MsgTime = new GPStime();
            GPStime curTime = new GPStime();
            if (isReal)
                curTime = new GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            else
                curTime = new GPStime(utcDataTime.AddSeconds(leapSeconds));
            MsgTime.Week = curTime.Week;
            // The 30-bit millisecond count becomes seconds: 345600500 gives 345600.5 s into the
            // week.
            MsgTime.Second = iTimestamp / 1000.0;
            if (isReal)
            {
                // If the message second differs from the clock by more than half a week, it is
                // taken to belong to the neighbouring week on that side. This is checked only in
                // real-time mode.
                if (MsgTime.Second - curTime.Second > 604800.0 / 2.0)
                {
                    MsgTime.Week--;
                }
                else if (curTime.Second - MsgTime.Second > 604800.0 / 2.0)
                {
                    MsgTime.Week++;
                }
            }

            // A new epoch second discards any GPS observations buffered from an earlier epoch that
            // was never closed. Only the Second fields are compared, and only the GPS list is
            // cleared here. lastMsgTime_MSM7 is stored as a clone, so later edits to MsgTime do
            // not alter it.
            if (Math.Abs(lastMsgTime_MSM7.Second - MsgTime.Second) >= 1e-6)
            {
                listobs_MSM7_GPS.Clear();
                this.lastMsgTime_MSM7 = MsgTime.Clone();
            }

            //单个卫星的观测值
            for (int i = 0; i < prnList.Count; i++)
            {
                // One GpsObsev is built per PRN in the mask. It is appended even when none of its
                // signals passes the checks below, leaving it with only Prn set.
                GpsObsev tmpGpsObsev = new GpsObsev();
                tmpGpsObsev.Prn = (Int16)(prnList[i]);
                for (int j = 0; j < sigList.Count; j++)
                {
                    //当前卫星，单个信号的观测值H
                    double phaseRj = (roughRage[i] + roughPsedoCarrRanRng[i] / Math.Pow(2, 10) + fineRage[i, j] / Math.Pow(2, 29)) * 2.99792458e+8 / 1e3;//码
                    // phaseRj (above) is range in milliseconds times 299792.458 m per ms. For
                    // example, rough 70 with remainder 512 gives 70.5 ms, or 21135368.289 m, and a
                    // fine value of 1024 adds 1024/2^29 ms, about 0.572 m. psedoPhaseRj shares the
                    // same millisecond base but adds carrRng at 2^-31 ms resolution.
                    double psedoPhaseRj = (roughRage[i] + roughPsedoCarrRanRng[i] / Math.Pow(2, 10) + carrRng[i, j] / Math.Pow(2, 31)) * 2.99792458e+8 / 1e3;
                    // Signal strength is in 1/16 steps of the raw 10-bit value.
                    double ssi = numSig[i, j] / 16.0;
                    // Phase range rate is the rough value plus the fine value × 0.0001, negated so
                    // that the Doppler below is positive for an approaching satellite.
                    double CPhaseRateRange = -(roughPhaseRateRange[i] + phaseRange[i, j] * 0.0001);
                    // A cell with zero in both fine fields is skipped entirely, whether its mask
                    // bit was 0 or the decoded values happen to be 0.
                    if (fineRage[i, j] != 0 || carrRng[i, j] != 0)
                    {
                        // gpsSigMask entries 0–2 and 12–14 route to the band-1 fields. Entries 3–8
                        // go to band 2 and 9–11 to band 5. A signal matching none of them is
                        // dropped.
                        if (sigList[j] == gpsSigMask[0] ||
                            sigList[j] == gpsSigMask[1] ||
                            sigList[j] == gpsSigMask[2] ||
                            sigList[j] == gpsSigMask[12] ||
                            sigList[j] == gpsSigMask[13] ||
                            sigList[j] == gpsSigMask[14])
                        {
                            // 524288 is 2^19, the magnitude of the most negative 20-bit value; a
                            // cell carrying it gets phaseRj = 0. The 8388608 test below does the
                            // same for the 24-bit field, which is 2^23.
                            if (Math.Abs(fineRage[i, j]) == 524288)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            if (Math.Abs(carrRng[i, j]) == 8388608)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                psedoPhaseRj = 0;
                            }
                            Channel chl = GetGPSCode(sigList[j]);
                            // The first band-1 signal that gives a non-zero C1 fills the primary
                            // fields, and later ones fill P1 and the "A" fields. If C1 stayed 0,
                            // the next signal overwrites the primary slot. D1 is written in both
                            // branches, so the last matching signal's Doppler wins.
                            if (tmpGpsObsev.C1 != 0)
                            {
                                tmpGpsObsev.P1 = phaseRj;
                                // The carrier range in metres is divided by the fixed band
                                // constant 0.19029367279836487 to get L1A. The same divisor scales
                                // the Doppler stored in D1.
                                tmpGpsObsev.L1A = psedoPhaseRj / 0.19029367279836487;
                                tmpGpsObsev.S1A = ssi;
                                tmpGpsObsev.Ch1A = chl;
                                tmpGpsObsev.D1 = CPhaseRateRange / 0.19029367279836487;
                            }
                            else
                            {
                                tmpGpsObsev.C1 = phaseRj;
                                tmpGpsObsev.L1 = psedoPhaseRj / 0.19029367279836487;
                                tmpGpsObsev.S1 = ssi;
                                tmpGpsObsev.Ch1 = chl;
                                tmpGpsObsev.D1 = CPhaseRateRange / 0.19029367279836487;
                            }
                        }
                        else if (sigList[j] == gpsSigMask[3] ||
                            sigList[j] == gpsSigMask[4] ||
                            sigList[j] == gpsSigMask[5] ||
                            sigList[j] == gpsSigMask[6] ||
                            sigList[j] == gpsSigMask[7] ||
                            sigList[j] == gpsSigMask[8])
                        {
                            // Band 2 uses the same zeroing rules, with 0.24421021342456825 as its
                            // divisor.
                            if (Math.Abs(fineRage[i, j]) == 524288)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            if (Math.Abs(carrRng[i, j]) == 8388608)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                psedoPhaseRj = 0;
                            }
                            Channel chl = GetGPSCode(sigList[j]);
                            // The slot choice tests P2. The first signal fills P2, L2, S2 and Ch2,
                            // and a later one fills C2A, L2A, S2A and Ch2A. D2 always holds the
                            // latest signal's value.
                            if (tmpGpsObsev.P2 != 0)
                            {
                                tmpGpsObsev.C2A = phaseRj;
                                tmpGpsObsev.L2A = psedoPhaseRj / 0.24421021342456825;
                                tmpGpsObsev.S2A = ssi;
                                tmpGpsObsev.Ch2A = chl;
                                tmpGpsObsev.D2 = CPhaseRateRange / 0.24421021342456825;
                            }
                            else
                            {
                                tmpGpsObsev.P2 = phaseRj;
                                tmpGpsObsev.L2 = psedoPhaseRj / 0.24421021342456825;
                                tmpGpsObsev.S2 = ssi;
                                tmpGpsObsev.Ch2 = chl;
                                tmpGpsObsev.D2 = CPhaseRateRange / 0.24421021342456825;
                            }
                        }
                        else if (sigList[j] == gpsSigMask[9] ||
                            sigList[j] == gpsSigMask[10] ||
                            sigList[j] == gpsSigMask[11])
                        {
                            // Band 5 follows the same pattern, with 0.25482804879085386 as the
                            // divisor. The slot test uses P5, and the secondary signal fills P5A
                            // and its companions.
                            if (Math.Abs(fineRage[i, j]) == 524288)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            if (Math.Abs(carrRng[i, j]) == 8388608)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                psedoPhaseRj = 0;
                            }
                            Channel chl = GetGPSCode(sigList[j]);
                            if (tmpGpsObsev.P5 != 0)
                            {
                                tmpGpsObsev.P5A = phaseRj;
                                tmpGpsObsev.L5A = psedoPhaseRj / 0.25482804879085386;
                                tmpGpsObsev.S5A = ssi;
                                tmpGpsObsev.Ch5A = chl;
                                tmpGpsObsev.D5 = CPhaseRateRange / 0.25482804879085386;
                            }
                            else
                            {
                                tmpGpsObsev.P5 = phaseRj;
                                tmpGpsObsev.L5 = psedoPhaseRj / 0.25482804879085386;
                                tmpGpsObsev.S5 = ssi;
                                tmpGpsObsev.Ch5 = chl;
                                tmpGpsObsev.D5 = CPhaseRateRange / 0.25482804879085386;
                            }
                        }
                    }
                }
                // Observations accumulate across the messages of one epoch until the
                // multiple-message bit is 0.
                listobs_MSM7_GPS.Add(tmpGpsObsev);
            }

            // Closing the epoch builds a fresh EpochObserv stamped with this message's time. BDS,
            // GPS and Galileo sub-records get their own clones of MsgTime. The GLONASS sub-record
            // gets no Gpstime here.
            if (isEndEpoch_MSM7)
            {
                GnssEpoch_MSM7 = null;
                GnssEpoch_MSM7 = new EpochObserv();
                GnssEpoch_MSM7.EpochTime = MsgTime.Clone();
                // The MSM7 lists for BDS, GLONASS and Galileo are read here but never filled by
                // this method. Their contents at this point are whatever the class has put in
                // them.
                GnssEpoch_MSM7.Cmp.CmpObsevN = listobs_MSM7_CMP.ToArray();
                GnssEpoch_MSM7.Cmp.obsnum = listobs_MSM7_CMP.Count;
                GnssEpoch_MSM7.Cmp.Gpstime = MsgTime.Clone();

                GnssEpoch_MSM7.Gps.GpsObsevN = listobs_MSM7_GPS.ToArray();
                GnssEpoch_MSM7.Gps.obsnum = listobs_MSM7_GPS.Count;
                GnssEpoch_MSM7.Gps.Gpstime = MsgTime.Clone();

                GnssEpoch_MSM7.Glo.GlonassObsevN = listobs_MSM7_GLO.ToArray();
                GnssEpoch_MSM7.Glo.obsnum = listobs_MSM7_GLO.Count;

                GnssEpoch_MSM7.Gal.GALObsevN = listobs_MSM7_GAL.ToArray();
                GnssEpoch_MSM7.Gal.obsnum = listobs_MSM7_GAL.Count;
                GnssEpoch_MSM7.Gal.Gpstime = MsgTime.Clone();
                // ToArray copies the buffered observations. The EpochObserv stays valid after the
                // lists are cleared below.
                GNSSObservs.Add(GnssEpoch_MSM7);

                // All four MSM7 lists are emptied, so the next message starts a new epoch for
                // every system.
                listobs_MSM7_CMP.Clear();
                listobs_MSM7_GPS.Clear();
                listobs_MSM7_GLO.Clear();
                listobs_MSM7_GAL.Clear();

                // _bIs_MSM7Finished is set only here, when a complete epoch has been appended.
                // This method never resets it.
                this._bIs_MSM7Finished = true;
            }

            // 1 is returned both when an epoch is closed and when it is still open.
            return 1;
        }

        /// <summary>
        /// 解码RTCM3.2 1121帧的的BDS信息
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1121Msg()
        {
            // Uses the same framing and bit-string walk as the 1077 decoder, but with a shorter
            // cell layout: one 10-bit rough value per satellite and one 15-bit value per cell.
            string ss = GetRawBitString(_data, index + 3, _MsgLength);

            int pos = 0;
            // These fields are read into signed 16-bit types. Every width here is at most 12 bits
            // padded with '0', so every value is non-negative.
            Int16 iMsgID = Convert.ToInt16((ss.Substring(pos, 12)).PadLeft(16, '0'), 2);
            pos += 12;
            Int16 iStaionID = Convert.ToInt16((ss.Substring(pos, 12)).PadLeft(16, '0'), 2);
            pos += 12;
            // The 30-bit time padded with zeros fits in a positive Int32; its maximum is 2^30 - 1
            // ms.
            Int32 iTimestamp = Convert.ToInt32((ss.Substring(pos, 30)).PadLeft(32, '0'), 2);
            pos += 30;
            Int16 mutipliBit = Convert.ToInt16((ss.Substring(pos, 1)).PadLeft(16, '0'), 2);
            pos += 1;
            if (mutipliBit == 1)
            {//同一历元还有后续电文
                // Keeps the MSM1 epoch open; listobs_MSM1_CMP keeps growing until a message with
                // this bit at 0 arrives.
                isEndEpoch_MSM1 = false;
            }
            else
            {
                isEndEpoch_MSM1 = true;
            }
            Int16 issuId = Convert.ToInt16((ss.Substring(pos, 3)).PadLeft(16, '0'), 2);
            pos += 3;
            Int16 haltMark = Convert.ToInt16((ss.Substring(pos, 7)).PadLeft(16, '0'), 2);
            pos += 7;
            Int16 clkSteeringFlag = Convert.ToInt16((ss.Substring(pos, 2)).PadLeft(16, '0'), 2);
            pos += 2;
            Int16 extClkFlag = Convert.ToInt16((ss.Substring(pos, 2)).PadLeft(16, '0'), 2);
            pos += 2;
            Int16 smoothInd = Convert.ToInt16((ss.Substring(pos, 1)).PadLeft(16, '0'), 2);
            pos += 1;
            Int16 smoothInterval = Convert.ToInt16((ss.Substring(pos, 3)).PadLeft(16, '0'), 2);
            pos += 3;

            // The mask parsing below is identical to 1077: PRNs and signal IDs come out 1-based
            // and in ascending order.
            UInt64 satMask = Convert.ToUInt64((ss.Substring(pos, 64)).PadLeft(64, '0'), 2);
            pos += 64;
            UInt32 sigMask = Convert.ToUInt32((ss.Substring(pos, 32)).PadLeft(32, '0'), 2);
            pos += 32;

            List<int> prnList = new List<int>();
            int posPrn = 0;
            int tempUIint = 0;
            for (int i = 0; i < 64; i++)
            {
                posPrn = i + 1;
                tempUIint = (int)((satMask << i) >> 63) & 0x01;
                if (tempUIint == 0x01)
                {
                    prnList.Add(posPrn);
                }
            }

            //解析信号掩码
            int posSig = 0;
            List<int> sigList = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                posSig = i + 1;
                tempUIint = (int)((uint)(sigMask << i) >> 31) & 0x01;
                if (tempUIint == 0x01)
                {
                    sigList.Add(posSig);
                }
            }

            // The same limit of 1 to 64 satellite×signal cells applies here; outside it the method
            // returns -1 with no state changed.
            int lenCellMask = sigList.Count * prnList.Count;
            if (!(lenCellMask > 0 && lenCellMask <= 64))
            {
                return -1;
            }

            // The cell mask is right-aligned in the 64-bit value, with satellite 0's group
            // highest, exactly as in 1077.
            UInt64 cellMask = Convert.ToUInt64((ss.Substring(pos, lenCellMask)).PadLeft(64, '0'), 2);
            pos += lenCellMask;


            // Only the 10-bit per-satellite value and one signed per-cell value exist in this
            // message. Empty cells stay 0.
            UInt16[] roughRage = new UInt16[prnList.Count];
            Int16[,] fineRage = new Int16[prnList.Count, sigList.Count];

            for (int i = 0; i < prnList.Count; i++)
            {
                // This 10-bit field supplies the sub-millisecond part: it is divided by 2^10 in
                // phaseRj.
                roughRage[i] = Convert.ToUInt16((ss.Substring(pos, 10)).PadLeft(16, '0'), 2);
                pos += 10;
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                // The same cell-bit extraction as in 1077: tmp0 holds satellite i's group in its
                // low bits, and tmp1 is the bit for signal j.
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (tmp0 << (64 - sigList.Count + j)) >> 63;
                    if (tmp1 == 0x01)
                    {
                        // A 15-bit signed value is sign-extended to 16 bits with its own first
                        // character. The result fits Int16 exactly, since the range is -16384 to
                        // 16383.
                        fineRage[i, j] = Convert.ToInt16((ss.Substring(pos, 15)).PadLeft(16, ss[pos]), 2);
                        pos += 15;
                    }
                    else
                    {
                        fineRage[i, j] = 0;
                    }
                }
            }

            GPStime MsgTime = new GPStime();
            GPStime curTime = new GPStime();
            if (isReal)
                curTime = new GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            else
                curTime = new GPStime(utcDataTime.AddSeconds(leapSeconds));
            MsgTime.Week = curTime.Week;
            MsgTime.Second = iTimestamp / 1000.0;
            // 14.0 s is added to the time of week before the week check and the epoch comparison.
            // The stored epoch time is therefore the shifted value.
            MsgTime += 14.0;
            if (isReal)
            {
                // Here the half-week check uses the GPStime difference operator, applied to the
                // already shifted MsgTime.
                if (MsgTime - curTime > 604800.0 / 2.0)
                {
                    MsgTime.Week--;
                }
                else if (curTime - MsgTime > 604800.0 / 2.0)
                {
                    MsgTime.Week++;
                }
            }

            // The same epoch-change reset as in 1077, for the BDS MSM1 buffer only, and again on
            // the Second field alone.
            if (Math.Abs(lastMsgTime_MSM1.Second - MsgTime.Second) >= 1e-6)
            {
                listobs_MSM1_CMP.Clear();
                this.lastMsgTime_MSM1 = MsgTime.Clone();
            }


            for (int i = 0; i < prnList.Count; i++)
            {
                CmpObsev tmpCmpObsev = new CmpObsev();
                tmpCmpObsev.Prn = (Int16)(prnList[i]);
                // phaseRj is Nms_CMP[Prn] + rough/2^10 + fine/2^24 milliseconds, times 299792.458
                // m per ms. Nms_CMP supplies the integer-millisecond part indexed by PRN, so it
                // must cover PRN values up to the largest set bit. For example, 70 + 512/1024 ms
                // gives 21135368.289 m.
                for (int j = 0; j < sigList.Count; j++)
                {
                    //当前卫星，单个信号的观测值H
                    double phaseRj = (this.Nms_CMP[tmpCmpObsev.Prn] + roughRage[i] / Math.Pow(2, 10)
                        + fineRage[i, j] / Math.Pow(2, 24)) * 2.99792458e+8 / 1e3;
                    // Only cells with a non-zero fine value are stored; a zero fine value is
                    // indistinguishable from an absent cell.
                    if (fineRage[i, j] != 0)
                    {
                        // bdSigMask entries 0–2 go to the C1/P1 pair, 3–5 to P5/P5A, and 6–8 to
                        // P2/C2A. Other signal IDs are dropped.
                        if (sigList[j] == bdSigMask[0] ||
                            sigList[j] == bdSigMask[1] ||
                            sigList[j] == bdSigMask[2])
                        {
                            // 16384 is 2^14, the magnitude of the most negative 15-bit value; a
                            // cell carrying it gets phaseRj = 0. The int cast keeps Math.Abs in
                            // int arithmetic.
                            if (Math.Abs((int)fineRage[i, j]) == 16384)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            Channel chl = GetBDSCode(sigList[j]);
                            // As in the GPS path, the first matching signal fills C1. A later one
                            // goes to P1 only when C1 was already non-zero.
                            if (tmpCmpObsev.C1 != 0)
                            {
                                tmpCmpObsev.P1 = phaseRj;
                                tmpCmpObsev.Ch1A = chl;
                            }
                            else
                            {
                                tmpCmpObsev.C1 = phaseRj;
                                tmpCmpObsev.Ch1 = chl;
                            }
                        }
                        else if (sigList[j] == bdSigMask[3] ||
                            sigList[j] == bdSigMask[4] ||
                            sigList[j] == bdSigMask[5])
                        {
                            // The second group uses the same zeroing rule, then fills P5 first and
                            // P5A once P5 is non-zero.
                            if (Math.Abs((int)fineRage[i, j]) == 16384)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            Channel chl = GetBDSCode(sigList[j]);
                            if (tmpCmpObsev.P5 != 0)
                            {
                                tmpCmpObsev.P5A = phaseRj;
                                tmpCmpObsev.Ch5A = chl;
                            }
                            else
                            {
                                tmpCmpObsev.P5 = phaseRj;
                                tmpCmpObsev.Ch5 = chl;
                            }
                        }
                        else if (sigList[j] == bdSigMask[6] ||
                            sigList[j] == bdSigMask[7] ||
                            sigList[j] == bdSigMask[8])
                        {
                            // The third group fills P2 first; once P2 is non-zero, later signals
                            // go to C2A and Ch2A.
                            if (Math.Abs((int)fineRage[i, j]) == 16384)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            Channel chl = GetBDSCode(sigList[j]);
                            if (tmpCmpObsev.P2 != 0)
                            {
                                tmpCmpObsev.C2A = phaseRj;
                                tmpCmpObsev.Ch2A = chl;
                            }
                            else
                            {
                                tmpCmpObsev.P2 = phaseRj;
                                tmpCmpObsev.Ch2 = chl;
                            }
                        }
                    }
                }
                // Every satellite in the mask is appended, even one whose fields all stayed 0.
                listobs_MSM1_CMP.Add(tmpCmpObsev);
            }

            // The MSM1 epoch is packed the same way as MSM7, from the four MSM1 lists. Only the
            // BDS list is filled by this method.
            if (isEndEpoch_MSM1)
            {
                GnssEpoch_MSM1 = null;
                GnssEpoch_MSM1 = new EpochObserv();
                GnssEpoch_MSM1.EpochTime = MsgTime.Clone();
                GnssEpoch_MSM1.Cmp.CmpObsevN = listobs_MSM1_CMP.ToArray();
                GnssEpoch_MSM1.Cmp.obsnum = listobs_MSM1_CMP.Count;
                GnssEpoch_MSM1.Cmp.Gpstime = MsgTime.Clone();

                GnssEpoch_MSM1.Gps.GpsObsevN = listobs_MSM1_GPS.ToArray();
                GnssEpoch_MSM1.Gps.obsnum = listobs_MSM1_GPS.Count;
                GnssEpoch_MSM1.Gps.Gpstime = MsgTime.Clone();

                GnssEpoch_MSM1.Glo.GlonassObsevN = listobs_MSM1_GLO.ToArray();
                GnssEpoch_MSM1.Glo.obsnum = listobs_MSM1_GLO.Count;

                GnssEpoch_MSM1.Gal.GALObsevN = listobs_MSM1_GAL.ToArray();
                GnssEpoch_MSM1.Gal.obsnum = listobs_MSM1_GAL.Count;
                GnssEpoch_MSM1.Gal.Gpstime = MsgTime.Clone();
                // Arrays copied by ToArray keep the epoch's data after the clears below.
                GNSSObservs.Add(GnssEpoch_MSM1);

                listobs_MSM1_CMP.Clear();
                listobs_MSM1_GPS.Clear();
                listobs_MSM1_GLO.Clear();
                listobs_MSM1_GAL.Clear();

                // _bIs_MSM1Finished is raised only when an epoch is appended.
                this._bIs_MSM1Finished = true;
            }

            // A still-open epoch also returns 1.
            return 1;
        }

        /// <summary>
        /// 解码RTCM3.2 1122帧的的BDS信息
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1122Msg()
        {
            // The 1122 decoder shares 1121's header and mask handling. Its cells carry a 22-bit
            // signed value, a 4-bit value and a 1-bit value, and the result is stored as carrier
            // values (L fields) instead of ranges.
            string ss = GetRawBitString(_data, index + 3, _MsgLength);

            int pos = 0;
            Int16 iMsgID = Convert.ToInt16((ss.Substring(pos, 12)).PadLeft(16, '0'), 2);
            pos += 12;
            Int16 iStaionID = Convert.ToInt16((ss.Substring(pos, 12)).PadLeft(16, '0'), 2);
            pos += 12;
            // The 30-bit millisecond time of week is padded with zeros, so it is never negative.
            Int32 iTimestamp = Convert.ToInt32((ss.Substring(pos, 30)).PadLeft(32, '0'), 2);
            pos += 30;
            Int16 mutipliBit = Convert.ToInt16((ss.Substring(pos, 1)).PadLeft(16, '0'), 2);
            pos += 1;
            if (mutipliBit == 1)
            {//同一历元还有后续电文
                // Keeps the MSM2 epoch open until a message with this bit at 0 arrives.
                isEndEpoch_MSM2 = false;
            }
            else
            {
                isEndEpoch_MSM2 = true;
            }
            Int16 issuId = Convert.ToInt16((ss.Substring(pos, 3)).PadLeft(16, '0'), 2);
            pos += 3;
            Int16 haltMark = Convert.ToInt16((ss.Substring(pos, 7)).PadLeft(16, '0'), 2);
            pos += 7;
            Int16 clkSteeringFlag = Convert.ToInt16((ss.Substring(pos, 2)).PadLeft(16, '0'), 2);
            pos += 2;
            Int16 extClkFlag = Convert.ToInt16((ss.Substring(pos, 2)).PadLeft(16, '0'), 2);
            pos += 2;
            Int16 smoothInd = Convert.ToInt16((ss.Substring(pos, 1)).PadLeft(16, '0'), 2);
            pos += 1;
            Int16 smoothInterval = Convert.ToInt16((ss.Substring(pos, 3)).PadLeft(16, '0'), 2);
            pos += 3;

            // The satellite and signal masks are parsed exactly as in 1121.
            UInt64 satMask = Convert.ToUInt64((ss.Substring(pos, 64)).PadLeft(64, '0'), 2);
            pos += 64;
            UInt32 sigMask = Convert.ToUInt32((ss.Substring(pos, 32)).PadLeft(32, '0'), 2);
            pos += 32;

            List<int> prnList = new List<int>();
            int posPrn = 0;
            int tempUIint = 0;
            for (int i = 0; i < 64; i++)
            {
                posPrn = i + 1;
                tempUIint = (int)((satMask << i) >> 63) & 0x01;
                if (tempUIint == 0x01)
                {
                    prnList.Add(posPrn);
                }
            }

            //解析信号掩码
            int posSig = 0;
            List<int> sigList = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                posSig = i + 1;
                tempUIint = (int)((uint)(sigMask << i) >> 31) & 0x01;
                if (tempUIint == 0x01)
                {
                    sigList.Add(posSig);
                }
            }

            // The same limit of 1 to 64 cells; out-of-range counts return -1.
            int lenCellMask = sigList.Count * prnList.Count;
            if (!(lenCellMask > 0 && lenCellMask <= 64))
            {
                return -1;
            }

            // The cell mask is right-aligned, with satellite 0's bits highest.
            UInt64 cellMask = Convert.ToUInt64((ss.Substring(pos, lenCellMask)).PadLeft(64, '0'), 2);
            pos += lenCellMask;


            // Cell arrays stay 0 for cells whose mask bit is clear.
            UInt16[] roughRage = new UInt16[prnList.Count];
            int[,] fineRage = new int[prnList.Count, sigList.Count];
            UInt16[,] PhaseRng = new UInt16[prnList.Count, sigList.Count];
            UInt16[,] lockTimeInd = new UInt16[prnList.Count, sigList.Count];
            for (int i = 0; i < prnList.Count; i++)
            {
                // The 10-bit sub-millisecond part, scaled by 2^-10 ms.
                roughRage[i] = Convert.ToUInt16((ss.Substring(pos, 10)).PadLeft(16, '0'), 2);
                pos += 10;
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (tmp0 << (64 - sigList.Count + j)) >> 63;
                    if (tmp1 == 0x01)
                    {
                        // A 22-bit signed value is sign-extended to 32 bits. It is scaled by 2^-29
                        // ms, giving the same resolution as 1077's fine range.
                        fineRage[i, j] = Convert.ToInt32((ss.Substring(pos, 22)).PadLeft(32, ss[pos]), 2);
                        pos += 22;
                    }
                    else
                    {
                        fineRage[i, j] = 0;
                    }
                }
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (tmp0 << (64 - sigList.Count + j)) >> 63;
                    if (tmp1 == 0x01)
                    {
                        // Four bits per present cell. The substring is already 4 characters long,
                        // so PadLeft leaves it unchanged.
                        PhaseRng[i, j] = Convert.ToUInt16((ss.Substring(pos, 4)).PadLeft(4, '0'), 2);
                        pos += 4;
                    }
                    else
                    {
                        PhaseRng[i, j] = 0;
                    }
                }
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                UInt64 tmp0 = ((cellMask) << (i * sigList.Count)) >> (lenCellMask - sigList.Count);
                for (int j = 0; j < sigList.Count; j++)
                {
                    UInt64 tmp1 = 0;
                    tmp1 = (tmp0 << (64 - sigList.Count + j)) >> 63;
                    if (tmp1 == 0x01)
                    {
                        // A 1-character string parses to 0 or 1. This block is the last one in the
                        // cell data.
                        lockTimeInd[i, j] = Convert.ToUInt16((ss.Substring(pos, 1)).PadLeft(1, '0'), 2);
                        pos += 1;
                    }
                    else
                    {
                        lockTimeInd[i, j] = 0;
                    }
                }
            }

            GPStime MsgTime = new GPStime();
            GPStime curTime = new GPStime();
            if (isReal)
                curTime = new GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            else
                curTime = new GPStime(utcDataTime.AddSeconds(leapSeconds));
            MsgTime.Week = curTime.Week;
            // The time of week is converted as in 1121, including the 14 s shift and the half-week
            // week correction in real-time mode.
            MsgTime.Second = iTimestamp / 1000.0;
            MsgTime += 14.0;
            if (isReal)
            {
                if (MsgTime - curTime > 604800.0 / 2.0)
                {
                    MsgTime.Week--;
                }
                else if (curTime - MsgTime > 604800.0 / 2.0)
                {
                    MsgTime.Week++;
                }
            }

            // The same epoch-second reset, applied to the MSM2 BDS buffer.
            if (Math.Abs(lastMsgTime_MSM2.Second - MsgTime.Second) >= 1e-6)
            {
                listobs_MSM2_CMP.Clear();
                this.lastMsgTime_MSM2 = MsgTime.Clone();
            }

            for (int i = 0; i < prnList.Count; i++)
            {
                // One CmpObsev per masked PRN. Only L, L…A and channel fields are set here.
                CmpObsev tmpCmpObsev = new CmpObsev();
                tmpCmpObsev.Prn = (Int16)(prnList[i]);
                for (int j = 0; j < sigList.Count; j++)
                {
                    //当前卫星，单个信号的观测值H
                    double phaseRj = (this.Nms_CMP[tmpCmpObsev.Prn] + roughRage[i] / (double)Math.Pow(2, 10)
                        + fineRage[i, j] / (double)Math.Pow(2, 29)) * 2.99792458e+8 / 1e3;
                    // phaseRj (above) uses Nms_CMP[Prn] plus rough/2^10 plus fine/2^29
                    // milliseconds, converted to metres. Cells whose fine value is 0 are not
                    // stored.
                    if (fineRage[i, j] != 0)
                    {
                        if (sigList[j] == bdSigMask[0] ||
                            sigList[j] == bdSigMask[1] ||
                            sigList[j] == bdSigMask[2])
                        {
                            // 2097152 is 2^21, the magnitude of the most negative 22-bit value; a
                            // cell carrying it gets phaseRj = 0, so the stored L value is 0.
                            if (Math.Abs(fineRage[i, j]) == 2097152)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            Channel chl = GetBDSCode(sigList[j]);
                            // The first signal of the group whose result is non-zero fills L1 and
                            // Ch1. Later ones fill L1A and Ch1A, while a zero L1 lets the next
                            // signal overwrite the primary slot.
                            if (tmpCmpObsev.L1 != 0)
                            {
                                // Metres are divided by BaseData.cl1 to give the stored value; the
                                // other groups use cl5 and cl2.
                                tmpCmpObsev.L1A = phaseRj / BaseData.cl1;
                                tmpCmpObsev.Ch1A = chl;
                            }
                            else
                            {
                                tmpCmpObsev.L1 = phaseRj / BaseData.cl1;
                                tmpCmpObsev.Ch1 = chl;
                            }
                        }
                        else if (sigList[j] == bdSigMask[3] ||
                            sigList[j] == bdSigMask[4] ||
                            sigList[j] == bdSigMask[5])
                        {
                            // The second group (bdSigMask 3–5) uses the same zeroing rule, then
                            // fills the band-5 fields.
                            if (Math.Abs(fineRage[i, j]) == 2097152)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            Channel chl = GetBDSCode(sigList[j]);

                            // L5 is filled first, and L5A once L5 is non-zero.
                            if (tmpCmpObsev.L5 != 0)
                            {
                                tmpCmpObsev.L5A = phaseRj / BaseData.cl5;
                                tmpCmpObsev.Ch5A = chl;
                            }
                            else
                            {
                                tmpCmpObsev.L5 = phaseRj / BaseData.cl5;
                                tmpCmpObsev.Ch5 = chl;
                            }
                        }
                        else if (sigList[j] == bdSigMask[6] ||
                            sigList[j] == bdSigMask[7] ||
                            sigList[j] == bdSigMask[8])
                        {
                            // The third group (bdSigMask 6–8) follows the same rule with
                            // BaseData.cl2.
                            if (Math.Abs(fineRage[i, j]) == 2097152)
                            {//如果是伪距，但是原始值为0.0005*0.29979偏差，则置为0
                                phaseRj = 0;
                            }
                            Channel chl = GetBDSCode(sigList[j]);
                            // L2 is filled first, and L2A once L2 is non-zero.
                            if (tmpCmpObsev.L2 != 0)
                            {
                                tmpCmpObsev.L2A = phaseRj / BaseData.cl2;
                                tmpCmpObsev.Ch2A = chl;
                            }
                            else
                            {
                                tmpCmpObsev.L2 = phaseRj / BaseData.cl2;
                                tmpCmpObsev.Ch2 = chl;
                            }
                        }
                    }
                }
                // Every masked PRN is appended to the MSM2 buffer, even with no values set.
                listobs_MSM2_CMP.Add(tmpCmpObsev);
            }

            // Closing the MSM2 epoch builds one EpochObserv from the four MSM2 lists, stamped with
            // the shifted message time.
            if (isEndEpoch_MSM2)
            {
                GnssEpoch_MSM2 = null;
                GnssEpoch_MSM2 = new EpochObserv();
                GnssEpoch_MSM2.EpochTime = MsgTime.Clone();
                GnssEpoch_MSM2.Cmp.CmpObsevN = listobs_MSM2_CMP.ToArray();
                GnssEpoch_MSM2.Cmp.obsnum = listobs_MSM2_CMP.Count;
                GnssEpoch_MSM2.Cmp.Gpstime = MsgTime.Clone();

                GnssEpoch_MSM2.Gps.GpsObsevN = listobs_MSM2_GPS.ToArray();
                GnssEpoch_MSM2.Gps.obsnum = listobs_MSM2_GPS.Count;
                GnssEpoch_MSM2.Gps.Gpstime = MsgTime.Clone();

                GnssEpoch_MSM2.Glo.GlonassObsevN = listobs_MSM2_GLO.ToArray();
                GnssEpoch_MSM2.Glo.obsnum = listobs_MSM2_GLO.Count;

                GnssEpoch_MSM2.Gal.GALObsevN = listobs_MSM2_GAL.ToArray();
                GnssEpoch_MSM2.Gal.obsnum = listobs_MSM2_GAL.Count;
                GnssEpoch_MSM2.Gal.Gpstime = MsgTime.Clone();
                // The epoch keeps its own arrays, so clearing the buffers below does not affect
                // it.
                GNSSObservs.Add(GnssEpoch_MSM2);

                listobs_MSM2_CMP.Clear();
                listobs_MSM2_GPS.Clear();
                listobs_MSM2_GLO.Clear();
                listobs_MSM2_GAL.Clear();

                // _bIs_MSM2Finished is set only here and is never reset in this method.
                this._bIs_MSM2Finished = true;
            }

            // 1 is returned whether the epoch was closed or is still open.
            return 1;
        }
    }
}
