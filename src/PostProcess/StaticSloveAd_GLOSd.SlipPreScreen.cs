/*
 * Screens carrier-phase observations for cycle slips before the static solution and splits each
 * satellite's data into ambiguity intervals. For every solve period with a reference satellite,
 * each epoch's phase residual of a satellite relative to that reference is compared with the
 * previous usable epoch's residual. A jump above the threshold removes short runs of data, starts
 * a new ambiguity interval, or is rounded into an integer slip that is subtracted from the stored
 * L1/L2 observations in place. Per-satellite thresholds are rebuilt from residual RMS, and the
 * pass repeats up to 10 times until they stop changing. The intervals that survive are appended to
 * ambiguityParams.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Position;
using GPSData;
using System.Windows.Forms;

namespace PostProcess
{
    /// <summary>
    /// 用于求静态解的类
    /// </summary>
    public partial class StaticSloveAd_GLOSd
    {
        /// <summary>
        /// 周跳探测与修复：对每个静态求解单元，逐历元计算各卫星相对参考卫星的相位残差及其历元间变化，
        /// 超限时判断为周跳或跟踪中断，修复观测值中的周跳并划分模糊度参数；
        /// 按各卫星残差中误差更新门限并迭代（最多10次），直至门限稳定
        /// </summary>
        public void iFixSlipsPre()
        {
            // One frequency for the single-frequency L1 or L2 modes, two for any other mode; the
            // value decides whether both frequencies are screened and whether each kept or removed
            // epoch counts twice.
            int modefrequency = 1;
            if (this.solveMode==StaticSloveMode.L1||this.solveMode==StaticSloveMode.L2)
            {
                modefrequency = 1;
            }
            else
            {
                modefrequency = 2;
            }
            double minEpoch = Staticline.SolveConfig.MinSloveEpoch;//最小静态解历元数
            double cyclelimit = Staticline.SolveConfig.Cyclelimit;//周跳判定门限
            double grosserrortolerance = Staticline.SolveConfig.GrossErrorTolerance;//残差中误差的门限倍数
            //模糊度优化组
            ambiguityParams.Clear();
            // ambiguityParams is cleared just above, so it holds only the intervals built by this
            // call, collected period by period in order.
            for (int solveI = 0; solveI < solvePeriods.Count; solveI++)
            {
                // A period with no reference satellite (-1) gives no between-satellite residuals,
                // so it adds no intervals.
                if (solvePeriods[solveI].RefSate == -1)
                {
                    continue;
                }
                // The cloned station position is passed as the rover position to every
                // model-distance call in this period.
                Position.SpatialPosition SinglePointR = movStation.Clone();

                int refPrn = solvePeriods[solveI].RefSate;

                int[] arnPrnSepNum = new int[135];//因超限被剔除的观测个数

                int[] arnL1SlipNum = new int[135];//L1修复周跳的次数

                int[] arnL2SlipNum = new int[135];//L2修复周跳的次数

                double[] arnPNormF = new double[135];//每颗卫星的残差门限

                double[] singleEpochArMean = new double[135];//每颗卫星的残差平方和，迭代末求中误差

                // Seeding the RMS with 1 makes the first iteration's threshold equal to
                // grosserrortolerance itself.
                for (int prns = 0; prns < 135; prns++)
                {
                    singleEpochArMean[prns] = 1;
                }

                // Only columns 0 and 4 are used; column 0 starts each iteration at -1, meaning no
                // usable epoch yet.
                double[,] arn_PN_smpltime_WW = new double[135, 5];//L1上一可用历元号[0]及其残差[4]
                double[,] arn_PN_smpltime_LW = new double[135, 5];//L2上一可用历元号[0]及其残差[4]

                // Persists across iterations: a satellite whose threshold has converged is skipped
                // in later passes, so its observations are not corrected again.
                List<int> prnsFinishedFix = new List<int>();//已经修复的卫星

                List<AmbiguityParm> aAmbiguityParms = new List<AmbiguityParm>();//每颗卫星的模糊度

                // At most 10 passes; the loop stops earlier once no satellite's threshold changes
                // by 0.001 or more.
                for (int iteration = 0; iteration < 10; iteration++)
                {
                    // All arrays from here to the PRN loop are rebuilt every pass, so slip counts,
                    // run lengths and interval bounds describe only the current pass.
                    int[] rnDataCount = new int[135];//每颗星的数据量，用于求中误差

                    int[] arnUndiF = new int[135];//本次迭代L1周跳次数

                    int[] arnUndiF_L2 = new int[135];//本次迭代L2周跳次数

                    double[] dECUMOld = new double[135];//当前历元L1周跳值

                    double[] dPCUMOld = new double[135];//当前历元L2周跳值

                    double[] arnEDB_WW = new double[135];//L1累计周跳值

                    double[] arnEDC_LW = new double[135];//L2累计周跳值

                    int[] rnSpNzMax = new int[135];//连续稳定跟踪的历元数

                    int[] arnSl_Pb = new int[135];//连续失锁或超限的历元数

                    int[] aiFirstModulus = new int[135];//模糊度起始历元

                    int[] aLsatModulus = new int[135];//模糊度结束历元

                    for (int prns = 0; prns < 135; prns++)
                    {
                        aiFirstModulus[prns] = -1;
                        aLsatModulus[prns] = -1;
                        arn_PN_smpltime_WW[prns, 0] = -1;
                        arn_PN_smpltime_LW[prns, 0] = -1;
                        // The threshold comes from the previous pass's RMS; for example tolerance
                        // 3 and RMS 0.05 give 0.15 cycles. The RMS slot is then zeroed to collect
                        // this pass's squared sums.
                        arnPNormF[prns] = singleEpochArMean[prns] * grosserrortolerance;
                        singleEpochArMean[prns] = 0;
                    }
                    int index = solvePeriods[solveI].StartIndex;
                    while (index <= solvePeriods[solveI].EndIndex)//处理每个历元
                    {
                        double[] PCU, ECU;
                        double dRefL1, dRefL2;//参考卫星的模型距离
                        double f1;
                        double dP1;
                        // The reference satellite's model distances, less the antenna correction,
                        // are shared by every satellite in this epoch.
                        if (observations[index].prnForSolve.Contains(refPrn))
                        {
                            f1 = 1;
                            observations[index].GetPhaseModSdf(f1, refPrn, basePosition, SinglePointR, out PCU, out dRefL1);
                            // The result is subtracted from the model distance; the
                            // second-frequency call passes the same wavelengths with the two
                            // leading flags swapped.
                            dP1 = ComputeAntennaCorrection(1, 0, 0.19029367279836487, 0.24421021342456825, observations[index].AEle[refPrn], observations[index].BEle[refPrn]);
                            dRefL1 -= dP1;

                            f1 = 1.6469444444444445;
                            observations[index].GetPhaseModSdf(f1, refPrn, basePosition, SinglePointR, out ECU, out dRefL2);
                            dP1 = ComputeAntennaCorrection(0, 1, 0.19029367279836487, 0.24421021342456825, observations[index].AEle[refPrn], observations[index].BEle[refPrn]);
                            dRefL2 -= dP1;
                        }
                        else
                        {
                            // Without the reference satellite the epoch cannot be screened, so
                            // every satellite counts one more lost epoch and loses its stable run.
                            for (int k = 0; k < observations[index].prnForSolve.Count; k++)
                            {
                                int prnPre = observations[index].prnForSolve[k];
                                arnSl_Pb[prnPre] += 1;
                                rnSpNzMax[prnPre] = 0;
                            }

                            index++;
                            continue;
                        }

                        int jred = 0;
                        while (jred < observations[index].prnForSolve.Count)//此历元的参加运算的卫星
                        {
                            int prnCur = observations[index].prnForSolve[jred];

                            // 跳过基准卫星和已经修复的卫星
                            if (prnCur == refPrn || prnsFinishedFix.Contains(prnCur))
                            {
                                ++jred;
                                continue;
                            }

                            dECUMOld[prnCur] = 0;
                            dPCUMOld[prnCur] = 0;

                            double dSP1 = 0;//L1相位残差（周）
                            double dSP1Max = 0;//L2相位残差（周）
                            double dDiffL1 = 0;//L1残差的历元间变化
                            double dDiffL2 = 0;//L2残差的历元间变化

                            // A gap since the last usable epoch becomes the lost-lock count: last
                            // usable 10 and current 14 give 3. The -1 start marker also counts as
                            // a gap, so at epoch 5 the count becomes 5.
                            if (index - arn_PN_smpltime_WW[prnCur, 0] > 1)
                            {
                                arnSl_Pb[prnCur] = (int)(index - arn_PN_smpltime_WW[prnCur, 0] - 1);
                                rnSpNzMax[prnCur] = 0;
                            }

                            double[] aModel;
                            double dModel;
                            double lambda;
                            // In dual mode both frequencies are screened; in L1 or L2 mode only
                            // that one is, and the other residual and difference stay 0.
                            if (modefrequency == 2 || solveMode == StaticSloveMode.L1)
                            {
                                f1 = 1;
                                lambda = 0.19029367279836487;
                                observations[index].GetPhaseModSdf(f1, prnCur, basePosition, SinglePointR, out aModel, out dModel);
                                dP1 = ComputeAntennaCorrection(1, 0, 0.19029367279836487, 0.24421021342456825, observations[index].AEle[prnCur], observations[index].BEle[prnCur]);
                                dModel -= dP1;
                                // The residual in cycles is observed phase minus model distance
                                // over wavelength, taken relative to the same quantity for the
                                // reference satellite.
                                dSP1 = ((BaseObsData)observations[index]).L1[prnCur] - dModel / lambda - (((BaseObsData)observations[index]).L1[refPrn] - dRefL1 / lambda);
                                // With no usable previous epoch the difference stays 0, so a
                                // satellite's first epoch can never exceed the threshold.
                                if (arn_PN_smpltime_WW[prnCur, 0] >= 0)
                                {
                                    dDiffL1 = dSP1 - arn_PN_smpltime_WW[prnCur, 4];
                                }
                            }
                            if (modefrequency == 2 || solveMode == StaticSloveMode.L2)
                            {
                                f1 = 1.6469444444444445;
                                lambda = 0.24421021342456825;
                                observations[index].GetPhaseModSdf(f1, prnCur, basePosition, SinglePointR, out aModel, out dModel);
                                dP1 = ComputeAntennaCorrection(0, 1, 0.19029367279836487, 0.24421021342456825, observations[index].AEle[prnCur], observations[index].BEle[prnCur]);
                                dModel -= dP1;
                                dSP1Max = ((BaseObsData)observations[index]).L2[prnCur] - dModel / lambda - (((BaseObsData)observations[index]).L2[refPrn] - dRefL2 / lambda);
                                if (arn_PN_smpltime_LW[prnCur, 0] >= 0)
                                {
                                    dDiffL2 = dSP1Max - arn_PN_smpltime_LW[prnCur, 4];
                                }
                            }

                            // The effective limit is the smaller of the satellite's threshold and
                            // the configured cycle limit.
                            double dSpNzMax;
                            dSpNzMax = arnPNormF[prnCur];
                            if (cyclelimit < dSpNzMax)
                                dSpNzMax = cyclelimit;

                            //如果发生超阈值，分为重新开始模糊度和修复周跳的情况
                            if (Math.Abs(dDiffL1) > dSpNzMax || Math.Abs(dDiffL2) > dSpNzMax)
                            {
                                //之前稳定跟踪的历元数不足，剔除这段观测值并开始新的模糊度
                                if (rnSpNzMax[prnCur] > 0 && rnSpNzMax[prnCur] < minEpoch)
                                {
                                    // The short stable run that ended just before this epoch is
                                    // dropped. Each removal lowers rnDataCount by the same 1 or 2
                                    // that was added when the epoch was kept.
                                    for (int nJit = index - rnSpNzMax[prnCur]; nJit < index; nJit++)
                                    {
                                        if (observations[nJit].prnForSolve.Contains(prnCur))
                                        {
                                            observations[nJit].prnForSolve.Remove(prnCur);
                                            arnPrnSepNum[prnCur] += 1;
                                            rnDataCount[prnCur] -= 1;
                                            if (modefrequency == 2)
                                            {
                                                arnPrnSepNum[prnCur] += 1;
                                                rnDataCount[prnCur] -= 1;
                                            }
                                        }
                                    }
                                    // After this the run counters restart at this epoch and its
                                    // residuals become the new reference values, so the jump
                                    // itself is not checked again.
                                    aLsatModulus[prnCur] = (index - rnSpNzMax[prnCur]) - 1;
                                    rnSpNzMax[prnCur] = 1;
                                    arnSl_Pb[prnCur] = 0;
                                    arn_PN_smpltime_WW[prnCur, 0] = index;
                                    arn_PN_smpltime_WW[prnCur, 4] = dSP1;
                                    arn_PN_smpltime_LW[prnCur, 0] = index;
                                    arn_PN_smpltime_LW[prnCur, 4] = dSP1Max;
                                    dDiffL1 = 0.0;
                                    dDiffL2 = 0.0;
                                    // The previous interval ends just before the removed run. The
                                    // current epoch then starts a new ambiguity interval.
                                    // The interval is kept only if it spans at least minEpoch
                                    // epochs inclusive. For example, with minEpoch 20, first 0 and
                                    // last 19 qualifies.
                                    if ((aLsatModulus[prnCur] - aiFirstModulus[prnCur]) >= (minEpoch - 1))
                                    {
                                        AmbiguityParm singleModulus = new AmbiguityParm(prnCur, aiFirstModulus[prnCur], aLsatModulus[prnCur]);
                                        aAmbiguityParms.Add(singleModulus);
                                    }
                                    //指定当前历元为新模糊度的起始历元
                                    aiFirstModulus[prnCur] = index;
                                }
                                else if (arnSl_Pb[prnCur] >= minEpoch)//失锁或超限已持续足够长，指定为新模糊度历元
                                {
                                    // Lost lock or repeated excess has lasted at least minEpoch
                                    // epochs, so those epochs are removed and a new interval
                                    // starts here. Unlike the branch above, rnDataCount is left
                                    // unchanged, since those epochs were never counted as kept.
                                    for (int nJit = index - arnSl_Pb[prnCur]; nJit < index; nJit++)
                                    {
                                        if (observations[nJit].prnForSolve.Contains(prnCur))
                                        {
                                            observations[nJit].prnForSolve.Remove(prnCur);
                                            arnPrnSepNum[prnCur] += 1;
                                            if (modefrequency == 2) arnPrnSepNum[prnCur] += 1;
                                        }
                                    }
                                    // The previous interval ends on the epoch just before the
                                    // removed lost-lock run.
                                    aLsatModulus[prnCur] = (index - arnSl_Pb[prnCur]) - 1;
                                    rnSpNzMax[prnCur] = 1;
                                    arnSl_Pb[prnCur] = 0;
                                    arn_PN_smpltime_WW[prnCur, 0] = index;
                                    arn_PN_smpltime_WW[prnCur, 4] = dSP1;
                                    arn_PN_smpltime_LW[prnCur, 0] = index;
                                    arn_PN_smpltime_LW[prnCur, 4] = dSP1Max;
                                    dDiffL1 = 0.0;
                                    dDiffL2 = 0.0;
                                    if ((aLsatModulus[prnCur] - aiFirstModulus[prnCur]) >= (minEpoch - 1))
                                    {
                                        AmbiguityParm singleModulus = new AmbiguityParm(prnCur, aiFirstModulus[prnCur], aLsatModulus[prnCur]);
                                        aAmbiguityParms.Add(singleModulus);
                                    }
                                    aiFirstModulus[prnCur] = index;
                                }
                                else
                                {
                                    // A brief excess: the epoch counts toward the lost-lock run
                                    // and breaks the stable run, and is then either repaired as a
                                    // slip or dropped.
                                    arnSl_Pb[prnCur] = arnSl_Pb[prnCur] + 1;
                                    rnSpNzMax[prnCur] = 0;

                                    bool cIsFixSlip = false;

                                    if (Math.Abs(dDiffL1) > dSpNzMax)
                                    {
                                        // A jump above 0.7 cycles is taken as a whole-cycle slip
                                        // and rounded; for example a change of 2.3 gives a slip of
                                        // 2.
                                        if (Math.Abs(dDiffL1) > 0.7)
                                        {
                                            cIsFixSlip = true;
                                            dECUMOld[prnCur] = Math.Round(dDiffL1);
                                            arnUndiF[prnCur] += 1;
                                        }
                                        else//残差超限但不足以认定为整周跳变，剔除当前观测值
                                        {
                                            // Removing the satellite shifts the next one into
                                            // position jred, so the loop continues without
                                            // incrementing jred.
                                            observations[index].prnForSolve.Remove(prnCur);
                                            arnPrnSepNum[prnCur] += 1;
                                            if (modefrequency == 2) arnPrnSepNum[prnCur] += 1;
                                            continue;
                                        }
                                    }

                                    if (Math.Abs(dDiffL2) > dSpNzMax)
                                    {
                                        if (Math.Abs(dDiffL2) > 0.7)
                                        {
                                            dPCUMOld[prnCur] = Math.Round(dDiffL2);
                                            arnUndiF_L2[prnCur] += 1;
                                        }
                                        else//残差超限但不足以认定为整周跳变，撤销L1修复并剔除当前观测值
                                        {
                                            // Dual-frequency data stay consistent: if L2 cannot be
                                            // repaired, the L1 slip just recorded for this epoch
                                            // is undone before the epoch is dropped.
                                            if (cIsFixSlip)
                                            {
                                                dECUMOld[prnCur] = 0;
                                                arnUndiF[prnCur] -= 1;
                                            }
                                            observations[index].prnForSolve.Remove(prnCur);
                                            arnPrnSepNum[prnCur] += 1;
                                            if (modefrequency == 2) arnPrnSepNum[prnCur] += 1;
                                            continue;
                                        }
                                    }
                                }
                            }
                            else//未超限
                            {
                                rnSpNzMax[prnCur]++;
                                arnSl_Pb[prnCur] = 0;
                            }

                            // The first epoch kept in a pass opens the satellite's interval; each
                            // later kept epoch moves the end forward.
                            if (aiFirstModulus[prnCur] == -1)
                                aiFirstModulus[prnCur] = index;

                            aLsatModulus[prnCur] = index;

                            // Removing the rounded slip leaves only the fractional change in the
                            // RMS sum; the 2.3-cycle jump adds 0.3 squared, or 0.09.
                            dDiffL1 -= dECUMOld[prnCur];
                            dDiffL2 -= dPCUMOld[prnCur];
                            singleEpochArMean[prnCur] += dDiffL1 * dDiffL1 + dDiffL2 * dDiffL2;
                            // The residual stored for the next comparison is taken before this
                            // epoch's correction. Later raw observations still carry the slip, so
                            // the next difference stays small.
                            arn_PN_smpltime_WW[prnCur, 0] = index;
                            arn_PN_smpltime_WW[prnCur, 4] = dSP1;
                            arn_PN_smpltime_LW[prnCur, 0] = index;
                            arn_PN_smpltime_LW[prnCur, 4] = dSP1Max;
                            // Slips add up, so each later epoch's raw phase is reduced by every
                            // slip found so far on its frequency.
                            arnEDB_WW[prnCur] += dECUMOld[prnCur];
                            arnEDC_LW[prnCur] += dPCUMOld[prnCur];
                            ((BaseObsData)observations[index]).L1[prnCur] -= arnEDB_WW[prnCur];
                            ((BaseObsData)observations[index]).L2[prnCur] -= arnEDC_LW[prnCur];
                            // Counts match the squared terms added above: two per epoch in dual
                            // mode.
                            rnDataCount[prnCur]++;
                            if (modefrequency == 2) rnDataCount[prnCur]++;

                            ++jred;
                        }

                        index++;
                    }

                    // Closes each satellite's open interval at the end of the period, keeping it
                    // only if it spans at least minEpoch epochs inclusive.
                    for (int j = 0; j < aiFirstModulus.Length; j++)
                    {
                        if ((aLsatModulus[j] - aiFirstModulus[j]) >= (minEpoch - 1))
                        {
                            AmbiguityParm singleModulus = new AmbiguityParm(j, aiFirstModulus[j], aLsatModulus[j]);
                            aAmbiguityParms.Add(singleModulus);
                        }
                    }
                    // The list is ordered by AmbiguityParm's own comparison, both before the
                    // convergence check and for the final result.
                    aAmbiguityParms.Sort();

                    for (int prns = 0; prns < 135; prns++)
                    {
                        arnL1SlipNum[prns] += arnUndiF[prns];
                        arnL2SlipNum[prns] += arnUndiF_L2[prns];
                    }
                    bool binReIndex = true;
                    for (int prnCur = 0; prnCur < singleEpochArMean.Length; prnCur++)
                    {
                        // With no kept data, the RMS is taken back from the current threshold so
                        // that this satellite passes the convergence check.
                        if (rnDataCount[prnCur] != 0)
                            singleEpochArMean[prnCur] = Math.Sqrt(singleEpochArMean[prnCur] / rnDataCount[prnCur]);
                        else
                            singleEpochArMean[prnCur] = arnPNormF[prnCur] / grosserrortolerance;

                        // A threshold that moved by 0.001 or more marks the pass as not converged,
                        // and this satellite's intervals are dropped so the next pass can rebuild
                        // them.
                        if (Math.Abs(arnPNormF[prnCur] - singleEpochArMean[prnCur] * grosserrortolerance) >= 0.001)
                        {
                            binReIndex = false;
                            for (int j = 0; j < aAmbiguityParms.Count; j++)
                            {
                                if (aAmbiguityParms[j].Prn == prnCur)
                                {
                                    aAmbiguityParms.RemoveAt(j);
                                    j--;
                                }
                            }
                        }
                        else if (rnDataCount[prnCur] != 0)
                        {
                            // A converged satellite with data is frozen; later passes skip it and
                            // keep the intervals it already has.
                            if (!prnsFinishedFix.Contains(prnCur))
                                prnsFinishedFix.Add(prnCur);
                        }
                    }
                    //门限稳定后结束迭代
                    if (binReIndex)
                    {
                        break;
                    }
                }

                // Intervals from this period are added after those of earlier periods.
                ambiguityParams.AddRange(aAmbiguityParms);
            }
        }
    }
}
