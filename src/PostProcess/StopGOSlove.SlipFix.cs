/*
 * Scans the single-differenced epochs in sdObsList and, for each non-reference satellite, forms a
 * between-satellite carrier residual in cycles (observed phase minus modelled range) on one or two
 * frequencies. It compares that residual with the satellite's last accepted epoch and flags jumps
 * larger than 0.25 cycles. Isolated jumps above 0.7 cycles in the PRN groups below 35 and above 67
 * are rounded to whole cycles and removed from L1/L2 in place. Other outliers drop the satellite
 * from prnForSolve, either for one epoch or for a recent run of epochs. Unbroken stretches become
 * AmbiguityParm ranges in mTotProResultList, and the scan repeats up to ten times until every
 * PRN's RMS residual, scaled by 3.5, stops changing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;
using Position;

namespace PostProcess
{
    public partial class StopGOSlove
    {
        /// <summary>
        /// Reads and rewrites sdObsList (L1, L2 and prnForSolve) and rebuilds mTotProResultList.
        /// StaticSolvePeriodList supplies epoch periods and reference PRNs. When an epoch is not at
        /// a stop, RefpositionBUfferList must hold an entry for every epoch index of sdObsList that
        /// is reached.
        /// </summary>
        public void iFixSlipsCopy()
        {
            // Shared out-targets for every non-reference GetPhaseModSdf call; each call overwrites
            // them before they are read.
            double[] satPos = null;
            double dSatDist = 0;
            // Counts frequencies for the sample and removal counters: 1 in L1 or L2 mode,
            // otherwise 2, so each accepted dual-frequency epoch adds two samples.
            int nFreCount = 1;
            if (!(mode == StaticSloveMode.L1 || mode == StaticSloveMode.L2))
            {
                nFreCount = 2;
            }
            // Minimum span in epochs, used both to decide whether a range is long enough to emit
            // and whether a run of clean or bad epochs counts as long.
            double dSloveEpochTime = Dynamicline.SolveConfig.MinSloveEpoch;
            // Scale applied to each PRN's RMS residual; the scaled value is only compared between
            // passes to test convergence.
            double dDynamicFixedArg = 3.5;
            int i, j, m, t, k;
            int nRefSatGps = -1;
            int nRefSatGlo = -1;
            int nRefSatCmp = -1;
            // All per-PRN arrays have 103 slots, so PRN values from prnForSolve must lie in
            // 0..102.
            int[] nFixedValueA = new int[103];
            int[] nStatisticsA = new int[103];
            int[] nStatisticsB = new int[103];
            double[] dVariance = new double[103];
            double[] dFixedValueSigmator = new double[103];

            // Starting every variance at 1.0 makes the first pass's recorded value 3.5 for each
            // PRN, so a PRN with samples rarely settles on pass one.
            for (i = 0; i < 103; i++)
            {
                dVariance[i] = 1.0;
            }
            // Column 0 holds the epoch index of the last accepted residual (-1 when there is none)
            // and column 4 holds that residual. arrBSliderRect serves L1 and arrBCos serves L2,
            // and both persist across passes.
            double[,] arrBSliderRect = new double[103, 5];
            double[,] arrBCos = new double[103, 5];
            // PRNs whose RMS settled in an earlier pass; they are skipped in later passes, so
            // their observations stop being changed.
            List<int> listFixPrn = new List<int>();
            int freGroup = -1;
            mTotProResultList.Clear();
            // Each pass re-scans all epochs. Because L1, L2 and prnForSolve were changed in place,
            // a later pass sees the already-corrected data.
            for (k = 0; k < 10; k++)
            {
                // Per-pass state, zeroed each pass: repair amounts, cumulative corrections, run
                // counters and the open range bounds.
                int[] nFixedSatA = new int[103];
                int[] nFixedCountA = new int[103];
                int[] nFixedCountB = new int[103];
                double[] Bsa = new double[103];
                double[] Bsb = new double[103];
                double[] FixedStateA = new double[103];
                double[] FixedStateB = new double[103];
                int[] nContinueEpoch = new int[103];
                int[] nSlipEpoch = new int[103];
                int[] nFixedEpochA = new int[103];
                int[] nFixedEpochB = new int[103];
                // Setting freGroup to -1 forces the period-change block on the first usable epoch,
                // which resets the range bounds and the last-epoch markers.
                freGroup = -1;
                for (i = 0; i < 103; i++)
                {
                    // Keeps last pass's RMS times 3.5 for the convergence test, then zeroes the
                    // sum of squares for this pass.
                    dFixedValueSigmator[i] = dVariance[i] * dDynamicFixedArg;
                    dVariance[i] = 0.0;
                }

                for (i = 0; i < sdObsList.Count; i++)
                {
                    SpatialPosition RefPos = null;
                    // Uses the stop position when the epoch falls in a stop, otherwise the
                    // per-epoch position.
                    int staIndex = GetStopIndex(sdObsList[i].EpochTime);
                    if (staIndex > -1)
                    {
                        RefPos = Parkpos[staIndex].Clone();
                    }
                    else
                    {
                        RefPos = RefpositionBUfferList[i].Clone();
                    }

                    int nnn = -1;
                    // Finds the first period whose index span contains epoch i. Epochs outside
                    // every period are skipped and do not change any counters.
                    for (int p = 0; p < StaticSolvePeriodList.Count; p++)
                    {
                        if (i >= StaticSolvePeriodList[p].StartIndex && i <= StaticSolvePeriodList[p].EndIndex)
                        {
                            nnn = p;
                            break;
                        }
                    }
                    if (nnn == -1)
                    {
                        continue;
                    }
                    // Skips a period that has no reference in any of the three groups.
                    if (StaticSolvePeriodList[nnn].RefSate == -1 && StaticSolvePeriodList[nnn].RefSateGlo == -1 && StaticSolvePeriodList[nnn].RefSateCmp == -1)
                    {
                        continue;
                    }
                    nRefSatGps = StaticSolvePeriodList[nnn].RefSate;
                    nRefSatGlo = StaticSolvePeriodList[nnn].RefSateGlo;
                    nRefSatCmp = StaticSolvePeriodList[nnn].RefSateCmp;
                    // Entering a new period closes every open range, because residuals are
                    // differenced against a possibly different reference.
                    if (nnn != freGroup)
                    {
                        for (m = 0; m < 103; m++)
                        {
                            // Emits a range when it spans at least dSloveEpochTime-1 epochs. For
                            // example, with a minimum of 10, A=5 and B=14 give 9>=9, so the range
                            // is emitted.
                            if (nFixedEpochB[m] - nFixedEpochA[m] >= dSloveEpochTime - 1.0 && nFixedEpochB[m] > -1 && nFixedEpochA[m] > -1)
                            {
                                //记录波动范围
                                AmbiguityParm parm = new AmbiguityParm(m, nFixedEpochA[m], nFixedEpochB[m]);
                                mTotProResultList.Add(parm);
                            }
                            nFixedEpochA[m] = -1;
                            nFixedEpochB[m] = -1;
                            arrBSliderRect[m, 0] = -1;
                            arrBCos[m, 0] = -1;
                        }
                    }

                    freGroup = nnn;

                    // Holds the reference satellite's modelled position and range per group and
                    // frequency. Odd suffixes are frequency 1 and even suffixes frequency 2, for
                    // the groups below 35, 36–66 and above 67.
                    double[] vd2_satpos1 = new double[3];
                    double temper1 = 0;
                    double[] vd2_satpos3 = new double[3];
                    double temper3 = 0;
                    double[] vd2_satpos5 = new double[3];
                    double temper5 = 0;
                    double[] vd2_satpos2 = new double[3];
                    double temper2 = 0;
                    double[] vd2_satpos4 = new double[3];
                    double temper4 = 0;
                    double[] vd2_satpos6 = new double[3];
                    double temper6 = 0;
                    // Each flag is set only when that group's reference is in this epoch's
                    // prnForSolve; satellites of a group without its reference cannot be
                    // differenced.
                    bool bSolveBeiDou = false;
                    bool bSolveBeiduo = false;
                    bool bSolveBeiduoL5 = false;
                    double fre = 1;
                    double lambda = 0.19029367279836487;
                    double Nw = 0;
                    double NwB = 0;
                    double dDiff = 0;

                    // Computes the reference satellite's modelled range on both frequencies for
                    // this epoch. The terms from GetZpd are subtracted from the modelled range
                    // before differencing.
                    if (sdObsList[i].prnForSolve.Contains(nRefSatGps))
                    {
                        fre = 1.0;
                        sdObsList[i].GetPhaseModSdf(fre, nRefSatGps, myApproximatePosition, RefPos, out vd2_satpos1, out temper1);

                        dDiff = GetZpd(1.0, 0.0, 0.19029367279836487, 0.24421021342456825, sdObsList[i].AEle[nRefSatGps], sdObsList[i].BEle[nRefSatGps]);
                        temper1 = temper1 - dDiff;
                        fre = 1.6469444444444445;
                        sdObsList[i].GetPhaseModSdf(fre, nRefSatGps, myApproximatePosition, RefPos, out vd2_satpos2, out temper2);

                        dDiff = GetZpd(0.0, 1.0, 0.19029367279836487, 0.24421021342456825, sdObsList[i].AEle[nRefSatGps], sdObsList[i].BEle[nRefSatGps]);
                        temper2 = temper2 - dDiff;
                        bSolveBeiDou = true;
                    }
                    else
                    {
                        // With the group's reference missing, every PRN below 35 is counted as a
                        // bad epoch and its clean run is reset.
                        for (t = 0; t < sdObsList[i].prnForSolve.Count; t++)
                        {
                            int k2 = sdObsList[i].prnForSolve[t];
                            if (k2 >= 35) continue;
                            nSlipEpoch[k2] += 1;
                            nContinueEpoch[k2] = 0;
                        }
                    }

                    if (sdObsList[i].prnForSolve.Contains(nRefSatGlo))
                    {
                        // Here fre is the constant divided by the square of the reference
                        // channel's frequency, so it changes with the channel.
                        fre = 2.4819481764e+18 / (GPSData.Constant.GetGloL1Fre((int)sdObsList[i].channel[nRefSatGlo]) * GPSData.Constant.GetGloL1Fre((int)sdObsList[i].channel[nRefSatGlo]));
                        sdObsList[i].GetPhaseModSdf(fre, nRefSatGlo, myApproximatePosition, RefPos, out vd2_satpos3, out temper3);

                        dDiff = GetZpd(1.0, 0.0, GPSData.Constant.GetGloL1B1((int)sdObsList[i].channel[nRefSatGlo]), GPSData.Constant.GetGloL2B2((int)sdObsList[i].channel[nRefSatGlo]), sdObsList[i].AEle[nRefSatGlo], sdObsList[i].BEle[nRefSatGlo]);
                        temper3 = temper3 - dDiff;
                        Nw = GPSData.Constant.GetGloL1B1((int)sdObsList[i].channel[nRefSatGlo]);
                        fre = 2.4819481764e+18 / (GPSData.Constant.GetGloL2Fre((int)sdObsList[i].channel[nRefSatGlo]) * GPSData.Constant.GetGloL2Fre((int)sdObsList[i].channel[nRefSatGlo]));
                        sdObsList[i].GetPhaseModSdf(fre, nRefSatGlo, myApproximatePosition, RefPos, out vd2_satpos4, out temper4);

                        dDiff = GetZpd(0.0, 1.0, GPSData.Constant.GetGloL1B1((int)sdObsList[i].channel[nRefSatGlo]), GPSData.Constant.GetGloL2B2((int)sdObsList[i].channel[nRefSatGlo]), sdObsList[i].AEle[nRefSatGlo], sdObsList[i].BEle[nRefSatGlo]);
                        temper4 = temper4 - dDiff;
                        NwB = GPSData.Constant.GetGloL2B2((int)sdObsList[i].channel[nRefSatGlo]);
                        bSolveBeiduo = true;
                    }
                    else
                    {
                        for (t = 0; t < sdObsList[i].prnForSolve.Count; t++)
                        {
                            int k2 = sdObsList[i].prnForSolve[t];
                            if (k2 <= 35 || k2 >= 67) continue;
                            nSlipEpoch[k2] += 1;
                            nContinueEpoch[k2] = 0;
                        }
                    }

                    if (sdObsList[i].prnForSolve.Contains(nRefSatCmp))
                    {
                        fre = 1.0184327918525378;
                        sdObsList[i].GetPhaseModSdf(fre, nRefSatCmp, myApproximatePosition, RefPos, out vd2_satpos5, out temper5);

                        dDiff = GetZpd(1.0, 0.0, 0.19203948631027648, 0.2483493695843067, sdObsList[i].AEle[nRefSatCmp], sdObsList[i].BEle[nRefSatCmp]);
                        temper5 = temper5 - dDiff;
                        fre = 1.7032461936225223;
                        sdObsList[i].GetPhaseModSdf(fre, nRefSatCmp, myApproximatePosition, RefPos, out vd2_satpos6, out temper6);

                        dDiff = GetZpd(0.0, 1.0, 0.19203948631027648, 0.2483493695843067, sdObsList[i].AEle[nRefSatCmp], sdObsList[i].BEle[nRefSatCmp]);
                        temper6 = temper6 - dDiff;
                        bSolveBeiduoL5 = true;
                    }
                    else
                    {
                        // Same bookkeeping for PRNs above 67 when their reference is absent.
                        for (t = 0; t < sdObsList[i].prnForSolve.Count; t++)
                        {
                            int k2 = sdObsList[i].prnForSolve[t];
                            if (k2 <= 67) continue;
                            nSlipEpoch[k2] += 1;
                            nContinueEpoch[k2] = 0;
                        }
                    }
                    if (bSolveBeiDou || bSolveBeiduo || bSolveBeiduoL5)
                    {
                        for (t = 0; t < sdObsList[i].prnForSolve.Count; t++)
                        {
                            int k2 = sdObsList[i].prnForSolve[t];
                            // Reference satellites are never tested; only satellites differenced
                            // against them are.
                            if (k2 == nRefSatGps || k2 == nRefSatGlo || k2 == nRefSatCmp) continue;
                            if (listFixPrn.Contains(k2)) continue;

                            // The repair amounts are per epoch; they are set only when an isolated
                            // jump is rounded below.
                            Bsa[k2] = 0;
                            Bsb[k2] = 0;

                            double deltaN = 0, deltaM = 0;
                            double dMwA = 0, dMwB = 0;

                            // A gap since the last accepted epoch becomes the bad-epoch count. For
                            // example, last at 10 and now i=14 gives 14-10-1=3 missed epochs, and
                            // the clean run restarts.
                            if (i - arrBSliderRect[k2, 0] > 1.0)
                            {
                                nSlipEpoch[k2] = (int)(i - arrBSliderRect[k2, 0] - 1.0);
                                nContinueEpoch[k2] = 0;
                            }

                            // In L2 mode this block is skipped, so deltaN and dMwA stay 0 and only
                            // L2 decides.
                            if (nFreCount == 2 || mode == StaticSloveMode.L1)
                            {
                                if (k2 < 35 && bSolveBeiDou)
                                {
                                    fre = 1.0;
                                    lambda = 0.19029367279836487;
                                    sdObsList[i].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPos, out satPos, out dSatDist);

                                    dDiff = GetZpd(1.0, 0.0, 0.19029367279836487, 0.24421021342456825, sdObsList[i].AEle[k2], sdObsList[i].BEle[k2]);
                                    dSatDist = dSatDist - dDiff;
                                    // Residual in cycles. For example, L1=100.30,
                                    // range/lambda=100.00, reference L1=50.10 and reference
                                    // range/lambda=50.00 give 0.30-0.10=0.20.
                                    deltaN = sdObsList[i].L1[k2] - dSatDist / lambda - (sdObsList[i].L1[nRefSatGps] - temper1 / lambda); //星间
                                }
                                else if (k2 > 35 && k2 < 67 && bSolveBeiduo)
                                {
                                    fre = 2.4819481764e+18 / (GPSData.Constant.GetGloL1Fre((int)sdObsList[i].channel[k2]) * GPSData.Constant.GetGloL1Fre((int)sdObsList[i].channel[k2]));
                                    lambda = GPSData.Constant.GetGloL1B1((int)sdObsList[i].channel[k2]);
                                    sdObsList[i].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPos, out satPos, out dSatDist);

                                    dDiff = GetZpd(1.0, 0.0, GPSData.Constant.GetGloL1B1((int)sdObsList[i].channel[k2]), GPSData.Constant.GetGloL2B2((int)sdObsList[i].channel[k2]), sdObsList[i].AEle[k2], sdObsList[i].BEle[k2]);
                                    dSatDist = dSatDist - dDiff;
                                    // Channels can differ in wavelength, so both sides are formed
                                    // in metres with each satellite's own wavelength and then
                                    // divided by this satellite's lambda.
                                    deltaN = (lambda * sdObsList[i].L1[k2] - dSatDist - (Nw * sdObsList[i].L1[nRefSatGlo] - temper3)) / lambda;//星间
                                }
                                else if (k2 > 67 && bSolveBeiduoL5)
                                {
                                    fre = 1.0184327918525378;
                                    lambda = 0.19203948631027648;
                                    sdObsList[i].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPos, out satPos, out dSatDist);

                                    dDiff = GetZpd(1.0, 0.0, 0.19203948631027648, 0.2483493695843067, sdObsList[i].AEle[k2], sdObsList[i].BEle[k2]);
                                    dSatDist = dSatDist - dDiff;
                                    deltaN = sdObsList[i].L1[k2] - dSatDist / lambda - (sdObsList[i].L1[nRefSatCmp] - temper5 / lambda);//星间
                                }
                                else
                                {
                                    // Also reached by PRN 35 and 67, which no group condition
                                    // accepts; the satellite counts a bad epoch and is left
                                    // unchanged.
                                    nSlipEpoch[k2]++;
                                    nContinueEpoch[k2] = 0;
                                    continue;
                                }

                                // Only when a previous base epoch exists, the same single
                                // difference is recomputed at that epoch h, with h's own rover
                                // position (its stop or moving position). The epoch-to-epoch
                                // change minus corrections already applied gives the L1 jump dMwA
                                // in cycles.
                                if (arrBSliderRect[k2, 0] >= 0.0)
                                {
                                    // h is the last accepted epoch for this PRN. The same residual
                                    // is rebuilt there with h's own rover position so that the
                                    // change reflects only the phase.
                                    int h = (int)arrBSliderRect[k2, 0];
                                    int staIndexH = GetStopIndex(sdObsList[h].EpochTime);
                                    SpatialPosition RefPosH = staIndexH > -1 ? Parkpos[staIndexH] : RefpositionBUfferList[h];
                                    double deltaa1 = 0;
                                    double[] satpos1 = new double[3], satpos2 = new double[3], satpos3 = new double[3];
                                    double temp11 = 0, temp22 = 0, temp33 = 0;
                                    if (k2 < 35 && bSolveBeiDou)
                                    {
                                        fre = 1.0;
                                        lambda = 0.19029367279836487;
                                        sdObsList[h].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPosH, out satPos, out dSatDist);

                                        dDiff = GetZpd(1.0, 0.0, 0.19029367279836487, 0.24421021342456825, sdObsList[h].AEle[k2], sdObsList[h].BEle[k2]);
                                        dSatDist = dSatDist - dDiff;
                                        sdObsList[h].GetPhaseModSdf(fre, nRefSatGps, myApproximatePosition, RefPosH, out satpos1, out temp11);

                                        dDiff = GetZpd(1.0, 0.0, 0.19029367279836487, 0.24421021342456825, sdObsList[h].AEle[nRefSatGps], sdObsList[h].BEle[nRefSatGps]);
                                        temp11 = temp11 - dDiff;
                                        deltaa1 = sdObsList[h].L1[k2] - dSatDist / lambda - (sdObsList[h].L1[nRefSatGps] - temp11 / lambda);
                                    }
                                    else if (k2 > 35 && k2 < 67 && bSolveBeiduo)
                                    {
                                        fre = 2.4819481764e+18 / (GPSData.Constant.GetGloL1Fre((int)sdObsList[h].channel[k2]) * GPSData.Constant.GetGloL1Fre((int)sdObsList[h].channel[k2]));
                                        lambda = GPSData.Constant.GetGloL1B1((int)sdObsList[h].channel[k2]);
                                        sdObsList[h].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPosH, out satPos, out dSatDist);

                                        dDiff = GetZpd(1.0, 0.0, GPSData.Constant.GetGloL1B1((int)sdObsList[h].channel[k2]), GPSData.Constant.GetGloL2B2((int)sdObsList[h].channel[k2]), sdObsList[h].AEle[k2], sdObsList[h].BEle[k2]);
                                        dSatDist = dSatDist - dDiff;
                                        fre = 2.4819481764e+18 / (GPSData.Constant.GetGloL1Fre((int)sdObsList[h].channel[nRefSatGlo]) * GPSData.Constant.GetGloL1Fre((int)sdObsList[h].channel[nRefSatGlo]));
                                        sdObsList[h].GetPhaseModSdf(fre, nRefSatGlo, myApproximatePosition, RefPosH, out satpos2, out temp22);

                                        dDiff = GetZpd(1.0, 0.0, GPSData.Constant.GetGloL1B1((int)sdObsList[h].channel[nRefSatGlo]), GPSData.Constant.GetGloL2B2((int)sdObsList[h].channel[nRefSatGlo]), sdObsList[h].AEle[nRefSatGlo], sdObsList[h].BEle[nRefSatGlo]);
                                        temp22 = temp22 - dDiff;
                                        Nw = GPSData.Constant.GetGloL1B1((int)sdObsList[h].channel[nRefSatGlo]);
                                        deltaa1 = (lambda * sdObsList[h].L1[k2] - dSatDist - (Nw * sdObsList[h].L1[nRefSatGlo] - temp22)) / lambda;
                                    }
                                    else if (k2 > 67 && bSolveBeiduoL5)
                                    {
                                        fre = 1.0184327918525378;
                                        lambda = 0.19203948631027648;
                                        sdObsList[h].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPosH, out satPos, out dSatDist);

                                        dDiff = GetZpd(1.0, 0.0, 0.19203948631027648, 0.2483493695843067, sdObsList[h].AEle[k2], sdObsList[h].BEle[k2]);
                                        dSatDist = dSatDist - dDiff;
                                        sdObsList[h].GetPhaseModSdf(fre, nRefSatCmp, myApproximatePosition, RefPosH, out satpos3, out temp33);

                                        dDiff = GetZpd(1.0, 0.0, 0.19203948631027648, 0.2483493695843067, sdObsList[h].AEle[nRefSatCmp], sdObsList[h].BEle[nRefSatCmp]);
                                        temp33 = temp33 - dDiff;
                                        deltaa1 = sdObsList[h].L1[k2] - dSatDist / lambda - (sdObsList[h].L1[nRefSatCmp] - temp33 / lambda);
                                    }
                                    else
                                    {
                                        nSlipEpoch[k2]++;
                                        nContinueEpoch[k2] = 0;
                                        continue;
                                    }
                                    // The L1 values at h already had FixedStateA subtracted in
                                    // place, while deltaN uses the current uncorrected L1, so
                                    // FixedStateA is removed from deltaN first. For example,
                                    // deltaN 5.20 minus FixedStateA 5.00 minus deltaa1 0.18 gives
                                    // dMwA 0.02.
                                    dMwA = deltaN - FixedStateA[k2] - deltaa1;
                                }
                            }
                            // The L2 path mirrors L1, using the L2 wavelength and the frequency-2
                            // term from GetZpd, and produces dMwB.
                            if (nFreCount == 2 || mode == StaticSloveMode.L2)  //补L2
                            {
                                if (k2 < 35 && bSolveBeiDou)
                                {
                                    fre = 1.6469444444444445;
                                    lambda = 0.24421021342456825;
                                    sdObsList[i].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPos, out satPos, out dSatDist);

                                    dDiff = GetZpd(0.0, 1.0, 0.19029367279836487, 0.24421021342456825, sdObsList[i].AEle[k2], sdObsList[i].BEle[k2]);
                                    dSatDist = dSatDist - dDiff;
                                    deltaM = sdObsList[i].L2[k2] - dSatDist / lambda - (sdObsList[i].L2[nRefSatGps] - temper2 / lambda);
                                }
                                else if (k2 > 35 && k2 < 67 && bSolveBeiduo)
                                {
                                    fre = 2.4819481764e+18 / (GPSData.Constant.GetGloL2Fre((int)sdObsList[i].channel[k2]) * GPSData.Constant.GetGloL2Fre((int)sdObsList[i].channel[k2]));
                                    lambda = GPSData.Constant.GetGloL2B2((int)sdObsList[i].channel[k2]);
                                    sdObsList[i].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPos, out satPos, out dSatDist);

                                    dDiff = GetZpd(0.0, 1.0, GPSData.Constant.GetGloL1B1((int)sdObsList[i].channel[k2]), GPSData.Constant.GetGloL2B2((int)sdObsList[i].channel[k2]), sdObsList[i].AEle[k2], sdObsList[i].BEle[k2]);
                                    dSatDist = dSatDist - dDiff;
                                    deltaM = (lambda * sdObsList[i].L2[k2] - dSatDist - (NwB * sdObsList[i].L2[nRefSatGlo] - temper4)) / lambda;//星间
                                }
                                else if (k2 > 67 && bSolveBeiduoL5)
                                {
                                    fre = 1.7032461936225223;
                                    lambda = 0.2483493695843067;
                                    sdObsList[i].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPos, out satPos, out dSatDist);

                                    dDiff = GetZpd(0.0, 1.0, 0.19203948631027648, 0.2483493695843067, sdObsList[i].AEle[k2], sdObsList[i].BEle[k2]);
                                    dSatDist = dSatDist - dDiff;
                                    deltaM = sdObsList[i].L2[k2] - dSatDist / lambda - (sdObsList[i].L2[nRefSatCmp] - temper6 / lambda);//星间
                                }
                                else
                                {
                                    nSlipEpoch[k2]++;
                                    nContinueEpoch[k2] = 0;
                                    continue;
                                }
                                if (arrBCos[k2, 0] >= 0.0)
                                {
                                    int h = (int)arrBCos[k2, 0];
                                    int staIndexH = GetStopIndex(sdObsList[h].EpochTime);
                                    SpatialPosition RefPosH = staIndexH > -1 ? Parkpos[staIndexH] : RefpositionBUfferList[h];
                                    double deltaa1 = 0;
                                    double[] satpos1 = new double[3];
                                    double[] satpos2 = new double[3];
                                    double[] satpos3 = new double[3];
                                    double temp11 = 0;
                                    double temp22 = 0;
                                    double temp33 = 0;
                                    if (k2 < 35 && bSolveBeiDou)
                                    {
                                        fre = 1.6469444444444445;
                                        lambda = 0.24421021342456825;
                                        sdObsList[h].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPosH, out satPos, out dSatDist);

                                        dDiff = GetZpd(0.0, 1.0, 0.19029367279836487, 0.24421021342456825, sdObsList[h].AEle[k2], sdObsList[h].BEle[k2]);
                                        dSatDist = dSatDist - dDiff;
                                        sdObsList[h].GetPhaseModSdf(fre, nRefSatGps, myApproximatePosition, RefPosH, out satpos1, out temp11);

                                        dDiff = GetZpd(0.0, 1.0, 0.19029367279836487, 0.24421021342456825, sdObsList[h].AEle[nRefSatGps], sdObsList[h].BEle[nRefSatGps]);
                                        temp11 = temp11 - dDiff;
                                        deltaa1 = sdObsList[h].L2[k2] - dSatDist / lambda - (sdObsList[h].L2[nRefSatGps] - temp11 / lambda);
                                    }
                                    else if (k2 > 35 && k2 < 67 && bSolveBeiduo)
                                    {
                                        fre = 2.4819481764e+18 / (GPSData.Constant.GetGloL2Fre((int)sdObsList[h].channel[k2]) * GPSData.Constant.GetGloL2Fre((int)sdObsList[h].channel[k2]));
                                        lambda = GPSData.Constant.GetGloL2B2((int)sdObsList[h].channel[k2]);
                                        sdObsList[h].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPosH, out satPos, out dSatDist);

                                        dDiff = GetZpd(0.0, 1.0, GPSData.Constant.GetGloL1B1((int)sdObsList[h].channel[k2]), GPSData.Constant.GetGloL2B2((int)sdObsList[h].channel[k2]), sdObsList[h].AEle[k2], sdObsList[h].BEle[k2]);
                                        dSatDist = dSatDist - dDiff;
                                        fre = 2.4819481764e+18 / (GPSData.Constant.GetGloL2Fre((int)sdObsList[h].channel[nRefSatGlo]) * GPSData.Constant.GetGloL2Fre((int)sdObsList[h].channel[nRefSatGlo]));
                                        sdObsList[h].GetPhaseModSdf(fre, nRefSatGlo, myApproximatePosition, RefPosH, out satpos2, out temp22);

                                        dDiff = GetZpd(0.0, 1.0, GPSData.Constant.GetGloL1B1((int)sdObsList[h].channel[nRefSatGlo]), GPSData.Constant.GetGloL2B2((int)sdObsList[h].channel[nRefSatGlo]), sdObsList[h].AEle[nRefSatGlo], sdObsList[h].BEle[nRefSatGlo]);
                                        temp22 = temp22 - dDiff;
                                        NwB = GPSData.Constant.GetGloL2B2((int)sdObsList[h].channel[nRefSatGlo]);
                                        deltaa1 = (lambda * sdObsList[h].L2[k2] - dSatDist - (NwB * sdObsList[h].L2[nRefSatGlo] - temp22)) / lambda;
                                    }
                                    else if (k2 > 67 && bSolveBeiduoL5)
                                    {
                                        fre = 1.7032461936225223;
                                        lambda = 0.2483493695843067;
                                        sdObsList[h].GetPhaseModSdf(fre, k2, myApproximatePosition, RefPosH, out satPos, out dSatDist);

                                        dDiff = GetZpd(0.0, 1.0, 0.19203948631027648, 0.2483493695843067, sdObsList[h].AEle[k2], sdObsList[h].BEle[k2]);
                                        dSatDist = dSatDist - dDiff;
                                        sdObsList[h].GetPhaseModSdf(fre, nRefSatCmp, myApproximatePosition, RefPosH, out satpos3, out temp33);

                                        dDiff = GetZpd(0.0, 1.0, 0.19203948631027648, 0.2483493695843067, sdObsList[h].AEle[nRefSatCmp], sdObsList[h].BEle[nRefSatCmp]);
                                        temp33 = temp33 - dDiff;
                                        deltaa1 = sdObsList[h].L2[k2] - dSatDist / lambda - (sdObsList[h].L2[nRefSatCmp] - temp33 / lambda);
                                    }
                                    else
                                    {
                                        nSlipEpoch[k2]++;
                                        nContinueEpoch[k2] = 0;
                                        continue;
                                    }
                                    // Same alignment as dMwA, using the cumulative L2 correction
                                    // FixedStateB.
                                    dMwB = deltaM - FixedStateB[k2] - deltaa1;
                                }
                            }
                            // Either frequency jumping more than 0.25 cycles marks the epoch as
                            // anomalous.
                            double dCarLimit = 0.25;
                            if (Math.Abs(dMwA) > dCarLimit || Math.Abs(dMwB) > dCarLimit)
                            {
                                // A jump after a short clean run (1 to dSloveEpochTime-1 epochs)
                                // discards that run. For example, nContinueEpoch=3 at i=20 removes
                                // the PRN from epochs 17 to 19, and a new arc starts at i.
                                if (nContinueEpoch[k2] > 0 && nContinueEpoch[k2] < dSloveEpochTime)
                                {// 前几个历元超限
                                    for (j = i - nContinueEpoch[k2]; j < i; j++)
                                    {
                                        if (!sdObsList[j].prnForSolve.Contains(k2))
                                        {
                                            continue;
                                        }
                                        // Removal counters go up and sample counters go down, once
                                        // per frequency in use.
                                        sdObsList[j].prnForSolve.Remove(k2);
                                        nFixedValueA[k2]++;
                                        nFixedSatA[k2]--;
                                        if (nFreCount == 2)
                                        {
                                            nFixedValueA[k2]++;
                                            nFixedSatA[k2]--;
                                        }
                                    }
                                    // Epoch i becomes the new base with its raw residuals, so the
                                    // next epoch is compared with i.
                                    nContinueEpoch[k2] = 1;
                                    nSlipEpoch[k2] = 0;
                                    arrBSliderRect[k2, 0] = i;
                                    arrBSliderRect[k2, 4] = deltaN;
                                    arrBCos[k2, 0] = i;
                                    arrBCos[k2, 4] = deltaM;

                                    // Zeroing these means that epoch i adds nothing to the
                                    // variance and applies no repair.
                                    dMwA = 0;
                                    dMwB = 0;

                                    //生成波动范围
                                    nFixedEpochB[k2] = i - 1;
                                    // Walks the range end back from i-1 past epochs where the PRN
                                    // was just removed. For example, if A=5 and epochs 17 to 19
                                    // lost the PRN, B ends at 16.
                                    while (nFixedEpochB[k2] > nFixedEpochA[k2] && !sdObsList[nFixedEpochB[k2]].prnForSolve.Contains(k2))
                                        nFixedEpochB[k2]--;
                                    if (nFixedEpochB[k2] - nFixedEpochA[k2] >= dSloveEpochTime - 1.0 && nFixedEpochB[k2] > -1 && nFixedEpochA[k2] > -1)
                                    {
                                        AmbiguityParm parm = new AmbiguityParm(k2, nFixedEpochA[k2], nFixedEpochB[k2]);
                                        mTotProResultList.Add(parm);
                                    }
                                    // The next range opens at the restart epoch.
                                    nFixedEpochA[k2] = i;
                                }
                                else if (nSlipEpoch[k2] >= dSloveEpochTime)
                                {// 直接超限
                                    // After at least dSloveEpochTime bad epochs in a row, the PRN
                                    // is removed from those epochs, and the arc restarts at i as
                                    // in the short-run case.
                                    for (j = i - nSlipEpoch[k2]; j < i; j++)
                                    {
                                        if (!sdObsList[j].prnForSolve.Contains(k2))
                                        {
                                            continue;
                                        }
                                        sdObsList[j].prnForSolve.Remove(k2);
                                        nFixedValueA[k2]++;
                                        if (nFreCount == 2)
                                        {
                                            nFixedValueA[k2]++;
                                        }
                                    }
                                    nContinueEpoch[k2] = 1;
                                    nSlipEpoch[k2] = 0;
                                    arrBSliderRect[k2, 0] = i;
                                    arrBSliderRect[k2, 4] = deltaN;
                                    arrBCos[k2, 0] = i;
                                    arrBCos[k2, 4] = deltaM;

                                    dMwA = 0;
                                    dMwB = 0;

                                    //生成波动范围
                                    nFixedEpochB[k2] = i - 1;
                                    while (nFixedEpochB[k2] > nFixedEpochA[k2] && !sdObsList[nFixedEpochB[k2]].prnForSolve.Contains(k2))
                                        nFixedEpochB[k2]--;
                                    if (nFixedEpochB[k2] - nFixedEpochA[k2] >= dSloveEpochTime - 1.0 && nFixedEpochB[k2] > -1 && nFixedEpochA[k2] > -1)
                                    {
                                        AmbiguityParm parm = new AmbiguityParm(k2, nFixedEpochA[k2], nFixedEpochB[k2]);
                                        mTotProResultList.Add(parm);
                                    }
                                    nFixedEpochA[k2] = i;
                                }
                                else
                                {
                                    // An isolated anomaly inside a long clean run: it is either
                                    // repaired as a whole-cycle jump or dropped for this epoch
                                    // only.
                                    nSlipEpoch[k2]++;
                                    nContinueEpoch[k2] = 0;

                                    bool ndandange = false;

                                    if (Math.Abs(dMwA) > dCarLimit)
                                    {
                                        // Only PRNs below 35 or above 67 are repaired. For
                                        // example, dMwA=1.04 rounds to 1 cycle, while dMwA=0.5 or
                                        // any group-2 PRN is dropped for this epoch.
                                        if (Math.Abs(dMwA) > 0.7 && (k2 < 35 || k2 > 67))
                                        {
                                            ndandange = true;
                                            Bsa[k2] = Math.Round(dMwA);
                                            nFixedCountA[k2]++;
                                        }
                                        else
                                        {
                                            // Removes only epoch i, and only if present; earlier
                                            // epochs are untouched.
                                            if (sdObsList[i].prnForSolve.Contains(k2))
                                            {
                                                sdObsList[i].prnForSolve.Remove(k2);
                                            }
                                            nFixedValueA[k2]++;
                                            if (nFreCount == 2)
                                            {
                                                nFixedValueA[k2]++;
                                            }
                                            // Skipping the update keeps the previous base epoch,
                                            // so the next epoch is compared with the last good
                                            // one.
                                            continue;
                                        }
                                    }

                                    if (Math.Abs(dMwB) > dCarLimit)
                                    {
                                        if (Math.Abs(dMwB) > 0.7 && (k2 < 35 || k2 > 67))
                                        {
                                            // Repair on the second frequency follows the same
                                            // 0.7-cycle and PRN-group rule as the first.
                                            Bsb[k2] = Math.Round(dMwB);
                                            nFixedCountB[k2]++;
                                        }
                                        else
                                        {
                                            if (ndandange)
                                            {  //如果第一个用超限的，第二个也超限，那恢复原值
                                                // Undoes the first frequency's repair so that a
                                                // dropped epoch leaves no partial correction.
                                                Bsa[k2] = 0;
                                                nFixedCountA[k2]--;
                                            }
                                            if (sdObsList[i].prnForSolve.Contains(k2))
                                            {
                                                sdObsList[i].prnForSolve.Remove(k2);
                                            }
                                            nFixedValueA[k2]++;
                                            if (nFreCount == 2)
                                            {
                                                nFixedValueA[k2]++;
                                            }
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A clean epoch extends the run and clears the bad-epoch count.
                                nContinueEpoch[k2]++;
                                nSlipEpoch[k2] = 0;
                            }

                            // The first accepted epoch opens the range; each accepted epoch
                            // extends its end.
                            if (nFixedEpochA[k2] == -1)
                            {
                                nFixedEpochA[k2] = i;
                            }
                            nFixedEpochB[k2] = i;

                            // After a repair, only the fractional remainder enters the variance.
                            // For example, 1.04-1 leaves 0.04.
                            dMwA -= Bsa[k2];
                            dMwB -= Bsb[k2];

                            // Sum of squared residuals over both frequencies, turned into an RMS
                            // at the end of the pass.
                            dVariance[k2] += (dMwA * dMwA + dMwB * dMwB);

                            // Epoch i becomes the comparison base for this PRN's next epoch.
                            arrBSliderRect[k2, 0] = i;
                            arrBSliderRect[k2, 4] = deltaN;
                            arrBCos[k2, 0] = i;
                            arrBCos[k2, 4] = deltaM;

                            // The correction is cumulative: each later epoch has the sum of all
                            // repairs so far removed from it.
                            FixedStateA[k2] += Bsa[k2];
                            FixedStateB[k2] += Bsb[k2];

                            // Changes the observations in place, so later epochs in this pass and
                            // all later passes see corrected phases.
                            sdObsList[i].L1[k2] -= FixedStateA[k2];
                            sdObsList[i].L2[k2] -= FixedStateB[k2];

                            // Sample count for the RMS, one per frequency in use.
                            nFixedSatA[k2]++;
                            if (nFreCount == 2)
                            {
                                nFixedSatA[k2]++;
                            }
                        }
                    }
                }

                for (m = 0; m < nFixedEpochA.Length; m++)
                {
                    if (nFixedEpochB[m] - nFixedEpochA[m] >= dSloveEpochTime - 1.0 && nFixedEpochB[m] > -1 && nFixedEpochA[m] > -1)
                    {
                        AmbiguityParm parm = new AmbiguityParm(m, nFixedEpochA[m], nFixedEpochB[m]);
                        mTotProResultList.Add(parm);
                    }
                }

                // Orders the ranges with AmbiguityParm's own comparison.
                mTotProResultList.Sort();
                for (m = 0; m < 103; m++)
                {
                    int mmmmm = m;
                    // Running totals of L1 and L2 repairs per PRN across all passes.
                    nStatisticsA[mmmmm] += nFixedCountA[mmmmm];
                    nStatisticsB[mmmmm] += nFixedCountB[mmmmm];
                }

                bool isok = true;

                // A pass settles only if every one of the 103 PRNs keeps its scaled RMS within
                // 0.001 of the previous pass.
                for (i = 0; i < dVariance.Length; i++)
                {
                    if (nFixedSatA[i] != 0)
                    {
                        // RMS per sample. For example, a sum of 0.02 over 8 samples gives
                        // sqrt(0.0025)=0.05.
                        dVariance[i] = Math.Sqrt(dVariance[i] / nFixedSatA[i]);
                    }
                    else
                    {
                        // Without samples, the previous RMS is carried forward, so that PRN always
                        // passes the test below.
                        dVariance[i] = (dFixedValueSigmator[i] / dDynamicFixedArg);
                    }
                    // For example, a previous value of 0.35 and an RMS of 0.1 give 0.35, a
                    // difference of 0, so the PRN settles; an RMS of 0.2 gives 0.70 and fails.
                    if (Math.Abs(dFixedValueSigmator[i] - dVariance[i] * dDynamicFixedArg) >= 0.001)
                    {
                        isok = false;

                        //清理波动范围
                        for (j = 0; j < mTotProResultList.Count; j++)
                        {
                            // Removing ranges of an unsettled PRN; the j-- keeps the index on the
                            // element that moved into the removed slot.
                            if (mTotProResultList[j].Prn == i)
                            {
                                mTotProResultList.RemoveAt(j);
                                j--;
                            }
                        }
                    }
                    else
                    {
                        // Only PRNs that contributed samples are frozen; ones carried forward
                        // without data stay eligible for later passes.
                        if (nFixedSatA[i] != 0)
                        {
                            listFixPrn.Add(i);
                        }
                    }
                }
                // When every PRN has settled, further passes would change nothing, so the loop
                // ends early; otherwise it stops after ten passes.
                if (isok)
                {
                    break;
                }
            }
        }
    }
}
