/*
 * Parses fixed-offset fields from the 256-byte header of a binary observation file into
 * obsfileheader. When iObsVersion is 5399 or more, it then streams the file through a decoder
 * chosen by that version and merges decoded epochs and ephemerides into the caller's ref lists.
 * Each decoding branch reads 1000-byte chunks and checks the decoder's finished flags after every
 * chunk. It keeps only epochs later than the last accepted one, and ephemerides unique by
 * reference time and PRN. After the loop, the collected data sets the observation-type flags, a
 * fallback position, GLONASS tk values and the sampling interval. Detected problems are appended
 * to the returned list as integer codes, and only the date check stops early.
 */
using AntennaAndReceiver;
using Position;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace PostProcess
{
    /// <summary>
    /// 观测数据文件描述类
    /// </summary>
    public partial class ObsFile : ISerializable
    {
        /// <summary>
        /// 扫描文件头并解码观测数据和星历
        /// </summary>
        /// <returns>返回错误码列表</returns>
        private List<int> iScanNovAtel(BinaryReader BReader,
            ref List<GPSData.EpochObserv> GNSSOdatas,
            ref List<GPSData.NavData> broadcastEphemeris,
            ref List<GPSData.GLONav> GLOEphemeris,
            ref List<GPSData.CMPNav> CMPEphemeris,
            ref List<GPSData.GALNav> GALEphemeris,
            ref List<GPSData.NavData> QZSEphemeris)
        {
            // Codes accumulate in the order the checks run, so the caller sees every check that
            // failed, not just the first. Both negative and positive codes are used. Because the
            // list is empty when the date check runs, a failed date check returns a list holding
            // only -4.
            List<int> ErrList = new List<int>();

            // One buffer serves both the header and the later stream chunks. Only 256 bytes are
            // read into it now, and each decode loop reuses it for reads of up to 1000 bytes, so
            // its length must stay at least 1000.
            byte[] datas = new byte[1024];
            // Rewinding makes the header offsets below absolute file offsets, whatever position
            // the reader was left at.
            BReader.BaseStream.Seek(0, SeekOrigin.Begin);
            // The count returned here is not checked. If the file holds fewer than 256 bytes, the
            // rest of the new buffer stays zero, and the checks below see that as empty text or
            // zero numbers.
            BReader.Read(datas, 0, 256);

            // Byte 23 chooses between two rover ID layouts. The ASCII digit 2 selects layout 2,
            // and any other digit or a non-digit byte keeps layout 1. Layout 2 reads an 11-byte ID
            // field and uses 12345678 when parsing fails; layout 1 reads 10 bytes and uses
            // 1234567.
            int head_info_length = 1;
            string csLengthInfo = Encoding.ASCII.GetString(datas, 23, 1);
            int headLengthBFlag;
            if (int.TryParse(csLengthInfo, out headLengthBFlag))
            {
                if (headLengthBFlag == 2)
                {
                    head_info_length = 2;
                }
            }

            // Bytes 49 to 63 must contain the text Date: somewhere. Otherwise the method returns
            // at once, and nothing after this point in the header, the ref lists or the leap
            // second is touched.
            string rawMSG = Encoding.ASCII.GetString(datas, 49, 15);
            if (rawMSG.IndexOf("Date:") < 0)
            {
                ErrList.Add(-4);
                return ErrList;
            }
            // The ten characters after the five-character prefix are handed to DateTime.Parse, so
            // this step assumes Date: starts exactly at byte 49. The parsed value is wrapped as a
            // GPStime in quadatiaTime.
            this.obsfileheader.quadatiaTime = new GPSData.GPStime(DateTime.Parse(rawMSG.Substring(5, 10)));

            // When bytes 75 to 85 start with Pt:, the following eight characters become MarkerName
            // after trimming and removing NUL characters. When they do not, MarkerName keeps
            // whatever value it already held.
            string rawMsg3 = Encoding.ASCII.GetString(datas, 75, 11);
            if (rawMsg3.IndexOf("Pt:") == 0)
            {
                this.obsfileheader.MarkerName = rawMsg3.Substring(3, 8).Trim().Replace("\0", "");
            }
            // A marker field of only spaces or NULs after Pt: also ends up empty here. Code -1 is
            // recorded, but scanning continues.
            if (this.obsfileheader.MarkerName == "")
            {
                ErrList.Add(-1);
            }

            // Latitude and longitude are 8-byte doubles at offsets 90 and 98, and height is a
            // 4-byte float at 106 widened to double. BitConverter reads all three in the machine's
            // byte order.
            double tempLat = BitConverter.ToDouble(datas, 90);
            double tempLon = BitConverter.ToDouble(datas, 98);
            double tempH = BitConverter.ToSingle(datas, 106);
            bool isLegalApx = true;
            // The bounds treat latitude and longitude as radians: |lat| must not exceed pi/2,
            // |lon| must not exceed pi, and |h| must not exceed 20000. A triple with all three
            // values below 1e-20 is also rejected, so a zero-filled block gives no position.
            // Example: lat 0.7, lon 2.0, h 50 passes; lat 1.6 fails the first test.
            if (Math.Abs(tempLat) > (Math.PI / 2.0) || Math.Abs(tempLon) > Math.PI || Math.Abs(tempH) > 20000)
            {
                isLegalApx = false;
            }
            else
            {
                if (Math.Abs(tempLat) < 1E-20 && Math.Abs(tempLon) < 1E-20 && Math.Abs(tempH) < 1E-20)
                {
                    isLegalApx = false;
                }
            }
            if (isLegalApx)
            {
                // ApproxPos is taken from the header only when the triple passes. Otherwise
                // isLegalApx stays false, and the decoding branch later tries the mean of the
                // decoded positions instead.
                this.obsfileheader.ApproxPos = new GeoPosition(tempLat, tempLon, tempH).ConvertToSpatialPosition();
            }

            // The 16-bit value at byte 110 is in thousandths, so 1000 gives 1.0. Every decoding
            // branch overwrites Internal with the smallest epoch gap, so this header value
            // survives only when iObsVersion is below 5399.
            this.obsfileheader.Internal = (double)(BitConverter.ToUInt16(datas, 110)) / 1000.0;

            // Byte 112 replaces UTCLeap only when it is above 8, so zero or small values keep the
            // project's existing setting. GLO ephemerides or ionosphere records decoded later can
            // replace UTCLeap again.
            int UCT = datas[112];
            if (UCT > 8)
            {
                this.ProDoc.ProInfo.UTCLeap = UCT;
            }

            // Height is a 16-bit count at byte 130 divided by 1000, so 1523 becomes 1.523. Byte
            // 129 equal to zero sets AntHType to 1, and any other value sets it to 0. Both values
            // feed the height conversion further down.
            obsfileheader.AntiHeight = BitConverter.ToUInt16(datas, 130);
            this.obsfileheader.AntiHeight = this.obsfileheader.AntiHeight / 1000.0;
            this.obsfileheader.AntHType = datas[129] == 0 ? 1 : 0;
            // Twenty bytes at offset 140 are trimmed and stripped of NULs. A non-empty result
            // builds the antenna now; an empty one is handled once the receiver and its comment
            // are known.
            string antInfo = Encoding.ASCII.GetString(datas, 140, 20).Trim().Replace("\0", "");
            if (antInfo != "")
            {
                // Whether this Antenna carries antenna data is read later through isHaveAntaData,
                // which decides which height rule the receiver applies.
                this.obsfileheader.ant = new Antenna(antInfo);
            }

            // Only these 12 bytes are searched for a receiver tag. The first tag that matches in
            // the chain below wins, and the resulting ReceiverType is what the 5800 branch checks
            // when it configures its decoder.
            string receiverInfo = Encoding.ASCII.GetString(datas, 160, 12);

            if (receiverInfo.Contains("[HD188S]"))
            {
                // Each listed tag passes the same model text as the first and third constructor
                // arguments, with an empty second argument. Two tags can map to one model.
                this.obsfileheader.rover = new Receiver("HD5800", "", "HD5800");
            }
            else if (receiverInfo.Contains("[HDV8SS]"))
            {
                this.obsfileheader.rover = new Receiver("V8", "", "V8");
            }
            else if (receiverInfo.Contains("[HDV9SS]"))
            {
                this.obsfileheader.rover = new Receiver("V9", "", "V9");
            }
            else if (receiverInfo.Contains("[HDV30S]") || receiverInfo.Contains("[HDV31S]"))
            {
                // V30
                this.obsfileheader.rover = new Receiver("V30", "", "V30");
            }
            else if (receiverInfo.Contains("[iRTK]"))
            {
                this.obsfileheader.rover = new Receiver("iRTK", "", "iRTK");
            }
            else if (receiverInfo.Contains("[HDH32G]") || receiverInfo.Contains("[HDH32S]"))
            {
                this.obsfileheader.rover = new Receiver("H32", "", "H32");
            }
            else if (receiverInfo.Contains("[A10]"))
            {
                this.obsfileheader.rover = new Receiver("A10", "", "A10");
            }
            else
            {
                // For unlisted tags, the text between the first [ and the first ] is trimmed and
                // used. Example: ab[XY1 ]cd gives XY1. No brackets, a ] before the [, or an empty
                // [] all leave the value unknown.
                string receiverType1 = "unknown";
                int startNum = receiverInfo.IndexOf('[');
                int endNum = receiverInfo.IndexOf(']');
                if (startNum >= 0 && endNum > startNum + 1)
                {
                    receiverType1 = receiverInfo.Substring(startNum + 1, endNum - startNum - 1).Trim();
                }

                this.obsfileheader.rover = new Receiver(receiverType1, "", receiverType1);
            }

            // A value of 255 at byte 224 marks the comment field as absent. Otherwise the 8 bytes
            // are cut at the first NUL; if there is no NUL, or the NUL is the first character,
            // Comment is not set at all.
            if (datas[224] != 255)
            {
                string comment = Encoding.ASCII.GetString(datas, 224, 8);
                int firstIndex = comment.IndexOf("\0");
                if (firstIndex > 0)
                {
                    this.obsfileheader.rover.Comment = comment.Substring(0, firstIndex);
                }
            }

            // The agency field follows the same rule: 20 bytes at offset 232, skipped when the
            // first byte is 255, and kept up to the first NUL only when that NUL is not at index
            // 0.
            if (datas[232] != 255)
            {
                string temp = Encoding.ASCII.GetString(datas, 232, 20);
                int pos0 = temp.IndexOf("\0");
                if (pos0 > 0)
                {
                    this.obsfileheader.agency = temp.Substring(0, pos0);
                }
            }

            // 如果没有天线信息，需要用接收机信息得到天线信息
            if (antInfo == "" || antInfo.ToLower() == "unknown")
            {
                // The comparison lowercases the text first, so Unknown or UNKNOWN also lead here.
                // This step runs after the comment is parsed, so the Antenna is built from
                // whatever the rover's Comment holds by then.
                this.obsfileheader.ant = new Antenna(obsfileheader.rover.Comment);
            }

            // 读取RoverID
            BReader.BaseStream.Seek(150, SeekOrigin.Begin);

            // The stream has just been moved to byte 150, so the decode loops below begin reading
            // there, overlapping header bytes already parsed. The rover ID itself comes from the
            // buffer already in memory, not from the stream.
            int Iroverid = 0;
            if (head_info_length == 1)
            {
                // Parsing starts three characters after the first ID, and spaces are replaced by 0
                // before int.TryParse. Example for a 10-byte field ID: 12 345: the slice from
                // index 3 is " 12 345", which becomes 0120345 and parses to 120345.
                string Soriginroverid = Encoding.ASCII.GetString(datas, 179, 10);

                // 只处理ID后面的数字部分
                bool isCase = int.TryParse(
                    Soriginroverid.Substring(Soriginroverid.IndexOf("ID") + 3, Soriginroverid.Length - (Soriginroverid.IndexOf("ID") + 3))
                              .Replace(' ', '0'), out Iroverid);

                // A failed parse stores the fixed value 1234567 and records -6. Scanning goes on
                // with that value.
                if (isCase == false)
                {
                    Iroverid = 1234567;
                    ErrList.Add(-6);
                }
            }
            else if (head_info_length == 2)
            {
                // This is the same parse as the 10-byte case, reading 11 bytes from the same
                // offset 179, with 12345678 used on failure.
                string Soriginroverid = Encoding.ASCII.GetString(datas, 179, 11);

                bool isCase = int.TryParse(
                    Soriginroverid.Substring(Soriginroverid.IndexOf("ID") + 3, Soriginroverid.Length - (Soriginroverid.IndexOf("ID") + 3))
                              .Replace(' ', '0'), out Iroverid);

                if (isCase == false)
                {
                    Iroverid = 12345678;
                    ErrList.Add(-6);
                }
            }
            // RoverID is stored as the decimal text of the parsed integer, so leading zeros are
            // lost: 0120345 is stored as 120345.
            this.obsfileheader.RoverID = Iroverid.ToString();

            // The height method always assigns agreeAntiHeight through its out parameter, and that
            // value is stored in trueAntiHeight even when the method returns false, which records
            // code 1.
            double agreeAntiHeight = 0;
            // 如果不是带天线文件则判断是不是在某个表中
            if (!this.obsfileheader.ant.isHaveAntaData)
            {
                // Without antenna data, the receiver's GetTruePRPHeight converts the measured
                // height; with antenna data, GetBottomHeight is used. Both receive AntHType and
                // AntiHeight as parsed from the header.
                var isLegalAntiType = this.obsfileheader.rover.GetTruePRPHeight(this.obsfileheader.AntHType, this.obsfileheader.AntiHeight, out agreeAntiHeight);
                if (isLegalAntiType == false)
                {
                    ErrList.Add(1);
                }
            }
            else
            {
                var isLegalAntiType = this.obsfileheader.rover.GetBottomHeight(this.obsfileheader.AntHType, this.obsfileheader.AntiHeight, out agreeAntiHeight);
                if (isLegalAntiType == false)
                {
                    ErrList.Add(1);
                }
            }
            this.obsfileheader.trueAntiHeight = agreeAntiHeight;

            // 最常用的类型
            this.obsfileheader.GPSObsType[0] = 1;   // L1
            // Indices 0, 2, 4, 5, 7 and 8 are on by default. After decoding, 2, 5, 8 and 11 are
            // cleared and 10 is set if dual-frequency GPS data never appears, and 3, 6, 9 and 12
            // are set if P5 or L5 data appears. Below version 5399 these defaults are final.
            this.obsfileheader.GPSObsType[4] = 1;   // p1
            this.obsfileheader.GPSObsType[2] = 1;   // L2
            this.obsfileheader.GPSObsType[5] = 1;   // p2

            this.obsfileheader.GPSObsType[7] = 1;   // c1
            this.obsfileheader.GPSObsType[8] = 1;   // L1I

            // Versions below 5399 skip decoding entirely, so the ref lists stay as the caller
            // passed them. The value 5800 and the value 5600 each have their own branch, and every
            // other version from 5399 up uses the last branch.
            if (obsfileheader.iObsVersion >= 5399)
            {
                if (obsfileheader.iObsVersion == 5800)
                {
                    // This branch fills epochs plus GPS, GLO, CMP and GAL ephemerides;
                    // QZSEphemeris is not touched here. The decoder is created fresh for each
                    // call, so no decoding state carries over between files.
                    Code.BRIBERIADecoder decoder = new Code.BRIBERIADecoder();

                    //版本不同，载波B3 在调发送数据的顺序不同
                    if (obsfileheader.rover.ReceiverType == "V30" || obsfileheader.rover.ReceiverType == "A8"|| obsfileheader.rover.ReceiverType == "F61" || obsfileheader.rover.ReceiverType=="H32")
                    {
                        // V30 发送的分类是 B3,B3,B1,B2,
                        decoder._isUseB3 = false;
                    }

                    // iNum holds the byte count of the latest read. The do-while decodes every
                    // chunk, including a final zero-length one, and stops after a read returns 0.
                    int iNum = 0;
                    // isFirstEpoch, last and MinDelta carry epoch ordering across chunk
                    // boundaries. The first epoch sets both startTime and endTime with no gap
                    // check, and each later epoch is compared with the last one accepted.
                    bool isFirstEpoch = true;

                    this.obsfileheader.EpochNum = 0;
                    // MinDelta starts at double.MaxValue and is lowered only by a positive gap
                    // between two accepted epochs. With fewer than two accepted epochs it keeps
                    // that start value when Internal is derived after the loop.
                    double MinDelta = double.MaxValue;
                    GPSData.GPStime last = new GPSData.GPStime();

                    // These are running sums of decoded latitude, longitude and height, with their
                    // count. Their mean is used only when the header position was rejected.
                    int BLcount = 0;
                    double tempLat1 = 0;
                    double tempLon1 = 0;
                    double tempH1 = 0;

                    do
                    {
                        // The decoder receives only the iNum bytes actually read, so bytes left
                        // over from an earlier, longer chunk are never passed on again.
                        iNum = BReader.Read(datas, 0, 1000);
                        decoder.DecodeStream(datas, 0, iNum);

                        // Every position returned by GetStationBLH is added to the sums and counts
                        // once, so the later mean weights each fix equally.
                        if (decoder._bIs_POSBLHFinished)
                        {
                            List<double[]> bLHs = decoder.GetStationBLH();
                            for (int i = 0; i < bLHs.Count; i++)
                            {
                                tempLat1 += bLHs[i][0];
                                tempLon1 += bLHs[i][1];
                                tempH1 += bLHs[i][2];
                                BLcount++;
                            }
                        }

                        if (decoder._bIs_1004Finished)
                        {
                            // Epochs must increase. An epoch no later than the last accepted one
                            // is skipped by continue, without updating last, endTime or MinDelta.
                            // Example: times 10, 11, 11, 10.5 and 12 keep 10, 11 and 12, and give
                            // a MinDelta of 1.
                            GPSData.EpochObserv[] tempdatas = decoder.GetGNSSEpochdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                if (isFirstEpoch)
                                {
                                    this.obsfileheader.startTime = tempdatas[i].EpochTime.Clone();
                                    this.obsfileheader.endTime = tempdatas[i].EpochTime.Clone();
                                    isFirstEpoch = false;
                                }
                                else
                                {
                                    // GPStime subtraction yields the gap as a double. The smallest
                                    // positive gap seen becomes the sampling interval after the
                                    // loop.
                                    double delta = tempdatas[i].EpochTime - last;
                                    if (delta <= 0)
                                    {
                                        continue;
                                    }
                                    this.obsfileheader.endTime = tempdatas[i].EpochTime.Clone();
                                    if (delta < MinDelta)
                                    {
                                        MinDelta = delta;
                                    }
                                }
                                // Accepted epochs are appended in decode order, after any the
                                // caller already put in the list, and become the reference for the
                                // next gap check.
                                GNSSOdatas.Add(tempdatas[i]);
                                last = tempdatas[i].EpochTime.Clone();
                            }
                        }

                        if (decoder._bIs_1019Finished)
                        {
                            // Ephemerides are unique per reference time and PRN. A match replaces
                            // the stored record in place, so the latest decode of the same record
                            // wins; anything else is appended. The search is linear over the whole
                            // list for each record.
                            GPSData.NavData[] tempdatas = decoder.GetGPSNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < broadcastEphemeris.Count; ++j)
                                {
                                    if (broadcastEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && broadcastEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        broadcastEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    broadcastEphemeris.Add(tempdatas[i]);
                                    // NavStartWeek is set by the first record appended by any
                                    // week-tracking system while it is still 0. NavEndWeek follows
                                    // the record appended last, so it reflects decode order rather
                                    // than the largest week.
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }

                        if (decoder._bIs_1020Finished)
                        {
                            // GLO records are matched on prn instead of ulPRN and never change the
                            // week range. A newly appended record whose leapseconds exceeds 8
                            // replaces UTCLeap; a record that replaces an existing one does not.
                            GPSData.GLONav[] tempdatas = decoder.GetGLONdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < GLOEphemeris.Count; ++j)
                                {
                                    if (GLOEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && GLOEphemeris[j].prn == tempdatas[i].prn)
                                    {
                                        isExit = true;
                                        GLOEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    GLOEphemeris.Add(tempdatas[i]);
                                    if (tempdatas[i].leapseconds > 8)
                                    {
                                        this.ProDoc.ProInfo.UTCLeap = tempdatas[i].leapseconds;
                                    }
                                }
                            }
                        }

                        if (decoder._bIs_1021Finished)
                        {
                            // CMP records follow the GPS matching rule and share NavStartWeek and
                            // NavEndWeek with GPS and GAL.
                            GPSData.CMPNav[] tempdatas = decoder.GetCMPNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < CMPEphemeris.Count; ++j)
                                {
                                    if (CMPEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && CMPEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        CMPEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    CMPEphemeris.Add(tempdatas[i]);
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }

                        if (decoder._bIs_1022Finished)
                        {
                            // GAL records follow the same matching and week-range rules as GPS and
                            // CMP.
                            GPSData.GALNav[] tempdatas = decoder.GetGALNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < GALEphemeris.Count; ++j)
                                {
                                    if (GALEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && GALEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        GALEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    GALEphemeris.Add(tempdatas[i]);
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }
                    } while (iNum > 0);

                    //单接收机版本不要使用双天线差分数据
                    //非V8、V9、iRTK等内蒙的设备，都使用其它的内部协议。目前无2，5对解码器有干扰 
                    int hvP2 = 0;
                    int hvL2 = 0;
                    int hvP5 = 0;
                    int hvL5 = 0;

                    // This scan covers every epoch in GNSSOdatas, including any the caller passed
                    // in. A flag becomes 1 once any satellite in any epoch has a P2, L2, P5 or L5
                    // value whose magnitude exceeds 1e-20, so a single nonzero reading enables
                    // that type.
                    for (int i = 0; i < GNSSOdatas.Count; i++)
                    {
                        GPSData.Observ tempObserv = GNSSOdatas[i].Gps;
                        int numf;
                        for (numf = 0; numf < tempObserv.GpsObsevN.Length; numf++)
                        {
                            if (Math.Abs(tempObserv.GpsObsevN[numf].P2) > 1e-20)
                            {
                                hvP2 = 1 | hvP2;
                            }
                            if (Math.Abs(tempObserv.GpsObsevN[numf].L2) > 1e-20)
                            {
                                hvL2 = 1 | hvL2;
                            }
                        }
                        GPSData.CmpOneObserv cmp = GNSSOdatas[i].Cmp;
                        for (int k = 0; k < cmp.CmpObsevN.Length; k++)
                        {
                            if (Math.Abs(cmp.CmpObsevN[k].P5) > 1e-20)
                            {
                                hvP5 = 1 | hvP5;
                            }
                            if (Math.Abs(cmp.CmpObsevN[k].L5) > 1e-20)
                            {
                                hvL5 = 1 | hvL5;
                            }
                        }
                    }

                    //判断是单接收机模式，还是双接收机模式
                    if (hvP2 == 0 || hvL2 == 0)
                    {
                        // If either P2 or L2 never appears, the GPS types fall back to a
                        // single-frequency set: 2, 5, 8 and 11 are cleared, while 0, 4, 7 and 10
                        // are set. Keeping the second-frequency entries needs both P2 and L2
                        // somewhere in the data.
                        this.obsfileheader.GPSObsType[0] = 1;   // L1
                        this.obsfileheader.GPSObsType[4] = 1;   // p1
                        this.obsfileheader.GPSObsType[2] = 0;   // L2
                        this.obsfileheader.GPSObsType[5] = 0;   // p2

                        this.obsfileheader.GPSObsType[7] = 1;   // c1
                        this.obsfileheader.GPSObsType[8] = 0;   // L1

                        this.obsfileheader.GPSObsType[10] = 1;  // S1
                        this.obsfileheader.GPSObsType[11] = 0;  // S2
                    }

                    //判断有没有B1,besel模式，P5,L5会输出为0,作为有没有B1的检验
                    if (hvP5 == 1 || hvL5 == 1)
                    {
                        // Either P5 or L5 appearing enables 3, 6, 9 and 12. With neither, these
                        // indices keep whatever values obsfileheader already held.
                        this.obsfileheader.GPSObsType[3] = 1;   // p5
                        this.obsfileheader.GPSObsType[6] = 1;   // L5

                        this.obsfileheader.GPSObsType[9] = 1;   // S5
                        this.obsfileheader.GPSObsType[12] = 1;  // S7
                    }

                    // The mean of the decoded positions overwrites tempLat, tempLon and tempH; for
                    // example, two fixes with heights 100 and 102 give 101. With no decoded
                    // positions, the rejected header values remain and fail the identical check
                    // again.
                    if (BLcount != 0)
                    {
                        tempLat = tempLat1 / BLcount;
                        tempLon = tempLon1 / BLcount;
                        tempH = tempH1 / BLcount;
                    }
                    // Only a rejected header position is replaced, so a valid header position wins
                    // over the decoder average. Code 2 records that neither source gave a usable
                    // position.
                    if (!isLegalApx)
                    {
                        if (Math.Abs(tempLat) > (Math.PI / 2.0) || Math.Abs(tempLon) > Math.PI || Math.Abs(tempH) > 20000)
                        {
                            isLegalApx = false;
                        }
                        else
                        {
                            if (Math.Abs(tempLat) < 1E-20 && Math.Abs(tempLon) < 1E-20 && Math.Abs(tempH) < 1E-20)
                            {
                                isLegalApx = false;
                            }
                        }
                        if (isLegalApx)
                        {
                            this.obsfileheader.ApproxPos = new GeoPosition(tempLat, tempLon, tempH).ConvertToSpatialPosition();
                        }
                    }
                    if (!isLegalApx)
                    {
                        ErrList.Add(2);
                    }

                    // The leap second is copied only after the loop, because GLO records decoded
                    // in it may have changed UTCLeap.
                    this.OFileHeader.UTCLeap = this.ProDoc.ProInfo.UTCLeap;

                    // Each epoch's GLO tk is recomputed from its epoch time and the leap second,
                    // but only when UTCLeap exceeds 8; otherwise tk stays as decoded.
                    for (int i = 0; i < GNSSOdatas.Count; ++i)
                    {
                        if (this.ProDoc.ProInfo.UTCLeap > 8)
                        {
                            GNSSOdatas[i].Glo.tk = GPSData.Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, this.ProDoc.ProInfo.UTCLeap);
                        }
                    }
                    // The smallest gap is rounded to hundredths: 0.996 becomes 1.00, and 0.2049
                    // becomes 0.2.
                    this.obsfileheader.Internal = Math.Round(MinDelta * 100) / 100;
                    // EpochNum counts every entry in GNSSOdatas, including any supplied by the
                    // caller. A count below two records code 3.
                    this.obsfileheader.EpochNum = GNSSOdatas.Count;
                    if (this.obsfileheader.EpochNum < 2)
                    {
                        ErrList.Add(3);
                    }
                }
                else if (obsfileheader.iObsVersion == 5600)
                {
                    // This decoder's flags are checked for positions, epochs, GPS, GLONASS and CMP
                    // ephemerides and the ionosphere model only. The Galileo and QZSS lists are not
                    // filled in this branch.
                    Code.NovatelDecoderEx decoder = new Code.NovatelDecoderEx();

                    // The chunked loop and epoch-ordering rules are the same as in the 5800
                    // branch. This decoder instance is used with its default settings.
                    int iNum = 0;
                    bool isFirstEpoch = true;

                    this.obsfileheader.EpochNum = 0;
                    double MinDelta = double.MaxValue;
                    GPSData.GPStime last = new GPSData.GPStime();

                    int BLcount = 0;
                    double tempLat1 = 0;
                    double tempLon1 = 0;
                    double tempH1 = 0;

                    do
                    {
                        iNum = BReader.Read(datas, 0, 1000);
                        decoder.DecodeStream(datas, 0, iNum);

                        if (decoder._bIs_POSBLHFinished)
                        {
                            List<double[]> bLHs = decoder.GetStationBLH();
                            for (int i = 0; i < bLHs.Count; i++)
                            {
                                tempLat1 += bLHs[i][0];
                                tempLon1 += bLHs[i][1];
                                tempH1 += bLHs[i][2];
                                BLcount++;
                            }
                        }

                        // An epoch no later than the last accepted one is skipped here as well, so
                        // start and end times and MinDelta come only from increasing epochs.
                        if (decoder._bIs_1004Finished)
                        {
                            GPSData.EpochObserv[] tempdatas = decoder.GetGNSSEpochdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                if (isFirstEpoch)
                                {
                                    this.obsfileheader.startTime = tempdatas[i].EpochTime.Clone();
                                    this.obsfileheader.endTime = tempdatas[i].EpochTime.Clone();
                                    isFirstEpoch = false;
                                }
                                else
                                {
                                    double delta = tempdatas[i].EpochTime - last;
                                    if (delta <= 0)
                                    {
                                        continue;
                                    }
                                    this.obsfileheader.endTime = tempdatas[i].EpochTime.Clone();
                                    if (delta < MinDelta)
                                    {
                                        MinDelta = delta;
                                    }
                                }
                                GNSSOdatas.Add(tempdatas[i]);
                                last = tempdatas[i].EpochTime.Clone();
                            }
                        }

                        // GPS records follow the same replace-or-append rule and the same
                        // week-range updates as in the 5800 branch.
                        if (decoder._bIs_1019Finished)
                        {
                            GPSData.NavData[] tempdatas = decoder.GetGPSNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < broadcastEphemeris.Count; ++j)
                                {
                                    if (broadcastEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && broadcastEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        broadcastEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    broadcastEphemeris.Add(tempdatas[i]);
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }

                        // GLO records are matched on prn, and only newly appended ones can change
                        // UTCLeap through leapseconds above 8.
                        if (decoder._bIs_1020Finished)
                        {
                            GPSData.GLONav[] tempdatas = decoder.GetGLONdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < GLOEphemeris.Count; ++j)
                                {
                                    if (GLOEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && GLOEphemeris[j].prn == tempdatas[i].prn)
                                    {
                                        isExit = true;
                                        GLOEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    GLOEphemeris.Add(tempdatas[i]);
                                    if (tempdatas[i].leapseconds > 8)
                                    {
                                        this.ProDoc.ProInfo.UTCLeap = tempdatas[i].leapseconds;
                                    }
                                }
                            }
                        }

                        // CMP records follow the GPS rule and update the shared week range.
                        if (decoder._bIs_1021Finished)
                        {
                            GPSData.CMPNav[] tempdatas = decoder.GetCMPNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < CMPEphemeris.Count; ++j)
                                {
                                    if (CMPEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && CMPEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        CMPEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    CMPEphemeris.Add(tempdatas[i]);
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }

                        // Only the first record of each ionosphere batch is used. Each later batch
                        // overwrites all eight coefficients and sets IsHaveIonParameters again,
                        // and a LeapSeconds value above 8 is cast to int into UTCLeap. An empty
                        // batch changes nothing.
                        if (decoder._bIs_ION_Finished)
                        {
                            Code.NFileHeader[] ions = decoder.GetIONdatas();
                            if (ions.Length > 0)
                            {
                                this.obsfileheader.IsHaveIonParameters = true;
                                this.obsfileheader.IonoAlpha[0] = ions[0].A0;
                                this.obsfileheader.IonoAlpha[1] = ions[0].A1;
                                this.obsfileheader.IonoAlpha[2] = ions[0].A2;
                                this.obsfileheader.IonoAlpha[3] = ions[0].A3;
                                this.obsfileheader.IonoBeta[0] = ions[0].B0;
                                this.obsfileheader.IonoBeta[1] = ions[0].B1;
                                this.obsfileheader.IonoBeta[2] = ions[0].B2;
                                this.obsfileheader.IonoBeta[3] = ions[0].B3;
                                if (ions[0].LeapSeconds > 8)
                                {
                                    this.ProDoc.ProInfo.UTCLeap = (int)ions[0].LeapSeconds;
                                }
                            }
                        }
                    } while (iNum > 0);

                    // From here on, the steps match the 5800 branch: presence scan, type flags,
                    // position fallback, leap-second copy, GLO tk, interval and epoch count.
                    int hvP2 = 0;
                    int hvL2 = 0;
                    int hvP5 = 0;
                    int hvL5 = 0;

                    for (int i = 0; i < GNSSOdatas.Count; i++)
                    {
                        GPSData.Observ tempObserv = GNSSOdatas[i].Gps;
                        int numf;
                        for (numf = 0; numf < tempObserv.GpsObsevN.Length; numf++)
                        {
                            if (Math.Abs(tempObserv.GpsObsevN[numf].P2) > 1e-20)
                            {
                                hvP2 = 1 | hvP2;
                            }
                            if (Math.Abs(tempObserv.GpsObsevN[numf].L2) > 1e-20)
                            {
                                hvL2 = 1 | hvL2;
                            }
                        }
                        GPSData.CmpOneObserv cmp = GNSSOdatas[i].Cmp;
                        for (int k = 0; k < cmp.CmpObsevN.Length; k++)
                        {
                            if (Math.Abs(cmp.CmpObsevN[k].P5) > 1e-20)
                            {
                                hvP5 = 1 | hvP5;
                            }
                            if (Math.Abs(cmp.CmpObsevN[k].L5) > 1e-20)
                            {
                                hvL5 = 1 | hvL5;
                            }
                        }
                    }

                    // A missing P2 or L2 gives the same single-frequency GPS type set as in the
                    // 5800 branch.
                    if (hvP2 == 0 || hvL2 == 0)
                    {
                        this.obsfileheader.GPSObsType[0] = 1;   // L1
                        this.obsfileheader.GPSObsType[4] = 1;   // p1
                        this.obsfileheader.GPSObsType[2] = 0;   // L2
                        this.obsfileheader.GPSObsType[5] = 0;   // p2

                        this.obsfileheader.GPSObsType[7] = 1;   // c1
                        this.obsfileheader.GPSObsType[8] = 0;   // L1

                        this.obsfileheader.GPSObsType[10] = 1;  // S1
                        this.obsfileheader.GPSObsType[11] = 0;  // S2
                    }

                    // Either P5 or L5 enables the same four extra indices as in the 5800 branch.
                    if (hvP5 == 1 || hvL5 == 1)
                    {
                        this.obsfileheader.GPSObsType[3] = 1;   // p5
                        this.obsfileheader.GPSObsType[6] = 1;   // L5

                        this.obsfileheader.GPSObsType[9] = 1;   // S5
                        this.obsfileheader.GPSObsType[12] = 1;  // S7
                    }

                    // The averaged decoded position is again used only if the header position was
                    // rejected, with the same range and all-zero tests.
                    if (BLcount != 0)
                    {
                        tempLat = tempLat1 / BLcount;
                        tempLon = tempLon1 / BLcount;
                        tempH = tempH1 / BLcount;
                    }
                    if (!isLegalApx)
                    {
                        if (Math.Abs(tempLat) > (Math.PI / 2.0) || Math.Abs(tempLon) > Math.PI || Math.Abs(tempH) > 20000)
                        {
                            isLegalApx = false;
                        }
                        else
                        {
                            if (Math.Abs(tempLat) < 1E-20 && Math.Abs(tempLon) < 1E-20 && Math.Abs(tempH) < 1E-20)
                            {
                                isLegalApx = false;
                            }
                        }
                        if (isLegalApx)
                        {
                            this.obsfileheader.ApproxPos = new GeoPosition(tempLat, tempLon, tempH).ConvertToSpatialPosition();
                        }
                    }
                    if (!isLegalApx)
                    {
                        ErrList.Add(2);
                    }

                    // UTCLeap may have been changed here by GLO records or by ionosphere records,
                    // so it is copied only after both have been read.
                    this.OFileHeader.UTCLeap = this.ProDoc.ProInfo.UTCLeap;

                    for (int i = 0; i < GNSSOdatas.Count; ++i)
                    {
                        if (this.ProDoc.ProInfo.UTCLeap > 8)
                        {
                            GNSSOdatas[i].Glo.tk = GPSData.Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, this.ProDoc.ProInfo.UTCLeap);
                        }
                    }
                    // The interval rounding and the fewer-than-two-epochs check match the 5800
                    // branch.
                    this.obsfileheader.Internal = Math.Round(MinDelta * 100) / 100;
                    this.obsfileheader.EpochNum = GNSSOdatas.Count;
                    if (this.obsfileheader.EpochNum < 2)
                    {
                        ErrList.Add(3);
                    }

                }
                else
                {
                    // Versions from 5399 up other than 5800 and 5600 land here. V9iden is set to 1
                    // before any bytes are decoded, and this is the only branch that fills
                    // QZSEphemeris.
                    Code.NovatelDecoderEx decoder = new Code.NovatelDecoderEx();
                    decoder.V9iden = 1;

                    int iNum = 0;
                    bool isFirstEpoch = true;

                    this.obsfileheader.EpochNum = 0;
                    double MinDelta = double.MaxValue;
                    GPSData.GPStime last = new GPSData.GPStime();

                    int BLcount = 0;
                    double tempLat1 = 0;
                    double tempLon1 = 0;
                    double tempH1 = 0;
                    // The loop has the same form as the 5800 branch, with one extra flag check for
                    // QZS records at the end of each pass.
                    do
                    {
                        iNum = BReader.Read(datas, 0, 1000);
                        decoder.DecodeStream(datas, 0, iNum);

                        if (decoder._bIs_POSBLHFinished)
                        {
                            List<double[]> bLHs = decoder.GetStationBLH();
                            for (int i = 0; i < bLHs.Count; i++)
                            {
                                tempLat1 += bLHs[i][0];
                                tempLon1 += bLHs[i][1];
                                tempH1 += bLHs[i][2];
                                BLcount++;
                            }
                        }
                        // Epochs no later than the last accepted one are skipped, exactly as in
                        // the other branches.
                        if (decoder._bIs_1004Finished)
                        {
                            GPSData.EpochObserv[] tempdatas = decoder.GetGNSSEpochdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                if (isFirstEpoch)
                                {
                                    this.obsfileheader.startTime = tempdatas[i].EpochTime.Clone();
                                    this.obsfileheader.endTime = tempdatas[i].EpochTime.Clone();
                                    isFirstEpoch = false;
                                }
                                else
                                {
                                    double delta = tempdatas[i].EpochTime - last;
                                    if (delta <= 0)
                                    {
                                        continue;
                                    }
                                    this.obsfileheader.endTime = tempdatas[i].EpochTime.Clone();
                                    if (delta < MinDelta)
                                    {
                                        MinDelta = delta;
                                    }
                                }
                                GNSSOdatas.Add(tempdatas[i]);
                                last = tempdatas[i].EpochTime.Clone();
                            }
                        }

                        // GPS, GLO, CMP and GAL records follow the same matching, replacement and
                        // week-range rules as in the 5800 branch.
                        if (decoder._bIs_1019Finished)
                        {
                            GPSData.NavData[] tempdatas = decoder.GetGPSNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < broadcastEphemeris.Count; ++j)
                                {
                                    if (broadcastEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && broadcastEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        broadcastEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    broadcastEphemeris.Add(tempdatas[i]);
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }

                        if (decoder._bIs_1020Finished)
                        {
                            GPSData.GLONav[] tempdatas = decoder.GetGLONdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < GLOEphemeris.Count; ++j)
                                {
                                    if (GLOEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && GLOEphemeris[j].prn == tempdatas[i].prn)
                                    {
                                        isExit = true;
                                        GLOEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    GLOEphemeris.Add(tempdatas[i]);
                                    if (tempdatas[i].leapseconds > 8)
                                    {
                                        this.ProDoc.ProInfo.UTCLeap = tempdatas[i].leapseconds;
                                    }
                                }
                            }
                        }

                        if (decoder._bIs_1021Finished)
                        {
                            GPSData.CMPNav[] tempdatas = decoder.GetCMPNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < CMPEphemeris.Count; ++j)
                                {
                                    if (CMPEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && CMPEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        CMPEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    CMPEphemeris.Add(tempdatas[i]);
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }

                        if (decoder._bIs_1022Finished)
                        {
                            GPSData.GALNav[] tempdatas = decoder.GetGALNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < GALEphemeris.Count; ++j)
                                {
                                    if (GALEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && GALEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        GALEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    GALEphemeris.Add(tempdatas[i]);
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }

                        // QZS records are matched on reference time and ulPRN like GPS, and they
                        // also update the shared NavStartWeek and NavEndWeek.
                        if (decoder._bIs_1023Finished)
                        {
                            GPSData.NavData[] tempdatas = decoder.GetQZSNdatas();
                            for (int i = 0; i < tempdatas.Length; ++i)
                            {
                                bool isExit = false;
                                for (int j = 0; j < QZSEphemeris.Count; ++j)
                                {
                                    if (QZSEphemeris[j].referenceTime.Equals(tempdatas[i].referenceTime)
                                        && QZSEphemeris[j].ulPRN == tempdatas[i].ulPRN)
                                    {
                                        isExit = true;
                                        QZSEphemeris[j] = tempdatas[i];
                                        break;
                                    }
                                }
                                if (!isExit)
                                {
                                    QZSEphemeris.Add(tempdatas[i]);
                                    if (this.obsfileheader.NavStartWeek == 0)
                                    {
                                        this.obsfileheader.NavStartWeek = tempdatas[i].referenceTime.Week;
                                    }
                                    this.obsfileheader.NavEndWeek = tempdatas[i].referenceTime.Week;
                                }
                            }
                        }
                    } while (iNum > 0);


                    //单接收机版本不要使用双天线差分数据
                    //非V8、V9、iRTK等内蒙的设备，都使用其它的内部协议。目前无2，5对解码器有干扰 
                    int hvP2 = 0;
                    int hvL2 = 0;
                    int hvP5 = 0;
                    int hvL5 = 0;

                    // The presence scan again runs over all epochs in GNSSOdatas, caller-supplied
                    // ones included.
                    for (int i = 0; i < GNSSOdatas.Count; i++)
                    {
                        GPSData.Observ tempObserv = GNSSOdatas[i].Gps;
                        int numf;
                        for (numf = 0; numf < tempObserv.GpsObsevN.Length; numf++)
                        {
                            if (Math.Abs(tempObserv.GpsObsevN[numf].P2) > 1e-20)
                            {
                                hvP2 = 1 | hvP2;
                            }
                            if (Math.Abs(tempObserv.GpsObsevN[numf].L2) > 1e-20)
                            {
                                hvL2 = 1 | hvL2;
                            }
                        }
                        GPSData.CmpOneObserv cmp = GNSSOdatas[i].Cmp;
                        for (int k = 0; k < cmp.CmpObsevN.Length; k++)
                        {
                            if (Math.Abs(cmp.CmpObsevN[k].P5) > 1e-20)
                            {
                                hvP5 = 1 | hvP5;
                            }
                            if (Math.Abs(cmp.CmpObsevN[k].L5) > 1e-20)
                            {
                                hvL5 = 1 | hvL5;
                            }
                        }
                    }

                    //判断是单接收机模式，还是双接收机模式
                    if (hvP2 == 0 || hvL2 == 0)
                    {
                        // A missing P2 or L2 again selects the single-frequency GPS type set.
                        this.obsfileheader.GPSObsType[0] = 1;   // L1
                        this.obsfileheader.GPSObsType[4] = 1;   // p1
                        this.obsfileheader.GPSObsType[2] = 0;   // L2
                        this.obsfileheader.GPSObsType[5] = 0;   // p2

                        this.obsfileheader.GPSObsType[7] = 1;   // c1
                        this.obsfileheader.GPSObsType[8] = 0;   // L1

                        this.obsfileheader.GPSObsType[10] = 1;  // S1
                        this.obsfileheader.GPSObsType[11] = 0;  // S2
                    }

                    //判断有没有B1,besel模式，P5,L5会输出为0,作为有没有B1的检验
                    if (hvP5 == 1 || hvL5 == 1)
                    {
                        // P5 or L5 data enables the same extra indices as in the other branches.
                        this.obsfileheader.GPSObsType[3] = 1;   // p5
                        this.obsfileheader.GPSObsType[6] = 1;   // L5

                        this.obsfileheader.GPSObsType[9] = 1;   // S5
                        this.obsfileheader.GPSObsType[12] = 1;  // S7
                    }

                    // The decoder average replaces the rejected header values only when at least
                    // one position was decoded; otherwise the rejected values are tested again and
                    // code 2 follows.
                    if (BLcount != 0)
                    {
                        tempLat = tempLat1 / BLcount;
                        tempLon = tempLon1 / BLcount;
                        tempH = tempH1 / BLcount;
                    }
                    if (!isLegalApx)
                    {
                        if (Math.Abs(tempLat) > (Math.PI / 2.0) || Math.Abs(tempLon) > Math.PI || Math.Abs(tempH) > 20000)
                        {
                            isLegalApx = false;
                        }
                        else
                        {
                            if (Math.Abs(tempLat) < 1E-20 && Math.Abs(tempLon) < 1E-20 && Math.Abs(tempH) < 1E-20)
                            {
                                isLegalApx = false;
                            }
                        }
                        if (isLegalApx)
                        {
                            this.obsfileheader.ApproxPos = new GeoPosition(tempLat, tempLon, tempH).ConvertToSpatialPosition();
                        }
                    }
                    if (!isLegalApx)
                    {
                        ErrList.Add(2);
                    }

                    // The copy comes after decoding so that any leap second updated by GLO records
                    // is included.
                    this.OFileHeader.UTCLeap = this.ProDoc.ProInfo.UTCLeap;

                    for (int i = 0; i < GNSSOdatas.Count; ++i)
                    {
                        if (this.ProDoc.ProInfo.UTCLeap > 8)
                        {
                            GNSSOdatas[i].Glo.tk = GPSData.Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, this.ProDoc.ProInfo.UTCLeap);
                        }
                    }
                    // Rounds the smallest positive epoch gap to hundredths, as in the other
                    // branches.
                    this.obsfileheader.Internal = Math.Round(MinDelta * 100) / 100;
                    this.obsfileheader.EpochNum = GNSSOdatas.Count;
                    // Fewer than two epochs in the list records code 3, as in the other branches.
                    if (this.obsfileheader.EpochNum < 2)
                    {
                        ErrList.Add(3);
                    }
                }

            }

            // Every path reaches this return except the early date failure. An empty list means
            // none of the checks recorded a problem.
            return ErrList;
        }
    }
}
