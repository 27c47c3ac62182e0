using System;
using System.Collections.Generic;
using System.IO;
using GPSData;
using PostProcess;
using PostProcess.Decoders;

namespace Code
{
    /// <summary>
    /// Writes an observation file's epochs and ephemerides as RINEX 3.02 files through the Rinex301
    /// writers, and holds the writers' settings: the time window and the optional types.
    /// </summary>
    public static class RinexBuilder
    {
        public static DateTime StartTime = DateTime.MinValue;
        public static DateTime EndTime = DateTime.MaxValue;
        public static bool IsWriteSNR = true;
        public static bool IsWriteDOP = true;

        /// <summary>
        /// The observation types the 3.02 epoch writer (Rinex301.WriteOneEpochData) fills, per system:
        /// type/channel field/value field where the epochs carry tracking codes, code/value field
        /// where they do not.
        /// </summary>
        private static readonly string[] TypesByChannel =
        {
            "C1/Ch1/C1 C1/Ch1A/P1 C2/Ch2/P2 C2/Ch2A/C2A C5/Ch5/P5 C5/Ch5A/P5A L1/Ch1/L1 L1/Ch1A/L1A L2/Ch2/L2 L2/Ch2A/L2A L5/Ch5/L5 L5/Ch5A/L5A " +
            "D1/Ch1/D1 D1/Ch1A/D1A D2/Ch2/D2 D2/Ch2A/D2A D5/Ch5/D5 D5/Ch5A/D5A S1/Ch1/S1 S1/Ch1A/S1A S2/Ch2/S2 S2/Ch2A/S2A S5/Ch5/S5 S5/Ch5A/S5A",
            "C1/Ch1/C1 C1/Ch1A/P1 C2/Ch2/P2 C2/Ch2A/C2A C3/Ch5/P5 C3/Ch5A/P5A L1/Ch1/L1 L1/Ch1A/L1A L2/Ch2/L2 L2/Ch2A/L2A L3/Ch5/L5 L3/Ch5A/L5A " +
            "D1/Ch1/D1 D1/Ch1A/D1A D2/Ch2/D2 D2/Ch2A/D2A D3/Ch5/D5 D3/Ch5A/D5A S1/Ch1/S1 S1/Ch1A/S1A S2/Ch2/S2 S2/Ch2A/S2A S3/Ch5/S5 S3/Ch5A/S5A",
            "C1/Ch1/C1 C1/Ch1A/P1 C7/Ch2/P2 C7/Ch2A/C2A C6/Ch5/P5 C6/Ch5A/P5A L1/Ch1/L1 L1/Ch1A/L1A L7/Ch2/L2 L7/Ch2A/L2A L6/Ch5/L5 L6/Ch5A/L5A " +
            "D1/Ch1/D1 D1/Ch1A/D1A D7/Ch2/D2 D7/Ch2A/D2A D6/Ch5/D5 D6/Ch5A/D5A S1/Ch1/S1 S1/Ch1A/S1A S7/Ch2/S2 S7/Ch2A/S2A S6/Ch5/S5 S6/Ch5A/S5A",
            "C1/Ch1/C1 L1/Ch1/L1 D1/Ch1/D1 S1/Ch1/S1 C5/Ch5/C5 L5/Ch5/L5 D5/Ch5/D5 S5/Ch5/S5 C6/Ch6/C6 L6/Ch6/L6 D6/Ch6/D6 S6/Ch6/S6 " +
            "C7/Ch7/C7 L7/Ch7/L7 D7/Ch7/D7 S7/Ch7/S7 C8/Ch8/C8 L8/Ch8/L8 D8/Ch8/D8 S8/Ch8/S8"
        };
        private static readonly string[] FixedTypes =
        {
            "C1C/C1 L1C/L1 S1C/S1 D1C/D1 C1P/P1 L2P/L2 C2P/P2 S2P/S2 D2P/D2 L5I/L5 C5I/P5 D5I/D5 S5I/S5",
            "C1C/C1 L1C/L1 S1C/S1 D1C/D1 C1P/P1 L2P/L2 C2P/P2 S2P/S2 D2P/D2",
            "C1I/C1 L1I/L1 S1I/S1 D1I/D1 L7I/L2 C7I/P2 S7I/S2 D7I/D2 C6I/P5 L6I/L5 S6I/S5 D6I/D5",
            "C1X/C1 L1X/L1 S1X/S1 D1X/D1 L5X/L5 C5X/C5 S5X/S5 D5X/D5 L6X/L6 S6X/S6 D6X/D6 C7X/C7 L7X/L7 S7X/S7 D7X/D7 C8X/C8 L8X/L8 S8X/S8 D8X/D8"
        };

