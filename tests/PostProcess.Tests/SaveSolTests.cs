using System;
using Xunit;

namespace PostProcess.Tests
{
    public class SaveSolTests
    {
        [Fact]
        public void SaveSol_reports_no_solution_from_an_engine_that_solved_nothing()
        {
            PostProjectDoc doc = TestData.NewProject(null, "BASE0750.24O", "ROV10750.24O");
            StaticLine line = (StaticLine)doc.BaselineList[0];
            string msg = null;

            // 20: the engine's state for a failed triple-difference solution
            int fixedOk = SaveQUADATIABlCoreSol.SaveSol(20, ref line, line.RefObsfile.ObsStation.WGSSpatialPosition, ref msg);

            Assert.Equal(0, fixedOk);
            Assert.Contains(new System.Resources.ResourceManager("PostProcess.Properties.Resources", typeof(PostProjectDoc).Assembly).GetString("strStateTripSolFailed"), msg);
            Assert.False(line.SolveResultManage.IsHaveSolved || line.SolveResultManage.IsSolveCorrect);
            Assert.IsType<StaticSloveTriResult>(Assert.Single(line.SolveResultManage.StaticResultList));
        }
    }
}
