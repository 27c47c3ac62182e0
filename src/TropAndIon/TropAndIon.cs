using System;
using GPSData;
using Position;

namespace TropAndIon
{
    /// <summary>Troposphere models a solution can use.</summary>
    public enum TropType
    {
        Saastamoinen
    }

    /// <summary>The broadcast (Klobuchar) ionosphere model on GPS L1.</summary>
    public static class IonDelay
    {
        private static double[] alpha = new double[4];
        private static double[] beta = new double[4];

        public static void SetIonParameter(double[] a, double[] b)
        {
            alpha = (double[])a.Clone();
            beta = (double[])b.Clone();
        }

        /// <summary>Back to no parameters: no ionospheric delay is modelled.</summary>
        public static void ReSetIonParameter()
        {
            alpha = new double[4];
            beta = new double[4];
        }

        /// <summary>The L1 delay, m, at GPS time t for a receiver at pos, azimuth and elevation in rad.</summary>
        public static double GetIonDelay(GPStime t, GeoPosition pos, double azimuth, double elevation)
        {
            if (alpha[0] == 0 && alpha[1] == 0 && alpha[2] == 0 && alpha[3] == 0) return 0;
            double e = elevation / Math.PI, phiU = pos.b / Math.PI, lamU = pos.l / Math.PI;
            double psi = 0.0137 / (e + 0.11) - 0.022;
            double phiI = phiU + psi * Math.Cos(azimuth);
            if (phiI > 0.416) phiI = 0.416; else if (phiI < -0.416) phiI = -0.416;
            double lamI = lamU + psi * Math.Sin(azimuth) / Math.Cos(phiI * Math.PI);
            double phiM = phiI + 0.064 * Math.Cos((lamI - 1.617) * Math.PI);
            double tt = 43200.0 * lamI + t.Second;
            tt -= Math.Floor(tt / 86400.0) * 86400.0;
            double f = 1.0 + 16.0 * Math.Pow(0.53 - e, 3);
            double amp = alpha[0] + phiM * (alpha[1] + phiM * (alpha[2] + phiM * alpha[3]));
            double per = beta[0] + phiM * (beta[1] + phiM * (beta[2] + phiM * beta[3]));
            if (amp < 0) amp = 0;
            if (per < 72000.0) per = 72000.0;
            double x = 2.0 * Math.PI * (tt - 50400.0) / per;
            double delay = Math.Abs(x) < 1.57 ? 5e-9 + amp * (1 + x * x * (-0.5 + x * x / 24.0)) : 5e-9;
            return Constant.CLIGHT * f * delay;
        }
    }

    /// <summary>The Saastamoinen troposphere model with the surface atmosphere set by the solution.</summary>
    public static class TropDelay
    {
        private static double temperature = 18.0, pressure = 1013.25, humidity = 50.0;

        /// <summary>Surface temperature (°C), pressure (hPa) and relative humidity (%).</summary>
        public static void SetAtmosphereParameter(double t, double p, double h)
        {
            temperature = t;
            pressure = p;
            humidity = h;
        }

        /// <summary>The slant delay, m, for a receiver at pos and an elevation in rad.</summary>
        public static double GetTropDelay(GeoPosition pos, double elevation)
        {
            if (pos.h < -100.0 || pos.h > 1e4 || elevation <= 0) return 0;
            double hgt = pos.h < 0 ? 0 : pos.h;
            // standard atmosphere scaled from the surface values to the station height
            double p = pressure * Math.Pow(1.0 - 2.2557e-5 * hgt, 5.2568);
            double t = temperature - 6.5e-3 * hgt + 273.16;
            double e = 6.108 * humidity / 100.0 * Math.Exp((17.15 * t - 4684.0) / (t - 38.45));
            double z = Math.PI / 2.0 - elevation;
            double trph = 0.0022768 * p / (1.0 - 0.00266 * Math.Cos(2.0 * pos.b) - 0.00028 * hgt / 1e3) / Math.Cos(z);
            double trpw = 0.002277 * (1255.0 / t + 0.05) * e / Math.Cos(z);
            return trph + trpw;
        }
    }
}
