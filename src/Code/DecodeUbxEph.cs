/*
 * Turns a raw GPS ephemeris payload into a NavData. The satellite number comes from the first four
 * bytes, read little-endian. Three 32-byte blocks at offsets 8, 40 and 72 are each unpacked into
 * one 256-entry bit array, and each 4-byte little-endian word is laid out with its most
 * significant bit first. Fields are cut from that array at fixed bit offsets, read as unsigned or
 * two's-complement integers, and multiplied by power-of-two scale factors, with angle fields also
 * multiplied by π. The same bit array is overwritten block by block, so each block's fields must
 * be read before the next block is unpacked; the nested Bits class supplies the bit-array helpers
 * decode relies on.
 */
using System;

using GPSData;
namespace Code
{
    public class DecodeUbxEph
    {
        /// <summary>
        /// Each scale factor is named after the power of two it holds: TWO_P_M5 is 2^-5 = 0.03125,
        /// so a raw Crs of 64 is stored as 64 × 0.03125 = 2.0.
        /// </summary>
        private static double TWO_P_4    = 16.0   ;
        private static double TWO_P_M5   = 0.03125;
        private static double  TWO_P_M19  = 1.9073486328125e-06 ;
        private static double  TWO_P_M29  = 1.862645149230957e-09  ;
        private static double  TWO_P_M31  = 4.656612873077393e-10  ;
        private static double  TWO_P_M33  = 1.1641532182693481e-010    ;
        private static double  TWO_P_M43  = 1.1368683772161603e-013    ;
        private static double  TWO_P_M55  = 2.7755575615628914e-017    ;
        /// <summary>
        /// dn, M0, Omega, i0 and omega0 are multiplied by this value as well as by their
        /// power-of-two factor; OmegaDot and IDOT use the same value written inline.
        /// </summary>
        private static double  PI         = 3.141592653589793;
        /// <summary>
        /// dat must hold at least 104 bytes, since the third block is copied from offsets 72 to 103
        /// and Array.Copy throws on a shorter array. Each call returns a new NavData built from dat
        /// and, for the week, from the current UTC clock.
        /// </summary>
        public static NavData decode(byte[] dat)
        {
            NavData oneNav = new NavData();
            uint SVID = BitConverter.ToUInt32(dat, 0);

            byte[] temp = new byte[4];
            Array.Copy(dat, 0, temp, 0, temp.Length);
            // The four bytes are folded from index 3 down to 0, so dat[3] ends up most
            // significant: bytes 05 00 00 00 give SVID 5. The result replaces the value
            // BitConverter produced above.
            long u = 0; ;
            for (int i = 3; i >= 0; i--)//big tail
            {
                u <<= 8;
                u |= Bits.getUInt(temp[i]);
            }
            SVID = (uint)u;

            int[] dataint = new int[8];
            temp = new byte[dataint.Length * 4];
            Array.Copy(dat, 8, temp, 0, 32);
            // The array has 256 slots, eight 32-bit words from one 32-byte block. It is refilled
            // for the second and third blocks, so every offset below refers to the block most
            // recently unpacked.
            bool[] bits = new bool[temp.Length * 8];
            for (int i = 0; i < dataint.Length; i++)
            {
                for (int j = 3; j >= 0; j--)
                {
                    //big-tail
                    bool[] temps = Bits.intToBits(Bits.getUInt(temp[i * 4 + j]), 8);
                    dataint[i] = (int)(Bits.bitsToUInt(temps));
                    for (int k = 0; k < 8; k++)
                    {
                        // Byte j of word i goes to bit offset i*32 + (3-j)*8, so the word's last
                        // byte, its most significant in little-endian order, fills the first eight
                        // slots. intToBits also puts each byte's top bit first, so word bytes 78
                        // 56 34 12 become the bit string of 0x12345678.
                        bits[i * 8 * 4 + (3 - j) * 8 + k] = temps[k];
                    }
                }

            }
            // The 10-bit week is resolved to the 1024-week cycle nearest the current GPS week.
            int week = (int)(Bits.bitsToUInt(Bits.subset(bits, 8, 10)));
            // The current week count is the number of whole 7-day periods between the fixed UTC
            // start on this line and the system clock; the cast to int truncates.
            int nowWeek = (int)((DateTime.UtcNow - new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc)).TotalDays / 7);
            // Adds the multiple of 1024 that brings week within 512 of nowWeek. With week 100 and
            // nowWeek 2300, (2300 - 100 + 512) / 1024 = 2, so week becomes 100 + 2048 = 2148.
            week += (nowWeek - week + 512) / 1024 * 1024;

