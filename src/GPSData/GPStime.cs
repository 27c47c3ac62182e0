using System;

namespace GPSData
{
    /// <summary>
    /// GNSS time as GPS week and seconds of week. The calendar form (datetime) is GPS time,
    /// with no leap seconds applied.
    /// </summary>
    [Serializable]
    public class GPStime : IComparable<GPStime>, IComparable
    {
        public const double SecondsOfWeek = 604800.0;
        private static readonly DateTime GpsStart = new DateTime(1980, 1, 6, 0, 0, 0);

        public int Week;
        public double Second;

        public GPStime()
        {
        }

        public GPStime(int week, double second)
        {
            Week = week;
            Second = second;
            Normalize();
        }

        public GPStime(DateTime time)
        {
            datetime = time;
        }

        public GPStime(int year, int month, int day, int hour, int minute, double second)
        {
            datetime = new DateTime(year, month, day, hour, minute, 0).AddTicks((long)Math.Round(second * TimeSpan.TicksPerSecond));
        }

        public GPStime(GPStime time)
        {
            Week = time.Week;
            Second = time.Second;
        }

        /// <summary>Seconds since the GPS epoch.</summary>
        public double TotalSecond
        {
            get { return Week * SecondsOfWeek + Second; }
        }

        public DateTime datetime
        {
            get { return GpsStart.AddDays(Week * 7.0).AddTicks((long)Math.Round(Second * TimeSpan.TicksPerSecond)); }
            set
            {
                TimeSpan span = value - GpsStart;
                Week = (int)Math.Floor(span.TotalDays / 7.0);
                Second = (span.Ticks - Week * 7L * TimeSpan.TicksPerDay) / (double)TimeSpan.TicksPerSecond;
            }
        }

        /// <summary>The whole-second calendar time; frac gets the fraction of a second left over.</summary>
        public DateTime ConvertToDatetime(out double frac)
        {
            double whole = Math.Floor(Second + 1e-9);
            frac = Math.Max(0.0, Second - whole);
            return GpsStart.AddDays(Week * 7.0).AddSeconds(whole);
        }

        public GPStime Clone()
        {
            return new GPStime(Week, Second);
        }

        private void Normalize()
        {
            if (Second >= SecondsOfWeek || Second < 0)
            {
                int w = (int)Math.Floor(Second / SecondsOfWeek);
                Week += w;
                Second -= w * SecondsOfWeek;
            }
        }

        public static double operator -(GPStime a, GPStime b)
        {
            return (a.Week - b.Week) * SecondsOfWeek + (a.Second - b.Second);
        }

        public static GPStime operator -(GPStime a, double seconds)
        {
            return new GPStime(a.Week, a.Second - seconds);
        }

        public static GPStime operator +(GPStime a, double seconds)
        {
            return new GPStime(a.Week, a.Second + seconds);
        }

        public static bool operator ==(GPStime a, GPStime b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return false;
            return a.Equals(b);
        }

        public static bool operator !=(GPStime a, GPStime b)
        {
            return !(a == b);
        }

        public static bool operator <(GPStime a, GPStime b) { return a.CompareTo(b) < 0; }
        public static bool operator >(GPStime a, GPStime b) { return a.CompareTo(b) > 0; }
        public static bool operator <=(GPStime a, GPStime b) { return a.CompareTo(b) <= 0; }
        public static bool operator >=(GPStime a, GPStime b) { return a.CompareTo(b) >= 0; }

        /// <summary>Times within a microsecond are equal.</summary>
        public int CompareTo(GPStime other)
        {
            double d = this - other;
            if (Math.Abs(d) < 1e-6) return 0;
            return d < 0 ? -1 : 1;
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo((GPStime)obj);
        }

        public bool Equals(GPStime other)
        {
            return !ReferenceEquals(other, null) && CompareTo(other) == 0;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as GPStime);
        }

        public override int GetHashCode()
        {
            return Math.Round(TotalSecond, 5).GetHashCode();
        }

        public override string ToString()
        {
            return Week + " " + Second.ToString("F3");
        }
    }
}
