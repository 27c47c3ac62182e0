using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
namespace Code
{
#if REPEATED_TYPES // structure_1021/structure_1023 are built from TransformationMessages.cs, Grid_Points_16 from Common.cs
    /// <summary>
    /// One decoded 1021 record: the source and target datum names, plus Helmert/Molodensky
    /// parameters scaled to the units applied during decoding.
    /// </summary>
    public struct structure_1021
    {
        /// <summary>
        /// Source Datum Name Character Counter抓哟转换前坐标参考系-----名称计数器
        /// </summary>
        public uint Source_Name_Counter;
        /// <summary>
        /// Source Datum Name 抓哟转换前坐标参考系-----名称
        /// </summary>
        public char[] Source_Name;
        /// <summary>
        /// Target Datum Name Character Counter抓哟转换后坐标参考系-----名称计数器
        /// </summary>
        public uint Target_Name_Counter;
        /// <summary>
        /// Target Datum Name 抓哟转换后坐标参考系-----名称
        /// </summary>
        public char[] Target_Name;
        /// <summary>
        /// System Identification Number 系统译码号
        /// </summary>
        public uint System_Identification_Number;

        /// <summary>
        ///short description ofutilized transformation 改正参数算法描述字节
        /// </summary>
        public uint Utilized_Transformation_Message_Indicator;

        /// <summary>
        ///PlateNumber板块编号
        /// </summary>
        public uint Plate_Number;

        /// <summary>
        /// ComputationIndicator计算方法
        /// </summary>
        public uint Computation_Indicator;

        /// <summary>
        /// HeightIndicator
        /// </summary>
        public uint Height_Indicator;
        #region parameter of abridged Molodensky transformation patch number 1
        /// <summary>
        /// 变换中心点坐标纬度
        /// </summary>
        public long ΦV;
        /// <summary>
        /// 变换中心点坐标经度
        /// </summary>
        public long ΛV;
        /// <summary>
        /// 变换中心点纬度分割尺寸
        /// </summary>
        public uint ΔφV;
        /// <summary>
        ///变换中心点经度分割尺寸 
        /// </summary>
        public uint ΔλV;

        /// <summary>
        /// Translation parameterdΧ（in mm）改正后地心在X轴移动的参数（单位：mm）
        /// </summary>
        public double dX;

        /// <summary>
        ///Translation parameterdY（in mm）改正后地心在Y轴移动的参数（单位：mm）
        /// </summary>
        public double dY;

        /// <summary>
        ///Translation parameterdZ（in mm）改正后地心在Z轴移动的参数（单位：mm）
        /// </summary>
        public double dZ;

        /// <summary>
        ///Rotation parameterR1(inarc-seconds)沿X轴旋转的参数（单位：弧秒） 
        /// </summary>
        public double R1;

        /// <summary>
        /// Rotation parameter R2(in arc-seconds)沿Y轴旋转的参数（单位：弧秒）
        /// </summary>
        public double R2;

        /// <summary>
        /// Rotation parameterR3(in arc-seconds)沿Z轴旋转的参数（单位：弧秒） 
        /// </summary>
        public double R3;

        /// <summary>
        /// Scale parameter dS(indpm)比例参数（单位：10的—6次方）
        /// </summary>
        public double dS;
        #endregion
        #region parameter of abridged Molodensky transformation patch number 2   
        /// <summary>
        /// 0.001m
        /// </summary>
        public double add_aS ;
        /// <summary>
        /// 0.001m
        /// </summary>
        public double add_bS ;
        /// <summary>
        /// 0.001m
        /// </summary>
        public double add_aT ;
        /// <summary>
        /// 0.001m
        /// </summary>
        public double add_bT ;
        /// <summary>
        /// Horizontal Helmert transformation accuracy
        /// </summary>
        public uint Horizontal_Helmert;
        /// <summary>
        /// Vertical Helmert transformation accuracy
        /// </summary>
        public uint Vertical_Helmert;
        #endregion
    }
    /// <summary>
    /// One decoded 1023 record: the grid origin, spacing, mean shifts and 16 residual grid points.
    /// </summary>
    public struct structure_1023
    {
        /// <summary>
        /// System Identification Number 系统译码
        /// </summary>
        public uint System_Identification_Number;
        /// <summary>
        /// Horizontal Shift Indicator
        /// </summary>
        public byte Horizontal_Shift_Indicator;
        /// <summary>
        /// Vertical Shift Indicator
        /// </summary>
        public byte Vertical_Shift_Indicator;
        #region datumshiftgrid
        /// <summary>
        /// The latitude of the south-west corner through which the grid has been defined
        /// </summary>
        public double φ0;
        /// <summary>
        /// The longitude of the south-west corner through which the grid has been defined
        /// </summary>
        public double λ0;
        /// <summary>
        /// The latitude separation between the grid points.
        /// </summary>
        public double Δφ;
        /// <summary>
        /// The longitude separation between the grid points.
        ///
        /// </summary>
        public double Δλ;
        /// <summary>
        /// The average latitude shift correction every grid point.
        ///
        /// </summary>
        public double Mean_Δφ;
        /// <summary>
        /// The average longitude shift correction every grid point.
        ///
        /// </summary>
        public double Mean_Δλ;
        /// <summary>
        /// The average ellipsoid height difference every grid point.
        ///
        /// </summary>
        public double Mean_ΔH;
        /// <summary>
        /// In the original data of RTCM, this part occurs in during 16 iterative 
        ///process.
        /// The latitude shift increment error correction.
        /// </summary>
        public Grid_Points_16 [] Grid_Points_16;
        #endregion
        /// <summary>
        ///Horizontal Interpolation Method Indicator
        /// </summary>
        public byte Horizontal_Interpolation_Method_Indicator;
        /// <summary>
        ///Vertical Interpolation Method Indicator
        /// </summary>
        public byte Vertical_Interpolation_Method_Indicator;
        /// <summary>
        ///Horizontal Grid Quality Indicator
        /// </summary>
        public byte Horizontal_Grid_Quality_Indicator;
        /// <summary>
        ///Vertical Grid Quality Indicator
        /// </summary>
        public byte Vertical_Grid_Quality_Indicator;
        /// <summary>
        ///MJDNumber
        /// </summary>
        public uint MJD_Number;
    }
    public struct Grid_Points_16 {
        /// <summary>
        /// The latitude shift increment of the gird point i.
        /// </summary>
        public double δφi;
        /// <summary>
        /// The longitude shift increment of the gird point i.
        /// </summary>
        public double δλi;
        /// <summary>
        /// The height increment of the gird point i.
        /// </summary>
        public double δhi;
    }
#endif
    /// <summary>
    /// Keeps a byte buffer of incoming stream data, decodes CRC-checked frames from it and queues
    /// the results until a Get method takes them. Observation messages with the sync flag set are
    /// merged into one epoch.
    /// </summary>
    public class CRTCM3Decode
    {
        #region Const
        // 各频点对应波长
        public const double LightSpeed = 2.99792458E8; // 光速
        public const double GPS_Frequency_L1 = 1575.42E6;  // GPS频点L1： 1575.42MHz
        public const double GPS_Frequency_L2 = 1227.60E6;  // GPS频点L2： 1227.60MHz

        public static double GLO_FREQU_L1_BASE = 1602E6;
        public static double GLO_FREQU_L2_BASE = 1246E6;
        public static double GLO_FREQU_L1_STEP = 0.5625E6;
        public static double GLO_FREQU_L2_STEP = 0.4375E6;

        /// <summary>
        /// This equals LightSpeed / GPS_Frequency_L1. The other wavelength constants are likewise
        /// the speed of light divided by their frequency.
        /// </summary>
        public const double GPS_WaveLength_L1 = 0.19029367279836487; // GPS频点L1波长
        public const double GPS_WaveLength_L2 = 0.24421021342456825;// GPS频点L2波长

        public const double F1_CMP = 1561.098E6; // CMP频率：1561.098MHz
        public const double F2_CMP = 1207.140E6; // CMP频率：1207.140MHz
        public const double F5_CMP = 1268.520E6; // CMP频率：1268.520MHz

        public const double B1_CMP = 0.19203948631027648; // CMP波长
        public const double B2_CMP = 0.2483493695843067;
        public const double B5_CMP = 0.2363324646044209;

        #endregion
        public static int GPSWeek = 0;
        private int _datalength;
        private int _MsgLength;
        private byte[] _data = new byte[6000];
        private List<GPSData.EpochObserv> GNSSObservs = new List<GPSData.EpochObserv>();
        private List<GPSData.NavData> GPSNavs = new List<GPSData.NavData>();
        private List<GPSData.GLONav> GLONavs = new List<GPSData.GLONav>();
        private List<double[]> PosXYZList = new List<double[]>();
        private List<structure_1023> Message_Type_1023 = new List<structure_1023>();
        private List<structure_1021>Message_Type_1021 = new List<structure_1021>();
        public double leapSeconds;
        public bool isReal = true;
        public DateTime utcDataTime = System.DateTime.UtcNow;
        private GPSData.EpochObserv GnssEpoch = new GPSData.EpochObserv();

        public bool _bIs_1004Finished;
        public bool _bIs_1012Finished;
        public bool _bIs_1019Finished;
        public bool _bIs_1020Finished;
        public bool _bIs_1005Finished;
        public bool _bIs_1021Finished;
        public bool _bIs_1023Finished;

