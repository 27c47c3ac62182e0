/*
 * Computes a float (real-valued ambiguity) baseline from the reference site to the rover. It uses
 * double-differenced carrier phase and iterative weighted least squares. Ambiguity arcs are copied
 * from AmbParmList into a float list. Each of up to ten passes rebuilds the normal equations over
 * the epochs in sdObsDatas, using the reference satellites of the matching m_StaPeriodList period
 * and down-weighting or rejecting large residuals. Arcs with too few observations are removed and
 * the pass is repeated; otherwise the system is solved, pos0 and the ambiguities are corrected,
 * and passes stop once the position step is under 0.001. The covariance, baseline and quality
 * figures go into a result appended to Staticline.SolveResultManage, and MovSite_Pos is moved to
 * the solved rover position.
 */
using System;
using System.Collections.Generic;
using GPSData;
using QUADATIA.CoordLib;
using Position;
using Algorithm;

namespace PostProcess
{
    public partial class StaticSloveAd
    {
        /// <summary>
        /// 进行浮点解解算
        /// </summary>
        public Boolean iFloatSolve(StaticSloveMode SolvModeUsed)
        {
            
            // a and b weight the two phases of satellites with PRN below 35, c and e those with
            // PRN 36 to 66, and f and h those above 67. Each combined phase is coefficient1*L1 +
            // coefficient2*L2 in cycles, scaled to metres by that system's combined wavelength.
            double a = 0, b = 0, c = 0, e = 0, f = 0, h = 0;

            //解算开始
            StaticSloveFloatResult result = new StaticSloveFloatResult();
            // SolveMode tells consumers which combination produced the result. L1L2 additionally
            // fills the N2Calued ambiguities and doubles the size of the DAm block.
            result.SolveMode=SolvModeUsed;

            int i, j, k = 0, m,n;
            // The float list starts with one entry per AmbParmList arc in the same order. Later
            // lookups search by PRN and inclusive epoch range rather than by index, because arcs
            // can be removed from the float list between passes.
            for (n = 0; n < this.AmbParmList.Count; n++)
            {
                // Each float ambiguity covers one satellite's continuous arc in AmbParmList. The
                // epoch range is copied so the float list can later drop arcs without touching
                // AmbParmList.
                AmresultInfo am_Am = new AmresultInfo();
                am_Am.Prn = this.AmbParmList[n].Prn;
                am_Am.StartIndex = this.AmbParmList[n].StartIndex ;
                am_Am.EndIndex = this.AmbParmList[n].EndIndex;
                am_Am.StartGpsTime = this.sdObsDatas[am_Am.StartIndex ].EpochTime.Clone();
                am_Am.EndGpsTime = this.sdObsDatas[am_Am.EndIndex].EpochTime.Clone();
                result.AmFloatList.Add(am_Am);
            }
            // The Lw fixed result is fetched in every mode but only read in Lc mode, where each
            // satellite's fixed Lw ambiguity enters the Lc ambiguity term. Lc returns false when
            // it is missing.
            StaticSloveFixedResult fixResult = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);

            //设置系数
            if (SolvModeUsed == StaticSloveMode.L1 || SolvModeUsed == StaticSloveMode.L1L2)
            {
                // L1 and L1L2 both use L1 alone in the combined block; L1L2 then adds a separate
                // L2 block for each epoch further down.
                a = 1;
                b = 0;
                c = 1;
                e = 0;
                f = 1;
                h = 0;
            }
            else if (SolvModeUsed == StaticSloveMode.L2)
            {
                a = 0;
                b = 1;
                c = 0;
                e = 1;
                f = 0;
                h = 1;
            }
            else if (SolvModeUsed == StaticSloveMode.Lw)
            {
                // Lw is L1 minus L2 in cycles for all three systems, and Ln (below) is their sum.
                a = 1;
                b = -1;
                c = 1;
                e = -1;
                f = 1;
                h = -1;
            }
            else if (SolvModeUsed == StaticSloveMode.Ln)
            {
                a = 1;
                b = 1;
                c = 1;
                e = 1;
                f = 1;
                h = 1;
            }
            else if (SolvModeUsed == StaticSloveMode.Lc)
            {
                if (fixResult == null)
                {
                    return false;
                }
                // For Lc, c and e start at zero and are recomputed from the GLONASS channel
                // frequencies before each GLONASS use, because each channel has its own frequency
                // pair.
                a =  2.54572778016316;
                b = -1.983683984542722;
                c = 0;
                e = 0;
                f = 2.4871683136169254;
                h = -1.9232363106605321;
            }
            


            // wkp1 and wkp1glol1l2 only matter in Lc mode, where they multiply the float ambiguity
            // and the fixed Lw ambiguity. Each system branch reassigns them before use.
            double wkp1 = 0.5620437956204379;
            // wkp2, wkp2glol1 and wkp2gal are the per-system factors handed to GetPhaseModSdf for
            // the combination's modelled single difference. lamd and lamdglol1 convert combined
            // cycles to metres for PRNs below 35 and above 67 respectively.
            double wkp2 = GetCombinedIoef(a, b, 1.57542e9, 1.2276e9);
            double lamd = GetCombinedWavelength(a, b, 1.57542e9, 1.2276e9);
            double lmdglol1l2 = 0;
            double lamdglol1 = GetCombinedWavelength(f, h, 1.561098e9, 1.20714e9);
            double wkp1glol1l2 = 1.983683984542722;
            double wkp2glol1 = 0;
            double wkp2gal = GetCombinedIoef(f, h, 1.561098e9, 1.20714e9);

            // pos0 holds the rover position refined by each pass; the coordinates of MovSite_Pos
            // are only assigned at the very end after a successful solve.
            SpatialPosition pos0 = this.MovSite_Pos.Clone();

            // N12_0 is PhaseStd times the combined wavelength, times 2, times the norm of (a, b).
            // For L1 (a=1, b=0) it is 2*PhaseStd*lamd; for Lw and Ln the norm is sqrt(2). It
            // scales the optional a-priori position weight and normalises FCB.
            double N12_0 = Staticline.SolveConfig.PhaseStd * lamd * 2 * Math.Sqrt(a * a + b * b);

