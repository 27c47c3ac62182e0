/*
 * Decodes an RTCM 3 byte stream into station coordinates and satellite ephemerides. Bytes are
 * appended to a 6000-byte buffer by ParseByte or ParseByteArray, and each byte triggers Decode.
 * Decode looks for 0xD3-framed messages, checks each frame's 24-bit CRC, and passes good frames to
 * ParseBody, which sends the 12-bit message number to a matching decoder. The decoders shown add
 * 1005/1006 coordinates to PosXYZList, and GPS (1019), GLONASS (1020) and BeiDou (1042)
 * ephemerides to NavData, GLONav and CMPNav lists, setting a completion flag for each. Every
 * decoder reads the payload at index + 3 for _MsgLength bytes, so it relies on Decode having set
 * both fields just before the call.
 */
namespace Code
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public partial class RTCM32Decoder
    {
        /// <summary>
        /// The 24-bit CRC generator polynomial of RTCM 3 framing; its degree-24 term is included,
        /// which is why the value spans 25 bits.
        /// </summary>
        public const ulong POLY24 = 0x1864cfbUL;
        
        /// <summary>
        /// Supplies the GLONASS reference date in place of the system clock when softmode is 1; it
        /// must be set before 1020 messages arrive in that mode.
        /// </summary>
        public DateTime CurrentNavTime;
        /// <summary>
        /// Count of valid bytes in _data; ParseByte writes the next incoming byte at this position.
        /// </summary>
        private int _datalength;
        /// <summary>
        /// Receive buffer of 6000 bytes. A frame is at most 1023 payload bytes plus 6, so several
        /// frames fit at once.
        /// </summary>
        private byte[] _data = new byte[0x1770];
        /// <summary>
        /// Payload length of the frame being examined, from its 10-bit length field; the decoders
        /// copy exactly this many bytes.
        /// </summary>
        private int _MsgLength;
        /// <summary>
        /// First byte not yet rejected or consumed. Decode resumes scanning here, and ParseByte
        /// keeps everything from here on when the buffer fills.
        /// </summary>
        private int stindex;
        /// <summary>
        /// Current scan position. While a decoder runs it points at the frame's 0xD3 byte, so the
        /// payload starts at index + 3.
        /// </summary>
        private int index;
        /// <summary>
        /// When 1, DecodeRTCM_1020 takes its date from CurrentNavTime instead of the clock; only
        /// the two-argument constructor sets it.
        /// </summary>
        public int softmode;
        public double leapSeconds;
        /// <summary>
        /// Copy of the whole current frame (header, payload and CRC bytes) that the CRC is computed
        /// over.
        /// </summary>
        private byte[] Raw;
        /// <summary>
        /// CRC computed by crcUpdate over Raw's header and payload; dCrc holds the three CRC bytes
        /// received at the end of the frame.
        /// </summary>
        private byte[] crc;
        /// <summary>
        /// Each of these flags is set true by the decoder of the matching message.
        /// DecodeRTCM32_1005Msg and DecodeRTCM32_1006Msg both set _bIs_1005Finished.
        /// </summary>
        public bool _bIs_MSM1Finished;
        public bool _bIs_MSM2Finished;
        public bool _bIs_MSM3Finished;
        public bool _bIs_MSM4Finished;
        public bool _bIs_MSM5Finished;
        public bool _bIs_MSM6Finished;
        public bool _bIs_MSM7Finished;
        public bool _bIs_1019Finished;
        public bool _bIs_1020Finished;
        public bool _bIs_1042Finished;
        public bool _bIs_1045Finished;
        public bool _bIs_1046Finished;
        public bool _bIs_4001Finished;
        public bool _bIs_4002Finished;
        public bool _bIs_1005Finished;
        private bool isEndEpoch_MSM1;
        private bool isEndEpoch_MSM2;
        private bool isEndEpoch_MSM3;
        private bool isEndEpoch_MSM4;
        private bool isEndEpoch_MSM5;
        private bool isEndEpoch_MSM6;
        private bool isEndEpoch_MSM7;
        private GPSData.EpochObserv GnssEpoch_MSM1;
        private GPSData.EpochObserv GnssEpoch_MSM2;
        private GPSData.EpochObserv GnssEpoch_MSM3;
        private GPSData.EpochObserv GnssEpoch_MSM4;
        private GPSData.EpochObserv GnssEpoch_MSM5;
        private GPSData.EpochObserv GnssEpoch_MSM6;
        private GPSData.EpochObserv GnssEpoch_MSM7;
        private int[] bdSigMask;
        private int[] gpsSigMask;
        private int[] gloSigMask;
        private int[] galSigMask;
        private byte[] dCrc;
        /// <summary>
        /// True makes DecodeRTCM_1019 resolve the GPS week against DateTime.UtcNow; false makes it
        /// use utcDataTime.
        /// </summary>
        public bool isReal;
        /// <summary>
        /// Time used for GPS week resolution when isReal is false; it starts as the moment of
        /// construction.
        /// </summary>
        public DateTime utcDataTime;
        public int[] Nms_CMP;
        public int[] Nms_GPS;
        public int[] Nms_GLO;
        /// <summary>
        /// Reference station X, Y, Z in metres, one three-element array per 1005 or 1006 message,
        /// in arrival order.
        /// </summary>
        private List<double[]> PosXYZList;
        private List<GPSData.EpochObserv> GNSSObservs;
        /// <summary>
        /// Decoded ephemerides collect here in arrival order. A repeated ephemeris for the same
        /// satellite is added again, not replaced.
        /// </summary>
        private List<GPSData.NavData> GPSNavs;
        private List<GPSData.GLONav> GLONavs;
        private List<GPSData.CMPNav> CMPNavs;
        private List<GPSData.GALNav> GALNavs;
        private GPSData.GPStime lastMsgTime_MSM1;
        private GPSData.GPStime lastMsgTime_MSM2;
        private GPSData.GPStime lastMsgTime_MSM3;
        private GPSData.GPStime lastMsgTime_MSM4;
        private GPSData.GPStime lastMsgTime_MSM5;
        private GPSData.GPStime lastMsgTime_MSM6;
        private GPSData.GPStime lastMsgTime_MSM7;
        private List<GPSData.CmpObsev> listobs_MSM1_CMP;
        private List<GPSData.GpsObsev> listobs_MSM1_GPS;
        private List<GPSData.GALObsev> listobs_MSM1_GAL;
        private List<GPSData.GlonassObsev> listobs_MSM1_GLO;
        private List<GPSData.CmpObsev> listobs_MSM2_CMP;
        private List<GPSData.GpsObsev> listobs_MSM2_GPS;
        private List<GPSData.GALObsev> listobs_MSM2_GAL;
        private List<GPSData.GlonassObsev> listobs_MSM2_GLO;
        private List<GPSData.CmpObsev> listobs_MSM3_CMP;
        private List<GPSData.GpsObsev> listobs_MSM3_GPS;
        private List<GPSData.GALObsev> listobs_MSM3_GAL;
        private List<GPSData.GlonassObsev> listobs_MSM3_GLO;
        private List<GPSData.CmpObsev> listobs_MSM4_CMP;
        private List<GPSData.GpsObsev> listobs_MSM4_GPS;
        private List<GPSData.GALObsev> listobs_MSM4_GAL;
        private List<GPSData.GlonassObsev> listobs_MSM4_GLO;
        private List<GPSData.CmpObsev> listobs_MSM5_CMP;
        private List<GPSData.GpsObsev> listobs_MSM5_GPS;
        private List<GPSData.GALObsev> listobs_MSM5_GAL;
        private List<GPSData.GlonassObsev> listobs_MSM5_GLO;
        private List<GPSData.CmpObsev> listobs_MSM6_CMP;
        private List<GPSData.GpsObsev> listobs_MSM6_GPS;
        private List<GPSData.GALObsev> listobs_MSM6_GAL;
        private List<GPSData.GlonassObsev> listobs_MSM6_GLO;
        private List<GPSData.CmpObsev> listobs_MSM7_CMP;
        private List<GPSData.GpsObsev> listobs_MSM7_GPS;
        private List<GPSData.GALObsev> listobs_MSM7_GAL;
        private List<GPSData.GlonassObsev> listobs_MSM7_GLO;

        /// <summary>
        /// Creates the buffer, the signal masks and empty lists. The leap argument replaces the
        /// 18.0 assigned first, and softmode stays 0, so GLONASS dates come from the system clock.
        /// </summary>
        public RTCM32Decoder(int leap)
        {
            this._data = new byte[0x1770];
            this.leapSeconds = 18.0;
            this.bdSigMask = new int[] { 2, 3, 4, 8, 9, 10, 14, 15, 0x10 };
            this.gpsSigMask = new int[] { 2, 3, 4, 8, 9, 10, 15, 0x10, 0x11, 0x16, 0x17, 0x18, 30, 0x1f, 0x20 };
            this.gloSigMask = new int[] { 2, 3, 8, 9 };
            this.galSigMask = new int[] { 
                2, 3, 4, 5, 6, 8, 9, 10, 11, 12, 14, 15, 0x10, 0x12, 0x13, 20, 0x16, 0x17, 
                0x18
             };
            this.dCrc = new byte[3];
            this.isReal = true;
            this.utcDataTime = DateTime.UtcNow;
            this.Nms_CMP = new int[0x24];
            this.Nms_GPS = new int[0x21];
            this.Nms_GLO = new int[0x1f];
            this.PosXYZList = new List<double[]>();
            this.GNSSObservs = new List<GPSData.EpochObserv>();
            this.GPSNavs = new List<GPSData.NavData>();
            this.GLONavs = new List<GPSData.GLONav>();
            this.CMPNavs = new List<GPSData.CMPNav>();
            this.GALNavs = new List<GPSData.GALNav>();
            // Each lastMsgTime starts at the start of GPS time, week 0.
            this.lastMsgTime_MSM1 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM2 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM3 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM4 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM5 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM6 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM7 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.listobs_MSM1_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM1_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM1_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM1_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM2_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM2_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM2_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM2_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM3_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM3_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM3_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM3_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM4_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM4_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM4_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM4_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM5_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM5_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM5_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM5_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM6_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM6_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM6_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM6_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM7_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM7_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM7_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM7_GLO = new List<GPSData.GlonassObsev>();
            this.leapSeconds = leap;
        }

        /// <summary>
        /// Same set-up as the one-argument constructor, plus mode stored in softmode. Pass 1 to
        /// make DecodeRTCM_1020 date GLONASS ephemerides from CurrentNavTime.
        /// </summary>
        public RTCM32Decoder(int leap, int mode)
        {
            this._data = new byte[0x1770];
            this.leapSeconds = 18.0;
            this.bdSigMask = new int[] { 2, 3, 4, 8, 9, 10, 14, 15, 0x10 };
            this.gpsSigMask = new int[] { 2, 3, 4, 8, 9, 10, 15, 0x10, 0x11, 0x16, 0x17, 0x18, 30, 0x1f, 0x20 };
            this.gloSigMask = new int[] { 2, 3, 8, 9 };
            this.galSigMask = new int[] { 
                2, 3, 4, 5, 6, 8, 9, 10, 11, 12, 14, 15, 0x10, 0x12, 0x13, 20, 0x16, 0x17, 
                0x18
             };
            this.dCrc = new byte[3];
            this.isReal = true;
            this.utcDataTime = DateTime.UtcNow;
            this.Nms_CMP = new int[0x24];
            this.Nms_GPS = new int[0x21];
            this.Nms_GLO = new int[0x1f];
            this.PosXYZList = new List<double[]>();
            this.GNSSObservs = new List<GPSData.EpochObserv>();
            this.GPSNavs = new List<GPSData.NavData>();
            this.GLONavs = new List<GPSData.GLONav>();
            this.CMPNavs = new List<GPSData.CMPNav>();
            this.GALNavs = new List<GPSData.GALNav>();
            this.lastMsgTime_MSM1 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM2 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM3 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM4 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM5 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM6 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.lastMsgTime_MSM7 = new GPSData.GPStime(0x7bc, 1, 6, 0, 0, 0.0);
            this.listobs_MSM1_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM1_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM1_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM1_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM2_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM2_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM2_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM2_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM3_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM3_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM3_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM3_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM4_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM4_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM4_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM4_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM5_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM5_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM5_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM5_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM6_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM6_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM6_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM6_GLO = new List<GPSData.GlonassObsev>();
            this.listobs_MSM7_CMP = new List<GPSData.CmpObsev>();
            this.listobs_MSM7_GPS = new List<GPSData.GpsObsev>();
            this.listobs_MSM7_GAL = new List<GPSData.GALObsev>();
            this.listobs_MSM7_GLO = new List<GPSData.GlonassObsev>();
            this.leapSeconds = leap;
            this.softmode = mode;
        }

        /// <summary>
        /// Appends one byte and rescans. When the buffer holds 5999 bytes, the bytes before
        /// stindex, which were already passed over, are dropped and the rest move to the front.
        /// </summary>
        public void ParseByte(byte ReadByt)
        {
            if (this._datalength == 0x176f)
            {
                // Example: with stindex 4000, the 1999 bytes at 4000..5998 move to 0..1998 and
                // _datalength becomes 1999.
                this._datalength = 0x176f - this.stindex;
                for (int i = 0; i < this._datalength; i++)
                {
                    this._data[i] = this._data[this.stindex + i];
                }
                this.stindex = 0;
            }
            this._data[this._datalength] = ReadByt;
            this._datalength++;
            // Scanning after every byte means a frame is handled as soon as its last CRC byte
            // arrives.
            this.Decode();
        }

        /// <summary>
        /// Feeds length bytes from ReadByts[start] onward through ParseByte in order; start +
        /// length must stay within the array.
        /// </summary>
        public void ParseByteArray(byte[] ReadByts, int start, int length)
        {
            for (int i = 0; i < length; i++)
            {
                this.ParseByte(ReadByts[start + i]);
            }
        }

        /// <summary>
        /// Scans from stindex for complete frames: 0xD3, six zero bits, a 10-bit length, the
        /// payload and a 24-bit CRC. A frame that fails the CRC or has no successful decoder is
        /// stepped over one byte at a time. An accepted frame is removed with everything before it,
        /// and scanning restarts at 0. The method stops when fewer than seven bytes remain from
        /// index or a frame is still incomplete, leaving stindex for the next call; it returns 1 in
        /// every case.
        /// </summary>
        public int Decode()
        {
            this.index = this.stindex;
            while (this.index < this._datalength)
            {
                // At least seven bytes from index, the 0xD3 included, are needed before a header
                // is inspected; shorter tails wait for more input.
                if (this.index >= (this._datalength - 6))
                {
                    break;
                }
                // A frame start needs the preamble 0xD3 followed by a byte whose top six reserved
                // bits are zero.
                if ((this._data[this.index] == 0xd3) && ((this._data[this.index + 1] >> 2) == 0))
                {
                    // The length is the low two bits of the second byte followed by all of the
                    // third: 0x00 0x13 gives 19, and 0x01 0x00 gives 256.
                    this._MsgLength = ((this._data[this.index + 1] & 3) * 0x100) + this._data[this.index + 2];
                    // The frame size is 3 header bytes + payload + 3 CRC bytes. If some bytes are
                    // missing, scanning stops with stindex unchanged, so the frame is rescanned
                    // from its start once more bytes arrive.
                    if ((this._datalength - this.index) < (this._MsgLength + 6))
                    {
                        break;
                    }
                    this.Raw = new byte[this._MsgLength + 6];
                    Array.Copy(this._data, this.index, this.Raw, 0, this._MsgLength + 6);
                    // The CRC covers header and payload (length + 3 bytes) and is compared with
                    // the three bytes that end the frame.
                    this.crc = this.crcUpdate(this.Raw, this._MsgLength + 3);
                    this.dCrc[0] = 0;
                    this.dCrc[1] = 0;
                    this.dCrc[2] = 0;
                    this.dCrc[0] = this.Raw[this.Raw.Length - 3];
                    this.dCrc[1] = this.Raw[this.Raw.Length - 2];
                    this.dCrc[2] = this.Raw[this.Raw.Length - 1];
                    if (!this.isCRCValid(this.crc, this.dCrc))
                    {
                        // A failed CRC means this 0xD3 was not a real frame start. Stepping one
                        // byte lets a frame that begins inside it still be found.
                        this.stindex = this.index + 1;
                    }
                    else
                    {
                        // ParseBody reads the frame in place through index and _MsgLength, so
                        // neither may change before this call.
                        bool bSyned = this.ParseBody();
                        if (bSyned)
                        {
                            // num2 is one past the frame's last byte, and everything before it,
                            // rejected bytes included, is discarded. Example: a frame at index 10
                            // with length 19 gives num2 = 35, so 35 bytes go and the rest slide to
                            // the front.
                            int num2 = (this.index + this._MsgLength) + 6;
                            for (int i = 0; i < (this._datalength - num2); i++)
                            {
                                this._data[i] = this._data[num2 + i];
                            }
                            this._datalength -= num2;
                            this.stindex = 0;
                            if (this._datalength >= 6)
                            {
                                // Setting index to -1 lets the increment at the bottom of the loop
                                // restart the scan at 0 of the compacted buffer.
                                this.index = this.stindex - 1;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            // An unknown message number, or a decoder that did not return 1, is
                            // handled like noise: scanning resumes one byte later, and the frame
                            // bytes stay until a later accepted frame removes them.
                            this.stindex = this.index + 1;
                        }
                    }
                }
                else
                {
                    // Not a frame start, so the scan moves past this byte and clears the length
                    // left by any earlier candidate.
                    this.stindex = this.index + 1;
                    this._MsgLength = 0;
                }
                this.index++;
            }
            return 1;
        }

        /// <summary>
        /// Reads the message number and calls its decoder, returning true only when that decoder
        /// returns 1. A number with no case leaves num at -1 and yields false, which Decode treats
        /// like a bad frame.
        /// </summary>
        private bool ParseBody()
        {
            bool flag = false;
            int num = -1;
            // The message number is the top 12 bits of frame bytes 3 and 4: 0x3E 0xD0 gives 0x3ED0
            // >> 4 = 0x3ED = 1005. The & -1 leaves the value unchanged.
            int num2 = (((this._data[this.index + 3] * 0x100) + this._data[this.index + 4]) >> 4) & -1;
            switch (num2)
            {
                case 1005:
                    num = this.DecodeRTCM32_1005Msg();
                    break;

                case 1006:
                    num = this.DecodeRTCM32_1006Msg();
                    break;

                case 1007:
                    num = this.DecodeRTCM32_1007Msg();
                    break;

                case 1013:
                    num = this.DecodeRTCM32_1013Msg();
                    break;

                case 1019:
                    num = this.DecodeRTCM_1019();
                    break;

                case 1020:
                    num = this.DecodeRTCM_1020();
                    break;

                case 1042:
                    num = this.DecodeRTCM33_1042();
                    break;

                case 1045:
                    num = this.DecodeRTCM33_1045();
                    break;

                case 1046:
                    num = this.DecodeRTCM33_1046();
                    break;

                case 1071:
                    num = this.DecodeRTCM32_1071Msg();
                    break;

                case 1072:
                    num = this.DecodeRTCM32_1072Msg();
                    break;

                case 1073:
                    num = this.DecodeRTCM32_1073Msg();
                    break;

                case 1074:
                    num = this.DecodeRTCM32_1074Msg();
                    break;

                case 1075:
                    num = this.DecodeRTCM32_1075Msg();
                    break;

                case 1076:
                    num = this.DecodeRTCM32_1076Msg();
                    break;

                case 1077:
                    num = this.DecodeRTCM32_1077Msg();
                    break;

                case 1081:
                    num = this.DecodeRTCM32_1081Msg();
                    break;

                case 1082:
                    num = this.DecodeRTCM32_1082Msg();
                    break;

                case 1083:
                    num = this.DecodeRTCM32_1083Msg();
                    break;

                case 1084:
                    num = this.DecodeRTCM32_1084Msg();
                    break;

                case 1085:
                    num = this.DecodeRTCM32_1085Msg();
                    break;

                case 1086:
                    num = this.DecodeRTCM32_1086Msg();
                    break;

                case 1087:
                    num = this.DecodeRTCM32_1087Msg();
                    break;

                case 1091:
                    num = this.DecodeRTCM32_1091Msg();
                    break;

                case 1092:
                    num = this.DecodeRTCM32_1092Msg();
                    break;

                case 1093:
                    num = this.DecodeRTCM32_1093Msg();
                    break;

                case 1094:
                    num = this.DecodeRTCM32_1094Msg();
                    break;

                case 1095:
                    num = this.DecodeRTCM32_1095Msg();
                    break;

                case 1096:
                    num = this.DecodeRTCM32_1096Msg();
                    break;

                case 1097:
                    num = this.DecodeRTCM32_1097Msg();
                    break;

                case 1121:
                    num = this.DecodeRTCM32_1121Msg();
                    break;

                case 1122:
                    num = this.DecodeRTCM32_1122Msg();
                    break;

                case 1123:
                    num = this.DecodeRTCM32_1123Msg();
                    break;

                case 1124:
                    num = this.DecodeRTCM32_1124Msg();
                    break;

                case 1125:
                    num = this.DecodeRTCM32_1125Msg();
                    break;

                case 1126:
                    num = this.DecodeRTCM32_1126Msg();
                    break;

                case 1127:
                    num = this.DecodeRTCM32_1127Msg();
                    break;

                case 4001:
                    num = this.DecodeRTCM_4001();
                    break;

                case 4002:
                    num = this.DecodeRTCM_4002();
                    break;
            }
            if (num == 1)
            {
                flag = true;
            }
            return flag;
        }

        /// <summary>
        /// Decodes the stationary reference point message. Fields are read at RTCM 3 bit positions
        /// after the 12-bit message number, and the three 38-bit signed ECEF coordinates are scaled
        /// to metres and added to PosXYZList as X, Y, Z. Returns 1.
        /// </summary>
        public int DecodeRTCM32_1005Msg()
        {
            // The payload is copied so that bit 0 is its first bit; starting at bit 12 skips the
            // message number.
            byte[] dst = new byte[this._MsgLength];
            Array.Copy(this._data, this.index + 3, dst, 0, this._MsgLength);
            int num = 12;
            // 12-bit reference station ID, followed by a 6-bit field and a 1-bit flag.
            ulong bitUInt = this.GetBitUInt64(dst, num, 12);
            num += 12;
            ulong num3 = this.GetBitUInt64(dst, num, 6);
            num += 6;
            ulong num4 = this.GetBitUInt64(dst, num, 1);
            // This increment passes the bit just read; the next three skip three more one-bit
            // indicator fields.
            num++;
            num++;
            num++;
            num++;
            // X in units of 0.0001 m; a raw value of 12345678901 gives 1234567.8901 m.
            double bitInt = this.GetBitInt64(dst, num, 0x26) * 0.0001;
            num += 0x26;
            // A one-bit field and one more skipped bit lie between X and Y.
            ulong num5 = this.GetBitUInt64(dst, num, 1);
            num++;
            num++;
            double num6 = this.GetBitInt64(dst, num, 0x26) * 0.0001;
            num += 0x26;
            // A two-bit field lies between Y and Z.
            ulong num7 = this.GetBitUInt64(dst, num, 2);
            num += 2;
            double num8 = this.GetBitInt64(dst, num, 0x26) * 0.0001;
            // A new array is added for every message, even one identical to the last, so the list
            // grows with the stream.
            this.PosXYZList.Add(new double[] { bitInt, num6, num8 });
            this._bIs_1005Finished = true;
            return 1;
        }

        /// <summary>
        /// Reads the same coordinate layout as 1005, stepping over the 2-bit field before Z without
        /// reading it, and stops after Z. Sets the same _bIs_1005Finished flag as 1005 and returns
        /// 1.
        /// </summary>
        public int DecodeRTCM32_1006Msg()
        {
            byte[] dst = new byte[this._MsgLength];
            Array.Copy(this._data, this.index + 3, dst, 0, this._MsgLength);
            int num = 12;
            ulong bitUInt = this.GetBitUInt64(dst, num, 12);
            num += 12;
            ulong num3 = this.GetBitUInt64(dst, num, 6);
            num += 6;
            ulong num4 = this.GetBitUInt64(dst, num, 1);
            num++;
            num++;
            num++;
            num++;
            double bitInt = this.GetBitInt64(dst, num, 0x26) * 0.0001;
            num += 0x26;
            ulong num5 = this.GetBitUInt64(dst, num, 1);
            num++;
            num++;
            double num6 = this.GetBitInt64(dst, num, 0x26) * 0.0001;
            num += 0x26;
            num += 2;
            double num7 = this.GetBitInt64(dst, num, 0x26) * 0.0001;
            this.PosXYZList.Add(new double[] { bitInt, num6, num7 });
            this._bIs_1005Finished = true;
            return 1;
        }

        /// <summary>
        /// Parses the system parameter message: station ID, a 16-bit day number, 17-bit seconds of
        /// day, a 5-bit entry count and an 8-bit leap-second field, then for each entry a 12-bit
        /// message ID, a 1-bit flag and a 16-bit interval. Returns 0 if the payload is too short
        /// for the announced entries, otherwise 1.
        /// </summary>
        public int DecodeRTCM32_1013Msg()
        {
            byte[] dst = new byte[this._MsgLength];
            Array.Copy(this._data, this.index + 3, dst, 0, this._MsgLength);
            int num = 12;
            ulong bitUInt = this.GetBitUInt64(dst, num, 12);
            num += 12;
            ulong num3 = this.GetBitUInt64(dst, num, 0x10);
            num += 0x10;
            ulong num4 = this.GetBitUInt64(dst, num, 17);
            num += 0x11;
            int num5 = (int)this.GetBitUInt64(dst, num, 5);
            num += 5;
            ulong num6 = this.GetBitUInt64(dst, num, 8);
            num += 8;
            // The header takes 70 bits and each entry 12 + 1 + 16 = 29 bits. Five entries need 215
            // bits, so a payload of 26 bytes (208 bits) is rejected and 27 bytes passes.
            if (num + (num5 * 29) > dst.Length * 8)
            {
                return 0;
            }
            ushort[] numArray = new ushort[num5];
            ushort[] numArray2 = new ushort[num5];
            double[] numArray3 = new double[num5];
            for (int i = 0; i < num5; i++)
            {
                numArray[i] = (ushort)this.GetBitUInt64(dst, num, 12);
                num += 12;
                numArray2[i] = (ushort)this.GetBitUInt64(dst, num, 1);
                num++;
                // The interval is sent in steps of 0.1, so raw 10 becomes 1.0.
                numArray3[i] = 0.1 * this.GetBitUInt64(dst, num, 0x10);
                num += 0x10;
            }
            return 1;
        }

        /// <summary>
        /// Parses the antenna descriptor message: station ID, an 8-bit character count N, N bytes
        /// of text and an 8-bit setup ID. Returns 0 if the count would run past the payload,
        /// otherwise 1.
        /// </summary>
        public int DecodeRTCM32_1007Msg()
        {
            byte[] dst = new byte[this._MsgLength];
            Array.Copy(this._data, this.index + 3, dst, 0, this._MsgLength);
            int num = 12;
            ulong bitUInt = this.GetBitUInt64(dst, num, 12);
            num += 12;
            int num3 = (int)this.GetBitUInt64(dst, num, 8);
            num += 8;
            // The text starts at byte 4 (bit 32 = 12 + 12 + 8), so the payload must hold 4 + N
            // bytes plus one for the setup ID; N = 20 needs at least 25 bytes.
            if (4 + num3 + 1 > dst.Length)
            {
                return 0;
            }
            // Encoding.Default turns the bytes into text with the platform's default encoding.
            string antDescriptor = Encoding.Default.GetString(dst, 4, num3);
            num += 8 * num3;
            ulong ant = this.GetBitUInt64(dst, num, 8);
            return 1;
        }

        /// <summary>
        /// Decodes a GPS ephemeris into a NavData and adds it to GPSNavs. num stays 12 while each
        /// field is read at num + a fixed offset, and RTCM 3 scale factors are applied. Angles sent
        /// in semicircles are multiplied by pi to give radians. Returns 1.
        /// </summary>
        public int DecodeRTCM_1019()
        {
            byte[] dst = new byte[this._MsgLength];
            Array.Copy(this._data, this.index + 3, dst, 0, this._MsgLength);
            int num = 12;
            // 6-bit satellite PRN directly after the message number.
            ulong bitUInt = this.GetBitUInt64(dst, num, 6);
            // The 10-bit week is taken in the 1024-week period of the data's time.
            ulong num3 = this.GetBitUInt64(dst, num + 6, 10);
            // Picks the 1024-week cycle nearest the current GPS week. Week 2300 with broadcast 252
            // gives (2300 - 252 + 512) / 1024 = 2, so the week becomes 252 + 2048 = 2300. The
            // answer holds while the true week lies within 512 weeks of the clock's week.
            num3 += (ulong)(1024 * ((new GPSData.GPStime(this.isReal ? DateTime.UtcNow : this.utcDataTime).Week - (int)num3 + 512) / 1024));
            // Offset +22 steps over the 6 bits after the week. IDOT is a 14-bit signed rate scaled
            // by 2^-43 semicircles per second.
            double bitInt = this.GetBitInt64(dst, num + 0x16, 14) / Math.Pow(2.0, 43.0) * 3.1415926535897931;
            ulong num4 = this.GetBitUInt64(dst, num + 0x24, 8);
            // toc and toe are sent in 16 s units, so raw 2025 gives 32400 s.
            double num5 = this.GetBitUInt64(dst, num + 0x2c, 0x10) * Math.Pow(2.0, 4.0);
            // Clock terms af2, af1 and af0 are 8, 16 and 22-bit signed values scaled by 2^-55,
            // 2^-43 and 2^-31.
            double num6 = this.GetBitInt64(dst, num + 60, 8) / Math.Pow(2.0, 55.0);
            double num7 = this.GetBitInt64(dst, num + 0x44, 0x10) / Math.Pow(2.0, 43.0);
            double num8 = this.GetBitInt64(dst, num + 0x54, 0x16) / Math.Pow(2.0, 31.0);
            ulong num9 = this.GetBitUInt64(dst, num + 0x6a, 10);
            double num10 = this.GetBitInt64(dst, num + 0x74, 0x10) / Math.Pow(2.0, 5.0);
            double num11 = this.GetBitInt64(dst, num + 0x84, 0x10) / Math.Pow(2.0, 43.0) * 3.1415926535897931;
            // The 32-bit angles M0, OMEGA0, i0 and omega scale by 2^-31 semicircles, so raw 2^30
            // becomes 0.5 * pi rad.
            double num12 = this.GetBitInt64(dst, num + 0x94, 0x20) / Math.Pow(2.0, 31.0) * 3.1415926535897931;
            double num13 = this.GetBitInt64(dst, num + 180, 0x10) / Math.Pow(2.0, 29.0);
            // Eccentricity and sqrt(A) are unsigned 32-bit fields, read with GetBitUInt64 unlike
            // the signed correction terms around them.
            double num14 = this.GetBitUInt64(dst, num + 0xc4, 0x20) / Math.Pow(2.0, 33.0);
            double num15 = this.GetBitInt64(dst, num + 0xe4, 0x10) / Math.Pow(2.0, 29.0);
            double num16 = this.GetBitUInt64(dst, num + 0xf4, 0x20) / Math.Pow(2.0, 19.0);
            double num17 = this.GetBitUInt64(dst, num + 0x114, 0x10) * Math.Pow(2.0, 4.0);
            double num18 = this.GetBitInt64(dst, num + 0x124, 0x10) / Math.Pow(2.0, 29.0);
            double num19 = this.GetBitInt64(dst, num + 0x134, 0x20) / Math.Pow(2.0, 31.0) * 3.1415926535897931;
            double num20 = this.GetBitInt64(dst, num + 0x154, 0x10) / Math.Pow(2.0, 29.0);
            double num21 = this.GetBitInt64(dst, num + 0x164, 0x20) / Math.Pow(2.0, 31.0) * 3.1415926535897931;
            double num22 = this.GetBitInt64(dst, num + 0x184, 0x10) / Math.Pow(2.0, 5.0);
            double num23 = this.GetBitInt64(dst, num + 0x194, 0x20) / Math.Pow(2.0, 31.0) * 3.1415926535897931;
            double num24 = this.GetBitInt64(dst, num + 0x1b4, 0x18) / Math.Pow(2.0, 43.0) * 3.1415926535897931;
            // TGD is an 8-bit signed value scaled by 2^-31 s.
            double num25 = this.GetBitInt64(dst, num + 0x1cc, 8) / Math.Pow(2.0, 31.0);
            // Moves num to bit 488, the end of the 1019 layout, past the eight bits that follow
            // TGD.
            num = (num + 0x1e8) - 12;
            GPSData.NavData data = new GPSData.NavData {
                ulPRN = bitUInt,
                dIdot = bitInt,
                iIODE = (int)num4,
                lToc = num5,
                lWeek = (long)num3,
                dAf2 = num6,
                dAf1 = num7,
                dAf0 = num8,
                dIODC = (double)num9,
                dCrs = num10,
                dDlta_N = num11,
                dM0 = num12,
                dCuc = num13,
                dE = num14,
                dCus = num15,
                dSqr_A = num16,
                lToe = num17,
                dCic = num18,
                dOmega = num19,
                dCis = num20,
                dI = num21,
                dCrc = num22,
                dW = num23,
                dOmegaDot = num24,
                ulRefWeek = num3,
                dTGD = num25
            };
            // referenceTime combines the resolved full week with toe in seconds of week.
            data.referenceTime = new GPSData.GPStime((int) data.ulRefWeek, data.lToe);
            this._bIs_1019Finished = true;
            this.GPSNavs.Add(data);
            return 1;
        }

        /// <summary>
        /// Decodes a GLONASS ephemeris into a GLONav and adds it to GLONavs. It reads position,
        /// velocity and acceleration on three axes, the frame time tk, the ephemeris time tb, the
        /// clock terms and the frequency channel, then dates the record from tb. Fields are read in
        /// sequence, advancing num after each. Returns 1.
        /// </summary>
        public int DecodeRTCM_1020()
        {
            byte[] dst = new byte[this._MsgLength];
            Array.Copy(this._data, this.index + 3, dst, 0, this._MsgLength);
            int num = 12;
            ulong bitUInt = this.GetBitUInt64(dst, num, 6);
            num += 6;
            // channel subtracts 7 from this 5-bit field, so raw 0..13 maps to -7..6.
            ulong num3 = this.GetBitUInt64(dst, num, 5);
            num += 5;
            ulong num4 = this.GetBitUInt64(dst, num, 1);
            num++;
            ulong num5 = this.GetBitUInt64(dst, num, 1);
            num++;
            ulong num6 = this.GetBitUInt64(dst, num, 2);
            num += 2;
            // tk is hours * 3600 + minutes * 60 + 30 when the last bit is set: 10 h, 15 min and
            // flag 1 give 36930 s.
            ulong num7 = (((this.GetBitUInt64(dst, num, 5) * 0xe10L) + (this.GetBitUInt64(dst, num + 5, 6) * 60L)) + (this.GetBitUInt64(dst, num + 11, 1) * 30L));
            num += 12;
            // This bit is stored as status.
            ulong num8 = this.GetBitUInt64(dst, num, 1);
            num++;
            ulong num9 = this.GetBitUInt64(dst, num, 1);
            num++;
            // tb counts 15-minute steps, so raw 48 gives 43200 s.
            ulong num10 = (this.GetBitUInt64(dst, num, 7) * 15L) * 60L;
            num += 7;
            // Each axis is sent as 24, 27 and 5-bit fields read with GetSignBitInt64 and scaled by
            // 2^-20, 2^-11 and 2^-30. u, v and w take the first field, x, y and z the second, and
            // xls, yls and zls the third.
            double num11 = this.GetSignBitInt64(dst, num, 0x18) * Math.Pow(2.0, -20.0);
            num += 0x18;
            double num12 = this.GetSignBitInt64(dst, num, 0x1b) * Math.Pow(2.0, -11.0);
            num += 0x1b;
            double num13 = this.GetSignBitInt64(dst, num, 5) * Math.Pow(2.0, -30.0);
            num += 5;
            double num14 = this.GetSignBitInt64(dst, num, 0x18) * Math.Pow(2.0, -20.0);
            num += 0x18;
            double num15 = this.GetSignBitInt64(dst, num, 0x1b) * Math.Pow(2.0, -11.0);
            num += 0x1b;
            double num16 = this.GetSignBitInt64(dst, num, 5) * Math.Pow(2.0, -30.0);
            num += 5;
            double num17 = this.GetSignBitInt64(dst, num, 0x18) * Math.Pow(2.0, -20.0);
            num += 0x18;
            double num18 = this.GetSignBitInt64(dst, num, 0x1b) * Math.Pow(2.0, -11.0);
            num += 0x1b;
            double num19 = this.GetSignBitInt64(dst, num, 5) * Math.Pow(2.0, -30.0);
            num += 5;
            ulong num20 = this.GetBitUInt64(dst, num, 1);
            num++;
            // Frequency offset term, an 11-bit field scaled by 2^-40, stored as GammaN.
            double num21 = this.GetSignBitInt64(dst, num, 11) * Math.Pow(2.0, -40.0);
            num += 11;
            ulong num22 = this.GetBitUInt64(dst, num, 2);
            num += 2;
            ulong num23 = this.GetBitUInt64(dst, num, 1);
            num++;
            // Clock term TauN, a 22-bit field scaled by 2^-30 s.
            double num24 = this.GetSignBitInt64(dst, num, 0x16) * Math.Pow(2.0, -30.0);
            num += 0x16;
            double num25 = this.GetSignBitInt64(dst, num, 5);
            num += 5;
            // 5-bit field stored as rundays.
            ulong num26 = this.GetBitUInt64(dst, num, 5);
            num += 5;
            ulong num27 = this.GetBitUInt64(dst, num, 1);
            num++;
            // The fields from here to the end are read in order only to advance num; none of them
            // goes into GLONav.
            ulong num28 = this.GetBitUInt64(dst, num, 4);
            num += 4;
            ulong num29 = this.GetBitUInt64(dst, num, 11);
            num += 11;
            ulong num30 = this.GetBitUInt64(dst, num, 2);
            num += 2;
            ulong num31 = this.GetBitUInt64(dst, num, 1);
            num++;
            ulong num32 = this.GetBitUInt64(dst, num, 11);
            num += 11;
            double num33 = this.GetSignBitInt64(dst, num, 0x20);
            num += 0x20;
            double num34 = this.GetBitInt64(dst, num, 5);
            num += 5;
            double num35 = this.GetSignBitInt64(dst, num, 0x16);
            num += 0x16;
            ulong num36 = this.GetBitUInt64(dst, num, 1);
            num++;
            GPSData.GLONav data = new GPSData.GLONav {
                prn = (int)bitUInt,
                Tb = num10,
                TauN = num24,
                GammaN = num21,
                Tk = num7,
                x = num12,
                u = num11,
                xls = num13,
                status = (int)num8,
                y = num15,
                v = num14,
                yls = num16,
                channel = ((int)num3) - 7,
                z = num18,
                w = num17,
                zls = num19,
                rundays = (int)num26
            };
            // tb counts from a day boundary three hours ahead of UTC, so the date comes from the
            // clock shifted by three hours, or from CurrentNavTime when softmode is 1.
            DateTime now = DateTime.UtcNow.AddHours(3);
            if (this.softmode == 1)
            {
                now = this.CurrentNavTime;
            }
            DateTime time2 = new DateTime(now.Year, now.Month, now.Day);
            // Midnight of that date plus tb minus 10800 s takes the three hours off again; tb =
            // 43200 gives 09:00 UTC on that date, which becomes the GPStime referenceTime.
            time2 = time2.AddSeconds((double)(long)(num10 - 0x2a30L));
            data.referenceTime = new GPSData.GPStime(time2);
            this.GLONavs.Add(data);
            this._bIs_1020Finished = true;
            return 1;
        }

        /// <summary>
        /// Decodes a BeiDou ephemeris into a CMPNav and adds it to CMPNavs, reading fields in
        /// sequence with RTCM 3 scale factors. Compared with 1019, the times are 17-bit in 8 s
        /// units, the harmonic corrections are 18-bit and the clock terms use other widths. Returns
        /// 1.
        /// </summary>
        public int DecodeRTCM33_1042()
        {
            byte[] dst = new byte[this._MsgLength];
            Array.Copy(this._data, this.index + 3, dst, 0, this._MsgLength);
            int num = 12;
            ulong bitUInt = this.GetBitUInt64(dst, num, 6);
            num += 6;
            // 13-bit week. lWeek adds 1356 to it below, while ulRefWeek keeps the raw value.
            ulong num3 = this.GetBitUInt64(dst, num, 13);
            num += 13;
            ulong num4 = this.GetBitUInt64(dst, num, 4);
            num += 4;
            double bitInt = this.GetBitInt64(dst, num, 14) / Math.Pow(2.0, 43.0) * 3.1415926535897931;
            num += 14;
            ulong num5 = this.GetBitUInt64(dst, num, 5);
            num += 5;
            // toc and toe are in 8 s units, so raw 4050 gives 32400 s.
            double num6 = this.GetBitUInt64(dst, num, 0x11) * 8.0;
            num += 0x11;
            // Clock terms a2, a1 and a0 are 11, 22 and 24-bit signed values scaled by 2^-66, 2^-50
            // and 2^-33.
            double num7 = this.GetBitInt64(dst, num, 11) / Math.Pow(2.0, 66.0);
            num += 11;
            double num8 = this.GetBitInt64(dst, num, 0x16) / Math.Pow(2.0, 50.0);
            num += 0x16;
            double num9 = this.GetBitInt64(dst, num, 0x18) / Math.Pow(2.0, 33.0);
            num += 0x18;
            ulong num10 = this.GetBitUInt64(dst, num, 5);
            num += 5;
            // Crs and Crc scale by 2^-6 m, and the other four 18-bit corrections by 2^-31 rad.
            double num11 = this.GetBitInt64(dst, num, 0x12) / Math.Pow(2.0, 6.0);
            num += 0x12;
            double num12 = this.GetBitInt64(dst, num, 0x10) / Math.Pow(2.0, 43.0) * 3.1415926535897931;
            num += 0x10;
            double num13 = this.GetBitInt64(dst, num, 0x20) / Math.Pow(2.0, 31.0) * 3.1415926535897931;
            num += 0x20;
            double num14 = this.GetBitInt64(dst, num, 0x12) / Math.Pow(2.0, 31.0);
            num += 0x12;
            double num15 = this.GetBitUInt64(dst, num, 0x20) / Math.Pow(2.0, 33.0);
            num += 0x20;
            double num16 = this.GetBitInt64(dst, num, 0x12) / Math.Pow(2.0, 31.0);
            num += 0x12;
            double num17 = this.GetBitUInt64(dst, num, 0x20) / Math.Pow(2.0, 19.0);
            num += 0x20;
            double num18 = this.GetBitUInt64(dst, num, 0x11) * 8.0;
            num += 0x11;
            double num19 = this.GetBitInt64(dst, num, 0x12) / Math.Pow(2.0, 31.0);
            num += 0x12;
            double num20 = this.GetBitInt64(dst, num, 0x20) / Math.Pow(2.0, 31.0) * 3.1415926535897931;
            num += 0x20;
            double num21 = this.GetBitInt64(dst, num, 0x12) / Math.Pow(2.0, 31.0);
            num += 0x12;
            double num22 = this.GetBitInt64(dst, num, 0x20) / Math.Pow(2.0, 31.0) * 3.1415926535897931;
            num += 0x20;
            double num23 = this.GetBitInt64(dst, num, 0x12) / Math.Pow(2.0, 6.0);
            num += 0x12;
            double num24 = this.GetBitInt64(dst, num, 0x20) / Math.Pow(2.0, 31.0) * 3.1415926535897931;
            num += 0x20;
            double num25 = this.GetBitInt64(dst, num, 0x18) / Math.Pow(2.0, 43.0) * 3.1415926535897931;
            num += 0x18;
            // TGD1 and TGD2 are 10-bit values in 0.1 ns; dividing by 1e9 and multiplying by 0.1
            // gives seconds, so raw 25 is 2.5e-9 s.
            double num26 = this.GetBitInt64(dst, num, 10) / Math.Pow(10.0, 9.0) * 0.1;
            num += 10;
            double num27 = this.GetBitInt64(dst, num, 10) / Math.Pow(10.0, 9.0) * 0.1;
            num += 10;
            // 1-bit health field stored as iSatHealth.
            ulong num28 = this.GetBitUInt64(dst, num, 1);
            GPSData.CMPNav data = new GPSData.CMPNav {
                ulPRN = bitUInt,
                dIdot = bitInt,
                iIODE = (int)num5,
                lToc = num6,
                lWeek = ((long)num3) + 0x54cL,
                dAf2 = num7,
                dAf1 = num8,
                dAf0 = num9,
                dIODC = (double)num10,
                dCrs = num11,
                dDlta_N = num12,
                dM0 = num13,
                dCuc = num14,
                dE = num15,
                dCus = num16,
                dSqr_A = num17,
                lToe = num18,
                dCic = num19,
                dOmega = num20,
                dCis = num21,
                dI = num22,
                dCrc = num23,
                dW = num24,
                dOmegaDot = num25,
                ulRefWeek = num3,
                dTGD = num26,
                dTGD2 = num27,
                iSatHealth = (int)num28
            };
            // referenceTime is built from lWeek (raw week + 1356), not from ulRefWeek, together
            // with toe in seconds.
            data.referenceTime = new GPSData.GPStime((int) data.lWeek, data.lToe);
            this._bIs_1042Finished = true;
            this.CMPNavs.Add(data);
            return 1;
        }
    }
}
