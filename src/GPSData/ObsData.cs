using System;
using System.Collections.Generic;
using Algorithm;
using Position;
using TropAndIon;

// PRN convention of UdObsData, SdObsData and the solvers (Constant.GetSatSys): GPS PRN 1-35 as is,
// GLONASS slot + 35 (36-67), BeiDou PRN + 67 (68-131), Galileo PRN + 131 (132-171). The solvers
// take below 35 as GPS, 36-66 as GLONASS and above 67 as BeiDou and index their arrays (135 long)
// by this PRN, so the differenced epochs (SdObsData) carry GPS, GLONASS and BeiDou only; Galileo
// serves the single-point position. Codes are in metres, phases in cycles, elevations and
// azimuths in radians.
namespace GPSData
{
    /// <summary>One epoch's single-point position of the marker: latitude b, longitude l (rad), height h (m).</summary>
    [Serializable]
    public struct EpochPosResult
    {
        public double b, l, h;
    }

    /// <summary>One receiver's epoch: its observations by PRN and the satellites seen from a station.</summary>
    public class UdObsData
    {
        public const int MaxPrn = 172;

        public GPStime EpochTime = new GPStime();
        private readonly int orbitType;
        private readonly int[] usedSystem;
        private readonly TropType tropType;
        /// <summary>The satellites observed with a band-1 code, in the systems used.</summary>
        internal readonly List<int> prns = new List<int>();
        internal readonly double[] code1 = new double[MaxPrn], code2 = new double[MaxPrn];
        internal readonly double[] phase1 = new double[MaxPrn], phase2 = new double[MaxPrn];
        internal readonly int[] channel = new int[MaxPrn];
        /// <summary>Satellite positions at transmission in the ECEF frame at reception (UpdateDetailInfo).</summary>
        internal readonly SpatialPosition[] satPos = new SpatialPosition[MaxPrn];
        internal readonly double[] ele = new double[MaxPrn], azi = new double[MaxPrn];
        internal readonly bool[] above = new bool[MaxPrn];

        /// <param name="orbitType">0: broadcast orbits (the only kind computed here).</param>
        /// <param name="usedSystem">1 for each system used: GPS, GLONASS, BeiDou, Galileo.</param>
        public UdObsData(int orbitType, int[] usedSystem, TropType tropType)
        {
            this.orbitType = orbitType;
            this.usedSystem = usedSystem;
            this.tropType = tropType;
        }

        public UdObsData(int orbitType, int[] usedSystem) : this(orbitType, usedSystem, default(TropType))
        {
        }

        /// <summary>Takes the band-1 and band-2 code and phase of each satellite of the systems used.</summary>
        public void GetFromRaw(EpochObserv obs)
        {
            EpochTime = obs.EpochTime.Clone();
            for (int i = 0; i < obs.Gps.obsnum && i < obs.Gps.GpsObsevN.Length; i++)
            {
                GpsObsev s = obs.Gps.GpsObsevN[i];
                Add(0, s.Prn, 35, s.C1 != 0 ? s.C1 : s.P1, s.P2 != 0 ? s.P2 : s.C2A, s.L1 != 0 ? s.L1 : s.L1A, s.L2 != 0 ? s.L2 : s.L2A, 0);
            }
            for (int i = 0; i < obs.Glo.obsnum && i < obs.Glo.GlonassObsevN.Length; i++)
            {
                GlonassObsev s = obs.Glo.GlonassObsevN[i];
                Add(1, s.Prn, 32, s.C1 != 0 ? s.C1 : s.P1, s.P2 != 0 ? s.P2 : s.C2A, s.L1 != 0 ? s.L1 : s.L1A, s.L2 != 0 ? s.L2 : s.L2A, s.channel);
            }
            for (int i = 0; i < obs.Cmp.obsnum && i < obs.Cmp.CmpObsevN.Length; i++)
            {
                CmpObsev s = obs.Cmp.CmpObsevN[i];
                Add(2, s.Prn, 64, s.C1 != 0 ? s.C1 : s.P1, s.P2 != 0 ? s.P2 : s.C2A, s.L1 != 0 ? s.L1 : s.L1A, s.L2 != 0 ? s.L2 : s.L2A, 0);
            }
            for (int i = 0; i < obs.Gal.obsnum && i < obs.Gal.GALObsevN.Length; i++)
            {
                GALObsev s = obs.Gal.GALObsevN[i];
                Add(3, s.Prn, 40, s.C1, s.C5, s.L1, s.L5, 0);
            }
        }

