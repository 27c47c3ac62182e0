/*
 * Reads GNSS observation epochs either from a serialized project file or from a raw binary
 * receiver stream, then runs a quality check or single-point positioning on them. The quality path
 * deserializes the epochs, derives frequency types from header flags and from which signal values
 * are nonzero, thins epochs to a chosen interval, and hands them with the ephemerides to HQCCore,
 * which fills qcresult. The stream scan reads a fixed 256-byte header, feeds the rest in 200-byte
 * chunks to a decoder, and collects epochs and deduplicated ephemerides into caller-owned lists,
 * returning integer warning codes. GetSinglePosResult_Ex solves one position per epoch, keeping a
 * minimum spacing between epochs, and stores per-epoch results and statistics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using HQC;

using GPSData;
using AntennaAndReceiver;
using Code;
using TropAndIon;
using Position;

namespace PostProcess
{
    /// <summary>
    /// OFile dependencies, OFile of data processing, observation file and related
    /// </summary>
    public partial class ObsFile : ISerializable
    {
        /// <summary>
        /// Observation quality test
        /// </summary>
        /// <param name="UsedSystem"></param>
        /// <param name="eleMask"></param>
        /// <param name="useRatiolimit"></param>
        /// <param name="mp1limit"></param>
        /// <param name="mp2limit"></param>
        /// <param name="slipevery1000obs">每1000个历元中有几次周跳</param>
        public void BeginQulityCheck(short[] UsedSystem, double eleMask, float useRatiolimit, float mp1limit, float mp2limit, int slipevery1000obs, float itval)
        {
            //获取原始观测数据list
            FileStream fsobs = File.Open(FileProjectPath, FileMode.Open);
            // The stream must be read in the order it was written: a double interval, an int
            // count, then that many serialized epochs. A cast that does not match the stored type
            // throws InvalidCastException.
            BinaryFormatter binFmtobs = new BinaryFormatter() { Binder = new ProjectFileBinder() };
            double obsInterval = (double)binFmtobs.Deserialize(fsobs);
            int obscount = (int)binFmtobs.Deserialize(fsobs);
            List<EpochObserv> GNSSOdatas = new List<EpochObserv>();
            for (int i = 0; i < obscount; i++)
            {
                EpochObserv myoEpoch = (EpochObserv)binFmtobs.Deserialize(fsobs);
                GNSSOdatas.Add(myoEpoch);
            }
            fsobs.Close();

            // All further work is done by the list overload, so both entry points behave the same
            // once the epochs are in memory.
            BeginQulityCheck(GNSSOdatas, UsedSystem, eleMask, useRatiolimit, mp1limit, mp2limit, slipevery1000obs, itval);
        }

        /// <summary>
        /// Observation quality test
        /// </summary>
        /// <param name="UsedSystem"></param>
        /// <param name="eleMask"></param>
        /// <param name="useRatiolimit"></param>
        /// <param name="mp1limit"></param>
        /// <param name="mp2limit"></param>
        /// <param name="slipevery1000obs">每1000个历元中有几次周跳</param>
        public void BeginQulityCheck(List<EpochObserv> GNSSOdatas, short[] UsedSystem, double eleMask, float useRatiolimit, float mp1limit, float mp2limit, int slipevery1000obs, float itval)
        {
            // A zero in any coordinate counts as no approximate position, and null is passed to
            // the core. Otherwise a clone is passed, not the header object itself.
            SpatialPosition PR_ApproxPos = null;
            if (OFileHeader.ApproxPos != null && OFileHeader.ApproxPos.x != 0 && OFileHeader.ApproxPos.y != 0 && OFileHeader.ApproxPos.z != 0)
            {
                PR_ApproxPos = OFileHeader.ApproxPos.Clone();
            }

            // GPS uses frequency type 2 unless header flag 5 is zero, which the stream scan sets
            // when P2 or L2 never appears. GLONASS and the Cmp type start from the same value.
            int gpsFrqType = 2;
            if (OFileHeader.GPSObsType[5] == 0) { gpsFrqType = 1; }
            int cmpFrqType = gpsFrqType;
            int glonassFrqType = gpsFrqType;
            int galFrqType = 2;
            int obsNum = GNSSOdatas.Count;
            // With header flag 6 set, one nonzero L5 on any Cmp satellite in any epoch raises the
            // Cmp type to 3.
            if (OFileHeader.GPSObsType[6] == 1)
            {
                for (int j = 0; j < obsNum; j++)
                {
                    for (int i = 0; i < GNSSOdatas[j].Cmp.obsnum; i++)
                    {
                        if (GNSSOdatas[j].Cmp.CmpObsevN[i].L5 != 0)
                        {
                            cmpFrqType = 3;
                        }
                    }
                }
            }
            // The four booleans record which Cmp signal fields are nonzero anywhere in the data.
            // Because the ifs below run in order, the last true one wins. The result is 5 if C5_3
            // or L5_3 appears, else 4 for C1_3 or L1_3, else 3 for P5 or L5, else 2 for C2, L2 or
            // P2. If none appears, the value from above is kept.
            bool systemGps = false, systemGlonass = false, systemCmp = false, systemGal = false;
            for (int j = 0; j < obsNum; j++)
            {
                for (int i = 0; i < GNSSOdatas[j].Cmp.obsnum; i++)
                {
                    if (GNSSOdatas[j].Cmp.CmpObsevN[i].C2 != 0 || GNSSOdatas[j].Cmp.CmpObsevN[i].L2 != 0 || GNSSOdatas[j].Cmp.CmpObsevN[i].P2 != 0)
                    {
                        systemGlonass = true;
                    }
                    if (GNSSOdatas[j].Cmp.CmpObsevN[i].P5 != 0 || GNSSOdatas[j].Cmp.CmpObsevN[i].L5 != 0)
                    {
                        systemGal = true;
                    }
                    if (GNSSOdatas[j].Cmp.CmpObsevN[i].C1_3 != 0 || GNSSOdatas[j].Cmp.CmpObsevN[i].L1_3 != 0)
                    {
                        systemCmp = true;
                    }
                    if (GNSSOdatas[j].Cmp.CmpObsevN[i].C5_3 != 0 || GNSSOdatas[j].Cmp.CmpObsevN[i].L5_3 != 0)
                    {
                        systemGps = true;
                    }
                }
            }
            if (systemGlonass)
            {
                cmpFrqType = 2;
            }
            if (systemGal)
            {
                cmpFrqType = 3;
            }
            if (systemCmp)
            {
                cmpFrqType = 4;
            }
            if (systemGps)
            {
                cmpFrqType = 5;
            }

            // Constellation has four slots. A longer UsedSystem throws IndexOutOfRangeException,
            // and a shorter one leaves the remaining slots zero.
            int[] Constellation = new int[4];

            for (int i = 0; i < UsedSystem.Length; i++)
            {
                Constellation[i] = UsedSystem[i];
            }

            // Thresholds are pushed into HQCCore before InnerTriQC runs on the thinned epochs.
            HQCCore.SetParam(eleMask, mp1limit, mp2limit, useRatiolimit, slipevery1000obs);

            // The first epoch is always kept and every other epoch is measured against it.
            List<EpochObserv> dataepoclist = new List<EpochObserv>();
            if (GNSSOdatas.Count > 0)
            {
                dataepoclist.Add(GNSSOdatas[0]);
            }
            for (int i = 1; i < GNSSOdatas.Count; i++)
            {

                // Only the Second field of each EpochTime is compared, rounded to hundredths.
                // Example: first at 0.00 with itval 5 keeps 15.00 (ratio 3) and drops 12.00 (ratio
                // 2.4). With itval 0 the ratio is infinite or NaN, the test fails, and only the
                // first epoch survives.
                double epochRatio = (Math.Round(GNSSOdatas[i].EpochTime.Second, 2) - Math.Round(GNSSOdatas[0].EpochTime.Second, 2)) / itval;
                if (Math.Abs(epochRatio - Math.Round(epochRatio)) < 1e-3)
                {
                    dataepoclist.Add(GNSSOdatas[i]);
                }
            }
            // qcresult is passed by ref and receives the core's result for the selected
            // constellations and frequency types.
            HQCCore.InnerTriQC(dataepoclist,
                EphInfo.GPSEphemeris, EphInfo.GLOEphemeris,  EphInfo.CMPEphemeris, EphInfo.GALEphemeris, PR_ApproxPos,
                ref qcresult, Constellation, gpsFrqType, cmpFrqType, glonassFrqType, galFrqType);

            // HQCCore's drawing list is cleared after each run, and the result is tagged with the
            // file it came from.
            HQCCore.listDrawData.Clear();
            qcresult.inputOFile = FileFullPath;
        }

        public List<int> iScanHdhFile()
        {
            List<int> warnCodes = new List<int>();
            return warnCodes;
        }

        public List<int> iScanSercelFile()
        {
            List<int> warnCodes = new List<int>();
            return warnCodes;
        }

        public List<int> iScanTrimbleFile()
        {
            List<int> warnCodes = new List<int>();
            return warnCodes;
        }

        public List<int> iScanAshtechFile()
        {
            List<int> warnCodes = new List<int>();
            return warnCodes;
        }

        public List<int> iScanLeicaLb2File()
        {
            List<int> warnCodes = new List<int>();
            return warnCodes;
        }

        public List<int> iScanLeicaDsFile()
        {
            List<int> warnCodes = new List<int>();
            return warnCodes;
        }


        public List<int> iScanSthFormat()
        {
            List<int> warnCodes = new List<int>();
            return warnCodes;
        }

        /// <summary>
        /// 读入所有观测数据
        /// </summary>
        /// <param name="GNSSOdatas"></param>
        /// <returns></returns>
        public List<int> iScanComNavFile(BinaryReader BReader, ref List<EpochObserv> GNSSOdatas,
            ref List<NavData> broadcastEphemeris, ref List<GLONav> GLOEphemeris, ref List<CMPNav> CMPEphemeris)
        {

            // Warnings are returned rather than thrown. -4 (no date) ends the scan at once, with
            // the lists untouched. -1 and -6 flag a missing name or receiver ID. 1, 2 and 3 flag
            // the height type, the position and fewer than two epochs.
            List<int> warnCodes = new List<int>();

            // Every header field below is taken from a fixed offset in this first 256-byte block.
            byte[] ReadHBytes = new byte[256];
            BReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
            BReader.Read(ReadHBytes, 0, 256);
            // Only the ASCII digit '2' at offset 23 selects version 2. Any other byte, digit or
            // not, leaves version 1. The version sets the width of the receiver ID field.
            int iVersion = 1;
            //获取观测数据版本
            string VersionStr = System.Text.Encoding.ASCII.GetString(ReadHBytes, 23, 1);
            int ivs = 0;
            if (int.TryParse(VersionStr, out ivs))
            {
                if (ivs == 2)
                {
                    iVersion = 2;
                }
            }

            //获取测量日期
            string DateStr = System.Text.Encoding.ASCII.GetString(ReadHBytes, 49, 15);
            // Substring(5, 10) reads the ten characters after the prefix, assuming the prefix
            // starts the field. An unparsable date throws FormatException out of this method.
            int iTest = DateStr.IndexOf("Date:");
            if (iTest < 0)
            {
                warnCodes.Add(-4);//时间在文件中不存在
                return warnCodes;
            }
            this.obsfileheader.quadatiaTime = new GPStime(DateTime.Parse(DateStr.Substring(5, 10)));

            //获取测试点名
            string NamePtr = System.Text.Encoding.ASCII.GetString(ReadHBytes, 75, 11);
            // The name is the eight characters after "Pt:", trimmed and with NULs removed. It is
            // used only when "Pt:" starts the field.
            if (NamePtr.IndexOf("Pt:") == 0)
            {
                string str1 = NamePtr.Substring(3, 8);
                string str2 = str1.Trim().Replace("\0", "");
                this.obsfileheader.MarkerName = str2;
            }
            // The warning fires only when the name is exactly empty. When the field lacks the
            // "Pt:" prefix, MarkerName keeps its earlier value.
            if (obsfileheader.MarkerName == "")
            {
                warnCodes.Add(-1);//文件缺少点名
            }

            //近似坐标
            double Bh = BitConverter.ToDouble(ReadHBytes, 90);
            // Latitude and longitude are doubles at offsets 90 and 98, checked against ±π/2 and
            // ±π, so they are in radians. Height is a float at offset 106.
            double Lh = BitConverter.ToDouble(ReadHBytes, 98);
            double Hh = BitConverter.ToSingle(ReadHBytes, 106);

            // A position is rejected when out of range or when all three values are essentially
            // zero. A rejected header position is retried after the scan, using the averaged
            // decoder fixes.
            bool isValid = true;
            if ((Math.Abs(Bh) > Math.PI / 2) || (Math.Abs(Lh) > Math.PI) || (Math.Abs(Hh) > 20000))
            {
                //如果点位在文件中不正确，则提示
                isValid = false;
            }
            else if (Math.Abs(Bh) < 1e-20 && Math.Abs(Lh) < 1e-20 && Math.Abs(Hh) < 1e-20)
            {
                //如果点位在文件中不正确，则提示
                isValid = false;
            }
            if (isValid)
            {
                this.obsfileheader.ApproxPos = new GeoPosition(Bh, Lh, Hh).ConvertToSpatialPosition();
            }

            //历元间隔
            this.obsfileheader.Internal = BitConverter.ToUInt16(ReadHBytes, 110) / 1000;

            //跟踪站类型
            int byte112 = (int)ReadHBytes[112];
            // Header byte 112 overrides the project's UTC leap seconds only when it exceeds 8. A
            // later GLONASS ephemeris may override it again.
            if (byte112 > 8)
            {
                this.ProDoc.ProInfo.UTCLeap = byte112;
            }

            //天线高
            obsfileheader.AntiHeight = BitConverter.ToUInt16(ReadHBytes, 130);
            // The unsigned 16-bit value at offset 130 is scaled down by 1000.
            obsfileheader.AntiHeight /= 1000;

            //天线高量取类型
            if (ReadHBytes[129] == 0)//天线高是垂直高
            {
                // AntHType is 1 when byte 129 is zero and 0 otherwise. It selects how the height
                // is reduced in GetTruePRPHeight or GetBottomHeight below.
                obsfileheader.AntHType = 1;

            }
            else//天线高是斜高
            {
                obsfileheader.AntHType = 0;
            }

            //获取天线型号
            string AntTypeStr = System.Text.Encoding.ASCII.GetString(ReadHBytes, 140, 20).Trim().Replace("\0", "");
            // An empty type leaves ant unset here; the block after the agency field then builds it
            // from the receiver comment.
            if (AntTypeStr != "")
            {
                obsfileheader.ant = new AntennaAndReceiver.Antenna(AntTypeStr);
            }

            //天线型号字符串
            string str4 = System.Text.Encoding.ASCII.GetString(ReadHBytes, 160, 12);
            //天线厂家信息

            if (str4.Contains("[HD188S]"))
            {
                // The 12 bytes at offset 160 carry a bracketed board tag. The known tags are
                // tested in order, so the first match decides the receiver model.
                obsfileheader.rover = new Receiver("HD5800", "", "HD5800");
            }
            else if (str4.Contains("[HDV8SS]"))
            {
                obsfileheader.rover = new Receiver("HD-V8", "", "V8");
            }
            else if (str4.Contains("[HDV9SS]"))
            {
                obsfileheader.rover = new Receiver("HD-V9", "", "V9");
            }
            else if (str4.Contains("[HDV30S]") || (str4.Contains("[HDV31S]")))
            {
                obsfileheader.rover = new Receiver("HD-V30", "", "V30");
            }
            else if (str4.Contains("[iRTK]"))
            {
                obsfileheader.rover = new Receiver("iRTK", "", "iRTK");
            }
            else if (str4.Contains("[HDH32G]") || (str4.Contains("[HDH32S]")))
            {
                obsfileheader.rover = new Receiver("HDH32", "", "HDH32");
            }
            else if (str4.Contains("[A10]"))
            {
                obsfileheader.rover = new Receiver("A10", "", "A10");
            }
            else
            {
                //配置文件配置
                string oemboard = "unknown";
                // For an unlisted tag, the text between the first '[' and the first ']' becomes
                // the model, provided at least one character lies between them. For example
                // "[XY1]" gives XY1, while "[]" or no brackets gives "unknown".
                int iStart = str4.IndexOf("[");
                int iEnd = str4.IndexOf("]");
                if ((iStart >= 0) && (iEnd > (iStart + 1)))
                {
                    oemboard = str4.Substring(iStart + 1, iEnd - iStart - 1);
                }
                obsfileheader.rover = new Receiver(oemboard, "", oemboard);
            }
            //rover.Comment

            string strRoverComment;
            int irc;
            // A first byte of 255 marks the field as absent. Otherwise the text up to the first
            // NUL is kept, and only when that NUL is not at index 0. A field with no NUL at all is
            // ignored.
            if (ReadHBytes[224] != 255)
            {
                strRoverComment = System.Text.Encoding.ASCII.GetString(ReadHBytes, 224, 8);
                irc = strRoverComment.IndexOf("\0");
                if (irc > 0)
                {
                    obsfileheader.rover.Comment = strRoverComment.Substring(0, irc);
                }
            }
            //天线厂家
            string strAgency;
            // The agency field follows the same rules as the comment field: 20 bytes at offset
            // 232, with 255 meaning absent.
            if (ReadHBytes[232] != 255)
            {
                strAgency = System.Text.Encoding.ASCII.GetString(ReadHBytes, 232, 20);
                int iagency = strAgency.IndexOf("\0");
                if (iagency > 0)
                {
                    obsfileheader.agency = strAgency.Substring(0, iagency);

                }
            }


            // The comparison ignores case, so "UNKNOWN" also falls back to an antenna built from
            // the receiver comment.
            if ((AntTypeStr == "") || (AntTypeStr.ToLower() == "unknown"))
            {
                obsfileheader.ant = new Antenna(obsfileheader.rover.Comment);
            }

            //获取接收机号

            BReader.BaseStream.Seek(150, System.IO.SeekOrigin.Begin);
            int iNumber = 0;
            // The digits three characters after "ID" are parsed, with spaces turned into zeros.
            // Example in version 1: " ID: 1 234" gives the substring " 1 234", then "010234", then
            // 10234. Version 2 reads 11 bytes instead of 10. A failed parse stores a fixed
            // placeholder and adds -6.
            if (iVersion == 1)
            {
                string rovIDstr = System.Text.Encoding.ASCII.GetString(ReadHBytes, 179, 10);
                bool ok = int.TryParse(rovIDstr.Substring(rovIDstr.IndexOf("ID") + 3, rovIDstr.Length - (rovIDstr.IndexOf("ID") + 3)).Replace(' ', '0'), out iNumber);
                if (!ok)
                {
                    iNumber = 1234567;
                    warnCodes.Add(-6);//缺少接收机号
                }
            }
            else if (iVersion == 2)
            {
                string rovIDstr = System.Text.Encoding.ASCII.GetString(ReadHBytes, 179, 11);
                bool ok = int.TryParse(rovIDstr.Substring(rovIDstr.IndexOf("ID") + 3, rovIDstr.Length - (rovIDstr.IndexOf("ID") + 3)).Replace(' ', '0'), out iNumber);
                if (!ok)
                {
                    iNumber = 12345678;
                    warnCodes.Add(-6);//缺少接收机号
                }
            }

            obsfileheader.RoverID = iNumber.ToString();


            //量取类型
            double dTrueAH = 0.0;
            // Without antenna data the height goes through GetTruePRPHeight; otherwise it goes
            // through GetBottomHeight. Either way, whatever the out value holds is stored. A false
            // return only adds warning 1.
            if (obsfileheader.ant.isHaveAntaData == false)
            {
                bool ret = obsfileheader.rover.GetTruePRPHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out dTrueAH);
                if (ret == false)
                {
                    warnCodes.Add(1);//量取类型错误
                }
            }
            else
            {
                bool ret = obsfileheader.rover.GetBottomHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out dTrueAH);
                if (ret == false)
                {
                    warnCodes.Add(1);//量取类型错误
                }
            }
            this.obsfileheader.trueAntiHeight = dTrueAH;

            //用于获取观测数据类型
            obsfileheader.GPSObsType[0] = 1;
            // These are the default type flags. They are changed after the scan according to which
            // signal values actually occur.
            obsfileheader.GPSObsType[4] = 1;
            obsfileheader.GPSObsType[2] = 1;
            obsfileheader.GPSObsType[5] = 1;
            obsfileheader.GPSObsType[7] = 1;
            obsfileheader.GPSObsType[8] = 1;

            //多系统
            obsfileheader.EpochNum = 0;
            // minInternal starts at double.MaxValue and shrinks to the smallest positive step
            // between accepted epochs. lastTime holds the last accepted epoch time.
            int byteCount = 0;
            bool isFirst = true;
            double minInternal = double.MaxValue;
            GPStime lastTime = new GPStime();

            // Station fixes reported by the decoder are summed here and averaged after the scan.
            int sucPOScount = 0;
            double totalN = 0.0;
            double totalE = 0.0;
            double totalL = 0.0;
            // One decoder instance receives every chunk in stream order. After each chunk its
            // finished flags are checked, and the matching getters are called only when a flag is
            // set.
            ComNavDecoder RTCM3 = new ComNavDecoder();
            do
            {
                // The Seek(150) above leaves the stream at offset 150, so decoding starts there
                // rather than after the 256-byte block. The loop ends after a read returns 0
                // bytes, and that empty chunk is still passed to DecodeStream.
                byteCount = BReader.Read(ReadHBytes, 0, 200);
                RTCM3.DecodeStream(ReadHBytes, 0, byteCount);
                
                if (RTCM3._bIs_POSBLHFinished)
                {
                    List<double[]> posBLH = RTCM3.GetStationBLH();
                    for (int i = 0; i < posBLH.Count; i++)
                    {
                        totalN += posBLH[i][0];
                        totalE += posBLH[i][1];
                        totalL += posBLH[i][2];
                        sucPOScount++;
                    }
                }
                if (RTCM3._bIs_1004Finished)
                {
                    // An epoch is accepted only if it is later than the last accepted one, which
                    // drops duplicates and steps backwards. Example: times 0, 1, 1, 0.5, 2 keep 0,
                    // 1 and 2, with a minimum step of 1.
                    GPSData.EpochObserv[] pGNSSOdata = RTCM3.GetGNSSEpochdatas();
                    for (int j = 0; j < pGNSSOdata.Length; j++)
                    {
                        if (isFirst == true)
                        {
                            obsfileheader.startTime = pGNSSOdata[j].EpochTime.Clone();
                            obsfileheader.endTime = pGNSSOdata[j].EpochTime.Clone();
                            isFirst = false;
                        }
                        else
                        {
                            double dInternal1= pGNSSOdata[j].EpochTime - lastTime;
                            if (dInternal1 <= 0)
                            {
                                continue;
                            }
                            obsfileheader.endTime = pGNSSOdata[j].EpochTime.Clone();
                            if (dInternal1 < minInternal)
                            {
                                minInternal = dInternal1;
                            }
                        }
                        GNSSOdatas.Add(pGNSSOdata[j]);
                        lastTime = pGNSSOdata[j].EpochTime.Clone();
                    }
                }
                // An ephemeris with the same reference time and PRN as a stored one replaces it in
                // place, so the latest copy wins. Any other ephemeris is appended.
                if (RTCM3._bIs_1019Finished)
                {
                    GPSData.NavData[] pGPSNav = RTCM3.GetGPSNdatas();
                    for (int j = 0; j < pGPSNav.Length; j++)
                    {
                        bool isSameEph = false;
                        for (int i = 0; i < broadcastEphemeris.Count; i++)
                        {
                            if (broadcastEphemeris[i].referenceTime.Equals(pGPSNav[j].referenceTime) && broadcastEphemeris[i].ulPRN == pGPSNav[j].ulPRN)
                            {
                                isSameEph = true;
                                broadcastEphemeris[i] = pGPSNav[j];
                                //更新最后的
                                break;
                            }
                        }
                        if (isSameEph == false)
                        {
                            broadcastEphemeris.Add(pGPSNav[j]);
                            // GPS and Cmp ephemerides share NavStartWeek and NavEndWeek. The start
                            // is the first appended week while it is still 0, and the end is the
                            // last appended week.
                            if (obsfileheader.NavStartWeek == 0)
                            {
                                obsfileheader.NavStartWeek = pGPSNav[j].referenceTime.Week;
                            }
                            obsfileheader.NavEndWeek = pGPSNav[j].referenceTime.Week;
                        }

                    }
                }
                if (RTCM3._bIs_1020Finished)
                {
                    GPSData.GLONav[] pGLONav = RTCM3.GetGLONdatas();
                    for (int j = 0; j < pGLONav.Length; j++)
                    {
                        bool isSameEph = false;
                        for (int i = 0; i < GLOEphemeris.Count; i++)
                        {
                            if (GLOEphemeris[i].referenceTime.Equals(pGLONav[j].referenceTime) && GLOEphemeris[i].prn == pGLONav[j].prn)
                            {
                                isSameEph = true;
                                GLOEphemeris[i] = pGLONav[j];
                                //更新最后的
                                break;
                            }
                        }
                        if (isSameEph == false)
                        {
                            GLOEphemeris.Add(pGLONav[j]);
                            // Each newly appended GLONASS record with more than 8 leap seconds
                            // overwrites the project value, so the last such record wins.
                            if (pGLONav[j].leapseconds>8)
                            {
                                this.ProDoc.ProInfo.UTCLeap = pGLONav[j].leapseconds;
                            }
                        }
                    }
                }
                if (RTCM3._bIs_1021Finished)
                {
                    GPSData.CMPNav[] pCMPNav = RTCM3.GetCMPNdatas();
                    for (int j = 0; j < pCMPNav.Length; j++)
                    {
                        bool isSameEph = false;
                        for (int i = 0; i < CMPEphemeris.Count; i++)
                        {
                            if (CMPEphemeris[i].referenceTime.Equals(pCMPNav[j].referenceTime) && CMPEphemeris[i].ulPRN == pCMPNav[j].ulPRN)
                            {
                                isSameEph = true;
                                CMPEphemeris[i] = pCMPNav[j];
                                //更新最后的
                                break;
                            }
                        }
                        if (isSameEph == false)
                        {
                            CMPEphemeris.Add(pCMPNav[j]);
                            if (obsfileheader.NavStartWeek == 0)
                            {
                                obsfileheader.NavStartWeek = pCMPNav[j].referenceTime.Week;
                            }
                            obsfileheader.NavEndWeek = pCMPNav[j].referenceTime.Week;
                        }
                    }
                }
            } while (byteCount > 0);

            //检测频点，看是否有l2l5观测值
            int flagP2 = 0, flagL2 = 0, flagP5 = 0, flagL5 = 0;
            // A flag is raised if any epoch holds a GPS P2 or L2 value, or a Cmp P5 or L5 value,
            // whose magnitude exceeds 1e-20.
            for (int i = 0; i < GNSSOdatas.Count; i++)
            {
                Observ GpsPbuff = GNSSOdatas[i].Gps;
                for (int j = 0; j < GpsPbuff.GpsObsevN.Length; j++)
                {
                    if (Math.Abs(GpsPbuff.GpsObsevN[j].P2) > 1e-20)
                    {
                        flagP2 = 1 | flagP2;
                    }
                    if (Math.Abs(GpsPbuff.GpsObsevN[j].L2) > 1e-20)
                    {
                        flagL2 = 1 | flagL2;
                    }
                }
                CmpOneObserv CmpPdata = GNSSOdatas[i].Cmp;
                for (int j = 0; j < CmpPdata.CmpObsevN.Length; j++)
                {
                    if (Math.Abs(CmpPdata.CmpObsevN[j].P5) > 1e-20)
                    {
                        flagP5 = 1 | flagP5;
                    }
                    if (Math.Abs(CmpPdata.CmpObsevN[j].L5) > 1e-20)
                    {
                        flagL5 = 1 | flagL5;
                    }
                }
            }
            // The defaults stand only when both P2 and L2 appear somewhere. Otherwise entries 2,
            // 5, 8 and 11 are cleared and entry 10 is set. Entry 5 being zero is what makes
            // BeginQulityCheck use GPS frequency type 1.
            if (flagP2 == 0 || flagL2 == 0)
            {
                obsfileheader.GPSObsType[0] = 1;
                obsfileheader.GPSObsType[4] = 1;
                obsfileheader.GPSObsType[2] = 0;
                obsfileheader.GPSObsType[5] = 0;
                obsfileheader.GPSObsType[7] = 1;
                obsfileheader.GPSObsType[8] = 0;

                obsfileheader.GPSObsType[10] = 1;
                obsfileheader.GPSObsType[11] = 0;
            }
            // Entry 6, set here when P5 or L5 appears, is the flag that lets BeginQulityCheck
            // raise the Cmp type to 3.
            if (flagP5 == 1 || flagL5 == 1)
            {
                obsfileheader.GPSObsType[3] = 1;
                obsfileheader.GPSObsType[6] = 1;
                obsfileheader.GPSObsType[9] = 1;
                obsfileheader.GPSObsType[12] = 1;
            }

            // The averaged fix replaces the local position values, but these are applied to the
            // header only if the header position was rejected. Example: two fixes with heights 10
            // and 12 give 11.
            if (sucPOScount != 0)
            {
                Bh = totalN / sucPOScount;
                Lh = totalE / sucPOScount;
                Hh = totalL / sucPOScount;
            }
            // The averaged fix passes the same range and near-zero tests used for the header. If
            // it fails too, warning 2 is added.
            if (isValid == false)
            {
                isValid = true;
                if ((Math.Abs(Bh) > Math.PI / 2) || (Math.Abs(Lh) > Math.PI) || (Math.Abs(Hh) > 20000))
                {
                    //如果点位在文件中不正确，则提示
                    isValid = false;
                }
                else if (Math.Abs(Bh) < 1e-20 && Math.Abs(Lh) < 1e-20 && Math.Abs(Hh) < 1e-20)
                {
                    //如果点位在文件中不正确，则提示
                    isValid = false;
                }
                if (isValid)
                {
                    this.obsfileheader.ApproxPos = new GeoPosition(Bh, Lh, Hh).ConvertToSpatialPosition();
                }
            }
            if (isValid == false)
            {
                //如果点位在文件中不正确，则提示
                warnCodes.Add(2);
            }
            // When leap seconds exceed 8, each epoch's GLONASS tk is recomputed from its epoch
            // time and that leap value.
            this.OFileHeader.UTCLeap = this.ProDoc.ProInfo.UTCLeap;
            for (int i = 0; i < GNSSOdatas.Count; i++)
            {
                if (this.ProDoc.ProInfo.UTCLeap > 8)
                {
                    GNSSOdatas[i].Glo.tk = Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, this.ProDoc.ProInfo.UTCLeap);
                }
            }
            // The smallest step is rounded to hundredths, so 0.999 becomes 1. With fewer than two
            // accepted epochs the step stays double.MaxValue, and times 100 overflows to infinity,
            // so Internal becomes infinity.
            this.obsfileheader.Internal = Math.Round(minInternal * 100) / 100;
            obsfileheader.EpochNum = GNSSOdatas.Count;

            if (obsfileheader.EpochNum < 2)
            {
                //文件数据不足2历元
                warnCodes.Add(3);
            }

            return warnCodes;
        }

		/// <summary>
        /// get the board type by the Obsversion
        /// </summary>
        /// <returns>the board type</returns>
		public string GetOemBoardType_Ex()
        {
            string strboard = "";
            // The ranges are tested in order and the first match wins. 5800 is caught before the
            // 5000–5999 range, and 9500 itself matches no range. The ApproxPosSourceType test sits
            // between the ranges, so 10000–10999 and 11800 reach their branches only when that
            // type is not 0.
            if (obsfileheader.iObsVersion == 5800)
            {
                strboard = "HXHD"; 
            }
            else if (obsfileheader.iObsVersion > 2999 && obsfileheader.iObsVersion < 4000)
            {
                strboard = "Javad";
            }
            else if (obsfileheader.iObsVersion < 5000 && obsfileheader.iObsVersion > 3999)
            {
                strboard = "AllStar";
            }
            else if (obsfileheader.iObsVersion > 4999 && obsfileheader.iObsVersion < 6000)
            {
                strboard = "Novatel";
            }
            else if (obsfileheader.iObsVersion > 5999 && obsfileheader.iObsVersion < 7000)
            {
                strboard = "CSI";
            }
            else if (obsfileheader.iObsVersion > 6999 && obsfileheader.iObsVersion < 8000)
            {
                strboard = "Astech";
            }
            else if (obsfileheader.iObsVersion > 8999 && obsfileheader.iObsVersion < 9500)
            {
                strboard = "Trimble";
            }
            else if (obsfileheader.iObsVersion > 9500 && obsfileheader.iObsVersion < 10000)
            {
                strboard = "RTCM3";
            }
            else if (obsfileheader.ApproxPosSourceType == 0)
            {
                strboard = "RINEX";
            }
            else if (obsfileheader.iObsVersion > 9999 && obsfileheader.iObsVersion < 11000)
            {
                strboard = "Unicore";
            }

            else if (obsfileheader.iObsVersion == 11800)
            {
                strboard = "RTCM3.2";
            }
            else
            {
                strboard = "Unkown";
            }
            return strboard;
        }

        /// <summary>
        /// 单点定位
        /// </summary>
        /// <param name="UsedSystem"></param>
        /// <param name="Gap"></param>
        /// <param name="GNSSOdatas"></param>
        /// <returns></returns>
        public bool GetSinglePosResult_Ex(Int32[] UsedSystem, double Gap,
            List<EpochObserv> GNSSOdatas)
        {
            // IonDelay holds these parameters for the UdObsData solutions below. They are set from
            // the header, or reset when the header has none.
            if (this.obsfileheader.IsHaveIonParameters)
            {
                IonDelay.SetIonParameter(obsfileheader.IonoAlpha, obsfileheader.IonoBeta);
            }
            else
            {
                IonDelay.ReSetIonParameter();
            }
            // Earlier results are cleared, so each call reflects only this run.
            this.SinglePositionResult.EpochPosResultList.Clear();
            this.SinglePositionResult.AverageResult = new EpochPosResult();

            int EpochCount = GNSSOdatas.Count;
            int SucceedEpochCount = 0;
            GPStime lastepoch = new GPStime();

            for (int i = 0; i < EpochCount; i++)
            {
                EpochObserv myoEpoch = GNSSOdatas[i];
                // An epoch is skipped when it falls less than Gap after the last processed epoch.
                // lastepoch advances even when the solution fails. Example: with Gap 30 and epochs
                // every 10 s, every third epoch is processed. The first epoch is compared with a
                // default-constructed GPStime.
                if ((myoEpoch.EpochTime - lastepoch) < Gap) continue;
                // Each epoch gets its own UdObsData, built with the selected systems and the
                // default troposphere type.
                UdObsData myUdObs = new UdObsData(0, UsedSystem, default(TropType));
                myUdObs.GetFromRaw(myoEpoch);

                GPSData.EpochPosResult EpochPos;
                // The solution uses the reduced antenna height computed during the scan, and
                // results are keyed by epoch time.
                if (myUdObs.GetSinglePosition(this.obsfileheader.trueAntiHeight, out EpochPos))
                {
                    this.SinglePositionResult.EpochPosResultList.Add(myUdObs.EpochTime, EpochPos);
                    SucceedEpochCount++;
                }
                lastepoch = myoEpoch.EpochTime;
            }
           
            // If no epoch is solved, the method returns false with the list empty and no
            // statistics computed.
            if (SucceedEpochCount <= 0)
            {
                return false;
            }
            // The start and end times come from the header, not from the solved epochs, and
            // Internal records Gap, not the spacing actually used.
            this.SinglePositionResult.StartTime = this.obsfileheader.startTime.Clone();
            this.SinglePositionResult.EndTime = this.obsfileheader.endTime.Clone();
            this.SinglePositionResult.Internal = Gap;
            this.SinglePositionResult.UsedSystem = UsedSystem;
            this.SinglePositionResult.CalculateStatistics();

            return true;
        }
    }
}
