/*
 * Holds a static GPS baseline between a reference and a moving observation file, together with its
 * solve settings, its solve results and the quality check run on them. SloveStaticLine and
 * SloveStaticLineEx swap in a fresh StaticResultManage and hand the line to
 * StaticSolveAd_DiffInTime. If the solver throws, they restore the previous results.
 * CheckSolveResult reads the result from GetLastResult and compares its deviations, ratio and FCB
 * against limits chosen by the project's QcStandard. It writes both a text report and the figures
 * back into SolveResultManage. ChangeDirection reverses the line and keeps the project's repeat
 * and loop lists in step, while the result classes serialize themselves by named keys, with
 * defaults for some keys that may be absent.
 */
using System;
using PostProcess.Properties;
using GPSData;
using System.Collections.Generic;
using Algorithm;
using System.Windows.Forms;

namespace PostProcess
{
    [Serializable]
    public class StaticLine : BaseLine
    {
        /// <summary>
        /// Settings that the solve and the check read, among them MinRatio, the two X2 check
        /// coefficients and the UsedSystem flags tested in checkOnlyHaveBeidouData.
        /// </summary>
        public StaticSloveConfig SolveConfig = new StaticSloveConfig();
        /// <summary>
        /// Replaced by a new instance at the start of each solve, so ChangeDirection and
        /// CheckSolveResult always work on whichever instance is current.
        /// </summary>
        public StaticResultManage SolveResultManage = new StaticResultManage();
        /// <summary>
        /// Set to the current local time text only by a successful SloveStaticLineEx, or when
        /// deserialized data lacks the key; it stays empty otherwise.
        /// </summary>
        public string BlSolveTime = "";

        /// <summary>
        /// Passes both observation files and the owning project to BaseLine; the solve config and
        /// the result manager start as fresh instances from the field initializers.
        /// </summary>
        public StaticLine(ObsFile refObsfile, ObsFile movObsfile, PostProjectDoc ProDoc)
            : base(refObsfile, movObsfile, ProDoc)
        {
        }

        #region 基线操作
        /// <summary>
        /// 将起始点变为终止点
        /// </summary>
        public override void ChangeDirection()
        {
            //基线名称变化
            string OldLineName = LineName;
            // OldLineName is captured before LineName changes because the list updates below must
            // still find entries carrying the old name; for example, line A-B becomes B-A.
            string NewLineName = MovObsfileName + "-" + RefObsfileName;
            string newPath = System.IO.Path.GetDirectoryName(BsProjectPath)
                + "\\" + NewLineName + ".zbl";
            // The saved file is moved only if it exists, but BsProjectPath points at the new name
            // either way, so an unsaved line will later be written under the new name. File.Move
            // throws if a file already sits at newPath, and then none of the steps below run.
            if (System.IO.File.Exists(BsProjectPath))
            {
                System.IO.File.Move(BsProjectPath, newPath);
            }
            BsProjectPath = newPath;

            // The station names are swapped through a temporary so that reference and moving trade
            // places.
            string tmpname = RefObsfileName;
            RefObsfileName = MovObsfileName;
            MovObsfileName = tmpname;

            LineName = NewLineName;

            //修改解算结果
            if (SolveResultManage.IsHaveSolved)
            {
                // Reversing the line reverses its vector, so every stored result has DX, DY and DZ
                // negated; for example, (100, -20, 5) becomes (-100, 20, -5). Nothing is changed
                // when the line has not been solved.
                for (int i = 0; i < SolveResultManage.StaticResultList.Count; i++)
                {
                    SolveResultManage.StaticResultList[i].DX *= -1;
                    SolveResultManage.StaticResultList[i].DY *= -1;
                    SolveResultManage.StaticResultList[i].DZ *= -1;
                }
            }


            // Repeat-baseline groups hold only names, so renaming the matching entries is all they
            // need.
            for (int i = 0; i < ProDoc.BsRepeatList.Count; i++)
            {
                for (int j = 0; j < ProDoc.BsRepeatList[i].RepeateBSNameList.Count; j++)
                {
                    if (ProDoc.BsRepeatList[i].RepeateBSNameList[j] == OldLineName)
                    {
                        ProDoc.BsRepeatList[i].RepeateBSNameList[j] = NewLineName;
                    }
                }
            }

            // Each loop cell lists its baselines by name with one nFlag entry per name. The
            // matching name is replaced and its nFlag is negated in the same step, in line with
            // the negated vector.
            for (int i = 0; i < ProDoc.SynchLoopList.Count; i++)
            {
                for (int j = 0; j < ProDoc.SynchLoopList[i].CelList.Count; j++)
                {
                    for (int k = 0; k < ProDoc.SynchLoopList[i].CelList[j].ThreeBSNames.Count; k++)
                    {
                        if (ProDoc.SynchLoopList[i].CelList[j].ThreeBSNames[k] == OldLineName)
                        {
                            ProDoc.SynchLoopList[i].CelList[j].ThreeBSNames[k] = NewLineName;
                            ProDoc.SynchLoopList[i].CelList[j].nFlag[k] *= -1;
                        }
                    }
                }
            }

            // Asynchronous loops get the same rename and nFlag negation as the synchronous loops
            // above.
            for (int i = 0; i < ProDoc.AsynchLoopList.Count; i++)
            {
                for (int j = 0; j < ProDoc.AsynchLoopList[i].CelList.Count; j++)
                {
                    for (int k = 0; k < ProDoc.AsynchLoopList[i].CelList[j].ThreeBSNames.Count; k++)
                    {
                        if (ProDoc.AsynchLoopList[i].CelList[j].ThreeBSNames[k] == OldLineName)
                        {
                            ProDoc.AsynchLoopList[i].CelList[j].ThreeBSNames[k] = NewLineName;
                            ProDoc.AsynchLoopList[i].CelList[j].nFlag[k] *= -1;
                        }
                    }
                }

            }
        }
        #endregion