        private void Add(int sys, int no, int maxNo, double c1, double c2, double l1, double l2, int ch)
        {
            if (no < 1 || no > maxNo || c1 == 0 || usedSystem == null || sys >= usedSystem.Length || usedSystem[sys] == 0) return;
            int prn = Constant.GetSatNo(sys, no);
            if (code1[prn] != 0) return;
            prns.Add(prn);
            code1[prn] = c1;
            code2[prn] = c2;
            phase1[prn] = l1;
            phase2[prn] = l2;
            channel[prn] = ch;
        }

        /// <summary>Satellite positions, elevations and azimuths seen from pos; above: at or over eleLimit (rad).</summary>
        public void UpdateDetailInfo(SpatialPosition pos, double eleLimit)
        {
            foreach (int prn in prns)
            {
                SpatialPosition sp;
                double clk, tgd;
                satPos[prn] = null;
                above[prn] = false;
                if (!SatState(prn, out sp, out clk, out tgd)) continue;
                satPos[prn] = Rotate(sp, pos);
                PlanePosition p = satPos[prn].ConvertToZxdp(pos);
                ele[prn] = Math.Atan2(p.u, Math.Sqrt(p.n * p.n + p.e * p.e));
                azi[prn] = Constant.GetAziRad(p.n, p.e);
                above[prn] = ele[prn] >= eleLimit;
            }
        }

        /// <summary>
        /// The least-squares position from the band-1 codes (satellite clock with the relativistic term
        /// and group delay, Earth rotation, broadcast ionosphere, troposphere, a clock per system,
        /// weights sin²(elevation), 10° mask); antH is taken off the height. False without a solution.
        /// </summary>
        public bool GetSinglePosition(double antH, out EpochPosResult result)
        {
            result = new EpochPosResult();
            SpatialPosition[] sp = new SpatialPosition[MaxPrn];
            double[] dts = new double[MaxPrn], tgd = new double[MaxPrn];
            List<int> sats = new List<int>();
            foreach (int prn in prns)
            {
                if (SatState(prn, out sp[prn], out dts[prn], out tgd[prn])) sats.Add(prn);
            }
            double[] x = new double[7];
            bool converged = false;
            for (int iter = 0; iter < 10 && !converged; iter++)
            {
                SpatialPosition r = new SpatialPosition(x[0], x[1], x[2]);
                bool near = Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z) > 6e6;
                GeoPosition geo = r.ConvertToGeoPosition();
                List<double[]> rows = new List<double[]>();
                int[] col = { -1, -1, -1, -1 };
                int nx = 3;
                foreach (int prn in sats)
                {
                    SpatialPosition s = Rotate(sp[prn], r);
                    double rho = SpatialPosition.Distance(s, r), el = Math.PI / 2, dion = 0, dtrop = 0;
                    if (near)
                    {
                        PlanePosition p = s.ConvertToZxdp(r);
                        el = Math.Atan2(p.u, Math.Sqrt(p.n * p.n + p.e * p.e));
                        if (el < 10 * Math.PI / 180) continue;
                        dion = IonDelay.GetIonDelay(EpochTime, geo, Constant.GetAziRad(p.n, p.e), el) * IonFactor(prn);
                        dtrop = TropDelay.GetTropDelay(geo, el);
                    }
                    int sys = Constant.GetSatSys(prn);
                    if (col[sys] < 0) col[sys] = nx++;
                    double v = code1[prn] - (rho + x[3 + sys] - Constant.CLIGHT * dts[prn] + tgd[prn] + dion + dtrop);
                    double sin = Math.Sin(el);
                    rows.Add(new[] { (r.x - s.x) / rho, (r.y - s.y) / rho, (r.z - s.z) / rho, sys, v, sin * sin });
                }
                if (rows.Count < nx) return false;
                Matrix a = new Matrix(rows.Count, nx), pl = new Matrix(rows.Count, 1), w = new Matrix(rows.Count, rows.Count);
                for (int i = 0; i < rows.Count; i++)
                {
                    a[i, 0] = rows[i][0];
                    a[i, 1] = rows[i][1];
                    a[i, 2] = rows[i][2];
                    a[i, col[(int)rows[i][3]]] = 1;
                    pl[i, 0] = rows[i][4];
                    w[i, i] = rows[i][5];
                }
                Matrix dx;
                try
                {
                    dx = (a.Transpose() * w * a).InvertGaussJordan() * (a.Transpose() * w * pl);
                }
                catch (Exception)
                {
                    return false;
                }
                for (int k = 0; k < 3; k++) x[k] += dx[k, 0];
                for (int sys = 0; sys < 4; sys++) if (col[sys] >= 0) x[3 + sys] += dx[col[sys], 0];
                converged = near && Math.Sqrt(dx[0, 0] * dx[0, 0] + dx[1, 0] * dx[1, 0] + dx[2, 0] * dx[2, 0]) < 1e-3;
            }
            if (!converged) return false;
            GeoPosition g = new SpatialPosition(x[0], x[1], x[2]).ConvertToGeoPosition();
            result.b = g.b;
            result.l = g.l;
            result.h = g.h - antH;
            return true;
        }

