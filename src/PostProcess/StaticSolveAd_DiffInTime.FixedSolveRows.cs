/*
 * Builds, epoch by epoch, the between-satellite differenced phase rows of a static baseline and
 * returns them as four parallel lists: a design matrix, a misclosure vector, ambiguity indices and
 * wavelengths for each block. The solve mode picks the factors that combine the two carrier
 * phases, and Lc mode also reads fixed values from the stored Lw result. For each epoch the method
 * finds the covering solve period and models that period's reference satellites. It then
 * differences every other usable satellite against the reference of its own group. In L1L2 mode a
 * second, L2-only block is appended for the same epoch, and two small helpers forward progress
 * text and step counts to the baseline's document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Algorithm;
using GPSData;
using Position;



namespace PostProcess
{
    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// Returns false only when no float result exists for SolvModeUsed, or in Lc mode when no
        /// Lw fixed result exists. Otherwise it returns true, even if every epoch was skipped and
        /// the lists are empty. The four out lists always grow together, so index k in each
        /// describes the same block; AmIndexlist values point into AmFloatList, or past its end for
        /// the L1L2 second block.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool iGetFixSolveLL(StaticSloveMode SolvModeUsed, List<AmresultInfo> AmFloatList,
                                    out List<Matrix> Llist, out List<int[]> AmIndexlist, out List<double[]> WaveLenthlist, out List<Matrix> Alist)
        {

            // ef1/ef2, ef3/ef4 and ef5/ef6 are the L1 and L2 factors for the refs, refglo and
            // refcmp groups; a satellite's combined phase is first factor times L1 plus second
            // factor times L2.
            double ef1 = 0, ef2 = 0, ef3 = 0;
            double ef4 = 0, ef5 = 0, ef6 = 0;
            // The outputs are assigned before any early return, so callers always receive non-null
            // lists.
            Llist = new List<Matrix>();
            AmIndexlist = new List<int[]>();
            WaveLenthlist = new List<double[]>();
            Alist = new List<Matrix>();

            int epochnum = 0;
            int refs;
            int refglo;
            int refcmp;

            // The float result is only tested for presence; no value from it is read later.
            StaticSloveFloatResult floatresult = Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (floatresult == null)
            {
                return false;
            }
            // The fixed result always comes from Lw mode, whatever SolvModeUsed is, and is
            // dereferenced only in Lc mode, which is why only that branch checks it for null.
            StaticSloveFixedResult fixedresult = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);
         
            // define frequency combinations
            if (SolvModeUsed == StaticSloveMode.L1 || SolvModeUsed == StaticSloveMode.L1L2)
            {
                ef1 = 1;
                ef2 = 0;
                ef3 = 1;
                ef4 = 0;
                ef5 = 1;
                ef6 = 0;
            }
            else if (SolvModeUsed == StaticSloveMode.L2)
            {
                ef1 = 0;
                ef2 = 1;
                ef3 = 0;
                ef4 = 1;
                ef5 = 0;
                ef6 = 1;
            }
            else if (SolvModeUsed == StaticSloveMode.Lw)
            {
                // Example: with factors (1, -1) a satellite's combined phase is L1 - L2; with the
                // Ln factors (1, 1) below it is L1 + L2.
                ef1 = 1;
                ef2 = -1;
                ef3 = 1;
                ef4 = -1;
                ef5 = 1;
                ef6 = -1;
            }
            else if (SolvModeUsed == StaticSloveMode.Ln)
            {
                ef1 = 1;
                ef2 = 1;
                ef3 = 1;
                ef4 = 1;
                ef5 = 1;
                ef6 = 1;
            }
            else if (SolvModeUsed == StaticSloveMode.Lc)
            {
                // Lc corrects every row with the fixed Lw value NCombinCalued, so it cannot
                // proceed without that result.
                if (fixedresult == null)
                {
                    return false;
                }
                ef1 = 2.54572778016316;
                ef2 = -1.983683984542722;
                // ef3/ef4 stay zero here because in Lc the GLONASS factors depend on each
                // satellite's channel frequencies and are computed inside the epoch loop.
                ef3 = 0;
                ef4 = 0;
                ef5 = 2.4871683136169254;
                ef6 = -1.9232363106605321;
            }
            // nifa1 and nifa2 start at the refs-group values; in Lc mode each row reassigns them
            // for its own group before they are used.
            double nifa1 = 0.5620437956204379;
            double nifa2 = 1.983683984542722;
            // The refs and refcmp groups use fixed frequencies, so their wavelengths and factors
            // are computed once; the GLONASS values lamd5 and fc2 depend on the channel and are
            // filled per satellite.
            double lamd1 = StaticSloveAd.GetCombinedWavelength(ef1, ef2, 1.57542e9, 1.2276e9);
            double lamd3 = StaticSloveAd.GetCombinedWavelength(ef5, ef6, 1.561098e9, 1.20714e9);
            double lamd5 = 0;
            double fc1 = StaticSloveAd.GetCombinedIoef(ef1, ef2, 1.57542e9, 1.2276e9);
            double fc2 = 0;
            double fc5 = StaticSloveAd.GetCombinedIoef(ef5, ef6, 1.561098e9, 1.20714e9);
            SpatialPosition RovStationClone = RoverPosition.Clone();

            // Three unknowns, one for each element of the differenced three-element vectors placed
            // in A1.
            int paramnum = 3;
            // Accumulates A1 transposed times P1FactorList times A1 over every block built below,
            // across all epochs.
            Matrix ADrefADrefList = new Matrix(paramnum, paramnum);

            // loop over each epoch
            for (epochnum = 0; epochnum < obsEpochs.Count; epochnum++)
            {
                // zyt becomes the first solve period whose inclusive StartIndex..EndIndex range
                // contains the epoch; epochs outside every period are skipped.
                int zyt = -1;

                for (int i = 0; i < solvePeriods.Count; i++)
                {
                    if (epochnum >= solvePeriods[i].StartIndex && epochnum <= solvePeriods[i].EndIndex)
                    {
                        zyt = i;
                        break;
                    }
                }

                if (zyt == -1)
                {
                    continue;
                }

                // A period with no reference satellite in any group cannot form differences, so
                // its epochs are skipped.
                if (solvePeriods[zyt].RefSate == -1 && solvePeriods[zyt].RefSateGlo == -1
                    && solvePeriods[zyt].RefSateCmp == -1)
                {   
                    continue;
                }

                refs = solvePeriods[zyt].RefSate;
                refglo = solvePeriods[zyt].RefSateGlo;
                refcmp = solvePeriods[zyt].RefSateCmp;

                // Hold each group reference's three-element vector and scalar model. They stay
                // zero when that reference is not tracked, and the matching is* flag then keeps
                // that group's satellites out of the rows.
                double[] ref_p_ip1 = new double[3];
                double ref_rtrop1 = 0; 
                double[] ref_p_ip5 = new double[3];
                double ref_rtrop5 = 0; 
                double[] ref_p_ip3 = new double[3];
                double ref_rtrop3 = 0; 

                bool isgps = false;
                bool isglo = false;
                bool iscmp = false;
                double[] refsdipformlist = new double[3];

                double[] al_ion = new double[3];
                double ion_rover = 0;
                double data_mod = 0;
                double reflamd5 = 0;

                // GetPhaseModSdf yields a three-element array and a scalar model value; the
                // ComputeHeightCorrection result is subtracted from the scalar before it enters
                // any difference.
                if (obsEpochs[epochnum].prnForSolve.Contains(refs))
                {
                    obsEpochs[epochnum].GetPhaseModSdf(fc1, refs, basePosition, RovStationClone, out ref_p_ip1, out ref_rtrop1);
                    double n_temp = ComputeHeightCorrection(ef1, ef2, 0.19029367279836487, 0.24421021342456825,
                        obsEpochs[epochnum].AEle[refs], obsEpochs[epochnum].BEle[refs]);
                    ref_rtrop1 = ref_rtrop1 - n_temp;
                    isgps = true;
                }

                if (obsEpochs[epochnum].prnForSolve.Contains(refglo))
                {
                    double nn1, nn2;
                    nn1 = Constant.GetGloL1Fre((int)obsEpochs[epochnum].channel[refglo]);
                    nn2 = Constant.GetGloL2Fre((int)obsEpochs[epochnum].channel[refglo]);
                    // In Lc mode the GLONASS factors come from the reference channel frequencies:
                    // ef3 = f1²/(f1²-f2²) and ef4 = -f1·f2/(f1²-f2²).
                    if (SolvModeUsed == StaticSloveMode.Lc)
                    {
                        ef3 = nn1 * nn1 / (nn1 * nn1 - nn2 * nn2);
                        ef4 = -nn1 * nn2 / (nn1 * nn1 - nn2 * nn2);
                    }
                    fc2 = StaticSloveAd.GetCombinedIoef(ef3, ef4, nn1, nn2);
                    obsEpochs[epochnum].GetPhaseModSdf(fc2, refglo, basePosition, RovStationClone, out ref_p_ip5, out ref_rtrop5);

                    // The two wavelengths passed here are 2.99792458e8 divided by each channel
                    // frequency.
                    double n_temp = ComputeHeightCorrection(ef3, ef4, 2.99792458e8 / nn1, 2.99792458e8 / nn2,
                        obsEpochs[epochnum].AEle[refglo], obsEpochs[epochnum].BEle[refglo]);
                    ref_rtrop5 = ref_rtrop5 - n_temp;
                    // reflamd5 is kept apart from lamd5 because satellites on different channels
                    // have different combined wavelengths, and each row corrects for that mismatch
                    // below.
                    reflamd5 = StaticSloveAd.GetCombinedWavelength(ef3, ef4, nn1, nn2);
                    isglo = true;
                }
                

                if (obsEpochs[epochnum].prnForSolve.Contains(refcmp))
                {
                    obsEpochs[epochnum].GetPhaseModSdf(fc5, refcmp, basePosition, RovStationClone, out ref_p_ip3, out ref_rtrop3);
                    double n_temp = ComputeHeightCorrection(ef5, ef6, 0.19203948631027648, 0.2483493695843067,
                        obsEpochs[epochnum].AEle[refcmp], obsEpochs[epochnum].BEle[refcmp]);
                    ref_rtrop3 = ref_rtrop3 - n_temp;
                    iscmp = true;
                }
                
                // None of the three references is tracked in this epoch, so no row can be
                // differenced.
                if (!isgps && !isglo && !iscmp)
                {
                    continue;
                }

                // tracked satellites with their ambiguity indices
                SortedList<int, int[]> tmpAmList = new SortedList<int, int[]>();

                // tmpAmList is keyed by PRN, so rows are built in ascending PRN order. Each value
                // holds the AmFloatList index, the Lw fixed-list index or -1, and the ambiguities
                // index or -1. A PRN listed twice in prnForSolve would make SortedList.Add throw.
                for (int i = 0; i < obsEpochs[epochnum].prnForSolve.Count; i++ )
                {
                    int temprn = obsEpochs[epochnum].prnForSolve[i];
                    // Reference satellites of all three groups get no row; they appear only as the
                    // subtracted term of other rows.
                    if (temprn == refs || temprn == refglo || temprn == refcmp)
                    {
                        continue;
                    }

                    int amrefrownum = -1;
                    int amnumrownum = -1;
                    int irownum = -1;

                    // Each lookup here and below takes the first entry whose PRN matches and whose
                    // inclusive index range covers this epoch.
                    for (int j = 0; j < AmFloatList.Count; j++)
                    {
                        if (AmFloatList[j].Prn == temprn && epochnum >= AmFloatList[j].StartIndex
                            && epochnum <= AmFloatList[j].EndIndex)
                        {
                            amrefrownum = j;
                            break;
                        }
                    }

                    if (SolvModeUsed == StaticSloveMode.Lc)
                    {
                        amnumrownum = -1;
                        for (int j = 0; j < fixedresult.AmFixedList.Count; j++)
                        {
                            if (fixedresult.AmFixedList[j].Prn == temprn
                                && epochnum >= fixedresult.AmFixedList[j].StartIndex
                                && epochnum <= fixedresult.AmFixedList[j].EndIndex)
                            {
                                amnumrownum = j;
                                break;
                            }
                        }
                    }

                    for (int j = 0; j < ambiguities.Count; j++)
                    {
                        if (ambiguities[j].Prn == temprn
                      && epochnum >= ambiguities[j].StartIndex
                      && epochnum <= ambiguities[j].EndIndex)
                        {
                            irownum = j;
                            break;
                        }
                    }

                    // A satellite with no covering float ambiguity gets no row.
                    if (amrefrownum == -1)
                    {
                        continue;
                    }
                    if (SolvModeUsed == StaticSloveMode.Lc && amnumrownum == -1)
                    {
                        continue;
                    }
                    // PRNs 36 to 66 need an ambiguities entry because their rows read RefSdAM1 and
                    // RefSdAM2 from it; other satellites may carry -1 in that slot.
                    if (irownum == -1 && temprn > 35 && temprn < 67)
                    {
                        continue;
                    }
                    int[] data = new int[3] { amrefrownum, amnumrownum, irownum };

                    tmpAmList.Add(temprn, data);
                }

                // num counts the accepted satellites and sets the row count of every matrix for
                // this epoch; with zero, empty matrices are still appended to the lists.
                int num = tmpAmList.Keys.Count;


                Matrix A1 = new Matrix(num, paramnum);
                Matrix L1 = new Matrix(num, 1);
                // Unit diagonal weights: each filled row gets weight 1.
                Matrix P1FactorList = new Matrix(num, num);
                double[] lamdlist = new double[num];
                double iono = 0.0;

                // fill out design mat, constant vect, and weight mat.
                for (int i = 0; i < num; i++)
                {
                    // PRNs below 35 pair with refs, PRNs 36 to 66 with refglo and PRNs above 67
                    // with refcmp, each only if that group's reference is tracked. PRN 35, PRN 67
                    // or a group without its reference reaches the else branch, which leaves that
                    // row, its weight and its wavelength at zero.
                    int temprn = tmpAmList.Keys[i];
                    iono = 0.0;
                    if (temprn < 35 && isgps)
                    {
                        obsEpochs[epochnum].GetPhaseModSdf(fc1, temprn,
                            basePosition, RovStationClone, out al_ion, out ion_rover);
                        iono = ComputeHeightCorrection(ef1, ef2, 0.19029367279836487, 0.24421021342456825,
                        obsEpochs[epochnum].AEle[temprn], obsEpochs[epochnum].BEle[temprn]);
                        ion_rover = ion_rover - iono;
                        // The design row is the satellite's vector minus the reference's, so it is
                        // a between-satellite difference.
                        refsdipformlist[0] = al_ion[0] - ref_p_ip1[0];
                        refsdipformlist[1] = al_ion[1] - ref_p_ip1[1];
                        refsdipformlist[2] = al_ion[2] - ref_p_ip1[2];
                        // Misclosure = (lamd1 × combined phase - model) for the satellite minus
                        // the same for refs. Example in L1 mode: lamd1·L1 - model for the
                        // satellite, minus lamd1·L1 of refs - its model.
                        data_mod = (lamd1 * (ef1 * obsEpochs[epochnum].L1[temprn] + ef2 * obsEpochs[epochnum].L2[temprn]) - ion_rover)
                            - (lamd1 * (ef1 * obsEpochs[epochnum].L1[refs] + ef2 * obsEpochs[epochnum].L2[refs]) - ref_rtrop1);
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            nifa1 = 0.5620437956204379;
                            nifa2 = 1.983683984542722;
                            // Lc also removes the fixed Lw value, scaled by nifa2 and the
                            // wavelength, from the misclosure.
                            data_mod = data_mod - (0 + nifa2 * fixedresult.AmFixedList[tmpAmList[temprn][1]].NCombinCalued) * lamd1;
                        }
                        lamdlist[i] = lamd1;
                    }
                    else if (temprn > 35 && temprn < 67 && isglo) //GL
                    {
                        double nn1, nn2;
                        nn1 = Constant.GetGloL1Fre((int)obsEpochs[epochnum].channel[temprn]);
                        nn2 = Constant.GetGloL2Fre((int)obsEpochs[epochnum].channel[temprn]);
                        // ef3/ef4 now hold this satellite's channel factors, so the refglo term of
                        // the misclosure below uses these factors together with reflamd5.
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            ef3 = nn1 * nn1 / (nn1 * nn1 - nn2 * nn2);
                            ef4 = -nn1 * nn2 / (nn1 * nn1 - nn2 * nn2);
                        }
                        lamd5 = StaticSloveAd.GetCombinedWavelength(ef3, ef4, nn1, nn2);
                        fc2 = StaticSloveAd.GetCombinedIoef(ef3, ef4, nn1, nn2);
                        obsEpochs[epochnum].GetPhaseModSdf(fc2, temprn,
                            basePosition, RovStationClone, out al_ion, out ion_rover);
                        iono = ComputeHeightCorrection(ef3, ef4, 2.99792458e8 / nn1, 2.99792458e8 / nn2,
                          obsEpochs[epochnum].AEle[temprn], obsEpochs[epochnum].BEle[temprn]);

                        ion_rover = ion_rover - iono;
                        refsdipformlist[0] = al_ion[0] - ref_p_ip5[0];
                        refsdipformlist[1] = al_ion[1] - ref_p_ip5[1];
                        refsdipformlist[2] = al_ion[2] - ref_p_ip5[2];
                        // The last term corrects the wavelength mismatch: (lamd5 - reflamd5) times
                        // the combined RefSdAM1/RefSdAM2 of this satellite's ambiguities entry.
                        // With equal channels the two wavelengths match and the term is zero.
                        data_mod = (lamd5 * (ef3 * obsEpochs[epochnum].L1[temprn] + ef4 * obsEpochs[epochnum].L2[temprn]) - ion_rover)
                            - (reflamd5 * (ef3 * obsEpochs[epochnum].L1[refglo] + ef4 * obsEpochs[epochnum].L2[refglo])

                            - ref_rtrop5) - (lamd5 - reflamd5) * (ef3 * ambiguities[tmpAmList[temprn][2]].RefSdAM1 + ef4 * ambiguities[tmpAmList[temprn][2]].RefSdAM2);
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            // For GLONASS the nifa values come from the satellite's own
                            // frequencies: nifa1 = f1/(f1+f2) and nifa2 = f1·f2/(f1²-f2²).
                            nifa1 = (nn1 / (nn1 + nn2));
                            nifa2 = nn1 * nn2 / (nn1 * nn1 - nn2 * nn2);
                            data_mod = data_mod - (0 + nifa2 * fixedresult.AmFixedList[tmpAmList[temprn][1]].NCombinCalued) * lamd5;
                        }
                        lamdlist[i] = lamd5;
                    }
                    else if (temprn > 67 && iscmp)
                    {
                        obsEpochs[epochnum].GetPhaseModSdf(fc5, temprn,
                            basePosition, RovStationClone, out al_ion, out ion_rover);
                        iono = ComputeHeightCorrection(ef5, ef6, 0.19203948631027648, 0.2483493695843067,
                        obsEpochs[epochnum].AEle[temprn], obsEpochs[epochnum].BEle[temprn]);
                        ion_rover = ion_rover - iono;
                        refsdipformlist[0] = al_ion[0] - ref_p_ip3[0];
                        refsdipformlist[1] = al_ion[1] - ref_p_ip3[1];
                        refsdipformlist[2] = al_ion[2] - ref_p_ip3[2];
                        data_mod = (lamd3 * (ef5 * obsEpochs[epochnum].L1[temprn] + ef6 * obsEpochs[epochnum].L2[temprn]) - ion_rover)
                            - (lamd3 * (ef5 * obsEpochs[epochnum].L1[refcmp] + ef6 * obsEpochs[epochnum].L2[refcmp]) - ref_rtrop3);
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            // The refcmp group uses its own fixed nifa pair.
                            nifa1 = 0.5639320029563932;
                            nifa2 = 1.9232363106605321;
                            data_mod = data_mod - (0 + nifa2 * fixedresult.AmFixedList[tmpAmList[temprn][1]].NCombinCalued) * lamd3;
                        }
                        lamdlist[i] = lamd3;
                    }
                    else
                    {
                        continue;
                    }
                    P1FactorList[i, i] = 1;
                    A1[i, 0] = refsdipformlist[0];
                    A1[i, 1] = refsdipformlist[1];
                    A1[i, 2] = refsdipformlist[2];

                    L1[i, 0] = data_mod;
                    // In Lc mode the stored wavelength is scaled by nifa1, so WaveLenthlist
                    // carries the factor that multiplies this row's ambiguity.
                    if (SolvModeUsed == StaticSloveMode.Lc)
                    {
                        lamdlist[i] = nifa1 * lamdlist[i];
                    }
                }
                // Adds this epoch's block to the running sum.
                ADrefADrefList += A1.Transpose() * P1FactorList * A1;
                Llist.Add(L1);
                // Maps each row, in the same PRN order as A1 and L1, to its AmFloatList entry.
                int[] tempamindexlist = new int[num];
                for (int i = 0; i < num; i++)
                {
                    int temprn = tmpAmList.Keys[i];
                    tempamindexlist[i] = tmpAmList[temprn][0];
                }
                AmIndexlist.Add(tempamindexlist);
                WaveLenthlist.Add(lamdlist);
                Alist.Add(A1);


                // L1L2 appends a second block for the same epoch, built from the L2 phase alone
                // with factors (0, 1) and freshly computed reference models.
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    double ef2_strich;
                    double de4, de5, de6;

                    // The flags are set again because the reference models are recomputed with the
                    // L2 factors.
                    isgps = false;
                    isglo = false;
                    iscmp = false;

                    if (obsEpochs[epochnum].prnForSolve.Contains(refs))
                    {
                        ef2_strich = 1.6469444444444445;
                        // For refs and refcmp the first argument in this pass is a constant; for
                        // GLONASS it is computed by GetCombinedIoef with factors (0, 1).
                        obsEpochs[epochnum].GetPhaseModSdf(ef2_strich, refs, basePosition, RovStationClone, out ref_p_ip1, out ref_rtrop1);
                        double n_temp = ComputeHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                        obsEpochs[epochnum].AEle[refs], obsEpochs[epochnum].BEle[refs]);
                        ref_rtrop1 = ref_rtrop1 - n_temp;
                        isgps = true;
                    }
                    if (obsEpochs[epochnum].prnForSolve.Contains(refglo))
                    {
                        double nn1, nn2;
                        nn1 = Constant.GetGloL1Fre((int)obsEpochs[epochnum].channel[refglo]);
                        nn2 = Constant.GetGloL2Fre((int)obsEpochs[epochnum].channel[refglo]);
                        ef2_strich = StaticSloveAd.GetCombinedIoef(0, 1, nn1, nn2);
                        obsEpochs[epochnum].GetPhaseModSdf(ef2_strich, refglo, basePosition, RovStationClone, out ref_p_ip5, out ref_rtrop5);
                        double n_temp = ComputeHeightCorrection(0, 1, 2.99792458e8 / nn1, 2.99792458e8 / nn2,
                        obsEpochs[epochnum].AEle[refglo], obsEpochs[epochnum].BEle[refglo]);
                        ref_rtrop5 = ref_rtrop5 - n_temp;
                        reflamd5 = StaticSloveAd.GetCombinedWavelength(0, 1, nn1, nn2);
                        isglo = true;
                    }
                    if (obsEpochs[epochnum].prnForSolve.Contains(refcmp))
                    {
                        ef2_strich = 1.7032461936225223;
                        obsEpochs[epochnum].GetPhaseModSdf(ef2_strich, refcmp, basePosition, RovStationClone, out ref_p_ip3, out ref_rtrop3);
                        double n_temp = ComputeHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                         obsEpochs[epochnum].AEle[refcmp], obsEpochs[epochnum].BEle[refcmp]);
                        ref_rtrop3 = ref_rtrop3 - n_temp;
                        iscmp = true;
                    }
                    if (!isgps && !isglo && !iscmp)
                    {
                        continue;
                    }

                    // New matrices and a new array, so the first block already added to the lists
                    // keeps its values.
                    A1 = new Matrix(num, paramnum);
                    L1 = new Matrix(num, 1);
                    P1FactorList = new Matrix(num, num);
                    lamdlist = new double[num];
                    for (int i = 0; i < num; i++)
                    {
                        int temprn = tmpAmList.Keys[i];
                        if (temprn < 35 && isgps)
                        {
                            ef2_strich = 1.6469444444444445;
                            de4 = 0.24421021342456825;
                            obsEpochs[epochnum].GetPhaseModSdf(ef2_strich, temprn,
                                basePosition, RovStationClone, out al_ion, out ion_rover);
                         // The height correction here uses the pure-L2 pair (0, 1), as for the
                         // reference satellite in this pass.
                         double n_temp=ComputeHeightCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
                        obsEpochs[epochnum].AEle[temprn], obsEpochs[epochnum].BEle[temprn]);
                        ion_rover=ion_rover-n_temp;
                            refsdipformlist[0] = al_ion[0] - ref_p_ip1[0];
                            refsdipformlist[1] = al_ion[1] - ref_p_ip1[1];
                            refsdipformlist[2] = al_ion[2] - ref_p_ip1[2];
                            // de4 multiplies L2 alone; the 0 * L1 terms keep the shape of the
                            // first-pass formula.
                            data_mod = (de4 * (0 * obsEpochs[epochnum].L1[temprn] + 1 * obsEpochs[epochnum].L2[temprn]) - ion_rover)
                           - (de4 * (0 * obsEpochs[epochnum].L1[refs] + 1 * obsEpochs[epochnum].L2[refs]) - ref_rtrop1);
                            lamdlist[i] = de4;
                        }
                        else if (temprn > 35 && temprn < 67 && isglo) //GL
                        {
                            double nn1, nn2;
                            nn1 = Constant.GetGloL1Fre((int)obsEpochs[epochnum].channel[temprn]);
                            nn2 = Constant.GetGloL2Fre((int)obsEpochs[epochnum].channel[temprn]);
                            ef2_strich = StaticSloveAd.GetCombinedIoef(0, 1, nn1, nn2);
                            de5 = StaticSloveAd.GetCombinedWavelength(0, 1, nn1, nn2);
                            obsEpochs[epochnum].GetPhaseModSdf(ef2_strich, temprn,
                                basePosition, RovStationClone, out al_ion, out ion_rover);
                        // The GLONASS height correction here uses the L2-only pair, as for the
                        // reference satellite.
                        double n_temp=ComputeHeightCorrection(0, 1, 2.99792458e8 / nn1, 2.99792458e8 / nn2,
                        obsEpochs[epochnum].AEle[temprn], obsEpochs[epochnum].BEle[temprn]);
                        ion_rover=ion_rover-n_temp;
                            refsdipformlist[0] = al_ion[0] - ref_p_ip5[0];
                            refsdipformlist[1] = al_ion[1] - ref_p_ip5[1];
                            refsdipformlist[2] = al_ion[2] - ref_p_ip5[2];
                            // The same wavelength-mismatch correction as in the first pass, which
                            // with factors (0, 1) keeps only RefSdAM2.
                            data_mod = (de5 * (0 * obsEpochs[epochnum].L1[temprn] + 1 * obsEpochs[epochnum].L2[temprn]) - ion_rover)
                              - (reflamd5 * (0 * obsEpochs[epochnum].L1[refglo] + 1 * obsEpochs[epochnum].L2[refglo])
                              - ref_rtrop5) - (de5 - reflamd5) * (0 * ambiguities[tmpAmList[temprn][2]].RefSdAM1 + 1 * ambiguities[tmpAmList[temprn][2]].RefSdAM2);
                            lamdlist[i] = de5;
                        }
                        else if (temprn > 67 && iscmp)
                        {
                            ef2_strich = 1.7032461936225223;
                            de6 = 0.2483493695843067;
                            obsEpochs[epochnum].GetPhaseModSdf(ef2_strich, temprn,
                                basePosition, RovStationClone, out al_ion, out ion_rover);
                        double n_temp=ComputeHeightCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
                        obsEpochs[epochnum].AEle[temprn], obsEpochs[epochnum].BEle[temprn]);
                        ion_rover=ion_rover-n_temp;
                            refsdipformlist[0] = al_ion[0] - ref_p_ip3[0];
                            refsdipformlist[1] = al_ion[1] - ref_p_ip3[1];
                            refsdipformlist[2] = al_ion[2] - ref_p_ip3[2];
                            data_mod = (de6 * (0 * obsEpochs[epochnum].L1[temprn] + 1 * obsEpochs[epochnum].L2[temprn]) - ion_rover)
                              - (de6 * (0 * obsEpochs[epochnum].L1[refcmp] + 1 * obsEpochs[epochnum].L2[refcmp]) - ref_rtrop3);
                            lamdlist[i] = de6;
                        }
                        else
                        {
                            // As in the first pass, this leaves the row, its weight and its
                            // wavelength at zero.
                            continue;
                        }
                        P1FactorList[i, i] = 1;
                        A1[i, 0] = refsdipformlist[0];
                        A1[i, 1] = refsdipformlist[1];
                        A1[i, 2] = refsdipformlist[2];

                        L1[i, 0] = data_mod;
                    }

                    ADrefADrefList += A1.Transpose() * P1FactorList * A1;

                    Llist.Add(L1);
                    tempamindexlist = new int[num];
                    for (int i = 0; i < num; i++)
                    {
                        int temprn = tmpAmList.Keys[i];
                        // The offset by AmFloatList.Count makes the L2 block address a second set
                        // of ambiguity slots after the first. Example: with 10 float ambiguities,
                        // entry 3 becomes 13.
                        tempamindexlist[i] = tmpAmList[temprn][0] + AmFloatList.Count;
                    }
                    AmIndexlist.Add(tempamindexlist);
                    WaveLenthlist.Add(lamdlist);
                    Alist.Add(A1);
                 }
            }
            return true;
        }

        /// <summary>
        /// Posts the text as a baseline message tagged with Staticline.LineName to
        /// Staticline.ProDoc, only when isOutPutMsgOrStep is set; otherwise it does nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OutPutMessage(string ProcessStr, ProInfoType InfoType)
        {
            if (this.isOutPutMsgOrStep)
            {
                ProcessInfoEventArgs EventMessage = new ProcessInfoEventArgs(ProcessStr,
                    InfoType, ProInfoSourceType.Baseline, this.Staticline.LineName);
                this.Staticline.ProDoc.PostProinfoMsg(EventMessage);
            }
        }
        /// <summary>
        /// Posts a step event carrying currentStep, totalSteps and stepMsg to the same document,
        /// under the same isOutPutMsgOrStep switch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OutPutSolveStep(int currentStep, int totalSteps, string stepMsg)
        {
            if (this.isOutPutMsgOrStep)
            {
                ProStepEventArgs stepe = new ProStepEventArgs(1, currentStep, totalSteps, stepMsg);
                this.Staticline.ProDoc.PostStepMsg(stepe);
            }
        }
    }
}
