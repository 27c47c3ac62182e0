/*
 * Parses RINEX navigation files into lists of broadcast ephemeris records, one list per satellite
 * system. Each public loader first scans the header up to END OF HEADER, copying ionospheric
 * coefficients and, where read, leap seconds into the caller's NFileHeader. It then clears its
 * output lists and walks the body, choosing a block by the first character of each line (G, R, C
 * or E) that reads the epoch line plus a fixed number of continuation lines from the same
 * StreamReader. LoadNavFile fills four lists in one pass, while LoadGLONavFile, LoadCMPNFile and
 * LoadGALNFile each keep one system. Numbers come from fixed-width columns after Fortran-style D
 * exponents are turned into E, and the two private TryParse overloads turn integer parse failures
 * into a false result. A bad record is dropped by an empty inner catch, whereas an exception
 * outside it clears the output lists and makes the loader return false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GPSData;

/// <summary>
/// 说明： 1 RIENEX 文件的版本为  3.01
/// </summary>


namespace Code
{
    public partial class Rinex301
    {
        #region 加载导航星历

        /// <summary>
        /// 加载卫星导航文件
        /// </summary>
        /// <param name="FILESTRING">导航文件</param>
        /// <param name="gpsnavs">GPS 导航文件</param>
        /// <param name="glonavs">GLO 导航文件</param>
        /// <param name="cmpnavs">CMP 导航文件</param>
        /// <param name="galnavs">GAL 导航文件</param>
        /// <param name="nfileHeader">导航文件头</param>
        /// <returns></returns>
        public static bool LoadNavFile(string FILESTRING,
                                       ref List<GPSData.NavData> gpsnavs,
                                       ref List<GPSData.GLONav> glonavs,
                                       ref List<GPSData.CMPNav> cmpnavs,
                                       ref List<GPSData.GALNav> galnavs,
                                       ref NFileHeader nfileHeader)
        {
            // Returns true once the body has been read to the end, even if every record was
            // dropped by the per-record catches. Returns false only when something outside those
            // catches throws: opening the file, parsing an ionospheric header value, or any step
            // before a record's inner try is entered. In that case all four lists are emptied. The
            // header is passed by ref and updated in place, so values set before the failure stay
            // visible to the caller.
            try
            {
                string line = "";
                // flag becomes true on the END OF HEADER line. The null check below also ends this
                // loop at end of file.
                bool flag = false;

                // One reader serves both the header loop and the body loop, so the body starts
                // exactly at the line after END OF HEADER.
                System.IO.StreamReader sr = new System.IO.StreamReader(FILESTRING);
                while (!flag)
                {
                    line = sr.ReadLine();
                    // ReadLine returns null at end of file. Without this break, a file with no END
                    // OF HEADER line would throw at IndexOf and the method would return false.
                    // With it, the body loop sees EndOfStream at once and the method returns true
                    // with empty lists.
                    if (line == null)
                        break;
                    // The END OF HEADER test comes first, so that line only ends header processing
                    // and is never parsed for values.
                    if (line.IndexOf("END OF HEADER") != -1)
                        flag = true;
                    else if (line.IndexOf("IONOSPHERIC CORR") != -1 && line.IndexOf("GPSA") != -1)
                    {
                        // Reads four 12-character fields starting at zero-based columns 6, 18, 30
                        // and 42. D is replaced by E so double.Parse accepts the Fortran exponent,
                        // for example "  0.1118D-07" becomes 1.118E-08. InvariantCulture keeps the
                        // dot as the decimal separator whatever the system locale is. A malformed
                        // or too-short line throws here, outside any record catch, so the whole
                        // load fails.
                        nfileHeader.A0 = double.Parse(line.Substring(6, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A1 = double.Parse(line.Substring(18, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A2 = double.Parse(line.Substring(30, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A3 = double.Parse(line.Substring(42, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (line.IndexOf("IONOSPHERIC CORR") != -1 && line.IndexOf("GPSB") != -1)
                    {
                        // Same column layout for the GPSB line, stored in B0 to B3. An IONOSPHERIC
                        // CORR line containing neither GPSA nor GPSB falls through every branch
                        // and is ignored.
                        nfileHeader.B0 = double.Parse(line.Substring(6, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B1 = double.Parse(line.Substring(18, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B2 = double.Parse(line.Substring(30, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B3 = double.Parse(line.Substring(42, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (line.IndexOf("LEAP SECONDS") != -1)
                    {
                        // The leap second count is taken from the first six columns through the
                        // int overload of TryParse, so "    18" gives 18. If parsing fails,
                        // LeapSeconds keeps whatever value the caller passed in. That matters
                        // because every R record copies this value.
                        int leapLength = 0;
                        if (TryParse(line.Substring(0, 6), out leapLength))
                        {
                            nfileHeader.LeapSeconds = leapLength;
                        }
                    }
                }

                // The lists are emptied only after the header has been read, so earlier contents
                // are replaced rather than appended to. The outer catch clears them too, so no
                // call leaves old entries behind.
                gpsnavs.Clear();
                glonavs.Clear();
                cmpnavs.Clear();
                galnavs.Clear();

                // tempNav is replaced with a new NavData at the start of each G record, so values
                // from one record never carry into the next.
                GPSData.NavData tempNav = new NavData();
                // Each pass reads one line. A record block reads its own continuation lines from
                // sr, so after a fully parsed record the next pass starts at the following
                // record's first line.
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    // Lines shorter than 42 characters, including blank lines, are skipped. A
                    // length of at least 42 keeps Substring(0,1), (1,2), (3,20) and (23,19) in
                    // range. The fields at 42 and 61 need 61 and 80 characters; if those are
                    // missing, the inner try catches the exception and the record is dropped.
                    if (line.Length < 42)
                        continue;
                    // The first character chooses the system. Lines starting with any other
                    // character hit no case and are skipped. Left-over continuation lines of a
                    // dropped record are treated the same way, unless one happens to begin with G,
                    // R, C or E.
                    string satellitetype = line.Substring(0, 1);
                    switch (satellitetype)
                    {
                        case "G":
                            #region GPS
                            // A fresh NavData for this record; it is added to gpsnavs only if
                            // every field below parses.
                            tempNav = new NavData();
                            int prn = -1;
                            // The PRN comes from columns 1-2 through the int overload, so "G05"
                            // gives "05" and then 5, and "G 5" also gives 5. If parsing fails,
                            // only this line is consumed, and the record's continuation lines then
                            // pass through the switch one at a time.
                            if (TryParse(line.Substring(1, 2), out prn))
                            {
                                tempNav.ulPRN = (ulong)prn;
                                GPSData.GPStime timeOfDay = new GPSData.GPStime();
                                // StrToGPStime converts the 20-character epoch starting at column
                                // 3. If it returns false, the record is skipped the same way as a
                                // bad PRN. Anything it throws is outside the inner try and ends
                                // the whole load with false.
                                if (StrToGPStime(line.Substring(3, 20), ref timeOfDay))
                                {
                                    // lToc and lWeek take the Second and Week parts of the epoch,
                                    // not of the reference week read later.
                                    tempNav.lToc = timeOfDay.Second;
                                    tempNav.lWeek = timeOfDay.Week;
                                    // From here any failure, such as a short line, a bad number or
                                    // a null line at end of file, is swallowed by the empty catch
                                    // below and the record is not added. Lines already read stay
                                    // consumed; the rest of the record's lines go back to the
                                    // outer loop.
                                    try
                                    {
                                        // The epoch line carries three 19-character values at
                                        // columns 23, 42 and 61: dAf0, dAf1 and dAf2 in that
                                        // order.
                                        tempNav.dAf0 = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dAf1 = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dAf2 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        // This is the first of seven continuation lines. Each
                                        // holds up to four 19-character fields starting at columns
                                        // 4, 23, 42 and 61, so reading the fourth field needs a
                                        // line of at least 80 characters.
                                        line = sr.ReadLine();
                                        // Integer-valued fields are written in floating form, so
                                        // they are parsed as double and cast, which truncates
                                        // toward zero: "3.300000000000D+01" becomes 33.0 and then
                                        // 33.
                                        tempNav.iIODE = (int)double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dCrs = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dDlta_N = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dM0 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        tempNav.dCuc = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dE = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dCus = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dSqr_A = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // lToe is kept as parsed and later paired with ulRefWeek
                                        // to build referenceTime.
                                        tempNav.lToe = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dCic = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dOmega = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dCis = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        tempNav.dI = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dCrc = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dW = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dOmegaDot = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        tempNav.dIdot = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.iL2 = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // ulRefWeek comes from the third field of the fifth
                                        // continuation line. It is stored unchanged here, unlike
                                        // in the C block, which shifts small week numbers.
                                        tempNav.ulRefWeek = (ulong)double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.iL2p = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        tempNav.dSatPrec = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.iSatHealth = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        tempNav.dTGD = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // dIODC stays a double rather than being cast like iIODE.
                                        tempNav.dIODC = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // The last line holds tom at column 4 and the fit interval
                                        // at column 23. Only 42 characters are needed, since no
                                        // later field is read.
                                        tempNav.tom = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);//Transmission of message
                                        // A blank fit interval gives 0 instead of letting
                                        // double.Parse throw, so the record is still kept when the
                                        // field is left out. For example, 19 spaces trim to "" and
                                        // give 0, while "4.000000000000D+00" gives 4.
                                        if (line.Substring(23, 19).Trim() == null || line.Substring(23, 19).Trim() == "")
                                        {
                                            tempNav.Fit_Interval = 0;
                                        }
                                        else
                                        {
                                            tempNav.Fit_Interval = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        }

                                        // referenceTime is built from the reference week (cast to
                                        // int) and lToe, so it can differ from the epoch time held
                                        // in lWeek and lToc.
                                        tempNav.referenceTime = new GPSData.GPStime((int)tempNav.ulRefWeek, tempNav.lToe);

                                        // This is reached only after all seven continuation lines
                                        // have parsed, so gpsnavs never holds a partly filled
                                        // record.
                                        gpsnavs.Add(tempNav);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                            #endregion
                            break;
                        case "R":
                            #region GLO
                            // gloNav is declared inside the case, so each R record gets its own
                            // instance.
                            GPSData.GLONav gloNav = new GPSData.GLONav();
                            // Copies the header's leap seconds as they stand at this point. That
                            // is whatever the header loop set, or the caller's value if the file
                            // had no usable LEAP SECONDS line.
                            gloNav.leapseconds = (int)nfileHeader.LeapSeconds;

                            // The PRN is parsed straight into gloNav.prn, and the overload of
                            // TryParse is chosen by that field's type. A failure skips the record
                            // as in the G case.
                            if (TryParse(line.Substring(1, 2), out gloNav.prn))
                            {
                                GPStime time = new GPStime();
                                if (StrToGPStime(line.Substring(3, 20), ref time))
                                {
                                    // The converted epoch is stored as referenceTime, and Tb is
                                    // derived from it by GetTKFromUTC. Both run before the try, so
                                    // an exception from either ends the whole load.
                                    gloNav.referenceTime = time;
                                    gloNav.Tb = GPSData.Constant.GetTKFromUTC(time);
                                    try
                                    {
                                        // TauN, GammaN and Tk come from the three value fields of
                                        // the epoch line.
                                        gloNav.TauN = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.GammaN = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.Tk = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // Tk is reduced modulo 86400.0, so 90000 becomes 3600 and
                                        // 3600 stays 3600. The C# % operator keeps the dividend's
                                        // sign, so -10 stays -10.
                                        gloNav.Tk = gloNav.Tk % 86400.0;

                                        // R records read three continuation lines, not seven. They
                                        // fill x, u, xls and status; then y, v, yls and channel;
                                        // then z, w, zls and rundays.
                                        line = sr.ReadLine();
                                        gloNav.x = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.u = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.xls = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // status, channel and rundays are cast from double to int,
                                        // truncating any fraction.
                                        gloNav.status = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        gloNav.y = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.v = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.yls = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.channel = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        gloNav.z = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.w = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.zls = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.rundays = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        // The record is added only after the third continuation
                                        // line parses; a failure earlier leaves glonavs unchanged.
                                        glonavs.Add(gloNav);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                            #endregion
                            break;
                        case "C":
                            #region BD
                            // A new CMPNav for each C record.
                            GPSData.CMPNav cmpNav = new GPSData.CMPNav();

                            short bdprn = -1;
                            // The PRN is parsed through the short overload, so "C12" gives 12. The
                            // result is then cast to ulong for ulPRN.
                            if (TryParse(line.Substring(1, 2), out bdprn))
                            {
                                cmpNav.ulPRN = (ulong)bdprn;
                                GPStime bdTime = new GPStime();
                                // The epoch is converted the same way as for G records. lToc and
                                // lWeek below come from it, and the week adjustment made later
                                // does not touch lWeek.
                                if (StrToGPStime(line.Substring(3, 20), ref bdTime))
                                {
                                    cmpNav.lToc = bdTime.Second;
                                    cmpNav.lWeek = bdTime.Week;
                                    try
                                    {
                                        cmpNav.dAf0 = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dAf1 = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dAf2 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // The first four continuation lines have the same field
                                        // layout as in the G block.
                                        cmpNav.iIODE = (int)double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCrs = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dDlta_N = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dM0 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.dCuc = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dE = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCus = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dSqr_A = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.lToe = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCic = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dOmega = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCis = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.dI = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCrc = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dW = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dOmegaDot = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.dIdot = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // A blank iL2 field gives 0 instead of a parse exception.
                                        if (line.Substring(23, 19).Trim() == null || line.Substring(23, 19).Trim() == "")
                                        {
                                            cmpNav.iL2 = 0;
                                        }
                                        else
                                        {
                                            cmpNav.iL2 = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        }

                                        // If the reference week read here is below 1356, 1356 is
                                        // added: 10 becomes 1366, while 1356 or more is kept, so
                                        // 2000 stays 2000. This happens before referenceTime is
                                        // built, so referenceTime uses the shifted week.
                                        cmpNav.ulRefWeek = (ulong)double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        if (cmpNav.ulRefWeek < 1356ul)
                                        {
                                            cmpNav.ulRefWeek += 1356ul;
                                        }
                                        // A blank iL2p field in column 61 also gives 0, so this
                                        // line can be shorter than 80 characters without dropping
                                        // the record.
                                        if (line.Substring(61, 19).Trim() == null || line.Substring(61, 19).Trim() == "")
                                        {
                                            cmpNav.iL2p = 0;
                                        }
                                        else
                                        {
                                            cmpNav.iL2p = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        }

                                        line = sr.ReadLine();
                                        cmpNav.dSatPrec = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.iSatHealth = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dTGD = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // The fifth continuation line holds two group delays: dTGD
                                        // at column 42 and dTGD2 at column 61.
                                        cmpNav.dTGD2 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // The last line gives tom at column 4 and dIODC at column
                                        // 23. In the G block, dIODC comes from column 61 of the
                                        // line before, and column 23 holds the fit interval.
                                        cmpNav.tom = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);//Transmission of message
                                        cmpNav.dIODC = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        // The reference week used here is the possibly shifted
                                        // ulRefWeek, cast to int.
                                        cmpNav.referenceTime = new GPSData.GPStime((int)cmpNav.ulRefWeek, cmpNav.lToe);

                                        cmpnavs.Add(cmpNav);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                            #endregion
                            break;
                        case "E":
                            #region GAL
                            // A new GALNav for each E record.
                            GPSData.GALNav galNav = new GPSData.GALNav();

                            short galprn = -1;
                            // The PRN is parsed through the short overload, for example "E07"
                            // gives 7.
                            if (TryParse(line.Substring(1, 2), out galprn))
                            {
                                galNav.ulPRN = (ulong)galprn;
                                GPStime galTime = new GPStime();
                                if (StrToGPStime(line.Substring(3, 20), ref galTime))
                                {
                                    galNav.lToc = galTime.Second;
                                    galNav.lWeek = galTime.Week;
                                    try
                                    {
                                        galNav.dAf0 = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dAf1 = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dAf2 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // The first continuation field goes to IODnav; in the G
                                        // and C blocks this position fills iIODE.
                                        galNav.IODnav = (int)double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCrs = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dDlta_N = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dM0 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.dCuc = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dE = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCus = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dSqr_A = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.lToe = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCic = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dOmega = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCis = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.dI = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCrc = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dW = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dOmegaDot = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.dIdot = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // The fifth line fills DataSources from column 23 and
                                        // ulRefWeek from column 42. Its column-61 field is not
                                        // read, so this line needs only 61 characters.
                                        galNav.DataSources = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.ulRefWeek = (ulong)double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // The sixth line holds dSISA and iSatHealth, then BGD2 at
                                        // column 42 and BGD1 at column 61.
                                        galNav.dSISA = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.iSatHealth = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.BGD2 = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.BGD1 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // Only the first field of the last line is read, so it
                                        // needs just 23 characters.
                                        galNav.TransTimeofMessage = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);//Transmission of message

                                        // referenceTime uses the reference week as read, with no
                                        // shift like the one in the C block.
                                        galNav.referenceTime = new GPSData.GPStime((int)galNav.ulRefWeek, galNav.lToe);

                                        galnavs.Add(galNav);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                            #endregion
                            break;
                    }
                }
                // The reader is closed after the body has been read to end of stream.
                sr.Close();
                // true means the file was read through. It does not mean any record was added;
                // check the list counts for that.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception not swallowed by a record's catch ends up here. All four lists are
                // emptied so the caller never sees a partial result alongside false.
                gpsnavs.Clear(); glonavs.Clear(); cmpnavs.Clear(); galnavs.Clear();
                return false;
            }
        }

        /// <summary>
        /// Wraps short.Parse, whose default style allows surrounding whitespace and a leading sign:
        /// "05" gives 5 and " 7" gives 7. Text like "ab", an empty string or a value outside -32768
        /// to 32767 throws inside. That exception is caught, and the method returns false with 0.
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
        /// The int counterpart, used for the leap second field and for GPS PRNs. It has the same
        /// contract: on any parse failure it returns false and sets the output to 0.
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
        /// 加载卫星导航文件
        /// </summary>
        /// <param name="FILESTRING">导航文件</param>
        /// <param name="glonavs">GLO 导航文件</param>
        /// <param name="nfileHeader">导航文件头</param>
        /// <returns></returns>
        public static bool LoadGLONavFile(string FILESTRING,
                                          ref List<GPSData.GLONav> glonavs,
                                          ref NFileHeader nfileHeader)
        {
            // Reads only R records. The header is scanned the same way as in LoadNavFile, but the
            // coefficient fields start at columns 5, 17, 29 and 41 instead of 6, 18, 30 and 42.
            // The return rules are the same, but only glonavs is cleared on failure.
            try
            {
                string line = "";
                bool flag = false;

                System.IO.StreamReader sr = new System.IO.StreamReader(FILESTRING);
                while (!flag)
                {
                    line = sr.ReadLine();
                    if (line == null)
                        break;
                    if (line.IndexOf("END OF HEADER") != -1)
                        flag = true;
                    else if (line.IndexOf("IONOSPHERIC CORR") != -1 && line.IndexOf("GPSA") != -1)
                    {
                        // The GPSA coefficients are filled here even though this loader keeps no
                        // GPS records. A malformed value still fails the whole load.
                        nfileHeader.A0 = double.Parse(line.Substring(5, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A1 = double.Parse(line.Substring(17, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A2 = double.Parse(line.Substring(29, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A3 = double.Parse(line.Substring(41, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (line.IndexOf("IONOSPHERIC CORR") != -1 && line.IndexOf("GPSB") != -1)
                    {
                        nfileHeader.B0 = double.Parse(line.Substring(5, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B1 = double.Parse(line.Substring(17, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B2 = double.Parse(line.Substring(29, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B3 = double.Parse(line.Substring(41, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (line.IndexOf("LEAP SECONDS") != -1)
                    {
                        int leapLength = 0;
                        // Leap seconds are read here because each R record below copies them into
                        // its leapseconds field.
                        if (TryParse(line.Substring(0, 6),out leapLength))
                        {
                            nfileHeader.LeapSeconds = leapLength;
                        }
                    }
                }

                // Only glonavs is cleared; nfileHeader is not reset, so header values absent from
                // this file keep the caller's values.
                glonavs.Clear();

                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    // The same 42-character guard as in LoadNavFile keeps the epoch and first
                    // value substrings in range.
                    if (line.Length < 42)
                        continue;
                    string satellitetype = line.Substring(0, 1);
                    // Only the R case exists, so G, C and E lines and their continuation lines hit
                    // no case and are skipped one line at a time. A continuation line beginning
                    // with R would be taken as a record start.
                    switch (satellitetype)
                    {
                        case "R":
                            #region GLO
                            GPSData.GLONav gloNav = new GPSData.GLONav();
                            // Copies leap seconds from the header, as set above or as passed in.
                            gloNav.leapseconds = (int)nfileHeader.LeapSeconds;

                            if (TryParse(line.Substring(1, 2), out gloNav.prn))
                            {
                                GPStime time = new GPStime();
                                if (StrToGPStime(line.Substring(3, 20), ref time))
                                {
                                    gloNav.referenceTime = time;
                                    // Tb is derived from the epoch before the try, so an exception
                                    // from GetTKFromUTC ends the load with false.
                                    gloNav.Tb = GPSData.Constant.GetTKFromUTC(time);
                                    try
                                    {
                                        gloNav.TauN = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.GammaN = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.Tk = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // The same modulo step as in LoadNavFile: a Tk of 86401
                                        // becomes 1.
                                        gloNav.Tk = gloNav.Tk % 86400.0;

                                        // The three continuation lines are read in the same order
                                        // and columns as in LoadNavFile's R block.
                                        line = sr.ReadLine();
                                        gloNav.x = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.u = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.xls = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.status = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        gloNav.y = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.v = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.yls = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.channel = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        gloNav.z = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.w = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.zls = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        gloNav.rundays = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        // The record is added only after all three continuation
                                        // lines parse.
                                        glonavs.Add(gloNav);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                            #endregion
                            break;
                    }
                }
                sr.Close();
                // true even if no R record was found.
                return true;
            }
            catch (Exception ex)
            {
                // Only glonavs is emptied; the header keeps whatever was already set.
                glonavs.Clear();
                return false;
            }
        }

        /// <summary>
        /// 加载BD导航文件
        /// </summary>
        /// <param name="FILESTRING">导航文件</param>
        /// <param name="cmpnavs">CMP 导航文件</param>
        /// <param name="nfileHeader">导航文件头</param>
        /// <returns></returns>
        public static bool LoadCMPNFile(string FILESTRING,
                                       ref List<GPSData.CMPNav> cmpnavs,
                                       ref NFileHeader nfileHeader)
        {
            // Reads only C records. The header scan matches LoadGLONavFile, with coefficient
            // fields at columns 5, 17, 29 and 41. The record parsing, including blank iL2 and iL2p
            // handling and the reference week shift, matches the C block of LoadNavFile.
            try
            {
                string line = "";
                bool flag = false;

                System.IO.StreamReader sr = new System.IO.StreamReader(FILESTRING);
                while (!flag)
                {
                    line = sr.ReadLine();
                    if (line == null)
                        break;
                    if (line.IndexOf("END OF HEADER") != -1)
                        flag = true;
                    else if (line.IndexOf("IONOSPHERIC CORR") != -1 && line.IndexOf("GPSA") != -1)
                    {
                        // These are GPSA coefficients, stored in A0 to A3 as in the other loaders.
                        nfileHeader.A0 = double.Parse(line.Substring(5, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A1 = double.Parse(line.Substring(17, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A2 = double.Parse(line.Substring(29, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.A3 = double.Parse(line.Substring(41, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (line.IndexOf("IONOSPHERIC CORR") != -1 && line.IndexOf("GPSB") != -1)
                    {
                        nfileHeader.B0 = double.Parse(line.Substring(5, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B1 = double.Parse(line.Substring(17, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B2 = double.Parse(line.Substring(29, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.B3 = double.Parse(line.Substring(41, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                    else if (line.IndexOf("LEAP SECONDS") != -1)
                    {
                        int leapLength = 0;
                        // Leap seconds are read into the header, though the C records below do not
                        // copy them.
                        if (TryParse(line.Substring(0, 6),out leapLength))
                        {
                            nfileHeader.LeapSeconds = leapLength;
                        }
                    }
                }

                // cmpnavs is emptied only once the header has been read.
                cmpnavs.Clear();

                // Reassigned at the start of each C record, so earlier values never carry over.
                GPSData.CMPNav cmpNav = new GPSData.CMPNav();
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    if (line.Length < 42)
                        continue;
                    string satellitetype = line.Substring(0, 1);
                    switch (satellitetype)
                    {
                        case "C":
                            #region BD
                            cmpNav = new GPSData.CMPNav();

                            short bdprn = -1;
                            // A PRN that fails to parse skips the line, and the record's
                            // continuation lines are then skipped one by one in the switch.
                            if (TryParse(line.Substring(1, 2), out bdprn))
                            {
                                cmpNav.ulPRN = (ulong)bdprn;
                                GPStime time = new GPStime();
                                // A false result from StrToGPStime skips the record; an exception
                                // from it ends the load.
                                if (StrToGPStime(line.Substring(3, 20), ref time))
                                {
                                    cmpNav.lToc = time.Second;
                                    cmpNav.lWeek = time.Week;
                                    // Failures after this point drop only the current record,
                                    // through the empty catch.
                                    try
                                    {
                                        cmpNav.dAf0 = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dAf1 = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dAf2 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.iIODE = (int)double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCrs = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dDlta_N = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dM0 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.dCuc = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dE = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCus = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dSqr_A = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.lToe = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCic = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dOmega = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCis = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.dI = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dCrc = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dW = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dOmegaDot = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        cmpNav.dIdot = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // A blank field gives 0, so an omitted iL2 does not drop
                                        // the record.
                                        if (line.Substring(23, 19).Trim() == null || line.Substring(23, 19).Trim() == "")
                                        {
                                            cmpNav.iL2 = 0;
                                        }
                                        else
                                        {
                                            cmpNav.iL2 = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        }

                                        cmpNav.ulRefWeek = (ulong)double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // The same shift as in LoadNavFile: 5 becomes 1361, and
                                        // 1400 stays 1400.
                                        if (cmpNav.ulRefWeek < 1356ul)
                                        {
                                            cmpNav.ulRefWeek += 1356ul;
                                        }
                                        // The blank check keeps a short or empty column-61 field
                                        // from dropping the record.
                                        if (line.Substring(61, 19).Trim() == null || line.Substring(61, 19).Trim() == "")
                                        {
                                            cmpNav.iL2p = 0;
                                        }
                                        else
                                        {
                                            cmpNav.iL2p = (int)double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        }

                                        line = sr.ReadLine();
                                        cmpNav.dSatPrec = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.iSatHealth = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dTGD = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        cmpNav.dTGD2 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // dIODC is read from column 23 of the last line, matching
                                        // LoadNavFile's C block.
                                        cmpNav.tom = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);//Transmission of message
                                        cmpNav.dIODC = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        // Built from the shifted reference week and lToe.
                                        cmpNav.referenceTime = new GPSData.GPStime((int)cmpNav.ulRefWeek, cmpNav.lToe);

                                        // The record is added only when all seven continuation
                                        // lines have parsed.
                                        cmpnavs.Add(cmpNav);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                            #endregion
                            break;
                    }
                }
                sr.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Only cmpnavs is emptied on failure.
                cmpnavs.Clear();
                return false;
            }
        }

        /// <summary>
        /// 加载GAL导航文件
        /// </summary>
        /// <param name="FILESTRING">导航文件</param>
        /// <param name="galnavs">GAL 导航文件</param>
        /// <param name="nfileHeader">导航文件头</param>
        /// <returns></returns>
        public static bool LoadGALNFile(string FILESTRING,
                                       ref List<GPSData.GALNav> galnavs,
                                       ref NFileHeader nfileHeader)
        {
            // Reads only E records. In the header it looks only for an IONOSPHERIC CORR line
            // containing GAL, filling EAI0 to EAI2, and it does not read leap seconds or GPSA and
            // GPSB lines. The return rules match the other loaders, with only galnavs cleared on
            // failure.
            try
            {
                string line = "";
                bool flag = false;

                System.IO.StreamReader sr = new System.IO.StreamReader(FILESTRING);
                while (!flag)
                {
                    line = sr.ReadLine();
                    if (line == null)
                        break;
                    if (line.IndexOf("END OF HEADER") != -1)
                        flag = true;
                    else if (line.IndexOf("IONOSPHERIC CORR") != -1 && line.IndexOf("GAL") != -1)
                    {
                        // Three 12-character fields at columns 5, 17 and 29. The match is on GAL
                        // anywhere in the line, and a fourth field, if present, is not read.
                        nfileHeader.EAI0 = double.Parse(line.Substring(5, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.EAI1 = double.Parse(line.Substring(17, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                        nfileHeader.EAI2 = double.Parse(line.Substring(29, 12).Replace("D", "E"), CultureInfo.InvariantCulture);
                    }
                }

                // galnavs is emptied only once the header has been read.
                galnavs.Clear();

                // Reassigned at the start of each E record.
                GPSData.GALNav galNav = new GPSData.GALNav();
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    if (line.Length < 42)
                        continue;
                    string satellitetype = line.Substring(0, 1);
                    switch (satellitetype)
                    {
                        case "E":
                            #region GAL
                            galNav = new GPSData.GALNav();

                            short galprn = -1;
                            // The PRN goes through the short overload and is then cast to ulong.
                            if (TryParse(line.Substring(1, 2), out galprn))
                            {
                                galNav.ulPRN = (ulong)galprn;
                                GPStime time = new GPStime();
                                // The epoch sets lToc and lWeek; the reference week comes later
                                // from the fifth continuation line.
                                if (StrToGPStime(line.Substring(3, 20), ref time))
                                {
                                    galNav.lToc = time.Second;
                                    galNav.lWeek = time.Week;
                                    // A failure from here on drops only this record, and its
                                    // unread lines go back to the outer loop.
                                    try
                                    {
                                        galNav.dAf0 = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dAf1 = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dAf2 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // IODnav takes the first field of the first continuation
                                        // line.
                                        galNav.IODnav = (int)double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCrs = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dDlta_N = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dM0 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.dCuc = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dE = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCus = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dSqr_A = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.lToe = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCic = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dOmega = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCis = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.dI = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dCrc = double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dW = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.dOmegaDot = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.dIdot = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // DataSources and ulRefWeek come from columns 23 and 42;
                                        // column 61 is not read, so a line of 61 characters is
                                        // enough.
                                        galNav.DataSources = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.ulRefWeek = (ulong)double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        galNav.dSISA = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.iSatHealth = (int)double.Parse(line.Substring(23, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        // BGD2 is read from column 42 and BGD1 from column 61.
                                        galNav.BGD2 = double.Parse(line.Substring(42, 19).Replace("D", "E"), CultureInfo.InvariantCulture);
                                        galNav.BGD1 = double.Parse(line.Substring(61, 19).Replace("D", "E"), CultureInfo.InvariantCulture);

                                        line = sr.ReadLine();
                                        // Only the transmission time is read from the last line.
                                        galNav.TransTimeofMessage = double.Parse(line.Substring(4, 19).Replace("D", "E"), CultureInfo.InvariantCulture);//Transmission of message

                                        // Uses the reference week exactly as read.
                                        galNav.referenceTime = new GPSData.GPStime((int)galNav.ulRefWeek, galNav.lToe);

                                        // Added only after every continuation line has parsed.
                                        galnavs.Add(galNav);
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                }
                            }
                            #endregion
                            break;
                    }
                }
                sr.Close();
                // true even if the file held no E records.
                return true;
            }
            catch (Exception ex)
            {
                // Only galnavs is emptied; the EAI values already set stay in nfileHeader.
                galnavs.Clear();
                return false;
            }
        }

        #endregion
    }
}