            // Dnn receives the cofactor matrix of the last solved pass scaled by the unit-weight
            // variance. The coordinate and ambiguity covariances are read from it after the loop.
            Matrix Dnn = new Matrix();

            // Reference PRN per system, where -1 means none. These are overwritten from the
            // matched period at each epoch.
            int refsat = -1;
            int refsatglo = -1;
            int refsatgal = -1;
            // SumVU divides each residual before robust weighting. The first pass uses 35, so a
            // 0.7 m residual gives 0.02. Each solved pass replaces it with the post-fit RMS, so
            // later passes judge residuals against the actual noise level.
            double SumVU = 35;
            // SumVVU and VU accumulate unweighted and weighted squared residuals during a pass and
            // become RMS and unit-weight sigma after the solve. nFree keeps the redundancy of the
            // last solve.
            double SumVVU = 0;
            double VU = 0;
            int nFree = 0;

            int k2 = 0, k1 = 0, k3 = 0;
            // NaN marks an ambiguity that has no start value yet. The reset happens once before
            // the passes, so each arc is rounded from its first usable observation and afterwards
            // only corrected by the least-squares solutions.
            for (int strlen = 0; strlen < result.AmFloatList.Count; strlen++)
            {
                result.AmFloatList[strlen].NCombinCalued = double.NaN;
                result.AmFloatList[strlen].N2Calued = double.NaN;
            }

            // Up to ten passes. A pass ends by dropping arcs (rebuild with fewer unknowns), by a
            // position step of at least 0.001 (iterate again), or by convergence (break). If the
            // ten passes run out, the state of the last solved pass is reported.
            for (k = 0; k < 10; k++)
            {
                // Removing short arcs can empty the list, and with no ambiguity unknowns the solve
                // is abandoned.
                if (result.AmFloatList.Count < 1)
                {
                    return false;
                }

                //初始化残差序列
                for (k1 = 0; k1 < result.AmFloatList.Count; k1++)
                {
                    // Per-arc statistics are rebuilt every pass, so removal decisions use only the
                    // current pass's accepted and rejected counts.
                    result.AmFloatList[k1].CombinRms = 0;
                    result.AmFloatList[k1].L2Rms = 0;
                    result.AmFloatList[k1].RelatedCombinObsNum = 0;
                    result.AmFloatList[k1].RelatedL2ObsNum = 0;
                    result.AmFloatList[k1].DeletedCombinObsNum = 0;
                    result.AmFloatList[k1].DeletedL2ObsNum = 0;
                }
                // Only the residuals of the final pass remain in the result.
                result.Reslist = new ResidualList();

                // m counts rejected observations and k1 counts accepted rows over all epochs and
                // both blocks. k1 sets the redundancy and the RMS divisor.
                m = 0;
                k1 = 0;
                SumVVU = 0;
                VU = 0;

                // The unknowns are three coordinate corrections plus one ambiguity per float arc;
                // with L1L2 there is a second ambiguity per arc. For example, 8 arcs give 11
                // unknowns, or 19 with L1L2.
                int DDMNum = 3 + result.AmFloatList.Count;
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    DDMNum = 3 + result.AmFloatList.Count * 2;
                }

                // DBB collects A^T P A, nbb collects A^T P l, and bb collects the unweighted A^T l
                // used for the plain RMS.
                Matrix DBB = new Matrix(DDMNum, DDMNum);
                Matrix nbb = new Matrix(DDMNum, 1);
                Matrix bb = new Matrix(DDMNum, 1);


                for (i = 0; i < sdObsDatas.Count; i++)
                {



                    int matchindex = -1;

                    // The first period whose inclusive StartIndex..EndIndex range contains epoch i
                    // is used. Epochs in no period, or whose period has no reference in any
                    // system, contribute nothing.
                    for (k3 = 0; k3 < this.m_StaPeriodList.Count; k3++)
                    {
                        if (i < m_StaPeriodList[k3].StartIndex || i > m_StaPeriodList[k3].EndIndex)
                            continue;
                        matchindex = k3;
                        break;
                    }

                    if (matchindex == -1)
                        continue;
                    if (m_StaPeriodList[matchindex].RefSate == -1 &&
                        m_StaPeriodList[matchindex].RefSateGlo == -1 && m_StaPeriodList[matchindex].RefSateCmp == -1)
                        continue;

                    refsat = m_StaPeriodList[matchindex].RefSate;
                    refsatglo = m_StaPeriodList[matchindex].RefSateGlo;
                    refsatgal = m_StaPeriodList[matchindex].RefSateCmp;


                    // Modelled values of each system's reference satellite: vs0/ns0 for PRNs below
                    // 35, vsglo0/nsglo0 for GLONASS, and refv/refn for PRNs above 67. The bRef
                    // flags record which references are tracked at this epoch.
                    double[] vs0 = new double[3];
                    double ns0 = 0;

                    double[] vsglo0 = new double[3];
                    double nsglo0 = 0;

                    bool bRefg = false;
                    bool bRefgglo = false;
                    bool bRefggal = false;
                    double[] refv = new double[3];
                    double refn = 0, lmdRefGlo = 0;
                    double cfreqGLO1 = 0, cfreqGLO2 = 0;
                    //先计算参考星的卫星钟差部分

                    double n12 = 0, nl1l2 = 0, errFromRef = 0;

                    

                    if (refsat != -1 && this.sdObsDatas[i].prnForSolve.Contains(refsat))
                    {
                        // GetPhaseModSdf gives the reference partials and modelled single
                        // difference for the current pos0. The antenna-height correction is
                        // subtracted here and also from every other satellite, so both sides of
                        // each double difference are corrected alike.
                        this.sdObsDatas[i].GetPhaseModSdf(wkp2, refsat, RefSite_Pos, pos0, out vs0, out ns0);
                        n12 = AntennaHeightCorrection(a, b, 0.19029367279836487, 0.24421021342456825, sdObsDatas[i].AEle[refsat], sdObsDatas[i].BEle[refsat]);
                        ns0 -= n12;
                        bRefg = true;
                    }

                    //GLONASS卫星
                    if (refsatglo != -1 && this.sdObsDatas[i].prnForSolve.Contains(refsatglo))
                    {
                        
                        // The reference GLONASS satellite's frequencies come from its channel
                        // number. Its combined wavelength lmdRefGlo is kept separately because the
                        // other GLONASS satellites have different wavelengths.
                        cfreqGLO1 = GPSData.Constant.GetGloL1Fre((int)this.sdObsDatas[i].channel[refsatglo]);
                        cfreqGLO2 = GPSData.Constant.GetGloL2Fre((int)this.sdObsDatas[i].channel[refsatglo]);

                        #region 如果选择的是LC相位组合，则更改组合系数
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            c = cfreqGLO1 * cfreqGLO1 / (cfreqGLO1 * cfreqGLO1 - cfreqGLO2 * cfreqGLO2);
                            e = -cfreqGLO1 * cfreqGLO2 / (cfreqGLO1 * cfreqGLO1 - cfreqGLO2 * cfreqGLO2);
                        }
                        #endregion

                        wkp2glol1 = GetCombinedIoef(c, e, cfreqGLO1, cfreqGLO2);

                        

                        this.sdObsDatas[i].GetPhaseModSdf(wkp2glol1, refsatglo, RefSite_Pos, pos0, out vsglo0, out nsglo0);
                        
                        nl1l2 = AntennaHeightCorrection(c, e, 2.99792458e8 / cfreqGLO1, 2.99792458e8 / cfreqGLO2, sdObsDatas[i].AEle[refsatglo], sdObsDatas[i].BEle[refsatglo]);
                        nsglo0 -= nl1l2;

                        lmdRefGlo = GetCombinedWavelength(c, e, cfreqGLO1, cfreqGLO2);

                        bRefgglo = true;
                    }

                    
                    //北斗卫星
                    if (refsatgal != -1 && this.sdObsDatas[i].prnForSolve.Contains(refsatgal))
                    {

                        this.sdObsDatas[i].GetPhaseModSdf(wkp2gal, refsatgal, RefSite_Pos, pos0, out refv, out refn);
                        errFromRef = AntennaHeightCorrection(f, h, 0.19203948631027648, 0.2483493695843067, sdObsDatas[i].AEle[refsatgal], sdObsDatas[i].BEle[refsatgal]);
                        refn -= errFromRef;


                        bRefggal = true;
                    }
                    
