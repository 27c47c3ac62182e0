using System;

namespace GPSData
{
    /// <summary>GNSS constants and the time and GLONASS frequency helpers the decoders use.</summary>
    public static class Constant
    {
        public const double CLIGHT = 299792458.0;
        public const double c = CLIGHT;
        /// <summary>Earth rotation rate, rad/s (WGS-84 and PZ-90).</summary>
        public const double OmegaE_GPS = 7.2921151467e-5;
        public const double EarthRotateRateGLO = 7.292115e-5;

        public const double GLO_FREQU_L1_BASE = 1602000000.0;
        public const double GLO_FREQU_L1_STEP = 562500.0;
        public const double GLO_FREQU_L2_BASE = 1246000000.0;
        public const double GLO_FREQU_L2_STEP = 437500.0;

        /// <summary>GPS−UTC from each date on (the leap seconds inserted since 1980).</summary>
        private static readonly DateTime[] LeapDates =
        {
            new DateTime(1981, 7, 1), new DateTime(1982, 7, 1), new DateTime(1983, 7, 1), new DateTime(1985, 7, 1),
            new DateTime(1988, 1, 1), new DateTime(1990, 1, 1), new DateTime(1991, 1, 1), new DateTime(1992, 7, 1),
            new DateTime(1993, 7, 1), new DateTime(1994, 7, 1), new DateTime(1996, 1, 1), new DateTime(1997, 7, 1),
            new DateTime(1999, 1, 1), new DateTime(2006, 1, 1), new DateTime(2009, 1, 1), new DateTime(2012, 7, 1),
            new DateTime(2015, 7, 1), new DateTime(2017, 1, 1)
        };

        /// <summary>
        /// Sets leap to GPS−UTC at time t and returns it; returns 0 (leap untouched) for a time
        /// before the GPS epoch.
        /// </summary>
        public static int GetLeapSecond(GPStime t, ref int leap)
        {
            if (t.Week <= 0 && t.Second <= 0) return 0;
            DateTime dt = t.datetime;
            int n = 0;
            foreach (DateTime d in LeapDates)
            {
                if (dt.AddSeconds(-n) >= d) n++;
            }
            leap = n;
            return n;
        }

        /// <summary>GLONASS time of day (UTC+3 h), s, of a GPS time with the given GPS−UTC.</summary>
        public static double GetTKFromGT(GPStime t, int leap)
        {
            double tod = (t.Second - leap + 10800.0) % 86400.0;
            return tod < 0 ? tod + 86400.0 : tod;
        }

        /// <summary>GLONASS time of day (UTC+3 h), whole s, of a UTC epoch.</summary>
        public static ulong GetTKFromUTC(GPStime utc)
        {
            double tod = (utc.Second + 10800.0) % 86400.0;
            return (ulong)Math.Round(tod < 0 ? tod + 86400.0 : tod) % 86400;
        }

        /// <summary>GPS−UTC, s, seen from a GPS time and the GLONASS time of day tk of the same epoch.</summary>
        public static double GetUTCSecond(GPStime t, double tk)
        {
            double d = (t.Second % 86400.0) - (tk - 10800.0);
            d %= 86400.0;
            if (d < -43200.0) d += 86400.0;
            if (d > 43200.0) d -= 86400.0;
            return d;
        }

        /// <summary>The frequency channel (−7…6) of a GLONASS slot (1…24).</summary>
        public static int GetGloChannel(int slot)
        {
            int[] channels = { 1, -4, 5, 6, 1, -4, 5, 6, -2, -7, 0, -1, -2, -7, 0, -1, 4, -3, 3, 2, 4, -3, 3, 2 };
            return slot >= 1 && slot <= 24 ? channels[slot - 1] : 0;
        }

        public static double GetGloL1Fre(int channel)
        {
            return GLO_FREQU_L1_BASE + GLO_FREQU_L1_STEP * channel;
        }

        public static double GetGloL2Fre(int channel)
        {
            return GLO_FREQU_L2_BASE + GLO_FREQU_L2_STEP * channel;
        }

        /// <summary>GLONASS L1 wavelength, m.</summary>
        public static double GetGloL1B1(int channel)
        {
            return CLIGHT / GetGloL1Fre(channel);
        }

        /// <summary>GLONASS L2 wavelength, m.</summary>
        public static double GetGloL2B2(int channel)
        {
            return CLIGHT / GetGloL2Fre(channel);
        }

        /// <summary>
        /// The system of a PRN in the numbering the solvers use: GPS 1-35 (0), GLONASS 35 + slot (1),
        /// BeiDou 67 + PRN (2), Galileo 131 + PRN (3), QZSS 171 + PRN (4); -1 for 0 or less.
        /// </summary>
        public static int GetSatSys(int prn)
        {
            int no = 0;
            return GetSatSys(prn, ref no);
        }

        /// <summary>The system of a PRN as above; no gets the satellite's number within its system.</summary>
        public static int GetSatSys(int prn, ref int no)
        {
            int[] offsets = { 0, 35, 67, 131, 171 };
            for (int sys = offsets.Length - 1; sys >= 0; sys--)
            {
                if (prn > offsets[sys])
                {
                    no = prn - offsets[sys];
                    return sys;
                }
            }
            no = prn;
            return -1;
        }

        /// <summary>The solvers' PRN of satellite no of system sys (0 GPS … 4 QZSS), the inverse of GetSatSys.</summary>
        public static int GetSatNo(int sys, int no)
        {
            int[] offsets = { 0, 35, 67, 131, 171 };
            return sys >= 0 && sys < offsets.Length ? offsets[sys] + no : no;
        }

        /// <summary>
        /// Yang's IGG-III weight factor of a standardised residual v: 1 up to k0, 0 beyond k1, and
        /// k0/|v|·((k1-|v|)/(k1-k0))² between.
        /// </summary>
        public static double CalPxishu_Yang(double v, double k0, double k1)
        {
            double a = Math.Abs(v);
            if (a <= k0) return 1.0;
            if (a > k1) return 0.0;
            double r = (k1 - a) / (k1 - k0);
            return k0 / a * r * r;
        }

        /// <summary>Azimuth (rad, 0…2π, clockwise from north) of a local north/east offset.</summary>
        public static double GetAziRad(double n, double e)
        {
            double a = Math.Atan2(e, n);
            return a < 0 ? a + 2 * Math.PI : a;
        }
    }
}
