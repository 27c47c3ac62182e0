/*
 * Writes a RINEX 3.x navigation file from arrays of broadcast ephemerides, one array per satellite
 * system. SaveRinexNfile3x includes a system only when its flag in the shared static UsedSys_Act
 * array is 1 and its array is non-null and non-empty. From those systems it derives the header's
 * system label, opens the file and calls WriteNfileHead. It then appends every record through a
 * per-system writer in the fixed order GPS, GLONASS, BDS, Galileo, QZSS, and closes the writer.
 * The record writers share one layout: four leading blanks and four 19-column exponent fields per
 * line, with .NET exponent text rewritten to the D notation.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using GPSData;
using System.IO;

namespace Code
{
    public partial class Rinex301
    {
        /// <summary>
        /// 是否启用系统: 0 Gps， 1 Glonass， 2 Compass， 3 Galileo，4 Qzss
        /// </summary>
        public static int[] UsedSys_Act = { 1, 1, 0,0 ,0 };

        public static bool IsWriteSNR = true;
        public static bool IsWriteDOP = true;


        public static int Interval = 0;

        /// <summary>
        /// 保存RINEX 3.x导航文件
        /// </summary>
        /// <param name="version">RINEX的版本</param>
        /// <param name="filename">要保存的RINEX文件名</param>
        /// <param name="Sates">有效的星历，GPS，BDS，GALLILEO，QZSS</param>
        /// <param name="GloSates">有效的GLONASS星历</param>
        /// <param name="head">星历文件头内容</param>
        /// <param name="oheader">星历文件头内容</param>
        public static void SaveRinexNfile3x(string version, string filename,
            NavData[] Sates, GLONav[] GloSates, CMPNav[] CMPSates, GALNav[] GalSates, NavData[] QzsSates,
            NFileHeader head, RinexHeader oheader)
        {

            #region 判断系统并生成卫星系统字符串
            // strSys ends up holding the label of the last included system in check order. If no
            // system is included it stays empty, and the header gets 20 blanks in that position.
            string strSys = "";

            //u1存储存在的系统个数，GPS:0，GLONASS:1，COMPAS:2，GALILEO:3,QZSS:4
            int u1 = 0;

            // The same three-part test (flag is 1, not null, length > 0) is repeated before each
            // body loop, so the header label and the written records always agree. With the
            // default flags {1,1,0,0,0}, the BDS, Galileo and QZSS arrays are ignored even when
            // they hold data.
            if (UsedSys_Act[0] == 1 && Sates != null && Sates.Length > 0)
            {
                u1++;
                strSys = "G: GPS";
            }

            if (UsedSys_Act[1] == 1 && GloSates != null && GloSates.Length > 0)
            {
                u1++;
                strSys = "R: GLONASS";
            }

            if (UsedSys_Act[2] == 1 && CMPSates != null && CMPSates.Length > 0)
            {
                u1++;
                strSys = "C: BDS";
            }
            if (UsedSys_Act[3] == 1 && GalSates != null && GalSates.Length > 0)
            {
                u1++;
                strSys = "E: GALILEO";
            }

            if (UsedSys_Act[4] == 1 && QzsSates != null && QzsSates.Length > 0)
            {
                u1++;
                strSys = "J: QZSS";
            }
            #endregion

            // Example: GPS and GLONASS arrays both present gives u1 = 2, so "M: Mixed" replaces
            // the "R: GLONASS" left by the last check.
            if (u1 > 1) strSys = "M: Mixed";
            #region 文件头
            // The StreamWriter constructor creates the file or overwrites an existing one. The
            // header has to be written first, because every record is appended after it.
            System.IO.StreamWriter fs = new System.IO.StreamWriter(filename);
            WriteNfileHead(version, fs, head, strSys, oheader);
            #endregion



            #region 星历文件体 大于1个卫星系统，遍历每个系统，GPS->GLONASS->CMPAS->GALILEO->QZSS
            //GPS卫星存在
            if (UsedSys_Act[0] == 1 && Sates != null && Sates.Length > 0)
            {
                // Records are written in array order with no sorting or duplicate check, so an
                // ephemeris that appears twice is written twice.
                for (int i = 0; i < Sates.Length; i++)
                {
                    WriteOneNavData(0, Sates[i], fs);
                }
            }

            //GLONASS卫星存在
            if (UsedSys_Act[1] == 1 && GloSates != null && GloSates.Length > 0)
            {
                for (int i = 0; i < GloSates.Length; i++)
                {
                    WriteOneGLONav(GloSates[i], fs);
                }
            }

            //COMPASS 卫星存在
            if (UsedSys_Act[2] == 1 && CMPSates != null && CMPSates.Length > 0)
            {

                for (int i = 0; i < CMPSates.Length; i++)
                {
                    WriteOneCMPNavData(CMPSates[i], fs);
                }
            }

            //GALILEO  卫星存在
            if (UsedSys_Act[3] == 1 && GalSates != null && GalSates.Length > 0)
            {
                for (int i = 0; i < GalSates.Length; i++)
                {
                    WriteOneGALNavData(GalSates[i], fs);
                }
            }

            //QZSS  卫星存在
            if (UsedSys_Act[4] == 1 && QzsSates != null && QzsSates.Length > 0)
            {
                for (int i = 0; i < QzsSates.Length; i++)
                {
                    WriteOneQZSSNavData(QzsSates[i], fs);
                }
            }
            // Closing flushes the buffered text to disk; records still in the buffer would be lost
            // without it.
            fs.Close();
            #endregion
        }

        /// <summary>
        /// 写星历文件头
        /// </summary>
        public static void WriteNfileHead(string version, StreamWriter f, NFileHeader NFHeader, string strSys, RinexHeader oheader)
        {
            //RINEX VERSION / TYPE
            f.Write("     {0}           N: GNSS NAV DATA    ", version);
            // The literal before this line is 36 columns plus the length of version, so a
            // four-character version string fills 40 columns. The system label is padded to 20,
            // which places the record label at column 61.
            f.Write(strSys.PadRight(20));
            f.WriteLine("RINEX VERSION / TYPE");
            // PadRight only pads and never truncates, so a program or agency name longer than 20
            // characters shifts the label to the right.
            f.Write(oheader.nameOfPGM.PadRight(20));
            f.Write(oheader.nameOfAgency.PadRight(20));
            // This is the time the file is written, not a time taken from the data. "yyyyMMdd
            // HHmmss UTC " is exactly 20 characters.
            f.Write((DateTime.UtcNow.ToString("yyyyMMdd HHmmss") + " UTC ").PadRight(20));//"20160418 173043 UTC"
            f.WriteLine("PGM / RUN BY / DATE ");

            #region GPS 导航电文校正参数
            //GPS 导航电文校正参数
            if (NFHeader.A0 != 0)
            {
                // .NET "e4" gives a three-digit exponent, e.g. 2.98e-8 becomes "2.9800e-008" (11
                // chars), padded to 13. Replacing "e-0" with "D-" removes one character, so each
                // field ends at 12 columns: 5 + 4×12 + 7 = 60. An exponent of 100 or more has no
                // leading zero to replace and widens its field.
                string textA = ("GPSA " +
                   NFHeader.A0.ToString("e4", CultureInfo.InvariantCulture).PadLeft(13) +
                   NFHeader.A1.ToString("e4", CultureInfo.InvariantCulture).PadLeft(13) +
                   NFHeader.A2.ToString("e4", CultureInfo.InvariantCulture).PadLeft(13) +
                   NFHeader.A3.ToString("e4", CultureInfo.InvariantCulture).PadLeft(13) + " ".PadLeft(7)).Replace("e+0", "D+").Replace("e-0", "D-");//"GPSA    0.2980D-07   0.2235D-07  -0.4768D-06  -0.4768D-06 ";
                f.WriteLine(textA + "IONOSPHERIC CORR    ");
            }


            // The B line is written only when B0 is nonzero. B1–B3 are written even if they are
            // zero.
            if (NFHeader.B0 != 0)
            {
                string textB = ("GPSB " +
                   NFHeader.B0.ToString("e4", CultureInfo.InvariantCulture).PadLeft(13) +
                   NFHeader.B1.ToString("e4", CultureInfo.InvariantCulture).PadLeft(13) +
                   NFHeader.B2.ToString("e4", CultureInfo.InvariantCulture).PadLeft(13) +
                   NFHeader.B3.ToString("e4", CultureInfo.InvariantCulture).PadLeft(13) + " ".PadLeft(7)).Replace("e+0", "D+").Replace("e-0", "D-");
                f.WriteLine(textB + "IONOSPHERIC CORR    ");
            }

            // The line is written when any of the four values is nonzero.
            if (NFHeader.UTC_A0 != 0 || NFHeader.UTC_A1 != 0 ||
                NFHeader.UTC_T != 0 || NFHeader.UTC_W != 0)
            {
                // "e10" yields 17 characters for a positive value, padded to 18, and the replace
                // cuts it back to 17. The "e9" field ends at 16. So 5 + 17 + 16 + 7 + 5 + 10 = 60
                // columns before the label.
                string textC = ("GPUT " +
                   NFHeader.UTC_A0.ToString("e10", CultureInfo.InvariantCulture).PadLeft(18) +
                   NFHeader.UTC_A1.ToString("e9", CultureInfo.InvariantCulture).PadLeft(17) +
                   NFHeader.UTC_T.ToString().PadLeft(7) +
                   NFHeader.UTC_W.ToString().PadLeft(5) +
                    " ".PadLeft(10)).Replace("e+0", "D+").Replace("e-0", "D-");
                f.WriteLine(textC + "DELTA-UTC: A0,A1,T,W");
            }



            // A leap-second count of 0 leaves this line out of the header entirely. Otherwise 6 +
            // 54 = 60 columns precede the label.
            if (NFHeader.LeapSeconds != 0)
            {
                f.Write(NFHeader.LeapSeconds.ToString().PadLeft(6));
                f.Write("".PadLeft(54));
                f.WriteLine("LEAP SECONDS        ");
            }
            #endregion

            // The end-of-header marker also needs 60 leading columns, so the label starts at
            // column 61.
            f.Write("".PadLeft(60));
            f.WriteLine("END OF HEADER       ");//文件头的结尾
        }


        /// <summary>
        /// 将GPS卫星星历写入文件
        /// </summary>
        public static void WriteOneNavData(int type, NavData one, StreamWriter fs)
        {
            //如果使用内部的时间构建方式，有时相差了一个整周的大小
            DateTime theTime = new GPSData.GPStime((int)one.lWeek, one.lToc).datetime;

            int year = theTime.Year;//UTC或BeiJing时间


            // The prefix is "G" followed by the PRN in two digits and the epoch fields. For
            // example "G05 2016 04 18 17 30 00" is 23 columns, and three 19-column clock fields
            // bring the line to 80.
            string fontAll = "G{0,02:d2} {1,04:d4} {2,02:d2} {3,2:d2} {4,2:d2} {5,2:d2} {6,2:d2}" +
                "{7,20:e12}{8,20:e12}{9,20:e12}";


            // "e12" writes a three-digit exponent, e.g. 5.123456789012e-004 (19 chars) is padded
            // to 20. The "e-0" to "D-" replace then gives " 5.123456789012D-04" at 19 columns, the
            // D19.12 field. Zero becomes " 0.000000000000D+00". The epoch integers contain no "e",
            // so the replace leaves them alone.
            string textAll = string.Format(CultureInfo.InvariantCulture, fontAll,
                    one.ulPRN,
                    year, theTime.Month, theTime.Day, theTime.Hour, theTime.Minute,
                    theTime.Second,
                    one.dAf0, one.dAf1, one.dAf2).Replace("e+0", "D+").Replace("e-0", "D-");

            //D19.12
            fs.WriteLine(textAll); //行首为卫星号

            //广播星历数据块1 7行
            ///*  1 */    512.00000000000   106.34375000000     4.31637201125 D-09
            string font1 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";

            // Each body line is four blanks plus four 19-column fields, 80 columns in total. The
            // order of the arguments alone decides which parameter sits in which slot.
            string text1 = string.Format(CultureInfo.InvariantCulture, font1, one.iIODE, one.dCrs, one.dDlta_N, one.dM0).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text1);

            ///*  2 */      2.66009569168 D-09    .01050657033920     8.30480456352 D-05
            string font2 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text2 = string.Format(CultureInfo.InvariantCulture, font2, one.dCuc, one.dE, one.dCus, one.dSqr_A).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text2);

            ///*  3 */     86400.00000000000   5.30605018139 D-08       2.781329449     9.03863179045 D-10
            string font3 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text3 = string.Format(CultureInfo.InvariantCulture, font3, one.lToe, one.dCic, one.dOmega, one.dCis).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text3);

            ///*  4 */      .9826096124840      -5.324062500 D-09       .590484604279     1.19939079528 D-08
            string font4 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text4 = string.Format(CultureInfo.InvariantCulture, font4, one.dI, one.dCrc, one.dW, one.dOmegaDot).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text4);

            ///*  5 */     6.35323195592 D-10    .125000000000000D+01    1356.00000000000   0.00000000000
            string font5 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            // Here ulRefWeek is written as stored. The BDS writer reduces it before writing.
            string text5 = string.Format(CultureInfo.InvariantCulture, font5, one.dIdot, one.iL2, one.ulRefWeek, one.iL2p).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text5);

            ///*  6 */     2.40000000000               0              0.00000000000   1.40000000000E-08
            string font6 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text6 = string.Format(CultureInfo.InvariantCulture, font6, one.dSatPrec, one.iSatHealth, one.dTGD, one.dIODC).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text6);

            // The two empty strings become 19 blanks each, and the replace does not touch them.
            // This pads the final line to 80 columns like the others.
            string font7 = "    {0,20:e12}{1,20:e12}{2,19}{3,19}";
            string text7 = string.Format(CultureInfo.InvariantCulture, font7, one.tom, one.Fit_Interval, "", "").Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text7);
        }

        /// <summary>
        /// 将QZSS卫星星历写入文件
        /// </summary>
        public static void WriteOneQZSSNavData(NavData one, StreamWriter fs)
        {
            //如果使用内部的时间构建方式，有时相差了一个整周的大小
            DateTime theTime = new GPSData.GPStime((int)one.lWeek, one.lToc).datetime;

            int year = theTime.Year;//UTC或BeiJing时间


            // This writer is the GPS writer with a "J" prefix: same NavData fields, same GPStime
            // epoch conversion, same line layout.
            string fontAll = "J{0,02:d2} {1,04:d4} {2,02:d2} {3,2:d2} {4,2:d2} {5,2:d2} {6,2:d2}" +
                "{7,20:e12}{8,20:e12}{9,20:e12}";


            string textAll = string.Format(CultureInfo.InvariantCulture, fontAll,
                    one.ulPRN,
                    year, theTime.Month, theTime.Day, theTime.Hour, theTime.Minute,
                    theTime.Second,
                    one.dAf0, one.dAf1, one.dAf2).Replace("e+0", "D+").Replace("e-0", "D-");

            //D19.12
            fs.WriteLine(textAll); //行首为卫星号

            //广播星历数据块1 7行
            string font1 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";

            string text1 = string.Format(CultureInfo.InvariantCulture, font1, one.iIODE, one.dCrs, one.dDlta_N, one.dM0).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text1);

            string font2 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text2 = string.Format(CultureInfo.InvariantCulture, font2, one.dCuc, one.dE, one.dCus, one.dSqr_A).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text2);

            string font3 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text3 = string.Format(CultureInfo.InvariantCulture, font3, one.lToe, one.dCic, one.dOmega, one.dCis).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text3);

            string font4 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text4 = string.Format(CultureInfo.InvariantCulture, font4, one.dI, one.dCrc, one.dW, one.dOmegaDot).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text4);

            string font5 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text5 = string.Format(CultureInfo.InvariantCulture, font5, one.dIdot, one.iL2, one.ulRefWeek, one.iL2p).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text5);

            string font6 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text6 = string.Format(CultureInfo.InvariantCulture, font6, one.dSatPrec, one.iSatHealth, one.dTGD, one.dIODC).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text6);

            string font7 = "    {0,20:e12}{1,20:e12}{2,19}{3,19}";
            string text7 = string.Format(CultureInfo.InvariantCulture, font7, one.tom, one.Fit_Interval, "", "").Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text7);
        }

        /// <summary>
        /// 将GLONASS卫星星历写入文件
        /// </summary>
        public static void WriteOneGLONav(GLONav one, StreamWriter fs)
        {
            #region 时间都是UTC时间
            // GLONASS takes its epoch directly from referenceTime instead of building it from a
            // week and toc pair.
            DateTime theTime = one.referenceTime.datetime;
            // Integer division counts the whole days in referenceTime.Second, e.g. 262800 s gives
            // day = 3.
            int day = (int)(one.referenceTime.Second / 86400);
            string text = "";
            text = string.Format("R{0:00}", one.prn);
            text = text + theTime.ToString(" yyyy MM dd HH mm ss");
            text = text + GetEString(one.TauN);
            text = text + GetEString(one.GammaN);
            // Adding those whole days shifts Tk onto the same count as referenceTime.Second.
            // Example: Tk 3600 with day 3 writes 262800.
            text = text + GetEString(one.Tk + 86400 * day);
            // Line breaks are embedded as "\r\n" followed by the four-blank indent, so the whole
            // record is built as one string.
            text = text + "\r\n    ";
            text = text + GetEString(one.x);
            text = text + GetEString(one.u);
            text = text + GetEString(one.xls);
            text = text + GetEString(one.status);
            text = text + "\r\n    ";
            text = text + GetEString(one.y);
            text = text + GetEString(one.v);
            text = text + GetEString(one.yls);
            text = text + GetEString(one.channel);
            text = text + "\r\n    ";
            text = text + GetEString(one.z);
            text = text + GetEString(one.w);
            text = text + GetEString(one.zls);
            text = text + GetEString(one.rundays);
            text = text + "\r\n";
            #endregion
            text = text.Replace('E', 'D');
            // The text already ends in "\r\n", so Write is used instead of WriteLine to avoid a
            // blank line.
            fs.Write(text);
        }

        /// <summary>
        /// The custom format keeps at least two exponent digits, so no "e+0" fixing is needed here.
        /// For example, -1.5e-5 gives "-1.500000000000E-05" (19 chars), and a positive value has 18
        /// characters and is padded to 19. The 'E' then becomes 'D'.
        /// </summary>
        private static string GetEString(double va)
        {
            string str = string.Format(CultureInfo.InvariantCulture, "{0:0.000000000000E+00}", va).PadLeft(19);
            str = str.Replace('E', 'D');
            return str;
        }

        /// <summary>
        /// 将COMPASS卫星星历写入文件
        /// </summary>
        public static void WriteOneCMPNavData(CMPNav one, StreamWriter fs)
        {
            //如果使用内部的时间构建方式，有时相差了一个整周的大小
            DateTime theTime = new GPSData.GPStime((int)one.lWeek, one.lToc).datetime;
            int year = theTime.Year;//UTC或BeiJing时间


            string fontAll = "C{0,02:d2} {1,04:d4} {2,02:d2} {3,2:d2} {4,2:d2} {5,2:d2} {6,2:d2}" +
                "{7,20:e12}{8,20:e12}{9,20:e12}";


            string textAll = string.Format(CultureInfo.InvariantCulture, fontAll,
                    one.ulPRN,
                    year, theTime.Month, theTime.Day, theTime.Hour, theTime.Minute,
                    theTime.Second,
                    one.dAf0, one.dAf1, one.dAf2).Replace("e+0", "D+").Replace("e-0", "D-");

            //D19.12
            fs.WriteLine(textAll); //行首为卫星号

            //广播星历数据块1 7行
            string font1 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text1 = string.Format(CultureInfo.InvariantCulture, font1, one.iIODE, one.dCrs, one.dDlta_N, one.dM0).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text1);

            string font2 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text2 = string.Format(CultureInfo.InvariantCulture, font2, one.dCuc, one.dE, one.dCus, one.dSqr_A).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text2);

            string font3 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text3 = string.Format(CultureInfo.InvariantCulture, font3, one.lToe, one.dCic, one.dOmega, one.dCis).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text3);

            string font4 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text4 = string.Format(CultureInfo.InvariantCulture, font4, one.dI, one.dCrc, one.dW, one.dOmegaDot).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text4);

            // A week number above 1356 is reduced by 1356, e.g. 2100 is written as 744. Values of
            // 1356 or less are written unchanged.
            ulong ulRefWeek = one.ulRefWeek > 1356 ? one.ulRefWeek - 1356 : one.ulRefWeek;
            string font5 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text5 = string.Format(CultureInfo.InvariantCulture, font5, one.dIdot, one.iL2, ulRefWeek, one.iL2p).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text5);

            string font6 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            // The sixth BDS line carries dTGD and dTGD2 where the GPS line has TGD and IODC. dIODC
            // moves to the last line after tom.
            string text6 = string.Format(CultureInfo.InvariantCulture, font6, one.dSatPrec, one.iSatHealth, one.dTGD, one.dTGD2).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text6);

            string font7 = "    {0,20:e12}{1,20:e12}{2,19}{3,19}";
            string text7 = string.Format(CultureInfo.InvariantCulture, font7, one.tom, one.dIODC, "", "").Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text7);
        }

        /// <summary>
        /// 将GALILEO卫星星历写入文件
        /// </summary>
        public static void WriteOneGALNavData(GALNav one, StreamWriter fs)
        {
            //如果使用内部的时间构建方式，有时相差了一个整周的大小
            DateTime theTime = new GPSData.GPStime((int)one.lWeek, one.lToc).datetime;
            int year = theTime.Year;//UTC或BeiJing时间


            string fontAll = "E{0,02:d2} {1,04:d4} {2,02:d2} {3,2:d2} {4,2:d2} {5,2:d2} {6,2:d2}" +
                "{7,20:e12}{8,20:e12}{9,20:e12}";


            string textAll = string.Format(CultureInfo.InvariantCulture, fontAll,
                    one.ulPRN,
                    year, theTime.Month, theTime.Day, theTime.Hour, theTime.Minute,
                    theTime.Second,
                    one.dAf0, one.dAf1, one.dAf2).Replace("e+0", "D+").Replace("e-0", "D-");

            //D19.12
            fs.WriteLine(textAll); //行首为卫星号

            //广播星历数据块1 7行
            string font1 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            // Galileo puts IODnav in the first slot, where the other writers put iIODE.
            string text1 = string.Format(CultureInfo.InvariantCulture, font1, one.IODnav, one.dCrs, one.dDlta_N, one.dM0).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text1);

            string font2 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text2 = string.Format(CultureInfo.InvariantCulture, font2, one.dCuc, one.dE, one.dCus, one.dSqr_A).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text2);

            string font3 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text3 = string.Format(CultureInfo.InvariantCulture, font3, one.lToe, one.dCic, one.dOmega, one.dCis).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text3);

            string font4 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text4 = string.Format(CultureInfo.InvariantCulture, font4, one.dI, one.dCrc, one.dW, one.dOmegaDot).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text4);

            // The fifth line's last field is a 19-blank string, keeping the line at 80 columns
            // with only three values.
            string font5 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,19}";
            string text5 = string.Format(CultureInfo.InvariantCulture, font5, one.dIdot, one.DataSources, one.ulRefWeek, "").Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text5);

            string font6 = "    {0,20:e12}{1,20:e12}{2,20:e12}{3,20:e12}";
            string text6 = string.Format(CultureInfo.InvariantCulture, font6, one.dSISA, one.iSatHealth, one.BGD1, one.BGD2).Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text6);

            // The last Galileo line holds only the transmission time, followed by three blank
            // fields.
            string font7 = "    {0,20:e12}{1,19}{2,19}{3,19}";
            string text7 = string.Format(CultureInfo.InvariantCulture, font7, one.TransTimeofMessage, "", "", "").Replace("e+0", "D+").Replace("e-0", "D-");
            fs.WriteLine(text7);
        }

        /// <summary>
        /// The text is split only on the space character, and the empty pieces that runs of spaces
        /// produce are dropped. For example, "  R05  12 " gives ["R05", "12"]. Tabs are not
        /// separators, and an empty or all-space input returns an empty array.
        /// </summary>
        private static string[] StringSplitRemoveEmptyEntries(string temp)
        {
            string[] strtempGPS = temp.Split(' ');  //分割
            List<string> list = new List<string>();
            for (int i = 0; i < strtempGPS.Length; i++)
            {
                if (strtempGPS[i] != string.Empty)
                {
                    list.Add(strtempGPS[i]);
                }
            }
            return list.ToArray();
        }

    }
}