                    // An epoch where no system's reference satellite is tracked gives no double
                    // differences.
                    if (!(bRefg || bRefgglo || bRefggal))
                        continue;


                    // The SortedList orders the rows of this epoch by PRN. Add throws if
                    // prnForSolve lists a PRN twice, and that happens outside the try block, so
                    // the exception leaves the method.
                    SortedList<int, int[]> mySolList = new SortedList<int, int[]>();

                    for (j = 0; j < this.sdObsDatas[i].prnForSolve.Count; j++)
                    {
                        int curS = this.sdObsDatas[i].prnForSolve[j];

                        // Reference satellites form the other side of each double difference and
                        // get no row of their own.
                        if (curS == refsat || curS == refsatglo || curS == refsatgal) continue;
                        int indeph1 = -1, indeph2 = -1, indeph3 = -1;


                        // Each search takes the first arc whose PRN matches and whose inclusive
                        // epoch range contains i.
                        for (k2 = 0; k2 < result.AmFloatList.Count; k2++)
                        {
                            if (result.AmFloatList[k2].Prn == curS)
                            {
                                if (i >= result.AmFloatList[k2].StartIndex && i <= result.AmFloatList[k2].EndIndex)
                                {
                                    indeph1 = k2;
                                    break;
                                }
                            }
                        }
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            for (k2 = 0; k2 < fixResult.AmFixedList.Count; k2++)
                            {
                                if (fixResult.AmFixedList[k2].Prn == curS)
                                {
                                    if (i >= fixResult.AmFixedList[k2].StartIndex && i <= fixResult.AmFixedList[k2].EndIndex)
                                    {
                                        indeph2 = k2;
                                        break;
                                    }
                                }
                            }
                        }
                        for (k2 = 0; k2 < AmbParmList.Count; k2++)
                        {
                            if (AmbParmList[k2].Prn == curS)
                            {
                                if (i >= AmbParmList[k2].StartIndex && i <= AmbParmList[k2].EndIndex)
                                {
                                    indeph3 = k2;
                                    break;
                                }
                            }
                        }


                        // A satellite is used only if it has a float arc covering this epoch. Lc
                        // also needs a fixed Lw arc. GLONASS also needs a AmbParmList arc for the
                        // inter-frequency reference term.
                        if (indeph1 == -1
                            || (SolvModeUsed == StaticSloveMode.Lc && indeph2 == -1)
                            || (indeph3 == -1 && (curS > 35 && curS<67)))
                            continue;
                        // pos[0] is the float arc index (its unknown sits at column 3+pos[0]).
                        // pos[1] is the fixed Lw arc index, which stays -1 outside Lc. pos[2] is
                        // the AmbParmList arc index, which is only required for PRNs 36 to 66.
                        int[] pos = new int[3];
                        pos[0] = indeph1;
                        pos[1] = indeph2;
                        pos[2] = indeph3;
                        mySolList.Add(curS, pos);
                    }

                    
                    #region 计算双差
                    // Row j belongs to mySolList.Keys[j]. Rows for skipped or rejected satellites
                    // stay all zero and so add nothing to the normal equations.
                    int myCurjNum = mySolList.Keys.Count;
                    Matrix DDM = new Matrix(myCurjNum, DDMNum);
                    Matrix ff = new Matrix(myCurjNum, 1);
                    Matrix Dnn2 = new Matrix(myCurjNum, myCurjNum);

