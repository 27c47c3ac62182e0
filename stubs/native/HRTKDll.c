/*
 * Stand-in for the native HRTKDll.dll (PostProcess.RTKProcess), which can't be had.
 * It holds only the functions the tree calls: the raw-stream decoding entry points that
 * TopconDecoder and TopconDecoderM use, and satsys_f. The stand-in decodes nothing:
 * DecodeTPS/DecodeTPSM report no finished message for any byte, the observation list is
 * always empty (index -1), and the other getters give zeros or leave their arguments as they are.
 */

/* sat number -> system (1 GPS: sats 1-32, 4 GLONASS: sats 33-59) and the prn in the system; 0 otherwise */
int satsys_f(int sat, int *prn)
{
    if (sat >= 1 && sat <= 32) { *prn = sat; return 1; }
    if (sat >= 33 && sat <= 59) { *prn = sat - 32; return 4; }
    *prn = 0;
    return 0;
}

void InIRaw(void) {}

/* 1: epoch, 2: ephemeris, 9: ionosphere; the stand-in never finishes one */
int DecodeTPS(int *ch) { (void)ch; return 0; }
int DecodeTPSM(int *ch, int index, int *esat) { (void)ch; (void)index; (void)esat; return 0; }

int GetEphSat(void) { return 0; }

void GetTpsEpochTime(int *week, double *second) { *week = 0; *second = 0; }
void GetTpsEpochTimeM(int ind, int *week, double *second) { (void)ind; *week = 0; *second = 0; }

void GetTPSOneOBS(int *i, short *prn, double *CA, double *L1, double *CY, double *L2, double *S1, double *S2)
{
    *i = -1; *prn = 0; *CA = *L1 = *CY = *L2 = *S1 = *S2 = 0;
}

void GetTPSOneOBSM(int ind, int *i, short *prn, double *CA, double *L1, double *CY, double *L2, double *S1, double *S2)
{
    (void)ind;
    GetTPSOneOBS(i, prn, CA, L1, CY, L2, S1, S2);
}

/* the ephemeris getters leave every argument as the caller set it */
void GetOneGPSEph(int *sat, int *tocWeek, double *tocSecond, double *f0, double *f1, double *f2, double *sqrtA,
    double *dE, double *dI, double *dOmega, double *dW, double *dM0, double *dDlta_N, double *dOmegaDot, double *dIdot,
    double *dCrc, double *dCrs, double *dCuc, double *dCus, double *dCic, double *dCis, int *iIODE, double *dIODC,
    double *lToe, int *ulRefWeek, double *sendS, int *iL2, int *iSatHealth, double *dSatPrec, int *iL2p, double *dTGD,
    double *fit) {}

void GetOneGPSEphM(int ind, int *sat, int *tocWeek, double *tocSecond, double *f0, double *f1, double *f2, double *sqrtA,
    double *dE, double *dI, double *dOmega, double *dW, double *dM0, double *dDlta_N, double *dOmegaDot, double *dIdot,
    double *dCrc, double *dCrs, double *dCuc, double *dCus, double *dCic, double *dCis, int *iIODE, double *dIODC,
    double *lToe, int *ulRefWeek, double *sendS, int *iL2, int *iSatHealth, double *dSatPrec, int *iL2p, double *dTGD,
    double *fit) {}

void GetOneGLONavData(int *prn, int *tocWeek, double *tocSecond, double *Tk, double *TauN, double *GammaN,
    double *x, double *y, double *z, double *u, double *v, double *w, double *xls, double *yls, double *zls,
    int *status, int *channel, int *rundays, int *leap) {}

void GetOneGLONavDataM(int ind, int *prn, int *tocWeek, double *tocSecond, double *Tk, double *TauN, double *GammaN,
    double *x, double *y, double *z, double *u, double *v, double *w, double *xls, double *yls, double *zls,
    int *status, int *channel, int *rundays, int *leap) {}

void GetIonInfo(double *A0, double *A1, double *A2, double *A3, double *B0, double *B1, double *B2, double *B3)
{
    *A0 = *A1 = *A2 = *A3 = *B0 = *B1 = *B2 = *B3 = 0;
}

void GetIonInfoM(int ind, double *A0, double *A1, double *A2, double *A3, double *B0, double *B1, double *B2, double *B3)
{
    (void)ind;
    GetIonInfo(A0, A1, A2, A3, B0, B1, B2, B3);
}
