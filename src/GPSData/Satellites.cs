using System;
using System.Collections.Generic;
using Position;

namespace GPSData
{
    /// <summary>
    /// The GPS (and QZSS) broadcast ephemerides of the solution and the broadcast orbit and clock.
    /// Times are GPS time; positions are ECEF at the given (transmit) time, m; clocks are the
    /// satellite clock offset with the relativistic term, without TGD, s.
    /// </summary>
    public static class Satellite
    {
        public const double MU = 3.986005e14;
        public const double OMGE = 7.2921151467e-5;

        public static List<NavData> broadcastEphemeris = new List<NavData>();
        public static List<NavData> QZSSBroadcastEphemeris = new List<NavData>();

        /// <summary>Adds an ephemeris unless one of the same PRN and reference time is there.</summary>
        public static void PutinBroadcastEphemeris(NavData nav)
        {
            if (!broadcastEphemeris.Exists(n => n.ulPRN == nav.ulPRN && n.referenceTime == nav.referenceTime))
            {
                broadcastEphemeris.Add(nav);
            }
        }

        public static bool GetPositionBRDC(GPStime t, int prn, out SpatialPosition pos, out double clk)
        {
            return GetPosition(Nearest(broadcastEphemeris, prn, t), t, out pos, out clk);
        }

        public static bool GetPositionBRDC_QZSS(GPStime t, int prn, out SpatialPosition pos, out double clk)
        {
            return GetPosition(Nearest(QZSSBroadcastEphemeris, prn, t), t, out pos, out clk);
        }

        /// <summary>The healthy ephemeris of the PRN whose reference time is nearest t, within 2 h; null if none.</summary>
        internal static NavData Nearest(List<NavData> list, int prn, GPStime t)
        {
            NavData best = null;
            double dmin = 7200.0;
            for (int i = 0; list != null && i < list.Count; i++)
            {
                double d = Math.Abs(t - list[i].referenceTime);
                if ((int)list[i].ulPRN == prn && list[i].iSatHealth == 0 && d <= dmin)
                {
                    best = list[i];
                    dmin = d;
                }
            }
            return best;
        }

        private static bool GetPosition(NavData e, GPStime t, out SpatialPosition pos, out double clk)
        {
            pos = null;
            clk = 0;
            if (e == null) return false;
            double ek;
            pos = KeplerPosition(t - e.referenceTime, MU, OMGE, e.dSqr_A, e.dE, e.dM0, e.dDlta_N, e.dW, e.dI, e.dIdot, e.dOmega,
                e.dOmegaDot, e.lToe, e.dCuc, e.dCus, e.dCrc, e.dCrs, e.dCic, e.dCis, false, out ek);
            double dt = SowDiff(t.Second, e.lToc);
            clk = e.dAf0 + e.dAf1 * dt + e.dAf2 * dt * dt + Relativity(MU, e.dE, e.dSqr_A, ek);
            return true;
        }

        /// <summary>a - b for two seconds of week, taken across the week boundary when that is nearer.</summary>
        internal static double SowDiff(double a, double b)
        {
            double d = a - b;
            return d > 302400.0 ? d - 604800.0 : d < -302400.0 ? d + 604800.0 : d;
        }

        /// <summary>The relativistic clock term -2·sqrt(mu)/c²·e·sqrt(A)·sin E, s.</summary>
        internal static double Relativity(double mu, double e, double sqrtA, double ek)
        {
            return -2.0 * Math.Sqrt(mu) / (Constant.CLIGHT * Constant.CLIGHT) * e * sqrtA * Math.Sin(ek);
        }

        /// <summary>
        /// The ECEF position of a Keplerian broadcast orbit tk s after its reference time toe (s of
        /// week); ek gets the eccentric anomaly. geo: a BeiDou GEO orbit, whose elements are in an
        /// inertial frame tilted by -5° about X.
        /// </summary>
        internal static SpatialPosition KeplerPosition(double tk, double mu, double omge, double sqrtA, double e, double m0, double dn,
            double w, double i0, double idot, double omg0, double omgd, double toe, double cuc, double cus, double crc, double crs,
            double cic, double cis, bool geo, out double ek)
        {
            double a = sqrtA * sqrtA;
            double m = m0 + (Math.Sqrt(mu / (a * a * a)) + dn) * tk;
            ek = m;
            for (int k = 0; k < 30; k++)
            {
                double e1 = m + e * Math.Sin(ek);
                bool done = Math.Abs(e1 - ek) < 1e-14;
                ek = e1;
                if (done) break;
            }
            double phi = Math.Atan2(Math.Sqrt(1 - e * e) * Math.Sin(ek), Math.Cos(ek) - e) + w;
            double s2 = Math.Sin(2 * phi), c2 = Math.Cos(2 * phi);
            double u = phi + cus * s2 + cuc * c2;
            double r = a * (1 - e * Math.Cos(ek)) + crs * s2 + crc * c2;
            double i = i0 + idot * tk + cis * s2 + cic * c2;
            double x = r * Math.Cos(u), y = r * Math.Sin(u);
            double o = geo ? omg0 + omgd * tk - omge * toe : omg0 + (omgd - omge) * tk - omge * toe;
            double xg = x * Math.Cos(o) - y * Math.Cos(i) * Math.Sin(o);
            double yg = x * Math.Sin(o) + y * Math.Cos(i) * Math.Cos(o);
            double zg = y * Math.Sin(i);
            if (!geo) return new SpatialPosition(xg, yg, zg);
            double s5 = Math.Sin(-5.0 * Math.PI / 180), c5 = Math.Cos(-5.0 * Math.PI / 180);
            double so = Math.Sin(omge * tk), co = Math.Cos(omge * tk);
            return new SpatialPosition(xg * co + yg * so * c5 + zg * so * s5, -xg * so + yg * co * c5 + zg * co * s5, -yg * s5 + zg * c5);
        }
    }

