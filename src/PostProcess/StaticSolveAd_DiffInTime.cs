/*
 * Computes a static GNSS baseline between a base and a rover receiver, optionally re-solving in an
 * adaptive loop, and stores the rover coordinate it finds on the rover station. SolveStaticLine
 * loads ephemerides and atmosphere parameters into shared static stores. It pairs the two
 * receivers' epochs into between-station single differences through GetComData, then calls
 * SolveOnce one or more times. SolveOnce runs a fixed chain: period splitting, reference-satellite
 * selection, an optional code-based DGPS constraint (DGPSPos), a triple-difference float step,
 * slip repair, then float and ambiguity-fixed solutions for the chosen frequency mode. The fields
 * carry state between these steps and across repeated SolveOnce calls.
 */
using System;
using System.Collections.Generic;
using PostProcess.Properties;
using System.IO;
using Algorithm;
using GPSData;
using Position;
using TropAndIon;

namespace PostProcess
{
    /// <summary>
    /// 此类用于实现GPS静态基线解算
    /// </summary>
    public partial class StaticSolveAd_DiffInTime
    {

        #region 基本成员

        /// <summary>
        /// 静态解算所使用的基线
        /// </summary>
        public StaticLine Staticline;

        /// <summary>
        /// 是否输出解算信息,实时快速解算时不输出
        /// </summary>
        public bool isOutPutMsgOrStep = true;

        #endregion

        #region 解算所用成员
        
        /// <summary>
        /// 所用解算模式
        /// </summary>
        private StaticSloveMode solveMode;
        /// <summary>
        /// 参考站单点定位信息
        /// </summary>
        private SpatialPosition basePosition = new SpatialPosition();

        /// <summary>
        /// 移动站单点定位信息
        /// </summary>
        private SpatialPosition RoverPosition = new SpatialPosition();

        /// <summary>
        /// 解算所用的观测值信息
        /// </summary>
        private List<SdObsData> obsEpochs = new List<SdObsData>();

        /// <summary>
        /// 解算的模块分段信息
        /// </summary>
        private List<StaticSolvePeriod> solvePeriods = new List<StaticSolvePeriod>();

        /// <summary>
        /// 确定出的最终周模糊度
        /// </summary>
        private List<AmbiguityParm> ambiguities = new List<AmbiguityParm>();

        /// <summary>
        /// 是否进行快速处理模式
        /// </summary>
        private bool HasFixedConstraint=false;

        /// <summary>
        /// DGPS定位坐标
        /// </summary>
        private SpatialPosition ConstraintPosition = null;
        /// <summary>
        /// DGPS定位坐标的均方误差阵
        /// </summary>
        private Matrix ConstraintCovariance = null;
        /// <summary>
        /// 解算总步数
        /// </summary>
        private int totalSteps = 0;

        /// <summary>
        /// 移动站相对于基站的L1差分观测值
        /// </summary>
        private List<double[]> l1Observations = new List<double[]>();

        /// <summary>
        /// 移动站相对于基站的L2差分观测值
        /// </summary>
        private List<double[]> l2Observations = new List<double[]>();

        /// <summary>
        /// 经周跳判定认为有问题的历元信息
        /// </summary>
        private List<int> excludedPrns = new List<int>();



        #endregion

        #region 基本方法


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="staticline">静态基线</param>
        public StaticSolveAd_DiffInTime(StaticLine staticline)
        {        
            // Only stores the baseline; solve mode, positions, observations and periods are all
            // filled in later by SolveStaticLine and SolveOnce.
            this.Staticline = staticline;
        }