                    double myIoef = 0;
                    double[] vs = new double[3];
                    double mydlt = 0;
                    for (j = 0; j < myCurjNum; j++)
                    {
                        int curS = mySolList.Keys[j];
                        

                        // PRN 35 and PRN 67 match none of the branches. A satellite whose system
                        // has no tracked reference also falls through to the final skip.
                        if (curS < 35 && bRefg)
                        {
                            sdObsDatas[i].GetPhaseModSdf(wkp2, curS, RefSite_Pos, pos0, out vs, out mydlt);
                            errFromRef = AntennaHeightCorrection(a, b, 0.19029367279836487, 0.24421021342456825, sdObsDatas[i].AEle[curS], sdObsDatas[i].BEle[curS]);
                            mydlt -= errFromRef;

                            // Subtracting the reference partials turns the single-difference
                            // partials into double-difference partials with respect to the rover
                            // coordinates.
                            vs[0] -= vs0[0];
                            vs[1] -= vs0[1];
                            vs[2] -= vs0[2];

                            // Observed minus computed double difference in metres: the satellite's
                            // observed combined phase minus its corrected modelled single
                            // difference, minus the same quantity for the reference satellite.
                            mydlt = lamd * (a * sdObsDatas[i].L1[curS] + b * sdObsDatas[i].L2[curS]) - mydlt - (lamd * (a * sdObsDatas[i].L1[refsat] + b * sdObsDatas[i].L2[refsat]) - ns0);

                            // First use of the arc: the start value is the double difference in
                            // wavelengths, rounded. For example, 3.9 wavelengths gives N = 4 and a
                            // first residual of -0.1 wavelength.
                            if (double.IsNaN(result.AmFloatList[mySolList[curS][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    wkp1 = 0.5620437956204379;
                                    wkp1glol1l2 = 1.983683984542722;
                                                            
                                    // In Lc the ambiguity term is (wkp1*N + wkp1glol1l2*Nw)*lamd,
                                    // where Nw is the same satellite's fixed Lw ambiguity. The
                                    // start value solves this for N and rounds it.
                                    result.AmFloatList[mySolList[curS][0]].NCombinCalued = Math.Round((mydlt - wkp1glol1l2 * fixResult.AmFixedList[mySolList[curS][1]].NCombinCalued * lamd) / lamd / wkp1);
                                }
                                else
                                {
                                    result.AmFloatList[mySolList[curS][0]].NCombinCalued = Math.Round(mydlt / lamd);
                                }
                            }

                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                wkp1 = 0.5620437956204379;
                                wkp1glol1l2 = 1.983683984542722;

                                // The current ambiguity term is removed, so mydlt is the residual
                                // for which the solve estimates a correction.
                                mydlt -= ((wkp1 * result.AmFloatList[mySolList[curS][0]].NCombinCalued + wkp1glol1l2 * fixResult.AmFixedList[mySolList[curS][1]].NCombinCalued) * lamd);
                                
                            }
                            else
                            {
                                mydlt -= result.AmFloatList[mySolList[curS][0]].NCombinCalued * lamd;
                                
                            }
                            // myIoef is the metres-per-cycle factor that goes into the ambiguity
                            // column of the design row.
                            myIoef = lamd;
                        }
                        else if (curS > 35 && curS < 67 && bRefgglo)
                        {

                            // Each GLONASS satellite uses its own channel frequencies, so its
                            // wavelength, its GetPhaseModSdf factor and, for Lc, c and e are
                            // recomputed per satellite.
                            cfreqGLO1 = GPSData.Constant.GetGloL1Fre((int)this.sdObsDatas[i].channel[curS]);
                            cfreqGLO2 = GPSData.Constant.GetGloL2Fre((int)this.sdObsDatas[i].channel[curS]);

                            #region 如果选择的是LC相位组合，则更改组合系数
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                c = cfreqGLO1 * cfreqGLO1 / (cfreqGLO1 * cfreqGLO1 - cfreqGLO2 * cfreqGLO2);
                                e = -cfreqGLO1 * cfreqGLO2 / (cfreqGLO1 * cfreqGLO1 - cfreqGLO2 * cfreqGLO2);
                            }
                            #endregion

                            lmdglol1l2 = GetCombinedWavelength(c, e, cfreqGLO1, cfreqGLO2);

                            wkp2glol1 = GetCombinedIoef(c, e, cfreqGLO1, cfreqGLO2);
                            
                            sdObsDatas[i].GetPhaseModSdf(wkp2glol1, curS, RefSite_Pos, pos0, out vs, out mydlt);
                            errFromRef = AntennaHeightCorrection(c, e, 2.99792458e8 / cfreqGLO1, 2.99792458e8 / cfreqGLO2, sdObsDatas[i].AEle[curS], sdObsDatas[i].BEle[curS]);
                            mydlt -= errFromRef;
                            vs[0] -= vsglo0[0];
                            vs[1] -= vsglo0[1];
                            vs[2] -= vsglo0[2];

                            // Because the satellite and reference wavelengths differ, the
                            // reference single-difference ambiguity (c*RefSdAM1 + e*RefSdAM2)
                            // times the wavelength difference is also removed. This leaves only
                            // the satellite's double-difference ambiguity to estimate.
                            mydlt = lmdglol1l2 * (c * sdObsDatas[i].L1[curS] + e * sdObsDatas[i].L2[curS]) - mydlt -
                                (lmdRefGlo * (c * sdObsDatas[i].L1[refsatglo] + e * sdObsDatas[i].L2[refsatglo]) - nsglo0) - 
                                (lmdglol1l2 - lmdRefGlo) * (c * AmbParmList[mySolList[curS][2]].RefSdAM1 + e * AmbParmList[mySolList[curS][2]].RefSdAM2);
                            if (double.IsNaN(result.AmFloatList[mySolList[curS][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    // For GLONASS the Lc multipliers are computed from the
                                    // satellite's own frequencies instead of the fixed values used
                                    // by the other two systems.
                                    wkp1 = cfreqGLO1 / (cfreqGLO1 + cfreqGLO2);
                                    wkp1glol1l2 = cfreqGLO1 * cfreqGLO2 / (cfreqGLO1 * cfreqGLO1 - cfreqGLO2 * cfreqGLO2);
                                    result.AmFloatList[mySolList[curS][0]].NCombinCalued = Math.Round((mydlt - wkp1glol1l2 * fixResult.AmFixedList[mySolList[curS][1]].NCombinCalued * lmdglol1l2) / lmdglol1l2 / wkp1);
                                }
                                else
                                {
                                    result.AmFloatList[mySolList[curS][0]].NCombinCalued = Math.Round(mydlt / lmdglol1l2);
                                }
                            }

                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                wkp1 = cfreqGLO1 / (cfreqGLO1 + cfreqGLO2);
                                wkp1glol1l2 = cfreqGLO1 * cfreqGLO2 / (cfreqGLO1 * cfreqGLO1 - cfreqGLO2 * cfreqGLO2);
                                mydlt -= ((wkp1 * result.AmFloatList[mySolList[curS][0]].NCombinCalued + wkp1glol1l2 * fixResult.AmFixedList[mySolList[curS][1]].NCombinCalued) * lmdglol1l2);
                                
                            }
                            else
                            {
                                mydlt -= result.AmFloatList[mySolList[curS][0]].NCombinCalued * lmdglol1l2;
                                
                            }
                            myIoef = lmdglol1l2;
                        }
                        else if (curS > 67 && bRefggal)
                        {
                            // PRNs above 67 use their own reference (refv, refn), the coefficients
                            // f and h, and the wavelength lamdglol1.
                            sdObsDatas[i].GetPhaseModSdf(wkp2gal, curS, RefSite_Pos, pos0, out vs, out mydlt);
                            errFromRef = AntennaHeightCorrection(f, h, 0.19203948631027648, 0.2483493695843067, sdObsDatas[i].AEle[curS], sdObsDatas[i].BEle[curS]);
                            mydlt -= errFromRef;


                            vs[0] -= refv[0];
                            vs[1] -= refv[1];
                            vs[2] -= refv[2];

                            mydlt = lamdglol1 * (f * sdObsDatas[i].L1[curS] + h * sdObsDatas[i].L2[curS]) - mydlt -
                                (lamdglol1 * (f * sdObsDatas[i].L1[refsatgal] + h * sdObsDatas[i].L2[refsatgal]) - refn);
                            if (double.IsNaN(result.AmFloatList[mySolList[curS][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    wkp1 = 0.5639320029563932;
                                    wkp1glol1l2 = 1.9232363106605321;

                                    result.AmFloatList[mySolList[curS][0]].NCombinCalued = Math.Round((mydlt - wkp1glol1l2 * fixResult.AmFixedList[mySolList[curS][1]].NCombinCalued * lamdglol1) / lamdglol1 / wkp1);
                                }
                                else
                                {
                                    wkp1 = 0.5639320029563932;
                                    wkp1glol1l2 = 1.9232363106605321;

                                    result.AmFloatList[mySolList[curS][0]].NCombinCalued = Math.Round(mydlt / lamdglol1);
                                }
                            }
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                wkp1 = 0.5639320029563932;
                                wkp1glol1l2 = 1.9232363106605321;

                                mydlt -= ((wkp1 * result.AmFloatList[mySolList[curS][0]].NCombinCalued + wkp1glol1l2 * fixResult.AmFixedList[mySolList[curS][1]].NCombinCalued) * lamdglol1);
                            }
                            else
                            {
                                mydlt -= result.AmFloatList[mySolList[curS][0]].NCombinCalued * lamdglol1;
                            }
                            myIoef = lamdglol1;
                        }
                        else
                        {
                            continue;
                        }
                        // The standardised residual goes to CalPxishu_Yang with 3 and
                        // GrossErrorTolerance. A zero weight rejects the observation for this pass
                        // only: its row stays zero, m and DeletedCombinObsNum grow, and it is
                        // tested again in the next pass.
                        double dlt01 = mydlt / SumVU;
                        double PhaseStd = Staticline.SolveConfig.GrossErrorTolerance;
                        Dnn2[j, j] = 1 * GPSData.Constant.CalPxishu_Yang(dlt01, 3, PhaseStd);
                        if (Dnn2[j, j] == 0)
                        {
                            m++;
                            result.AmFloatList[mySolList[curS][0]].DeletedCombinObsNum++;
                            continue;
                        }
                        // These are pre-fit sums; after the solve they are reduced by the x^T
                        // terms to obtain post-fit values.
                        SumVVU += mydlt * mydlt;
                        VU += (mydlt * Dnn2[j, j] * mydlt);
                        // Design row: three coordinate partials, then the arc's ambiguity column.
                        // In Lc the column holds myIoef*wkp1 because the unknown N enters the
                        // residual scaled by wkp1.
                        DDM[j, 0] = vs[0];
                        DDM[j, 1] = vs[1];
                        DDM[j, 2] = vs[2];
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            DDM[j, 3 + mySolList[curS][0]] = myIoef * wkp1;
                        }
                        else
                        {
                            DDM[j, 3 + mySolList[curS][0]] = myIoef;
                        }
                        ff[j, 0] = mydlt;
                        k1++;

                        
                        // CombinRms holds a sum of squares until it is converted after the epoch
                        // loop. Residual type 0 marks combined rows and 1 marks L2 rows.
                        result.AmFloatList[mySolList[curS][0]].RelatedCombinObsNum++;
                        result.AmFloatList[mySolList[curS][0]].CombinRms += (mydlt * mydlt);
                        result.Reslist.AddResidual(0, curS, sdObsDatas[i].EpochTime, mydlt);
                    }
                    #endregion

                    //求法方程
                    DBB += (DDM.Transpose()) * Dnn2 * DDM;
                    // This epoch's accepted rows are added to A^T P l and to the unweighted A^T l.
                    nbb += (DDM.Transpose()) * Dnn2 * ff;
                    bb += (DDM.Transpose()) * ff;



                    #region 进行L1,L2分开解L2部分
                    // With L1L2, the same satellites are processed again with L2 alone
                    // (coefficients 0 and 1). Their unknowns sit in the second block at column
                    // 3+Count+index and share the three coordinate columns with the L1 rows.
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                            
                        // The references are recomputed with the L2 factors. Overwriting vs0, ns0
                        // and the others is harmless because this epoch's L1 rows are already
                        // accumulated.
                        bRefg = false;
                        bRefgglo = false;
                        bRefggal = false;
                        double wkpL2 = 0;

                        //先计算参考星的卫星钟差部分

                        if (refsat != -1 && this.sdObsDatas[i].prnForSolve.Contains(refsat))
                        {
                            wkpL2 = 1.6469444444444445;
                            this.sdObsDatas[i].GetPhaseModSdf(wkpL2, refsat, RefSite_Pos, pos0, out vs0, out ns0);
                            n12 = AntennaHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825, sdObsDatas[i].AEle[refsat], sdObsDatas[i].BEle[refsat]);
                            ns0 -= n12;
                            bRefg = true;
                        }

