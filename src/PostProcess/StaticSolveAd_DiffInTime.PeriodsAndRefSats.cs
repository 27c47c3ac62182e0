/*
 * Prepares a static baseline solve in stages that share solveMode, obsEpochs and solvePeriods, so
 * they must run in order. SelectSolveMode fixes the mode from the config, the line length and both
 * observation headers. SplitSolvePeriod rebuilds each epoch's prnForSolve from the list that
 * matches that mode, drops deleted or excluded PRNs, and cuts the epochs into StaticSolvePeriods.
 * SelectRefSateAndPreProcess then picks a reference PRN for each period in three PRN ranges and
 * prunes prnForSolve to match. RestoreObsValues copies saved L1/L2 values back into the epochs,
 * and ComputeHeightCorrection blends two antenna-height projection differences by coefficient
 * weights.
 */
namespace PostProcess
{
    using GPSData;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    public partial class StaticSolveAd_DiffInTime
    {
        /// <summary>
        /// Settles solveMode and copies it to SolveResultManage.SolveMode. Any configured mode
        /// other than L1 is overwritten in SolveConfig itself with Auto when either header's
        /// GPSObsType[5] is '\0', so that write-back outlasts this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SelectSolveMode()
        {
            if (this.Staticline.SolveConfig.SloveMode != StaticSloveMode.L1)
            {
                if (this.Staticline.RefObsfile.OFileHeader.GPSObsType[5] == '\0')
                {
                    this.Staticline.SolveConfig.SloveMode = StaticSloveMode.Auto;
                }
                else if (this.Staticline.MovObsfile.OFileHeader.GPSObsType[5] == '\0')
                {
                    this.Staticline.SolveConfig.SloveMode = StaticSloveMode.Auto;
                }
            }
            // Auto picks L1 when LineLength is below LcModeDistance or either header has '\0' at
            // GPSObsType[5], and Lc otherwise. Example: a configured L2 with '\0' in the reference
            // header becomes Auto above, then L1 here. With LcModeDistance 10000 and LineLength
            // 8000, the result is L1 even when both headers carry the entry.
            if (this.Staticline.SolveConfig.SloveMode == StaticSloveMode.Auto)
            {
                if (this.Staticline.LineLength < this.Staticline.SolveConfig.LcModeDistance)
                {
                    this.solveMode = StaticSloveMode.L1;
                }
                else if (this.Staticline.RefObsfile.OFileHeader.GPSObsType[5] == '\0')
                {
                    this.solveMode = StaticSloveMode.L1;
                }
                else if (this.Staticline.MovObsfile.OFileHeader.GPSObsType[5] == '\0')
                {
                    this.solveMode = StaticSloveMode.L1;
                }
                else
                {
                    this.solveMode = StaticSloveMode.Lc;
                }
            }
            else
            {
                // An explicit mode passes through unchanged, including L1, which the first block
                // never rewrites.
                this.solveMode = this.Staticline.SolveConfig.SloveMode;
            }
            this.Staticline.SolveResultManage.SolveMode = this.solveMode;
        }

        /// <summary>
        /// Writes the saved per-epoch values in l1Observations and l2Observations back into each
        /// epoch's existing L1 and L2 arrays, element by element. It does nothing unless there is
        /// one saved entry per epoch. The inner bound is l1Observations[i].Length, so
        /// l2Observations[i] and both epoch arrays must be at least that long.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RestoreObsValues()
        {
            if (this.l1Observations.Count == this.obsEpochs.Count)
            {
                for (int i = 0; i < this.l1Observations.Count; i++)
                {
                    for (int j = 0; j < this.l1Observations[i].Length; j++)
                    {
                        this.obsEpochs[i].L1[j] = this.l1Observations[i][j];
                        this.obsEpochs[i].L2[j] = this.l2Observations[i][j];
                    }
                }
            }
        }

        /// <summary>
        /// Builds solvePeriods from obsEpochs and returns true when at least one period exists. It
        /// needs solveMode already set and obsEpochs non-empty, because it reads obsEpochs[0]. Each
        /// epoch's prnForSolve is replaced by a fresh copy, so earlier pruning is discarded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SplitSolvePeriod()
        {
            int index = 0;
            int k = 0;
            int prn = 0;
            this.solvePeriods = new List<StaticSolvePeriod>();
            // clone is the start time of the open period and startIndex its first epoch. epochNum
            // counts that period's epochs before the current one.
            GPStime clone = this.obsEpochs[0].EpochTime.Clone();
            int epochNum = 0;
            int startIndex = 0;
            for (index = 0; index < this.obsEpochs.Count; index++)
            {
                if (this.solveMode == StaticSloveMode.L1)
                {
                    this.obsEpochs[index].prnForSolve = new List<int>(this.obsEpochs[index].prnForL1AboveCutAngle);
                }
                else if (this.solveMode == StaticSloveMode.L2)
                {
                    this.obsEpochs[index].prnForSolve = new List<int>(this.obsEpochs[index].prnForL2AboveCutAngle);
                }
                else
                {
                    // Every mode other than L1 and L2, Lc included, uses the list of PRNs with
                    // both frequencies above the cut angle.
                    this.obsEpochs[index].prnForSolve = new List<int>(this.obsEpochs[index].prnForL1L2AboveCutAngle);
                }
                // The loop walks backwards so that RemoveAt never shifts entries not yet visited.
                // A PRN is dropped when isPrnDeleted returns 0 for the baseline's own track list,
                // the reference file's or the moving file's at this epoch time.
                for (k = this.obsEpochs[index].prnForSolve.Count - 1; k >= 0; k--)
                {
                    prn = this.obsEpochs[index].prnForSolve[k];
                    if (this.Staticline.SatetrackList.isPrnDeleted(prn, this.obsEpochs[index].EpochTime) == 0)
                    {
                        this.obsEpochs[index].prnForSolve.RemoveAt(k);
                    }
                    else if (this.Staticline.RefObsfile.SatetrackList.isPrnDeleted(prn, this.obsEpochs[index].EpochTime) == 0)
                    {
                        this.obsEpochs[index].prnForSolve.RemoveAt(k);
                    }
                    else if (this.Staticline.MovObsfile.SatetrackList.isPrnDeleted(prn, this.obsEpochs[index].EpochTime) == 0)
                    {
                        this.obsEpochs[index].prnForSolve.RemoveAt(k);
                    }
                }
                for (k = this.obsEpochs[index].prnForSolve.Count - 1; k >= 0; k--)
                {
                    prn = this.obsEpochs[index].prnForSolve[k];
                    // excludedPrns are removed from every epoch, whatever its time.
                    if (this.excludedPrns.Contains(prn))
                    {
                        this.obsEpochs[index].prnForSolve.RemoveAt(k);
                    }
                }
                // A period closes at the current epoch once its span from clone reaches PeriodTime
                // and it would hold at least MinSloveEpoch epochs, counting this one. Example:
                // PeriodTime 3600, epochs 30 apart starting at 0, MinSloveEpoch 20. Epoch 120 at
                // time 3600 closes period 0..120 with EpochNum 121, and the next period opens at
                // index 121.
                if ((this.obsEpochs[index].EpochTime - clone >= this.Staticline.SolveConfig.PeriodTime) && ((epochNum + 1) >= this.Staticline.SolveConfig.MinSloveEpoch))
                {
                    StaticSolvePeriod item = new StaticSolvePeriod {
                        StartTime = clone.Clone(),
                        StartIndex = startIndex,
                        EndTime = this.obsEpochs[index].EpochTime.Clone(),
                        EndIndex = index,
                        EpochNum = epochNum + 1
                    };
                    this.solvePeriods.Add(item);
                    // On the last epoch, no new period is opened. epochNum is reset to 0, so the
                    // tail check after the loop adds nothing.
                    if (index != (this.obsEpochs.Count - 1))
                    {
                        clone = this.obsEpochs[index + 1].EpochTime.Clone();
                        startIndex = index + 1;
                    }
                    epochNum = 0;
                    // continue skips epochNum++, so the closing epoch is not counted toward the
                    // next period.
                    continue;
                }
                epochNum++;
            }
            // A trailing open period is kept only when it is long enough. That means MinSloveEpoch
            // epochs when nothing closed, or five times that after a closed period, so a short
            // tail is dropped. Example: MinSloveEpoch 20 and one period closed; a 60-epoch tail
            // needs 100 and is discarded. epochNum here counts every tail epoch, the last one
            // included.
            double minSloveEpoch = this.Staticline.SolveConfig.MinSloveEpoch;
            if (this.solvePeriods.Count > 0)
            {
                minSloveEpoch *= 5.0;
            }
            if (epochNum >= minSloveEpoch)
            {
                StaticSolvePeriod period2 = new StaticSolvePeriod {
                    StartTime = clone.Clone(),
                    StartIndex = startIndex,
                    EndTime = this.obsEpochs[this.obsEpochs.Count - 1].EpochTime.Clone(),
                    EndIndex = this.obsEpochs.Count - 1,
                    EpochNum = epochNum
                };
                this.solvePeriods.Add(period2);
            }
            return (this.solvePeriods.Count >= 1);
        }

        /// <summary>
        /// For each period, tallies per PRN how many of its epochs list it in prnForSolve and the
        /// sum of the mean of AEle and BEle. PRNs are split into three groups by value; the method
        /// then picks RefSate, RefSateGlo and RefSateCmp and prunes prnForSolve in place. It must
        /// follow SplitSolvePeriod. It returns true when any period got a reference other than -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SelectRefSateAndPreProcess()
        {
            int index = 0;
            int prnIdx = 0;
            int k = 0;
            for (int i = 0; i < this.solvePeriods.Count; i++)
            {
                List<int> gpsPrns = new List<int>();
                List<int> gpsCounts = new List<int>();
                List<double> gpsEleSums = new List<double>();
                List<int> gloPrns = new List<int>();
                List<int> gloCounts = new List<int>();
                List<double> gloEleSums = new List<double>();
                List<int> cmpPrns = new List<int>();
                List<int> cmpCounts = new List<int>();
                List<double> cmpEleSums = new List<double>();
                index = this.solvePeriods[i].StartIndex;
                while (index <= this.solvePeriods[i].EndIndex)
                {
                    prnIdx = 0;
                    while (prnIdx < this.obsEpochs[index].prnForSolve.Count)
                    {
                        int prn = this.obsEpochs[index].prnForSolve[prnIdx];
                        int pos;
                        // PRNs below 0x23 go to the gps lists, those strictly between 0x23 and
                        // 0x43 to glo, and those above 0x43 to cmp. A PRN equal to 0x23 or 0x43 is
                        // counted in no group.
                        if (prn < 0x23)
                        {
                            pos = gpsPrns.IndexOf(prn);
                            if (pos == -1)
                            {
                                gpsPrns.Add(prn);
                                gpsCounts.Add(1);
                                // The three lists in each group stay parallel by position.
                                // Dividing a sum by its count later gives the PRN's mean elevation
                                // over the period.
                                gpsEleSums.Add((this.obsEpochs[index].AEle[prn] + this.obsEpochs[index].BEle[prn]) / 2.0);
                            }
                            else
                            {
                                gpsCounts[pos]++;
                                gpsEleSums[pos] += (this.obsEpochs[index].AEle[prn] + this.obsEpochs[index].BEle[prn]) / 2.0;
                            }
                        }
                        else if ((prn > 0x23) && (prn < 0x43))
                        {
                            pos = gloPrns.IndexOf(prn);
                            if (pos == -1)
                            {
                                gloPrns.Add(prn);
                                gloCounts.Add(1);
                                gloEleSums.Add((this.obsEpochs[index].AEle[prn] + this.obsEpochs[index].BEle[prn]) / 2.0);
                            }
                            else
                            {
                                gloCounts[pos]++;
                                gloEleSums[pos] += (this.obsEpochs[index].AEle[prn] + this.obsEpochs[index].BEle[prn]) / 2.0;
                            }
                        }
                        else if (prn > 0x43)
                        {
                            pos = cmpPrns.IndexOf(prn);
                            if (pos == -1)
                            {
                                cmpPrns.Add(prn);
                                cmpCounts.Add(1);
                                cmpEleSums.Add((this.obsEpochs[index].AEle[prn] + this.obsEpochs[index].BEle[prn]) / 2.0);
                            }
                            else
                            {
                                cmpCounts[pos]++;
                                cmpEleSums[pos] += (this.obsEpochs[index].AEle[prn] + this.obsEpochs[index].BEle[prn]) / 2.0;
                            }
                        }
                        prnIdx++;
                    }
                    index++;
                }
                List<int> rejectedPrns = new List<int>();
                int refPrn = -1;
                // Starting the bar at MinSloveEpoch means a candidate needs at least that many
                // epochs, and at exactly that many it must also beat bestEle, which starts at 0.
                // The highest count wins, and a tie goes to the higher mean elevation, with the
                // earlier PRN kept on a full tie. Example: counts 100 at 0.6 and 100 at 0.8 pick
                // the second. If no PRN reaches the bar, refPrn stays -1.
                int epochNum = this.Staticline.SolveConfig.MinSloveEpoch;
                double bestEle = 0.0;
                for (index = 0; index < gpsPrns.Count; index++)
                {
                    if (gpsCounts[index] < this.Staticline.SolveConfig.MinSloveEpoch)
                    {
                        rejectedPrns.Add(gpsPrns[index]);
                    }
                    if (gpsCounts[index] > epochNum)
                    {
                        refPrn = gpsPrns[index];
                        epochNum = gpsCounts[index];
                        bestEle = gpsEleSums[index] / ((double) gpsCounts[index]);
                    }
                    else if (gpsCounts[index] == epochNum)
                    {
                        if ((gpsEleSums[index] / ((double) gpsCounts[index])) > bestEle)
                        {
                            refPrn = gpsPrns[index];
                            bestEle = gpsEleSums[index] / ((double) gpsCounts[index]);
                        }
                    }
                }
                // A configured RefSate of -1 means automatic choice. A configured PRN is used only
                // if it was seen in this period and not rejected; otherwise the automatic choice
                // applies.
                if (this.Staticline.SolveConfig.RefSate == -1)
                {
                    this.solvePeriods[i].RefSate = refPrn;
                }
                else if (gpsPrns.Contains(this.Staticline.SolveConfig.RefSate) && !rejectedPrns.Contains(this.Staticline.SolveConfig.RefSate))
                {
                    this.solvePeriods[i].RefSate = this.Staticline.SolveConfig.RefSate;
                }
                else
                {
                    this.solvePeriods[i].RefSate = refPrn;
                }
                index = this.solvePeriods[i].StartIndex;
                while (index <= this.solvePeriods[i].EndIndex)
                {
                    // In epochs lacking the gps reference, every PRN below 0x23 is removed. When
                    // RefSate is -1 no epoch contains it, so the whole range is cleared for the
                    // period. Rejected PRNs are then removed from every epoch.
                    if (!this.obsEpochs[index].prnForSolve.Contains(this.solvePeriods[i].RefSate))
                    {
                        for (prnIdx = this.obsEpochs[index].prnForSolve.Count - 1; prnIdx >= 0; prnIdx--)
                        {
                            if (this.obsEpochs[index].prnForSolve[prnIdx] < 0x23)
                            {
                                this.obsEpochs[index].prnForSolve.RemoveAt(prnIdx);
                            }
                        }
                    }
                    for (k = 0; k < rejectedPrns.Count; k++)
                    {
                        refPrn = rejectedPrns[k];
                        if (this.obsEpochs[index].prnForSolve.Contains(refPrn))
                        {
                            this.obsEpochs[index].prnForSolve.Remove(refPrn);
                        }
                    }
                    index++;
                }
                // sortedGloPrns is a copy ordered by channel. gloPrns keeps insertion order, so
                // IndexOf on it maps a sorted PRN back to its count and elevation sum.
                List<int> sortedGloPrns = new List<int>(gloPrns);
                int maxGloCount = 0;
                this.SortPrnsByChannel(sortedGloPrns);
                rejectedPrns = new List<int>();
                refPrn = -1;
                int startIdx = this.solvePeriods[i].StartIndex;
                int endIdx = this.solvePeriods[i].EndIndex;
                double span = this.obsEpochs[endIdx].EpochTime - this.obsEpochs[startIdx].EpochTime;
                // The glo threshold is the period span over 1.5 times SloveEpochGap, lowered to
                // maxGloCount/1.5 when the best count is below it, then raised to MinSloveEpoch.
                // Example: span 3600 with gap 30 gives 80; a best count of 60 lowers it to 40;
                // MinSloveEpoch 20 leaves 40.
                epochNum = (int) (span / (1.5 * this.Staticline.SolveConfig.SloveEpochGap));
                for (index = 0; index < gloPrns.Count; index++)
                {
                    if (gloCounts[index] > maxGloCount)
                    {
                        maxGloCount = gloCounts[index];
                    }
                }
                if (maxGloCount < epochNum)
                {
                    epochNum = (int) (maxGloCount / 1.5);
                }
                // The reference must itself survive the MinSloveEpoch rejection below.
                if (epochNum < this.Staticline.SolveConfig.MinSloveEpoch)
                {
                    epochNum = this.Staticline.SolveConfig.MinSloveEpoch;
                }
                bestEle = 0.0;
                // The search starts at the middle channel and walks outward, and the first
                // position meeting the threshold wins. With an even count it checks half-1-index
                // against half+index; if both qualify, the higher mean elevation wins, and a tie
                // goes to the lower position. With 4 PRNs it checks positions 1 and 2, then 0 and
                // 3. An empty list is even, the loop never runs, and refPrn stays -1.
                if ((sortedGloPrns.Count % 2) == 0)
                {
                    int half = sortedGloPrns.Count / 2;
                    int upperPos = 0;
                    int lowerPos = 0;
                    for (index = 0; index < (sortedGloPrns.Count / 2); index++)
                    {
                        upperPos = gloPrns.IndexOf(sortedGloPrns[half + index]);
                        lowerPos = gloPrns.IndexOf(sortedGloPrns[(half - 1) - index]);
                        if ((gloCounts[upperPos] >= epochNum) && (gloCounts[lowerPos] >= epochNum))
                        {
                            if (((double) gloEleSums[upperPos]) / ((double) gloCounts[upperPos]) > (((double) gloEleSums[lowerPos]) / ((double) gloCounts[lowerPos])))
                            {
                                refPrn = sortedGloPrns[half + index];
                            }
                            else
                            {
                                refPrn = sortedGloPrns[(half - index) - 1];
                            }
                            break;
                        }
                        if (gloCounts[upperPos] >= epochNum)
                        {
                            refPrn = sortedGloPrns[half + index];
                            break;
                        }
                        if (gloCounts[lowerPos] >= epochNum)
                        {
                            refPrn = sortedGloPrns[(half - index) - 1];
                            break;
                        }
                    }
                }
                else
                {
                    // With an odd count the middle entry alone is tried first, then pairs
                    // middle-index and middle+index; here a tie in elevation goes to the upper
                    // position. With a single PRN that misses the threshold, the loop does not run
                    // and refPrn stays -1.
                    int middle = sortedGloPrns.Count / 2;
                    if (gloCounts[gloPrns.IndexOf(sortedGloPrns[middle])] >= epochNum)
                    {
                        refPrn = sortedGloPrns[middle];
                    }
                    else
                    {
                        int lowerPos = 0;
                        int upperPos = 0;
                        for (index = 1; index <= middle; index++)
                        {
                            lowerPos = gloPrns.IndexOf(sortedGloPrns[middle - index]);
                            upperPos = gloPrns.IndexOf(sortedGloPrns[middle + index]);
                            if ((gloCounts[lowerPos] >= epochNum) && (gloCounts[upperPos] >= epochNum))
                            {
                                if (((double) gloEleSums[lowerPos]) / ((double) gloCounts[lowerPos]) > (((double) gloEleSums[upperPos]) / ((double) gloCounts[upperPos])))
                                {
                                    refPrn = sortedGloPrns[middle - index];
                                }
                                else
                                {
                                    refPrn = sortedGloPrns[middle + index];
                                }
                                break;
                            }
                            if (gloCounts[lowerPos] >= epochNum)
                            {
                                refPrn = sortedGloPrns[middle - index];
                                break;
                            }
                            if (gloCounts[upperPos] >= epochNum)
                            {
                                refPrn = sortedGloPrns[middle + index];
                                break;
                            }
                        }
                    }
                }
                // GLONASS rejection uses MinSloveEpoch, the floor of the reference threshold, so
                // the reference itself is never put in the rejected list.
                for (index = 0; index < gloPrns.Count; index++)
                {
                    if (gloCounts[index] < this.Staticline.SolveConfig.MinSloveEpoch)
                    {
                        rejectedPrns.Add(gloPrns[index]);
                    }
                }
                this.solvePeriods[i].RefSateGlo = refPrn;
                index = this.solvePeriods[i].StartIndex;
                while (index <= this.solvePeriods[i].EndIndex)
                {
                    // Same pruning as for gps, over the PRNs strictly between 0x23 and 0x43. A
                    // RefSateGlo of -1 clears that range from every epoch in the period.
                    if (!this.obsEpochs[index].prnForSolve.Contains(this.solvePeriods[i].RefSateGlo))
                    {
                        for (prnIdx = this.obsEpochs[index].prnForSolve.Count - 1; prnIdx >= 0; prnIdx--)
                        {
                            if ((this.obsEpochs[index].prnForSolve[prnIdx] > 0x23) && (this.obsEpochs[index].prnForSolve[prnIdx] < 0x43))
                            {
                                this.obsEpochs[index].prnForSolve.RemoveAt(prnIdx);
                            }
                        }
                    }
                    for (k = 0; k < rejectedPrns.Count; k++)
                    {
                        refPrn = rejectedPrns[k];
                        if (this.obsEpochs[index].prnForSolve.Contains(refPrn))
                        {
                            this.obsEpochs[index].prnForSolve.Remove(refPrn);
                        }
                    }
                    index++;
                }
                rejectedPrns = new List<int>();
                refPrn = -1;
                // The cmp reference uses the same count-then-elevation rule as gps, with no
                // configured override.
                epochNum = this.Staticline.SolveConfig.MinSloveEpoch;
                bestEle = 0.0;
                for (index = 0; index < cmpPrns.Count; index++)
                {
                    if (cmpCounts[index] < this.Staticline.SolveConfig.MinSloveEpoch)
                    {
                        rejectedPrns.Add(cmpPrns[index]);
                    }
                    if (cmpCounts[index] > epochNum)
                    {
                        refPrn = cmpPrns[index];
                        epochNum = cmpCounts[index];
                        bestEle = cmpEleSums[index] / ((double) cmpCounts[index]);
                    }
                    else if (cmpCounts[index] == epochNum)
                    {
                        if ((cmpEleSums[index] / ((double) cmpCounts[index])) > bestEle)
                        {
                            refPrn = cmpPrns[index];
                            bestEle = cmpEleSums[index] / ((double) cmpCounts[index]);
                        }
                    }
                }
                this.solvePeriods[i].RefSateCmp = refPrn;
                index = this.solvePeriods[i].StartIndex;
                while (index <= this.solvePeriods[i].EndIndex)
                {
                    // Epochs without RefSateCmp lose every PRN above 0x43, and a RefSateCmp of -1
                    // clears that range throughout the period.
                    if (!this.obsEpochs[index].prnForSolve.Contains(this.solvePeriods[i].RefSateCmp))
                    {
                        for (prnIdx = this.obsEpochs[index].prnForSolve.Count - 1; prnIdx >= 0; prnIdx--)
                        {
                            if (this.obsEpochs[index].prnForSolve[prnIdx] > 0x43)
                            {
                                this.obsEpochs[index].prnForSolve.RemoveAt(prnIdx);
                            }
                        }
                    }
                    for (k = 0; k < rejectedPrns.Count; k++)
                    {
                        refPrn = rejectedPrns[k];
                        if (this.obsEpochs[index].prnForSolve.Contains(refPrn))
                        {
                            this.obsEpochs[index].prnForSolve.Remove(refPrn);
                        }
                    }
                    index++;
                }
            }
            bool flag = false;
            for (index = 0; index < this.solvePeriods.Count; index++)
            {
                // One period with any reference is enough for success; periods without references
                // still stay in solvePeriods.
                if (((this.solvePeriods[index].RefSate != -1) || (this.solvePeriods[index].RefSateGlo != -1)) || (this.solvePeriods[index].RefSateCmp != -1))
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }

        /// <summary>
        /// Reorders prns in place by ascending channel, using a bubble sort that swaps PRNs
        /// together with their channels, so equal channels keep their relative order. Each channel
        /// comes from the first GloSatellite.EphemerisLists entry whose prn equals the PRN minus
        /// 0x23. A PRN with no match keeps channel 0 and sorts with the lowest channels.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SortPrnsByChannel(List<int> prns)
        {
            int i;
            int j;
            int tempPrn;
            short tempChannel;
            int count = prns.Count;
            short[] channels = new short[count];
            for (i = 0; i < count; i++)
            {
                for (j = 0; j < GloSatellite.EphemerisLists.Count; j++)
                {
                    if (GloSatellite.EphemerisLists[j].prn == (prns[i] - 0x23))
                    {
                        channels[i] = (short) GloSatellite.EphemerisLists[j].channel;
                        break;
                    }
                }
            }
            for (i = 0; i < (count - 1); i++)
            {
                for (j = 0; j < ((count - 1) - i); j++)
                {
                    if (channels[j] > channels[j + 1])
                    {
                        tempChannel = channels[j];
                        channels[j] = channels[j + 1];
                        channels[j + 1] = tempChannel;
                        tempPrn = prns[j];
                        prns[j] = prns[j + 1];
                        prns[j + 1] = tempPrn;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a weighted mean of two height-projection differences, diff1 and diff2, with
        /// weights coef1/divisor1 and coef2/divisor2. The scale factor equals one over the sum of
        /// those weights. Example: coef 1 and 1 with divisors 1 and 1 gives scale 0.5 and the
        /// result (diff1+diff2)/2. When both biases are equal, diff1 equals diff2 and the result is
        /// that value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private double ComputeHeightCorrection(double coef1, double coef2, double divisor1, double divisor2, double refElevation, double movElevation)
        {
            double refHeight1 = 0.0;
            double movHeight1 = 0.0;
            double refHeight2 = 0.0;
            double movHeight2 = 0.0;
            double refBias1 = 0.0;
            double refBias2 = 0.0;
            ObsFileHeader oFileHeader = this.Staticline.RefObsfile.OFileHeader;
            // Antenna biases apply only when antenna data exists and AntHType is not 4; otherwise
            // both biases stay 0. The second height uses B_N[1] when present, else repeats B_N[0].
            if (oFileHeader.ant.isHaveAntaData && (oFileHeader.AntHType != 4))
            {
                refBias1 = oFileHeader.ant.B_N[0].biasU;
                if (oFileHeader.ant.B_N.Length > 1)
                {
                    refBias2 = oFileHeader.ant.B_N[1].biasU;
                }
                else
                {
                    refBias2 = refBias1;
                }
            }
            refHeight1 = oFileHeader.trueAntiHeight + refBias1;
            refHeight2 = oFileHeader.trueAntiHeight + refBias2;
            double movBias1 = 0.0;
            double movBias2 = 0.0;
            ObsFileHeader header2 = this.Staticline.MovObsfile.OFileHeader;
            if (header2.ant.isHaveAntaData && (header2.AntHType != 4))
            {
                movBias1 = header2.ant.B_N[0].biasU;
                if (header2.ant.B_N.Length > 1)
                {
                    movBias2 = header2.ant.B_N[1].biasU;
                }
                else
                {
                    movBias2 = movBias1;
                }
            }
            movHeight1 = header2.trueAntiHeight + movBias1;
            movHeight2 = header2.trueAntiHeight + movBias2;
            // Each difference is the moving height times the sine of movElevation minus the
            // reference height times the sine of refElevation. Math.Sin takes radians, so both
            // elevations must be in radians.
            double diff1 = (movHeight1 * Math.Sin(movElevation)) - (refHeight1 * Math.Sin(refElevation));
            double diff2 = (movHeight2 * Math.Sin(movElevation)) - (refHeight2 * Math.Sin(refElevation));
            double scale = (divisor1 * divisor2) / ((coef1 * divisor2) + (coef2 * divisor1));
            return (((((coef1 / divisor1) * diff1) + ((coef2 / divisor2) * diff2)) * scale));
        }
    }
}