        /// <summary>
        /// 解静态基线
        /// </summary>
        /// <param name="isQuickMode">是否使用快速解模式</param>
        /// <param name="AObsList">基准站观测历元，与BObsList同时非空时直接使用，否则读取工程文件</param>
        /// <param name="BObsList">移动站观测历元，与AObsList同时非空时直接使用，否则读取工程文件</param>
        public void SolveStaticLine(bool isQuickMode, List<EpochObserv> AObsList, List<EpochObserv> BObsList)
        {
            OutPutMessage(Resources.strStartProcessingBaseline + ":" + Staticline.LineName, ProInfoType.Content);
            // Quick mode is remembered here because SolveOnce reads it to run DGPSPos and passes
            // it on to every iSolveAmbiguity call.
            this.HasFixedConstraint = isQuickMode;
            excludedPrns.Clear();
            Staticline.SolveResultManage.IsSolveCorrect = false;
            SelectSolveMode();
            // The step total is the last step index of the chosen mode, so progress reports end at
            // 100 percent; Lc mode ends at a different enum value from the single-frequency modes.
            totalSteps = (int)StaticSloveAd.StepType.SolveDone;
            if (solveMode == StaticSloveMode.Lc)
            {
                totalSteps = (int)StaticSloveAd.StepType.SolveDoneL1L2Float;
            }
            
            OutPutSolveStep((int)StaticSloveAd.StepType.InitAndSet, totalSteps, Resources.strStartProcessingBaseline);
            //获取用于解算的广播星历，电离层和对流层模型数据
            SetTrueBrodEphData();
            SetTrueIonAndTropParms();
            //获取基准站、移动站的近似位置信息
            basePosition = new SpatialPosition(Staticline.RefObsfile.ObsStation.WGSSpatialPosition);
            RoverPosition = new SpatialPosition(Staticline.MovObsfile.ObsStation.WGSSpatialPosition);

            //基线长超出120公里时发出警告
            if (SpatialPosition.Distance(basePosition, Staticline.RefObsfile.OFileHeader.ApproxPos) > 120)
            {
                // Reached when the distance between the base station's stored WGS position and the
                // approximate position in its own observation header exceeds 120, in the units
                // SpatialPosition.Distance returns; this only warns and the solve continues.
                OutPutMessage(Staticline.RefObsfile.ObsStationName + ":" + Resources.strApproxPosDiff, ProInfoType.Alarm);
            }
            //读取观测值数据
            if (!GetComData(AObsList, BObsList))
            {
                // GetComData fails when reading throws or when fewer than MinSloveEpoch paired
                // epochs survive, and no solve is attempted in either case.
                OutPutMessage(Resources.strSolveFailed + Resources.strFewComEpochData, ProInfoType.Error);
                return;
            }

            //对基线进行第一次求解
            string strCheckMsg = "";
            // SolveOnce has already reported its own error when it returns false, so only an early
            // return is needed here.
            if (!SolveOnce(out strCheckMsg))
            {
                return;
            }
            //在自动自适应模式下，对结果进行检查，如果小于阈值，则重新构造双差观测值方程进行解算，直到满足阈值要求等
            int iteration = 0;
            // Only AutoProcessMode 1 enables the retry loop; any other value keeps the first
            // solution as it is.
            if (Staticline.SolveConfig.AutoProcessMode == 1)
            {
                // At most four reruns are made, each after adding the worst residual keys to
                // excludedPrns; the set grows across iterations because it is cleared only at the
                // start of SolveStaticLine and in the fallback below.
                while (!Staticline.SolveResultManage.IsEligible && iteration < 4)
                {
                    iteration +=1;
                    // The most recent result may be float or fixed; only those two types carry a
                    // residual list, and any other type ends the loop.
                    StaticSloveBaseResult rslt = Staticline.SolveResultManage.GetLastResult();
                    ResidualList resList = null;
                    if (rslt is StaticSloveFloatResult)
                    {
                        resList = (rslt as StaticSloveFloatResult).Reslist;
                    }
                    else if (rslt is StaticSloveFixedResult)
                    {
                        resList = (rslt as StaticSloveFixedResult).Reslist;
                    }

                    if (resList != null)
                    {
                        // With fewer than six residual entries there is too little redundancy left
                        // to drop any more, so the loop stops.
                        if (resList.ResDatas.Count <6)
                        {
                            break;
                        }
                        // The scan keeps the largest and the second-largest ComResRms among keys
                        // not yet excluded. Example: rms values 3:0.02, 7:0.05, 12:0.03 give max 7
                        // first via key 3, then mid_max 3 when 7 takes over, and finally mid_max
                        // 12 because 0.03 beats 0.02.
                        double maxValue =0;
                        double mid_maxValue = 0;
                        
                        int max = 0;
                        int mid_max = 0;
                        // Keys already in excludedPrns are skipped, so each pass picks new
                        // candidates rather than selecting the same entries again.
                        foreach (int index in resList.ResDatas.Keys)
                        {
                            if (excludedPrns.Contains(index))
                            {
                                continue;
                            }
                            if (resList.ResDatas[index].ComResRms > maxValue )
                            {
                                
                                mid_max = max;
                                mid_maxValue = maxValue;
                                maxValue = resList.ResDatas[index].ComResRms;

                                max = index;
                            }
                            else if (resList.ResDatas[index].ComResRms > mid_maxValue )
                            {
                                mid_maxValue = resList.ResDatas[index].ComResRms;
                                mid_max = index;
                            }

                        }
                        // More than eight entries allow two keys to be dropped in one pass; with
                        // six to eight entries only the worst one is added.
                        if (resList.ResDatas.Count > 8)
                        {
                            if (!excludedPrns.Contains(max))
                            {
                                excludedPrns.Add(max);//当残差rms最大时，才有机会清楚周跳
                            }
                            if (!excludedPrns.Contains(mid_max))
                            {
                                excludedPrns.Add(mid_max);//当残差rms最大时，才有机会清楚周跳
                            }
                        }
                        else
                        {
                            if (!excludedPrns.Contains(max))
                            {
                                excludedPrns.Add(max);//当残差rms最大时，才有机会清楚周跳
                            }
                           
                        }
                        
                    }
                    else
                    {
                        // No residual list means there is nothing to rank, so further reruns could
                        // not change the input.
                        break;//否则一定没有必要再算了
                    }

                    // The rerun overwrites the result list, so the eligibility test at the top of
                    // the loop always looks at this newest solution.
                    if (!SolveOnce(out strCheckMsg))
                    {
                        return;
                    }
                    
                }

                // 此过程是为了防止第一次为限制搜索类型得到的解不具有真实性，因此需要重新
                //计算一下
                if (!Staticline.SolveResultManage.IsEligible)
                {
                    // If the retries never reached eligibility, the exclusions are dropped and the
                    // line is solved once more from the full data set. That last result is kept
                    // whether or not it is eligible.
                    if (excludedPrns.Count > 0)
                    {
                        excludedPrns.Clear();
                        if (!SolveOnce(out strCheckMsg))
                        {
                            return;
                        }
                    }
                }
               
                
            }
            //作解算正确性检查，添加解算完成检查标识等工作
            if (Staticline.SolveResultManage.IsEligible == true)
            {
	             
                // strCheckMsg comes from CheckSolveResult in the last successful SolveOnce;
                // eligibility only decides whether it is shown as content or as an alarm.
                OutPutMessage(strCheckMsg, ProInfoType.Content);// 是否可用的信息输出给解算结果窗口
            }
            else
            {
                OutPutMessage(strCheckMsg, ProInfoType.Alarm);
            }

            // This point is reached only if every SolveOnce call succeeded, so the flag marks a
            // completed solve, not an eligible one.
            Staticline.SolveResultManage.IsSolveCorrect = true;
            //解算完成后，根据解算基线时，所更新的坐标，更新该基站名下的位置信息
            int posIndex = Staticline.MovObsfile.ObsStation.UpdateOneStationPosition(StationPosSourceType.BaseLine, Staticline.LineName, RoverPosition);
            Staticline.MovObsfile.ObsStation.PosIndex = posIndex;//用此解算定出的点
            Staticline.MovObsfile.ObsStation.Status = -1;
            
            
        }


