/*
 * Turns a reference-station and moving-station observation pair into kinematic positions, using
 * one of three routes: epoch pairing handed to RTDSolve, a forward and backward PPK run through
 * ARTK, or a stop-and-go run that averages PPK epochs for each stop. SolveDynamicLineInter first
 * loads shared broadcast ephemeris and atmosphere settings into static holders and then picks the
 * mode. The PPK path reads and filters epochs, matches each rover epoch to a base epoch in a
 * forward pass, and replays those matches in reverse. It then combines both passes into a result
 * file and turns each line into a OneRTKResult stored on the baseline. Stop-and-go then slices
 * those records by each stop's start and end times, removes outliers per axis and averages what is
 * left. The instance lists and the fj cursor are shared across these steps, so PPKSolveLineEx
 * resets them before each run, while ComObsList is only ever appended to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using GPSData;
using System.Windows.Forms;
using Position;
using QUADATIA.CoordLib;

namespace PostProcess
{
    ///基线处理过程实现
    public class DynamicSlove
    {
        /// ///////////////////////////参数///////////////////////////
        /// <summary>
        /// 动态基线
        /// </summary>
        public DynamicLine Dynamicline;
        /// <summary>
        /// 进度信息和过程信息中一些输出语句是否要显示（易于进行判断）
        /// </summary>
        public bool isOutPutMsgOrStep = true;
        /// <summary>
        /// 选择的动态解算方式（因为在进行解算配置时解算方式可以设置为自动选择状态）
        /// </summary>
        DynamicSloveMode SolvModeSelected;
        /// <summary>
        /// 探测A站卫星分布范围的一个结构体
        /// </summary>
        SpatialPosition PosA = new SpatialPosition();
        /// <summary>
        /// 能进行差分处理的一种情况下的历元数组的集合
        /// </summary>
        List<EpochObserv[]> ComObsList = new List<EpochObserv[]>();

        /// <summary>
        /// Base epochs kept by GetObeservationData after the Prn filter, in read order.
        /// ForwardPPKThread walks it through fj and records indexes into it in BaseList, so it has
        /// to stay time-ordered for the cursor search to find the right epoch.
        /// </summary>
        public List<EpochObserv> BUsedObsData = new List<EpochObserv>();

        /// <summary>
        /// Base-side ephemeris handed to ARTK.ConstructString; PPKSolveLineEx refills these from
        /// the reference file's EphInfo into new lists on each run.
        /// </summary>
        public List<NavData> BasebroadcastEphemeris = new List<NavData>();
        public List<GLONav> BaseGLOEphemeris = new List<GLONav>();
        public List<CMPNav> BaseCMPEphemeris = new List<CMPNav>();

        /// <summary>
        /// Rover epochs kept by GetObeservationData; its count drives the forward loop, the
        /// single-epoch follow-up calls, the adopeMode choice and the count passed to
        /// ARTK.CombinePPK.
        /// </summary>
        public List<EpochObserv> RoverGNSSOdata=new List<EpochObserv>();

        /// <summary>
        /// Unlike the base lists, PPKSolveLineEx assigns these straight from the moving file's
        /// EphInfo lists instead of building new ones.
        /// </summary>
        public List<NavData> RoverbroadcastEphemeris = new List<NavData>();
        public List<GLONav> RoverGLOEphemeris = new List<GLONav>();
        public List<CMPNav> RoverCMPEphemeris = new List<CMPNav>();

        /// <summary>
        /// Filled together by ForwardPPKThread, one entry per rover epoch: RovrList holds the rover
        /// index and BaseList the matched BUsedObsData index, or -1 when no base epoch was close
        /// enough. BackwardPPKThread reads both at the same index.
        /// </summary>
        public List<int> RovrList = new List<int>();
        public List<int> BaseList = new List<int>();

        /// <summary>
        /// Output path handed to every ARTK processing call and to CombinePPK; PPKSolveLineEx
        /// builds it from the project folder and the moving file name.
        /// </summary>
        public string GGAPath = string.Empty;

        /// <summary>
        /// Cursor into BUsedObsData that survives between ForwardPPKThread calls, so each rover
        /// epoch's search starts where the previous one stopped; PPKSolveLineEx resets it to 0.
        /// </summary>
        public int fj = 0;
        /// <summary>
        /// Added to every result time and passed to ARTK; PPKSolveLineEx recomputes it from its
        /// table before solving.
        /// </summary>
        public int Leapsecond = 18;
        /// <summary>
        /// Sum of bit values that getPPKSet builds from PPKUsedSystem and passes to ARTK unchanged.
        /// </summary>
        public int sys = 37;
        /// <summary>
        /// Cut-off values passed to ARTK; getPPKSet overwrites both from the PPK configuration.
        /// </summary>
        public double SNR = 20;
        public double Elevation = 10;

        /// <summary>
        /// Reference station WGS coordinates, copied in PPKSolveLineEx and passed to each ARTK
        /// processing call.
        /// </summary>
        public double Basex = 0;
        public double Basey = 0;
        public double Basez = 0;

        /// <summary>
        /// Most common rover epoch spacing from GetDt, or -1 when there are too few rover epochs to
        /// measure one.
        /// </summary>
        public double Interval = 0.0;

        ResultPos SolveResult = new ResultPos();
        ///////////////////////////参数///////////////////////////

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dynamicline">动态基线</param>
        public DynamicSlove(DynamicLine dynamicline)
        {
            // Every later step reads its files, headers, configuration and result store through
            // this baseline.
            this.Dynamicline = dynamicline;
        }

        #region 挂载在生产者消费者类型(最终选择的动态解算方式）
        /// <summary>
        /// 挂载在生产者消费者类型(最终选择的动态解算方式）
        /// </summary>
        /// <param name="AObsList"></param>
        /// <param name="BObsList"></param>
        /// <param name="path"></param>
        public void SolveDynamicLineInter(List<EpochObserv> AObsList,
            List<EpochObserv> BObsList,
            string path)
        {
            PosA = new SpatialPosition(Dynamicline.RefObsfile.ObsStation.WGSSpatialPosition);
            ////得到广播星历
            SetTrueBrodEphData();

            //设定电离层和对流层改正参数
            SetTrueIonAndTropParms();

            // The mode is chosen after the ephemeris and atmosphere setup; SelectSolveMode also
            // records the choice on SolveResultManage.
            SelectSolveMode();
            // Only the RTD route uses the lists given here; the other two routes pass null, so
            // their observations always come from the serialized project files.
            if (SolvModeSelected == DynamicSloveMode.RTD)
            {
                // RTD needs matched pairs in ComObsList; GetComData reads the project files
                // instead when either list is null.
                if (!GetComData(AObsList, BObsList))
                {
                    OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strFewComEpochData, ProInfoType.Error);
                    return;
                }
                // The moving header's stop records go along with the pairs to RTDSolve.
                new RTDSolve(Dynamicline).SolveRTDLine(ComObsList, Dynamicline.MovObsfile.OFileHeader.KinematicInfo);
            }
            else if (SolvModeSelected == DynamicSloveMode.StopAndGO)
            {
                // StopAndGoSolveLineEx runs the PPK path in StopAndGO mode and then averages per
                // stop.
                StopAndGoSolveLineEx(null, null, path);
            }
            else if (SolvModeSelected == DynamicSloveMode.RTK)
            {
                PPKSolveLineEx(null, null, path, DynamicSloveMode.RTK);
            }
        }
        #endregion

        #region 由DynamicSolveInter内部调用（由页面直接选择的解算方式）
        /// <summary>
        /// 由DynamicSolveInter内部调用（由页面直接选择的解算方式）
        /// </summary>
        /// <param name="AObsList"></param>
        /// <param name="BObsList"></param>
        /// <param name="ProjectPath"></param>
        /// <param name="SolveMode"></param>
        public void PPKSolveLineEx(List<EpochObserv> AObsList,
            List<EpochObserv> BObsList,
            string ProjectPath, DynamicSloveMode SolveMode)
        {
            ///得到解算参数
            getPPKSet();
            // All working lists are recreated so a second run on the same object starts empty.
            // Without this, the forward pass would append to RovrList and BaseList from the
            // previous run and break their index alignment.
            BUsedObsData = new List<EpochObserv>();
            BasebroadcastEphemeris = new List<NavData>();
            BaseGLOEphemeris = new List<GLONav>();
            BaseCMPEphemeris = new List<CMPNav>();
            RoverGNSSOdata = new List<EpochObserv>();
            RoverbroadcastEphemeris = new List<NavData>();
            RoverGLOEphemeris = new List<GLONav>();
            RoverCMPEphemeris = new List<CMPNav>();
            RovrList = new List<int>();
            BaseList = new List<int>();

            fj = 0;

            //基站坐标
            Basex = Dynamicline.RefObsfile.ObsStation.WGSSpatialPosition.x;
            Basey = Dynamicline.RefObsfile.ObsStation.WGSSpatialPosition.y;
            Basez = Dynamicline.RefObsfile.ObsStation.WGSSpatialPosition.z;
            // Base ephemeris is copied into new lists, so later changes to these fields leave the
            // reference file's EphInfo alone.
            BasebroadcastEphemeris = new List<NavData>(
                         Dynamicline.RefObsfile.EphInfo.GPSEphemeris);
            BaseGLOEphemeris = new List<GLONav>(
                Dynamicline.RefObsfile.EphInfo.GLOEphemeris);
            BaseCMPEphemeris = new List<CMPNav>(
                Dynamicline.RefObsfile.EphInfo.CMPEphemeris);

            //流动站星历
            RoverbroadcastEphemeris = Dynamicline.MovObsfile.EphInfo.GPSEphemeris;
            RoverGLOEphemeris = Dynamicline.MovObsfile.EphInfo.GLOEphemeris;
            RoverCMPEphemeris = Dynamicline.MovObsfile.EphInfo.CMPEphemeris;

            // Fills BUsedObsData, RoverGNSSOdata and ComObsList. False means a read failed or no
            // epoch pair matched, and the run stops after posting an error.
            if (!GetObeservationData(AObsList, BObsList))
            {
                OutPutMessage(Properties.Resources.strSolveFailed + Properties.Resources.strFewComEpochData, ProInfoType.Error);
                return;
            }

            //计算闰秒数
            GPStime ft = new GPStime();
            if (BUsedObsData.Count > 0)
            {
                // The middle base epoch stands for the whole session when picking the leap-second
                // count; with no base epochs ft keeps its default value.
                ft = BUsedObsData[BUsedObsData.Count / 2].EpochTime;
            }
            // 18 is kept when the session day is older than every table entry.
            Leapsecond = 18;

            // DT and Gap are ordered newest first, so the scan below stops at the most recent
            // entry that is not later than the session day.
            DateTime[] DT = new DateTime[18];
            int[] Gap = new int[18];
            DT[17] = DateTime.Parse("1981-07-01 00:00:00"); Gap[17] = 1;
            DT[16] = DateTime.Parse("1982-07-01 00:00:00"); Gap[16] = 2;
            DT[15] = DateTime.Parse("1983-07-01 00:00:00"); Gap[15] = 3;
            DT[14] = DateTime.Parse("1985-07-01 00:00:00"); Gap[14] = 4;
            DT[13] = DateTime.Parse("1988-01-01 00:00:00"); Gap[13] = 5;
            DT[12] = DateTime.Parse("1990-01-01 00:00:00"); Gap[12] = 6;
            DT[11] = DateTime.Parse("1991-01-01 00:00:00"); Gap[11] = 7;
            DT[10] = DateTime.Parse("1992-07-01 00:00:00"); Gap[10] = 8; 
            DT[9] = DateTime.Parse("1993-07-01 00:00:00"); Gap[9] = 9;
            DT[8] = DateTime.Parse("1994-07-01 00:00:00"); Gap[8] = 10;
            DT[7] = DateTime.Parse("1996-01-01 00:00:00"); Gap[7] = 11;
            DT[6] = DateTime.Parse("1997-07-01 00:00:00"); Gap[6] = 12;
            DT[5] = DateTime.Parse("1999-01-01 00:00:00"); Gap[5] = 13;
            DT[4] = DateTime.Parse("2006-01-01 00:00:00"); Gap[4] = 14; 
            DT[3] = DateTime.Parse("2009-01-01 00:00:00"); Gap[3] = 15;
            DT[2] = DateTime.Parse("2012-07-01 00:00:00"); Gap[2] = 16;
            DT[1] = DateTime.Parse("2015-07-01 00:00:00"); Gap[1] = 17;
            DT[0] = DateTime.Parse("2017-01-01 00:00:00"); Gap[0] = 18;
            // The time of day is dropped, so a session on an entry's own day counts as having
            // reached it.
            DateTime dtm = DateTime.Parse(ft.datetime.ToString("yyyy-MM-dd") + " 00:00:00");

            int jk = 0;
            // Example: a day between DT[1] and DT[0] fails the DT[0] test, passes DT[1], and sets
            // Leapsecond to Gap[1], which is 17.
            for (jk = 0; jk < 18; jk++)
            {
                if (dtm >= DT[jk])
                {
                    Leapsecond = Gap[jk];
                    break;
                }
            }

            //数据间隔时间
             Interval = GetDt(RoverGNSSOdata);

            //删除原有文件
            string gga_fbpath, ppk_fbpath;
            // ProjectPath is joined by plain concatenation, so it needs a trailing separator. Old
            // _gpgga_fb and _ppk_fb outputs are removed first; the _ppk_fb file is read back after
            // combining, so a leftover copy would otherwise be read as this run's result.
            gga_fbpath = ProjectPath + @"Rinex\" + Path.GetFileNameWithoutExtension(Dynamicline.MovObsfileName) + "_gpgga_fb.txt";
            if (File.Exists(gga_fbpath))
            {
                File.Delete(gga_fbpath);
            }
            ppk_fbpath = ProjectPath + @"Rinex\" + Path.GetFileNameWithoutExtension(Dynamicline.MovObsfileName) + "_ppk_fb.txt";
            if (File.Exists(ppk_fbpath))
            {
                File.Delete(ppk_fbpath);
            }


            


            //流动站数据
            GGAPath = ProjectPath + @"Rinex\" + Path.GetFileNameWithoutExtension(Dynamicline.MovObsfileName) + "_gpgga.txt";

            // Success depends only on CombinePPK's return value; the two passes below report
            // nothing of their own.
            bool IsSolutionRight = false;
            //////前向解算流动站数据
            int ICount = 0;

            // The forward pass runs only when base epochs exist. Each rover epoch in order gets a
            // forward step, and stage 0 of 2 is posted before it starts.
            if (BUsedObsData.Count > 0)
            {
                try
                {
                    OutPutSolveStep_progress(0, 2, Properties.Resources.strProcessingD);
                    // Progress counts all rover epochs, because every one gets a forward step
                    // whether or not a base epoch matched. An exception from the progress calls
                    // ends the pass at that epoch without a message; ForwardPPKThread catches its
                    // own.
                    for (ICount = 0; ICount < RoverGNSSOdata.Count; ICount++)
                    {
                        ForwardPPKThread(ICount);
                        OutPutSolveStep(ICount, RoverGNSSOdata.Count, Properties.Resources.strForwardSolve + "  " + ICount.ToString() + "/" + RoverGNSSOdata.Count.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }

            // The backward pass replays the forward pairings from the last entry to the first. It
            // depends on RovrList and BaseList from the forward loop and is skipped when that loop
            // added nothing.
            if (RovrList.Count > 0)
            {
                int kk;
                /////////////后向解算流动站数据
                try
                {
                    OutPutSolveStep_progress(1, 2, Properties.Resources.strProcessingD);
                    for (kk = RovrList.Count - 1; kk >= 0; kk--)
                    {
                        BackwardPPKThread(kk);
                        if (kk == 0)
                        {
                            // Stage 2 of 2 is posted once, when the first index is reached.
                            OutPutSolveStep_progress(2, 2, Properties.Resources.ProcessingFinished);
                        }
                        OutPutSolveStep(kk, RovrList.Count, Properties.Resources.strBackSolve + "  " + kk.ToString() + "/" + RovrList.Count.ToString());
                    }
                }
                catch (Exception)
                {
                }
            }
            // Isfirst is reset before combining. CombinePPK gets the rover epoch count and
            // GGAPath, and only a return value of 1 counts as success.
            ARTK.Isfirst = 0;
            if (ARTK.CombinePPK(RoverGNSSOdata.Count, GGAPath) == 1)
            {
                IsSolutionRight = true;
            }
            else
            {
                IsSolutionRight = false;
            }
            if (IsSolutionRight == true)
            {
                {
                    ResultPos ppos = new ResultPos();
                    ppos.Data = new List<onePos>();
                    // ppos is replaced by what ReadPosFile parses from the _ppk_fb file, with
                    // Leapsecond passed along.
                    ppos = dataFormat.ReadPosFile(ppk_fbpath, Leapsecond);

                    try
                    {
                        //把解算结果-复制到Report目录下
                        string LLQpath = ProjectPath + @"Rinex\" + Path.GetFileNameWithoutExtension(Dynamicline.MovObsfileName) + ".LLQ";
                        // The LLQ export and its copy are side outputs. Any exception in them is
                        // swallowed, so the result list below is still built.
                        dataFormat.ConvertToLLQ(Dynamicline.ProDoc.ProInfo.myDatumPar, Dynamicline.ProDoc.ProInfo.myTempPar, ppos, LLQpath);
                        string copyDirect = ProjectPath + @"Report\Move";
                        // The copy happens only when Report\Move already exists, and it overwrites
                        // an earlier LLQ of the same name.
                        if (Directory.Exists(copyDirect) && File.Exists(LLQpath))
                        {
                            string targetPath = copyDirect + @"\" + Path.GetFileNameWithoutExtension(Dynamicline.MovObsfileName) + ".LLQ";
                            File.Copy(LLQpath, targetPath, true);
                        }
                    }
                    catch
                    { }
                    //固定解
                    List<OneRTKResult> RTKResultList = new List<OneRTKResult>();
                    ///反应计算结果的一个结构体的序号
                    int k = 0;

                    //信标天线
                    double BeaconDeltaU = 0;
                    //用于电离层和对流层改正
                    double BaseHeight = 0;
                    // Base antenna offsets: B_N[0].biasU feeds BeaconDeltaU and B_N[1].biasU feeds
                    // BaseHeight. BaseHeight falls back to B_N[0] when there is no second entry or
                    // its value is within 1e-12 of zero. An AntHType of 4, or no antenna data,
                    // leaves both at 0.
                    if (Dynamicline.RefObsfile.OFileHeader.ant.isHaveAntaData && Dynamicline.RefObsfile.OFileHeader.AntHType != 4)
                    {
                        if (Dynamicline.RefObsfile.OFileHeader.ant.B_N != null)
                        {
                            BeaconDeltaU = Dynamicline.RefObsfile.OFileHeader.ant.B_N[0].biasU;
                            if (Dynamicline.RefObsfile.OFileHeader.ant.B_N.Length > 1)
                            {
                                BaseHeight = Dynamicline.RefObsfile.OFileHeader.ant.B_N[1].biasU;
                                if (Math.Abs(BaseHeight) < 1E-12)
                                {
                                    BaseHeight = BeaconDeltaU;
                                }

                            }
                            else
                            {
                                BaseHeight = BeaconDeltaU;
                            }
                        }
                    }

                    // Example: trueAntiHeight 1.5 with offsets 0.06 and 0, where the 0 is replaced
                    // by 0.06, gives K2 = 1.5 + 0.5 * 0.12 = 1.56.
                    double K2 = Dynamicline.RefObsfile.OFileHeader.trueAntiHeight + 0.5 * (BeaconDeltaU + BaseHeight);

                    //信标天线
                    double RoverDeltaU = 0;
                    //用于电离层和对流层改正
                    double RoverHeight = 0;
                    // The same offset selection for the moving antenna produces K3.
                    if (Dynamicline.MovObsfile.OFileHeader.ant.isHaveAntaData && Dynamicline.MovObsfile.OFileHeader.AntHType != 4)
                    {
                        if (Dynamicline.MovObsfile.OFileHeader.ant.B_N != null)
                        {
                            RoverDeltaU = Dynamicline.MovObsfile.OFileHeader.ant.B_N[0].biasU;
                            if (Dynamicline.MovObsfile.OFileHeader.ant.B_N.Length > 1)
                            {
                                RoverHeight = Dynamicline.MovObsfile.OFileHeader.ant.B_N[1].biasU;
                                if (Math.Abs(RoverHeight) < 1E-12)
                                {
                                    RoverHeight = RoverDeltaU;
                                }
                            }
                            else
                            {
                                RoverHeight = RoverDeltaU;
                            }
                        }
                    }

                    // Every epoch's height gets K2 added and K3 subtracted, and K3 is also stored
                    // as roverAntHeight.
                    double K3 = Dynamicline.MovObsfile.OFileHeader.trueAntiHeight + 0.5 * (RoverDeltaU + RoverHeight);

                    double L = 0, B = 0, H = 0;
                    double x = 0, y = 0, z = 0;
                    OneRTKResult OneSolutionEpRTK;
                    // One OneRTKResult per parsed epoch, in file order, named pt1, pt2 and so on.
                    for (k = 0; k < ppos.Data.Count; k++)
                    {
                        OneSolutionEpRTK = new OneRTKResult();
                        // Status keeps result_type, and ResultCk groups it: 4 gives 3; 5, 2 or 1
                        // give 2; 0 gives 1; any other value gives 0. The stop-and-go averaging
                        // later treats Status 4 as fixed and Status 5 as float.
                        OneSolutionEpRTK.Status = (byte)ppos.Data[k].result_type;
                        if (OneSolutionEpRTK.Status == 4)
                        {
                            OneSolutionEpRTK.ResultCk = 3;
                        }
                        else if ((OneSolutionEpRTK.Status == 5) || (OneSolutionEpRTK.Status == 2) || (OneSolutionEpRTK.Status == 1))
                        {
                            OneSolutionEpRTK.ResultCk = 2;
                        }
                        else if (OneSolutionEpRTK.Status == 0)
                        {
                            OneSolutionEpRTK.ResultCk = 1;
                        }
                        else
                        {
                            OneSolutionEpRTK.ResultCk = 0;
                        }


                        OneSolutionEpRTK.SolveMode = StaticSloveMode.L1L2;
                        // Result times move forward by Leapsecond. GetIndex adds a leap-second
                        // count to the stop times as well, so both sides are compared on the same
                        // scale.
                        OneSolutionEpRTK.Gt = new GPSData.GPStime(ppos.Data[k].Time.AddSeconds(Leapsecond));

                        // Latitude and longitude arrive in degrees and are stored in radians,
                        // which is what BLHtoxyh receives below.
                        OneSolutionEpRTK.b = ppos.Data[k].Lat * Math.PI / 180.0;
                        OneSolutionEpRTK.l = ppos.Data[k].Lon * Math.PI / 180.0;
                        // Example: H_Earth 20.000 with K2 1.56 and K3 1.80 stores h as 19.760.
                        OneSolutionEpRTK.h = ppos.Data[k].H_Earth + K2 - K3;

                        L = 0;
                        B = 0;
                        H = 0;
                        // Projects the point with the project datum and its parameters. The three
                        // outputs land in L, B and H and are stored as N, E and U in that order;
                        // they are zeroed for each epoch first.
                        Coord.BLHtoxyh(Dynamicline.ProDoc.ProInfo.myDatumPar,
                            Dynamicline.ProDoc.ProInfo.myTempPar,
                            OneSolutionEpRTK.b, OneSolutionEpRTK.l,
                            OneSolutionEpRTK.h, ref L, ref B, ref H);
                        OneSolutionEpRTK.N = L;
                        OneSolutionEpRTK.E = B;
                        OneSolutionEpRTK.U = H;

                        OneSolutionEpRTK.baseb = x;
                        OneSolutionEpRTK.basel = y;
                        OneSolutionEpRTK.baseh = z;
                        // Standard deviations are copied unchanged; the satellite count is cut to
                        // a byte.
                        OneSolutionEpRTK.sdx = ppos.Data[k].sdx;
                        OneSolutionEpRTK.sdy = ppos.Data[k].sdy;
                        OneSolutionEpRTK.sdz = ppos.Data[k].sdz;
                        OneSolutionEpRTK.SateNum = (byte)ppos.Data[k].sateNumber;
                        OneSolutionEpRTK.PtName = "pt" + (k + 1).ToString();
                        OneSolutionEpRTK.roverAntHeight = K3;
                        RTKResultList.Add(OneSolutionEpRTK);
                    }

                    // Results go into the first entry of DynamicResultList, which is created when
                    // the list is empty. An existing first entry is cast to the result type of the
                    // mode, and its GoResults are replaced rather than appended.
                    if (SolveMode == DynamicSloveMode.RTK)
                    {
                        if (Dynamicline.SolveResultManage.DynamicResultList.Count == 0)
                        {
                            Dynamicline.SolveResultManage.DynamicResultList.Add(
                                new DynamicSlovePPKResult());
                        }
                        DynamicSlovePPKResult OnePPKSolveResult = (DynamicSlovePPKResult)Dynamicline.SolveResultManage.DynamicResultList[0];
                        OnePPKSolveResult.GoResults = RTKResultList;
                        OnePPKSolveResult.SolveMode = DynamicSloveMode.RTK;
                    }
                    else if (SolveMode == DynamicSloveMode.StopAndGO)
                    {
                        if (Dynamicline.SolveResultManage.DynamicResultList.Count == 0)
                        {
                            Dynamicline.SolveResultManage.DynamicResultList.Add(
                                new DynamicSloveStopAndGoResult());
                        }
                        DynamicSloveStopAndGoResult OnePPKSolveResult = (DynamicSloveStopAndGoResult)Dynamicline.SolveResultManage.DynamicResultList[0];
                        OnePPKSolveResult.GoResults = RTKResultList;
                        OnePPKSolveResult.SolveMode = DynamicSloveMode.StopAndGO;
                    }

                    // Set after any successful combine, even when ppos holds no epochs.
                    Dynamicline.SolveResultManage.IsSolveCorrect = true;
                }
            }
            
            else
            {
                Dynamicline.SolveResultManage.IsSolveCorrect = false;
            }
        }
        /// <summary>
        /// Copies the PPK thresholds from the configuration, converting the elevation from radians
        /// to degrees. It also folds the three PPKUsedSystem flags into sys as bit values 1, 4 and
        /// 32, where any flag other than 1 counts as off. Example: flags 1,1,0 give sys 5, and
        /// flags 1,1,1 give 37, the field's initial value.
        /// </summary>
        private void getPPKSet()
        {
            DynamicSloveConfig CurrentConfig = Dynamicline.SolveConfig;

            SNR = Dynamicline.SolveConfig.PPKSNR;
            Elevation = Dynamicline.SolveConfig.PPKEle * 180.0 / Math.PI;

            sys = 0;
            if (CurrentConfig.PPKUsedSystem[0] == 1)
            {
                sys += 1;
            }
            if (CurrentConfig.PPKUsedSystem[1] == 1)
            {
                sys += 4;
            }
            if (CurrentConfig.PPKUsedSystem[2] == 1)
            {
                sys += 32;
            }
        }

        /// <summary>
        /// Matches rover epoch i to a base epoch through the shared fj cursor, records the pairing
        /// in BaseList and RovrList, and sends one forward step to ARTK.PPKProcessF. adopeMode is 0
        /// for the first epoch, 2 for the last and 1 for all others. With only one rover epoch it
        /// stays 0, so a second call with empty data and mode 2 follows. Exceptions are caught and
        /// dropped.
        /// </summary>
        private void ForwardPPKThread(int i)
        {
            int adopeMode = 0;  // 1-Normal ave fixed ; 0-each epoch pos
            try
            {


                double xx = 0, yy = 0, zz = 0;

                int numResult = 0;

                int kk = 0;

                int numMatchSat = 0;

                double pdop = 0, hdop = 0;

                double basea = 0, basee = 0, baseh = 0;

                // 60 means no base epoch was usable; only a value below 30 leads to a pairing.
                double Timeinterval = 60;

                if (i == 0)
                {
                    adopeMode = 0; //front
                }
                else if (i == RoverGNSSOdata.Count - 1)
                {
                    adopeMode = 2; //all fixed
                }
                else
                {
                    adopeMode = 1; // normal ave fixed
                }
                /////////////// 掉头 //////////////////
                while (fj < BUsedObsData.Count)
                {
                    // A positive value means the base epoch at fj is later than the rover epoch.
                    double TimeInttervals = BUsedObsData[fj].EpochTime.TotalSecond - RoverGNSSOdata[i].EpochTime.TotalSecond;

                    // With fj at 0 there is no earlier epoch; 70 lies outside the -30 to 0.005
                    // window, so a later base epoch on its own yields no pairing.
                    double TimeinttervalsPre = 70;
                    if (fj > 0)
                    {
                        TimeinttervalsPre = BUsedObsData[fj - 1].EpochTime.TotalSecond - RoverGNSSOdata[i].EpochTime.TotalSecond;
                    }
                    if (TimeInttervals > 0.005)
                    {

                        // Example: base epochs at 100 and 101 s and a rover epoch at 100.5 s. fj
                        // moves from 0 to 1, where the difference is 0.5 and the previous one is
                        // -0.5, so fj steps back to 0 and Timeinterval becomes -0.5, which passes
                        // the later test against 30.
                        if ((TimeinttervalsPre <= 0.005) && (TimeinttervalsPre >= -30))
                        {
                            // fj stays on the earlier epoch, so the next rover epoch starts its
                            // search there again.
                            fj--;
                            Timeinterval = TimeinttervalsPre;
                            break;
                        }
                        else
                        {
                            Timeinterval = 60;
                            break;
                        }
                    }
                    else if (TimeInttervals == 0)
                    {
                        Timeinterval = 0;
                        break;
                    }
                    else
                    {
                        fj++;
                    }
                }
                // When every remaining base epoch is earlier, the loop runs past the end. fj is
                // clamped to the last index, and Timeinterval stays 60, so this rover epoch gets
                // -1.
                if (fj >= BUsedObsData.Count)
                {
                    fj = BUsedObsData.Count - 1;
                }
                // Both lists grow together here, one entry per rover epoch, which keeps their
                // indexes aligned for the backward pass.
                BaseList.Add(Timeinterval < 30 ? fj : -1);
                RovrList.Add(i);
                if (Timeinterval < 30)
                {
                    ////向前
                    string str_Bobs = string.Empty;  //基站观测数据
                    string str_Bnav = string.Empty; //基站广播星历数据
                    string str_GLOBnav = string.Empty; //基站GlNASS广播星历数据
                    string str_CMPBnav = string.Empty; //基站CMP广播星历数据
                    // ConstructString turns the paired epochs and all six ephemeris lists into
                    // strings returned through ref. These go straight into PPKProcessF with the
                    // base coordinates, thresholds and adopeMode. None of the ref outputs of that
                    // call are read afterwards.
                    string str_Robs = string.Empty; //移动站观测数据
                    //数据转换为字符串
                    ARTK.ConstructString(BUsedObsData[fj], Leapsecond, BasebroadcastEphemeris,
                        BaseGLOEphemeris, BaseCMPEphemeris,
                        RoverGNSSOdata[i], RoverbroadcastEphemeris, RoverGLOEphemeris, RoverCMPEphemeris,
                        ref str_Bobs, ref str_Bnav, ref str_GLOBnav, ref str_CMPBnav, ref str_Robs, 0);
                    //调用动态解算函数获得定位结果
                    ARTK.PPKProcessF("0,0,0,0,0,0,0,0", str_Bobs, str_Bnav, str_GLOBnav, str_CMPBnav, str_Robs,
                        GGAPath, Basex, Basey, Basez, RoverGNSSOdata.Count,
                        sys, Elevation, SNR, Interval, 2, adopeMode, 0,
                        ref numResult,
                        ref numMatchSat, ref kk, ref pdop, ref hdop,
                        ref xx, ref yy, ref zz, ref basea, ref basee, ref baseh);

                    // With a single rover epoch, the call above used mode 0, so a second call with
                    // empty data and mode 2 follows.
                    if (RoverGNSSOdata.Count == 1)
                    {
                        ARTK.PPKProcessF(string.Empty, string.Empty,
                            string.Empty, string.Empty, string.Empty,
                            string.Empty,
                            GGAPath, Basex, Basey, Basez, RoverGNSSOdata.Count,
                            sys, Elevation, SNR, Interval, 2, 2, 0,
                            ref numResult,
                            ref numMatchSat, ref kk, ref pdop, ref hdop,
                            ref xx, ref yy, ref zz, ref basea, ref basee, ref baseh);
                    }
                }
                else
                {
                    string str_Bobs = string.Empty;   //观测数据
                    string str_Bnav = string.Empty; //广播星历数据
                    string str_GLOBnav = string.Empty; //GLONASS广播星历数据
                    string str_CMPBnav = string.Empty; //CMP广播星历数据
                    string str_Robs = string.Empty; //移动站观测数据
                    //数据转换为字符串
                    EpochObserv tempObs = new EpochObserv();

                    // No base epoch matched, so an empty EpochObserv takes its place and ARTK
                    // still receives a forward step for this rover epoch.
                    ARTK.ConstructString(tempObs,
                        Leapsecond, BasebroadcastEphemeris, BaseGLOEphemeris, BaseCMPEphemeris, RoverGNSSOdata[i],
                        RoverbroadcastEphemeris, RoverGLOEphemeris, RoverCMPEphemeris, ref str_Bobs, ref str_Bnav, ref str_GLOBnav, ref str_CMPBnav, ref str_Robs, 0);
                    //调用动态解算函数获得定位结果
                    ARTK.PPKProcessF("0,0,0,0,0,0,0,0", str_Bobs, str_Bnav, str_GLOBnav, str_CMPBnav, str_Robs,
                        GGAPath,
                        Basex, Basey, Basez, RoverGNSSOdata.Count,
                        sys, Elevation, SNR, Interval, 2, adopeMode, 0,
                        ref numResult,
                        ref numMatchSat, ref kk, ref pdop, ref hdop,
                        ref xx, ref yy, ref zz, ref basea, ref basee, ref baseh);

                    if (RoverGNSSOdata.Count == 1)
                    {
                        ARTK.PPKProcessF(string.Empty, string.Empty,
                            string.Empty, string.Empty, string.Empty,
                            string.Empty,
                            GGAPath,
                            Basex, Basey, Basez, RoverGNSSOdata.Count,
                            sys, Elevation, SNR, Interval, 2, 2, 0,
                            ref numResult,
                            ref numMatchSat, ref kk, ref pdop, ref hdop,
                            ref xx, ref yy, ref zz, ref basea, ref basee, ref baseh);
                    }
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Replays forward pairing i through ARTK.PPKProcessB. The rover epoch comes from
        /// RovrList[i], and the base epoch from BaseList[i], or an empty EpochObserv when that
        /// entry is -1. The modes mirror the forward pass, with 0 at the last index, 2 at index 0
        /// and 1 between, and the argument after the mode is 1 instead of 0. The mode test uses
        /// RoverGNSSOdata.Count, so RovrList must have one entry per rover epoch.
        /// </summary>
        private void BackwardPPKThread(int i)
        {
            int adopeMode = 0;  // 1-Normal ave fixed ; 0-each epoch pos

            try
            {
                double xx = 0, yy = 0, zz = 0;

                int numResult = 0;

                int kk = 0;

                int numMatchSat = 0;

                double pdop = 0, hdop = 0;

                double basea = 0, basee = 0, baseh = 0;

                if (i == RoverGNSSOdata.Count - 1)
                {
                    adopeMode = 0;  //front
                }
                else if (i == 0)
                {
                    adopeMode = 2;     //all fixed
                }
                else
                {
                    adopeMode = 1;// normal ave fixed
                }
                //向后
                string str_Bobs = string.Empty;   //观测数据
                // The base epoch sent here for a -1 entry is an empty one, the same as the forward
                // pass sent for that rover epoch.
                string str_Bnav = string.Empty; //广播星历数据
                string str_GLOBnav = string.Empty; //GLONASS广播星历数据
                string str_CMPBnav = string.Empty;//CMP广播星历数据
                string str_Robs = string.Empty; //移动站观测数据

                //数据转换为字符串
                ARTK.ConstructString(BaseList[i] >= 0 ? BUsedObsData[BaseList[i]] : new EpochObserv(),
                    Leapsecond,
                    BasebroadcastEphemeris, BaseGLOEphemeris, BaseCMPEphemeris,
                    RoverGNSSOdata[RovrList[i]],
                    RoverbroadcastEphemeris, RoverGLOEphemeris, RoverCMPEphemeris, ref str_Bobs, ref str_Bnav, ref str_GLOBnav,
                    ref str_CMPBnav, ref str_Robs, 0);
                //调用动态解算函数获得定位结果
                ARTK.PPKProcessB("0,0,0,0,0,0,0,0", str_Bobs, str_Bnav, str_GLOBnav, str_CMPBnav, str_Robs, GGAPath,
                    Basex, Basey, Basez, RoverGNSSOdata.Count,
                    sys, Elevation, SNR, Interval, 2, adopeMode, 1,
                    ref numResult,
                    ref numMatchSat, ref kk, ref pdop, ref hdop,
                    ref xx, ref yy, ref zz, ref basea, ref basee, ref baseh);
                // The same single-epoch follow-up as in the forward pass, with mode 2.
                if (RoverGNSSOdata.Count == 1)
                {
                    ARTK.PPKProcessB(string.Empty, string.Empty,
                        string.Empty, string.Empty, string.Empty,
                        string.Empty, GGAPath,
                        Basex, Basey, Basez, RoverGNSSOdata.Count,
                        sys, Elevation, SNR, Interval, 2, 2, 1,
                        ref numResult,
                        ref numMatchSat, ref kk, ref pdop, ref hdop,
                        ref xx, ref yy, ref zz, ref basea, ref basee, ref baseh);
                }
            }
            catch (Exception)
            {
            }
        }



        /// <summary>
        /// Returns the most frequent spacing between consecutive epochs, rounded to hundredths, by
        /// counting each rounded difference in a dictionary and keeping the key with the largest
        /// count. Counting starts with the pair at indexes 1 and 2, so two epochs give an empty
        /// dictionary and fewer than three return -1. Example: times 0, 1, 2, 3, 5 count spacing 1
        /// twice and 2 once, and return 1.
        /// </summary>
        public static double GetDt(List<EpochObserv> gnssObs)
        {
            int num = gnssObs.Count;
            Dictionary<double, double> TimeIntervalCount = new Dictionary<double, double>();
            if (num < 2)
            {
                return -1;
            }
            for (int i = 1; i < num - 1; ++i)
            {
                double TimeInterval = Math.Round((gnssObs[i + 1].EpochTime - gnssObs[i].EpochTime), 2);

                if (!TimeIntervalCount.ContainsKey(TimeInterval))
                {
                    TimeIntervalCount.Add(TimeInterval, 1);
                }
                else
                {
                    TimeIntervalCount[TimeInterval] = TimeIntervalCount[TimeInterval] + 1;
                }
            }
            // Both start at -1, so an empty dictionary returns -1.
            double MostProbableTime = -1.0;
            double Counttemp = -1;
            foreach (KeyValuePair<double, double> item in TimeIntervalCount)
            {
                if (item.Value > Counttemp)
                {
                    Counttemp = item.Value;
                    MostProbableTime = item.Key;
                }
            }
            return MostProbableTime;
        }
        #endregion

        #region 处理动态解算所需的广播星历数据
        /// <summary>
        /// 处理动态解算所需的广播星历数据
        /// </summary>
        private void SetTrueBrodEphData()
        {
            // With a common ephemeris set on the project, all four static holders point at the
            // project's lists and the per-file ephemeris is ignored.
            if (Dynamicline.ProDoc.ProInfo.IsUseComEph)
            {
                //基准解和移动解一致为公共广播星历
                Satellite.broadcastEphemeris = Dynamicline.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
                GloSatellite.EphemerisLists = Dynamicline.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris;
                CmpSatellite.broadcastEphemeris = Dynamicline.ProDoc.ProInfo.TotalBrodEphData.CMPEphemeris;
                GalSatellite.BrdcEphemeris = Dynamicline.ProDoc.ProInfo.TotalBrodEphData.GALEphemeris;
                return;
            }
            int i = 0;
            // Otherwise each static holder starts from a new copy of the reference file's list,
            // and the moving file's entries are added one at a time through each class's own add
            // method. The holders are static, so this set stays in effect for any later work until
            // it is replaced.
            Satellite.broadcastEphemeris = new List<NavData>(Dynamicline.RefObsfile.EphInfo.GPSEphemeris);
            for (i = 0; i < Dynamicline.MovObsfile.EphInfo.GPSEphemeris.Count; i++)
            {
                Satellite.PutinBroadcastEphemeris(Dynamicline.MovObsfile.EphInfo.GPSEphemeris[i]);
            }

            GloSatellite.EphemerisLists = new List<GLONav>(Dynamicline.RefObsfile.EphInfo.GLOEphemeris);
            for (i = 0; i < Dynamicline.MovObsfile.EphInfo.GLOEphemeris.Count; i++)
            {
                GloSatellite.AppendEphemeris(Dynamicline.MovObsfile.EphInfo.GLOEphemeris[i]);
            }

            CmpSatellite.broadcastEphemeris = new List<CMPNav>(Dynamicline.RefObsfile.EphInfo.CMPEphemeris);
            for (i = 0; i < Dynamicline.MovObsfile.EphInfo.CMPEphemeris.Count; i++)
            {
                CmpSatellite.PutinBroadcastEphemeris(Dynamicline.MovObsfile.EphInfo.CMPEphemeris[i]);
            }

            GalSatellite.BrdcEphemeris = new List<GALNav>(Dynamicline.RefObsfile.EphInfo.GALEphemeris);
            for (i = 0; i < Dynamicline.MovObsfile.EphInfo.GALEphemeris.Count; i++)
            {
                GalSatellite.AppendEphemeris(Dynamicline.MovObsfile.EphInfo.GALEphemeris[i]);
            }
        }
        #endregion

        #region 获取电离层参数和对流层参数
        /// <summary>
        /// 获取电离层参数和对流层参数
        /// </summary>
        private void SetTrueIonAndTropParms()
        {
            //----------------电离层----------
            if (Dynamicline.RefObsfile.OFileHeader.IsHaveIonParameters == true)
            {
                // Ionosphere coefficients come from the reference header first, then from the
                // moving header, and the model is reset when neither has them. Troposphere
                // settings always come from the solve configuration.
                TropAndIon.IonDelay.SetIonParameter(Dynamicline.RefObsfile.OFileHeader.IonoAlpha, Dynamicline.RefObsfile.OFileHeader.IonoBeta);
            }
            else if (Dynamicline.MovObsfile.OFileHeader.IsHaveIonParameters == true)
            {
                TropAndIon.IonDelay.SetIonParameter(Dynamicline.MovObsfile.OFileHeader.IonoAlpha, Dynamicline.MovObsfile.OFileHeader.IonoBeta);
            }
            else
            {
                //没有电离层参数
                TropAndIon.IonDelay.ReSetIonParameter();
            }
            TropAndIon.TropDelay.SetAtmosphereParameter(Dynamicline.SolveConfig.Trop_TS,
                Dynamicline.SolveConfig.Trop_PS, Dynamicline.SolveConfig.Trop_HS);
        }
        #endregion

        #region 获取动态解算所用的对偶历元集
        /// <summary>
        /// 选择动态解算方式
        /// </summary>
        public void SelectSolveMode()
        {
            //动态解算方式
            if (Dynamicline.SolveConfig.SloveMode == DynamicSloveMode.Auto)
            {
                // In Auto, stop-and-go is chosen when the moving header carries stop records, and
                // RTD otherwise; RTK is only used when set explicitly.
                if ((Dynamicline.MovObsfile.OFileHeader.KinematicInfo != null)
                    && (Dynamicline.MovObsfile.OFileHeader.KinematicInfo.Count > 0))
                {
                    SolvModeSelected = DynamicSloveMode.StopAndGO;
                }
                else
                {
                    SolvModeSelected = DynamicSloveMode.RTD;
                }
            }
            else
            {
                SolvModeSelected = Dynamicline.SolveConfig.SloveMode;
            }
            Dynamicline.SolveResultManage.SolveMode = SolvModeSelected;
        }
        #region 挂载在生产者消费者类型不处理大小文件(最终的动态解算方式）
        /// <summary>
        /// 挂载在生产者消费者类型不处理大小文件(最终的动态解算方式）
        /// </summary>
        /// <param name="AObsList"></param>
        /// <param name="BObsList"></param>
        /// <returns></returns>
        public bool GetComData(List<EpochObserv> AObsList, List<EpochObserv> BObsList)
        {
            // Builds ComObsList from the two observation streams: the serialized project files
            // when either list is null, otherwise the given lists. The epochs are merged by
            // walking both in time order. A pair is kept when the two times agree within a tenth
            // of EpochInternal and the rounded midpoint lies at least SloveEpochGap after the last
            // kept pair. Returns false on any exception, after closing both streams, or when no
            // pair was kept.
            FileStream AfileStm = null;
            FileStream BfileStm = null;
            try
            {
                int IsPostCall = 0;
                if ((AObsList != null) && (BObsList != null))
                {
                    IsPostCall = 1;
                }

                double slaveGap = Dynamicline.SolveConfig.SloveEpochGap; //解算采样周期  

                BinaryFormatter binFormat = new BinaryFormatter() { Binder = new ProjectFileBinder() };
                double FirstTimeA = 0;
                double FirstTimeB = 0;
                EpochObserv AObsData = new EpochObserv();
                EpochObserv BObsData = new EpochObserv();

                int LastEpochNumA = 0;
                int LastEpochNumB = 0;
                if (IsPostCall == 0)
                {
                    AfileStm = File.Open(Dynamicline.RefObsfile.FileProjectPath, FileMode.Open);
                    BfileStm = File.Open(Dynamicline.MovObsfile.FileProjectPath, FileMode.Open);
                    // Each file begins with a start time and an epoch count. The start times are
                    // read only to move past them; the counts bound the loop.
                    FirstTimeA = (double)binFormat.Deserialize(AfileStm);  //开始时间
                    LastEpochNumA = (int)binFormat.Deserialize(AfileStm);  //历元数

                    FirstTimeB = (double)binFormat.Deserialize(BfileStm);  //开始时间
                    LastEpochNumB = (int)binFormat.Deserialize(BfileStm);  //历元数
                }
                else
                {
                    LastEpochNumA = AObsList.Count;
                    LastEpochNumB = BObsList.Count;
                }

                int ACount = 0;  //A消费者，负责读取基准站数据
                int BCount = 0;  //B消费者，负责读取移动站数据
                // Type selects what to read next: 0 reads only A, 1 only B, 2 both. Because it
                // starts at 0, the first pass reads A alone and compares it with an empty B epoch.
                int Type = 0; // A has  data,B no data;

                GPStime nextSlaveTime = new GPStime();

                // The walk ends when either side runs out, and the other side's remaining epochs
                // are never read.
                while ((ACount < LastEpochNumA) && (BCount < LastEpochNumB))
                {
                    //读取基准站数据

                    if ((Type == 0) || (Type == 2))
                    {
                        if (IsPostCall == 0)
                        {
                            AObsData = (EpochObserv)binFormat.Deserialize(AfileStm);
                        }
                        else
                        {
                            AObsData = AObsList[ACount];
                        }
                        
                        ACount++;
                    }
                    if ((Type == 1) || (Type == 2))
                    {
                        if (IsPostCall == 0)
                        {
                            BObsData = (EpochObserv)binFormat.Deserialize(BfileStm);
                        }
                        else
                        {
                            BObsData = BObsList[BCount];
                        }
                        BCount++;
                    }

                    double Timess = Dynamicline.EpochInternal;
                    double t = AObsData.EpochTime - BObsData.EpochTime;

                    // Example: EpochInternal 1 s gives a 0.1 s window. A at 100.0 and B at 100.5
                    // gives -0.5, so A is behind and only A advances; with B at 100.05 the
                    // difference is -0.05 and the two form a pair.
                    if (t <= -Timess / 10)
                    { Type = 0; }
                    else if (t >= Timess / 10)
                    { Type = 1; }
                    else
                    {
                        Type = 2;
                        // The pair time is the mean of the two seconds-of-week, rounded to whole
                        // seconds, on A's week.
                        GPStime tempTime = new GPStime(AObsData.EpochTime.Week, Math.Round((AObsData.EpochTime.Second + BObsData.EpochTime.Second) / 2.0));

                        // Example: with SloveEpochGap 5 and a pair every second, once the pair at
                        // 100 is kept, the next kept pairs are at 105, 110 and so on.
                        if ((tempTime - nextSlaveTime) >= slaveGap) //条件2：满足解算采样率
                        {
                            EpochObserv[] oneObsEpoch = new EpochObserv[2];  //一对历元数据以及相关信息信息
                            oneObsEpoch[0] = AObsData;
                            oneObsEpoch[1] = BObsData;
                            ComObsList.Add(oneObsEpoch);
                            nextSlaveTime = tempTime.Clone();
                        }
                    }
                }
                // Both streams are closed on the normal exit as well as in the catch.
                if (AfileStm != null)
                {
                    AfileStm.Close();
                    AfileStm.Dispose();
                }
                if (BfileStm != null)
                {
                    BfileStm.Close();
                    BfileStm.Dispose();
                }
            }
            catch (Exception)
            {
                if (AfileStm != null)
                {
                    AfileStm.Close();
                    AfileStm.Dispose();
                }
                if (BfileStm != null)
                {
                    BfileStm.Close();
                    BfileStm.Dispose();
                }
                return false;
            }
            if (ComObsList.Count < 1)
            {
                return false;
            }
            return true;
        }
        public bool GetObeservationData(List<EpochObserv> AObsList, List<EpochObserv> BObsList)
        {
            // Same merge and pairing as GetComData, but every epoch read is also kept: base epochs
            // go to BUsedObsData and rover epochs to RoverGNSSOdata. Before an epoch is kept, any
            // CMP observation whose Prn is above 16 is dropped from it. The pairs still go to
            // ComObsList, and its count decides the return value.
            FileStream AfileStm = null;
            FileStream BfileStm = null;
            try
            {
                int IsPostCall = 0;
                if ((AObsList != null) && (BObsList != null))
                {
                    IsPostCall = 1;
                }

                double slaveGap = Dynamicline.SolveConfig.SloveEpochGap; //解算采样周期  

                BinaryFormatter binFormat = new BinaryFormatter() { Binder = new ProjectFileBinder() };
                double FirstTimeA = 0;
                double FirstTimeB = 0;
                EpochObserv AObsData = new EpochObserv();
                EpochObserv BObsData = new EpochObserv();

                int LastEpochNumA = 0;
                int LastEpochNumB = 0;
                if (IsPostCall == 0)
                {
                    AfileStm = File.Open(Dynamicline.RefObsfile.FileProjectPath, FileMode.Open);
                    BfileStm = File.Open(Dynamicline.MovObsfile.FileProjectPath, FileMode.Open);
                    FirstTimeA = (double)binFormat.Deserialize(AfileStm);  //开始时间
                    LastEpochNumA = (int)binFormat.Deserialize(AfileStm);  //历元数

                    FirstTimeB = (double)binFormat.Deserialize(BfileStm);  //开始时间
                    LastEpochNumB = (int)binFormat.Deserialize(BfileStm);  //历元数
                }
                else
                {
                    LastEpochNumA = AObsList.Count;
                    LastEpochNumB = BObsList.Count;
                }

                int ACount = 0;  //A消费者，负责读取基准站数据
                int BCount = 0;  //B消费者，负责读取移动站数据
                int Type = 0; // A has  data,B no data;

                GPStime nextSlaveTime = new GPStime();

                while ((ACount < LastEpochNumA) && (BCount < LastEpochNumB))
                {
                    //读取基准站数据

                    if ((Type == 0) || (Type == 2))
                    {
                        if (IsPostCall == 0)
                        {
                            AObsData = (EpochObserv)binFormat.Deserialize(AfileStm);

                            #region BDS 2 3数据排除
                            {
                                // Two passes over the CMP array: count the entries with Prn up to
                                // 16, then copy them in order into an array of exactly that size.
                                // The epoch's array and obsnum are replaced with the filtered
                                // ones.
                                int NumBDS = 0;
                                //获取有效卫星数目
                                for (int k = 0; k < AObsData.Cmp.CmpObsevN.Length; k++)
                                {
                                    if (AObsData.Cmp.CmpObsevN[k].Prn <= 16)
                                    {
                                        NumBDS++;
                                    }
                                }

                                //新建有效卫星集合
                                CmpObsev[] AcmpObsevN = new CmpObsev[NumBDS];

                                //赋值

                                NumBDS = 0;
                                //获取有效卫星数目
                                for (int k = 0; k < AObsData.Cmp.CmpObsevN.Length; k++)
                                {
                                    if (AObsData.Cmp.CmpObsevN[k].Prn <= 16)
                                    {
                                        AcmpObsevN[NumBDS++] = AObsData.Cmp.CmpObsevN[k];
                                    }
                                }

                                AObsData.Cmp.CmpObsevN = AcmpObsevN;
                                AObsData.Cmp.obsnum = NumBDS;
                                // Every base epoch read is kept, matched or not, so BUsedObsData
                                // can be longer than the pair list.
                                BUsedObsData.Add(AObsData);
                            }
                            #endregion
                        }
                        else
                        {
                            AObsData = AObsList[ACount];

                            #region BDS 2 3数据排除
                            {
                                int NumBDS = 0;
                                //获取有效卫星数目
                                for (int k = 0; k < AObsData.Cmp.CmpObsevN.Length; k++)
                                {
                                    if (AObsData.Cmp.CmpObsevN[k].Prn <= 16)
                                    {
                                        NumBDS++;
                                    }
                                }

                                //新建有效卫星集合
                                CmpObsev[] AcmpObsevN = new CmpObsev[NumBDS];

                                //赋值

                                NumBDS = 0;
                                //获取有效卫星数目
                                for (int k = 0; k < AObsData.Cmp.CmpObsevN.Length; k++)
                                {
                                    if (AObsData.Cmp.CmpObsevN[k].Prn <= 16)
                                    {
                                        AcmpObsevN[NumBDS++] = AObsData.Cmp.CmpObsevN[k];
                                    }
                                }

                                AObsData.Cmp.CmpObsevN = AcmpObsevN;
                                AObsData.Cmp.obsnum = NumBDS;
                                BUsedObsData.Add(AObsData);
                            }
                            #endregion
                        }
                        ACount++;
                    }
                    if ((Type == 1) || (Type == 2))
                    {
                        if (IsPostCall == 0)
                        {
                            BObsData = (EpochObserv)binFormat.Deserialize(BfileStm);

                            #region BDS 2 3数据排除
                            {
                                int NumBDS = 0;
                                //获取有效卫星数目
                                for (int k = 0; k < BObsData.Cmp.CmpObsevN.Length; k++)
                                {
                                    if (BObsData.Cmp.CmpObsevN[k].Prn <= 16)
                                    {
                                        NumBDS++;
                                    }
                                }

                                //新建有效卫星集合
                                CmpObsev[] AcmpObsevN = new CmpObsev[NumBDS];

                                //赋值

                                NumBDS = 0;
                                //获取有效卫星数目
                                for (int k = 0; k < BObsData.Cmp.CmpObsevN.Length; k++)
                                {
                                    if (BObsData.Cmp.CmpObsevN[k].Prn <= 16)
                                    {
                                        AcmpObsevN[NumBDS++] = BObsData.Cmp.CmpObsevN[k];
                                    }
                                }

                                BObsData.Cmp.CmpObsevN = AcmpObsevN;
                                BObsData.Cmp.obsnum = NumBDS;
                                // Every rover epoch read is kept, so ForwardPPKThread later
                                // processes rover epochs that have no base partner too.
                                RoverGNSSOdata.Add(BObsData);
                            }
                            #endregion
                        }
                        else
                        {
                            BObsData = BObsList[BCount];

                            #region BDS 2 3数据排除
                            {
                                int NumBDS = 0;
                                //获取有效卫星数目
                                for (int k = 0; k < BObsData.Cmp.CmpObsevN.Length; k++)
                                {
                                    if (BObsData.Cmp.CmpObsevN[k].Prn <= 16)
                                    {
                                        NumBDS++;
                                    }
                                }

                                //新建有效卫星集合
                                CmpObsev[] AcmpObsevN = new CmpObsev[NumBDS];

                                //赋值

                                NumBDS = 0;
                                //获取有效卫星数目
                                for (int k = 0; k < BObsData.Cmp.CmpObsevN.Length; k++)
                                {
                                    if (BObsData.Cmp.CmpObsevN[k].Prn <= 16)
                                    {
                                        AcmpObsevN[NumBDS++] = BObsData.Cmp.CmpObsevN[k];
                                    }
                                }

                                BObsData.Cmp.CmpObsevN = AcmpObsevN;
                                BObsData.Cmp.obsnum = NumBDS;
                                RoverGNSSOdata.Add(BObsData);
                            }
                            #endregion
                        }
                        BCount++;
                    }

                    // Epochs are stored before the time test, so both kept lists follow the read
                    // order of their sources.
                    double Timess = Dynamicline.EpochInternal;
                    double t = AObsData.EpochTime - BObsData.EpochTime;

                    if (t <= -Timess / 10)
                    { Type = 0; }
                    else if (t >= Timess / 10)
                    { Type = 1; }
                    else
                    {
                        Type = 2;
                        GPStime tempTime = new GPStime(AObsData.EpochTime.Week, Math.Round((AObsData.EpochTime.Second + BObsData.EpochTime.Second) / 2.0));

                        if ((tempTime - nextSlaveTime) >= slaveGap) //条件2：满足解算采样率
                        {
                            EpochObserv[] oneObsEpoch = new EpochObserv[2];  //一对历元数据以及相关信息信息
                            oneObsEpoch[0] = AObsData;
                            oneObsEpoch[1] = BObsData;
                            ComObsList.Add(oneObsEpoch);
                            nextSlaveTime = tempTime.Clone();
                        }
                    }
                }
                if (AfileStm != null)
                {
                    AfileStm.Close();
                    AfileStm.Dispose();
                }
                if (BfileStm != null)
                {
                    BfileStm.Close();
                    BfileStm.Dispose();
                }
            }
            catch (Exception)
            {
                if (AfileStm != null)
                {
                    AfileStm.Close();
                    AfileStm.Dispose();
                }
                if (BfileStm != null)
                {
                    BfileStm.Close();
                    BfileStm.Dispose();
                }
                return false;
            }
            if (ComObsList.Count < 1)
            {
                return false;
            }
            return true;
        }
        #endregion
        #endregion

        #region 对用户选择的静态动态解算方式进行解算（最终解算方式）
        /// <summary>
        /// 对用户选择的静态动态解算方式进行解算
        /// </summary>
        public void StopAndGoSolveLineEx(List<EpochObserv> AObsList,
            List<EpochObserv> BObsList,
            string ProjectPath)
        {
            // Runs one PPK pass in StopAndGO mode over the whole session, then averages the
            // results inside each stop's time span, taking the stops in sorted order. Missing stop
            // records only raise an alarm; the PPK pass still runs and no stop is processed.
            List<OneKinematic> TempKinematicInfo = new List<OneKinematic>();
            List<OneKinematic> TempKinematicInfo1 = Dynamicline.MovObsfile.OFileHeader.KinematicInfo;
            if ((TempKinematicInfo1 == null) ||
                ((TempKinematicInfo1 != null) && (TempKinematicInfo1.Count == 0)))
            {
                OutPutMessage(Properties.Resources.strNoStopGoInfo, ProInfoType.Alarm);
            }
            else
            {
                // A copy is sorted so that the header's own list keeps its order; the order comes
                // from OneKinematic's own comparison.
                TempKinematicInfo = new List<OneKinematic>(TempKinematicInfo1);
            }
            //按时间排序
            TempKinematicInfo.Sort();

            // Fills DynamicResultList[0] with the per-epoch results that GetOneStopSolution slices
            // below.
            PPKSolveLineEx(null ,null,ProjectPath, DynamicSloveMode.StopAndGO);

            for (int i = 0; i < TempKinematicInfo.Count; i++)
            {
                // Only StopAndGO result entries are used; each stop posts a message with its name,
                // saying whether it succeeded or failed.
                for (int j = 0; j < Dynamicline.SolveResultManage.DynamicResultList.Count; j++)
                {
                    if (Dynamicline.SolveResultManage.DynamicResultList[j].SolveMode == DynamicSloveMode.StopAndGO)
                    {
                        if (!GetOneStopSolution(TempKinematicInfo[i],
                            (DynamicSloveStopAndGoResult)Dynamicline.SolveResultManage.DynamicResultList[j]))
                        {
                            OutPutMessage(Properties.Resources.strSolveFailed + TempKinematicInfo[i].markername, ProInfoType.Error);
                        }
                        else
                        {
                            OutPutMessage(Properties.Resources.strSolveFinished + ":" + TempKinematicInfo[i].markername, ProInfoType.Content);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 探寻一个动基线特征点--停走点解
        /// </summary>
        /// <param name="OneStopPoint"></param>
        public bool GetOneStopSolution(OneKinematic OneStopPoint, DynamicSloveStopAndGoResult OnePPKSolveResult)
        {
            // Takes the results nearest in time to the stop's start and end, inclusive, and hands
            // that slice to GetRobustSolution; a successful summary is appended to PeriodResults.
            // Example: nearest indexes 40 and 55 give 16 epochs, which is enough for the
            // outlier-removal route.
            int stIndex = GetIndex(0, OneStopPoint, OnePPKSolveResult);
            int edIndex = GetIndex(1, OneStopPoint, OnePPKSolveResult);

            List<OneRTKResult> tempResult = new List<OneRTKResult>();

            // When the start index lies after the end index, the loop adds nothing and the stop
            // fails.
            for (int i = stIndex; i <= edIndex; i++)
            {
                OneRTKResult tempRTKResult = new OneRTKResult();
                tempRTKResult = OnePPKSolveResult.GoResults[i];
                tempResult.Add(tempRTKResult);
            }

            if (tempResult.Count == 0)
            {
                return false;
            }

            OnePeriodResult tempStopResult = new OnePeriodResult();
            if (GetRobustSolution(OneStopPoint, tempResult, ref tempStopResult))
            {
                OnePPKSolveResult.PeriodResults.Add(tempStopResult);
                return true;
            }
            return false;
        }
        #region 获取停走点开始时刻和结束时刻接近正确点坐标
        /// <summary>
        /// 获取与停走点开始或结束时刻最接近的结果序号
        /// </summary>
        /// <param name="judge">0:开始时刻 1:结束时刻</param>
        /// <returns>靠近一正值</returns>
        public int GetIndex(int judge, OneKinematic OneStopPoint, DynamicSloveStopAndGoResult OnePPKSolveResult)
        {
            // Finds the GoResults index whose time is closest to the stop's start (judge 0) or end
            // (judge 1), after adding the leap-second count from Constant.GetLeapSecond. Because
            // the test is strict, ties keep the earlier index, and an empty list gives -1.
            int LeapS = 0;
            // Any real time difference is below this, so the first result always sets indexResult.
            double diffMin = Math.Pow(10, 14);
            int indexResult = -1;

            GPStime tempGT = new GPStime();

            if (judge == 0)
            {
                tempGT = OneStopPoint.starttime.Clone();
            }
            else if (judge == 1)
            {
                tempGT = OneStopPoint.endtime.Clone();
            }

            Constant.GetLeapSecond(tempGT, ref LeapS);
            tempGT = tempGT + LeapS;
            for (int i = 0; i < OnePPKSolveResult.GoResults.Count; i++)
            {
                double tempDif = Math.Abs(OnePPKSolveResult.GoResults[i].Gt - tempGT);
                if (tempDif < diffMin)
                {
                    diffMin = tempDif;
                    indexResult = i;
                }
            }
            return indexResult;
        }
        #endregion
        /// <summary>
        /// 获取综合解
        /// </summary>
        /// <param name="OneStopPoint"></param>
        /// <param name="tempResult"></param>
        /// <param name="tempStopResult"></param>
        public bool GetRobustSolution(OneKinematic OneStopPoint, List<OneRTKResult> tempResult, ref  OnePeriodResult tempStopResult)
        {
            // Builds the stop's summary. With 11 or more epochs, outliers are removed per axis and
            // the fixed epochs (Status 4) are averaged, or the float epochs (Status 5) when no
            // fixed one is left. With fewer epochs, GetStopResultBaseLittleData averages without
            // removal. Both counts at zero means no solution, and the antenna height correction is
            // applied last.
            tempStopResult.EndTime = OneStopPoint.endtime;
            tempStopResult.StTime = OneStopPoint.starttime;
            tempStopResult.SolveMode = StaticSloveMode.L1L2;
            tempStopResult.PtName = OneStopPoint.markername;

            //定义 A : 固定解  次数
            int FixSolutionCount = 0;
            //定义 B : 浮动解  次数
            int FloatSolutionCount = 0;

            if (tempResult.Count >= 11)
            {
                // N, E and U are cleaned in turn on the same list, so an epoch dropped for one
                // axis is gone for the next; only the count from the U step is used for averaging.
                FixSolutionCount = DoRobustStep(0, 4, ref tempResult);
                FixSolutionCount = DoRobustStep(1, 4, ref tempResult);
                FixSolutionCount = DoRobustStep(2, 4, ref tempResult);
                if (FixSolutionCount != 0)                  //A > 0
                {
                    tempStopResult.Status = 4;
                    tempStopResult.ResultCk = 3;
                    for (int i = 0; i < tempResult.Count; i++)
                    {
                        if (tempResult[i].Status == 4)
                        {
                            // Each fixed epoch adds value divided by count, so the running sum
                            // ends as the mean.
                            tempStopResult.b = tempStopResult.b + (tempResult[i].b / FixSolutionCount);
                            tempStopResult.l = tempStopResult.l + (tempResult[i].l / FixSolutionCount);
                            tempStopResult.h = tempStopResult.h + (tempResult[i].h / FixSolutionCount);
                            tempStopResult.N = tempStopResult.N + (tempResult[i].N / FixSolutionCount);
                            tempStopResult.E = tempStopResult.E + (tempResult[i].E / FixSolutionCount);
                            tempStopResult.U = tempStopResult.U + (tempResult[i].U / FixSolutionCount);
                        }
                    }
                    //计算RMS
                    CalRMS(4, FixSolutionCount, tempResult, ref tempStopResult);
                }
                else                                      //A = 0
                {
                    FloatSolutionCount = DoRobustStep(0, 5, ref tempResult);
                    FloatSolutionCount = DoRobustStep(1, 5, ref tempResult);
                    FloatSolutionCount = DoRobustStep(2, 5, ref tempResult);
                    // Status 5 is set even when no float epoch remains; the caller then fails
                    // because both counts are 0.
                    tempStopResult.Status = 5;

                    for (int i = 0; i < tempResult.Count; i++)
                    {
                        tempStopResult.ResultCk = 2;
                        if (tempResult[i].Status == 5)
                        {
                            tempStopResult.b = tempStopResult.b + (tempResult[i].b / FloatSolutionCount);
                            tempStopResult.l = tempStopResult.l + (tempResult[i].l / FloatSolutionCount);
                            tempStopResult.h = tempStopResult.h + (tempResult[i].h / FloatSolutionCount);
                            tempStopResult.N = tempStopResult.N + (tempResult[i].N / FloatSolutionCount);
                            tempStopResult.E = tempStopResult.E + (tempResult[i].E / FloatSolutionCount);
                            tempStopResult.U = tempStopResult.U + (tempResult[i].U / FloatSolutionCount);
                        }
                    }
                    //计算RMS:
                    CalRMS(5, FloatSolutionCount, tempResult, ref tempStopResult);
                }
            }
            else
            {
                // Fewer than 11 epochs: plain averages, with the counts returned through ref.
                GetStopResultBaseLittleData(tempResult, ref tempStopResult, ref FixSolutionCount, ref FloatSolutionCount);
            }
            if ((FloatSolutionCount == 0) && (FixSolutionCount == 0))
            {
                return false;
            }
            DoAntennaCorrect(OneStopPoint, tempResult, ref tempStopResult);
            return true;
        }
        /// <summary>
        /// 做稳健性处理
        /// </summary>
        /// <param name="type">0:N 1:E 2:U</param>
        /// <param name="SolStatus">解状态</param>
        /// <param name="tempResult">结果集合</param>
        public int DoRobustStep(int type, int SolStatus, ref List<OneRTKResult> tempResult)
        {
            // Removes outliers on one axis among epochs with the given Status. It computes the
            // mean, the spread (floored at 0.01) and the median, then scans; the first epoch more
            // than 3 spreads from both mean and median is removed, and the statistics restart. It
            // returns the count left, or 0 when none match. Example: ten N values of 10.00 and one
            // of 10.50 give mean 10.0455 and spread 0.1437; 10.50 is 0.4545 and 0.5 away, both
            // above 0.4312, so it goes.
            int SolutionCount = 0;
            bool isCircle = true;
            double Mean = 0, Ve = 0, MedianValue = 0;
            List<double> tempList = new List<double>();
            for (int j = 0; j < tempResult.Count; j++)
            {

                if (isCircle)
                {
                    Mean = 0;
                    Ve = 0;
                    tempList.Clear();
                    for (int i = 0; i < tempResult.Count; i++)
                    {
                        if (tempResult[i].Status == SolStatus)
                        {
                            switch (type)
                            {
                                case 0: 
                                    Mean = Mean + tempResult[i].N;
                                    tempList.Add(tempResult[i].N);
                                    break;
                                case 1:
                                    Mean = Mean + tempResult[i].E;
                                    tempList.Add(tempResult[i].E);
                                    break;
                                case 2:
                                    Mean = Mean + tempResult[i].U;
                                    tempList.Add(tempResult[i].U);
                                    break;
                            }
                            SolutionCount = SolutionCount + 1;
                        }
                    }
                    if (SolutionCount == 0)
                    {
                        return 0;
                    }

                    Mean = Mean / SolutionCount;
                    for (int i = 0; i < tempResult.Count; i++)
                    {
                        if (tempResult[i].Status == SolStatus)
                        {
                            switch (type)
                            {
                                case 0:
                                    Ve = Ve + Math.Pow(Mean - tempResult[i].N, 2);
                                    break;
                                case 1:
                                    Ve = Ve + Math.Pow(Mean - tempResult[i].E, 2);
                                    break;
                                case 2:
                                    Ve = Ve + Math.Pow(Mean - tempResult[i].U, 2);
                                    break;
                            }
                        }
                    }
                    Ve = Math.Sqrt(Ve / SolutionCount);
                    // The floor keeps an almost-zero spread from flagging epochs that differ by
                    // tiny amounts.
                    if (Ve < 0.01) Ve = 0.01;
                    //收到噪声影响的因素
                    MedianValue = GetMedianValue(tempList);
                    isCircle = false;
                }
                if (tempResult[j].Status == SolStatus)
                {
                    switch (type)
                    {
                        case 0:
                            if (Math.Abs(tempResult[j].N - Mean) > (3 * Ve) && Math.Abs(tempResult[j].N - MedianValue) > (3 * Ve))
                            {                                                                //判据二  无发现粗差此过程只进行一次所有                                   //判据一 所有测量值减去平均值的绝对值大于三倍方差                                  
                                isCircle = true;
                            }
                            break;
                        case 1:
                            if (Math.Abs(tempResult[j].E - Mean) > (3 * Ve) && Math.Abs(tempResult[j].E - MedianValue) > (3 * Ve))
                            {                                                                //判据二  无发现粗差此过程只进行一次所有                                   //判据一 所有测量值减去平均值的绝对值大于三倍方差                                  
                                isCircle = true;
                            }
                            break;
                        case 2:
                            if (Math.Abs(tempResult[j].U - Mean) > (3 * Ve) && Math.Abs(tempResult[j].U - MedianValue) > (3 * Ve))
                            {                                                                //判据二  无发现粗差此过程只进行一次所有                                   //判据一 所有测量值减去平均值的绝对值大于三倍方差                                  
                                isCircle = true;
                            }
                            break;
                    }
                }
                if (isCircle == true)
                {
                    // After a removal, j becomes -1 so the scan restarts at index 0 with fresh
                    // statistics, and SolutionCount is zeroed so the recount starts over.
                    tempResult.Remove(tempResult[j]);
                    j = -1;
                    SolutionCount = 0;
                }
            }
            return SolutionCount;
        }
        /// <summary>
        /// Sorts the given list in place and returns the middle value, or the mean of the two
        /// middle values for an even count. Example: 3,1,2 gives 2 and 4,1,3,2 gives 2.5.
        /// DoRobustStep only calls it with at least one value.
        /// </summary>
        public double GetMedianValue(List<double> datalist)
        {
            datalist.Sort();
            double midValue = 0.0;
            bool isOdd = true;
            isOdd = Convert.ToBoolean(datalist.Count % 2);
            if (isOdd)
            {
                midValue = datalist[(datalist.Count - 1) / 2];
            }
            else
            {
                midValue = (datalist[(datalist.Count - 2) / 2] + datalist[datalist.Count / 2]) / 2.0;
            }
            return midValue;
        }
        /// <summary>
        /// 计算RMS
        /// </summary>
        /// <param name="SolStatus"></param>
        /// <param name="SolutionCount"></param>
        /// <param name="tempResult"></param>
        /// <param name="tempStopResult"></param>
        public void CalRMS(int SolStatus, int SolutionCount, List<OneRTKResult> tempResult, ref OnePeriodResult tempStopResult)
        {
            // Uses the averaged N, E and U already in tempStopResult as the reference, so it must
            // run after the averaging. The RMS of each axis over the epochs with the given Status
            // is scaled by 1000 and truncated to ushort. Example: N and E RMS of 0.003 and 0.004
            // become 3 and 4, giving Std_Hori 5; with U at 0.012, Rms is 13.
            double Nrms = 0, Erms = 0, Urms = 0;
            for (int i = 0; i < tempResult.Count; i++)
            {
                if (tempResult[i].Status == SolStatus)
                {
                    Nrms = Nrms + Math.Pow(tempStopResult.N - tempResult[i].N, 2);
                    Erms = Erms + Math.Pow(tempStopResult.E - tempResult[i].E, 2);
                    Urms = Urms + Math.Pow(tempStopResult.U - tempResult[i].U, 2);
                }
            }
            Nrms = Math.Sqrt(Nrms / SolutionCount) * 1000;
            Erms = Math.Sqrt(Erms / SolutionCount) * 1000;
            Urms = Math.Sqrt(Urms / SolutionCount) * 1000;
            tempStopResult.Std_Ver = (ushort)(Urms);
            tempStopResult.Std_Hori = (ushort)Math.Sqrt(Nrms * Nrms + Erms * Erms);
            tempStopResult.Rms = (ushort)Math.Sqrt(Nrms * Nrms + Erms * Erms + Urms * Urms);
        }

        /// <summary>
        /// 如果固定解和浮动解的数量小于11采用此函数
        /// </summary>
        /// <param name="tempResult"></param>
        /// <param name="tempStopResult"></param>
        /// <param name="FixSolutionCount"></param>
        /// <param name="FloatSolutionCount"></param>
        public void GetStopResultBaseLittleData(List<OneRTKResult> tempResult, ref  OnePeriodResult tempStopResult,
                                                ref int FixSolutionCount, ref int FloatSolutionCount)
        {
            // Averages without outlier removal: the fixed epochs (Status 4) when there is at least
            // one, otherwise the float epochs (Status 5). The counts come back through the ref
            // parameters and stay 0 when neither status occurs, in which case nothing is averaged.
            for (int j = 0; j < tempResult.Count; j++)
            {
                if (tempResult[j].Status == 4)
                {
                    tempStopResult.b = tempStopResult.b + tempResult[j].b;
                    tempStopResult.l = tempStopResult.l + tempResult[j].l;
                    tempStopResult.h = tempStopResult.h + tempResult[j].h;

                    tempStopResult.N = tempStopResult.N + tempResult[j].N;
                    tempStopResult.E = tempStopResult.E + tempResult[j].E;
                    tempStopResult.U = tempStopResult.U + tempResult[j].U;

                    FixSolutionCount = FixSolutionCount + 1;
                }
            }
            if (FixSolutionCount != 0)
            {
                tempStopResult.Status = 4;
                tempStopResult.ResultCk = 3;
                tempStopResult.b = tempStopResult.b / FixSolutionCount;
                tempStopResult.l = tempStopResult.l / FixSolutionCount;
                tempStopResult.h = tempStopResult.h / FixSolutionCount;

                tempStopResult.N = tempStopResult.N / FixSolutionCount;
                tempStopResult.E = tempStopResult.E / FixSolutionCount;
                tempStopResult.U = tempStopResult.U / FixSolutionCount;
                CalRMS(4, FixSolutionCount, tempResult, ref tempStopResult);
            }
            else
            {
                for (int k = 0; k < tempResult.Count; k++)
                {
                    if (tempResult[k].Status == 5)
                    {
                        tempStopResult.b = tempStopResult.b + tempResult[k].b;
                        tempStopResult.l = tempStopResult.l + tempResult[k].l;
                        tempStopResult.h = tempStopResult.h + tempResult[k].h;

                        tempStopResult.N = tempStopResult.N + tempResult[k].N;
                        tempStopResult.E = tempStopResult.E + tempResult[k].E;
                        tempStopResult.U = tempStopResult.U + tempResult[k].U;

                        FloatSolutionCount = FloatSolutionCount + 1;
                    }
                }
                if (FloatSolutionCount != 0)
                {
                    tempStopResult.Status = 5;
                    tempStopResult.ResultCk = 2;
                    tempStopResult.b = tempStopResult.b / FloatSolutionCount;
                    tempStopResult.l = tempStopResult.l / FloatSolutionCount;
                    tempStopResult.h = tempStopResult.h / FloatSolutionCount;

                    tempStopResult.N = tempStopResult.N / FloatSolutionCount;
                    tempStopResult.E = tempStopResult.E / FloatSolutionCount;
                    tempStopResult.U = tempStopResult.U / FloatSolutionCount;
                    CalRMS(5, FloatSolutionCount, tempResult, ref tempStopResult);
                }
            }
        }
        #region 对得到的结果进行天线改正
        /// <summary>
        /// 对得到的结果进行天线改正
        /// </summary>
        /// <param name="OneStopPoint"></param>
        /// <param name="tempResult"></param>
        /// <param name="tempStopResult"></param>
        public void DoAntennaCorrect(OneKinematic OneStopPoint,
            List<OneRTKResult> tempResult,
            ref OnePeriodResult tempStopResult)
        {
            // Shifts the stop's h and U by the moving header's trueAntiHeight minus the stop's
            // deltaH. For anttype 1, deltaH is first converted by the rover object: through
            // GetBottomHeight when antenna data exists, and GetTruePRPHeight otherwise. Example:
            // trueAntiHeight 1.80 and a converted deltaH of 1.65 raise both h and U by 0.15.
            double antDelta;

            if (Dynamicline.MovObsfile.OFileHeader.ant.isHaveAntaData == true)
            {
                antDelta = OneStopPoint.deltaH;
                if (OneStopPoint.anttype == 1)
                {
                    Dynamicline.MovObsfile.OFileHeader.rover.GetBottomHeight(1, antDelta, out antDelta);
                }

                tempStopResult.h = tempStopResult.h + Dynamicline.MovObsfile.OFileHeader.trueAntiHeight - antDelta;
                tempStopResult.U = tempStopResult.U + Dynamicline.MovObsfile.OFileHeader.trueAntiHeight - antDelta;
            }
            else
            {
                antDelta = OneStopPoint.deltaH;
                if (OneStopPoint.anttype == 1)
                {
                    Dynamicline.MovObsfile.OFileHeader.rover.GetTruePRPHeight(1, antDelta, out antDelta);
                }

                tempStopResult.h = tempStopResult.h + Dynamicline.MovObsfile.OFileHeader.trueAntiHeight - antDelta;
                tempStopResult.U = tempStopResult.U + Dynamicline.MovObsfile.OFileHeader.trueAntiHeight - antDelta;
            }
        }
        #endregion
        #endregion

        #region 进行解算
        /// <summary>
        /// 进行解算
        /// </summary>
        public void RTKSolveLine()
        {
            // Hands ComObsList and the sorted stop records to StopGOSlove. ComObsList is only
            // filled by GetComData or GetObeservationData, so one of them has to run first.
            List<OneKinematic> TempKinematicInfo = new List<OneKinematic>();
            List<OneKinematic> TempKinematicInfo1 = Dynamicline.MovObsfile.OFileHeader.KinematicInfo;
            if (TempKinematicInfo1 != null)
            {
                if (TempKinematicInfo1.Count != 0)
                {
                    TempKinematicInfo = new List<OneKinematic>(TempKinematicInfo1);
                }
            }
            //按时间排序
            TempKinematicInfo.Sort();

            StopGOSlove PPK = new StopGOSlove(Dynamicline);
            PPK.SolveStopAndGoLine(ComObsList, TempKinematicInfo);
        }
        #endregion

        #region 输出一条信息(可选择是否输出)
        /// <summary>
        /// 输出一条信息(可选择是否输出)
        /// </summary>
        /// <param name="ProcessStr">进度信息</param>
        /// <param name="InfoType">进度信息类型</param>
        public void OutPutMessage(String ProcessStr, ProInfoType InfoType)
        {
            // Messages go to the project document, tagged as baseline output with this line's
            // name, only while isOutPutMsgOrStep is true.
            if (isOutPutMsgOrStep == true)
            {
                ProcessInfoEventArgs myProcessInfoEventArgs = new ProcessInfoEventArgs(ProcessStr, InfoType, ProInfoSourceType.Baseline, Dynamicline.LineName);
                Dynamicline.ProDoc.PostProinfoMsg(myProcessInfoEventArgs);
            }
        }

        /// <summary>
        /// 输出一条信息
        /// </summary>
        /// <param name="currentStep">当前步数（如当前正在读取第几颗星）</param>
        /// <param name="totalSteps">一共多少步</param>
        /// <param name="stepMsg">其他信息</param>
        private void OutPutSolveStep(int currentStep, int totalSteps, String stepMsg)
        {
            // Posts a per-epoch step with kind 1; OutPutSolveStep_progress posts the stage counter
            // with kind 0.
            if (isOutPutMsgOrStep == true)
            {
                ProStepEventArgs tem_StepEventArgs = new ProStepEventArgs(1, currentStep, totalSteps, stepMsg);
                Dynamicline.ProDoc.PostStepMsg(tem_StepEventArgs);
            }
        }
        private void OutPutSolveStep_progress(int currentStep, int totalSteps, String stepMsg)
        {
            if (isOutPutMsgOrStep == true)
            {
                ProStepEventArgs tem_StepEventArgs = new ProStepEventArgs(0, currentStep, totalSteps, stepMsg);
                Dynamicline.ProDoc.PostStepMsg(tem_StepEventArgs);
            }
        }
        #endregion

    }
}