        /// <summary>The broadcast ionosphere (given on GPS L1) scaled to the band-1 frequency of prn.</summary>
        internal double IonFactor(int prn)
        {
            int sys = Constant.GetSatSys(prn);
            double f = sys == 1 ? Constant.GetGloL1Fre(channel[prn]) : sys == 2 ? 1561.098e6 : 1575.42e6;
            return 1575.42e6 * 1575.42e6 / (f * f);
        }

        /// <summary>
        /// Position (ECEF at transmission, not rotated), clock (s) and band-1 code group delay (m) of
        /// prn, at the transmit time given by the code and the satellite clock.
        /// </summary>
        private bool SatState(int prn, out SpatialPosition pos, out double clk, out double tgd)
        {
            int no = 0, sys = Constant.GetSatSys(prn, ref no);
            GPStime t = EpochTime - code1[prn] / Constant.CLIGHT;
            pos = null;
            clk = 0;
            tgd = 0;
            for (int k = 0; k < 2; k++)
            {
                GPStime tt = t - clk;
                short ch = 0;
                bool ok = sys == 0 ? Satellite.GetPositionBRDC(tt, no, out pos, out clk)
                    : sys == 1 ? GloSatellite.GetGloSatPosInPZ90(no, tt, out pos, out clk, out ch)
                    : sys == 2 ? CmpSatellite.GetPositionBRDC(tt, no, out pos, out clk)
                    : GalSatellite.GetPositionBRDC(tt, no, out pos, out clk);
                if (!ok) return false;
                if (sys == 1) channel[prn] = ch;
            }
            if (sys == 0) tgd = Satellite.Nearest(Satellite.broadcastEphemeris, no, t)?.dTGD ?? 0;
            else if (sys == 2) tgd = CmpSatellite.Nearest(no, t)?.dTGD ?? 0;
            else if (sys == 3) tgd = GalSatellite.Nearest(no, t)?.BGD2 ?? 0;
            tgd *= Constant.CLIGHT;
            return true;
        }

