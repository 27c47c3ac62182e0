using System;
using System.Collections.Generic;
using GPSData;
using Position;

namespace HQC
{
    /// <summary>The quality-check result of an observation file (HQCCore.InnerTriQC).</summary>
    [Serializable]
    public class SFileData
    {
        public string inputOFile = "";
        public GPStime startTime = new GPStime(), endTime = new GPStime();
        public int epochNum;
        /// <summary>Epoch interval, s.</summary>
        public double interval;
        /// <summary>Observations expected above the elevation mask, and those present with all codes and phases.</summary>
        public int expectedObs, haveObs;
        /// <summary>Data use ratio haveObs / expectedObs, %.</summary>
        public double useRatio;
        /// <summary>RMS multipath of the first and second frequency code, m (0 on single frequency).</summary>
        public double MP1, MP2;
        public int slipNum;
        /// <summary>Cycle slips per 1000 observations.</summary>
        public double slipsPer1000;
        /// <summary>All four figures within the limits of HQCCore.SetParam.</summary>
        public bool isQualified;
    }

    /// <summary>One observation as drawn by the quality plots: elevation in degrees (NaN when not known), MP in m.</summary>
    public class DrawData
    {
        public GPStime time;
        /// <summary>0 GPS, 1 GLONASS, 2 BDS, 3 Galileo.</summary>
        public int sys, prn;
        public double elevation, mp1, mp2;
        public bool slip;
    }

    /// <summary>
    /// Quality check of observations in the manner of TEQC: data use ratio above the elevation mask,
    /// MP1/MP2 multipath from code-minus-phase combinations, cycle slips per 1000 observations.
    /// </summary>
    public static class HQCCore
    {
        private static double eleMask = 10.0;
        private static double mp1Limit = 0.5, mp2Limit = 0.65, ratioLimit = 85.0, slipLimit = 5.0;

        /// <summary>The observations of the last check, in check order.</summary>
        public static List<DrawData> listDrawData = new List<DrawData>();

        /// <summary>ele: elevation mask, degrees; mp1, mp2: MP limits, m; useRatio: lowest use ratio, %; slips: most slips per 1000 observations.</summary>
        public static void SetParam(double ele, float mp1, float mp2, float useRatio, int slips)
        {
            eleMask = ele;
            mp1Limit = mp1;
            mp2Limit = mp2;
            ratioLimit = useRatio;
            slipLimit = slips;
        }

