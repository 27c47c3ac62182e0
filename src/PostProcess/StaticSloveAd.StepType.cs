namespace PostProcess
{
    public partial class StaticSloveAd
    {
        /// <summary>
        /// The progress steps of a static solve, numbered as StaticSloveAd.SolveStaticLine reports
        /// them: the L1/L2-type float and fixed steps share the numbers of the Lw steps, and a
        /// solve ends at SolveDone (7 steps) or, in Lc mode, at SolveDoneL1L2Float (9).
        /// </summary>
        public enum StepType
        {
            InitAndSet = 0,
            GetSolvePeriod = 1,
            SelectRefSat_Sd = 2,
            IntService = 3,
            FixSlide = 4,
            PhaseWidlaneFloatService = 5,
            PhaseWidlaneFixService = 6,
            PhaseConventFloatService = 7,
            PhaseConventFixService = 8,
            FloatService = 5,
            FixService = 6,
            SolveDone = 7,
            SolveDoneL1L2Float = 9
        }
    }
}
