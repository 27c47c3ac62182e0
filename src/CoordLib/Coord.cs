using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace QUADATIA.CoordLib
{
    /// <summary>An ellipsoid: semi-major axis a (m) and inverse flattening invf.</summary>
    [Serializable]
    public class Ellipse
    {
        public string Name;
        public double a;
        public double invf;

        public Ellipse(string name, double a, double invf)
        {
            Name = name;
            this.a = a;
            this.invf = invf;
        }
    }

    /// <summary>
    /// The project's coordinate system: the target ellipsoid, the seven parameters from WGS-84 to
    /// it, and the transverse Mercator (Gauss–Krüger) projection of its plane grid. The defaults
    /// are WGS-84, no shift, scale 1 on the central meridian, false easting 500 km.
    /// </summary>
    [Serializable]
    public class QUADATIADatumPar
    {
        /// <summary>Target ellipsoid, looked up by name in QUADATIATempPar.pEllipser; WGS-84 when not found.</summary>
        public string EllipseName = "WGS84";
        /// <summary>WGS-84 → target (Bursa–Wolf, coordinate-frame rotation): shifts DX, DY, DZ in m, rotations RX, RY, RZ in arc seconds, Scale in ppm.</summary>
        public double DX, DY, DZ, RX, RY, RZ, Scale;
        /// <summary>Central meridian, degrees east; NaN takes the 3° zone of the first point converted (kept in QUADATIATempPar).</summary>
        public double CentralMeridian = double.NaN;
        /// <summary>Scale factor on the central meridian.</summary>
        public double K0 = 1.0;
        /// <summary>False northing and false easting, m.</summary>
        public double FalseNorthing = 0.0, FalseEasting = 500000.0;
    }

    /// <summary>Working values of the conversions: the ellipsoid table and the central meridian in use.</summary>
    [Serializable]
    public class QUADATIATempPar
    {
        /// <summary>The ellipsoids the datum can name (DatumReader.ReadEllipses).</summary>
        public List<Ellipse> pEllipser = DatumReader.DefaultEllipses();
        /// <summary>Central meridian fixed by the first conversion when the datum leaves it open, degrees.</summary>
        public double CentralMeridian = double.NaN;
    }

    /// <summary>Reads the ellipsoid table.</summary>
    public static class DatumReader
    {
        /// <summary>
        /// One ellipsoid a line: name, semi-major axis (m), inverse flattening, separated by blanks,
        /// tabs or commas; lines that do not end in two numbers are skipped. A missing file, or one
        /// without any ellipsoid, gives the built-in table.
        /// </summary>
        public static List<Ellipse> ReadEllipses(string path)
        {
            List<Ellipse> list = new List<Ellipse>();
            if (File.Exists(path))
            {
                foreach (string line in File.ReadAllLines(path))
                {
                    string[] s = line.Split(new char[] { ' ', '\t', ',' }, StringSplitOptions.RemoveEmptyEntries);
                    double a, invf;
                    if (s.Length >= 3 && double.TryParse(s[s.Length - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                        && double.TryParse(s[s.Length - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out invf))
                    {
                        list.Add(new Ellipse(string.Join(" ", s, 0, s.Length - 2), a, invf));
                    }
                }
            }
            return list.Count > 0 ? list : DefaultEllipses();
        }

        internal static List<Ellipse> DefaultEllipses()
        {
            return new List<Ellipse>
            {
                new Ellipse("WGS84", 6378137.0, 298.257223563),
                new Ellipse("CGCS2000", 6378137.0, 298.257222101),
                new Ellipse("Krassovsky", 6378245.0, 298.3),
                new Ellipse("IAG75", 6378140.0, 298.257)
            };
        }
    }

    /// <summary>
    /// Coordinate conversions. Latitude B and longitude L are in radians, heights in metres; plane
    /// coordinates are n (north, x), e (east, y) and u (ellipsoidal height on the target datum).
    /// </summary>
    public static class Coord
    {
        /// <summary>WGS-84 geodetic B, L, H to the project grid n, e and height u.</summary>
        public static void BLHtoxyh(QUADATIADatumPar datumPar, QUADATIATempPar tempPar, double B, double L, double H, ref double n, ref double e, ref double u)
        {
            double X = 0, Y = 0, Z = 0, b = 0, l = 0;
            BtoX(6378137.0, 298.257223563, B, L, H, ref X, ref Y, ref Z);
            double s = 1 + datumPar.Scale * 1e-6;
            double[] r = Rotations(datumPar);
            double x2 = datumPar.DX + s * (X + r[2] * Y - r[1] * Z);
            double y2 = datumPar.DY + s * (-r[2] * X + Y + r[0] * Z);
            double z2 = datumPar.DZ + s * (r[1] * X - r[0] * Y + Z);
            Ellipse el = GetEllipse(datumPar, tempPar);
            XtoB(el.a, el.invf, x2, y2, z2, ref b, ref l, ref u);
            double L0 = double.IsNaN(datumPar.CentralMeridian) ? tempPar.CentralMeridian : datumPar.CentralMeridian;
            if (double.IsNaN(L0))
            {
                L0 = tempPar.CentralMeridian = 3.0 * Math.Round(l * 180.0 / Math.PI / 3.0);
            }
            double[] a = Kruger(el, true);
            double ecc = Math.Sqrt(1 / el.invf * (2 - 1 / el.invf));
            double dl = l - L0 * Math.PI / 180.0;
            double t = Math.Sinh(Atanh(Math.Sin(b)) - ecc * Atanh(ecc * Math.Sin(b)));
            double xi0 = Math.Atan2(t, Math.Cos(dl)), eta0 = Atanh(Math.Sin(dl) / Math.Sqrt(1 + t * t));
            double xi = xi0, eta = eta0;
            for (int j = 1; j <= 6; j++)
            {
                xi += a[j] * Math.Sin(2 * j * xi0) * Math.Cosh(2 * j * eta0);
                eta += a[j] * Math.Cos(2 * j * xi0) * Math.Sinh(2 * j * eta0);
            }
            n = datumPar.FalseNorthing + datumPar.K0 * a[0] * xi;
            e = datumPar.FalseEasting + datumPar.K0 * a[0] * eta;
        }

        /// <summary>The project grid n, e and height u back to WGS-84 geodetic B, L, H (the inverse of BLHtoxyh).</summary>
        public static void xyhtoBLH(QUADATIADatumPar datumPar, QUADATIATempPar tempPar, double n, double e, double u, ref double B, ref double L, ref double H)
        {
            Ellipse el = GetEllipse(datumPar, tempPar);
            double L0 = double.IsNaN(datumPar.CentralMeridian) ? tempPar.CentralMeridian : datumPar.CentralMeridian;
            double[] bt = Kruger(el, false);
            double ecc = Math.Sqrt(1 / el.invf * (2 - 1 / el.invf));
            double xi = (n - datumPar.FalseNorthing) / (datumPar.K0 * bt[0]), eta = (e - datumPar.FalseEasting) / (datumPar.K0 * bt[0]);
            double xi0 = xi, eta0 = eta;
            for (int j = 1; j <= 6; j++)
            {
                xi0 -= bt[j] * Math.Sin(2 * j * xi) * Math.Cosh(2 * j * eta);
                eta0 -= bt[j] * Math.Cos(2 * j * xi) * Math.Sinh(2 * j * eta);
            }
            double chi = Math.Asin(Math.Sin(xi0) / Math.Cosh(eta0));
            double b = chi;
            for (int i = 0; i < 10; i++)
            {
                b = Math.Asin(Math.Tanh(Atanh(Math.Sin(chi)) + ecc * Atanh(ecc * Math.Sin(b))));
            }
            double l = L0 * Math.PI / 180.0 + Math.Atan2(Math.Sinh(eta0), Math.Cos(xi0));
            double x2 = 0, y2 = 0, z2 = 0;
            BtoX(el.a, el.invf, b, l, u, ref x2, ref y2, ref z2);
            // the inverse of the seven-parameter step, by fixed-point iteration on the small rotations
            double s = 1 + datumPar.Scale * 1e-6;
            double[] r = Rotations(datumPar);
            double dx = (x2 - datumPar.DX) / s, dy = (y2 - datumPar.DY) / s, dz = (z2 - datumPar.DZ) / s;
            double X = dx, Y = dy, Z = dz;
            for (int i = 0; i < 5; i++)
            {
                double X1 = dx - (r[2] * Y - r[1] * Z), Y1 = dy - (-r[2] * X + r[0] * Z), Z1 = dz - (r[1] * X - r[0] * Y);
                X = X1; Y = Y1; Z = Z1;
            }
            XtoB(6378137.0, 298.257223563, X, Y, Z, ref B, ref L, ref H);
        }

        /// <summary>Cartesian X, Y, Z (m) to geodetic B, L (rad) and height H (m) on the ellipsoid (a, invf).</summary>
        public static void XtoB(double a, double invf, double X, double Y, double Z, ref double B, ref double L, ref double H)
        {
            double f = 1 / invf, e2 = f * (2 - f);
            double p = Math.Sqrt(X * X + Y * Y);
            double b = Math.Atan2(Z, p * (1 - e2)), h = 0;
            for (int i = 0; i < 10; i++)
            {
                double sb = Math.Sin(b);
                double N = a / Math.Sqrt(1 - e2 * sb * sb);
                h = Math.Abs(Math.Cos(b)) > 1e-12 ? p / Math.Cos(b) - N : Math.Abs(Z) - N * (1 - e2);
                b = Math.Atan2(Z, p * (1 - e2 * N / (N + h)));
            }
            B = b;
            L = Math.Atan2(Y, X);
            H = h;
        }

        /// <summary>Geodetic B, L (rad) and height H (m) on the ellipsoid (a, invf) to Cartesian X, Y, Z (m).</summary>
        public static void BtoX(double a, double invf, double B, double L, double H, ref double X, ref double Y, ref double Z)
        {
            double f = 1 / invf, e2 = f * (2 - f);
            double sb = Math.Sin(B), cb = Math.Cos(B);
            double N = a / Math.Sqrt(1 - e2 * sb * sb);
            X = (N + H) * cb * Math.Cos(L);
            Y = (N + H) * cb * Math.Sin(L);
            Z = (N * (1 - e2) + H) * sb;
        }

        private static Ellipse GetEllipse(QUADATIADatumPar datumPar, QUADATIATempPar tempPar)
        {
            if (tempPar.pEllipser != null)
            {
                foreach (Ellipse el in tempPar.pEllipser)
                {
                    if (string.Equals(el.Name, datumPar.EllipseName, StringComparison.OrdinalIgnoreCase)) return el;
                }
            }
            return new Ellipse("WGS84", 6378137.0, 298.257223563);
        }

        /// <summary>Rotations of the datum in radians.</summary>
        private static double[] Rotations(QUADATIADatumPar d)
        {
            double k = Math.PI / 180.0 / 3600.0;
            return new double[] { d.RX * k, d.RY * k, d.RZ * k };
        }

        /// <summary>
        /// Krüger's series of the transverse Mercator to sixth order in n: [0] the rectifying radius
        /// A, [1..6] the forward (alpha) or inverse (beta) coefficients.
        /// </summary>
        private static double[] Kruger(Ellipse el, bool forward)
        {
            double f = 1 / el.invf, n = f / (2 - f), n2 = n * n, n3 = n2 * n, n4 = n3 * n, n5 = n4 * n, n6 = n5 * n;
            double A = el.a / (1 + n) * (1 + n2 / 4 + n4 / 64 + n6 / 256);
            if (forward)
            {
                return new double[] { A,
                    n / 2 - 2 * n2 / 3 + 5 * n3 / 16 + 41 * n4 / 180 - 127 * n5 / 288 + 7891 * n6 / 37800,
                    13 * n2 / 48 - 3 * n3 / 5 + 557 * n4 / 1440 + 281 * n5 / 630 - 1983433 * n6 / 1935360,
                    61 * n3 / 240 - 103 * n4 / 140 + 15061 * n5 / 26880 + 167603 * n6 / 181440,
                    49561 * n4 / 161280 - 179 * n5 / 168 + 6601661 * n6 / 7257600,
                    34729 * n5 / 80640 - 3418889 * n6 / 1995840,
                    212378941 * n6 / 319334400 };
            }
            return new double[] { A,
                n / 2 - 2 * n2 / 3 + 37 * n3 / 96 - n4 / 360 - 81 * n5 / 512 + 96199 * n6 / 604800,
                n2 / 48 + n3 / 15 - 437 * n4 / 1440 + 46 * n5 / 105 - 1118711 * n6 / 3870720,
                17 * n3 / 480 - 37 * n4 / 840 - 209 * n5 / 4480 + 5569 * n6 / 90720,
                4397 * n4 / 161280 - 11 * n5 / 504 - 830251 * n6 / 7257600,
                4583 * n5 / 161280 - 108847 * n6 / 3991680,
                20648693 * n6 / 638668800 };
        }

        private static double Atanh(double x)
        {
            return 0.5 * Math.Log((1 + x) / (1 - x));
        }
    }
}
