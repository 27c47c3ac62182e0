/*
 * Holds one satellite's navigation and clock parameters as a value type. Save writes them as eight
 * text lines with Fortran-style D exponents. GetNavData and FromNavData convert to and from
 * GPSData.NavData, mapping the same fields in opposite directions. The clock epoch goes through
 * GPStime as a week plus seconds. Several double fields are truncated to int on the way out, so a
 * round trip loses their fractional parts.
 */
using System;
using System.IO;
using System.Globalization;

namespace Code
{
    /// <summary>
    /// A mutable struct, so each copy carries its own fields; FromNavData overwrites the instance
    /// it is called on.
    /// </summary>
    public struct GpsSat
    {
        public Int16 Prn;
        /// <summary>
        /// Clock reference epoch; Save prints its calendar parts directly, while the NavData
        /// conversions pass it through GPStime as week and seconds.
        /// </summary>
        public DateTime TOC;
        public double Clockd;
        public double Clockv;
        public double Clocka;

        public double IODE;
        public double Crs;
        public double deltan;
        public double M0;

        public double Cuc;
        public double E;
        public double Cus;
        /// <summary>
        /// Passed to and from NavData.dSqr_A unchanged.
        /// </summary>
        public double sA; //DA

        /// <summary>
        /// Combined with GpsWeek in GetNavData to build the NavData reference time.
        /// </summary>
        public double TOE;
        public double Cic;
        public double Omega;
        public double Cis;

        public double I0; //Io
        public double Crc;
        public double W;
        public double Omegadot;

        public double Idot;
        /// <summary>
        /// L2, L2P, SateHealth and IODE are doubles here but are cast to int in GetNavData,
        /// dropping any fraction.
        /// </summary>
        public double L2;
        public double GpsWeek;
        public double L2P;

        public double SateN;
        public double SateHealth;
        public double TGD;
        public double IODC;

        public double Tom;  // Transmission time

        /// <summary>
        /// The first line holds the PRN, the TOC split into two-digit year, month, day, hour and
        /// minute, the seconds, and the three clock terms. Each later line holds four values after
        /// four spaces of indent. The stream is neither flushed nor closed here.
        /// </summary>
        public void Save(StreamWriter fs)
        {
            //Write the data
            int tmp = this.TOC.Year - 1900;
            // Reduces the year to two digits: 2023 gives 123, then 23; 1998 gives 98 and stays.
            if (tmp >= 100) tmp -= 100;

            string t1 = string.Format(CultureInfo.InvariantCulture, "{0,-02:d2} {1,-02:00} {2,02:d} {3,2:d} {4,2:d} {5,2:d} {6,4:0.0} {7,19:e11} {8,19:e11} {9,19:e11}",
                this.Prn, tmp, this.TOC.Month, this.TOC.Day, this.TOC.Hour, this.TOC.Minute, (float)this.TOC.Second, this.Clockd, this.Clockv, this.Clocka);

            // .NET exponent formats print at least three exponent digits, so 0.000123 becomes
            // 1.23000000000e-004, and replacing e-0 with D- yields 1.23000000000D-04. An exponent
            // of 100 or more does not match and keeps its e.
            t1 = t1.Replace("e+0", "D+");
            t1 = t1.Replace("e-0", "D-");
            fs.WriteLine(t1);

            t1 = string.Format(CultureInfo.InvariantCulture, "    {0,19:e11} {1,19:e11} {2,19:e11} {3,19:e11}", this.IODE, this.Crs, this.deltan, this.M0);
            t1 = t1.Replace("e+0", "D+");
            t1 = t1.Replace("e-0", "D-");
            fs.WriteLine(t1);

            t1 = string.Format(CultureInfo.InvariantCulture, "    {0,19:e11} {1,19:e11} {2,19:e11} {3,19:e11}", this.Cuc, this.E, this.Cus, this.sA);
            t1 = t1.Replace("e+0", "D+");
            t1 = t1.Replace("e-0", "D-");
            fs.WriteLine(t1);

            t1 = string.Format(CultureInfo.InvariantCulture, "    {0,19:e11} {1,19:e11} {2,19:e11} {3,19:e11}", this.TOE, this.Cic, this.Omega, this.Cis);
            t1 = t1.Replace("e+0", "D+");
            t1 = t1.Replace("e-0", "D-");
            fs.WriteLine(t1);

            t1 = string.Format(CultureInfo.InvariantCulture, "    {0,19:e11} {1,19:e11} {2,19:e11} {3,19:e11}", this.I0, this.Crc, this.W, this.Omegadot);
            t1 = t1.Replace("e+0", "D+");
            t1 = t1.Replace("e-0", "D-");
            fs.WriteLine(t1);

            t1 = string.Format(CultureInfo.InvariantCulture, "    {0,19:e11} {1,19:e11} {2,19:e11} {3,19:e11}", this.Idot, this.L2, this.GpsWeek, this.L2P);
            t1 = t1.Replace("e+0", "D+");
            t1 = t1.Replace("e-0", "D-");
            fs.WriteLine(t1);

            t1 = string.Format(CultureInfo.InvariantCulture, "    {0,19:e11} {1,19:e11} {2,19:e11} {3,19:e11}", this.SateN, this.SateHealth, this.TGD, this.IODC);
            t1 = t1.Replace("e+0", "D+");
            t1 = t1.Replace("e-0", "D-");
            fs.WriteLine(t1);

            // Only Tom is data; the three zeros fill the line to four columns and print as
            // 0.00000000000D+00.
            t1 = string.Format(CultureInfo.InvariantCulture, "    {0,19:e11} {1,19:e11} {2,19:e11} {3,19:e11}", this.Tom, 0, 0, 0);
            t1 = t1.Replace("e+0", "D+");
            t1 = t1.Replace("e-0", "D-");
            fs.WriteLine(t1);
        }

