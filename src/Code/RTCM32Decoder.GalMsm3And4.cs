/*
 * Decodes RTCM 3.2 Galileo MSM3 (1093) and MSM4 (1094) messages into per-satellite Galileo
 * observations. Both methods pull a string of '0'/'1' characters from the receive buffer, walk it
 * with a running bit index, and parse each field by left-padding its bits to an integer width and
 * converting from base 2. They then turn the rough ranges, fine pseudoranges and phaseranges into
 * code ranges in metres and carrier phases in cycles. Results accumulate in the per-message-type
 * Galileo lists, which are emptied whenever the epoch time changes. When a message is the last of
 * its epoch, the four constellation lists are packed into an EpochObserv, appended to GNSSObservs,
 * and then cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;

namespace Code {
    //Defining RTCM32Decoder class 處理RTCM的類別
    public partial class RTCM32Decoder {
        /// <summary>
        /// Decodes one 1093 message from _data. It returns -1 if the bit string is too short, the
        /// cell count falls outside 1..64, or a satellite number is not a valid index into Nms_GPS.
        /// It returns 1 otherwise. It reads isReal, leapSeconds, utcDataTime, Nms_GPS and
        /// galSigMask. It updates isEndEpoch_MSM3, lastMsgTime_MSM3 and the MSM3 observation lists,
        /// and may append to GNSSObservs.
        /// </summary>
        public int DecodeRTCM32_1093Msg()
        {
            string str;
            str = GetRawBitString(_data, index + 3, _MsgLength);

            int bitindex = 0;

            // The fixed header read below takes 12+12+30+1+3+7+2+2+1+3+64+32 = 169 bits, so
            // anything shorter is rejected before any Substring call.
            if (str.Length < 169)
                return -1;

            // Unsigned fields are padded with '0' to the target width and parsed base 2. For
            // example, the 12 bits "010001000101" become 0x445 = 1093.
            Int16 messageNumber = Convert.ToInt16(str.Substring(bitindex, 12).PadLeft(16, '0'), 2);

            bitindex = bitindex + 12;

            Int16 referenceStationIdentificationNumber = Convert.ToInt16(str.Substring(bitindex, 12).PadLeft(16, '0'), 2);

            bitindex = bitindex + 12;

            Int32 gnssEpochTime = Convert.ToInt32(str.Substring(bitindex, 30).PadLeft(32, '0'), 2);

            bitindex = bitindex + 30;

            Int16 multipleMessageBit = Convert.ToInt16(str.Substring(bitindex, 1).PadLeft(16, '0'), 2);

            bitindex = bitindex + 1;
            // A set bit means more messages follow for the same epoch. Only a cleared bit lets the
            // end-of-epoch block below publish the collected observations.
            if (multipleMessageBit == 1)
                isEndEpoch_MSM3 = false;
            else
                isEndEpoch_MSM3 = true;

            Int16 issueOfDataStation = Convert.ToInt16(str.Substring(bitindex, 3).PadLeft(16, '0'), 2);

            bitindex = bitindex + 3;

            Int16 clockSteeringIndicator = Convert.ToInt16(str.Substring(bitindex, 7).PadLeft(16, '0'), 2);

            bitindex = bitindex + 7;

            Int16 externalClockIndicator = Convert.ToInt16(str.Substring(bitindex, 2).PadLeft(16, '0'), 2);

            bitindex = bitindex + 2;

            Int16 divisionFreeSmoothingIndicator = Convert.ToInt16(str.Substring(bitindex, 2).PadLeft(16, '0'), 2);

            bitindex = bitindex + 2;

            Int16 divisionFreeSmoothingInterval = Convert.ToInt16(str.Substring(bitindex, 1).PadLeft(16, '0'), 2);

            bitindex = bitindex + 1;

            Int16 gnssSatelliteMask = Convert.ToInt16(str.Substring(bitindex, 3).PadLeft(16, '0'), 2);

            bitindex = bitindex + 3;

            // This 64-bit field is scanned below as the satellite list, and the following 32-bit
            // field as the signal list.
            UInt64 gnssSignalMask = Convert.ToUInt64(str.Substring(bitindex, 64).PadLeft(64, '0'), 2);

            bitindex = bitindex + 64;

            UInt32 gnssCellMask = Convert.ToUInt32(str.Substring(bitindex, 32).PadLeft(32, '0'), 2);
            bitindex = bitindex + 32;
            //Computing number of satellites
            int tr = 0;
            List<int> gnssSatNumber = new List<int>();
            // The mask is walked from its most significant bit, and bit position i maps to number
            // i+1. For example, a field whose first two transmitted bits are set yields satellites
            // 1 and 2.
            for (int i = 0; i < 64; i++)
            {
                tr = i + 1;
                // Shifting left by i and then right by 63 isolates the i-th bit counted from the
                // top.
                uint Cell = (uint)(gnssSignalMask << i >> (64 - 1)) & 1;
                if (Cell == 1)
                {
                    gnssSatNumber.Add(tr);
                }
            }

            //Computing number of signals
            int ts = 0;
            List<int> gnssSignalNumber = new List<int>();
            // Same walk over the 32-bit field. The signal numbers stay in ascending order, and
            // that order is the column order j of every per-cell array below.
            for (int i = 0; i < 32; i++)
            {
                ts = i + 1;
                uint Cell = gnssCellMask << i >> (32 - 1) & 1;
                if (Cell == 1)
                {
                    gnssSignalNumber.Add(ts);
                }
            }

            //Computing number of Cells
            var numberOfCells = gnssSignalNumber.Count * gnssSatNumber.Count;
            // The cell mask is read into a UInt64, so the satellite-by-signal product must be
            // between 1 and 64. A zero count means there is nothing to decode.
            if ((numberOfCells <= 0) || (numberOfCells > 64))
                return -1;
            if (str.Length < bitindex + numberOfCells)
                return -1;
            // Left-padding to 64 places the cell mask in the low numberOfCells bits. The first
            // transmitted cell (satellite 0, signal 0) sits at bit numberOfCells-1.
            UInt64 gnssSignalCellMask = Convert.ToUInt64(str.Substring(bitindex, numberOfCells).PadLeft(64, '0'), 2);

            bitindex = bitindex + numberOfCells;

            // Counts the set cells, because only those cells carry data fields.
            int numberOfSignalCells = 0;
            for (UInt64 m = gnssSignalCellMask; m != 0; m >>= 1)
                numberOfSignalCells += (int)(m & 1);
            // Each satellite carries 10 bits. Each present cell carries 15+22+4+1 = 42 bits.
            // Checking the total up front keeps every later Substring call in range.
            if (str.Length < bitindex + gnssSatNumber.Count * 10 + numberOfSignalCells * 42)
                return -1;
            // The whole-millisecond part of the range is taken from Nms_GPS indexed by satellite
            // number, because this message carries only the sub-millisecond part. A number past
            // the table's end rejects the message.
            if (gnssSatNumber.Any(prn => prn >= Nms_GPS.Length))
                return -1;

            UInt16[] gnssSatelliteRoughRange_2 = new UInt16[gnssSatNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                // Each satellite's 10-bit value is read in satellite order and is in units of
                // 1/1024 ms.
                gnssSatelliteRoughRange_2[i] = Convert.ToUInt16(str.Substring(bitindex, 10).PadLeft(16, '0'), 2);

                bitindex = bitindex + 10;
            }

            Int16[,] gnssSignalFinePseudorangeData = new Int16[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                // Selects the bit for cell (i, j), which is bit numberOfCells-1-(i*nsig+j) of the
                // mask. For 2 satellites × 3 signals and i = 1: shifting left by 3 and back right
                // by 3 leaves satellite 1's bits in bits 2..0. The later left shift by 61+j then
                // pushes bit 2-j to the top and discards the higher bits.
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        // This is a signed 15-bit value, so the string is padded with its own
                        // first bit to sign-extend it to 16. "100000000000000" becomes 0xC000 =
                        // -16384. The bit index advances only for present cells, and absent cells
                        // stay 0.
                        gnssSignalFinePseudorangeData[i, j] = Convert.ToInt16(str.Substring(bitindex, 15).PadLeft(16, str[bitindex]), 2);
            bitindex = bitindex + 15;
                    }
                    else gnssSignalFinePseudorangeData[i, j] = 0;
           
                }
            }
            // All fine pseudoranges come first, then all phaseranges, then all lock times, then
            // all half-cycle flags. Each pass walks the cells in the same satellite-major order,
            // so the four passes must stay in this sequence.
            Int32[,] gnssSignalPhaserangeData = new Int32[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        // This is a signed 22-bit value, sign-extended to 32 bits the same way.
                        // The most negative value is -2097152.
                        gnssSignalPhaserangeData[i, j] = Convert.ToInt32(str.Substring(bitindex, 22).PadLeft(32, str[bitindex]), 2);
            bitindex = bitindex + 22;
                    }
                    else gnssSignalPhaserangeData[i, j] = 0;
        
                }
            }

            UInt16[,] gnssPhaserangeLockTimeIndicatorData = new UInt16[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        // This is a 4-bit unsigned lock-time value per present cell. It is only
                        // stored in the array and is not copied into the observation.
                        gnssPhaserangeLockTimeIndicatorData[i, j] = Convert.ToUInt16(str.Substring(bitindex, 4).PadLeft(4, '0'), 2);

           bitindex = bitindex + 4;
                    }
                    else gnssPhaserangeLockTimeIndicatorData[i, j] = 0;
                    
                }
            }

            UInt16[,] phaserangeHalfCycleAmbiguityIndicator = new UInt16[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        // This is a 1-bit flag per present cell. It is only stored in the array.
                        phaserangeHalfCycleAmbiguityIndicator[i, j] = Convert.ToUInt16(str.Substring(bitindex, 1).PadLeft(1, '0'), 2);

           bitindex = bitindex + 1;
                    }
                    else phaserangeHalfCycleAmbiguityIndicator[i, j] = 0;
                    
                }
            }


            GPStime gpsTime = new GPStime();
            GPStime gpsTime1 = new GPStime();

            // A reference time supplies the GPS week, because the message carries only time of
            // week. Live decoding uses the system clock, and replay uses utcDataTime; both add
            // leapSeconds before conversion.
            if (isReal)
            {
                gpsTime1 = new GPStime(System.DateTime.UtcNow.AddSeconds(this.leapSeconds));
            }
            else
            {
                gpsTime1 = new GPStime(utcDataTime.AddSeconds(this.leapSeconds));
            }

            gpsTime.Week = gpsTime1.Week;
            // The epoch field is in milliseconds of the week, so 345600000 becomes 345600.0 s.
            gpsTime.Second = (double)gnssEpochTime / 1000;

            // In live mode, a gap of more than half a week (302400 s) between the message time and
            // the clock is taken to mean the epoch belongs to the neighbouring week on that side.
            // Replayed data is never adjusted.
            if (isReal)
                if (gpsTime.Second - gpsTime1.Second > 3600 * 24 * 3.5)
                    gpsTime.Week--;
                else if (gpsTime1.Second - gpsTime.Second > 3600 * 24 * 3.5)
                    gpsTime.Week++;

            // A new epoch time discards any Galileo MSM3 observations left from an earlier epoch
            // that never received its final message. Only the Galileo list is cleared here.
            if (Math.Abs(lastMsgTime_MSM3.Second - gpsTime.Second) >= 1e-6)
            {
                listobs_MSM3_GAL.Clear();

                lastMsgTime_MSM3 = gpsTime.Clone();
            }

            //Compute GNSS signal observations from rough range, fine pseudorange and fine phaserange
            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                // One observation object is created per listed satellite. It is appended even if
                // none of its signals match a band group below.
                GALObsev GalGPS = new GALObsev();
                GalGPS.Prn = (short)gnssSatNumber[i];

                
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    // The code range is (whole ms + rough/1024 + fine/2^24) ms multiplied by
                    // c/1000, giving metres. For example, Nms 70, rough 512 and fine 0 give 70.5
                    // ms × 299792458 / 1000 ≈ 21,135,368 m.
                    double _gnssSatelliteRoughRange = ((Nms_GPS[GalGPS.Prn] + (double)gnssSatelliteRoughRange_2[i] / Math.Pow(2, 10) + (double)gnssSignalFinePseudorangeData[i, j] / Math.Pow(2, 24))) * 2.99792458e8 * 1.0 / 1000;
                    // The phase range uses the same integer and rough parts, but its fine part is
                    // scaled by 2^-29 ms.
                    double _phaseRangeData = ((Nms_GPS[GalGPS.Prn] + (double)gnssSatelliteRoughRange_2[i] / Math.Pow(2, 10) + (double)gnssSignalPhaserangeData[i, j] / Math.Pow(2, 29))) * 2.99792458e8 * 1.0 / 1000;
                    // Absent cells were filled with zeros, so a signal whose fine pseudorange and
                    // phaserange are both zero is skipped.
                    if (gnssSignalFinePseudorangeData[i, j] == 0 && gnssSignalPhaserangeData[i, j] == 0)
                        continue;
                    // The signal number is compared against galSigMask entries to choose which
                    // band's fields to fill: entries 0-4 fill the 1 fields, 16-18 the 5 fields,
                    // 10-12 the 7 fields, and 13-15 the 8 fields. Unmatched signals are dropped.
                    // If two of a satellite's signals fall in the same group, the later one in
                    // mask order overwrites the earlier.
                    if (gnssSignalNumber[j] == galSigMask[0] || gnssSignalNumber[j] == galSigMask[1] || gnssSignalNumber[j] == galSigMask[2] || gnssSignalNumber[j] == galSigMask[3] || gnssSignalNumber[j] == galSigMask[4])
                    {
                        // A fine pseudorange of -16384 or a phaserange of -2097152 zeroes that
                        // range and leaves the other value intact.
                        if (Math.Abs((int)gnssSignalFinePseudorangeData[i, j]) == 16384)
                            _gnssSatelliteRoughRange = 0;
                        if (Math.Abs(gnssSignalPhaserangeData[i, j]) == 2097152)
                            _phaseRangeData = 0;
                        Channel Ch = GetGALCode(gnssSignalNumber[j]);
                        GalGPS.C1 = _gnssSatelliteRoughRange;
                        // Dividing metres by the band's carrier wavelength in metres gives L in
                        // cycles. Each group below uses its own divisor.
                        GalGPS.L1 = _phaseRangeData / 0.19029367279836487;
                        GalGPS.Ch1 = Ch;
                    }
                    else if (gnssSignalNumber[j] == galSigMask[16] || gnssSignalNumber[j] == galSigMask[17] || gnssSignalNumber[j] == galSigMask[18])
                    {
                        if (Math.Abs((int)gnssSignalFinePseudorangeData[i, j]) == 16384)
                            _gnssSatelliteRoughRange = 0;
                        if (Math.Abs(gnssSignalPhaserangeData[i, j]) == 2097152)
                            _phaseRangeData = 0;
                        Channel Ch = GetGALCode(gnssSignalNumber[j]);
                        GalGPS.C5 = _gnssSatelliteRoughRange;
                        GalGPS.L5 = _phaseRangeData / 0.25482804879085386;
                        GalGPS.Ch5 = Ch;
                    }
                    else if (gnssSignalNumber[j] == galSigMask[10] || gnssSignalNumber[j] == galSigMask[11] || gnssSignalNumber[j] == galSigMask[12])
                    {
                        if (Math.Abs((int)gnssSignalFinePseudorangeData[i, j]) == 16384)
                            _gnssSatelliteRoughRange = 0;
                        if (Math.Abs(gnssSignalPhaserangeData[i, j]) == 2097152)
                            _phaseRangeData = 0;
                        Channel Ch = GetGALCode(gnssSignalNumber[j]);
                        GalGPS.C7 = _gnssSatelliteRoughRange;
                        GalGPS.L7 = _phaseRangeData / 0.2483493695843067;
                        GalGPS.Ch7 = Ch;
                    }
                    else if (gnssSignalNumber[j] == galSigMask[13] || gnssSignalNumber[j] == galSigMask[14] || gnssSignalNumber[j] == galSigMask[15])
                    {
                        if (Math.Abs((int)gnssSignalFinePseudorangeData[i, j]) == 16384)
                            _gnssSatelliteRoughRange = 0;
                        if (Math.Abs(gnssSignalPhaserangeData[i, j]) == 2097152)
                            _phaseRangeData = 0;
                        Channel Ch = GetGALCode(gnssSignalNumber[j]);
                        GalGPS.C8 = _gnssSatelliteRoughRange;
                        GalGPS.L8 = _phaseRangeData / 0.251547000952345;
                        GalGPS.Ch8 = Ch;
                    }
                }
                listobs_MSM3_GAL.Add(GalGPS);
            }
            // Publishes the epoch only on its last message. It combines the MSM3 lists of all four
            // constellations, stamped with this message's time, and then empties those lists for
            // the next epoch.
            if (isEndEpoch_MSM3)
            {
                GnssEpoch_MSM3 = null;
                GnssEpoch_MSM3 = new EpochObserv();
                GnssEpoch_MSM3.EpochTime = gpsTime.Clone();
                GnssEpoch_MSM3.Cmp.CmpObsevN = listobs_MSM3_CMP.ToArray();
                GnssEpoch_MSM3.Cmp.obsnum = listobs_MSM3_CMP.Count;
                GnssEpoch_MSM3.Cmp.Gpstime = gpsTime.Clone();

                GnssEpoch_MSM3.Gps.GpsObsevN = listobs_MSM3_GPS.ToArray();
                GnssEpoch_MSM3.Gps.obsnum = listobs_MSM3_GPS.Count;
                GnssEpoch_MSM3.Gps.Gpstime = gpsTime.Clone();

                GnssEpoch_MSM3.Glo.GlonassObsevN = listobs_MSM3_GLO.ToArray();
                GnssEpoch_MSM3.Glo.obsnum = listobs_MSM3_GLO.Count;

                GnssEpoch_MSM3.Gal.GALObsevN = listobs_MSM3_GAL.ToArray();
                GnssEpoch_MSM3.Gal.obsnum = listobs_MSM3_GAL.Count;
                GnssEpoch_MSM3.Gal.Gpstime = gpsTime.Clone();
                
                // GNSSObservs receives the new epoch, and _bIs_MSM3Finished tells the caller that
                // a complete MSM3 epoch is now available.
                GNSSObservs.Add(GnssEpoch_MSM3);

                listobs_MSM3_CMP.Clear(); listobs_MSM3_GPS.Clear(); listobs_MSM3_GLO.Clear(); listobs_MSM3_GAL.Clear();

                _bIs_MSM3Finished = true;
            }  
           
            // 1 means decoded, whether or not an epoch was completed.
            return 1;
        }
        /// <summary>
        /// Decodes one 1094 message with the same flow as the 1093 decoder. The differences: each
        /// satellite carries its own 8-bit whole-millisecond range, so Nms_GPS is not used, and
        /// each cell also carries a 6-bit carrier-to-noise value stored in the S fields. It uses
        /// the MSM4 lists, flags and time. It returns -1 on short or invalid input and 1 otherwise.
        /// </summary>
        public int DecodeRTCM32_1094Msg()
        {
            string str;
            str = GetRawBitString(_data, index + 3, _MsgLength);

            int bitindex = 0;

            // The header layout is identical to 1093, so the same 169-bit minimum applies.
            if (str.Length < 169)
                return -1;

            UInt16 messageNumber = Convert.ToUInt16(str.Substring(bitindex, 12).PadLeft(16, '0'), 2);

            bitindex = bitindex + 12;

            UInt16 referenceStationIdentificationNumber = Convert.ToUInt16(str.Substring(bitindex, 12).PadLeft(16, '0'), 2);

            bitindex = bitindex + 12;

            UInt32 gnssEpochTime = Convert.ToUInt32(str.Substring(bitindex, 30).PadLeft(32, '0'), 2);

            bitindex = bitindex + 30;

            UInt16 multipleMessageBit = Convert.ToUInt16(str.Substring(bitindex, 1).PadLeft(16, '0'), 2);

            bitindex = bitindex + 1;
            // A cleared multiple-message bit marks the last 1094 message of the epoch and enables
            // publishing below.
            if (multipleMessageBit == 1)
                isEndEpoch_MSM4 = false;
            else
                isEndEpoch_MSM4 = true;

            UInt16 issueOfDataStation = Convert.ToUInt16(str.Substring(bitindex, 3).PadLeft(16, '0'), 2);

            bitindex = bitindex + 3;

            UInt16 clockSteeringIndicator = Convert.ToUInt16(str.Substring(bitindex, 7).PadLeft(16, '0'), 2);

            bitindex = bitindex + 7;

            UInt16 externalClockIndicator = Convert.ToUInt16(str.Substring(bitindex, 2).PadLeft(16, '0'), 2);

            bitindex = bitindex + 2;

            UInt16 divisionFreeSmoothingIndicator = Convert.ToUInt16(str.Substring(bitindex, 2).PadLeft(16, '0'), 2);

            bitindex = bitindex + 2;

            UInt16 divisionFreeSmoothingInterval = Convert.ToUInt16(str.Substring(bitindex, 1).PadLeft(16, '0'), 2);

            bitindex = bitindex + 1;

            UInt16 gnssSatelliteMask = Convert.ToUInt16(str.Substring(bitindex, 3).PadLeft(16, '0'), 2);

            bitindex = bitindex + 3;

            UInt64 gnssSignalMask = Convert.ToUInt64(str.Substring(bitindex, 64).PadLeft(64, '0'), 2);

            bitindex = bitindex + 64;

            UInt32 gnssCellMask = Convert.ToUInt32(str.Substring(bitindex, 32).PadLeft(32, '0'), 2);
            bitindex = bitindex + 32;
            //Computing number of satellites
            int tr = 0;
            List<int> gnssSatNumber = new List<int>();
            // This is the same most-significant-bit-first walk as in 1093: bit position i maps to
            // satellite i+1.
            for (int i = 0; i < 64; i++)
            {
                tr = i + 1;
                uint Cell = (uint)(gnssSignalMask << i >> (64 - 1)) & 1;
                if (Cell == 1)
                {
                    gnssSatNumber.Add(tr);
                }
            }

            //Computing number of signals
            int ts = 0;
            List<int> gnssSignalNumber = new List<int>();
            for (int i = 0; i < 32; i++)
            {
                ts = i + 1;
                uint Cell = gnssCellMask << i >> (32 - 1) & 1;
                if (Cell == 1)
                {
                    gnssSignalNumber.Add(ts);
                }
            }

            //Computing number of Cells
            var numberOfCells = gnssSignalNumber.Count * gnssSatNumber.Count;
            // The same 1..64 bound applies, because the cell mask is read into a UInt64.
            if ((numberOfCells <= 0) || (numberOfCells > 64))
                return -1;
            if (str.Length < bitindex + numberOfCells)
                return -1;
            UInt64 gnssSignalCellMask = Convert.ToUInt64(str.Substring(bitindex, numberOfCells).PadLeft(64, '0'), 2);

            bitindex = bitindex + numberOfCells;

            int numberOfSignalCells = 0;
            for (UInt64 m = gnssSignalCellMask; m != 0; m >>= 1)
                numberOfSignalCells += (int)(m & 1);
            // Each satellite carries 8+10 = 18 bits. Each present cell carries 15+22+4+1+6 = 48
            // bits.
            if (str.Length < bitindex + gnssSatNumber.Count * 18 + numberOfSignalCells * 48)
                return -1;

            UInt16 [] gnssSatelliteRoughRange_1 = new UInt16[gnssSatNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                // The 8-bit integer-millisecond part of each satellite's range is read for all
                // satellites before any of the 10-bit fractions.
                gnssSatelliteRoughRange_1[i] = Convert.ToUInt16(str.Substring(bitindex, 8).PadLeft(16, '0'), 2);

                bitindex = bitindex + 8;
            }
            UInt16[] gnssSatelliteRoughRange_2 = new UInt16[gnssSatNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                gnssSatelliteRoughRange_2[i] = Convert.ToUInt16(str.Substring(bitindex, 10).PadLeft(16, '0'), 2);

                bitindex = bitindex + 10;
            }


            Int16[,] gnssSignalFinePseudorangeData = new Int16[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        // The fine pseudorange is a signed 15-bit value, sign-extended by padding
                        // with its first bit. The bit index advances only for cells whose mask bit
                        // is set.
                        gnssSignalFinePseudorangeData[i, j] = Convert.ToInt16(str.Substring(bitindex, 15).PadLeft(16, str[bitindex]), 2);
            bitindex = bitindex + 15;
                    }
                    else gnssSignalFinePseudorangeData[i, j] = 0;
          
                }
            }
            Int32[,] gnssSignalPhaserangeData = new Int32[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        // The phaserange is a signed 22-bit value, sign-extended to 32 bits.
                        // -2097152 is treated as invalid further down.
                        gnssSignalPhaserangeData[i, j] = Convert.ToInt32(str.Substring(bitindex, 22).PadLeft(32, str[bitindex]), 2);
            bitindex = bitindex + 22;
                    }
                    else gnssSignalPhaserangeData[i, j] = 0;
                 
                }
            }

            UInt16[,] gnssPhaserangeLockTimeIndicatorData = new UInt16[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        gnssPhaserangeLockTimeIndicatorData[i, j] = Convert.ToUInt16(str.Substring(bitindex, 10).PadLeft(16, '0'), 2);

           bitindex = bitindex + 4;
                    }
                    else gnssPhaserangeLockTimeIndicatorData[i, j] = 0;
                   
                }
            }

            UInt16[,] phaserangeHalfCycleAmbiguityIndicator = new UInt16[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        // This is a 1-bit half-cycle flag per present cell. It is stored but not
                        // copied into the observation.
                        phaserangeHalfCycleAmbiguityIndicator[i, j] = Convert.ToUInt16(str.Substring(bitindex, 1).PadLeft(16, '0'), 2);

           bitindex = bitindex + 1;
                    }
                    else phaserangeHalfCycleAmbiguityIndicator[i, j] = 0;
                    
                }
            }

            UInt16[,] gnssSignalCarrierToNoiseRatio = new UInt16[gnssSatNumber.Count, gnssSignalNumber.Count];

            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                UInt64 Cells = gnssSignalCellMask << i * gnssSignalNumber.Count;
                UInt64 temp = Cells >> (int)(numberOfCells - gnssSignalNumber.Count);
                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    UInt64 CellValue = 0;
                    CellValue = temp << ((int)64 - (int)gnssSignalNumber.Count + j); CellValue >>= 63;
                    if (CellValue == 1)
                    {
                        // This is a 6-bit unsigned value (0..63) per present cell. It is the last
                        // per-cell field in the sequence.
                        gnssSignalCarrierToNoiseRatio[i, j] = Convert.ToUInt16(str.Substring(bitindex, 6).PadLeft(16, '0'), 2);

           bitindex = bitindex + 6;
                    }
                    else gnssSignalCarrierToNoiseRatio[i, j] = 0;
                    
                }
            }

            GPStime gpsTime = new GPStime();
            GPStime gpsTime1 = new GPStime();

            if (isReal)
            {
                // Live decoding takes its reference week from the current UTC clock plus
                // leapSeconds.
                gpsTime1 = new GPStime(System.DateTime.UtcNow.AddSeconds(this.leapSeconds));
            }
            else
            {
                gpsTime1 = new GPStime(utcDataTime.AddSeconds(this.leapSeconds));
            }

            gpsTime.Week = gpsTime1.Week;
            // The 30-bit field is milliseconds of the week, so it is divided by 1000 to get
            // seconds.
            gpsTime.Second = (double)gnssEpochTime / 1000;

            // Live data is moved to the adjacent week when it differs from the clock by more than
            // 3.5 days. Replayed data keeps the reference week.
            if (isReal)
                if (gpsTime.Second - gpsTime1.Second > 3600 * 24 * 3.5)
                    gpsTime.Week--;
                else if (gpsTime1.Second - gpsTime.Second > 3600 * 24 * 3.5)
                    gpsTime.Week++;

            // A changed epoch time drops Galileo MSM4 observations left from an unfinished earlier
            // epoch.
            if (Math.Abs(lastMsgTime_MSM4.Second - gpsTime.Second) >= 1e-6)
            {
                listobs_MSM4_GAL.Clear();

                lastMsgTime_MSM4 = gpsTime.Clone();
            }

            //Compute GNSS signal observations from rough range, fine pseudorange and fine phaserange
            for (int i = 0; i < gnssSatNumber.Count; i++)
            {
                GALObsev GalGPS = new GALObsev();
                GalGPS.Prn = (short)gnssSatNumber[i];


                for (int j = 0; j < gnssSignalNumber.Count; j++)
                {
                    // The range is (rough_1 + rough_2/1024 + fine/2^24) ms × c/1000, in metres.
                    // For example, 75 + 256/1024 = 75.25 ms gives ≈ 22,559,382 m.
                    double _gnssSatelliteRoughRange = ((double)gnssSatelliteRoughRange_1[i] + (double)gnssSatelliteRoughRange_2[i] / (double)Math.Pow(2, 10) + (double)gnssSignalFinePseudorangeData[i, j] / (double)Math.Pow(2, 24))  * 2.99792458e8 * 1.0 / 1000;
                    double _phaseRangeData = ((double)gnssSatelliteRoughRange_1[i] + (double)gnssSatelliteRoughRange_2[i] / (double)Math.Pow(2, 10) + (double)gnssSignalPhaserangeData[i, j] / (double)Math.Pow(2, 29))  * 2.99792458e8 * 1.0 / 1000;
                    // The carrier-to-noise value is copied without scaling.
                    double gnssSignalCarrierToNoise = (double)gnssSignalCarrierToNoiseRatio[i, j];

                    // This is the same test as the skip in 1093: a cell whose two fine values are
                    // both zero, including every absent cell, fills nothing.
                    if (gnssSignalFinePseudorangeData[i, j] != 0 || gnssSignalPhaserangeData[i, j] != 0)
                    {
                        // The band grouping by galSigMask entries and the last-one-wins overwrite
                        // are the same as in 1093. The S fields are filled in addition to the C, L
                        // and Ch fields.
                        if (gnssSignalNumber[j] == galSigMask[0] || gnssSignalNumber[j] == galSigMask[1] || gnssSignalNumber[j] == galSigMask[2] || gnssSignalNumber[j] == galSigMask[3] || gnssSignalNumber[j] == galSigMask[4])
                        {
                            // The same invalid markers apply: -16384 zeroes the code range and
                            // -2097152 zeroes the phase range.
                            if (Math.Abs((int)gnssSignalFinePseudorangeData[i, j]) == 16384)
                                _gnssSatelliteRoughRange = 0;
                            if (Math.Abs(gnssSignalPhaserangeData[i, j]) == 2097152)
                                _phaseRangeData = 0;
                            Channel Ch = GetGALCode(gnssSignalNumber[j]);
                            GalGPS.C1 = _gnssSatelliteRoughRange;
                            GalGPS.L1 = _phaseRangeData / 0.19029367279836487;
                            GalGPS.S1 = gnssSignalCarrierToNoise;
                            GalGPS.Ch1 = Ch;
                        }
                        else if (gnssSignalNumber[j] == galSigMask[16] || gnssSignalNumber[j] == galSigMask[17] || gnssSignalNumber[j] == galSigMask[18])
                        {
                            if (Math.Abs((int)gnssSignalFinePseudorangeData[i, j]) == 16384)
                                _gnssSatelliteRoughRange = 0;
                            if (Math.Abs(gnssSignalPhaserangeData[i, j]) == 2097152)
                                _phaseRangeData = 0;
                            Channel Ch = GetGALCode(gnssSignalNumber[j]);
                            GalGPS.C5 = _gnssSatelliteRoughRange;
                            GalGPS.L5 = _phaseRangeData / 0.25482804879085386;
                            GalGPS.S5 = gnssSignalCarrierToNoise;
                            GalGPS.Ch5 = Ch;
                        }
                        else if (gnssSignalNumber[j] == galSigMask[10] || gnssSignalNumber[j] == galSigMask[11] || gnssSignalNumber[j] == galSigMask[12])
                        {
                            if (Math.Abs((int)gnssSignalFinePseudorangeData[i, j]) == 16384)
                                _gnssSatelliteRoughRange = 0;
                            if (Math.Abs(gnssSignalPhaserangeData[i, j]) == 2097152)
                                _phaseRangeData = 0;
                            Channel Ch = GetGALCode(gnssSignalNumber[j]);
                            GalGPS.C7 = _gnssSatelliteRoughRange;
                            GalGPS.L7 = _phaseRangeData / 0.2483493695843067;
                            GalGPS.S7 = gnssSignalCarrierToNoise;
                            GalGPS.Ch7 = Ch;
                        }
                        else if (gnssSignalNumber[j] == galSigMask[13] || gnssSignalNumber[j] == galSigMask[14] || gnssSignalNumber[j] == galSigMask[15])
                        {
                            if (Math.Abs((int)gnssSignalFinePseudorangeData[i, j]) == 16384)
                                _gnssSatelliteRoughRange = 0;
                            if (Math.Abs(gnssSignalPhaserangeData[i, j]) == 2097152)
                                _phaseRangeData = 0;
                            Channel Ch = GetGALCode(gnssSignalNumber[j]);
                            GalGPS.C8 = _gnssSatelliteRoughRange;
                            GalGPS.L8 = _phaseRangeData / 0.251547000952345;
                            GalGPS.S8 = gnssSignalCarrierToNoise;
                            GalGPS.Ch8 = Ch;
                        }
                    }
            
                }
                // The satellite is appended even when none of its signals matched a group.
                listobs_MSM4_GAL.Add(GalGPS);
            }
            // Packs the four MSM4 constellation lists into a new epoch stamped with this message's
            // time. It then appends the epoch to GNSSObservs, clears the lists and sets
            // _bIs_MSM4Finished.
            if (isEndEpoch_MSM4)
            {
                GnssEpoch_MSM4 = null;
                GnssEpoch_MSM4 = new EpochObserv();
                GnssEpoch_MSM4.EpochTime = gpsTime.Clone();
                GnssEpoch_MSM4.Cmp.CmpObsevN = listobs_MSM4_CMP.ToArray();
                GnssEpoch_MSM4.Cmp.obsnum = listobs_MSM4_CMP.Count;
                GnssEpoch_MSM4.Cmp.Gpstime = gpsTime.Clone();

                GnssEpoch_MSM4.Gps.GpsObsevN = listobs_MSM4_GPS.ToArray();
                GnssEpoch_MSM4.Gps.obsnum = listobs_MSM4_GPS.Count;
                GnssEpoch_MSM4.Gps.Gpstime = gpsTime.Clone();

                GnssEpoch_MSM4.Glo.GlonassObsevN = listobs_MSM4_GLO.ToArray();
                GnssEpoch_MSM4.Glo.obsnum = listobs_MSM4_GLO.Count;

                GnssEpoch_MSM4.Gal.GALObsevN = listobs_MSM4_GAL.ToArray();
                GnssEpoch_MSM4.Gal.obsnum = listobs_MSM4_GAL.Count;
                GnssEpoch_MSM4.Gal.Gpstime = gpsTime.Clone();

                GNSSObservs.Add(GnssEpoch_MSM4);

                listobs_MSM4_CMP.Clear(); listobs_MSM4_GPS.Clear(); listobs_MSM4_GLO.Clear(); listobs_MSM4_GAL.Clear();

                _bIs_MSM4Finished = true;

            }
           
            // 1 means decoded, whether or not an epoch was completed.
            return 1;
        }

    }
}