        /// <summary>
        /// Checks the epochs and fills result. constellation: use flags of GPS, GLONASS, BDS, Galileo;
        /// gpsFrq, gloFrq, galFrq: 1 single, else dual frequency; cmpFrq: 1 B1 only, 3 B1/B3,
        /// 5 B1/B2a, else B1/B2. approx (null when unknown) and the GPS, BDS and Galileo
        /// ephemerides give the elevations; a satellite without them counts only where tracked.
        /// </summary>
        public static void InnerTriQC(List<EpochObserv> epochs, List<NavData> gpsNav, List<GLONav> gloNav, List<CMPNav> cmpNav, List<GALNav> galNav,
            SpatialPosition approx, ref SFileData result, int[] constellation, int gpsFrq, int cmpFrq, int gloFrq, int galFrq)
        {
            result = new SFileData();
            listDrawData.Clear();
            if (epochs.Count == 0) return;
            GPStime t0 = epochs[0].EpochTime;
            double dt = double.MaxValue;
            for (int i = 1; i < epochs.Count; i++)
            {
                double d = epochs[i].EpochTime - epochs[i - 1].EpochTime;
                if (d > 1e-3 && d < dt) dt = d;
            }
            if (dt == double.MaxValue) dt = 1.0;
            int K = (int)Math.Round((epochs[epochs.Count - 1].EpochTime - t0) / dt);
            result.startTime = t0.Clone();
            result.endTime = epochs[epochs.Count - 1].EpochTime.Clone();
            result.epochNum = epochs.Count;
            result.interval = dt;

            // the observations of every satellite (key sys * 100 + prn) by epoch index on the grid
            Dictionary<int, Dictionary<int, double[]>> obs = new Dictionary<int, Dictionary<int, double[]>>();
            foreach (EpochObserv ep in epochs)
            {
                int k = (int)Math.Round((ep.EpochTime - t0) / dt);
                if (constellation[0] == 1)
                    for (int i = 0; i < ep.Gps.obsnum; i++)
                    {
                        GpsObsev o = ep.Gps.GpsObsevN[i];
                        Add(obs, o.Prn, k, o.P1 != 0 ? o.P1 : o.C1, o.L1, o.P2 != 0 ? o.P2 : o.C2A, o.L2, 1575.42e6, 1227.60e6, gpsFrq == 1);
                    }
                if (constellation[1] == 1)
                    for (int i = 0; i < ep.Glo.obsnum; i++)
                    {
                        GlonassObsev o = ep.Glo.GlonassObsevN[i];
                        Add(obs, 100 + o.Prn, k, o.P1 != 0 ? o.P1 : o.C1, o.L1, o.P2 != 0 ? o.P2 : o.C2A, o.L2,
                            Constant.GetGloL1Fre(o.channel), Constant.GetGloL2Fre(o.channel), gloFrq == 1);
                    }
                if (constellation[2] == 1)
                    for (int i = 0; i < ep.Cmp.obsnum; i++)
                    {
                        CmpObsev o = ep.Cmp.CmpObsevN[i];
                        double c1 = o.P1 != 0 ? o.P1 : o.C1;
                        if (cmpFrq == 3) Add(obs, 200 + o.Prn, k, c1, o.L1, o.P5, o.L5, 1561.098e6, 1268.52e6, false);
                        else if (cmpFrq == 5) Add(obs, 200 + o.Prn, k, c1, o.L1, o.C5_3, o.L5_3, 1561.098e6, 1176.45e6, false);
                        else Add(obs, 200 + o.Prn, k, c1, o.L1, o.P2 != 0 ? o.P2 : o.C2, o.L2, 1561.098e6, 1207.14e6, cmpFrq == 1);
                    }
                if (constellation[3] == 1)
                    for (int i = 0; i < ep.Gal.obsnum; i++)
                    {
                        GALObsev o = ep.Gal.GALObsevN[i];
                        Add(obs, 300 + o.Prn, k, o.C1, o.L1, o.C5, o.L5, 1575.42e6, 1176.45e6, galFrq == 1);
                    }
            }

            // the broadcast orbits of the systems in use
            Dictionary<int, List<double[]>> orbits = new Dictionary<int, List<double[]>>();
            if (approx != null)
            {
                if (constellation[0] == 1 && gpsNav != null)
                    foreach (NavData n in gpsNav)
                        AddOrbit(orbits, (int)n.ulPRN, n.lToe, n.dSqr_A, n.dE, n.dI, n.dIdot, n.dM0, n.dDlta_N, n.dOmega, n.dOmegaDot, n.dW, n.dCrs, n.dCrc, n.dCus, n.dCuc, n.dCis, n.dCic);
                if (constellation[2] == 1 && cmpNav != null)
                    foreach (CMPNav n in cmpNav)
                        AddOrbit(orbits, 200 + (int)n.ulPRN, n.lToe, n.dSqr_A, n.dE, n.dI, n.dIdot, n.dM0, n.dDlta_N, n.dOmega, n.dOmegaDot, n.dW, n.dCrs, n.dCrc, n.dCus, n.dCuc, n.dCis, n.dCic);
                if (constellation[3] == 1 && galNav != null)
                    foreach (GALNav n in galNav)
                        AddOrbit(orbits, 300 + (int)n.ulPRN, n.lToe, n.dSqr_A, n.dE, n.dI, n.dIdot, n.dM0, n.dDlta_N, n.dOmega, n.dOmegaDot, n.dW, n.dCrs, n.dCrc, n.dCus, n.dCuc, n.dCis, n.dCic);
            }
            double[] up = null;
            if (approx != null)
            {
                GeoPosition g = approx.ConvertToGeoPosition();
                up = new double[] { Math.Cos(g.b) * Math.Cos(g.l), Math.Cos(g.b) * Math.Sin(g.l), Math.Sin(g.b) };
            }
            List<int> sats = new List<int>(obs.Keys);
            foreach (int s in orbits.Keys) if (!obs.ContainsKey(s)) sats.Add(s);
            sats.Sort();

            double sumMp1 = 0, sumMp2 = 0;
            int nMp = 0;
            foreach (int s in sats)
            {
                Dictionary<int, double[]> so;
                if (!obs.TryGetValue(s, out so)) so = new Dictionary<int, double[]>();
                List<double[]> orbit;
                orbits.TryGetValue(s, out orbit);
                List<DrawData> arc = new List<DrawData>();
                double[] last = null;
                int lastK = -10;
                double mwSum = 0;
                for (int k = 0; k <= K; k++)
                {
                    double ele = orbit == null ? double.NaN : Elevation(orbit, s, t0 + k * dt, approx, up);
                    double[] o;
                    so.TryGetValue(k, out o);
                    if (!double.IsNaN(ele) && ele < eleMask) continue;
                    if (!double.IsNaN(ele)) result.expectedObs++;
                    else if (o != null) result.expectedObs++;
                    if (o == null || o[8] == 0) continue;
                    result.haveObs++;
                    // o: code 1, phase 1 (m), code 2, phase 2 (m), f1, f2, single-frequency flag, tracked, complete
                    DrawData p = new DrawData { time = t0 + k * dt, sys = s / 100, prn = s % 100, elevation = ele };
                    double f1 = o[4], f2 = o[5];
                    double mw = 0, lw = Constant.CLIGHT / (f1 - f2);
                    bool slip = false;
                    if (o[6] == 0)
                    {
                        double a = f1 * f1 / (f2 * f2);
                        p.mp1 = o[0] - (1 + 2 / (a - 1)) * o[1] + 2 / (a - 1) * o[3];
                        p.mp2 = o[2] - 2 * a / (a - 1) * o[1] + (2 * a / (a - 1) - 1) * o[3];
                        mw = ((f1 * o[1] - f2 * o[3]) / (f1 - f2) - (f1 * o[0] + f2 * o[2]) / (f1 + f2)) / lw;
                        if (k - lastK == 1)
                            slip = Math.Abs((o[1] - o[3]) - (last[1] - last[3])) > 0.05 || Math.Abs(mw - mwSum / arc.Count) > 4.0;
                    }
                    else if (k - lastK == 1)
                    {
                        slip = Math.Abs((o[0] - o[1]) - (last[0] - last[1])) > 5.0;
                    }
                    if (k - lastK != 1 || slip)
                    {
                        CloseArc(arc, last != null && last[6] == 0, ref sumMp1, ref sumMp2, ref nMp);
                        mwSum = 0;
                    }
                    if (slip) result.slipNum++;
                    p.slip = slip;
                    arc.Add(p);
                    mwSum += mw;
                    last = o;
                    lastK = k;
                }
                CloseArc(arc, last != null && last[6] == 0, ref sumMp1, ref sumMp2, ref nMp);
            }
            if (result.expectedObs > 0) result.useRatio = 100.0 * result.haveObs / result.expectedObs;
            if (nMp > 0)
            {
                result.MP1 = Math.Sqrt(sumMp1 / nMp);
                result.MP2 = Math.Sqrt(sumMp2 / nMp);
            }
            if (result.haveObs > 0) result.slipsPer1000 = 1000.0 * result.slipNum / result.haveObs;
            result.isQualified = result.useRatio >= ratioLimit && result.MP1 <= mp1Limit && result.MP2 <= mp2Limit && result.slipsPer1000 <= slipLimit;
        }

