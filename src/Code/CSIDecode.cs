/*
 * Decodes a binary byte stream from a receiver serial port into ionosphere/UTC coefficient
 * records, per-epoch observation records and ephemeris records. Bytes collect in one fixed
 * 6000-byte buffer through ParseByte or ParseByteArray, and each call runs decode, which scans for
 * "$BIN" headers, waits until a whole frame is buffered and then calls ParseBody. decode and
 * ParseBody share the index field, so ParseBody always reads the frame that decode has just found.
 * ParseBody checks a byte-sum checksum, decodes the payload by message ID, appends a record to a
 * list and sets a matching flag. Callers poll the flags and then call the Get methods, which hand
 * over the records and reset the flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;
using System.Windows.Forms;

namespace Code
{
    /// <summary>
    /// 导航星历数据解码类
    /// </summary>
    public class CSIDecode
    {
        /// <summary>
        /// Receive buffer; frames are always moved to start at 0 once one is consumed, and trimming
        /// keeps the fill level at or below 4801 bytes.
        /// </summary>
        private byte[] _data = new byte[6000];

        /// <summary>
        /// Count of valid bytes in _data, and the next write position in it.
        /// </summary>
        private int _datalength = 0;
        private int _MsgLength = 0;
        /// <summary>
        /// Pending decoded records; each list grows until its Get method takes and clears it.
        /// </summary>
        private List<NFileHeader> IONs = new List<NFileHeader>();
        private List<GPSData.EpochObserv> GNSSObservs = new List<GPSData.EpochObserv>();
        private List<GPSData.NavData> GPSNavs = new List<GPSData.NavData>();
        private List<GPSData.GLONav> GLONavs = new List<GPSData.GLONav>();

        public int StationID = 0;
        /// <summary>
        /// Each flag is set when ParseBody adds a record to the matching list, and cleared only by
        /// that list's Get method. The 1004 flag is raised by the observation packet and the 1019
        /// flag by the ephemeris packet.
        /// </summary>
        public bool _bIs_1004Finished = false;
        public bool _bIs_1012Finished = false;
        public bool _bIs_1019Finished = false;
        public bool _bIs_1020Finished = false;
        public bool _bIs_1005Finished = false;
        public bool _bIs_ION_Finished = false;

        // 通过这个函数获取GPS 和ion 
        #region ---- 设置及获取解码信息 ----
        public NFileHeader[] GetIONdatas()
        {
            // Each Get method copies the list, empties it and clears its flag, so a record is
            // handed out once; a second call without new frames returns an empty array.
            NFileHeader[] temp = IONs.ToArray();
            IONs.Clear();
            _bIs_ION_Finished = false;
            return temp;
        }
        public GPSData.EpochObserv[] GetGNSSEpochdatas()
        {
            GPSData.EpochObserv[] temp = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            _bIs_1004Finished = false;
            return temp;
        }
        public GPSData.NavData[] GetGPSNdatas()
        {
            GPSData.NavData[] temp = GPSNavs.ToArray();
            GPSNavs.Clear();
            _bIs_1019Finished = false;
            return temp;
        }
        public GPSData.GLONav[] GetGLONdatas()
        {
            GPSData.GLONav[] temp = GLONavs.ToArray();
            GLONavs.Clear();
            _bIs_1020Finished = false;
            return temp;
        }
        #endregion

        /// <summary>
        /// stindex is where the next decode pass starts scanning: the first byte not yet ruled out
        /// as a header. index is the scan position that ParseBody reads.
        /// </summary>
        int stindex;
        int index;

        /// <summary>
        /// 从接收机端串口读出来的数据解析到在文件数据集里面
        /// </summary>
        public void ParseByte(byte ReadByt)
        {
            _data[_datalength] = ReadByt;
            _datalength++;

            // Once more than 4800 bytes are buffered without a full frame, only the newest 1000
            // bytes are kept and moved to the front, and scanning restarts at 0.
            // This keeps writes inside the 6000-byte array.
            if (_datalength > 4800)
            {
                int keepFrom = _datalength - 1000;
                for (int i = 0; i < 1000; i++)
                {
                    _data[i] = _data[keepFrom + i];
                    // keepFrom is computed before the loop, so resetting _datalength on the first
                    // pass does not move the source of the later copies.
                    _datalength = 1000;
                    stindex = 0;
                }
            }
            decode();
        }

        /// <summary>
        /// Appends length bytes from ReadByts starting at start, decoding as it goes so that a
        /// large input cannot push writes past the buffer end.
        /// </summary>
        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            for (int i = 0; i < length; i++)
            {
                _data[_datalength] = ReadByts[start + i];
                _datalength++;
                // Complete frames are consumed before any trimming, so a frame that is already
                // whole is not thrown away by the trim below.
                if (_datalength > 4800)
                    decode();
                // Still over 4800 means no complete frame could be taken out; keep only the newest
                // 1000 bytes, as in ParseByte.
                if (_datalength > 4800)
                {
                    int keepFrom = _datalength - 1000;
                    for (int j = 0; j < 1000; j++)
                    {
                        _data[j] = _data[keepFrom + j];
                        _datalength = 1000;
                        stindex = 0;
                    }
                }
            }
            decode();
        }
        
        /// <summary>
        /// Frame layout as read here: "$BIN", a 16-bit ID at +4, a 16-bit payload length at +6, the
        /// payload at +8, then 4 trailing bytes whose first two hold the checksum. For example,
        /// length 300 gives a 312-byte frame.
        /// </summary>
        private void decode()
        {
            index = stindex;    //索引 从上次结束开始 
            // The bound keeps the 8 header bytes readable before the magic is tested.
            while (index < (_datalength - 8))
            {
                if (_data[index] == '$' && _data[index + 1] == 'B' && _data[index + 2] == 'I' && _data[index + 3] == 'N')
                {
                    UInt16 HKtag = BitConverter.ToUInt16(_data, index + 4);
                    _MsgLength = BitConverter.ToUInt16(_data, index + 6);
                    // A length that could never fit in the 6000-byte buffer cannot belong to a
                    // real frame, so this position is treated as a false header match.
                    if (8 + _MsgLength + 4 > _data.Length)
                    {
                        stindex = index + 1;
                        index++;
                        continue;
                    }
                    // The frame is incomplete; stindex is left at this header, so the next call
                    // resumes here once more bytes arrive.
                    if ((_datalength) < (index + 8 + _MsgLength + 4))
                        break;

                    // A frame with a good checksum is consumed whatever its ID. Unknown IDs, and
                    // payloads shorter than a case needs, yield no record.
                    if (ParseBody())
                    {
                        // The shift starts from the frame end, so the frame and any garbage bytes
                        // before it are dropped together.
                        int datindex = index + 8 + _MsgLength + 4;
                        for (int i = 0; i < (_datalength - datindex); i++)
                        {
                            _data[i] = _data[datindex + i];
                        }

                        // For example, 500 buffered bytes with a 312-byte frame at index 10 leave
                        // 500 - 322 = 178 bytes.
                        _datalength -= datindex;
                        stindex = 0;
                        if (_datalength <= 8)
                            break;

                        // Set to -1 because the index++ at the end of the loop brings scanning
                        // back to 0.
                        index = stindex - 1;// 因为index++ 所以变为区heind-1;表示从head 开始      
                    }
                    else
                    {
                        // A bad checksum means this was not a real frame start, so scanning goes
                        // on from the next byte.
                        stindex = index + 1;
                    }
                }
                else
                {
                    stindex = index + 1;
                }
                index++;
            }
        }
        /// <summary>
        /// Decodes the frame whose header is at index, appends at most one record and returns
        /// whether the checksum matched.
        /// </summary>
        private bool ParseBody()
        {
            ushort nID = BitConverter.ToUInt16(_data, index + 4);
            ushort nMsglength = BitConverter.ToUInt16(_data, index + 6);
            // The checksum is the 16-bit value stored just after the payload.
            ushort nCheck = BitConverter.ToUInt16(_data, index + 8 + nMsglength);

            byte[] data = new byte[nMsglength];
            Array.Copy(_data, index + 8, data, 0, nMsglength);
            //检验
            int checkSum = CSIcheckSum(data);
            // The int byte sum is compared with the 16-bit stored value.
            if (checkSum == nCheck)
            {//检验OK
                switch (nID)
                {
                    case (int)HKPackID_def.BDS_D1_ION:
                    {
                            // 86 bytes = ten 8-byte doubles, a 4-byte time value and a 2-byte
                            // week.
                            if (data.Length < 86)
                                break;
                            double ION_A0 = BitConverter.ToDouble(data, 0);
                            double ION_A1 = BitConverter.ToDouble(data,  8);
                            double ION_A2 = BitConverter.ToDouble(data, 16);
                            double ION_A3 = BitConverter.ToDouble(data, 24);

                            double ION_B0 = BitConverter.ToDouble(data, 32);
                            double ION_B1 = BitConverter.ToDouble(data, 40);
                            double ION_B2 = BitConverter.ToDouble(data, 48);
                            double ION_B3 = BitConverter.ToDouble(data, 56);

                            double UTC_A0 = BitConverter.ToDouble(data, 64);
                            double UTC_A1 = BitConverter.ToDouble(data, 72);

                            UInt64 UTC_T = BitConverter.ToUInt32(data, 80);
                            UInt16 UTC_WN = BitConverter.ToUInt16(data, 84);
                            NFileHeader temp = new NFileHeader();
                            temp.A0 = ION_A0;
                            temp.A1 = ION_A1;
                            temp.A2 = ION_A2;
                            temp.A3 = ION_A3;
                            temp.B0 = ION_B0;
                            temp.B1 = ION_B1;
                            temp.B2 = ION_B2;
                            temp.B3 = ION_B3;

                            temp.UTC_A0 = UTC_A0;
                            temp.UTC_A1 = UTC_A1;
                            temp.UTC_T = UTC_T;
                            temp.UTC_W = UTC_WN;

                            IONs.Add(temp);
                            _bIs_ION_Finished = true;
                        }
                        break;
                    case (int)HKPackID_def.BD2_B1I_OBSVM:
                        {
                            // The payload holds 12 channel slots of 24 bytes after a 12-byte
                            // header: week at offset 2 and seconds as a double at offset 4.
                            if (data.Length < 12 + 12 * 24)
                                break;
                            UInt16 wrefweek = BitConverter.ToUInt16(data, 2);
                            double wHOWsec = BitConverter.ToDouble(data, 4);
                            // Rounds down to whole seconds after a tiny nudge, so 345599.9999995
                            // becomes 345600 and not 345599.
                            wHOWsec = (Int64)(wHOWsec + 0.000001);
                            List<GpsObsev> GPSObservs = new List<GpsObsev>();
                            GPSObservs.Clear();
                            for (int i = 0; i < 12; i++)
                            {
                                Byte fID = data[12 + i * 24];
                                //进来以后 保存
                                if (fID > 0 && fID <= 32)
                                {
                                    // The raw SNR byte n becomes 10·log10(0.8192·n) cut to an int
                                    // below; for example, n = 100 gives log10(81.92) ≈ 1.913, so
                                    // 19.
                                    int nSNR = data[12 + i * 24 + 1];
                                    Byte multiFlag = data[12 + i * 24 + 5];

                                    double prarng = BitConverter.ToDouble(data, 12 + i * 24 + 8);
                                    double adr = BitConverter.ToDouble(data, 12 + i * 24 + 16) / 0.190293672798365;
                                    double adrrollCN = 0;

                                    //换算成 载噪比，单位， dB-Hz 
                                    nSNR = (int)(10 * Math.Log(0.8192 * nSNR) / Math.Log(10));//Log10(x)=Lnx/Ln10

                                    GpsObsev GO = new GpsObsev();

                                    GO.Prn = fID;
                                    GO.L1 = adr;
                                    GO.S1 = nSNR;
                                    GO.C1 = prarng;
                                    GO.D1 = adrrollCN;

                                    GPSObservs.Add(GO);
                                }
                            }

                            GPSData.Observ GPSO = new GPSData.Observ();
                            GPSO.Gpstime = new GPSData.GPStime((int)wrefweek, wHOWsec);
                            GPSO.GpsObsevN = GPSObservs.ToArray();
                            GPSO.obsnum = GPSO.GpsObsevN.Length;
                            // An epoch with no usable slot is dropped, and the flag stays as it
                            // was.
                            if (GPSO.GpsObsevN.Length > 0)
                            {
                                GPSData.EpochObserv Epoch = new GPSData.EpochObserv();
                                Epoch.Gps = GPSO;
                                Epoch.EpochTime = GPSO.Gpstime;
                                GNSSObservs.Add(Epoch);
                                _bIs_1004Finished = true;
                            }
                            break;
                        }
                    case (int)HKPackID_def.BD2_B1I_RAWEPH_all:
                        {
                            // The ephemeris fields sit at bit offset 6 inside little-endian words
                            // and are pulled out with masks, shifts and Change, then scaled by
                            // powers of two, some also multiplied by π.
                            if (data.Length < 127)
                                break;
                            UInt16 ulPRN = BitConverter.ToUInt16(data, 0);

                            // The week is bits 4–13 of the word at offset 18. Values below 700 get
                            // 1024 added, and 1024 more is always added; for example, 100 becomes
                            // 2148.
                            UInt16 weekWord = BitConverter.ToUInt16(data, 18);
                            int week = (weekWord & 0x3FF0) >> 4;
                            if (week < 700)
                                week += 1024;
                            week += 1024;

                            // Change length 1 gives a signed 8-bit field; length 2 gives a signed
                            // 16-bit field spread over three bytes.
                            double SVclock_drift_rate = Change(data, 36 + 6, 1);
                            double af2 = SVclock_drift_rate / Math.Pow(2, 55);

                            int SVclock_drift = Change(data, 40, 2);
                            double af1 =SVclock_drift / Math.Pow(2, 43);

                            // Sign-and-high part: the low 6 bits of byte 47 are shifted up 2 as an
                            // sbyte, so multiplying by 16384 gives a signed multiple of 65536.
                            // tmpLo supplies the low 16 bits.
                            sbyte  Sig = (sbyte)data[42 + 5];
                            UInt16 tmpLo = BitConverter.ToUInt16(data, 42 + 3);

                            Sig = (sbyte)(Sig & 0x3F);
                            Sig = (sbyte)(Sig << 2);
                            double af0 = Sig * 256 * 64 + tmpLo;
                            af0 /= Math.Pow(2, 31);

                            //读出大端的Hex 2入20出
                            tmpLo = BitConverter.ToUInt16(data, 58);
                            // IODE is bits 6–13 of the word at offset 58, unsigned, 0..255.
                            tmpLo = (UInt16)((tmpLo & 0x3FC0) >> 6);
                            double IODE = tmpLo;

                            int Crs = Change(data, 56, 2);
                            double crs =Crs / Math.Pow(2.0, (5));

                            int nDelta_n = Change(data, 61, 2);
                            double nDeltan =  nDelta_n / Math.Pow(2.0, (43)) * Math.PI;

                            int m0sig = Change(data, 60, 1);
                            int m0 = m0sig << 24;
                            int m0all = Change(data, 64, 3);

                            // The signed byte shifted to bits 24–31, plus the unsigned 24-bit
                            // part, makes a signed 32-bit value. The same pattern serves e, Ω0, i0
                            // and ω.
                            double M0 = (m0 + m0all) / Math.Pow(2, (31)) * Math.PI;

                            int nCuc = Change(data, 69, 2);
                            double cuc = nCuc / Math.Pow(2.0, (29));

                            int E0sig = Change(data, 68, 1);
                            int E0 = E0sig << 24;
                            int E0all = Change(data, 72, 3);
                            double E = (E0 + E0all) / Math.Pow(2, (33));

                            int nCus = Change(data, 77, 2);
                            double cus = nCus / Math.Pow(2, (29));

                            // The high 8 bits of the square-root value stay unsigned, so the
                            // combined 32-bit value is never negative.
                            tmpLo = BitConverter.ToUInt16(data, 76);
                            tmpLo = (UInt16)((tmpLo & 0x3FC0) >> 6);
                            UInt32 sqr = (UInt32)(tmpLo) << 24;
                            UInt32 sqrALl = (UInt32)(Change(data, 80, 3));

                            double SQRA =(sqr + sqrALl) / Math.Pow(2.0, (19));

                            // The 16-bit field is reinterpreted as unsigned and scaled by 16; the
                            // same value fills both lToe and lToc.
                            double Timepoe = (UInt16)Change(data, 85, 2);
                            Timepoe *= 16;
                            double toe = Timepoe;

                            int nCic = Change(data, 97, 2);
                            double cic = nCic / Math.Pow(2, (29));

                            int omega0sig = Change(data, 96, 1);
                            int omega0 = omega0sig << 24;
                            int omega0all = Change(data, 100, 3);
                            double omega0final = (omega0 + omega0all) / Math.Pow(2, 31) * Math.PI;

                            int nCis = Change(data, 105, 2);
                            double cis = nCis / Math.Pow(2.0, (29));

                            int i0sig = Change(data, 104, 1);
                            int i0 = i0sig << 24;
                            int i0all = Change(data, 108, 3);
                            double i0final =(i0 + i0all) / Math.Pow(2, 31) * Math.PI;

                            int nCrc = Change(data, 113, 2);
                            double crc =nCrc / 32.0;

                            int wsig = Change(data, 112, 1);
                            int w = wsig << 24;
                            int wall = Change(data, 116, 3);
                            double wfinal =(w + wall) / Math.Pow(2, 31) * Math.PI;

                            Sig = (sbyte)data[123];
                            // Bits 6–23 give the low 18 bits; the 6-bit sign part from byte 123,
                            // times 65536, adds signed multiples of 262144, which forms a signed
                            // 24-bit value.
                            int OmegaDotAll = BitConverter.ToInt32(data, 120);
                            OmegaDotAll = (OmegaDotAll & 0xFFFFC0) >> 6;
                            Sig = (sbyte)(Sig & 0x3F);
                            Sig = (sbyte)(Sig << 2);
                            double OmegaDot = (Sig * 256 * 256 + OmegaDotAll) / Math.Pow(2, 43) * Math.PI;

                            // Idot: the low 6 bits of byte 126 give signed multiples of 256, and
                            // byte 125 adds the low 8 bits, giving a 14-bit signed value.
                            Sig = (sbyte)data[126];
                            tmpLo = data[125];

                            Sig = (sbyte)(Sig & 0x3F);
                            Sig = (sbyte)(Sig << 2);
                            double Idot = (Sig * 64 + tmpLo) / Math.Pow(2, 43) * Math.PI;

                            GPSData.NavData ND = new GPSData.NavData();
                            ND.ulPRN = ulPRN;
                            ND.dIdot = Idot;
                            ND.iIODE = (Int32)IODE;
                            ND.lToc = toe;
                            ND.lWeek = week;

                            ND.dAf2 = af2;
                            ND.dAf1 = af1;
                            ND.dAf0 = af0;

                            ND.dCrs = crs;
                            ND.dDlta_N = nDeltan;
                            ND.dM0 = M0;
                            ND.dCuc = cuc;
                            ND.dE = E;
                            ND.dCus = cus;
                            ND.dSqr_A = SQRA;
                            ND.lToe = toe;
                            ND.dCic = cic;
                            ND.dOmega = omega0final;
                            ND.dCis = cis;
                            ND.dI = i0final;
                            ND.dCrc = crc;
                            ND.dW = wfinal;
                            ND.dOmegaDot = OmegaDot;
                            ND.ulRefWeek = (ulong)week;
                            ND.referenceTime = new GPSData.GPStime((int)ND.ulRefWeek, ND.lToe);

                            _bIs_1019Finished = true;
                            GPSNavs.Add(ND);
                            break;
                        }

                }
                // true for every frame whose checksum matched, whether or not a record was
                // produced.
                return true;
            }

            else//检验NOT OK
            {
                return false;
            }
        }



        /// <summary>
        /// 校验和
        /// </summary>
        public static int CSIcheckSum(byte[] buf)
        {
            // Plain sum of all bytes; an empty buffer gives 0, and 300 bytes can reach at most
            // 76500.
            int checkSum = 0;
            for (int i = 0; i < buf.Length; i++)
                checkSum += (buf[i]);
            return checkSum;
        }

        #region 格式解码函数
        public static double FCONST = -4.442807633E-10;//!< ICD GPS Table 20-I 1.0 LSB for the SV clock frequency correction polynomial

        // Powers of two used in GPS calculations
        public static double TWOM5 = (1.0 / (1 << 5));
        /// <summary>
        /// Each constant is built from the one before it, and static initializers run in textual
        /// order, so reordering these lines would read values that are still 0.
        /// </summary>
        public static double TWOM11 = (TWOM5 / (1 << 6));
        public static double TWOM19 = (TWOM11 / (1 << 8));
        public static double TWOM20 = (TWOM19 / (1 << 1));
        public static double TWOM21 = (TWOM20 / (1 << 1));
        public static double TWOM23 = (TWOM21 / (1 << 2));
        public static double TWOM24 = (TWOM23 / (1 << 1));
        public static double TWOM27 = (TWOM24 / (1 << 3));
        public static double TWOM29 = (TWOM23 / (1 << 6));
        public static double TWOM30 = (TWOM29 / (1 << 1));
        public static double TWOM31 = (TWOM30 / (1 << 1));
        public static double TWOM33 = (TWOM31 / (1 << 2));
        public static double TWOM38 = (TWOM33 / (1 << 5));
        public static double TWOM43 = (TWOM38 / (1 << 5));
        public static double TWOM50 = (TWOM43 / (1 << 7));
        public static double TWOM55 = (TWOM50 / (1 << 5));
        /// <summary>
        /// A quarter of 2^-31, which is 2^-33.
        /// </summary>
        public static double TWOM3125 = ((double)(.25) * TWOM31);

        public static double TWOP11 = ((double)(1 << 11));
        public static double TWOP12 = (TWOP11 * 2);
        public static double TWOP14 = (TWOP12 * 4);
        public static double TWOP16 = (TWOP14 * 4);
        public static double TWOP12_INTEGER = (unchecked((double)(1 << 12)));
        public static double TWOP16_INTEGER = unchecked((double)((ulong)1 << 16));

        public static double PITWOM31 = (unchecked((double)((double)3.141592653589793 * (TWOM31))));
        public static double PITWOM43 = (unchecked((double)((double)3.141592653589793 * (TWOM43))));
        public static double RootGM = 19964980.54094;
        public static double OMEGA = 7.2921151467E-5;
        #endregion

        /// <param name="idx">从源字节数组idx索引位置开始解码</param>
        /// <param name="i4Length">计算的字符串长度 1到4</param>
        public int Change(byte[] dat, int idx, int i4Length)
        {
            // Every case treats the bytes as a little-endian word whose field starts at bit 6; any
            // other length returns 0.
            int nValue = 0;
            switch (i4Length)
            {
                case (1):
                    {
                        // Takes bits 6–13 of the 16-bit word as a signed byte; for example, bytes
                        // {0xC0, 0x3F} give 0x3FC0 → 0xFF → -1.
                        Int16 a = BitConverter.ToInt16(dat, idx);
                        sbyte b = ((sbyte)((a << 2) >> 8));
                        nValue = b;
                    }
                    break;
                case (2):
                    {
                        UInt16 a;
                        // Takes the 10 bits 6–15 as 0..1023 and adds the low 6 bits of the third
                        // byte as a signed high part times 1024; for example, {0x40, 0x00, 0x3F}
                        // gives 1 + (-4·256) = -1023.
                        a = BitConverter.ToUInt16(dat, idx);
                        a >>= 6;
                        sbyte b;
                        b = (sbyte)(dat[idx + 2] << 2);
                        nValue = a + b * 256;
                    }
                    break;
                case (3):
                    {
                        int a;
                        // Reads 4 bytes and keeps bits 6–29 as an unsigned 24-bit value,
                        // 0..16777215.
                        a = BitConverter.ToInt32(dat, idx);
                        a = (int)((a & 0x3FFFFFC0) >> 6);
                        nValue = a;
                    }
                    break;
                case (4):
                    {
                        UInt16 a;
                        // Unsigned 10-bit field, bits 6–15, 0..1023.
                        a = BitConverter.ToUInt16(dat, idx);
                        a >>= 6;
                        nValue = a;
                    }
                    break;
            }
            return nValue;
        }

        /// <summary>
        /// Sign-extends the low byte into the whole word: 0x0085 becomes 0xFF85, while 0x0045 stays
        /// unchanged.
        /// </summary>
        public static void MACRO_SET_UPPER(ref ushort word_to_set)
        {
            if (((word_to_set)& 0x0080) != 0)
            {
                (word_to_set) = (ushort)((word_to_set)| 0xFF00);
            }
        }
        /// <summary>
        /// Builds a word with hex_ephemeris[w1, b1] as the high byte and hex_ephemeris[w2, b2] as
        /// the low byte.
        /// </summary>
        public static void MACRO_MAKE_EPH_WORD(ref ushort e_wd, int w1, int b1, int w2, int b2, byte[,] hex_ephemeris)//宏定义 转 方法定义
        {
            (e_wd) = (ushort)((hex_ephemeris[w1, b1] << 8) | hex_ephemeris[w2, b2]);
        }
        public static int GPSWeek = 0;
    }
}