        /// <summary>
        /// 一次对基线的静态求解
        /// </summary>
        /// <returns>解算成功返回真</returns>
        public bool SolveOnce(out string strCheckMsg)
        {
            // Results from an earlier call are discarded so that GetLastResult and
            // CheckSolveResult see only this run's solutions.
            Staticline.SolveResultManage.StaticResultList.Clear();
            strCheckMsg = "";
            // The rover's start coordinate is reset on every call, so a rerun does not inherit the
            // previous run's adjusted position.
            RoverPosition = new SpatialPosition(Staticline.MovObsfile.ObsStation.WGSSpatialPosition);
            //获取解算所用的观测历元段
            RestoreObsValues();
            // The steps below must run in this order: DGPSPos reads the reference satellites
            // chosen per period, and the float and fixed steps depend on the slip repair and
            // ambiguities set up before them.
            OutPutSolveStep((int)StaticSloveAd.StepType.GetSolvePeriod, totalSteps, Resources.strStartSpllitSolvePeriod);
            //求每个观测历元所使用的卫星分割段
            if (!SplitSolvePeriod())
            {
                OutPutMessage(Resources.strSolveFailed + Resources.strSplitSessionFailed, ProInfoType.Error);
                return false;
            }
            OutPutSolveStep((int)StaticSloveAd.StepType.SelectRefSat_Sd, totalSteps, Resources.strSelectingReferenceSatellite);
            //选择双差参考卫星
            if (!SelectRefSateAndPreProcess())
            {
                OutPutMessage(Resources.strSolveFailed + Resources.strSelectingReferenceSatellite, ProInfoType.Error);
                return false;
            }
            //采用DGPS增强预处理伪距（只有使用伪距直接求坐标才执行伪距定位）
            if (HasFixedConstraint)
            {
                // Runs only in quick mode and replaces RoverPosition with the code-based
                // coordinate, which then serves as the approximate rover position for the phase
                // steps.
                if (!DGPSPos())
                {
                    OutPutMessage(Resources.strSolveFailed, ProInfoType.Error);
                    return false;
                }
            }
            // The triple-difference solution has to succeed before slip detection; its failure
            // aborts this attempt.
            OutPutSolveStep((int)StaticSloveAd.StepType.IntService, totalSteps, Resources.strProcessing + Resources.strTriple);
            //求整周模糊度浮点解
            if (!iTripSolve())
            {
                OutPutMessage(Resources.strSolveFailed + Resources.strTriple, ProInfoType.Error);
                return false;
            }
            // ambiguities is cleared before the slip and GLONASS reference steps so that fixed
            // values from an earlier SolveOnce do not carry over.
            OutPutSolveStep((int)StaticSloveAd.StepType.FixSlide, totalSteps, Resources.strDetectingSlips);
            //重置最终确定的固定解模糊度
            ambiguities.Clear();
			//GLO卫星修复
			iFixGLOSlips();
            //确定是否存在周跳,修复周跳
            iFixSlips();
			//GLO卫星参考星搜索
			iFixGLOSdRefAmb();
            //如果解算模式为Lc模式，则需要求解Lw、Lc的浮点解和固定解
            if (solveMode == StaticSloveMode.Lc)
            {
                // In Lc mode the wide-lane float and fixed solutions are computed first, and their
                // ratio decides whether the Lc stage runs.
                OutPutSolveStep((int)StaticSloveAd.StepType.PhaseWidlaneFloatService, totalSteps, Resources.strProcessing + "Lw" + Resources.strFloat);
                if (!iFloatSolve(StaticSloveMode.Lw))
                {
                    OutPutMessage(Resources.strSolveFailed + "Lw" + Resources.strFloat, ProInfoType.Error);
                    return false;
                }
                OutPutSolveStep((int)StaticSloveAd.StepType.PhaseWidlaneFixService, totalSteps, Resources.strProcessing + "Lw" + Resources.strFixed);
                StaticSloveFixedResult LwFixedResult;
                if (!iSolveAmbiguity(HasFixedConstraint, StaticSloveMode.Lw, out LwFixedResult))
                {
                    OutPutMessage(Resources.strSolveFailed + "Lw" + Resources.strAmbiguityFixFailed, ProInfoType.Error);
                    return false;
                }
                if (!iFixSolve(StaticSloveMode.Lw, ref LwFixedResult))
                {
                    OutPutMessage(Resources.strSolveFailed + "Lw" + Resources.strFixed, ProInfoType.Error);
                    return false;
                }
                //为了防止固定结果小于某阈值时，出现Lc组合后，分裂，阈值一般为0.3                
                if (LwFixedResult.Ratio > Staticline.SolveConfig.MinRatio)
                {
                    // Only a wide-lane ratio above MinRatio leads on to the Lc float and fixed
                    // solutions; otherwise the attempt ends with the Lw solutions as its last
                    // results and still counts as successful.
                    OutPutSolveStep((int)StaticSloveAd.StepType.PhaseConventFloatService, totalSteps, Resources.strProcessing + "Lc" + Resources.strFloat);
                    if (!iFloatSolve(StaticSloveMode.Lc))
                    {
                        OutPutMessage(Resources.strSolveFailed + "Lc" + Resources.strFloat, ProInfoType.Error);
                        return false;
                    }
                    OutPutSolveStep((int)StaticSloveAd.StepType.PhaseConventFixService, totalSteps, Resources.strProcessing + "Lc" + Resources.strFixed);
                    StaticSloveFixedResult LcFixedResult;
                    if (!iSolveAmbiguity(HasFixedConstraint, StaticSloveMode.Lc, out LcFixedResult))
                    {
                        OutPutMessage(Resources.strSolveFailed + "Lc" + Resources.strAmbiguityFixFailed, ProInfoType.Error);
                        return false;
                    }
                    if (!iFixSolve(StaticSloveMode.Lc, ref LcFixedResult))
                    {
                        OutPutMessage(Resources.strSolveFailed + "Lc" + Resources.strFixed, ProInfoType.Error);
                        return false;
                    }
                }

                // Progress is reported as complete in both Lc branches, including when the Lc
                // stage was skipped.
                OutPutSolveStep(totalSteps, totalSteps, Resources.strSolveFinished);
            }
            else//L1,L2或L5等模式
            {
                OutPutSolveStep((int)StaticSloveAd.StepType.FloatService, totalSteps, Resources.strProcessing + solveMode.ToString() + Resources.strFloat);
                if (!iFloatSolve(solveMode))
                {
                    OutPutMessage(Resources.strSolveFailed + solveMode.ToString() + Resources.strFloat, ProInfoType.Error);
                    return false;
                }
                OutPutSolveStep((int)StaticSloveAd.StepType.FixService, totalSteps, Resources.strProcessing + solveMode.ToString() + Resources.strFixed);
                // Modes other than L1 and L2 always attempt fixing; L1 and L2 attempt it only when
                // the line is shorter than L1FixedDistance. Example: a limit of 20 with a line
                // length of 35 keeps the L1 float solution as the final result.
                if (!(solveMode == StaticSloveMode.L1 || solveMode == StaticSloveMode.L2) || Staticline.LineLength < Staticline.SolveConfig.L1FixedDistance)
                {
                    StaticSloveFixedResult FixedResult;
                    if (!iSolveAmbiguity(HasFixedConstraint, solveMode, out FixedResult))
                    {
                        OutPutMessage(Resources.strSolveFailed + solveMode.ToString() + Resources.strAmbiguityFixFailed, ProInfoType.Error);
                        return false;
                    }
                    if (!iFixSolve(solveMode, ref FixedResult))
                    {
                        OutPutMessage(Resources.strSolveFailed + solveMode.ToString() + Resources.strFixed, ProInfoType.Error);
                        return false;

                    }

                }
                OutPutSolveStep(totalSteps, totalSteps, Resources.strSolveFinished);
            }
            // The check message is produced only after a successful chain, and SolveStaticLine
            // relies on this call to set IsEligible.
            Staticline.CheckSolveResult(out strCheckMsg);
            return true;
        }

