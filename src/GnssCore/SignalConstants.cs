/*
 * Holds the speed of light and the carrier frequencies (in hertz) for BeiDou, GPS and GLONASS,
 * plus wavelengths in metres derived from them, all set once in the static constructor.
 */
namespace GnssCore
{
    internal class SignalConstants
    {
        public static readonly double SpeedOfLight;
        public static readonly double BeidouB1Frequency;
        public static readonly double BeidouB2Frequency;
        public static readonly double BeidouB3Frequency;
        public static readonly double BeidouB1Wavelength;
        public static readonly double BeidouB2Wavelength;
        public static readonly double BeidouB3Wavelength;
        public static readonly double GpsL1Frequency;
        public static readonly double GpsL2Frequency;
        public static readonly double GpsL5Frequency;
        public static readonly double GpsL1Wavelength;
        public static readonly double GpsL2Wavelength;
        public static readonly double GpsL5Wavelength;
        public static readonly double GlonassG1Frequency;
        public static readonly double GlonassG2Frequency;
        public static readonly double FixedValueHigh;
        public static readonly double FixedValueLow;

        /// <summary>
        /// SpeedOfLight must be assigned first because every wavelength below divides by it; moved
        /// later, the wavelengths would be computed from 0 and come out 0. For example,
        /// GpsL1Wavelength = 299792458 / 1575420000 ≈ 0.1903 m, and GpsL2Wavelength ≈ 0.2442 m.
        /// </summary>
        static SignalConstants()
        {
            SpeedOfLight = 299792458.0;
            BeidouB1Frequency = 1561098000.0;
            BeidouB2Frequency = 1207140000.0;
            BeidouB3Frequency = 1268520000.0;
            BeidouB1Wavelength = SpeedOfLight / BeidouB1Frequency;
            BeidouB2Wavelength = SpeedOfLight / BeidouB2Frequency;
            BeidouB3Wavelength = SpeedOfLight / BeidouB3Frequency;
            GpsL1Frequency = 1575420000.0;
            GpsL2Frequency = 1227600000.0;
            GpsL5Frequency = 1176450000.0;
            GpsL1Wavelength = SpeedOfLight / GpsL1Frequency;
            GpsL2Wavelength = SpeedOfLight / GpsL2Frequency;
            GpsL5Wavelength = SpeedOfLight / GpsL5Frequency;
            // Only frequencies are set for GLONASS; no GLONASS wavelengths are derived here.
            GlonassG1Frequency = 1602000000.0;
            GlonassG2Frequency = 1246000000.0;
            FixedValueHigh = 562500.0;
            FixedValueLow = 437500.0;
        }
    }
}
