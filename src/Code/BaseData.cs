/*
 * Holds the speed of light in m/s and carrier frequencies in Hz, with each wavelength in metres
 * derived as C divided by its frequency.
 */
namespace Code
{
    class BaseData
    {
        public BaseData() { }
        public static readonly double C = 299792458.0;
        public static readonly double cf1 = 1561098000.0;
        public static readonly double cf2 = 1207140000.0;
        public static readonly double cf5 = 1268520000.0;
        /// <summary>
        /// Static fields initialise in textual order, so C and the frequencies must stay above
        /// these divisions or the wavelengths come out 0.
        /// </summary>
        public static readonly double cl1 = C / cf1;
        public static readonly double cl2 = C / cf2;
        public static readonly double cl5 = C / cf5;

        public static readonly double gf1 = 1575420000.0;
        public static readonly double gf2 = 1227600000.0;
        public static readonly double gf5 = 1176450000.0;
        public static readonly double gl1 = C / gf1;
        public static readonly double gl2 = C / gf2;
        public static readonly double gl5 = C / gf5;

        /// <summary>
        /// A GLONASS carrier is base plus channel number times step, e.g. channel -7 on L1 gives
        /// 1602000000 - 7*562500 = 1598062500 Hz.
        /// </summary>
        public static readonly double GLO_FREQU_L1_BASE = 1602000000.0;
        public static readonly double GLO_FREQU_L2_BASE = 1246000000.0;
        public static readonly double GLO_FREQU_L1_STEP = 562500.0;
        public static readonly double GLO_FREQU_L2_STEP = 437500.0;

    }
}
