/*
 * Packs values most-significant bit first into a fixed 512-byte buffer. Length counts the bytes
 * written, including a trailing byte that is only partly filled. ExtraBits counts the bits already
 * used in that byte; the next PutBits takes it back with UnPut and fills it further.
 */
using System;

namespace Code
{
    public class Bits
    {
        public int Length = 0;
        public int ExtraBits = 0;

        public byte[] Data = new byte[512];

        public void PutString(String str)
        {
            char[] cs = str.ToCharArray();
            for (int i = 0; i < cs.Length; ++i)
            {
                PutBits(cs[i], 8);
            }
        }

        public void PutSignBit(long value, int bits)
        {
            if (value > 0)
            {
                PutBits(value, bits);
            }
            else
            {
                PutBits(1, 1);
                PutBits(-value, bits - 1);
            }
        }

        public void PutBits(long value, int bits)
        {
            ulong vs = (ulong)value;
            vs <<= (64 - bits);

            if (ExtraBits > 0)
            {
                // A pending partial byte is taken back and placed above the new bits. For example,
                // with ExtraBits 3, PutBits(5,4) rewrites that one byte and leaves ExtraBits at 7.
                vs = (vs >> ExtraBits) | ((ulong)UnPut() << 56);
            }

            int nbits = bits + ExtraBits;
            for (; nbits >= 8; nbits -= 8)
            {
                byte v = (byte)(vs >> 56);
                Put(v);
                vs <<= 8;
            }

            ExtraBits = nbits;
            if (ExtraBits > 0)
                Put((byte)(vs >> 56));
        }

        public void Put(byte v)
        {
            // There is no bounds check, so writing past byte 512 throws IndexOutOfRangeException.
            Data[Length] = v;
            ++Length;
        }

        public byte UnPut()
        {
            --Length;
            return Data[Length];
        }

        public byte[] GetEncode()
        {
            byte[] ds = new byte[Length];
            System.Array.Copy(Data, 0, ds, 0, Length);

            return ds;
        }
    }
}
