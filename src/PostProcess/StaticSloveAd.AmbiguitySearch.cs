/*
 * Fixes float ambiguities to integers for a static baseline. It takes the float values and their
 * covariance DAm from Staticline.SolveResultManage and returns a StaticSloveFixedResult whose
 * Ratio is sqResult[1] divided by sqResult[0], capped at 99. iSolveAmbiguity is the entry point:
 * it runs iLambdaSolveAmbiguityTotal and, in quick mode, falls back to iFaraAmbiguityTotal or
 * compares against it. Both Total methods share one loop: solve, and while the ratio stays at or
 * below SolveConfig.MinRatio, drop suspect satellites and retry, reverting to the first attempt if
 * no retry passes. iLambdaSolveAmbiguity instead groups ambiguities by m_StaPeriodList and solves
 * each group on its own.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using Algorithm;//lambda
using System.Collections.Generic;
using System.Windows.Forms;

namespace PostProcess
{
    public partial class StaticSloveAd
    {
        //lambda方法解算模糊度，并进行判断和处理，还是着重处理周跳问题          这种方法全部使用lambda
        public bool iLambdaSolveAmbiguity(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            // sresult is assigned before any exit. On a false return it may already hold copied
            // records and fixed values, so callers must check the return value first.
            sresult = new StaticSloveFixedResult();
            sresult.SolveMode = SolvModeUsed;
            int i;
            // A missing float result for this mode is the only case that skips all work; the
            // method then returns false with an empty result.
            StaticSloveFloatResult fltresult = Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (fltresult != null)
            {
                // One fixed record is made per float ambiguity, in the same order, so index k of
                // AmFixedList matches row k of DAm's L1 block until the removals near the end.
                for (i = 0; i < fltresult.AmFloatList.Count; i++)
                {
                    AmresultInfo amRecord = new AmresultInfo();
                    amRecord.Prn = fltresult.AmFloatList[i].Prn;
                    amRecord.StartIndex = fltresult.AmFloatList[i].StartIndex;
                    amRecord.EndIndex = fltresult.AmFloatList[i].EndIndex;
                    amRecord.StartGpsTime = fltresult.AmFloatList[i].StartGpsTime.Clone();
                    amRecord.EndGpsTime = fltresult.AmFloatList[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(amRecord);
                }
                // SovlePeriod holds inclusive [from, to] index pairs into AmFloatList. A new group
                // starts at i only when its containing period index is greater than the previous
                // ambiguity's, and the previous one was not -1. Example: period indices
                // 0,0,1,1,-1,2 give [0,1] and [2,5], because 2 follows a -1.
                List<int[]> SovlePeriod = new List<int[]>();
                int curSolveperoidIndex, lastSolveperoidIndex, tempstart;
                tempstart = 0;
                lastSolveperoidIndex = -1;
                for (i = 0; i < fltresult.AmFloatList.Count; i++)
                {
                    // This stays -1 when no entry of m_StaPeriodList fully contains the ambiguity's
                    // index range.
                    curSolveperoidIndex = -1;
                    int j;
                    for (j = 0; j < m_StaPeriodList.Count; j++)
                    {
                        if (fltresult.AmFloatList[i].StartIndex >= m_StaPeriodList[j].StartIndex && fltresult.AmFloatList[i].EndIndex <= m_StaPeriodList[j].EndIndex)
                        {
                            curSolveperoidIndex = j;
                            break;
                        }
                    }
                    if (lastSolveperoidIndex != -1 && curSolveperoidIndex > lastSolveperoidIndex)
                    {

                        int[] per = new int[2];
                        per[0] = tempstart;
                        per[1] = i - 1;
                        SovlePeriod.Add(per);
                        tempstart = i;
                    }
                    lastSolveperoidIndex = curSolveperoidIndex;
                    
                }
                // The closing group is always added, so there is at least one group; with an empty
                // AmFloatList it is [0, -1].
                int[] per1 = new int[2];
                per1[0] = tempstart;
                per1[1] = fltresult.AmFloatList.Count - 1;
                SovlePeriod.Add(per1);
                
                // dimall is the size of DAm's L1 block: the L2 row and column of ambiguity k sit
                // at k + dimall.
                int dimall = fltresult.AmFloatList.Count;
                

                List<double> Ratios = new List<double>();
                for (int periodIndex = 0; periodIndex < SovlePeriod.Count; periodIndex++)
                {
                    int fromIndex = SovlePeriod[periodIndex][0];
                    int toIndex = SovlePeriod[periodIndex][1];
                    // In L1L2 mode a group's L1 and L2 unknowns are solved together, L1 in the
                    // first half and L2 in the second. Example: dimall 6 and group [2,3] give dim
                    // 4, with n from NCombinCalued of 2 and 3, then from their N2Calued, and DAm
                    // rows 2, 3, 8, 9.
                    int dim = toIndex - fromIndex + 1;
                    if (fltresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        dim *= 2;
                    }
                    double[] n = new double[dim];
                    double[,] Dn = new double[dim , dim];
                    for ( i = 0; i < dim; i++)
                    {
                        if (fltresult.SolveMode == StaticSloveMode.L1L2)//L1与L2之间要进行约束
                        {
                            if (i < dim / 2)
                            {
                                // Rows in the first half read from the L1 block; each column k
                                // past dim/2 is shifted by dimall so the L1-L2 cross covariance is
                                // picked up.
                                n[i] = fltresult.AmFloatList[fromIndex + i].NCombinCalued;
                                for (int k = 0; k < dim; k++)
                                {
                                    if (k < dim / 2)
                                    {//L1
                                        Dn[i, k] = fltresult.DAm[fromIndex + i, fromIndex + k ];
                                    }
                                    else
                                    {//L2
                                        Dn[i, k] = fltresult.DAm[fromIndex + i, fromIndex + k - dim / 2+dimall];
                                    }
                                }
                            }
                            else
                            {
                                // Second-half row i belongs to ambiguity fromIndex + i - dim/2,
                                // the same satellite as row i - dim/2.
                                n[i] = fltresult.AmFloatList[fromIndex + i - dim / 2].N2Calued;
                                for (int k = 0; k < dim; k++)
                                {
                                    if (k < dim / 2)
                                    {//L2
                                        Dn[i, k] = fltresult.DAm[fromIndex + i - dim / 2 + dimall, fromIndex + k];
                                    }
                                    else
                                    {//L2
                                        Dn[i, k] = fltresult.DAm[fromIndex + i - dim / 2 + dimall, fromIndex + k - dim / 2+dimall];
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Other modes use one unknown per ambiguity and only the top-left
                            // block of DAm.
                            n[i] = fltresult.AmFloatList[fromIndex + i].NCombinCalued;
                            for (int k = 0; k < dim; k++)
                            {
                                Dn[i, k] = fltresult.DAm[fromIndex + i, fromIndex + k ];
                            }
                        }
                    }
                    double[,] aResult = new double[0,0];
                    double[] sqResult = new double[2];
                    int solvem = 2;
                    double ratio = 0.0;
                    bool SolvedMsg = false;
                    int[,] mIndecies;
                    try
                    {
                        // Dn is also an out argument, so after the call it no longer holds the
                        // covariance built above. Any exception ends the whole method with false,
                        // discarding groups already fixed.
                        LAMBDA.LAMBDA.Solve(n, Dn, solvem, out aResult, out sqResult, out Dn, out mIndecies);
                    }
                    catch (System.Exception ex)
                    {
                        return false;
                    }

                    // A zero sqResult[0] would divide by zero, so it fails the method instead.
                    // Example: 0.5 and 1.6 give a ratio of 3.2; 0.01 and 5 give 500, clamped to
                    // 99.
                    if (sqResult[0] != 0)
                    {
                        ratio = sqResult[1] / sqResult[0];
                        if (ratio > 99)
                        {
                            ratio = 99;
                        }
                    }
                    else
                    {
                        ratio = 0.0;
                        return false;
                    }

                    // Ratios gets one entry per group, in group order, so Ratios[k] and
                    // SovlePeriod[k] stay paired.
                    Ratios.Add(ratio);

                    // Only column 0 of aResult, the first candidate, is written back. L2 values of
                    // a group go to N2Calued of the same records that received the L1 values.
                    for (i = 0; i < dim; i++)
                    {
                        if (sresult.SolveMode == StaticSloveMode.L1L2)//L1与L2之间要进行约束
                        {
                            if (i < dim / 2)
                            {
                                sresult.AmFixedList[fromIndex + i].NCombinCalued = aResult[i, 0];
                            }
                            else
                            {
                                sresult.AmFixedList[fromIndex + i - dim / 2].N2Calued = aResult[i, 0];
                            }
                        }
                        else
                        {
                            sresult.AmFixedList[fromIndex + i].NCombinCalued = aResult[i, 0];
                        }
                    }

                    
                }
                // The collected values are group indices, in ascending order.
                List<int> needRemoveTimepoint = new List<int>();

                for(i=0;i<Ratios.Count;i++)
                {
                    if(Ratios[i]<Staticline.SolveConfig.MinRatio)
                    {
                        needRemoveTimepoint.Add(i);
                    }
                }
                
                // If every group is below MinRatio, nothing is removed, and the full list is
                // returned with a Ratio under the threshold.
                if(needRemoveTimepoint.Count < Ratios.Count)
                {

                    // Walking the failing groups from last to first keeps the from/to indices of
                    // earlier groups valid while AmFixedList shrinks. Removing the matching Ratios
                    // entry keeps the ratio list aligned with the remaining groups.
                    for(i=needRemoveTimepoint.Count-1;i>=0;i--)
                    {
                        int index = needRemoveTimepoint[i];
                        int fromIndex = SovlePeriod[index][0];
                        int toIndex = SovlePeriod[index][1];
                        int j;
                        for (j = toIndex; j >= fromIndex; j-- )
                        {
                            sresult.AmFixedList.RemoveAt(j);
                        }

                        Ratios.RemoveAt(index);
                    }
                }

                //存储最小值使用
                double minratios = 100.0;
                // The start value of 100 is above the 99 cap, and at least one ratio always
                // remains, so Ratio ends as the weakest kept group's ratio.
                for(i=0;i<Ratios.Count;i++)
                {
                    if(Ratios[i] < minratios)
                    {
                        minratios = Ratios[i];
                    }
                }
                sresult.Ratio = minratios;

                return true;
            }

            // Reached only when no float result exists for the requested mode.
            return false;
        }
         
        //direct method to solve ambiguity, simple and rude.
        public bool iSolveAmbiguity(bool isQuickMode, StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            // In quick mode LAMBDA runs on all ambiguities first; Fara is tried only when LAMBDA
            // fails or its ratio is below MinRatio.
            if (isQuickMode)
            {
                bool ret1 = iLambdaSolveAmbiguityTotal(SolvModeUsed, out sresult);

                if (!ret1)
                {
                    // When LAMBDA fails, the Fara outcome is returned as is, including a Fara
                    // failure.
                    return iFaraAmbiguityTotal(SolvModeUsed, out sresult);
                }
                if (sresult.Ratio < Staticline.SolveConfig.MinRatio)
                {
                    StaticSloveFixedResult faraResult;
                    // Fara writes into its own variable, so a Fara failure leaves the LAMBDA
                    // result in sresult and still returns true.
                    bool ret2 = iFaraAmbiguityTotal(SolvModeUsed, out faraResult);

                    if (!ret2)
                    {
                        return true;
                    }

                    // Ties go to Fara. If Fara's ratio is lower, the LAMBDA result is kept even
                    // though it is under MinRatio.
                    if (faraResult.Ratio >= sresult.Ratio)
                    {
                        sresult = faraResult;
                        return true;
                    }
                }
                return true;
            }
            else
            {
                
                // Outside quick mode there is no fallback; the LAMBDA outcome is final.
                bool ret = iLambdaSolveAmbiguityTotal(SolvModeUsed, out sresult);
                return ret;
            }
        }

        // lamdba法，但是将L1和L2约束到一起，将这个点所有卫星的L1和L2一起求解。
        public bool iLambdaSolveAmbiguityTotal(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            // The flow is solve, test the ratio, drop suspect satellites and solve again,
            // reverting to the first attempt if no pass succeeds.
            sresult = new StaticSloveFixedResult();
            int i, j;
            StaticSloveFloatResult fltresult = Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (fltresult != null)
            {
                //初始化
                double[,] aResult = new double[0,0];
                double[] sqResult = new double[2];
                int dim = 0;
                double ratio = 0.0;

                // The working list shrinks as satellites are dropped. tempMatrix is cut in step,
                // so its Rows stay equal to the list count, or twice that in L1L2 mode.
                List<AmresultInfo> curProcessingFltResult = new List<AmresultInfo>(fltresult.AmFloatList);
                Matrix tempMatrix = new Matrix(fltresult.DAm);
                // The loop runs only while more than half of the original ambiguities remain.
                // Example: 9 ambiguities give originDim 4, so retries stop once 4 or fewer are
                // left. An empty list never enters the loop.
                int originDim = fltresult.AmFloatList.Count / 2;

                // These variables hold the first failing attempt: its fixed values, ratio and
                // ambiguity list. They are used if no later attempt passes.
                int keepPointCount = 0;
                double[,] keepTimePointresult = new double[0, 0];
                double keeptimepointratio = 0.0;
                List<AmresultInfo> keepTimepointfltresult = new List<AmresultInfo>();
                while (curProcessingFltResult.Count > originDim)
                {
                    #region 初始化

                    // dim comes from the matrix rather than the list, because in L1L2 mode it is
                    // twice the list count.
                    dim = tempMatrix.Rows;

                    double[] n = new double[dim];
                    double[,] Dn = new double[dim, dim];
                    
                    //赋值
                    for (i=0;i<dim;i++)
                    {
                        if (SolvModeUsed == StaticSloveMode.L1L2)//L1与L2之间要进行约束
                        {
                            if (i < (dim / 2))
                            {
                                n[i] = curProcessingFltResult[i].NCombinCalued;
                            }
                            else
                            {
                                // List entry k supplies both n[k] and n[k + dim/2], so its L1 and
                                // L2 ambiguities share one position in each half.
                                n[i] = curProcessingFltResult[i - dim / 2].N2Calued;
                            }
                        }
                        else
                        {
                            n[i] = curProcessingFltResult[i].NCombinCalued;
                        }

                        for (j = 0; j < dim; j++)
                        {

                            Dn[i, j] = tempMatrix[i,j];
                        }
                    }

                    #endregion

                    //约束解
                    int solvem = 2;//sovle method
                    // wabstotal sums the absolute values of every float value and covariance
                    // entry; a total under 0.001 means all are essentially zero, and LAMBDA is
                    // skipped.
                    double wabstotal = 0.0;
                    for (i = 0; i < dim; i++)
                    {
                        wabstotal+= Math.Abs(n[i]);
                    }
                    for (i = 0; i < dim; i++)
                    {
                        for(j=0;j<dim;j++)
                        {
                            wabstotal+= Math.Abs(Dn[i,j]);
                        }
                    }

                    if (wabstotal < 0.001)
                    {
                        // The first candidates are the float values and the second are each plus
                        // 1. sqResult of 0.1 and 100 gives a ratio of 1000, clamped to 99, which
                        // normally passes MinRatio and ends the loop.
                        aResult = new double[dim, 2];
                        for (i = 0; i < dim; i++)
                        {
                            aResult[i, 0] = n[i];
                            aResult[i, 1] = n[i] + 1.0;
                        }
                        sqResult = new double[] { 0.1, 100.0 };
                        Dn = new double[dim, dim];
                        int[,] mIndecies = new int[dim, dim];
                        

                    }
                    else
                    {
                        int[,] mIndecies;
                        try
                        {
                            // Dn is overwritten by the call. An exception returns false at once,
                            // discarding any kept attempt.
                            LAMBDA.LAMBDA.Solve(n, Dn, solvem, out aResult, out sqResult, out Dn, out mIndecies);
                        }
                        catch (System.Exception ex)
                        {
                            return false;
                        }
                    }


                    // Same ratio rule as in the grouped solve: sqResult[1] over sqResult[0],
                    // clamped to 99; a zero sqResult[0] fails.
                    if (sqResult[0] != 0)
                    {
                        ratio = sqResult[1] / sqResult[0];
                        if (ratio > 99)
                        {
                            ratio = 99;
                        }
                    }
                    else
                    {
                        ratio = 0.0;
                        return false;
                    }

                    // Only a ratio strictly above MinRatio passes; a ratio equal to MinRatio goes
                    // on to satellite removal.
                    if (ratio > Staticline.SolveConfig.MinRatio)
                    {
                        break;      //find the current process condition is fine.
                    }

                    // AutoProcessMode 0 turns off dropping. The first result is returned with its
                    // low ratio, because no attempt has been kept yet.
                    if (Staticline.SolveConfig.AutoProcessMode == 0)
                    {
                        break;
                    }

                    // Any passing ratio breaks the loop before this point, so the kept attempt is
                    // always the first pass, over the full list. Clone copies the array, because
                    // aResult is reassigned on later passes.
                    if (keepPointCount == 0)
                    {
                        keepTimePointresult = (double[,])aResult.Clone();
                        keeptimepointratio = ratio;
                        keepTimepointfltresult = new List<AmresultInfo>(curProcessingFltResult);
                    }
                    keepPointCount++;



                    double result = 0.0;

                    // This finds the unknown whose fixed value lies furthest from its float value.
                    // Example: floats 3.1 and 7.9 fixed to 3 and 5 differ by 0.1 and 2.9, so index
                    // 1 is chosen.
                    int maxResultIndex = -1;
                    List<int> needtoRemoveIndexList = new List<int>();
                    for (i = 0; i < dim; i++)
                    {
                        if (Math.Abs(n[i] - aResult[i, 0]) > result)
                        {
                            result = Math.Abs(n[i] - aResult[i, 0]);
                            maxResultIndex = i;
                        }
                    }

                    // A gap over 2.35 marks only that one satellite. Otherwise every unknown whose
                    // two candidates differ is marked, so several satellites can go in one pass.
                    if (result > 2.35)
                    {
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            if (maxResultIndex < (dim / 2))
                            {
                            }
                            else
                            {
                                // An L2 index is mapped to its satellite's list index. Example:
                                // with dim 8, unknown 6 maps to entry 2. An L1 and L2 pair of the
                                // same satellite collapses to one entry.
                                maxResultIndex -= dim / 2;
                            }
                            if (!needtoRemoveIndexList.Contains(maxResultIndex))
                            {
                                needtoRemoveIndexList.Add(maxResultIndex);
                            }

                        }
                        else
                        {
                            if (!needtoRemoveIndexList.Contains(maxResultIndex))
                            {
                                needtoRemoveIndexList.Add(maxResultIndex);
                            }
                        }
                    }
                    else
                    {
                        // The scan covers every unknown from last to first; Contains stops an L1
                        // and L2 pair of one satellite from being listed twice.
                        for (i = dim - 1; i >= 0; i--)
                        {
                            if (aResult[i, 0] != aResult[i, 1])
                            {
                                maxResultIndex = i;
                                if (SolvModeUsed == StaticSloveMode.L1L2)
                                {
                                    if (maxResultIndex < (dim / 2))
                                    {
                                    }
                                    else
                                    {
                                        maxResultIndex -= dim / 2;
                                    }
                                    if (!needtoRemoveIndexList.Contains(maxResultIndex))
                                    {
                                        needtoRemoveIndexList.Add(maxResultIndex);
                                    }

                                }
                                else
                                {
                                    if (!needtoRemoveIndexList.Contains(maxResultIndex))
                                    {
                                        needtoRemoveIndexList.Add(maxResultIndex);
                                    }
                                }
                            }
                        }
                    }

                    // Sorting ascending and then removing from the highest index keeps the lower
                    // indices valid as the list and matrix shrink.
                    needtoRemoveIndexList.Sort();
                    //提出这个最后标记了的那个卫星数据
                    for (i = needtoRemoveIndexList.Count - 1; i >= 0; i--)
                    {
                        int index = needtoRemoveIndexList[i];

                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            curProcessingFltResult.RemoveAt(index);
                            // The L2 row and column, at index + Rows/2, go first, because removing
                            // the L1 one first would shift the L2 position by one. Example: Rows 8
                            // and index 1 drop 5, then 1, leaving 6 rows for 3 entries.
                            Matrix m1 = tempMatrix.Submatrix(index + tempMatrix.Rows / 2, index + tempMatrix.Rows / 2);
                            tempMatrix = m1.Submatrix(index, index);
                        }
                        else
                        {
                            curProcessingFltResult.RemoveAt(index);
                            tempMatrix = tempMatrix.Submatrix(index, index);
                        }

                    }
                
                    // If nothing was marked, another pass would repeat the same solve, so the loop
                    // stops.
                    if (needtoRemoveIndexList.Count == 0 )
                    {
                        break;
                    }

                }

                // If the last ratio still fails and an attempt was kept, the result reverts to
                // that first full-list attempt and its ratio, discarding the removals.
                if (ratio <= Staticline.SolveConfig.MinRatio && keepPointCount > 0)
                {
                    sresult = new StaticSloveFixedResult();
                    sresult.SolveMode = SolvModeUsed;

                    for (i = 0; i < keepTimepointfltresult.Count; i++)
                    {
                        AmresultInfo amRecord = new AmresultInfo();
                        amRecord.Prn = keepTimepointfltresult[i].Prn;
                        amRecord.StartIndex = keepTimepointfltresult[i].StartIndex;
                        amRecord.EndIndex = keepTimepointfltresult[i].EndIndex;
                        amRecord.StartGpsTime = keepTimepointfltresult[i].StartGpsTime.Clone();
                        amRecord.EndGpsTime = keepTimepointfltresult[i].EndGpsTime.Clone();
                        sresult.AmFixedList.Add(amRecord);
                    }
                    sresult.Ratio = keeptimepointratio;

                    // The kept aResult has one row per unknown of that attempt, so in L1L2 mode
                    // its halves map to the kept list the same way n was built.
                    int samdimsresult = keepTimePointresult.GetLength(0);
                    for (i = 0; i < samdimsresult; i++)
                    {
                        if (sresult.SolveMode == StaticSloveMode.L1L2)//L1与L2之间要进行约束
                        {
                            if (i < samdimsresult / 2)
                            {
                                sresult.AmFixedList[i].NCombinCalued = keepTimePointresult[i, 0];
                            }
                            else
                            {
                                sresult.AmFixedList[i - samdimsresult / 2].N2Calued = keepTimePointresult[i, 0];
                            }
                        }
                        else
                        {
                            sresult.AmFixedList[i].NCombinCalued = keepTimePointresult[i, 0];
                        }
                    }

                }
                else
                {
                    // Reached when the last attempt passed, or when nothing was kept:
                    // AutoProcessMode 0, or an empty float list. The empty case leaves aResult 0x0
                    // and a ratio of 0 and still returns true.
                    sresult = new StaticSloveFixedResult();
                    sresult.SolveMode = SolvModeUsed;

                    for (i = 0; i < curProcessingFltResult.Count; i++)
                    {
                        AmresultInfo amRecord = new AmresultInfo();
                        amRecord.Prn = curProcessingFltResult[i].Prn;
                        amRecord.StartIndex = curProcessingFltResult[i].StartIndex;
                        amRecord.EndIndex = curProcessingFltResult[i].EndIndex;
                        amRecord.StartGpsTime = curProcessingFltResult[i].StartGpsTime.Clone();
                        amRecord.EndGpsTime = curProcessingFltResult[i].EndGpsTime.Clone();
                        sresult.AmFixedList.Add(amRecord);
                    }
                    sresult.Ratio = ratio;

                    // aResult belongs to the last solve, which ran on the current list, so rows
                    // and records line up.
                    int samdimsresult = aResult.GetLength(0);
                    for (i = 0; i < samdimsresult; i++)
                    {
                        if (sresult.SolveMode == StaticSloveMode.L1L2)//L1与L2之间要进行约束
                        {
                            if (i < samdimsresult / 2)
                            {
                                sresult.AmFixedList[i].NCombinCalued = aResult[i, 0];
                            }
                            else
                            {
                                sresult.AmFixedList[i - samdimsresult / 2].N2Calued = aResult[i, 0];
                            }
                        }
                        else
                        {
                            sresult.AmFixedList[i].NCombinCalued = aResult[i, 0] ;
                        }
                    }
                }
                return true;
            }
            return false;
        }


        public bool iFaraAmbiguityTotal(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            // This follows the same loop, removal and revert rules as iLambdaSolveAmbiguityTotal;
            // only the integer search differs, using FaraSearch with extra prepared data.
            sresult = new StaticSloveFixedResult();
            int i, j;
            StaticSloveFloatResult fltresult = Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (fltresult != null)
            {
                //初始化
                double[,] aResult = new double[0, 0];
                double[] sqResult = new double[2];
                int dim = 0;
                double ratio = 0.0;

                List<AmresultInfo> curProcessingFltResult = new List<AmresultInfo>(fltresult.AmFloatList);
                Matrix tempMatrix = new Matrix(fltresult.DAm);
                int originDim = fltresult.AmFloatList.Count / 2;

                int keepPointCount = 0;
                double[,] keepTimePointresult = new double[0, 0];
                double keeptimepointratio = 0.0;
                List<AmresultInfo> keepTimepointfltresult = new List<AmresultInfo>();
                while (curProcessingFltResult.Count > originDim)
                {
                    #region 初始化

                    // As in the LAMBDA variant, dim is twice the list count in L1L2 mode because
                    // tempMatrix keeps both blocks.
                    dim = tempMatrix.Rows;

                    double[] n = new double[dim];
                    double[,] Dn = new double[dim, dim];

                    //赋值
                    for (i = 0; i < dim; i++)
                    {
                        if (SolvModeUsed == StaticSloveMode.L1L2)//L1与L2之间要进行约束
                        {
                            if (i < (dim / 2))
                            {
                                n[i] = curProcessingFltResult[i].NCombinCalued;
                            }
                            else
                            {
                                n[i] = curProcessingFltResult[i - dim / 2].N2Calued;
                            }
                        }
                        else
                        {
                            n[i] = curProcessingFltResult[i].NCombinCalued;
                        }

                        for (j = 0; j < dim; j++)
                        {

                            Dn[i, j] = tempMatrix[i, j];
                        }
                    }

                    #endregion

                    //约束解
                    int solvem = 2;//sovle method
                    double wabstotal = 0.0;
                    for (i = 0; i < dim; i++)
                    {
                        wabstotal += Math.Abs(n[i]);
                    }
                    for (i = 0; i < dim; i++)
                    {
                        for (j = 0; j < dim; j++)
                        {
                            wabstotal += Math.Abs(Dn[i, j]);
                        }
                    }

                    // Near-zero input gets the same synthetic candidates and ratio of 99 as the
                    // LAMBDA variant, without calling FaraSearch.
                    if (wabstotal < 0.001)
                    {
                        aResult = new double[dim, 2];
                        for (i = 0; i < dim; i++)
                        {
                            aResult[i, 0] = n[i];
                            aResult[i, 1] = n[i] + 1.0;
                        }
                        sqResult = new double[] { 0.1, 100.0 };
                        Dn = new double[dim, dim];
                        int[,] mIndecies = new int[dim, dim];


                    }
                    else
                    {
                        // nChanel is read from the float result once; it does not shrink when
                        // satellites are dropped.
                        int nChanel = fltresult.nFree;
                        try
                        {
                            //新方法解算
                            List<Matrix> _marFormatData = null;
                            List<int[]> _arrModeStat = null;
                            List<double[]> _arrCLGF = null;
                            List<Matrix> __marCLMetric = null;

                            // iGetFixSolveLL is given the current working list, not the original,
                            // so its outputs follow the satellites still in play on this pass.
                            iGetFixSolveLL(SolvModeUsed, curProcessingFltResult, out _marFormatData, out _arrModeStat, out _arrCLGF, out __marCLMetric);//准备数据

                            bool block = false;
                            // The block flag follows usedsolvemode, not SolvModeUsed.
                            if (usedsolvemode == StaticSloveMode.L1L2)
                            {
                                block = true;
                            }
                            // Exceptions from data preparation or from the search both end the
                            // method with false below.
                            bool SolvedMsg = FaraSearch.Solve(n, Dn, nChanel, _marFormatData, _arrModeStat, _arrCLGF, __marCLMetric,block, out aResult, out sqResult);
                        }
                        catch (System.Exception ex)
                        {
                            return false;
                        }
                    }


                    // Same ratio rule as the LAMBDA variant: sqResult[1] over sqResult[0], clamped
                    // to 99, with a zero sqResult[0] failing the method.
                    if (sqResult[0] != 0)
                    {
                        ratio = sqResult[1] / sqResult[0];
                        if (ratio > 99)
                        {
                            ratio = 99;
                        }
                    }
                    else
                    {
                        ratio = 0.0;
                        return false;
                    }

                    // A ratio strictly above MinRatio ends the loop; a ratio equal to it counts as
                    // failing.
                    if (ratio > Staticline.SolveConfig.MinRatio)
                    {
                        break;      //find the current process condition is fine.
                    }

                    if (Staticline.SolveConfig.AutoProcessMode == 0)
                    {
                        break;
                    }

                    // As in the LAMBDA variant, only the first pass can be kept, because any
                    // passing pass has already broken out.
                    if (keepPointCount == 0)
                    {
                        keepTimePointresult = (double[,])aResult.Clone();
                        keeptimepointratio = ratio;
                        keepTimepointfltresult = new List<AmresultInfo>(curProcessingFltResult);
                    }
                    keepPointCount++;



                    double result = 0.0;

                    int maxResultIndex = -1;
                    List<int> needtoRemoveIndexList = new List<int>();
                    for (i = 0; i < dim; i++)
                    {
                        if (Math.Abs(n[i] - aResult[i, 0]) > result)
                        {
                            result = Math.Abs(n[i] - aResult[i, 0]);
                            maxResultIndex = i;
                        }
                    }

                    // Over 2.35 removes only the worst satellite; otherwise each satellite with an
                    // unknown whose two candidates differ is removed.
                    if (result > 2.35)
                    {
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            if (maxResultIndex < (dim / 2))
                            {
                            }
                            else
                            {
                                maxResultIndex -= dim / 2;
                            }
                            if (!needtoRemoveIndexList.Contains(maxResultIndex))
                            {
                                needtoRemoveIndexList.Add(maxResultIndex);
                            }

                        }
                        else
                        {
                            if (!needtoRemoveIndexList.Contains(maxResultIndex))
                            {
                                needtoRemoveIndexList.Add(maxResultIndex);
                            }
                        }
                    }
                    else
                    {
                        for (i = dim - 1; i >= 0; i--)
                        {
                            if (aResult[i, 0] != aResult[i, 1])
                            {
                                maxResultIndex = i;
                                if (SolvModeUsed == StaticSloveMode.L1L2)
                                {
                                    if (maxResultIndex < (dim / 2))
                                    {
                                    }
                                    else
                                    {
                                        maxResultIndex -= dim / 2;
                                    }
                                    if (!needtoRemoveIndexList.Contains(maxResultIndex))
                                    {
                                        needtoRemoveIndexList.Add(maxResultIndex);
                                    }

                                }
                                else
                                {
                                    if (!needtoRemoveIndexList.Contains(maxResultIndex))
                                    {
                                        needtoRemoveIndexList.Add(maxResultIndex);
                                    }
                                }
                            }
                        }
                    }

                    // Removing from the highest sorted index keeps the lower indices valid.
                    needtoRemoveIndexList.Sort();
                    //提出这个最后标记了的那个卫星数据
                    for (i = needtoRemoveIndexList.Count - 1; i >= 0; i--)
                    {
                        int index = needtoRemoveIndexList[i];

                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            curProcessingFltResult.RemoveAt(index);
                            // The L2 row and column go before the L1 one so the L2 offset index +
                            // Rows/2 is still correct when it is used.
                            Matrix m1 = tempMatrix.Submatrix(index + tempMatrix.Rows / 2, index + tempMatrix.Rows / 2);
                            tempMatrix = m1.Submatrix(index, index);
                        }
                        else
                        {
                            curProcessingFltResult.RemoveAt(index);
                            tempMatrix = tempMatrix.Submatrix(index, index);
                        }

                    }

                    // With no satellite marked, the next pass would be unchanged, so the loop
                    // stops.
                    if (needtoRemoveIndexList.Count == 0)
                    {
                        break;
                    }

                }

                // A still-failing ratio with a kept attempt restores the first full-list solve and
                // its ratio.
                if (ratio <= Staticline.SolveConfig.MinRatio && keepPointCount > 0)
                {
                    sresult = new StaticSloveFixedResult();
                    sresult.SolveMode = SolvModeUsed;

                    for (i = 0; i < keepTimepointfltresult.Count; i++)
                    {
                        AmresultInfo amRecord = new AmresultInfo();
                        amRecord.Prn = keepTimepointfltresult[i].Prn;
                        amRecord.StartIndex = keepTimepointfltresult[i].StartIndex;
                        amRecord.EndIndex = keepTimepointfltresult[i].EndIndex;
                        amRecord.StartGpsTime = keepTimepointfltresult[i].StartGpsTime.Clone();
                        amRecord.EndGpsTime = keepTimepointfltresult[i].EndGpsTime.Clone();
                        sresult.AmFixedList.Add(amRecord);
                    }
                    sresult.Ratio = keeptimepointratio;

                    int samdimsresult = keepTimePointresult.GetLength(0);
                    for (i = 0; i < samdimsresult; i++)
                    {
                        if (sresult.SolveMode == StaticSloveMode.L1L2)//L1与L2之间要进行约束
                        {
                            if (i < samdimsresult / 2)
                            {
                                sresult.AmFixedList[i].NCombinCalued = keepTimePointresult[i, 0];
                            }
                            else
                            {
                                sresult.AmFixedList[i - samdimsresult / 2].N2Calued = keepTimePointresult[i, 0];
                            }
                        }
                        else
                        {
                            sresult.AmFixedList[i].NCombinCalued = keepTimePointresult[i, 0];
                        }
                    }

                }
                else
                {
                    // Otherwise the last solve is returned, with its ratio and the reduced list it
                    // ran on.
                    sresult = new StaticSloveFixedResult();
                    sresult.SolveMode = SolvModeUsed;

                    for (i = 0; i < curProcessingFltResult.Count; i++)
                    {
                        AmresultInfo amRecord = new AmresultInfo();
                        amRecord.Prn = curProcessingFltResult[i].Prn;
                        amRecord.StartIndex = curProcessingFltResult[i].StartIndex;
                        amRecord.EndIndex = curProcessingFltResult[i].EndIndex;
                        amRecord.StartGpsTime = curProcessingFltResult[i].StartGpsTime.Clone();
                        amRecord.EndGpsTime = curProcessingFltResult[i].EndGpsTime.Clone();
                        sresult.AmFixedList.Add(amRecord);
                    }
                    sresult.Ratio = ratio;

                    int samdimsresult = aResult.GetLength(0);
                    for (i = 0; i < samdimsresult; i++)
                    {
                        if (sresult.SolveMode == StaticSloveMode.L1L2)//L1与L2之间要进行约束
                        {
                            if (i < samdimsresult / 2)
                            {
                                sresult.AmFixedList[i].NCombinCalued = aResult[i, 0];
                            }
                            else
                            {
                                sresult.AmFixedList[i - samdimsresult / 2].N2Calued = aResult[i, 0];
                            }
                        }
                        else
                        {
                            sresult.AmFixedList[i].NCombinCalued = aResult[i, 0];
                        }
                    }
                }
                return true;
            }
            // Reached only when no float result exists for the requested mode.
            return false;
        }
    }
}
