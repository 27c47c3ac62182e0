using System;

namespace Code
{
    /// <summary>Settings of the RINEX writers in Rinex301: the time window and the optional types.</summary>
    public static class RinexBuilder
    {
        public static DateTime StartTime = DateTime.MinValue;
        public static DateTime EndTime = DateTime.MaxValue;
        public static bool IsWriteSNR = true;
        public static bool IsWriteDOP = true;
    }
}
