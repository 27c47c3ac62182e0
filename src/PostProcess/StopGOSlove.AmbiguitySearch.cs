/*
 * Fixes integer ambiguities for a static solution by repeatedly running a LAMBDA search on the
 * float ambiguities and their covariance, and dropping poorly resolved ambiguities until the ratio
 * test passes. Each failing pass removes ambiguities from both the float list and the matrix,
 * keeping the two aligned. The pass stops when the ratio exceeds the configured minimum, when
 * nothing more can be removed, or when half or fewer of the original ambiguities remain. If it
 * never passes, the first pass's integers and ratio are returned for the full set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PostProcess
{
    public partial class StopGOSlove
    {
        /// <summary>
        /// 静态求解搜索模糊度
        /// </summary>
        public bool iLambdaSolveAmbiguityTotal(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            // Assigned up front so the out parameter is set on every early false return.
            sresult = new StaticSloveFixedResult();
            StaticSloveFloatResult fResult = mStaticResultManage.GetFloatResult(SolvModeUsed);
            if (fResult == null) return false;

            // Anb, sqnorm and RatioQtoNext live outside the loop because the result-building
            // branches read whatever the last pass left in them.
            double[,] Anb = new double[0, 0];
            double[] sqnorm = new double[2];
            int len = 0;
            double RatioQtoNext = 0;
            //准备数据；预处理
            List<AmresultInfo> AmfloatList = new List<AmresultInfo>(fResult.AmFloatList);

            // Row and column removals on this matrix must mirror removals from AmfloatList, or the
            // values in xhat stop matching the covariance.
            Algorithm.Matrix AmfloatDMatrix = new Algorithm.Matrix(fResult.DAm);
            // The loop continues only while more than half of the starting ambiguities remain; for
            // example, starting with 7 entries, it stops once the count falls to 3.
            int AmCount0 = fResult.AmFloatList.Count / 2;

            // These hold a snapshot of the first failing pass, used as the fallback answer when no
            // reduced set passes the ratio test.
            int loopCount = 0;
            double[,] LastAnb = new double[0, 0];
            double LastRatio = 0;
            List<AmresultInfo> LastAmList = new List<AmresultInfo>();
            while (AmfloatList.Count > AmCount0)
            {
                //预处理 数据
                len = AmfloatDMatrix.Rows;
                double[] xhat = new double[len];
                double[,] Ahat = new double[len, len];

                for (int i = 0; i < len; i++)
                {
                    // In L1L2 mode the vector is two stacked halves: entry i of the list supplies
                    // both xhat[i] and xhat[i + len/2], so len must be twice the list count.
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (i < len / 2)
                            xhat[i] = AmfloatList[i].NCombinCalued;
                        else
                            xhat[i] = AmfloatList[i - len / 2].N2Calued;
                    }
                    else
                    {
                        xhat[i] = AmfloatList[i].NCombinCalued;
                    }
                    for (int j = 0; j < len; j++)
                    {
                        Ahat[i, j] = AmfloatDMatrix[i, j];
                    }
                }

                //粗略特征
                int n = 2;
                // A sum of absolute values over the vector and the matrix detects an all-near-zero
                // input, which is not sent to LAMBDA.
                double HatCount0 = 0;
                for (int i = 0; i < len; i++)
                {
                    HatCount0 += Math.Abs(xhat[i]);
                }
                for (int i = 0; i < len; i++)
                {
                    for (int j = 0; j < len; j++)
                    {
                        HatCount0 += Math.Abs(Ahat[i, j]);
                    }
                }
                double[,] Achol;
                int[,] Z;
                // In the degenerate case, the float values themselves become the best candidate
                // and value+1 the second, with norms 0.1 and 100, so the ratio is 1000 and is then
                // capped to 99.
                if (HatCount0 < 0.001)
                {
                    Anb = new double[len, 2];
                    for (int i = 0; i < len; i++)
                    {
                        Anb[i, 0] = xhat[i];
                        Anb[i, 1] = xhat[i] + 1;
                    }
                    sqnorm = new double[] { 0.1, 100 };
                    Achol = new double[len, len];
                    Z = new int[len, len];
                }
                else
                {
                    //求解
                    try
                    {
                        // The search asks for the two best integer candidates (n = 2), which the
                        // ratio test needs; any exception from the solver makes the whole method
                        // fail.
                        LAMBDA.LAMBDA.Solve(xhat, Ahat, n, out Anb, out sqnorm, out Achol, out Z);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                //求比率
                if (sqnorm[0] == 0)
                {
                    // A zero best norm would make the ratio undefined, so the method fails
                    // instead.
                    return false;
                }
                else
                {
                    // For example, norms 0.5 and 1.8 give a ratio of 3.6, which passes if MinRatio
                    // is 3; the cap at 99 keeps huge ratios bounded.
                    RatioQtoNext = sqnorm[1] / sqnorm[0];
                    if (RatioQtoNext > 99) RatioQtoNext = 99;
                }

                //判决
                if (RatioQtoNext > Dynamicline.SolveConfig.MinRatio)
                {
                    break;
                }

                // The snapshot is taken only on the first failing pass, when the list still holds
                // every ambiguity.
                if (loopCount == 0)
                {
                    LastAnb = (double[,])Anb.Clone();
                    LastRatio = RatioQtoNext;
                    LastAmList = new List<AmresultInfo>(AmfloatList);
                }
                loopCount++;

                //后处理
                double maxerr = 0;
                int maxIndex = -1;
                List<int> removeIndex = new List<int>();
                // This finds the entry whose best integer lies farthest from its float value.
                for (int index = 0; index < len; index++)
                {
                    if (Math.Abs(xhat[index] - Anb[index, 0]) > maxerr)
                    {
                        maxerr = Math.Abs(xhat[index] - Anb[index, 0]);
                        maxIndex = index;
                    }
                }
                // A gap above 2.35 removes only that single worst entry; otherwise every entry
                // where the two best candidates disagree is removed.
                if (maxerr > 2.35)
                {
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        int recordmaxIndex = maxIndex;
                        // An index in the second half is mapped back to its list entry; for
                        // example, with len 6, index 4 becomes 1, so both halves refer to the same
                        // ambiguity and Contains prevents a duplicate.
                        if (recordmaxIndex >= len / 2) maxIndex -= len / 2;
                        if (!removeIndex.Contains(maxIndex))
                            removeIndex.Add(maxIndex);
                    }
                    else
                    {
                        if (!removeIndex.Contains(maxIndex))
                            removeIndex.Add(maxIndex);
                    }
                }
                else
                {
                    for (int index = len - 1; index >= 0; index--)
                    {
                        if (Anb[index, 0] != Anb[index, 1])
                        {
                            maxIndex = index;
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                int recordmaxIndex = maxIndex;
                                if (recordmaxIndex >= len / 2) maxIndex -= len / 2;
                                if (!removeIndex.Contains(maxIndex))
                                    removeIndex.Add(maxIndex);
                            }
                            else
                            {
                                if (!removeIndex.Contains(maxIndex))
                                    removeIndex.Add(maxIndex);
                            }
                        }
                    }
                }
                // Removal runs from the highest index down, so each RemoveAt leaves the lower
                // indices still pointing at the same entries.
                removeIndex.Sort();
                for (int indexRe = removeIndex.Count - 1; indexRe >= 0; indexRe--)
                {
                    maxIndex = removeIndex[indexRe];
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        AmfloatList.RemoveAt(maxIndex);
                        // The second-half row and column are removed first, using the current
                        // size, before the first-half one, because after the first removal Rows/2
                        // and the offsets shift.
                        AmfloatDMatrix = AmfloatDMatrix.Submatrix(maxIndex + AmfloatDMatrix.Rows / 2,
                                                                    maxIndex + AmfloatDMatrix.Rows / 2);
                        AmfloatDMatrix = AmfloatDMatrix.Submatrix(maxIndex, maxIndex);
                    }
                    else
                    {
                        AmfloatList.RemoveAt(maxIndex);
                        AmfloatDMatrix = AmfloatDMatrix.Submatrix(maxIndex, maxIndex);
                    }
                }
                // If no entry was picked, another pass would repeat the same search, so the loop
                // ends.
                if (removeIndex.Count == 0) break;
            }

            // Any exit with a failing ratio has already counted at least one pass, so the
            // first-pass snapshot is returned, and the method still reports true.
            if (RatioQtoNext <= Dynamicline.SolveConfig.MinRatio && loopCount > 0)
            {
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (int i = 0; i < LastAmList.Count; i++)
                {
                    AmresultInfo newam = new AmresultInfo();
                    newam.Prn = LastAmList[i].Prn;
                    newam.StartIndex = LastAmList[i].StartIndex;
                    newam.EndIndex = LastAmList[i].EndIndex;
                    // The times are cloned so the fixed result does not share time objects with
                    // the float list.
                    newam.StartGpsTime = LastAmList[i].StartGpsTime.Clone();
                    newam.EndGpsTime = LastAmList[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(newam);
                }
                sresult.Ratio = LastRatio;
                // In L1L2 mode, rows past len0/2 fill N2Calued of the same entries whose
                // NCombinCalued came from the first half.
                int len0 = LastAnb.GetLength(0);
                for (int i = 0; i < len0; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < len0 / 2)
                            sresult.AmFixedList[i].NCombinCalued = LastAnb[i, 0];
                        else
                            sresult.AmFixedList[i - len0 / 2].N2Calued = LastAnb[i, 0];
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = LastAnb[i, 0];
                    }
                }

                return true;
            }
            else
            {
                // This branch is reached after a passing ratio, with the reduced list that passed,
                // or when the loop never ran; with an empty float list, that gives an empty result
                // with ratio 0.
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (int i = 0; i < AmfloatList.Count; i++)
                {
                    AmresultInfo newam = new AmresultInfo();
                    newam.Prn = AmfloatList[i].Prn;
                    newam.StartIndex = AmfloatList[i].StartIndex;
                    newam.EndIndex = AmfloatList[i].EndIndex;
                    newam.StartGpsTime = AmfloatList[i].StartGpsTime.Clone();
                    newam.EndGpsTime = AmfloatList[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(newam);
                }
                sresult.Ratio = RatioQtoNext;
                int len0 = Anb.GetLength(0);
                for (int i = 0; i < len0; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < len0 / 2)
                            sresult.AmFixedList[i].NCombinCalued = Anb[i, 0];
                        else
                            sresult.AmFixedList[i - len0 / 2].N2Calued = Anb[i, 0];
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = Anb[i, 0];
                    }
                }
                return true;
            }
        }
    }
}
