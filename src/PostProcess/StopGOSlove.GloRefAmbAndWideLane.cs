/*
 * Resolves single-difference ambiguities for the arcs in mTotProResultList. Each arc is checked
 * against the reference satellites of the period in StaticSolvePeriodList that covers each epoch,
 * and the observations come from sdObsList. iFixGLOSdRefAm takes each GLONASS-range arc and builds
 * two phase-minus-scaled-code series from the period's GLONASS reference satellite. It cleans each
 * series by repeated 3.5-sigma rejection, stores the rounded means, and drops arcs with too few
 * survivors. NwfixByMwCombin forms a dual-frequency phase/code combination between each satellite
 * and its system's reference, averages it per arc in a first pass, then scores five integer
 * candidates in a second pass and keeps an arc only if a ratio test passes.
 */
namespace PostProcess
{
    using System;
    using System.Collections.Generic;

    public partial class StopGOSlove
    {
        /// <summary>
        /// Walks mTotProResultList from the end so RemoveAt(i) never shifts an arc not yet visited.
        /// Only arcs whose Prn lies strictly between 35 and 67 are processed; the others are left
        /// untouched.
        /// </summary>
        public void iFixGLOSdRefAm()
        {
            // Assigned from each epoch's period before it is read; the value carries over between
            // epochs and arcs but is only used right after assignment.
            int refSateGlo = -1;
            for (int i = this.mTotProResultList.Count - 1; i >= 0; i--)
            {
                int prn = this.mTotProResultList[i].Prn;
                if ((prn > 0x23) && (prn < 0x43))
                {
                    int startIndex = this.mTotProResultList[i].StartIndex;
                    int endIndex = this.mTotProResultList[i].EndIndex;
                    // euro collects the L1-based sample and list3 the L2-based sample for each
                    // usable epoch; both are filled together, so they start with the same count.
                    List<double> euro = new List<double>();
                    List<double> list3 = new List<double>();
                    for (int j = startIndex; j <= endIndex; j++)
                    {
                        int index = -1;
                        // An epoch's reference comes from the first StaticSolvePeriodList segment whose index
                        // range covers it. Epochs outside every segment are skipped.
                        for (int k = 0; k < this.StaticSolvePeriodList.Count; k++)
                        {
                            if ((j >= this.StaticSolvePeriodList[k].StartIndex) && (j <= this.StaticSolvePeriodList[k].EndIndex))
                            {
                                index = k;
                                break;
                            }
                        }
                        if (index != -1)
                        {
                            if (this.StaticSolvePeriodList[index].RefSateGlo != -1)
                            {
                                refSateGlo = this.StaticSolvePeriodList[index].RefSateGlo;
                                // The samples use the period's reference GLONASS satellite and
                                // that satellite's channel, not the arc's own Prn. Each sample is
                                // (L × f − code) / f, with f from GetGloL1B1 or GetGloL2B2.
                                double frequenceL1_Glo = GPSData.Constant.GetGloL1B1((int)this.sdObsList[j].channel[refSateGlo]);
                                double frequenceL2_Glo = GPSData.Constant.GetGloL2B2((int)this.sdObsList[j].channel[refSateGlo]);
                                double item = ((this.sdObsList[j].L1[refSateGlo] * frequenceL1_Glo) - this.sdObsList[j].CA[refSateGlo]) / frequenceL1_Glo;
                                double num10 = ((this.sdObsList[j].L2[refSateGlo] * frequenceL2_Glo) - this.sdObsList[j].CY[refSateGlo]) / frequenceL2_Glo;
                                euro.Add(item);
                                list3.Add(num10);
                            }
                        }
                    }
                    double num11;
                    bool flag;
                    // Compute the mean and the population standard deviation (divided by Count,
                    // not Count − 1), drop every sample more than 3.5 sigma from the mean, and
                    // repeat until a pass removes nothing. Example: 10, 10, 10, 10, 20 gives mean
                    // 12 and sigma 4, so the limit is 14 and the deviation of 8 is kept. Equal
                    // samples give sigma 0 and nothing is removed; an empty list gives a NaN mean,
                    // so no comparison succeeds and the loop ends.
                    do
                    {
                        num11 = 0.0;
                        for (int k = 0; k < euro.Count; k++)
                        {
                            num11 += euro[k];
                        }
                        num11 /= euro.Count;
                        double num12 = 0.0;
                        for (int k = 0; k < euro.Count; k++)
                        {
                            num12 += Math.Pow((euro[k] - num11), 2.0);
                        }
                        double num13 = Math.Sqrt(num12 / ((double) euro.Count));
                        flag = true;
                        for (int k = euro.Count - 1; k >= 0; k--)
                        {
                            double num15 = Math.Abs((double) (euro[k] - num11));
                            if (num15 > (3.5 * num13))
                            {
                                flag = false;
                                euro.RemoveAt(k);
                            }
                        }
                    }
                    while (!flag);
                    // MinSloveEpoch minus 1 surviving epochs are enough. Otherwise the arc is
                    // dropped from mTotProResultList.
                    if (euro.Count >= (this.Dynamicline.SolveConfig.MinSloveEpoch - 1))
                    {
                        // Math.Round defaults to round-half-to-even, so a mean of 2.5 stores 2 and
                        // 3.5 stores 4.
                        this.mTotProResultList[i].RefSdAM1 = Math.Round(num11);
                    }
                    else
                    {
                        this.mTotProResultList.RemoveAt(i);
                        // continue skips the L2 step, since index i now refers to a different arc
                        // or to none.
                        continue;
                    }
                    double num16;
                    // Same rejection as for the L1 samples, applied to the L2 samples, reusing
                    // flag.
                    do
                    {
                        num16 = 0.0;
                        for (int j = 0; j < list3.Count; j++)
                        {
                            num16 += list3[j];
                        }
                        num16 /= list3.Count;
                        double num17 = 0.0;
                        for (int j = 0; j < list3.Count; j++)
                        {
                            num17 += Math.Pow((list3[j] - num16), 2.0);
                        }
                        double num18 = Math.Sqrt(num17 / ((double) list3.Count));
                        flag = true;
                        for (int j = list3.Count - 1; j >= 0; j--)
                        {
                            double num20 = Math.Abs((double) (list3[j] - num16));
                            if (num20 > (3.5 * num18))
                            {
                                flag = false;
                                list3.RemoveAt(j);
                            }
                        }
                    }
                    while (!flag);
                    if (list3.Count >= (this.Dynamicline.SolveConfig.MinSloveEpoch - 1))
                    {
                        this.mTotProResultList[i].RefSdAM2 = Math.Round(num16);
                    }
                    else
                    {
                        // The arc is removed even though RefSdAM1 was already written to it.
                        this.mTotProResultList.RemoveAt(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when at least three arcs end with a fixed value; sresult is filled either
        /// way and holds only the arcs that passed. Pass 0 sums each arc's combination and counts
        /// its epochs, then keeps arcs with at least MinSloveEpoch epochs and builds five integer
        /// candidates. Pass 1 sums the squared differences between each candidate and the per-epoch
        /// combination, and a ratio test picks the value.
        /// </summary>
        public bool NwfixByMwCombin(out StaticSloveFixedResult sresult)
        {
            int num;
            int num2;
            int num3;
            int num5;
            // num6 and num7 weight the L1 and L2 terms. With 1 and −1 the combination is (ΔL1 −
            // ΔL2) − k·(ΔCA/d1 + ΔCY/d2), where Δ is satellite minus reference, k is num14, and d1
            // and d2 are the per-system divisors.
            double num6 = 1.0;
            double num7 = -1.0;
            int num8 = -1;
            int num9 = -1;
            int num10 = -1;
            // Holds five DN candidates per arc and stays index-aligned with sresult.AmFixedList;
            // pass 0 removes from both together.
            List<List<DN>> list = new List<List<DN>>();
            sresult = new StaticSloveFixedResult();
            sresult.SolveMode = StaticSloveMode.Lw;
            for (num5 = 0; num5 < this.mTotProResultList.Count; num5++)
            {
                AmresultInfo item = new AmresultInfo();
                item.Prn = this.mTotProResultList[num5].Prn;
                item.StartIndex = this.mTotProResultList[num5].StartIndex;
                item.EndIndex = this.mTotProResultList[num5].EndIndex;
                item.StartGpsTime = this.sdObsList[item.StartIndex].EpochTime.Clone();
                item.EndGpsTime = this.sdObsList[item.EndIndex].EpochTime.Clone();
                item.NCombinCalued = 0.0;
                sresult.AmFixedList.Add(item);
                list.Add(new List<DN>());
            }
            // num5 is the pass number: 0 accumulates the means and 1 scores the candidates.
            for (num5 = 0; num5 < 2; num5++)
            {
                for (num2 = 0; num2 < this.sdObsList.Count; num2++)
                {
                    int index = -1;
                    for (num3 = 0; num3 < this.StaticSolvePeriodList.Count; num3++)
                    {
                        if ((num2 >= this.StaticSolvePeriodList[num3].StartIndex) && (num2 <= this.StaticSolvePeriodList[num3].EndIndex))
                        {
                            index = num3;
                            break;
                        }
                    }
                    if (index != -1)
                    {
                        // An epoch whose period has no reference in any of the three systems
                        // contributes nothing.
                        if ((this.StaticSolvePeriodList[index].RefSate == -1) && (this.StaticSolvePeriodList[index].RefSateGlo == -1) && (this.StaticSolvePeriodList[index].RefSateCmp == -1))
                        {
                            continue;
                        }
                        num8 = this.StaticSolvePeriodList[index].RefSate;
                        num9 = this.StaticSolvePeriodList[index].RefSateGlo;
                        num10 = this.StaticSolvePeriodList[index].RefSateCmp;
                        bool flag = false;
                        bool flag2 = false;
                        bool flag3 = false;
                        // Each flag records whether that system's reference is observed at this
                        // epoch; satellites of a system whose reference is missing here are
                        // skipped below.
                        if (this.sdObsList[num2].prnForSolve.Contains(num8))
                        {
                            flag = true;
                        }
                        if (this.sdObsList[num2].prnForSolve.Contains(num9))
                        {
                            flag2 = true;
                        }
                        if (this.sdObsList[num2].prnForSolve.Contains(num10))
                        {
                            flag3 = true;
                        }
                        if (flag || flag2 || flag3)
                        {
                            // Maps each non-reference prn to the index of the first AmFixedList
                            // arc with that Prn covering this epoch. The lookup is redone at every
                            // epoch, so in pass 1 it uses the indices left after pass 0's
                            // removals, and removed arcs are no longer found. SortedList.Add
                            // throws if prnForSolve lists the same prn twice.
                            SortedList<int, int> list2 = new SortedList<int, int>();
                            for (num = 0; num < this.sdObsList[num2].prnForSolve.Count; num++)
                            {
                                int key = this.sdObsList[num2].prnForSolve[num];
                                // Reference satellites are excluded, since differencing one
                                // against itself gives zero.
                                if ((key != num8) && (key != num9) && (key != num10))
                                {
                                    int num12 = -1;
                                    for (num3 = 0; num3 < sresult.AmFixedList.Count; num3++)
                                    {
                                        if ((sresult.AmFixedList[num3].Prn == key) && ((num2 >= sresult.AmFixedList[num3].StartIndex) && (num2 <= sresult.AmFixedList[num3].EndIndex)))
                                        {
                                            num12 = num3;
                                            break;
                                        }
                                    }
                                    if (num12 != -1)
                                    {
                                        list2.Add(key, num12);
                                    }
                                }
                            }
                            int count = list2.Keys.Count;
                            for (num = 0; num < count; num++)
                            {
                                int key = list2.Keys[num];
                                double num14 = 0.0;
                                double num15 = 0.0;
                                // Keys of 35 and below use the first reference satellite. Keys 36
                                // to 66 use the GLONASS reference with per-channel frequencies.
                                // Keys above 67 use the third reference. A key that matches no
                                // branch (35, 67, or a system whose reference is absent) is skipped.
                                if ((key < 0x23) && flag)
                                {
                                    num14 = 0.12408759124087591;
                                    num15 = ((num6 * (this.sdObsList[num2].L1[key] - this.sdObsList[num2].L1[num8])) + (num7 * (this.sdObsList[num2].L2[key] - this.sdObsList[num2].L2[num8]))) - (num14 * (((num6 * (this.sdObsList[num2].CA[key] - this.sdObsList[num2].CA[num8])) / 0.19029367279836487) - ((num7 * (this.sdObsList[num2].CY[key] - this.sdObsList[num2].CY[num8])) / 0.24421021342456825)));
                                }
                                else if (((key > 0x23) && (key < 0x43)) && flag2)
                                {
                                    // The GLONASS branch takes both the factor and the divisors
                                    // from this satellite's channel: k = (a − b)/(a + b), and each
                                    // divisor is 2.99792458E+08 divided by the frequency. The
                                    // reference's observations are divided by the same divisors.
                                    double num21 = GPSData.Constant.GetGloL1Fre((int)this.sdObsList[num2].channel[key]);
                                    double num23 = GPSData.Constant.GetGloL2Fre((int)this.sdObsList[num2].channel[key]);
                                    num14 = (num21 - num23) / (num21 + num23);
                                    num15 = ((num6 * (this.sdObsList[num2].L1[key] - this.sdObsList[num2].L1[num9])) + (num7 * (this.sdObsList[num2].L2[key] - this.sdObsList[num2].L2[num9]))) - (num14 * (((num6 * (this.sdObsList[num2].CA[key] - this.sdObsList[num2].CA[num9])) / (2.99792458E+08 / num21)) - ((num7 * (this.sdObsList[num2].CY[key] - this.sdObsList[num2].CY[num9])) / (2.99792458E+08 / num23))));
                                }
                                else if ((key > 0x43) && flag3)
                                {
                                    num14 = 0.1278640059127864;
                                    num15 = ((num6 * (this.sdObsList[num2].L1[key] - this.sdObsList[num2].L1[num10])) + (num7 * (this.sdObsList[num2].L2[key] - this.sdObsList[num2].L2[num10]))) - (num14 * (((num6 * (this.sdObsList[num2].CA[key] - this.sdObsList[num2].CA[num10])) / 0.19203948631027648) - ((num7 * (this.sdObsList[num2].CY[key] - this.sdObsList[num2].CY[num10])) / 0.2483493695843067)));
                                }
                                else
                                {
                                    continue;
                                }
                                // Pass 0 sums the combination and counts the contributing epochs
                                // for each arc.
                                if (num5 == 0)
                                {
                                    sresult.AmFixedList[list2[key]].NCombinCalued += num15;
                                    sresult.AmFixedList[list2[key]].RelatedCombinObsNum++;
                                }
                                else
                                {
                                    // Pass 1 adds the squared distance from each of the five
                                    // candidates to this epoch's value.
                                    for (int num19 = 0; num19 < 5; num19++)
                                    {
                                        double num16 = Math.Pow(list[list2[key]][num19].N - num15, 2.0);
                                        list[list2[key]][num19].sNN += num16;
                                    }
                                }
                            }
                        }
                    }
                }
                if (num5 == 0)
                {
                    for (num2 = sresult.AmFixedList.Count - 1; num2 >= 0; num2--)
                    {
                        // Arcs with fewer than MinSloveEpoch contributing epochs are dropped from
                        // both parallel lists; iterating backward keeps the unvisited indices
                        // valid.
                        if (sresult.AmFixedList[num2].RelatedCombinObsNum < this.Dynamicline.SolveConfig.MinSloveEpoch)
                        {
                            sresult.AmFixedList.RemoveAt(num2);
                            list.RemoveAt(num2);
                        }
                        else
                        {
                            sresult.AmFixedList[num2].NCombinCalued /= (double) sresult.AmFixedList[num2].RelatedCombinObsNum;
                            // The candidates run from the rounded mean minus 2 to plus 2; a mean
                            // of 7.4 gives 5, 6, 7, 8 and 9.
                            double num25 = Math.Round(sresult.AmFixedList[num2].NCombinCalued) - 2.0;
                            for (num = 0; num < 5; num++)
                            {
                                DN item = new DN();
                                item.N = num25 + num;
                                list[num2].Add(item);
                            }
                        }
                    }
                    // Skips the scoring step, so pass 1 begins with the candidates in place.
                    continue;
                }
                for (num2 = sresult.AmFixedList.Count - 1; num2 >= 0; num2--)
                {
                    for (num = 0; num < 5; num++)
                    {
                        // Divides by the pass-0 count, since pass 1 never increments
                        // RelatedCombinObsNum.
                        list[num2][num].sNN = list[num2][num].sNN / sresult.AmFixedList[num2].RelatedCombinObsNum;
                    }
                    // Sort uses DN's own ordering. The test then compares the second entry's sNN
                    // with the first's and fixes the first entry's N when the ratio exceeds
                    // MinRatio. A first sNN of zero gives an infinite ratio that passes, unless
                    // the second is also zero, which gives NaN and fails.
                    list[num2].Sort();
                    if ((list[num2][1].sNN / list[num2][0].sNN) > this.Dynamicline.SolveConfig.MinRatio)
                    {
                        sresult.AmFixedList[num2].NCombinCalued = list[num2][0].N;
                    }
                    else
                    {
                        // Only AmFixedList shrinks here; list is not read after this pass, and
                        // backward iteration keeps the lower indices matched.
                        sresult.AmFixedList.RemoveAt(num2);
                    }
                }
            }
            return (sresult.AmFixedList.Count >= 3);
        }
    }
}
