/*
 * Decodes three RTCM 3 multiple-signal messages, GLONASS MSM7 and Galileo MSM1 and MSM2, from the
 * receive buffer into per-satellite observation objects and groups them into epochs. Each method
 * turns the message bytes into a string of '0' and '1' characters. It moves a bit cursor through
 * the header, the satellite mask, the signal mask and the cell mask, then reads per-satellite and
 * per-cell fields in the fixed order the stream carries them. Observations collect in
 * per-message-type lists that persist across calls, and a list is emptied when the epoch time
 * changes. When the multiple-message flag is 0, the lists of all four constellations are flushed
 * into a new EpochObserv appended to GNSSObservs. Each method returns -1 when the masks give no
 * cells or more than 64, and 1 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Code
{
    public partial class RTCM32Decoder
    {
        /// <summary>
        /// 
        /// GLONASS MSM7消息格式 PRN，range,
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1087Msg()
        {
            // The message body becomes a string of '0' and '1' characters taken from _data
            // starting three bytes past index. location is a bit cursor into that string, and
            // every read below advances it by exactly the field width, so changing any width
            // shifts all later fields.
            string strBinaryStream = GetRawBitString(this._data, this.index + 3, _MsgLength);
            int location = 0;
            ushort nMsgIDOfMSM;
            ushort nReferenceStationID;
            // Each field is cut out as text, left-padded with '0' to the target type's width and
            // parsed in base 2, so the 12 bits 000000000101 become 5. Padding with '0' suits only
            // fields that carry no sign.
            nMsgIDOfMSM = Convert.ToUInt16(strBinaryStream.Substring(location, 12).PadLeft(16, '0'), 2);
            location += 12;
            nReferenceStationID = Convert.ToUInt16(strBinaryStream.Substring(location, 12).PadLeft(16, '0'), 2);
            location += 12;

            // The GLONASS epoch time is a 3-bit day number followed by a 27-bit millisecond count;
            // the two are combined into seconds further down.
            var nGLONASSDay = Convert.ToUInt32(strBinaryStream.Substring(location, 3).PadLeft(32, '0'), 2);
            location += 3;//3 DF416
            var nGLONASSMillisecond = Convert.ToUInt32(strBinaryStream.Substring(location, 27).PadLeft(32, '0'), 2);
            location += 27;//27 DF428
            UInt16 nMultipleMessageFlag = Convert.ToUInt16(strBinaryStream.Substring(location, 1).PadLeft(16, '0'), 2);
            location += 1;//1 DF393
            // A set multiple-message flag means more messages of this epoch follow, so the epoch
            // is not flushed at the end of this call. The flag is stored before the cell-count
            // check and keeps its new value even if this call returns -1.
            if (1 == nMultipleMessageFlag)//有后续消息
                isEndEpoch_MSM7 = false;
            else
                isEndEpoch_MSM7 = true;

            // The next six header reads take 3, 7, 2, 2, 1 and 3 bits, 18 in total. None is used
            // later, but they must be read so that location reaches the satellite mask.
            var nIssueOfDataStationCount = Convert.ToUInt16(strBinaryStream.Substring(location, 3).PadLeft(16, '0'), 2);
            location += 3;//3 DF409
            var nClockSteeringIndicator = Convert.ToUInt16(strBinaryStream.Substring(location, 7).PadLeft(16, '0'), 2);
            location += 7;//2 DF411
            var nExternalClockIndicator = Convert.ToUInt16(strBinaryStream.Substring(location, 2).PadLeft(16, '0'), 2);
            location += 2;//2 DF412
            var nSmoothingType = Convert.ToUInt16(strBinaryStream.Substring(location, 2).PadLeft(16, '0'), 2);
            location += 2;//2 DF417
            UInt16 nSmoothingInterval = Convert.ToUInt16(strBinaryStream.Substring(location, 1).PadLeft(16, '0'), 2);
            location += 1;//1 DF418
            var nGNSSSatelliteMask = Convert.ToUInt16(strBinaryStream.Substring(location, 3).PadLeft(16, '0'), 2);
            location += 3;//3 DF394
            var bSatellitesbitmask = Convert.ToUInt64(strBinaryStream.Substring(location, 64).PadLeft(64, '0'), 2);
            location += 64;//N | 64 | 39 | Bit(64) | Mask
            var bSignalsbitmask = Convert.ToUInt32(strBinaryStream.Substring(location, 32).PadLeft(32, '0'), 2);
            location += 32;//X | 32 | 139 | Bit(32) | Signal Mask
            //对于信号列和信号列的掩码
            List<int> listprn = new List<int>();
            int prn = 0;
            uint flagFSN;
            // Bit i, counted from the top of the satellite mask, marks satellite number i + 1.
            // Shifting left by i puts that bit at position 63, and shifting right by 63 isolates
            // it, so a mask whose top bit is set yields satellite 1 first. listprn is therefore in
            // ascending order, and that order defines the row index used by every per-satellite
            // and per-cell array below.
            for (int i = 0; i < 64; i++)
            {
                prn = i + 1;
                flagFSN = (uint)((bSatellitesbitmask << i) >> 63) & 0x01;//核实
                if (1 == flagFSN)
                {
                    listprn.Add(prn);//获取FSN     
                }
            }

            List<int> lists = new List<int>();
            int s;
            // The 32-bit signal mask is scanned the same way: a set bit i from the top adds signal
            // ID i + 1, and the order of lists gives the column order of the cell grid.
            for (int i = 0; i < 32; i++)
            {
                s = (i + 1);
                flagFSN = ((bSignalsbitmask << i) >> 31) & 0x01;//核实
                if (1 == flagFSN)
                {
                    lists.Add(s);
                }
            }
            // The cell mask has one bit per satellite-signal pair. More than 64 cannot fit in the
            // ulong it is parsed into, and zero leaves nothing to decode, so both cases return -1
            // before any observation list is touched. For example, 8 satellites with 8 signals
            // give 64 and pass, while 9 with 8 give 72 and fail.
            int Ncsn = lists.Count * listprn.Count;
            if (Ncsn <= 0 || Ncsn > 64)
                return -1;

            // The Ncsn cell bits land right-aligned in csnmask in satellite-major order: the first
            // lists.Count bits belong to the first satellite, the next lists.Count to the second,
            // and so on.
            ulong csnmask = Convert.ToUInt64(strBinaryStream.Substring(location, Ncsn).PadLeft(64, '0'), 2);
            location += Ncsn;//M*N个bit位 每一个字节为1- 64

            // Per-satellite arrays are indexed like listprn. Per-cell arrays are indexed
            // [satellite row, signal column], and cells whose mask bit is 0 keep 0.
            ushort[] nRough_3ms = new ushort[listprn.Count];
            ushort[] nRough_modulo_1ms = new ushort[listprn.Count];
            short[] nRough_phaserangerate = new short[listprn.Count];
            ushort[] nExtendedsatelliteinfo = new ushort[listprn.Count];

            int[,] nFinePsuedorange = new int[listprn.Count, lists.Count];
            int[,] nFinephaserange = new int[listprn.Count, lists.Count];
            ushort[,] nLockTimeIndicator = new ushort[listprn.Count, lists.Count];
            ushort[,] nHalfCycleAmbiguityIndicator = new ushort[listprn.Count, lists.Count];
            ushort[,] nCNR1ms = new ushort[listprn.Count, lists.Count];
            short[,] nFinePhaseRate = new short[listprn.Count, lists.Count];

            // Per-satellite fields arrive as four consecutive blocks, each holding one value per
            // satellite: 8 bits, 4 bits, 10 bits, then a 14-bit signed rate. Reading them
            // satellite by satellite instead of block by block would misalign everything after.
            for (int i = 0; i < listprn.Count; i++)
            {
                nRough_3ms[i] = Convert.ToUInt16(strBinaryStream.Substring(location, 8).PadLeft(16, '0'), 2);
                location += 8;//8 | MSB | DF398 | Integer Number of 3 ms
            }
            for (int i = 0; i < listprn.Count; i++)
            {//在这里可能出现一个问题，如果不可用的话
                nRough_modulo_1ms[i] = Convert.ToUInt16(strBinaryStream.Substring(location, 4).PadLeft(16, '0'), 2);
                location += 4;//4 | MSB | DF398 | Integer Number of modulo  1 ms
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                nExtendedsatelliteinfo[i] = Convert.ToUInt16(strBinaryStream.Substring(location, 10).PadLeft(16, '0'), 2);
                location += 10;//10 | MSB | DF419 | Extended Satellite Info ubiquitous for all GNSS
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                // Signed fields are padded with their own first bit rather than '0', which
                // sign-extends the two's-complement value. For example, fourteen 1 bits become
                // sixteen 1 bits and parse as -1.
                nRough_phaserangerate[i] = Convert.ToInt16(strBinaryStream.Substring(location, 14).PadLeft(16, strBinaryStream[location]), 2);
                location += 14;//14 LSB | DF399 | ms/s unique to GLONASS
            }
            ulong fl;
            ulong fb;
            // Cell fields arrive as six blocks, each in satellite-major order: fine pseudorange,
            // fine phase range, lock time, half-cycle flag, CNR and fine phase-range rate. Each
            // block repeats the same walk over the cell mask and consumes bits only for cells
            // whose mask bit is set.
            for (int i = 0; i < listprn.Count; i++)
            {
                // Shifting left by i * lists.Count and then right by Ncsn - lists.Count leaves row
                // i in the low lists.Count bits of fl. The later left shift by 64 - lists.Count +
                // j drops the earlier rows above those bits and isolates column j. Example with 2
                // satellites, 2 signals and cell mask 1011: row 0 gives bits 10 and row 1 gives
                // 11, so cell [0,1] is empty and the other three cells are present.
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        // This is the 20-bit signed fine pseudorange. Its most negative value,
                        // -524288 (-2^19), is tested further down and makes the pseudorange 0.
                        nFinePsuedorange[i, j] = Convert.ToInt32(strBinaryStream.Substring(location, 20).PadLeft(32, strBinaryStream[location]), 2);
                        location += 20; //20| MSB | DF405 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nFinePsuedorange[i, j] = 0;
                }
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        // This is the 24-bit signed fine phase range; -8388608 (-2^23) is handled
                        // the same way below.
                        nFinephaserange[i, j] = Convert.ToInt32(strBinaryStream.Substring(location, 24).PadLeft(32, strBinaryStream[location]), 2);
                        location += 24;//24 | LSB | DF406 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nFinephaserange[i, j] = 0;

                }
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        // The 10-bit lock time is read for each present cell, which keeps location
                        // in step with the stream.
                        nLockTimeIndicator[i, j] = Convert.ToUInt16(strBinaryStream.Substring(location, 10).PadLeft(16, '0'), 2);
                        location += 10;//10 | MSB | DF407 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nLockTimeIndicator[i, j] = 0;
                }
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        nHalfCycleAmbiguityIndicator[i, j] = Convert.ToUInt16(strBinaryStream.Substring(location, 1).PadLeft(16, '0'), 2);
                        location += 1;//1 | DF420 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nHalfCycleAmbiguityIndicator[i, j] = 0;
                }
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        // The 10-bit CNR is read for each present cell. It is scaled by 0.0625
                        // later and stored in the S fields.
                        nCNR1ms[i, j] = Convert.ToUInt16(strBinaryStream.Substring(location, 10).PadLeft(16, '0'), 2);
                        location += 10;//10 | MSB | DF408 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nCNR1ms[i, j] = 0;
                }
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        // The 15-bit signed fine phase-range rate is sign-extended like the other
                        // signed fields and combined below with the 14-bit per-satellite rate.
                        nFinePhaseRate[i, j] = Convert.ToInt16(strBinaryStream.Substring(location, 15).PadLeft(16, strBinaryStream[location]), 2);
                        location += 15;//15 LSB | DF404 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nFinePhaseRate[i, j] = 0;
                }
            }

            GPSData.GPStime timeTrans_Utc = new GPSData.GPStime();
            GPSData.GPStime timeTrans_Utc_Rx = new GPSData.GPStime();

            // The reference clock used to choose the week is the current system time in real-time
            // mode, and utcDataTime otherwise. It is moved 3 hours forward so that it runs on the
            // same 3-hour-ahead scale as the decoded time.
            if (isReal)//实时模式需要比较时间
                timeTrans_Utc_Rx = new GPSData.GPStime(DateTime.UtcNow.AddHours(3.0));
            else
                timeTrans_Utc_Rx = new GPSData.GPStime(utcDataTime.AddHours(3.0));//实时模式则取当前时间
            timeTrans_Utc.Week = timeTrans_Utc_Rx.Week;
            // Day and millisecond combine into seconds within the week taken from the reference
            // clock, so day 2 with 3600000 ms gives 2*86400 + 3600 = 176400 s. Both times are then
            // moved back 10800 s and forward by leapSeconds, so 176400 becomes 165600 +
            // leapSeconds.
            timeTrans_Utc.Second = nGLONASSDay * 86400 + nGLONASSMillisecond / 1000.0;
            timeTrans_Utc -= 10800;//转换成UTC时间
            timeTrans_Utc_Rx -= 10800;
            timeTrans_Utc += leapSeconds;
            timeTrans_Utc_Rx += leapSeconds;

            // The week is taken from the reference clock. If the decoded time differs from it by
            // more than half a week (302400 s), the epoch is taken to belong to the neighbouring
            // week on that side. This check runs only in real-time mode.
            if (isReal &&timeTrans_Utc - timeTrans_Utc_Rx > 302400)
                timeTrans_Utc.Week -= 1;
            else if (isReal &&timeTrans_Utc_Rx - timeTrans_Utc > 302400)
                timeTrans_Utc.Week += 1;

            // If the epoch time changes by 1 microsecond or more, the GLONASS observations
            // collected for the previous, unflushed epoch are discarded and the new time is
            // remembered. Messages that share the same time add to the same list. Only Second is
            // compared, not Week.
            if (Math.Abs(lastMsgTime_MSM7.Second - timeTrans_Utc.Second) >= 1e-6)
            {
                listobs_MSM7_GLO.Clear();
                lastMsgTime_MSM7 = timeTrans_Utc.Clone();
            }

            // One GlonassObsev is built for each satellite in the mask and is added even if none
            // of its cells produced a value.
            for (int i = 0; i < listprn.Count; i++)
            {
                GPSData.GlonassObsev glo = new GPSData.GlonassObsev();
                glo.Prn = (short)listprn[i];
                for (int j = 0; j < lists.Count; j++)
                {
                    // The pseudorange in metres is built from the 8-bit value in whole
                    // milliseconds, plus the 10-bit value divided by 2^10, plus the fine value
                    // divided by 2^29, times c / 1000. Example: 70 and 512 with fine 0 give 70.5
                    // ms, and 70.5 * 299792.458 = 21135368.289 m.
                    double nGloTime = (nRough_3ms[i] + nExtendedsatelliteinfo[i] / Math.Pow(2, 10) + nFinePsuedorange[i, j] / Math.Pow(2, 29)) * 299792458.0 / 1000;
                    // The phase range uses the same whole and 2^-10 parts, with the finer 2^-31
                    // scale for its 24-bit fine value. It is divided below by the
                    // GLO_WAVELENGTH_L1 or GLO_WAVELENGTH_L2 result.
                    double nGloPhase = (nRough_3ms[i] + nExtendedsatelliteinfo[i] / Math.Pow(2, 10) + nFinephaserange[i, j] / Math.Pow(2, 31)) * 299792458.0 / 1000;
                    // This value comes from the CNR array, not the lock-time array, scaled by
                    // 0.0625 per unit, so 720 gives 45.0; it goes to the S fields.
                    double nGLOLockTimeIndicator = nCNR1ms[i, j] * 0.0625;
                    // The rate is the 14-bit whole part plus the 15-bit fine part at 0.0001 each,
                    // so 120 and -2500 give 119.75. The D fields store its negation divided by the
                    // wavelength value.
                    double L = (double)nRough_phaserangerate[i] + (double)nFinePhaseRate[i, j] * 0.0001;
                    // Cells absent from the cell mask hold 0 in both fine arrays and are skipped
                    // here, as are present cells whose two fine values are both exactly 0.
                    if (0 != nFinePsuedorange[i, j] || 0 != nFinephaserange[i, j])
                    {

                        // Signal IDs equal to gloSigMask[0] or [1] go to the band-1 fields, and
                        // IDs equal to [2] or [3] go to the band-2 fields; any other signal is
                        // dropped.
                        if (gloSigMask[0] == lists[j] || gloSigMask[1] == lists[j])
                        {
                            // Among 20-bit values only -524288 has an absolute value of 524288, so
                            // only that value zeroes the pseudorange. The phase test below works
                            // the same way with 24 bits.
                            if (Math.Abs(nFinePsuedorange[i, j]) == 524288)
                            {
                                nGloTime = 0;
                            }
                            if (Math.Abs(nFinephaserange[i, j]) == 8388608)
                            {
                                nGloPhase = 0;
                            }
                            GPSData.Channel chTTT = GetGLOCode(lists[j]);
                            // The wavelength value depends on the satellite's entry in
                            // GloFreqChannelMap, looked up directly by PRN, so the map needs an
                            // entry for every PRN the satellite mask can yield.
                            double WAVEGLO1 = GLO_WAVELENGTH_L1(GloFreqChannelMap[(int)glo.Prn]);
                            // The first band-1 signal of a satellite fills C1, L1, S1 and Ch1. A
                            // second one, detected because C1 is already nonzero, fills P1, L1A,
                            // S1A and Ch1A instead. D1 is written in both branches, so the later
                            // signal's value remains.
                            if (0 != glo.C1)
                            {
                                glo.P1 = nGloTime;
                                glo.L1A = nGloPhase / WAVEGLO1;
                                glo.S1A = nGLOLockTimeIndicator;
                                glo.Ch1A = chTTT;
                                glo.D1 = -L / WAVEGLO1;
                            }
                            else
                            {
                                glo.C1 = nGloTime;
                                glo.L1 = nGloPhase / WAVEGLO1;
                                glo.S1 = nGLOLockTimeIndicator;
                                glo.Ch1 = chTTT;
                                glo.D1 = -L / WAVEGLO1;
                            }
                        }
                        else if (gloSigMask[2] == lists[j] || gloSigMask[3] == lists[j])
                        {
                            if (Math.Abs(nFinePsuedorange[i, j]) == 524288)
                            {
                                nGloTime = 0;
                            }
                            if (Math.Abs(nFinephaserange[i, j]) == 8388608)
                            {
                                nGloPhase = 0;
                            }
                            GPSData.Channel chTTT = GetGLOCode(lists[j]);
                            double WAVEGLO2 = GLO_WAVELENGTH_L2(GloFreqChannelMap[(int)glo.Prn]);
                            // Band 2 fills in the opposite order: the first signal fills P2, L2,
                            // S2 and Ch2, and a second one, detected because P2 is nonzero, fills
                            // C2A, L2A, S2A and Ch2A.
                            if (0 != glo.P2)
                            {
                                glo.C2A = nGloTime;
                                glo.L2A = nGloPhase / WAVEGLO2;
                                glo.S2A = nGLOLockTimeIndicator;
                                glo.Ch2A = chTTT;
                                glo.D2 = -L / WAVEGLO2;
                            }
                            else
                            {
                                glo.P2 = nGloTime;
                                glo.L2 = nGloPhase / WAVEGLO2;
                                glo.S2 = nGLOLockTimeIndicator;
                                glo.Ch2 = chTTT;
                                glo.D2 = -L / WAVEGLO2;
                            }
                        }
                    }
                }
                listobs_MSM7_GLO.Add(glo);
            }
                                   
            // With the multiple-message flag clear, the epoch is complete. The GPS, BeiDou,
            // GLONASS and Galileo MSM7 lists are copied into a new EpochObserv stamped with the
            // decoded time, and the object is appended to GNSSObservs. All four lists are then
            // emptied; this method fills only the GLONASS list.
            if (isEndEpoch_MSM7)
            {     //如果这个历元的讯息已经完成
                GnssEpoch_MSM7 = null;
                GnssEpoch_MSM7 = new GPSData.EpochObserv();
                GnssEpoch_MSM7.EpochTime = timeTrans_Utc.Clone();
                GnssEpoch_MSM7.Cmp.CmpObsevN = listobs_MSM7_CMP.ToArray();
                GnssEpoch_MSM7.Cmp.obsnum = listobs_MSM7_CMP.Count;
                GnssEpoch_MSM7.Cmp.Gpstime = timeTrans_Utc.Clone();
                GnssEpoch_MSM7.Gps.GpsObsevN = listobs_MSM7_GPS.ToArray();
                GnssEpoch_MSM7.Gps.obsnum = listobs_MSM7_GPS.Count;
                GnssEpoch_MSM7.Gps.Gpstime = timeTrans_Utc.Clone();
                GnssEpoch_MSM7.Glo.GlonassObsevN = listobs_MSM7_GLO.ToArray();
                GnssEpoch_MSM7.Glo.obsnum = listobs_MSM7_GLO.Count;
                // The GLONASS part gets no Gpstime here. Instead, tk holds the decoded millisecond
                // field in seconds, taken before the 3-hour and leap-second shifts.
                GnssEpoch_MSM7.Glo.tk = nGLONASSMillisecond / 1000.0;
                GnssEpoch_MSM7.Gal.GALObsevN = listobs_MSM7_GAL.ToArray();
                GnssEpoch_MSM7.Gal.obsnum = listobs_MSM7_GAL.Count;
                GnssEpoch_MSM7.Gal.Gpstime = timeTrans_Utc.Clone();

                GNSSObservs.Add(GnssEpoch_MSM7);
                 
                listobs_MSM7_CMP.Clear();
                listobs_MSM7_GPS.Clear();
                listobs_MSM7_GLO.Clear();
                listobs_MSM7_GAL.Clear();

                // The flag is set to true when an epoch has been flushed; this method never sets
                // it back to false.
                _bIs_MSM7Finished = true;   //完成解码
            }            
            return 1;
        }
        /// <summary>
        /// GALILEO MSM1
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1091Msg()
        {
            // The bit string is set up and the header is walked as in the GLONASS method, except
            // that the header's time field is a single 30-bit count.
            string strBinaryStream = GetRawBitString(this._data, this.index + 3, _MsgLength);
            int location = 0;
            short nMsgIDOfMSM;
            short nReferenceStationID;
            nMsgIDOfMSM = Convert.ToInt16(strBinaryStream.Substring(location, 12).PadLeft(16, '0'), 2);
            location += 12;
            nReferenceStationID = Convert.ToInt16(strBinaryStream.Substring(location, 12).PadLeft(16, '0'), 2);
            location += 12;

            // The 30-bit value is treated as milliseconds into the week and divided by 1000 below,
            // so 345600000 gives 345600 s.
            var nGPSWeekNumber = Convert.ToInt32(strBinaryStream.Substring(location, 30).PadLeft(32, '0'), 2);
            location += 30;//30 GNSSEpoch DF248
            short nMultipleMessageFlag = Convert.ToInt16(strBinaryStream.Substring(location, 1).PadLeft(16, '0'), 2);
            location += 1;//1 DF393
            if (1 == nMultipleMessageFlag)//有后续消息
                isEndEpoch_MSM1 = false;
            else
                isEndEpoch_MSM1 = true;

            var nIssueOfDataStationCount = Convert.ToInt16(strBinaryStream.Substring(location, 3).PadLeft(16, '0'), 2);
            location += 3;//3 DF409
            var nClockSteeringIndicator = Convert.ToInt16(strBinaryStream.Substring(location, 7).PadLeft(16, '0'), 2);
            location += 7;//2 DF411
            var nExternalClockIndicator = Convert.ToInt16(strBinaryStream.Substring(location, 2).PadLeft(16, '0'), 2);
            location += 2;//2 DF412
            var nSmoothingType = Convert.ToInt16(strBinaryStream.Substring(location, 2).PadLeft(16, '0'), 2);
            location += 2;//2 DF417
            short nSmoothingInterval = Convert.ToInt16(strBinaryStream.Substring(location, 1).PadLeft(16, '0'), 2);
            location += 1;//1 DF418
            var nGNSSSatelliteMask = Convert.ToInt16(strBinaryStream.Substring(location, 3).PadLeft(16, '0'), 2);
            location += 3;//3 DF394
            var bSatellitesbitmask = Convert.ToUInt64(strBinaryStream.Substring(location, 64).PadLeft(64, '0'), 2);
            location += 64;//N | 64 | 39 | Bit(64) | Mask
            var bSignalsbitmask = Convert.ToUInt32(strBinaryStream.Substring(location, 32).PadLeft(32, '0'), 2);
            location += 32;//X | 32 | 139 | Bit(32) | Signal Mask
            //对于信号列和信号列的掩码
            List<int> listprn = new List<int>();
            int prn = 0;
            uint flag;
            // Satellite and signal lists are built exactly as in the GLONASS method: top bit
            // first, with numbers starting at 1.
            for (int i = 0; i < 64; i++)
            {
                prn = i + 1;
                flag = (uint)(((UInt64)bSatellitesbitmask << i) >> 63) & 0x01;//核实
                if (1 == flag)
                {
                    listprn.Add(prn);//获取FSN   
                }
            }

            List<int> lists = new List<int>();
            int s = 0;

            for (int i = 0; i < 32; i++)
            {
                s = (i + 1);
                flag = (bSignalsbitmask << i) >> 31 & 0x01;//核实
                if (1 == flag)
                {
                    lists.Add(s);
                }
            }
            // The same limit of 1 to 64 cells applies, and returning -1 leaves the observation
            // lists unchanged.
            int Ncsn = lists.Count * listprn.Count;
            if (Ncsn <= 0 || Ncsn > 64)
                return -1;
            ulong csnmask = Convert.ToUInt64(strBinaryStream.Substring(location, Ncsn).PadLeft(64, '0'), 2);
            location += Ncsn;//M*N个bit位 每一个字节为1- 64

            // Only two data blocks follow the cell mask here: a 10-bit value for each satellite,
            // then a 15-bit signed value for each present cell.
            ushort[] nRough_modulo_1ms = new ushort[listprn.Count];
            short[,] nFinePhaseRate = new short[listprn.Count, lists.Count];
            for (int i = 0; i < listprn.Count; i++)
            {//在这里可能出现一个问题，如果不可用的话
                nRough_modulo_1ms[i] = Convert.ToUInt16(strBinaryStream.Substring(location, 10).PadLeft(16, '0'), 2);
                location += 10;//4 | MSB | DF398 | Integer Number of modulo  1 ms
            }
            ulong fl;
            ulong fb;
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        // The 15-bit signed value is sign-extended by padding with its first bit.
                        // -16384 (-2^14) is the value tested below that zeroes the range.
                        nFinePhaseRate[i, j] = Convert.ToInt16(strBinaryStream.Substring(location, 15).PadLeft(16, strBinaryStream[location]), 2);
                        location += 15;//15 LSB | DF404 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nFinePhaseRate[i, j] = 0;
                }
            }

            GPSData.GPStime timeTrans_Utc = new GPSData.GPStime();
            GPSData.GPStime timeTrans_Utc_Rx = new GPSData.GPStime();

            // The reference clock here is UTC plus leapSeconds with no 3-hour shift, and the
            // decoded time is used as it is, without adding leap seconds.
            if (isReal)//实时模式需要比较时间
                timeTrans_Utc_Rx = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            else
                timeTrans_Utc_Rx = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));//GalileoSystemTime与GPS
            timeTrans_Utc.Week = timeTrans_Utc_Rx.Week;
            timeTrans_Utc.Second = nGPSWeekNumber / 1000.0;
            // Unlike the GLONASS method, the half-week test compares only the Second fields of the
            // two times. A decoded 600000 s against a reference 100 s differs by 599900 s and
            // moves the epoch to the previous week.
            if (isReal && timeTrans_Utc.Second - timeTrans_Utc_Rx.Second > 302400)
                timeTrans_Utc.Week -= 1;
            else if (isReal && timeTrans_Utc_Rx.Second - timeTrans_Utc.Second > 302400)
                timeTrans_Utc.Week += 1;

            // The Galileo MSM1 list is emptied when the epoch time changes, as in the GLONASS
            // method.
            if (Math.Abs(lastMsgTime_MSM1.Second - timeTrans_Utc.Second) >= 1e-6)
            {
                listobs_MSM1_GAL.Clear();
                lastMsgTime_MSM1 = timeTrans_Utc.Clone();
            }

            for (int i = 0; i < listprn.Count; i++)
            {
                GPSData.GALObsev gal = new GPSData.GALObsev();
                gal.Prn = (short)listprn[i];
                for (int j = 0; j < lists.Count; j++)
                {
                    // The message carries no whole milliseconds, so they come from Nms_GPS indexed
                    // by this satellite's PRN. The 10-bit part is added at 2^-10 and the fine part
                    // at 2^-24, and the sum is converted to metres. Example: 80 and 256 with fine
                    // 0 give 80.25 ms, which is 24058344.7545 m.
                    double GALTime9 = (Nms_GPS[(int)gal.Prn] + nRough_modulo_1ms[i] / Math.Pow(2, 10) + nFinePhaseRate[i, j] / Math.Pow(2, 24)) * 299792458.0 / 1000;
                    // Cells that are absent or hold exactly 0 are skipped.
                    if (0 != nFinePhaseRate[i, j])
                    {
                        // Signals matching galSigMask[0] to [4] set C1, [16] to [18] set C5, [10]
                        // to [12] set C7, and [13] to [15] set C8. A later signal in the same
                        // group overwrites an earlier one, and any other signal is dropped.
                        if (galSigMask[0] == lists[j] || galSigMask[1] == lists[j]
                            || galSigMask[2] == lists[j] || galSigMask[3] == lists[j]
                            || galSigMask[4] == lists[j])
                        {
                            // Among 15-bit values only -16384 has an absolute value of 16384, so
                            // that value alone zeroes the range; the channel is still recorded.
                            if (Math.Abs((int)nFinePhaseRate[i, j]) == 16384)
                                GALTime9 = 0;//时间转换

                            GPSData.Channel chTTT = GetGALCode(lists[j]);
                            gal.C1 = GALTime9;
                            gal.Ch1 = chTTT;
                        }
                        else if (galSigMask[16] == lists[j] || galSigMask[17] == lists[j]
                            || galSigMask[18] == lists[j])
                        {
                            if (Math.Abs((int)nFinePhaseRate[i, j]) == 16384)
                                GALTime9 = 0;//时间转换

                            GPSData.Channel chTTT = GetGALCode(lists[j]);
                            gal.C5 = GALTime9;
                            gal.Ch5 = chTTT;
                        }
                        else if (galSigMask[10] == lists[j] || galSigMask[11] == lists[j]
                            || galSigMask[12] == lists[j])
                        {
                            if (Math.Abs((int)nFinePhaseRate[i, j]) == 16384)
                                GALTime9 = 0;//时间转换                             
                            GPSData.Channel chTTT = GetGALCode(lists[j]);
                            gal.C7 = GALTime9;
                            gal.Ch7 = chTTT;
                        }
                        else if (galSigMask[13] == lists[j] || galSigMask[14] == lists[j]
                            || galSigMask[15] == lists[j])
                        {
                            if (Math.Abs((int)nFinePhaseRate[i, j]) == 16384)
                                GALTime9 = 0;//时间转换                   
                            GPSData.Channel chTTT = GetGALCode(lists[j]);
                            gal.C8 = GALTime9;
                            gal.Ch8 = chTTT;
                        }
                    }
                }
                listobs_MSM1_GAL.Add(gal);
            }
            // The flush works as in the GLONASS method but uses the MSM1 lists, and it sets
            // neither tk nor Gpstime for GLONASS.
            if (isEndEpoch_MSM1)
            {    //如果这个历元的讯息已经完成
                GnssEpoch_MSM1 = null;
                GnssEpoch_MSM1 = new GPSData.EpochObserv();
                GnssEpoch_MSM1.EpochTime = timeTrans_Utc.Clone();
                GnssEpoch_MSM1.Cmp.CmpObsevN = listobs_MSM1_CMP.ToArray();
                GnssEpoch_MSM1.Cmp.obsnum = listobs_MSM1_CMP.Count;
                GnssEpoch_MSM1.Cmp.Gpstime = timeTrans_Utc.Clone();

                GnssEpoch_MSM1.Gps.GpsObsevN = listobs_MSM1_GPS.ToArray();
                GnssEpoch_MSM1.Gps.obsnum = listobs_MSM1_GPS.Count;
                GnssEpoch_MSM1.Gps.Gpstime = timeTrans_Utc.Clone();
                GnssEpoch_MSM1.Glo.GlonassObsevN = listobs_MSM1_GLO.ToArray();
                GnssEpoch_MSM1.Glo.obsnum = listobs_MSM1_GLO.Count;
                GnssEpoch_MSM1.Gal.GALObsevN = listobs_MSM1_GAL.ToArray();
                GnssEpoch_MSM1.Gal.obsnum = listobs_MSM1_GAL.Count;
                GnssEpoch_MSM1.Gal.Gpstime = timeTrans_Utc.Clone();

                GNSSObservs.Add(GnssEpoch_MSM1);              

                listobs_MSM1_CMP.Clear();
                listobs_MSM1_GPS.Clear();
                listobs_MSM1_GLO.Clear();
                listobs_MSM1_GAL.Clear();

                _bIs_MSM1Finished = true;   //完成解码
            }

            return 1;
        }
        /// <summary>
        /// GALILEO MSM2
        /// </summary>
        /// <returns></returns>
        public int DecodeRTCM32_1092Msg()
        {
            // The header, the masks and the 1-to-64 cell limit are handled exactly as in the
            // Galileo MSM1 method; only the cell data and the output fields differ.
            string strBinaryStream = GetRawBitString(this._data, this.index + 3, _MsgLength);
            int location = 0;
            short nMsgIDOfMSM;
            short nReferenceStationID;
            nMsgIDOfMSM = Convert.ToInt16(strBinaryStream.Substring(location, 12).PadLeft(16, '0'), 2);
            location += 12;
            nReferenceStationID = Convert.ToInt16(strBinaryStream.Substring(location, 12).PadLeft(16, '0'), 2);
            location += 12;

            var nGPSWeekNumber = Convert.ToInt32(strBinaryStream.Substring(location, 30).PadLeft(32, '0'), 2);
            location += 30;//30 GNSSEpoch DF248
            short nMultipleMessageFlag = Convert.ToInt16(strBinaryStream.Substring(location, 1).PadLeft(16, '0'), 2);
            location += 1;//1 DF393
            if (1 == nMultipleMessageFlag)//有后续消息
                isEndEpoch_MSM2 = false;
            else
                isEndEpoch_MSM2 = true;

            var nIssueOfDataStationCount = Convert.ToInt16(strBinaryStream.Substring(location, 3).PadLeft(16, '0'), 2);
            location += 3;//3 DF409
            var nClockSteeringIndicator = Convert.ToInt16(strBinaryStream.Substring(location, 7).PadLeft(16, '0'), 2);
            location += 7;//2 DF411
            var nExternalClockIndicator = Convert.ToInt16(strBinaryStream.Substring(location, 2).PadLeft(16, '0'), 2);
            location += 2;//2 DF412
            var nSmoothingType = Convert.ToInt16(strBinaryStream.Substring(location, 2).PadLeft(16, '0'), 2);
            location += 2;//2 DF417
            short nSmoothingInterval = Convert.ToInt16(strBinaryStream.Substring(location, 1).PadLeft(16, '0'), 2);
            location += 1;//1 DF418
            var nGNSSSatelliteMask = Convert.ToInt16(strBinaryStream.Substring(location, 3).PadLeft(16, '0'), 2);
            location += 3;//3 DF394
            var bSatellitesbitmask = Convert.ToUInt64(strBinaryStream.Substring(location, 64).PadLeft(64, '0'), 2);
            location += 64;//N | 64 | 39 | Bit(64) | Mask
            var bSignalsbitmask = Convert.ToUInt32(strBinaryStream.Substring(location, 32).PadLeft(32, '0'), 2);
            location += 32;//X | 32 | 139 | Bit(32) | Signal Mask
            //对于信号列和信号列的掩码
            List<int> listprn = new List<int>();
            int prn = 0;
            uint flag;
            for (int i = 0; i < 64; i++)
            {
                prn = i + 1;
                flag = (uint)(((UInt64)bSatellitesbitmask << i) >> 63) & 0x01;//核实
                if (1 == flag)
                {
                    listprn.Add(prn);//获取FSN   
                }
            }

            List<int> lists = new List<int>();
            int s = 0;
            for (int i = 0; i < 32; i++)
            {
                s = (i + 1);
                flag = (bSignalsbitmask << i) >> 31 & 0x01;//核实
                if (1 == flag)
                {
                    lists.Add(s);
                }
            }
            int Ncsn = lists.Count * listprn.Count;
            if (Ncsn <= 0 || Ncsn > 64)
                return -1;

            ulong csnmask = Convert.ToUInt64(strBinaryStream.Substring(location, Ncsn).PadLeft(64, '0'), 2);
            location += Ncsn;//M*N个bit位 每一个字节为1- 64

            // After the cell mask come a 10-bit value for each satellite, then three per-cell
            // blocks in this order: 22-bit signed phase, 4-bit lock time and a 1-bit half-cycle
            // flag.
            ushort[] nRough_modulo_1ms = new ushort[listprn.Count];
            int[,] nFinephaserange = new int[listprn.Count, lists.Count];
            ushort[,] nLockTimeIndicator = new ushort[listprn.Count, lists.Count];
            ushort[,] nHalfCycleAmbiguityIndicator = new ushort[listprn.Count, lists.Count];
            for (int i = 0; i < listprn.Count; i++)
            {//在这里可能出现一个问题，如果不可用的话
                nRough_modulo_1ms[i] = Convert.ToUInt16(strBinaryStream.Substring(location, 10).PadLeft(16, '0'), 2);
                location += 10;//4 | MSB | DF398 | Integer Number of modulo  1 ms
            }
            ulong fl;
            ulong fb;
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        // The 22-bit signed value is sign-extended by padding with its first bit.
                        // -2097152 (-2^21) is tested below and zeroes the phase.
                        nFinephaserange[i, j] = Convert.ToInt32(strBinaryStream.Substring(location, 22).PadLeft(32, strBinaryStream[location]), 2);
                        location += 22;//24 | LSB | DF406 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nFinephaserange[i, j] = 0;
                }
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        // The 4-bit and 1-bit fields are parsed without widening, which works
                        // because they are unsigned. Reading them keeps location in step with the
                        // stream.
                        nLockTimeIndicator[i, j] = Convert.ToUInt16(strBinaryStream.Substring(location, 4).PadLeft(4, '0'), 2);
                        location += 4;//MSB | DF407 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nLockTimeIndicator[i, j] = 0;
                }
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                fl = csnmask << (i * lists.Count);
                fl >>= (Ncsn - lists.Count);
                for (int j = 0; j < lists.Count; j++)
                {
                    fb = 0;
                    fb = (fl << (64 - lists.Count + j)) >> 63;
                    if (1 == fb)
                    {
                        nHalfCycleAmbiguityIndicator[i, j] = Convert.ToUInt16(strBinaryStream.Substring(location, 1).PadLeft(1, '0'), 2);
                        location += 1;//DF420 | Extended Satellite info ubiquitous for all GNSS
                    }
                    else
                        nHalfCycleAmbiguityIndicator[i, j] = 0;
                }
            }
            GPSData.GPStime timeTrans_Utc = new GPSData.GPStime();
            GPSData.GPStime timeTrans_Utc_Rx = new GPSData.GPStime();
            // Time handling matches the MSM1 method: the reference clock is UTC plus leapSeconds,
            // and the decoded milliseconds of the week are divided by 1000.
            if (isReal)//实时模式需要比较时间
                timeTrans_Utc_Rx = new GPSData.GPStime(DateTime.UtcNow.AddSeconds(leapSeconds));
            else
                timeTrans_Utc_Rx = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));//GalileoSystemTime转换成为GPSUTC时间
            timeTrans_Utc.Week = timeTrans_Utc_Rx.Week;
            timeTrans_Utc.Second = nGPSWeekNumber / 1000.0;

            // In real-time mode only, a difference of more than half a week means the epoch
            // belongs to the neighbouring week on that side.
            if (isReal && timeTrans_Utc.Second - timeTrans_Utc_Rx.Second > 302400)//大于半周
                timeTrans_Utc.Week -= 1;
            else if (isReal && timeTrans_Utc_Rx.Second - timeTrans_Utc.Second > 302400)
                timeTrans_Utc.Week += 1;

            // The Galileo MSM2 list is emptied when the epoch time changes.
            if (Math.Abs(lastMsgTime_MSM2.Second - timeTrans_Utc.Second) >= 1e-6)
            {
                listobs_MSM2_GAL.Clear();
                lastMsgTime_MSM2 = timeTrans_Utc.Clone();
            }
            for (int i = 0; i < listprn.Count; i++)
            {
                GPSData.GALObsev gals = new GPSData.GALObsev();
                gals.Prn = (short)listprn[i];
                for (int j = 0; j < lists.Count; j++)
                {
                    // The phase range in metres is built from Nms_GPS by PRN, the 10-bit part at
                    // 2^-10 and the 22-bit fine part at 2^-29, times c / 1000.
                    double GALTimes = (Nms_GPS[(int)gals.Prn] + nRough_modulo_1ms[i] / Math.Pow(2, 10) + nFinephaserange[i, j] / Math.Pow(2, 29)) * 299792458.0 / 1000;
                    if (0 != nFinephaserange[i, j])
                    {
                        // Signals are grouped as in MSM1, but the result goes to L1, L5, L7 or L8
                        // after division by that group's constant. A later signal in a group
                        // overwrites an earlier one.
                        if (galSigMask[0] == lists[j] || galSigMask[1] == lists[j]
                            || galSigMask[2] == lists[j] || galSigMask[3] == lists[j]
                            || galSigMask[4] == lists[j])
                        {
                            if (Math.Abs(nFinephaserange[i, j]) == 2097152)
                                GALTimes = 0;//时间转换

                            GPSData.Channel chTTT = GetGALCode(lists[j]);
                            // The value in metres divided by this constant gives the stored L1
                            // value; each band group uses its own constant.
                            double GALTime12L = GALTimes / 0.19029367279836487;
                            gals.L1 = GALTime12L;
                            gals.Ch1 = chTTT;
                        }
                        else if (galSigMask[16] == lists[j] || galSigMask[17] == lists[j]
                            || galSigMask[18] == lists[j])
                        {
                            if (Math.Abs(nFinephaserange[i, j]) == 2097152)
                                GALTimes = 0;//时间转换
                            GPSData.Channel chTTT = GetGALCode(lists[j]);
                            double GALTime25L = GALTimes / 0.25482804879085386;
                            gals.L5 = GALTime25L;
                            gals.Ch5 = chTTT;
                        }
                        else if (galSigMask[10] == lists[j] || galSigMask[11] == lists[j]
                            || galSigMask[12] == lists[j])
                        {
                            if (Math.Abs(nFinephaserange[i, j]) == 2097152)
                                GALTimes = 0;//时间转换                             
                            GPSData.Channel chTTT = GetGALCode(lists[j]);
                            double GALTime27L = GALTimes / 0.2483493695843067;
                            gals.L7 = GALTime27L;
                            gals.Ch7 = chTTT;
                        }
                        else if (galSigMask[13] == lists[j] || galSigMask[14] == lists[j]
                            || galSigMask[15] == lists[j])
                        {
                            if (Math.Abs(nFinephaserange[i, j]) == 2097152)
                                GALTimes = 0;//时间转换                   
                            GPSData.Channel chTTT = GetGALCode(lists[j]);
                            double GALTime29L = GALTimes / 0.251547000952345;
                            gals.L8 = GALTime29L;
                            gals.Ch8 = chTTT;
                        }
                    }
                }
                listobs_MSM2_GAL.Add(gals);
            }
            // The MSM2 lists are flushed into a new epoch when the multiple-message flag is clear,
            // with the same layout as the MSM1 flush.
            if (isEndEpoch_MSM2)
            {      //如果这个历元的讯息已经完成
                GnssEpoch_MSM2 = null;
                GnssEpoch_MSM2 = new GPSData.EpochObserv();
                GnssEpoch_MSM2.EpochTime = timeTrans_Utc.Clone();
                GnssEpoch_MSM2.Cmp.CmpObsevN = listobs_MSM2_CMP.ToArray();
                GnssEpoch_MSM2.Cmp.obsnum = listobs_MSM2_CMP.Count;
                GnssEpoch_MSM2.Cmp.Gpstime = timeTrans_Utc.Clone();
                GnssEpoch_MSM2.Gps.GpsObsevN = listobs_MSM2_GPS.ToArray();
                GnssEpoch_MSM2.Gps.obsnum = listobs_MSM2_GPS.Count;
                GnssEpoch_MSM2.Gps.Gpstime = timeTrans_Utc.Clone();
                GnssEpoch_MSM2.Glo.GlonassObsevN = listobs_MSM2_GLO.ToArray();
                GnssEpoch_MSM2.Glo.obsnum = listobs_MSM2_GLO.Count;
                GnssEpoch_MSM2.Gal.GALObsevN = listobs_MSM2_GAL.ToArray();
                GnssEpoch_MSM2.Gal.obsnum = listobs_MSM2_GAL.Count;
                GnssEpoch_MSM2.Gal.Gpstime = timeTrans_Utc.Clone();
                GNSSObservs.Add(GnssEpoch_MSM2);

                listobs_MSM2_CMP.Clear();
                listobs_MSM2_GPS.Clear();
                listobs_MSM2_GLO.Clear();
                listobs_MSM2_GAL.Clear();
                // The flag is set only when an epoch is completed, as with the other two finished
                // flags.
                _bIs_MSM2Finished = true;   //完成解码
            }
            return 1;
        }
    }
}
