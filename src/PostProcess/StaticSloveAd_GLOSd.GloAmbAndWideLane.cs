/*
 * Works out GLO single-difference ambiguity parameters for a static baseline and attempts
 * wide-lane fixing. iFixGLOSdAm seeds each GLO ambiguity with a rounded phase-minus-code estimate
 * over its epoch span. It drops spans with too few clean epochs, then replaces each non-reference
 * ambiguity with copies clipped to the epochs it shares with reference ambiguities.
 * NwfixByMwCombin reads ambiguityParams, solvePeriods and observations in two passes: it averages
 * a combination per ambiguity, scores five integer candidates, and keeps only ambiguities whose
 * best candidate clearly beats the runner-up. Two static helpers derive the wavelength and a
 * second factor for a linear L1/L2 combination.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.VisualStyles;
using System.Linq;
using GPSData;
using System.Runtime.CompilerServices;

namespace PostProcess
{
    public partial class StaticSloveAd_GLOSd
    {
        #region//计算浮动GLO卫星双差模糊度
        #region//整体解算模糊度整数化
        /// <summary>
        /// Rebuilds Ambiguities in place. The loop runs from the end so RemoveAt only shifts
        /// entries already visited. In two-carrier mode an ambiguity must pass both the L1 and the
        /// L2 test to survive.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void iFixGLOSdAm()
        {
            int nCarrierNum =1;                                    //需要解算载波的个数
            if (solveMode != StaticSloveMode.L1 && solveMode != StaticSloveMode.L2)
                nCarrierNum = 2;                            //对于gps或glo双频解算，只有组合解算需要解两个载波，其余情况只需解算一个载波
            Ambiguities.Sort();                                 //对模糊度由小到大排序
            for (int iAmbiguity = Ambiguities.Count - 1; iAmbiguity >= 0; iAmbiguity--)
            {
                int iPrn = Ambiguities[iAmbiguity].Prn;       //模糊度所对应的卫星号
                // Only PRNs 36 through 66 are treated; the others keep their entries untouched.
                if (iPrn <= 35 || iPrn >= 67)
                    continue; //只处理GLO

                int iStart = Ambiguities[iAmbiguity].StartIndex;
                int iEnd = Ambiguities[iAmbiguity].EndIndex;
                List<double> L1Am = new List<double>();
                List<double> L2Am = new List<double>();
                for (int j = iStart; j <= iEnd; j++)
                {
                    // Each sample is the carrier value minus the code divided by a factor looked
                    // up from that epoch's channel, giving one rough ambiguity value per epoch of
                    // the span.
                    double L1B1 = GPSData.Constant.GetGloL1B1((int)observations[j].channel[iPrn]);
                    double L2B2 = GPSData.Constant.GetGloL2B2((int)observations[j].channel[iPrn]);
                    L1Am.Add((observations[j].L1[iPrn] * L1B1 - observations[j].CA[iPrn]) / L1B1);
                    L2Am.Add((observations[j].L2[iPrn] * L2B2 - observations[j].CY[iPrn]) / L2B2);
                }

                double dMean = 0;
                if (nCarrierNum == 2 || solveMode == StaticSloveMode.L1)
                {
                    bool bNoOutlier;
                    // Recomputes mean and population standard deviation over the surviving samples
                    // and strips every sample beyond 3.5 sigma, until a pass removes nothing. If
                    // all samples are equal the deviation is zero, nothing exceeds it, and the
                    // loop ends after one pass. Removing from the end keeps k valid.
                    do
                    {
                        double dSum = 0;
                        for (int k = 0; k < L1Am.Count; k++)
                            dSum += L1Am[k];
                        dMean = dSum / L1Am.Count;
                        double dVar = 0;
                        for (int k = 0; k < L1Am.Count; k++)
                            dVar += Math.Pow(L1Am[k] - dMean, 2);
                        double dStd = Math.Sqrt(dVar / L1Am.Count);
                        bNoOutlier = true;
                        for (int k = L1Am.Count - 1; k >= 0; k--)
                        {
                            if (Math.Abs(L1Am[k] - dMean) > 3.5 * dStd)
                            {
                                bNoOutlier = false;
                                L1Am.RemoveAt(k);
                            }
                        }
                    } while (!bNoOutlier);
                    // The threshold is one below MinSloveEpoch, so with MinSloveEpoch 10 nine
                    // clean epochs suffice. dMean comes from the last pass, which removed nothing,
                    // so it matches the remaining samples.
                    if (L1Am.Count >= Staticline.SolveConfig.MinSloveEpoch - 1)
                    {
                        Ambiguities[iAmbiguity].ApxAm1 = Math.Round(dMean);
                        // The a-priori deviation shrinks with sample count but never drops below
                        // 10; with 25 samples it is 10 + 10/5 = 12.
                        if (Ambiguities[iAmbiguity].isRef)
                            Ambiguities[iAmbiguity].ApxStdAm1 = 10 + 10 / Math.Sqrt(L1Am.Count);
                        else
                            Ambiguities[iAmbiguity].ApxStdAm1 = 10 + 10 / Math.Sqrt(L1Am.Count);
                    }
                    else
                    {
                        Ambiguities.RemoveAt(iAmbiguity);
                        // Skips the L2 test for an entry that no longer exists at this index.
                        continue;
                    }
                }
                if (nCarrierNum == 2 || solveMode == StaticSloveMode.L2)
                {
                    bool bNoOutlier;
                    do
                    {
                        double dSum = 0;
                        for (int k = 0; k < L2Am.Count; k++)
                            dSum += L2Am[k];
                        dMean = dSum / L2Am.Count;
                        double dVar = 0;
                        for (int k = 0; k < L2Am.Count; k++)
                            dVar += Math.Pow(L2Am[k] - dMean, 2);
                        double dStd = Math.Sqrt(dVar / L2Am.Count);
                        bNoOutlier = true;
                        for (int k = L2Am.Count - 1; k >= 0; k--)
                        {
                            if (Math.Abs(L2Am[k] - dMean) > 3.5 * dStd)
                            {
                                bNoOutlier = false;
                                L2Am.RemoveAt(k);
                            }
                        }
                    } while (!bNoOutlier);
                    if (L2Am.Count >= Staticline.SolveConfig.MinSloveEpoch - 1)
                    {
                        Ambiguities[iAmbiguity].ApxAm2 = Math.Round(dMean);
                        // On L2 a reference ambiguity gets a base of 12 instead of 10, e.g. 14
                        // against 12 with 25 samples.
                        if (Ambiguities[iAmbiguity].isRef)
                            Ambiguities[iAmbiguity].ApxStdAm2 = 12 + 10 / Math.Sqrt(L2Am.Count);
                        else
                            Ambiguities[iAmbiguity].ApxStdAm2 = 10 + 10 / Math.Sqrt(L2Am.Count);
                    }
                    else
                    {
                        Ambiguities.RemoveAt(iAmbiguity);
                    }
                }
            }

            // Indices are gathered from the end, so this list holds them in descending order.
            List<int> iRefSatArr = new List<int>();         //参考星模糊度索引
            for (int iAmbiguity = Ambiguities.Count - 1; iAmbiguity >= 0; iAmbiguity--)
            {
                if (Ambiguities[iAmbiguity].isRef)
                    iRefSatArr.Add(iAmbiguity);
            }
            // Without any reference ambiguity every entry is discarded, non-GLO ones included.
            if (iRefSatArr.Count == 0)
            {
                Ambiguities.Clear();
            }
            else
            {
                for (int iAmbiguity = Ambiguities.Count - 1; iAmbiguity >= 0; iAmbiguity--)
                {
                    SdAmParm knownam = Ambiguities[iAmbiguity];
                    if (knownam.isRef)
                        continue;

                    // The non-reference entry is replaced by one clone per reference span that
                    // overlaps it by at least MinSloveEpoch epochs. Clones are appended above the
                    // descending loop index, so they are never revisited. E.g. a reference over
                    // 100..500 and this entry over 450..900 give 450..500, 51 epochs, kept if
                    // MinSloveEpoch is at most 51. With no sufficient overlap the entry simply
                    // disappears.
                    Ambiguities.RemoveAt(iAmbiguity);
                    for (int ich = 0; ich < iRefSatArr.Count; ich++)
                    {
                        int iref = iRefSatArr[ich];
                        int istartIndex = Math.Max(Ambiguities[iref].StartIndex, knownam.StartIndex);
                        int iendIndex = Math.Min(Ambiguities[iref].EndIndex, knownam.EndIndex);
                        if(iendIndex-istartIndex+1<Staticline.SolveConfig.MinSloveEpoch)
                            continue;
                        SdAmParm newam = knownam.Clone();
                        newam.StartIndex=istartIndex ;
                        newam.EndIndex =iendIndex;
                        Ambiguities.Add(newam);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Returns true when at least one ambiguity is fixed; sresult is allocated either way and
        /// holds only fixed entries, with NCombinCalued set to the chosen integer. amArray runs
        /// parallel to sresult.AmFixedList, holding one candidate list per ambiguity. Removals
        /// after the first pass hit both lists so one index addresses both in the second pass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NwfixByMwCombin(out StaticSloveFixedResult sresult)
        {
            int j; int k;
            double f1 = 1;                                                  //组合系数L1
            double f2 = -1;                                                 //组合系数L2
            // Weights the code part of the combination computed per epoch below.
            double f3 = 0.12408759124087591;
            int iRef=-1;

            List<List<DN>> amArray = new List<List<DN>>();
            sresult = new StaticSloveFixedResult();
            sresult.SolveMode = StaticSloveMode.Lw;
            for (int i = 0; i < ambiguityParams.Count; i++)
            {
                AmresultInfo ares = new AmresultInfo();
                ares.Prn = ambiguityParams[i].Prn;
                ares.StartIndex = ambiguityParams[i].StartIndex;
                ares.EndIndex = ambiguityParams[i].EndIndex;
                ares.StartGpsTime = observations[ares.StartIndex].EpochTime.Clone();
                ares.EndGpsTime = observations[ares.EndIndex].EpochTime.Clone();
                sresult.AmFixedList.Add(ares);
                amArray.Add(new List<DN>());
            }
            int iStep = 0;
            const double L1WaveLenth = 0.19029367279836487, L2WaveLenth = 0.24421021342456825;    //载波L1 L2的波长
            // Pass 0 sums the combination per ambiguity to get its mean and five candidates. Pass
            // 1 revisits the same epochs to accumulate each candidate's squared misfit. Epoch
            // selection is identical in both passes, so the counts from pass 0 serve as divisors
            // in pass 1.
            for (iStep = 0; iStep < 2; iStep++)
            {
                for (j = 0; j < observations.Count; j++)
                {
                    int iGlobalSpIndex = -1;
                    // The first solve period containing epoch j supplies the reference satellite.
                    // Epochs outside every period, periods without a reference, and epochs lacking
                    // the reference in prnForSolve contribute nothing.
                    for (int iSortSp = 0; iSortSp < solvePeriods.Count; iSortSp++)
                    {
                        if (j >= solvePeriods[iSortSp].StartIndex && j <= solvePeriods[iSortSp].EndIndex)
                        { iGlobalSpIndex = iSortSp; break; }
                    }
                    if (iGlobalSpIndex == -1) continue;
                    if (solvePeriods[iGlobalSpIndex].RefSate == -1) continue;
                    iRef = solvePeriods[iGlobalSpIndex].RefSate;
                    if (observations[j].prnForSolve.Contains(iRef) == false) continue;

                    SortedList<int, int> SDAmTable = new SortedList<int, int>();  // 保存与参考卫星共视卫星对应的模糊度起始终止历元
                    for (int i = 0; i < observations[j].prnForSolve.Count; i++)
                    {
                        int iPrn = observations[j].prnForSolve[i];        // 获取当前历元下的卫星号
                        if (iPrn == iRef) continue;

                        int iSortSdAm = -1;
                        // Uses the first AmFixedList entry for this PRN whose span covers epoch j.
                        for (k = 0; k < sresult.AmFixedList.Count; k++)
                        {
                            if (sresult.AmFixedList[k].Prn == iPrn && j >= sresult.AmFixedList[k].StartIndex && j <= sresult.AmFixedList[k].EndIndex)
                            { iSortSdAm = k; break; }
                        }
                        if (iSortSdAm == -1) continue;
                        // SortedList.Add throws if the same PRN appears twice in prnForSolve for
                        // one epoch.
                        SDAmTable.Add(iPrn, iSortSdAm);	              //获得当前历元共视卫星、组合载波对应的模糊度参数的起始历元,UC
                    }

                    int nSate = SDAmTable.Keys.Count;					// 当前历元下的与共视卫星的数目
                    for (int i = 0; i < nSate; i++)
                    {
                        int iPrn = SDAmTable.Keys[i];				    // 当前历元下的与参考星共视卫星的卫星号	
                        // Difference against the reference satellite: L1 minus L2 phase, less f3
                        // times the CA and CY code differences each divided by its wavelength
                        // constant. Because f2 is -1, the minus before f2 turns into a plus.
                        double Ns = (f1 * (observations[j].L1[iPrn] - observations[j].L1[iRef]) + f2 * (observations[j].L2[iPrn] - observations[j].L2[iRef]))-f3*(f1*(observations[j].CA[iPrn]-observations[j].CA[iRef])/L1WaveLenth-f2*(observations[j].CY[iPrn]-observations[j].CY[iRef])/L2WaveLenth);
                        if (iStep == 0)
                        {
                            sresult.AmFixedList[SDAmTable[iPrn]].NCombinCalued += Ns;
                            sresult.AmFixedList[SDAmTable[iPrn]].RelatedCombinObsNum++;
                        }
                        else
                        {
                            for (k = 0; k < 5; k++)
                            {
                                double dif = Math.Pow((amArray[SDAmTable[iPrn]][k].N - Ns), 2);
                                amArray[SDAmTable[iPrn]][k].sNN += dif;
                            }
                        }
                    }
                }
                if (iStep == 0)
                {
                    for (j = sresult.AmFixedList.Count - 1; j >= 0; j--)
                    {
                        // Entries with fewer than MinSloveEpoch contributing epochs leave both
                        // lists together so indices stay paired.
                        if (sresult.AmFixedList[j].RelatedCombinObsNum < Staticline.SolveConfig.MinSloveEpoch)
                        {
                            sresult.AmFixedList.RemoveAt(j);
                            amArray.RemoveAt(j);
                        }
                        else
                        {
                            sresult.AmFixedList[j].NCombinCalued = sresult.AmFixedList[j].NCombinCalued / sresult.AmFixedList[j].RelatedCombinObsNum;
                            // Candidates run from round(mean)-2 to round(mean)+2, so a mean of
                            // 13.4 gives 11 to 15. Math.Round sends halves to even, so 12.5
                            // centres the candidates on 12.
                            double azr = Math.Round(sresult.AmFixedList[j].NCombinCalued, 0) - 2;
                            for (k = 0; k < 5; k++)
                            {
                                DN ambd = new DN();
                                ambd.N = azr + k;
                                amArray[j].Add(ambd);
                            }
                        }
                    }
                }
                else
                {
                    for (j = sresult.AmFixedList.Count - 1; j >= 0; j--)
                    {
                        for (k = 0; k < 5; k++)
                        {
                            // Divides by the same epoch count, turning sums into mean squared
                            // misfits.
                            amArray[j][k].sNN = amArray[j][k].sNN / sresult.AmFixedList[j].RelatedCombinObsNum;
                        }
                        // Sorting relies on DN ordering by sNN, so index 0 is the
                        // best fit and index 1 the runner-up.
                        amArray[j].Sort();
                        double result1 = amArray[j][1].sNN;
                        double result0 = amArray[j][0].sNN;
                        // Ratio test: the runner-up must fit more than three times worse than the
                        // best. For example, 0.9 against 0.2 gives 4.5 and fixes the ambiguity. A
                        // best misfit of zero gives an infinite ratio and fixes it, unless the
                        // runner-up is also zero.
                        if (result1 / result0 > 3)
                        {
                            sresult.AmFixedList[j].NCombinCalued = amArray[j][0].N;
                        }
                        else
                        {
                            // Only AmFixedList is trimmed here; amArray is not read after this
                            // pass.
                            sresult.AmFixedList.RemoveAt(j);
                        }
                    }
                }


            }
            if (sresult.AmFixedList.Count < 1) return false;
            return true;
        }
        #endregion

      
        #region 组合系数计算

        /// <summary>
        /// 计算组合波长
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetCombinedWavelength(double L1Coef, double L2Coef, double F1, double F2)
        {
            // Divides the speed of light in m/s by the combined frequency a·F1 + b·F2;
            // coefficients 1 and -1 give c/(F1-F2). A zero combined frequency gives an infinite
            // result.
            double tmp = L1Coef * F1 + L2Coef * F2;
            double result = (299792458) / tmp;
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetCombinedIoef(double L1Coef, double L2Coef, double F1, double F2)
        {
            // Takes the wavelength from StaticSloveAd's helper of the same name, not from the one
            // in this class.
            double CombinedWavelength = StaticSloveAd.GetCombinedWavelength(L1Coef, L2Coef, F1, F2);
            double tmp1 = 2.4819481764e+18 / (F1 * F1);
            double tmp2 = 2.4819481764e+18 / (F2 * F2);
            // Multiplying each tmp by its frequency reduces K/F² to K/F. The result is therefore
            // wavelength/c times K·(L1Coef/F1 + L2Coef/F2), with K the constant above.
            double result = (L1Coef * tmp1 * F1 + L2Coef * tmp2 * F2) / 299792458 * CombinedWavelength;
            return result;
        }

        #endregion
    }
}