        /// <summary>Stores one observation: phases turned to metres; [7] tracked at all, [8] complete.</summary>
        private static void Add(Dictionary<int, Dictionary<int, double[]>> obs, int sat, int k, double c1, double l1, double c2, double l2, double f1, double f2, bool single)
        {
            if (c1 == 0 && l1 == 0 && c2 == 0 && l2 == 0) return;
            bool complete = c1 != 0 && l1 != 0 && (single || (c2 != 0 && l2 != 0));
            if (!obs.ContainsKey(sat)) obs[sat] = new Dictionary<int, double[]>();
            obs[sat][k] = new double[] { c1, l1 * Constant.CLIGHT / f1, c2, l2 * Constant.CLIGHT / f2, f1, f2, single ? 1 : 0, 1, complete ? 1 : 0 };
        }

        /// <summary>Removes the mean MP of an arc, adds its squares (dual frequency) to the sums and the arc to listDrawData.</summary>
        private static void CloseArc(List<DrawData> arc, bool dual, ref double sum1, ref double sum2, ref int n)
        {
            double m1 = 0, m2 = 0;
            foreach (DrawData p in arc) { m1 += p.mp1 / arc.Count; m2 += p.mp2 / arc.Count; }
            foreach (DrawData p in arc)
            {
                p.mp1 -= m1;
                p.mp2 -= m2;
                sum1 += p.mp1 * p.mp1;
                sum2 += p.mp2 * p.mp2;
            }
            if (dual && arc.Count > 1) n += arc.Count - 1;
            listDrawData.AddRange(arc);
            arc.Clear();
        }

