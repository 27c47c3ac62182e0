/*
 * Writes the header of a RINEX observation file to a StreamWriter. Each record is 60 columns of
 * data followed by a 20-column label. WriteHeader304 reads its values from RinexHeader and works
 * out the satellite-system label from UsedSys. It then writes one observation-type block per
 * system and takes the first and last observation times from the two GPStime arguments. It also
 * changes the header it is given: defaultSatelliteSystem is always recomputed, and antennaType can
 * be replaced, so the caller sees both changes afterwards. The stream is neither flushed nor
 * closed here, and the records are written in the order the header needs, ending with END OF
 * HEADER.
 */
using System.Globalization;

namespace Code
{
    /// <summary>
    /// Rinex301类
    ///
    /// RINEX文件的一些基本信息
    ///
    ///<para></para>
    /// </summary>
    public partial class Rinex301
    {
        /// <summary>
        /// Each string field of header and each obstype list is used directly through PadRight,
        /// PadLeft or Count, so none may be null. When at most one system is flagged, UsedSys is
        /// read at indexes 0 to 4, so it then needs at least five entries.
        /// </summary>
        public static void WriteHeader304(System.IO.StreamWriter sw, RinexHeader header, GPSData.GPStime ft, GPSData.GPStime endtime)
        {
            string str;
            int i;
            //行1：RINEX标识
            sw.Write(header.rinexVersion.PadLeft(9));
            sw.Write("".PadLeft(11));
            sw.Write(header.rinexFileType.PadRight(20));

            // Only entries equal to 1 count as used systems; any other value counts as unused.
            var n_existS = 0;
            for (int n = 0; n < header.UsedSys.Length; n++)
            {
                if (header.UsedSys[n] == 1)
                {
                    n_existS = n_existS + 1;
                }
            }
            if (n_existS > 1)
            {
                header.defaultSatelliteSystem = "M (MIXED)";
            }
            else
            {
                // Exactly one flag can be set on this path, so at most one assignment runs. The
                // index order is 0 GPS, 1 GLONASS, 2 BDS, 3 Galileo, 4 QZSS. If no flag is set,
                // defaultSatelliteSystem keeps whatever value it already had.
                if (header.UsedSys[0] == 1)
                {
                    header.defaultSatelliteSystem = "G (GPS)";
                }
                if (header.UsedSys[1] == 1)
                {
                    header.defaultSatelliteSystem = "R (GLONASS)";
                }
                if (header.UsedSys[2] == 1)
                {
                    header.defaultSatelliteSystem = "C (BDS)";
                }
                if (header.UsedSys[3] == 1)
                {
                    header.defaultSatelliteSystem = "E (GALILEO)";
                }
                if (header.UsedSys[4] == 1)
                {
                    header.defaultSatelliteSystem = "J (QZSS)";
                }
            }
            sw.Write(header.defaultSatelliteSystem.PadRight(20));
            sw.WriteLine("RINEX VERSION / TYPE");

            sw.Write("BLANK OR G = GPS, R = GLONASS, C = BDS, E = GAL, J = QZSS,".PadRight(60));
            sw.WriteLine("COMMENT             ");
            sw.Write("M = MIXED".PadRight(60));
            sw.WriteLine("COMMENT             ");

            //行2：PGM/RUN BY/DATE
            sw.Write(header.nameOfPGM.PadRight(20));
            sw.Write(header.nameOfAgency.PadRight(20));
            // The custom format gives 15 characters, and " UTC " adds 5, which fills the 20-column
            // date field exactly.
            sw.Write((System.DateTime.UtcNow.ToString("yyyyMMdd HHmmss") + " UTC ").PadRight(20));
            sw.WriteLine("PGM / RUN BY / DATE ");

            //行3：MARKER NAME
            byte[] bytes = System.Text.Encoding.Default.GetBytes(header.markerName.PadRight(60));
            // The cut is made on bytes of Encoding.Default, not on characters, so the field's byte
            // width never exceeds 60. For example, under an encoding with 2-byte CJK characters,
            // the name "AB" plus two CJK characters pads to 60 chars but 62 bytes. The last two
            // bytes, which are spaces, are dropped, leaving 58 characters.
            str = System.Text.Encoding.Default.GetString(bytes, 0, bytes.Length > 60 ? 60 : bytes.Length);
            sw.Write(str);
            sw.WriteLine("MARKER NAME         ");

            //行4：MARKER NUMBER
            bytes = System.Text.Encoding.Default.GetBytes(header.markerNumber.PadRight(60));
            str = System.Text.Encoding.Default.GetString(bytes, 0, bytes.Length > 60 ? 60 : bytes.Length);
            sw.Write(str);
            sw.WriteLine("MARKER NUMBER       ");

            //行5：OBSERVER/AGENCY
            sw.Write(header.observer.PadRight(20));
            sw.Write(header.agency.PadRight(20));
            sw.Write("".PadLeft(20));
            sw.WriteLine("OBSERVER / AGENCY   ");

            //行6：REC # / TYPE / VERS
            sw.Write(header.receiverNumber.PadRight(20));
            sw.Write(header.receiverType.PadRight(20));
            sw.Write(header.receiverVersion.PadRight(20));
            sw.WriteLine("REC # / TYPE / VERS ");

            //行7：ANT # / TYPE
            sw.Write(header.antennaNumber.PadRight(20));
            // The replacement happens only on an exact match of both strings, "unkown" and
            // "HD-V30". It is written back into header, so the caller's object keeps "V30".
            if (header.antennaType == "unkown" && header.receiverType == "HD-V30")
            {
                header.antennaType = "V30";
            }
            sw.Write(header.antennaType.PadRight(20));
            sw.Write("".PadRight(20));
            sw.WriteLine("ANT # / TYPE        ");

            //行8：APPROX POSITION XYZ
            sw.Write(header.approxPosX.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.approxPosY.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.approxPosZ.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write("".PadLeft(18));
            sw.WriteLine("APPROX POSITION XYZ ");

            //行9：ANTENNA: DELTA H/E/N
            if (header.CommentType == 0)
            {
                sw.Write("".PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
                sw.Write("*** Antenna height is from mark to ANTENNA Phase Center.".PadRight(60));
                sw.WriteLine("COMMENT             ");
                sw.Write("".PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
            }
            else
            {
                sw.Write("".PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
                sw.Write("*** Antenna height is from mark to BOTTOM OF ANTENNA.".PadRight(60));
                sw.WriteLine("COMMENT             ");
                sw.Write("".PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
            }
            sw.Write(header.deltaH.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.deltaE.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.deltaN.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write("".PadLeft(18));
            sw.WriteLine("ANTENNA: DELTA H/E/N");

            //若观测类型数超过13个，需要增加一行
            if (header.gps_obstypelist.Count > 0)
            {
                // The layout is the system letter in 3 columns and the count in 3 columns, then
                // each type as a space plus a code padded to 3. That makes 4 columns per type and
                // at most 13 per line, so 6 + 52 = 58 columns, and the two spaces before the label
                // reach column 60. Codes longer than 3 characters shift everything after them.
                sw.Write("G".PadRight(3));
                sw.Write(header.gps_obstypelist.Count.ToString().PadLeft(3));
                for (i = 0; i < System.Math.Min(13, header.gps_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.gps_obstypelist[i].PadRight(3));
                }
                if (header.gps_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; i < header.gps_obstypelist.Count; i++)
                    {
                        // The first continuation line is already open when i is 13, so new breaks
                        // happen only at 26, 39 and so on.
                        if (i > 13 && i % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.gps_obstypelist[i].PadRight(3));
                    }
                    // The expression ((Count-1)%13+1) is the number of types on the last line,
                    // from 1 to 13. For example, 20 types leave 7 there, which is 6 + 28 = 34
                    // columns, so the padding is 54 - 28 = 26 and the label starts at column 61.
                    sw.WriteLine("".PadLeft(54 - ((header.gps_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    // Here Count is 1 to 13. For example, 5 types take 6 + 20 = 26 columns, and 54
                    // - 20 = 34 spaces bring the label to column 61.
                    sw.WriteLine("".PadLeft(54 - header.gps_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }
            // The GLONASS types use the same layout and wrapping as the GPS block. Blocks are
            // written in the order G, R, E, C, J, and each is skipped when its list is empty.
            if (header.glo_obstypelist.Count > 0)
            {
                sw.Write("R".PadRight(3));
                sw.Write(header.glo_obstypelist.Count.ToString().PadLeft(3));
                for (i = 0; i < System.Math.Min(13, header.glo_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.glo_obstypelist[i].PadRight(3));
                }
                if (header.glo_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; i < header.glo_obstypelist.Count; i++)
                    {
                        if (i > 13 && i % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.glo_obstypelist[i].PadRight(3));
                    }
                    sw.WriteLine("".PadLeft(54 - ((header.glo_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    sw.WriteLine("".PadLeft(54 - header.glo_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }

            }
            if (header.geo_obstypelist.Count > 0)
            {
                // The E block is filled from geo_obstypelist.
                sw.Write("E".PadRight(3));
                sw.Write(header.geo_obstypelist.Count.ToString().PadLeft(3));
                for (i = 0; i < System.Math.Min(13, header.geo_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.geo_obstypelist[i].PadRight(3));
                }
                if (header.geo_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; i < header.geo_obstypelist.Count; i++)
                    {
                        if (i > 13 && i % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.geo_obstypelist[i].PadRight(3));
                    }
                    sw.WriteLine("".PadLeft(54 - ((header.geo_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    sw.WriteLine("".PadLeft(54 - header.geo_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }
            if (header.cmp_obstypelist.Count > 0)
            {
                sw.Write("C".PadRight(3));
                sw.Write(header.cmp_obstypelist.Count.ToString().PadLeft(3));
                for (i = 0; i < System.Math.Min(13, header.cmp_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                }
                if (header.cmp_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    // The second line stops at 26 types. Lists longer than 26 go on to the next
                    // line.
                    for (; i < System.Math.Min(26, header.cmp_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                    }
                    if (header.cmp_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write("".PadLeft(6));
                        for (; i < header.cmp_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                        }
                        // This line holds every type past the 26th. For example, 30 types leave 4
                        // here, so the padding is 54 - 16 = 38.
                        sw.WriteLine("".PadLeft(54 - (header.cmp_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        // Count here is 14 to 26. For example, 20 types put 7 on the second line
                        // and pad by 54 - 28 = 26.
                        sw.WriteLine("".PadLeft(54 - (header.cmp_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine("".PadLeft(54 - header.cmp_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }
            if (header.qzs_obstypelist.Count > 0)
            {
                // The QZSS types use the same wrapping rule as the GPS, GLONASS and Galileo
                // blocks.
                sw.Write("J".PadRight(3));
                sw.Write(header.qzs_obstypelist.Count.ToString().PadLeft(3));
                for (i = 0; i < System.Math.Min(13, header.qzs_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.qzs_obstypelist[i].PadRight(3));
                }
                if (header.qzs_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; i < header.qzs_obstypelist.Count; i++)
                    {
                        if (i > 13 && i % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.qzs_obstypelist[i].PadRight(3));
                    }
                    sw.WriteLine("".PadLeft(54 - ((header.qzs_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    sw.WriteLine("".PadLeft(54 - header.qzs_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }

            //时间间隔
            sw.Write(header.dataInterval.ToString("#0.000", CultureInfo.InvariantCulture).PadLeft(10));
            sw.Write("".PadLeft(50));
            sw.WriteLine("INTERVAL            ");

            //时间基准, GPS LSC, UTC...
            str = string.Format(CultureInfo.InvariantCulture, "{0,6}{1,6}{2,6}{3,6}{4,6}{5,13:F7}     ", ft.datetime.Year, ft.datetime.Month, ft.datetime.Day, ft.datetime.Hour, ft.datetime.Minute, ft.datetime.Second + ft.datetime.Millisecond / 1000.0);
            str += header.timetype + "".PadLeft(9) + "TIME OF FIRST OBS   ";
            sw.Write(str);
            // The label is already part of str, so this call only ends the line.
            sw.WriteLine();
            // The last-observation time uses the same layout as the first, taken from endtime.
            str = string.Format(CultureInfo.InvariantCulture, "{0,6}{1,6}{2,6}{3,6}{4,6}{5,13:F7}     ", endtime.datetime.Year, endtime.datetime.Month, endtime.datetime.Day, endtime.datetime.Hour, endtime.datetime.Minute, endtime.datetime.Second + endtime.datetime.Millisecond / 1000.0);
            str += header.timetype + "".PadLeft(9) + "TIME OF LAST OBS    ";
            sw.Write(str);
            sw.WriteLine();
            //钟差
            sw.Write(header.rcvClockOffs.PadLeft(6));
            sw.Write("".PadLeft(54));
            sw.WriteLine("RCV CLOCK OFFS APPL ");
            //闰秒
            if (header.leapSeconds!= 0)
            {
                sw.Write(header.leapSeconds.ToString().PadLeft(6));
                sw.Write("".PadLeft(54));
                sw.WriteLine("LEAP SECONDS        ");
            }
            //头文件最后一行
            sw.Write("".PadLeft(60));
            sw.WriteLine("END OF HEADER       ");
        }
    }
}
