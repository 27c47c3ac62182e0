using System;

namespace GPSData
{
    /// <summary>One observation epoch: the receiver time tag and one block per system.</summary>
    [Serializable]
    public class EpochObserv
    {
        public GPStime EpochTime = new GPStime();
        public Observ Gps = new Observ();
        public Observ QZS = new Observ();
        public GloOneObserv Glo = new GloOneObserv();
        public CmpOneObserv Cmp = new CmpOneObserv();
        public GALOneObserv Gal = new GALOneObserv();
        public double clockoffset;
    }

    /// <summary>The GPS (or QZSS) block of an epoch.</summary>
    [Serializable]
    public class Observ
    {
        public GPStime Gpstime = new GPStime();
        public int obsnum;
        public GpsObsev[] GpsObsevN = new GpsObsev[0];
    }

    /// <summary>The GLONASS block of an epoch; tk is the GLONASS (Moscow) time of day, s.</summary>
    [Serializable]
    public class GloOneObserv
    {
        public GPStime Gpstime = new GPStime();
        public int obsnum;
        public double tk;
        public GlonassObsev[] GlonassObsevN = new GlonassObsev[0];
    }

    /// <summary>The BeiDou block of an epoch.</summary>
    [Serializable]
    public class CmpOneObserv
    {
        public GPStime Gpstime = new GPStime();
        public int obsnum;
        public CmpObsev[] CmpObsevN = new CmpObsev[0];
    }

    /// <summary>The Galileo block of an epoch.</summary>
    [Serializable]
    public class GALOneObserv
    {
        public GPStime Gpstime = new GPStime();
        public int obsnum;
        public GALObsev[] GALObsevN = new GALObsev[0];
    }

    /// <summary>
    /// One GPS (or QZSS) satellite: code C/P, phase L (cycles), Doppler D and SNR S on bands 1, 2, 5;
    /// the A fields hold a second signal on the band, Ch* the tracking code of each.
    /// </summary>
    [Serializable]
    public class GpsObsev
    {
        public int Prn;
        public byte chl;
        public double C1, P1, P2, P5, C2A, P5A;
        public double L1, L2, L5, L1A, L2A, L5A;
        public double D1, D2, D5, D1A, D2A, D5A;
        public double S1, S2, S5, S1A, S2A, S5A;
        public int Locktime1, Locktime2, Locktime5;
        public Channel Ch1, Ch2, Ch5, Ch1A, Ch2A, Ch5A;
    }

    /// <summary>One GLONASS satellite, laid out as GpsObsev, with its frequency channel.</summary>
    [Serializable]
    public class GlonassObsev
    {
        public short Prn;
        public int channel;
        public double C1, P1, P2, P5, C2A, P5A;
        public double L1, L2, L5, L1A, L2A, L5A;
        public double D1, D2, D5, D1A, D2A, D5A;
        public double S1, S2, S5, S1A, S2A, S5A;
        public int Locktime1, Locktime2, Locktime5;
        public Channel Ch1, Ch2, Ch5, Ch1A, Ch2A, Ch5A;
    }

    /// <summary>One BeiDou satellite: B1/B2/B3 as 1/2/5; the _3 fields hold BDS-3 signals.</summary>
    [Serializable]
    public class CmpObsev
    {
        public short Prn;
        public double C1, C2, P1, P2, P5, C2A, P5A, C1_3, C5_3;
        public double L1, L2, L5, L1A, L2A, L5A, L1_3, L5_3;
        public double D1, D2, D5, D1A, D2A, D5A, D1_3, D5_3;
        public double S1, S2, S5, S1A, S2A, S5A, S1_3, S5_3;
        public int Locktime1, Locktime2, Locktime5;
        public Channel Ch1, Ch2, Ch5, Ch1A, Ch2A, Ch5A, Ch1_3, Ch5_3;
    }

    /// <summary>One Galileo satellite on E1/E5a/E6/E5b/E5ab (suffix 1/5/6/7/8).</summary>
    [Serializable]
    public class GALObsev
    {
        public short Prn;
        public double C1, C5, C6, C7, C8;
        public double L1, L5, L6, L7, L8;
        public double D1, D5, D6, D7, D8;
        public double S1, S5, S6, S7, S8;
        public Channel Ch1, Ch5, Ch6, Ch7, Ch8;
    }
}
