/*
 * Decodes four RTCM message bodies from the shared receive buffer `_data`. Messages 1045 and 1046
 * are Galileo ephemerides; they are scaled into `GPSData.GALNav` records and appended to
 * `GALNavs`. Messages 1071 and 1072 are GPS MSM1 and MSM2 observations; they become one `GpsObsev`
 * per satellite, collected in the per-type lists `listobs_MSM1_*` and `listobs_MSM2_*`. When a
 * message's multiple-message bit is clear, those lists are packed into an `EpochObserv`, appended
 * to `GNSSObservs`, and cleared. The caller must set `index` and `_MsgLength` before each call,
 * since every method reads its payload starting three bytes past `index`.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Code
{
    public partial class RTCM32Decoder
    {
        /// <summary>
        /// Unpacks a 1045 body field by field, in bit order, into a new `GALNav`. Each read is
        /// followed by advancing `msgIdx` by the same width, so reordering or resizing any read
        /// shifts every later field.
        /// </summary>
        public int DecodeRTCM33_1045()
        {
            // The payload copy begins three bytes after `index` and is `_MsgLength` bytes long.
            // Bit offsets below are relative to this copy.
            byte[] message= new byte[_MsgLength];
            Array.Copy(_data, index + 3, message, 0, (int)_MsgLength);
            // Starts at bit 12, which skips the 12-bit message number at the front of the payload.
            int msgIdx = 12;

            // Unsigned reads give plain counts. `GetBitInt64` reads signed fields, whose raw value
            // is then multiplied by a power-of-two scale factor.
            ulong PRN = GetBitUInt64(message, msgIdx, 6);
            msgIdx += 6;
            ulong WN = GetBitUInt64(message, msgIdx, 12);
            msgIdx += 12;
            ulong IODE = GetBitUInt64(message, msgIdx, 10);
            msgIdx += 10;
            ulong SISA = GetBitUInt64(message, msgIdx, 8);
            msgIdx += 8;
            // Values in semicircles are multiplied by pi to give radians. For example, raw IDOT 1
            // becomes 2^-43 × pi, about 3.57e-13.
            double IDOT = GetBitInt64(message, msgIdx, 14) * Math.Pow(2, -43) * Math.PI;
            msgIdx += 14;
            // Clock reference time is stored in 60-second units. Raw 100 gives 6000 s, and the
            // 14-bit maximum of 16383 gives 982980 s.
            double toc = GetBitUInt64(message, msgIdx, 14) * 60.0;
            msgIdx += 14;
            double af2 = GetBitInt64(message, msgIdx, 6) * Math.Pow(2, -59);
            msgIdx += 6;
            double af1 = GetBitInt64(message, msgIdx, 21) * Math.Pow(2, -46);
            msgIdx += 21;
            double af0 = GetBitInt64(message, msgIdx, 31) * Math.Pow(2, -34);
            msgIdx += 31;
            double crs = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -5);
            msgIdx += 16;
            double deltaN = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -43) * Math.PI;
            msgIdx += 16;
            double M0 = GetBitInt64(message, msgIdx, 32) * Math.Pow(2, -31) * Math.PI;
            msgIdx += 32;
            double Cuc = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -29);
            msgIdx += 16;
            // Eccentricity is unsigned, so 32 bits times 2^-33 lies in the range 0 up to just
            // below 0.5.
            double ECC = GetBitUInt64(message, msgIdx, 32) * Math.Pow(2, -33);
            msgIdx += 32;
            double Cus = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -29);
            msgIdx += 16;
            // The square root of the semi-major axis is unsigned with a 2^-19 scale, so raw 2^31
            // gives 4096.
            double SqrtA = GetBitUInt64(message, msgIdx, 32) * Math.Pow(2, -19);
            msgIdx += 32;
            double toe = GetBitUInt64(message, msgIdx, 14) * 60.0;
            msgIdx += 14;
            double Cic = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -29);
            msgIdx += 16;
            double Omega0 = GetBitInt64(message, msgIdx, 32) * Math.Pow(2, -31) * Math.PI;
            msgIdx += 32;
            double Cis = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -29);
            msgIdx += 16;
            double i0 = GetBitInt64(message, msgIdx, 32) * Math.Pow(2, -31) * Math.PI;
            msgIdx += 32;
            double Crc = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -5);
            msgIdx += 16;
            double w = GetBitInt64(message, msgIdx, 32) * Math.Pow(2, -31) * Math.PI;
            msgIdx += 32;
            double Omega_DOT = GetBitInt64(message, msgIdx, 24) * Math.Pow(2, -43) * Math.PI;
            msgIdx += 24;
            // The 10-bit signed group delay is scaled by 2^-32.
            double BGD = GetBitInt64(message, msgIdx, 10) * Math.Pow(2, -32);
            msgIdx += 10;
            // After the group delay come a 2-bit health field and a 1-bit validity field. Only the
            // health value is copied into the record below.
            ulong E1_E5b_HS = GetBitUInt64(message, msgIdx, 2);
            msgIdx += 2;
            ulong E1_E5b_DVS = GetBitUInt64(message, msgIdx, 1);
            msgIdx++;

            // A fresh record is created on every call, so appending it later never aliases an
            // earlier entry.
            GPSData.GALNav galNav = new GPSData.GALNav();

            galNav.ulPRN = PRN;
            galNav.dIdot = IDOT;
            galNav.IODnav = (int)IODE;
            galNav.dSISA = SISA;
            galNav.lToc = toc;
            // `lWeek` is the raw week plus 1024, while `ulRefWeek` keeps the raw value. For
            // example, WN 1200 gives `lWeek` 2224, and `referenceTime` is built from that adjusted
            // week and `toe`.
            galNav.lWeek = (long)WN + 1024;
            galNav.dAf2 = af2;
            galNav.dAf1 = af1;
            galNav.dAf0 = af0;
            galNav.dCrs = crs;
            galNav.dDlta_N = deltaN;
            galNav.dM0 = M0;
            galNav.dCuc = Cuc;
            galNav.dE = ECC;
            galNav.dCus = Cus;
            galNav.dSqr_A = SqrtA;
            galNav.lToe = toe;
            galNav.dCic = Cic;
            galNav.dOmega = Omega0;
            galNav.dCis = Cis;
            galNav.dI = i0;
            galNav.dCrc = Crc;
            galNav.dW = w;
            galNav.dOmegaDot = Omega_DOT;
            galNav.ulRefWeek = WN;
            galNav.BGD1 = BGD;
            galNav.iSatHealth = (int)E1_E5b_HS;
            galNav.referenceTime = new GPSData.GPStime((int)galNav.lWeek, galNav.lToe);

            // Every call appends a new record, even when `GALNavs` already holds one with the same
            // PRN and IODnav. The method always returns 1.
            _bIs_1045Finished = true;
            GALNavs.Add(galNav);

            return 1;
        }


        /// <summary>
        /// Same layout and scaling as 1045, with two additions: a second 10-bit group delay after
        /// the first, and a 2-bit health plus 1-bit validity pair after the E1/E5b pair. These
        /// extra fields make the read order differ from 1045 after the first group delay.
        /// </summary>
        public int DecodeRTCM33_1046()
        {
            byte[] message = new byte[_MsgLength];
            Array.Copy(_data, index + 3, message, 0, (int)_MsgLength);
            int msgIdx = 12;

            ulong PRN = GetBitUInt64(message, msgIdx, 6);
            msgIdx += 6;
            ulong WN = GetBitUInt64(message, msgIdx, 12);
            msgIdx += 12;
            ulong IODE = GetBitUInt64(message, msgIdx, 10);
            msgIdx += 10;
            ulong SISA = GetBitUInt64(message, msgIdx, 8);
            msgIdx += 8;
            double IDOT = GetBitInt64(message, msgIdx, 14) * Math.Pow(2, -43) * Math.PI;
            msgIdx += 14;
            double toc = GetBitUInt64(message, msgIdx, 14) * 60.0;
            msgIdx += 14;
            double af2 = GetBitInt64(message, msgIdx, 6) * Math.Pow(2, -59);
            msgIdx += 6;
            double af1 = GetBitInt64(message, msgIdx, 21) * Math.Pow(2, -46);
            msgIdx += 21;
            double af0 = GetBitInt64(message, msgIdx, 31) * Math.Pow(2, -34);
            msgIdx += 31;
            double crs = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -5);
            msgIdx += 16;
            double deltaN = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -43) * Math.PI;
            msgIdx += 16;
            double M0 = GetBitInt64(message, msgIdx, 32) * Math.Pow(2, -31) * Math.PI;
            msgIdx += 32;
            double Cuc = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -29);
            msgIdx += 16;
            double ECC = GetBitUInt64(message, msgIdx, 32) * Math.Pow(2, -33);
            msgIdx += 32;
            double Cus = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -29);
            msgIdx += 16;
            double SqrtA = GetBitUInt64(message, msgIdx, 32) * Math.Pow(2, -19);
            msgIdx += 32;
            double toe = GetBitUInt64(message, msgIdx, 14) * 60.0;
            msgIdx += 14;
            double Cic = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -29);
            msgIdx += 16;
            double Omega0 = GetBitInt64(message, msgIdx, 32) * Math.Pow(2, -31) * Math.PI;
            msgIdx += 32;
            double Cis = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -29);
            msgIdx += 16;
            double i0 = GetBitInt64(message, msgIdx, 32) * Math.Pow(2, -31) * Math.PI;
            msgIdx += 32;
            double Crc = GetBitInt64(message, msgIdx, 16) * Math.Pow(2, -5);
            msgIdx += 16;
            double w = GetBitInt64(message, msgIdx, 32) * Math.Pow(2, -31) * Math.PI;
            msgIdx += 32;
            double Omega_DOT = GetBitInt64(message, msgIdx, 24) * Math.Pow(2, -43) * Math.PI;
            msgIdx += 24;
            // `BGD1` and `BGD2` use the same 2^-32 scale and are stored separately in the record.
            double BGD1 = GetBitInt64(message, msgIdx, 10) * Math.Pow(2, -32);
            msgIdx += 10;
            double BGD2 = GetBitInt64(message, msgIdx, 10) * Math.Pow(2, -32);
            msgIdx += 10;
            ulong E1_E5b_HS = GetBitUInt64(message, msgIdx, 2);
            msgIdx += 2;
            ulong E1_E5b_DVS = GetBitUInt64(message, msgIdx, 1);
            msgIdx ++;
            // The E5a health is read here, but `iSatHealth` below is taken from the E1/E5b health
            // only.
            ulong E5a_HS = GetBitUInt64(message, msgIdx, 2);
            msgIdx += 2;
            ulong E5a_DVS = GetBitUInt64(message, msgIdx, 1);
            msgIdx++;

            GPSData.GALNav galNav = new GPSData.GALNav();

            galNav.ulPRN = PRN;
            galNav.dIdot = IDOT;
            galNav.IODnav = (int)IODE;
            galNav.dSISA = SISA;
            galNav.lToc = toc;
            galNav.lWeek = (long)WN + 1024;
            galNav.dAf2 = af2;
            galNav.dAf1 = af1;
            galNav.dAf0 = af0;
            galNav.dCrs = crs;
            galNav.dDlta_N = deltaN;
            galNav.dM0 = M0;
            galNav.dCuc = Cuc;
            galNav.dE = ECC;
            galNav.dCus = Cus;
            galNav.dSqr_A = SqrtA;
            galNav.lToe = toe;
            galNav.dCic = Cic;
            galNav.dOmega = Omega0;
            galNav.dCis = Cis;
            galNav.dI = i0;
            galNav.dCrc = Crc;
            galNav.dW = w;
            galNav.dOmegaDot = Omega_DOT;
            galNav.ulRefWeek = WN;
            galNav.BGD1 = BGD1;
            galNav.BGD2 = BGD2;
            galNav.iSatHealth = (int)E1_E5b_HS;
            galNav.referenceTime = new GPSData.GPStime((int)galNav.lWeek, galNav.lToe);

            // Sets the 1046 flag rather than the 1045 one. The record goes into the same `GALNavs`
            // list.
            _bIs_1046Finished = true;
            GALNavs.Add(galNav);

            return 1;
        }

        /// <summary>
        /// Parses an MSM1 body as a string of '0'/'1' characters. Each pseudorange is built as
        /// Nms_GPS[prn] plus rough/1024 plus fine/2^24 milliseconds, converted to metres, and filed
        /// by band into a per-satellite observation. Returns -1 when the cell count is zero or over
        /// 64, and 1 otherwise.
        /// </summary>
        public int DecodeRTCM32_1071Msg()
        {
            // Each character in `msg` is one bit, so `Substring(msgIdx, n)` reads an n-bit field.
            string msg = GetRawBitString(_data, (int)(index + 3), _MsgLength);
            int msgIdx = 0;
            // Each field is left-padded with '0' to the integer width before base-2 conversion.
            // This keeps unsigned fields from being read as negative two's-complement numbers.
            Int16 msgType = Convert.ToInt16(msg.Substring(msgIdx, 12).PadLeft(16, '0'), 2);

            msgIdx += 12;
            Int16 StationId = Convert.ToInt16(msg.Substring(msgIdx, 12).PadLeft(16, '0'), 2);

            msgIdx += 12;
            // The 30-bit time of week is in milliseconds and is padded to 32 bits before
            // conversion.
            Int32 TOW = Convert.ToInt32(msg.Substring(msgIdx, 30).PadLeft(32, '0'), 2);

            msgIdx += 30;
            // A value of 1 means more MSM1 messages follow for this epoch, so the epoch is not
            // flushed at the end of this call.
            Int16 MultiMessage = Convert.ToInt16(msg.Substring(msgIdx, 1).PadLeft(16, '0'), 2);

            msgIdx++;
            if (MultiMessage == 1)
            {
                this.isEndEpoch_MSM1 = false;
            }
            else
            {
                this.isEndEpoch_MSM1 = true;
            }

            // The header fields are read in sequence. Widths 12+12+30+1+3+7+2+2+1+3 sum to 73, so
            // the satellite mask starts at bit 73.
            Int16 Issue_of_data = Convert.ToInt16(msg.Substring(msgIdx, 3).PadLeft(16, '0'), 2);

            msgIdx += 3;
            Int16 Reserved = Convert.ToInt16(msg.Substring(msgIdx, 7).PadLeft(16, '0'), 2);

            msgIdx += 7;
            Int16 Clock_Steering = Convert.ToInt16(msg.Substring(msgIdx, 2).PadLeft(16, '0'), 2);

            msgIdx += 2;
            Int16 External_Clock = Convert.ToInt16(msg.Substring(msgIdx, 2).PadLeft(16, '0'), 2);

            msgIdx += 2;
            Int16 GNSS_2ms_Divergence_Indicator = Convert.ToInt16(msg.Substring(msgIdx, 1).PadLeft(16, '0'), 2);

            msgIdx++;
            Int16 Reserved2 = Convert.ToInt16(msg.Substring(msgIdx, 3).PadLeft(16, '0'), 2);

            msgIdx += 3;
            // The 64-bit satellite mask already fills a 64-character string, so the padding adds
            // nothing here.
            UInt64 SatalliteMask = Convert.ToUInt64(msg.Substring(msgIdx, 64).PadLeft(64, '0'), 2);

            msgIdx += 64;
            UInt32 SginalMask = Convert.ToUInt32(msg.Substring(msgIdx, 32).PadLeft(32, '0'), 2);

            msgIdx += 32;
            // Bit i, counted from the most significant end, stands for satellite number i+1. A
            // mask whose top two bits are set yields `prnMask` {1, 2}.
            List<int> prnMask = new List<int>();
            int sort = 0;
            for (int i = 0; i <= 63; i++)
            {
                sort = i + 1;
                // Shifting left by i moves bit i to the top, and shifting right by 63 brings that
                // single bit down to position 0.
                int t = (int)(((SatalliteMask << i) >> 63) & 1);
                if (t == 1)
                {
                    prnMask.Add(sort);
                }
            }

            List<int> SignalMask_ = new List<int>();
            int sort2 = 0;
            // Same scan over the 32-bit signal mask, giving signal ids 1 to 32 in ascending order.
            for (int i = 0; i <= 31; i++)
            {
                sort2 = i + 1;
                int t = (int)(((SginalMask << i) >> 31) & 1);
                if (t == 1)
                {
                    SignalMask_.Add(sort2);
                }
            }

            //create Cell Mask
            int nCell = SignalMask_.Count * prnMask.Count;
            // The cell mask has one bit per satellite/signal pair and must fit in a `UInt64`. For
            // example, 8 satellites × 2 signals gives 16 cells. No satellites, no signals, or more
            // than 64 pairs aborts the decode with -1.
            if (nCell <= 0 || nCell > 64)
            {
                return -1;
            }

            // The nCell cell bits end up right-aligned in `Cell_Mask_`, with the row for satellite
            // 0 in the highest of those bits.
            UInt64 Cell_Mask_ = Convert.ToUInt64(msg.Substring(msgIdx, nCell).PadLeft(64, '0'), 2);
            msgIdx += nCell;

            // Rough Range Modulo(GPS, CMP, BD) 
            UInt16[] Range_Rough = new UInt16[prnMask.Count];
            // Each satellite has one 10-bit rough range in units of 1/1024 ms, in `prnMask` order.
            for (int i = 0; i < prnMask.Count; i++)
            {
                Range_Rough[i] = Convert.ToUInt16(msg.Substring(msgIdx, 10).PadLeft(16, '0'), 2);
                msgIdx += 10;
            }

            // Fine values are stored only for cells whose bit is set. Every other element stays 0,
            // and a zero fine value is treated later as "no observation".
            Int16[,] Pseudorange_Fine = new Int16[prnMask.Count, SignalMask_.Count];
            for (int i = 0; i < prnMask.Count; i++)
            {
                // Shifting left by i×nSig and then right by nCell−nSig leaves satellite i's row in
                // the lowest nSig bits. With nCell 4, nSig 2 and i 1, the row for satellite 1
                // lands in bits 1..0.
                UInt64 cell_Mask_Temp = ((Cell_Mask_ << i * SignalMask_.Count) >> (nCell - SignalMask_.Count));
                for (int j = 0; j < SignalMask_.Count; j++)
                {
                    UInt64 t = 0;
                    // Shifting by 64−nSig+j moves signal j's bit to bit 63 and discards all higher
                    // rows, so only the intended bit survives the shift right by 63.
                    t = ((cell_Mask_Temp << 64 - SignalMask_.Count + j) >> 63);
                    if (t == 1)
                    {
                        // Padding with the field's own first character sign-extends the 15-bit
                        // value into 16 bits. For example, a leading '1' followed by fourteen '0'
                        // characters gives -16384.
                        Pseudorange_Fine[i, j] = Convert.ToInt16(msg.Substring(msgIdx, 15).PadLeft(16, msg[msgIdx]), 2);
                        msgIdx += 15;
                    }
                    else
                    {
                        Pseudorange_Fine[i, j] = 0;
                    }
                }
            }

            // Receiver time takes its week from a clock and its seconds from the message TOW. In
            // real-time mode the clock is `DateTime.UtcNow`; otherwise it is `utcDataTime`. Both
            // are shifted by `leapSeconds`.
            GPSData.GPStime rectime = new GPSData.GPStime();
            GPSData.GPStime recTimeTemp = new GPSData.GPStime();
            if (isReal)
            {
                recTimeTemp = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            }
            else
            {
                recTimeTemp = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
            }
            rectime.Week = recTimeTemp.Week;
            // A TOW of 345000 ms becomes 345.0 s.
            rectime.Second = TOW / 1000.0;
            // A gap of more than half a week (302400 s) between the message TOW and the clock
            // means the message belongs to the neighbouring week on that side. This correction is
            // applied only in real time.
            if ((isReal) && (rectime.Second - recTimeTemp.Second > 302400.0))
            {
                rectime.Week--;
            }
            else if ((isReal) && (recTimeTemp.Second - rectime.Second > 302400.0))
            {
                // For example, a clock at 604790 s and a TOW of 10 s differ by more than 302400,
                // so the message is placed in the following week.
                rectime.Week++;
            }

            // Only the seconds are compared. When they differ by at least a microsecond from the
            // previous MSM1 message, any GPS observations still held from the earlier epoch are
            // discarded.
            if (Math.Abs(this.lastMsgTime_MSM1.Second - rectime.Second) >= 1e-6)
            {
                this.listobs_MSM1_GPS.Clear();
                this.lastMsgTime_MSM1 = rectime.Clone();
            }
           
            for (int j = 0; j < prnMask.Count; j++)
            {
                GPSData.GpsObsev obj = new GPSData.GpsObsev();
                obj.Prn = (short)prnMask[j];

                for (int i = 0; i < SignalMask_.Count; i++)
                {
                    double composedMs = 0;

                    // Sums the integer milliseconds from `Nms_GPS` (indexed by PRN) with the rough
                    // and fine parts, then multiplies by c/1000 to get metres. For example, 70 ms
                    // plus rough 512 plus fine 0 gives 70.5 ms, about 21,135,368 m.
                    composedMs = (Nms_GPS[obj.Prn] +  Range_Rough[j] / Math.Pow(2,10) + Pseudorange_Fine[j, i] / Math.Pow(2,24)) * 2.99792458e8 / 1000.0;

                    // Only cells with a nonzero fine value are filed. Signal ids that match none
                    // of the listed `gpsSigMask` entries are ignored.
                    if (Pseudorange_Fine[j, i] != 0)
                    {
                        // 1 L1
                        if (SignalMask_[i] == this.gpsSigMask[0] || 
                            SignalMask_[i] == this.gpsSigMask[1] || 
                            SignalMask_[i] == this.gpsSigMask[2] ||
                            SignalMask_[i] == this.gpsSigMask[12] ||
                            SignalMask_[i] == this.gpsSigMask[13] ||
                            SignalMask_[i] == this.gpsSigMask[14])                         
                        {
                            // A fine value of ±16384 is the only magnitude checked here; it zeroes
                            // the range while the channel is still recorded.
                            if (Math.Abs((int)Pseudorange_Fine[j, i]) == 16384)
                            {

                                composedMs = 0;
                            }
                            // The first L1-group signal fills `C1`/`Ch1`, and a later one fills
                            // `P1`/`Ch1A`. If the first range was zeroed by the ±16384 marker,
                            // `C1` stays 0 and the next L1 signal overwrites `C1` instead.
                            GPSData.Channel p1C = GetGPSCode(SignalMask_[i]);
                            if (obj.C1 != 0.0)
                            {
                                obj.P1 = composedMs;
                                obj.Ch1A = p1C;
                            }
                            else
                            {
                                obj.C1 = composedMs;
                                obj.Ch1 = p1C;
                            }
                        }
                        // 2 L2
                        else if (SignalMask_[i] == this.gpsSigMask[3] ||
                            SignalMask_[i] == this.gpsSigMask[4] ||
                            SignalMask_[i] == this.gpsSigMask[5] ||
                            SignalMask_[i] == this.gpsSigMask[6] ||
                            SignalMask_[i] == this.gpsSigMask[7] ||
                            SignalMask_[i] == this.gpsSigMask[8])
                        {
                            // The L2 group is gpsSigMask entries 3 to 8. The first match fills
                            // `P2`/`Ch2`, and a second match fills `C2A`/`Ch2A`.
                            if (Math.Abs((int)Pseudorange_Fine[j, i]) == 16384)
                            {

                                composedMs = 0;
                            }
                            GPSData.Channel p2Ch = GetGPSCode(SignalMask_[i]);
                            
                            if (obj.P2 != 0.0)
                            {
                                obj.C2A = composedMs;
                                obj.Ch2A = p2Ch;
                            }
                            else
                            {
                                obj.P2 = composedMs;
                                obj.Ch2 = p2Ch;
                            }
                        }
                        // 5 L5
                        else if (SignalMask_[i] == this.gpsSigMask[9] ||
                            SignalMask_[i] == this.gpsSigMask[10] ||
                            SignalMask_[i] == this.gpsSigMask[11])
                        {
                            // The L5 group is gpsSigMask entries 9 to 11. The first match fills
                            // `P5`/`Ch5`, and a second match fills `P5A`/`Ch5A`.
                            if (Math.Abs((int)Pseudorange_Fine[j, i]) == 16384)
                            {

                                composedMs = 0;
                            }
                            GPSData.Channel p5Ch = GetGPSCode(SignalMask_[i]);
                            
                            if (obj.P5 != 0.0)
                            {
                                obj.P5A = composedMs;
                                obj.Ch5A = p5Ch;
                            }
                            else
                            {
                                obj.P5 = composedMs;
                                obj.Ch5 = p5Ch;
                            }
                        }
                    }
                }
                
                // One observation is appended for every satellite in the mask, even when none of
                // its cells produced a value.
                this.listobs_MSM1_GPS.Add(obj);
            }

            // Runs only when the multiple-message bit was 0. Until then, observations accumulate
            // across calls in the MSM1 lists.
            if (this.isEndEpoch_MSM1)
            {
                this.GnssEpoch_MSM1 = null;
                this.GnssEpoch_MSM1 = new GPSData.EpochObserv();

                // The epoch takes the time of the last message. All four MSM1 lists are copied
                // into arrays, and only the GLONASS part gets no `Gpstime`.
                this.GnssEpoch_MSM1.EpochTime = rectime.Clone();
                this.GnssEpoch_MSM1.Cmp.CmpObsevN = this.listobs_MSM1_CMP.ToArray();
                this.GnssEpoch_MSM1.Cmp.obsnum = this.listobs_MSM1_CMP.Count;
                this.GnssEpoch_MSM1.Cmp.Gpstime = rectime.Clone();

                this.GnssEpoch_MSM1.Gps.GpsObsevN = this.listobs_MSM1_GPS.ToArray();
                this.GnssEpoch_MSM1.Gps.obsnum = this.listobs_MSM1_GPS.Count;
                this.GnssEpoch_MSM1.Gps.Gpstime = rectime.Clone();

                this.GnssEpoch_MSM1.Glo.GlonassObsevN = this.listobs_MSM1_GLO.ToArray();
                this.GnssEpoch_MSM1.Glo.obsnum = this.listobs_MSM1_GLO.Count;

                this.GnssEpoch_MSM1.Gal.GALObsevN = this.listobs_MSM1_GAL.ToArray();
                this.GnssEpoch_MSM1.Gal.obsnum = this.listobs_MSM1_GAL.Count;
                this.GnssEpoch_MSM1.Gal.Gpstime = rectime.Clone();

                // The epoch object is created fresh here, so the entry added to `GNSSObservs` is
                // not reused by later calls.
                this.GNSSObservs.Add(this.GnssEpoch_MSM1);

                // Clearing after `ToArray` leaves the stored epoch intact and starts the next
                // epoch with empty lists.
                this.listobs_MSM1_CMP.Clear();
                this.listobs_MSM1_GPS.Clear();
                this.listobs_MSM1_GLO.Clear();
                this.listobs_MSM1_GAL.Clear();

                this._bIs_MSM1Finished = true;
            }

            return 1;
        }

        /// <summary>
        /// Parses an MSM2 body: the same header, masks and rough ranges as MSM1, followed by
        /// per-cell fine phase ranges, lock times and half-cycle bits. The phase range in metres is
        /// divided by the band wavelength to give cycles. It shares the time, epoch-flush and list
        /// handling of 1071, using the MSM2 fields instead.
        /// </summary>
        public int DecodeRTCM32_1072Msg()
        {
            // The field layout up to bit 73 matches 1071, so the satellite mask again starts at
            // bit 73.
            string msg = GetRawBitString(_data, (int)(index + 3), _MsgLength);
            int msgIdx = 0;
            Int16 msgType = Convert.ToInt16(msg.Substring(msgIdx, 12).PadLeft(16, '0'), 2);
            msgIdx += 12;
            Int16 StationId = Convert.ToInt16(msg.Substring(msgIdx, 12).PadLeft(16, '0'), 2);
            msgIdx += 12;
            Int32 TOW = Convert.ToInt32(msg.Substring(msgIdx, 30).PadLeft(32, '0'), 2);
            msgIdx += 30;
            Int16 MultiMessage = Convert.ToInt16(msg.Substring(msgIdx, 1).PadLeft(16, '0'), 2);
            msgIdx++;
            if (MultiMessage == 1)
            {
                this.isEndEpoch_MSM2 = false;
            }
            else
            {
                this.isEndEpoch_MSM2 = true;
            }

            Int16 Issue_of_data = Convert.ToInt16(msg.Substring(msgIdx, 3).PadLeft(16, '0'), 2);
            msgIdx += 3;
            Int16 Reserved = Convert.ToInt16(msg.Substring(msgIdx, 7).PadLeft(16, '0'), 2);
            msgIdx += 7;
            Int16 Clock_Steering = Convert.ToInt16(msg.Substring(msgIdx, 2).PadLeft(16, '0'), 2);
            msgIdx += 2;
            Int16 External_Clock = Convert.ToInt16(msg.Substring(msgIdx, 2).PadLeft(16, '0'), 2);
            msgIdx += 2;
            Int16 GNSS_2ms_Divergence_Indicator = Convert.ToInt16(msg.Substring(msgIdx, 1).PadLeft(16, '0'), 2);
            msgIdx++;
            Int16 Reserved2 = Convert.ToInt16(msg.Substring(msgIdx, 3).PadLeft(16, '0'), 2);
            msgIdx += 3;

            // Satellite and signal numbering, the 64-cell limit and the row extraction all work
            // exactly as in 1071.
            UInt64 SatalliteMask = Convert.ToUInt64(msg.Substring(msgIdx, 64).PadLeft(64, '0'), 2);
            msgIdx += 64;
            UInt32 SginalMask = Convert.ToUInt32(msg.Substring(msgIdx, 32).PadLeft(32, '0'), 2);
            msgIdx += 32;

            List<int> prnMask = new List<int>();
            int sort = 0;
            for (int i = 0; i <= 63; i++)
            {
                sort = i + 1;
                int t = (int)((SatalliteMask << i) >> 63) & 1;
                if (t == 1)
                {
                    prnMask.Add(sort);
                }
            }

            List<int> SignalMask_ = new List<int>();
            int sort2 = 0;
            for (int i = 0; i <= 31; i++)
            {
                sort2 = i + 1;
                int t = (int)((SginalMask << i) >> 31) & 1;
                if (t == 1)
                {
                    SignalMask_.Add(sort2);
                }
            }

            //create Cell Mask
            int nCell = SignalMask_.Count * prnMask.Count;
            if (nCell <= 0 || nCell > 64)
            {
                return -1;
            }

            UInt64 Cell_Mask_ = Convert.ToUInt64(msg.Substring(msgIdx, nCell).PadLeft(64, '0'), 2);
            msgIdx += nCell;

            // Rough Range Modulo(GPS, CMP, BD) 
            UInt16[] Range_Rough = new UInt16[prnMask.Count];
            for (int i = 0; i < prnMask.Count; i++)
            {
                Range_Rough[i] = Convert.ToUInt16(msg.Substring(msgIdx, 10).PadLeft(16, '0'), 2);
                msgIdx += 10;
            }

            // Each set cell holds a 22-bit signed fine phase range in units of 2^-29 ms. It is
            // sign-extended to 32 bits by padding with its own first bit, so a leading '1'
            // followed by all '0' characters gives -2097152.
            Int32[,] Pseudorange_Fine = new Int32[prnMask.Count, SignalMask_.Count];
            for (int i = 0; i < prnMask.Count; i++)
            {
                UInt64 cell_Mask_Temp = ((Cell_Mask_ << i * SignalMask_.Count) >> (nCell - SignalMask_.Count));
                for (int j = 0; j < SignalMask_.Count; j++)
                {
                    UInt64 t = 0;
                    t = ((cell_Mask_Temp << 64 - SignalMask_.Count + j) >> 63);
                    if (t == 1)
                    {
                        Pseudorange_Fine[i, j] = Convert.ToInt32(msg.Substring(msgIdx, 22).PadLeft(32, msg[msgIdx]), 2);
                        msgIdx += 22;
                    }
                    else
                    {
                        Pseudorange_Fine[i, j] = 0;
                    }
                }
            }

            // Lock times are read only after every fine value, with one 4-bit field per set cell
            // in the same satellite-then-signal order. The cell loop must therefore repeat here
            // rather than be merged with the previous one.
            UInt16[,] PhaseRangeLockTime = new UInt16[prnMask.Count, SignalMask_.Count];
            for (int i = 0; i < prnMask.Count; i++)
            {
                UInt64 cell_Mask_Temp = ((Cell_Mask_ << i * SignalMask_.Count) >> (nCell - SignalMask_.Count));
                for (int j = 0; j < SignalMask_.Count; j++)
                {
                    UInt64 t = 0;
                    t = ((cell_Mask_Temp << 64 - SignalMask_.Count + j) >> 63);
                    if (t == 1)
                    {
                        PhaseRangeLockTime[i, j] = Convert.ToUInt16(msg.Substring(msgIdx, 4).PadLeft(4, '0'), 2);
                        msgIdx += 4;
                    }
                    else
                    {
                        PhaseRangeLockTime[i, j] = 0;
                    }
                }
            }

            // Each set cell then has one 1-bit half-cycle field, again in cell order, after all
            // the lock times.
            UInt16[,] HValotyMask = new UInt16[prnMask.Count, SignalMask_.Count];
            for (int i2 = 0; i2 < prnMask.Count; i2++)
            {
                UInt64 cell_Mask_Temp_ = ((Cell_Mask_ << i2 * SignalMask_.Count) >> (nCell - SignalMask_.Count));
                for (int j2 = 0; j2 < SignalMask_.Count; j2++)
                {
                    UInt64 t2 = 0;
                    t2 = ((cell_Mask_Temp_ << 64 - SignalMask_.Count + j2) >> 63);
                    if (t2 == 1)
                    {
                        HValotyMask[i2, j2] = Convert.ToUInt16(msg.Substring(msgIdx, 1).PadLeft(1, '0'), 2);
                        msgIdx++;
                    }
                    else
                    {
                        HValotyMask[i2, j2] = 0;
                    }
                }
            }

            // Receiver time, the half-week correction and the epoch-change test follow the 1071
            // logic, using `lastMsgTime_MSM2` and `listobs_MSM2_GPS`.
            GPSData.GPStime rectime = new GPSData.GPStime();
            GPSData.GPStime recTimeTemp = new GPSData.GPStime();
            if (isReal)
            {
                recTimeTemp = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            }
            else
            {
                recTimeTemp = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
            }
            rectime.Week = recTimeTemp.Week;
            rectime.Second = TOW / 1000.0;
            if ((isReal) && (rectime.Second - recTimeTemp.Second > 302400.0))
            {
                rectime.Week--;
            }
            else if ((isReal) && (recTimeTemp.Second - rectime.Second > 302400.0))
            {
                rectime.Week++;
            }

            if (Math.Abs(this.lastMsgTime_MSM2.Second - rectime.Second) >= 1e-6)
            {
                this.listobs_MSM2_GPS.Clear();
                this.lastMsgTime_MSM2 = rectime.Clone();
            }

            for (int j = 0; j < prnMask.Count; j++)
            {
                GPSData.GpsObsev obj = new GPSData.GpsObsev();
                obj.Prn = (short)prnMask[j];

                for (int i = 0; i < SignalMask_.Count; i++)
                {
                    double composedMs = 0;

                    // Same composition as 1071, except the fine part is scaled by 2^-29 ms instead
                    // of 2^-24.
                    composedMs = (Nms_GPS[obj.Prn] + Range_Rough[j] / Math.Pow(2, 10) + Pseudorange_Fine[j, i] / Math.Pow(2,29)) * 2.99792458e8 / 1000.0;

                    if (Pseudorange_Fine[j, i] != 0)
                    {
                        // 1 L1
                        if (
                            SignalMask_[i] == this.gpsSigMask[0] ||
                            SignalMask_[i] == this.gpsSigMask[1] ||
                            SignalMask_[i] == this.gpsSigMask[2] ||
                            SignalMask_[i] == this.gpsSigMask[12] ||
                            SignalMask_[i] == this.gpsSigMask[13] ||
                            SignalMask_[i] == this.gpsSigMask[14])
                            {                                
                            // A fine value of ±2097152 zeroes the phase range. As with 1071, a
                            // zeroed first value leaves the primary slot at 0, so the next signal
                            // in the band overwrites it.
                            if (Math.Abs(Pseudorange_Fine[j, i]) == 2097152)
                            {

                                composedMs = 0;
                            }
                             
                            GPSData.Channel p1Ch = GetGPSCode(SignalMask_[i]);
                            
                            // Dividing metres by the L1 carrier wavelength, about 0.1903 m, gives
                            // cycles. For example, 21,135,368 m becomes about 111,067,000 cycles.
                            // The first L1 signal fills `L1`, and a later one fills `L1A`.
                            if (obj.L1 != 0.0)
                            {
                                obj.L1A = composedMs / 0.19029367279836487;
                                obj.Ch1A = p1Ch;
                            }
                            else
                            {
                                obj.L1 = composedMs / 0.19029367279836487;
                                obj.Ch1 = p1Ch;
                            }
                        }
                        // 2 L2
                        else if (
                             SignalMask_[i] == this.gpsSigMask[3] ||
                             SignalMask_[i] == this.gpsSigMask[4] ||
                             SignalMask_[i] == this.gpsSigMask[5] ||
                             SignalMask_[i] == this.gpsSigMask[6] ||
                             SignalMask_[i] == this.gpsSigMask[7] ||
                             SignalMask_[i] == this.gpsSigMask[8])
                        {
                            if (Math.Abs(Pseudorange_Fine[j, i]) == 2097152)
                            {

                                composedMs = 0;
                            }
                            GPSData.Channel p2Ch = GetGPSCode(SignalMask_[i]);
                            
                            // Dividing by the L2 wavelength, about 0.2442 m, gives cycles. The
                            // first L2 signal fills `L2`/`Ch2`, and a second fills `L2A`/`Ch2A`.
                            if (obj.L2 != 0.0)
                            {
                                obj.L2A = composedMs / 0.24421021342456825;
                                obj.Ch2A = p2Ch;
                            }
                            else
                            {
                                obj.L2 = composedMs / 0.24421021342456825;
                                obj.Ch2 = p2Ch;
                            }
                        }
                        // 5 L5          
                        else if (SignalMask_[i] == this.gpsSigMask[9] ||
                            SignalMask_[i] == this.gpsSigMask[10] ||
                            SignalMask_[i] == this.gpsSigMask[11])
                        {
                            if (Math.Abs(Pseudorange_Fine[j, i]) == 2097152)
                            {

                                composedMs = 0;
                            }
                            GPSData.Channel p5Ch = GetGPSCode(SignalMask_[i]);
                            
                            // Dividing by the L5 wavelength, about 0.2548 m, gives cycles. The
                            // first L5 signal fills `L5`/`Ch5`, and a second fills `L5A`/`Ch5A`.
                            if (obj.L5 != 0.0)
                            {
                                obj.L5A = composedMs / 0.25482804879085386;
                                obj.Ch5A = p5Ch;
                            }
                            else
                            {
                                obj.L5 = composedMs / 0.25482804879085386;
                                obj.Ch5 = p5Ch;
                            }
                        }
                    }
                }

                // One observation is appended per masked satellite, as in 1071.
                this.listobs_MSM2_GPS.Add(obj);
            }

            // Flushes and clears all four MSM2 lists only when this message ends the epoch, then
            // sets `_bIs_MSM2Finished`.
            if (this.isEndEpoch_MSM2)
            {
                this.GnssEpoch_MSM2 = null;
                this.GnssEpoch_MSM2 = new GPSData.EpochObserv();

                this.GnssEpoch_MSM2.EpochTime = rectime.Clone();
                this.GnssEpoch_MSM2.Cmp.CmpObsevN = this.listobs_MSM2_CMP.ToArray();
                this.GnssEpoch_MSM2.Cmp.obsnum = this.listobs_MSM2_CMP.Count;
                this.GnssEpoch_MSM2.Cmp.Gpstime = rectime.Clone();

                this.GnssEpoch_MSM2.Gps.GpsObsevN = this.listobs_MSM2_GPS.ToArray();
                this.GnssEpoch_MSM2.Gps.obsnum = this.listobs_MSM2_GPS.Count;
                this.GnssEpoch_MSM2.Gps.Gpstime = rectime.Clone();

                this.GnssEpoch_MSM2.Glo.GlonassObsevN = this.listobs_MSM2_GLO.ToArray();
                this.GnssEpoch_MSM2.Glo.obsnum = this.listobs_MSM2_GLO.Count;

                this.GnssEpoch_MSM2.Gal.GALObsevN = this.listobs_MSM2_GAL.ToArray();
                this.GnssEpoch_MSM2.Gal.obsnum = this.listobs_MSM2_GAL.Count;
                this.GnssEpoch_MSM2.Gal.Gpstime = rectime.Clone();

                this.GNSSObservs.Add(this.GnssEpoch_MSM2);

                this.listobs_MSM2_CMP.Clear();
                this.listobs_MSM2_GPS.Clear();
                this.listobs_MSM2_GLO.Clear();
                this.listobs_MSM2_GAL.Clear();

                this._bIs_MSM2Finished = true;
            }
            // Returns 1 whenever the cell count check passed, whether or not an epoch was flushed.
            return 1;
        }
    }
}
