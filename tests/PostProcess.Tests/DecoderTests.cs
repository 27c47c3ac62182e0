using System;
using System.Collections.Generic;
using System.IO;
using Code;
using GPSData;
using Position;
using Xunit;

namespace PostProcess.Tests
{
    /// <summary>
    /// The raw-stream decoders, fed in 200-byte chunks and drained through their flags as ObsFile's
    /// scans drive them. r3_*: gnss_synth.py --out r3_ --duration 60 --rtcm (truth in r3_truth.txt);
    /// r3m_BASE.rtcm3: the same with --msm.
    /// </summary>
    public class DecoderTests
    {
        static readonly double[] BaseXyz = { -2263483.8885, 5013061.1228, 3218279.9226 };
        static readonly double Tow0 = 5 * 86400 + 7200; // 2024-03-15 02:00:00 GPS

        [Fact]
        public void CRTCM3Decode_decodes_1004_1019_and_1005_as_iScanRTCM3_drives_it()
        {
            CRTCM3Decode dec = NewCRTCM3();
            var epochs = new List<EpochObserv>();
            var navs = new List<NavData>();
            var pos = new List<double[]>();
            Feed(File.ReadAllBytes(TestData.File("r3_BASE.rtcm3")), (buf, n) =>
            {
                dec.ParseByteArray(buf, 0, n);
                if (dec._bIs_1004Finished) epochs.AddRange(dec.GetGNSSEpochdatas());
                if (dec._bIs_1019Finished) navs.AddRange(dec.GetGPSNdatas());
                if (dec._bIs_1005Finished) pos.AddRange(dec.GetStationPosList());
            });

            CheckEpochs(epochs, 0.011);
            Assert.Equal(8, navs.Count);
            var rnx = new List<NavData>();
            var glo = new List<GLONav>();
            var cmp = new List<CMPNav>();
            var gal = new List<GALNav>();
            var ion = new NFileHeader();
            Assert.True(RinexDecoder.Load_NAVFile(TestData.File("r3_BRDC_GN.rnx"), "", "", "", ref rnx, ref glo, ref cmp, ref gal, ref ion));
            NavData n13 = navs.Find(e => e.ulPRN == 13), r13 = rnx.Find(e => e.ulPRN == 13);
            Assert.Equal(r13.lToe, n13.lToe);
            Assert.Equal(r13.referenceTime.Week, n13.referenceTime.Week);
            Assert.Equal(r13.dSqr_A, n13.dSqr_A, 6);
            Assert.Equal(r13.dE, n13.dE, 10);
            Assert.Equal(r13.dM0, n13.dM0, 9);
            Assert.Equal(r13.dAf0, n13.dAf0, 12);
            Assert.Equal(4, pos.Count); // at the start, then every 15 s epoch
            for (int k = 0; k < 3; k++) Assert.Equal(BaseXyz[k], pos[0][k], 4);
        }

        [Fact]
        public void RTCM32Decoder_decodes_MSM4_and_1005_as_iScanRTCM32_drives_it()
        {
            GPStime date = new GPStime(new DateTime(2024, 3, 15));
            int leapsecond = 17;
            Constant.GetLeapSecond(date, ref leapsecond);
            var dec = new RTCM32Decoder(leapsecond);
            dec.isReal = false;
            dec.utcDataTime = date.datetime;
            var epochs = new List<EpochObserv>();
            var pos = new List<double[]>();
            Feed(File.ReadAllBytes(TestData.File("r3m_BASE.rtcm3")), (buf, n) =>
            {
                dec.ParseByteArray(buf, 0, n);
                // one finished kind per chunk, in the order iScanRTCM32 checks them
                if (dec._bIs_MSM4Finished) epochs.AddRange(dec.GetGNSSEpochdatas_MSM4());
                else if (dec._bIs_1005Finished) pos.AddRange(dec.GetStationPosList());
            });

            CheckEpochs(epochs, 0.01);
            Assert.NotEmpty(pos);
            for (int k = 0; k < 3; k++) Assert.Equal(BaseXyz[k], pos[0][k], 4);
        }

