/*
 * Computes float ambiguities and position corrections for stop-and-go data by an iterated,
 * weighted least-squares fit of single-differenced carrier phase. Each of up to ten passes walks
 * every epoch of sdObsList and forms satellite-minus-reference observations for each satellite
 * group. It weights them from residuals scaled by the previous pass's RMS and builds normal
 * equations with three position unknowns plus one column per ambiguity, or two per ambiguity in
 * L1L2. Stop epochs are reduced as one block and moving epochs one at a time; both feed a single
 * ambiguity-only system whose solution is back-substituted into Parkpos and RefpositionBUfferList.
 * Ambiguities with too few observations are dropped and the pass is rerun, and the loop ends early
 * once the RMS settles; the float list and the final inverse go to mStaticResultManage.
 */
using System;
using System.Collections.Generic;

namespace PostProcess
{
    public partial class StopGOSlove
    {
        /// <summary>
        /// Builds and iterates a float solution for all stop-and-go ambiguities of the mode given.
        /// It appends the result to mStaticResultManage.StaticResultList and returns true. It returns false
        /// when Lc is asked for without an Lw fixed result, when no ambiguity is left, or when the
        /// reduced normal matrix cannot be inverted.
        /// </summary>
        public bool iFloatSolve(StaticSloveMode SolvModeUsed) {
            
            // Wavelength2_Used holds the reference satellite's combined wavelength in the group
            // that uses per-channel GetGloL1Fre/GetGloL2Fre values, and WavelengthGlo_Used holds
            // the current satellite's; the two can differ, which is why the observation for that
            // group carries an extra correction term.
            double Wavelength1_Used = 0.0;
            double Wavelength2_Used = 0.0;
            double WavelengthGlo_Used = 0.0;
            double Wavelength3_Used = 0.0;
            // r21 and r21_2 are reassigned inside every Lc branch before they are read, and the
            // last value set also scales the ambiguity column of the Lc design row, so these
            // starting values only match the first group's Lc constants.
            double r21 = 0.5620437956204379;
            double ioef1_Used = 0.0;
            double ioef2_Used = 0.0;
            double ioef3_Used = 0.0;
            double r21_2 = 1.983683984542722;
            //根据所使用的系数求出所要求解的次浮点模糊度解
            
            StaticSloveMode SolveMode = SolvModeUsed;
            // The result object collects everything for this mode: the float ambiguity list, the
            // residual list of the last pass and the final inverse matrix; it is only published
            // when the method reaches its end.
            StaticSloveFloatResult staticFloatResult = new StaticSloveFloatResult();
            staticFloatResult.SolveMode = SolvModeUsed;

            #region 构造静态浮点解结果
            // One float ambiguity per mTotProResultList entry, with times taken from the epochs at its
            // start and end indices.
            for (int i = 0; i < this.mTotProResultList.Count; ++i)
            {
                AmresultInfo fod = new AmresultInfo();
                fod.Prn = this.mTotProResultList[i].Prn;
                fod.StartIndex = this.mTotProResultList[i].StartIndex;
                fod.EndIndex = this.mTotProResultList[i].EndIndex;
                // Start and end times come from the sdObsList epochs at the entry's index range,
                // so StartIndex and EndIndex must be valid indices into sdObsList.
                fod.StartGpsTime = this.sdObsList[fod.StartIndex].EpochTime.Clone();
                fod.EndGpsTime = this.sdObsList[fod.EndIndex].EpochTime.Clone();
                staticFloatResult.AmFloatList.Add(fod);
            }
            #endregion

            // Read once up front; only the Lc mode needs it (it returns false without it) and
            // looks up each satellite's fixed Lw ambiguity from it by PRN and epoch range, while
            // the other modes never dereference it.
            StaticSloveFixedResult fixedResultLw = this.mStaticResultManage.GetFixedResult(StaticSloveMode.Lw);

            #region 求解系数

            // A0/B0 combine L1 and L2 phase for PRNs below 35, C0/D0 for PRNs 36 to 66, and E0/F0
            // for PRNs above 67; the same pair is used for the modelled term, the observation and
            // the GetZpdInit call of that group.
            double A0 = 0;
            double B0 = 0;
            double C0 = 0;
            double D0 = 0;
            double E0 = 0;
            double F0 = 0;
            // L1L2 uses the L1 pair here for the first block of each epoch; its second block is
            // built with hard-coded (0, 1) coefficients instead.
            if (SolveMode == StaticSloveMode.L1 || SolveMode == StaticSloveMode.L1L2)
            { A0 = 1; B0 = 0; C0 = 1; D0 = 0; E0 = 1; F0 = 0; }
                
            else if (SolveMode == StaticSloveMode.L2)
            { A0 = 0; B0 = 1; C0 = 0; D0 = 1; E0 = 0; F0 = 1; }
                
            else if (SolveMode == StaticSloveMode.Lw)
            { A0 = 1; B0 = -1; C0 = 1; D0 = -1; E0 = 1; F0 = -1; }
                
            else if (SolveMode == StaticSloveMode.Ln)
            { A0 = 1; B0 = 1; C0 = 1; D0 = 1; E0 = 1; F0 = 1; }
                
            else if (SolveMode == StaticSloveMode.Lc)
            {
                if (fixedResultLw != null)
                {
                    // C0 and D0 stay zero in Lc because they are recomputed for each reference and
                    // each satellite of the 36–66 group from that satellite's own channel values
                    // before they are used.
                    A0 = 2.54572778016316; B0 = -1.983683984542722; C0 = 0; D0 = 0; E0 = 2.4871683136169254; F0 = -1.9232363106605321; 
                }
                else
                {
                    return false;
                }
            }

            // These combined wavelengths turn combined phase cycles into metres and become the
            // ambiguity coefficient in the design row; they are fixed for the whole run, unlike
            // the per-channel values of the 36–66 group.
            Wavelength1_Used = StaticSloveAd.GetCombinedWavelength(A0, B0, 1.57542e+09, 1.2276e+09);
            Wavelength3_Used = StaticSloveAd.GetCombinedWavelength(E0, F0, 1.561098e+09, 1.20714e+09);
            // The ioef values are passed to GetPhaseModSdf for the reference and for each
            // satellite of the same group, so both sides of a single difference are modelled with
            // the same coefficient.
            ioef1_Used = StaticSloveAd.GetCombinedIoef(A0, B0, 1.57542e+09, 1.2276e+09);
            ioef3_Used = StaticSloveAd.GetCombinedIoef(E0, F0, 1.561098e+09, 1.20714e+09);
            // FinalDAm keeps the inverse from the last pass that reached the solve step; it is
            // copied into the result after the loop.
            Algorithm.Matrix FinalDAm = new Algorithm.Matrix();
            #endregion

            #region 迭代求浮点模糊度与基线值
            // Reference satellites are overwritten for each epoch from the StaticSolvePeriodList
            // entry that contains it; -1 marks a group with no reference in that period.
            int RefSat = -1;
            int RefSatGlo = -1;
            int RefSatCmp = -1;
            int PrN;  //观测卫星号
            // GrossErrorRms starts at 35.0 and is replaced by each pass's total RMS, so the first
            // pass scales residuals loosely and later passes scale them by the fit that was
            // actually reached.
            double GrossErrorRms = 35.0;    //每一次计算的方差大小
            double Total_Rms = 0.0;
            double Total_P_Rms = 0.0;
            double RMS;
            double Tol;
            double Px_Yang;

            // Both counters are reset at the start of each pass; ObsNum counts accepted rows of
            // both the combined and the L2 block, and it is the divisor of the total RMS.
            uint ObsNum = 0;
            uint DeletedObsNum = 0;
            // NaN marks an ambiguity that has no start value yet. The marking happens once,
            // outside the pass loop, so the value rounded on first sight is kept and only
            // corrected by MCor in later passes.
            for (int i = 0; i < staticFloatResult.AmFloatList.Count; i++)
	        {
                staticFloatResult.AmFloatList[i].NCombinCalued = double.NaN;
                staticFloatResult.AmFloatList[i].N2Calued = double.NaN;
	        }

            // 最小二乘迭代10次
            for (int RunNumber = 0; RunNumber < 10; RunNumber++)
            {
                // Each value array is filled as [position term, coupling to the ambiguities,
                // unweighted normal vector] and read back after the solve to recover the three
                // position corrections and the RMS reduction; both dictionaries are rebuilt in
                // each pass.
                Dictionary<int, Algorithm.Matrix[]> saLinear = new Dictionary<int, Algorithm.Matrix[]>();//停站部分的法方程字典，key为停站序号
                Dictionary<int, Algorithm.Matrix[]> rlLinear = new Dictionary<int, Algorithm.Matrix[]>();//动站部分的法方程字典，key为历元序号
                // When every ambiguity has been removed for lack of observations, no system can be
                // formed and the method gives up.
                if (staticFloatResult.AmFloatList.Count < 1)
                {
                    return false;
                }
                for (int i = 0; i < staticFloatResult.AmFloatList.Count; i++)
                {
                    // Per-ambiguity statistics are counted afresh in each pass, so the
                    // MinSloveEpoch check and the per-ambiguity RMS reflect only the current
                    // pass's weighting.
                    staticFloatResult.AmFloatList[i].CombinRms = 0;
                    staticFloatResult.AmFloatList[i].L2Rms = 0;
                    staticFloatResult.AmFloatList[i].RelatedCombinObsNum = 0;
                    staticFloatResult.AmFloatList[i].RelatedL2ObsNum = 0;
                    staticFloatResult.AmFloatList[i].DeletedCombinObsNum = 0;
                    staticFloatResult.AmFloatList[i].DeletedL2ObsNum = 0;
                }
                #region 求点位
                // The residual list is replaced in each pass, so the stored result keeps the
                // residuals of the last pass only.
                staticFloatResult.Reslist = new ResidualList();
                ObsNum = 0;
                DeletedObsNum = 0;
                Total_Rms = 0;
                Total_P_Rms = 0;
                // The unknown vector is three position corrections followed by the ambiguities;
                // for example 5 ambiguities give 8 unknowns, or 13 in L1L2 where the 5 L2
                // ambiguities take columns 8 to 12.
                int Numers = 3 + staticFloatResult.AmFloatList.Count;
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    Numers = 3 + staticFloatResult.AmFloatList.Count * 2;
                }
                Algorithm.Matrix DAm = new Algorithm.Matrix(Numers, Numers);
                Algorithm.Matrix MB = new Algorithm.Matrix(Numers, 1);
                Algorithm.Matrix MTotal = new Algorithm.Matrix(Numers, 1);
                // ZAm and ZMTotal hold the system left after the position unknowns are eliminated,
                // so their size is only the ambiguity count (doubled in L1L2).
                Algorithm.Matrix ZAm = new Algorithm.Matrix(staticFloatResult.AmFloatList.Count, staticFloatResult.AmFloatList.Count);
                Algorithm.Matrix ZMTotal = new Algorithm.Matrix(staticFloatResult.AmFloatList.Count, 1);
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    ZAm = new Algorithm.Matrix(staticFloatResult.AmFloatList.Count * 2, staticFloatResult.AmFloatList.Count * 2);
                    ZMTotal = new Algorithm.Matrix(staticFloatResult.AmFloatList.Count * 2, 1);
                }
                // Taken again from the header in each pass; while a stop is processed it is
                // overwritten with that stop's deltaH, so moving epochs after a stop use the last
                // stop's height until the next stop.
                double HeightTrueAnti = Dynamicline.MovObsfile.OFileHeader.trueAntiHeight;
                // Stop index of the last epoch that contributed normals; -1 means that epoch was
                // moving or none has contributed yet in this pass.
                int stopIndex_saved = -1;
                // Reduces the block accumulated for one stop into ZAm/ZMTotal, keyed by its stop
                // index. If the reduction throws, the block is dropped: it adds nothing to ZAm and
                // gets no saLinear entry, so its position is not corrected in this pass. The
                // accumulators are reset after a flush so that the next stop starts from zero and
                // does not carry the previous stop's normals.
                void FlushStop(int stop)
                {
                    Algorithm.Matrix tempDet = null;
                    Algorithm.Matrix tempDet2 = null;
                    Algorithm.Matrix ZAmTemp = null;
                    Algorithm.Matrix ZMTotalTemp = null;
                    try
                    {
                        // FlushStop is a local function, so DAm, MB, MTotal and saLinear are the
                        // same variables as in the enclosing pass; the reassignments at its end
                        // reset the pass's own accumulators.
                        this.FANMatrix(DAm, MB, 3, out tempDet, out tempDet2, out ZAmTemp, out ZMTotalTemp);
                        ZAm += tempDet;
                        ZMTotal += tempDet2;
                        // The stop index is the key, so the back-substitution can apply the stop's
                        // position correction to Parkpos at that index.
                        saLinear.Add(stop, new Algorithm.Matrix[3] { ZAmTemp, ZMTotalTemp, MTotal });
                    }
                    catch (Exception)
                    {
                    }
                    DAm = new Algorithm.Matrix(Numers, Numers);
                    MB = new Algorithm.Matrix(Numers, 1);
                    MTotal = new Algorithm.Matrix(Numers, 1);
                }
                //站基线
                for (int epn = 0; epn < sdObsList.Count; ++epn)
                {
                    Position.SpatialPosition oriGNSSPosition = null;
                    // A non-negative stop index means the epoch lies in a stop and linearises
                    // about that stop's shared Parkpos entry; otherwise it uses its own
                    // RefpositionBUfferList entry.
                    int stopIndex = GetStopIndex(sdObsList[epn].EpochTime);
                    if (stopIndex >= 0)
                    {
                        // Parkpos and RefpositionBUfferList are corrected at the end of each
                        // solved pass, so the next pass linearises about the improved positions.
                        oriGNSSPosition = Parkpos[stopIndex].Clone();
                    }
                    else
                    {
                        oriGNSSPosition = RefpositionBUfferList[epn].Clone();
                    }


                    double HeightAPC = HeightTrueAnti;
                    if (stopIndex >= 0)
                    {
                        HeightAPC = this.stopAndGolist[stopIndex].deltaH;
                        HeightTrueAnti = HeightAPC;
                    }
                    // Per-epoch normal pieces start at zero and are either reduced straight away
                    // for a moving epoch or added to the stop's running block.
                    Algorithm.Matrix DAmOneEpoch = new Algorithm.Matrix(Numers, Numers);
                    Algorithm.Matrix MBOneEpoch = new Algorithm.Matrix(Numers, 1);
                    Algorithm.Matrix MTotalOneEpoch = new Algorithm.Matrix(Numers, 1);
                    int stopStatInd = -1;

                    // Epochs outside every StaticSolvePeriodList interval, or whose interval has no
                    // reference satellite in any system, add nothing.
                    for (int i = 0; i < this.StaticSolvePeriodList.Count; ++i)
                    {
                        // The first period whose index range contains the epoch wins; later
                        // overlapping periods are not consulted.
                        if (epn >= this.StaticSolvePeriodList[i].StartIndex && epn <= this.StaticSolvePeriodList[i].EndIndex)
                        {
                            stopStatInd = i;
                            break;
                        }
                    }
                    if (stopStatInd == -1)
                        continue;
                    if (this.StaticSolvePeriodList[stopStatInd].RefSate == -1 && this.StaticSolvePeriodList[stopStatInd].RefSateGlo == -1 && this.StaticSolvePeriodList[stopStatInd].RefSateCmp == -1)
                    {
                        continue;
                    }

                    RefSat = this.StaticSolvePeriodList[stopStatInd].RefSate;
                    RefSatGlo = this.StaticSolvePeriodList[stopStatInd].RefSateGlo;
                    RefSatCmp = this.StaticSolvePeriodList[stopStatInd].RefSateCmp;
                    double[] SdInPrime1 = new double[3];
                    double Fl1_SD = 0.0;
                    double[] SdInPrime2 = new double[3];
                    double Fl2_SD = 0.0;
                    double[] SdInPrime3 = new double[3];
                    double Fl3_SD = 0.0;
                    bool RefSodExit1 = false;
                    bool RefSodExit2Glo = false;
                    bool RefSodExit2 = false;
                    double[] SdInPrimeSat = new double[3];
                    double deltaTau_SD = 0.0;
                    double Fl = 0.0;
                    double deltaTau1 = 0.0;
                    // A reference is used only when it is in this epoch's prnForSolve list; its
                    // flag then enables the matching satellite group below.
                    if (this.sdObsList[epn].prnForSolve.Contains(RefSat))
                    {
                        
                        // GetPhaseModSdf returns the reference's three position partials and a
                        // modelled term; the GetZpdInit value is subtracted from that term here
                        // and the same way for each satellite, so it also enters the difference on
                        // both sides.
                        this.sdObsList[epn].GetPhaseModSdf(ioef1_Used, RefSat, this.myApproximatePosition, oriGNSSPosition, out SdInPrime1, out Fl1_SD);
                        deltaTau1 = this.GetZpdInit(A0, B0, 0.19029367279836487, 0.24421021342456825, this.sdObsList[epn].AEle[RefSat], this.sdObsList[epn].BEle[RefSat], HeightAPC);
                        Fl1_SD -= deltaTau1;
                        RefSodExit1 = true;
                    }
                    if (this.sdObsList[epn].prnForSolve.Contains(RefSatGlo))
                    {
                        double Wavelength1_Glo = 0.0;
                        double Wavelength2_Glo = 0.0;
                        // For this group the per-channel values replace the fixed constants, so
                        // each satellite can get its own combination coefficients, ioef and
                        // combined wavelength.
                        Wavelength1_Glo = GPSData.Constant.GetGloL1Fre((int)sdObsList[epn].channel[RefSatGlo]);
                        Wavelength2_Glo = GPSData.Constant.GetGloL2Fre((int)sdObsList[epn].channel[RefSatGlo]);
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            // In Lc, C0/D0 are derived from the reference's channel values; the
                            // satellites of this group later recompute them from their own
                            // channel, and the values left from the last one carry over until they
                            // are recomputed here in the next epoch.
                            C0 = Wavelength1_Glo * Wavelength1_Glo / (Wavelength1_Glo * Wavelength1_Glo - Wavelength2_Glo * Wavelength2_Glo);
                            D0 = -Wavelength1_Glo * Wavelength2_Glo / (Wavelength1_Glo * Wavelength1_Glo - Wavelength2_Glo * Wavelength2_Glo);
                        }
                        ioef2_Used = StaticSloveAd.GetCombinedIoef(C0, D0, Wavelength1_Glo, Wavelength2_Glo);
                        this.sdObsList[epn].GetPhaseModSdf(ioef2_Used, RefSatGlo, this.myApproximatePosition, oriGNSSPosition, out SdInPrime2, out Fl2_SD);
                        deltaTau1 = this.GetZpdInit(C0, D0, 2.99792458E8 / Wavelength1_Glo, 2.99792458E8 / Wavelength2_Glo, this.sdObsList[epn].AEle[RefSatGlo], this.sdObsList[epn].BEle[RefSatGlo], HeightAPC);
                        Fl2_SD -= deltaTau1;
                        // Stored for the whole epoch as the reference side's combined wavelength
                        // in this group.
                        Wavelength2_Used = StaticSloveAd.GetCombinedWavelength(C0, D0, Wavelength1_Glo, Wavelength2_Glo);
                        RefSodExit2Glo = true;
                    }
                    if (this.sdObsList[epn].prnForSolve.Contains(RefSatCmp))
                    {
                        this.sdObsList[epn].GetPhaseModSdf(ioef3_Used, RefSatCmp, this.myApproximatePosition, oriGNSSPosition, out SdInPrime3, out Fl3_SD);
                        deltaTau1 = this.GetZpdInit(E0, F0, 0.19203948631027648, 0.2483493695843067, this.sdObsList[epn].AEle[RefSatCmp], this.sdObsList[epn].BEle[RefSatCmp], HeightAPC);
                        Fl3_SD -= deltaTau1;
                        RefSodExit2 = true;
                    }
                    // With no group reference available the epoch adds nothing, and
                    // stopIndex_saved is left unchanged.
                    if (!(RefSodExit1 || RefSodExit2Glo || RefSodExit2))
                        continue;
                    // SortedList orders the satellites by PRN, so design row j follows ascending
                    // PRN rather than prnForSolve order; Add throws on a PRN that appears twice.
                    SortedList<int, int[]> obsPrnIndexList = new SortedList<int, int[]>();
                    for (int i = 0; i < this.sdObsList[epn].prnForSolve.Count; ++i)
                    {
                        int obsPrn = this.sdObsList[epn].prnForSolve[i];
                        // References form the other side of each difference and so get no row of
                        // their own.
                        if (obsPrn == RefSat || obsPrn == RefSatGlo || obsPrn == RefSatCmp)
                            continue;
                        int obsInfIndex = -1;
                        int stopObsInfIndex_Lc = -1, stopObsInfIndex_L1 = -1;
                        // Finds the float ambiguity covering this PRN at this epoch; entries
                        // removed in earlier passes are no longer found, so their observations are
                        // skipped.
                        for (int k = 0; k < staticFloatResult.AmFloatList.Count; ++k)
                        {
                            if ((staticFloatResult.AmFloatList[k].Prn == obsPrn)
                                && epn >= staticFloatResult.AmFloatList[k].StartIndex
                                && epn <= staticFloatResult.AmFloatList[k].EndIndex)
                            {
                                obsInfIndex = k;
                                break;
                            }
                        }

                        // In Lc the fixed Lw ambiguity is required because the Lc observation is
                        // formed as a sum with the Lw integer.
                        if (SolvModeUsed == StaticSloveMode.Lc)//找到特定卫星对应的停走模糊度索引序号
                        {
                            stopObsInfIndex_Lc = -1;
                            for (int k = 0; k < fixedResultLw.AmFixedList.Count; ++k)
                            {
                                if ((fixedResultLw.AmFixedList[k].Prn == obsPrn)
                                    && epn >= fixedResultLw.AmFixedList[k].StartIndex
                                    && epn <= fixedResultLw.AmFixedList[k].EndIndex)
                                {
                                    stopObsInfIndex_Lc = k;
                                    break;
                                }
                            }
                        }

                        // The index into mTotProResultList is looked up for every satellite but
                        // only read in the branch that uses GetGloL1Fre/GetGloL2Fre.
                        stopObsInfIndex_L1 = -1;
                        for (int k = 0; k < this.mTotProResultList.Count; ++k)
                        {
                            if ((this.mTotProResultList[k].Prn == obsPrn)
                                && epn >= this.mTotProResultList[k].StartIndex
                                && epn <= this.mTotProResultList[k].EndIndex)
                            {
                                stopObsInfIndex_L1 = k;
                                break;
                            }
                        }

                        if (obsInfIndex == -1)
                            continue;//浮点解模糊度不存在则跳过
                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            if (stopObsInfIndex_Lc == -1)
                                continue;//固定解模糊度不存在则跳过
                        }

