/*
 * Detects and repairs carrier-phase cycle slips in the single-difference observations, and records
 * the continuous arcs each satellite keeps as ambiguity parameters. iFixSlips makes up to ten
 * passes over the epochs. In each pass it forms, per satellite and band, an
 * observed-minus-modelled difference against the GPS or GLONASS reference satellite of the solve
 * period and compares it with the previous accepted epoch. Jumps above a per-satellite limit are
 * either rounded to whole cycles and taken off the stored L1/L2 values in place, or the satellite
 * is dropped from prnForSolve. After each pass the RMS of the leftover changes resets the limits;
 * satellites whose limit has settled are frozen, and the loop stops once no limit moves.
 */
using GPSData;
using System;
using System.Collections.Generic;
using System.Linq;
using Position;
using System.Runtime.CompilerServices;

namespace PostProcess
{
    /// <summary>
    /// 实现GLONASS+D-L1/L2静态定位方式的解算过程，简明Ad注意该为以RefSate为二重差
    /// </summary>
    public partial class StaticSloveAd_GLOSd
    {
        /// <summary>
        /// 修复历元周跳，在此单差数据的只修GPS的周跳，再修GLONASS的周跳，因为观测值改正数没引入波长
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void iFixSlips()
        {
            // The GPS L1 calls pass ratio 1 and the other bands pass their ratio constant to
            // GetPhaseModSdf. Each wavelength also divides the model correction so that it can be
            // subtracted from the phase values.
            const double GpsL1WaveLength = 0.19029367279836487;
            const double GpsL2WaveLength = 0.24421021342456825;
            const double GpsL2Ratio = 1.6469444444444445;
            const double GloL1WaveLength = 0.19203948631027648;
            const double GloL2WaveLength = 0.2483493695843067;
            const double GloL1Ratio = 1.0184327918525378;
            const double GloL2Ratio = 1.7032461936225223;

            int satIndex;
            int frequencyCount = 1;
            // Every mode other than L1-only or L2-only uses both frequencies. residualCount counts
            // L2 residuals in that case and in L2-only mode.
            if (solveMode != StaticSloveMode.L1 &&
                solveMode != StaticSloveMode.L2)
            {
                frequencyCount = 2;
            }
            // minSolveEpoch is the shortest arc that is saved, cycleLimit caps the slip threshold,
            // and grossErrorTolerance multiplies each satellite's sigma to form that threshold.
            double minSolveEpoch = Staticline.SolveConfig.MinSloveEpoch;
            double cycleLimit = Staticline.SolveConfig.Cyclelimit;
            double grossErrorTolerance = Staticline.SolveConfig.GrossErrorTolerance;

            SpatialPosition roverPosition = movStation.Clone();
            // Both references are reloaded from the solve period of each processed epoch (RefSate
            // for GPS, RefSateCmp for GLONASS).
            int gpsRefSat = -1, glonassRefSat = -1;
            // tolerance and sigma are indexed directly by PRN. Slots above 35 and below 67 are
            // skipped throughout; the GPS branches use indices below 35 and the GLONASS branches
            // use indices above 67.
            double[] tolerance = new double[135];
            double[] sigma = new double[135];
            // Starting sigma at 1 makes the first pass's threshold exactly grossErrorTolerance.
            // For example, a tolerance of 3 gives a first threshold of min(3, cycleLimit).
            for (int prn = 0; prn < 135; prn++)
            {
                sigma[prn] = 1;
            }

            // Only column 0 (epoch of the last accepted value, -1 meaning none) and column 4 (the
            // differenced value at that epoch) are used. These arrays persist across passes, but
            // the period change at the first usable epoch of each pass sets column 0 back to -1.
            double[,] lastL1 = new double[135, 5];
            double[,] lastL2 = new double[135, 5];
            // Holds satellites whose threshold settled in an earlier pass. The epoch loop skips
            // them, so their repaired observations, removals and saved arcs stay as that pass left
            // them.
            List<int> stableSats = new List<int>();
            int lastPeriod = -1;
            // Cleared only once: arcs accumulate over the passes, and the arcs of satellites that
            // do not settle are removed at the end of each pass.
            ambiguityParams.Clear();
            // Each pass works on the observations and prnForSolve lists as earlier passes left
            // them, so slips repaired before no longer show up as jumps.
            for (int iteration = 0; iteration < 10; iteration++)
            {
                // Per-pass state indexed by PRN. residualCount counts nonzero leftover changes,
                // l1Slip/l2Slip hold the slip found at the current epoch, and the two sums hold
                // the total slip since the pass began, which is taken off every later accepted
                // epoch.
                int[] residualCount = new int[135];
                double[] l1Slip = new double[135];
                double[] l2Slip = new double[135];
                double[] l1SlipSum = new double[135];
                double[] l2SlipSum = new double[135];
                // continuousCount is the length of the current clean run and brokenCount the
                // length of the current break or gap. arcStart/arcEnd bound the arc being built,
                // with -1 meaning no open arc.
                int[] continuousCount = new int[135];
                int[] brokenCount = new int[135];
                int[] arcStart = new int[135];
                int[] arcEnd = new int[135];
                lastPeriod = -1;

                //每次循环，方差重新计算
                for (int prn = 0; prn < 135; prn++)
                {
                    // This pass's threshold comes from the previous pass's RMS. sigma is then
                    // zeroed so that it can collect this pass's squared leftover changes.
                    tolerance[prn] = sigma[prn] * grossErrorTolerance;
                    sigma[prn] = 0;
                }

                for (int epoch = 0; epoch < observations.Count; epoch++)
                {
                    int periodIndex = -1;
                    // Takes the first solve period whose inclusive StartIndex..EndIndex range
                    // holds the epoch. Epochs outside every period are not processed at all.
                    for (int period = 0; period < solvePeriods.Count; period++)
                    {
                        if (epoch >= solvePeriods[period].StartIndex && epoch <= solvePeriods[period].EndIndex)
                        {
                            periodIndex = period;
                            break;
                        }
                    }
                    if (periodIndex == -1)
                    {
                        continue;
                    }

                    // A period without either reference satellite cannot form any difference, so
                    // its epochs are skipped.
                    if (solvePeriods[periodIndex].RefSate == -1 && solvePeriods[periodIndex].RefSateCmp == -1)
                    {
                        continue;
                    }
                    gpsRefSat = solvePeriods[periodIndex].RefSate;
                    glonassRefSat = solvePeriods[periodIndex].RefSateCmp;
                    // Entering a new period closes every open arc. An arc spanning at least
                    // minSolveEpoch epochs is saved, for example 40..49 with minSolveEpoch 10,
                    // since 49-40 = 9 >= 9. The arc bounds and last-value epochs are then reset,
                    // so differences are never compared across periods with possibly different
                    // references.
                    if (periodIndex != lastPeriod)
                    {
                        for (int prn = 0; prn < 135; prn++)
                        {
                            if (prn > 35 && prn < 67)
                            {
                                continue;
                            }
                            //此时一段弧完结，之前连续时间和当前弧的情况已知了，则保存上一弧的情况
                            if (arcEnd[prn] - arcStart[prn] >= minSolveEpoch - 1 && arcEnd[prn] > -1 && arcStart[prn] > -1)
                            {
                                AmbiguityParm ambiguity = new AmbiguityParm(prn, arcStart[prn], arcEnd[prn]);
                                ambiguityParams.Add(ambiguity);
                            }
                            arcStart[prn] = -1;
                            arcEnd[prn] = -1;
                            lastL1[prn, 0] = -1;
                            lastL2[prn, 0] = -1;
                        }
                    }
                    lastPeriod = periodIndex;

                    double[] gpsRefL1Vector = new double[3];
                    double gpsRefL1Correction = 0;
                    double[] gloRefL1Vector = new double[3];
                    double gloRefL1Correction = 0;
                    double[] gpsRefL2Vector = new double[3];
                    double gpsRefL2Correction = 0;
                    double[] gloRefL2Vector = new double[3];
                    double gloRefL2Correction = 0;
                    bool gpsRefPresent = false;
                    bool glonassRefPresent = false;
                    double satCorrection;
                    double ratio, waveLength, antennaCorrection;
                    double[] satVector;
                    // The reference's model corrections for both bands are computed once per
                    // epoch, less the antenna term, and reused for every satellite of that system.
                    if (observations[epoch].prnForSolve.Contains(gpsRefSat))
                    {
                        ratio = 1;
                        observations[epoch].GetPhaseModSdf(ratio, gpsRefSat, basePosition, roverPosition, out gpsRefL1Vector, out gpsRefL1Correction);
                        antennaCorrection = ComputeAntennaCorrection(1, 0, GpsL1WaveLength, GpsL2WaveLength,
                            observations[epoch].AEle[gpsRefSat], observations[epoch].BEle[gpsRefSat]);
                        gpsRefL1Correction -= antennaCorrection;
                        ratio = GpsL2Ratio;
                        observations[epoch].GetPhaseModSdf(ratio, gpsRefSat, basePosition, roverPosition, out gpsRefL2Vector, out gpsRefL2Correction);
                        antennaCorrection = ComputeAntennaCorrection(0, 1, GpsL1WaveLength, GpsL2WaveLength,
                            observations[epoch].AEle[gpsRefSat], observations[epoch].BEle[gpsRefSat]);
                        gpsRefL2Correction -= antennaCorrection;
                        gpsRefPresent = true;
                    }
                    else
                    {
                        // Without the GPS reference no GPS difference can be formed in this epoch,
                        // so each GPS satellite counts the epoch as broken and loses its clean
                        // run.
                        for (satIndex = 0; satIndex < observations[epoch].prnForSolve.Count; satIndex++)
                        {
                            int prnt = observations[epoch].prnForSolve[satIndex];
                            if (prnt < 35)
                            {
                                brokenCount[prnt] += 1;
                                continuousCount[prnt] = 0;
                            }
                        }
                    }
                    if (observations[epoch].prnForSolve.Contains(glonassRefSat))
                    {
                        ratio = GloL1Ratio;
                        observations[epoch].GetPhaseModSdf(ratio, glonassRefSat, basePosition, roverPosition, out gloRefL1Vector, out gloRefL1Correction);
                        antennaCorrection = ComputeAntennaCorrection(1, 0, GloL1WaveLength, GloL2WaveLength,
                            observations[epoch].AEle[glonassRefSat], observations[epoch].BEle[glonassRefSat]);
                        gloRefL1Correction -= antennaCorrection;
                        ratio = GloL2Ratio;
                        observations[epoch].GetPhaseModSdf(ratio, glonassRefSat, basePosition, roverPosition, out gloRefL2Vector, out gloRefL2Correction);
                        antennaCorrection = ComputeAntennaCorrection(0, 1, GloL1WaveLength, GloL2WaveLength,
                            observations[epoch].AEle[glonassRefSat], observations[epoch].BEle[glonassRefSat]);
                        gloRefL2Correction -= antennaCorrection;
                        glonassRefPresent = true;
                    }
                    else
                    {
                        for (satIndex = 0; satIndex < observations[epoch].prnForSolve.Count; satIndex++)
                        {
                            int prnt = observations[epoch].prnForSolve[satIndex];
                            if (prnt > 67)  //是Glonass的星
                            {
                                brokenCount[prnt] += 1;
                                continuousCount[prnt] = 0;
                            }
                        }
                    }

                    // Broken counts added above still stand for the skipped epoch.
                    if (!gpsRefPresent && !glonassRefPresent)          //gps  glonass基准星都不在观测星中
                    {
                        continue;
                    }

                    for (satIndex = 0; satIndex < observations[epoch].prnForSolve.Count; satIndex++)
                    {
                        int prnt = observations[epoch].prnForSolve[satIndex];
                        // The references are not tested against themselves, and frozen satellites
                        // are not revisited.
                        if (prnt == gpsRefSat || prnt == glonassRefSat)
                            continue;
                        if (prnt > 35 && prnt < 67)
                            continue;
                        if (stableSats.Contains(prnt))
                            continue;

                        l1Slip[prnt] = 0; l2Slip[prnt] = 0;
                        double l1Diff = 0, l2Diff = 0, l1Change = 0, l2Change = 0;
                        // A gap since the last accepted epoch becomes the broken count: last value
                        // at epoch 10 and now epoch 14 gives 3. After a period reset column 0 is
                        // -1, so the count equals the epoch index, but the change below stays 0
                        // because there is no earlier value.
                        if (epoch - lastL1[prnt, 0] > 1)
                        {
                            brokenCount[prnt] = (int)(epoch - lastL1[prnt, 0] - 1);
                            continuousCount[prnt] = 0;
                        }
                        // Runs in the two-frequency and L1-only modes. If the reference of the
                        // satellite's system is missing, the satellite is counted broken and
                        // skipped for this epoch.
                        if (frequencyCount == 2 || solveMode == StaticSloveMode.L1)   //L1
                        {
                            if (prnt < 35 && gpsRefPresent)
                            {
                                ratio = 1; waveLength = GpsL1WaveLength;
                                // l1Diff is this satellite's L1 minus its model correction in
                                // cycles, less the same quantity for the reference, which cancels
                                // terms common to both satellites.
                                observations[epoch].GetPhaseModSdf(ratio, prnt, basePosition, roverPosition, out satVector, out satCorrection);
                                antennaCorrection = ComputeAntennaCorrection(1, 0, GpsL1WaveLength, GpsL2WaveLength,
                                observations[epoch].AEle[prnt], observations[epoch].BEle[prnt]);
                                satCorrection -= antennaCorrection;
                                //差分浮点数
                                l1Diff = ((BaseObsData)observations[epoch]).L1[prnt] - satCorrection / waveLength -
                                    (((BaseObsData)observations[epoch]).L1[gpsRefSat] - gpsRefL1Correction / waveLength);
                            }
                            else if (prnt > 67 && glonassRefPresent)
                            {
                                ratio = GloL1Ratio; waveLength = GloL1WaveLength;
                                observations[epoch].GetPhaseModSdf(ratio, prnt, basePosition, roverPosition, out satVector, out satCorrection);
                                antennaCorrection = ComputeAntennaCorrection(1, 0, GloL1WaveLength, GloL2WaveLength,
                                observations[epoch].AEle[prnt], observations[epoch].BEle[prnt]);
                                satCorrection -= antennaCorrection;
                                l1Diff = ((BaseObsData)observations[epoch]).L1[prnt] - satCorrection / waveLength -
                                    (((BaseObsData)observations[epoch]).L1[glonassRefSat] - gloRefL1Correction / waveLength);
                            }
                            else
                            {
                                brokenCount[prnt] += 1;
                                continuousCount[prnt] = 0;
                                continue;
                            }
                            // The change is taken against the last accepted epoch. With no earlier
                            // value it stays 0, so nothing can be flagged.
                            if (lastL1[prnt, 0] >= 0)
                            {
                                l1Change = l1Diff - lastL1[prnt, 4];
                            }
                        }
                        // Mirrors the L1 block using the L2 values, ratios and wavelengths, and
                        // runs in the two-frequency and L2-only modes.
                        if (frequencyCount == 2 || solveMode == StaticSloveMode.L2)   //L2
                        {
                            if (prnt < 35 && gpsRefPresent)
                            {
                                ratio = GpsL2Ratio; waveLength = GpsL2WaveLength;
                                observations[epoch].GetPhaseModSdf(ratio, prnt, basePosition, roverPosition, out satVector, out satCorrection);
                                antennaCorrection = ComputeAntennaCorrection(0, 1, GpsL1WaveLength, GpsL2WaveLength,
                                observations[epoch].AEle[prnt], observations[epoch].BEle[prnt]);
                                satCorrection -= antennaCorrection;
                                //差分浮点数
                                l2Diff = ((BaseObsData)observations[epoch]).L2[prnt] - satCorrection / waveLength -
                                    (((BaseObsData)observations[epoch]).L2[gpsRefSat] - gpsRefL2Correction / waveLength);
                            }
                            else if (prnt > 67 && glonassRefPresent)
                            {
                                ratio = GloL2Ratio; waveLength = GloL2WaveLength;
                                observations[epoch].GetPhaseModSdf(ratio, prnt, basePosition, roverPosition, out satVector, out satCorrection);
                                antennaCorrection = ComputeAntennaCorrection(0, 1, GloL1WaveLength, GloL2WaveLength,
                                observations[epoch].AEle[prnt], observations[epoch].BEle[prnt]);
                                satCorrection -= antennaCorrection;
                                l2Diff = ((BaseObsData)observations[epoch]).L2[prnt] - satCorrection / waveLength -
                                    (((BaseObsData)observations[epoch]).L2[glonassRefSat] - gloRefL2Correction / waveLength);
                            }
                            else
                            {
                                brokenCount[prnt] += 1;
                                continuousCount[prnt] = 0;
                                continue;
                            }
                            if (lastL2[prnt, 0] >= 0)
                            {
                                l2Change = l2Diff - lastL2[prnt, 4];
                            }
                        }
                        // The threshold is the smaller of the satellite's tolerance and
                        // cycleLimit: a tolerance of 0.3 with a cycleLimit of 0.5 gives 0.3.
                        double limit = tolerance[prnt];
                        if (cycleLimit < limit)
                        {
                            limit = cycleLimit;
                        }

                        // A jump in either band takes one of three routes: discard a short run,
                        // restart after a long break, or round it as a slip.
                        if (Math.Abs(l1Change) > limit || Math.Abs(l2Change) > limit)
                        {
                            // The run since the last break is shorter than minSolveEpoch, so the
                            // satellite is removed from those epochs and a new arc starts here.
                            // This epoch's differences become the baseline and the changes are
                            // zeroed, so no slip or residual is recorded. Example: minSolveEpoch 5
                            // and a run of 3 at epoch 20 removes it from epochs 17–19.
                            if (continuousCount[prnt] > 0 && continuousCount[prnt] < minSolveEpoch)
                            {
                                for (int pastEpoch = epoch - continuousCount[prnt]; pastEpoch < epoch; pastEpoch++)
                                {
                                    if (observations[pastEpoch].prnForSolve.Contains(prnt))
                                    {
                                        observations[pastEpoch].prnForSolve.Remove(prnt);
                                    }
                                }
                                int shortArcLength = continuousCount[prnt];
                                continuousCount[prnt] = 1;
                                brokenCount[prnt] = 0;
                                lastL1[prnt, 0] = epoch;
                                lastL1[prnt, 4] = l1Diff;
                                lastL2[prnt, 0] = epoch;
                                lastL2[prnt, 4] = l2Diff;
                                l1Change = 0;
                                l2Change = 0;

                                // The previous arc ends just before the discarded run (20-3-1 = 16
                                // in the example above) and is saved only if it is long enough.
                                arcEnd[prnt] = epoch - shortArcLength - 1;
                                //看上一个弧段是否需要保存
                                if (arcEnd[prnt] - arcStart[prnt] >= minSolveEpoch - 1 && arcEnd[prnt] > -1 && arcStart[prnt] > -1)
                                {
                                    AmbiguityParm ambiguity = new AmbiguityParm(prnt, arcStart[prnt], arcEnd[prnt]);
                                    ambiguityParams.Add(ambiguity);
                                }
                                arcStart[prnt] = epoch;
                            }
                            else if (brokenCount[prnt] >= minSolveEpoch)
                            {
                                // After a break of at least minSolveEpoch epochs the jump is not
                                // repaired. The satellite is removed from the broken epochs and a
                                // new arc starts here; for example, brokenCount 6 at epoch 30
                                // clears epochs 24–29, and the prior arc ends at 23.
                                for (int pastEpoch = epoch - brokenCount[prnt]; pastEpoch < epoch; pastEpoch++)
                                {
                                    if (observations[pastEpoch].prnForSolve.Contains(prnt))
                                    {
                                        observations[pastEpoch].prnForSolve.Remove(prnt);
                                    }
                                }
                                int gapLength = brokenCount[prnt];
                                continuousCount[prnt] = 1;
                                brokenCount[prnt] = 0;
                                lastL1[prnt, 0] = epoch;
                                lastL1[prnt, 4] = l1Diff;
                                lastL2[prnt, 0] = epoch;
                                lastL2[prnt, 4] = l2Diff;
                                l1Change = 0;
                                l2Change = 0;

                                arcEnd[prnt] = epoch - gapLength - 1;

                                if (arcEnd[prnt] - arcStart[prnt] >= minSolveEpoch - 1 && arcEnd[prnt] > -1 && arcStart[prnt] > -1)
                                {
                                    AmbiguityParm ambiguity = new AmbiguityParm(prnt, arcStart[prnt], arcEnd[prnt]);
                                    ambiguityParams.Add(ambiguity);
                                }
                                arcStart[prnt] = epoch;
                            }
                            else
                            {
                                // A jump inside an arc is treated as a slip, and the epoch still
                                // counts as broken.
                                brokenCount[prnt] += 1;
                                continuousCount[prnt] = 0;
                                bool l1SlipFixed = false;
                                if (Math.Abs(l1Change) > limit)     //L1的差分值超过了限制
                                {
                                    // Only jumps above 0.7 cycles are rounded. For example, 2.96
                                    // gives a slip of 3 and leaves -0.04 as the residual. A jump
                                    // above the limit but at most 0.7 cannot be rounded, so the
                                    // satellite is dropped from this epoch only.
                                    if (Math.Abs(l1Change) > 0.7 && (prnt < 35 || prnt > 67))
                                    {
                                        l1SlipFixed = true;
                                        l1Slip[prnt] = Math.Round(l1Change);
                                    }
                                    else
                                    {
                                        if (observations[epoch].prnForSolve.Contains(prnt))
                                        {
                                            observations[epoch].prnForSolve.Remove(prnt);
                                            // Removing the current entry shifts the next PRN into
                                            // this index, so the index steps back. Skipping the
                                            // update below keeps the previous baseline for the
                                            // next epoch.
                                            satIndex--;
                                        }

                                        continue;
                                    }
                                }
                                if (Math.Abs(l2Change) > limit)      //L2的差分值超过限制
                                {
                                    if (Math.Abs(l2Change) > 0.7 && (prnt < 35 || prnt > 67))
                                    {
                                        l2Slip[prnt] = Math.Round(l2Change);
                                    }
                                    else
                                    {
                                        // An L2 jump that cannot be rounded drops the satellite
                                        // from this epoch, and the L1 slip found above is cleared
                                        // with it.
                                        if (l1SlipFixed)
                                        {
                                            l1Slip[prnt] = 0;
                                        }
                                        if (observations[epoch].prnForSolve.Contains(prnt))
                                        {
                                            observations[epoch].prnForSolve.Remove(prnt);
                                            satIndex--;
                                        }

                                        continue;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A clean epoch extends the run and ends any break.
                            continuousCount[prnt]++;
                            brokenCount[prnt] = 0;
                        }
                        // arcStart is set at the first accepted epoch of an arc, and arcEnd
                        // follows every accepted epoch.
                        if (arcStart[prnt] == -1)
                        {
                            arcStart[prnt] = epoch;
                        }
                        arcEnd[prnt] = epoch;
                        // The leftover after removing the rounded slip feeds sigma. lastL1/lastL2
                        // keep the unrepaired differences, so the next change is measured against
                        // values that still hold this slip and comes out near zero.
                        l1Change -= l1Slip[prnt];
                        l2Change -= l2Slip[prnt];
                        sigma[prnt] += l1Change * l1Change + l2Change * l2Change;
                        lastL1[prnt, 0] = epoch;
                        lastL1[prnt, 4] = l1Diff;
                        lastL2[prnt, 0] = epoch;
                        lastL2[prnt, 4] = l2Diff;

                        // The running slip total is taken off this and each later accepted epoch
                        // of the pass. For example, slips of 3 at epoch 12 and -1 at epoch 20
                        // lower L1 by 3 on epochs 12–19 and by 2 from epoch 20 onward.
                        l1SlipSum[prnt] += l1Slip[prnt];
                        l2SlipSum[prnt] += l2Slip[prnt];
                        ((BaseObsData)observations[epoch]).L1[prnt] -= l1SlipSum[prnt];
                        ((BaseObsData)observations[epoch]).L2[prnt] -= l2SlipSum[prnt];
                        // Only nonzero leftovers are counted, so sigma below becomes an RMS over
                        // nonzero changes, while zero changes add nothing to either sum.
                        if (Math.Abs(l1Change) != 0)
                        {
                            residualCount[prnt] += 1;
                        }
                        if ((frequencyCount == 2 || solveMode == StaticSloveMode.L2) && Math.Abs(l2Change) != 0)
                        {
                            residualCount[prnt] += 1;
                        }
                    }
                }

                //处理历元循环后尚有周跳未处理的情况
                for (int prn = 0; prn < arcStart.Length; prn++)
                {
                    // After the last epoch, arcs that are still open are saved under the same
                    // length rule.
                    if (prn > 35 && prn < 67)
                        continue;
                    //此时一段弧完结，之前连续时间和当前弧的情况已知了，则保存上一弧的情况
                    if (arcEnd[prn] - arcStart[prn] >= minSolveEpoch - 1 && arcEnd[prn] > -1 && arcStart[prn] > -1)
                    {
                        AmbiguityParm ambiguity = new AmbiguityParm(prn, arcStart[prn], arcEnd[prn]);
                        ambiguityParams.Add(ambiguity);
                    }
                }
                // Sorted by AmbiguityParm's own comparison.
                ambiguityParams.Sort();

                bool converged = true;
                for (int prn = 0; prn < sigma.Length; prn++)
                {
                    if (residualCount[prn] != 0)
                    {
                        // For example, squares summing to 0.0008 over 2 residuals give sigma 0.02,
                        // so the next tolerance is 0.02 × grossErrorTolerance.
                        sigma[prn] = Math.Sqrt(sigma[prn] / residualCount[prn]);
                    }
                    else
                    {
                        // With no residuals, sigma is restored from tolerance, so the test below
                        // sees no change for this satellite.
                        sigma[prn] = tolerance[prn] / grossErrorTolerance;      //恢复方差数值
                    }

                    // If the threshold moved by 0.001 or more, this satellite's arcs are removed
                    // so that the next pass rebuilds them under the new threshold. The index steps
                    // back after each removal so no entry is skipped.
                    if (Math.Abs(tolerance[prn] - sigma[prn] * grossErrorTolerance) >= 0.001)  //方差数值变化很大，需要重新解算
                    {
                        converged = false;
                        for (int ambiguityIndex = 0; ambiguityIndex < ambiguityParams.Count; ambiguityIndex++) //移除该卫星的模糊度记录
                        {
                            if (ambiguityParams[ambiguityIndex].Prn == prn)
                            {
                                ambiguityParams.RemoveAt(ambiguityIndex);
                                ambiguityIndex--;
                            }
                        }
                    }
                    else
                    {
                        // Settled satellites that had residuals are frozen for later passes. Those
                        // with none, including already frozen ones, are not added again.
                        if (residualCount[prn] != 0)
                            stableSats.Add(prn);
                    }
                }
                // If no threshold moved the loop ends early; otherwise another pass runs, up to
                // ten in all.
                if (converged)  //所有卫星方差都稳定，则提前退出
                {
                    break;
                }
            }
        }
    }
}
