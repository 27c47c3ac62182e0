/*
 * Computes an iterative float least-squares solution for a static baseline, with coordinate
 * corrections plus float ambiguities for GPS/BDS satellites (AmFloatList) and GLONASS satellites
 * (Ambiguities). Each pass differences every satellite's combined phase against its system's
 * reference satellite for the epoch's solve period. It weights rows from residuals scaled by the
 * previous pass's RMS and sums normal equations, adding an L2-only block in L1L2 mode. Passes that
 * drop under-observed ambiguities are rebuilt without solving. Other passes add optional
 * coordinate constraints and GLONASS priors, solve, and update corPosition and the ambiguities
 * until the step is under 0.005 or ten passes end. Baseline statistics and differenced GLONASS
 * ambiguities then fill the stored result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using GPSData;
using Position;
using Algorithm;
using QUADATIA.CoordLib;

namespace PostProcess
{
    public partial class StaticSloveAd_GLOSd
    {

        /// <summary>
        /// Returns false when Lc mode has no Lw fixed result, when every ambiguity has been
        /// removed, when the solve block throws, or when a non-reference GLONASS ambiguity has no
        /// overlapping reference ambiguity. Only on true is the result stored and movStation moved.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public bool iFloatSolve(StaticSloveMode SolvModeUsed)
        {
            // System codes compared with GPSData.Constant.GetSatSys; a satellite with any other
            // code can still enter SatSdList but falls to the final else branch and leaves an
            // all-zero row.
            const int SysGps = 0;
            const int SysGlo = 1;
            const int SysBds = 2;

            //组合系数
            double CombinAm = 0;
            double CombinWl = 0;
            double CombinAmGlo = 0;
            double CombinWlGlo = 0;
            // CombinAm/CombinWl weight L1 and L2 for GPS, the Glo pair does the same for GLONASS,
            // and the CorrL2Index pair is the one the BDS branches use with their own frequency
            // pair.
            double CorrL2IndexAmCoef = 0;
            double CorrL2IndexWlCoef = 0;

            // One result object is filled across all passes; it is only added to StaticResultList
            // at the very end, so an early return leaves no partial result behind.
            StaticSloveFloatResult FloatResult = new StaticSloveFloatResult();
            FloatResult.SolveMode = SolvModeUsed;

            // Seeds one float entry per ambiguityParams item, copying its epoch range and taking
            // the epoch times from observations at StartIndex and EndIndex, so both must be valid
            // observation indices.
            for (int i = 0; i < ambiguityParams.Count; i++)
            {
                AmresultInfo AmFloatObj = new AmresultInfo();
                AmFloatObj.Prn = ambiguityParams[i].Prn;
                AmFloatObj.StartIndex = ambiguityParams[i].StartIndex;
                AmFloatObj.EndIndex = ambiguityParams[i].EndIndex;
                AmFloatObj.StartGpsTime = observations[AmFloatObj.StartIndex].EpochTime.Clone();
                AmFloatObj.EndGpsTime = observations[AmFloatObj.EndIndex].EpochTime.Clone();

                FloatResult.AmFloatList.Add(AmFloatObj);
            }

            // Fetched in every mode but read only by the Lc branches, where the fixed Lw
            // ambiguities enter both the initial values and the residuals of GPS/BDS rows.
            StaticSloveFixedResult FixedR = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);
            // L1 and L1L2 use the pair (1,0), L2 uses (0,1), Lw (1,-1) and Ln (1,1), identical for
            // all three systems; L1L2 therefore builds an L1-only first block and adds L2 as a
            // second block per epoch.
            if (SolvModeUsed == StaticSloveMode.L1 || SolvModeUsed == StaticSloveMode.L1L2)
            {
                CombinAm = 1;
                CombinWl = 0;
                CombinAmGlo = 1;
                CombinWlGlo = 0;
                CorrL2IndexAmCoef = 1;
                CorrL2IndexWlCoef = 0;
            }
            else if (SolvModeUsed == StaticSloveMode.L2)
            {
                CombinAm = 0;
                CombinWl = 1;
                CombinAmGlo = 0;
                CombinWlGlo = 1;
                CorrL2IndexAmCoef = 0;
                CorrL2IndexWlCoef = 1;
            }
            else if (SolvModeUsed == StaticSloveMode.Lw)
            {
                CombinAm = 1;
                CombinWl = -1;
                CombinAmGlo = 1;
                CombinWlGlo = -1;
                CorrL2IndexAmCoef = 1;
                CorrL2IndexWlCoef = -1;
            }
            else if (SolvModeUsed == StaticSloveMode.Ln)
            {
                CombinAm = 1;
                CombinWl = 1;
                CombinAmGlo = 1;
                CombinWlGlo = 1;
                CorrL2IndexAmCoef = 1;
                CorrL2IndexWlCoef = 1;
            }
            else if (SolvModeUsed == StaticSloveMode.Lc)
            {
                // Without a fixed Lw result the Lc rows cannot be formed, since every GPS/BDS Lc
                // row subtracts a fixed ambiguity taken from FixedR.
                if (FixedR == null)
                    return false;

                CombinAm = 2.54572778016316;
                CombinWl = -1.983683984542722;
                // GLONASS Lc coefficients depend on each satellite's channel frequencies, so they
                // stay zero here and are recomputed per satellite in the epoch loop.
                CombinAmGlo = 0;
                CombinWlGlo = 0;
                CorrL2IndexAmCoef = 2.4871683136169254;
                CorrL2IndexWlCoef = -1.9232363106605321;
            }

            // Scale factors for the float and fixed ambiguity terms in Lc rows; they are
            // reassigned per satellite below (GPS, BDS and GLONASS each set their own values)
            // before being read into the design matrix.
            double stdFactor = 0.5620437956204379;
            double stdFactor2 = 1.983683984542722;
            // Combined wavelength and ionospheric coefficient for GPS come from the GPS
            // coefficient pair, for BDS from the CorrL2Index pair; the GLONASS ones start at zero
            // and are recomputed per channel.
            double CombinwL = StaticSloveAd.GetCombinedWavelength(CombinAm, CombinWl, 1.57542e9, 1.2276e9);
            double CombinwLGlo = 0;
            double CombinwLCmp = StaticSloveAd.GetCombinedWavelength(CorrL2IndexAmCoef, CorrL2IndexWlCoef, 1.561098e9, 1.20714e9);
            double CombinIono = StaticSloveAd.GetCombinedIoef(CombinAm, CombinWl, 1.57542e9, 1.2276e9);
            double CombinIonoGlo = 0;
            double CombinIonoCmp = StaticSloveAd.GetCombinedIoef(CorrL2IndexAmCoef, CorrL2IndexWlCoef, 1.561098e9, 1.20714e9);

            // Working copy of the moving station that each solved pass corrects; movStation itself
            // is only rewritten at the end after a successful solve.
            SpatialPosition corPosition = movStation.Clone();
            // Reference sigma for constraint weights, GLONASS prior weights and FCB. In L1 mode
            // (1,0) it is PhaseStd*CombinwL*2; in Lw mode (1,-1) the root term adds a factor of
            // sqrt(2).
            double combinL1StdFactor = Staticline.SolveConfig.PhaseStd * CombinwL * 2 * Math.Sqrt(CombinAm * CombinAm + CombinWl * CombinWl);
            // Holds the scaled parameter covariance from the most recent pass that reached the
            // solve step; the final statistics read its first three rows and columns.
            Matrix paramdenvence = new Matrix();

            int RefIndexinObsBulk = -1;
            int RefIndexinObsBulkGlo = -1;
            int RefIndexinObsBulkCmp = -1;

            // Residual scale for the first pass only; after each solve it becomes the post-fit
            // combined RMS, so later passes judge residuals against the spread of the previous
            // pass.
            double usedstd = 35;
            double combinrms = 0;
            double weightedrms = 0;
            int combinSdNum = 0;
            int deletedSdNum = 0;
            int termNusedNum = 0;

            // NaN marks an ambiguity without an initial value. The reset happens once, before the
            // passes, so each value is initialized at its first use and then only corrected by
            // later solves.
            for (int l = 0; l < FloatResult.AmFloatList.Count; l++)
            {
                FloatResult.AmFloatList[l].NCombinCalued = double.NaN;
                FloatResult.AmFloatList[l].N2Calued = double.NaN;
            }

            for (int l = 0; l < Ambiguities.Count; l++)
            {
                Ambiguities[l].NCombinCalued = double.NaN;
                Ambiguities[l].N2Calued = double.NaN;
            }

            // At most ten passes; passes spent on removing ambiguities count toward the limit.
            int MaxIterNum = 10;
            int StopIterNum = 0;
            while (StopIterNum < MaxIterNum)
            {
                // Checked every pass because ambiguity removal below can empty both lists.
                if (FloatResult.AmFloatList.Count + Ambiguities.Count < 1)
                {
                    return false;
                }

                // Per-pass statistics restart from zero so that counts and RMS sums reflect only
                // the current pass.
                for (int l = 0; l < FloatResult.AmFloatList.Count; l++)
                {
                    FloatResult.AmFloatList[l].CombinRms = 0;
                    FloatResult.AmFloatList[l].L2Rms = 0;
                    FloatResult.AmFloatList[l].RelatedCombinObsNum = 0;
                    FloatResult.AmFloatList[l].RelatedL2ObsNum = 0;
                    FloatResult.AmFloatList[l].DeletedCombinObsNum = 0;
                    FloatResult.AmFloatList[l].DeletedL2ObsNum = 0;
                }

                for (int l = 0; l < Ambiguities.Count; l++)
                {
                    Ambiguities[l].CombinRms = 0;
                    Ambiguities[l].L2Rms = 0;
                    Ambiguities[l].RelatedCombinObsNum = 0;
                    Ambiguities[l].RelatedL2ObsNum = 0;
                    Ambiguities[l].DeletedCombinObsNum = 0;
                    Ambiguities[l].DeletedL2ObsNum = 0;
                }

                // A fresh list each pass keeps only the residuals of the last pass.
                FloatResult.Reslist = new ResidualList();
                combinSdNum = 0;
                deletedSdNum = 0;
                combinrms = 0;
                weightedrms = 0;

                // Parameter layout: columns 0-2 are coordinate corrections, then one column per
                // AmFloatList entry, then one per Ambiguities entry. With 4 and 3 entries iRow is
                // 10; in L1L2 mode an L2 copy of both blocks follows, giving 17.
                int iRow = 3 + FloatResult.AmFloatList.Count + Ambiguities.Count;
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    iRow = 3 + FloatResult.AmFloatList.Count * 2 + Ambiguities.Count * 2;
                }

                // ATPA and ATPW are the weighted normal matrix and right side; ATW is the
                // unweighted B-transpose-L used later for the plain RMS.
                Matrix ATPA = new Matrix(iRow, iRow);
                Matrix ATPW = new Matrix(iRow, 1);
                Matrix ATW = new Matrix(iRow, 1);

                for (int i = 0; i < observations.Count; i++)
                {
                    int termSatSdIndex1 = -1;
                    // Uses the first solve period whose index range contains the epoch; epochs
                    // outside every period contribute nothing.
                    for (int j = 0; j < solvePeriods.Count; j++)
                    {
                        if (i >= solvePeriods[j].StartIndex && i <= solvePeriods[j].EndIndex)
                        {
                            termSatSdIndex1 = j;
                            break;
                        }
                    }

                    if (termSatSdIndex1 == -1)
                        continue;
                    // An epoch whose period has no reference satellite in any system cannot form
                    // any difference and is skipped.
                    if (solvePeriods[termSatSdIndex1].RefSate == -1 && solvePeriods[termSatSdIndex1].RefSateGlo == -1
                        && solvePeriods[termSatSdIndex1].RefSateCmp == -1)
                        continue;

                    RefIndexinObsBulk = solvePeriods[termSatSdIndex1].RefSate;
                    RefIndexinObsBulkGlo = solvePeriods[termSatSdIndex1].RefSateGlo;
                    RefIndexinObsBulkCmp = solvePeriods[termSatSdIndex1].RefSateCmp;

                    // "Before" values belong to each system's reference satellite, "After" values
                    // to the satellite being differenced; each row uses the difference of the two.
                    double[] diffSatLOSBefore = new double[3];
                    double diffSatPCBefore = 0;

                    double[] diffSatLOSBeforeGlo = new double[3];
                    double diffSatPCBeforeGlo = 0;

                    double[] diffSatLOSBeforel2 = new double[3];
                    double diffSatPCBeforel2 = 0;

                    // These flags say whether each system's reference is usable in this epoch; a
                    // satellite of a system whose flag is false gets no row.
                    bool combinRefAm = false;
                    bool combinRefAmGlo = false;
                    bool combinRefAmL2 = false;

                    double[] diffSatLOSAfter = new double[3];
                    double diffSatPCAfter = 0;
                    double termSdNSdValue = 0;

                    double CombinwLRefGlo = 0;
                    double WL2CombinGlo = 0;
                    double combinCoefL1Glo = 0;
                    double combinCoef1Glo = 0;
                    double combinCoef2Glo = 0;

                    // simpleL2GfcbGloIndex is the index in Ambiguities of the GLONASS reference
                    // satellite's ambiguity covering this epoch; L2SimpleAmbiIndex is its index in
                    // clonedParams, needed only in Lc mode.
                    int simpleL2GfcbGloIndex = -1;
                    int L2SimpleAmbiIndex = -1;

                    // The reference satellite's modeled value is reduced by the antenna correction
                    // for the same coefficient pair, matching the treatment of every differenced
                    // satellite.
                    if (observations[i].prnForSolve.Contains(RefIndexinObsBulk))
                    {
                        observations[i].GetPhaseModSdf(CombinIono, RefIndexinObsBulk, basePosition, corPosition,
                                               out diffSatLOSBefore, out diffSatPCBefore);
                        double corTemp = ComputeAntennaCorrection(CombinAm, CombinWl, 0.19029367279836487, 0.24421021342456825,
                            observations[i].AEle[RefIndexinObsBulk], observations[i].BEle[RefIndexinObsBulk]);
                        diffSatPCBefore = diffSatPCBefore - corTemp;
                        combinRefAm = true;
                    }

                    if (observations[i].prnForSolve.Contains(RefIndexinObsBulkGlo))
                    {
                        double f1Glo = GPSData.Constant.GetGloL1Fre((int)observations[i].channel[RefIndexinObsBulkGlo]);
                        double f2Glo = GPSData.Constant.GetGloL2Fre((int)observations[i].channel[RefIndexinObsBulkGlo]);
                        // Lc pair from the reference channel: am = f1²/(f1²-f2²), wl =
                        // -f1·f2/(f1²-f2²). With f1=3 and f2=2 this gives 1.8 and -1.2.
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            CombinAmGlo = f1Glo * f1Glo / (f1Glo * f1Glo - f2Glo * f2Glo);
                            CombinWlGlo = -f1Glo * f2Glo / (f1Glo * f1Glo - f2Glo * f2Glo);
                        }
                        CombinIonoGlo = StaticSloveAd.GetCombinedIoef(CombinAmGlo, CombinWlGlo, f1Glo, f2Glo);
                        observations[i].GetPhaseModSdf(CombinIonoGlo, RefIndexinObsBulkGlo, basePosition, corPosition,
                                               out diffSatLOSBeforeGlo, out diffSatPCBeforeGlo);

                        double corTemp = ComputeAntennaCorrection(CombinAmGlo, CombinWlGlo, 2.99792458e8 / f1Glo, 2.99792458e8 / f2Glo,
                            observations[i].AEle[RefIndexinObsBulkGlo], observations[i].BEle[RefIndexinObsBulkGlo]);
                        diffSatPCBeforeGlo = diffSatPCBeforeGlo - corTemp;

                        CombinwLRefGlo = StaticSloveAd.GetCombinedWavelength(CombinAmGlo, CombinWlGlo, f1Glo, f2Glo);
                        // WL2CombinGlo and combinCoefL1Glo keep the reference channel's f1/(f1+f2)
                        // and f1·f2/(f1²-f2²); combinCoef1Glo/2Glo keep its pair because
                        // CombinAmGlo/CombinWlGlo are overwritten per satellite in Lc mode.
                        WL2CombinGlo = f1Glo / (f1Glo + f2Glo);
                        combinCoefL1Glo = f1Glo * f2Glo / (f1Glo * f1Glo - f2Glo * f2Glo);
                        combinCoef1Glo = CombinAmGlo;
                        combinCoef2Glo = CombinWlGlo;

                        // The reference satellite's ambiguity must be an estimated parameter in
                        // this epoch, since GLONASS rows carry a term for it; without it no
                        // GLONASS row is formed.
                        for (int l = 0; l < Ambiguities.Count; l++)
                        {
                            if (Ambiguities[l].Prn == RefIndexinObsBulkGlo
                                && i >= Ambiguities[l].StartIndex
                                && i <= Ambiguities[l].EndIndex)
                            {
                                simpleL2GfcbGloIndex = l;
                                break;
                            }
                        }

                        // Lc mode also needs a clonedParams entry for the reference satellite,
                        // whose value is subtracted as a known term in the GLONASS Lc residual.
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            for (int l = 0; l < clonedParams.Count; l++)
                            {
                                if (clonedParams[l].Prn == RefIndexinObsBulkGlo
                                && i >= clonedParams[l].StartIndex
                                && i <= clonedParams[l].EndIndex)
                                {
                                    L2SimpleAmbiIndex = l;
                                    break;
                                }
                            }

                            if (simpleL2GfcbGloIndex != -1 && L2SimpleAmbiIndex != -1)
                                combinRefAmGlo = true;
                        }
                        else
                        {
                            if (simpleL2GfcbGloIndex != -1)
                                combinRefAmGlo = true;
                        }
                    }

                    // The BDS reference uses the CorrL2Index pair and its own antenna-correction
                    // inputs instead of the GPS ones.
                    if (observations[i].prnForSolve.Contains(RefIndexinObsBulkCmp))
                    {
                        observations[i].GetPhaseModSdf(CombinIonoCmp, RefIndexinObsBulkCmp, basePosition, corPosition,
                                               out diffSatLOSBeforel2, out diffSatPCBeforel2);

                        double corTemp = ComputeAntennaCorrection(CorrL2IndexAmCoef, CorrL2IndexWlCoef, 0.19203948631027648, 0.2483493695843067,
                            observations[i].AEle[RefIndexinObsBulkCmp], observations[i].BEle[RefIndexinObsBulkCmp]);
                        diffSatPCBeforel2 = diffSatPCBeforel2 - corTemp;
                        combinRefAmL2 = true;
                    }

                    // If no system has a usable reference, no satellite of this epoch can be
                    // differenced.
                    if (combinRefAm == false && combinRefAmGlo == false && combinRefAmL2 == false)
                        continue;

                    // Maps PRN to six parameter indices; the sorted keys fix the row order of
                    // subB, subL and subP. A PRN repeated in prnForSolve would make Add throw.
                    SortedList<int, int[]> SatSdList = new SortedList<int, int[]>();
                    for (int j = 0; j < observations[i].prnForSolve.Count; j++)
                    {
                        int prn = observations[i].prnForSolve[j];
                        int satSys = GPSData.Constant.GetSatSys(prn);

                        // Reference satellites are not differenced against themselves.
                        if (prn == RefIndexinObsBulk || prn == RefIndexinObsBulkGlo || prn == RefIndexinObsBulkCmp)
                            continue;

                        int selectPrn_N1AmIndex = -1;
                        int selectPrn_FixedIndex = -1;
                        int selectPrn_N2AmIndex = -1;
                        int selectPrn_N2GlofcbIndex = -1;

                        // A GPS or BDS satellite needs a float entry whose range covers this epoch
                        // and a usable reference of its own system.
                        if (satSys == SysGps || satSys == SysBds)
                        {
                            for (int l = 0; l < FloatResult.AmFloatList.Count; l++)
                            {
                                if (FloatResult.AmFloatList[l].Prn == prn
                                    && i >= FloatResult.AmFloatList[l].StartIndex
                                    && i <= FloatResult.AmFloatList[l].EndIndex)
                                {
                                    selectPrn_N1AmIndex = l;
                                    break;
                                }
                            }

                            if (selectPrn_N1AmIndex == -1)
                                continue;
                            if (satSys == SysGps && combinRefAm == false)
                                continue;
                            if (satSys == SysBds && combinRefAmL2 == false)
                                continue;
                        }
                        else if (satSys == SysGlo)
                        {
                            // A GLONASS satellite needs its own ambiguity and the reference
                            // ambiguity, since both appear in its row.
                            for (int l = 0; l < Ambiguities.Count; l++)
                            {
                                if (Ambiguities[l].Prn == prn
                                    && i >= Ambiguities[l].StartIndex
                                    && i <= Ambiguities[l].EndIndex)
                                {
                                    selectPrn_N2AmIndex = l;
                                    break;
                                }
                            }

                            if (selectPrn_N2AmIndex == -1 || simpleL2GfcbGloIndex == -1)
                                continue;
                        }

                        // Lc mode adds extra needs: GPS/BDS satellites need a fixed Lw entry
                        // covering the epoch, and GLONASS satellites need clonedParams entries for
                        // themselves and the reference.
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            if (satSys == SysGps || satSys == SysBds)
                            {
                                //在这个历元,修正参考星单差系数的整周模糊度必须已知
                                for (int l = 0; l < FixedR.AmFixedList.Count; l++)
                                {
                                    if (FixedR.AmFixedList[l].Prn == prn
                                        && i >= FixedR.AmFixedList[l].StartIndex
                                        && i <= FixedR.AmFixedList[l].EndIndex)
                                    {
                                        selectPrn_FixedIndex = l;
                                        break;
                                    }
                                }

                                if (selectPrn_FixedIndex == -1)
                                    continue;
                            }
                            else if (satSys == SysGlo)
                            {
                                for (int l = 0; l < clonedParams.Count; l++)
                                {
                                    if (clonedParams[l].Prn == prn
                                        && i >= clonedParams[l].StartIndex
                                        && i <= clonedParams[l].EndIndex)
                                    {
                                        selectPrn_N2GlofcbIndex = l;
                                        break;
                                    }
                                }

                                if (selectPrn_N2GlofcbIndex == -1 || L2SimpleAmbiIndex == -1)
                                    continue;
                            }
                        }

                        // Slots: 0 AmFloatList index, 1 FixedR index, 2 reference GLONASS index in
                        // Ambiguities, 3 own GLONASS index in Ambiguities, 4 reference
                        // clonedParams index, 5 own clonedParams index; -1 where unused.
                        int[] selectPrn_Am = new int[6];

                        selectPrn_Am[0] = selectPrn_N1AmIndex;
                        selectPrn_Am[1] = selectPrn_FixedIndex;
                        selectPrn_Am[2] = simpleL2GfcbGloIndex;
                        selectPrn_Am[3] = selectPrn_N2AmIndex;
                        selectPrn_Am[4] = L2SimpleAmbiIndex;
                        selectPrn_Am[5] = selectPrn_N2GlofcbIndex;

                        SatSdList.Add(prn, selectPrn_Am);
                    }

                    // One row per listed satellite. Rows that are skipped or deleted below stay
                    // all-zero and so add nothing to the normal equations.
                    int subrow = SatSdList.Keys.Count;

                    Matrix subB = new Matrix(subrow, iRow);
                    Matrix subL = new Matrix(subrow, 1);
                    Matrix subP = new Matrix(subrow, subrow);

                    // termCombinStd carries the wavelength that becomes the ambiguity coefficient
                    // in the design row.
                    double termCombinStd = 0;
                    double[] termDiffSatPcDis = new double[3];

                    for (int j = 0; j < subrow; j++)
                    {
                        int prn = SatSdList.Keys[j];
                        int satSys = GPSData.Constant.GetSatSys(prn);

                        if (satSys == SysGps && combinRefAm)
                        {
                            observations[i].GetPhaseModSdf(CombinIono, prn, basePosition, corPosition,
                                                      out diffSatLOSAfter, out diffSatPCAfter);
                            double corTemp = ComputeAntennaCorrection(CombinAm, CombinWl, 0.19029367279836487, 0.24421021342456825,
                                    observations[i].AEle[prn], observations[i].BEle[prn]);
                            diffSatPCAfter = diffSatPCAfter - corTemp;

                            // The coordinate columns of the row are the difference between this
                            // satellite's vector and the reference satellite's vector from
                            // GetPhaseModSdf.
                            termDiffSatPcDis[0] = diffSatLOSAfter[0] - diffSatLOSBefore[0];
                            termDiffSatPcDis[1] = diffSatLOSAfter[1] - diffSatLOSBefore[1];
                            termDiffSatPcDis[2] = diffSatLOSAfter[2] - diffSatLOSBefore[2];

                            // The misclosure is the scaled combined phase minus its modeled value,
                            // for this satellite minus the same quantity for the reference
                            // satellite.
                            termSdNSdValue = CombinwL *
                                (CombinAm * observations[i].L1[prn] + CombinWl * observations[i].L2[prn])
                                - diffSatPCAfter - (CombinwL * (CombinAm * observations[i].L1[RefIndexinObsBulk] + CombinWl * observations[i].L2[RefIndexinObsBulk]) - diffSatPCBefore);

                            // First use initializes the ambiguity by rounding the misclosure in
                            // cycles: 1.23 with CombinwL 0.2 gives 6.15, so 6. Math.Round rounds
                            // halves to even, so 6.5 gives 6.
                            if (double.IsNaN(FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued))
                            {
                                // In Lc mode the fixed Lw ambiguity term is removed first, then
                                // the rest is divided by CombinwL·stdFactor before rounding.
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    stdFactor = 0.5620437956204379;
                                    stdFactor2 = 1.983683984542722;
                                    FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued =
                                        Math.Round((termSdNSdValue - stdFactor2
                                        * FixedR.AmFixedList[SatSdList[prn][1]].NCombinCalued * CombinwL)
                                        / CombinwL / stdFactor);
                                }
                                else
                                {
                                    FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued = Math.Round(termSdNSdValue / CombinwL);
                                }
                            }

                            // Subtracting the current ambiguity value leaves a residual that the
                            // solve turns into a correction. In the example above, 1.23 - 6·0.2
                            // leaves 0.03.
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                stdFactor = 0.5620437956204379;
                                stdFactor2 = 1.983683984542722;
                                termSdNSdValue = termSdNSdValue -
                                    (stdFactor * FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued
                                    + stdFactor2 * FixedR.AmFixedList[SatSdList[prn][1]].NCombinCalued) * CombinwL;
                            }
                            else
                            {
                                termSdNSdValue = termSdNSdValue - FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued * CombinwL;
                            }
                            termCombinStd = CombinwL;
                        }
                        else if (satSys == SysGlo && combinRefAmGlo)
                        {
                            double f1 = GPSData.Constant.GetGloL1Fre((int)observations[i].channel[prn]);
                            double f2 = GPSData.Constant.GetGloL2Fre((int)observations[i].channel[prn]);

                            // The Lc pair is recomputed from this satellite's channel; CombinAmGlo
                            // and CombinWlGlo keep the last value computed here for the prior
                            // block later on.
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                CombinAmGlo = f1 * f1 / (f1 * f1 - f2 * f2);
                                CombinWlGlo = -f1 * f2 / (f1 * f1 - f2 * f2);
                            }
                            CombinwLGlo = StaticSloveAd.GetCombinedWavelength(CombinAmGlo, CombinWlGlo, f1, f2);
                            CombinIonoGlo = StaticSloveAd.GetCombinedIoef(CombinAmGlo, CombinWlGlo, f1, f2);

                            observations[i].GetPhaseModSdf(CombinIonoGlo, prn, basePosition, corPosition,
                                                      out diffSatLOSAfter, out diffSatPCAfter);
                            double corTemp = ComputeAntennaCorrection(CombinAmGlo, CombinWlGlo, 2.99792458e8 / f1, 2.99792458e8 / f2,
                                    observations[i].AEle[prn], observations[i].BEle[prn]);
                            diffSatPCAfter = diffSatPCAfter - corTemp;

                            termDiffSatPcDis[0] = diffSatLOSAfter[0] - diffSatLOSBeforeGlo[0];
                            termDiffSatPcDis[1] = diffSatLOSAfter[1] - diffSatLOSBeforeGlo[1];
                            termDiffSatPcDis[2] = diffSatLOSAfter[2] - diffSatLOSBeforeGlo[2];

                            // This satellite uses its own wavelength and pair, while the reference
                            // side uses the values saved from the reference channel.
                            termSdNSdValue = CombinwLGlo * (CombinAmGlo * observations[i].L1[prn] + CombinWlGlo * observations[i].L2[prn]) - diffSatPCAfter
                                - (CombinwLRefGlo * (combinCoef1Glo * observations[i].L1[RefIndexinObsBulkGlo] + combinCoef2Glo * observations[i].L2[RefIndexinObsBulkGlo]) - diffSatPCBeforeGlo);

                            // GLONASS ambiguities start from their priors, not from rounding. In
                            // Lc mode only ApxAm1 is used; otherwise the combination of ApxAm1 and
                            // ApxAm2 with the current pair is used.
                            if (double.IsNaN(Ambiguities[SatSdList[prn][3]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    Ambiguities[SatSdList[prn][3]].NCombinCalued = Ambiguities[SatSdList[prn][3]].ApxAm1;
                                }
                                else
                                {
                                    Ambiguities[SatSdList[prn][3]].NCombinCalued = CombinAmGlo * Ambiguities[SatSdList[prn][3]].ApxAm1
                                        + CombinWlGlo * Ambiguities[SatSdList[prn][3]].ApxAm2;
                                }
                            }

                            if (double.IsNaN(Ambiguities[SatSdList[prn][2]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    Ambiguities[SatSdList[prn][2]].NCombinCalued = Ambiguities[SatSdList[prn][2]].ApxAm1;
                                }
                                else
                                {
                                    Ambiguities[SatSdList[prn][2]].NCombinCalued = combinCoef1Glo * Ambiguities[SatSdList[prn][2]].ApxAm1
                                        + combinCoef2Glo * Ambiguities[SatSdList[prn][2]].ApxAm2;
                                }
                            }

                            // In Lc mode both the estimated ambiguities (own and reference) and
                            // the clonedParams values are removed, each scaled with its own
                            // channel's wavelength and factor.
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                stdFactor = f1 / (f1 + f2);
                                stdFactor2 = f1 * f2 / (f1 * f1 - f2 * f2);
                                termSdNSdValue = termSdNSdValue
                                    - (CombinwLGlo * stdFactor * Ambiguities[SatSdList[prn][3]].NCombinCalued - WL2CombinGlo * CombinwLRefGlo * Ambiguities[SatSdList[prn][2]].NCombinCalued)
                                    - (CombinwLGlo * stdFactor2 * clonedParams[SatSdList[prn][5]].NCombinCalued - CombinwLRefGlo * combinCoefL1Glo * clonedParams[SatSdList[prn][4]].NCombinCalued);
                            }
                            else
                            {
                                // The own ambiguity times its wavelength minus the reference
                                // ambiguity times the reference wavelength. The wavelengths come
                                // from different channel frequencies, so the reference term does
                                // not cancel and both ambiguities are estimated.
                                termSdNSdValue = termSdNSdValue - (Ambiguities[SatSdList[prn][3]].NCombinCalued * CombinwLGlo
                                    - Ambiguities[SatSdList[prn][2]].NCombinCalued * CombinwLRefGlo);
                            }
                            termCombinStd = CombinwLGlo;
                        }
                        else if (satSys == SysBds && combinRefAmL2)
                        {
                            observations[i].GetPhaseModSdf(CombinIonoCmp, prn, basePosition, corPosition,
                                          out diffSatLOSAfter, out diffSatPCAfter);
                            double corTemp = ComputeAntennaCorrection(CorrL2IndexAmCoef, CorrL2IndexWlCoef, 0.19203948631027648, 0.2483493695843067,
                                observations[i].AEle[prn], observations[i].BEle[prn]);
                            diffSatPCAfter = diffSatPCAfter - corTemp;

                            termDiffSatPcDis[0] = diffSatLOSAfter[0] - diffSatLOSBeforel2[0];
                            termDiffSatPcDis[1] = diffSatLOSAfter[1] - diffSatLOSBeforel2[1];
                            termDiffSatPcDis[2] = diffSatLOSAfter[2] - diffSatLOSBeforel2[2];

                            termSdNSdValue = CombinwLCmp * (CorrL2IndexAmCoef * observations[i].L1[prn] + CorrL2IndexWlCoef * observations[i].L2[prn])
                                - diffSatPCAfter - (CombinwLCmp * (CorrL2IndexAmCoef * observations[i].L1[RefIndexinObsBulkCmp] + CorrL2IndexWlCoef * observations[i].L2[RefIndexinObsBulkCmp]) - diffSatPCBeforel2);

                            if (double.IsNaN(FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    // BDS Lc factors differ from the GPS ones and are set again
                                    // before each use, because the GPS and GLONASS branches
                                    // overwrite stdFactor and stdFactor2.
                                    stdFactor = 0.5639320029563932;
                                    stdFactor2 = 1.9232363106605321;
                                    FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued =
                                        Math.Round((termSdNSdValue - stdFactor2
                                        * FixedR.AmFixedList[SatSdList[prn][1]].NCombinCalued * CombinwLCmp)
                                        / CombinwLCmp / stdFactor);
                                }
                                else
                                {
                                    FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued = Math.Round(termSdNSdValue / CombinwLCmp);
                                }
                            }

                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                stdFactor = 0.5639320029563932;
                                stdFactor2 = 1.9232363106605321;
                                termSdNSdValue = termSdNSdValue -
                                    (stdFactor * FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued
                                    + stdFactor2 * FixedR.AmFixedList[SatSdList[prn][1]].NCombinCalued) * CombinwLCmp;
                            }
                            else
                            {
                                termSdNSdValue = termSdNSdValue - FloatResult.AmFloatList[SatSdList[prn][0]].NCombinCalued * CombinwLCmp;
                            }
                            termCombinStd = CombinwLCmp;
                        }
                        else
                        {
                            continue;
                        }

                        // The residual is scaled by the previous pass's RMS before CalPxishu_Yang
                        // turns it into a weight. For example, residual 0.06 with usedstd 0.02
                        // gives 3.
                        double termWeightSet = termSdNSdValue / usedstd;
                        double ai = Staticline.SolveConfig.GrossErrorTolerance;
                        subP[j, j] = GPSData.Constant.CalPxishu_Yang(termWeightSet, 3, ai);

                        // A zero weight before the last pass deletes the row: it stays zero and is
                        // counted only as deleted. On the tenth pass zero-weight rows take the
                        // else branch, enter counts and ATW, but add nothing to ATPA or ATPW.
                        if (subP[j, j] == 0 && StopIterNum < MaxIterNum - 1)
                        {
                            //删除的残差将不会被统计，和不在考虑范围内的情况是等价的
                            deletedSdNum++;

                            if (satSys == SysGps || satSys == SysBds)
                            {
                                FloatResult.AmFloatList[SatSdList[prn][0]].DeletedCombinObsNum++;
                            }
                            else if (satSys == SysGlo)
                            {
                                Ambiguities[SatSdList[prn][3]].DeletedCombinObsNum++;
                            }
                        }
                        else
                        {
                            // Pre-fit sums; after the solve, the ATPW·Xh and ATW·Xh products are
                            // subtracted from them to obtain post-fit values.
                            combinrms += termSdNSdValue * termSdNSdValue;
                            weightedrms += termSdNSdValue * subP[j, j] * termSdNSdValue;

                            //观测信息矩阵
                            subB[j, 0] = termDiffSatPcDis[0];
                            subB[j, 1] = termDiffSatPcDis[1];
                            subB[j, 2] = termDiffSatPcDis[2];

                            // In Lc mode ambiguity coefficients are scaled by stdFactor. A GLONASS
                            // row has two ambiguity columns: its own, and the reference one with a
                            // negative reference-wavelength coefficient.
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                if (satSys == SysGps || satSys == SysBds)
                                {
                                    subB[j, 3 + SatSdList[prn][0]] = termCombinStd * stdFactor;
                                }
                                else if (satSys == SysGlo)
                                {
                                    subB[j, 3 + FloatResult.AmFloatList.Count + SatSdList[prn][2]] = -1 * CombinwLRefGlo * WL2CombinGlo;
                                    subB[j, 3 + FloatResult.AmFloatList.Count + SatSdList[prn][3]] = termCombinStd * stdFactor;
                                }
                            }
                            else
                            {
                                // GLONASS columns lie after the AmFloatList block, at 3 +
                                // AmFloatList.Count + index in Ambiguities.
                                if (satSys == SysGps || satSys == SysBds)
                                {
                                    subB[j, 3 + SatSdList[prn][0]] = termCombinStd;
                                }
                                else if (satSys == SysGlo)
                                {
                                    subB[j, 3 + FloatResult.AmFloatList.Count + SatSdList[prn][2]] = -1 * CombinwLRefGlo;
                                    subB[j, 3 + FloatResult.AmFloatList.Count + SatSdList[prn][3]] = termCombinStd;
                                }
                            }

                            subL[j, 0] = termSdNSdValue;

                            // For GLONASS both the own and the reference ambiguity are counted, so
                            // a reference ambiguity keeps its count through other satellites'
                            // rows, although its RMS sum gets nothing.
                            combinSdNum++;
                            if (satSys == SysGps || satSys == SysBds)
                            {
                                FloatResult.AmFloatList[SatSdList[prn][0]].RelatedCombinObsNum++;
                                FloatResult.AmFloatList[SatSdList[prn][0]].CombinRms += termSdNSdValue * termSdNSdValue;
                            }
                            else if (satSys == SysGlo)
                            {
                                Ambiguities[SatSdList[prn][2]].RelatedCombinObsNum++;
                                Ambiguities[SatSdList[prn][3]].RelatedCombinObsNum++;
                                Ambiguities[SatSdList[prn][3]].CombinRms += termSdNSdValue * termSdNSdValue;
                            }

                            // Residual kind 0 marks the combined block; kind 1 marks the L1L2
                            // second block.
                            FloatResult.Reslist.AddResidual(0, prn, observations[i].EpochTime, termSdNSdValue);
                        }
                    }

                    // Added before the L1L2 block so that this epoch's combined rows are kept even
                    // if the L2 block is skipped.
                    ATPA += subB.Transpose() * subP * subB;
                    ATPW += subB.Transpose() * subP * subL;
                    ATW += subB.Transpose() * subL;

                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        // The L2 block re-forms each reference with L2-only coefficients (0,1) but
                        // keeps the satellite set chosen for the combined block.
                        combinRefAm = false;
                        combinRefAmGlo = false;
                        combinRefAmL2 = false;
                        simpleL2GfcbGloIndex = -1;

                        double CombinL2Index;
                        double CombinwL2;

                        // GPS L2 reference uses fixed values for the ionospheric coefficient and
                        // antenna correction rather than the per-mode pair.
                        if (observations[i].prnForSolve.Contains(RefIndexinObsBulk))
                        {
                            CombinL2Index = 1.6469444444444445;
                            observations[i].GetPhaseModSdf(CombinL2Index, RefIndexinObsBulk, basePosition, corPosition,
                                                    out diffSatLOSBefore, out diffSatPCBefore);
                            double corTemp = ComputeAntennaCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                                                observations[i].AEle[RefIndexinObsBulk], observations[i].BEle[RefIndexinObsBulk]);
                            diffSatPCBefore = diffSatPCBefore - corTemp;
                            combinRefAm = true;
                        }

                        if (observations[i].prnForSolve.Contains(RefIndexinObsBulkGlo))
                        {
                            double f1Glo = GPSData.Constant.GetGloL1Fre((int)observations[i].channel[RefIndexinObsBulkGlo]);
                            double f2Glo = GPSData.Constant.GetGloL2Fre((int)observations[i].channel[RefIndexinObsBulkGlo]);

                            // For GLONASS the L2-only values come from the channel frequencies, as
                            // in the combined block.
                            CombinL2Index = StaticSloveAd.GetCombinedIoef(0, 1, f1Glo, f2Glo);

                            observations[i].GetPhaseModSdf(CombinL2Index, RefIndexinObsBulkGlo, basePosition, corPosition,
                                                out diffSatLOSBeforeGlo, out diffSatPCBeforeGlo);
                            double corTemp = ComputeAntennaCorrection(0, 1, 2.99792458e8 / f1Glo, 2.99792458e8 / f2Glo,
                                    observations[i].AEle[RefIndexinObsBulkGlo], observations[i].BEle[RefIndexinObsBulkGlo]);
                            diffSatPCBeforeGlo = diffSatPCBeforeGlo - corTemp;
                            CombinwLRefGlo = StaticSloveAd.GetCombinedWavelength(0, 1, f1Glo, f2Glo);

                            for (int l = 0; l < Ambiguities.Count; l++)
                            {
                                if (Ambiguities[l].Prn == RefIndexinObsBulkGlo
                                    && i >= Ambiguities[l].StartIndex
                                    && i <= Ambiguities[l].EndIndex)
                                {
                                    simpleL2GfcbGloIndex = l;
                                    break;
                                }
                            }
                            if (simpleL2GfcbGloIndex != -1)
                                combinRefAmGlo = true;
                        }

                        if (observations[i].prnForSolve.Contains(RefIndexinObsBulkCmp))
                        {
                            CombinL2Index = 1.7032461936225223;
                            observations[i].GetPhaseModSdf(CombinL2Index, RefIndexinObsBulkCmp, basePosition, corPosition,
                                                    out diffSatLOSBeforel2, out diffSatPCBeforel2);
                            double corTemp = ComputeAntennaCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                                    observations[i].AEle[RefIndexinObsBulkCmp], observations[i].BEle[RefIndexinObsBulkCmp]);
                            diffSatPCBeforel2 = diffSatPCBeforel2 - corTemp;
                            combinRefAmL2 = true;
                        }

                        if (combinRefAm == false && combinRefAmGlo == false && combinRefAmL2 == false)
                            continue;

                        // Same row count and order as SatSdList, so row j refers to the same
                        // satellite in both blocks.
                        Matrix subBL2 = new Matrix(subrow, iRow);
                        Matrix subLL2 = new Matrix(subrow, 1);
                        Matrix subPL2 = new Matrix(subrow, subrow);

                        for (int j = 0; j < subrow; j++)
                        {
                            int prn = SatSdList.Keys[j];
                            int satSys = GPSData.Constant.GetSatSys(prn);

                            if (satSys == SysGps && combinRefAm)
                            {
                                CombinL2Index = 1.6469444444444445;
                                CombinwL2 = 0.24421021342456825;

                                observations[i].GetPhaseModSdf(CombinL2Index, prn, basePosition, corPosition,
                                                      out diffSatLOSAfter, out diffSatPCAfter);
                                double corTemp = ComputeAntennaCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                                                         observations[i].AEle[prn], observations[i].BEle[prn]);
                                diffSatPCAfter = diffSatPCAfter - corTemp;

                                termDiffSatPcDis[0] = diffSatLOSAfter[0] - diffSatLOSBefore[0];
                                termDiffSatPcDis[1] = diffSatLOSAfter[1] - diffSatLOSBefore[1];
                                termDiffSatPcDis[2] = diffSatLOSAfter[2] - diffSatLOSBefore[2];

                                // With an L1 coefficient of zero the misclosure is L2 phase only,
                                // scaled by the L2 wavelength and differenced against the
                                // reference.
                                termSdNSdValue = CombinwL2 * (0 * observations[i].L1[prn] + 1 * observations[i].L2[prn])
                                    - diffSatPCAfter - (CombinwL2 * (0 * observations[i].L1[RefIndexinObsBulk] + 1 * observations[i].L2[RefIndexinObsBulk]) - diffSatPCBefore);

                                // N2Calued is initialized by rounding, like NCombinCalued, and
                                // then removed to leave a correction residual.
                                if (double.IsNaN(FloatResult.AmFloatList[SatSdList[prn][0]].N2Calued))
                                {
                                    FloatResult.AmFloatList[SatSdList[prn][0]].N2Calued = Math.Round(termSdNSdValue / CombinwL2);
                                }
                                termSdNSdValue = termSdNSdValue - FloatResult.AmFloatList[SatSdList[prn][0]].N2Calued * CombinwL2;
                                termCombinStd = CombinwL2;
                            }
                            else if (satSys == SysGlo && combinRefAmGlo)
                            {
                                double f1 = GPSData.Constant.GetGloL1Fre((int)observations[i].channel[prn]);
                                double f2 = GPSData.Constant.GetGloL2Fre((int)observations[i].channel[prn]);

                                CombinL2Index = StaticSloveAd.GetCombinedIoef(0, 1, f1, f2);
                                CombinwL2 = StaticSloveAd.GetCombinedWavelength(0, 1, f1, f2);

                                observations[i].GetPhaseModSdf(CombinL2Index, prn, basePosition, corPosition,
                                                      out diffSatLOSAfter, out diffSatPCAfter);
                                double corTemp = ComputeAntennaCorrection(0, 1, 2.99792458e8 / f1, 2.99792458e8 / f2,
                                        observations[i].AEle[prn], observations[i].BEle[prn]);
                                diffSatPCAfter = diffSatPCAfter - corTemp;

                                termDiffSatPcDis[0] = diffSatLOSAfter[0] - diffSatLOSBeforeGlo[0];
                                termDiffSatPcDis[1] = diffSatLOSAfter[1] - diffSatLOSBeforeGlo[1];
                                termDiffSatPcDis[2] = diffSatLOSAfter[2] - diffSatLOSBeforeGlo[2];

                                termSdNSdValue = CombinwL2 * (0 * observations[i].L1[prn] + 1 * observations[i].L2[prn])
                                    - diffSatPCAfter - (CombinwLRefGlo * (0 * observations[i].L1[RefIndexinObsBulkGlo] + 1 * observations[i].L2[RefIndexinObsBulkGlo]) - diffSatPCBeforeGlo);

                                // GLONASS L2 ambiguities start from their ApxAm2 priors, for both
                                // the own and the reference ambiguity.
                                if (double.IsNaN(Ambiguities[SatSdList[prn][3]].N2Calued))
                                {
                                    Ambiguities[SatSdList[prn][3]].N2Calued = Ambiguities[SatSdList[prn][3]].ApxAm2;
                                }
                                if (double.IsNaN(Ambiguities[SatSdList[prn][2]].N2Calued))
                                {
                                    Ambiguities[SatSdList[prn][2]].N2Calued = Ambiguities[SatSdList[prn][2]].ApxAm2;
                                }
                                termSdNSdValue = termSdNSdValue - (Ambiguities[SatSdList[prn][3]].N2Calued * CombinwL2
                                    - Ambiguities[SatSdList[prn][2]].N2Calued * CombinwLRefGlo);
                                termCombinStd = CombinwL2;
                            }
                            else if (satSys == SysBds && combinRefAmL2)
                            {
                                CombinL2Index = 1.7032461936225223;
                                CombinwL2 = 0.2483493695843067;

                                observations[i].GetPhaseModSdf(CombinL2Index, prn, basePosition, corPosition,
                                               out diffSatLOSAfter, out diffSatPCAfter);
                                double corTemp = ComputeAntennaCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                                    observations[i].AEle[prn], observations[i].BEle[prn]);
                                diffSatPCAfter = diffSatPCAfter - corTemp;

                                termDiffSatPcDis[0] = diffSatLOSAfter[0] - diffSatLOSBeforel2[0];
                                termDiffSatPcDis[1] = diffSatLOSAfter[1] - diffSatLOSBeforel2[1];
                                termDiffSatPcDis[2] = diffSatLOSAfter[2] - diffSatLOSBeforel2[2];

                                termSdNSdValue = CombinwL2 * (0 * observations[i].L1[prn] + 1 * observations[i].L2[prn])
                                    - diffSatPCAfter - (CombinwL2 * (0 * observations[i].L1[RefIndexinObsBulkCmp]
                                                               + 1 * observations[i].L2[RefIndexinObsBulkCmp]) - diffSatPCBeforel2);

                                if (double.IsNaN(FloatResult.AmFloatList[SatSdList[prn][0]].N2Calued))
                                {
                                    FloatResult.AmFloatList[SatSdList[prn][0]].N2Calued = Math.Round(termSdNSdValue / CombinwL2);
                                }
                                termSdNSdValue = termSdNSdValue - FloatResult.AmFloatList[SatSdList[prn][0]].N2Calued * CombinwL2;
                                termCombinStd = CombinwL2;
                            }
                            else
                            {
                                continue;
                            }

                            // The same usedstd and tolerance as the combined block; L2 rows also
                            // feed the shared combinrms, weightedrms and combinSdNum.
                            double termWeightSet = termSdNSdValue / usedstd;
                            double ai = Staticline.SolveConfig.GrossErrorTolerance;
                            subPL2[j, j] = GPSData.Constant.CalPxishu_Yang(termWeightSet, 3, ai);

                            if (subPL2[j, j] == 0 && StopIterNum < MaxIterNum - 1)
                            {
                                deletedSdNum++;
                                if (satSys == SysGps || satSys == SysBds)
                                {
                                    FloatResult.AmFloatList[SatSdList[prn][0]].DeletedL2ObsNum++;
                                }
                                else if (satSys == SysGlo)
                                {
                                    Ambiguities[SatSdList[prn][3]].DeletedL2ObsNum++;
                                }
                            }
                            else
                            {
                                combinrms += termSdNSdValue * termSdNSdValue;
                                weightedrms += termSdNSdValue * subPL2[j, j] * termSdNSdValue;

                                //观测信息矩阵
                                subBL2[j, 0] = termDiffSatPcDis[0];
                                subBL2[j, 1] = termDiffSatPcDis[1];
                                subBL2[j, 2] = termDiffSatPcDis[2];

                                // L2 columns follow both combined blocks. With 4 AmFloatList
                                // entries and 3 Ambiguities, GPS/BDS L2 columns start at 10 and
                                // GLONASS L2 columns at 14.
                                if (satSys == SysGps || satSys == SysBds)
                                {
                                    subBL2[j, 3 + FloatResult.AmFloatList.Count + Ambiguities.Count + SatSdList[prn][0]] = termCombinStd;
                                }
                                else if (satSys == SysGlo)
                                {
                                    subBL2[j, 3 + 2 * FloatResult.AmFloatList.Count + Ambiguities.Count + SatSdList[prn][2]] = -1 * CombinwLRefGlo;
                                    subBL2[j, 3 + 2 * FloatResult.AmFloatList.Count + Ambiguities.Count + SatSdList[prn][3]] = termCombinStd;
                                }

                                subLL2[j, 0] = termSdNSdValue;

                                combinSdNum++;
                                if (satSys == SysGps || satSys == SysBds)
                                {
                                    FloatResult.AmFloatList[SatSdList[prn][0]].RelatedL2ObsNum++;
                                    FloatResult.AmFloatList[SatSdList[prn][0]].L2Rms += termSdNSdValue * termSdNSdValue;
                                }
                                else if (satSys == SysGlo)
                                {
                                    Ambiguities[SatSdList[prn][2]].RelatedL2ObsNum++;
                                    Ambiguities[SatSdList[prn][3]].RelatedL2ObsNum++;
                                    Ambiguities[SatSdList[prn][3]].L2Rms += termSdNSdValue * termSdNSdValue;
                                }

                                FloatResult.Reslist.AddResidual(1, prn, observations[i].EpochTime, termSdNSdValue);
                            }
                        }

                        ATPA += subBL2.Transpose() * subPL2 * subBL2;
                        ATPW += subBL2.Transpose() * subPL2 * subLL2;
                        ATW += subBL2.Transpose() * subLL2;
                    }
                }

                // Any removal clears this flag. The normal equations just built then go unused,
                // because removal shifts parameter indices, and the next pass rebuilds them.
                bool stopIonoSearch = true;
                // The loop runs backwards so that RemoveAt does not skip the entry that moves into
                // the freed slot.
                for (int l = FloatResult.AmFloatList.Count - 1; l >= 0; l--)
                {
                    if (FloatResult.AmFloatList[l].RelatedCombinObsNum < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        FloatResult.AmFloatList.RemoveAt(l);
                        stopIonoSearch = false;
                    }
                    else
                    {
                        // In L1L2 mode an ambiguity also needs enough L2 rows, since it has an L2
                        // column too.
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            if (FloatResult.AmFloatList[l].RelatedL2ObsNum < Staticline.SolveConfig.MinSloveEpoch)
                            {
                                FloatResult.AmFloatList.RemoveAt(l);
                                stopIonoSearch = false;
                            }
                        }
                    }
                }

                for (int l = Ambiguities.Count - 1; l >= 0; l--)
                {
                    if (Ambiguities[l].RelatedCombinObsNum < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        Ambiguities.RemoveAt(l);
                        stopIonoSearch = false;
                    }
                    else
                    {
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            if (Ambiguities[l].RelatedL2ObsNum < Staticline.SolveConfig.MinSloveEpoch)
                            {
                                Ambiguities.RemoveAt(l);
                                stopIonoSearch = false;
                            }
                        }
                    }
                }

                // Turns the summed squares into a per-ambiguity RMS; entries that survived removal
                // have at least MinSloveEpoch related rows.
                for (int l = FloatResult.AmFloatList.Count - 1; l >= 0; l--)
                {
                    FloatResult.AmFloatList[l].CombinRms =
                              Math.Sqrt(FloatResult.AmFloatList[l].CombinRms / FloatResult.AmFloatList[l].RelatedCombinObsNum);
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        FloatResult.AmFloatList[l].L2Rms =
                              Math.Sqrt(FloatResult.AmFloatList[l].L2Rms / FloatResult.AmFloatList[l].RelatedL2ObsNum);
                    }
                }

                for (int l = Ambiguities.Count - 1; l >= 0; l--)
                {
                    Ambiguities[l].CombinRms =
                                      Math.Sqrt(Ambiguities[l].CombinRms / Ambiguities[l].RelatedCombinObsNum);
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        Ambiguities[l].L2Rms =
                                      Math.Sqrt(Ambiguities[l].L2Rms / Ambiguities[l].RelatedL2ObsNum);
                    }
                }

                // The solve runs only on a pass without removals; any exception inside it ends the
                // method with false before anything is stored.
                if (stopIonoSearch)
                {
                    Matrix Xh = new Matrix();

                    try
                    {
                        //当前历元有站坐标约束信息，将站坐标约束矩阵增广到法方程中
                        if (hasConstraint
                            && constraintPosition != null
                            && constraintWeight != null
                            && constraintWeight.Columns == 3 && constraintWeight.Rows == 3)
                        {
                            // Constraint weight is the inverse of constraintWeight times
                            // combinL1StdFactor squared. Its product with constraintPosition minus
                            // corPosition goes into the right side, pulling the update toward
                            // constraintPosition.
                            Matrix paramdenvence_temp2 = constraintWeight.InvertGaussJordan() * combinL1StdFactor * combinL1StdFactor;
                            Matrix paramdenvence_temp = new Matrix(3, 1);
                            paramdenvence_temp[0, 0] = constraintPosition.x - corPosition.x;
                            paramdenvence_temp[1, 0] = constraintPosition.y - corPosition.y;
                            paramdenvence_temp[2, 0] = constraintPosition.z - corPosition.z;

                            Matrix paramdenvence_term = paramdenvence_temp2 * paramdenvence_temp;

                            for (int k = 0; k < 3; k++)
                            {
                                ATPW[k, 0] = ATPW[k, 0] + paramdenvence_term[k, 0];
                                for (int j = 0; j < 3; j++)
                                {
                                    ATPA[k, j] = ATPA[k, j] + paramdenvence_temp2[k, j];
                                }
                            }
                        }

                        //GLONASS模糊度先验值作为虚拟观测
                        if (Staticline.SolveConfig.UsedSystem[1] == 1)
                        {
                            // Each GLONASS ambiguity gets a pseudo-observation: prior combination
                            // minus current value, weighted by the reference sigma squared over
                            // the propagated prior variance, added on its own diagonal.
                            Matrix gloApxDiff = new Matrix(Ambiguities.Count, 1);
                            Matrix gloApxWeight = new Matrix(Ambiguities.Count, Ambiguities.Count);
                            for (int k = 0; k < gloApxDiff.Rows; k++)
                            {
                                gloApxDiff[k, 0] = CombinAmGlo * Ambiguities[k].ApxAm1 + CombinWlGlo * Ambiguities[k].ApxAm2 - Ambiguities[k].NCombinCalued;
                                gloApxWeight[k, k] = combinL1StdFactor * combinL1StdFactor
                                    / (Math.Pow(CombinAmGlo * Ambiguities[k].ApxStdAm1, 2) + Math.Pow(CombinWlGlo * Ambiguities[k].ApxStdAm2, 2));
                            }

                            Matrix gloApxTerm = gloApxWeight * gloApxDiff;
                            for (int k = 0; k < gloApxDiff.Rows; k++)
                            {
                                ATPW[3 + FloatResult.AmFloatList.Count + k, 0] = ATPW[3 + FloatResult.AmFloatList.Count + k, 0] + gloApxTerm[k, 0];
                                for (int j = 0; j < gloApxDiff.Rows; j++)
                                {
                                    ATPA[3 + FloatResult.AmFloatList.Count + k, 3 + FloatResult.AmFloatList.Count + j] =
                                        ATPA[3 + FloatResult.AmFloatList.Count + k, 3 + FloatResult.AmFloatList.Count + j] + gloApxWeight[k, j];
                                }
                            }

                            // In L1L2 mode the L2 ambiguities get ApxAm2 priors in the same way,
                            // at the GLONASS L2 columns starting at l2Offset.
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                gloApxDiff = new Matrix(Ambiguities.Count, 1);
                                gloApxWeight = new Matrix(Ambiguities.Count, Ambiguities.Count);
                                for (int k = 0; k < gloApxDiff.Rows; k++)
                                {
                                    gloApxDiff[k, 0] = Ambiguities[k].ApxAm2 - Ambiguities[k].N2Calued;
                                    gloApxWeight[k, k] = combinL1StdFactor * combinL1StdFactor / Math.Pow(Ambiguities[k].ApxStdAm2, 2);
                                }

                                gloApxTerm = gloApxWeight * gloApxDiff;
                                int l2Offset = 3 + 2 * FloatResult.AmFloatList.Count + Ambiguities.Count;
                                for (int k = 0; k < gloApxDiff.Rows; k++)
                                {
                                    ATPW[l2Offset + k, 0] = ATPW[l2Offset + k, 0] + gloApxTerm[k, 0];
                                    for (int j = 0; j < gloApxDiff.Rows; j++)
                                    {
                                        ATPA[l2Offset + k, l2Offset + j] = ATPA[l2Offset + k, l2Offset + j] + gloApxWeight[k, j];
                                    }
                                }
                            }
                        }

                        // Xh holds corrections, not absolute values, because every residual was
                        // formed at the current corPosition and ambiguity values.
                        Matrix QXX = ATPA.InvertGaussJordan();
                        Xh = QXX * ATPW;

                        //更新站坐标
                        corPosition.x += Xh[0, 0];
                        corPosition.y += Xh[1, 0];
                        corPosition.z += Xh[2, 0];

                        //更新浮点模糊度
                        for (int j = 0; j < FloatResult.AmFloatList.Count; j++)
                        {
                            // Float ambiguities take their corrections from the same column layout
                            // used to build the rows.
                            FloatResult.AmFloatList[j].NCombinCalued += Xh[3 + j, 0];
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                FloatResult.AmFloatList[j].N2Calued += Xh[3 + FloatResult.AmFloatList.Count + Ambiguities.Count + j, 0];
                            }
                        }

                        for (int j = 0; j < Ambiguities.Count; j++)
                        {
                            Ambiguities[j].NCombinCalued += Xh[3 + FloatResult.AmFloatList.Count + j, 0];
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                Ambiguities[j].N2Calued += Xh[3 + 2 * FloatResult.AmFloatList.Count + Ambiguities.Count + j, 0];
                            }
                        }

                        // Convergence is judged on the coordinate step alone; the ambiguity
                        // corrections play no part.
                        double dxyzLen = Math.Sqrt(Xh[0, 0] * Xh[0, 0] + Xh[1, 0] * Xh[1, 0] + Xh[2, 0] * Xh[2, 0]);

                        //	v'pv
                        weightedrms -= (ATPW.Transpose() * Xh)[0, 0];
                        // Redundancy is rows used minus parameters: 150 rows with iRow 10 give
                        // 140, and weightedrms becomes the square root of v'Pv over 140.
                        termNusedNum = combinSdNum - iRow;
                        weightedrms = Math.Sqrt(weightedrms / termNusedNum);
                        // Unit-variance covariance QXX scaled by the squared a-posteriori sigma;
                        // it feeds DXYZ and DAm.
                        paramdenvence = QXX * weightedrms * weightedrms;

                        combinrms -= (ATW.Transpose() * Xh)[0, 0];
                        combinrms = Math.Sqrt(combinrms / combinSdNum);
                        // The unweighted RMS becomes the residual scale of the next pass.
                        usedstd = combinrms;

                        // Exits before StopIterNum is incremented, with statistics from this pass.
                        if (dxyzLen < 0.005)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                // Incremented on removal passes too, so ten passes may end without convergence and
                // leave the last solved values in place.
                StopIterNum++;
            }

            // Baseline components run from basePosition to the final corPosition.
            FloatResult.DX = corPosition.x - basePosition.x;
            FloatResult.DY = corPosition.y - basePosition.y;
            FloatResult.DZ = corPosition.z - basePosition.z;
            // Coordinate covariance is the top-left 3x3 block of the last covariance.
            FloatResult.DXYZ = new Matrix(3, 3);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    FloatResult.DXYZ[i, j] = paramdenvence[i, j];
                }
            }

            GeoPosition geoFloatPosition = corPosition.ConvertToGeoPosition();
            // Propagates the coordinate covariance as J·D·Jᵀ, with J from GetXYZToxyHDiffMatrix at
            // the float position.
            Matrix jacbianMatrix = PositionTransform.GetXYZToxyHDiffMatrix(geoFloatPosition);
            FloatResult.DxyH = jacbianMatrix * FloatResult.DXYZ * jacbianMatrix.Transpose();

            // StdPos is the square root of the trace of DXYZ.
            FloatResult.StdPos = Math.Sqrt(FloatResult.DXYZ[0, 0] + FloatResult.DXYZ[1, 1] + FloatResult.DXYZ[2, 2]);
            FloatResult.Linelength = Math.Sqrt(FloatResult.DX * FloatResult.DX + FloatResult.DY * FloatResult.DY + FloatResult.DZ * FloatResult.DZ);
            // For example, StdPos 0.003 over Linelength 1500 gives 2, that is parts per million of
            // the line length.
            FloatResult.RalitiveError = FloatResult.StdPos / FloatResult.Linelength * 1000000;
            // Propagates only the diagonal variances through the unit vector. With DX=3, DY=4,
            // DZ=0 and each variance 0.0001, it gives sqrt(0.36·0.0001+0.64·0.0001) = 0.01.
            FloatResult.StdLength = Math.Sqrt(FloatResult.DX * FloatResult.DX / FloatResult.Linelength / FloatResult.Linelength *
                FloatResult.DXYZ[0, 0] + FloatResult.DY * FloatResult.DY / FloatResult.Linelength / FloatResult.Linelength *
                FloatResult.DXYZ[1, 1] + FloatResult.DZ * FloatResult.DZ / FloatResult.Linelength / FloatResult.Linelength * FloatResult.DXYZ[2, 2]);

            PlanePosition planeRefPosition = new PlanePosition();
            PlanePosition planeFloatPosition = new PlanePosition();
            GeoPosition geoPosition = basePosition.ConvertToGeoPosition();

            // Both ends are converted to plane coordinates with the project's datum parameters;
            // only the height difference is used below.
            Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar,
                geoPosition.b, geoPosition.l, geoPosition.h, ref planeRefPosition.n, ref planeRefPosition.e, ref planeRefPosition.u);

            Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar,
                geoFloatPosition.b, geoFloatPosition.l, geoFloatPosition.h, ref planeFloatPosition.n, ref planeFloatPosition.e, ref planeFloatPosition.u);

            // Horizontal length comes from the slope length and the height difference: slope 5
            // with height difference 3 gives 4.
            FloatResult.Linelength_Hori = Math.Sqrt(FloatResult.Linelength * FloatResult.Linelength - (planeFloatPosition.u - planeRefPosition.u) * (planeFloatPosition.u - planeRefPosition.u));

            FloatResult.LineH = planeFloatPosition.u - planeRefPosition.u;

            // Counts the GLONASS ambiguities that will be reported as differences against a
            // reference ambiguity.
            int D2NCount = 0;
            for (int i = 0; i < Ambiguities.Count; i++)
            {
                if (Ambiguities[i].isRef == false)
                {
                    D2NCount++;
                }
            }

            // Captured before non-reference GLONASS entries are appended to AmFloatList, so the S
            // columns still match the solved layout.
            int combinDegNum = FloatResult.AmFloatList.Count;
            int termLenRownum2 = 3 + combinDegNum + D2NCount;
            int termLenRownum3 = 3 + combinDegNum + Ambiguities.Count;
            if (SolvModeUsed == StaticSloveMode.L1L2)
            {
                termLenRownum2 = 3 + combinDegNum * 2 + D2NCount * 2;
                termLenRownum3 = 3 + combinDegNum * 2 + Ambiguities.Count * 2;
            }
            // S maps solved parameters to reported ones. With 4 AmFloatList entries and 3
            // Ambiguities, one of them a reference, S is 9x10; the coordinates and AmFloatList
            // entries pass through unchanged.
            Matrix S = new Matrix(termLenRownum2, termLenRownum3);
            S[0, 0] = S[1, 1] = S[2, 2] = 1;

            for (int i = 0; i < combinDegNum; i++)
            {
                S[3 + i, 3 + i] = 1;
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    S[3 + combinDegNum + D2NCount + i, 3 + combinDegNum + Ambiguities.Count + i] = 1;
                }
            }

            int iredent = 0;
            int otherrefindex;
            // Each non-reference GLONASS ambiguity is paired with the first reference ambiguity
            // that overlaps it, then reported as their difference.
            for (int i = 0; i < Ambiguities.Count; i++)
            {
                if (Ambiguities[i].isRef == false)
                {
                    otherrefindex = -1;
                    for (int j = 0; j < Ambiguities.Count; j++)
                    {
                        if (Ambiguities[j].isRef)
                        {
                            // Overlap requires end - start > 0: ranges 10-50 and 50-80 give start
                            // 50 and end 50, which is not accepted.
                            int start = Math.Max(Ambiguities[i].StartIndex, Ambiguities[j].StartIndex);
                            int end = Math.Min(Ambiguities[i].EndIndex, Ambiguities[j].EndIndex);
                            if (end - start > 0)
                            {
                                otherrefindex = j;
                                break;
                            }
                        }
                    }

                    // Without an overlapping reference ambiguity the difference cannot be formed.
                    if (otherrefindex == -1)
                        return false;

                    // The reference's float values are stored on the non-reference entry alongside
                    // the difference.
                    Ambiguities[i].refSdAmComValue = Ambiguities[otherrefindex].NCombinCalued;
                    Ambiguities[i].refSdAmN2Value = Ambiguities[otherrefindex].N2Calued;
                    // The +1 and -1 entries make the S row form own minus reference. For example,
                    // ambiguity 0 with reference 1 gives +1 at column 7 and -1 at column 8.
                    S[3 + combinDegNum + iredent, 3 + combinDegNum + i] = 1;
                    S[3 + combinDegNum + iredent, 3 + combinDegNum + otherrefindex] = -1;

                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        S[3 + combinDegNum * 2 + D2NCount + iredent, 3 + combinDegNum * 2 + Ambiguities.Count + i] = 1;
                        S[3 + combinDegNum * 2 + D2NCount + iredent, 3 + combinDegNum * 2 + Ambiguities.Count + otherrefindex] = -1;
                    }

                    // The differenced GLONASS ambiguity is appended to AmFloatList with its
                    // statistics copied from the non-reference entry.
                    AmresultInfo AmFixedObj = new AmresultInfo();
                    AmFixedObj.Prn = Ambiguities[i].Prn;
                    AmFixedObj.StartIndex = Ambiguities[i].StartIndex;
                    AmFixedObj.EndIndex = Ambiguities[i].EndIndex;
                    AmFixedObj.StartGpsTime = observations[AmFixedObj.StartIndex].EpochTime.Clone();
                    AmFixedObj.EndGpsTime = observations[AmFixedObj.EndIndex].EpochTime.Clone();

                    AmFixedObj.RelatedCombinObsNum = Ambiguities[i].RelatedCombinObsNum;
                    AmFixedObj.CombinRms = Ambiguities[i].CombinRms;
                    AmFixedObj.RelatedL2ObsNum = Ambiguities[i].RelatedL2ObsNum;
                    AmFixedObj.L2Rms = Ambiguities[i].L2Rms;
                    AmFixedObj.DeletedCombinObsNum = Ambiguities[i].DeletedCombinObsNum;
                    AmFixedObj.DeletedL2ObsNum = Ambiguities[i].DeletedL2ObsNum;

                    AmFixedObj.NCombinCalued = Ambiguities[i].NCombinCalued - Ambiguities[otherrefindex].NCombinCalued;
                    AmFixedObj.N2Calued = Ambiguities[i].N2Calued - Ambiguities[otherrefindex].N2Calued;

                    FloatResult.AmFloatList.Add(AmFixedObj);
                    iredent = iredent + 1;
                }
            }

            // The count now includes the appended differences, so DAm covers both GPS/BDS and
            // differenced GLONASS ambiguities, doubled in L1L2 mode.
            int iN2number = FloatResult.AmFloatList.Count;

            if (SolvModeUsed == StaticSloveMode.L1L2)
            {
                FloatResult.DAm = new Matrix(iN2number * 2, iN2number * 2);
            }
            else
            {
                FloatResult.DAm = new Matrix(iN2number, iN2number);
            }

            // S·Q·Sᵀ gives the covariance of the reported parameters; DAm is the block after the
            // three coordinate rows.
            Matrix termParamsDecvence = S * paramdenvence * S.Transpose();

            // Writes each diagonal variance of the solved parameters to the trace output, with
            // eight decimals.
            for (int i = 0; i < paramdenvence.Rows; i++)
            {
                double iValue = paramdenvence[i, i];
                Trace.WriteLine(iValue.ToString("#0.00000000"));
            }

            for (int i = 0; i < FloatResult.DAm.Rows; i++)
            {
                for (int j = 0; j < FloatResult.DAm.Columns; j++)
                {
                    FloatResult.DAm[i, j] = termParamsDecvence[3 + i, 3 + j];
                }
            }

            // FCB is the a-posteriori variance divided by the reference sigma squared, so 1 means
            // the residuals match PhaseStd.
            FloatResult.nFree = termNusedNum;
            FloatResult.FCB = weightedrms * weightedrms / (combinL1StdFactor * combinL1StdFactor);
            FloatResult.Rms = combinrms;

            Staticline.SolveResultManage.StaticResultList.Add(FloatResult);

            // The moving station takes the final float coordinates; this and storing the result
            // are the only effects on shared state.
            movStation.x = basePosition.x + FloatResult.DX;
            movStation.y = basePosition.y + FloatResult.DY;
            movStation.z = basePosition.z + FloatResult.DZ;

            return true;
        }

    }
}
