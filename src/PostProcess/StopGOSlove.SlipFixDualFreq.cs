/*
 * Detects cycle slips in dual-frequency single-differenced observations and splits each
 * satellite's data into ambiguity arcs, refining its thresholds over repeated passes. For each
 * epoch inside a static solve period, that period's GPS, GLONASS and BDS reference satellites give
 * reference values of three combinations. Each other satellite is differenced against its system's
 * reference, and the change since its last accepted epoch is tested against per-PRN thresholds.
 * Rejected epochs are removed from prnForSolve in place, and arcs that are long enough go into
 * mTotProResultList. Up to ten passes run, each deriving the next thresholds from the RMS of the
 * changes it accepted and stopping early once every PRN's first threshold settles.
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
        /// Reads sdObsList, StaticSolvePeriodList and SolveConfig, clears and rebuilds
        /// mTotProResultList, and permanently shrinks each epoch's prnForSolve, so a second call
        /// screens data the first call already thinned.
        /// </summary>
        public void iFixSlips_Double()
        {
            int epoch, k;
            // Arc length rule used throughout: an arc is kept when end minus start is at least
            // minEpochs minus 1, so with minEpochs 5 an arc over epochs 10 to 14 qualifies and 10
            // to 13 does not.
            double minEpochs = this.Dynamicline.SolveConfig.MinSloveEpoch;
            // Turns an RMS into a threshold, so an RMS of 0.02 in the first combination gives a
            // next-pass limit of 0.2.
            double scale = 10.0;
            // A reference of -1 means the period has none for that system, and
            // prnForSolve.Contains(-1) then fails, so that system is treated as having no
            // reference.
            int refGps = -1, refGlo = -1, refBds = -1;
            // PRN values index all these arrays directly, so a PRN of 103 or more would throw
            // IndexOutOfRangeException.
            int[] removedCount = new int[0x67], totalFixCount = new int[0x67], totalSlipCount = new int[0x67];
            // limitN holds the current pass's threshold for combination N, and sumN collects
            // squared changes during a pass before it is turned into an RMS at the end of the
            // pass.
            double[] limit1 = new double[0x67], sum1 = new double[0x67], limit2 = new double[0x67], sum2 = new double[0x67], limit3 = new double[0x67], sum3 = new double[0x67];
            //初始化二阶变化中误差（用于区分模糊度歌红跳变的修复阈值）
            for (epoch = 0; epoch < 0x67; epoch++)
            {
                // Starting at 10 makes every first-pass limit 100, so on the first pass only the
                // fixed caps of 0.25, 3.0 and 1.0 decide.
                sum1[epoch] = 10.0;
                sum2[epoch] = 10.0;
                sum3[epoch] = 10.0;
            }
            //单个模糊度起始弧段观测数组
            double[,] lastObs = new double[0x67, 7];
            // PRNs whose first threshold settled with counted changes; later passes skip them, so
            // the arcs they got in their settling pass stay in mTotProResultList.
            List<int> stablePrns = new List<int>();
            int lastPeriod = -1;
            //初始化当前模糊度的起始弧段记录
            this.mTotProResultList.Clear();

            // Each pass rescans all epochs with thresholds derived from the previous pass, and it
            // sees the prnForSolve removals made by earlier passes.
            for (int iteration = 0; iteration < 10; iteration++)
            {
                //初始化特定模糊度的跳变修复标记数组
                int[] corrCount = new int[0x67], fixCount = new int[0x67], slipCount = new int[0x67];
                double[] fixL1 = new double[0x67], fixL2 = new double[0x67], totalFixL1 = new double[0x67], totalFixL2 = new double[0x67];
                int[] goodCount = new int[0x67], badCount = new int[0x67], arcStart = new int[0x67], arcEnd = new int[0x67];
                // Resetting lastPeriod forces the first usable epoch of every pass to close arcs
                // and clear lastObs.
                lastPeriod = -1;

                for (epoch = 0; epoch < 0x67; epoch++)
                {
                    // This pass's threshold comes from the previous pass's RMS, and the sum is
                    // emptied to collect this pass's squared changes.
                    limit1[epoch] = sum1[epoch] * scale;
                    sum1[epoch] = 0.0;
                    limit2[epoch] = sum2[epoch] * scale;
                    sum2[epoch] = 0.0;
                    limit3[epoch] = sum3[epoch] * scale;
                    sum3[epoch] = 0.0;
                }

                for (epoch = 0; epoch < this.sdObsList.Count; epoch++)
                {
                    SpatialPosition position = null;
                    int stopIndex = this.GetStopIndex(this.sdObsList[epoch].EpochTime);
                    if (stopIndex > -1)
                        position = this.Parkpos[stopIndex].Clone();
                    else
                        position = this.RefpositionBUfferList[epoch].Clone();

                    // Takes the first period whose inclusive StartIndex to EndIndex range contains
                    // the epoch index.
                    int period = -1;
                    int p = 0;
                    while (p < this.StaticSolvePeriodList.Count)
                    {
                        if (epoch >= this.StaticSolvePeriodList[p].StartIndex && epoch <= this.StaticSolvePeriodList[p].EndIndex)
                        {
                            period = p;
                            break;
                        }
                        p++;
                    }

                    // Epochs outside every period, or in periods without any reference satellite,
                    // leave all counters untouched, so the gap check below later counts them as
                    // missing.
                    if (period == -1)
                        continue;

                    if (this.StaticSolvePeriodList[period].RefSate == -1 && this.StaticSolvePeriodList[period].RefSateGlo == -1 && this.StaticSolvePeriodList[period].RefSateCmp == -1)
                        continue;

                    refGps = this.StaticSolvePeriodList[period].RefSate;
                    refGlo = this.StaticSolvePeriodList[period].RefSateGlo;
                    refBds = this.StaticSolvePeriodList[period].RefSateCmp;

                    //当参考卫星发生变化时更新基线弧段记录，并写入上一弧段模糊度记录
                    if (period != lastPeriod)
                    {
                        // On entering a new period, each arc of the previous period that is long
                        // enough is recorded. Setting lastObs epoch to -1 makes the next change
                        // zero, because the reference satellites may differ between periods.
                        for (k = 0; k < 0x67; k++)
                        {
                            if (arcEnd[k] - arcStart[k] >= minEpochs - 1.0 && arcEnd[k] > -1 && arcStart[k] > -1)
                            {
                                AmbiguityParm ambiguity = new AmbiguityParm(k, arcStart[k], arcEnd[k]);
                                this.mTotProResultList.Add(ambiguity);
                            }
                            arcStart[k] = -1;
                            arcEnd[k] = -1;
                            lastObs[k, 0] = -1.0;
                        }
                    }
                    lastPeriod = period;
                    //初始化参考卫星对应模糊度的参考值;
                    double gpsW = 0.0;   //当前历元GPS的W组合观测值
                    double gloW = 0.0;   //当前历元GLONASS的W组合观测值
                    double bdsW = 0.0;    //当前历元BD2的W组合观测值
                    double gpsIF = 0.0;   //当前历元GPS的IF组合观测值
                    double gloIF = 0.0;  //当前历元GLONASS的IF组合观测值
                    double bdsIF = 0.0;   //当前历元BD2的IF组合观测值
                    double gpsFused = 0.0;    //当前历元GPS的融合观测值
                    double gloFused = 0.0;    //当前历元GLONASS的融合观测值
                    double bdsFused = 0.0;    //当前历元BD2的融合观测值
                    bool hasGpsRef = false;   //记录当前GPS参考卫星观测值记录
                    bool hasGloRef = false;   //记录当前GLONASS
                    bool hasBdsRef = false;   //记录当前BD2参考卫星观测值是否合格
                    //获取当前参考卫星的观测值
                    if (sdObsList[epoch].prnForSolve.Contains(refGps))
                    {
                        // W combination of the reference: GPS and BDS use a fixed L2 coefficient,
                        // while GLONASS uses f1/f2 taken from the satellite's channel.
                        gpsW = sdObsList[epoch].L1[refGps] - 1.2833333333333334 * sdObsList[epoch].L2[refGps];  //参考卫星的W组合观测值
                        //计算参考卫星的IF系数
                        double lambdaIF, lambdaFused;    //1与2、-7和9倍的综合系数
                        lambdaIF = StaticSloveAd.GetCombinedWavelength(1, -1, 1.57542e+09, 1.2276e+09);
                        // The IF value is L1 minus L2 minus the code divided by what
                        // GetCombinedWavelength returns for coefficients 1 and -1; the fused value
                        // below uses -7 L1 plus 9 L2 and the (-7, 9) value.
                        gpsIF = sdObsList[epoch].L1[refGps] - sdObsList[epoch].L2[refGps] - sdObsList[epoch].CA[refGps] / lambdaIF;
                        lambdaFused = StaticSloveAd.GetCombinedWavelength(-7, 9, 1.57542e+09, 1.2276e+09);
                        gpsFused = -7 * sdObsList[epoch].L1[refGps] + 9 * sdObsList[epoch].L2[refGps] - sdObsList[epoch].CA[refGps] / lambdaFused;
                        hasGpsRef = true;
                    }
                    else
                    {
                        //没有参考卫星观测值，GPS模糊度缓存预处理
                        for (k = 0; k < sdObsList[epoch].prnForSolve.Count; k++)
                        {
                            // Without a GPS reference, each GPS PRN (below 35) gets a bad epoch
                            // and loses its good run, but its lastObs and arc are left as they
                            // were.
                            int prn = sdObsList[epoch].prnForSolve[k];
                            if (prn >= 35)
                                continue;
                            badCount[prn]++;
                            goodCount[prn] = 0;
                        }
                    }

                    if (sdObsList[epoch].prnForSolve.Contains(refGlo))
                    {
                        //获取GLONASS的融合观测值
                        double f1 = GPSData.Constant.GetGloL1Fre((int)sdObsList[epoch].channel[refGlo]);
                        double f2 = GPSData.Constant.GetGloL2Fre((int)sdObsList[epoch].channel[refGlo]);
                        gloW = sdObsList[epoch].L1[refGlo] - f1 / f2 * sdObsList[epoch].L2[refGlo];//参考卫星的W组合观测值
                        //计算参考卫星的IF系数
                        double lambdaIF, lambdaFused;    //1与2倍的综合系数
                        lambdaIF = StaticSloveAd.GetCombinedWavelength(1, -1, f1, f2);
                        gloIF = sdObsList[epoch].L1[refGlo] - sdObsList[epoch].L2[refGlo] - sdObsList[epoch].CA[refGlo] / lambdaIF;    //参考卫星的IF组合观测值
                        //计算参考卫星的IF系数
                        lambdaFused = StaticSloveAd.GetCombinedWavelength(-7, 9, f1, f2);
                        gloFused = -7 * sdObsList[epoch].L1[refGlo] + 9 * sdObsList[epoch].L2[refGlo] - sdObsList[epoch].CA[refGlo] / lambdaFused;    //参考卫星的融合观测值
                        hasGloRef = true;
                    }
                    else
                    {
                        //没有参考卫星观测值，GLONASS模糊度缓存预处理
                        for (k = 0; k < sdObsList[epoch].prnForSolve.Count; k++)
                        {
                            int prn = sdObsList[epoch].prnForSolve[k];
                            // GLONASS PRNs are taken as 36 to 66 here; BDS PRNs below are those
                            // above 67.
                            if (prn > 35 && prn < 67)
                            {
                                badCount[prn]++;
                                goodCount[prn] = 0;
                            }
                        }
                    }

                    if (sdObsList[epoch].prnForSolve.Contains(refBds))
                    {
                        bdsW = sdObsList[epoch].L1[refBds] - 1.2932203389830508 * sdObsList[epoch].L2[refBds]; //参考卫星的W组合观测值
                        //计算参考卫星的IF系数
                        double lambdaIF, lambdaFused;    //1与2倍的综合系数
                        lambdaIF = StaticSloveAd.GetCombinedWavelength(1, -1, 1.561098e+09, 1.20714e+09);
                        bdsIF = sdObsList[epoch].L1[refBds] - sdObsList[epoch].L2[refBds] - sdObsList[epoch].CA[refBds] / lambdaIF;    //参考卫星的IF组合观测值
                        //计算参考卫星的IF系数
                        lambdaFused = StaticSloveAd.GetCombinedWavelength(-7, 9, 1.561098e+09, 1.20714e+09);
                        bdsFused = -7 * sdObsList[epoch].L1[refBds] + 9 * sdObsList[epoch].L2[refBds] - sdObsList[epoch].CA[refBds] / lambdaFused;    //参考卫星的融合观测值
                        hasBdsRef = true;
                    }
                    else
                    {
                        //没有参考卫星观测值，BD2模糊度缓存预处理
                        for (k = 0; k < sdObsList[epoch].prnForSolve.Count; k++)
                        {
                            int prn = sdObsList[epoch].prnForSolve[k];
                            if (prn > 67)
                            {
                                badCount[prn]++;
                                goodCount[prn] = 0;
                            }
                        }
                    }

                    // With no reference in any system there is nothing to difference against, so
                    // the epoch is skipped.
                    if (!hasGpsRef && !hasGloRef && !hasBdsRef)
                        continue;
                    else
                    {
                        for (k = 0; k < sdObsList[epoch].prnForSolve.Count; k++)   //计算其他参与解算的卫星与基准卫星的差值
                        {
                            int prn = sdObsList[epoch].prnForSolve[k];
                            // References are never tested against themselves. Settled PRNs get no
                            // test, no arc extension and no counts in later passes.
                            if (prn == refGps || prn == refGlo || prn == refBds)
                                continue;
                            if (stablePrns.Contains(prn))
                                continue;
                            fixL1[prn] = 0.0;
                            fixL2[prn] = 0.0;
                            double diffW, diffIF, diffFused, delta1, delta2, delta3;//差分模糊度单双差载波相位L1，L2及伪距的一三次差值
                            diffW = diffIF = diffFused = delta1 = delta2 = delta3 = 0.0;
                            // Missing epochs count as bad: if the last acceptance was at 10 and
                            // this is epoch 13, badCount becomes 2 and goodCount 0. After a period
                            // reset lastObs is -1, so badCount becomes the epoch index, but the
                            // zero change below accepts the epoch and clears it.
                            if (epoch - lastObs[prn, 0] > 1.0)
                            {
                                badCount[prn] = (int)(epoch - lastObs[prn, 0] - 1.0);
                                goodCount[prn] = 0;
                            }
                            // Subtracting the reference's value from the satellite's
                            // single-differenced combination leaves a between-satellite difference
                            // whose epoch-to-epoch change is tested.
                            if (prn < 35 && hasGpsRef)  //GPS卫星
                            {
                                double satW = sdObsList[epoch].L1[prn] - 1.2833333333333334 * sdObsList[epoch].L2[prn]; //卫星W组合观测值
                                diffW = satW - gpsW;   //单差模糊度L1,L2W组合观测值 对应1波长的观测值
                                //计算IF系数
                                double lambdaIF = StaticSloveAd.GetCombinedWavelength(1, -1, 1.57542e+09, 1.2276e+09);
                                double satIF = sdObsList[epoch].L1[prn] - sdObsList[epoch].L2[prn] - sdObsList[epoch].CA[prn] / lambdaIF;    //卫星的IF组合观测值
                                diffIF = satIF - gpsIF; //单差模糊度IF组合观测值 
                                //获取IF系数
                                double lambdaFused = StaticSloveAd.GetCombinedWavelength(-7, 9, 1.57542e+09, 1.2276e+09);
                                double satFused = -7 * sdObsList[epoch].L1[prn] + 9 * sdObsList[epoch].L2[prn] - sdObsList[epoch].CA[prn] / lambdaFused; //卫星的IF组合观测值
                                diffFused = satFused - gpsFused; //单差模糊度IF组合观测值  
                            }
                            else if (prn > 35 && prn < 67 && hasGloRef)//GLONASS卫星
                            {
                                //获取组合观测值信道波长
                                double f1 = GPSData.Constant.GetGloL1Fre((int)sdObsList[epoch].channel[prn]);
                                double f2 = GPSData.Constant.GetGloL2Fre((int)sdObsList[epoch].channel[prn]);
                                double satW = sdObsList[epoch].L1[prn] - f1 / f2 * sdObsList[epoch].L2[prn];//卫星的W组合观测值
                                diffW = satW - gloW;   //单差模糊度L1,L2W组合观测值 对应1波长的观测值
                                //计算IF系数
                                double lambdaIF = StaticSloveAd.GetCombinedWavelength(1, -1, f1, f2);
                                double satIF = sdObsList[epoch].L1[prn] - sdObsList[epoch].L2[prn] - sdObsList[epoch].CA[prn] / lambdaIF;    //卫星的IF组合观测值
                                diffIF = satIF - gloIF; //单差模糊度IF组合观测值 
                                //获取IF系数
                                double lambdaFused = StaticSloveAd.GetCombinedWavelength(-7, 9, f1, f2);
                                double satFused = -7 * sdObsList[epoch].L1[prn] + 9 * sdObsList[epoch].L2[prn] - sdObsList[epoch].CA[prn] / lambdaFused; //卫星的IF组合观测值
                                diffFused = satFused - gloFused; //单差模糊度IF组合观测值 
                            }
                            else if (prn > 67 && hasBdsRef)//BD2卫星,与GPS一致
                            {
                                double satW = sdObsList[epoch].L1[prn] - 1.2932203389830508 * sdObsList[epoch].L2[prn]; //卫星的W组合观测值
                                diffW = satW - bdsW;   //单差模糊度L1,L2W组合观测值 对应1波长的观测值
                                //获取IF系数
                                double lambdaIF = StaticSloveAd.GetCombinedWavelength(1, -1, 1.561098e+09, 1.20714e+09);
                                double satIF = sdObsList[epoch].L1[prn] - sdObsList[epoch].L2[prn] - sdObsList[epoch].CA[prn] / lambdaIF;    //卫星的IF组合观测值
                                diffIF = satIF - bdsIF; //单差模糊度IF组合观测值 
                                //获取IF系数
                                double lambdaFused = StaticSloveAd.GetCombinedWavelength(-7, 9, 1.561098e+09, 1.20714e+09);
                                double satFused = -7 * sdObsList[epoch].L1[prn] + 9 * sdObsList[epoch].L2[prn] - sdObsList[epoch].CA[prn] / lambdaFused; //卫星的IF组合观测值
                                diffFused = satFused - bdsFused; //单差模糊度IF组合观测值
                            }
                            else
                            {
                                // No reference for this PRN's system this epoch, or a PRN in no
                                // system range: counted bad and skipped, with lastObs kept so the
                                // next change is measured from the last accepted epoch.
                                badCount[prn]++;
                                goodCount[prn] = 0;
                                continue;
                            }
                            // Changes exist only when an earlier accepted epoch is stored, so the
                            // first epoch of every arc passes the test with zero changes.
                            if (lastObs[prn, 0] >= 0.0)    //获取二阶改正数
                            {
                                delta1 = diffW - lastObs[prn, 4];
                                delta2 = diffIF - lastObs[prn, 5];
                                delta3 = diffFused - lastObs[prn, 6];
                            }
                            // Each threshold is the smaller of the pass limit and its cap: with
                            // limit1 at 0.2 the test uses 0.2, and with limit1 at 100 it uses
                            // 0.25.
                            double lim1 = limit1[prn];
                            if (0.25 < lim1)
                                lim1 = 0.25;
                            double lim2 = limit2[prn];
                            if (3.0 < lim2)
                                lim2 = 3.0;
                            double lim3 = limit3[prn];
                            if (1.0 < lim3)
                                lim3 = 1.0;
                            //根据中误差判断是否存在整周跳变
                            if (System.Math.Abs(delta1) > lim1 || System.Math.Abs(delta2) > lim2 || System.Math.Abs(delta3) > lim3)
                            {
                                // A jump inside an arc that has not yet reached minEpochs: the
                                // goodCount epochs just before it are dropped from prnForSolve,
                                // and a new arc starts here with this epoch's combinations as the
                                // new base.
                                if (goodCount[prn] > 0 && goodCount[prn] < minEpochs)
                                {
                                    //此时的模糊度还不具有可用性，直接剔除该酥类型卫星
                                    int m = epoch - goodCount[prn];
                                    while (m < epoch)
                                    {
                                        if (sdObsList[m].prnForSolve.Contains(prn))
                                        {
                                            // Removal edits the shared observation list, so later
                                            // passes and later readers of sdObsList no longer see
                                            // this PRN at these epochs.
                                            sdObsList[m].prnForSolve.Remove(prn);
                                            removedCount[prn]++;
                                        }
                                        m++;
                                    }
                                    goodCount[prn] = 1;
                                    badCount[prn] = 0;
                                    lastObs[prn, 0] = epoch;
                                    lastObs[prn, 4] = diffW;
                                    lastObs[prn, 5] = diffIF;
                                    lastObs[prn, 6] = diffFused;
                                    // Zeroed changes let the restart epoch fall through as
                                    // accepted without adding to the sums or to corrCount.
                                    delta1 = 0.0;
                                    delta2 = 0.0;
                                    delta3 = 0.0;
                                    // The arc closes at the last earlier epoch that still keeps
                                    // this PRN in prnForSolve.
                                    arcEnd[prn] = epoch - 1;
                                    while (arcEnd[prn] > arcStart[prn] && !this.sdObsList[arcEnd[prn]].prnForSolve.Contains(prn))
                                        arcEnd[prn]--;
                                    // The closed arc is recorded only if it meets the minEpochs
                                    // length rule; the open arc then restarts at this epoch.
                                    if (arcEnd[prn] - arcStart[prn] >= minEpochs - 1.0 && arcEnd[prn] > -1 && arcStart[prn] > -1)
                                    {
                                        AmbiguityParm ambiguity = new AmbiguityParm(prn, arcStart[prn], arcEnd[prn]);
                                        this.mTotProResultList.Add(ambiguity);
                                    }
                                    arcStart[prn] = epoch;
                                }
                                else
                                {
                                    // Reached when goodCount is 0 or at least minEpochs. Example:
                                    // a long arc meets a lasting step at epoch e; epochs e to e+4
                                    // are each removed through the branch below while badCount
                                    // climbs to 5, and at e+5 this branch closes the old arc and
                                    // starts a new one.
                                    if (badCount[prn] >= 5)   //连续异常次数达到阈值，剔除之前的观测值并重新开始弧段
                                    {
                                        // The removal walks back over badCount epochs; epochs
                                        // already removed by the single-epoch branch fail the
                                        // Contains check and are not counted again.
                                        int m = epoch - badCount[prn];
                                        while (m < epoch)
                                        {
                                            if (sdObsList[m].prnForSolve.Contains(prn))
                                            {
                                                sdObsList[m].prnForSolve.Remove(prn);
                                                removedCount[prn]++;
                                            }
                                            m++;
                                        }
                                        goodCount[prn] = 1;
                                        badCount[prn] = 0;
                                        lastObs[prn, 0] = epoch;
                                        lastObs[prn, 4] = diffW;
                                        lastObs[prn, 5] = diffIF;
                                        lastObs[prn, 6] = diffFused;
                                        delta1 = 0.0;
                                        delta2 = 0.0;
                                        delta3 = 0.0;
                                        arcEnd[prn] = epoch - 1;
                                        while (arcEnd[prn] > arcStart[prn] && !this.sdObsList[arcEnd[prn]].prnForSolve.Contains(prn))
                                            arcEnd[prn]--;
                                        if (arcEnd[prn] - arcStart[prn] >= minEpochs - 1.0 && arcEnd[prn] > -1 && arcStart[prn] > -1)
                                        {
                                            AmbiguityParm ambiguity = new AmbiguityParm(prn, arcStart[prn], arcEnd[prn]);
                                            this.mTotProResultList.Add(ambiguity);
                                        }
                                        arcStart[prn] = epoch;
                                    }
                                    else//模糊度发生了变化，直接剔除该卫星
                                    {
                                        // A single rejected epoch: lastObs, arcEnd and the sums
                                        // stay as they were, so the next epoch is compared with
                                        // the last accepted one.
                                        badCount[prn]++;
                                        goodCount[prn] = 0;
                                        if (this.sdObsList[epoch].prnForSolve.Contains(prn))
                                            this.sdObsList[epoch].prnForSolve.Remove(prn);
                                        removedCount[prn]++;
                                        continue;
                                    }

                                }
                            }
                            else//没有发生跳变
                            {
                                // Accepted epoch: the good run grows and any bad run ends.
                                goodCount[prn]++;
                                badCount[prn] = 0;
                            }
                            // An arc opens at its first accepted epoch, and arcEnd always follows
                            // the latest accepted one.
                            if (arcStart[prn] == -1)
                                arcStart[prn] = epoch;
                            arcEnd[prn] = epoch;
                            // Squared changes build the RMS that sets the next pass's thresholds.
                            sum1[prn] = sum1[prn] + delta1 * delta1;
                            sum2[prn] = sum2[prn] + delta2 * delta2;
                            sum3[prn] = sum3[prn] + delta3 * delta3;

                            // Stores the base for the next epoch's changes; rejected epochs skip
                            // this through continue.
                            lastObs[prn, 0] = epoch;
                            lastObs[prn, 4] = diffW;
                            lastObs[prn, 5] = diffIF;
                            lastObs[prn, 6] = diffFused;

                            totalFixL1[prn] = totalFixL1[prn] + fixL1[prn];
                            totalFixL2[prn] = totalFixL2[prn] + fixL2[prn];
                            this.sdObsList[epoch].L1[prn] -= totalFixL1[prn];
                            this.sdObsList[epoch].L2[prn] -= totalFixL2[prn];
                            //累加，为单节点伪距的自适应做铺垫
                            if (System.Math.Abs(delta1) != 0)
                                corrCount[prn]++;
                        }
                    }
                }

                //将最后的模糊度弧段写入记录中
                for (epoch = 0; epoch < arcStart.Length; epoch++)
                {
                    // Arcs still open at the end of the pass are recorded under the same length
                    // rule.
                    if (arcEnd[epoch] - arcStart[epoch] >= minEpochs - 1 && arcEnd[epoch] > -1 && arcStart[epoch] > -1)
                    {
                        AmbiguityParm ambiguity = new AmbiguityParm(epoch, arcStart[epoch], arcEnd[epoch]);
                        this.mTotProResultList.Add(ambiguity);
                    }
                }

                // mTotProResultList is kept sorted after every pass, because the removal loop below and
                // later users read it in order.
                this.mTotProResultList.Sort();
                for (k = 0; k < 0x67; k++)//每个L1跳变修复量值记录
                {
                    int prn = k;
                    totalFixCount[prn] += fixCount[prn];
                    totalSlipCount[prn] += slipCount[prn];
                }
                // Stays true only if no PRN's first threshold moves by 1e-3 or more.
                bool converged = true;
                for (epoch = 0; epoch < sum1.Length; epoch++)
                {
                    if (corrCount[epoch] != 0)
                    {
                        // RMS over the epochs with a nonzero first-combination change. Example: a
                        // first-pass RMS of 0.02 gives sum1 0.02 and a next limit of 0.2, far from
                        // this pass's 100, so that PRN is unsettled after the first pass.
                        sum1[epoch] = System.Math.Sqrt(sum1[epoch] / corrCount[epoch]);
                        sum2[epoch] = System.Math.Sqrt(sum2[epoch] / corrCount[epoch]);
                        sum3[epoch] = System.Math.Sqrt(sum3[epoch] / corrCount[epoch]);
                    }
                    else
                    {
                        // With no counted change the previous value is restored, so the limit does
                        // not move and the PRN counts as settled, but it is not added to
                        // stablePrns.
                        sum1[epoch] = limit1[epoch] / scale;
                        sum2[epoch] = limit2[epoch] / scale;
                        sum3[epoch] = limit3[epoch] / scale;
                    }
                    // A PRN is settled when its first-combination threshold moved less than 1e-3
                    // since the last pass. Otherwise its arcs recorded in this pass are dropped
                    // from mTotProResultList, because the next pass rebuilds them with the new thresholds.
                    if (System.Math.Abs(limit1[epoch] - sum1[epoch] * scale) >= 1e-3)
                    {
                        converged = false;
                        // Stepping k back after RemoveAt keeps the element that slid into index k
                        // from being skipped.
                        for (k = 0; k < this.mTotProResultList.Count; k++)
                        {
                            if (this.mTotProResultList[k].Prn == epoch)
                            {
                                this.mTotProResultList.RemoveAt(k);
                                k--;
                            }
                        }
                    }
                    else if (corrCount[epoch] != 0)    //标记已收敛的卫星
                        stablePrns.Add(epoch);
                }
                // Ends once every PRN has settled; otherwise the loop stops after ten passes, and
                // the arcs of PRNs still unsettled in the last pass have just been removed.
                if (converged) break;
            }
        }
    }
}
