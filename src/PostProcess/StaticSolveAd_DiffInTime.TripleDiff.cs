/*
 * Estimates a rover coordinate from a known base coordinate by iterated weighted least squares on
 * carrier phase. The phase is differenced first between satellites and then between consecutive
 * epochs. Each pass walks the epochs inside solve periods and differences each satellite against
 * its system's reference satellite for the selected bands. It then differences that value against
 * the same satellite's value from the previous epoch, held in two per-band tables. Robust weights
 * build normal equations, optionally with a coordinate constraint. After at most ten passes the
 * baseline, its covariance and derived precision figures are appended to the shared result list,
 * and RoverPosition is overwritten.
 */
using System;
using System.Windows.Forms;
using GPSData;
using Position;
using Algorithm;
using System.Runtime.CompilerServices;
using QUADATIA.CoordLib;

namespace PostProcess
{
    /// <summary>
    /// 静态基线解算类-差分模式，可附加一个单点坐标约束。
    /// </summary>
    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// 历元间差分基线解算，顺利返回true，否则返回false;
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool iTripSolve()
        {
            // Divides each time-differenced residual before robust weighting. The first pass uses
            // this fixed starting value, and each later pass replaces it with the previous pass's
            // PostRms.
            double n = 35.0;
            // Per-band memory indexed by satellite number (rows 0 to 134). Column 0 holds the
            // epoch index of the last stored value, or -1 for none. Columns 1 to 3 hold the
            // between-satellite geometry vector and column 4 holds the between-satellite value
            // Tga. Values carry from one epoch to the next and are reset only when the solve
            // period changes.
            double[,] l1LastObsData = new double[135, 5];
            double[,] l2LastObsData = new double[135, 5];
            // Scaled from the configured PhaseStd. It later multiplies the inverted constraint
            // covariance and is the divisor of FCB.
            double m_wideLane_pha = Staticline.SolveConfig.PhaseStd * 0.19029367279836487 * 2.0 * Math.Sqrt(2.0);

            // Working coordinate that each pass corrects. RoverPosition itself is assigned only
            // after the loop succeeds.
            SpatialPosition iCoord = RoverPosition.Clone();//当前迭代坐标;
            Matrix Dxyz = new Matrix();//基线坐标精度矩阵;

            // Reference satellite numbers per system, copied from the solve period that covers the
            // current epoch; -1 means that system has none.
            int ref_sat = -1, ref_sat_glo = -1, ref_sat_cmp = -1;

            double PostRms = 0;
            double range_rms = 0;
            int nEpoch = 0;
            int nEpoch_ = 0;
            int i;

            // At most ten passes, each rebuilding the normal equations from zero. The loop exits
            // early once the coordinate correction falls below 1e-3.
            for (i = 0; i < 10; i++)
            {//内部迭代;
                nEpoch = 0;
                nEpoch_ = 0;
                PostRms = 0; range_rms = 0;
                // D, w and w1 accumulate the 3x3 normal matrix, the weighted right-hand side and
                // the unweighted right-hand side. H, Ph and P are one-row design, misclosure and
                // weight matrices that are reused for every observation.
                Matrix D = new Matrix(3, 3), w = new Matrix(3, 1), w1 = new Matrix(3, 1), H = new Matrix(1, 3), Ph = new Matrix(1, 1), P = new Matrix(1, 1);
                // Period of the previously processed epoch. Starting at -1 forces both tables to
                // be cleared at the first usable epoch of every pass, so no pass reuses values
                // from the one before.
                int iRefIndex = -1;
                for (int ts = 0; ts < obsEpochs.Count; ts++)
                {
                    int iMyEpchSol = -1;
                    // Takes the first solve period whose inclusive StartIndex to EndIndex range
                    // contains ts. Epochs outside every period are skipped.
                    for (int j0 = 0; j0 < solvePeriods.Count; j0++)
                        if (ts >= solvePeriods[j0].StartIndex && ts <= solvePeriods[j0].EndIndex)
                        {
                            iMyEpchSol = j0;
                            break;
                        }
                    if (-1 == iMyEpchSol) continue;

                    // Without any reference satellite no between-satellite difference can be
                    // formed, so the epoch is skipped.
                    if (solvePeriods[iMyEpchSol].RefSate == -1 &&
                        solvePeriods[iMyEpchSol].RefSateGlo == -1 &&
                        solvePeriods[iMyEpchSol].RefSateCmp == -1)
                        continue;

                    ref_sat = solvePeriods[iMyEpchSol].RefSate;
                    ref_sat_glo = solvePeriods[iMyEpchSol].RefSateGlo;
                    ref_sat_cmp = solvePeriods[iMyEpchSol].RefSateCmp;

                    // On entering a different period the markers are cleared, so no time
                    // difference spans two periods that may use different reference satellites.
                    if (iMyEpchSol != iRefIndex)
                    {
                        for (int ii = 0; ii < 135; ii++)
                        {
                            l1LastObsData[ii, 0] = -1;
                            l2LastObsData[ii, 0] = -1;
                        }
                    }
                    iRefIndex = iMyEpchSol;
                    // The L1 block runs for every mode except L2, and the L2 block below runs for
                    // every mode except L1, so a combined mode adds both bands from the same
                    // epoch.
                    if (solveMode != StaticSloveMode.L2)
                    {
                        double oci = 1.0; double[] mod_sdf = new double[3];/*相位多普勒初始化*/
                        double mod_dist = 0;
                        double[] mod_sdfglo = new double[3];
                        double mod_distglo = 0;
                        double[] mod_sdfcmp = new double[3];
                        double mod_distcmp = 0;
                        double[] tempmod_sdf = new double[3];
                        double tempmod_dist = 0;
                        double[] tempmod_sdfglo = new double[3];
                        double tempmod_distglo = 0; double[] tempmod_sdfcmp = new double[3];
                        double tempmod_distcmp = 0;
                        double amb = 0.19029367279836487;
                        double oc = 0;
                        bool IsGpsPhase = false, IsGloPhase = false, IsCmpPhase = false;/*每个卫星系统是否满足求解要求*/
                        double Tga = 0;
                        // A system's reference model is built only if its reference satellite is
                        // in this epoch's solve list. The flag set here then enables that system's
                        // other satellites below.
                        if (obsEpochs[ts].prnForSolve.Contains(ref_sat))//GPS
                        {
                            oci = 1.0;
                            obsEpochs[ts].GetPhaseModSdf(oci, ref_sat, basePosition, iCoord, out mod_sdf, out mod_dist);
                            // The ComputeHeightCorrection value with band weights (1, 0) is
                            // subtracted from the modelled distance. The same call is made for
                            // every other satellite before differencing.
                            double ion = ComputeHeightCorrection(1.0, 0.0, 0.19029367279836487,
                                0.24421021342456825, obsEpochs[ts].AEle[ref_sat], obsEpochs[ts].BEle[ref_sat]);
                            mod_dist -= ion;
                            IsGpsPhase = true;
                        }
                        if (obsEpochs[ts].prnForSolve.Contains(ref_sat_glo))//GLO
                        {
                            // For GLONASS the factor passed to GetPhaseModSdf is computed from the
                            // satellite's own frequency channel. The reference and the other
                            // satellites can therefore use different factors.
                            oci = 2.4819481764e+18 / (GPSData.Constant.GetGloL1Fre((int)obsEpochs[ts].channel[ref_sat_glo]) * GPSData.Constant.GetGloL1Fre((int)obsEpochs[ts].channel[ref_sat_glo]));//GLO 修正;
                            obsEpochs[ts].GetPhaseModSdf(oci, ref_sat_glo, basePosition, iCoord, out mod_sdfglo, out mod_distglo);
                            double ion = ComputeHeightCorrection(1.0, 0.0,
                                GPSData.Constant.GetGloL1B1((int)obsEpochs[ts].channel[ref_sat_glo]), GPSData.Constant.GetGloL2B2((int)obsEpochs[ts].channel[ref_sat_glo]),
                                obsEpochs[ts].AEle[ref_sat_glo], obsEpochs[ts].BEle[ref_sat_glo]);
                            mod_distglo -= ion;
                            // oc keeps the reference satellite's channel-dependent multiplier for
                            // its own phase term in Tga, because another GLONASS satellite's
                            // multiplier can differ.
                            oc = GPSData.Constant.GetGloL1B1((int)obsEpochs[ts].channel[ref_sat_glo]);
                            IsGloPhase = true;
                        }
                        if (obsEpochs[ts].prnForSolve.Contains(ref_sat_cmp))//BDS
                        {
                            oci = 1.0184327918525378;
                            obsEpochs[ts].GetPhaseModSdf(oci, ref_sat_cmp, basePosition, iCoord, out mod_sdfcmp, out mod_distcmp);
                            double ion = ComputeHeightCorrection(1.0, 0.0, 0.19203948631027648, 0.2483493695843067,
                                obsEpochs[ts].AEle[ref_sat_cmp], obsEpochs[ts].BEle[ref_sat_cmp]);
                            mod_distcmp -= ion;
                            IsCmpPhase = true;
                        }
                        // Skips this band for the epoch when no system has its reference satellite
                        // in view.
                        if (!IsGpsPhase && !IsGloPhase && !IsCmpPhase) continue;

                        for (int it = 0; it < obsEpochs[ts].prnForSolve.Count; it++)
                        {
                            int sa = obsEpochs[ts].prnForSolve[it];
                            // Reference satellites are excluded because differencing them against
                            // themselves yields nothing.
                            if (sa == ref_sat || sa == ref_sat_glo || sa == ref_sat_cmp) continue;
                            //站星并差观测值/*GPS*/
                            double[] tWMat = new double[3];
                            // Satellite numbers are split by system: below 35 goes to GPS, 36 to
                            // 66 to GLONASS and above 67 to BDS. Numbers equal to 35 or 67, and
                            // satellites whose system lacks a reference, reach the final continue
                            // and leave their table row unchanged.
                            if (sa < 35 && IsGpsPhase)
                            {
                                oci = 1.0;
                                obsEpochs[ts].GetPhaseModSdf(oci, sa, basePosition, iCoord, out tempmod_sdf, out tempmod_dist);
                                double ion = ComputeHeightCorrection(1.0, 0.0, 0.19029367279836487,
                                  0.24421021342456825, obsEpochs[ts].AEle[sa], obsEpochs[ts].BEle[sa]);
                                tempmod_dist -= ion;
                                tWMat[0] = tempmod_sdf[0] - mod_sdf[0];
                                tWMat[1] = tempmod_sdf[1] - mod_sdf[1];
                                tWMat[2] = tempmod_sdf[2] - mod_sdf[2];
                                //观测值双差方程;
                                amb = 0.19029367279836487;
                                // Scaled phase minus corrected model for this satellite, minus the
                                // same quantity for the reference, gives the between-satellite
                                // value for this epoch.
                                Tga = amb * obsEpochs[ts].L1[sa] - tempmod_dist - (amb * obsEpochs[ts].L1[ref_sat] - mod_dist);
                            }/*GPS单差观测值解算完成*/
                            else if (sa > 35 && sa < 67
                                && IsGloPhase)/*站间/星间差分求解GLO*/
                            {
                                oci = 2.4819481764e+18 / (GPSData.Constant.GetGloL1Fre((int)obsEpochs[ts].channel[sa]) * GPSData.Constant.GetGloL1Fre((int)obsEpochs[ts].channel[sa]));//GLO 修正;
                                obsEpochs[ts].GetPhaseModSdf(oci, sa, basePosition, iCoord, out tempmod_sdfglo, out tempmod_distglo);
                                double ion = ComputeHeightCorrection(1.0, 0.0,
                                    GPSData.Constant.GetGloL1B1((int)obsEpochs[ts].channel[sa]), GPSData.Constant.GetGloL2B2((int)obsEpochs[ts].channel[sa]),
                                    obsEpochs[ts].AEle[sa], obsEpochs[ts].BEle[sa]);
                                tempmod_distglo -= ion;
                                tWMat[0] = tempmod_sdfglo[0] - mod_sdfglo[0];
                                tWMat[1] = tempmod_sdfglo[1] - mod_sdfglo[1];
                                tWMat[2] = tempmod_sdfglo[2] - mod_sdfglo[2];
                                amb = GPSData.Constant.GetGloL1B1((int)obsEpochs[ts].channel[sa]);
                                // Unlike GPS and BDS, the reference phase term is scaled by oc,
                                // not by this satellite's amb.
                                Tga = amb * obsEpochs[ts].L1[sa] - tempmod_distglo - (oc * obsEpochs[ts].L1[ref_sat_glo] - mod_distglo);
                            }/*GLO单差观测值解算完成*/
                            else if (sa > 67 && IsCmpPhase)
                            {
                                oci = 1.0184327918525378;
                                obsEpochs[ts].GetPhaseModSdf(oci, sa, basePosition, iCoord, out tempmod_sdfcmp, out tempmod_distcmp);
                                double ion = ComputeHeightCorrection(1.0, 0.0, 0.19203948631027648, 0.2483493695843067,
                                    obsEpochs[ts].AEle[sa], obsEpochs[ts].BEle[sa]);
                                tempmod_distcmp -= ion;
                                tWMat[0] = tempmod_sdfcmp[0] - mod_sdfcmp[0];
                                tWMat[1] = tempmod_sdfcmp[1] - mod_sdfcmp[1];
                                tWMat[2] = tempmod_sdfcmp[2] - mod_sdfcmp[2];
                                //观测值双差方程;
                                amb = 0.19203948631027648;
                                Tga = amb * obsEpochs[ts].L1[sa] - tempmod_distcmp - (amb * obsEpochs[ts].L1[ref_sat_cmp] - mod_distcmp);
                            }/*BDS单差观测值解算完成*/
                            else continue;

                            double VA = 0;
                            // Only a value stored for exactly the previous epoch index is
                            // differenced. The -1 test is needed because at ts = 0 an empty marker
                            // gives 0 - (-1) = 1, which would pass the first test. After a gap the
                            // chain simply restarts from the values stored below.
                            if (ts - l1LastObsData[sa, 0] == 1 && l1LastObsData[sa, 0] != -1)
                            {
                                // Epoch-to-epoch change of Tga, used as the misclosure of this
                                // observation.
                                VA = Tga - l1LastObsData[sa, 4];
                                // Standardizes the residual by the current scale. For example,
                                // with n = 0.01 from the previous pass, VA = 0.03 gives R = 3,
                                // which is passed to CalPxishu_Yang together with 2.5 and the
                                // configured tolerance.
                                double R = VA / n;
                                double yita = Staticline.SolveConfig.GrossErrorTolerance;
                                P[0, 0] = 1 * Constant.CalPxishu_Yang(R, 2.5, yita);

                                // A zero weight rejects the observation. It adds nothing to the
                                // normals or the RMS sums and is only counted in nEpoch_.
                                if (P[0, 0] == 0)
                                {
                                    nEpoch_++;
                                }
                                else
                                {
                                    // PostRms collects unweighted squared residuals and range_rms
                                    // collects weighted ones. Both are reduced by a correction
                                    // term after the solve.
                                    PostRms += VA * VA;
                                    range_rms += VA * P[0, 0] * VA;
                                    // The design row is the change of the geometry vector between
                                    // the two epochs, matching the time-differenced misclosure VA.
                                    H[0, 0] = tWMat[0] - l1LastObsData[sa, 1];
                                    H[0, 1] = tWMat[1] - l1LastObsData[sa, 2];
                                    H[0, 2] = tWMat[2] - l1LastObsData[sa, 3];
                                    Ph[0, 0] = VA;
                                    D = D + H.Transpose() * P * H;
                                    w = w + H.Transpose() * P * Ph;
                                    w1 = w1 + H.Transpose() * Ph;
                                    // Counts accepted observations over both bands and all epochs,
                                    // not epochs. It sets the redundancy used after the solve.
                                    nEpoch++;
                                }
                            }
                            // Stored whether or not an observation was accepted, so the next epoch
                            // differences against the current values.
                            l1LastObsData[sa, 0] = ts;
                            l1LastObsData[sa, 1] = tWMat[0];
                            l1LastObsData[sa, 2] = tWMat[1];
                            l1LastObsData[sa, 3] = tWMat[2];
                            l1LastObsData[sa, 4] = Tga;
                        }//站星差完成;
                    }

                    //L2载波观测值
                    if (solveMode != StaticSloveMode.L1)
                    {
                        // Mirrors the L1 block with L2 phase, L2 multipliers and band weights (0,
                        // 1). It uses its own table, so L1 and L2 time differences are never
                        // mixed.
                        double oci = 1.0; double[] mod_sdf = new double[3];/*相位多普勒初始化*/
                        double mod_dist = 0;
                        double[] mod_sdfglo = new double[3];
                        double mod_distglo = 0;
                        double[] mod_sdfcmp = new double[3];
                        double mod_distcmp = 0;
                        double[] tempmod_sdf = new double[3];
                        double tempmod_dist = 0;
                        double[] tempmod_sdfglo = new double[3];
                        double tempmod_distglo = 0; double[] tempmod_sdfcmp = new double[3];
                        double tempmod_distcmp = 0;
                        double amb = 0.24421021342456825;
                        double oc = 0;
                        bool IsGpsPhase = false, IsGloPhase = false, IsCmpPhase = false;/*每个卫星系统是否满足求解要求*/
                        double Tga = 0;
                        if (obsEpochs[ts].prnForSolve.Contains(ref_sat))//GPS
                        {
                            // GPS and BDS pass fixed L2 factors to GetPhaseModSdf, while GLONASS
                            // derives its factor from the channel's L2 frequency.
                            oci = 1.6469444444444445;
                            obsEpochs[ts].GetPhaseModSdf(oci, ref_sat, basePosition, iCoord, out mod_sdf, out mod_dist);
                            double ion = ComputeHeightCorrection(0.0, 1.0, 0.19029367279836487, 0.24421021342456825, obsEpochs[ts].AEle[ref_sat], obsEpochs[ts].BEle[ref_sat]);
                            mod_dist -= ion;
                            IsGpsPhase = true;
                        }
                        if (obsEpochs[ts].prnForSolve.Contains(ref_sat_glo))//GLO
                        {
                            oci = 2.4819481764e+18 / (GPSData.Constant.GetGloL2Fre((int)obsEpochs[ts].channel[ref_sat_glo]) * GPSData.Constant.GetGloL2Fre((int)obsEpochs[ts].channel[ref_sat_glo]));//GLO 修正;
                            obsEpochs[ts].GetPhaseModSdf(oci, ref_sat_glo, basePosition, iCoord, out mod_sdfglo, out mod_distglo);
                            double ion = ComputeHeightCorrection(0.0, 1.0, GPSData.Constant.GetGloL1B1((int)obsEpochs[ts].channel[ref_sat_glo]), GPSData.Constant.GetGloL2B2((int)obsEpochs[ts].channel[ref_sat_glo]), obsEpochs[ts].AEle[ref_sat_glo], obsEpochs[ts].BEle[ref_sat_glo]);
                            mod_distglo -= ion;
                            // The reference multiplier for GLONASS L2 scales the reference phase
                            // term of every GLONASS Tga in this band.
                            oc = GPSData.Constant.GetGloL2B2((int)obsEpochs[ts].channel[ref_sat_glo]);
                            IsGloPhase = true;
                        }
                        if (obsEpochs[ts].prnForSolve.Contains(ref_sat_cmp))//BDS
                        {
                            oci = 1.7032461936225223;
                            obsEpochs[ts].GetPhaseModSdf(oci, ref_sat_cmp, basePosition, iCoord, out mod_sdfcmp, out mod_distcmp);
                            double ion = ComputeHeightCorrection(0.0, 1.0, 0.19203948631027648, 0.2483493695843067, obsEpochs[ts].AEle[ref_sat_cmp], obsEpochs[ts].BEle[ref_sat_cmp]);
                            mod_distcmp -= ion;
                            IsCmpPhase = true;
                        }
                        if (!IsGpsPhase && !IsGloPhase && !IsCmpPhase) continue;

                        for (int it = 0; it < obsEpochs[ts].prnForSolve.Count; it++)
                        {
                            int sa = obsEpochs[ts].prnForSolve[it];
                            if (sa == ref_sat || sa == ref_sat_glo || sa == ref_sat_cmp) continue;
                            //站星并差观测值/*GPS*/
                            double[] tWMat = new double[3];
                            if (sa < 35 && IsGpsPhase)
                            {
                                oci = 1.6469444444444445;
                                obsEpochs[ts].GetPhaseModSdf(oci, sa, basePosition, iCoord, out tempmod_sdf, out tempmod_dist);
                                double ion = ComputeHeightCorrection(0.0, 1.0, 0.19029367279836487, 0.24421021342456825, obsEpochs[ts].AEle[sa], obsEpochs[ts].BEle[sa]);
                                tempmod_dist -= ion;
                                tWMat[0] = tempmod_sdf[0] - mod_sdf[0];
                                tWMat[1] = tempmod_sdf[1] - mod_sdf[1];
                                tWMat[2] = tempmod_sdf[2] - mod_sdf[2];
                                //观测值双差方程;
                                amb = 0.24421021342456825;
                                Tga = amb * obsEpochs[ts].L2[sa] - tempmod_dist - (amb * obsEpochs[ts].L2[ref_sat] - mod_dist);
                            }/*GPS单差观测值解算完成*/
                            /*GLO*/
                            else if (sa > 35 && sa < 67 && IsGloPhase)/*站间/星间差分求解GLO*/
                            {
                                oci = 2.4819481764e+18 / (GPSData.Constant.GetGloL2Fre((int)obsEpochs[ts].channel[sa]) * GPSData.Constant.GetGloL2Fre((int)obsEpochs[ts].channel[sa]));//GLO 修正;
                                obsEpochs[ts].GetPhaseModSdf(oci, sa, basePosition, iCoord, out tempmod_sdfglo, out tempmod_distglo);
                                double ion = ComputeHeightCorrection(0.0, 1.0, GPSData.Constant.GetGloL1B1((int)obsEpochs[ts].channel[sa]), GPSData.Constant.GetGloL2B2((int)obsEpochs[ts].channel[sa]), obsEpochs[ts].AEle[sa], obsEpochs[ts].BEle[sa]);
                                tempmod_distglo -= ion;
                                tWMat[0] = tempmod_sdfglo[0] - mod_sdfglo[0];
                                tWMat[1] = tempmod_sdfglo[1] - mod_sdfglo[1];
                                tWMat[2] = tempmod_sdfglo[2] - mod_sdfglo[2];
                                amb = GPSData.Constant.GetGloL2B2((int)obsEpochs[ts].channel[sa]);
                                Tga = amb * obsEpochs[ts].L2[sa] - tempmod_distglo - (oc * obsEpochs[ts].L2[ref_sat_glo] - mod_distglo);
                            }/*GLO单差观测值解算完成*/
                            else if (sa > 67 && IsCmpPhase)
                            {
                                oci = 1.7032461936225223;
                                obsEpochs[ts].GetPhaseModSdf(oci, sa, basePosition, iCoord, out tempmod_sdfcmp, out tempmod_distcmp);
                                double ion = ComputeHeightCorrection(0.0, 1.0, 0.19203948631027648, 0.2483493695843067, obsEpochs[ts].AEle[sa], obsEpochs[ts].BEle[sa]);
                                tempmod_distcmp -= ion;
                                tWMat[0] = tempmod_sdfcmp[0] - mod_sdfcmp[0];
                                tWMat[1] = tempmod_sdfcmp[1] - mod_sdfcmp[1];
                                tWMat[2] = tempmod_sdfcmp[2] - mod_sdfcmp[2];
                                //观测值双差方程;
                                amb = 0.2483493695843067;
                                Tga = amb * obsEpochs[ts].L2[sa] - tempmod_distcmp - (amb * obsEpochs[ts].L2[ref_sat_cmp] - mod_distcmp);
                            }/*BDS单差观测值解算完成*/
                            else continue;
                            double VA = 0;
                            // The same consecutive-epoch rule as for L1, applied to the L2 table.
                            if (ts - l2LastObsData[sa, 0] == 1 && l2LastObsData[sa, 0] != -1)
                            {
                                VA = Tga - l2LastObsData[sa, 4];

                                double R = VA / n;
                                double yita = Staticline.SolveConfig.GrossErrorTolerance;
                                P[0, 0] = 1 * Constant.CalPxishu_Yang(R, 2.5, yita);

                                if (P[0, 0] == 0)
                                {
                                    nEpoch_++;
                                }
                                else
                                {
                                    PostRms += VA * VA;
                                    range_rms += VA * P[0, 0] * VA;
                                    H[0, 0] = tWMat[0] - l2LastObsData[sa, 1];
                                    H[0, 1] = tWMat[1] - l2LastObsData[sa, 2];
                                    H[0, 2] = tWMat[2] - l2LastObsData[sa, 3];
                                    Ph[0, 0] = VA;
                                    D = D + H.Transpose() * P * H;
                                    w = w + H.Transpose() * P * Ph;
                                    w1 = w1 + H.Transpose() * Ph;
                                    nEpoch++;
                                }
                            }
                            l2LastObsData[sa, 0] = ts;
                            l2LastObsData[sa, 1] = tWMat[0];
                            l2LastObsData[sa, 2] = tWMat[1];
                            l2LastObsData[sa, 3] = tWMat[2];
                            l2LastObsData[sa, 4] = Tga;
                        }//站星差完成;
                    }
                }//epoch
                Matrix x = new Matrix();//当前迭代更新矩阵
                try
                {
                    // The constraint is used only when the flag is set, both objects exist and the
                    // covariance is 3x3. Otherwise the solve uses the phase normals alone.
                    if (HasFixedConstraint && ConstraintPosition != null && ConstraintCovariance != null && ConstraintCovariance.Columns == 3 && ConstraintCovariance.Rows == 3)
                    {
                        // The inverse covariance scaled by m_wideLane_pha enters D like an extra
                        // observation of the coordinate, with dL as its misclosure.
                        Matrix Dd = ConstraintCovariance.InvertGaussJordan() * m_wideLane_pha;

                        Matrix dL = new Matrix(3, 1);
                        dL[0, 0] = ConstraintPosition.x - iCoord.x;
                        dL[1, 0] = ConstraintPosition.y - iCoord.y;
                        dL[2, 0] = ConstraintPosition.z - iCoord.z;

                        D = D + Dd;
                        w = w + Dd * dL;
                        // dL is added to w1 unweighted, so the PostRms reduction below also covers
                        // the constraint.
                        w1 = w1 + dL;
                    }

                    // Any exception thrown from here to the convergence test, including from
                    // either inversion, is caught and ends the solve with false.
                    Matrix T = D.InvertGaussJordan();
                    x = T * w;//迭代坐标更新量
                    // The correction is applied before the convergence test, so the last pass's
                    // correction is always kept.
                    iCoord.x += x[0, 0]; iCoord.y += x[1, 0]; iCoord.z += x[2, 0]; double xyz = Math.Sqrt(x[0, 0] * x[0, 0] + x[1, 0] * x[1, 0] + x[2, 0] * x[2, 0]);
                    //单位权方差;
                    range_rms = range_rms - ((w.Transpose() * x)[0, 0]);
                    // Needs more than three accepted observations for three unknowns. Returning
                    // here adds nothing to the result list.
                    if (nEpoch <= 3) return false;
                    // Unit-weight standard deviation. For example, a reduced sum of 0.0035 with
                    // nEpoch = 10 gives sqrt(0.0035 / 7) ≈ 0.0224.
                    range_rms = Math.Sqrt(range_rms / (nEpoch - 3));
                    //基线坐标矩阵;
                    Dxyz = T * range_rms * range_rms;
                    //单点残差平方;
                    PostRms = PostRms - ((w1.Transpose() * x)[0, 0]);
                    // The unweighted RMS divides by nEpoch rather than by the redundancy nEpoch -
                    // 3.
                    PostRms = Math.Sqrt(PostRms / nEpoch);
                    // The next pass standardizes residuals by this RMS instead of the starting
                    // value.
                    n = PostRms;
                    // For example, x = (0.0006, 0.0003, 0.0002) gives xyz ≈ 0.0007, which is below
                    // 1e-3, so iteration stops.
                    if (xyz < 1e-3) break;
                }
                catch (Exception e)
                {
                    return false;
                }
            }//internal epoch

            StaticSloveTriResult result = new StaticSloveTriResult();
            result.SolveMode = solveMode;
            // Any mode other than L1 or L2 is recorded as L1L2.
            if (StaticSloveMode.L1 != solveMode && StaticSloveMode.L2 != solveMode)
                result.SolveMode = StaticSloveMode.L1L2;

            // Baseline components are rover minus base, taken from the final working coordinate.
            result.DX = iCoord.x - basePosition.x; result.DY = iCoord.y - basePosition.y; result.DZ = iCoord.z - basePosition.z;
            result.DXYZ = new Matrix(Dxyz);
            //以下计算xyh精度矩阵;//
            GeoPosition Loc = iCoord.ConvertToGeoPosition();
            // The Jacobian is evaluated at the rover's geodetic position, and DxyH propagates the
            // covariance as J times DXYZ times J transposed.
            Matrix myxyz2xyhmat = PositionTransform.GetXYZToxyHDiffMatrix(Loc);
            result.DxyH = myxyz2xyhmat * result.DXYZ * myxyz2xyhmat.Transpose();
            //
            result.StdPos = Math.Sqrt(result.DXYZ[0, 0] + result.DXYZ[1, 1] + result.DXYZ[2, 2]);
            result.Linelength = Math.Sqrt(result.DX * result.DX + result.DY * result.DY + result.DZ * result.DZ);
            // Ratio of StdPos to baseline length times one million. For example, 0.003 over 1500
            // gives 2.
            result.RalitiveError = result.StdPos / result.Linelength * 1000000;
            // Projects the variance onto the baseline direction using only the diagonal of DXYZ.
            // Each squared direction cosine multiplies its own variance, and the cross-covariances
            // are left out.
            result.StdLength = Math.Sqrt((result.DX * result.DX) / result.Linelength / result.Linelength * result.DXYZ[0, 0] + (result.DY * result.DY) / result.Linelength / result.Linelength * result.DXYZ[1, 1] + (result.DZ * result.DZ) / result.Linelength / result.Linelength * result.DXYZ[2, 2]);

            PlanePosition Ppos0 = new PlanePosition(), Ppos1 = new PlanePosition();
            GeoPosition iGeoPosition = basePosition.ConvertToGeoPosition();
            // Both endpoints are converted with the project's datum and projection parameters, and
            // only their u values are used below.
            Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar,
                iGeoPosition.b, iGeoPosition.l, iGeoPosition.h, ref Ppos0.n, ref Ppos0.e, ref Ppos0.u);
            Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar,
                Loc.b, Loc.l, Loc.h, ref Ppos1.n, ref Ppos1.e, ref Ppos1.u);
            // Horizontal length from the slant length and the u difference by Pythagoras. For
            // example, a slant length of 1500 and a u difference of 5 give sqrt(2250000 - 25) ≈
            // 1499.992.
            result.Linelength_Hori = Math.Sqrt(result.Linelength * result.Linelength - (Ppos1.u - Ppos0.u) * (Ppos1.u - Ppos0.u));
            result.LineH = Ppos1.u - Ppos0.u;

            // FCB is the estimated unit-weight variance divided by the square of m_wideLane_pha.
            // nFree repeats the redundancy used for range_rms.
            result.nFree = nEpoch - 3; result.FCB = range_rms * range_rms / (m_wideLane_pha * m_wideLane_pha);
            result.Rms = PostRms;
            // The result is appended to the shared list, and RoverPosition is then set to base
            // plus baseline, so later readers see the solved coordinate.
            Staticline.SolveResultManage.StaticResultList.Add(result);
            RoverPosition.x = basePosition.x + result.DX; RoverPosition.y = basePosition.y + result.DY; RoverPosition.z = basePosition.z + result.DZ;
            return true;
        }
    }
}