        /// <summary>
        /// Copies fields one to one, except the TOC, which is split into GPS week and
        /// second-of-week.
        /// </summary>
        public GPSData.NavData GetNavData()
        {
            GPSData.NavData tmp = new GPSData.NavData();

            tmp.ulPRN = (UInt64)this.Prn;

            GPSData.GPStime t2 = new GPSData.GPStime(this.TOC);

            tmp.lToc = t2.Second;
            // This week comes from TOC, while ulRefWeek below comes from the GpsWeek field, so the
            // two may differ.
            tmp.lWeek = (int)t2.Week;

            tmp.dAf2 = this.Clocka;
            tmp.dAf1 = this.Clockv;
            tmp.dAf0 = this.Clockd;

            tmp.iIODE = (int)this.IODE;
            tmp.dCrs = this.Crs;
            tmp.dDlta_N = this.deltan;    //Mean Motion Diff(C/A)
            tmp.dM0 = this.M0;

            tmp.dCuc = this.Cuc;
            tmp.dE = this.E;
            tmp.dCus = this.Cus;
            tmp.dSqr_A = this.sA;

            tmp.lToe = this.TOE;
            tmp.dCic = this.Cic;
            tmp.dOmega = this.Omega;
            tmp.dCis = this.Cis;

            tmp.dI = this.I0;
            tmp.dCrc = this.Crc;
            tmp.dW = this.W;
            tmp.dOmegaDot = this.Omegadot;

            tmp.dIdot = this.Idot;
            tmp.iL2 = (int)this.L2;
            tmp.ulRefWeek = (UInt64)this.GpsWeek;
            tmp.iL2p = (int)this.L2P;

            tmp.dSatPrec = this.SateN;
            tmp.iSatHealth = (int)this.SateHealth;
            tmp.dTGD = this.TGD;
            tmp.dIODC = (int)this.IODC;
            tmp.tom = this.Tom;

            // The reference time is built from the week and TOE, not from TOC. FromNavData reads
            // TOC back from lWeek and lToc instead.
            tmp.referenceTime = new GPSData.GPStime((int)tmp.ulRefWeek, tmp.lToe);

            return tmp;
        }

        /// <summary>
        /// Reverses GetNavData and overwrites every field of this instance; NavData int fields
        /// widen back to double without loss.
        /// </summary>
        public void FromNavData(GPSData.NavData nav)
        {
            this.Prn = (Int16)nav.ulPRN;
            // Rebuilds the TOC date from the week and second that GetNavData stored.
            this.TOC = new GPSData.GPStime((int)nav.lWeek, nav.lToc).datetime;

            this.Clocka = nav.dAf2;
            this.Clockv = nav.dAf1;
            this.Clockd = nav.dAf0;

            this.IODE = nav.iIODE;
            this.Crs = nav.dCrs;
            this.deltan = nav.dDlta_N;    //Mean Motion Diff(C/A)
            this.M0 = nav.dM0;

            this.Cuc = nav.dCuc;
            this.E = nav.dE;
            this.Cus = nav.dCus;
            this.sA = nav.dSqr_A;

            this.TOE = nav.lToe;
            this.Cic = nav.dCic;
            this.Omega = nav.dOmega;
            this.Cis = nav.dCis;

            this.I0 = nav.dI;
            this.Crc = nav.dCrc;
            this.W = nav.dW;
            this.Omegadot = nav.dOmegaDot;

            this.Idot = nav.dIdot;
            this.L2 = nav.iL2;
            this.L2P = nav.iL2p;
            this.GpsWeek = nav.ulRefWeek;
            this.SateN = nav.dSatPrec;
            this.SateHealth = nav.iSatHealth;
            this.TGD = nav.dTGD;
            this.IODC = nav.dIODC;
            this.Tom = nav.tom;
        }
    }
}
