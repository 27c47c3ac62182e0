/*
 * Reads GNSS position results into a ResultPos, a named list of onePos points, from four sources:
 * CSV tables, .pos files with ECEF columns, a wider PPK/INS .pos variant, and NMEA GGA logs. It
 * writes such a list back out as GGA, KML, CSV, .pos or $GPLLQ text. Each reader translates its
 * format's solution codes into one shared result_type code, and each writer translates that code
 * back, so a list from any reader can go to any writer. Geodetic and ECEF coordinates are kept in
 * step through Coord.BtoX and Coord.XtoB, and every one of those calls uses the same two ellipsoid
 * constants. Each writer names its output by swapping the extension of the given path. The .pos
 * writer and the Chinese-header CSV writer produce headers that ReadPosFile and ReadCSVFile
 * recognise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;
using QUADATIA.CoordLib;

namespace PostProcess
{
    /// <summary>
    /// The shared result_type code is 4 for RTK fixed, 5 for RTK float, 2 for code or wide-area
    /// differential and 1 for single point. These match the GGA fix-quality numbers, which lets
    /// ReadGGAFile store GGA field 6 unchanged and ConvertToGGAfile write the code straight back.
    /// </summary>
    public class dataFormat
    {
        /// <summary>
        /// 读取 CSV 格式的静态文件
        /// </summary>
        /// <param name="Names">CSV文件的绝对路径</param>
        /// <returns></returns>
        public static ResultPos ReadCSVFile(string Names)
        {
            ResultPos posfile = new ResultPos();
            posfile.Data = new List<onePos>();
            posfile.Name = Path.GetFileName(Names);
            // The file is decoded with Encoding.Default, the same encoding ConvertToCSVfile writes
            // with, so files it exports are read back with matching characters.
            FileStream fs = new FileStream(Names, FileMode.Open);
            StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
            string onestr = sr.ReadLine();
            string[] strarr;
            // Lines are skipped until one splits into more than two non-empty comma fields and its
            // first field does not contain "ersion". That line is taken as the column header, so
            // leading banner lines are passed over.
            while (true)
            {
                strarr = onestr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (strarr.Length > 2 && (strarr[0].Contains("ersion") == false))
                {
                    break;
                }
                onestr = sr.ReadLine();
            }
            // The header's field count n is kept, because later data rows are parsed only when
            // they split into exactly n fields.
            string[] strarr0 = strarr;
            int n = strarr0.Length;
            // pos maps each target field to a header column, with -1 meaning the column is absent.
            // Slots 0 to 13 hold time, N/x, E/y, Z/h, the three errors, age, solution type, B, L,
            // H, point name and satellite count.
            int[] pos = new int[20];
            for (int i = 0; i < pos.Length; i++)
            {
                pos[i] = -1;
            }
            // Each header cell is tested against every pattern, and a later matching cell
            // overwrites an earlier one, so the last matching column wins. The x, y and h tests
            // are substring matches, while B, L, H, N, E and Z must match exactly. For the lang 0
            // header that ConvertToCSVfile writes, this finds the name in column 1, N, E and Z in
            // 2 to 4, B, L and H in 6 to 8, type 9, age 10, satellites 11 and time 12.
            for (int i = 0; i < n; i++)
            {
                if (strarr0[i].Contains("开始UTC时间") || strarr0[i].Contains("开始本地时间"))
                {
                    pos[0] = i;
                }
                if (strarr0[i].Contains("x") || strarr0[i] == "N")
                {
                    pos[1] = i;
                }
                if (strarr0[i] == "E" || strarr0[i].Contains("y"))
                {
                    pos[2] = i;
                }
                if (strarr0[i] == "Z" || strarr0[i].Contains("h"))
                {
                    pos[3] = i;
                }
                if (strarr0[i].Contains("σN") || strarr0[i].Contains("X中误差"))
                {
                    pos[4] = i;
                }
                if (strarr0[i].Contains("σE") || strarr0[i].Contains("Y中误差"))
                {
                    pos[5] = i;
                }
                if (strarr0[i].Contains("σZ") || strarr0[i].Contains("H中误差"))
                {
                    pos[6] = i;
                }
                if (strarr0[i].Contains("龄期"))
                {
                    pos[7] = i;
                }
                if (strarr0[i].Contains("解类型"))
                {
                    pos[8] = i;
                }
                if (strarr0[i].CompareTo("B") == 0)
                {
                    pos[9] = i;
                }
                if (strarr0[i].CompareTo("L") == 0)
                {
                    pos[10] = i;
                }
                if (strarr0[i].CompareTo("H") == 0)
                {
                    pos[11] = i;
                }
                if (strarr0[i].Contains("点名"))
                {
                    pos[12] = i;
                }
                if (strarr0[i].Contains("公共卫星数"))
                {
                    pos[13] = i;
                }
            }
            // The line after the header is the first data row. Data rows are split keeping empty
            // fields, so an empty cell still holds its column position.
            onestr = sr.ReadLine();
            while (true)
            {
                onePos onepos = new onePos();
                string[] Ellipsoidal = new string[3];
                strarr0 = onestr.Split(new char[] { ',' }).ToArray();
                // Rows whose field count differs from the header's are skipped without error,
                // which drops blank lines and any row of another shape.
                if (strarr0.Length == n)
                {
                    if (pos[0] != -1)
                    {
                        // DateTime.Parse throws on a time it cannot read, ending the whole read
                        // with an exception. The numeric fields below use TryParse and are left at
                        // 0 when a cell does not parse.
                        onepos.Time = DateTime.Parse(strarr0[pos[0]], CultureInfo.InvariantCulture);
                    }
                    if (pos[1] != -1)
                    {
                        double.TryParse(strarr0[pos[1]], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.X));
                    }
                    if (pos[2] != -1)
                    {
                        double.TryParse(strarr0[pos[2]], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.Y));
                    }
                    if (pos[3] != -1)
                    {
                        double.TryParse(strarr0[pos[3]], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.H));
                    }
                    if (pos[4] != -1)
                    {
                        double.TryParse(strarr0[pos[4]], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.X_RMS));
                    }
                    if (pos[5] != -1)
                    {
                        double.TryParse(strarr0[pos[5]], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.Y_RMS));
                    }
                    if (pos[6] != -1)
                    {
                        double.TryParse(strarr0[pos[6]], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.H_RMS));
                    }
                    if (pos[7] != -1)
                    {
                        double.TryParse(strarr0[pos[7]], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.DiAg));
                    }
                    if (pos[8] != -1)
                    {
                        // Labels are matched with or without one leading space; any other label
                        // leaves result_type at its initial value.
                        string resultTypeName = strarr0[pos[8]];
                        if (resultTypeName == " RTK浮动解" || resultTypeName == "RTK浮动解")
                        {
                            onepos.result_type = 5;
                        }
                        if (resultTypeName == " RTK固定解" || resultTypeName == "RTK固定解")
                        {
                            onepos.result_type = 4;
                        }
                        if (resultTypeName == " 码差分" || resultTypeName == " 广域差分" ||
                            resultTypeName == "码差分" || resultTypeName == "广域差分")
                        {
                            onepos.result_type = 2;
                        }
                        if (resultTypeName == " 单点定位" || resultTypeName == "单点定位")
                        {
                            onepos.result_type = 1;
                        }
                    }
                    if (pos[9] != -1)
                    {
                        // B and L cells look like "030:015:36.00000", the form ConvertToCSVfile
                        // writes. Quotes are trimmed, the text is split on ':', and degrees +
                        // minutes/60 + seconds/3600 gives 30 + 15/60 + 36/3600 = 30.26 decimal
                        // degrees. A cell with fewer than two colons makes the index into
                        // Ellipsoidal throw.
                        Ellipsoidal = strarr0[pos[9]].Trim(new char[] { '"' }).Split(new char[] { ':' });
                        double.TryParse(Ellipsoidal[0], out (onepos.Lat_du));
                        double.TryParse(Ellipsoidal[1], out (onepos.Lat_min));
                        double.TryParse(Ellipsoidal[2], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.Lat_sec));
                        onepos.Lat = onepos.Lat_du + onepos.Lat_min / 60 + onepos.Lat_sec / 3600;
                    }
                    if (pos[10] != -1)
                    {
                        // Longitude is decoded the same way as latitude, into Lon and its three
                        // parts.
                        Ellipsoidal = strarr0[pos[10]].Trim(new char[] { '"' }).Split(new char[] { ':' });
                        double.TryParse(Ellipsoidal[0], out (onepos.Lon_du));
                        double.TryParse(Ellipsoidal[1], out (onepos.Lon_min));
                        double.TryParse(Ellipsoidal[2], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.Lon_sec));
                        onepos.Lon = onepos.Lon_du + onepos.Lon_min / 60 + onepos.Lon_sec / 3600;
                    }
                    if (pos[11] != -1)
                    {
                        double.TryParse(strarr0[pos[11]], NumberStyles.Float, CultureInfo.InvariantCulture, out (onepos.H_Earth));
                    }
                    if (pos[12] != -1)
                    {
                        onepos.Sitename = strarr0[pos[12]];
                    }
                    if (pos[13] != -1)
                    {
                        double.TryParse(strarr0[pos[13]], out (onepos.sateNumber));
                    }
                    // ECEF coordinates are filled only when latitude, longitude and ellipsoidal
                    // height are all non-zero, so a row lacking any of B, L or H keeps its ECEF
                    // fields at their initial values. BtoX takes the angles in radians.
                    if (onepos.Lon != 0 && onepos.Lat != 0 && onepos.H_Earth != 0)
                    {
                        Coord.BtoX(6378137.0, 298.2572236, (onepos.Lat * Math.PI / 180), (onepos.Lon * Math.PI / 180), onepos.H_Earth, ref onepos.ecef_X, ref onepos.ecef_Y, ref onepos.ecef_Z);
                    }
                    // Every row of the header's width is added, whether or not any coordinate in
                    // it parsed.
                    posfile.Data.Add(onepos);
                }
                // The end-of-stream check comes after the current line has been processed, so the
                // last line of the file is parsed before the loop exits.
                if (sr.EndOfStream == true)
                {
                    break;
                }
                onestr = sr.ReadLine();
            }
            sr.Close();
            fs.Close();
            return posfile;
        }
        /// <summary>
        /// 读取Pos文件 xyz直接读取如果不存在则由blh计算得出
        /// </summary>
        /// <param name="Names"></param>
        /// <param name="LeapSecond"></param>
        /// <returns></returns>
        public static ResultPos ReadPosFile(string Names, int LeapSecond)
        {
            ResultPos posfile = new ResultPos();
            posfile.Data = new List<onePos>();
            posfile.Name = Path.GetFileName(Names);
            FileStream fs = new FileStream(Names, FileMode.Open);
            StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
            string[] strarr;
            string onestr;
            // Lines are read until the column header containing "Q  ns", which is the header
            // ConvertToPosfile writes. The file must contain that line for parsing to reach the
            // data.
            do
            {
                onestr = sr.ReadLine();
            } while (onestr.Contains("Q  ns") == false);
            // Comment lines after the header are skipped, so parsing starts on the first data line.
            do
            {
                onestr = sr.ReadLine();
            } while (onestr.StartsWith("%"));
            // Each data line is split on runs of spaces into date, time, the three ECEF
            // coordinates, Q, satellite count and six standard deviations, in the order
            // ConvertToPosfile writes them; the age and ratio columns are not read.
            while (true)
            {
                onePos onepos = new onePos();
                double latDgree = 0, LongDgree = 0;
                strarr = onestr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                // Date and time are joined, parsed with the invariant culture, and then LeapSecond
                // is subtracted. ConvertToPosfile adds its leapsec, so using the same value on
                // both sides round-trips: a time of 00:00:18.000 with LeapSecond 18 becomes
                // 00:00:00.
                if (strarr[0] != null && strarr[1] != null)
                { onepos.Time = DateTime.Parse(strarr[0] + " " + strarr[1], CultureInfo.InvariantCulture).AddSeconds(-LeapSecond); }
                if (strarr[2] != null)
                { double.TryParse(strarr[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.ecef_X); }
                if (strarr[3] != null)
                { double.TryParse(strarr[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.ecef_Y); }
                if (strarr[4] != null)
                { double.TryParse(strarr[4].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.ecef_Z); }
                // XtoB turns the ECEF triple into latitude and longitude in radians plus
                // ellipsoidal height, which goes straight into H_Earth; the angles are converted
                // to degrees next.
                Coord.XtoB(6378137.0, 298.2572236, onepos.ecef_X, onepos.ecef_Y, onepos.ecef_Z, ref latDgree, ref LongDgree, ref onepos.H_Earth);
                latDgree = latDgree * 180 / Math.PI;
                LongDgree = LongDgree * 180 / Math.PI;
                onepos.Lat = latDgree;
                // Degrees, minutes and seconds are split by truncation: 30.26 gives Lat_du 30,
                // Lat_min (int)15.6 = 15 and Lat_sec (15.6 - 15) * 60 = 36, up to rounding. The
                // (int) cast truncates toward zero, so -30.26 gives -30, -15 and -36, with all
                // three parts negative.
                onepos.Lat_du = (int)latDgree; ;
                onepos.Lat_min = (int)((latDgree - onepos.Lat_du) * 60);
                onepos.Lat_sec = ((latDgree - onepos.Lat_du) * 60 - onepos.Lat_min) * 60;
                onepos.Lon = LongDgree;
                // Longitude is split into degrees, minutes and seconds the same way as latitude.
                onepos.Lon_du = (int)LongDgree; ;
                onepos.Lon_min = (int)((LongDgree - onepos.Lon_du) * 60);
                onepos.Lon_sec = ((LongDgree - onepos.Lon_du) * 60 - onepos.Lon_min) * 60;
                if (strarr[5] != null)
                {
                    // The .pos Q values map to the shared code: 1 to 4 (fixed), 2 to 5 (float), 3
                    // or 4 to 2 (differential) and 5 to 1 (single). Any other value, including a
                    // failed parse that yields 0, leaves result_type at its initial value.
                    int result_type;                                        //int to double
                    int.TryParse(strarr[5].Trim(), out result_type);
                    if (result_type == 1)
                        onepos.result_type = 4;        //RTK int
                    if (result_type == 2)
                        onepos.result_type = 5;        //RTK float
                    if (result_type == 4 || result_type == 3)
                        onepos.result_type = 2;        //differential
                    if (result_type == 5)
                        onepos.result_type = 1;        //single  
                }
                // The satellite count is parsed into the double sateNumber using the current
                // culture.
                if (strarr[6] != null)
                { double.TryParse(strarr[6].Trim(), out onepos.sateNumber); }
                // sdx to sdzx are read from columns 7 to 12, in the order of the .pos header.
                if (strarr[7] != null)
                { double.TryParse(strarr[7].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdx); }
                if (strarr[8] != null)
                { double.TryParse(strarr[8].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdy); }
                if (strarr[9] != null)
                { double.TryParse(strarr[9].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdz); }
                if (strarr[10] != null)
                { double.TryParse(strarr[10].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdxy); }
                if (strarr[11] != null)
                { double.TryParse(strarr[11].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdyz); }
                if (strarr[12] != null)
                { double.TryParse(strarr[12].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdzx); }
                // Every data line is added; unlike the CSV and GGA readers, there is no filter on
                // zero coordinates.
                posfile.Data.Add(onepos);
                if (sr.EndOfStream == true)
                {
                    break;
                }
                onestr = sr.ReadLine();
            }
            sr.Close();
            fs.Close();
            return posfile;
        }
        /// <summary>
        /// Parses like ReadPosFile but finds its header by "ns  nf" and reads a wider column
        /// layout. Columns 2 to 4 hold the ECEF position, 8 to 10 IMU_H, IMU_P and IMU_R, 14 Q, 15
        /// satellites, and 17 to 19 sdx, sdy and sdz. Time handling, the ECEF-to-geodetic step and
        /// the degree split are the same as in ReadPosFile. Each data line must have at least 20
        /// fields for the indexing to succeed.
        /// </summary>
        public static ResultPos ReadPPKINSFile(string Names, int LeapSecond)
        {
            ResultPos posfile = new ResultPos();
            posfile.Data = new List<onePos>();
            posfile.Name = Path.GetFileName(Names);
            FileStream fs = new FileStream(Names, FileMode.Open);
            StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
            string[] strarr;
            string onestr;
            do
            {
                onestr = sr.ReadLine();
            } while (onestr.Contains("ns  nf") == false);
            // Comment lines starting with % after the header are skipped, as in ReadPosFile.
            do
            {
                onestr = sr.ReadLine();
            } while (onestr.StartsWith("%"));
            while (true)
            {
                onePos onepos = new onePos();
                double latDgree = 0, LongDgree = 0;
                strarr = onestr.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
                if (strarr[0] != null && strarr[1] != null)
                { onepos.Time = DateTime.Parse(strarr[0] + " " + strarr[1], CultureInfo.InvariantCulture).AddSeconds(-LeapSecond); }
                if (strarr[2] != null)
                { double.TryParse(strarr[2].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.ecef_X); }
                if (strarr[3] != null)
                { double.TryParse(strarr[3].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.ecef_Y); }
                if (strarr[4] != null)
                { double.TryParse(strarr[4].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.ecef_Z); }
                Coord.XtoB(6378137.0, 298.2572236, onepos.ecef_X, onepos.ecef_Y, onepos.ecef_Z, ref latDgree, ref LongDgree, ref onepos.H_Earth);
                latDgree = latDgree * 180 / Math.PI;
                LongDgree = LongDgree * 180 / Math.PI;
                onepos.Lat = latDgree;
                onepos.Lat_du = (int)latDgree; ;
                onepos.Lat_min = (int)((latDgree - onepos.Lat_du) * 60);
                onepos.Lat_sec = ((latDgree - onepos.Lat_du) * 60 - onepos.Lat_min) * 60;
                onepos.Lon = LongDgree;
                onepos.Lon_du = (int)LongDgree; ;
                onepos.Lon_min = (int)((LongDgree - onepos.Lon_du) * 60);
                onepos.Lon_sec = ((LongDgree - onepos.Lon_du) * 60 - onepos.Lon_min) * 60;
                if (strarr[8] != null)
                { double.TryParse(strarr[8].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.IMU_H); }
                if (strarr[9] != null)
                { double.TryParse(strarr[9].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.IMU_P); }
                if (strarr[10] != null)
                { double.TryParse(strarr[10].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.IMU_R); }
                if (strarr[14] != null)
                {
                    int result_type;                                        //int to double
                    int.TryParse(strarr[14].Trim(), out result_type);
                    if (result_type == 1)
                        onepos.result_type = 4;        //RTK int
                    if (result_type == 2)
                        onepos.result_type = 5;        //RTK float
                    if (result_type == 4 || result_type == 3)
                        onepos.result_type = 2;        //differential
                    if (result_type == 5)
                        onepos.result_type = 1;        //single  
                }
                if (strarr[15] != null)
                { double.TryParse(strarr[15].Trim(), out onepos.sateNumber); }
                if (strarr[17] != null)
                { double.TryParse(strarr[17].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdx); }
                if (strarr[18] != null)
                { double.TryParse(strarr[18].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdy); }
                if (strarr[19] != null)
                { double.TryParse(strarr[19].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.sdz); }
                // This assignment runs after the Q mapping above and replaces its result, so every
                // point from this reader carries code 4 whatever column 14 holds.
                onepos.result_type = 4;//默认PPK+IMU固定解
                posfile.Data.Add(onepos);
                if (sr.EndOfStream == true)
                {
                    break;
                }
                onestr = sr.ReadLine();
            }
            sr.Close();
            fs.Close();
            return posfile;
        }
        /// <summary>
        /// use GPGGA info to read GGA file
        /// </summary>
        /// <param name="Names">File Name</param>
        /// <param name="Time">File Created Time</param>
        /// <returns>Readed GGA file</returns>
        public static ResultPos ReadGGAFile(string Names, DateTime Time)
        {
            ResultPos posfile = new ResultPos();
            posfile.Data = new List<onePos>();
            posfile.Name = Path.GetFileName(Names);
            FileStream fs = new FileStream(Names, FileMode.Open);
            StreamReader sr = new StreamReader(fs, System.Text.Encoding.Default);
            string[] strarr;
            string onestr;
            // An empty file returns an empty result before the parse loop starts.
            onestr = sr.ReadLine();
            if (onestr == null)
            {
                sr.Close();
                fs.Close();
                return posfile;
            }
            try
            {
                while (true)
                {
                    onePos onepos = new onePos();
                    int ipos = 0;
                    // Only lines longer than 70 characters that contain $GPGGA are parsed,
                    // starting from the $, so any log prefix before the sentence is ignored. Other
                    // sentence types and short GGA lines are skipped.
                    ipos = onestr.IndexOf("$GPGGA");
                    if (onestr.Length > 70 && ipos >= 0)
                    {
                        double i = 0, j1 = 0, j2 = 0, j0 = 0;
                        int ii = 0, jj = 0;
                        string newstr;
                        newstr = onestr.Substring(ipos, onestr.Length - ipos);
                        // Empty fields are kept by the split, so each field stays at its GGA index.
                        strarr = newstr.Split(new char[] { ',' }, StringSplitOptions.None).ToArray();
                        // Field 1 is hhmmss.sss: the first two characters are hours, the next two
                        // minutes and the rest seconds, so 235959.50 gives 23, 59 and 59.5.
                        if (strarr[1] != null)
                        {
                            int.TryParse(strarr[1].Substring(0, 2), out ii);
                            int.TryParse(strarr[1].Substring(2, 2), out jj);
                            double.TryParse(strarr[1].Substring(4, strarr[1].Length - 4), NumberStyles.Float, CultureInfo.InvariantCulture, out i);
                            string strd;
                            string strt;

                            strd = Time.ToString("yyyy-MM-dd");

                            // Midnight rollover: once more than two points are stored, a new hour
                            // of 0 following a stored point at hour 23 moves Time on by one day.
                            // Because the parameter itself is advanced, every later point keeps
                            // the new date. Only the last stored point is checked, so skipped
                            // lines do not count.
                            if (posfile.Data.Count > 2 && posfile.Data[posfile.Data.Count - 1].Time.Hour == 23 && ii == 0)
                            {
                                Time = Time.AddDays(1);
                                strd = Time.ToString("yyyy-MM-dd");
                            }
                            // The time is rebuilt as HH:mm:ss.fff with the seconds padded to six
                            // characters, so 7.5 becomes 07.500 and DateTime.Parse accepts it
                            // together with the date.
                            strt = ii.ToString("D2") + ":" + jj.ToString("D2") + ":" + i.ToString("f3", CultureInfo.InvariantCulture).PadLeft(6, '0');
                            onepos.Time = DateTime.Parse(strd + " " + strt, CultureInfo.InvariantCulture);
                        }
                        if (strarr[2] != null)
                        {
                            // Latitude is ddmm.mmmm: 3015.6000 gives j1 = 30 and j2 = 15.6, so Lat
                            // = 30 + 15.6/60 = 30.26, Lat_min = 15 and Lat_sec = 0.6 * 60 = 36.
                            double.TryParse(strarr[2].Substring(0, 2), out j1);
                            double.TryParse(strarr[2].Substring(2, strarr[2].Length - 2), NumberStyles.Float, CultureInfo.InvariantCulture, out j2);
                            onepos.Lat = j1 + j2 / 60;
                            onepos.Lat_du = j1;
                            onepos.Lat_min = Math.Floor(j2);
                            onepos.Lat_sec = (j2 - onepos.Lat_min) * 60;
                        }
                        if (strarr[3] != null)
                        {
                            // For the southern hemisphere only Lat and Lat_du are negated, so
                            // minutes and seconds stay positive, unlike the all-negative split
                            // ReadPosFile produces.
                            if (strarr[3] == "S")
                            {
                                onepos.Lat = -onepos.Lat;
                                onepos.Lat_du = -onepos.Lat_du;
                            }
                        }
                        if (strarr[4] != null)
                        {
                            // Longitude uses three degree digits (dddmm.mmmm) and is otherwise
                            // decoded like latitude; W negates Lon and Lon_du.
                            double.TryParse(strarr[4].Substring(0, 3), out j1);
                            double.TryParse(strarr[4].Substring(3, strarr[4].Length - 3), NumberStyles.Float, CultureInfo.InvariantCulture, out j2);
                            onepos.Lon = j1 + j2 / 60;
                            onepos.Lon_du = j1;
                            onepos.Lon_min = Math.Floor(j2);
                            onepos.Lon_sec = (j2 - onepos.Lon_min) * 60;
                        }
                        if (strarr[5] != null)
                        {
                            if (strarr[5] == "W")
                            {
                                onepos.Lon = -onepos.Lon;
                                onepos.Lon_du = -onepos.Lon_du;
                            }
                        }
                        // Field 6, the fix quality, is stored unchanged because the shared
                        // result_type codes already follow GGA numbering.
                        if (strarr[6] != null)
                        { double.TryParse(strarr[6], out onepos.result_type); }
                        if (strarr[7] != null)
                        { double.TryParse(strarr[7], out onepos.sateNumber); }
                        // H_Earth becomes field 9, the antenna altitude, plus field 11, the geoid
                        // separation. An empty field 11 parses to 0, and then the altitude is used
                        // alone.
                        if (strarr[9] != null)
                        { double.TryParse(strarr[9], NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.H_Earth); }
                        if (strarr[11] != null)
                        { double.TryParse(strarr[11], NumberStyles.Float, CultureInfo.InvariantCulture, out j0); }
                        onepos.H_Earth = onepos.H_Earth + j0;
                        // Field 13, the differential age, is kept in chafen.
                        if (strarr[13] != null)
                        { double.TryParse(strarr[13], NumberStyles.Float, CultureInfo.InvariantCulture, out onepos.chafen); }
                        // A point is kept only when latitude, longitude and height are all
                        // non-zero, and its ECEF triple is filled before it is added.
                        if (onepos.Lon != 0 && onepos.Lat != 0 && onepos.H_Earth != 0)
                        {
                            Coord.BtoX(6378137.0, 298.2572236, (onepos.Lat * Math.PI / 180), (onepos.Lon * Math.PI / 180), onepos.H_Earth, ref onepos.ecef_X, ref onepos.ecef_Y, ref onepos.ecef_Z);
                            posfile.Data.Add(onepos);
                        }
                    }
                    if (sr.EndOfStream == true)
                    {
                        break;
                    }
                    onestr = sr.ReadLine();
                }
            }
            catch (Exception)
            {
                // Any exception, such as Substring on an empty time or position field or a rebuilt
                // time that does not parse, discards every point read so far. An empty ResultPos
                // without the file name is returned instead.
                posfile = new ResultPos();
                posfile.Data = new List<onePos>();
                sr.Close();
                fs.Close();
                return posfile;
            }
            sr.Close();
            fs.Close();
            return posfile;
        }
        #region 转成GGA格式函数
        /// <summary>
        /// Writes one $GPGGA sentence per point into a UTF-16 file named after path, with its
        /// extension replaced by .gga. Returns false for a null path or an empty list. The output
        /// holds the time of day only, so reading it back with ReadGGAFile needs the date passed
        /// in.
        /// </summary>
        public static bool ConvertToGGAfile(ResultPos posfile, string path)
        {
            if (Equals(path, null))
            {
                return false;
            }
            if (posfile.Data.Count < 1)
            {
                return false;
            }
            int idot = -1;
            string filename = "";
            // Only the text after the last '.' is replaced, so track.pos becomes track.gga.
            idot = path.LastIndexOf('.');
            if (idot >= 0)
            {
                filename = path.Substring(0, idot) + ".gga";
            }
            StreamWriter sw1 = new StreamWriter(filename, false, System.Text.Encoding.GetEncoding("Unicode"));
            for (int i = 0; i < posfile.Data.Count; i++)
            {
                char northFlag;
                // N is written only when Lat_du is above 0 and at most 90; any other value,
                // including 0 and negatives, is written as S. E uses the same test with the range
                // up to 180.
                if (posfile.Data[i].Lat_du > 0 && posfile.Data[i].Lat_du <= 90)
                { northFlag = 'N'; }
                else
                { northFlag = 'S'; }
                char eastFlag;
                if (posfile.Data[i].Lon_du > 0 && posfile.Data[i].Lon_du <= 180)
                { eastFlag = 'E'; }
                else
                { eastFlag = 'W'; }
                // Codes other than 1, 2, 4 and 5 are written as quality 0.
                int result_type = 0;
                if (posfile.Data[i].result_type == 4) { result_type = 4; }
                else if (posfile.Data[i].result_type == 5) { result_type = 5; }
                else if (posfile.Data[i].result_type == 2) { result_type = 2; }
                else if (posfile.Data[i].result_type == 1) { result_type = 1; }
                string struse;//用于流传递
                double iGPSDataMin;//分
                double iGPSDataSec;//秒
                double iPPKDataMin;

                string str; //用于中间字符串转换
                struse = ",";

                // Minutes and seconds are recombined into decimal minutes. 5 min 7.2 s gives
                // 5.12, written as "05.120000" after the degree digits, which are two for the
                // latitude (ddmm.mmmmmm) and three for the longitude (dddmm.mmmmmm).
                iGPSDataMin = posfile.Data[i].Lat_min + posfile.Data[i].Lat_sec / 60; //纬度（度）、分 到 分、秒
                iPPKDataMin = posfile.Data[i].Lon_min + posfile.Data[i].Lon_sec / 60; //经度（度）、分 到 分、秒
                iGPSDataSec = posfile.Data[i].Time.Second + posfile.Data[i].Time.Millisecond / 1000.0;//分的秒数 到小数部分的秒数
                // The time field is hhmmss.sss, so 9 h 5 min 7.5 s is written as 0905 followed by
                // 07.500.
                str = posfile.Data[i].Time.Hour.ToString("D2") + posfile.Data[i].Time.Minute.ToString("D2") + iGPSDataSec.ToString("f3", CultureInfo.InvariantCulture).PadLeft(6, '0');//GGA秒数部分
                // Degrees come from the integer part of Lat_du written with two digits, and later
                // of Lon_du written with three.
                str = str + struse + ((int)posfile.Data[i].Lat_du).ToString("D2");
                str = str + iGPSDataMin.ToString("00.000000", CultureInfo.InvariantCulture) + struse + northFlag + struse;
                str = str + ((int)posfile.Data[i].Lon_du).ToString("D3");
                str = str + iPPKDataMin.ToString("00.000000", CultureInfo.InvariantCulture) + struse + eastFlag + struse + result_type + struse;
                // The sentence is assembled as $GPGGA, time, latitude, N/S, longitude, E/W,
                // quality, satellites, and then a fixed HDOP of 0.0.
                str = "$GPGGA" + struse + str + ((int)posfile.Data[i].sateNumber).ToString("D2") + struse + "0.0" + struse;//解类型 可见卫星数
                // H_Earth goes into the altitude field with a geoid separation of 0 and a
                // differential age of 2. ReadGGAFile therefore adds 0 and gets the same height
                // back, and reads 2 into chafen.
                str = str + posfile.Data[i].H_Earth.ToString("F03", CultureInfo.InvariantCulture) + struse + "M,0,M,2,*";
                char[] by;
                by = str.ToCharArray();
                // The checksum is the XOR of every character between $ and *, appended after the *
                // as two uppercase hex digits, as NMEA requires.
                char checkSum = by[1];//计算校验位
                int j;
                for (j = 2; by[j] != '*'; j++)
                {
                    checkSum ^= by[j];                                                                    //crc校验异或
                }
                str = str + ((int)checkSum).ToString("X2");                                  //X2是C#中以十六进制转换数值
                sw1.WriteLine("{0}", str);
            }
            sw1.Flush();
            sw1.Close();
            return true;
        }
        #endregion

        #region 转成KML格式
        /// <summary>
        /// Writes a UTF-8 KML document named after path with a .kml extension, containing a track
        /// line through all points and one styled placemark per point. Unlike the other writers, it
        /// does not reject an empty list and writes the document skeleton anyway.
        /// </summary>
        public static bool ConvertToKmlfile(ResultPos posfile, string path)
        {
            if (Equals(path, null))
            {
                return false;
            }
            int idot = path.LastIndexOf('.');
            string filename = "";
            if (idot > 0)
                filename = path.Substring(0, idot) + ".kml";
            StreamWriter sw1 = new StreamWriter(filename, false, System.Text.Encoding.UTF8);
            sw1.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            sw1.WriteLine("<kml xmlns=\"http://earth.google.com/kml/2.1\">");
            sw1.WriteLine("<Document>");

            // KML colours are aabbggrr hex values; styles P0 to P4 are chosen by result_type in
            // the placemark loop below.
            sw1.WriteLine("<Style id=\"P0\">");
            sw1.WriteLine("  <IconStyle>");
            sw1.WriteLine("    <color>ff008000</color>");
            sw1.WriteLine("    <scale>0.3</scale>");
            sw1.WriteLine("    <Icon><href>http://maps.google.com/mapfiles/kml/pal2/icon18.png</href></Icon>");
            sw1.WriteLine("  </IconStyle>");
            sw1.WriteLine("</Style>");

            sw1.WriteLine("<Style id=\"P1\">");
            sw1.WriteLine("  <IconStyle>");
            sw1.WriteLine("    <color>ff9acd32</color>");
            sw1.WriteLine("    <scale>0.2</scale>");
            sw1.WriteLine("    <Icon><href>http://maps.google.com/mapfiles/kml/pal2/icon18.png</href></Icon>");
            sw1.WriteLine("  </IconStyle>");
            sw1.WriteLine("</Style>");

            sw1.WriteLine("<Style id=\"P2\">");
            sw1.WriteLine("  <IconStyle>");
            sw1.WriteLine("    <color>ffffa500</color>");
            sw1.WriteLine("    <scale>0.2</scale>");
            sw1.WriteLine("    <Icon><href>http://maps.google.com/mapfiles/kml/pal2/icon18.png</href></Icon>");
            sw1.WriteLine("  </IconStyle>");
            sw1.WriteLine("</Style>");

            sw1.WriteLine("<Style id=\"P3\">");
            sw1.WriteLine("  <IconStyle>");
            sw1.WriteLine("    <color>ffff0000</color>");
            sw1.WriteLine("    <scale>0.2</scale>");
            sw1.WriteLine("    <Icon><href>http://maps.google.com/mapfiles/kml/pal2/icon18.png</href></Icon>");
            sw1.WriteLine("  </IconStyle>");
            sw1.WriteLine("</Style>");

            sw1.WriteLine("<Style id=\"P4\">");
            sw1.WriteLine("  <IconStyle>");
            sw1.WriteLine("    <color>ff00ffff</color>");
            sw1.WriteLine("    <scale>0.2</scale>");
            sw1.WriteLine("    <Icon><href>http://maps.google.com/mapfiles/kml/pal2/icon18.png</href></Icon>");
            sw1.WriteLine("  </IconStyle>");
            sw1.WriteLine("</Style>");

            sw1.WriteLine("<Style id=\"P5\">");
            sw1.WriteLine("  <IconStyle>");
            sw1.WriteLine("    <color>ffff00ff</color>");
            sw1.WriteLine("    <scale>0.2</scale>");
            sw1.WriteLine("    <Icon><href>http://maps.google.com/mapfiles/kml/pal2/icon18.png</href></Icon>");
            sw1.WriteLine("  </IconStyle>");
            sw1.WriteLine("</Style>");

            sw1.WriteLine("<Placemark>");
            sw1.WriteLine("<name>Rover Track</name>");
            sw1.WriteLine("<Style>");
            sw1.WriteLine("<LineStyle>");
            sw1.WriteLine("<color>00ff0000</color>");
            sw1.WriteLine("</LineStyle>");
            sw1.WriteLine("</Style>");
            sw1.WriteLine("<LineString>");
            sw1.WriteLine("<coordinates>");
            // Each tuple is longitude, latitude, altitude with nine decimals and altitude 0. The
            // invariant culture keeps a dot as the decimal separator, and the widths 13 and 12
            // left-pad shorter values with spaces.
            for (int i = 0; i < posfile.Data.Count; i++)
            {
                sw1.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0,13:F9},{1,12:F9},{2,5:F3}", posfile.Data[i].Lon, posfile.Data[i].Lat, 0d));
            }
            sw1.WriteLine("</coordinates>");
            sw1.WriteLine("</LineString>");
            sw1.WriteLine("</Placemark>");

            sw1.WriteLine("<Folder>");
            sw1.WriteLine("  <name>Rover Position</name>");
            for (int i = 0; i < posfile.Data.Count; i++)
            {
                // Fixed points use P0, float P1, differential P2, single P3, and any other code
                // P4.
                if (posfile.Data[i].result_type == 4)
                {
                    sw1.WriteLine("<Placemark>");
                    sw1.WriteLine("<styleUrl>#P0</styleUrl>");
                    sw1.WriteLine("<Point>");
                    sw1.WriteLine(string.Format(CultureInfo.InvariantCulture, "<coordinates>{0,13:F9},{1,12:F9},{2,5:F3}</coordinates>", posfile.Data[i].Lon, posfile.Data[i].Lat, 0d));
                    sw1.WriteLine("</Point>");
                    sw1.WriteLine("</Placemark>");
                }
                else if (posfile.Data[i].result_type == 5)
                {
                    sw1.WriteLine("<Placemark>");
                    sw1.WriteLine("<styleUrl>#P1</styleUrl>");
                    sw1.WriteLine("<Point>");
                    sw1.WriteLine(string.Format(CultureInfo.InvariantCulture, "<coordinates>{0,13:F9},{1,12:F9},{2,5:F3}</coordinates>", posfile.Data[i].Lon, posfile.Data[i].Lat, 0d));
                    sw1.WriteLine("</Point>");
                    sw1.WriteLine("</Placemark>");
                }
                else if (posfile.Data[i].result_type == 2)
                {
                    sw1.WriteLine("<Placemark>");
                    sw1.WriteLine("<styleUrl>#P2</styleUrl>");
                    sw1.WriteLine("<Point>");
                    sw1.WriteLine(string.Format(CultureInfo.InvariantCulture, "<coordinates>{0,13:F9},{1,12:F9},{2,5:F3}</coordinates>", posfile.Data[i].Lon, posfile.Data[i].Lat, 0d));
                    sw1.WriteLine("</Point>");
                    sw1.WriteLine("</Placemark>");
                }
                else if (posfile.Data[i].result_type == 1)
                {
                    sw1.WriteLine("<Placemark>");
                    sw1.WriteLine("<styleUrl>#P3</styleUrl>");
                    sw1.WriteLine("<Point>");
                    sw1.WriteLine(string.Format(CultureInfo.InvariantCulture, "<coordinates>{0,13:F9},{1,12:F9},{2,5:F3}</coordinates>", posfile.Data[i].Lon, posfile.Data[i].Lat, 0d));
                    sw1.WriteLine("</Point>");
                    sw1.WriteLine("</Placemark>");
                }
                else
                {
                    sw1.WriteLine("<Placemark>");
                    sw1.WriteLine("<styleUrl>#P4</styleUrl>");
                    sw1.WriteLine("<Point>");
                    sw1.WriteLine(string.Format(CultureInfo.InvariantCulture, "<coordinates>{0,13:F9},{1,12:F9},{2,5:F3}</coordinates>", posfile.Data[i].Lon, posfile.Data[i].Lat, 0d));
                    sw1.WriteLine("</Point>");
                    sw1.WriteLine("</Placemark>");
                }
            }
            sw1.WriteLine("</Folder>");
            sw1.WriteLine("</Document>");
            sw1.WriteLine("</kml>");
            sw1.Flush();
            sw1.Close();
            return true;
        }
        #endregion

        #region 转成GPCSV格式函数
        /// <summary>
        /// Writes a table named after path with a .csv extension in Encoding.Default. The header is
        /// Chinese when lang is 0 and English otherwise, and the method returns false on a null
        /// path or an empty list. The lang 0 header uses the labels ReadCSVFile searches for, so
        /// its output can be read back.
        /// </summary>
        public static bool ConvertToCSVfile(ResultPos posfile, string path, double timezone, int lang)
        {
            if (Equals(path, null))
            {
                return false;
            }
            if (posfile.Data.Count < 1)
            {
                return false;
            }
            int idot = -1;
            string filename = "";
            idot = path.LastIndexOf('.');
            if (idot >= 0)
            {
                filename = path.Substring(0, idot) + ".csv";
            }
            StreamWriter sw1 = new StreamWriter(filename, false, System.Text.Encoding.Default);
            if (lang == 0)
            {
                sw1.WriteLine("序号,点名,N,E,Z,天线高,B,L,H,解类型,差分龄期,公共卫星数,开始本地时间");
            }
            else
            {
                sw1.WriteLine("ID,Name,N,E,Z,AntH,B,L,H,Status,Diff Age,Shared Sats,StartLocal time");
            }
            for (int i = 0; i < posfile.Data.Count; i++)
            {
                string iGPSDataTime;
                double iGPSDataSec;
                // Date and time are shifted by timezone hours before formatting, and the date is
                // taken from the shifted value too. With timezone 8, a point at 20:00 is written
                // as 04:00 on the next day.
                iGPSDataTime = posfile.Data[i].Time.AddHours(timezone).ToString("yyyy-MM-dd");
                iGPSDataSec = posfile.Data[i].Time.AddHours(timezone).Second + posfile.Data[i].Time.AddHours(timezone).Millisecond / 1000.0;
                StringBuilder strb = new StringBuilder();
                strb.Append(i.ToString());
                strb.Append(",");
                // The ID is the list index, and the point name is pt followed by it, e.g. pt0,
                // pt1.
                strb.Append("pt" + i.ToString());
                strb.Append(",");
                // X, Y and H are written as stored. Among the readers only ReadCSVFile fills them,
                // so they keep their initial values unless ConvertToLLQ has projected them first.
                strb.Append(posfile.Data[i].X.ToString("f4", CultureInfo.InvariantCulture));
                strb.Append(",");
                strb.Append(posfile.Data[i].Y.ToString("f4", CultureInfo.InvariantCulture));
                strb.Append(",");
                strb.Append(posfile.Data[i].H.ToString("f4", CultureInfo.InvariantCulture));
                strb.Append(",");
                strb.Append(posfile.Data[i].Antiheight.ToString("f4", CultureInfo.InvariantCulture));
                strb.Append(",");
                // Latitude and longitude are written as quoted ddd:mmm:ss.sssss strings: 30°15'36"
                // becomes "030:015:36.00000", the form ReadCSVFile strips of quotes and splits on
                // ':'.
                strb.Append("\"");
                strb.Append(((int)posfile.Data[i].Lat_du).ToString("D3"));
                strb.Append(":");
                strb.Append(((int)posfile.Data[i].Lat_min).ToString("D3"));
                strb.Append(":");
                strb.Append(posfile.Data[i].Lat_sec.ToString("f5", CultureInfo.InvariantCulture).PadLeft(8, '0'));
                strb.Append("\"");
                strb.Append(",");
                strb.Append("\"");
                strb.Append(((int)posfile.Data[i].Lon_du).ToString("D3"));
                strb.Append(":");
                strb.Append(((int)posfile.Data[i].Lon_min).ToString("D3"));
                strb.Append(":");
                strb.Append(posfile.Data[i].Lon_sec.ToString("f5", CultureInfo.InvariantCulture).PadLeft(8, '0'));
                strb.Append("\"");
                strb.Append(",");
                strb.Append(posfile.Data[i].H_Earth.ToString("f3", CultureInfo.InvariantCulture));
                strb.Append(",");
                // Codes outside the four known ones get an empty status cell.
                if (posfile.Data[i].result_type == 4)
                {
                    if (lang == 0)
                    {
                        strb.Append("RTK固定解");
                    }
                    else
                    {
                        strb.Append("RTK Int");
                    }
                    strb.Append(",");
                }
                else if (posfile.Data[i].result_type == 5)
                {
                    if (lang == 0)
                    {
                        strb.Append("RTK浮动解");
                    }
                    else
                    {
                        strb.Append("RTK Float");
                    }
                    strb.Append(",");
                }
                else if (posfile.Data[i].result_type == 2)
                {
                    if (lang == 0)
                    {
                        strb.Append("码差分");
                    }
                    else
                    {
                        strb.Append("RTD");
                    }
                    strb.Append(",");
                }
                else if (posfile.Data[i].result_type == 1)
                {
                    if (lang == 0)
                    {
                        strb.Append("单点定位");
                    }
                    else
                    {
                        strb.Append("SPP");
                    }
                    strb.Append(",");
                }
                else
                {
                    strb.Append(",");
                }
                // The differential age and satellite count are truncated to integers.
                strb.Append(((int)posfile.Data[i].chafen).ToString());
                strb.Append(",");
                strb.Append(((int)posfile.Data[i].sateNumber).ToString());
                strb.Append(",");
                DateTime dt;
                // The shifted time is rebuilt as text and parsed back, then written as yyyy-MM-dd
                // HH:mm:ss, which drops the milliseconds.
                dt = Convert.ToDateTime(iGPSDataTime + " " + posfile.Data[i].Time.AddHours(timezone).Hour.ToString("D2") + ":" + posfile.Data[i].Time.AddHours(timezone).Minute.ToString("D2") + ":" + iGPSDataSec.ToString("f3", CultureInfo.InvariantCulture).PadLeft(6, '0'), CultureInfo.InvariantCulture);
                strb.Append(dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
                // Each row ends with an explicit CRLF and is written with Write rather than
                // WriteLine.
                strb.Append("\r\n");
                sw1.Write(strb.ToString());
            }
            sw1.Flush();
            sw1.Close();
            return true;
        }
        #endregion

        #region 转成Pos格式函数
        /// <summary>
        /// Writes points as a UTF-8 .pos file (File.CreateText) and returns false on a null path or
        /// an empty list. The % header contains "Q  ns", the marker ReadPosFile looks for, and one
        /// line follows per point. leapsec is added to each time, undoing the LeapSecond that
        /// ReadPosFile subtracts.
        /// </summary>
        public static bool ConvertToPosfile(ResultPos posfile, string path, double leapsec)
        {
            // iQCode is declared outside the loop, so a point whose result_type is not 1, 2, 4 or
            // 5 is written with the previous point's code, or with 0 if it is the first point.
            int iQCode = 0;
            if (Equals(path, null))
            {
                return false;
            }
            if (posfile.Data.Count < 1)
            {
                return false;
            }
            int idot = -1;
            string filename = "";
            idot = path.LastIndexOf('.');
            if (idot >= 0)
            {
                filename = path.Substring(0, idot) + ".pos";
            }
            StreamWriter sw1 = File.CreateText(filename);
            sw1.WriteLine("%  GPST                      x-ecef(m)      y-ecef(m)      z-ecef(m)   Q  ns   sdx(m)   sdy(m)   sdz(m)  sdxy(m)  sdyz(m)  sdzx(m) age(s)  ratio");

            for (int i = 0; i < posfile.Data.Count; i++)
            {
                double iGPSDataSec;//秒
                string iGPSDataTime;
                iGPSDataTime = posfile.Data[i].Time.AddSeconds(leapsec).ToString("yyyy/MM/dd", CultureInfo.InvariantCulture);
                iGPSDataSec = posfile.Data[i].Time.AddSeconds(leapsec).Second + posfile.Data[i].Time.AddSeconds(leapsec).Millisecond / 1000.0;
                // The shared code maps back to Q as 5 to 2, 1 to 5, 4 to 1 and 2 to 4, the inverse
                // of ReadPosFile's mapping. The exception is Q 3, which is read as 2 and so comes
                // back as 4.
                if (posfile.Data[i].result_type == 5)
                {
                    iQCode = 2; //相对定位浮点解
                }
                else if (posfile.Data[i].result_type == 1)
                {
                    iQCode = 5; //单点定位
                }
                else if (posfile.Data[i].result_type == 4)
                {
                    iQCode = 1; //相对定位固定解
                }
                else if (posfile.Data[i].result_type == 2)
                {
                    iQCode = 4; //码差分
                }
                // Each line holds the date as yyyy/MM/dd, then hh:mm:ss.sss, the ECEF triple to
                // four decimals, Q, satellite count, six standard deviations, age and ratio. For
                // example, 9 h 5 min 7.5 s is written as 09:05:07.500.
                sw1.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1,2:D2}:{2,2:D2}:{3} {4,14:f4} {5,14:f4} {6,14:f4} {7,3:D} {8,3:D} {9,8:F4} {10,8:F4} {11,8:F4} {12,8:F4} {13,8:F4} {14,8:F4} {15,6:F2} {16,6:F1}",
                                                   iGPSDataTime,
                                                   posfile.Data[i].Time.AddSeconds(leapsec).Hour,
                                                   posfile.Data[i].Time.AddSeconds(leapsec).Minute,
                                                   iGPSDataSec.ToString("f3", CultureInfo.InvariantCulture).PadLeft(6, '0'),
                                                   posfile.Data[i].ecef_X,
                                                   posfile.Data[i].ecef_Y,
                                                   posfile.Data[i].ecef_Z,
                                                   iQCode,
                                                   (int)posfile.Data[i].sateNumber,
                                                   posfile.Data[i].sdx,
                                                   posfile.Data[i].sdy,
                                                   posfile.Data[i].sdz,
                                                   posfile.Data[i].sdxy,
                                                   posfile.Data[i].sdyz,
                                                   posfile.Data[i].sdzx,
                                                   posfile.Data[i].age,
                                                   posfile.Data[i].ratio));
            }
            sw1.Flush();
            sw1.Close();
            return true;
        }
        #endregion

        #region 转成LLQ格式函数
        /// <summary>
        /// Writes $GPLLQ sentences with projected grid coordinates into a UTF-16 file named after
        /// path with a .LLQ extension. Returns false on a null path or an empty list. datumPar and
        /// tempPar are only passed on to Coord.BLHtoxyh.
        /// </summary>
        public static bool ConvertToLLQ(QUADATIADatumPar datumPar, QUADATIATempPar tempPar, ResultPos posfile, string path)
        {
            if (Equals(path, null))
            {
                return false;
            }
            if (posfile.Data.Count < 1)
            {
                return false;
            }
            int idot = -1;
            string filename = "";
            idot = path.LastIndexOf('.');
            if (idot >= 0)
            {
                filename = path.Substring(0, idot) + ".LLQ";
            }
            StreamWriter sw1 = new StreamWriter(filename, false, System.Text.Encoding.GetEncoding("Unicode"));
            for (int i = 0; i < posfile.Data.Count; i++)
            {
                int result_type = 0;
                double x, y, h;
                // If BLHtoxyh throws, the exception is swallowed before any assignment, so X, Y
                // and H stay as they were and the point is still written.
                try
                {
                    // Points whose X is 0 are projected from Lat, Lon (in radians) and H_Earth,
                    // and the results are stored back into the caller's list. Because assigning a
                    // field through the list indexer compiles, onePos is a reference type, and the
                    // new X, Y and H remain after the call. Points that already have an X keep
                    // their X, Y and H.
                    if (posfile.Data[i].X == 0)
                    {
                        x = 0; y = 0; h = 0;
                        Coord.BLHtoxyh(datumPar, tempPar, posfile.Data[i].Lat * Math.PI / 180, posfile.Data[i].Lon * Math.PI / 180, posfile.Data[i].H_Earth, ref x, ref y, ref h);
                        posfile.Data[i].X = x;
                        posfile.Data[i].Y = y;
                        posfile.Data[i].H = h;
                    }
                }
                catch
                {
                }

                // LLQ quality keeps 2 and 1 as they are, turns both fixed and float (4 and 5) into
                // 3, and turns any other code into 0.
                if (posfile.Data[i].result_type == 2)
                {
                    result_type = 2; //码差分
                }
                else if (posfile.Data[i].result_type == 1)
                {
                    result_type = 1; //单点
                }
                else if (posfile.Data[i].result_type == 4 || posfile.Data[i].result_type == 5)
                {
                    result_type = 3; //载波相位差分
                }

                double accdistance = 0;
                // The accuracy field is the 3D length of the standard deviations: sdx 0.03, sdy
                // 0.04 and sdz 0 give sqrt(0.0009 + 0.0016) = 0.05, written as 0.05.
                accdistance = Math.Sqrt(Math.Pow(posfile.Data[i].sdx, 2) + Math.Pow(posfile.Data[i].sdy, 2) + Math.Pow(posfile.Data[i].sdz, 2));
                string accur = accdistance.ToString("F2", CultureInfo.InvariantCulture);

                string struse;//用于流传递
                struse = ",";
                double GGADataSec; string GGADataTime;
                // Seconds get a leading zero below 10 and two decimals, so 9 h 5 min 7.5 s gives
                // 090507.50.
                GGADataSec = posfile.Data[i].Time.Second + posfile.Data[i].Time.Millisecond / 1000.0;
                GGADataTime = ""; if (GGADataSec < 10)
                    GGADataTime = posfile.Data[i].Time.Hour.ToString("D2") + posfile.Data[i].Time.Minute.ToString("D2")
                        + "0" + GGADataSec.ToString("F2", CultureInfo.InvariantCulture);
                else
                    GGADataTime = posfile.Data[i].Time.Hour.ToString("D2") + posfile.Data[i].Time.Minute.ToString("D2")
                        + GGADataSec.ToString("F2", CultureInfo.InvariantCulture);
                string ens = "";
                // The date is written as ddmmyy from the point's own time, with no time-zone or
                // leap-second shift.
                ens = posfile.Data[i].Time.Day.ToString("D2") + posfile.Data[i].Time.Month.ToString("D2")
                    + (posfile.Data[i].Time.Year % 100).ToString("D2"); //截取最后两位数
                string strLLQ = "$GPLLQ" + struse + GGADataTime + struse + ens + struse;

                // Y is written before X, each to three decimals with unit M, followed by the
                // quality code.
                strLLQ += posfile.Data[i].Y.ToString("F3", CultureInfo.InvariantCulture) + struse + "M" + struse     //change to GK
                        + posfile.Data[i].X.ToString("F3", CultureInfo.InvariantCulture) + struse + "M" + struse     //change to GK
                        + result_type + struse;
                // The sentence ends with the two-digit satellite count, the accuracy, and the
                // height H with M, giving
                // $GPLLQ,time,date,Y,M,X,M,quality,sats,accuracy,H,M*checksum.
                strLLQ += ((int)posfile.Data[i].sateNumber).ToString("D2") + struse + accur + struse;
                strLLQ += posfile.Data[i].H.ToString("F03", CultureInfo.InvariantCulture) + struse + "M*";

                char[] by = strLLQ.ToCharArray();
                // The checksum is computed as in ConvertToGGAfile: the XOR of the characters
                // between $ and *, appended as two hex digits.
                char checkSum = by[1];//计算校验位
                int j;
                for (j = 2; by[j] != '*'; j++)
                {
                    checkSum ^= by[j];                                  //crc校验异或
                }
                strLLQ = strLLQ + ((int)checkSum).ToString("X2");                                  //X2是C#中以十六进制转换数值
                sw1.WriteLine("{0}", strLLQ);
            }

            sw1.Flush();
            sw1.Close();
            return true;
        }
        #endregion
    }
}
