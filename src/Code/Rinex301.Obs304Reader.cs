/*
 * Reads a RINEX 3.0x observation file into a RinexHeader plus one EpochObserv per normal epoch.
 * Load_OFile_304 picks header fields by the label after column 60 and builds one observation-code
 * list per satellite system, then scans '>' epoch records by their event flag. Each satellite line
 * is cut into 16-column fields that line up index for index with its system's code list.
 * Per-system extractors such as GetGPSObs and GetCMPObsBeiDou3 map those fields to signal fields
 * by a fixed code priority: the first code present fills the primary fields, later ones fill the
 * "A" fields, and zero means missing. Flag-3 site blocks go to header.listinfo and are credited
 * with the epochs that follow them.
 */
using System;
using System.IO;
using System.Globalization;
using GPSData;
using System.Collections.Generic;

namespace Code
{
    public partial class Rinex301
    {
        /// <summary>
        /// 读取RNX_3.0X格式的北斗数据 -- 整体是兼容性，北斗大部分新老信号使用的编号是一样的
        /// 只有小部分发生了变化，注意文件里配置的观测值及信号类型必须与代码里的匹配
        /// </summary>
        public static double GetCMPObsBeiDou3(BDSObsType type, List<string> obstype, double[] val, ref CmpObsev cmpobs)
        {
            // j is the index of the current code in obstype, and the same index in val; the two
            // must match in length and order, as Load_OFile_304 builds them.
            var j = 0;
            // k counts channels of this signal already found in the header: while it is zero the
            // next match fills the primary fields, and every later match fills the "A" fields.
            var k = 0;
            string obskey;
            var channellist = new List<string>();
            // getChannelfreq fills the channel letters to try for this signal; their list order is
            // the priority order of the search below.
            getChannelfreq(type, ref channellist);
            var obs_band = getHGOCmpFreq(type);
            for (var i = 0; i < channellist.Count; i++)
            {
                // Only the pseudorange code decides whether a channel is present; a channel with
                // carrier, SNR or Doppler codes but no C code in the header is passed over
                // entirely.
                obskey = "C" + obs_band + channellist[i];
                // The first channel whose C code is in the header becomes primary for this signal,
                // even if its value in this record is zero.
                if (obstype.Contains(obskey) && k == 0)
                {
                    j = obstype.IndexOf("C" + obs_band + channellist[i]);
                    //获取c
                    if (j >= 0 && val[j] != 0)
                    {
                        switch (type)
                        {
                            case BDSObsType.B1I:
                                cmpobs.C1 = val[j];
                                cmpobs.Ch1 = GetCMPChannel_(channellist[i] + "1");
                                break;
                            case BDSObsType.B2I:
                                cmpobs.P2 = val[j];
                                cmpobs.Ch2 = GetCMPChannel_(channellist[i] + "1");
                                break;
                            case BDSObsType.B3I:
                                cmpobs.P5 = val[j];
                                cmpobs.Ch5 = GetCMPChannel_(channellist[i] + "1");
                                break;
                            case BDSObsType.B1C:
                                cmpobs.C1_3 = val[j];
                                cmpobs.Ch1_3 = GetCMPChannel_(channellist[i] + "1");
                                break;
                            case BDSObsType.B2a:
                                cmpobs.C5_3 = val[j];
                                cmpobs.Ch5_3 = GetCMPChannel_(channellist[i] + "1");
                                break;
                            default:
                                break;
                        }
                    }
                    //获取载波
                    j = obstype.IndexOf("L" + obs_band + channellist[i]);
                    // The carrier, SNR and Doppler lookups run even when the pseudorange was zero;
                    // each code absent from the header (IndexOf gives -1) or holding zero is
                    // skipped.
                    if (j >= 0 && val[j] != 0)
                    {
                        switch (type)
                        {
                            case BDSObsType.B1I:
                                cmpobs.L1 = val[j];
                                break;
                            case BDSObsType.B2I:
                                cmpobs.L2 = val[j];
                                break;
                            case BDSObsType.B3I:
                                cmpobs.L5 = val[j];
                                break;
                            case BDSObsType.B1C:
                                cmpobs.L1_3 = val[j];
                                break;
                            case BDSObsType.B2a:
                                cmpobs.L5_3 = val[j];
                                break;
                            default:
                                break;
                        }
                    }
                    //获取信噪比
                    j = obstype.IndexOf("S" + obs_band + channellist[i]);
                    if (j >= 0 && val[j] != 0)
                    {
                        switch (type)
                        {
                            case BDSObsType.B1I:
                                cmpobs.S1 = val[j];
                                break;
                            case BDSObsType.B2I:
                                cmpobs.S2 = val[j];
                                break;
                            case BDSObsType.B3I:
                                cmpobs.S5 = val[j];
                                break;
                            case BDSObsType.B1C:
                                cmpobs.S1_3 = val[j];
                                break;
                            case BDSObsType.B2a:
                                cmpobs.S5_3 = val[j];
                                break;
                            default:
                                break;
                        }
                    }
                    //获取多普勒
                    j = obstype.IndexOf("D" + obs_band + channellist[i]);
                    if (j >= 0 && val[j] != 0)
                    {
                        switch (type)
                        {
                            case BDSObsType.B1I:
                                cmpobs.D1 = val[j];
                                break;
                            case BDSObsType.B2I:
                                cmpobs.D2 = val[j];
                                break;
                            case BDSObsType.B3I:
                                cmpobs.D5 = val[j];
                                break;
                            case BDSObsType.B1C:
                                cmpobs.D1_3 = val[j];
                                break;
                            case BDSObsType.B2a:
                                cmpobs.D5_3 = val[j];
                                break;
                            default:
                                break;
                        }
                    }
                    // After the first present channel, every further match goes to the secondary
                    // branch.
                    k++;

                }
                else if (obstype.Contains(obskey) && k != 0)
                {
                    // Secondary matches fill the "A" fields only for B1I, B2I and B3I; for B1C and
                    // B2a they store nothing, though k still grows. With three or more present
                    // channels each later one overwrites the "A" fields of the one before, so the
                    // last present channel wins.
                    j = obstype.IndexOf("C" + obs_band + channellist[i]);
                    if (j >= 0 && val[j] != 0)
                    {
                        switch (type)
                        {
                            case BDSObsType.B1I:
                                cmpobs.P1 = val[j];
                                cmpobs.Ch1A = GetCMPChannel_(channellist[i] + "1");
                                break;
                            case BDSObsType.B2I:
                                cmpobs.C2A = val[j];
                                cmpobs.Ch2A = GetCMPChannel_(channellist[i] + "1");
                                break;
                            case BDSObsType.B3I:
                                cmpobs.P5A = val[j];
                                cmpobs.Ch5A = GetCMPChannel_(channellist[i] + "1");
                                break;
                            default:
                                break;
                        }
                    }
                    j = obstype.IndexOf("L" + obs_band + channellist[i]);
                    if (j >= 0 && val[j] != 0)
                    {
                        switch (type)
                        {
                            case BDSObsType.B1I:
                                cmpobs.L1A = val[j];
                                break;
                            case BDSObsType.B2I:
                                cmpobs.L2A = val[j];
                                break;
                            case BDSObsType.B3I:
                                cmpobs.L5A = val[j];
                                break;
                            default:
                                break;
                        }
                    }
                    j = obstype.IndexOf("S" + obs_band + channellist[i]);
                    if (j >= 0 && val[j] != 0)
                    {
                        switch (type)
                        {
                            case BDSObsType.B1I:
                                cmpobs.S1A = val[j];
                                break;
                            case BDSObsType.B2I:
                                cmpobs.S2A = val[j];
                                break;
                            case BDSObsType.B3I:
                                cmpobs.S5A = val[j];
                                break;
                            default:
                                break;
                        }
                    }
                    j = obstype.IndexOf("D" + obs_band + channellist[i]);
                    if (j >= 0 && val[j] != 0)
                    {
                        switch (type)
                        {
                            case BDSObsType.B1I:
                                cmpobs.D1A = val[j];
                                break;
                            case BDSObsType.B2I:
                                cmpobs.D2A = val[j];
                                break;
                            case BDSObsType.B3I:
                                cmpobs.D5A = val[j];
                                break;
                            default:
                                break;
                        }
                    }
                    k++;
                }
                else
                {
                    continue;
                }
            }
            // The return value is always 0; results reach the caller only through cmpobs.
            return 0;
        }

