/*
 * Computes a fixed-ambiguity static baseline. It iteratively refines the rover position from
 * double-differenced carrier phase, with the integer ambiguities in sresult.AmFixedList removed.
 * Satellites fall into three number ranges, and each range has its own reference satellite per
 * solve period. Each of up to 10 iterations rebuilds robustly weighted normal equations over all
 * epochs, solves a 3-vector correction, and stops once that correction is under 0.002. Lc needs
 * the Lw fixed result already held by Staticline.SolveResultManage, and L1L2 adds a second L2-only
 * pass per epoch. On success it fills sresult, appends it to StaticResultList and moves
 * RoverPosition to the solved point.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Algorithm;
using Position;
using GPSData;

namespace PostProcess
{
    /// <summary>
    /// 使用原始观测值文件进行静态解算的类
    /// </summary>
    public partial class StaticSolveAd_DiffInTime 
    {
        /// <summary>
        /// Returns false if sresult was built for another mode, if Lc is asked for without a stored
        /// Lw result, if AmFixedList is empty, or if the solve block throws. A mode outside the
        /// branches below leaves every combination coefficient at zero.
        /// </summary>
        public bool iFixSolve(StaticSloveMode SolvModeUsed, ref StaticSloveFixedResult sresult)
    {
        // Coefficient pairs for the combined observable λ·(c1·L1 + c2·L2). L1/L2 serve satellites
        // below 35, L3/L4 serve 36 to 66, and L5/L6 serve those above 67. For example, Lw uses (1,
        // −1), the cycle difference, and Ln uses (1, 1), the sum.
        double m_L1IonofCoef = 0, m_L2IonofCoef = 0, m_L3IonofCoef = 0, m_L4IonofCoef = 0, m_L5IonofCoef = 0, m_L6IonofCoef = 0; ; //组合系数
        // Coefficients that build the Lc ambiguity from the current and Lw fixed integers. They
        // are reassigned per satellite range inside the loop, so these start values only matter
        // until that happens.
        double m_L1RtkIfCoef = 0.5620437956204379;
        double m_L2RtkIfCoef = 1.983683984542722;
        double rw_iono_coef0, rw_lambda0;

        StaticSloveFixedResult PreviousFixedResult;
       
        // The fixed ambiguities in sresult are only meaningful for the mode they were resolved in.
        if (sresult.SolveMode != SolvModeUsed) return false;
        // The Lw result is fetched in every mode but is read only in Lc. There, each satellite's
        // ambiguity is rebuilt from this list together with sresult's list.
        PreviousFixedResult = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);

        // L1 and L1L2 share single-frequency coefficients for the first pass; L1L2 adds its L2
        // pass after the normal equations of each epoch.
        if (SolvModeUsed == StaticSloveMode.L1 || SolvModeUsed == StaticSloveMode.L1L2)
        {
            m_L1IonofCoef = 1;
            m_L2IonofCoef = 0;
            m_L3IonofCoef = 1;
            m_L4IonofCoef = 0;
            m_L5IonofCoef = 1;
            m_L6IonofCoef = 0;
        }
        else if (SolvModeUsed == StaticSloveMode.L2)
        {
            m_L1IonofCoef = 0;
            m_L2IonofCoef = 1;
            m_L3IonofCoef = 0;
            m_L4IonofCoef = 1;
            m_L5IonofCoef = 0;
            m_L6IonofCoef = 1;
        }
        else if (SolvModeUsed == StaticSloveMode.Lw)
        {
            m_L1IonofCoef = 1;
            m_L2IonofCoef = -1;
            m_L3IonofCoef = 1;
            m_L4IonofCoef = -1;
            m_L5IonofCoef = 1;
            m_L6IonofCoef = -1;
        }
        else if (SolvModeUsed == StaticSloveMode.Ln)
        {
            m_L1IonofCoef = 1;
            m_L2IonofCoef = 1;
            m_L3IonofCoef = 1;
            m_L4IonofCoef = 1;
            m_L5IonofCoef = 1;
            m_L6IonofCoef = 1;
        }
        else if (SolvModeUsed == StaticSloveMode.Lc)
        {
            //计算无电离层组合的固定解
            if (PreviousFixedResult == null) return false;
            // L3/L4 stay zero here because in Lc the GLONASS-range coefficients depend on each
            // satellite's channel frequencies and are computed per satellite.
            m_L1IonofCoef = 2.54572778016316;
            m_L2IonofCoef = -1.983683984542722;
            m_L3IonofCoef = 0;
            m_L4IonofCoef = 0;
            m_L5IonofCoef = 2.4871683136169254;
            m_L6IonofCoef = -1.9232363106605321;
        }

        // The first and third ranges use fixed frequency pairs, so their wavelength and ionosphere
        // coefficient are computed once per call. The middle range's values depend on the channel
        // and are recomputed per satellite.
        double m_L1Wavelength = StaticSloveAd.GetCombinedWavelength(m_L1IonofCoef, m_L2IonofCoef, 1.57542e+09, 1.2276e+09);
        double rw_lambda = 0;
        double m_L5Wavelength = StaticSloveAd.GetCombinedWavelength(m_L5IonofCoef, m_L6IonofCoef, 1.561098e+09, 1.20714e+09);
        double iono_coef_Gps = StaticSloveAd.GetCombinedIoef(m_L1IonofCoef, m_L2IonofCoef, 1.57542e+09, 1.2276e+09);
        double iono_coef_Glo = 0;
        double iono_coef_Cmp = StaticSloveAd.GetCombinedIoef(m_L5IonofCoef, m_L6IonofCoef, 1.561098e+09, 1.20714e+09);
        // Iterations move this clone only; RoverPosition changes only at the end of a successful
        // solve.
        SpatialPosition InitPosion = RoverPosition.Clone();

        // Holds the scaled covariance from the last completed iteration, which is copied into
        // sresult.DXYZ.
        Matrix DxyzMat = new Matrix();
        int UsedRefSate = -1;
        int UsedRefSateGlo =-1;
        int UsedRefSateCmp = -1;
        // rms is the scale for standardized residuals: 35.0 on the first iteration, then the
        // previous iteration's unweighted RMS. nHold counts kept observations and nFreeHold counts
        // observations whose weight came out zero.
        double rms = 35.0, nAvgRms = 0, nFreeAvgRms = 0;
        int nHold = 0, nFreeHold = 0;

        GeoPosition dgp;

        Matrix PxyzMat;
        // Each iteration relinearizes at the updated InitPosion. If 10 iterations pass without a
        // small enough step, the last position is still used for the output.
        for (int nTrys = 0; nTrys < 10; nTrys++) {
            if (sresult.AmFixedList.Count < 1) {
                return false;
            }

            // Per-ambiguity counters and sums are reset so that after the loop they describe only
            // the final iteration.
            for (int i = 0; i < sresult.AmFixedList.Count; i++)
            {
                sresult.AmFixedList[i].CombinRms = 0;
                sresult.AmFixedList[i].L2Rms = 0;
                sresult.AmFixedList[i].RelatedCombinObsNum = 0;
                sresult.AmFixedList[i].RelatedL2ObsNum = 0;
                sresult.AmFixedList[i].DeletedCombinObsNum = 0;                    
                sresult.AmFixedList[i].DeletedL2ObsNum = 0;      
            }

            // A fresh list each iteration leaves sresult.Reslist with the residuals of the final
            // iteration only.
            sresult.Reslist =new ResidualList(); 
            
            nHold = 0;
            nFreeHold = 0;
            nAvgRms = 0;
            nFreeAvgRms = 0;

            // PxyzMat accumulates AᵀPA, Dmat accumulates AᵀPl, and Nmat accumulates the unweighted
            // Aᵀl used later for the unweighted RMS.
            PxyzMat = new Matrix(3,3);
            Matrix Nmat = new Matrix(3,1);
            Matrix Dmat = new Matrix(3,1);

            for (int i = 0; i < obsEpochs.Count; i++)
            {
                // The first solve period whose inclusive StartIndex..EndIndex covers epoch i
                // supplies the references; epochs outside every period are skipped.
                int CurPeriod = -1;
                for (int j = 0; j < solvePeriods.Count; j++)
                {
                    if (i >= solvePeriods[j].StartIndex && i <= solvePeriods[j].EndIndex)
                    {
                        CurPeriod = j;
                        break;
                    }
                }
                if (CurPeriod == -1) continue;

                // A period with no reference in any range cannot form double differences.
                if (solvePeriods[CurPeriod].RefSate == -1 &&
                    solvePeriods[CurPeriod].RefSateGlo == -1 &&
                    solvePeriods[CurPeriod].RefSateCmp == -1)
                    continue;

                UsedRefSate = solvePeriods[CurPeriod].RefSate;
                UsedRefSateGlo = solvePeriods[CurPeriod].RefSateGlo;
                UsedRefSateCmp = solvePeriods[CurPeriod].RefSateCmp;

                double[] prn_xyz, prn_xyz_Glo, prn_xyz_Cmp;

                prn_xyz = new double[3];                                                        //不论是否进行估计，则定义通道gps的辅助变量组
                double nonmod_te = 0;
                prn_xyz_Glo = new double[3];                                                    //不论是否进行估计，则定义通道GLO的辅助变量组
                double nonmod_te_Glo = 0;
                prn_xyz_Cmp = new double[3];                                                        //不论是否进行估计，则定义通道cmp的辅助变量组
                double nonmod_te_Cmp = 0;
                bool bUsedRed = false;
                bool bUsedGlo = false;
                bool bUsedCmp = false;

                double[] sat_xyz = new double[3];
                double nonmod_te_sat = 0;
                double Rs = 0;
                double rw_lambda_non = 0;
                double rw_iono_coef_L1 = 0;
                double rw_iono_coef_L2 = 0;

                // The reference satellite's 3-vector and model term are taken once per epoch. A
                // range whose reference is missing from this epoch keeps its flag false, so its
                // satellites fall to the final else below.
                if (obsEpochs[i].prnForSolve.Contains(UsedRefSate))
                {
                    obsEpochs[i].GetPhaseModSdf(iono_coef_Gps, UsedRefSate, basePosition, InitPosion, out prn_xyz, out nonmod_te);
                    // The two fixed numbers occupy the wavelength arguments that the GLONASS
                    // branch fills with 299792458/f.
                    double xxx = ComputeHeightCorrection(m_L1IonofCoef, m_L2IonofCoef, 0.19029367279836487, 0.24421021342456825,
                        obsEpochs[i].AEle[UsedRefSate], obsEpochs[i].BEle[UsedRefSate]);
                    nonmod_te -= xxx;
                    bUsedRed = true;
                }

                if (obsEpochs[i].prnForSolve.Contains(UsedRefSateGlo))
                {
                    double fre1, fre2;
                    int chan = (int)(obsEpochs[i].channel[UsedRefSateGlo]);
                    fre1 = GPSData.Constant.GetGloL1Fre(chan);
                    fre2 = GPSData.Constant.GetGloL2Fre(chan);

                    // In Lc the coefficients are f1²/(f1²−f2²) and −f1·f2/(f1²−f2²), taken from
                    // the reference satellite's own channel frequencies.
                    if(SolvModeUsed == StaticSloveMode.Lc)
                    {
                        m_L3IonofCoef = fre1 * fre1 / (fre1 * fre1 - fre2 * fre2);
                        m_L4IonofCoef = -fre1 * fre2 / (fre1 * fre1 - fre2 * fre2);
                    } 
                    
                    iono_coef_Glo = StaticSloveAd.GetCombinedIoef(m_L3IonofCoef, m_L4IonofCoef, fre1, fre2);
                    obsEpochs[i].GetPhaseModSdf(iono_coef_Glo, UsedRefSateGlo, basePosition, InitPosion, out prn_xyz_Glo, out nonmod_te_Glo);

                    double xxx = ComputeHeightCorrection(m_L3IonofCoef, m_L4IonofCoef, 299792458.0 / fre1, 299792458.0 / fre2,
                    obsEpochs[i].AEle[UsedRefSateGlo], obsEpochs[i].BEle[UsedRefSateGlo]);
                    nonmod_te_Glo -= xxx;

                    rw_lambda_non = StaticSloveAd.GetCombinedWavelength(m_L3IonofCoef, m_L4IonofCoef, fre1, fre2);
                    bUsedGlo = true;
                    // Saved because m_L3IonofCoef and m_L4IonofCoef are overwritten per satellite
                    // in Lc. The reference single difference and the RefSdAM term below must keep
                    // the reference's coefficients.
                    rw_iono_coef_L1 = m_L3IonofCoef;
                    rw_iono_coef_L2 = m_L4IonofCoef;
                }
                if (obsEpochs[i].prnForSolve.Contains(UsedRefSateCmp))
                {
                    obsEpochs[i].GetPhaseModSdf(iono_coef_Cmp, UsedRefSateCmp, basePosition, InitPosion, out prn_xyz_Cmp, out nonmod_te_Cmp);
                    double xxx = ComputeHeightCorrection(m_L5IonofCoef, m_L6IonofCoef, 0.19203948631027648, 0.2483493695843067,
                             obsEpochs[i].AEle[UsedRefSateCmp], obsEpochs[i].BEle[UsedRefSateCmp]);
                    nonmod_te_Cmp -= xxx;
                    bUsedCmp = true;
                   
                }

                if (!bUsedRed && !bUsedGlo && !bUsedCmp)
                {
                    continue;
                }

                SortedList<int, int[]> DDNumPairSorList;                                                 //排序列表Key = SatNum， Value = [AmFixedListIndex, ResiIndexMw, GloAmbilistIndex]
                // Keys are satellite numbers, so rows come out in ascending satellite order. A
                // satellite listed twice in prnForSolve would make Add throw ArgumentException.
                DDNumPairSorList = new SortedList<int, int[]>();

                for (int j = 0; j < obsEpochs[i].prnForSolve.Count; j++)
                {
                    int Satnum = obsEpochs[i].prnForSolve[j];

                    // Each reference is excluded as a row; every other satellite is differenced
                    // against the reference of its own range.
                    if (Satnum == UsedRefSate
                        || Satnum == UsedRefSateGlo || Satnum == UsedRefSateCmp)
                        continue;

                    int AmFixedListIndex = -1;
                    int GloAmbilistIndex = -1;
                    int ResiIndexMw = -1;

                    // Picks the first fixed ambiguity with this Prn whose inclusive index range
                    // covers the epoch; later matches are ignored.
                    for (int k = 0; k < sresult.AmFixedList.Count; k++)
                    {
                        if (sresult.AmFixedList[k].Prn == Satnum 
                            && i >= sresult.AmFixedList[k].StartIndex 
                            && i <= sresult.AmFixedList[k].EndIndex)
                        {
                            AmFixedListIndex = k;
                            break;
                        }
                    }

                    // In Lc the satellite also needs a covering Lw fixed ambiguity, whose index is
                    // kept in slot 1 of the row's index array.
                    if (SolvModeUsed == StaticSloveMode.Lc)
                    {
                        ResiIndexMw = -1;
                          for (int k = 0; k < PreviousFixedResult.AmFixedList.Count; k++)
                          {
                              if (PreviousFixedResult.AmFixedList[k].Prn == Satnum
                                  && i >= PreviousFixedResult.AmFixedList[k].StartIndex
                                  && i <= PreviousFixedResult.AmFixedList[k].EndIndex)
                              {
                                  ResiIndexMw = k;
                                  break;
                              }
                          }
                    }

                    // The float ambiguity entry supplies RefSdAM1/RefSdAM2, which the
                    // GLONASS-range residual needs.
                    for (int k = 0; k < ambiguities.Count; k++)
                    {
                        if (ambiguities[k].Prn == Satnum
                            && i >= ambiguities[k].StartIndex
                            && i <= ambiguities[k].EndIndex)
                        {
                            GloAmbilistIndex = k;
                            break;
                        }
                    }
                  
                    // A satellite without a fixed ambiguity for this epoch gives no row.
                    if (AmFixedListIndex == -1
                        )
                    {
                        continue;
                    }

                    if (SolvModeUsed == StaticSloveMode.Lc && ResiIndexMw == -1)
                    {
                        continue;
                    }

                    //  进一步确认是否使用该非差观测值
                    if (GloAmbilistIndex == -1 && (Satnum>35 && Satnum <67))
                    {
                        continue;
                    }

                    int[] kpv = new int[] {AmFixedListIndex,ResiIndexMw,GloAmbilistIndex}; 
                    DDNumPairSorList.Add(Satnum, kpv);
                }

                // Rows for pairs skipped later stay all zero in A, l and P, so they add nothing to
                // the normal equations.
                int nDDPair = DDNumPairSorList.Keys.Count;

                Matrix A_t4_mat = new Matrix(nDDPair, 3);
                Matrix P_t4_mat = new Matrix(nDDPair, 1);
                Matrix PMatrix = new Matrix(nDDPair,nDDPair);
                double phi_ref_sd = 0;
                double[] r_sign_ref = new double[3];  

                for (int j = 0; j < nDDPair; j++) //取出同名同类的非差浮点解，分别处理
                {
                    
                    int i1 = DDNumPairSorList.Keys[j];
                    // Ranges are <35, 36..66 and >67. Satellite numbers 35 and 67 match no branch
                    // and are skipped.
                    if (i1 < 35 && bUsedRed)
                    {
                        obsEpochs[i].GetPhaseModSdf(iono_coef_Gps, i1, basePosition, InitPosion, out sat_xyz, out nonmod_te_sat);
                        double xxx = ComputeHeightCorrection(m_L1IonofCoef, m_L2IonofCoef, 0.19029367279836487, 0.24421021342456825,
                        obsEpochs[i].AEle[i1], obsEpochs[i].BEle[i1]);
                        nonmod_te_sat -= xxx;

                        r_sign_ref[0] = sat_xyz[0] - prn_xyz[0];
                        r_sign_ref[1] = sat_xyz[1] - prn_xyz[1];
                        r_sign_ref[2] = sat_xyz[2] - prn_xyz[2]; 

                        // Reference combined phase minus its model. The satellite's term below is
                        // formed the same way, and their difference is the double-differenced
                        // residual before the ambiguity is removed.
                        phi_ref_sd = m_L1Wavelength * (
                            m_L1IonofCoef * obsEpochs[i].L1[UsedRefSate] +
                            m_L2IonofCoef * obsEpochs[i].L2[UsedRefSate]) - nonmod_te;

                        double phase1 = m_L1Wavelength * (
                           m_L1IonofCoef * obsEpochs[i].L1[i1] + m_L2IonofCoef * obsEpochs[i].L2[i1]) - nonmod_te_sat;

                        //! ---- DD相位残差 ----
                        Rs = phase1 - phi_ref_sd;
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            m_L1RtkIfCoef = 0.5620437956204379;
                            m_L2RtkIfCoef = 1.983683984542722;
                            // Lc ambiguity = a·N(current) + b·N(Lw) in units of the combined
                            // wavelength. With N(current)=3 and N(Lw)=5 this is 0.56204·3 +
                            // 1.98368·5 ≈ 11.605 wavelengths.
                            Rs -= (m_L1RtkIfCoef * sresult.AmFixedList[DDNumPairSorList[i1][0]].NCombinCalued
                                + m_L2RtkIfCoef * PreviousFixedResult.AmFixedList[DDNumPairSorList[i1][1]].NCombinCalued) * m_L1Wavelength;
                        }
                        else
                        {
                            Rs -= sresult.AmFixedList[DDNumPairSorList[i1][0]].NCombinCalued * m_L1Wavelength;
                        }
                    }
                    else if (i1 > 35 && i1 < 67 && bUsedGlo)
                    {
                        double fre1, fre2;
                        int chan = (int)(obsEpochs[i].channel[i1]);
                        fre1 = GPSData.Constant.GetGloL1Fre(chan);
                        fre2 = GPSData.Constant.GetGloL2Fre(chan);

                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            m_L3IonofCoef = fre1 * fre1 / (fre1 * fre1 - fre2 * fre2);
                            m_L4IonofCoef = -fre1 * fre2 / (fre1 * fre1 - fre2 * fre2);
                        }

                        // GLONASS-range wavelength and ionosphere coefficient follow this
                        // satellite's channel, so they generally differ from the reference's
                        // rw_lambda_non.
                        rw_lambda = StaticSloveAd.GetCombinedWavelength(m_L3IonofCoef, m_L4IonofCoef, fre1, fre2);
                        iono_coef_Glo = StaticSloveAd.GetCombinedIoef(m_L3IonofCoef, m_L4IonofCoef, fre1, fre2);

                        obsEpochs[i].GetPhaseModSdf(iono_coef_Glo, i1, basePosition, InitPosion, out sat_xyz, out nonmod_te_sat);
                        double xxx = ComputeHeightCorrection(m_L3IonofCoef, m_L4IonofCoef, 299792458.0 / fre1, 299792458.0 / fre2,
                            obsEpochs[i].AEle[i1], obsEpochs[i].BEle[i1]);
                        nonmod_te_sat -= xxx;

                        r_sign_ref[0] = sat_xyz[0] - prn_xyz_Glo[0];
                        r_sign_ref[1] = sat_xyz[1] - prn_xyz_Glo[1];
                        r_sign_ref[2] = sat_xyz[2] - prn_xyz_Glo[2];

                        phi_ref_sd = rw_lambda_non * (
                            rw_iono_coef_L1 * obsEpochs[i].L1[UsedRefSateGlo] +
                            rw_iono_coef_L2 * obsEpochs[i].L2[UsedRefSateGlo]) - nonmod_te_Glo;

                        // The reference term uses the reference's wavelength and coefficients
                        // while this term uses the satellite's. The residual therefore also
                        // subtracts (rw_lambda − rw_lambda_non) times the reference
                        // single-difference ambiguities combined with the reference coefficients.
                        double phase1 = rw_lambda * (
                           m_L3IonofCoef * obsEpochs[i].L1[i1] +  m_L4IonofCoef * obsEpochs[i].L2[i1]) - nonmod_te_sat;

                        //! ---- DD相位残差 ----
                        Rs = phase1 - phi_ref_sd
                           - (rw_lambda - rw_lambda_non) * (rw_iono_coef_L1 * ambiguities[DDNumPairSorList[i1][2]].RefSdAM1 +
                           rw_iono_coef_L2 * ambiguities[DDNumPairSorList[i1][2]].RefSdAM2);
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            // Lc ambiguity coefficients for this range are derived from the
                            // satellite's own frequencies rather than fixed numbers.
                            m_L1RtkIfCoef = fre1 / (fre1 + fre2);
                            m_L2RtkIfCoef = fre1 * fre2 / (fre1 * fre1 - fre2 * fre2);
                            Rs -= (m_L1RtkIfCoef * sresult.AmFixedList[DDNumPairSorList[i1][0]].NCombinCalued
                                + m_L2RtkIfCoef * PreviousFixedResult.AmFixedList[DDNumPairSorList[i1][1]].NCombinCalued) * rw_lambda;
                        }
                        else
                        {
                            Rs -= sresult.AmFixedList[DDNumPairSorList[i1][0]].NCombinCalued * rw_lambda;
                        }
                    }
                    else if (i1 > 67 && bUsedCmp)
                    {

                        obsEpochs[i].GetPhaseModSdf(iono_coef_Cmp, i1, basePosition, InitPosion, out sat_xyz, out nonmod_te_sat);
                        double xxx = ComputeHeightCorrection(m_L5IonofCoef, m_L6IonofCoef, 0.19203948631027648, 0.2483493695843067,
                             obsEpochs[i].AEle[i1], obsEpochs[i].BEle[i1]);
                        nonmod_te_sat -= xxx;

                        r_sign_ref[0] = sat_xyz[0] - prn_xyz_Cmp[0];
                        r_sign_ref[1] = sat_xyz[1] - prn_xyz_Cmp[1];
                        r_sign_ref[2] = sat_xyz[2] - prn_xyz_Cmp[2];

                        phi_ref_sd = m_L5Wavelength * (
                            m_L5IonofCoef * obsEpochs[i].L1[UsedRefSateCmp] +
                            m_L6IonofCoef * obsEpochs[i].L2[UsedRefSateCmp]) - nonmod_te_Cmp;

                        double phase1 = m_L5Wavelength * (
                           m_L5IonofCoef * obsEpochs[i].L1[i1] + m_L6IonofCoef * obsEpochs[i].L2[i1]) - nonmod_te_sat;
     

                        //! ---- DD相位残差 ----
                        Rs = phase1 - phi_ref_sd;
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            m_L1RtkIfCoef = 0.5639320029563932;
                            m_L2RtkIfCoef = 1.9232363106605321;
                            Rs -= (m_L1RtkIfCoef * sresult.AmFixedList[DDNumPairSorList[i1][0]].NCombinCalued
                                + m_L2RtkIfCoef * PreviousFixedResult.AmFixedList[DDNumPairSorList[i1][1]].NCombinCalued) * m_L5Wavelength;
                        }
                        else
                        {
                            Rs -= sresult.AmFixedList[DDNumPairSorList[i1][0]].NCombinCalued * m_L5Wavelength;
                        }
                    }
                    else { continue; }

                    // Satellites in the 36..66 range get 0.6 of the weight of the other ranges
                    // before the robust factor.
                    double weight = 1.0;
                    if (i1 > 35 && i1 < 67)
                        weight = 0.6;

					// The standardized residual drives the robust factor. With rms 35.0 on the
					// first pass, a 0.07 residual gives eC = 0.002.
					double eC = Rs / rms;
					double w = Staticline.SolveConfig.GrossErrorTolerance;
					PMatrix[j, j] = weight * GPSData.Constant.CalPxishu_Yang(eC, 3, w);

                    // A zero weight drops the observation: its row stays zero, and it counts as
                    // deleted for that ambiguity.
                    if (PMatrix[j, j] == 0)
                    {
                        nFreeHold++;
                        sresult.AmFixedList[DDNumPairSorList[i1][0]].DeletedCombinObsNum++;    
                        continue;
                    }

                    // nFreeAvgRms sums unweighted squares and nAvgRms sums weighted squares,
                    // giving lᵀl and lᵀPl for the RMS after the solve.
                    nFreeAvgRms += Rs * Rs;
                    nAvgRms += Rs * PMatrix[j,j]*Rs;
                    A_t4_mat[j, 0] = r_sign_ref[0];
                    A_t4_mat[j, 1] = r_sign_ref[1];
                    A_t4_mat[j, 2] = r_sign_ref[2];
                    P_t4_mat[j, 0] = Rs;
                    nHold++;
                    sresult.AmFixedList[DDNumPairSorList[i1][0]].RelatedCombinObsNum++;
                    sresult.AmFixedList[DDNumPairSorList[i1][0]].CombinRms += Rs*Rs;
                    // Residual type 0 marks the first-pass combination; the L2 pass records type
                    // 1.
                    sresult.Reslist.AddResidual(0, i1, obsEpochs[i].EpochTime, Rs);
                }

                // Each epoch's rows are folded into the normal equations, so no full design matrix
                // over all epochs is kept.
                PxyzMat += A_t4_mat.Transpose() * PMatrix * A_t4_mat;
                Dmat += A_t4_mat.Transpose() * PMatrix * P_t4_mat;
                Nmat += A_t4_mat.Transpose() * P_t4_mat;

                // The L2 pass reuses DDNumPairSorList, so it keeps the satellite set and ambiguity
                // indices chosen above and removes N2Calued instead.
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    bUsedRed = false;
                    bUsedGlo = false;
                    bUsedCmp = false;

                    if (obsEpochs[i].prnForSolve.Contains(UsedRefSate))
                    {
                        // Fixed ionosphere coefficient for the L2-only model of the first range.
                        // The height correction now uses coefficients (0, 1).
                        rw_iono_coef0 = 1.6469444444444445;
                        obsEpochs[i].GetPhaseModSdf(rw_iono_coef0, UsedRefSate, basePosition, InitPosion, out prn_xyz,out nonmod_te);
                        double xxx = ComputeHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                        obsEpochs[i].AEle[UsedRefSate], obsEpochs[i].BEle[UsedRefSate]);
                        nonmod_te -= xxx;
                        bUsedRed = true;
                    }

                    if (obsEpochs[i].prnForSolve.Contains(UsedRefSateGlo))
                    {
                        double fre1, fre2;
                        int chan = (int)(obsEpochs[i].channel[UsedRefSateGlo]);

                        fre1 = GPSData.Constant.GetGloL1Fre(chan);
                        fre2 = GPSData.Constant.GetGloL2Fre(chan);
                        rw_iono_coef0 = StaticSloveAd.GetCombinedIoef(0, 1, fre1, fre2);
                        obsEpochs[i].GetPhaseModSdf(rw_iono_coef0, UsedRefSateGlo, basePosition, InitPosion, out prn_xyz_Glo, out nonmod_te_Glo);
                        double xxx = ComputeHeightCorrection(0, 1, 299792458.0 / fre1, 299792458.0 / fre2,
                        obsEpochs[i].AEle[UsedRefSateGlo], obsEpochs[i].BEle[UsedRefSateGlo]);
                        nonmod_te_Glo -= xxx;

                        rw_lambda_non = StaticSloveAd.GetCombinedWavelength(0, 1, fre1, fre2);
                        bUsedGlo = true;
                    }
                    if (obsEpochs[i].prnForSolve.Contains(UsedRefSateCmp))
                    {
                        rw_iono_coef0 = 1.7032461936225223;
                        obsEpochs[i].GetPhaseModSdf(rw_iono_coef0, UsedRefSateCmp, basePosition, InitPosion, out prn_xyz_Cmp,out nonmod_te_Cmp);
                        double xxx = ComputeHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                             obsEpochs[i].AEle[UsedRefSateCmp], obsEpochs[i].BEle[UsedRefSateCmp]);
                        nonmod_te_Cmp -= xxx;
                        bUsedCmp = true;
                    }

                    if (!bUsedRed && !bUsedGlo && !bUsedCmp)
                    {
                        continue;
                    }

                    // Fresh matrices, so the first-pass rows are not added a second time.
                    A_t4_mat = new Matrix(nDDPair, 3);
                    P_t4_mat = new Matrix(nDDPair, 1);
                    PMatrix = new Matrix(nDDPair, nDDPair);

                    for (int j = 0; j < nDDPair; j++) //取出同名同类的非差浮点解，分别处理
                    {
                        int i1 = DDNumPairSorList.Keys[j];
                        if (i1 < 35 && bUsedRed)
                        {
                            rw_iono_coef0 = 1.6469444444444445;
                            rw_lambda0 = 0.24421021342456825;
                            obsEpochs[i].GetPhaseModSdf(rw_iono_coef0, i1, basePosition, InitPosion, out sat_xyz,out nonmod_te_sat);
                            double xxx = ComputeHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                            obsEpochs[i].AEle[i1], obsEpochs[i].BEle[i1]);
                            nonmod_te_sat -= xxx;

                            r_sign_ref[0] = sat_xyz[0] - prn_xyz[0];
                            r_sign_ref[1] = sat_xyz[1] - prn_xyz[1];
                            r_sign_ref[2] = sat_xyz[2] - prn_xyz[2];

                            phi_ref_sd = rw_lambda0 * (
                                0 * obsEpochs[i].L1[UsedRefSate] +
                                1 * obsEpochs[i].L2[UsedRefSate]) - nonmod_te;

                            double phase1 = rw_lambda0 * (0 * obsEpochs[i].L1[i1] + 1 * obsEpochs[i].L2[i1]) - nonmod_te_sat;

                            //! ---- DD相位残差 ----
                            Rs = phase1 - phi_ref_sd;
                            // L2-only residual: the integer N2Calued times the L2 wavelength value
                            // rw_lambda0.
                            Rs -= sresult.AmFixedList[DDNumPairSorList[i1][0]].N2Calued * rw_lambda0;
                        }
                        else if (i1 > 35 && i1 < 67 && bUsedGlo)
                        {
                            double fre1, fre2;
                            int chan = (int)(obsEpochs[i].channel[i1]);

                            fre1 = GPSData.Constant.GetGloL1Fre(chan);
                            fre2 = GPSData.Constant.GetGloL2Fre(chan);
                            rw_iono_coef0 = StaticSloveAd.GetCombinedIoef(0, 1, fre1, fre2);
                            rw_lambda0 = StaticSloveAd.GetCombinedWavelength(0, 1, fre1, fre2);

                            obsEpochs[i].GetPhaseModSdf(rw_iono_coef0, i1, basePosition, InitPosion, out sat_xyz,out nonmod_te_sat);
                            double xxx = ComputeHeightCorrection(0, 1, 299792458.0 / fre1, 299792458.0 / fre2,
                            obsEpochs[i].AEle[i1], obsEpochs[i].BEle[i1]);
                            nonmod_te_sat -= xxx;

                            r_sign_ref[0] = sat_xyz[0] - prn_xyz_Glo[0];
                            r_sign_ref[1] = sat_xyz[1] - prn_xyz_Glo[1];
                            r_sign_ref[2] = sat_xyz[2] - prn_xyz_Glo[2];

                            phi_ref_sd = rw_lambda_non * (
                                0 * obsEpochs[i].L1[UsedRefSateGlo] +
                                1 * obsEpochs[i].L2[UsedRefSateGlo]) - nonmod_te_Glo;

                            double phase1 = rw_lambda0 * (
                               0 * obsEpochs[i].L1[i1] + 1 * obsEpochs[i].L2[i1]) - nonmod_te_sat;

                            //! ---- DD相位残差 ----
                            Rs = phase1 - phi_ref_sd
                               - (rw_lambda0 - rw_lambda_non) * (0 * ambiguities[DDNumPairSorList[i1][2]].RefSdAM1 +
                               1 * ambiguities[DDNumPairSorList[i1][2]].RefSdAM2);
                            Rs -= sresult.AmFixedList[DDNumPairSorList[i1][0]].N2Calued * rw_lambda0;
                        }
                        else if (i1 > 67 && bUsedCmp)
                        {
                            rw_iono_coef0 = 1.7032461936225223;
                            rw_lambda0 = 0.2483493695843067;
                            obsEpochs[i].GetPhaseModSdf(rw_iono_coef0, i1, basePosition, InitPosion, out sat_xyz,out nonmod_te_sat);
                            double xxx = ComputeHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                             obsEpochs[i].AEle[i1], obsEpochs[i].BEle[i1]);
                            nonmod_te_sat -= xxx;

                            r_sign_ref[0] = sat_xyz[0] - prn_xyz_Cmp[0];
                            r_sign_ref[1] = sat_xyz[1] - prn_xyz_Cmp[1];
                            r_sign_ref[2] = sat_xyz[2] - prn_xyz_Cmp[2];

                            phi_ref_sd = rw_lambda0 * (
                                0 * obsEpochs[i].L1[UsedRefSateCmp] +
                                1 * obsEpochs[i].L2[UsedRefSateCmp]) - nonmod_te_Cmp;

                            double phase1 = rw_lambda0 * (0 *
                                obsEpochs[i].L1[i1] + 1 * obsEpochs[i].L2[i1]) - nonmod_te_sat;

                            //! ---- DD相位残差 ----
                            Rs = phase1 - phi_ref_sd;
                            Rs -= sresult.AmFixedList[DDNumPairSorList[i1][0]].N2Calued * rw_lambda0;
                        }
                        else continue;

                        double weight = 1.0;
                        if (i1 > 35 && i1 < 67)
                            weight = 0.6;

						double eC = Rs / rms;
						double w = Staticline.SolveConfig.GrossErrorTolerance;
						PMatrix[j, j] = weight * GPSData.Constant.CalPxishu_Yang(eC, 3, w);

                        // Logs any L2 observation whose robust factor cut its weight below the
                        // base weight.
                        if (PMatrix[j, j] < weight)
                        {
                            Trace.WriteLine("#########" + i1 + " Res:" + Rs.ToString("0.000") + rms.ToString("0.000") + PMatrix[j, j].ToString("0.000"));
                        }

                        if (PMatrix[j, j] == 0)
                        {
                            nFreeHold++;
                            sresult.AmFixedList[DDNumPairSorList[i1][0]].DeletedL2ObsNum++;      
                            continue;
                        }
                        nFreeAvgRms += Rs * Rs;
                        nAvgRms += Rs * PMatrix[j, j] * Rs;
                        A_t4_mat[j, 0] = r_sign_ref[0];
                        A_t4_mat[j, 1] = r_sign_ref[1];
                        A_t4_mat[j, 2] = r_sign_ref[2];
                        P_t4_mat[j, 0] = Rs;
                        nHold++;

                        // L2 statistics are kept apart from the combination statistics so that
                        // each can be judged on its own.
                        sresult.AmFixedList[DDNumPairSorList[i1][0]].RelatedL2ObsNum++; 
                        sresult.AmFixedList[DDNumPairSorList[i1][0]].L2Rms += Rs*Rs;
                        sresult.Reslist.AddResidual(1, i1, obsEpochs[i].EpochTime, Rs);

                    }

                    PxyzMat += A_t4_mat.Transpose() * PMatrix * A_t4_mat;
                    Dmat += A_t4_mat.Transpose() * PMatrix * P_t4_mat;
                    Nmat += A_t4_mat.Transpose() * P_t4_mat;
                   
                }
            }

            //计算RMS
            for (int i = sresult.AmFixedList.Count-1 ; i >=0 ; i--)
            {
                // CombinRms holds a sum of squares until here. For example, 0.0008 over 8
                // observations becomes √0.0001 = 0.01. −99.99 marks an ambiguity with no kept
                // observation.
                if (sresult.AmFixedList[i].RelatedCombinObsNum > 0)
                {
                    sresult.AmFixedList[i].CombinRms = Math.Sqrt(sresult.AmFixedList[i].CombinRms / sresult.AmFixedList[i].RelatedCombinObsNum);
                }
                else
                {
                    sresult.AmFixedList[i].CombinRms = -99.99;
                }
                
                // L2Rms is only meaningful when the L2 pass ran.
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    if (sresult.AmFixedList[i].RelatedL2ObsNum > 0)
                    {
                        sresult.AmFixedList[i].L2Rms = Math.Sqrt(sresult.AmFixedList[i].L2Rms / sresult.AmFixedList[i].RelatedL2ObsNum);
                    }
                    else
                    {
                        sresult.AmFixedList[i].L2Rms = -99.99;
                    }
                }
            }
            
            Matrix Nvec = new Matrix();

            try
            {
                // Solves the weighted normal equations for the position correction x =
                // (AᵀPA)⁻¹·AᵀPl.
                Matrix CMatrix = PxyzMat.InvertGaussJordan();
                Nvec = CMatrix * Dmat;

                InitPosion.x += Nvec[0,0];                                           //重新获得坐标
                InitPosion.y += Nvec[1,0];
                InitPosion.z += Nvec[2,0];

                double step_update = Math.Sqrt(Nvec[0,0] * Nvec[0,0] + Nvec[1,0] * Nvec[1,0] + Nvec[2,0] * Nvec[2,0]);

                // lᵀPl − Dᵀx is the weighted sum of squared residuals after the update; dividing
                // by nHold − 3 accounts for the three coordinates. With three or fewer kept
                // observations the divisor is zero or negative, so the double result is Infinity
                // or NaN rather than an exception.
                nAvgRms -= (Dmat.Transpose() * Nvec)[0, 0];
                nAvgRms = Math.Sqrt(nAvgRms / (nHold - 3));
                // The cofactor matrix scaled by the posterior variance gives the coordinate
                // covariance.
                DxyzMat = CMatrix * nAvgRms * nAvgRms;

                
                // The unweighted RMS divides by nHold without removing the three unknowns.
                nFreeAvgRms -= (Nmat.Transpose() * Nvec)[0, 0];
                nFreeAvgRms = Math.Sqrt(nFreeAvgRms / nHold);

                // Becomes the scale of the next iteration's standardized residuals.
                rms = nFreeAvgRms;

                // Converged once the correction's length drops below 0.002.
                if (step_update < 0.002) break;
                
            }
            catch (Exception)
            {
                // Any exception here makes the call fail before RoverPosition or StaticResultList
                // change, although sresult's statistics and residuals were already rewritten.
                return false;
            }  
        }
        
            // Baseline components from the base to the final iterated rover point.
            sresult.DX = InitPosion.x - basePosition.x;
            sresult.DY = InitPosion.y - basePosition.y;
            sresult.DZ = InitPosion.z - basePosition.z;
            sresult.DXYZ = new Matrix(3, 3);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    sresult.DXYZ[i, j] = DxyzMat[i, j];
                }
            }

            dgp = InitPosion.ConvertToGeoPosition();
            Matrix txyHMat = PositionTransform.GetXYZToxyHDiffMatrix(dgp);
            // Propagates the XYZ covariance into the local frame at the solved point through the
            // Jacobian T, as T·C·Tᵀ.
            sresult.DxyH = txyHMat * sresult.DXYZ * txyHMat.Transpose();
            // StdPos is the square root of the covariance trace. RalitiveError scales StdPos by
            // length to parts per million; StdPos 0.005 over length 5000 gives 1.0.
            sresult.StdPos = Math.Sqrt(sresult.DXYZ[0, 0] + sresult.DXYZ[1, 1] + sresult.DXYZ[2, 2]);
            sresult.Linelength = Math.Sqrt(sresult.DX * sresult.DX + sresult.DY * sresult.DY + sresult.DZ * sresult.DZ);
            sresult.RalitiveError = sresult.StdPos / sresult.Linelength * 1000000.0;
            // Propagates only the diagonal variances onto the baseline direction. With DX = L and
            // DY = DZ = 0, it reduces to √DXYZ[0,0].
            sresult.StdLength = Math.Sqrt(sresult.DX * sresult.DX / (sresult.Linelength * sresult.Linelength) * sresult.DXYZ[0, 0]
                                        + sresult.DY * sresult.DY / (sresult.Linelength * sresult.Linelength) * sresult.DXYZ[1, 1]
                                        + sresult.DZ * sresult.DZ / (sresult.Linelength * sresult.Linelength) * sresult.DXYZ[2, 2]);

            

            PlanePosition pp0 = new PlanePosition();
            PlanePosition pp1 = new PlanePosition();
            GeoPosition gp0 = basePosition.ConvertToGeoPosition();
            // Base and rover geodetic coordinates are converted with the project's datum
            // parameters; only the difference of the u components is used.
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, gp0.b, gp0.l, gp0.h, ref pp0.n, ref pp0.e, ref pp0.u);
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, dgp.b, dgp.l, dgp.h, ref pp1.n, ref pp1.e, ref pp1.u);

            // Horizontal length is the slant length with the projected height difference removed.
            // The value is NaN if that height difference exceeds Linelength.
            sresult.Linelength_Hori = Math.Sqrt(sresult.Linelength * sresult.Linelength - (pp1.u - pp0.u) * (pp1.u - pp0.u));
            sresult.LineH = pp1.u - pp0.u;
            sresult.nFree = nHold - 3;

            // nfactor1 = PhaseStd·λ·2·√(c1²+c2²) from the first-range coefficients. In L2 mode,
            // with (0, 1), it is 2·PhaseStd·λ, and FCB is the posterior variance divided by its
            // square.
            double nfactor1 = Staticline.SolveConfig.PhaseStd * m_L1Wavelength * 2 * Math.Sqrt(m_L1IonofCoef * m_L1IonofCoef + m_L2IonofCoef * m_L2IonofCoef);
            sresult.FCB = nAvgRms * nAvgRms / (nfactor1 * nfactor1);
            sresult.Rms = nFreeAvgRms;

            // Stores the result and sets RoverPosition to base plus baseline, which equals the
            // final InitPosion.
            Staticline.SolveResultManage.StaticResultList.Add(sresult);
            RoverPosition.x = basePosition.x + sresult.DX;
            RoverPosition.y = basePosition.y + sresult.DY;
            RoverPosition.z = basePosition.z + sresult.DZ;
            return true;
        }
    }
}
