/*
 * Fixes the integer ambiguities of a static baseline from the float solution that
 * Staticline.SolveResultManage holds for a solve mode, and writes them into a
 * StaticSloveFixedResult together with a ratio test value. iLambdaSolveAmbiguity splits the float
 * ambiguities by solvePeriods and runs LAMBDA once per time segment. iLambdaSolveAmbiguityTotal
 * and iFaraAmbiguityTotal search the whole set, and after a failed ratio test they drop suspect
 * ambiguities and search again. iSolveAmbiguity chooses between those two and, in quick mode,
 * keeps the better result. All of them share SolveConfig.MinRatio and the same DAm layout: in L1L2
 * mode the NCombinCalued rows come first and the N2Calued rows follow.
 */
using System;
using System.Collections.Generic;
using Algorithm;
using LAMBDA;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using HQC;

namespace PostProcess
{
    /// <summary>
    /// 静态解算类！
    /// 时间上有断裂时的解算！
    /// 解到时间上有断裂时，某一段已足够置信就已经解固定，不必非要整个窗口都达到较高置信水平
    /// </summary>
    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// 按照Lambda方法解模糊度，按时间上连续的数据段分别搜索
        /// 检核比不合格的数据段从结果中移除，最终检核比取各段中的最小值
        /// </summary>
        /// <param name="SolvModeUsed"></param>
        /// <param name="sresult"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool iLambdaSolveAmbiguity(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            // The fixed result starts as a copy of every float ambiguity's Prn, index range and
            // cloned GPS times. Fixed values are filled in per segment below, and segments that
            // fail the ratio test are later cut out of this list.
            sresult = new StaticSloveFixedResult();
            sresult.SolveMode = SolvModeUsed;

            int i, j;
            StaticSloveFloatResult sfloatresult = this.Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (sfloatresult == null)
                return false;
            for (i = 0; i < sfloatresult.AmFloatList.Count; i++)
            {
                AmresultInfo fi = new AmresultInfo();
                fi.Prn = sfloatresult.AmFloatList[i].Prn;
                fi.StartIndex = sfloatresult.AmFloatList[i].StartIndex;
                fi.EndIndex = sfloatresult.AmFloatList[i].EndIndex;
                fi.StartGpsTime = sfloatresult.AmFloatList[i].StartGpsTime.Clone();
                fi.EndGpsTime = sfloatresult.AmFloatList[i].EndGpsTime.Clone();
                sresult.AmFixedList.Add(fi);
            }
            //时间上断开的分段
            //这里采用完整分段，所以起始点也是确定的
            List<int[]> indexes = new List<int[]>();
            // lastindex holds the period index of the previous float ambiguity, and startindex
            // holds the first list position of the open segment. A value of -1 means no ambiguity
            // has been seen yet.
            int lastindex = -1;
            int startindex = 0;
            //生成模糊度列表
            for (i = 0; i < sfloatresult.AmFloatList.Count; i++)
            {
                int currentindex = -1;
                // An ambiguity belongs to the first solve period that fully contains its
                // StartIndex..EndIndex range; if no period does, currentindex stays -1.
                for (j = 0; j < this.solvePeriods.Count; j++)
                {
                    if (sfloatresult.AmFloatList[i].StartIndex >= this.solvePeriods[j].StartIndex 
                        && sfloatresult.AmFloatList[i].EndIndex <= this.solvePeriods[j].EndIndex)
                    {
                        currentindex = j;
                        break;
                    }
                }
                if (lastindex != -1)
                {
                    // A new segment starts only when the period index rises, so the grouping
                    // assumes AmFloatList is ordered by period, and an ambiguity in an earlier
                    // period or in none stays in the open segment. Example: with periods 0..99 and
                    // 120..200, ambiguities 0-3 in the first and 4-6 in the second give segments
                    // [0,3] and [4,6].
                    if (currentindex > lastindex)
                    {//有新的数据段，则前一个已经解算完成
                        int[] temp = new int[2];
                        temp[0] = startindex;
                        temp[1] = i - 1;
                        indexes.Add(temp);
                        //准备下一段
                        startindex = i;
                    }
                }
                lastindex = currentindex;
            }
            ////最后一个数据段
            int[] temp1 = new int[2];
            // The loop never closes the last open segment, so it is added here. With an empty
            // float list this gives [0,-1], whose nf is 0.
            temp1[0] = startindex;
            temp1[1] = sfloatresult.AmFloatList.Count - 1;
            indexes.Add(temp1);