        public CRTCM3Decode(int leap)
        {
            leapSeconds = leap;
        }
        public int StationID = 0;

        /// <summary>
        /// GLONASS L1 波长
        /// </summary>
        /// <param name="channel">频率通道号</param>
        /// <returns></returns>
        public static double GetGloL1Wavelenth(int channel)
        {
            // The GLONASS L1 carrier is 1602 MHz plus 0.5625 MHz per channel. Example: channel -7
            // gives 1598.0625 MHz, about 0.1876 m.
            return LightSpeed / (GLO_FREQU_L1_BASE + channel * GLO_FREQU_L1_STEP);
        }
        /// <summary>
        /// GLONASS L2 波长
        /// </summary>
        /// <param name="channel">频率通道号</param>
        /// <returns></returns>
        public static double GetGloL2Wavelenth(int channel)
        {
            // The GLONASS L2 carrier is 1246 MHz plus 0.4375 MHz per channel.
            return LightSpeed / (GLO_FREQU_L2_BASE + channel * GLO_FREQU_L2_STEP);
        }

        #region 解报文--->传递给外层的解码
        /// <summary>
        /// receive 1021 and use them
        /// </summary>
        /// <returns></returns>
        public structure_1021[] GetHelmertAndAbridgedMolodensky()
        {
            // Each Get method returns everything collected since the last call, clears the list
            // and resets the matching flag, so every record is handed out only once.
            structure_1021[] param = Message_Type_1021.ToArray();
            Message_Type_1021.Clear();
            _bIs_1021Finished = false;
            return param;

        }
        /// <summary>
        /// receive 1023 and use them
        /// </summary>
        /// <returns></returns>
        public structure_1023[] GetResidualsAndEllipsoidalGrid()
        {
            structure_1023[] param = Message_Type_1023.ToArray();
            Message_Type_1023.Clear();
            _bIs_1023Finished = false;
            return param;

        }
        /// <summary>
        /// 获取1004解码后的观测数据
        /// </summary>
        /// <returns></returns>
        public GPSData.EpochObserv[] GetGNSSEpochdatas()
        {
            GPSData.EpochObserv[] datas = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            _bIs_1004Finished = false;
            return datas;

        }
        /// <summary>
        /// 获取1019解码后的GPS星历数据
        /// </summary>
        /// <returns></returns>
        public GPSData.NavData[] GetGPSNdatas()
        {
            GPSData.NavData[] datas = GPSNavs.ToArray();
            GPSNavs.Clear();
            _bIs_1019Finished = false;
            return datas;
        }
        /// <summary>
        /// 获取本站星历数据
        /// </summary>
        /// <returns></returns>
        public GPSData.GLONav[] GetGLONdatas()
        {
            GPSData.GLONav[] datas = GLONavs.ToArray();
            GLONavs.Clear();
            _bIs_1020Finished = false;
            return datas;
        }
        /// <summary>
        /// 获取基准站坐标
        /// </summary>
        /// <returns></returns>
        public List<double[]> GetStationPosList()
        {
            // A copy is returned because the source list is cleared right after.
            List<double[]> datas = new List<double[]>(PosXYZList);
            PosXYZList.Clear();
            _bIs_1005Finished = false;
            return datas;
        }
        #endregion

