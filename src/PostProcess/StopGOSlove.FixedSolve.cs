/*
 * Refines stop-and-go rover positions from integer ambiguities already fixed in sresult, using a
 * reweighted least-squares adjustment that runs up to eight passes. For each epoch in sdObsList it
 * forms residuals between each satellite and one reference satellite per system branch. It removes
 * the fixed ambiguities from those residuals and builds three-parameter normal equations, weighted
 * through Constant.CalPxishu_Yang. Epochs inside a stop add into one shared system that is solved
 * when the stop ends, moving Parkpos. Each go epoch is solved alone and moves its
 * RefpositionBUfferList entry. Every pass linearises at the previous pass's positions and scales
 * residuals by its overall RMS; the last pass's results are stored.
 */
using System;
using System.Collections.Generic;
using GPSData;
using Algorithm;
using Position;
using QUADATIA.CoordLib;

namespace PostProcess
{
    public partial class StopGOSlove
    {
        /// <summary>
        /// Returns false in four cases: sresult's mode differs from SolvModeUsed, sresult has no
        /// ambiguities, Lc mode has no Lw result, or the pass loop finds an empty list. Otherwise
        /// it stores the results and returns true. sresult is changed in place: its per-ambiguity
        /// statistics, Reslist and DxyH are rewritten on every pass.
        /// </summary>
        public bool iFixSolve(StaticSloveMode SolvModeUsed, ref StaticSloveFixedResult sresult)
        {
            // Collects the period results of stops and the go results of single epochs; both lists
            // are cleared at the start of each pass, so only the last pass's results are stored.
            DynamicSloveStopAndGoResult dres = new DynamicSloveStopAndGoResult();

            if (sresult.SolveMode == SolvModeUsed)
            {
                // The plain pair applies to the branch on refSate, the _Ln pair to the branch on
                // refSateGlo and the _Lc pair to the branch on refSateCmp. Every mode except Lc
                // sets the three pairs equal; in Lc mode the _Ln pair is computed per satellite
                // from channel frequencies.
                double coefL1 = 0, coefL2 = 0, coefL1_Ln = 0, coefL2_Ln = 0, coefL1_Lc = 0, coefL2_Lc = 0;
                // Fetched in every mode, but read only in Lc mode, where each satellite's second
                // ambiguity comes from its AmFixedList.
                StaticSloveFixedResult lwresult = mStaticResultManage.GetFixedResult(StaticSloveMode.Lw);
                if (SolvModeUsed == StaticSloveMode.L1
                    || SolvModeUsed == StaticSloveMode.L1L2)
                {
                    coefL1 = 1; coefL2 = 0;
                    coefL1_Ln = 1; coefL2_Ln = 0;
                    coefL1_Lc = 1; coefL2_Lc = 0;
                }
                else if (SolvModeUsed == StaticSloveMode.L2)
                {
                    coefL1 = 0; coefL2 = 1;
                    coefL1_Ln = 0; coefL2_Ln = 1;
                    coefL1_Lc = 0; coefL2_Lc = 1;
                }
                else if (SolvModeUsed == StaticSloveMode.Lw)
                {
                    // Coefficients (1, -1) combine the two phases as their difference.
                    coefL1 = 1; coefL2 = -1;
                    coefL1_Ln = 1; coefL2_Ln = -1;
                    coefL1_Lc = 1; coefL2_Lc = -1;
                }
                else if (SolvModeUsed == StaticSloveMode.Ln)
                {
                    // Coefficients (1, 1) combine the two phases as their sum.
                    coefL1 = 1; coefL2 = 1;
                    coefL1_Ln = 1; coefL2_Ln = 1;
                    coefL1_Lc = 1; coefL2_Lc = 1;
                }
                else if (SolvModeUsed == StaticSloveMode.Lc)
                {
                    // Lc residuals need the Lw ambiguities, so without an Lw result nothing is
                    // solved.
                    if (lwresult == null) return false;
                    coefL1 = 2.54572778016316; coefL2 = -1.983683984542722;
                    coefL1_Ln = 0; coefL2_Ln = 0;
                    coefL1_Lc = 2.4871683136169254; coefL2_Lc = -1.9232363106605321;
                }

                // Weights that merge the sresult ambiguity and the Lw ambiguity in Lc mode. They
                // are shared variables reassigned inside each branch, because the refSateGlo
                // branch overwrites them with channel-dependent values.
                double f1 = 0.5620437956204379, f2 = 1.983683984542722;
                // Combined wavelength for the refSate branch, from its coefficient pair and the
                // two frequency constants. It also sets the a-priori RMS used in the quality test
                // for every period and go result.
                double wlen_L1L2 = StaticSloveAd.GetCombinedWavelength(coefL1, coefL2, 1.57542e9, 1.2276e9);

                // Refilled for each satellite of the refSateGlo branch, whose frequencies depend
                // on its channel.
                double wlenGlo = 0;
                double wlenCmp = StaticSloveAd.GetCombinedWavelength(coefL1_Lc, coefL2_Lc, 1.561098e9, 1.20714e9);

                // Each branch passes its ioef value to GetPhaseModSdf; ioefRef is recomputed per
                // satellite in the refSateGlo branch for the same reason as wlenGlo.
                double ioef_L1L2 = StaticSloveAd.GetCombinedIoef(coefL1, coefL2, 1.57542e9, 1.2276e9);
                double ioefRef = 0;
                double ioefCmp = StaticSloveAd.GetCombinedIoef(coefL1_Lc, coefL2_Lc, 1.561098e9, 1.20714e9);

                // Covariance of the most recently solved position, written by CloseStop or by the
                // go solve and then rotated into DxyH.
                Algorithm.Matrix Qx = new Matrix();
                int refSate = -1;   //  GPS参考星
                int refSateGlo = -1;   //  格洛纳斯参考星
                int refSateCmp = -1;   //  北斗参考星
                // Scale that divides each residual before weighting: the first pass uses 35, later
                // passes use the overall RMS of the pass before.
                double estimate = 35;
                // sump and countn sum accepted residuals over the whole pass. pEpoch, pEpoch_Div
                // and countn_Div sum them over the current stop. sumvP, sumvP_Div and countnReal
                // sum them over the current epoch; the _Div sums are weighted by P.
                double sump = 0, pEpoch = 0, pEpoch_Div = 0;
                int countn = 0, countnReal = 0, countn_Div = 0;
                double sumvP = 0, sumvP_Div = 0;
                // At most eight passes run; a pass ends the loop early only through the
                // convergence test after its stops are closed.
                int maxTimes = 8;
                for (int iter = 0; iter < maxTimes; iter++)
                {
                    // Each pass rebuilds every result, so the output of the pass before is
                    // discarded.
                    dres.PeriodResults.Clear();
                    dres.GoResults.Clear();
                    // The list never changes length inside the loop, so this only returns on the
                    // first pass.
                    if (sresult.AmFixedList.Count < 1) return false;
                    // Per-ambiguity statistics are zeroed so each pass counts only its own
                    // residuals.
                    for (int i = 0; i < sresult.AmFixedList.Count; i++)
                    {
                        sresult.AmFixedList[i].CombinRms = 0;
                        sresult.AmFixedList[i].L2Rms = 0;
                        sresult.AmFixedList[i].RelatedCombinObsNum = 0;
                        sresult.AmFixedList[i].RelatedL2ObsNum = 0;
                        sresult.AmFixedList[i].DeletedCombinObsNum = 0;
                        sresult.AmFixedList[i].DeletedL2ObsNum = 0;
                    }
                    // A fresh residual list each pass, so the list kept at the end holds only the
                    // last pass's residuals.
                    sresult.Reslist = new ResidualList();
                    countn_Div = 0;
                    countn = 0;
                    pEpoch = 0;
                    sump = 0;
                    pEpoch_Div = 0;
                    //  SSQ   求解法方程系数矩阵
                    int ssqIndex = 3;
                    // ssqMat1, ssqMat2 and ssqMat3 accumulate the normal equations over all epochs
                    // of the current stop point. They are solved when the stop ends at a go epoch
                    // or at another stop.
                    Matrix ssqMat1 = new Matrix(ssqIndex, ssqIndex);
                    Matrix ssqMat2 = new Matrix(ssqIndex, 1);
                    Matrix ssqMat3 = new Matrix(ssqIndex, 1);
                    // The antenna height restarts from the observation header each pass. Stop
                    // epochs overwrite it, so a go epoch uses the height of the latest stop before
                    // it.
                    double deltaH = Dynamicline.MovObsfile.OFileHeader.trueAntiHeight;
                    // Marker name used to label go points: the header name until the first stop,
                    // then the latest stop's name.
                    String mkname = Dynamicline.MovObsfile.OFileHeader.MarkerName;
                    // Counter behind go-point names; each stop epoch resets it to 0.
                    int index = 0;
                    // Stop index of the previous epoch, or -1 if it was a go epoch. A change from
                    // a stop index to -1 or to another stop index marks the end of a stop period.
                    int preindexObsXX = -1;
                    // Closes a stop: solves its point, adds its period result and clears the stop
                    // accumulators. Called when the next epoch leaves the stop and when the data end.
                    void CloseStop(int stop, StaticSloveFixedResult fixedResult)
                    {
                        // A period result is added even when the inversion fails; it then carries
                        // ResultCk 1 and no coordinates.
                        OnePeriodResult onePdRes = new OnePeriodResult();
                        Matrix dx = new Matrix();
                        try
                        {
                            // dx = N⁻¹·AᵀPL is the correction for this stop's point. The next pass
                            // clones the corrected Parkpos entry, so corrections should shrink
                            // from pass to pass.
                            Matrix invM = ssqMat1.InvertGaussJordan();
                            dx = invM * ssqMat2;
                            Parkpos[stop].x += dx[0, 0];
                            Parkpos[stop].y += dx[1, 0];
                            Parkpos[stop].z += dx[2, 0];

                            // The weighted residual sum vᵀPv is the raw Σp·v² minus bᵀdx. Dividing
                            // by the redundancy countn_Div − 3 gives the unit-weight σ0, and Qx =
                            // N⁻¹·σ0². Example: Σp·v² 0.0030, bᵀdx 0.0010 and 23 rows give
                            // √(0.0020/20) = 0.01, so Qx = N⁻¹·0.0001.
                            pEpoch_Div -= (ssqMat2.Transpose() * dx)[0, 0];
                            pEpoch_Div = Math.Sqrt(pEpoch_Div / (countn_Div - ssqIndex));
                            Qx = invM * pEpoch_Div * pEpoch_Div;

                            // The unweighted counterpart subtracts (AᵀL)ᵀ·dx and divides by the
                            // row count without removing the three parameters. The same amount is
                            // also taken off the pass-wide sump.
                            pEpoch -= (ssqMat3.Transpose() * dx)[0, 0];
                            pEpoch = Math.Sqrt(pEpoch / countn_Div);
                            sump -= (ssqMat3.Transpose() * dx)[0, 0];
                        }
                        catch (Exception)
                        {
                            // When InvertGaussJordan throws, Parkpos, Qx and the residual sums
                            // keep the values they had before the call.
                            onePdRes.ResultCk = 1;
                        }

                        if (onePdRes.ResultCk != 1)
                        {
                            // Example: PhaseStd 0.01, wavelength 0.2 and coefficients (1, 0) give
                            // 0.01·0.2·2·1 = 0.004. With σ0 = 0.003, x2 = 0.000009/0.000016 =
                            // 0.5625.
                            double aprioriRms = Dynamicline.SolveConfig.PhaseStd * wlen_L1L2 * 2 * Math.Sqrt((coefL1 * coefL1 + coefL2 * coefL2));
                            double x2 = pEpoch_Div * pEpoch_Div / (aprioriRms * aprioriRms);
                            // Quality 3 needs both the ratio of the fixed result above MinRatio
                            // and x2 below X2CheckCoef; otherwise quality is 2. The ratio comes
                            // from sresult, so every period in a pass is tested against the same
                            // ratio.
                            if (fixedResult.Ratio > Dynamicline.SolveConfig.MinRatio && x2 < Dynamicline.SolveConfig.X2CheckCoef)
                            {
                                onePdRes.ResultCk = 3;
                            }
                            else
                            {
                                onePdRes.ResultCk = 2;
                            }

                            GeoPosition gpstest = Parkpos[stop].ConvertToGeoPosition();
                            // DxyH = J·Qx·Jᵀ, with J taken from GetXYZToxyHDiffMatrix at the
                            // point's geodetic position, moves the covariance from XYZ into the
                            // local frame. It is written on the shared result, so it ends up
                            // holding the last solved point's covariance.
                            Matrix invA = PositionTransform.GetXYZToxyHDiffMatrix(gpstest);
                            fixedResult.DxyH = invA * Qx * invA.Transpose();

                            onePdRes.StTime = stopAndGolist[stop].starttime;
                            onePdRes.EndTime = stopAndGolist[stop].endtime;
                            onePdRes.PtName = stopAndGolist[stop].markername;
                            onePdRes.SolveMode = SolvModeUsed;
                            onePdRes.Status = 3;
                            // The ushort fields store ratio ×10 and RMS and standard deviations
                            // ×10000, truncated by the cast. Example: ratio 3.47 gives 34, and
                            // pEpoch 0.0123 gives 123.
                            onePdRes.Ratio = (ushort)(fixedResult.Ratio * 10);
                            onePdRes.Rms = (ushort)(pEpoch * 1000 * 10);
                            // Horizontal deviation is the root of the two horizontal variances
                            // added; Math.Abs keeps the root's argument non-negative.
                            onePdRes.Std_Hori = (ushort)(Math.Sqrt(Math.Abs(fixedResult.DxyH[0, 0] + fixedResult.DxyH[1, 1])) * 1000 * 10);
                            onePdRes.Std_Ver = (ushort)(Math.Sqrt(Math.Abs(fixedResult.DxyH[2, 2])) * 1000 * 10);
                            double nx = 0;
                            double ny = 0;
                            double nz = 0;
                            // Projects b, l and h with the project's datum and temp parameters;
                            // the results are stored as float N, E and U.
                            Coord.BLHtoxyh(Dynamicline.ProDoc.ProInfo.myDatumPar,
                                           Dynamicline.ProDoc.ProInfo.myTempPar, gpstest.b, gpstest.l, gpstest.h, ref nx, ref ny, ref nz);
                            onePdRes.b = gpstest.b;
                            onePdRes.l = gpstest.l;
                            onePdRes.h = gpstest.h;
                            onePdRes.N = (float)nx;
                            onePdRes.E = (float)ny;
                            onePdRes.U = (float)nz;
                        }
                        dres.PeriodResults.Add(onePdRes);
                        // The stop accumulators are reset here. When the next epoch starts a new
                        // stop directly, the caller then reloads that epoch's sums into them.
                        ssqMat1 = new Matrix(ssqIndex, ssqIndex);
                        ssqMat2 = new Matrix(ssqIndex, 1);
                        ssqMat3 = new Matrix(ssqIndex, 1);
                        pEpoch = 0;
                        pEpoch_Div = 0;
                        countn_Div = 0;
                    }
                    // Epochs are handled in list order; stop boundaries are detected only by
                    // comparing each epoch with the one before.
                    for (int epochIndex = 0; epochIndex < sdObsList.Count; epochIndex++)
                    {
                        // Per-epoch sums used by the go solve, or to move this epoch's share
                        // between two adjacent stops.
                        sumvP = 0;
                        sumvP_Div = 0;
                        countnReal = 0;

                        SpatialPosition myPosition = null;
                        // A stop epoch starts from the shared point estimate in Parkpos; a go epoch
                        // starts from its own rover estimate. Clone keeps the linearisation point
                        // fixed while Parkpos and RefpositionBUfferList are updated.
                        int inindex = GetStopIndex(sdObsList[epochIndex].EpochTime);
                        if (inindex > -1)
                            myPosition = Parkpos[inindex].Clone();
                        else
                            myPosition = RefpositionBUfferList[epochIndex].Clone();

                        // Stop epochs take the stop's own antenna height and keep it in deltaH for
                        // the go epochs that follow.
                        double curdeltaH = deltaH;
                        if (inindex >= 0)
                        {
                            curdeltaH = stopAndGolist[inindex].deltaH;
                            deltaH = curdeltaH;
                            mkname = stopAndGolist[inindex].markername;
                            index = 0;
                        }

                        // Normal equations for this epoch alone: the first block, plus the L2
                        // block in L1L2 mode.
                        Matrix ssqTemp1 = new Matrix(ssqIndex, ssqIndex);
                        Matrix ssqTemp2 = new Matrix(ssqIndex, 1);
                        Matrix ssqTemp3 = new Matrix(ssqIndex, 1);

                        // The first period whose StartIndex..EndIndex contains the epoch supplies
                        // the reference satellites.
                        int refIndex = -1;
                        for (int i = 0; i < StaticSolvePeriodList.Count; i++)
                        {
                            if (epochIndex >= StaticSolvePeriodList[i].StartIndex && epochIndex <= StaticSolvePeriodList[i].EndIndex)
                            {
                                refIndex = i;
                                break;
                            }
                        }

                        // A skipped epoch adds no residuals. preindexObsXX is assigned only at the
                        // end of the loop body, so a skipped epoch neither ends nor starts a stop.
                        if (refIndex == -1) continue;
                        // A period with no reference satellite in any branch is skipped the same
                        // way.
                        if (StaticSolvePeriodList[refIndex].RefSate == -1 && StaticSolvePeriodList[refIndex].RefSateGlo == -1 && StaticSolvePeriodList[refIndex].RefSateCmp == -1) continue;

                        // References are copied into outer variables and stay there after the
                        // loop; the epoch comparisons below read them directly.
                        refSate = StaticSolvePeriodList[refIndex].RefSate;
                        refSateGlo = StaticSolvePeriodList[refIndex].RefSateGlo;
                        refSateCmp = StaticSolvePeriodList[refIndex].RefSateCmp;

                        //  方向余弦
                        double[] referenceGpsMod1SDF = new double[3];
                        double referenceGpsMod1 = 0;
                        double[] referenceGloMod1SDF = new double[3];
                        double referenceGloMod1 = 0;
                        double[] referenceGloMod2SDF = new double[3];
                        double referenceGloMod2 = 0;
                        // A flag is true only when its reference is in prnForSolve at this epoch;
                        // without it, every satellite of that branch is dropped from this epoch.
                        bool haveGpsRef = false;
                        bool haveGloRef1 = false;
                        bool haveGloRef2 = false;

                        double[] mod1SDF = new double[3];
                        double mod1 = 0;
                        double thisresidual = 0;
                        double wlengthRef = 0;

                        double thisGpsMod1 = 0;
                        double thisGloMod1 = 0;
                        double thisGloMod2 = 0;

                        // The reference's GetZpdInit term is subtracted from its modelled value,
                        // exactly as each satellite's term is subtracted below.
                        if (sdObsList[epochIndex].prnForSolve.Contains(refSate))
                        {
                            sdObsList[epochIndex].GetPhaseModSdf(ioef_L1L2, refSate, myApproximatePosition, myPosition, out referenceGpsMod1SDF, out referenceGpsMod1); //  求参考卫星距离方向余弦矩阵
                            thisGpsMod1 = GetZpdInit(coefL1, coefL2, 0.19029367279836487, 0.24421021342456825, sdObsList[epochIndex].AEle[refSate], sdObsList[epochIndex].BEle[refSate], curdeltaH);
                            referenceGpsMod1 -= thisGpsMod1;
                            haveGpsRef = true;
                        }

                        if (sdObsList[epochIndex].prnForSolve.Contains(refSateGlo))
                        {
                            // The reference's two frequencies come from its channel. In Lc mode
                            // the _Ln pair becomes c1 = f1²/(f1²−f2²) and c2 = −f1·f2/(f1²−f2²).
                            // GetZpdInit receives 2.99792458e8 divided by each frequency, and
                            // wlengthRef keeps the reference's own combined wavelength.
                            double nlglo1 = GPSData.Constant.GetGloL1Fre(sdObsList[epochIndex].channel[refSateGlo]);
                            double nlglo2 = GPSData.Constant.GetGloL2Fre(sdObsList[epochIndex].channel[refSateGlo]);
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                coefL1_Ln = nlglo1 * nlglo1 / (nlglo1 * nlglo1 - nlglo2 * nlglo2);
                                coefL2_Ln = -nlglo1 * nlglo2 / (nlglo1 * nlglo1 - nlglo2 * nlglo2);
                            }
                            ioefRef = StaticSloveAd.GetCombinedIoef(coefL1_Ln, coefL2_Ln, nlglo1, nlglo2);
                            sdObsList[epochIndex].GetPhaseModSdf(ioefRef, refSateGlo, myApproximatePosition, myPosition, out referenceGloMod1SDF, out referenceGloMod1);
                            thisGloMod1 = GetZpdInit(coefL1_Ln, coefL2_Ln, 2.99792458e8 / nlglo1,
                                                                       2.99792458e8 / nlglo2,
                                                                       sdObsList[epochIndex].AEle[refSateGlo],
                                                                       sdObsList[epochIndex].BEle[refSateGlo], curdeltaH);
                            referenceGloMod1 -= thisGloMod1;
                            wlengthRef = StaticSloveAd.GetCombinedWavelength(coefL1_Ln, coefL2_Ln, nlglo1, nlglo2);
                            haveGloRef1 = true;
                        }

                        // This branch uses the _Lc pair and ioefCmp, both set before the pass
                        // loop.
                        if (sdObsList[epochIndex].prnForSolve.Contains(refSateCmp))
                        {
                            sdObsList[epochIndex].GetPhaseModSdf(ioefCmp, refSateCmp, myApproximatePosition, myPosition,
                                                                  out referenceGloMod2SDF, out referenceGloMod2);
                            thisGloMod2 = GetZpdInit(coefL1_Lc, coefL2_Lc, 0.19203948631027648, 0.2483493695843067,
                                                          sdObsList[epochIndex].AEle[refSateCmp],
                                                          sdObsList[epochIndex].BEle[refSateCmp], curdeltaH);
                            referenceGloMod2 -= thisGloMod2;
                            haveGloRef2 = true;
                        }

                        // With no usable reference in any branch, the epoch is skipped as at the
                        // period test.
                        if (haveGpsRef == false && haveGloRef1 == false && haveGloRef2 == false) continue;
                        // Sorted by PRN, so row i of the matrices belongs to the i-th smallest
                        // PRN. Each value holds indices into sresult.AmFixedList, into
                        // lwresult.AmFixedList (Lc mode only, otherwise -1) and into
                        // mTotProResultList. Add throws if prnForSolve holds a PRN twice.
                        SortedList<int, int[]> posDic = new SortedList<int, int[]>();
                        for (int satIndex = 0; satIndex < sdObsList[epochIndex].prnForSolve.Count; satIndex++)
                        {
                            int prnF = sdObsList[epochIndex].prnForSolve[satIndex];
                            if (prnF == refSate || prnF == refSateGlo || prnF == refSateCmp) continue;
                            int amposL1 = -1, amposL1L2 = -1, amposRef = -1;
                            // Takes the first ambiguity with this PRN whose StartIndex..EndIndex
                            // contains the epoch; later overlapping entries are not used.
                            for (int i = 0; i < sresult.AmFixedList.Count; i++)
                                if (sresult.AmFixedList[i].Prn == prnF && epochIndex >= sresult.AmFixedList[i].StartIndex && epochIndex <= sresult.AmFixedList[i].EndIndex)
                                {
                                    amposL1 = i; break;
                                }

                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                amposL1L2 = -1;
                                for (int i = 0; i < lwresult.AmFixedList.Count; i++)
                                    if (lwresult.AmFixedList[i].Prn == prnF && epochIndex >= lwresult.AmFixedList[i].StartIndex && epochIndex <= lwresult.AmFixedList[i].EndIndex)
                                    {
                                        amposL1L2 = i; break;
                                    }
                            }

                            // Searched in every mode, but only the 36–66 branch reads the entry.
                            for (int i = 0; i < mTotProResultList.Count; i++)
                            {
                                if (prnF == mTotProResultList[i].Prn && epochIndex >= mTotProResultList[i].StartIndex && epochIndex <= mTotProResultList[i].EndIndex)
                                {
                                    amposRef = i; break;
                                }
                            }

                            // A satellite with no ambiguity covering this epoch gives no equation.
                            if (amposL1 == -1)
                                continue;

                            if (SolvModeUsed == StaticSloveMode.Lc && amposL1L2 == -1)
                                continue;

                            // The PRN range 36–66 is the GLONASS branch. Those satellites need a
                            // mTotProResultList entry for the term that corrects the differing wavelengths
                            // of satellite and reference.
                            if (amposRef == -1 &&
                                (prnF > 35 && prnF < 67))
                                continue;
                            posDic.Add(prnF, new int[] { amposL1, amposL1L2, amposRef });
                        }

                        // Sized for every posDic satellite. A row is filled only when its
                        // satellite passes its branch test and gets a non-zero weight.
                        Matrix matA = new Matrix(posDic.Keys.Count, ssqIndex);
                        Matrix matL = new Matrix(posDic.Keys.Count, 1);
                        Matrix matP = new Matrix(posDic.Keys.Count, posDic.Keys.Count);

                        double[] diffSDF = new double[3];

                        // Branches by PRN: below 35 with haveGpsRef, 36–66 with haveGloRef1, above
                        // 67 with haveGloRef2. PRN 35, PRN 67 and satellites whose branch
                        // reference is absent reach the final continue.
                        for (int i = 0; i < posDic.Keys.Count; i++)
                        {
                            int tempprn = posDic.Keys[i];
                            if (tempprn < 35 && haveGpsRef)
                            {
                                sdObsList[epochIndex].GetPhaseModSdf(ioef_L1L2, tempprn, myApproximatePosition, myPosition, out mod1SDF, out mod1);
                                thisGpsMod1 = GetZpdInit(coefL1, coefL2, 0.19029367279836487, 0.24421021342456825,
                                                             sdObsList[epochIndex].AEle[tempprn],
                                                             sdObsList[epochIndex].BEle[tempprn], curdeltaH);
                                mod1 -= thisGpsMod1;
                                // The design row is the satellite's SDF vector minus the
                                // reference's; its three columns match the x, y and z corrections
                                // applied to the positions.
                                diffSDF[0] = mod1SDF[0] - referenceGpsMod1SDF[0];
                                diffSDF[1] = mod1SDF[1] - referenceGpsMod1SDF[1];
                                diffSDF[2] = mod1SDF[2] - referenceGpsMod1SDF[2];

                                // Residual = (λ·(c1·φ1 + c2·φ2) − model) for the satellite minus
                                // the same for the reference. The fixed ambiguity times λ is then
                                // removed.
                                thisresidual = wlen_L1L2 * (coefL1 * sdObsList[epochIndex].L1[tempprn] + coefL2 * sdObsList[epochIndex].L2[tempprn])
                                    - mod1
                                    - (wlen_L1L2 * (coefL1 * sdObsList[epochIndex].L1[refSate] + coefL2 * sdObsList[epochIndex].L2[refSate]) - referenceGpsMod1);

                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    // f1 and f2 persist across satellites and epochs and the 36–66
                                    // branch overwrites them, so this branch's pair is set again
                                    // here.
                                    f1 = 0.5620437956204379; f2 = 1.983683984542722;
                                    // In Lc mode the ambiguity term is (f1·N from sresult + f2·N
                                    // from the Lw result)·λ.
                                    thisresidual -= (f1 * sresult.AmFixedList[posDic[tempprn][0]].NCombinCalued
                                                    + f2 * lwresult.AmFixedList[posDic[tempprn][1]].NCombinCalued) * wlen_L1L2;
                                }
                                else
                                {
                                    thisresidual -= sresult.AmFixedList[posDic[tempprn][0]].NCombinCalued * wlen_L1L2;
                                }
                            }
                            else if (tempprn > 35 && tempprn < 67 && haveGloRef1)
                            {
                                // Frequencies come from this satellite's channel. In Lc mode the
                                // _Ln pair is recomputed from them, replacing the pair set for the
                                // reference.
                                double nlglo1 = GPSData.Constant.GetGloL1Fre(sdObsList[epochIndex].channel[tempprn]);
                                double nlglo2 = GPSData.Constant.GetGloL2Fre(sdObsList[epochIndex].channel[tempprn]);
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    coefL1_Ln = nlglo1 * nlglo1 / (nlglo1 * nlglo1 - nlglo2 * nlglo2);
                                    coefL2_Ln = -nlglo1 * nlglo2 / (nlglo1 * nlglo1 - nlglo2 * nlglo2);
                                }
                                wlenGlo = StaticSloveAd.GetCombinedWavelength(coefL1_Ln, coefL2_Ln, nlglo1, nlglo2);
                                ioefRef = StaticSloveAd.GetCombinedIoef(coefL1_Ln, coefL2_Ln, nlglo1, nlglo2);
                                sdObsList[epochIndex].GetPhaseModSdf(ioefRef, tempprn, myApproximatePosition, myPosition, out mod1SDF, out mod1);

                                thisGloMod1 = GetZpdInit(coefL1_Ln, coefL2_Ln, 2.99792458e8 / nlglo1,
                                                          2.99792458e8 / nlglo2,
                                                          sdObsList[epochIndex].AEle[tempprn],
                                                          sdObsList[epochIndex].BEle[tempprn], curdeltaH);
                                mod1 -= thisGloMod1;
                                diffSDF[0] = mod1SDF[0] - referenceGloMod1SDF[0];
                                diffSDF[1] = mod1SDF[1] - referenceGloMod1SDF[1];
                                diffSDF[2] = mod1SDF[2] - referenceGloMod1SDF[2];
                                // The last term multiplies (wlenGlo − wlengthRef) by the
                                // coefficient-weighted RefSdAM1 and RefSdAM2 of the
                                // mTotProResultList entry; it is zero when both wavelengths match.
                                thisresidual = wlenGlo * (coefL1_Ln * sdObsList[epochIndex].L1[tempprn] + coefL2_Ln * sdObsList[epochIndex].L2[tempprn])
                                    - mod1
                                    - (wlengthRef * (coefL1_Ln * sdObsList[epochIndex].L1[refSateGlo] + coefL2_Ln * sdObsList[epochIndex].L2[refSateGlo]) - referenceGloMod1)
                                    - (wlenGlo - wlengthRef) * (coefL1_Ln * mTotProResultList[posDic[tempprn][2]].RefSdAM1 + coefL2_Ln * mTotProResultList[posDic[tempprn][2]].RefSdAM2);

                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    // Lc weights from this satellite's frequencies fa and fb: f1 =
                                    // fa/(fa+fb) and f2 = fa·fb/(fa²−fb²).
                                    f1 = nlglo1 / (nlglo1 + nlglo2); f2 = nlglo1 * nlglo2 / (nlglo1 * nlglo1 - nlglo2 * nlglo2);
                                    thisresidual -= (f1 * sresult.AmFixedList[posDic[tempprn][0]].NCombinCalued
                                        + f2 * lwresult.AmFixedList[posDic[tempprn][1]].NCombinCalued) * wlenGlo;
                                }
                                else
                                {
                                    thisresidual -= sresult.AmFixedList[posDic[tempprn][0]].NCombinCalued * wlenGlo;
                                }
                            }
                            else if (tempprn > 67 && haveGloRef2)     //  北斗卫星处理
                            {
                                // Uses wlenCmp, ioefCmp and the _Lc pair, all set before the pass
                                // loop.
                                sdObsList[epochIndex].GetPhaseModSdf(ioefCmp, tempprn, myApproximatePosition, myPosition, out mod1SDF, out mod1);
                                thisGloMod2 = GetZpdInit(coefL1_Lc, coefL2_Lc, 0.19203948631027648, 0.2483493695843067,
                                                             sdObsList[epochIndex].AEle[tempprn],
                                                             sdObsList[epochIndex].BEle[tempprn], curdeltaH);
                                mod1 -= thisGloMod2;
                                diffSDF[0] = mod1SDF[0] - referenceGloMod2SDF[0];
                                diffSDF[1] = mod1SDF[1] - referenceGloMod2SDF[1];
                                diffSDF[2] = mod1SDF[2] - referenceGloMod2SDF[2];

                                thisresidual = wlenCmp * (coefL1_Lc * sdObsList[epochIndex].L1[tempprn] + coefL2_Lc * sdObsList[epochIndex].L2[tempprn])
                                    - mod1
                                    - (wlenCmp * (coefL1_Lc * sdObsList[epochIndex].L1[refSateCmp] + coefL2_Lc * sdObsList[epochIndex].L2[refSateCmp]) - referenceGloMod2);

                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    f1 = 0.5639320029563932; f2 = 1.9232363106605321;     //  无电离层组合：GPS和北斗波长不一样
                                    thisresidual -= (f1 * sresult.AmFixedList[posDic[tempprn][0]].NCombinCalued
                                                    + f2 * lwresult.AmFixedList[posDic[tempprn][1]].NCombinCalued) * wlenCmp;
                                }
                                else
                                {
                                    thisresidual -= sresult.AmFixedList[posDic[tempprn][0]].NCombinCalued * wlenCmp;
                                }
                            }
                            else
                            {
                                continue;
                            }
                            // The residual is divided by estimate, and CalPxishu_Yang turns it,
                            // with 3 and GrossErrorTolerance, into a diagonal weight; P has no
                            // off-diagonal terms.
                            double temprate = (thisresidual) / (estimate);

