/*
 * Solves a static baseline between a reference and a moving station, appending triple-difference,
 * float and fixed result objects to the baseline's result manager and storing the final
 * moving-station position back on that station. SolveStaticLine seeds both endpoint coordinates
 * from the stations, calls SolveOnce, and in automatic mode reruns it up to four times, each time
 * excluding the one or two satellites with the largest residual RMS. SolveOnce runs the stages in
 * a fixed order: ephemeris and atmosphere setup, pairing of common epochs into single-difference
 * data, period splitting, reference-satellite choice, triple differencing, cycle-slip repair that
 * builds ambiguity arcs, float solution, LAMBDA fixing and the fixed-ambiguity solution. The
 * stages share instance fields rather than passing data: each one edits the per-epoch satellite
 * lists and carrier values in _UsedData, and each adjustment replaces _Pos2 with its solved moving
 * position so the next stage linearizes around it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using Algorithm;
using GPSData;
using Position;

namespace PostProcess
{
    /// <summary>
    /// Holds the working state of one baseline solution; the private stages assume the fields were
    /// filled by the stages before them, so the class is driven through SolveStaticLine or
    /// SolveOnce rather than by calling stages singly.
    /// </summary>
    public class StaticSlove  //静态基线解算
    {
        #region  public

        /// <summary>
        /// Supplies both observation files, the solve configuration, the satellite deletion tracks
        /// and the result manager that receives every result object built here.
        /// </summary>
        public StaticLine Staticline;  //处理的静态基线

        #endregion

        #region private

        /// <summary>
        /// Used to turn L1 cycles into metres in the triple difference, in slip detection and in
        /// the combined-wavelength formula of GetAntennaCorrection.
        /// </summary>
        private const double _Wavelen1 = 0.19029367279836487;   //L1波长

        /// <summary>
        /// Counterpart of _Wavelen1 for the second carrier; the same three places use it for L2
        /// cycles.
        /// </summary>
        private const double _Wavelen2 = 0.24421021342456825;   //L2波长

        /// <summary>
        /// Set by DecideSlovMode at the start of each SolveOnce; it decides which satellites
        /// SplitSlovePeriod keeps, which carriers the triple difference and slip detection use, and
        /// whether the Lc two-stage path or a single-model path runs.
        /// </summary>
        private StaticSloveMode _SlvMode;       //内业处理模式

        /// <summary>
        /// Fixed reference endpoint; every baseline component is reported as the solved moving
        /// position minus this point.
        /// </summary>
        private SpatialPosition _Pos1;          //基线第一个端点的空间直角坐标

        /// <summary>
        /// Moving endpoint; starts at the station's stored position and is overwritten after the
        /// triple difference, each float solution and each fixed solution, so each stage starts
        /// from the previous stage's answer.
        /// </summary>
        private SpatialPosition _Pos2;          //基线第二个端点的空间直角坐标

        /// <summary>
        /// Common epochs built by DealObsData. Periods and ambiguity arcs refer to epochs by their
        /// index in this list, and later stages edit each entry's prnForSolve list and L1/L2 values
        /// in place.
        /// </summary>
        private List<SdObsData> _UsedData;      //基线计算使用的数据

        /// <summary>
        /// Contiguous index ranges into _UsedData built by SplitSlovePeriod; each carries the
        /// reference satellite chosen for it, or -1 when none qualified.
        /// </summary>
        private List<StaticSolvePeriod> _SolvePeriods;//解算时段

        /// <summary>
        /// Ambiguity arcs as satellite number plus first and last epoch index, produced by
        /// DetectCycleSlip; FloatSlove creates one float ambiguity per entry.
        /// </summary>
        private List<AmbiguityParm> _AmbiguityParmList;

        /// <summary>
        /// Filled only by the automatic retry loop from residuals and applied in SplitSlovePeriod;
        /// it is cleared only at the start of SolveStaticLine, so exclusions pile up across reruns
        /// of one solve.
        /// </summary>
        private List<int> _UsedGlonassSatellite;    //不参与解算的卫星

        #endregion

        #region 构造函数

        /// <summary>
        /// Only allocates empty working lists and stores the baseline; no data is read until
        /// SolveStaticLine runs.
        /// </summary>
        public StaticSlove(StaticLine staticline)
        {
            _Pos1 = new SpatialPosition();
            _Pos2 = new SpatialPosition();
            _UsedData = new List<SdObsData>();
            _SolvePeriods = new List<StaticSolvePeriod>();
            _AmbiguityParmList = new List<AmbiguityParm>();
            _UsedGlonassSatellite = new List<int>();
            Staticline = staticline;
        }
        #endregion

        // 求基线解的总调方法
        public void SolveStaticLine()
        {
            //初始化变量内存
            _UsedGlonassSatellite.Clear();

            // Entry point for one baseline. Exclusions from an earlier call are dropped first, so
            // every call starts with all satellites allowed.
            this.PostInfoMsg(Properties.Resources.strStartProcessingBaseline + "  " + Staticline.LineName, ProInfoType.Content);

            // Marked unsolved before any work, so any early return below leaves the baseline
            // flagged as not correctly solved; it becomes true only after all reruns succeed.
            Staticline.SolveResultManage.IsSolveCorrect = false;

            //获得两端点空间直角坐标
            _Pos1 = new SpatialPosition(Staticline.RefObsfile.ObsStation.WGSSpatialPosition);
            // _Pos2 is the a-priori moving position the triple difference linearizes around; later
            // reruns within this call start from whatever position the previous SolveOnce left in
            // _Pos2.
            _Pos2 = new SpatialPosition(Staticline.MovObsfile.ObsStation.WGSSpatialPosition);
            string strCheckMsg = "";

            //一次解算
            bool IsUsable = SolveOnce(out strCheckMsg);

            // SolveOnce already posted the failure message, so this return skips the check message
            // and leaves the station position unchanged.
            if (!IsUsable)
            {
                return;
            }

            //自动多次解算模式
            int count = 0;
            // AutoProcessMode 1 turns on the retry loop; with any other value the first solution
            // stands whatever its eligibility.
            if (Staticline.SolveConfig.AutoProcessMode == 1)
            {
                // At most four reruns: count goes 1 to 4 and the loop stops as soon as the result
                // manager reports the solution eligible.
                while (!Staticline.SolveResultManage.IsEligible && count < 4)
                {
                    count++;

                    //根据最后一次解算结果的残差剔除卫星
                    StaticSloveBaseResult finalFloatResult = Staticline.SolveResultManage.GetLastResult();

                    // Only float and fixed results carry a residual list; if GetLastResult returns
                    // any other type, or null, reslist stays null and the else branch at the end
                    // stops retrying.
                    ResidualList reslist = null;
                    if (finalFloatResult is StaticSloveFloatResult)
                    {
                        reslist = (finalFloatResult as StaticSloveFloatResult).Reslist;
                    }
                    else if (finalFloatResult is StaticSloveFixedResult)
                    {
                        reslist = (finalFloatResult as StaticSloveFixedResult).Reslist;
                    }

                    if (reslist != null)
                    {
                        // One pass over the residual list keeps the largest ComResRms in
                        // max1/maxPrn and a runner-up in max2/maxPrn2, skipping satellites already
                        // excluded; for example RMS 5 then 4 in key order gives maxPrn for the 5
                        // and maxPrn2 for the 4.
                        double max1 = 0;
                        double max2 = 0;

                        int maxPrn = 0;
                        int maxPrn2 = 0;

                        foreach (int prn in reslist.ResDatas.Keys)
                        {
                            if (_UsedGlonassSatellite.Contains(prn))
                            {
                                continue;
                            }

                            //残差最大值与次大值
                            if (reslist.ResDatas[prn].ComResRms > max1)
                            {
                                max1 = reslist.ResDatas[prn].ComResRms;
                                maxPrn = prn;
                            }
                            else if (reslist.ResDatas[prn].ComResRms > max2)
                            {
                                max2 = reslist.ResDatas[prn].ComResRms;
                                maxPrn2 = prn;
                            }
                        }

                        // With more than 8 satellites in the list two satellites are excluded per
                        // round, otherwise one; the Contains checks keep the exclusion list free
                        // of duplicates.
                        if (reslist.ResDatas.Count > 8)
                        {
                            if (!_UsedGlonassSatellite.Contains(maxPrn))
                                _UsedGlonassSatellite.Add(maxPrn);

                            if (!_UsedGlonassSatellite.Contains(maxPrn2))
                                _UsedGlonassSatellite.Add(maxPrn2);
                        }
                        else
                        {
                            if (!_UsedGlonassSatellite.Contains(maxPrn))
                                _UsedGlonassSatellite.Add(maxPrn);
                        }

                        // 卫星数目不少于4，重新解算
                        if (reslist.ResDatas.Count >= 4)
                        {
                            // 重新进行解算流程
                            IsUsable = SolveOnce(out strCheckMsg);
                            // The four-satellite test above uses the previous residual list,
                            // counted before the new exclusions; a rerun that fails ends the whole
                            // solve with IsSolveCorrect still false and no station update.
                            if (!IsUsable)
                            {
                                return;
                            }
                        }
                        else
                        {
                            // Fewer than four satellites left: stop retrying and keep the last
                            // solution.
                            break;
                        }
                    }
                    else
                    {
                        // No residual list to rank satellites by, so no further exclusion is
                        // possible.
                        break;
                    }
                }
            }

            // strCheckMsg comes from the last successful SolveOnce; it is posted as plain content
            // when eligible and as an alarm otherwise, but the baseline still counts as solved in
            // both cases.
            if (Staticline.SolveResultManage.IsEligible)
            {
                this.PostInfoMsg(strCheckMsg, ProInfoType.Content);
            }
            else
            {
                this.PostInfoMsg(strCheckMsg, ProInfoType.Alarm);
            }

            // Reached only when every SolveOnce call returned true.
            Staticline.SolveResultManage.IsSolveCorrect = true;

            // _Pos2 now holds the moving position from the last adjustment of the last run; it is
            // stored as a baseline-sourced position under this line's name, and the returned index
            // becomes the station's current position.
            int index = Staticline.MovObsfile.ObsStation.UpdateOneStationPosition(StationPosSourceType.BaseLine, Staticline.LineName, this._Pos2);

            Staticline.MovObsfile.ObsStation.PosIndex = index;

        }

        //求基线解的主方法
        public bool SolveOnce(out string strCheckMsg)
        {
            //初始化变量内存
            Staticline.SolveResultManage.StaticResultList.Clear();

            // The result list was just cleared, so it holds only this run's results in stage
            // order; GetFixedResult and GetFloatResult lookups in later stages therefore see this
            // run only. strCheckMsg stays empty unless the run reaches CheckSolveResult.
            strCheckMsg = "";

            //根据基线长度和状态，确定基线解算模型
            this.DecideSlovMode();

            // Progress total: 7 steps for a single model, 9 for Lc because Lc runs Lw float and
            // fix before Lc float and fix.
            int step = 7;
            StaticSloveFixedResult fixedResult;
            StaticSloveFixedResult fixedResultLc;

            #region 固定求解模型的执行流程

            // 通过事件交互的方式传递解算进度和步骤

            bool bIsSlvModeLc = _SlvMode == StaticSloveMode.Lc;

            // Only the Lc path needs the extra two progress steps.
            if (bIsSlvModeLc)
            {
                step = 9;
            }

            // OnePostStep reports step out of total; step 0 marks the start of the run.
            this.OnePostStep(0, step, Properties.Resources.strStartProcessingBaseline);

            //步骤0：初始化生成解算需要的卫星星历，整理电离层和对流层改正模型参数

            this.GetBroadcastEphForSolve();

            // Ephemeris lists and ionosphere/troposphere parameters are set process-wide before
            // any observation is processed.
            this.DealEpEpoch();

            // DealObsData returns false both when a file read throws and when too few common
            // epochs were kept; the message names the second case for both.
            if (!this.DealObsData())
            {
                // Every failure branch below follows the same pattern: post an error naming the
                // stage and return false, leaving earlier results in the list.
                this.PostInfoMsg(Properties.Resources.strSolveFailed + Properties.Resources.strFewComEpochData, ProInfoType.Error);

                return false;
            }

            // Period splitting needs _UsedData from DealObsData and _SlvMode from DecideSlovMode.
            this.OnePostStep(1, step, Properties.Resources.strStartSpllitSolvePeriod);

            //步骤1：进行解算时段的分割

            if (!this.SplitSlovePeriod())
            {
                // Fails when no period, including a trailing one, reached the minimum size.
                this.PostInfoMsg(Properties.Resources.strSolveFailed + Properties.Resources.strSplitSessionFailed, ProInfoType.Error);

                return false;
            }

            // Reference satellites are chosen per period; the step also shifts carrier values by
            // whole cycles, which the later stages rely on.
            this.OnePostStep(2, step, Properties.Resources.strSelectingReferenceSatellite);

            //步骤2：挑选先验参考卫星

            if (!this.SelectRefSate())
            {
                // Fails only when every period ended up without a reference satellite.
                this.PostInfoMsg(Properties.Resources.strSolveFailed + Properties.Resources.strSelectingReferenceSatellite, ProInfoType.Error);

                return false;
            }

            // The triple difference gives the first baseline estimate and moves _Pos2 before slip
            // detection uses it.
            this.OnePostStep(3, step, Properties.Resources.strProcessing + Properties.Resources.strTriple);

            //步骤3：三差处理

            if (!this.TripleDiffProssing())
            {
                // Fails when the normal matrix cannot be inverted or three or fewer observations
                // were used.
                this.PostInfoMsg(Properties.Resources.strSolveFailed + Properties.Resources.strTriple, ProInfoType.Error);

                return false;
            }

            // Slip repair has no failure return; it may still leave no ambiguity arcs, which makes
            // FloatSlove fail.
            this.OnePostStep(4, step, Properties.Resources.strDetectingSlips);

            //步骤4：周跳探测与修复

            this.DetectCycleSlip();

            // Lc path: Lw float, Lw fix and Lw fixed baseline come first, because the Lc float and
            // fixed solutions subtract the Lw fixed integers found here.
            if (bIsSlvModeLc)
            {
                // Lw is solved with the same float routine as any single model.
                this.OnePostStep(5, step, Properties.Resources.strProcessing + "Lw" + Properties.Resources.strFloat);

                //步骤5:整周模糊度浮点解算
                if (!this.FloatSlove(StaticSloveMode.Lw))
                {
                    this.PostInfoMsg(Properties.Resources.strSolveFailed + "Lw" + Properties.Resources.strFloat, ProInfoType.Error);

                    return false;
                }

                this.OnePostStep(6, step, Properties.Resources.strProcessing + "Lw" + Properties.Resources.strFixed);


                //步骤6:整周模糊度固定解算
                if (!this.FixAmbiguity(StaticSloveMode.Lw, out fixedResult))
                {
                    this.PostInfoMsg(Properties.Resources.strSolveFailed + "Lw" + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);

                    return false;
                }

                // This appends the Lw fixed result and moves _Pos2; FloatSlove(Lc) then finds that
                // result through GetFixedResult and starts from the moved position.
                if (!getBaseResultByNFixed(StaticSloveMode.Lw, ref fixedResult))
                {
                    this.PostInfoMsg(Properties.Resources.strSolveFailed + "Lw" + Properties.Resources.strFixed, ProInfoType.Error);

                    return false;
                }

                // Lc float starts from the Lw fixed position and returns false if no Lw fixed
                // result exists.
                this.OnePostStep(7, step, Properties.Resources.strProcessing + "Lc" + Properties.Resources.strFloat);

                //步骤7:整周模糊度浮点解算
                if (!this.FloatSlove(StaticSloveMode.Lc))
                {
                    this.PostInfoMsg(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strFloat, ProInfoType.Error);

                    return false;
                }

                this.OnePostStep(8, step, Properties.Resources.strProcessing + "Lc" + Properties.Resources.strFixed);

                //步骤8:整周模糊度固定解算
                if (!this.FixAmbiguity(StaticSloveMode.Lc, out fixedResultLc))
                {
                    this.PostInfoMsg(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);

                    return false;
                }

                // The Lc fixed solution appended here is the last result of the Lc path.
                if (!this.getBaseResultByNFixed(StaticSloveMode.Lc, ref fixedResultLc))
                {
                    this.PostInfoMsg(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strFixed, ProInfoType.Error);

                    return false;
                }
                // Passing step equal to total reports completion.
                this.OnePostStep(step, step, Properties.Resources.strSolveFinished);
            }
            else   //用于非LC 模型的固定模型L1、L2、Lw、Ln
            {
                // Non-Lc path: one float solution in the chosen model, then fixing unless the
                // single-frequency long-line rule below skips it.
                this.OnePostStep(5, step, Properties.Resources.strProcessing + this._SlvMode.ToString() + Properties.Resources.strFloat);

                //步骤5:整周模糊度浮点解算
                if (!this.FloatSlove(this._SlvMode))
                {
                    this.PostInfoMsg(Properties.Resources.strSolveFailed + this._SlvMode.ToString() + Properties.Resources.strFloat, ProInfoType.Error);

                    return false;
                }

                this.OnePostStep(6, step, Properties.Resources.strProcessing + this._SlvMode.ToString() + Properties.Resources.strFixed);

                //步骤6:整周模糊度固定解算，单频长基线不固定
                if (!((_SlvMode == StaticSloveMode.L1 || _SlvMode == StaticSloveMode.L2) && !(this.Staticline.LineLength < this.Staticline.SolveConfig.L1FixedDistance)))
                {
                    // Reached unless the mode is L1 or L2 and LineLength is not below
                    // L1FixedDistance; for example L1 with LineLength 12000 and L1FixedDistance
                    // 10000 skips fixing and the float result is the final one, while Lw, Ln or a
                    // shorter single-frequency line are fixed.
                    if (!this.FixAmbiguity(this._SlvMode, out fixedResult))
                    {
                        this.PostInfoMsg(Properties.Resources.strSolveFailed + this._SlvMode.ToString() + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);

                        return false;
                    }

                    if (!this.getBaseResultByNFixed(this._SlvMode, ref fixedResult))
                    {
                        this.PostInfoMsg(Properties.Resources.strSolveFailed + this._SlvMode.ToString() + Properties.Resources.strFixed, ProInfoType.Error);

                        return false;
                    }
                }
                // Completion is reported whether or not fixing was skipped.
                this.OnePostStep(step, step, Properties.Resources.strSolveFinished);

            }
            #endregion

            // CheckSolveResult only fills the message; its outcome does not change the true
            // return, since only stage failures return false.
            this.Staticline.CheckSolveResult(out strCheckMsg);

            return true;
        }

        #region 解算中需要的各方法

        //根据观测文件中的星历信息，整理出广播星历结构体
        private void GetBroadcastEphForSolve()
        {
            // With the project-wide ephemeris option set, the project's combined GPS and GLONASS
            // lists are installed directly. These are static members, so they replace whatever an
            // earlier baseline installed.
            if (Staticline.ProDoc.ProInfo.IsUseComEph)
            {
                Satellite.broadcastEphemeris = Staticline.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
                GloSatellite.EphemerisLists = Staticline.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris;
            }
            else
            {
                // Otherwise the lists are built from the two files: the reference file's entries
                // form a new list, then each moving-file entry is merged in.
                int i = 0;

                // GPS entries from the moving file go through PutinBroadcastEphemeris rather than
                // a plain add.
                Satellite.broadcastEphemeris = new List<NavData>(Staticline.RefObsfile.EphInfo.GPSEphemeris);

                for (i = 0; i < Staticline.MovObsfile.EphInfo.GPSEphemeris.Count; i++)
                {
                    Satellite.PutinBroadcastEphemeris(Staticline.MovObsfile.EphInfo.GPSEphemeris[i]);
                }

                // GLONASS entries follow the same pattern through AppendEphemeris.
                GloSatellite.EphemerisLists = new List<GLONav>(Staticline.RefObsfile.EphInfo.GLOEphemeris);

                for (i = 0; i < Staticline.MovObsfile.EphInfo.GLOEphemeris.Count; i++)
                {
                    GloSatellite.AppendEphemeris(Staticline.MovObsfile.EphInfo.GLOEphemeris[i]);
                }
            }
        }

        //处理电离层和对流层改正的模型参数和大气参数
        private void DealEpEpoch()
        {
            // Ionosphere coefficients come from the reference header when it has them, else from
            // the moving header, else the model is reset.
            if (Staticline.RefObsfile.OFileHeader.IsHaveIonParameters)
            {
                TropAndIon.IonDelay.SetIonParameter(Staticline.RefObsfile.OFileHeader.IonoAlpha, Staticline.RefObsfile.OFileHeader.IonoBeta);
            }
            else if (Staticline.MovObsfile.OFileHeader.IsHaveIonParameters)
            {
                TropAndIon.IonDelay.SetIonParameter(Staticline.MovObsfile.OFileHeader.IonoAlpha, Staticline.MovObsfile.OFileHeader.IonoBeta);
            }
            else
            {
                // Neither header carries ionosphere coefficients.
                TropAndIon.IonDelay.ReSetIonParameter();
            }
            //设置对流层气象参数 
            TropAndIon.TropDelay.SetAtmosphereParameter(Staticline.SolveConfig.Trop_TS, Staticline.SolveConfig.Trop_PS, Staticline.SolveConfig.Trop_HS);
        }

        //处理观测数据，生成两测站共同历元的单差数据
        private bool DealObsData()
        {
            // The whole read is inside one try: any exception, such as a missing file or a bad
            // record, makes the method return false.
            try
            {
                // Minimum spacing between kept common epochs, compared with GPStime differences
                // below; it thins the data rather than aligning it.
                double slvePeriod = Staticline.SolveConfig.SloveEpochGap;
                // Both project files are opened and read in step, record by record.
                FileStream s1 = File.Open(Staticline.RefObsfile.FileProjectPath, FileMode.Open);

                FileStream s2 = File.Open(Staticline.MovObsfile.FileProjectPath, FileMode.Open);

                // One formatter with ProjectFileBinder deserializes both streams.
                BinaryFormatter b1 = new BinaryFormatter() { Binder = new ProjectFileBinder() };

                //跳过2个文件的预留信息段
                double tinternal1 = (double)(b1.Deserialize(s1));
                // Each file begins with a double and an int; the int bounds how many epoch records
                // are read from that file in the loop below.
                int nReserved1 = (int)(b1.Deserialize(s1));

                double tinternal2 = (double)(b1.Deserialize(s2));
                int nReserved2 = (int)(b1.Deserialize(s2));


                EpochObserv epoch1 = new EpochObserv();

                EpochObserv epoch2 = new EpochObserv();

                //中间变量
                int epochNum1 = 0;
                int epochNum2 = 0;
                // Selects which file to advance next: 0 reads the next reference epoch, 1 the next
                // moving epoch. Starting at 0 makes the first pass read from the reference file.
                int flag = 0;
                GPStime tl = new GPStime();
                double dt;
                // Two-pointer merge by time: it ends as soon as either file runs out of records,
                // so unmatched tail epochs of the other file are never read.
                while (epochNum1 < nReserved1 && epochNum2 < nReserved2)
                {
                    // Only one file advances per pass; the other keeps its current epoch for
                    // comparison.
                    if (flag == 0)
                    {
                        epoch1 = (EpochObserv)b1.Deserialize(s1);
                        epochNum1++;
                    }
                    else
                    {
                        epoch2 = (EpochObserv)b1.Deserialize(s2);
                        epochNum2++;
                    }

                    // Epochs count as simultaneous when their times differ by less than a tenth of
                    // the observation interval.
                    double interval = Staticline.EpochInternal;

                    dt = epoch1.EpochTime - epoch2.EpochTime;

                    // Example with interval 1: dt -0.5 means the reference is behind, so it
                    // advances; dt 0.5 advances the moving file; dt 0.04 is a match.
                    if (dt <= -1 * interval / 10)
                    {
                        flag = 0;
                    }
                    else if (dt >= interval / 10)
                    {
                        flag = 1;
                    }
                    else
                    {
                        // After a match the reference file advances next and the moving epoch
                        // waits until the reference catches up.
                        flag = 0;

                        // Common epoch time: week from the reference epoch and the mean of both
                        // seconds-of-week, rounded, so 100.0 and 100.04 give 100.
                        GPStime tt1 = new GPStime(epoch1.EpochTime.Week, Math.Round(((epoch1.EpochTime.Second + epoch2.EpochTime.Second) / 2)));

                        // An epoch is kept only when at least slvePeriod has passed since the last
                        // kept one; with a gap of 5 and an epoch kept at 100, a match at 103 is
                        // dropped and one at 105 kept.
                        if (tt1 - tl >= slvePeriod)
                        {

                            // Each station's undifferenced data is built with the configured
                            // orbit, system and troposphere settings, then completed with that
                            // station's own position and the elevation limit.
                            UdObsData datuse1 = new UdObsData(Staticline.SolveConfig.OrbitType, Staticline.SolveConfig.UsedSystem, Staticline.SolveConfig.TroptypeUsed);

                            UdObsData datuse2 = new UdObsData(Staticline.SolveConfig.OrbitType, Staticline.SolveConfig.UsedSystem, Staticline.SolveConfig.TroptypeUsed);

                            datuse1.GetFromRaw(epoch1);

                            datuse1.UpdateDetailInfo(_Pos1, Staticline.SolveConfig.eleLimit);

                            datuse2.GetFromRaw(epoch2);

                            datuse2.UpdateDetailInfo(_Pos2, Staticline.SolveConfig.eleLimit);

                            // The single-difference epoch combines the two stations' data and is
                            // what every later stage reads.
                            SdObsData sigdat1 = new SdObsData(Staticline.SolveConfig.TroptypeUsed);

                            sigdat1.GetDataFromUdObsData(datuse1, datuse2);

                            // _UsedData is appended to, not rebuilt, in this method.
                            this._UsedData.Add(sigdat1);

                            // tl moves only when an epoch is kept, so the spacing rule is measured
                            // from kept epochs, not from every match.
                            tl = tt1.Clone();
                        }
                    }
                }
                s1.Close();
                s2.Close();
            }
            catch (Exception)
            {
                return false;
            }
            // Too few kept epochs counts as failure even though the files were read without error.
            if (_UsedData.Count < Staticline.SolveConfig.MinSloveEpoch)
            {
                return false;
            }
            return true;
        }

        //自动确定解算模式
        private void DecideSlovMode()
        {
            // If the configured mode is not L1 and either header has a zero in GPSObsType[5], the
            // configuration itself is switched to Auto, so the change persists into later runs.
            if (Staticline.SolveConfig.SloveMode != StaticSloveMode.L1)
            {
                if (Staticline.RefObsfile.OFileHeader.GPSObsType[5] == 0 || Staticline.MovObsfile.OFileHeader.GPSObsType[5] == 0)
                {
                    this.Staticline.SolveConfig.SloveMode = StaticSloveMode.Auto;

                }
            }

            // Auto picks by line length and by both headers' GPSObsType[5].
            if (Staticline.SolveConfig.SloveMode == StaticSloveMode.Auto)
            {
                // Example: LcModeDistance 5000 and LineLength 8000 with both entries nonzero gives
                // Lc; LineLength 3000 gives L1.
                if (Staticline.LineLength < Staticline.SolveConfig.LcModeDistance)
                {
                    this._SlvMode = StaticSloveMode.L1;
                }
                else
                {
                    // A long line still falls back to L1 when either file has a zero in that
                    // entry.
                    if (Staticline.RefObsfile.OFileHeader.GPSObsType[5] == 0 || Staticline.MovObsfile.OFileHeader.GPSObsType[5] == 0)
                    {
                        this._SlvMode = StaticSloveMode.L1;
                    }
                    else
                    {
                        this._SlvMode = StaticSloveMode.Lc;
                    }
                }
            }
            else
            {
                // An explicit configured mode is used as given.
                this._SlvMode = Staticline.SolveConfig.SloveMode;

            }

            // The result manager records the mode the run actually used.
            Staticline.SolveResultManage.SolveMode = _SlvMode;
        }

        //分割解算时段
        private bool SplitSlovePeriod()
        {
            // Assumes _UsedData is non-empty, since the first period's start time is read from
            // index 0.
            int i = 0, j = 0;
            this._SolvePeriods = new List<StaticSolvePeriod>();
            GPStime startTime = ((BaseObsData)this._UsedData[0]).EpochTime.Clone();
            // num counts epochs of the current period seen so far, not counting the epoch being
            // tested.
            int num = 0;
            int startIndex = 0;
            #region 代码
            // Each epoch's prnForSolve is rebuilt from scratch here, so removals made by a
            // previous run's later stages are undone before every run.
            for (i = 0; i < this._UsedData.Count; i++)
            {
                // L1 and L2 modes both start from prnForL1AboveCutAngle; the other modes use
                // prnForL1L2AboveCutAngle.
                if (this._SlvMode == StaticSloveMode.L1)
                {
                    this._UsedData[i].prnForSolve = new List<int>(((BaseObsData)this._UsedData[i]).prnForL1AboveCutAngle);
                }
                else if (this._SlvMode == StaticSloveMode.L2)
                {
                    this._UsedData[i].prnForSolve = new List<int>(((BaseObsData)this._UsedData[i]).prnForL1AboveCutAngle);
                }
                else
                {
                    this._UsedData[i].prnForSolve = new List<int>(((BaseObsData)this._UsedData[i]).prnForL1L2AboveCutAngle);
                }

                GPStime epochTime = ((BaseObsData)this._UsedData[i]).EpochTime;

                // Walks backwards so RemoveAt does not skip the entry that slides into the freed
                // slot.
                for (j = this._UsedData[i].prnForSolve.Count - 1; j >= 0; j--)
                {
                    int prni = this._UsedData[i].prnForSolve[j];
                    // A result of 0 from isPrnDeleted removes the satellite at this epoch; the
                    // baseline's track list and both files' track lists are checked in turn.
                    if (Staticline.SatetrackList.isPrnDeleted(prni, epochTime) == 0)
                    {
                        this._UsedData[i].prnForSolve.RemoveAt(j);
                        continue;
                    }
                    if (Staticline.RefObsfile.SatetrackList.isPrnDeleted(prni, epochTime) == 0)
                    {
                        this._UsedData[i].prnForSolve.RemoveAt(j);
                        continue;
                    }
                    if (Staticline.MovObsfile.SatetrackList.isPrnDeleted(prni, epochTime) == 0)
                    {
                        this._UsedData[i].prnForSolve.RemoveAt(j);
                        continue;
                    }
                }

                // 删除已被剔除的卫星
                for (j = this._UsedData[i].prnForSolve.Count - 1; j >= 0; j--)
                {
                    int prni = this._UsedData[i].prnForSolve[j];

                    // Satellites excluded by the automatic retry loop are removed from every
                    // epoch.
                    if (this._UsedGlonassSatellite.Contains(prni))
                    {
                        this._UsedData[i].prnForSolve.RemoveAt(j);
                        continue;
                    }
                }

                // A period closes at epoch i, inclusive, once it spans at least PeriodTime and
                // holds at least MinSloveEpoch epochs. Example with 30-second epochs from time 0
                // and PeriodTime 3600: at i = 120 the span is 3600 and num is 120, so indices 0 to
                // 120 (121 epochs) form a period and the next one starts at 121.
                if (epochTime - startTime >= Staticline.SolveConfig.PeriodTime && num + 1 >= Staticline.SolveConfig.MinSloveEpoch)
                {
                    StaticSolvePeriod ts = new StaticSolvePeriod();
                    ts.StartTime = startTime.Clone();
                    ts.StartIndex = startIndex;
                    ts.EndTime = epochTime.Clone();
                    ts.EndIndex = i;
                    ts.EpochNum = num + 1;
                    this._SolvePeriods.Add(ts);
                    // When the last epoch closes a period, no new start is set and the trailing
                    // check below sees num 0.
                    if (i != this._UsedData.Count - 1)
                    {
                        startTime = ((BaseObsData)this._UsedData[i + 1]).EpochTime.Clone();
                        startIndex = i + 1;
                    }
                    // continue skips the num++ so the closing epoch is not counted twice.
                    num = 0;
                    continue;
                }
                num++;
            }
            // Trailing epochs form a last period only if there are at least MinSloveEpoch of them
            // when no period closed yet, or five times that otherwise. With MinSloveEpoch 10, 30
            // leftover epochs are dropped after a closed period but kept when they are the whole
            // data; dropped epochs belong to no period and every later stage skips them.
            double tempValue = Staticline.SolveConfig.MinSloveEpoch;
            if (this._SolvePeriods.Count > 0)
            {
                tempValue = Staticline.SolveConfig.MinSloveEpoch * 5;
            }
            // num here equals the number of epochs from startIndex to the end.
            if (num >= tempValue)
            {
                StaticSolvePeriod ts = new StaticSolvePeriod();
                ts.StartTime = startTime.Clone();
                ts.StartIndex = startIndex;
                ts.EndTime = ((BaseObsData)this._UsedData[this._UsedData.Count - 1]).EpochTime.Clone();
                ts.EndIndex = this._UsedData.Count - 1;
                ts.EpochNum = num;
                this._SolvePeriods.Add(ts);
            }
            //如果得不出足够的时段数目，解算失败 
            if (this._SolvePeriods.Count < 1)
            {
                // No usable period means nothing to solve.
                return false;
            }
            return true;
            #endregion
        }

        //挑选参考卫星，要求观测历元数最多，历元数相同时取平均高度角最高者
        private bool SelectRefSate()
        {
            int k, t;
            int id = 0;
            #region 代码段
            // For each period, counts the epochs in which every satellite appears and sums its
            // mean elevation over both stations.
            for (id = 0; id < this._SolvePeriods.Count; id++)
            {
                List<int> tempList = new List<int>();
                List<int> epochNumList = new List<int>();
                List<double> tempEleList = new List<double>();
                // Index ranges are inclusive at both ends.
                for (k = _SolvePeriods[id].StartIndex; k <= _SolvePeriods[id].EndIndex; k++)
                {
                    for (t = 0; t < _UsedData[k].prnForSolve.Count; t++)
                    {
                        int prn = _UsedData[k].prnForSolve[t];
                        int index = tempList.IndexOf(prn);
                        if (index == -1)
                        {
                            tempList.Add(prn);
                            epochNumList.Add(1);
                            tempEleList.Add((_UsedData[k].AEle[prn] + _UsedData[k].BEle[prn]) / 2);
                        }
                        else
                        {
                            epochNumList[index]++;
                            tempEleList[index] = tempEleList[index] + (_UsedData[k].AEle[prn] + _UsedData[k].BEle[prn]) / 2;
                        }
                    }
                }
                // deleteList gathers satellites seen in fewer than MinSloveEpoch epochs of this
                // period.
                List<int> deleteList = new List<int>();
                int refsate = -1;
                // The count threshold starts at MinSloveEpoch, so a candidate needs more epochs
                // than that, or exactly that many with a mean elevation above 0; refsate stays -1
                // if none qualifies.
                int maxEpoch = Staticline.SolveConfig.MinSloveEpoch;
                double avgEle = 0;
                for (k = 0; k < tempList.Count; k++)
                {
                    //剔除历元数目不足的卫星
                    if (epochNumList[k] < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        // Short-lived satellites are still examined as reference candidates in the
                        // same pass, but only those above the count threshold can win.
                        deleteList.Add(tempList[k]);
                    }
                    //找到最长观测的卫星
                    if (epochNumList[k] > maxEpoch)
                    {
                        // Ties on epoch count go to the higher mean elevation: satellites A and B
                        // both with 100 epochs and means 0.7 and 0.9 give A first, then B replaces
                        // it.
                        refsate = tempList[k];
                        maxEpoch = epochNumList[k];
                        avgEle = tempEleList[k] / epochNumList[k];
                    }
                    else
                        if (epochNumList[k] == maxEpoch)
                        {
                            if (tempEleList[k] / epochNumList[k] > avgEle)
                            {
                                refsate = tempList[k];
                                avgEle = tempEleList[k] / epochNumList[k];
                            }
                        }
                }
                // A configured RefSate of -1 means choose automatically.
                if (Staticline.SolveConfig.RefSate == -1)
                {
                    this._SolvePeriods[id].RefSate = refsate;
                }
                else
                {
                    // A configured reference is kept only if it was seen in this period and is not
                    // short-lived; otherwise the automatic choice is used.
                    if (tempList.Contains(Staticline.SolveConfig.RefSate) && (!deleteList.Contains(Staticline.SolveConfig.RefSate)))
                    {
                        this._SolvePeriods[id].RefSate = Staticline.SolveConfig.RefSate;
                    }
                    else
                    {
                        this._SolvePeriods[id].RefSate = refsate;
                    }
                }
                // Double differences need the reference satellite, so an epoch without it loses
                // its whole list; with RefSate -1 every epoch of the period is emptied.
                for (k = this._SolvePeriods[id].StartIndex; k <= this._SolvePeriods[id].EndIndex; k++)
                {
                    if (!this._UsedData[k].prnForSolve.Contains(this._SolvePeriods[id].RefSate))
                    {
                        this._UsedData[k].prnForSolve.Clear();
                    }
                    // Short-lived satellites are then removed from every epoch of the period.
                    for (t = 0; t < deleteList.Count; t++)
                    {
                        int prn = deleteList[t];
                        if (this._UsedData[k].prnForSolve.Contains(prn))
                        {
                            this._UsedData[k].prnForSolve.Remove(prn);
                        }
                    }
                }

                //将时段内每颗卫星的载波观测值减去其首次出现时的整周数
                bool[] temArray = new bool[103];
                // Per satellite and per period, the rounded L1 and L2 of its first epoch in the
                // period are subtracted from that epoch and all later ones, e.g. 1234567.3 becomes
                // 0.3; each series shifts by a constant integer, and arrays indexed by satellite
                // number need numbers below 103 here and in later stages.
                double[,] tempArray2 = new double[103, 2];
                for (k = this._SolvePeriods[id].StartIndex; k <= this._SolvePeriods[id].EndIndex; k++)
                {
                    for (t = 0; t < _UsedData[k].prnForSolve.Count; t++)
                    {
                        int prn = _UsedData[k].prnForSolve[t];
                        // The offset is taken once per satellite; the flags are per period, so a
                        // satellite in two periods gets a separate offset in each.
                        if (temArray[prn] == false)
                        {
                            temArray[prn] = true;
                            tempArray2[prn, 0] = Math.Round(((BaseObsData)_UsedData[k]).L1[prn]);
                            tempArray2[prn, 1] = Math.Round(((BaseObsData)_UsedData[k]).L2[prn]);
                        }
                        ((BaseObsData)_UsedData[k]).L1[prn] -= tempArray2[prn, 0];
                        ((BaseObsData)_UsedData[k]).L2[prn] -= tempArray2[prn, 1];
                    }
                }
            }
            #endregion

            #region 代码
            // The run can go on if at least one period has a reference satellite; periods with -1
            // are skipped by every later stage.
            bool bIsUsable = false;
            for (t = 0; t < this._SolvePeriods.Count; t++)
            {
                if (this._SolvePeriods[t].RefSate != -1)
                {
                    bIsUsable = true;
                    break;
                }
            }
            #endregion
            return bIsUsable;
        }

        //计算两测站天线相位中心高对组合观测值的改正
        private double GetAntennaCorrection(double coefL1, double coefL2, double eleA, double eleB)
        {
            // Returns, in metres of the combination coefL1*L1 + coefL2*L2, the antenna-height
            // difference projected with the sine of each station's elevation; callers subtract it
            // from the modelled value.
            double refHeightL1 = 0;
            double movHeightL1 = 0;
            double refHeightL2 = 0;
            double movHeightL2 = 0;
            double refBiasL1 = 0;
            double refBiasL2 = 0;

            // Without antenna data the vertical offsets stay 0 and only trueAntiHeight is used.
            if (Staticline.RefObsfile.OFileHeader.ant.isHaveAntaData)
            {
                refBiasL1 = Staticline.RefObsfile.OFileHeader.ant.B_N[0].biasU;

                if (Staticline.RefObsfile.OFileHeader.ant.B_N.Length > 1)
                {
                    refBiasL2 = Staticline.RefObsfile.OFileHeader.ant.B_N[1].biasU;
                }
                else
                {
                    // With a single offset entry, L2 uses the L1 offset.
                    refBiasL2 = refBiasL1;
                }
            }

            // Per-frequency height is trueAntiHeight plus that frequency's offset.
            refHeightL1 = Staticline.RefObsfile.OFileHeader.trueAntiHeight + refBiasL1;

            refHeightL2 = Staticline.RefObsfile.OFileHeader.trueAntiHeight + refBiasL2;

            double movBiasL1 = 0;

            double movBiasL2 = 0;

            if (Staticline.MovObsfile.OFileHeader.ant.isHaveAntaData)
            {
                movBiasL1 = Staticline.MovObsfile.OFileHeader.ant.B_N[0].biasU;

                if (Staticline.MovObsfile.OFileHeader.ant.B_N.Length > 1)
                {
                    movBiasL2 = Staticline.MovObsfile.OFileHeader.ant.B_N[1].biasU;
                }
                else
                {
                    movBiasL2 = movBiasL1;
                }
            }

            movHeightL1 = Staticline.MovObsfile.OFileHeader.trueAntiHeight + movBiasL1;

            movHeightL2 = Staticline.MovObsfile.OFileHeader.trueAntiHeight + movBiasL2;

            // Moving height times the sine of the moving station's elevation minus the
            // reference's, one difference per frequency; elevations are passed to Math.Sin in
            // radians.
            double diffL1 = movHeightL1 * Math.Sin(eleB) - refHeightL1 * Math.Sin(eleA);

            double diffL2 = movHeightL2 * Math.Sin(eleB) - refHeightL2 * Math.Sin(eleA);

            //组合观测值波长，0.046471658447433645 为两波长之积
            double combWaveLen = 0.046471658447433645 / (coefL1 * _Wavelen2 + coefL2 * _Wavelen1);

            // Each metre difference is turned into cycles, combined with the coefficients and
            // turned back into metres with the combined wavelength. When both differences are
            // equal the result equals that difference for any coefficients; for (1, 0) it is
            // diffL1 exactly.
            return (coefL1 / _Wavelen1 * diffL1 + coefL2 / _Wavelen2 * diffL2) * combWaveLen;
        }

        //三差处理，利用相邻历元双差之差求解基线初值
        private bool TripleDiffProssing()
        {
            // Estimates the moving position from differences of consecutive double differences,
            // where integer ambiguities cancel, and appends a triangle result.
            double[] refSatPos = null;
            double refSatMod = 0;
            double[] satPos = null;
            double satMod = 0;
            int epochNum, t;

            // Per satellite: [0] epoch index of the last stored value (-1 for none), [1..3] last
            // satellite-minus-reference position difference, [4] last double difference in metres.
            double[,] lastL1 = new double[103, 5];
            double[,] lastL2 = new double[103, 5];

            // Working copy; _Pos2 changes only after all iterations succeed.
            SpatialPosition pos = this._Pos2.Clone();

            Matrix dxyz = new Matrix();

            int refPrn = -1;

            // 残差的一个基准值
            double rmsOld = 35;

            // vv sums unweighted and pvv weighted squared triple differences; usedNum counts
            // accepted ones.
            double vv = 0;
            double pvv = 0;
            int usedNum = 0;

            // Up to 10 re-linearized iterations around pos; the loop ends early once the position
            // correction is below 0.001.
            for (int iter = 0; iter < 10; iter++)
            {
                usedNum = 0;
                vv = 0;
                pvv = 0;
                Matrix N = new Matrix(3, 3);
                Matrix U = new Matrix(3, 1);
                Matrix U0 = new Matrix(3, 1);
                Matrix B = new Matrix(1, 3);
                Matrix L = new Matrix(1, 1);
                Matrix P = new Matrix(1, 1);
                // Tracks the period of the previous epoch so stored values reset when a new period
                // starts.
                int lastPeriod = -1;

                for (epochNum = 0; epochNum < this._UsedData.Count; epochNum++)
                {
                    // Linear search for the period containing this epoch index.
                    int period = -1;
                    for (int p = 0; p < this._SolvePeriods.Count; p++)
                    {
                        if (epochNum >= this._SolvePeriods[p].StartIndex && epochNum <= this._SolvePeriods[p].EndIndex)
                        {
                            period = p;
                            break;
                        }
                    }

                    // Epochs left out of every period by SplitSlovePeriod are skipped.
                    if (period == -1)
                    {
                        continue;
                    }

                    // A period without a reference satellite contributes nothing.
                    if (this._SolvePeriods[period].RefSate == -1)
                    {
                        continue;
                    }

                    refPrn = this._SolvePeriods[period].RefSate;

                    //新时段
                    if (period != lastPeriod)
                    {
                        // Resetting the stored epoch to -1 on a period change keeps triple
                        // differences from spanning two periods, which may differ in reference
                        // satellite and cycle offsets.
                        for (t = 0; t < 103; t++)
                        {
                            lastL1[t, 0] = -1;
                            lastL2[t, 0] = -1;
                        }
                    }
                    // L1 and L2 keep separate stored values, so a satellite may chain on one
                    // carrier and not the other.
                    lastPeriod = period;

                    SdObsData obs = this._UsedData[epochNum];

                    #region L1
                    // The L1 block runs unless the mode is L2, the L2 block unless it is L1;
                    // dual-frequency modes feed both carriers into the same three-unknown system.
                    if (_SlvMode != StaticSloveMode.L2)
                    {
                        const double factor = 1;
                        const double waveLen = _Wavelen1;

                        // continue ends the whole epoch, so the L2 block below is skipped too.
                        if (!obs.prnForSolve.Contains(refPrn))
                        {
                            continue;
                        }

                        // GetPhaseModSdf returns the satellite position and modelled single
                        // difference for the given factor; the antenna correction for pure L1 is
                        // subtracted from the model.
                        obs.GetPhaseModSdf(factor, refPrn, _Pos1, pos, out refSatPos, out refSatMod);
                        refSatMod -= GetAntennaCorrection(1, 0, obs.AEle[refPrn], obs.BEle[refPrn]);

                        // The reference satellite is skipped because it is the subtrahend in every
                        // double difference.
                        for (t = 0; t < obs.prnForSolve.Count; t++)
                        {
                            int prn = obs.prnForSolve[t];
                            if (prn == refPrn)
                            {
                                continue;
                            }

                            obs.GetPhaseModSdf(factor, prn, _Pos1, pos, out satPos, out satMod);
                            satMod -= GetAntennaCorrection(1, 0, obs.AEle[prn], obs.BEle[prn]);

                            // Difference of the satellite and reference-satellite positions; its
                            // change between epochs forms the design row below.
                            double[] direction = new double[3];
                            direction[0] = satPos[0] - refSatPos[0];
                            direction[1] = satPos[1] - refSatPos[1];
                            direction[2] = satPos[2] - refSatPos[2];

                            //双差观测值
                            double DI = waveLen * ((BaseObsData)obs).L1[prn] - satMod - (waveLen * ((BaseObsData)obs).L1[refPrn] - refSatMod);

                            //与上一历元连续时组成三差
                            if (epochNum - lastL1[prn, 0] == 1 && lastL1[prn, 0] != -1)
                            {
                                // Used only when the stored epoch is exactly the previous one:
                                // stored 41 and current 42 gives a triple difference, a gap only
                                // stores the new value. dDI is this double difference minus the
                                // stored one.
                                double dDI = DI - lastL1[prn, 4];
                                // Weight from the residual scaled by the previous iteration's RMS,
                                // with constant 2.5 and the configured gross-error tolerance;
                                // rmsOld is 35 on the first iteration.
                                P[0, 0] = Constant.CalPxishu_Yang(dDI / rmsOld, 2.5, Staticline.SolveConfig.GrossErrorTolerance);
                                // A zero weight drops the observation from the normal equations,
                                // but its value is still stored below as the base for the next
                                // epoch.
                                if (P[0, 0] != 0)
                                {
                                    vv += dDI * dDI;
                                    pvv += dDI * P[0, 0] * dDI;
                                    // Design row: change of the position-difference vector since
                                    // the stored epoch.
                                    B[0, 0] = direction[0] - lastL1[prn, 1];
                                    B[0, 1] = direction[1] - lastL1[prn, 2];
                                    B[0, 2] = direction[2] - lastL1[prn, 3];
                                    L[0, 0] = dDI;
                                    // Observations are added one at a time; U0 repeats U without
                                    // weights so an unweighted RMS can be formed.
                                    N += B.Transpose() * P * B;
                                    U += B.Transpose() * P * L;
                                    U0 += B.Transpose() * L;
                                    usedNum++;
                                }
                            }

                            //保存当前历元的数据
                            lastL1[prn, 0] = epochNum;
                            // The rest of the stored state for this satellite, taken whether or
                            // not the observation was used.
                            lastL1[prn, 1] = direction[0];
                            lastL1[prn, 2] = direction[1];
                            lastL1[prn, 3] = direction[2];
                            lastL1[prn, 4] = DI;
                        }
                    }
                    #endregion

                    #region L2
                    // L2 counterpart of the L1 block, with its own factor, wavelength and stored
                    // values.
                    if (_SlvMode != StaticSloveMode.L1)
                    {
                        const double factor = 1.6469444444444445;
                        const double waveLen = _Wavelen2;

                        // As in the L1 block, a missing reference satellite ends the epoch.
                        if (!obs.prnForSolve.Contains(refPrn))
                        {
                            continue;
                        }

                        obs.GetPhaseModSdf(factor, refPrn, _Pos1, pos, out refSatPos, out refSatMod);
                        refSatMod -= GetAntennaCorrection(0, 1, obs.AEle[refPrn], obs.BEle[refPrn]);

                        for (t = 0; t < obs.prnForSolve.Count; t++)
                        {
                            int prn = obs.prnForSolve[t];
                            if (prn == refPrn)
                            {
                                continue;
                            }

                            obs.GetPhaseModSdf(factor, prn, _Pos1, pos, out satPos, out satMod);
                            satMod -= GetAntennaCorrection(0, 1, obs.AEle[prn], obs.BEle[prn]);

                            double[] direction = new double[3];
                            direction[0] = satPos[0] - refSatPos[0];
                            direction[1] = satPos[1] - refSatPos[1];
                            direction[2] = satPos[2] - refSatPos[2];

                            double DI = waveLen * ((BaseObsData)obs).L2[prn] - satMod - (waveLen * ((BaseObsData)obs).L2[refPrn] - refSatMod);

                            // Same consecutive-epoch rule as for L1.
                            if (epochNum - lastL2[prn, 0] == 1 && lastL2[prn, 0] != -1)
                            {
                                double dDI = DI - lastL2[prn, 4];
                                P[0, 0] = Constant.CalPxishu_Yang(dDI / rmsOld, 2.5, Staticline.SolveConfig.GrossErrorTolerance);
                                if (P[0, 0] != 0)
                                {
                                    vv += dDI * dDI;
                                    pvv += dDI * P[0, 0] * dDI;
                                    B[0, 0] = direction[0] - lastL2[prn, 1];
                                    B[0, 1] = direction[1] - lastL2[prn, 2];
                                    B[0, 2] = direction[2] - lastL2[prn, 3];
                                    L[0, 0] = dDI;
                                    N += B.Transpose() * P * B;
                                    U += B.Transpose() * P * L;
                                    U0 += B.Transpose() * L;
                                    usedNum++;
                                }
                            }

                            lastL2[prn, 0] = epochNum;
                            lastL2[prn, 1] = direction[0];
                            lastL2[prn, 2] = direction[1];
                            lastL2[prn, 3] = direction[2];
                            lastL2[prn, 4] = DI;
                        }
                    }
                    #endregion
                }

                // A singular N or any other exception in the update returns false with _Pos2
                // untouched.
                Matrix dx = new Matrix();
                try
                {
                    // The normal equations N dx = U are solved by explicit inversion, and the
                    // inverse is reused as the cofactor matrix.
                    Matrix NInv = N.InvertGaussJordan();

                    dx = NInv * U;

                    // The correction moves the working position, and the next iteration linearizes
                    // there.
                    pos.x += dx[0, 0];
                    pos.y += dx[1, 0];
                    pos.z += dx[2, 0];

                    // Only the position part of dx decides convergence.
                    double dxNorm = Math.Sqrt(dx[0, 0] * dx[0, 0] + dx[1, 0] * dx[1, 0] + dx[2, 0] * dx[2, 0]);

                    //单位权中误差
                    pvv -= (U.Transpose() * dx)[0, 0];
                    // Three unknowns need more than three observations; pvv after the subtraction
                    // above is the weighted residual sum.
                    if (usedNum <= 3) return false;
                    // Unit-weight error: pvv 0.0008 from 203 observations gives sqrt(0.0008 / 200)
                    // = 0.002.
                    pvv = Math.Sqrt(pvv / (usedNum - 3));

                    // Position covariance is the inverse normal matrix scaled by the squared
                    // unit-weight error.
                    dxyz = NInv * pvv * pvv;

                    // vv becomes the unweighted residual RMS over all accepted observations.
                    vv -= (U0.Transpose() * dx)[0, 0];
                    vv = Math.Sqrt(vv / usedNum);

                    // That RMS scales the residuals fed to the weight function in the next
                    // iteration.
                    rmsOld = vv;

                    // If all 10 iterations run, the last iteration's values are kept.
                    if (dxNorm < 0.001)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // One result object is appended per run of this stage.
            StaticSloveTriResult triResult = new StaticSloveTriResult();
            triResult.SolveMode = _SlvMode;
            // Any mode other than L1 or L2 is reported as L1L2, since both carriers were used.
            if (!(_SlvMode == StaticSloveMode.L1 || _SlvMode == StaticSloveMode.L2))
            {
                triResult.SolveMode = StaticSloveMode.L1L2;
            }
            // Components are moving minus reference in the same Cartesian frame.
            triResult.DX = pos.x - _Pos1.x;
            triResult.DY = pos.y - _Pos1.y;
            triResult.DZ = pos.z - _Pos1.z;
            triResult.DXYZ = new Matrix(dxyz);

            GeoPosition movGeo = pos.ConvertToGeoPosition();
            // Covariance rotated into the local frame at the moving point with trans * D *
            // transposed trans.
            Matrix trans = PositionTransform.GetXYZToxyHDiffMatrix(movGeo);
            triResult.DxyH = trans * triResult.DXYZ * trans.Transpose();
            // Position error is the square root of the covariance trace.
            triResult.StdPos = Math.Sqrt(triResult.DXYZ[0, 0] + triResult.DXYZ[1, 1] + triResult.DXYZ[2, 2]);
            triResult.Linelength = Math.Sqrt(triResult.DX * triResult.DX + triResult.DY * triResult.DY + triResult.DZ * triResult.DZ);
            // Relative error in parts per million: StdPos 0.01 on a 10000 line gives 1.0.
            triResult.RalitiveError = triResult.StdPos / triResult.Linelength * 1e+06;
            // Length error propagated from the diagonal variances only, each weighted by its
            // component's squared share of the length.
            triResult.StdLength = Math.Sqrt(triResult.DX * triResult.DX / triResult.Linelength / triResult.Linelength * triResult.DXYZ[0, 0]
                + triResult.DY * triResult.DY / triResult.Linelength / triResult.Linelength * triResult.DXYZ[1, 1]
                + triResult.DZ * triResult.DZ / triResult.Linelength / triResult.Linelength * triResult.DXYZ[2, 2]);

            // Both endpoints go through the project's datum and projection settings so the height
            // difference can be taken from plane coordinates.
            PlanePosition refPlane = new PlanePosition();
            PlanePosition movPlane = new PlanePosition();
            GeoPosition refGeo = _Pos1.ConvertToGeoPosition();
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, refGeo.b, refGeo.l, refGeo.h, ref refPlane.n, ref refPlane.e, ref refPlane.u);
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, movGeo.b, movGeo.l, movGeo.h, ref movPlane.n, ref movPlane.e, ref movPlane.u);
            // Horizontal length from slant length and height difference: 1000 and 60 give
            // sqrt(1000000 - 3600) = 998.2.
            triResult.Linelength_Hori = Math.Sqrt(triResult.Linelength * triResult.Linelength - (movPlane.u - refPlane.u) * (movPlane.u - refPlane.u));

            // Degrees of freedom: accepted observations minus the three coordinates.
            triResult.nFree = usedNum - 3;
            // Reference sigma from the configured phase error scaled by the L1 wavelength and 2
            // sqrt 2: PhaseStd 0.01 gives about 0.00538.
            double phaseSigma = Staticline.SolveConfig.PhaseStd * _Wavelen1 * 2 * Math.Sqrt(2);
            // Variance ratio of the estimated unit-weight error to that reference sigma.
            triResult.FCB = pvv * pvv / (phaseSigma * phaseSigma);
            triResult.Rms = vv;

            Staticline.SolveResultManage.StaticResultList.Add(triResult);

            // Later stages start from this solution.
            this._Pos2.x = _Pos1.x + triResult.DX;
            this._Pos2.y = _Pos1.y + triResult.DY;
            this._Pos2.z = _Pos1.z + triResult.DZ;

            return true;
        }

        //周跳探测与修复，并生成模糊度参数
        private void DetectCycleSlip()
        {
            // Walks every epoch, repairs integer slips in place in L1/L2, trims short or broken
            // runs, and records ambiguity arcs; the pass repeats until each satellite's threshold
            // settles.
            double[] refSatPos1 = null;
            double refSatMod1 = 0;
            double[] refSatPos2 = null;
            double refSatMod2 = 0;
            double[] satPos = null;
            double satMod = 0;
            int i, t;

            // num is 2 when both carriers are checked, 1 for L1 or L2 alone; it also weights the
            // per-satellite observation count.
            int num = 1;

            // Lw, Ln, Lc and L1L2 all need both carriers.
            if (!(_SlvMode == StaticSloveMode.L1 || _SlvMode == StaticSloveMode.L2))
            {
                num = 2;
            }

            //连续观测达到该历元数后认为弧段可用
            double interval = Staticline.SolveConfig.MinSloveEpoch;
            // Upper cap on the jump threshold; the per-satellite threshold cannot exceed it.
            double rmsT = Staticline.SolveConfig.Cyclelimit;
            // Each satellite's threshold is its previous pass's RMS times this value.
            double tol = Staticline.SolveConfig.GrossErrorTolerance;

            // Models are computed at the triple-difference position left in _Pos2.
            SpatialPosition pos = this._Pos2.Clone();

            int refPrn = -1;

            // rmsLimit holds this pass's per-satellite threshold and rmsLw the RMS collected for
            // the next one; rmsLw starts at 1, so the first pass's threshold is tol itself, still
            // capped by Cyclelimit.
            double[] rmsLimit = new double[103];
            double[] rmsLw = new double[103];
            // Initial RMS of 1 for every satellite number.
            for (i = 0; i < 103; i++)
            {
                rmsLw[i] = 1;
            }

            // Same stored layout as in TripleDiffProssing, but [4] holds double differences in
            // cycles; these arrays persist across passes.
            double[,] lastL1 = new double[103, 5];
            double[,] lastL2 = new double[103, 5];

            //精度已稳定的卫星
            List<int> tempList = new List<int>();

            // tempList (above) collects satellites whose threshold settled; later passes skip
            // them, so their repaired data is not processed again.
            int lastPeriod = -1;

            // Cleared once before all passes: arcs of a satellite found stable stay from the pass
            // that made them, while an unstable satellite's arcs are removed and rebuilt in the
            // next pass.
            this._AmbiguityParmList.Clear();

            // At most 10 passes; if the last one is still unstable, the unstable satellites end
            // with no arcs at all.
            for (int index = 0; index < 10; index++)
            {
                // Per-pass counters by satellite: accepted observations, slip found at this epoch,
                // running slip correction, consecutive clean epochs, length of the current break,
                // and start and end index of the open arc.
                int[] usedNum = new int[103];
                double[] slipL1 = new double[103];
                double[] slipL2 = new double[103];
                double[] correctL1 = new double[103];
                double[] correctL2 = new double[103];
                int[] continuousNum = new int[103];
                int[] brokenNum = new int[103];
                int[] ambStart = new int[103];
                int[] ambEnd = new int[103];
                // Period tracking restarts each pass.
                lastPeriod = -1;

                // Threshold from the previous pass: RMS 0.05 with tol 3 gives 0.15; the RMS sum
                // then restarts at 0.
                for (i = 0; i < 103; i++)
                {
                    rmsLimit[i] = rmsLw[i] * tol;
                    rmsLw[i] = 0;
                }

                // Epochs outside every period, or in a period without a reference, are skipped as
                // in the other stages.
                for (int epochnum = 0; epochnum < this._UsedData.Count; epochnum++)
                {
                    int period = -1;
                    for (int p = 0; p < this._SolvePeriods.Count; p++)
                    {
                        if (epochnum >= this._SolvePeriods[p].StartIndex && epochnum <= this._SolvePeriods[p].EndIndex)
                        {
                            period = p;
                            break;
                        }
                    }
                    if (period == -1)
                    {
                        continue;
                    }
                    if (this._SolvePeriods[period].RefSate == -1)
                    {
                        continue;
                    }

                    refPrn = this._SolvePeriods[period].RefSate;

                    //新时段，保存上一时段的模糊度弧段
                    if (period != lastPeriod)
                    {
                        // At a period change each open arc is saved if its end index is at least
                        // interval - 1 past its start, e.g. start 20 and end 29 with interval 10;
                        // then arcs and stored values reset so nothing spans periods.
                        for (t = 0; t < 103; t++)
                        {
                            // The test is on the index span of the arc, not on how many epochs
                            // inside it were accepted.
                            if (ambEnd[t] - ambStart[t] >= interval - 1 && ambEnd[t] > -1 && ambStart[t] > -1)
                            {
                                AmbiguityParm temp = new AmbiguityParm(t, ambStart[t], ambEnd[t]);
                                this._AmbiguityParmList.Add(temp);
                            }
                            ambStart[t] = -1;
                            ambEnd[t] = -1;
                            lastL1[t, 0] = -1;
                            lastL2[t, 0] = -1;
                        }
                    }
                    // Only the first epoch of a new period triggers the save.
                    lastPeriod = period;

                    SdObsData obs = this._UsedData[epochnum];

                    // Reference models on both carriers are computed every epoch, whatever the
                    // mode.
                    if (obs.prnForSolve.Contains(refPrn))
                    {
                        obs.GetPhaseModSdf(1, refPrn, _Pos1, pos, out refSatPos1, out refSatMod1);
                        refSatMod1 -= GetAntennaCorrection(1, 0, obs.AEle[refPrn], obs.BEle[refPrn]);

                        obs.GetPhaseModSdf(1.6469444444444445, refPrn, _Pos1, pos, out refSatPos2, out refSatMod2);
                        refSatMod2 -= GetAntennaCorrection(0, 1, obs.AEle[refPrn], obs.BEle[refPrn]);
                    }
                    else
                    {
                        // Without the reference satellite, every listed satellite counts a break
                        // and loses its clean run, and the epoch is skipped.
                        for (t = 0; t < obs.prnForSolve.Count; t++)
                        {
                            int prn = obs.prnForSolve[t];
                            brokenNum[prn]++;
                            continuousNum[prn] = 0;
                        }
                        continue;
                    }

                    // Removing the current satellite inside this loop is matched by t-- below.
                    for (t = 0; t < obs.prnForSolve.Count; t++)
                    {
                        int prn = obs.prnForSolve[t];

                        if (prn == refPrn)
                        {
                            continue;
                        }

                        // Stable satellites keep the data repaired in an earlier pass.
                        if (tempList.Contains(prn))
                        {
                            continue;
                        }

                        // Slip values reset every epoch; only correctL carries slips forward.
                        slipL1[prn] = 0;
                        slipL2[prn] = 0;

                        double diL1 = 0, diL2 = 0;
                        double dDiL1 = 0, dDiL2 = 0;

                        // A gap since the stored epoch sets the break length to the number of
                        // missing epochs: stored 40 and current 44 gives 3.
                        if (epochnum - lastL1[prn, 0] > 1)
                        {
                            brokenNum[prn] = (int)(epochnum - lastL1[prn, 0] - 1);
                            continuousNum[prn] = 0;
                        }

                        // L1 double difference in cycles, phase minus model over wavelength minus
                        // the same for the reference; for L2 mode this block is skipped and dDiL1
                        // stays 0.
                        if (num == 2 || _SlvMode == StaticSloveMode.L1)
                        {
                            const double wl = _Wavelen1;

                            obs.GetPhaseModSdf(1, prn, _Pos1, pos, out satPos, out satMod);
                            satMod -= GetAntennaCorrection(1, 0, obs.AEle[prn], obs.BEle[prn]);

                            // The model in metres is divided by the wavelength to match the cycle
                            // units of the phase.
                            diL1 = ((BaseObsData)obs).L1[prn] - satMod / wl - (((BaseObsData)obs).L1[refPrn] - refSatMod1 / wl);

                            // With no stored value the jump stays 0, so a satellite's first epoch
                            // is never flagged.
                            if (lastL1[prn, 0] >= 0)
                            {
                                dDiL1 = diL1 - lastL1[prn, 4];
                            }
                        }

                        // L2 double difference on the same pattern, skipped in L1 mode.
                        if (num == 2 || _SlvMode == StaticSloveMode.L2)
                        {
                            const double wl2 = _Wavelen2;

                            obs.GetPhaseModSdf(1.6469444444444445, prn, _Pos1, pos, out satPos, out satMod);
                            satMod -= GetAntennaCorrection(0, 1, obs.AEle[prn], obs.BEle[prn]);

                            diL2 = ((BaseObsData)obs).L2[prn] - satMod / wl2 - (((BaseObsData)obs).L2[refPrn] - refSatMod2 / wl2);

                            if (lastL2[prn, 0] >= 0)
                            {
                                dDiL2 = diL2 - lastL2[prn, 4];
                            }
                        }

                        // Threshold is the smaller of the satellite's limit and Cyclelimit: 0.15
                        // and 0.3 give 0.15.
                        double detelValue = rmsLimit[prn];
                        if (rmsT < detelValue)
                        {
                            detelValue = rmsT;
                        }

                        // A jump above the threshold on either carrier goes to one of three cases:
                        // a too-short clean run is dropped, a too-long break is dropped, or the
                        // jump is repaired or the single epoch removed.
                        if (Math.Abs(dDiL1) > detelValue || Math.Abs(dDiL2) > detelValue)
                        {
                            // Example with interval 10: a clean run of 4 ending before epoch 50
                            // makes epochs 46 to 49 lose this satellite, the arc closes at 45 and
                            // a new arc starts at 50.
                            if (continuousNum[prn] > 0 && continuousNum[prn] < interval)
                            {
                                //连续弧段过短，删除该弧段后重新开始
                                for (int u = epochnum - continuousNum[prn]; u < epochnum; u++)
                                {
                                    if (this._UsedData[u].prnForSolve.Contains(prn))
                                    {
                                        this._UsedData[u].prnForSolve.Remove(prn);

                                        // Counts added when those epochs were accepted are taken
                                        // back, twice per epoch with two carriers.
                                        usedNum[prn]--;

                                        if (num == 2)
                                        {
                                            usedNum[prn]--;
                                        }
                                    }
                                }

                                // The arc ends just before the dropped run and is saved only if it
                                // is still long enough.
                                ambEnd[prn] = epochnum - continuousNum[prn] - 1;
                                continuousNum[prn] = 1;
                                brokenNum[prn] = 0;
                                lastL1[prn, 0] = epochnum;
                                lastL1[prn, 4] = diL1;
                                lastL2[prn, 0] = epochnum;
                                lastL2[prn, 4] = diL2;
                                // Zero jumps keep this restart epoch out of the RMS and out of the
                                // slip correction.
                                dDiL1 = 0;
                                dDiL2 = 0;

                                // Same length rule as at a period change.
                                if (ambEnd[prn] - ambStart[prn] >= interval - 1 && ambEnd[prn] > -1 && ambStart[prn] > -1)
                                {
                                    AmbiguityParm temp = new AmbiguityParm(prn, ambStart[prn], ambEnd[prn]);
                                    this._AmbiguityParmList.Add(temp);
                                }
                                //记录模糊度重新开始的位置
                                ambStart[prn] = epochnum;
                            }
                            else if (brokenNum[prn] >= interval)
                            {
                                //中断时间过长，删除中断期间的观测后重新开始
                                for (int u = epochnum - brokenNum[prn]; u < epochnum; u++)
                                {
                                    if (this._UsedData[u].prnForSolve.Contains(prn))
                                    {
                                        this._UsedData[u].prnForSolve.Remove(prn);
                                    }
                                }

                                // Example with interval 10: a break of 12 at epoch 80 clears
                                // epochs 68 to 79 where the satellite was still listed, ends the
                                // arc at 67 and restarts at 80.
                                ambEnd[prn] = epochnum - brokenNum[prn] - 1;
                                continuousNum[prn] = 1;
                                brokenNum[prn] = 0;
                                lastL1[prn, 0] = epochnum;
                                lastL1[prn, 4] = diL1;
                                lastL2[prn, 0] = epochnum;
                                lastL2[prn, 4] = diL2;
                                dDiL1 = 0;
                                dDiL2 = 0;

                                if (ambEnd[prn] - ambStart[prn] >= interval - 1 && ambEnd[prn] > -1 && ambStart[prn] > -1)
                                {
                                    AmbiguityParm temp = new AmbiguityParm(prn, ambStart[prn], ambEnd[prn]);
                                    this._AmbiguityParmList.Add(temp);
                                }
                                ambStart[prn] = epochnum;
                            }
                            else
                            {
                                // Short break: the jump is treated at this epoch without dropping
                                // earlier data.
                                brokenNum[prn]++;
                                continuousNum[prn] = 0;

                                // 大于0.7周判定为整周跳变并修复，否则剔除该历元的观测
                                if (Math.Abs(dDiL1) > detelValue)
                                {
                                    // Above 0.7 cycles the jump is rounded to a slip, so 3.02
                                    // gives 3; 0.7 or less removes the satellite from this epoch
                                    // only. The L2 check below follows the same rule.
                                    if (Math.Abs(dDiL1) > 0.7)
                                    {
                                        slipL1[prn] = Math.Round(dDiL1);
                                    }
                                    else
                                    {
                                        if (obs.prnForSolve.Contains(prn))
                                        {
                                            obs.prnForSolve.Remove(prn);
                                            // Keeps the loop index aligned after the removal.
                                            t--;
                                        }
                                        // Nothing is stored for a removed epoch, so the next epoch
                                        // is compared with the last accepted one and counts as
                                        // after a gap.
                                        continue;
                                    }
                                }

                                if (Math.Abs(dDiL2) > detelValue)
                                {
                                    if (Math.Abs(dDiL2) > 0.7)
                                    {
                                        slipL2[prn] = Math.Round(dDiL2);
                                    }
                                    else
                                    {
                                        if (obs.prnForSolve.Contains(prn))
                                        {
                                            obs.prnForSolve.Remove(prn);
                                            t--;
                                        }
                                        continue;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A clean epoch extends the run and ends any break.
                            continuousNum[prn]++;
                            brokenNum[prn] = 0;
                        }

                        // An arc opens at the first accepted epoch and its end follows every
                        // accepted epoch.
                        if (ambStart[prn] == -1)
                        {
                            ambStart[prn] = epochnum;
                        }
                        ambEnd[prn] = epochnum;

                        // The remaining jump after the slip feeds the RMS: 3.02 - 3 leaves 0.02,
                        // adding 0.0004.
                        dDiL1 -= slipL1[prn];
                        dDiL2 -= slipL2[prn];
                        // Both carriers' squares go into one sum per satellite.
                        rmsLw[prn] += dDiL1 * dDiL1 + dDiL2 * dDiL2;

                        // Stored values are taken before this epoch's repair, so the next
                        // difference is between raw values and a slip shows up only once.
                        lastL1[prn, 0] = epochnum;
                        lastL1[prn, 4] = diL1;
                        lastL2[prn, 0] = epochnum;
                        lastL2[prn, 4] = diL2;

                        //累计周跳改正数并修复观测值
                        correctL1[prn] += slipL1[prn];
                        // The running correction is subtracted from this and each later accepted
                        // epoch of the satellite: slips of 3 then -1 leave later epochs shifted by
                        // 2 cycles.
                        correctL2[prn] += slipL2[prn];
                        ((BaseObsData)obs).L1[prn] -= correctL1[prn];
                        ((BaseObsData)obs).L2[prn] -= correctL2[prn];

                        // One count per carrier used.
                        usedNum[prn]++;
                        if (num == 2)
                        {
                            usedNum[prn]++;
                        }
                    }
                }

                // Arcs still open at the end of the data are closed with the same length rule.
                for (i = 0; i < ambStart.Length; i++)
                {
                    if (ambEnd[i] - ambStart[i] >= interval - 1 && ambEnd[i] > -1 && ambStart[i] > -1)
                    {
                        AmbiguityParm temp = new AmbiguityParm(i, ambStart[i], ambEnd[i]);
                        this._AmbiguityParmList.Add(temp);
                    }
                }
                //按起点排序
                this._AmbiguityParmList.Sort();

                // Each satellite's new RMS is the root of its sum over used observations; one with
                // none keeps its old value, recovered as rmsLimit / tol.
                bool isStable = true;
                for (i = 0; i < rmsLw.Length; i++)
                {
                    // Example: used 100 times with sum 0.25 gives RMS 0.05.
                    if (usedNum[i] != 0)
                    {
                        rmsLw[i] = Math.Sqrt(rmsLw[i] / usedNum[i]);
                    }
                    else
                    {
                        // Keeps the threshold unchanged for satellites not processed this pass,
                        // including stable ones, so they count as settled.
                        rmsLw[i] = rmsLimit[i] / tol;
                    }

                    //残差限值未稳定时，删除该卫星的模糊度参数并重新探测
                    if (Math.Abs(rmsLimit[i] - rmsLw[i] * tol) >= 1.0E-3)
                    {
                        // The threshold changed by 0.001 or more: this satellite's arcs are
                        // removed and another pass is needed. With limit 0.15, RMS 0.0502 and tol
                        // 3, the new value 0.1506 is within 0.001, so it counts as settled.
                        isStable = false;
                        for (t = 0; t < this._AmbiguityParmList.Count; t++)
                        {
                            if (this._AmbiguityParmList[t].Prn == i)
                            {
                                this._AmbiguityParmList.RemoveAt(t);
                                t--;
                            }
                        }
                    }
                    else if (usedNum[i] != 0)
                    {
                        // A settled satellite with data joins tempList and is skipped from the
                        // next pass on.
                        tempList.Add(i);
                    }
                }

                // All satellites settled: no further pass.
                if (isStable)
                {
                    break;
                }
            }
        }

        //整周模糊度浮点解算
        private bool FloatSlove(StaticSloveMode slvMode)
        {
            // Float adjustment for one model: solves the moving position together with one
            // real-valued ambiguity per arc (two in L1L2), then appends the float result and moves
            // _Pos2.
            double[] refSatPos = null;
            double refSatMod = 0;
            double[] satPos = null;
            double satMod = 0;
            double coefL1 = 0;
            double coefL2 = 0;
            int i, t, k;

            // The mode passed in is used for coefficients, not _SlvMode, so the Lc path can solve
            // Lw first.
            StaticSloveFloatResult floatResult = new StaticSloveFloatResult();
            floatResult.SolveMode = slvMode;

            // One ambiguity entry per arc, with the arc's epoch indices and times.
            for (k = 0; k < this._AmbiguityParmList.Count; k++)
            {
                AmresultInfo am = new AmresultInfo();
                am.Prn = this._AmbiguityParmList[k].Prn;
                am.StartIndex = this._AmbiguityParmList[k].StartIndex;
                am.EndIndex = this._AmbiguityParmList[k].EndIndex;
                am.StartGpsTime = ((BaseObsData)this._UsedData[am.StartIndex]).EpochTime.Clone();
                am.EndGpsTime = ((BaseObsData)this._UsedData[am.EndIndex]).EpochTime.Clone();
                floatResult.AmFloatList.Add(am);
            }

            // Looked up for every mode but needed only by Lc, where its integers are removed from
            // the observations.
            StaticSloveFixedResult lwFixedResult = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);

            // Coefficient pairs for the combination coefL1*L1 + coefL2*L2: L1 and L1L2 use (1, 0),
            // L2 (0, 1), Lw (1, -1), Ln (1, 1); Lc uses the constant pair below.
            if (slvMode == StaticSloveMode.L1 || slvMode == StaticSloveMode.L1L2)
            {
                coefL1 = 1;
                coefL2 = 0;
            }
            else if (slvMode == StaticSloveMode.L2)
            {
                coefL1 = 0;
                coefL2 = 1;
            }
            else if (slvMode == StaticSloveMode.Lw)
            {
                coefL1 = 1;
                coefL2 = -1;
            }
            else if (slvMode == StaticSloveMode.Ln)
            {
                coefL1 = 1;
                coefL2 = 1;
            }
            else if (slvMode == StaticSloveMode.Lc)
            {
                // Lc cannot proceed without a fixed Lw result.
                if (lwFixedResult == null)
                {
                    return false;
                }
                coefL1 = 2.54572778016316;
                coefL2 = -1.983683984542722;
            }

            // In Lc mode each double difference loses lcL1Coef times the Lc ambiguity plus
            // lcLwCoef times the Lw integer, both in combined wavelengths.
            const double lcL1Coef = 0.5620437956204379;
            const double lcLwCoef = 1.983683984542722;

            // Combined frequency and wavelength: for Lw, 1.57542e9 - 1.2276e9 = 3.4782e8 Hz gives
            // about 0.8619 m; for Ln, 2.80302e9 Hz gives about 0.1070 m.
            double freq = coefL1 * 1.57542e+09 + coefL2 * 1.2276e+09;
            double waveLen = 2.99792458e+08 / freq;
            //0.03621168190709115 为L1波长的平方
            double factor = (_Wavelen1 * coefL1 + _Wavelen2 * coefL2) / 0.03621168190709115;
            // The factor passed to GetPhaseModSdf; for (1, 0) it is λ1 / λ1² × λ1 = 1, the same
            // factor the L1 stages use.
            factor *= waveLen;

            // Starts from the position left by the previous stage.
            SpatialPosition pos = this._Pos2.Clone();
            Matrix dxyz = new Matrix();
            int refPrn = -1;
            double rmsOld = 35;
            double vv = 0;
            double pvv = 0;
            int usedNum = 0;
            int nFree = 0;

            // NaN marks an ambiguity without a start value; the first epoch where it is observed
            // rounds one.
            for (k = 0; k < floatResult.AmFloatList.Count; k++)
            {
                floatResult.AmFloatList[k].NCombinCalued = double.NaN;
                floatResult.AmFloatList[k].N2Calued = double.NaN;
            }

            // Up to 10 iterations; an iteration that removes arcs discards its equations and the
            // next one rebuilds them.
            for (int iter = 0; iter < 10; iter++)
            {
                // No arcs left means no float solution.
                if (floatResult.AmFloatList.Count < 1)
                {
                    return false;
                }

                // Per-arc statistics are rebuilt each iteration.
                for (k = 0; k < floatResult.AmFloatList.Count; k++)
                {
                    floatResult.AmFloatList[k].CombinRms = 0;
                    floatResult.AmFloatList[k].L2Rms = 0;
                    floatResult.AmFloatList[k].RelatedCombinObsNum = 0;
                    floatResult.AmFloatList[k].RelatedL2ObsNum = 0;
                    floatResult.AmFloatList[k].DeletedCombinObsNum = 0;
                    floatResult.AmFloatList[k].DeletedL2ObsNum = 0;
                }

                // A fresh residual list each iteration, so the stored one matches the final
                // iteration.
                floatResult.Reslist = new ResidualList();
                usedNum = 0;
                vv = 0;
                pvv = 0;

                // Unknowns: three coordinate corrections and one ambiguity per arc, so 12 arcs
                // give 15; L1L2 adds an L2 ambiguity per arc, giving 27.
                int paramNum = 3 + floatResult.AmFloatList.Count;
                if (slvMode == StaticSloveMode.L1L2)
                {
                    paramNum = 3 + floatResult.AmFloatList.Count * 2;
                }

                // N and U are accumulated over all epochs; U0 is the unweighted counterpart used
                // for the RMS.
                Matrix N = new Matrix(paramNum, paramNum);
                Matrix U = new Matrix(paramNum, 1);
                Matrix U0 = new Matrix(paramNum, 1);

                // Same epoch, period and reference-satellite filtering as the earlier stages.
                for (i = 0; i < this._UsedData.Count; i++)
                {
                    int period = -1;
                    for (int p = 0; p < this._SolvePeriods.Count; p++)
                    {
                        if (i >= this._SolvePeriods[p].StartIndex && i <= this._SolvePeriods[p].EndIndex)
                        {
                            period = p;
                            break;
                        }
                    }
                    if (period == -1)
                    {
                        continue;
                    }
                    if (this._SolvePeriods[period].RefSate == -1)
                    {
                        continue;
                    }

                    refPrn = this._SolvePeriods[period].RefSate;

                    SdObsData obs = this._UsedData[i];

                    // Epochs without the reference satellite add nothing.
                    if (!obs.prnForSolve.Contains(refPrn))
                    {
                        continue;
                    }

                    // Reference model for the combination, with its antenna correction.
                    obs.GetPhaseModSdf(factor, refPrn, _Pos1, pos, out refSatPos, out refSatMod);
                    refSatMod -= GetAntennaCorrection(coefL1, coefL2, obs.AEle[refPrn], obs.BEle[refPrn]);

                    //卫星号及其对应的浮点模糊度序号和Lw固定模糊度序号
                    SortedList<int, int[]> prnIndexs = new SortedList<int, int[]>();
                    for (t = 0; t < obs.prnForSolve.Count; t++)
                    {
                        int prn = obs.prnForSolve[t];
                        if (prn == refPrn)
                        {
                            continue;
                        }

                        // Finds the arc covering this epoch for the satellite and, in Lc mode, the
                        // covering Lw fixed arc.
                        int floatIndex = -1;
                        int lwIndex = -1;
                        for (k = 0; k < floatResult.AmFloatList.Count; k++)
                        {
                            if (floatResult.AmFloatList[k].Prn == prn && i >= floatResult.AmFloatList[k].StartIndex && i <= floatResult.AmFloatList[k].EndIndex)
                            {
                                floatIndex = k;
                                break;
                            }
                        }

                        // Lw arc lookup only in Lc mode; other modes keep -1.
                        if (slvMode == StaticSloveMode.Lc)
                        {
                            lwIndex = -1;
                            for (k = 0; k < lwFixedResult.AmFixedList.Count; k++)
                            {
                                if (lwFixedResult.AmFixedList[k].Prn == prn && i >= lwFixedResult.AmFixedList[k].StartIndex && i <= lwFixedResult.AmFixedList[k].EndIndex)
                                {
                                    lwIndex = k;
                                    break;
                                }
                            }
                        }

                        // A satellite outside every remaining arc, for instance one whose arc was
                        // dropped for too few observations, adds nothing at this epoch.
                        if (floatIndex == -1)
                        {
                            continue;
                        }

                        // In Lc mode a satellite also needs a fixed Lw integer for this epoch.
                        if (slvMode == StaticSloveMode.Lc && lwIndex == -1)
                        {
                            continue;
                        }

                        // SortedList orders the rows of this epoch by satellite number.
                        prnIndexs.Add(prn, new int[] { floatIndex, lwIndex });
                    }

                    // Per-epoch matrices sized by usable satellites; a row with zero weight stays
                    // all zero and adds nothing. P is diagonal, so double differences in one epoch
                    // are treated as uncorrelated.
                    int obsNum = prnIndexs.Keys.Count;
                    Matrix B = new Matrix(obsNum, paramNum);
                    Matrix L = new Matrix(obsNum, 1);
                    Matrix P = new Matrix(obsNum, obsNum);

                    for (t = 0; t < obsNum; t++)
                    {
                        int prn = prnIndexs.Keys[t];
                        obs.GetPhaseModSdf(factor, prn, _Pos1, pos, out satPos, out satMod);
                        satMod -= GetAntennaCorrection(coefL1, coefL2, obs.AEle[prn], obs.BEle[prn]);

                        double[] direction = new double[3];
                        direction[0] = satPos[0] - refSatPos[0];
                        direction[1] = satPos[1] - refSatPos[1];
                        direction[2] = satPos[2] - refSatPos[2];

                        // Double difference in metres: combined phase times wavelength minus
                        // model, minus the same for the reference.
                        double DI = waveLen * (coefL1 * ((BaseObsData)obs).L1[prn] + coefL2 * ((BaseObsData)obs).L2[prn]) - satMod
                            - (waveLen * (coefL1 * ((BaseObsData)obs).L1[refPrn] + coefL2 * ((BaseObsData)obs).L2[refPrn]) - refSatMod);

                        // The arc entry is shared, so ambiguity values and counts accumulate on it
                        // across epochs.
                        AmresultInfo am = floatResult.AmFloatList[prnIndexs[prn][0]];

                        //模糊度初值
                        if (double.IsNaN(am.NCombinCalued))
                        {
                            // Start value in Lc mode: the Lw integer's share is removed and the
                            // rest is divided by wavelength times lcL1Coef, then rounded.
                            if (slvMode == StaticSloveMode.Lc)
                            {
                                am.NCombinCalued = Math.Round((DI - lcLwCoef * lwFixedResult.AmFixedList[prnIndexs[prn][1]].NCombinCalued * waveLen) / waveLen / lcL1Coef);
                            }
                            else
                            {
                                am.NCombinCalued = Math.Round(DI / waveLen);
                            }
                        }

                        // The current ambiguity is removed, so the unknown solved for is a
                        // correction to it.
                        if (slvMode == StaticSloveMode.Lc)
                        {
                            DI -= (lcL1Coef * am.NCombinCalued + lcLwCoef * lwFixedResult.AmFixedList[prnIndexs[prn][1]].NCombinCalued) * waveLen;
                        }
                        else
                        {
                            DI -= am.NCombinCalued * waveLen;
                        }

                        // Same weight function as the triple difference but with constant 3;
                        // down-weighted observations are written to the trace log.
                        P[t, t] = Constant.CalPxishu_Yang(DI / rmsOld, 3, Staticline.SolveConfig.GrossErrorTolerance);
                        if (P[t, t] < 1)
                        {
                            Trace.WriteLine("Prn  " + prn.ToString() + " dDI / Rmsold= " + DI.ToString("0.00000 ") + rmsOld.ToString("0.00000 ") + P[t, t].ToString("0.00000 "));
                        }

                        // A rejected observation is counted on its arc but not used.
                        if (P[t, t] == 0)
                        {
                            am.DeletedCombinObsNum++;
                        }
                        else
                        {
                            // Sums for the unit-weight error and the RMS, as in
                            // TripleDiffProssing.
                            vv += DI * DI;
                            pvv += DI * P[t, t] * DI;
                            B[t, 0] = direction[0];
                            B[t, 1] = direction[1];
                            B[t, 2] = direction[2];
                            if (slvMode == StaticSloveMode.Lc)
                            {
                                // The ambiguity column holds the derivative of the observation:
                                // wavelength times lcL1Coef for Lc, wavelength otherwise.
                                B[t, 3 + prnIndexs[prn][0]] = waveLen * lcL1Coef;
                            }
                            else
                            {
                                B[t, 3 + prnIndexs[prn][0]] = waveLen;
                            }
                            // L holds the reduced residual.
                            L[t, 0] = DI;
                            usedNum++;
                            am.RelatedCombinObsNum++;
                            am.CombinRms += DI * DI;
                            // Residual list entries for carrier 0; SolveStaticLine ranks
                            // satellites from this list.
                            floatResult.Reslist.AddResidual(0, prn, ((BaseObsData)obs).EpochTime, DI);
                        }
                    }

                    // Normal equations grow after each epoch's rows.
                    N += B.Transpose() * P * B;
                    U += B.Transpose() * P * L;
                    U0 += B.Transpose() * L;

                    //双频模式下加入L2观测
                    if (slvMode == StaticSloveMode.L1L2)
                    {
                        // L1L2: L2 rows reuse the same satellite set and arc indices; L2
                        // ambiguities sit after all L1 ambiguities in the unknown vector.
                        const double factor2 = 1.6469444444444445;
                        const double waveLen2 = _Wavelen2;

                        // L2 reference model with the pure-L2 antenna correction.
                        obs.GetPhaseModSdf(factor2, refPrn, _Pos1, pos, out refSatPos, out refSatMod);
                        refSatMod -= GetAntennaCorrection(0, 1, obs.AEle[refPrn], obs.BEle[refPrn]);

                        B = new Matrix(obsNum, paramNum);
                        L = new Matrix(obsNum, 1);
                        P = new Matrix(obsNum, obsNum);

                        for (t = 0; t < obsNum; t++)
                        {
                            int prn = prnIndexs.Keys[t];
                            obs.GetPhaseModSdf(factor2, prn, _Pos1, pos, out satPos, out satMod);
                            satMod -= GetAntennaCorrection(0, 1, obs.AEle[prn], obs.BEle[prn]);

                            double[] direction = new double[3];
                            direction[0] = satPos[0] - refSatPos[0];
                            direction[1] = satPos[1] - refSatPos[1];
                            direction[2] = satPos[2] - refSatPos[2];

                            double DI = waveLen2 * ((BaseObsData)obs).L2[prn] - satMod - (waveLen2 * ((BaseObsData)obs).L2[refPrn] - refSatMod);

                            AmresultInfo am = floatResult.AmFloatList[prnIndexs[prn][0]];

                            if (double.IsNaN(am.N2Calued))
                            {
                                // Start value for the L2 ambiguity, rounded to whole cycles.
                                am.N2Calued = (int)Math.Round(DI / waveLen2);
                            }

                            // As on L1, the current L2 ambiguity is removed.
                            DI -= am.N2Calued * waveLen2;

                            P[t, t] = Constant.CalPxishu_Yang(DI / rmsOld, 3, Staticline.SolveConfig.GrossErrorTolerance);
                            if (P[t, t] < 1)
                            {
                                Trace.WriteLine("Prn  " + prn.ToString() + " dDI / Rmsold= " + DI.ToString("0.00000 ") + rmsOld.ToString("0.00000 ") + P[t, t].ToString("0.00000 "));
                            }

                            if (P[t, t] == 0)
                            {
                                am.DeletedL2ObsNum++;
                            }
                            else
                            {
                                vv += DI * DI;
                                pvv += DI * P[t, t] * DI;
                                B[t, 0] = direction[0];
                                B[t, 1] = direction[1];
                                B[t, 2] = direction[2];
                                // Column offset by the arc count: arc k's L2 ambiguity is unknown
                                // 3 + count + k.
                                B[t, 3 + floatResult.AmFloatList.Count + prnIndexs[prn][0]] = waveLen2;
                                L[t, 0] = DI;
                                usedNum++;
                                am.RelatedL2ObsNum++;
                                am.L2Rms += DI * DI;
                                floatResult.Reslist.AddResidual(1, prn, ((BaseObsData)obs).EpochTime, DI);
                            }
                        }

                        // L2 rows enter the same normal equations as L1.
                        N += B.Transpose() * P * B;
                        U += B.Transpose() * P * L;
                        U0 += B.Transpose() * L;
                    }
                }

                //观测数不足的模糊度参数剔除后重新解算
                bool isAllEnough = true;
                // Arcs with fewer accepted observations than MinSloveEpoch, on either carrier in
                // L1L2, are removed and the update below is skipped for this iteration.
                for (k = floatResult.AmFloatList.Count - 1; k >= 0; k--)
                {
                    // Walking backwards keeps indices valid while removing.
                    if (floatResult.AmFloatList[k].RelatedCombinObsNum < Staticline.SolveConfig.MinSloveEpoch)
                    {
                        floatResult.AmFloatList.RemoveAt(k);
                        isAllEnough = false;
                    }
                    else if (slvMode == StaticSloveMode.L1L2)
                    {
                        if (floatResult.AmFloatList[k].RelatedL2ObsNum < Staticline.SolveConfig.MinSloveEpoch)
                        {
                            floatResult.AmFloatList.RemoveAt(k);
                            isAllEnough = false;
                        }
                    }
                }

                // RMS per arc over its accepted observations.
                for (k = floatResult.AmFloatList.Count - 1; k >= 0; k--)
                {
                    floatResult.AmFloatList[k].CombinRms = Math.Sqrt(floatResult.AmFloatList[k].CombinRms / floatResult.AmFloatList[k].RelatedCombinObsNum);
                    if (slvMode == StaticSloveMode.L1L2)
                    {
                        floatResult.AmFloatList[k].L2Rms = Math.Sqrt(floatResult.AmFloatList[k].L2Rms / floatResult.AmFloatList[k].RelatedL2ObsNum);
                    }
                }

                // Only a full set of arcs is used to update position and ambiguities.
                if (isAllEnough)
                {
                    Matrix dx = new Matrix();
                    try
                    {
                        // Update: dx rows 0 to 2 are coordinates, rows 3 onward the ambiguities in
                        // list order.
                        Matrix NInv = N.InvertGaussJordan();
                        dx = NInv * U;

                        pos.x += dx[0, 0];
                        pos.y += dx[1, 0];
                        pos.z += dx[2, 0];

                        // Ambiguities stay real-valued here; FixAmbiguity rounds them.
                        for (k = 0; k < floatResult.AmFloatList.Count; k++)
                        {
                            floatResult.AmFloatList[k].NCombinCalued += dx[3 + k, 0];
                            if (slvMode == StaticSloveMode.L1L2)
                            {
                                floatResult.AmFloatList[k].N2Calued += dx[3 + floatResult.AmFloatList.Count + k, 0];
                            }
                        }

                        double dxNorm = Math.Sqrt(dx[0, 0] * dx[0, 0] + dx[1, 0] * dx[1, 0] + dx[2, 0] * dx[2, 0]);

                        // Weighted residual sum after the update.
                        pvv -= (U.Transpose() * dx)[0, 0];
                        // Redundancy: 800 observations with 15 unknowns gives 785.
                        nFree = usedNum - paramNum;
                        pvv = Math.Sqrt(pvv / nFree);

                        // The full covariance including ambiguities; its blocks are copied out
                        // below.
                        dxyz = NInv * pvv * pvv;

                        vv -= (U0.Transpose() * dx)[0, 0];
                        vv = Math.Sqrt(vv / usedNum);

                        // Residual scale for the next iteration's weights.
                        rmsOld = vv;

                        if (dxNorm < 0.001)
                        {
                            break;
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }

            // Baseline, errors and lengths are built as in TripleDiffProssing.
            floatResult.DX = pos.x - _Pos1.x;
            floatResult.DY = pos.y - _Pos1.y;
            floatResult.DZ = pos.z - _Pos1.z;
            // Top-left 3×3 block of the full covariance.
            floatResult.DXYZ = new Matrix(3, 3);
            for (i = 0; i < 3; i++)
            {
                for (t = 0; t < 3; t++)
                {
                    floatResult.DXYZ[i, t] = dxyz[i, t];
                }
            }

            // Local-frame covariance at the moving point.
            GeoPosition movGeo = pos.ConvertToGeoPosition();
            Matrix trans = PositionTransform.GetXYZToxyHDiffMatrix(movGeo);
            floatResult.DxyH = trans * floatResult.DXYZ * trans.Transpose();
            floatResult.StdPos = Math.Sqrt(floatResult.DXYZ[0, 0] + floatResult.DXYZ[1, 1] + floatResult.DXYZ[2, 2]);
            floatResult.Linelength = Math.Sqrt(floatResult.DX * floatResult.DX + floatResult.DY * floatResult.DY + floatResult.DZ * floatResult.DZ);
            floatResult.RalitiveError = floatResult.StdPos / floatResult.Linelength * 1e+06;
            floatResult.StdLength = Math.Sqrt(floatResult.DX * floatResult.DX / floatResult.Linelength / floatResult.Linelength * floatResult.DXYZ[0, 0]
                + floatResult.DY * floatResult.DY / floatResult.Linelength / floatResult.Linelength * floatResult.DXYZ[1, 1]
                + floatResult.DZ * floatResult.DZ / floatResult.Linelength / floatResult.Linelength * floatResult.DXYZ[2, 2]);

            PlanePosition refPlane = new PlanePosition();
            PlanePosition movPlane = new PlanePosition();
            GeoPosition refGeo = _Pos1.ConvertToGeoPosition();
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, refGeo.b, refGeo.l, refGeo.h, ref refPlane.n, ref refPlane.e, ref refPlane.u);
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, movGeo.b, movGeo.l, movGeo.h, ref movPlane.n, ref movPlane.e, ref movPlane.u);
            floatResult.Linelength_Hori = Math.Sqrt(floatResult.Linelength * floatResult.Linelength - (movPlane.u - refPlane.u) * (movPlane.u - refPlane.u));

            //模糊度协方差阵
            int amCount = floatResult.AmFloatList.Count;
            // Ambiguity covariance is the block from row and column 3 on; FixAmbiguity hands it to
            // LAMBDA.
            if (slvMode == StaticSloveMode.L1L2)
            {
                floatResult.DAm = new Matrix(amCount * 2, amCount * 2);
            }
            else
            {
                floatResult.DAm = new Matrix(amCount, amCount);
            }
            // Copied element by element from the full covariance.
            for (i = 0; i < floatResult.DAm.Rows; i++)
            {
                for (t = 0; t < floatResult.DAm.Columns; t++)
                {
                    floatResult.DAm[i, t] = dxyz[3 + i, 3 + t];
                }
            }

            // Degrees of freedom from the last completed update.
            floatResult.nFree = nFree;
            // Reference sigma for the combination: PhaseStd times wavelength times 2 times
            // sqrt(coefL1² + coefL2²); for L1 this is PhaseStd × λ1 × 2.
            double phaseSigma = Staticline.SolveConfig.PhaseStd * waveLen * 2 * Math.Sqrt(coefL1 * coefL1 + coefL2 * coefL2);
            floatResult.FCB = pvv * pvv / (phaseSigma * phaseSigma);
            floatResult.Rms = vv;

            // The float result is appended; FixAmbiguity finds it by mode.
            Staticline.SolveResultManage.StaticResultList.Add(floatResult);

            // Fixing and the fixed solution start from this position.
            this._Pos2.x = _Pos1.x + floatResult.DX;
            this._Pos2.y = _Pos1.y + floatResult.DY;
            this._Pos2.z = _Pos1.z + floatResult.DZ;

            return true;
        }

        //整周模糊度固定（LAMBDA），ratio不满足时逐个剔除模糊度
        private bool FixAmbiguity(StaticSloveMode slvMode, out StaticSloveFixedResult fixedResult)
        {
            // Searches integer ambiguities with LAMBDA from the float result of the same mode,
            // dropping ambiguities until the ratio test passes or the count falls to half.
            fixedResult = new StaticSloveFixedResult();
            int i, j;
            // Without a float result in this mode there is nothing to fix.
            StaticSloveFloatResult floatResult = Staticline.SolveResultManage.GetFloatResult(slvMode);
            if (floatResult == null)
            {
                return false;
            }

            // Candidate integers per ambiguity: column 0 best, column 1 second best.
            double[,] fixedAm = new double[0, 0];
            double[] sqnorm = new double[2];
            int amNum = 0;
            double ratio = 0;
            // A new list, so removing entries leaves the float result's list unchanged.
            List<AmresultInfo> amList = new List<AmresultInfo>(floatResult.AmFloatList);
            Matrix dAm = new Matrix(floatResult.DAm);
            // Stops once half the arcs or fewer remain: with 11 arcs integer division gives 5, and
            // the loop runs while more than 5 remain.
            int minAmNum = floatResult.AmFloatList.Count / 2;

            // Each round rebuilds the fixed result from the current arcs.
            while (amList.Count > minAmNum)
            {
                // amNum is the covariance size, twice the arc count in L1L2.
                amNum = dAm.Rows;
                fixedResult = new StaticSloveFixedResult();
                fixedResult.SolveMode = slvMode;

                // Fresh entries copy arc identity and times; their integers are filled after the
                // loop.
                for (i = 0; i < amList.Count; i++)
                {
                    AmresultInfo am = new AmresultInfo();
                    am.Prn = amList[i].Prn;
                    am.StartIndex = amList[i].StartIndex;
                    am.EndIndex = amList[i].EndIndex;
                    am.StartGpsTime = amList[i].StartGpsTime.Clone();
                    am.EndGpsTime = amList[i].EndGpsTime.Clone();
                    fixedResult.AmFixedList.Add(am);
                }

                // In L1L2 the first half holds L1 ambiguities and the second half the L2 ones,
                // matching the covariance layout.
                double[] floatAm = new double[amNum];
                double[,] qAm = new double[amNum, amNum];
                for (i = 0; i < amNum; i++)
                {
                    // L2 entry i maps back to arc i - amNum / 2.
                    if (slvMode == StaticSloveMode.L1L2)
                    {
                        if (i < amNum / 2)
                        {
                            floatAm[i] = amList[i].NCombinCalued;
                        }
                        else
                        {
                            floatAm[i] = amList[i - amNum / 2].N2Calued;
                        }
                    }
                    else
                    {
                        floatAm[i] = amList[i].NCombinCalued;
                    }

                    for (j = 0; j < amNum; j++)
                    {
                        qAm[i, j] = dAm[i, j];
                    }
                }

                // LAMBDA returns the best and second-best integer vectors.
                const int candidateNum = 2;

                // If all floats and covariance entries are near zero, LAMBDA is skipped: floats
                // and floats + 1 become the two candidates with norms 0.1 and 100, giving a ratio
                // of 1000, capped at 99 below.
                double sum = 0;
                for (i = 0; i < amNum; i++)
                {
                    sum += Math.Abs(floatAm[i]);
                }
                for (i = 0; i < amNum; i++)
                {
                    for (j = 0; j < amNum; j++)
                    {
                        sum += Math.Abs(qAm[i, j]);
                    }
                }

                double[,] qz;
                int[,] zTrans;
                if (sum < 0.001)
                {
                    fixedAm = new double[amNum, 2];
                    for (i = 0; i < amNum; i++)
                    {
                        fixedAm[i, 0] = floatAm[i];
                        fixedAm[i, 1] = floatAm[i] + 1;
                    }
                    sqnorm = new double[] { 0.1, 100 };
                }
                else
                {
                    // Any LAMBDA exception ends fixing with false.
                    try
                    {
                        LAMBDA.LAMBDA.Solve(floatAm, qAm, candidateNum, out fixedAm, out sqnorm, out qz, out zTrans);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                // A best norm of 0 gives no ratio, which counts as failure.
                if (sqnorm[0] == 0)
                {
                    return false;
                }

                // Ratio of second-best to best norm, capped at 99.
                ratio = sqnorm[1] / sqnorm[0];
                if (ratio > 99)
                {
                    ratio = 99;
                }

                // Accepted when the ratio passes MinRatio.
                if (ratio > Staticline.SolveConfig.MinRatio)
                {
                    break;
                }

                // With AutoProcessMode 0 the first ratio is kept, even below MinRatio, without
                // removing anything.
                if (Staticline.SolveConfig.AutoProcessMode == 0)
                {
                    break;
                }

                //剔除浮点解与固定解相差最大的模糊度
                double maxDiff = 0;
                // The ambiguity whose float value is farthest from its best integer is removed
                // when that distance exceeds 2.35 cycles: floats 3.1, -7.9, 12.6 with integers 3,
                // -8, 10 remove the third.
                int maxIndex = -1;
                for (i = 0; i < amNum; i++)
                {
                    if (Math.Abs(floatAm[i] - fixedAm[i, 0]) > maxDiff)
                    {
                        maxDiff = Math.Abs(floatAm[i] - fixedAm[i, 0]);
                        maxIndex = i;
                    }
                }

                // In L1L2 an index in the L2 half is mapped back to its arc, and the arc's row and
                // column are removed from both halves of the covariance.
                if (maxDiff > 2.35)
                {
                    // After the first Submatrix call the L2 copy of the arc sits at the new arc
                    // count plus maxIndex, which the second call removes.
                    if (slvMode == StaticSloveMode.L1L2)
                    {
                        if (maxIndex >= amNum / 2)
                        {
                            maxIndex -= amNum / 2;
                        }
                        amList.RemoveAt(maxIndex);
                        dAm = dAm.Submatrix(maxIndex, maxIndex);
                        dAm = dAm.Submatrix(maxIndex + amList.Count, maxIndex + amList.Count);
                    }
                    else
                    {
                        amList.RemoveAt(maxIndex);
                        dAm = dAm.Submatrix(maxIndex, maxIndex);
                    }
                }
                else
                {
                    //剔除最优解与次优解不一致的模糊度
                    bool isRemoved = false;
                    // Otherwise every ambiguity whose best and second-best integers differ is
                    // removed, from the end so earlier indices stay valid.
                    for (i = amNum - 1; i >= 0; i--)
                    {
                        // L1L2 follows the same mapping and double removal as above.
                        if (fixedAm[i, 0] != fixedAm[i, 1])
                        {
                            isRemoved = true;
                            int removeIndex = i;
                            if (slvMode == StaticSloveMode.L1L2)
                            {
                                if (removeIndex >= amNum / 2)
                                {
                                    removeIndex -= amNum / 2;
                                }
                                amList.RemoveAt(removeIndex);
                                dAm = dAm.Submatrix(removeIndex, removeIndex);
                                dAm = dAm.Submatrix(removeIndex + amList.Count, removeIndex + amList.Count);
                            }
                            else
                            {
                                amList.RemoveAt(removeIndex);
                                dAm = dAm.Submatrix(removeIndex, removeIndex);
                            }
                        }
                    }

                    // Nothing differs between the candidates: no removal can raise the ratio, so
                    // the loop ends.
                    if (!isRemoved)
                    {
                        break;
                    }
                }
            }

            // Ratio and integers come from the last LAMBDA run; if removals brought the count down
            // to minAmNum, fixedResult still lists the arcs of that last run.
            fixedResult.Ratio = ratio;
            // Best-candidate integers go into NCombinCalued, and in L1L2 the second half into
            // N2Calued. True is returned even when the ratio stayed below MinRatio; the ratio is
            // kept for later checks.
            for (i = 0; i < amNum; i++)
            {
                if (fixedResult.SolveMode == StaticSloveMode.L1L2)
                {
                    if (i < amNum / 2)
                    {
                        fixedResult.AmFixedList[i].NCombinCalued = fixedAm[i, 0];
                    }
                    else
                    {
                        fixedResult.AmFixedList[i - amNum / 2].N2Calued = fixedAm[i, 0];
                    }
                }
                else
                {
                    fixedResult.AmFixedList[i].NCombinCalued = fixedAm[i, 0];
                }
            }

            return true;
        }

        //模糊度固定后求解基线
        private bool getBaseResultByNFixed(StaticSloveMode slvMode, ref StaticSloveFixedResult fixedResult)
        {
            // Re-solves only the three coordinates with the integer ambiguities held fixed,
            // filling the caller's fixed result in place and appending that same object.
            double[] refSatPos = null;
            double refSatMod = 0;
            double[] satPos = null;
            double satMod = 0;
            double coefL1 = 0;
            double coefL2 = 0;
            int i, t, k;

            // The fixed result must come from the same mode.
            if (fixedResult.SolveMode != slvMode)
            {
                return false;
            }

            // Coefficients, wavelength and factor are set up exactly as in FloatSlove.
            StaticSloveFixedResult lwFixedResult = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);

            if (slvMode == StaticSloveMode.L1 || slvMode == StaticSloveMode.L1L2)
            {
                coefL1 = 1;
                coefL2 = 0;
            }
            else if (slvMode == StaticSloveMode.L2)
            {
                coefL1 = 0;
                coefL2 = 1;
            }
            else if (slvMode == StaticSloveMode.Lw)
            {
                coefL1 = 1;
                coefL2 = -1;
            }
            else if (slvMode == StaticSloveMode.Ln)
            {
                coefL1 = 1;
                coefL2 = 1;
            }
            else if (slvMode == StaticSloveMode.Lc)
            {
                if (lwFixedResult == null)
                {
                    return false;
                }
                coefL1 = 2.54572778016316;
                coefL2 = -1.983683984542722;
            }

            const double lcL1Coef = 0.5620437956204379;
            const double lcLwCoef = 1.983683984542722;

            // Combined frequency and wavelength, as in FloatSlove.
            double freq = coefL1 * 1.57542e+09 + coefL2 * 1.2276e+09;
            double waveLen = 2.99792458e+08 / freq;
            //0.03621168190709115 为L1波长的平方
            double factor = (_Wavelen1 * coefL1 + _Wavelen2 * coefL2) / 0.03621168190709115;
            factor *= waveLen;

            // Starts from the float solution left in _Pos2.
            SpatialPosition pos = this._Pos2.Clone();
            Matrix dxyz = new Matrix();
            int refPrn = -1;
            double rmsOld = 35;
            double vv = 0;
            double pvv = 0;
            int usedNum = 0;

            // Up to 10 iterations with the same stop rule as the other adjustments.
            for (int iter = 0; iter < 10; iter++)
            {
                // An empty fixed list makes the adjustment impossible.
                if (fixedResult.AmFixedList.Count < 1)
                {
                    return false;
                }

                for (k = 0; k < fixedResult.AmFixedList.Count; k++)
                {
                    fixedResult.AmFixedList[k].CombinRms = 0;
                    fixedResult.AmFixedList[k].L2Rms = 0;
                    fixedResult.AmFixedList[k].RelatedCombinObsNum = 0;
                    fixedResult.AmFixedList[k].RelatedL2ObsNum = 0;
                    fixedResult.AmFixedList[k].DeletedCombinObsNum = 0;
                    fixedResult.AmFixedList[k].DeletedL2ObsNum = 0;
                }

                // Residuals and per-arc statistics are rebuilt each iteration, so the stored ones
                // match the final iteration.
                fixedResult.Reslist = new ResidualList();
                usedNum = 0;
                vv = 0;
                pvv = 0;

                // Only coordinates are unknown; the ambiguities are removed from the observations
                // instead of being estimated.
                const int paramNum = 3;
                Matrix N = new Matrix(paramNum, paramNum);
                Matrix U = new Matrix(paramNum, 1);
                Matrix U0 = new Matrix(paramNum, 1);

                for (i = 0; i < this._UsedData.Count; i++)
                {
                    int period = -1;
                    for (int p = 0; p < this._SolvePeriods.Count; p++)
                    {
                        if (i >= this._SolvePeriods[p].StartIndex && i <= this._SolvePeriods[p].EndIndex)
                        {
                            period = p;
                            break;
                        }
                    }
                    if (period == -1)
                    {
                        continue;
                    }
                    if (this._SolvePeriods[period].RefSate == -1)
                    {
                        continue;
                    }

                    refPrn = this._SolvePeriods[period].RefSate;

                    SdObsData obs = this._UsedData[i];

                    if (!obs.prnForSolve.Contains(refPrn))
                    {
                        continue;
                    }

                    obs.GetPhaseModSdf(factor, refPrn, _Pos1, pos, out refSatPos, out refSatMod);
                    refSatMod -= GetAntennaCorrection(coefL1, coefL2, obs.AEle[refPrn], obs.BEle[refPrn]);

                    SortedList<int, int[]> prnIndexs = new SortedList<int, int[]>();
                    for (t = 0; t < obs.prnForSolve.Count; t++)
                    {
                        int prn = obs.prnForSolve[t];
                        if (prn == refPrn)
                        {
                            continue;
                        }

                        // Same arc and Lw lookups as in FloatSlove, against the fixed lists.
                        int fixedIndex = -1;
                        int lwIndex = -1;
                        for (k = 0; k < fixedResult.AmFixedList.Count; k++)
                        {
                            if (fixedResult.AmFixedList[k].Prn == prn && i >= fixedResult.AmFixedList[k].StartIndex && i <= fixedResult.AmFixedList[k].EndIndex)
                            {
                                fixedIndex = k;
                                break;
                            }
                        }

                        if (slvMode == StaticSloveMode.Lc)
                        {
                            lwIndex = -1;
                            for (k = 0; k < lwFixedResult.AmFixedList.Count; k++)
                            {
                                if (lwFixedResult.AmFixedList[k].Prn == prn && i >= lwFixedResult.AmFixedList[k].StartIndex && i <= lwFixedResult.AmFixedList[k].EndIndex)
                                {
                                    lwIndex = k;
                                    break;
                                }
                            }
                        }

                        if (fixedIndex == -1)
                        {
                            continue;
                        }

                        if (slvMode == StaticSloveMode.Lc && lwIndex == -1)
                        {
                            continue;
                        }

                        // Rows are ordered by satellite number.
                        prnIndexs.Add(prn, new int[] { fixedIndex, lwIndex });
                    }

                    int obsNum = prnIndexs.Keys.Count;
                    Matrix B = new Matrix(obsNum, paramNum);
                    Matrix L = new Matrix(obsNum, 1);
                    Matrix P = new Matrix(obsNum, obsNum);

                    for (t = 0; t < obsNum; t++)
                    {
                        int prn = prnIndexs.Keys[t];
                        obs.GetPhaseModSdf(factor, prn, _Pos1, pos, out satPos, out satMod);
                        satMod -= GetAntennaCorrection(coefL1, coefL2, obs.AEle[prn], obs.BEle[prn]);

                        double[] direction = new double[3];
                        direction[0] = satPos[0] - refSatPos[0];
                        direction[1] = satPos[1] - refSatPos[1];
                        direction[2] = satPos[2] - refSatPos[2];

                        double DI = waveLen * (coefL1 * ((BaseObsData)obs).L1[prn] + coefL2 * ((BaseObsData)obs).L2[prn]) - satMod
                            - (waveLen * (coefL1 * ((BaseObsData)obs).L1[refPrn] + coefL2 * ((BaseObsData)obs).L2[refPrn]) - refSatMod);

                        AmresultInfo am = fixedResult.AmFixedList[prnIndexs[prn][0]];

                        // The fixed integers, plus the Lw integer in Lc mode, are removed as known
                        // values.
                        if (slvMode == StaticSloveMode.Lc)
                        {
                            DI -= (lcL1Coef * am.NCombinCalued + lcLwCoef * lwFixedResult.AmFixedList[prnIndexs[prn][1]].NCombinCalued) * waveLen;
                        }
                        else
                        {
                            DI -= am.NCombinCalued * waveLen;
                        }

                        // Same weighting and trace logging as in FloatSlove.
                        P[t, t] = Constant.CalPxishu_Yang(DI / rmsOld, 3, Staticline.SolveConfig.GrossErrorTolerance);
                        if (P[t, t] < 1)
                        {
                            Trace.WriteLine("Prn  " + prn.ToString() + " dDI / Rmsold= " + DI.ToString("0.00000 ") + rmsOld.ToString("0.00000 ") + P[t, t].ToString("0.00000 "));
                        }

                        if (P[t, t] == 0)
                        {
                            am.DeletedCombinObsNum++;
                        }
                        else
                        {
                            vv += DI * DI;
                            pvv += DI * P[t, t] * DI;
                            B[t, 0] = direction[0];
                            B[t, 1] = direction[1];
                            B[t, 2] = direction[2];
                            L[t, 0] = DI;
                            usedNum++;
                            am.RelatedCombinObsNum++;
                            am.CombinRms += DI * DI;
                            fixedResult.Reslist.AddResidual(0, prn, ((BaseObsData)obs).EpochTime, DI);
                        }
                    }

                    // Each epoch's rows go into the three-unknown normal equations.
                    N += B.Transpose() * P * B;
                    U += B.Transpose() * P * L;
                    U0 += B.Transpose() * L;

                    //双频模式下加入L2观测
                    if (slvMode == StaticSloveMode.L1L2)
                    {
                        // L2 rows in L1L2 mode, with N2Calued removed.
                        const double factor2 = 1.6469444444444445;
                        const double waveLen2 = _Wavelen2;

                        obs.GetPhaseModSdf(factor2, refPrn, _Pos1, pos, out refSatPos, out refSatMod);
                        refSatMod -= GetAntennaCorrection(0, 1, obs.AEle[refPrn], obs.BEle[refPrn]);

                        B = new Matrix(obsNum, paramNum);
                        L = new Matrix(obsNum, 1);
                        P = new Matrix(obsNum, obsNum);

                        for (t = 0; t < obsNum; t++)
                        {
                            int prn = prnIndexs.Keys[t];
                            obs.GetPhaseModSdf(factor2, prn, _Pos1, pos, out satPos, out satMod);
                            satMod -= GetAntennaCorrection(0, 1, obs.AEle[prn], obs.BEle[prn]);

                            double[] direction = new double[3];
                            direction[0] = satPos[0] - refSatPos[0];
                            direction[1] = satPos[1] - refSatPos[1];
                            direction[2] = satPos[2] - refSatPos[2];

                            double DI = waveLen2 * ((BaseObsData)obs).L2[prn] - satMod - (waveLen2 * ((BaseObsData)obs).L2[refPrn] - refSatMod);

                            AmresultInfo am = fixedResult.AmFixedList[prnIndexs[prn][0]];

                            // Fixed L2 integer removed from the L2 double difference.
                            DI -= am.N2Calued * waveLen2;

                            P[t, t] = Constant.CalPxishu_Yang(DI / rmsOld, 3, Staticline.SolveConfig.GrossErrorTolerance);
                            if (P[t, t] < 1)
                            {
                                Trace.WriteLine("Prn  " + prn.ToString() + " dDI / Rmsold= " + DI.ToString("0.00000 ") + rmsOld.ToString("0.00000 ") + P[t, t].ToString("0.00000 "));
                            }

                            if (P[t, t] == 0)
                            {
                                am.DeletedL2ObsNum++;
                            }
                            else
                            {
                                vv += DI * DI;
                                pvv += DI * P[t, t] * DI;
                                B[t, 0] = direction[0];
                                B[t, 1] = direction[1];
                                B[t, 2] = direction[2];
                                L[t, 0] = DI;
                                usedNum++;
                                am.RelatedL2ObsNum++;
                                am.L2Rms += DI * DI;
                                fixedResult.Reslist.AddResidual(1, prn, ((BaseObsData)obs).EpochTime, DI);
                            }
                        }

                        N += B.Transpose() * P * B;
                        U += B.Transpose() * P * L;
                        U0 += B.Transpose() * L;
                    }
                }

                // Arcs with no accepted observations are kept but marked with an RMS of -99.99
                // rather than removed.
                for (k = fixedResult.AmFixedList.Count - 1; k >= 0; k--)
                {
                    if (fixedResult.AmFixedList[k].RelatedCombinObsNum > 0)
                    {
                        fixedResult.AmFixedList[k].CombinRms = Math.Sqrt(fixedResult.AmFixedList[k].CombinRms / fixedResult.AmFixedList[k].RelatedCombinObsNum);
                    }
                    else
                    {
                        // Marker value for an arc with nothing accepted.
                        fixedResult.AmFixedList[k].CombinRms = -99.99;
                    }

                    if (slvMode == StaticSloveMode.L1L2)
                    {
                        if (fixedResult.AmFixedList[k].RelatedL2ObsNum > 0)
                        {
                            fixedResult.AmFixedList[k].L2Rms = Math.Sqrt(fixedResult.AmFixedList[k].L2Rms / fixedResult.AmFixedList[k].RelatedL2ObsNum);
                        }
                        else
                        {
                            fixedResult.AmFixedList[k].L2Rms = -99.99;
                        }
                    }
                }

                // Any exception in the update returns false, leaving _Pos2 at the float solution.
                Matrix dx = new Matrix();
                try
                {
                    // Same inversion and update as in the triple difference.
                    Matrix NInv = N.InvertGaussJordan();
                    dx = NInv * U;

                    pos.x += dx[0, 0];
                    pos.y += dx[1, 0];
                    pos.z += dx[2, 0];

                    double dxNorm = Math.Sqrt(dx[0, 0] * dx[0, 0] + dx[1, 0] * dx[1, 0] + dx[2, 0] * dx[2, 0]);

                    pvv -= (U.Transpose() * dx)[0, 0];
                    // More than three accepted observations are needed for the unit-weight error.
                    if (usedNum <= 3) return false;
                    pvv = Math.Sqrt(pvv / (usedNum - 3));

                    dxyz = NInv * pvv * pvv;

                    vv -= (U0.Transpose() * dx)[0, 0];
                    vv = Math.Sqrt(vv / usedNum);

                    rmsOld = vv;

                    if (dxNorm < 0.001)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Baseline and precision figures follow the same pattern as the other two stages.
            fixedResult.DX = pos.x - _Pos1.x;
            fixedResult.DY = pos.y - _Pos1.y;
            fixedResult.DZ = pos.z - _Pos1.z;
            fixedResult.DXYZ = new Matrix(3, 3);
            for (i = 0; i < 3; i++)
            {
                for (t = 0; t < 3; t++)
                {
                    fixedResult.DXYZ[i, t] = dxyz[i, t];
                }
            }

            GeoPosition movGeo = pos.ConvertToGeoPosition();
            Matrix trans = PositionTransform.GetXYZToxyHDiffMatrix(movGeo);
            fixedResult.DxyH = trans * fixedResult.DXYZ * trans.Transpose();
            fixedResult.StdPos = Math.Sqrt(fixedResult.DXYZ[0, 0] + fixedResult.DXYZ[1, 1] + fixedResult.DXYZ[2, 2]);
            fixedResult.Linelength = Math.Sqrt(fixedResult.DX * fixedResult.DX + fixedResult.DY * fixedResult.DY + fixedResult.DZ * fixedResult.DZ);
            fixedResult.RalitiveError = fixedResult.StdPos / fixedResult.Linelength * 1e+06;
            fixedResult.StdLength = Math.Sqrt(fixedResult.DX * fixedResult.DX / fixedResult.Linelength / fixedResult.Linelength * fixedResult.DXYZ[0, 0]
                + fixedResult.DY * fixedResult.DY / fixedResult.Linelength / fixedResult.Linelength * fixedResult.DXYZ[1, 1]
                + fixedResult.DZ * fixedResult.DZ / fixedResult.Linelength / fixedResult.Linelength * fixedResult.DXYZ[2, 2]);

            PlanePosition refPlane = new PlanePosition();
            PlanePosition movPlane = new PlanePosition();
            GeoPosition refGeo = _Pos1.ConvertToGeoPosition();
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, refGeo.b, refGeo.l, refGeo.h, ref refPlane.n, ref refPlane.e, ref refPlane.u);
            QUADATIA.CoordLib.Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, movGeo.b, movGeo.l, movGeo.h, ref movPlane.n, ref movPlane.e, ref movPlane.u);
            fixedResult.Linelength_Hori = Math.Sqrt(fixedResult.Linelength * fixedResult.Linelength - (movPlane.u - refPlane.u) * (movPlane.u - refPlane.u));

            // Degrees of freedom: observations minus three coordinates.
            fixedResult.nFree = usedNum - 3;
            double phaseSigma = Staticline.SolveConfig.PhaseStd * waveLen * 2 * Math.Sqrt(coefL1 * coefL1 + coefL2 * coefL2);
            fixedResult.FCB = pvv * pvv / (phaseSigma * phaseSigma);
            fixedResult.Rms = vv;

            // The caller's object itself is appended, so its updated fields are what the result
            // manager holds.
            Staticline.SolveResultManage.StaticResultList.Add(fixedResult);

            // The final moving position, which SolveStaticLine stores on the station after the
            // last run.
            this._Pos2.x = _Pos1.x + fixedResult.DX;
            this._Pos2.y = _Pos1.y + fixedResult.DY;
            this._Pos2.z = _Pos1.z + fixedResult.DZ;

            return true;
        }

        //发送处理信息
        private void PostInfoMsg(string msg, ProInfoType infoType)
        {
            // Wraps the text with the baseline source type and line name, and forwards it through
            // the project document.
            ProcessInfoEventArgs args = new ProcessInfoEventArgs(msg, infoType, ProInfoSourceType.Baseline, Staticline.LineName);
            Staticline.ProDoc.PostProinfoMsg(args);
        }

        //发送解算进度
        private void OnePostStep(int step, int totalStep, string msg)
        {
            // Progress event with first argument 1 and the step and total as given.
            ProStepEventArgs args = new ProStepEventArgs(1, step, totalStep, msg);
            Staticline.ProDoc.PostStepMsg(args);
        }

        #endregion
    }
}