        /// <summary>
        /// 解算静态基线
        /// </summary>
        public void SloveStaticLine()
        {
            // The method starts from an empty manager, so if the previous results were never
            // solved, a failure leaves an empty manager behind.
            StaticResultManage OldSloveResult = new StaticResultManage();
            if (SolveResultManage.IsHaveSolved)
            {
                OldSloveResult = SolveResultManage;
            }

            // The fresh manager is put in place before the solver is built from this line, so
            // nothing from the last solve remains on the line while the solver runs.
            SolveResultManage = new StaticResultManage();

            StaticSolveAd_DiffInTime staticSolve =
               new StaticSolveAd_DiffInTime(this);

            try
            {
                // When only BeiDou data or settings are found, the line is marked unsolved with
                // IsOnlyBeidouData set, and the method returns without solving. The previous
                // results are not restored on this path.
                if (checkOnlyHaveBeidouData())
                {
                    this.SolveResultManage.IsHaveSolved = false;
                    this.SolveResultManage.IsOnlyBeidouData = true;
                    return;
                }

                // Both epoch lists are passed as null and the first argument is false.
                // IsHaveSolved is set only if SolveStaticLine returns without throwing.
                staticSolve.SolveStaticLine(false, (List<EpochObserv>)null, (List<EpochObserv>)null);
                SolveResultManage.IsHaveSolved = true;


            }
            catch (Exception)
            {

                // Any exception is reported with the line name through the solver's message
                // output. The saved manager is then put back, so a failed re-solve keeps the
                // earlier solved results.
                staticSolve.OutPutMessage(Resources.strSolveFailed + ' ' + LineName, ProInfoType.Error);
                SolveResultManage = OldSloveResult;
            }

        }

        /// <summary>
        /// 扩展解算静态基线
        /// </summary>
        public bool SloveStaticLineEx()
        {
            // Uses the same save-and-restore pattern as SloveStaticLine, but has no BeiDou-only
            // check and returns a success flag to the caller.
            StaticResultManage OldSloveResult = new StaticResultManage();
            if (SolveResultManage.IsHaveSolved)
            {
                OldSloveResult = SolveResultManage;
            }

            SolveResultManage = new StaticResultManage();

            StaticSolveAd_DiffInTime staticSolve =
               new StaticSolveAd_DiffInTime(this);

            try
            {
                staticSolve.SolveStaticLine(false, null, null);
                SolveResultManage.IsHaveSolved = true;

                // The solve time is recorded only on success, as DateTime.Now in the current
                // culture's default text format.
                BlSolveTime = DateTime.Now.ToString();
            }
            catch (Exception)
            {

                // On failure the earlier results come back, and false tells the caller that
                // nothing new was solved.
                staticSolve.OutPutMessage(Resources.strSolveFailed + "  " + LineName, ProInfoType.Error);
                SolveResultManage = OldSloveResult;
                return false;
            }


            return true;
        }