        /// <summary>
        /// 把星历和电离层、对流层参数保存至GPS类中，解算时需要用到
        /// 此处需要判断数据保存在哪个文件中
        /// </summary>
        public void SetTrueBrodEphData()
        {
            // The ephemeris stores are static members of the satellite classes, so whatever is
            // assigned here is used by every later computation in the process, not just by this
            // baseline.
            if (Staticline.ProDoc.ProInfo.IsUseComEph)
            {
                Satellite.broadcastEphemeris = Staticline.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
                GloSatellite.EphemerisLists = Staticline.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris;
                CmpSatellite.broadcastEphemeris = Staticline.ProDoc.ProInfo.TotalBrodEphData.CMPEphemeris;
            }
            else
            {
                int i = 0;
                // New lists are seeded from the base file, and each rover record is passed through
                // the class's own insertion method rather than simply appended to the list.
                Satellite.broadcastEphemeris = new List<NavData>(Staticline.RefObsfile.EphInfo.GPSEphemeris);
                for (i = 0; i < Staticline.MovObsfile.EphInfo.GPSEphemeris.Count; i++)
                {
                    Satellite.PutinBroadcastEphemeris(Staticline.MovObsfile.EphInfo.GPSEphemeris[i]);
                }

                GloSatellite.EphemerisLists = new List<GLONav>(Staticline.RefObsfile.EphInfo.GLOEphemeris);
                for (i = 0; i < Staticline.MovObsfile.EphInfo.GLOEphemeris.Count; i++)
                {
                    GloSatellite.AppendEphemeris(Staticline.MovObsfile.EphInfo.GLOEphemeris[i]);
                }
                CmpSatellite.broadcastEphemeris = new List<CMPNav>(Staticline.RefObsfile.EphInfo.CMPEphemeris);
                for (i = 0; i < Staticline.MovObsfile.EphInfo.CMPEphemeris.Count; i++)
                {
                    CmpSatellite.PutinBroadcastEphemeris(Staticline.MovObsfile.EphInfo.CMPEphemeris[i]);
                }
            }
        }

        /// <summary>
        /// 为电离层和对流层模型参数赋值
        /// </summary>
        public void SetTrueIonAndTropParms()
        {

            // Ionosphere coefficients come from the base header if it has them, otherwise from the
            // rover header; when neither has them the model is reset through ReSetIonParameter.
            if (Staticline.RefObsfile.OFileHeader.IsHaveIonParameters) //优先用基准站的
            {
                IonDelay.SetIonParameter(Staticline.RefObsfile.OFileHeader.IonoAlpha, Staticline.RefObsfile.OFileHeader.IonoBeta);
            }
            else if (Staticline.MovObsfile.OFileHeader.IsHaveIonParameters)
            {
                IonDelay.SetIonParameter(Staticline.MovObsfile.OFileHeader.IonoAlpha, Staticline.MovObsfile.OFileHeader.IonoBeta);
            }
            else
            {
                IonDelay.ReSetIonParameter();
            }
            // Troposphere surface values come from the solve configuration for both stations, not
            // from the observation files.
            TropDelay.SetAtmosphereParameter(Staticline.SolveConfig.Trop_TS, Staticline.SolveConfig.Trop_PS, Staticline.SolveConfig.Trop_HS);

        }