        /// <summary>
        /// RNX格式文件中观测值读取,version304
        /// </summary>
        public static bool Load_OFile_304(string FILESTRING, List<EpochObserv> listObserv, ref RinexHeader header)
        {
            //文件处理，一行一行读取
            StreamReader sr = new StreamReader(FILESTRING);
            string oneRows;
            string lableRows = "";
            string sysRows = "";
            //时间转换
            GPStime tempTime = new GPStime();
            //Kinematic站点信息
            header.listinfo = new List<OneKinematic>();
            // indexObserv holds the count from the current epoch line: satellites for a normal
            // epoch, following record lines for an event.
            int indexObserv = 0;
            // obsvalue is reallocated for each satellite line with the length of that system's
            // code list, so every header index has a slot in val for the extractors.
            double[] obsvalue;
            // Any exception below is caught at the end; the reader is closed and the method
            // returns true, keeping whatever header fields and epochs were stored before it.
            try
            {
                //第一行判断是否是RINEX3.0x
                oneRows = sr.ReadLine();
                // The first line must carry the label "RINEX VERSION / TYPE" in columns 60-79;
                // otherwise the reader is closed and false is returned, which is the only way this
                // method returns false.
                if (oneRows != "" && oneRows.Substring(60, 20).Trim() == "RINEX VERSION / TYPE")
                {
                    // Version comes from columns 0-8 trimmed; file type (20-39) and satellite
                    // system (40-59) keep their padding.
                    header.rinexVersion = oneRows.Substring(0, 9).Trim();
                    header.rinexFileType = oneRows.Substring(20, 20);
                    header.defaultSatelliteSystem = oneRows.Substring(40, 20);
                }
                else
                {
                    sr.Close();
                    return false;
                }
                //进入观测文档头文件判断
                oneRows = sr.ReadLine();
                // Header lines are recognised only by the text after column 60; a second line of
                // 60 characters or fewer leaves the label empty, so the header loop never runs.
                if (oneRows.Length > 60)
                {
                    lableRows = oneRows.Substring(60, oneRows.Length - 60).Trim();
                }
                //不同的判断对不同的字段进行赋值操作
                while (lableRows != "" && lableRows != "END OF HEADER")
                {
                    // Labels not listed here are read past with no effect. Each case slices fixed
                    // columns of the current line, and numeric fields use the invariant culture so
                    // a dot is always the decimal separator.
                    switch (lableRows)
                    {
                        case ("PGM / RUN BY / DATE"):
                            header.nameOfPGM = oneRows.Substring(0, 20).Trim();
                            header.nameOfAgency = oneRows.Substring(20, 20).Trim();
                            break;
                        case ("MARKER NAME"):
                            header.markerName = oneRows.Substring(0, 60).Trim();
                            break;
                        case ("MARKER NUMBER"):
                            header.markerNumber = oneRows.Substring(0, 20).Trim();
                            break;
                        case ("OBSERVER / AGENCY"):
                            header.observer = oneRows.Substring(0, 20).Trim();
                            header.agency = oneRows.Substring(20, 40).Trim();
                            break;
                        case ("REC # / TYPE / VERS"):
                            header.receiverNumber = oneRows.Substring(0, 20).Trim();
                            header.receiverType = oneRows.Substring(20, 20).Trim();
                            header.receiverVersion = oneRows.Substring(40, 20).Trim();
                            break;
                        case ("ANT # / TYPE"):
                            header.antennaNumber = oneRows.Substring(0, 20).Trim();
                            header.antennaType = oneRows.Substring(20, 20).Trim();
                            break;
                        case ("APPROX POSITION XYZ"):
                            // Three 14-character fields, columns 0-13, 14-27 and 28-41, give X, Y
                            // and Z; the antenna delta case below uses the same layout for H, E
                            // and N.
                            header.approxPosX = Convert.ToDouble(oneRows.Substring(0, 14).Trim(), CultureInfo.InvariantCulture);
                            header.approxPosY = Convert.ToDouble(oneRows.Substring(14, 14).Trim(), CultureInfo.InvariantCulture);
                            header.approxPosZ = Convert.ToDouble(oneRows.Substring(28, 14).Trim(), CultureInfo.InvariantCulture);
                            break;
                        case ("ANTENNA: DELTA H/E/N"):
                            header.deltaH = Convert.ToDouble(oneRows.Substring(0, 14).Trim(), CultureInfo.InvariantCulture);
                            header.deltaE = Convert.ToDouble(oneRows.Substring(14, 14).Trim(), CultureInfo.InvariantCulture);
                            header.deltaN = Convert.ToDouble(oneRows.Substring(28, 14).Trim(), CultureInfo.InvariantCulture);
                            break;
                        case ("SYS / # / OBS TYPES"):
                            // The system letter is in column 0 and the code count in columns 3-5,
                            // so a line starting "G   12" gives sys 'G' and num 12.
                            char sys = oneRows[0];
                            int num = Convert.ToInt32(oneRows.Substring(3, 3).Trim());
                            //针对不同的卫星系统做出不同判断
                            switch (sys)
                            {
                                case 'G':
                                    header.gps_obstypelist = new List<string>();
                                    // getobstypelist gets the count, the current line and the
                                    // reader to fill the system's list; Galileo ('E') codes are
                                    // kept in geo_obstypelist.
                                    getobstypelist(num, oneRows, sr, ref header.gps_obstypelist);
                                    break;
                                case 'R':
                                    header.glo_obstypelist = new List<string>();
                                    getobstypelist(num, oneRows, sr, ref header.glo_obstypelist);
                                    break;
                                case 'E':
                                    header.geo_obstypelist = new List<string>();
                                    getobstypelist(num, oneRows, sr, ref header.geo_obstypelist);
                                    break;
                                case 'S':
                                    header.sbas_obstypelist = new List<string>();
                                    getobstypelist(num, oneRows, sr, ref header.sbas_obstypelist);
                                    break;
                                case 'J':
                                    header.qzs_obstypelist = new List<string>();
                                    getobstypelist(num, oneRows, sr, ref header.qzs_obstypelist);
                                    break;
                                case 'C':
                                    // BeiDou lines are rewritten before parsing so their codes
                                    // match the keys the BeiDou extractor searches for. Only the
                                    // text of this one line is rewritten.
                                    if (oneRows.Contains("C1C C7C C6I L1C L7C L6I S1C S7C S6I"))
                                    {
                                        // The three-signal pattern becomes "C2I C7I C6I L2I L7I
                                        // L6I S2I S7I S6I" in one step.
                                        oneRows = oneRows.Replace("C1C C7C C6I L1C L7C L6I S1C S7C S6I", "C2I C7I C6I L2I L7I L6I S2I S7I S6I");
                                    }
                                    else if (oneRows.Contains("C1C C7C L1C L7C S1C S7C"))
                                    {
                                        // This pattern becomes "C1I C7I L1I L7I S1I S7I", and the
                                        // single renames below then turn it into "C2I C7I L2I L7I
                                        // S2I S7I".
                                        oneRows = oneRows.Replace("C1C C7C L1C L7C S1C S7C", "C1I C7I L1I L7I S1I S7I");
                                    }else if(oneRows.Contains("C1I L1I D1I S1I C2I L2I D2I S2I C3I L3I D3I S3I")){
                                        //将1/2/3频点编号映射为2/7/6
                                        oneRows = oneRows.Replace("C1I L1I D1I S1I C2I L2I D2I S2I C3I L3I D3I S3I",
                                            "C2I L2I D2I S2I C7I L7I D7I S7I C6I L6I D6I S6I");
                                    }
                                    // Every remaining C1I, L1I, D1I and S1I is renamed to band 2.
                                    // The whole-line patterns must run first: applied to the 1/2/3
                                    // pattern, these renames would turn its C1I into a second C2I,
                                    // and the pattern would no longer match.
                                    if (oneRows.Contains("C1I"))
                                    {
                                        oneRows = oneRows.Replace("C1I", "C2I");
                                    }
                                    if (oneRows.Contains("L1I"))
                                    {
                                        oneRows = oneRows.Replace("L1I", "L2I");
                                    }
                                    if (oneRows.Contains("D1I"))
                                    {
                                        oneRows = oneRows.Replace("D1I", "D2I");
                                    }
                                    if (oneRows.Contains("S1I"))
                                    {
                                        oneRows = oneRows.Replace("S1I", "S2I");
                                    }
                                    header.cmp_obstypelist = new List<string>();
                                    // Each BeiDou label line starts a fresh list before it is
                                    // filled from the rewritten text.
                                    getobstypelist(num, oneRows, sr, ref header.cmp_obstypelist);
                                    break;
                                default:
                                    // Codes of any other system letter are not kept; when the
                                    // count exceeds 13, the number of codes one RINEX 3 line
                                    // holds, one more line is read so its continuation is not
                                    // taken as a header record.
                                    if (num > 13)
                                    {
                                        oneRows = sr.ReadLine();
                                    }
                                    break;
                            }
                            break;
                        case ("INTERVAL"):
                            // The interval is read from columns 0-9.
                            header.dataInterval = Convert.ToDouble(oneRows.Substring(0, 10).Trim(), CultureInfo.InvariantCulture);
                            break;
                        case ("TIME OF FIRST OBS"):
                            // The time text is columns 0-42; a time StrToGPStime rejects leaves
                            // timeOfFirstObs unset. The time-system code sits in columns 48-50.
                            if (StrToGPStime(oneRows.Substring(0, 43).Trim(), ref tempTime))
                            {
                                header.timeOfFirstObs = tempTime.datetime;
                            }
                            header.timetype = oneRows.Substring(48, 3); //rinex301新增的时间系统字段
                            break;
                        case ("TIME OF LAST OBS"):
                            if (StrToGPStime(oneRows.Substring(0, 43).Trim(), ref tempTime))
                            {
                                header.timeOfLastObs = tempTime.datetime;
                            }
                            break;
                        case ("LEAP SECONDS"):
                            // Leap seconds come from columns 0-5; text that fails to parse sets
                            // leapSeconds to 0 through TryParse.
                            TryParse(oneRows.Substring(0, 6), out header.leapSeconds); //UTC时间和Gps时间之间的跳秒
                            break;
                    }
                    //读取一行，如果最后一个字段是文件头中的字段就继续判断
                    oneRows = sr.ReadLine();
                    // Each new line is labelled the same way; a line of 60 characters or fewer
                    // clears the label and so also ends the header loop.
                    if (oneRows.Length > 60)
                    {
                        lableRows = oneRows.Substring(60, oneRows.Length - 60).Trim();
                    }
                    else
                    {
                        lableRows = "";
                    }
                }
                //初始化
                listObserv.Clear();
                // listObserv was just cleared, so it ends up holding only this file's epochs. The
                // per-system lists are reused and cleared each epoch, which works because ToArray
                // puts their contents into new arrays before the next clear.
                var listGPSObserv = new List<GpsObsev>();
                var listGLOObserv = new List<GlonassObsev>();
                var listCMPObserv = new List<CmpObsev>();
                var listGALObserv = new List<GALObsev>();
                // flagINFO is -1 before any event, 1 after a flag-3 site block and 0 after a
                // flag-2 block; only 1 makes normal epochs count toward the last site in
                // header.listinfo.
                int flagINFO = -1;
                int epoflag = -1;
                string markernameTemp = "";
                // These site values live outside the epoch loop, so a flag-3 block lacking one of
                // them reuses the value from an earlier block.
                double tempdeltah = 0, tempdeltan = 0, tempdeltae = 0, tempx = 0, tempy = 0, tempz = 0;
                //不到头就一直循环
                while (!sr.EndOfStream)
                {
                    //基站信息(kinemtamic文件形式),流动站信息(rover文件形式)
                    //如果是一个流动站，那么他的位置坐标信息算出后只能决定那个时间的位置，所以他的数据格式是从#或者>开头
                    //遇到>开头的，就读流动站信息
                    oneRows = sr.ReadLine();
                    // Only epoch lines are handled here. Anything empty, shorter than 30
                    // characters or not starting with '>' is passed over, and this also drops the
                    // record lines of any epoch whose flag is not handled below.
                    if (oneRows == "" || oneRows.Length < 30 || oneRows[0] != '>')
                    {
                        continue;
                    }
                    // A '>' followed directly by the year gets a space inserted, so the flag lands
                    // in column 31 and the count in columns 32-34 as the offsets below expect.
                    if (oneRows[1] != ' ')
                    {
                        oneRows = oneRows.Insert(1, " ");
                    }
                    EpochObserv oneEpochObserv = new EpochObserv();
                    listGPSObserv.Clear();
                    listGLOObserv.Clear();
                    listCMPObserv.Clear();
                    listGALObserv.Clear();
                    // The epoch flag is column 31 and the record count columns 32-34.
                    epoflag = int.Parse(oneRows.Substring(31, 1).Trim());
                    indexObserv = int.Parse(oneRows.Substring(32, 3).Trim());
                    //去除没用的行
                    if (epoflag == 4)
                    {
                        // Flag-4 records are header-type lines inside the data section; they are
                        // read and discarded.
                        for (int i = 0; i < indexObserv; i++)
                        {
                            sysRows = sr.ReadLine();
                        }
                    }
                    //基站站心-为下面的解算准备数据
                    if (epoflag == 3) //3表示站心的数据
                    {
                        // A flag-3 block describes a new site; its MARKER NAME, APPROX POSITION
                        // XYZ and ANTENNA: DELTA H/E/N lines are picked out by label, and other
                        // lines are ignored.
                        OneKinematic tempKinematicSiteInfo = new OneKinematic();
                        for (int i = 0; i < indexObserv; i++)
                        {
                            sysRows = sr.ReadLine();
                            string[] words;
                            if (sysRows.IndexOf("MARKER NAME") != -1)
                            {
                                markernameTemp = sysRows.Substring(0, 60).Trim();
                                continue;
                            }
                            if (sysRows.IndexOf("APPROX POSITION XYZ") != -1)
                            {
                                // Splitting on spaces turns "  1.0  2.0  3.0  APPROX POSITION XYZ"
                                // into words whose first three are the numbers, with the label
                                // words after them.
                                words = sysRows.Split(new[] { ' ' },
                                    StringSplitOptions.RemoveEmptyEntries);
                                TryParse(words[0], out tempx);
                                TryParse(words[1], out tempy);
                                TryParse(words[2], out tempz);
                                continue;
                            }
                            if (sysRows.IndexOf("ANTENNA: DELTA H/E/N") != -1)
                            {
                                words = sysRows.Split(new[] { ' ' },
                                    StringSplitOptions.RemoveEmptyEntries);
                                TryParse(words[0], out tempdeltah);
                                TryParse(words[1], out tempdeltae);
                                TryParse(words[2], out tempdeltan);
                                continue;
                            }
                        }
                        tempKinematicSiteInfo.markername = markernameTemp;
                        tempKinematicSiteInfo.deltaH = tempdeltah;
                        tempKinematicSiteInfo.deltaE = tempdeltae;
                        tempKinematicSiteInfo.deltaN = tempdeltan;
                        tempKinematicSiteInfo.anttype = 0;
                        tempKinematicSiteInfo.X = tempx;
                        tempKinematicSiteInfo.Y = tempy;
                        tempKinematicSiteInfo.Z = tempz;
                        // Each flag-3 block appends one site, and the normal epochs that follow
                        // are credited to this newest entry.
                        header.listinfo.Add(tempKinematicSiteInfo);
                        flagINFO = 1;
                    }
                    else if (epoflag == 2) //移动站
                    {
                        // A flag-2 block's records are skipped, and setting flagINFO to 0 stops
                        // crediting epochs to the last site.
                        for (int i = 0; i < indexObserv; i++)
                        {
                            sr.ReadLine();
                        }
                        flagINFO = 0;
                    }
                    //正常情况下的数据存储
                    else if (epoflag == 0)
                    {
                        // Only flag-0 epochs are stored; other flags fall through with nothing
                        // read. The time comes from columns 1-28. If it does not parse, the epoch
                        // is skipped, and its satellite lines are later passed over by the '>'
                        // test.
                        if (StrToGPStime(oneRows.Substring(1, 28).Trim(), ref tempTime))
                        {
                            // tempTime is reused for every epoch, so each stored time goes through
                            // Clone.
                            oneEpochObserv.EpochTime = tempTime.Clone();
                            for (int prnnum = 0; prnnum < indexObserv; prnnum++)
                            {
                                oneRows = sr.ReadLine();
                                // Column 0 holds the system letter and columns 1-2 the PRN, so
                                // "G05" gives Prn 5.
                                switch (oneRows[0])
                                {
                                    case 'G':
                                        GpsObsev tempgpsobs = new GpsObsev();
                                        // The array has one slot per header code of this system,
                                        // in header order.
                                        obsvalue = new double[header.gps_obstypelist.Count];
                                        tempgpsobs.Prn = short.Parse(oneRows.Substring(1, 2));
                                        //对找到的观测值进行赋值
                                        for (var num = 0; num < header.gps_obstypelist.Count; num++)
                                        {
                                            lableRows = "0";
                                            obsvalue[num] = 0;
                                            // Field num holds a 14-character value starting at
                                            // column 3 + 16*num, followed by two flag columns that
                                            // are ignored. It is read only if the line reaches the
                                            // field's end; e.g. num 2 starts at column 35 and
                                            // needs a length of at least 49.
                                            if (oneRows.Length >= (num * 16) + 17)
                                            {
                                                lableRows = oneRows.Substring(3 + (16 * num), 14);
                                            }
                                            // Spaces and control characters are stripped and an
                                            // empty field becomes "0", so a missing observation is
                                            // stored as 0, which the extractors treat as absent.
                                            lableRows = lableRows.Replace(" ", "");
                                            lableRows = lableRows.Replace("\r", "");
                                            lableRows = lableRows.Replace("\n", "");
                                            lableRows = lableRows.Replace("\t", "");
                                            if (lableRows == "")
                                            {
                                                lableRows = "0";
                                            }
                                            // Text that still is not a number makes double.Parse
                                            // throw, which ends the whole load through the catch
                                            // at the end.
                                            obsvalue[num] = double.Parse(lableRows, CultureInfo.InvariantCulture);
                                        }
                                        // GPS bands 1, 2 and 5 go into the same GpsObsev; each
                                        // call writes only its own band's fields.
                                        GetGPSObs("1", header.gps_obstypelist, obsvalue, ref tempgpsobs);
                                        GetGPSObs("2", header.gps_obstypelist, obsvalue, ref tempgpsobs);
                                        GetGPSObs("5", header.gps_obstypelist, obsvalue, ref tempgpsobs);
                                        listGPSObserv.Add(tempgpsobs);
                                        break;
                                    case 'R':
                                        GlonassObsev tempgloobs = new GlonassObsev();
                                        obsvalue = new double[header.glo_obstypelist.Count];
                                        tempgloobs.Prn = short.Parse(oneRows.Substring(1, 2));
                                        //对找到的观测值进行赋值
                                        for (var num = 0; num < header.glo_obstypelist.Count; num++)
                                        {
                                            lableRows = "0";
                                            obsvalue[num] = 0;
                                            if (oneRows.Length >= (num * 16) + 17)
                                            {
                                                lableRows = oneRows.Substring(3 + (16 * num), 14);
                                            }
                                            lableRows = lableRows.Replace(" ", "");
                                            lableRows = lableRows.Replace("\r", "");
                                            lableRows = lableRows.Replace("\n", "");
                                            lableRows = lableRows.Replace("\t", "");
                                            if (lableRows == "")
                                            {
                                                lableRows = "0";
                                            }
                                            obsvalue[num] = double.Parse(lableRows, CultureInfo.InvariantCulture);
                                        }
                                        // GLONASS uses bands 1, 2 and 3, and Galileo below uses 1,
                                        // 5, 7 and 8.
                                        GetGLOObs("1", header.glo_obstypelist, obsvalue, ref tempgloobs);
                                        GetGLOObs("2", header.glo_obstypelist, obsvalue, ref tempgloobs);
                                        GetGLOObs("3", header.glo_obstypelist, obsvalue, ref tempgloobs);
                                        listGLOObserv.Add(tempgloobs);
                                        break;
                                    case 'E':
                                        GALObsev tempgalobs = new GALObsev();
                                        obsvalue = new double[header.geo_obstypelist.Count];
                                        tempgalobs.Prn = short.Parse(oneRows.Substring(1, 2));
                                        //对找到的观测值进行赋值
                                        for (var num = 0; num < header.geo_obstypelist.Count; num++)
                                        {
                                            lableRows = "0";
                                            obsvalue[num] = 0;
                                            if (oneRows.Length >= (num * 16) + 17)
                                            {
                                                lableRows = oneRows.Substring(3 + (16 * num), 14);
                                            }
                                            lableRows = lableRows.Replace(" ", "");
                                            lableRows = lableRows.Replace("\r", "");
                                            lableRows = lableRows.Replace("\n", "");
                                            lableRows = lableRows.Replace("\t", "");
                                            if (lableRows == "")
                                            {
                                                lableRows = "0";
                                            }
                                            obsvalue[num] = double.Parse(lableRows, CultureInfo.InvariantCulture);
                                        }
                                        GetGALObs("1", header.geo_obstypelist, obsvalue, ref tempgalobs);
                                        GetGALObs("5", header.geo_obstypelist, obsvalue, ref tempgalobs);
                                        GetGALObs("7", header.geo_obstypelist, obsvalue, ref tempgalobs);
                                        GetGALObs("8", header.geo_obstypelist, obsvalue, ref tempgalobs);
                                        listGALObserv.Add(tempgalobs);
                                        break;
                                    case 'C':
                                        CmpObsev tempcmpobs = new CmpObsev();
                                        obsvalue = new double[header.cmp_obstypelist.Count];
                                        tempcmpobs.Prn = short.Parse(oneRows.Substring(1, 2));
                                        //对找到的观测值进行赋值
                                        for (var num = 0; num < header.cmp_obstypelist.Count; num++)
                                        {
                                            lableRows = "0";
                                            obsvalue[num] = 0;
                                            if (oneRows.Length >= (num * 16) + 17)
                                            {
                                                lableRows = oneRows.Substring(3 + (16 * num), 14);
                                            }
                                            lableRows = lableRows.Replace(" ", "");
                                            lableRows = lableRows.Replace("\r", "");
                                            lableRows = lableRows.Replace("\n", "");
                                            lableRows = lableRows.Replace("\t", "");
                                            if (lableRows == "")
                                            {
                                                lableRows = "0";
                                            }
                                            obsvalue[num] = double.Parse(lableRows, CultureInfo.InvariantCulture);
                                        }
                                        //不同于之前的版本，确定频率，并且数据进行区分
                                        GetCMPObsBeiDou3(BDSObsType.B1I, header.cmp_obstypelist, obsvalue, ref tempcmpobs);
                                        // The five BeiDou signals each write their own fields of
                                        // tempcmpobs, so the order of these calls does not change
                                        // the result.
                                        GetCMPObsBeiDou3(BDSObsType.B2I, header.cmp_obstypelist, obsvalue, ref tempcmpobs);
                                        GetCMPObsBeiDou3(BDSObsType.B3I, header.cmp_obstypelist, obsvalue, ref tempcmpobs);
                                        GetCMPObsBeiDou3(BDSObsType.B1C, header.cmp_obstypelist, obsvalue, ref tempcmpobs);
                                        GetCMPObsBeiDou3(BDSObsType.B2a, header.cmp_obstypelist, obsvalue, ref tempcmpobs);
                                        listCMPObserv.Add(tempcmpobs);
                                        break;
                                    default:
                                        // Lines of other systems are skipped, including 'S' and
                                        // 'J', whose code lists the header did build; continue
                                        // moves on to the next satellite line.
                                        continue;
                                }
                            }
                            // Only systems with at least one satellite in this epoch get their
                            // arrays, counts and time set; the rest of oneEpochObserv stays as its
                            // constructor left it.
                            if (listGPSObserv.Count > 0)
                            {
                                oneEpochObserv.Gps.GpsObsevN = listGPSObserv.ToArray();
                                oneEpochObserv.Gps.obsnum = listGPSObserv.Count;
                                oneEpochObserv.Gps.Gpstime = tempTime.Clone();
                            }
                            if (listGLOObserv.Count > 0)
                            {
                                oneEpochObserv.Glo.GlonassObsevN = listGLOObserv.ToArray();
                                oneEpochObserv.Glo.obsnum = listGLOObserv.Count;
                                // GLONASS gets a tk value computed from the epoch time and the
                                // header leap seconds rather than a stored GPS time.
                                oneEpochObserv.Glo.tk = Constant.GetTKFromGT(tempTime, (int)header.leapSeconds);
                            }
                            if (listCMPObserv.Count > 0)
                            {
                                oneEpochObserv.Cmp.CmpObsevN = listCMPObserv.ToArray();
                                oneEpochObserv.Cmp.obsnum = listCMPObserv.Count;
                                oneEpochObserv.Cmp.Gpstime = tempTime.Clone();
                            }
                            if (listGALObserv.Count > 0)
                            {
                                oneEpochObserv.Gal.GALObsevN = listGALObserv.ToArray();
                                oneEpochObserv.Gal.obsnum = listGALObserv.Count;
                                oneEpochObserv.Gal.Gpstime = tempTime.Clone();
                            }
                            listObserv.Add(oneEpochObserv);
                            // While a site is active, its starttime is set on the first credited
                            // epoch (epochcount 0), and each credited epoch raises the count and
                            // moves endtime forward.
                            if (flagINFO == 1)
                            {
                                if (header.listinfo[header.listinfo.Count - 1].epochcount.Equals(0))
                                {
                                    header.listinfo[header.listinfo.Count - 1].starttime = oneEpochObserv.EpochTime.Clone();
                                }
                                header.listinfo[header.listinfo.Count - 1].epochcount++;
                                header.listinfo[header.listinfo.Count - 1].endtime = oneEpochObserv.EpochTime.Clone();
                            }
                        }
                        else
                        {
                            continue;
                        }
                    }
                }
                //时间转换
                for (int i = 0; i < header.listinfo.Count; i++)
                {
                    // After reading, every site's start and end time is shifted back by the header
                    // leap-second value.
                    header.listinfo[i].starttime -= header.leapSeconds;
                    header.listinfo[i].endtime -= header.leapSeconds;
                }
                //关闭文档
                sr.Close();
                return true;
            }
            catch (Exception)
            {
                if (sr != null)
                {
                    sr.Close();
                }
                // This path also returns true, so a true result alone does not show that every
                // epoch was read.
                return true;
            }
        }


