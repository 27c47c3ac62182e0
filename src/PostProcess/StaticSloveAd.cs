/*
 * Carries out the static processing of one baseline between a reference station and a moving
 * station, from raw epochs to a stored coordinate for the moving station. SolveStaticLine chooses
 * the solving mode. It then installs ephemerides and atmosphere parameters into static state on
 * the satellite and delay classes, and builds epoch-matched single differences with GetComData.
 * After that it calls SolveOnce, which runs the staged pipeline: session split, reference
 * satellites, optional DGPSPos fix, triple difference, slip repair, then float and fixed
 * solutions. In automatic mode, while the result stays ineligible, it adds the satellites with the
 * largest residual RMS to bad_prn_List and solves again. The stages share sdObsDatas,
 * m_StaPeriodList, bad_prn_List and MovSite_Pos, so GetComData must run before SolveOnce.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Algorithm;
using GPSData;
using Position;
using TropAndIon;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace PostProcess
{
    //进行静态解算的类
    public partial class StaticSloveAd
    {
        //该类处理的静态基线
        public StaticLine Staticline;

        //用于记录是否向界面报错
        public bool isOutPutMsgOrStep;

        //静态解算的模式
        private StaticSloveMode usedsolvemode;

        //基准站的初始坐标
        private SpatialPosition RefSite_Pos;

        //流动站初始坐标
        private SpatialPosition MovSite_Pos;

        //基准站和流动站公共历元组成的单差观测值
        private List<SdObsData> sdObsDatas;

        //解算时段列表
        private List<StaticSolvePeriod> m_StaPeriodList;

        //模糊度参数列表
        private List<AmbiguityParm> AmbParmList;

        //是否为快速模式，快速模式下先进行一次伪距差分定位
        private bool IsQuickMode;
        //伪距差分定位得到的流动站坐标
        private SpatialPosition DgpsPosition;
        //伪距差分定位坐标的协方差阵
        private Matrix DgpsCovariance;

        //解算的总步数
        private int totalSteps;

        //被剔除的卫星号
        private List<int> bad_prn_List;

        //构造函数
        public StaticSloveAd(StaticLine staticline)
        {
            // Each list starts empty, and the quick-mode position and covariance start null, so
            // DgpsPosition stays null unless DGPSPos accepts a solution. The baseline is stored
            // last, and every solving method reads it.
            isOutPutMsgOrStep = true;

            // These are placeholders; SolveStaticLine replaces both with the stations' WGS84
            // positions before any differencing.
            RefSite_Pos = new SpatialPosition();
            MovSite_Pos = new SpatialPosition();
            // GetComData appends single differences here, and DGPSPos finds an epoch's period by
            // its index in this list.
            sdObsDatas = new List<SdObsData>();

            // Periods hold StartIndex/EndIndex ranges into sdObsDatas plus one reference satellite
            // per system, where -1 means that system has none.
            this.m_StaPeriodList = new List<StaticSolvePeriod>();
            AmbParmList = new List<AmbiguityParm>();

            // The quick-mode flag is set again on every SolveStaticLine call.
            IsQuickMode = false;
            DgpsPosition = null;
            DgpsCovariance = null;

            // SolveStaticLine sets this to 7 or 9 once the mode is known, and SolveOnce reports
            // its stages against it.
            totalSteps = 0;

            // Holds residual keys rejected while re-solving automatically; it is cleared at the
            // start of each SolveStaticLine.
            bad_prn_List = new List<int>();

            this.Staticline = staticline;
        }

        /// <summary>
        /// 解算静态基线
        /// </summary>
        /// <param name="isQuickMode">快速模式标识，为真时先进行伪距差分定位</param>
        /// <param name="AObsList"></param>
        /// <param name="BObsList"></param>
        public void SolveStaticLine(bool isQuickMode, List<EpochObserv> AObsList,List<EpochObserv> BObsList)
        {
            // Runs one complete baseline solution and, when every pass succeeds, writes the
            // moving-station coordinate back to the station. The mode must be chosen before the
            // step count is set. Ephemerides and atmosphere parameters must be in place, and both
            // station positions set, before GetComData runs, because it computes detail
            // information against those positions.
            OutPutMessage(Properties.Resources.strStartProcessingBaseline + "  " + this.Staticline.LineName, ProInfoType.Content);
            this.IsQuickMode = isQuickMode;
            // Rejections from a previous call are dropped. The result is marked incorrect until
            // the end is reached, so every early return leaves IsSolveCorrect false.
            this.bad_prn_List.Clear();
            this.Staticline.SolveResultManage.IsSolveCorrect = false;

            //选择基线解算的模式
            SelectSolveMode();

            // Lc adds two stages, wide-lane float and wide-lane fixed, ahead of its own float and
            // fixed stages, giving 9 steps instead of 7.
            this.totalSteps = 7;
            if (this.usedsolvemode == StaticSloveMode.Lc)
                this.totalSteps = 9;

            OutPutSolveStep(0, this.totalSteps, Properties.Resources.strStartProcessingBaseline);

            //设置真实系统使用的星历数据
            SetTrueBrodEphData();

            //根据设置，确定需要的电离层以及对流层参数,根据这些参数建立电离层对象和对流层对象
            SetTrueIonAndTropParms();

            //取得基准站及流动站在WGS84下的初始坐标
            RefSite_Pos = new SpatialPosition(this.Staticline.RefObsfile.ObsStation.WGSSpatialPosition);
            // Both positions must be set here, because GetComData passes them to UpdateDetailInfo
            // for every kept epoch pair.
            MovSite_Pos = new SpatialPosition(this.Staticline.MovObsfile.ObsStation.WGSSpatialPosition);

            //取得基准站及流动站公共单差观测值
            bool issucess = GetComData(AObsList,BObsList);

            // GetComData fails on any exception while reading, or when fewer than MinSloveEpoch
            // pairs are kept.
            if (!issucess)
            {
                OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strFewComEpochData, ProInfoType.Error);
                return;
            }            

            // Holds the check text from the latest SolveOnce. At the end it is reported as content
            // when the result is eligible and as an alarm otherwise.
            string strCheckMsg = "";

            //首先进行一次基线解算
            issucess = SolveOnce(out strCheckMsg);
            // A failed pass has already reported its own error, so the method just returns and
            // stores no position.
            if (!issucess)
                return;

            // Counts re-solving passes; the loop below allows at most four.
            int solvetimes = 0;

            //自动解算模式下进行处理
            if (this.Staticline.SolveConfig.AutoProcessMode == 1)
            {
                // Retries while the latest stored result is ineligible, up to four extra passes.
                // Each pass adds one or two satellites to bad_prn_List before solving again.
                while (this.Staticline.SolveResultManage.IsEligible == false && solvetimes < 4)
                {
                    solvetimes++;

                    //如果解算结果不满足限差要求，剔除残差最大的卫星后重新解算
                    StaticSloveBaseResult lastResult = this.Staticline.SolveResultManage.GetLastResult();
                    // Residuals come from whichever result was stored last, float or fixed. Any
                    // other result type, or a missing one, stops the retry loop.
                    ResidualList res = null;
                    if (lastResult is StaticSloveFloatResult)
                    {
                        res = ((StaticSloveFloatResult)lastResult).Reslist;
                    }
                    else if (lastResult is StaticSloveFixedResult)
                    {
                        res = ((StaticSloveFixedResult)lastResult).Reslist;
                    }

                    if (res != null)
                    {
                        // One scan keeps the largest and second-largest ComResRms among keys not
                        // yet rejected. Example with RMS 3, 5, 4 for keys a, b, c in that order: a
                        // becomes max with 3; b pushes a to second and becomes max with 5; c beats
                        // the second value 3, so second becomes c with 4.
                        double maxres = 0, sndmaxres = 0;
                        int maxindex = 0, maxindex2 = 0;
                        // Keys already in bad_prn_List are skipped, so each pass picks satellites
                        // that were not rejected before.
                        foreach (int key in res.ResDatas.Keys)
                        {
                            // 已剔除的点，跳过
                        	if(this.bad_prn_List.Contains(key)) continue;
                        	
                            if (res.ResDatas[key].ComResRms > maxres)
                            {
                                maxindex2 = maxindex;
                                sndmaxres = maxres;

                                maxres = res.ResDatas[key].ComResRms;
                                maxindex = key;
                            }
                            else if (res.ResDatas[key].ComResRms > sndmaxres)
                            {
                                sndmaxres = res.ResDatas[key].ComResRms;
                                maxindex2 = key;
                            }
                        }

                        // With eight or fewer residual entries only the worst key is added; with
                        // more, the two worst are added. The count covers every residual entry,
                        // including keys rejected in earlier passes.
                        if (res.ResDatas.Count <= 8)
                        {
                            if(!this.bad_prn_List.Contains(maxindex)) this.bad_prn_List.Add(maxindex);

                        }
                        else
                        {
                            // 数据剔除卫星数限定为两颗为好...
                            if (!this.bad_prn_List.Contains(maxindex)) this.bad_prn_List.Add(maxindex);
                            if (!this.bad_prn_List.Contains(maxindex2)) this.bad_prn_List.Add(maxindex2);
                        }

                        // With fewer than four residual entries the loop stops after recording the
                        // rejection, without solving again.
                        if (res.ResDatas.Count < 4) break;

                    }
                    else break;

                    // A pass that fails outright ends the whole method without writing a position.
                    issucess = SolveOnce(out strCheckMsg);
                    if (!issucess)
                        return;
                }
                

                // If rejection never produced an eligible result, all rejections are dropped and
                // one last pass uses every satellite. Its result is the one reported and stored,
                // as an alarm if it stays ineligible.
                if (!this.Staticline.SolveResultManage.IsEligible)
                {
                    this.bad_prn_List.Clear();
                    issucess = SolveOnce(out strCheckMsg);
                    if (!issucess)
                        return;
                }
            }

            if (this.Staticline.SolveResultManage.IsEligible)
                OutPutMessage(strCheckMsg, ProInfoType.Content);
            else
                OutPutMessage(strCheckMsg, ProInfoType.Alarm);

            // This is reached only when every pass returned true, so an ineligible result still
            // counts as solved and its position is still stored.
            this.Staticline.SolveResultManage.IsSolveCorrect = true;
            // Registers MovSite_Pos as a baseline-derived coordinate under the line name and makes
            // the returned entry the station's current position. In quick mode, DGPSPos replaces
            // MovSite_Pos during solving.
            int new_index = this.Staticline.MovObsfile.ObsStation.UpdateOneStationPosition(StationPosSourceType.BaseLine,
                                                        this.Staticline.LineName, this.MovSite_Pos);
            this.Staticline.MovObsfile.ObsStation.PosIndex = new_index;
        }

        /// <summary>
        /// 进行一次基线解算
        /// </summary>
        /// <param name="strCheckMsg"></param>
        public bool SolveOnce(out string strCheckMsg)
        {
            // Runs the staged solve once against the current sdObsDatas and bad_prn_List,
            // returning false with an error message at the first stage that fails. Stored results
            // are cleared first, so SolveResultManage holds only this pass's results, which
            // SolveStaticLine then reads through GetLastResult and IsEligible.
            this.Staticline.SolveResultManage.StaticResultList.Clear();
            strCheckMsg = "";

            bool issucess;

            // Steps 1 to 4 are the same in every mode; the later step numbers depend on the branch
            // taken below.
            OutPutSolveStep(1, totalSteps, Properties.Resources.strStartSpllitSolvePeriod);
            //为数据分时段
            issucess = SplitSolvePeriod();

            if (!issucess)
            {
                OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strSplitSessionFailed, ProInfoType.Error);
                return false;
            }


            OutPutSolveStep(2, totalSteps, Properties.Resources.strSelectingReferenceSatellite);

            //选参考星及进行基线不同系统调整
            issucess = SelectRefSateAndPreProcess();
            if (!issucess)
            {
                OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strSelectingReferenceSatellite, ProInfoType.Error);
                return false;
            }

            //如果是快速模式的话，进行一次伪距差分定位
            if (this.IsQuickMode)
            {
                // DGPSPos reads the periods and reference satellites set by the two previous
                // stages, so it cannot run before them. A rejected DGPSPos fix fails the whole
                // pass.
                issucess = DGPSPos();
                if (!issucess)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed, ProInfoType.Error);
                    return false;
                }
            }

            OutPutSolveStep(3, totalSteps, Properties.Resources.strProcessing + Properties.Resources.strTriple);
            //进行三差静态解算
            issucess = iTripSolve();
            if (!issucess)
            {
                OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strTriple, ProInfoType.Error);
                return false;
            }

            OutPutSolveStep(4, totalSteps, Properties.Resources.strDetectingSlips);
            //第二个求解过程，探测出并修改掉 周跳
            iFixSlips();
            //修改掉搜索多了的GLONASS参考星的模糊度参数
            iFixGLOSdRefAm();

            //LC解固定
            if (usedsolvemode == StaticSloveMode.Lc)
            {

                // The Lc chain runs the wide-lane float and fixed stages, then the Lc float and
                // fixed stages. Each fixed stage first searches the integers with iSolveAmbiguity,
                // then hands the fixed result by ref to iFixSolve.
                OutPutSolveStep(5, totalSteps, Properties.Resources.strProcessing + "Lw" + Properties.Resources.strFloat);
                // ------- 宽巷浮点解 ---------
                issucess = this.iFloatSolve(StaticSloveMode.Lw);
                if (!issucess)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lw" + Properties.Resources.strFloat, ProInfoType.Error);
                    return false;
                }

                OutPutSolveStep(6, totalSteps, Properties.Resources.strProcessing + "Lw" + Properties.Resources.strFixed);
                // ------- 宽巷固定解 ---------
                StaticSloveFixedResult fixedresult;
                issucess = this.iSolveAmbiguity(IsQuickMode, StaticSloveMode.Lw, out fixedresult);
                if (!issucess)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lw" + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);
                    return false;
                }

                issucess = this.iFixSolve(StaticSloveMode.Lw, ref fixedresult);
                if (!issucess)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lw" + Properties.Resources.strFixed, ProInfoType.Error);
                    return false;
                }


                OutPutSolveStep(7, totalSteps, Properties.Resources.strProcessing + "Lc" + Properties.Resources.strFloat);
                // ------- 无电离层组合浮点解 ---------
                issucess = this.iFloatSolve(StaticSloveMode.Lc);
                if (!issucess)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strFloat, ProInfoType.Error);
                    return false;
                }

                OutPutSolveStep(8, totalSteps, Properties.Resources.strProcessing + "Lc" + Properties.Resources.strFixed);
                // ------- 无电离层组合固定解 ---------
                StaticSloveFixedResult fixedresult2;
                issucess = this.iSolveAmbiguity(IsQuickMode, StaticSloveMode.Lc, out fixedresult2);
                if (!issucess)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);
                    return false;
                }


                issucess = this.iFixSolve(StaticSloveMode.Lc, ref fixedresult2);
                if (!issucess)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strFixed, ProInfoType.Error);
                    return false;
                }
                // Lc finishes on step 9 of 9.
                OutPutSolveStep(totalSteps, totalSteps, Properties.Resources.strSolveFinished);
            }
            else
            {
                // Chain for any single chosen mode: a float solution, then ambiguity fixing unless
                // the check below skips it.
                OutPutSolveStep(5, totalSteps, Properties.Resources.strProcessing + this.usedsolvemode.ToString() + Properties.Resources.strFloat);
                //进行浮点解算
                issucess = this.iFloatSolve(usedsolvemode);
                if (!issucess)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + this.usedsolvemode.ToString() + Properties.Resources.strFloat, ProInfoType.Error);
                    return false;
                }

                // Step 6 is reported even when fixing is skipped for a long single-frequency line.
                OutPutSolveStep(6, totalSteps, Properties.Resources.strProcessing + this.usedsolvemode.ToString() + Properties.Resources.strFixed);
                //单频长基线不进行固定解算
                if ((usedsolvemode == StaticSloveMode.L1 || usedsolvemode == StaticSloveMode.L2) &&
                    this.Staticline.LineLength >= this.Staticline.SolveConfig.L1FixedDistance)
                {
                    //do nothing
                }
                else
                {
                    // Fixing runs for every mode except L1 or L2 on a line at least
                    // L1FixedDistance long; in that case only the float result is kept. Example:
                    // with L1FixedDistance 10000, an L1 line of 12000 stays float, and one of 8000
                    // is fixed.
                    StaticSloveFixedResult fixedresult;
                    issucess = this.iSolveAmbiguity(IsQuickMode, usedsolvemode, out fixedresult);
                    if (!issucess)
                    {
                        OutPutMessage(Properties.Resources.strSolveFailed + this.usedsolvemode.ToString() + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);
                        return false;
                    }


                    issucess = this.iFixSolve(usedsolvemode, ref fixedresult);
                    if (!issucess)
                    {
                        OutPutMessage(Properties.Resources.strSolveFailed + this.usedsolvemode.ToString() + Properties.Resources.strFixed, ProInfoType.Error);
                        return false;
                    }
                }
                // Modes other than Lc finish on step 7 of 7.
                OutPutSolveStep(totalSteps, totalSteps, Properties.Resources.strSolveFinished);
            }

            // The check fills strCheckMsg for the caller. It runs only after every stage has
            // succeeded.
            this.Staticline.CheckSolveResult(out strCheckMsg);
            return true;
        }

        /// <summary>
        /// 取真实使用的广播星历
        /// </summary>
        public void SetTrueBrodEphData()
        {
            // Installs ephemerides into static lists on Satellite, GloSatellite and CmpSatellite,
            // so they apply to every later use of those classes until the next call, other
            // baselines included. With IsUseComEph, the project's combined lists are assigned
            // directly. Otherwise each system starts from a new list built from the reference
            // file, and the moving file's records are added one at a time.
            int i = 0;
            //得到程序中实际所采用的星历数据
            if (this.Staticline.ProDoc.ProInfo.IsUseComEph)
            {
                Satellite.broadcastEphemeris = this.Staticline.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
                GloSatellite.EphemerisLists = this.Staticline.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris;
                CmpSatellite.broadcastEphemeris = this.Staticline.ProDoc.ProInfo.TotalBrodEphData.CMPEphemeris;
            }
            else
            {
                i = 0;
                // The moving file's records are merged through PutinBroadcastEphemeris and
                // AppendEphemeris rather than added directly to the list.
                Satellite.broadcastEphemeris = new List<NavData>(this.Staticline.RefObsfile.EphInfo.GPSEphemeris);
                for( i = 0; i < this.Staticline.MovObsfile.EphInfo.GPSEphemeris.Count; i++)
                    Satellite.PutinBroadcastEphemeris(this.Staticline.MovObsfile.EphInfo.GPSEphemeris[i]);

                GloSatellite.EphemerisLists = new List<GLONav>(this.Staticline.RefObsfile.EphInfo.GLOEphemeris);
                for (i = 0; i < this.Staticline.MovObsfile.EphInfo.GLOEphemeris.Count; i++)
                    GloSatellite.AppendEphemeris(this.Staticline.MovObsfile.EphInfo.GLOEphemeris[i]);

                CmpSatellite.broadcastEphemeris = new List<CMPNav>(this.Staticline.RefObsfile.EphInfo.CMPEphemeris);
                for (i = 0; i < this.Staticline.MovObsfile.EphInfo.CMPEphemeris.Count; i++)
                    CmpSatellite.PutinBroadcastEphemeris(this.Staticline.MovObsfile.EphInfo.CMPEphemeris[i]);

            }

        }

        /// <summary>
        /// 设置真实的电离层和对流层参数
        /// </summary>
        public void SetTrueIonAndTropParms()
        {
            //设定真实电离层参数
            if (this.Staticline.RefObsfile.OFileHeader.IsHaveIonParameters)
            {
                // Ionosphere coefficients come from the reference header first, then from the
                // moving header; with neither, IonDelay is reset. Troposphere parameters always
                // come from the solve configuration. Both settings are static, like the
                // ephemerides.
                IonDelay.SetIonParameter(this.Staticline.RefObsfile.OFileHeader.IonoAlpha,
                    this.Staticline.RefObsfile.OFileHeader.IonoBeta);
            }
            else if (this.Staticline.MovObsfile.OFileHeader.IsHaveIonParameters)
            {
                IonDelay.SetIonParameter(this.Staticline.MovObsfile.OFileHeader.IonoAlpha,
                    this.Staticline.MovObsfile.OFileHeader.IonoBeta);
            }
            else IonDelay.ReSetIonParameter();
            //电离层参数设置完毕

            TropDelay.SetAtmosphereParameter(this.Staticline.SolveConfig.Trop_TS,
                     this.Staticline.SolveConfig.Trop_PS, this.Staticline.SolveConfig.Trop_HS);

            //对流层参数设置完毕
        }

        /// <summary>
        /// 取得单差数据
        /// </summary>
        /// <param name="AObsList"></param>
        /// <param name="BObsList"></param>
        /// <returns></returns>
        public bool GetComData(List<EpochObserv> AObsList,List<EpochObserv> BObsList)
        {
            // Pairs the two stations' epochs by time and turns each kept pair into one
            // single-difference record appended to sdObsDatas. Epochs come from the two lists when
            // both are non-null; if either is null, they are read from each station's project
            // file. Any exception returns false, and so does ending with fewer than MinSloveEpoch
            // records.
            try
            {
                int f_flag=0;
                if(AObsList!=null&&BObsList!=null)
                    f_flag=1;

                // Decimation step: a matched pair is kept only if its rounded time is at least
                // this far after the last kept pair.
                double SloveEpochGap = this.Staticline.SolveConfig.SloveEpochGap;//采样率

                FileStream fsRfn = null;
                FileStream fsMov = null;

                BinaryFormatter m_BinaryFormatter = new BinaryFormatter() { Binder = new ProjectFileBinder() };


                int AObsCount = 0;
                int BObsCount = 0;

                if (f_flag == 0)
                {
                    // Each project file begins with an interval value and then an epoch count.
                    // Both are read in that order so the stream sits at the first serialized
                    // EpochObserv.
                    fsRfn = File.Open(this.Staticline.RefObsfile.FileProjectPath, FileMode.Open);
                    fsMov = File.Open(this.Staticline.MovObsfile.FileProjectPath, FileMode.Open);
                    double interval_A = (double)m_BinaryFormatter.Deserialize(fsRfn);
                    AObsCount = (int)m_BinaryFormatter.Deserialize(fsRfn);

                    double interval_B = (double)m_BinaryFormatter.Deserialize(fsMov);
                    BObsCount = (int)m_BinaryFormatter.Deserialize(fsMov);
                }
                else
                {
                    AObsCount = AObsList.Count;
                    BObsCount = BObsList.Count;
                }

                EpochObserv A_Eo = new EpochObserv();
                EpochObserv B_Eo = new EpochObserv();

                int A_index = 0, B_index = 0;
                int neqindex = 0;       // 0表示基准站向下一个历元移动，1表示流动站向下一个历元移动
                GPStime lastStartTime = new GPStime();

                // Merges two time-ordered streams. Each round reads one epoch from the side that
                // neqindex names and compares it with the current epoch of the other side. The
                // loop ends as soon as either side has been read up to its count.
                while (A_index < AObsCount && B_index < BObsCount)
                {
                    if (neqindex == 0)
                    {
                        if (f_flag == 0)
                        {
                            A_Eo = (EpochObserv)m_BinaryFormatter.Deserialize(fsRfn);
                        }
                        else
                        {
                            A_Eo = AObsList[A_index];
                        }
                        A_index++;

                    }
                    else
                    {
                        if (f_flag == 0)
                        {
                            B_Eo = (EpochObserv)m_BinaryFormatter.Deserialize(fsMov);
                        }
                        else
                        {
                            B_Eo = BObsList[B_index];
                        }
                        B_index++;
                    }

                    // The tolerance is a tenth of the line's epoch interval. Example: an interval
                    // of 1 s gives 0.1 s, so A at 100.05 and B at 100.00 differ by 0.05 and match.
                    // A at 99.0 against B at 100.0 gives td -1.0, and A is advanced.
                    double to_check = this.Staticline.EpochInternal;
                    double td = A_Eo.EpochTime - B_Eo.EpochTime;
                    // 以采样间隔的十分之一作为同一历元的判别条件
                    if (td <= -to_check/10.0)
                    {
                        // A is earlier, so the next read advances A.
                        neqindex = 0;
                    }
                    else if (td >= to_check/10.0)
                    {
                        // B is earlier, so the next read advances B.
                        neqindex = 1;
                    }
                    else
                    {
                        // After a match A is advanced first; B follows on the next mismatch.
                        neqindex = 0;

                        // The pair's time uses A's week and the midpoint of the two second-of-week
                        // values, rounded to a whole second. Example: 100.05 and 100.00 give
                        // 100.025, stored as 100.
                        GPStime wnnowtime = new GPStime(A_Eo.EpochTime.Week, Math.Round((A_Eo.EpochTime.Second + B_Eo.EpochTime.Second) / 2.0));

                        // Example with SloveEpochGap 5: after a pair kept at 100, matches at 101
                        // to 104 are dropped and the one at 105 is kept.
                        if (wnnowtime - lastStartTime >= SloveEpochGap)
                        {
                            //调整未差值使用的类型
                            UdObsData A_UdObs = new UdObsData(this.Staticline.SolveConfig.OrbitType, this.Staticline.SolveConfig.UsedSystem, this.Staticline.SolveConfig.TroptypeUsed);
                            UdObsData B_UdObs = new UdObsData(this.Staticline.SolveConfig.OrbitType, this.Staticline.SolveConfig.UsedSystem, this.Staticline.SolveConfig.TroptypeUsed);

                            // Each station's record is filled from its raw epoch and then updated
                            // against that station's own initial position with the configured
                            // elevation limit, before the two are differenced.
                            A_UdObs.GetFromRaw(A_Eo);
                            A_UdObs.UpdateDetailInfo(RefSite_Pos, this.Staticline.SolveConfig.eleLimit);

                            B_UdObs.GetFromRaw(B_Eo);
                            B_UdObs.UpdateDetailInfo(MovSite_Pos, this.Staticline.SolveConfig.eleLimit);

                            SdObsData SdObs = new SdObsData(this.Staticline.SolveConfig.TroptypeUsed);
                            SdObs.GetDataFromUdObsData(A_UdObs, B_UdObs);


                            // lastStartTime moves only when a pair is kept, so the gap is measured
                            // from the last kept pair, not the last matched one.
                            sdObsDatas.Add(SdObs);
                            lastStartTime = wnnowtime.Clone();
                        }
                    }


                }

                if (fsRfn != null)
                    fsRfn.Close();
                if (fsMov != null)
                    fsMov.Close();
            }
            catch (Exception)
            {
                return (false);
            }

            // Too few records after matching and decimation counts as failure even though reading
            // succeeded.
            if (sdObsDatas.Count < this.Staticline.SolveConfig.MinSloveEpoch)
                return false;
            else
                return (true);
        }

        /// <summary>
        /// 伪距差分定位，求得流动站的初始坐标
        /// </summary>
        /// <returns></returns>
        public bool DGPSPos()
        {
            // Estimates the moving-station coordinate by iterated, robustly weighted least squares
            // on between-satellite differences of the single differences, with the reference
            // station held fixed. Each iteration linearizes at Dgpsxyz1 and stops after ten rounds
            // or once the correction is shorter than 0.001. Outputs are cleared first, and
            // MovSite_Pos is assigned only on success, so a failure leaves DgpsPosition and
            // DgpsCovariance null.
            this.DgpsPosition = null;
            this.DgpsCovariance = null;

            double[] Mxyz3 = null;//非参考星的模型坐标
            double M_cm3 = 0;//非参考星的模型距离

            int i, j, p;
            double L1 = 0, L2 = 0, L3 = 0;
            SpatialPosition Dgpsxyz1 = MovSite_Pos.Clone();
            Matrix invt = new Matrix();
            int ls = -1;
            int ls1 = -1;
            int ls2 = -1;
            // my scales the misclosures before weighting. It starts at 35 and, after each
            // iteration, becomes the unweighted RMS computed below.
            double my = 35;

            double wigth = 0;
            double wignum = 0;

            int xishu_num = 0;

            int xishu_num_all = 0;
            // There are three unknowns: the x, y and z corrections.
            int use_xishu_num_all = 3;


            for (int mmm = 0; mmm < 10; mmm++)
            {
                wigth = 0;
                wignum = 0;
                xishu_num_all = 0;
                xishu_num = 0;

                // The normal equations are rebuilt every iteration: Dgpsx sums AᵀWA, BM sums AᵀWl,
                // and Ly sums the unweighted Aᵀl.
                Matrix Dgpsx = new Matrix(use_xishu_num_all, use_xishu_num_all);
                Matrix BM = new Matrix(use_xishu_num_all, 1);
                Matrix Ly=new Matrix(use_xishu_num_all,1);
                for (i = 0; i < this.sdObsDatas.Count; i++)
                {
                    SdObsData SdObs = this.sdObsDatas[i];
                    int sdindex = -1;

                    //找到i历元对应的参考星
                    for (p = 0; p < this.m_StaPeriodList.Count; p++)
                    {
                        // Epoch i belongs to the first period whose StartIndex..EndIndex range
                        // contains it; epochs in no period are skipped.
                        if (i >= this.m_StaPeriodList[p].StartIndex && i <= this.m_StaPeriodList[p].EndIndex)
                        {
                            sdindex = p;
                            break;
                        }
                    }

                    if (sdindex == -1)
                        continue;

                    //如果不存在参考星则跳过该历元
                    if (this.m_StaPeriodList[sdindex].RefSate == -1 && this.m_StaPeriodList[sdindex].RefSateGlo == -1
                        && this.m_StaPeriodList[sdindex].RefSateCmp == -1)
                        continue;
                    // A reference value of -1 matches nothing in prnForSolve, so that system's
                    // reference is not modelled and its satellites are skipped below.
                    ls = this.m_StaPeriodList[sdindex].RefSate;
                    ls1 = this.m_StaPeriodList[sdindex].RefSateGlo;
                    ls2 = this.m_StaPeriodList[sdindex].RefSateCmp;

                    // Working list of non-reference satellites; each one is a row of the design
                    // matrix below.
                    List<int> temppprnd = new List<int>(SdObs.prnForSolve);
                    temppprnd.Remove(ls);
                    temppprnd.Remove(ls1);
                    temppprnd.Remove(ls2);


                    int pm1 = temppprnd.Count;

                    bool isGps = false;
                    bool isGlo = false;
                    bool isCmp = false;

                    double[] Mxyz = new double[3];//GPS参考星的模型坐标
                    double M_cm = 0;//GPS参考星的模型距离
                    double[] Mxyz1 = new double[3];//GLONASS参考星的模型坐标
                    double M_cm1 = 0;//GLONASS参考星的模型距离
                    double[] Mxyz2 = new double[3];//北斗参考星的模型坐标
                    double M_cm2 = 0;//北斗参考星的模型距离
                    double[] dMxyz = new double[3];//双差系数
                    double dM_cm = 0;//双差观测值减模型值

                    //参考星的单差模型值
                    if (SdObs.prnForSolve.Contains(ls))
                    {
                        j = ls;
                        SdObs.GetPhaseModSdf(L1, j, RefSite_Pos, Dgpsxyz1, out Mxyz, out M_cm);
                        // From each model distance, reference and non-reference alike, the value
                        // from AntennaHeightCorrection for the two stations' elevations is
                        // subtracted.
                        double modpcL1 = AntennaHeightCorrection(1, 0, 0.19029367279836487, 0.24421021342456825, SdObs.AEle[j], SdObs.BEle[j]);
                        M_cm = M_cm - modpcL1;
                        isGps = true;
                    }
                    if (SdObs.prnForSolve.Contains(ls1))
                    {
                        j = ls1;

                        double f1gl3 = 0;
                        double f2gl3 = 0;

                        // GLONASS frequencies depend on each satellite's channel. The values
                        // passed to the correction are therefore computed per satellite as the
                        // speed of light divided by its L1 and L2 frequencies.
                        f1gl3 = Constant.GetGloL1Fre((int)((BaseObsData)SdObs).channel[j]);

                        f2gl3 = Constant.GetGloL2Fre((int)((BaseObsData)SdObs).channel[j]);

                        SdObs.GetPhaseModSdf(L2, j, RefSite_Pos, Dgpsxyz1, out Mxyz1, out M_cm1);
                        double modpcL1 = AntennaHeightCorrection(1, 0, 2.99792458e+08 / f1gl3, 2.99792458e+08 / f2gl3, SdObs.AEle[j], SdObs.BEle[j]);
                        M_cm1 = M_cm1 - modpcL1;

                        isGlo = true;
                    }
                    if (SdObs.prnForSolve.Contains(ls2))
                    {
                        j = ls2;
                        SdObs.GetPhaseModSdf(L3, j, RefSite_Pos, Dgpsxyz1, out Mxyz2, out M_cm2);
                        double modpcL1 = AntennaHeightCorrection(1, 0, 0.19203948631027648, 0.2483493695843067, SdObs.AEle[j], SdObs.BEle[j]);
                        M_cm2 -= modpcL1;
                        isCmp = true;

                    }


                    // One row per non-reference satellite, with a diagonal weight matrix.
                    Matrix alpha = new Matrix(pm1, use_xishu_num_all);
                    Matrix blscm = new Matrix(pm1, 1);
                    Matrix W = new Matrix(pm1, pm1);
                    for (p = 0; p < pm1; p++)
                    {
                        int s = temppprnd[p];
                        // Numbers below 35 pair with the GPS reference, 36 to 66 with the GLONASS
                        // reference, and above 67 with the BeiDou reference. Numbers equal to 35
                        // or 67, and satellites whose system has no reference present, are
                        // skipped.
                        if (s < 35 && isGps)
                        {
                            SdObs.GetPhaseModSdf(L1, s, RefSite_Pos, Dgpsxyz1, out Mxyz3, out M_cm3);

                            double modpcL1 = AntennaHeightCorrection(1, 0, 0.19029367279836487, 0.24421021342456825, SdObs.AEle[s], SdObs.BEle[s]);
                            M_cm3 -= modpcL1;

                            // The design row is this satellite's coefficient vector minus its
                            // reference's. The misclosure is observed minus modelled for this
                            // satellite, minus the same quantity for the reference.
                            dMxyz[0] = Mxyz3[0] - Mxyz[0];
                            dMxyz[1] = Mxyz3[1] - Mxyz[1];
                            dMxyz[2] = Mxyz3[2] - Mxyz[2];
                            dM_cm = SdObs.CM[s] - M_cm3 - (SdObs.CM[ls] - M_cm);

                        }
                        else if (s > 35 && s < 67 && isGlo)
                        {
                            double f1gl3 = 0;
                            double f2gl3 = 0;
                            f1gl3 = Constant.GetGloL1Fre((int)((BaseObsData)SdObs).channel[s]);
                            f2gl3 = Constant.GetGloL2Fre((int)((BaseObsData)SdObs).channel[s]);
                            SdObs.GetPhaseModSdf(L2, s, RefSite_Pos, Dgpsxyz1, out Mxyz3, out M_cm3);
                            double modpcL1 = AntennaHeightCorrection(1, 0, 2.99792458e+08 / f1gl3, 2.99792458e+08 / f2gl3, SdObs.AEle[s], SdObs.BEle[s]);
                            M_cm3 -= modpcL1;
                            dMxyz[0] = Mxyz3[0] - Mxyz1[0];
                            dMxyz[1] = Mxyz3[1] - Mxyz1[1];
                            dMxyz[2] = Mxyz3[2] - Mxyz1[2];
                            dM_cm = SdObs.CM[s] - M_cm3 - (SdObs.CM[ls1] - M_cm1);

                        }
                        else if (s > 67 && isCmp)
                        {
                            SdObs.GetPhaseModSdf(L3, s, RefSite_Pos, Dgpsxyz1, out Mxyz3, out M_cm3);

                            double modpcL1 = AntennaHeightCorrection(1, 0, 0.19203948631027648, 0.2483493695843067, SdObs.AEle[s], SdObs.BEle[s]);
                            M_cm3 -= modpcL1;

                            dMxyz[0] = Mxyz3[0] - Mxyz2[0];
                            dMxyz[1] = Mxyz3[1] - Mxyz2[1];
                            dMxyz[2] = Mxyz3[2] - Mxyz2[2];
                            dM_cm = SdObs.CM[s] - M_cm3 - (SdObs.CM[ls2] - M_cm2);
                        }
                        else continue;

                        // The weight comes from Constant.CalPxishu_Yang applied to the misclosure
                        // divided by my, using GrossErrorTolerance. Example: a misclosure of 70
                        // with my 35 gives 2. A zero weight rejects the row for this iteration.
                        double mmm1 = dM_cm / my;
                        double tolerance = Staticline.SolveConfig.GrossErrorTolerance;
                        W[p, p] = 1 * Constant.CalPxishu_Yang(mmm1, 3, tolerance);

                        if (W[p, p] == 0)
                        {
                            // 0 权为剔除的粗差点, 坐标解算时是不用参数化的
                            xishu_num += 1;
                            // Rejected rows are counted in xishu_num and are left out of the sums
                            // and of xishu_num_all.
                            continue;
                        }
                        // wigth sums the unweighted squared misclosures, wignum the weighted ones,
                        // and xishu_num_all counts the rows used.
                        wigth += dM_cm * dM_cm;

                        //使用抗差估计
                        wignum = wignum + dM_cm * W[p, p] * dM_cm;

                        alpha[p, 0] = dMxyz[0];
                        alpha[p, 1] = dMxyz[1];
                        alpha[p, 2] = dMxyz[2];
                        blscm[p, 0] = dM_cm;
                        xishu_num_all += 1;
                    }
                    // Each epoch's rows are folded into the normal equations immediately.
                    Dgpsx += alpha.Transpose() * W * alpha;
                    BM += alpha.Transpose() * W * (blscm);
                    Ly += alpha.Transpose() * (blscm);
                }

                // Any exception from the inversion or the updates ends the method with false.
                Matrix Dgpsxyz2=new Matrix();
                try
                {
                    // 得到纠正后的初始点坐标
                    Matrix inverse = Dgpsx.InvertGaussJordan();
                    // The correction dx = Dgpsx⁻¹·BM is added to the linearization point.
                    Dgpsxyz2 = inverse * (BM);
                    Dgpsxyz1.x = Dgpsxyz1.x + Dgpsxyz2[0, 0];
                    Dgpsxyz1.y = Dgpsxyz1.y + Dgpsxyz2[1, 0];
                    Dgpsxyz1.z = Dgpsxyz1.z + Dgpsxyz2[2, 0];

                    double length = Math.Sqrt(Dgpsxyz2[0, 0] * Dgpsxyz2[0, 0] + Dgpsxyz2[1, 0] * Dgpsxyz2[1, 0] + Dgpsxyz2[2, 0] * Dgpsxyz2[2, 0]);
                    // The weighted residual sum is lᵀWl − BMᵀdx. Dividing by the rows used minus
                    // the three unknowns and taking the root gives the unit-weight error σ0, and
                    // the covariance is the inverse scaled by σ0².
                    wignum = wignum - (BM.Transpose() * Dgpsxyz2)[0, 0];
                    wignum = Math.Sqrt(wignum / (xishu_num_all - 3));
                    invt = inverse * wignum * wignum;
                    // The same is done for the unweighted sums, divided by the row count only;
                    // this RMS becomes my for the next iteration.
                    wigth -= (Ly.Transpose() * Dgpsxyz2)[0, 0];
                    wigth = Math.Sqrt(wigth / xishu_num_all);
                    my = wigth;

                    // Iteration stops once the correction vector is shorter than 0.001.
                    if (length < 0.001)
                        break;

                }
                catch (Exception)
                {
                    return false;
                }
            }

            //根据单位权中误差与伪距精度的比值判断定位结果是否可用
            double g_max = this.Staticline.SolveConfig.PsStd * 2;
            // Ratio of σ0² to the square of twice PsStd. Example: PsStd 0.5 gives g_max 1; σ0 = 2
            // gives a ratio of 4 and is accepted, while σ0 = 4 gives 16 and exceeds the limit of
            // 10.
            double bizhi = wignum * wignum / (g_max * g_max);
            if (bizhi > 10)
            {
                return false;
            }
            // On success the fix becomes both DgpsPosition and the new MovSite_Pos.
            this.DgpsPosition = Dgpsxyz1.Clone();
            this.DgpsCovariance = new Matrix(invt);
            this.MovSite_Pos = Dgpsxyz1.Clone();

            // The covariance is scaled by the inverse of the ratio, so a ratio of 4 divides it by
            // 4.
            this.DgpsCovariance *= 1 / bizhi;

            return true;

        }

        /// <summary>
        /// 选择解算的模式
        /// </summary>
        public void SelectSolveMode()
        {
            //如果解算模式不是L1且数据中缺少第二频点观测值,
            //则调整解算模式为自动 在自动处理模式下进行处理
            if (this.Staticline.SolveConfig.SloveMode != StaticSloveMode.L1)
            {
                // Chooses usedsolvemode. If the configured mode is not L1 and either file's header
                // has 0 at GPSObsType[5], the configuration itself is switched to Auto, and that
                // change persists after this call. Example: configured Lc with the moving file
                // lacking that entry becomes Auto, then resolves to L1 whatever the line length.
                if (this.Staticline.RefObsfile.OFileHeader.GPSObsType[5] == 0 ||
                    this.Staticline.MovObsfile.OFileHeader.GPSObsType[5] == 0)
                {
                    this.Staticline.SolveConfig.SloveMode = StaticSloveMode.Auto;
                }
            }

            //自动模式下根据基线长度与数据进行判断
            if (this.Staticline.SolveConfig.SloveMode == StaticSloveMode.Auto)
            {
                // In Auto, lines shorter than LcModeDistance use L1. Longer ones use Lc only when
                // both headers have a nonzero GPSObsType[5], and L1 otherwise. Example: with
                // LcModeDistance 20000, a line of 15000 gives L1, and a line of 30000 with both
                // entries present gives Lc.
                if (this.Staticline.LineLength < this.Staticline.SolveConfig.LcModeDistance)
                {
                    //采用L1方式进行解算
                    usedsolvemode = StaticSloveMode.L1;
                }
                else
                {
                    if (this.Staticline.RefObsfile.OFileHeader.GPSObsType[5] == 0 ||
                        this.Staticline.MovObsfile.OFileHeader.GPSObsType[5] == 0)
                    {
                        usedsolvemode = StaticSloveMode.L1;
                    }
                    else
                    {
                        usedsolvemode = StaticSloveMode.Lc;
                    }
                }
            }
            else
            {
                // Any explicit mode is used as configured; L1 stays L1 even when GPSObsType[5] is
                // 0.
                usedsolvemode = this.Staticline.SolveConfig.SloveMode;
            }

            // Stored so the result manager holds the mode actually used rather than the configured
            // one.
            this.Staticline.SolveResultManage.SolveMode = usedsolvemode;
        }



    }

}
