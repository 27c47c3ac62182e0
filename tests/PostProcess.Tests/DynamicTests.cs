using System;
using System.Collections.Generic;
using System.IO;
using Position;
using Xunit;

namespace PostProcess.Tests
{
    public class DynamicTests
    {
        [Fact]
        public void SloveDymLine_solves_the_moving_rover_epoch_by_epoch()
        {
            PostProjectDoc doc = TestData.NewProject(null, "KBAS0750.24O", "~KROV0750.24O");
            DynamicLine line = Assert.IsType<DynamicLine>(Assert.Single(doc.BaselineList));

            line.SloveDymLine();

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
    }
}
