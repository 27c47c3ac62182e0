using System;
using System.Collections.Generic;
using Xunit;

namespace PostProcess.Tests
{
    public class StaticBaselineTests
    {
        [Fact]
        public void SloveStaticLine_fixes_the_baseline_vector()
        {
            PostProjectDoc doc = TestData.NewProject(null, "BASE0750.24O", "ROV10750.24O");
            StaticLine line = (StaticLine)doc.BaselineList[0];

            line.SloveStaticLine();

            Assert.True(line.SolveResultManage.IsHaveSolved && line.SolveResultManage.IsSolveCorrect);
            StaticSloveFixedResult r = Assert.IsType<StaticSloveFixedResult>(line.SolveResultManage.GetLastResult());
            Assert.True(r.Ratio > line.SolveConfig.MinRatio);
            double[] a = TestData.Station("BASE"), b = TestData.Station("ROV1");
            Assert.Equal(b[0] - a[0], r.DX, 2);
            Assert.Equal(b[1] - a[1], r.DY, 2);
            Assert.Equal(b[2] - a[2], r.DZ, 2);
            // the rover station moves to the solved position
            Position.SpatialPosition rover = line.MovObsfile.ObsStation.WGSSpatialPosition;
            Assert.True(Position.SpatialPosition.Distance(rover, new Position.SpatialPosition(b[0], b[1], b[2])) < 0.03);
        }

        [Fact]
        public void A_saved_project_opens_with_its_files_stations_and_solved_lines()
        {
            PostProjectDoc doc = TestData.NewProject(null, "BASE0750.24O", "ROV10750.24O");
            StaticLine line = (StaticLine)doc.BaselineList[0];
            line.SloveStaticLine();
            doc.SaveProject();

            PostProjectDoc opened = PostProjectDoc.OpenProject(doc.ProInfo.ProExeFullPath);

            Assert.Equal(2, opened.ObsFileList.Count);
            Assert.Equal(2, opened.StationList.Count);
            StaticLine back = Assert.IsType<StaticLine>(opened.GetBaseLine(line.LineName));
            Assert.Same(opened, back.RefObsfile.ProDoc);
            Assert.Equal(line.SolveResultManage.GetLastResult().DX, back.SolveResultManage.GetLastResult().DX);
            Assert.Equal(line.MovObsfile.ObsStation.WGSSpatialPosition.x, back.MovObsfile.ObsStation.WGSSpatialPosition.x, 6);
            Assert.NotEmpty(opened.ProInfo.TotalBrodEphData.GPSEphemeris);
        }

        [Fact]
        public void OpenProject_builds_no_type_that_a_project_does_not_hold()
        {
            string file = System.IO.Path.Combine(TestData.NewTempDir(), "p.prj");
            using (var fs = System.IO.File.Create(file))
            {
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(fs, new Foreign());
            }

            Assert.ThrowsAny<Exception>(() => PostProjectDoc.OpenProject(file));
            Assert.False(Foreign.Built);
        }

        [Serializable]
        class Foreign : System.Runtime.Serialization.ISerializable
        {
            public static bool Built;
            public Foreign() { }
            Foreign(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { Built = true; }
            public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { }
        }

        [Fact]
        public void SloveStaticLine_reports_too_few_common_epochs()
        {
            var messages = new List<string>();
            PostProjectDoc doc = TestData.NewProject(messages, "BASE0750.24O", "ROV10750.24O");
            StaticLine line = (StaticLine)doc.BaselineList[0];
            line.SolveConfig.MinSloveEpoch = 1000;

            line.SloveStaticLine();

            Assert.False(line.SolveResultManage.IsSolveCorrect);
            Assert.Null(line.SolveResultManage.GetLastResult());
            Assert.Contains(messages, m => m.StartsWith("Error") && m.Contains(new System.Resources.ResourceManager("PostProcess.Properties.Resources", typeof(PostProjectDoc).Assembly).GetString("strFewComEpochData")));
        }
    }
}