        /// <summary>
        /// parse2double函数
        /// </summary>
        private static bool TryParse(string p, out double p_2)
        {
            // Parses with the invariant culture; any exception, such as for null or malformed
            // text, gives 0 and false, so callers that ignore the result get 0.
            try
            {
                p_2 = double.Parse(p, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                p_2 = 0;
                return false;
            }
        }


        /// <summary>
        /// rinex3.0x格式的gps观测值解析
        /// </summary>
        /// <param name="type">频率波段</param>
        /// <param name="obstype">观测类型</param>
        /// <param name="val">观测数值</param>
        /// <param name="gpsobs">储存的容器</param>
        /// <returns>一个测试值</returns>
        public static double GetGPSObs(string
            type, List
                <string> obstype, double[] val, ref GpsObsev gpsobs)
        {
            // j is the index of the current code in both obstype and val.
            int j = 0;
            // k counts channels of this band already found: zero sends the next match to the
            // primary fields, and any later match to the "A" fields.
            int k = 0;
            int i;
            string obskey;
            // Band-1 channel letters in priority order; the header's first present C1x code
            // becomes primary, so with C1C and C1W present, C1C fills C1 and C1W fills P1.
            string[] channel1 = {"C", "P", "W", "Y", "M", "S", "L", "X"};
            // Band-2 priority order; with C2W and C2L present, L comes before W here, so C2L fills
            // P2 and C2W fills C2A.
            string[] channel2 = {"C", "D", "S", "L", "W", "P", "X", "Y", "M", "N"};
            // Band 5 tries I, then Q, then X.
            string[] channel5 = {"I", "Q", "X"};
            //1波段
            if (type[0] == '1')
            {
                // The bounds 8, 10 and 3 match the lengths of the three channel arrays.
                for (i = 0; i < 8; i++)
                {
                    //用与判定信号类型之间包含关系
                    obskey = "C" + "1" + channel1[i];
                    // A channel counts as present only if its C code is in the header; its L, S
                    // and D values are then looked up with the same channel letter.
                    if (obstype.Contains(obskey) && k == 0)
                    {
                        //只在该类型的观测值下进行判定，若存在就返回位置序号给j
                        j = obstype.IndexOf("C" + "1" + channel1[i]);
                        //如果存在则赋值观测值
                        if (j >= 0 && val[j] != 0)
                        {
                            // A zero value means a blank field, so nothing is stored and the
                            // channel is not set.
                            gpsobs.C1 = val[j];
                            // GetChannel gets the letter followed by the band, e.g. "W1" for code
                            // C1W.
                            gpsobs.Ch1 = GetChannel(channel1[i] + "1");
                        }
                        j = obstype.IndexOf("L" + "1" + channel1[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.L1 = val[j];
                        }
                        j = obstype.IndexOf("S" + "1" + channel1[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.S1 = val[j];
                        }
                        j = obstype.IndexOf("D" + "1" + channel1[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.D1 = val[j];
                        }
                        k++;
                    }
                    else if (obstype.Contains(obskey) && k != 0)
                    {
                        // Each later present channel overwrites the "A" fields of the one before,
                        // so with three present codes the third ends up in P1 and Ch1A.
                        j = obstype.IndexOf("C" + "1" + channel1[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.P1 = val[j];
                            gpsobs.Ch1A = GetChannel(channel1[i] + "1");
                        }
                        j = obstype.IndexOf("L" + "1" + channel1[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.L1A = val[j];
                        }
                        j = obstype.IndexOf("S" + "1" + channel1[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.S1A = val[j];
                        }
                        j = obstype.IndexOf("D" + "1" + channel1[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.D1A = val[j];
                        }
                        k++;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            else if (type[0] == '2')
            {
                // Band 2 follows the same primary-then-"A" rule over ten channel letters.
                for (i = 0; i < 10; i++)
                {
                    obskey = "C" + "2" + channel2[i];
                    if (obstype.Contains(obskey) && k == 0)
                    {
                        j = obstype.IndexOf("C" + "2" + channel2[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            // The primary band-2 pseudorange goes to P2 whatever its channel
                            // letter, and a secondary one to C2A.
                            gpsobs.P2 = val[j];
                            gpsobs.Ch2 = GetChannel(channel2[i] + "2");
                        }
                        j = obstype.IndexOf("L" + "2" + channel2[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.L2 = val[j];
                        }
                        j = obstype.IndexOf("S" + "2" + channel2[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.S2 = val[j];
                        }
                        j = obstype.IndexOf("D" + "2" + channel2[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.D2 = val[j];
                        }
                        k++;
                    }
                    else if (obstype.Contains(obskey) && k != 0)
                    {
                        j = obstype.IndexOf("C" + "2" + channel2[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.C2A = val[j];
                            gpsobs.Ch2A = GetChannel(channel2[i] + "2");
                        }
                        j = obstype.IndexOf("L" + "2" + channel2[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.L2A = val[j];
                        }
                        j = obstype.IndexOf("S" + "2" + channel2[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.S2A = val[j];
                        }
                        j = obstype.IndexOf("D" + "2" + channel2[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.D2A = val[j];
                        }
                        k++;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            else if (type[0] == '5')
            {
                // Band 5 uses the same rule over three letters; a type whose first character is
                // not 1, 2 or 5 leaves gpsobs unchanged.
                for (i = 0; i < 3; i++)
                {
                    obskey = "C" + "5" + channel5[i];
                    if (obstype.Contains(obskey) && k == 0)
                    {
                        j = obstype.IndexOf("C" + "5" + channel5[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.P5 = val[j];
                            gpsobs.Ch5 = GetChannel(channel5[i] + "5");
                        }
                        j = obstype.IndexOf("L" + "5" + channel5[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.L5 = val[j];
                        }
                        j = obstype.IndexOf("S" + "5" + channel5[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.S5 = val[j];
                        }
                        j = obstype.IndexOf("D" + "5" + channel5[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.D5 = val[j];
                        }
                        k++;
                    }
                    else if (obstype.Contains(obskey) && k != 0)
                    {
                        j = obstype.IndexOf("C" + "5" + channel5[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.P5A = val[j];
                            gpsobs.Ch5A = GetChannel(channel5[i] + "5");
                        }
                        j = obstype.IndexOf("L" + "5" + channel5[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.L5A = val[j];
                        }
                        j = obstype.IndexOf("S" + "5" + channel5[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.S5A = val[j];
                        }
                        j = obstype.IndexOf("D" + "5" + channel5[i]);
                        if (j >= 0 && val[j] != 0)
                        {
                            gpsobs.D5A = val[j];
                        }
                        k++;
                    }
                    else
                    {
                        continue;
                    }
                }
            }
            // The result is always 0; values reach the caller only through gpsobs.
            return 0;
        }
    }
}
