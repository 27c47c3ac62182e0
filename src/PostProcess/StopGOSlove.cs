/*
 * Post-processes a stop-and-go baseline. SolveStopAndGoLine sets a minimum epoch count and turns
 * on only the first system, then picks a solve mode and loads shared ephemeris and atmosphere
 * models. It then builds single-difference epochs from the common observations and runs SolveOnce.
 * SolveOnce chains period splitting, reference-satellite selection, slip repair, float and
 * LAMBDA-fixed solutions, and grades the last stored result by its ratio. The steps must run in
 * this order because the epoch list, mode, stop list and result manager are instance fields that
 * each later step reads. Epochs inside a stop are averaged into one position per stop, while
 * moving epochs keep their own position.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using GPSData;
using Algorithm;
using Position;
using QUADATIA.CoordLib;
using TropAndIon;

namespace PostProcess
{
    public partial class StopGOSlove
    {
        #region 参数
        /// <summary>
        /// The line being solved; every step reads its observation files, configuration and result
        /// manager, so it must be set before any solve method runs.
        /// </summary>
        public DynamicLine Dynamicline;              //计算的动态站
        /// <summary>
        /// Public switch, set to true here; nothing in this part of the class reads it.
        /// </summary>
        public bool isOutPutMsgOrStep=true;
        /// <summary>
        /// Set only by SelectSolveMode; SolveOnce branches on it and TotalStep depends on it, so
        /// SelectSolveMode must run first.
        /// </summary>
        private StaticSloveMode mode;

        #region 静态结算用到的参数
        /// <summary>
        /// Filled from the reference observation file's station in SolveStopAndGoLine before
        /// GetDynamicComData uses it to update the first element of each epoch pair.
        /// </summary>
        private SpatialPosition myApproximatePosition = new SpatialPosition();    //基准站近似坐标
        /// <summary>
        /// Single-difference epochs in input order. GetDynamicComData appends to it without
        /// clearing, and its indices are the keys of RefpositionBUfferList.
        /// </summary>
        private List<SdObsData> sdObsList = new List<SdObsData>();                    //整体数据
        /// <summary>
        /// Per-epoch position of the second element for epochs outside any stop, keyed by the
        /// epoch's index in sdObsList.
        /// </summary>
        private Dictionary<int, SpatialPosition> RefpositionBUfferList = new Dictionary<int, SpatialPosition>(); //基线向量
        /// <summary>
        /// One averaged position per stop, keyed by the stop index from GetStopIndex. It holds
        /// running sums until the averaging loop at the end of GetDynamicComData divides them.
        /// </summary>
        private Dictionary<int, SpatialPosition> Parkpos = new Dictionary<int, SpatialPosition>();  //记录停泊状态下坐标
        /// <summary>
        /// Stop intervals passed in by the caller; each entry's deltaH overrides the antenna height
        /// for epochs inside that stop.
        /// </summary>
        private List<OneKinematic> stopAndGolist = new List<OneKinematic>();                    //停跑信息
        private List<StaticSolvePeriod> StaticSolvePeriodList = new List<StaticSolvePeriod>();      //解算段
        private List<AmbiguityParm> mTotProResultList = new List<AmbiguityParm>();                //解算中整周模糊度信息
        private StaticResultManage mStaticResultManage = new StaticResultManage();                //静态解结果管理
        /// <summary>
        /// Denominator for progress reports: 6 steps, or 8 in Lc mode because the wide-lane stages
        /// add steps.
        /// </summary>
        private int TotalStep = 0;

        /// <summary>
        /// Cleared at the start of every SolveStopAndGoLine call.
        /// </summary>
        private List<int> iGpsList = new List<int>();
        #endregion
        #endregion
        #region 函数
        #region 静态高精度

        /// <summary>
        /// 停泊GNSS高精度事后动态解
        /// </summary>
        /// <param name="dynamicline">模拟动态基线</param>
        public StopGOSlove(DynamicLine dynamicline)
        {
            // Stores the line only; no data is read until SolveStopAndGoLine runs.
            Dynamicline = dynamicline;
        }
        //处理
        public void SolveStopAndGoLine(List<EpochObserv[]> ComObsList, List<OneKinematic>stopList)
        {
            
            // Guard keeps intervals of 1 s or less on the configured minimum. Example: a 5 s
            // interval gives 180 / 5 = 36 epochs as the minimum.
            if (Dynamicline.EpochInternal > 1)
            {
                Dynamicline.SolveConfig.MinSloveEpoch = (int)(180 / Dynamicline.EpochInternal);  //最少解算时间180s
            }
            // Only the first entry of the system switch array is on, so UdObsData objects built
            // later are created with this one system.
            Dynamicline.SolveConfig.UsedSystem = new int[] { 1, 0, 0, 0, 0, 0 };  //目前默认只使用GPS进行动态解

            // The line name is appended so that messages from several lines can be told apart.
            OutPutMessage(Properties.Resources.strStartProcessingBaseline + "  " + Dynamicline.LineName, ProInfoType.Content);

            iGpsList.Clear();
            // Reset first so that any early return below leaves the line marked as not correctly
            // solved; only the last line of this method sets it true.
            Dynamicline.SolveResultManage.IsSolveCorrect = false;

            // Must be assigned before GetDynamicComData, which looks up stop intervals and antenna
            // heights through this list.
            stopAndGolist = stopList;
            
            // Sets this.mode before TotalStep is chosen and before SolveOnce branches on it.
            SelectSolveMode();  //模式选择
            TotalStep = 6;
            if (this.mode == StaticSloveMode.Lc)
            {
                TotalStep = 8;
            }
            OutPutSolveStep(0, TotalStep, Properties.Resources.strStartProcessingBaseline);

            // Loads ephemerides into static stores shared by every satellite object, so this must
            // happen before any epoch position is computed.
            SetTrueBrodEphData();//初始化星历文件
            SetTrueIonAndTropParms(); //设置电离层改正和对流层改正模型      

            //复制基站坐标（改正后的WGS84坐标）
            this.myApproximatePosition = new SpatialPosition(Dynamicline.RefObsfile.ObsStation.WGSSpatialPosition);
            // Fails when an exception occurs or when fewer single-difference epochs than
            // MinSloveEpoch were built.
            bool bln = false;
            bln = GetDynamicComData(ComObsList);
            if (!bln)
            {
                OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strFewComEpochData, ProInfoType.Error);
                return;
            }
            string outMessage = "";
            
                
            // On failure SolveOnce has already reported the reason, so this method just returns.
            bln = SolveOnce(out outMessage);

            if (!bln)
                return;

            // IsEligible was set by SolveOnce from the fixed-solution ratio test; an ineligible
            // result is still reported, but as an alarm.
            if (mStaticResultManage.IsEligible)
            {
                OutPutMessage(outMessage, ProInfoType.Content);
            }
            else
            {
                OutPutMessage(outMessage, ProInfoType.Alarm);
            }
            // Reached even when the ratio test failed; that case is only reported as an alarm.
            Dynamicline.SolveResultManage.IsSolveCorrect = true;
        }


        /// <summary>
        /// Runs the full processing chain on the epochs already held in sdObsList. Each stage
        /// reports progress and returns false with an error message on failure, so a later stage
        /// never sees a failed earlier one. Returns true only when a last result exists; outMessage
        /// then holds the solution type, the ratio text and a pass or fail note.
        /// </summary>
        public bool SolveOnce(out string outMessage)
        {
            // Clears any earlier dynamic results so a re-run does not mix output from two passes.
            Dynamicline.SolveResultManage.DynamicResultList.Clear();
            outMessage = "";
            OutPutSolveStep(1, TotalStep, Properties.Resources.strStartSpllitSolvePeriod);
            //划分解算段
            bool bln = SplitSolvePeriod();
            if (!bln)
            {
                OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strSplitSessionFailed, ProInfoType.Error);
                return false;
            }

            OutPutSolveStep(2, TotalStep, Properties.Resources.strSelectingReferenceSatellite);
            //参考卫星高度截至角筛选与周跳探测修复预处理
            bln = SelectRefSateAndPreProcess();
            if (!bln)
            {
                OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strSelectingReferenceSatellite, ProInfoType.Error);
                return false;
            }

            //半周跳修复及对组合观测值验后方差估计
            OutPutSolveStep(3, TotalStep, Properties.Resources.strDetectingSlips);
            // Uses the same index-5 test as SelectSolveMode: if either file lacks that observation
            // type, the copy-based slip routine is used instead of the dual-frequency one.
            if (Dynamicline.RefObsfile.OFileHeader.GPSObsType[5] == 0 || Dynamicline.MovObsfile.OFileHeader.GPSObsType[5] == 0)
            {
                iFixSlipsCopy();
            }
            else
            {
                iFixSlips_Double();
            }
            // Runs after slip repair in both branches, so the float solvers below always receive
            // single differences that already carry these ambiguities.
            iFixGLOSdRefAm();   //对单差引入glo参考星模糊度
            // Lc path: the wide-lane is resolved and fixed first, then the combined observable is
            // floated, searched and fixed. Its progress counter goes 4, 6, 7 because step 5 has no
            // report on this path.
            if (this.mode == StaticSloveMode.Lc)
            {
                OutPutSolveStep(4, TotalStep, Properties.Resources.strProcessing + "Lw" + Properties.Resources.strFloat);
                bln = true;
                StaticSloveFixedResult ap = null;

                //宽巷约束
                bln = NwfixByMwCombin(out ap);
                if (!bln)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lw" + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);
                    return false;
                }
                //对得到的宽巷模糊度进行固定解算
                bln = iFixSolve(StaticSloveMode.Lw, ref ap);
                if (!bln)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lw" + Properties.Resources.strFixed, ProInfoType.Error);
                    return false;
                }

                //浮点解算
                OutPutSolveStep(6, TotalStep, Properties.Resources.strProcessing + "Lc" + Properties.Resources.strFloat);
                bln = iFloatSolve(StaticSloveMode.Lc);
                if (!bln)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strFloat, ProInfoType.Error);
                    return false;
                }
                OutPutSolveStep(7, TotalStep, Properties.Resources.strProcessing + "Lc" + Properties.Resources.strFixed);
                // Replaces ap with the Lc ambiguity set from the LAMBDA search, so the wide-lane
                // result is no longer held here.
                bln = iLambdaSolveAmbiguityTotal(StaticSloveMode.Lc, out ap);
                if (!bln)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);
                    return false;
                }
                //双差固定解解算            
                bln = iFixSolve(StaticSloveMode.Lc, ref ap);
                if (!bln)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + "Lc" + Properties.Resources.strFixed, ProInfoType.Error);
                    return false;
                }
            }
            else
            {

                // Single-frequency or L1L2 path: float, then LAMBDA search, then fixed solution,
                // reported as steps 4 and 5.
                OutPutSolveStep(4, TotalStep, Properties.Resources.strProcessing + this.mode.ToString() + Properties.Resources.strFloat);
                //双差浮点解算
                bln = iFloatSolve(this.mode);
                if (!bln)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + this.mode.ToString() + Properties.Resources.strFloat, ProInfoType.Error);
                    return false;
                }
                OutPutSolveStep(5, TotalStep, Properties.Resources.strProcessing + this.mode.ToString() + Properties.Resources.strFixed);
                //lambda搜索求解最优和次优双差模糊度向量（防止可能出现的错误）
                StaticSloveFixedResult ap = null;
                bln = iLambdaSolveAmbiguityTotal(this.mode, out ap);
                if (!bln)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + this.mode.ToString() + Properties.Resources.strAmbiguityFixFailed, ProInfoType.Error);
                    return false;
                }
                //双差固定解解算
                bln = iFixSolve(this.mode, ref ap);
                if (!bln)
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + this.mode.ToString() + Properties.Resources.strFixed, ProInfoType.Error);
                    return false;
                }
            }
             
           
            OutPutSolveStep(TotalStep, TotalStep, Properties.Resources.strSolveFinished);

            //处理一下输出的信息:判断是否合格、比率等
            #region 处理静态基线
            bool IsEligible = true;
            string str = "";       //质量过关人话

           
            outMessage = "";
           

            // Ratio stays 0 for non-fixed results, which then pass the test by default because no
            // ratio check is applied to them.
            double ratio = 0, minRatio = 0; ;
            // Only the final stored result is graded; earlier results in the manager are ignored
            // here.
            StaticSloveBaseResult result = mStaticResultManage.GetLastResult();
            if (result == null)
            {
                IsEligible = false;
                // Returns with outMessage empty and IsEligible on the manager left unchanged, so
                // the caller must not rely on either value.
                return false;
            }
            else
            {
                #region 检核整周模糊度比率
                if (result is StaticSloveFixedResult)
                {
                    ratio = ((StaticSloveFixedResult)result).Ratio;
                    minRatio = Dynamicline.SolveConfig.MinRatio;
                    // Equality fails the test. Example: ratio 3.0 with MinRatio 3.0 gives "
                    // Ratio:3.0(<=3.0)" and not passed, while 3.2 gives " Ratio:3.2(>3.0)".
                    if (ratio <= minRatio)
                    {
                        IsEligible = false;
                        outMessage += " Ratio:" + ratio.ToString("##0.0") + "(<=" + minRatio.ToString("##0.0") + ")";
                    }
                    else
                    {
                        outMessage += " Ratio:" + ratio.ToString("##0.0") + "(>" + minRatio.ToString("##0.0") + ")";
                    }
                }
                #endregion
                str = Properties.Resources.strSolveFinished;
                if (result is StaticSloveFixedResult)
                {
                    str = str + result.SolveMode.ToString() + Properties.Resources.strFixed;
                }
                else if (result is StaticSloveFixedResult)
                {
                    str = str + result.SolveMode.ToString() + Properties.Resources.strFloat;
                }
                else if (result is StaticSloveTriResult)
                {
                    str = str + result.SolveMode.ToString() + Properties.Resources.strTriple;
                }

                str += ". ";
                // Puts the solution-type sentence before the ratio text built above.
                outMessage = str + outMessage + ". ";

                if (IsEligible)
                {
                    outMessage += Properties.Resources.strTestPassed;
                }
                else
                {
                    outMessage += Properties.Resources.strTestNotPassed;
                }
                mStaticResultManage.IsEligible = IsEligible;
            }
            #endregion
            return true;
        }
        /// <summary>
        /// Sets the process-wide ephemeris lists. This affects every later position computation in
        /// the program, not just this line.
        /// </summary>
        public void SetTrueBrodEphData()
        {
            // Project-wide ephemerides take precedence; otherwise the lists are built from both
            // observation files.
            if (Dynamicline.ProDoc.ProInfo.IsUseComEph)  //如果使用通用星历，则使用配置中星历
            {
                Satellite.broadcastEphemeris = Dynamicline.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
                GloSatellite.EphemerisLists = Dynamicline.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris;
                CmpSatellite.broadcastEphemeris = Dynamicline.ProDoc.ProInfo.TotalBrodEphData.CMPEphemeris;
            }
            else//如果不是，则使用OBS中的广播星历
            {
                int i = 0;
                
                // A new list is made from the reference file's records, so the file's own list is
                // not the store that the rover entries are later added to.
                Satellite.broadcastEphemeris = new List<NavData>(Dynamicline.RefObsfile.EphInfo.GPSEphemeris);
                for (i = 0; i < Dynamicline.MovObsfile.EphInfo.GPSEphemeris.Count; i++)
                {
                    // Rover records are added one at a time through the satellite class's own
                    // insert routine, which decides how they join the reference records.
                    Satellite.PutinBroadcastEphemeris(Dynamicline.MovObsfile.EphInfo.GPSEphemeris[i]);
                }

                GloSatellite.EphemerisLists = new List<GLONav>(Dynamicline.RefObsfile.EphInfo.GLOEphemeris);
                for (i = 0; i < Dynamicline.MovObsfile.EphInfo.GLOEphemeris.Count; i++)
                {
                    GloSatellite.AppendEphemeris(Dynamicline.MovObsfile.EphInfo.GLOEphemeris[i]);
                }


                // Same pattern for the third system: the reference list is copied first and the
                // rover records are then added.
                CmpSatellite.broadcastEphemeris = new List<CMPNav>(Dynamicline.RefObsfile.EphInfo.CMPEphemeris);
                for (i = 0; i < Dynamicline.MovObsfile.EphInfo.CMPEphemeris.Count; i++)
                {
                    CmpSatellite.PutinBroadcastEphemeris(Dynamicline.MovObsfile.EphInfo.CMPEphemeris[i]);
                }
            }

        }
        /// <summary>
        /// 设置电离层和对流层改正模型，优先考虑基准站obs文件自带的，其次是流动站的，最后是无
        /// </summary>
        public void SetTrueIonAndTropParms()
        {
            //电离层改正
            if (Dynamicline.RefObsfile.OFileHeader.IsHaveIonParameters)  //基准站观测文件中如果正确包含，则可以按照其中的电离层参数进行电离层的误差改正
            {
                // The reference file's parameters win even when the rover file also has them.
                IonDelay.SetIonParameter(Dynamicline.RefObsfile.OFileHeader.IonoAlpha, Dynamicline.RefObsfile.OFileHeader.IonoBeta);
            }
            else if (Dynamicline.MovObsfile.OFileHeader.IsHaveIonParameters)  //流动站观测文件中
            {
                IonDelay.SetIonParameter(Dynamicline.MovObsfile.OFileHeader.IonoAlpha, Dynamicline.MovObsfile.OFileHeader.IonoBeta);
            }
            else                 //不改正
            {
                // With neither file carrying parameters, the model is reset so that values left by
                // a previously solved line do not carry over.
                IonDelay.ReSetIonParameter();
            }
            //对流层改正
            TropAndIon.TropDelay.SetAtmosphereParameter(Dynamicline.SolveConfig.Trop_TS, Dynamicline.SolveConfig.Trop_PS, Dynamicline.SolveConfig.Trop_HS);  //温度、气压、湿度
        }
        /// <summary>
        /// 计算强制动态基线时的数据
        /// </summary>
        /// <param name="ComObsList">共同历元的观测数据</param>
        /// <returns></returns>
        public bool GetDynamicComData(List<GPSData.EpochObserv[]> ComObsList)
        {
            // Builds one single-difference epoch per common epoch pair. The element at index 1 is
            // positioned epoch by epoch with its antenna height. The height comes from the
            // enclosing stop when there is one; otherwise it carries over from the last height
            // used. Moving epochs record their own position, and stop epochs are summed per stop
            // and averaged at the end. Any exception returns false.
            EpochPosResult ep = default(EpochPosResult);
            Dictionary<int, int> jishu = new Dictionary<int, int>();
            try
            {
                int movepochn = ComObsList.Count;  //流动站观测方程数
                double Dz = this.Dynamicline.MovObsfile.OFileHeader.trueAntiHeight;
               
                    for (int i = 0; i < movepochn; i++)   //按照每个流动站历元进行处理
                    {
                        EpochObserv movediff = ComObsList[i][0];
                        EpochObserv refdiff = ComObsList[i][1];
                        UdObsData myMoveUd = new UdObsData(Dynamicline.SolveConfig.OrbitType, Dynamicline.SolveConfig.UsedSystem, Dynamicline.SolveConfig.TroptypeUsed);
                        UdObsData myRefUd = new UdObsData(Dynamicline.SolveConfig.OrbitType, Dynamicline.SolveConfig.UsedSystem, Dynamicline.SolveConfig.TroptypeUsed);
                        myMoveUd.GetFromRaw(movediff);
                        // The first element is updated against the fixed approximate position,
                        // while the second is updated only after its own single-point position is
                        // known.
                        myMoveUd.UpdateDetailInfo(myApproximatePosition, Dynamicline.SolveConfig.eleLimit);
                        myRefUd.GetFromRaw(refdiff);
                        double Hh = Dz;
                        // A negative index means the epoch lies in no stop interval.
                        int ii = GetStopIndex(myRefUd.EpochTime);
                        if (ii < 0)
                        {
                            Hh = Dz;
                        }
                        else
                        {
                            Hh = stopAndGolist[ii].deltaH;
                            Dz = Hh;
                        }
                        // Epochs whose single-point position fails are dropped entirely; no
                        // difference entry is made, so sdObsList indices stay contiguous.
                        if (!myRefUd.GetSinglePosition(Hh, out ep))
                        {
                            continue;
                        }
                        GeoPosition gp = new GeoPosition(ep.b, ep.l, ep.h);
                        SpatialPosition T_RefP = gp.ConvertToSpatialPosition();
                        // Satellite geometry for this element uses the per-epoch single-point
                        // position, which is only as accurate as that solution.
                        myRefUd.UpdateDetailInfo(T_RefP, Dynamicline.SolveConfig.eleLimit);  //这个是不太准确的
                        SdObsData myDif = new SdObsData(Dynamicline.SolveConfig.TroptypeUsed);
                        myDif.GetDataFromUdObsData(myMoveUd, myRefUd);
                        sdObsList.Add(myDif);
                        if (ii < 0)
                        {
                            // The key is the index of the entry just added, so each moving epoch's
                            // position can be found from its sdObsList index.
                            RefpositionBUfferList.Add(sdObsList.Count - 1, T_RefP.Clone());
                        }
                        else
                        {
                            if (Parkpos.ContainsKey(ii))
                            {
                                // Running sum per stop. Example: three epochs in stop 2 with x =
                                // 10, 11 and 12 sum to 33, and the loop below divides by the count
                                // of 3 to give 11.
                                Parkpos[ii].x += T_RefP.x;
                                Parkpos[ii].y += T_RefP.y;
                                Parkpos[ii].z += T_RefP.z;
                                jishu[ii] += 1;
                            }
                            else
                            {
                                // Cloned so the running sum does not change T_RefP's object.
                                Parkpos.Add(ii, T_RefP.Clone());
                                jishu.Add(ii, 1);
                            }

                        }
                    }
                    
                foreach (var key in Parkpos.Keys)
                {
                    // Turns each sum into a mean using the per-stop epoch count kept in jishu.
                    Parkpos[key].x /= jishu[key];
                    Parkpos[key].y /= jishu[key];
                    Parkpos[key].z /= jishu[key];
                }
            }
            catch (Exception)
            {
                return false;
            }
            // Checked after the loop, so a short session fails even though the differences were
            // already appended to sdObsList.
            if (sdObsList.Count < Dynamicline.SolveConfig.MinSloveEpoch)  //观测时间低于整体限定的时间
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 近似坐标增量迭代求解（写成统一形式）
        /// </summary>
        /// <param name="sdould"></param>
        /// <returns></returns>
        private bool SolveEpochByIteration(string shortName, SdObsData sdould, double deltaH, ref SpatialPosition myApproximatePosition, out OneEpochResult epochResult)
        {
            // Solves one epoch's position by iterated robust least squares. For each satellite
            // band, the highest-elevation satellite is the reference. Each other satellite gives
            // one row, with the geometry difference as the design row and a modeled-minus-observed
            // difference as the misclosure. Gives up on fewer than 4 usable satellites, a singular
            // matrix, or no convergence within 10 passes. On success the ref parameter receives
            // the new position; the field of the same name is passed separately as the other end
            // of the baseline.
            double[] DBH = null;
            double xcczd1 = 0;
            epochResult = new OneEpochResult();

            double loned = 0;
            SpatialPosition po = myApproximatePosition.Clone();   //初始近似坐标
            Matrix Q = new Matrix();
            int prnI0 = -1, prnIj0 = -1, prnIk0 = -1;
            // Initial scale for standardizing misclosures before weighting; after each pass it is
            // replaced by that pass's unweighted RMS.
            double maxCos0 = 35;
            double epRMS = 0;
            double x = 0;
            int tempmaxels = 0;
            // Three unknowns: the x, y and z corrections.
            int paraNum = 3;

            double maxele1 = 0;
            double maxele2 = 0;
            double maxele3 = 0;

            //各系统分别选取高度角最大的卫星作为参考星
            sdould.prnForSolve = new List<int>(sdould.prnForL1AboveCutAngle);
            for (int k = 0; k < sdould.prnForSolve.Count; k++)
            {
                int pp = sdould.prnForSolve[k];
                // Mean of the two receivers' elevations for this satellite.
                double ele = (sdould.AEle[pp] + sdould.BEle[pp]) / 2;
                // PRN values are split into three bands. A band with no satellite keeps its
                // reference at -1 and its rows are skipped below.
                if (pp < 35)
                {
                    if (ele > maxele1)
                    {
                        prnI0 = pp;
                        maxele1 = ele;
                    }
                }
                else if (pp > 35 && pp < 67)
                {
                    if (ele > maxele2)
                    {
                        prnIj0 = pp;
                        maxele2 = ele;
                    }
                }
                else if (pp > 67)
                {
                    if (ele > maxele3)
                    {
                        prnIk0 = pp;
                        maxele3 = ele;
                    }
                }
            }
           
            // No reference in any band means no differences can be formed.
            if (prnI0 == -1 && prnIj0 == -1 && prnIk0 == -1)
                return false;

            List<int> userlist = new List<int>(sdould.prnForSolve);
            // Removing -1 for an empty band leaves the list unchanged; the three references are
            // removed so that each remaining satellite gives exactly one row.
            userlist.Remove(prnI0);
            userlist.Remove(prnIj0);
            userlist.Remove(prnIk0);
            int epochi = userlist.Count;
            // Checked again per pass through tempmaxels, because zero-weighted satellites drop
            // out.
            if (epochi < 4)
                return false;

            bool isConverged = false;

            maxCos0 = 35;
            Matrix dX = new Matrix();
            for (int z = 0; z < 10; z++)
            {// 循环10次直至达到收敛
                List<int> list2 = new List<int>();
                tempmaxels = 0;
                epRMS = 0;
                x = 0;
                bool isL1 = false;
                bool isWL1 = false;
                bool isWL2 = false;
                double[] phm1 = new double[3];
                double deh1 = 0;
                double[] phm2 = new double[3];
                double deh2 = 0;
                double[] phm3 = new double[3];
                double deh3 = 0;
                double[] PhR = new double[3];
                double ioned = 0;
                double stddeviation2 = 0;
                double freL1 = 0, freL2 = 0;

                // The band reference's model vector and modeled value are computed once per pass
                // from the current estimate po, then differenced against every satellite in that
                // band.
                if (sdould.prnForSolve.Contains(prnI0))
                {
                    sdould.GetPhaseModSdf(loned, prnI0, this.myApproximatePosition, po, out phm1, out deh1);
                    stddeviation2 = GetZpdInit(1, 0, 0.19029367279836487, 0.24421021342456825, sdould.AEle[prnI0], sdould.BEle[prnI0], deltaH);
                    deh1 -= stddeviation2;
                    isL1 = true;
                }

                if (sdould.prnForSolve.Contains(prnIj0))
                {
                    freL1 = GPSData.Constant.GetGloL1Fre((int)sdould.channel[prnIj0]);
                    freL2 = GPSData.Constant.GetGloL2Fre((int)sdould.channel[prnIj0]);
                    sdould.GetPhaseModSdf(loned, prnIj0, this.myApproximatePosition, po, out phm2, out deh2);
                    // Speed of light divided by the channel frequency gives the wavelength passed
                    // to GetZpdInit for this band.
                    stddeviation2 = GetZpdInit(1, 0, 299792458.0 / freL1, 299792458.0 / freL2, sdould.AEle[prnIj0], sdould.BEle[prnIj0], deltaH);
                    deh2 -= stddeviation2;
                    isWL1 = true;
                }

                if (sdould.prnForSolve.Contains(prnIk0))
                {
                    sdould.GetPhaseModSdf(loned, prnIk0, this.myApproximatePosition, po, out phm3, out deh3);
                    stddeviation2 = GetZpdInit(1, 0, 0.19203948631027648, 0.2483493695843067, sdould.AEle[prnIk0], sdould.BEle[prnIk0], deltaH);
                    deh3 -= stddeviation2;
                    isWL2 = true;
                }

                // Rows for skipped or zero-weight satellites stay all zero, so they add nothing to
                // N or ATl.
                Matrix B = new Matrix(epochi, paraNum);
                Matrix l = new Matrix(epochi, 1);
                Matrix PQQ = new Matrix(epochi, epochi);
                Matrix N = new Matrix(paraNum, paraNum);
                Matrix ATl = new Matrix(paraNum, 1);
                Matrix ATlTot = new Matrix(paraNum, 1);
                for (int i0 = 0; i0 < epochi; i0++)
                {
                    int pI = userlist[i0];
                    if (pI < 35 && isL1 == true)
                    {
                        sdould.GetPhaseModSdf(loned, pI, this.myApproximatePosition, po, out DBH, out xcczd1);
                        stddeviation2 = GetZpdInit(1, 0, 0.19029367279836487, 0.24421021342456825, sdould.AEle[pI], sdould.BEle[pI], deltaH);
                        xcczd1 -= stddeviation2;
                        // The design row is this satellite's model vector minus the band
                        // reference's, which removes terms common to the band.
                        PhR[0] = DBH[0] - phm1[0];
                        PhR[1] = DBH[1] - phm1[1];
                        PhR[2] = DBH[2] - phm1[2];
                        // The misclosure is the observed-minus-modeled value of this satellite
                        // minus that of the band reference.
                        ioned = ((sdould.CM[pI] - xcczd1) - (sdould.CM[prnI0] - deh1));
                    }
                    else if (pI > 35 && pI < 67 && isWL1 == true)
                    {
                        freL1 = GPSData.Constant.GetGloL1Fre((int)sdould.channel[pI]);
                        freL2 = GPSData.Constant.GetGloL2Fre((int)sdould.channel[pI]);
                        sdould.GetPhaseModSdf(loned, pI, this.myApproximatePosition, po, out DBH, out xcczd1);
                        stddeviation2 = GetZpdInit(1, 0, 299792458.0 / freL1, 299792458.0 / freL2, sdould.AEle[pI], sdould.BEle[pI], deltaH);
                        xcczd1 -= stddeviation2;
                        PhR[0] = DBH[0] - phm2[0];
                        PhR[1] = DBH[1] - phm2[1];
                        PhR[2] = DBH[2] - phm2[2];
                        ioned = ((sdould.CM[pI] - xcczd1) - (sdould.CM[prnIj0] - deh2));
                    }
                    else if (pI > 67 && isWL2 == true)
                    {
                        sdould.GetPhaseModSdf(loned, pI, this.myApproximatePosition, po, out DBH, out xcczd1);
                        stddeviation2 = GetZpdInit(1, 0, 0.19203948631027648, 0.2483493695843067, sdould.AEle[pI], sdould.BEle[pI], deltaH);
                        xcczd1 -= stddeviation2;
                        PhR[0] = DBH[0] - phm3[0];
                        PhR[1] = DBH[1] - phm3[1];
                        PhR[2] = DBH[2] - phm3[2];
                        ioned = ((sdould.CM[pI] - xcczd1) - (sdould.CM[prnIk0] - deh3));
                    }
                    else
                    {
                        continue;
                    }

                    double haha = ioned / maxCos0;

                    double stdKJ = Dynamicline.SolveConfig.GrossErrorTolerance;
                    // Robust weight from the standardized misclosure with the configured
                    // gross-error tolerance. A weight of 0 marks the satellite as an outlier.
                    PQQ[i0, i0] = 1.0 * GPSData.Constant.CalPxishu_Yang(haha, 3, stdKJ);
                    if (PQQ[i0, i0] < 1)
                    {
                        System.Diagnostics.Trace.WriteLine("Prn  " + pI + " dDI / Rmsold= " + ioned.ToString("0.00000 ") + maxCos0.ToString("0.00000 ") + PQQ[i0, i0].ToString("0.00000 "));
                    }
                    if (PQQ[i0, i0] == 0)
                    {
                        // Listed for removal after this pass; it cannot be dropped from userlist
                        // while the loop is indexing it.
                        list2.Add(pI);
                        continue;
                    }
                    else
                    {
                        epRMS += ioned * ioned;
                        // Accumulates the weighted quadratic form lᵀPl used in the variance
                        // estimate below.
                        x += ioned * PQQ[i0, i0] * ioned;
                        B[i0, 0] = PhR[0];
                        B[i0, 1] = PhR[1];
                        B[i0, 2] = PhR[2];
                        l[i0, 0] = ioned;
                        tempmaxels++;
                    }
                }


                // With fewer than 4 weighted rows the 3-unknown system lacks redundancy, so the
                // epoch is rejected.
                if (tempmaxels < 4)
                {
                    isConverged = false;//天线高有问题或者是卫星数不满足要求
                    break;
                }
                N = B.Transpose() * PQQ * B;
                ATl = B.Transpose() * PQQ * l;
                // Unweighted ATl, used only for the plain RMS that rescales misclosures on the
                // next pass.
                ATlTot = B.Transpose() * l;

                dX = new Matrix();
                try
                {
                    // A singular N throws here and is caught below as non-convergence.
                    Matrix latestDou = N.InvertGaussJordan();
                    dX = latestDou * ATl;
                    po.x += dX[0, 0];
                    po.y += dX[1, 0];
                    po.z += dX[2, 0];

                    double dt = Math.Sqrt(dX[0, 0] * dX[0, 0] + dX[1, 0] * dX[1, 0] + dX[2, 0] * dX[2, 0]);
                    x -= (ATl.Transpose() * dX)[0, 0];
                    // Unit-weight sigma from the weighted residual sum with n − 3 degrees of
                    // freedom. Example: a residual sum of 0.0004 over 7 rows gives √(0.0004 / 4) =
                    // 0.01.
                    x = Math.Sqrt(x / (tempmaxels - 3));
                    // Covariance of the position is the inverse normal matrix scaled by the sigma
                    // squared.
                    Q = latestDou * x * x;

                    epRMS -= (ATlTot.Transpose() * dX)[0, 0];
                    epRMS = Math.Sqrt(epRMS / tempmaxels);
                    maxCos0 = epRMS;

                    // Converged once the correction length drops below 0.001; the position of this
                    // pass is kept.
                    if (dt < 0.001)
                    {
                        isConverged = true;
                        break;
                    }
                }
                catch (Exception)
                {
                    isConverged = false;
                    break;
                }

                // Outlier removal only runs on passes that did not converge, since convergence
                // breaks out first. The row count epochi shrinks so the next pass's matrices match
                // the list.
                for (int n1 = 0; n1 < list2.Count; n1++)
                {
                    int n = userlist.BinarySearch(list2[n1]);
                    if (n >=0)
                    {
                        userlist.RemoveAt(n);
                        epochi--;
                        PQQ = PQQ.Submatrix(n, n);
                    }
                }
            }

            if (!isConverged)
                return false;

            // Converts the covariance to a local north, east and up frame so that the horizontal
            // and vertical standard deviations can be read off its diagonal.
            GeoPosition geore = po.ConvertToGeoPosition();
            Matrix QQQ = PositionTransform.GetXYZToxyHDiffMatrix(geore);
            Matrix norQB3 = (QQQ * Q) * QQQ.Transpose();

            epochResult.Gt = sdould.EpochTime.Clone();
            epochResult.SatNum = (ushort)tempmaxels;
            // Stored as unsigned shorts in tenths of a millimetre when the input is in metres.
            // Example: an RMS of 0.0123 becomes 123; values above 6.5535 do not fit the range.
            epochResult.Rms = (ushort)(epRMS * 1000.0 * 10.0);
            epochResult.Std_Hori = (ushort)(Math.Sqrt(norQB3[0, 0] + norQB3[1, 1]) * 1000 * 10);
            epochResult.Std_Ver = (ushort)(Math.Sqrt(norQB3[2, 2]) * 1000 * 10);

            double my_N = 0, my_E = 0, my_U = 0;
            // Projects the geodetic result into the project's datum and grid for the N, E and U
            // fields.
            Coord.BLHtoxyh(Dynamicline.ProDoc.ProInfo.myDatumPar, Dynamicline.ProDoc.ProInfo.myTempPar, geore.b, geore.l, geore.h, ref my_N, ref my_E, ref my_U);
            epochResult.b = geore.b;
            epochResult.l = geore.l;
            epochResult.h = geore.h;
            epochResult.N = (float)my_N;
            epochResult.E = (float)my_E;
            epochResult.U = (float)my_U;

            epochResult.ptName = shortName;
            // Writes back through the ref parameter, so a caller passing the same variable each
            // epoch starts the next epoch from this result.
            myApproximatePosition = po.Clone();
            return true;
        }
        /// <summary>
        /// 根据基线长度及是否有L2观测值选择解算模式
        /// </summary>
        public void SelectSolveMode()
        {
            // Index 5 of each file's observation-type table is used as the L2 indicator, and both
            // files must have it.
            bool isHaveL2 = Dynamicline.RefObsfile.OFileHeader.GPSObsType[5] != 0 && Dynamicline.MovObsfile.OFileHeader.GPSObsType[5] != 0;
            // Short lines use L1 or L1L2, long lines use L1 or Lc. Example: LineLength 8000 with
            // LcModeDistance 10000 and L2 in both files gives L1L2; a LineLength of 12000 would
            // give Lc.
            if (Dynamicline.LineLength < Dynamicline.SolveConfig.LcModeDistance)
            {
                if (!isHaveL2)
                    this.mode = StaticSloveMode.L1;
                else
                    this.mode = StaticSloveMode.L1L2;
            }
            else
            {
                if (!isHaveL2)
                    this.mode = StaticSloveMode.L1;
                else
                    this.mode = StaticSloveMode.Lc;
            }
            // Stored on the result manager as well, so results are tagged with the mode that
            // produced them.
            mStaticResultManage.SolveMode = this.mode;
        }
        #endregion
        #endregion
    }
}