        /// <summary>
        /// 获取本基线所用的单差观测值
        /// </summary>
        /// <param name="AObsList">本接口同解算基线接口SolveStaticLine参数解释</param>
        /// <param name="BObsList">本接口同解算基线接口SolveStaticLine参数解释</param>
        /// <returns>获取单差观测值是否成功</returns>
        public bool GetComData(List<EpochObserv> AObsList, List<EpochObserv> BObsList)
        {
            try
            {
                // flag 1 means both in-memory lists are supplied; if only one list is non-null,
                // both stations are read from their project files instead.
                int flag = 0;//判断AObsList和BObsList非空时从直接取读出的观测数据开始计算，而不是读取解编过的文件
                if (AObsList != null && BObsList != null)
                {
                    flag = 1;
                }

                // SloveEpochGap is the minimum time between two accepted paired epochs; pairs that
                // come closer to the last accepted one are skipped.
                double gap = this.Staticline.SolveConfig.SloveEpochGap;

                FileStream fs1 = null;
                FileStream fs2 = null;
                // The project file binder is passed to the formatter so that stored objects are
                // resolved through ProjectFileBinder when they are deserialized.
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() { Binder = new ProjectFileBinder() };
                int epochal_Ref = 0;
                int epochal_Rov =0 ;
                if (flag == 0)
                {
                    fs1 = File.Open(Staticline.RefObsfile.FileProjectPath, FileMode.Open);
                    fs2 = File.Open(Staticline.MovObsfile.FileProjectPath, FileMode.Open);

                    //读出基站最小记录间隔和观测历元数
                    double interval_Ref = (double)bf.Deserialize(fs1);
                    // Each project file starts with a double interval and an int epoch count,
                    // followed by the serialized epochs; both header values must be read so the
                    // stream is positioned at the first epoch.
                    epochal_Ref = (int)bf.Deserialize(fs1);
                    //读出移动站最小记录间隔和观测历元数
                    double interval_Rov = (double)bf.Deserialize(fs2);
                    epochal_Rov = (int)bf.Deserialize(fs2);
                }
                else
                {
                    // In list mode the epoch counts are the list lengths, and epochs are taken by
                    // index in place of deserialization.
                    epochal_Ref = AObsList.Count;
                    epochal_Rov = BObsList.Count;
                }
                EpochObserv obsA = new EpochObserv();
                EpochObserv obsB = new EpochObserv();
                
                //完成以上工作，准备开始建立单差观测值，首先读取观测数据

               
                int i = 0;
                int j = 0;
                // i_flag controls which side is read on the next pass; it starts at 0, so the
                // first pass reads only a base epoch and compares it against the freshly
                // constructed obsB.
                int i_flag = 0;//此变量是为了记录上一次读取的观测历元属于哪一测站，0：代表基站；1 ：代表流动站；2:代表同步历元
                GPStime cpertime = new GPStime();
                // The merge stops as soon as either station runs out of epochs; unmatched epochs
                // on the longer side are never read.
                while (i < epochal_Ref && j < epochal_Rov)
                {
                    // Two epochs count as simultaneous when their times differ by less than a
                    // tenth of the line's epoch interval. Example: an interval of 1 s gives a
                    // window of ±0.1 s.
                    double DTime_MinVal = Staticline.EpochInternal;
                   
                    // Both sides advance after a match (flag 2); otherwise only the side that was
                    // behind advances, so the two streams stay time-ordered against each other.
                    if (i_flag == 0 || i_flag == 2)
                    {                        
                        if (flag == 0)
                        {
                            obsA = (EpochObserv)bf.Deserialize(fs1);
                        }
                        else
                        {
                            obsA = AObsList[i];
                        }
                        i++;
                    }

                    if (i_flag == 1 || i_flag == 2)
                    {
                        if (flag == 0)
                        {
                            obsB = (EpochObserv)bf.Deserialize(fs2);
                        }
                        else
                        {
                            obsB = BObsList[j];
                        }
                        j++;
                        
                    }
                    
                    // delt is the base time minus the rover time: a negative value beyond the
                    // window means the base is behind and must read next, a positive value means
                    // the rover must.
                    double delt = obsA.EpochTime - obsB.EpochTime;

                    // Example: base at 100.0 s, rover at 101.0 s, window 0.1 s gives delt -1.0, so
                    // only a new base epoch is read on the next pass.
                    if (delt <= (-1 * DTime_MinVal / 10))
                    {
                        i_flag = 0;

                    }
                    else if (delt >= (DTime_MinVal / 10))
                    {
                        i_flag = 1;
                    }
                    else
                    {
                        // For a match the common epoch is the rounded mean of the two seconds of
                        // week, taken with the base epoch's week. Example: 345600.00 and 345600.02
                        // give 345600.
                        i_flag = 2;
                        //为了使基准站和流动站对应上，取平均为一致的历元                        
                        GPStime tmptime = new GPStime(obsA.EpochTime.Week, Math.Round((obsA.EpochTime.Second + obsB.EpochTime.Second) / 2));
                        // Example with a gap of 5: if the previous accepted epoch was 345595, the
                        // epoch 345600 is accepted, while 345598 would be skipped even though it
                        // matched.
                        if (tmptime - cpertime >= gap)
                        {
                            // Each station's epoch is converted with the configured orbit, system
                            // and troposphere settings, and satellite details are computed from
                            // that station's own position with the elevation limit.
                            UdObsData DataA = new UdObsData(Staticline.SolveConfig.OrbitType, Staticline.SolveConfig.UsedSystem, Staticline.SolveConfig.TroptypeUsed);
                            UdObsData DataB = new UdObsData(Staticline.SolveConfig.OrbitType, Staticline.SolveConfig.UsedSystem, Staticline.SolveConfig.TroptypeUsed);

                            DataA.GetFromRaw(obsA);
                            DataA.UpdateDetailInfo(basePosition, Staticline.SolveConfig.eleLimit);
                            DataB.GetFromRaw(obsB);
                            DataB.UpdateDetailInfo(RoverPosition, Staticline.SolveConfig.eleLimit);

                            // The single difference combines the two stations' undifferenced data;
                            // obsEpochs is appended to here and not cleared in this method.
                            SdObsData data_sd = new SdObsData(Staticline.SolveConfig.TroptypeUsed);
                            data_sd.GetDataFromUdObsData(DataA, DataB);
                            this.obsEpochs.Add(data_sd);
                            cpertime = tmptime.Clone();
                        }
                    }
                }
                // The streams are closed only on the normal path.
                if (fs1 != null)
                {
                    fs1.Close();
                }


                if (fs2 != null)
                {
                    fs2.Close();
                }

            }
            catch (Exception)
            {

                // Any exception while reading or pairing makes the method return false, and the
                // caller reports that too few common epochs were found.
                return false;
            }
            

            //判断计算的历元是否符合要求
            if (obsEpochs.Count < Staticline.SolveConfig.MinSloveEpoch)
            {
                // The count is checked after pairing and gap thinning, so a long session can still
                // fail if the timestamps seldom match.
                return false;
            }


            //保存单差观测值的副本，后续处理不再更改，供后面调用
            this.l1Observations.Clear();
            // l1Observations and l2Observations hold cloned arrays with the same index as
            // obsEpochs, so later processing can change obsEpochs and still restore the original
            // single differences.
            this.l2Observations.Clear();
            for (int i = 0; i < this.obsEpochs.Count; i++)
            {

                //参考站相对于基站的观测值，用于重构双差观测值所用
                double[] data_P1 = (double[])obsEpochs[i].L1.Clone();
                // Clone makes independent arrays, so later edits to obsEpochs[i].L1 or L2 do not
                // reach the saved copies.
                double[] data_P2 = (double[])obsEpochs[i].L2.Clone();                               
                this.l1Observations.Add(data_P1);
                this.l2Observations.Add(data_P2);

            }

            // True here means at least MinSloveEpoch epochs were paired and saved.
            return true;
        }



