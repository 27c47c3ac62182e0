using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;
using Position;

namespace PostProcess
{
    public partial class StaticSloveAd
    {
        /// <summary>
        /// Per solve period, screens each non-reference satellite's reference-differenced carrier
        /// phase epoch by epoch: small jumps are rounded off and removed from later epochs, large
        /// jumps drop the epoch, and runs of valid epochs become ambiguity intervals. Passes
        /// repeat, at most 10, until every satellite's rms stops changing.
        /// </summary>
        public void iFixSlipsPre()
        {
            const int MAXPRN = 102;
            const double LAMBDA_L1 = 0.19029367279836487;
            const double LAMBDA_L2 = 0.24421021342456825;
            const double IONO_L2 = 1.6469444444444445;
        	// Dual frequency unless the mode is L1 only or L2 only; this doubles the per-epoch
        	// counts and enables both delta checks.
        	int nFrqCnt = 1;
            if (usedsolvemode != StaticSloveMode.L1 && usedsolvemode != StaticSloveMode.L2)
    	        nFrqCnt = 2;
		    double el = Staticline.SolveConfig.MinSloveEpoch;
		    double cyclelmt = Staticline.SolveConfig.Cyclelimit;
		    double ft = Staticline.SolveConfig.GrossErrorTolerance;
            AmbParmList.Clear();
            for (int n = 0; n < m_StaPeriodList.Count; n++)
            {
                // A period without a reference satellite is not screened.
                if (m_StaPeriodList[n].RefSate == -1)
                    continue;
                SpatialPosition trefpos = MovSite_Pos.Clone();
                int ref_prn = m_StaPeriodList[n].RefSate;
                int[] sigcnt = new int[MAXPRN + 1], rtcnt = new int[MAXPRN + 1], sigold = new int[MAXPRN + 1];
                double[] sigrms = new double[MAXPRN + 1], siglmt = new double[MAXPRN + 1];
                // Starting rms of 1 gives a first-pass tolerance of ft cycles.
                for (int i = 0; i < sigrms.Length; i++)
                {
                    sigrms[i] = 1;
                }

                double[,] sigsum = new double[MAXPRN + 1, 5], rtsum = new double[MAXPRN + 1, 5];
                for (int i = 0; i < sigsum.GetLength(0); i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        // -1 in column 0 marks "no accepted epoch yet", so the first epoch has no
                        // delta to check.
                        sigsum[i, j] = -1;
                        rtsum[i, j] = -1;
                    }
                }

                List<int> ppp = new List<int>();
                List<AmbiguityParm> AmbiParaUpdated = new List<AmbiguityParm>();
                for (int iterating = 0; iterating < 10; iterating++)
                {
                    int[] cnt = new int[MAXPRN + 1], hsg = new int[MAXPRN + 1], cycle_current = new int[MAXPRN + 1];
                    double[] dN1roll = new double[MAXPRN + 1], dN2roll = new double[MAXPRN + 1];
                    int[] ff1sum = new int[MAXPRN + 1];
                    int[] ff2sum = new int[MAXPRN + 1];
                    int[] amStart = new int[MAXPRN + 1];
                    int[] amEnd = new int[MAXPRN + 1];
                    double[] dN1current = new double[MAXPRN + 1], dN2Current = new double[MAXPRN + 1];
                    for (int i = 0; i < amStart.Length; i++)
                    {
                        amStart[i] = -1;
                        amEnd[i] = -1;
                        sigsum[i, 0] = -1;
                        rtsum[i, 0] = -1;
                        // This pass's tolerance comes from the previous pass's rms; the rms is
                        // then reset to be accumulated again.
                        siglmt[i] = sigrms[i] * ft;
                        sigrms[i] = 0;
                    }

                    int j = m_StaPeriodList[n].StartIndex;
                    while (j <= m_StaPeriodList[n].EndIndex)
                    {
                        double[] modsd_l1, modsd_l2;
                        double modsd_l1_1, modsd_l1_0;
                        double modsd_l2_1, modsd_l2_0;
                        // An epoch without the reference satellite can't be differenced, so every
                        // satellite there counts it as a bad epoch and its good run resets.
                        if (sdObsDatas[j].prnForSolve.Contains(ref_prn))
                        {
                            double factor = 1;
                            sdObsDatas[j].GetPhaseModSdf(factor, ref_prn, RefSite_Pos, trefpos, out modsd_l1, out modsd_l1_0);
                            double modpcmf_l1 = AntennaHeightCorrection(1, 0, LAMBDA_L1, LAMBDA_L2,
                                                            sdObsDatas[j].AEle[ref_prn], sdObsDatas[j].BEle[ref_prn]);
                            // The reference's phase-centre model term is taken off its modelled
                            // single difference, just as for each other satellite below.
                            modsd_l1_0 -= modpcmf_l1;
                            factor = IONO_L2;
                            sdObsDatas[j].GetPhaseModSdf(factor, ref_prn, RefSite_Pos, trefpos, out modsd_l2, out modsd_l2_0);
                            double modpcmf_l2 = AntennaHeightCorrection(0, 1, LAMBDA_L1, LAMBDA_L2,
                                                            sdObsDatas[j].AEle[ref_prn], sdObsDatas[j].BEle[ref_prn]);
                            modsd_l2_0 -= modpcmf_l2;
                        }
                        else
                        {
                            int prn;
                            for (int k = 0; k < sdObsDatas[j].prnForSolve.Count; k++)
                            {
                                prn = sdObsDatas[j].prnForSolve[k];
                                cycle_current[prn]++;
                                hsg[prn] = 0;
                            }

                            j++;
                            continue;
                        }

                        int i;
                        for (int k = 0; k < sdObsDatas[j].prnForSolve.Count; k++)
                        {
                            i = sdObsDatas[j].prnForSolve[k];
                            if (i == ref_prn)
                                continue;
                            if (ppp.Contains(i))
                                continue;
                            dN1roll[i] = 0;
                            dN2roll[i] = 0;
                            double delta_L1 = 0, delta_L2 = 0;
                            double delta_N1 = 0, delta_N2 = 0;
                            // sigsum[i,0] holds the last epoch index this satellite was accepted
                            // at, or -1. A gap greater than one epoch resets the good-run count
                            // and makes the gap length the current bad-run length.
                            if (j - sigsum[i, 0] > 1)
                            {
                                cycle_current[i] = (int)(j - sigsum[i, 0] - 1);
                                hsg[i] = 0;
                            }

                            if (nFrqCnt == 2 || usedsolvemode == StaticSloveMode.L1)
                            {
                                double factor = 1;
                                double lambda = LAMBDA_L1;
                                sdObsDatas[j].GetPhaseModSdf(factor, i, RefSite_Pos, trefpos, out modsd_l1, out modsd_l1_1);
                                double modpcmf_l1_1 = AntennaHeightCorrection(1, 0, LAMBDA_L1, LAMBDA_L2,
                                                            sdObsDatas[j].AEle[i], sdObsDatas[j].BEle[i]);
                                modsd_l1_1 -= modpcmf_l1_1;
                                // Single difference against the reference satellite in cycles,
                                // with modelled range and phase-centre terms removed. delta_N1 is
                                // the change since the last accepted epoch, so a cycle slip shows
                                // up as a jump of about one whole cycle.
                                delta_L1 = sdObsDatas[j].L1[i] - modsd_l1_1 / lambda - (sdObsDatas[j].L1[ref_prn] - modsd_l1_0 / lambda);
                                if (sigsum[i, 0] >= 0)
                                    delta_N1 = delta_L1 - sigsum[i, 4];
                            }

                            if (nFrqCnt == 2 || usedsolvemode == StaticSloveMode.L2)
                            {
                                double factor = IONO_L2;
                                double lambda = LAMBDA_L2;
                                sdObsDatas[j].GetPhaseModSdf(factor, i, RefSite_Pos, trefpos, out modsd_l2, out modsd_l2_1);
                                double modpcmf_l2_1 = AntennaHeightCorrection(0, 1, LAMBDA_L1, LAMBDA_L2,
                                                            sdObsDatas[j].AEle[i], sdObsDatas[j].BEle[i]);
                                modsd_l2_1 -= modpcmf_l2_1;
                                delta_L2 = sdObsDatas[j].L2[i] - modsd_l2_1 / lambda - (sdObsDatas[j].L2[ref_prn] - modsd_l2_0 / lambda);
                                if (rtsum[i, 0] >= 0)
                                    delta_N2 = delta_L2 - rtsum[i, 4];
                            }

                            // The jump limit is the smaller of the configured cycle limit and this
                            // satellite's tolerance, rms times ft, from the previous pass.
                            double cyclelmt_1 = siglmt[i];
                            if (cyclelmt < siglmt[i])
                                cyclelmt_1 = cyclelmt;
                            if (System.Math.Abs(delta_N1) > cyclelmt_1 || System.Math.Abs(delta_N2) > cyclelmt_1)
                            {
                                bool isContinue = false;
                                // A jump right after a good run shorter than el epochs: that short
                                // run is too short to keep, so the satellite is removed from those
                                // epochs and a new ambiguity interval starts here.
                                if (hsg[i] > 0 && hsg[i] < el)
                                {
                                    int backindex = j - hsg[i];
                                    while (backindex < j)
                                    {
                                        if (sdObsDatas[backindex].prnForSolve.Contains(i))
                                        {
                                            sdObsDatas[backindex].prnForSolve.Remove(i);
                                            sigcnt[i]++; cnt[i]--;
                                            if (nFrqCnt == 2)
                                            {
                                                sigcnt[i]++; cnt[i]--;
                                            }

                                            isContinue = true;
                                        }

                                        backindex++;
                                    }

                                    // The interval ends one epoch before the removed run began.
                                    amEnd[i] = j - hsg[i] - 1;
                                    hsg[i] = 1;
                                    cycle_current[i] = 0;	
                                    sigsum[i, 0] = j;
                                    sigsum[i, 4] = delta_L1;
                                    rtsum[i, 0] = j;
                                    rtsum[i, 4] = delta_L2;
                                    delta_N1 = delta_N2 = 0;
                                    if (amEnd[i] - amStart[i] >= el - 1)
                                    {
                                        AmbiguityParm ambipar = new AmbiguityParm(i, amStart[i], amEnd[i]);
                                        AmbiParaUpdated.Add(ambipar);
                                    }

                                    amStart[i] = j;
                                }
                                else
                                {
                                    // A long enough bad run, at least el epochs, is treated as a
                                    // new arc: the bad epochs are removed and the baseline
                                    // restarts at this epoch.
                                    if (cycle_current[i] >= el)
                                    {
                                        isContinue = false;
                                        int backindex = j - cycle_current[i];
                                        while (backindex < j)
                                        {
                                            if (sdObsDatas[backindex].prnForSolve.Contains(i))
                                            {
                                                sdObsDatas[backindex].prnForSolve.Remove(i);
                                                sigcnt[i]++;
                                                if (nFrqCnt == 2)
                                                    sigcnt[i] += 1;
                                                isContinue = true;
                                            }
                                            backindex++;
                                        }

                                        amEnd[i] = j - cycle_current[i] - 1;
                                        hsg[i] = 1;
                                        cycle_current[i] = 0;
                                        sigsum[i, 0] = j;
                                        sigsum[i, 4] = delta_L1;
                                        rtsum[i, 0] = j;
                                        rtsum[i, 4] = delta_L2;
                                        delta_N1 = delta_N2 = 0;
                                        if (amEnd[i] - amStart[i] >= el - 1)
                                        {
                                            AmbiguityParm ambipar = new AmbiguityParm(i, amStart[i], amEnd[i]);
                                            AmbiParaUpdated.Add(ambipar);
                                        }

                                        amStart[i] = j;
                                    }
                                    else
                                    {
                                        cycle_current[i]++;
                                        hsg[i] = 0;	
                                        isContinue = false;
                                        if (System.Math.Abs(delta_N1) > cyclelmt_1)
                                        {
                                            // A jump above the limit but at most 0.7 cycle is
                                            // taken as a repairable slip and rounded; for example
                                            // 0.6 rounds to 1 and is subtracted from all following
                                            // L1 values. Anything larger drops this epoch for the
                                            // satellite.
                                            if (System.Math.Abs(delta_N1) <= 0.7)
                                            {
                                                isContinue = true;
                                                dN1roll[i] = System.Math.Round(delta_N1);
                                                ff1sum[i]++;
                                            }
                                            else
                                            {
                                                if (sdObsDatas[j].prnForSolve.Contains(i))
                                                {
                                                    sdObsDatas[j].prnForSolve.Remove(i);
                                                    // The removal shifts the prnForSolve list down by
                                                    // one, so k is stepped back to avoid skipping the
                                                    // next satellite.
                                                    k--;
                                                }
                                                sigcnt[i]++;
                                                if (nFrqCnt == 2)
                                                    sigcnt[i]++;
                                                continue;
                                            }

                                        }

                                        if (System.Math.Abs(delta_N2) > cyclelmt_1)
                                        {
                                            if (System.Math.Abs(delta_N2) <= 0.7)
                                            {
                                                dN2roll[i] = System.Math.Round(delta_N2);
                                                ff2sum[i]++;
                                            }
                                            else
                                            {
                                                // If L2 must be dropped, the L1 repair already
                                                // recorded for this epoch is undone so the two
                                                // frequencies stay consistent.
                                                if (isContinue)
                                                {
                                                    dN1roll[i] = 0;
                                                    ff1sum[i]--;
                                                }

                                                if (sdObsDatas[j].prnForSolve.Contains(i))
                                                {
                                                    sdObsDatas[j].prnForSolve.Remove(i);
                                                    k--;
                                                }
                                                sigcnt[i]++; if (nFrqCnt == 2)
                                                    sigcnt[i]++;
                                                continue;
                                            }

                                        }
                                    }

                                }

                            }
                            else
                            {
                                // A jump within the limit extends the good run and clears the bad
                                // run.
                                hsg[i]++;
                                cycle_current[i] = 0;
                            }

                            // An interval opens at the first accepted epoch and its end follows
                            // each accepted epoch.
                            if (amStart[i] == -1)
                            {
                                amStart[i] = j;
                            }

                            amEnd[i] = j;
                            // The residual left after rounding goes into the rms sum; dual
                            // frequency adds both squares, and cnt counts two samples per epoch to
                            // match.
                            delta_N1 = delta_N1 - dN1roll[i];
                            delta_N2 = delta_N2 - dN2roll[i];
                            sigrms[i] += delta_N1 * delta_N1 + delta_N2 * delta_N2;
                            sigsum[i, 0] = j;
                            sigsum[i, 4] = delta_L1;
                            rtsum[i, 0] = j;
                            rtsum[i, 4] = delta_L2;
                            dN1current[i] += dN1roll[i];
                            dN2Current[i] += dN2roll[i];

                            // The correction accumulates within a pass, so every later epoch is
                            // shifted by all slips found so far. The phase arrays are edited in
                            // place and the next pass sees the corrected data.
                            sdObsDatas[j].L1[i] -= dN1current[i];
                            sdObsDatas[j].L2[i] -= dN2Current[i];
                            cnt[i]++;
                            if (nFrqCnt == 2)
                                cnt[i]++;
                        }

                        j++;
                    }

                    for (int i = 0; i < amStart.Length; i++)
                    {
                        // Runs still open at the end of the period are kept if they span at least
                        // el epochs; an untouched entry has -1 - -1 = 0, kept only when el is 1 or
                        // less.
                        if (amEnd[i] - amStart[i] >= el - 1)
                        {
                            AmbiguityParm ambipar = new AmbiguityParm(i, amStart[i], amEnd[i]);
                            AmbiParaUpdated.Add(ambipar);
                        }   
                    }

                    AmbiParaUpdated.Sort();
                    for (int i = 0; i < sigold.Length; i++)
                    {
                        sigold[i] += ff1sum[i];
                        rtcnt[i] += ff2sum[i];
                    }

                    bool goout = true;
                    for (int i = 0; i < sigrms.Length; i++)
                    {
                        if (cnt[i] != 0)
                            sigrms[i] = System.Math.Sqrt(sigrms[i] / cnt[i]);
                        else
                            sigrms[i] = siglmt[i] / ft;
                        // Convergence test: the limit used in this pass was last pass's rms times
                        // ft, so a change under 0.001 means the satellite's precision has settled.
                        // Unsettled satellites lose all intervals gathered so far and keep the
                        // whole loop going.
                        if (System.Math.Abs(siglmt[i] - sigrms[i] * ft) >= 0.001)
                        {
                            goout = false;
                            for (int i1 = 0; i1 < AmbiParaUpdated.Count; i1++)
                            {
                                if (AmbiParaUpdated[i1].Prn == i)
                                {
                                    AmbiParaUpdated.RemoveAt(i1);
                                    i1--;
                                }
                            }
                        }
                        else
                        {
                            //已达到精度
                            if (cnt[i] != 0)
                            {
                                // A settled satellite with at least one counted epoch is added to
                                // ppp and skipped in every later pass, so its corrected phases are
                                // not adjusted again.
                                ppp.Add(i);
                            }
                        }
                    }

                    if (goout)
                        break;
                }

                // Only intervals from the last pass survive, since unsettled satellites were
                // stripped of theirs above.
                AmbParmList.AddRange(AmbiParaUpdated);
            }
        }
    }
}
