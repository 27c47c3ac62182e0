/*
 * Estimates the moving site's coordinates from carrier phase by iterated least squares on triple
 * differences, using L1, L2 or both according to usedsolvemode. For each epoch in sdObsDatas that
 * lies in a cycle-slip period with a reference satellite, iTripSolve differences each satellite
 * against its system's reference. It then differences that result against the same satellite's
 * record from the immediately preceding epoch, so only three coordinate corrections remain as
 * unknowns. Robust weights are scaled by the previous pass's sigma0, an optional DGPS prior can
 * join the normal equations, and up to ten passes refine adjustP. On success a
 * StaticSloveTriResult is appended to StaticResultList and MovSite_Pos is overwritten; on failure
 * nothing is recorded.
 */
using System;
using System.Linq;
using Position;
using GPSData;
using QUADATIA.CoordLib;
using Algorithm;

namespace PostProcess
{
    /// <summary>
    /// 基线解算的构造类——调整法
    /// </summary>
    public partial class StaticSloveAd
    {
        #region 调整迭代法解算

        /// <summary>
        /// 构造调整迭代法解算
        /// </summary>
        /// <returns></returns>
        public bool iTripSolve()
        {
            // Wavelength constants in metres; the L1/B1 value scales phase cycles to range, and
            // both values of a system are passed to AntennaHeightCorrection.
            const double gpsWaveL1 = 0.19029367279836487;
            const double gpsWaveL2 = 0.24421021342456825;
            const double cmpWaveB1 = 0.19203948631027648;
            const double cmpWaveB2 = 0.2483493695843067;
            // gloFreFactor divided by the square of a GLONASS channel frequency gives that
            // satellite's f argument for GetPhaseModSdf, so f varies per GLONASS satellite while
            // GPS and BeiDou use fixed literals.
            const double gloFreFactor = 2.4819481764e+18;

            // Shared out-parameters for every non-reference satellite; each GetPhaseModSdf call
            // overwrites them before they are read.
            double[] PhaseMod = null; double PhaseOrg = 0;

            #region variable parameter

            // 各卫星上一历元的L1单差相位残差：[历元, 系数x, 系数y, 系数z, 残差]
            double[,] DualPhaseResi = new double[103, 5];
            // 各卫星上一历元的L2单差相位残差：[历元, 系数x, 系数y, 系数z, 残差]
            double[,] DualPhaseResi_ = new double[103, 5];
            // Std of a triple difference, whose square scales the prior weight, and the output
            // ratio: configured phase std times the GPS L1 wavelength times 2·√2. The factor 2
            // comes from single then epoch differencing, each doubling the variance. Example: std
            // 0.01 cycles gives about 0.00538 m.
            double waveL1 = Staticline.SolveConfig.PhaseStd * gpsWaveL1 * 2 * Math.Sqrt(2);
            // adjustP accumulates each pass's correction and is the point at which every model
            // term is evaluated; MovSite_Pos is only written after a successful solve.
            Position.SpatialPosition adjustP = MovSite_Pos.Clone();
            // Every pass either returns false or assigns Qx, so any path that reaches the result
            // section has set it at least once.
            Matrix Qx = new Matrix();

            // refL1Index, refL2Index and refL5Index hold the GPS, GLONASS and BeiDou reference
            // PRNs copied from RefSate, RefSateGlo and RefSateCmp of the epoch's period; -1 means
            // that system has none.
            int refL1Index = -1;
            int refL2Index = -1;
            int refL5Index = -1;
            double sigma0 = 35;// 每次迭代解算后计算单位权中误差用于统计检验,初始置为35，使所以的历元都满足条件
            double sigma0_ = 0;                    // 残差的平方和
            double u = 0;                          // 加权残差的平方和
            int v = 0;                             // 观测的个数
            // Counts triple differences that got zero weight in the current pass; it is reset each
            // pass and not read later in this method.
            int GrossErrorDeleteCount = 0;
            #endregion
            // Each pass rebuilds the normal equations at the current adjustP, because the design
            // coefficients and modeled terms depend on it; if ten passes run without converging,
            // the last estimate is used as is.
            for (int time = 0; time < 10; time++)
            {
                #region initial
                // sigma0 is not reset here, so the posterior value from the previous pass
                // standardises this pass's residuals.
                v = 0;
                GrossErrorDeleteCount = 0;
                sigma0_ = 0;
                u = 0;

                // NN, the weighted right side W and the unweighted vector vv (sum of BᵀL) are
                // summed over every accepted triple difference; B, Ln and P are one-row buffers
                // reused for each one.
                Matrix NN = new Matrix(3, 3);
                Matrix W = new Matrix(3, 1);
                Matrix vv = new Matrix(3, 1);
                Matrix B = new Matrix(1, 3);
                Matrix Ln = new Matrix(1, 1);
                Matrix P = new Matrix(1, 1);

                #endregion

                #region calculate matrix NN Ww
                // Remembers the period of the last processed epoch. Starting at -1 guarantees a
                // reset at the first usable epoch, which also replaces the arrays' initial zeros
                // with -1.
                int dicunduanNum = -1;
                int i;
                for (i = 0; i < sdObsDatas.Count; i++)
                {

                    int curCunduanNum = -1;
                    // Linear search for the period whose inclusive StartIndex..EndIndex range
                    // holds epoch index i; if ranges overlap, the first match wins.
                    for (int dicunIn = 0; dicunIn < m_StaPeriodList.Count; dicunIn++)
                    {
                        if (i >= m_StaPeriodList[dicunIn].StartIndex && i <= m_StaPeriodList[dicunIn].EndIndex)
                        {
                            curCunduanNum = dicunIn;
                            break;
                        }
                    }

                    if (curCunduanNum == -1)
                    {

                        continue;
                    }

                    // All three systems lack a reference in this period, so no difference can be
                    // formed.
                    if (m_StaPeriodList[curCunduanNum].RefSate == -1 && m_StaPeriodList[curCunduanNum].RefSateGlo == -1 && m_StaPeriodList[curCunduanNum].RefSateCmp == -1)
                    {//当前周跳范围没有基准星
                        continue;
                    }

                    refL1Index = m_StaPeriodList[curCunduanNum].RefSate;
                    refL2Index = m_StaPeriodList[curCunduanNum].RefSateGlo;
                    refL5Index = m_StaPeriodList[curCunduanNum].RefSateCmp;
                    if (curCunduanNum != dicunduanNum)
                    {
                        // 进入新的周跳段，上一历元的残差记录全部作废
                        for (int j = 0; j < 103; j++)
                        {
                            DualPhaseResi[j, 0] = -1;
                            DualPhaseResi_[j, 0] = -1;
                        }

                        dicunduanNum = curCunduanNum;
                    }

                    double f;
                    double wetdiff;
                    double waveLen;

                    // The L1 pass runs in every mode except L2, and the L2 pass in every mode
                    // except L1. A combined mode therefore adds both frequencies into the same
                    // normal equations, with their records kept apart in DualPhaseResi and
                    // DualPhaseResi_.
                    if (usedsolvemode != StaticSloveMode.L2)
                    {// L1相位
                        double[] refGpsMod = new double[3]; double refGpsOrg = 0;
                        double[] refGloMod = new double[3]; double refGloOrg = 0;
                        double[] refCmpMod = new double[3]; double refCmpOrg = 0;

                        #region 组合基准观测值残差

                        // These flags record which systems have their reference observed this
                        // epoch; a non-reference satellite is used only if its own system's flag
                        // is set.
                        bool isRefGpsInPhaseOrgPrn = false;
                        bool isRefGloInPhaseOrgPrn = false;
                        bool isRefCmpInPhaseOrgPrn = false;
                        double gloWaveL1 = 0;
                        // GetPhaseModSdf gives the reference's coefficient row and its modeled
                        // term at adjustP. The AntennaHeightCorrection value is subtracted from
                        // that term, as it is for every other satellite below.
                        if (sdObsDatas[i].prnForSolve.Contains(refL1Index))
                        {
                            f = 1;
                            sdObsDatas[i].GetPhaseModSdf(f, refL1Index, RefSite_Pos, adjustP, out refGpsMod, out refGpsOrg);
                            wetdiff = AntennaHeightCorrection(1, 0, gpsWaveL1, gpsWaveL2, sdObsDatas[i].AEle[refL1Index], sdObsDatas[i].BEle[refL1Index]);
                            refGpsOrg -= wetdiff;

                            isRefGpsInPhaseOrgPrn = true;
                        }


                        if (sdObsDatas[i].prnForSolve.Contains(refL2Index))
                        {
                            // The reference's channel selects both its f and gloWaveL1; gloWaveL1
                            // is later used only for the reference term of each GLONASS
                            // difference.
                            int channel = (int)((BaseObsData)sdObsDatas[i]).channel[refL2Index];
                            f = gloFreFactor / (Constant.GetGloL1Fre(channel) * Constant.GetGloL1Fre(channel));
                            sdObsDatas[i].GetPhaseModSdf(f, refL2Index, RefSite_Pos, adjustP, out refGloMod, out refGloOrg);
                            wetdiff = AntennaHeightCorrection(1, 0, Constant.GetGloL1B1(channel), Constant.GetGloL2B2(channel), sdObsDatas[i].AEle[refL2Index], sdObsDatas[i].BEle[refL2Index]);
                            refGloOrg -= wetdiff;
                            gloWaveL1 = Constant.GetGloL1B1(channel);

                            isRefGloInPhaseOrgPrn = true;
                        }

                        if (sdObsDatas[i].prnForSolve.Contains(refL5Index))
                        {
                            f = 1.0184327918525378;
                            sdObsDatas[i].GetPhaseModSdf(f, refL5Index, RefSite_Pos, adjustP, out refCmpMod, out refCmpOrg);
                            wetdiff = AntennaHeightCorrection(1, 0, cmpWaveB1, cmpWaveB2, sdObsDatas[i].AEle[refL5Index], sdObsDatas[i].BEle[refL5Index]);
                            refCmpOrg -= wetdiff;

                            isRefCmpInPhaseOrgPrn = true;
                        }

                        // This continue leaves the epoch loop, so in a combined mode the L2 pass
                        // of this epoch is skipped too. With no records written, the next epoch
                        // finds a gap of two and forms no triple differences.
                        if (!isRefGpsInPhaseOrgPrn && !isRefGloInPhaseOrgPrn && !isRefCmpInPhaseOrgPrn)
                        {
                            continue;
                        }
                        #endregion

                        for (int j = 0; j < sdObsDatas[i].prnForSolve.Count; j++)
                        {
                            int curPrn = sdObsDatas[i].prnForSolve[j];
                            // Reference satellites of all three systems serve as the subtrahend
                            // and are not differenced themselves.
                            if (curPrn == refL1Index || curPrn == refL2Index || curPrn == refL5Index) { continue; }

                            double[] sdMod = new double[3];
                            double sdResi = 0;
                            // PRN ranges select the system: below 35 is GPS, 36 to 66 is GLONASS,
                            // above 67 is BeiDou. PRNs exactly 35 or 67, and satellites whose
                            // system lacks a reference this epoch, reach the final else and leave
                            // no record.
                            if (curPrn < 35 && isRefGpsInPhaseOrgPrn)
                            {//GPS
                                f = 1;
                                sdObsDatas[i].GetPhaseModSdf(f, curPrn, RefSite_Pos, adjustP, out PhaseMod, out PhaseOrg);
                                wetdiff = AntennaHeightCorrection(1, 0, gpsWaveL1, gpsWaveL2, sdObsDatas[i].AEle[curPrn], sdObsDatas[i].BEle[curPrn]);
                                PhaseOrg -= wetdiff;

                                // The between-satellite difference of the coefficient rows; after
                                // epoch differencing it becomes one row of B.
                                sdMod[0] = PhaseMod[0] - refGpsMod[0];
                                sdMod[1] = PhaseMod[1] - refGpsMod[1];
                                sdMod[2] = PhaseMod[2] - refGpsMod[2];

                                waveLen = gpsWaveL1;
                                // Observed minus modeled range difference to the reference, in
                                // metres: wavelength times phase cycles minus the corrected
                                // modeled term, for the satellite and for the reference. Constant
                                // phase ambiguities remain in it and cancel in the epoch
                                // difference below.
                                sdResi = waveLen * ((BaseObsData)sdObsDatas[i]).L1[curPrn] - PhaseOrg - (waveLen * ((BaseObsData)sdObsDatas[i]).L1[refL1Index] - refGpsOrg);
                            }
                            else if (curPrn > 35 && curPrn < 67 && isRefGloInPhaseOrgPrn)
                            {//Glonass
                                int channel = (int)((BaseObsData)sdObsDatas[i]).channel[curPrn];
                                f = gloFreFactor / (Constant.GetGloL1Fre(channel) * Constant.GetGloL1Fre(channel));
                                sdObsDatas[i].GetPhaseModSdf(f, curPrn, RefSite_Pos, adjustP, out PhaseMod, out PhaseOrg);
                                wetdiff = AntennaHeightCorrection(1, 0, Constant.GetGloL1B1(channel), Constant.GetGloL2B2(channel), sdObsDatas[i].AEle[curPrn], sdObsDatas[i].BEle[curPrn]);
                                PhaseOrg -= wetdiff;

                                sdMod[0] = PhaseMod[0] - refGloMod[0];
                                sdMod[1] = PhaseMod[1] - refGloMod[1];
                                sdMod[2] = PhaseMod[2] - refGloMod[2];

                                waveLen = Constant.GetGloL1B1(channel);
                                // The satellite's own channel wavelength scales its phase, while
                                // the reference phase uses gloWaveL1 from the reference channel.
                                sdResi = waveLen * ((BaseObsData)sdObsDatas[i]).L1[curPrn] - PhaseOrg - (gloWaveL1 * ((BaseObsData)sdObsDatas[i]).L1[refL2Index] - refGloOrg);
                            }
                            else if (curPrn > 67 && isRefCmpInPhaseOrgPrn)
                            {//CMP
                                f = 1.0184327918525378;
                                sdObsDatas[i].GetPhaseModSdf(f, curPrn, RefSite_Pos, adjustP, out PhaseMod, out PhaseOrg);
                                wetdiff = AntennaHeightCorrection(1, 0, cmpWaveB1, cmpWaveB2, sdObsDatas[i].AEle[curPrn], sdObsDatas[i].BEle[curPrn]);
                                PhaseOrg -= wetdiff;

                                sdMod[0] = PhaseMod[0] - refCmpMod[0];
                                sdMod[1] = PhaseMod[1] - refCmpMod[1];
                                sdMod[2] = PhaseMod[2] - refCmpMod[2];

                                waveLen = cmpWaveB1;
                                sdResi = waveLen * ((BaseObsData)sdObsDatas[i]).L1[curPrn] - PhaseOrg - (waveLen * ((BaseObsData)sdObsDatas[i]).L1[refL5Index] - refCmpOrg);
                            }
                            else
                            {
                                continue;
                            }

                            // A triple difference forms only if the same PRN was recorded at
                            // exactly the previous epoch index. The -1 check matters at i = 0,
                            // where 0 minus -1 also equals 1. Example: a record from epoch 41
                            // pairs with epoch 42, but one from epoch 40 does not.
                            if (i - DualPhaseResi[curPrn, 0] == 1 && DualPhaseResi[curPrn, 0] != -1)
                            {//相邻历元
                                double resiDiff = sdResi - DualPhaseResi[curPrn, 4];
                                // The weight is CalPxishu_Yang of the residual difference divided
                                // by sigma0, with 2.5 and the configured tolerance. In the first
                                // pass, with sigma0 at 35, a 0.35 m difference gives sigma_ =
                                // 0.01.
                                double sigma_ = resiDiff / sigma0;
                                double grossErrorTolerance = Staticline.SolveConfig.GrossErrorTolerance;
                                P[0, 0] = 1 * Constant.CalPxishu_Yang(sigma_, 2.5, grossErrorTolerance);

                                // A zero weight keeps the observation out of the sums and out of
                                // v. The record below is still updated, so the next epoch can pair
                                // with this one.
                                if (P[0, 0] == 0)
                                {
                                    GrossErrorDeleteCount++;
                                }
                                else
                                {
                                    // sigma0_ collects LᵀL and u collects LᵀPL; both are reduced
                                    // to residual sums after the solve.
                                    sigma0_ += resiDiff * resiDiff;
                                    u += resiDiff * P[0, 0] * resiDiff;
                                    // The B row is this epoch's sdMod minus the one stored for the
                                    // previous epoch of the same PRN.
                                    B[0, 0] = sdMod[0] - DualPhaseResi[curPrn, 1];
                                    B[0, 1] = sdMod[1] - DualPhaseResi[curPrn, 2];
                                    B[0, 2] = sdMod[2] - DualPhaseResi[curPrn, 3];
                                    Ln[0, 0] = resiDiff;
                                    NN += B.Transpose() * P * B;
                                    W += B.Transpose() * P * Ln;
                                    vv += B.Transpose() * Ln;
                                    v++;
                                }
                            }

                            // Written for every satellite that got this far, accepted or not,
                            // replacing its previous entry.
                            DualPhaseResi[curPrn, 0] = i;
                            DualPhaseResi[curPrn, 1] = sdMod[0];
                            DualPhaseResi[curPrn, 2] = sdMod[1];
                            DualPhaseResi[curPrn, 3] = sdMod[2];
                            DualPhaseResi[curPrn, 4] = sdResi;
                        }
                    }

                    // Mirrors the L1 pass with L2 phases, L2/B2 wavelengths, the 0,1 selector for
                    // AntennaHeightCorrection and other f values. It writes to DualPhaseResi_, so
                    // L1 and L2 triple differences are never paired with each other.
                    if (usedsolvemode != StaticSloveMode.L1)
                    {// L2相位
                        double[] refGpsMod = new double[3]; double refGpsOrg = 0;
                        double[] refGloMod = new double[3]; double refGloOrg = 0;
                        double[] refCmpMod = new double[3]; double refCmpOrg = 0;

                        #region 组合基准观测值残差

                        bool isRefGpsInPhaseOrgPrn = false;
                        bool isRefGloInPhaseOrgPrn = false;
                        bool isRefCmpInPhaseOrgPrn = false;
                        double gloWaveL2 = 0;
                        if (sdObsDatas[i].prnForSolve.Contains(refL1Index))
                        {
                            f = 1.6469444444444445;
                            sdObsDatas[i].GetPhaseModSdf(f, refL1Index, RefSite_Pos, adjustP, out refGpsMod, out refGpsOrg);
                            wetdiff = AntennaHeightCorrection(0, 1, gpsWaveL1, gpsWaveL2, sdObsDatas[i].AEle[refL1Index], sdObsDatas[i].BEle[refL1Index]);
                            refGpsOrg -= wetdiff;

                            isRefGpsInPhaseOrgPrn = true;
                        }

                        if (sdObsDatas[i].prnForSolve.Contains(refL2Index))
                        {
                            int channel = (int)((BaseObsData)sdObsDatas[i]).channel[refL2Index];
                            f = gloFreFactor / (Constant.GetGloL2Fre(channel) * Constant.GetGloL2Fre(channel));
                            sdObsDatas[i].GetPhaseModSdf(f, refL2Index, RefSite_Pos, adjustP, out refGloMod, out refGloOrg);
                            wetdiff = AntennaHeightCorrection(0, 1, Constant.GetGloL1B1(channel), Constant.GetGloL2B2(channel), sdObsDatas[i].AEle[refL2Index], sdObsDatas[i].BEle[refL2Index]);
                            refGloOrg -= wetdiff;
                            // The reference channel's L2 wavelength, used with each GLONASS
                            // satellite's own L2 wavelength below.
                            gloWaveL2 = Constant.GetGloL2B2(channel);

                            isRefGloInPhaseOrgPrn = true;
                        }

                        if (sdObsDatas[i].prnForSolve.Contains(refL5Index))
                        {
                            f = 1.7032461936225223;
                            sdObsDatas[i].GetPhaseModSdf(f, refL5Index, RefSite_Pos, adjustP, out refCmpMod, out refCmpOrg);
                            wetdiff = AntennaHeightCorrection(0, 1, cmpWaveB1, cmpWaveB2, sdObsDatas[i].AEle[refL5Index], sdObsDatas[i].BEle[refL5Index]);
                            refCmpOrg -= wetdiff;

                            isRefCmpInPhaseOrgPrn = true;
                        }

                        if (!isRefGpsInPhaseOrgPrn && !isRefGloInPhaseOrgPrn && !isRefCmpInPhaseOrgPrn)
                        {
                            // Same skip as in the L1 pass; here only the rest of this epoch is
                            // lost.
                            continue;
                        }
                        #endregion

                        for (int j = 0; j < sdObsDatas[i].prnForSolve.Count; j++)
                        {
                            int curPrn = sdObsDatas[i].prnForSolve[j];
                            if (curPrn == refL1Index || curPrn == refL2Index || curPrn == refL5Index) { continue; }

                            double[] sdMod = new double[3];
                            double sdResi = 0;
                            if (curPrn < 35 && isRefGpsInPhaseOrgPrn)
                            {//GPS
                                f = 1.6469444444444445;
                                sdObsDatas[i].GetPhaseModSdf(f, curPrn, RefSite_Pos, adjustP, out PhaseMod, out PhaseOrg);
                                wetdiff = AntennaHeightCorrection(0, 1, gpsWaveL1, gpsWaveL2, sdObsDatas[i].AEle[curPrn], sdObsDatas[i].BEle[curPrn]);
                                PhaseOrg -= wetdiff;

                                sdMod[0] = PhaseMod[0] - refGpsMod[0];
                                sdMod[1] = PhaseMod[1] - refGpsMod[1];
                                sdMod[2] = PhaseMod[2] - refGpsMod[2];

                                waveLen = gpsWaveL2;
                                sdResi = waveLen * ((BaseObsData)sdObsDatas[i]).L2[curPrn] - PhaseOrg - (waveLen * ((BaseObsData)sdObsDatas[i]).L2[refL1Index] - refGpsOrg);
                            }
                            else if (curPrn > 35 && curPrn < 67 && isRefGloInPhaseOrgPrn)
                            {//Glonass
                                int channel = (int)((BaseObsData)sdObsDatas[i]).channel[curPrn];
                                f = gloFreFactor / (Constant.GetGloL2Fre(channel) * Constant.GetGloL2Fre(channel));
                                sdObsDatas[i].GetPhaseModSdf(f, curPrn, RefSite_Pos, adjustP, out PhaseMod, out PhaseOrg);
                                wetdiff = AntennaHeightCorrection(0, 1, Constant.GetGloL1B1(channel), Constant.GetGloL2B2(channel), sdObsDatas[i].AEle[curPrn], sdObsDatas[i].BEle[curPrn]);
                                PhaseOrg -= wetdiff;

                                sdMod[0] = PhaseMod[0] - refGloMod[0];
                                sdMod[1] = PhaseMod[1] - refGloMod[1];
                                sdMod[2] = PhaseMod[2] - refGloMod[2];

                                waveLen = Constant.GetGloL2B2(channel);
                                sdResi = waveLen * ((BaseObsData)sdObsDatas[i]).L2[curPrn] - PhaseOrg - (gloWaveL2 * ((BaseObsData)sdObsDatas[i]).L2[refL2Index] - refGloOrg);
                            }
                            else if (curPrn > 67 && isRefCmpInPhaseOrgPrn)
                            {//CMP
                                f = 1.7032461936225223;
                                sdObsDatas[i].GetPhaseModSdf(f, curPrn, RefSite_Pos, adjustP, out PhaseMod, out PhaseOrg);
                                wetdiff = AntennaHeightCorrection(0, 1, cmpWaveB1, cmpWaveB2, sdObsDatas[i].AEle[curPrn], sdObsDatas[i].BEle[curPrn]);
                                PhaseOrg -= wetdiff;

                                sdMod[0] = PhaseMod[0] - refCmpMod[0];
                                sdMod[1] = PhaseMod[1] - refCmpMod[1];
                                sdMod[2] = PhaseMod[2] - refCmpMod[2];

                                waveLen = cmpWaveB2;
                                sdResi = waveLen * ((BaseObsData)sdObsDatas[i]).L2[curPrn] - PhaseOrg - (waveLen * ((BaseObsData)sdObsDatas[i]).L2[refL5Index] - refCmpOrg);
                            }
                            else
                            {
                                continue;
                            }

                            // Same adjacency test and weighting as the L1 pass, applied to the L2
                            // records.
                            if (i - DualPhaseResi_[curPrn, 0] == 1 && DualPhaseResi_[curPrn, 0] != -1)
                            {//相邻历元
                                double resiDiff = sdResi - DualPhaseResi_[curPrn, 4];
                                double sigma_ = resiDiff / sigma0;
                                double grossErrorTolerance = Staticline.SolveConfig.GrossErrorTolerance;
                                P[0, 0] = 1 * Constant.CalPxishu_Yang(sigma_, 2.5, grossErrorTolerance);

                                if (P[0, 0] == 0)
                                {
                                    GrossErrorDeleteCount++;
                                }
                                else
                                {
                                    sigma0_ += resiDiff * resiDiff;
                                    u += resiDiff * P[0, 0] * resiDiff;
                                    B[0, 0] = sdMod[0] - DualPhaseResi_[curPrn, 1];
                                    B[0, 1] = sdMod[1] - DualPhaseResi_[curPrn, 2];
                                    B[0, 2] = sdMod[2] - DualPhaseResi_[curPrn, 3];
                                    Ln[0, 0] = resiDiff;
                                    NN += B.Transpose() * P * B;
                                    W += B.Transpose() * P * Ln;
                                    vv += B.Transpose() * Ln;
                                    v++;
                                }
                            }

                            DualPhaseResi_[curPrn, 0] = i;
                            DualPhaseResi_[curPrn, 1] = sdMod[0];
                            DualPhaseResi_[curPrn, 2] = sdMod[1];
                            DualPhaseResi_[curPrn, 3] = sdMod[2];
                            DualPhaseResi_[curPrn, 4] = sdResi;
                        }
                    }

                }
                #endregion

                // Any exception from inversion or matrix arithmetic makes the method return false
                // without recording a result or touching MovSite_Pos.
                try
                {
                    #region 先验值处理奇异方阵
                    //如果有先验值则引入先验方差阵
                    if (IsQuickMode && DgpsPosition != null && DgpsCovariance != null && DgpsCovariance.Columns == 3 && DgpsCovariance.Rows == 3)
                    {
                        // The DGPS position enters as a direct observation of the coordinates,
                        // with weight equal to the inverse covariance times waveL1². A covariance
                        // of waveL1² on the diagonal thus weighs like one triple difference of
                        // weight 1. vv receives LL unweighted.
                        Matrix PP = DgpsCovariance.InvertGaussJordan() * (waveL1 * waveL1);
                        Matrix LL = new Matrix(3, 1);
                        LL[0, 0] = DgpsPosition.x - adjustP.x;
                        LL[1, 0] = DgpsPosition.y - adjustP.y;
                        LL[2, 0] = DgpsPosition.z - adjustP.z;
                        NN = NN + PP;
                        W = W + PP * LL;
                        vv = vv + LL;
                    }
                    #endregion

                    #region 解算矩阵获得坐标改正数
                    // The correction x = NN⁻¹W is added to adjustP, and its norm XYZ is the
                    // convergence test.
                    Matrix NNi = NN.InvertGaussJordan();
                    Matrix vi = NNi * W;
                    adjustP.x += vi[0, 0];
                    adjustP.y += vi[1, 0];
                    adjustP.z += vi[2, 0];

                    double XYZ = Math.Sqrt(vi[0, 0] * vi[0, 0] + vi[1, 0] * vi[1, 0] + vi[2, 0] * vi[2, 0]);

                    // Weighted residual sum v'Pv = L'PL − W'x, turned into the unit-weight error
                    // with v − 3 degrees of freedom. This needs more than 3 accepted observations,
                    // otherwise the solve fails.
                    u -= (W.Transpose() * vi)[0, 0];
                    if (v <= 3) return false;
                    u = Math.Sqrt(u / (v - 3));
                    // The inverse normal matrix scaled by the squared unit-weight error; it
                    // becomes the coordinate covariance in the result.
                    Qx = NNi * u * u;

                    // sigma0_ becomes sqrt((LᵀL − (BᵀL)ᵀx)/v), dividing by v rather than v − 3,
                    // and standardises residuals in the next pass.
                    sigma0_ -= (vv.Transpose() * vi)[0, 0];
                    sigma0_ = Math.Sqrt(sigma0_ / v);
                    sigma0 = sigma0_;//后验定权
                    // adjustP already includes this last correction when the loop stops.
                    if (XYZ < 0.001)
                    {
                        break;
                    }
                    #endregion
                }
                catch (Exception)
                {
                    return false;
                }
            }

            #region 记录结果

            StaticSloveTriResult sloveResult = new StaticSloveTriResult();
            sloveResult.SolveMode = usedsolvemode;

            // Any mode other than L1 or L2 is recorded as L1L2.
            if (sloveResult.SolveMode != StaticSloveMode.L1 && sloveResult.SolveMode != StaticSloveMode.L2)
                sloveResult.SolveMode = StaticSloveMode.L1L2;
            // Baseline components run from the reference site to the solved moving site, with Qx
            // copied as their covariance.
            sloveResult.DX = adjustP.x - RefSite_Pos.x;
            sloveResult.DY = adjustP.y - RefSite_Pos.y;
            sloveResult.DZ = adjustP.z - RefSite_Pos.z;
            sloveResult.DXYZ = new Matrix(Qx);

            Position.GeoPosition GPos = adjustP.ConvertToGeoPosition();
            // Jacobian from XYZ to the local x, y, H frame at the solved position, so DxyH =
            // J·Q·Jᵀ propagates the covariance.
            Matrix Qxyh = Position.PositionTransform.GetXYZToxyHDiffMatrix(GPos);
            sloveResult.DxyH = Qxyh * sloveResult.DXYZ * Qxyh.Transpose();

            // 3. 总体精度评估            
            sloveResult.StdPos = Math.Sqrt(sloveResult.DXYZ[0, 0] + sloveResult.DXYZ[1, 1] + sloveResult.DXYZ[2, 2]);
            sloveResult.Linelength = Math.Sqrt(sloveResult.DX * sloveResult.DX + sloveResult.DY * sloveResult.DY + sloveResult.DZ * sloveResult.DZ);
            // Relative error in parts per million: a StdPos of 0.01 m over a 10 km baseline gives
            // 1. A zero-length baseline gives infinity or NaN here and in StdLength, not an
            // exception.
            sloveResult.RalitiveError = sloveResult.StdPos / sloveResult.Linelength * 1000000;
            // Propagates the covariance to the length through the unit direction (DX/L, DY/L,
            // DZ/L), using only the diagonal of DXYZ.
            sloveResult.StdLength = Math.Sqrt(sloveResult.DX * sloveResult.DX / sloveResult.Linelength / sloveResult.Linelength * sloveResult.DXYZ[0, 0] +
                sloveResult.DY * sloveResult.DY / sloveResult.Linelength / sloveResult.Linelength * sloveResult.DXYZ[1, 1] +
                sloveResult.DZ * sloveResult.DZ / sloveResult.Linelength / sloveResult.Linelength * sloveResult.DXYZ[2, 2]);

            //计算水平长度
            Position.PlanePosition fromP = new Position.PlanePosition();
            Position.PlanePosition toP = new Position.PlanePosition();

            Position.GeoPosition GeoP = RefSite_Pos.ConvertToGeoPosition();

            // Both ends are converted with the project's datum and projection parameters; the
            // difference of their u values is the height part removed from the slope length.
            Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar,
                Staticline.ProDoc.ProInfo.myTempPar, GeoP.b, GeoP.l, GeoP.h,
                   ref fromP.n, ref fromP.e, ref fromP.u);
            Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar,
                Staticline.ProDoc.ProInfo.myTempPar, GPos.b, GPos.l, GPos.h,
                   ref toP.n, ref toP.e, ref toP.u);
            // Horizontal length is sqrt(L² − Δu²); if Δu exceeds L, the square root yields NaN.
            sloveResult.Linelength_Hori = Math.Sqrt(sloveResult.Linelength * sloveResult.Linelength
                - (toP.u - fromP.u) * (toP.u - fromP.u));
            // 4. 残差统计
            sloveResult.nFree = v - 3;
            // FCB is the squared unit-weight error of the last pass over waveL1², the prior
            // triple-difference variance; u equal to waveL1 gives 1. Rms is the last unweighted
            // sigma0.
            sloveResult.FCB = u * u / (waveL1 * waveL1);
            sloveResult.Rms = sigma0;
            // Appended, not replaced, so each successful call adds one entry.
            Staticline.SolveResultManage.StaticResultList.Add(sloveResult);

            #endregion

            // Written only after success, so a failed solve leaves MovSite_Pos at its input value.
            MovSite_Pos.x = RefSite_Pos.x + sloveResult.DX;
            MovSite_Pos.y = RefSite_Pos.y + sloveResult.DY;
            MovSite_Pos.z = RefSite_Pos.z + sloveResult.DZ;

            return true;
        }


        #endregion
    }
}