    /// <summary>
    /// The BeiDou broadcast ephemerides and orbit. Ephemeris times are BDT (weeks counted as GPS
    /// weeks, as the readers store them); t is GPS time, BDT = GPS time - 14 s. PRNs 1-5 and 59-63
    /// are GEO satellites.
    /// </summary>
    public static class CmpSatellite
    {
        public const double MU = 3.986004418e14;
        public const double OMGE = 7.292115e-5;

        public static List<CMPNav> broadcastEphemeris = new List<CMPNav>();

        public static void PutinBroadcastEphemeris(CMPNav nav)
        {
            if (!broadcastEphemeris.Exists(n => n.ulPRN == nav.ulPRN && n.referenceTime == nav.referenceTime))
            {
                broadcastEphemeris.Add(nav);
            }
        }

        /// <summary>The healthy ephemeris of the PRN nearest GPS time t, within 6 h; null if none.</summary>
        internal static CMPNav Nearest(int prn, GPStime t)
        {
            CMPNav best = null;
            double dmin = 21600.0;
            for (int i = 0; broadcastEphemeris != null && i < broadcastEphemeris.Count; i++)
            {
                CMPNav n = broadcastEphemeris[i];
                double d = Math.Abs(t - 14.0 - n.referenceTime);
                if ((int)n.ulPRN == prn && n.iSatHealth == 0 && d <= dmin)
                {
                    best = n;
                    dmin = d;
                }
            }
            return best;
        }

        public static bool GetPositionBRDC(GPStime t, int prn, out SpatialPosition pos, out double clk)
        {
            pos = null;
            clk = 0;
            CMPNav e = Nearest(prn, t);
            if (e == null) return false;
            GPStime bdt = t - 14.0;
            double ek;
            pos = Satellite.KeplerPosition(bdt - e.referenceTime, MU, OMGE, e.dSqr_A, e.dE, e.dM0, e.dDlta_N, e.dW, e.dI, e.dIdot,
                e.dOmega, e.dOmegaDot, e.lToe, e.dCuc, e.dCus, e.dCrc, e.dCrs, e.dCic, e.dCis, prn <= 5 || prn >= 59, out ek);
            double dt = Satellite.SowDiff(bdt.Second, e.lToc);
            clk = e.dAf0 + e.dAf1 * dt + e.dAf2 * dt * dt + Satellite.Relativity(MU, e.dE, e.dSqr_A, ek);
            return true;
        }
    }

    /// <summary>The Galileo broadcast ephemerides and orbit (GST taken as GPS time).</summary>
    public static class GalSatellite
    {
        public const double MU = 3.986004418e14;

        public static List<GALNav> BrdcEphemeris = new List<GALNav>();

        public static void AppendEphemeris(GALNav nav)
        {
            if (!BrdcEphemeris.Exists(n => n.ulPRN == nav.ulPRN && n.referenceTime == nav.referenceTime && n.DataSources == nav.DataSources))
            {
                BrdcEphemeris.Add(nav);
            }
        }

        /// <summary>The healthy ephemeris of the PRN nearest t, within 4 h; null if none.</summary>
        internal static GALNav Nearest(int prn, GPStime t)
        {
            GALNav best = null;
            double dmin = 14400.0;
            for (int i = 0; BrdcEphemeris != null && i < BrdcEphemeris.Count; i++)
            {
                GALNav n = BrdcEphemeris[i];
                double d = Math.Abs(t - n.referenceTime);
                if ((int)n.ulPRN == prn && n.iSatHealth == 0 && d <= dmin)
                {
                    best = n;
                    dmin = d;
                }
            }
            return best;
        }

