/*
 * Builds the rows that a fixed-ambiguity baseline solution needs, one epoch at a time. For each
 * single-difference observation epoch it takes the reference satellites of the period that
 * contains the epoch. It forms satellite-minus-reference phase differences in metres for the
 * chosen frequency combination. It returns these with their three-column design rows, the float
 * ambiguity arc behind each row and the factor that scales that arc's ambiguity. The four out
 * lists grow in step, so entry k of each describes the same block of rows. Two small helpers post
 * progress text and step counts to the baseline's document while output is switched on.
 */
namespace PostProcess
{
    using Algorithm;
    using GPSData;
    using Position;
    using System;
    using System.Collections.Generic;

    public partial class StaticSloveAd
    {
        /// <summary>
        /// Returns false in two cases: the float result for SolvModeUsed is missing, or the mode is
        /// Lc and no Lw fixed result exists. Otherwise it returns true, even when no epoch produced
        /// rows and all four lists are empty. Each epoch with a usable reference adds one block: a
        /// column of observed-minus-modelled values to Llist, the matching design rows to Alist,
        /// the float arc of each row to AmIndexlist and each row's ambiguity scale to
        /// WaveLenthlist. L1L2 adds a second, L2-only block for the same epoch.
        /// </summary>
        public bool iGetFixSolveLL(StaticSloveMode SolvModeUsed, List<AmresultInfo> AmFloatList, out List<Matrix> Llist, out List<int[]> AmIndexlist, out List<double[]> WaveLenthlist, out List<Matrix> Alist)
        {
            // num and num2 weight the two phases for satellites numbered below 35, num3 and num4
            // for the range 36 to 66 that the Glonass branch handles, and num5 and num6 for
            // satellites above 67. A mode not matched below leaves all six at zero.
            double num = 0.0;
            double num2 = 0.0;
            double num3 = 0.0;
            double num4 = 0.0;
            double num5 = 0.0;
            double num6 = 0.0;
            Llist = new List<Matrix>();
            AmIndexlist = new List<int[]>();
            WaveLenthlist = new List<double[]>();
            Alist = new List<Matrix>();
            // The float result is only checked for existence here; the float ambiguity arcs
            // themselves arrive through AmFloatList.
            StaticSloveFloatResult floatResult = this.Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (floatResult == null)
            {
                return false;
            }
            // The Lw fixed result is read in every mode but only Lc uses it, taking each arc's
            // NCombinCalued out of the Lc rows.
            StaticSloveFixedResult fixedResult = this.Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);
            // L1L2 first builds rows with the L1 coefficients; its L2 rows come from the second
            // pass at the end of each epoch.
            if ((SolvModeUsed == StaticSloveMode.L1) || (SolvModeUsed == StaticSloveMode.L1L2))
            {
                num = 1.0;
                num2 = 0.0;
                num3 = 1.0;
                num4 = 0.0;
                num5 = 1.0;
                num6 = 0.0;
            }
            else if (SolvModeUsed == StaticSloveMode.L2)
            {
                num = 0.0;
                num2 = 1.0;
                num3 = 0.0;
                num4 = 1.0;
                num5 = 0.0;
                num6 = 1.0;
            }
            else if (SolvModeUsed == StaticSloveMode.Lw)
            {
                // Lw takes the difference of the two phases and Ln takes their sum, with equal
                // weight in every group.
                num = 1.0;
                num2 = -1.0;
                num3 = 1.0;
                num4 = -1.0;
                num5 = 1.0;
                num6 = -1.0;
            }
            else if (SolvModeUsed == StaticSloveMode.Ln)
            {
                num = 1.0;
                num2 = 1.0;
                num3 = 1.0;
                num4 = 1.0;
                num5 = 1.0;
                num6 = 1.0;
            }
            else if (SolvModeUsed == StaticSloveMode.Lc)
            {
                // Lc cannot go on without the Lw fix, because every Lc row subtracts a fixed Lw
                // term.
                if (fixedResult == null)
                {
                    return false;
                }
                // Fixed Lc coefficients serve the first and third groups. The Glonass pair stays
                // zero here and is computed from each satellite's channel frequencies later.
                num = 2.54572778016316;
                num2 = -1.983683984542722;
                num3 = 0.0;
                num4 = 0.0;
                num5 = 2.4871683136169254;
                num6 = -1.9232363106605321;
            }
            // d and num8 start with the first group's Lc values. Each branch of the row loop sets
            // them again for its own group before use, and the Glonass branch derives them from
            // the channel as f1/(f1+f2) and f1·f2/(f1²−f2²).
            double d = 0.5620437956204379;
            double num8 = 1.983683984542722;
            // The first and third groups' combined wavelengths and modelling factors depend only
            // on the mode, so they are computed once. The Glonass ones (num10, num13) are
            // recomputed for each satellite because every channel has its own frequencies.
            double combinedWavelength = GetCombinedWavelength(num, num2, 1575420000.0, 1227600000.0);
            double num10 = 0.0;
            double num11 = GetCombinedWavelength(num5, num6, 1561098000.0, 1207140000.0);
            double combinedIoef = GetCombinedIoef(num, num2, 1575420000.0, 1227600000.0);
            double num13 = 0.0;
            double num14 = GetCombinedIoef(num5, num6, 1561098000.0, 1207140000.0);
            // A copy of the rover position is passed to every GetPhaseModSdf call in this method.
            SpatialPosition position = this.MovSite_Pos.Clone();
            Matrix matrix = new Matrix(3, 3);
            int refSate = -1;
            int refSateGlo = -1;
            int refSateCmp = -1;
            // i indexes sdObsDatas. The same index is tested against the StartIndex and EndIndex
            // of periods and ambiguity arcs, and both bounds count as inside.
            for (int i = 0; i < this.sdObsDatas.Count; i++)
            {
                int index = -1;
                // The first period whose range holds epoch i is taken. An epoch that lies in no
                // period produces no rows.
                for (int idx = 0; idx < this.m_StaPeriodList.Count; idx++)
                {
                    if ((i >= this.m_StaPeriodList[idx].StartIndex) && (i <= this.m_StaPeriodList[idx].EndIndex))
                    {
                        index = idx;
                        break;
                    }
                }
                if (index == -1)
                {
                    continue;
                }
                // A period whose three references are all -1 gives no rows. Otherwise, each group
                // whose reference is in prnForSolve gets its reference term below. A group whose
                // reference is -1 or absent keeps its flag false, so the row loop passes over its
                // satellites.
                if ((this.m_StaPeriodList[index].RefSate != -1) || (this.m_StaPeriodList[index].RefSateGlo != -1) || (this.m_StaPeriodList[index].RefSateCmp != -1))
                {
                    refSate = this.m_StaPeriodList[index].RefSate;
                    refSateGlo = this.m_StaPeriodList[index].RefSateGlo;
                    refSateCmp = this.m_StaPeriodList[index].RefSateCmp;
                    BaseObsData baseObs = this.sdObsDatas[i];
                    double[] satPos = new double[3];
                    double dion = 0.0;
                    double[] vector2 = new double[3];
                    double num25 = 0.0;
                    double[] vector3 = new double[3];
                    double num27 = 0.0;
                    bool flag = false;
                    bool flag2 = false;
                    bool flag3 = false;
                    double[] satPosTmp = new double[3];
                    double dionTmp = 0.0;
                    double obsSd = 0.0;
                    double refWaveGlo = 0.0;
                    // satPos and dion keep the first group's reference vector and its reduced
                    // modelled term; every row of that group subtracts them.
                    if (this.sdObsDatas[i].prnForSolve.Contains(refSate))
                    {
                        this.sdObsDatas[i].GetPhaseModSdf(combinedIoef, refSate, this.RefSite_Pos, position, out satPos, out dion);
                        // The modelled term for the reference satellite is reduced by the value
                        // from AntennaHeightCorrection, using the same coefficients and L1/L2 wavelengths. The
                        // same reduction is applied to every other satellite, so the term matches
                        // within a single difference.
                        double num32 = this.AntennaHeightCorrection(num, num2, 0.1902936727983649, 0.2442102134245683, this.sdObsDatas[i].AEle[refSate], this.sdObsDatas[i].BEle[refSate]);
                        dion -= num32;
                        flag = true;
                    }
                    if (this.sdObsDatas[i].prnForSolve.Contains(refSateGlo))
                    {
                        // The reference's Glonass frequencies come from its channel number, which
                        // is cast to int.
                        double gloL1Fre = Constant.GetGloL1Fre((int) baseObs.channel[refSateGlo]);
                        double gloL2Fre = Constant.GetGloL2Fre((int) baseObs.channel[refSateGlo]);
                        // In Lc, the Glonass coefficients are built from the reference's own
                        // frequencies, so num3 and num4 belong to the reference at this point. The
                        // row loop overwrites them for each satellite.
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            num3 = (gloL1Fre * gloL1Fre) / ((gloL1Fre * gloL1Fre) - (gloL2Fre * gloL2Fre));
                            num4 = -(gloL1Fre * gloL2Fre) / ((gloL1Fre * gloL1Fre) - (gloL2Fre * gloL2Fre));
                        }
                        num13 = GetCombinedIoef(num3, num4, gloL1Fre, gloL2Fre);
                        this.sdObsDatas[i].GetPhaseModSdf(num13, refSateGlo, this.RefSite_Pos, position, out vector2, out num25);
                        double num34 = this.AntennaHeightCorrection(num3, num4, 299792458.0 / gloL1Fre, 299792458.0 / gloL2Fre, this.sdObsDatas[i].AEle[refSateGlo], this.sdObsDatas[i].BEle[refSateGlo]);
                        num25 -= num34;
                        // refWaveGlo keeps the reference's combined wavelength. In the Glonass
                        // group the satellite and reference wavelengths differ, so each Glonass
                        // row needs both.
                        refWaveGlo = GetCombinedWavelength(num3, num4, gloL1Fre, gloL2Fre);
                        flag2 = true;
                    }
                    if (this.sdObsDatas[i].prnForSolve.Contains(refSateCmp))
                    {
                        this.sdObsDatas[i].GetPhaseModSdf(num14, refSateCmp, this.RefSite_Pos, position, out vector3, out num27);
                        double num35 = this.AntennaHeightCorrection(num5, num6, 0.1920394863102765, 0.2483493695843067, this.sdObsDatas[i].AEle[refSateCmp], this.sdObsDatas[i].BEle[refSateCmp]);
                        num27 -= num35;
                        flag3 = true;
                    }
                    if (flag || (flag2 || flag3))
                    {
                        // Keys are satellite numbers, so the rows come out in ascending number
                        // order whatever the order of prnForSolve. SortedList.Add throws if a
                        // number appears twice.
                        SortedList<int, int[]> list = new SortedList<int, int[]>();
                        for (int j = 0; j < this.sdObsDatas[i].prnForSolve.Count; j++)
                        {
                            int prn = this.sdObsDatas[i].prnForSolve[j];
                            // The three references are left out as rows, because each row already
                            // subtracts its group's reference.
                            if ((prn == refSate) || (prn == refSateGlo))
                            {
                                continue;
                            }
                            if (prn == refSateCmp)
                            {
                                continue;
                            }
                            int num37 = -1;
                            int num38 = -1;
                            int num39 = -1;
                            // Each satellite needs a float ambiguity arc covering this epoch. Slot
                            // 0 of amIndex holds that arc's position in AmFloatList, slot 1 the
                            // wide-lane fixed arc (Lc only) and slot 2 the AmbParmList arc.
                            for (int num40 = 0; num40 < AmFloatList.Count; num40++)
                            {
                                // Each search takes the first arc that holds epoch i. The index
                                // stays -1 if no arc does, and the acceptance test below then
                                // decides whether the satellite is kept.
                                if ((AmFloatList[num40].Prn == prn) && ((i >= AmFloatList[num40].StartIndex) && (i <= AmFloatList[num40].EndIndex)))
                                {
                                    num37 = num40;
                                    break;
                                }
                            }
                            if ((SolvModeUsed == StaticSloveMode.Lc) && (fixedResult != null))
                            {
                                for (int num41 = 0; num41 < fixedResult.AmFixedList.Count; num41++)
                                {
                                    if ((fixedResult.AmFixedList[num41].Prn == prn) && ((i >= fixedResult.AmFixedList[num41].StartIndex) && (i <= fixedResult.AmFixedList[num41].EndIndex)))
                                    {
                                        num38 = num41;
                                        break;
                                    }
                                }
                            }
                            for (int num42 = 0; num42 < this.AmbParmList.Count; num42++)
                            {
                                if ((this.AmbParmList[num42].Prn == prn) && ((i >= this.AmbParmList[num42].StartIndex) && (i <= this.AmbParmList[num42].EndIndex)))
                                {
                                    num39 = num42;
                                    break;
                                }
                            }
                            // Satellites numbered from 36 to 66 need a AmbParmList arc because the
                            // GLONASS branch reads its RefSdAM values. Other satellites are
                            // accepted without one, and in Lc every satellite also needs a fixed
                            // wide-lane arc.
                            if ((num37 != -1) && ((SolvModeUsed != StaticSloveMode.Lc) || (num38 != -1)) && ((num39 != -1) || (prn <= 0x23) || (prn >= 0x43)))
                            {
                                // Example: satellite 12 with a float arc at AmFloatList[4], no Lw
                                // fix outside Lc, and an AmbParmList arc at index 7 is stored as
                                // {4, -1, 7}.
                                int[] amIndex = new int[] { num37, num38, num39 };
                                list.Add(prn, amIndex);
                            }
                        }
                        // num43 counts the accepted satellites, and every matrix and array for
                        // this epoch is sized to it; row num46 belongs to the num46-th smallest
                        // key.
                        int num43 = list.Keys.Count;
                        Matrix matrix2 = new Matrix(num43, 3);
                        Matrix matrix3 = new Matrix(num43, 1);
                        // matrix4 is the diagonal weight matrix. Each row that gets filled
                        // receives weight 1.
                        Matrix matrix4 = new Matrix(num43, num43);
                        double[] numArray3 = new double[num43];
                        double num45 = 0.0;
                        double[] numArray5 = new double[3];
                        for (int num46 = 0; num46 < num43; num46++)
                        {
                            int key = list.Keys[num46];
                            num45 = 0.0;
                            // A first-group row is built only when that group's reference was
                            // found. The satellite's modelled term gets the same antenna height
                            // reduction as the reference's.
                            if ((key < 0x23) && flag)
                            {
                                this.sdObsDatas[i].GetPhaseModSdf(combinedIoef, key, this.RefSite_Pos, position, out satPosTmp, out dionTmp);
                                double num48 = this.AntennaHeightCorrection(num, num2, 0.1902936727983649, 0.2442102134245683, this.sdObsDatas[i].AEle[key], this.sdObsDatas[i].BEle[key]);
                                dionTmp -= num48;
                                // The design row is the satellite's GetPhaseModSdf vector minus
                                // the reference's, component by component.
                                numArray5[0] = satPosTmp[0] - satPos[0];
                                numArray5[1] = satPosTmp[1] - satPos[1];
                                numArray5[2] = satPosTmp[2] - satPos[2];
                                // Example for Ln (num = num2 = 1) with a wavelength of 0.1 m: L1 =
                                // 100 and L2 = 80 cycles give 18 m, minus dionTmp. The reference's
                                // value, formed the same way with its own phases and dion, is then
                                // subtracted.
                                obsSd = ((combinedWavelength * ((num * baseObs.L1[key]) + (num2 * baseObs.L2[key]))) - dionTmp) - ((combinedWavelength * ((num * baseObs.L1[refSate]) + (num2 * baseObs.L2[refSate]))) - dion);
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    d = 0.5620437956204379;
                                    num8 = 1.983683984542722;
                                    // In Lc, num8 times the Lw fixed value of this satellite's arc
                                    // (slot 1), times the Lc wavelength, is removed from the row.
                                    obsSd -= (num8 * fixedResult.AmFixedList[list[key][1]].NCombinCalued) * combinedWavelength;
                                }
                                // num45 records the wavelength that scales this row's ambiguity;
                                // in Lc it is multiplied by d when stored.
                                num45 = combinedWavelength;
                            }
                            else if (((key > 0x23) && (key < 0x43)) && flag2)
                            {
                                double gloL1Fre = Constant.GetGloL1Fre((int) baseObs.channel[key]);
                                double gloL2Fre = Constant.GetGloL2Fre((int) baseObs.channel[key]);
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    // Lc recomputes the coefficients for this satellite's channel,
                                    // overwriting the reference's values in num3 and num4.
                                    num3 = (gloL1Fre * gloL1Fre) / ((gloL1Fre * gloL1Fre) - (gloL2Fre * gloL2Fre));
                                    num4 = -(gloL1Fre * gloL2Fre) / ((gloL1Fre * gloL1Fre) - (gloL2Fre * gloL2Fre));
                                }
                                num10 = GetCombinedWavelength(num3, num4, gloL1Fre, gloL2Fre);
                                num13 = GetCombinedIoef(num3, num4, gloL1Fre, gloL2Fre);
                                this.sdObsDatas[i].GetPhaseModSdf(num13, key, this.RefSite_Pos, position, out satPosTmp, out dionTmp);
                                double num51 = this.AntennaHeightCorrection(num3, num4, 299792458.0 / gloL1Fre, 299792458.0 / gloL2Fre, this.sdObsDatas[i].AEle[key], this.sdObsDatas[i].BEle[key]);
                                dionTmp -= num51;
                                numArray5[0] = satPosTmp[0] - vector2[0];
                                numArray5[1] = satPosTmp[1] - vector2[1];
                                numArray5[2] = satPosTmp[2] - vector2[2];
                                // GLONASS satellites have different wavelengths, so the
                                // reference's ambiguity does not cancel in metres. The last term
                                // takes (own wavelength - reference wavelength) times the
                                // AmbParmList RefSdAM values combined with the same coefficients,
                                // and removes it.
                                obsSd = (((num10 * ((num3 * baseObs.L1[key]) + (num4 * baseObs.L2[key]))) - dionTmp) - ((refWaveGlo * ((num3 * baseObs.L1[refSateGlo]) + (num4 * baseObs.L2[refSateGlo]))) - num25)) - ((num10 - refWaveGlo) * ((num3 * this.AmbParmList[list[key][2]].RefSdAM1) + (num4 * this.AmbParmList[list[key][2]].RefSdAM2)));
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    // For Glonass, d and num8 come from this channel's frequencies
                                    // and not from fixed values, so they can change from row to
                                    // row.
                                    d = gloL1Fre / (gloL1Fre + gloL2Fre);
                                    num8 = (gloL1Fre * gloL2Fre) / ((gloL1Fre * gloL1Fre) - (gloL2Fre * gloL2Fre));
                                    obsSd -= (num8 * fixedResult.AmFixedList[list[key][1]].NCombinCalued) * num10;
                                }
                                num45 = num10;
                            }
                            else if ((key > 0x43) && flag3)
                            {
                                // Third-group rows use the fixed num11 and num14 of the mode, and
                                // they subtract the reference's vector3 and num27.
                                this.sdObsDatas[i].GetPhaseModSdf(num14, key, this.RefSite_Pos, position, out satPosTmp, out dionTmp);
                                double num53 = this.AntennaHeightCorrection(num5, num6, 0.1920394863102765, 0.2483493695843067, this.sdObsDatas[i].AEle[key], this.sdObsDatas[i].BEle[key]);
                                dionTmp -= num53;
                                numArray5[0] = satPosTmp[0] - vector3[0];
                                numArray5[1] = satPosTmp[1] - vector3[1];
                                numArray5[2] = satPosTmp[2] - vector3[2];
                                obsSd = ((num11 * ((num5 * baseObs.L1[key]) + (num6 * baseObs.L2[key]))) - dionTmp) - ((num11 * ((num5 * baseObs.L1[refSateCmp]) + (num6 * baseObs.L2[refSateCmp]))) - num27);
                                if (SolvModeUsed == StaticSloveMode.Lc)
                                {
                                    d = 0.5639320029563932;
                                    num8 = 1.9232363106605321;
                                    obsSd -= (num8 * fixedResult.AmFixedList[list[key][1]].NCombinCalued) * num11;
                                }
                                num45 = num11;
                            }
                            else
                            {
                                // A satellite whose group reference was not found leaves row num46
                                // at zero in every matrix, its weight included.
                                continue;
                            }
                            matrix4[num46, num46] = 1.0;
                            matrix2[num46, 0] = numArray5[0];
                            matrix2[num46, 1] = numArray5[1];
                            matrix2[num46, 2] = numArray5[2];
                            matrix3[num46, 0] = obsSd;
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                // Example: d = 0.5 and an Lc wavelength of 0.2 m store 0.1 m as
                                // the row's ambiguity scale.
                                numArray3[num46] = d * num45;
                            }
                            else
                            {
                                numArray3[num46] = num45;
                            }
                        }
                        matrix += (matrix2.Transpose() * matrix4) * matrix2;
                        Llist.Add(matrix3);
                        // item maps each row, in key order, to its float arc in AmFloatList.
                        int[] item = new int[num43];
                        for (int num55 = 0; num55 < num43; num55++)
                        {
                            int key = list.Keys[num55];
                            // Only the float-arc index (slot 0) is returned. The fixed and
                            // AmbParmList indices are used only while the rows are built.
                            item[num55] = list[key][0];
                        }
                        AmIndexlist.Add(item);
                        WaveLenthlist.Add(numArray3);
                        Alist.Add(matrix2);
                        // The L2 pass reuses this epoch's satellite list and arcs, but rebuilds
                        // every reference term with the L1 weight set to 0 and the L2 weight set
                        // to 1.
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            flag = false;
                            flag2 = false;
                            flag3 = false;
                            if (this.sdObsDatas[i].prnForSolve.Contains(refSate))
                            {
                                // The first group's L2 reference uses a fixed modelling factor,
                                // where the Glonass reference computes its factor from its channel
                                // with GetCombinedIoef.
                                double num56 = 1.6469444444444445;
                                this.sdObsDatas[i].GetPhaseModSdf(num56, refSate, this.RefSite_Pos, position, out satPos, out dion);
                                double num57 = this.AntennaHeightCorrection(0.0, 1.0, 0.1902936727983649, 0.2442102134245683, this.sdObsDatas[i].AEle[refSate], this.sdObsDatas[i].BEle[refSate]);
                                dion -= num57;
                                flag = true;
                            }
                            if (this.sdObsDatas[i].prnForSolve.Contains(refSateGlo))
                            {
                                double num58 = Constant.GetGloL1Fre((int) baseObs.channel[refSateGlo]);
                                double num59 = Constant.GetGloL2Fre((int) baseObs.channel[refSateGlo]);
                                double num60 = GetCombinedIoef(0.0, 1.0, num58, num59);
                                this.sdObsDatas[i].GetPhaseModSdf(num60, refSateGlo, this.RefSite_Pos, position, out vector2, out num25);
                                double num61 = this.AntennaHeightCorrection(0.0, 1.0, 299792458.0 / num58, 299792458.0 / num59, this.sdObsDatas[i].AEle[refSateGlo], this.sdObsDatas[i].BEle[refSateGlo]);
                                num25 -= num61;
                                refWaveGlo = GetCombinedWavelength(0.0, 1.0, num58, num59);
                                flag2 = true;
                            }
                            if (this.sdObsDatas[i].prnForSolve.Contains(refSateCmp))
                            {
                                double num62 = 1.7032461936225223;
                                this.sdObsDatas[i].GetPhaseModSdf(num62, refSateCmp, this.RefSite_Pos, position, out vector3, out num27);
                                double num63 = this.AntennaHeightCorrection(0.0, 1.0, 0.1920394863102765, 0.2483493695843067, this.sdObsDatas[i].AEle[refSateCmp], this.sdObsDatas[i].BEle[refSateCmp]);
                                num27 -= num63;
                                flag3 = true;
                            }
                            if (flag || (flag2 || flag3))
                            {
                                // New matrices are made because Llist and Alist still hold the L1
                                // ones just added; filling the old objects would change those
                                // entries.
                                matrix2 = new Matrix(num43, 3);
                                matrix3 = new Matrix(num43, 1);
                                matrix4 = new Matrix(num43, num43);
                                double[] numArray6 = new double[num43];
                                for (int num64 = 0; num64 < num43; num64++)
                                {
                                    int key = list.Keys[num64];
                                    double wavelength = 0.0;
                                    if ((key < 0x23) && flag)
                                    {
                                        double num66 = 1.6469444444444445;
                                        double num67 = 0.2442102134245683;
                                        this.sdObsDatas[i].GetPhaseModSdf(num66, key, this.RefSite_Pos, position, out satPosTmp, out dionTmp);
                                        double num68 = this.AntennaHeightCorrection(0.0, 1.0, 0.1902936727983649, 0.2442102134245683, this.sdObsDatas[i].AEle[key], this.sdObsDatas[i].BEle[key]);
                                        dionTmp -= num68;
                                        numArray5[0] = satPosTmp[0] - satPos[0];
                                        numArray5[1] = satPosTmp[1] - satPos[1];
                                        numArray5[2] = satPosTmp[2] - satPos[2];
                                        // The L1 phase is multiplied by 0, so the row uses only
                                        // the L2 phase, scaled by num67.
                                        obsSd = ((num67 * ((0.0 * baseObs.L1[key]) + (1.0 * baseObs.L2[key]))) - dionTmp) - ((num67 * ((0.0 * baseObs.L1[refSate]) + (1.0 * baseObs.L2[refSate]))) - dion);
                                        wavelength = num67;
                                    }
                                    else if (((key > 0x23) && (key < 0x43)) && flag2)
                                    {
                                        double num70 = Constant.GetGloL1Fre((int) baseObs.channel[key]);
                                        double num71 = Constant.GetGloL2Fre((int) baseObs.channel[key]);
                                        double num72 = GetCombinedIoef(0.0, 1.0, num70, num71);
                                        double num73 = GetCombinedWavelength(0.0, 1.0, num70, num71);
                                        this.sdObsDatas[i].GetPhaseModSdf(num72, key, this.RefSite_Pos, position, out satPosTmp, out dionTmp);
                                        double num74 = this.AntennaHeightCorrection(0.0, 1.0, 299792458.0 / num70, 299792458.0 / num71, this.sdObsDatas[i].AEle[key], this.sdObsDatas[i].BEle[key]);
                                        dionTmp -= num74;
                                        numArray5[0] = satPosTmp[0] - vector2[0];
                                        numArray5[1] = satPosTmp[1] - vector2[1];
                                        numArray5[2] = satPosTmp[2] - vector2[2];
                                        // With coefficients 0 and 1, only RefSdAM2 remains in the
                                        // Glonass wavelength-difference term.
                                        obsSd = (((num73 * ((0.0 * baseObs.L1[key]) + (1.0 * baseObs.L2[key]))) - dionTmp) - ((refWaveGlo * ((0.0 * baseObs.L1[refSateGlo]) + (1.0 * baseObs.L2[refSateGlo]))) - num25)) - ((num73 - refWaveGlo) * ((0.0 * this.AmbParmList[list[key][2]].RefSdAM1) + (1.0 * this.AmbParmList[list[key][2]].RefSdAM2)));
                                        wavelength = num73;
                                    }
                                    else if ((key > 0x43) && flag3)
                                    {
                                        double num76 = 1.7032461936225223;
                                        double num77 = 0.2483493695843067;
                                        this.sdObsDatas[i].GetPhaseModSdf(num76, key, this.RefSite_Pos, position, out satPosTmp, out dionTmp);
                                        double num78 = this.AntennaHeightCorrection(0.0, 1.0, 0.1920394863102765, 0.2483493695843067, this.sdObsDatas[i].AEle[key], this.sdObsDatas[i].BEle[key]);
                                        dionTmp -= num78;
                                        numArray5[0] = satPosTmp[0] - vector3[0];
                                        numArray5[1] = satPosTmp[1] - vector3[1];
                                        numArray5[2] = satPosTmp[2] - vector3[2];
                                        obsSd = ((num77 * ((0.0 * baseObs.L1[key]) + (1.0 * baseObs.L2[key]))) - dionTmp) - ((num77 * ((0.0 * baseObs.L1[refSateCmp]) + (1.0 * baseObs.L2[refSateCmp]))) - num27);
                                        wavelength = num77;
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                    matrix4[num64, num64] = 1.0;
                                    matrix2[num64, 0] = numArray5[0];
                                    matrix2[num64, 1] = numArray5[1];
                                    matrix2[num64, 2] = numArray5[2];
                                    matrix3[num64, 0] = obsSd;
                                    numArray6[num64] = wavelength;
                                }
                                matrix += (matrix2.Transpose() * matrix4) * matrix2;
                                Llist.Add(matrix3);
                                item = new int[num43];
                                for (int num80 = 0; num80 < num43; num80++)
                                {
                                    int key = list.Keys[num80];
                                    // L2 rows point past every L1 arc. Example: with
                                    // AmFloatList.Count = 20, float arc 3 becomes index 23, so L1
                                    // and L2 indices never overlap within 0 to 39.
                                    item[num80] = list[key][0] + AmFloatList.Count;
                                }
                                AmIndexlist.Add(item);
                                WaveLenthlist.Add(numArray6);
                                Alist.Add(matrix2);
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Posts ProcessStr with its type, the Baseline source and the baseline's LineName through
        /// Staticline.ProDoc. Nothing is posted while isOutPutMsgOrStep is false.
        /// </summary>
        public void OutPutMessage(string ProcessStr, ProInfoType InfoType)
        {
            if (this.isOutPutMsgOrStep)
            {
                ProcessInfoEventArgs e = new ProcessInfoEventArgs(ProcessStr, InfoType, ProInfoSourceType.Baseline, this.Staticline.LineName);
                this.Staticline.ProDoc.PostProinfoMsg(e);
            }
        }

        /// <summary>
        /// Posts currentStep out of totalSteps with stepMsg through Staticline.ProDoc, under the
        /// same isOutPutMsgOrStep switch as OutPutMessage.
        /// </summary>
        public void OutPutSolveStep(int currentStep, int totalSteps, string stepMsg)
        {
            if (this.isOutPutMsgOrStep)
            {
                ProStepEventArgs stepArg = new ProStepEventArgs(1, currentStep, totalSteps, stepMsg);
                this.Staticline.ProDoc.PostStepMsg(stepArg);
            }
        }
    }
}
