/*
 * Decodes a binary GNSS receiver byte stream into ephemeris, ionospheric/UTC and observation
 * objects, one message at a time. Each frame has three sync bytes, a 28-byte header and a body
 * followed by a 4-byte CRC-32. DecodeStream appends incoming bytes to listBuffer, and Decode scans
 * a copy of them for frames whose whole body and CRC have arrived. Decode checks the CRC, converts
 * the body and returns how many leading bytes the caller may drop. Each decoded item goes into a
 * private list and raises a public flag. Callers poll the flags and drain the lists through the
 * Get methods, which hand items out once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;

namespace Code
{
    public class NovatelDecoderEx
    {
        /// <summary>
        /// Returned as a copy and emptied by GetStationBLH.
        /// </summary>
        private List<double[]> PosBLHlist = new List<double[]>();
        /// <summary>
        /// One NFileHeader per ionospheric-model message that passes its CRC; repeats are kept
        /// because no duplicate check is made.
        /// </summary>
        private List<NFileHeader> IONs = new List<NFileHeader>();
        /// <summary>
        /// Observation epochs, one per observation message that produced at least one GPS, GLONASS
        /// or BeiDou measurement.
        /// </summary>
        private List<EpochObserv> GNSSObservs = new List<EpochObserv>();
        /// <summary>
        /// GPS ephemerides, unique by PRN and TOE, stored in NavData form.
        /// </summary>
        private List<NavData> GPSNavs = new List<NavData>();
        /// <summary>
        /// GLONASS ephemerides with a positive prn, appended without any duplicate check.
        /// </summary>
        private List<GLONav> GLONavs = new List<GLONav>();
        /// <summary>
        /// BeiDou ephemerides, unique by PRN and toe.
        /// </summary>
        private List<CMPNav> BeidouNavs = new List<CMPNav>();

        /// <summary>
        /// Raised when an observation epoch is appended to GNSSObservs; lowered by
        /// GetGNSSEpochdatas and GetGPSOdatas.
        /// </summary>
        public bool _bIs_1004Finished = false;
        /// <summary>
        /// Lowered by GetGLOOdatas.
        /// </summary>
        public bool _bIs_1012Finished = false;

        /// <summary>
        /// Raised when a new GPS ephemeris is stored; lowered by GetGPSNdatas.
        /// </summary>
        public bool _bIs_1019Finished = false;
        /// <summary>
        /// Raised when a GLONASS record is appended; lowered by GetGLONdatas.
        /// </summary>
        public bool _bIs_1020Finished = false;//GLONass星历
        /// <summary>
        /// Raised when a new BeiDou ephemeris is stored; lowered by GetCMPNdatas.
        /// </summary>
        public bool _bIs_1021Finished = false;

        public bool _bIs_1005Finished = false;
        /// <summary>
        /// Lowered by GetStationBLH.
        /// </summary>
        public bool _bIs_POSBLHFinished = false;
        // Iono-Model Finished Marker
        public bool _bIs_ION_Finished = false;

        /// <summary>
        /// Counts cstObservableCMRID messages whose whole body is in the buffer. The count is taken
        /// before the CRC check, so corrupt messages are included.
        /// </summary>
        private int counter;
        
        /// <summary>
        /// Holds the most recent epoch. Each new epoch is a fresh object, so epochs already in
        /// GNSSObservs are not altered when this field is reassigned.
        /// </summary>
        private EpochObserv GnssEpoch = new EpochObserv();
        /// <summary>
        /// Bytes received but not yet consumed by Decode; DecodeStream appends at the end and trims
        /// the front.
        /// </summary>
        public List<byte> listBuffer = new List<byte>();
        /// <summary>
        /// Collects the second group delay of every BeiDou ephemeris that passes its CRC. It is
        /// added before the duplicate check, so repeats appear here too.
        /// </summary>
        private List<double> tgd2InAll = new List<double>();

        /// <summary>
        /// Appends length bytes starting at ReadByts[start]; start + length must not exceed the
        /// array, or the indexer throws.
        /// </summary>
        public void DecodeStream(byte[] ReadByts,int start,int length)
        {
            for (int i = 0; i < length; i++)
            {
                listBuffer.Add(ReadByts[start + i]);
            }
            // Decode works on a snapshot array and returns the count of leading bytes that no
            // longer need to be kept.
            int iPosition = this.Decode(listBuffer.ToArray());
            // Only the consumed prefix is dropped. A frame whose body hasn't fully arrived stays,
            // so a later call can decode it once the rest is appended.
            listBuffer.RemoveRange(0, iPosition);

            // Caps the backlog: past 6000 unconsumed bytes the oldest 3000 are discarded. This may
            // cut a frame, and the scan then picks up at the next sync bytes.
            if (listBuffer.Count > 6000)
            {
                listBuffer.RemoveRange(0, 3000);
            }
        }

        /// <summary>
        /// Same as the ranged overload, but appends the whole array.
        /// </summary>
        public void DecodeStream(byte[] read)
        {
            for (int i = 0; i < read.Length; i++)
            {
                listBuffer.Add(read[i]);
            }
            int iPosition = this.Decode(listBuffer.ToArray());
            listBuffer.RemoveRange(0, iPosition);

            if (listBuffer.Count > 6000)
            {
                listBuffer.RemoveRange(0, 3000);
            }
        }

        // FCONST is the GPS value of f/c * F, where f is the L1 center frequency
        // (10.23MHz*154), c is the speed of light (2.9979e8 m/s), and F
        // is (-2*sqrt(mu-subearth)/c**2).  mu-subearth has units
        // (m**3/s**2), so the result has units of seconds per (meter**1/2) as
        // it must.  The value is -4.442807633e-10.

        public static double FCONST = -4.442807633E-10;

        /// <summary>
        /// Each TWOMn holds 2^-n and is built from an earlier one by dividing by a power of two.
        /// For example, TWOM11 = 0.03125 / 64 = 2^-11.
        /// </summary>
        public static double TWOM5 = 0.03125;
        public static double TWOM11 = TWOM5 / 64.0;
        public static double TWOM19 = TWOM11 / 256.0;
        public static double TWOM20 = TWOM19 / 2.0;
        public static double TWOM21 = TWOM20 / 2.0;
        public static double TWOM23 = TWOM21 / 4.0;
        public static double TWOM24 = TWOM23 / 2.0;
        public static double TWOM27 = TWOM24 / 8.0;
        /// <summary>
        /// Derived from TWOM23 rather than TWOM27: 2^-23 / 64 = 2^-29.
        /// </summary>
        public static double TWOM29 = TWOM23 / 64.0;
        public static double TWOM30 = TWOM29 / 2.0;
        public static double TWOM31 = TWOM30 / 2.0;
        public static double TWOM33 = TWOM31 / 4.0;
        public static double TWOM38 = TWOM33 / 32.0;
        public static double TWOM43 = TWOM38 / 32.0;
        public static double TWOM50 = TWOM43 / 128.0;
        public static double TWOM55 = TWOM50 / 32.0;
        /// <summary>
        /// 0.25 * 2^-31 = 2^-33. It scales af0, whose 22 bits sit two places above the bottom of
        /// the 32-bit value built for it.
        /// </summary>
        public static double TWOM3125 = 0.25 * TWOM31;

        /// <summary>
        /// Each TWOPn holds 2^n: 2048 = 2^11, doubled for 2^12, then multiplied by 4 twice for 2^14
        /// and 2^16.
        /// </summary>
        public static double TWOP11 = 2048.0;
        public static double TWOP12 = TWOP11 * 2.0;
        public static double TWOP14 = TWOP12 * 4.0;
        public static double TWOP16 = TWOP14 * 4.0;

        public static double TWOP12_INTEGER = 4096.0;
        public static double TWOP16_INTEGER = 65536.0;

        /// <summary>
        /// The pi factor turns a count scaled in semicircles into radians. PITWOM31 serves fields
        /// with 2^-31 resolution and PITWOM43 fields with 2^-43 resolution.
        /// </summary>
        public static double PITWOM31 = Math.PI * TWOM31;
        public static double PITWOM43 = Math.PI * TWOM43;

        public static double RootGM = 1.996498054094E7;
        public static double OMEGA = 7.2921151467E-5;


        /// <summary>
        /// Returns how many leading bytes of Buffer can be discarded. The result is 0 when no frame
        /// was decoded; otherwise it is a point seven bytes before where the last decoded message's
        /// fields ended. The loop stops 28 bytes short of the end so header reads stay in bounds. A
        /// known message type is decoded only when messageLength + 4 bytes follow its header;
        /// otherwise the header is stepped over and the bytes remain for the next call.
        /// </summary>
        public int Decode(byte[] Buffer)
        {
            int iPosition = 0;
            // These values go into LamdaSignal for GPS tracking statuses 1 and 2 in the compressed
            // observation branch, where the code range is divided by them.
            double Alpha = 0.1902936728, Beta = 0.2442102134;
            for (int i = 0; i < Buffer.Length - 28; i++)
            {
                // A frame starts with the three sync bytes followed by a header-length byte that
                // must equal 28.
                if (Buffer[i] == cstStart1 && Buffer[i + 1] == cstStart2 &&
                    Buffer[i + 2] == cstStart3 && Buffer[i + 3] == 28)
                {

                    UInt32 headerLength = 28;
                    UInt16 messageType = System.BitConverter.ToUInt16(Buffer, i + 4);
                    UInt16 messageLength = System.BitConverter.ToUInt16(Buffer, i + 8);
                    // The week is a 16-bit field at offset 14; values from 501 to 1023 get 1024
                    // added, so 600 becomes 1624. A zero week abandons the candidate, and the loop
                    // moves on by one byte.
                    UInt32 week = System.BitConverter.ToUInt16(Buffer, i + 14);
                    if (week < 1024 && week > 500)
                        week += 1024;
                    else if (week == 0)
                        continue;
                    // Milliseconds into the week; observation epochs later divide this by 1000 to
                    // get seconds.
                    UInt32 ms = System.BitConverter.ToUInt32(Buffer, i + 16);

                    // From here on, i points at the message body.
                    i += (int)headerLength;
                    // A branch runs only when the type matches and the body plus its 4-byte CRC
                    // are present. A short buffer falls through every branch, leaving i past the
                    // header and the consumed count unchanged.
                    if (messageType == cstEphemeridesMessageID && Buffer.Length - i >= messageLength + 4)
                    {
                        // The CRC sits right after the body and covers header and body together,
                        // starting at i - 28.
                        UInt32 messageCrc = System.BitConverter.ToUInt32(Buffer, i + (int)messageLength);
                        ulong crcCalculated32 = CalculateBlockCRC32_2((uint)(i - headerLength), headerLength + messageLength, Buffer);
                        if (messageCrc != crcCalculated32)
                        {
                            // On a mismatch, i goes back to the first sync byte and the loop
                            // increment resumes one byte later. A sync pattern that appears by
                            // chance inside data therefore cannot hide a real frame.
                            i -= (int)headerLength;
                            continue;
                        }
                        // Each read advances i by the field's size, so the order of these reads
                        // must follow the body layout exactly.
                        UInt32 SatID = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        UInt32 SatSys = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        double SatPrecison = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        UInt32 SatHealth = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        double Tgd1 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double Tgd2 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        // Read as a 32-bit unsigned value and stored later in dIODC.
                        double odata = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        UInt32 toc = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        double af0 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double af1 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double af2 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        UInt32 IODE = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        double toe = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        double sqrtA = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double e = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double omega = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double dn = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double M0 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double omega0 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double omegadot = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double i0 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double idot = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double cuc = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double cus = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double crc = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double crs = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double cic = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double cis = System.BitConverter.ToDouble(Buffer, i); i += 8;

                        // The header week goes into the record; toc and toe come from the body,
                        // and omega0 is stored as dOmega while omega is stored as dW.
                        CMPNav bdsEph = new CMPNav();

                        bdsEph.lToc = toc;
                        bdsEph.lWeek = week;
                        bdsEph.ulPRN = SatID;
                        bdsEph.dSatPrec = SatPrecison;
                        bdsEph.dAf0 = af0;
                        bdsEph.dAf1 = af1;
                        bdsEph.dAf2 = af2;

                        bdsEph.iIODE = (int)IODE;

                        bdsEph.dCrs = crs;
                        bdsEph.dDlta_N = dn;
                        bdsEph.dM0 = M0;
                        bdsEph.dCuc = cuc;
                        bdsEph.dE = e;
                        bdsEph.dCus = cus;
                        bdsEph.dSqr_A = sqrtA;
                        bdsEph.lToe = toe;
                        bdsEph.dCic = cic;
                        bdsEph.dOmega = omega0;
                        bdsEph.dCis = cis;
                        bdsEph.dI = i0;
                        bdsEph.dCrc = crc;
                        bdsEph.dW = omega;
                        bdsEph.dOmegaDot = omegadot;
                        bdsEph.dIdot = idot;
                        bdsEph.ulRefWeek = week - (UInt32)1356;

                        bdsEph.iSatHealth = (int)SatHealth;
                        // Only the first group delay goes into the ephemeris; the second is
                        // collected in tgd2InAll.
                        bdsEph.dTGD = Tgd1;

                        // This runs before the duplicate check, so repeated ephemerides are
                        // collected here as well.
                        tgd2InAll.Add(Tgd2);
                        bdsEph.dIODC = odata;
                        bdsEph.tom = toe;

                        // The reference time is built from the header week and the toc seconds.
                        GPStime atime = new GPStime((int)bdsEph.lWeek, toc);
                        bdsEph.referenceTime = atime;

                        // An ephemeris is a repeat when a stored entry has the same PRN and toe.
                        // Repeats are dropped without raising the flag.
                        bool beAdded = false;
                        for (int j = 0; j < BeidouNavs.Count; j++)
                        {
                            if ((int)(BeidouNavs[j].ulPRN) == (int)(bdsEph.ulPRN) && BeidouNavs[j].lToe == bdsEph.lToe)
                            {
                                beAdded = true;
                                break;
                            }
                        }
                        if (!beAdded)
                        {
                            BeidouNavs.Add(bdsEph);
                            _bIs_1021Finished = true;
                        }

                        // Stepping back one byte cancels the loop's increment, so scanning resumes
                        // right where the fields ended.
                        i--;
                        // The consumed count stops seven bytes short of that point, and Math.Max
                        // keeps it from going negative.
                        iPosition = Math.Max(0, i - 6);
                    }
                    else if (messageType == cstARINCEphemeridesMessageID && Buffer.Length - i >= messageLength + 4)
                    {
                        UInt32 messageCrc = System.BitConverter.ToUInt32(Buffer, i + (int)messageLength);
                        ulong crcCalculated32 = CalculateBlockCRC32_2((uint)(i - headerLength), headerLength + messageLength, Buffer);
                        if (messageCrc != crcCalculated32)
                        {
                            i -= (int)headerLength;
                            continue;
                        }
                        // The PRN is a 16-bit value at the start of the body; the subframe data
                        // begins 12 bytes into the body.
                        int PrnCode = System.BitConverter.ToInt16(Buffer, i);
                        i += 12;

                        // copy the three subframes, skipping TLM and HOW of each
                        byte[,] subframes = new byte[24, 3];
                        // Each subframe holds thirty bytes, ten 3-byte words. Keeping words 2 to 9
                        // gives eight rows per subframe: subframe 1 fills rows 0-7, subframe 2
                        // rows 8-15 and subframe 3 rows 16-23. The column is the byte within the
                        // word, most significant first.
                        int wordIndex = 0;
                        for (int word = 0; word < 30; word++)
                        {
                            // word % 10 is the word's index inside its own subframe, so words 0
                            // and 1 of each subframe are passed over by advancing three bytes.
                            if (word % 10 < 2)
                            {
                                i += 3;
                            }
                            else
                            {
                                for (int b = 0; b < 3; b++)
                                {
                                    subframes[wordIndex, b] = Buffer[i];
                                    i++;
                                }
                                wordIndex++;
                            }
                        }

                        // Scratch values reused for every field; linkByteToUshot overwrites them
                        // before each use.
                        UInt16 ushortHigh = 0;
                        UInt16 ushortLow = 0;

                        // The group delay is a single byte, sign-extended by hand. For example,
                        // 0xF6 (246) has its top bit set, becomes 246 - 256 = -10, and gives -10 *
                        // 2^-31 seconds.
                        Int16 tgdRaw = subframes[4, 2];
                        if (tgdRaw >> 7 == 1)
                            tgdRaw = (Int16)(subframes[4, 2] - 256);
                        double Tgd = tgdRaw * TWOM31;
                        // L2 is two bits, bits 4-5 of row 0 byte 1; L2P is the top bit of row 1
                        // byte 0.
                        Int16 L2 = (Int16)((subframes[0, 1] >> 4) & 3);
                        Int16 L2P = (Int16)((subframes[1, 0] >> 7) & 1);

                        // transmission time from the handover word of subframe 1
                        UInt32 Tom = Buffer[i - 87] * 256u + Buffer[i - 86];
                        // After the copy loop, i is 90 bytes past the subframe start, so i-87 to
                        // i-85 are bytes 3-5 of subframe 1, its handover word. The first two bytes
                        // plus the top bit of the third form a 17-bit count of 6-second steps. For
                        // example, 0x1C 0x20 with the top bit set gives (7200 * 2 + 1) * 6 = 86406
                        // seconds.
                        Tom = (Tom * 2u + (UInt32)(Buffer[i - 85] >> 7)) * 6u;
                        // Brings the time of week into 0..604799 seconds, the number of seconds in
                        // a week.
                        while (Tom >= 604800u)
                            Tom -= 604800u;

                        // Toe is a 16-bit count with 16-second resolution, so 0x0E10 = 3600 gives
                        // 57600 seconds.
                        linkByteToUshot(ref ushortHigh, 15, 0, 15, 1, subframes);
                        double Toe = (UInt32)(ushortHigh * 16);

                        // M0 spans the last byte of row 9 and all of row 10. Shifting the
                        // int-promoted high half left by 16 leaves a signed 32-bit int, so a set
                        // top bit yields a negative angle.
                        linkByteToUshot(ref ushortHigh, 9, 2, 10, 0, subframes);
                        linkByteToUshot(ref ushortLow, 10, 1, 10, 2, subframes);
                        double M0 = (ushortHigh << 16 | ushortLow) * PITWOM31;

                        linkByteToUshot(ref ushortHigh, 9, 0, 9, 1, subframes);
                        // The cast to Int16 makes delta n signed, so 0xFFFF reads as -1.
                        double DeltaN = (Int16)ushortHigh * PITWOM43;

                        linkByteToUshot(ref ushortHigh, 11, 2, 12, 0, subframes);
                        linkByteToUshot(ref ushortLow, 12, 1, 12, 2, subframes);
                        // Casting to ulong before the shift keeps the 32-bit value unsigned, so
                        // eccentricity and the root of the semi-major axis never come out
                        // negative.
                        double Ecc = ((ulong)ushortHigh << 16 | ushortLow) * TWOM33;

                        linkByteToUshot(ref ushortHigh, 13, 2, 14, 0, subframes);
                        linkByteToUshot(ref ushortLow, 14, 1, 14, 2, subframes);
                        double SqrtA = ((ulong)ushortHigh << 16 | ushortLow) * TWOM19;

                        // Health is six bits, bits 2-7 of the 16-bit value; a raw value of 32 is
                        // stored as -1.
                        linkByteToUshot(ref ushortHigh, 0, 1, 0, 2, subframes);
                        int SatHealth = (ushortHigh >> 2) & 63;
                        if (SatHealth == 32)
                            SatHealth = -1;

                        linkByteToUshot(ref ushortHigh, 16, 2, 17, 0, subframes);
                        linkByteToUshot(ref ushortLow, 17, 1, 17, 2, subframes);
                        // Like M0, Omega and W are built through an int shift and are read as
                        // signed.
                        double Omega = (ushortHigh << 16 | ushortLow) * PITWOM31;

                        linkByteToUshot(ref ushortHigh, 18, 2, 19, 0, subframes);
                        linkByteToUshot(ref ushortLow, 19, 1, 19, 2, subframes);
                        // I0 goes through the ulong cast, so its 32 bits are read as unsigned.
                        double I0 = ((ulong)ushortHigh << 16 | ushortLow) * PITWOM31;

                        linkByteToUshot(ref ushortHigh, 20, 2, 21, 0, subframes);
                        linkByteToUshot(ref ushortLow, 21, 1, 21, 2, subframes);
                        double W = (ushortHigh << 16 | ushortLow) * PITWOM31;

                        // OmegaDot is 24 bits. Its top byte is sign-extended by MACRO_SET_UPPER
                        // and then shifted above the two low bytes, so 0xFF 0xFF 0xFF gives -1.
                        ushortHigh = subframes[22, 0];
                        MACRO_SET_UPPER(ref ushortHigh);
                        linkByteToUshot(ref ushortLow, 22, 1, 22, 2, subframes);
                        double OmegaDot = (ushortHigh << 16 | ushortLow) * PITWOM43;

                        linkByteToUshot(ref ushortHigh, 23, 1, 23, 2, subframes);
                        // IDot is 14 bits held at the top of the 16-bit value. The shift drops the
                        // two low bits, and a set bit 13 fills the two upper bits, so 0x3FFF
                        // becomes 0xFFFF, which is -1 as Int16.
                        ushortHigh >>= 2;
                        if ((ushortHigh & 0x2000) != 0)
                            ushortHigh |= 0xC000;
                        double IDot = (Int16)ushortHigh * PITWOM43;

                        linkByteToUshot(ref ushortHigh, 11, 0, 11, 1, subframes);
                        // The harmonic corrections are signed 16-bit fields. Cuc, Cus, Cic and Cis
                        // are scaled by 2^-29, while Crc and Crs are scaled by 2^-5.
                        double Cuc = (Int16)ushortHigh * TWOM29;

                        linkByteToUshot(ref ushortHigh, 13, 0, 13, 1, subframes);
                        double Cus = (Int16)ushortHigh * TWOM29;

                        linkByteToUshot(ref ushortHigh, 20, 0, 20, 1, subframes);
                        double Crc = (Int16)ushortHigh * TWOM5;

                        linkByteToUshot(ref ushortHigh, 8, 1, 8, 2, subframes);
                        double Crs = (Int16)ushortHigh * TWOM5;

                        linkByteToUshot(ref ushortHigh, 16, 0, 16, 1, subframes);
                        double Cic = (Int16)ushortHigh * TWOM29;

                        linkByteToUshot(ref ushortHigh, 18, 0, 18, 1, subframes);
                        double Cis = (Int16)ushortHigh * TWOM29;

                        linkByteToUshot(ref ushortHigh, 5, 1, 5, 2, subframes);
                        // Toc uses the same 16-second resolution as Toe.
                        double Toc = ushortHigh * 16.0;

                        // Clock  Parameters
                        ushortHigh = subframes[6, 0];
                        // af2 is one byte, sign-extended to 16 bits before the Int16 cast and then
                        // scaled by 2^-55.
                        MACRO_SET_UPPER(ref ushortHigh);
                        double af2 = (Int16)ushortHigh * TWOM55;

                        linkByteToUshot(ref ushortHigh, 6, 1, 6, 2, subframes);
                        double af1 = (Int16)ushortHigh * TWOM43;

                        // af0 is 22 bits: the sign-extended top byte plus the next 16 bits, whose
                        // lowest two bits belong to another field and are cleared by the 0xFFFC
                        // mask. The 22-bit value therefore sits two bits up, which scaling by
                        // 2^-33 instead of 2^-31 cancels.
                        ushortHigh = subframes[7, 0];
                        MACRO_SET_UPPER(ref ushortHigh);
                        linkByteToUshot(ref ushortLow, 7, 1, 7, 2, subframes);
                        ushortLow &= 0xFFFC;
                        double af0 = (ushortHigh << 16 | ushortLow) * TWOM3125;

                        // IODE is the first byte of row 8, the first kept word of subframe 2.
                        double IODE = subframes[8, 0];
                        // IODC takes the two low bits of row 0 byte 2 as its top bits, joined to
                        // the first byte of row 5. For example, bits 01 and byte 0x2A give 256 +
                        // 42 = 298.
                        double IODC = (UInt16)((subframes[0, 2] & 3) << 8);
                        IODC += subframes[5, 0];

                        GpsSat gpsEph = new GpsSat();
                        gpsEph.Prn = (Int16)PrnCode;
                        gpsEph.L2 = L2;
                        gpsEph.L2P = L2P;
                        gpsEph.Clockd = af0;
                        gpsEph.Clockv = af1;
                        gpsEph.Clocka = af2;
                        gpsEph.IODC = IODC;
                        gpsEph.IODE = IODE;
                        gpsEph.Crs = Crs;
                        gpsEph.deltan = DeltaN;
                        gpsEph.M0 = M0;
                        gpsEph.Cuc = Cuc;
                        gpsEph.E = Ecc;
                        gpsEph.Cus = Cus;
                        gpsEph.sA = SqrtA;
                        gpsEph.TOE = Toe;
                        gpsEph.Cic = Cic;
                        gpsEph.Omega = Omega;
                        gpsEph.Cis = Cis;
                        gpsEph.I0 = I0;
                        gpsEph.Crc = Crc;
                        gpsEph.W = W;
                        gpsEph.Omegadot = OmegaDot;
                        gpsEph.Idot = IDot;
                        gpsEph.GpsWeek = week;
                        gpsEph.SateHealth = SatHealth;
                        gpsEph.TGD = Tgd;

                        // TOC is built from the header week and the Toc seconds, then stored in
                        // its datetime form.
                        GPStime tocTime = new GPStime();
                        tocTime.Week = (int)week;
                        tocTime.Second = Toc;
                        gpsEph.TOC = tocTime.datetime;
                        gpsEph.Tom = Tom;

                        // Repeats are matched on PRN and TOE against the stored NavData. Only PRNs
                        // with a magnitude up to 32 are kept.
                        bool beAdded = false;
                        for (int k = 0; k < GPSNavs.Count; k++)
                        {
                            if ((int)(GPSNavs[k].ulPRN) == gpsEph.Prn && GPSNavs[k].lToe == gpsEph.TOE)
                            {
                                beAdded = true;
                                break;
                            }
                        }
                        if (!beAdded && Math.Abs(gpsEph.Prn) <= 32)
                        {
                            GPSNavs.Add(gpsEph.GetNavData());
                            _bIs_1019Finished = true;
                        }

                        i--;
                        iPosition = Math.Max(0, i - 6);
                    }
                    else if (messageType == cstGLOEphemerisMessageID && Buffer.Length - i >= messageLength + 4)
                    {
                        UInt32 messageCrc = System.BitConverter.ToUInt32(Buffer, i + (int)messageLength);
                        ulong crcCalculated32 = CalculateBlockCRC32_2((uint)(i - headerLength), headerLength + messageLength, Buffer);
                        if (messageCrc != crcCalculated32)
                        {
                            i -= (int)headerLength;
                            continue;
                        }
                        // Fields are read at fixed offsets from the body start, and i is advanced
                        // once, by 140, after all of them are read.
                        int PrnCode = System.BitConverter.ToInt16(Buffer, i);
                        int FreqChannel = System.BitConverter.ToInt16(Buffer, i + 2);

                        // The ephemeris time is read in milliseconds and turned into seconds.
                        double EphTime = System.BitConverter.ToUInt32(Buffer, i + 8) / 1000.0;

                        ulong LeapSecond = System.BitConverter.ToUInt32(Buffer, i + 12);
                        // The value read is subtracted from 3 * 3600 = 10800. A read of 18 gives
                        // 10782, which is both stored as leapseconds and subtracted from the GPS
                        // time below.
                        LeapSecond = 3600 * 3 - LeapSecond;
                        UInt32 SatelliteHealth = System.BitConverter.ToUInt32(Buffer, i + 24);

                        //Ephemeris Parameters
                        double PosX = System.BitConverter.ToDouble(Buffer, i + 28);
                        double PosY = System.BitConverter.ToDouble(Buffer, i + 36);
                        double PosZ = System.BitConverter.ToDouble(Buffer, i + 44);
                        double VelX = System.BitConverter.ToDouble(Buffer, i + 52);
                        double VelY = System.BitConverter.ToDouble(Buffer, i + 60);
                        double VelZ = System.BitConverter.ToDouble(Buffer, i + 68);
                        double AccX = System.BitConverter.ToDouble(Buffer, i + 76);
                        double AccY = System.BitConverter.ToDouble(Buffer, i + 84);
                        double AccZ = System.BitConverter.ToDouble(Buffer, i + 92);
                        // Clock  Parameters
                        double TauN = System.BitConverter.ToDouble(Buffer, i + 100);
                        double GammaN = System.BitConverter.ToDouble(Buffer, i + 116);
                        ulong Tk = System.BitConverter.ToUInt32(Buffer, i + 124);
                        ulong Age = System.BitConverter.ToUInt32(Buffer, i + 136);

                        i += 140;

                        GLONav gloEph = new GLONav();

                        // referenceTime is the header week plus EphTime seconds, moved back by
                        // LeapSecond; Tb is then derived from it through Constant.GetTKFromUTC.
                        gloEph.referenceTime = new GPStime((int)week, EphTime) - (double)LeapSecond;
                        gloEph.Tb = Constant.GetTKFromUTC(gloEph.referenceTime);
                        // Satellite numbers are offset by 37, so PrnCode 38 becomes prn 1. A
                        // result of zero or less drops the record without raising the flag.
                        gloEph.prn = PrnCode - 37;
                        if (gloEph.prn > 0)
                        {
                            gloEph.leapseconds = (int)LeapSecond;
                            // TauN is stored with its sign flipped, and every position, velocity
                            // and acceleration component is divided by 1000.
                            gloEph.TauN = -TauN;
                            gloEph.GammaN = GammaN;
                            gloEph.Tk = Tk;
                            gloEph.x = PosX / 1000;
                            gloEph.u = VelX / 1000;
                            gloEph.xls = AccX / 1000;
                            gloEph.status = (int)SatelliteHealth;
                            gloEph.y = PosY / 1000;
                            gloEph.v = VelY / 1000;
                            gloEph.yls = AccY / 1000;
                            // The frequency channel is offset by 7, so a read of 7 becomes channel
                            // 0.
                            gloEph.channel = FreqChannel - 7;
                            gloEph.z = PosZ / 1000;
                            gloEph.w = VelZ / 1000;
                            gloEph.zls = AccZ / 1000;
                            gloEph.rundays = (int)Age;

                            // No duplicate check is made here, so every message with a positive
                            // prn appends a record.
                            GLONavs.Add(gloEph);
                            _bIs_1020Finished = true;
                        }

                        i--;
                        iPosition = Math.Max(0, i - 6);

                    }
                    else if (messageType == cstIonosphericModelID && Buffer.Length - i >= messageLength + 4)
                    {
                        UInt32 messageCrc = System.BitConverter.ToUInt32(Buffer, i + (int)messageLength);
                        ulong crcCalculated32 = CalculateBlockCRC32_2((uint)(i - headerLength), headerLength + messageLength, Buffer);
                        if (messageCrc != crcCalculated32)
                        {
                            i -= (int)headerLength;
                            continue;
                        }
                        // Every field is read so that i moves over the whole layout, but only the
                        // eight coefficients, UTC_A0, UTC_A1 and LeapSeconds are stored.
                        double a0 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double a1 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double a2 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double a3 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double b0 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double b1 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double b2 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double b3 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        UInt32 utcWeek = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        UInt32 utcTime = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        double utcA0 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        double utcA1 = System.BitConverter.ToDouble(Buffer, i); i += 8;
                        UInt32 wnLsf = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        UInt32 dayNumber = System.BitConverter.ToUInt32(Buffer, i); i += 4;
                        Int32 LeapSeconds = System.BitConverter.ToInt32(Buffer, i); i += 4;
                        Int32 tot = System.BitConverter.ToInt32(Buffer, i); i += 4;
                        double t_s = System.BitConverter.ToDouble(Buffer, i); i += 8;

                        NFileHeader header = new NFileHeader();
                        header.A0 = a0;
                        header.A1 = a1;
                        header.A2 = a2;
                        header.A3 = a3;
                        header.B0 = b0;
                        header.B1 = b1;
                        header.B2 = b2;
                        header.B3 = b3;
                        header.UTC_A0 = utcA0;
                        header.UTC_A1 = utcA1;
                        header.LeapSeconds = (int)LeapSeconds;
                        // Each valid message appends one header, and the flag is raised alongside
                        // it.
                        _bIs_ION_Finished = true;
                        IONs.Add(header);

                        i--;
                        iPosition = Math.Max(0, i - 6);
                    }
                    else if (messageType == cstObservableCMRID && Buffer.Length - i >= messageLength + 4)
                    {
                        counter++;  
                        UInt32 messageCrc = System.BitConverter.ToUInt32(Buffer, i + (int)messageLength);
                        ulong crcCalculated32 = CalculateBlockCRC32_2((uint)(i - headerLength), headerLength + messageLength, Buffer);
                        // The comparison uses the in-place CRC routine over header and body. It
                        // gives the same value as CalculateBlockCRC32_2 for the same bytes without
                        // copying them.
                        ulong crcexpression = CalculateBlockCRC32(Buffer, (int)(i - headerLength), (int)(headerLength + messageLength));

                        crcCalculated32 += 10;
                        if (messageCrc != crcexpression)
                        {
                            i -= (int)headerLength;
                            continue;
                        }

                        // A table of 198 slots (64 + 96 + 38) indexed by PRN - 1. Each record
                        // writes into its satellite's slot, so first- and second-frequency records
                        // of one satellite merge into one entry.
                        List<GpsObsev> gpsObsevs = new List<GpsObsev>();
                        gpsObsevs.Clear();
                        GpsObsev oneGpsObsev;
                        for (int ii = 0; ii < 64 + 96 + 38; ii++)
                        {
                            oneGpsObsev = new GpsObsev();
                            gpsObsevs.Add(oneGpsObsev);
                        }

                        // If the count exceeds 100, the whole message is left undecoded. The
                        // consumed count below still moves past this frame's sync bytes, so the
                        // next scan starts inside its body.
                        Int16 nombre = System.BitConverter.ToInt16(Buffer, i);   //the num of messages
                        if (nombre <= 100)
                        {
                            // Steps over the 4-byte count to the first 24-byte record.
                            i += 4;
                            int j = 0;

                            double C1, L1, D1;
                            int trackstatus;
                            GpsObsev oneobserv;

                            // 卫星信号类型定义
                            byte signaltype;
                            byte tracktype_L1;
                            byte tracktype_L2;
                            // 系统定义
                            byte systemtype;
                            double psr;
                            int locktime;
                            double dopp;  // Doppler range measurement
                            byte[] arr_psr;
                            byte carrier_phase;
                            uint psr_low_bits;
                            uint psr_high_bits;
                            // signal type
                            int GloChannelSys;
                            double LamdaSignal;

                            bool IsNewest_SatSys = false;
                            // Records are read while a whole record remains and fewer than nombre
                            // have been handled.
                            while ((Buffer.Length - i) >= cstTrackStatsBytes && j < nombre)
                            {

                                trackstatus = 0;
                                D1 = 0;
                                oneobserv = new GpsObsev();

                                // Decode the trackstatus
                                Int32 SignalInfo = System.BitConverter.ToInt32(Buffer, i);
                                LamdaSignal = 0;

                                // Bits 10 and 12 of the status word are the flags that later blank
                                // phase and code.
                                tracktype_L1 = (byte)((SignalInfo & 0x0400) >> 10);
                                if (tracktype_L1 == 0)
                                    L1 = 0;
                                tracktype_L2 = (byte)((SignalInfo & 0x1000) >> 12);
                                if (tracktype_L2 == 0)
                                    C1 = 0;
                                // The system is in bits 16-18. Bits 21-25 hold a signal code that
                                // selects the tracking status below for each system.
                                systemtype = (byte)((SignalInfo & 0x70000) >> 16); //卫星系统
                                GloChannelSys = (byte)((SignalInfo & 0x03E00000) >> 21);

                                // The satellite number is taken from the low six bits of byte 17,
                                // so it lies in 0..63.
                                signaltype = Buffer[i + 17];
                                //新号系统卫星编码从38开始，采用下列版本，防止卫星重复
                                signaltype &= 0x3f;

                                // Lock time is 21 bits across bytes 18-20, divided by 32, so a raw
                                // 3200 gives 100.
                                locktime = Buffer[i + 18] + (Buffer[i + 19] << 8) + ((Buffer[i + 20] & 0x1F) << 16);
                                locktime /= 32;

                                //read doppler data
                                arr_psr = new byte[4];
                                arr_psr[0] = Buffer[i + 4];
                                arr_psr[1] = Buffer[i + 5];
                                arr_psr[2] = Buffer[i + 6];
                                // Doppler is 28 bits in bytes 4-7, keeping only the low nibble of
                                // byte 7.
                                arr_psr[3] = (byte)(Buffer[i + 7] & 0x0F);

                                // Bit 3 of that nibble is bit 27 of the whole value, its sign.
                                // When it is set, 2^28 is subtracted for a two's-complement
                                // reading, and the result is then divided by 256. For example,
                                // bytes 00 01 00 00 give 256 / 256 = 1.
                                carrier_phase = (byte)(arr_psr[3] >> 3);

                                dopp = arr_psr[3] * Math.Pow(2, 24) + arr_psr[2] * Math.Pow(2, 16) + arr_psr[1] * Math.Pow(2, 8) + arr_psr[0];
                                if (carrier_phase == 1)
                                    dopp -= Math.Pow(2, 28);

                                dopp = dopp / 256.0;

                                //read pseudorange
                                psr_low_bits = System.BitConverter.ToUInt32(Buffer, i + 7);
                                psr_low_bits = psr_low_bits >> 4;
                                psr_low_bits = psr_low_bits & 0x0F;
                                psr_high_bits = System.BitConverter.ToUInt32(Buffer, i + 8);
                                C1 = psr_high_bits * 16.0 + psr_low_bits;
                                C1 /= 128.0;

                                //read accumulated doppler range
                                L1 = System.BitConverter.ToUInt32(Buffer, i + 12) / 256.0;

                                arr_psr = new byte[2];
                                arr_psr[0] = Buffer[i + 20];
                                arr_psr[1] = Buffer[i + 21];

                                // Bits 5-9 of bytes 20-21 form a 5-bit value, to which 20 is added
                                // before it is stored in S1 or S2. For example, 0x03E0 gives 31 +
                                // 20 = 51.
                                UInt16 temp_psr_lower_23_bits = System.BitConverter.ToUInt16(arr_psr, 0);
                                temp_psr_lower_23_bits &= 0x03FF;
                                temp_psr_lower_23_bits = (UInt16)(temp_psr_lower_23_bits >> 5);
                                temp_psr_lower_23_bits += 20;

                                D1 = temp_psr_lower_23_bits;

                                //Gps signals
                                if (systemtype == cstSignalSourceGPS)
                                {
                                    // For GPS, signal code 0 gives status 1; codes 5, 9 and 17
                                    // give status 2; code 14 gives status 3. Any other code leaves
                                    // status 0, and the record is not written below.
                                    if (GloChannelSys == 0)
                                    {
                                        trackstatus = 1;    //L1
                                    }
                                    else if (GloChannelSys == 5 || GloChannelSys == 9 || GloChannelSys == 17)
                                    {
                                        trackstatus = 2;    //L2
                                    }
                                    else if (GloChannelSys == 14)
                                    {
                                        trackstatus = 3;    //L5
                                    }

                                    if (trackstatus == 1)
                                    {
                                        LamdaSignal = Alpha;
                                    }
                                    else if (trackstatus == 2)
                                    {
                                        LamdaSignal = Beta;
                                    }
                                    else if (trackstatus == 3)
                                    {
                                        LamdaSignal = Lamda3;
                                    }

                                }
                                //GLONASS 信号
                                else if (systemtype == cstSignalSourceGLO)
                                {
                                    // The GLONASS value depends on the satellite: the slot number
                                    // minus 37 goes through Constant.GetGloChannel before
                                    // LamdaSignal is looked up.
                                    int channel_index = (int)signaltype - 37;

                                    if (GloChannelSys == 0)   //L1
                                    {
                                        trackstatus = 1;
                                        LamdaSignal = Constant.GetGloL1B1(Constant.GetGloChannel(channel_index));
                                    }
                                    else if (GloChannelSys == 1 || GloChannelSys == 5)    //L2
                                    {
                                        trackstatus = 2;
                                        LamdaSignal = Constant.GetGloL2B2(Constant.GetGloChannel(channel_index));
                                    }

                                }
                                //Beidou Signal
                                else if (systemtype == cstSignalSourceBDS)
                                {
                                    // For BeiDou, codes 0 and 4 give status 1, codes 1 and 5 give
                                    // status 2, and codes 2 and 6 give status 3, each with its own
                                    // LamdaSignal.
                                    if (GloChannelSys == 0 || GloChannelSys == 4)
                                    {
                                        trackstatus = 1;
                                        LamdaSignal = 0.19203948631027648;   //B1
                                    }
                                    else if (GloChannelSys == 1 || GloChannelSys == 5)
                                    {
                                        trackstatus = 2;
                                        LamdaSignal = 0.2483493695843067;    //B2
                                    }
                                    else if (GloChannelSys == 2 || GloChannelSys == 6)
                                    {
                                        trackstatus = 3;
                                        LamdaSignal = 0.2363324646044209;    //B3
                                    }
                                }


                                // Rebuilds the phase. The code range in cycles plus the raw phase,
                                // divided by 2^23 and rounded, gives k, the number of 2^23-cycle
                                // windows, and k * 2^23 is removed from L1. With C1 = 2e7,
                                // LamdaSignal 0.19 and raw L1 = 1e6, (105263158 + 1e6) / 8388608 ≈
                                // 12.67 rounds to 13, so L1 becomes 1e6 - 109051904 = -108051904.
                                // Negated when stored, that lies within half a window of the code
                                // in cycles.
                                psr = (C1 / LamdaSignal + L1) / TWOP23_INTEGER;
                                if (psr <= 0)
                                    psr -= 0.5;
                                else
                                    psr += 0.5;   // Round to integer
                                // The cast truncates toward zero, which completes rounding half
                                // away from zero after the ±0.5 added above.
                                psr = (int)psr;
                                L1 -= TWOP23_INTEGER * psr;

                                // Keeps the phase within ±999999999 by a single subtraction or
                                // addition of 999999999.
                                if (L1 > 999999999)
                                    L1 -= 999999999;
                                else if (L1 < -999999999)
                                    L1 += 999999999;
                                // Unlocked phase and code are stored as missing, after the rollover
                                // rebuild, which needs the raw code and ADR.
                                if (tracktype_L1 == 0)
                                    L1 = 0;
                                if (tracktype_L2 == 0)
                                    C1 = 0;

                                // Accepts GPS slots 1-32, GLONASS 38-61 and BeiDou 1-37, moving
                                // BeiDou to 161-197 so it can't collide with GPS. Any other system
                                // or slot skips the record.
                                IsNewest_SatSys = true;
                                if (signaltype <= 0)
                                {
                                    IsNewest_SatSys = false;
                                }
                                else if(systemtype == 0)
                                {
                                    if (signaltype > 32)
                                        IsNewest_SatSys = false;
                                }
                                else if(systemtype == 1)
                                {
                                    if (signaltype <= 37 || signaltype >= 62)
                                        IsNewest_SatSys = false;
                                }
                                else if(systemtype == 4)
                                {
                                    if (signaltype > 37)
                                        IsNewest_SatSys = false;
                                    else 
                                    {
                                        signaltype = (byte)((int)signaltype + 160);
                                    }
                                }else
                                {
                                    IsNewest_SatSys = false;
                                }
                                

                                // A skipped record still advances by one record size and counts
                                // toward nombre.
                                if (IsNewest_SatSys == false)
                                {
                                    i += cstTrackStatsBytes;
                                    j++;
                                    continue;
                                }


                                // The index is signaltype - 1, which the filter above keeps at
                                // most 196, inside the 198-slot table.
                                oneobserv = gpsObsevs[(signaltype - 0x01)];

                                oneobserv.Prn = (short)signaltype;

                                // Status 1 fills the first-frequency fields and status 2 the
                                // second, with the phase stored negated. Status 3 writes back only
                                // the PRN, and status 0 skips the write-back.
                                if (trackstatus == 1)
                                {
                                    oneobserv.L1 = -L1;
                                    oneobserv.C1 = C1;
                                    oneobserv.S1 = D1;
                                    oneobserv.D1 = dopp;
                                    oneobserv.Locktime1 = locktime;

                                }
                                else if (trackstatus == 2)
                                {
                                    oneobserv.L2 = -L1;
                                    oneobserv.P2 = C1;
                                    oneobserv.S2 = D1;
                                    oneobserv.D2 = dopp;
                                    oneobserv.Locktime2 = locktime;
                                }
                                else if (trackstatus != 3)
                                {
                                    i += cstTrackStatsBytes;
                                    j++;
                                    continue;
                                }

                                gpsObsevs[(signaltype - 0x01)] = oneobserv;

                                i += cstTrackStatsBytes;
                                j++;

                            }

                            //We got the all observers and then merge into Epoch.
                            //first check the GPS ,BDS,GLO array size

                            for(int times = gpsObsevs.Count-1; times>=0 ;times--)
                            {
                                if (gpsObsevs[times].Prn <= 0)
                                {
                                    gpsObsevs.RemoveAt(times);                              
                                }
                            }

                            List<GlonassObsev> GLOObservs = new List<GlonassObsev>();
                            List<CmpObsev> BDSObservs = new List<CmpObsev>();
                            // Splits entries by PRN range. 38-61 become GLONASS with 37 removed,
                            // and 161-197 become BeiDou with 160 removed. 120-138 and any other
                            // PRN of 33 or more are dropped, and what remains stays as GPS.
                            // Iterating backward keeps the remaining indices valid after each
                            // removal.
                            for (int m = gpsObsevs.Count - 1; m >= 0; m--)
                            {
                                //Glonass
                                if( gpsObsevs[m].Prn >= 38 && gpsObsevs[m].Prn <= 61){
                                    GlonassObsev oneGLO = new GlonassObsev();
                                    oneGLO.Prn = (short)(gpsObsevs[m].Prn - 37);
                                    oneGLO.S1 = gpsObsevs[m].S1;
                                    oneGLO.S2 = gpsObsevs[m].S2;
                                    oneGLO.L1 = gpsObsevs[m].L1;
                                    oneGLO.L2 = gpsObsevs[m].L2;
                                    oneGLO.C1 = gpsObsevs[m].C1;
                                    oneGLO.P2 = gpsObsevs[m].P2;
                                    oneGLO.D1 = gpsObsevs[m].D1;
                                    oneGLO.D2 = gpsObsevs[m].D2;
                                    oneGLO.D5 = gpsObsevs[m].D5;
                                    // The GLONASS channel is set to 0 rather than taken from the
                                    // record.
                                    oneGLO.channel = 0;
                                    oneGLO.Locktime1 = gpsObsevs[m].Locktime1;
                                    oneGLO.Locktime2 = gpsObsevs[m].Locktime2;
                                    oneGLO.Locktime5 = gpsObsevs[m].Locktime5;
                                    GLOObservs.Add(oneGLO);
                                    gpsObsevs.RemoveAt(m);
                                }//BDS
                                else if (gpsObsevs[m].Prn >= 161 && gpsObsevs[m].Prn <= 197)
                                {
                                    CmpObsev oneBDS = new CmpObsev();
                                    oneBDS.Prn = (short)(gpsObsevs[m].Prn - 160);
                                    oneBDS.S1 = gpsObsevs[m].S1;
                                    oneBDS.S2 = gpsObsevs[m].S2;
                                    oneBDS.S5 = gpsObsevs[m].S5;
                                    oneBDS.L1 = gpsObsevs[m].L1;
                                    oneBDS.L2 = gpsObsevs[m].L2;
                                    oneBDS.L5 = gpsObsevs[m].L5;
                                    oneBDS.C1 = gpsObsevs[m].C1;
                                    oneBDS.P2 = gpsObsevs[m].P2;
                                    oneBDS.P5 = gpsObsevs[m].P5;
                                    oneBDS.D1 = gpsObsevs[m].D1;
                                    oneBDS.D2 = gpsObsevs[m].D2;
                                    oneBDS.D5 = gpsObsevs[m].D5;
                                    oneBDS.Locktime1 = gpsObsevs[m].Locktime1;
                                    oneBDS.Locktime2 = gpsObsevs[m].Locktime2;
                                    oneBDS.Locktime5 = gpsObsevs[m].Locktime5;
                                    BDSObservs.Add(oneBDS);
                                    gpsObsevs.RemoveAt(m);
                                }//SBAS
                                else if (gpsObsevs[m].Prn >= 120 && gpsObsevs[m].Prn <= 138)
                                {
                                    //Skipped the SBAS
                                    gpsObsevs.RemoveAt(m);
                                }
                                else if (gpsObsevs[m].Prn >= 33)
                                    gpsObsevs.RemoveAt(m);
                            }
                            //GPS
                            Observ LeoObserv = new Observ();
                            // Every system in the epoch gets the header time, week plus ms / 1000
                            // seconds; 345600500 ms gives 345600.5 s.
                            GPStime ctime = new GPStime();
                            ctime.Week = (int)week;
                            ctime.Second = ms / 1000.0;
                            LeoObserv.Gpstime = ctime;
                            LeoObserv.GpsObsevN = gpsObsevs.ToArray();
                            LeoObserv.obsnum = LeoObserv.GpsObsevN.Length;

                            //Glonass
                            GloOneObserv LeoGLOObserv = new GloOneObserv();
                            LeoGLOObserv.GlonassObsevN = GLOObservs.ToArray();
                            LeoGLOObserv.obsnum = GLOObservs.Count;

                            //BeiDou
                            CmpOneObserv LeoCMPOOServ = new CmpOneObserv();
                            LeoCMPOOServ.CmpObsevN = BDSObservs.ToArray();
                            LeoCMPOOServ.obsnum = BDSObservs.Count;
                            LeoCMPOOServ.Gpstime = ctime.Clone();

                            // An epoch is stored only if at least one system has a measurement. An
                            // empty result adds nothing and leaves the flag unchanged.
                            if (LeoGLOObserv.obsnum + LeoObserv.obsnum + LeoCMPOOServ.obsnum > 0)
                            {
                                //Add one EPOCH to List<GnssEpoch>
                                GnssEpoch = new EpochObserv();
                                GnssEpoch.EpochTime = LeoObserv.Gpstime.Clone();
                                GnssEpoch.Gps = LeoObserv;
                                GnssEpoch.Glo = LeoGLOObserv;
                                GnssEpoch.Cmp = LeoCMPOOServ;
                                GNSSObservs.Add(GnssEpoch);
                                _bIs_1004Finished = true;
                            }
                        }

                        i--;
                        iPosition = Math.Max(0, i - 6);
                    }
                    else if (messageType == cstRANGEMessageID && Buffer.Length - i >= messageLength + 4)
                    {
                        UInt32 messageCrc = System.BitConverter.ToUInt32(Buffer, i + (int)messageLength);
                        ulong crcCalculated32 = CalculateBlockCRC32_2((uint)(i - headerLength), headerLength + messageLength, Buffer);

                        ulong crcexpression = CalculateBlockCRC32(Buffer, (int)(i - headerLength), (int)(headerLength + messageLength));
                        // Header and body are checked with the in-place CRC routine, as in the
                        // compressed branch.
                        if (messageCrc != crcexpression)
                        {
                            i -= (int)headerLength;
                            continue;
                        }

                        List<GpsObsev> gpsObsevs = new List<GpsObsev>();
                        gpsObsevs.Clear();
                        GpsObsev oneGpsObsev;
                        for (int ii = 0; ii < 64 + 96 + 38; ii++)
                        {
                            oneGpsObsev = new GpsObsev();
                            gpsObsevs.Add(oneGpsObsev);
                        }

                        // The count is read before the 4-byte step. More than 92 records leaves
                        // the message undecoded, with the same consumed-count handling as the
                        // compressed branch.
                        Int16 nombre = System.BitConverter.ToInt16(Buffer, i);
                        i += 4;
                        if (nombre <= 92)
                        {
                            int j = 0;

                            double C1, L1;
                            float D1, S1, lockTime;
                            GpsObsev oneobserv;

                            bool IsNewest_SatSys = false;
                            // Each 44-byte record holds a 2-byte PRN, then 2 skipped bytes, code
                            // as a double, 4 skipped, phase as a double, 4 skipped, three floats
                            // (D1, S1, lock time) and a 4-byte status word. i moves through all of
                            // them before the filter, so a skipped record needs no extra step.
                            while (Buffer.Length - i >= CMR_STAT_RECORD_BYTE && j < nombre)
                            {
                                oneobserv = new GpsObsev();

                                int positINFO = System.BitConverter.ToUInt16(Buffer, i);
                                i += 2;
                                i += 2;
                                C1 = System.BitConverter.ToDouble(Buffer, i);
                                i += 8;
                                i += 4;
                                L1 = System.BitConverter.ToDouble(Buffer, i);
                                i += 8;
                                // A phase beyond ±9.99999999e8 is moved back by that amount once.
                                if (L1 > 9.99999999E8)
                                    L1 -= 9.99999999E8;
                                else if (L1 < -9.99999999E8)
                                    L1 += 9.99999999E8;
                                i += 4;
                                D1 = System.BitConverter.ToSingle(Buffer, i);
                                i += 4;
                                S1 = System.BitConverter.ToSingle(Buffer, i);
                                i += 4;
                                lockTime = System.BitConverter.ToSingle(Buffer, i);
                                i += 4;
                                // Decode the trackstatus
                                Int32 SignalInfo = System.BitConverter.ToInt32(Buffer, i);
                                i += 4;
                                // The signal code is in bits 21-25. Codes 0 and 4 fill the
                                // first-frequency fields; 1, 5, 9 and 17 fill the second; any
                                // other code skips the record.
                                byte triackstatus = (byte)((SignalInfo >> 21) & 0x1F);
                                byte tracktype_L1 = (byte)((SignalInfo & 0x0400) >> 10);
                                if (tracktype_L1 == 0)
                                    L1 = 0;
                                byte tracktype_L2 = (byte)((SignalInfo & 0x1000) >> 12);
                                if (tracktype_L2 == 0)
                                    C1 = 0;
                                byte systemtype = (byte)((SignalInfo & 0x70000) >> 16);

                                // Uses the same system and slot filter as the compressed branch,
                                // but on the PRN field, moving BeiDou up by 160.
                                IsNewest_SatSys = true;
                                if (positINFO <= 0)
                                {
                                    IsNewest_SatSys = false;
                                }
                                else if (systemtype == 0)
                                {
                                    if (positINFO > 32)
                                        IsNewest_SatSys = false;
                                }
                                else if (systemtype == 1)
                                {
                                    if (positINFO <= 37 || positINFO >= 62)
                                        IsNewest_SatSys = false;
                                }
                                else if (systemtype == 4)
                                {
                                    if (positINFO > 37)
                                        IsNewest_SatSys = false;
                                    else
                                    {
                                        positINFO += 160;
                                    }
                                }
                                else
                                {
                                    IsNewest_SatSys = false;
                                }

                                
                                if (IsNewest_SatSys == false)
                                {
                                    j++;
                                    continue;
                                }


                                // Same slot indexing as the compressed branch: PRN - 1, at most
                                // 196 after the filter.
                                oneobserv = gpsObsevs[positINFO - 1];

                                oneobserv.Prn = (short)positINFO;

                                if (triackstatus == 0 || triackstatus == 4)
                                {
                                    oneobserv.L1 = -L1;
                                    oneobserv.C1 = C1;
                                    oneobserv.S1 = S1;
                                    oneobserv.D1 = D1;
                                    oneobserv.Locktime1 = (int)lockTime;
                                }
                                else if (triackstatus == 1 || triackstatus == 5 || triackstatus == 9 || triackstatus == 17)
                                {
                                    oneobserv.L2 = -L1;
                                    oneobserv.P2 = C1;
                                    oneobserv.S2 = S1;
                                    oneobserv.D2 = D1;
                                    oneobserv.Locktime2 = (int)lockTime;
                                }
                                else
                                {
                                    j++;
                                    continue;
                                }

                                gpsObsevs[positINFO - 1] = oneobserv;

                                j++;

                            }

                            //We got the all observers and then merge into Epoch.
                            //first check the GPS and GLO array size

                            for (int times = gpsObsevs.Count - 1; times >= 0; times--)
                            {
                                // Besides empty slots, entries whose C1 equals zero are removed,
                                // including those whose code was zeroed because bit 12 of the
                                // status word was clear.
                                if (gpsObsevs[times].Prn <= 0)
                                {
                                    gpsObsevs.RemoveAt(times);
                                }
                                else if (gpsObsevs[times].C1 == 0)
                                {
                                    gpsObsevs.RemoveAt(times);
                                }
                            }

                            List<GlonassObsev> GLOObservs = new List<GlonassObsev>();
                            List<CmpObsev> BDSObservs = new List<CmpObsev>();

                            // Same split by PRN range as the compressed branch. Only code, phase,
                            // S values and lock times are carried into the GLONASS and BeiDou
                            // records here.
                            for (int m = gpsObsevs.Count - 1; m >= 0; m--)
                            {
                                //Glonass
                                if (gpsObsevs[m].Prn >= 38 && gpsObsevs[m].Prn <= 61)
                                {
                                    GlonassObsev oneGLO = new GlonassObsev();
                                    oneGLO.Prn = (short)(gpsObsevs[m].Prn - 37);
                                    oneGLO.S1 = gpsObsevs[m].S1;
                                    oneGLO.S2 = gpsObsevs[m].S2;
                                    oneGLO.L1 = gpsObsevs[m].L1;
                                    oneGLO.L2 = gpsObsevs[m].L2;
                                    oneGLO.C1 = gpsObsevs[m].C1;
                                    oneGLO.P2 = gpsObsevs[m].P2;
                                    oneGLO.channel = 0;
                                    oneGLO.Locktime1 = gpsObsevs[m].Locktime1;
                                    oneGLO.Locktime2 = gpsObsevs[m].Locktime2;
                                    GLOObservs.Add(oneGLO);
                                    gpsObsevs.RemoveAt(m);
                                }//BDS
                                else if (gpsObsevs[m].Prn >= 161 && gpsObsevs[m].Prn <= 197)
                                {
                                    CmpObsev oneBDS = new CmpObsev();
                                    oneBDS.Prn = (short)(gpsObsevs[m].Prn - 160);
                                    oneBDS.S1 = gpsObsevs[m].S1;
                                    oneBDS.S2 = gpsObsevs[m].S2;
                                    oneBDS.L1 = gpsObsevs[m].L1;
                                    oneBDS.L2 = gpsObsevs[m].L2;
                                    oneBDS.C1 = gpsObsevs[m].C1;
                                    oneBDS.P2 = gpsObsevs[m].P2;
                                    oneBDS.Locktime1 = gpsObsevs[m].Locktime1;
                                    oneBDS.Locktime2 = gpsObsevs[m].Locktime2;
                                    BDSObservs.Add(oneBDS);
                                    gpsObsevs.RemoveAt(m);
                                }//SBAS
                                else if (gpsObsevs[m].Prn >= 120 && gpsObsevs[m].Prn <= 138)
                                {
                                    //Skipped the SBAS
                                    gpsObsevs.RemoveAt(m);
                                }
                                else if (gpsObsevs[m].Prn >= 33)
                                    gpsObsevs.RemoveAt(m);
                            }
                            //GPS
                            Observ LeoObserv = new Observ();
                            GPStime ctime = new GPStime();
                            ctime.Week = (int)week;
                            ctime.Second = ms / 1000.0;
                            LeoObserv.Gpstime = ctime;
                            LeoObserv.GpsObsevN = gpsObsevs.ToArray();
                            LeoObserv.obsnum = LeoObserv.GpsObsevN.Length;

                            //Glonass
                            GloOneObserv LeoGLOObserv = new GloOneObserv();
                            LeoGLOObserv.GlonassObsevN = GLOObservs.ToArray();
                            LeoGLOObserv.obsnum = GLOObservs.Count;

                            //BeiDou
                            CmpOneObserv LeoCMPOOServ = new CmpOneObserv();
                            LeoCMPOOServ.CmpObsevN = BDSObservs.ToArray();
                            LeoCMPOOServ.obsnum = BDSObservs.Count;
                            LeoCMPOOServ.Gpstime = ctime.Clone();


                            // As in the compressed branch, an epoch is stored only when some
                            // system has a measurement.
                            if (LeoGLOObserv.obsnum + LeoObserv.obsnum + LeoCMPOOServ.obsnum > 0)
                            {
                                //Add one EPOCH to List<GnssEpoch>
                                GnssEpoch = new EpochObserv();
                                GnssEpoch.EpochTime = LeoObserv.Gpstime.Clone();
                                GnssEpoch.Gps = LeoObserv;
                                GnssEpoch.Glo = LeoGLOObserv;
                                GnssEpoch.Cmp = LeoCMPOOServ;
                                GNSSObservs.Add(GnssEpoch);
                                _bIs_1004Finished = true;
                            }
                        }

                        i--;
                        iPosition = Math.Max(0, i - 6);
                    }
                }
            }
            return iPosition;
        }

        /// <summary>
        /// Size of one record in cstObservableCMRID messages; the decoder steps by this amount.
        /// </summary>
        const Int32 cstTrackStatsBytes = 24;

        /// <summary>
        /// The three sync bytes that open every frame.
        /// </summary>
        const byte cstStart1 = 170;
        const byte cstStart2 = 68;
        const byte cstStart3 = 18;

        // here are the message names

        const Int32 cstIonosphericModelID = 8;
        const Int32 cstARINCEphemeridesMessageID = 41;
        const Int32 cstRANGEMessageID = 43;
        const Int32 cstObservableCMRID = 140;

        //GLONASS
        const Int32 cstGLOEphemerisMessageID = 723;

        //BDS
        const Int32 cstEphemeridesMessageID = 1696;

        /// <summary>
        /// The reflected CRC-32 polynomial used by both CRC routines.
        /// </summary>
        const Int64 POLYCRC32 = 0xEDB88320u;

        /// <summary>
        /// Size of one record in cstRANGEMessageID messages.
        /// </summary>
        const Int32 CMR_STAT_RECORD_BYTE = 44;


        //Source connected
        const Int32 cstSignalSourceGPS = 0;
        const Int32 cstSignalSourceGLO = 1;
        const Int32 cstSignalSourceBDS = 4;

        /// <summary>
        /// 2^23, the window size in cycles used to rebuild the phase.
        /// </summary>
        const double TWOP23_INTEGER = 8388608.0;

        /// <summary>
        /// Assigned to LamdaSignal for GPS tracking status 3.
        /// </summary>
        const double Lamda3 = 0.25482804879085386;

        /// <summary>
        /// Sign-extends a byte held in the low half of a 16-bit value. When bit 7 is set, the high
        /// byte becomes 0xFF, so 0x00F0 turns into 0xFFF0, which is -16 as Int16; otherwise the
        /// value is left as it is.
        /// </summary>
        public static void MACRO_SET_UPPER(ref UInt16 word_to_set)
        {

            if (((UInt16)(word_to_set & 0x0080)) != 0)
                word_to_set |= 0xFF00;
        }
        /// <summary>
        /// Joins two bytes from the subframe table big-endian: [r1,c1] becomes the high byte and
        /// [r2,c2] the low byte, so 0x12 and 0x34 give 0x1234. The indices must lie inside the 24 x
        /// 3 table.
        /// </summary>
        public static void linkByteToUshot(ref UInt16 outputUshort, int r1, int c1, int r2, int c2, byte[,] inputByteArray)
        {

            outputUshort = (UInt16)((inputByteArray[r1, c1] << 8) | (inputByteArray[r2, c2]));

        }

        //Method 2 calculate the Block CRC-32
        public static ulong CRC32Value_2(int i)
        {
            // Computes the CRC table entry for one byte value in eight rounds. Each round shifts
            // right by one and XORs in the polynomial when the bit shifted out was 1. An input of
            // 0 yields 0.
            ulong ulCRC = (ulong)POLYCRC32;
            int j;
            ulong ICrc = (ulong)i;
            for (j = 8; j > 0; j--)
            {
                if ((ICrc & 1) == 1)

                    ICrc = ((ICrc >> 1) ^ ulCRC);

                else

                    ICrc >>= 1;
            }
            return ICrc;
        }

        /// <summary>
        /// Runs the CRC over the first ulCount bytes, starting from 0 with no final inversion. Each
        /// byte is XORed into the low byte of the running CRC, whose table entry is combined with
        /// the CRC shifted right by 8. A count of 0 returns 0, and a count beyond the array throws.
        /// </summary>
        public static ulong CalculateBlockCRC32_2(byte[] uBuffer, ulong ulCount)
        {

            ulong temp1, temp2, ulCRC = 0;

            int i = 0;

            while (ulCount-- != 0)
            {
                temp1 = ((ulCRC >> 8));

                // The int cast keeps the low 32 bits, and the 0xff mask reduces the table index to
                // one byte.
                temp2 = CRC32Value_2(((int)ulCRC ^ uBuffer[i++]) & 0xff);

                ulCRC = temp1 ^ temp2;
            }

            return (ulCRC);
        }

        /// <summary>
        /// Copies len bytes starting at start into a new array and runs the CRC over that copy;
        /// Decode passes the header start and the length of header plus body.
        /// </summary>
        public static ulong CalculateBlockCRC32_2(UInt32 start, UInt32 len, byte[] buf)
        {

            byte[] newBuffer = new byte[len];
            Array.Copy(buf, start, newBuffer, 0, len);

            return CalculateBlockCRC32_2(newBuffer, len);

        }

        /// <summary>
        /// Same table-entry computation as CRC32Value_2, taking an unsigned input.
        /// </summary>
        private ulong CRC32Value(ulong i)
        {
            ulong ulCRC = (ulong)POLYCRC32;
            ulong ICrc = i;
            for (int j = 8; j > 0; j--)
            {
                if ((ICrc & 1) != 0)
                    ICrc = ((ICrc >> 1) ^ ulCRC);
                else
                    ICrc >>= 1;
            }
            return ICrc;
        }

        /// <summary>
        /// Computes the same CRC as CalculateBlockCRC32_2 but reads bts in place from stindex, with
        /// no copy. Masking the shifted value to 24 bits keeps the CRC within 32 bits.
        /// </summary>
        public ulong CalculateBlockCRC32(byte[] bts, int stindex, int length)
        {
            ulong temp1, temp2, ulCRC = 0;
            int count = length;
            int k = 0;

            while (count-- != 0)
            {
                temp1 = (ulCRC >> 8) & 0x00FFFFFF;
                temp2 = CRC32Value((ulCRC ^ bts[stindex + k]) & 0xFF);
                k++;
                ulCRC = temp1 ^ temp2;
            }

            return ulCRC;
        }


        /// <summary>
        /// Pattern shared by the drain methods: return what was collected, clear the list and lower
        /// the flag, so each item is handed out once.
        /// </summary>
        public NFileHeader[] GetIONdatas()
        {
            NFileHeader[] res = IONs.ToArray();
            IONs.Clear();
            _bIs_ION_Finished = false;

            return res;
        }

        /// <summary>
        /// Returns every stored epoch, empties GNSSObservs and lowers _bIs_1004Finished.
        /// </summary>
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] res = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            _bIs_1004Finished = false;
            return res;

        }

        /// <summary>
        /// Returns the GPS part of each stored epoch without removing the epochs, so
        /// GetGNSSEpochdatas and GetGLOOdatas still see them; it does lower _bIs_1004Finished.
        /// </summary>
        public Observ[] GetGPSOdatas()
        {            
            List<Observ> observ = new List<Observ>();
            for (int i = 0; i < GNSSObservs.Count; i++ )
            {
                observ.Add(GNSSObservs[i].Gps);
            }
            Observ[] res = observ.ToArray();
            observ.Clear();
            _bIs_1004Finished = false;
            return res;

        }
        /// <summary>
        /// Returns the GLONASS part of each stored epoch, also leaving GNSSObservs intact, and
        /// lowers _bIs_1012Finished.
        /// </summary>
        public GloOneObserv[] GetGLOOdatas()
        {
            List<GloOneObserv> observ = new List<GloOneObserv>();
            for (int i = 0; i < GNSSObservs.Count; i++)
            {
                observ.Add(GNSSObservs[i].Glo);
            }
            GloOneObserv[] res = observ.ToArray();
            observ.Clear();
            _bIs_1012Finished = false;
            return res;

        }
        
        // The receivers of the same family that the ObsFile scanners decode with this class also send
        // Galileo and QZSS ephemerides; this decoder reads neither, so those flags stay false.
        public bool _bIs_1022Finished = false;
        public bool _bIs_1023Finished = false;
        public int V9iden;
        /// <summary>
        /// Each call returns a new zero-length array, so callers can loop over the result without a
        /// null check.
        /// </summary>
        public GALNav[] GetGALNdatas() { return new GALNav[0]; }
        public NavData[] GetQZSNdatas() { return new NavData[0]; }

        /// <summary>
        /// Returns the stored GPS ephemerides, empties the list and lowers _bIs_1019Finished.
        /// </summary>
        public NavData[] GetGPSNdatas()
        {
            NavData[] res = GPSNavs.ToArray();
            GPSNavs.Clear();
            _bIs_1019Finished = false;
            return res;

        }

        /// <summary>
        /// Returns the stored BeiDou ephemerides, empties the list and lowers _bIs_1021Finished.
        /// </summary>
        public CMPNav[] GetCMPNdatas()
        {

            CMPNav[] res = BeidouNavs.ToArray();
            BeidouNavs.Clear();
            _bIs_1021Finished = false;
            return res;
        }

        /// <summary>
        /// Returns the stored GLONASS records, empties the list and lowers _bIs_1020Finished.
        /// </summary>
        public GLONav[] GetGLONdatas()
        {
            GLONav[] res = GLONavs.ToArray();
            GLONavs.Clear();
            _bIs_1020Finished = false;
            return res;

        }

        /// <summary>
        /// Returns a copy of the list, so clearing PosBLHlist afterwards leaves the returned list
        /// intact.
        /// </summary>
        public List<double[]> GetStationBLH()
        {

            List<double[]> res = new List<double[]>(PosBLHlist);
            PosBLHlist.Clear();

            _bIs_POSBLHFinished = false;
            return res;
        }
    }

}
