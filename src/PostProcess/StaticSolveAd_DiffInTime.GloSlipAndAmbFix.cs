/*
 * Detects and repairs cycle slips in GLONASS carrier observations, splits each satellite's data
 * into continuous ambiguity arcs, and then ties those arcs to a per-period reference satellite
 * whose ambiguity is estimated from code and phase. iFixGLOSlips walks the epochs in order and,
 * for each satellite, forms the change in an observed-minus-modelled phase residual since its last
 * epoch. It passes the set of changes to ClusterResiduals, which groups them and reports the
 * satellites that disagree with the majority. A satellite that disagrees either gets an integer
 * correction, subtracted from L1/L2 at this and all later epochs, or has its arc closed and a new
 * one opened; closed arcs that are long enough are appended to ambiguities. iFixGLOSdRefAmb works
 * on the arcs iFixGLOSlips has put there: it estimates integers for the reference satellite's arcs
 * and, using GetComArea, replaces each other GLONASS arc lying inside a period by its overlaps
 * with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;
using Position;

namespace PostProcess
{
    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// GLONASS周跳探测与修复(每组时间内看到的卫星进行综合处理)
        /// </summary>
        public void iFixGLOSlips()
        {
            //单频或双频处理
            int LorW = 1;
            // LorW is 2 for any mode other than single-frequency L1 or L2; every later branch runs
            // its L1 part when LorW is 2 or the mode is L1, and its L2 part when LorW is 2 or the
            // mode is L2.
            if (solveMode == StaticSloveMode.L1 || solveMode == StaticSloveMode.L2)
                LorW = 1;
            else
                LorW = 2;

            //设定短历元的最少长度
            double LittleCommonLength = this.Staticline.SolveConfig.MinSloveEpoch;

            SpatialPosition mRovSpatialPosition = RoverPosition.Clone();
            //各卫星上一次观测到的历元及其探测量
            double[,] LMW = new double[135, 2];
            // Column 0 of LMW (L1) and LMWib (L2) holds the epoch index at which the satellite was
            // last carried forward, with -1 meaning none in the current period; column 1 holds
            // that epoch's residual less the correction applied there, which the next epoch
            // differences against.
            double[,] LMWib = new double[135, 2];
            //记录当前历元修复的改正数
            double[] numCor = new double[135];
            // numCor and numCorWL hold this epoch's integer L1 and L2 corrections in cycles; they
            // are cleared for each used satellite at the start of every epoch.
            double[] numCorWL = new double[135];
            // Running totals of every correction applied so far; each new epoch subtracts them
            // from the raw L1/L2 first, so a repaired slip stays repaired for the rest of the
            // data.
            double[] carrierHistorySDPhase = new double[135];
            double[] carrierHistorySDPhaseB = new double[135];  //已修复周跳的L2累计改正数
            // numCy counts consecutive epochs passed without a slip since a restart, and numN
            // counts epochs since the last repair or, after a gap, the missing epochs; together
            // they decide whether a flagged satellite is repaired or its arc is cut.
            int[] numCy = new int[135];
            int[] numN = new int[135];
            // Start and end epoch of each satellite's current arc, -1 when none is open; an arc is
            // stored only when end - begin >= LittleCommonLength - 1, e.g. with a minimum of 10 an
            // arc from epoch 5 to 14 qualifies.
            int[] numBeginIndex = new int[135];
            int[] numEndIndex = new int[135];
            //初始化检查点
            int checkPoint = -1;

            //遍历所有历元进行周跳探测
            for (int i = 0; i < this.obsEpochs.Count; ++i)
            {
                //判别当前历元是否在可用历元中，如果在，获取其所在的时间段
                int VeraListIndex = -1;
                // Linear search for the solve period containing epoch i; the first matching period
                // wins.
                for (int j = 0; j < this.solvePeriods.Count; ++j)
                {
                    if (i >= this.solvePeriods[j].StartIndex && i <= this.solvePeriods[j].EndIndex)   //当前历元记录在可用历元列表中
                    {
                        VeraListIndex = j;
                        break;
                    }
                }
                if (VeraListIndex == -1)    //如果当前历元不在可用历元列表中，进入下一历元解算
                    continue;
                //遇到一个新的可用历元段
                if (VeraListIndex != checkPoint)
                {
                    // Entering a new period, including the first usable epoch because checkPoint
                    // starts at -1, closes every open arc and clears the last-epoch markers, so
                    // residual differences never span two periods.
                    for (int prn = 0; prn < 135; ++prn)
                    {
                        if (prn < 35 || prn > 67)
                        {
                            continue;
                        }
                        //该卫星上一段连续观测的长度满足最少历元数时保存其模糊度
                        if (numEndIndex[prn] - numBeginIndex[prn] >= LittleCommonLength - 1 && numEndIndex[prn] > -1 && numBeginIndex[prn] > -1)
                        {
                            AmbiguityParm ap = new AmbiguityParm(prn, numBeginIndex[prn], numEndIndex[prn]);
                            this.ambiguities.Add(ap);
                        }
                        // Resetting to -1 makes the update loop at the end of the epoch open a
                        // fresh arc for the satellite.
                        numBeginIndex[prn] = -1;
                        numEndIndex[prn] = -1;
                        LMW[prn, 0] = -1;
                        LMWib[prn, 0] = -1;
                    }
                }
                checkPoint = VeraListIndex; //更新检查点
                //构建各卫星周跳探测量
                List<int> prnCandiLust1 = new List<int>();
                // Each entry pairs a satellite with the number of epochs since it was last seen,
                // for satellites reappearing after a gap.
                List<int[]> prnCandiLust2 = new List<int[]>();
                double wavelength = 1;
                double B1_GLO = 0.19029367279836487;
                double[] eph;
                // Per-epoch residuals (L1Mput, L2Mput) and their changes since each satellite's
                // last epoch (LGF1, LGF2), indexed by prn.
                double[] L1Mput = new double[135];
                double[] L2Mput = new double[135];
                double[] LGF1 = new double[135];
                double[] LGF2 = new double[135];
                for (int prnIndex = 0; prnIndex < obsEpochs[i].prnForSolve.Count; ++prnIndex)
                {
                    int prn = obsEpochs[i].prnForSolve[prnIndex];
                    // Corrections are per epoch; only those set by the repair steps below reach
                    // the update loop.
                    numCor[prn] = 0;
                    numCorWL[prn] = 0;
                    //还原修复周跳
                    obsEpochs[i].L1[prn] -= carrierHistorySDPhase[prn];
                    // Removing the accumulated corrections before the residual is formed makes it
                    // comparable with the stored previous residual, which already had the same
                    // totals taken off.
                    obsEpochs[i].L2[prn] -= carrierHistorySDPhaseB[prn];

                    if ((LorW == 2) || (solveMode == StaticSloveMode.L1))
                    {
                        if (prn > 35 && prn < 67)
                        {
                            wavelength = Constant.GetGloL1Fre(this.obsEpochs[i].channel[prn]);
                            B1_GLO = Constant.GetGloL1B1(this.obsEpochs[i].channel[prn]);
                            // The value passed to GetPhaseModSdf as wavelength is the constant
                            // divided by the square of the channel's L1 frequency value.
                            wavelength = 2.4819481764e+18 / (wavelength * wavelength);
                            // GetPhaseModSdf returns the modelled quantity for this satellite
                            // between the base and rover positions in L1Mput; the height
                            // correction is then taken off it.
                            this.obsEpochs[i].GetPhaseModSdf(wavelength, prn, this.basePosition, mRovSpatialPosition, out eph, out L1Mput[prn]);
                            double dRelLightPath = this.ComputeHeightCorrection(1, 0, Constant.GetGloL1B1(this.obsEpochs[i].channel[prn]), Constant.GetGloL2B2(this.obsEpochs[i].channel[prn]), this.obsEpochs[i].AEle[prn],
                                this.obsEpochs[i].BEle[prn]);
                            L1Mput[prn] -= dRelLightPath;
                            // The residual is the phase scaled by the channel's L1 factor minus
                            // that model, so a slip of n cycles shifts it by n times GetGloL1B1.
                            L1Mput[prn] = B1_GLO * this.obsEpochs[i].L1[prn] - L1Mput[prn];
                            // Differences are formed only when the satellite already has an
                            // earlier epoch in this period.
                            if (LMW[prn, 0] != -1)
                            {
                                double dL = i - LMW[prn, 0];
                                // dL is 1 for a satellite seen in the previous epoch; a larger
                                // value means it missed dL - 1 epochs.
                                if (dL == 1)
                                {
                                    prnCandiLust1.Add(prn);
                                }
                                else
                                {
                                    int[] mInt = new int[2];
                                    mInt[0] = prn;
                                    mInt[1] = (int)dL;
                                    prnCandiLust2.Add(mInt);
                                    // numN records the missing epochs: last seen at epoch 10 and
                                    // now at epoch 14 gives dL 4 and numN 3.
                                    numN[prn] = (int)(i - LMW[prn, 0] - 1);
                                    numCy[prn] = 0;
                                }
                                // Even after a gap the change is taken against the last stored
                                // residual; the gap loop below compares it with the other
                                // satellites' changes over the same span.
                                LGF1[prn] = L1Mput[prn] - LMW[prn, 1];
                            }
                        }
                    }
                    if ((LorW == 2) || (solveMode == StaticSloveMode.L2))
                    {
                        if (prn > 35 && prn < 67)
                        {
                            // Same construction for L2, using the channel's L2 frequency and
                            // GetGloL2B2 as the scale.
                            wavelength = 2.4819481764e+18 / (Constant.GetGloL2Fre(this.obsEpochs[i].channel[prn]) * Constant.GetGloL2Fre(this.obsEpochs[i].channel[prn]));
                            B1_GLO = Constant.GetGloL2B2(this.obsEpochs[i].channel[prn]);
                            this.obsEpochs[i].GetPhaseModSdf(wavelength, prn, this.basePosition, mRovSpatialPosition, out eph, out L2Mput[prn]);
                            double dRelLightPath = this.ComputeHeightCorrection(0, 1, Constant.GetGloL1B1(this.obsEpochs[i].channel[prn]), Constant.GetGloL2B2(this.obsEpochs[i].channel[prn]), this.obsEpochs[i].AEle[prn],
                                this.obsEpochs[i].BEle[prn]);
                            L2Mput[prn] -= dRelLightPath;
                            L2Mput[prn] = B1_GLO * this.obsEpochs[i].L2[prn] - L2Mput[prn];
                            // Only LGF2 is formed here; the consecutive and gap lists are built in
                            // the L1 branch.
                            if (LMWib[prn, 0] != -1)
                            {
                                LGF2[prn] = L2Mput[prn] - LMWib[prn, 1];
                            }
                        }
                    }
                }
                // corIon1 and corIon2 receive the mean change of the majority cluster, the common
                // part removed before a slip is rounded to cycles.
                double corIon1 = 0;
                List<int> prnCandiLustG1 = new List<int>();
                double corIon2 = 0;
                List<int> prnCandiLustG2 = new List<int>();
                // A frequency that is not processed keeps flag 1, so it never vetoes the other
                // one.
                int flagG1 = 1;
                int flagG2 = 1;
                if ((LorW == 2) || (solveMode == StaticSloveMode.L1))
                {
                    // Only satellites seen in the previous epoch are clustered here; satellites
                    // returning from a gap are handled one by one later.
                    flagG1 = this.ClusterResiduals(prnCandiLust1, LGF1, ref corIon1, ref prnCandiLustG1, 1);
                }
                if ((LorW == 2) || (solveMode == StaticSloveMode.L2))
                {
                    flagG2 = this.ClusterResiduals(prnCandiLust1, LGF2, ref corIon2, ref prnCandiLustG2, 2);
                }
                // With no slip on either frequency, each consecutive satellite extends its clean
                // run.
                if (flagG1 == 1 && flagG2 == 1)
                {
                    foreach (int prn in prnCandiLust1)
                    {
                        numCy[prn] += 1;
                        numN[prn] = 0;
                    }
                }
                else if (flagG1 == -1 || flagG2 == -1)
                {
                    // When either frequency cannot be decided, every consecutive satellite is
                    // treated as slipped and its arc restarts at this epoch, without repair.
                    foreach (int prn in prnCandiLust1)
                    {
                        int csc = 0;
                        //判断是否是修复重新开始时间
                        if (numCy[prn] > 0 && numCy[prn] < LittleCommonLength)
                        {
                            // A clean run since the last restart that is shorter than the minimum
                            // is dropped from those earlier epochs' solve lists, and the arc is
                            // cut before them.
                            for (int sca = i - numCy[prn]; sca < i; ++sca)
                            {
                                if (this.obsEpochs[sca].prnForSolve.Contains(prn))
                                {
                                    this.obsEpochs[sca].prnForSolve.Remove(prn);
                                }
                            }
                            csc = numCy[prn];
                        }
                        else if (numN[prn] >= LittleCommonLength)
                        {
                            // If at least the minimum number of epochs has passed since the last
                            // repair or gap, those epochs are dropped instead.
                            for (int sca = i - numN[prn]; sca < i; ++sca)
                            {
                                if (this.obsEpochs[sca].prnForSolve.Contains(prn))
                                    this.obsEpochs[sca].prnForSolve.Remove(prn);
                            }
                            csc = numN[prn];
                        }
                        // The restart counts as one clean epoch.
                        numCy[prn] = 1;
                        numN[prn] = 0;

                        // The closed arc ends before the discarded epochs: with i 30 and csc 4 it
                        // ends at 25, epochs 26 to 29 having been removed.
                        numEndIndex[prn] = i - csc - 1;
                        if (numEndIndex[prn] - numBeginIndex[prn] >= LittleCommonLength - 1 && numEndIndex[prn] > -1 && numBeginIndex[prn] > -1)
                        {
                            AmbiguityParm ap = new AmbiguityParm(prn, numBeginIndex[prn], numEndIndex[prn]);
                            this.ambiguities.Add(ap);
                        }
                        // The new arc opens at the current epoch.
                        numBeginIndex[prn] = i;
                    }
                }
                else
                {
                    //合并两个频率上探测出周跳的卫星
                    List<int> prnSlipList = new List<int>(prnCandiLustG1);
                    // A satellite flagged on both frequencies appears once in the merged list.
                    foreach (int prn in prnCandiLustG2)
                    {
                        if (prnSlipList.IndexOf(prn) == -1)
                            prnSlipList.Add(prn);
                    }
                    // Satellites in the majority cluster are not in this list, and their counters
                    // are left unchanged for this epoch.
                    foreach (int prn in prnSlipList)
                    {
                        // Same cut as in the undecidable case when a recent restart has too short
                        // a clean run.
                        if (numCy[prn] > 0 && numCy[prn] < LittleCommonLength)
                        {
                            for (int sca = i - numCy[prn]; sca < i; ++sca)
                            {
                                if (this.obsEpochs[sca].prnForSolve.Contains(prn))
                                {
                                    this.obsEpochs[sca].prnForSolve.Remove(prn);
                                }
                            }
                            int csc = numCy[prn];
                            numCy[prn] = 1;
                            numN[prn] = 0;
                            numEndIndex[prn] = i - csc - 1;
                            if (numEndIndex[prn] - numBeginIndex[prn] >= LittleCommonLength - 1 && numEndIndex[prn] > -1 && numBeginIndex[prn] > -1)
                            {
                                AmbiguityParm ap = new AmbiguityParm(prn, numBeginIndex[prn], numEndIndex[prn]);
                                this.ambiguities.Add(ap);
                            }
                            numBeginIndex[prn] = i;
                        }
                        else if (numN[prn] >= LittleCommonLength)
                        {
                            // Same cut when at least the minimum number of epochs has passed since
                            // the last repair.
                            for (int sca = i - numN[prn]; sca < i; ++sca)
                            {
                                if (this.obsEpochs[sca].prnForSolve.Contains(prn))
                                    this.obsEpochs[sca].prnForSolve.Remove(prn);
                            }
                            int csc = numN[prn];
                            numCy[prn] = 1;
                            numN[prn] = 0;
                            numEndIndex[prn] = i - csc - 1;
                            if (numEndIndex[prn] - numBeginIndex[prn] >= LittleCommonLength - 1 && numEndIndex[prn] > -1 && numBeginIndex[prn] > -1)
                            {
                                AmbiguityParm ap = new AmbiguityParm(prn, numBeginIndex[prn], numEndIndex[prn]);
                                this.ambiguities.Add(ap);
                            }
                            numBeginIndex[prn] = i;
                        }
                        else
                        {
                            // Otherwise the slip is repaired: numN counts epochs from this repair
                            // and the clean run is reset.
                            numN[prn]++;
                            numCy[prn] = 0;

                            double tmpaaa = 0;
                            double cycles = 0;
                            bool isL1Fixed = false;
                            if (prnCandiLustG1.Contains(prn))
                            {
                                tmpaaa = Constant.GetGloL1B1(this.obsEpochs[i].channel[prn]);
                                // The cycle count is the satellite's change minus the common
                                // change, divided by the channel factor and rounded: with a factor
                                // of 0.19, a change of 0.97 and a common change of 0.02 give
                                // round(5.0) = 5 cycles.
                                cycles = Math.Round((LGF1[prn] - corIon1) / tmpaaa);
                                // A flagged change that rounds to zero cycles is not corrected;
                                // the satellite is dropped from this epoch's solve list instead.
                                if (cycles == 0 && this.obsEpochs[i].prnForSolve.Contains(prn))
                                {
                                    this.obsEpochs[i].prnForSolve.Remove(prn);
                                }
                                else
                                {
                                    isL1Fixed = true;
                                    numCor[prn] = cycles;
                                }
                            }
                            if (prnCandiLustG2.Contains(prn))
                            {
                                tmpaaa = Constant.GetGloL2B2(this.obsEpochs[i].channel[prn]);
                                // L2 uses its own common change corIon2 and the GetGloL2B2 factor.
                                cycles = Math.Round((LGF2[prn] - corIon2) / tmpaaa);
                                if (cycles == 0 && this.obsEpochs[i].prnForSolve.Contains(prn))
                                {
                                    // A zero on L2 also withdraws an L1 correction made in this
                                    // epoch, so the satellite leaves the epoch uncorrected and
                                    // unused.
                                    if (isL1Fixed)
                                        numCor[prn] = 0;
                                    this.obsEpochs[i].prnForSolve.Remove(prn);
                                }
                                else
                                {
                                    numCorWL[prn] = cycles;
                                }
                            }
                        }
                    }
                }
                // Each satellite returning from a gap is tested against the satellites used at
                // both epochs, with every satellite differenced over the same span of cutTime
                // epochs.
                for (int listIndex = 0; listIndex < prnCandiLust2.Count; ++listIndex)
                {
                    flagG1 = flagG2 = 1;
                    int prnIndex = prnCandiLust2[listIndex][0];
                    int cutTime = prnCandiLust2[listIndex][1];
                    // Candidates are the GLONASS satellites used at the earlier epoch that are
                    // also used now; the index steps back after each removal so that no entry is
                    // skipped.
                    List<int> prnCandiLust = new List<int>(this.obsEpochs[i - cutTime].prnForSolve);
                    for (int pIndex = 0; pIndex < prnCandiLust.Count; ++pIndex)
                    {
                        if (this.obsEpochs[i].prnForSolve.Contains(prnCandiLust[pIndex]) == false)
                        {
                            prnCandiLust.Remove(prnCandiLust[pIndex]);
                            pIndex--;
                        }
                        else if (prnCandiLust[pIndex] < 35 || prnCandiLust[pIndex] > 67)
                        {
                            prnCandiLust.Remove(prnCandiLust[pIndex]);
                            pIndex--;
                        }
                    }
                    // eleIP temporarily holds each satellite's residual at the earlier epoch.
                    double eleIP = 0;
                    for (int pIndex = 0; pIndex < prnCandiLust.Count; ++pIndex)
                    {
                        int prn = prnCandiLust[pIndex];
                        // The returning satellite keeps the change already computed against its
                        // own stored residual.
                        if (prn == prnIndex)
                            continue;
                        if ((LorW == 2) || (solveMode == StaticSloveMode.L1))
                        {
                            if (prn > 35 && prn < 67)
                            {
                                wavelength = Constant.GetGloL1Fre(this.obsEpochs[i - cutTime].channel[prn]);
                                wavelength = 2.4819481764e+18 / (wavelength * wavelength);
                                B1_GLO = Constant.GetGloL1B1(this.obsEpochs[i - cutTime].channel[prn]);
                                // The earlier epoch's residual is rebuilt from that epoch's
                                // channel, phase and elevations, and then subtracted from the
                                // current residual.
                                this.obsEpochs[i - cutTime].GetPhaseModSdf(wavelength, prn, this.basePosition, mRovSpatialPosition, out eph, out eleIP);
                                double dRelLightPath = this.ComputeHeightCorrection(1, 0, Constant.GetGloL1B1(this.obsEpochs[i - cutTime].channel[prn]), Constant.GetGloL2B2(this.obsEpochs[i - cutTime].channel[prn]), this.obsEpochs[i - cutTime].AEle[prn],
                                this.obsEpochs[i - cutTime].BEle[prn]);
                                eleIP -= dRelLightPath;
                                eleIP = B1_GLO * this.obsEpochs[i - cutTime].L1[prn] - eleIP;
                                // This replaces the other satellite's one-epoch change in LGF1
                                // with its change over the gap.
                                LGF1[prn] = L1Mput[prn] - eleIP;
                            }
                        }
                        if ((LorW == 2) || (solveMode == StaticSloveMode.L2))
                        {
                            if (prn > 35 && prn < 67)
                            {
                                wavelength = Constant.GetGloL2Fre(this.obsEpochs[i - cutTime].channel[prn]);
                                wavelength = 2.4819481764e+18 / (wavelength * wavelength);
                                B1_GLO = Constant.GetGloL2B2(this.obsEpochs[i - cutTime].channel[prn]);
                                this.obsEpochs[i - cutTime].GetPhaseModSdf(wavelength, prn, this.basePosition, mRovSpatialPosition, out eph, out eleIP);
                                double dRelLightPath = this.ComputeHeightCorrection(0, 1, Constant.GetGloL1B1(this.obsEpochs[i - cutTime].channel[prn]), Constant.GetGloL2B2(this.obsEpochs[i - cutTime].channel[prn]), this.obsEpochs[i - cutTime].AEle[prn],
                                this.obsEpochs[i - cutTime].BEle[prn]);
                                eleIP -= dRelLightPath;
                                eleIP = B1_GLO * this.obsEpochs[i - cutTime].L2[prn] - eleIP;
                                LGF2[prn] = L2Mput[prn] - eleIP;
                            }
                        }
                    }
                    // The same clustering runs on the gap changes, overwriting corIon1/corIon2 and
                    // the flagged lists.
                    if ((LorW == 2) || (solveMode == StaticSloveMode.L1))
                    {
                        flagG1 = this.ClusterResiduals(prnCandiLust, LGF1, ref corIon1, ref prnCandiLustG1, 1);
                    }
                    if ((LorW == 2) || (solveMode == StaticSloveMode.L2))
                    {
                        flagG2 = this.ClusterResiduals(prnCandiLust, LGF2, ref corIon2, ref prnCandiLustG2, 2);
                    }
                    // Only the returning satellite's counters change in this loop.
                    if (flagG1 == 1 && flagG2 == 1)
                    {
                        numCy[prnIndex] += 1;
                        numN[prnIndex] = 0;
                    }
                    else if (flagG1 == -1 || flagG2 == -1)
                    {
                        // An undecidable result cuts the arc at the last epoch before the gap:
                        // numN was set to cutTime - 1, so last seen at 10 and now at 14 gives an
                        // end of 14 - 3 - 1 = 10.
                        int csc = numN[prnIndex];
                        numCy[prnIndex] = 1;
                        numN[prnIndex] = 0;
                        numEndIndex[prnIndex] = i - csc - 1;
                        if (numEndIndex[prnIndex] - numBeginIndex[prnIndex] >= LittleCommonLength - 1 && numEndIndex[prnIndex] > -1 && numBeginIndex[prnIndex] > -1)
                        {
                            AmbiguityParm ap = new AmbiguityParm(prnIndex, numBeginIndex[prnIndex], numEndIndex[prnIndex]);
                            this.ambiguities.Add(ap);
                        }
                        numBeginIndex[prnIndex] = i;
                    }
                    else if (prnCandiLustG1.Contains(prnIndex) || prnCandiLustG2.Contains(prnIndex))
                    {
                        // A gap of at least the minimum length closes the arc at the last epoch
                        // seen and opens a new one here.
                        if (numN[prnIndex] >= LittleCommonLength)
                        {
                            for (int sca = i - numN[prnIndex]; sca < i; ++sca)
                            {
                                if (this.obsEpochs[sca].prnForSolve.Contains(prnIndex))
                                    this.obsEpochs[sca].prnForSolve.Remove(prnIndex);
                            }
                            int csc = numN[prnIndex];
                            numCy[prnIndex] = 1;
                            numN[prnIndex] = 0;
                            numEndIndex[prnIndex] = i - csc - 1;
                            if (numEndIndex[prnIndex] - numBeginIndex[prnIndex] >= LittleCommonLength - 1 && numEndIndex[prnIndex] > -1 && numBeginIndex[prnIndex] > -1)
                            {
                                AmbiguityParm ap = new AmbiguityParm(prnIndex, numBeginIndex[prnIndex], numEndIndex[prnIndex]);
                                this.ambiguities.Add(ap);
                            }
                            numBeginIndex[prnIndex] = i;
                        }
                        else
                        {
                            // A shorter gap with a detected slip is repaired with the same
                            // rounding as for consecutive satellites, but without the zero-cycle
                            // check.
                            numN[prnIndex]++;
                            numCy[prnIndex] = 0;

                            double tmpaaa = 0;
                            if (prnCandiLustG1.Contains(prnIndex))
                            {
                                tmpaaa = Constant.GetGloL1B1(this.obsEpochs[i].channel[prnIndex]);
                                numCor[prnIndex] = Math.Round((LGF1[prnIndex] - corIon1) / tmpaaa);
                            }
                            if (prnCandiLustG2.Contains(prnIndex))
                            {
                                tmpaaa = Constant.GetGloL2B2(this.obsEpochs[i].channel[prnIndex]);
                                numCorWL[prnIndex] = Math.Round((LGF2[prnIndex] - corIon2) / tmpaaa);
                            }
                        }
                    }
                    else
                    {
                        // The returning satellite agrees with the majority, so its clean run
                        // continues.
                        numCy[prnIndex] += 1;
                        numN[prnIndex] = 0;
                    }
                }
                //更新各卫星的历史记录并改正周跳
                for (int prnIndex = 0; prnIndex < this.obsEpochs[i].prnForSolve.Count; ++prnIndex)
                {
                    int prn = this.obsEpochs[i].prnForSolve[prnIndex];
                    if (prn < 35 || prn > 67)
                        continue;
                    // At the first epoch of the data, both counters start from one.
                    if (i == 0)
                    {
                        numCy[prn]++;
                        numN[prn]++;
                    }
                    // An arc opens at the first epoch the satellite is used after a reset, and its
                    // end follows it epoch by epoch.
                    if (numBeginIndex[prn] == -1)
                        numBeginIndex[prn] = i;
                    numEndIndex[prn] = i;
                    // The detection quantities are stored with this epoch's correction applied, so
                    // the next epoch compares values corrected by the same total.
                    LMW[prn, 0] = i;
                    LMW[prn, 1] = L1Mput[prn] - Constant.GetGloL1B1(this.obsEpochs[i].channel[prn]) * numCor[prn];
                    LMWib[prn, 0] = i;
                    LMWib[prn, 1] = L2Mput[prn] - Constant.GetGloL2B2(this.obsEpochs[i].channel[prn]) * numCorWL[prn];
                    //用修复的周跳改正当前历元的载波观测值
                    this.obsEpochs[i].L1[prn] -= numCor[prn];
                    // This epoch's carriers receive the repair in cycles.
                    this.obsEpochs[i].L2[prn] -= numCorWL[prn];
                    // Adding to the totals makes every later epoch remove the same cycles before
                    // its residual is formed.
                    carrierHistorySDPhase[prn] += numCor[prn];
                    carrierHistorySDPhaseB[prn] += numCorWL[prn];
                }
            }
            // After the last epoch, each arc still open is stored if it is long enough.
            for (int prn = 0; prn < numBeginIndex.Length; ++prn )
            {
                if (numEndIndex[prn] - numBeginIndex[prn] >= LittleCommonLength - 1 && numEndIndex[prn] > -1 && numBeginIndex[prn] > -1)
                {
                    AmbiguityParm ap = new AmbiguityParm(prn, numBeginIndex[prn], numEndIndex[prn]);
                    this.ambiguities.Add(ap);
                }
            }
            // Sorting uses AmbiguityParm's own ordering.
            ambiguities.Sort();
        }

        /// <summary>
        /// 对周跳探测量进行聚类，求取参考改正数并找出发生周跳的卫星
        /// </summary>
        /// <returns>1：无周跳；0：有可修复的周跳；-1：无法判断</returns>
        private int ClusterResiduals(List<int> strCandidate, double[] valueListII, ref double refCor, ref List<int> resultPrns, int LorW)
        {
            // The tolerance is 0.05 for the first frequency and 0.06 for the second; any other
            // LorW leaves it at 0, so no two values group.
            double tolerance = 0;
            if (LorW == 1)
                tolerance = 0.05;
            else if (LorW == 2)
                tolerance = 0.06;
            // resultPrns is cleared before any return, so callers see an empty list unless 0 is
            // returned.
            int N = strCandidate.Count;
            resultPrns.Clear();
            // No candidates counts as no slip; one or two candidates cannot form a majority and
            // give -1.
            if (N <= 0)
                return 1;
            if (N < 3)
                return -1;
            List<CycleSlipRecord> prnV = new List<CycleSlipRecord>();
            List<List<CycleSlipRecord>> prnVList = new List<List<CycleSlipRecord>>();
            for (int i = 0; i < N; ++i)
            {
                CycleSlipRecord pv;
                pv.Index = strCandidate[i];
                pv.Value = valueListII[strCandidate[i]];
                prnV.Add(pv);
            }
            // Greedy grouping: the first remaining value seeds a cluster and takes every remaining
            // value within tolerance of that seed, not of the cluster mean; the rest wait for the
            // next seed.
            while (prnV.Count > 0)
            {
                List<CycleSlipRecord> prnT = new List<CycleSlipRecord>();
                prnT.Add(prnV[0]);
                prnV.RemoveAt(0);
                int index = 0;
                while (index < prnV.Count)
                {
                    if (Math.Abs(prnT[0].Value - prnV[index].Value) < tolerance)
                    {
                        prnT.Add(prnV[index]);
                        prnV.RemoveAt(index);
                    }
                    else
                    {
                        index++;
                    }
                }
                prnVList.Add(prnT);
            }
            // A single cluster means all satellites changed alike, so no slip.
            if (prnVList.Count == 1)
                return 1;
            int MaxIndex = 0;
            int MaxCount = prnVList[MaxIndex].Count;
            int DengJiaGeshu = 0;
            // DengJiaGeshu counts the clusters of the largest size; cluster 0 is counted on the
            // first pass, so a tie for largest gives a count above one.
            for (int i = 0; i < prnVList.Count; ++i)
            {
                if (prnVList[i].Count > MaxCount)
                {
                    DengJiaGeshu = 1;
                    MaxCount = prnVList[i].Count;
                    MaxIndex = i;
                }
                else if (prnVList[i].Count == MaxCount)
                    DengJiaGeshu++;
            }
            // Two equally large clusters leave no majority.
            if (DengJiaGeshu > 1)
                return -1;
            // A largest cluster of one means every value stands alone.
            if (prnVList[MaxIndex].Count < 2)
                return -1;
            double sumSum = 0;
            int sscc = prnVList[MaxIndex].Count;
            for (int i = 0; i < sscc; ++i)
            {
                sumSum += prnVList[MaxIndex][i].Value;
            }
            // refCor is the mean of the largest cluster: values 0.01, 0.02, 0.03 and 0.015 grouped
            // against a lone 1.20 give 0.01875, and the satellite with 1.20 is reported.
            refCor = sumSum / sscc;
            for (int i = 0; i < prnVList.Count; ++i)
            {
                if (i == MaxIndex)
                    continue;
                for (int j = 0; j < prnVList[i].Count; ++j)
                {
                    resultPrns.Add(prnVList[i][j].Index);
                }
            }
            // 0 means slips were found on the satellites outside the largest cluster.
            return 0;
        }

        /// <summary>
        /// 修复参考卫星对的单差模糊度
        /// </summary>
        public void iFixGLOSdRefAmb()
        {
            //GLONASS参考卫星
            int GLOSdRefPrn = -1;
            // naF1 collects the reference satellite's arcs for the current period with their
            // estimated values; naF2 collects the split arcs of the other satellites.
            List<AmbiguityParm> naF1 = new List<AmbiguityParm>();
            List<AmbiguityParm> naF2 = new List<AmbiguityParm>();

            //逐个时间段处理其GLONASS参考卫星
            for (int i = 0; i < solvePeriods.Count; ++i)
            {
                // Only naF1 is cleared per period; naF2 accumulates across periods and is added at
                // the end.
                naF1.Clear();
                // Periods without a GLONASS reference satellite are left untouched.
                if (solvePeriods[i].RefSateGlo == -1)
                    continue;
                GLOSdRefPrn = solvePeriods[i].RefSateGlo;
                for (int j = 0; j < ambiguities.Count; ++j)
                {
                    //遍历到参考卫星
                    if (ambiguities[j].Prn == GLOSdRefPrn)
                    {
                        int startIndex = ambiguities[j].StartIndex;
                        int endIndex = ambiguities[j].EndIndex;
                        List<double> dEheck = new List<double>();
                        List<double> dEheckb = new List<double>();
                        //只对有效历元段内的模糊度度进行滑动滤波求取伪距到载波相位的偏差值
                        if (startIndex >= solvePeriods[i].StartIndex && endIndex <= solvePeriods[i].EndIndex)
                        {
                            // For an arc lying wholly inside the period, the code is smoothed with
                            // phase changes and phase minus smoothed code is collected per epoch,
                            // on both frequencies.
                            double preCA = 0;
                            double preCAB = 0;
                            double deltCA = 0;
                            double deltCAB = 0;
                            double c1 = 1;
                            double c11 = 1;
                            int i1 = 0;
                            int i2 = 0;
                            // The channel factors are taken at the arc's first epoch and used for
                            // the whole arc.
                            double dChannel = Constant.GetGloL1B1(this.obsEpochs[startIndex].channel[GLOSdRefPrn]);
                            double dChannelb = Constant.GetGloL2B2(this.obsEpochs[startIndex].channel[GLOSdRefPrn]);
                            // preCA is 0 on the first pass, so the else branch starts the filter
                            // and x - 1 is never read before the arc start.
                            for (int x = startIndex; x <= endIndex; ++x)
                            {
                                //预测伪距值
                                if (preCA != 0 && this.obsEpochs[x].L1[GLOSdRefPrn] != 0 && this.obsEpochs[x - 1].L1[GLOSdRefPrn] != 0)
                                {
                                    // Smoothing weights run 1/2, 1/3, 1/4 ... after a restart: the
                                    // new code value gets weight c1, and the code predicted from
                                    // the previous smoothed value plus the scaled phase change
                                    // gets 1 - c1.
                                    c1 = 1.0 / (i1 + 1);
                                    i1++;
                                    double tempDou = preCA + (this.obsEpochs[x].L1[GLOSdRefPrn] - this.obsEpochs[x - 1].L1[GLOSdRefPrn]) * dChannel;
                                    deltCA = c1 * this.obsEpochs[x].CA[GLOSdRefPrn] + (1 - c1) * tempDou;
                                }
                                else
                                {
                                    // A zero phase in this or the previous epoch, or no previous
                                    // smoothed value, restarts the filter with the raw code.
                                    deltCA = this.obsEpochs[x].CA[GLOSdRefPrn];
                                    c1 = 1;
                                    i1 = 1;
                                }
                                // The L2 filter runs the same way on CY with its own counter.
                                if (preCAB != 0 && this.obsEpochs[x].L2[GLOSdRefPrn] != 0 && this.obsEpochs[x - 1].L2[GLOSdRefPrn] != 0)
                                {
                                    c11 = 1.0 / (i2 + 1);
                                    i2++;
                                    double tempDou = preCAB + (this.obsEpochs[x].L2[GLOSdRefPrn] - this.obsEpochs[x - 1].L2[GLOSdRefPrn]) * dChannelb;
                                    deltCAB = c11 * this.obsEpochs[x].CY[GLOSdRefPrn] + (1 - c11) * tempDou;
                                }
                                else
                                {
                                    deltCAB = this.obsEpochs[x].CY[GLOSdRefPrn];
                                    c11 = 1;
                                    i2 = 1;
                                }

                                // k1 is phase minus smoothed code in cycles of the first
                                // frequency, one ambiguity sample per epoch.
                                double k1 = (this.obsEpochs[x].L1[GLOSdRefPrn] * dChannel - deltCA) / dChannel;
                                double k2 = (this.obsEpochs[x].L2[GLOSdRefPrn] * dChannelb - deltCAB) / dChannelb;
                                dEheck.Add(k1);
                                dEheckb.Add(k2);
                                preCA = deltCA;
                                preCAB = deltCAB;
                            }
                            if (dEheck.Count > 0 || dEheckb.Count > 0)
                            {
                                //计算伪距与相位组合的平均值和中误差，舍弃异常观测值后重新计算，直到没有异常值
                                double meanValue3 = 0;
                                bool isSucceed = false;
                                // The mean and the RMS about the mean are recomputed and every
                                // sample farther than 3.5 RMS is dropped, repeating until a pass
                                // drops none; equal samples give an RMS of 0 and end the loop at
                                // once.
                                while (isSucceed == false)
                                {
                                    double mm = 0;
                                    for (int m = 0; m < dEheck.Count; ++m)
                                    {
                                        mm += dEheck[m];
                                    }
                                    meanValue3 = mm / dEheck.Count;
                                    double squareErrorBZ = 0;
                                    for (int m = 0; m < dEheck.Count; ++m)
                                    {
                                        squareErrorBZ += Math.Pow(dEheck[m] - meanValue3, 2);
                                    }
                                    double nn = Math.Sqrt(squareErrorBZ / dEheck.Count);
                                    isSucceed = true;
                                    // Removing from the end keeps the indices of unchecked samples
                                    // valid.
                                    for (int m = dEheck.Count - 1; m >= 0; --m)
                                    {
                                        double abs = Math.Abs(dEheck[m] - meanValue3);
                                        if (abs > 3.5 * nn)
                                        {
                                            isSucceed = false;
                                            dEheck.RemoveAt(m);
                                        }
                                    }
                                }
                                // An integer is stored only when at least MinSloveEpoch - 1
                                // samples survive; otherwise RefSdAM1 keeps its value.
                                if (dEheck.Count >= Staticline.SolveConfig.MinSloveEpoch - 1)
                                {
                                    this.ambiguities[j].RefSdAM1 = Math.Round(meanValue3);
                                }

                                isSucceed = false;
                                // Same rejection and rounding for the second frequency.
                                while (isSucceed == false)
                                {
                                    double mm = 0;
                                    for (int m = 0; m < dEheckb.Count; ++m)
                                    {
                                        mm += dEheckb[m];
                                    }
                                    meanValue3 = mm / dEheckb.Count;
                                    double squareErrorBZ = 0;
                                    for (int m = 0; m < dEheckb.Count; ++m)
                                    {
                                        squareErrorBZ += Math.Pow(dEheckb[m] - meanValue3, 2);
                                    }
                                    double nn = Math.Sqrt(squareErrorBZ / dEheckb.Count);
                                    isSucceed = true;
                                    for (int m = dEheckb.Count - 1; m >= 0; --m)
                                    {
                                        double abs = Math.Abs(dEheckb[m] - meanValue3);
                                        if (abs > 3.5 * nn)
                                        {
                                            isSucceed = false;
                                            dEheckb.RemoveAt(m);
                                        }
                                    }
                                }
                                if (dEheckb.Count >= Staticline.SolveConfig.MinSloveEpoch - 1)
                                {
                                    this.ambiguities[j].RefSdAM2 = Math.Round(meanValue3);
                                }
                                // The reference arc moves from ambiguities to naF1; j steps back
                                // because RemoveAt shifts the next arc into this slot.
                                naF1.Add(this.ambiguities[j]);
                                this.ambiguities.RemoveAt(j);
                                j--;
                            }
                        }
                    }
                }
                // Each other GLONASS arc inside the period is replaced by its overlaps with the
                // reference arcs.
                for (int j = 0; j < ambiguities.Count; ++j)
                {
                    //判断该卫星是否是GLONASS卫星
                    int prn = ambiguities[j].Prn;
                    if (prn < 35 || prn > 67)
                        continue;
                    int ja = ambiguities[j].StartIndex;
                    int jb = ambiguities[j].EndIndex;
                    //只处理有效历元段内的模糊度
                    if (ja >= solvePeriods[i].StartIndex && jb <= solvePeriods[i].EndIndex)
                    {
                        for (int k = 0; k < naF1.Count; ++k)
                        {
                            int StartB = 0;
                            int EndB = 0;
                            int Index1 = naF1[k].StartIndex;
                            int Length1 = naF1[k].EndIndex;
                            // Example: an arc from 0 to 50 and a reference arc from 20 to 80 give
                            // a new arc from 20 to 50 carrying the reference values, provided 30
                            // epochs meets the minimum.
                            if (GetComArea(ja, jb, Index1, Length1, ref StartB, ref EndB) == true)
                            {
                                AmbiguityParm nAF1 = new AmbiguityParm(ambiguities[j].Prn, StartB, EndB);
                                nAF1.RefSdAM1 = naF1[k].RefSdAM1;
                                nAF1.RefSdAM2 = naF1[k].RefSdAM2;
                                naF2.Add(nAF1);
                            }
                        }
                        // The original arc is removed even when no overlap qualifies, so its data
                        // leaves the ambiguity list.
                        ambiguities.RemoveAt(j);
                        j--;
                    }
                }
            }
            // The reference arcs in naF1 are not added back; the list ends with the untouched arcs
            // plus the new overlap arcs.
            ambiguities.AddRange(naF2);
            ambiguities.Sort();
        }

        /// <summary>
        /// 求两个历元段的公共部分，并判断其长度是否满足修复模糊度的要求
        /// </summary>
        public bool GetComArea(int start1, int end1, int start2, int end2, ref int start, ref int end)
        {
            // Arcs that do not overlap, or meet only at one epoch, have no common part, and start
            // and end are left unchanged.
            if (start2 >= end1 || start1 >= end2)
            {
                return false;
            }
            else
            {
                // The common part runs from the later start to the earlier end.
                start = start1 >= start2 ? start1 : start2;
                end = end1 >= end2 ? end2 : end1;
                // It is accepted when it spans at least MinSloveEpoch epochs counting both ends,
                // the same rule used for storing arcs.
                if (end - start >= Staticline.SolveConfig.MinSloveEpoch - 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
