/*
 * Writes the header block of a RINEX observation file to a StreamWriter, one record per line, with
 * data in columns 1 to 60 and the record label in columns 61 to 80. WriteHeader304 takes the first
 * observation time from the RinexHeader itself and writes no last observation time. WriteHeader
 * takes both times as GPStime arguments and adds a TIME OF LAST OBS record. Both methods write the
 * same fixed order of records ending with END OF HEADER, and both change the passed header in
 * place by setting defaultSatelliteSystem and possibly antennaType. The observation-type blocks
 * come out as G, R, E, C, J in WriteHeader304 and as G, R, C, E, J in WriteHeader; neither method
 * flushes or closes the caller's writer.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;


namespace Code
{

    /// <summary>
    /// Contains methods that write RINEX 3.x headers.
    /// </summary>
    public partial class Rinex301 //3.01
    {
        /// <summary>
        /// Writes the RINEX 3.04 observation header.
        /// </summary>
        /// <param name="sw">The StreamWriter for the RINEX file that is written to.</param>
        /// <param name="header">The RINEX header information needed to write the header.</param>
        public static void WriteHeader304(StreamWriter sw, RinexHeader header)
        {
            // rinexVersion is a string, so it is right-aligned exactly as given: a four-character
            // text such as "3.04" gets five leading spaces.
            sw.Write(header.rinexVersion.PadLeft(9));// 1-9: F9.2     RINEX VERSION
            // Eleven blanks bring the line to column 20, so the file type text starts in column
            // 21.
            sw.Write(String.Empty.PadLeft(11)); //11-20: 10X
            // The type text is padded to 20 characters, filling up to column 40; PadRight only
            // pads, so a longer text is written whole and shifts every later field of this record
            // right.
            sw.Write(header.rinexFileType.PadRight(20)); //21-21: A   (“O”=Observation) (“N”=Navigation) File type
            // (Place “M” = Meteorological Data, “G”=GLONASS Navigation, “E”=Galileo Navigation, “D”=QZSS Decoded L6 File,J” = QZSS Raw File,  in column 21)
            //22-40: 18X
            int count = 0;
            // Counts the systems that are on; a flag counts only when it equals exactly 1, so any
            // other value means off.
            for (int i = 0; i < header.UsedSys.Length; i++)
            {
                //used satemap [0] is GPS,[1] is GLONASS,[2] is BDS,[3] is GALILEO,[4] is QZSS
                if (header.UsedSys[i] == 1)
                    count++;
            }
            // With two or more systems on, the mixed code is used no matter which ones are set.
            if (count > 1)
                header.defaultSatelliteSystem = "M (MIXED)";
            else
            {
                // On this path at most one flag is 1, so at most one of these assignments fires;
                // with no flag set, none fires and defaultSatelliteSystem keeps the value the
                // header already had. UsedSys needs at least five entries here, or these index
                // reads throw.
                if (header.UsedSys[0] == 1)
                    header.defaultSatelliteSystem = "G (GPS)";
                if (header.UsedSys[1] == 1)
                    header.defaultSatelliteSystem = "R (GLONASS)";
                if (header.UsedSys[2] == 1)
                    header.defaultSatelliteSystem = "C (BDS)";
                if (header.UsedSys[3] == 1)
                    header.defaultSatelliteSystem = "E (GALILEO)";
                if (header.UsedSys[4] == 1)
                    header.defaultSatelliteSystem = "J (QZSS)";
            }
            // The chosen text, for example "G (GPS)", is padded to 20 characters so that the label
            // starts at column 61.
            sw.Write(header.defaultSatelliteSystem.PadRight(20)); //41-60: A20, Satellite System
            sw.WriteLine("RINEX VERSION / TYPE");
            // Two fixed COMMENT records list the one-letter codes used in the system field above;
            // each label is padded to 20 characters, so every line is 80 characters long.
            sw.Write("BLANK OR G = GPS, R = GLONASS, C = BDS, E = GAL,".PadRight(60)); //Clarity
            sw.WriteLine("COMMENT             ");
            sw.Write("J = QZSS, M = MIXED".PadRight(60));
            sw.WriteLine("COMMENT             ");

            // Program name, agency and creation time share one record in three 20-column slots.
            sw.Write(header.nameOfPGM.PadRight(20));// 1-20: A20, Program name

            sw.Write(header.nameOfAgency.PadRight(20));//21-40: A20, Agency
            // This is the moment of writing, not of observation: the "yyyyMMdd HHmmss" pattern
            // gives 15 characters and " UTC " adds 5, filling the 20-column slot exactly.
            sw.Write((DateTime.UtcNow.ToString("yyyyMMdd HHmmss") + " UTC ").PadRight(20));// 41-60: A20, Date
            sw.WriteLine("PGM / RUN BY / DATE ");

            // The marker name is padded to 60 characters, encoded with Encoding.Default, and only
            // the first 60 bytes are decoded back, which cuts a longer name so the label stays at
            // column 61. With one byte per character the result is exactly 60 characters; a
            // character that needs several bytes uses several of the 60, so the result can be
            // shorter.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(header.markerName.PadRight(60));
            var safeString = System.Text.Encoding.Default.GetString(bytes, 0, 60);
            sw.Write(safeString);// 1-60: A60     Marker Name

            sw.WriteLine("MARKER NAME         ");

            // The marker number gets the same 60-byte cut, reusing the bytes array from the marker
            // name.
            bytes = System.Text.Encoding.Default.GetBytes(header.markerNumber.PadRight(60));
            var safeString2 = System.Text.Encoding.Default.GetString(bytes, 0, 60);
            sw.Write(safeString2);// 1-60: A60     Marker Number

            sw.WriteLine("MARKER NUMBER       ");


            // Observer and agency take 20 columns each; the last 20 data columns stay blank.
            sw.Write(header.observer.PadRight(20));; //OBSERVER
            sw.Write(header.agency.PadRight(20));//21-40: A20, Agency
            sw.Write(String.Empty.PadLeft(20));
            sw.WriteLine("OBSERVER / AGENCY   ");

            // Receiver serial, type and version fill three 20-column slots; receiverType is also
            // read below when the antenna type is chosen.
            sw.Write(header.receiverNumber.PadRight(20));//1-20: A20, Receiver #
            sw.Write(header.receiverType.PadRight(20));//21-40: A20, Receiver type
            sw.Write(header.receiverVersion.PadRight(20));//41-60: A20, Receiver version
            sw.WriteLine("REC # / TYPE / VERS ");


            sw.Write(header.antennaNumber.PadRight(20)); //Antenna number
            // When the antenna type is exactly "unkown" and the receiver type is exactly "HD-V30",
            // the antenna type becomes "V30". Both comparisons are ordinal and case-sensitive, and
            // the new value is stored back into header, so later users of the same object see
            // "V30".
            if (header.antennaType == "unkown" && header.receiverType == "HD-V30")
            {
                header.antennaType = "V30";
            }
            sw.Write(header.antennaType.PadRight(20)); //Antenna type
            // Columns 41 to 60 of the antenna record stay blank.
            sw.Write(String.Empty.PadRight(20));
            sw.WriteLine("ANT # / TYPE        ");

            // Each coordinate gets four decimals under the invariant culture, so the separator is
            // always a dot, and is right-aligned in 14 columns. Three fields take 42 columns and
            // 18 blanks reach column 60; for example -3962108.6732 is 13 characters and gets one
            // leading space.
            sw.Write(header.approxPosX.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.approxPosY.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.approxPosZ.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(String.Empty.PadLeft(18));
            sw.WriteLine("APPROX POSITION XYZ ");

            // CommentType 0 selects the phase-center wording, and any other value selects the
            // bottom-of-antenna wording. Each choice writes three COMMENT records: a rule of 60
            // dashes, the sentence padded to 60, and another rule.
            if (header.CommentType == 0)
            {
                sw.Write(String.Empty.PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
                sw.Write("*** Antenna height is from mark to ANTENNA Phase Center.".PadRight(60));
                sw.WriteLine("COMMENT             ");
                sw.Write(String.Empty.PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
            }
            else
            {
                sw.Write(String.Empty.PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
                sw.Write("*** Antenna height is from mark to BOTTOM OF ANTENNA.".PadRight(60));
                sw.WriteLine("COMMENT             ");
                sw.Write(String.Empty.PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
            }

            // The antenna offsets use the same 14-column, four-decimal layout as the position, in
            // the order height, east, north; a value of 0 prints as "0.0000" because the pattern
            // keeps one integer digit.
            sw.Write(header.deltaH.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.deltaE.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.deltaN.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(String.Empty.PadLeft(18));
            sw.WriteLine("ANTENNA: DELTA H/E/N");


            //Multi-GNSS

            //-------------------------------------------
            //SYS / # / OBS TYPES
            //---------------------------------------------------
            //G   21 C1C L1C D1C S1C C1S L1S D1S S1S C1L L1L D1L S1L C5Q L5Q D5Q S5Q C5I L5I D5I S5I SYS / # / OBS TYPES   
            if (header.gps_obstypelist.Count > 0)
            {
                // Each block starts with the system letter and two blanks, then the type count
                // right-aligned in columns 4 to 6, so the first type begins after six columns.
                sw.Write("G".PadRight(3));
                sw.Write(header.gps_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                // Up to 13 types go on the first line, each as a blank plus the code padded to 3
                // characters, which is 4 columns per type; 13 types use 52 columns and end at
                // column 58.
                for (; i < Math.Min(13, header.gps_obstypelist.Count); i++)
                {
                    // An empty code becomes three blanks, which keeps the 4-column step; a code
                    // longer than 3 characters widens the line.
                    sw.Write(" " + header.gps_obstypelist[i].PadRight(3));
                }
                // Past 13 types, the first line closes with two blanks and the label (58 + 2 = 60,
                // so the label is at 61), and a continuation line starts with six blanks so the
                // types line up under the first line.
                if (header.gps_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    // i carries on from the first loop, so this loop writes types 14 up to at most
                    // 26.
                    for (; i < Math.Min(26, header.gps_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.gps_obstypelist[i].PadRight(3));
                    }
                    if (header.gps_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.gps_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.gps_obstypelist[i].PadRight(3));
                        }
                        // On the third line, n - 26 types fill 6 + 4(n - 26) columns, and the 54 -
                        // 4(n - 26) blanks bring the total to 60. With 30 types, 4 types use 16
                        // columns and 38 blanks follow. Each list must hold at most 39 types,
                        // because more makes the width negative and PadLeft then throws
                        // ArgumentOutOfRangeException.
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.gps_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        // In the two-line case with 21 types, 8 types land on the second line and
                        // use 6 + 32 = 38 columns, then 54 - 32 = 22 blanks reach column 60; with
                        // exactly 26 types the pad is 2.
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.gps_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    // The single-line case also covers exactly 13 types: 54 - 4n blanks end the
                    // data at column 60, so 5 types give 6 + 20 columns plus 34 blanks.
                    sw.WriteLine(String.Empty.PadLeft(54 - header.gps_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }

            //R   28 C1C L1C D1C S1C C2C L2C D2C S2C C1P L1P D1P S1P C2P L2P D2P S2P SYS / # / OBS TYPES   
            if (header.glo_obstypelist.Count > 0)
            {
                // The GLONASS block repeats the GPS layout with glo_obstypelist and the letter R,
                // and is written only when that list has entries.
                sw.Write("R".PadRight(3));
                sw.Write(header.glo_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.glo_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.glo_obstypelist[i].PadRight(3));
                }
                if (header.glo_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    for (; i < Math.Min(26, header.glo_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.glo_obstypelist[i].PadRight(3));
                    }
                    if (header.glo_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.glo_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.glo_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.glo_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.glo_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.glo_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }


            //            E   30 C1E L1E D1E S1E C6E L6E D6E S6E C7E L7E D7E S7E C8E L8E D8E S8E SYS / # / OBS TYPES   
            //            E   24 C1C L1C D1C S1C C5Q L5Q D5Q S5Q C7Q L7Q D7Q S7Q C6C L6C D6C S6C SYS / # / OBS TYPES
            if (header.geo_obstypelist.Count > 0)
            {
                // The Galileo block uses geo_obstypelist under the letter E and comes before the C
                // block in this method.
                sw.Write("E".PadRight(3));
                sw.Write(header.geo_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.geo_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.geo_obstypelist[i].PadRight(3));
                }
                if (header.geo_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    for (; i < Math.Min(26, header.geo_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.geo_obstypelist[i].PadRight(3));
                    }
                    if (header.geo_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.geo_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.geo_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.geo_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.geo_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.geo_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }

            //            C   21 C2I L2I D2I S2I C7I L7I D7I S7I C6I L6I D6I S6I SYS / # / OBS TYPES   
            //            C   19 C1P L1P D1P S1P C5P L5P D5P S5P C7N L7N D7N S7N C6N L6N D6N S6N SYS / # / OBS TYPES   
            if (header.cmp_obstypelist.Count > 0)
            {
                // BeiDou types come from cmp_obstypelist under the letter C and wrap 13 to a line
                // like the other systems.
                sw.Write("C".PadRight(3)); //C
                sw.Write(header.cmp_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.cmp_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                }
                if (header.cmp_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    // Types 27 to 39 spill onto a third line. The first two lines hold 13 types
                    // each.
                    for (; i < Math.Min(26, header.cmp_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                    }
                    if (header.cmp_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.cmp_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.cmp_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.cmp_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.cmp_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }

            //            J   29 C1C L1C D1C S1C C2L L2L D2L S2L C5Q L5Q D5Q S5Q C1L L1L D1L S1L SYS / # / OBS TYPES    
            //            J   11 C1C L1C D1C S1C C2L L2L D2L S2L C5Q L5Q D5Q S5Q SYS / # / OBS TYPES   
            if (header.qzs_obstypelist.Count > 0)
            {
                // QZSS types from qzs_obstypelist close the observation-type section; an empty
                // list writes no J line at all.
                sw.Write("J".PadRight(3));
                sw.Write(header.qzs_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.qzs_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.qzs_obstypelist[i].PadRight(3));
                }
                if (header.qzs_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    for (; i < Math.Min(26, header.qzs_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.qzs_obstypelist[i].PadRight(3));
                    }
                    if (header.qzs_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.qzs_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.qzs_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.qzs_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.qzs_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.qzs_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }


            // The interval gets three decimals right-aligned in 10 columns, so 1 prints as "
            // 1.000" and 0.05 as "     0.050"; 50 blanks then reach column 60.
            sw.Write(header.dataInterval.ToString("#0.000", CultureInfo.InvariantCulture).PadLeft(10));// 1-10: F10.3    Interval
            sw.Write(String.Empty.PadLeft(50));
            sw.WriteLine("INTERVAL            ");

            //            2015    80    25     6    58   27.0000000     GPS         TIME OF FIRST OBS   
            string str;
            // Year, month, day, hour and minute take 6 right-aligned columns each, seconds take 13
            // with seven decimals, and five blanks follow, for 48 columns in all. Seconds add
            // milliseconds divided by 1000.0, so 27 s and 500 ms give "   27.5000000"; anything
            // finer than a millisecond is dropped.
            str = String.Format(CultureInfo.InvariantCulture, "{0,6}{1,6}{2,6}{3,6}{4,6}{5,13:F7}     ",
    header.timeOfFirstObs.Year, header.timeOfFirstObs.Month, header.timeOfFirstObs.Day,
    header.timeOfFirstObs.Hour, header.timeOfFirstObs.Minute, header.timeOfFirstObs.Second + header.timeOfFirstObs.Millisecond / 1000.0);

            // The time system name starts at column 49 and nine blanks follow it, so the label
            // lands at column 61 only when timetype is exactly three characters, such as "GPS".
            str += header.timetype + String.Empty.PadLeft(9) + "TIME OF FIRST OBS   ";
            sw.Write(str);
            // The label already ends the record text, so a bare WriteLine closes the line.
            sw.WriteLine();


            // The receiver clock flag is right-aligned in 6 columns and followed by 54 blanks to
            // reach column 60; a text longer than 6 characters shifts the label right.
            sw.Write(header.rcvClockOffs.PadLeft(6));// 4-6: A
            //	    4-15/18-60: 12X	blank
            sw.Write(String.Empty.PadLeft(54));
            sw.WriteLine("RCV CLOCK OFFS APPL ");

            // The LEAP SECONDS record is written only when leapSeconds is nonzero; a value of 18
            // prints as "    18" in the first six columns.
            if (header.leapSeconds != 0.0)
            {
                sw.Write(header.leapSeconds.ToString().PadLeft(6));
                sw.Write(String.Empty.PadLeft(54));
                sw.WriteLine("LEAP SECONDS        ");
            }
            // END OF HEADER is a blank 60-column data area plus its label, and it is the last
            // record this method writes, so the caller's next write on sw starts the data section.
            sw.Write(String.Empty.PadLeft(60));
            sw.WriteLine("END OF HEADER       ");
        } //WriteHeader


        /// <summary>
        /// Writes the same records as WriteHeader304, except that the first observation time comes
        /// from ft and an extra TIME OF LAST OBS record comes from endtime, both read through their
        /// datetime member. The C block comes before the E block here, and header is changed in
        /// place in the same way.
        /// </summary>
        public static void WriteHeader(StreamWriter sw, RinexHeader header, GPSData.GPStime ft, GPSData.GPStime endtime)
        {
            sw.Write(header.rinexVersion.PadLeft(9));// 1-9: F9.2     RINEX VERSION
            sw.Write(String.Empty.PadLeft(11)); //11-20: 10X
            sw.Write(header.rinexFileType.PadRight(20)); //21-21: A   (“O”=Observation) (“N”=Navigation) File type
            // (Place “M” = Meteorological Data, “G”=GLONASS Navigation, “E”=Galileo Navigation, “D”=QZSS Decoded L6 File,J” = QZSS Raw File,  in column 21)
            //22-40: 18X
            int count = 0;
            for (int i = 0; i < header.UsedSys.Length; i++)
            {
                //used satemap [0] is GPS,[1] is GLONASS,[2] is BDS,[3] is GALILEO,[4] is QZSS
                if (header.UsedSys[i] == 1)
                    count++;
            }
            // For example, flags {1,0,1,0,0} give a count of 2 and "M (MIXED)", while {0,0,0,1,0}
            // reach the single-system branch and give "E (GALILEO)".
            if (count > 1)
                header.defaultSatelliteSystem = "M (MIXED)";
            else
            {
                if (header.UsedSys[0] == 1)
                    header.defaultSatelliteSystem = "G (GPS)";
                if (header.UsedSys[1] == 1)
                    header.defaultSatelliteSystem = "R (GLONASS)";
                if (header.UsedSys[2] == 1)
                    header.defaultSatelliteSystem = "C (BDS)";
                if (header.UsedSys[3] == 1)
                    header.defaultSatelliteSystem = "E (GALILEO)";
                if (header.UsedSys[4] == 1)
                    header.defaultSatelliteSystem = "J (QZSS)";
            }
            sw.Write(header.defaultSatelliteSystem.PadRight(20)); //41-60: A20, Satellite System
            sw.WriteLine("RINEX VERSION / TYPE");
            sw.Write("BLANK OR G = GPS, R = GLONASS, C = BDS, E = GAL,".PadRight(60)); //Clarity
            sw.WriteLine("COMMENT             ");
            sw.Write("J = QZSS, M = MIXED".PadRight(60));
            sw.WriteLine("COMMENT             ");

            sw.Write(header.nameOfPGM.PadRight(20));// 1-20: A20, Program name

            sw.Write(header.nameOfAgency.PadRight(20));//21-40: A20, Agency
            // Because the clock is read at write time, two runs on the same inputs differ in this
            // record whenever they fall in different seconds.
            sw.Write((DateTime.UtcNow.ToString("yyyyMMdd HHmmss") + " UTC ").PadRight(20));// 41-60: A20, Date
            sw.WriteLine("PGM / RUN BY / DATE ");

            // This is the same 60-byte cut as in WriteHeader304: a name of 70 single-byte
            // characters keeps its first 60.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(header.markerName.PadRight(60));
            var safeString = System.Text.Encoding.Default.GetString(bytes, 0, 60);
            sw.Write(safeString);// 1-60: A60     Marker Name

            sw.WriteLine("MARKER NAME         ");

            bytes = System.Text.Encoding.Default.GetBytes(header.markerNumber.PadRight(60));
            var safeString2 = System.Text.Encoding.Default.GetString(bytes, 0, 60);
            sw.Write(safeString2);// 1-60: A60     Marker Number

            sw.WriteLine("MARKER NUMBER       ");


            sw.Write(header.observer.PadRight(20));; //OBSERVER
            sw.Write(header.agency.PadRight(20));//21-40: A20, Agency
            sw.Write(String.Empty.PadLeft(20));
            sw.WriteLine("OBSERVER / AGENCY   ");

            sw.Write(header.receiverNumber.PadRight(20));//1-20: A20, Receiver #
            sw.Write(header.receiverType.PadRight(20));//21-40: A20, Receiver type
            sw.Write(header.receiverVersion.PadRight(20));//41-60: A20, Receiver version
            sw.WriteLine("REC # / TYPE / VERS ");


            sw.Write(header.antennaNumber.PadRight(20)); //Antenna number
            // The same replacement happens here, so a header passed to both methods already holds
            // "V30" after the first call.
            if (header.antennaType == "unkown" && header.receiverType == "HD-V30")
            {
                header.antennaType = "V30";
            }
            sw.Write(header.antennaType.PadRight(20)); //Antenna type
            sw.Write(String.Empty.PadRight(20));
            sw.WriteLine("ANT # / TYPE        ");

            sw.Write(header.approxPosX.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.approxPosY.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.approxPosZ.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(String.Empty.PadLeft(18));
            sw.WriteLine("APPROX POSITION XYZ ");

            // This is the same choice between the two antenna-height notes, with any nonzero
            // CommentType meaning bottom of antenna.
            if (header.CommentType == 0)
            {
                sw.Write(String.Empty.PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
                sw.Write("*** Antenna height is from mark to ANTENNA Phase Center.".PadRight(60));
                sw.WriteLine("COMMENT             ");
                sw.Write(String.Empty.PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
            }
            else
            {
                sw.Write(String.Empty.PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
                sw.Write("*** Antenna height is from mark to BOTTOM OF ANTENNA.".PadRight(60));
                sw.WriteLine("COMMENT             ");
                sw.Write(String.Empty.PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
            }

            sw.Write(header.deltaH.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.deltaE.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.deltaN.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(String.Empty.PadLeft(18));
            sw.WriteLine("ANTENNA: DELTA H/E/N");


            //Multi-GNSS

            //-------------------------------------------
            //SYS / # / OBS TYPES
            //---------------------------------------------------
            //G   21 C1C L1C D1C S1C C1S L1S D1S S1S C1L L1L D1L S1L C5Q L5Q D5Q S5Q C5I L5I D5I S5I SYS / # / OBS TYPES   
            if (header.gps_obstypelist.Count > 0)
            {
                // Trace for 21 GPS types: the first line holds types 1 to 13 and ends at column
                // 58, and the second holds types 14 to 21 followed by 22 blanks before the label.
                sw.Write("G".PadRight(3));
                sw.Write(header.gps_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.gps_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.gps_obstypelist[i].PadRight(3));
                }
                if (header.gps_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    for (; i < Math.Min(26, header.gps_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.gps_obstypelist[i].PadRight(3));
                    }
                    if (header.gps_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.gps_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.gps_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.gps_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.gps_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.gps_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }

            //R   28 C1C L1C D1C S1C C2C L2C D2C S2C C1P L1P D1P S1P C2P L2P D2P S2P SYS / # / OBS TYPES   
            if (header.glo_obstypelist.Count > 0)
            {
                // With 28 types, 13 go on line one, 13 go on line two padded by 54 - 52 = 2
                // blanks, and 2 go on a third line padded by 54 - 8 = 46 blanks.
                sw.Write("R".PadRight(3));
                sw.Write(header.glo_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.glo_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.glo_obstypelist[i].PadRight(3));
                }
                if (header.glo_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    for (; i < Math.Min(26, header.glo_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.glo_obstypelist[i].PadRight(3));
                    }
                    if (header.glo_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.glo_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.glo_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.glo_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.glo_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.glo_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }

            //            C   21 C2I L2I D2I S2I C7I L7I D7I S7I C6I L6I D6I S6I SYS / # / OBS TYPES   
            //            C   19 C1P L1P D1P S1P C5P L5P D5P S5P C7N L7N D7N S7N C6N L6N D6N S6N SYS / # / OBS TYPES   
            if (header.cmp_obstypelist.Count > 0)
            {
                // In this method the C block comes before the E block, which is the reverse of the
                // order in WriteHeader304.
                sw.Write("C".PadRight(3)); //C
                sw.Write(header.cmp_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.cmp_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                }
                if (header.cmp_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    for (; i < Math.Min(26, header.cmp_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                    }
                    if (header.cmp_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.cmp_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.cmp_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.cmp_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.cmp_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.cmp_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }


            //            E   30 C1E L1E D1E S1E C6E L6E D6E S6E C7E L7E D7E S7E C8E L8E D8E S8E SYS / # / OBS TYPES   
            //            E   24 C1C L1C D1C S1C C5Q L5Q D5Q S5Q C7Q L7Q D7Q S7Q C6C L6C D6C S6C SYS / # / OBS TYPES
            if (header.geo_obstypelist.Count > 0)
            {
                // Galileo types from geo_obstypelist follow the BeiDou block here and use the same
                // wrapping rules.
                sw.Write("E".PadRight(3));
                sw.Write(header.geo_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.geo_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.geo_obstypelist[i].PadRight(3));
                }
                if (header.geo_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    for (; i < Math.Min(26, header.geo_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.geo_obstypelist[i].PadRight(3));
                    }
                    if (header.geo_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.geo_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.geo_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.geo_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.geo_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.geo_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }
            //            J   29 C1C L1C D1C S1C C2L L2L D2L S2L C5Q L5Q D5Q S5Q C1L L1L D1L S1L SYS / # / OBS TYPES    
            //            J   11 C1C L1C D1C S1C C2L L2L D2L S2L C5Q L5Q D5Q S5Q SYS / # / OBS TYPES   
            if (header.qzs_obstypelist.Count > 0)
            {
                // QZSS is the last block in both methods.
                sw.Write("J".PadRight(3));
                sw.Write(header.qzs_obstypelist.Count.ToString().PadLeft(3));
                int i = 0;
                for (; i < Math.Min(13, header.qzs_obstypelist.Count); i++)
                {
                    sw.Write(" " + header.qzs_obstypelist[i].PadRight(3));
                }
                if (header.qzs_obstypelist.Count > 13)
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write(String.Empty.PadLeft(6));
                    for (; i < Math.Min(26, header.qzs_obstypelist.Count); i++)
                    {
                        sw.Write(" " + header.qzs_obstypelist[i].PadRight(3));
                    }
                    if (header.qzs_obstypelist.Count > 26)
                    {
                        sw.WriteLine("  SYS / # / OBS TYPES ");
                        sw.Write(String.Empty.PadLeft(6));
                        for (; i < header.qzs_obstypelist.Count; i++)
                        {
                            sw.Write(" " + header.qzs_obstypelist[i].PadRight(3));
                        }
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.qzs_obstypelist.Count - 26) * 4) + "SYS / # / OBS TYPES ");
                    }
                    else
                    {
                        sw.WriteLine(String.Empty.PadLeft(54 - (header.qzs_obstypelist.Count - 13) * 4) + "SYS / # / OBS TYPES ");
                    }
                }
                else
                {
                    sw.WriteLine(String.Empty.PadLeft(54 - header.qzs_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }


            // The interval, time and clock records follow the observation types with the same
            // column layout as in WriteHeader304.
            sw.Write(header.dataInterval.ToString("#0.000", CultureInfo.InvariantCulture).PadLeft(10));// 1-10: F10.3    Interval
            sw.Write(String.Empty.PadLeft(50));
            sw.WriteLine("INTERVAL            ");

            //            2015    80    25     6    58   27.0000000     GPS         TIME OF FIRST OBS   
            string str;
            // The first observation time comes from ft.datetime; this method never reads
            // header.timeOfFirstObs.
            str = String.Format(CultureInfo.InvariantCulture, "{0,6}{1,6}{2,6}{3,6}{4,6}{5,13:F7}     ",
    ft.datetime.Year, ft.datetime.Month, ft.datetime.Day,
    ft.datetime.Hour, ft.datetime.Minute, ft.datetime.Second + ft.datetime.Millisecond / 1000.0);

            str += header.timetype + String.Empty.PadLeft(9) + "TIME OF FIRST OBS   ";
            sw.Write(str);
            sw.WriteLine();

            //
            //2015    80    25     8    17   53.0000000     GPS         TIME OF LAST OBS    
            str = String.Format(CultureInfo.InvariantCulture, "{0,6}{1,6}{2,6}{3,6}{4,6}{5,13:F7}     ",
    endtime.datetime.Year, endtime.datetime.Month, endtime.datetime.Day, 
    endtime.datetime.Hour, endtime.datetime.Minute, endtime.datetime.Second + endtime.datetime.Millisecond / 1000.0);

            // The last observation record uses the same 48-column layout built from
            // endtime.datetime, then the time system and nine blanks. The method never compares
            // endtime with ft, so the caller must pass them in the right order.
            str += header.timetype + String.Empty.PadLeft(9) + "TIME OF LAST OBS    ";
            sw.Write(str);
            sw.WriteLine();


            // rcvClockOffs is written as given, right-aligned in 6 columns.
            sw.Write(header.rcvClockOffs.PadLeft(6));// 4-6: A
            //	    4-15/18-60: 12X	blank
            sw.Write(String.Empty.PadLeft(54));
            sw.WriteLine("RCV CLOCK OFFS APPL ");

            // A header with zero leap seconds gets no LEAP SECONDS record at all.
            if (header.leapSeconds != 0.0)
            {
                sw.Write(header.leapSeconds.ToString().PadLeft(6));
                sw.Write(String.Empty.PadLeft(54));
                sw.WriteLine("LEAP SECONDS        ");
            }
            // The header ends here; the caller writes the epoch records next on the same writer.
            sw.Write(String.Empty.PadLeft(60));
            sw.WriteLine("END OF HEADER       ");
        } //WriteHeader
    }
}