            // Fields come from bits 8 to 31 of each 32-bit word; no offset in decode reads the
            // first eight bits of any word.
            long l2code = Bits.bitsToUInt(Bits.subset(bits, 18, 2));
            int svacc = (int)Bits.bitsToUInt(Bits.subset(bits, 20, 4));
            int svhealthy = (int)Bits.bitsToUInt(Bits.subset(bits, 24, 6));
            // IODC joins two high bits from word 0 with eight low bits from word 5. Bits 30-31 of
            // 10 and a byte of 0x05 give binary 10 0000 0101 = 517.
            int IODC = (int)(Bits.bitsToUInt(Bits.concat(Bits.subset(bits, 30, 2), Bits.subset(bits, 168, 8))));
            long L2Pflag = Bits.bitsToUInt(Bits.subset(bits, 40, 1));
            // The 8-bit field is read as signed, so 0xFF gives -1 and TGD = -1 × 2^-31.
            double TGD = Bits.bitsTwoComplement(Bits.subset(bits, 152, 8)) * TWO_P_M31;
            // toe is an unsigned 16-bit count in units of 16: a raw 225 gives 3600.
            double toe = Bits.bitsToUInt(Bits.subset(bits, 176, 16)) * TWO_P_4;
            double af2 = Bits.bitsTwoComplement(Bits.subset(bits, 200, 8)) * TWO_P_M55;
            double af1 = Bits.bitsTwoComplement(Bits.subset(bits, 208, 16)) * TWO_P_M43;
            // af0 is a 22-bit signed field at bits 232-253 with its sign in bit 232. A raw value
            // with only that bit set gives -2^21 × 2^-31 = -2^-10.
            double af0 = Bits.bitsTwoComplement(Bits.subset(bits, 232, 22)) * TWO_P_M31;
            int[] dataint1 = new int[8];
            temp = new byte[dataint1.Length * 4];
            // The second block, dat[40..71], overwrites the bit array with the same word and byte
            // order as the first.
            Array.Copy(dat, 40, temp, 0, 32);
            for (int i = 0; i < dataint1.Length; i++)
            {
                for (int j = 3; j >= 0; j--)
                {
                    //big-tail
                    bool[] temps = Bits.intToBits(Bits.getUInt(temp[i * 4 + j]), 8);
                    dataint1[i] = (int)(Bits.bitsToUInt(temps));
                    for (int k = 0; k < 8; k++)
                    {
                        bits[i * 8 * 4 + (3 - j) * 8 + k] = temps[k];
                    }
                }

            }
            int IODE = (int)Bits.bitsToUInt(Bits.subset(bits, 8, 8));
            double Crs = Bits.bitsTwoComplement(Bits.subset(bits, 16, 16)) * TWO_P_M5;
            double dn = Bits.bitsTwoComplement(Bits.subset(bits, 40, 16)) * PI * TWO_P_M43;

            // M0 is a signed 32-bit value: bits 24-31 of word 1 followed by bits 8-31 of word 2.
            // concat makes its first argument the high bits, and the value is then scaled by π ×
            // 2^-31.
            double M0 = Bits.bitsTwoComplement(Bits.concat(Bits.subset(bits, 56, 8), Bits.subset(bits, 72, 24))) * PI * TWO_P_M31;