            // In L1L2 mode DAm holds n NCombinCalued rows and columns first and n N2Calued ones
            // after them, so n is the offset into the second block.
            int n = sfloatresult.AmFloatList.Count;//双频的数据量也是连续计算的
            List<double> ratios = new List<double>();

            //indexes[i][0] 数据段开始点
            //indexes[i][1] 数据段末点
            for (i = 0; i < indexes.Count; i++)
            {
                int beginIndex = indexes[i][0];
                int endIndex = indexes[i][1];
                // nf is the size of the segment's sub-problem. It counts one unknown per
                // ambiguity, or two in L1L2 mode, which the next line doubles.
                int nf = endIndex - beginIndex + 1;
                
                if (sfloatresult.SolveMode == StaticSloveMode.L1L2)
                {
                    nf *= 2;
                }
                double[] q0 = new double[nf];
                double[,] qs = new double[nf, nf];
                for (j = 0; j < nf; j++)
                {
                    // The first half of q0 and qs takes the segment's NCombinCalued entries, and
                    // the second half takes the N2Calued entries of the same ambiguities, shifted
                    // by n in DAm. Example: n=10, segment [3,5], nf=6: j=3 reads
                    // AmFloatList[3].N2Calued and DAm row 13, and k=4 reads DAm column 14.
                    if (sfloatresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (j < nf / 2)
                        {
                            q0[j] = sfloatresult.AmFloatList[j + beginIndex].NCombinCalued;
                            for (int k = 0; k < nf; k++)
                            {
                                if (k < nf / 2)
                                {
                                    qs[j, k] = sfloatresult.DAm[j + beginIndex, k + beginIndex];
                                }
                                else
                                {
                                    qs[j, k] = sfloatresult.DAm[j + beginIndex, k + beginIndex - nf / 2 + n];
                                }
                            }
                        }
                        else
                        {
                            q0[j] = sfloatresult.AmFloatList[j + beginIndex - nf / 2].N2Calued;

                            for (int k = 0; k < nf; k++)
                            {
                                if (k < nf / 2)
                                {
                                    qs[j, k] = sfloatresult.DAm[j + beginIndex - nf / 2 + n, k + beginIndex];
                                }
                                else
                                {
                                    qs[j, k] = sfloatresult.DAm[j + beginIndex - nf / 2 + n, k + beginIndex - nf / 2 + n];
                                }
                            }
                        }
                    }
                    else
                    {
                        q0[j] = sfloatresult.AmFloatList[j + beginIndex].NCombinCalued;
                        for (int k = 0; k < nf; k++)
                        {
                            qs[j, k] = sfloatresult.DAm[j + beginIndex, k + beginIndex];
                        }
                    }
                    

                }
                double[,] fixedZ = new double[0, 0];
                double[] zStat = new double[2];
                int mode = 2;
                double cf = 0.0;
                double[,] zFloat;
                int[,] zFixed;
                try
                {
                    // Mode 2 is passed to LAMBDA.Solve as is, and afterwards only column 0 of
                    // fixedZ and the two zStat entries are read. Any exception ends the whole
                    // method with false, and sresult then holds fixed values for the earlier
                    // segments only.
                    LAMBDA.LAMBDA.Solve(q0, qs, mode, out fixedZ, out zStat,out zFloat,out zFixed);
                }
                catch (Exception ex)
                {
                    return false;
                }


                // The ratio is zStat[1]/zStat[0], capped at 99. A zero zStat[0] would divide by
                // zero, so it ends the method with false instead. Example: zStat {0.5, 2.0} gives
                // 4.0.
                if (zStat[0] != 0)
                {
                    cf = zStat[1] / zStat[0];
                    if (cf > 99)
                    {
                        cf = 99;
                    }
                }
                else
                {
                    cf = 0;
                    return false;
                }
                ratios.Add(cf);
                // Column 0 of fixedZ is written back at the segment's list positions. The second
                // half goes to N2Calued of the same ambiguities.
                for (int k = 0; k < nf; k++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (k < nf / 2)
                        {
                            sresult.AmFixedList[k+beginIndex].NCombinCalued = fixedZ[k, 0];
                        }
                        else
                        {
                            sresult.AmFixedList[k - nf / 2+beginIndex].N2Calued = fixedZ[k, 0];
                        }
                    }
                    else
                    {
                        sresult.AmFixedList[k+beginIndex].NCombinCalued = fixedZ[k, 0];
                    }
                }
                
            }
            List<int> remindex = new List<int>();
            // Segments whose ratio is below SolveConfig.MinRatio are collected in ascending
            // segment order.
            for (i = 0; i < ratios.Count; i++)
            {
                if (ratios[i] < this.Staticline.SolveConfig.MinRatio)
                {
                    remindex.Add(i);
                }
            }
            //声明：这里移除了无法计算的模糊度，在基线解算的后段，无法计算模糊度所在的时刻是整个时刻段，因此直接从sresult中移除
            if (remindex.Count < ratios.Count)
            {
                // Removal happens only if at least one segment passes; if all fail, every segment
                // stays and the ratio below is the lowest failing one. Segments are removed from
                // last to first, so the list positions stored in indexes still match the shrinking
                // AmFixedList, and ratios shrinks in step.
                for (i = remindex.Count - 1; i >= 0; i--)
                {
                    int remind = remindex[i];
                    int begin, end;
                    begin = indexes[remind][0];
                    end = indexes[remind][1];
                    for (j = end; j >=begin; j--)
                    {
                        sresult.AmFixedList.RemoveAt(j);
                    }

                    ratios.RemoveAt(remind);
                }
            }
            // The reported ratio is the minimum over the remaining segments. The start value 100
            // is above the 99 cap, and at least one segment always remains, so it is always
            // replaced.
            double minf = 100;
            for (i = 0; i < ratios.Count; i++)
            {
                if (ratios[i] < minf)
                {
                    minf = ratios[i];
                }
            }
            sresult.Ratio = minf;
            return true;
        }
        /// <summary>
        /// 快速模式下先采用Lambda方法，失败或检核比不足时再采用Fara方法，取检核比较大的结果
        /// </summary>
        /// <param name="isQuickMode"></param>
        /// <param name="SolvModeUsed"></param>
        /// <param name="sresult"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool iSolveAmbiguity(bool isQuickMode, StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            // Quick mode runs the whole-set Lambda search first. If that fails, the Fara result
            // and its success flag are returned as they are.
            if (isQuickMode)
            {
                bool re = iLambdaSolveAmbiguityTotal(SolvModeUsed, out sresult);

                if (!re)
                {
                    return this.iFaraAmbiguityTotal(SolvModeUsed, out sresult);
                }
                else
                {
                    // A Lambda result that passes MinRatio is kept. Otherwise the Fara search
                    // runs, and its result replaces the Lambda one only when Fara succeeds with a
                    // ratio at least as high, so Fara wins a tie. In either case true is returned,
                    // because a Lambda result exists.
                    if (sresult.Ratio < this.Staticline.SolveConfig.MinRatio)
                    {
                        StaticSloveFixedResult s1;

                        bool re2 = this.iFaraAmbiguityTotal(SolvModeUsed, out s1);
                        if (!re2)
                        {
                            return true;
                        }
                        else
                        {
                            if (s1.Ratio < sresult.Ratio)
                            {
                                return true;
                            }
                            else
                            {
                                sresult = s1;
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
            {
                // Without quick mode only the whole-set Lambda search is used, and no second
                // method is tried.
                return this.iLambdaSolveAmbiguityTotal(SolvModeUsed, out sresult);
            }
        }
        /// <summary>
        /// 采用Lambda方法搜索模糊度，严格检核要求，必须设立严格的降阶流程(必须全部通过)
        /// 最后一次搜索验后检核比为整个解算的最终检核比？
        /// </summary>
        /// <param name="SolvModeUsed"></param>
        /// <param name="sresult"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool iLambdaSolveAmbiguityTotal(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {//基于下降法的模糊度解算，数据和精度要求都比较严苛的！
            sresult = new StaticSloveFixedResult();

            int i, j;
            StaticSloveFloatResult sfloatresult = this.Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (sfloatresult == null)
                return false;
            double[,] fixedZ = new double[0, 0];
            double[] zStat = new double[2];
            int ntemp = 0;
            double cf = 0.0;

            // newamlist and MAm are working copies that shrink as suspect ambiguities are dropped.
            // newamlist copies only the list; its entries are only read, because the result is
            // built from new AmresultInfo objects.
            List<AmresultInfo> newamlist = new List<AmresultInfo>(sfloatresult.AmFloatList);
            Matrix MAm = new Matrix(sfloatresult.DAm);
            // Cutting stops once no more than max(count/2, 6) ambiguities remain. Example: 20
            // float ambiguities give 10, and 8 give 6.
            int maxCutT = Math.Max(sfloatresult.AmFloatList.Count / 2, 6);//需要补充的强制保留的数量！
            int cutT = 0;

            double[,] fixedZTop = new double[0, 0];
            double cfTop = 0.0;
            List<AmresultInfo> newamlistTop = new List<AmresultInfo>();
            // cutT == 0 forces one search even when the list already has maxCutT or fewer entries,
            // so a small set is still fixed once.
            while (cutT == 0 || newamlist.Count > maxCutT)
            {
                // In L1L2 mode MAm has two rows per ambiguity, NCombinCalued rows first and
                // N2Calued rows second, so qhat is filled in the same two-block order.
                ntemp = MAm.Rows;//双频的情况下也成立！
                double[] qhat = new double[ntemp];
                double[,] qs = new double[ntemp, ntemp];

                for (i = 0; i < ntemp; i++)
                {
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (i < ntemp / 2)
                        {
                            qhat[i] = newamlist[i].NCombinCalued;
                        }
                        else
                        {
                            qhat[i] = newamlist[i - ntemp / 2].N2Calued;
                        }
                    }
                    else
                    {
                        qhat[i] = newamlist[i].NCombinCalued;
                    }
                    for (j = 0; j < ntemp; j++)
                    {
                        qs[i, j] = MAm[i, j];
                    }
                }
                int mode = 2;

                // known sums the absolute float values and covariance entries. Below 0.001
                // everything is effectively zero, so LAMBDA is skipped and the float values are
                // taken as fixed. The second column is then one cycle away, and zStat {0.1, 100}
                // gives a ratio of 1000, capped to 99.
                double known = 0.0;
                for (i = 0; i < ntemp; i++)
                {
                    known += Math.Abs(qhat[i]);
                }
                for (i = 0; i < ntemp; i++)
                {
                    for (j = 0; j < ntemp; j++)
                    {
                        known += Math.Abs(qs[i, j]);
                    }
                }
                if (known < 0.001)
                {
                    fixedZ = new double[ntemp, 2];
                    for (i = 0; i < ntemp; i++)
                    {
                        fixedZ[i, 0] = qhat[i];
                        fixedZ[i, 1] = qhat[i] + 1;
                    }
                    zStat = new double[] { 0.1, 100 };
                    double[,] zFloat = new double[ntemp, ntemp];
                    int[,] zFixed = new int[ntemp, ntemp];
                }
                else
                {
                    try
                    {
                        // Any exception from LAMBDA.Solve ends the method with false, whatever
                        // earlier passes found.
                        LAMBDA.LAMBDA.Solve(qhat, qs, mode, out fixedZ, out zStat, out double[,] zFloat, out int[,] zFixed);

                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }

                // Same ratio rule as the segmented search: zStat[1]/zStat[0] capped at 99, and
                // false when zStat[0] is zero.
                if (zStat[0] != 0)
                {
                    cf = zStat[1] / zStat[0];
                    if (cf > 99)
                    {
                        cf = 99;
                    }
                }
                else
                {
                    cf = 0;
                    return false;
                }

                // A passing ratio ends the loop with the current set. AutoProcessMode 0 turns off
                // cutting and keeps the first result whatever its ratio, since cutT then stays 0.
                if (cf > this.Staticline.SolveConfig.MinRatio)
                {//合格就结束流程！
                    break;
                }

                if (this.Staticline.SolveConfig.AutoProcessMode == 0)
                {
                    break;
                }
                // The first failing search, made before anything is removed, is saved as the
                // fallback result.
                if (cutT == 0)
                {
                    fixedZTop = (double[,])fixedZ.Clone();
                    cfTop = cf;
                    newamlistTop = new List<AmresultInfo>(newamlist);
                }
                cutT++;

                // The ambiguity whose fixed value lies furthest from its float value is searched
                // over all rows, both frequency blocks included.
                double maxdis = 0;
                int maxind = -1;
                List<int> remindex = new List<int>();
                for (i = 0; i < ntemp; i++)
                {
                    if (Math.Abs(fixedZ[i, 0] - qhat[i]) > maxdis)
                    {
                        maxdis = Math.Abs(fixedZ[i, 0] - qhat[i]);
                        maxind = i;
                    }
                }
                // A gap above 2.35 cycles marks that single ambiguity for removal. In L1L2 mode a
                // row in the N2 block is mapped back to its list position by subtracting ntemp/2.
                // Otherwise every row whose two fixedZ columns differ is marked, which can drop
                // many ambiguities in one pass. Contains stops an ambiguity from being listed
                // twice when both of its rows qualify.
                if (maxdis > 2.35)
                {//挑出偏差较大的回归到一起！！！
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (maxind < ntemp / 2)
                        {

                        }
                        else
                        {
                            maxind -= (ntemp / 2);
                        }
                        if (!remindex.Contains(maxind))
                        {
                            remindex.Add(maxind);
                        }
                    }
                    else
                    {
                        if (!remindex.Contains(maxind))
                        {
                            remindex.Add(maxind);
                        }
                    }
                }
                else
                {
                    for (i = ntemp - 1; i >= 0; i--)
                    {
                        if (fixedZ[i, 0] != fixedZ[i, 1])
                        {
                            maxind = i;
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                if (maxind < ntemp / 2)
                                {

                                }
                                else
                                {
                                    maxind -= (ntemp / 2);
                                }
                                if (!remindex.Contains(maxind))
                                {
                                    remindex.Add(maxind);
                                }
                            }
                            else
                            {
                                if (!remindex.Contains(maxind))
                                {
                                    remindex.Add(maxind);
                                }
                            }

                        }
                    }
                }
                // Indices are sorted and removed from the highest down, so earlier removals do not
                // shift the ones still to be removed. In L1L2 mode the N2 row and column at maxind
                // + Rows/2 go first, while Rows still counts both blocks, and then the row and
                // column at maxind. MAm must shrink with newamlist because the next pass sizes
                // qhat from MAm.Rows.
                remindex.Sort();
                for (i = remindex.Count - 1; i >= 0; i--)
                {
                    maxind = remindex[i];
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        newamlist.RemoveAt(maxind);
                        MAm = MAm.Submatrix(maxind + MAm.Rows / 2, maxind + MAm.Rows / 2);
                        MAm = MAm.Submatrix(maxind, maxind);
                    }
                    else
                    {
                        newamlist.RemoveAt(maxind);
                        MAm = MAm.Submatrix(maxind, maxind);
                    }
                }
                // If nothing was marked, another pass would repeat the same search, so the loop
                // stops.
                if (remindex.Count == 0)
                {//如果没有发生变化就直接退出！
                    break;
                }
            }

            // If cutting ran but the last search still failed, the saved first search is returned
            // instead. This also covers the loop ending because the list fell to maxCutT, since cf
            // then still holds the failing ratio of the pass before the last cut.
            if (cf <= this.Staticline.SolveConfig.MinRatio && cutT > 0)
            {
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (i = 0; i < newamlistTop.Count; i++)
                {
                    AmresultInfo fi = new AmresultInfo();
                    fi.Prn = newamlistTop[i].Prn;
                    fi.StartIndex = newamlistTop[i].StartIndex;
                    fi.EndIndex = newamlistTop[i].EndIndex;
                    fi.StartGpsTime = newamlistTop[i].StartGpsTime.Clone();
                    fi.EndGpsTime = newamlistTop[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(fi);
                }
                sresult.Ratio = cfTop;

                // The number of fixedZ rows decides the split. In L1L2 mode the first half fills
                // NCombinCalued and the second half fills N2Calued of the same list entries.
                int length = fixedZTop.GetLength(0);
                for (i = 0; i < length; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < length / 2)
                        {
                            sresult.AmFixedList[i].NCombinCalued = fixedZTop[i, 0];
                        }
                        else
                        {
                            sresult.AmFixedList[i - length / 2].N2Calued = fixedZTop[i, 0];
                        }
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = fixedZTop[i, 0];
                    }
                }
            }
            else
            {
                // Otherwise the current set is returned. That is a passing set after cuts, or the
                // first search when it passed or when AutoProcessMode is 0.
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (i = 0; i < newamlist.Count; i++)
                {
                    AmresultInfo fi = new AmresultInfo();
                    fi.Prn = newamlist[i].Prn;
                    fi.StartIndex = newamlist[i].StartIndex;
                    fi.EndIndex = newamlist[i].EndIndex;
                    fi.StartGpsTime = newamlist[i].StartGpsTime.Clone();
                    fi.EndGpsTime = newamlist[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(fi);
                }
                sresult.Ratio = cf;
                int length = fixedZ.GetLength(0);
                for (i = 0; i < length; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < length / 2)
                        {
                            sresult.AmFixedList[i].NCombinCalued = fixedZ[i, 0];
                        }
                        else
                        {
                            sresult.AmFixedList[i - length / 2].N2Calued = fixedZ[i, 0];
                        }
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = fixedZ[i, 0];
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// 采用Faral方法搜索模糊度，严格检核要求，必须设立严格的降阶流程(必须全部通过)
        /// 最后一次搜索验后检核比为整个解算的最终检核比？
        /// </summary>
        /// <param name="SolvModeUsed"></param>
        /// <param name="sresult"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool iFaraAmbiguityTotal(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {//基于下降法的模糊度解算，数据和精度要求都比较严苛的！
            // Runs the same cut-and-retry loop as iLambdaSolveAmbiguityTotal, but fixes with
            // FaraSearch.Solve and uses a different stop rule.
            sresult = new StaticSloveFixedResult();

            int i, j;
            StaticSloveFloatResult sfloatresult = this.Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (sfloatresult == null)
                return false;
            double[,] fixedZ = new double[0, 0];
            double[] zStat = new double[2];
            int ntemp = 0;
            double cf = 0.0;

            List<AmresultInfo> newamlist = new List<AmresultInfo>(sfloatresult.AmFloatList);
            Matrix MAm = new Matrix(sfloatresult.DAm);
            // maxCutT is count/2, with no lower bound and no forced first pass. An empty float
            // list therefore skips the loop, leaves cutT and cf at 0, and returns true with an
            // empty list and ratio 0. Example: 9 ambiguities give 4, so cutting stops once 4 or
            // fewer remain.
            int maxCutT = sfloatresult.AmFloatList.Count / 2;//需要补充的强制保留的数量？？
            int cutT = 0;

            double[,] fixedZTop = new double[0, 0];
            double cfTop = 0.0;
            List<AmresultInfo> newamlistTop = new List<AmresultInfo>();
            while (newamlist.Count > maxCutT)
            {
                ntemp = MAm.Rows;//双频的情况下也成立！
                double[] qhat = new double[ntemp];
                double[,] qs = new double[ntemp, ntemp];

                for (i = 0; i < ntemp; i++)
                {
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (i < ntemp / 2)
                        {
                            qhat[i] = newamlist[i].NCombinCalued;
                        }
                        else
                        {
                            qhat[i] = newamlist[i - ntemp / 2].N2Calued;
                        }
                    }
                    else
                    {
                        qhat[i] = newamlist[i].NCombinCalued;
                    }
                    for (j = 0; j < ntemp; j++)
                    {
                        qs[i, j] = MAm[i, j];
                    }
                }

                double known = 0.0;
                for (i = 0; i < ntemp; i++)
                {
                    known += Math.Abs(qhat[i]);
                }
                for (i = 0; i < ntemp; i++)
                {
                    for (j = 0; j < ntemp; j++)
                    {
                        known += Math.Abs(qs[i, j]);
                    }
                }
                if (known < 0.001)
                {
                    fixedZ = new double[ntemp, 2];
                    for (i = 0; i < ntemp; i++)
                    {
                        fixedZ[i, 0] = qhat[i];
                        fixedZ[i, 1] = qhat[i] + 1;
                    }
                    zStat = new double[] { 0.1, 100 };
                    double[,] zFloat = new double[ntemp, ntemp];
                    int[,] zFixed = new int[ntemp, ntemp];
                }
                else
                {
                    // nFree comes from the float result. iGetFixSolveLL builds its four lists from
                    // the current newamlist, so they are rebuilt on every pass to match the
                    // shrunken set.
                    int nFree = sfloatresult.nFree;
                    try
                    {
                        //nFree是用以计算真值的最小二乘模糊度的数量
                        //数量增加时，类似降阶滤波器的阶次逐渐增加
                        iGetFixSolveLL(SolvModeUsed, newamlist, out List<Matrix> F_H_W, out List<int[]> F_I_H, out List<double[]> F_AA_WA, out List<Matrix> F_RT_S);
                        //可变约束比的方式来处理
                        //F_AA_WA给出粗符合最小二乘模糊度
                        //F_H_W给出权矩阵
                        //F_I_H给出降阶序列
                        //F_RT_S给出降阶矩阵
                        bool isL1L2 = false;
                        if(this.solveMode == StaticSloveMode.L1L2)
                        {
                            isL1L2 = true;
                        }
                        // The fixedZ and zStat this fills are read below exactly as for LAMBDA.
                        // Column 0 holds the fixed values, column 1 is used in the comparison, and
                        // the two zStat entries give the ratio.
                        FaraSearch.Solve(qhat, qs, nFree,F_H_W,F_I_H,F_AA_WA,F_RT_S, isL1L2,out fixedZ, out zStat);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }

                // The ratio is zStat[1]/zStat[0], capped at 99. A zero zStat[0] ends the method
                // with false.
                if (zStat[0] != 0)
                {
                    cf = zStat[1] / zStat[0];
                    if (cf > 99)
                    {
                        cf = 99;
                    }
                }
                else
                {
                    cf = 0;
                    return false;
                }

                // The stop tests, the fallback snapshot and the removal rules below match
                // iLambdaSolveAmbiguityTotal step for step.
                if (cf > this.Staticline.SolveConfig.MinRatio)
                {//合格就结束流程！
                    break;
                }

                if (this.Staticline.SolveConfig.AutoProcessMode == 0)
                {
                    break;
                }
                if (cutT == 0)
                {
                    fixedZTop = (double[,])fixedZ.Clone();
                    cfTop = cf;
                    newamlistTop = new List<AmresultInfo>(newamlist);
                }
                cutT++;

                double maxdis = 0;
                int maxind = -1;
                List<int> remindex = new List<int>();
                for (i = 0; i < ntemp; i++)
                {
                    if (Math.Abs(fixedZ[i, 0] - qhat[i]) > maxdis)
                    {
                        maxdis = Math.Abs(fixedZ[i, 0] - qhat[i]);
                        maxind = i;
                    }
                }
                // The 2.35-cycle gap test and the column comparison pick the ambiguities to drop,
                // as in the Lambda version.
                if (maxdis > 2.35)
                {//挑出偏差较大的回归到一起！！！
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (maxind < ntemp / 2)
                        {

                        }
                        else
                        {
                            maxind -= (ntemp / 2);
                        }
                        if (!remindex.Contains(maxind))
                        {
                            remindex.Add(maxind);
                        }
                    }
                    else
                    {
                        if (!remindex.Contains(maxind))
                        {
                            remindex.Add(maxind);
                        }
                    }
                }
                else
                {
                    for (i = ntemp - 1; i >= 0; i--)
                    {
                        if (fixedZ[i, 0] != fixedZ[i, 1])
                        {
                            maxind = i;
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                if (maxind < ntemp / 2)
                                {

                                }
                                else
                                {
                                    maxind -= (ntemp / 2);
                                }
                                if (!remindex.Contains(maxind))
                                {
                                    remindex.Add(maxind);
                                }
                            }
                            else
                            {
                                if (!remindex.Contains(maxind))
                                {
                                    remindex.Add(maxind);
                                }
                            }

                        }
                    }
                }
                remindex.Sort();
                // Descending removal keeps the remaining indices valid. In L1L2 mode the N2-block
                // row and column go first, while MAm.Rows still counts both blocks.
                for (i = remindex.Count - 1; i >= 0; i--)
                {
                    maxind = remindex[i];
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        newamlist.RemoveAt(maxind);
                        MAm = MAm.Submatrix(maxind + MAm.Rows / 2, maxind + MAm.Rows / 2);
                        MAm = MAm.Submatrix(maxind, maxind);
                    }
                    else
                    {
                        newamlist.RemoveAt(maxind);
                        MAm = MAm.Submatrix(maxind, maxind);
                    }
                }
                if (remindex.Count == 0)
                {//如果没有发生变化就直接退出！
                    break;
                }
            }

            // A failing last search after any cut falls back to the first search's ambiguity set
            // and ratio.
            if (cf <= this.Staticline.SolveConfig.MinRatio && cutT > 0)
            {
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (i = 0; i < newamlistTop.Count; i++)
                {
                    AmresultInfo fi = new AmresultInfo();
                    fi.Prn = newamlistTop[i].Prn;
                    fi.StartIndex = newamlistTop[i].StartIndex;
                    fi.EndIndex = newamlistTop[i].EndIndex;
                    //添加时间关系
                    fi.StartGpsTime = newamlistTop[i].StartGpsTime.Clone();
                    fi.EndGpsTime = newamlistTop[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(fi);
                }
                sresult.Ratio = cfTop;

                // The number of fixedZTop rows splits the values between NCombinCalued and, in
                // L1L2 mode, N2Calued.
                int length = fixedZTop.GetLength(0);
                for (i = 0; i < length; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < length / 2)
                        {
                            sresult.AmFixedList[i].NCombinCalued = fixedZTop[i, 0];
                        }
                        else
                        {
                            sresult.AmFixedList[i - length / 2].N2Calued = fixedZTop[i, 0];
                        }
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = fixedZTop[i, 0];
                    }
                }
            }
            else
            {
                // Otherwise the current set and its last ratio are returned, which includes the
                // empty-list case with ratio 0.
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (i = 0; i < newamlist.Count; i++)
                {
                    AmresultInfo fi = new AmresultInfo();
                    fi.Prn = newamlist[i].Prn;
                    fi.StartIndex = newamlist[i].StartIndex;
                    fi.EndIndex = newamlist[i].EndIndex;
                    fi.StartGpsTime = newamlist[i].StartGpsTime.Clone();
                    fi.EndGpsTime = newamlist[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(fi);
                }
                sresult.Ratio = cf;
                int length = fixedZ.GetLength(0);
                for (i = 0; i < length; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < length / 2)
                        {
                            sresult.AmFixedList[i].NCombinCalued = fixedZ[i, 0];
                        }
                        else
                        {
                            sresult.AmFixedList[i - length / 2].N2Calued = fixedZ[i, 0];
                        }
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = fixedZ[i, 0];
                    }
                }
            }

            return true;
        }
    }

}