        /// <summary>The satellite position turned by the Earth rotation during the signal travel to rcv.</summary>
        private static SpatialPosition Rotate(SpatialPosition s, SpatialPosition rcv)
        {
            double a = Constant.OmegaE_GPS * SpatialPosition.Distance(s, rcv) / Constant.CLIGHT;
            return new SpatialPosition(Math.Cos(a) * s.x + Math.Sin(a) * s.y, -Math.Sin(a) * s.x + Math.Cos(a) * s.y, s.z);
        }
    }

    /// <summary>The differenced-epoch base: phases (cycles), GLONASS channels and the PRNs above the cut-off angle.</summary>
    public class BaseObsData
    {
        public const int MaxPrn = 135;

        public GPStime EpochTime = new GPStime();
        public double[] L1 = new double[MaxPrn];
        public double[] L2 = new double[MaxPrn];
        public int[] channel = new int[MaxPrn];
        public List<int> prnForL1AboveCutAngle = new List<int>();
        public List<int> prnForL2AboveCutAngle = new List<int>();
        public List<int> prnForL1L2AboveCutAngle = new List<int>();
    }

    /// <summary>
    /// Between-receiver single differences of an epoch, rover (B) minus base (A), by PRN: phases L1/L2
    /// (cycles), codes CA = CM (band 1) and CY (band 2) in metres, and each receiver's elevation.
    /// </summary>
    public class SdObsData : BaseObsData
    {
        public double[] CA = new double[MaxPrn];
        public double[] CM = new double[MaxPrn];
        public double[] CY = new double[MaxPrn];
        public double[] AEle = new double[MaxPrn];
        public double[] BEle = new double[MaxPrn];
        public List<int> prnForSolve = new List<int>();
        private readonly TropType tropType;
        private readonly SpatialPosition[] satA = new SpatialPosition[MaxPrn], satB = new SpatialPosition[MaxPrn];
        private readonly double[] aAzi = new double[MaxPrn], bAzi = new double[MaxPrn];
        private SpatialPosition keyA, keyB;
        private GeoPosition geoA, geoB;

        public SdObsData(TropType tropType)
        {
            this.tropType = tropType;
        }

        /// <summary>Differences the satellites both receivers see (after UpdateDetailInfo on each).</summary>
        public void GetDataFromUdObsData(UdObsData a, UdObsData b)
        {
            EpochTime = a.EpochTime.Clone();
            foreach (int prn in a.prns)
            {
                if (prn >= MaxPrn || a.satPos[prn] == null || b.satPos[prn] == null || b.code1[prn] == 0) continue;
                bool one = a.phase1[prn] != 0 && b.phase1[prn] != 0;
                bool two = a.phase2[prn] != 0 && b.phase2[prn] != 0 && a.code2[prn] != 0 && b.code2[prn] != 0;
                satA[prn] = a.satPos[prn];
                satB[prn] = b.satPos[prn];
                AEle[prn] = a.ele[prn];
                BEle[prn] = b.ele[prn];
                aAzi[prn] = a.azi[prn];
                bAzi[prn] = b.azi[prn];
                channel[prn] = b.channel[prn] != 0 ? b.channel[prn] : a.channel[prn];
                CA[prn] = CM[prn] = b.code1[prn] - a.code1[prn];
                if (one) L1[prn] = b.phase1[prn] - a.phase1[prn];
                if (two)
                {
                    L2[prn] = b.phase2[prn] - a.phase2[prn];
                    CY[prn] = b.code2[prn] - a.code2[prn];
                }
                if (!a.above[prn] || !b.above[prn]) continue;
                if (one) prnForL1AboveCutAngle.Add(prn);
                if (two) prnForL2AboveCutAngle.Add(prn);
                if (one && two) prnForL1L2AboveCutAngle.Add(prn);
            }
            prnForSolve = new List<int>(prnForL1AboveCutAngle);
        }

        /// <summary>
        /// The modelled single difference of prn, m: rover range minus base range, plus the troposphere
        /// difference, minus factor times the broadcast-ionosphere difference (factor: the band's
        /// ionosphere relative to GPS L1, 1 for L1, 0 for none); vec gets its derivative by the rover
        /// position (the unit vector from the satellite to the rover).
        /// </summary>
        public void GetPhaseModSdf(double factor, int prn, SpatialPosition basePos, SpatialPosition roverPos, out double[] vec, out double mod)
        {
            vec = null;
            mod = 0;
            double range = 0;
            GetPhaseModSdf(factor, prn, basePos, roverPos, ref vec, ref range, ref mod);
        }

        /// <summary>As above; range also gets the plain geometric difference, m.</summary>
        public void GetPhaseModSdf(double factor, int prn, SpatialPosition basePos, SpatialPosition roverPos, ref double[] vec, ref double range, ref double mod)
        {
            double ra = SpatialPosition.Distance(satA[prn], basePos), rb = SpatialPosition.Distance(satB[prn], roverPos);
            vec = new[] { (roverPos.x - satB[prn].x) / rb, (roverPos.y - satB[prn].y) / rb, (roverPos.z - satB[prn].z) / rb };
            range = rb - ra;
            GeoPosition ga = Geo(basePos, ref keyA, ref geoA), gb = Geo(roverPos, ref keyB, ref geoB);
            double trop = TropDelay.GetTropDelay(gb, BEle[prn]) - TropDelay.GetTropDelay(ga, AEle[prn]);
            double ion = factor == 0 ? 0 : IonDelay.GetIonDelay(EpochTime, gb, bAzi[prn], BEle[prn]) - IonDelay.GetIonDelay(EpochTime, ga, aAzi[prn], AEle[prn]);
            mod = range + trop - factor * ion;
        }

        /// <summary>The geodetic position of p, kept while p stays the same.</summary>
        private static GeoPosition Geo(SpatialPosition p, ref SpatialPosition key, ref GeoPosition geo)
        {
            if (key == null || key.x != p.x || key.y != p.y || key.z != p.z)
            {
                key = p.Clone();
                geo = p.ConvertToGeoPosition();
            }
            return geo;
        }
    }
}