        public static bool GetPositionBRDC(GPStime t, int prn, out SpatialPosition pos, out double clk)
        {
            pos = null;
            clk = 0;
            GALNav e = Nearest(prn, t);
            if (e == null) return false;
            double ek;
            pos = Satellite.KeplerPosition(t - e.referenceTime, MU, Satellite.OMGE, e.dSqr_A, e.dE, e.dM0, e.dDlta_N, e.dW, e.dI,
                e.dIdot, e.dOmega, e.dOmegaDot, e.lToe, e.dCuc, e.dCus, e.dCrc, e.dCrs, e.dCic, e.dCis, false, out ek);
            double dt = Satellite.SowDiff(t.Second, e.lToc);
            clk = e.dAf0 + e.dAf1 * dt + e.dAf2 * dt * dt + Satellite.Relativity(MU, e.dE, e.dSqr_A, ek);
            return true;
        }
    }

    /// <summary>
    /// The GLONASS broadcast ephemerides and orbit: the broadcast PZ-90 state is integrated (RK4,
    /// 60 s steps) to the wanted time. Ephemeris reference times are UTC; t is GPS time.
    /// </summary>
    public static class GloSatellite
    {
        private const double MU = 3.9860044e14, J2 = 1.0826257e-3, RE = 6378136.0;

        public static List<GLONav> EphemerisLists = new List<GLONav>();

        public static void AppendEphemeris(GLONav nav)
        {
            if (!EphemerisLists.Exists(n => n.prn == nav.prn && n.referenceTime == nav.referenceTime))
            {
                EphemerisLists.Add(nav);
            }
        }

        /// <summary>
        /// The PZ-90 position (m) and clock offset (s) of GLONASS slot at GPS time t from the healthy
        /// ephemeris nearest in time (within 30 min); freq gets its frequency channel.
        /// </summary>
        public static bool GetGloSatPosInPZ90(int slot, GPStime t, out SpatialPosition pos, out double clk, out short freq)
        {
            pos = null;
            clk = 0;
            freq = 0;
            GLONav e = null;
            double dt = 0;
            for (int i = 0; EphemerisLists != null && i < EphemerisLists.Count; i++)
            {
                GLONav n = EphemerisLists[i];
                int leap = n.leapseconds;
                if (leap <= 0) Constant.GetLeapSecond(t, ref leap);
                double d = t - leap - n.referenceTime;
                if (n.prn == slot && n.status == 0 && Math.Abs(d) <= 1800.0 && (e == null || Math.Abs(d) < Math.Abs(dt)))
                {
                    e = n;
                    dt = d;
                }
            }
            if (e == null) return false;
            clk = e.TauN + e.GammaN * dt; // TauN holds -τN, the clock bias as RINEX and the decoders store it
            double[] x = { e.x * 1e3, e.y * 1e3, e.z * 1e3, e.u * 1e3, e.v * 1e3, e.w * 1e3 };
            double[] acc = { e.xls * 1e3, e.yls * 1e3, e.zls * 1e3 };
            for (double step = dt < 0 ? -60.0 : 60.0; Math.Abs(dt) > 1e-9; dt -= step)
            {
                if (Math.Abs(dt) < 60.0) step = dt;
                double[] k1 = Deriv(x, acc);
                double[] k2 = Deriv(Add(x, k1, step / 2), acc);
                double[] k3 = Deriv(Add(x, k2, step / 2), acc);
                double[] k4 = Deriv(Add(x, k3, step), acc);
                for (int i = 0; i < 6; i++) x[i] += (k1[i] + 2 * k2[i] + 2 * k3[i] + k4[i]) * step / 6;
            }
            pos = new SpatialPosition(x[0], x[1], x[2]);
            freq = (short)e.channel;
            return true;
        }

        private static double[] Add(double[] x, double[] k, double h)
        {
            double[] y = new double[6];
            for (int i = 0; i < 6; i++) y[i] = x[i] + k[i] * h;
            return y;
        }

        /// <summary>The time derivative of the state (position, velocity) in the rotating PZ-90 frame (ICD GLONASS A.3.1.2).</summary>
        private static double[] Deriv(double[] x, double[] acc)
        {
            double r2 = x[0] * x[0] + x[1] * x[1] + x[2] * x[2], r3 = r2 * Math.Sqrt(r2), w2 = Constant.EarthRotateRateGLO * Constant.EarthRotateRateGLO;
            double a = 1.5 * J2 * MU * RE * RE / r2 / r3, b = 5.0 * x[2] * x[2] / r2, c = -MU / r3 - a * (1.0 - b);
            return new[]
            {
                x[3], x[4], x[5],
                (c + w2) * x[0] + 2.0 * Constant.EarthRotateRateGLO * x[4] + acc[0],
                (c + w2) * x[1] - 2.0 * Constant.EarthRotateRateGLO * x[3] + acc[1],
                (c - 2.0 * a) * x[2] + acc[2]
            };
        }
    }
}
