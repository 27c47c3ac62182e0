/*
 * Scans a byte stream for frames that start with 0xB5 0x62, followed by a class byte, an id byte,
 * a little-endian 16-bit payload length, the payload and two checksum bytes. DecodeStream appends
 * incoming bytes to listBuffer, runs Decode over a snapshot array, and removes from the front as
 * many bytes as Decode reports consumed. Decode handles class 0x02 with id 0x10, a time header
 * followed by 24-byte per-satellite records, and id 0x31, whose payload goes to
 * DecodeUbxEph.decode; other frames are passed over. The Get methods copy out the lists and reset
 * their flags.
 */
using System;
using System.Collections.Generic;
using GPSData;
using System.Windows.Forms;

namespace Code
{
    public class UBloxDecoder
    {

        public bool _bIs_1004Finished;
        public bool _bIs_1012Finished;
        public bool _bIs_1019Finished;
        public bool _bIs_1020Finished;
        public bool _bIs_1005Finished;
        public bool _bIs_POSBLHFinished = false;
        public bool _bIs_ION_Finished = false;
        int counter;

        List<double[]> PosBLHlist = new List<double[]>();
        List<NFileHeader> IONs = new List<NFileHeader>();
        List<EpochObserv> GNSSObservs = new List<EpochObserv>();
        List<NavData> GPSNavs = new List<NavData>();
        List<GLONav> GLONavs = new List<GLONav>();
        EpochObserv GnssEpoch = new EpochObserv();

        /// <summary>
        /// Holds bytes received but not yet consumed. Decode works on a ToArray copy, so the count
        /// it returns maps onto the front of this list as it was at the call.
        /// </summary>
        public List<byte> listBuffer = new List<byte>();