        [Fact]
        public void RTCM32Decoder_keeps_the_Galileo_MSM1_E5b_and_AltBOC_ranges_apart()
        {
            // A 1091 (Galileo MSM1) at TOW 482430 s for E12 with E5b I (14) and AltBOC I (18) cells: rough range
            // 500 * 2^-10 ms, fine ranges 1000 and 2000 * 2^-24 ms; made as msm_GAL.GNS's 1097 (ProjectTests).
            string hex = "D3001B443000730530C000000008000000000000000220006FA03E80FA0037FA9F";
            byte[] frame = new byte[hex.Length / 2];
            for (int i = 0; i < frame.Length; i++) frame[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
            var dec = new RTCM32Decoder(18);
            dec.isReal = false;
            dec.utcDataTime = new DateTime(2024, 3, 15);

            dec.ParseByteArray(frame, 0, frame.Length);

            GALObsev e12 = Assert.Single(Assert.Single(dec.GetGNSSEpochdatas_MSM1()).Gal.GALObsevN);
            Assert.Equal((500 / 1024.0 + 1000 / 16777216.0) * 299792.458, e12.C7, 6);
            Assert.Equal((500 / 1024.0 + 2000 / 16777216.0) * 299792.458, e12.C8, 6);
        }

        [Fact]
        public void CRTCM3Decode_rejects_a_frame_with_a_bad_CRC()
        {
            byte[] all = File.ReadAllBytes(TestData.File("r3_BASE.rtcm3"));
            int len = 3 + ((all[1] & 3) << 8 | all[2]) + 3; // the first frame, a 1005
            byte[] stream = new byte[2 * len];
            Array.Copy(all, 0, stream, 0, len);
            Array.Copy(all, 0, stream, len, len);
            stream[len - 1] ^= 0x01; // the first copy's CRC no longer matches

            CRTCM3Decode dec = NewCRTCM3();
            dec.ParseByteArray(stream, 0, len);
            Assert.False(dec._bIs_1005Finished);
            dec.ParseByteArray(stream, len, len);
            Assert.True(dec._bIs_1005Finished);
            Assert.Single(dec.GetStationPosList());
        }

        [Fact]
        public void AllStarDecoder_keeps_a_position_and_drops_one_out_of_range()
        {
            var dec = new AllStarDecoder();
            byte[] stream = new byte[80];
            PosFrame(30.5 * Math.PI / 180, 114.3 * Math.PI / 180, 50f).CopyTo(stream, 0);
            PosFrame(2.0, 1.0, 50f).CopyTo(stream, 40); // latitude past pi/2
            dec.ParseByteArray(stream, 0, stream.Length);
            Assert.True(dec._bIs_POSBLHFinished);
            List<double[]> blh = dec.GetStationBLH();
            Assert.Single(blh);
            Assert.Equal(30.5 * Math.PI / 180, blh[0][0], 12);
            Assert.Equal(50.0, blh[0][2], 6);
        }

        [Fact]
        public void TrimbleDecoder_queues_the_station_position_of_a_0x57_0x11_record()
        {
            var body = new List<byte> { 0x00, 0x57, 28, 0x11, 0x11, 0x01, 0x00 };
            foreach (double v in new[] { 30.5 * Math.PI / 180, 114.3 * Math.PI / 180, 50.0 })
            {
                byte[] b = BitConverter.GetBytes(v);
                Array.Reverse(b);
                body.AddRange(b);
            }
            int sum = 0;
            body.ForEach(b => sum += b);
            var packet = new List<byte> { 0x02 };
            packet.AddRange(body);
            packet.Add((byte)sum);
            packet.Add(0x03);
            var dec = new TrimbleDecoder();

            dec.ParseByteArray(packet.ToArray(), 0, packet.Count);

            Assert.True(dec._bIs_POSBLHFinished);
            double[] blh = Assert.Single(dec.GetStationBLH());
            Assert.Equal(30.5 * Math.PI / 180, blh[0], 12);
            Assert.Equal(50.0, blh[2], 6);
        }

        [Fact]
        public void TrimbleDecoder_queues_a_GLONASS_ephemeris_once_and_a_BeiDou_toe_of_0_in_the_week_before()
        {
            var stream = new List<byte>();
            // 0x55 records: GLONASS (0x09) R05; BeiDou (0x15) C05 of GPS week 2300 (0x08FC), toe 0
            foreach (byte[] body in new[] { new byte[] { 0x00, 0x55, 4, 0x09, 0x05, 0x00, 0x00 }, new byte[] { 0x00, 0x55, 4, 0x15, 0x05, 0x08, 0xFC } })
            {
                int sum = 0;
                Array.ForEach(body, b => sum += b);
                stream.Add(0x02);
                stream.AddRange(body);
                stream.Add((byte)sum);
                stream.Add(0x03);
            }
            var dec = new TrimbleDecoder();

            dec.ParseByteArray(stream.ToArray(), 0, stream.Count);

            Assert.Equal(5, Assert.Single(dec.GetGLONdatas()).prn);
            GPStime toe = Assert.Single(dec.GetCMPNdatas()).referenceTime;
            Assert.Equal(2299, toe.Week);
            Assert.Equal(604800 - 14, toe.Second, 6);
        }

        [Fact]
        public void JavadDecoder_keeps_each_value_with_its_satellite_behind_an_unknown_one()
        {
            var stream = new List<byte>();
            stream.AddRange(JavadMessage("SI", new byte[] { 70, 5, 7 }));
            stream.AddRange(JavadMessage("GT", new byte[] { 0x00, 0x51, 0x25, 0x02, 0x00, 0x09 })); // 36000 s
            var ranges = new List<byte>();
            foreach (double t in new[] { 0.070, 0.071, 0.072 }) ranges.AddRange(BitConverter.GetBytes(t));
            stream.AddRange(JavadMessage("RC", ranges.ToArray()));
            stream.AddRange(JavadMessage("SI", new byte[] { 5 }));
            stream.AddRange(new byte[16]);
            var dec = new JavadDecoder();

            dec.ParseByteArray(stream.ToArray(), 0, stream.Count);

            Observ gps = Assert.Single(dec.GetGNSSEpochdatas()).Gps;
            Assert.Equal(new[] { 5, 7 }, Array.ConvertAll(gps.GpsObsevN, o => o.Prn));
            Assert.Equal(0.071 * 2.99792458e8, gps.GpsObsevN[0].C1, 3);
            Assert.Equal(0.072 * 2.99792458e8, gps.GpsObsevN[1].C1, 3);
        }

        [Fact]
        public void JavadDecoder_completes_a_message_split_behind_more_than_4800_unread_bytes()
        {
            var stream = new List<byte>(new byte[4900]);
            stream.AddRange(JavadMessage("SI", new byte[] { 5 }));
            stream.AddRange(JavadMessage("GT", new byte[] { 0x00, 0x51, 0x25, 0x02, 0x00, 0x09 }));
            stream.AddRange(JavadMessage("RC", BitConverter.GetBytes(0.071)));
            stream.AddRange(JavadMessage("SI", new byte[] { 5 }));
            stream.AddRange(new byte[16]);
            var dec = new JavadDecoder();

            dec.ParseByteArray(stream.ToArray(), 0, 4905); // ends inside the first SI
            dec.ParseByteArray(stream.ToArray(), 4905, stream.Count - 4905);

            GpsObsev g5 = Assert.Single(Assert.Single(dec.GetGNSSEpochdatas()).Gps.GpsObsevN);
            Assert.Equal(0.071 * 2.99792458e8, g5.C1, 3);
        }

        /// <summary>A GREIS message: id, 3 hex digits of length, body and its 8-bit checksum.</summary>
        static byte[] JavadMessage(string id, byte[] payload)
        {
            var m = new List<byte>(System.Text.Encoding.ASCII.GetBytes(id + (payload.Length + 1).ToString("X3")));
            m.AddRange(payload);
            byte cs = 0;
            foreach (byte b in m) cs = (byte)(((cs << 2) | (cs >> 6)) ^ b);
            m.Add((byte)((cs << 2) | (cs >> 6)));
            return m.ToArray();
        }

        /// <summary>
        /// ast_BASE.GNS: the station BASE of gnss_synth.py --out ast_ --start "2025-06-20 14:00:00"
        /// --duration 900 --interval 15 --seed 25, written by raw/allstar.py ast_BASE_GO.rnx
        /// ast_BRDC_GN.rnx ast_BASE.GNS; ast_ROV11710.25O/.25N are its ast_ROV1_GO.rnx and
        /// ast_BRDC_GN.rnx renamed.
        /// </summary>
        [Fact]
        public void An_AllStar_file_of_2025_keeps_its_date_and_fixes_a_line_with_its_session()
        {
            ObsFile f = ImportWithRov1AndSolve("ast_BASE.GNS");
            Assert.Equal(new DateTime(2025, 6, 20, 14, 0, 0), f.OFileHeader.startTime.datetime);
        }

        /// <summary>
        /// jav_BASE.GNS: raw/javad.py ast_BASE_GO.rnx ast_BRDC_GN.rnx jav_BASE.GNS, on the session of
        /// ast_BASE.GNS above.
        /// </summary>
        [Fact]
        public void A_Javad_file_keeps_each_epochs_satellites_and_fixes_a_line_with_its_session()
        {
            ObsFile f = ImportWithRov1AndSolve("jav_BASE.GNS");
            Assert.Equal(60, f.SinglePositionResult.EpochPosResultList.Count);
        }

        /// <summary>
        /// Imports a collected-data file of BASE with the RINEX file of ROV1 of its session, checks
        /// the file's single-point position against the truth and solves their static line.
        /// </summary>
        static ObsFile ImportWithRov1AndSolve(string raw)
        {
            PostProjectDoc doc = new PostProjectDoc();
            doc.ProInfo.SetProPath("p", TestData.NewTempDir());
            doc.LoadObsFile(new[] { new loadfileArg(TestData.File(raw), ObsFileType.QUADATIA_FORMAT, 1),
                new loadfileArg(TestData.File("ast_ROV11710.25O"), ObsFileType.RINEX_FORMAT, 1) });

            ObsFile f = doc.ObsFileList[0];
            double[] a = TestData.Station("BASE");
            EpochPosResult avg = f.SinglePositionResult.AverageResult;
            Assert.True(SpatialPosition.Distance(new GeoPosition(avg.b, avg.l, avg.h).ConvertToSpatialPosition(), new SpatialPosition(a[0], a[1], a[2])) < 5);
            TestData.AssertStaticLineFixesToTruth(doc);
            return f;
        }

        /// <summary>A 0x14 position frame as AllStarDecoder reads it: 0x01, 0x14, 0xEB, 34, body, 16-bit sum.</summary>
        static byte[] PosFrame(double lat, double lon, float h)
        {
            byte[] f = new byte[4 + 34 + 2];
            f[0] = 0x01; f[1] = 0x14; f[2] = 0xEB; f[3] = 34;
            BitConverter.GetBytes(lat).CopyTo(f, 4 + 14);
            BitConverter.GetBytes(lon).CopyTo(f, 4 + 22);
            BitConverter.GetBytes(h).CopyTo(f, 4 + 30);
            ushort sum = 0;
            for (int i = 0; i < 4 + 34; i++) sum += f[i];
            BitConverter.GetBytes(sum).CopyTo(f, 4 + 34);
            return f;
        }

        static CRTCM3Decode NewCRTCM3()
        {
            GPStime date = new GPStime(new DateTime(2024, 3, 15));
            int leaps = 17;
            Constant.GetLeapSecond(date, ref leaps);
            var dec = new CRTCM3Decode(leaps);
            dec.isReal = false;
            dec.utcDataTime = date.datetime;
            return dec;
        }

        /// <summary>Reads like the scans do: 200-byte chunks, the last read returning 0.</summary>
        static void Feed(byte[] stream, Action<byte[], int> chunk)
        {
            var r = new BinaryReader(new MemoryStream(stream));
            byte[] buf = new byte[512];
            int n;
            do
            {
                n = r.Read(buf, 0, 200);
                chunk(buf, n);
            } while (n > 0);
        }

        /// <summary>
        /// Times, codes (to within their RTCM resolution) and phases against the generator's RINEX;
        /// RTCM phase carries its own whole-cycle offset, so phase is compared across epochs.
        /// </summary>
        static void CheckEpochs(List<EpochObserv> epochs, double codeTol)
        {
            var rnx = new List<EpochObserv>();
            var header = new RinexHeader();
            Assert.True(RinexDecoder.Load_OFile(TestData.File("r3_BASE_GO.rnx"), rnx, ref header));
            Assert.Equal(4, epochs.Count);
            for (int k = 0; k < 4; k++)
            {
                Assert.Equal(2305, epochs[k].EpochTime.Week);
                Assert.Equal(Tow0 + 15 * k, epochs[k].EpochTime.Second, 6);
                Assert.Equal(8, epochs[k].Gps.obsnum);
            }
            for (int j = 0; j < 8; j++)
            {
                GpsObsev a = epochs[0].Gps.GpsObsevN[j], b = epochs[3].Gps.GpsObsevN[j];
                GpsObsev ra = rnx[0].Gps.GpsObsevN[j], rb = rnx[3].Gps.GpsObsevN[j];
                Assert.Equal(ra.Prn, a.Prn);
                Assert.InRange(a.C1 - ra.C1, -codeTol, codeTol);
                Assert.InRange(a.P2 - ra.P2, -codeTol, codeTol);
                Assert.InRange((b.L1 - a.L1) - (rb.L1 - ra.L1), -0.01, 0.01);
                Assert.InRange((b.L2 - a.L2) - (rb.L2 - ra.L2), -0.01, 0.01);
            }
        }
    }
}
