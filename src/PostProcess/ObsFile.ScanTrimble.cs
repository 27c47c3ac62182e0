/*
 * Reads one binary receiver observation file into obsfileheader and the caller's ref lists, and
 * reports problems as status codes in the returned list instead of throwing. The first 256 bytes
 * are read at fixed offsets to get the date, marker name, approximate position, antenna height,
 * offsets, antenna and receiver model, comment, agency and receiver ID. The stream is then rewound
 * and fed in 1000-byte chunks to a decoder. After each chunk, the decoder's finished flags decide
 * which epochs, station positions, ephemerides and ionosphere parameters are merged. Once the
 * whole file is read, the code sets the extra observation-type flags, chooses an approximate
 * position, recomputes GLONASS tk, and sets the interval and epoch count. The header, GLONASS
 * ephemeris and ionosphere records can each overwrite the shared ProDoc.ProInfo.UTCLeap, and only
 * the value left at the end is applied to the epochs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// 观测文件类，保存观测文件头文件，历元观测值
    /// </summary>
    public partial class ObsFile : ISerializable
    {
        /// <summary>
        /// 读取Trimble格式观测文件
        /// </summary>
        /// <param name="BReader"></param>
        /// <param name="GNSSOdatas"></param>
        /// <param name="broadcastEphemeris"></param>
        /// <param name="GLOEphemeris"></param>
        /// <param name="CMPEphemeris"></param>
        /// <returns>-1-No Marker Name;-4-Not Standard Trimble Files;-6-No Receiver ID;1-Antenna Height;2-No Approx Position;3-Too Few Epochs</returns>
        private List<int> iScanTrimble(BinaryReader BReader,
            ref List<GPSData.EpochObserv> GNSSOdatas, ref List<GPSData.NavData> broadcastEphemeris, ref List<GPSData.GLONav> GLOEphemeris,
            ref List<GPSData.CMPNav> CMPEphemeris, ref List<GPSData.GALNav> GALEphemeris, ref List<GPSData.NavData> QZSEphemeris)
        {
            // Codes are added as they occur, so one call can return several negative and positive
            // codes together. An empty list means no code applied, and only -4 ends the scan
            // early.
            List<int> lRetInfo = new List<int>();
            // The 1024-byte buffer holds both the 256-byte header read here and each 1000-byte
            // chunk read in the decode loop.
            byte[] Buff = new byte[1024];
            BReader.BaseStream.Seek(0, SeekOrigin.Begin);
            BReader.Read(Buff, 0, 256);

            //确定文件版本

            int iFileVersion = 1; //1-基站文件 2-静态数据
            // One ASCII character at byte 23 chooses the layout: only the digit 2 gives version 2,
            // and any other character, including a non-digit, leaves version 1. The version only
            // changes the width of the receiver ID field read below.
            string szVersion = System.Text.Encoding.ASCII.GetString(Buff, 23, 1);
            int VersionID = 0;
            if (int.TryParse(szVersion, out VersionID) && VersionID == 2)
            {
                iFileVersion = 2;
            }

            //获取测站标识

            string gstrLabel = System.Text.Encoding.ASCII.GetString(Buff, 49, 15);
            // The label is bytes 49 to 63. If it has no "Date:", the method returns at once with
            // only -4, and no other header field is set.
            if (gstrLabel.IndexOf("Date:") < 0)
            {
                lRetInfo.Add(-4);
                return lRetInfo;
            }
            DateTime gFileDate;
            // The 10 characters after "Date:" are parsed as the file date. If parsing fails,
            // quadatiaTime is left as it was.
            if (DateTime.TryParse(gstrLabel.Substring(5, 10), out gFileDate))
            {
                obsfileheader.quadatiaTime = new GPSData.GPStime(gFileDate);
            }

            string sname = System.Text.Encoding.ASCII.GetString(Buff, 75, 11);
            // "Pt:" must sit at position 0, and the name is the next 8 characters with spaces
            // trimmed and NULs removed. For example, "Pt:AB12    " gives "AB12". Without the
            // prefix, MarkerName keeps whatever it held, and -1 is recorded only if that value is
            // empty.
            if (sname.IndexOf("Pt:") == 0)
            {
                obsfileheader.MarkerName = sname.Substring(3, 8).Trim().Replace("\0", "");
            }
            if (obsfileheader.MarkerName == "") lRetInfo.Add(-1);

            //获取概略经纬度

            double LatR = BitConverter.ToDouble(Buff, 90);
            // Latitude and longitude are doubles at bytes 90 and 98, and height is a float at byte
            // 106. The checks against π/2 and π below treat the angles as radians.
            double LonR = BitConverter.ToDouble(Buff, 98);
            double Height = BitConverter.ToSingle(Buff, 106);
            bool isBLHValid = true;

            // A position is rejected if any part is out of range (|lat| > π/2, |lon| > π, |height|
            // > 20000) or if all three are essentially zero. A rejected position leaves ApproxPos
            // untouched, so the averaged decoder positions can supply it after the loop.
            if (Math.Abs(LatR) > Math.PI / 2 || Math.Abs(LonR) > Math.PI || Math.Abs(Height) > 20000)
            {
                isBLHValid = false;
            }
            else if (Math.Abs(LatR) < 1e-20 && Math.Abs(LonR) < 1e-20 && Math.Abs(Height) < 1e-20)
            {
                isBLHValid = false;
            }
            if (isBLHValid)
                obsfileheader.ApproxPos = new Position.GeoPosition(LatR, LonR, Height).ConvertToSpatialPosition();

            //获取观测间隔

            obsfileheader.Internal = BitConverter.ToUInt16(Buff, 110) / 1000;

            //获取闰秒

            short UTCLeap = Buff[112];
            // Byte 112 is read as an unsigned byte. Only values above 8 overwrite the shared
            // leap-second setting, and the GLONASS and ionosphere records below use the same
            // threshold.
            if (UTCLeap > 8)
                ProDoc.ProInfo.UTCLeap = UTCLeap;

            //获取天线高类型

            if (Buff[129] == 0)
                obsfileheader.AntHType = 1;
            else
                obsfileheader.AntHType = 0;
            // The raw value is an unsigned 16-bit integer scaled by 1/1000, so 1523 becomes 1.523.
            obsfileheader.AntiHeight = BitConverter.ToUInt16(Buff, 130);
            obsfileheader.AntiHeight = obsfileheader.AntiHeight / 1000d;
            // The east and north offsets are signed 32-bit integers, so negative offsets are kept:
            // a raw -250 becomes -0.25.
            obsfileheader.deltaE = BitConverter.ToInt32(Buff, 132) / 1000d;
            obsfileheader.deltaN = BitConverter.ToInt32(Buff, 136) / 1000d;

            //获取天线型号

            string strAnt = System.Text.Encoding.ASCII.GetString(Buff, 140, 20).Trim().Replace("\0", "");
            // An antenna is created here only from a non-empty name. An empty or "unknown" name is
            // replaced further down by one built from rover.Comment, so ant is set on every path
            // before the height calls.
            if (strAnt != "")
                obsfileheader.ant = new AntennaAndReceiver.Antenna(strAnt);

            //获取接收机型号

            string strGridBASE = System.Text.Encoding.ASCII.GetString(Buff, 160, 12);
            // The 12 bytes at 160 are searched for bracketed model tags, and each known tag maps
            // to a fixed model name. rover is assigned in every branch, so the comment and height
            // code below can use it.
            if (strGridBASE.Contains("[HD188S]"))
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD5800", "", "HD5800");
            else if (strGridBASE.Contains("[HDV8SS]"))
                obsfileheader.rover = new AntennaAndReceiver.Receiver("V8", "", "V8");
            else if (strGridBASE.Contains("[HDV9SS]"))
                obsfileheader.rover = new AntennaAndReceiver.Receiver("V9", "", "V9");
            else if (strGridBASE.Contains("[HDV30S]") || strGridBASE.Contains("[HDV31S]"))
                obsfileheader.rover = new AntennaAndReceiver.Receiver("V30", "", "V30");
            else if (strGridBASE.Contains("[iRTK]"))
                obsfileheader.rover = new AntennaAndReceiver.Receiver("iRTK", "", "iRTK");
            else if (strGridBASE.Contains("[HDH32G]") || strGridBASE.Contains("[HDH32S]"))
                obsfileheader.rover = new AntennaAndReceiver.Receiver("H32", "", "H32");
            else if (strGridBASE.Contains("[HDV100]"))
                obsfileheader.rover = new AntennaAndReceiver.Receiver("V100", "", "V100");
            else
            {
                string value = "unknown";
                int startIndex = strGridBASE.IndexOf("[");
                int endIndex = strGridBASE.IndexOf("]");
                // The else branch takes the text between the first '[' and the first ']'.
                // "x[ABC]y" gives "ABC", while "[]", a ']' before '[', or no brackets all give
                // "unknown".
                if (startIndex >= 0 && endIndex > startIndex + 1)
                    value = strGridBASE.Substring(startIndex + 1, endIndex - startIndex - 1);
                obsfileheader.rover = new AntennaAndReceiver.Receiver(value, "", value);
            }

            //获取注释信息

            string strCmt;
            int idx;
            // A value of 255 at byte 224 marks the comment field as absent. The comment must be
            // read before the antenna fallback below, which uses it as the antenna name.
            if (Buff[224] != 255)
            {
                strCmt = System.Text.Encoding.ASCII.GetString(Buff, 224, 8);
                idx = strCmt.IndexOf("\0");
                // idx > 0 needs a NUL after at least one character. An 8-character field with no
                // NUL, or one that starts with NUL, leaves Comment unchanged.
                if (idx > 0)
                {
                    obsfileheader.rover.Comment = strCmt.Substring(0, idx);
                }
            }

            //获取参考站机构

            string strAgc;
            if (Buff[232] != 255)
            {
                strAgc = System.Text.Encoding.ASCII.GetString(Buff, 232, 20);
                idx = strAgc.IndexOf("\0");
                // The agency field follows the same rule as the comment: it is used only if a NUL
                // ends a non-empty prefix within the 20 bytes.
                if (idx > 0)
                    obsfileheader.agency = strAgc.Substring(0, idx);
            }

            //天线模型未知时，将接收机注释信息作为天线型号

            if (strAnt == "" || strAnt.ToLower() == "unknown")
                obsfileheader.ant = new AntennaAndReceiver.Antenna(obsfileheader.rover.Comment);

            //获取静态文件中的接收机ID

            BReader.BaseStream.Seek(150, SeekOrigin.Begin);
            int RovID = 0;
            // The ID bytes come from Buff, which still holds the header because no chunk has been
            // read yet. The text after "ID" and one separator character is parsed with spaces
            // turned into '0'. For example, "ID:  12345" becomes "0012345", which parses to 12345.
            if (iFileVersion == 1)
            {
                string Rcvid = System.Text.Encoding.ASCII.GetString(Buff, 179, 10);
                bool Isuccess = int.TryParse(Rcvid.Substring(Rcvid.IndexOf("ID") + 3, Rcvid.Length - (Rcvid.IndexOf("ID") + 3)).Replace(' ', '0'), out RovID);
                // If parsing fails, a fixed default ID for version 1 is stored and -6 is recorded.
                // The version 2 branch below does the same with its own default.
                if (!Isuccess)
                {
                    RovID = 1234567;
                    lRetInfo.Add(-6);
                }
            }
            else if (iFileVersion == 2)
            {
                string Rcvid = System.Text.Encoding.ASCII.GetString(Buff, 179, 11);
                bool Isuccess = int.TryParse(Rcvid.Substring(Rcvid.IndexOf("ID") + 3, Rcvid.Length - (Rcvid.IndexOf("ID") + 3)).Replace(' ', '0'), out RovID);
                if (!Isuccess)
                {
                    RovID = 12345678;
                    lRetInfo.Add(-6);
                }
            }
            // The ID is stored as a decimal string, so leading zeros from the field are lost.
            obsfileheader.RoverID = RovID.ToString();

            //获取真实天线高
            double tAH;
            // Without antenna data, the true reference-point height comes from GetTruePRPHeight;
            // with antenna data, GetBottomHeight is used. Both take the height type and the scaled
            // raw height. A failure adds code 1, but tAH is still stored because it is an out
            // parameter.
            if (!obsfileheader.ant.isHaveAntaData)//如果没有天线文件
            {
                if (!obsfileheader.rover.GetTruePRPHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out tAH))
                    lRetInfo.Add(1);
            }
            else
            {
                if (!obsfileheader.rover.GetBottomHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out tAH))
                    lRetInfo.Add(1);
            }
            obsfileheader.trueAntiHeight = tAH;

            // These are the base observation-type flags (indices 0, 2, 4, 5, 7, 8, 10 and 11).
            // Indices 3, 6, 9 and 12 are added after the scan only if fifth-frequency data turns
            // up.
            obsfileheader.GPSObsType[0] = 1;
            obsfileheader.GPSObsType[4] = 1;
            obsfileheader.GPSObsType[2] = 1;
            obsfileheader.GPSObsType[5] = 1;
            obsfileheader.GPSObsType[7] = 1;
            obsfileheader.GPSObsType[8] = 1;
            obsfileheader.GPSObsType[10] = 1;
            obsfileheader.GPSObsType[11] = 1;
            //获取观测数据
            Code.TrimbleDecoder Trimdecoder = new Code.TrimbleDecoder();
            int Bytelen = 0;
            bool isFirst = true;
            obsfileheader.EpochNum = 0;
            // Interval starts at MaxValue so the first positive gap replaces it. If no epoch moves
            // time forward, it stays at MaxValue until it is rounded at the end.
            double Interval = double.MaxValue;
            GPSData.GPStime preGPSTime = new GPSData.GPStime();
            int iHaveBLHRec = 0;
            double deltaB = 0, deltaL = 0, deltaH = 0;
            // The rewind to byte 0 means the decoder is fed the whole file, header bytes included.
            BReader.BaseStream.Seek(0, SeekOrigin.Begin);
            do
            {
                // The loop ends when Read returns 0, so the last call passes a length of 0. The
                // finished flags are checked after every chunk.
                Bytelen = BReader.Read(Buff, 0, 1000);
                Trimdecoder.ParseByteArray(Buff, 0, Bytelen);

                //用3008中的测站概略位置
                if (Trimdecoder._bIs_POSBLHFinished)
                {
                    // Every station position the decoder reports is added to running sums for a
                    // mean. That mean is used only if the header position was rejected.
                    List<double[]> stationblhs = Trimdecoder.GetStationBLH();
                    for (int i = 0; i < stationblhs.Count; i++)
                    {
                        deltaB += stationblhs[i][0];
                        deltaL += stationblhs[i][1];
                        deltaH += stationblhs[i][2];
                        iHaveBLHRec++;
                    }
                }
                if (Trimdecoder._bIs_1004Finished)
                {
                    GPSData.EpochObserv[] EPOdatas = Trimdecoder.GetGNSSEpochdatas();
                    for (int i = 0; i < EPOdatas.Length; i++)
                    {
                        // Epochs with negative seconds are skipped and do not advance preGPSTime.
                        if (EPOdatas[i].EpochTime.Second < 0)
                            continue;
                        if (isFirst)
                        {
                            obsfileheader.startTime = EPOdatas[i].EpochTime.Clone();
                            obsfileheader.endTime = EPOdatas[i].EpochTime.Clone();
                            isFirst = false;
                        }
                        else
                        {
                            // The gap is measured from the last kept epoch, and epochs with equal
                            // or earlier times are dropped. Interval becomes the smallest positive
                            // gap: kept times 10, 15, 16 give gaps 5 and 1, so Interval is 1.
                            double dT = EPOdatas[i].EpochTime - preGPSTime;
                            if (dT <= 0) continue;
                            obsfileheader.endTime = EPOdatas[i].EpochTime.Clone();
                            if (dT < Interval)
                            {
                                Interval = dT;
                            }
                        }
                        GNSSOdatas.Add(EPOdatas[i]);
                        preGPSTime = EPOdatas[i].EpochTime.Clone();
                    }
                }
                //获取GPS星历
                if (Trimdecoder._bIs_1019Finished)
                {
                    // Each new ephemeris is matched on reference time and PRN. A match is
                    // overwritten in place, so the last copy read wins, and anything else is
                    // appended. The GPS, CMP, GAL and QZS blocks all share this rule.
                    GPSData.NavData[] GPSEpheArray = Trimdecoder.GetGPSNdatas();
                    for (int i = 0; i < GPSEpheArray.Length; i++)
                    {
                        bool Same = false;
                        for (int j = 0; j < broadcastEphemeris.Count; j++)
                        {
                            if (broadcastEphemeris[j].referenceTime.Equals(GPSEpheArray[i].referenceTime) && broadcastEphemeris[j].ulPRN == GPSEpheArray[i].ulPRN)
                            {
                                Same = true;
                                broadcastEphemeris[j] = GPSEpheArray[i];
                                break;
                            }
                        }
                        if (!Same)
                        {
                            broadcastEphemeris.Add(GPSEpheArray[i]);
                            // Only appended entries move the week range. NavStartWeek takes the
                            // first appended week of any of the four systems that set it, and
                            // NavEndWeek takes the last one.
                            if (obsfileheader.NavStartWeek == 0)
                                obsfileheader.NavStartWeek = GPSEpheArray[i].referenceTime.Week;
                            obsfileheader.NavEndWeek = GPSEpheArray[i].referenceTime.Week;
                        }
                    }
                }
                //获取GLONASS星历
                if (Trimdecoder._bIs_1020Finished)
                {
                    // GLONASS entries use the same match-and-replace rule but leave the week range
                    // alone. Each newly appended entry with leapseconds above 8 overwrites the
                    // shared leap-second value instead.
                    GPSData.GLONav[] GLOEpheArray = Trimdecoder.GetGLONdatas();
                    for (int i = 0; i < GLOEpheArray.Length; i++)
                    {
                        bool Same = false;
                        for (int j = 0; j < GLOEphemeris.Count; j++)
                        {
                            if (GLOEphemeris[j].referenceTime.Equals(GLOEpheArray[i].referenceTime) && GLOEphemeris[j].prn == GLOEpheArray[i].prn)
                            {
                                Same = true;
                                GLOEphemeris[j] = GLOEpheArray[i];
                                break;
                            }
                        }
                        if (!Same)
                        {
                            GLOEphemeris.Add(GLOEpheArray[i]);
                            if (GLOEpheArray[i].leapseconds > 8)
                            {
                                ProDoc.ProInfo.UTCLeap = GLOEpheArray[i].leapseconds;
                            }
                        }
                    }
                }
                //获取北斗星历
                if (Trimdecoder._bIs_1021Finished)
                {
                    GPSData.CMPNav[] CMPEpheArray = Trimdecoder.GetCMPNdatas();
                    for (int i = 0; i < CMPEpheArray.Length; i++)
                    {
                        bool Same = false;
                        for (int j = 0; j < CMPEphemeris.Count; j++)
                        {
                            if (CMPEphemeris[j].referenceTime.Equals(CMPEpheArray[i].referenceTime) && CMPEphemeris[j].ulPRN == CMPEpheArray[i].ulPRN)
                            {
                                Same = true;
                                CMPEphemeris[j] = CMPEpheArray[i];
                                break;
                            }
                        }
                        if (!Same)
                        {
                            CMPEphemeris.Add(CMPEpheArray[i]);
                            if (obsfileheader.NavStartWeek == 0)
                                obsfileheader.NavStartWeek = CMPEpheArray[i].referenceTime.Week;
                            obsfileheader.NavEndWeek = CMPEpheArray[i].referenceTime.Week;
                        }
                    }
                }
                if (Trimdecoder._bIs_1022Finished)
                {
                    GPSData.GALNav[] GALEpheArray = Trimdecoder.GetGALNdatas();
                    for (int i = 0; i < GALEpheArray.Length; i++)
                    {
                        bool Same = false;
                        for (int j = 0; j < GALEphemeris.Count; j++)
                        {
                            if (GALEphemeris[j].referenceTime.Equals(GALEpheArray[i].referenceTime) && GALEphemeris[j].ulPRN == GALEpheArray[i].ulPRN)
                            {
                                Same = true;
                                GALEphemeris[j] = GALEpheArray[i];
                                break;
                            }
                        }
                        if (!Same)
                        {
                            GALEphemeris.Add(GALEpheArray[i]);
                            if (obsfileheader.NavStartWeek == 0)
                                obsfileheader.NavStartWeek = GALEpheArray[i].referenceTime.Week;
                            obsfileheader.NavEndWeek = GALEpheArray[i].referenceTime.Week;
                        }
                    }
                }
                if (Trimdecoder._bIs_1023Finished)
                {
                    GPSData.NavData[] QZSEpheArray = Trimdecoder.GetQZSNdatas();
                    for (int i = 0; i < QZSEpheArray.Length; i++)
                    {
                        bool Same = false;
                        for (int j = 0; j < QZSEphemeris.Count; j++)
                        {
                            if (QZSEphemeris[j].referenceTime.Equals(QZSEpheArray[i].referenceTime) && QZSEphemeris[j].ulPRN == QZSEpheArray[i].ulPRN)
                            {
                                Same = true;
                                QZSEphemeris[j] = QZSEpheArray[i];
                                break;
                            }
                        }
                        if (!Same)
                        {
                            QZSEphemeris.Add(QZSEpheArray[i]);
                            if (obsfileheader.NavStartWeek == 0)
                                obsfileheader.NavStartWeek = QZSEpheArray[i].referenceTime.Week;
                            obsfileheader.NavEndWeek = QZSEpheArray[i].referenceTime.Week;
                        }
                    }
                }
                //获取电离层参数
                if (Trimdecoder._bIs_ION_Finished)
                {
                    // Only the first ionosphere record in each batch is used. A later chunk that
                    // produces one overwrites the coefficients and may overwrite the leap seconds
                    // too.
                    Code.NFileHeader[] ionArray = Trimdecoder.GetIONdatas();
                    if (ionArray.Length > 0)
                    {
                        obsfileheader.IsHaveIonParameters = true;
                        Code.NFileHeader ionObj = ionArray[0];
                        obsfileheader.IonoAlpha[0] = ionObj.A0;
                        obsfileheader.IonoAlpha[1] = ionObj.A1;
                        obsfileheader.IonoAlpha[2] = ionObj.A2;
                        obsfileheader.IonoAlpha[3] = ionObj.A3;
                        obsfileheader.IonoBeta[0] = ionObj.B0;
                        obsfileheader.IonoBeta[1] = ionObj.B1;
                        obsfileheader.IonoBeta[2] = ionObj.B2;
                        obsfileheader.IonoBeta[3] = ionObj.B3;

                        if (ionArray[0].LeapSeconds > 8)
                            ProDoc.ProInfo.UTCLeap = (int)ionArray[0].LeapSeconds;
                    }
                }
            }
            while (Bytelen > 0);

            //建立GNSS观测值type这指示位

            int allGPSType = 0;
            int allGLOType = 0;
            int allLongP = 0;
            int allLongL = 0;
            // This checks every GPS and CMP observation in every epoch for a non-zero
            // fifth-frequency code or phase value, using 1e-20 as the zero threshold.
            for (int i = 0; i < GNSSOdatas.Count; i++)
            {
                GPSData.Observ to = GNSSOdatas[i].Gps;
                for (int j = 0; j < to.GpsObsevN.Length; j++)
                {
                    if (Math.Abs(to.GpsObsevN[j].P5) > 1E-20)
                        allLongP = 1 | allGPSType;
                    if (Math.Abs(to.GpsObsevN[j].L5) > 1E-20)
                        allLongL = 1 | allGLOType;
                }
                GPSData.CmpOneObserv co = GNSSOdatas[i].Cmp;
                for (int c = 0; c < co.CmpObsevN.Length; c++)
                {
                    if (Math.Abs(co.CmpObsevN[c].P5) > 1E-20)
                        allLongP = 1 | allLongP;
                    if (Math.Abs(co.CmpObsevN[c].L5) > 1E-20)
                        allLongL = 1 | allLongL;
                }
            }
            // If any such value is found, the four extra type flags are set for the whole file.
            if (allLongP == 1 || allLongL == 1)
            {
                obsfileheader.GPSObsType[3] = 1;
                obsfileheader.GPSObsType[6] = 1;
                obsfileheader.GPSObsType[9] = 1;
                obsfileheader.GPSObsType[12] = 1;
            }

            //3008概略位置平均值

            LatR = 0; LonR = 0; Height = 0;
            // With no station records, the sums stay at zero, so the all-zero check below rejects
            // them.
            if (iHaveBLHRec != 0)
            {
                LatR = deltaB / iHaveBLHRec;
                LonR = deltaL / iHaveBLHRec;
                Height = deltaH / iHaveBLHRec;
            }

            if (!isBLHValid) //只有在先前概略坐标无效的情况下才可能使用3008的概略位置覆盖。
            {
                isBLHValid = true;
                // These are the same range and all-zero checks used on the header position.
                if (Math.Abs(LatR) > Math.PI / 2 || Math.Abs(LonR) > Math.PI || Math.Abs(Height) > 20000)
                {
                    isBLHValid = false;
                }
                else if (Math.Abs(LatR) < 1e-20 && Math.Abs(LonR) < 1e-20 && Math.Abs(Height) < 1e-20)
                {
                    isBLHValid = false;
                }
                if (isBLHValid)
                    obsfileheader.ApproxPos = new Position.GeoPosition(LatR, LonR, Height).ConvertToSpatialPosition();
            }

            // Code 2 means neither the header nor the averaged station records gave a usable
            // position.
            if (!isBLHValid)
                lRetInfo.Add(2);

            //更新参考站头文件中的数据
            OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;
            // This has to run after the loop because the leap seconds may come from records late
            // in the file. If the final value is 8 or below, tk is left unchanged for every epoch.
            for (int i = 0; i < GNSSOdatas.Count; i++)
            {
                if (ProDoc.ProInfo.UTCLeap > 8)
                    GNSSOdatas[i].Glo.tk = GPSData.Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, ProDoc.ProInfo.UTCLeap);
            }
            // This replaces the interval read from byte 110 with the smallest observed gap,
            // rounded to 0.01: 0.99999 becomes 1.
            obsfileheader.Internal = Math.Round(Interval * 100) / 100;
            // The count includes every entry in GNSSOdatas, even any it held before the call. A
            // count below 2 adds code 3.
            obsfileheader.EpochNum = GNSSOdatas.Count;
            if (obsfileheader.EpochNum < 2)
                lRetInfo.Add(3);

            return lRetInfo;
        }
    }
}
