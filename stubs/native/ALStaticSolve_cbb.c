/*
 * Stand-in for the native static-baseline engine libALStaticSolve_cbb.dll (PostProcess.SBLProcess),
 * which can't be had. It holds only the functions the tree calls (from SaveQUADATIABlCoreSol).
 * It has solved nothing: it reports no solution, no float or fixed solutions and no processing
 * periods. The getters of one solution's data write nothing, so they declare only the parameters
 * they touch; the caller's other arguments go unused (cdecl).
 */

void GetSolveResultsBaseData(int *mode, int *IsHaveSolved, int *IsSolveCorrect, int *IsEligible)
{
    *mode = 0;
    *IsHaveSolved = *IsSolveCorrect = *IsEligible = 0;
}

int GetTripDiffSol(void) { return 0; }

int GetFloatSolNum(void) { return 0; }
int GetFloatSolSatNum(int index) { (void)index; return 0; }
int GetFloatSolSatList(int index) { (void)index; return 0; }
int GetFloatSolResListSize(int index) { (void)index; return 0; }
int GetFloatSolResList(int index) { (void)index; return 0; }
int GetFloatSolBaseData(int index) { (void)index; return 0; }
int GetFloatSolAmbNum(int index) { (void)index; return 0; }
int GetFloatSolAmbListData(int index) { (void)index; return 0; }
int GetFloatAmbCov(int index) { (void)index; return 0; }

int GetFixedSolNum(void) { return 0; }
int GetFixedSolSatNum(int index) { (void)index; return 0; }
int GetFixedSolSatList(int index) { (void)index; return 0; }
int GetFixedSolResListSize(int index) { (void)index; return 0; }
int GetFixedSolResList(int index) { (void)index; return 0; }
int GetFixedSolBaseData(int index) { (void)index; return 0; }
int GetFixedSolAmbNum(int index) { (void)index; return 0; }
int GetFixedSolAmbListData(int index) { (void)index; return 0; }

int GetProcessPeriodNum(void) { return 0; }
int GetProcessPeriodData(void) { return 0; }
