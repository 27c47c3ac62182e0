/*
 * Detects and repairs carrier-phase cycle slips over the epochs of each solve period, running up
 * to ten passes over obsEpochs. For each epoch it takes the period's GPS, GLONASS and BeiDou
 * reference satellites. For every other satellite it forms the observed-minus-modelled phase in
 * cycles minus the same value for the reference, then differences that against the satellite's
 * last processed epoch. A jump above a per-satellite threshold either removes the satellite from
 * prnForSolve over short or unstable stretches, or, for GPS and BeiDou jumps above 0.7 cycle, is
 * rounded to whole cycles and subtracted from L1/L2 as a running offset. Continuous arcs long
 * enough are appended to ambiguities, which is not cleared first. After each pass the RMS of the
 * leftover jumps rescales the next threshold, and the passes stop once no satellite's threshold
 * moves by 0.001 or more.
 */
using System;
using System.Collections.Generic;

namespace PostProcess
{
    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// 分时段探测并修复周跳
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void iFixSlips()
        {
            // Carrier wavelengths: modelled phase is divided by them so it can be subtracted from
            // the L1/L2 phase, which is in cycles.
            const double gpsL1Lamda = 0.19029367279836487;
            const double gpsL2Lamda = 0.24421021342456825;
            const double bdsB1Lamda = 0.19203948631027648;
            const double bdsB2Lamda = 0.2483493695843067;
            // Divided by the square of a GLONASS channel frequency to form the first argument of
            // GetPhaseModSdf for GLONASS, where GPS uses 1 or gpsL2Gamma and BeiDou the bds Gamma
            // constants.
            const double gpsL1FreSquare = 2.4819481764e+18;
            const double gpsL2Gamma = 1.6469444444444445;
            const double bdsB1Gamma = 1.0184327918525378;
            const double bdsB2Gamma = 1.7032461936225223;

            //求解模式
            int sovelemode = 0;
            // sovelemode is 1 for the single-frequency modes L1 or L2 and 2 otherwise; with 2 both
            // the L1 and the L2 blocks below run for every satellite.
            if (this.solveMode == StaticSloveMode.L1 || this.solveMode == StaticSloveMode.L2) 
            {
                sovelemode = 1;
            }
            else
            {
                sovelemode = 2;
            }

            // Shortest usable arc in epochs: a shorter clean run before a jump is removed, and an
            // arc is stored only when end - start >= this - 1, e.g. with 10 an arc from epoch 20
            // to 29 qualifies.
            double minSolveDeltTime = this.Staticline.SolveConfig.MinSloveEpoch;
            //最大周跳允许偏差限制
            double cycleLimit = this.Staticline.SolveConfig.Cyclelimit;
            //设置搜索周跳误差允许修正值
            double errortolerance = this.Staticline.SolveConfig.GrossErrorTolerance;
            // Rover position used for every modelled phase in all passes; it is taken once before
            // the loops.
            Position.SpatialPosition itpPositionNow = RoverPosition.Clone();

            // Reference satellites of the current period, -1 when the period has none for that
            // system.
            int lastGPSref = -1;
            int lastGloref = -1;
            int lastBdref = -1;
            // Satellite IDs index every per-satellite array directly, so each must be below 135;
            // IDs below 35 are treated as GPS, 36 to 66 as GLONASS and above 67 as BeiDou.
            int maxSateID = 135;
            //存储小粗差
            int[] smallSlipList = new int[maxSateID];
            //存储小周跳
            int[] smallCycleList = new int[maxSateID];
            int[] bigCycleList = new int[maxSateID];
            //记录搜索时的状态量
            double[] factor = new double[maxSateID];
            // Accumulates squared leftover jumps during a pass and holds their RMS after it;
            // starting at 1 makes the first pass's factor equal errortolerance.
            double[] dbErrorTolerance = new double[maxSateID];
            for (int prn = 0; prn < maxSateID; prn++)
            {
                dbErrorTolerance[prn] = 1;
            }
            // Column 0 holds the last epoch the satellite was processed (-1 after a reset), column
            // 4 its double difference at that epoch; lastEpch2 does the same for L2.
            double[,] lastEpch = new double[maxSateID, 5];
            double[,] lastEpch2 = new double[maxSateID, 5];
            // Satellites whose threshold converged with at least one counted epoch; later passes
            // skip them, so their corrected phase and stored arcs stay as they are.
            List<int> smallslip = new List<int>();
            // Index of the solve period last seen; reset each pass so the first usable epoch of a
            // pass always triggers the arc reset below.
            int lasteditepoch = -1;

            //迭代10次
            for (int ll = 0; ll < 10; ll++)
            {
                // Counters are rebuilt every pass; epochCouts counts nonzero leftover jumps and is
                // the RMS divisor.
                int[] epochCouts = new int[maxSateID];
                // Counts of rounded corrections per satellite in this pass, L1 in
                // differIntervalNum3 and L2 in differIntervalNum2.
                int[] differIntervalNum3 = new int[maxSateID];
                int[] differIntervalNum2 = new int[maxSateID];
                //修正后的单历元双差相位残差
                double[] floatDDPha1 = new double[maxSateID];
                double[] floatDDPha2 = new double[maxSateID];
                double[] adrOffsetL1 = new double[maxSateID];
                double[] adrOffsetL2 = new double[maxSateID];
                // stableEpochNum counts consecutive epochs that passed the slip test; cycleNum1
                // counts consecutive epochs the satellite was missing, unreferenced or slipped.
                int[] stableEpochNum = new int[maxSateID];
                int[] cycleNum1 = new int[maxSateID];
                // Start and end epoch of the satellite's current continuous arc, -1 after a reset.
                int[] avgamb1ParaStartEpoch = new int[maxSateID];
                int[] avgamb1ParaEndEpoch = new int[maxSateID];
                lasteditepoch = -1;
                for (int prn = 0; prn < maxSateID; prn++)
                {
                    // Threshold for this pass, e.g. errortolerance 3 and a previous RMS of 0.05
                    // give 0.15; the accumulator is then cleared for reuse.
                    factor[prn] = dbErrorTolerance[prn] * errortolerance;
                    dbErrorTolerance[prn] = 0;
                }

                for (int epoch = 0; epoch < this.obsEpochs.Count; epoch++)
                {
                    // Takes the first solve period whose StartIndex..EndIndex range, both ends
                    // included, holds this epoch; epochs outside every period are skipped.
                    int thisSloveperiod = -1;
                    for (int slovePeriodCount = 0; slovePeriodCount < this.solvePeriods.Count; slovePeriodCount++)
                    {
                        if (epoch >= this.solvePeriods[slovePeriodCount].StartIndex && epoch <= this.solvePeriods[slovePeriodCount].EndIndex)
                        {
                            thisSloveperiod = slovePeriodCount;
                            break;
                        }
                    }
                    if (thisSloveperiod == -1)
                    {
                        continue;
                    }
                    // A period without a reference in any system gives nothing to difference
                    // against.
                    if (this.solvePeriods[thisSloveperiod].RefSate == -1 && this.solvePeriods[thisSloveperiod].RefSateGlo == -1 && this.solvePeriods[thisSloveperiod].RefSateCmp == -1)
                    {
                        continue;
                    }
                    // Reference IDs come from the period, so they change only when the epoch
                    // crosses into another period.
                    lastGPSref = this.solvePeriods[thisSloveperiod].RefSate;
                    lastGloref = this.solvePeriods[thisSloveperiod].RefSateGlo;
                    lastBdref = this.solvePeriods[thisSloveperiod].RefSateCmp;

                    //切换参考星时，强制固定模糊度
                    if (thisSloveperiod != lasteditepoch)
                    {
                        // Entering a new period closes every open arc: arcs long enough are stored
                        // and the last-epoch markers are cleared, so no epoch difference is taken
                        // across the reference change.
                        for (int prn = 0; prn < maxSateID; prn++)
                        {
                            //当上次找到的优质的固定值时间跨度大于min_time时，
                            if (avgamb1ParaEndEpoch[prn] - avgamb1ParaStartEpoch[prn] >= minSolveDeltTime - 1 && avgamb1ParaEndEpoch[prn] > -1 && avgamb1ParaStartEpoch[prn] > -1)
                            {
                                AmbiguityParm ambtemp = new AmbiguityParm((int)prn, (int)avgamb1ParaStartEpoch[prn], (int)avgamb1ParaEndEpoch[prn]);
                                ambiguities.Add(ambtemp);
                            }
                            avgamb1ParaStartEpoch[prn] = -1;
                            avgamb1ParaEndEpoch[prn] = -1;
                            lastEpch[prn, 0] = -1;
                            lastEpch2[prn, 0] = -1;
                        }
                        lasteditepoch = thisSloveperiod;
                    }

                    // Reference phases per system and frequency; they stay 0 when that reference
                    // is absent, and the matching isValidRef flag then stays false.
                    double[] phaseDeltaL1D_Ref = new double[3] { 0, 0, 0 };
                    double phaseL1D_Ref = 0;
                    double[] phaseDeltaL2D_Ref = new double[3] { 0, 0, 0 };
                    double phaseL2D_Ref = 0;

                    double[] phaseDeltaL1D_RefGlo = new double[3] { 0, 0, 0 };
                    double phaseL1D_RefGlo = 0;
                    double[] phaseDeltaL2D_RefGlo = new double[3] { 0, 0, 0 };
                    double phaseL2D_RefGlo = 0;


                    double[] phaseDeltaL1D_RefCmp = new double[3] { 0, 0, 0 };
                    double phaseL1D_RefCmp = 0;
                    double[] phaseDeltaL2D_RefCmp = new double[3] { 0, 0, 0 };
                    double phaseL2D_RefCmp = 0;

                    bool isValidRef1 = false;
                    bool isValidRef2 = false;
                    bool isValidRef3 = false;
                    // lamda1 is the scale passed to GetPhaseModSdf and lamda2 the wavelength
                    // dividing the modelled phase; both are reassigned for each satellite and
                    // signal.
                    double lamda1 = 1;
                    double lamda2 = gpsL1Lamda;
                    double gloL1B1 = 0;
                    double gloL2B2 = 0;


                    //获取gps参考星的相位
                    if (this.obsEpochs[epoch].prnForSolve.Contains(lastGPSref))
                    {
                        lamda1 = 1;
                        // Reference modelled phase for L1 with scale 1 and then for L2 with
                        // gpsL2Gamma, each reduced by ComputeHeightCorrection, whose first two
                        // arguments (1,0) or (0,1) pick the frequency.
                        this.obsEpochs[epoch].GetPhaseModSdf(lamda1, lastGPSref, this.basePosition, itpPositionNow, out phaseDeltaL1D_Ref, out phaseL1D_Ref);
                        double tmptroposphere1 = ComputeHeightCorrection(1, 0, gpsL1Lamda, gpsL2Lamda, this.obsEpochs[epoch].AEle[lastGPSref], this.obsEpochs[epoch].BEle[lastGPSref]);
                        phaseL1D_Ref -= tmptroposphere1;

                        lamda1 = gpsL2Gamma;
                        this.obsEpochs[epoch].GetPhaseModSdf(lamda1, lastGPSref, this.basePosition, itpPositionNow, out phaseDeltaL2D_Ref, out phaseL2D_Ref);

                        double tmptroposphere2 = ComputeHeightCorrection(0, 1, gpsL1Lamda, gpsL2Lamda, this.obsEpochs[epoch].AEle[lastGPSref], this.obsEpochs[epoch].BEle[lastGPSref]);
                        phaseL2D_Ref -= tmptroposphere2;

                        isValidRef1 = true;
                    }
                    else //如果这个历元误差数据里没有参考卫星 ，则标志该卫星在该历元对应的周数累计值
                    {
                        // Without a GPS reference, each GPS satellite in this epoch gets one more
                        // unstable epoch and loses its stable run.
                        for (int index = 0; index < this.obsEpochs[epoch].prnForSolve.Count; index++)
                        {
                            int prn = this.obsEpochs[epoch].prnForSolve[index];
                            if (prn  < 35)
                            {
                                cycleNum1[prn] += 1;
                                stableEpochNum[prn] = 0;
                            }
                        }
                    }

                    //获取glonass参考星的相位
                    if (this.obsEpochs[epoch].prnForSolve.Contains(lastGloref))
                    {
                        // GLONASS scale factors and wavelengths depend on the reference
                        // satellite's frequency channel; gloL1B1 and gloL2B2 keep the reference's
                        // channel values.
                        lamda1 = gpsL1FreSquare / (GPSData.Constant.GetGloL1Fre(this.obsEpochs[epoch].channel[lastGloref]) * GPSData.Constant.GetGloL1Fre(this.obsEpochs[epoch].channel[lastGloref]));
                        this.obsEpochs[epoch].GetPhaseModSdf(lamda1, lastGloref, this.basePosition, itpPositionNow, out phaseDeltaL1D_RefGlo, out phaseL1D_RefGlo);
                        double tmptroposphere1 = ComputeHeightCorrection(1, 0, GPSData.Constant.GetGloL1B1(this.obsEpochs[epoch].channel[lastGloref]), GPSData.Constant.GetGloL2B2(this.obsEpochs[epoch].channel[lastGloref]), this.obsEpochs[epoch].AEle[lastGloref], this.obsEpochs[epoch].BEle[lastGloref]);
                        phaseL1D_RefGlo -= tmptroposphere1;
                        gloL1B1 = GPSData.Constant.GetGloL1B1(this.obsEpochs[epoch].channel[lastGloref]);

                        lamda1 = gpsL1FreSquare / (GPSData.Constant.GetGloL2Fre(this.obsEpochs[epoch].channel[lastGloref]) * GPSData.Constant.GetGloL2Fre(this.obsEpochs[epoch].channel[lastGloref]));
                        this.obsEpochs[epoch].GetPhaseModSdf(lamda1, lastGloref, this.basePosition, itpPositionNow, out phaseDeltaL2D_RefGlo, out phaseL2D_RefGlo);
                        double tmptroposphere2 = ComputeHeightCorrection(0, 1, GPSData.Constant.GetGloL1B1(this.obsEpochs[epoch].channel[lastGloref]), GPSData.Constant.GetGloL2B2(this.obsEpochs[epoch].channel[lastGloref]), this.obsEpochs[epoch].AEle[lastGloref], this.obsEpochs[epoch].BEle[lastGloref]);
                        phaseL2D_RefGlo -= tmptroposphere2;
                        gloL2B2 = GPSData.Constant.GetGloL2B2(this.obsEpochs[epoch].channel[lastGloref]);
                        isValidRef2 = true;
                    }
                    else //如果这个历元误差数据里没有参考卫星 ，则标志该卫星在该历元对应的周数累计值
                    {
                        for (int index = 0; index < this.obsEpochs[epoch].prnForSolve.Count; index++)
                        {
                            int prn = this.obsEpochs[epoch].prnForSolve[index];
                            if (prn > 35 && prn < 67)
                            {
                                cycleNum1[prn] += 1;
                                stableEpochNum[prn] = 0;
                            }
                        }
                    }


                    //获取北斗参考星的相位
                    if (this.obsEpochs[epoch].prnForSolve.Contains(lastBdref))
                    {
                        // BeiDou uses its own Gamma scales and wavelengths in the same steps as
                        // GPS.
                        lamda1 = bdsB1Gamma;
                        this.obsEpochs[epoch].GetPhaseModSdf(lamda1, lastBdref, this.basePosition, itpPositionNow, out phaseDeltaL1D_RefCmp, out phaseL1D_RefCmp);
                        double tmptroposphere1 = ComputeHeightCorrection(1, 0, bdsB1Lamda, bdsB2Lamda, this.obsEpochs[epoch].AEle[lastBdref], this.obsEpochs[epoch].BEle[lastBdref]);
                        phaseL1D_RefCmp -= tmptroposphere1;

                        lamda1 = bdsB2Gamma;
                        this.obsEpochs[epoch].GetPhaseModSdf(lamda1, lastBdref, this.basePosition, itpPositionNow, out phaseDeltaL2D_RefCmp, out phaseL2D_RefCmp);
                        double tmptroposphere2 = ComputeHeightCorrection(0, 1, bdsB1Lamda, bdsB2Lamda, this.obsEpochs[epoch].AEle[lastBdref], this.obsEpochs[epoch].BEle[lastBdref]);
                        phaseL2D_RefCmp -= tmptroposphere2;

                        isValidRef3 = true;
                    }
                    else //如果这个历元误差数据里没有参考卫星 ，则标志该卫星在该历元对应的周数累计值
                    {
                        for (int index = 0; index < this.obsEpochs[epoch].prnForSolve.Count; index++)
                        {
                            int prn = this.obsEpochs[epoch].prnForSolve[index];
                            if (prn > 67)
                            {
                                cycleNum1[prn] += 1;
                                stableEpochNum[prn] = 0;
                            }
                        }
                    }

                    // With no reference in any system the epoch is skipped and no satellite's
                    // markers change.
                    if (!(isValidRef1 || isValidRef2 || isValidRef3))
                    {
                        continue;
                    }
                    for (int index = 0; index < this.obsEpochs[epoch].prnForSolve.Count; index++)
                    {
                        int prn = this.obsEpochs[epoch].prnForSolve[index];
                        //跳出参考星
                        if (prn == lastGPSref || prn == lastGloref || prn == lastBdref) continue;
                        // GLONASS IDs 36 to 66 are left out of slip repair in this loop.
                        if (prn > 35 && prn < 67) continue;
                        // Satellites that converged in an earlier pass are not processed again.
                        if (smallslip.Contains(prn)) continue;
                        // The rounded corrections of this epoch start at zero and stay zero unless
                        // a slip is rounded below.
                        floatDDPha1[prn] = 0;
                        floatDDPha2[prn] = 0;
                        double dDiffL1_phase_Rov=0;
                        double dDiffL2_phase_Rov=0;
                        double differInterval1 = 0;
                        double differInterval2 = 0;
                        //判断上次历元有没有该PRN

                        if (epoch - lastEpch[prn, 0] > 1)
                        {
                            cycleNum1[prn] = (int)(epoch - lastEpch[prn, 0] - 1);
                            stableEpochNum[prn] = 0;
                        }
                        //处理双差周跳

                        //L1
                        double tmptroposphere1;
                        double[] phaseDeltaL1I_Rov;
                        double phaseL1I_Rov;
                        // L1 block runs in dual-frequency or L1-only mode; otherwise
                        // differInterval1 and dDiffL1_phase_Rov stay 0.
                        if ((sovelemode == 2 || this.solveMode == StaticSloveMode.L1))
                        {
                            if (prn < 35 && isValidRef1)
                            {   //gps
                                lamda1 = 1;
                                lamda2 = gpsL1Lamda;
                                this.obsEpochs[epoch].GetPhaseModSdf(lamda1, prn, this.basePosition, itpPositionNow, out phaseDeltaL1I_Rov, out phaseL1I_Rov);
                                tmptroposphere1 = ComputeHeightCorrection(1, 0, gpsL1Lamda, gpsL2Lamda, this.obsEpochs[epoch].AEle[prn], this.obsEpochs[epoch].BEle[prn]);
                                phaseL1I_Rov -= tmptroposphere1;
                                // Double difference in cycles: satellite phase minus modelled
                                // phase over the wavelength, minus the same for the GPS reference;
                                // terms constant in time drop out of the epoch difference below,
                                // leaving steps such as a slip.
                                dDiffL1_phase_Rov = (this.obsEpochs[epoch].L1[prn] - phaseL1I_Rov / lamda2) - (this.obsEpochs[epoch].L1[lastGPSref] - phaseL1D_Ref / lamda2);
                            }
                            else if (prn > 35 && prn < 67 && isValidRef2)
                            {
                                lamda1 = gpsL1FreSquare / (GPSData.Constant.GetGloL1Fre(this.obsEpochs[epoch].channel[prn]) * GPSData.Constant.GetGloL1Fre(this.obsEpochs[epoch].channel[prn]));
                                lamda2 = GPSData.Constant.GetGloL1B1(this.obsEpochs[epoch].channel[prn]);
                                this.obsEpochs[epoch].GetPhaseModSdf(lamda1, prn, this.basePosition, itpPositionNow, out phaseDeltaL1I_Rov, out phaseL1I_Rov);
                                tmptroposphere1 = ComputeHeightCorrection(1, 0, GPSData.Constant.GetGloL1B1(this.obsEpochs[epoch].channel[prn]), GPSData.Constant.GetGloL2B2(this.obsEpochs[epoch].channel[prn]), this.obsEpochs[epoch].AEle[prn], this.obsEpochs[epoch].BEle[prn]);
                                phaseL1I_Rov -= tmptroposphere1;
                                dDiffL1_phase_Rov = (lamda2 * this.obsEpochs[epoch].L1[prn] - phaseL1I_Rov - (gloL1B1 * this.obsEpochs[epoch].L1[lastGloref] - phaseL1D_RefGlo)) / lamda2;
                            }
                            else if (prn > 67 && isValidRef3)
                            {
                                lamda1 = bdsB1Gamma;
                                lamda2 = bdsB1Lamda;
                                this.obsEpochs[epoch].GetPhaseModSdf(lamda1, prn, this.basePosition, itpPositionNow, out phaseDeltaL1I_Rov, out phaseL1I_Rov);
                                tmptroposphere1 = ComputeHeightCorrection(1, 0, bdsB1Lamda, bdsB2Lamda, this.obsEpochs[epoch].AEle[prn], this.obsEpochs[epoch].BEle[prn]);
                                phaseL1I_Rov -= tmptroposphere1;
                                dDiffL1_phase_Rov = (this.obsEpochs[epoch].L1[prn] - phaseL1I_Rov / lamda2) - (this.obsEpochs[epoch].L1[lastBdref] - phaseL1D_RefCmp / lamda2);
                            }
                            else   //如果这个历元误差数据里没有参考卫星 ，则标志该卫星在该历元对应的周数累计值
                            {
                                // No valid reference for this satellite's system, or an ID outside
                                // the three ranges: count an unstable epoch and leave the arc
                                // markers untouched.
                                cycleNum1[prn] += 1;
                                stableEpochNum[prn] = 0;
                                continue;
                            }
                            //判断上次历元有没有该PRN
                            if (lastEpch[prn, 0] >= 0)
                            {
                                differInterval1 = dDiffL1_phase_Rov - lastEpch[prn, 4];    //历元间差、
                            }
                        }

                        //L2
                        double tmptroposphere2;
                        double[] phaseDeltaL2I_Rov;
                        double phaseL2I_Rov;
                        // L2 block mirrors the L1 block and runs in dual-frequency or L2-only
                        // mode.
                        if (sovelemode == 2 || this.solveMode == StaticSloveMode.L2)
                        {
                            if (prn < 35 && isValidRef1)
                            {   //gps
                                lamda1 = gpsL2Gamma;
                                lamda2 = gpsL2Lamda;
                                this.obsEpochs[epoch].GetPhaseModSdf(lamda1, prn, this.basePosition, itpPositionNow, out phaseDeltaL2I_Rov, out phaseL2I_Rov);
                                tmptroposphere2 = ComputeHeightCorrection(0, 1, gpsL1Lamda, gpsL2Lamda, this.obsEpochs[epoch].AEle[prn], this.obsEpochs[epoch].BEle[prn]);
                                phaseL2I_Rov -= tmptroposphere2;
                                dDiffL2_phase_Rov = (this.obsEpochs[epoch].L2[prn] - phaseL2I_Rov / lamda2) - (this.obsEpochs[epoch].L2[lastGPSref] - phaseL2D_Ref / lamda2);
                            }
                            else if (prn > 35 && prn < 67 && isValidRef2)
                            {
                                lamda1 = gpsL1FreSquare / (GPSData.Constant.GetGloL2Fre(this.obsEpochs[epoch].channel[prn]) * GPSData.Constant.GetGloL2Fre(this.obsEpochs[epoch].channel[prn]));
                                lamda2 = GPSData.Constant.GetGloL2B2(this.obsEpochs[epoch].channel[prn]);
                                this.obsEpochs[epoch].GetPhaseModSdf(lamda1, prn, this.basePosition, itpPositionNow, out phaseDeltaL2I_Rov, out phaseL2I_Rov);
                                tmptroposphere2 = ComputeHeightCorrection(0, 1, GPSData.Constant.GetGloL1B1(this.obsEpochs[epoch].channel[prn]), GPSData.Constant.GetGloL2B2(this.obsEpochs[epoch].channel[prn]), this.obsEpochs[epoch].AEle[prn], this.obsEpochs[epoch].BEle[prn]);
                                phaseL2I_Rov -= tmptroposphere2;
                                dDiffL2_phase_Rov = (lamda2 * this.obsEpochs[epoch].L2[prn] - phaseL2I_Rov - (gloL2B2 * this.obsEpochs[epoch].L2[lastGloref] - phaseL2D_RefGlo)) / lamda2;
                            }
                            else if (prn > 67 && isValidRef3)
                            {
                                lamda1 = bdsB2Gamma;
                                lamda2 = bdsB2Lamda;
                                this.obsEpochs[epoch].GetPhaseModSdf(lamda1, prn, this.basePosition, itpPositionNow, out phaseDeltaL2I_Rov, out phaseL2I_Rov);
                                tmptroposphere2 = ComputeHeightCorrection(0, 1, bdsB1Lamda, bdsB2Lamda, this.obsEpochs[epoch].AEle[prn], this.obsEpochs[epoch].BEle[prn]);
                                phaseL2I_Rov -= tmptroposphere2;
                                dDiffL2_phase_Rov = (this.obsEpochs[epoch].L2[prn] - phaseL2I_Rov / lamda2) - (this.obsEpochs[epoch].L2[lastBdref] - phaseL2D_RefCmp / lamda2);
                            }
                            else   //如果这个历元误差数据里没有参考卫星 ，则标志该卫星在该历元对应的周数累计值
                            {
                                // A satellite dropped here also loses its L1 result for this
                                // epoch, because continue skips the rest of the loop body.
                                cycleNum1[prn] += 1;
                                stableEpochNum[prn] = 0;
                                continue;
                            }
                            //判断上次历元有没有该PRN
                            if (lastEpch2[prn, 0] >= 0)
                            {
                                differInterval2 = dDiffL2_phase_Rov - lastEpch2[prn, 4]; //历元间差
                            }
                        }

                        // Threshold is the smaller of the adaptive factor and cycleLimit, e.g.
                        // factor 0.15 and cycleLimit 0.5 give 0.15.
                        double slipThreshold = factor[prn];
                        if (cycleLimit < slipThreshold)
                        {
                            slipThreshold = cycleLimit;
                        }

                        // A jump past the threshold on either frequency is a slip; which of the
                        // three cases below applies depends on how long the satellite was stable
                        // or unstable.
                        if (Math.Abs(differInterval1) > slipThreshold || Math.Abs(differInterval2) > slipThreshold)
                        {
                            //判断时间小于给定值 判断是否对断续的历元做标记判断
                            if (stableEpochNum[prn] > 0 && stableEpochNum[prn] < minSolveDeltTime)
                            {
                                // Case 1: the clean run since the last break is shorter than
                                // minSolveDeltTime, so those epochs lose the satellite; e.g. at
                                // epoch 50 with a run of 5, epochs 45 to 49 are removed and the
                                // previous arc ends at 44.
                                int sEpoch = (int)(epoch - stableEpochNum[prn]);
                                for (int tmpIndex = sEpoch; tmpIndex < epoch; tmpIndex++)
                                {
                                    if (this.obsEpochs[tmpIndex].prnForSolve.Contains(prn))
                                    {
                                        this.obsEpochs[tmpIndex].prnForSolve.Remove(prn);
                                        smallSlipList[prn]++;
                                        if (sovelemode == 2) smallSlipList[prn]++;
                                    }
                                }
                                int tmpcnt = stableEpochNum[prn];
                                // This epoch starts a new arc; zeroing the epoch differences means
                                // no correction is applied and nothing is added to the RMS sum.
                                stableEpochNum[prn] = 1;
                                cycleNum1[prn] = 0;
                                lastEpch[prn, 0] = epoch;
                                lastEpch[prn, 4] = dDiffL1_phase_Rov;

                                lastEpch2[prn, 0] = epoch;
                                lastEpch2[prn, 4] = dDiffL2_phase_Rov;
                                differInterval1 = 0;
                                differInterval2 = 0;
                                // The previous arc ends just before the removed run and is stored
                                // if long enough; the new arc then starts at this epoch.
                                avgamb1ParaEndEpoch[prn] = (int)(epoch - tmpcnt - 1);
                                //当上次找到的优质的固定值时间跨度大于min_time时，
                                if (avgamb1ParaEndEpoch[prn] - avgamb1ParaStartEpoch[prn] >= minSolveDeltTime - 1 && avgamb1ParaEndEpoch[prn] > -1 && avgamb1ParaStartEpoch[prn] > -1)
                                {
                                    AmbiguityParm ambtemp = new AmbiguityParm((int)prn, (int)avgamb1ParaStartEpoch[prn], (int)avgamb1ParaEndEpoch[prn]);
                                    ambiguities.Add(ambtemp);
                                }
                                avgamb1ParaStartEpoch[prn] = epoch;

                            }
                            else
                            {
                                // Case 2: the satellite has been unstable for at least
                                // minSolveDeltTime epochs, so the last cycleNum1 epochs are
                                // removed and a new arc starts here as in case 1.
                                if (cycleNum1[prn] >= minSolveDeltTime)
                                {
                                    var sEpoch = epoch - cycleNum1[prn];
                                    for (int tmpIndex = sEpoch; tmpIndex < epoch; tmpIndex++)
                                    {
                                        if (this.obsEpochs[tmpIndex].prnForSolve.Contains(prn))
                                        {
                                            this.obsEpochs[tmpIndex].prnForSolve.Remove(prn);
                                            smallSlipList[prn]++;
                                            if (sovelemode == 2) smallSlipList[prn]++;
                                        }
                                    }
                                    int tmpcnt = cycleNum1[prn];

                                    stableEpochNum[prn] = 1;
                                    cycleNum1[prn] = 0;
                                    lastEpch[prn, 0] = epoch;
                                    lastEpch[prn, 4] = dDiffL1_phase_Rov;

                                    lastEpch2[prn, 0] = epoch;
                                    lastEpch2[prn, 4] = dDiffL2_phase_Rov;
                                    differInterval1 = 0;
                                    differInterval2 = 0;
                                    avgamb1ParaEndEpoch[prn] = (int)(epoch - tmpcnt - 1);
                                    //当上次找到的优质的固定值时间跨度大于min_time时，
                                    if (avgamb1ParaEndEpoch[prn] - avgamb1ParaStartEpoch[prn] >= minSolveDeltTime - 1 && avgamb1ParaEndEpoch[prn] > -1 && avgamb1ParaStartEpoch[prn] > -1)
                                    {
                                        AmbiguityParm ambtemp = new AmbiguityParm((int)prn, (int)avgamb1ParaStartEpoch[prn], (int)avgamb1ParaEndEpoch[prn]);
                                        ambiguities.Add(ambtemp);
                                    }
                                    avgamb1ParaStartEpoch[prn] = epoch;

                                }
                                else
                                {
                                    // Case 3: a slip inside a usable arc; the unstable count grows
                                    // and the jump is either repaired by whole cycles or this
                                    // epoch is dropped.
                                    cycleNum1[prn]++;
                                    stableEpochNum[prn] = 0;
                                    //检查该跨度是否满足周跳
                                    bool iscorrected = false;
                                    if (Math.Abs(differInterval1) > slipThreshold)
                                    {
                                        // Only GPS and BeiDou jumps above 0.7 cycle are rounded,
                                        // e.g. 2.96 gives a correction of 3 and a leftover of
                                        // -0.04; a jump of 0.5 above a 0.3 threshold instead
                                        // removes the satellite from this epoch.
                                        if (Math.Abs(differInterval1) > 0.7 && (prn < 35 || prn > 67))
                                        {
                                            iscorrected = true;
                                            floatDDPha1[prn] = Math.Round(differInterval1);
                                            differIntervalNum3[prn]++;
                                        }
                                        else
                                        {
                                            // Dropping the epoch skips the arc update, markers and
                                            // correction, so the next epoch is differenced against
                                            // the last kept one.
                                            if (this.obsEpochs[epoch].prnForSolve.Contains(prn))
                                                this.obsEpochs[epoch].prnForSolve.Remove(prn);
                                            smallSlipList[prn]++;
                                            if (sovelemode == 2) smallSlipList[prn]++;
                                            continue;
                                        }
                                    }
                                    if (Math.Abs(differInterval2) > slipThreshold)
                                    {
                                        if (Math.Abs(differInterval2) > 0.7 && (prn < 35 || prn > 67))
                                        {
                                            floatDDPha2[prn] = Math.Round(differInterval2);
                                            differIntervalNum2[prn]++;
                                        }
                                        else
                                        {
                                            // If L2 cannot be repaired after L1 was, the L1
                                            // correction and its count are undone along with
                                            // dropping the epoch.
                                            if (iscorrected)
                                            {
                                                floatDDPha1[prn] = 0;
                                                differIntervalNum3[prn]--;
                                            }
                                            if (this.obsEpochs[epoch].prnForSolve.Contains(prn))
                                                this.obsEpochs[epoch].prnForSolve.Remove(prn);
                                            smallSlipList[prn]++;
                                            if (sovelemode == 2) smallSlipList[prn]++;
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No slip: the stable run grows and the unstable count is cleared.
                            stableEpochNum[prn]++;
                            cycleNum1[prn] = 0;
                        }


                        // A reset arc starts at this epoch, and every kept epoch moves the arc end
                        // forward.
                        if (avgamb1ParaStartEpoch[prn] == -1)
                        {
                            avgamb1ParaStartEpoch[prn] = epoch;
                        }
                        avgamb1ParaEndEpoch[prn] = epoch;

                        // The leftover after rounding is added squared to the RMS sum; a clean
                        // epoch adds its raw jump, a repaired one e.g. (2.96 - 3)^2.
                        differInterval1 -= floatDDPha1[prn];
                        differInterval2 -= floatDDPha2[prn];
                        dbErrorTolerance[prn] += differInterval1 * differInterval1 + differInterval2 * differInterval2;

                        // Markers keep the uncorrected double difference: the next epoch's value
                        // is formed from phase not yet corrected, so both contain the repaired
                        // jump and it cancels in their difference.
                        lastEpch[prn, 0] = epoch;
                        lastEpch[prn, 4] = dDiffL1_phase_Rov;

                        lastEpch2[prn, 0] = epoch;
                        lastEpch2[prn, 4] = dDiffL2_phase_Rov;

                        // Corrections build a running offset written back into obsEpochs for this
                        // and each later kept epoch of the pass, e.g. a 3-cycle slip at epoch 80
                        // lowers L1 by 3 from there on.
                        adrOffsetL1[prn] += floatDDPha1[prn];
                        adrOffsetL2[prn] += floatDDPha2[prn];
                        this.obsEpochs[epoch].L1[prn] -= adrOffsetL1[prn];
                        this.obsEpochs[epoch].L2[prn] -= adrOffsetL2[prn];
                        // Only nonzero leftovers count toward the RMS divisor; L1 is always
                        // tested, L2 only when L2 is processed.
                        if (Math.Abs(differInterval1) != 0)
                        {
                            epochCouts[prn]++;
                        }
                        if (sovelemode == 2 || this.solveMode == StaticSloveMode.L2)
                        {
                            if (Math.Abs(differInterval2) != 0)
                            {
                                epochCouts[prn]++;
                            }
                        }
                    }


                }
                // After the last epoch every open arc long enough is stored, then the list is
                // sorted with AmbiguityParm's own comparison.
                for (int prn = 0; prn < avgamb1ParaStartEpoch.Length; prn++)
                {
                    //当上次找到的优质的固定值时间跨度大于min_time时，
                    if (avgamb1ParaEndEpoch[prn] - avgamb1ParaStartEpoch[prn] >= minSolveDeltTime - 1 && avgamb1ParaEndEpoch[prn] > -1 && avgamb1ParaStartEpoch[prn] > -1)
                    {
                        AmbiguityParm ambtemp = new AmbiguityParm((int)prn, (int)avgamb1ParaStartEpoch[prn], (int)avgamb1ParaEndEpoch[prn]);
                        ambiguities.Add(ambtemp);
                    }
                }
                ambiguities.Sort();

                for (int prn = 0; prn < maxSateID; prn++)
                {
                    int prn2 = prn;
                    smallCycleList[prn] += differIntervalNum3[prn2];
                    bigCycleList[prn] += differIntervalNum2[prn2];
                }

                // oInfo stays true only if every satellite's threshold held steady in this pass.
                bool oInfo = true;
                for (int prn = 0; prn < dbErrorTolerance.Length; prn++)
                {
                    if (epochCouts[prn] != 0)
                    {
                        // RMS of the counted leftovers becomes the next pass's base; with no
                        // counts the old factor is kept, so such a satellite passes the
                        // convergence test.
                        dbErrorTolerance[prn] = Math.Sqrt(dbErrorTolerance[prn] / epochCouts[prn]);
                    }
                    else
                    {
                        dbErrorTolerance[prn] = factor[prn] / errortolerance;
                    }
                    //如果收敛则退出
                    if (Math.Abs(factor[prn] - dbErrorTolerance[prn] * errortolerance) >= 0.001)
                    {
                        // A threshold that moved by 0.001 or more forces another pass, and all
                        // stored arcs of that satellite are removed so the next pass can rebuild
                        // them.
                        oInfo = false;
                        for (int tmpIndex = 0; tmpIndex < ambiguities.Count; tmpIndex++)
                        {
                            if (ambiguities[tmpIndex].Prn == prn)
                            {
                                ambiguities.RemoveAt(tmpIndex);
                                // Stepping back after RemoveAt makes the element shifted into this
                                // slot get checked too.
                                tmpIndex--;
                            }
                        }
                    }
                    else
                    {
                        // Converged satellites with counted epochs are frozen: later passes skip
                        // them and keep their arcs.
                        if (epochCouts[prn] != 0)
                            smallslip.Add(prn);
                    }
                }
                // Stops once all satellites converged; otherwise the passes end after ten.
                if (oInfo)
                {
                    break;
                }
            }
        }
    }
}
