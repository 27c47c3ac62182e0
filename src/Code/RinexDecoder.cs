/*
 * Reads and writes GNSS survey files: RINEX 2.x observation files, RINEX 2.x navigation files for
 * GPS, GLONASS, BeiDou and Galileo, and comma-separated RSP station-occupation files. Load_OFile
 * and Load_NAVFile read the RINEX version from the first line of a file. They then either parse
 * 2.x content with the loaders here or pass the file to Rinex301. Observation parsing builds one
 * EpochObserv per epoch with satellites split by system, and turns flag-3 site events into
 * OneKinematic entries in header.listinfo. Navigation loaders parse fixed-column ephemeris records
 * and convert each clock epoch to GPS week and second. OutputRSPFile writes the S/K line pairs
 * that the Ver2.0 branch of Load_RSPFile reads back, and the two filter methods post-process
 * arrays of epochs that are already loaded.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Globalization;
using System.Windows.Forms;
using GPSData;

namespace Code
{
    /// <summary>
    /// RINEX文件解码器
    /// </summary>
    public class RinexDecoder
    {
        /// <summary>
        /// 解码TRIMBLE RSP文件
        /// </summary>
        /// <param name="file">RSP文件路径</param>
        public static List<OneKinematic> Load_RSPFile(string file, DateTime firstepochtime)
        {
            // Parses an RSP file into one OneKinematic per station occupation. An S line opens an
            // occupation and stores its name, antenna height and XYZ. Each later K line emits a
            // record from those stored values, with the S time as start and the K time as end. Any
            // exception (missing file, short field, bad number) ends the read and returns an empty
            // list, so partial results are never returned.
            List<OneKinematic> list = new List<OneKinematic>();
            try
            {
                StreamReader sr = new StreamReader(file, Encoding.Default);
                string strLine;
                string[] strArr;

                // This state carries from the last S line into every following K line. A K line
                // before any S line gets an empty name, zero height, zero coordinates and a
                // default-constructed GPStime start.
                GPStime newstarttime = new GPStime();
                // oldtime starts as firstepochtime because the older format has no date column.
                // Its year, month and day are reused for every line of that format.
                DateTime oldtime = firstepochtime;
                string name = "";
                double dh = 0.0;
                double x = 0.0;
                double y = 0.0;
                double z = 0.0;

                // An empty file gives an empty list. The first line is kept because in the older
                // format it is already a data line.
                if (!sr.EndOfStream)
                {
                    strLine = sr.ReadLine();
                }
                else return new List<OneKinematic>();

                // In the Ver2.0 format the first line only carries the version tag (as
                // OutputRSPFile writes it), and it is not parsed as data. Each following line then
                // carries its own date.
                if (strLine.Contains("Ver2.0") || strLine.Contains("ver2.0"))
                {
                    while (!sr.EndOfStream)
                    {
                        strLine = sr.ReadLine();
                        strLine.Trim();
                        strArr = strLine.Split(',');

                        // Lines with fewer than seven comma fields, such as blank lines, are
                        // skipped. Fields are: 0 number, 1 record type, 2 name, 3 date as
                        // yyyymmdd, 4 time as hhmmss.ss, 5 to 7 X/Y/Z, 8 antenna height.
                        if (strArr.Length >= 7)
                        {
                            // The record number is parsed but not kept, so a non-numeric number
                            // still throws and ends the load with an empty list.
                            int number = int.Parse(strArr[0]);
                            int year = int.Parse(strArr[3].Substring(0, 4));
                            int month = int.Parse(strArr[3].Substring(4, 2));
                            int day = int.Parse(strArr[3].Substring(6, 2));
                            int hour = int.Parse(strArr[4].Substring(0, 2));
                            int min = int.Parse(strArr[4].Substring(2, 2));
                            // Seconds are the five characters after hhmm. For example, the time
                            // field 093005.25 gives 9:30 and 5.25 s, and the fraction scaled by
                            // 1000 and truncated gives 250 ms.
                            double sec = double.Parse(strArr[4].Substring(4, 5), CultureInfo.InvariantCulture);
                            oldtime = new DateTime(year, month, day, hour, min, (int)sec,
                                       (int)((sec - (int)sec) * 1000));

                            // Every K line emits a record. Two K lines after one S line therefore
                            // give two records with the same name, coordinates and start time but
                            // different end times.
                            if (strArr[1] == "K")
                            {
                                OneKinematic info = new OneKinematic();
                                info.markername = name;
                                info.deltaH = dh;
                                // anttype 1 marks records built from RSP lines; the site entries
                                // built by Load_OFile2X from flag-3 events get anttype 0 instead.
                                info.anttype = 1;
                                info.starttime = newstarttime.Clone();
                                info.endtime = new GPStime(oldtime);
                                info.X = x;
                                info.Y = y;
                                info.Z = z;
                                list.Add(info);
                            }
                            else if (strArr[1] == "S")
                            {
                                // The height is read from index 8, so a Ver2.0 S line needs at
                                // least nine fields. With only seven or eight fields the index
                                // error ends the whole load with an empty list.
                                name = strArr[2].Trim();
                                dh = double.Parse(strArr[8], CultureInfo.InvariantCulture);
                                newstarttime = new GPStime(oldtime);
                                x = double.Parse(strArr[5], CultureInfo.InvariantCulture);
                                y = double.Parse(strArr[6], CultureInfo.InvariantCulture);
                                z = double.Parse(strArr[7], CultureInfo.InvariantCulture);
                            }
                        }
                    }
                }
                else
                {
                    // The older format has no version line, so the first line already read is
                    // processed before any further read. The fields shift left by one because
                    // there is no date column: 3 time, 4 to 6 X/Y/Z, 7 height.
                    while (true)
                    {
                        strLine.Trim();
                        strArr = strLine.Split(',');

                        // Unlike the Ver2.0 branch, no field-count check is made here. Any line
                        // that lacks these fields throws and ends the load with an empty list.
                        int number = int.Parse(strArr[0]);
                        int hour = int.Parse(strArr[3].Substring(0, 2));
                        int min = int.Parse(strArr[3].Substring(2, 2));
                        double sec = double.Parse(strArr[3].Substring(4, 5), CultureInfo.InvariantCulture);
                        // The date comes from oldtime. oldtime is seeded from firstepochtime and
                        // is only ever rebuilt with its own date, so every line lands on that one
                        // day.
                        oldtime = new DateTime(oldtime.Year, oldtime.Month, oldtime.Day, hour, min, (int)sec,
                                   (int)((sec - (int)sec) * 1000));

                        if (strArr[1] == "K")
                        {
                            OneKinematic info = new OneKinematic();
                            info.markername = name;
                            info.deltaH = dh;
                            info.anttype = 1;
                            info.starttime = newstarttime.Clone();
                            info.endtime = new GPStime(oldtime);
                            info.X = x;
                            info.Y = y;
                            info.Z = z;
                            list.Add(info);
                        }
                        else if (strArr[1] == "S")
                        {
                            // The S handling matches the Ver2.0 branch with indices one lower:
                            // name at 2, XYZ at 4 to 6 and height at 7.
                            name = strArr[2].Trim();
                            dh = double.Parse(strArr[7], CultureInfo.InvariantCulture);
                            newstarttime = new GPStime(oldtime);
                            x = double.Parse(strArr[4], CultureInfo.InvariantCulture);
                            y = double.Parse(strArr[5], CultureInfo.InvariantCulture);
                            z = double.Parse(strArr[6], CultureInfo.InvariantCulture);
                        }

                        // The read sits at the end of the loop so the header-less first line is
                        // handled before anything else is read. The loop exits once no line
                        // remains.
                        if (sr.EndOfStream)
                            break;
                        else
                            strLine = sr.ReadLine();
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                // The exception is discarded, so callers see an empty list just as they would for
                // an empty file.
                return new List<OneKinematic>();
            }
            return list;
        }


        public static bool OutputRSPFile(string Path, List<OneKinematic> KinInfos)
        {
            try
            {
                // Writes KinInfos in the Ver2.0 layout that Load_RSPFile reads. The file has a
                // version line, then for each entry an S line at starttime and a K line at
                // endtime, numbered 2i+1 and 2i+2. Any exception returns false, and an empty list
                // gives a file with only the version line.
                StreamWriter sw = new StreamWriter(Path);
                // The version tag sends Load_RSPFile into its dated Ver2.0 branch when the file is
                // read back.
                sw.WriteLine("Ver2.0");

                for (int i = 0; i < KinInfos.Count; i++)
                {
                    DateTime dt = KinInfos[i].starttime.datetime;
                    // Date and time become yyyymmdd,hhmmss.ss, with milliseconds kept as two
                    // decimals of the seconds. For example, 5 s and 250 ms gives 05.25, which
                    // matches the five-character seconds read in Load_RSPFile.
                    string date = dt.Year.ToString() + dt.Month.ToString("00") + dt.Day.ToString("00") + "," +
                                  dt.Hour.ToString("00") + dt.Minute.ToString("00") + (dt.Second + dt.Millisecond / 1000.0).ToString("00.00", CultureInfo.InvariantCulture);

                    // The name is padded to six characters and each coordinate is written with
                    // four decimals and padded to 14, followed by the antenna height. The trailing
                    // comma leaves an empty tenth field, so the reader sees enough fields to take
                    // the height from index 8.
                    sw.WriteLine((2 * i + 1).ToString() + ",S," + KinInfos[i].markername.PadRight(6) + "," + date + ","
                        + KinInfos[i].X.ToString("0.0000", CultureInfo.InvariantCulture).PadLeft(14) + "," + KinInfos[i].Y.ToString("0.0000", CultureInfo.InvariantCulture).PadLeft(14)
                        + "," + KinInfos[i].Z.ToString("0.0000", CultureInfo.InvariantCulture).PadLeft(14) + ","
                        + KinInfos[i].deltaH.ToString("0.0000", CultureInfo.InvariantCulture) + ",");

                    dt = KinInfos[i].endtime.datetime;
                    date = dt.Year.ToString() + dt.Month.ToString("00") + dt.Day.ToString("00") + "," +
                                  dt.Hour.ToString("00") + dt.Minute.ToString("00") + (dt.Second + dt.Millisecond / 1000.0).ToString("00.00", CultureInfo.InvariantCulture);

                    // The K line repeats the coordinates and height and appends _K1 to the name.
                    // Load_RSPFile uses only the K line's time and rebuilds the entry from the S
                    // line before it, so a round trip keeps the S values.
                    sw.WriteLine((2 * i + 2).ToString() + ",K," + (KinInfos[i].markername + "_K1").PadRight(6) + "," + date + ","
                        + KinInfos[i].X.ToString("0.0000", CultureInfo.InvariantCulture).PadLeft(14) + "," + KinInfos[i].Y.ToString("0.0000", CultureInfo.InvariantCulture).PadLeft(14)
                        + "," + KinInfos[i].Z.ToString("0.0000", CultureInfo.InvariantCulture).PadLeft(14) + ","
                        + KinInfos[i].deltaH.ToString("0.0000", CultureInfo.InvariantCulture) + ",");
                }

                sw.Close();
            }
            catch (Exception ex)
            {
                return false;
            }

            return true;
        }




        /// <summary>
        /// 加载观测文件
        /// </summary>
        /// <param name="FILESTRING"></param>
        /// <param name="listObserv"></param>
        /// <param name="header"></param>
        /// <returns></returns>
        public static bool Load_OFile(string FILESTRING, List<EpochObserv> listObserv, ref RinexHeader header)
        {
            // Reads only the first line to find the RINEX version, then passes the path to a
            // version-specific loader that opens the file again. Versions 2.x go to Load_OFile2X,
            // 3.04 and later to Rinex301.Load_OFile_304, other 3.x versions to
            // Rinex301.Load_OFile, and anything else returns false. The site list is reset first
            // so each call starts with no site entries.
            header.listinfo = new List<OneKinematic>();
            StreamReader sr = new StreamReader(FILESTRING);
            string header2 = sr.ReadLine();

            string lastword = "";
            // Header labels start at column 60, so a first line of 60 characters or fewer has no
            // label and the file is rejected.
            if (header2.Length > 60)
                lastword = header2.Substring(60, header2.Length - 60).Trim();
            if (lastword != "" && lastword == "RINEX VERSION / TYPE")
            {
                // Columns 0-8 hold the version, 20-39 the file type and 40-59 the satellite
                // system. The version is trimmed so that its first character and its numeric value
                // can be tested below.
                header.rinexVersion = header2.Substring(0, 9).Trim();
                header.rinexFileType = header2.Substring(20, 20);
                header.defaultSatelliteSystem = header2.Substring(40, 20);
                // Only G or M in column 40 sets UsedSys: G gives {1,0,0,0,0} and M gives
                // {1,1,1,0,0}. Any other letter leaves the existing value unchanged.
                if (header2[40] == 'G')
                    header.UsedSys = new int[] { 1, 0, 0, 0, 0 };
                else if (header2[40] == 'M')
                    header.UsedSys = new int[] { 1, 1, 1, 0, 0 };
            }
            else
            {
                sr.Close();
                return false;
            }
            // The reader is closed here because whichever loader is chosen opens the file again
            // from the start.
            sr.Close();

            // Only the first character of the version picks the branch, so 2.10 and 2.11 both go
            // to Load_OFile2X.
            if (header.rinexVersion.Substring(0, 1) == "2")
            {
                // header is passed by ref and header.listinfo as the out argument, so both name
                // the same storage. The new list that Load_OFile2X assigns at its start is
                // therefore the one its body fills through header.listinfo.
                return Load_OFile2X(FILESTRING, listObserv, ref header, out header.listinfo);
            }
            else if (header.rinexVersion.Substring(0, 1) == "3")
            {
                // The trimmed version is parsed as an invariant-culture number. For example, 3.02
                // goes to the older Rinex301 loader and 3.04 or 3.05 to the newer one.
                if (Convert.ToDouble(header.rinexVersion, CultureInfo.InvariantCulture) >= 3.04)
                    return Rinex301.Load_OFile_304(FILESTRING, listObserv, ref header);
                else
                    return Rinex301.Load_OFile(FILESTRING, listObserv, ref header);
            }
            else return false;
        }


        public static bool Load_OFileHeader(string FILESTRING, ref RinexHeader header)
        {
            // Reads only header fields: version, type, system, program, agency, marker name and
            // marker number. No observation data is read. Returns false when the first line does
            // not carry the RINEX VERSION / TYPE label.
            StreamReader sr = new StreamReader(FILESTRING);
            string lineStr,lastword="";
            lineStr = sr.ReadLine();
                // The label test reads 20 characters from column 60, so the first line must be at
                // least 80 characters long.
                if (lineStr != ""
                    && lineStr.Substring(60, 20).Trim() == "RINEX VERSION / TYPE")
                {

                    header.rinexVersion = lineStr.Substring(0, 9).Trim();
                    header.rinexFileType = lineStr.Substring(20, 20);
                    header.defaultSatelliteSystem = lineStr.Substring(40, 20);
                  
                }
                else
                {
                    sr.Close();
                    return false;//不是观测文件，直接报错退出.
                }
                lineStr = sr.ReadLine();

                // The loop below runs while each line has a label. A line of 60 characters or
                // fewer gives an empty label and ends the scan, as does END OF HEADER, so a short
                // second line leaves these fields unset.
                if (lineStr.Length > 60)
                    lastword = lineStr.Substring(60, lineStr.Length - 60).Trim();
            while (lastword != "" && lastword != "END OF HEADER")
            {
                switch (lastword)
                {
                    // The program name is the first 20 columns and the agency the next 20; the
                    // date in columns 40-59 is not kept.
                    case "PGM / RUN BY / DATE"://头时的信息
                        header.nameOfPGM = lineStr.Substring(0, 20).Trim();
                        header.nameOfAgency = lineStr.Substring(20, 20).Trim();
                        break;
                    case "MARKER NAME":
                        header.markerName = lineStr.Substring(0, 60).Trim();
                        break;
                    case "MARKER NUMBER":
                        header.markerNumber = lineStr.Substring(0, 20).Trim();
                        break;
                }


                lineStr = sr.ReadLine();

                // Recomputing the label on every line, and clearing it for short lines, is what
                // stops the loop. Labels other than the three above are read past.
                if (lineStr.Length > 60)
                    lastword = lineStr.Substring(60, lineStr.Length - 60).Trim();
                else
                    lastword = "";
            }
            sr.Close();
            return true;

        }




        /// <summary>
        /// 读取2.0的格式下的观测文件
        /// </summary>
        /// <param name="FILESTRING">观测文件的完整路径</param>
        /// <param name="listObserv">目标观测文件中的数据</param>
        /// <param name="header">观测文件头</param>
        /// <param name="listinfo">标志点信息</param>
        /// <returns></returns>
        public static bool Load_OFile2X(string FILESTRING, List<EpochObserv> listObserv, ref RinexHeader header, out List<OneKinematic> listinfo)
        {
            // Parses a RINEX 2.x observation file in two passes over one reader. The header loop
            // records each observation type's 1-based position along with other header fields. The
            // body loop then adds epochs to listObserv and site events to header.listinfo. Any
            // exception closes the reader and returns false, and listObserv keeps the epochs
            // already added.
            listinfo = new List<OneKinematic>();
            string STRING = "";
            StreamReader sr = null;
            try
            {
                int obstypenum = 0;
                // Each variable holds the 1-based position of one observation type in the header
                // list, or -1 when the type is absent. With -1, the later test k == position - 5j
                // - 1 needs a negative k, so an absent type is never stored. C5 positions are kept
                // in p5.
                int c1 = -1, p1 = -1, c2 = -1, p2 = -1, p5 = -1, c7 = -1, c8 = -1, l1 = -1,
                    l2 = -1, l5 = -1, l7 = -1, l8 = -1, s1 = -1, s2 = -1, s5 = -1, s7 = -1, s8 = -1,
                    d1 = -1, d2 = -1, d5 = -1, d7 = -1, d8 = -1;
                bool endofheader = false;
                sr = new StreamReader(FILESTRING, Encoding.Default);
                while (!endofheader)
                {
                    // A file that ends before END OF HEADER returns false.
                    STRING = sr.ReadLine();
                    if (STRING == null)
                    {
                        sr.Close();
                        return false;
                    }

                    // Header records are recognised by label text anywhere in the line, and the
                    // branches are tried in order, so the first matching label wins.
                    if (STRING.IndexOf("# / TYPES OF OBSERV") != -1)//观测值类型个数
                    {
                        int START = 0;
                        // The count is in the first six columns, and each line lists nine
                        // 6-character types, so (n-1)/9+1 lines are read. For example, 12 types
                        // need two lines, and the second holds 12 - 9 = 3 entries.
                        obstypenum = int.Parse(STRING.Substring(0, 6));
                        for (int k = 0; k < ((obstypenum - 1) / 9 + 1); k++) //对行数进行循环
                        {
                            if (k != 0)
                            {
                                // A continuation line must repeat the label. If it does not, the
                                // type scan stops early and the line just read is not handled as
                                // another header record.
                                STRING = sr.ReadLine();//读取下一行并分析当前行的观测值类型
                                if (STRING.IndexOf("# / TYPES OF OBSERV") == -1)
                                {
                                    break;
                                }
                            }

                            int col = 9;  //确定表头的列数
                            if (k == (obstypenum - 1) / 9)
                            {
                                col = obstypenum - ((obstypenum - 1) / 9) * 9;
                            }
                            else
                            {
                                col = 9;
                            }
                            for (int j = 1; j <= col; j++)
                            {
                                // Entry j of line k starts at column 6j, after the six count
                                // columns, and maps to position j + 9k. For example, the 11th type
                                // is j = 2 on line k = 1. A later duplicate of the same code
                                // overwrites the earlier position.
                                string tempstr = STRING.Substring(START + j * 6, 6);
                                switch (tempstr)
                                {
                                    case "    C1": c1 = j + k * 9; header.start_C1 = 1; break;
                                    case "    P1": p1 = j + k * 9; header.start_P1 = 1; break;
                                    case "    C2": c2 = j + k * 9; header.start_C2 = 1; break;
                                    case "    P2": p2 = j + k * 9; header.start_P2 = 1; break;
                                    case "    C5": p5 = j + k * 9; header.start_P5 = 1; break;
                                    case "    C7": c7 = j + k * 9; header.start_C7 = 1; break;
                                    case "    C8": c8 = j + k * 9; header.start_C8 = 1; break;
                                    case "    L1": l1 = j + k * 9; header.start_L1 = 1; break;
                                    case "    L2": l2 = j + k * 9; header.start_L2 = 1; break;
                                    case "    L5": l5 = j + k * 9; header.start_L5 = 1; break;
                                    case "    L7": l7 = j + k * 9; header.start_L7 = 1; break;
                                    case "    L8": l8 = j + k * 9; header.start_L8 = 1; break;
                                    case "    S1": s1 = j + k * 9; header.start_S1 = 1; break;
                                    case "    S2": s2 = j + k * 9; header.start_S2 = 1; break;
                                    case "    S5": s5 = j + k * 9; header.start_S5 = 1; break;
                                    case "    S7": s7 = j + k * 9; header.start_S7 = 1; break;
                                    case "    S8": s8 = j + k * 9; header.start_S8 = 1; break;
                                    case "    D1": d1 = j + k * 9; header.start_D1 = 1; break;
                                    case "    D2": d2 = j + k * 9; header.start_D2 = 1; break;
                                    case "    D5": d5 = j + k * 9; header.start_D5 = 1; break;
                                    case "    D7": d7 = j + k * 9; header.start_D7 = 1; break;
                                    case "    D8": d8 = j + k * 9; header.start_D8 = 1; break;
                                }
                            }
                        }
                    }
                    else if (STRING.IndexOf("MARKER NAME") != -1)
                    {
                        header.markerName = STRING.Substring(0, STRING.IndexOf("MARKER NAME")).Trim();
                    }
                    else if (STRING.IndexOf("MARKER NUMBER") != -1)
                    {
                        header.markerNumber = STRING.Substring(0, STRING.IndexOf("MARKER NUMBER")).Trim();
                    }
                    else if (STRING.IndexOf("REC # / TYPE / VERS") != -1)
                    {
                        // Receiver number, type and version are three 20-column fields.
                        header.receiverNumber = STRING.Substring(0, 20).Trim();
                        header.receiverType = STRING.Substring(20, 20).Trim();
                        header.receiverVersion = STRING.Substring(40, 20).Trim();
                    }
                    else if (STRING.IndexOf("ANT # / TYPE") != -1)
                    {
                        // Antenna number and type are two 20-column fields; the rest of the line
                        // is not read.
                        header.antennaNumber = STRING.Substring(0, 20).Trim();
                        header.antennaType = STRING.Substring(20, 20).Trim();
                    }
                    else if (STRING.IndexOf("APPROX POSITION XYZ") != -1)
                    {
                        // The coordinates are the first three space-separated tokens. If any token
                        // is missing or fails to parse, all three fall back to 0.0.
                        string[] split = STRING.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        try
                        {
                            header.approxPosX = double.Parse(split[0], CultureInfo.InvariantCulture);
                            header.approxPosY = double.Parse(split[1], CultureInfo.InvariantCulture);
                            header.approxPosZ = double.Parse(split[2], CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex)
                        {
                            header.approxPosX = 0.0;
                            header.approxPosY = 0.0;
                            header.approxPosZ = 0.0;
                        }
                    }
                    else if (STRING.IndexOf("ANTENNA: DELTA H/E/N") != -1)
                    {
                        // Antenna height, east and north offsets are the first three tokens, with
                        // the same all-or-nothing fallback to 0.0.
                        string[] split = STRING.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        try
                        {
                            header.deltaH = double.Parse(split[0], CultureInfo.InvariantCulture);
                            header.deltaE = double.Parse(split[1], CultureInfo.InvariantCulture);
                            header.deltaN = double.Parse(split[2], CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex)
                        {
                            header.deltaH = 0.0;
                            header.deltaE = 0.0;
                            header.deltaN = 0.0;
                        }
                    }
                    else if (STRING.IndexOf("LEAP SECONDS") != -1)
                    {
                        try
                        {
                            // The count is read from the first six columns, and an unparsable
                            // value becomes 0.
                            header.leapSeconds = int.Parse(STRING.Substring(0, 6));
                        }
                        catch (Exception ex)
                        {
                            header.leapSeconds = 0.0;
                        }
                    }
                    else if (STRING.IndexOf("END OF HEADER") != -1)
                    {
                        // END OF HEADER ends the header loop and leaves the reader at the first
                        // data line.
                        endofheader = true;
                    }
                    else continue;
                }
                // listObserv is emptied before the body is read, so it ends up holding only this
                // file's epochs. The marker, antenna and coordinate values below persist across
                // events, so an event that omits a record reuses the previous event's value.
                listObserv.Clear();
                EpochObserv observ = new EpochObserv();
                string strMarkerName = "";
                double deltaH = 0.0, deltaN = 0.0, deltaE = 0.0;
                double crdX = 0.0, crdY = 0.0, crdZ = 0.0;
                // anttype tracks whether epochs extend the latest site entry. It is -1 before any
                // event, 1 after a flag-3 event and 0 after a flag-2 event, and only 1 extends the
                // entry.
                int anttype = -1;
                int nEpochFlag = -1;

                while (!sr.EndOfStream)
                {
                    // A new EpochObserv is made for every line read, but only epoch lines (flag 0
                    // or 1) are added to listObserv.
                    observ = new EpochObserv();
                    STRING = sr.ReadLine();

                    // Epoch lines shorter than 32 characters are skipped. Column 28 holds the
                    // epoch flag and columns 29-31 the count of satellites or following records.
                    if (STRING != null && STRING.Length >= 3)
                    {
                        if (STRING.Length < 32)
                            continue;

                        nEpochFlag = short.Parse(STRING.Substring(28, 1));
                        short numOfSV = short.Parse(STRING.Substring(29, 3));
                        // Under flag 4 the count gives the number of following header records, and
                        // those lines are skipped unread.
                        if (nEpochFlag == 4)
                        {
                            for (int j = 0; j < numOfSV; j++)
                            {
                                STRING = sr.ReadLine();
                            }
                        }
                        else if (nEpochFlag == 3)
                        {
                            // Flag 3 starts a new site. Its header-style records supply the name,
                            // position and antenna offsets. A OneKinematic entry with anttype 0
                            // and no times is then appended, and the epochs that follow fill in
                            // its times and count.
                            OneKinematic obsinfo = new OneKinematic();
                            for (int i = 0; i < numOfSV; i++)
                            {

                                STRING = sr.ReadLine();
                                // Records in an event block are matched by label, and any other
                                // record, such as a comment, is read and ignored.
                                if (STRING.IndexOf("MARKER NAME") != -1)
                                {
                                    strMarkerName = STRING.Substring(0, 60).Trim();
                                }
                                else if (STRING.IndexOf("APPROX POSITION XYZ") != -1)
                                {
                                    string[] split = STRING.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                    // TryParse leaves a value at 0 when a token fails. A line with
                                    // fewer than three tokens throws instead and ends the load.
                                    double.TryParse(split[0], NumberStyles.Float, CultureInfo.InvariantCulture, out crdX);
                                    double.TryParse(split[1], NumberStyles.Float, CultureInfo.InvariantCulture, out crdY);
                                    double.TryParse(split[2], NumberStyles.Float, CultureInfo.InvariantCulture, out crdZ);
                                }
                                else if (STRING.IndexOf("ANTENNA: DELTA H/E/N") != -1)
                                {
                                    string[] split = STRING.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                                    double.TryParse(split[0], NumberStyles.Float, CultureInfo.InvariantCulture, out deltaH);
                                    double.TryParse(split[1], NumberStyles.Float, CultureInfo.InvariantCulture, out deltaE);
                                    double.TryParse(split[2], NumberStyles.Float, CultureInfo.InvariantCulture, out deltaN);
                                }
                            }

                            // The entry copies the current values, so every value that this event
                            // leaves out is carried over from earlier events.
                            obsinfo.markername = strMarkerName;
                            obsinfo.deltaH = deltaH;
                            obsinfo.deltaE = deltaE;
                            obsinfo.deltaN = deltaN;
                            obsinfo.anttype = 0;
                            obsinfo.X = crdX;
                            obsinfo.Y = crdY;
                            obsinfo.Z = crdZ;
                            header.listinfo.Add(obsinfo);
                            anttype = 1;
                            continue;
                        }
                        else if (nEpochFlag == 2)
                        {
                            // Flag 2 records are skipped and anttype becomes 0, so later epochs do
                            // not extend the last site entry.
                            for (int j = 0; j < numOfSV; j++)
                            {
                                sr.ReadLine();
                            }
                            anttype = 0;
                            continue;
                        }
                        else if (nEpochFlag == 0 | nEpochFlag == 1)
                        {
                            // Two-digit years pivot at 80, so 95 becomes 1995 and 05 becomes 2005.
                            // Year to minute are 3-character fields, and seconds occupy columns
                            // 15-25.
                            int year = int.Parse(STRING.Substring(0, 3));
                            if (year < 80)
                                year = year + 2000;
                            else
                                year = year + 1900;
                            int month = int.Parse(STRING.Substring(3, 3));
                            int day = int.Parse(STRING.Substring(6, 3));
                            int hour = int.Parse(STRING.Substring(9, 3));
                            int minute = int.Parse(STRING.Substring(12, 3));
                            double second = double.Parse(STRING.Substring(15, 11), CultureInfo.InvariantCulture);
                            // The epoch GPStime is built from calendar fields, and fractional
                            // seconds are kept.
                            observ.EpochTime = new GPStime(year, month, day, hour, minute, second);

                            // prn and satsys are 1-based with slot 0 unused, which is why they
                            // have numOfSV + 1 entries.
                            short[] prn = new short[numOfSV + 1];
                            int[] satsys = new int[numOfSV + 1];
                            // Satellite IDs come 12 per line after column 32 and continue on extra
                            // lines. For example, 14 satellites take (14-1)/12+1 = 2 lines, and
                            // the second holds 14 - 12 = 2.
                            int NUM = (numOfSV - 1) / 12 + 1;
                            for (int I = 0; I < NUM; I++)
                            {
                                int NUM2 = 12;

                                // The first ID line is the epoch line itself, so only later ID
                                // lines are read here.
                                if (I > 0) STRING = sr.ReadLine();
                                if (I == NUM - 1) NUM2 = numOfSV - (NUM - 1) * 12;

                                // After the first 32 columns are cut, satellite J takes three
                                // characters from 3(J-1): a system letter followed by a two-digit
                                // PRN.
                                STRING = STRING.Substring(32, STRING.Length - 32);
                                for (int J = 1; J <= NUM2; J++)
                                {
                                    prn[J + I * 12] = short.Parse(STRING.Substring((J - 1) * 3 + 2 - 1, 2)); //取卫星号
                                    // A blank or G maps to 0, R to 1, C to 2, E to 3 and any other
                                    // letter to 4. These codes decide which array and which field
                                    // mapping each satellite uses below.
                                    if ((STRING.Substring((J - 1) * 3 + 2 - 2, 1) == "G" || STRING.Substring((J - 1) * 3 + 2 - 2, 1) == " "))//取卫星系统
                                        satsys[J + I * 12] = 0;
                                    else if ((STRING.Substring((J - 1) * 3 + 2 - 2, 1) == "R"))
                                        satsys[J + I * 12] = 1;
                                    else if ((STRING.Substring((J - 1) * 3 + 2 - 2, 1) == "C"))
                                        satsys[J + I * 12] = 2;
                                    else if ((STRING.Substring((J - 1) * 3 + 2 - 2, 1) == "E"))
                                        satsys[J + I * 12] = 3;
                                    else satsys[J + I * 12] = 4;
                                }
                            }

                            // Counting per system first lets each array be sized exactly before it
                            // is filled. Code 4 is not counted and gets no storage.
                            int numSatGps = 0, numSatGlo = 0, numSatCmp = 0, numSatGal = 0;
                            for (int i = 1; i <= numOfSV; i++)
                            {
                                if (satsys[i] == 0)
                                    numSatGps++;
                                else if (satsys[i] == 1)
                                    numSatGlo++;
                                else if (satsys[i] == 2)
                                    numSatCmp++;
                                else if (satsys[i] == 3)
                                    numSatGal++;
                                else { }
                            }

                            // Every slot is filled with a new object so its fields can be set
                            // directly while reading.
                            observ.Gps.GpsObsevN = new GpsObsev[numSatGps];
                            for (int i = 0; i < observ.Gps.GpsObsevN.Length; i++)
                                observ.Gps.GpsObsevN[i] = new GpsObsev();
                            observ.Glo.GlonassObsevN = new GlonassObsev[numSatGlo];
                            for (int i = 0; i < observ.Glo.GlonassObsevN.Length; i++)
                                observ.Glo.GlonassObsevN[i] = new GlonassObsev();
                            observ.Cmp.CmpObsevN = new CmpObsev[numSatCmp];
                            for (int i = 0; i < observ.Cmp.CmpObsevN.Length; i++)
                                observ.Cmp.CmpObsevN[i] = new CmpObsev();
                            observ.Gal.GALObsevN = new GALObsev[numSatGal];
                            for (int i = 0; i < observ.Gal.GALObsevN.Length; i++)
                                observ.Gal.GALObsevN[i] = new GALObsev();

                            observ.Gps.Gpstime = observ.EpochTime;
                            observ.Gps.obsnum = numSatGps;
                            // GLONASS gets a tk value from Constant.GetTKFromGT using the epoch
                            // and the header's leap seconds; the other systems store the epoch
                            // time directly.
                            observ.Glo.tk = Constant.GetTKFromGT(observ.EpochTime, (int)header.leapSeconds);
                            observ.Glo.obsnum = numSatGlo;
                            observ.Cmp.Gpstime = observ.EpochTime;
                            observ.Cmp.obsnum = numSatCmp;
                            observ.Gal.Gpstime = observ.EpochTime;
                            observ.Gal.obsnum = numSatGal;

                            // These are running indices into each system's array. Each is advanced
                            // before use, so a system's first satellite lands at 0.
                            int glonum = -1,
                                gpsnum = -1,
                                cmpnum = -1,
                                galnum = -1;
                            // Each satellite's values span (n-1)/5+1 lines of five values. For
                            // example, 12 types need three lines.
                            int N = (obstypenum - 1) / 5 + 1;
                            // Satellites are read in the order they were listed, so each system's
                            // array keeps that order.
                            for (int i = 0; i < numOfSV; i++) //从每行的第33位开始读取卫星号
                            {
                                if (satsys[i + 1] == 1)  //GLONASS
                                {
                                    // The index is advanced first so it points at this satellite's
                                    // slot.
                                    glonum++;
                                    observ.Glo.GlonassObsevN[glonum].Prn = prn[i + 1];
                                    for (int j = 0; j < N; j++) //对每列的观测值进行观测
                                    {
                                        STRING = sr.ReadLine();
                                        // For GLONASS only, an empty line is skipped without
                                        // reading values, and it still counts as one of the N
                                        // lines.
                                        if (STRING == "" || STRING == null) continue;
                                        // Math.Min limits the last line to the values left. For
                                        // example, with 12 types, line j = 2 reads 12 - 10 = 2
                                        // values.
                                        for (int k = 0; k < Math.Min(5, obstypenum - j * 5); k++)
                                        {
                                            double tempres = 0.0;
                                            string resstr = "0";   //与初始化接收机钟差Clock0为同一类型变量double
                                            // Each value is 14 characters wide inside a
                                            // 16-character field; the last two characters are the
                                            // loss-of-lock and signal-strength flags of RINEX 2. A
                                            // field past the end of a short line reads as 0.
                                            if (STRING.Length >= k * 16 + 14)//判断是否超出字符串的范围
                                            {
                                                resstr = STRING.Substring(k * 16, 14);
                                            }
                                            // Blanks and control characters are removed so that an
                                            // empty field parses as 0 instead of throwing. Any
                                            // other non-numeric text still throws and ends the
                                            // load.
                                            resstr = resstr.Replace(" ", "");
                                            resstr = resstr.Replace("\r", "");
                                            resstr = resstr.Replace("\n", "");
                                            resstr = resstr.Replace("\t", "");
                                            if (resstr == "") resstr = "0";

                                            // Parsing with the invariant culture means a decimal
                                            // point is expected whatever the machine's locale.
                                            tempres = Convert.ToDouble(resstr, CultureInfo.InvariantCulture);   //数据转换为双精度型
                                            // Value k on line j is observation type 5j + k + 1, so
                                            // it matches the type whose position p satisfies k ==
                                            // p - 5j - 1. For example, L2 at position 7 is read on
                                            // line j = 1 at k = 1. Only the first matching branch
                                            // is taken.
                                            if (k == l1 - 5 * j - 1)
                                            {
                                                observ.Glo.GlonassObsevN[glonum].L1 = tempres;              //Double  L1
                                            }
                                            else if (k == l2 - 5 * j - 1)
                                            {
                                                observ.Glo.GlonassObsevN[glonum].L2 = tempres;              //Double  L2
                                            }
                                            else if (k == c1 - 5 * j - 1)
                                            {
                                                observ.Glo.GlonassObsevN[glonum].C1 = tempres;              //Double  P1
                                            }
                                            else if (k == p2 - 5 * j - 1 && tempres != 0)
                                            {
                                                observ.Glo.GlonassObsevN[glonum].P2 = tempres;
                                            }
                                            else if (k == d1 - 5 * j - 1)
                                            {
                                                observ.Glo.GlonassObsevN[glonum].D1 = tempres;
                                            }
                                            else if (k == d2 - 5 * j - 1)
                                            {
                                                observ.Glo.GlonassObsevN[glonum].D2 = tempres;
                                            }
                                            else if (k == s1 - 5 * j - 1)
                                            {
                                                observ.Glo.GlonassObsevN[glonum].S1 = tempres;
                                            }
                                            else if (k == s2 - 5 * j - 1)
                                            {
                                                observ.Glo.GlonassObsevN[glonum].S2 = tempres;
                                            }
                                            else if ((k == c2 - 5 * j - 1) && observ.Glo.GlonassObsevN[glonum].P2 == 0)//使用P2的测距码或载波相位观测值
                                            {
                                                observ.Glo.GlonassObsevN[glonum].P2 = tempres;	//GLONASS默认采用P2作为载波相位测量值，类型为P1/P2
                                            }
                                        }
                                    }
                                }
                                else if (satsys[i + 1] == 0)//GPS
                                {
                                    // GPS uses the same line layout as GLONASS but stores C1 and
                                    // P1 in separate fields and also takes the fifth-band values.
                                    // GLONASS has no P1 branch, so P1 is ignored for GLONASS
                                    // satellites.
                                    gpsnum++;
                                    observ.Gps.GpsObsevN[gpsnum].Prn = prn[i + 1];

                                    for (int j = 0; j < N; j++) //对每列的观测值进行观测
                                    {
                                        // GPS lines get no empty-line check. An empty line gives
                                        // zeros for its values, while end of file (null) throws
                                        // and ends the load.
                                        STRING = sr.ReadLine();

                                        //是1个观测历元，每个观测历元的最大观测卫星数由存储空间决定
                                        for (int k = 0; k < Math.Min(5, obstypenum - j * 5); k++)
                                        {
                                            double tempres = 0.0;
                                            string resstr = "0";   //与初始化接收机钟差Clock0为同一类型变量double
                                            if (STRING.Length >= k * 16 + 14)//判断是否超出字符串的范围
                                            {
                                                resstr = STRING.Substring(k * 16, 14);
                                            }
                                            resstr = resstr.Replace(" ", "");
                                            resstr = resstr.Replace("\r", "");
                                            resstr = resstr.Replace("\n", "");
                                            resstr = resstr.Replace("\t", "");
                                            if (resstr == "") resstr = "0";

                                            tempres = Convert.ToDouble(resstr, CultureInfo.InvariantCulture);   //数据转换为双精度型
                                            if (k == l1 - 5 * j - 1)
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].L1 = tempres;              //Double  L1
                                            }
                                            else if (k == l2 - 5 * j - 1)
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].L2 = tempres;			//Double  L2
                                            }
                                            else if (k == c1 - 5 * j - 1)//C1
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].C1 = tempres;              //Double  P1
                                            }
                                            else if (k == p1 - 5 * j - 1)//P1
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].P1 = tempres;              //Double  P1
                                            }
                                            else if (k == p2 - 5 * j - 1 && tempres != 0)//P2
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].P2 = tempres;              //Double  P1
                                            }
                                            else if (k == d1 - 5 * j - 1)//D1
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].D1 = tempres;
                                            }
                                            else if (k == d2 - 5 * j - 1)//D2
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].D2 = tempres;
                                            }
                                            else if (k == s1 - 5 * j - 1)//S1
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].S1 = tempres;

                                            }
                                            else if (k == s2 - 5 * j - 1)//S2
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].S2 = tempres;

                                            }
                                            else if (k == c2 - 5 * j - 1)//C2
                                            {
                                                // This is the same fallback as for GLONASS: C2 goes
                                                // into P2 only when no nonzero P2 has been stored.
                                                if (observ.Gps.GpsObsevN[gpsnum].P2 == 0)
                                                    observ.Gps.GpsObsevN[gpsnum].P2 = tempres; //GPS默认采用P1作为测量值，类型为C1/C2
                                            }
                                            else if (k == p5 - 5 * j - 1)//C5
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].P5 = tempres;
                                            }
                                            else if (k == l5 - 5 * j - 1)//L5
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].L5 = tempres;
                                            }
                                            else if (k == s5 - 5 * j - 1)//S5
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].S5 = tempres;
                                            }
                                            else if (k == d5 - 5 * j - 1)//D5
                                            {
                                                observ.Gps.GpsObsevN[gpsnum].D5 = tempres;
                                            }
                                        }
                                    }
                                }
                                else if (satsys[i + 1] == 2)//暂时只考虑C2：2.01，2.01.V02
                                {
                                    // BeiDou follows the GPS mapping field by field, including the
                                    // P2-over-C2 rule and C5 going into P5.
                                    cmpnum++;
                                    observ.Cmp.CmpObsevN[cmpnum].Prn = prn[i + 1];

                                    for (int j = 0; j < N; j++) //对每列的观测值进行观测
                                    {
                                        STRING = sr.ReadLine();
                                        for (int k = 0; k < Math.Min(5, obstypenum - j * 5); k++)
                                        {
                                            double tempres = 0.0;
                                            string resstr = "0";   //与初始化接收机钟差Clock0为同一类型变量double
                                            if (STRING.Length >= k * 16 + 14)//判断是否超出字符串的范围
                                            {
                                                resstr = STRING.Substring(k * 16, 14);
                                            }
                                            resstr = resstr.Replace(" ", "");
                                            resstr = resstr.Replace("\r", "");
                                            resstr = resstr.Replace("\n", "");
                                            resstr = resstr.Replace("\t", "");
                                            if (resstr == "") resstr = "0";

                                            tempres = Convert.ToDouble(resstr, CultureInfo.InvariantCulture);   //数据转换为双精度型

                                            if (k == l1 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].L1 = tempres;//Double  L1
                                            }
                                            else if (k == l2 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].L2 = tempres;//Double  L2
                                            }
                                            else if (k == c1 - 5 * j - 1)//C1
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].C1 = tempres;//Double  P1
                                            }
                                            else if (k == p1 - 5 * j - 1)//P1
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].P1 = tempres;//Double  P1
                                            }
                                            else if (k == p2 - 5 * j - 1 && tempres != 0)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].P2 = tempres;//Double  P1
                                            }
                                            else if (k == d1 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].D1 = tempres;
                                            }
                                            else if (k == d2 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].D2 = tempres;
                                            }
                                            else if (k == s1 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].S1 = tempres;
                                            }
                                            else if (k == s2 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].S2 = tempres;
                                            }
                                            else if (k == c2 - 5 * j - 1)
                                            {
                                                if (observ.Cmp.CmpObsevN[cmpnum].P2 == 0)
                                                    observ.Cmp.CmpObsevN[cmpnum].P2 = tempres; //Compass 默认采用P2作为测量值，类型为C1/C2
                                            }
                                            else if (k == p5 - 5 * j - 1)//C5
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].P5 = tempres;
                                            }
                                            else if (k == l5 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].L5 = tempres;
                                            }
                                            else if (k == s5 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].S5 = tempres;
                                            }
                                            else if (k == d5 - 5 * j - 1)
                                            {
                                                observ.Cmp.CmpObsevN[cmpnum].D5 = tempres;
                                            }
                                        }
                                    }
                                }
                                else if (satsys[i + 1] == 3)
                                {
                                    // Galileo maps bands 1, 5, 7 and 8 for code, phase, S and D
                                    // values. It has no L2, P2, C2 or P1 branches, so those types
                                    // are ignored for Galileo satellites.
                                    galnum++;
                                    observ.Gal.GALObsevN[galnum].Prn = prn[i + 1];
                                    for (int j = 0; j < N; j++) //对每列的观测值进行观测
                                    {
                                        STRING = sr.ReadLine();
                                        for (int k = 0; k < Math.Min(5, obstypenum - j * 5); k++)
                                        {
                                            double tempres = 0.0;//观测值
                                            string resstr = "0";   //与初始化接收机钟差Clock0为同一类型变量double
                                            if (STRING.Length >= k * 16 + 14)//判断是否超出字符串的范围
                                            {
                                                resstr = STRING.Substring(k * 16, 14);
                                            }
                                            resstr = resstr.Replace(" ", "");
                                            resstr = resstr.Replace("\r", "");
                                            resstr = resstr.Replace("\n", "");
                                            resstr = resstr.Replace("\t", "");
                                            if (resstr == "") resstr = "0";

                                            tempres = Convert.ToDouble(resstr, CultureInfo.InvariantCulture);   //数据转换为双精度型
                                            if (k == c1 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].C1 = tempres;	//Double  P1
                                            }
                                            else if (k == p5 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].C5 = tempres;	//Double  P1
                                            }
                                            else if (k == c7 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].C7 = tempres;	//Double  P1
                                            }
                                            else if (k == c8 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].C8 = tempres;	//Double  P1
                                            }
                                            else if (k == l1 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].L1 = tempres;              //Double  L1
                                            }
                                            else if (k == l5 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].L5 = tempres;              //Double  L2
                                            }
                                            else if (k == l7 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].L7 = tempres;              //Double  P1
                                            }
                                            else if (k == l8 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].L8 = tempres;              //Double  P2
                                            }
                                            else if (k == s1 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].S1 = tempres;
                                            }
                                            else if (k == s5 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].S5 = tempres;
                                            }
                                            else if (k == s7 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].S7 = tempres;
                                            }
                                            else if (k == s8 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].S8 = tempres;
                                            }
                                            else if (k == d1 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].D1 = tempres;
                                            }
                                            else if (k == d5 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].D5 = tempres;
                                            }
                                            else if (k == d7 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].D7 = tempres;
                                            }
                                            else if (k == d8 - 5 * j - 1)
                                            {
                                                observ.Gal.GALObsevN[galnum].D8 = tempres;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Satellites of an unrecognised system still consume their N
                                    // lines, so the next satellite starts on the right line.
                                    for (int j = 0; j < N; j++) //其他卫星系统
                                    {
                                        STRING = sr.ReadLine();
                                    }
                                }
                            }
                            // After the epoch is stored, if the latest event was flag 3, the last
                            // site entry is extended. Its start is set while its count is still 0,
                            // and its end is overwritten on every epoch, so it ends at the last
                            // epoch before the next event or the end of the file.
                            listObserv.Add(observ);
                            if (anttype == 1)
                            {
                                if (header.listinfo[header.listinfo.Count - 1].epochcount.Equals(0))
                                    header.listinfo[header.listinfo.Count - 1].starttime = observ.EpochTime.Clone();
                                header.listinfo[header.listinfo.Count - 1].epochcount++;
                                header.listinfo[header.listinfo.Count - 1].endtime = observ.EpochTime.Clone();
                            }
                        }
                    }
                }
                // After all epochs are read, each site entry's start and end are shifted by
                // subtracting header.leapSeconds with GPStime's subtraction operator.
                for (int i = 0; i < header.listinfo.Count; i++)
                {
                    header.listinfo[i].starttime -= header.leapSeconds;
                    header.listinfo[i].endtime -= header.leapSeconds;
                }
                sr.Close();
                return true;
            }
            catch (Exception x)
            {
                // The reader is closed on the failure path too, and the caller gets only false
                // with no detail.
                if (sr != null) sr.Close();
                return false;
            }
        }

        /// <summary>
        /// Parses with the current culture, unlike the invariant-culture parses elsewhere in this
        /// class. Failure gives 0.0 and false. Load_LFile uses this overload for the PRN.
        /// </summary>
        private static bool TryParse(string p, out double stopApZ)
        {
            try
            {
                stopApZ = double.Parse(p);
                return true;
            }
            catch (Exception ex)
            {
                stopApZ = 0.0;
                return false;
            }
        }


        /// <summary>
        /// Splits on single spaces and drops the empty pieces. For example, "  1.5  2 " gives "1.5"
        /// and "2", the same result as Split with RemoveEmptyEntries.
        /// </summary>
        private static string[] StringSplitRemoveEmptyEntries(string temp)
        {
            string[] stringArr = temp.Split(new Char[] { ' ' });

            List<string> list = new List<string>();
            for (int i = 0; i < stringArr.Length; i++)
            {
                if (stringArr[i] != string.Empty)
                    list.Add(stringArr[i]);
            }

            return list.ToArray();
        }

        /// <summary>
        /// 读取多种导航文件.0
        /// </summary>
        /// <param name="GPSNavFullPath"></param>
        /// <param name="GLONavFullPath"></param>
        /// <param name="navs"></param>
        /// <param name="glonavs"></param>
        /// <param name="Cmpnavs"></param>
        /// <param name="Galnavs"></param>
        /// <param name="nfileHeader"></param>
        /// <returns></returns>
        public static bool Load_NAVFile(string GPSNavFullPath, string GLONavFullPath, string CMPNavFullPath, string GALNavFullPath, ref List<NavData> navs,
                                             ref List<GLONav> glonavs, ref List<CMPNav> Cmpnavs, ref List<GALNav> Galnavs, ref NFileHeader nfileHeader)
        {
            // Loads up to four navigation files, and an empty path skips that system. The version
            // is read only from the first non-empty path in GPS, GLONASS, BeiDou, Galileo order,
            // and that one version picks the loaders for all four files. Returns false if that
            // read or any loader fails, and lists loaded before the failure keep their content.
            int tag = 0;
            try
            {
                string tempStr = GPSNavFullPath;
                // The checks fall through the paths in order to find one to read the version from.
                if (tempStr == "")
                    tempStr = GLONavFullPath;
                if (tempStr == "")
                    tempStr = CMPNavFullPath;
                if (tempStr == "")
                    tempStr = GALNavFullPath;

                // With all four paths empty, the reader is opened on an empty path, which throws
                // and returns false.
                StreamReader sr = new StreamReader(tempStr);
                string header2 = sr.ReadLine();
                string lastword = "";
                // As in Load_OFile, a first line without RINEX VERSION / TYPE from column 60
                // returns false.
                if (header2.Length > 60)
                    lastword = header2.Substring(60, header2.Length - 60).Trim();
                if (lastword != "" && lastword == "RINEX VERSION / TYPE")
                {
                    string ver = header2.Substring(0, 9).Trim();
                    // A version starting with 2 selects the 2.x loaders in this class, and any
                    // other first digit selects Rinex301.
                    if (ver[0] == '2')
                        tag = 0;
                    else tag = 1;
                }
                else
                {
                    sr.Close();
                    return false;
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                return false;
            }

            double leapSec = 0.0;

            //2.11

            if (tag == 0)
            {
                // In the 2.x branch, GPS header values are written straight into nfileHeader, so
                // it carries the GPS ionosphere terms and leap seconds when a GPS file is given.
                if (GPSNavFullPath != "")
                {
                    if (!Load_NFile(GPSNavFullPath, ref navs, ref nfileHeader))
                        return false;
                }
                if (GLONavFullPath != "")
                {
                    // leapSec is reset so that only a value read from this GLONASS file can be
                    // adopted.
                    leapSec = 0.0;
                    if (!Load_GFile(GLONavFullPath, ref glonavs, ref leapSec))
                        return false;
                    // Another system's leap seconds replace nfileHeader's only when they exceed 8
                    // and the current value is below 8. For example, a GLONASS file giving 18
                    // fills a header still at 0.
                    if (leapSec > 8 && nfileHeader.LeapSeconds < 8)
                        nfileHeader.LeapSeconds = leapSec;
                }
                // BeiDou header values go into a separate header first so they can be merged
                // selectively.
                NFileHeader Cmpheader = new NFileHeader();
                if (CMPNavFullPath != "")
                {
                    if (!Load_CMPNFile(CMPNavFullPath, ref Cmpnavs, ref Cmpheader))
                        return false;
                    // BeiDou ionosphere terms are copied only when nfileHeader's A0 is effectively
                    // zero (magnitude below 1e-20) and BeiDou's is not. All eight alpha and beta
                    // terms are then replaced together.
                    if (Math.Abs(nfileHeader.A0) < 0.00000000000000000001 && Math.Abs(Cmpheader.A0) > 0.00000000000000000001)
                    {
                        nfileHeader.A0 = Cmpheader.A0;
                        nfileHeader.A1 = Cmpheader.A1;
                        nfileHeader.A2 = Cmpheader.A2;
                        nfileHeader.A3 = Cmpheader.A3;
                        nfileHeader.B0 = Cmpheader.B0;
                        nfileHeader.B1 = Cmpheader.B1;
                        nfileHeader.B2 = Cmpheader.B2;
                        nfileHeader.B3 = Cmpheader.B3;
                    }
                    if (Cmpheader.LeapSeconds > 8 && nfileHeader.LeapSeconds < 8)
                        nfileHeader.LeapSeconds = Cmpheader.LeapSeconds;
                }
                if (GALNavFullPath != "")
                {
                    // Load_LFile only skips its header, so passing nfileHeader leaves it
                    // unchanged.
                    if (!Load_LFile(GALNavFullPath, ref Galnavs, ref nfileHeader))
                        return false;
                }
            }
            else
            {
                if (GPSNavFullPath != "")
                {
                    // In the 3.x branch, the GPS path goes to Rinex301.LoadNavFile with all four
                    // lists. The separate GLONASS, BeiDou and Galileo files then fill their own
                    // lists using their own headers.
                    if (!Rinex301.LoadNavFile(GPSNavFullPath, ref navs, ref glonavs,
                        ref Cmpnavs, ref Galnavs, ref nfileHeader))
                        return false;
                }
                if (GLONavFullPath != "")
                {
                    // Only the GLONASS header's leap seconds can reach nfileHeader, under the same
                    // above-8/below-8 rule.
                    NFileHeader glotheader = new NFileHeader();
                    if (!Rinex301.LoadGLONavFile(GLONavFullPath, ref glonavs, ref glotheader))
                        return false;
                    if (glotheader.LeapSeconds > 8 && nfileHeader.LeapSeconds < 8)
                        nfileHeader.LeapSeconds = glotheader.LeapSeconds;
                }
                NFileHeader Cmpheader = new NFileHeader();
                if (CMPNavFullPath != "")
                {
                    if (!Rinex301.LoadCMPNFile(CMPNavFullPath, ref Cmpnavs, ref Cmpheader))
                        return false;
                    // This is the same ionosphere merge as in the 2.x branch.
                    if (Math.Abs(nfileHeader.A0) < 0.00000000000000000001 && Math.Abs(Cmpheader.A0) > 0.00000000000000000001)
                    {
                        nfileHeader.A0 = Cmpheader.A0;
                        nfileHeader.A1 = Cmpheader.A1;
                        nfileHeader.A2 = Cmpheader.A2;
                        nfileHeader.A3 = Cmpheader.A3;
                        nfileHeader.B0 = Cmpheader.B0;
                        nfileHeader.B1 = Cmpheader.B1;
                        nfileHeader.B2 = Cmpheader.B2;
                        nfileHeader.B3 = Cmpheader.B3;
                    }
                    if (Cmpheader.LeapSeconds > 8 && nfileHeader.LeapSeconds < 8)
                        nfileHeader.LeapSeconds = Cmpheader.LeapSeconds;
                }
                // The Galileo header goes into a local that is never merged into nfileHeader.
                NFileHeader galheader = new NFileHeader();
                if (GALNavFullPath != "")
                {
                    if (!Rinex301.LoadGALNFile(GALNavFullPath, ref Galnavs, ref galheader))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 加载GPS导航文件
        /// </summary>
        /// <param name="FILESTRING">导航文件的完整路径</param>
        /// <param name="list">里面含有导航星历数据</param>
        /// <returns>如果加载失败，则返回false</returns>
        public static bool Load_NFile(string FILESTRING, ref List<NavData> list, ref NFileHeader ion)
        {
            // Parses a RINEX 2.x GPS navigation file. Header ionosphere terms and leap seconds go
            // into ion, and each eight-line record becomes a GpsSat. The finished list is
            // converted into NavData items that replace list's content. An exception outside a
            // record's orbit lines clears list and returns false.
            try
            {
                string STRING = "";
                bool endofheader = false;
                StreamReader sr = new StreamReader(FILESTRING);
                while (!endofheader)
                {
                    STRING = sr.ReadLine();
                    // If END OF HEADER is missing, the header loop stops at end of file and the
                    // record loop then has nothing to read.
                    if (STRING == null)
                        break;
                    if (STRING.IndexOf("END OF HEADER") != -1)
                    {
                        endofheader = true;
                    }
                    else if (STRING.IndexOf("ION ALPHA") != -1)
                    {
                        // Alpha and beta are four 12-character fields starting at column 2. D
                        // exponents are changed to E so double.Parse accepts them; for example,
                        // 0.1234D-07 becomes 0.1234E-07.
                        ion.A0 = double.Parse(STRING.Substring(2, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.A1 = double.Parse(STRING.Substring(14, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.A2 = double.Parse(STRING.Substring(26, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.A3 = double.Parse(STRING.Substring(38, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (STRING.IndexOf("ION BETA") != -1)
                    {
                        ion.B0 = double.Parse(STRING.Substring(2, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.B1 = double.Parse(STRING.Substring(14, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.B2 = double.Parse(STRING.Substring(26, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.B3 = double.Parse(STRING.Substring(38, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (STRING.IndexOf("LEAP SECONDS") != -1)
                    {
                        int LeapSeconds = 0;
                        // Leap seconds go through the int TryParse, so an unparsable value leaves
                        // ion.LeapSeconds unchanged.
                        if (TryParse(STRING.Substring(0, 6), out LeapSeconds))
                        {
                            ion.LeapSeconds = LeapSeconds;
                        }
                    }
                }

                // Records are collected as GpsSat first and converted to NavData after the reader
                // is closed.
                List<GpsSat> listSat = new List<GpsSat>();
                GpsSat tempsat = new GpsSat();
                while (!sr.EndOfStream)
                {
                    tempsat = new GpsSat();
                    STRING = sr.ReadLine();
                    // Lines too short to hold a PRN are skipped here.
                    if (STRING.Length < 2) continue;

                    // Only lines whose first two characters parse as a number start a record, and
                    // the overload is picked by the type of Prn. Other lines, such as blank ones,
                    // are passed over.
                    if (TryParse(STRING.Substring(0, 2), out tempsat.Prn))
                    {
                        // Epoch fields are 3 characters wide from column 2, and seconds are in
                        // columns 17-21. Years pivot at 80, as in the observation reader.
                        int year = int.Parse(STRING.Substring(2, 3));
                        if (year < 80)
                            year = year + 2000;
                        else
                            year = year + 1900;
                        int month = int.Parse(STRING.Substring(5, 3));
                        int day = int.Parse(STRING.Substring(8, 3));
                        int hour = int.Parse(STRING.Substring(11, 3));
                        int minute = int.Parse(STRING.Substring(14, 3));
                        double second = double.Parse(STRING.Substring(17, 5), CultureInfo.InvariantCulture);

                        // A seconds value of 60.0 is carried upward, so 12:59:60.0 becomes
                        // 13:00:00, and an hour of 24 moves to the next day number.
                        if (second == 60.0)
                        {
                            second = 0;
                            minute = minute + 1;
                        }
                        if (minute == 60)
                        {
                            minute = 0; hour = hour + 1;
                        }
                        if (hour == 24)
                        {
                            hour = 0; day = day + 1;
                        }
                        // The int cast drops fractional seconds, so TOC holds whole seconds only.
                        tempsat.TOC = new DateTime(year, month, day,
                                                   hour, minute, (int)second);
                        // The seven orbit lines each hold four 19-character values at columns 3,
                        // 22, 41 and 60. If any value fails, only this record is dropped. The
                        // lines not yet read are then tested again as possible record starts.
                        try
                        {
                            tempsat.Clockd = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Clockv = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Clocka = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.IODE = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Crs = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.deltan = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.M0 = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.Cuc = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.E = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Cus = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.sA = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.TOE = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Cic = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Omega = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Cis = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.I0 = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Crc = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.W = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Omegadot = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.Idot = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.L2 = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            // GpsWeek is the week given in the file and later becomes ulRefWeek.
                            tempsat.GpsWeek = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.L2P = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.SateN = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.SateHealth = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.TGD = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.IODC = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            // Only the first value of the last orbit line is read.
                            tempsat.Tom = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex)
                        { continue; }
                        listSat.Add(tempsat);
                    }
                }
                sr.Close();

                // list is cleared only after parsing succeeds, so on success it holds just this
                // file's records; the catch also clears it on failure.
                list.Clear();
                for (int i = 0; i < listSat.Count; i++)
                {
                    NavData onelist = new NavData();

                    onelist.ulPRN = (ulong)listSat[i].Prn;
                    // TOC is turned into GPS week and second of week through GPStime. The
                    // millisecond term is zero here because TOC was built from whole seconds.
                    GPStime gt = new GPStime(
                            listSat[i].TOC.Year,
                            listSat[i].TOC.Month,
                            listSat[i].TOC.Day,
                            listSat[i].TOC.Hour,
                            listSat[i].TOC.Minute,
                            (double)listSat[i].TOC.Second + (double)listSat[i].TOC.Millisecond / 1000.0);
                    onelist.lToc = gt.Second;
                    onelist.lWeek = gt.Week;
                    onelist.dAf2 = listSat[i].Clocka;
                    onelist.dAf1 = listSat[i].Clockv;
                    onelist.dAf0 = listSat[i].Clockd;
                    // Values that are whole numbers in meaning, such as IODE, health and the L2
                    // flags, are stored as doubles in the file and truncated by these casts.
                    onelist.iIODE = (int)listSat[i].IODE;
                    onelist.dCrs = listSat[i].Crs;
                    onelist.dDlta_N = listSat[i].deltan;
                    onelist.dM0 = listSat[i].M0;
                    onelist.dCuc = listSat[i].Cuc;
                    onelist.dE = listSat[i].E;
                    onelist.dCus = listSat[i].Cus;
                    onelist.dSqr_A = listSat[i].sA;
                    onelist.lToe = listSat[i].TOE;
                    onelist.dCic = listSat[i].Cic;
                    onelist.dOmega = listSat[i].Omega;
                    onelist.dCis = listSat[i].Cis;
                    onelist.dI = listSat[i].I0;
                    onelist.dCrc = listSat[i].Crc;
                    onelist.dW = listSat[i].W;
                    onelist.dOmegaDot = listSat[i].Omegadot;
                    onelist.dIdot = listSat[i].Idot;
                    onelist.iL2 = (int)listSat[i].L2;
                    onelist.ulRefWeek = (ulong)listSat[i].GpsWeek;
                    onelist.iL2p = (int)listSat[i].L2P;
                    onelist.dSatPrec = listSat[i].SateN;
                    onelist.iSatHealth = (int)listSat[i].SateHealth;
                    onelist.dTGD = listSat[i].TGD;
                    onelist.dIODC = (int)listSat[i].IODC;
                    // referenceTime is built from the file's week and toe, not from TOC.
                    onelist.referenceTime = new GPStime((int)onelist.ulRefWeek, onelist.lToe);//实际参考历元时间与原有含义不同；
                    list.Add(onelist);
                }
            }
            catch (Exception ex)
            {
                list.Clear();
                return false;
            }
            return true;
        }
        /// <summary>
        /// This is the integer counterpart, used for leap seconds and for PRN tests whose target is
        /// an int. Failure gives 0 and false.
        /// </summary>
        private static bool TryParse(string p, out int leapsec)
        {
            try
            {
                leapsec = int.Parse(p);
                return true;
            }
            catch (Exception ex)
            {
                leapsec = 0;
                return false;
            }
        }

        /// <summary>
        /// load GLONASS Navigation file
        /// </summary>
        /// <param name="FILESTRING"></param>
        /// <param name="listSat"></param>
        /// <param name="LeapSeconds"></param>
        /// <returns></returns>
        public static bool Load_GFile(string FILESTRING, ref List<GLONav> listSat, ref double LeapSeconds)
        {
            // Parses a RINEX 2.x GLONASS navigation file into GLONav items. The header's leap
            // seconds are returned through LeapSeconds and stamped on every item. Each four-line
            // record gives the epoch, TauN, GammaN and Tk, then x/u/xls, y/v/yls and z/w/zls with
            // status, channel and rundays. A malformed record is dropped; other exceptions clear
            // listSat and return false.
            try
            {
                string STRING = "";
                bool endofheader = false;
                StreamReader sr = new StreamReader(FILESTRING);
                while (!endofheader)
                {
                    STRING = sr.ReadLine();
                    if (STRING == null)
                        break;
                    if (STRING.IndexOf("END OF HEADER") != -1)
                    {
                        endofheader = true;
                    }
                    else if (STRING.IndexOf("LEAP SECONDS") != -1)
                    {
                        int leapsec = 0;
                        if (TryParse(STRING.Substring(0, 6), out leapsec))
                            LeapSeconds = leapsec;
                    }
                }

                // Unlike Load_NFile, this clears the list before parsing.
                listSat.Clear();
                GLONav tempsat = new GLONav();
                while (!sr.EndOfStream)
                {
                    tempsat = new GLONav();
                    // This is the header value, or the caller's incoming value if the header has
                    // no LEAP SECONDS record.
                    tempsat.leapseconds = (int)LeapSeconds;
                    STRING = sr.ReadLine();
                    if (STRING.Length < 2) continue;
                    // tempsat.prn is passed as out, so its type picks the TryParse overload.
                    if (TryParse(STRING.Substring(0, 2), out tempsat.prn))
                    {
                        int year = int.Parse(STRING.Substring(2, 3));
                        if (year < 80)
                            year = year + 2000;
                        else
                            year = year + 1900;
                        int month = int.Parse(STRING.Substring(5, 3));
                        int day = int.Parse(STRING.Substring(8, 3));
                        int hour = int.Parse(STRING.Substring(11, 3));
                        int minute = int.Parse(STRING.Substring(14, 3));
                        double second = double.Parse(STRING.Substring(17, 5), CultureInfo.InvariantCulture);
                        // The epoch is stored as written in referenceTime, and Tb comes from it
                        // through Constant.GetTKFromUTC. No 60-second carry is applied here,
                        // unlike the GPS reader.
                        GPStime t_gps = new GPStime(year, month, day, hour, minute, second);
                        tempsat.referenceTime = t_gps;
                        tempsat.Tb = Constant.GetTKFromUTC(t_gps);
                        try
                        {
                            // The first line's three values go into TauN, GammaN and Tk from
                            // 19-character fields starting at column 22.
                            tempsat.TauN = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.GammaN = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Tk = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.x = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.u = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.xls = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            // status, channel and rundays are written as floating values and
                            // truncated to int.
                            tempsat.status = (int)double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.y = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.v = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.yls = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.channel = (int)double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.z = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.w = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.zls = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.rundays = (int)double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex)
                        {
                            // A parse failure on any of the four lines drops only this record, and
                            // the lines already read are not revisited.
                            continue;
                        }

                        listSat.Add(tempsat);
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                listSat.Clear();
                return false;
            }
            return true;
        }
        /// <summary>
        /// 加载北斗导航文件  "转换为gpstime进行处理"
        /// </summary>
        /// <param name="FILESTRING">导航文件的完整路径</param>
        /// <param name="list">里面含有导航星历数据</param>
        /// <returns>如果加载失败，则返回false</returns>
        public static bool Load_CMPNFile(string FILESTRING, ref List<CMPNav> list, ref NFileHeader ion)
        {
            // Reads a BeiDou navigation file with the same header and record layout as Load_NFile
            // and builds CMPNav items the same way. The differences are that L2 and L2P are set to
            // 0 instead of read, and small week numbers are shifted.
            try
            {
                string STRING = "";
                bool endofheader = false;
                StreamReader sr = new StreamReader(FILESTRING);
                while (!endofheader)
                {
                    STRING = sr.ReadLine();
                    if (STRING == null)
                        break;
                    if (STRING.IndexOf("END OF HEADER") != -1)
                    {
                        endofheader = true;
                    }
                    else if (STRING.IndexOf("ION ALPHA") != -1)
                    {
                        ion.A0 = double.Parse(STRING.Substring(2, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.A1 = double.Parse(STRING.Substring(14, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.A2 = double.Parse(STRING.Substring(26, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.A3 = double.Parse(STRING.Substring(38, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (STRING.IndexOf("ION BETA") != -1)
                    {
                        ion.B0 = double.Parse(STRING.Substring(2, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.B1 = double.Parse(STRING.Substring(14, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.B2 = double.Parse(STRING.Substring(26, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        ion.B3 = double.Parse(STRING.Substring(38, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (STRING.IndexOf("LEAP SECONDS") != -1)
                    {
                        int LeapSeconds = 0;
                        if (TryParse(STRING.Substring(0, 6), out LeapSeconds))
                        {
                            ion.LeapSeconds = LeapSeconds;
                        }
                    }
                }

                List<GpsSat> listSat = new List<GpsSat>();
                GpsSat tempsat = new GpsSat();
                while (!sr.EndOfStream)
                {
                    tempsat = new GpsSat();
                    STRING = sr.ReadLine();
                    if (STRING.Length < 2) continue;
                    if (TryParse(STRING.Substring(0, 2), out tempsat.Prn))
                    {
                        int year = int.Parse(STRING.Substring(2, 3));
                        if (year < 80)
                            year = year + 2000;
                        else
                            year = year + 1900;
                        int month = int.Parse(STRING.Substring(5, 3));
                        int day = int.Parse(STRING.Substring(8, 3));
                        int hour = int.Parse(STRING.Substring(11, 3));
                        int minute = int.Parse(STRING.Substring(14, 3));
                        double second = double.Parse(STRING.Substring(17, 5), CultureInfo.InvariantCulture);

                        if (second == 60.0)
                        {
                            second = 0; minute = minute + 1;
                        }
                        if (minute == 60)
                        {
                            minute = 0; hour = hour + 1;
                        }
                        if (hour == 24)
                        {
                            hour = 0; day = day + 1;
                        }
                        tempsat.TOC = new DateTime(year, month, day,
                                                   hour, minute, (int)second);
                        try
                        {
                            tempsat.Clockd = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Clockv = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Clocka = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.IODE = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);//Aode = Iode
                            tempsat.Crs = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.deltan = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.M0 = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.Cuc = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.E = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Cus = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.sA = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);//sqrt

                            STRING = sr.ReadLine();
                            tempsat.TOE = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Cic = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Omega = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Cis = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.I0 = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Crc = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.W = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.Omegadot = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.Idot = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            // The second field of this line is not read, and L2 and L2P stay fixed
                            // at 0.
                            tempsat.L2 = 0;
                            tempsat.GpsWeek = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);//GPS week num is added 1356
                            tempsat.L2P = 0;
                            // A week below 1356 has 1356 added. For example, 800 becomes 2156, and
                            // that shifted week becomes ulRefWeek and feeds referenceTime.
                            if (tempsat.GpsWeek < 1356)
                                tempsat.GpsWeek = tempsat.GpsWeek + 1356;

                            STRING = sr.ReadLine();
                            tempsat.SateN = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.SateHealth = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.TGD = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.IODC = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.Tom = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                        }
                        catch (Exception ex)
                        { continue; }
                        listSat.Add(tempsat);
                    }
                }
                sr.Close();

                // The conversion into CMPNav mirrors the NavData conversion in Load_NFile field
                // for field.
                list.Clear();
                for (int i = 0; i < listSat.Count; i++)
                {
                    CMPNav onelist = new CMPNav();

                    onelist.ulPRN = (ulong)listSat[i].Prn;
                    GPStime gt = new GPStime(
                            listSat[i].TOC.Year,
                            listSat[i].TOC.Month,
                            listSat[i].TOC.Day,
                            listSat[i].TOC.Hour,
                            listSat[i].TOC.Minute,
                            (double)listSat[i].TOC.Second + (double)listSat[i].TOC.Millisecond / 1000.0);
                    onelist.lToc = gt.Second;
                    onelist.lWeek = gt.Week;
                    onelist.dAf2 = listSat[i].Clocka;
                    onelist.dAf1 = listSat[i].Clockv;
                    onelist.dAf0 = listSat[i].Clockd;
                    onelist.iIODE = (int)listSat[i].IODE;
                    onelist.dCrs = listSat[i].Crs;
                    onelist.dDlta_N = listSat[i].deltan;
                    onelist.dM0 = listSat[i].M0;
                    onelist.dCuc = listSat[i].Cuc;
                    onelist.dE = listSat[i].E;
                    onelist.dCus = listSat[i].Cus;
                    onelist.dSqr_A = listSat[i].sA;
                    onelist.lToe = listSat[i].TOE;
                    onelist.dCic = listSat[i].Cic;
                    onelist.dOmega = listSat[i].Omega;
                    onelist.dCis = listSat[i].Cis;
                    onelist.dI = listSat[i].I0;
                    onelist.dCrc = listSat[i].Crc;
                    onelist.dW = listSat[i].W;
                    onelist.dOmegaDot = listSat[i].Omegadot;
                    onelist.dIdot = listSat[i].Idot;
                    onelist.iL2 = (int)listSat[i].L2;
                    onelist.ulRefWeek = (ulong)listSat[i].GpsWeek;
                    onelist.iL2p = (int)listSat[i].L2P;
                    onelist.dSatPrec = listSat[i].SateN;
                    onelist.iSatHealth = (int)listSat[i].SateHealth;
                    onelist.dTGD = listSat[i].TGD;
                    onelist.dIODC = (int)listSat[i].IODC;

                    onelist.referenceTime = new GPStime((int)onelist.ulRefWeek, onelist.lToe);
                    list.Add(onelist);
                }
            }
            catch (Exception ex)
            {
                list.Clear();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 读取伽利略导航星历文件 2.1? and 3.0x
        /// </summary>
        /// <param name="FILESTRING">伽利略文件</param>
        /// <param name="list">伽利略导航文件List</param>
        /// <param name="ion">头文件信息</param>
        /// <returns></returns>
        public static bool Load_LFile(string FILESTRING, ref List<GALNav> list, ref NFileHeader ion)
        {
            // Reads a Galileo navigation file. The header is skipped entirely, so ion is never
            // changed, and each eight-line record is parsed straight into a GALNav. The TOC
            // conversion and referenceTime are computed inside the record's try, so a record that
            // fails at any step is dropped rather than added.
            try
            {
                string STRING = "";
                bool endofheader = false;
                StreamReader sr = new StreamReader(FILESTRING);
                while (!endofheader)
                {
                    STRING = sr.ReadLine();
                    if (STRING == null)
                        break;
                    if (STRING.IndexOf("END OF HEADER") != -1)
                    {
                        endofheader = true;
                    }
                }

                /*********Galieo 读取红色区域******************/
                while (!sr.EndOfStream)
                {
                    //Read GL.n 
                    GALNav tempsat = new GALNav();
                    STRING = sr.ReadLine();
                    // Lines shorter than two characters are passed over, as in the other
                    // navigation readers.
                    if (STRING.Length < 2) continue;
                    double prn0 = 0.0;
                    // The PRN test uses the double overload, which parses with the current
                    // culture, and the result is truncated to ulong.
                    if (TryParse(STRING.Substring(0, 2), out prn0))
                    {
                        tempsat.ulPRN = (ulong)prn0;
                        int year = int.Parse(STRING.Substring(2, 3));
                        if (year < 80)
                            year = year + 2000;
                        else
                            year = year + 1900;
                        int month = int.Parse(STRING.Substring(5, 3));
                        int day = int.Parse(STRING.Substring(8, 3));
                        int hour = int.Parse(STRING.Substring(11, 3));
                        int minute = int.Parse(STRING.Substring(14, 3));
                        double second = double.Parse(STRING.Substring(17, 5), CultureInfo.InvariantCulture);

                        // This is the same 60-second carry as in the GPS and BeiDou readers.
                        if (second == 60.0)
                        {
                            second = 0.0; minute = minute + 1;
                        }
                        if (minute == 60)
                        {
                            minute = 0; hour = hour + 1;
                        }
                        if (hour == 24)
                        {
                            hour = 0; day = day + 1;
                        }
                        // toc keeps whole seconds only because of the int cast.
                        DateTime toc = new DateTime(year, month, day,
                                                   hour, minute, (int)second);
                        try
                        {
                            // The three clock terms go straight into dAf0, dAf1 and dAf2.
                            tempsat.dAf0 = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dAf1 = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dAf2 = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            double iodnav = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            // IODnav is a double in the file, and Convert.ToInt32 rounds it to the
                            // nearest integer.
                            tempsat.IODnav = Convert.ToInt32(iodnav);
                            tempsat.dCrs = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dDlta_N = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dM0 = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.dCuc = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dE = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dCus = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dSqr_A = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.lToe = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dCic = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dOmega = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dCis = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.dI = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dCrc = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dW = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.dOmegaDot = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            tempsat.dIdot = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            // DataSources is set to 0 instead of being read from the 22-column
                            // field of this line.
                            tempsat.DataSources = 0;
                            double temp1 = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            // Convert.ToUInt64 rounds the week, and a negative value throws, which
                            // drops the record. A week below 1356 then has 1356 added, as in
                            // Load_CMPNFile.
                            tempsat.ulRefWeek = Convert.ToUInt64(temp1);
                            if (tempsat.ulRefWeek < 1356)//周超过10位，err,so重算。
                                tempsat.ulRefWeek = tempsat.ulRefWeek + 1356;

                            STRING = sr.ReadLine();
                            // This line holds SISA, health (rounded to an int), BGD1 and BGD2.
                            tempsat.dSISA = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            double temp2 = double.Parse(STRING.Substring(22, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.iSatHealth = Convert.ToInt32(temp2);
                            tempsat.BGD1 = double.Parse(STRING.Substring(41, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                            tempsat.BGD2 = double.Parse(STRING.Substring(60, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            STRING = sr.ReadLine();
                            // Only the first value of the last line, the transmission time, is
                            // read.
                            tempsat.TransTimeofMessage = double.Parse(STRING.Substring(3, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                            // TOC becomes GPS week and second of week for lToc and lWeek, while
                            // referenceTime comes from ulRefWeek and lToe.
                            GPStime gt = new GPStime(
                                    toc.Year,
                                    toc.Month,
                                    toc.Day,
                                    toc.Hour,
                                    toc.Minute,
                                    (double)toc.Second + (double)toc.Millisecond / 1000.0);
                            tempsat.lToc = gt.Second;
                            tempsat.lWeek = gt.Week; //时间戳记TOC转换成GPS周格式 

                            tempsat.referenceTime = new GPStime((int)tempsat.ulRefWeek, tempsat.lToe);//实际参考历元，不同于原有解释
                        }
                        catch (Exception ex)
                        { continue; }
                        list.Add(tempsat);
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                list.Clear();
                return false;
            }
            return true;
        }

        /// <summary>
        /// This is the short counterpart for targets of type short. Failure gives 0 and false.
        /// </summary>
        private static bool TryParse(string p, out short p_2)
        {
            try
            {
                p_2 = short.Parse(p);
                return true;
            }
            catch (Exception ex)
            {
                p_2 = 0;
                return false;
            }
        }
        /// <summary>
        /// 滤除数据中的GLONASS卫星数据
        /// </summary>
        /// <param name="oridata"></param>
        /// <returns></returns>
        public static EpochObserv[] FilterObsRemoveGlo(EpochObserv[] oridata)
        {
            // Replaces every epoch's Glo with a new GloOneObserv and returns the epochs in the
            // same order. The assignment writes into oridata's elements, so the input array is
            // changed as well.
            List<EpochObserv> list = new List<EpochObserv>();
            for (int i = 0; i < oridata.Length; i++)
            {
                oridata[i].Glo = new GloOneObserv();
                list.Add(oridata[i]);
            }

            return list.ToArray();
        }

        /// <summary>
        /// 滤除数据中GPS标准历元之外的观测历元数据
        /// </summary>
        /// <param name="oridata"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="interval"></param>
        /// <returns></returns>
        public static EpochObserv[] FilterObs(EpochObserv[] oridata, DateTime start, DateTime end, int interval)
        {
            // Filters in two passes. The first keeps epochs whose time lies between start and end
            // inclusive. The second keeps those with zero milliseconds and a seconds-of-day count
            // divisible by interval. With interval 30, 10:00:30 (36030 s) is kept and 10:00:15
            // (36015 s) is dropped. An interval of 0 throws DivideByZeroException once any epoch
            // is in range.
            List<EpochObserv> listObserv = new List<EpochObserv>();
            List<EpochObserv> listObserv1 = new List<EpochObserv>();

            for (int i = 0; i < oridata.Length; i++)
            {

                if (oridata[i].EpochTime.datetime <= end && oridata[i].EpochTime.datetime >= start)
                {
                    listObserv.Add(oridata[i]);
                }

            }
            if (listObserv.Count > 0)
            {
                for (int i = 0; i < listObserv.Count; i++)
                {
                    // Seconds of day are hour*3600 + minute*60 + second. Any nonzero millisecond
                    // drops the epoch even when the whole seconds line up.
                    if (listObserv[i].EpochTime.datetime.Millisecond == 0 && ((listObserv[i].EpochTime.datetime.Hour * 3600 + listObserv[i].EpochTime.datetime.Minute * 60 + listObserv[i].EpochTime.datetime.Second) % interval == 0))
                    {
                        listObserv1.Add(listObserv[i]);
                    }
                }
            }

            return listObserv1.ToArray();
        }
    }
}
