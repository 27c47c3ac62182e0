/*
 * Turns a raw receiver byte stream into GNSS observation epochs, broadcast ephemerides,
 * ionosphere/UTC parameters and station coordinates, and holds them in lists until a caller drains
 * them. Bytes enter through ParseByteArray and decode, which alternate between OnRxCharPretreat
 * and OnRxChar. OnRxCharPretreat hunts for an eight-byte header starting with 0x02; OnRxChar
 * collects the body into frame and checks a modulo-256 checksum and a 0x03 end byte. A finished
 * 0x57 packet goes to OnTrimble0x57, which decodes coordinate or observation records once the last
 * page is in. A 0x55 packet goes to OnTrimble0x55 for ephemeris and ionosphere records. Each Get
 * method returns what has built up, empties its list and clears an _bIs flag set by the decoders;
 * CurNavTime, advanced by ephemeris decoding, supplies the week for one kind of observation
 * record.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GPSData;


namespace Code
{
    /// <summary>
    /// All parser state lives in instance fields and carries over between calls, so one instance
    /// must be fed the bytes of one stream in order. Partial headers, page counters and the partly
    /// filled frame persist from one ParseByteArray call to the next.
    /// </summary>
    public class TrimbleDecoder
    {

        /// <summary>
        /// Holds the chunk currently being decoded. decode walks it from index 0 to its end, so
        /// setting this array directly and then calling decode works the same as ParseByteArray.
        /// </summary>
        public byte[] _data = new byte[1];
        /// <summary>
        /// Each _bIs flag is set to true by the decoder that appends to its list and set back to
        /// false by the Get method that drains that list, so a caller can poll a flag before
        /// draining. _bIs_1004Finished covers observation epochs from both the 0x00 and 0x06 record
        /// kinds.
        /// </summary>
        public bool _bIs_1004Finished;
        public bool _bIs_1019Finished;
        public bool _bIs_1020Finished;
        public bool _bIs_1021Finished;
        public bool _bIs_1022Finished;
        public bool _bIs_1023Finished;
        public bool _bIs_POSBLHFinished;
        public bool _bIs_ION_Finished;
        /// <summary>
        /// Added to a coarse range read from a 4-byte field when that cell's extension flag reports
        /// overflow. A 4-byte field scaled by 2^-7 spans 2^32 / 2^7 = 33554432, one more than this
        /// value.
        /// </summary>
        public static double RANGE_OVERFLOW_LIMIT = 33554431;

        /// <summary>
        /// The wavelengths are only ever used as ratios. A missing Doppler on a second frequency is
        /// estimated as D1 * lambda_first / lambda_second, because Doppler scales with frequency
        /// and frequency is inversely proportional to wavelength. For example, D1 = 1000 with the
        /// L1 and L2 constants gives 1000 * 0.19029 / 0.24421 ≈ 779.2.
        /// </summary>
        private const double WAVELENGTH_L1 = 0.19029367279836487;
        private const double WAVELENGTH_L2 = 0.24421021342456825;
        private const double WAVELENGTH_L5 = 0.25482804879085386;
        private const double WAVELENGTH_E5b_B2 = 0.2483493695843067;
        private const double WAVELENGTH_E5 = 0.251547000952345;
        private const double WAVELENGTH_E6 = 0.23444180488758554;
        private const double WAVELENGTH_B1 = 0.19203948631027648;
        private const double WAVELENGTH_B3 = 0.2363324646044209;
       
        /// <summary>
        /// Latitude, longitude and height triples that passed the range test in OnTrimble0x57;
        /// GetStationBLH drains them.
        /// </summary>
        private List<double[]> PosBLHlist = new List<double[]>();
        /// <summary>
        /// True after a header has been accepted, while OnRxChar consumes the body. decode
        /// overwrites it with the return value of whichever handler it called, so any false return
        /// sends the next byte back to header hunting.
        /// </summary>
        private bool isHead;
        /// <summary>
        /// Counts every byte passed through decode. OnTrimble0x57 declares its own locals with the
        /// same name, and those shadow this field inside that method.
        /// </summary>
        private int where;
      
        private List<NFileHeader> IONs = new List<NFileHeader>();
        /// <summary>
        /// Finished epochs, each combining the per-system observations that share one time tag.
        /// Filled by both observation record kinds in OnTrimble0x57.
        /// </summary>
        private List<EpochObserv> GNSSObservs = new List<EpochObserv>();
        private List<GPSData.Observ> Observs = new List<GPSData.Observ>();
        private List<GloOneObserv> GloObservs = new List<GloOneObserv>();
        private List<GPSData.NavData> GPSNavs = new List<GPSData.NavData>();
        private List<GLONav> GLONavs = new List<GLONav>();
        private List<CMPNav> BeidouNavs = new List<CMPNav>();
        private List<GALNav> GalNavs = new List<GALNav>();
        private List<NavData> QzsNavs = new List<NavData>();
        private EpochObserv GnssEpoch = new EpochObserv();
        /// <summary>
        /// Moves only forward. GPS, BeiDou, Galileo and QZSS ephemerides replace it when their
        /// reference time is later, while GLONASS ephemerides never touch it. Epochs from 0x00
        /// records are discarded while its Week is not positive.
        /// </summary>
        public GPSData.GPStime CurNavTime = new GPSData.GPStime();   //用来和广播星历的时间进行同步
        /// <summary>
        /// Holds the header window, running checksum, page counters and page metadata for the
        /// packet being read. A rejected packet replaces it with a fresh instance, which discards
        /// all of that.
        /// </summary>
        private TrimbleFormat TrimbleData = new TrimbleFormat();
        /// <summary>
        /// Payload of the current packet, built up across pages. countOfFrame is reset only when
        /// page 1 arrives, so later pages are appended after earlier ones. A body that would pass
        /// 4096 bytes is abandoned in OnRxChar.
        /// </summary>
        private byte[] frame = new byte[4096];
        /// <summary>
        /// Scratch copy used by OnTrimble0x57: the four page-header bytes sit at 0..3 and all of
        /// frame at 4..4099, so data index n matches frame index n - 4.
        /// </summary>
        private byte[] data = new byte[4100];

        /// <summary>
        /// Returns the ionosphere/UTC headers gathered since the last call, empties the list and
        /// clears the flag. ToArray builds a new array, so clearing the list afterwards leaves the
        /// returned array intact; with nothing gathered the result is an empty array.
        /// </summary>
        public NFileHeader[] GetIONdatas()
        {
            NFileHeader[] data = IONs.ToArray();
            IONs.Clear();
            this._bIs_ION_Finished = false;
            return data;

        }
        /// <summary>
        /// Same drain pattern for observation epochs: a snapshot array is returned, the list is
        /// emptied and _bIs_1004Finished is cleared, so each epoch is handed out once.
        /// </summary>
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] data = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            this._bIs_1004Finished = false;
            return data;
        }
        /// <summary>
        /// Drains the GPS ephemerides stored by the 0x01 branch of OnTrimble0x55.
        /// </summary>
        public GPSData.NavData[] GetGPSNdatas()
        {
            GPSData.NavData[] data = GPSNavs.ToArray();
            GPSNavs.Clear();
            this._bIs_1019Finished = false;
            return data;
        }
        /// <summary>
        /// Drains the GLONASS ephemerides built by ParseGloNav.
        /// </summary>
        public GPSData.GLONav[] GetGLONdatas()
        {
            GPSData.GLONav[] data = GLONavs.ToArray();
            GLONavs.Clear();
            this._bIs_1020Finished = false;
            return data;

        }
        /// <summary>
        /// Drains the BeiDou ephemerides, whose times were already shifted and wrapped in
        /// OnTrimble0x55.
        /// </summary>
        public GPSData.CMPNav[] GetCMPNdatas()
        {
            GPSData.CMPNav[] data = BeidouNavs.ToArray();
            BeidouNavs.Clear();
            this._bIs_1021Finished = false;
            return data;

        }
        /// <summary>
        /// Drains the Galileo ephemerides built from GalBroadcastEphemeris.
        /// </summary>
        public GPSData.GALNav[] GetGALNdatas()
        {
            GPSData.GALNav[] data = GalNavs.ToArray();
            GalNavs.Clear();
            this._bIs_1022Finished = false;
            return data;
        }
        /// <summary>
        /// Drains the QZSS ephemerides, which are stored in the GPS NavData layout.
        /// </summary>
        public GPSData.NavData[] GetQZSNdatas()
        {
            NavData[] data = QzsNavs.ToArray();
            QzsNavs.Clear();
            this._bIs_1022Finished = false;
            return data;
        }

        /// <summary>
        /// Returns a new list holding the accepted [B, L, H] arrays and then empties the internal
        /// list. The new list refers to the same array objects that were stored.
        /// </summary>
        public List<double[]> GetStationBLH()
        {
            List<double[]> temp = new List<double[]>(PosBLHlist);
            PosBLHlist.Clear();
            this._bIs_POSBLHFinished = false;
            return temp;
        }

        /// <summary>
        /// Copies length bytes into a fresh _data array and runs decode over them. Because parser
        /// state survives between calls, a packet split across two chunks is still assembled.
        /// </summary>
        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            byte[] data = new byte[length];
            Array.Copy(ReadByts, data, length);
            _data = data;
            decode();
        }
        /// <summary>
        /// Passes every byte of _data to one of two handlers, chosen by isHead, and stores the
        /// handler's return value as the new isHead. Example: for a stream beginning 02 xx 57, the
        /// first seven bytes only fill the header window. The eighth completes it, OnRxCharPretreat
        /// returns true, and the following bytes go to OnRxChar until it returns false after the
        /// end byte.
        /// </summary>
        public void decode()
        {
            for (int i = 0; i < _data.Length; i++)
            {
                where++;
                if (!this.isHead)
                {
                    isHead = OnRxCharPretreat(_data[i]);
                }
                else
                {
                    isHead = OnRxChar(_data[i]);
                }
            }
        }

        /// <summary>
        /// Keeps a sliding window of the last eight bytes and returns true once they form an
        /// acceptable header. Byte 0 must be 0x02, byte 2 picks the packet kind, byte 3 gives its
        /// length, and bytes 1..7 seed the checksum. A rejected window shifts by one byte, so the
        /// search resynchronises on the next 0x02 wherever the stream was cut.
        /// </summary>
        private bool OnRxCharPretreat(byte ch)     //数据预通过
        {
            TrimbleData.headArray.Add((int)ch);

            // The window never grows past eight entries. It reaches 8 only here, is shortened by
            // RemoveAt(0) when rejected, and is cleared by OnRxChar after the end byte.
            if (TrimbleData.headArray.Count >= 8)
            {
                if ((int)TrimbleData.headArray[0] == 0x02)
                {
                    for (int i = 0; i < 8; i++)
                    {
                        // Copies the window so the header bytes remain available while the body is
                        // read, including byte 4 (record kind) and byte 6, which OnTrimble0x57
                        // checks later.
                        TrimbleData.queueArray[i] = (int)TrimbleData.headArray[i];

                    }

                    // The checksum covers every header byte after 0x02 plus every body byte.
                    // OnRxChar adds the body bytes and compares the low eight bits with the
                    // checksum byte.
                    TrimbleData.checksum = 0;
                    for (int i = 1; i < 8; i++)
                    {
                        TrimbleData.checksum += TrimbleData.queueArray[i]; //8个头字符中
                    }

                    if (TrimbleData.queueArray[2] == 0x57)    //数据记录为消息页
                    {
                        // For 0x57 packets, bytes 4..7 are page metadata counted in the length but
                        // not kept in frame. A length byte of 42 therefore leaves 38 body bytes to
                        // collect.
                        TrimbleData.lengthOfPage = TrimbleData.queueArray[3] - 4;

                        // Only record kinds 0x00, 0x06 and 0x11 are accepted; any other kind falls
                        // through, and the window slides on by one byte.
                        if (TrimbleData.queueArray[4] == 0x00)
                        {
                            // Byte 5 packs the page numbers, with the low nibble as the total and
                            // the high nibble as the current page. 0x13 is page 1 of 3, and 0x33
                            // is the last page of 3.
                            TrimbleData.totalPage = (TrimbleData.queueArray[5] & (0x0F));
                            TrimbleData.currentPage = ((TrimbleData.queueArray[5] & (0xF0)) >> 4);
                            // Page 1 restarts the frame, so the bodies of pages 2 onward are
                            // appended after it and OnTrimble0x57 sees their concatenation.
                            if (TrimbleData.currentPage == 0x01)
                            {
                                TrimbleData.countOfFrame = 0;
                                TrimbleData.lengthOfFrame = 0x00;
                            }
                            TrimbleData.lengthOfFrame += TrimbleData.lengthOfPage;
                            // countOfPage counts the bytes of this page only. OnRxChar compares it
                            // with lengthOfPage to tell payload, checksum and end byte apart.
                            TrimbleData.countOfPage = 0x00;
                            return true;
                        }
                        else if (TrimbleData.queueArray[4] == 0x06 || TrimbleData.queueArray[4] == 0x11)
                        {
                            // Kinds 0x06 and 0x11 get exactly the same page bookkeeping as kind
                            // 0x00.
                            TrimbleData.totalPage = (TrimbleData.queueArray[5] & (0x0F));
                            TrimbleData.currentPage = ((TrimbleData.queueArray[5] & (0xF0)) >> 4);
                            if (TrimbleData.currentPage == 0x01)
                            {
                                TrimbleData.countOfFrame = 0;
                                TrimbleData.lengthOfFrame = 0x00;
                            }
                            TrimbleData.lengthOfFrame += TrimbleData.lengthOfPage;
                            TrimbleData.countOfPage = 0x00;
                            return true;
                        }

                    }
                    else if (TrimbleData.queueArray[2] == 0x55) //数据记录为02 55
                    {
                        // For 0x55 packets, bytes 4..7 are the first four body bytes, so they go
                        // straight into frame[0..3] and both counters start at 4. With a length
                        // byte of 100, 96 more bytes are collected and frame holds 100 bytes.
                        // These packets are always treated as a single page.
                        frame[0] = (byte)TrimbleData.queueArray[4];
                        frame[1] = (byte)TrimbleData.queueArray[5];
                        frame[2] = (byte)TrimbleData.queueArray[6];
                        frame[3] = (byte)TrimbleData.queueArray[7];
                        TrimbleData.lengthOfPage = TrimbleData.queueArray[3];
                        TrimbleData.lengthOfFrame = TrimbleData.lengthOfPage;
                        TrimbleData.totalPage = 0x01;
                        TrimbleData.currentPage = 0x01;
                        TrimbleData.countOfFrame = 4;
                        TrimbleData.countOfPage = 4;
                        return true;
                    }
                }
                // Header rejected or not yet complete: drop the oldest byte and wait for the next
                // one.
                TrimbleData.headArray.RemoveAt(0);

            }

            return false;

        }

        /// <summary>
        /// Consumes one body byte and returns whether the packet is still open. countOfPage decides
        /// the byte's role: below lengthOfPage it is payload, equal to it the byte is the checksum,
        /// and one higher it is the end byte. A failure replaces the parser state and returns
        /// false, so header hunting restarts with the next byte and the bytes already consumed are
        /// not rescanned.
        /// </summary>
        private bool OnRxChar(byte ch)  //判断是否为合法的Mess帧  否则就不要这个数据
        {

            if (TrimbleData.countOfPage < TrimbleData.lengthOfPage)
            {
                TrimbleData.checksum += ch;
                // Stops a body that would run past frame's 4096 bytes. Multi-page records can
                // reach this limit, because countOfFrame keeps growing across pages.
                if (TrimbleData.countOfFrame >= frame.Length)
                {
                    TrimbleData = new TrimbleFormat();
                    TrimbleData.headArray.Clear();
                    return false;
                }

                // countOfFrame indexes the whole record across pages, while countOfPage counts
                // only this page; both advance together.
                frame[TrimbleData.countOfFrame++] = ch;
                TrimbleData.countOfPage++;
                return true;
            }
            else if (TrimbleData.countOfPage == TrimbleData.lengthOfPage)
            {
                // Only the low eight bits of the running sum are compared: a sum of 0x1234 must be
                // followed by a checksum byte of 0x34.
                if (ch != (byte)(TrimbleData.checksum % 256))
                {
                    TrimbleData = new TrimbleFormat();
                    return false;
                }
                // Moving one past lengthOfPage makes the next byte be treated as the end byte.
                TrimbleData.countOfPage++;
                return true;

            }
            else if (TrimbleData.countOfPage == (TrimbleData.lengthOfPage + 1))
            {
                // The packet is dispatched only when the end byte is 0x03. Either way the header
                // window is cleared and false is returned. The page counters in the parser state
                // are kept, so the next page of a multi-page record continues the same frame.
                if (ch == 0x03)
                {
                    switch (TrimbleData.queueArray[2])
                    {
                        case 0x57:
                            OnTrimble0x57();
                            break;
                        case 0x55:
                            OnTrimble0x55();
                            break;
                        default:
                            break;
                    }

                }
                TrimbleData.headArray.Clear();
            }
            else if (TrimbleData.countOfPage > (TrimbleData.lengthOfPage + 1))
            {
                // Reached, for example, by a 0x55 header whose length byte is below 3, because
                // countOfPage then already starts at 4. With a length of exactly 3 the very next
                // byte is taken as the end byte, and with 4 it is taken as the checksum.
                TrimbleData = new TrimbleFormat();
                return false;
            }
            return false;
        }

        /// <summary>
        /// Copies N bytes ending at index end into dest in reverse: dest[0] = soure[end], dest[N-1]
        /// = soure[end-N+1]. Every multi-byte field is read this way, so a value stored most
        /// significant byte first arrives in the order BitConverter expects on a little-endian
        /// machine. Example: soure[5..6] = 01 02 with N = 2 and end = 6 gives dest = 02 01, which
        /// ToInt16 reads there as 258.
        /// </summary>
        public void MyCopy(byte[] soure, byte[] dest, int N, int end)
        {
            for (int i = 0; i < N; ++i)
            {
                dest[i] = soure[end - i];
            }
        }//拷贝数组 从结尾反向拷贝
        /// <summary>
        /// Runs after the end byte of each 0x57 page. Earlier pages are only counted. On the last
        /// page, if byte 6 matches the reply captured on page 1, the concatenated frame is decoded
        /// by the record kind in header byte 4: 0x11 station coordinates, 0x00 GPS-only
        /// observations, 0x06 multi-system observations. A mismatched reply drops the whole record.
        /// </summary>
        protected void OnTrimble0x57()
        {
            if (TrimbleData.currentPage == 1)
            {
                TrimbleData.pageCount = 1;
                // Page 1 captures the reply byte that the last page of the same record must
                // repeat.
                TrimbleData.reply = TrimbleData.queueArray[6];
            }
            else
            {
                TrimbleData.pageCount++;
            }
            if (TrimbleData.currentPage == TrimbleData.totalPage)
            {
                // The page counter is reset before decoding, so the next record starts fresh
                // whether or not this one is accepted.
                TrimbleData.pageCount = 0;
                if (TrimbleData.reply == TrimbleData.queueArray[6])
                {
                    //解析测站坐标    WGS84 (B,L,H)
                    if (TrimbleData.queueArray[4] == 0x11)    //WGS84 (B,L,H)  
                    {
                        double[] _data_BLH = new double[3]; //  for send PosBL
                        // Rebuilds the four page-header bytes in front of the frame, so offsets
                        // below can be counted from the record start; frame byte k lands at data[k
                        // + 4].
                        data[0] = (byte)TrimbleData.queueArray[4];
                        data[1] = (byte)TrimbleData.queueArray[5];
                        data[2] = (byte)TrimbleData.queueArray[6];
                        data[3] = (byte)TrimbleData.queueArray[7];
                        frame.CopyTo(data, 4);


                        byte[] buffdouble = new byte[8];// for convert double
                        // Three big-endian doubles follow, at data[4..11], data[12..19] and
                        // data[20..27]. Each is read by giving MyCopy the index of its last byte:
                        // 11, 19 and 27.
                        int where = 3;
                        where += 8;
                        MyCopy(data, buffdouble, 8, where);
                        _data_BLH[0] = BitConverter.ToDouble(buffdouble, 0);
                        where += 8;
                        MyCopy(data, buffdouble, 8, where);
                        _data_BLH[1] = BitConverter.ToDouble(buffdouble, 0);
                        where += 8;
                        MyCopy(data, buffdouble, 8, where);
                        _data_BLH[2] = BitConverter.ToDouble(buffdouble, 0);
                        bool judgePos = true;
                        // Latitude and longitude must be within pi/2 and pi, so they are taken as
                        // radians, and height must lie within ±20000. A triple that is all near
                        // zero counts as an empty fix and is dropped; (0, 0, 0) fails the second
                        // test.
                        if (Math.Abs(_data_BLH[0]) > Math.PI / 2 || Math.Abs(_data_BLH[1]) > Math.PI || Math.Abs(_data_BLH[2]) > 20000)
                            judgePos = false;
                        else if (Math.Abs(_data_BLH[0]) < 1E-20 && Math.Abs(_data_BLH[1]) < 1E-20 && Math.Abs(_data_BLH[2]) < 1E-20)
                        {
                            judgePos = false;
                        }
                        if (judgePos)
                        {
                            PosBLHlist.Add(_data_BLH);
                            this._bIs_POSBLHFinished = true;
                        }
                    }
                    else if (TrimbleData.queueArray[4] == 0x00)
                    {
                        // Same header rebuild as the coordinate record, so data[3] is the flags
                        // byte and data[4] is the first frame byte.
                        data[0] = (byte)TrimbleData.queueArray[4];
                        data[1] = (byte)TrimbleData.queueArray[5];
                        data[2] = (byte)TrimbleData.queueArray[6];
                        data[3] = (byte)TrimbleData.queueArray[7];
                        frame.CopyTo(data, 4);
                        byte[] buffdouble = new byte[8];// for convert double
                        byte[] buffsingle = new byte[4];// for convert single
                        byte[] buffshort = new byte[2];  // for convert  int16   
                        int lengthOfGpsData = (int)data[4];

                        // Bit 0 of the flags byte data[3] selects one of two per-satellite
                        // layouts. In this one, signal strength is a single byte in quarter units
                        // and the L2 range is a 4-byte float offset from the L1 range.
                        if ((data[3] & 0x01) == 1)   //标准Gps数据
                        {
                            // Both layouts share the record header. A double at data[4..11]
                            // divided by 1000 is the epoch time, a second double at data[12..19]
                            // goes to DatumTime, and data[20] is the satellite count.
                            MyCopy(data, buffdouble, 8, 11);
                            double time = ((double)BitConverter.ToDouble(buffdouble, 0)) / 1000; //为了获取周内秒
                            MyCopy(data, buffdouble, 8, 19);
                            double DatumTime = BitConverter.ToDouble(buffdouble, 0) / 1000;
                            int num = (int)data[20];
                            List<GPSData.GpsObsev> GpsData = new List<GPSData.GpsObsev>();
                            GpsData.Clear();
                            // Satellite blocks start at data[21]; i always points at the byte
                            // about to be read, or at the last byte of a field just before MyCopy
                            // reads it.
                            int i = 4;
                            i = i + 17;
                            for (int j = 0; j < num; j++)
                            {
                                // Stops before a satellite whose block could run past data; the
                                // epoch keeps the satellites already read.
                                if (i + 43 > data.Length)
                                    break;
                                // The satellite number is reduced modulo 33, so a byte of 33 gives
                                // 0 and 40 gives 7.
                                int id = data[i] % 33;
                                i++;
                                byte mess = data[i];
                                i++;
                                byte messCodeType = data[i];      //获取码波数据
                                i++;
                                byte codeType = data[i];        //获取码波类型
                                i = i + 2;
                                // For the first satellite, the number is at 21, the flags at 22,
                                // two code bytes at 23 and 24, and this 2-byte field at 25..26.
                                MyCopy(data, buffshort, 2, i);
                                short code = BitConverter.ToInt16(buffshort, 0);

                                double C1 = 0;
                                double L1 = 0;
                                double P1 = 0;
                                double D1 = 0;
                                GPSData.GpsObsev gpsEv = new GPSData.GpsObsev();
                                gpsEv.Prn = (short)id;
                                // Bit 6 of the satellite flags marks an L1 block. It holds a
                                // strength byte divided by 4 for S1 (180 becomes 45.0), a double
                                // range for C1, a double phase stored negated for L1, and a 4-byte
                                // float Doppler for D1. For the first satellite these sit at 27,
                                // 28..35, 36..43 and 44..47.
                                if (((mess & 0x40) >> 6) == 0x01)
                                {
                                    i++;
                                    C1 = data[i] / 4.0;
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    P1 = BitConverter.ToDouble(buffdouble, 0);
                                    i = i + 8;

                                    MyCopy(data, buffdouble, 8, i);
                                    L1 = BitConverter.ToDouble(buffdouble, 0);
                                    i = i + 4;
                                    MyCopy(data, buffsingle, 4, i);
                                    D1 = BitConverter.ToSingle(buffsingle, 0);

                                    gpsEv.C1 = P1;
                                    gpsEv.D1 = D1;
                                    gpsEv.L1 = -L1;
                                    gpsEv.S1 = C1;
                                }
                                // Bit 0 marks an L2 block: a strength byte divided by 4 for S2, a
                                // double phase stored negated for L2, then a float added to the L1
                                // range to give P2. If the L1 block was absent, that base is 0.
                                if (((mess & 0x01) == 0x01))
                                {
                                    i++;
                                    double D = data[i] / 4.0;
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    double P2 = BitConverter.ToDouble(buffdouble, 0);
                                    i = i + 4;
                                    MyCopy(data, buffsingle, 4, i);
                                    double Q = BitConverter.ToSingle(buffsingle, 0);
                                    Q = Q + P1;
                                    gpsEv.S2 = D;
                                    gpsEv.P2 = Q;
                                    gpsEv.L2 = -P2;
                                }
                                // Bit 1 of data[3] adds three bytes per satellite, which are
                                // skipped here. The following i++ steps from the last byte read to
                                // the first byte of the next satellite.
                                if (((data[3] & 0x02) >> 1) == 0x01)  //扩展的GPS原始数据   还有 Glonass原始数据
                                {
                                    i += 3;
                                }

                                i++;

                                GpsData.Add(gpsEv);
                            }
                            Observ observ = new Observ();
                            GPSData.GPStime gPStime = new GPSData.GPStime();
                            gPStime.Week = 0;
                            // This record carries only seconds, so the week comes from CurNavTime,
                            // moved by one when the gap exceeds half a week (302400 of 604800 s).
                            // Example: CurNavTime at week W, 10 s, and an observation at 604790 s
                            // give a gap of 604780 > 302400, so the epoch goes to week W-1. The
                            // reverse gap gives W+1. Without a positive CurNavTime.Week nothing is
                            // stored.
                            if (CurNavTime.Week > 0)   //如果有星历才有周 有效
                            {
                                if (time - CurNavTime.Second > 302400)   // 周跳
                                {
                                    gPStime.Week = CurNavTime.Week - 1;
                                }
                                else if (time - CurNavTime.Second < -302400)    //周+1 跳
                                {
                                    gPStime.Week = CurNavTime.Week + 1;
                                }
                                else
                                {
                                    gPStime.Week = CurNavTime.Week;
                                }
                                gPStime.Second = time;
                                observ.Gpstime = gPStime;
                                observ.GpsObsevN = GpsData.ToArray();
                                observ.obsnum = observ.GpsObsevN.Length;
                              

                                // An epoch is stored only if at least one satellite was decoded.
                                // Its GLONASS part is set to a new empty GloOneObserv, because
                                // this record holds GPS only.
                                if (observ.GpsObsevN.Length > 0)
                                {
                                    GnssEpoch = new EpochObserv();
                                    GnssEpoch.EpochTime = observ.Gpstime.Clone();
                                    GnssEpoch.Gps = observ;
                                    GnssEpoch.Glo = new GloOneObserv();
                                    this.GNSSObservs.Add(GnssEpoch);
                                    this._bIs_1004Finished = true;
                                }
                            }
                        }
                        else if ((data[3] & 0x01) == 0) //原始数据GPSData
                        {
                            // Bit 0 clear: every measurement is a double. The L1 block holds five
                            // doubles and the L2 block three. The record header, the week
                            // resolution and the storage match the other layout.
                            MyCopy(data, buffdouble, 8, 11);
                            double time = ((double)BitConverter.ToDouble(buffdouble, 0)) / 1000; //为了获取周内秒
                            MyCopy(data, buffdouble, 8, 19);
                            double DatumTime = BitConverter.ToDouble(buffdouble, 0) / 1000;
                            int num = (int)data[20];
                            List<GPSData.GpsObsev> GpsData = new List<GPSData.GpsObsev>();
                            GpsData.Clear();
                            int i = 4;

                            i = i + 17;
                            for (int j = 0; j < num; j++)
                            {
                                // Same early stop as the other layout, with a larger bound for
                                // these longer all-double blocks.
                                if (i + 76 > data.Length)
                                    break;
                                int id = data[i] % 33;
                                i++;
                                byte mess = data[i];
                                i++;
                                byte messCodeType = data[i];      //获取码波数据
                                i++;
                                byte codeType = data[i];        //获取码波类型
                                i = i + 2;
                                // Two 2-byte fields follow the code bytes, at data[25..26] and
                                // data[27..28] for the first satellite; they go to code and
                                // ushortcode.
                                MyCopy(data, buffshort, 2, i);
                                short code = BitConverter.ToInt16(buffshort, 0);
                                i = i + 2;
                                MyCopy(data, buffshort, 2, i);
                                ushort ushortcode = BitConverter.ToUInt16(buffshort, 0);
                                GPSData.GpsObsev gpsEv = new GPSData.GpsObsev();
                                gpsEv.Prn = (short)id;

                                double C1 = 0;
                                // L1 block: five doubles, taken in order, go to S1, C1, L1
                                // (negated) and D1; the fifth is read past without being stored.
                                if (((mess & 0x40) >> 6) == 0x01)
                                {
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    double P1 = BitConverter.ToDouble(buffdouble, 0);
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    C1 = BitConverter.ToDouble(buffdouble, 0);
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    double L1 = BitConverter.ToDouble(buffdouble, 0);
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    double D1 = BitConverter.ToDouble(buffdouble, 0);
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    BitConverter.ToDouble(buffdouble, 0);

                                    gpsEv.C1 = C1;
                                    gpsEv.D1 = D1;
                                    gpsEv.L1 = -L1;
                                    gpsEv.S1 = P1;
                                }
                                // L2 block: three doubles go to S2, L2 (negated) and P2. P2 is an
                                // offset added to the C1 read in the L1 block, or to 0 without
                                // one.
                                if (((mess & 0x01) == 0x01))
                                {
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    double P2 = BitConverter.ToDouble(buffdouble, 0);

                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    double L2 = BitConverter.ToDouble(buffdouble, 0);
                                    i = i + 8;
                                    MyCopy(data, buffdouble, 8, i);
                                    double D2 = BitConverter.ToDouble(buffdouble, 0);
                                    D2 += C1;
                                    gpsEv.S2 = P2;
                                    gpsEv.P2 = D2;
                                    gpsEv.L2 = -L2;

                                }

                                // The extended layout adds four bytes per satellite, read into
                                // locals and not stored.
                                if (((data[3] & 0x02) >> 1) == 0x01)  //扩展的GPS原始数据   还有 Glonass原始数据
                                {
                                    i = i + 1;
                                    byte byte0 = data[i];
                                    i = i + 1;
                                    byte byte1 = data[i];
                                    i = i + 1;
                                    byte byte2 = data[i];
                                    i = i + 1;
                                    byte byte3 = data[i];
                                }

                                i++;
                                GpsData.Add(gpsEv);
                            }
                            Observ observ = new Observ();
                            GPSData.GPStime gPStime = new GPSData.GPStime();
                            gPStime.Week = 0;
                            if (CurNavTime.Week > 0)   //如果有星历才有周 有效
                            {
                                if (time - CurNavTime.Second > 302400)   // 周跳
                                {
                                    gPStime.Week = CurNavTime.Week - 1;
                                }
                                else if (time - CurNavTime.Second < -302400)    //周+1 跳
                                {
                                    gPStime.Week = CurNavTime.Week + 1;
                                }
                                else
                                {
                                    gPStime.Week = CurNavTime.Week;
                                }
                                gPStime.Second = time;
                                observ.Gpstime = gPStime;
                                observ.GpsObsevN = GpsData.ToArray();
                                observ.obsnum = observ.GpsObsevN.Length;

                                
                                if (observ.GpsObsevN.Length > 0)
                                {
                                    GnssEpoch = new EpochObserv();
                                    GnssEpoch.EpochTime = observ.Gpstime.Clone();
                                    GnssEpoch.Gps = observ;
                                    GnssEpoch.Glo = new GloOneObserv();
                                    this.GNSSObservs.Add(GnssEpoch);
                                    this._bIs_1004Finished = true;
                                }
                            }
                        }
                    }
                    else if (TrimbleData.queueArray[4] == 0x06)//多系统原始观测数据
                    {
                        // Multi-system record: a header block, then per-satellite blocks, each
                        // followed by measurement cells. Every read below uses data index
                        // lengthOfGpsData + where. Since where starts at 4, that is frame index
                        // lengthOfGpsData + where - 4, so the satellites start right after a
                        // header block whose length byte is frame[0].
                        data[0] = (byte)TrimbleData.queueArray[4];
                        data[1] = (byte)TrimbleData.queueArray[5];
                        data[2] = (byte)TrimbleData.queueArray[6];
                        data[3] = (byte)TrimbleData.queueArray[7];
                        frame.CopyTo(data, 4);

                        byte[] buffHalf = new byte[6];// for convert 6 bytes
                        byte[] buffdouble = new byte[4];// for convert int32
                        byte[] buffshort = new byte[2];  // for convert  int16   
                        int lengthOfGpsData = (int)data[4];
                        // Header fields: week as a 2-byte integer at data[5..6] and time in
                        // milliseconds as a 4-byte integer at data[7..10], divided by 1000 to give
                        // seconds.
                        MyCopy(data, buffshort, 2, 6);//week
                        int week = BitConverter.ToInt16(buffshort, 0);

                        MyCopy(data, buffdouble, 4, 10);
                        double time1 = BitConverter.ToInt32(buffdouble, 0) / 1000.0;  //为了和广播星历比较 获取实际的周内秒

                        double clockoffset = 0;
                        // The clock offset is a 24-bit two's-complement value at data[11..13],
                        // scaled by 2^-19. FF FF FF gives 16777215 - 2^24 = -1, i.e. -1/524288; 00
                        // 08 00 gives 2048/524288 = 0.00390625.
                        int sign = (data[11] & 0x80) >> 7;
                        Int32 val = (data[11] * 65536) + (data[12] * 256) + data[13];
                        if (sign == 0x01)
                        {
                            val = (Int32)(val - (Math.Pow(2, 24)));
                        }
                        clockoffset = val / (Math.Pow(2, 19));
                        // Only weeks 1001..2500 are decoded. A week above 2500 returns at once,
                        // and one at or below 1000 skips the record; in both cases no epoch is
                        // stored.
                        if (week > 1000)
                        {
                            if (week > 2500) return;
                            // data[14] is the satellite count and data[15] a flag byte. One
                            // GPS-style slot and one BeiDou slot are created per satellite, so
                            // index i addresses both lists. Slots whose Prn ends up non-positive
                            // are removed after the loop.
                            int nsvsinfiling = (int)data[14];
                            byte anergyflag = data[15];

                            List<GPSData.GpsObsev> Gpsobservs = new List<GPSData.GpsObsev>();
                            List<GPSData.CmpObsev> Cmpobservs = new List<GPSData.CmpObsev>();
                            for (int i = 0; i < nsvsinfiling; ++i)
                            {
                                GPSData.GpsObsev gpsobserv = new GPSData.GpsObsev(); //先新建这么多颗 看实际做多少颗轨道
                                Gpsobservs.Add(gpsobserv);
                                GPSData.CmpObsev Cmpobserv = new GPSData.CmpObsev();
                                Cmpobservs.Add(Cmpobserv);
                            }
                            int where = 4;

                            // Flag bit 5 means an optional block precedes the satellites. Its
                            // first byte is its length, and the whole block is skipped.
                            if ((SByte)((anergyflag & 0x20) >> 5) == 0x01)
                            {
                                int bytesofdata = (int)data[lengthOfGpsData + where];
                                where += bytesofdata;
                            }
                            for (int i = 0; i < nsvsinfiling; ++i)
                            {
                                // Each satellite header begins with the block length, the
                                // satellite number and the constellation type in the low six bits,
                                // followed by a channel byte and the cell count. The loop stops if
                                // these would run past data.
                                if (lengthOfGpsData + where + 4 >= data.Length) break;
                                UInt16 bytesofsatellite = (UInt16)data[lengthOfGpsData + where];
                                where++;
                                int satellitetype = data[lengthOfGpsData + where];
                                where++;
                                int datatype = data[lengthOfGpsData + where] & (0x3F);
                                where++;

                                // Maps the satellite number into one shared Prn space. Type 0
                                // keeps 1..32, type 2 adds 37 (38..66), type 3 adds 300 (301..339)
                                // and type 4 adds 300 (492..555). Types 7 and 10, folded into 7,
                                // add 160. Out-of-range numbers, type 1, unknown types and numbers
                                // of 0 or less drop 1000 and are removed later. Example: type 2,
                                // number 5 becomes 42, later GLONASS 5.
                                if (satellitetype <= 0)
                                    satellitetype = satellitetype - 1000;
                                else if (datatype == 0)
                                {
                                    if (satellitetype > 32)
                                        satellitetype = satellitetype - 1000;
                                }
                                else if (datatype == 1)
                                    satellitetype = satellitetype - 1000;
                                else if (datatype == 2)
                                {
                                    if (satellitetype >= 30)
                                        satellitetype = satellitetype - 1000;
                                    else
                                        satellitetype = satellitetype + 37;
                                }
                                else if ((datatype == 7) || (datatype == 10))
                                {
                                    datatype = 7;
                                    if (satellitetype >= 64)
                                        satellitetype = satellitetype - 1000;
                                    else
                                        satellitetype = satellitetype + 160;
                                    // The BeiDou slot keeps the receiver's own number, so an
                                    // out-of-range BeiDou satellite ends up negative there and is
                                    // removed.
                                    Cmpobservs[i].Prn = (short)(satellitetype - 160);

                                }
                                else if (datatype == 3)
                                {
                                    if (satellitetype >= 40)
                                        satellitetype = satellitetype - 1000;
                                    else
                                        satellitetype = satellitetype + 300;
                                }
                                else if (datatype == 4)
                                {
                                    if (satellitetype < 192)
                                        satellitetype = satellitetype - 1000;
                                    else
                                        satellitetype = satellitetype + 300;
                                }
                                else
                                    satellitetype = satellitetype - 1000;


                                byte datacontents = 0;
                                // The GPS-style slot always gets the mapped number, even for
                                // BeiDou. There, 161..223 later falls into the catch-all and is
                                // dropped from the GPS list, leaving BeiDou data only in
                                // Cmpobservs.
                                Gpsobservs[i].Prn = (short)satellitetype; //解耦卫星号

                                byte nyb = data[lengthOfGpsData + where];
                                // The channel byte goes to chl; the GLONASS Doppler conversion
                                // later passes it to the wavelength helpers in GPSData.Constant.
                                Gpsobservs[i].chl = nyb;
                                where++;

                                datacontents = (byte)data[lengthOfGpsData + where];
                                where++;

                                // A cell count outside 1..5 voids the satellite in both lists and
                                // sets where to bytesofsatellite bytes past the start of the
                                // block.
                                if (datacontents > 5 || datacontents <= 0)
                                {
                                    where = where + bytesofsatellite - 5;
                                    Gpsobservs[i].Prn = (short)(Gpsobservs[i].Prn - 1000);
                                    Cmpobservs[i].Prn = (short)(Cmpobservs[i].Prn - 1000);
                                    continue;
                                }

                                // Stops if the rest of the header would run past data.
                                if (lengthOfGpsData + where + 6 >= data.Length)
                                    break;

                                byte lli = data[lengthOfGpsData + where];
                                where++;

                                byte ssi = data[lengthOfGpsData + where];
                                where++;


                                // codestate is followed by a 4-byte integer at block bytes 8..11,
                                // which goes to msec. Setting where to the block start plus
                                // bytesofsatellite takes the header length from the block itself:
                                // 12 leaves where right after msec.
                                byte codestate = data[lengthOfGpsData + where];
                                where = where + 4;
                                MyCopy(data, buffdouble, 4, lengthOfGpsData + where);
                                int msec = (int)BitConverter.ToInt32(buffdouble, 0) / 1000;  //换算到实际ms

                                where += bytesofsatellite - 12;
                                where++;

                                if (lengthOfGpsData + where > data.Length)
                                    break;
                                // Each cell starts with its total length, a cell kind byte and a
                                // tracking byte (nyb2, read without advancing). The loop step
                                // ++where, after the end-of-cell adjustment, lands on byte
                                // cellbytes of the cell, which is the start of the next one. For a
                                // first cell with cellbytes 24, the body ends at offset 23 and the
                                // step moves to 24.
                                for (int j = 0; j < datacontents; ++j, ++where)
                                {
                                    if (lengthOfGpsData + where + 2 >= data.Length)
                                        break;
                                    int cellbytes = data[lengthOfGpsData + where];
                                    where++;

                                    byte cell_type = data[lengthOfGpsData + where];
                                    where++;

                                    // Needs at least max(cellbytes, 20) bytes after the tracking
                                    // byte before the cell is read; otherwise the remaining cells
                                    // of this satellite are abandoned.
                                    if (lengthOfGpsData + where + Math.Max(cellbytes, 20) >= data.Length)
                                        break;
                                    int nyb2 = data[lengthOfGpsData + where];

                                    // Primary cells are kind 0 for types 0/2/3/4 and kind 6 for
                                    // BeiDou. Strength is an int16 divided by 10 at cell bytes
                                    // 3..4, followed by a range. Only a satellite's first cell
                                    // carries a full 4-byte range scaled by 2^-7; later cells
                                    // carry a signed 2-byte offset scaled by 2^-8. Example: a
                                    // 4-byte value of 2560000000 gives 20000000.0, and an offset
                                    // of 512 adds 2.0.
                                    if (((datatype == 0 || datatype == 2 || datatype == 3 || datatype == 4) && cell_type == 0)
                                        || (datatype == 7 && cell_type == 6))
                                    {
                                        int readbytes = 0;
                                        where = where + 2;
                                        MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                        double icode = (double)BitConverter.ToInt16(buffshort, 0) / 10;
                                        int rangeType = 0;
                                        // The tracking byte picks the slot for the full range.
                                        // Tracking 0 (23 for type 3) fills C1/Ch1; 1 and up for
                                        // types 0/2, or 30 for type 4, fills P1/Ch1A; 26 fills the
                                        // BeiDou C1. Any other tracking value still consumes the
                                        // four bytes.
                                        if (j == 0)
                                        {
                                            if (((datatype == 0 || datatype == 2 || datatype == 4) && nyb2 == 0)
                                                || (datatype == 3 && nyb2 == 23))
                                            {
                                                where = where + 4;
                                                MyCopy(data, buffdouble, 4, lengthOfGpsData + where);
                                                double C1 = ((double)BitConverter.ToUInt32(buffdouble, 0)) / Math.Pow(2, 7);
                                                Gpsobservs[i].C1 = C1;
                                                rangeType = 0;
                                                Gpsobservs[i].Ch1 = GetCode(nyb2);
                                            }
                                            else if (((datatype == 0 || datatype == 2) && nyb2 >= 1)
                                                || (datatype == 4 && nyb2 == 30))
                                            {
                                                where = where + 4;
                                                MyCopy(data, buffdouble, 4, lengthOfGpsData + where);
                                                double P1 = ((double)BitConverter.ToUInt32(buffdouble, 0)) / Math.Pow(2, 7);
                                                Gpsobservs[i].P1 = P1;
                                                rangeType = 1;
                                                Gpsobservs[i].Ch1A = GetCode(nyb2);
                                            }
                                            else if (datatype == 7 && nyb2 == 26)
                                            {
                                                where = where + 4;
                                                MyCopy(data, buffdouble, 4, lengthOfGpsData + where);
                                                double C2 = ((double)BitConverter.ToUInt32(buffdouble, 0)) / Math.Pow(2, 7);
                                                rangeType = 0;
                                                Cmpobservs[i].C1 = C2;
                                                Cmpobservs[i].Ch1 = GetCode(nyb2);
                                            }
                                            else
                                            {
                                                where = where + 4;
                                            }
                                            readbytes = 4;
                                        }
                                        else
                                        {
                                            // Later primary cells: tracking 0 adds its offset to
                                            // C1 itself, while the P1 and BeiDou branches form
                                            // their value from the existing C1 plus the offset.
                                            if ((datatype == 0 || datatype == 2 || datatype == 3 || datatype == 4) && nyb2 == 0)
                                            {
                                                where = where + 2;
                                                MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                                double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);
                                                Gpsobservs[i].C1 += icode2;
                                                rangeType = 0;
                                                Gpsobservs[i].Ch1 = GetCode(nyb2);
                                            }
                                            else if (((datatype == 0 || datatype == 2) && nyb2 >= 1) || (datatype == 4 && nyb2 == 30))
                                            {
                                                where = where + 2;
                                                MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                                double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);
                                                Gpsobservs[i].P1 = Gpsobservs[i].C1 + icode2;
                                                rangeType = 1;
                                                Gpsobservs[i].Ch1A = GetCode(nyb2);
                                            }
                                            else if (datatype == 7 && nyb2 == 26)
                                            {
                                                where = where + 2;
                                                MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                                double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);
                                                rangeType = 0;
                                                Cmpobservs[i].C1 += icode2;
                                                Cmpobservs[i].Ch1 = GetCode(nyb2);
                                            }
                                            else
                                            {
                                                where = where + 2;
                                            }
                                            readbytes = 2;
                                        }

                                        where = where + 6;
                                        // The carrier phase is the signed 48-bit value in the six
                                        // bytes ending here, scaled by -2^-15; a raw 32768 becomes
                                        // -1.0.
                                        MyCopy(data, buffHalf, 6, lengthOfGpsData + where);
                                        double phase = Inter6(buffHalf) / (-1 * Math.Pow(2, 15));

                                        where++;
                                        where++;

                                        // The flag byte follows the phase. If bit 7 is set,
                                        // another flag byte follows. If that byte has bit 1 set,
                                        // the first range overflowed its 4-byte field, and
                                        // RANGE_OVERFLOW_LIMIT is added to C1 in both lists or to
                                        // P1.
                                        int dataflag = data[lengthOfGpsData + where];
                                        if ((SByte)((dataflag & 0x80) >> 7) == 0x01)
                                        {
                                            int extendLockTime = data[lengthOfGpsData + where + 1];
                                            if ((SByte)((extendLockTime & 0x02) >> 1) == 0x01)
                                            {
                                                if (rangeType == 0)
                                                {
                                                    Gpsobservs[i].C1 += RANGE_OVERFLOW_LIMIT;
                                                    Cmpobservs[i].C1 += RANGE_OVERFLOW_LIMIT;
                                                }
                                                else
                                                {
                                                    Gpsobservs[i].P1 += RANGE_OVERFLOW_LIMIT;
                                                }
                                            }
                                        }
                                        // nyb0 is the distance from the flag byte to the last byte
                                        // of the 3-byte Doppler: 3 normally, 4 with one extension
                                        // byte, 5 when that byte's bit 7 announces a second one.
                                        int nyb0 = 3;
                                        if ((SByte)((dataflag & 0x80) >> 7) == 0x01)
                                        {
                                            nyb0++;
                                            int nyb02 = data[lengthOfGpsData + where + 1];
                                            if ((SByte)((nyb02 & 0x80) >> 7) == 0x01)
                                            {
                                                nyb0++;
                                            }
                                        }
                                        double D1 = 0;
                                        // Doppler is present only when flag bit 2 is set. It is a
                                        // signed 24-bit value scaled by -2^-8, so raw 256 gives
                                        // -1.0; otherwise D1 stays 0.
                                        if ((SByte)((dataflag & 0x04) >> 2) == 0x01)
                                        {
                                            byte[] buffer3 = new byte[3];
                                            MyCopy(data, buffer3, 3, lengthOfGpsData + where + nyb0);
                                            D1 = Inter3(buffer3) / (-1 * Math.Pow(2, 8));
                                            Gpsobservs[i].D1 = D1;
                                        }
                                        // readbytes counts the range (4 or 2) plus 10 fixed bytes.
                                        // Subtracting it and the 3 leading bytes from cellbytes
                                        // leaves where on the cell's last byte, however many
                                        // extension bytes were present.
                                        readbytes += 10;
                                        where += (cellbytes - 3 - readbytes);
                                        // The first primary signal, or any with tracking 0, fills
                                        // L1/S1/D1; another primary signal on the same satellite,
                                        // arriving after L1 is set, goes to the A slots.
                                        if (nyb2 == 0 || Math.Abs(Gpsobservs[i].L1) == 0)
                                        {
                                            Gpsobservs[i].L1 = phase;
                                            Gpsobservs[i].S1 = icode;
                                            Gpsobservs[i].D1 = D1;
                                        }
                                        else
                                        {
                                            Gpsobservs[i].L1A = phase;
                                            Gpsobservs[i].S1A = icode;
                                            Gpsobservs[i].D1A = D1;
                                        }

                                        // BeiDou primary cells also fill the BeiDou slot, which is
                                        // the only copy kept for that system.
                                        if (datatype == 7)
                                        {
                                            Cmpobservs[i].L1 = phase;
                                            Cmpobservs[i].S1 = icode;
                                            Cmpobservs[i].D1 = D1;
                                        }
                                    }
                                    else if (((datatype == 0 || datatype == 2 || datatype == 4) && cell_type == 1)
                                            || (datatype == 7 && cell_type == 3))
                                    {
                                        // Second-frequency cells are kind 1 for types 0/2/4 and
                                        // kind 3 for BeiDou. They carry only a 2-byte range
                                        // offset, so they are skipped while neither list has a
                                        // primary range. Skipping puts where on the cell's last
                                        // byte, and the loop step then reaches the next cell.
                                        if (Math.Abs(Gpsobservs[i].C1) == 0 && Math.Abs(Cmpobservs[i].C1) == 0)
                                        {
                                            where = where + cellbytes - 3;
                                            continue;
                                        }

                                        where = where + 2;
                                        MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                        double icode = (double)BitConverter.ToInt16(buffshort, 0) / 10;

                                        // Tracking 0 for types 0/2, or 3..5 for types 0/4, builds
                                        // C2A. Tracking 1..2 for types 0/2, or 28 for BeiDou,
                                        // builds P2. Anything else only consumes the two bytes.
                                        if (((datatype == 0 || datatype == 2) && nyb2 == 0) ||
                                            ((datatype == 0 || datatype == 4) && (nyb2 >= 3 && nyb2 <= 5)))
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);

                                            Gpsobservs[i].C2A = Gpsobservs[i].C1 + icode2;
                                            Gpsobservs[i].Ch2A = GetCode(nyb2);
                                        }
                                        else if (((datatype == 0 || datatype == 2) && (nyb2 >= 1 && nyb2 <= 2)) ||
                                                 (datatype == 7 && nyb2 == 28))
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);
                                            if (datatype == (int)7)
                                            {
                                                Cmpobservs[i].P2 = Cmpobservs[i].C1 + icode2;
                                                Cmpobservs[i].Ch2 = GetCode(nyb2);
                                            }
                                            else
                                            {
                                                Gpsobservs[i].P2 = Gpsobservs[i].C1 + icode2;
                                                Gpsobservs[i].Ch2 = GetCode(nyb2);
                                            }
                                        }
                                        else
                                        {
                                            where = where + 2;
                                        }

                                        where = where + 6;
                                        MyCopy(data, buffHalf, 6, lengthOfGpsData + where);
                                        // The phase and flag layout matches primary cells, but the
                                        // fixed part here is 12 bytes after the 3 leading ones: 2
                                        // strength, 2 range offset, 6 phase and 2 up to the flag
                                        // byte.
                                        double phase = Inter6(buffHalf) / (-1 * Math.Pow(2, 15));

                                        where++;
                                        where++;

                                        int dataflag = data[lengthOfGpsData + where];
                                        int nyb0 = 3;
                                        if ((SByte)((dataflag & 0x80) >> 7) == 0x01)
                                        {
                                            nyb0++;
                                            int nyb02 = data[lengthOfGpsData + where + 1];
                                            if ((SByte)((nyb02 & 0x80) >> 7) == 0x01)
                                            {
                                                nyb0++;
                                            }
                                        }
                                        double doppler = 0;
                                        if ((SByte)((dataflag & 0x04) >> 2) == 0x01)
                                        {
                                            byte[] buffer3 = new byte[3];
                                            MyCopy(data, buffer3, 3, lengthOfGpsData + where + nyb0);
                                            doppler = Inter3(buffer3) / (-1 * Math.Pow(2, 8));
                                            // This Doppler is written to Gpsobservs[i].D2 as soon
                                            // as it is read, for every type, before the slot
                                            // choice below.
                                            Gpsobservs[i].D2 = doppler;
                                        }
                                        where += (cellbytes - 3 - 12);

                                        // BeiDou fills its own L2 slots. For other types, tracking
                                        // 0, or 3..5 for types 0/4, goes to the A slots, and the
                                        // rest to the plain L2 slots.
                                        if (datatype == 7)
                                        {
                                            Cmpobservs[i].S2 = icode;
                                            Cmpobservs[i].L2 = phase;
                                            Cmpobservs[i].D2 = doppler;
                                        }
                                        else if (nyb2 == 0 || ((datatype == 0 || datatype == 4) && (nyb2 >= 3 && nyb2 <= 5)))
                                        {
                                            Gpsobservs[i].S2A = icode;
                                            Gpsobservs[i].L2A = phase;
                                            Gpsobservs[i].D2A = doppler;
                                        }
                                        else
                                        {
                                            Gpsobservs[i].S2 = icode;
                                            Gpsobservs[i].L2 = phase;
                                            Gpsobservs[i].D2 = doppler;
                                        }
                                    }
                                    else if (((datatype == 0 || datatype == 7 || datatype == 4) && cell_type == 2)
                                            || (datatype == 7 && (cell_type == 7 || cell_type == 0)))
                                    {
                                        // Third-frequency cells: kind 2 for types 0/4 and BeiDou,
                                        // plus BeiDou kinds 7 and 0. BeiDou kind 0 reaches this
                                        // branch because the primary branch takes kind 6 for
                                        // BeiDou. These cells are skipped without a primary range,
                                        // as above.
                                        if (Math.Abs(Gpsobservs[i].C1) == 0 && Math.Abs(Cmpobservs[i].C1) == 0)
                                        {
                                            where = where + cellbytes - 3;
                                            continue;
                                        }
                                        where = where + 2;
                                        MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                        double icode = (double)BitConverter.ToInt16(buffshort, 0) / 10;

                                        // Range slot: tracking 0 of type 0 builds P5. Tracking
                                        // 1..8 for types 0 and BeiDou, 29 for BeiDou, or 8 for
                                        // type 4 builds P5/Ch5 for GPS-style types; for BeiDou, 29
                                        // gives P5 and any other gives C5_3. The BeiDou kind 0
                                        // branch is reached only when none of these matched, e.g.
                                        // tracking 26.
                                        if (datatype == (int)0 && nyb2 == (int)0)
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);

                                            Gpsobservs[i].P5 = Gpsobservs[i].C1 + icode2;
                                        }
                                        else if (((datatype == 0 || datatype == 7) && (nyb2 >= 1 && nyb2 <= 8))
                                                || (datatype == 7 && nyb2 == 29)
                                                || (datatype == 4 && nyb2 == 8))
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);

                                            if (datatype == 0 || datatype == 4)
                                            {
                                                Gpsobservs[i].Ch5 = GetCode(nyb2);
                                                Gpsobservs[i].P5 = Gpsobservs[i].C1 + icode2;
                                            }
                                            else if (datatype == 7)
                                            {
                                                if (nyb2 == 29)
                                                {
                                                    Cmpobservs[i].Ch5 = GetCode(nyb2);
                                                    Cmpobservs[i].P5 = Cmpobservs[i].C1 + icode2;
                                                }
                                                else
                                                {
                                                    Cmpobservs[i].Ch5_3 = GetCode(nyb2);
                                                    Cmpobservs[i].C5_3 = Cmpobservs[i].C1 + icode2;
                                                }
                                            }
                                        }
                                        else if (datatype == 7 && cell_type == 0)
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);
                                            Cmpobservs[i].Ch1_3 = GetCode(nyb2);
                                            Cmpobservs[i].C1_3 = Cmpobservs[i].C1 + icode2;
                                        }
                                        else
                                        {
                                            where = where + 2;
                                        }

                                        where = where + 6;
                                        MyCopy(data, buffHalf, 6, lengthOfGpsData + where);
                                        double phase = Inter6(buffHalf) / (-1 * Math.Pow(2, 15));

                                        where++;
                                        where++;

                                        int dataflag = data[lengthOfGpsData + where];
                                        int nyb0 = 3;
                                        if ((SByte)((dataflag & 0x80) >> 7) == 0x01)
                                        {
                                            nyb0++;
                                            int nyb02 = data[lengthOfGpsData + where + 1];
                                            if ((SByte)((nyb02 & 0x80) >> 7) == 0x01)
                                            {
                                                nyb0++;
                                            }
                                        }
                                        double doppler = 0;
                                        if ((SByte)((dataflag & 0x04) >> 2) == 0x01)
                                        {
                                            byte[] buffer3 = new byte[3];
                                            MyCopy(data, buffer3, 3, lengthOfGpsData + where + nyb0);
                                            doppler = Inter3(buffer3) / (-1 * Math.Pow(2, 8));

                                        }
                                        where += (cellbytes - 3 - 12);

                                        // Non-BeiDou signals fill D5/S5/L5. BeiDou cells are filed
                                        // by cell kind, and kinds other than 0, 2 and 7 are read
                                        // without being stored.
                                        if (datatype != 7)
                                        {
                                            Gpsobservs[i].D5 = doppler;
                                            Gpsobservs[i].S5 = icode;
                                            Gpsobservs[i].L5 = phase;
                                        }
                                        else
                                        {
                                            switch (cell_type)
                                            {
                                                case 0:
                                                    Cmpobservs[i].L1_3 = phase;
                                                    Cmpobservs[i].S1_3 = icode;
                                                    Cmpobservs[i].D1_3 = doppler;
                                                    break;
                                                case 1:
                                                    break;
                                                case 2:
                                                    Cmpobservs[i].L5_3 = phase;
                                                    Cmpobservs[i].S5_3 = icode;
                                                    Cmpobservs[i].D5_3 = doppler;
                                                    break;
                                                case 7:
                                                    Cmpobservs[i].L5 = phase;
                                                    Cmpobservs[i].S5 = icode;
                                                    Cmpobservs[i].D5 = doppler;
                                                    break;
                                                case 15:
                                                    break;
                                                default:
                                                    break;
                                            }
                                        }
                                    }
                                    else if (datatype == 3)
                                    {
                                        // Type 3 cells other than kind 0 land here. Only the
                                        // GPS-style C1 is checked, because type 3 never sets a
                                        // BeiDou range.
                                        if (Math.Abs(Gpsobservs[i].C1) == 0)
                                        {
                                            where = where + cellbytes - 3;
                                            continue;
                                        }
                                        where = where + 2;
                                        MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                        double icode = (double)BitConverter.ToInt16(buffshort, 0) / 10;

                                        // Each recognised kind and tracking pair builds one range:
                                        // kind 2/11 P5, kind 3/11 P5A, kind 4/14 C2A, kind 5/36
                                        // P1. The other pairs only consume the two bytes.
                                        if (cell_type == 2 && nyb2 == 11)
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);

                                            Gpsobservs[i].P5 = Gpsobservs[i].C1 + icode2;
                                            Gpsobservs[i].Ch5 = GetCode(nyb2);
                                        }
                                        else if (cell_type == 3 && nyb2 == 11)
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);
                                            Gpsobservs[i].P5A = Gpsobservs[i].C1 + icode2;
                                            Gpsobservs[i].Ch5A = GetCode(nyb2);
                                        }
                                        else if (cell_type == 4 && nyb2 == 14)
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);

                                            Gpsobservs[i].C2A = Gpsobservs[i].C1 + icode2;
                                            Gpsobservs[i].Ch2A = GetCode(nyb2);
                                        }
                                        else if (cell_type == 5 && nyb2 == 36)
                                        {
                                            where = where + 2;
                                            MyCopy(data, buffshort, 2, lengthOfGpsData + where);
                                            double icode2 = (double)BitConverter.ToInt16(buffshort, 0) / Math.Pow(2, 8);

                                            Gpsobservs[i].P1 = Gpsobservs[i].C1 + icode2;
                                            Gpsobservs[i].Ch1A = GetCode(nyb2);
                                        }
                                        else
                                        {
                                            where = where + 2;
                                        }

                                        where = where + 6;
                                        MyCopy(data, buffHalf, 6, lengthOfGpsData + where);
                                        double phase = Inter6(buffHalf) / (-1 * Math.Pow(2, 15));

                                        where++;
                                        where++;

                                        int dataflag = data[lengthOfGpsData + where];
                                        int nyb0 = 3;
                                        double doppler = 0;
                                        if ((SByte)((dataflag & 0x80) >> 7) == 0x01)
                                        {
                                            nyb0++;
                                            int nyb02 = data[lengthOfGpsData + where + 1];
                                            if ((SByte)((nyb02 & 0x80) >> 7) == 0x01)
                                            {
                                                nyb0++;
                                            }
                                        }
                                        if ((SByte)((dataflag & 0x04) >> 2) == 0x01)
                                        {
                                            byte[] buffer3 = new byte[3];
                                            MyCopy(data, buffer3, 3, lengthOfGpsData + where + nyb0);
                                            doppler = Inter3(buffer3) / (-1 * Math.Pow(2, 8));
                                        }
                                        where += (cellbytes - 3 - 12);


                                        // These slot choices pair with the Galileo repacking
                                        // below, which reads D2 as D5, D5 as D7, S2 as D8 and D1A
                                        // as D6. That is why kind 2's Doppler is parked in D2 and
                                        // kind 4's in S2.
                                        if (cell_type == 2 && nyb2 == 11)
                                        {
                                            Gpsobservs[i].S5 = icode;
                                            Gpsobservs[i].L5 = phase;
                                            Gpsobservs[i].D2 = doppler;
                                        }
                                        else if (cell_type == 3 && nyb2 == 11)
                                        {
                                            Gpsobservs[i].S5A = icode;
                                            Gpsobservs[i].L5A = phase;
                                            Gpsobservs[i].D5 = doppler;
                                        }
                                        else if (cell_type == 4 && nyb2 == 14)
                                        {
                                            Gpsobservs[i].S2A = icode;
                                            Gpsobservs[i].L2A = phase;
                                            Gpsobservs[i].S2 = doppler;
                                        }
                                        else if (cell_type == 5 && nyb2 == 36)
                                        {
                                            Gpsobservs[i].S1A = icode;
                                            Gpsobservs[i].L1A = phase;
                                            Gpsobservs[i].D1A = doppler;
                                        }
                                    }
                                    else
                                    {
                                        where = where + cellbytes - 3;
                                    }
                                }
                            }

                            // Removal runs backwards so RemoveAt does not shift entries not yet
                            // visited. Every slot voided by the -1000 mapping, or never given a
                            // positive number, disappears here.
                            for (int i = Gpsobservs.Count - 1; i >= 0; --i)
                            {
                                if (Gpsobservs[i].Prn <= 0)
                                    Gpsobservs.RemoveAt(i);

                            }
                            // The BeiDou list is filtered the same way; only satellites of type 7
                            // with numbers 1..63 keep a positive Prn.
                            for (int i = Cmpobservs.Count - 1; i >= 0; --i)
                            {
                                if (Cmpobservs[i].Prn <= 0)
                                    Cmpobservs.RemoveAt(i);

                            }
                            List<GPSData.GlonassObsev> Glonassobservs = new List<GPSData.GlonassObsev>();

                            List<GPSData.GALObsev> Galobservs = new List<GPSData.GALObsev>();
                            List<GPSData.GpsObsev> Qzsobservs = new List<GPSData.GpsObsev>();

                            // Sorts by Prn, backwards because entries are removed: 493..501 is
                            // QZSS (minus 492), 301..330 Galileo (minus 300), 38..67 GLONASS
                            // (minus 37), anything else 33 or above is dropped, and 1..32 stays
                            // GPS. The catch-all must stay after the system bands.
                            for (int i = Gpsobservs.Count - 1; i >= 0; --i)   //倒溯 分拣  GPS  GLONASS  GALILEO  QZSS
                            {
                                if (Gpsobservs[i].Prn > 300 + 192 && Gpsobservs[i].Prn < 502)  //QZSS 卫星
                                {

                                    GPSData.GpsObsev newDataevent = new GPSData.GpsObsev();
                                    newDataevent.Prn = (short)(Gpsobservs[i].Prn - 300 - 192);
                                    newDataevent.S1 = Gpsobservs[i].S1;
                                    newDataevent.S1A = Gpsobservs[i].S1A;
                                    newDataevent.S2 = Gpsobservs[i].S2;
                                    newDataevent.S5 = Gpsobservs[i].S5;
                                    newDataevent.C1 = Gpsobservs[i].C1;
                                    newDataevent.P1 = Gpsobservs[i].P1;
                                    newDataevent.C2A = Gpsobservs[i].C2A;
                                    newDataevent.P5 = Gpsobservs[i].P5;
                                    newDataevent.L1 = Gpsobservs[i].L1;
                                    newDataevent.L1A = Gpsobservs[i].L1A;
                                    newDataevent.L2A = Gpsobservs[i].L2A;
                                    newDataevent.L5 = Gpsobservs[i].L5;
                                    newDataevent.Ch1 = Gpsobservs[i].Ch1;
                                    newDataevent.Ch1A = Gpsobservs[i].Ch1A;
                                    newDataevent.Ch2A = Gpsobservs[i].Ch2A;
                                    newDataevent.Ch5 = Gpsobservs[i].Ch5;
                                    newDataevent.D1 = Gpsobservs[i].D1;
                                    newDataevent.D1A = Gpsobservs[i].D1A;
                                    newDataevent.D2A = Gpsobservs[i].D2A;
                                    newDataevent.D5 = Gpsobservs[i].D5;

                                    // A missing QZSS Doppler is derived from D1 only when that
                                    // signal's phase exists. Example: D1 = -2000 gives D5 = -2000
                                    // * 0.19029 / 0.25483 ≈ -1493.5.
                                    if ((newDataevent.D1 != 0) && (newDataevent.D2A == 0) && (newDataevent.L2A != 0))
                                    {
                                        newDataevent.D2A = newDataevent.D1 * WAVELENGTH_L1 / WAVELENGTH_L2;
                                    }
                                    if ((newDataevent.D1 != 0) && (newDataevent.D5 == 0) && (newDataevent.L5 != 0))
                                    {
                                        newDataevent.D5 = newDataevent.D1 * WAVELENGTH_L1 / WAVELENGTH_L5;
                                    }
                                    Qzsobservs.Add(newDataevent);

                                    Gpsobservs.RemoveAt(i);

                                }
                                else if (Gpsobservs[i].Prn >= 301 && Gpsobservs[i].Prn <= 330)  //galileo
                                {
                                    // Galileo fields are renamed from the GPS-style slots filled
                                    // by the type 3 branch. S5A/P5A/L5A become signal 7,
                                    // S2A/C2A/L2A signal 8, and S1A/P1/L1A signal 6.
                                    GPSData.GALObsev newDataevent = new GPSData.GALObsev();
                                    newDataevent.Prn = (short)(Gpsobservs[i].Prn - 300);
                                    newDataevent.S1 = Gpsobservs[i].S1;
                                    newDataevent.S5 = Gpsobservs[i].S5;
                                    newDataevent.S7 = Gpsobservs[i].S5A;
                                    newDataevent.S8 = Gpsobservs[i].S2A;
                                    newDataevent.C1 = Gpsobservs[i].C1;
                                    newDataevent.C5 = Gpsobservs[i].P5;
                                    newDataevent.C7 = Gpsobservs[i].P5A;
                                    newDataevent.C8 = Gpsobservs[i].C2A;
                                    newDataevent.L1 = Gpsobservs[i].L1;
                                    newDataevent.L5 = Gpsobservs[i].L5;
                                    newDataevent.L7 = Gpsobservs[i].L5A;
                                    newDataevent.L8 = Gpsobservs[i].L2A;

                                    newDataevent.S6 = Gpsobservs[i].S1A;
                                    newDataevent.C6 = Gpsobservs[i].P1;
                                    newDataevent.L6 = Gpsobservs[i].L1A;
                                    newDataevent.Ch1 = Gpsobservs[i].Ch1;
                                    newDataevent.Ch5 = Gpsobservs[i].Ch5;
                                    newDataevent.Ch7 = Gpsobservs[i].Ch5A;
                                    newDataevent.Ch8 = Gpsobservs[i].Ch2A;
                                    newDataevent.Ch6 = Gpsobservs[i].Ch1A;
                                    newDataevent.D1 = Gpsobservs[i].D1;
                                    newDataevent.D5 = Gpsobservs[i].D2;
                                    newDataevent.D7 = Gpsobservs[i].D5;
                                    newDataevent.D8 = Gpsobservs[i].S2;
                                    newDataevent.D6 = Gpsobservs[i].D1A;


                                    // Each Galileo Doppler is derived from D1 only when it is
                                    // still zero and its own phase exists, using that signal's
                                    // wavelength constant.
                                    if ((newDataevent.D1 != 0) && (newDataevent.D5 == 0) && (newDataevent.L5 != 0))
                                    {
                                        newDataevent.D5 = newDataevent.D1 * WAVELENGTH_L1 / WAVELENGTH_L5;
                                    }
                                    if ((newDataevent.D1 != 0) && (newDataevent.D7 == 0) && (newDataevent.L7 != 0))
                                    {
                                        newDataevent.D7 = newDataevent.D1 * WAVELENGTH_L1 / WAVELENGTH_E5b_B2;
                                    }
                                    if ((newDataevent.D1 != 0) && (newDataevent.D8 == 0) && (newDataevent.L8 != 0))
                                    {
                                        newDataevent.D8 = newDataevent.D1 * WAVELENGTH_L1 / WAVELENGTH_E5;
                                    }
                                    if ((newDataevent.D1 != 0) && (newDataevent.D6 == 0) && (newDataevent.L6 != 0))
                                    {
                                        newDataevent.D6 = newDataevent.D1 * WAVELENGTH_L1 / WAVELENGTH_E6;
                                    }

                                    Galobservs.Add(newDataevent);

                                    Gpsobservs.RemoveAt(i);

                                }
                                else if (Gpsobservs[i].Prn >= 38 && Gpsobservs[i].Prn <= 67)  //Glonass
                                {
                                    // The GLONASS L2 Doppler ratio comes from GPSData.Constant
                                    // looked up by chl and is applied only when an L2 phase
                                    // exists. The result then goes into the new record, whose
                                    // channel field is set to 0.
                                    if ((Gpsobservs[i].D1 != 0) && (Gpsobservs[i].D2 == 0))
                                    {
                                        if ((Gpsobservs[i].L2 != 0) || (Gpsobservs[i].L2A != 0))
                                        {
                                            Gpsobservs[i].D2 = Gpsobservs[i].D1 * GPSData.Constant.GetGloL1B1(Gpsobservs[i].chl) / GPSData.Constant.GetGloL2B2(Gpsobservs[i].chl);
                                        }
                                    }

                                    GPSData.GlonassObsev newDataevent = new GPSData.GlonassObsev();
                                    newDataevent.Prn = (short)(Gpsobservs[i].Prn - 37);
                                    newDataevent.S1 = Gpsobservs[i].S1;
                                    newDataevent.S2 = Gpsobservs[i].S2;
                                    newDataevent.L1 = Gpsobservs[i].L1;
                                    newDataevent.L2 = Gpsobservs[i].L2;
                                    newDataevent.C1 = Gpsobservs[i].C1;
                                    newDataevent.P1 = Gpsobservs[i].P1;
                                    newDataevent.P2 = Gpsobservs[i].P2;
                                    newDataevent.D1 = Gpsobservs[i].D1;
                                    newDataevent.D2 = Gpsobservs[i].D2;
                                    newDataevent.channel = (int)(0);
                                    newDataevent.Ch1 = Gpsobservs[i].Ch1;
                                    newDataevent.Ch1A = Gpsobservs[i].Ch1A;
                                    newDataevent.S1A = Gpsobservs[i].S1A;
                                    newDataevent.L1A = Gpsobservs[i].L1A;
                                    newDataevent.Ch2 = Gpsobservs[i].Ch2;
                                    newDataevent.Ch2A = Gpsobservs[i].Ch2A;
                                    newDataevent.C2A = Gpsobservs[i].C2A;
                                    newDataevent.L2A = Gpsobservs[i].L2A;
                                    newDataevent.S2A = Gpsobservs[i].S2A;
                                    newDataevent.Ch5 = Gpsobservs[i].Ch5;
                                    newDataevent.Ch5A = Gpsobservs[i].Ch5A;
                                    newDataevent.P5A = Gpsobservs[i].P5A;
                                    newDataevent.S5A = Gpsobservs[i].S5A;
                                    Glonassobservs.Add(newDataevent);

                                    Gpsobservs.RemoveAt(i);
                                }
                                else if (Gpsobservs[i].Prn >= 33)    //大于32 保护不要了
                                {
                                    // Everything 33 or above outside the three bands is discarded,
                                    // including the shadow BeiDou numbers 161..223.
                                    Gpsobservs.RemoveAt(i);
                                }
                                else
                                {
                                    //各个频点的多普勒计算
                                    if ((Gpsobservs[i].D1 != 0) && (Gpsobservs[i].D2 == 0))
                                    {
                                        // GPS Doppler on L2 or L5 is derived only when a phase on
                                        // that frequency is present, in either the plain or the A
                                        // slot.
                                        if ((Gpsobservs[i].L2 != 0) || (Gpsobservs[i].L2A != 0))
                                        {
                                            Gpsobservs[i].D2 = Gpsobservs[i].D1 * WAVELENGTH_L1 / WAVELENGTH_L2;
                                        }
                                    }
                                    if ((Gpsobservs[i].D1 != 0) && (Gpsobservs[i].D5 == 0))
                                    {
                                        if ((Gpsobservs[i].L5 != 0) || (Gpsobservs[i].L5A != 0))
                                        {
                                            Gpsobservs[i].D5 = Gpsobservs[i].D1 * WAVELENGTH_L1 / WAVELENGTH_L5;
                                        }
                                    }
                                }
                            }
                            for (int i = 0; i < Cmpobservs.Count; ++i)   //北斗的多普勒计算
                            {
                                // BeiDou ratios start from the B1 wavelength: D2 uses the E5b/B2
                                // constant, D5 the B3 constant, and the _3 signals the L1 and L5
                                // constants.
                                if ((Cmpobservs[i].D1 != 0) && (Cmpobservs[i].D2 == 0))
                                {
                                    if ((Cmpobservs[i].L2 != 0) || (Cmpobservs[i].L2A != 0))
                                    {
                                        Cmpobservs[i].D2 = Cmpobservs[i].D1 * WAVELENGTH_B1 / WAVELENGTH_E5b_B2;
                                    }
                                }
                                if ((Cmpobservs[i].D1 != 0) && (Cmpobservs[i].D5 == 0))
                                {
                                    if ((Cmpobservs[i].L5 != 0) || (Cmpobservs[i].L5A != 0))
                                    {
                                        Cmpobservs[i].D5 = Cmpobservs[i].D1 * WAVELENGTH_B1 / WAVELENGTH_B3;
                                    }
                                }

                                if ((Cmpobservs[i].D1 != 0) && (Cmpobservs[i].D1_3 == 0))
                                {
                                    if ((Cmpobservs[i].L1_3 != 0))
                                    {
                                        Cmpobservs[i].D1_3 = Cmpobservs[i].D1 * WAVELENGTH_B1 / WAVELENGTH_L1;
                                    }
                                }
                                if ((Cmpobservs[i].D1 != 0) && (Cmpobservs[i].D5_3 == 0))
                                {
                                    if ((Cmpobservs[i].L5_3 != 0))
                                    {
                                        Cmpobservs[i].D5_3 = Cmpobservs[i].D1 * WAVELENGTH_B1 / WAVELENGTH_L5;
                                    }
                                }
                            }
                            // Unlike 0x00 records, this time comes from the record's own week and
                            // seconds, so CurNavTime is not consulted. The other systems get
                            // clones of the same time.
                            Observ observ = new Observ();
                            GPSData.GPStime gPStime = new GPSData.GPStime();
                            gPStime.Week = week;
                            gPStime.Second = time1;
                            observ.Gpstime = gPStime;
                            observ.GpsObsevN = Gpsobservs.ToArray();
                            observ.obsnum = observ.GpsObsevN.Length;

                            var gloonernering = new GPSData.GloOneObserv();
                            gloonernering.GlonassObsevN = Glonassobservs.ToArray();
                            gloonernering.obsnum = Glonassobservs.Count;

                            var cmponernering = new GPSData.CmpOneObserv();
                            cmponernering.CmpObsevN = Cmpobservs.ToArray();
                            cmponernering.obsnum = Cmpobservs.Count;
                            cmponernering.Gpstime = gPStime.Clone();

                            var galonering = new GPSData.GALOneObserv();
                            galonering.obsnum = Galobservs.Count;
                            galonering.Gpstime = gPStime.Clone();
                            galonering.GALObsevN = Galobservs.ToArray();

                            var qzsonering = new GPSData.Observ();
                            qzsonering.obsnum = Qzsobservs.Count;
                            qzsonering.Gpstime = gPStime.Clone();
                            qzsonering.GpsObsevN = Qzsobservs.ToArray();

                            // Stored only when at least one system has a satellite; the header
                            // clock offset travels with the epoch.
                            if (observ.obsnum + gloonernering.obsnum + cmponernering.obsnum + galonering.obsnum + qzsonering.obsnum > 0)
                            {

                                GnssEpoch = new EpochObserv();
                                GnssEpoch.clockoffset = clockoffset;

                                GnssEpoch.EpochTime = observ.Gpstime.Clone();
                                GnssEpoch.Gps = observ;
                                GnssEpoch.Glo = gloonernering;
                                GnssEpoch.Cmp = cmponernering;
                                GnssEpoch.Gal = galonering;
                                GnssEpoch.QZS = qzsonering;
                                this.GNSSObservs.Add(GnssEpoch);
                                this._bIs_1004Finished = true;
                            }

                        }
                    }
                }

            }

        }


        /// <summary>
        /// Reads six bytes as a signed 48-bit integer, with data6[0] least significant and data6[5]
        /// carrying the sign. Callers fill the buffer with MyCopy, so the stream holds the most
        /// significant byte first. Example: 00 80 00 00 00 00 gives 32768, and FF in all six gives
        /// -1.
        /// </summary>
        public double Inter6(byte[] data6)
        {
            byte data1 = data6[0];
            byte data2 = data6[1];
            byte data3 = data6[2];
            byte data4 = data6[3];
            byte data5 = data6[4];
            SByte data6_ = (SByte)data6[5];
            double db = (data6_ * Math.Pow(2, 40) + data5 * Math.Pow(2, 32) + data4 * Math.Pow(2, 24) + data3 * Math.Pow(2, 16) + data2 * Math.Pow(2, 8) + data1);
            return db;
        }

        /// <summary>
        /// Same scheme for three bytes as a signed 24-bit integer, with data3[2] carrying the sign.
        /// Example: 00 01 FF gives -65536 + 256 = -65280, which the Doppler code divides by -256 to
        /// get 255.
        /// </summary>
        public double Inter3(byte[] data3)
        {
            byte data1 = data3[0];
            byte data2 = data3[1];
            SByte data3_ = (SByte)data3[2];
            double db = (data3_ * Math.Pow(2, 16) + data2 * Math.Pow(2, 8) + data1);

            return db;

        }


        /// <summary>
        /// Decodes one 0x55 packet from frame, whose first byte selects the content: 0x01 GPS, 0x09
        /// GLONASS, 0x03 ionosphere/UTC, 0x15 BeiDou, 0x0b Galileo, 0x0E QZSS; any other value is
        /// ignored. Each branch appends to its list and raises its flag, and each ephemeris branch
        /// except GLONASS may advance CurNavTime.
        /// </summary>
        protected void OnTrimble0x55()
        {
                if (frame[0] == 0x01)     //GPS      
                {
                    // Field extraction is done by BroadcastEphemeris; this branch only copies its
                    // fields into NavData, with the reference week equal to the ephemeris week.
                    BroadcastEphemeris broadcastEphemeris = new BroadcastEphemeris(frame);
                    GPSData.NavData navdata = new GPSData.NavData();

                    navdata.ulPRN = (ulong)broadcastEphemeris.prn;
                    navdata.dIdot = broadcastEphemeris.iDot;
                    navdata.iIODE = broadcastEphemeris.IODE;
                    navdata.lToc = broadcastEphemeris.toc;
                    navdata.lWeek = broadcastEphemeris.week;
                    navdata.dAf2 = broadcastEphemeris.driftRate;
                    navdata.dAf1 = broadcastEphemeris.clockDrift;
                    navdata.dAf0 = broadcastEphemeris.clockBias;
                    navdata.dIODC = broadcastEphemeris.IODC;
                    navdata.dCrs = broadcastEphemeris.crs;
                    navdata.dDlta_N = broadcastEphemeris.dn;
                    navdata.dM0 = broadcastEphemeris.m0;
                    navdata.dCuc = broadcastEphemeris.cuc;
                    navdata.dE = broadcastEphemeris.eccentricity;
                    navdata.dCus = broadcastEphemeris.cus;
                    navdata.dSqr_A = broadcastEphemeris.sqrtA;
                    navdata.lToe = broadcastEphemeris.toe;
                    navdata.dCic = broadcastEphemeris.cic;
                    navdata.dOmega = broadcastEphemeris.OMEGA;
                    navdata.dCis = broadcastEphemeris.cis;

                    navdata.dI = broadcastEphemeris.i0;
                    navdata.dCrc = broadcastEphemeris.crc;
                    navdata.dW = broadcastEphemeris.omega;
                    navdata.dOmegaDot = broadcastEphemeris.OMEGADot;
                    navdata.ulRefWeek = (ulong)navdata.lWeek;
                    navdata.dTGD = broadcastEphemeris.TGD;
                    // referenceTime combines that week with toe; this is the value compared
                    // against CurNavTime below.
                    navdata.referenceTime = new GPSData.GPStime((int)navdata.ulRefWeek, navdata.lToe);
                    navdata.iL2 = broadcastEphemeris.codesOnL2;
                    navdata.iSatHealth = broadcastEphemeris.health;
                    navdata.dSatPrec = broadcastEphemeris.URA;
                    this._bIs_1019Finished = true;
                    this.GPSNavs.Add(navdata);
                    // CurNavTime moves only when this ephemeris is later, so an older ephemeris
                    // arriving afterwards never pulls it back.
                    if ((navdata.referenceTime - CurNavTime) > 0)
                    {
                        CurNavTime = navdata.referenceTime.Clone();
                    }
                }
                else if (frame[0] == 0x09)
                {
                    // GLONASS ephemerides come from fixed offsets read by ParseGloNav and never
                    // update CurNavTime.
                    GPSData.GLONav glonav = ParseGloNav(frame);
                    this._bIs_1020Finished = true;
                    this.GLONavs.Add(glonav);
                }
                else if (frame[0] == 0x03)
                {
                    // The ionosphere/UTC branch stores a new NFileHeader each time; repeated
                    // packets produce repeated entries.
                    NFileHeader ion = ParseION(frame);
                    this._bIs_ION_Finished = true;
                    IONs.Add(ion);
                }
                else if (frame[0] == 0x15)
                {
                    BroadcastEphemeris broadcastEphemeris = new BroadcastEphemeris(frame);
                    GPSData.CMPNav ephemeris = new GPSData.CMPNav();

                    ephemeris.ulPRN = (ulong)broadcastEphemeris.prn;
                    ephemeris.dIdot = broadcastEphemeris.iDot;
                    ephemeris.iIODE = broadcastEphemeris.IODE;
                    // BeiDou toc and toe are shifted back by 14 s, and ulRefWeek is set to the
                    // stored week minus 1356.
                    ephemeris.lToc = broadcastEphemeris.toc - 14;
                    ephemeris.lWeek = broadcastEphemeris.week;
                    ephemeris.dAf2 = broadcastEphemeris.driftRate;
                    ephemeris.dAf1 = broadcastEphemeris.clockDrift;
                    ephemeris.dAf0 = broadcastEphemeris.clockBias;
                    ephemeris.dIODC = broadcastEphemeris.IODC;
                    ephemeris.dCrs = broadcastEphemeris.crs;
                    ephemeris.dDlta_N = broadcastEphemeris.dn;
                    ephemeris.dM0 = broadcastEphemeris.m0;
                    ephemeris.dCuc = broadcastEphemeris.cuc;
                    ephemeris.dE = broadcastEphemeris.eccentricity;
                    ephemeris.dCus = broadcastEphemeris.cus;
                    ephemeris.dSqr_A = broadcastEphemeris.sqrtA;
                    ephemeris.lToe = broadcastEphemeris.toe - 14;
                    ephemeris.dCic = broadcastEphemeris.cic;
                    ephemeris.dOmega = broadcastEphemeris.OMEGA;
                    ephemeris.dCis = broadcastEphemeris.cis;

                    ephemeris.dI = broadcastEphemeris.i0;
                    ephemeris.dCrc = broadcastEphemeris.crc;
                    ephemeris.dW = broadcastEphemeris.omega;
                    ephemeris.dOmegaDot = broadcastEphemeris.OMEGADot;
                    ephemeris.ulRefWeek = (ulong)(ephemeris.lWeek - 1356);
                    ephemeris.dTGD = broadcastEphemeris.TGD;
                    ephemeris.dSatPrec = broadcastEphemeris.URA;
                    // A toe pushed below zero wraps into the previous week, because 0x93A80 is
                    // 604800. A receiver toe of 5 becomes -9 and then 604791, with both weeks
                    // decremented. A negative toc is wrapped the same way but does not change the
                    // weeks again.
                    if (ephemeris.lToe < 0)   //保护
                    {
                        ephemeris.ulRefWeek--;
                        ephemeris.lWeek--;
                        ephemeris.lToe = ephemeris.lToe + 0x93A80;
                    }
                    if (ephemeris.lToc < 0)   //保护
                    {
                        ephemeris.lToc = ephemeris.lToc + 0x93A80;
                    }
                    // Built from lWeek, the same week field the GPS branch uses, so CurNavTime
                    // comparisons stay on one week count.
                    ephemeris.referenceTime = new GPSData.GPStime((int)ephemeris.lWeek, ephemeris.lToe);
                    ephemeris.iL2 = broadcastEphemeris.codesOnL2;
                    ephemeris.iSatHealth = broadcastEphemeris.health;
                    this._bIs_1021Finished = true;
                    this.BeidouNavs.Add(ephemeris);
                    if ((ephemeris.referenceTime - CurNavTime) > 0)
                    {
                        CurNavTime = ephemeris.referenceTime.Clone();
                    }
                }
                else if (frame[0] == 0x0b)
                {
                    // GalBroadcastEphemeris does the field extraction and supplies referenceTime
                    // directly, so no time arithmetic happens here.
                    GalBroadcastEphemeris galBroadcastEphemeris = new GalBroadcastEphemeris(frame);
                    GPSData.GALNav ephemeris = new GPSData.GALNav();
                    ephemeris.ulPRN = (ulong)galBroadcastEphemeris.prn;
                    ephemeris.referenceTime = galBroadcastEphemeris.referenceTime;
                    ephemeris.lToc = galBroadcastEphemeris.toc;
                    ephemeris.dAf0 = galBroadcastEphemeris.clockBias;
                    ephemeris.dAf1 = galBroadcastEphemeris.clockDrift;
                    ephemeris.dAf2 = galBroadcastEphemeris.driftRate;
                    ephemeris.IODnav = galBroadcastEphemeris.IODnav;
                    ephemeris.dCrs = galBroadcastEphemeris.crs;
                    ephemeris.dDlta_N = galBroadcastEphemeris.dn;
                    ephemeris.dM0 = galBroadcastEphemeris.MSUB0;
                    ephemeris.dCuc = galBroadcastEphemeris.cuc;
                    ephemeris.dE = galBroadcastEphemeris.eccentricity;
                    ephemeris.dCus = galBroadcastEphemeris.cus;
                    ephemeris.dSqr_A = galBroadcastEphemeris.sqrtA;
                    ephemeris.lToe = galBroadcastEphemeris.toe;
                    ephemeris.dCic = galBroadcastEphemeris.cic;
                    ephemeris.dOmega = galBroadcastEphemeris.OMEGA;
                    ephemeris.dCis = galBroadcastEphemeris.cis;
                    ephemeris.dI = galBroadcastEphemeris.i0;
                    ephemeris.dCrc = galBroadcastEphemeris.crc;
                    ephemeris.dW = galBroadcastEphemeris.omega;
                    ephemeris.dOmegaDot = galBroadcastEphemeris.OMEGADot;
                    ephemeris.dIdot = galBroadcastEphemeris.iDot;
                    ephemeris.DataSources = galBroadcastEphemeris.DataSources;
                    ephemeris.lWeek = galBroadcastEphemeris.GALweek;
                    ephemeris.ulRefWeek = (ulong)galBroadcastEphemeris.GALweek;
                    ephemeris.dSISA = galBroadcastEphemeris.SISA;
                    ephemeris.iSatHealth = galBroadcastEphemeris.SVHealth;
                    ephemeris.BGD1 = galBroadcastEphemeris.BGD1;
                    ephemeris.BGD2 = galBroadcastEphemeris.BGD2;
                    ephemeris.TransTimeofMessage = galBroadcastEphemeris.TranstimeofMessage;
                    this._bIs_1022Finished = true;
                    this.GalNavs.Add(ephemeris);
                    if ((ephemeris.referenceTime - CurNavTime) > 0)
                    {
                        CurNavTime = ephemeris.referenceTime.Clone();
                    }
                }
                else if (frame[0] == 0x0E)
                {
                    // QZSS uses its own parser class but the GPS NavData layout and the same
                    // referenceTime and CurNavTime handling as GPS.
                    QzsBroadcastEphemeris broadcastEphemeris = new QzsBroadcastEphemeris(frame);
                    GPSData.NavData navdata = new GPSData.NavData();

                    navdata.ulPRN = (ulong)broadcastEphemeris.prn;
                    navdata.dIdot = broadcastEphemeris.iDot;
                    navdata.iIODE = broadcastEphemeris.IODE;
                    navdata.lToc = broadcastEphemeris.toc;
                    navdata.lWeek = broadcastEphemeris.week;
                    navdata.dAf2 = broadcastEphemeris.driftRate;
                    navdata.dAf1 = broadcastEphemeris.clockDrift;
                    navdata.dAf0 = broadcastEphemeris.clockBias;
                    navdata.dIODC = broadcastEphemeris.IODC;
                    navdata.dCrs = broadcastEphemeris.crs;
                    navdata.dDlta_N = broadcastEphemeris.dn;
                    navdata.dM0 = broadcastEphemeris.m0;
                    navdata.dCuc = broadcastEphemeris.cuc;
                    navdata.dE = broadcastEphemeris.eccentricity;
                    navdata.dCus = broadcastEphemeris.cus;
                    navdata.dSqr_A = broadcastEphemeris.sqrtA;
                    navdata.lToe = broadcastEphemeris.toe;
                    navdata.dCic = broadcastEphemeris.cic;
                    navdata.dOmega = broadcastEphemeris.OMEGA;
                    navdata.dCis = broadcastEphemeris.cis;

                    navdata.dI = broadcastEphemeris.i0;
                    navdata.dCrc = broadcastEphemeris.crc;
                    navdata.dW = broadcastEphemeris.omega;
                    navdata.dOmegaDot = broadcastEphemeris.OMEGADot;
                    navdata.ulRefWeek = (ulong)navdata.lWeek;
                    navdata.dTGD = broadcastEphemeris.TGD;
                    navdata.referenceTime = new GPSData.GPStime((int)navdata.ulRefWeek, navdata.lToe);
                    navdata.iL2 = broadcastEphemeris.codesOnL2;
                    navdata.iSatHealth = broadcastEphemeris.health;
                    navdata.dSatPrec = broadcastEphemeris.URA;
                    this._bIs_1023Finished = true;
                    this.QzsNavs.Add(navdata);
                    if ((navdata.referenceTime - CurNavTime) > 0)
                    {
                        CurNavTime = navdata.referenceTime.Clone();
                    }
                }
        }
        /// <summary>
        /// Reads fixed offsets from the 0x55 frame: satellite number at byte 1 (modulo 33), week at
        /// 2..3, seconds at 4..7, a time-offset byte at 17, tk at 19..22, a signed channel byte at
        /// 25 and status at 26. Doubles follow from 29..36: X position, velocity and acceleration,
        /// then Y and Z the same way, then tauC, tauN and gammaN, and two more that are read past.
        /// </summary>
        public GPSData.GLONav ParseGloNav(byte[] data)
        {
            byte[] buffdouble = new byte[8];// for convert double
            byte[] buffsingle = new byte[4];// for convert single
            byte[] buffshort = new byte[2];  // for convert  int16   
            int i = 0;
            i += 1;
            int preamblecode = data[i] % 33;     //卫星号

            i += 2;


            MyCopy(data, buffshort, 2, i);
            // The 2-byte week ends at byte 3 and is read unsigned.
            int nweek = BitConverter.ToUInt16(buffshort, 0);  //周

            i = i + 4;

            MyCopy(data, buffsingle, 4, i);
            double time1 = BitConverter.ToUInt32(buffsingle, 0);   //周内秒

            // These increments move i from 7 to 17, skipping the fields between the seconds and
            // the time-offset byte.
            i = i + 2;
            i = i + 4;
            i = i + 2;
            i = i + 1;
            i = i + 1;

            int timeoffset = data[i];//gps与glonass时间差

            i = i + 1;
            i = i + 4;
            MyCopy(data, buffsingle, 4, i);
            // A 4-byte unsigned value at bytes 19..22 goes to Tk as read.
            double time2 = BitConverter.ToUInt32(buffsingle, 0);
            double TK = time2;

            i = i + 3;   //跳3个字节
            // The channel byte is reinterpreted as signed, so 0xFF gives -1 rather than 255.
            int freqChannel = (SByte)data[i];
            i = i + 1;
            int status = data[i];   //卫星状态

            i = i + 1;
            i = i + 1;

            // i moves from 26 to 36, so the first double, X, occupies bytes 29..36, and each later
            // double starts 8 bytes further on.
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double x = BitConverter.ToDouble(buffdouble, 0);   //卫星位置矢量 X 分量 
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double u = BitConverter.ToDouble(buffdouble, 0);   //卫星速度矢量 X 分量 
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double xls = BitConverter.ToDouble(buffdouble, 0);   //卫星加速度矢量 X 分量 

            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double y = BitConverter.ToDouble(buffdouble, 0);   //卫星位置矢量 Y 分量 
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double v = BitConverter.ToDouble(buffdouble, 0);   //卫星速度矢量 Y 分量 
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double yls = BitConverter.ToDouble(buffdouble, 0);   //卫星加速度矢量 Y 分量 

            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double z = BitConverter.ToDouble(buffdouble, 0);   //卫星位置矢量 Z 分量 
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double w = BitConverter.ToDouble(buffdouble, 0);   //卫星速度矢量 Z 分量 
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double zls = BitConverter.ToDouble(buffdouble, 0);   //卫星加速度矢量 Z 分量 

            // tauC, tauN and gammaN follow the nine vector values at bytes 101..124.
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double tauC = BitConverter.ToDouble(buffdouble, 0);

            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double tauN = BitConverter.ToDouble(buffdouble, 0);

            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double gammaN = BitConverter.ToDouble(buffdouble, 0);

            // Bytes 125..140 hold two doubles that are converted but not kept.
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            BitConverter.ToDouble(buffdouble, 0);

            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            BitConverter.ToDouble(buffdouble, 0);

            // nTime is built from the week and seconds read above; the time-offset byte is
            // subtracted from it to form the reference time.
            GPSData.GPStime nTime = new GPSData.GPStime(nweek, time1);

            GPSData.GLONav glonav = new GPSData.GLONav();
            glonav.referenceTime = nTime - timeoffset;          //观测时间索引，作为参考时间
            glonav.Tb = GPSData.Constant.GetTKFromUTC(glonav.referenceTime);
            glonav.prn = preamblecode;           //卫星PRN 
            glonav.leapseconds = timeoffset;     //GPS和GLONASS时间偏差
            glonav.TauC = tauC;
            // TauN is stored negated, and all nine position, velocity and acceleration values are
            // divided by 1000; rundays starts at 0.
            glonav.TauN = -tauN;
            glonav.GammaN = gammaN;
            glonav.Tk = TK;
            glonav.x = x / 1000;
            glonav.u = u / 1000;
            glonav.xls = xls / 1000;
            glonav.status = status;
            glonav.y = y / 1000;
            glonav.v = v / 1000;
            glonav.yls = yls / 1000;
            glonav.channel = freqChannel;
            glonav.z = z / 1000;
            glonav.w = w / 1000;
            glonav.zls = zls / 1000;
            glonav.rundays = 0;
            return glonav;
        }
        /// <summary>
        /// Reads fourteen big-endian doubles starting at frame byte 2: alpha0..3 at 2..33, beta0..3
        /// at 34..65, a0 and a1 at 66..81, one read past, leap seconds at 90..97 and two more read
        /// past. The byte at 115 goes to nets.
        /// </summary>
        public NFileHeader ParseION(byte[] data)
        {
            byte[] buffdouble = new byte[8];// for convert double
            // i starts at 1 and gains 8 before each read, so MyCopy receives the last byte of each
            // double: 9, 17, 25 and so on.
            int i = 1;
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double alpha0 = BitConverter.ToDouble(buffdouble, 0);

            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double alpha1 = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double alpha2 = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double alpha3 = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double beta0 = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double beta1 = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double beta2 = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double beta3 = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double a0 = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            double a1 = BitConverter.ToDouble(buffdouble, 0);

            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            // The leap-second double is truncated toward zero by the int cast when the header is
            // built.
            double leapseconds = BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            BitConverter.ToDouble(buffdouble, 0);
            i = i + 8;
            MyCopy(data, buffdouble, 8, i);
            BitConverter.ToDouble(buffdouble, 0);
            i = i + 1;
            i = i + 1;
            int nets = data[i];
            return new NFileHeader()
            {
                A0 = alpha0,
                A1 = alpha1,
                A2 = alpha2,
                A3 = alpha3,
                B0 = beta0,
                B1 = beta1,
                B2 = beta2,
                B3 = beta3,
                UTC_A0 = a0,
                UTC_A1 = a1,
                LeapSeconds = (int)leapseconds,
            };
        }
        /// <summary>
        /// 跟踪码类型转换为通道类型
        /// </summary>
        /// <param name="tracktype"></param>
        /// <returns></returns>
        public GPSData.Channel GetCode(int tracktype)
        {
            int t_type = tracktype;
            // Numbers 0..34 and 36 have cases; 35 and anything outside that range fall to UNKNOWN.
            // Several numbers share a channel: 8, 11 and 14 all give GPS_L2P, and 6, 26, 28, 29
            // and 32..34 all give GPS_L5I, so the mapping cannot be inverted.
            switch (t_type)
                {
                    case 0:
                        return GPSData.Channel.GPS_L1;
                    case 1:
                        return GPSData.Channel.GPS_L2;
                    case 2:
                        return GPSData.Channel.GPS_WL;
                    case 3:
                        return GPSData.Channel.GPS_CL;
                    case 4:
                        return GPSData.Channel.GPS_L2C;
                    case 5:
                        return GPSData.Channel.GPS_L2Y;
                    case 6:
                        return GPSData.Channel.GPS_L5I;
                    case 7:
                        return GPSData.Channel.GLO_L2C_A;
                    case 8:
                        return GPSData.Channel.GPS_L2P;
                    case 9:
                        return GPSData.Channel.L5I_2;
                    case 10:
                        return GPSData.Channel.GPS_L5Q;
                    case 11:
                        return GPSData.Channel.GPS_L2P;
                    case 12:
                        return GPSData.Channel.UNKNOWN;
                    case 13:
                        return GPSData.Channel.UNKNOWN;
                    case 14:
                        return GPSData.Channel.GPS_L2P;
                    case 15:
                        return GPSData.Channel.UNKNOWN;
                    case 16:
                        return GPSData.Channel.UNKNOWN;
                    case 17:
                        return GPSData.Channel.UNKNOWN;
                    case 18:
                        return GPSData.Channel.GPS_WL;
                    case 19:
                        return GPSData.Channel.GPS_WL;
                    case 20:
                        return GPSData.Channel.L5Q_2;
                    case 21:
                        return GPSData.Channel.GAL_E1BC;
                    case 22:
                        return GPSData.Channel.GAL_E6BC;
                    // 23 is the tracking value that the type 3 primary branch accepts for C1.
                    case 23:
                        return GPSData.Channel.GAL_L5Q;
                    case 24:
                        return GPSData.Channel.UNKNOWN;
                    case 25:
                        return GPSData.Channel.UNKNOWN;
                    // 26 is the BeiDou primary tracking value, so BeiDou C1 channels come out as
                    // GPS_L5I.
                    case 26:
                        return GPSData.Channel.GPS_L5I;
                    case 27:
                        return GPSData.Channel.UNKNOWN;
                    case 28:
                        return GPSData.Channel.GPS_L5I;
                    case 29:
                        return GPSData.Channel.GPS_L5I;
                    // 30 is the type 4 primary tracking value that fills P1 and Ch1A.
                    case 30:
                        return GPSData.Channel.GPS_L1Code;
                    case 31:
                        return GPSData.Channel.UNKNOWN;
                    case 32:
                        return GPSData.Channel.GPS_L5I;
                    case 33:
                        return GPSData.Channel.GPS_L5I;
                    case 34:
                        return GPSData.Channel.GPS_L5I;
                    // 36 is the type 3 kind 5 tracking value that fills P1 and Ch1A.
                    case 36:
                        return GPSData.Channel.L5Q_2;
                    default:
                        return GPSData.Channel.UNKNOWN;

                }
            }

    }

}