        public UBloxDecoder()
        {
        }
        public NFileHeader[] GetIONdatas()
        {
            NFileHeader[] ion = IONs.ToArray();
            IONs.Clear();
            _bIs_ION_Finished = false;
            return ion;
        }
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] epData = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            _bIs_1004Finished = false;
            return epData;
        }
        /// <summary>
        /// Collects the Gps part of each stored epoch but leaves GNSSObservs in place, so a later
        /// GetGNSSEpochdatas still returns the same epochs; only the flag is reset.
        /// </summary>
        public Observ[] GetGPSOdatas()
        {
            List<Observ> oDatas = new List<Observ>();
            for (int i = 0; i < GNSSObservs.Count; i++)
            {
                oDatas.Add(GNSSObservs[i].Gps);
            }
            Observ[] obSev = oDatas.ToArray();
            oDatas.Clear();
            _bIs_1004Finished = false;
            return obSev;
        }
        public GloOneObserv[] GetGLOOdatas()
        {
            List<GloOneObserv> oDatas = new List<GloOneObserv>();
            for (int i = 0; i < GNSSObservs.Count; i++)
            {
                oDatas.Add(GNSSObservs[i].Glo);
            }
            GloOneObserv[] obSev = oDatas.ToArray();
            oDatas.Clear();
            _bIs_1012Finished = false;
            return obSev;
        }
        public NavData[] GetGPSNdatas()
        {
            NavData[] nData = GPSNavs.ToArray();
            GPSNavs.Clear();
            _bIs_1019Finished = false;
            return nData;
        }
        public GLONav[] GetGLONdatas()
        {
            GLONav[] nData = GLONavs.ToArray();
            GLONavs.Clear();
            _bIs_1020Finished = false;
            return nData;
        }

        public List<double[]> GetStationBLH()
        {
            List<double[]> posblhlist = new List<double[]>(PosBLHlist);
            PosBLHlist.Clear();
            _bIs_POSBLHFinished = false;
            return posblhlist;
        }

        /// <summary>
        /// Appends, decodes and drops the consumed prefix. If more than 6000 bytes remain
        /// afterwards, the oldest 3000 are discarded, whether or not they hold part of a frame.
        /// </summary>
        public void DecodeStream(byte[] ReadByts, int start, int length)
        {
            for (int i = 0; i < length; i++)
            {
                listBuffer.Add(ReadByts[start + i]);
            }
            int reach = Decode(listBuffer.ToArray());
            listBuffer.RemoveRange(0, reach);

            if (listBuffer.Count > 6000)
            {
                listBuffer.RemoveRange(0, 3000);
            }

        }
        /// <summary>
        /// Does the same as the overload above for a whole array, removing the consumed bytes one
        /// at a time from the front.
        /// </summary>
        public void DecodeStream(byte[] read)
        {

            for (int i = 0; i < read.Length; i++)
            {
                listBuffer.Add(read[i]);
            }
            int reach = Decode(listBuffer.ToArray());

            for (int i = 0; i < reach; i++)
            {
                listBuffer.RemoveAt(0);
            }
            if (listBuffer.Count > 6000)
            {
                listBuffer.RemoveRange(0, 3000);
            }
        }

        /// <summary>
        /// Returns how many leading bytes the caller may discard. The scan stops 28 bytes before
        /// the end of the buffer, so a buffer of 28 bytes or fewer yields 0.
        /// </summary>
        public int Decode(byte[] Buffer)
        {

            int reach = 0;
            int i = 0;
            for (i = 0; i < Buffer.Length - 28; i++)
            {
                if (Buffer[i] == 0xb5 && Buffer[i + 1] == 0x62)
                {
                    ushort type1 = Buffer[i + 2];
                    ushort type2 = Buffer[i + 3];
                    // The full frame is MsgLength + 8 bytes: a 6-byte header, the payload and 2
                    // checksum bytes.
                    int MsgLength = BitConverter.ToUInt16(Buffer, i + 4);
                    if (type1 == (byte)0x02 && (type2 == (byte)0x10 || type2 == (byte)0x31) && Buffer.Length - i <= MsgLength + 8)
                    {
                        // Frame not fully buffered yet: stop here so its header is kept for the next call.
                        break;
                    }

                    if (type1 == (byte)0x02 && type2 == (byte)0x10 && Buffer.Length - i > MsgLength + 8)
                    {

                        #region 1004
                        // On a checksum failure a message box is shown and scanning resumes at the
                        // next byte.
                        if(!ubloxchecksum(Buffer,i,MsgLength))
                        {
                            System.Windows.Forms.MessageBox.Show("数据校验不通过");
                            continue;
                        }
                        // i now points at the payload, which holds milliseconds of the week (an
                        // int32, scaled to seconds), a 16-bit week, and at offset 6 the number of
                        // satellite records; the records start 8 bytes in.
                        i += 6;
                        double gpstowtime = BitConverter.ToInt32(Buffer, i) * 0.001;
                        double gpsweek = BitConverter.ToInt16(Buffer, i + 4);
                        int numSVs = Buffer[i + 6];//unsigned 8
                        i += 8;
                        // Each record is 24 bytes: a double at 0, a double at 8, a float at 16 and
                        // an id byte at 20. The bound keeps reads inside the payload even when
                        // numSVs claims more; MsgLength 56 allows 2 records.
                        for (int k = 0; k < numSVs && 8 + (k + 1) * 24 <= MsgLength; k++)
                        {
                            double L1Pr = BitConverter.ToDouble(Buffer, i);
                            double L1Cp = BitConverter.ToDouble(Buffer, i + 8);
                            double L1Cno = BitConverter.ToSingle(Buffer, i + 16);
                            int svid = Buffer[i + 20];
                            i += 24;
                        }
                        #endregion
                    }
                    else if (type1 == (byte)0x02 && type2 == (byte)0x31 && Buffer.Length - i > MsgLength + 8)
                    {

                        #region 1019
                        if (!ubloxchecksum(Buffer, i, MsgLength))
                        {
                            System.Windows.Forms.MessageBox.Show("数据校验不通过");
                        }
                        else if (MsgLength != 8 && MsgLength >= 104)
                        {
                            // Moves i to the payload start; the scan then continues from the next
                            // byte inside this payload rather than after the frame.
                            i += 6;

                            byte[] data=new byte[MsgLength];
                            Array.Copy(Buffer, i, data, 0, MsgLength);
                            DecodeUbxEph.decode(data);
                        }
                        #endregion
                    }
                }
            }
            // i is where the scan stopped. A 100-byte buffer with no frames ends at i = 72, so 71
            // bytes are consumed and 29 are kept. After a break at an incomplete frame, reach
            // stops one byte before its 0xB5, so the header stays buffered.
            reach = Math.Max(0, i - 1);
            return reach;
        }

        /// <summary>
        /// Computes two 8-bit running sums over the class, id, length and payload (start+2 through
        /// start+len+5); byte addition wraps at 256. The results must match the bytes at
        /// start+len+6 and start+len+7, and the caller must ensure the whole frame lies inside
        /// buff.
        /// </summary>
        public static bool ubloxchecksum(byte[] buff, int start, int len)
        {
            byte CK_A = 0, CK_B = 0;
            for (int i = 0; i < len + 4; i++)
            {
                CK_A += buff[start + i +2];
                CK_B += CK_A;
            }
            return CK_A == buff[start + len + 8 - 2] && CK_B == buff[start + len + 8 - 1];
        }
    }
}
