/*
 * Estimates a static baseline with real-valued (float) ambiguities from double-differenced carrier
 * phase for GPS, GLONASS and BDS, using iteratively reweighted least squares. iFloatSolve picks a
 * phase combination from the solve mode, then repeatedly linearizes about the current rover
 * estimate. For each epoch it forms reference-minus-other differences, removes the modelled range
 * and the current ambiguity, and adds the rows to normal equations. It then drops ambiguities with
 * too few observations, or updates position and ambiguities, and stops once the position step is
 * small or ten passes have run. It reads obsEpochs, solvePeriods, ambiguities, basePosition and
 * the Lw fixed result, and writes a float result and RoverPosition.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Algorithm;
using GPSData;
using Position;
using QUADATIA.CoordLib;

namespace PostProcess
{
    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// Returns false in three cases: Lc mode has no Lw fixed result, no ambiguities remain, or
        /// the least-squares solve throws. Otherwise it appends one StaticSloveFloatResult to
        /// StaticResultList, moves RoverPosition to the estimated rover point and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool iFloatSolve(StaticSloveMode SolvModeUsed)
        {
            // Each pair (c1, c2) weights L1 and L2 phase in the combination c1*L1 + c2*L2 for one
            // system. A mode that matches none of the branches below leaves all six at zero.
            double gpsCoef1 = 0; double gpsCoef2 = 0; double gloCoef1 = 0;
            double gloCoef2 = 0; double cmpCoef1 = 0; double cmpCoef2 = 0;

            int iEpoch;//历元索引
            int iSat;//卫星索引
            int iPrn;//卫星prn号
            int iAm;//模糊度索引

            // One AmresultInfo is made per entry of ambiguities, in the same order, so AmFloatList
            // index i matches ambiguities index i at this point. Entries can later be removed from
            // AmFloatList, while ambiguities keeps its length.
            StaticSloveFloatResult __StaticSloveFloatResultInfo = new StaticSloveFloatResult();
            __StaticSloveFloatResultInfo.SolveMode = SolvModeUsed;
            for (iAm = 0; iAm < ambiguities.Count; iAm++)
            {
                AmresultInfo __addonAmresultInfo = new AmresultInfo();
                __addonAmresultInfo.Prn = ambiguities[iAm].Prn;
                __addonAmresultInfo.StartIndex = ambiguities[iAm].StartIndex;
                __addonAmresultInfo.EndIndex = ambiguities[iAm].EndIndex;
                __addonAmresultInfo.StartGpsTime = obsEpochs[__addonAmresultInfo.StartIndex].EpochTime.Clone();
                __addonAmresultInfo.EndGpsTime = obsEpochs[__addonAmresultInfo.EndIndex].EpochTime.Clone();
                __StaticSloveFloatResultInfo.AmFloatList.Add(__addonAmresultInfo);
            }

            // Holds the wide-lane (Lw) fixed result from an earlier solve and may be null. That
            // only matters in Lc mode, where its AmFixedList supplies the integer Lw ambiguity
            // held fixed in every observation.
            StaticSloveFixedResult __StaticSloveFixedResultInfo = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);


            // L1 and L1L2 share the coefficients (1, 0), so the combined rows are pure L1. L1L2
            // adds a separate L2-only pass further down.
            if (SolvModeUsed == StaticSloveMode.L1 || SolvModeUsed == StaticSloveMode.L1L2)
            {
                //双差模糊度双差组合观测量上的电离层系数
                gpsCoef1 = (double)1; gpsCoef2 = (double)0;
                gloCoef1 = (double)1; gloCoef2 = (double)0; cmpCoef1 = (double)1; cmpCoef2 = (double)0;
            }
            else if(SolvModeUsed == StaticSloveMode.L2)
            {
                //双差模糊度双差组合观测量上的电离层系数
                gpsCoef1 = (double)0; gpsCoef2 = (double)1;
                gloCoef1 = (double)0; gloCoef2 = (double)1; cmpCoef1 = (double)0; cmpCoef2 = (double)1;
            }
            else if(SolvModeUsed == StaticSloveMode.Lw)
            {
                // Lw forms L1 − L2 in cycles, while Ln below forms L1 + L2.
                gpsCoef1 = (double)1; gpsCoef2 = (double)-1;
                gloCoef1 = (double)1; gloCoef2 = (double)-1; cmpCoef1 = (double)1; cmpCoef2 = (double)-1;
            }
            else if(SolvModeUsed == StaticSloveMode.Ln)
            {
                gpsCoef1 = (double)1; gpsCoef2 = (double)1;
                gloCoef1 = (double)1; gloCoef2 = (double)1; cmpCoef1 = (double)1; cmpCoef2 = (double)1;
            }
            else if(SolvModeUsed == StaticSloveMode.Lc)
            {
                // Lc needs the fixed Lw ambiguities, so without that result the method stops
                // before any state is written.
                if(__StaticSloveFixedResultInfo == null)
                    return false;
                //双差电离层浮点
                gpsCoef1 = (double)2.54572778016316;
                gpsCoef2 = (double)-1.983683984542722;
                // GLONASS Lc coefficients depend on each satellite's channel frequency, so they
                // start at zero here and are recomputed per satellite inside the epoch loop.
                gloCoef1 = (double)0;
                gloCoef2 = (double)0;
                cmpCoef1 = (double)2.4871683136169254;
                cmpCoef2 = (double)-1.9232363106605321;
            }




            // In Lc the ambiguity term is (yf*N + xs*NLw)*λ: __yf multiplies the float ambiguity
            // and __xs the fixed Lw ambiguity. These start values equal the GPS branch's values,
            // and each system's branch sets them again before use.
            double __yf = (double)0.5620437956204379;//L1sd模糊度前的系数
            double __xs = (double)1.983683984542722;//L2sd模糊度前的系数

            // Gives the wavelength and ionospheric factor of the chosen combination from the two
            // carrier frequencies. The GLONASS values stay zero here, because each GLONASS
            // satellite has its own frequencies and they are computed later from its channel.
            double gpsWaveLen = StaticSloveAd.GetCombinedWavelength(gpsCoef1, gpsCoef2, 1.57542e9, 1.22760e9);
            double gloWaveLen = 0d;
            double cmpWaveLen = StaticSloveAd.GetCombinedWavelength(cmpCoef1, cmpCoef2, 1.561098e9, 1.207140e9);
            double gpsIoef = StaticSloveAd.GetCombinedIoef(gpsCoef1, gpsCoef2, 1.57542e9, 1.22760e9);
            double gloIoef = 0;
            double cmpIoef = StaticSloveAd.GetCombinedIoef(cmpCoef1, cmpCoef2, 1.561098e9, 1.207140e9);

            SpatialPosition __NowedPos = new SpatialPosition();

            // Working copy of the rover estimate that every linearization uses. RoverPosition
            // itself is only written after the loop.
            __NowedPos = RoverPosition.Clone();
            // A-priori standard deviation of the combined phase: the configured PhaseStd times the
            // GPS combination wavelength, a factor 2 and the coefficient norm. In L1 mode (1, 0)
            // this is PhaseStd*λ*2, and in Lw mode (1, −1) it is PhaseStd*λ*2*√2. It scales the
            // position constraint and is the denominator of FCB.
            double __CalueCombinStd = Staticline.SolveConfig.PhaseStd * gpsWaveLen * 2 * Math.Sqrt(gpsCoef1 * gpsCoef1 + gpsCoef2 * gpsCoef2);
            Matrix __cFQx = new Matrix();
            int refGps; //GPS参考星
            int refGlo; //GLONASS参考星
            int refCmp; //北斗参考星

            refGps = -1; refGlo = -1; refCmp = -1;
            // Scale that standardizes residuals before robust weighting. This start value is used
            // only until the first successful pass replaces it with the unweighted residual RMS.
            double sigma0 = 35;
            double rms = 0;
            double unitStd = 0;

            int iVerNum = 0;//使用的观测值数量
            int iDelNum = 0;//删除观测值的数量
            int freeDegree = 0;
            double f1new = 0;
            double f2new = 0;
            // The loop variable walks ambiguities, not epochs. NaN marks an ambiguity with no
            // starting integer yet; the first residual seen for it sets one by rounding.
            for (iEpoch = 0;iEpoch < __StaticSloveFloatResultInfo.AmFloatList.Count;iEpoch++)
            {
                __StaticSloveFloatResultInfo.AmFloatList[iEpoch].NCombinCalued = double.NaN;
                __StaticSloveFloatResultInfo.AmFloatList[iEpoch].N2Calued = double.NaN;
            }
            // Each pass rebuilds the normal equations from scratch about the current position and
            // ambiguities. A pass that converges ends the loop early, and a pass that removes
            // ambiguities makes no update but still uses up one of the ten passes.
            int nMaxItrCnt = 10;
            int ItrCnt = 0;
            while(ItrCnt < nMaxItrCnt)
            {
                // Ambiguities removed in earlier passes can empty the list, leaving nothing to
                // estimate.
                if(__StaticSloveFloatResultInfo.AmFloatList.Count < 1)
                    return false;

                // Per-ambiguity counters and residual sums restart each pass, because they
                // describe only the residuals of the current linearization.
                for (iEpoch = 0; iEpoch < __StaticSloveFloatResultInfo.AmFloatList.Count; iEpoch++)
                {
                    __StaticSloveFloatResultInfo.AmFloatList[iEpoch].CombinRms = 0;
                    __StaticSloveFloatResultInfo.AmFloatList[iEpoch].L2Rms = 0;
                    __StaticSloveFloatResultInfo.AmFloatList[iEpoch].RelatedCombinObsNum = 0;
                    __StaticSloveFloatResultInfo.AmFloatList[iEpoch].RelatedL2ObsNum = 0;
                    __StaticSloveFloatResultInfo.AmFloatList[iEpoch].DeletedCombinObsNum = 0;
                    __StaticSloveFloatResultInfo.AmFloatList[iEpoch].DeletedL2ObsNum = 0;
                }
                __StaticSloveFloatResultInfo.Reslist = new ResidualList();
                iVerNum = 0;//使用的观测值数量
                iDelNum = 0;//删除观测值的数量
                unitStd = 0;
                rms = 0;


                // The unknowns are three coordinate corrections, then one column per float
                // ambiguity, plus in L1L2 a second block for L2 ambiguities. With 5 ambiguities
                // that is 8 unknowns, or 13 in L1L2; the count shrinks when ambiguities are
                // removed.
                int iPara = 3 + __StaticSloveFloatResultInfo.AmFloatList.Count;
                if (SolvModeUsed == StaticSloveMode.L1L2)
                    iPara = 3 + __StaticSloveFloatResultInfo.AmFloatList.Count * 2;

                // am1MatrixA and am1MatrixW accumulate the weighted normal matrix and right-hand
                // side. amMatrix_LATLAT accumulates the unweighted product of design matrix and
                // residuals, which is used only for the plain RMS.
                Matrix am1MatrixA = new Matrix(iPara, iPara);
                Matrix am1MatrixW = new Matrix(iPara, 1);
                Matrix amMatrix_LATLAT = new Matrix(iPara, 1);

                for (iEpoch = 0; iEpoch < obsEpochs.Count; iEpoch++)
                {
                    //周跳索引
                    int iPeriod = -1;
                    // The first solve period whose index range holds this epoch decides the
                    // reference satellites. An epoch outside every period, or in a period with no
                    // reference for any system, adds nothing.
                    for (int k = 0; k < solvePeriods.Count; k++)
                    {
                        if (iEpoch >= solvePeriods[k].StartIndex && iEpoch <= solvePeriods[k].EndIndex)
                        {
                            iPeriod = k;
                            break;
                        }
                    }
                    if (iPeriod == -1)
                        continue;
                    if (solvePeriods[iPeriod].RefSate == -1 && solvePeriods[iPeriod].RefSateGlo == -1 && solvePeriods[iPeriod].RefSateCmp == -1)
                        continue;

                    //每一个周跳的情况的不同   会有不同的参考星
                    refGps = solvePeriods[iPeriod].RefSate;
                    refGlo = solvePeriods[iPeriod].RefSateGlo;
                    refCmp = solvePeriods[iPeriod].RefSateCmp;
                    double[] __refsdxyz = new double[3] { 0, 0, 0 };
                    double __refsdl = 0;

                    double[] __refsdxyz2 = new double[3] { 0, 0, 0 };
                    double __refsdl2 = 0;

                    double[] __refsdxyz3 = new double[3] { 0, 0, 0 };
                    double __refsdl3 = 0;

                    bool bIsNormalRef = false;
                    bool bIsGloRef = false;
                    bool bIsCmpRef = false;


                    double[] __refeduxyz = new double[3] { 0, 0, 0 };
                    double __refeduL = 0;
                    double residual = 0;
                    double __refGloWaveLen = 0;
                    double __refGloCoef1 = 0;
                    double __refGloCoef2 = 0;
                    double __heightCorr = 0;
                    double __tempGLO = 0;
                    // Reference-satellite terms are built per system. GetPhaseModSdf gives a
                    // geometry vector and a modelled single difference for the combination's
                    // ionospheric factor, and the height correction for the same combination is
                    // then removed. Each branch runs only when that reference PRN is in this
                    // epoch's prnForSolve.
                    if(obsEpochs[iEpoch].prnForSolve.Contains(refGps))
                    {
                        obsEpochs[iEpoch].GetPhaseModSdf(gpsIoef, refGps, basePosition, __NowedPos, out __refsdxyz, out __refsdl);
                        // The GPS and BDS calls pass fixed values in the two positions where the
                        // GLONASS call passes c/f1 and c/f2.
                        __heightCorr = ComputeHeightCorrection(gpsCoef1, gpsCoef2, 0.19029367279836487, 0.24421021342456825, obsEpochs[iEpoch].AEle[refGps], obsEpochs[iEpoch].BEle[refGps]);
                        __refsdl = __refsdl - __heightCorr;
                        bIsNormalRef = true;
                    }

                    if(obsEpochs[iEpoch].prnForSolve.Contains(refGlo))
                    {
                        // GLONASS frequencies come from the reference satellite's channel. In Lc
                        // mode the coefficients are rebuilt from them as f1²/(f1²−f2²) and
                        // −f1f2/(f1²−f2²).
                        f1new = GPSData.Constant.GetGloL1Fre((int)obsEpochs[iEpoch].channel[refGlo]);
                        f2new = GPSData.Constant.GetGloL2Fre((int)obsEpochs[iEpoch].channel[refGlo]);
                        if(SolvModeUsed == StaticSloveMode.Lc)
                        {
                            gloCoef1 = f1new * f1new / (f1new * f1new - f2new * f2new);
                            gloCoef2 = -f1new * f2new / (f1new * f1new - f2new * f2new);
                        }

                        gloIoef = StaticSloveAd.GetCombinedIoef(gloCoef1, gloCoef2, f1new, f2new);
                        obsEpochs[iEpoch].GetPhaseModSdf(gloIoef, refGlo, basePosition, __NowedPos, out __refsdxyz2, out __refsdl2);
                        __heightCorr = ComputeHeightCorrection(gloCoef1, gloCoef2, 2.99792458e8 / f1new, 2.99792458e8 / f2new, obsEpochs[iEpoch].AEle[refGlo], obsEpochs[iEpoch].BEle[refGlo]);
                        __refsdl2 = __refsdl2 - __heightCorr;
                        __refGloWaveLen = StaticSloveAd.GetCombinedWavelength(gloCoef1, gloCoef2, f1new, f2new);
                        bIsGloRef = true;
                        // The reference satellite's coefficients and wavelength are kept
                        // separately, because gloCoef1, gloCoef2 and the GLONASS wavelength are
                        // overwritten for each other GLONASS satellite below.
                        __refGloCoef1 = gloCoef1;
                        __refGloCoef2 = gloCoef2;
                    }
                    if(obsEpochs[iEpoch].prnForSolve.Contains(refCmp))
                    {
                        obsEpochs[iEpoch].GetPhaseModSdf(cmpIoef, refCmp, basePosition, __NowedPos, out __refsdxyz3, out __refsdl3);
                        __heightCorr = ComputeHeightCorrection(cmpCoef1, cmpCoef2, 0.19203948631027648, 0.2483493695843067, obsEpochs[iEpoch].AEle[refCmp], obsEpochs[iEpoch].BEle[refCmp]);
                        __refsdl3 = __refsdl3 - __heightCorr;
                        bIsCmpRef = true;
                    }

                    // Without any observed reference satellite there is nothing to difference
                    // against, so the epoch is skipped.
                    if(!bIsNormalRef && !bIsGloRef && !bIsCmpRef)
                        continue;

                    // Keyed by PRN, so this epoch's matrix rows follow ascending PRN. The array
                    // holds, in order, the AmFloatList index, the Lw fixed index (Lc only,
                    // otherwise −1) and the ambiguities index. SortedList.Add throws if a PRN
                    // appears twice in prnForSolve.
                    SortedList<int, int[]> __relatedAm = new SortedList<int, int[]>();//第一个int为卫星号  第二个int[]代表其中三个索引值 

                    for (iSat = 0; iSat < obsEpochs[iEpoch].prnForSolve.Count; iSat++)
                    {
                        iPrn = obsEpochs[iEpoch].prnForSolve[iSat];

                        // Reference satellites are not differenced against themselves.
                        if (iPrn == refGps || iPrn == refGlo || iPrn == refCmp)
                            continue;


                        int __id_SDAm = -1;
                        int __id_LwSDAm = -1;
                        int __refsateadd = -1;
                        // An ambiguity matches when its PRN equals the satellite and its index
                        // range holds this epoch; the first match wins.
                        for (iAm = 0; iAm < __StaticSloveFloatResultInfo.AmFloatList.Count; iAm++)
                        {
                            if (__StaticSloveFloatResultInfo.AmFloatList[iAm].Prn == iPrn && iEpoch >= __StaticSloveFloatResultInfo.AmFloatList[iAm].StartIndex && iEpoch <= __StaticSloveFloatResultInfo.AmFloatList[iAm].EndIndex)
                            {
                                __id_SDAm = iAm;
                                break;
                            }
                        }

                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            __id_LwSDAm = -1;
                            for (iAm = 0; iAm < __StaticSloveFixedResultInfo.AmFixedList.Count; iAm++)
                            {
                                if (__StaticSloveFixedResultInfo.AmFixedList[iAm].Prn == iPrn && iEpoch >= __StaticSloveFixedResultInfo.AmFixedList[iAm].StartIndex && iEpoch <= __StaticSloveFixedResultInfo.AmFixedList[iAm].EndIndex)
                                {
                                    __id_LwSDAm = iAm;
                                    break;
                                }
                            }

                        }


                        // The ambiguities index is looked up separately, because removals from
                        // AmFloatList mean its indices need not match ambiguities. The GLONASS
                        // residual reads RefSdAM1 and RefSdAM2 through this index.
                        for (iAm = 0; iAm < ambiguities.Count; iAm++)
                        {
                            if (ambiguities[iAm].Prn == iPrn && iEpoch >= ambiguities[iAm].StartIndex && iEpoch <= ambiguities[iAm].EndIndex)
                            {
                                __refsateadd = iAm;
                                break;
                            }
                        }


                        // A satellite is left out of this epoch if it has no float ambiguity, if
                        // it has no fixed Lw ambiguity in Lc mode, or if it is a GLONASS satellite
                        // with no ambiguities entry.
                        if (__id_SDAm == -1)
                            continue;
                        if (SolvModeUsed == StaticSloveMode.Lc && __id_LwSDAm == -1)
                            continue;
                        if (__refsateadd == -1 && (iPrn > 35 && iPrn < 67))
                            continue;

                        int[] __SDAmIdAndRefsdamIdAndLwSDAm = new int[3] { __id_SDAm, __id_LwSDAm, __refsateadd };

                        __relatedAm.Add(iPrn, __SDAmIdAndRefsdamIdAndLwSDAm);
                    }

                    // The matrices are sized for every related satellite. A satellite skipped
                    // below leaves an all-zero row, which adds nothing to the normal equations.
                    int __iUsedSate = __relatedAm.Keys.Count;

                    Matrix cFHx_Eachepoch = new Matrix(__iUsedSate, iPara);
                    Matrix __cLx_Eachepoch = new Matrix(__iUsedSate, 1);
                    Matrix cPx_Eachepoch = new Matrix(__iUsedSate, __iUsedSate);

                    double[] __SpaceVectX_Refsd = new double[3];
                    for (iSat = 0; iSat < __iUsedSate; iSat++)
                    {
                        iPrn = __relatedAm.Keys[iSat];

                        // PRN ranges choose the system: below 35 is GPS, 36 to 66 is GLONASS,
                        // above 67 is BDS. PRN 35 and 67 meet no branch and are skipped, as is a
                        // satellite whose system has no observed reference.
                        if (iPrn < 35 && bIsNormalRef)
                        {
                            // The geometry row is this satellite's vector minus the reference's.
                            // The residual is the observed combined double difference in length
                            // units minus the modelled double difference.
                            obsEpochs[iEpoch].GetPhaseModSdf(gpsIoef, iPrn, basePosition, __NowedPos, out __refeduxyz, out __refeduL);
                            __heightCorr = ComputeHeightCorrection(gpsCoef1, gpsCoef2, 0.19029367279836487, 0.24421021342456825, obsEpochs[iEpoch].AEle[iPrn], obsEpochs[iEpoch].BEle[iPrn]);
                            __refeduL = __refeduL - __heightCorr;
                            __SpaceVectX_Refsd[0] = __refeduxyz[0] - __refsdxyz[0];
                            __SpaceVectX_Refsd[1] = __refeduxyz[1] - __refsdxyz[1];
                            __SpaceVectX_Refsd[2] = __refeduxyz[2] - __refsdxyz[2];

                            residual = gpsWaveLen * (gpsCoef1 * obsEpochs[iEpoch].L1[iPrn] + gpsCoef2 * obsEpochs[iEpoch].L2[iPrn]) - __refeduL
                                - (gpsWaveLen * (gpsCoef1 * obsEpochs[iEpoch].L1[refGps] + gpsCoef2 * obsEpochs[iEpoch].L2[refGps]) - __refsdl);




                            // The first time an ambiguity is seen, its start value is the residual
                            // in cycles, rounded. Math.Round rounds midpoints to even, so 21.5
                            // cycles becomes 22 and 20.5 becomes 20.
                            if (double.IsNaN(__StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued))
                            {
                                // In Lc the fixed Lw part, xs*NLw*λ, is removed first, and the
                                // remainder is divided by λ and yf to give the float ambiguity's
                                // start value.
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    __yf = (double)0.5620437956204379;
                                    __xs = (double)1.983683984542722;
                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued
                                        = Math.Round((residual - __xs * __StaticSloveFixedResultInfo.AmFixedList[__relatedAm[iPrn][1]].NCombinCalued * gpsWaveLen) / gpsWaveLen / __yf); 
                                }
                                else
                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued = Math.Round(residual / gpsWaveLen);
                            }
                            // Subtracting the current ambiguity term leaves only what the
                            // corrections still have to explain. In Lc that term is (yf*N +
                            // xs*NLw)*λ; in other modes it is N*λ.
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                __yf = (double)0.5620437956204379;
                                __xs = (double)1.983683984542722;
                                residual = residual - (__yf * __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued + __xs * __StaticSloveFixedResultInfo.AmFixedList[__relatedAm[iPrn][1]].NCombinCalued) * gpsWaveLen;
                            }
                            else
                                residual = residual - __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued * gpsWaveLen;
                            // __tempGLO carries the wavelength of whichever system is being
                            // handled; it fills that row's ambiguity column.
                            __tempGLO = gpsWaveLen;
                        }
                        else if (iPrn > 35 && iPrn < 67 && bIsGloRef)
                        {
                            // Each GLONASS satellite has its own channel frequencies, so its
                            // wavelength, its ionospheric factor and, in Lc, its coefficients are
                            // recomputed per satellite.
                            f1new = GPSData.Constant.GetGloL1Fre((int)obsEpochs[iEpoch].channel[iPrn]);
                            f2new = GPSData.Constant.GetGloL2Fre((int)obsEpochs[iEpoch].channel[iPrn]);



                            if(SolvModeUsed == StaticSloveMode.Lc)
                            {
                                gloCoef1 = f1new * f1new / (f1new * f1new - f2new * f2new);
                                gloCoef2 = -f1new * f2new / (f1new * f1new - f2new * f2new);
                            }


                            gloWaveLen = StaticSloveAd.GetCombinedWavelength(gloCoef1, gloCoef2, f1new, f2new);
                            gloIoef = StaticSloveAd.GetCombinedIoef(gloCoef1, gloCoef2, f1new, f2new);

                            obsEpochs[iEpoch].GetPhaseModSdf(gloIoef, iPrn, basePosition, __NowedPos, out __refeduxyz, out __refeduL);

                            __heightCorr = ComputeHeightCorrection(gloCoef1, gloCoef2, 2.99792458e8 / f1new, 2.99792458e8 / f2new, obsEpochs[iEpoch].AEle[iPrn], obsEpochs[iEpoch].BEle[iPrn]);
                            __refeduL = __refeduL - __heightCorr;

                            __SpaceVectX_Refsd[0] = __refeduxyz[0] - __refsdxyz2[0];
                            __SpaceVectX_Refsd[1] = __refeduxyz[1] - __refsdxyz2[1];
                            __SpaceVectX_Refsd[2] = __refeduxyz[2] - __refsdxyz2[2];

                            // The two satellites have different wavelengths, so the double
                            // difference keeps an extra term. That term is (λ − λref) times the
                            // reference-coefficient combination of RefSdAM1 and RefSdAM2 from the
                            // matching ambiguities entry, and it is subtracted here.
                            residual = gloWaveLen * (gloCoef1 * obsEpochs[iEpoch].L1[iPrn] + gloCoef2 * obsEpochs[iEpoch].L2[iPrn]) - __refeduL
                                - (__refGloWaveLen * (__refGloCoef1 * obsEpochs[iEpoch].L1[refGlo] + __refGloCoef2 * obsEpochs[iEpoch].L2[refGlo]) - __refsdl2)
                                - (gloWaveLen - __refGloWaveLen) * (__refGloCoef1 * ambiguities[__relatedAm[iPrn][2]].RefSdAM1 + __refGloCoef2 * ambiguities[__relatedAm[iPrn][2]].RefSdAM2);


                            if (double.IsNaN(__StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    // GLONASS Lc factors come from the satellite's own frequencies
                                    // instead of fixed values: yf = f1/(f1+f2) and xs =
                                    // f1f2/(f1²−f2²).
                                    __yf = f1new / (f1new + f2new);
                                    __xs = f1new * f2new / (f1new * f1new - f2new * f2new);

                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued
                                        = Math.Round((residual - __xs * __StaticSloveFixedResultInfo.AmFixedList[__relatedAm[iPrn][1]].NCombinCalued * gloWaveLen) / gloWaveLen / __yf);
                                }
                                else
                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued = Math.Round(residual / gloWaveLen);
                            }
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                // These are set again even when the ambiguity already has a value,
                                // because the design row after the branch reads __yf.
                                __yf = f1new / (f1new + f2new);
                                __xs = f1new * f2new / (f1new * f1new - f2new * f2new);

                                residual = residual - (__yf * __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued + __xs * __StaticSloveFixedResultInfo.AmFixedList[__relatedAm[iPrn][1]].NCombinCalued) * gloWaveLen;
                            }
                            else
                                residual = residual - __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued * gloWaveLen;
                            __tempGLO = gloWaveLen;
                        }
                        else if (iPrn > 67 && bIsCmpRef)
                        {
                            obsEpochs[iEpoch].GetPhaseModSdf(cmpIoef, iPrn, basePosition, __NowedPos, out __refeduxyz, out __refeduL);

                            __heightCorr = ComputeHeightCorrection(cmpCoef1, cmpCoef2, 0.19203948631027648, 0.2483493695843067, obsEpochs[iEpoch].AEle[iPrn], obsEpochs[iEpoch].BEle[iPrn]);
                            __refeduL = __refeduL - __heightCorr;
                            __SpaceVectX_Refsd[0] = __refeduxyz[0] - __refsdxyz3[0];
                            __SpaceVectX_Refsd[1] = __refeduxyz[1] - __refsdxyz3[1];
                            __SpaceVectX_Refsd[2] = __refeduxyz[2] - __refsdxyz3[2];

                            residual = cmpWaveLen * (cmpCoef1 * obsEpochs[iEpoch].L1[iPrn] + cmpCoef2 * obsEpochs[iEpoch].L2[iPrn]) - __refeduL
                                - (cmpWaveLen * (cmpCoef1 * obsEpochs[iEpoch].L1[refCmp] + cmpCoef2 * obsEpochs[iEpoch].L2[refCmp]) - __refsdl3);


                            if (double.IsNaN(__StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    // BDS uses its own fixed factor pair, in the same roles as the
                                    // GPS pair.
                                    __yf = (double)0.5639320029563932;
                                    __xs = (double)1.9232363106605321;

                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued
                                        = Math.Round((residual - __xs * __StaticSloveFixedResultInfo.AmFixedList[__relatedAm[iPrn][1]].NCombinCalued * cmpWaveLen) / cmpWaveLen / __yf);
                                }
                                else
                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued = Math.Round(residual / cmpWaveLen);
                            }
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                __yf = (double)0.5639320029563932;
                                __xs = (double)1.9232363106605321;
                                residual = residual - (__yf * __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued + __xs * __StaticSloveFixedResultInfo.AmFixedList[__relatedAm[iPrn][1]].NCombinCalued) * cmpWaveLen;

                            }
                            else
                                residual = residual - __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].NCombinCalued * cmpWaveLen;
                            __tempGLO = cmpWaveLen;
                        }
                        else
                        {
                            continue;
                        }


                        // GLONASS rows get 0.6 of the weight of GPS and BDS rows before robust
                        // reweighting.
                        double __weight = 1.0;
                        if (iPrn > 35 && iPrn < 67)
                            __weight = 0.6;

                        // The residual divided by sigma0, together with the configured tolerance,
                        // goes to CalPxishu_Yang, and the result scales the weight. A result of
                        // zero removes the observation from this pass.
                        double __ItrAddonRms = residual / sigma0;
                        double __Robpar = Staticline.SolveConfig.GrossErrorTolerance;

                        cPx_Eachepoch[iSat, iSat] = __weight * GPSData.Constant.CalPxishu_Yang(__ItrAddonRms, 3.0, __Robpar);

                        // On the last allowed pass, zero-weight observations are not deleted. They
                        // still count in iVerNum and rms but carry zero weight, so the final pass
                        // keeps its observation count.
                        if (cPx_Eachepoch[iSat, iSat] == 0 && ItrCnt < nMaxItrCnt - 1)
                        {
                            iDelNum = iDelNum + 1;
                            __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].DeletedCombinObsNum += 1;
                            continue;
                        }

                        // rms collects unweighted squared residuals and unitStd collects weighted
                        // ones. Both are later reduced by the effect of the solution to give
                        // posterior values.
                        rms = rms + residual * residual;
                        unitStd = unitStd + residual * cPx_Eachepoch[iSat, iSat] * residual;


                        cFHx_Eachepoch[iSat, 0] = __SpaceVectX_Refsd[0];
                        cFHx_Eachepoch[iSat, 1] = __SpaceVectX_Refsd[1];
                        cFHx_Eachepoch[iSat, 2] = __SpaceVectX_Refsd[2];

                        // In Lc the float ambiguity enters with λ*yf, which matches the yf*N part
                        // subtracted from the residual.
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            cFHx_Eachepoch[iSat, 3 + __relatedAm[iPrn][0]] = __tempGLO * __yf;
                        }
                        else
                            cFHx_Eachepoch[iSat, 3 + __relatedAm[iPrn][0]] = __tempGLO;

                        __cLx_Eachepoch[iSat, 0] = residual;



                        // The per-ambiguity count and sum of squares feed the minimum-epoch check
                        // and the per-ambiguity RMS. The residual is also stored in the residual
                        // list under type 0.
                        iVerNum = iVerNum + 1;
                        __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].RelatedCombinObsNum += 1;
                        __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].CombinRms += residual * residual;
                        __StaticSloveFloatResultInfo.Reslist.AddResidual(0, iPrn, obsEpochs[iEpoch].EpochTime, residual);
                    }
                    // Each epoch adds AᵀPA, AᵀPl and Aᵀl over its rows to the running sums.
                    am1MatrixA = am1MatrixA + cFHx_Eachepoch.Transpose() * cPx_Eachepoch * cFHx_Eachepoch;
                    am1MatrixW = am1MatrixW + cFHx_Eachepoch.Transpose() * cPx_Eachepoch * __cLx_Eachepoch;
                    amMatrix_LATLAT = amMatrix_LATLAT + cFHx_Eachepoch.Transpose() * __cLx_Eachepoch;


                    // L1L2 adds a second set of rows built from the L2 phase alone (coefficients
                    // 0, 1), with its own reference terms and its own ambiguity columns.
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        bIsNormalRef = false;
                        bIsGloRef = false;
                        bIsCmpRef = false;
                        if(obsEpochs[iEpoch].prnForSolve.Contains(refGps))
                        {
                            // This fixed first argument stands where the GLONASS branch passes
                            // GetCombinedIoef(0, 1, f1, f2).
                            double __yfGps = (double)1.6469444444444445;
                            obsEpochs[iEpoch].GetPhaseModSdf(__yfGps, refGps, basePosition, __NowedPos, out __refsdxyz, out __refsdl);
                            __heightCorr = ComputeHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825, obsEpochs[iEpoch].AEle[refGps], obsEpochs[iEpoch].BEle[refGps]);
                            __refsdl = __refsdl - __heightCorr;
                            bIsNormalRef = true;
                        }

                        if(obsEpochs[iEpoch].prnForSolve.Contains(refGlo))
                        {
                            f1new = GPSData.Constant.GetGloL1Fre((int)obsEpochs[iEpoch].channel[refGlo]);
                            f2new = GPSData.Constant.GetGloL2Fre((int)obsEpochs[iEpoch].channel[refGlo]);
                            double __yfGlo = StaticSloveAd.GetCombinedIoef(0, 1, f1new, f2new);
                            obsEpochs[iEpoch].GetPhaseModSdf(__yfGlo, refGlo, basePosition, __NowedPos, out __refsdxyz2, out __refsdl2);
                            __heightCorr = ComputeHeightCorrection(0, 1, 2.99792458e8 / f1new, 2.99792458e8 / f2new, obsEpochs[iEpoch].AEle[refGlo], obsEpochs[iEpoch].BEle[refGlo]);
                            __refsdl2 = __refsdl2 - __heightCorr;
                            __refGloWaveLen = StaticSloveAd.GetCombinedWavelength(0, 1, f1new, f2new);
                            bIsGloRef = true;
                        }
                        if(obsEpochs[iEpoch].prnForSolve.Contains(refCmp))
                        {
                            double __yfCombin = (double)1.7032461936225223;
                            obsEpochs[iEpoch].GetPhaseModSdf(__yfCombin, refCmp, basePosition, __NowedPos, out __refsdxyz3, out __refsdl3);
                            __heightCorr = ComputeHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067, obsEpochs[iEpoch].AEle[refCmp], obsEpochs[iEpoch].BEle[refCmp]);
                            __refsdl3 = __refsdl3 - __heightCorr;
                            bIsCmpRef = true;
                        }

                        // If no L2 reference is observed, this epoch's L2 rows are dropped; its
                        // combined rows, already added, stay.
                        if (!bIsNormalRef && !bIsGloRef && !bIsCmpRef)
                            continue;


                        // New matrices are used so that rows from the combined pass are not
                        // carried into the L2 pass.
                        cFHx_Eachepoch = new Matrix(__iUsedSate, iPara);
                        __cLx_Eachepoch = new Matrix(__iUsedSate, 1);
                        cPx_Eachepoch = new Matrix(__iUsedSate, __iUsedSate);


                        for (iSat = 0; iSat < __iUsedSate; iSat++)
                        {
                            iPrn = __relatedAm.Keys[iSat];

                            if (iPrn < 35 && bIsNormalRef)
                            {
                                // __xs0 serves as the L2 wavelength: it multiplies the L2 phase,
                                // divides the residual for the start value and fills the ambiguity
                                // column. These are the roles GetCombinedWavelength(0, 1, …) fills
                                // in the GLONASS branch.
                                double __yf0 = (double)1.6469444444444445;
                                double __xs0 = (double)0.24421021342456825;

                                obsEpochs[iEpoch].GetPhaseModSdf(__yf0, iPrn, basePosition, __NowedPos, out __refeduxyz, out __refeduL);

                                __heightCorr = ComputeHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825, obsEpochs[iEpoch].AEle[iPrn], obsEpochs[iEpoch].BEle[iPrn]);
                                __refeduL = __refeduL - __heightCorr;

                                __SpaceVectX_Refsd[0] = __refeduxyz[0] - __refsdxyz[0];
                                __SpaceVectX_Refsd[1] = __refeduxyz[1] - __refsdxyz[1];
                                __SpaceVectX_Refsd[2] = __refeduxyz[2] - __refsdxyz[2];

                                residual = __xs0 * (0 * obsEpochs[iEpoch].L1[iPrn] + 1 * obsEpochs[iEpoch].L2[iPrn]) - __refeduL
                                    - (__xs0 * (0 * obsEpochs[iEpoch].L1[refGps] + 1 * obsEpochs[iEpoch].L2[refGps]) - __refsdl);

                                // N2Calued gets its own start value, set when it is still NaN and
                                // independent of NCombinCalued.
                                if (double.IsNaN(__StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued))
                                {
                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued = Math.Round(residual / __xs0);
                                }
                                residual = residual - __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued * __xs0;
                                __tempGLO = __xs0;
                            }
                            else if (iPrn > 35 && iPrn < 67 && bIsGloRef)
                            {
                                f1new = GPSData.Constant.GetGloL1Fre((int)obsEpochs[iEpoch].channel[iPrn]);
                                f2new = GPSData.Constant.GetGloL2Fre((int)obsEpochs[iEpoch].channel[iPrn]);

                                double __yfCombin = StaticSloveAd.GetCombinedIoef(0, 1, f1new, f2new);//使用组合系数
                                double __xsCombin = StaticSloveAd.GetCombinedWavelength(0, 1, f1new, f2new);
                                obsEpochs[iEpoch].GetPhaseModSdf(__yfCombin, iPrn, basePosition, __NowedPos, out __refeduxyz, out __refeduL);
                                __heightCorr = ComputeHeightCorrection(0, 1, 2.99792458e8 / f1new, 2.99792458e8 / f2new, obsEpochs[iEpoch].AEle[iPrn], obsEpochs[iEpoch].BEle[iPrn]);
                                __refeduL = __refeduL - __heightCorr;

                                __SpaceVectX_Refsd[0] = __refeduxyz[0] - __refsdxyz2[0];
                                __SpaceVectX_Refsd[1] = __refeduxyz[1] - __refsdxyz2[1];
                                __SpaceVectX_Refsd[2] = __refeduxyz[2] - __refsdxyz2[2];

                                // This is the same wavelength-difference term as in the combined
                                // GLONASS residual, reduced to its L2 part through RefSdAM2.
                                residual = __xsCombin * (0 * obsEpochs[iEpoch].L1[iPrn] + 1 * obsEpochs[iEpoch].L2[iPrn]) - __refeduL
                                    - (__refGloWaveLen * (0 * obsEpochs[iEpoch].L1[refGlo] + 1 * obsEpochs[iEpoch].L2[refGlo]) - __refsdl2)
                                    - (__xsCombin - __refGloWaveLen) * (0 * ambiguities[__relatedAm[iPrn][2]].RefSdAM1 + 1 * ambiguities[__relatedAm[iPrn][2]].RefSdAM2);

                                if (double.IsNaN(__StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued))
                                {
                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued = Math.Round(residual / __xsCombin);
                                }
                                residual = residual - __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued * __xsCombin;
                                __tempGLO = __xsCombin;
                            }
                            else if (iPrn > 67 && bIsCmpRef)
                            {
                                double __yfCombin = (double)1.7032461936225223;
                                double __xsCombin = (double)0.2483493695843067;
                                obsEpochs[iEpoch].GetPhaseModSdf(__yfCombin, iPrn, basePosition, __NowedPos, out __refeduxyz, out __refeduL);
                                __heightCorr = ComputeHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067, obsEpochs[iEpoch].AEle[iPrn], obsEpochs[iEpoch].BEle[iPrn]);
                                __refeduL = __refeduL - __heightCorr;

                                __SpaceVectX_Refsd[0] = __refeduxyz[0] - __refsdxyz3[0];
                                __SpaceVectX_Refsd[1] = __refeduxyz[1] - __refsdxyz3[1];
                                __SpaceVectX_Refsd[2] = __refeduxyz[2] - __refsdxyz3[2];

                                residual = __xsCombin * (0 * obsEpochs[iEpoch].L1[iPrn] + 1 * obsEpochs[iEpoch].L2[iPrn]) - __refeduL
                                    - (__xsCombin * (0 * obsEpochs[iEpoch].L1[refCmp] + 1 * obsEpochs[iEpoch].L2[refCmp]) - __refsdl3);

                                if (double.IsNaN(__StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued))
                                {
                                    __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued = Math.Round(residual / __xsCombin);
                                }
                                residual = residual - __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].N2Calued * __xsCombin;
                                __tempGLO = __xsCombin;
                            }
                            else
                            {
                                continue;
                            }


                            double ___weight = 1.0;
                            if (iPrn > 35 && iPrn < 67)
                                ___weight = 0.6;

                            double __ItrAddonRms = residual / sigma0;
                            double __Robpar = Staticline.SolveConfig.GrossErrorTolerance;

                            cPx_Eachepoch[iSat, iSat] = ___weight * GPSData.Constant.CalPxishu_Yang(__ItrAddonRms, 3.0, __Robpar);

                            if (cPx_Eachepoch[iSat, iSat] == 0 && ItrCnt < nMaxItrCnt - 1)
                            {
                                iDelNum = iDelNum + 1;
                                __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].DeletedL2ObsNum += 1;
                                continue;
                            }

                            rms = rms + residual * residual;
                            unitStd = unitStd + residual * cPx_Eachepoch[iSat, iSat] * residual;

                            cFHx_Eachepoch[iSat, 0] = __SpaceVectX_Refsd[0];
                            cFHx_Eachepoch[iSat, 1] = __SpaceVectX_Refsd[1];
                            cFHx_Eachepoch[iSat, 2] = __SpaceVectX_Refsd[2];

                            // L2 ambiguity columns come after all combined ambiguity columns,
                            // offset by the current AmFloatList count. With 5 ambiguities, index 2
                            // goes to column 3 + 5 + 2 = 10.
                            cFHx_Eachepoch[iSat, 3 + __StaticSloveFloatResultInfo.AmFloatList.Count + __relatedAm[iPrn][0]] = __tempGLO;

                            __cLx_Eachepoch[iSat, 0] = residual;



                            // L2 rows count toward iVerNum and rms together with the combined
                            // rows, and their residuals are stored under type 1.
                            iVerNum = iVerNum + 1;
                            __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].RelatedL2ObsNum += 1;
                            __StaticSloveFloatResultInfo.AmFloatList[__relatedAm[iPrn][0]].L2Rms += residual * residual;
                            __StaticSloveFloatResultInfo.Reslist.AddResidual(1, iPrn, obsEpochs[iEpoch].EpochTime, residual);
                        }

                        am1MatrixA = am1MatrixA + cFHx_Eachepoch.Transpose() * cPx_Eachepoch * cFHx_Eachepoch;
                        am1MatrixW = am1MatrixW + cFHx_Eachepoch.Transpose() * cPx_Eachepoch * __cLx_Eachepoch;
                        amMatrix_LATLAT = amMatrix_LATLAT + cFHx_Eachepoch.Transpose() * __cLx_Eachepoch;
                    }
                }

                bool bIsSloveSuccess = true;

                // Walking backwards lets RemoveAt run without shifting entries not yet checked. An
                // ambiguity with fewer than MinSloveEpoch combined observations, or in L1L2 fewer
                // L2 observations, is dropped. The pass then makes no update, and the next pass
                // rebuilds with fewer unknowns.
                for(iEpoch = __StaticSloveFloatResultInfo.AmFloatList.Count - 1;iEpoch >= 0;iEpoch--)
                {
                    if (__StaticSloveFloatResultInfo.AmFloatList[iEpoch].RelatedCombinObsNum < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        __StaticSloveFloatResultInfo.AmFloatList.RemoveAt(iEpoch);
                        bIsSloveSuccess = false;
                    }
                    else
                    {
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            if (__StaticSloveFloatResultInfo.AmFloatList[iEpoch].RelatedL2ObsNum < Staticline.SolveConfig.MinSloveEpoch)
                            {
                                __StaticSloveFloatResultInfo.AmFloatList.RemoveAt(iEpoch);
                                bIsSloveSuccess = false;
                            }
                        }
                    }
                }

                for(iEpoch = __StaticSloveFloatResultInfo.AmFloatList.Count - 1;iEpoch >= 0;iEpoch--)
                {
                    // Turns each summed square into an RMS per ambiguity. Kept entries have at
                    // least MinSloveEpoch observations, so with a positive minimum the division is
                    // never by zero.
                    __StaticSloveFloatResultInfo.AmFloatList[iEpoch].CombinRms = Math.Sqrt(__StaticSloveFloatResultInfo.AmFloatList[iEpoch].CombinRms / __StaticSloveFloatResultInfo.AmFloatList[iEpoch].RelatedCombinObsNum);
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        __StaticSloveFloatResultInfo.AmFloatList[iEpoch].L2Rms = Math.Sqrt(__StaticSloveFloatResultInfo.AmFloatList[iEpoch].L2Rms / __StaticSloveFloatResultInfo.AmFloatList[iEpoch].RelatedL2ObsNum);
                    }
                }


                if (bIsSloveSuccess)
                {
                    Matrix _TempDX = new Matrix();
                    try
                    {
                        // The optional position constraint applies only with a 3×3 covariance. Its
                        // inverse, scaled by __CalueCombinStd, is added to the coordinate block of
                        // the normal matrix, and that matrix times the offset from the current
                        // estimate to ConstraintPosition is added to the right-hand side.
                        if(HasFixedConstraint && (object)ConstraintPosition != null && (object)ConstraintCovariance != null && ConstraintCovariance.Columns == 3 && ConstraintCovariance.Rows == 3)
                        {
                            Matrix _MixMat = ConstraintCovariance.InvertGaussJordan() * __CalueCombinStd;

                            Matrix _BalanceSate = new Matrix(3, 1);
                            _BalanceSate[0, 0] = ConstraintPosition.x - __NowedPos.x;
                            _BalanceSate[1, 0] = ConstraintPosition.y - __NowedPos.y;
                            _BalanceSate[2, 0] = ConstraintPosition.z - __NowedPos.z;

                            Matrix _addon = _MixMat * _BalanceSate;

                            for (iEpoch = 0; iEpoch < 3; iEpoch++)
                            {
                                am1MatrixW[iEpoch, 0] = am1MatrixW[iEpoch, 0] + _addon[iEpoch, 0];
                                // The bare offset goes into amMatrix_LATLAT so that the RMS
                                // reduction also accounts for the constraint.
                                amMatrix_LATLAT[iEpoch, 0] = amMatrix_LATLAT[iEpoch, 0] + _BalanceSate[iEpoch, 0];
                                for (iSat = 0; iSat < 3; iSat++)
                                {
                                    am1MatrixA[iEpoch, iSat] = am1MatrixA[iEpoch, iSat] + _MixMat[iEpoch, iSat];
                                }
                            }
                        }


                        // Solves the normal equations as dx = A⁻¹w and keeps the inverse as the
                        // cofactor matrix for the covariance. Any exception during this block
                        // makes the method return false before a result is stored.
                        Matrix __MatrixC = am1MatrixA.InvertGaussJordan();
                        _TempDX = __MatrixC * am1MatrixW;
                        __NowedPos.x = __NowedPos.x + _TempDX[0, 0];
                        __NowedPos.y = __NowedPos.y + _TempDX[1, 0];
                        __NowedPos.z = __NowedPos.z + _TempDX[2, 0];


                        // Ambiguity corrections are added in list order, the same order used for
                        // the columns when the rows were built.
                        for (iEpoch = 0; iEpoch < __StaticSloveFloatResultInfo.AmFloatList.Count; iEpoch++)
                        {
                            __StaticSloveFloatResultInfo.AmFloatList[iEpoch].NCombinCalued = __StaticSloveFloatResultInfo.AmFloatList[iEpoch].NCombinCalued + _TempDX[3 + iEpoch, 0];
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                __StaticSloveFloatResultInfo.AmFloatList[iEpoch].N2Calued = __StaticSloveFloatResultInfo.AmFloatList[iEpoch].N2Calued + _TempDX[3 + __StaticSloveFloatResultInfo.AmFloatList.Count + iEpoch, 0];
                            }
                        }



                        // The convergence test uses only the length of the coordinate correction;
                        // ambiguity corrections do not enter it.
                        double __AddOnRms = Math.Sqrt(_TempDX[0, 0] * _TempDX[0, 0] + _TempDX[1, 0] * _TempDX[1, 0] + _TempDX[2, 0] * _TempDX[2, 0]);


                        // The weighted sum of squared residuals after the fit is lᵀPl − wᵀdx.
                        // Dividing by the redundancy n − u gives the unit-weight variance; for
                        // example, 120 observations and 13 unknowns give 107.
                        unitStd = unitStd - (am1MatrixW.Transpose() * _TempDX)[0, 0];
                        freeDegree = iVerNum - iPara;
                        unitStd = Math.Sqrt(unitStd / freeDegree);

                        // The covariance of all unknowns is the cofactor matrix scaled by the
                        // unit-weight variance.
                        __cFQx = __MatrixC * unitStd * unitStd;

                        // The same reduction without weights gives the RMS, which becomes sigma0,
                        // the robust-weight scale for the next pass.
                        rms = rms - (amMatrix_LATLAT.Transpose() * _TempDX)[0, 0];
                        rms = Math.Sqrt(rms / iVerNum);

                        sigma0 = rms;

                        // The break comes after the update, so the final correction is already
                        // included in the state that is kept.
                        if (__AddOnRms < 5E-3)
                        {
                            break;
                        }
                    }

                    catch (Exception)
                    {
                        return false;
                    }
                }

                // If all ten passes run without converging, the state from the last successful
                // update is kept.
                ItrCnt = ItrCnt + 1;
            }


            // Baseline components are the final rover estimate minus the base position.
            __StaticSloveFloatResultInfo.DX = __NowedPos.x - basePosition.x;
            __StaticSloveFloatResultInfo.DY = __NowedPos.y - basePosition.y;
            __StaticSloveFloatResultInfo.DZ = __NowedPos.z - basePosition.z;

            __StaticSloveFloatResultInfo.DXYZ = new Matrix(3, 3);

            for (iEpoch = 0; iEpoch < 3; iEpoch++)
            {
                for (iSat = 0; iSat < 3; iSat++)
                {
                    // Copies the coordinate block of the covariance, its first three rows and
                    // columns.
                    __StaticSloveFloatResultInfo.DXYZ[iEpoch, iSat] = __cFQx[iEpoch, iSat];//协方差
                }
            }
            GeoPosition __geo1 = __NowedPos.ConvertToGeoPosition();

            // Rotates the XYZ covariance into the local frame at the rover position through
            // J·C·Jᵀ.
            Matrix __DXYZtoDxyh = Position.PositionTransform.GetXYZToxyHDiffMatrix(__geo1);
            __StaticSloveFloatResultInfo.DxyH = __DXYZtoDxyh * __StaticSloveFloatResultInfo.DXYZ * __DXYZtoDxyh.Transpose();


            // StdPos is the square root of the covariance trace. RalitiveError is StdPos over the
            // baseline length in parts per million, so 0.01 over 10 000 gives 1.
            __StaticSloveFloatResultInfo.StdPos = Math.Sqrt(__StaticSloveFloatResultInfo.DXYZ[0, 0] + __StaticSloveFloatResultInfo.DXYZ[1, 1] + __StaticSloveFloatResultInfo.DXYZ[2, 2]);
            __StaticSloveFloatResultInfo.Linelength = Math.Sqrt(__StaticSloveFloatResultInfo.DX * __StaticSloveFloatResultInfo.DX + __StaticSloveFloatResultInfo.DY * __StaticSloveFloatResultInfo.DY + __StaticSloveFloatResultInfo.DZ * __StaticSloveFloatResultInfo.DZ);
            __StaticSloveFloatResultInfo.RalitiveError = __StaticSloveFloatResultInfo.StdPos / __StaticSloveFloatResultInfo.Linelength * 1E+06;
            // The length standard deviation weights each component variance by its squared
            // direction cosine (d/L)² and leaves out the off-diagonal terms. For a baseline along
            // X alone it reduces to √DXYZ[0,0].
            __StaticSloveFloatResultInfo.StdLength = Math.Sqrt(__StaticSloveFloatResultInfo.DX * __StaticSloveFloatResultInfo.DX / __StaticSloveFloatResultInfo.Linelength / __StaticSloveFloatResultInfo.Linelength * __StaticSloveFloatResultInfo.DXYZ[0, 0] + __StaticSloveFloatResultInfo.DY * __StaticSloveFloatResultInfo.DY / __StaticSloveFloatResultInfo.Linelength / __StaticSloveFloatResultInfo.Linelength * __StaticSloveFloatResultInfo.DXYZ[1, 1] + __StaticSloveFloatResultInfo.DZ * __StaticSloveFloatResultInfo.DZ / __StaticSloveFloatResultInfo.Linelength / __StaticSloveFloatResultInfo.Linelength * __StaticSloveFloatResultInfo.DXYZ[2, 2]);

            PlanePosition __upn = new PlanePosition();
            PlanePosition __upn2 = new PlanePosition();
            GeoPosition __jd = basePosition.ConvertToGeoPosition();
            // Both ends are converted through the project's datum and parameters so that their
            // height difference is taken in that system. The horizontal length is then the spatial
            // length with this height difference removed by Pythagoras.
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, __jd.b, __jd.l, __jd.h, ref __upn.n, ref __upn.e, ref __upn.u);
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, __geo1.b, __geo1.l, __geo1.h, ref __upn2.n, ref __upn2.e, ref __upn2.u);

            __StaticSloveFloatResultInfo.Linelength_Hori = Math.Sqrt(__StaticSloveFloatResultInfo.Linelength * __StaticSloveFloatResultInfo.Linelength - (__upn2.u - __upn.u) * (__upn2.u - __upn.u));
            __StaticSloveFloatResultInfo.LineH = __upn2.u - __upn.u;

            int iUsedSate1 = __StaticSloveFloatResultInfo.AmFloatList.Count;

            // The ambiguity covariance block starts after the three coordinates; in L1L2 it covers
            // both the combined and the L2 ambiguities.
            if (SolvModeUsed == StaticSloveMode.L1L2)
            {
                __StaticSloveFloatResultInfo.DAm = new Matrix(iUsedSate1 * 2, iUsedSate1 * 2);
            }
            else
                __StaticSloveFloatResultInfo.DAm = new Matrix(iUsedSate1, iUsedSate1);

            for (iEpoch = 0; iEpoch < __StaticSloveFloatResultInfo.DAm.Rows; iEpoch++)
            {
                for (iSat = 0; iSat < __StaticSloveFloatResultInfo.DAm.Columns; iSat++)
                {
                    __StaticSloveFloatResultInfo.DAm[iEpoch, iSat] = __cFQx[3 + iEpoch, 3 + iSat];
                }
            }

            __StaticSloveFloatResultInfo.nFree = freeDegree;
            // FCB is the posterior unit-weight variance over the squared a-priori std. Rms is
            // sigma0, which is the RMS from the last successful pass, or 35 if no pass succeeded.
            __StaticSloveFloatResultInfo.FCB = unitStd * unitStd / (__CalueCombinStd * __CalueCombinStd);
            __StaticSloveFloatResultInfo.Rms = sigma0;



            // The result is appended, and RoverPosition moves to base plus baseline, so later
            // solves start from this estimate.
            Staticline.SolveResultManage.StaticResultList.Add(__StaticSloveFloatResultInfo);

            RoverPosition.x = basePosition.x + __StaticSloveFloatResultInfo.DX;//跟新基线值
            RoverPosition.y = basePosition.y + __StaticSloveFloatResultInfo.DY;
            RoverPosition.z = basePosition.z + __StaticSloveFloatResultInfo.DZ;

            return true;
        }
    }
}
