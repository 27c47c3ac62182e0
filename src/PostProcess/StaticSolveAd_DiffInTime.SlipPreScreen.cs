/*
 * Screens the carrier phase of each solve period for cycle slips and outliers, using
 * between-satellite single differences against the period's reference satellite, and records runs
 * of clean epochs per satellite as ambiguity segments. At each epoch, phase minus modelled range
 * is differenced against the satellite's last accepted epoch. Jumps above an adaptive threshold
 * are either rounded and removed as integer slips, or their observations are dropped from the
 * epoch's prnForSolve list. Each satellite's threshold is rescaled from the RMS of its residual
 * jumps, and the pass repeats up to ten times until no threshold changes. obsEpochs L1/L2 and
 * prnForSolve are rewritten in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using GnssCore;

namespace PostProcess
{
    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// 探测并修复各时段内相对参考卫星的单差整周跳变，迭代收敛后将有效的模糊度片段写入ambiguities中
        /// </summary>
        public void iFixSlipsPre()
        {
            // PRNs index every per-satellite array directly, so each PRN must lie in 0..134.
            const int MAX_PRN = 135;
            int lnCycles = 1;
            // lnCycles is 2 for any mode other than L1-only or L2-only, so both frequencies are
            // checked and each accepted epoch counts as two observations.
            if ((solveMode != StaticSloveMode.L1) && (solveMode != StaticSloveMode.L2))
            {
                lnCycles = 2;
            }
            // timeTol is the minimum segment length in epochs; it also separates short good runs
            // from long bad runs.
            double timeTol = Staticline.SolveConfig.MinSloveEpoch;  //历元数
            double cyclelimit = Staticline.SolveConfig.Cyclelimit;
            double LIMIT = Staticline.SolveConfig.GrossErrorTolerance;

            // Cleared here, so ambiguities holds only this call's segments.
            this.ambiguities.Clear();
            for (int pi = 0; pi < solvePeriods.Count; pi++)
            {
                // Periods without a reference satellite add no segments.
                if (solvePeriods[pi].RefSate == -1)
                    continue;
                Position.SpatialPosition RefAprons = RoverPosition.Clone();
                int refPRN = solvePeriods[pi].RefSate;
                int[] delN1 = new int[MAX_PRN];
                int[] delN2 = new int[MAX_PRN];
                int[] delN3 = new int[MAX_PRN];
                double[] limit = new double[MAX_PRN];
                // BL starts at 1 so the first iteration's limit equals LIMIT; it is later reused
                // as the per-PRN sum of squared residuals and then as their RMS.
                double[] BL = new double[MAX_PRN];
                for (int i = 0; i < 135; i++)
                    BL[i] = 1;

                // Only columns 0 (epoch index of the last accepted observation, -1 if none) and 4
                // (that epoch's raw single difference) are used.
                double[,] prev1 = new double[MAX_PRN, 5];
                double[,] prev2 = new double[MAX_PRN, 5];

                // PRNs whose threshold has stopped changing are skipped in later iterations, and
                // their segments already in solvedAmbs are kept.
                List<int> droped = new List<int>();    //记录已收敛的PRN
                List<AmbiguityParm> solvedAmbs = new List<AmbiguityParm>();
                
                // 迭代，先粗后细  探测参考卫星的周跳
                for (int iter = 0; iter < 10; iter++)
                {
                    int[] num = new int[MAX_PRN];      //保存单差探测所用的观测数
                    int[] slipNum1 = new int[MAX_PRN];
                    int[] slipNum2 = new int[MAX_PRN];
                    double[] obsDif1 = new double[MAX_PRN];
                    double[] obsDif2 = new double[MAX_PRN];
                    double[] Turbo_nL1 = new double[MAX_PRN];
                    double[] Turbo_nL2 = new double[MAX_PRN];
                    int[] nL1 = new int[MAX_PRN];     //保存单差探测中连续好的历元数
                    int[] nL2 = new int[MAX_PRN];
                    int[] cycle_beg = new int[MAX_PRN];
                    int[] cycle_end = new int[MAX_PRN];
                    for (int i = 0; i < MAX_PRN; i++)
                    {
                        cycle_beg[i] = -1;
                        cycle_end[i] = -1;
                        prev1[i, 0] = -1;
                        prev2[i, 0] = -1;
                        // The threshold comes from the previous iteration's RMS; BL is then zeroed
                        // to collect this iteration's sums.
                        limit[i] = BL[i] * LIMIT;
                        BL[i] = 0;
                    }

                    //更新参考卫星状态和参考卫星检查
                    for (int i = solvePeriods[pi].StartIndex; i <= solvePeriods[pi].EndIndex; i++)
                    {
                        double[] mod_1; double diff_1;
                        double[] mod_2; double diff_2;
                        double cor;
                        double wl, tempWL;

                        // If the reference satellite is missing, no single difference can be
                        // formed, so every satellite in that epoch counts the epoch as bad (nL2++)
                        // and loses its good run.
                        if (obsEpochs[i].prnForSolve.Contains(refPRN))
                        {
                            tempWL = 1.0;
                            obsEpochs[i].GetPhaseModSdf(tempWL, refPRN, basePosition, RefAprons, out mod_1, out diff_1);
                            cor = ComputeHeightCorrection(1, 0, SignalConstants.GpsL1Wavelength, SignalConstants.GpsL2Wavelength, obsEpochs[i].AEle[refPRN], obsEpochs[i].BEle[refPRN]);
                            diff_1 = diff_1 - cor;

                            // The L2 model call differs from the L1 one only in this tempWL
                            // argument and the (0, 1) weights given to ComputeHeightCorrection.
                            tempWL = 1.6469444444444445;
                            obsEpochs[i].GetPhaseModSdf(tempWL, refPRN, basePosition, RefAprons, out mod_2, out diff_2);
                            cor = ComputeHeightCorrection(0, 1, SignalConstants.GpsL1Wavelength, SignalConstants.GpsL2Wavelength, obsEpochs[i].AEle[refPRN], obsEpochs[i].BEle[refPRN]);
                            diff_2 = diff_2 - cor;
                        }
                        else     //更新参考卫星
                        {
                            for (int tmpx = 0; tmpx < obsEpochs[i].prnForSolve.Count; tmpx++)
                            {
                                int prn = obsEpochs[i].prnForSolve[tmpx];
                                nL2[prn]++;
                                nL1[prn] = 0;
                            }
                            continue;
                        }
                        //单差探测
                        for (int m = 0; m < obsEpochs[i].prnForSolve.Count; m++)
                        {
                            int prn = obsEpochs[i].prnForSolve[m];
                            if (prn == refPRN)
                                continue;
                            if (droped.Contains(prn))
                                continue;

                            double[] modPrn; double diffPrn;
                            obsDif1[prn] = 0.0;
                            obsDif2[prn] = 0.0;
                            double dif1 = 0.0, dif2 = 0.0, dif11 = 0.0, dif22 = 0.0;
                            // A gap since the last accepted epoch becomes the bad-run length. For
                            // example, last accepted at 20 and now at 24 gives nL2 = 3.
                            if (i - prev1[prn, 0] > 1.0)
                            {
                                nL2[prn] = (int)(i - (int)prev1[prn, 0] - 1);
                                nL1[prn] = 0;
                            }

                            if ((lnCycles == 2) || (solveMode == StaticSloveMode.L1))
                            {
                                tempWL = 1.0;
                                wl = SignalConstants.GpsL1Wavelength;
                                obsEpochs[i].GetPhaseModSdf(tempWL, prn, basePosition, RefAprons, out modPrn, out diffPrn);
                                cor = ComputeHeightCorrection(1, 0, SignalConstants.GpsL1Wavelength, SignalConstants.GpsL2Wavelength, obsEpochs[i].AEle[prn], obsEpochs[i].BEle[prn]);
                                diffPrn = diffPrn - cor;
                                // Single difference in cycles: the satellite's phase less its
                                // modelled difference divided by the wavelength, minus the same
                                // quantity for the reference satellite.
                                dif1 = (obsEpochs[i].L1[prn] - diffPrn / wl) - (obsEpochs[i].L1[refPRN] - diff_1 / wl);

                                // dif11 is the change since the last accepted epoch. It stays 0 at
                                // a satellite's first accepted epoch, so that epoch is never
                                // flagged.
                                if (prev1[prn, 0] >= 0)
                                    dif11 = dif1 - prev1[prn, 4];
                            }
                            if ((lnCycles == 2) || (solveMode == StaticSloveMode.L2))
                            {
                                tempWL = 1.6469444444444445;
                                wl = SignalConstants.GpsL2Wavelength;
                                obsEpochs[i].GetPhaseModSdf(tempWL, prn, basePosition, RefAprons, out modPrn, out diffPrn);
                                cor = ComputeHeightCorrection(0, 1, SignalConstants.GpsL1Wavelength, SignalConstants.GpsL2Wavelength, obsEpochs[i].AEle[prn], obsEpochs[i].BEle[prn]);
                                diffPrn = diffPrn - cor;
                                dif2 = (obsEpochs[i].L2[prn] - diffPrn / wl) - (obsEpochs[i].L2[refPRN] - diff_2 / wl);

                                if (prev2[prn, 0] >= 0)
                                    dif22 = dif2 - prev2[prn, 4];
                            }

                            // The smaller of the adaptive limit and the configured cycle limit
                            // applies. For example, limit 0.05 and cyclelimit 0.3 give 0.05.
                            double limitnw = limit[prn];
                            if (cyclelimit < limitnw)
                                limitnw = cyclelimit;
                            if (Math.Abs(dif11) > limitnw || Math.Abs(dif22) > limitnw)
                            {
                                // A jump right after a short good run (fewer than timeTol epochs)
                                // discards that run. For example, with timeTol 10, nL1 = 3 and i =
                                // 50, epochs 47..49 are removed for this PRN, the segment closes
                                // at 46, and a new one starts at 50.
                                if ((nL1[prn] > 0) && (nL1[prn] < timeTol))
                                {
                                    //把之前的历元丢掉
                                    for (int r = i - nL1[prn]; r < i; r++)
                                    {
                                        if (obsEpochs[r].prnForSolve.Contains(prn))
                                        {
                                            obsEpochs[r].prnForSolve.Remove(prn);
                                            delN1[prn]++;
                                            num[prn]--;
                                            if (lnCycles == 2)
                                            {
                                                delN1[prn]++;
                                                num[prn]--;
                                            }
                                        }
                                    }
                                    // Computed before nL1 is reset, so the segment ends just before the removed run.
                                    cycle_end[prn] = i - nL1[prn] - 1;
                                    nL1[prn] = 1;
                                    nL2[prn] = 0;
                                    prev1[prn, 0] = i;
                                    prev1[prn, 4]= dif1;
                                    prev2[prn, 0] = i;
                                    prev2[prn, 4]= dif2;
                                    dif11 = 0.0;
                                    dif22 = 0.0;
                                    // The span test keeps segments of at least timeTol epochs
                                    // inclusive. For example, with timeTol 10, begin 100 and end
                                    // 109 gives 9 ≥ 9.
                                    if (cycle_end[prn] - cycle_beg[prn] >= timeTol - 1)
                                    {
                                        AmbiguityParm ambtemp = new AmbiguityParm(prn, cycle_beg[prn], cycle_end[prn]);
                                        solvedAmbs.Add(ambtemp);
                                    }
                                    cycle_beg[prn] = i;
                                }
                                else if (nL2[prn] >= timeTol)
                                {
                                    //把之前的历元丢掉
                                    for (int r = i - nL2[prn]; r < i; r++)
                                    {
                                        if (obsEpochs[r].prnForSolve.Contains(prn))
                                        {
                                            obsEpochs[r].prnForSolve.Remove(prn);
                                            delN1[prn]++;
                                            if (lnCycles == 2)
                                                delN1[prn]++;
                                        }
                                    }
                                    cycle_end[prn] = i - nL2[prn] - 1;
                                    nL1[prn] = 1;
                                    nL2[prn] = 0;
                                    prev1[prn, 0] = i;
                                    prev1[prn, 4] = dif1;
                                    prev2[prn, 0] = i;
                                    prev2[prn, 4] = dif2;
                                    dif11 = 0.0;
                                    dif22 = 0.0;
                                    if (cycle_end[prn] - cycle_beg[prn] >= timeTol - 1)
                                    {
                                        AmbiguityParm ambtemp = new AmbiguityParm(prn, cycle_beg[prn], cycle_end[prn]);
                                        solvedAmbs.Add(ambtemp);
                                    }
                                    cycle_beg[prn] = i;
                                }
                                else
                                {
                                    // Otherwise the jump is judged on its own. Above 0.7 cycles it
                                    // is taken as an integer slip (2.3 becomes 2). A smaller jump
                                    // that is still over the limit removes only this epoch's
                                    // observation, and continue leaves prev pointing at the last
                                    // accepted epoch.
                                    nL2[prn]++;
                                    nL1[prn] = 0;

                                    bool isSlip1 = false;
                                    if (Math.Abs(dif11) > limitnw)
                                    {
                                        if (Math.Abs(dif11) > 0.7)
                                        {
                                            isSlip1 = true;
                                            obsDif1[prn] = Math.Round(dif11);
                                            slipNum1[prn]++;
                                        }
                                        else
                                        {
                                            if (obsEpochs[i].prnForSolve.Contains(prn))
                                            {
                                                obsEpochs[i].prnForSolve.Remove(prn);
                                            }
                                            delN1[prn]++;
                                            if (lnCycles == 2)
                                                delN1[prn]++;
                                            continue;
                                        }
                                    }
                                    if (Math.Abs(dif22) > limitnw)
                                    {
                                        if (Math.Abs(dif22) > 0.7)
                                        {
                                            obsDif2[prn] = Math.Round(dif22);
                                            slipNum2[prn]++;
                                        }
                                        else
                                        {
                                            // If L2 turns out to be an outlier, the L1 slip
                                            // counted at this epoch is undone so the slip counts
                                            // match the removed observation.
                                            if (isSlip1)
                                            {
                                                obsDif1[prn] = 0;
                                                slipNum1[prn]--;
                                            }

                                            if (obsEpochs[i].prnForSolve.Contains(prn))
                                            {
                                                obsEpochs[i].prnForSolve.Remove(prn);
                                            }
                                            delN1[prn]++;
                                            if (lnCycles == 2)
                                                delN1[prn]++;
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                nL1[prn]++;
                                nL2[prn] = 0;
                            }
                            if (cycle_beg[prn] == -1)
                                cycle_beg[prn] = i;
                            cycle_end[prn] = i;

                            // Residual after the rounded slip (for example 2.3 − 2 = 0.3) feeds
                            // the sum of squares behind the next threshold.
                            dif11 = dif11 - obsDif1[prn];
                            dif22 = dif22 - obsDif2[prn];
                            BL[prn] = BL[prn] + dif11 * dif11 + dif22 * dif22;
                            // The raw difference, still containing this epoch's slip, is stored,
                            // so the next epoch compares like with like and the same slip is not
                            // flagged twice.
                            prev1[prn, 0] = i;
                            prev1[prn, 4] = dif1;
                            prev2[prn, 0] = i;
                            prev2[prn, 4] = dif2;

                            // The slips are accumulated within this iteration and subtracted from
                            // this PRN's L1/L2 in place at each accepted epoch. Later iterations
                            // read the corrected values.
                            Turbo_nL1[prn] = Turbo_nL1[prn] + obsDif1[prn];
                            Turbo_nL2[prn] = Turbo_nL2[prn] + obsDif2[prn];

                            obsEpochs[i].L1[prn] = obsEpochs[i].L1[prn] - Turbo_nL1[prn];
                            obsEpochs[i].L2[prn] = obsEpochs[i].L2[prn] - Turbo_nL2[prn];

                            //数量统计
                            num[prn]++;
                            if (lnCycles == 2)
                                num[prn]++;
                        }
                    }
                    //处理没有被处理的片段
                    for (int r1 = 0; r1 < cycle_beg.Length; r1++)
                    {
                        if (cycle_end[r1] - cycle_beg[r1] >= timeTol - 1)
                        {
                            AmbiguityParm ambtemp = new AmbiguityParm(r1, cycle_beg[r1], cycle_end[r1]);
                            solvedAmbs.Add(ambtemp);
                        }
                    }

                    solvedAmbs.Sort();
                    for (int ii = 0; ii < MAX_PRN; ii++)
                    {
                        int prn = ii;
                        // delN2 and delN3 total the L1 and L2 slip counts across iterations for
                        // this period; delN1 totals removed observations.
                        delN2[prn] = delN2[prn] + slipNum1[prn];
                        delN3[prn] = delN3[prn] + slipNum2[prn];
                    }
                    
                    bool contin = true;
                    for (int m = 0; m < BL.Length; m++)
                    {
                        // With no observations, BL is set so that the limit stays unchanged, which
                        // counts as converged without adding the PRN to droped.
                        if (num[m] == 0)
                            BL[m] = limit[m] / LIMIT;
                        else
                            BL[m] = Math.Sqrt(BL[m] / num[m]);
                        // A PRN whose threshold moved by 0.001 or more has its segments discarded,
                        // so they are rebuilt next iteration. For example, with LIMIT 0.5 and an
                        // RMS of 0.1, the new limit 0.05 differs from 0.5.
                        if (Math.Abs((limit[m] - BL[m] * LIMIT)) >= 0.001)
                        {
                            contin = false;
                            for (int n = 0; n < solvedAmbs.Count; n++)
                            {
                                if (solvedAmbs[n].Prn == m)
                                {
                                    solvedAmbs.RemoveAt(n);
                                    n--;
                                }
                            }
                        }
                        else
                        {
                            if (num[m] != 0)
                                droped.Add(m);
                        }
                    }
                    // Stops when every threshold is stable. After ten iterations without that, the
                    // PRNs that still changed in the last pass keep no segments.
                    if (contin)
                    {
                        break;
                    }
                }

                this.ambiguities.AddRange(solvedAmbs);
            }
        }

        /// <summary>
        /// Pairs an integer index with a double value.
        /// </summary>
        private struct CycleSlipRecord
        {
            public int Index;
            public double Value;
        }
    }
}
