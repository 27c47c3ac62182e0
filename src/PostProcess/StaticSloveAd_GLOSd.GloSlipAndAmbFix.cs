/*
 * Finds and repairs cycle slips in GLONASS single-difference carrier phase, epoch by epoch. It
 * splits each satellite's track into continuous periods, stored as SdAmParm entries in
 * Ambiguities, then estimates a float ambiguity for each period from carrier-smoothed code.
 * iFixGLOSlips builds an observed-minus-computed (OC) value for each satellite at every epoch and
 * differences it with the value last recorded for that satellite. ClusterByValue then decides
 * whether those differences agree on one common shift. iFixGLOSdAm_Smo reads the periods and
 * corrected phases that iFixGLOSlips leaves behind (it edits observations' L1, L2 and prnForSolve
 * in place), so it runs after it. Per-satellite state sits in 135-slot arrays indexed by prn, and
 * GLONASS satellites occupy indices around 35–67.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using GPSData;
using Position;

namespace PostProcess
{
    /// <summary>
    /// 对GLO系统进行整周模糊度固定
    /// 1.在现有基线解算的基础上，进一步固定GLO系统的整周模糊度解
    /// 2.需要记录下参考卫星的编号和OC残差的大小
    /// 3.候选模糊度的选取和伪距的大小相关
    /// </summary>
    public partial class StaticSloveAd_GLOSd
    {
        /// <summary>
        /// Walks the epochs once, keeping per-prn state across them. For each epoch it finds the
        /// solve period and its GLONASS reference satellite, computes OC values and their change
        /// since the last recorded epoch, and clusters those changes. Satellites outside the
        /// majority get a rounded whole-cycle correction, lose the epoch, or have their period
        /// closed and restarted. Closed periods that span at least MinSloveEpoch epochs become
        /// SdAmParm entries. The corrections are applied to the observations and carried forward to
        /// every later epoch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void iFixGLOSlips()
        {
            int i, j, k;
            // nFres is 2 when both L1 and L2 are processed. In L1 or L2 mode it stays 1, and each
            // frequency block below runs only if nFres == 2 or the mode names that frequency.
            int nFres = 1;//GLO系统只跑一遍
            if (solveMode != StaticSloveMode.L1 && solveMode != StaticSloveMode.L2)
            {
                nFres = 2;//GLO系统跑两遍
            }

            // A period from s to e is stored only when e - s >= MinSloveEpoch - 1, that is, when
            // it holds at least that many epochs. With a minimum of 10, a period from 5 to 14 has
            // 9 >= 9 and is kept, while one from 5 to 13 is dropped.
            double dMinSloveEpoch = Staticline.SolveConfig.MinSloveEpoch;
            double dMaxClcelimit = Staticline.SolveConfig.Cyclelimit;
            double dMaxGrossError = Staticline.SolveConfig.GrossErrorTolerance;

            // The same cloned rover position is passed as the station position to every
            // GetPhaseModSdf call in this method.
            SpatialPosition tmpPos = this.movStation.Clone();//GetPhaseModSdf中使用的是当前卫星的位置
            // Column 0 holds the epoch last recorded for a prn, with -1 meaning none; the reset at
            // each group change writes -1 for indices 35–67. Column 1 holds the OC at that epoch
            // minus the cycle correction found there. The next epoch's residual is measured
            // against this value.
            double[,] l1LastSdOc = new double[135, 2];//第一列存储历元索引，第二列存储OC值
            double[,] l2LastSdOc = new double[135, 2];
            List<int> refSateChanged = new List<int>();

            // These running totals are subtracted from the phase of every later epoch at the start
            // of its loop, so a slip found once stays removed for the rest of the data. For
            // example, 3 cycles found at epoch 20 lower L1 by 3 at epochs 21, 22 and after.
            double[] dOcSdfXL1 = new double[135];//L1累计修正的整周数
            double[] dOcSdfXL2 = new double[135];//L2累计修正的整周数
            // Both are zeroed for each satellite at the start of every epoch, set by the
            // clustering steps, and then applied and accumulated in the recording loop at the end
            // of the epoch.
            double[] dStateMarkFromZeroToOneSdfL1 = new double[135];//记录当前历元L1修正的整周模糊度
            double[] dStateMarkFromZeroToOneSdfL2 = new double[135];//记录当前历元L2修正的整周模糊度
            // Counts epochs in which the satellite has agreed with the majority since its period
            // was last restarted. Restarts set it to 1, agreement increments it, and being flagged
            // or returning after a gap sets it to 0. If a satellite is flagged while the count is
            // between 1 and MinSloveEpoch - 1, that short stretch is discarded.
            int[] LastZeroToOnePosL1 = new int[135];
            int[] StartIndexofPeriod = new int[135];//记录每一卫星一组观测历元的起始索引号
            int[] EndIndexofPeriod = new int[135];//记录每一卫星一组观测历元的结束索引号
            // Counts consecutive epochs in which the satellite was flagged and given a correction.
            // After a gap it is set to gap - 1. Once it reaches MinSloveEpoch, those flagged
            // epochs are discarded and a new period starts. Agreement resets it to 0.
            int[] StateL1PreEpochMinus1 = new int[135];
            // -1 means no group seen yet. Epochs skipped below leave it unchanged, so skipped
            // epochs between two epochs of the same group do not close any period.
            int groupLastIndex = -1;
            // Ambiguities is rebuilt from scratch on every call.
            Ambiguities.Clear();
            // Holds the reference satellite of the current group. After the loop, the final flush
            // stores every still-open period with the last group's value.
            int refSate = -1;//初始化参考卫星号
            for (i = 0; i < observations.Count; i++)
            {
                //先找到当前历元所属的组索引
                int groupSerial = -1;
                // Linear search for the first solve period whose inclusive StartIndex..EndIndex
                // range contains epoch i.
                for (j = 0; j < solvePeriods.Count; j++)
                {
                    if (i >= solvePeriods[j].StartIndex && i <= solvePeriods[j].EndIndex)
                    {
                        groupSerial = j;
                        break;
                    }
                }

                if (groupSerial == -1)//如果本历元不属于任何一个记录状态的组,就直接跳过下一个历元
                {
                    continue;
                }

                if (solvePeriods[groupSerial].RefSateGlo == -1)//如果当前组没有GLO参考卫星，则直接跳过
                {
                    continue;
                }

                // refSate is used when storing periods closed inside this group. Periods closed by
                // a group change use the previous group's reference instead.
                refSate = solvePeriods[groupSerial].RefSateGlo;

                //如果组变化了，那么需要将之前记录的时段存储成模糊度参数
                if (groupSerial != groupLastIndex)
                {
                    // On a group change, every open period for indices 35–67 is closed under the
                    // previous group's reference satellite and all markers are cleared. As a
                    // result, the first epoch of the new group has no earlier OC to difference
                    // against, and each satellite opens a fresh period there.
                    for (j = 0; j < 135; j++)
                    {
                        if (j >= 35 && j <= 67)
                        {
                            if (EndIndexofPeriod[j] - StartIndexofPeriod[j] >= dMinSloveEpoch - 1 && EndIndexofPeriod[j] > -1 &&
                                StartIndexofPeriod[j] > -1)
                            {
                                SdAmParm amp = new SdAmParm(j, StartIndexofPeriod[j], EndIndexofPeriod[j], solvePeriods[groupLastIndex].RefSateGlo);
                                Ambiguities.Add(amp);
                            }

                            StartIndexofPeriod[j] = -1;
                            EndIndexofPeriod[j] = -1;
                            l1LastSdOc[j, 0] = -1;
                            l2LastSdOc[j, 0] = -1;
                        }
                    }

                }

                //存储本次循环的索引号
                groupLastIndex = groupSerial;


                // candidateL1Cand collects satellites recorded at the epoch just before;
                // candidateL1State collects pairs of prn and epoch gap for satellites last
                // recorded further back. Both lists are filled only inside the L1 block.
                List<int> candidateL1Cand = new List<int>();//与上一历元连续的卫星
                List<int[]> candidateL1State = new List<int[]>();//与上一记录历元不连续的卫星及其间隔
                // These starting values are overwritten for each satellite before use: a fixed
                // constant divided by the squared carrier frequency, and the per-channel scale
                // from Constant.
                double modelDatum = 1, tauGLO = 0.19029367279836487;
                double[] dXL;
                // Rebuilt every epoch. Slots for satellites not processed stay 0, so their
                // residual is 0.
                double[] dOCXL1 = new double[135];
                double[] dOCXL2 = new double[135];
                double[] residualL1 = new double[135], residualL2 = new double[135];


                k = 0;
                // k is advanced by hand in each branch, because the out-of-range branches use
                // continue.
                while (k < observations[i].prnForSolve.Count)
                {
                    int nprn = observations[i].prnForSolve[k];

                    dStateMarkFromZeroToOneSdfL1[nprn] = 0;
                    dStateMarkFromZeroToOneSdfL2[nprn] = 0;
                    // The corrections accumulated so far are removed before OC is formed, so a
                    // slip already repaired does not show up again in this epoch's residual.
                    observations[i].L1[nprn] = observations[i].L1[nprn] - dOcSdfXL1[nprn];
                    observations[i].L2[nprn] = observations[i].L2[nprn] - dOcSdfXL2[nprn];

                    if (nFres == 2 || this.solveMode == StaticSloveMode.L1)
                    {
                        // Only prns strictly between 35 and 67 are processed here. Any other prn
                        // skips both frequency blocks through continue.
                        if (nprn > 35 && nprn < 67)
                        {
                            double dFreqL1 = GPSData.Constant.GetGloL1Fre((int)observations[i].channel[nprn]);
                            tauGLO = GPSData.Constant.GetGloL1B1((int)observations[i].channel[nprn]);
                            // The channel number selects the GLONASS frequency and scale, because
                            // each GLONASS satellite has its own carrier frequency.
                            modelDatum = 2481948176400000000 / (dFreqL1 * dFreqL1);

                            observations[i].GetPhaseModSdf(modelDatum, nprn, this.basePosition, tmpPos, out dXL, out dOCXL1[nprn]);
                            // Flags (1, 0) ask for the L1 term. The result is subtracted from the
                            // modelled value before the observed phase is compared with it.
                            double dIonoTmp = ComputeAntennaCorrection(1, 0, GPSData.Constant.GetGloL1B1((int)observations[i].channel[nprn]),
                                GPSData.Constant.GetGloL2B2((int)observations[i].channel[nprn]), observations[i].AEle[nprn],
                                observations[i].BEle[nprn]);
                            dOCXL1[nprn] = dOCXL1[nprn] - dIonoTmp;
                            // The phase in cycles is scaled by tauGLO and the model is subtracted,
                            // giving OC in the units of the model. A whole-cycle slip therefore
                            // changes OC by a multiple of tauGLO.
                            dOCXL1[nprn] = tauGLO * observations[i].L1[nprn] - dOCXL1[nprn];
                            //如果不是第一次状态变化
                            if (l1LastSdOc[nprn, 0] != -1)
                            {
                                // This is the gap in epochs since the satellite was last recorded.
                                // For example, last recorded at 40 and seen again at 43 gives a
                                // gap of 3: the pair (prn, 3) goes to candidateL1State and
                                // StateL1PreEpochMinus1 becomes 2.
                                double dEpochTag1 = i - l1LastSdOc[nprn, 0];

                                //如果历元连续，那么直接加入候选集
                                if (dEpochTag1 == 1)
                                {
                                    candidateL1Cand.Add(nprn);
                                }
                                else
                                {
                                    int[] state = new int[2];
                                    state[0] = nprn;
                                    state[1] = (int)dEpochTag1;
                                    candidateL1State.Add(state);

                                    StateL1PreEpochMinus1[nprn] = (int)(i - l1LastSdOc[nprn, 0] - 1);
                                    LastZeroToOnePosL1[nprn] = 0;
                                }

                                // The residual is the change in OC since the last recorded epoch.
                                // Satellites without a slip share roughly one common change, and a
                                // slipped satellite sits a multiple of tauGLO away from it.
                                residualL1[nprn] = dOCXL1[nprn] - l1LastSdOc[nprn, 1];
                            }
                        }
                        else
                        {
                            k++;
                            continue;
                        }
                    }


                    if (nFres == 2 || this.solveMode == StaticSloveMode.L2)
                    {
                        if (nprn > 35 && nprn < 67)
                        {
                            // This is the L2 counterpart of the L1 block above, using the L2
                            // frequency, the L2 scale, and flags (0, 1) for the correction.
                            modelDatum =
                                2481948176400000000 / (Constant.GetGloL2Fre((int)observations[i].channel[nprn]) *
                                                       Constant.GetGloL2Fre((int)observations[i].channel[nprn]));

                            tauGLO = Constant.GetGloL2B2((int)observations[i].channel[nprn]);

                            observations[i].GetPhaseModSdf(modelDatum, nprn, this.basePosition, tmpPos,
                                out dXL, out dOCXL2[nprn]);
                            double dIonoTmp = ComputeAntennaCorrection(0, 1, Constant.GetGloL1B1((int)observations[i].channel[nprn]),
                                Constant.GetGloL2B2((int)observations[i].channel[nprn]), observations[i].AEle[nprn],
                                observations[i].BEle[nprn]);
                            dOCXL2[nprn] = dOCXL2[nprn] - dIonoTmp;
                            dOCXL2[nprn] = tauGLO * observations[i].L2[nprn] - dOCXL2[nprn];
                            //如果不是第一次状态变化
                            if (l2LastSdOc[nprn, 0] != -1)
                            {
                                // The L2 residual is formed whenever an earlier value exists. The
                                // continuity check and the gap bookkeeping are done only in the L1
                                // block.
                                residualL2[nprn] = dOCXL2[nprn] - l2LastSdOc[nprn, 1];
                            }
                        }
                        else
                        {
                            k++;
                            continue;
                        }

                    }

                    k++;
                }

                //进行粗差的探测和修复
                double meanL1 = 0;
                List<int> candidateL1 = new List<int>();
                double meanL2 = 0;
                List<int> candidateL2 = new List<int>();
                // ClusterByValue returns 1 for no disagreement, 0 for a clear majority with
                // outliers listed, and -1 for an undecidable case. A frequency that is not
                // processed keeps 1 and does not affect the test below.
                int indicateL1 = 1, indicateL2 = 1;

                //分别使用L1和L2计算整周模糊度浮点解
                if (nFres == 2 || this.solveMode == StaticSloveMode.L1)
                {
                    // Both frequencies are clustered over the same candidateL1Cand list of
                    // continuous satellites. Each call yields its own majority mean and outlier
                    // list.
                    indicateL1 = ClusterByValue(candidateL1Cand, residualL1, ref meanL1, ref candidateL1, 1);
                }

                if (nFres == 2 || this.solveMode == StaticSloveMode.L2)
                {
                    indicateL2 = ClusterByValue(candidateL1Cand, residualL2, ref meanL2, ref candidateL2, 2);
                }


                // Enters this branch when at least one frequency reported outliers or an
                // undecidable case.
                if (indicateL1 != 1 || indicateL2 != 1)
                {
                    //两者都没有出现无法分组的情况，那么将candidateL1和candidateL2合并后逐个处理
                    if (indicateL1 != -1 && indicateL2 != -1)
                    {
                        List<int> candidateL1CandCopy = new List<int>(candidateL1);
                        int z;
                        for (z = 0; z < candidateL2.Count; z++)
                        {
                            if (candidateL1CandCopy.IndexOf(candidateL2[z]) == -1)
                            {
                                //如果不包括该卫星的编号
                                candidateL1CandCopy.Add(candidateL2[z]);
                            }
                        }


                        //对重新生成的新的列表进行粗差探测
                        for (z = 0; z < candidateL1CandCopy.Count; z++)
                        {
                            int prn = candidateL1CandCopy[z];
                            // Case 1: the satellite agreed for only a short run after its last
                            // restart. For example, with a minimum of 10 and a count of 4 at i =
                            // 50, the prn is removed from epochs 46–49. Its previous period is
                            // ended at 45 and stored if long enough, and a new period starts at
                            // 50.
                            if (LastZeroToOnePosL1[prn] > 0 &&
                                LastZeroToOnePosL1[prn] < dMinSloveEpoch)
                            {
                                //取消之前不足最小历元数的历元上出现的该卫星
                                int sequence = i - LastZeroToOnePosL1[prn];
                                for (; sequence < i; sequence++)
                                {
                                    if (observations[sequence].prnForSolve.Contains(prn))
                                    {
                                        observations[sequence].prnForSolve.Remove(prn);
                                    }
                                }

                                int temp = LastZeroToOnePosL1[prn];
                                LastZeroToOnePosL1[prn] = 1;
                                StateL1PreEpochMinus1[prn] = 0;

                                EndIndexofPeriod[prn] = i - temp - 1;
                                if (EndIndexofPeriod[prn] - StartIndexofPeriod[prn] >= dMinSloveEpoch - 1 &&
                                    EndIndexofPeriod[prn] > -1 &&
                                    StartIndexofPeriod[prn] > -1)
                                {
                                    SdAmParm amp = new SdAmParm(prn, StartIndexofPeriod[prn], EndIndexofPeriod[prn], refSate);
                                    Ambiguities.Add(amp);
                                }

                                StartIndexofPeriod[prn] = i;
                            }

                            else if (StateL1PreEpochMinus1[prn] >=
                                     dMinSloveEpoch)
                            {
                                int sequence = i - StateL1PreEpochMinus1[prn];
                                for (; sequence < i; sequence++)
                                {
                                    if (observations[sequence].prnForSolve.Contains(prn))
                                    {
                                        observations[sequence].prnForSolve.Remove(prn);
                                    }
                                }

                                int temp = StateL1PreEpochMinus1[prn];
                                LastZeroToOnePosL1[prn] = 1;
                                StateL1PreEpochMinus1[prn] = 0;

                                EndIndexofPeriod[prn] = i - temp - 1;
                                if (EndIndexofPeriod[prn] - StartIndexofPeriod[prn] >= dMinSloveEpoch - 1 &&
                                    EndIndexofPeriod[prn] > -1 &&
                                    StartIndexofPeriod[prn] > -1)
                                {
                                    SdAmParm amp = new SdAmParm(prn, StartIndexofPeriod[prn], EndIndexofPeriod[prn], refSate);
                                    Ambiguities.Add(amp);
                                }

                                StartIndexofPeriod[prn] = i;
                            }

                            else
                            {
                                // Otherwise the satellite's difference from the majority mean is
                                // rounded to whole cycles. For example, a residual of 0.58 against
                                // a mean of 0.01 with a scale of 0.19 gives round(0.57 / 0.19) = 3
                                // cycles.
                                StateL1PreEpochMinus1[prn] += 1;
                                LastZeroToOnePosL1[prn] = 0;
                                //对模糊度进行固定
                                double tauExpectation = 0, apxAmDiff = 0;
                                bool isChanged = false;

                                if (candidateL1.Contains(prn))
                                {
                                    tauExpectation = Constant.GetGloL1B1((int)observations[i].channel[prn]);
                                    apxAmDiff = Math.Round((residualL1[prn] - meanL1) / tauExpectation);

                                    // A difference that rounds to 0 cycles is not a whole-cycle
                                    // slip, so the satellite is only dropped from this epoch.
                                    if (apxAmDiff == 0 && observations[i].prnForSolve.Contains(prn))
                                    {
                                        observations[i].prnForSolve.Remove(prn);
                                    }
                                    else
                                    {
                                        isChanged = true;
                                        dStateMarkFromZeroToOneSdfL1[prn] = apxAmDiff;
                                    }
                                }

                                if (candidateL2.Contains(prn))
                                {
                                    tauExpectation = Constant.GetGloL2B2((int)observations[i].channel[prn]);
                                    apxAmDiff = Math.Round((residualL2[prn] - meanL2) / tauExpectation);

                                    if (apxAmDiff == 0 && observations[i].prnForSolve.Contains(prn))
                                    {
                                        // A zero result on L2 also cancels any L1 correction set
                                        // just above, so the satellite is dropped from this epoch
                                        // with no correction on either frequency.
                                        if (isChanged)
                                        {
                                            dStateMarkFromZeroToOneSdfL1[prn] = 0;
                                        }

                                        observations[i].prnForSolve.Remove(prn);
                                    }
                                    else
                                    {
                                        dStateMarkFromZeroToOneSdfL2[prn] = apxAmDiff;
                                    }
                                }
                            }
                        }
                    }
                    //出现了无法分组的情况,那么对每一个卫星重新开始记录时段
                    else
                    {
                        // At least one frequency could not be decided, so every continuous
                        // satellite closes its period and opens a new one at i. Only the short-run
                        // case moves the end back by tempState1 epochs; otherwise the period ends
                        // at i - 1.
                        for (k = 0; k < candidateL1Cand.Count; k++)
                        {
                            int nprn = candidateL1Cand[k];
                            int tempState1 = 0;

                            if (LastZeroToOnePosL1[nprn] > 0 && LastZeroToOnePosL1[nprn] < dMinSloveEpoch)
                            {
                                int sequence = i - LastZeroToOnePosL1[nprn];
                                for (; sequence < i; sequence++)
                                {
                                    if (observations[sequence].prnForSolve.Contains(nprn))
                                    {
                                        observations[sequence].prnForSolve.Remove(nprn);
                                    }
                                }

                                tempState1 = LastZeroToOnePosL1[nprn];
                            }
                            else if (StateL1PreEpochMinus1[nprn] >= dMinSloveEpoch)
                            {
                                int sequence = i - StateL1PreEpochMinus1[nprn];
                                for (; sequence < i; sequence++)
                                {
                                    if (observations[sequence].prnForSolve.Contains(nprn))
                                    {
                                        observations[sequence].prnForSolve.Remove(nprn);
                                    }
                                }
                            }

                            LastZeroToOnePosL1[nprn] = 1;
                            StateL1PreEpochMinus1[nprn] = 0;

                            EndIndexofPeriod[nprn] = i - tempState1 - 1;
                            if (EndIndexofPeriod[nprn] - StartIndexofPeriod[nprn] >= dMinSloveEpoch - 1 &&
                                EndIndexofPeriod[nprn] > -1 &&
                                StartIndexofPeriod[nprn] > -1)
                            {
                                SdAmParm amp = new SdAmParm(nprn, StartIndexofPeriod[nprn], EndIndexofPeriod[nprn], refSate);
                                Ambiguities.Add(amp);
                            }

                            StartIndexofPeriod[nprn] = i;

                        }
                    }
                }
                else
                {
                    // Every satellite agreed on every processed frequency. Each continuous
                    // satellite extends its agreement count and clears its flag count.
                    for (k = 0; k < candidateL1Cand.Count; k++)
                    {
                        int prn = candidateL1Cand[k];
                        LastZeroToOnePosL1[prn]++;
                        StateL1PreEpochMinus1[prn] = 0;
                    }
                }

                //处理与上一记录历元不连续的卫星
                for (k = 0; k < candidateL1State.Count; k++)
                {
                    indicateL1 = indicateL2 = 1;
                    int statePrn = candidateL1State[k][0];
                    int stateGap = candidateL1State[k][1];
                    // Keeps only prns in 35–67 that are in prnForSolve at both epoch i and epoch i
                    // - gap. The list is walked backwards so that removals do not skip entries.
                    List<int> commonPrns = new List<int>(observations[i - stateGap].prnForSolve);
                    for (j = commonPrns.Count - 1; j >= 0; j--)
                    {
                        if (!observations[i].prnForSolve.Contains(commonPrns[j]))
                        {
                            commonPrns.Remove(commonPrns[j]);
                        }
                        else if (commonPrns[j] < 35 || commonPrns[j] > 67)
                        {
                            commonPrns.Remove(commonPrns[j]);
                        }
                    }

                    double dOcLastEpoch = 0;
                    // For every other common satellite, OC is recomputed at the earlier epoch to
                    // give its change over the same gap. The returning satellite keeps the
                    // residual already formed from its recorded value.
                    for (j = 0; j < commonPrns.Count; j++)
                    {
                        int nprn = commonPrns[j];
                        if (nprn == statePrn)
                        {
                            continue;
                        }

                        if (nFres == 2 || this.solveMode == StaticSloveMode.L1)
                        {
                            if (nprn > 35 && nprn < 67)
                            {
                                // These lines repeat the per-epoch OC recipe, but evaluated at the
                                // earlier epoch with that epoch's channel, elevations and phase.
                                modelDatum = 2481948176400000000 / (Constant.GetGloL1Fre((int)observations[i - stateGap].channel[nprn]) *
                                                                    Constant.GetGloL1Fre((int)observations[i - stateGap].channel[nprn]));
                                tauGLO = Constant.GetGloL1B1((int)observations[i - stateGap].channel[nprn]);
                                observations[i - stateGap].GetPhaseModSdf(modelDatum, nprn, this.basePosition, tmpPos, out dXL, out dOcLastEpoch);
                                double dIonoTmp = ComputeAntennaCorrection(1, 0, Constant.GetGloL1B1((int)observations[i - stateGap].channel[nprn]),
                                    Constant.GetGloL2B2((int)observations[i - stateGap].channel[nprn]), observations[i - stateGap].AEle[nprn],
                                    observations[i - stateGap].BEle[nprn]);
                                dOcLastEpoch = dOcLastEpoch - dIonoTmp;
                                dOcLastEpoch = tauGLO * observations[i - stateGap].L1[nprn] - dOcLastEpoch;
                                residualL1[nprn] = dOCXL1[nprn] - dOcLastEpoch;
                            }
                        }

                        if (nFres == 2 || this.solveMode == StaticSloveMode.L2)
                        {
                            if (nprn > 35 && nprn < 67)
                            {
                                modelDatum = 2481948176400000000 / (Constant.GetGloL2Fre((int)observations[i - stateGap].channel[nprn]) *
                                                                    Constant.GetGloL2Fre((int)observations[i - stateGap].channel[nprn]));
                                tauGLO = Constant.GetGloL2B2((int)observations[i - stateGap].channel[nprn]);
                                observations[i - stateGap].GetPhaseModSdf(modelDatum, nprn, this.basePosition, tmpPos, out dXL, out dOcLastEpoch);
                                double dIonoTmp = ComputeAntennaCorrection(0, 1, Constant.GetGloL1B1((int)observations[i - stateGap].channel[nprn]),
                                    Constant.GetGloL2B2((int)observations[i - stateGap].channel[nprn]), observations[i - stateGap].AEle[nprn],
                                    observations[i - stateGap].BEle[nprn]);
                                dOcLastEpoch = dOcLastEpoch - dIonoTmp;
                                dOcLastEpoch = tauGLO * observations[i - stateGap].L2[nprn] - dOcLastEpoch;
                                residualL2[nprn] = dOCXL2[nprn] - dOcLastEpoch;
                            }
                        }
                    }

                    if (nFres == 2 || this.solveMode == StaticSloveMode.L1)
                    {
                        // Clusters the changes over the gap across all common satellites, the
                        // returning one included.
                        indicateL1 = ClusterByValue(commonPrns, residualL1, ref meanL1, ref candidateL1, 1);
                    }

                    if (nFres == 2 || this.solveMode == StaticSloveMode.L2)
                    {
                        indicateL2 = ClusterByValue(commonPrns, residualL2, ref meanL2, ref candidateL2, 2);
                    }

                    if (indicateL1 != 1 || indicateL2 != 1)
                    {
                        // The returning satellite's period is closed at its last epoch seen and
                        // restarted at i. Here temp is gap - 1, so with a gap of 3 at i = 43 the
                        // period ends at 43 - 2 - 1 = 40.
                        if (indicateL1 == -1 || indicateL2 == -1)
                        {
                            int temp = StateL1PreEpochMinus1[statePrn];
                            LastZeroToOnePosL1[statePrn] = 1;
                            StateL1PreEpochMinus1[statePrn] = 0;

                            EndIndexofPeriod[statePrn] = i - temp - 1;
                            if (EndIndexofPeriod[statePrn] - StartIndexofPeriod[statePrn] >= dMinSloveEpoch - 1 &&
                                EndIndexofPeriod[statePrn] > -1 &&
                                StartIndexofPeriod[statePrn] > -1)
                            {
                                SdAmParm amp = new SdAmParm(statePrn, StartIndexofPeriod[statePrn], EndIndexofPeriod[statePrn], refSate);
                                Ambiguities.Add(amp);
                            }

                            StartIndexofPeriod[statePrn] = i;
                        }
                        else if (candidateL1.Contains(statePrn) || candidateL2.Contains(statePrn))
                        {
                            // The gap alone is at least MinSloveEpoch, so the absent epochs are
                            // dropped and the period is restarted. Otherwise the satellite's
                            // rounded cycle offset from the majority mean is recorded for each
                            // frequency on which it is an outlier.
                            if (StateL1PreEpochMinus1[statePrn] >= dMinSloveEpoch)
                            {
                                int sequence = i - StateL1PreEpochMinus1[statePrn];
                                for (; sequence < i; sequence++)
                                {
                                    if (observations[sequence].prnForSolve.Contains(statePrn))
                                    {
                                        observations[sequence].prnForSolve.Remove(statePrn);
                                    }
                                }

                                int temp = StateL1PreEpochMinus1[statePrn];
                                LastZeroToOnePosL1[statePrn] = 1;
                                StateL1PreEpochMinus1[statePrn] = 0;

                                EndIndexofPeriod[statePrn] = i - temp - 1;
                                if (EndIndexofPeriod[statePrn] - StartIndexofPeriod[statePrn] >= dMinSloveEpoch - 1 &&
                                    EndIndexofPeriod[statePrn] > -1 &&
                                    StartIndexofPeriod[statePrn] > -1)
                                {
                                    SdAmParm amp = new SdAmParm(statePrn, StartIndexofPeriod[statePrn], EndIndexofPeriod[statePrn], refSate);
                                    Ambiguities.Add(amp);
                                }

                                StartIndexofPeriod[statePrn] = i;
                            }
                            else
                            {
                                StateL1PreEpochMinus1[statePrn]++;
                                LastZeroToOnePosL1[statePrn] = 0;
                                double tauExpectation = 0;
                                if (candidateL1.Contains(statePrn))
                                {
                                    tauExpectation = Constant.GetGloL1B1((int)observations[i].channel[statePrn]);
                                    dStateMarkFromZeroToOneSdfL1[statePrn] = Math.Round((residualL1[statePrn] - meanL1) / tauExpectation);
                                }

                                if (candidateL2.Contains(statePrn))
                                {
                                    tauExpectation = Constant.GetGloL2B2((int)observations[i].channel[statePrn]);
                                    dStateMarkFromZeroToOneSdfL2[statePrn] = Math.Round((residualL2[statePrn] - meanL2) / tauExpectation);
                                }
                            }
                        }
                        else
                        {
                            // The returning satellite agrees with the majority and continues its
                            // period, adding one to its agreement count.
                            LastZeroToOnePosL1[statePrn] += 1;
                            StateL1PreEpochMinus1[statePrn] = 0;
                        }
                    }
                    else
                    {
                        LastZeroToOnePosL1[statePrn] += 1;
                        StateL1PreEpochMinus1[statePrn] = 0;
                    }
                }

                //记录当前历元上各卫星的OC残差，为下一个历元的做铺垫
                k = 0;
                // Records, for each GLONASS satellite still in prnForSolve, this epoch as the
                // latest one, extends its period, and applies this epoch's cycle corrections.
                while (k < observations[i].prnForSolve.Count)
                {
                    int nprn = observations[i].prnForSolve[k];
                    if (nprn < 35 || nprn > 67)
                    {
                        k++;
                        continue;
                    }
                    if (i == 0)
                    {
                        LastZeroToOnePosL1[nprn]++;
                        StateL1PreEpochMinus1[nprn]++;
                    }

                    // A marker of -1 means no open period, so the satellite's period starts at
                    // this epoch.
                    if (StartIndexofPeriod[nprn] == -1)
                        StartIndexofPeriod[nprn] = i;
                    EndIndexofPeriod[nprn] = i;

                    l1LastSdOc[nprn, 0] = i;
                    // Subtracts the found cycles times the scale, so that the next epoch's
                    // residual is measured against the corrected level and the slip is not
                    // detected twice.
                    l1LastSdOc[nprn, 1] = dOCXL1[nprn] - GPSData.Constant.GetGloL1B1((int)observations[i].channel[nprn]) * dStateMarkFromZeroToOneSdfL1[nprn];

                    l2LastSdOc[nprn, 0] = i;
                    l2LastSdOc[nprn, 1] = dOCXL2[nprn] - GPSData.Constant.GetGloL2B2((int)observations[i].channel[nprn]) * dStateMarkFromZeroToOneSdfL2[nprn];


                    // Removes this epoch's cycles from the phase and adds them to the running
                    // totals, which later epochs subtract at the start of their loop.
                    observations[i].L1[nprn] = observations[i].L1[nprn] - dStateMarkFromZeroToOneSdfL1[nprn];
                    observations[i].L2[nprn] = observations[i].L2[nprn] - dStateMarkFromZeroToOneSdfL2[nprn];
                    dOcSdfXL1[nprn] += dStateMarkFromZeroToOneSdfL1[nprn];
                    dOcSdfXL2[nprn] += dStateMarkFromZeroToOneSdfL2[nprn];
                    k++;
                }
            }

            // Flushes the periods still open after the last epoch, storing those long enough under
            // the last group's reference satellite.
            for (int m = 0; m < EndIndexofPeriod.Length; m++)
            {
                if (EndIndexofPeriod[m] - StartIndexofPeriod[m] >= dMinSloveEpoch - 1 && EndIndexofPeriod[m] > -1 &&
                    StartIndexofPeriod[m] > -1)
                {
                    SdAmParm amp = new SdAmParm(m, StartIndexofPeriod[m], EndIndexofPeriod[m], refSate);
                    Ambiguities.Add(amp);
                }
            }

            int n;
            for (n = 0; n < this.Ambiguities.Count; n++)
            {
                // Writes prn, start index and end index of every stored period to the trace
                // output, separated by a looked-up string.
                Trace.WriteLine(this.Ambiguities[n].Prn + StringCatalog.StringLookup.BrEGd0nR2O(23858) + this.Ambiguities[n].StartIndex + StringCatalog.StringLookup.BrEGd0nR2O(23858) + this.Ambiguities[n].EndIndex);
            }
        }

        /// <summary>
        /// One clustering sample: a prn and the residual taken from the values array at that index.
        /// </summary>
        struct CandidateSample
        {
            public int Index;
            public double Value;
        }

        /// <summary>
        /// Greedy clustering of residuals. It returns 1 when the list is empty or everything falls
        /// into one cluster. It returns -1 for one or two samples, a tie for the largest cluster,
        /// or a largest cluster of one. It returns 0 when a unique largest cluster exists, setting
        /// mean to that cluster's average and outliers to the prns of all other clusters. The
        /// outliers list is always cleared first, and mean is changed only on a return of 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int ClusterByValue(List<int> prns, double[] values, ref double mean, ref List<int> outliers, int frequency)
        {
            int idx;
            double threshold = 0.0;
            if (frequency == 1)
            {
                // A frequency other than 1 or 2 leaves the threshold at 0. Since no difference is
                // strictly below 0, every sample then forms its own cluster.
                threshold = 0.05;
            }
            else if (frequency == 2)
            {
                threshold = 0.06;
            }

            int count = prns.Count;

            outliers.Clear();
            if (count <= 0)
            {
                return 1; //返回没有问题
            }

            if (count < 3)
            {
                return -1; //返回有问题
            }

            List<CandidateSample> samples = new List<CandidateSample>();
            List<List<CandidateSample>> groups = new List<List<CandidateSample>>();
            for (idx = 0; idx < count; idx++)
            {
                CandidateSample sample;
                sample.Index = prns[idx];
                sample.Value = values[prns[idx]];
                samples.Add(sample);
            }

            // Each cluster is seeded by the first remaining sample and gathers every sample within
            // the threshold of that seed, not of the cluster mean. For example, residuals 0.01,
            // 0.02, 0.58 and 0.03 with threshold 0.05 form clusters {0.01, 0.02, 0.03} and {0.58}.
            // That returns 0 with a mean of 0.02 and the 0.58 prn as the outlier.
            while (samples.Count > 0)
            {
                List<CandidateSample> group = new List<CandidateSample>();
                group.Add(samples[0]);
                samples.RemoveAt(0);
                for (idx = 0; idx < samples.Count; idx++)
                {
                    if (Math.Abs(group[0].Value - samples[idx].Value) < threshold)
                    {
                        group.Add(samples[idx]);
                        samples.RemoveAt(idx);
                        // Stepping idx back after RemoveAt keeps the loop from skipping the sample
                        // that shifted into the freed slot.
                        idx--;
                    }
                }

                groups.Add(group);
            }

            if (groups.Count == 1)
            {
                return 1; //返回没有问题
            }

            int bestGroup = 0;
            int bestCount = groups[0].Count;
            int tieCount = 0;
            // tieCount counts the clusters that share the current largest size and restarts at 1
            // when a larger cluster appears. Sizes 2, 3 and 3 end with tieCount 2, so the result
            // is -1.
            for (idx = 0; idx < groups.Count; idx++)
            {
                if (groups[idx].Count > bestCount)
                {
                    tieCount = 1;
                    bestCount = groups[idx].Count;
                    bestGroup = idx;
                }
                else if (groups[idx].Count == bestCount)
                {
                    tieCount++;
                }
            }

            if (tieCount > 1)
            {
                return -1; //返回有问题
            }

            if (groups[bestGroup].Count >= 2)
            {
                double sum = 0;
                int groupSize = groups[bestGroup].Count;
                for (idx = 0; idx < groupSize; idx++)
                {
                    sum += groups[bestGroup][idx].Value;
                }

                mean = sum / groupSize;

                for (idx = 0; idx < groups.Count; idx++)
                {
                    if (idx == bestGroup)
                    {
                        continue;
                    }

                    for (int member = 0; member < groups[idx].Count; member++)
                    {
                        outliers.Add(groups[idx][member].Index);
                    }
                }

                return 0; //单周率固定均值
            }

            return -1; //返回有问题
        }


        /// <summary>
        /// 使用Move-SD来计算GLONASS卫星状态标记为1下的整周模糊度
        /// 由Move-SD的原理可知，在非单调变化时，可以计算到非整数倍的波长上,这种情形发生在
        /// 1.电离层残差发生变化
        /// 2.卫星速度和钟差变化最大时
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void iFixGLOSdAm_Smo()
        {
            // For each GLONASS period in Ambiguities, it builds a per-epoch float ambiguity in
            // cycles: phase minus carrier-smoothed code divided by the scale. Outliers are trimmed
            // at 3.5 standard deviations, and the rounded mean with a count-based spread is
            // stored. Entries too short after trimming are deleted. Finally, non-reference entries
            // are cut down to their overlaps with reference entries.
            int i, ii;
            int nFres = 1;//L1固定的次数
            if (solveMode != StaticSloveMode.L1 && solveMode != StaticSloveMode.L2)
            {
                nFres = 2;
            }

            this.Ambiguities.Sort();
            // Walking backwards means RemoveAt(i) only shifts entries that have already been
            // visited.
            for (i = this.Ambiguities.Count - 1; i >= 0; i--)//反向记录
            {
                //首先判断卫星的序号是否处于GLO系统的候选卫星列表中
                int prn = Ambiguities[i].Prn;
                // Only prns strictly between 35 and 67 are estimated. Other entries are left as
                // they are.
                if (prn <= 35 || prn >= 67)
                {
                    continue;
                }

                //第一步:找到startIndex 和endIndex
                int StartIndex = Ambiguities[i].StartIndex;
                int endIndex = Ambiguities[i].EndIndex;

                //第二步----存储L1，L2的points矩阵
                List<double> pointsL1 = new List<double>();
                List<double> pointsL2 = new List<double>();

                double dLastSmoothL1Code = 0, dLastSmoothL2Code = 0;

                double w1 = 1, w2 = 1;
                double weightL1 = 0, weightL2 = 0;
                for (ii = StartIndex; ii <= endIndex; ii++)
                {
                    double lamdaL1 = Constant.GetGloL1B1((int)observations[ii].channel[prn]);//波长
                    double lamdaL2 = Constant.GetGloL2B2((int)observations[ii].channel[prn]);

                    double Code1 = 0, Code2 = 0;

                    // Checking the previous smoothed value first means a period's first epoch
                    // never reads observations[ii - 1]. A zero phase at either epoch also restarts
                    // smoothing from the raw code.
                    if (dLastSmoothL1Code != 0 && observations[ii].L1[prn] != 0 && observations[ii - 1].L1[prn] != 0)
                    {
                        // The raw-code weight is 1 / (count + 1). The second epoch of a run still
                        // takes the raw code fully (w1 = 1), the third weights it 1/2 and the
                        // fourth 1/3. This gradually shifts trust to the phase-propagated code.
                        w1 = 1 / (weightL1 + 1);
                        weightL1++;
                        // Propagates the previous smoothed code by the phase change converted to
                        // range with the channel's scale.
                        Code1 = dLastSmoothL1Code + (observations[ii].L1[prn] - observations[ii - 1].L1[prn]) * lamdaL1;
                        Code1 = w1 * observations[ii].CA[prn] + (1 - w1) * Code1;
                    }
                    else
                    {
                        Code1 = observations[ii].CA[prn];
                        w1 = 1;//在历元突变情形下的权重信息
                        weightL1 = 0;
                    }


                    if (dLastSmoothL2Code != 0 && observations[ii].L2[prn] != 0 && observations[ii - 1].L2[prn] != 0)
                    {
                        w2 = 1 / (weightL2 + 1);
                        weightL2++;

                        Code2 = dLastSmoothL2Code + (observations[ii].L2[prn] - observations[ii - 1].L2[prn]) * lamdaL2;
                        Code2 = w2 * observations[ii].CY[prn] + (1 - w2) * Code2;
                    }
                    else
                    {
                        //历元突变情形
                        Code2 = observations[ii].CY[prn];
                        w2 = 1;
                        weightL2 = 0;
                    }

                    // Phase in cycles minus smoothed code in cycles. For a run with no slip this
                    // should stay near the constant float ambiguity.
                    double Sdif1 = (observations[ii].L1[prn] * lamdaL1 - Code1) / lamdaL1;
                    double Sdif2 = (observations[ii].L2[prn] * lamdaL2 - Code2) / lamdaL2;

                    pointsL1.Add(Sdif1);
                    pointsL2.Add(Sdif2);

                    dLastSmoothL1Code = Code1;
                    dLastSmoothL2Code = Code2;
                }

                double pointsMean = 0;
                bool removed = false;
                if (nFres == 2 || this.solveMode == StaticSloveMode.L1)
                {
                    bool isSmooth;
                    // Repeats until a pass removes nothing. The standard deviation divides by the
                    // count, not count - 1. If all points are equal, the deviation is 0 and
                    // nothing is removed.
                    do
                    {
                        double sum = 0;
                        for (ii = 0; ii < pointsL1.Count; ii++)
                        {
                            sum += pointsL1[ii];
                        }

                        pointsMean = sum / pointsL1.Count;

                        double sumPow = 0;
                        for (ii = 0; ii < pointsL1.Count; ii++)
                        {
                            sumPow += Math.Pow(pointsL1[ii] - pointsMean, 2);
                        }

                        double stdPara = Math.Sqrt(sumPow / pointsL1.Count);

                        isSmooth = true;
                        for (ii = pointsL1.Count - 1; ii >= 0; ii--)
                        {
                            double dDiff = Math.Abs(pointsL1[ii] - pointsMean);
                            if (dDiff > 3.5 * stdPara)
                            {
                                isSmooth = false;
                                pointsL1.RemoveAt(ii);
                            }
                        }
                    } while (!isSmooth);

                    // For example, 25 surviving points give ApxStdAm1 = 2 + 10 / 5 = 4. Fewer than
                    // MinSloveEpoch - 1 points delete the entry.
                    if (pointsL1.Count >= Staticline.SolveConfig.MinSloveEpoch - 1)
                    {
                        //模糊度记录
                        Ambiguities[i].ApxAm1 = Math.Round(pointsMean);
                        Ambiguities[i].ApxStdAm1 = 2 + 10 / Math.Sqrt(pointsL1.Count);
                    }
                    else
                    {
                        Ambiguities.RemoveAt(i);
                        removed = true;
                    }
                }

                // The removed flag stops the L2 step from using index i after the entry there was
                // deleted on L1.
                if (!removed && (nFres == 2 || this.solveMode == StaticSloveMode.L2))
                {
                    bool isSmooth;
                    do
                    {
                        double sum = 0;
                        for (ii = 0; ii < pointsL2.Count; ii++)
                        {
                            sum += pointsL2[ii];
                        }

                        // pointsMean is recomputed here from L2 alone, so the L1 value has no
                        // influence on ApxAm2.
                        pointsMean = sum / pointsL2.Count;

                        double sumPow = 0;
                        for (ii = 0; ii < pointsL2.Count; ii++)
                        {
                            sumPow += Math.Pow(pointsL2[ii] - pointsMean, 2);
                        }

                        double stdPara = Math.Sqrt(sumPow / pointsL2.Count);

                        isSmooth = true;
                        for (ii = pointsL2.Count - 1; ii >= 0; ii--)
                        {
                            double dDiff = Math.Abs(pointsL2[ii] - pointsMean);
                            if (dDiff > 3.5 * stdPara)
                            {
                                isSmooth = false;
                                pointsL2.RemoveAt(ii);
                            }
                        }
                    } while (!isSmooth);

                    if (pointsL2.Count >= Staticline.SolveConfig.MinSloveEpoch - 1)
                    {
                        Ambiguities[i].ApxAm2 = Math.Round(pointsMean);
                        Ambiguities[i].ApxStdAm2 = 2 + 10 / Math.Sqrt(pointsL2.Count);
                    }
                    else
                    {
                        Ambiguities.RemoveAt(i);
                    }
                }

            }

            List<int> seqRefAmbPara = new List<int>();
            // Collects the indices of reference-satellite entries, highest index first.
            for (i = Ambiguities.Count - 1; i >= 0; i--)
            {
                if (Ambiguities[i].isRef)
                {
                    seqRefAmbPara.Add(i);
                }
            }

            if (seqRefAmbPara.Count == 0)//如果没有参考卫星的索引,就清空整个参数
            {
                Ambiguities.Clear();
            }
            else
            {
                // Each non-reference entry is replaced by one copy per reference entry, clipped to
                // their overlap. For example, a reference at 0–99 and an entry at 80–150 with a
                // minimum of 10 give an overlap of 80–99 (20 epochs), which is kept. Copies are
                // appended past i, so the backward loop does not revisit them.
                for (i = Ambiguities.Count - 1; i >= 0; i--)
                {
                    SdAmParm oneElenemt = Ambiguities[i];
                    if (!oneElenemt.isRef)
                    {
                        Ambiguities.RemoveAt(i);
                        //记录参考卫星和参考卫星的公共部分
                        for (int j = 0; j < seqRefAmbPara.Count; j++)
                        {
                            int refIndex = seqRefAmbPara[j];
                            int nTempStartepoch = Math.Max(Ambiguities[refIndex].StartIndex, oneElenemt.StartIndex);
                            int nTempEndepoch = Math.Min(Ambiguities[refIndex].EndIndex, oneElenemt.EndIndex);
                            if (nTempEndepoch - nTempStartepoch + 1 < Staticline.SolveConfig.MinSloveEpoch)
                            {
                                continue;//公共部分小于最小历元数，则不能进行固定
                            }

                            SdAmParm commbuffer = oneElenemt.Clone();
                            commbuffer.StartIndex = nTempStartepoch;
                            commbuffer.EndIndex = nTempEndepoch;
                            Ambiguities.Add(commbuffer);
                        }
                    }
                }

            }
        }
    }
}