        private int stindex = 0;
        int index = 0;
        #region Parse Data
        /// <summary>
        /// 解码入口程序
        /// </summary>
        /// <param name="ReadByt"></param>
        public void ParseByte(byte ReadByt)
        {
            // Appends one byte to the ring of pending input and then tries to decode any complete
            // frames.
            _data[_datalength] = ReadByt;
            _datalength++;
            // When more than 4800 bytes are pending, the newest 1000 bytes move to the front and
            // everything else is dropped. This keeps the 6000-byte buffer from overflowing; a
            // frame split across the cut is lost.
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
            decode();

        }
        /// <summary>
        /// Feeds length bytes from ReadByts, starting at start, into the decoder and then decodes
        /// every complete frame.
        /// </summary>
        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            for (int i = 0; i < length; i++)
            {
                // If the buffer is full before the new byte is stored, complete frames are drained
                // first. If that leaves more than 4800 bytes, the buffer is cut back to 1000 as in
                // ParseByte, so the write below stays in range.
                if (_datalength >= _data.Length)
                {
                    decode();
                    if (_datalength > 4800)
                    {
                        int keepFrom = _datalength - 1000;
                        for (int k = 0; k < 1000; k++)
                        {
                            _data[k] = _data[keepFrom + k];
                        }
                        _datalength = 1000;
                        stindex = 0;
                    }
                }
                _data[_datalength] = ReadByts[start + i];
                _datalength++;
            }
            // The same compaction as in ParseByte, applied after the whole input block has been
            // copied in.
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
            decode();
        }
        /// <summary>
        /// 解码基本入口
        /// </summary>
        private void decode()
        {
            // The scan resumes at stindex, the first byte not yet known to be noise or an
            // incomplete frame.
            index = stindex;
            // At least 6 bytes must follow a candidate preamble: the 3-byte header plus the 3-byte
            // CRC.
            while (index < _datalength - 6)
            {
                // 0xD3 marks the start of a frame. Any other byte is skipped, and stindex moves
                // past it.
                if (_data[index] == 0xD3)
                {
                    // The 6 bits after the preamble must be zero. If they are not, this 0xD3 is
                    // taken to be payload, not a frame start, and the scan moves on one byte.
                    if (GetBitUInt64(_data, index * 8 + 8, 6) != 0)
                    {
                        stindex = index + 1;
                        index++;
                        continue;
                    }


                    // The 10-bit payload length, 0 to 1023 bytes, excluding the 3 header bytes and
                    // the 3 CRC bytes.
                    _MsgLength = (int)GetBitUInt64(_data, index * 8 + 14, 10);
                    // The frame is not fully buffered yet. Decoding stops and resumes at this
                    // index when more bytes arrive.
                    if (_datalength < index + 3 + _MsgLength + 3)
                    {
                        break;
                    }


                    // ParseBody returns true only when the CRC matches. On a mismatch the 0xD3 is
                    // treated as a false preamble and the scan continues from the next byte.
                    if (ParseBody())
                    {
                        // remainIndex is the first byte after this frame's CRC. Example: a frame
                        // at index 10 with _MsgLength 19 ends before byte 10 + 3 + 19 + 3 = 35.
                        int remainIndex = index + 3 + _MsgLength + 3;

                        // The unread tail moves to the front so the buffer never grows across
                        // consumed frames; any noise bytes before the frame are dropped too.
                        for (int i = 0; i < _datalength - remainIndex; i++)
                        {
                            _data[i] = _data[remainIndex + i];

                        }
                        _datalength = _datalength - remainIndex;
                        stindex = 0;
                        if (_datalength <= 6)
                        {
                            break;
                        }
                        // index is set to -1 so that the index++ at the loop end restarts the scan
                        // at 0 on the compacted buffer.
                        index = stindex - 1;

                    }
                    else
                    {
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
        /// 根据解码提示（pos已知为结合原始报文延展得到pos/8为byte位）
        /// </summary>
        /// <returns></returns>
        private bool ParseBody()
        {   int position = index * 8;
            // The message type is the first 12 payload bits, just after the 24-bit header.
            UInt64 type = GetBitUInt64(_data, position + 24, 12);
            // The stored CRC is the 24 bits immediately after the payload.
            UInt64 CRCR = GetBitUInt64(_data, position + 24 + _MsgLength * 8, 24);
            byte[] CRCCM = new byte[_MsgLength + 3];
            // The CRC covers the header and payload, _MsgLength + 3 bytes starting at the
            // preamble.
            Array.Copy(_data, position / 8, CRCCM, 0, _MsgLength + 3);
            // 计算CRC

            uint CRCC = CRC24(_MsgLength + 3, CRCCM);

            // A frame is only decoded when the computed CRC equals the stored one; otherwise
            // nothing is changed and the caller resyncs.
            if (CRCR == CRCC)
            {
                switch (type)
                {
                    case 1003: //GPS 
                        {
                            // Skips the 24-bit header. Field offsets below are counted from the
                            // message-type field.
                            position += 24;
                            UInt64 iStationID = GetBitUInt64(_data, position + 12, 12);
                            // GPS time of week in milliseconds, 30 bits.
                            UInt64 iTow = GetBitUInt64(_data, position + 24, 30);
                            // A synchronous GNSS flag of 1 means more observation messages for the
                            // same epoch follow. In that case the epoch is kept open instead of
                            // being published.
                            UInt64 Sync = GetBitUInt64(_data, position + 54, 1);
                            UInt64 iCount = GetBitUInt64(_data, position + 55, 5);
                            UInt64 iSmooth = GetBitUInt64(_data, position + 60, 1);
                            UInt64 ch_Sth = GetBitUInt64(_data, position + 61, 3);
                            List<GPSData.GpsObsev> GpsObsevs = new List<GPSData.GpsObsev>();
                            GpsObsevs.Clear();
                            position += 64;
                            for (UInt32 m = 0; m < iCount; m++)
                            {
                                UInt64 PRN1 = GetBitUInt64(_data, position, 6);
                                UInt64 cin = GetBitUInt64(_data, position + 6, 1);
                                UInt64 C1 = GetBitUInt64(_data, position + 7, 24);
                                Int64 Dphase1 = GetBitInt64(_data, position + 31, 20);
                                UInt64 Locktime1 = GetBitUInt64(_data, position + 51, 7);
                                double[] range1 = new double[2];
                                // Pseudorange units are 0.02 m. Example: C1 = 1,000,000 gives
                                // 20,000 m.
                                range1[0] = C1 * 0.02;
                                // The phase-minus-range difference is in 0.5 mm units and is added
                                // to the L1 range. The sum is then divided by the wavelength so L1
                                // is stored in cycles.
                                range1[1] = C1 * 0.02 + Dphase1 * 0.0005;
                                range1[1] = range1[1] / GPS_WaveLength_L1;
                                UInt64 ina = GetBitUInt64(_data, position + 58, 2);
                                Int64 DA = GetBitInt64(_data, position + 60, 14);
                                Int64 Dphase2 = GetBitInt64(_data, position + 74, 20);
                                double[] range2 = new double[2];
                                // L2 code is stored as a 14-bit signed offset in 0.02 m from L1
                                // code, not as an absolute range.
                                range2[0] = C1 * 0.02 + DA * 0.02;
                                // The L2 phase difference is also relative to the L1 code range
                                // and is converted to L2 cycles.
                                range2[1] = C1 * 0.02 + Dphase2 * 0.0005;
                                range2[1] = range2[1] / GPS_WaveLength_L2;
                                UInt64 Locktime2 = GetBitUInt64(_data, position + 94, 7);
                                position += 101;
                                GPSData.GpsObsev ObsevM = new GPSData.GpsObsev();
                                ObsevM.Prn = (short)PRN1;
                                ObsevM.Locktime1 = GetLockTime((int)Locktime1);
                                ObsevM.Locktime2 = GetLockTime((int)Locktime2);
                                ObsevM.L1 = range1[1];
                                ObsevM.L2 = range2[1];
                                // The one-bit code indicator chooses whether the L1 range is
                                // stored as P1 or C1.
                                if (cin == 1)
                                {
                                    ObsevM.P1 = range1[0];
                                }
                                else
                                {
                                    ObsevM.C1 = range1[0];
                                }
                                // Both branches store P2, so the indicator has no effect on the
                                // output.
                                if (ina == 1)
                                {
                                    ObsevM.P2 = range2[0];
                                }
                                else
                                {
                                    ObsevM.P2 = range2[0];
                                }


                                GpsObsevs.Add(ObsevM);

                            }

                            GPSData.Observ ObserM = new GPSData.Observ();
                            GPSData.GPStime dataTime = new GPSData.GPStime();
                            dataTime.Week = 0;
                            GPSData.GPStime Now = new GPSData.GPStime();
                            // Only the week number is taken from the clock, since the message
                            // carries just time of week. Live data uses the current UTC time;
                            // replayed data uses utcDataTime. Both are shifted by leapSeconds onto
                            // the GPS timescale.
                            if (isReal)
                            {
                                DateTime time1 = DateTime.UtcNow;
                                Now = new GPSData.GPStime(time1.AddSeconds(leapSeconds));
                            }
                            else
                            {
                                
                                Now = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
                            }
                            dataTime.Week = Now.Week;
                            // Time of week, converted from milliseconds to seconds.
                            dataTime.Second = (double)(iTow / 1000.0);
                            ObserM.Gpstime = dataTime;
                            ObserM.GpsObsevN = GpsObsevs.ToArray();
                            ObserM.obsnum = ObserM.GpsObsevN.Length;


                            if (Sync == 1)
                            {
                                GnssEpoch.EpochTime = ObserM.Gpstime.Clone();
                                GnssEpoch.Gps = ObserM;
                            }
                            else if (Sync == 0)
                            {
                                GnssEpoch.EpochTime = ObserM.Gpstime.Clone();
                                GnssEpoch.Gps = ObserM;
                                // The epoch is published only on the last message of an epoch
                                // (sync flag 0). A fresh EpochObserv is then started so that later
                                // messages do not change the published one.
                                GNSSObservs.Add(GnssEpoch);
                                _bIs_1004Finished = true;
                                GnssEpoch = new GPSData.EpochObserv();
                            }

                            break;
                        }
                    case 1004: //GPS
                        {
                            position += 24;
                            UInt64 iStationID = GetBitUInt64(_data, position + 12, 12);
                            UInt64 iTow = GetBitUInt64(_data, position + 24, 30);
                            UInt64 Sync = GetBitUInt64(_data, position + 54, 1);
                            UInt64 iCount = GetBitUInt64(_data, position + 55, 5);
                            UInt64 iSmooth = GetBitUInt64(_data, position + 60, 1);
                            UInt64 ch_Sth = GetBitUInt64(_data, position + 61, 3);
                            List<GPSData.GpsObsev> GpsObsevs = new List<GPSData.GpsObsev>();
                            GpsObsevs.Clear();
                            position += 64;
                            for (UInt32 m = 0; m < iCount; m++)
                            {
                                UInt64 PRN1 = GetBitUInt64(_data, position, 6);
                                UInt64 cin = GetBitUInt64(_data, position + 6, 1);
                                UInt64 C1 = GetBitUInt64(_data, position + 7, 24);
                                Int64 Dphase1 = GetBitInt64(_data, position + 31, 20);
                                UInt64 Locktime1 = GetBitUInt64(_data, position + 51, 7);
                                UInt64 Ilambda1 = GetBitUInt64(_data, position + 58, 8);
                                double[] range1 = new double[3];
                                // The 8-bit integer ambiguity counts whole 299,792.458 m units,
                                // one light-millisecond. Example: C1 = 1,000,000 and Ilambda1 = 70
                                // give 20,000 + 20,985,472.06 = 21,005,472.06 m.
                                range1[0] = C1 * 0.02 + Ilambda1 * 299792.458;
                                range1[1] = C1 * 0.02 + Dphase1 * 0.0005 + Ilambda1 * 299792.458;
                                range1[1] = range1[1] / GPS_WaveLength_L1;
                                UInt64 ihCNR = GetBitUInt64(_data, position + 66, 8);
                                // CNR units are 0.25 dB-Hz. Example: 180 gives 45 dB-Hz.
                                range1[2] = ihCNR * 0.25;
                                UInt64 ina = GetBitUInt64(_data, position + 74, 2);
                                Int64 DA = GetBitInt64(_data, position + 76, 14);
                                Int64 Dphase2 = GetBitInt64(_data, position + 90, 20);
                                double[] range2 = new double[3];
                                // The L2 code offset and the L2 phase difference both build on the
                                // L1 range including its ambiguity, because L2 carries no
                                // ambiguity field of its own.
                                range2[0] = C1 * 0.02 + DA * 0.02 + Ilambda1 * 299792.458;
                                range2[1] = C1 * 0.02 + Dphase2 * 0.0005 + Ilambda1 * 299792.458;
                                range2[1] = range2[1] / GPS_WaveLength_L2;
                                UInt64 Locktime2 = GetBitUInt64(_data, position + 110, 7);
                                UInt64 ihCNR2 = GetBitUInt64(_data, position + 117, 8);
                                range2[2] = ihCNR2 * 0.25;
                                // Each satellite block in this message is 125 bits.
                                position += 125;
                                GPSData.GpsObsev ObsevM = new GPSData.GpsObsev();
                                ObsevM.Prn = (short)PRN1;
                                ObsevM.Locktime1 = GetLockTime((int)Locktime1);
                                ObsevM.Locktime2 = GetLockTime((int)Locktime2);
                                ObsevM.S1 = range1[2];
                                ObsevM.S2 = range2[2];
                                ObsevM.L1 = range1[1];
                                ObsevM.L2 = range2[1];
                                if (cin == 1)
                                {
                                    ObsevM.P1 = range1[0];
                                }
                                else
                                {
                                    ObsevM.C1 = range1[0];
                                }
                                if (ina == 1)
                                {
                                    ObsevM.P2 = range2[0];
                                }
                                else
                                {
                                    ObsevM.P2 = range2[0];
                                }


                                GpsObsevs.Add(ObsevM);

                            }

                            GPSData.Observ ObserM = new GPSData.Observ();
                            GPSData.GPStime dataTime = new GPSData.GPStime();
                            dataTime.Week = 0;
                            GPSData.GPStime Now = new GPSData.GPStime();
                            if (isReal)
                            {
                                DateTime time1 = DateTime.UtcNow;
                                Now = new GPSData.GPStime(time1.AddSeconds(leapSeconds));
                            }
                            else
                            {

                                Now = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
                            }
                            dataTime.Week = Now.Week;
                            dataTime.Second = (double)(iTow / 1000.0);
                            ObserM.Gpstime = dataTime;
                            ObserM.GpsObsevN = GpsObsevs.ToArray();
                            ObserM.obsnum = ObserM.GpsObsevN.Length;


                            if (Sync == 1)
                            {
                                GnssEpoch.EpochTime = ObserM.Gpstime.Clone();
                                GnssEpoch.Gps = ObserM;
                            }
                            else if (Sync == 0)
                            {
                                GnssEpoch.EpochTime = ObserM.Gpstime.Clone();
                                GnssEpoch.Gps = ObserM;
                                GNSSObservs.Add(GnssEpoch);
                                _bIs_1004Finished = true;
                                GnssEpoch = new GPSData.EpochObserv();
                            }



                            break;
                        }
                    case 1104: //北斗 
                        {
                            position = position + 24;
                            UInt64 iStationID = GetBitUInt64(_data, position + 12, 12);
                            UInt64 iTow = GetBitUInt64(_data, position + 24, 30);
                            UInt64 Sync = GetBitUInt64(_data, position + 54, 1);
                            UInt64 iCount = GetBitUInt64(_data, position + 55, 5);
                            UInt64 iSmooth = GetBitUInt64(_data, position + 60, 1);
                            UInt64 ch_Sth = GetBitUInt64(_data, position + 61, 3);
                            // The 3-bit signal mask selects how many bands each satellite block
                            // holds. A value of 6 means B1 and B2 at 144 bits per block; a value
                            // of 7 adds B3 for 213 bits per block.
                            UInt64 signalMask = GetBitUInt64(_data, position + 64, 3);
                            List<GPSData.CmpObsev> CmpObsevs = new List<GPSData.CmpObsev>();
                            CmpObsevs.Clear();
                            position = position + 67;
                            int re = 0;
                            // For any other mask value re stays 0, so position does not advance
                            // and every satellite block reads the same bits.
                            if (signalMask == 6)
                            {
                                re = 144;

                            }
                            else if (signalMask == 7)
                            {
                                re = 213;
                            }

                            for (UInt32 m = 0; m < iCount; m++)
                            {
                                UInt64 PRN1 = GetBitUInt64(_data, position, 6);
                                UInt64 cin = GetBitUInt64(_data, position + 6, 2);
                                UInt64 C1 = GetBitUInt64(_data, position + 8, 24);
                                Int64 Dphase1 = GetBitInt64(_data, position + 32, 20);
                                UInt64 Locktime1 = GetBitUInt64(_data, position + 52, 7);
                                UInt64 Ilambda1 = GetBitUInt64(_data, position + 59, 8);
                                double[] range1 = new double[3];
                                range1[0] = C1 * 0.02 + Ilambda1 * 299792.458;
                                range1[1] = C1 * 0.02 + Dphase1 * 0.0005 + Ilambda1 * 299792.458;
                                range1[1] = range1[1] / B1_CMP;
                                UInt64 ihCNR = GetBitUInt64(_data, position + 67, 8);
                                range1[2] = ihCNR * 0.25;
                                UInt64 ina = GetBitUInt64(_data, position + 75, 2);
                                // Unlike GPS, B2 carries its own full 24-bit range and its own
                                // ambiguity instead of an offset from B1.
                                UInt64 C2 = GetBitUInt64(_data, position + 77, 24);
                                Int64 Dphase2 = GetBitInt64(_data, position + 101, 20);
                                UInt64 Locktime2 = GetBitUInt64(_data, position + 121, 7);
                                UInt64 Ilambda2 = GetBitUInt64(_data, position + 128, 8);
                                double[] range2 = new double[3];
                                range2[0] = C2 * 0.02 + Ilambda2 * 299792.458;
                                range2[1] = C2 * 0.02 + Dphase2 * 0.0005 + Ilambda2 * 299792.458;
                                range2[1] = range2[1] / B2_CMP;
                                UInt64 ihCNR2 = GetBitUInt64(_data, position + 136, 8);
                                range2[2] = ihCNR2 * 0.25;

                                double[] range5 = new double[3];

                                int Locktime5 = 0;
                                // The third band is read only when the mask is 7. Otherwise range5
                                // and Locktime5 stay 0.
                                if (signalMask == 7)
                                {
                                    GetBitUInt64(_data, position + 144, 2);
                                    UInt64 C3 = GetBitUInt64(_data, position + 146, 24);
                                    Int64 Dphase3 = GetBitInt64(_data, position + 170, 20);
                                    UInt64 Locktime3 = GetBitUInt64(_data, position + 190, 7);
                                    Locktime5 = GetLockTime((int)Locktime3);
                                    UInt64 Ilambda3 = GetBitUInt64(_data, position + 197, 8);

                                    range5[0] = C3 * 0.02 + Ilambda3 * 299792.458;
                                    range5[1] = C3 * 0.02 + Dphase3 * 0.0005 + Ilambda3 * 299792.458;
                                    range5[1] = range5[1] / B5_CMP;
                                    UInt64 ihCNR3 = GetBitUInt64(_data, position + 205, 8);
                                    range5[2] = ihCNR3 * 0.25;
                                }
                                position = position + re;
                                GPSData.CmpObsev ObsevM5 = new GPSData.CmpObsev();


                                ObsevM5.Prn = (short)PRN1;
                                ObsevM5.Locktime1 = GetLockTime((int)Locktime1);
                                ObsevM5.Locktime2 = GetLockTime((int)Locktime2);
                                ObsevM5.Locktime5 = Locktime5;
                                ObsevM5.S1 = range1[2];
                                ObsevM5.S2 = range2[2];
                                ObsevM5.L1 = range1[1];
                                ObsevM5.L2 = range2[1];
                                ObsevM5.P5 = range5[0];
                                ObsevM5.L5 = range5[1];
                                ObsevM5.S5 = range5[2];
                                if (cin == 1)
                                {
                                    ObsevM5.P1 = range1[0];
                                }
                                else
                                {
                                    ObsevM5.C1 = range1[0];
                                }
                                if (ina == 1)
                                {
                                    ObsevM5.P2 = range2[0];
                                }
                                else
                                {
                                    ObsevM5.P2 = range2[0];
                                }
                                CmpObsevs.Add(ObsevM5);
                            }
                            GPSData.CmpOneObserv CmpOb = new GPSData.CmpOneObserv();
                            GPSData.GPStime dataTime = new GPSData.GPStime();
                            dataTime.Week = 0;
                            GPSData.GPStime Now = new GPSData.GPStime();
                            if (isReal)
                            {
                                DateTime time1 = DateTime.UtcNow;
                                Now = new GPSData.GPStime(time1.AddSeconds(leapSeconds));
                            }
                            else
                            {
                                Now = new GPSData.GPStime(utcDataTime.AddSeconds(leapSeconds));
                            }
                            dataTime.Week = Now.Week;
                            // 14 s is added to the time of week before it is stored as GPS
                            // seconds. This shifts the BeiDou time of week onto the GPS timescale
                            // used for the other systems.
                            dataTime.Second = (double)(iTow / 1000.0 + 14.0);
                            CmpOb.Gpstime = dataTime;
                            CmpOb.CmpObsevN = CmpObsevs.ToArray();
                            CmpOb.obsnum = CmpOb.CmpObsevN.Length;


                            if (Sync == 1)
                            {
                                GnssEpoch.EpochTime = CmpOb.Gpstime.Clone();
                                GnssEpoch.Cmp = CmpOb;
                            }
                            else if (Sync == 0)
                            {
                                GnssEpoch.EpochTime = CmpOb.Gpstime.Clone();
                                GnssEpoch.Cmp = CmpOb;
                                GNSSObservs.Add(GnssEpoch);
                                _bIs_1004Finished = true;
                                GnssEpoch = new GPSData.EpochObserv();
                            }

                            break;
                        }
                    case 1032:
                        {
                            // Fields are read relative to a running bit position here, skipping
                            // the 24-bit header and the 12-bit message type.
                            position = position + 24;
                            position = position + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            UInt64 physicalStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            UInt64 itrfYear = GetBitUInt64(_data, position, 6);
                            position = position + 6;
                            // The coordinates are 38-bit signed values in 0.1 mm units. They are
                            // decoded but never stored.
                            double X = GetBitInt64(_data, position, 38) * 0.0001;
                            position = position + 38;
                            double Y = GetBitInt64(_data, position, 38) * 0.0001;
                            position = position + 38;
                            double Z = GetBitInt64(_data, position, 38) * 0.0001;
                            break;
                        }
                    case 1230:
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            UInt64 biasIndicator = GetBitUInt64(_data, position, 1);
                            position++;
                            position = position + 3;
                            UInt64 signalMask = GetBitUInt64(_data, position, 4);
                            position = position + 4;
                            double[] biases = new double[4];
                            // A zero mask means no bias fields follow.
                            if (signalMask == 0)
                            {
                                break;
                            }
                            // Mask bits are taken from most to least significant. Each set bit
                            // consumes the next 16-bit signed bias in 0.02 m units, so bias slots
                            // are filled in mask order.
                            if ((signalMask & 8) == 8)
                            {
                                Int64 bias = GetBitInt64(_data, position, 16);
                                position = position + 16;
                                biases[0] = bias * 0.02;
                            }
                            if ((signalMask & 4) == 4)
                            {
                                Int64 bias = GetBitInt64(_data, position, 16);
                                position = position + 16;
                                biases[1] = bias * 0.02;
                            }
                            if ((signalMask & 2) == 2)
                            {
                                Int64 bias = GetBitInt64(_data, position, 16);
                                position = position + 16;
                                biases[2] = bias * 0.02;
                            }
                            if ((signalMask & 1) == 1)
                            {
                                Int64 bias = GetBitInt64(_data, position, 16);
                                position = position + 16;
                                biases[3] = bias * 0.02;
                            }
                            break;
                        }
                    case 1012: //GLO 
                        {
                            // This decoder reads 27-bit time-of-epoch fields as milliseconds, just
                            // like the GPS case.
                            position = position + 24 + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            UInt64 iTow = GetBitUInt64(_data, position, 27);
                            position = position + 27;
                            UInt64 Sync = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 iCount = GetBitUInt64(_data, position, 5);
                            position = position + 5;
                            UInt64 iSmooth = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 ch_Sth = GetBitUInt64(_data, position, 3);
                            position = position + 3;
                            List<GPSData.GlonassObsev> GloObsev = new List<GPSData.GlonassObsev>();
                            GloObsev.Clear();
                            for (UInt32 m = 0; m < iCount; m++)
                            {
                                UInt64 PRN1 = GetBitUInt64(_data, position, 6);
                                position = position + 6;
                                UInt64 CODE = GetBitUInt64(_data, position, 1);
                                position++;
                                UInt64 iFrqNum = GetBitUInt64(_data, position, 5);
                                position = position + 5;
                                UInt64 C1 = GetBitUInt64(_data, position, 25);
                                position = position + 25;
                                Int64 Dphase1 = GetBitInt64(_data, position, 20);
                                position = position + 20;
                                UInt64 iLockTime1 = GetBitUInt64(_data, position, 7);
                                position = position + 7;
                                UInt64 i2hSNR = GetBitUInt64(_data, position, 7);
                                position = position + 7;
                                double[] range1 = new double[3];
                                // The 7-bit integer ambiguity counts units of 599,584.916 m, two
                                // light-milliseconds.
                                range1[0] = C1 * 0.02 + i2hSNR * 599584.916;
                                range1[1] = C1 * 0.02 + i2hSNR * 599584.916 + Dphase1 * 0.0005;
                                // The 5-bit field holds channel + 7. Subtracting 7 gives the
                                // signed frequency channel that sets the carrier wavelength.
                                // Example: 7 maps to channel 0 and gives 2.99792458E8 / 1602E6 ≈
                                // 0.187 m.
                                range1[1] /= GetGloL1Wavelenth((int)iFrqNum - 7);
                                UInt64 ihCNR = GetBitUInt64(_data, position, 8);
                                position = position + 8;
                                range1[2] = ihCNR * 0.25;
                                UInt64 INA = GetBitUInt64(_data, position, 2);
                                position = position + 2;
                                Int64 DA = GetBitInt64(_data, position, 14);
                                position = position + 14;
                                Int64 Dphase2 = GetBitInt64(_data, position, 20);
                                position = position + 20;
                                double[] range2 = new double[2];
                                range2[0] = C1 * 0.02 + DA * 0.02 + i2hSNR * 599584.916;
                                range2[1] = C1 * 0.02 + Dphase2 * 0.0005 + i2hSNR * 599584.916;
                                range2[1] /= GetGloL2Wavelenth((int)iFrqNum - 7);
                                UInt64 iLockTime2 = GetBitUInt64(_data, position, 7);
                                position = position + 7;
                                UInt64 ihCNR2 = GetBitUInt64(_data, position, 8);
                                position = position + 8;
                                double[] range3 = new double[2];
                                range3[1] = ihCNR2 * 0.25;
                                GPSData.GlonassObsev GLobserv = new GPSData.GlonassObsev();
                                GLobserv.Prn = (short)PRN1;
                                GLobserv.channel = (short)(iFrqNum - 7);
                                GLobserv.S1 = range1[2];
                                GLobserv.S2 = range3[1];
                                GLobserv.L1 = range1[1];
                                GLobserv.L2 = range2[1];
                                GLobserv.Locktime1 = GetLockTime((int)iLockTime1);
                                GLobserv.Locktime2 = GetLockTime((int)iLockTime2);
                                GLobserv.C1 = range1[0];
                                GLobserv.P2 = range2[0];
                                GloObsev.Add(GLobserv);
                            }
                            GPSData.GloOneObserv GloOb = new GPSData.GloOneObserv();
                            // tk is the GLONASS epoch time in seconds, taken from the 27-bit
                            // millisecond field.
                            GloOb.tk = iTow / 1000.0;
                            GloOb.GlonassObsevN = GloObsev.ToArray();
                            GloOb.obsnum = GloOb.GlonassObsevN.Length;
                            if (Sync == 1)
                            {
                                GnssEpoch.Glo = GloOb;
                                break;
                            }
                            else if (Sync == 0)
                            {
                                GnssEpoch.Glo = GloOb;
                                // If the epoch has no time yet, no GPS or BeiDou message set it,
                                // so nothing is published. The GLONASS data stays attached and
                                // waits for a later message that closes the epoch.
                                if (GnssEpoch.EpochTime.Week == 0)
                                {
                                    break;
                                }
                                GNSSObservs.Add(GnssEpoch);
                                _bIs_1004Finished = true;
                                GnssEpoch = new GPSData.EpochObserv();

                            }
                            break;
                        }



                    case 1019: //
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 PRN = GetBitUInt64(_data, position, 6);
                            // The 10-bit week wraps at 1024; it is taken in the 1024-week period
                            // of the data's time (the clock for a real-time stream, utcDataTime for
                            // a file). This value also sets the static GPSWeek shared by all
                            // instances.
                            UInt64 week = GetBitUInt64(_data, position + 6, 10);
                            week += (UInt64)(1024 * ((new GPSData.GPStime(isReal ? DateTime.UtcNow : utcDataTime).Week - (int)week + 512) / 1024));
                            GPSWeek = (int)week;
                            // Angle fields are given in semicircles. Multiplying by π converts
                            // them to radians. Example: a raw IDOT of 2^43 gives π rad/s.
                            double IDOT = GetBitInt64(_data, position + 22, 14) / Math.Pow(2, 43) * Math.PI;
                            UInt64 iode = GetBitUInt64(_data, position + 36, 8);
                            // toc is stored in 16-second units.
                            double toc = (GetBitUInt64(_data, position + 44, 16)) * Math.Pow(2, 4);
                            double Af2 = GetBitInt64(_data, position + 60, 8) / Math.Pow(2, 55);
                            double Af1 = GetBitInt64(_data, position + 68, 16) / Math.Pow(2, 43);
                            double Af0 = GetBitInt64(_data, position + 84, 22) / Math.Pow(2, 31);
                            UInt64 iodc = GetBitUInt64(_data, position + 106, 10);
                            double Crs = GetBitInt64(_data, position + 116, 16) / Math.Pow(2, 5);
                            double Delta_n = GetBitInt64(_data, position + 132, 16) / Math.Pow(2, 43) * Math.PI;
                            double M0 = GetBitInt64(_data, position + 148, 32) / Math.Pow(2, 31) * Math.PI;
                            double Cuc = GetBitInt64(_data, position + 180, 16) / Math.Pow(2, 29);
                            // Eccentricity is unsigned and scaled by 2^-33.
                            double e = GetBitUInt64(_data, position + 196, 32) / Math.Pow(2, 33);
                            double Cus = GetBitInt64(_data, position + 228, 16) / Math.Pow(2, 29);
                            double Sqrta = GetBitUInt64(_data, position + 244, 32) / Math.Pow(2, 19);
                            // toe is stored in 16-second units, so the 16-bit maximum gives 65535
                            // × 16 = 1,048,560 s.
                            UInt64 toe = GetBitUInt64(_data, position + 276, 16) * ((ulong)1 << 4);
                            double Cic = GetBitInt64(_data, position + 292, 16) / Math.Pow(2, 29);
                            double OMAG0 = GetBitInt64(_data, position + 308, 32) / Math.Pow(2, 31) * Math.PI;
                            double Cis = GetBitInt64(_data, position + 340, 16) / Math.Pow(2, 29);
                            double I0 = GetBitInt64(_data, position + 356, 32) / Math.Pow(2, 31) * Math.PI;
                            double Crc = GetBitInt64(_data, position + 388, 16) / Math.Pow(2, 5);
                            double w = GetBitInt64(_data, position + 404, 32) / Math.Pow(2, 31) * Math.PI;
                            double OMAGRATE = GetBitInt64(_data, position + 436, 24) / Math.Pow(2, 43) * Math.PI;
                            double TGD = GetBitInt64(_data, position + 460, 8) / Math.Pow(2, 31);
                            position = position + 488 - 12;
                            GPSData.NavData Gnav = new GPSData.NavData();


                            Gnav.ulPRN = PRN;
                            Gnav.dIdot = IDOT;
                            Gnav.iIODE = (int)iode;
                            Gnav.lToc = toc;
                            Gnav.lWeek = (long)week;
                            Gnav.dAf2 = Af2;
                            Gnav.dAf1 = Af1;
                            Gnav.dAf0 = Af0;
                            Gnav.dIODC = iodc;
                            Gnav.dCrs = Crs;
                            Gnav.dDlta_N = Delta_n;
                            Gnav.dM0 = M0;
                            Gnav.dCuc = Cuc;
                            Gnav.dE = e;
                            Gnav.dCus = Cus;
                            Gnav.dSqr_A = Sqrta;
                            Gnav.lToe = toe;
                            Gnav.dCic = Cic;
                            Gnav.dOmega = OMAG0;
                            Gnav.dCis = Cis;
                            Gnav.dI = I0;
                            Gnav.dCrc = Crc;
                            Gnav.dW = w;
                            Gnav.dOmegaDot = OMAGRATE;
                            Gnav.ulRefWeek = (ulong)Gnav.lWeek;
                            Gnav.dTGD = TGD;
                            // The reference time is built from the extended week and toe, in
                            // seconds of that week.
                            Gnav.referenceTime = new GPSData.GPStime((int)Gnav.ulRefWeek, Gnav.lToe);
                            _bIs_1019Finished = true;
                            GPSNavs.Add(Gnav);
                            break;
                        }
                    case 1020:
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 PRN = GetBitUInt64(_data, position, 6);
                            position = position + 6;
                            UInt64 freqn = GetBitUInt64(_data, position, 5);
                            position = position + 5;
                            UInt64 health = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 health1 = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 P1 = GetBitUInt64(_data, position, 2); ;
                            position = position + 2;
                            // tk is split into 5-bit hours, 6-bit minutes and a 1-bit flag worth
                            // 30 s, and summed here into seconds of the day.
                            UInt64 tki = GetBitUInt64(_data, position, 5)*3600 + GetBitUInt64(_data, position + 5, 6)*60 + GetBitUInt64(_data, position + 11, 1)*30;
                            position = position + 12;
                            UInt64 MSBGm = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 P2 = GetBitUInt64(_data, position, 1);
                            position++;
                            // tb is given in 15-minute steps, so 7 bits cover one day. Example: 4
                            // gives 3600 s.
                            UInt64 time = (GetBitUInt64(_data, position, 7)) * 15 * 60;
                            position = position + 7;
                            // Orbit fields in this message use sign-magnitude encoding, which is
                            // why GetSignBitInt64 is used. The 24-bit positions are in 2^-11 km
                            // units (2^-20 scaling as applied), velocities in 2^-20 and
                            // accelerations in 2^-30.
                            double x = GetSignBitInt64(_data, position, 24) * Math.Pow(2, -20);
                            position = position + 24;
                            double dx = GetSignBitInt64(_data, position, 27) * Math.Pow(2, -11);
                            position = position + 27;
                            double dxnot = GetSignBitInt64(_data, position, 5) * Math.Pow(2, -30);
                            position = position + 5;
                            double y = GetSignBitInt64(_data, position, 24) * Math.Pow(2, -20);
                            position = position + 24;
                            double dy = GetSignBitInt64(_data, position, 27) * Math.Pow(2, -11);
                            position = position + 27;
                            double dynot = GetSignBitInt64(_data, position, 5) * Math.Pow(2, -30);
                            position = position + 5;
                            double z = GetSignBitInt64(_data, position, 24) * Math.Pow(2, -20);
                            position = position + 24;
                            double dz = GetSignBitInt64(_data, position, 27) * Math.Pow(2, -11);
                            position = position + 27;
                            double dz0 = GetSignBitInt64(_data, position, 5) * Math.Pow(2, -30);
                            position = position + 5;
                            // Reads whose results are discarded still have to be matched by
                            // position advances, so that later fields stay aligned.
                            GetBitUInt64(_data, position, 1);
                            position++;
                            double gamma = GetSignBitInt64(_data, position, 11) * Math.Pow(2, -40);
                            position = position + 11;
                            GetBitUInt64(_data, position, 2);
                            position = position + 2;
                            GetBitUInt64(_data, position, 1);
                            position++;
                            double taun = GetSignBitInt64(_data, position, 22) * Math.Pow(2, -30);
                            position = position + 22;
                            GetSignBitInt64(_data, position, 5);
                            position = position + 5;
                            UInt64 totalDate = GetBitUInt64(_data, position, 5);//天计数器
                            position = position + 5;
                            GetBitUInt64(_data, position, 1);
                            position++;
                            GetBitUInt64(_data, position, 4);
                            position = position + 4;
                            GetBitUInt64(_data, position, 11);
                            position = position + 11;
                            GetBitUInt64(_data, position, 2);
                            position = position + 2;
                            GetBitUInt64(_data, position, 1);
                            position++;
                            GetBitUInt64(_data, position, 11);
                            position = position + 11;
                            GetSignBitInt64(_data, position, 32);
                            position = position + 32;
                            GetBitInt64(_data, position, 5);
                            position = position + 5;
                            GetSignBitInt64(_data, position, 22);
                            position = position + 22;
                            GetBitUInt64(_data, position, 1);
                            position++;
                            GPSData.GLONav GGA = new GPSData.GLONav();
                            GGA.prn = (int)PRN;
                            GGA.Tb = time;
                            GGA.TauN = taun;
                            GGA.GammaN = gamma;
                            GGA.Tk = tki;
                            // GLONav receives velocities in x/y/z, positions in u/v/w and
                            // accelerations in xls/yls/zls, as assigned here.
                            GGA.x = dx;
                            GGA.u = x;
                            GGA.xls = dxnot;
                            GGA.status = (int)MSBGm;
                            GGA.y = dy;
                            GGA.v = y;
                            GGA.yls = dynot;
                            GGA.channel = (int)freqn - 7;
                            GGA.z = dz;
                            GGA.w = z;
                            GGA.zls = dz0;
                            GGA.rundays = (int)totalDate;
                            // The date is today's Moscow date, not the message's, so replayed
                            // data gets today's date. Subtracting 10800 s converts tb from Moscow
                            // time (UTC+3) to UTC; a tb below 3 h moves the reference to the
                            // previous day.
                            DateTime now = System.DateTime.UtcNow.AddHours(3);
                            DateTime utc = new DateTime(now.Year, now.Month, now.Day);
                            utc = utc.AddSeconds((long)(time - 10800));
                            GGA.referenceTime = new GPSData.GPStime(utc);
                            GLONavs.Add(GGA);
                            _bIs_1020Finished = true;
                            break;
                        }
                    case 1021:
                        {
                            position = position + 24;
                            position = position + 12;
                            structure_1021 adVs = new structure_1021();
                            adVs.Source_Name_Counter = (uint)GetBitUInt64(_data, position, 5);
                            // The 5-bit counter limits each datum name to 31 characters, one byte
                            // per character.
                            adVs.Source_Name = new char[adVs.Source_Name_Counter];
                            position = position + 5;
                            for (int i = 0; i < adVs.Source_Name_Counter; i++)
                            {
                                adVs.Source_Name[i] = (char)GetBitUInt64(_data, position, 8);
                                position = position + 8;
                            }

                            adVs.Target_Name_Counter = (uint)GetBitUInt64(_data, position, 5);
                            adVs.Target_Name = new char[adVs.Target_Name_Counter];
                            position = position + 5;
                            for (int i = 0; i < adVs.Target_Name_Counter; i++)
                            {
                                adVs.Target_Name[i] = (char)GetBitUInt64(_data, position, 8);
                                position = position + 8;
                            }
                           
                            adVs.System_Identification_Number = (uint)GetBitUInt64(_data, position, 8);
                            adVs.Utilized_Transformation_Message_Indicator = (uint)GetBitUInt64(_data, position + 8, 10);

                            adVs.Plate_Number = (uint)GetBitUInt64(_data, position + 18, 5);
                            adVs.Computation_Indicator = (uint)GetBitUInt64(_data, position + 23, 4);
                            adVs.Height_Indicator = (uint)GetBitUInt64(_data, position + 27, 2);
                            // Fields after the two names are read at fixed offsets from position,
                            // which has already advanced past the variable-length names.
                            adVs.ΦV= GetBitInt64(_data, position + 29, 19)*2;
                            adVs.ΛV = GetBitInt64(_data, position + 48, 20)*2;
                            adVs.ΔφV = (uint)GetBitUInt64(_data, position + 68, 14)*2;
                            adVs.ΔλV = (uint)GetBitUInt64(_data, position + 82, 14)*2;
                            adVs.dX = GetBitInt64(_data, position + 96, 23)*0.001;
                            adVs.dY = GetBitInt64(_data, position + 119, 23) * 0.001;
                            adVs.dZ = GetBitInt64(_data, position + 142, 23) * 0.001;
                            adVs.R1 = GetBitInt64(_data, position + 165, 32) * 0.00002;
                            adVs.R2 = GetBitInt64(_data, position + 197, 32) * 0.00002;
                            adVs.R3 = GetBitInt64(_data, position + 229, 32) * 0.00002;
                            adVs.dS = GetBitInt64(_data, position + 261, 25) * 0.00001;
                            // The first part of the fields totals 286 bits after the names.
                            position = position + 286;
                            adVs.add_aS = GetBitUInt64(_data, position, 24) * 0.001;
                            adVs.add_bS = GetBitUInt64(_data, position + 24, 25) * 0.001;
                            adVs.add_aT = GetBitUInt64(_data, position + 49, 24) * 0.001;
                            adVs.add_bT = GetBitUInt64(_data, position + 73, 25) * 0.001;
                            adVs.Horizontal_Helmert = (uint)GetBitUInt64(_data, position + 98, 3);
                            adVs.Vertical_Helmert = (uint)GetBitUInt64(_data, position + 101, 3);
                            Message_Type_1021.Add(adVs);
                            _bIs_1021Finished = true;
                            break;
                        }
                    case 1023:
                        {
                            position += 24;
                            position += 12;
                            structure_1023 structure_1023 = new structure_1023();
                            structure_1023.System_Identification_Number = (uint)GetBitUInt64(_data, position, 8);
                            structure_1023.Horizontal_Shift_Indicator = (byte)GetBitUInt64(_data, position+8,1);
                            structure_1023.Vertical_Shift_Indicator = (byte)GetBitUInt64(_data, position + 9, 1);
                            // Grid origin and spacing are in 0.5 arc-second units; the mean shifts
                            // are in 0.001 arc-second and 0.01 m units.
                            structure_1023.φ0 = GetBitInt64(_data, position + 10, 21)*0.5;
                            structure_1023.λ0 = GetBitInt64(_data, position + 31, 22) * 0.5;
                            structure_1023.Δφ = GetBitUInt64(_data, position +53, 12) * 0.5;
                            structure_1023.Δλ = GetBitUInt64(_data, position + 65, 12) * 0.5;
                            structure_1023.Mean_Δφ = GetBitInt64(_data, position + 77, 8) * 0.001;
                            structure_1023.Mean_Δλ = GetBitInt64(_data, position + 85, 8) * 0.001;
                            structure_1023.Mean_ΔH = GetBitInt64(_data, position + 93, 15) * 0.01;
                            // The grid always holds 16 points of 27 bits each (three 9-bit signed
                            // increments), 432 bits in total.
                            structure_1023.Grid_Points_16 = new Grid_Points_16[16];
                            // The header fields before the grid total 108 bits.
                            position = position + 108;
                            for (int i = 0; i < 16; i++) {
                                structure_1023.Grid_Points_16[i].δφi = GetBitInt64(_data, position, 9)*0.00003;
                                position = position + 9;
                                structure_1023.Grid_Points_16[i].δλi = GetBitInt64(_data, position, 9)*0.00003;
                                position = position + 9;
                                structure_1023.Grid_Points_16[i].δhi = GetBitInt64(_data, position, 9) * 0.001;
                                position = position + 9;
                            }
                            structure_1023.Horizontal_Interpolation_Method_Indicator = (byte)GetBitUInt64(_data, position, 2);
                            structure_1023.Vertical_Interpolation_Method_Indicator = (byte)GetBitUInt64(_data, position+2, 2);
                            structure_1023.Horizontal_Grid_Quality_Indicator = (byte)GetBitUInt64(_data, position+4, 3);
                            structure_1023.Vertical_Grid_Quality_Indicator = (byte)GetBitUInt64(_data, position+7, 3);
                            structure_1023.MJD_Number = (uint)GetBitUInt64(_data, position + 10,16);
                            Message_Type_1023.Add(structure_1023);
                            _bIs_1023Finished = true;
                            break;
                        }
                    case 1005: //
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            UInt64 itRes12 = GetBitUInt64(_data, position, 6);
                            position = position + 6;
                            UInt64 GPSMask = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 GLOMask = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 GALMark = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 BDSMask = GetBitUInt64(_data, position, 1);
                            position++;
                            //Int64转Double
                            double X = GetBitInt64(_data, position, 38) * 0.0001;
                            position = position + 38;
                            // A 1-bit oscillator indicator and a reserved bit sit between X and Y.
                            // Two reserved bits sit between Y and Z.
                            UInt64 iOscill = GetBitUInt64(_data, position, 1);
                            position++;
                            position++;
                            double Y = GetBitInt64(_data, position, 38) * 0.0001;
                            position = position + 38;
                            position = position + 2;
                            double Z = GetBitInt64(_data, position, 38) * 0.0001;
                            // Only X, Y and Z in metres are kept. The station ID and system flags
                            // are discarded.
                            PosXYZList.Add(new double[] { X, Y, Z });
                            _bIs_1005Finished = true;
                            break;
                        }
                    // Message 1006 is decoded the same way as 1005; its trailing antenna height is
                    // not read. Both go into the same list and set the 1005 flag.
                    case 1006: //
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            UInt64 itRes12 = GetBitUInt64(_data, position, 6);
                            position = position + 6;
                            UInt64 GPSMask = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 GLOMask = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 GALMark = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 BDSMask = GetBitUInt64(_data, position, 1);
                            position++;

                            double X = GetBitInt64(_data, position, 38) * 0.0001;
                            position = position + 38;
                            UInt64 iOscill = GetBitUInt64(_data, position, 1);
                            position++;
                            position++;
                            double Y = GetBitInt64(_data, position, 38) * 0.0001;
                            position = position + 38;
                            position = position + 2;
                            double Z = GetBitInt64(_data, position, 38) * 0.0001;
                            PosXYZList.Add(new double[] { X, Y, Z });
                            _bIs_1005Finished = true;
                            break;
                        }
                    case 1007: //
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            int len = (int)GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            // Strings start on a whole byte. position / 8 gives a byte index into
                            // _data that already includes the frame's start offset, because
                            // position began at index * 8.
                            int ix = position / 8;
                            string des = ReadMessageString(ix, len);
                            position = position + 8 * len;
                            UInt64 iSerialic = GetBitUInt64(_data, position, 8);
                            break;
                        }
                    case 1008: //
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            int len = (int)GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            int ix = position / 8;
                            string des = ReadMessageString(ix, len);
                            position = position + 8 * len;
                            UInt64 iSerialic = GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            int len2 = (int)GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            ix = position / 8;
                            string VD = ReadMessageString(ix, len2);
                            break;
                        }
                    case 1033: //
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            int len = (int)GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            int ix = position / 8;
                            string des = ReadMessageString(ix, len);
                            position = position + 8 * len;
                            UInt64 iSerialic = GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            int len2 = (int)GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            ix = position / 8;
                            string VD = ReadMessageString(ix, len2);
                            position = position + 8 * len2;
                            int len3 = (int)GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            ix = position / 8;
                            string receiverType = ReadMessageString(ix, len3);
                            position = position + 8 * len3;
                            int len4 = (int)GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            ix = position / 8;
                            string firmwareVersion = ReadMessageString(ix, len4);
                            position = position + 8 * len4;
                            int len5 = (int)GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            ix = position / 8;
                            string receiverSerial = ReadMessageString(ix, len5);
                            break;
                        }
                    case 1011: //GLO 
                        {
                            position = position + 24 + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            UInt64 iTow = GetBitUInt64(_data, position, 27);
                            position = position + 27;
                            UInt64 Sync = GetBitUInt64(_data, position, 1);
                            position++;
                            UInt64 iCount = GetBitUInt64(_data, position, 5);
                            position = position + 5;
                            UInt64 iSmooth = GetBitUInt64(_data, position, 1);
                            position = position + 1;
                            UInt64 ch_Sth = GetBitUInt64(_data, position, 3);
                            position = position + 3;
                            List<GPSData.GlonassObsev> GloObsev = new List<GPSData.GlonassObsev>();
                            GloObsev.Clear();
                            for (UInt32 m = 0; m < iCount; m++)
                            {
                                UInt64 PRN1 = GetBitUInt64(_data, position, 6);
                                position = position + 6;
                                UInt64 CODE = GetBitUInt64(_data, position, 1);
                                position ++;
                                UInt64 iFrqNum = GetBitUInt64(_data, position, 5);
                                position = position + 5;
                                UInt64 C1 = GetBitUInt64(_data, position, 25);
                                position = position + 25;
                                Int64 Dphase1 = GetBitInt64(_data, position, 20);
                                position = position + 20;
                                UInt64 iLockTime1 = GetBitUInt64(_data, position, 7);
                                position = position + 7;
                                double[] range1 = new double[2];
                                range1[0] = C1 * 0.02;
                                range1[1] = C1 * 0.02 + Dphase1 * 0.0005;
                                range1[1] /= GetGloL1Wavelenth((int)iFrqNum - 7);
                                UInt64 INA = GetBitUInt64(_data, position, 2);
                                position = position + 2;
                                Int64 DA = GetBitInt64(_data, position, 14);
                                position = position + 14;
                                Int64 Dphase2 = GetBitInt64(_data, position, 20);
                                position = position + 20;
                                double[] range2 = new double[2];
                                range2[0] = C1 * 0.02 + DA * 0.02;
                                range2[1] = C1 * 0.02 + Dphase2 * 0.0005;

                                range2[1] /= GetGloL2Wavelenth((int)iFrqNum - 7);
                                UInt64 iLockTime2 = GetBitUInt64(_data, position, 7);
                                position = position + 7;

                                GPSData.GlonassObsev GLobserv = new GPSData.GlonassObsev();
                                GLobserv.Prn = (short)PRN1;
                                GLobserv.channel = (short)(iFrqNum - 7);
                                GLobserv.L1 = range1[1];
                                GLobserv.L2 = range2[1];
                                GLobserv.Locktime1 = GetLockTime((int)iLockTime1);
                                GLobserv.Locktime2 = GetLockTime((int)iLockTime2);
                                GLobserv.C1 = range1[0];
                                GLobserv.P2 = range2[0];
                                GloObsev.Add(GLobserv);

                            }
                            GPSData.GloOneObserv GloOb = new GPSData.GloOneObserv();
                            GloOb.tk = iTow / 1000.0;
                            GloOb.GlonassObsevN = GloObsev.ToArray();
                            GloOb.obsnum = GloOb.GlonassObsevN.Length;
                            if (Sync == 1)
                            {
                                GnssEpoch.Glo = GloOb;
                                break;
                            }
                            else if (Sync == 0)
                            {
                                GnssEpoch.Glo = GloOb;
                                if (GnssEpoch.EpochTime.Week == 0)
                                {
                                    break;
                                }
                                GNSSObservs.Add(GnssEpoch);
                                _bIs_1004Finished = true;
                                GnssEpoch = new GPSData.EpochObserv();

                            }
                            break;
                        }
                    case 1013:
                        {
                            position = position + 24;
                            position = position + 12;
                            UInt64 iStationID = GetBitUInt64(_data, position, 12);
                            position = position + 12;
                            UInt64 mjd = GetBitUInt64(_data, position, 16);
                            position = position + 16;
                            UInt64 tod = GetBitUInt64(_data, position, 17);
                            position = position + 17;
                            // count is 5 bits, so at most 31 message entries of 29 bits each are
                            // read. The results are discarded.
                            int count = (int)GetBitUInt64(_data, position, 5);
                            position = position + 5;
                            UInt64 leap = GetBitUInt64(_data, position, 8);
                            position = position + 8;
                            ushort[] messageIds = new ushort[count];
                            ushort[] syncFlags = new ushort[count];
                            double[] intervals = new double[count];
                            for (int i = 0; i < count; i++)
                            {
                                messageIds[i] = (ushort)GetBitUInt64(_data, position, 12);
                                position = position + 12;
                                syncFlags[i] = (ushort)GetBitUInt64(_data, position, 1);
                                position++;
                                intervals[i] = 0.1 * GetBitUInt64(_data, position, 16);
                                position = position + 16;
                            }
                            break;
                        }
                    case 4094:
                        {
                            break;
                        }
                    default:
                        // Unhandled types are accepted without decoding. The assignment to the
                        // local position has no effect.
                        position = position + 8 + 6 + 10 + _MsgLength * 8 + 24;
                        break;

                }
                // A matching CRC always counts as consumed, even for types that are ignored, so
                // decode removes the frame from the buffer.
                return true;
            }
            else
            {
                return false;

            }
            
            




        }
        /// <summary>
        /// 读取报文比特值并按大端方式转换为UInt64值
        /// </summary>
        /// <param name="data">被解码的报文</param>
        /// <param name="bitStart">要读取的字段的起始比特位置</param>
        /// <param name="bitsLength">要读取的字段的比特长度</param>
        /// <returns></returns>
        public UInt64 GetBitUInt64(Byte[] data, int bitStart, int bitsLength)
        {//将bitstart比特标记
            int byteStart = bitStart / 8;
            int left = bitStart % 8;
            int length = (left + bitsLength + 7) / 8;  //读取数据的长度
            int end = byteStart + length;
            // A field that runs past the end of the array reads as 0 and does not throw, so a
            // truncated frame decodes to zeros.
            if (end > data.Length)
            {
                return 0;
            }
            UInt64 res = 0;
            for (int i = 0; i < length; ++i)
            {
                res = (res << 8) | data[byteStart + i];
            }
            // Shifting left by (64 - length*8) + left drops the bits before the field, then
            // shifting right by 64 - bitsLength keeps only the field. Example: bitStart 14,
            // bitsLength 10 gives left 6, length 2, so the 16-bit value is shifted left 54 and
            // then right 54. A field wider than 57 bits that starts mid-byte needs nine bytes and
            // does not fit in 64 bits.
            res = (res << ((64 - length * 8) + left)) >> (64 - bitsLength); //左移length然后往前推64-bitlength

            return res;
        }
        /// <summary>
        /// 读取报文比特值并按大端方式转换为Int64值
        /// </summary>
        /// <param name="data">被解码的报文</param>
        /// <param name="bitStart">要读取的字段的起始比特位置</param>
        /// <param name="bitsLength">要读取的字段的比特长度</param>
        /// <returns></returns>
        public Int64 GetBitInt64(Byte[] data, int bitStart, int bitsLength)
        {//将bitstart比特标记
            int byteStart = bitStart / 8;
            int left = bitStart % 8;
            int length = (left + bitsLength + 7) / 8;  //读取数据的长度
            int end = byteStart + length;
            if (end > data.Length)
            {
                return 0;
            }
            UInt64 res = 0;
            int i;
            for (i = 0; i < length; ++i)
            {
                res = (res << 8) | data[byteStart + i];
            }
            // The field is extracted as in GetBitUInt64; the code below then sign-extends it as
            // two's complement.
            res = (res << ((64 - length * 8) + left)) >> (64 - bitsLength); //左移length然后往前推64-bitlength
            UInt64 binary = (UInt64)1;
            binary <<= (bitsLength - 1);
            binary = res & binary;
            if (binary >= 1)
            {
                // When the field's top bit is set, every bit above the field is filled with ones.
                // Example: the 14-bit value 0x3FFF becomes -1.
                binary = UInt64.MaxValue << bitsLength;
                res |= binary;
            }

            Int64 result = (Int64)(res);

            return result;
        }
        /// <summary>
        /// 读取报文比特值并正负表示方式（最高有效位表示正负）转换为Int64值
        /// </summary>
        /// <param name="data">被解码的报文</param>
        /// <param name="bitStart">要读取的字段的起始比特位置</param>
        /// <param name="bitsLength">要读取的字段的比特长度</param>
        /// <returns></returns>
        public Int64 GetSignBitInt64(Byte[] data, int bitStart, int bitsLength)
        {//将bitstart比特标记

            int byteStart = bitStart / 8;
            int left = bitStart % 8;
            int length = (left + bitsLength + 7) / 8;  //读取数据的长度
            int end = byteStart + length;
            if (end > data.Length)
            {
                return 0;
            }
            UInt64 res = 0;
            int i;
            for (i = 0; i < length; ++i)
            {
                res = (res << 8) | data[byteStart + i];
            }
            res = (res << ((64 - length * 8) + left)) >> (64 - bitsLength); //左移length然后往前推64-bitlength
            UInt64 binary = (UInt64)1;
            binary <<= (bitsLength - 1);
            binary = res & binary;
            Int64 result = 0;
            // A set top bit means the value is negative; the remaining bits are the magnitude.
            if (binary >= 1) // 如果最高位是1则表示数据为负
            {
                // This field type is sign-magnitude, not two's complement. The top bit gives the
                // sign and only the lower bitsLength-1 bits give the size, so 0b10011 in 5 bits
                // gives -3. Both +0 and -0 read as 0.
                res &= (ulong)(~(-1 << (bitsLength - 1)));
                result= -1* (Int64)(res);
            }
            else
            {
                result = (Int64)(res);
            }
            return result;
        }

        private string ReadMessageString(int byteStart, int len)
        {
            // end is the byte just past the payload. Strings are clamped to end there so that a
            // bad length cannot read into the CRC or the next frame.
            int end = index + 3 + _MsgLength;
            if (byteStart < 0 || byteStart >= end || len <= 0)
            {
                return string.Empty;
            }
            if (len > end - byteStart)
            {
                len = end - byteStart;
            }
            // Bytes are decoded with the system's default ANSI code page.
            return Encoding.Default.GetString(_data, byteStart, len);
        }

        /// <summary>
        /// Computes the CRC over size bytes of buf. The caller passes the 0xD3 header, the length
        /// bytes and the payload, and compares the result with the 24-bit CRC that follows the
        /// payload.
        /// </summary>
        public static UInt32 CRC24(Int64 size, Byte[] buf)
        {
            UInt32 crc = 0;
            Int64 i;
            for (i = 0; i < size; i++)
            {
                // This is the table-free bitwise form of the 24-bit CRC, using the polynomial
                // 0x1864CFB with an initial value of 0. Each byte is XORed into the top 8 of the
                // 24 bits.
                crc ^= (UInt32)buf[i] << (16);
                for (Int32 j = 0; j < (8); j++)
                {
                    crc <<= 1;
                    // Bit 24 is the bit carried out of the 24-bit register. XORing with the
                    // polynomial, whose bit 24 is set, clears that bit and applies the reduction,
                    // so crc always stays below 2^24.
                    if ((crc & 0x1000000u) > 0)
                        crc ^= 0x1864cfbu;
                }
            }
            return crc;
        }

        /* read binary file -----------------------------------------------------------*/
        public Byte[] ReadFile(string file)
        {
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                BinaryReader sr = new BinaryReader(fs);
                // The whole file is read into memory; files of 2 GB or more do not fit in the
                // Int32 length.
                return sr.ReadBytes((Int32)(sr.BaseStream.Length));
            }
        }
        /* Receiver Dependent Indicator------------------
         * --------------------------------------------*/
        /// <summary>
        /// 接收端相关索引
        /// </summary>
        /// <param name="indict"></param>
        /// <returns></returns>
        public Int32 GetLockTime(int indict)
        {
            // The 7-bit lock-time indicator maps piecewise-linearly to seconds, with coarser steps
            // as the indicator grows, and is continuous at each boundary. Example: 24 maps to 24,
            // 48 to 72, 72 to 168, 96 to 360 and 120 to 744.
            if (indict < 0 || indict > 127)
            {
                return 0;
            }
            Int32 GloLockTime = 0;
            if (indict >= 0 && indict < 24)
            {

                return indict;
            }
            else if (indict < 48)
            {
                GloLockTime = indict * 2 - 24;
            }
            else if (indict < 72)
            {
                GloLockTime = indict * 4 - 120;
            }
            else if (indict < 96)
            {
                GloLockTime = indict * 8 - 408;
            }
            else if (indict < 120)
            {
                GloLockTime = indict * 16 - 1176;
            }
            else if (indict < 127)
            {
                GloLockTime = indict * 32 - 3096;
            }
            else if (indict == 127)
            {
                // Indicator 127 is mapped to a fixed 1000 s. Out-of-range input returns 0.
                GloLockTime = 1000;
            }
            return GloLockTime;
        }
        #endregion

    }
}
