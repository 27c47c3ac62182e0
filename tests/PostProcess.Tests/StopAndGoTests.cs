using System;
using System.Collections.Generic;
using System.Linq;
using Code;
using GPSData;
using Position;
using Xunit;

namespace PostProcess.Tests
{
    public class StopAndGoTests
    {
        /// <summary>
        /// The still rover of KROV0750 at ROV1 with its stops read from a stop file the way
        /// ExternalFun.ProcessGISDymFile does: into each moving file, its stations updated, and the
        /// line set to stop-and-go.
        /// </summary>
        static DynamicLine LineWithStops(string stopFile)
        {
            PostProjectDoc doc = TestData.NewProject(null, "KBAS0750.24O", "~KROV0750.24O");
            DynamicLine line = Assert.IsType<DynamicLine>(Assert.Single(doc.BaselineList));
            foreach (ObsFile f in doc.ObsFileList)
            {
                if (!f.IsDynamic) continue;
                f.OFileHeader.KinematicInfo = RinexDecoder.Load_RSPFile(TestData.File(stopFile), f.OFileHeader.startTime.datetime);
                doc.UpdateDynamicObsfileStationList(f);
            }
            line.SolveConfig.SloveMode = DynamicSloveMode.StopAndGO;
            return line;
        }

        /// <summary>Distance, m, of a solved latitude/longitude/height from ROV1's true position.</summary>
        static double Error(double b, double l, double h)
        {
            double[] t = TestData.Station("ROV1");
            return SpatialPosition.Distance(new GeoPosition(b, l, h).ConvertToSpatialPosition(), new SpatialPosition(t[0], t[1], t[2]));
        }

        [Fact]
        public void SloveDymLine_in_stop_and_go_mode_gives_one_result_per_stop()
        {
            DynamicLine line = LineWithStops("KROV0750.RSP");

            line.SloveDymLine();

            Assert.True(line.SolveResultManage.IsSolveCorrect);
            Assert.Equal(DynamicSloveMode.StopAndGO, line.SolveResultManage.SolveMode);
            DynamicSloveStopAndGoResult sg = Assert.IsType<DynamicSloveStopAndGoResult>(Assert.Single(line.SolveResultManage.DynamicResultList));
            Assert.Equal(120, sg.GoResults.Count);
            Assert.Equal(new[] { "S1", "S2" }, sg.PeriodResults.Select(p => p.PtName));
            Assert.Equal(new DateTime(2024, 3, 15, 2, 1, 10), sg.PeriodResults[1].StTime.datetime);
            Assert.Equal(new DateTime(2024, 3, 15, 2, 1, 40), sg.PeriodResults[1].EndTime.datetime);
            foreach (OnePeriodResult p in sg.PeriodResults)
            {
                Assert.Equal(4, p.Status);
                Assert.True(Error(p.b, p.l, p.h) < 0.03);
            }
        }

        [Theory]
        [InlineData("KROV0750.RSP", "S1,S2")]
        [InlineData("KROV0750C.RSP", "S1,S2,S3")] // S2 starts as S1 ends; S3 runs to the end of the data
        public void RTKSolveLine_solves_the_stops_with_StopGOSlove(string stopFile, string names)
        {
            DynamicLine line = LineWithStops(stopFile);
            line.SolveConfig.MinSloveEpoch = 60; // 120 epochs of 1 s; the default asks for 180
            DynamicSlove ds = new DynamicSlove(line);
            ds.SelectSolveMode();
            Assert.True(ds.GetComData(null, null));

            ds.RTKSolveLine();

            Assert.True(line.SolveResultManage.IsSolveCorrect);
            DynamicSloveStopAndGoResult sg = Assert.IsType<DynamicSloveStopAndGoResult>(Assert.Single(line.SolveResultManage.DynamicResultList));
            Assert.Equal(names.Split(','), sg.PeriodResults.Select(p => p.PtName));
            foreach (OnePeriodResult p in sg.PeriodResults)
            {
                Assert.Equal(3, p.ResultCk);
                Assert.True(p.Ratio > line.SolveConfig.MinRatio * 10);
                Assert.True(Error(p.b, p.l, p.h) < 0.1);
            }
        }

        [Fact]
        public void SloveDymLine_in_RTD_mode_gives_code_differential_epochs_and_stop_means()
        {
            DynamicLine line = LineWithStops("KROV0750.RSP");
            line.SolveConfig.SloveMode = DynamicSloveMode.RTD;

            line.SloveDymLine();

            Assert.True(line.SolveResultManage.IsSolveCorrect);
            DynamicSloveRTDResult rtd = Assert.IsType<DynamicSloveRTDResult>(Assert.Single(line.SolveResultManage.DynamicResultList));
            Assert.Equal(60, rtd.EpochResults.Count); // 120 epochs less 30 in each stop
            foreach (OneEpochResult e in rtd.EpochResults)
                Assert.True(Error(e.b, e.l, e.h) < 3); // one epoch of code: 0.3 m noise per receiver
            Assert.Equal(new[] { "S1", "S2" }, rtd.PeriodResults.Select(p => p.PtName));
            foreach (OnePeriodResult p in rtd.PeriodResults)
            {
                Assert.True(Error(p.b, p.l, p.h) < 1);
                Station st = line.ProDoc.GetStation(p.PtName);
                Assert.Equal(2, st.Status);
                Assert.True(SpatialPosition.Distance(st.WGSSpatialPosition, new GeoPosition(p.b, p.l, p.h).ConvertToSpatialPosition()) < 1e-3);
            }
        }

        [Fact]
        public void SloveDymLine_in_RTD_mode_skips_a_stop_outside_the_observed_time()
        {
            // The older layout (no "Ver2.0" line): times of day on the file's first day; S3 is at 03:00.
            DynamicLine line = LineWithStops("KROV0750B.RSP");
            List<OneKinematic> stops = line.MovObsfile.OFileHeader.KinematicInfo;
            Assert.Equal(new DateTime(2024, 3, 15, 3, 0, 0), stops[1].starttime.datetime);
            line.SolveConfig.SloveMode = DynamicSloveMode.RTD;

            line.SloveDymLine();

            DynamicSloveRTDResult rtd = Assert.IsType<DynamicSloveRTDResult>(Assert.Single(line.SolveResultManage.DynamicResultList));
            Assert.Equal("S1", Assert.Single(rtd.PeriodResults).PtName);
            Assert.Equal(90, rtd.EpochResults.Count);
            Assert.NotEqual(2, line.ProDoc.GetStation("S3").Status);
        }
    }
}
