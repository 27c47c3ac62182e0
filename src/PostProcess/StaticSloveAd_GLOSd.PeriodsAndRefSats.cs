/*
 * Decides how a static baseline is solved, cuts its epochs into solve periods, and picks one
 * reference satellite per period for each of three PRN ranges. SelectSolveMode must run first
 * because it sets solveMode. SplitSolvePeriod reads solveMode, fills each epoch's prnForSolve and
 * rebuilds solvePeriods. SelectRefSateAndPreProcess then reads those lists and periods, picks the
 * reference satellites and prunes prnForSolve in place. The remaining helpers restore carrier
 * values from allCI and l2Backup, sort GLONASS PRNs by frequency channel, and combine both
 * stations' antenna heights into one correction.
 */
using GPSData;
using HQC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PostProcess
{
    public partial class StaticSloveAd_GLOSd
    {
        /// <summary>
        /// Decides the solve mode from the configuration, the baseline length and index 5 of both
        /// headers' GPSObsType, stores it in solveMode for SplitSolvePeriod, and copies it to
        /// SolveResultManage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectSolveMode()
        {
            //当设定的解算方法不为L1时，如果基准站或者流动站只有L1，那么改为自动选择解算方式
            if (Staticline.SolveConfig.SloveMode != StaticSloveMode.L1)
            {
                // This rewrites SolveConfig itself rather than a local copy, so a configured L2 or
                // Lc mode stays Auto for any later call.
                if (Staticline.RefObsfile.OFileHeader.GPSObsType[5] == 0 ||
                    Staticline.MovObsfile.OFileHeader.GPSObsType[5] == 0)
                {
                    Staticline.SolveConfig.SloveMode = StaticSloveMode.Auto;
                }
            }

            //自动选择解算模式
            if (Staticline.SolveConfig.SloveMode == StaticSloveMode.Auto)
            {
                // In Auto mode, a baseline shorter than LcModeDistance always gets L1. A longer
                // one gets Lc only when neither header has a zero at index 5.
                if (Staticline.LineLength < Staticline.SolveConfig.LcModeDistance)
                {
                    solveMode = StaticSloveMode.L1;
                }
                else
                {
                    if (Staticline.RefObsfile.OFileHeader.GPSObsType[5] == 0 ||
                    Staticline.MovObsfile.OFileHeader.GPSObsType[5] == 0)
                    {
                        solveMode = StaticSloveMode.L1;
                    }
                    else
                    {
                        solveMode = StaticSloveMode.Lc;
                    }

                }
            }
            else
            {
                solveMode = Staticline.SolveConfig.SloveMode;
            }

            // The result manager records the mode actually used, which can differ from the
            // configured one.
            Staticline.SolveResultManage.SolveMode = solveMode;
        }


        /// <summary>
        /// 还原载波观测值
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestoreObsValues()
        {
            // allCI and observations must match one to one; on a count mismatch nothing is
            // restored and the carrier values stay as they are.
            if (allCI.Count != observations.Count)
            {
                return;
            }

            for (int i = 0; i < allCI.Count; i++)
            {
                // The row length of allCI[i] drives both copies, so l2Backup[i], L1 and L2 must
                // each hold at least that many entries.
                for (int j = 0; j < allCI[i].Length; j++)
                {
                    observations[i].L1[j] = allCI[i][j];
                    observations[i].L2[j] = l2Backup[i][j];
                }
            }
        }
        /// <summary>
        /// 分离解算历元，是静态解算的第一步,同时选出每个历元参与解算的卫星,
        /// 如果没有满足条件的解算时段，那么不进行静态解算
        /// </summary>
        /// <returns>是否可以解算</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SplitSolvePeriod()
        {
            int i = 0, j = 0;

            // Rebuilds solvePeriods from scratch on each call. observations[0] is read without a
            // check, so the observation list must not be empty.
            solvePeriods = new List<StaticSolvePeriod>();
            //获得基线起始时间，
            GPStime StartTime = observations[0].EpochTime.Clone();
            int epochNumInPeriod = 0;
            int StartIndex = 0;

            #region 分离历元时候加入其他部分
            /************ 1、分离历元时候根据解算模式和截止高度角选出卫星集，同时剔除在基准站和流动站中
            /// 对应历元失锁或被删除的卫星 **************/
            for (i = 0; i < observations.Count; i++)
            {
                //2、根据不同的码型计算方式和高度角截至角来选择待解算卫星
                if (solveMode == StaticSloveMode.L1)
                {
                    // Each epoch gets a fresh copy of its above-cutoff list, so the removals below
                    // leave the source lists untouched.
                    observations[i].prnForSolve = new List<int>(observations[i].prnForL1AboveCutAngle);

                }
                else if (solveMode == StaticSloveMode.L2)
                {
                    observations[i].prnForSolve = new List<int>(observations[i].prnForL2AboveCutAngle);
                }
                else
                {
                    // Every mode other than L1 and L2, including Lc, draws from the list of PRNs
                    // above the cutoff angle on both frequencies.
                    observations[i].prnForSolve = new List<int>(observations[i].prnForL1L2AboveCutAngle);
                }
                //3、剔除不满足条件的卫星
                for (j = observations[i].prnForSolve.Count - 1; j >= 0; j--)
                {
                    // The loop runs from the end, so RemoveAt never shifts an entry that has not
                    // been checked yet. A PRN is dropped when isPrnDeleted returns 0 for the
                    // baseline's own track list, the base's list or the rover's list at this
                    // epoch.
                    int prn = observations[i].prnForSolve[j];
                    //3、选星时候检查同一时间该卫星的数据是否完好
                    if (this.Staticline.SatetrackList.isPrnDeleted(prn, observations[i].EpochTime) == 0)
                    {
                        observations[i].prnForSolve.RemoveAt(j);
                        continue;
                    }
                    if (Staticline.RefObsfile.SatetrackList.isPrnDeleted(prn, observations[i].EpochTime) == 0)
                    {
                        observations[i].prnForSolve.RemoveAt(j);
                        continue;
                    }
                    if (Staticline.MovObsfile.SatetrackList.isPrnDeleted(prn, observations[i].EpochTime) == 0)
                    {
                        observations[i].prnForSolve.RemoveAt(j);
                        continue;
                    }
                }
                //4、删除短时间内出现的卫星
                for (j = observations[i].prnForSolve.Count - 1; j >= 0; j--)
                {
                    int prn = observations[i].prnForSolve[j];
                    // PRNs in excludedPrns are removed from every epoch, whatever their track
                    // state.
                    if (excludedPrns.Contains(prn))
                    {
                        observations[i].prnForSolve.RemoveAt(j);
                    }
                }

                // A period closes at the first epoch where both tests pass: the time since
                // StartTime is at least PeriodTime, and the epoch count with this epoch included
                // is at least MinSloveEpoch. For example, with MinSloveEpoch 10, a period that
                // already spans PeriodTime after 6 epochs keeps growing until its 10th epoch. Only
                // then does it close.
                if (observations[i].EpochTime - StartTime >= Staticline.SolveConfig.PeriodTime
                    && epochNumInPeriod + 1 >= Staticline.SolveConfig.MinSloveEpoch)
                {
                    StaticSolvePeriod period = new StaticSolvePeriod();
                    period.StartTime = StartTime.Clone();
                    period.StartIndex = StartIndex;
                    period.EndTime = observations[i].EpochTime.Clone();
                    period.EndIndex = i;
                    // epochNumInPeriod counts the epochs before this one, so the +1 adds the
                    // closing epoch. StartIndex through EndIndex then covers exactly EpochNum
                    // epochs.
                    period.EpochNum = epochNumInPeriod + 1;
                    solvePeriods.Add(period);

                    // The next period starts on the following epoch. On the final epoch there is
                    // no following epoch, and the count reset to 0 leaves no tail period.
                    if (i != observations.Count - 1)
                    {
                        StartTime = observations[i + 1].EpochTime.Clone();
                        StartIndex = i + 1;
                    }
                    epochNumInPeriod = 0;
                    continue;
                }
                // The epoch that closes a period skips this increment through the continue above,
                // so the next period's count starts from its own first epoch.
                epochNumInPeriod++;

            }


            // The leftover tail needs MinSloveEpoch epochs when no period has closed, but five
            // times that once any has. For example, with MinSloveEpoch 20, a 60-epoch tail becomes
            // a period only when it is the whole session.
            double i_max = Staticline.SolveConfig.MinSloveEpoch;

            if (solvePeriods.Count > 0)
            {
                i_max = Staticline.SolveConfig.MinSloveEpoch * 5;
            }
            // A tail that falls short joins no period, although its epochs still keep the filtered
            // prnForSolve lists built above.
            if (epochNumInPeriod >= i_max)      //历元最后如果小于设定最小历元，直接不做处理
            {
                StaticSolvePeriod period = new StaticSolvePeriod();
                period.StartTime = StartTime.Clone();
                period.StartIndex = StartIndex;
                period.EndTime = observations[observations.Count - 1].EpochTime.Clone();
                period.EndIndex = observations.Count - 1;
                period.EpochNum = epochNumInPeriod;
                solvePeriods.Add(period);
            }
            #endregion

            // With no period, the static solve does not go on.
            if (solvePeriods.Count < 1)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 对于多段解算情况下，分别为GPS、GLONASS和BD选择基准卫星
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectRefSateAndPreProcess()
        {

            int i = 0, j = 0;
            int a = 0;
            // Each period is handled alone. PRNs below 35, between 35 and 67, and above 67 each
            // get their own reference satellite, and the epoch lists are pruned around it. The
            // result is true when at least one period has any reference at all.
            for (int k = 0; k < solvePeriods.Count; k++)//对解算历元进行分段
            {
                List<int> prn_multiSys_GNSS = new List<int>();
                List<int> epochNum_multiSys_GNSS = new List<int>();
                List<double> sateElv_multiSys_GNSS = new List<double>();

                List<int> prn_GLO = new List<int>();
                List<int> epochNum_GLO = new List<int>();
                List<double> sateElv_GLO = new List<double>();

                List<int> prn_BD = new List<int>();
                List<int> epochNum_BD = new List<int>();
                List<double> sateElv_BD = new List<double>();
                #region 获取满足卫星编号和满足条件的卫星数
                for (i = solvePeriods[k].StartIndex; i <= solvePeriods[k].EndIndex; i++)
                {
                    for (j = 0; j < observations[i].prnForSolve.Count; j++)
                    {
                        int prn = observations[i].prnForSolve[j];
                        // The three groups are exclusive ranges, so PRN 35 and PRN 67 fall in none
                        // of them. They are neither counted nor ever removed by the per-group
                        // pruning below.
                        if (prn < 35)
                        {
                            a = prn_multiSys_GNSS.IndexOf(prn);
                            if (a == -1)//第一次添加
                            {
                                prn_multiSys_GNSS.Add(prn);
                                epochNum_multiSys_GNSS.Add(1);
                                // Parallel lists keyed by first-seen order hold, for each PRN, its
                                // epoch count and the sum of the mean of its AEle and BEle
                                // elevations. Dividing the sum by the count later gives the
                                // average elevation.
                                sateElv_multiSys_GNSS.Add((observations[i].AEle[prn] + observations[i].BEle[prn]) / 2);
                            }
                            else
                            {
                                epochNum_multiSys_GNSS[a]++;
                                sateElv_multiSys_GNSS[a] += (observations[i].AEle[prn] + observations[i].BEle[prn]) / 2;
                            }
                        }
                        else if (prn > 35 && prn < 67)
                        {
                            a = prn_GLO.IndexOf(prn);
                            if (a == -1)//第一次添加
                            {
                                prn_GLO.Add(prn);
                                epochNum_GLO.Add(1);
                                sateElv_GLO.Add((observations[i].AEle[prn] + observations[i].BEle[prn]) / 2);
                            }
                            else
                            {
                                epochNum_GLO[a]++;
                                sateElv_GLO[a] += (observations[i].AEle[prn] + observations[i].BEle[prn]) / 2;
                            }
                        }
                        else if (prn > 67)
                        {
                            a = prn_BD.IndexOf(prn);
                            if (a == -1)//第一次添加
                            {
                                prn_BD.Add(prn);
                                epochNum_BD.Add(1);
                                sateElv_BD.Add((observations[i].AEle[prn] + observations[i].BEle[prn]) / 2);
                            }
                            else
                            {
                                epochNum_BD[a]++;
                                sateElv_BD[a] += (observations[i].AEle[prn] + observations[i].BEle[prn]) / 2;
                            }
                        }
                    }
                }
                #endregion

                #region 在同步观测中选择合适的基准卫星
                List<int> num_bd = new List<int>();
                int refPrn = -1;
                // refnum starts at MinSloveEpoch and refsateele at 0. A candidate must reach
                // MinSloveEpoch epochs, and at an equal count it must have a positive average
                // elevation.
                int refnum = Staticline.SolveConfig.MinSloveEpoch;
                double refsateele = 0.0;

                for (a = 0; a < prn_multiSys_GNSS.Count; a++)
                {
                    if (epochNum_multiSys_GNSS[a] < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        num_bd.Add(prn_multiSys_GNSS[a]);
                    }

                    // The most epochs wins; on an equal count, the higher average elevation wins.
                    // For example, counts 120, 120 and 80 with averages 40 and 55 for the first
                    // two pick the second PRN.
                    if (epochNum_multiSys_GNSS[a] > refnum)
                    {
                        refPrn = prn_multiSys_GNSS[a];
                        refnum = epochNum_multiSys_GNSS[a];
                        refsateele = sateElv_multiSys_GNSS[a] / epochNum_multiSys_GNSS[a];
                    }
                    else if (epochNum_multiSys_GNSS[a] == refnum)
                    {
                        if (sateElv_multiSys_GNSS[a] / epochNum_multiSys_GNSS[a] > refsateele)
                        {
                            refPrn = prn_multiSys_GNSS[a];
                            refsateele = sateElv_multiSys_GNSS[a] / epochNum_multiSys_GNSS[a];
                        }
                    }
                }


                // A configured RefSate other than -1 is used only if it was seen in this period
                // and reached MinSloveEpoch epochs; otherwise the automatic pick stands.
                if (Staticline.SolveConfig.RefSate == -1)
                {
                    solvePeriods[k].RefSate = refPrn;//选择历元数最多、平均高度角最大的卫星作为基准卫星
                }
                else
                {
                    if (prn_multiSys_GNSS.Contains(Staticline.SolveConfig.RefSate) && !num_bd.Contains(Staticline.SolveConfig.RefSate))
                    {
                        solvePeriods[k].RefSate = Staticline.SolveConfig.RefSate;
                    }
                    else
                    {
                        solvePeriods[k].RefSate = refPrn;
                    }
                }
                #endregion

                #region 剔除此段所有历元非基准卫星

                for (i = solvePeriods[k].StartIndex; i <= solvePeriods[k].EndIndex; i++)
                {
                    // An epoch without the reference loses all of its PRNs below 35. When RefSate
                    // is -1, Contains never matches, so this group is emptied in every epoch of
                    // the period.
                    if (!observations[i].prnForSolve.Contains(solvePeriods[k].RefSate))
                    {
                        for (j = observations[i].prnForSolve.Count - 1; j >= 0; j--)
                        {
                            if (observations[i].prnForSolve[j] < 35)
                            {
                                observations[i].prnForSolve.RemoveAt(j);
                            }
                        }
                    }

                    // PRNs seen in fewer than MinSloveEpoch epochs of this period are removed from
                    // every epoch in it.
                    for (j = 0; j < num_bd.Count; j++)
                    {
                        int prn = num_bd[j];
                        if (observations[i].prnForSolve.Contains(prn))       //删除只在很少历元参与解算的卫星
                        {
                            observations[i].prnForSolve.Remove(prn);
                        }
                    }
                }
                #endregion

                // Only the copy is sorted, because prn_GLO must stay index-aligned with
                // epochNum_GLO and sateElv_GLO for the IndexOf lookups.
                List<int> prn_Glo_nou = new List<int>(prn_GLO);
                int numold = 0;
                SortPrnByChannel(prn_Glo_nou);
                num_bd = new List<int>();
                refPrn = -1;
                int startIndex = solvePeriods[k].StartIndex;
                int endIndex = solvePeriods[k].EndIndex;
                double totalTime = observations[endIndex].EpochTime - observations[startIndex].EpochTime;
                // The threshold is about two thirds of the epochs the period could hold at
                // SloveEpochGap spacing. For example, a period of 3600 with a gap of 30 gives 3600
                // / 45 = 80.
                refnum = (int)(totalTime / (1.5 * Staticline.SolveConfig.SloveEpochGap));
                for (i = 0; i < prn_GLO.Count; i++)
                {
                    if (epochNum_GLO[i] > numold)
                    {
                        numold = epochNum_GLO[i];
                    }
                }
                if (numold < refnum)
                {
                    // When even the best-tracked GLONASS PRN falls below that figure, the
                    // threshold drops to two thirds of its count. For example, a best count of 60
                    // gives 40.
                    refnum = (int)(numold / 1.5);
                }
                // The reference must itself survive the MinSloveEpoch rejection below.
                if (refnum < Staticline.SolveConfig.MinSloveEpoch)
                {
                    refnum = Staticline.SolveConfig.MinSloveEpoch;
                }
                refsateele = 0.0;
                // The search starts at the middle of the channel-sorted list and moves outward one
                // step per side, taking the first PRN that reaches refnum. An empty list is even,
                // so the loop does not run and refPrn stays -1.
                if (prn_Glo_nou.Count % 2 == 0)//此历元段Glonass卫星数为偶数
                {
                    j = prn_Glo_nou.Count / 2;
                    int a1;
                    int a2;
                    for (i = 0; i < prn_Glo_nou.Count / 2; i++)
                    {
                        a1 = prn_GLO.IndexOf(prn_Glo_nou[j + i]);
                        a2 = prn_GLO.IndexOf(prn_Glo_nou[j - 1 - i]);

                        if (epochNum_GLO[a1] >= refnum && epochNum_GLO[a2] >= refnum)//历元数都大于refnum
                        {
                            // When both neighbours reach refnum, the higher average elevation
                            // wins. An exact tie goes to the lower-channel side, j-1-i.
                            refPrn = sateElv_GLO[a1] / epochNum_GLO[a1] > sateElv_GLO[a2] / epochNum_GLO[a2] ? prn_Glo_nou[j + i] : prn_Glo_nou[j - i - 1];
                            break;
                        }
                        else if (epochNum_GLO[a1] >= refnum)
                        {
                            refPrn = prn_Glo_nou[j + i];
                            break;
                        }
                        else if (epochNum_GLO[a2] >= refnum)
                        {
                            refPrn = prn_Glo_nou[j - i - 1];
                            break;
                        }
                    }
                }
                else
                {
                    // With an odd count, the single middle PRN is tried first. For example, with 5
                    // PRNs the order is index 2, then 1 and 3, then 0 and 4.
                    j = prn_Glo_nou.Count / 2;
                    if (epochNum_GLO[prn_GLO.IndexOf(prn_Glo_nou[j])] >= refnum)
                    {
                        refPrn = prn_Glo_nou[j];
                    }
                    else
                    {
                        int a1;
                        int a2;
                        for (i = 1; i <= j; i++)
                        {
                            a1 = prn_GLO.IndexOf(prn_Glo_nou[j - i]);
                            a2 = prn_GLO.IndexOf(prn_Glo_nou[j + i]);

                            if (epochNum_GLO[a1] >= refnum && epochNum_GLO[a2] >= refnum)//历元数都大于refnum
                            {
                                // Here an exact elevation tie goes to the higher-channel side,
                                // j+i.
                                refPrn = sateElv_GLO[a1] / epochNum_GLO[a1] > sateElv_GLO[a2] / epochNum_GLO[a2] ? prn_Glo_nou[j - i] : prn_Glo_nou[j + i];
                                break;
                            }
                            else if (epochNum_GLO[a1] >= refnum)
                            {
                                refPrn = prn_Glo_nou[j - i];
                                break;
                            }
                            else if (epochNum_GLO[a2] >= refnum)
                            {
                                refPrn = prn_Glo_nou[j + i];
                                break;
                            }
                        }
                    }
                }

                // Rejection uses MinSloveEpoch alone, not the larger refnum. A PRN can therefore
                // survive here and still not qualify as the reference.
                for (i = 0; i < prn_GLO.Count; i++)
                {
                    int num = epochNum_GLO[i];
                    if (num < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        num_bd.Add(prn_GLO[i]);
                    }
                }



                solvePeriods[k].RefSateGlo = refPrn;
                // 在GLONASS同步观测中删除此历元段所有历元非基准卫星
                for (i = solvePeriods[k].StartIndex; i <= solvePeriods[k].EndIndex; i++)
                {
                    // Epochs lacking the GLONASS reference lose every PRN between 35 and 67. When
                    // no reference was found, the whole group is removed from the period.
                    if (!observations[i].prnForSolve.Contains(solvePeriods[k].RefSateGlo))
                    {
                        for (j = observations[i].prnForSolve.Count - 1; j >= 0; j--)
                        {
                            if (observations[i].prnForSolve[j] > 35 && observations[i].prnForSolve[j] < 67)
                            {
                                observations[i].prnForSolve.RemoveAt(j);
                            }
                        }
                    }

                    for (j = 0; j < num_bd.Count; j++)
                    {
                        int prn = num_bd[j];
                        if (observations[i].prnForSolve.Contains(prn))       //删除只在很少历元参与解算的Glonass卫星
                        {
                            observations[i].prnForSolve.Remove(prn);
                        }
                    }
                }
                #region 在BD同步观测中选择合适的基准卫星

                num_bd = new List<int>();
                refPrn = -1;
                // The PRN range above 67 uses the same count-then-elevation rule as the first
                // group, with MinSloveEpoch as the starting threshold.
                refnum = Staticline.SolveConfig.MinSloveEpoch;
                refsateele = 0.0;

                for (a = 0; a < prn_BD.Count; a++)
                {
                    if (epochNum_BD[a] < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        num_bd.Add(prn_BD[a]);
                    }

                    if (epochNum_BD[a] > refnum)
                    {
                        refPrn = prn_BD[a];
                        refnum = epochNum_BD[a];
                        refsateele = sateElv_BD[a] / epochNum_BD[a];
                    }
                    else if (epochNum_BD[a] == refnum)
                    {
                        if (sateElv_BD[a] / epochNum_BD[a] > refsateele)
                        {
                            refPrn = prn_BD[a];
                            refsateele = sateElv_BD[a] / epochNum_BD[a];
                        }
                    }
                }
                // Unlike the first group, this range has no configured override.
                solvePeriods[k].RefSateCmp = refPrn;


                // 在BD同步观测中删除此历元段所有历元非基准卫星
                for (i = solvePeriods[k].StartIndex; i <= solvePeriods[k].EndIndex; i++)
                {
                    // Epochs without this reference lose every PRN above 67, and so does the whole
                    // period when refPrn is -1.
                    if (!observations[i].prnForSolve.Contains(solvePeriods[k].RefSateCmp))
                    {
                        for (j = observations[i].prnForSolve.Count - 1; j >= 0; j--)
                        {
                            if (observations[i].prnForSolve[j] > 67)
                            {
                                observations[i].prnForSolve.RemoveAt(j);
                            }
                        }
                    }

                    for (j = 0; j < num_bd.Count; j++)
                    {
                        int prn = num_bd[j];
                        if (observations[i].prnForSolve.Contains(prn))       //删除只在很少历元参与解算的BD卫星
                        {
                            observations[i].prnForSolve.Remove(prn);
                        }
                    }
                }
                #endregion
            }
            //若所有时段三种系统都没有基准卫星，则结束解算
            bool canSlove = false;
            // Solving stops only when every period lacks a reference in all three groups.
            for (i = 0; i < solvePeriods.Count; i++)
            {
                if (solvePeriods[i].RefSate != -1 || solvePeriods[i].RefSateGlo != -1 || solvePeriods[i].RefSateCmp != -1)
                {
                    canSlove = true;
                    break;
                }
            }
            return canSlove;
        }

        //对Glonass卫星根据频道号从小到大排序
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SortPrnByChannel(List<int> prn)
        {
            // Looks up each PRN's channel by matching PRN minus 35 against the GLONASS ephemeris
            // list, then bubble-sorts the channels in ascending order. The PRN list is swapped in
            // step and reordered in place.
            int m = prn.Count;
            short[] ch = new short[m];
            int i, j;
            for (i = 0; i < m; i++)
            {
                for (j = 0; j < GPSData.GloSatellite.EphemerisLists.Count; j++)
                {
                    if (GPSData.GloSatellite.EphemerisLists[j].prn == (prn[i] - 35))
                    {
                        // A PRN with no matching ephemeris keeps the default channel 0 and sorts
                        // with any real channel-0 satellites.
                        ch[i] = (short)GPSData.GloSatellite.EphemerisLists[j].channel;
                        break;
                    }
                }
            }

            short t;
            int prn1;
            for (i = 0; i < m - 1; i++)
            {
                for (j = 0; j < m - 1 - i; j++)
                {
                    // The strict comparison never swaps equal channels, so PRNs sharing a channel
                    // keep their incoming order.
                    if (ch[j] > ch[j + 1])
                    {
                        t = ch[j];
                        ch[j] = ch[j + 1];
                        ch[j + 1] = t;
                        prn1 = prn[j];
                        prn[j] = prn[j + 1];
                        prn[j + 1] = prn1;
                    }

                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private double ComputeAntennaCorrection(double A, double b, double c, double B1, double B2, double B3)
        {
            double h1 = 0.0;
            double h2 = 0.0;
            double bi1 = 0.0;
            double bi2 = 0.0;
            // Base antenna heights for the two frequencies are trueAntiHeight plus each B_N
            // entry's biasU. The bias is applied only when antenna data exists and AntHType is not
            // 4; otherwise both heights equal trueAntiHeight.
            GPSData.ObsFileHeader rheader = Staticline.RefObsfile.OFileHeader;
            if (rheader.ant.isHaveAntaData && rheader.AntHType != 4)    //AntHType為4代表此觀測是經過cmdalign處理的，已經改了天線高
            {
                bi1 = rheader.ant.B_N[0].biasU;
                if (rheader.ant.B_N.Length > 1)
                {
                    bi2 = rheader.ant.B_N[1].biasU;
                }
                else
                {
                    // With a single B_N entry, its bias is reused for the second frequency.
                    bi2 = bi1;
                }
            }

            h1 = rheader.trueAntiHeight + bi1;
            h2 = rheader.trueAntiHeight + bi2;


            double x1_h = 0.0;
            double x2_h = 0.0;
            double x1_n = 0.0;
            double x2_n = 0.0;

            GPSData.ObsFileHeader mheader = Staticline.MovObsfile.OFileHeader;
            if (mheader.ant.isHaveAntaData && mheader.AntHType != 4)
            {
                x1_h = mheader.ant.B_N[0].biasU;
                if (mheader.ant.B_N.Length > 1)
                {
                    x2_h = mheader.ant.B_N[1].biasU;
                }
                else
                {
                    x2_h = x1_h;
                }
            }

            x1_n = mheader.trueAntiHeight + x1_h;
            x2_n = mheader.trueAntiHeight + x2_h;


            // B2 and B3 go to Math.Sin, so they are read as radians. Each m is the rover height
            // term minus the base height term for one frequency.
            double m1 = x1_n * Math.Sin(B3) - h1 * Math.Sin(B2);
            double m2 = x2_n * Math.Sin(B3) - h2 * Math.Sin(B2);
            double K1 = c * B1 / (A * B1 + b * c);
            // Multiplied out, this is (A*B1*m1 + b*c*m2) / (A*B1 + b*c), a weighted mean of m1 and
            // m2. For example, A*B1 = b*c gives their plain average. A zero c, B1 or denominator
            // makes the double result infinite or NaN rather than throwing.
            double u1 = (A / c * m1 + b / B1 * m2) * K1;
            return u1;
        }
    }
}