            double Cuc = Bits.bitsTwoComplement(Bits.subset(bits, 104, 16)) * TWO_P_M29;
            // Eccentricity uses the same 8 + 24 split but is read unsigned, so a set top bit does
            // not make it negative; sqrt_a below is built the same way.
            double e = Bits.bitsToULong(Bits.concat(Bits.subset(bits, 120, 8), Bits.subset(bits, 136, 24))) * TWO_P_M33;
            double Cus = Bits.bitsTwoComplement(Bits.subset(bits, 168, 16)) * TWO_P_M29;
            double sqrt_a = Bits.bitsToULong(Bits.concat(Bits.subset(bits, 184, 8), Bits.subset(bits, 200, 24))) * TWO_P_M19;
            double toes = Bits.bitsToUInt(Bits.subset(bits, 232, 16)) * TWO_P_4;//this must equal to the toe
            // This one-bit flag is 0 or 1 and is later cast to long for NavData.
            double Fit_Interval = Bits.bitsToUInt(Bits.subset(bits, 248, 1));
            int[] dataint2 = new int[8];
            temp = new byte[dataint2.Length * 4];
            // The third block, dat[72..103], replaces the bit array again, and the remaining orbit
            // fields come from it.
            Array.Copy(dat, 72, temp, 0, 32);
            for (int i = 0; i < dataint2.Length; i++)
            {
                for (int j = 3; j >= 0; j--)
                {
                    //big-tail
                    bool[] temps = Bits.intToBits(Bits.getUInt(temp[i * 4 + j]), 8);
                    dataint2[i] = (int)(Bits.bitsToUInt(temps));
                    for (int k = 0; k < 8; k++)
                    {
                        bits[i * 8 * 4 + (3 - j) * 8 + k] = temps[k];
                    }
                }

            }
            double Cic = Bits.bitsTwoComplement(Bits.subset(bits, 8, 16)) * TWO_P_M29;
            double Omega = Bits.bitsTwoComplement(Bits.concat(Bits.subset(bits, 24, 8), Bits.subset(bits, 40, 24))) * PI * TWO_P_M31;
            double Cis = Bits.bitsTwoComplement(Bits.subset(bits, 72, 16)) * TWO_P_M29;

            double i0 = Bits.bitsTwoComplement(Bits.concat(Bits.subset(bits, 88, 8), Bits.subset(bits, 104, 24))) * PI * TWO_P_M31;

            double Crc = Bits.bitsTwoComplement(Bits.subset(bits, 136, 16)) * TWO_P_M5;

            double omega0 = Bits.bitsTwoComplement(Bits.concat(Bits.subset(bits, 152, 8), Bits.subset(bits, 168, 24))) * PI * TWO_P_M31;
            // OmegaDot is a single 24-bit signed field, bits 200-223 of this block, scaled by
            // 2^-43 and π.
            double OmegaDot = Bits.bitsTwoComplement(Bits.subset(bits, 200, 24)) * TWO_P_M43 * 3.141592653589793;
            int IODE2 = (int)Bits.bitsToUInt(Bits.subset(bits, 232, 8));
            // IDOT is 14 bits at 240-253; a raw value with all 14 bits set reads as -1.
            double IDOT = Bits.bitsTwoComplement(Bits.subset(bits, 240, 14)) * TWO_P_M43 * 3.141592653589793;
            // toe from the first block goes to lToc and toes from the second to lToe; omega0 is
            // stored in dW and Omega in dOmega.
            oneNav.ulPRN = SVID;
            oneNav.lWeek = week;
            oneNav.iSatHealth = svhealthy;
            oneNav.dSatPrec = svacc;
            oneNav.dIODC = IODC;
            oneNav.dTGD = TGD;
            oneNav.lToc = toe;
            oneNav.dAf0 = af0;
            oneNav.dAf1 = af1;
            oneNav.dAf2 = af2;
            oneNav.iIODE = IODE;
            oneNav.dCrs = Crs;
            oneNav.dDlta_N = dn;
            oneNav.dM0 = M0;
            oneNav.dCuc = Cuc;
            oneNav.dE = e;
            oneNav.dCus = Cus;
            oneNav.dSqr_A = sqrt_a;
            oneNav.lToe = toes;
            oneNav.Fit_Interval = (long)Fit_Interval;
            oneNav.dCic = Cic;
            oneNav.dW = omega0;
            oneNav.dCis = Cis;
            oneNav.dI = i0;
            oneNav.dCrc = Crc;
            oneNav.dOmega = Omega;
            oneNav.dOmegaDot = OmegaDot;
            oneNav.iIODE = IODE2;
            oneNav.dIdot = IDOT;
            return oneNav;
        }

