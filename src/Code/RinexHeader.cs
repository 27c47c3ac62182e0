using System;
using System.Collections.Generic;
using GPSData;

namespace Code
{
    /// <summary>
    /// The header of a RINEX observation file as the readers fill it and the writers print it,
    /// with the observation types found in the epochs.
    /// </summary>
    public class RinexHeader
    {
        public string rinexVersion = "3.02";
        public string rinexFileType = "O";
        public string defaultSatelliteSystem = "M";
        public string timetype = "GPS";
        /// <summary>Used systems as flags: GPS, GLONASS, BDS, Galileo, QZSS.</summary>
        public int[] UsedSys = new int[5];
        public int CommentType;

        public string nameOfPGM = "", nameOfAgency = "";
        public string markerName = "", markerNumber = "", observer = "", agency = "";
        public string receiverNumber = "", receiverType = "", receiverVersion = "";
        public string antennaNumber = "", antennaType = "";
        public double approxPosX, approxPosY, approxPosZ;
        public double deltaH, deltaE, deltaN;
        public double dataInterval;
        public double leapSeconds;
        public string rcvClockOffs = "0";
        public DateTime timeOfFirstObs, timeOfLastObs;

        public List<string> gps_obstypelist = new List<string>();
        public List<string> glo_obstypelist = new List<string>();
        public List<string> cmp_obstypelist = new List<string>();
        public List<string> geo_obstypelist = new List<string>();
        public List<string> qzs_obstypelist = new List<string>();
        public List<string> sbas_obstypelist = new List<string>();

        /// <summary>Set to 1 for each RINEX 2 observation type the header lists.</summary>
        public int start_C1, start_C2, start_C7, start_C8, start_P1, start_P2, start_P5;
        public int start_L1, start_L2, start_L5, start_L7, start_L8;
        public int start_D1, start_D2, start_D5, start_D7, start_D8;
        public int start_S1, start_S2, start_S5, start_S7, start_S8;

        /// <summary>Whether the epochs of each system carry tracking codes (Ch*) the writers use.</summary>
        public bool ishaveGPSch, ishaveGLOch, ishaveCMPch, ishaveGALch, ishaveQZSch;

        public List<OneKinematic> listinfo = new List<OneKinematic>();

        /// <summary>GPS observation types present, in the order C1 P1 P2 P5 L1 L2 L5 D1 D2 D5 S1 S2 S5.</summary>
        private readonly byte[] gpsObsType = new byte[13];

        public byte[] GetGPSObsType()
        {
            return (byte[])gpsObsType.Clone();
        }

        /// <summary>Marks which GPS observation types the epochs hold.</summary>
        public void MarkWhichObs(EpochObserv[] epochs)
        {
            Array.Clear(gpsObsType, 0, gpsObsType.Length);
            foreach (EpochObserv e in epochs)
            {
                for (int i = 0; i < e.Gps.obsnum; i++)
                {
                    GpsObsev o = e.Gps.GpsObsevN[i];
                    double[] v = { o.C1, o.P1, o.P2 != 0 ? o.P2 : o.C2A, o.P5 != 0 ? o.P5 : o.P5A, o.L1, o.L2 != 0 ? o.L2 : o.L2A,
                                   o.L5 != 0 ? o.L5 : o.L5A, o.D1, o.D2, o.D5, o.S1, o.S2, o.S5 };
                    for (int k = 0; k < v.Length; k++)
                    {
                        if (v[k] != 0) gpsObsType[k] = 1;
                    }
                    if (o.Ch1 != Channel.None || o.Ch2 != Channel.None || o.Ch5 != Channel.None) ishaveGPSch = true;
                }
                if (e.Glo.obsnum > 0 && e.Glo.GlonassObsevN[0].Ch1 != Channel.None) ishaveGLOch = true;
                if (e.Cmp.obsnum > 0 && e.Cmp.CmpObsevN[0].Ch1 != Channel.None) ishaveCMPch = true;
                if (e.Gal.obsnum > 0 && e.Gal.GALObsevN[0].Ch1 != Channel.None) ishaveGALch = true;
                if (e.QZS.obsnum > 0 && e.QZS.GpsObsevN[0].Ch1 != Channel.None) ishaveQZSch = true;
            }
        }

        /// <summary>The RINEX 3.04 form marks the same types; BeiDou-3 signals need no GPS mark.</summary>
        public void MarkWhichObs_BeiDou3(EpochObserv[] epochs)
        {
            MarkWhichObs(epochs);
        }

        /// <summary>The RINEX 3 observation code of a type ("C1", "L2", …) tracked on a channel.</summary>
        public string GetObsCode(string type, Channel ch)
        {
            char attr;
            switch (ch)
            {
                case Channel.P: case Channel.L1P: case Channel.GPS_L2P: case Channel.CMP7P: attr = 'P'; break;
                case Channel.Y: case Channel.GPS_L2Y: attr = 'Y'; break;
                case Channel.M: attr = 'M'; break;
                case Channel.AS: case Channel.L1W: case Channel.CODELESS: case Channel.GPS_WL: attr = 'W'; break;
                case Channel.L2D: case Channel.CMP7D: attr = 'D'; break;
                case Channel.L2S: attr = 'S'; break;
                case Channel.L2L: case Channel.L2CH: case Channel.GPS_CL: attr = 'L'; break;
                case Channel.L5I: case Channel.GPS_L5I: case Channel.L5I_2: case Channel.L7I: case Channel.CMPI: attr = 'I'; break;
                case Channel.L5Q: case Channel.GPS_L5Q: case Channel.L5Q_2: case Channel.L7Q: case Channel.CMPQ: case Channel.GAL_L5Q: attr = 'Q'; break;
                case Channel.L5X: case Channel.L7X: case Channel.CMPX: case Channel.L2C: case Channel.L2CMCH: case Channel.GPS_L2C:
                case Channel.RL1: case Channel.RL2: case Channel.E1X: case Channel.GALXL1: case Channel.GAL_E1BC: case Channel.GAL_E6BC: attr = 'X'; break;
                case Channel.E1A: case Channel.GALA: case Channel.CMP6A: attr = 'A'; break;
                case Channel.E1B: case Channel.GALB: attr = 'B'; break;
                case Channel.E1Z: case Channel.GALZ: case Channel.CMP7XZ: attr = 'Z'; break;
                default: attr = 'C'; break;
            }
            return type + attr;
        }
    }
}
