/*
 * Detects and repairs cycle slips in the single-differenced carrier-phase series held in
 * sdObsDatas, then derives rounded reference-satellite ambiguities for GLONASS segments. iFixSlips
 * walks each epoch that lies inside a period of m_StaPeriodList. For each satellite it forms a
 * double-difference residual against that period's GPS, GLONASS or BeiDou reference satellite and
 * watches how the residual changes from epoch to epoch. A jump is either rounded into an integer
 * slip and subtracted from L1/L2 in place, or the satellite is dropped from prnForSolve. Clean
 * runs become AmbiguityParm entries in AmbParmList, which is rebuilt until the per-satellite
 * residual RMS settles. iFixGLOSdRefAm reads those entries afterwards and removes GLONASS ones
 * that have too few samples left after outlier trimming.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GPSData;
using Position;

namespace PostProcess
{
    public partial class StaticSloveAd
    {
        #region 模糊度处理
        #region 异常值探测修复（GAMP参考GPS+探测修复）
        /// <summary>
        /// 利用碰整模糊度的残差探测并修复周跳
        /// </summary>
        public void iFixSlips()
        {
            // modval1/modval2 receive the outputs of GetPhaseModSdf for the non-reference
            // satellite; only the scalar modval2 is used below, after the antenna-height
            // correction has been subtracted from it.
            double[] modval1 = null; double modval2 = 0;
            int k;
            // One frequency in L1-only or L2-only mode, two otherwise. nfreq == 2 enables both the
            // L1 and L2 branches below and makes each dropped epoch count twice in drpprn.
            int nfreq = (usedsolvemode == StaticSloveMode.L1 || usedsolvemode == StaticSloveMode.L2) ? 1 : 2;

            double l1lab, l2lab, thres;      /* incremental phase(local var.) */
            // Copy of the moving site position, passed to every GetPhaseModSdf call together with
            // RefSite_Pos.
            SpatialPosition walk = MovSite_Pos.Clone();

            int refsat = -1;

            int refsatglo = -1;

            int refsatcmp = -1;

            // Every per-satellite array is indexed directly by PRN (0..102). The branches below
            // treat PRNs under 35 as GPS, 36 to 66 as GLONASS and those above 67 as BeiDou.
            int[] drpprn = new int[103];

            int[] sloveprn = new int[103];

            int[] sloveprn2 = new int[103];

            // lastres holds this pass's slip threshold (previous RMS times GrossErrorTolerance).
            // sumres first accumulates squared residuals and then becomes the per-satellite RMS
            // that sets the next pass's threshold.
            double[] lastres = new double[103];

            double[] sumres = new double[103];

            // refsatres[prn,0] is the epoch of the last stored L1 residual (-1 for none, reset at
            // each period change) and refsatres[prn,4] is that residual; refsatres2 does the same
            // for L2.
            double[,] refsatres = new double[103, 5];

            double[,] refsatres2 = new double[103, 5];

            // Satellites whose RMS has converged. Later passes skip them, so their corrected data
            // and their AmbiguityParm entries stay as they are.
            List<int> Satlistoffixedslips = new List<int>();/* PRN's that wes fixed. */
            // Period index of the previously processed epoch; a change triggers closing of all
            // open segments.
            int findslips2 = -1;

            int j;
            // Starting each sumres at 1 makes the first pass's threshold equal to
            // GrossErrorTolerance, capped by Cyclelimit.
            for (k = 0; k < 103; k++)/* set the convergence limit */
            {
                sumres[k] = 1;
            }

            // AmbParmList is cleared only here, not per pass. Entries of non-converged satellites
            // are removed at the end of each pass and rebuilt by the next one.
            AmbParmList.Clear();
            // Runs at most 10 passes. Each pass corrects L1/L2 in sdObsDatas in place, so a later
            // pass works on data already repaired by earlier ones. The loop ends early once no
            // satellite's scaled RMS moves by 0.001 or more.
            for (int testcycle = 0; testcycle < 10; testcycle++)
            {
                #region //10次循环中

                // Per-pass counters: nres counts residuals entering the RMS, and nslip1/nslip2
                // count repaired slips. l1slip/l2slip hold the slip found at the current epoch,
                // and sumslip1/sumslip2 hold the cumulative slip subtracted from each later epoch.
                int[] nres = new int[103];

                int[] nslip1 = new int[103];

                int[] nslip2 = new int[103];

                double[] l1slip = new double[103];

                double[] l2slip = new double[103];

                double[] sumslip1 = new double[103];

                double[] sumslip2 = new double[103];

                // n counts consecutive clean epochs since the last jump. nsdrift1 counts
                // consecutive epochs in which the satellite could not be checked or showed an
                // unrepaired jump; each of the two resets the other.
                int[] n = new int[103]; /* number of epochs */
                int[] nsdrift1 = new int[103];

                // startepoch/refepochforlocalcompute are the first and last epoch of the
                // satellite's open segment. They start at 0 and are set to -1 when the first
                // period is entered.
                int[] startepoch = new int[103];

                int[] refepochforlocalcompute = new int[103];

                findslips2 = -1;

                // This pass's threshold is the last RMS times GrossErrorTolerance; e.g. an RMS of
                // 0.1 with a tolerance of 3 gives 0.3.
                for (k = 0; k < 103; k++)/* set the convergence limit */
                {
                    lastres[k] = sumres[k] * Staticline.SolveConfig.GrossErrorTolerance;
                    sumres[k] = 0;
                }
                for (k = 0; k < sdObsDatas.Count; k++)
                {

                    #region //循环每个历元

                    int sloveblockIndex = -1;
                    // The first period whose StartIndex..EndIndex contains epoch k supplies the
                    // reference satellites. Epochs outside every period are neither checked nor
                    // corrected.
                    for (int i_idx = 0; i_idx < m_StaPeriodList.Count; i_idx++)
                    {
                        if (k >= m_StaPeriodList[i_idx].StartIndex && k <= m_StaPeriodList[i_idx].EndIndex)
                        {
                            sloveblockIndex = i_idx;
                            break;
                        }
                    }

                    if (sloveblockIndex == -1)
                    {
                        continue;//周跳探测改正线段中进行
                    }

                    //GPS参考星
                    refsat = m_StaPeriodList[sloveblockIndex].RefSate;
                    //GLO参考星
                    refsatglo = m_StaPeriodList[sloveblockIndex].RefSateGlo;
                    //CMP参考星
                    refsatcmp = m_StaPeriodList[sloveblockIndex].RefSateCmp;

                    // Skip the epoch when the period names no reference satellite in any system.
                    if (refsat == -1 && refsatglo == -1 && refsatcmp == -1)
                    {
                        continue;
                    }

                    // On entering a new period, every open segment is closed. A segment spanning
                    // at least MinSloveEpoch epochs (end - start >= MinSloveEpoch - 1; e.g. start
                    // 10 and end 29 with MinSloveEpoch 20) becomes an AmbiguityParm. The residual
                    // history is cleared so the first epoch of the new period yields no jump.
                    if (sloveblockIndex != findslips2)
                    {
                        for (j = 0; j < 103; j++)
                        {
                            if ((refepochforlocalcompute[j] - startepoch[j]) >= Staticline.SolveConfig.MinSloveEpoch - 1 && refepochforlocalcompute[j] > -1 && startepoch[j] > -1)
                            {
                                AmbiguityParm ambiguityparm2 = new AmbiguityParm(j, startepoch[j], refepochforlocalcompute[j]);
                                AmbParmList.Add(ambiguityparm2);
                            }

                            startepoch[j] = -1; refepochforlocalcompute[j] = -1;

                            refsatres[j, 0] = -1;

                            refsatres2[j, 0] = -1;

                        }
                    }

                    findslips2 = sloveblockIndex;

                    double[] gpsmodval1 = new double[3];

                    double gpsmod1 = 0;

                    double[] satmodval = new double[3];

                    double sateleweight = 0;

                    double[] cmpmodval1 = new double[3];

                    double cmpmod1 = 0;

                    double[] gpsmodval2 = new double[3];

                    double gpsmod2 = 0;

                    double[] satmodval2 = new double[3];

                    double sateleweight2 = 0;

                    double[] cmpmodval2 = new double[3];

                    double cmpmod2 = 0;

                    bool Hasgps = false;

                    bool Hasglo = false;

                    bool Hascmp = false;

                    double tempGPSl1 = 1; double tempGPSl2 = 0.19029367279836487;

                    double GLOWave1 = 0;

                    double GLOWave2 = 0;

                    // Models the GPS reference satellite on both frequencies. The scalars
                    // gpsmod1/gpsmod2, less the antenna-height correction, are the reference terms
                    // subtracted from each GPS satellite's residual below.
                    if (sdObsDatas[k].prnForSolve.Contains(refsat))//这里只限定参考星在里
                    {

                        tempGPSl1 = 1;

                        sdObsDatas[k].GetPhaseModSdf(tempGPSl1, refsat, RefSite_Pos, walk, out gpsmodval1, out gpsmod1);

                        double gpsttpAnte = AntennaHeightCorrection(1, 0, 0.19029367279836487, 0.24421021342456825, sdObsDatas[k].AEle[refsat], sdObsDatas[k].BEle[refsat]);

                        gpsmod1 -= gpsttpAnte;

                        tempGPSl1 = 1.6469444444444445;

                        sdObsDatas[k].GetPhaseModSdf(tempGPSl1, refsat, RefSite_Pos, walk, out gpsmodval2, out gpsmod2);

                        gpsttpAnte = AntennaHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825, sdObsDatas[k].AEle[refsat], sdObsDatas[k].BEle[refsat]);

                        gpsmod2 -= gpsttpAnte;

                        Hasgps = true;

                    }
                    else//如果不在
                    {


                        // Without the GPS reference at this epoch no GPS satellite can be
                        // differenced, so each GPS PRN counts a drift epoch and loses its clean
                        // run.
                        for (int pnr_i = 0; pnr_i < sdObsDatas[k].prnForSolve.Count; pnr_i++)
                        {
                            int prnint = sdObsDatas[k].prnForSolve[pnr_i];
                            if (prnint >= 35)
                            {
                                continue;
                            }

                            nsdrift1[prnint] = nsdrift1[prnint] + 1;

                            n[prnint] = 0;

                        }
                    }

                    if (sdObsDatas[k].prnForSolve.Contains(refsatglo))//这里只限定参考星在里
                    {
                        // GLONASS values come from the reference satellite's own channel.
                        // GLOWave1/GLOWave2 keep that channel's GetGloL1B1/GetGloL2B2 values so
                        // its phase can be scaled in the residual below.
                        tempGPSl1 = 2.48194817640e+18 / (Constant.GetGloL1Fre(sdObsDatas[k].channel[refsatglo]) * Constant.GetGloL1Fre(sdObsDatas[k].channel[refsatglo]));

                        sdObsDatas[k].GetPhaseModSdf(tempGPSl1, refsatglo, RefSite_Pos, walk, out satmodval, out sateleweight);

                        double gpsttpAnte = AntennaHeightCorrection(1, 0, Constant.GetGloL1B1(sdObsDatas[k].channel[refsatglo]), Constant.GetGloL2B2(sdObsDatas[k].channel[refsatglo]), sdObsDatas[k].AEle[refsatglo], sdObsDatas[k].BEle[refsatglo]);

                        sateleweight -= gpsttpAnte;

                        GLOWave1 = Constant.GetGloL1B1(sdObsDatas[k].channel[refsatglo]);

                        tempGPSl1 = 2.48194817640e+18 / (Constant.GetGloL2Fre(sdObsDatas[k].channel[refsatglo]) * Constant.GetGloL2Fre(sdObsDatas[k].channel[refsatglo]));

                        sdObsDatas[k].GetPhaseModSdf(tempGPSl1, refsatglo, RefSite_Pos, walk, out satmodval2, out sateleweight2);

                        gpsttpAnte = AntennaHeightCorrection(0, 1, Constant.GetGloL1B1(sdObsDatas[k].channel[refsatglo]), Constant.GetGloL2B2(sdObsDatas[k].channel[refsatglo]), sdObsDatas[k].AEle[refsatglo], sdObsDatas[k].BEle[refsatglo]);
                        sateleweight2 -= gpsttpAnte;

                        GLOWave2 = Constant.GetGloL2B2(sdObsDatas[k].channel[refsatglo]);

                        Hasglo = true;

                    }
                    else//如果不在
                    {


                        // Same drift bookkeeping as for GPS, for the PRN range 36..66.
                        for (int pnr_i = 0; pnr_i < sdObsDatas[k].prnForSolve.Count; pnr_i++)
                        {
                            int prnint = sdObsDatas[k].prnForSolve[pnr_i];
                            if (prnint <= 35 || prnint >= 67)
                            {
                                continue;
                            }

                            nsdrift1[prnint] = nsdrift1[prnint] + 1;

                            n[prnint] = 0;

                        }
                    }

                    // The BeiDou reference is modelled like GPS but with its own fixed constants.
                    if (sdObsDatas[k].prnForSolve.Contains(refsatcmp))//这里只限定参考星在里
                    {

                        tempGPSl1 = 1.018432791852537840000;

                        sdObsDatas[k].GetPhaseModSdf(tempGPSl1, refsatcmp, RefSite_Pos, walk, out cmpmodval1, out cmpmod1);

                        double gpsttpAnte = AntennaHeightCorrection(1, 0, 0.19203948631027648, 0.2483493695843067, sdObsDatas[k].AEle[refsatcmp], sdObsDatas[k].BEle[refsatcmp]);

                        cmpmod1 -= gpsttpAnte;

                        tempGPSl1 = 1.703246193622522300000;

                        sdObsDatas[k].GetPhaseModSdf(tempGPSl1, refsatcmp, RefSite_Pos, walk, out cmpmodval2, out cmpmod2);

                        gpsttpAnte = AntennaHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067, sdObsDatas[k].AEle[refsatcmp], sdObsDatas[k].BEle[refsatcmp]);

                        cmpmod2 -= gpsttpAnte;

                        Hascmp = true;

                    }
                    else//如果不在
                    {


                        // Drift bookkeeping for PRNs above 67 when the BeiDou reference is absent.
                        for (int pnr_i = 0; pnr_i < sdObsDatas[k].prnForSolve.Count; pnr_i++)
                        {
                            int prnint = sdObsDatas[k].prnForSolve[pnr_i];
                            if (prnint <= 67)
                            {
                                continue;
                            }

                            nsdrift1[prnint] = nsdrift1[prnint] + 1;

                            n[prnint] = 0;

                        }
                    }

                    // Nothing can be differenced at this epoch.
                    if (!Hasgps&&!Hasglo&&!Hascmp)
                    {
                        continue;
                    }

                        // Per-satellite loop. Its index is stepped back whenever the current PRN
                        // is removed from prnForSolve, so the PRN that shifts into this slot is
                        // not skipped.
                        for (int pnr_i = 0; pnr_i < sdObsDatas[k].prnForSolve.Count; pnr_i++)
                        {
                            int ipos = sdObsDatas[k].prnForSolve[pnr_i];

                            // Reference satellites and converged satellites are neither tested nor
                            // corrected.
                            if (ipos == refsat || ipos == refsatglo || ipos == refsatcmp)
                            {
                                continue;
                            }
                            if (Satlistoffixedslips.Contains(ipos))
                            {
                                continue;
                            }


                            l1slip[ipos] = 0.0;

                            l2slip[ipos] = 0.0;

                            double sinelab1 = 0;
                            double sinelab2 = 0;
                            l1lab = 0;
                            l2lab = 0;
                            // A gap since the last stored residual counts as drift; e.g. a last
                            // residual at epoch 10 and k = 14 give nsdrift1 = 3 and end the clean
                            // run. After a period change refsatres is -1, so the gap equals k.
                            if (k - refsatres[ipos, 0] > 1)
                            {
                                nsdrift1[ipos] = (int)(k - refsatres[ipos, 0] - 1);
                                n[ipos] = 0;
                            }

                            // sinelab1 is the satellite's single-difference phase minus its
                            // modelled term, less the same quantity for the reference satellite.
                            // l1lab is its change since the previous stored epoch, and that change
                            // is what is tested for slips.
                            if (nfreq == 2 || usedsolvemode == StaticSloveMode.L1)
                            {
                                #region GPS

                                if (ipos < 35 && Hasgps)
                                {
                                    tempGPSl1 = 1;
                                    tempGPSl2 = 0.19029367279836487;

                                    sdObsDatas[k].GetPhaseModSdf(tempGPSl1, ipos, RefSite_Pos, walk, out modval1, out modval2);
                                    double gpsttpAnte = AntennaHeightCorrection(1, 0, 0.19029367279836487, 0.24421021342456825, sdObsDatas[k].AEle[ipos], sdObsDatas[k].BEle[ipos]);

                                    modval2 -= gpsttpAnte;
                                    // For GPS and BeiDou one fixed constant per frequency converts
                                    // both model terms, so the two sides are differenced directly.
                                    sinelab1 = sdObsDatas[k].L1[ipos] - modval2 / tempGPSl2 - (sdObsDatas[k].L1[refsat] - gpsmod1 / tempGPSl2);//观测历元间一次差减参考星一次差


                                }
                                #endregion

                                #region GLO
                                else if (ipos > 35 && ipos < 67 && Hasglo)
                                {

                                    tempGPSl1 = 2.48194817640e+18 / (Constant.GetGloL1Fre(sdObsDatas[k].channel[ipos]) * Constant.GetGloL1Fre(sdObsDatas[k].channel[ipos]));

                                    tempGPSl2 = Constant.GetGloL1B1(sdObsDatas[k].channel[ipos]);
                                    sdObsDatas[k].GetPhaseModSdf(tempGPSl1, ipos, RefSite_Pos, walk, out modval1, out modval2);
                                    double gpsttpAnte = AntennaHeightCorrection(1, 0, Constant.GetGloL1B1(sdObsDatas[k].channel[ipos]), Constant.GetGloL2B2(sdObsDatas[k].channel[ipos]), sdObsDatas[k].AEle[ipos], sdObsDatas[k].BEle[ipos]);

                                    modval2 -= gpsttpAnte;
                                    // GLONASS channels differ, so each side is scaled by its own
                                    // satellite's GetGloL1B1 value and the difference is scaled
                                    // back with the non-reference satellite's value.
                                    sinelab1 = (tempGPSl2 * sdObsDatas[k].L1[ipos] - modval2 - (GLOWave1 * sdObsDatas[k].L1[refsatglo] - sateleweight)) / tempGPSl2;//观测历元间一次差减参考星一次差


                                }
                                #endregion

                                #region 北斗二
                                else if (ipos > 67 && Hascmp)
                                {
                                    tempGPSl1 = 1.01843279185253784000;

                                    tempGPSl2 = 0.19203948631027648;

                                    sdObsDatas[k].GetPhaseModSdf(tempGPSl1, ipos, RefSite_Pos, walk, out modval1, out modval2);
                                    double gpsttpAnte = AntennaHeightCorrection(1, 0, 0.19203948631027648, 0.2483493695843067, sdObsDatas[k].AEle[ipos], sdObsDatas[k].BEle[ipos]);

                                    modval2 -= gpsttpAnte;
                                    sinelab1 = sdObsDatas[k].L1[ipos] - modval2 / tempGPSl2 - (sdObsDatas[k].L1[refsatcmp] - cmpmod1 / tempGPSl2);//观测历元间一次差减参考星一次差

                                }
                                #endregion

                                else
                                {
                                    // The system is not matched or its reference is absent: count
                                    // drift and leave the satellite uncorrected at this epoch.
                                    nsdrift1[ipos]++;
                                    n[ipos] = 0; 
                                    continue;
                                }

                                // Without a previous residual l1lab stays 0, so the first epoch of
                                // a segment never flags a jump.
                                if (refsatres[ipos, 0] >= 0)
                                {
                                    l1lab = sinelab1 - refsatres[ipos, 4];
                                }
                            }

                            // The L2 branch mirrors L1. In L1-only mode it is skipped, and l2lab
                            // and sinelab2 stay 0.
                            if (nfreq == 2 || usedsolvemode == StaticSloveMode.L2)
                            {
                                #region GPS

                                if (ipos<35&&Hasgps)
                                {
                                    tempGPSl1 = 1.6469444444444445;
                                    tempGPSl2 = 0.24421021342456825;

                                    sdObsDatas[k].GetPhaseModSdf(tempGPSl1, ipos, RefSite_Pos, walk, out modval1, out modval2);
                                    double gpsttpAnte = AntennaHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825, sdObsDatas[k].AEle[ipos], sdObsDatas[k].BEle[ipos]);

                                    modval2 -= gpsttpAnte;
                                    sinelab2 = sdObsDatas[k].L2[ipos] - modval2 / tempGPSl2 - (sdObsDatas[k].L2[refsat] - gpsmod2 / tempGPSl2);//观测历元间一次差减参考星一次差
                                }
                                #endregion

                                #region GLO
                                else if (ipos > 35 && ipos < 67 && Hasglo)
                                {
                                    tempGPSl1 =  2.48194817640e+18 / (Constant.GetGloL2Fre(sdObsDatas[k].channel[ipos]) * Constant.GetGloL2Fre(sdObsDatas[k].channel[ipos]));

                                    tempGPSl2 = Constant.GetGloL2B2(sdObsDatas[k].channel[ipos]);
                                    sdObsDatas[k].GetPhaseModSdf(tempGPSl1, ipos, RefSite_Pos, walk, out modval1, out modval2);
                                    double gpsttpAnte = AntennaHeightCorrection(0, 1, Constant.GetGloL1B1(sdObsDatas[k].channel[ipos]), Constant.GetGloL2B2(sdObsDatas[k].channel[ipos]), sdObsDatas[k].AEle[ipos], sdObsDatas[k].BEle[ipos]);

                                    modval2 -= gpsttpAnte;
                                    sinelab2 = (tempGPSl2 * sdObsDatas[k].L2[ipos] - modval2 - (GLOWave2 * sdObsDatas[k].L2[refsatglo] - sateleweight2)) / tempGPSl2;//观测历元间一次差减参考星一次差
                                   
                                }
                                #endregion

                                #region 北斗二
                                else if (ipos > 67 && Hascmp)
                                {
                                    tempGPSl1 =1.7032461936225223;

                                    tempGPSl2 = 0.2483493695843067;

                                    sdObsDatas[k].GetPhaseModSdf(tempGPSl1, ipos, RefSite_Pos, walk, out modval1, out modval2);

                                    double gpsttpAnte = AntennaHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067, sdObsDatas[k].AEle[ipos], sdObsDatas[k].BEle[ipos]);

                                    modval2 -= gpsttpAnte;
                                    sinelab2 = sdObsDatas[k].L2[ipos] - modval2 / tempGPSl2 - (sdObsDatas[k].L2[refsatcmp] - cmpmod2 / tempGPSl2);//观测历元间一次差减参考星一次差

                                }
                                #endregion

                                else
                                {
                                    nsdrift1[ipos]++;
                                    n[ipos] = 0; 
                                    continue;
                                }

                                if (refsatres2[ipos, 0] >= 0)
                                {
                                    l2lab = sinelab2 - refsatres2[ipos, 4];
                                }
                            }
                            // Uses the smaller of this satellite's pass threshold and Cyclelimit.
                            thres = lastres[ipos];

                            if (Staticline.SolveConfig.Cyclelimit < thres)
                            {
                                thres = Staticline.SolveConfig.Cyclelimit;
                            }
                            ///探测出现周跳的站星组合
                            if (Math.Abs(l1lab) > thres || Math.Abs(l2lab) > thres)
                            {
                                #region //周跳修复
                                // A jump after a clean run shorter than MinSloveEpoch means the
                                // run is too short to keep. The satellite is removed from those n
                                // preceding epochs and a new segment starts at k; e.g. n = 5 and k
                                // = 100 drop epochs 95..99, and the old segment ends at 94.
                                if (n[ipos] > 0 && n[ipos] < Staticline.SolveConfig.MinSloveEpoch)
                                {
                                    for (int i2 = k - n[ipos]; i2 < k; i2++)
                                    {
                                        if (sdObsDatas[i2].prnForSolve.Contains(ipos))
                                        {
                                            sdObsDatas[i2].prnForSolve.Remove(ipos);
                                            drpprn[ipos]++;
                                            // Undoes the residual count of each dropped epoch,
                                            // twice in dual-frequency mode.
                                            nres[ipos]--;
                                            if (nfreq == 2)
                                            {
                                                drpprn[ipos]++;
                                                nres[ipos]--;
                                            }
                                        }
                                    }

                                    // The old segment ends one epoch before the dropped run began.
                                    refepochforlocalcompute[ipos] = k - n[ipos] - 1;
                                    n[ipos] = 1;
                                    nsdrift1[ipos] = 0;
                                    // The jump epoch becomes the new reference for later
                                    // differences. Its own jump is zeroed, so it adds nothing to
                                    // the RMS.
                                    refsatres[ipos, 0] = k;
                                    refsatres[ipos, 4] = sinelab1;
                                    refsatres2[ipos, 0] = k;
                                    refsatres2[ipos, 4] = sinelab2;
                                    l2lab = 0;
                                    l1lab = 0;

                                    // The segment that ended before the dropped run is kept only
                                    // if it is long enough.
                                    if (refepochforlocalcompute[ipos] - startepoch[ipos] >= Staticline.SolveConfig.MinSloveEpoch - 1 && refepochforlocalcompute[ipos] > -1 && startepoch[ipos] > -1)
                                    {
                                        AmbiguityParm ambiguityparm2 = new AmbiguityParm(ipos, startepoch[ipos], refepochforlocalcompute[ipos]);
                                        AmbParmList.Add(ambiguityparm2);
                                    }
                                    startepoch[ipos] = k;
                                }
                                else if (nsdrift1[ipos] >= Staticline.SolveConfig.MinSloveEpoch)
                                {

										// The nsdrift1 drift epochs before a jump are removed and
										// a new segment starts at k, as in the branch above but
										// without adjusting nres.
										for (int i2 = k - nsdrift1[ipos]; i2 < k; i2++)
										{
											if (sdObsDatas[i2].prnForSolve.Contains(ipos))
											{
												sdObsDatas[i2].prnForSolve.Remove(ipos);
												drpprn[ipos]++;
												if (nfreq == 2)
												{
													drpprn[ipos]++;
												}
											}
										}

									n[ipos] = 1;
                                    refepochforlocalcompute[ipos] = k - nsdrift1[ipos] - 1;
                                    nsdrift1[ipos] = 0;
                                    refsatres[ipos, 0] = k;
                                    refsatres[ipos, 4] = sinelab1;
                                    refsatres2[ipos, 0] = k;
                                    refsatres2[ipos, 4] = sinelab2;
                                    l2lab = 0;
                                    l1lab = 0;

                                    if (refepochforlocalcompute[ipos] - startepoch[ipos] >= Staticline.SolveConfig.MinSloveEpoch - 1 && refepochforlocalcompute[ipos] > -1 && startepoch[ipos] > -1)
                                    {
                                        AmbiguityParm ambiguityparm2 = new AmbiguityParm(ipos, startepoch[ipos], refepochforlocalcompute[ipos]);
                                        AmbParmList.Add(ambiguityparm2);
                                    }
                                    startepoch[ipos] = k;
                                }
                                else
                                {
                                    // Otherwise the jump is treated as an integer slip at this
                                    // epoch, and the epoch counts as drift.
                                    nsdrift1[ipos]++;
                                    n[ipos] = 0;

                                    bool findcycleslip1 = false;

                                    if (Math.Abs(l1lab) > thres)
                                    {
                                        // Only GPS and BeiDou jumps above 0.7 are rounded into a
                                        // slip; e.g. l1lab 2.96 gives slip 3 and a leftover of
                                        // -0.04. Smaller jumps and every GLONASS jump drop the
                                        // satellite at this epoch instead.
                                        if (Math.Abs(l1lab) > 0.7 && (ipos < 35 || ipos > 67))

                                        {
                                            findcycleslip1 = true;
                                            l1slip[ipos] = Math.Round(l1lab);
                                            nslip1[ipos]++;
                                        }
                                        else
                                        {
                                            // Removal shifts the list, hence pnr_i--. The continue
                                            // skips the reference update, so the next epoch is
                                            // compared with the last accepted one.
                                            if (sdObsDatas[k].prnForSolve.Contains(ipos))
                                            {
                                                sdObsDatas[k].prnForSolve.Remove(ipos);
                                                pnr_i--;
                                            }
                                            drpprn[ipos]++;
                                            if (nfreq == 2)
                                            {
                                                drpprn[ipos]++;
                                            }
                                            continue;
                                        }
                                    }


                                    // L2 is repaired the same way. If L2 cannot be repaired, an L1
                                    // slip already counted is withdrawn and the satellite is
                                    // dropped at this epoch.
                                    if (Math.Abs(l2lab) > thres)
                                    {
                                        if (Math.Abs(l2lab) > 0.7 && (ipos < 35 || ipos > 67))
                                        {
                                            l2slip[ipos] = Math.Round(l2lab);
                                            nslip2[ipos]++;
                                        }
                                        else
                                        {
                                            if (findcycleslip1)
                                            {
                                                l1slip[ipos] = 0;
                                                nslip1[ipos]--;
                                            }
                                            if (sdObsDatas[k].prnForSolve.Contains(ipos))
                                            {
                                                sdObsDatas[k].prnForSolve.Remove(ipos);
                                                pnr_i--;
                                            }
                                            drpprn[ipos]++;
                                            if (nfreq == 2)
                                            {
                                                drpprn[ipos]++;
                                            }
                                            continue;
                                        }
                                    }
                                }

                                #endregion
                            }
                            else//如果无周跳，累计解值

                            {
                                #region //无周跳发生的情况

                                // No jump: extend the clean run and end any drift run.
                                n[ipos]++;
                                nsdrift1[ipos] = 0;

                                #endregion//

                            }


                            // Opens a segment at the first accepted epoch and moves its end to k.
                            if (startepoch[ipos] == -1)
                            {
                                startepoch[ipos] = k;
                            }
                            refepochforlocalcompute[ipos] = k;

                            // The leftover after removing the integer slip is what enters the RMS.
                            l1lab -= l1slip[ipos];
                            l2lab -= l2slip[ipos];

                            sumres[ipos] += l1lab * l1lab + l2lab * l2lab;



                            // The stored residuals are pre-correction values. Next epoch's L1/L2
                            // are read before they are corrected, so differencing two uncorrected
                            // values leaves out the slip already found.
                            refsatres[ipos, 0] = k;
                            refsatres[ipos, 4] = sinelab1;
                            refsatres2[ipos, 0] = k;
                            refsatres2[ipos, 4] = sinelab2;

                            // The cumulative slip of this pass is subtracted from this epoch's
                            // phase. Every epoch after a slip is shifted by the same integer, so
                            // the series becomes continuous.
                            sumslip1[ipos] += l1slip[ipos];
                            sumslip2[ipos] += l2slip[ipos];

                            sdObsDatas[k].L1[ipos] -= sumslip1[ipos];
                            sdObsDatas[k].L2[ipos] -= sumslip2[ipos];

                            // Only non-zero residuals count toward nres, so segment starts and
                            // reset epochs do not lower the RMS.
                            if (Math.Abs(l1lab) != 0)
                            {
                                nres[ipos]++;
                            }

                            if ((nfreq == 2 || usedsolvemode == StaticSloveMode.L2) && Math.Abs(l2lab) != 0)
                            {
                                nres[ipos]++;
                            }
                        }

                    #endregion
                }
                // After the last epoch, still-open segments are closed with the same length rule.
                for (int prn = 0; prn < startepoch.Length; prn++)
                {
                    {
                        if ((refepochforlocalcompute[prn] - startepoch[prn]) >= Staticline.SolveConfig.MinSloveEpoch - 1 && refepochforlocalcompute[prn] > -1 && startepoch[prn] > -1)
                        {
                            AmbiguityParm ambiguityparm2 = new AmbiguityParm(prn, startepoch[prn], refepochforlocalcompute[prn]);
                            AmbParmList.Add(ambiguityparm2);
                        }
                    }
                }
                // Ordering comes from AmbiguityParm's own comparison.
                AmbParmList.Sort();
                for (int a = 0; a < 103; ++a)
                {
                    int satidx = a;

                    // sloveprn/sloveprn2 accumulate repaired slip counts over all passes.
                    sloveprn[satidx] = sloveprn[satidx] + nslip1[satidx];
                    sloveprn2[satidx] = sloveprn2[satidx] + nslip2[satidx];
                }

                bool jump = true;
                // Computes the new RMS per satellite. A satellite with no residuals keeps its
                // previous value, which then counts as converged.
                for (k = 0; k < sumres.Length; k++) /* set new limits based
				      * on current computations */
                {
                    if (nres[k] > 0)
                    {
                        sumres[k] = Math.Sqrt(sumres[k] / nres[k]);
                    }
                    else sumres[k] = lastres[k] / Staticline.SolveConfig.GrossErrorTolerance;

                    // A satellite is not converged when its scaled RMS differs by 0.001 or more
                    // from the threshold used in this pass, and its segments are removed for the
                    // next pass to rebuild. E.g. with tolerance 3, threshold 0.30 and new RMS
                    // 0.12, 0.36 differs by 0.06.
                    if (Math.Abs(lastres[k] - sumres[k] * Staticline.SolveConfig.GrossErrorTolerance) >= 0.001)
                    {
                        jump = false;
                        for (int j2 = 0; j2 < AmbParmList.Count; j2++)
                        {
                            if (AmbParmList[j2].Prn == k)
                            {
                                AmbParmList.RemoveAt(j2);
                                j2--;
                            }
                        }


                    }
                    else
                    {
                        // A converged satellite with residuals is frozen. In later passes it gets
                        // nres 0, keeps its RMS and is not added again.
                        if (nres[k] != 0)
                        {
                            Satlistoffixedslips.Add(k);
                        }
                    }
                }
                // Stops when no satellite changed in this pass.
                if (jump)
                {
                    break;
                }
                #endregion
            }
        }

        #endregion
        #region GLO模糊度整数特性
        /// <summary>
        /// 处理GLO数据时,计算GLOL1L2基线的基线向量,以方便以后的区分模糊度
        /// </summary>
        public void iFixGLOSdRefAm()
        {
            // Walks backwards so that RemoveAt does not shift entries not yet visited.
            for (int findgloambstart = AmbParmList.Count - 1; findgloambstart >= 0; findgloambstart--)
            {
                int prn = AmbParmList[findgloambstart].Prn;
                // Only PRNs 36..66 are processed; other entries are left untouched.
                if (prn > 35 && prn < 67)
                {
                    int start, end;
                    start = AmbParmList[findgloambstart].StartIndex;
                    end = AmbParmList[findgloambstart].EndIndex;
                    List<double> GLOAmbL1 = new List<double>();
                    List<double> GLOAmbL2 = new List<double>();
                    // For each epoch of the segment, samples the period's GLONASS reference
                    // satellite rather than the entry's own PRN. Epochs outside any period, or in
                    // a period without a GLONASS reference, add no sample.
                    for (int etofind = start; etofind <= end; etofind++)
                    {
                        int refslocalnumber = -1;

                        for (int i = 0; i < m_StaPeriodList.Count; i++)
                        {
                            if (etofind >= m_StaPeriodList[i].StartIndex && etofind <= m_StaPeriodList[i].EndIndex)
                            {
                                refslocalnumber = i;

                                break;
                            }
                        }

                        if (refslocalnumber == -1) continue;

                        int GPSrefsat = -1;

                        if (m_StaPeriodList[refslocalnumber].RefSateGlo == -1)
                        {
                            continue;
                        }
                        else
                        {
                            GPSrefsat = m_StaPeriodList[refslocalnumber].RefSateGlo;

                            double l1wavegps = Constant.GetGloL1B1(sdObsDatas[etofind].channel[GPSrefsat]);
                            double l2wavegps = Constant.GetGloL2B2(sdObsDatas[etofind].channel[GPSrefsat]);
                            // One float sample per epoch: L1 scaled by the channel's GetGloL1B1
                            // value, minus CA, then scaled back. L2 uses GetGloL2B2 and CY.
                            double sdl1 = (sdObsDatas[etofind].L1[GPSrefsat] * l1wavegps - sdObsDatas[etofind].CA[GPSrefsat]) / l1wavegps;
                            double sdl2 = (sdObsDatas[etofind].L2[GPSrefsat] * l2wavegps - sdObsDatas[etofind].CY[GPSrefsat]) / l2wavegps;
                            GLOAmbL1.Add(sdl1);
                            GLOAmbL2.Add(sdl2);
                        }
                    }
                    double meanGLOAmbL1, sumGLOAmbL1 = 0;
                    for (int i = 0; i < GLOAmbL1.Count; i++)
                    {
                        sumGLOAmbL1 += GLOAmbL1[i];
                    }
                    // Population mean and standard deviation of the L1 samples.
                    meanGLOAmbL1 = sumGLOAmbL1 / GLOAmbL1.Count;

                    double sd = 0;
                    for (int i = 0; i < GLOAmbL1.Count; i++)
                    {
                        sd += Math.Pow(GLOAmbL1[i] - meanGLOAmbL1, 2);
                    }
                    double sdGLOAmbL1 = Math.Sqrt(sd / GLOAmbL1.Count);

                    bool jump = true;

                    // First trimming pass removes samples more than 3.5 deviations from the mean;
                    // it walks backwards so removals do not shift unvisited samples. If all
                    // samples are equal the deviation is 0 and nothing is removed.
                    for (int i = GLOAmbL1.Count - 1; i >= 0; i--)
                    {
                        double iabsuse = Math.Abs(GLOAmbL1[i] - meanGLOAmbL1);

                        if (iabsuse > 3.5 * sdGLOAmbL1)
                        {
                            jump = false;
                            GLOAmbL1.RemoveAt(i);
                        }
                    }

                    // Recomputes mean and deviation and trims again until a pass removes nothing;
                    // the final mean is taken over the trimmed set.
                    for (; ; )
                    {
                        sumGLOAmbL1 = 0;
                        for (int i = 0; i < GLOAmbL1.Count; i++)
                        {
                            sumGLOAmbL1 += GLOAmbL1[i];
                        }
                        meanGLOAmbL1 = sumGLOAmbL1 / GLOAmbL1.Count;

                        sd = 0;
                        for (int i = 0; i < GLOAmbL1.Count; i++)
                        {
                            sd += Math.Pow(GLOAmbL1[i] - meanGLOAmbL1, 2);
                        }
                        sdGLOAmbL1 = Math.Sqrt(sd / GLOAmbL1.Count);

                        jump = true;

                        for (int i = GLOAmbL1.Count - 1; i >= 0; i--)
                        {
                            double iabsuse = Math.Abs(GLOAmbL1[i] - meanGLOAmbL1);

                            if (iabsuse > 3.5 * sdGLOAmbL1)
                            {
                                jump = false;
                                GLOAmbL1.RemoveAt(i);
                            }
                        }

                        if (jump)
                        {
                            break;
                        }

                    }
                    // If at least MinSloveEpoch - 1 samples remain, RefSdAM1 becomes the rounded
                    // mean (e.g. 12.4 gives 12). Otherwise the entry is dropped and its L2 is not
                    // examined.
                    if (GLOAmbL1.Count >= (Staticline.SolveConfig.MinSloveEpoch - 1))
                    {
                        AmbParmList[findgloambstart].RefSdAM1 = Math.Round(meanGLOAmbL1);
                    }
                    else
                    {
                        AmbParmList.RemoveAt(findgloambstart);
                        continue;
                    }

                    #region l2
                    // L2 is trimmed the same way, starting from its own untrimmed samples and
                    // independent of the L1 trimming.
                    sumGLOAmbL1 = 0;
                    for (int i = 0; i < GLOAmbL2.Count; i++)
                    {
                        sumGLOAmbL1 += GLOAmbL2[i];
                    }
                    meanGLOAmbL1 = sumGLOAmbL1 / GLOAmbL2.Count;

                    sd = 0;
                    for (int i = 0; i < GLOAmbL2.Count; i++)
                    {
                        sd += Math.Pow(GLOAmbL2[i] - meanGLOAmbL1, 2);
                    }
                    sdGLOAmbL1 = Math.Sqrt(sd / GLOAmbL2.Count);

                    jump = true;

                    for (int i = GLOAmbL2.Count - 1; i >= 0; i--)
                    {
                        double iabsuse = Math.Abs(GLOAmbL2[i] - meanGLOAmbL1);

                        if (iabsuse > 3.5 * sdGLOAmbL1)
                        {
                            jump = false;
                            GLOAmbL2.RemoveAt(i);
                        }
                    }

                    for (; ; )
                    {
                        sumGLOAmbL1 = 0;
                        for (int i = 0; i < GLOAmbL2.Count; i++)
                        {
                            sumGLOAmbL1 += GLOAmbL2[i];
                        }
                        meanGLOAmbL1 = sumGLOAmbL1 / GLOAmbL2.Count;

                        sd = 0;
                        for (int i = 0; i < GLOAmbL2.Count; i++)
                        {
                            sd += Math.Pow(GLOAmbL2[i] - meanGLOAmbL1, 2);
                        }
                        sdGLOAmbL1 = Math.Sqrt(sd / GLOAmbL2.Count);

                        jump = true;

                        for (int i = GLOAmbL2.Count - 1; i >= 0; i--)
                        {
                            double iabsuse = Math.Abs(GLOAmbL2[i] - meanGLOAmbL1);

                            if (iabsuse > 3.5 * sdGLOAmbL1)
                            {
                                jump = false;
                                GLOAmbL2.RemoveAt(i);
                            }
                        }

                        if (jump)
                        {
                            break;
                        }

                    }

                    // A failing L2 check removes the entry even though RefSdAM1 has already been
                    // set.
                    if (GLOAmbL2.Count >= (Staticline.SolveConfig.MinSloveEpoch - 1))
                    {
                        AmbParmList[findgloambstart].RefSdAM2 = Math.Round(meanGLOAmbL1);
                    }
                    else
                    {
                        AmbParmList.RemoveAt(findgloambstart);
                    }
                    #endregion
                }
            }
        }
        #endregion
        #endregion
    }
}
