/*
 * Reads a RINEX 3 observation file into a header object and a list of per-epoch observations, and
 * provides small helpers for observation-type lists and BeiDou signal codes. Load_OFile first
 * walks the header records by the label found from column 60 onward. It fills the header fields
 * and one observation-type list per satellite system. It then walks the epoch records, turning
 * each satellite line into a value array whose index matches that system's type list, and passes
 * both to the Get*Obs helpers. New-site event records append entries to header.listinfo, and later
 * epochs update that entry's count and time span. The static ConvertStepMsg event is kept with
 * lock-free add and remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using System.Threading;
using GPSData;
using System.Windows.Forms;

namespace Code
{
    public partial class Rinex301
    {

        /// <summary>
        /// Backing delegate for ConvertStepMsg; it holds every subscribed handler combined into one
        /// delegate and is null while there are none.
        /// </summary>
        private static ConStepEvent m_ConvertStepMsg;
        public static event ConStepEvent ConvertStepMsg
        {
            // Reads the current delegate, builds the combined one, and lets CompareExchange
            // install it only if the field still holds the value that was read. If another thread
            // changed it in between, the newer value is returned and the loop retries with it, so
            // concurrent subscriptions are not lost.
            add
            {
                ConStepEvent stepEvent;
                ConStepEvent convertStepMsg = m_ConvertStepMsg;
                do
                {
                    stepEvent = convertStepMsg;
                    ConStepEvent value2 = (ConStepEvent)Delegate.Combine(stepEvent, value);
                    convertStepMsg = Interlocked.CompareExchange<ConStepEvent>(ref m_ConvertStepMsg, value2, stepEvent);
                }
                while ((object)convertStepMsg != (object)stepEvent);
            }
            // Same retry loop as add, but with Delegate.Remove; removing a handler that was never
            // added leaves the delegate unchanged.
            remove
            {
                ConStepEvent stepEvent;
                ConStepEvent convertStepMsg = m_ConvertStepMsg;
                do
                {
                    stepEvent = convertStepMsg;
                    ConStepEvent value2 = (ConStepEvent)Delegate.Remove(stepEvent, value);
                    convertStepMsg = Interlocked.CompareExchange<ConStepEvent>(ref m_ConvertStepMsg, value2, stepEvent);
                }
                while ((object)convertStepMsg != (object)stepEvent);
            }
           
        }

        /// <summary>
        /// Truncates x / y toward zero and returns the absolute leftover. For x = 7.5 and y = 2, n
        /// is 3 and the result is 1.5. For x = -7.5, n is -3 and the result is again 1.5, so the
        /// sign of x is dropped and the result is never negative.
        /// </summary>
        public static double imple_fmod(double x, double y)
        {
            int n;
            double rem = 0;
            n = (int)(x / y);
            rem = Math.Abs(x - n * y);
            return rem;
        }
        /// <summary>
        /// Fills header and listObserv from the file at FILESTRING. header.listinfo is replaced
        /// with a new list and listObserv is cleared before any epoch is added, so earlier contents
        /// never survive a call. Returns false only when the first line lacks the version label.
        /// </summary>
        public static bool Load_OFile(string FILESTRING, List<EpochObserv> listObserv, ref RinexHeader header)
        {

            // The reader is closed on each return path below, including the exception path.
            StreamReader sr = new StreamReader(FILESTRING);
            string strbuf = "",label="",strbuf2="";
            GPStime gps_atime = new GPStime();
            header.listinfo = new List<OneKinematic>();
            int satecount = 0;
           int i = 0,j=0;
            char dataheader;
           
            try
            {
                //No.1 read observation header
                strbuf = sr.ReadLine();
                // The first line must carry its label in columns 60-79; the version, file type and
                // satellite system are taken from the fixed 20-column fields before it.
                if (null != strbuf && strbuf.Substring(60, 20).Trim().Equals("RINEX VERSION / TYPE"))
                {
                    header.rinexVersion = strbuf.Substring(0, 9).Trim();
                    header.rinexFileType = strbuf.Substring(20, 20);
                    header.defaultSatelliteSystem = strbuf.Substring(40, 20);
                }
                else
                {

                    sr.Close();

                    return false;
                }

                // A line of 60 characters or fewer has no label, so label stays empty and the
                // header loop below does not run.
                strbuf = sr.ReadLine();
                if (strbuf.Length > 60)
                {
                    label = strbuf.Substring(60, strbuf.Length - 60).Trim();
                }
                // Each pass handles the current line and then reads the next one at the bottom of
                // the loop. Header parsing stops at END OF HEADER or at the first line without a
                // label.
                while (label != "" && label != "END OF HEADER")
                {
                    switch (label)
                    {
                        case "PGM / RUN BY / DATE":
                            header.nameOfPGM = strbuf.Substring(0, 20).Trim();
                            header.nameOfAgency = strbuf.Substring(20, 20).Trim();
                            break;
                        case "MARKER NAME":

                            header.markerName = strbuf.Substring(0, 60).Trim();
                            break;
                        case "MARKER NUMBER":
                            header.markerNumber = strbuf.Substring(0, 20).Trim();

                            break;
                        case "OBSERVER / AGENCY":
                            header.observer = strbuf.Substring(0, 20).Trim();
                           header.agency = strbuf.Substring(20, 40).Trim();

                            break;
                        case "REC # / TYPE / VERS":
                            header.receiverNumber = strbuf.Substring(0, 20).Trim();
                            header.receiverType = strbuf.Substring(20, 20).Trim();
                            header.receiverVersion = strbuf.Substring(40, 20).Trim();

                            break;
                        case "ANT # / TYPE":
                            header.antennaNumber = strbuf.Substring(0, 20).Trim();
                            header.antennaType = strbuf.Substring(20, 20).Trim();
                            break;
                        case "APPROX POSITION XYZ":
                            header.approxPosX = Convert.ToDouble(strbuf.Substring(0, 14).Trim(), CultureInfo.InvariantCulture);
                            header.approxPosY = Convert.ToDouble(strbuf.Substring(14, 14).Trim(), CultureInfo.InvariantCulture);
                            header.approxPosZ = Convert.ToDouble(strbuf.Substring(28, 14).Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "ANTENNA: DELTA H/E/N":
                            header.deltaH = Convert.ToDouble(strbuf.Substring(0, 14).Trim(), CultureInfo.InvariantCulture);
                            header.deltaE = Convert.ToDouble(strbuf.Substring(14, 14).Trim(), CultureInfo.InvariantCulture);
                            header.deltaN = Convert.ToDouble(strbuf.Substring(28, 14).Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "SYS / # / OBS TYPES":
                            // Column 0 holds the system letter and columns 3-5 hold the number of
                            // observation types. The types themselves sit in 4-character slots
                            // starting at column 6.
                            dataheader = strbuf[0];
                            int num = Convert.ToInt32(strbuf.Substring(3, 3).Trim());
                            switch (dataheader)
                            {
                                case 'G':
                                    header.gps_obstypelist = new List<string>();
                                    // One line holds at most 13 type codes; larger counts continue
                                    // on exactly one following line in this parser.
                                    if (num <= 13)
                                    {
                                        for (i = 0; i < num; i++)
                                        {
                                            header.gps_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                        }

                                    }
                                    else
                                    {
                                        for (i = 0; i < 13; i++)
                                        {
                                            header.gps_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                        }
                                        // Consumes the continuation line so the next pass of the
                                        // header loop sees the record after it. For num = 15,
                                        // codes 0-12 come from columns 6, 10 … 54 of the first
                                        // line, and codes 13 and 14 come from columns 6 and 10 of
                                        // this one (4*i - 52 + 6).
                                        strbuf = sr.ReadLine();
                                        for (i = 13; i < num; i++)
                                        {
                                            header.gps_obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                                        }
                                    }
                                    break;
                                case 'R':
                                        header.glo_obstypelist = new List<string>();
                                        if (num <= 13)
                                        {
                                            for (i = 0; i < num; i++)
                                            {
                                                header.glo_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                            }

                                        }
                                        else
                                        {
                                            for (i = 0; i < 13; i++)
                                            {
                                                header.glo_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                            }
                                            strbuf = sr.ReadLine();
                                            for (i = 13; i < num; i++)
                                            {
                                                header.glo_obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                                            }
                                        }
                                    break;
                                case 'E':
                                        // Galileo (E) types are stored in geo_obstypelist, which
                                        // the E case of the epoch parser reads back.
                                        header.geo_obstypelist = new List<string>();
                                        if (num <= 13)
                                        {
                                            for (i = 0; i < num; i++)
                                            {
                                                header.geo_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                            }

                                        }
                                        else
                                        {
                                            for (i = 0; i < 13; i++)
                                            {
                                                header.geo_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                            }
                                            strbuf = sr.ReadLine();
                                            for (i = 13; i < num; i++)
                                            {
                                                header.geo_obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                                            }
                                        }
                                    break;
                                case 'S':
                                        header.sbas_obstypelist = new List<string>();
                                        if (num <= 13)
                                        {
                                            for (i = 0; i < num; i++)
                                            {
                                                header.sbas_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                            }

                                        }
                                        else
                                        {
                                            for (i = 0; i < 13; i++)
                                            {
                                                header.sbas_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                            }
                                            strbuf = sr.ReadLine();
                                            for (i = 13; i < num; i++)
                                            {
                                                header.sbas_obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                                            }
                                        }
                                    break;
                                case 'C':
                                    // Three fixed BeiDou code sequences are rewritten before the
                                    // split. Each replacement has the same length as the text it
                                    // replaces, so the 4-character slot offsets stay valid. The
                                    // digits 2, 7 and 6 put into the codes match what
                                    // getHGOCmpFreq returns for B1I, B2I and B3I.
                                    if (strbuf.Contains("C1C C7C C6I L1C L7C L6I S1C S7C S6I"))
                                    {
                                        strbuf = strbuf.Replace("C1C C7C C6I L1C L7C L6I S1C S7C S6I", "C2I C7I C6I L2I L7I L6I S2I S7I S6I");
                                    }
                                    else if (strbuf.Contains("C1C C7C L1C L7C S1C S7C"))
                                    {
                                        strbuf = strbuf.Replace("C1C C7C L1C L7C S1C S7C", "C1I C7I L1I L7I S1I S7I");
                                    }
                                    else if (strbuf.Contains("C1I L1I D1I S1I C2I L2I D2I S2I C3I L3I D3I S3I"))
                                    {
                                        strbuf = strbuf.Replace("C1I L1I D1I S1I C2I L2I D2I S2I C3I L3I D3I S3I",
                                            "C2I L2I D2I S2I C7I L7I D7I S7I C6I L6I D6I S6I");
                                    }
                                    header.cmp_obstypelist = new List<string>();
                                    if (num <= 13)
                                    {
                                        for (i = 0; i < num; i++)
                                        {
                                            header.cmp_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                        }

                                    }
                                    else
                                    {
                                        for (i = 0; i < 13; i++)
                                        {
                                            header.cmp_obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                                        }
                                        strbuf = sr.ReadLine();
                                        for (i = 13; i < num; i++)
                                        {
                                            header.cmp_obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                                        }
                                    }
                                    
                                    break;
                                // Types of other systems are not stored. A continuation line is
                                // still consumed when there are more than 13 types, so it is not
                                // mistaken for the next header record.
                                default:
                                    if (num <= 13)
                                    {
                                        break;

                                    }
                                    else
                                    {
                                        strbuf = sr.ReadLine();
                                    }
                                    break;
                            }
                            break;
                        case "INTERVAL":
                            header.dataInterval = Convert.ToDouble(strbuf.Substring(0, 10).Trim(), CultureInfo.InvariantCulture);
                            break;
                        case "TIME OF FIRST OBS":
                            if (StrToGPStime(strbuf.Substring(0, 43).Trim(), ref gps_atime))
                            {
                                header.timeOfFirstObs = gps_atime.datetime;
                            }
                            // Columns 48-50 give the time-system tag of the first-observation
                            // time; it is kept even when the time itself fails to parse.
                            header.timetype = strbuf.Substring(48, 3);
                            break;
                        case "TIME OF LAST OBS":
                            if (StrToGPStime(strbuf.Substring(0, 43).Trim(), ref gps_atime))
                                header.timeOfLastObs = gps_atime.datetime;
                            break;
                        case "LEAP SECONDS":
                             // Columns 0-5 of the line hold the leap-second count. Later lines use
                             // it to compute the GLONASS tk of each epoch and to shift the site
                             // segment times.
                             TryParse(strbuf.Substring(0, 6), out header.leapSeconds);
                            break;
                        default:
                            break;
                    }

                    // Reads the next header line and derives its label the same way as before the
                    // loop; a short line yields an empty label and ends the header.
                    strbuf = sr.ReadLine();
                    if (strbuf.Length > 60)
                    {
                        label = strbuf.Substring(60, strbuf.Length - 60).Trim();
                    }
                    else
                    {
                        label = "";
                    }
                }
                // The per-system lists are created once and cleared for each epoch. Each epoch
                // stores them as fresh arrays through ToArray, so clearing does not touch stored
                // epochs.
                listObserv.Clear();
                List<GpsObsev> gpslist = new List<GpsObsev>();
                List<GlonassObsev> glolist = new List<GlonassObsev>();
                List<CmpObsev> cmplist = new List<CmpObsev>();
                List<GALObsev> gallist = new List<GALObsev>();
                // flag is -1 before any site event, 1 while epochs belong to the latest listinfo
                // entry, and 0 after a flag-2 event stops that counting. epflag holds the current
                // epoch record's own flag.
                int flag = -1,epflag=-1;
                string markname = "";
                // These values are declared outside the epoch loop. A later site event that lacks
                // one of the records keeps the value from the previous event.
                double dnH = 0, dnN = 0, deE = 0;
                double approxposX = 0, approxposY = 0, approxposZ = 0;
                
                while (sr.EndOfStream==false)
                {
                    strbuf = sr.ReadLine();
                    // Only epoch header lines (starting with '>' and at least 30 characters long)
                    // are handled here. Satellite lines of epochs that are not parsed below, and
                    // any other stray lines, fall through this check and are skipped.
                    if (strbuf == "" || strbuf.Length < 30 || strbuf[0] != '>')
                    {
                        continue;
                    }
                    else
                    {
                        // Puts a space after '>' when it is missing, so the fixed columns used
                        // below (flag at 31, count at 32-34) line up.
                        if(strbuf[1] != ' ')
                        {
                            strbuf = strbuf.Insert(1, " ");
                        }
                        EpochObserv epochobsev = new EpochObserv();
                        gpslist.Clear();
                        glolist.Clear();
                        cmplist.Clear();
                        gallist.Clear();
                       // Epoch flag at column 31 and record count at columns 32-34; for event
                       // flags the count is the number of special records that follow.
                       epflag = int.Parse(strbuf.Substring(31, 1).Trim());
                        satecount = int.Parse(strbuf.Substring(32, 3).Trim());
                        // Flag 4 carries header-type comment records; they are read and discarded.
                        if (epflag == 4)
                        {
                            for (int ii = 0; ii < satecount; ii++)
                            {
                                label = sr.ReadLine();
                            }
                        }
                        if (epflag == 3)
                        {
                            // Flag 3 starts a new site. Its records are scanned for marker name,
                            // approximate position and antenna offset, and one OneKinematic entry
                            // is appended for the segment that follows.
                            OneKinematic myKine = new OneKinematic();
                            for (int ii = 0; ii < satecount; ii++)
                            {
                                label = sr.ReadLine();
                                if (label.IndexOf("MARKER NAME") != -1)
                                {
                                    markname = label.Substring(0, 60).Trim();
                                }
                                else if (label.IndexOf("APPROX POSITION XYZ") != -1)
                                {
                                    // The position record is split on spaces and its first three
                                    // tokens are taken as X, Y and Z.
                                    string[] temp = label.Split(new char [1]{' '}, StringSplitOptions.RemoveEmptyEntries);
                                     TryParse(temp[0], out approxposX);
                                     TryParse(temp[1], out approxposY);
                                     TryParse(temp[2], out approxposZ);
                                }
                                else if (label.IndexOf("ANTENNA: DELTA H/E/N") != -1)
                                {
                                    // Tokens come in H, E, N order, so the second one goes to deE
                                    // and the third to dnN.
                                    string[] temp = label.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                                    TryParse(temp[0], out dnH);
                                    TryParse(temp[1], out deE);
                                    TryParse(temp[2],out dnN);
                                }
                            }
                            myKine.markername = markname;
                            myKine.deltaH = dnH;
                            myKine.deltaE = deE;
                            myKine.deltaN = dnN;
                            myKine.anttype = 0;
                            myKine.X = approxposX;
                            myKine.Y = approxposY;
                            myKine.Z = approxposZ;
                            header.listinfo.Add(myKine);
                            // From here on, each flag-0 epoch is counted into the entry just
                            // added.
                            flag = 1;
                        }
                        else if (epflag == 2)
                        {
                            // Flag 2 records are skipped, and segment counting stops until the
                            // next flag-3 event.
                            for (int ii = 0; ii < satecount; ii++)
                            {
                                sr.ReadLine();
                            }
                            flag = 0;
                        }
                        else if(epflag==0)
                        {
                            // After the inserted space, columns 1-28 hold the epoch date and time.
                            // If they do not parse, the epoch is dropped without reading its
                            // satellite lines; those lines are then skipped by the '>' check
                            // above. Flags 1, 5 and 6 take no branch here and are skipped the same
                            // way.
                            if (StrToGPStime(strbuf.Substring(1, 28).Trim(), ref gps_atime))
                            {
                                epochobsev.EpochTime = gps_atime.Clone();
                                for (j = 0; j < satecount; j++)
                                {
                                    strbuf = sr.ReadLine();
                                    // Column 0 is the system letter; D, F and S lines are read and
                                    // ignored, so they still count toward satecount.
                                    switch (strbuf[0])
                                    {
                                        case 'D':
                                            break;
                                        case 'F':
                                            break;
                                        case 'S':
                                            break;
                                        case 'G':
                                            GpsObsev gpstemp = new GpsObsev();
                                            double[] gaddr = new double[header.gps_obstypelist.Count];
                                            // Columns 1-2 hold the satellite number within its
                                            // system.
                                            gpstemp.Prn = short.Parse(strbuf.Substring(1, 2));
                                            for (i = 0; i < header.gps_obstypelist.Count; i++)
                                            {
                                                strbuf2 = "0";
                                                gaddr[i] = 0;
                                                // Each observable takes 16 columns starting at
                                                // column 3, and the first 14 hold the value. The
                                                // length check makes sure those 14 columns exist:
                                                // for i = 2 the slice is columns 35-48 and needs a
                                                // length of at least 49. Values past the end of a
                                                // shortened line stay 0.
                                                if (strbuf.Length >= i * 16 + 17)
                                                {
                                                    strbuf2 = strbuf.Substring(3 + 16 * i, 14);
                                                }
                                                // Strips spaces and control characters so a blank
                                                // field becomes empty and is then read as 0.
                                                strbuf2 = strbuf2.Replace(" ", "");
                                                strbuf2 = strbuf2.Replace("\r", "");
                                                strbuf2 = strbuf2.Replace("\n", "");
                                                strbuf2 = strbuf2.Replace("\t", "");
                                                if (strbuf2 == "")
                                                {
                                                    strbuf2 = "0";
                                                }
                                                gaddr[i] = double.Parse(strbuf2, CultureInfo.InvariantCulture);
                                            }

                                            // gaddr[i] is the value of gps_obstypelist[i], so the
                                            // list and array go to the helper side by side. The
                                            // helper is called once each for bands 1, 2 and 5.
                                            GetGPSObs("1", header.gps_obstypelist, gaddr, ref gpstemp);
                                            GetGPSObs("2", header.gps_obstypelist, gaddr, ref gpstemp);

                                            GetGPSObs("5", header.gps_obstypelist, gaddr, ref gpstemp);
                                            gpslist.Add(gpstemp);

                                            break;
                                        case 'R':
                                         
                                            GlonassObsev glotemp = new GlonassObsev();
                                            double[] raddr = new double[header.glo_obstypelist.Count];
                                            glotemp.Prn = short.Parse(strbuf.Substring(1, 2));
                                            for (i = 0; i < header.glo_obstypelist.Count; i++)
                                            {
                                                strbuf2 = "0";
                                                raddr[i] = 0;
                                                if (strbuf.Length >= i * 16 + 17)
                                                {
                                                    strbuf2 = strbuf.Substring(3 + 16 * i, 14);
                                                }
                                                strbuf2 = strbuf2.Replace(" ", "");
                                                strbuf2 = strbuf2.Replace("\r", "");
                                                strbuf2 = strbuf2.Replace("\n", "");
                                                strbuf2 = strbuf2.Replace("\t", "");
                                                if (strbuf2 == "")
                                                {
                                                    strbuf2 = "0";
                                                }
                                                raddr[i] = double.Parse(strbuf2, CultureInfo.InvariantCulture);
                                            }
                                             // GLONASS values are handed over for bands 1, 2 and
                                             // 3, using glo_obstypelist for positions.
                                             GetGLOObs("1", header.glo_obstypelist, raddr, ref glotemp);
                                            GetGLOObs("2", header.glo_obstypelist, raddr, ref glotemp);
                                            GetGLOObs("3", header.glo_obstypelist, raddr, ref glotemp);
                                            glolist.Add(glotemp);
                                            break;
                                        case 'E':
                                            GALObsev galtemp = new GALObsev();
                                            double[] eaddr = new double[header.geo_obstypelist.Count];
                                            galtemp.Prn = short.Parse(strbuf.Substring(1, 2));
                                            for (i = 0; i < header.geo_obstypelist.Count; i++)
                                            {
                                                strbuf2 = "0";
                                                eaddr[i] = 0;
                                                if (strbuf.Length >= i * 16 + 17)
                                                {
                                                    strbuf2 = strbuf.Substring(3 + 16 * i, 14);
                                                }
                                                strbuf2 = strbuf2.Replace(" ", "");
                                                strbuf2 = strbuf2.Replace("\r", "");
                                                strbuf2 = strbuf2.Replace("\n", "");
                                                strbuf2 = strbuf2.Replace("\t", "");
                                                if (strbuf2 == "")
                                                {
                                                    strbuf2 = "0";
                                                }
                                                eaddr[i] = double.Parse(strbuf2, CultureInfo.InvariantCulture);
                                            }
                                            // Galileo values are handed over for bands 1, 5, 7 and
                                            // 8, using the E type list stored in geo_obstypelist.
                                            GetGALObs("1", header.geo_obstypelist, eaddr, ref galtemp);
                                            GetGALObs("5", header.geo_obstypelist, eaddr, ref galtemp);
                                            GetGALObs("7", header.geo_obstypelist, eaddr, ref galtemp);
                                            GetGALObs("8", header.geo_obstypelist, eaddr, ref galtemp);

                                            gallist.Add(galtemp);
                                            break;
                                        case 'C':
                                            CmpObsev bdstemp = new CmpObsev();
                                            double[] caddr = new double[header.cmp_obstypelist.Count];
                                            bdstemp.Prn = short.Parse(strbuf.Substring(1, 2));
                                            for (i = 0; i < header.cmp_obstypelist.Count; i++)
                                            {
                                                strbuf2 = "0";
                                                caddr[i] = 0;
                                                if (strbuf.Length >= i * 16 + 17)
                                                {
                                                    strbuf2 = strbuf.Substring(3 + 16 * i, 14);
                                                }
                                                strbuf2 = strbuf2.Replace(" ", "");
                                                strbuf2 = strbuf2.Replace("\r", "");
                                                strbuf2 = strbuf2.Replace("\n", "");
                                                strbuf2 = strbuf2.Replace("\t", "");
                                                if (strbuf2 == "")
                                                {
                                                    strbuf2 = "0";
                                                }
                                                caddr[i] = double.Parse(strbuf2, CultureInfo.InvariantCulture);
                                            }

                                            // BeiDou values are handed over for bands 1, 2 and 3
                                            // against cmp_obstypelist, which may already have been
                                            // rewritten in the header step.
                                            GetCMPObs("1", header.cmp_obstypelist, caddr, ref bdstemp);
                                            GetCMPObs("2", header.cmp_obstypelist, caddr, ref bdstemp);
                                            GetCMPObs("3", header.cmp_obstypelist, caddr, ref bdstemp);
                                            cmplist.Add(bdstemp);
                                            break;
                                        // Lines of any other system are counted toward satecount
                                        // but produce nothing; continue here only moves the loop
                                        // to the next satellite line.
                                        default:
                                            continue;

                                    }
                                }

                                // A system's block is filled only when the epoch had at least one
                                // satellite of it, so empty systems keep the defaults from the
                                // EpochObserv constructor.
                                if (gpslist.Count > 0)
                                {
                                    epochobsev.Gps.GpsObsevN = gpslist.ToArray();
                                    epochobsev.Gps.obsnum = gpslist.Count;
                                    epochobsev.Gps.Gpstime = gps_atime.Clone();
                                }
                                if (glolist.Count > 0)
                                {
                                    epochobsev.Glo.GlonassObsevN = glolist.ToArray();
                                    epochobsev.Glo.obsnum = glolist.Count;
                                    epochobsev.Glo.tk = Constant.GetTKFromGT(gps_atime, (int)header.leapSeconds);
                                }
                                if (cmplist.Count > 0)
                                {
                                    epochobsev.Cmp.CmpObsevN = cmplist.ToArray();
                                    epochobsev.Cmp.obsnum = cmplist.Count;
                                    epochobsev.Cmp.Gpstime = gps_atime.Clone();
                                }
                                if (gallist.Count > 0)
                                {
                                    epochobsev.Gal.GALObsevN = gallist.ToArray();
                                    epochobsev.Gal.obsnum = gallist.Count;
                                    epochobsev.Gal.Gpstime = gps_atime.Clone();
                                }
                               

                                // Every epoch whose time parsed is added, even one with no
                                // recognised satellites.
                                listObserv.Add(epochobsev);
                                // While a site segment is open, its first counted epoch sets
                                // starttime and every epoch moves endtime. Three epochs after a
                                // flag-3 event give epochcount 3, starttime at the first epoch and
                                // endtime at the third.
                                if (flag == 1)
                                {
                                    if (0 == header.listinfo[header.listinfo.Count - 1].epochcount)
                                    {
                                        header.listinfo[header.listinfo.Count - 1].starttime =
                                            epochobsev.EpochTime.Clone();
                                    }
                                    ++header.listinfo[header.listinfo.Count - 1].epochcount;
                                    header.listinfo[header.listinfo.Count - 1].endtime = epochobsev.EpochTime.Clone();
                                }
                            }

                           
                        }
                    }
                }
                // Only the segment bounds in listinfo are shifted by the leap seconds; the
                // EpochTime values in listObserv keep the times as read.
                for(j=0;j<header.listinfo.Count;j++)
                {
                    header.listinfo[j].starttime -= header.leapSeconds;//将各种时间由UTC转换为GPS时
                    header.listinfo[j].endtime -= header.leapSeconds;
                }
                sr.Close();

                return true;
            }
            catch (Exception)
            {

                // On any exception the reader is closed and true is still returned, with
                // listObserv and header holding whatever was filled before the failure.
                if (null != sr)
                {
                    sr.Close();
                }

                return true;
            }
        }
        /// <summary>
        /// Appends each string of Channel to ChannelList in order. Nothing is cleared and
        /// duplicates are kept; an empty array adds nothing.
        /// </summary>
        public static void FillChannelList(string[] Channel, ref List<string> ChannelList)
        {
             string tempstringList = "";
             for (int i = 0; i < Channel.Length; i++)
            {
                 tempstringList = Channel[i];
                ChannelList.Add(tempstringList);
            }
        }
        /// <summary>
        /// Appends to an existing list the num type codes of one header record. The record may span
        /// up to five lines, and each continuation line is pulled from sr, moving the shared reader
        /// forward.
        /// </summary>
        public static void getobstypelist(int num, string strbuf, StreamReader sr, ref List<string> obstypelist)
        {
            int i;
            if (num <= 13)
            {
                for (i = 0; i < num; i++)
                {
                    obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                }
            }
            else
            if (num > 13 && num <= 26)
            {
                // Each continuation line holds up to 13 codes starting at column 6. Subtracting 52
                // (13 slots × 4) per earlier line maps the running index back to that line's
                // slots.
                for (i = 0; i < 13; i++)
                {
                    obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 13; i < num; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                }
            }
            else
            if (num > 26 && num <= 39)
            {
                // For num = 30, codes 0-12 come from the first line and codes 13-25 from the
                // second. Codes 26-29 come from the third line at columns 6, 10, 14 and 18, which
                // is 4*i - 104 + 6.
                for (i = 0; i < 13; i++)
                {
                    obstypelist.Add(strbuf.Substring(6 + 4 * i, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 13; i < 26; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 26; i < num; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 104 + 6, 4).Trim());
                }
            }
            else
            if (num > 39 && num <= 52)
            {
                // Same pattern across four lines, with the fourth line offset by 156 (39 slots ×
                // 4).
                for (i = 0; i < 13; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i + 6, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 13; i < 26; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 26; i < 39; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 104 + 6, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 39; i < num; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 156 + 6, 4).Trim());
                }
            }
            else
            if (num > 52)
            {
                // Five-line case: the fifth line is offset by 208 (52 slots × 4) and supplies
                // every code from index 52 up to num.
                for (i = 0; i < 13; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i + 6, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 13; i < 26; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 52 + 6, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 26; i < 39; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 104 + 6, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 39; i < 52; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 156 + 6, 4).Trim());
                }
                strbuf = sr.ReadLine();
                for (i = 52; i < num; i++)
                {
                    obstypelist.Add(strbuf.Substring(4 * i - 208 + 6, 4).Trim());
                }
            }
        }
        /// <summary>
        /// Appends the tracking-mode letters allowed for a BeiDou signal to ChannelList. A type not
        /// listed in the switch appends nothing.
        /// </summary>
        public static void getChannelfreq(BDSObsType type, ref List<string> ChannelList)
        {
            string[] B1I = { "I", "Q", "X" };
            string[] B2I = { "I", "Q", "X" };
            string[] B3I = { "I", "Q", "X", "A" };
            string[] B1C = { "D", "P", "X", "A" };
            string[] B2a = { "D", "P", "X" };  
            switch (type)
            {
                case BDSObsType.B1I:
                    FillChannelList(B1I, ref ChannelList);
                    break;
                case BDSObsType.B2I:
                    FillChannelList(B2I, ref ChannelList);
                    break;
                case BDSObsType.B3I:
                    FillChannelList(B3I, ref ChannelList);
                    break;
                case BDSObsType.B1C:
                    FillChannelList(B1C, ref ChannelList);
                    break;
                case BDSObsType.B2a:
                    FillChannelList(B2a, ref ChannelList);
                    break;
            }
        }
        /// <summary>
        /// Maps a BeiDou signal to its band digit: 2 for B1I, 7 for B2I, 6 for B3I, 1 for B1C and 5
        /// for B2a. Any other value returns -1.
        /// </summary>
        public static int getHGOCmpFreq(BDSObsType type)
        {
            int freq=-1;
            switch (type)
            {
                case BDSObsType.B1I:
                    freq=2;
                    break;
                case BDSObsType.B2I:
                    freq = 7;
                    break;
                case BDSObsType.B3I:
                    freq =6;
                    break;
                case BDSObsType.B1C:
                    freq=1;
                    break;
                case BDSObsType.B2a:
                    freq=5;
                    break;
            }
            return freq;
        }
    }
}
