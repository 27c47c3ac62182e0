/*
 * Fixes integer ambiguities of a between-satellite combination of L1/L2 phase and CA/CY code over
 * the stored epochs, and offers two static helpers that derive a combined wavelength and
 * coefficient from L1/L2 coefficients and two frequencies. NwfixByMwCombin reads AmbParmList,
 * sdObsDatas, m_StaPeriodList and Staticline.SolveConfig. It makes two passes over the epochs,
 * first averaging the combination per ambiguity, then scoring five integer candidates around each
 * mean, and returns the accepted ambiguities in sresult. GetCombinedIoef calls
 * GetCombinedWavelength; neither touches instance state.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GPSData;

namespace PostProcess
{
    /// <summary>
    /// 静态解算改进后的类
    /// </summary>
    public partial class StaticSloveAd
    {
        /// <summary>
        /// 进行MW、Lw组合计算参数
        /// </summary>
        public bool NwfixByMwCombin(out StaticSloveFixedResult sresult)
        {
            int m, n, p, q;
            double L1Coef = 1.0, L2Coef = -1.0;
            int referPrn = -1;
            // DNSList[q] holds the five integer candidates of AmFixedList[q]; the first pass
            // removes from both lists at the same index so the pairing stays aligned.
            List<List<DN>> DNSList = new List<List<DN>>();
            sresult = new StaticSloveFixedResult();
            sresult.SolveMode = StaticSloveMode.Lw;//暂时取MW组合                     
            // Makes one result entry per ambiguity parameter, copying its PRN, its epoch index
            // range and the epoch times at both ends of that range.
            for (q = 0; q < AmbParmList.Count; q++)
            {
                AmresultInfo ainfo = new AmresultInfo();                
                ainfo.Prn = AmbParmList[q].Prn;
                ainfo.StartIndex = AmbParmList[q].StartIndex;
                ainfo.EndIndex = AmbParmList[q].EndIndex;
                ainfo.StartGpsTime = sdObsDatas[ainfo.StartIndex].EpochTime.Clone();
                ainfo.EndGpsTime = sdObsDatas[ainfo.EndIndex].EpochTime.Clone();
                sresult.AmFixedList.Add(ainfo);
                DNSList.Add(new List<DN>());
            }
                // Pass 0 sums the combination per ambiguity to get its mean; pass 1 needs those
                // means as candidate centres, so the order cannot be swapped.
                for (n = 0; n < 2; n++)
                {
                    for (m = 0; m < sdObsDatas.Count; m++)
                    {
                        int perindex = -1;
                        // Takes the first period whose inclusive index range holds epoch m; an
                        // epoch in no period, with no reference satellite, or whose reference
                        // satellite is not being solved is skipped in both passes.
                        for (p = 0; p < m_StaPeriodList.Count; p++)
                        {
                            if (m >= m_StaPeriodList[p].StartIndex && m <= m_StaPeriodList[p].EndIndex)
                            {
                                perindex = p;
                                break;
                            }
                        }
                        if (perindex == -1) continue;
                        if (m_StaPeriodList[perindex].RefSate == -1) continue;
                        referPrn = m_StaPeriodList[perindex].RefSate;
                        if (!sdObsDatas[m].prnForSolve.Contains(referPrn)) continue;
                        //构造一个
                        SortedList<int, int> satelliteLink = new SortedList<int, int>();//现历元可以和历史历元对应的索引关系
                        // Maps each other solved PRN to the first result entry with that PRN whose
                        // range covers m; in pass 1 the search runs against the list already
                        // pruned after pass 0, so the found index also addresses DNSList.
                        for (q = 0; q < sdObsDatas[m].prnForSolve.Count; q++)
                        {
                            int prn = sdObsDatas[m].prnForSolve[q];
                            if (prn == referPrn) continue;
                            int foundq = -1;
                            for (p = 0; p < sresult.AmFixedList.Count; p++)
                            {
                                if (sresult.AmFixedList[p].Prn == prn && m >= sresult.AmFixedList[p].StartIndex && m <= sresult.AmFixedList[p].EndIndex)
                                {
                                    foundq = p;
                                    break;
                                }
                            }
                            if(foundq==-1)continue;
                            satelliteLink.Add(prn, foundq);
                        }
                        int count = satelliteLink.Keys.Count;
                        for (q = 0; q < count; q++)
                        {
                            int prn = satelliteLink.Keys[q];
                            double Lcoff = 0.12408759124087591;//三角波的偏差改正系数
                            // Between-satellite differences: L1 minus L2 phase, less Lcoff times
                            // the sum of the CA difference over 0.19029367279836487 and the CY
                            // difference over 0.24421021342456825 (the -1 in L2Coef turns the
                            // subtraction into a sum).
                            double LW = L1Coef * (sdObsDatas[m].L1[prn] - sdObsDatas[m].L1[referPrn]) + L2Coef * (sdObsDatas[m].L2[prn] - sdObsDatas[m].L2[referPrn]) - Lcoff * (L1Coef * (sdObsDatas[m].CA[prn] - sdObsDatas[m].CA[referPrn]) / 0.19029367279836487 - L2Coef * (sdObsDatas[m].CY[prn] - sdObsDatas[m].CY[referPrn]) / 0.24421021342456825);
                            if (n == 0)
                            {
                                sresult.AmFixedList[satelliteLink[prn]].NCombinCalued += LW;
                                sresult.AmFixedList[satelliteLink[prn]].RelatedCombinObsNum++;
                            }
                            else
                            {
                                // For each of the five candidates, adds the squared gap between
                                // the candidate and this epoch's value.
                                for (p = 0; p < 5; p++)
                                {
                                    double d = Math.Pow(DNSList[satelliteLink[prn]][p].N - LW, 2);
                                    DNSList[satelliteLink[prn]][p].sNN += d;
                                }
                            }
                        }
                    }
                    if (n == 0)
                    {
                        //计算组合模糊度均值
                        for (q = sresult.AmFixedList.Count - 1; q >= 0; q--)
                        {
                            // The loop runs backwards so RemoveAt does not shift entries still to
                            // be visited; an entry seen on fewer than MinSloveEpoch epochs is
                            // dropped from both lists.
                            if (sresult.AmFixedList[q].RelatedCombinObsNum < Staticline.SolveConfig.MinSloveEpoch)//如果和计算的历元数较少，则无意义
                            {
                                sresult.AmFixedList.RemoveAt(q);
                                DNSList.RemoveAt(q);
                            }
                            else
                            {
                                sresult.AmFixedList[q].NCombinCalued = sresult.AmFixedList[q].NCombinCalued / sresult.AmFixedList[q].RelatedCombinObsNum;
                                // The candidates run from the rounded mean minus 2 to plus 2; for
                                // example, a mean of 12.4 gives 10 to 14. Math.Round with no mode
                                // rounds halves to even, so 12.5 also centres on 12.
                                double Rnk = Math.Round(sresult.AmFixedList[q].NCombinCalued, 0) - 2;
                                for (p = 0; p < 5; p++)
                                {
                                    DN dn = new DN();
                                    dn.N = Rnk + p;
                                    DNSList[q].Add(dn);
                                }
                            }
                        }
                    }
                    else
                    {
                        //判断组合模糊度切割质量
                        for (q = sresult.AmFixedList.Count - 1; q >= 0; q--)
                        {
                            for (p = 0; p < 5; p++)
                            {
                                // Turns each sum into a mean squared residual, using the epoch
                                // count gathered in pass 0.
                                DNSList[q][p].sNN = DNSList[q][p].sNN / sresult.AmFixedList[q].RelatedCombinObsNum;
                            }
                            // After sorting, entry 0 is taken as the best candidate and entry 1 as
                            // the runner-up.
                            DNSList[q].Sort();
                            double s1 = DNSList[q][1].sNN;
                            double s0 = DNSList[q][0].sNN;
                            // Accepts only when the runner-up's value is more than three times the
                            // best's; for example, 0.02 and 0.09 give 4.5 and fix N. If both are 0
                            // the ratio is NaN, the test fails and the entry is removed.
                            if (s1 / s0 > 3)
                            {
                                sresult.AmFixedList[q].NCombinCalued = DNSList[q][0].N;
                            }
                            else
                                sresult.AmFixedList.RemoveAt(q);
                        }
                    }
                }
            
            // Returns false when no ambiguity passed both the epoch-count test and the ratio test.
            if (sresult.AmFixedList.Count < 1) return false;
            return true;
        }

        /// <summary>
        /// 根据L1,L2系数得到组合波长
        /// </summary>
        /// <param name="L1Coef"></param>
        /// <param name="L2Coef"></param>
        /// <returns></returns>
        public static double GetCombinedWavelength(double L1Coef, double L2Coef,double F1,double F2)
        {
            // With F1 = 5e8, F2 = 4e8 and coefficients 1 and -1, f is 1e8 and the wavelength about
            // 2.998 m; if the terms cancel, f is 0 and the division yields infinity.
            double f = L1Coef * F1 + L2Coef * F2;
            double wl = 299792458.0 / f;
            return wl;
        }

        /// <summary>
        /// 根据L1,L2系数得到组合电离层系数
        /// </summary>
        /// <param name="L1Coef"></param>
        /// <param name="L2Coef"></param>
        /// <returns></returns>
        public static double GetCombinedIoef(double L1Coef, double L2Coef, double F1, double F2)
        {
            double wl = GetCombinedWavelength(L1Coef, L2Coef, F1, F2);
            double I1 = 2.4819481764e+18 / (F1 * F1);
            double I2 = 2.4819481764e+18 / (F2 * F2);
            // Because wl is the speed of light over the combined frequency, this equals
            // 2.4819481764e+18 times (L1Coef/F1 + L2Coef/F2), divided by L1Coef*F1 + L2Coef*F2.
            double Coef = ((L1Coef * I1 * F1 + L2Coef * I2 * F2) / 299792458.0) * wl;
            return Coef;
        }
    }
}
