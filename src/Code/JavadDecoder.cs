/*
 * Reassembles a byte stream of messages and turns them into observation epochs and GPS
 * ephemerides. Each message is a two-letter id, three uppercase hex digits giving the body length,
 * and a body whose last byte is a rolling checksum. ParseByteArray appends bytes to a fixed
 * 6000-byte buffer and calls decode, which finds a header, waits until the whole body is present,
 * lets ParseBody verify and interpret it, and then shifts the remaining bytes to the front. Within
 * an epoch, GT sets the time, SI lists the satellites, and PC, P2, RC, R1 and R2 each fill one
 * value per satellite in the SI order; the finished epoch is stored only when the next SI arrives,
 * and GE bodies become NavData entries. Callers check the public flags and drain the lists with
 * the Get methods, which reset those flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GPSData;
using System.Windows.Forms;

namespace Code
{
    public class JavadDecoder
    {
        /// <summary>
        /// This bound is used twice: an SI body may list at most this many satellites, and a listed
        /// PRN of this value or higher becomes 0. Because the field is public and static, a change
        /// affects every instance.
        /// </summary>
        public static  int TotalSatNum = 67;
        /// <summary>
        /// _datalength counts the valid bytes at the front of _data. A parsed message and every
        /// byte before it are removed by shifting the rest down to offset 0.
        /// </summary>
        int _datalength;
        /// <summary>
        /// decode sets _MsgLength from the header and ParseBody reads it, so ParseBody is only
        /// meaningful right after decode has parsed the header at index.
        /// </summary>
        int _MsgLength;
        byte[] _data = new byte[6000];
        /// <summary>
        /// _bIs_1004Finished becomes true when an epoch is stored and _bIs_1019Finished when an
        /// ephemeris is stored; each Get method resets its own flag.
        /// </summary>
        public bool _bIs_1004Finished;
        public bool _bIs_1019Finished;
        public bool _bIs_POSBLHFinished = false;

        List<double[]> PosBLHlist = new List<double[]>();
        List<EpochObserv> GNSSObservs = new List<EpochObserv>();
        List<NavData> GPSNavs = new List<NavData>();
        /// <summary>
        /// This is the epoch being filled. SI replaces its satellite list, the per-satellite
        /// messages write into that list, and it is handed to an EpochObserv when the next SI
        /// arrives.
        /// </summary>
        Observ oneObserv = new Observ();

        public JavadDecoder()
        {
            
        }
        /// <summary>
        /// Returns the stored epochs and empties the list, so each epoch is returned once.
        /// </summary>
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] epData = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            _bIs_1004Finished = false;
            return epData;
        }
        public NavData[] GetGPSNdatas()
        {
            NavData[] nData = GPSNavs.ToArray();
            GPSNavs.Clear();
            _bIs_1019Finished = false;
            return nData;
        }

        

        /// <summary>
        /// Returns a copy of the list, then clears the list and its flag.
        /// </summary>
        public List<double[]> GetStationBLH()
        {
            List<double[]> posblhlist = new List<double[]>(PosBLHlist);
            PosBLHlist.Clear();
            _bIs_POSBLHFinished = false;
            return posblhlist;
        }

        /// <summary>
        /// Appends length bytes from ReadByts[start..] one at a time. When the buffer is full,
        /// decode runs first; if the buffer is still full afterwards, bytes 5000-5999 are moved to
        /// the front and scanning restarts there, and older unparsed bytes are discarded.
        /// </summary>
        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            for (int i = 0; i < length; i++)
            {
                if (_datalength >= _data.Length)
                {
                    decode();
                    if (_datalength >= _data.Length)
                    {
                        Array.Copy(_data, _datalength - 1000, _data, 0, 1000);
                        _datalength = 1000;
                        stindex = 0;
                    }
                }
                _data[_datalength] = ReadByts[start + i];
                _datalength++;
            }
            // Above 4800 bytes, the newest 1000 bytes are moved to the front and older ones dropped.
            if (_datalength > 4800)
                decode();
            if (_datalength > 4800)
            {
                // With 5200 bytes, bytes 4200-5199 are moved to 0-999.
                int keepFrom = _datalength - 1000;
                for (int i = 0; i < 1000; i++)
                {
                    _data[i] = _data[keepFrom + i];
                    _datalength = 1000;
                    stindex = 0;
                }
            }

            // A final pass parses the complete messages from this call before returning.
            decode();
        }


        /// <summary>
        /// stindex is where the next decode scan starts. Each rejected position moves it one byte
        /// further, so bytes already found not to start a message are not scanned again; it resets
        /// to 0 whenever the buffer is shifted.
        /// </summary>
        int stindex;
        /// <summary>
        /// index is a field rather than a loop local because ParseBody reads the header and body at
        /// _data[index].
        /// </summary>
        int index;
        /// <summary>
        /// This becomes true after the first valid SI; until then an SI only sets up the satellite
        /// list and stores no epoch.
        /// </summary>
        bool blSIReaded = false;
        /// <summary>
        /// The loop stops 8 bytes before the end of the valid data so the five header bytes can be
        /// read. A body is parsed only when index + 5 + _MsgLength bytes are present; otherwise the
        /// scan stops and resumes at the same header on the next call.
        /// </summary>
        void decode()
        {
            for (index = stindex; index < _datalength - 8; index++)
            {
                // Only these twelve ids start a message; any other byte pair is passed over one
                // byte at a time.
                if ((_data[index] == 'G' && _data[index + 1] == 'A') ||
                    (_data[index] == 'G' && _data[index + 1] == 'T') ||
                    (_data[index] == 'I' && _data[index + 1] == 'O') ||
                    (_data[index] == 'P' && _data[index + 1] == 'G') ||
                    (_data[index] == 'G' && _data[index + 1] == 'E') ||
                    (_data[index] == 'S' && _data[index + 1] == 'I') ||
                    (_data[index] == 'P' && _data[index + 1] == 'C') ||
                    (_data[index] == 'P' && _data[index + 1] == '1') ||
                    (_data[index] == 'P' && _data[index + 1] == '2') ||
                    (_data[index] == 'R' && _data[index + 1] == 'C') ||
                    (_data[index] == 'R' && _data[index + 1] == '1') ||
                    (_data[index] == 'R' && _data[index + 1] == '2'))
                {
                    byte b1 = _data[index + 2];
                    byte b2 = _data[index + 3];
                    byte b3 = _data[index + 4];
                    // The length digits must be 0-9 or uppercase A-F, so lowercase hex is rejected
                    // at this step.
                    if ((b1 >= '0' && b1 <= '9') || (b1 >= 'A' && b1 <= 'F'))
                        if ((b2 >= '0' && b2 <= '9') || (b2 >= 'A' && b2 <= 'F'))
                            if ((b3 >= '0' && b3 <= '9') || (b3 >= 'A' && b3 <= 'F'))
                            {
                                // "01A" parses as hex to 26, so the body is the 26 bytes after the
                                // header.
                                string lenstr = Encoding.ASCII.GetString(_data, index + 2, 3);
                                if (!int.TryParse(lenstr, System.Globalization.NumberStyles.HexNumber, null, out _MsgLength))
                                { stindex = index + 1; continue; }
                            }
                            else
                            { stindex = index + 1; continue; }
                        else
                        { stindex = index + 1; continue; }
                    else
                    { stindex = index + 1; continue; }

                    // The body is incomplete. stindex already equals index at this point, so the
                    // next call reads this header again.
                    if (_datalength < index + 5 + _MsgLength)
                    {
                        break;
                    }
                    if (ParseBody())
                    {
                        // start is the first byte after the body, and everything from it on is
                        // copied down to offset 0.
                        int start = index + 5 + _MsgLength;//MsgLength + CS
                        for (int j = 0; j < _datalength - start; j++)
                        {
                            _data[j] = _data[start + j];
                        }
                        _datalength -= start;
                        stindex = 0;
                        if (_datalength <= 8) break;
                        // Setting index to -1 lets the loop's increment restart the scan at offset
                        // 0 of the shifted buffer.
                        index = stindex - 1;
                    }
                    else
                    {
                        // The checksum failed, so the two letters are treated as ordinary data and
                        // the scan continues from the next byte.
                        stindex = index + 1;
                    }
                }
                else
                {
                    stindex = index + 1;
                }
            }
        }

        /// <summary>
        /// Verifies the checksum of the message at index and, if it holds, updates state according
        /// to the id. It returns false on a checksum failure or on a GT body that is too short or
        /// out of range. Otherwise it returns true, including for ids with no handling and GE
        /// bodies too short to read, and decode then drops those as consumed.
        /// </summary>
        bool ParseBody()
        {

            byte b1 = _data[index];
            byte b2 = _data[index + 1];
            byte b3 = _data[index + 2];
            byte b4 = _data[index + 3];
            byte b5 = _data[index + 4];
            int l;
            byte[] data = new byte[_MsgLength];
            Array.Copy(_data, index + 5, data, 0, _MsgLength);
            // The sum covers the five header bytes and the whole body, checksum byte included. The
            // result is 0 exactly when the last body byte equals the rolled sum of all earlier
            // bytes.
            ushort m = bCheckSumForJavad(b1, b2, b3, b4, b5, data, _MsgLength);

            if (m == 0)
            {
                switch (b1)
                {
                    case (byte)'G':
                        switch (b2)
                        {
                            case (byte)'A'://
                                break;
                            case (byte)'T':
                                if (data.Length < 4) return false;
                                // GT carries milliseconds of the week as an unsigned 32-bit value;
                                // values of 604800000 (7 × 86400 × 1000) or more are rejected.
                                double tow = BitConverter.ToUInt32(data, 0);//当前历元GPS周内秒,毫秒的单位，转化为以秒为单位
                                if (tow >= 0 && tow < 604800000)
                                {
                                    tow /= 1000;
                                    // The week is set to 0 here, and only the seconds of the week
                                    // come from GT.
                                    oneObserv.Gpstime = new GPStime(0, tow);
                                }
                                else return false;
                                break;
                            case (byte)'E'://ok
                                // Bodies under 122 bytes are ignored but still count as parsed;
                                // 122 bytes is where the last field read, Cis at offsets 118-121,
                                // ends.
                                if (data.Length < 122) break;
                                int navPrn = (int)data[0];
                                // PRN byte 0 is stored as 32.
                                if(navPrn ==0)
                                {
                                    navPrn = 32;
                                }
                                double toc = BitConverter.ToUInt32(data, 8);
                                int health = (int)data[13];
                                int pWeek = BitConverter.ToUInt16(data, 14);
                                // Week values under 800 have 1024 added, so 500 becomes 1524.
                                if(pWeek <800)
                                {
                                    pWeek +=1024;
                                }
                                double tgd = BitConverter.ToSingle(data, 16);
                                double Af2 = BitConverter.ToSingle(data, 20);
                                double Af1 = BitConverter.ToSingle(data, 24);
                                double Af0 = BitConverter.ToSingle(data, 28);
                                double toe = BitConverter.ToInt32(data, 32);
                                double sqrt_A = BitConverter.ToDouble(data, 38);
                                double e = BitConverter.ToDouble(data, 46);
                                // M0, Omega, i0, omega0 and the three rate terms are multiplied by
                                // π; the other fields are stored as read.
                                double m0 = BitConverter.ToDouble(data, 54) * Math.PI;
                                double Omega = BitConverter.ToDouble(data, 62) * Math.PI;
                                double i0 = BitConverter.ToDouble(data, 70) * Math.PI;
                                double omega0 = BitConverter.ToDouble(data, 78) * Math.PI;
                                double dn = BitConverter.ToSingle(data, 86) * Math.PI;
                                double dotomega = BitConverter.ToSingle(data, 90) * Math.PI;
                                double doti = BitConverter.ToSingle(data, 94) * Math.PI;
                                double Crc = BitConverter.ToSingle(data, 98);
                                double Crs = BitConverter.ToSingle(data, 102);
                                double Cuc = BitConverter.ToSingle(data, 106);
                                double Cus = BitConverter.ToSingle(data, 110);
                                double Cic = BitConverter.ToSingle(data, 114);
                                double Cis = BitConverter.ToSingle(data, 118);

                                NavData oneNav = new NavData();
                                oneNav.ulPRN = (ulong)navPrn;
                                oneNav.lToc = toc;
                                oneNav.lWeek = pWeek;
                                oneNav.dAf0 = Af0;
                                oneNav.dAf1 = Af1;
                                oneNav.dAf2 = Af2;
                                oneNav.dCrs = Crs;
                                oneNav.dDlta_N = dn;
                                oneNav.dM0 = m0;
                                oneNav.dCuc = Cuc;
                                oneNav.dE = e;
                                oneNav.dCus = Cus;
                                oneNav.dSqr_A = sqrt_A;
                                oneNav.lToe = toe;
                                oneNav.dCic = Cic;
                                oneNav.dOmega = Omega;
                                oneNav.dCis = Cis;
                                oneNav.dI = i0;
                                oneNav.dCrc = Crc;
                                oneNav.dW = omega0;
                                oneNav.dOmegaDot = dotomega;
                                oneNav.dIdot = doti;
                                oneNav.ulRefWeek = (ulong)pWeek;
                                oneNav.dCrc = Crc;
                                oneNav.dTGD = tgd;
                                oneNav.iSatHealth = health;
                                // referenceTime pairs the adjusted week with toe.
                                oneNav.referenceTime = new GPStime((int)oneNav.ulRefWeek, oneNav.lToe);
                                GPSNavs.Add(oneNav);
                                _bIs_1019Finished = true;
                                break;
                        }
                        break;
                    case (byte)'P':
                        switch (b2)
                        {
                            case (byte)'1':
                                break;
                            case (byte)'G':
                                break;
                            case (byte)'C':
                                // PC bodies are packed 8-byte doubles, one per satellite in the SI
                                // order. The loop stops at obsnum or when no full double remains,
                                // so 3 satellites with a 25-byte body give 3 values.
                                for (l = 0; l < oneObserv.obsnum && (l + 1) * 8 <= data.Length; l++)
                                {
                                    oneObserv.GpsObsevN[l].L1 = BitConverter.ToDouble(data, l * 8);
                                }
                                break;
                            case (byte)'2':
                                for (l = 0; l < oneObserv.obsnum && (l + 1) * 8 <= data.Length; l++)
                                {
                                    oneObserv.GpsObsevN[l].L2 = BitConverter.ToDouble(data, l * 8);
                                }
                                break;
                        }
                        break;
                    case (byte)'R':
                        switch (b2)
                        {
                            case (byte)'C':
                                for (l = 0; l < oneObserv.obsnum && (l + 1) * 8 <= data.Length; l++)
                                {
                                    // The RC, R1 and R2 doubles are multiplied by 2.99792458e+08
                                    // before they are stored in C1, P1 and P2.
                                    oneObserv.GpsObsevN[l].C1 = (BitConverter.ToDouble(data, l * 8)) * 2.99792458e+08;
                                }
                                break;
                            case (byte)'1':
                                for (l = 0; l < oneObserv.obsnum && (l + 1) * 8 <= data.Length; l++)
                                {
                                    oneObserv.GpsObsevN[l].P1 = (BitConverter.ToDouble(data, l * 8)) * 2.99792458e+08;
                                }
                                break;
                            
                            case (byte)'2':
                                for (l = 0; l < oneObserv.obsnum && (l + 1) * 8 <= data.Length; l++)
                                {
                                    oneObserv.GpsObsevN[l].P2 = (BitConverter.ToDouble(data, l * 8)) * 2.99792458e+08;
                                }
                                break;

                        }
                        break;
                    case (byte)'S':
                        switch (b2)
                        {
                            case (byte)'I':
                                // An SI body is one PRN byte per satellite plus the checksum byte,
                                // so a 6-byte body lists 5 satellites; lists longer than
                                // TotalSatNum are skipped entirely.
                                if (_MsgLength - 1 <= TotalSatNum)//SI
                                {
                                    // An epoch is stored only when a previous SI was read, the
                                    // time is not below -0.5 and the satellite list is not empty.
                                    if (blSIReaded && oneObserv.Gpstime.Second >= -0.5 && oneObserv.GpsObsevN.Length > 0)
                                    {
                                        EpochObserv epoch = new EpochObserv();
                                        // The Observ instance is stored, and a new one, holding
                                        // the same time, is filled for the next epoch.
                                        oneObserv.GpsObsevN = Array.FindAll(oneObserv.GpsObsevN, o => o.Prn != 0);
                                        oneObserv.obsnum = oneObserv.GpsObsevN.Length;
                                        epoch.Gps = oneObserv;
                                        epoch.EpochTime = oneObserv.Gpstime;
                                        GNSSObservs.Add(epoch);
                                        _bIs_1004Finished = true;
                                        oneObserv = new Observ();
                                        oneObserv.Gpstime = epoch.EpochTime;
                                    }
                                    int satnum = _MsgLength - 1;

                                    List<GpsObsev> newObsev = new List<GpsObsev>();
                                    for (int j = 0; j < satnum; j++)
                                    {
                                        GpsObsev tmp = new GpsObsev();
                                        tmp.Prn = (int)data[j];
                                        // An out-of-range PRN keeps its slot as PRN 0, so the
                                        // values of the other satellites stay in theirs; it is
                                        // dropped when the epoch is stored.
                                        if (tmp.Prn < 0 || tmp.Prn >= TotalSatNum)
                                        {
                                            tmp.Prn = 0;
                                        }
                                        newObsev.Add(tmp);
                                    }
                                    oneObserv.GpsObsevN = newObsev.ToArray();
                                    oneObserv.obsnum = oneObserv.GpsObsevN.Length;
                                    
                                    blSIReaded = true;
                                }
                                break;
                        }
                        break;
                    case (byte)'H':
                        break;
                    case (byte)'I':
                        break;
                    case (byte)'Q':
                        break;
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Rolls an 8-bit sum: each byte is XORed into the sum after the sum is rotated left by 2
        /// bits. The two id letters and three length digits come first, then Count bytes of buf,
        /// and the final sum is rotated once more before it is returned. Count must not exceed
        /// buf.Length.
        /// </summary>
        public static ushort bCheckSumForJavad(byte cA, byte cB, byte b1, byte b2, byte b3, byte[] buf, int Count)
        {
            byte datasum = 0;
            datasum = (byte)(ROT_LEFT(datasum) ^ cA);
            datasum = (byte)(ROT_LEFT(datasum) ^ cB);
            datasum = (byte)(ROT_LEFT(datasum) ^ b1);
            datasum = (byte)(ROT_LEFT(datasum) ^ b2);
            datasum = (byte)(ROT_LEFT(datasum) ^ b3);

            int pos = 0;
            while (Count-- != 0)
            {
                datasum = (byte)(ROT_LEFT(datasum) ^ buf[pos]);
                pos++;
            }
            byte h = ROT_LEFT(datasum);
            return (ushort)h;
        }

        /// <summary>
        /// rShift is computed once, when the static fields initialise, from bits and lShift
        /// declared above it; a later change to lShift does not update it.
        /// </summary>
        public static int bits = 8;
        public static int lShift = 2;
        public static int rShift = bits - lShift;
        /// <summary>
        /// Rotates the byte left by lShift bits: 0x81 gives 0x06, with the top two bits wrapping to
        /// the bottom.
        /// </summary>
        public static byte ROT_LEFT(byte val)
        {
            return (byte)((val << lShift) | (val >> rShift));
        }
        /// <summary>
        /// Sign-extends a byte held in the low half of the word: if bit 7 is set, the upper byte is
        /// filled with ones, so 0x0080 becomes 0xFF80; otherwise the word is unchanged.
        /// </summary>
        public static void MACRO_SET_UPPER(ref ushort word_to_set)
        {
            if ((word_to_set & 0x80) != 0)
            {
                word_to_set = (ushort)(word_to_set | 0xFF00);
            }
        }
        /// <summary>
        /// Builds a 16-bit word with hex_ephemeris[w1, b1] as the high byte and hex_ephemeris[w2,
        /// b2] as the low byte.
        /// </summary>
        public static void MACRO_MAKE_EPH_WORD(ref ushort e_wd, int w1, int b1, int w2, int b2, byte[,] hex_ephemeris)
        {
            e_wd = (ushort)((hex_ephemeris[w1, b1] << 8) | hex_ephemeris[w2, b2]);
        }


    }
}
