/*
 * Reads two binary GNSS receiver formats: one is decoded by CSIDecode and the other by
 * MagellenDecoder. Each scan fills the shared obsfileheader and the caller's epoch and ephemeris
 * lists, and returns a list of integer problem codes. Each scanner first parses a fixed-size
 * header block (512 bytes for CSI, 256 for Astech) for date, antenna height, receiver model, rover
 * ID and approximate position. It then feeds the rest of the stream to its decoder in fixed-size
 * chunks until Read returns 0, pulling finished records whenever a decoder completion flag is set.
 * Epochs are kept only while their time increases, and ephemerides are de-duplicated by reference
 * time and satellite number; both scans end by deriving the sampling interval and epoch count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Code;
using GPSData;
using Position;

namespace PostProcess
{
  public    partial class ObsFile
    {
        /// <summary>
        /// 扫描卡尔萨松格式的结果
        /// </summary>
        /// <param name="BReader">二进制文件流</param>
        /// <param name="GNSSOdatas">历元观测数据链表</param>
        /// <param name="broadcastEphemeris">星历数据链表</param>
        /// <param name="GLOEphemeris">广播星历数据链表</param>
        /// <returns>返回扫描出的问题链表</returns>
        private List<int> iScanCSI(BinaryReader BReader, ref List<EpochObserv> GNSSOdatas, 
            ref List<NavData> broadcastEphemeris,ref List<GLONav> GLOEphemeris)
        {
            
            // Problem codes accumulate here and none of them stops this scan: -1 for an empty
            // marker name, -6 for an unreadable rover ID, 1 for a height conversion failure, 2 for
            // an implausible position and 3 for fewer than two epochs. An empty list means none of
            // these checks failed.
            List<int> ErrorList=new List<int>();

            // The same buffer holds the header first and is then overwritten by each 500-byte data
            // chunk, so every header field has to be read before the data loop starts.
            byte[] BytesAgency = new byte[512];
            BReader.BaseStream.Seek(0, SeekOrigin.Begin);
            BReader.Read(BytesAgency, 0, 512);
            // VP selects the rover ID field width below: the ASCII character at byte 23 being '2'
            // selects the 11-character field; anything else, including a non-digit, keeps the
            // 10-character field.
            int VP = 1;
            string strChar = System.Text.Encoding.ASCII.GetString(BytesAgency, 23, 1);
            int iVP = 0;
            if (int.TryParse(strChar, out iVP) && iVP == 2)
            {
                VP = 2;
            }
            // Bytes 70 and 71 are single bytes and the year is a UInt16 at 72 in the machine's
            // byte order.
            byte month = BytesAgency[70];
            byte day = BytesAgency[71];
            UInt16 year = BitConverter.ToUInt16(BytesAgency, 72);
            // The whole date falls back to fixed values when the first byte is outside 1..31, the
            // second outside 1..12 or the year outside 1980..2100, so a damaged header still
            // yields a GPStime instead of failing.
            if (month <= 0 || month > 31 || day <= 0 || day > 12 || year < 1980 || year > 2100)
            {
                year = 1980;
                day = 1;
                month = 6;
            }
            obsfileheader.quadatiaTime = new GPStime(year, day, month, 0, 0, 0);
            // MarkerName is not read from this header, so it must already be set on obsfileheader;
            // otherwise -1 is recorded.
            if (obsfileheader.MarkerName == "")
            {
                ErrorList.Add(-1);
            }

            // The antenna type is up to 20 ASCII bytes, with whitespace trimmed and NULs removed.
            // An empty result leaves ant unchanged here and is handled after the comment field at
            // 224 is read.
            string strRecType = System.Text.Encoding.ASCII.GetString(BytesAgency, 140, 20).Trim().Replace("\0", "");
            if (strRecType != "")
            {
                obsfileheader.ant = new AntennaAndReceiver.Antenna(strRecType);
            }
            // The height is stored in millimetres as an unsigned 16-bit value and converted to
            // metres, e.g. 1500 becomes 1.5, which limits it to 0..65.535 m.
            obsfileheader.AntiHeight = BitConverter.ToUInt16(BytesAgency, 130);
            obsfileheader.AntiHeight /= 1000.0;
            obsfileheader.AntHType = 1;

            // The 12 bytes at 160 hold a bracketed model tag. Known tags are tested in order and
            // the first match fixes the receiver description.
            string comment = System.Text.Encoding.ASCII.GetString(BytesAgency, 160, 12);
            if (comment.Contains("[HD8200]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD8200 Internal Antenna", "", "HD8200");
            }
            else if (comment.Contains("[HD8201]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD8200 Internal Antenna", "", "HD8200B");
            }
            else if (comment.Contains("[8200S0]"))//2016.8.11
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD8200E","", "HD8200E");
            }
            else if (comment.Contains("[HD8200X]") || comment.Contains("[HD8300]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD8200X", "", "HD8200X");
            }
            else if (comment.Contains("[AT1200]")) //2016.12.6
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("AT1200", "", "AT1200");
            }
            else
            {
                string a = "unknown";        //当没有发现标志符时，通过观测文件中[]中的内容，获取型号。当没有则为unknown
                int n1 = comment.IndexOf("[");
                int n2 = comment.IndexOf("]");
                // The bracket contents are used only if '[' comes before ']' with at least one
                // character between them: "ab[XY12]" gives "XY12", while "[]" or a missing bracket
                // keeps "unknown".
                if (n1 >= 0 && n2 > n1 + 1)
                {
                    a = comment.Substring(n1 + 1, n2 - n1 - 1);
                }
                obsfileheader.rover = new AntennaAndReceiver.Receiver(a, "", a);

            }

            // A first byte of 255 marks the field as absent. Otherwise the text before the first
            // NUL becomes rover.Comment; text with no NUL, or starting with one, is ignored
            // because i1 must be above 0.
            if (BytesAgency[224] != 255)
            {
                string strAntiMark = System.Text.Encoding.ASCII.GetString(BytesAgency, 224, 8);
                int i1 = strAntiMark.IndexOf("\0");
                if (i1 > 0)
                {
                    obsfileheader.rover.Comment = strAntiMark.Substring(0, i1);
                }
            }

            // The 20-byte agency field at 232 follows the same 255 and NUL rules.
            if (BytesAgency[232] != 255)
            {
                string str = System.Text.Encoding.ASCII.GetString(BytesAgency, 232, 20);
                int i1 = str.IndexOf("\0");
                if (i1 > 0)
                {
                    obsfileheader.agency = str.Substring(0, i1);
                }
            }

            // When the header named no antenna, or named "unknown" in any letter case, the antenna
            // is built from rover.Comment, which is why this step runs after the field at 224 is
            // read.
            if (strRecType == "" || strRecType.ToLower() == "unknown" )
            {
                obsfileheader.ant = new AntennaAndReceiver.Antenna(obsfileheader.rover.Comment);
            }

            BReader.BaseStream.Seek(150, SeekOrigin.Begin);
            int ID = 0;
            if (VP == 1)
            {
                // The ID is the text starting three characters after "ID", with spaces turned into
                // '0' before parsing. For example, "SN  ID  42" has "ID" at 4, so " 42" becomes
                // "042" and parses as 42. If "ID" is absent, IndexOf gives -1 and the text from
                // index 2 is tried.
                string strID = System.Text.Encoding.ASCII.GetString(BytesAgency, 179, 10);
                bool isID = int.TryParse(strID.Substring(strID.IndexOf("ID") + 3, strID.Length - (strID.IndexOf("ID") + 3)).Replace(' ', '0'), out ID);
                if (!isID)
                {
                    // On failure a fixed seven-digit ID (eight digits in the VP 2 branch) is used
                    // and -6 is recorded, so RoverID always receives a number.
                    ID = 1234567;
                    ErrorList.Add(-6); //Rover Internel information anomaly.
                }
            }

            else if (VP == 2)
            {
                string strID = System.Text.Encoding.ASCII.GetString(BytesAgency, 179, 11);
                bool isID = int.TryParse(strID.Substring(strID.IndexOf("ID") + 3, strID.Length - (strID.IndexOf("ID") + 3)).Replace(' ', '0'), out ID);
                if (!isID)
                {
                    ID = 12345678;
                    ErrorList.Add(-6); //Rover Internel information anomaly.
                }
            }

            obsfileheader.RoverID = ID.ToString();
            double hRR;
            // The height routine depends on whether the antenna object has its own data: without
            // it GetTruePRPHeight runs, with it GetBottomHeight runs. Both receive AntHType and
            // the height in metres, and hRR is stored even when the call reports failure with code
            // 1.
            if (!obsfileheader.ant.isHaveAntaData)
            {
                bool bl = obsfileheader.rover.GetTruePRPHeight(obsfileheader.AntHType,obsfileheader.AntiHeight,out hRR);
                if (!bl)
                {
                    ErrorList.Add(1); //Antenna height anomaly.
                }
            }
            else
            {
                bool bl = obsfileheader.rover.GetBottomHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out hRR);
                if (!bl)
                {
                    ErrorList.Add(1); //Antenna height anomaly.
                }
            }
            obsfileheader.trueAntiHeight = hRR;
      
            // Marks observation-type slots 0, 4 and 7 as present for this format; other slots keep
            // their previous values.
            obsfileheader.GPSObsType[0] = 1;
            obsfileheader.GPSObsType[4] = 1;
            obsfileheader.GPSObsType[7] = 1;


            double dTempB, dTempL, dTempR;
            // With iObsVersion 6010 the stored latitude and longitude are degrees and are
            // converted to radians; otherwise they are used as stored. The height is a 4-byte
            // float at 106 in both cases.
            if (obsfileheader.iObsVersion == 6010)
            {
                dTempB = BitConverter.ToDouble(BytesAgency, 90) * Math.PI / 180;
                dTempL = BitConverter.ToDouble(BytesAgency, 98) * Math.PI / 180;
                dTempR = BitConverter.ToSingle(BytesAgency, 106);
            }
            else
            {
                dTempB = BitConverter.ToDouble(BytesAgency, 90);
                dTempL = BitConverter.ToDouble(BytesAgency, 98);
                dTempR = BitConverter.ToSingle(BytesAgency,106);
            }

            bool dtempe = true;

            // A position is rejected when the latitude exceeds π/2, the longitude exceeds π or the
            // height exceeds 20000 in magnitude, or when all three are effectively zero. A
            // rejected position leaves ApproxPos unchanged and records 2.
            if (Math.Abs(dTempB) > Math.PI/2 || Math.Abs(dTempL) > Math.PI || Math.Abs(dTempR) > 20000)
            {
                dtempe = false;
            }
            else if(Math.Abs(dTempB) < 1e-20 && Math.Abs(dTempL) < 1e-20 && Math.Abs(dTempR) < 1e-20)
            {
                dtempe = false;
            }
            if (dtempe)
            {
 obsfileheader.ApproxPos = new GeoPosition(dTempB, dTempL, dTempR).ConvertToSpatialPosition();
            }
            else
            {
                ErrorList.Add(2);
            }

            // Observation data begins after the 512-byte header and a further 128 + 32 bytes, at
            // offset 672; reading continues sequentially from here.
            BReader.BaseStream.Seek(512 + 128 + 32, SeekOrigin.Begin);

            // The decoder is fed successive chunks of one stream, and its completion flags are
            // inspected after every chunk.
            CSIDecode decode = new CSIDecode();

            int iByteCount = 0;
            bool StartReading = true;
            obsfileheader.EpochNum = 0;

            // minInterval starts at double.MaxValue so the first positive gap between accepted
            // epochs always replaces it.
            double minInterval = double.MaxValue;
            GPStime LastEpochTime = new GPStime();

            do
            {
                // The last chunk may be shorter than 500 bytes, so only iByteCount bytes are
                // parsed. A count of 0 ends the loop after one more pass over the flag checks.
                iByteCount = BReader.Read(BytesAgency, 0, 500);
                decode.ParseByteArray(BytesAgency, 0, iByteCount);
                if (decode._bIs_1004Finished)
                {
                    EpochObserv[] datas = decode.GetGNSSEpochdatas();

                    for (int i1=0;i1<datas.Length ;i1++)
                    {
                        // The first epoch seeds both start and end time and is not compared with
                        // anything.
                        if (StartReading)
                        {
                            obsfileheader.startTime = datas[i1].EpochTime.Clone();
                            obsfileheader.endTime = datas[i1].EpochTime.Clone();

                            StartReading = false;
                        }
                        else
                        {
                            // The gap is measured against the last accepted epoch. For times 10,
                            // 11, 11, 12, the repeated 11 is skipped and never added, and
                            // minInterval ends as 1.
                            double ti=datas[i1].EpochTime - LastEpochTime;
                            if (ti <= 0) 
                            {
                                continue; //End of two navigation times must be large.
                            }
                            obsfileheader.endTime = datas[i1].EpochTime.Clone();

                            if (ti < minInterval)
                            {
                                minInterval = ti;
                            }
                        }


                        GNSSOdatas.Add(datas[i1]);
                     LastEpochTime = datas[i1].EpochTime.Clone();
                    }
                   
                }

                if (decode._bIs_1019Finished)
                {
                    NavData[] datas = decode.GetGPSNdatas();
                    for (int i1 = 0; i1 < datas.Length; i1++)
                    {
                        bool IsRepeat = false;

                        // This linear search finds a stored record with the same reference time
                        // and PRN. A match is overwritten in place, so each time/PRN pair appears
                        // once in the list.
                        for (int i2 = 0; i2 < broadcastEphemeris.Count; i2++)
                        {
                            if (broadcastEphemeris[i2].referenceTime.Equals(datas[i1].referenceTime) && broadcastEphemeris[i2].ulPRN == datas[i1].ulPRN)
                            {
                                IsRepeat = true;
                                broadcastEphemeris[i2] = datas[i1];
                                break;
                            }
                        }

                        if (!IsRepeat)
                        {
                            broadcastEphemeris.Add(datas[i1]);
                            // NavStartWeek is taken from the first appended record while it is
                            // still 0. NavEndWeek follows the week of the last appended record,
                            // which need not be the largest week.
                            if (obsfileheader.NavStartWeek == 0)
                            {
                                obsfileheader.NavStartWeek = datas[i1].referenceTime.Week;
                            }
                            obsfileheader.NavEndWeek = datas[i1].referenceTime.Week;
                        }
                    }

                }

                if (decode._bIs_ION_Finished)
                {
                    NFileHeader[] tt = decode.GetIONdatas();
                    // Only the first returned parameter set is used; its eight ionospheric
                    // coefficients and four UTC terms are copied into the header, and
                    // IsHaveIonParameters is set.
                    if (tt.Length > 0)
                    {
                        obsfileheader.IsHaveIonParameters = true;
                        NFileHeader bb = tt[0];
                        obsfileheader.IonoAlpha[0] = bb.A0;
                        obsfileheader.IonoAlpha[1] = bb.A1;
                        obsfileheader.IonoAlpha[2] = bb.A2;
                        obsfileheader.IonoAlpha[3] = bb.A3;
                        obsfileheader.IonoBeta[0] = bb.B0;
                        obsfileheader.IonoBeta[1] = bb.B1;
                        obsfileheader.IonoBeta[2] = bb.B2;
                        obsfileheader.IonoBeta[3] = bb.B3;

                        obsfileheader.UTC_A0 = bb.UTC_A0;
                        obsfileheader.UTC_A1 = bb.UTC_A1;
                        obsfileheader.UTC_T = bb.UTC_T;
                        obsfileheader.UTC_W = bb.UTC_W;
                    }
                }

            } while (iByteCount > 0);
            // The leap second count is copied from the project-wide setting; this scan never
            // changes ProDoc.ProInfo.UTCLeap itself.
            OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;

            // The interval is rounded to two decimals, e.g. a smallest gap of 0.2499 becomes 0.25.
            // EpochNum is the list's full count, including any epochs already in GNSSOdatas before
            // the call.
            obsfileheader.Internal = Math.Round(minInterval * 100) / 100.0;
            obsfileheader.EpochNum = GNSSOdatas.Count;

            if (obsfileheader.EpochNum < 2)
            {
                ErrorList.Add(3);
            }
            return ErrorList;
        }
        /// <summary>
        /// 扫描亚创格式的结果
        /// </summary>
        /// <param name="BReader">二进制文件流</param>
        /// <param name="GNSSOdatas">历元观测数据链表</param>
        /// <param name="broadcastEphemeris">星历数据链表</param>
        /// <param name="GLOEphemeris">广播星历数据链表</param>
        /// <returns>返回扫描出的问题链表</returns>
        private List<int> iScanAstech(BinaryReader BReader, ref List<EpochObserv> GNSSOdatas, 
            ref List<NavData> broadcastEphemeris,ref List<GLONav> GLOEphemeris)
        {
           
            // The codes match the CSI scan plus -4 for a header without a date label, which is the
            // only code that ends this scan early.
            List<int> ErrorList = new List<int>();

            // This header is 256 bytes, and the buffer is reused afterwards for 200-byte data
            // chunks.
            byte[] BytesAgency = new byte[256];

            BReader.BaseStream.Seek(0, SeekOrigin.Begin);
            BReader.Read(BytesAgency, 0, 256);
            int VP = 1;
            string strChar = System.Text.Encoding.ASCII.GetString(BytesAgency, 23, 1);
            int iVP = 0;
            if (int.TryParse(strChar, out iVP) && iVP == 2)
            {
                VP = 2;
            }
            // The 15 bytes at 49 must contain "Date:". The ten characters after the first five are
            // then given to DateTime.Parse, which throws on text it cannot read, so the label has
            // to sit at the start of the field.
            string date = System.Text.Encoding.ASCII.GetString(BytesAgency, 49, 15);

            if (date.IndexOf("Date:") < 0)
            {
                ErrorList.Add(-4); //The header of this file is invalid.
                // Returning here leaves obsfileheader and the caller's lists unchanged by this
                // call.
                return ErrorList;
            }
            obsfileheader.quadatiaTime = new GPStime(DateTime.Parse(date.Substring(5, 10)));

            if (obsfileheader.MarkerName == "")
            {
                ErrorList.Add(-1);
            }

            obsfileheader.AntiHeight = BitConverter.ToUInt16(BytesAgency, 130);
            obsfileheader.AntiHeight /= 1000.0;
            obsfileheader.AntHType = 1;

            string comment = System.Text.Encoding.ASCII.GetString(BytesAgency, 160, 12);
            // Only five tag groups are recognised and there is no fallback branch, so when none
            // matches, obsfileheader.rover keeps whatever receiver it already held.
            if (comment.Contains("[HD188S]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD5800", "", "HD5800");
            }
            else if (comment.Contains("[HDV8SS]"))  //v8
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V8", "", "V8");
            }
            else if (comment.Contains("[HDV9SS]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V9", "", "V9");
            }
            else if (comment.Contains("[HDV30S]") || comment.Contains("[HDV31S]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD-V30", "", "V30");
            }
            else if (comment.Contains("[HDH32G]") || comment.Contains("[HDH32S]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HDH32", "", "HDH32");
            }
            if (BytesAgency[224] != 255)
            {
                string strAntiMark = System.Text.Encoding.ASCII.GetString(BytesAgency, 224, 8);
                int i1 = strAntiMark.IndexOf("\0");
                if (i1 > 0)
                {
                    obsfileheader.rover.Comment = strAntiMark.Substring(0, i1);
                }
            }

            if (BytesAgency[232] != 255)
            {
                string str = System.Text.Encoding.ASCII.GetString(BytesAgency, 232, 20);
                int i1 = str.IndexOf("\0");
                if (i1 > 0)
                {
                    obsfileheader.agency = str.Substring(0, i1);
                }
            }
            // No antenna-type field is read from this header, so the antenna is always built from
            // rover.Comment.
            obsfileheader.ant = new AntennaAndReceiver.Antenna(obsfileheader.rover.Comment);

            BReader.BaseStream.Seek(150, SeekOrigin.Begin);
            int ID = 0;
            if (VP == 1)
            {
                string strID = System.Text.Encoding.ASCII.GetString(BytesAgency, 179, 10);
                bool isID = int.TryParse(strID.Substring(strID.IndexOf("ID") + 3, strID.Length - (strID.IndexOf("ID") + 3)).Replace(' ', '0'), out ID);

                if (!isID)
                {
                    ID = 1234567;
                    ErrorList.Add(-6); //Rover Internel information anomaly.
                }
            }

            else if (VP == 2)
            {
                string strID = System.Text.Encoding.ASCII.GetString(BytesAgency, 179, 11);
                bool isID = int.TryParse(strID.Substring(strID.IndexOf("ID") + 3, strID.Length - (strID.IndexOf("ID") + 3)).Replace(' ', '0'), out ID);

                if (!isID)
                {
                    ID = 12345678;
                    ErrorList.Add(-6); //Rover Internel information anomaly.
                }
            }

            obsfileheader.RoverID = ID.ToString();
            double hRR;
            // Only GetTruePRPHeight is used here, whatever antenna data exists; hRR is stored even
            // when code 1 is recorded.
            bool bl= obsfileheader.rover.GetTruePRPHeight(obsfileheader.AntHType,obsfileheader.AntiHeight,out hRR);
            if (!bl)
            {
                ErrorList.Add(1); //Antenna height anomaly.
            }
            obsfileheader.trueAntiHeight = hRR;
            
           

            // Eight slots are marked present up front; slots 2, 5, 8 and 11 are cleared again
            // after the data pass if second-frequency values are missing.
            obsfileheader.GPSObsType[0] = 1;
            obsfileheader.GPSObsType[4] = 1;
            obsfileheader.GPSObsType[2] = 1;
            obsfileheader.GPSObsType[5] = 1;
            obsfileheader.GPSObsType[7] = 1;
            obsfileheader.GPSObsType[8] = 1;
            obsfileheader.GPSObsType[10] = 1;
            obsfileheader.GPSObsType[11] = 1;

            // This decoder also yields station position records and GLONASS ephemerides, which the
            // CSI scan does not read.
            MagellenDecoder decode = new MagellenDecoder();

            int iByteCount = 0;
            bool StartReading = true;

            obsfileheader.EpochNum = 0;
            double minInterval = double.MaxValue;
            GPStime LastEpochTime = new GPStime();

            // These are running sums and a count of decoded station positions. After the loop they
            // are averaged into the approximate position, which replaces a header value.
            double llb=0, bbb=0, hhb=0;
            int bczs = 0;

            do
            {
                iByteCount = BReader.Read(BytesAgency, 0, 200);
                decode.DecodeStream(BytesAgency, 0, iByteCount);

                if (decode._bIs_POSBLHFinished)
                {
                    // Element 0 of each record is summed into llb, element 1 into bbb and element
                    // 2 into hhb. Their means become the first, second and third GeoPosition
                    // arguments.
                    List<double[]> tttt = decode.GetStationBLH();
                    for (int i1=0;i1<tttt.Count ;i1++)
                    {
                        llb += tttt[i1][0];
                        bbb += tttt[i1][1];
                        hhb += tttt[i1][2];
                        bczs++;
                    }
                }


                if (decode._bIs_1004Finished)
                {
                    EpochObserv[] datas = decode.GetGNSSEpochdatas();

                    for (int i1 = 0; i1 < datas.Length; i1++)
                    {
                        if (StartReading)
                        {
                            obsfileheader.startTime = datas[i1].EpochTime.Clone();
                            obsfileheader.endTime = datas[i1].EpochTime.Clone();
                            StartReading = false;
                        }
                        else
                        {
                            double ti = datas[i1].EpochTime - LastEpochTime;
                            if (ti <= 0)
                            {
                                continue; //End of two navigation times must be large.
                            }
                            obsfileheader.endTime = datas[i1].EpochTime.Clone();
                            if (ti < minInterval)
                            {
                                minInterval = ti;
                            }
                        }

                        GNSSOdatas.Add(datas[i1]);
                        LastEpochTime = datas[i1].EpochTime.Clone();


                    }
                }

                if (decode._bIs_1019Finished)
                {
                    NavData[] datas = decode.GetGPSNdatas();
                    for (int i1 = 0; i1 < datas.Length; i1++)
                    {
                        bool IsRepeat = false;

                        for (int i2 = 0; i2 < broadcastEphemeris.Count; i2++)
                        {
                            if (broadcastEphemeris[i2].referenceTime.Equals(datas[i1].referenceTime) && broadcastEphemeris[i2].ulPRN == datas[i1].ulPRN)
                            {
                                IsRepeat = true;
                                broadcastEphemeris[i2] = datas[i1];
                                break;
                            }
                        }

                        if (!IsRepeat)
                        {
                            broadcastEphemeris.Add(datas[i1]);
                            if (obsfileheader.NavStartWeek == 0)
                            {
                                obsfileheader.NavStartWeek = datas[i1].referenceTime.Week;
                            }
                            obsfileheader.NavEndWeek = datas[i1].referenceTime.Week;
                        }
                    }

                }

                if (decode._bIs_1020Finished)
                {
                    // GLONASS records are de-duplicated by reference time and prn in the same way
                    // as the GPS records.
                    GLONav[] ddd = decode.GetGLONdatas();
                    for (int i1 = 0; i1 < ddd.Length; i1++)
                    {
                        bool IsRepeat = false;
                        for (int i2 = 0; i2 < GLOEphemeris.Count; i2++)
                        {
                            if (GLOEphemeris[i2].referenceTime.Equals(ddd[i1].referenceTime) && GLOEphemeris[i2].prn == ddd[i1].prn)
                            {
                                IsRepeat = true;
                                GLOEphemeris[i2] = ddd[i1]; 
       	                        break;
                            }
                        }
                        if (!IsRepeat)
                        {
                            GLOEphemeris.Add(ddd[i1]);
                            // A newly added record with leapseconds above 8 overwrites the
                            // project-wide leap count, so the last such record decides it.
                            // OFileHeader.UTCLeap is refreshed after every new record.
                            if (ddd[i1].leapseconds > 8)
                            {
                                ProDoc.ProInfo.UTCLeap = ddd[i1].leapseconds;
                            }

                            OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;  //2016.9.19
                        }

                    }
                }
            } while (iByteCount > 0);
            // P2 and L2 become 1 if any GPS satellite in any epoch has a non-zero value of that
            // observable, including epochs that were in GNSSOdatas before this call.
            int L2 = 0;
            int P2 = 0;
            for (int i1 = 0; i1 < GNSSOdatas.Count; i1++)
            {
                Observ gp = GNSSOdatas[i1].Gps;
                for (int j1 = 0; j1 < gp.GpsObsevN.Length; j1++)
                {
                    if (Math.Abs(gp.GpsObsevN[j1].P2) > 1e-20)
                    {
                        P2 = 1| P2;
                    }
                    if (Math.Abs(gp.GpsObsevN[j1].L2) > 1e-20)
                    {
                        L2 = 1 | L2;
                    }
                }
            }
            // If either observable is zero throughout, slots 2, 5, 8 and 11 are cleared and 0, 4,
            // 7 and 10 are kept, so the header lists only the types found.
            if (P2 == 0 || L2 == 0)
            {
                    obsfileheader.GPSObsType[0] = 1;
                    obsfileheader.GPSObsType[4] = 1;
                    obsfileheader.GPSObsType[2] = 0;
                    obsfileheader.GPSObsType[5] = 0;
                    obsfileheader.GPSObsType[7] = 1;
                    obsfileheader.GPSObsType[8] = 0;
                    obsfileheader.GPSObsType[10] = 1;
                    obsfileheader.GPSObsType[11] = 0;
            }  //解决V9这里写死的问题。2016.6.27
            double btb=0, btl=0, bth=0;
            // With no station positions, bczs is 0 and all three values stay 0, so the near-zero
            // test below rejects them with code 2. For example, element-0 values of 0.5 and 0.7
            // give btb 0.6.
            if (bczs != 0)
            {
                btb = llb / bczs;
                btl = bbb / bczs;
                bth = hhb / bczs;

                            }

            bool dtempe=true;
            if (Math.Abs(btb) > Math.PI/2 || Math.Abs(btl) > Math.PI || Math.Abs(bth) > 20000)
            {
                dtempe = false;
            }
            else if (Math.Abs(btb) < 1e-20 && Math.Abs(btl) < 1e-20 && Math.Abs(bth) < 1e-20)
            {
                dtempe = false;
            }
            if (dtempe)
            {
                obsfileheader.ApproxPos = new GeoPosition(btb, btl, bth).ConvertToSpatialPosition();
            }
            else
            {
                ErrorList.Add(2);
            }

            
          
            OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;  //2016.9.19
            // When a leap count above 8 is known, each epoch's GLONASS tk is recomputed from its
            // epoch time with that count; otherwise tk keeps its decoded value.
            for (int i = 0; i < GNSSOdatas.Count; i++)
            {
                if (ProDoc.ProInfo.UTCLeap > 8)
                {
                    GNSSOdatas[i].Glo.tk = Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, ProDoc.ProInfo.UTCLeap);
                }
            }

            // The interval and epoch count are derived exactly as in the CSI scan, and fewer than
            // two epochs records 3.
            obsfileheader.Internal = Math.Round(minInterval * 100) / 100.0;
            obsfileheader.EpochNum = GNSSOdatas.Count;
            if (obsfileheader.EpochNum < 2)
            {
                ErrorList.Add(3);
            }
            return ErrorList;
        }







    }
}
