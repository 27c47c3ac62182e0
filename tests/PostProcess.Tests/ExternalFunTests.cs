using System;
using System.Collections.Generic;
using System.IO;
using Code;
using GPSData;
using Xunit;

namespace PostProcess.Tests
{
    public class ExternalFunTests
    {
        static List<EpochObserv> Epochs(out List<NavData> gps)
        {
            var epochs = new List<EpochObserv>();
            var header = new RinexHeader();
            RinexDecoder.Load_OFile(TestData.File("BASE0750.24O"), epochs, ref header);
            gps = new List<NavData>();
            var glo = new List<GLONav>();
            var cmp = new List<CMPNav>();
            var gal = new List<GALNav>();
            var ion = new NFileHeader();
            RinexDecoder.Load_NAVFile(TestData.File("BASE0750.24N"), "", "", "", ref gps, ref glo, ref cmp, ref gal, ref ion);
            return epochs;
        }

        [Fact]
        public void ConvertRinex_writes_a_RINEX_file_that_reads_back_the_same()
        {
            List<NavData> gps;
            List<EpochObserv> epochs = Epochs(out gps);
            string dir = TestData.NewTempDir();
            double[] blh = { 30.5 * Math.PI / 180, 114.3 * Math.PI / 180, 50 };

            int ret = ExternalFun.ConvertRinex("BASE0750.GNS", "BASE", "ANT", "RX", "123456", 1.5, 18, blh,
                epochs.ToArray(), gps.ToArray(), new GLONav[0], new CMPNav[0], new GALNav[0], dir);

            Assert.Equal(1, ret);
            string[] obs = Directory.GetFiles(dir, "*O.RNX");
            Assert.Single(obs);
            Assert.Single(Directory.GetFiles(dir, "*N.RNX"));
            var back = new List<EpochObserv>();
            var header = new RinexHeader();
            Assert.True(RinexDecoder.Load_OFile(obs[0], back, ref header));
            Assert.Equal("BASE", header.markerName.Trim());
            Assert.Equal(1.5, header.deltaH);
            Assert.Equal(epochs.Count, back.Count);
            for (int i = 0; i < epochs.Count; i++)
            {
                Assert.Equal(0, back[i].EpochTime - epochs[i].EpochTime, 6);
                Assert.Equal(epochs[i].Gps.obsnum, back[i].Gps.obsnum);
                for (int j = 0; j < epochs[i].Gps.obsnum; j++)
                {
                    GpsObsev a = epochs[i].Gps.GpsObsevN[j], b = back[i].Gps.GpsObsevN[j];
                    Assert.Equal(a.Prn, b.Prn);
                    Assert.Equal(new[] { a.C1, a.P2, a.L1, a.L2, a.S1, a.S2 }, new[] { b.C1, b.P2, b.L1, b.L2, b.S1, b.S2 });
                }
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ConvertRinex_writes_each_Galileo_band_6_value_under_its_own_type(bool writeSNR)
        {
            List<NavData> gps;
            List<EpochObserv> epochs = Epochs(out gps);
            foreach (EpochObserv e in epochs)
            {
                e.Gal.GALObsevN = new[] { new GALObsev { Prn = 11, Ch1 = Channel.GAL_E1BC, C1 = 23000001.5, L1 = 120000001.25,
                    Ch6 = Channel.GAL_E6BC, C6 = 23000002.5, L6 = 95000001.25, S6 = 45, D6 = -1234.5 } };
                e.Gal.obsnum = 1;
            }
            string dir = TestData.NewTempDir();
            RinexBuilder.IsWriteSNR = writeSNR;
            try
            {
                Assert.Equal(1, ExternalFun.ConvertRinex("BASE0750.GNS", "BASE", "", "", "", 0, 18, new[] { 0.5, 2.0, 50 },
                    epochs.ToArray(), gps.ToArray(), new GLONav[0], new CMPNav[0], new GALNav[0], dir));
            }
            finally
            {
                RinexBuilder.IsWriteSNR = true;
            }

            string[] lines = File.ReadAllLines(Directory.GetFiles(dir, "*O.RNX")[0]);
            string[] types = Array.Find(lines, l => l.StartsWith("E") && l.Contains("SYS / # / OBS TYPES")).Substring(7, 53).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string sat = Array.Find(lines, l => l.StartsWith("E11"));
            Func<string, string> value = t => sat.Substring(3 + 16 * Array.IndexOf(types, t), 14).Trim();
            Assert.Equal("23000002.500", value("C6X"));
            Assert.Equal("95000001.250", value("L6X"));
            Assert.Equal("-1234.500", value("D6X"));
            Assert.Equal(writeSNR ? "45.000" : "", value("S6X"));
        }

        [Fact]
        public void ConvertRinex_refuses_too_few_epochs_and_a_missing_folder()
        {
            List<NavData> gps;
            List<EpochObserv> epochs = Epochs(out gps);
            double[] blh = { 0.5, 2.0, 50 };
            string dir = TestData.NewTempDir();

            Assert.Equal(0, ExternalFun.ConvertRinex("A.GNS", "A", "", "", "", 0, 18, blh, epochs.GetRange(0, 4).ToArray(), gps.ToArray(), null, null, null, dir));
            Assert.Equal(-1, ExternalFun.ConvertRinex("A.GNS", "A", "", "", "", 0, 18, blh, epochs.ToArray(), gps.ToArray(), null, null, null, Path.Combine(dir, "missing")));
        }

        [Fact]
        public void ProcessGISDymFile_as_its_host_calls_it()
        {
            string errorlog;
            // The file names, extensions and folders this API works with are hidden strings
            // (StringCatalog.StringLookup, a stand-in that decodes nothing), so it cannot reach a
            // result: it fails and says why in errorlog.
            int ret = ExternalFun.ProcessGISDymFile(TestData.File("KBAS0750.24O"), TestData.File("KROV0750.24O"), null,
                new double[] { -2263483.8885, 5013061.1228, 3218279.9226 }, true, Path.Combine(TestData.NewTempDir(), "out.dat"), out errorlog);

            Assert.Equal(0, ret);
            Assert.NotEqual("", errorlog);
        }
    }
}