        private static void AddOrbit(Dictionary<int, List<double[]>> orbits, int sat, params double[] kepler)
        {
            if (!orbits.ContainsKey(sat)) orbits[sat] = new List<double[]>();
            orbits[sat].Add(kepler);
        }

        /// <summary>
        /// Elevation, degrees, of satellite sat (key sys * 100 + prn) at GPS time t seen from pos (up: its vertical),
        /// from the broadcast orbit nearest in time (NaN when none is within 4 h). The Kepler
        /// elements: toe, sqrtA, e, i0, idot, M0, dn, Omega0, OmegaDot, w, Crs, Crc, Cus, Cuc, Cis, Cic.
        /// </summary>
        private static double Elevation(List<double[]> orbit, int sat, GPStime t, SpatialPosition pos, double[] up)
        {
            int sys = sat / 100, prn = sat % 100;
            double sow = sys == 2 ? t.Second - 14.0 : t.Second, tk = 0;
            double[] k = null;
            foreach (double[] c in orbit)
            {
                double d = sow - c[0];
                if (d > 302400) d -= 604800; else if (d < -302400) d += 604800;
                if (k == null || Math.Abs(d) < Math.Abs(tk)) { k = c; tk = d; }
            }
            if (Math.Abs(tk) > 14400) return double.NaN;
            double GM = sys == 0 ? 3.986005e14 : 3.986004418e14, we = sys == 2 ? 7.292115e-5 : 7.2921151467e-5, ek;
            SpatialPosition sp = Satellite.KeplerPosition(tk, GM, we, k[1], k[2], k[5], k[6], k[9], k[3], k[4], k[7], k[8], k[0],
                k[13], k[12], k[11], k[10], k[15], k[14], sys == 2 && (prn <= 5 || prn >= 59), out ek);
            double X = sp.x, Y = sp.y, Z = sp.z;
            double dx = X - pos.x, dy = Y - pos.y, dz = Z - pos.z;
            return Math.Asin((up[0] * dx + up[1] * dy + up[2] * dz) / Math.Sqrt(dx * dx + dy * dy + dz * dz)) * 180.0 / Math.PI;
        }
    }
}