                        // For PRNs in the 36–66 range (handled with per-channel
                        // GetGloL1Fre/GetGloL2Fre frequencies), a mTotProResultList entry is required.
                        // Its RefSdAM1/RefSdAM2 are read when the observation is formed.
                        if (obsPrn > 35 && obsPrn < 67)
                            if (stopObsInfIndex_L1 == -1)
                                continue;//固定解模糊度不存在则跳过
                        // dims holds [float ambiguity index, fixed Lw index or -1,
                        // mTotProResultList index or -1]; the first also selects the design column
                        // 3 + index.
                        int[] dims = { obsInfIndex, stopObsInfIndex_Lc, stopObsInfIndex_L1 };
                        obsPrnIndexList.Add(obsPrn, dims);
                    }
                    // Fewer than three differenced satellites are not enough for the epoch, so it
                    // is skipped whole, including its L2 block.
                    if (obsPrnIndexList.Keys.Count < 3) continue;
                    // Rows left zero, for example for a satellite whose group reference is missing
                    // or whose weight is zero, add nothing to the normals.
                    Algorithm.Matrix Amtri = new Algorithm.Matrix(obsPrnIndexList.Keys.Count, Numers);
                    Algorithm.Matrix mat = new Algorithm.Matrix(obsPrnIndexList.Keys.Count, 1);
                    Algorithm.Matrix Z = new Algorithm.Matrix(obsPrnIndexList.Keys.Count, obsPrnIndexList.Keys.Count);
                    double RestCoeffPhL1 = 0 ;
                    double[] SdInPrimeOne1 = new double[3];
                    int j;
                    // j is the row index and the index into obsPrnIndexList.Keys, so row j always
                    // belongs to the PRN at position j.
                    for (j = 0; j < obsPrnIndexList.Keys.Count; j++)
                    {
                        PrN = obsPrnIndexList.Keys[j];

                        
                        // The group branch is chosen by PRN range together with that group's
                        // reference flag, so a satellite is only differenced against its own
                        // group's reference.
                        if ((PrN) < 35 && RefSodExit1)
                        {
                            this.sdObsList[epn].GetPhaseModSdf(ioef1_Used, PrN, this.myApproximatePosition, oriGNSSPosition, out SdInPrimeSat, out deltaTau_SD);
                            deltaTau1 = this.GetZpdInit(A0, B0, 0.19029367279836487, 0.24421021342456825, this.sdObsList[epn].AEle[PrN], this.sdObsList[epn].BEle[PrN], HeightAPC);
                            deltaTau_SD -= deltaTau1;
                            // The satellite-minus-reference partials fill the three position
                            // columns of the row; the array is shared and is overwritten by the
                            // next satellite once it has been copied into Amtri.
                            SdInPrimeOne1[0] = SdInPrimeSat[0] - SdInPrime1[0];
                            SdInPrimeOne1[1] = SdInPrimeSat[1] - SdInPrime1[1];
                            SdInPrimeOne1[2] = SdInPrimeSat[2] - SdInPrime1[2];
                            // Observed-minus-computed single difference in metres. It is the
                            // combined phase of the satellite minus that of the reference, with
                            // each side's modelled range (Fl1_SD / deltaTau_SD) and GetZpdInit
                            // term removed.
                            Fl = Wavelength1_Used * (A0 * this.sdObsList[epn].L1[PrN] + B0 * this.sdObsList[epn].L2[PrN])
                                - deltaTau_SD - (Wavelength1_Used * (A0 * this.sdObsList[epn].L1[RefSat] + B0 * this.sdObsList[epn].L2[RefSat]) - Fl1_SD);
                            // On first sight the ambiguity is rounded from the observation itself.
                            // For example Fl = 1.05 m with a 0.2 m wavelength gives
                            // Math.Round(5.25) = 5, and after removal Fl is 0.05 m.
                            if (double.IsNaN(staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)//根据求解的系数进行计算
                                {
                                    r21 = 0.5620437956204379;
                                    r21_2 = 1.983683984542722;
                                    // Solves Fl = (r21·N + r21_2·Nw)·λ for N. With λ = 0.1, r21 =
                                    // 0.5, r21_2 = 2, Nw = 3 and Fl = 1.0: (1.0 − 0.6) / 0.1 / 0.5
                                    // = 8.
                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued = Math.Round((Fl - r21_2 * fixedResultLw.AmFixedList[obsPrnIndexList[PrN][1]].NCombinCalued * Wavelength1_Used) / Wavelength1_Used / r21);
                                }
                                else
                                {
                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued = Math.Round(Fl / Wavelength1_Used);
                                }

                            }
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                r21 = 0.5620437956204379;
                                r21_2 = 1.983683984542722;
                                // With the current ambiguity and the fixed Lw integer removed, Fl
                                // becomes a residual; in the example above (0.5·8 + 2·3)·0.1 = 1.0
                                // leaves 0.
                                Fl -= (r21 * staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued + r21_2 * fixedResultLw.AmFixedList[obsPrnIndexList[PrN][1]].NCombinCalued) * Wavelength1_Used;                                
                                RestCoeffPhL1 = Wavelength1_Used;
                            }
                            else
                            {
                                // Ambiguities are float after the first pass, so the residual here
                                // is relative to the current float estimate, not to an integer.
                                Fl -= staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued * Wavelength1_Used;
                                RestCoeffPhL1 = Wavelength1_Used;
                            }
                        }
                        else if (((PrN) > 35 && (PrN) < 67) && RefSodExit2Glo)
                        {
                            // Each satellite of this group gets its wavelength pair from its own
                            // channel number, so its combined wavelength and ioef are computed per
                            // satellite.
                            double temp_observ_WaveLeng1 = GPSData.Constant.GetGloL1Fre((int)sdObsList[epn].channel[PrN]);
                            double temp_observ_WaveLeng2 = GPSData.Constant.GetGloL2Fre((int)sdObsList[epn].channel[PrN]);
                            if (SolvModeUsed == StaticSloveMode.Lc)//根据求解的系数进行计算
                            {
                                C0 = temp_observ_WaveLeng1 * temp_observ_WaveLeng1 / (temp_observ_WaveLeng1 * temp_observ_WaveLeng1 - temp_observ_WaveLeng2 * temp_observ_WaveLeng2);
                                D0 = -temp_observ_WaveLeng1 * temp_observ_WaveLeng2 / (temp_observ_WaveLeng1 * temp_observ_WaveLeng1 - temp_observ_WaveLeng2 * temp_observ_WaveLeng2);
                            }
                            WavelengthGlo_Used = StaticSloveAd.GetCombinedWavelength(C0, D0, temp_observ_WaveLeng1, temp_observ_WaveLeng2);
                            ioef2_Used = StaticSloveAd.GetCombinedIoef(C0, D0, temp_observ_WaveLeng1, temp_observ_WaveLeng2);
                            this.sdObsList[epn].GetPhaseModSdf(ioef2_Used, PrN, this.myApproximatePosition, oriGNSSPosition, out SdInPrimeSat, out deltaTau_SD);
                            deltaTau1 = this.GetZpdInit(C0, D0, 2.99792458E8 / temp_observ_WaveLeng1, 2.99792458E8 / temp_observ_WaveLeng2, this.sdObsList[epn].AEle[PrN], this.sdObsList[epn].BEle[PrN], HeightAPC);
                            deltaTau_SD -= deltaTau1;
                            SdInPrimeOne1[0] = SdInPrimeSat[0] - SdInPrime2[0];
                            SdInPrimeOne1[1] = SdInPrimeSat[1] - SdInPrime2[1];
                            SdInPrimeOne1[2] = SdInPrimeSat[2] - SdInPrime2[2];                                     
                            // Unlike the other groups, the satellite and reference sides are
                            // scaled by different combined wavelengths, and the wavelength
                            // difference times the combined RefSdAM1/RefSdAM2 of the
                            // mTotProResultList entry is removed as well.
                            Fl = WavelengthGlo_Used * (C0 * this.sdObsList[epn].L1[PrN] + D0 * this.sdObsList[epn].L2[PrN])
                                - deltaTau_SD - (Wavelength2_Used * (C0 * this.sdObsList[epn].L1[RefSatGlo] + D0 * this.sdObsList[epn].L2[RefSatGlo]) - Fl2_SD)
                                - (WavelengthGlo_Used - Wavelength2_Used) * (C0 * mTotProResultList[obsPrnIndexList[PrN][2]].RefSdAM1 + D0 * mTotProResultList[obsPrnIndexList[PrN][2]].RefSdAM2);
                            if (double.IsNaN(staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)//根据求解的系数进行计算
                                {
                                    // r21 and r21_2 are computed from this satellite's own values,
                                    // and the r21 left here also scales the Lc design coefficient
                                    // of this row.
                                    r21 = temp_observ_WaveLeng1 / (temp_observ_WaveLeng1 + temp_observ_WaveLeng2);
                                    r21_2 = temp_observ_WaveLeng1 * temp_observ_WaveLeng2 / (temp_observ_WaveLeng1 * temp_observ_WaveLeng1 - temp_observ_WaveLeng2 * temp_observ_WaveLeng2);
                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued = Math.Round((Fl - r21_2 * fixedResultLw.AmFixedList[obsPrnIndexList[PrN][1]].NCombinCalued * WavelengthGlo_Used) / WavelengthGlo_Used / r21);
                                }
                                else
                                {
                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued = Math.Round(Fl / WavelengthGlo_Used);
                                }
                            }
                            if (SolvModeUsed == StaticSloveMode.Lc)//根据求解的系数进行计算
                            {
                                r21 = temp_observ_WaveLeng1 / (temp_observ_WaveLeng1 + temp_observ_WaveLeng2);
                                r21_2 = temp_observ_WaveLeng1 * temp_observ_WaveLeng2 / (temp_observ_WaveLeng1 * temp_observ_WaveLeng1 - temp_observ_WaveLeng2 * temp_observ_WaveLeng2);
                                Fl -= (r21 * staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued + r21_2 * fixedResultLw.AmFixedList[obsPrnIndexList[PrN][1]].NCombinCalued) * WavelengthGlo_Used;
                                RestCoeffPhL1 = WavelengthGlo_Used;
                            }
                            else
                            {
                                Fl -= staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued * WavelengthGlo_Used;
                                RestCoeffPhL1 = WavelengthGlo_Used;
                            }
                        }
                        else if (((PrN) > 67) && RefSodExit2)
                        {
                            this.sdObsList[epn].GetPhaseModSdf(ioef3_Used, PrN, this.myApproximatePosition, oriGNSSPosition, out SdInPrimeSat, out deltaTau_SD);
                            deltaTau1 = this.GetZpdInit(E0, F0, 0.19203948631027648, 0.2483493695843067, this.sdObsList[epn].AEle[PrN], this.sdObsList[epn].BEle[PrN], HeightAPC);
                            deltaTau_SD -= deltaTau1;
                            SdInPrimeOne1[0] = SdInPrimeSat[0] - SdInPrime3[0];
                            SdInPrimeOne1[1] = SdInPrimeSat[1] - SdInPrime3[1];

                            SdInPrimeOne1[2] = SdInPrimeSat[2] - SdInPrime3[2];
                            Fl = Wavelength3_Used * (E0 * this.sdObsList[epn].L1[PrN] + F0 * this.sdObsList[epn].L2[PrN])
                                - deltaTau_SD
                                -(Wavelength3_Used * (E0 * this.sdObsList[epn].L1[RefSatCmp] + F0 * this.sdObsList[epn].L2[RefSatCmp]) - Fl3_SD);

                            if (double.IsNaN(staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued))
                            {
                                if (SolvModeUsed == StaticSloveMode.Lc)//根据求解的系数进行计算
                                {
                                    // This group uses its own fixed r21 pair; it is assigned in
                                    // both branches, but only the Lc path reads it.
                                    r21 = 0.5639320029563932;
                                    r21_2 = 1.9232363106605321;
                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued = Math.Round((Fl - r21_2 * fixedResultLw.AmFixedList[obsPrnIndexList[PrN][1]].NCombinCalued * Wavelength3_Used) / Wavelength3_Used / r21);
                                }
                                else
                                {
                                    r21 = 0.5639320029563932;
                                    r21_2 = 1.9232363106605321;
                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued = Math.Round(Fl / Wavelength3_Used);
                                }}

                            if (SolvModeUsed == StaticSloveMode.Lc)//根据求解的系数进行计算
                            {
                                r21 = 0.5639320029563932;
                                r21_2 = 1.9232363106605321;
                                Fl -= (r21 * staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued + r21_2 * fixedResultLw.AmFixedList[obsPrnIndexList[PrN][1]].NCombinCalued) * Wavelength3_Used;
                                RestCoeffPhL1 = Wavelength3_Used;
                            }
                            else
                            {
                                Fl -= staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].NCombinCalued * Wavelength3_Used;
                                RestCoeffPhL1 = Wavelength3_Used;
                            }
                        }
                        else
                        {
                            // A satellite with no matching group branch keeps a zero row and is
                            // not counted as deleted.
                            continue;
                        }

                        // The residual is divided by the previous pass's RMS before weighting, so
                        // a 0.35 m residual counts as 0.01 in the first pass (35.0) but as about
                        // 36.8 once the RMS has fallen to 0.0095.
                        RMS = Fl / GrossErrorRms;
                        Tol = Dynamicline.SolveConfig.GrossErrorTolerance;
                        Px_Yang = 1;
                        // Moving epochs get 0.6 times the weight of stop epochs, so stops dominate
                        // the shared ambiguities.
                        if(stopIndex<0)
                        {
                            Px_Yang=0.6;
                        }
                        Z[j, j] = Px_Yang * GPSData.Constant.CalPxishu_Yang(RMS, 3.0, Tol);
                        // A zero weight drops the observation: its row, residual and weight stay
                        // zero and it is counted as deleted for its ambiguity.
                        if (Z[j, j] == 0)
                        {
                            DeletedObsNum++;
                            staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].DeletedCombinObsNum++;
                            continue;
                        }
                        else
                        {
                            // Total_Rms sums unweighted squared residuals of accepted rows only;
                            // the solve step later subtracts the fitted part from it.
                            Total_Rms += Fl * Fl;
                            Total_P_Rms += Fl * Z[j, j] * Fl;
                            Amtri[j, 0] = SdInPrimeOne1[0];
                            Amtri[j, 1] = SdInPrimeOne1[1];
                            Amtri[j, 2] = SdInPrimeOne1[2];
                            if (SolvModeUsed == StaticSloveMode.Lc)
                            {
                                // In Lc the ambiguity column carries λ·r21, which matches how the
                                // ambiguity was removed from Fl, so MCor comes out in cycles of
                                // NCombinCalued.
                                Amtri[j, 3 + obsPrnIndexList[PrN][0]] = RestCoeffPhL1 * r21;
                            }
                            else
                            {
                                Amtri[j, 3 + obsPrnIndexList[PrN][0]] = RestCoeffPhL1;
                            }
                            mat[j, 0] = Fl;
                            ObsNum++;
                            staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].RelatedCombinObsNum++;

                            staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].CombinRms += Fl * Fl;
                            // Residual type 0 marks the first block's rows; the L2 block uses 1.
                            staticFloatResult.Reslist.AddResidual(0, PrN, this.sdObsList[epn].EpochTime, Fl);
                        }
                    }

                    // Weighted normals AᵀZA and AᵀZl for this epoch; the unweighted Aᵀl goes into
                    // MTotalOneEpoch for the RMS update after the solve.
                    DAmOneEpoch = Amtri.Transpose() * Z * Amtri;
                    MBOneEpoch = Amtri.Transpose() * Z * mat;
                    MTotalOneEpoch += Amtri.Transpose() * mat;



                    // In L1L2 each epoch also gets an L2-only block that shares the position
                    // columns but has its own ambiguity columns after the first n.
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        double ioefL2;
                        double WavelengthL2;

                        #region 计算L2线性组合参数
                        // The reference terms are recomputed with L2 coefficients, since the
                        // modelled term and GetZpdInit depend on the combination.
                        RefSodExit1 = false;
                        RefSodExit2Glo = false;
                        RefSodExit2 = false;
                        if (this.sdObsList[epn].prnForSolve.Contains(RefSat))
                        {
                            ioefL2 = 1.6469444444444445;
                            this.sdObsList[epn].GetPhaseModSdf(ioefL2, RefSat, this.myApproximatePosition, oriGNSSPosition, out SdInPrime1, out Fl1_SD);
                            deltaTau1 = this.GetZpdInit(0, 1, 0.19029367279836487, 0.24421021342456825, this.sdObsList[epn].AEle[RefSat], this.sdObsList[epn].BEle[RefSat], HeightAPC);
                            Fl1_SD -= deltaTau1;
                            RefSodExit1 = true;
                        }
                        if (this.sdObsList[epn].prnForSolve.Contains(RefSatGlo))
                        {
                            double Wavelength1_Glo = 0.0;
                            double Wavelength2_Glo = 0.0;
                            Wavelength1_Glo = GPSData.Constant.GetGloL1Fre((int)sdObsList[epn].channel[RefSatGlo]);
                            Wavelength2_Glo = GPSData.Constant.GetGloL2Fre((int)sdObsList[epn].channel[RefSatGlo]);
                            // The L2 ioef and wavelength of this group come from the reference's
                            // channel values, as in the first block.
                            ioefL2 = StaticSloveAd.GetCombinedIoef(0, 1, Wavelength1_Glo, Wavelength2_Glo);
                            this.sdObsList[epn].GetPhaseModSdf(ioefL2, RefSatGlo, this.myApproximatePosition, oriGNSSPosition, out SdInPrime2, out Fl2_SD);
                            deltaTau1 = GetZpdInit(0, 1, 2.99792458E8 / Wavelength1_Glo, 2.99792458E8 / Wavelength2_Glo, this.sdObsList[epn].AEle[RefSatGlo], this.sdObsList[epn].BEle[RefSatGlo], HeightAPC);
                            Fl2_SD -= deltaTau1;
                            Wavelength2_Used = StaticSloveAd.GetCombinedWavelength(0, 1, Wavelength1_Glo, Wavelength2_Glo);
                            RefSodExit2Glo = true;
                        }
                        if (this.sdObsList[epn].prnForSolve.Contains(RefSatCmp))
                        {
                            ioefL2 = 1.7032461936225223;
                            this.sdObsList[epn].GetPhaseModSdf(ioefL2, RefSatCmp, this.myApproximatePosition, oriGNSSPosition, out SdInPrime3, out Fl3_SD);
                            deltaTau1 = GetZpdInit(0, 1, 0.19203948631027648, 0.2483493695843067, this.sdObsList[epn].AEle[RefSatCmp], this.sdObsList[epn].BEle[RefSatCmp], HeightAPC);
                            Fl3_SD -= deltaTau1;
                            RefSodExit2 = true;
                        }
                        #endregion
                        if (!(RefSodExit1 || RefSodExit2Glo || RefSodExit2))
                            continue;

                        // New matrices keep the first block's rows from being counted twice; the
                        // weights are recomputed from the L2 residuals.
                        Amtri = new Algorithm.Matrix(obsPrnIndexList.Keys.Count, Numers);
                        mat = new Algorithm.Matrix(obsPrnIndexList.Keys.Count, 1);
                        Z = new Algorithm.Matrix(obsPrnIndexList.Keys.Count, obsPrnIndexList.Keys.Count);

                        //L2星间单差观测值构建
                        for (j = 0; j < obsPrnIndexList.Keys.Count; j++)
                        {
                            PrN = obsPrnIndexList.Keys[j];
                            if ((PrN) < 35 && RefSodExit1)
                            {
                                ioefL2 = 1.6469444444444445;
                                WavelengthL2 = 0.24421021342456825;
                                this.sdObsList[epn].GetPhaseModSdf(ioefL2, PrN, this.myApproximatePosition, oriGNSSPosition, out SdInPrimeSat, out deltaTau_SD);
                                deltaTau1 = GetZpdInit(0, 1, 0.19029367279836487, 0.24421021342456825, this.sdObsList[epn].AEle[PrN], this.sdObsList[epn].BEle[PrN], HeightAPC);
                                deltaTau_SD -= deltaTau1;
                                SdInPrimeOne1[0] = SdInPrimeSat[0] - SdInPrime1[0];
                                SdInPrimeOne1[1] = SdInPrimeSat[1] - SdInPrime1[1];
                                SdInPrimeOne1[2] = SdInPrimeSat[2] - SdInPrime1[2];
                                Fl = WavelengthL2 * (0 * this.sdObsList[epn].L1[PrN] + 1 * this.sdObsList[epn].L2[PrN])
                                    - deltaTau_SD - (WavelengthL2 * (0 * this.sdObsList[epn].L1[RefSat] + 1 * this.sdObsList[epn].L2[RefSat]) - Fl1_SD);
                                // N2Calued gets its start value the same way as the combined
                                // ambiguity: rounded once on first sight, then corrected by MCor
                                // in later passes.
                                if (double.IsNaN(staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued))
                                {
                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued = Math.Round(Fl / WavelengthL2);

                                }
                                Fl -= staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued * WavelengthL2;
                                RestCoeffPhL1 = WavelengthL2;
                            }
                            else if (((PrN) > 35 && (PrN) < 67) && RefSodExit2Glo)
                            {
                                double temp_observ_WaveLeng1 = GPSData.Constant.GetGloL1Fre((int)sdObsList[epn].channel[PrN]);
                                double temp_observ_WaveLeng2 = GPSData.Constant.GetGloL2Fre((int)sdObsList[epn].channel[PrN]);

                                ioefL2 = StaticSloveAd.GetCombinedIoef(0, 1, temp_observ_WaveLeng1, temp_observ_WaveLeng2);
                                WavelengthL2 = StaticSloveAd.GetCombinedWavelength(0, 1, temp_observ_WaveLeng1, temp_observ_WaveLeng2);
                                this.sdObsList[epn].GetPhaseModSdf(ioefL2, PrN, this.myApproximatePosition, oriGNSSPosition, out SdInPrimeSat, out deltaTau_SD);
                                deltaTau1 = GetZpdInit(0, 1, 2.99792458E8 / temp_observ_WaveLeng1, 2.99792458E8 / temp_observ_WaveLeng2, this.sdObsList[epn].AEle[PrN], this.sdObsList[epn].BEle[PrN], HeightAPC);
                                deltaTau_SD -= deltaTau1;
                                SdInPrimeOne1[0] = SdInPrimeSat[0] - SdInPrime2[0];
                                SdInPrimeOne1[1] = SdInPrimeSat[1] - SdInPrime2[1];
                                SdInPrimeOne1[2] = SdInPrimeSat[2] - SdInPrime2[2];
                                // The reference side uses the reference's L2 wavelength and the
                                // satellite side its own, with the same RefSdAM correction as in
                                // the first block but with only the L2 coefficient set.
                                Fl = WavelengthL2 * (0 * this.sdObsList[epn].L1[PrN] + 1 * this.sdObsList[epn].L2[PrN])
                                    - deltaTau_SD - (Wavelength2_Used * (0 * this.sdObsList[epn].L1[RefSatGlo] + 1 * this.sdObsList[epn].L2[RefSatGlo]) - Fl2_SD)
                                    - (WavelengthL2 - Wavelength2_Used) * (0 * mTotProResultList[obsPrnIndexList[PrN][2]].RefSdAM1 + 1 * mTotProResultList[obsPrnIndexList[PrN][2]].RefSdAM2);
                                if (double.IsNaN(staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued))
                                {

                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued = Math.Round((Fl) / WavelengthL2);

                                }
                                Fl -= staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued * WavelengthL2;
                                RestCoeffPhL1 = WavelengthL2;
                            }
                            else if (((PrN) > 67) && RefSodExit2)
                            {
                                ioefL2 = 1.7032461936225223;
                                WavelengthL2 = 0.2483493695843067;
                                this.sdObsList[epn].GetPhaseModSdf(ioefL2, PrN, this.myApproximatePosition, oriGNSSPosition, out SdInPrimeSat, out deltaTau_SD);
                                deltaTau1 = GetZpdInit(0, 1, 0.19203948631027648, 0.2483493695843067, this.sdObsList[epn].AEle[PrN], this.sdObsList[epn].BEle[PrN], HeightAPC);
                                deltaTau_SD -= deltaTau1;
                                SdInPrimeOne1[0] = SdInPrimeSat[0] - SdInPrime3[0];
                                SdInPrimeOne1[1] = SdInPrimeSat[1] - SdInPrime3[1];

                                SdInPrimeOne1[2] = SdInPrimeSat[2] - SdInPrime3[2];
                                Fl = WavelengthL2 * (0 * this.sdObsList[epn].L1[PrN] + 1 * this.sdObsList[epn].L2[PrN])
                                    - deltaTau_SD
                                    - (WavelengthL2 * (0 * this.sdObsList[epn].L1[RefSatCmp] + 1 * this.sdObsList[epn].L2[RefSatCmp]) - Fl3_SD);

                                if (double.IsNaN(staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued))
                                {

                                    staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued = Math.Round((Fl) / WavelengthL2);

                                }
                                Fl -= staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].N2Calued * WavelengthL2;
                                RestCoeffPhL1 = WavelengthL2;
                            }
                            else
                            {
                                continue;
                            }

                            RMS = Fl / GrossErrorRms;
                            Tol = Dynamicline.SolveConfig.GrossErrorTolerance;
                            Px_Yang = 1;
                            if (stopIndex < 0)
                            {
                                Px_Yang = 0.6;
                            }
                            // L2 rows use the same RMS scaling, moving-epoch factor and
                            // zero-weight rule as the first block; rejections are counted in
                            // DeletedL2ObsNum.
                            Z[j, j] = Px_Yang * GPSData.Constant.CalPxishu_Yang(RMS, 3.0, Tol);
                            if (Z[j, j] == 0)
                            {
                                DeletedObsNum++;
                                staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].DeletedL2ObsNum++;
                                continue;
                            }
                            else
                            {
                                Total_Rms += Fl * Fl;
                                Total_P_Rms += Fl * Z[j, j] * Fl;
                                Amtri[j, 0] = SdInPrimeOne1[0];
                                Amtri[j, 1] = SdInPrimeOne1[1];
                                Amtri[j, 2] = SdInPrimeOne1[2];
                                // L2 ambiguity k sits in column 3 + n + k, where n is the number
                                // of float ambiguities; the first block uses 3 + k.
                                Amtri[j, 3 + staticFloatResult.AmFloatList.Count + obsPrnIndexList[PrN][0]] = RestCoeffPhL1;
                                mat[j, 0] = Fl;
                                ObsNum++;
                                staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].RelatedL2ObsNum++;
                                staticFloatResult.AmFloatList[obsPrnIndexList[PrN][0]].L2Rms += Fl * Fl;
                                staticFloatResult.Reslist.AddResidual(1, PrN, this.sdObsList[epn].EpochTime, Fl);
                            }
                        }

                        // The L2 block is added onto the first block's normals, so both sets of
                        // rows solve for one shared position per epoch or stop.
                        DAmOneEpoch += Amtri.Transpose() * Z * Amtri;
                        MBOneEpoch += Amtri.Transpose() * Z * mat;
                        MTotalOneEpoch += Amtri.Transpose() * mat;
                    }

                    // Moving epochs (stopIndex < 0) are reduced one at a time: FANMatrix
                    // eliminates the 3 position unknowns and adds what remains to the
                    // ambiguity-only system ZAm/ZMTotal. Stop epochs instead accumulate into
                    // DAm/MB/MTotal. A whole stop therefore shares one position, and is reduced
                    // only when the first moving epoch or another stop after it arrives, or when
                    // the data ends.
                    if (stopIndex < 0)
                    {
                        Algorithm.Matrix tempDet = null;
                        Algorithm.Matrix tempDet2 = null;
                        Algorithm.Matrix ZAmTemp = null;
                        Algorithm.Matrix ZMTotalTemp = null;
                        // stopIndex_saved holds the previous epoch's stop index. Being > -1 here
                        // means the epoch just before this moving one belonged to a stop, so that
                        // stop's accumulated block is flushed now.
                        if (stopIndex_saved > -1)
                        {
                            // The stop is flushed before the moving epoch is reduced, so a stop's
                            // block is never merged with moving-epoch normals.
                            FlushStop(stopIndex_saved);
                        }


                        try
                        {
                            // A failing reduction leaves the epoch out of ZAm and rlLinear, so its
                            // position receives no correction in this pass.
                            this.FANMatrix(DAmOneEpoch, MBOneEpoch, 3, out tempDet, out tempDet2, out ZAmTemp, out ZMTotalTemp);
                            ZAm += tempDet;
                            ZMTotal += tempDet2;
                            // Keyed by the epoch index so that the back-substitution can correct
                            // RefpositionBUfferList at that same index.
                            rlLinear.Add(epn, new Algorithm.Matrix[3] { ZAmTemp, ZMTotalTemp, MTotalOneEpoch });
                        }
                        catch (Exception)
                        {
                            
                        }

                    }
                    else
                    {
                        // A stop that follows another stop directly ends the earlier stop, so its
                        // block is flushed first, as at a moving epoch.
                        if (stopIndex_saved > -1 && stopIndex_saved != stopIndex)
                        {
                            FlushStop(stopIndex_saved);
                        }
                        // Stop epochs only accumulate here; the block is reduced once, at the
                        // flush, so all its epochs share one three-element position correction.
                        DAm = DAm + DAmOneEpoch;
                        MB = MB + MBOneEpoch;
                        MTotal = MTotal + MTotalOneEpoch;
                    }
                    // Epochs that left the loop early through continue never get here, so
                    // stopIndex_saved always refers to the last epoch that contributed normals.
                    stopIndex_saved = stopIndex;
                }
                // The data can end inside a stop, and that block would otherwise never be reduced.
                if (stopIndex_saved > -1)
                {
                    FlushStop(stopIndex_saved);
                }
                #endregion
                #region 得到位置后计算模糊度
                //计算时检查所有卫星的有效观测历元数是否达到要求，如果没有，删除该卫星模糊度
                bool AllSatelliteHasChanceToBeComputed = true;
                // The loop runs backwards so RemoveAt does not shift the entries still to be
                // checked; removing any entry changes the column layout, so that pass cannot be
                // solved.
                for (int i = staticFloatResult.AmFloatList.Count - 1; i >= 0; --i)
                {
                    // An ambiguity with fewer accepted rows than MinSloveEpoch is dropped for
                    // good; its later observations are skipped because the lookup by PRN no longer
                    // finds it.
                    if (staticFloatResult.AmFloatList[i].RelatedCombinObsNum < Dynamicline.SolveConfig.MinSloveEpoch)
                    {
                        staticFloatResult.AmFloatList.RemoveAt(i);
                        AllSatelliteHasChanceToBeComputed = false;
                        continue;
                    }

                    // In L1L2 the L2 block must also reach the minimum, otherwise the whole entry
                    // is removed.
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        if (staticFloatResult.AmFloatList[i].RelatedL2ObsNum < Dynamicline.SolveConfig.MinSloveEpoch)
                        {
                            staticFloatResult.AmFloatList.RemoveAt(i);
                            AllSatelliteHasChanceToBeComputed = false;
                            continue;
                        }

                    }
                }

                #region 模糊度计算
                for (int i = staticFloatResult.AmFloatList.Count - 1; i >= 0; --i)
                {
                    // The per-ambiguity RMS is the square root of the mean squared residual;
                    // residuals 0.01, 0.02 and 0.02 m give √(0.0009/3) ≈ 0.0173 m.
                    staticFloatResult.AmFloatList[i].CombinRms = Math.Sqrt(staticFloatResult.AmFloatList[i].CombinRms / staticFloatResult.AmFloatList[i].RelatedCombinObsNum);
                    if (SolvModeUsed == StaticSloveMode.L1L2)
                    {
                        staticFloatResult.AmFloatList[i].L2Rms = Math.Sqrt(staticFloatResult.AmFloatList[i].L2Rms / staticFloatResult.AmFloatList[i].RelatedL2ObsNum);
                    }
                }
                // After a removal the normals were built for the old ambiguity count, so the pass
                // is rerun with the smaller list; each rerun uses one of the ten passes, and
                // positions are not corrected in it.
                if (!AllSatelliteHasChanceToBeComputed)
                    continue;
                Algorithm.Matrix MCor = new Algorithm.Matrix();
                try
                {
                    // The inverse of the ambiguity-only system gives MCor, the ambiguity
                    // corrections: the first n rows, then the n L2 rows in L1L2.
                    Algorithm.Matrix DAmInverse = ZAm.InvertGaussJordan();
                    MCor = DAmInverse * ZMTotal;
                    // The key is a stop index, not an epoch, and selects the Parkpos entry to
                    // correct.
                    foreach (int epn in saLinear.Keys)
                    {
                        // m is the stop's position correction, recovered by substituting MCor into
                        // the values kept when the stop was reduced; only its first three entries
                        // are applied.
                        Algorithm.Matrix m = saLinear[epn][0] - saLinear[epn][1] * MCor;
                        double tempDbl = 0;
                        // tempDbl is the unweighted normal vector dotted with the solved unknowns,
                        // position part first and then ambiguities, and is subtracted from the sum
                        // of squared residuals.
                        for (int k = 0; k < m.Rows; ++k)
                        {
                            tempDbl += saLinear[epn][2][k, 0] * m[k, 0];
                        }
                        for (int k = 0; k < MCor.Rows; ++k)
                        {
                            tempDbl += saLinear[epn][2][m.Rows + k, 0] * MCor[k, 0];
                        }
                        Total_Rms -= tempDbl;
                        // The correction is added to the stored stop position, so every epoch of
                        // that stop linearises about the moved position in the next pass.
                        Parkpos[epn].x += m[0, 0];
                        Parkpos[epn].y += m[1, 0];
                        Parkpos[epn].z += m[2, 0];
                    }
                    foreach (int epn in rlLinear.Keys)
                    {
                        // Same back-substitution as for stops, applied to one moving epoch. The
                        // correction goes to RefpositionBUfferList at that epoch index.
                        Algorithm.Matrix m = rlLinear[epn][0] - rlLinear[epn][1] * MCor;
                        double tempDbl = 0;
                        for (int k = 0; k < m.Rows; ++k)
                        {
                            tempDbl += rlLinear[epn][2][k, 0] * m[k, 0];
                        }
                        for (int k = 0; k < MCor.Rows; ++k)
                        {
                            tempDbl += rlLinear[epn][2][m.Rows + k, 0] * MCor[k, 0];
                        }
                        Total_Rms -= tempDbl;
                        RefpositionBUfferList[epn].x += m[0, 0];
                        RefpositionBUfferList[epn].y += m[1, 0];
                        RefpositionBUfferList[epn].z += m[2, 0];
                    }
                    for (int i = 0; i < staticFloatResult.AmFloatList.Count; ++i)
                    {
                        // Corrections are added to the current float values, so the ambiguities
                        // are not re-rounded in later passes.
                        staticFloatResult.AmFloatList[i].NCombinCalued = staticFloatResult.AmFloatList[i].NCombinCalued + MCor[i, 0];
                        if (SolvModeUsed == StaticSloveMode.L1L2)
                        {
                            staticFloatResult.AmFloatList[i].N2Calued = staticFloatResult.AmFloatList[i].N2Calued + MCor[staticFloatResult.AmFloatList.Count + i, 0];
                        }

                    }
                    // Multiplying by 1 twice leaves the inverse unchanged; it is kept as the last
                    // solved ambiguity inverse.
                    FinalDAm = DAmInverse * 1 * 1;

                }
                catch (Exception)
                {
                    return false;
                }
                #endregion

                // The RMS is taken over all accepted rows of both blocks. For example a reduced
                // sum of 0.018 over 200 rows gives √0.00009 ≈ 0.0095 m.
                Total_Rms = Math.Sqrt(Total_Rms / ObsNum);
                // The loop stops once two successive RMS values agree to within 0.0005; otherwise
                // the new RMS scales the residuals of the next pass.
                if (Math.Abs(Total_Rms - GrossErrorRms) < 0.0005)//更新GrossErrorRms，判断收敛条件
                {
                    break;
                }
                else
                {
                    GrossErrorRms = Total_Rms;
                }

                #endregion
            }
            // nCnt is the ambiguity count after any removals, and the stored matrix takes the
            // top-left block of FinalDAm with that size.
            int nCnt = staticFloatResult.AmFloatList.Count;
            if (SolvModeUsed == StaticSloveMode.L1L2)
            {
                staticFloatResult.DAm = new Algorithm.Matrix(nCnt * 2, nCnt * 2);
            }
            else
            {
                staticFloatResult.DAm = new Algorithm.Matrix(nCnt, nCnt);
            }

            // Element-wise copying fills the result's matrix from FinalDAm, whose size was set by
            // the last solved pass.
            for (int i = 0; i < staticFloatResult.DAm.Rows; i++)
            {
                for (int j = 0; j < staticFloatResult.DAm.Columns; j++)
                {
                    staticFloatResult.DAm[i, j] = FinalDAm[i, j];
                }
            }
            #endregion

            // Only a run that gets through all passes without an early return publishes its float
            // result.
            this.mStaticResultManage.StaticResultList.Add(staticFloatResult);
            return true;
        }
    }
}
