/*
 * Computes a fixed-ambiguity baseline by iterated weighted least squares on double-differenced
 * carrier phase, using the frequency combination chosen by the mode. It first picks the
 * combination coefficients and wavelengths. Then, for up to 10 passes, it walks every
 * single-difference epoch and finds its solve period and reference satellites. For each other
 * satellite it subtracts the fixed ambiguity held in sresult.AmFixedList, plus the one from the
 * stored Lw result in Lc mode. It weights the residual through CalPxishu_Yang and sums a 3x3
 * normal system for the rover position. On convergence or after the last pass it fills sresult's
 * baseline, covariances, lengths and statistics, appends sresult to StaticResultList and moves
 * MovSite_Pos.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using QUADATIA.CoordLib;
using GPSData;
using Algorithm;
using Position;

namespace PostProcess
{
    /// <summary>
    /// 基线静态解算高级类
    /// </summary>
    public partial class StaticSloveAd
    {
        /// <summary>
        /// 固定解算
        /// </summary>
        /// <param name="SolvModeUsed">解算模式</param>
        /// <param name="sresult">固定解</param>
        /// <returns>解算是否成功</returns>
        public bool iFixSolve(StaticSloveMode SolvModeUsed, ref StaticSloveFixedResult sresult)
        {
            //组合观测值前的计算因子
            double da1 = 0;
            double db1 = 0;
            double da1_GLO = 0;
            double db1_GLO = 0;
            double da2 = 0;
            double db2 = 0;

            // Rejects a result object prepared for a different mode and returns false before any
            // state is changed.
            if (sresult.SolveMode != SolvModeUsed) 
                return false;

            //i) 参数初始化
            StaticSloveFixedResult sresult_Phs = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);
            //===设置不同解算方案和观测值组合系数
            if (SolvModeUsed == StaticSloveMode.L1 || SolvModeUsed == StaticSloveMode.L1L2)//L1及L1L2解算时
            {
                // Each combined phase in cycles is da*L1 + db*L2: GPS uses da1/db1, CMP da2/db2
                // and GLO da1_GLO/db1_GLO. L1 and L1L2 both start from pure L1 (1, 0). A mode
                // outside the five handled here keeps every coefficient at 0.
                da1 = 1;
                db1 = 0;
                da1_GLO = 1;
                db1_GLO = 0;
                da2 = 1;
                db2 = 0;
            }
            else if (SolvModeUsed == StaticSloveMode.L2)
            {
                // Pure L2 observation (0, 1) for every system.
                da1 = 0;
                db1 = 1;
                da1_GLO = 0;
                db1_GLO = 1;
                da2 = 0;
                db2 = 1;
            }
            else if (SolvModeUsed == StaticSloveMode.Lw)
            {
                // Wide-lane style difference L1 - L2 (1, -1).
                da1 = 1;
                db1 = -1;
                da1_GLO = 1;
                db1_GLO = -1;
                da2 = 1;
                db2 = -1;
            }
            else if (SolvModeUsed == StaticSloveMode.Ln)
            {
                // Sum L1 + L2 (1, 1) for every system.
                da1 = 1;//窄巷
                db1 = 1;
                da1_GLO = 1;
                db1_GLO = 1;
                da2 = 1;
                db2 = 1;
            }
            else if (SolvModeUsed == StaticSloveMode.Lc)
            {
                // Lc residuals subtract an ambiguity taken from the earlier Lw fixed result, so
                // without that result the solve fails at once.
                if (sresult_Phs == null)  //如果之前没有做宽巷解算，返回失败
                    return false;
                //各系统无电离层组合
                da1 = 2.54572778016316;
                db1 = -1.983683984542722;
                // GLO Lc coefficients stay 0 here because each GLO satellite has its own channel
                // frequencies. They are computed per satellite inside the epoch loop with
                // f1²/(f1²-f2²) and -f1·f2/(f1²-f2²).
                da1_GLO = 0;
                db1_GLO = 0;
                da2 = 2.4871683136169254;
                db2 = -1.9232363106605321;
            }
            //==构造观测组合值波长和电离层影响系数
            //GPS
            double db3 = 0.5620437956204379 ;
            double db4 = 1.983683984542722;
            // GPS and CMP wavelengths and ion coefficients are fixed for the whole solve. The GLO
            // ones start at 0 and are set per satellite from its channel frequencies.
            double GPSlamda = GetCombinedWavelength(da1, db1, 1.57542e+09, 1.2276e+09);//单差组合值波长
            double GLOlamda = 0;//单差组合值波长
            double CMPlamda = GetCombinedWavelength(da2, db2, 1.561098e+09, 1.20714e+09);
            // The ion coefficient is handed to GetPhaseModSdf, which returns the modeled partials
            // and correction term of a satellite's single difference.
            double ionCoef = GetCombinedIoef(da1, db1, 1.57542e+09, 1.2276e+09);//组合值电离层系数
            double ionCoef_GLO = 0;//组合值电离层系数
            double ionCoef_CMP = GetCombinedIoef(da2, db2, 1.561098e+09, 1.20714e+09);
            // baseline starts from MovSite_Pos.Clone() and is the estimate refined on every pass;
            // MovSite_Pos itself is only assigned after the loop succeeds.
            SpatialPosition baseline = MovSite_Pos.Clone();//基线

            // Receives the scaled inverse normal matrix of each successful pass; its last value
            // becomes sresult.DXYZ.
            Matrix DXYZ = new Matrix();

            //ii) 整周模糊度参考卫星初始化
            int irefPrn = -1;
            int irefPrn_GLO = -1;
            int irefPrn_CMP = -1;

            // Mq scales residuals into standardized values before weighting. The first pass uses
            // 35; each later pass uses the unweighted RMS of the pass before.
            double Mq = 35;
            // squarebb sums weighted squared residuals and squareqq unweighted ones; both are
            // reset at the top of every pass.
            double squarebb = 0;
            double squareqq = 0;
            int num_Used = 0; //参与平差的观测值数
            int num_Deleted = 0;//剔除的观测值个数
            int n_Iterate = 0;//迭代次数
            int i1, j1;
            // At most 10 passes; a correction norm below 0.001 breaks out early. If no pass
            // converges, the tenth estimate is still used.
            while (n_Iterate < 10)
            {
                // With no fixed ambiguities there is nothing to subtract from the phases, so the
                // solve fails.
                if (sresult.AmFixedList.Count < 1) return false;

                //重置模糊度统计信息
                for (i1 = 0; i1 < sresult.AmFixedList.Count; i1++)
                {
                    // These per-ambiguity counters and sums are rebuilt from the current pass's
                    // residuals and turned into RMS values after the epoch loop, so they must
                    // start at zero.
                    sresult.AmFixedList[i1].CombinRms = 0;
                    sresult.AmFixedList[i1].L2Rms = 0;
                    sresult.AmFixedList[i1].RelatedCombinObsNum = 0;
                    sresult.AmFixedList[i1].RelatedL2ObsNum = 0;
                    sresult.AmFixedList[i1].DeletedCombinObsNum = 0;
                    sresult.AmFixedList[i1].DeletedL2ObsNum = 0;
                }

                // A new list each pass means only the final pass's residuals remain in sresult.
                sresult.Reslist = new ResidualList();

                num_Used = 0;
                num_Deleted = 0;

                squarebb = 0;
                squareqq = 0;
                // 整理双差法方程N、W、WW
                Matrix N = new Matrix(3, 3);  // 法方程左边系数矩阵；
                Matrix W = new Matrix(3, 1);	 // 法方程右边自由项；
                Matrix WW = new Matrix(3, 1); 

                // Periods and ambiguity arcs are matched to an epoch by its index i1 in
                // sdObsDatas, inside an inclusive StartIndex..EndIndex range.
                for (i1 = 0; i1 < sdObsDatas.Count; i1++)
                {
                    //查找历元所在的解算时段
                    int iTemp = -1;
                    // The first period whose range covers the epoch is used; an epoch covered by
                    // no period is skipped.
                    for (j1 = 0; j1 < m_StaPeriodList.Count; j1++)
                    {
                        if (i1 >= m_StaPeriodList[j1].StartIndex && i1 <= m_StaPeriodList[j1].EndIndex)
                        {
                            iTemp = j1;//第j1个解算时段内
                            break;
                        }
                    }

                    if (iTemp == -1) continue;
                    // A reference of -1 marks a system with no reference satellite; a period with
                    // none in any system contributes nothing.
                    if (m_StaPeriodList[iTemp].RefSate == -1 && m_StaPeriodList[iTemp].RefSateGlo == -1 && m_StaPeriodList[iTemp].RefSateCmp == -1) continue;
                    irefPrn = m_StaPeriodList[iTemp].RefSate;//参考卫星号,GPS
                    irefPrn_GLO = m_StaPeriodList[iTemp].RefSateGlo;//参考卫星号,GLO
                    irefPrn_CMP = m_StaPeriodList[iTemp].RefSateCmp;//参考卫星号,CMP

                    // Only element 1 of each ext array is written, holding the modeled term for
                    // the reference satellite. The three-element dPhaseMod arrays hold the
                    // partials used to form design rows.
                    double[] ext_n = new double[3];
                    double[] ext_n_GLO = new double[3];
                    double[] ext_n_CMP=new double[3];
                    //基准站接收机相位观测值改正数
                    double[] dPhaseMod_n = new double[3];
                    double[] dPhaseMod_n_GLO = new double[3];
                    double[] dPhaseMod_n_CMP = new double[3];
                    
                    double[] dPhaseMod_m = new double[3];
                    double[] dPhaseMod_m_GLO = new double[3];
                    double[] dPhaseMod_m_CMP = new double[3];
                    double wave_GLO = 0;
                    bool flag_n = false;
                    bool flag_n_GLO = false;
                    bool flag_n_CMP = false;
                    // The GPS reference term is the modeled value minus AntennaHeightCorrection
                    // for the current combination. The two constants fill the slots that the GLO
                    // branch fills with 2.99792458e+08 divided by each frequency.
                    if (sdObsDatas[i1].prnForSolve.Contains(irefPrn))
                    {
                        sdObsDatas[i1].GetPhaseModSdf(ionCoef, irefPrn, RefSite_Pos, baseline, out dPhaseMod_n, out ext_n[1]);
                        double reltocorr = AntennaHeightCorrection(da1, db1, 0.19029367279836487, 0.24421021342456825,
                            sdObsDatas[i1].AEle[irefPrn], sdObsDatas[i1].BEle[irefPrn]);
                        ext_n[1] -= reltocorr;
                        flag_n = true;
                    }
                    if (sdObsDatas[i1].prnForSolve.Contains(irefPrn_GLO))
                    {
                        // GLO frequencies come from the reference satellite's channel. In Lc mode
                        // the coefficients are recomputed here and are overwritten again for each
                        // GLO satellite below.
                        double n_freqL_1 = GPSData.Constant.GetGloL1Fre((int)sdObsDatas[i1].channel[irefPrn_GLO]), n_freqL_2 = GPSData.Constant.GetGloL2Fre((int)sdObsDatas[i1].channel[irefPrn_GLO]);


                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            da1_GLO = Math.Pow(n_freqL_1, 2) / (Math.Pow(n_freqL_1, 2) - Math.Pow(n_freqL_2, 2));
                            db1_GLO = -n_freqL_1 * n_freqL_2 / (Math.Pow(n_freqL_1, 2) - Math.Pow(n_freqL_2, 2));
                        }
                        ionCoef_GLO = GetCombinedIoef(da1_GLO, db1_GLO, n_freqL_1, n_freqL_2);


                        sdObsDatas[i1].GetPhaseModSdf(ionCoef_GLO, irefPrn_GLO, RefSite_Pos, baseline, out dPhaseMod_n_GLO, out ext_n_GLO[1]);
                        double reltocorr = AntennaHeightCorrection(da1_GLO, db1_GLO, 2.99792458e+08 / n_freqL_1, 2.99792458e+08 / n_freqL_2,
                            sdObsDatas[i1].AEle[irefPrn_GLO], sdObsDatas[i1].BEle[irefPrn_GLO]);
                        ext_n_GLO[1] -= reltocorr;
                        // wave_GLO keeps the reference's combined wavelength, because the other
                        // GLO satellites can have a different one and the residual must use both.
                        wave_GLO = GetCombinedWavelength(da1_GLO, db1_GLO, n_freqL_1, n_freqL_2);  //GLO参考卫星组合波长
                        flag_n_GLO = true;
                    }
                    if (sdObsDatas[i1].prnForSolve.Contains(irefPrn_CMP))
                    {
                        // The CMP reference is handled like GPS, using da2/db2 and its own
                        // constants.
                        sdObsDatas[i1].GetPhaseModSdf(ionCoef_CMP, irefPrn_CMP, RefSite_Pos, baseline, out dPhaseMod_n_CMP, out ext_n_CMP[1]);
                        double reltocorr = AntennaHeightCorrection(da2, db2, 0.19203948631027648, 0.2483493695843067,
                            sdObsDatas[i1].AEle[irefPrn_CMP], sdObsDatas[i1].BEle[irefPrn_CMP]);
                        ext_n_CMP[1] -= reltocorr;
                        flag_n_CMP = true;
                    }
                    // With no reference observed in any system, no double difference can be formed
                    // for this epoch.
                    if (flag_n == false && flag_n_GLO == false && flag_n_CMP == false) continue;  //参考卫星均不可用时跳过该历元

                    //变量saPrnOrder代表除去双差参考星后的双差卫星总数;key对应卫星号
                    SortedList<int, int[]> saPrnOrder = new SortedList<int, int[]>();//模糊度固定及浮点解列表索引值

                        //找出模糊度列表中的相对应的卫星
                    for (j1 = 0; j1 < sdObsDatas[i1].prnForSolve.Count; j1++)
                    {
                        // Each non-reference satellite gets three indices: its entry in
                        // sresult.AmFixedList, its entry in the Lw result (Lc only), and its entry
                        // in AmbParmList.
                        int iPrn = sdObsDatas[i1].prnForSolve[j1];
                        if (iPrn == irefPrn || iPrn == irefPrn_GLO|| iPrn == irefPrn_CMP) continue;
                        int ifind = -1;
                        int ifind_GLO = -1;
                        int ifind_CMP = -1;
                        //模糊度查找
                        for (int k1 = 0; k1 < sresult.AmFixedList.Count; k1++)
                        {
                            //判断历元及卫星是否匹配
                            if (sresult.AmFixedList[k1].Prn == iPrn &&
                                i1 >= sresult.AmFixedList[k1].StartIndex && i1 <= sresult.AmFixedList[k1].EndIndex)
                            {
                                // The first entry with the same Prn whose index range covers the
                                // epoch is taken.
                                ifind = k1; //固定解模糊度索引
                                break;
                            }
                        }
                        // The Lw ambiguity index is stored in ifind_GLO and ends up in slot 1 of
                        // aIndex.
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            ifind_GLO = -1;
                            for (int k1 = 0; k1 < sresult_Phs.AmFixedList.Count; k1++)
                            {
                                //判断历元及卫星是否匹配
                                if (sresult_Phs.AmFixedList[k1].Prn == iPrn && 
                                    i1 >= sresult_Phs.AmFixedList[k1].StartIndex && i1 <= sresult_Phs.AmFixedList[k1].EndIndex )
                                {
                                    ifind_GLO = k1;  //宽巷解模糊度索引
                                    break;
                                }
                            }
                        }
                        //对应双差模糊度参数的索引
                        for (int k1 = 0; k1 < AmbParmList.Count; k1++)
                        {
                            //判断历元及卫星是否匹配
                            if (AmbParmList[k1].Prn == iPrn && 
                                i1 >= AmbParmList[k1].StartIndex && i1 <= AmbParmList[k1].EndIndex)
                            {
                                // The AmbParmList index lands in slot 2 and supplies
                                // RefSdAM1/RefSdAM2 for the GLO residual.
                                ifind_CMP = k1;
                                break;
                            }
                        }
                        // Satellites without a fixed ambiguity, or in Lc mode without an Lw
                        // ambiguity, are left out of this epoch.
                        if (ifind == -1 || (SolvModeUsed ==StaticSloveMode.Lc && ifind_GLO==-1))
                            continue;
                        // PRNs 36 to 66 are handled as GLO and also need an AmbParmList entry;
                        // other PRNs do not.
                        if (ifind_CMP == -1 && iPrn > 35 && iPrn < 67)  //GLO卫星需要对应的双差模糊度参数
                            continue;
                        int[] aIndex = { ifind, ifind_GLO, ifind_CMP };
                        // SortedList keeps PRNs in ascending order, giving the row order; Add
                        // throws if prnForSolve lists the same PRN twice.
                        saPrnOrder.Add(iPrn, aIndex);
                    }
                    //计算系数矩阵
                    int iRefNum = saPrnOrder.Keys.Count;//丢除参考星后双差查分文件的观测个数

                    // One row per kept satellite. A row whose satellite matches no branch below
                    // stays all zero and adds nothing to N, W or WW.
                    Matrix Bab = new Matrix(iRefNum, 3);//系数阵
                    Matrix mL = new Matrix(iRefNum, 1);//观测值阵
                    Matrix Px = new Matrix(iRefNum, iRefNum);//权阵

                    double q1 = 0;
                    double[] ext_p = new double[3];
                    for (j1 = 0; j1 < iRefNum; j1++)
                    {
                        int iPrn = saPrnOrder.Keys[j1];
                        double gross_d = 0;
                        // Branches split by PRN: below 35 is GPS, 36 to 66 is GLO, above 67 is
                        // CMP. PRNs 35 and 67 match none and reach the final else.
                        if (iPrn < 35 && flag_n)  //GPS
                        {
                            sdObsDatas[i1].GetPhaseModSdf(ionCoef, iPrn, RefSite_Pos, baseline, out dPhaseMod_m, out ext_p[1]);
                            double reltocorr = AntennaHeightCorrection(da1, db1, 0.19029367279836487, 0.24421021342456825,
                                sdObsDatas[i1].AEle[iPrn], sdObsDatas[i1].BEle[iPrn]);
                            ext_p[1] -= reltocorr;

                            // The design row is the satellite's partials minus the reference's,
                            // one column per baseline coordinate.
                            Bab[j1, 0] = dPhaseMod_m[0] - dPhaseMod_n[0];
                            Bab[j1, 1] = dPhaseMod_m[1] - dPhaseMod_n[1];
                            Bab[j1, 2] = dPhaseMod_m[2] - dPhaseMod_n[2];
                            // 计算双差观测值残差
                            gross_d = (GPSlamda * ((sdObsDatas[i1].L1[iPrn] * da1) + (sdObsDatas[i1].L2[iPrn] * db1)) - ext_p[1])
             - (GPSlamda * ((sdObsDatas[i1].L1[irefPrn] * da1) + (sdObsDatas[i1].L2[irefPrn] * db1)) - ext_n[1]);
                            // Example for L1 mode (da1 = 1, db1 = 0): the residual is GPSlamda
                            // times the L1 double difference, minus the modeled terms, minus
                            // NCombinCalued times GPSlamda.
                            if (SolvModeUsed == StaticSloveMode.Lc)  //Lc使用窄巷及宽巷模糊度
                                gross_d -= (db3 * sresult.AmFixedList[saPrnOrder[iPrn][0]].NCombinCalued
                                + db4 * sresult_Phs.AmFixedList[saPrnOrder[iPrn][1]].NCombinCalued) * GPSlamda;
                            else//其它直接扣除组合模糊度
                                gross_d -= sresult.AmFixedList[saPrnOrder[iPrn][0]].NCombinCalued * GPSlamda;
                            q1 = GPSlamda;
                        }
                        else if (iPrn > 35 && iPrn < 67 && flag_n_GLO) //GLO
                        {
                            // Each GLO satellite gets its own frequencies, combined wavelength and
                            // ion coefficient, so the reference's wave_GLO and this satellite's
                            // GLOlamda can differ.
                            double freqL_1 = GPSData.Constant.GetGloL1Fre((int)sdObsDatas[i1].channel[iPrn]), freqL_2 = GPSData.Constant.GetGloL2Fre((int)sdObsDatas[i1].channel[iPrn]);
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                da1_GLO = Math.Pow(freqL_1, 2) / (Math.Pow(freqL_1, 2) - Math.Pow(freqL_2, 2));
                                db1_GLO = -freqL_1 * freqL_2 / (Math.Pow(freqL_1, 2) - Math.Pow(freqL_2, 2));
                            }
                            GLOlamda = GetCombinedWavelength(da1_GLO, db1_GLO, freqL_1, freqL_2);
                            ionCoef_GLO = GetCombinedIoef(da1_GLO, db1_GLO, freqL_1, freqL_2);

                            sdObsDatas[i1].GetPhaseModSdf(ionCoef_GLO, iPrn, RefSite_Pos, baseline, out dPhaseMod_m_GLO, out ext_p[1]);
                            double reltocorr = AntennaHeightCorrection(da1_GLO, db1_GLO, 2.99792458e+08 / freqL_1, 2.99792458e+08 / freqL_2,
                                sdObsDatas[i1].AEle[iPrn], sdObsDatas[i1].BEle[iPrn]);
                            ext_p[1] -= reltocorr;

                            Bab[j1, 0] = dPhaseMod_m_GLO[0] - dPhaseMod_n_GLO[0];
                            Bab[j1, 1] = dPhaseMod_m_GLO[1] - dPhaseMod_n_GLO[1];
                            Bab[j1, 2] = dPhaseMod_m_GLO[2] - dPhaseMod_n_GLO[2];
                            // 计算双差观测值残差
                            gross_d = (GLOlamda * ((sdObsDatas[i1].L1[iPrn] * da1_GLO) + (sdObsDatas[i1].L2[iPrn] * db1_GLO)) - ext_p[1])
                                -(wave_GLO * ((sdObsDatas[i1].L1[irefPrn_GLO] * da1_GLO) + (sdObsDatas[i1].L2[irefPrn_GLO] * db1_GLO)) - ext_n_GLO[1])
                                -(GLOlamda-wave_GLO)*(da1_GLO * AmbParmList[saPrnOrder[iPrn][2]].RefSdAM1+db1_GLO * AmbParmList[saPrnOrder[iPrn][2]].RefSdAM2);
                            // The residual above also removes (GLOlamda - wave_GLO) times the
                            // reference combination of RefSdAM1 and RefSdAM2, the part left by the
                            // different wavelengths. When both channels are equal that term is
                            // zero.
                            if (SolvModeUsed == StaticSloveMode.Lc)  //Lc使用窄巷及宽巷模糊度
                            {
                                gross_d -= (freqL_1 / (freqL_1 + freqL_2) * sresult.AmFixedList[saPrnOrder[iPrn][0]].NCombinCalued
                                 + (freqL_1 * freqL_2 / (Math.Pow(freqL_1, 2) - Math.Pow(freqL_2, 2))) * sresult_Phs.AmFixedList[saPrnOrder[iPrn][1]].NCombinCalued) * GLOlamda;
                            }
                            else//其它直接扣除组合模糊度
                                gross_d -= sresult.AmFixedList[saPrnOrder[iPrn][0]].NCombinCalued * GLOlamda;
                            q1 = GLOlamda;
                        }
                        else if (iPrn > 67 && flag_n_CMP) //CMP
                        {
                            // CMP follows the GPS pattern with da2/db2 and CMPlamda.
                            sdObsDatas[i1].GetPhaseModSdf(ionCoef_CMP, iPrn, RefSite_Pos, baseline, out dPhaseMod_m_CMP, out ext_p[1]);
                            double reltocorr = AntennaHeightCorrection(da2, db2, 0.19203948631027648, 0.2483493695843067,
                                sdObsDatas[i1].AEle[iPrn], sdObsDatas[i1].BEle[iPrn]);
                            ext_p[1] -= reltocorr;

                            Bab[j1, 0] = dPhaseMod_m_CMP[0] - dPhaseMod_n_CMP[0];
                            Bab[j1, 1] = dPhaseMod_m_CMP[1] - dPhaseMod_n_CMP[1];
                            Bab[j1, 2] = dPhaseMod_m_CMP[2] - dPhaseMod_n_CMP[2];
                            // 计算双差观测值残差
                            gross_d = (CMPlamda * ((sdObsDatas[i1].L1[iPrn] * da2) + (sdObsDatas[i1].L2[iPrn] * db2)) - ext_p[1])
                - (CMPlamda * ((sdObsDatas[i1].L1[irefPrn_CMP] * da2) + (sdObsDatas[i1].L2[irefPrn_CMP] * db2)) - ext_n_CMP[1]);
                            // In Lc mode the CMP ambiguity is rebuilt from the two fixed
                            // ambiguities with fixed weights, the second being -db2.
                            if (SolvModeUsed == StaticSloveMode.Lc)  //Lc使用窄巷及宽巷模糊度
                                gross_d -= (0.5639320029563932 * sresult.AmFixedList[saPrnOrder[iPrn][0]].NCombinCalued
                                + 1.9232363106605321 * sresult_Phs.AmFixedList[saPrnOrder[iPrn][1]].NCombinCalued) * CMPlamda;
                            else//其它直接扣除组合模糊度
                                gross_d -= sresult.AmFixedList[saPrnOrder[iPrn][0]].NCombinCalued * CMPlamda;
                            q1 = CMPlamda;
                        }
                        else
                        {
                            // The row stays zero and its weight stays 0, so it drops out of the
                            // sums.
                            continue;
                        }

                        // The residual is standardized by Mq and turned into a weight by
                        // CalPxishu_Yang using the configured tolerance. A weight of 0 removes the
                        // observation.
                        double v = gross_d / Mq;       // 标准化残差
                        double grosserrortolerance = Staticline.SolveConfig.GrossErrorTolerance;
                        Px[j1, j1] = GPSData.Constant.CalPxishu_Yang(v, 3, grosserrortolerance);

                        // A deleted observation keeps mL at 0, so it also adds nothing to WW.
                        if (Px[j1, j1] == 0)
                        {//若权为0则剔除此观测值
                            num_Deleted++;
                            sresult.AmFixedList[saPrnOrder[iPrn][0]].DeletedCombinObsNum++;
                        }
                        else
                        {
                            // Kept residuals feed both square sums, the used count, the
                            // ambiguity's sum of squares and the residual list under type 0.
                            squareqq += gross_d * gross_d;
                            squarebb += gross_d * Px[j1, j1] * gross_d;

                            mL[j1, 0] = gross_d;

                            num_Used++;
                            sresult.AmFixedList[saPrnOrder[iPrn][0]].RelatedCombinObsNum++;
                            sresult.AmFixedList[saPrnOrder[iPrn][0]].CombinRms += gross_d * gross_d;

                            sresult.Reslist.AddResidual(0, iPrn,
                                sdObsDatas[i1].EpochTime, gross_d);
                        }
                    }

                    // Each epoch adds BᵀPB to N and BᵀPl to W; WW gets Bᵀl without weights.
                    N = N + Bab.Transpose() * Px * Bab;  //继续累加
                    W += Bab.Transpose() * Px * mL;

                    WW += Bab.Transpose() * mL;

                    //将L2解算观测残差组合到平差矩阵
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        #region  将L2解算观测残差组合到平差矩阵
                        // L1L2 adds a second block of pure L2 rows for the same satellites.
                        // Reference availability is checked again with the L2 models, so the flags
                        // restart at false.
                        flag_n = false;
                        flag_n_GLO = false;
                        flag_n_CMP = false;
                        //我观测到了irefPrn
                        if (sdObsDatas[i1].prnForSolve.Contains(irefPrn))
                        {
                            // m2 fills the ion-coefficient argument of GetPhaseModSdf for the GPS
                            // L2 reference.
                            double m2 = 1.6469444444444445;
                            sdObsDatas[i1].GetPhaseModSdf(m2, irefPrn, RefSite_Pos, baseline, out dPhaseMod_n, out ext_n[1]);
                            double reltocorr = AntennaHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                                sdObsDatas[i1].AEle[irefPrn], sdObsDatas[i1].BEle[irefPrn]);
                            ext_n[1] -= reltocorr;
                            flag_n = true;
                        }
                        //我观测到了irefPrn__GLO
                        if (sdObsDatas[i1].prnForSolve.Contains(irefPrn_GLO))
                        {
                            double n_freqL_1 = GPSData.Constant.GetGloL1Fre((int)sdObsDatas[i1].channel[irefPrn_GLO]), n_freqL_2 = GPSData.Constant.GetGloL2Fre((int)sdObsDatas[i1].channel[irefPrn_GLO]);
                            ionCoef_GLO = GetCombinedIoef(0, 1, n_freqL_1, n_freqL_2);
                            sdObsDatas[i1].GetPhaseModSdf(ionCoef_GLO, irefPrn_GLO, RefSite_Pos, baseline, out dPhaseMod_n_GLO, out ext_n_GLO[1]);
                            double reltocorr = AntennaHeightCorrection(0, 1, 2.99792458e+08 / n_freqL_1, 2.99792458e+08 / n_freqL_2,
                                sdObsDatas[i1].AEle[irefPrn_GLO], sdObsDatas[i1].BEle[irefPrn_GLO]);
                            ext_n_GLO[1] -= reltocorr;
                            wave_GLO = GetCombinedWavelength(0, 1, n_freqL_1, n_freqL_2);  //GLO参考卫星L2波长
                            flag_n_GLO = true;
                        }
                        //我观测到了irefPrn_CMP
                        if (sdObsDatas[i1].prnForSolve.Contains(irefPrn_CMP))
                        {
                            // m2 fills the same argument for the CMP L2 reference.
                            double m2 = 1.7032461936225223;
                            sdObsDatas[i1].GetPhaseModSdf(m2, irefPrn_CMP, RefSite_Pos, baseline, out dPhaseMod_n_CMP, out ext_n_CMP[1]);
                            double reltocorr = AntennaHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                                sdObsDatas[i1].AEle[irefPrn_CMP], sdObsDatas[i1].BEle[irefPrn_CMP]);
                            ext_n_CMP[1] -= reltocorr;
                            flag_n_CMP = true;
                        }
                        // Skipping here leaves the epoch's L1 block, which was already added to N,
                        // W and WW.
                        if (flag_n == false && flag_n_GLO == false && flag_n_CMP == false) continue;  //参考卫星均不可用时跳过该历元

                        // New matrices so the L2 rows do not mix with the L1 rows just added.
                        Bab = new Matrix(iRefNum, 3);//系数阵
                        mL = new Matrix(iRefNum, 1);//观测值阵
                        Px = new Matrix(iRefNum, iRefNum);//权阵
                        for (j1 = 0; j1 < iRefNum; j1++)
                        {
                            int iPrn = saPrnOrder.Keys[j1];
                            double gross_d = 0;
                            if (iPrn < 35 && flag_n)  //GPS
                            {
                                // The L2 residual subtracts N2Calued times the L2 wavelength
                                // instead of the combined ambiguity.
                                double m2 = 1.6469444444444445;
                                double GPSlamdaL2 = 0.24421021342456825;
                                sdObsDatas[i1].GetPhaseModSdf(m2, iPrn, RefSite_Pos, baseline, out dPhaseMod_m, out ext_p[1]);
                                double reltocorr = AntennaHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                                    sdObsDatas[i1].AEle[iPrn], sdObsDatas[i1].BEle[iPrn]);
                                ext_p[1] -= reltocorr;

                                Bab[j1, 0] = dPhaseMod_m[0] - dPhaseMod_n[0];
                                Bab[j1, 1] = dPhaseMod_m[1] - dPhaseMod_n[1];
                                Bab[j1, 2] = dPhaseMod_m[2] - dPhaseMod_n[2];
                                // 计算双差观测值残差
                                gross_d = (GPSlamdaL2 * ((sdObsDatas[i1].L1[iPrn] * 0) + (sdObsDatas[i1].L2[iPrn] * 1)) - ext_p[1])
                 - (GPSlamdaL2 * ((sdObsDatas[i1].L1[irefPrn] * 0) + (sdObsDatas[i1].L2[irefPrn] * 1)) - ext_n[1])
                       - sresult.AmFixedList[saPrnOrder[iPrn][0]].N2Calued * GPSlamdaL2;
                                q1 = GPSlamdaL2;
                            }
                            else if (iPrn > 35 && iPrn < 67 && flag_n_GLO) //GLO
                            {
                                // GLO L2 rows also correct for the wavelength gap between this
                                // satellite and the reference, here using RefSdAM2 only.
                                double freqL_1 = GPSData.Constant.GetGloL1Fre((int)sdObsDatas[i1].channel[iPrn]), freqL_2 = GPSData.Constant.GetGloL2Fre((int)sdObsDatas[i1].channel[iPrn]);
                                ionCoef_GLO = GetCombinedIoef(0, 1, freqL_1, freqL_2);

                                GLOlamda = GetCombinedWavelength(0, 1, freqL_1, freqL_2);
                                sdObsDatas[i1].GetPhaseModSdf(ionCoef_GLO, iPrn, RefSite_Pos, baseline, out dPhaseMod_m_GLO, out ext_p[1]);
                                double reltocorr = AntennaHeightCorrection(0, 1, 2.99792458e+08 / freqL_1, 2.99792458e+08 / freqL_2,
                                    sdObsDatas[i1].AEle[iPrn], sdObsDatas[i1].BEle[iPrn]);
                                ext_p[1] -= reltocorr;

                                Bab[j1, 0] = dPhaseMod_m_GLO[0] - dPhaseMod_n_GLO[0];
                                Bab[j1, 1] = dPhaseMod_m_GLO[1] - dPhaseMod_n_GLO[1];
                                Bab[j1, 2] = dPhaseMod_m_GLO[2] - dPhaseMod_n_GLO[2];
                                // 计算双差观测值残差
                                gross_d = (GLOlamda * ((sdObsDatas[i1].L1[iPrn] * 0) + (sdObsDatas[i1].L2[iPrn] * 1)) - ext_p[1])
                                    - (wave_GLO * ((sdObsDatas[i1].L1[irefPrn_GLO] * 0) + (sdObsDatas[i1].L2[irefPrn_GLO] * 1)) - ext_n_GLO[1])
                                    - (GLOlamda - wave_GLO) * (0 * AmbParmList[saPrnOrder[iPrn][2]].RefSdAM1
                                    + 1 * AmbParmList[saPrnOrder[iPrn][2]].RefSdAM2)
                                  - sresult.AmFixedList[saPrnOrder[iPrn][0]].N2Calued * GLOlamda;
                                q1 = GLOlamda;
                            }
                            else if (iPrn > 67 && flag_n_CMP) //CMP
                            {
                                // CMP L2 uses m2 and CMPlamdaL2 in the same way as the GPS L2
                                // branch.
                                double m2 = 1.7032461936225223;
                                double CMPlamdaL2 = 0.2483493695843067;
                                sdObsDatas[i1].GetPhaseModSdf(m2, iPrn, RefSite_Pos, baseline, out dPhaseMod_m_CMP, out ext_p[1]);
                                double reltocorr = AntennaHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                                    sdObsDatas[i1].AEle[iPrn], sdObsDatas[i1].BEle[iPrn]);
                                ext_p[1] -= reltocorr;

                                Bab[j1, 0] = dPhaseMod_m_CMP[0] - dPhaseMod_n_CMP[0];
                                Bab[j1, 1] = dPhaseMod_m_CMP[1] - dPhaseMod_n_CMP[1];
                                Bab[j1, 2] = dPhaseMod_m_CMP[2] - dPhaseMod_n_CMP[2];
                                // 计算双差观测值残差
                                gross_d = (CMPlamdaL2 * ((sdObsDatas[i1].L1[iPrn] * 0) + (sdObsDatas[i1].L2[iPrn] * 1)) - ext_p[1])
                    - (CMPlamdaL2 * ((sdObsDatas[i1].L1[irefPrn_CMP] * 0) + (sdObsDatas[i1].L2[irefPrn_CMP] * 1)) - ext_n_CMP[1])
                          - sresult.AmFixedList[saPrnOrder[iPrn][0]].N2Calued * CMPlamdaL2;
                                q1 = CMPlamdaL2;
                            }
                            else
                            {
                                continue;
                            }

                            double v = gross_d / Mq;       // 标准化残差
                            double grosserrortolerance = Staticline.SolveConfig.GrossErrorTolerance;
                            Px[j1, j1] = GPSData.Constant.CalPxishu_Yang(v, 3, grosserrortolerance);

                            // Down-weighted L2 observations are written to Trace with residual,
                            // scale and weight.
                            if (Px[j1, j1] < 1.0)
                                Trace.WriteLine("Prn  " + iPrn + " dDI / Rmsold= " + gross_d.ToString("0.00000 ") + Mq.ToString("0.00000 ")
                                    + Px[j1, j1].ToString("0.00000 "));
                            // L2 deletions and uses are counted in the L2 fields, and residuals
                            // are stored under type 1.
                            if (Px[j1, j1] == 0)
                            {//若权为0则剔除此观测值
                                num_Deleted++;
                                sresult.AmFixedList[saPrnOrder[iPrn][0]].DeletedL2ObsNum++;
                            }
                            else
                            {
                                squareqq += gross_d * gross_d;
                                squarebb += gross_d * Px[j1, j1] * gross_d;

                                mL[j1, 0] = gross_d;

                                num_Used++;
                                sresult.AmFixedList[saPrnOrder[iPrn][0]].RelatedL2ObsNum++;
                                sresult.AmFixedList[saPrnOrder[iPrn][0]].L2Rms += gross_d * gross_d;
                                sresult.Reslist.AddResidual(1, iPrn,
                                    sdObsDatas[i1].EpochTime, gross_d);
                            }
                        }
                        //累加
                        N = N + Bab.Transpose() * Px * Bab;
                        W += Bab.Transpose() * Px * mL;
                        WW += Bab.Transpose() * mL;
                        #endregion 将L2解算观测残差组合到平差矩阵
                    }
                }

                //整周模糊度固定后的残差，以评估成果质量
                for (int k1 = sresult.AmFixedList.Count - 1; k1 >= 0; k1--)
                {
                    // Turns sums into RMS. Example: residuals 0.01, 0.02 and 0.02 give
                    // sqrt((0.0001+0.0004+0.0004)/3) ≈ 0.01732. -99.99 marks an ambiguity with no
                    // used observations.
                    if (sresult.AmFixedList[k1].RelatedCombinObsNum > 0)
                        sresult.AmFixedList[k1].CombinRms = Math.Sqrt(sresult.AmFixedList[k1].CombinRms / sresult.AmFixedList[k1].RelatedCombinObsNum);
                    else
                        sresult.AmFixedList[k1].CombinRms = -99.99;
                    // L2Rms is finalized only in L1L2 mode; other modes leave it at 0 from the
                    // reset.
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (sresult.AmFixedList[k1].RelatedL2ObsNum > 0)
                            sresult.AmFixedList[k1].L2Rms = Math.Sqrt(sresult.AmFixedList[k1].L2Rms / sresult.AmFixedList[k1].RelatedL2ObsNum);
                        else
                            sresult.AmFixedList[k1].L2Rms = -99.99;
                    }
                }

                //解算DELTX
                Matrix DDelTX = new Matrix();
                // Any exception from inversion or the products returns false; baseline changes are
                // discarded and MovSite_Pos and the result list stay untouched.
                try
                {
                    Matrix Inv_N = N.InvertGaussJordan();//求逆矩阵

                    // Correction = N⁻¹W, added to the three baseline coordinates.
                    DDelTX = Inv_N * W;

                    //update
                    baseline.x += DDelTX[0, 0];
                    baseline.y += DDelTX[1, 0];
                    baseline.z += DDelTX[2, 0];

                    // Length of the correction vector, tested against 0.001 for convergence.
                    double deltotal = Math.Sqrt(DDelTX[0, 0] * DDelTX[0, 0] + DDelTX[1, 0] * DDelTX[1, 0] + DDelTX[2, 0] * DDelTX[2, 0]);

                    //整周模糊度固定后的残差，以评估成果质量
                    squarebb -= (W.Transpose() * DDelTX)[0, 0];

                    // Unit-weight sigma is sqrt((lᵀPl − Wᵀdx)/(num_Used − 3)). With num_Used of 3
                    // or fewer, double division yields infinity or NaN rather than an exception.
                    squarebb = Math.Sqrt(squarebb / (num_Used - 3));

                    // Covariance is N⁻¹ times sigma squared. Example: a sigma of 0.002 scales N⁻¹
                    // by 0.000004.
                    DXYZ = Inv_N * squarebb * squarebb;

                    squareqq -= (WW.Transpose() * DDelTX)[0, 0];
                    // The unweighted RMS becomes Mq, so the next pass standardizes residuals
                    // against this pass's spread.
                    squareqq = Math.Sqrt(squareqq / num_Used);
                    Mq = squareqq;

                    // The break comes before n_Iterate++, so the converged pass keeps this pass's
                    // results.
                    if (deltotal < 0.001) break;
                }
                catch (Exception)
                {
                    return false;
                }
                n_Iterate++;
            }

            //固定解的基线向量
            sresult.DX = baseline.x - RefSite_Pos.x;
            sresult.DY = baseline.y - RefSite_Pos.y;
            sresult.DZ = baseline.z - RefSite_Pos.z;

            // DXYZ is copied element by element into a new 3x3 matrix on sresult.
            sresult.DXYZ = new Matrix(3, 3);

            for (int k1 = 0; k1 < 3; k1++)
            {
                for (int k2 = 0; k2 < 3; k2++)
                {
                    sresult.DXYZ[k1, k2] = DXYZ[k1, k2];
                }
            }

            // The geodetic position of the rover gives the XYZ-to-local matrix R. The local
            // covariance is R·C·Rᵀ.
            GeoPosition basepos = baseline.ConvertToGeoPosition();
            Matrix _X2NB = PositionTransform.GetXYZToxyHDiffMatrix(basepos);

            sresult.DxyH = _X2NB * sresult.DXYZ * _X2NB.Transpose();

            // StdPos is the square root of the covariance trace.
            sresult.StdPos = Math.Sqrt(sresult.DXYZ[0, 0] + sresult.DXYZ[1, 1] + sresult.DXYZ[2, 2]);
            sresult.Linelength = Math.Sqrt(sresult.DX * sresult.DX + sresult.DY * sresult.DY + sresult.DZ * sresult.DZ);
            // Example: StdPos 0.005 over a length of 5000 gives 0.005/5000·1000000 = 1. A zero
            // length divides by zero.
            sresult.RalitiveError = sresult.StdPos / sresult.Linelength * 1000000;
            // Propagates only the diagonal of DXYZ into the length error, weighting each variance
            // by the squared direction cosine.
            sresult.StdLength = Math.Sqrt(sresult.DX * sresult.DX / sresult.Linelength / sresult.Linelength * sresult.DXYZ[0, 0] +
                            sresult.DY * sresult.DY / sresult.Linelength / sresult.Linelength * sresult.DXYZ[1, 1] +
                            sresult.DZ * sresult.DZ / sresult.Linelength / sresult.Linelength * sresult.DXYZ[2, 2]);

            // Both ends are projected with the project's datum parameters. The horizontal length
            // removes the projected height difference from the spatial length.
            PlanePosition plnFrom = new PlanePosition();
            PlanePosition plnTo = new PlanePosition();
            GeoPosition geoFrom = RefSite_Pos.ConvertToGeoPosition();
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, geoFrom.b, geoFrom.l, geoFrom.h, ref plnFrom.n, ref plnFrom.e, ref plnFrom.u);
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, basepos.b, basepos.l, basepos.h, ref plnTo.n, ref plnTo.e, ref plnTo.u);
            sresult.Linelength_Hori = Math.Sqrt(sresult.Linelength * sresult.Linelength - (plnTo.u - plnFrom.u) * (plnTo.u - plnFrom.u));

            // Degrees of freedom: used observations minus the three coordinates.
            sresult.nFree = num_Used - 3;
            // The a priori error scales PhaseStd by GPSlamda, 2 and the norm of the GPS
            // coefficients. In L1 mode that is PhaseStd·GPSlamda·2, and FCB is the variance ratio.
            double phasestd = Staticline.SolveConfig.PhaseStd * GPSlamda * 2 * Math.Sqrt(da1 * da1 + db1 * db1);//一个历元观测值的中误差
            sresult.FCB = squarebb * squarebb / (phasestd * phasestd);
            sresult.Rms = squareqq;
            // The result is appended only on success, then MovSite_Pos is moved to the fixed
            // solution so later solves start from it.
            Staticline.SolveResultManage.StaticResultList.Add(sresult);

            MovSite_Pos.x = RefSite_Pos.x + sresult.DX;
            MovSite_Pos.y = RefSite_Pos.y + sresult.DY;
            MovSite_Pos.z = RefSite_Pos.z + sresult.DZ;

            return true;
        }
    }
}