        /// <summary>
        /// Helpers over bool arrays used as bit strings with the most significant bit at index 0,
        /// converting between such arrays, bytes, ints and text.
        /// </summary>
        public class Bits
        {
            #region 位转换
            /// <summary>
            /// Walks from the last element, which has weight 1, to the first, doubling the weight
            /// at each step: {true, false, true} gives 5. An empty array gives 0.
            /// </summary>
            public static long bitsToUInt(bool[] bits)
            {
                long l = 0;
                long num = 1;
                for (int i = bits.Length - 1; i >= 0; i--)
                {
                    if (bits[i])
                        l += num;
                    num *= 2;
                }
                return l;
            }
            /// <summary>
            /// Does the same computation as bitsToUInt; decode uses it for the unsigned 32-bit e
            /// and sqrt_a fields.
            /// </summary>
            public static long bitsToULong(bool[] bits)
            {
                long l = 0;
                long num = 1;
                for (int i = bits.Length - 1; i >= 0; i--)
                {
                    if (bits[i])
                        l += num;
                    num *= 2;
                }
                return l;
            }
            /// <summary>
            /// Writes '1' or '0' for each element in array order, so index 0 is the leftmost
            /// character: {true, false, false} gives "100".
            /// </summary>
            public static string bitsToStr(bool[] b)
            {
                string strs = "";
                for (int i = 0; i < b.Length; i++)
                {
                    strs += (b[i] ? "1" : "0");
                }
                return strs;
            }
            /// <summary>
            /// A set leading bit means negative: the bits are inverted, read unsigned, and the
            /// result is -(value + 1). 11111110 inverts to 00000001, giving -(1 + 1) = -2. The
            /// width is the array length, so each field is sign-extended from its own size, and an
            /// empty array throws on bits[0].
            /// </summary>
            public static long bitsTwoComplement(bool[] bits)
            {
                long l;
                if (!bits[0])
                {
                    l = bitsToUInt(bits);
                }
                else
                {
                    bool[] bools = new bool[bits.Length];
                    for (int i = 0; i < bits.Length; i++)
                    {
                        bools[i] = !bits[i];
                    }
                    l = -1 * (bitsToUInt(bools) + 1);
                }
                return l;
            }
            /// <summary>
            /// Gives eight binary characters for the low eight bits of b, most significant first: 5
            /// gives 00000101.
            /// </summary>
            public static string byteToStr(int b)
            {
                return bitsToStr(rollByteToBits(b));
            }
            /// <summary>
            /// Returns true only when both arrays have the same non-zero length and every position
            /// matches. The loop stores each comparison in flag and stops at the first mismatch.
            /// </summary>
            public static bool compare(bool[] b1, bool[] b2)
            {
                bool flag = (b1.Length != 0 && b1.Length == b2.Length);
                for (int i = 0; flag && i < b1.Length; flag = (b1[i] == b2[i]), i++) ;
                return flag;
            }
            /// <summary>
            /// The result holds b1 and then b2, so b1 supplies the high-order bits when the result
            /// is read as a number.
            /// </summary>
            public static bool[] concat(bool[] b1, bool[] b2)
            {
                bool[] bools = new bool[b1.Length + b2.Length];
                for (int i = 0; i < b1.Length; i++)
                {
                    bools[i] = b1[i];
                }
                for (int i = 0; i < b2.Length; i++)
                {
                    bools[i + b1.Length] = b2[i];
                }
                return bools;
            }
            /// <summary>
            /// Returns a new array with the same contents. An empty input gives null, because
            /// subset rejects a start equal to the length.
            /// </summary>
            public static bool[] copy(bool[] b)
            {
                return subset(b, 0, b.Length);
            }
            /// <summary>
            /// Writes the low length bits of the byte with the least significant bit last: byte 6
            /// with length 4 gives 0110. With a length above 8, the leading entries stay false.
            /// </summary>
            public static bool[] byteToBits(byte b, int length)
            {
                int num = getUInt(b);
                bool[] bools = new bool[length];
                for (int i = 0; i < length; i++)
                {
                    bools[(length - 1) - i] = (num % 2) == 1;
                    num = num / 2;
                }
                return bools;
            }
            /// <summary>
            /// Uses the same layout as byteToBits for an int. decode passes byte values 0-255 with
            /// length 8 and gets each byte's bits most significant first; bits above length are
            /// dropped.
            /// </summary>
            public static bool[] intToBits(int ii, int length)
            {
                bool[] bools = new bool[length];
                for (int i = 0; i < length; i++)
                {
                    bools[(length - 1) - i] = (ii % 2) == 1;
                    ii /= 2;
                }
                return bools;

            }
            /// <summary>
            /// A fixed eight-bit version that fills index 7 first with the lowest bit, so for
            /// non-negative ii it matches intToBits(ii, 8).
            /// </summary>
            public static bool[] rollByteToBits(int ii)
            {
                bool[] bools = new bool[8];
                for (int i = 7; i > -1; i--)
                {
                    bools[i] = (ii % 2) == 1;
                    ii = ii / 2;
                }
                return bools;
            }
            /// <summary>
            /// Copies length entries from start. It returns null instead of throwing when start is
            /// at or past the end or the range runs past it, so callers that pass the result to
            /// bitsToUInt or concat must keep offsets in range. A 256-entry array accepts start 232
            /// with length 22, which ends at 253.
            /// </summary>
            public static bool[] subset(bool[] b, int start, int length)
            {
                bool[] bs;
                if ((start >= b.Length) || ((start + length) > b.Length))
                {
                    bs = null;
                }
                else
                {
                    bs = new bool[length];
                    for (int i = 0; i < length; i++)
                    {
                        bs[i] = b[start + i];
                    }
                }
                return bs;
            }
            /// <summary>
            /// Packs each full group of eight bits into a byte, most significant bit first; bits
            /// past the last multiple of eight are dropped, so 20 bits give 2 bytes.
            /// </summary>
            public static byte[] tobytes(bool[] bits)
            {
                byte[] buffer = new byte[bits.Length / 8];
                int index = 0;
                for (int i = 0; i < (bits.Length / 8); i++)
                {
                    buffer[i] = (byte)bitsToUInt(subset(bits, index, 8));
                    index += 8;
                }
                return buffer;
            }
            /// <summary>
            /// Returns the byte's value, 0 to 255, as an int.
            /// </summary>
            public static int getUInt(byte b)
            {
                if (b < 0)
                {
                    return 0x100 + b;
                }
                return b;
            }
            /// <summary>
            /// A little-endian fold in which the last element ends up most significant: {0x01,
            /// 0x02} gives 0x0201 = 513, and an empty array gives 0.
            /// </summary>
            public static long byteToLong(byte[] l)
            {
                long num = 0;
                for (int i = l.Length - 1; i >= 0; i--)
                {
                    num = num << 8;
                    num = num | getUInt(l[i]);
                }
                return num;
            }
            /// <summary>
            /// Does the same little-endian fold into an int. With more than four bytes, the
            /// highest-index bytes, shifted in first, are pushed out of the 32-bit result.
            /// </summary>
            public static int byteToInt(byte[] l)
            {
                int num = 0;
                for (int i = l.Length - 1; i >= 0; i--)
                {
                    num = num << 8;
                    num = num | getUInt(l[i]);
                }
                return num;
            }
            #endregion
        }
    }

}
