using System;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// A kinematic baseline: a static reference file and a moving file, solved epoch by epoch
    /// (RTD, PPK or stop-and-go), the dynamic counterpart of StaticLine.
    /// </summary>
    [Serializable]
    public class DynamicLine : BaseLine
    {
        public DynamicSloveConfig SolveConfig = new DynamicSloveConfig();
        public DynamicResultManage SolveResultManage = new DynamicResultManage();

        public DynamicLine(ObsFile refObsfile, ObsFile movObsfile, PostProjectDoc ProDoc)
            : base(refObsfile, movObsfile, ProDoc)
        {
        }

        public DynamicLine(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            SolveConfig = (DynamicSloveConfig)info.GetValue("SolveConfig", typeof(DynamicSloveConfig));
            SolveResultManage = (DynamicResultManage)info.GetValue("SolveResultManage", typeof(DynamicResultManage));
        }

        /// <summary>
        /// Solves the line in the mode its configuration selects (see DynamicSlove.SelectSolveMode),
        /// with the project folder for the solution files, into a fresh SolveResultManage.
        /// </summary>
        public void SloveDymLine()
        {
            SolveResultManage = new DynamicResultManage();
            new DynamicSlove(this).SolveDynamicLineInter(null, null, ProDoc.ProInfo.ProMainDirect);
            SolveResultManage.IsHaveSolved = true;
        }

        protected override void WriteObjectData(SerializationInfo info, StreamingContext cxt)
        {
            info.AddValue("SolveConfig", SolveConfig);
            info.AddValue("SolveResultManage", SolveResultManage);
        }
    }
}
