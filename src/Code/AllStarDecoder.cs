/*
 * Turns a byte stream of binary frames into station positions, GPS observation epochs and GPS
 * ephemerides. Bytes enter through Decode or ParseByteArray and are buffered in _data. decode()
 * scans that buffer for frames, and ParseBody checks each frame's checksum and decodes its payload
 * by class. Results go into three lists and set a matching flag; the Get methods hand each list
 * over and empty it. Carrier-phase rollover state lives in static arrays, which every instance
 * shares and which the constructor resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;

namespace Code
{    
    /// <summary>
    /// Holds the receive buffer and the scan position as instance state, while the phase tracking
    /// arrays below are static and so shared by every instance.
    /// </summary>
    public class AllStarDecoder
    {
        public static double FCONST = -4.442807633e-10;
        //  TWOMn等表示2^(-n)
        public static double TWOM5 = 0.03125;
        /// <summary>
        /// Each power of two is built from an earlier one; e.g. 0.03125 is 2^-5, and dividing by 64
        /// gives 2^-11.
        /// </summary>
        public static double TWOM11 = (TWOM5 / 64.0);
        public static double TWOM19 = (TWOM11 / 256.0);
        public static double TWOM20 = (TWOM19 / 2.0);
        public static double TWOM21 = (TWOM20 / 2.0);
        public static double TWOM23 = (TWOM21 / 4.0);
        public static double TWOM24 = (TWOM23 / 2.0);
        public static double TWOM27 = (TWOM24 / 8.0);
        public static double TWOM29 = (TWOM23 / 64.0);
        public static double TWOM30 = (TWOM29 / 2.0); 
        public static double TWOM31 = (TWOM30 / 2.0);
        public static double TWOM33 = (TWOM31 / 4.0);
        public static double TWOM38 = (TWOM33 / 32.0);
        public static double TWOM43 = (TWOM38 / 32.0);
        public static double TWOM50 = (TWOM43 / 128.0);
        public static double TWOM55 = (TWOM50 / 32.0);

        /// <summary>
        /// 0.25 times 2^-31 is 2^-33, the scale used for the clock bias, whose field has its two
        /// lowest bits cleared.
        /// </summary>
        public static double TWOM3125 = (0.25 * TWOM31);
        public static double TWOP11 = (2048.0);
        public static double TWOP12 = (TWOP11 * 2.0);
        public static double TWOP14 = (TWOP12 * 4.0);
        public static double TWOP16 = (TWOP14 * 4.0);

        public static double TWOP12_INTEGER = (4096.0);
        public static double TWOP16_INTEGER = (65536.0);

        /// <summary>
        /// Scales for angle fields given in semicircles; multiplying by π turns them into radians.
        /// </summary>
        public static double PITWOM31 = Math.PI * TWOM31;
        public static double PITWOM43 = Math.PI * TWOM43;

        public static double RootGM = 1.99649805409400e+007;//  Root GM used for computations
        public static double OMEGA = 7.2921151467e-05;  // 自转角速度

        /// <summary>
        /// Size of the per-PRN tables; decoded PRNs run from 1 to 64, so they always index inside
        /// them.
        /// </summary>
        public static int TotalSatNum = 67;
        /// <summary>
        /// Counts decoded observation epochs and rises by one for each 0x17 frame that passes its
        /// length check.
        /// </summary>
        public static int piEpo = 0;
        /// <summary>
        /// -1 means the PRN was not in the last epoch, so its next phase starts a new overflow
        /// history.
        /// </summary>
        public static int[] ppiEpo = new int[TotalSatNum];//            /* 各卫星最近出现的历元序数 */
        /// <summary>
        /// Holds multiples of 1048576 (2^20) cycles that are added to the raw phase.
        /// </summary>
        public static double[] ppdOverflow = new double[TotalSatNum];//     /* 对应de相位de溢出累计改正 */
        public static double[] ppdL = new double[TotalSatNum];//            /* 第n颗星de相位值*/

        private int _datalength;
        private int _MsgLength;
        /// <summary>
        /// Each flag is set when its list gains an entry and cleared by its getter, so a caller can
        /// poll it before reading.
        /// </summary>
        public bool _bIs_1004Finished;
        public bool _bIs_1019Finished;
        public bool _bIs_POSBLHFinished;
        /// <summary>
        /// Taken once at construction; the ephemeris decoder uses it to choose the 1024-week period
        /// for the 10-bit week number.
        /// </summary>
        public DateTime utcDataTime = System.DateTime.UtcNow;
        /// <summary>
        /// Receive buffer; _datalength counts the valid bytes from index 0.
        /// </summary>
        private byte[] _data = new byte[6000];
        private List<double[]> PosBLHlist = new List<double[]>();
        List<EpochObserv> GNSSObservs = new List<EpochObserv>();
        List<NavData> GPSNavs = new List<NavData>();

        /// <summary>
        /// Resets the static phase tables, which also clears the tracking state of any other live
        /// decoder.
        /// </summary>
        public AllStarDecoder()
        {
            int i = 0;
            //重置
            {
                for (i = 0; i < ppiEpo.Length; i++) ppiEpo[i] = -1;
                for (i = 0; i < ppdOverflow.Length; i++) ppdOverflow[i] = 0.0;
                for (i = 0; i < ppdL.Length; i++) ppdL[i] = 0.0;
                piEpo = 0;            /* 时段历元序数 */
            }
        }

        /// <summary>
        /// Returns the buffered epochs and empties the list, so each epoch is returned only once.
        /// </summary>
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] observs = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            _bIs_1004Finished = false;
            return observs;
        }
        public NavData[] GetGPSNdatas()
        {
            NavData[] navs = GPSNavs.ToArray();
            GPSNavs.Clear();
            _bIs_1019Finished = false;
            return navs;
        }
        /// <summary>
        /// Copies the list before clearing it, so the caller keeps its entries.
        /// </summary>
        public List<double[]> GetStationBLH()
        {
            List<double[]> t = new List<double[]>(PosBLHlist);
            PosBLHlist.Clear();
            _bIs_POSBLHFinished = false;
            return t;
        }

        /// <summary>
        /// 解码器 传入字节数组 可以是网口传输的数据 也可以在文件内读取数据
        /// </summary>
        /// <param name="Buffer">传入要解析的字节数组</param>
        public void Decode(byte[] Buffer)
        {
            // Feeds 200 bytes at a time, so the buffer, which holds at most 4800 bytes between
            // calls, never passes 5000 of its 6000 bytes. The remainder still triggers a decode
            // pass, even when it is zero bytes.
            int nLenth = Buffer.Length;
            int nreadnum = nLenth / 200;
            for (int i = 0; i < nreadnum; i++)
            {
                ParseByteArray(Buffer, 200 * i, 200);
            }
            ParseByteArray(Buffer, 200 * nreadnum, nLenth - 200 * nreadnum);
        }

        /// <summary>
        /// Appends bytes to the buffer and then runs decode passes; start and length must lie
        /// inside ReadByts.
        /// </summary>
        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            for (int i = 0; i < length; i++)
            {
                // Only a single call longer than the free space reaches this. The newest 1000
                // bytes move to the front and the scan restarts at 0, dropping any partial frame
                // before them.
                if (_datalength >= _data.Length)
                {
                    Array.Copy(_data, _data.Length - 1000, _data, 0, 1000);
                    _datalength = 1000;
                    stindex = 0;
                }
                _data[_datalength] = ReadByts[start + i];
                _datalength++;
            }
            // Past 4800 buffered bytes, the newest 1000 bytes are moved to the front, which bounds
            // the amount of unmatched data kept.
            if (_datalength > 4800)
                decode();
            if (_datalength > 4800)
            {
                int keepFrom = _datalength - 1000;
                for (int i = 0; i < 1000; i++)
                {
                    _data[i] = _data[keepFrom + i];
                    _datalength = 1000;
                    stindex = 0;
                }
            }
            // Main decode pass; after a trim it rescans the 1000 kept bytes from index 0.
            decode();
        }  
        #region--------   解码

        /// <summary>
        /// The next scan begins here. It stays on the first unconsumed candidate, so an incomplete
        /// frame is checked again once more bytes arrive.
        /// </summary>
        private int stindex;        //buff缓冲区当前起始位置
        private int index;       //buff偏移量

        /// <summary>
        /// Frames are laid out as 0x01, class byte, ID byte, payload length byte, payload, then a
        /// two-byte checksum. A complete frame with a valid checksum is removed by shifting the
        /// rest of the buffer down to index 0, which also drops any unmatched bytes before it.
        /// </summary>
        private void decode()
        {
            index = stindex;
            // Stops 8 bytes short of the end, so the four header bytes are always readable.
            while (index < _datalength - 8)
            {
                //寻找起始字符0x01
                if (_data[index] == (byte)0x01)
                {
                    byte ConstellationFreq = _data[index + 1];//消息分类          
                    byte CompleteID = _data[index + 2];//卫星信息 ID              
                    byte complete = 0x00;
                    // Classes 0x14, 0x16 and 0x17 each need their own ID byte. Any other class
                    // leaves complete at 0x00, so it is taken only when its ID is 0x00, and it is
                    // then consumed without decoding.
                    if (ConstellationFreq == 0x14)//位置信息
                    {
                        complete = 0xEB;
                    }
                    else if (ConstellationFreq == 0x16)//星历信息
                    {
                        complete = 0xE9;
                    }
                    else if (ConstellationFreq == 0x17)//观测值信息
                    {
                        complete = 0xE8;
                    }
                    if (CompleteID != complete)
                    {
                        // Not a frame start, so the next scan resumes after this byte.
                        stindex = index + 1;
                    }
                    else
                    {
                        byte Datalen = _data[index + 3];//消息长度
                        // A whole frame is 4 header bytes, the payload and 2 checksum bytes; e.g.
                        // length 40 at index 10 needs 56 buffered bytes. stindex still points
                        // here, so the next call retries this frame.
                        if (_datalength < index + 4 + Datalen + 2)//如果此消息过长，在缓冲区长度逐渐增加，直到足够长，再回来解析
                        {
                            break;
                        }
                        if (ParseBody())
                        {
                            // num is the end of the consumed frame; everything before it,
                            // including skipped bytes, is discarded.
                            int num = index + 4 + Datalen + 2;
                            for (int i = 0; i < _datalength - num; i++)
                            {
                                _data[i] = _data[num + i];
                            }
                            _datalength -= num;
                            stindex = 0;
                            if (_datalength <= 8)
                            {
                                break;
                            }
                            // Becomes 0 after the increment below, which restarts the scan at the
                            // front.
                            index = stindex - 1;
                        }
                        else
                        {
                            // The checksum failed, so this 0x01 is treated as noise and the scan
                            // moves to the next byte.
                            stindex = index + 1;
                        }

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
        /// Returns true whenever the checksum matches, even if the payload is too short or fails a
        /// range check, so the frame is still consumed. False leaves the frame in the buffer for
        /// the scan to step past.
        /// </summary>
        private bool ParseBody()
        {
            byte ConstellationFreq = _data[index + 1];//消息分类
            byte CompleteID = _data[index + 2];//卫星信息 ID     
            byte Datalen = _data[index + 3];//消息长度
            byte[] buff = new byte[Datalen];
            Array.Copy(_data, index + 4, buff, 0, Datalen);
            // The checksum follows the payload and is read in the machine's byte order.
            ushort ChecksumIn = BitConverter.ToUInt16(_data, index + 4 + Datalen);//得到校验值
            ushort ChecksumCount = bCheckSumForAllStar(0x01, ConstellationFreq, CompleteID, Datalen, buff);//用校验算法进行校验
            if (ChecksumCount == ChecksumIn)
            {
                switch (ConstellationFreq)
                {
                    case 0x14://位置信息
                        {
                            // Latitude and longitude doubles at offsets 14 and 22, plus a float
                            // height at 30, end at byte 34.
                            if (buff.Length < 34)
                            {
                                break;
                            }
                            double[] blh = new double[3];
                            blh[0] = BitConverter.ToDouble(buff, 14);
                            blh[1] = BitConverter.ToDouble(buff, 22);
                            blh[2] = BitConverter.ToSingle(buff, 30);
                            bool valid = true;
                            // Accepts only latitude within ±π/2, longitude within ±π and height
                            // within 20 km, and rejects a fix where all three are zero.
                            if (Math.Abs(blh[0]) > Math.PI / 2 || Math.Abs(blh[1]) > Math.PI || Math.Abs(blh[2]) > 20000.0)
                            {
                                valid = false;
                            }
                            else if (Math.Abs(blh[0]) < 1e-20 && Math.Abs(blh[1]) < 1e-20 && Math.Abs(blh[2]) < 1e-20)
                            {
                                valid = false;
                            }
                            if (valid)
                            {
                                PosBLHlist.Add(blh);
                                _bIs_POSBLHFinished = true;
                            }
                            break;
                        }
                    case 0x17://观测值信息
                        {
                            // buff[2] is the satellite count; each satellite record is 11 bytes
                            // long and the first starts at offset 11.
                            int satNum = buff.Length >= 11 ? buff[2] : -1;
                            // The length check matches the last read, since the phase of satellite
                            // n-1 ends at byte 9 + 11n.
                            if (satNum >= 0 && satNum <= TotalSatNum && buff.Length >= 10 + satNum * 11)
                            {
                                // Epoch time at offset 3; only its fractional part feeds the
                                // ranges.
                                double seconds = BitConverter.ToDouble(buff, 3);
                                if (seconds < 0.0)
                                {
                                    seconds = -seconds;
                                }
                                double fraction = seconds - (long)seconds;
                                List<GpsObsev> obsList = new List<GpsObsev>();
                                double clockRate = 2.095104e+09;
                                for (int j = 0; j < satNum; j++)
                                {
                                    GpsObsev obs = new GpsObsev();
                                    // The low six bits hold a zero-based PRN, so Prn runs from 1
                                    // to 64.
                                    obs.Prn = (byte)(buff[11 + j * 11] & 63);
                                    obs.Prn++;
                                    if (obs.Prn >= 0 && obs.Prn <= TotalSatNum)
                                    {
                                        // The raw count divided by clockRate gives seconds. That
                                        // is subtracted from the epoch's fractional second,
                                        // wrapped into [0,1) and turned into metres with the speed
                                        // of light. E.g. fraction 0.05 and raw 209510400 (0.1 s)
                                        // give -0.05, which wraps to 0.95 s.
                                        double range = BitConverter.ToUInt32(buff, 13 + j * 11);
                                        range = fraction - range / clockRate;
                                        if (range < 0.0)
                                        {
                                            range++;
                                        }
                                        range *= 2.99792458e+08;
                                        obs.C1 = range;
                                        uint phase = BitConverter.ToUInt32(buff, 17 + j * 11);
                                        // Low two bits of zero mark a usable phase. Bits 12-31 are
                                        // whole cycles and bits 2-11 are 1/1024 fractions, so
                                        // 0x00003008 gives 3 + 2/1024.
                                        if ((phase & 3u) == 0u)
                                        {
                                            obs.L1 = ((phase & 0xFFFFF000u) >> 12) + ((phase & 0xFFFu) >> 2) / 1024.0;
                                            if (Math.Abs(obs.L1) >= 1048576.0)
                                            {
                                                obs.L1 = 0.0;
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            // No usable phase: keep the code range with L1 = 0 and
                                            // leave this PRN's rollover state untouched.
                                            obsList.Add(obs);
                                            continue;
                                        }
                                        int prn = obs.Prn;
                                        //相位溢出控制
                                        if (ppiEpo[prn] >= 0)
                                        {
                                            double diff = obs.L1 - ppdL[prn];
                                            double correction = 0.0;
                                            while (Math.Abs(diff) > 550000.0)
                                            {
                                                if (diff > 0.0)
                                                {
                                                    correction -= 1048576.0;
                                                }
                                                else
                                                {
                                                    correction += 1048576.0;
                                                }
                                                diff = obs.L1 + correction - ppdL[prn];
                                            }
                                            ppdOverflow[prn] += correction;
                                            // Stores the raw value, not the corrected one, so the
                                            // next comparison stays relative to the wrap.
                                            ppdL[prn] = obs.L1;
                                            obs.L1 += ppdOverflow[prn];
                                        }
                                        else
                                        {
                                            // PRN is new or was absent last epoch, so it starts
                                            // with no overflow.
                                            ppdL[prn] = obs.L1;
                                            ppdOverflow[prn] = 0.0;
                                        }
                                        obsList.Add(obs);
                                    }
                                }
                                // Only PRNs in this epoch keep their history; all others are set
                                // to -1, so a satellite missing for one epoch restarts its phase
                                // without the carried overflow.
                                piEpo++;
                                for (int j = 0; j < ppiEpo.Length; j++)
                                {
                                    ppiEpo[j] = -1;
                                }
                                for (int j = 0; j < obsList.Count; j++)
                                {
                                    ppiEpo[(int)obsList[j].Prn] = piEpo;
                                }
                                // Keeps whole seconds, rounding up only within 1 ms of the next
                                // second; e.g. 345599.9995 becomes 345600 and 12.3 becomes 12.
                                seconds = (long)(seconds + 0.001) * 1.0;
                                Observ observ = new Observ();
                                // The week argument is 0 here; only the seconds come from the
                                // frame.
                                observ.Gpstime = new GPStime(0, seconds);
                                observ.GpsObsevN = obsList.ToArray();
                                observ.obsnum = observ.GpsObsevN.Length;
                                // Epochs with no satellites are not queued.
                                if (observ.GpsObsevN.Length > 0)
                                {
                                    EpochObserv epoch = new EpochObserv();
                                    epoch.Gps = observ;
                                    epoch.EpochTime = observ.Gpstime;
                                    GNSSObservs.Add(epoch);
                                    _bIs_1004Finished = true;
                                }
                            }
                            break;
                        }
                    case 0x16://星历信息
                        {
                            // One PRN byte plus 24 three-byte words needs 73 bytes.
                            if (buff.Length < 73)
                            {
                                break;
                            }
                            // hexEphemeris[w, b] is byte b of word w; the MACRO_MAKE_EPH_WORD
                            // calls below join two such bytes into a 16-bit field.
                            byte[,] hexEphemeris = new byte[24, 3];
                            int pos = 0;
                            int prnNum = buff[pos++];
                            prnNum++;
                            for (int j = 0; j < 24; j++)
                            {
                                for (int k = 0; k < 3; k++)
                                {
                                    hexEphemeris[j, k] = buff[pos++];
                                }
                            }
                            ushort word1 = 0;
                            ushort word2 = 0;
                            double tgd = 0.0;
                            MACRO_MAKE_EPH_WORD(ref word1, 15, 0, 15, 1, hexEphemeris);
                            // toe is stored in units of 16 s; e.g. 0x2A30 (10800) gives 172800 s.
                            double toe = (uint)(word1 * 16);
                            MACRO_MAKE_EPH_WORD(ref word1, 9, 2, 10, 0, hexEphemeris);
                            MACRO_MAKE_EPH_WORD(ref word2, 10, 1, 10, 2, hexEphemeris);
                            // word1 is promoted to int, so shifting it into the top 16 bits gives
                            // a signed 32-bit value. Fields combined through (ulong), such as ecc,
                            // sqrtA and i0, stay unsigned.
                            double m0 = (word1 << 16 | word2) * PITWOM31;
                            MACRO_MAKE_EPH_WORD(ref word1, 9, 0, 9, 1, hexEphemeris);
                            double deltan = (short)word1 * PITWOM43;
                            MACRO_MAKE_EPH_WORD(ref word1, 11, 2, 12, 0, hexEphemeris);
                            MACRO_MAKE_EPH_WORD(ref word2, 12, 1, 12, 2, hexEphemeris);
                            double ecc = ((ulong)word1 << 16 | word2) * TWOM33;
                            MACRO_MAKE_EPH_WORD(ref word1, 13, 2, 14, 0, hexEphemeris);
                            MACRO_MAKE_EPH_WORD(ref word2, 14, 1, 14, 2, hexEphemeris);
                            double sqrtA = ((ulong)word1 << 16 | word2) * TWOM19;
                            MACRO_MAKE_EPH_WORD(ref word1, 0, 0, 0, 1, hexEphemeris);
                            // The top 10 bits hold the week modulo 1024. E.g. a current week of
                            // 2300 and a field of 252 give (2300 - 252 + 512) / 1024 = 2, so the
                            // week becomes 252 + 2048 = 2300.
                            int weekNum = word1 >> 6;
                            // The 10-bit week is taken in the 1024-week period of the data's time
                            // (utcDataTime).
                            weekNum += 1024 * ((new GPStime(utcDataTime).Week - weekNum + 512) / 1024);
                            int week = weekNum;
                            MACRO_MAKE_EPH_WORD(ref word1, 0, 1, 0, 2, hexEphemeris);
                            // Six health bits at bits 2-7; the value 32 is stored as -1.
                            int health = word1 >> 2 & 63;
                            if (health == 32)
                            {
                                health = -1;
                            }
                            MACRO_MAKE_EPH_WORD(ref word1, 16, 2, 17, 0, hexEphemeris);
                            MACRO_MAKE_EPH_WORD(ref word2, 17, 1, 17, 2, hexEphemeris);
                            double omega0 = (word1 << 16 | word2) * PITWOM31;
                            MACRO_MAKE_EPH_WORD(ref word1, 18, 2, 19, 0, hexEphemeris);
                            MACRO_MAKE_EPH_WORD(ref word2, 19, 1, 19, 2, hexEphemeris);
                            double i0 = ((ulong)word1 << 16 | word2) * PITWOM31;
                            MACRO_MAKE_EPH_WORD(ref word1, 20, 2, 21, 0, hexEphemeris);
                            MACRO_MAKE_EPH_WORD(ref word2, 21, 1, 21, 2, hexEphemeris);
                            double perigee = (word1 << 16 | word2) * PITWOM31;
                            // One byte is sign-extended to 16 bits by MACRO_SET_UPPER, then joined
                            // with 16 more bits, giving a signed 24-bit field. A top byte of 0x80
                            // or more makes the result negative.
                            word1 = hexEphemeris[22, 0];
                            MACRO_SET_UPPER(ref word1);
                            MACRO_MAKE_EPH_WORD(ref word2, 22, 1, 22, 2, hexEphemeris);
                            double omegaDot = (word1 << 16 | word2) * PITWOM43;
                            MACRO_MAKE_EPH_WORD(ref word1, 23, 1, 23, 2, hexEphemeris);
                            // IDOT is 14 bits wide. Dropping two low bits and copying bit 13 into
                            // bits 14-15 sign-extends it, so 0xFFFC becomes 0xFFFF, which is -1.
                            word1 >>= 2;
                            if ((word1 & 0x2000) != 0)
                            {
                                word1 |= 0xC000;
                            }
                            double idot = (short)word1 * PITWOM43;
                            MACRO_MAKE_EPH_WORD(ref word1, 11, 0, 11, 1, hexEphemeris);
                            double cuc = (short)word1 * TWOM29;
                            MACRO_MAKE_EPH_WORD(ref word1, 13, 0, 13, 1, hexEphemeris);
                            double cus = (short)word1 * TWOM29;
                            MACRO_MAKE_EPH_WORD(ref word1, 20, 0, 20, 1, hexEphemeris);
                            double crc = (short)word1 * TWOM5;
                            MACRO_MAKE_EPH_WORD(ref word1, 8, 1, 8, 2, hexEphemeris);
                            double crs = (short)word1 * TWOM5;
                            MACRO_MAKE_EPH_WORD(ref word1, 16, 0, 16, 1, hexEphemeris);
                            double cic = (short)word1 * TWOM29;
                            MACRO_MAKE_EPH_WORD(ref word1, 18, 0, 18, 1, hexEphemeris);
                            double cis = (short)word1 * TWOM29;
                            MACRO_MAKE_EPH_WORD(ref word1, 5, 1, 5, 2, hexEphemeris);
                            // toc uses the same 16 s unit as toe.
                            double tocScale = 16.0;
                            double toc = word1 * tocScale;
                            word1 = hexEphemeris[6, 0];
                            MACRO_SET_UPPER(ref word1);
                            // A sign-extended byte, so this term is a signed 8-bit value scaled by
                            // 2^-55.
                            double clockAcc = (short)word1 * TWOM55;
                            MACRO_MAKE_EPH_WORD(ref word1, 6, 1, 6, 2, hexEphemeris);
                            double clockDrift = (short)word1 * TWOM43;
                            word1 = hexEphemeris[7, 0];
                            MACRO_SET_UPPER(ref word1);
                            MACRO_MAKE_EPH_WORD(ref word2, 7, 1, 7, 2, hexEphemeris);
                            // Clearing the two low bits of the 24-bit field and scaling by 2^-33
                            // equals its top 22 bits times 2^-31.
                            word2 &= 0xFFFC;
                            double clockBias = (word1 << 16 | word2) * TWOM3125;

                            GpsSat sat = default(GpsSat);
                            sat.Prn = (short)prnNum;
                            sat.Clockd = clockBias;
                            sat.Clockv = clockDrift;
                            sat.Clocka = clockAcc;
                            sat.Crs = crs;
                            sat.deltan = deltan;
                            sat.M0 = m0;
                            sat.Cuc = cuc;
                            sat.E = ecc;
                            sat.Cus = cus;
                            sat.sA = sqrtA;
                            sat.TOE = toe;
                            sat.Cic = cic;
                            sat.Omega = omega0;
                            sat.Cis = cis;
                            sat.I0 = i0;
                            sat.Crc = crc;
                            sat.W = perigee;
                            sat.Omegadot = omegaDot;
                            sat.Idot = idot;
                            sat.GpsWeek = week;
                            // tgd is never read from the frame and stays 0.
                            sat.TGD = tgd;
                            sat.SateHealth = health;
                            GPStime tocTime = new GPStime();
                            tocTime.Week = week;
                            tocTime.Second = toc;
                            sat.TOC = tocTime.datetime;
                            bool exists = false;
                            // Skips a satellite already queued with the same PRN and toe; only
                            // PRNs up to 32 are queued.
                            for (int j = 0; j < GPSNavs.Count; j++)
                            {
                                if ((int)GPSNavs[j].ulPRN == sat.Prn && GPSNavs[j].lToe == sat.TOE)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            if (!exists && sat.Prn <= 32)
                            {
                                GPSNavs.Add(sat.GetNavData());
                                _bIs_1019Finished = true;
                            }
                            break;
                        }
                    default:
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
        ///校验算法
        /// </summary>
        /// <param name="SOH">包起始字符 对于allstar 0x01</param>
        /// <param name="ID">指示消息分类</param>
        /// <param name="ComplID">卫星信息ID</param>
        /// <param name="bLength">消息长度</param>
        /// <param name="pbBuffer">消息内容</param>
        /// <returns>过滤后得到的校验值</returns>
        public static UInt16 bCheckSumForAllStar(Byte SOH, Byte ID, Byte ComplID, Byte bLength, Byte[] pbBuffer)
        {
            // 16-bit sum of the four header bytes and bLength payload bytes, wrapping modulo
            // 65536. E.g. header bytes 0x01, 0x14, 0xEB and 0x22 add 1+20+235+34 = 290. pbBuffer
            // must hold at least bLength bytes.
            UInt16 chksum = 0;
            chksum += SOH;
            chksum += ID;
            chksum += ComplID;
            chksum += bLength;
            for (int i = 0; i < bLength; i++)
            {
                chksum += pbBuffer[i];
            }
            return chksum;
        } 
        #endregion -----解码完成

        #region 星历宏定义解译
        /// <summary>
        /// Sign-extends a byte held in the low 8 bits: if bit 7 is set the upper byte becomes 0xFF,
        /// so 0x0080 becomes 0xFF80.
        /// </summary>
        public static void MACRO_SET_UPPER(ref ushort word_to_set)  
        { 
        if ((word_to_set & 128) != 0)  
        word_to_set = (ushort)(word_to_set |  0xff00); 
        }  
        /// <summary>
        /// Byte (w1, b1) becomes the high byte and (w2, b2) the low byte. The two may come from
        /// different words, as in fields that cross a word boundary.
        /// </summary>
        public static void MACRO_MAKE_EPH_WORD(ref ushort e_wd, int w1, int b1, int w2, int b2, byte[,] hex_ephemeris)  {   
            e_wd = (ushort)(  (hex_ephemeris[w1, b1] <<  8) | (hex_ephemeris[w2, b2]) ); 
        } 
        #endregion

    }



}