        /// <summary>
        /// 求解DGPS定位坐标
        /// </summary>
        /// <returns>求解 是否成功</returns>
        public bool DGPSPos()
        {
            // Both constraint values are cleared first, so a failed call leaves no constraint from
            // an earlier run.
            this.ConstraintPosition = null;
            this.ConstraintCovariance = null;

            double str = 0;
            double sxx2 = 0;
            double sxx3 = 0;
            int numDta = 0;
            int iterNum = 0;


            SpatialPosition tmpposA = RoverPosition.Clone();
            Matrix tp_Var = new Matrix();
            int refNo = -1;
            int refGloNo = -1;
            int refCmpNo = -1;

            // num0_sd_st scales each double-difference residual before weighting; it starts at 35
            // and after each iteration becomes the RMS num1_ME of that iteration's residuals.
            double num0_sd_st = 35;
            double num1_ME = 0;
            double num1_MX = 0;
            int num_MEcount = 0;
            int num_xyz = 3;

            // Iterated weighted least squares for the three rover coordinate corrections, with at
            // most ten passes; all epochs are stacked into a single 3x3 normal system on each
            // pass.
            for (iterNum = 0; iterNum < 10; iterNum++)
            {
                num1_ME = 0;
                num1_MX = 0;
                numDta = 0;
                num_MEcount = 0;
                // The normal matrix, its right-hand side and an unweighted right-hand side are
                // rebuilt from zero on every pass, since the linearization point tmpposA changes
                // each time.
                Matrix DDM_xyz = new Matrix(num_xyz, num_xyz);
                Matrix my_ME = new Matrix(num_xyz, 1);
                Matrix val_L = new Matrix(num_xyz, 1);

                // Each epoch contributes one double difference per non-reference satellite,
                // differenced against the reference satellite of its own system within the epoch's
                // period.
                for (int i = 0; i < this.obsEpochs.Count; i++)
                {
                    SdObsData DataTu = this.obsEpochs[i];
                    int cur_solvePeriod = -1;
                    // The first period whose StartIndex to EndIndex range holds the epoch is used;
                    // epochs outside every period, or periods without any reference satellite,
                    // contribute nothing.
                    for (int k = 0; k < this.solvePeriods.Count; k++)
                    {
                        if (i >= this.solvePeriods[k].StartIndex && i <= this.solvePeriods[k].EndIndex)
                        {
                            cur_solvePeriod = k;
                            break;
                        }
                    }
                    if (cur_solvePeriod == -1)
                    {
                        continue;
                    }
                    else if (this.solvePeriods[cur_solvePeriod].RefSate == -1
                        && this.solvePeriods[cur_solvePeriod].RefSateGlo == -1
                        && this.solvePeriods[cur_solvePeriod].RefSateCmp == -1)
                    {
                        continue;

                    }
                    else
                    {
                        //GPS数据处理
                        refNo = this.solvePeriods[cur_solvePeriod].RefSate;
                        refGloNo = this.solvePeriods[cur_solvePeriod].RefSateGlo;
                        refCmpNo = this.solvePeriods[cur_solvePeriod].RefSateCmp;
                        // The three reference satellites are removed from the list of satellites
                        // used; List.Remove leaves the list unchanged when a reference is -1 or
                        // absent, and ForeEM_num sets the row count of this epoch's matrices.
                        List<int> gpglPrnList = new List<int>(DataTu.prnForSolve);
                        gpglPrnList.Remove(refNo);
                        gpglPrnList.Remove(refGloNo);
                        gpglPrnList.Remove(refCmpNo);


                        int ForeEM_num = gpglPrnList.Count;
                        bool refGPSok = false;
                        bool refGLOok = false;
                        bool refCMPok = false;

                        double[] A5 = new double[3];
                        double[] A5_P = new double[3];
                        double[] A5ref_D = new double[3];
                        double GPSref_P = 0;
                        double GPSref_D = 0;

                        double[] A6 = new double[3];
                        double[] A6_P = new double[3];
                        double[] A6ref_D = new double[3];
                        double GLOref_P = 0;
                        double GLOref_D = 0;

                        //北斗计算
                        double[] A7 = new double[3];
                        double[] A7_P = new double[3];
                        double[] A7ref_D = new double[3];
                        double GPSref_P1 = 0;
                        double GPSref_D1 = 0;

                        //以下计算相对于跟踪星和参考星的改正值
                        SpatialPosition DataTu_X0 = tmpposA;
                        // The reference satellite's modelled single difference and partial
                        // derivatives are computed only if it is observed in this epoch; otherwise
                        // refGPSok stays false and every GPS satellite of the epoch is skipped.
                        if (DataTu.prnForSolve.Contains(refNo))
                        {
                            DataTu.GetPhaseModSdf(str, refNo, this.basePosition, DataTu_X0, out A5ref_D, out GPSref_D);

                            // Fixed constants are passed in the same argument positions where the
                            // GLONASS branch passes the speed of light divided by its channel
                            // frequencies.
                            double del1_P = 0.19029367279836487;
                            double del2_P = 0.24421021342456825;

                            double mapcoeff1 = ComputeHeightCorrection(1, 0, del1_P, del2_P, DataTu.AEle[refNo], DataTu.BEle[refNo]);
                            GPSref_D -= mapcoeff1;//对观测值进行对流层误差改正
                            refGPSok = true;
                        }
                       
					    //GLONASS数据处理
                        if (DataTu.prnForSolve.Contains(refGloNo))
                        {
                            // GLONASS frequencies depend on the satellite's channel, so these
                            // values are computed per satellite from DataTu.channel instead of
                            // being constants.
                            double fre_L1 = GPSData.Constant.GetGloL1Fre((int)DataTu.channel[refGloNo]);
                            double fre_L2 = GPSData.Constant.GetGloL2Fre((int)DataTu.channel[refGloNo]);

                            DataTu.GetPhaseModSdf(sxx2, refGloNo, this.basePosition, DataTu_X0, out A6ref_D, out GLOref_D);
                            // 299792458.0 is the speed of light in m/s, so dividing it by a
                            // frequency in Hz gives a length in metres.
                            double del1 = 299792458.0 / fre_L1;
                            double del2 = 299792458.0 / fre_L2;
                            double mapparam = ComputeHeightCorrection(1, 0, del1, del2, DataTu.AEle[refGloNo], DataTu.BEle[refGloNo]);

                            GLOref_D -= mapparam; //对观测值进行对流层映射函数改正
                            refGLOok = true;
                        }

					    //北斗部分数据处理
                        if (DataTu.prnForSolve.Contains(refCmpNo))
                        {
                            DataTu.GetPhaseModSdf(sxx3, refCmpNo, this.basePosition, DataTu_X0, out A7ref_D, out GPSref_D1);

                            // BeiDou uses its own pair of fixed constants in the same argument
                            // positions as the GPS pair.
                            double del1_P = 0.19203948631027648;
                            double del2_P = 0.2483493695843067;

                            double mapcoeff1 = ComputeHeightCorrection(1, 0, del1_P, del2_P, DataTu.AEle[refCmpNo], DataTu.BEle[refCmpNo]);
                            GPSref_D1 -= mapcoeff1;//对观测值进行对流层误差改正
                            refCMPok = true;
                        }

                        // Each row holds one satellite of this epoch; rows that get zero weight,
                        // or whose satellite falls outside the three PRN ranges, have no design or
                        // observation entries written.
                        Matrix Q_k = new Matrix(ForeEM_num, num_xyz);
                        Matrix L_data = new Matrix(ForeEM_num, 1);

                        Matrix P_Matrix = new Matrix(ForeEM_num, ForeEM_num);
                       

                        int i2 = 0;
                        while (i2 < ForeEM_num)
                        {
                            //　以下操作是对GPS卫星进行数据操作
                            int p = gpglPrnList[i2];
                            // The system is chosen by PRN range: below 35 GPS, 36 to 66 GLONASS,
                            // above 67 BeiDou. PRNs 35 and 67 themselves match no branch.
                            if (p < 35 && refGPSok == true)
                            {
                                DataTu.GetPhaseModSdf(str, p, basePosition, tmpposA, out A5_P, out GPSref_P);

                                double del1_P = 0.19029367279836487;
                                double del2_P = 0.24421021342456825;

                                double mapcoeff0 = ComputeHeightCorrection(1, 0, del1_P, del2_P, DataTu.AEle[p], DataTu.BEle[p]);
                                GPSref_P -= mapcoeff0;//对观测值进行对流层误差改正
                                //　以下操作是寻找站坐标的偏导数

                                A5[0] = A5_P[0] - A5ref_D[0];
                                A5[1] = A5_P[1] - A5ref_D[1];
                                A5[2] = A5_P[2] - A5ref_D[2];

                                // Observed-minus-computed double difference of the CM values: the
                                // satellite's single-difference residual minus the reference
                                // satellite's. The design row A5 is the difference of their
                                // partial derivatives.
                                double PR_value = DataTu.CM[p] - GPSref_P - (DataTu.CM[refNo] - GPSref_D);
                                //　以下操作是计算本次中误差、单位权方差等值
                                double YYLimitPart = PR_value / num0_sd_st;

                                double SiPParam = Staticline.SolveConfig.GrossErrorTolerance;

                                // The weight comes from CalPxishu_Yang applied to the residual
                                // scaled by num0_sd_st, with 3 and GrossErrorTolerance as further
                                // arguments; a weight of zero removes the observation from this
                                // pass.
                                P_Matrix[i2, i2] = 1 * Constant.CalPxishu_Yang(YYLimitPart, 3, SiPParam);

                                // Zero-weight rows are counted in num_MEcount and are left out of
                                // numDta, so the redundancy used below covers weighted
                                // observations only.
                                if (P_Matrix[i2, i2] == 0)
                                {
                                    num_MEcount = num_MEcount + 1;
                                }
                                else
                                {
                                    num1_ME = num1_ME + (PR_value) * (PR_value);
                                    num1_MX = num1_MX + (PR_value) * P_Matrix[i2, i2] * (PR_value);
                                    Q_k[i2, 0] = A5[0];
                                    Q_k[i2, 1] = A5[1];
                                    Q_k[i2, 2] = A5[2];

                                    L_data[i2, 0] = PR_value;
                                    numDta = numDta + 1;
                                }

                            }

                            else if ((p > 35 && p < 67) && refGLOok == true)
                            {
                                double fre_L1_Glo = GPSData.Constant.GetGloL1Fre((int)DataTu.channel[p]);
                                double fre_L2_Glo = GPSData.Constant.GetGloL2Fre((int)DataTu.channel[p]);

                                DataTu.GetPhaseModSdf(sxx2, p, basePosition, tmpposA, out A6_P, out GLOref_P);
                                double del1_Glo = 299792458.0 / fre_L1_Glo;
                                double del2_Glo = 299792458.0 / fre_L2_Glo;

                                double mapcoeff0_Glo = ComputeHeightCorrection(1, 0, del1_Glo, del2_Glo, DataTu.AEle[p], DataTu.BEle[p]);
                                GLOref_P -= mapcoeff0_Glo;//对观测值进行对流层误差改正

                                A6[0] = A6_P[0] - A6ref_D[0];
                                A6[1] = A6_P[1] - A6ref_D[1];
                                A6[2] = A6_P[2] - A6ref_D[2];

                                // Same double-difference form as for GPS, with the GLONASS
                                // reference satellite and the channel-dependent values passed to
                                // the correction.
                                double PR_value = DataTu.CM[p] - GLOref_P - (DataTu.CM[refGloNo] - GLOref_D);
                                double YYLimitPart = PR_value / num0_sd_st;

                                double SiPParam = Staticline.SolveConfig.GrossErrorTolerance;

                                P_Matrix[i2, i2] = 1 * Constant.CalPxishu_Yang(YYLimitPart, 3, SiPParam);

                                if (P_Matrix[i2, i2] == 0)
                                {
                                    num_MEcount = num_MEcount + 1;
                                }
                                else
                                {
                                    num1_ME = num1_ME + (PR_value) * (PR_value);
                                    num1_MX = num1_MX + (PR_value) * P_Matrix[i2, i2] * (PR_value);
                                    Q_k[i2, 0] = A6[0];
                                    Q_k[i2, 1] = A6[1];
                                    Q_k[i2, 2] = A6[2];

                                    L_data[i2, 0] = PR_value;
                                    numDta = numDta + 1;
                                }

                            }
                            else if (p > 67 && refCMPok == true)
                            {
                                //　以下操作是对北斗卫星进行数据操作
                                
                                DataTu.GetPhaseModSdf(sxx3, p, basePosition, tmpposA, out A7_P, out GPSref_P1);

                                double del1_P1 = 0.19203948631027648;
                                double del2_P1 = 0.2483493695843067;

                                double mapcoeff01 = ComputeHeightCorrection(1, 0, del1_P1, del2_P1, DataTu.AEle[p], DataTu.BEle[p]);
                                GPSref_P1 -= mapcoeff01;//对观测值进行对流层误差改正
                                //　以下操作是寻找站坐标的偏导数

                                A7[0] = A7_P[0] - A7ref_D[0];
                                A7[1] = A7_P[1] - A7ref_D[1];
                                A7[2] = A7_P[2] - A7ref_D[2];

                                // Same double-difference form, differenced against the BeiDou
                                // reference satellite.
                                double PR_value = DataTu.CM[p] - GPSref_P1 - (DataTu.CM[refCmpNo] - GPSref_D1);
                                //　以下操作是计算本次中误差、单位权方差等值
                                double YYLimitPart = PR_value / num0_sd_st;

                                double SiPParam = Staticline.SolveConfig.GrossErrorTolerance;

                                P_Matrix[i2, i2] = 1 * Constant.CalPxishu_Yang(YYLimitPart, 3, SiPParam);

                                if (P_Matrix[i2, i2] == 0)
                                {
                                    num_MEcount = num_MEcount + 1;
                                }
                                else
                                {
                                    num1_ME = num1_ME + (PR_value) * (PR_value);
                                    num1_MX = num1_MX + (PR_value) * P_Matrix[i2, i2] * (PR_value);
                                    Q_k[i2, 0] = A7[0];
                                    Q_k[i2, 1] = A7[1];
                                    Q_k[i2, 2] = A7[2];

                                    L_data[i2, 0] = PR_value;
                                    numDta = numDta + 1;
                                }
                            }
                            i2++;
                        }

                        //　以下累加本历元的法方程
                        DDM_xyz = DDM_xyz + (Q_k.Transpose() * P_Matrix) * Q_k;

                        // Together with the line above this accumulates the weighted normal
                        // equations; val_L keeps the unweighted right-hand side for the plain RMS
                        // computed after the solve.
                        my_ME = my_ME + (Q_k.Transpose() * P_Matrix) * L_data;

                        val_L = val_L + Q_k.Transpose() * L_data;
                    }


                }

                //　以下是求总的方程组的解部分
                Matrix C_M_Matrix = new Matrix();
                try
                {
                    // An exception while inverting the normal matrix, or in the steps after it,
                    // makes the whole DGPS step fail and leaves the constraint fields null.
                    Matrix d1 = DDM_xyz.InvertGaussJordan();
                    C_M_Matrix = d1 * my_ME;
                    tmpposA.x = tmpposA.x + C_M_Matrix[0, 0];
                    tmpposA.y = tmpposA.y + C_M_Matrix[1, 0];
                    tmpposA.z = tmpposA.z + C_M_Matrix[2, 0];
                    // num2_x is the length of the coordinate correction; the iteration stops once
                    // it drops below 0.001 in the coordinate units.
                    double num2_x = System.Math.Sqrt(C_M_Matrix[0, 0] * C_M_Matrix[0, 0] + C_M_Matrix[1, 0] * C_M_Matrix[1, 0] + C_M_Matrix[2, 0] * C_M_Matrix[2, 0]);

                    // Weighted residual sum of squares from the identity v'Pv = l'Pl minus
                    // (A'Pl)'dx, divided by the redundancy numDta - 3 for three unknowns, giving
                    // the unit-weight standard deviation.
                    num1_MX = num1_MX - (my_ME.Transpose() * C_M_Matrix)[0, 0];
                    num1_MX = System.Math.Sqrt(num1_MX / (numDta - 3));

                    // Covariance of the coordinates as the inverse normal matrix times the squared
                    // unit-weight standard deviation; it is recomputed on every pass, so the last
                    // pass's value is kept.
                    tp_Var = d1 * num1_MX * num1_MX;
                    num1_ME = num1_ME - (val_L.Transpose() * C_M_Matrix)[0, 0];
                    num1_ME = System.Math.Sqrt(num1_ME / numDta);
                    // The unweighted RMS becomes the scale for the next pass's residual weighting,
                    // so observations are judged against the current fit rather than the initial
                    // 35.
                    num0_sd_st = num1_ME;
                    if (num2_x < 0.001)
                    {
                        break;
                    }
                }
                catch (Exception)
                {

                    return false;
                }




            }

            //判断近似单位权中误差是否在合理范围内，如果不在合理范围内，则不输出结果
            double num_12 = Staticline.SolveConfig.PsStd * 2;
            // The posterior unit-weight variance is compared with (2·PsStd)². Example: PsStd 0.5
            // gives 1; sigma 2 gives a ratio of 4 and passes, sigma 4 gives 16 and fails.
            double Verify_PriorVar = (num1_MX * num1_MX) / (num_12 * num_12);
            if (Verify_PriorVar > 10)
            {
                // Above a ratio of 10 no constraint is produced, and SolveOnce then aborts the
                // whole attempt.
                return false;
            }
            else
            {
                // Clone keeps the constraint and the rover start position as separate objects, so
                // later changes to one do not affect the other.
                this.ConstraintPosition = tmpposA.Clone();
                this.ConstraintCovariance = new Matrix(tp_Var);
                this.RoverPosition = tmpposA.Clone();
                // The covariance is divided by the variance ratio. Example: a ratio of 4 shrinks
                // every element to a quarter; a ratio below 1 enlarges it.
                this.ConstraintCovariance *= (1 / Verify_PriorVar); //按验后方差因子缩放方差阵

                return true;
            }

        }
        #endregion
    }
}