        /// <summary>
        /// Writes the epochs of obs as a RINEX 3.02 observation file, and the ephemerides as a
        /// navigation file, into the folder outPath, named by the RINEX 3 long-name rules.
        /// </summary>
        public static void Convert2RinexFile(ObsFile obs, EpochObserv[] data, NavData[] gps, GLONav[] glo, CMPNav[] cmp, GALNav[] gal, string outPath)
        {
            ObsFileHeader oh = obs.OFileHeader;
            RinexHeader header = new RinexHeader();
            header.rinexFileType = "OBSERVATION DATA";
            header.markerName = oh.MarkerName;
            header.markerNumber = oh.MarkerNumber;
            header.observer = oh.observer;
            header.agency = oh.agency;
            header.receiverNumber = oh.RoverID;
            header.receiverType = oh.rover.ReceiverType;
            header.antennaType = oh.ant.TYPE;
            header.approxPosX = oh.ApproxPos.x;
            header.approxPosY = oh.ApproxPos.y;
            header.approxPosZ = oh.ApproxPos.z;
            header.deltaH = oh.trueAntiHeight;
            header.deltaE = oh.deltaE;
            header.deltaN = oh.deltaN;
            header.dataInterval = oh.Internal;
            header.leapSeconds = oh.UTCLeap;
            header.timeOfFirstObs = oh.startTime.datetime;
            header.timeOfLastObs = oh.endTime.datetime;
            header.MarkWhichObs(data);
            List<string>[] lists = { header.gps_obstypelist, header.glo_obstypelist, header.cmp_obstypelist, header.geo_obstypelist, header.qzs_obstypelist };
            bool[] withChannels = { header.ishaveGPSch, header.ishaveGLOch, header.ishaveCMPch, header.ishaveGALch, header.ishaveQZSch };
            foreach (EpochObserv e in data)
            {
                object[][] sats = { e.Gps.GpsObsevN, e.Glo.GlonassObsevN, e.Cmp.CmpObsevN, e.Gal.GALObsevN, e.QZS.GpsObsevN };
                int[] counts = { e.Gps.obsnum, e.Glo.obsnum, e.Cmp.obsnum, e.Gal.obsnum, e.QZS.obsnum };
                for (int sys = 0; sys < 5; sys++)
                {
                    if (counts[sys] > 0) header.UsedSys[sys] = 1;
                    for (int i = 0; i < counts[sys]; i++)
                        AddTypes(header, lists[sys], sats[sys][i], withChannels[sys] ? TypesByChannel[sys == 4 ? 0 : sys] : FixedTypes[sys == 4 ? 0 : sys], withChannels[sys]);
                }
            }
            Rinex301.UsedSys_Act = (int[])header.UsedSys.Clone();
            Rinex301.SaveRinexOfile3x(Path.Combine(outPath, RinexStandardFileName.getObservationFileName(header, data)), data, header);

            NFileHeader ion = new NFileHeader();
            ion.A0 = oh.IonoAlpha[0]; ion.A1 = oh.IonoAlpha[1]; ion.A2 = oh.IonoAlpha[2]; ion.A3 = oh.IonoAlpha[3];
            ion.B0 = oh.IonoBeta[0]; ion.B1 = oh.IonoBeta[1]; ion.B2 = oh.IonoBeta[2]; ion.B3 = oh.IonoBeta[3];
            ion.UTC_A0 = oh.UTC_A0; ion.UTC_A1 = oh.UTC_A1; ion.UTC_T = oh.UTC_T; ion.UTC_W = oh.UTC_W;
            ion.LeapSeconds = oh.UTCLeap;
            Rinex301.UsedSys_Act = new int[] { 1, 1, 1, 1, 0 };
            Rinex301.SaveRinexNfile3x(header.rinexVersion, Path.Combine(outPath, RinexStandardFileName.getNavigationFileName(header, data)),
                gps, glo, cmp, gal, null, ion, header);
        }

        /// <summary>Adds to list the observation codes of one satellite's non-zero values.</summary>
        private static void AddTypes(RinexHeader header, List<string> list, object sat, string table, bool withChannels)
        {
            Type t = sat.GetType();
            foreach (string entry in table.Split(' '))
            {
                string[] p = entry.Split('/');
                if ((double)t.GetField(p[p.Length - 1]).GetValue(sat) == 0) continue;
                string code = p[0];
                if (withChannels)
                {
                    Channel ch = (Channel)t.GetField(p[1]).GetValue(sat);
                    if (ch == Channel.None) continue;
                    code = header.GetObsCode(p[0], ch);
                }
                if (!list.Contains(code)) list.Add(code);
            }
        }
    }
}
