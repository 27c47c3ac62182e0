using System;

namespace GPSData
{
    /// <summary>GPS (and QZSS) broadcast ephemeris. Angles in radians, times in seconds of week.</summary>
    [Serializable]
    public class NavData
    {
        public ulong ulPRN;
        public long lWeek;
        public ulong ulRefWeek;
        public double lToc, lToe, tom;
        public GPStime referenceTime = new GPStime();
        public double dAf0, dAf1, dAf2;
        public double dSqr_A, dE, dI, dM0, dOmega, dW, dOmegaDot, dIdot, dDlta_N;
        public double dCrs, dCrc, dCus, dCuc, dCis, dCic;
        public double dTGD, dIODC, dSatPrec;
        public int iIODE, iL2, iL2p, iSatHealth;
        public long Fit_Interval;
    }

    /// <summary>BeiDou broadcast ephemeris (BDT week and seconds; dTGD2 is B2's group delay).</summary>
    [Serializable]
    public class CMPNav
    {
        public ulong ulPRN;
        public long lWeek;
        public ulong ulRefWeek;
        public double lToc, lToe, tom;
        public GPStime referenceTime = new GPStime();
        public double dAf0, dAf1, dAf2;
        public double dSqr_A, dE, dI, dM0, dOmega, dW, dOmegaDot, dIdot, dDlta_N;
        public double dCrs, dCrc, dCus, dCuc, dCis, dCic;
        public double dTGD, dTGD2, dIODC, dSatPrec;
        public int iIODE, iL2, iL2p, iSatHealth;
    }

    /// <summary>Galileo broadcast ephemeris.</summary>
    [Serializable]
    public class GALNav
    {
        public ulong ulPRN;
        public long lWeek;
        public ulong ulRefWeek;
        public double lToc, lToe;
        public GPStime referenceTime = new GPStime();
        public double dAf0, dAf1, dAf2;
        public double dSqr_A, dE, dI, dM0, dOmega, dW, dOmegaDot, dIdot, dDlta_N;
        public double dCrs, dCrc, dCus, dCuc, dCis, dCic;
        public double BGD1, BGD2, dSISA, TransTimeofMessage;
        public int IODnav, iSatHealth, DataSources;
    }

    /// <summary>
    /// GLONASS broadcast ephemeris: PZ-90 position (x, y, z), velocity (u, v, w) and lunisolar
    /// acceleration (xls, yls, zls) in km, km/s, km/s²; Tb the reference time of day (Moscow), Tk the
    /// frame time.
    /// </summary>
    [Serializable]
    public class GLONav
    {
        public int prn;
        public int channel;
        public int status;
        public int rundays;
        public int leapseconds;
        public GPStime referenceTime = new GPStime();
        public ulong Tb;
        public double Tk;
        public double TauN, TauC, GammaN;
        public double x, y, z, u, v, w, xls, yls, zls;
    }
}