                        //GLONASS卫星
                        if (refsatglo != -1 && this.sdObsDatas[i].prnForSolve.Contains(refsatglo))
                        {

                            cfreqGLO1 = GPSData.Constant.GetGloL1Fre((int)this.sdObsDatas[i].channel[refsatglo]);
                            cfreqGLO2 = GPSData.Constant.GetGloL2Fre((int)this.sdObsDatas[i].channel[refsatglo]);
                            wkpL2 = GetCombinedIoef(0, 1, cfreqGLO1, cfreqGLO2);

                            this.sdObsDatas[i].GetPhaseModSdf(wkpL2, refsatglo, RefSite_Pos, pos0, out vsglo0, out nsglo0);
                            nl1l2 = AntennaHeightCorrection(0, 1, 2.99792458e8 / cfreqGLO1, 2.99792458e8 / cfreqGLO2, sdObsDatas[i].AEle[refsatglo], sdObsDatas[i].BEle[refsatglo]);
                            nsglo0 -= nl1l2;

                            lmdRefGlo = GetCombinedWavelength(0, 1, cfreqGLO1, cfreqGLO2);

                            bRefgglo = true;
                        }

                        //北斗卫星
                        if (refsatgal != -1 && this.sdObsDatas[i].prnForSolve.Contains(refsatgal))
                        {
                            wkpL2 = 1.7032461936225223;

                            this.sdObsDatas[i].GetPhaseModSdf(wkpL2, refsatgal, RefSite_Pos, pos0, out refv, out refn);
                            errFromRef = AntennaHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067, sdObsDatas[i].AEle[refsatgal], sdObsDatas[i].BEle[refsatgal]);
                            refn -= errFromRef;


