/*
 * Fixes the ambiguities of a static baseline from the float solution that
 * Staticline.SolveResultManage stores for the chosen mode. iLambdaSolveAmbiguity works per solve
 * period with LAMBDA. iLambdaSolveAmbiguityTotal and iFaraAmbiguityTotal work over the whole set,
 * with LAMBDA or FaraSearch. Every solver reads the float values and the covariance DAm, ranks two
 * candidates and scores them by the ratio FF[1]/FF[0], capped at 99 and tested against
 * SolveConfig.MinRatio. Results go into new StaticSloveFixedResult entries built here, so this
 * code never writes back into the float entries. iSolveAmbiguity chooses between the two whole-set
 * solvers, and CloneSourceParams separately snapshots the Ambiguities list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Algorithm;

namespace PostProcess
{
    public partial class StaticSloveAd_GLOSd
    {
        /// <summary>
        /// Solves the float ambiguities in groups, where consecutive entries that lie in the same
        /// solve period form one group solved by one LAMBDA call. Groups whose ratio is below
        /// MinRatio are cut from the output unless every group is below it, and the result ratio is
        /// the smallest ratio kept. Returns false when no float result exists, when LAMBDA throws,
        /// or when any group gets a zero best FF.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool iLambdaSolveAmbiguity(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            sresult = new StaticSloveFixedResult();
            sresult.SolveMode = SolvModeUsed;
            int i, j;
            StaticSloveFloatResult fresult = Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (fresult == null) return false;

            // The output starts as a copy of each float entry's Prn, index span and times; fixed
            // values are filled in per group below and bad groups are cut from this same list
            // afterwards.
            for (i = 0; i < fresult.AmFloatList.Count; i++)
            {
                AmresultInfo am = new AmresultInfo();
                am.Prn = fresult.AmFloatList[i].Prn;
                am.StartIndex = fresult.AmFloatList[i].StartIndex;
                am.EndIndex = fresult.AmFloatList[i].EndIndex;
                am.StartGpsTime = fresult.AmFloatList[i].StartGpsTime.Clone();
                am.EndGpsTime = fresult.AmFloatList[i].EndGpsTime.Clone();
                sresult.AmFixedList.Add(am);
            }

            // index1 holds inclusive [first, last] ranges of AmFloatList positions, one range per
            // group, in ascending order.
            List<int[]> index1 = new List<int[]>();
            int sdIndexLastTime = -1;
            int ddIndexLastTime = 0;
            for (i = 0; i < fresult.AmFloatList.Count; i++)
            {
                // sdIndex becomes the first solvePeriods entry whose span contains this
                // ambiguity's whole StartIndex..EndIndex range, or stays -1 when none does.
                int sdIndex = -1;
                for (j = 0; j < solvePeriods.Count; j++)
                {
                    if (fresult.AmFloatList[i].StartIndex >= solvePeriods[j].StartIndex &&
                        fresult.AmFloatList[i].EndIndex <= solvePeriods[j].EndIndex)
                    {
                        sdIndex = j; break;
                    }
                }
                // A new group starts only when the period index rises above the previous entry's;
                // equal, lower or -1 indices stay in the current group. Example: period indices
                // 0,0,1,1,2 give groups [0,1], [2,3] and [4,4].
                if (sdIndexLastTime != -1 && sdIndex > sdIndexLastTime)
                {
                    int[] ii = new int[2] { ddIndexLastTime, i - 1 };
                    index1.Add(ii);

                    ddIndexLastTime = i;
                }

                sdIndexLastTime = sdIndex;
            }
            // The group still open after the loop is closed here, so index1 always holds at least
            // one range.
            int[] ii1 = new int[2] { ddIndexLastTime, fresult.AmFloatList.Count - 1 };
            index1.Add(ii1);

            // nFloat is the row offset of the L2 block in DAm: L1 (combined) rows start at 0 and
            // the matching L2 rows start at nFloat.
            int nFloat = fresult.AmFloatList.Count;
            List<double> ratiolist = new List<double>();
            for (int k = 0; k < index1.Count; k++)
            {
                int start = index1[k][0];
                int end = index1[k][1];
                int num = end - start + 1;
                // In L1L2 mode each entry adds two unknowns, its NCombinCalued value in the first
                // half of nf and its N2Calued value in the second half.
                if (fresult.SolveMode == StaticSloveMode.L1L2) num *= 2;
                double[] nf = new double[num];
                double[,] df = new double[num, num];               
                for (i = 0; i < num; i++)
                {
                    if (fresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < num / 2)
                        {
                            nf[i] = fresult.AmFloatList[start + i].NCombinCalued;
                            // Rows in the first half take L1 columns start..end on the left and
                            // the matching L2 columns, shifted by nFloat, on the right. Example:
                            // start 2, end 3, nFloat 10 gives num 4, and df[0,2] = DAm[2,12].
                            for (j = 0; j < num; j++)
                            {
                                if (j < num / 2) df[i, j] = fresult.DAm[start + i, start + j];
                                else df[i, j] = fresult.DAm[start + i, start + j - num / 2 + nFloat];
                            }
                        }
                        else
                        {
                            // Second-half rows belong to entry start + i - num/2 and read from the
                            // L2 row of DAm at that entry plus nFloat.
                            nf[i] = fresult.AmFloatList[start + i - num / 2].N2Calued;
                            for (j = 0; j < num; j++)
                            {
                                if (j < num / 2) df[i, j] = fresult.DAm[start + i - num / 2 + nFloat, start + j];
                                else df[i, j] = fresult.DAm[start + i - num / 2 + nFloat, start + j - num / 2 + nFloat];
                            }
                        }
                    }
                    else
                    {
                        nf[i] = fresult.AmFloatList[start + i].NCombinCalued;
                        for (j = 0; j < num; j++)
                        {
                            df[i, j] = fresult.DAm[start + i, start + j];
                        }
                    }
                }

                double[,] N = new double[0, 0];
                double[] FF = new double[2];
                // Two candidates are requested so that FF holds the best and second-best values
                // the ratio is built from.
                int ncands = 2;
                double ratio = 0.0;
                double[,] Qzhat;
                int[,] Z;
                try
                {
                    LAMBDA.LAMBDA.Solve(nf, df, ncands, out N, out FF, out Qzhat, out Z);
                }
                catch (Exception ex)
                {
                    // Any LAMBDA exception ends the whole method with false, discarding groups
                    // already solved.
                    return false;
                }

                // A zero best value ends the whole method with false instead of dividing by zero.
                if (FF[0] != 0)
                {
                    ratio = FF[1] / FF[0];
                    if (ratio > 99.0) ratio = 99.0;
                }
                else
                {
                    ratio = 0;
                    return false;
                }
                ratiolist.Add(ratio);
                // Column 0 of N is the best candidate; its rows map back to entries in the same
                // layout that nf was built with.
                for (i = 0; i < num; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < num / 2) sresult.AmFixedList[start + i].NCombinCalued = N[i, 0];
                        else sresult.AmFixedList[start + i - num / 2].N2Calued = N[i, 0];
                    }
                    else
                    {
                        sresult.AmFixedList[start + i].NCombinCalued = N[i, 0];
                    }
                }
            }

            // lbadratio lists the indices of groups below MinRatio, in ascending order.
            List<int> lbadratio = new List<int>();
            for (i = 0; i < ratiolist.Count; i++)
            {
                if (ratiolist[i] < Staticline.SolveConfig.MinRatio) lbadratio.Add(i);
            }

            // When every group is bad nothing is removed and all groups are kept, so this step
            // never empties the output.
            if (lbadratio.Count < ratiolist.Count)
            {
                // Groups are cut from last to first, and each group from its end to its start, so
                // earlier ranges in index1 still point at the right AmFixedList positions.
                // Example: cutting [2,3] before [0,1] leaves positions 0 and 1 untouched.
                for (i = lbadratio.Count - 1; i >= 0; i--)
                {
                    int ti = lbadratio[i];
                    int start = index1[ti][0];
                    int end = index1[ti][1];

                    for (j = end; j >= start; j--)
                    {
                        sresult.AmFixedList.RemoveAt(j);
                    }
                    ratiolist.RemoveAt(ti);
                }
            }
      
            // Starting at 100, above the 99 cap, lets any kept ratio replace it, so Ratio reports
            // the weakest kept group.
            double ratioAl = 100.0;
            for (i = 0; i < ratiolist.Count; i++)
            {
                if (ratiolist[i] < ratioAl) ratioAl = ratiolist[i];
            }
            sresult.Ratio = ratioAl;
            return true;
        }

        /// <summary>
        /// Outside quick mode only the LAMBDA whole-set solver runs. In quick mode FaraSearch takes
        /// over when LAMBDA fails; when LAMBDA succeeds with a ratio below MinRatio, FaraSearch
        /// also runs and its result replaces LAMBDA's unless its ratio is lower. Any LAMBDA success
        /// returns true, even with a low ratio.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool iSolveAmbiguity(bool isQuickMode, StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            if (isQuickMode)
            {
                bool lambdaok = iLambdaSolveAmbiguityTotal(SolvModeUsed, out sresult);
                if (!lambdaok)
                {
                    // When LAMBDA fails, both the result and the success flag come entirely from
                    // FaraSearch.
                    return iFaraAmbiguityTotal(SolvModeUsed, out sresult);
                }
                else
                {
                    if (sresult.Ratio < Staticline.SolveConfig.MinRatio)
                    {
                        StaticSloveFixedResult sresult2;
                        bool farok = iFaraAmbiguityTotal(SolvModeUsed, out sresult2);
                        if (!farok)
                        {
                            // A failed FaraSearch leaves the LAMBDA result and its success in
                            // place.
                            return true;
                        }
                        else
                        {
                            // On equal ratios the FaraSearch result is kept.
                            if (sresult2.Ratio < sresult.Ratio) return true;
                            else
                            {
                                sresult = sresult2; return true;
                            }
                        }
                    }
                    return true;
                }
            }
            else
            {
                return iLambdaSolveAmbiguityTotal(SolvModeUsed, out sresult);
            }
        }

        /// <summary>
        /// Fixes all ambiguities in one LAMBDA search. When the ratio does not exceed MinRatio and
        /// AutoProcessMode is not 0, it drops suspect entries and searches again until the ratio
        /// passes, nothing is marked or the entry count falls to nMinNum. If dropping never lifts
        /// the ratio above MinRatio, the first full-set solution is returned. Returns false for a
        /// missing float result, a LAMBDA exception or a zero best FF.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool iLambdaSolveAmbiguityTotal(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            sresult = new StaticSloveFixedResult();
            int i, j;
            StaticSloveFloatResult fresult = Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (fresult == null) return false;

            double[,] N = new double[0, 0];
            double[] FF = new double[2];
            int ncands = 0;
            double ratio = 0.0;
            // Amlist and QAm are the working set the loop shrinks; Amlist is a new list over the
            // same float entries, which this method only reads.
            List<AmresultInfo> Amlist = new List<AmresultInfo>(fresult.AmFloatList);
            Matrix QAm = new Matrix(fresult.DAm);

            // Searching repeats while more than nMinNum entries remain, and one pass may drop
            // several entries and end below it. Example: 20 entries give nMinNum 10; 8 entries
            // give 6.
            int nMinNum = Math.Max(fresult.AmFloatList.Count / 2, 6);

            int nRemoveTimes = 0;         
            double[,] ngood=new double[0,0];
            double ratiogood=0.0;
            List<AmresultInfo> AmlistGood = new List<AmresultInfo>();

            // The first pass always runs, even when the list is already at or below nMinNum.
            while (nRemoveTimes == 0 || Amlist.Count > nMinNum)
            {
                // Rows follows the current QAm size; in L1L2 mode the first Rows/2 values are the
                // entries' NCombinCalued values and the rest their N2Calued values.
                int Rows = QAm.Rows;
                double[] Nf1 = new double[Rows];
                double[,] Qf = new double[Rows, Rows];
                for (i = 0; i < Rows; i++)
                {
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (i < Rows / 2) Nf1[i] = Amlist[i].NCombinCalued;
                        else Nf1[i] = Amlist[i - Rows / 2].N2Calued;
                    }
                    else Nf1[i] = Amlist[i].NCombinCalued;
                    for (j = 0; j < Rows; j++) Qf[i, j] = QAm[i, j];
                }
                ncands = 2;
                // When the absolute float values and covariances sum below 0.001, LAMBDA is
                // skipped. Each value becomes its own best candidate and value + 1 the second, and
                // FF {0.1, 100} gives a ratio of 1000, capped to 99.
                double sum = 0;
                for (i = 0; i < Rows; i++) sum += Math.Abs(Nf1[i]);
                for (i = 0; i < Rows; i++)
                    for (j = 0; j < Rows; j++) sum += Math.Abs(Qf[i, j]);
                if (sum < 0.001)
                {
                    N = new double[Rows, 2];
                    for (i = 0; i < Rows; i++)
                    {
                        N[i, 0] = Nf1[i];
                        N[i, 1] = Nf1[i] + 1.0;
                    }
                    FF = new double[2] { 0.1, 100.0 };
                }
                else
                {
                    double[,] Qzhat;
                    int[,] Z;
                    try
                    {
                        LAMBDA.LAMBDA.Solve(Nf1, Qf, ncands, out N, out FF, out Qzhat, out Z);
                    }
                    catch (Exception ex)
                    {
                        return false;
                    }
                }

                if (FF[0] != 0)
                {
                    ratio = FF[1] / FF[0];
                    if (ratio > 99.0) ratio = 99.0;
                }
                else
                {
                    ratio = 0;
                    return false;
                }

                // Only a ratio strictly above MinRatio passes; an equal ratio goes on to removal.
                if (ratio > Staticline.SolveConfig.MinRatio) break;

                // With AutoProcessMode 0 nothing is dropped and the current result is returned as
                // is.
                if (Staticline.SolveConfig.AutoProcessMode == 0) break;

                // Only the first failed pass is saved, so the fallback is always the full-set
                // solution, not the best of later passes.
                if (nRemoveTimes == 0)
                {
                    ngood = (double[,])N.Clone();
                    ratiogood = ratio;
                    AmlistGood = new List<AmresultInfo>(Amlist);
                }
                nRemoveTimes++;
                // mOiiss tracks the largest gap between a float value and its best fixed value,
                // and maxindex its row.
                double mOiiss = 0;
                int maxindex = -1;
                List<int> mIndexs = new List<int>();
                for (i = 0; i < Rows; i++)
                {
                    if (Math.Abs(Nf1[i] - N[i, 0]) > mOiiss)
                    {
                        mOiiss = Math.Abs(Nf1[i] - N[i, 0]);
                        maxindex = i;
                    }
                }

                // A gap above 2.35 marks just that one entry; an L1L2 row in the second half is
                // mapped back to its entry by subtracting Rows/2.
                if (mOiiss > 2.35)
                {
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (maxindex < Rows / 2) ;
                        else maxindex -= Rows / 2;

                        if (!mIndexs.Contains(maxindex)) mIndexs.Add(maxindex);
                    }
                    else
                    {
                        if (!mIndexs.Contains(maxindex)) mIndexs.Add(maxindex);
                    }
                }
                else
                {
                    // Otherwise every row whose best and second-best candidates differ is marked;
                    // in L1L2 mode both rows of one entry map to the same index, and the Contains
                    // check keeps it once.
                    for (i = Rows - 1; i >= 0; i--)
                    {
                        if (N[i, 0] != N[i, 1])
                        {
                            maxindex = i;
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                if (maxindex < Rows / 2) ;
                                else maxindex -= Rows / 2;

                                if (!mIndexs.Contains(maxindex)) mIndexs.Add(maxindex);
                            }
                            else
                            {
                                if (!mIndexs.Contains(maxindex)) mIndexs.Add(maxindex);
                            }
                        }
                    }
                }

                // Indices are removed from highest to lowest so that each RemoveAt leaves the
                // lower indices still waiting valid.
                mIndexs.Sort();
                for (i = mIndexs.Count - 1; i >= 0; i--)
                {
                    maxindex = mIndexs[i];
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        // The L2 index, maxindex + Rows/2 from the current QAm size, is passed
                        // before the L1 index, so the lower index is unchanged by the first call.
                        // Example: 5 entries (10 rows), dropping entry 1 uses 6 then 1.
                        Amlist.RemoveAt(maxindex);
                        QAm = QAm.Submatrix(maxindex + QAm.Rows / 2, maxindex + QAm.Rows / 2);
                        QAm = QAm.Submatrix(maxindex, maxindex);
                    }
                    else
                    {
                        Amlist.RemoveAt(maxindex);
                        QAm = QAm.Submatrix(maxindex, maxindex);
                    }
                }
                // With nothing marked the working set would not change, so another pass would
                // repeat the same search.
                if (mIndexs.Count == 0) break;
            }

            // A run that dropped entries but never passed returns the saved first pass; its ngood
            // covers every original entry.
            if (ratio <= Staticline.SolveConfig.MinRatio && nRemoveTimes > 0)
            {
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (i = 0; i < AmlistGood.Count; i++)
                {
                    AmresultInfo am = new AmresultInfo();
                    am.Prn = AmlistGood[i].Prn;
                    am.StartIndex = AmlistGood[i].StartIndex;
                    am.EndIndex = AmlistGood[i].EndIndex;
                    am.StartGpsTime = AmlistGood[i].StartGpsTime.Clone();
                    am.EndGpsTime = AmlistGood[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(am);
                }
                sresult.Ratio = ratiogood;
                int rows = ngood.GetLength(0);
                for (i = 0; i < rows; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < rows / 2) sresult.AmFixedList[i].NCombinCalued = ngood[i, 0];
                        else sresult.AmFixedList[i - rows / 2].N2Calued = ngood[i, 0];
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = ngood[i, 0];
                    }
                }
            }
            else
            {
                // Here Amlist still matches N and ratio, because a passing search breaks out
                // before anything is dropped.
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (i = 0; i < Amlist.Count; i++)
                {
                    AmresultInfo am = new AmresultInfo();
                    am.Prn = Amlist[i].Prn;
                    am.StartIndex = Amlist[i].StartIndex;
                    am.EndIndex = Amlist[i].EndIndex;
                    am.StartGpsTime = Amlist[i].StartGpsTime.Clone();
                    am.EndGpsTime = Amlist[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(am);
                }
                sresult.Ratio = ratio;
                // N rows map back to entries as Nf1 was laid out: in L1L2 mode the first half
                // fills NCombinCalued and the second half N2Calued.
                int rows = N.GetLength(0);
                for (i = 0; i < rows; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < rows / 2) sresult.AmFixedList[i].NCombinCalued = N[i, 0];
                        else sresult.AmFixedList[i - rows / 2].N2Calued = N[i, 0];
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = N[i, 0];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Uses the same drop-and-retry scheme as the LAMBDA whole-set solver, but each pass calls
        /// FaraSearch. FaraSearch gets the float solution's nFree and the observation lists that
        /// iGetFixSolveLL builds for the current Amlist. The floor is half the entries with no
        /// minimum of 6, and there is no forced first pass.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool iFaraAmbiguityTotal(StaticSloveMode SolvModeUsed, out StaticSloveFixedResult sresult)
        {
            sresult = new StaticSloveFixedResult();
            int i,j;
            StaticSloveFloatResult fresult = Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (fresult == null) return false;

            double[,] N = new double[0, 0];
            double[] FF = new double[2];
            int ncands = 0;
            double ratio = 0.0;
            List<AmresultInfo> Amlist = new List<AmresultInfo>(fresult.AmFloatList);
            Matrix QAm = new Matrix(fresult.DAm);

            // Example: 9 entries give nMinNum 4. An empty float list skips the loop and returns an
            // empty result with ratio 0 as success.
            int nMinNum = fresult.AmFloatList.Count / 2;

            int nRemoveTimes = 0;
            double[,] ngood = new double[0, 0];
            double ratiogood = 0.0;
            List<AmresultInfo> AmlistGood = new List<AmresultInfo>();
            while (Amlist.Count > nMinNum)
            {
                int Rows = QAm.Rows;
                double[] Nf1 = new double[Rows];
                double[,] Qf = new double[Rows, Rows];
                for (i = 0; i < Rows; i++)
                {
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (i < Rows / 2) Nf1[i] = Amlist[i].NCombinCalued;
                        else Nf1[i] = Amlist[i - Rows / 2].N2Calued;
                    }
                    else Nf1[i] = Amlist[i].NCombinCalued;
                    for (j = 0; j < Rows; j++) Qf[i, j] = QAm[i, j];
                }
                 ncands = 2;
                 double sum = 0;
                 for (i = 0; i < Rows; i++) sum += Math.Abs(Nf1[i]);
                 for (i = 0; i < Rows; i++)
                     for (j = 0; j < Rows; j++) sum += Math.Abs(Qf[i, j]);
                 if (sum < 0.001)
                 {
                     N = new double[Rows, 2];
                     for (i = 0; i < Rows; i++)
                     {
                         N[i, 0] = Nf1[i];
                         N[i, 1] = Nf1[i] + 1.0;
                     }
                     FF = new double[2] { 0.1, 100.0 };
                 }
                 else
                 {
                     try
                     {
                         int nFree = fresult.nFree;
                         List<Matrix> ATlist;
                         List<int[]> nlistindex;
                         List<double[]> dlist;
                         List<Matrix> QBlist;
                         // These lists depend on the current Amlist, so they are rebuilt on every
                         // pass after entries are dropped.
                         iGetFixSolveLL(SolvModeUsed, Amlist, out ATlist, out nlistindex, out dlist, out QBlist);
                         bool IsL1L2 = false;
                         if (solveMode == StaticSloveMode.L1L2) IsL1L2 = true;
                         FaraSearch.Solve(Nf1, Qf, nFree, ATlist, nlistindex, dlist, QBlist, IsL1L2, out N, out FF);
                     }
                     catch (Exception ex)
                     {
                         // An exception from building the lists or from the search ends the method
                         // with false.
                         return false;
                     }
                 }
                 if (FF[0] != 0)
                 {
                     ratio = FF[1] / FF[0];
                     if (ratio > 99.0) ratio = 99.0;
                 }
                 else
                 {
                     ratio = 0;
                     return false;
                 }

                if (ratio > Staticline.SolveConfig.MinRatio) break;

                if (Staticline.SolveConfig.AutoProcessMode == 0) break;

                // As in the LAMBDA variant, only the first failed pass becomes the fallback.
                if (nRemoveTimes == 0)
                {
                    ngood = (double[,])N.Clone();
                    ratiogood = ratio;
                    AmlistGood = new List<AmresultInfo>(Amlist);
                }
                nRemoveTimes++;
                double mOiiss = 0;
                int maxindex = -1;
                List<int> mIndexs = new List<int>();
                for (i = 0; i < Rows; i++)
                {
                    if (Math.Abs(Nf1[i] - N[i, 0]) > mOiiss)
                    {
                        mOiiss = Math.Abs(Nf1[i] - N[i, 0]);
                        maxindex = i;
                    }
                }

                if (mOiiss > 2.35)
                {
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (maxindex < Rows / 2) ;
                        else maxindex -= Rows / 2;

                        if (!mIndexs.Contains(maxindex)) mIndexs.Add(maxindex);
                    }
                    else
                    {
                        if (!mIndexs.Contains(maxindex)) mIndexs.Add(maxindex);
                    }
                }
                else
                {
                    for (i = Rows - 1; i >= 0; i--)
                    {
                        if (N[i, 0] != N[i, 1])
                        {
                            maxindex = i;
                            if (SolvModeUsed == StaticSloveMode.L1L2)
                            {
                                if (maxindex < Rows / 2) ;
                                else maxindex -= Rows / 2;

                                if (!mIndexs.Contains(maxindex)) mIndexs.Add(maxindex);
                            }
                            else
                            {
                                if (!mIndexs.Contains(maxindex)) mIndexs.Add(maxindex);
                            }
                        }
                    }
                }

                mIndexs.Sort();
                for (i = mIndexs.Count - 1; i >= 0; i--)
                {
                    maxindex = mIndexs[i];
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        // The higher L2 index is passed first so that the L1 index still points at
                        // the same entry.
                        Amlist.RemoveAt(maxindex);
                        QAm = QAm.Submatrix(maxindex + QAm.Rows / 2, maxindex + QAm.Rows / 2);
                        QAm = QAm.Submatrix(maxindex, maxindex);
                    }
                    else
                    {
                        Amlist.RemoveAt(maxindex);
                        QAm = QAm.Submatrix(maxindex, maxindex);
                    }
                }
                if (mIndexs.Count == 0) break;
            }

            // A run that dropped entries without ever passing falls back to the saved full-set
            // pass.
            if (ratio <= Staticline.SolveConfig.MinRatio && nRemoveTimes > 0)
            {
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (i = 0; i < AmlistGood.Count; i++)
                {
                    AmresultInfo am = new AmresultInfo();
                    am.Prn = AmlistGood[i].Prn;
                    am.StartIndex = AmlistGood[i].StartIndex;
                    am.EndIndex = AmlistGood[i].EndIndex;
                    am.StartGpsTime = AmlistGood[i].StartGpsTime.Clone();
                    am.EndGpsTime = AmlistGood[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(am);
                }
                sresult.Ratio = ratiogood;
                int rows = ngood.GetLength(0);
                for (i = 0; i < rows; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < rows / 2) sresult.AmFixedList[i].NCombinCalued = ngood[i, 0];
                        else sresult.AmFixedList[i - rows / 2].N2Calued = ngood[i, 0];
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = ngood[i, 0];
                    }
                }
            }
            else
            {
                // Here Amlist matches N, because a passing search breaks out before anything is
                // dropped.
                sresult = new StaticSloveFixedResult();
                sresult.SolveMode = SolvModeUsed;
                for (i = 0; i < Amlist.Count; i++)
                {
                    AmresultInfo am = new AmresultInfo();
                    am.Prn = Amlist[i].Prn;
                    am.StartIndex = Amlist[i].StartIndex;
                    am.EndIndex = Amlist[i].EndIndex;
                    am.StartGpsTime = Amlist[i].StartGpsTime.Clone();
                    am.EndGpsTime = Amlist[i].EndGpsTime.Clone();
                    sresult.AmFixedList.Add(am);
                }
                sresult.Ratio = ratio;
                int rows = N.GetLength(0);
                for (i = 0; i < rows; i++)
                {
                    if (sresult.SolveMode == StaticSloveMode.L1L2)
                    {
                        if (i < rows / 2) sresult.AmFixedList[i].NCombinCalued = N[i, 0];
                        else sresult.AmFixedList[i - rows / 2].N2Calued = N[i, 0];
                    }
                    else
                    {
                        sresult.AmFixedList[i].NCombinCalued = N[i, 0];
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Replaces clonedParams with a new list holding each Ambiguities entry's Clone() in the
        /// same order, dropping any earlier clonedParams list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloneSourceParams()
        {
            clonedParams = new List<SdAmParm>();
            for (int i = 0; i < Ambiguities.Count; i++)
            {
                clonedParams.Add(Ambiguities[i].Clone());
            }
        }
        
    }
}
