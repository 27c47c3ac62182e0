/*
 * Decodes Galileo MSM7 observation messages (type 1097) and two ephemeris messages (4001 into
 * CMPNav, 4002 into GALNav), and provides the bit-extraction, CRC, wavelength and signal-code
 * helpers they rely on. Each decoder reads the current message from _data, starting three bytes
 * past index and spanning _MsgLength bytes, then appends its result to a shared list and sets a
 * matching _bIs_*Finished flag. The Get* methods hand those lists back as arrays, clear them and
 * reset the flags, so every decoded item is returned once. MSM7 observations build up in
 * per-constellation listobs_MSM7_* lists over several messages; a message without the continuation
 * bit packs all four lists into one EpochObserv.
 */
using GPSData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Code
{
    public partial class RTCM32Decoder
    {
       /// <summary>
       /// Parses one MSM7 message from a '0'/'1' string in which every field is a fixed-width run
       /// read left to right, with startIndex as the running cursor. The satellite and signal masks
       /// fix how many per-satellite and per-cell fields follow. If a message is shorter than its
       /// masks imply, Substring throws. Returns -1 when the cell count is 0 or above 64, and 1
       /// otherwise.
       /// </summary>
       public int DecodeRTCM32_1097Msg()
       {
           // Skips the three bytes before the payload at index; each byte becomes eight
           // characters, most significant bit first.
           string rawBitStr = GetRawBitString(this._data, this.index + 3, this._MsgLength);
           int startIndex = 0;
           // Unsigned fields are left-padded with '0' to the width of the target type, so the
           // parse never reads a sign.
           UInt16 msgType = Convert.ToUInt16(rawBitStr.Substring(startIndex, 12).PadLeft(16 , '0'), 2); //12
           startIndex = startIndex + 12;
           UInt16 StaID = Convert.ToUInt16(rawBitStr.Substring(startIndex, 12).PadLeft(16, '0'), 2); //12+12=24
           startIndex = startIndex + 12;
           UInt32 GPSTOW = Convert.ToUInt32(rawBitStr.Substring(startIndex, 30).PadLeft(32, '0'), 2); //24+30=54
           startIndex = startIndex + 30;
           UInt16 HasNext = Convert.ToUInt16(rawBitStr.Substring(startIndex, 1).PadLeft(16, '0'), 2); //24+30+1=55
           startIndex = startIndex + 1;
           // The continuation bit controls whether this message closes the epoch; the flag is read
           // again at the end of the method.
           if (HasNext == 1) //未完
           {
               isEndEpoch_MSM7 = false;
           }
           else //最后一包
           {
               isEndEpoch_MSM7 = true;
           }
           UInt16 epochNo = Convert.ToUInt16(rawBitStr.Substring(startIndex, 3).PadLeft(16, '0'), 2);//24 +30+1+3 = 58
           startIndex = startIndex + 3;
           UInt16 clkStepMs = Convert.ToUInt16(rawBitStr.Substring(startIndex, 7).PadLeft(16, '0'), 2);//24 +30+1+3+7 = 65
           startIndex = startIndex + 7;
           UInt16 ND = Convert.ToUInt16(rawBitStr.Substring(startIndex, 2).PadLeft(16, '0'), 2);//24 +30 +1+3+7+2 = 67
           startIndex = startIndex + 2;
           UInt16 Smooth = Convert.ToUInt16(rawBitStr.Substring(startIndex, 2).PadLeft(16, '0'), 2);//24 +30+1+3+7+2+2= 69
           startIndex = startIndex + 2;
           UInt16 IODI = Convert.ToUInt16(rawBitStr.Substring(startIndex, 1).PadLeft(16, '0'), 2);//24 +30+1+3+7+2+2+1= 70
           startIndex = startIndex + 1;
           UInt16 Reserve = Convert.ToUInt16(rawBitStr.Substring(startIndex, 3).PadLeft(16, '0'), 2);//24 +30+1+3+7+2+2+1+3= 73
           startIndex = startIndex + 3;
           // Reading 64 bits already fills the UInt64, so PadLeft has no effect here.
           UInt64 Svmask = Convert.ToUInt64(rawBitStr.Substring(startIndex, 64).PadLeft(64, '0'), 2);//24 +30+1+3+7+2+2+1+3+64= 137
           startIndex = startIndex + 64;
           UInt32 Sigmask = Convert.ToUInt32(rawBitStr.Substring(startIndex, 32).PadLeft(32, '0'), 2);//24+30+1+3+7+2+2+1+3+64+32= 169
           startIndex = startIndex + 32;

           List<int> listSt = new List<int>();
           int satNo = 0;
           int k = 0;
           UInt32 unMask = 0;
           // 根据Svmask，将实际卫星按顺序（小到大）填入链表listSt
           for (k = 0; k < 64; k++)
           {
               satNo = k + 1;
               // Shifting left by k and then right by 63 isolates bit k counted from the most
               // significant end, so the first mask bit maps to satellite 1. For example, a mask
               // whose top two bits are 1 and 0 adds 1 and skips 2.
               unMask = (UInt32)((Svmask << k) >> 63) & 1;
               if (unMask == 1)
               {
                   listSt.Add(satNo);
               }
           }

           int sigNo = 0;
           int m = 0;
           List<int> listSig = new List<int>();
           // 根据Sigmask，将实际观测信号按顺序（小到大）填入链表listSig
           for (m = 0; m < 32; m++)
           {
               sigNo = m + 1;
               // Works the same way on 32 bits: signal number m+1 is present when bit m from the
               // top is set.
               unMask = ((Sigmask << m) >> 31) & 1;
               if (unMask == 1)
               {
                   listSig.Add(sigNo);
               }
           }

           // One cell per satellite-signal pair; only cells whose bit is set in the cell mask
           // carry data.
           int NumC = listSig.Count * listSt.Count; // 实际信号数
           // The cell mask must fit in one UInt64. The lower bound also prevents a zero-length
           // Substring being parsed as an empty string.
           if (NumC <= 0 || NumC > 64)
           {
               return -1;
           }
           // The NumC cell bits end up right-aligned in the UInt64: the row of the first satellite
           // occupies the highest NumC bits, and each row is listSig.Count bits wide.
           UInt64 Cellmask = Convert.ToUInt64(rawBitStr.Substring(startIndex, NumC).PadLeft(64, '0'), 2);//169 ，Num是从roughrange开始的 = 169+Num
           startIndex = startIndex + NumC;

           // calculate pseudorange eg.s = 0.0 - 65.5
           ushort[] u16PseuRangeInt = new ushort[listSt.Count];
           ushort[] u16PseuRangeMod = new ushort[listSt.Count];
           short[] u16PhaseRangeRate = new short[listSt.Count];
           ushort[] u16ExGLOFrequency = new ushort[listSt.Count];

           int[,] u32RangeFinePart = new int[listSt.Count, listSig.Count];
           int[,] u32PhaseRangeFinePart = new int[listSt.Count, listSig.Count];
           ushort[,] u16CNR = new ushort[listSt.Count, listSig.Count];
           ushort[,] u16LockTime = new ushort[listSt.Count, listSig.Count];
           ushort[,] u16LockTimeInd = new ushort[listSt.Count, listSig.Count];

           short[,] u16PhaseRangeRateRate = new short[listSt.Count, listSig.Count];

           // All per-satellite fields come in separate blocks, one block per field, each holding
           // one value per satellite in listSt order. The order of these four loops must match the
           // order on the wire.
           for (int i = 0; i < listSt.Count; i++)
           {
               u16PseuRangeInt[i] = Convert.ToUInt16(rawBitStr.Substring(startIndex, 8).PadLeft(16, '0'), 2);
               startIndex = startIndex + 8;
           }
           for (int i = 0; i < listSt.Count; i++)
           {
               u16PseuRangeMod[i] = Convert.ToUInt16(rawBitStr.Substring(startIndex, 4).PadLeft(16, '0'), 2);
               startIndex = startIndex + 4;
           }
           // This 10-bit value is used below as the sub-millisecond part of the rough range: it is
           // divided by 2^10 and added to the integer milliseconds.
           for (int i = 0; i < listSt.Count; i++)
           {
               u16ExGLOFrequency[i] = Convert.ToUInt16(rawBitStr.Substring(startIndex, 10).PadLeft(16, '0'), 2);
               startIndex = startIndex + 10;
           }
           for (int i = 0; i < listSt.Count; i++)
           {
               // Signed fields are sign-extended by padding with their own first bit. For example,
               // the 14-bit "11111111111110" becomes "1111111111111110", which is -2.
               u16PhaseRangeRate[i] = Convert.ToInt16(rawBitStr.Substring(startIndex, 14).PadLeft(16, rawBitStr[startIndex]), 2);
               startIndex = startIndex + 14;
           }

           ulong unNumMask = 0;
           for (int i = 0; i < listSt.Count; i++)
           {
               // Moves row i to the low listSig.Count bits. Rows before it stay above and are cut
               // off by the next shift. Example: 2 satellites, 3 signals, Cellmask 101011; for i =
               // 1 the low 3 bits are 011.
               unNumMask = ((ulong)Cellmask << (i * listSig.Count)) >> (NumC - listSig.Count);
               for (int j = 0; j < listSig.Count; j++)
               {
                   unMask = 0;
                   // Shifting left by 64 - listSig.Count drops all higher rows; adding j brings
                   // bit j of the row, counted from its top, to bit 63. For row 011, j = 0 gives
                   // 0, and j = 1 and j = 2 give 1.
                   unMask = (uint)((unNumMask << (64 - listSig.Count + j)) >> 63);
                   if (unMask == 1)
                   {
                       // Cells whose mask bit is clear take no bits from the stream and are left
                       // as 0. Only cells whose bit is set move the cursor.
                       u32RangeFinePart[i, j] = Convert.ToInt32(rawBitStr.Substring(startIndex, 20).PadLeft(32, rawBitStr[startIndex]), 2);
                       startIndex = startIndex + 20;
                   }
                   else
                   {
                       u32RangeFinePart[i, j] = 0;
                   }
               }
           }

           // The cell fields also come in separate blocks in wire order: fine range (20), fine
           // phase (24), lock time (10), half-cycle flag (1), CNR (10) and fine phase-range rate
           // (15). Each block rebuilds the same row mask.
           for (int i = 0; i < listSt.Count; i++)
           {
               unNumMask = ((ulong)Cellmask << (i * listSig.Count)) >> (NumC - listSig.Count);
               for (int j = 0; j < listSig.Count; j++)
               {
                   unMask = 0;
                   unMask = (uint)((unNumMask << (64 - listSig.Count + j)) >> 63);

                   if (unMask == 1)
                   {
                       u32PhaseRangeFinePart[i, j] = Convert.ToInt32(rawBitStr.Substring(startIndex, 24).PadLeft(32, rawBitStr[startIndex]), 2);
                       startIndex = startIndex + 24;
                   }
                   else
                   {
                       u32PhaseRangeFinePart[i, j] = 0;
                   }
               }
           }

           for (int i = 0; i < listSt.Count; i++)
           {
               unNumMask = ((ulong)Cellmask << (i * listSig.Count)) >> (NumC - listSig.Count);
               for (int j = 0; j < listSig.Count; j++)
               {
                   unMask = 0;
                   unMask = (uint)((unNumMask << (64 - listSig.Count + j)) >> 63);

                   if (unMask == 1)
                   {
                       u16LockTime[i, j] = Convert.ToUInt16(rawBitStr.Substring(startIndex, 10).PadLeft(16, '0'), 2);
                       startIndex = startIndex + 10;
                   }
                   else
                   {
                       u16LockTime[i, j] = 0;
                   }
               }
           }

           for (int i = 0; i < listSt.Count; i++)
           {
               unNumMask = ((ulong)Cellmask << (i * listSig.Count)) >> (NumC - listSig.Count);
               for (int j = 0; j < listSig.Count; j++)
               {
                   unMask = 0;
                   unMask = (uint)((unNumMask << (64 - listSig.Count + j)) >> 63);

                   if (unMask == 1)
                   {
                       // One bit per present cell, read as 0 or 1.
                       u16LockTimeInd[i, j] = Convert.ToUInt16(rawBitStr.Substring(startIndex, 1).PadLeft(16, '0'), 2);
                       startIndex = startIndex + 1;
                   }
                   else
                   {
                       u16LockTimeInd[i, j] = 0;
                   }
               }
           }

           for (int i = 0; i < listSt.Count; i++)
           {
               unNumMask = ((ulong)Cellmask << (i * listSig.Count)) >> (NumC - listSig.Count);
               for (int j = 0; j < listSig.Count; j++)
               {
                   unMask = 0;
                   unMask = (uint)((unNumMask << (64 - listSig.Count + j)) >> 63);

                   if (unMask == 1)
                   {
                       u16CNR[i, j] = Convert.ToUInt16(rawBitStr.Substring(startIndex, 10).PadLeft(16, '0'), 2);
                       startIndex = startIndex + 10;
                   }
                   else
                   {
                       u16CNR[i, j] = 0;
                   }
               }
           }

           for (int i = 0; i < listSt.Count; i++)
           {
               unNumMask = ((ulong)Cellmask << (i * listSig.Count)) >> (NumC - listSig.Count);
               for (int j = 0; j < listSig.Count; j++)
               {
                   unMask = 0;
                   unMask = (uint)((unNumMask << (64 - listSig.Count + j)) >> 63);

                   if (unMask == 1)
                   {
                       // The 15-bit rate correction is sign-extended like the other signed fields.
                       u16PhaseRangeRateRate[i, j] = Convert.ToInt16(rawBitStr.Substring(startIndex, 15).PadLeft(16, rawBitStr[startIndex]), 2);
                       startIndex = startIndex + 15;
                   }
                   else
                   {
                       u16PhaseRangeRateRate[i, j] = 0;
                   }
               }
           }

           // The message carries only the time of week, so the week number comes from a reference
           // clock: the system clock in real-time mode, otherwise utcDataTime. Both are moved by
           // leapSeconds.
           GPSData.GPStime ts0 = new GPSData.GPStime();
           GPSData.GPStime timeNow = new GPSData.GPStime();
           if (isReal)
           {
               timeNow = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(this.leapSeconds));
           }
           else
           {
               timeNow = new GPSData.GPStime(this.utcDataTime.AddSeconds(this.leapSeconds));
           }

           ts0.Week = timeNow.Week;
           // The time of week is in milliseconds. For example, 345600500 gives 345600.5 s.
           ts0.Second = (double)GPSTOW / 1000;
           // In real-time mode, a TOW more than half a week (302400 s) away from the clock means
           // the message belongs to the neighbouring week on that side. In replay mode the week
           // is taken as is.
           if (isReal&&((ts0.Second - timeNow.Second > 604800/2)))
           {
               ts0.Week -= 1;
           }
           else if (isReal&&((timeNow.Second - ts0.Second > 604800/2)))
           {
               ts0.Week += 1;
           }

           // Only the seconds are compared. A change of at least 1 µs starts a new epoch, which
           // clears only the Galileo list before this message's satellites are added.
           if (Math.Abs(this.lastMsgTime_MSM7.Second - ts0.Second) >= 1e-6) // new epoch
           {
               this.listobs_MSM7_GAL.Clear();
               lastMsgTime_MSM7 = ts0.Clone();
           }

           for (int i = 0; i < listSt.Count; i++)
           {
               // An observation is added for every satellite in the mask, even when none of its
               // signals matches a band below.
               GPSData.GALObsev oneOBEV = new GPSData.GALObsev();
               oneOBEV.Prn = (short)(listSt[i]);
               for (int j = 0; j < listSig.Count; j++)
               {
                   double tempPseu = 0;
                   double tempPhas = 0;
                   double tempCNR = 0;
                   double tempDop = 0;
                   // Range in milliseconds is the integer part, plus the 10-bit part over 2^10,
                   // plus the fine part over 2^29; multiplying by c/1000 gives metres. For
                   // example, 70 ms + 512/1024 ms is 70.5 ms, about 21135368 m.
                   tempPseu = ((u16PseuRangeInt[i] + (double)u16ExGLOFrequency[i] / Math.Pow(2, 10) + ((double)u32RangeFinePart[i, j] / Math.Pow(2, 29))) * 299792458d) / 1000;
                   // Same coarse part, but with the 24-bit fine phase over 2^31, so the phase
                   // range comes out in metres.
                   tempPhas = ((u16PseuRangeInt[i] + u16ExGLOFrequency[i] / Math.Pow(2, 10) + u32PhaseRangeFinePart[i, j] / Math.Pow(2, 31)) * 299792458d) / 1000;
                   // CNR is stored in steps of 1/16. For example, 720 gives 45.0.
                   tempCNR = u16CNR[i, j] / 16.0;
                   // The rough rate plus the fine rate × 1e-4 gives a phase-range rate. The sign
                   // is flipped before it is turned into Doppler below.
                   tempDop = -((double)u16PhaseRangeRate[i] + (double)u16PhaseRangeRateRate[i, j] * Math.Pow(10, -4));
                   // A cell with both fine parts zero leaves the observation untouched.
                   if (u32RangeFinePart[i, j] != 0 || u32PhaseRangeFinePart[i, j] != 0)
                   {
                       //GAL
                       if (listSig[j] == galSigMask[0] || listSig[j] == galSigMask[1] || listSig[j] == galSigMask[2] || listSig[j] == galSigMask[3] || listSig[j] == galSigMask[4])
                       {
                           // 524288 is 2^19. Its absolute value can come only from -2^19, the
                           // lowest 20-bit value, which the inline note marks as undefined.
                           // 8388608 does the same for the 24-bit phase.
                           if (Math.Abs(u32RangeFinePart[i, j]) == 524288)
                           {
                               tempPseu = 0; // not defined
                           }
                           if (Math.Abs(u32PhaseRangeFinePart[i, j]) == 8388608)
                           {
                               tempPhas = 0; // not defined
                           }

                           GPSData.Channel code = GetGALCode(listSig[j]);
                           oneOBEV.C1 = tempPseu;
                           // Dividing by this constant converts the metre value to cycles, as the
                           // inline note says; the Doppler below gets the same divisor. If several
                           // mask signals fall in one band, each one overwrites this slot, so the
                           // last in mask order stays.
                           oneOBEV.L1 = tempPhas / 0.19029367279836487; //rtcm3-MSM协议将相位观测值的单位周//rnx协议相位观测值单位为周
                           oneOBEV.S1 = tempCNR;
                           oneOBEV.Ch1 = code;
                           oneOBEV.D1 = tempDop / 0.19029367279836487;
                       }
                       else if (listSig[j] == galSigMask[16] || listSig[j] == galSigMask[17] || listSig[j] == galSigMask[18])
                       {
                           if (Math.Abs(u32RangeFinePart[i, j]) == 524288)
                           {
                               tempPseu = 0; // not defined
                           }
                           if (Math.Abs(u32PhaseRangeFinePart[i, j]) == 8388608)
                           {
                               tempPhas = 0; // not defined
                           }

                           GPSData.Channel code = GetGALCode(listSig[j]);
                           // Second band slot (C5/L5/S5/Ch5/D5), with its own divisor. It follows
                           // the same overwrite rule.
                           oneOBEV.C5 = tempPseu;
                           oneOBEV.L5 = tempPhas / 0.25482804879085386; //rtcm3-MSM协议将相位观测值的单位周//rnx协议相位观测值单位为周
                           oneOBEV.S5 = tempCNR;
                           oneOBEV.Ch5 = code;
                           oneOBEV.D5 = tempDop / 0.25482804879085386;
                       }
                       else if (listSig[j] == galSigMask[10] || listSig[j] == galSigMask[11] || listSig[j] == galSigMask[12])
                       {
                           if (Math.Abs(u32RangeFinePart[i, j]) == 524288)
                           {
                               tempPseu = 0; // not defined
                           }
                           if (Math.Abs(u32PhaseRangeFinePart[i, j]) == 8388608)
                           {
                               tempPhas = 0; // not defined
                           }

                           GPSData.Channel code = GetGALCode(listSig[j]);
                           // Third band slot (C7 family).
                           oneOBEV.C7 = tempPseu;
                           oneOBEV.L7 = tempPhas / 0.2483493695843067; //rtcm3-MSM协议将相位观测值的单位周//rnx协议相位观测值单位为周
                           oneOBEV.S7 = tempCNR;
                           oneOBEV.Ch7 = code;
                           oneOBEV.D7 = tempDop / 0.2483493695843067;
                       }
                       else if (listSig[j] == galSigMask[13] || listSig[j] == galSigMask[14] || listSig[j] == galSigMask[15])
                       {
                           if (Math.Abs(u32RangeFinePart[i, j]) == 524288)
                           {
                               tempPseu = 0; // not defined
                           }
                           if (Math.Abs(u32PhaseRangeFinePart[i, j]) == 8388608)
                           {
                               tempPhas = 0; // not defined
                           }

                           GPSData.Channel code = GetGALCode(listSig[j]);
                           // Fourth band slot (C8 family).
                           oneOBEV.C8 = tempPseu;
                           oneOBEV.L8 = tempPhas / 0.251547000952345; //rtcm3-MSM协议将相位观测值的单位周//rnx协议相位观测值单位为周
                           oneOBEV.S8 = tempCNR;
                           oneOBEV.Ch8 = code;
                           oneOBEV.D8 = tempDop / 0.251547000952345;
                       }
                   }
               }

               // The satellite is added to the Galileo list, which holds the current epoch until
               // the final message arrives.
               listobs_MSM7_GAL.Add(oneOBEV);
           }

           // Only the last message of an epoch publishes it. The lists may also hold GPS, GLONASS
           // and BDS observations gathered by other MSM7 decoders for the same epoch.
           if (isEndEpoch_MSM7 == true) //end of epoch
           {
               GnssEpoch_MSM7 = null;
               GnssEpoch_MSM7 = new EpochObserv();
               GnssEpoch_MSM7.EpochTime = ts0.Clone(); // GPS time
               // ToArray copies the current list contents, so the clears below do not empty the
               // published arrays.
               GnssEpoch_MSM7.Cmp.CmpObsevN = listobs_MSM7_CMP.ToArray();
               GnssEpoch_MSM7.Cmp.obsnum = listobs_MSM7_CMP.Count;
               GnssEpoch_MSM7.Cmp.Gpstime = ts0.Clone();
               GnssEpoch_MSM7.Gps.GpsObsevN = listobs_MSM7_GPS.ToArray();
               GnssEpoch_MSM7.Gps.obsnum = listobs_MSM7_GPS.Count;
               GnssEpoch_MSM7.Gps.Gpstime = ts0.Clone();
               GnssEpoch_MSM7.Glo.GlonassObsevN = listobs_MSM7_GLO.ToArray();
               GnssEpoch_MSM7.Glo.obsnum = listobs_MSM7_GLO.Count;
               GnssEpoch_MSM7.Gal.GALObsevN = listobs_MSM7_GAL.ToArray();
               GnssEpoch_MSM7.Gal.obsnum = listobs_MSM7_GAL.Count;
               GnssEpoch_MSM7.Gal.Gpstime = ts0.Clone();
               this.GNSSObservs.Add(GnssEpoch_MSM7);

               //再清除掉listobs
               listobs_MSM7_CMP.Clear();
               // All four lists are cleared so the next epoch starts empty, whichever
               // constellation arrives first.
               listobs_MSM7_GPS.Clear();
               listobs_MSM7_GLO.Clear();
               listobs_MSM7_GAL.Clear();

               // Tells the caller that GetGNSSEpochdatas_MSM7 has data to collect.
               _bIs_MSM7Finished = true;
           }

           return 1;
       }

       /// <summary>
       /// Reads an ephemeris from fixed-width fields using GetBitUInt64 and GetBitInt64 on a byte
       /// copy of the message. It stores the result as a CMPNav and returns 1.
       /// </summary>
       public int DecodeRTCM_4001()
        {
            byte[] tempdata = new byte[this._MsgLength];
            // Copies only the payload so that bit offsets count from its first byte.
            Array.Copy(this._data, this.index + 3, tempdata, 0, this._MsgLength);
            // Bit 12 skips the 12-bit message number. Each read is then followed by moving strPos
            // forward by the same width.
            int strPos = 12;
            ulong ulPRN = GetBitUInt64(tempdata, strPos, 6); strPos = strPos + 6;
            //导航数据参考时间 //GPS week count
            ulong lWeek = GetBitUInt64(tempdata, strPos, 10); strPos = strPos + 10;
            // Puts the 10-bit week into the 1024-week period nearest the reference time. For
            // example, reference week 2300 and raw 252 give (2300 - 252 + 512) / 1024 = 2, so the
            // week is 252 + 2048 = 2300.
            lWeek += (ulong)(1024 * ((new GPSData.GPStime(this.isReal ? DateTime.UtcNow : this.utcDataTime).Week - (int)lWeek + 512) / 1024));
            // 6 bits not used
            strPos = strPos + 6;
            // Rates and angles are scaled by a power of two and then multiplied by π, which turns
            // semicircles into radians.
            double dIdot = GetBitInt64(tempdata, strPos, 14) / Math.Pow(2, 43) * 3.141592653589793; strPos = strPos + 14;
            //数据龄期
            ulong iIODE = GetBitUInt64(tempdata, strPos, 8); strPos = strPos + 8;
            //参考时间
            double lToc = GetBitUInt64(tempdata, strPos, 16) * Math.Pow(2, 4); strPos = strPos + 16;
            //卫星钟差漂移改正
            double dAf2 = GetBitInt64(tempdata, strPos, 8) / Math.Pow(2, 55); strPos = strPos + 8;
            // Signed clock terms use GetBitInt64, so a set top bit produces a negative value
            // before scaling.
            double dAf1 = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 43); strPos = strPos + 16;
            //卫星钟差改正
            double dAf0 = GetBitInt64(tempdata, strPos, 22) / Math.Pow(2, 31); strPos = strPos + 22;

            // The 10-bit value is stored unscaled.
            UInt64 dIODC1 = GetBitUInt64(tempdata, strPos, 10); strPos = strPos + 10;
            double dCrs = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 5); strPos = strPos + 16;

            double dDlta_N = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 43) * 3.141592653589793; strPos = strPos + 16;
            double dM0 = GetBitInt64(tempdata, strPos, 32) / Math.Pow(2, 31) * 3.141592653589793; strPos = strPos + 32; //平近点角

            double dCuc = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 29); strPos = strPos + 16;//纬度幅角
            // Eccentricity and √A are unsigned and use GetBitUInt64.
            double dE = GetBitUInt64(tempdata, strPos, 32) / Math.Pow(2, 33); strPos = strPos + 32;//轨道偏心率

            double dCus = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 29); strPos = strPos + 16;

            // Divided by 2^19; with the unsigned 32-bit read the result stays non-negative.
            double dSqr_A = GetBitUInt64(tempdata, strPos, 32) / Math.Pow(2, 19); strPos = strPos + 32;//长半轴平方根

            double lToe = GetBitUInt64(tempdata, strPos, 16) * Math.Pow(2, 4); strPos = strPos + 16;//星历参考时间

            double dCic = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 29); strPos = strPos + 16;//轨道倾角
            double dOmega = GetBitInt64(tempdata, strPos, 32) / Math.Pow(2, 31) * 3.141592653589793; strPos = strPos + 32;

            double dCis = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 29); strPos = strPos + 16;
            double dI = GetBitInt64(tempdata, strPos, 32) / Math.Pow(2, 31)* 3.141592653589793; strPos = strPos + 32;

            double dCrc = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 5); strPos = strPos + 16;
            double dW = GetBitInt64(tempdata, strPos, 32) / Math.Pow(2, 31)* 3.141592653589793; strPos = strPos + 32;//近地点角距

            double dOmegaDot = GetBitInt64(tempdata, strPos, 24) / Math.Pow(2, 43) * 3.141592653589793; strPos = strPos + 24;//升交点赤经变化率
            double dTGD = GetBitInt64(tempdata, strPos, 8) / Math.Pow(2, 31); strPos = strPos + 8;

            // Copies every decoded field into the record. ulRefWeek repeats the adjusted week.
            CMPNav tempn = new CMPNav();
            tempn.ulPRN = ulPRN;
            tempn.dIdot = dIdot;
            tempn.iIODE = (int)iIODE;
            tempn.lToc = lToc;
            tempn.lWeek = (long)lWeek;
            tempn.dAf2 = dAf2;
            tempn.dAf1 = dAf1;
            tempn.dAf0 = dAf0;
            tempn.dIODC = dIODC1;
            tempn.dCrs = dCrs;
            tempn.dDlta_N = dDlta_N;
            tempn.dM0 = dM0;
            tempn.dCuc = dCuc;
            tempn.dE = dE;
            tempn.dCus = dCus;
            tempn.dSqr_A = dSqr_A;
            tempn.lToe = lToe;
            tempn.dCic = dCic;
            tempn.dOmega = dOmega;
            tempn.dCis = dCis;
            tempn.dI = dI;
            tempn.dCrc = dCrc;
            tempn.dW = dW;
            tempn.dOmegaDot = dOmegaDot;
            tempn.ulRefWeek = (ulong)tempn.lWeek;
            tempn.dTGD = dTGD;
            // The reference time is built from the adjusted week and toe, in seconds of that week.
            tempn.referenceTime = new GPStime((int)tempn.ulRefWeek, tempn.lToe);

            // The ephemeris stays in CMPNavs until GetCMPNdatas takes it; the flag signals that
            // there is data.
            CMPNavs.Add(tempn);
            _bIs_4001Finished = true;

            return 1;
        }

        /// <summary>
        /// Same layout method as DecodeRTCM_4001, but with different field order and widths. The
        /// result is stored as a GALNav with IODnav and a 6-bit health value, and the method
        /// returns 1.
        /// </summary>
        public int DecodeRTCM_4002()
        {
            byte[] tempdata = new byte[this._MsgLength];
            Array.Copy(this._data, this.index + 3, tempdata, 0, this._MsgLength);
            int strPos = 12;

            ulong prn = GetBitUInt64(tempdata, strPos, 6); strPos = strPos + 6;

            // The 10-bit week is taken in the 1024-week period of the data's time.
            ulong ulWeek = GetBitUInt64(tempdata, strPos, 10); strPos = strPos + 10;
            ulWeek += (ulong)(1024 * ((new GPSData.GPStime(this.isReal ? DateTime.UtcNow : this.utcDataTime).Week - (int)ulWeek + 512) / 1024));
            double lToc = GetBitUInt64(tempdata, strPos, 16) * Math.Pow(2, 4); strPos = strPos + 16;

            double dAf2 = GetBitInt64(tempdata, strPos, 8) / Math.Pow(2, 55); strPos = strPos + 8;
            double dAf1 = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 43); strPos = strPos + 16;

            double dAf0 = GetBitInt64(tempdata, strPos, 22) / Math.Pow(2, 31); strPos = strPos + 22;


            // Read as unsigned, so it ranges from 0 to 255.
            ulong iIODnav = GetBitUInt64(tempdata, strPos, 8); strPos = strPos + 8;
            double dCrs = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 5); strPos = strPos + 16;

            double dDlta_N = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 43) * 3.141592653589793; strPos = strPos + 16;
            double dM0 = GetBitInt64(tempdata, strPos, 32) / Math.Pow(2, 31) * 3.141592653589793; strPos = strPos + 32;

            double dCuc = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 29); strPos = strPos + 16;
            double dE = GetBitUInt64(tempdata, strPos, 32) / Math.Pow(2, 33); strPos = strPos + 32;

            double dCus = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 29); strPos = strPos + 16;

            double dSqr_A = GetBitUInt64(tempdata, strPos, 32) / Math.Pow(2, 19); strPos = strPos + 32;

            double lToe = GetBitUInt64(tempdata, strPos, 16) * Math.Pow(2, 4); strPos = strPos + 16;

            double dCic = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 29); strPos = strPos + 16;
            double dOmega = GetBitInt64(tempdata, strPos, 32) / Math.Pow(2, 31) * 3.141592653589793; strPos = strPos + 32;

            double dCis = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 29); strPos = strPos + 16;
            double dI = GetBitInt64(tempdata, strPos, 32) / Math.Pow(2, 31)* 3.141592653589793; strPos = strPos + 32;

            double dCrc = GetBitInt64(tempdata, strPos, 16) / Math.Pow(2, 5); strPos = strPos + 16;
            double dW = GetBitInt64(tempdata, strPos, 32) / Math.Pow(2, 31)* 3.141592653589793; strPos = strPos + 32;

            double dOmegaDot = GetBitInt64(tempdata, strPos, 24) / Math.Pow(2, 43) * 3.141592653589793; strPos = strPos + 24;
            double dIdot = GetBitInt64(tempdata, strPos, 14) / Math.Pow(2, 43) * 3.141592653589793; strPos = strPos + 14;

            // The 6 health bits are stored unchanged as iSatHealth.
            ulong HealthDataEs = GetBitUInt64(tempdata, strPos, 6); strPos = strPos + 6;

            GPSData.GALNav tempn = new GPSData.GALNav();
            tempn.ulPRN = prn;
            tempn.lToc = lToc;
            tempn.lWeek = (long)ulWeek;
            tempn.dAf2 = dAf2;
            tempn.dAf1 = dAf1;
            tempn.dAf0 = dAf0;
            tempn.IODnav = (int)iIODnav;
            tempn.dCrs = dCrs;
            tempn.dDlta_N = dDlta_N;
            tempn.dM0 = dM0;
            tempn.dCuc = dCuc;
            tempn.dE = dE;
            tempn.dCus = dCus;
            tempn.dSqr_A = dSqr_A;
            tempn.lToe = lToe;
            tempn.dCic = dCic;
            tempn.dOmega = dOmega;
            tempn.dCis = dCis;
            tempn.dI = dI;
            tempn.dCrc = dCrc;
            tempn.dW = dW;
            tempn.dOmegaDot = dOmegaDot;
            tempn.dIdot = dIdot;
            tempn.iSatHealth = (int)HealthDataEs;
            tempn.ulRefWeek = (ulong)tempn.lWeek;

            // The reference time uses the adjusted week and toe, as in DecodeRTCM_4001.
            tempn.referenceTime = new GPStime((int)tempn.ulRefWeek, tempn.lToe);
            _bIs_4002Finished = true;
            GALNavs.Add(tempn);

            return 1;
        }

        /// <summary>
        /// Get station position list
        /// </summary>
        /// <returns></returns>
        public List<double[]> GetStationPosList()
        {
            // Copies the stored positions into a new list, then clears the source, so each call
            // returns only what arrived since the last call.
            List<double[]> templist = new List<double[]>();
            templist.AddRange(this.PosXYZList);
            this.PosXYZList.Clear();
            _bIs_1005Finished = false;
            return templist;
        }

        /// <summary>
        /// get GPS Ndata
        /// </summary>
        /// <returns></returns>
        public GPSData.NavData[] GetGPSNdatas()
        {
            // The same take-and-reset pattern: copy the stored items to an array, clear the list,
            // and lower the matching finished flag.
            GPSData.NavData[] outdatas = GPSNavs.ToArray();
            GPSNavs.Clear();
            _bIs_1019Finished = false;
            return outdatas;
        }

        /// <summary>
        /// get GLO Ndata
        /// </summary>
        /// <returns></returns>
        public GPSData.GLONav[] GetGLONdatas()
        {
            GPSData.GLONav[] outdatas = GLONavs.ToArray();
            GLONavs.Clear();
            _bIs_1020Finished = false;
            return outdatas;
        }

        /// <summary>
        /// get BDS Ndata
        /// </summary>
        /// <returns></returns>
        public GPSData.CMPNav[] GetCMPNdatas()
        {
            GPSData.CMPNav[] outdatas = CMPNavs.ToArray();
            CMPNavs.Clear();
            _bIs_1042Finished = false;
            return outdatas;
        }

        public GPSData.GALNav[] GetGALNdatas()
        {
            GPSData.GALNav[] outdatas = GALNavs.ToArray();
            GALNavs.Clear();
            _bIs_1045Finished = false;
            return outdatas;
        }

        /// <summary>
        /// Every MSM getter reads and clears the same GNSSObservs list. Whichever one is called
        /// first returns every epoch stored so far, but only its own flag is reset.
        /// </summary>
        public GPSData.EpochObserv[] GetGNSSEpochdatas_MSM1()
        {
            GPSData.EpochObserv[] outdatas = this.GNSSObservs.ToArray();
            this.GNSSObservs.Clear();
            _bIs_MSM1Finished = false;
            return outdatas;

        }

        public GPSData.EpochObserv[] GetGNSSEpochdatas_MSM2()
        {
            GPSData.EpochObserv[] outdatas = this.GNSSObservs.ToArray();
            this.GNSSObservs.Clear();
            _bIs_MSM2Finished = false;
            return outdatas;

        }

        public GPSData.EpochObserv[] GetGNSSEpochdatas_MSM3()
        {
            GPSData.EpochObserv[] outdatas = this.GNSSObservs.ToArray();
            this.GNSSObservs.Clear();
            _bIs_MSM3Finished = false;
            return outdatas;

        }

        public GPSData.EpochObserv[] GetGNSSEpochdatas_MSM4()
        {
            GPSData.EpochObserv[] outdatas = this.GNSSObservs.ToArray();
            this.GNSSObservs.Clear();
            _bIs_MSM4Finished = false;
            return outdatas;
        }

        public GPSData.EpochObserv[] GetGNSSEpochdatas_MSM5()
        {
            GPSData.EpochObserv[] outdatas = this.GNSSObservs.ToArray();
            this.GNSSObservs.Clear();
            _bIs_MSM5Finished = false;
            return outdatas;
        }

        public GPSData.EpochObserv[] GetGNSSEpochdatas_MSM6()
        {
            GPSData.EpochObserv[] outdatas = this.GNSSObservs.ToArray();
            this.GNSSObservs.Clear();
            _bIs_MSM6Finished = false;
            return outdatas;
        }

        public GPSData.EpochObserv[] GetGNSSEpochdatas_MSM7()
        {
            GPSData.EpochObserv[] outdatas = this.GNSSObservs.ToArray();
            this.GNSSObservs.Clear();
            _bIs_MSM7Finished = false;
            return outdatas;
        }

        /// <summary>
        /// Returns an empty string when the requested byte range lies outside raw_data. Callers
        /// that then call Substring on it will throw.
        /// </summary>
        public static string GetRawBitString(byte[] raw_data, int startIndex, int length)
        {
            StringBuilder out_rawBitStr = new StringBuilder();

            if (startIndex + length <= raw_data.Length && startIndex >= 0)
                for (int i = startIndex; i < startIndex + length; i++)
                {
                    byte tmp = raw_data[i];
                    // Each byte becomes eight characters, most significant bit first. For example,
                    // 0x05 becomes "00000101".
                    out_rawBitStr.Append(Convert.ToString(tmp, 2).PadLeft(8, '0'));
                }

            return out_rawBitStr.ToString();
        }

        /// <summary>
        /// Computes a 24-bit table-driven CRC over the first len bytes of ptr and returns it as
        /// three bytes, most significant first.
        /// </summary>
        private byte[] crcUpdate(byte[] ptr, int len)
        {
            // The table is newly allocated on every call, so the check below always finds 0 and
            // rebuilds it.
            ulong[] CRCTable = new ulong[256];
            byte[] crc = new byte[3];
            ulong CRC = 0;

            if (CRCTable[1] == 0)
            {
                crcInit(CRCTable);
            }
            int offset = 0;
            while ((len--) != 0)
            {
                // Only bits 16–23 of CRC choose the table entry. Bits pushed above bit 23 never
                // reach the low 24 bits, which is why the result is masked only at the end.
                CRC = (CRC << 8) ^ CRCTable[ptr[offset] ^ (byte)(CRC >> 16)];
                offset++;
            }
            crc[0] = (byte)(((CRC & 0xffffff) >> 16) & 0xff);
            crc[1] = (byte)(((CRC & 0xffffff) >> 8) & 0xff);
            crc[2] = (byte)((CRC & 0xffffff) & 0xff);
            return crc;
        }

        /// <summary>
        /// Builds the 256-entry table. For each single-bit byte value (1, 2, 4 and so on) it
        /// computes the remainder, then fills the other entries by XOR, because the CRC is linear.
        /// </summary>
        private static void crcInit(ulong[] table)
        {
            table[0] = 0;

            ulong crc;
            uint i, j;
            crc = 0x1864CFB; //poly24;
            table[1] = 0x1864CFB;
            // i doubles each pass. Once table[i] is known, the entries i+1 through 2i-1 are
            // derived from entries below i.
            for (i = 2; i < 256; i = i * 2)
            {
                crc = crc << 1;
                // Shifting moves the remainder one bit up. When bit 24 ends up set, XOR with
                // POLY24 reduces it.
                if ((crc & 0x1000000) == 0x1000000) crc ^= POLY24;

                for (j = 0; j < i; j++)
                {
                    // For example, table[3] = table[1] ^ table[2], and table[6] = table[2] ^
                    // table[4].
                    table[i + j] = table[j] ^ (crc);
                }
            }
        }

        private bool isCRCValid(byte[] crc1, byte[] crc2)
        {
            bool isValid = true;
            int len1 = crc1.Length;
            int len2 = crc2.Length;
            // Returns false unless both inputs are exactly three bytes long and agree byte for
            // byte.
            if (len1 != 3 || len2 != 3)
            {
                return false;
            }
            for (int i = 0; i < 3; ++i)
            {
                if (crc1[i] != crc2[i])
                {
                    isValid = false;
                    break;
                }
            }

            return isValid;
        }

        /// wavelength of GLONASS L1 signal
        /// <param name="channel"></param>
        /// <returns></returns>
        public double GLO_WAVELENGTH_L1(int channel)
        {
            // Divides c by the channel's carrier frequency, which is the base frequency plus
            // channel times the step, as computed by GLO_FREQU_L1.
            return 299792458.0 / (GPSData.Constant.GLO_FREQU_L1_BASE + GPSData.Constant.GLO_FREQU_L1_STEP * channel);
        }

        /// wavelength of GLONASS L2 signal
        /// <param name="channel"></param>
        /// <returns></returns>
        public double GLO_WAVELENGTH_L2(int channel)
        {
            // Same calculation for L2, using the L2 base and step.
            return 299792458.0 / (GPSData.Constant.GLO_FREQU_L2_BASE + GPSData.Constant.GLO_FREQU_L2_STEP * channel);
        }

        public double GLO_FREQU_L1(int channel)
        {
            return GPSData.Constant.GLO_FREQU_L1_BASE + GPSData.Constant.GLO_FREQU_L1_STEP * channel;
        }

        public double GLO_FREQU_L2(int channel)
        {
            return GPSData.Constant.GLO_FREQU_L2_BASE + GPSData.Constant.GLO_FREQU_L2_STEP * channel;
        }

        /// <summary>
        /// 码流抓取UINT64 代表bit位
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bitStart"></param>
        /// <param name="bitsLength"></param>
        /// <returns></returns>
        public ulong GetBitUInt64(byte[] data, int bitStart, int bitsLength)
        {
            // Locates the bytes that cover the field. For example, bitStart 12 with length 6 gives
            // byte 1, offset 4, and (4 + 6 + 7) / 8 = 2 bytes.
            int bytesPos = bitStart / 8;
            int posRemainder = bitStart % 8;
            int bytesLength = (posRemainder + bitsLength + 7) / 8;
            int MaxPos = bytesPos + bytesLength;
            // A field that runs past the end of the data is read as 0 instead of throwing.
            if (MaxPos > data.Length)
            {
                return 0;
            }
            //将要抓取的字节先存入64位unit中
            ulong sig = 0;
            for (int i = 0; i < bytesLength; ++i)
            {
                // Packs the covering bytes into the low end of sig. Results are correct only while
                // offset plus length is at most 64, which holds for every width up to 57 bits.
                sig = (sig << 8 | (data[bytesPos + i]));
            }
            //除去最后剩余位，从而得到抓取位
            sig = (sig << (64 - (bytesLength * 8) + posRemainder)) >> (64 - bitsLength);

            return sig;
        }

        /// <summary>
        /// 码流抓取INT64
        /// </summary>
        /// <param name="data"></param>
        /// <param name="bitStart"></param>
        /// <param name="bitsLength"></param>
        /// <returns></returns>
        public Int64 GetBitInt64(byte[] data, int bitStart, int bitsLength)
        {
            int bytesPos = bitStart / 8;
            int posRemainder = bitStart % 8;
            int bytesLength = (posRemainder + bitsLength + 7) / 8;
            int MaxPos = bytesPos + bytesLength;
            if (MaxPos > data.Length)
            {
                return 0;
            }
            //将要抓取的字节先存入64位unit中
            ulong sig = 0;
            for (int i = 0; i < bytesLength; ++i)
            {
                sig = (sig << 8 | (data[bytesPos + i]));
            }
            //除去最后剩余位，从而得到抓取位
            sig = (sig << (64 - (bytesLength * 8) + posRemainder)) >> (64 - bitsLength);

            // Tests the top bit of the field, which is the two's-complement sign bit.
            ulong JudgeSign = 1;
            JudgeSign = JudgeSign << (bitsLength - 1);
            JudgeSign = sig & JudgeSign;

            if(JudgeSign >= 1)
            {
                // Fills every bit above the field with 1s. For example, the 8-bit 0xFE becomes
                // 0xFFFFFFFFFFFFFFFE, which is -2.
                JudgeSign = UInt64.MaxValue << bitsLength;
                sig = sig | JudgeSign;
            }

            return (Int64)sig;
        }


        /// <summary>
        /// Reads a sign-magnitude field: the top bit is the sign and the remaining bits are the
        /// magnitude. It returns 0 if the field runs past the data.
        /// </summary>
        public Int64 GetSignBitInt64(byte[] data, int bitStart, int bitsLength)
        {
            int bytesPos = bitStart / 8;
            int posRemainder = bitStart % 8;
            int bytesLength = (posRemainder + bitsLength + 7) / 8;
            int MaxPos = bytesPos + bytesLength;
            if (MaxPos > data.Length)
            {
                return 0;
            }
            //将要抓取的字节先存入64位unit中
            ulong sig = 0;
            ulong sigJudge = 0;
            for (int i = 0; i < bytesLength; ++i)
            {
                sig = (sig << 8 | (data[bytesPos + i]));
            }
            //除去最后剩余位，从而得到抓取位
            sig = (sig << (64 - (bytesLength * 8) + posRemainder)) >> (64 - bitsLength);
            //获取符号位
            sigJudge = ((UInt64)1 << (bitsLength - 1));
            sigJudge &= sig;
            Int64 iValue;
            if (sigJudge >= 1)
            {
                // Keeps only the low bitsLength-1 magnitude bits. For example, the 6-bit 100101
                // gives magnitude 5 and result -5.
                sig &= (ulong)~(-1 << (bitsLength - 1));
                iValue = (Int64)(-1 * (Int64)sig);
            }
            else
            {
                iValue = (Int64)sig;
            }

            return iValue;

        }

        /// <summary>
        /// 码流抓取INT32
        /// </summary>
        /// <param name="raw"></param>
        /// <param name="bitsLength"></param>
        /// <returns></returns>
        public int GetBitInt32(string raw, int bitsLength)
        {
            // Treats raw as a two's-complement number of bitsLength digits. raw is expected to
            // hold exactly that many characters.
            int value = 0;

            value = Convert.ToInt32(raw, 2);
            if (raw[0] == '1')
            {
                // A leading '1' means the value is negative. For example, "1110" with length 4
                // gives 14 - 16 = -2.
                value -= (int)Math.Pow(2, bitsLength);
            }

            return value;
        }

        /// <summary>
        /// Maps an MSM signal number to a Channel value. Numbers that are not listed map to
        /// Channel.unknow.
        /// </summary>
        public GPSData.Channel GetGPSCode(int tracktype)
        {
            switch (tracktype)
            {
                case 2:
                case 8:
                    return GPSData.Channel.L1C;
                case 3:
                case 9:
                    return GPSData.Channel.L1P;
                case 4:
                case 10:
                    return GPSData.Channel.L1W;
                case 15:
                    return GPSData.Channel.L2D;
                case 16:
                    return GPSData.Channel.L2S;
                case 17:
                    return GPSData.Channel.L2L;
                case 22:
                    return GPSData.Channel.L5I;
                case 23:
                    return GPSData.Channel.L5Q;
                case 24:
                    return GPSData.Channel.L5X;
                case 30:
                    return GPSData.Channel.L7I;
                case 31:
                    return GPSData.Channel.L7Q;
                case 32:
                    return GPSData.Channel.L7X;
                default:
                    return GPSData.Channel.unknow;
            }
        }

        /// <summary>
        /// Only signals 2, 3, 8 and 9 are recognised; every other number maps to unknow.
        /// </summary>
        public GPSData.Channel GetGLOCode(int tracktype)
        {
            switch (tracktype)
            {
                case 2:
                case 8:
                    return GPSData.Channel.L1C;
                case 3:
                case 9:
                    return GPSData.Channel.L1P;
                default:
                    return GPSData.Channel.unknow;
            }
        }

        /// <summary>
        /// Each group of three numbers maps to the same channel.
        /// </summary>
        public GPSData.Channel GetBDSCode(int tracktype)
        {
            switch (tracktype)
            {
                case 2:
                case 8:
                case 14:
                    return GPSData.Channel.L5I;
                case 3:
                case 9:
                case 15:
                    return GPSData.Channel.L5Q;
                case 4:
                case 10:
                case 16:
                    return GPSData.Channel.L5X;
                default:
                    return GPSData.Channel.unknow;
            }
        }

        /// <summary>
        /// Maps Galileo MSM signal numbers to channels. Numbers not listed, such as 1, 7 and 13,
        /// return unknow.
        /// </summary>
        public GPSData.Channel GetGALCode(int tracktype)
        {
            switch (tracktype)
            {
                case 2:
                    return GPSData.Channel.E1C;
                case 3:
                    return GPSData.Channel.E1A;
                case 4:
                    return GPSData.Channel.E1B;
                case 5:
                    return GPSData.Channel.E1X;
                case 6:
                    return GPSData.Channel.E1Z;
                case 8:
                    return GPSData.Channel.GALC;
                case 9:
                    return GPSData.Channel.GALA;
                case 10:
                    return GPSData.Channel.GALB;
                case 11:
                    return GPSData.Channel.GAL_E6BC;
                case 12:
                    return GPSData.Channel.GALZ;
                // Numbers 14–16, 18–20 and 22–24 map to the same three L5 channels, so the
                // returned code does not tell those groups apart.
                case 14:
                    return GPSData.Channel.L5I;
                case 15:
                    return GPSData.Channel.L5Q;
                case 16:
                    return GPSData.Channel.L5X;
                case 18:
                    return GPSData.Channel.L5I;
                case 19:
                    return GPSData.Channel.L5Q;
                case 20:
                    return GPSData.Channel.L5X;
                case 22:
                    return GPSData.Channel.L5I;
                case 23:
                    return GPSData.Channel.L5Q;
                case 24:
                    return GPSData.Channel.L5X;

                default:
                    return GPSData.Channel.unknow;
            }
        }
    }
}