        /// <summary>
        /// 基线质检
        /// </summary>
        /// <param name="outMessage"></param>
        public void CheckSolveResult(out string outMessage)
        {
            // Eligibility starts true and any failed test turns it false, so the line passes only
            // if every test it runs passes.
            bool IfEligible = true;
            string message = "";
            outMessage = "";

            // The enum value is compared as an int. Values 1, 3, 4, 5 and 6 test the baseline
            // length deviation; 2 and 13 test the horizontal and vertical deviations; 0 tests the
            // position deviation. Any other value skips the deviation test, leaving only ratio and
            // FCB to decide.
            int QcStandard = (int)ProDoc.ProInfo.QcStandard;
            StaticSloveBaseResult result = SolveResultManage.GetLastResult();
            // With no result, the method returns with an empty message and leaves
            // SolveResultManage as it was.
            if (result == null)
            {
                IfEligible = false;
                return;
            }

            // Every figure and limit starts at zero, and those the chosen standard does not
            // compute are stored as zero at the end.
            double StdLength = 0;
            double StdLengthlimit = 0;

            double Stdpos = 0;
            double Stdposlimit = 0;

            double StdposHorizontal = 0;
            double StdposHorizontallimit = 0;

            double StdposVertical = 0;
            double StdposVerticallimit = 0;


            
            // 基线长度质检
            if (QcStandard == 1)
            {
                // The limit is sqrt(A² + (L·B·1e-6)²): a fixed part plus a part proportional to
                // length in millionths. For example, A = 0.005 m, B = 1 and L = 10000 m give
                // sqrt(0.000025 + 0.0001) ≈ 0.0112 m.
                StdLengthlimit = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(result.Linelength * ProDoc.ProInfo.m_dBaselineB * 1e-6, 2));

                StdLength = result.StdLength;
                // A NaN deviation is failed explicitly, since every comparison with NaN is false
                // and would otherwise take the passing branch.
                if (StdLength >= StdLengthlimit || double.IsNaN(StdLength))
                {
                    IfEligible = false;
                    // The "#####.0000" format drops the leading zero, so a limit of 0.0112 prints
                    // as .0112, while the deviation itself prints as 0.0112.
                    message += Resources.strBaselineLengthStd + ": " + StdLength.ToString("####0.0000") + "(>=" + StdLengthlimit.ToString("#####.0000") + ")m";
                }
                else
                {
                    message += Resources.strBaselineLengthStd + ": " + StdLength.ToString("####0.0000") + "(<" + StdLengthlimit.ToString("#####.0000") + ")m";
                }

            }
            //基线精度质检
            else if (QcStandard == 2 || QcStandard==13)
            {
                // Both limits come straight from the project settings, with no length-dependent
                // term.
                StdposHorizontallimit = ProDoc.ProInfo.MaxPosHorizontalStd;
                StdposVerticallimit = ProDoc.ProInfo.MaxPosVerticalStd;

                // The horizontal deviation combines the first two diagonal variances of DxyH; for
                // example, 0.0009 and 0.0016 give sqrt(0.0025) = 0.05 m. The vertical deviation
                // uses the third diagonal alone.
                StdposHorizontal = Math.Sqrt(result.DxyH[0, 0] + result.DxyH[1, 1]);
                StdposVertical = Math.Sqrt(result.DxyH[2, 2]);

                // Horizontal and vertical are checked separately and both appear in the message;
                // failing either one makes the line ineligible.
                if (StdposHorizontal >= StdposHorizontallimit || double.IsNaN(StdposHorizontal))
                {
                    IfEligible = false;
                    message += Resources.strBaselineHorizontalStd + ": " + StdposHorizontal.ToString("####0.0000") + "(>=" + StdposHorizontallimit.ToString("####0.0000") + ")m";
                }
                else
                {
                    message += Resources.strBaselineHorizontalStd + ": " + StdposHorizontal.ToString("####0.0000") + "(<" + StdposHorizontallimit.ToString("####0.0000") + ")m";
                }

                if (StdposVertical >= StdposVerticallimit || double.IsNaN(StdposVertical))
                {
                    IfEligible = false;
                    message += Resources.strBaselineVerticalStd + ": " + StdposVertical.ToString("####0.0000") + "(>=" + StdposVerticallimit.ToString("####0.0000") + ")m";
                }
                else
                {
                    message += Resources.strBaselineVerticalStd + ": " + StdposVertical.ToString("####0.0000") + "(<" + StdposVerticallimit.ToString("####0.0000") + ")m";
                }
                
            }
            else if (QcStandard == 0)
            {
                // Uses the same form as the length limit, but with MaxPosStd and MaxRelativeStd.
                // For example, 0.01 m and 2 over 5000 m give sqrt(0.0001 + 0.0001) ≈ 0.0141 m.
                Stdposlimit = Math.Sqrt(Math.Pow(ProDoc.ProInfo.MaxPosStd, 2) + Math.Pow(result.Linelength * ProDoc.ProInfo.MaxRelativeStd * 1e-6, 2));

                Stdpos = result.StdPos;
                if (Stdpos >= Stdposlimit || double.IsNaN(Stdpos))
                {
                    IfEligible = false;
                    message += Resources.strPostionStd + ": " + Stdpos.ToString("####0.0000") + "(>=" + Stdposlimit.ToString("####0.0000") + ")m";
                }
                else
                {
                    message += Resources.strPostionStd + ": " + Stdpos.ToString("####0.0000") + "(<" + Stdposlimit.ToString("####0.0000") + ")m";
                }
            }
            else if (QcStandard == 3)
            {

                // Standards 3 and 4, and 5 and 6 below, use the same limit formula and the same >=
                // comparison on StdLength as standard 1.
                StdLengthlimit = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(result.Linelength * ProDoc.ProInfo.m_dBaselineB * 1e-6, 2));

