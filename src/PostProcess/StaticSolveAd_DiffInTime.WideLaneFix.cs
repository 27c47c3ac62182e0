/*
 * Estimates integer wide-lane ambiguities from a between-satellite phase-minus-code combination
 * and adds two static helpers for combined-signal factors. NwfixByMwCombin makes two passes over
 * the epochs. The first pass averages the combination for each ambiguity arc against the reference
 * satellite of its solve period and drops arcs with too few epochs. The second pass scores five
 * integer candidates around each rounded mean, and only arcs that pass a ratio test are kept.
 * Results go into a StaticSloveFixedResult whose AmFixedList stays index-aligned with a per-arc
 * candidate list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using HQC;
namespace PostProcess
{
    /// <summary>
    /// 模糊度固定主类。
    /// 采用双频宽巷模糊度效果较好的解
    /// </summary>
    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// Mw组合法求取宽巷模糊度
        /// </summary>
        /// <param name="sresult">修正后的观测值：由系统赋值</param>
        /// <returns></returns>

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool NwfixByMwCombin(out StaticSloveFixedResult sresult)
        {
            // Loop counters are shared and reused by every nested loop below.
            int i, j, k, p;
            //注意特别关注，如果修改卫星可能导致的系数为负的情况，需要对eq们进行较为明显的修改
            double l1coef = 1;
            // These coefficients weight both the phase and the code differences in ckw1, so
            // changing their signs changes both parts.
            double l2coef = -1;
            int currentRefprn = -1;
            // Holds one candidate list per AmFixedList entry, at the same index; every removal in
            // the first pass is applied to both lists.
            List<List<DN>> als = new List<List<DN>>();
            //修改宽巷模糊度列表的数据
            sresult = new StaticSloveFixedResult();
            //初始化输出结果
            sresult.SolveMode = StaticSloveMode.Lw;
            //初始化模糊度序列

            for (p = 0; p < ambiguities.Count; p++)
            {
                // Makes one result entry per ambiguity arc and copies the epoch times at the arc's
                // start and end indices.
                AmresultInfo item = new AmresultInfo();
                item.Prn = ambiguities[p].Prn;
                item.StartIndex = ambiguities[p].StartIndex;
                item.EndIndex = ambiguities[p].EndIndex;
                item.StartGpsTime = obsEpochs[item.StartIndex].EpochTime.Clone();
                item.EndGpsTime = obsEpochs[item.EndIndex].EpochTime.Clone();
                sresult.AmFixedList.Add(item);
                als.Add(new List<DN>());
            }

            //相位观测值平均，得到浮点解结果
            for (int count = 0; count < 2; count++)
            {
                for (i = 0; i < obsEpochs.Count; i++)
                {
                    //获取参考卫星
                    int ssidx = -1;
                    for (j = 0; j < solvePeriods.Count; j++)
                    {
                        // If solve periods overlap, the first period that contains the epoch
                        // decides the reference satellite.
                        if (i >= solvePeriods[j].StartIndex && i <= solvePeriods[j].EndIndex)
                        {
                            ssidx = j;
                            break;
                        }
                    }
                    if (ssidx == -1) //历元不在解算时段中
                    {
                        continue;
                    }
                    if (solvePeriods[ssidx].RefSate != -1)
                    {
                        currentRefprn = solvePeriods[ssidx].RefSate;
                    }
                    else
                    {
                        // Epochs are skipped when no period covers them or the period has no
                        // reference satellite, and in the next check when that satellite is not in
                        // prnForSolve.
                        continue;
                    }

                    if (!obsEpochs[i].prnForSolve.Contains(currentRefprn)) continue;
                    //构建SortedList表，存储索引和prn一一对应关系
                    System.Collections.Generic.SortedList<int, int> amdict = new System.Collections.Generic.SortedList<int, int>();

                    for (j = 0; j < obsEpochs[i].prnForSolve.Count; j++)
                    {
                        int getPrn = obsEpochs[i].prnForSolve[j];
                        if (getPrn == currentRefprn) continue;
                        int am2fixedIndex = -1;
                        //获取宽巷模糊度固定结果StaticFixResult中的索引
                        for (k = 0; k < sresult.AmFixedList.Count; k++)
                        {
                            // Finds the arc of this PRN that spans epoch i; with no such arc, the
                            // satellite gives no sample for this epoch.
                            if (sresult.AmFixedList[k].Prn == getPrn && i >= sresult.AmFixedList[k].StartIndex && i <= sresult.AmFixedList[k].EndIndex)
                            {
                                am2fixedIndex = k;
                                break;
                            }
                        }
                        if (am2fixedIndex == -1) continue;
                        // SortedList.Add throws on a repeated key, so each PRN may appear only
                        // once in prnForSolve.
                        amdict.Add(getPrn, am2fixedIndex);
                    }

                    int len = amdict.Keys.Count;
                    for (j = 0; j < len; j++)
                    {
                        int thisPrn = amdict.Keys[j];
                        double loss = 0.12408759124087591;//这个为L1频率和L2频率乘积再除以其和
                        // The value is the single-difference phase combination minus the scaled
                        // code combination, in cycles, with the reference satellite removed from
                        // both.
                        double ckw1 = (l1coef * (obsEpochs[i].L1[thisPrn] - obsEpochs[i].L1[currentRefprn])
                             + l2coef * (obsEpochs[i].L2[thisPrn] - obsEpochs[i].L2[currentRefprn])) - loss *
                             (l1coef * (obsEpochs[i].CA[thisPrn] - obsEpochs[i].CA[currentRefprn]) / 0.19029367279836487 - l2coef * (obsEpochs[i].CY[thisPrn] - obsEpochs[i].CY[currentRefprn]) / 0.24421021342456825);
                        //ckw1表示计算Nw的估值，此处采用严格计算
                        //计算Nw
                        if (count == 0)
                        {
                            // First pass: builds the sum and the sample count used for the mean.
                            sresult.AmFixedList[amdict[thisPrn]].NCombinCalued += ckw1;
                            sresult.AmFixedList[amdict[thisPrn]].RelatedCombinObsNum += 1;
                        }
                        else
                        {
                            // Second pass: adds each candidate's squared residual against this
                            // epoch's value. The amdict indices are rebuilt from the pruned
                            // AmFixedList, so they still match als.
                            for (k = 0; k < 5; k++)
                            {
                                double loss2 = Math.Pow(als[amdict[thisPrn]][k].N - ckw1, 2);
                                als[amdict[thisPrn]][k].sNN += loss2;
                            }
                        }
                    }
                }
                //对模糊度进行判断筛选
                if (count == 0)//对变量进行均化处理
                {
                    // Runs backwards so that RemoveAt does not shift entries not yet visited.
                    for (i = sresult.AmFixedList.Count - 1; i >= 0; i--)
                    {
                        if (sresult.AmFixedList[i].RelatedCombinObsNum < this.Staticline .SolveConfig.MinSloveEpoch)
                        {
                            sresult.AmFixedList.RemoveAt(i);
                            als.RemoveAt(i);
                        }
                        else
                        {
                            sresult.AmFixedList[i].NCombinCalued /= (sresult.AmFixedList[i].RelatedCombinObsNum);
                            // Example: a mean of 12.6 rounds to 13, which gives candidates 11 to
                            // 15. Math.Round rounds halves to even, so 12.5 gives 12.
                            double firstNw = Math.Round(sresult.AmFixedList[i].NCombinCalued, 0) - 2;
                            for (p = 0; p < 5; p++)
                            {
                                DN item2 = new DN();
                                item2.N = firstNw + p;
                                als[i].Add(item2);
                            }
                        }
                    }
                }
                else
                {
                    for (i = sresult.AmFixedList.Count - 1; i >= 0; i--)
                    {
                        for (p = 0; p < 5; p++)
                        {
                            // Turns the summed squared residuals into a mean per epoch, using the
                            // count from the first pass.
                            als[i][p].sNN /= sresult.AmFixedList[i].RelatedCombinObsNum;
                        }
                        als[i].Sort();
                        double firstdis = als[i][1].sNN;
                        double ftern = als[i][0].sNN;
                        // Ratio test on the first two entries after Sort. For example, 0.09/0.02 =
                        // 4.5 keeps the arc. A zero first value gives infinity, which passes, or
                        // NaN for 0/0, which fails.
                        if (firstdis / ftern > 3)
                        {
                            // The fixed integer overwrites the float mean in NCombinCalued.
                            sresult.AmFixedList[i].NCombinCalued = als[i][0].N;
                        }
                        else
                        {
                            sresult.AmFixedList.RemoveAt(i);
                        }
                    }
                }
            }
            // Returns true if at least one arc survived both passes.
            if (sresult.AmFixedList.Count < 1)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 根据组合系数计算组合波长
        /// </summary>
        /// <param name="L1Coef"></param>
        /// <param name="L2Coef"></param>
        /// <param name="F1"></param>
        /// <param name="F2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetCombinedWavelength(double L1Coef, double L2Coef, double F1, double F2)
        {
            //组合频率
            double CombinF = L1Coef * F1 + L2Coef * F2;
            //组合波长(米）
            double comwaveLength = 2.99792458e+08 / CombinF;
            // Speed of light divided by the combined frequency. For example, coefficients 1 and -1
            // give c/(F1-F2). A zero combined frequency gives infinity and no exception.
            return comwaveLength;
        }
        /// <summary>
        /// 根据两个频率和组合系数求得电离层放大系数，为了保证合理性对其进行换算后再进行估计
        /// </summary>
        /// <param name="L1Coef"></param>
        /// <param name="L2Coef"></param>
        /// <param name="F1"></param>
        /// <param name="F2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetCombinedIoef(double L1Coef, double L2Coef, double F1, double F2)
        {
            // Takes the wavelength from StaticSloveAd.GetCombinedWavelength, not from the method
            // of the same name in this class.
            double L1CombinedWavelength = StaticSloveAd.GetCombinedWavelength(L1Coef, L2Coef, F1, F2);
            double ieion1 = 2.4819481764e+18 / (F1 * F1);
            double ieion2 = 2.4819481764e+18 / (F2 * F2);
            // Weights each frequency's inverse-square term by its coefficient and frequency, then
            // divides by the speed of light and scales by the combined wavelength.
            double L1CombinedIeon = (L1Coef * ieion1 * F1 + L2Coef * ieion2 * F2) / 2.99792458e+08 * L1CombinedWavelength;
            return L1CombinedIeon;
        }
    }
}
