using System;
using System.Collections.Generic;
using Xunit;

namespace PostProcess.Tests
{
    public class LoopTests
    {
        /// <summary>The static line of the project from station a (reference) to station b.</summary>
        static StaticLine Line(PostProjectDoc doc, string a, string b)
        {
            StaticLine line = (StaticLine)doc.BaselineList.Find(l => l.RefObsfile.ObsStationName == a && l.MovObsfile.ObsStationName == b);
            Assert.NotNull(line);
            return line;
        }

        /// <summary>The session of BASE, ROV1 and ROV2 with its three lines solved, and its loop
        /// BASE->ROV1->ROV2->BASE as the host builds it (type 0: the lines observed together).</summary>
        static Loop SolvedTriangle(out PostProjectDoc doc)
        {
            doc = TestData.NewProject(null, "BASE0750.24O", "ROV10750.24O", "ROV20750.24O");
            foreach (BaseLine l in doc.BaselineList) ((StaticLine)l).SloveStaticLine();
            SingleCel cel = new SingleCel();
            cel.ThreeBSNames.Add(Line(doc, "BASE", "ROV1").LineName);
            cel.ThreeBSNames.Add(Line(doc, "ROV1", "ROV2").LineName);
            cel.ThreeBSNames.Add(Line(doc, "BASE", "ROV2").LineName);
            cel.nFlag = new[] { 1, 1, -1 };
            Loop loop = new Loop(0, doc);
            loop.ThreeStations.AddRange(new[] { "BASE", "ROV1", "ROV2" });
            loop.CelList.Add(cel);
            doc.SynchLoopList.Add(loop);
            return loop;
        }

        [Fact]
        public void QualityCheck_passes_the_closure_of_a_solved_triangle()
        {
            PostProjectDoc doc;
            Loop loop = SolvedTriangle(out doc);

            loop.QualityCheck(doc.ProInfo.QcLevel);

            SingleCel cel = loop.CelList[0];
            Assert.True(cel.IsOK);
            Assert.True(cel.Ws < 0.003 && cel.WxyzLimit > 0.003);
            Assert.Equal((2720.32 + 3827.54 + 3220.25) / 3, cel.avgLength, 1);
        }

        [Fact]
        public void QualityCheck_fails_a_closure_with_one_vector_off_by_a_decimetre()
        {
            PostProjectDoc doc;
            Loop loop = SolvedTriangle(out doc);
            Line(doc, "ROV1", "ROV2").SolveResultManage.GetLastResult().DX += 0.1;

            loop.QualityCheck(doc.ProInfo.QcLevel);

            SingleCel cel = loop.CelList[0];
            Assert.Equal(0.1, cel.Wx, 2);
            Assert.False(cel.IsWx);
            Assert.True(cel.IsWy && cel.IsWz);
            Assert.False(cel.IsWs);
            Assert.False(cel.IsOK);
        }

        [Fact]
        public void BaselineRepeat_QualityCheck_passes_one_baseline_solved_in_two_sessions()
        {
            PostProjectDoc doc = TestData.NewProject(null, "BASE0750.24O", "ROV10750.24O", "BASE0751.24O", "ROV10751.24O");
            Assert.Equal(2, doc.BaselineList.Count);
            BaselineRepeat repeat = new BaselineRepeat("ROV1", "BASE", doc);
            foreach (BaseLine l in doc.BaselineList)
            {
                ((StaticLine)l).SloveStaticLine();
                Assert.True(repeat.IsHaveStations(l.RefObsfile.ObsStationName, l.MovObsfile.ObsStationName));
                repeat.RepeateBSNameList.Add(l.LineName);
            }
            doc.BsRepeatList.Add(repeat);

            repeat.QualityCheck();

            Assert.True(repeat.IsOK);
            Assert.True(repeat.dLen < 0.01 && repeat.Lenglimt > 0.01);
            Assert.Equal(2720.32, repeat.avgLength, 1);
        }
    }
}