                StdLength = result.StdLength;
                if (StdLength >= StdLengthlimit)
                {
                    IfEligible = false;
                    message += Resources.strBaselineLengthStd + ": " + StdLength.ToString("####0.0000") + "(>=" + StdLengthlimit.ToString("#####.0000") + ")m";
                }
                else
                {
                    message += Resources.strBaselineLengthStd + ": " + StdLength.ToString("####0.0000") + "(<" + StdLengthlimit.ToString("#####.0000") + ")m";
                }
            }
            else if (QcStandard == 4)
            {
                
                StdLengthlimit = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(result.Linelength * ProDoc.ProInfo.m_dBaselineB * 1e-6, 2));

                StdLength = result.StdLength;
                if (StdLength >= StdLengthlimit)
                {
                    IfEligible = false;
                    message += Resources.strBaselineLengthStd + ": " + StdLength.ToString("####0.0000") + "(>=" + StdLengthlimit.ToString("#####.0000") + ")m";
                }
                else
                {
                    message += Resources.strBaselineLengthStd + ": " + StdLength.ToString("####0.0000") + "(<" + StdLengthlimit.ToString("#####.0000") + ")m";
                }
            }
            else if (QcStandard == 5 || QcStandard == 6)
            {
                
                StdLengthlimit = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(result.Linelength * ProDoc.ProInfo.m_dBaselineB * 1e-6, 2));

                StdLength = result.StdLength;
                if (StdLength >= StdLengthlimit)
                {
                    IfEligible = false;
                    message += Resources.strBaselineLengthStd + ": " + StdLength.ToString("####0.0000") + "(>=" + StdLengthlimit.ToString("#####.0000") + ")m";
                }
                else
                {
                    message += Resources.strBaselineLengthStd + ": " + StdLength.ToString("####0.0000") + "(<" + StdLengthlimit.ToString("#####.0000") + ")m";
                }
            }

            // Ratio is tested only for fixed results; for float and other results, ratio and
            // ratiolimit stay at zero. The test fails at equality, so a ratio of 3.0 against a
            // MinRatio of 3.0 does not pass.
            double ratio = 0;
            double ratiolimit = 0;
            ratio = 0;
            ratiolimit = 0;
            if (result is StaticSloveFixedResult)
            {
                ratio = ((StaticSloveFixedResult)result).Ratio;
                ratiolimit = SolveConfig.MinRatio;
                if (ratio <= ratiolimit)
                {
                    IfEligible = false;
                    message += " Ratio:" + ratio.ToString("##0.0") + "(<=" + ratiolimit.ToString("##0.0") + ")";
                }
                else
                {
                    message += " Ratio:" + ratio.ToString("##0.0") + "(>" + ratiolimit.ToString("##0.0") + ")";
                }
            }

            // RMS is reported but not tested.
            message +=  " RMS:" + result.Rms.ToString("####0.0000") + "m";


            double FCB = 0;
            double FCBLimitMax = 0;
            // The FCB limit defaults to DoubleX2CheckCoef and switches to SingleX2CheckCoef for
            // the L1, L2 and L1L2 modes; a value at or above the limit fails.
            FCB = result.FCB;
            FCBLimitMax = SolveConfig.DoubleX2CheckCoef;

            if (result.SolveMode == StaticSloveMode.L1
              || result.SolveMode == StaticSloveMode.L2
              || result.SolveMode == StaticSloveMode.L1L2)
            {
                FCBLimitMax = SolveConfig.SingleX2CheckCoef;
            }

            if (FCB >= FCBLimitMax)
            {
                IfEligible = false;
                message += Resources.strx2Testing + FCB.ToString("##0.0") + "(>=" + FCBLimitMax.ToString("##0.0") + ")";
            }
            else
            {
                message += Resources.strx2Testing + FCB.ToString("##0.0") + "(<" + FCBLimitMax.ToString("##0.0") + ")";
            }

            // The headline names the mode and the kind of result. A result of none of the three
            // listed types gets only the finished text, without the mode.
            string outstrings = Resources.strSolveFinished;
            if (result is StaticSloveFixedResult)
            {
                outstrings += result.SolveMode.ToString() + Resources.strFixed;
            }
            else if (result is StaticSloveFloatResult)
            {
                outstrings += result.SolveMode.ToString() + Resources.strFloat;
            }
            else if (result is StaticSloveTriResult)
            {
                outstrings += result.SolveMode.ToString() + Resources.strTriple;
            }
            outstrings += ". ";

            // The final layout is the headline, then each check in the order it ran, then a pass
            // or fail verdict.
            message = outstrings + message + ". ";

            if (IfEligible == true)
            {
                message += Resources.strTestPassed;
            }
            else
            {
                message += Resources.strTestNotPassed;
            }

            outMessage = message;


            // Every figure is copied into SolveResultManage, including zeros for checks the
            // standard skipped, so QcStandard tells a reader which figures apply.
            SolveResultManage.SolveMode = result.SolveMode;
            SolveResultManage.QcStandard = QcStandard;

            SolveResultManage.ratio = ratio;
            SolveResultManage.ratiolimit = ratiolimit;

            SolveResultManage.FCB = FCB;
            SolveResultManage.FCBLimitMax = FCBLimitMax;

            SolveResultManage.StdLength = StdLength;
            SolveResultManage.StdLengthlimit = StdLengthlimit;


            SolveResultManage.StdposHorizontal = StdposHorizontal;
            SolveResultManage.StdposHorizontallimit = StdposHorizontallimit;

            SolveResultManage.StdposVertical = StdposVertical;
            SolveResultManage.StdposVerticallimit = StdposVerticallimit;


            SolveResultManage.Stdpos = Stdpos;
            SolveResultManage.Stdposlimit = Stdposlimit;

            SolveResultManage.IsEligible = IfEligible;

        }



        #region 序列化

        /// <summary>
        /// Reads the keys that WriteObjectData writes, after BaseLine restores its own state.
        /// SolveConfig and SolveResultManage must be present. A missing BlSolveTime makes GetString
        /// throw, and the current time is used instead.
        /// </summary>
        public StaticLine(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            //解算配置
            this.SolveConfig = (StaticSloveConfig)info.GetValue("SolveConfig", typeof(StaticSloveConfig));
            this.SolveResultManage = (StaticResultManage)info.GetValue("SolveResultManage", typeof(StaticResultManage));

            try
            {
                BlSolveTime = info.GetString("BlSolveTime");
            }
            catch
            {
                BlSolveTime = DateTime.Now.ToString();
            }

        }
        /// <summary>
        /// Writes this class's own keys; the names must match those read in the constructor above.
        /// </summary>
        protected override void WriteObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext cxt)
        {
            //解算配置
            info.AddValue("SolveConfig", this.SolveConfig);
            //解算信息
            info.AddValue("SolveResultManage", this.SolveResultManage);
            info.AddValue("BlSolveTime", BlSolveTime);

        }
        #endregion

        /// <summary>
        /// 检查是否有且只有北斗数据
        /// </summary>
        /// <returns></returns>
        public bool checkOnlyHaveBeidouData()
        {
            // Returns true as soon as any of four checks holds: both observation files hold only
            // BeiDou data; both files' satellite tracks are only BeiDou; the line's own tracks are
            // only BeiDou; or UsedSystem enables index 2 alone. The first two checks need both
            // files to agree, so one file alone is not enough.
            if (this.RefObsfile.SatetrackList.isOnlyHaveBeidouData()
                && this.MovObsfile.SatetrackList.isOnlyHaveBeidouData())
            {
                //观测文件中只有北斗数据
                return true;
            }
            else if (this.RefObsfile.SatetrackList.isOnlyHaveSateTrackBeidou()
                && this.MovObsfile.SatetrackList.isOnlyHaveSateTrackBeidou())
            {
                //观测文件的卫星轨迹中只有北斗卫星
                return true;
            }
            else if (this.SatetrackList.isOnlyHaveSateTrackBeidou())
            {
                //基线的卫星轨迹中只有北斗卫星
                return true;
            }
            else if (this.SolveConfig.UsedSystem[0] == 0
                    && this.SolveConfig.UsedSystem[1] == 0
                    && this.SolveConfig.UsedSystem[2] == 1
                    && this.SolveConfig.UsedSystem[3] == 0)
            {
                //配置中只使用北斗
                return true;
            }

            return false;
        }

    }

    /// <summary>
    /// 静态解算结果
    /// </summary>
    [Serializable]
    public class StaticSloveBaseResult : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// The mode the result was solved in; CheckSolveResult uses it for the FCB limit and the
        /// report headline.
        /// </summary>
        public StaticSloveMode SolveMode; //解算模式
        /// <summary>
        /// Vector components that ChangeDirection negates when the line is reversed.
        /// </summary>
        public double DX;
        public double DY;
        public double DZ;
        public double Linelength;   //解算基线向量长度
        public double Linelength_Hori;  // 水平(X Y 方向的长度)
        public double LineH;   // 高程(H 方向的长度)
        public int nFree;  //自由度

        /// <summary>
        /// CheckSolveResult tests StdPos under standard 0 and StdLength under standards 1, 3, 4, 5
        /// and 6.
        /// </summary>
        public double StdPos;  // 位置中误差 (m)
        public double StdLength;    //基线长度中误差(m)

        public Matrix DXYZ = new Matrix(3, 3);  //协方差矩阵
        /// <summary>
        /// CheckSolveResult takes the horizontal deviation from DxyH[0,0] and [1,1], and the
        /// vertical deviation from [2,2].
        /// </summary>
        public Matrix DxyH = new Matrix(3, 3);  //协方差矩阵<X Y H>

        public double RalitiveError;    //相对误差
        public double Rms;  //中误差
        public double BLAzimuth;    //方位角
        public double DE;  // E方向的坐标差
        public double DN;  // N方向的坐标差

        /// <summary>
        /// Defaults to 1. CheckSolveResult compares it against the X2 check coefficients from the
        /// solve config.
        /// </summary>
        public double FCB = 1; //卡方检验值

        public StaticSloveBaseResult()
        {
        }

        #region 序列化

        /// <summary>
        /// Reads every base key by name; any key outside a try block must be present or
        /// deserialization fails.
        /// </summary>
        public StaticSloveBaseResult(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            SolveMode = (StaticSloveMode)info.GetValue("SolveMode", typeof(StaticSloveMode));

            DX = info.GetDouble("DX");
            DY = info.GetDouble("DY");
            DZ = info.GetDouble("DZ");

            Linelength = info.GetDouble("Linelength");
            Linelength_Hori = info.GetDouble("Linelength_Hori");

            try
            {
                LineH = info.GetDouble("LineH");
            }
            catch (Exception)
            {
                // A missing LineH is rebuilt from the two lengths; for example, Linelength 5 and
                // Linelength_Hori 4 give 3. The result is never negative, and if Linelength_Hori
                // exceeded Linelength the root would be NaN.
                LineH = Math.Sqrt(Linelength * Linelength - Linelength_Hori * Linelength_Hori);
            }

            nFree = info.GetInt32("nFree");

            FCB = info.GetDouble("FCB");

            DXYZ = (Matrix)info.GetValue("DXYZ", typeof(Matrix));

            StdPos = info.GetDouble("StdPos");
            StdLength = info.GetDouble("StdLength");

            DxyH = (Matrix)info.GetValue("DxyH", typeof(Matrix));

            RalitiveError = info.GetDouble("RalitiveError");

            Rms = info.GetDouble("Rms");

            try
            {
                // BLAzimuth, DE and DN fall back to zero when absent.
                BLAzimuth = info.GetDouble("BLAzimuth");
            }
            catch
            {
                BLAzimuth = 0;
            }

            try
            {
                DE = info.GetDouble("DE");
                DN = info.GetDouble("DN");
            }
            catch
            {
                DE = DN = 0;
            }
        }

        /// <summary>
        /// Writes every base key, then calls WriteObjectData so that subclasses append their own
        /// keys to the same info.
        /// </summary>
        public void GetObjectData(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("SolveMode", SolveMode);
            info.AddValue("DX", DX);
            info.AddValue("DY", DY);
            info.AddValue("DZ", DZ);
            info.AddValue("Linelength", Linelength);
            info.AddValue("Linelength_Hori", Linelength_Hori);
            info.AddValue("LineH", LineH);
            info.AddValue("nFree", nFree);
            info.AddValue("FCB", FCB);

            info.AddValue("DXYZ", DXYZ);

            info.AddValue("StdPos", StdPos);
            info.AddValue("StdLength", StdLength);

            info.AddValue("DxyH", DxyH);

            info.AddValue("RalitiveError", RalitiveError);

            info.AddValue("Rms", Rms);
            info.AddValue("BLAzimuth", BLAzimuth);
            info.AddValue("DE", DE);
            info.AddValue("DN", DN);

            WriteObjectData(info, context);
        }
        /// <summary>
        /// Empty in the base class; the float and fixed results override it with their extra
        /// members.
        /// </summary>
        protected virtual void WriteObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext cxt)
        {

        }
        #endregion
    }

    /// <summary>
    /// 模糊度解算结果
    /// </summary>
    [Serializable]
    public class AmresultInfo : System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Prn and the two indexes default to -1 and the two ambiguity values to NaN, so unset
        /// entries differ from computed ones.
        /// </summary>
        public int Prn = -1;
        public int StartIndex = -1;
        public int EndIndex = -1;
        public GPStime StartGpsTime=new GPStime();
        public GPStime EndGpsTime=new GPStime();
        public double CombinRms; //大波长的RMS
        public double L2Rms; //L2频率的RMS
        public int RelatedCombinObsNum; //相关双差观测值个数
        public int RelatedL2ObsNum; //相关双差观测值个数
        public int DeletedCombinObsNum; //探测到的粗差个数
        public int DeletedL2ObsNum; //探测到的粗差个数

        public double NCombinCalued = double.NaN;//大波长的双差模糊度值
        public double N2Calued = double.NaN;//L2上的模糊度值


        #region 序列化

        public AmresultInfo()
        { 
        
        }

        /// <summary>
        /// Every key is required; none has a fallback.
        /// </summary>
        public AmresultInfo(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            Prn = info.GetInt32("Prn");
            StartIndex = info.GetInt32("StartIndex");
            EndIndex = info.GetInt32("EndIndex");
            StartGpsTime = (GPStime)info.GetValue("StartGpsTime", typeof(GPStime));
            EndGpsTime = (GPStime)info.GetValue("EndGpsTime", typeof(GPStime));
            CombinRms = info.GetDouble("CombinRms");
            L2Rms = info.GetDouble("L2Rms");
            RelatedCombinObsNum = info.GetInt32("RelatedCombinObsNum");
            RelatedL2ObsNum = info.GetInt32("RelatedL2ObsNum");
            DeletedCombinObsNum = info.GetInt32("DeletedCombinObsNum");
            DeletedL2ObsNum = info.GetInt32("DeletedL2ObsNum");

            NCombinCalued = info.GetDouble("NCombinCalued");
            N2Calued = info.GetDouble("N2Calued");
        }

        public void GetObjectData(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Prn", Prn);
            info.AddValue("StartIndex", StartIndex);
            info.AddValue("EndIndex", EndIndex);
            info.AddValue("StartGpsTime", StartGpsTime);
            info.AddValue("EndGpsTime", EndGpsTime);
            info.AddValue("CombinRms", CombinRms);
            info.AddValue("L2Rms", L2Rms);
            info.AddValue("RelatedCombinObsNum", RelatedCombinObsNum);
            info.AddValue("RelatedL2ObsNum", RelatedL2ObsNum);
            info.AddValue("DeletedCombinObsNum", DeletedCombinObsNum);
            info.AddValue("DeletedL2ObsNum", DeletedL2ObsNum);

            info.AddValue("NCombinCalued", NCombinCalued);
            info.AddValue("N2Calued", N2Calued);
        }
        #endregion
    }

    /// <summary>
    /// 浮动解
    /// </summary>
    [Serializable]
    public class StaticSloveFloatResult : StaticSloveBaseResult, System.Runtime.Serialization.ISerializable
    {

        /// <summary>
        /// These three members are serialized through WriteObjectData, after the base keys.
        /// </summary>
        public List<AmresultInfo> AmFloatList = new List<AmresultInfo>();  //浮点解模糊度信息 
        public Matrix DAm = new Matrix(); //模糊度的标准差
        public ResidualList Reslist = new ResidualList();

        public StaticSloveFloatResult()
        {
        }
        /// <summary>
        /// Copies the base fields of an existing result into a new float result; the ambiguity
        /// list, DAm and Reslist start empty.
        /// </summary>
        public StaticSloveFloatResult(StaticSloveBaseResult data)
        {
            SolveMode = data.SolveMode;
            DX = data.DX;
            DY = data.DY;
            DZ = data.DZ;
            Linelength = data.Linelength;
            Linelength_Hori = data.Linelength_Hori;
            LineH = data.LineH;
            nFree = data.nFree;
            FCB = data.FCB;
            DXYZ = data.DXYZ;
            StdPos = data.StdPos;
            StdLength = data.StdLength;
            DxyH = data.DxyH;

            RalitiveError = data.RalitiveError;

            Rms = data.Rms;
            BLAzimuth = data.BLAzimuth;
            DE = data.DE;
            DN = data.DN;


        }

        #region 序列化

        /// <summary>
        /// The base constructor reads the base keys first; then the three float-only keys are read,
        /// all of them required.
        /// </summary>
        public StaticSloveFloatResult(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            AmFloatList = (List<AmresultInfo>)info.GetValue("AmFloatList", typeof(List<AmresultInfo>));
            DAm = (Matrix)info.GetValue("DAm", typeof(Matrix));
            Reslist = (ResidualList)info.GetValue("Reslist", typeof(ResidualList));

        }

        protected override void WriteObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext cxt)
        {
            info.AddValue("AmFloatList", AmFloatList);
            info.AddValue("DAm", DAm);
            info.AddValue("Reslist", Reslist);

        }
        #endregion
    }

    /// <summary>
    /// StaticSloveFixedResult  固定解
    /// </summary>
    [Serializable]
    public class StaticSloveFixedResult : StaticSloveBaseResult
    {
        /// <summary>
        /// The value that CheckSolveResult tests against MinRatio for fixed results.
        /// </summary>
        public double Ratio;    // 平方差的比

        public List<AmresultInfo> AmFixedList = new List<AmresultInfo>(); //固定解模糊度信息
        public ResidualList Reslist = new ResidualList();

        public StaticSloveFixedResult()
        {
        }
        /// <summary>
        /// Performs the same field copy as the float result; Ratio stays 0 and both lists start
        /// empty.
        /// </summary>
        public StaticSloveFixedResult(StaticSloveBaseResult data)
        {
            SolveMode = data.SolveMode;
            DX = data.DX;
            DY = data.DY;
            DZ = data.DZ;
            Linelength = data.Linelength;
            Linelength_Hori = data.Linelength_Hori;
            LineH = data.LineH;
            nFree = data.nFree;
            FCB = data.FCB;
            DXYZ = data.DXYZ;
            StdPos = data.StdPos;
            StdLength = data.StdLength;
            DxyH = data.DxyH;

            RalitiveError = data.RalitiveError;

            Rms = data.Rms;
            BLAzimuth = data.BLAzimuth;
            DE = data.DE;
            DN = data.DN;
        }

        #region 序列化

        /// <summary>
        /// Reads Ratio, AmFixedList and Reslist after the base keys; all three are required.
        /// </summary>
        public StaticSloveFixedResult(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            Ratio = info.GetDouble("Ratio");

            AmFixedList = (List<AmresultInfo>)info.GetValue("AmFixedList", typeof(List<AmresultInfo>));
            Reslist= (ResidualList)info.GetValue("Reslist", typeof(ResidualList));
        }
        /// <summary>
        /// The key names here must match those read by the deserialization constructor above.
        /// </summary>
        protected override void WriteObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext cxt)
        {

            info.AddValue("Ratio", Ratio);

            info.AddValue("AmFixedList", AmFixedList);
            info.AddValue("Reslist", Reslist);
        }
        #endregion
    }
}