                            bRefggal = true;
                        }

                        // A missing reference here skips only the L2 rows of this epoch.
                        if (!(bRefg || bRefgglo || bRefggal))
                            continue;


                        // Fresh matrices keep the L1 rows from being added a second time.
                        DDM = new Matrix(myCurjNum, DDMNum);
                        ff = new Matrix(myCurjNum, 1);
                        Dnn2 = new Matrix(myCurjNum, myCurjNum);


                        for (j = 0; j < myCurjNum; j++)
                        {
                            int curS = mySolList.Keys[j];

                            if (curS < 35 && bRefg)
                            {
                                wkpL2 = 1.6469444444444445;
                                double ll2 = 0.24421021342456825;
                                sdObsDatas[i].GetPhaseModSdf(wkpL2, curS, RefSite_Pos, pos0, out vs, out mydlt);

                                errFromRef = AntennaHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                                   sdObsDatas[i].AEle[curS], sdObsDatas[i].BEle[curS]);
                                mydlt -= errFromRef;

                                vs[0] -= vs0[0];
                                vs[1] -= vs0[1];
                                vs[2] -= vs0[2];

                                // L2 observed minus computed in metres, using ll2 per L2 cycle.
                                // N2Calued is initialised by rounding, the same way as
                                // NCombinCalued.
                                mydlt = ll2 * (0 * sdObsDatas[i].L1[curS] + 1 * sdObsDatas[i].L2[curS]) - mydlt - (ll2 * (0 * sdObsDatas[i].L1[refsat] + 1 * sdObsDatas[i].L2[refsat]) - ns0);
                                if (double.IsNaN(result.AmFloatList[mySolList[curS][0]].N2Calued))
                                {
                                    result.AmFloatList[mySolList[curS][0]].N2Calued = Math.Round((mydlt) / ll2);
                                }

                                mydlt -= (result.AmFloatList[mySolList[curS][0]].N2Calued * ll2);

                                myIoef = ll2;
                            }
                            else if (curS > 35 && curS < 67 && bRefgglo)
                            {
                                cfreqGLO1 = GPSData.Constant.GetGloL1Fre((int)this.sdObsDatas[i].channel[curS]);
                                cfreqGLO2 = GPSData.Constant.GetGloL2Fre((int)this.sdObsDatas[i].channel[curS]);

                                wkpL2 = GetCombinedIoef(0, 1, cfreqGLO1, cfreqGLO2);
                                lmdglol1l2 = GetCombinedWavelength(0, 1, cfreqGLO1, cfreqGLO2);

                                sdObsDatas[i].GetPhaseModSdf(wkpL2, curS, RefSite_Pos, pos0, out vs, out mydlt);
                                errFromRef = AntennaHeightCorrection(0, 1, 2.99792458e8 / cfreqGLO1, 2.99792458e8 / cfreqGLO2, sdObsDatas[i].AEle[curS], sdObsDatas[i].BEle[curS]);
                                mydlt -= errFromRef;
                                vs[0] -= vsglo0[0];
                                vs[1] -= vsglo0[1];
                                vs[2] -= vsglo0[2];


                                // The GLONASS L2 row removes the same inter-frequency term, using
                                // only RefSdAM2.
                                mydlt = lmdglol1l2 * (0 * sdObsDatas[i].L1[curS] + 1 * sdObsDatas[i].L2[curS]) - mydlt -
                                    (lmdRefGlo * (0 * sdObsDatas[i].L1[refsatglo] + 1 * sdObsDatas[i].L2[refsatglo]) - nsglo0) - 
                                    (lmdglol1l2 - lmdRefGlo) * (0 * AmbParmList[mySolList[curS][2]].RefSdAM1 + 1 * AmbParmList[mySolList[curS][2]].RefSdAM2);
                                if (double.IsNaN(result.AmFloatList[mySolList[curS][0]].N2Calued))
                                {
                                    result.AmFloatList[mySolList[curS][0]].N2Calued = Math.Round((mydlt) / lmdglol1l2);
                                }

                                mydlt -= (result.AmFloatList[mySolList[curS][0]].N2Calued * lmdglol1l2);

                                myIoef = lmdglol1l2;
                            }
                            else if (curS > 67 && bRefggal)
                            {
                                wkpL2 = 1.7032461936225223;
                                double lamdcmpL2 = 0.2483493695843067;
                                sdObsDatas[i].GetPhaseModSdf(wkpL2, curS, RefSite_Pos, pos0, out vs, out mydlt);
                                errFromRef = AntennaHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                             sdObsDatas[i].AEle[curS], sdObsDatas[i].BEle[curS]);
                                mydlt -= errFromRef;
                                vs[0] -= refv[0];
                                vs[1] -= refv[1];
                                vs[2] -= refv[2];

                                mydlt = lamdcmpL2 * (0 * sdObsDatas[i].L1[curS] + 1 * sdObsDatas[i].L2[curS]) - mydlt - (lamdcmpL2 * (0 * sdObsDatas[i].L1[refsatgal] + 1 * sdObsDatas[i].L2[refsatgal]) - refn);
                                if (double.IsNaN(result.AmFloatList[mySolList[curS][0]].N2Calued))
                                {
                                    result.AmFloatList[mySolList[curS][0]].N2Calued = Math.Round((mydlt) / lamdcmpL2);
                                }

                                mydlt -= result.AmFloatList[mySolList[curS][0]].N2Calued * lamdcmpL2;

                                myIoef = lamdcmpL2;
                            }
                            else
                            {
                                continue;
                            }
                            double dlt01 = mydlt / SumVU;
                            double PhaseStd = Staticline.SolveConfig.GrossErrorTolerance;
                            Dnn2[j, j] = 1 * GPSData.Constant.CalPxishu_Yang(dlt01, 3, PhaseStd);

                            // Rejected L2 observations are counted in DeletedL2ObsNum, separately
                            // from the combined rejections.
                            if (Dnn2[j, j] == 0)
                            {
                                m++;
                                result.AmFloatList[mySolList[curS][0]].DeletedL2ObsNum++;
                                continue;
                            }
                            SumVVU += mydlt * mydlt;
                            VU += (mydlt * Dnn2[j, j] * mydlt);

                            DDM[j, 0] = vs[0];
                            DDM[j, 1] = vs[1];
                            DDM[j, 2] = vs[2];


                            DDM[j, 3 + result.AmFloatList.Count + mySolList[curS][0]] = myIoef;
                            ff[j, 0] = mydlt;

                            k1++;
                           
                            result.AmFloatList[mySolList[curS][0]].RelatedL2ObsNum++;
                            result.AmFloatList[mySolList[curS][0]].L2Rms += (mydlt * mydlt);
                            result.Reslist.AddResidual(1, curS, sdObsDatas[i].EpochTime, mydlt);
                        }

                        //求法方程
                        DBB += (DDM.Transpose()) * Dnn2 * DDM;
                        // The L2 rows go into the same normal equations as the L1 rows.
                        nbb += (DDM.Transpose()) * Dnn2 * ff;
                        bb += (DDM.Transpose()) * ff;
                    }
                    #endregion

                }
                bool bln = true;

                // Walking backwards keeps RemoveAt from shifting entries not yet visited. An arc
                // is removed when its combined count, or with L1L2 its L2 count, is below
                // MinSloveEpoch. The surviving arcs keep their current ambiguity values into the
                // rebuilt pass.
                for (i = result.AmFloatList.Count - 1; i >= 0; i--)
                {

                    if (result.AmFloatList[i].RelatedCombinObsNum < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        result.AmFloatList.RemoveAt(i);
                        bln = false;
                        
                    }
                    else
                    {
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            if (result.AmFloatList[i].RelatedL2ObsNum < Staticline.SolveConfig.MinSloveEpoch)
                            {
                                result.AmFloatList.RemoveAt(i);
                                bln = false;
                            }
                        }
                    }
                }

                // The sums become RMS values. For example, 4 residuals whose squares sum to 0.0004
                // give sqrt(0.0001) = 0.01.
                for (i = result.AmFloatList.Count - 1; i >= 0; i--)
                {
                    result.AmFloatList[i].CombinRms = Math.Sqrt(result.AmFloatList[i].CombinRms / result.AmFloatList[i].RelatedCombinObsNum);
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        result.AmFloatList[i].L2Rms = Math.Sqrt(result.AmFloatList[i].L2Rms / result.AmFloatList[i].RelatedL2ObsNum);
                    }
                }

                // After any removal the column layout no longer matches the accumulated matrices,
                // so the pass is rebuilt without solving.
                if (!bln)
                {

                    continue;
                }
                Matrix nx = new Matrix();
                


                try
                {
                    // An optional a-priori position adds a 3x3 weight to the coordinate block. The
                    // weight is the inverse constraint covariance scaled by N12_0, and the offset
                    // vc pulls the solution toward DgpsPosition.
                    if (IsQuickMode && DgpsPosition != null && 
                        DgpsCovariance != null && DgpsCovariance.Columns == 3 && DgpsCovariance.Rows == 3)
                    {
                        Matrix DA = DgpsCovariance.InvertGaussJordan() *N12_0;
                        Matrix vc = new Matrix(3, 1);
                        vc[0, 0] = DgpsPosition.x - pos0.x;
                        vc[1, 0] = DgpsPosition.y - pos0.y;
                        vc[2, 0] = DgpsPosition.z - pos0.z;
                        Matrix qw = DA * vc;
                        for (i = 0; i < 3; i++)
                        {
                            nbb[i, 0] = nbb[i, 0] + qw[i, 0];
                            bb[i, 0] = bb[i, 0] + vc[i, 0];
                            for (j = 0; j < 3; j++)
                            {
                                DBB[i, j] = DBB[i, j] + DA[i, j];
                            }
                        }
                    }

                    // Q is the inverse normal matrix. An exception from inversion or indexing is
                    // caught below and returns false.
                    Matrix Q = DBB.InvertGaussJordan();

                    // nx holds three coordinate corrections followed by the ambiguity corrections,
                    // in float-list order.
                    nx = Q * nbb;

                    pos0.x += nx[0, 0];
                    pos0.y += nx[1, 0];
                    pos0.z += nx[2, 0];

                    // Column 3+i matches list entry i because the columns were assigned from the
                    // float list of this same pass.
                    for (i = 0; i < result.AmFloatList.Count; i++)
                    {
                        result.AmFloatList[i].NCombinCalued += nx[3 + i, 0];
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            result.AmFloatList[i].N2Calued += nx[3 + result.AmFloatList.Count + i, 0];
                        }
                    }

                    // dlt is the length of the coordinate correction and serves as the convergence
                    // measure.
                    double dlt = Math.Sqrt(nx[0, 0] * nx[0, 0] + nx[1, 0] * nx[1, 0] + nx[2, 0] * nx[2, 0]);

                    // l^T P l minus nbb^T x is the post-fit weighted square sum. Dividing by nFree
                    // = k1 - DDMNum and taking the root gives the unit-weight sigma. For example,
                    // 0.02 over 200 rows and 19 unknowns gives sqrt(0.02/181) ≈ 0.0105. Dnn is Q
                    // scaled by its square.
                    VU -= (nbb.Transpose() * (nx))[0, 0];

                    nFree = k1 - DDMNum;
                    VU = Math.Sqrt(VU / nFree);
                    Dnn = Q * VU * VU;

                    // The same identity applied to the unweighted sums, divided by all k1 rows,
                    // gives the plain RMS. It becomes SumVU for the next pass's standardisation.
                    SumVVU -= (bb.Transpose() * nx)[0, 0];

                    SumVVU = Math.Sqrt(SumVVU / k1);
                    SumVU = SumVVU;

                    // The loop stops once the step is below 0.001 in coordinate units. A NaN step
                    // fails the test and iterates again.
                    if (!(dlt < 0.001))
                    {
                        continue;
                    }
                    else
                        break;
                }
                catch (Exception)
                {
                    return false;
                }


            }
            // Baseline components run from the reference site to the solved rover position.
            result.DX = pos0.x - RefSite_Pos.x;
            result.DY = pos0.y - RefSite_Pos.y;
            result.DZ = pos0.z - RefSite_Pos.z;
            // The coordinate covariance is the leading 3x3 block of Dnn.
            result.DXYZ = new Matrix(3, 3);
            for (i = 0; i < 3; i++)
            {
                for (j = 0; j < 3; j++)
                {
                    result.DXYZ[i, j] = Dnn[i, j];
                }
            }


            GeoPosition blh = pos0.ConvertToGeoPosition();
            // The matrix is built at the rover's geodetic position, and M*C*M^T rotates the XYZ
            // covariance into the local horizontal and height frame.
            Matrix mcc = PositionTransform.GetXYZToxyHDiffMatrix(blh);
            result.DxyH = mcc * result.DXYZ * (mcc.Transpose());
            // StdPos is the root of the covariance trace.
            result.StdPos = Math.Sqrt(result.DXYZ[0, 0] + result.DXYZ[1, 1] + result.DXYZ[2, 2]);
            result.Linelength = Math.Sqrt(result.DX * result.DX + result.DY * result.DY + result.DZ * result.DZ);
            // Parts per million: StdPos 0.01 over a 10000 length gives 1.
            result.RalitiveError = result.StdPos / result.Linelength * 1000000;
            // StdLength propagates only the diagonal variances along the baseline direction
            // cosines; the covariances are ignored.
            result.StdLength = Math.Sqrt(result.DX * result.DX / result.Linelength / result.Linelength * result.DXYZ[0, 0] +
                result.DY * result.DY / result.Linelength / result.Linelength * result.DXYZ[1, 1] +
                result.DZ * result.DZ / result.Linelength / result.Linelength * result.DXYZ[2, 2]);

            PlanePosition a_dpstart = new PlanePosition();
            PlanePosition a_dpend = new PlanePosition();

            GeoPosition givenPosstart = this.RefSite_Pos.ConvertToGeoPosition();
            // Both ends are projected with the project's datum parameters so that their height
            // difference can be taken.
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, givenPosstart.b, givenPosstart.l, givenPosstart.h, ref a_dpstart.n, ref a_dpstart.e, ref a_dpstart.u);
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, blh.b, blh.l, blh.h, ref a_dpend.n, ref a_dpend.e, ref a_dpend.u);
            // The height difference is removed from the slope length. For example, 1000 with 60 of
            // height difference gives sqrt(1000000-3600) ≈ 998.2.
            result.Linelength_Hori = Math.Sqrt(result.Linelength * result.Linelength - (a_dpend.u - a_dpstart.u) * (a_dpend.u - a_dpstart.u));

            int num = result.AmFloatList.Count;

            // The ambiguity covariance is the block of Dnn after the three coordinates, doubled in
            // size for L1L2.
            if (SolvModeUsed == StaticSloveMode.L1L2)
            {
                result.DAm = new Matrix(num * 2, num * 2);
            }
            else
            {
                result.DAm = new Matrix(num, num);
            }
            for (i = 0; i < result.DAm.Rows; i++)
            {
                for (j = 0; j < result.DAm.Columns; j++)
                {
                    result.DAm[i, j] = Dnn[3 + i, 3 + j];
                }
            }
            result.nFree = nFree;
            // FCB is the ratio of the a-posteriori to the a-priori variance. For example, VU 0.01
            // with N12_0 0.005 gives 4.
            result.FCB = VU * VU / (N12_0 * N12_0);

            // Rms is the unweighted post-fit RMS of the last solved pass.
            result.Rms = SumVVU;


            // The result is appended only after every figure has been computed; the early false
            // returns store nothing.
            Staticline.SolveResultManage.StaticResultList.Add(result);

        

            // Moving the rover to the solved position lets later solves on this object start from
            // it.
            MovSite_Pos.x = RefSite_Pos.x + result.DX;
            MovSite_Pos.y = RefSite_Pos.y + result.DY;
            MovSite_Pos.z = RefSite_Pos.z + result.DZ;


            // True means a result was stored. It does not say whether the position step converged
            // within the ten passes.
            return true;
        }
    }
}
