using System;
using Algorithm;

namespace Position
{
    /// <summary>WGS-84 ellipsoid constants used by the conversions below.</summary>
    internal static class Wgs84
    {
        public const double A = 6378137.0;
        public const double F = 1.0 / 298.257223563;
        public const double E2 = F * (2 - F);
    }

    /// <summary>Earth-centred Cartesian coordinates (WGS-84), m.</summary>
    [Serializable]
    public class SpatialPosition
    {
        public double x, y, z;

        public SpatialPosition()
        {
        }

        public SpatialPosition(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public SpatialPosition(SpatialPosition p) : this(p.x, p.y, p.z)
        {
        }

        public SpatialPosition Clone()
        {
            return new SpatialPosition(x, y, z);
        }

        public static double Distance(SpatialPosition a, SpatialPosition b)
        {
            double dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        /// <summary>Latitude, longitude (rad) and ellipsoidal height (m) on WGS-84.</summary>
        public GeoPosition ConvertToGeoPosition()
        {
            double p = Math.Sqrt(x * x + y * y);
            double b = Math.Atan2(z, p * (1 - Wgs84.E2)), h = 0;
            for (int i = 0; i < 10; i++)
            {
                double sb = Math.Sin(b);
                double n = Wgs84.A / Math.Sqrt(1 - Wgs84.E2 * sb * sb);
                h = Math.Abs(Math.Cos(b)) > 1e-12 ? p / Math.Cos(b) - n : Math.Abs(z) - n * (1 - Wgs84.E2);
                b = Math.Atan2(z, p * (1 - Wgs84.E2 * n / (n + h)));
            }
            return new GeoPosition(b, Math.Atan2(y, x), h);
        }

        /// <summary>This point in the topocentric frame (north, east, up) of the station <paramref name="origin"/>.</summary>
        public PlanePosition ConvertToZxdp(SpatialPosition origin)
        {
            Matrix r = PositionTransform.GetXYZToxyHDiffMatrix(origin.ConvertToGeoPosition());
            double dx = x - origin.x, dy = y - origin.y, dz = z - origin.z;
            PlanePosition p = new PlanePosition();
            p.n = r[0, 0] * dx + r[0, 1] * dy + r[0, 2] * dz;
            p.e = r[1, 0] * dx + r[1, 1] * dy + r[1, 2] * dz;
            p.u = r[2, 0] * dx + r[2, 1] * dy + r[2, 2] * dz;
            return p;
        }
    }

    /// <summary>Geodetic coordinates: latitude b and longitude l in radians, height h in metres.</summary>
    [Serializable]
    public class GeoPosition
    {
        public double b, l, h;

        public GeoPosition()
        {
        }

        public GeoPosition(double b, double l, double h)
        {
            this.b = b;
            this.l = l;
            this.h = h;
        }

        public GeoPosition Clone()
        {
            return new GeoPosition(b, l, h);
        }

        /// <summary>Cartesian coordinates on WGS-84.</summary>
        public SpatialPosition ConvertToSpatialPosition()
        {
            double sb = Math.Sin(b), cb = Math.Cos(b);
            double n = Wgs84.A / Math.Sqrt(1 - Wgs84.E2 * sb * sb);
            return new SpatialPosition((n + h) * cb * Math.Cos(l), (n + h) * cb * Math.Sin(l), (n * (1 - Wgs84.E2) + h) * sb);
        }
    }

    /// <summary>Plane or topocentric coordinates: north n, east e, up (or height) u, m.</summary>
    [Serializable]
    public class PlanePosition
    {
        public double n, e, u;

        public PlanePosition Clone()
        {
            return (PlanePosition)MemberwiseClone();
        }
    }

    public static class PositionTransform
    {
        /// <summary>The rotation from ECEF differences (X, Y, Z) to local north, east, up at <paramref name="geo"/>.</summary>
        public static Matrix GetXYZToxyHDiffMatrix(GeoPosition geo)
        {
            double sb = Math.Sin(geo.b), cb = Math.Cos(geo.b), sl = Math.Sin(geo.l), cl = Math.Cos(geo.l);
            Matrix r = new Matrix(3, 3);
            r[0, 0] = -sb * cl; r[0, 1] = -sb * sl; r[0, 2] = cb;
            r[1, 0] = -sl; r[1, 1] = cl; r[1, 2] = 0;
            r[2, 0] = cb * cl; r[2, 1] = cb * sl; r[2, 2] = sb;
            return r;
        }
    }
}
