/*
 * Reads a receiver's binary observation file in two passes. The first pass takes the first 256
 * bytes and reads them as a header with fields at fixed offsets, filling obsfileheader with the
 * marker name, position, antenna, receiver, serial number and leap-second values. The second pass
 * rewinds the stream and feeds it through a decoder in 2000-byte chunks, after each chunk merging
 * the epochs, ephemerides, station positions and ionosphere parameters it returns into the
 * caller's lists and into the header. A final stage picks a fallback position, sets
 * observation-type slots and epoch times, and derives the interval. Both methods build the same
 * list of status codes and share obsfileheader, OFileHeader and ProDoc.ProInfo.UTCLeap; they
 * differ only in which decoder class they construct.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using GPSData;

namespace PostProcess
{
    public partial class ObsFile : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Fills the header from fixed offsets, then decodes the whole stream. Accepted epochs are
        /// appended to GNSSOdatas and ephemerides are merged into the four lists, which are
        /// extended and never cleared. Status codes are collected in the order they are found, and
        /// an empty list means no check failed. Only the missing-tag code -4 ends the scan early,
        /// before any list is touched.
        /// </summary>
        private List<int> iScanEvreNor(BinaryReader BReader, ref List<GPSData.EpochObserv> GNSSOdatas, ref List<GPSData.NavData> broadcastEphemeris, ref List<GPSData.GLONav> GLOEphemeris, ref List<GPSData.CMPNav> CMPEphemeris, ref List<GPSData.GALNav> GALEphemeris)
        {
            int i;
            int j;
            List<int> ReturnCodeList = new List<int>();
            // The buffer holds 2048 bytes but each decode chunk reads at most 2000; the header
            // read fills only indices 0 to 255, and every header offset below indexes into that
            // block.
            byte[] buffer = new byte[2048];
            BReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            BReader.Read(buffer, 0, 256);
            
            // Byte 23 is read as a single ASCII digit. Only the digit 2 switches to the
            // 11-character serial field read further down; any other character, including a
            // non-digit, keeps the 10-character field.
            int stationid = 1;
            string sss = System.Text.Encoding.ASCII.GetString(buffer, 23, 1);
            int stationid2 = 0;
            if (Int32.TryParse(sss, out stationid2))
            {
                if (stationid2 == 2)
                {
                    stationid = 2;
                }
            }

            //General
            ///数据记录日期，文件起始观测时间
            byte day = buffer[70];
            byte month = buffer[71];
            UInt16 year = BitConverter.ToUInt16(buffer, 72);
            if (day <= 0 || day > 31
                || month <= 0 || month > 12
                || year < 1980 || year > 2100)
            {
                year = 1980;
                month = 1;
                day = 6;
            }
            // The 15 bytes at 49 must contain "Date:". The 10 characters that follow the first
            // five are given to DateTime.Parse, so the value is taken from the fixed position just
            // after a five-character leading tag.
            string sepoch0 = System.Text.Encoding.ASCII.GetString(buffer, 49, 15);
            int iepoch0 = sepoch0.IndexOf("Date:");
            if (iepoch0 < 0)
            {
                // When -4 is returned, no header field has been written and no list has been
                // changed.
                ReturnCodeList.Add(-4);
                return ReturnCodeList;
            }
            this.obsfileheader.quadatiaTime = new GPSData.GPStime(DateTime.Parse(sepoch0.Substring(5, 10)));

            ///测站点名
            string MarkerName = System.Text.Encoding.ASCII.GetString(buffer, 75, 11);
            // Only when the 11-byte field begins with "Pt:" are the next 8 characters trimmed and
            // stripped of NUL padding. Otherwise MarkerName keeps whatever it already held, and
            // code -1 is added if that is empty.
            if (MarkerName.IndexOf("Pt:") == 0)
            {
                this.obsfileheader.MarkerName = MarkerName.Substring(3, 8).Trim().Replace("\0", "");
            }
            if (this.obsfileheader.MarkerName == "")
            {
                ReturnCodeList.Add(-1);
            }

            //Position
            bool isxyzh = true;
            // Latitude and longitude are 8-byte doubles at 90 and 98, and height is a 4-byte float
            // at 106. The bounds of π/2 and π mean the angles are treated as radians, and the
            // height must lie within ±20000.
            double latitude = BitConverter.ToDouble(buffer, 90);
            double longitude = BitConverter.ToDouble(buffer, 98);
            double height = BitConverter.ToSingle(buffer, 106);
            //检测坐标是否错误
            if (Math.Abs(latitude) > Math.PI / 2.0 || Math.Abs(longitude) > Math.PI || Math.Abs(height) > 20000.0)
            {
                isxyzh = false;
            }
            else if (Math.Abs(latitude) < 1E-20 && Math.Abs(longitude) < 1E-20 && Math.Abs(height) < 1E-20)
            {
                isxyzh = false;
            }
            if (isxyzh == true)
            {
                obsfileheader.ApproxPos = new Position.GeoPosition(latitude, longitude, height).ConvertToSpatialPosition();
            }
            // Two bytes at 110 divided by 1000 in integer arithmetic, so 1500 gives 1. This value
            // is replaced at the end by the smallest epoch gap measured in the data.
            obsfileheader.Internal = BitConverter.ToUInt16(buffer, 110) / 1000;

            // Antenna

            int user_utc_leap = (int)buffer[112];
            if (user_utc_leap > 8)
            {
                this.ProDoc.ProInfo.UTCLeap = user_utc_leap;
            }

            if (buffer[129] == 0)
            {
                this.obsfileheader.AntHType = 1;                   //0：上沿   1:垂直高
            }
            else
            {
                this.obsfileheader.AntHType = 0;
            }
            // The height is an unsigned 16-bit count in thousandths, so 1825 becomes 1.825. The
            // east and north offsets at 132 and 136 are signed 32-bit values scaled the same way,
            // so -250 becomes -0.25.
            this.obsfileheader.AntiHeight = (double)(BitConverter.ToUInt16(buffer, 130));  //单位转为m
            this.obsfileheader.AntiHeight /= 1000.0;
            this.obsfileheader.deltaE = (double)BitConverter.ToInt32(buffer, 132) / 1000.0;
            this.obsfileheader.deltaN = (double)BitConverter.ToInt32(buffer, 136) / 1000.0;
            // The 20-byte type is trimmed and has its NULs removed. An empty result leaves ant
            // unchanged here; it is then replaced below by an antenna built from the receiver
            // comment.
            string strAntType = System.Text.Encoding.ASCII.GetString(buffer, 140, 20).Trim().Replace("\0", "");
            if (strAntType != "")
            {
                obsfileheader.ant = new AntennaAndReceiver.Antenna(strAntType);
            }
            // Tags in the 12 bytes at 160 are tested in order with Contains, and the first match
            // picks a fixed receiver name.
            string strReverT = System.Text.Encoding.ASCII.GetString(buffer, 160, 12);
            if (strReverT.Contains("[HD188S]"))
            {            
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HD5800", "", "HD5800");
            }
            else if (strReverT.Contains("[HDV8SS]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V8", "", "V8");
            }
            else if (strReverT.Contains("[HDV9SS]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V9", "", "V9");
            }
            else if (strReverT.Contains("[HDV30S]") || strReverT.Contains("[HDV31S]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V30", "", "V30");
            }
            else if (strReverT.Contains("[iRTK]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("iRTK", "", "iRTK");
            }
            else if (strReverT.Contains("[HDH32G]") || strReverT.Contains("[HDH32S]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HDH32", "", "HDH32");
            }
            else
            {
                // For an unlisted tag, the text between the first '[' and the first ']' becomes
                // the name, so "[XY7]" gives "XY7". With no brackets, with "[]", or with ']'
                // before '[', the name stays "unknown".
                string sSSSS = "unknown";
                int first = strReverT.IndexOf("["), last = strReverT.IndexOf("]");
                if (first >= 0 && last > first + 1)
                {
                    sSSSS = strReverT.Substring(first + 1, last - first - 1);
                }
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver(sSSSS, "", sSSSS);
            }
            // A first byte of 255 marks the field as unset. Text is kept up to the first NUL, but
            // only if that NUL is not the first byte; a field with no NUL in its 8 bytes is not
            // copied.
            if (buffer[224] != 255)
            {
                string stdTag = System.Text.Encoding.ASCII.GetString(buffer, 224, 8);
                int lastpos = stdTag.IndexOf("\0");
                if (lastpos > 0)
                {
                    this.obsfileheader.rover.Comment = stdTag.Substring(0, lastpos);
                }
            }
            if (buffer[232] != 255)
            {
                // The 20-byte agency field follows the same rule: 255 means unset, and the text is
                // copied only up to a NUL that is not in first place.
                string userID = System.Text.Encoding.ASCII.GetString(buffer, 232, 20);
                int lastpos = userID.IndexOf("\0");
                if (lastpos > 0)
                {
                    this.obsfileheader.agency = userID.Substring(0, lastpos);
                }
            }
            // An empty type, or one equal to "unknown" in any letter case, falls back to an
            // antenna made from rover.Comment, which holds the tag text read at 224 when that
            // field was usable.
            if (strAntType == "" || strAntType.ToLower() == "unknown")
            {
                this.obsfileheader.ant = new AntennaAndReceiver.Antenna(this.obsfileheader.rover.Comment);
            }


            BReader.BaseStream.Seek(150, System.IO.SeekOrigin.Begin);
            int seriesnumber = 0;
            if (stationid == 1)
            {
                string ss = System.Text.Encoding.ASCII.GetString(buffer, 179, 10);
                // The serial is the text from three characters after "ID" to the end of the field,
                // with spaces turned into zeros. For example, "ID: 12 456" yields "0120456", which
                // parses to 120456.
                bool Is_haveSerial = Int32.TryParse(ss.Substring(ss.IndexOf("ID") + 3, ss.Length - ss.IndexOf("ID") - 3).Replace(' ','0'), out seriesnumber);
                if (!Is_haveSerial)
                {
                    // If parsing fails, a fixed number is stored and -6 is added; the 11-character
                    // layout stores a different fixed number.
                    seriesnumber = 1234567;
                    ReturnCodeList.Add(-6);
                }
            }
            else if (stationid == 2)
            {
                string ss = System.Text.Encoding.ASCII.GetString(buffer, 179, 11);
                bool Is_haveSerial = Int32.TryParse(ss.Substring(ss.IndexOf("ID") + 3, ss.Length - ss.IndexOf("ID") - 3).Replace(' ', '0'), out seriesnumber);
                if (!Is_haveSerial)
                {
                    seriesnumber = 12345678;
                    ReturnCodeList.Add(-6);
                }
            }
            this.obsfileheader.RoverID = seriesnumber.ToString();
            double truantiH=0;
            bool isSucceed;
            // Whether the antenna has data decides which receiver method converts the measured
            // height and height type into trueAntiHeight. A false result from either method adds
            // code 1, and truantiH keeps whatever the call wrote.
            if (this.obsfileheader.ant.isHaveAntaData)
            {
                isSucceed = this.obsfileheader.rover.GetBottomHeight(this.obsfileheader.AntHType, this.obsfileheader.AntiHeight, out truantiH);
                if (!isSucceed)
                {
                    ReturnCodeList.Add(1);
                }
            }
            else
            {
                isSucceed = this.obsfileheader.rover.GetTruePRPHeight(this.obsfileheader.AntHType, this.obsfileheader.AntiHeight, out truantiH);
                if (!isSucceed)
                {
                    ReturnCodeList.Add(1);
                }
            }
            this.obsfileheader.trueAntiHeight = truantiH;

            // These eight slots are switched on for every file; slots 6, 9 and 12 are added after
            // the scan only if Cmp observations carry P5 or L5.
            this.obsfileheader.GPSObsType[0] = 1;
            this.obsfileheader.GPSObsType[4] = 1;
            this.obsfileheader.GPSObsType[2] = 1;
            this.obsfileheader.GPSObsType[5] = 1;
            this.obsfileheader.GPSObsType[7] = 1;
            this.obsfileheader.GPSObsType[8] = 1;
            this.obsfileheader.GPSObsType[10] = 1;
            this.obsfileheader.GPSObsType[11] = 1;



            GPSData.GPStime lastepoch;
            double tEpoch;

            // The decoder keeps state between DecodeStream calls. After each call its finished
            // flags say which getters have new data to merge.
            Code.EvreNorDecoder newHD = new Code.EvreNorDecoder();
            int nchars = 0;
            bool isfirst = true;
            this.obsfileheader.EpochNum = 0;
            double mininter = Double.MaxValue;
            lastepoch = new GPSData.GPStime();
            int numpos = 0;
            double lo = 0;
            double la = 0;
            double hi = 0;
            // Decoding starts again at offset zero, so the header block is also fed to the
            // decoder.
            BReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            do
            {
                // The loop ends only after Read returns 0, so DecodeStream is called once more
                // with a count of zero before the loop exits.
                nchars = BReader.Read(buffer, 0, 2000);

                newHD.DecodeStream(buffer, 0, nchars);
                // Each decoded position adds its three components to running sums and increments
                // numpos. These means are used only if the header position was rejected.
                if (newHD._bIs_POSBLHFinished)
                {
                    List<double[]> list = newHD.GetStationBLH();
                    for (i = 0; i < list.Count; ++i)
                    {
                        lo += list[i][0];
                        la += list[i][1];
                        hi += list[i][2];
                        numpos++;
                    }
                }
                if (newHD._bIs_1004Finished)
                {
                    GPSData.EpochObserv[] datas = newHD.GetGNSSEpochdatas();
                    for (i = 0; i < datas.Length; ++i)
                    {
                        // The first epoch sets both startTime and endTime and is accepted without
                        // a gap check.
                        if (isfirst)
                        {
                            this.obsfileheader.startTime = datas[i].EpochTime.Clone();
                            this.obsfileheader.endTime = datas[i].EpochTime.Clone();
                            isfirst = false;
                        }
                        else
                        {
                            // An epoch that is not later than the last accepted one is dropped,
                            // and lastepoch is not moved, so the next epoch is measured against
                            // the last accepted one. Epochs at 10, 11, 11, 9 and 12 give accepted
                            // epochs 10, 11 and 12 with a smallest gap of 1.
                            tEpoch = datas[i].EpochTime - lastepoch;
                            if (tEpoch <= 0)
                            {
                                continue;
                            }
                            this.obsfileheader.endTime = datas[i].EpochTime.Clone();
                            if (tEpoch < mininter)
                            {
                                mininter = tEpoch;
                            }
                        }
                        GNSSOdatas.Add(datas[i]);
                        lastepoch = datas[i].EpochTime.Clone();
                    }
                }
                if (newHD._bIs_1019Finished)
                {
                    GPSData.NavData[] eph = newHD.GetGPSNdatas();
                    for (i = 0; i < eph.Length; ++i)
                    {
                        bool isExist = false;
                        for (j = 0; j < broadcastEphemeris.Count; j++)
                        {
                            // Records are keyed by reference time and PRN. A match is overwritten
                            // in place, so the list keeps its length and order. Only new records
                            // change the header weeks: NavStartWeek takes the first added week
                            // while it is still 0, and NavEndWeek takes the week of the most
                            // recently added record, following arrival order rather than the
                            // largest week.
                            if ((broadcastEphemeris[j].referenceTime.Equals(eph[i].referenceTime)) && (broadcastEphemeris[j].ulPRN == eph[i].ulPRN))
                            {
                                isExist = true;
                                broadcastEphemeris[j] = eph[i];
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            broadcastEphemeris.Add(eph[i]);
                            if (this.obsfileheader.NavStartWeek == 0)
                            {
                                this.obsfileheader.NavStartWeek = eph[i].referenceTime.Week;
                            }
                            this.obsfileheader.NavEndWeek = eph[i].referenceTime.Week;
                        }
                    }
                }
                if (newHD._bIs_1020Finished)
                {
                    GPSData.GLONav[] gfephs = newHD.GetGLONdatas();
                    for (i = 0; i < gfephs.Length; ++i)
                    {
                        bool isExist = false;
                        for (j = 0; j < GLOEphemeris.Count; j++)
                        {
                            // GLO records use the same key with prn, but they leave the weeks
                            // alone. Instead, each newly added record with more than 8 leap
                            // seconds overwrites UTCLeap.
                            if ((GLOEphemeris[j].referenceTime.Equals(gfephs[i].referenceTime)) && (GLOEphemeris[j].prn == gfephs[i].prn))
                            {
                                isExist = true;
                                GLOEphemeris[j] = gfephs[i];
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            GLOEphemeris.Add(gfephs[i]);
                            if (gfephs[i].leapseconds > 8)
                            {
                                this.ProDoc.ProInfo.UTCLeap = gfephs[i].leapseconds;
                            }
                        }
                    }
                }
                if (newHD._bIs_1021Finished)
                {
                    GPSData.CMPNav[] gfephs = newHD.GetCMPNdatas();
                    for (i = 0; i < gfephs.Length; ++i)
                    {
                        bool isExist = false;
                        for (j = 0; j < CMPEphemeris.Count; j++)
                        {
                            // Cmp records, and GAL records below, write to the same NavStartWeek
                            // and NavEndWeek as NavData. The start week therefore comes from
                            // whichever list first adds a record while it is 0, and the end week
                            // from whichever list added last.
                            if ((CMPEphemeris[j].referenceTime.Equals(gfephs[i].referenceTime)) && (CMPEphemeris[j].ulPRN == gfephs[i].ulPRN))
                            {
                                isExist = true;
                                CMPEphemeris[j] = gfephs[i];
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            CMPEphemeris.Add(gfephs[i]);
                            if (this.obsfileheader.NavStartWeek == 0)
                            {
                                this.obsfileheader.NavStartWeek = gfephs[i].referenceTime.Week;
                            }
                            this.obsfileheader.NavEndWeek = gfephs[i].referenceTime.Week;
                        }
                    }
                }
                if (newHD._bIs_1122Finished)
                {
                    GPSData.GALNav[] galephs = newHD.GetGALNdatas();
                    for (i = 0; i < galephs.Length; ++i)
                    {
                        bool isExist = false;
                        for (j = 0; j < GALEphemeris.Count; j++)
                        {
                            if ((GALEphemeris[j].referenceTime.Equals(galephs[i].referenceTime)) && (GALEphemeris[j].ulPRN == galephs[i].ulPRN))
                            {
                                isExist = true;
                                GALEphemeris[j] = galephs[i];
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            GALEphemeris.Add(galephs[i]);
                            if (this.obsfileheader.NavStartWeek == 0)
                            {
                                this.obsfileheader.NavStartWeek = galephs[i].referenceTime.Week;
                            }
                            this.obsfileheader.NavEndWeek = galephs[i].referenceTime.Week;
                        }
                    }
                }
                if (newHD._bIs_ION_Finished)
                {
                    // Only the first record of each batch is used. A batch in a later chunk
                    // overwrites all eight coefficients and may overwrite the leap count.
                    Code.NFileHeader[] ID = newHD.GetIONdatas();
                    if (ID.Length > 0)
                    {
                        this.obsfileheader.IsHaveIonParameters = true;
                        Code.NFileHeader h = ID[0];
                        this.obsfileheader.IonoAlpha[0] = h.A0;
                        this.obsfileheader.IonoAlpha[1] = h.A1;
                        this.obsfileheader.IonoAlpha[2] = h.A2;
                        this.obsfileheader.IonoAlpha[3] = h.A3;
                        this.obsfileheader.IonoBeta[0] = h.B0;
                        this.obsfileheader.IonoBeta[1] = h.B1;
                        this.obsfileheader.IonoBeta[2] = h.B2;
                        this.obsfileheader.IonoBeta[3] = h.B3;
                        if (ID[0].LeapSeconds > 8)
                        {
                            this.ProDoc.ProInfo.UTCLeap = (int)ID[0].LeapSeconds;
                        }
                    }
                }
            }
            while (nchars > 0);

            // The header position values are reset here, so the fallback below uses only the means
            // of the decoded positions, or zeros if none were decoded.
            latitude = 0;
            longitude = 0;
            height = 0;
            if (numpos != 0)
            {
                latitude = lo / numpos;
                longitude = la / numpos;
                height = hi / numpos;               
            }
            int S6Exist = 0;
            int S7Exist = 0;
            // Every accepted epoch's Cmp observations are checked. A nonzero P5 or L5 on any
            // satellite sets the matching flag, which only ever holds 0 or 1.
            for (i = 0; i < GNSSOdatas.Count; ++i)
            {
                GPSData.CmpOneObserv cmpsobv = GNSSOdatas[i].Cmp;
                for (j = 0; j < cmpsobv.CmpObsevN.Length; j++)
                {
                    if (Math.Abs(cmpsobv.CmpObsevN[j].P5) > 1e-20)
                    {
                        S6Exist = 1 | S6Exist;
                    }
                    if (Math.Abs(cmpsobv.CmpObsevN[j].L5) > 1e-20)
                    {
                        S7Exist = 1 | S7Exist;
                    }
                }
            }
            if (S6Exist == 1 || S7Exist == 1)
            {
                this.obsfileheader.GPSObsType[6] = 1;
                this.obsfileheader.GPSObsType[9] = 1;
                this.obsfileheader.GPSObsType[12] = 1;
            }
            // The fallback is tried only when the header position failed, using the same range and
            // all-zero tests. With no decoded positions the zeros fail the test, and code 2 is
            // added when neither source gave a usable position.
            if (!isxyzh)
            {
                //检测坐标是否错误
                isxyzh = true;
                if (Math.Abs(latitude) > Math.PI / 2.0 || Math.Abs(longitude) > Math.PI || Math.Abs(height) > 20000.0)
                {
                    isxyzh = false;
                }
                else if (Math.Abs(latitude) < 1E-20 && Math.Abs(longitude) < 1E-20 && Math.Abs(height) < 1E-20)
                {
                    isxyzh = false;
                }
                if (isxyzh == true)
                {
                    obsfileheader.ApproxPos = new Position.GeoPosition(latitude, longitude, height).ConvertToSpatialPosition();
                }
            }
            if (!isxyzh)
            {
                ReturnCodeList.Add(2);
            }


            // Copied only after every leap-second source has been read, so this is the final
            // count.
            this.OFileHeader.UTCLeap = this.ProDoc.ProInfo.UTCLeap;

            // Only when the final count is above 8 does each epoch get a Glo.tk computed from its
            // time and the leap count, plus a cloned Cmp.Gpstime. Otherwise the epochs are left as
            // the decoder produced them.
            for (i = 0; i < GNSSOdatas.Count; i++)
            {
                if (this.ProDoc.ProInfo.UTCLeap > 8)
                {
                    GNSSOdatas[i].Glo.tk = GPSData.Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, this.ProDoc.ProInfo.UTCLeap);
                    GNSSOdatas[i].Cmp.Gpstime = GNSSOdatas[i].EpochTime.Clone();
                }
            }

            // The smallest accepted gap is rounded to two decimals: 0.99996 gives 1.0, and 0.2049
            // gives 20.49, rounded to 20, which gives 0.2. With fewer than two accepted epochs
            // mininter stays Double.MaxValue, the product overflows to infinity, and Internal
            // becomes infinite.
            this.obsfileheader.Internal = Math.Round(mininter * 100) / 100;
            this.obsfileheader.EpochNum = GNSSOdatas.Count;
            if (this.obsfileheader.EpochNum < 2)
            {
                ReturnCodeList.Add(3);
            }
            // The span check scales with the interval. With Internal 1, code 11 is added once
            // endTime minus startTime exceeds 129600; with 0.2 the limit is 25920. An infinite
            // Internal never triggers it.
            if (this.obsfileheader.endTime - this.obsfileheader.startTime > 129600 * this.obsfileheader.Internal)
            {
                ReturnCodeList.Add(11);
            }
            return ReturnCodeList;
        }
        /// <summary>
        /// Same scan as iScanEvreNor, with the same header layout, status codes and merge rules,
        /// but the stream is decoded by BeidouDecoder.
        /// </summary>
        private List<int> iScanBeidou(BinaryReader BReader, ref List<GPSData.EpochObserv> GNSSOdatas, ref List<GPSData.NavData> broadcastEphemeris, ref List<GPSData.GLONav> GLOEphemeris, ref List<GPSData.CMPNav> CMPEphemeris, ref List<GPSData.GALNav> GALEphemeris)
        {
            // Uses the same local layout as the other method: shared loop indices, a status list,
            // and one 2048-byte buffer reused for the header and for every chunk.
            int i;
            int j;
            List<int> ReturnCodeList = new List<int>();
            byte[] buffer = new byte[2048];
            BReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            // The header block is the first 256 bytes from offset zero; the stream is rewound
            // again before decoding.
            BReader.Read(buffer, 0, 256);

            int stationid = 1;
            // As above, only the ASCII digit 2 at byte 23 selects the 11-character serial field.
            string sss = System.Text.Encoding.ASCII.GetString(buffer, 23, 1);
            int stationid2 = 0;
            if (Int32.TryParse(sss, out stationid2))
            {
                if (stationid2 == 2)
                {
                    stationid = 2;
                }
            }

            //General
            ///数据记录日期，文件起始观测时间
            byte day = buffer[70];
            byte month = buffer[71];
            UInt16 year = BitConverter.ToUInt16(buffer, 72);
            if (day <= 0 || day > 31
                || month <= 0 || month > 12
                || year < 1980 || year > 2100)
            {
                year = 1980;
                month = 1;
                day = 6;
            }
            // The "Date:" test guards the parse, and failing it returns -4 with nothing written.
            string sepoch0 = System.Text.Encoding.ASCII.GetString(buffer, 49, 15);
            int iepoch0 = sepoch0.IndexOf("Date:");
            if (iepoch0 < 0)
            {
                ReturnCodeList.Add(-4);
                return ReturnCodeList;
            }
            this.obsfileheader.quadatiaTime = new GPSData.GPStime(DateTime.Parse(sepoch0.Substring(5, 10)));

            ///测站点名
            string MarkerName = System.Text.Encoding.ASCII.GetString(buffer, 75, 11);
            if (MarkerName.IndexOf("Pt:") == 0)
            {
                this.obsfileheader.MarkerName = MarkerName.Substring(3, 8).Trim().Replace("\0", "");
            }
            if (this.obsfileheader.MarkerName == "")
            {
                ReturnCodeList.Add(-1);
            }

            //Position
            bool isxyzh = true;
            // Same 8-, 8- and 4-byte reads at 90, 98 and 106, tested against radian and height
            // bounds.
            double latitude = BitConverter.ToDouble(buffer, 90);
            double longitude = BitConverter.ToDouble(buffer, 98);
            double height = BitConverter.ToSingle(buffer, 106);
            //检测坐标是否错误
            if (Math.Abs(latitude) > Math.PI / 2.0 || Math.Abs(longitude) > Math.PI || Math.Abs(height) > 20000.0)
            {
                isxyzh = false;
            }
            else if (Math.Abs(latitude) < 1E-20 && Math.Abs(longitude) < 1E-20 && Math.Abs(height) < 1E-20)
            {
                isxyzh = false;
            }
            if (isxyzh == true)
            {
                obsfileheader.ApproxPos = new Position.GeoPosition(latitude, longitude, height).ConvertToSpatialPosition();
            }
            // This integer-scaled value holds only until the measured interval replaces it.
            obsfileheader.Internal = BitConverter.ToUInt16(buffer, 110) / 1000;

            // Antenna

            int user_utc_leap = (int)buffer[112];
            if (user_utc_leap > 8)
            {
                this.ProDoc.ProInfo.UTCLeap = user_utc_leap;
            }

            if (buffer[129] == 0)
            {
                this.obsfileheader.AntHType = 1;                   //0：上沿   1:垂直高
            }
            else
            {
                this.obsfileheader.AntHType = 0;
            }
            // Thousandths again: an unsigned height and two signed offsets, each divided by 1000.
            this.obsfileheader.AntiHeight = (double)(BitConverter.ToUInt16(buffer, 130));  //单位转为m
            this.obsfileheader.AntiHeight /= 1000.0;
            this.obsfileheader.deltaE = (double)BitConverter.ToInt32(buffer, 132) / 1000.0;
            this.obsfileheader.deltaN = (double)BitConverter.ToInt32(buffer, 136) / 1000.0;
            string strAntType = System.Text.Encoding.ASCII.GetString(buffer, 140, 20).Trim().Replace("\0", "");
            if (strAntType != "")
            {
                obsfileheader.ant = new AntennaAndReceiver.Antenna(strAntType);
            }
            string strReverT = System.Text.Encoding.ASCII.GetString(buffer, 160, 12);
            if (strReverT.Contains("[HD188S]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HD5800", "", "HD5800");
            }
            else if (strReverT.Contains("[HDV8SS]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V8", "", "V8");
            }
            else if (strReverT.Contains("[HDV9SS]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V9", "", "V9");
            }
            else if (strReverT.Contains("[HDV30S]") || strReverT.Contains("[HDV31S]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V30", "", "V30");
            }
            else if (strReverT.Contains("[iRTK]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("iRTK", "", "iRTK");
            }
            else if (strReverT.Contains("[HDH32G]") || strReverT.Contains("[HDH32S]"))
            {
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver("HDH32", "", "HDH32");
            }
            else
            {
                string sSSSS = "unknown";
                int first = strReverT.IndexOf("["), last = strReverT.IndexOf("]");
                // The bracket fallback needs at least one character between '[' and ']', or the
                // name stays "unknown".
                if (first >= 0 && last > first + 1)
                {
                    sSSSS = strReverT.Substring(first + 1, last - first - 1);
                }
                this.obsfileheader.rover = new AntennaAndReceiver.Receiver(sSSSS, "", sSSSS);
            }
            // The tag and agency fields are skipped when their first byte is 255 and copied only
            // up to a NUL that is not in first place.
            if (buffer[224] != 255)
            {
                string stdTag = System.Text.Encoding.ASCII.GetString(buffer, 224, 8);
                int lastpos = stdTag.IndexOf("\0");
                if (lastpos > 0)
                {
                    this.obsfileheader.rover.Comment = stdTag.Substring(0, lastpos);
                }
            }
            if (buffer[232] != 255)
            {
                string userID = System.Text.Encoding.ASCII.GetString(buffer, 232, 20);
                int lastpos = userID.IndexOf("\0");
                if (lastpos > 0)
                {
                    this.obsfileheader.agency = userID.Substring(0, lastpos);
                }
            }
            // Any antenna still untyped at this point is built from the receiver comment.
            if (strAntType == "" || strAntType.ToLower() == "unknown")
            {
                this.obsfileheader.ant = new AntennaAndReceiver.Antenna(this.obsfileheader.rover.Comment);
            }

            BReader.BaseStream.Seek(150, System.IO.SeekOrigin.Begin);
            int seriesnumber = 0;
            if (stationid == 1)
            {
                string ss = System.Text.Encoding.ASCII.GetString(buffer, 179, 10);
                // Serial text starts three characters after "ID", and spaces become zeros before
                // Int32.TryParse.
                bool Is_haveSerial = Int32.TryParse(ss.Substring(ss.IndexOf("ID") + 3, ss.Length - ss.IndexOf("ID") - 3).Replace(' ', '0'), out seriesnumber);
                if (!Is_haveSerial)
                {
                    seriesnumber = 1234567;
                    ReturnCodeList.Add(-6);
                }
            }
            else if (stationid == 2)
            {
                string ss = System.Text.Encoding.ASCII.GetString(buffer, 179, 11);
                bool Is_haveSerial = Int32.TryParse(ss.Substring(ss.IndexOf("ID") + 3, ss.Length - ss.IndexOf("ID") - 3).Replace(' ', '0'), out seriesnumber);
                if (!Is_haveSerial)
                {
                    seriesnumber = 12345678;
                    ReturnCodeList.Add(-6);
                }
            }
            this.obsfileheader.RoverID = seriesnumber.ToString();
            double truantiH;
            bool isSucceed;
            // A false return from either height conversion adds code 1, and the value written is
            // stored in trueAntiHeight either way.
            if (this.obsfileheader.ant.isHaveAntaData)
            {
                isSucceed = this.obsfileheader.rover.GetBottomHeight(this.obsfileheader.AntHType, this.obsfileheader.AntiHeight, out truantiH);
                if (!isSucceed)
                {
                    ReturnCodeList.Add(1);
                }
            }
            else
            {
                isSucceed = this.obsfileheader.rover.GetTruePRPHeight(this.obsfileheader.AntHType, this.obsfileheader.AntiHeight, out truantiH);
                if (!isSucceed)
                {
                    ReturnCodeList.Add(1);
                }
            }
            this.obsfileheader.trueAntiHeight = truantiH;

            // The fixed slots switched on here match those of the other method; slots 6, 9 and 12
            // depend on the scan.
            this.obsfileheader.GPSObsType[0] = 1;
            this.obsfileheader.GPSObsType[4] = 1;
            this.obsfileheader.GPSObsType[2] = 1;
            this.obsfileheader.GPSObsType[5] = 1;
            this.obsfileheader.GPSObsType[7] = 1;
            this.obsfileheader.GPSObsType[8] = 1;
            this.obsfileheader.GPSObsType[10] = 1;
            this.obsfileheader.GPSObsType[11] = 1;

            GPSData.GPStime lastepoch;
            double tEpoch;

            // BeidouDecoder is driven through the same sequence of DecodeStream, flag check and
            // getter after every chunk.
            Code.BeidouDecoder newHD = new Code.BeidouDecoder();
            int nchars = 0;
            bool isfirst = true;
            this.obsfileheader.EpochNum = 0;
            double mininter = Double.MaxValue;
            lastepoch = new GPSData.GPStime();
            int numpos = 0;
            double lo = 0;
            double la = 0;
            double hi = 0;
            BReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            do
            {
                // Reads continue until Read returns 0, including a last decode call with zero
                // bytes.
                nchars = BReader.Read(buffer, 0, 2000);

                newHD.DecodeStream(buffer, 0, nchars);
                if (newHD._bIs_POSBLHFinished)
                {
                    List<double[]> list = newHD.GetStationBLH();
                    for (i = 0; i < list.Count; ++i)
                    {
                        lo += list[i][0];
                        la += list[i][1];
                        hi += list[i][2];
                        numpos++;
                    }
                }
                if (newHD._bIs_1004Finished)
                {
                    GPSData.EpochObserv[] datas = newHD.GetGNSSEpochdatas();
                    for (i = 0; i < datas.Length; ++i)
                    {
                        if (isfirst)
                        {
                            this.obsfileheader.startTime = datas[i].EpochTime.Clone();
                            this.obsfileheader.endTime = datas[i].EpochTime.Clone();
                            isfirst = false;
                        }
                        else
                        {
                            // Epochs not later than the last accepted one are skipped without
                            // moving lastepoch, so they do not shrink mininter.
                            tEpoch = datas[i].EpochTime - lastepoch;
                            if (tEpoch <= 0)
                            {
                                continue;
                            }
                            this.obsfileheader.endTime = datas[i].EpochTime.Clone();
                            if (tEpoch < mininter)
                            {
                                mininter = tEpoch;
                            }
                        }
                        GNSSOdatas.Add(datas[i]);
                        lastepoch = datas[i].EpochTime.Clone();
                    }
                }
                if (newHD._bIs_1019Finished)
                {
                    GPSData.NavData[] eph = newHD.GetGPSNdatas();
                    for (i = 0; i < eph.Length; ++i)
                    {
                        bool isExist = false;
                        for (j = 0; j < broadcastEphemeris.Count; j++)
                        {
                            // Matching reference time and PRN overwrite in place; only newly added
                            // records move the shared week fields.
                            if ((broadcastEphemeris[j].referenceTime.Equals(eph[i].referenceTime)) && (broadcastEphemeris[j].ulPRN == eph[i].ulPRN))
                            {
                                isExist = true;
                                broadcastEphemeris[j] = eph[i];
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            broadcastEphemeris.Add(eph[i]);
                            if (this.obsfileheader.NavStartWeek == 0)
                            {
                                this.obsfileheader.NavStartWeek = eph[i].referenceTime.Week;
                            }
                            this.obsfileheader.NavEndWeek = eph[i].referenceTime.Week;
                        }
                    }
                }
                if (newHD._bIs_1020Finished)
                {
                    GPSData.GLONav[] gfephs = newHD.GetGLONdatas();
                    for (i = 0; i < gfephs.Length; ++i)
                    {
                        bool isExist = false;
                        for (j = 0; j < GLOEphemeris.Count; j++)
                        {
                            if ((GLOEphemeris[j].referenceTime.Equals(gfephs[i].referenceTime)) && (GLOEphemeris[j].prn == gfephs[i].prn))
                            {
                                isExist = true;
                                GLOEphemeris[j] = gfephs[i];
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            GLOEphemeris.Add(gfephs[i]);
                            // A GLO record changes the leap count only when it is newly added and
                            // its value is above 8.
                            if (gfephs[i].leapseconds > 8)
                            {
                                this.ProDoc.ProInfo.UTCLeap = gfephs[i].leapseconds;
                            }
                        }
                    }
                }
                if (newHD._bIs_1021Finished)
                {
                    GPSData.CMPNav[] gfephs = newHD.GetCMPNdatas();
                    for (i = 0; i < gfephs.Length; ++i)
                    {
                        bool isExist = false;
                        for (j = 0; j < CMPEphemeris.Count; j++)
                        {
                            if ((CMPEphemeris[j].referenceTime.Equals(gfephs[i].referenceTime)) && (CMPEphemeris[j].ulPRN == gfephs[i].ulPRN))
                            {
                                isExist = true;
                                CMPEphemeris[j] = gfephs[i];
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            CMPEphemeris.Add(gfephs[i]);
                            // NavStartWeek is set only while it is 0, so whichever list adds first
                            // fixes it.
                            if (this.obsfileheader.NavStartWeek == 0)
                            {
                                this.obsfileheader.NavStartWeek = gfephs[i].referenceTime.Week;
                            }
                            this.obsfileheader.NavEndWeek = gfephs[i].referenceTime.Week;
                        }
                    }
                }
                if (newHD._bIs_1122Finished)
                {
                    GPSData.GALNav[] galephs = newHD.GetGALNdatas();
                    for (i = 0; i < galephs.Length; ++i)
                    {
                        bool isExist = false;
                        for (j = 0; j < GALEphemeris.Count; j++)
                        {
                            if ((GALEphemeris[j].referenceTime.Equals(galephs[i].referenceTime)) && (GALEphemeris[j].ulPRN == galephs[i].ulPRN))
                            {
                                isExist = true;
                                GALEphemeris[j] = galephs[i];
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            GALEphemeris.Add(galephs[i]);
                            if (this.obsfileheader.NavStartWeek == 0)
                            {
                                this.obsfileheader.NavStartWeek = galephs[i].referenceTime.Week;
                            }
                            this.obsfileheader.NavEndWeek = galephs[i].referenceTime.Week;
                        }
                    }
                }
                if (newHD._bIs_ION_Finished)
                {
                    // Only element 0 of each ionosphere batch sets the coefficients and, when
                    // above 8, the leap count.
                    Code.NFileHeader[] ID = newHD.GetIONdatas();
                    if (ID.Length > 0)
                    {
                        this.obsfileheader.IsHaveIonParameters = true;
                        Code.NFileHeader h = ID[0];
                        this.obsfileheader.IonoAlpha[0] = h.A0;
                        this.obsfileheader.IonoAlpha[1] = h.A1;
                        this.obsfileheader.IonoAlpha[2] = h.A2;
                        this.obsfileheader.IonoAlpha[3] = h.A3;
                        this.obsfileheader.IonoBeta[0] = h.B0;
                        this.obsfileheader.IonoBeta[1] = h.B1;
                        this.obsfileheader.IonoBeta[2] = h.B2;
                        this.obsfileheader.IonoBeta[3] = h.B3;
                        if (ID[0].LeapSeconds > 8)
                        {
                            this.ProDoc.ProInfo.UTCLeap = (int)ID[0].LeapSeconds;
                        }
                    }
                }
            }
            while (nchars > 0);

            latitude = 0;
            longitude = 0;
            height = 0;
            if (numpos != 0)
            {
                latitude = lo / numpos;
                longitude = la / numpos;
                height = hi / numpos;
            }
            int S6Exist = 0;
            int S7Exist = 0;
            // The P5 and L5 presence flags are computed over all accepted epochs after decoding
            // ends.
            for (i = 0; i < GNSSOdatas.Count; ++i)
            {
                GPSData.CmpOneObserv cmpsobv = GNSSOdatas[i].Cmp;
                for (j = 0; j < cmpsobv.CmpObsevN.Length; j++)
                {
                    if (Math.Abs(cmpsobv.CmpObsevN[j].P5) > 1e-20)
                    {
                        S6Exist = 1 | S6Exist;
                    }
                    if (Math.Abs(cmpsobv.CmpObsevN[j].L5) > 1e-20)
                    {
                        S7Exist = 1 | S7Exist;
                    }
                }
            }
            if (S6Exist == 1 || S7Exist == 1)
            {
                this.obsfileheader.GPSObsType[6] = 1;
                this.obsfileheader.GPSObsType[9] = 1;
                this.obsfileheader.GPSObsType[12] = 1;
            }
            // Averaged decoded positions are used only if the header one failed, and code 2
            // follows when both fail.
            if (!isxyzh)
            {
                //检测坐标是否错误
                isxyzh = true;
                if (Math.Abs(latitude) > Math.PI / 2.0 || Math.Abs(longitude) > Math.PI || Math.Abs(height) > 20000.0)
                {
                    isxyzh = false;
                }
                else if (Math.Abs(latitude) < 1E-20 && Math.Abs(longitude) < 1E-20 && Math.Abs(height) < 1E-20)
                {
                    isxyzh = false;
                }
                if (isxyzh == true)
                {
                    obsfileheader.ApproxPos = new Position.GeoPosition(latitude, longitude, height).ConvertToSpatialPosition();
                }
            }
            if (!isxyzh)
            {
                ReturnCodeList.Add(2);
            }
            
            // OFileHeader receives the leap count only after every source has had its turn.
            this.OFileHeader.UTCLeap = this.ProDoc.ProInfo.UTCLeap;

            for (i = 0; i < GNSSOdatas.Count; i++)
            {
                if (this.ProDoc.ProInfo.UTCLeap > 8)
                {
                    GNSSOdatas[i].Glo.tk = GPSData.Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, this.ProDoc.ProInfo.UTCLeap);
                    GNSSOdatas[i].Cmp.Gpstime = GNSSOdatas[i].EpochTime.Clone();
                }
            }
            // Rounded to hundredths, and infinite when fewer than two epochs were accepted.
            this.obsfileheader.Internal = Math.Round(mininter * 100) / 100;
            this.obsfileheader.EpochNum = GNSSOdatas.Count;
            if (this.obsfileheader.EpochNum < 2)
            {
                ReturnCodeList.Add(3);
            }
            // The limit is 129600 times the interval, so it is never reached when the interval is
            // infinite.
            if (this.obsfileheader.endTime - this.obsfileheader.startTime > 129600 * this.obsfileheader.Internal)
            {
                ReturnCodeList.Add(11);
            }
            return ReturnCodeList;
        }
        
    }
}
