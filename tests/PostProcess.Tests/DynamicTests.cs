using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using Position;
using Xunit;

namespace PostProcess.Tests
{
    public class DynamicTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("de-DE")] // a decimal comma must not reach the solver's text records
        public void SloveDymLine_solves_the_moving_rover_epoch_by_epoch(string culture)
        {
            PostProjectDoc doc = TestData.NewProject(null, "KBAS0750.24O", "~KROV0750.24O");
            DynamicLine line = Assert.IsType<DynamicLine>(Assert.Single(doc.BaselineList));

            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            try
            {
                line.SloveDymLine();
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
                Thread.CurrentThread.CurrentCulture = before;
            }

            Assert.True(line.SolveResultManage.IsHaveSolved && line.SolveResultManage.IsSolveCorrect);
            DynamicSlovePPKResult ppk = Assert.IsType<DynamicSlovePPKResult>(Assert.Single(line.SolveResultManage.DynamicResultList));
            Assert.Equal(120, ppk.GoResults.Count);
            Assert.True(ppk.GoResults.FindAll(r => r.Status == 4).Count > 100);
            double[] t = TestData.Station("ROV1");
            SpatialPosition truth = new SpatialPosition(t[0], t[1], t[2]);
            foreach (OneRTKResult r in ppk.GoResults)
                Assert.True(SpatialPosition.Distance(new GeoPosition(r.b, r.l, r.h).ConvertToSpatialPosition(), truth) < 0.05);
            string llq = doc.ProInfo.ProMainDirect + @"Rinex\" + Path.GetFileNameWithoutExtension(line.MovObsfileName) + ".LLQ";
            Assert.Equal(120, File.ReadAllLines(llq).Length);
        }

        [Fact]
        public void SloveDymLine_reports_a_rover_without_common_epochs()
        {
            var messages = new List<string>();
            PostProjectDoc doc = TestData.NewProject(messages, "KBAS0750.24O", "~KROV0751.24O");
            Assert.Empty(doc.BaselineList);
            DynamicLine line = new DynamicLine(doc.ObsFileList[0], doc.ObsFileList[1], doc);

            line.SloveDymLine();

            Assert.False(line.SolveResultManage.IsSolveCorrect);
            Assert.Empty(line.SolveResultManage.DynamicResultList);
            Assert.Contains(messages, m => m.StartsWith("Error"));
        }

        [Fact]
        public void GGA_file_writes_fixed_width_latitude_and_longitude_and_reads_them_back()
        {
            onePos p = new onePos { Time = new DateTime(2024, 3, 15, 10, 59, 42), Lat_du = 45, Lat_min = 6, Lat_sec = 58.3197, Lon_du = 7, Lon_min = 36, Lon_sec = 50.7598, H_Earth = 250.5, result_type = 4, sateNumber = 8 };
            ResultPos pos = new ResultPos { Data = new List<onePos> { p } };
            string path = Path.Combine(TestData.NewTempDir(), "line.pos");

            Assert.True(dataFormat.ConvertToGGAfile(pos, path));

            string gga = Path.ChangeExtension(path, ".gga");
            Assert.StartsWith("$GPGGA,105942.000,4506.971995,N,00736.845997,E,4,08,", File.ReadAllLines(gga)[0]);
            // a receiver's line with a blank HDOP field follows
            File.AppendAllText(gga, "$GPGGA,105943.000,4506.971995,N,00736.845997,E,1,08,,250.500,M,47.000,M,,*70\r\n", System.Text.Encoding.Unicode);
            List<onePos> back = dataFormat.ReadGGAFile(gga, p.Time).Data;
            Assert.Equal(2, back.Count);
            Assert.Equal(45 + 6.971995 / 60, back[0].Lat, 9);
            Assert.Equal(7 + 36.845997 / 60, back[0].Lon, 9);
            Assert.Equal(297.5, back[1].H_Earth, 6);
        }

        [Fact]
        public void CSV_and_KML_exports_keep_a_point_of_any_quality_in_a_form_their_readers_take()
        {
            onePos fix = new onePos { Time = new DateTime(2024, 3, 15, 10, 59, 42), X = 5000000.5, Y = 500000.5, H = 250.5, Lat_du = 45, Lat_min = 6, Lat_sec = 58.3197, Lon_du = 7, Lon_min = 36, Lon_sec = 50.7598, H_Earth = 250.5, result_type = 4, sateNumber = 8 };
            onePos none = new onePos { Time = fix.Time.AddSeconds(1), X = fix.X, Y = fix.Y, H = fix.H, Lat_du = 45, Lat_min = 6, Lat_sec = 58.3197, Lon_du = 7, Lon_min = 36, Lon_sec = 50.7598, H_Earth = 250.5, result_type = 0, sateNumber = 8 };
            ResultPos pos = new ResultPos { Data = new List<onePos> { fix, none } };
            string path = Path.Combine(TestData.NewTempDir(), "line.pos");

            Assert.True(dataFormat.ConvertToCSVfile(pos, path, 0, 0));
            Assert.True(dataFormat.ConvertToKmlfile(pos, path));

            List<onePos> back = dataFormat.ReadCSVFile(Path.ChangeExtension(path, ".csv")).Data;
            Assert.Equal(new[] { 4.0, 0.0 }, back.ConvertAll(p => p.result_type));
            Assert.Equal(none.Time, back[1].Time);
            string kml = new System.Text.UTF8Encoding(false).GetString(File.ReadAllBytes(Path.ChangeExtension(path, ".kml")));
            Assert.StartsWith("\uFEFF<?xml version=\"1.0\" encoding=\"UTF-8\"?>", kml, StringComparison.Ordinal);
        }

        [Fact]
        public void Pos_file_reads_back_from_its_first_epoch()
        {
            onePos p = new onePos { Time = new DateTime(2024, 3, 15, 10, 59, 42), ecef_X = -2263483.8885, ecef_Y = 5013061.1228, ecef_Z = 3218279.9226, result_type = 4, sateNumber = 8 };
            string path = Path.Combine(TestData.NewTempDir(), "line.pos");

            Assert.True(dataFormat.ConvertToPosfile(new ResultPos { Data = new List<onePos> { p } }, path, 18));

            onePos back = Assert.Single(dataFormat.ReadPosFile(path, 18).Data);
            Assert.Equal(p.Time, back.Time);
            Assert.Equal(p.ecef_X, back.ecef_X, 4);
            Assert.Equal(4, back.result_type);
        }
    }
}
