using System;

namespace GPSData
{
    /// <summary>Signal tracking codes of an observation; None marks a signal not observed.</summary>
    public enum Channel
    {
        None = 0,
        NOCHANNEL, UNKNOWN, unknow,
        CA, P, Y, M, AS, CODELESS, CL1, CL2, RL1, RL2, SL1, SL2,
        L1C, L1P, L1W, L2C, L2D, L2S, L2L, L2CH, L2CMCH, L5I, L5Q, L5X, L5I_2, L5Q_2, L7I, L7Q, L7X,
        GPS_L1, GPS_L1Code, GPS_L2, GPS_L2C, GPS_L2P, GPS_L2Y, GPS_CL, GPS_WL, GPS_L5I, GPS_L5Q,
        GLO_L2C_A,
        E1A, E1B, E1C, E1X, E1Z, GALA, GALB, GALC, GALXL1, GALZ, GAL_E1BC, GAL_E6BC, GAL_L5Q,
        CMPI, CMPQ, CMPX, CMP6A, CMP7D, CMP7P, CMP7XZ
    }

    /// <summary>Observation file formats.</summary>
    public enum ObsFileType
    {
        QUADATIA_FORMAT,
        RINEX_FORMAT,
        RINEX_NAV_FORMAT,
        POSE_FORMAT,
        SERCEL_FORMAT,
        TRIMBLE_FORMAT,
        ASHTECH_FORMAT,
        LEICA_LB2_FORMAT,
        LEICA_DS_FORMAT,
        STH_FORMAT
    }

    /// <summary>Satellite system codes, as Constant.GetSatSys returns them.</summary>
    public static class GNSS_SatSys
    {
        public const int CMP = 2;
        public const int GAL = 3;
    }

    /// <summary>Observation bands, as the satellite track lists number them.</summary>
    public static class GNSS_DATATYPE
    {
        public const int L1 = 1;
        public const int L2 = 2;
        public const int L5 = 5;
    }

    /// <summary>Antenna height kinds (ObsFileHeader.AntHType); HDZero: height to the reference point, no offsets.</summary>
    public static class AntennaHType
    {
        public const int HDZero = 4;
    }

    /// <summary>One occupation of a kinematic or stop-and-go file.</summary>
    [Serializable]
    public class OneKinematic : IComparable<OneKinematic>
    {
        public string markername = "";
        public int anttype;
        public double X, Y, Z;
        public double deltaH, deltaE, deltaN;
        public GPStime starttime = new GPStime();
        public GPStime endtime = new GPStime();
        public int epochcount;

        public OneKinematic Clone()
        {
            OneKinematic k = (OneKinematic)MemberwiseClone();
            k.starttime = starttime.Clone();
            k.endtime = endtime.Clone();
            return k;
        }

        public int CompareTo(OneKinematic other)
        {
            return starttime.CompareTo(other.starttime);
        }
    }

    /// <summary>
    /// Message IDs of the "$BIN" frames CSIDecode reads (BDS D1 ionosphere/UTC, B1I observations,
    /// raw ephemeris). Nothing in the code states their values: these are placeholders only.
    /// </summary>
    public enum HKPackID_def
    {
        BDS_D1_ION = 1,
        BD2_B1I_OBSVM = 2,
        BD2_B1I_RAWEPH_all = 3
    }
}
