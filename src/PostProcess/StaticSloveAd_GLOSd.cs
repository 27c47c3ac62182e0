/*
 * Computes a static baseline between a reference and a moving station: it pairs both stations'
 * epochs into single-difference observations, runs a staged float and ambiguity-fixed solution,
 * and writes the resulting moving-station coordinate back to that station. SolveStaticLine is the
 * entry point. It sets shared static ephemeris and atmosphere state, calls GetComData once to fill
 * the observations and their L1/L2 copies, and then calls SolveOnce. While the result is not
 * eligible, it retries with the satellites that have the largest residuals excluded. Each
 * SolveOnce pass resets movStation and calls RestoreObsValues before its steps. In quick mode it
 * also runs DGPSPos, which estimates a constrained coordinate with a covariance from the
 * single-difference data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GPSData;
using Algorithm;
using TropAndIon;
using Position;
using HQC;

namespace PostProcess
{
    /// <summary>
    /// 静态解算
    /// </summary>
    public partial class StaticSloveAd_GLOSd
    {
        #region 静态解算变量

        /// <summary>
        /// The baseline being solved. It supplies both observation files, the solve configuration
        /// and the result manager, and every step reads from or writes to it.
        /// </summary>
        public StaticLine Staticline;
        public bool isOutPutMsgOrStep = true;
        /// <summary>
        /// Chosen by SelectSolveMode at the start of each SolveStaticLine call. Lc mode runs an Lw
        /// stage before the Lc stage, which is why it has 9 progress steps instead of 7.
        /// </summary>
        StaticSloveMode solveMode; //解算模式

        SpatialPosition basePosition = new SpatialPosition(); //参考站坐标
        /// <summary>
        /// Serves as both the starting coordinate and the output. SolveOnce resets it from the
        /// station at the start of every pass, DGPSPos may overwrite it, and SolveStaticLine stores
        /// it back to the station at the end.
        /// </summary>
        SpatialPosition movStation = new SpatialPosition(); //移动站坐标

        /// <summary>
        /// Holds one entry per synchronized reference/moving epoch pair kept by GetComData. The
        /// StartIndex and EndIndex of solvePeriods are positions in this list.
        /// </summary>
        List<GPSData.SdObsData> observations = new List<GPSData.SdObsData>(); //单差观测数据
        /// <summary>
        /// Filled by SplitSolvePeriod. Each period carries one reference satellite per system, and
        /// DGPSPos treats -1 as no reference satellite for that system.
        /// </summary>
        List<StaticSolvePeriod> solvePeriods = new List<StaticSolvePeriod>(); //静态解算时间段
        List<AmbiguityParm> ambiguityParams = new List<AmbiguityParm>(); //全局整周模糊度 
        List<SdAmParm> Ambiguities = new List<SdAmParm>();
        List<SdAmParm> clonedParams = new List<SdAmParm>();

        /// <summary>
        /// Copied from isQuickMode. It enables DGPSPos in SolveOnce and is passed to every
        /// iSolveAmbiguity call.
        /// </summary>
        bool hasConstraint = false;
        /// <summary>
        /// Set together with constraintWeight only when DGPSPos succeeds. Both are null after a
        /// failed or skipped DGPSPos call.
        /// </summary>
        SpatialPosition constraintPosition = null; //DGPS 求得的移动站坐标
        Algorithm.Matrix constraintWeight = null; //DGPS 坐标方差阵

        int solveStepCount = 0; //进度条总步数
        /// <summary>
        /// Copies of each epoch's L1 array (allCI) and L2 array (l2Backup), taken once in
        /// GetComData. They are index-aligned with observations.
        /// </summary>
        List<double[]> allCI = new List<double[]>();
        List<double[]> l2Backup = new List<double[]>();

        /// <summary>
        /// PRNs excluded by the residual-driven retries in SolveStaticLine. It is cleared when a
        /// new solve starts and again before the final all-satellite retry.
        /// </summary>
        List<int> excludedPrns = new List<int>();

        #endregion
        #region 静态解算接口程序

        /// <summary>
        /// 传入基线
        /// </summary>
        /// <param name="staticline"></param>
        public StaticSloveAd_GLOSd(StaticLine staticline)
        {
            // Only stores the baseline. No data is read until SolveStaticLine runs.
            this.Staticline = staticline;
        }



        /// <summary>
        /// 静态精确解算
        /// </summary>
        /// <param name="isQuickMode"></param>
        /// <param name="AObsList"></param>
        /// <param name="BObsList"></param>
        public void SolveStaticLine(bool isQuickMode, List<GPSData.EpochObserv> AObsList, List<GPSData.EpochObserv> BObsList)
        {
            OutPutMessage(Properties.Resources.YSp4s5MYn8() + ":" + Staticline.LineName, ProInfoType.Content);
            // Quick mode is what switches on the DGPS coordinate constraint inside every SolveOnce
            // pass.
            hasConstraint = isQuickMode;

            // Cleared so exclusions from an earlier call on this instance do not carry into this
            // solve.
            excludedPrns.Clear();


            // Any early return below leaves IsSolveCorrect false. It is set true only after the
            // retry logic completes.
            Staticline.SolveResultManage.IsSolveCorrect = false; //重置解算成功与否
            this.SelectSolveMode();
            //进度条显示用数据
            solveStepCount = 7;
            if (this.solveMode == StaticSloveMode.Lc)
            {
                solveStepCount = 9;
            }
            OutPutSolveStep(0, solveStepCount, Properties.Resources.YSp4s5MYn8());


            // Both calls write static state of GPSData, IonDelay and TropDelay, which every solver
            // instance shares. They are therefore set for this baseline before any epoch is read.
            this.SetTrueBrodEphData(); //设置了有效的广播星历
            this.SetTrueIonAndTropParms(); //设置高度角、对流层改正、电离层改正参数


            basePosition = new SpatialPosition(Staticline.RefObsfile.ObsStation.WGSSpatialPosition);
            movStation = new SpatialPosition(Staticline.MovObsfile.ObsStation.WGSSpatialPosition);
            // A reference coordinate more than 120 m from the file header's approximate position
            // only raises an alarm, and the solve continues.
            if (SpatialPosition.Distance(basePosition, Staticline.RefObsfile.OFileHeader.ApproxPos) > 120.0)
            {
                OutPutMessage(Staticline.RefObsfile.ObsStationName + ":" + Properties.Resources.snKnwOC2lj(), ProInfoType.Alarm);
            }

            // GetComData fails when reading throws or when fewer than MinSloveEpoch epoch pairs
            // are kept. The whole solve then stops with IsSolveCorrect still false.
            if (this.GetComData(AObsList, BObsList) == false)
            {
                OutPutMessage(Properties.Resources.HH44Mhpakh() + Properties.Resources.ONbHu8iU3R(), ProInfoType.Error);
                return;
            }
            // Receives the check message of the most recent successful SolveOnce, which is
            // reported at the end.
            string resMess = "";



            //初次解


            if (this.SolveOnce(out resMess) == false)
            {
                return;//如果初次解算失败则解算失败
            }
            //如果初解不合格，则屏蔽残差较大的卫星后重新解算
            int hasIndex = 0;
            //如果自动处理功能开启
            if (Staticline.SolveConfig.AutoProcessMode == 1)
            {
                // Runs at most four residual-driven retries, stopping early once the last result
                // is eligible.
                while (Staticline.SolveResultManage.IsEligible == false && hasIndex < 4)
                {
                    hasIndex++;
                    // Residuals come from whichever result was stored last, float or fixed. Any
                    // other result type leaves resList null, and the loop then stops.
                    StaticSloveBaseResult res = Staticline.SolveResultManage.GetLastResult();
                    //各个卫星残差修正
                    ResidualList resList = null;
                    if (res is StaticSloveFloatResult)
                    {
                        resList = (res as StaticSloveFloatResult).Reslist;
                    }
                    else if (res is StaticSloveFixedResult)
                    {
                        resList = (res as StaticSloveFixedResult).Reslist;
                    }
                    // Retries only when at least 6 satellites have residuals. With fewer,
                    // excluding more satellites is not attempted.
                    if (resList != null && resList.ResDatas.Count >= 6)
                    {

                        //选择残差最大的两颗卫星并记录
                        //超过8颗星的情况下，屏蔽2个，否则屏蔽最大的一个
                        double maxResRms = 0, miniResRms = 0;
                        int maxIndex = 0, miniIndex = 0;
                        // Tracks the largest and second-largest ComResRms among satellites not yet
                        // excluded. Example with rms {3: 0.02, 7: 0.05, 12: 0.03}: after PRN 3,
                        // the max is 3. At PRN 7, 3 moves to second and 7 becomes max. At PRN 12,
                        // 0.03 > 0.02, so 12 becomes second. Result: max 7, second 12.
                        foreach (var PRN in resList.ResDatas.Keys)
                        {
                            if (excludedPrns.Contains(PRN))
                            {
                                continue;
                            }
                            if (resList.ResDatas[PRN].ComResRms > maxResRms)
                            {
                                miniIndex = maxIndex;
                                miniResRms = maxResRms;
                                maxResRms = resList.ResDatas[PRN].ComResRms;
                                maxIndex = PRN;
                            }
                            else if (resList.ResDatas[PRN].ComResRms > miniResRms)
                            {
                                miniResRms = resList.ResDatas[PRN].ComResRms;
                                miniIndex = PRN;
                            }
                        }
                        // The count includes satellites already excluded. With 9 or more residual
                        // entries, both worst satellites are excluded; with 6 to 8, only the worst
                        // one is.
                        if (resList.ResDatas.Count > 8)
                        {
                            if (!excludedPrns.Contains(maxIndex))
                            {
                                excludedPrns.Add(maxIndex);
                            }
                            if (!excludedPrns.Contains(miniIndex))
                            {
                                excludedPrns.Add(miniIndex);
                            }

                        }
                        else
                        {
                            if (!excludedPrns.Contains(maxIndex))
                            {
                                excludedPrns.Add(maxIndex);
                            }
                        }
                    }
                    else
                    {
                        break;
                    }

                    // A failed retry aborts the whole solve rather than falling back to the
                    // previous result.
                    if (this.SolveOnce(out resMess) == false)
                    {
                        return;//如果初次解算失败则解算失败
                    }


                }
                // If the retries never reach eligibility, all exclusions are dropped and one more
                // pass uses every satellite. That final result is the one kept.
                if (!Staticline.SolveResultManage.IsEligible)
                {
                    if (excludedPrns.Count > 0)
                    {
                        excludedPrns.Clear();
                        if (this.SolveOnce(out resMess) == false)
                        {
                            return;//如果初次解算失败则解算失败
                        }
                    }
                }
            }






            // Only the message level depends on eligibility. An ineligible result is still marked
            // solved below.
            if (Staticline.SolveResultManage.IsEligible == true) //如果残差修正后,符合标准
            {
                OutPutMessage(resMess, ProInfoType.Content);
            }
            else
            {
                OutPutMessage(resMess, ProInfoType.Alarm);
            }

            Staticline.SolveResultManage.IsSolveCorrect = true; //设置已经解算
            // Stores movStation as a baseline-derived position for the moving station. The
            // returned index becomes the station's current position index.
            int posIndex = Staticline.MovObsfile.ObsStation.UpdateOneStationPosition(StationPosSourceType.BaseLine,
                Staticline.LineName, movStation);
            Staticline.MovObsfile.ObsStation.PosIndex = posIndex;
            Staticline.MovObsfile.ObsStation.Status = -1;
        }


        /// <summary>
        /// 解算1次
        /// </summary>
        /// <returns></returns>
        public bool SolveOnce(out string strCheckMsg)
        {
            // Previous results are cleared so that the result manager holds only this pass's float
            // and fixed results.
            Staticline.SolveResultManage.StaticResultList.Clear(); //清除粗网络平差解算结果
            strCheckMsg = "";

            // Resetting the start coordinate keeps an earlier pass's DGPS or adjustment from
            // seeding this one.
            movStation = new SpatialPosition(Staticline.MovObsfile.ObsStation.WGSSpatialPosition);
            RestoreObsValues();

            #region 解算操作

            //2. 解算时间段和相应的参考星和配置

            OutPutSolveStep(1, solveStepCount, Properties.Resources.e5m4eRyC4g());
            // Each failing step reports its own error and returns false, so SolveStaticLine
            // aborts.
            if (this.SplitSolvePeriod() == false)
            {
                OutPutMessage(
                    Properties.Resources.HH44Mhpakh() + Properties.Resources.VNs4hHXwSu(), ProInfoType.Error);
                return false;
            }

            //*.选择共有卫星，选择参考卫星，搜索发生整周跳变的观测值，组成相应的单差观测值
            OutPutSolveStep(2, solveStepCount, Properties.Resources.Ah7464xxDQ());
            if (this.SelectRefSateAndPreProcess() == false)
            {
                OutPutMessage(
                    Properties.Resources.HH44Mhpakh() + Properties.Resources.Ah7464xxDQ(), ProInfoType.Error);
                return false;
            }


            // DGPSPos reads the reference satellites of solvePeriods, so it must follow
            // SelectRefSateAndPreProcess.
            if (hasConstraint == true)
            {
                if (DGPSPos() == false)
                {
                    OutPutMessage(
                        Properties.Resources.HH44Mhpakh(), ProInfoType.Error);
                    return false;
                }

            }
            //3. 求出初值，进行自适应处理和初步求得浮点解，
            OutPutSolveStep(3, solveStepCount, Properties.Resources.vhVRxOWpBk() + Properties.Resources.VvbneePodZ());
            if (this.iTripSolve() == false)
            {
                OutPutMessage(
                          Properties.Resources.HH44Mhpakh() + Properties.Resources.VvbneePodZ(), ProInfoType.Error);
                return false;
            }

            //4. 修复模糊度整周数
            OutPutSolveStep(4, solveStepCount, Properties.Resources.TAeHVf0bFS());
            // When the second UsedSystem entry is set, the GLO slip and single-difference
            // ambiguity routines run before the general iFixSlips.
            if (Staticline.SolveConfig.UsedSystem[1] == 1)
            {
                iFixGLOSlips();
                iFixGLOSdAm();
            }
            iFixSlips(); //先修复模糊度整周数

            // In Lc mode, the sequence is: Lw float, Lw ambiguity search, and Lw fixed solution.
            // The Lc float and fixed stages follow only if the Lw ratio is good enough.
            if (this.solveMode == StaticSloveMode.Lc)
            {
                //5. 看情况计算L1固定基线, 浮点解
                OutPutSolveStep(5, solveStepCount, Properties.Resources.vhVRxOWpBk() + StaticSloveMode.Lw.ToString() + Properties.Resources.iv0RRKxoNQ());
                if (this.iFloatSolve(StaticSloveMode.Lw) == false)
                {
                    OutPutMessage(
                          Properties.Resources.HH44Mhpakh() + StaticSloveMode.Lw.ToString() + Properties.Resources.iv0RRKxoNQ(), ProInfoType.Error);
                    return false;
                }


                //6. 再计算L1修复
                OutPutSolveStep(6, solveStepCount, Properties.Resources.vhVRxOWpBk() + StaticSloveMode.Lw.ToString() + Properties.Resources.g9FRlrwDI7());

                StaticSloveFixedResult fixResult1;
                if (this.iSolveAmbiguity(hasConstraint, StaticSloveMode.Lw, out fixResult1) == false)
                {
                    OutPutMessage(
                          Properties.Resources.HH44Mhpakh() + StaticSloveMode.Lw.ToString() + Properties.Resources.NuhHwWN6Dc(), ProInfoType.Error);
                    return false;
                }

                if (this.iFixSolve(StaticSloveMode.Lw, ref fixResult1) == false)
                {
                    OutPutMessage(
                          Properties.Resources.HH44Mhpakh() + StaticSloveMode.Lw.ToString() + Properties.Resources.g9FRlrwDI7(), ProInfoType.Error);
                    return false;
                }
                // CloneSourceParams runs after the Lw fixed solution and before any Lc stage.
                CloneSourceParams();
                //7. 判断L1固定结果是否需要进行无电离层组合固定解
                if (fixResult1.Ratio > Staticline.SolveConfig.MinRatio)
                {
                    
                    //07. 看情况计算无电离层组合修复
                    OutPutSolveStep(7, solveStepCount, Properties.Resources.vhVRxOWpBk() + StaticSloveMode.Lc.ToString() + Properties.Resources.iv0RRKxoNQ());

                    // Reached only when the Lw ratio is strictly above MinRatio. A ratio equal to
                    // MinRatio skips the Lc stages, so the Lw fixed solution is the last one
                    // computed.
                    if (this.iFloatSolve(StaticSloveMode.Lc) == false)
                    {
                        OutPutMessage(
                              Properties.Resources.HH44Mhpakh() + StaticSloveMode.Lc.ToString() + Properties.Resources.iv0RRKxoNQ(), ProInfoType.Error);
                        return false;
                    }

                    OutPutSolveStep(8, solveStepCount, Properties.Resources.vhVRxOWpBk() + StaticSloveMode.Lc.ToString() + Properties.Resources.g9FRlrwDI7());
                    StaticSloveFixedResult fixResult2;
                    if (this.iSolveAmbiguity(hasConstraint, StaticSloveMode.Lc, out fixResult2) == false)
                    {
                        OutPutMessage(
                              Properties.Resources.HH44Mhpakh() + StaticSloveMode.Lc.ToString() + Properties.Resources.NuhHwWN6Dc(), ProInfoType.Error);
                        return false;
                    }
                    if (this.iFixSolve(StaticSloveMode.Lc, ref fixResult2) == false)
                    {
                        OutPutMessage(
                              Properties.Resources.HH44Mhpakh() + StaticSloveMode.Lc.ToString() + Properties.Resources.g9FRlrwDI7(), ProInfoType.Error);
                        return false;
                    }
                }
                //8 解算结束
                OutPutSolveStep(solveStepCount, solveStepCount, Properties.Resources.QCv4wWCf5u());
            }
            else
            {
                //5/7. 看情况计算非差模糊度浮点解
                OutPutSolveStep(5, solveStepCount, Properties.Resources.vhVRxOWpBk() + this.solveMode.ToString() + Properties.Resources.iv0RRKxoNQ());
                // Non-Lc modes run a single float stage followed by an optional fixed stage in the
                // same mode.
                if (this.iFloatSolve(this.solveMode) == false)
                {
                    OutPutMessage(
                          Properties.Resources.HH44Mhpakh() + this.solveMode.ToString() + Properties.Resources.iv0RRKxoNQ(), ProInfoType.Error);
                    return false;
                }

                //6/8. 看情况计算非差模糊度固定解
                OutPutSolveStep(6, solveStepCount, Properties.Resources.vhVRxOWpBk() + this.solveMode.ToString() + Properties.Resources.g9FRlrwDI7());
                // For L1 or L2 on lines at least L1FixedDistance long, ambiguity fixing is skipped
                // and the float solution stands. For example, with a limit of 10000 m, a 12000 m
                // line is solved as float only.
                if ((this.solveMode == StaticSloveMode.L1 || this.solveMode == StaticSloveMode.L2)
                    && (Staticline.LineLength >= Staticline.SolveConfig.L1FixedDistance))
                { }
                else
                {
                    StaticSloveFixedResult fixResult;
                    if (this.iSolveAmbiguity(hasConstraint, this.solveMode, out fixResult) == false)
                    {
                        OutPutMessage(
                              Properties.Resources.HH44Mhpakh() + this.solveMode.ToString() + Properties.Resources.NuhHwWN6Dc(), ProInfoType.Error);
                        return false;
                    }


                    if (this.iFixSolve(this.solveMode, ref fixResult) == false)
                    {
                        OutPutMessage(
                              Properties.Resources.HH44Mhpakh() + this.solveMode.ToString() + Properties.Resources.g9FRlrwDI7(), ProInfoType.Error);
                        return false;
                    }
                }




                //7. 解算结束
                OutPutSolveStep(solveStepCount, solveStepCount, Properties.Resources.QCv4wWCf5u());
            }
            #endregion

            #region  检验解算结果是否符合标准

            // The check only fills strCheckMsg here. SolveOnce still returns true, and
            // SolveStaticLine uses SolveResultManage.IsEligible to decide on retries.
            Staticline.CheckSolveResult(out strCheckMsg);


            return true;
            #endregion
        }
        #endregion


        /// <summary>
        /// 设置广播星历可以使用【用于一个基准站观测数据改化改正】
        /// </summary>
        public void SetTrueBrodEphData()
        {
            // Either uses the project's combined ephemerides directly, or builds the static lists
            // from the reference file and then adds each moving-file record.
            if (Staticline.ProDoc.ProInfo.IsUseComEph == true)
            {
                GPSData.Satellite.broadcastEphemeris = Staticline.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
                GPSData.GloSatellite.EphemerisLists = Staticline.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris;
                GPSData.CmpSatellite.broadcastEphemeris = Staticline.ProDoc.ProInfo.TotalBrodEphData.CMPEphemeris;
            }
            else
            {
                int i = 0;

                // A new list is built, so adding the moving station's records does not change the
                // reference file's own ephemeris list.
                GPSData.Satellite.broadcastEphemeris = new List<GPSData.NavData>(Staticline.RefObsfile.EphInfo.GPSEphemeris);
                for (i = 0; i < Staticline.MovObsfile.EphInfo.GPSEphemeris.Count; i++)
                {
                    GPSData.Satellite.PutinBroadcastEphemeris(Staticline.MovObsfile.EphInfo.GPSEphemeris[i]);
                }


                GPSData.GloSatellite.EphemerisLists = new List<GLONav>(Staticline.RefObsfile.EphInfo.GLOEphemeris);
                for (i = 0; i < Staticline.MovObsfile.EphInfo.GLOEphemeris.Count; i++)
                {
                    GPSData.GloSatellite.AppendEphemeris(Staticline.MovObsfile.EphInfo.GLOEphemeris[i]);
                }

                GPSData.CmpSatellite.broadcastEphemeris = new List<CMPNav>(Staticline.RefObsfile.EphInfo.CMPEphemeris);
                for (i = 0; i < Staticline.MovObsfile.EphInfo.CMPEphemeris.Count; i++)
                {
                    GPSData.CmpSatellite.PutinBroadcastEphemeris(Staticline.MovObsfile.EphInfo.CMPEphemeris[i]);
                }
            }
        }

        /// <summary>
        /// 设置了高度角、对流层改正、电离层改正参数
        /// </summary>
        public void SetTrueIonAndTropParms()
        {
            // The reference header's ionosphere parameters take priority, then the moving
            // header's. With neither present, the parameters are reset.
            if (Staticline.RefObsfile.OFileHeader.IsHaveIonParameters == true)
            {
                IonDelay.SetIonParameter(Staticline.RefObsfile.OFileHeader.IonoAlpha,
                    Staticline.RefObsfile.OFileHeader.IonoBeta);
            }
            else if (Staticline.MovObsfile.OFileHeader.IsHaveIonParameters == true)
            {
                IonDelay.SetIonParameter(Staticline.MovObsfile.OFileHeader.IonoAlpha,
                    Staticline.MovObsfile.OFileHeader.IonoBeta);
            }
            else
            {
                IonDelay.ReSetIonParameter();
            }


            // Tropospheric parameters always come from the solve configuration, whatever the
            // headers hold.
            TropDelay.SetAtmosphereParameter(Staticline.SolveConfig.Trop_TS, Staticline.SolveConfig.Trop_PS, Staticline.SolveConfig.Trop_HS);
        }

        /// <summary>
        /// 得到单差，以观测文件中观测历元【即从起始历元，不是内插历元】进行解算
        /// </summary>
        /// <param name="AObsList"></param>
        /// <param name="BObsList"></param>
        /// <returns></returns>
        public bool GetComData(List<GPSData.EpochObserv> AObsList, List<GPSData.EpochObserv> BObsList)
        {
            try
            {
                //如果AObsList和BObsList等于null，则执行原始读取过程
                int loadMark = 0; //loadMark=0，从读取的二进制数据中取出，loadMark=1，从传入的值中取出
                // In-memory lists are used only when both are supplied. Otherwise both stations
                // are read from their project files.
                if (AObsList != null && BObsList != null)
                {
                    loadMark = 1;
                }
                // This is the minimum time between kept epochs; paired epochs closer than this to
                // the last kept one are dropped.
                double shortest = this.Staticline.SolveConfig.SloveEpochGap; //解算历元间隔
                FileStream fsRef = null;
                FileStream fsMov = null;
                // Each project file starts with a double interval and an int epoch count, followed
                // by EpochObserv records in order. The intervals are read only to advance the
                // stream.
                BinaryFormatter bf = new BinaryFormatter() { Binder = new ProjectFileBinder() };

                int refEpochNum = 0;
                int movEpochNum = 0;
                if (loadMark == 0)
                {
                    //设置观测数据
                    fsRef = File.Open(Staticline.RefObsfile.FileProjectPath, FileMode.Open);
                    fsMov = File.Open(Staticline.MovObsfile.FileProjectPath, FileMode.Open);


                    double interval = (double)bf.Deserialize(fsRef);
                    refEpochNum = (int)bf.Deserialize(fsRef); //取该测站观测历元数
                    double interval2 = (double)bf.Deserialize(fsMov);
                    movEpochNum = (int)bf.Deserialize(fsMov); //取该测站观测历元数
                }
                else
                {
                    refEpochNum = AObsList.Count;
                    movEpochNum = BObsList.Count;
                }

                GPSData.EpochObserv refEpochObsData = new GPSData.EpochObserv(); //基准站
                GPSData.EpochObserv movEpochObsData = new GPSData.EpochObserv(); //移动站

                int movIndex = 0;
                int refIndex = 0;
                int mark = 0;
                GPSData.GPStime lastDDEpoch = new GPSData.GPStime();
                double sigInter = Staticline.EpochInternal;

                // Merge loop. mark selects which side reads next: 0 for reference, 1 for moving, 2
                // for both. On the first pass only a reference epoch is read, and it is compared
                // with the default moving epoch. The loop ends when either side runs out.
                while (movIndex < movEpochNum && refIndex < refEpochNum)
                {
                    if (mark == 0 || mark == 2)
                    {
                        if (loadMark == 0)
                        {
                            refEpochObsData = (EpochObserv)bf.Deserialize(fsRef);//基准站
                        }
                        else
                        {
                            refEpochObsData = AObsList[refIndex];
                        }
                        refIndex++;
                    }
                    if (mark == 1 || mark == 2)
                    {
                        if (loadMark == 0)
                        {
                            movEpochObsData = (EpochObserv)bf.Deserialize(fsMov);//移动站
                        }
                        else
                        {
                            movEpochObsData = BObsList[movIndex];
                        }
                        movIndex++;
                    }

                    //参考站落后超过十分之一采样间隔时读取下一个参考站历元
                    //移动站落后超过十分之一采样间隔时读取下一个移动站历元
                    //其他情况是同步历元

                    double tempX = refEpochObsData.EpochTime - movEpochObsData.EpochTime;

                    if (tempX <= -1.0 * sigInter / 10)
                    { //参考站元素自动加1
                        mark = 0;
                    }
                    else if (tempX >= sigInter / 10)
                    { //移动站元素自动加1
                        mark = 1;
                    }
                    else
                    {
                        mark = 2;
                        // The paired epoch time is the midpoint of the two seconds rounded to a
                        // whole second, in the reference week. For example, 100.0 and 100.04 give
                        // 100.02, which rounds to 100.
                        GPSData.GPStime tempEpoch = new GPStime(refEpochObsData.EpochTime.Week, Math.Round((refEpochObsData.EpochTime.Second + movEpochObsData.EpochTime.Second) / 2.0));

                        // Decimation. With 1 s data and a gap of 5, kept epochs fall at 100, 105,
                        // 110 and so on.
                        if (tempEpoch - lastDDEpoch >= shortest)
                        {
                            // Each station's raw epoch is turned into undifferenced data using
                            // that station's coordinate and the elevation limit. The two are then
                            // combined into one single-difference epoch.
                            GPSData.UdObsData UDrefObsData = new UdObsData(Staticline.SolveConfig.OrbitType, Staticline.SolveConfig.UsedSystem, Staticline.SolveConfig.TroptypeUsed);
                            GPSData.UdObsData UDmovObsData = new UdObsData(Staticline.SolveConfig.OrbitType, Staticline.SolveConfig.UsedSystem, Staticline.SolveConfig.TroptypeUsed);


                            UDrefObsData.GetFromRaw(refEpochObsData);
                            UDrefObsData.UpdateDetailInfo(basePosition, Staticline.SolveConfig.eleLimit);

                            UDmovObsData.GetFromRaw(movEpochObsData);
                            UDmovObsData.UpdateDetailInfo(movStation, Staticline.SolveConfig.eleLimit);

                            GPSData.SdObsData sdObsData = new SdObsData(Staticline.SolveConfig.TroptypeUsed);
                            sdObsData.GetDataFromUdObsData(UDrefObsData, UDmovObsData);

                            this.observations.Add(sdObsData);

                            lastDDEpoch = tempEpoch.Clone();
                        }
                    }
                }
                if (fsRef != null)
                {
                    fsRef.Close();
                }
                if (fsMov != null)
                {
                    fsMov.Close();
                }


            }
            catch (Exception)
            {
                // Any exception while reading or pairing makes the whole step fail, even if some
                // epochs were already appended.
                return false;
            }

            // Too few paired epochs is treated as a failure, and the L1/L2 copies are not rebuilt.
            if (this.observations.Count < Staticline.SolveConfig.MinSloveEpoch)
            {
                return false;
            }

            else
            {

                allCI.Clear();
                l2Backup.Clear();
                for (int i = 0; i < observations.Count; i++)
                {
                    // Array Clone gives each epoch its own copy of the L1 and L2 values, stored at
                    // the same index as in observations.
                    double[] sdCI = (double[])observations[i].L1.Clone();
                    double[] sdCII = (double[])observations[i].L2.Clone();
                    allCI.Add(sdCI);
                    l2Backup.Add(sdCII);
                }

                return true;
            }
        }


        /// <summary>
        /// DGPS 求移动站坐标及方差阵
        /// </summary>
        /// <returns></returns>
        public bool DGPSPos()
        {
            // Cleared first, so any failure path leaves quick mode with no constraint.
            constraintPosition = null;
            constraintWeight = null;

            double freq2dif4_L1 = 0;
            double freq2dif4_L2 = 0;
            double freq2dif4_CC = 0;

            const double lightSpeed = 2.99792458e+08;
            const double gpsL1Wave = 0.19029367279836487;
            const double gpsL2Wave = 0.24421021342456825;
            const double cmpL1Wave = 0.19203948631027648;
            const double cmpL2Wave = 0.2483493695843067;

            int i, j;
            // Iterations update tempMovStation. movStation is assigned only after the variance
            // test at the end passes.
            SpatialPosition tempMovStation = movStation.Clone();
            Algorithm.Matrix covariance_S = new Algorithm.Matrix(); //改正数方差阵

            int refSate, refSateGlo, refSateCmp;
            refSate = refSateGlo = refSateCmp = -1;

            // Residual scale used to normalize each double difference before weighting. It starts
            // at 35 and is replaced after each iteration by that iteration's residual RMS.
            double ry_S = 35;
            double ryp_S = 0;
            double rPz_S = 0;
            int slect_S = 0;
            int defect_S = 0;//缺陷

            const int dim_S = 3; //为3维方程组

            // Up to 10 least-squares iterations for the 3 coordinate corrections. The loop stops
            // early once the correction length drops below 0.001.
            for (int iter = 0; iter < 10; iter++)
            {
                ryp_S = 0;
                rPz_S = 0;
                slect_S = 0;
                defect_S = 0;

                Algorithm.Matrix matrix_Ga0 = new Algorithm.Matrix(dim_S, dim_S);
                Algorithm.Matrix matrix_Wa0 = new Algorithm.Matrix(dim_S, 1);
                Algorithm.Matrix matrix_Sa0 = new Algorithm.Matrix(dim_S, 1);

                // Normal equations are summed over every epoch that lies in a period with at least
                // one reference satellite.
                for (i = 0; i < observations.Count; i++)
                {
                    GPSData.SdObsData sdData = observations[i];

                    // 如果该历元在时间段列表里面
                    int epoIndex = -1;
                    // Finds the first period whose inclusive StartIndex..EndIndex range holds
                    // epoch i.
                    for (j = 0; j < solvePeriods.Count; j++)
                    {
                        if (i >= solvePeriods[j].StartIndex && i <= solvePeriods[j].EndIndex)
                        {
                            epoIndex = j;
                            break;
                        }
                    }

                    if (epoIndex == -1)
                    {
                        continue;
                    }

                    if (solvePeriods[epoIndex].RefSate == -1
                        && solvePeriods[epoIndex].RefSateGlo == -1
                        && solvePeriods[epoIndex].RefSateCmp == -1)
                    {
                        continue;
                    }

                    //记录该时间段参考星
                    refSate = solvePeriods[epoIndex].RefSate;
                    refSateGlo = solvePeriods[epoIndex].RefSateGlo;
                    refSateCmp = solvePeriods[epoIndex].RefSateCmp;

                    // Non-reference satellites of this epoch. Removing a -1 or an absent PRN
                    // changes nothing.
                    List<int> prnLWList = new List<int>(sdData.prnForSolve);
                    prnLWList.Remove(refSate);
                    prnLWList.Remove(refSateGlo);
                    prnLWList.Remove(refSateCmp);

                    int tempNum = prnLWList.Count;

                    bool isSateGPS = false;
                    bool isSateGlo = false;
                    bool isSateCmp = false;

                    double[] temp_S = new double[3];
                    double tempCm = 0;
                    double[] temp_S1 = new double[3];
                    double tempCm1 = 0;
                    double[] temp_S2 = new double[3];
                    double tempCm2 = 0;
                    double[] tempDiff = new double[3];
                    double tempDiffCm = 0;

                    double dLs = 0;
                    // For each system's reference satellite, this gets the partials (temp_S*) and
                    // the computed value (tempCm*), minus the antenna correction. These are
                    // subtracted from every other satellite of that system.
                    if (sdData.prnForSolve.Contains(refSate))
                    {
                        sdData.GetPhaseModSdf(freq2dif4_L1, refSate, basePosition, tempMovStation, out temp_S, out tempCm);
                        dLs = ComputeAntennaCorrection(1, 0, gpsL1Wave, gpsL2Wave, sdData.AEle[refSate], sdData.BEle[refSate]);
                        tempCm -= dLs; //卫星端
                        isSateGPS = true;
                    }

                    if (sdData.prnForSolve.Contains(refSateGlo))
                    {
                        freq2dif4_L2 = 0;
                        double tmpGloL1Fre = GPSData.Constant.GetGloL1Fre((int)sdData.channel[refSateGlo]);
                        double tmpGloL2Fre = GPSData.Constant.GetGloL2Fre((int)sdData.channel[refSateGlo]);
                        sdData.GetPhaseModSdf(freq2dif4_L2, refSateGlo, basePosition, tempMovStation, out temp_S1, out tempCm1);
                        dLs = ComputeAntennaCorrection(1, 0, lightSpeed / tmpGloL1Fre, lightSpeed / tmpGloL2Fre, sdData.AEle[refSateGlo], sdData.BEle[refSateGlo]);
                        tempCm1 -= dLs; //卫星端
                        isSateGlo = true;
                    }

                    if (sdData.prnForSolve.Contains(refSateCmp))
                    {
                        sdData.GetPhaseModSdf(freq2dif4_CC, refSateCmp, basePosition, tempMovStation, out temp_S2, out tempCm2);
                        dLs = ComputeAntennaCorrection(1, 0, cmpL1Wave, cmpL2Wave, sdData.AEle[refSateCmp], sdData.BEle[refSateCmp]);
                        tempCm2 -= dLs; //卫星端
                        isSateCmp = true;
                    }

                    Algorithm.Matrix tempMatrix_Ga0 = new Algorithm.Matrix(tempNum, dim_S);
                    Algorithm.Matrix tempMatrix_Wa0 = new Algorithm.Matrix(tempNum, 1);
                    Algorithm.Matrix tempMatrix_Sa0 = new Algorithm.Matrix(tempNum, tempNum);
                    // Routes each satellite by PRN: below 35 to GPS, 36 to 66 to GLONASS, above 67
                    // to BeiDou. A satellite is used only if its system's reference was available.
                    // Skipped rows stay zero and add nothing to the normal equations.
                    for (j = 0; j < tempNum; j++)
                    {
                        int tempePrn = prnLWList[j];
                        double[] tempObs;
                        double tempObsCm;
                        if (tempePrn < 35 && isSateGPS == true) //GPS卫星
                        {
                            sdData.GetPhaseModSdf(freq2dif4_L1, tempePrn, basePosition, tempMovStation, out tempObs, out tempObsCm);
                            dLs = ComputeAntennaCorrection(1, 0, gpsL1Wave, gpsL2Wave, sdData.AEle[tempePrn], sdData.BEle[tempePrn]);
                            tempObsCm -= dLs; //卫星端

                            tempDiff[0] = tempObs[0] - temp_S[0];
                            tempDiff[1] = tempObs[1] - temp_S[1];
                            tempDiff[2] = tempObs[2] - temp_S[2];
                            // Double-difference misclosure: the satellite's single-difference
                            // observation minus its computed value, less the same quantity for the
                            // reference satellite.
                            tempDiffCm = (sdData.CM[tempePrn] - tempObsCm - (sdData.CM[refSate] - tempCm)); //第g颗星和参考星的双差的观测值与计算值之差
                        }
                        else if (tempePrn > 35 && tempePrn < 67 && isSateGlo == true) //GLONASS卫星
                        {
                            double tmpGloL1Fre = GPSData.Constant.GetGloL1Fre((int)sdData.channel[tempePrn]);
                            double tmpGloL2Fre = GPSData.Constant.GetGloL2Fre((int)sdData.channel[tempePrn]);

                            sdData.GetPhaseModSdf(freq2dif4_L2, tempePrn, basePosition, tempMovStation, out tempObs, out tempObsCm);
                            dLs = ComputeAntennaCorrection(1, 0, lightSpeed / tmpGloL1Fre, lightSpeed / tmpGloL2Fre, sdData.AEle[tempePrn], sdData.BEle[tempePrn]);
                            tempObsCm -= dLs; //卫星端

                            tempDiff[0] = tempObs[0] - temp_S1[0];
                            tempDiff[1] = tempObs[1] - temp_S1[1];
                            tempDiff[2] = tempObs[2] - temp_S1[2];
                            tempDiffCm = (sdData.CM[tempePrn] - tempObsCm - (sdData.CM[refSateGlo] - tempCm1)); //第g颗星和参考星的双差的观测值与计算值之差
                        }
                        else if (tempePrn > 67 && isSateCmp == true) //北斗卫星
                        {
                            sdData.GetPhaseModSdf(freq2dif4_CC, tempePrn, basePosition, tempMovStation, out tempObs, out tempObsCm);
                            dLs = ComputeAntennaCorrection(1, 0, cmpL1Wave, cmpL2Wave, sdData.AEle[tempePrn], sdData.BEle[tempePrn]);
                            tempObsCm -= dLs; //卫星端

                            tempDiff[0] = tempObs[0] - temp_S2[0];
                            tempDiff[1] = tempObs[1] - temp_S2[1];
                            tempDiff[2] = tempObs[2] - temp_S2[2];
                            tempDiffCm = (sdData.CM[tempePrn] - tempObsCm - (sdData.CM[refSateCmp] - tempCm2)); //第g颗星和参考星的双差的观测值与计算值之差
                        }
                        else
                        {
                            continue;
                        }

                        #region 对观测值进行粗差探测

                        // The misclosure is scaled by the current residual RMS and weighted by
                        // CalPxishu_Yang with constant 3 and GrossErrorTolerance. A zero weight
                        // counts as a defect and leaves that row zero.
                        double tempRes = tempDiffCm / ry_S; //残差归一化处理
                        double staDev = Staticline.SolveConfig.GrossErrorTolerance;
                        tempMatrix_Sa0[j, j] = 1 * GPSData.Constant.CalPxishu_Yang(tempRes, 3, staDev);//进行选权

                        if (tempMatrix_Sa0[j, j] == 0)
                        {
                            defect_S++;
                        }
                        else
                        {
                            ryp_S += tempDiffCm * tempDiffCm;
                            rPz_S += tempDiffCm * tempMatrix_Sa0[j, j] * tempDiffCm;

                            tempMatrix_Ga0[j, 0] = tempDiff[0];
                            tempMatrix_Ga0[j, 1] = tempDiff[1];
                            tempMatrix_Ga0[j, 2] = tempDiff[2];
                            tempMatrix_Wa0[j, 0] = tempDiffCm;
                            slect_S++;
                        }
                        #endregion
                    }

                    // Adds this epoch's GᵀPG and GᵀPw to the normal matrix and right-hand side.
                    // matrix_Sa0 accumulates the unweighted Gᵀw for the residual RMS below.
                    matrix_Ga0 += tempMatrix_Ga0.Transpose() * tempMatrix_Sa0 * tempMatrix_Ga0;
                    matrix_Wa0 += tempMatrix_Ga0.Transpose() * tempMatrix_Sa0 * tempMatrix_Wa0;
                    matrix_Sa0 += tempMatrix_Ga0.Transpose() * tempMatrix_Wa0; //所有历元残差的和

                }

                Algorithm.Matrix delta_X = new Algorithm.Matrix();
                try
                {
                    // An exception from inversion or the update returns false, with both
                    // constraint fields still null.
                    Algorithm.Matrix matrix_N10 = matrix_Ga0.InvertGaussJordan();
                    delta_X = matrix_N10 * matrix_Wa0;

                    //求三维坐标的改正数
                    tempMovStation.x += delta_X[0, 0];
                    tempMovStation.y += delta_X[1, 0];
                    tempMovStation.z += delta_X[2, 0];
                    double delta_xyz = Math.Sqrt(delta_X[0, 0] * delta_X[0, 0] + delta_X[1, 0] * delta_X[1, 0] + delta_X[2, 0] * delta_X[2, 0]);

                    // Unit-weight error: the weighted misclosure sum minus Wᵀ·dX, divided by the
                    // rows used minus 3. For example, 0.08 - 0.02 with 15 rows gives sqrt(0.06/12)
                    // ≈ 0.071.
                    rPz_S -= (matrix_Wa0.Transpose() * delta_X)[0, 0];
                    rPz_S = Math.Sqrt(rPz_S / (slect_S - 3)); //单位权中误差
                    // Coordinate covariance is N⁻¹ scaled by the squared unit-weight error.
                    covariance_S = matrix_N10 * rPz_S * rPz_S; //改正数方差阵 

                    ryp_S -= (matrix_Sa0.Transpose() * delta_X)[0, 0];
                    // Unweighted residual RMS over the rows used. It becomes the normalization
                    // scale for the next iteration's gross-error weights.
                    ryp_S = Math.Sqrt(ryp_S / slect_S); //残差中误差
                    ry_S = ryp_S;
                    if (delta_xyz < 0.001)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // Tests the squared unit-weight error against (2·PsStd)². For example, PsStd 0.01
            // gives ps 0.02, and a σ of 0.05 gives 0.0025/0.0004 = 6.25, which is accepted. Values
            // above 10 reject the DGPS result.
            double ps = Staticline.SolveConfig.PsStd * 2;
            double adjnum = rPz_S * rPz_S / (ps * ps);
            if (adjnum > 10)
            {
                return false;
            }

            constraintPosition = tempMovStation.Clone();
            constraintWeight = new Algorithm.Matrix(covariance_S);

            //以自行求解移动站数据为准
            movStation = tempMovStation.Clone();

            // The stored covariance is scaled by 1/adjnum. With adjnum 6.25, every element is
            // multiplied by 0.16.
            constraintWeight *= 1 / adjnum;
            return true;
        }
    }
}