                            double k = Dynamicline.SolveConfig.GrossErrorTolerance;
                            matP[i, i] = 1 * Constant.CalPxishu_Yang(temprate, 3, k);

                            if (matP[i, i] == 0)   //  当gama为0时式1根本就不存在
                            {
                                // A zero weight leaves the row out of every sum and matrix; the
                                // rejection is counted only in stop epochs.
                                if (inindex > -1)
                                {
                                    sresult.AmFixedList[posDic[tempprn][0]].DeletedCombinObsNum++;
                                }
                            }
                            else
                            {
                                // Raw squares feed sump and sumvP; weighted squares feed
                                // sumvP_Div. Stop epochs also add to the stop's own sums.
                                sump += thisresidual * thisresidual;
                                sumvP += thisresidual * thisresidual;
                                sumvP_Div += thisresidual * matP[i, i] * thisresidual;
                                countn++;
                                countnReal++;
                                if (inindex > -1)
                                {
                                    pEpoch += thisresidual * thisresidual;
                                    pEpoch_Div += thisresidual * matP[i, i] * thisresidual;
                                    countn_Div++;
                                }

                                matA[i, 0] = diffSDF[0];
                                matA[i, 1] = diffSDF[1];
                                matA[i, 2] = diffSDF[2];
                                matL[i, 0] = thisresidual;

                                //  解出的残差保留在这里
                                sresult.AmFixedList[posDic[tempprn][0]].RelatedCombinObsNum++;
                                // CombinRms holds a sum of squares until the end of the pass turns
                                // it into an RMS.
                                sresult.AmFixedList[posDic[tempprn][0]].CombinRms += thisresidual * thisresidual;
                                // Residuals are recorded with type 0 for the first block and type
                                // 1 for the L2 block.
                                sresult.Reslist.AddResidual(0, tempprn, sdObsList[epochIndex].EpochTime, thisresidual);
                            }
                        }
                        // N = AᵀPA and b = AᵀPL for the first block.
                        ssqTemp1 = matA.Transpose() * matP * matA;
                        ssqTemp2 = matA.Transpose() * matP * matL;
                        // The unweighted AᵀL is used only to correct the unweighted RMS sums after
                        // a solve.
                        ssqTemp3 = (matA.Transpose() * matL);

                        //  L1L2模式下加入L2观测方程
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            // L2 block: flags are reset and the references are modelled again with
                            // (0, 1) coefficients. The posDic satellites and their ambiguity
                            // indices are reused, with N2Calued as the ambiguity.
                            haveGpsRef = false;
                            haveGloRef1 = false;
                            haveGloRef2 = false;
                            if (sdObsList[epochIndex].prnForSolve.Contains(refSate))
                            {
                                // The refSate branch passes this fixed constant to GetPhaseModSdf
                                // instead of a computed ioef; its satellites below use the same
                                // value.
                                double nlglo = 1.6469444444444445;
                                sdObsList[epochIndex].GetPhaseModSdf(nlglo, refSate, myApproximatePosition, myPosition, out referenceGpsMod1SDF, out referenceGpsMod1);
                                thisGpsMod1 = GetZpdInit(0, 1, 0.19029367279836487, 0.24421021342456825, sdObsList[epochIndex].AEle[refSate], sdObsList[epochIndex].BEle[refSate], curdeltaH);
                                referenceGpsMod1 -= thisGpsMod1;
                                haveGpsRef = true;
                            }

                            if (sdObsList[epochIndex].prnForSolve.Contains(refSateGlo))
                            {
                                double nlglo1 = GPSData.Constant.GetGloL1Fre(sdObsList[epochIndex].channel[refSateGlo]);
                                double nlglo2 = GPSData.Constant.GetGloL2Fre(sdObsList[epochIndex].channel[refSateGlo]);
                                double ioefL2 = StaticSloveAd.GetCombinedIoef(0, 1, nlglo1, nlglo2);
                                sdObsList[epochIndex].GetPhaseModSdf(ioefL2, refSateGlo, myApproximatePosition, myPosition, out referenceGloMod1SDF, out referenceGloMod1);
                                thisGloMod1 = GetZpdInit(0, 1, 2.99792458e8 / nlglo1,
                                                                           2.99792458e8 / nlglo2,
                                                                           sdObsList[epochIndex].AEle[refSateGlo],
                                                                           sdObsList[epochIndex].BEle[refSateGlo], curdeltaH);
                                referenceGloMod1 -= thisGloMod1;
                                wlengthRef = StaticSloveAd.GetCombinedWavelength(0, 1, nlglo1, nlglo2);
                                haveGloRef1 = true;
                            }

                            if (sdObsList[epochIndex].prnForSolve.Contains(refSateCmp))
                            {
                                double nlc = 1.7032461936225223;
                                sdObsList[epochIndex].GetPhaseModSdf(nlc, refSateCmp, myApproximatePosition, myPosition,
                                                                      out referenceGloMod2SDF, out referenceGloMod2);
                                thisGloMod2 = GetZpdInit(0, 1, 0.19203948631027648, 0.2483493695843067,
                                                              sdObsList[epochIndex].AEle[refSateCmp],
                                                              sdObsList[epochIndex].BEle[refSateCmp], curdeltaH);
                                referenceGloMod2 -= thisGloMod2;
                                haveGloRef2 = true;
                            }

                            // Skipping here also drops the first block of this epoch, which has
                            // not been added to any accumulator yet, and leaves preindexObsXX
                            // unchanged.
                            if (haveGpsRef == false && haveGloRef1 == false && haveGloRef2 == false) continue;
                            // New matrices for the L2 rows, sized like the first block.
                            matA = new Matrix(posDic.Keys.Count, ssqIndex);
                            matL = new Matrix(posDic.Keys.Count, 1);
                            matP = new Matrix(posDic.Keys.Count, posDic.Keys.Count);

                            for (int i = 0; i < posDic.Keys.Count; i++)
                            {
                                int tempprn = posDic.Keys[i];
                                if (tempprn < 35 && haveGpsRef)
                                {
                                    double nl = 1.6469444444444445;
                                    double ionef = 0.24421021342456825;

                                    sdObsList[epochIndex].GetPhaseModSdf(nl, tempprn, myApproximatePosition, myPosition, out mod1SDF, out mod1);
                                    thisGpsMod1 = GetZpdInit(0, 1, 0.19029367279836487, 0.24421021342456825, sdObsList[epochIndex].AEle[tempprn], sdObsList[epochIndex].BEle[tempprn], curdeltaH);
                                    mod1 -= thisGpsMod1;
                                    diffSDF[0] = mod1SDF[0] - referenceGpsMod1SDF[0];
                                    diffSDF[1] = mod1SDF[1] - referenceGpsMod1SDF[1];
                                    diffSDF[2] = mod1SDF[2] - referenceGpsMod1SDF[2];

                                    // The constant also passed as the second value to GetZpdInit
                                    // scales the L2 phase and the ambiguity; the zero-coefficient
                                    // L1 terms add nothing.
                                    thisresidual = ionef * (0 * sdObsList[epochIndex].L1[tempprn] + 1 * sdObsList[epochIndex].L2[tempprn])
                                        - mod1
                                        - (ionef * (0 * sdObsList[epochIndex].L1[refSate] + 1 * sdObsList[epochIndex].L2[refSate])
                                        - referenceGpsMod1);
                                    thisresidual -= sresult.AmFixedList[posDic[tempprn][0]].N2Calued * ionef;
                                }
                                else if (tempprn > 35 && tempprn < 67 && haveGloRef1)
                                {
                                    double nlglo1 = GPSData.Constant.GetGloL1Fre(sdObsList[epochIndex].channel[tempprn]);
                                    double nlglo2 = GPSData.Constant.GetGloL2Fre(sdObsList[epochIndex].channel[tempprn]);
                                    double ioefL2 = StaticSloveAd.GetCombinedIoef(0, 1, nlglo1, nlglo2);
                                    double nl = StaticSloveAd.GetCombinedWavelength(0, 1, nlglo1, nlglo2);
                                    sdObsList[epochIndex].GetPhaseModSdf(ioefL2, tempprn, myApproximatePosition, myPosition, out mod1SDF, out mod1);

                                    double mod2 = GetZpdInit(0, 1, 2.99792458e8 / nlglo1,
                                                                       2.99792458e8 / nlglo2,
                                                                      sdObsList[epochIndex].AEle[tempprn],
                                                                      sdObsList[epochIndex].BEle[tempprn], curdeltaH);
                                    mod1 -= mod2;
                                    diffSDF[0] = mod1SDF[0] - referenceGloMod1SDF[0];
                                    diffSDF[1] = mod1SDF[1] - referenceGloMod1SDF[1];
                                    diffSDF[2] = mod1SDF[2] - referenceGloMod1SDF[2];
                                    // Same structure as the first block, with the RefSdAM2 entry
                                    // only, because the L1 coefficient is 0.
                                    thisresidual = nl * (0 * sdObsList[epochIndex].L1[tempprn] + 1 * sdObsList[epochIndex].L2[tempprn])
                                        - mod1
                                        - (wlengthRef * (0 * sdObsList[epochIndex].L1[refSateGlo] + 1 * sdObsList[epochIndex].L2[refSateGlo]) - referenceGloMod1)
                                        - (nl - wlengthRef) * (0 * mTotProResultList[posDic[tempprn][2]].RefSdAM1 + 1 * mTotProResultList[posDic[tempprn][2]].RefSdAM2);
                                    thisresidual -= sresult.AmFixedList[posDic[tempprn][0]].N2Calued * nl;
                                }
                                else if (tempprn > 67 && haveGloRef2)     //  北斗卫星处理
                                {
                                    double nlc = 1.7032461936225223;
                                    double ionef = 0.2483493695843067;
                                    sdObsList[epochIndex].GetPhaseModSdf(nlc, tempprn, myApproximatePosition, myPosition, out mod1SDF, out mod1);
                                    thisGloMod2 = GetZpdInit(0, 1, 0.19203948631027648, 0.2483493695843067,
                                                                 sdObsList[epochIndex].AEle[tempprn],
                                                                 sdObsList[epochIndex].BEle[tempprn], curdeltaH);
                                    mod1 -= thisGloMod2;
                                    diffSDF[0] = mod1SDF[0] - referenceGloMod2SDF[0];
                                    diffSDF[1] = mod1SDF[1] - referenceGloMod2SDF[1];
                                    diffSDF[2] = mod1SDF[2] - referenceGloMod2SDF[2];

                                    thisresidual = ionef * (0 * sdObsList[epochIndex].L1[tempprn] + 1 * sdObsList[epochIndex].L2[tempprn])
                                        - mod1
                                        - (ionef * (0 * sdObsList[epochIndex].L1[refSateCmp] + 1 * sdObsList[epochIndex].L2[refSateCmp]) - referenceGloMod2);
                                    thisresidual -= sresult.AmFixedList[posDic[tempprn][0]].N2Calued * ionef;
                                }
                                else
                                {
                                    continue;
                                }
                                // Weighted the same way as the first block, with the same
                                // estimate.
                                double temprate = (thisresidual) / (estimate);

                                double k = Dynamicline.SolveConfig.GrossErrorTolerance;
                                matP[i, i] = 1 * Constant.CalPxishu_Yang(temprate, 3, k);
                                // Writes every down-weighted L2 residual to the trace output.
                                if (matP[i, i] < 1)
                                {
                                    System.Diagnostics.Trace.WriteLine("Prn  " + tempprn + " dDI / Rmsold= " + thisresidual.ToString("0.00000 ") + estimate.ToString("0.00000 ") + matP[i, i].ToString("0.00000 "));
                                }
                                // A zero weight is counted in DeletedL2ObsNum, in stop epochs
                                // only.
                                if (matP[i, i] == 0)
                                {
                                    if (inindex > -1)
                                    {
                                        sresult.AmFixedList[posDic[tempprn][0]].DeletedL2ObsNum++;
                                    }
                                }
                                else
                                {
                                    // Both blocks feed the same pass, epoch and stop sums, so the
                                    // redundancy counts cover both.
                                    sump += thisresidual * thisresidual;
                                    sumvP += thisresidual * thisresidual;
                                    sumvP_Div += thisresidual * matP[i, i] * thisresidual;
                                    countn++;
                                    countnReal++;
                                    if (inindex > -1)
                                    {
                                        pEpoch += thisresidual * thisresidual;
                                        pEpoch_Div += thisresidual * matP[i, i] * thisresidual;
                                        countn_Div++;
                                    }

                                    matA[i, 0] = diffSDF[0];
                                    matA[i, 1] = diffSDF[1];
                                    matA[i, 2] = diffSDF[2];
                                    matL[i, 0] = thisresidual;

                                    sresult.AmFixedList[posDic[tempprn][0]].RelatedL2ObsNum++;
                                    sresult.AmFixedList[posDic[tempprn][0]].L2Rms += thisresidual * thisresidual;
                                    sresult.Reslist.AddResidual(1, tempprn, sdObsList[epochIndex].EpochTime, thisresidual);
                                }
                            }
                            // The L2 normal equations are added to the epoch's, so both the go
                            // solve and the stop accumulation use both blocks.
                            ssqTemp1 += matA.Transpose() * matP * matA;
                            ssqTemp2 += matA.Transpose() * matP * matL;
                            ssqTemp3 += (matA.Transpose() * matL);
                        }

                        // A go epoch or a different stop ends any stop period in progress, so
                        // that period is solved before this epoch.
                        {
                            //  STOP STOP STOP 
                            if (preindexObsXX > -1 && preindexObsXX != inindex)
                            {
                                // On a change straight to another stop this epoch's residuals are
                                // already in the stop sums; they belong to the new stop.
                                if (inindex > -1)
                                {
                                    // Example: stop 2 follows stop 1 directly and this epoch added
                                    // 0.0004 over 6 rows to pEpoch. That share is removed before
                                    // stop 1 is closed and becomes stop 2's starting sums. ssqTemp
                                    // is not yet in ssqMat, so the matrices need no change.
                                    pEpoch -= sumvP;
                                    pEpoch_Div -= sumvP_Div;
                                    countn_Div -= countnReal;
                                }
                                // CloseStop reads and resets the captured accumulators, so it must
                                // run before this epoch's share is reloaded.
                                CloseStop(preindexObsXX, sresult);
                                if (inindex > -1)
                                {
                                    pEpoch = sumvP;
                                    pEpoch_Div = sumvP_Div;
                                    countn_Div = countnReal;
                                }
                            }
                        }
                        // A go epoch is solved from its own normal equations right away.
                        if (inindex < 0)
                        {
                            //  GO GO GO GO GO
                            OneRTKResult rtkRes = new OneRTKResult();
                            Matrix invN = null;
                            try
                            {
                                // The correction goes into this epoch's buffered position, which
                                // the next pass clones as its linearisation point.
                                invN = ssqTemp1.InvertGaussJordan();
                                Matrix dxGo = invN * ssqTemp2;
                                RefpositionBUfferList[epochIndex].x += dxGo[0, 0];
                                RefpositionBUfferList[epochIndex].y += dxGo[1, 0];
                                RefpositionBUfferList[epochIndex].z += dxGo[2, 0];

                                // σ0 uses the redundancy countnReal − 3, where countnReal counts
                                // the accepted rows of both blocks.
                                sumvP_Div -= (ssqTemp2.Transpose() * dxGo)[0, 0];
                                sumvP_Div = Math.Sqrt(sumvP_Div / (countnReal - ssqIndex));
                                Qx = invN * sumvP_Div * sumvP_Div;

                                // Unweighted epoch RMS; the same correction is taken off the
                                // pass-wide sump.
                                sumvP -= (ssqTemp3.Transpose() * dxGo)[0, 0];
                                sumvP = Math.Sqrt(sumvP / countnReal);
                                sump -= (ssqTemp3.Transpose() * dxGo)[0, 0];
                            }
                            catch (Exception)
                            {
                                // On failure the buffered position and Qx keep their values, and
                                // the result still goes into GoResults.
                                rtkRes.ResultCk = 1;
                            }

                            if (rtkRes.ResultCk != 1)
                            {
                                double aprioriRms = Dynamicline.SolveConfig.PhaseStd * wlen_L1L2 * 2 * Math.Sqrt((coefL1 * coefL1 + coefL2 * coefL2));
                                double x2 = sumvP_Div * sumvP_Div / (aprioriRms * aprioriRms);
                                // Go results are graded by x2 alone; the ratio is not tested here.
                                if (x2 < Dynamicline.SolveConfig.X2CheckCoef)
                                {
                                    rtkRes.ResultCk = 3;
                                }
                                else
                                {
                                    rtkRes.ResultCk = 2;
                                }

                                // DxyH is overwritten for every go epoch, as it is for every stop.
                                GeoPosition gpos = RefpositionBUfferList[epochIndex].ConvertToGeoPosition();
                                Matrix invA = PositionTransform.GetXYZToxyHDiffMatrix(gpos);
                                sresult.DxyH = invA * Qx * invA.Transpose();

                                rtkRes.Gt = sdObsList[epochIndex].EpochTime.Clone();
                                // Example: stop marker P7 followed by three go epochs gives P7_1,
                                // P7_2 and P7_3; the next stop epoch sets the counter back to 0.
                                index++;
                                rtkRes.PtName = mkname + "_" + index.ToString();
                                rtkRes.SolveMode = SolvModeUsed;
                                rtkRes.Status = 3;
                                // Counts every posDic satellite, including rows rejected by a zero
                                // weight.
                                rtkRes.SateNum = (byte)posDic.Keys.Count;
                                // Square root of the trace of the inverted weighted normal matrix,
                                // ×10.
                                rtkRes.Dop = (ushort)(Math.Sqrt(invN[0, 0] + invN[1, 1] + invN[2, 2]) * 10);
                                rtkRes.Ratio = (ushort)(sresult.Ratio * 10);
                                rtkRes.Rms = (ushort)(sumvP * 1000 * 10);
                                rtkRes.Std_Hori = (ushort)(Math.Sqrt(Math.Abs(sresult.DxyH[0, 0] + sresult.DxyH[1, 1])) * 1000 * 10);
                                rtkRes.Std_Ver = (ushort)(Math.Sqrt(Math.Abs(sresult.DxyH[2, 2])) * 1000 * 10);
                                double nx = 0;
                                double ny = 0;
                                double nz = 0;
                                Coord.BLHtoxyh(Dynamicline.ProDoc.ProInfo.myDatumPar,
                                               Dynamicline.ProDoc.ProInfo.myTempPar, gpos.b, gpos.l, gpos.h, ref nx, ref ny, ref nz);
                                rtkRes.b = gpos.b;
                                rtkRes.l = gpos.l;
                                rtkRes.h = gpos.h;
                                rtkRes.N = (float)nx;
                                rtkRes.E = (float)ny;
                                rtkRes.U = (float)nz;
                            }
                            dres.GoResults.Add(rtkRes);
                        }
                        else
                        {
                            // A stop epoch only accumulates; its point is solved when the stop
                            // ends, or after the loop when the data end inside it.
                            ssqMat1 += ssqTemp1;
                            ssqMat2 += ssqTemp2;
                            ssqMat3 += ssqTemp3;
                        }
                        // Recorded only for epochs that reach this line, which is how stop
                        // boundaries are detected.
                        preindexObsXX = inindex;
                    }
                    // A stop still open when the data end is solved here, as a stop is above.
                    if (preindexObsXX > -1)
                    {
                        // Without this step the last stop's point would not be solved.
                        CloseStop(preindexObsXX, sresult);
                    }

                    // Overall RMS of the pass. Example: with estimate 35 and sump 0.012 the test
                    // fails, so the next pass divides residuals by 0.012; the passes stop once two
                    // RMS values differ by less than 0.0005.
                    sump = Math.Sqrt(sump / countn);
                    if (Math.Abs(sump - estimate) < 0.0005)
                        break;
                    estimate = sump;

                    for (index = sresult.AmFixedList.Count - 1; index >= 0; index--)
                    {
                        if (sresult.AmFixedList[index].RelatedCombinObsNum > 0)
                            sresult.AmFixedList[index].CombinRms = Math.Sqrt(sresult.AmFixedList[index].CombinRms / sresult.AmFixedList[index].RelatedCombinObsNum);
                        else
                            sresult.AmFixedList[index].CombinRms = -99.99;
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            if (sresult.AmFixedList[index].RelatedL2ObsNum > 0)
                                sresult.AmFixedList[index].L2Rms = Math.Sqrt(sresult.AmFixedList[index].L2Rms / sresult.AmFixedList[index].RelatedL2ObsNum);
                            else
                                sresult.AmFixedList[index].L2Rms = -99.99;
                        }
                    }
                }
                // The fixed result is appended to the mStaticResultManage results. The dynamic result list is
                // replaced so it holds only this solve's output.
                mStaticResultManage.StaticResultList.Add(sresult);
                // A new list replaces any earlier dynamic results, so it holds only this solve's
                // output.
                Dynamicline.SolveResultManage.DynamicResultList = new List<DynamicSloveBaseResult>();
                // The dynamic result shares the last pass's residual list object with sresult.
                dres.Reslist = sresult.Reslist;
                Dynamicline.SolveResultManage.DynamicResultList.Add(dres);
                return true;
            }
            // A result whose mode differs from SolvModeUsed is left untouched.
            return false;
        }
    }
}
