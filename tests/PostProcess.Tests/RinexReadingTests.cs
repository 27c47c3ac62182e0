using System.Collections.Generic;
using System.IO;
using Code;
using GPSData;
using Xunit;

namespace PostProcess.Tests
{
    public class RinexReadingTests
    {
        [Fact]
        public void Load_OFile_reads_a_RINEX3_observation_file()
        {
            var epochs = new List<EpochObserv>();
            var header = new RinexHeader();
            Assert.True(RinexDecoder.Load_OFile(TestData.File("BASE0750.24O"), epochs, ref header));

            Assert.Equal(240, epochs.Count);
            Assert.Equal("BASE", header.markerName.Trim());
            Assert.Equal(15.0, header.dataInterval);
            Assert.Equal(-2263483.8885, header.approxPosX, 4);
            // first epoch 2024-03-15 02:00:00 GPS: week 2305, day 5
            Assert.Equal(2305, epochs[0].EpochTime.Week);
            Assert.Equal(5 * 86400 + 7200, epochs[0].EpochTime.Second, 6);
            Assert.Equal(15.0, epochs[1].EpochTime - epochs[0].EpochTime, 6);
            Assert.Equal(8, epochs[0].Gps.obsnum);
            GpsObsev g10 = epochs[0].Gps.GpsObsevN[0];
            Assert.Equal(10, g10.Prn);
            Assert.Equal(FirstValue("BASE0750.24O", "G10", 0), g10.C1, 3);
            Assert.Equal(FirstValue("BASE0750.24O", "G10", 1), g10.L1, 3);
            Assert.Equal(FirstValue("BASE0750.24O", "G10", 4), g10.L2, 3);
        }

        [Fact]
        public void Load_OFile_rejects_a_file_without_the_version_label()
        {
            string dir = TestData.NewTempDir();
            string bad = Path.Combine(dir, "bad.rnx");
            string[] lines = File.ReadAllLines(TestData.File("BASE0750.24O"));
            lines[0] = lines[0].Substring(0, 60) + "RINEX VERSION";
            File.WriteAllLines(bad, lines);
            var header = new RinexHeader();
            Assert.False(RinexDecoder.Load_OFile(bad, new List<EpochObserv>(), ref header));
        }

        [Fact]
        public void Load_NAVFile_reads_RINEX3_GPS_ephemerides()
        {
            var gps = new List<NavData>();
            var glo = new List<GLONav>();
            var cmp = new List<CMPNav>();
            var gal = new List<GALNav>();
            var ion = new NFileHeader();
            Assert.True(RinexDecoder.Load_NAVFile(TestData.File("BASE0750.24N"), "", "", "", ref gps, ref glo, ref cmp, ref gal, ref ion));

            Assert.Equal(9, gps.Count);
            NavData g10 = gps.Find(n => n.ulPRN == 10);
            Assert.NotNull(g10);
            Assert.Equal(439200.0, g10.lToe);
            Assert.Equal(1.1176e-08, ion.A0, 12);
            Assert.Equal(1.0445e+05, ion.B0, 3);
        }

        /// <summary>The n-th value on the first data line of a satellite, read from the file's columns.</summary>
        static double FirstValue(string file, string sat, int n)
        {
            foreach (string l in File.ReadLines(TestData.File(file)))
            {
                if (l.StartsWith(sat))
                    return double.Parse(l.Substring(3 + 16 * n, 14), System.Globalization.CultureInfo.InvariantCulture);
            }
            return double.NaN;
        }
    }
}
