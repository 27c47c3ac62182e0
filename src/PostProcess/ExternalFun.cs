/*
 * Runs a dynamic baseline solve from file paths and writes the results, and separately builds a
 * RINEX conversion from epochs held in memory. ProcessGISDymFile loads one static and one dynamic
 * observation file into the shared static PostProcessMain project. It picks RTK or StopAndGO mode
 * depending on whether an RSP path is given, solves the first baseline, and passes the solved line
 * to WriteDynamicResultFile (a text header followed by binary records) and WriteDynamicResultText
 * (one text line per result). Both writers branch on the result manager's SolveMode and read only
 * the first DynamicResultList entry; the binary writer maps solver statuses through
 * ConvertSolveStatus. ConvertRinex uses its own fresh PostProjectDoc, fills an ObsFile header from
 * its arguments and lets RinexBuilder write the output.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.CompilerServices;
using QUADATIA.CoordLib;
using HQC;
using Position;
using Code;

namespace PostProcess
{
    /// <summary>
    /// 提供给后台所有接口函数
    /// </summary>
    public class ExternalFun
    {
        /// <summary>
        /// 处理的工程文件 全局公用
        /// </summary>
        public static PostProjectDoc PostProcessMain = new PostProjectDoc();

        /// <summary>
        /// 解算动态残留文件
        /// </summary>
        /// <param name="staticFilePath"> 静态数据文件 </param>
        /// <param name="DynamicFilePath"> 动态数据文件 </param>
        /// <param name="RSPFilePath">     残留数据文件 </param>
        /// <param name="RefPos">          静态数据文件 已知点座标 </param>
        /// <param name="isOutputGoResult">  结果中是否输出GO历元</param>
        /// <param name="outResultPath">   结果输出文件 </param>
        /// <param name="Errorlog">        返回错误信息 </param>
        /// <returns> 
        ///     1 代表成功
        ///     0 代表失败  具体原因查看Errorlog
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ProcessGISDymFile(string staticFilePath,
                                            string DynamicFilePath,
                                            string RSPFilePath,
                                            double[] RefPos,
                                            bool isOutputGoResult,
                                            string outResultPath,
                                            out string Errorlog)
        {
            // Errorlog starts empty and stays empty on the two paths that return 0 for an
            // unrecognised file ending; every other failure path sets it before returning.
            Errorlog = "";
            string path = Application.ExecutablePath;
            // Truncates the executable path to end one character past the last match of catalog
            // string 6954, and every data and temp path below is built by appending to this
            // prefix. With no match, LastIndexOf gives -1, so Substring(0, 0) makes the prefix
            // empty. This runs outside the try, but it cannot throw for that case.
            path = path.Substring(0, path.LastIndexOf(StringCatalog.StringLookup.Get(6954)) + 1);
            // From here on, any exception is turned into a return of 0 with the message and stack
            // trace in Errorlog. That includes Substring failing on a file name shorter than three
            // characters.
            try
            {
                // A catalog-named directory beside the executable is deleted recursively, with all
                // its contents, before each run, so nothing left there by an earlier call is seen
                // by this one.
                string tempfile = path + StringCatalog.StringLookup.Get(9612);

                if (System.IO.Directory.Exists(tempfile))
                {
                    System.IO.Directory.Delete(tempfile, true);
                }


                // The project object is static and reused by every call, so its station,
                // observation file and baseline lists are emptied first; otherwise BaselineList[0]
                // below could be a baseline from a previous call. Two calls running at the same
                // time would act on the same lists.
                PostProcessMain.StationList.Clear();
                PostProcessMain.ObsFileList.Clear();
                PostProcessMain.BaselineList.Clear();

                //获取椭球参数             
                PostProcessMain.ProInfo.myTempPar.pEllipser = DatumReader.ReadEllipses(path + StringCatalog.StringLookup.Get(9628));
                // Ellipsoid parameters are read from a catalog-named file next to the executable,
                // and the project path is set to that directory. Both happen before any
                // observation file is loaded.
                PostProcessMain.ProInfo.SetProPath(StringCatalog.StringLookup.Get(9672), path);

                //默认配置APDC 后处理工程
                PostProcessMain.ProInfo.QUADATIAPtNameType = 1;

                // Both paths must name existing files; if either is missing, the final else branch
                // returns 0 with a resource message.
                string SFile = staticFilePath;
                string DFile = DynamicFilePath;

                //动静文件存在 可以计算
                if (File.Exists(SFile) && File.Exists(DFile))
                {
                    // Two load arguments: slot 0 holds the static file with tag 1, and slot 1
                    // holds the dynamic file with tag 2.
                    loadfileArg[] files = new loadfileArg[2];
                    // The format is decided from the file name alone. A lower-cased last three
                    // characters equal to catalog string 9684 or 9694 selects QUADATIA_FORMAT. A
                    // last character equal to 6966, or a last three equal to 9704, selects
                    // RINEX_FORMAT. Any other ending returns 0 at once. The three-character test
                    // runs first, so a name shorter than three characters throws and is caught.
                    GPSData.ObsFileType SFileType = GPSData.ObsFileType.QUADATIA_FORMAT;
                    //设置静态文件
                    if (SFile.Substring(SFile.Length - 3, 3).ToLower() == StringCatalog.StringLookup.Get(9684)
                        || SFile.Substring(SFile.Length - 3, 3).ToLower() == StringCatalog.StringLookup.Get(9694))
                        SFileType = GPSData.ObsFileType.QUADATIA_FORMAT;
                    else if (SFile.Substring(SFile.Length - 1, 1).ToLower() == StringCatalog.StringLookup.Get(6966) ||
                        SFile.Substring(SFile.Length - 3, 3).ToLower() == StringCatalog.StringLookup.Get(9704))
                        SFileType = GPSData.ObsFileType.RINEX_FORMAT;
                    else { return 0; }
                    files[0] = new loadfileArg(SFile, SFileType, 1);

                    //设置动态文件
                    if (DFile.Substring(DFile.Length - 3, 3).ToLower() == StringCatalog.StringLookup.Get(9684) ||
                        DFile.Substring(DFile.Length - 3, 3).ToLower() == StringCatalog.StringLookup.Get(9694))
                        SFileType = GPSData.ObsFileType.QUADATIA_FORMAT;
                    else if (DFile.Substring(DFile.Length - 1, 1).ToLower() == StringCatalog.StringLookup.Get(6966) ||
                        DFile.Substring(DFile.Length - 3, 3).ToLower() == StringCatalog.StringLookup.Get(9704))
                        SFileType = GPSData.ObsFileType.RINEX_FORMAT;
                    else { return 0; }
                    // SFileType is reused for the dynamic file, but every accepted branch above
                    // assigns it, so the static file's format never carries over into this entry.
                    files[1] = new loadfileArg(DFile, SFileType, 2);

                    //载入数据文件
                    PostProcessMain.PostStepMsg(new ProStepEventArgs(0, 0, 2, StringCatalog.StringLookup.Get(9714)));
                    // After this call the method relies on BaselineList and ObsFileList being
                    // filled from the two files; the progress messages before and after it are the
                    // only feedback sent while loading.
                    PostProcessMain.LoadObsFile(files);
                    PostProcessMain.PostStepMsg(new ProStepEventArgs(0, 1, 2,
                                                                    StringCatalog.StringLookup.Get(9730)));

                    //判断文件是否正确载入
                    if (PostProcessMain.BaselineList.Count < 1)
                    {
                        // No baseline was produced from the two files, so there is nothing to
                        // solve.
                        Errorlog = Properties.Resources.ONbHu8iU3R();
                        return 0;
                    }

                    //得到动态基线
                    DynamicLine dymLine = PostProcessMain.BaselineList[0] as DynamicLine;
                    // Only the first baseline is used, and it has to be a DynamicLine; the as-cast
                    // yields null for any other baseline type, which ends the call with 0.
                    if (dymLine == null)
                    {
                        Errorlog = Properties.Resources.IO0nieuwVY();
                        return 0;
                    }

                    //解算
                    dymLine.SolveConfig.SloveMode = DynamicSloveMode.RTK;
                    // RTK is the starting mode; the five-element system selection array is set
                    // exactly as shown and not changed again in this method.
                    dymLine.SolveConfig.UsedSystem = new int[] { 1, 0, 1, 0, 0 };


                    // A null RSPFilePath keeps RTK mode. Any other value, including an empty
                    // string, is loaded into the header of every observation file flagged dynamic,
                    // passing that file's start time, and the project's station list is refreshed
                    // from that file. The mode then switches to StopAndGO even if no file was
                    // flagged dynamic.
                    if (RSPFilePath != null)
                    {
                        for (int i = 0; i < PostProcessMain.ObsFileList.Count; i++)
                        {
                            if (PostProcessMain.ObsFileList[i].IsDynamic)
                            {
                                //读取残留文件
                                PostProcessMain.ObsFileList[i].OFileHeader.KinematicInfo =
                                    RinexDecoder.Load_RSPFile(
                                        RSPFilePath,
                                        PostProcessMain.ObsFileList[i].OFileHeader.startTime.datetime);


                                //更新工作站数据
                                PostProcessMain.UpdateDynamicObsfileStationList(PostProcessMain.ObsFileList[i]);

                            }




                        }

                        //解算模式 Go
                        dymLine.SolveConfig.SloveMode = DynamicSloveMode.StopAndGO;

                    }
                    // A reference coordinate is applied only when exactly three values are
                    // supplied; otherwise the reference station keeps whatever position loading
                    // gave it. The values are added as a user-input SpatialPosition with an empty
                    // name, and the returned index is stored in PosIndex so the station points at
                    // this new entry.
                    if (RefPos != null && RefPos.Length == 3)
                    {

                        int idx = dymLine.RefObsfile.ObsStation.UpdateOneStationPosition(
                           StationPosSourceType.UserInput, "", new Position.SpatialPosition(RefPos[0],
                           RefPos[1], RefPos[2]));
                        dymLine.RefObsfile.ObsStation.PosIndex = idx;
                    }
                    // The solve runs only after the mode, the RSP data and the reference position
                    // have all been set on the line and its files.
                    dymLine.SloveDymLine();

                    //输出结果
                    if (dymLine.SolveResultManage.IsHaveSolved && dymLine.SolveResultManage.IsSolveCorrect)
                    {
                        // Output happens only when the manager reports the line both solved and
                        // correct. The binary file is written to outResultPath exactly as given.
                        string fileOut = outResultPath;
                        bool _nGenDymCSVOut = WriteDynamicResultFile(fileOut, isOutputGoResult,
                        dymLine);

                        if (!_nGenDymCSVOut)
                        {
                            Errorlog = Properties.Resources.xMyRehghaX();
                            return 0;
                        }

                        // The text file's name replaces every occurrence of catalog string 9742 in
                        // outResultPath with catalog string 9754. If outResultPath has no such
                        // occurrence, the name is unchanged and the text output overwrites the
                        // binary file just written.
                        string outres2 = outResultPath.Replace(StringCatalog.StringLookup.Get(9742), StringCatalog.StringLookup.Get(9754));
                        bool _nGenDymCSVOut2 = WriteDynamicResultText(outres2, isOutputGoResult, dymLine);
                        // Both writers report failure with the same resource message, so Errorlog
                        // does not say which of the two files failed.
                        if (!_nGenDymCSVOut2)
                        {
                            Errorlog = Properties.Resources.xMyRehghaX();
                            return 0;
                        }
                    }
                    else
                    {
                        // Reached when the solve did not finish or was not flagged correct; no
                        // output file is created in that case.
                        Errorlog = Properties.Resources.HH44Mhpakh();
                        return 0;
                    }
                }
                else
                {
                    // One or both input paths do not exist on disk.
                    Errorlog = Properties.Resources.dAHRm01Oir();
                    return 0;
                }
            }
            catch (Exception ex)
            {
                // Message and stack trace are joined with no separator between them.
                Errorlog = ex.Message + ex.StackTrace;
                return 0;
            }

            // 1 is returned only after both output files were written successfully.
            return 1;
        }

        /// <summary>
        /// 输出动态结果到文件里
        /// </summary>
        /// <param name="filename">  输出文件名</param>
        /// <param name="isOutputGo"> 是否输出GO历元</param>
        /// <param name="dymLine">   解算好的动态基线</param>
        /// <returns>写入成功返回true;否则返回false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool WriteDynamicResultText(string filename, bool isOutputGo, DynamicLine dymLine)
        {
            // Writes one catalog header line, then one fixed-layout text line per result. It uses
            // only the first DynamicResultList entry, and only when that entry's runtime type
            // matches SolveMode; an empty list or a type mismatch leaves just the header. Any
            // exception makes the method return false.
            try
            {
                // Opened with append set to false, so an existing file of the same name is
                // overwritten.
                StreamWriter w = new StreamWriter(filename, false);

                w.WriteLine(StringCatalog.StringLookup.Get(9766));
                // The three branches differ mainly in which lists they print. RTD prints period
                // results and, when isOutputGo is true, per-epoch results. StopAndGO and RTK print
                // period results and, when isOutputGo is true, the Go results.
                if (dymLine.SolveResultManage.SolveMode == DynamicSloveMode.RTD
                    && dymLine.SolveResultManage.DynamicResultList.Count > 0)
                {
                    if (dymLine.SolveResultManage.DynamicResultList[0] is DynamicSloveRTDResult)
                    {
                        DynamicSloveRTDResult res = dymLine.SolveResultManage.DynamicResultList[0]
                            as DynamicSloveRTDResult;
                        // n is one running line number across both loops, so the optional second
                        // list continues the count: with 3 period results, the first epoch or Go
                        // line is numbered 4.
                        int n = 0;

                        for (int i = 0; i < res.PeriodResults.Count; i++)
                        {

                            n++;
                            OnePeriodResult one = res.PeriodResults[i];

                            // b and l are treated as radians: they are converted to degrees,
                            // printed as absolute values with catalog format 9784, and given a
                            // suffix chosen by sign. b = -0.5 gives 28.6479 with the negative-side
                            // suffix. A value of exactly 0 also takes the negative-side suffix,
                            // because the test is b > 0.
                            string Lat = (Math.Abs(one.b * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                (one.b > 0 ? StringCatalog.StringLookup.Get(2382) : StringCatalog.StringLookup.Get(2358));
                            string Lng = (Math.Abs(one.l * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                (one.l > 0 ? StringCatalog.StringLookup.Get(2722) : StringCatalog.StringLookup.Get(2340));


                            // Layout: the counter right-aligned in 5 columns, catalog string 6572,
                            // the point name right-aligned in 8, start and end times in format
                            // 9792, then format 9832 filled with latitude, longitude, height,
                            // status and Rms/10/1000. An Rms of 1500 prints as 0.15. PadLeft never
                            // shortens, so a name longer than 8 characters pushes the later
                            // columns right.
                            string lineRes = n.ToString().PadLeft(5) + StringCatalog.StringLookup.Get(6572) + one.PtName.PadLeft(8) +
                             one.StTime.datetime.ToString(StringCatalog.StringLookup.Get(9792)) + one.EndTime.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                             String.Format(StringCatalog.StringLookup.Get(9832), Lat, Lng, one.h
                                                                       , one.Status, one.Rms / 10 / 1000.0d);
                            //写入文件
                            w.WriteLine(lineRes);
                        }

                        if (isOutputGo)
                        {
                            // Epoch lines are added only when isOutputGo is true, after all period
                            // lines.
                            for (int i = 0; i < res.EpochResults.Count; i++)
                            {

                                n++;
                                OneEpochResult one = res.EpochResults[i];

                                string Lat = (Math.Abs(one.b * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                    (one.b > 0 ? StringCatalog.StringLookup.Get(2382) : StringCatalog.StringLookup.Get(2358));
                                string Lng = (Math.Abs(one.l * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                    (one.l > 0 ? StringCatalog.StringLookup.Get(2722) : StringCatalog.StringLookup.Get(2340));


                                // An epoch result has a single time, so Gt is printed twice to
                                // fill the start and end columns, and its status column is the
                                // constant 2 rather than a stored status.
                                string lineRes = n.ToString().PadLeft(5) + StringCatalog.StringLookup.Get(6572) + one.ptName.PadLeft(8)
                                    + one.Gt.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                                    one.Gt.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                                 String.Format(StringCatalog.StringLookup.Get(9832), Lat, Lng, one.h
                                                                           , 2, one.Rms / 10 / 1000.0d);
                                //写入文件
                                w.WriteLine(lineRes);
                            }
                        }
                    }
                }
                else if (dymLine.SolveResultManage.SolveMode == DynamicSloveMode.StopAndGO
                    && dymLine.SolveResultManage.DynamicResultList.Count > 0)
                {
                    // Same layout as the RTD branch; only the result type checked differs.
                    if (dymLine.SolveResultManage.DynamicResultList[0] is DynamicSloveStopAndGoResult)
                    {
                        DynamicSloveStopAndGoResult res = dymLine.SolveResultManage.DynamicResultList[0]
                            as DynamicSloveStopAndGoResult;
                        int n = 0;

                        for (int i = 0; i < res.PeriodResults.Count; i++)
                        {

                            n++;
                            OnePeriodResult one = res.PeriodResults[i];

                            string Lat = (Math.Abs(one.b * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                (one.b > 0 ? StringCatalog.StringLookup.Get(2382) : StringCatalog.StringLookup.Get(2358));
                            string Lng = (Math.Abs(one.l * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                (one.l > 0 ? StringCatalog.StringLookup.Get(2722) : StringCatalog.StringLookup.Get(2340));


                            string lineRes = n.ToString().PadLeft(5) + StringCatalog.StringLookup.Get(6572) + one.PtName.PadLeft(8) +
                            one.StTime.datetime.ToString(StringCatalog.StringLookup.Get(9792)) + one.EndTime.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                             String.Format(StringCatalog.StringLookup.Get(9832), Lat, Lng, one.h
                                                                       , one.Status, one.Rms / 10 / 1000.0d);


                            //写入文件
                            w.WriteLine(lineRes);
                        }

                        if (isOutputGo)
                        {
                            // Go results carry one time, Gt, which is printed in both time
                            // columns; unlike RTD epochs, they print their own Status.
                            for (int i = 0; i < res.GoResults.Count; i++)
                            {

                                n++;
                                OneRTKResult one = res.GoResults[i];

                                string Lat = (Math.Abs(one.b * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                    (one.b > 0 ? StringCatalog.StringLookup.Get(2382) : StringCatalog.StringLookup.Get(2358));
                                string Lng = (Math.Abs(one.l * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                    (one.l > 0 ? StringCatalog.StringLookup.Get(2722) : StringCatalog.StringLookup.Get(2340));


                                string lineRes = n.ToString().PadLeft(5) + StringCatalog.StringLookup.Get(6572) +
                                    one.PtName.PadLeft(8) + one.Gt.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                                    one.Gt.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                                 String.Format(StringCatalog.StringLookup.Get(9832), Lat, Lng, one.h
                                                                           , one.Status, one.Rms / 10 / 1000.0d);

                                //写入文件
                                w.WriteLine(lineRes);
                            }
                        }
                    }
                }
                else if (dymLine.SolveResultManage.SolveMode == DynamicSloveMode.RTK
                    && dymLine.SolveResultManage.DynamicResultList.Count > 0)
                {
                    // The RTK branch expects a DynamicSlovePPKResult; any other type in the first
                    // slot produces a header-only file.
                    if (dymLine.SolveResultManage.DynamicResultList[0] is DynamicSlovePPKResult)
                    {
                        DynamicSlovePPKResult res = dymLine.SolveResultManage.DynamicResultList[0] as DynamicSlovePPKResult;
                        int n = 0;

                        for (int i = 0; i < res.PeriodResults.Count; i++)
                        {

                            n++;
                            OnePeriodResult one = res.PeriodResults[i];

                            string Lat = (Math.Abs(one.b * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                (one.b > 0 ? StringCatalog.StringLookup.Get(2382) : StringCatalog.StringLookup.Get(2358));
                            string Lng = (Math.Abs(one.l * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                (one.l > 0 ? StringCatalog.StringLookup.Get(2722) : StringCatalog.StringLookup.Get(2340));


                            string lineRes = n.ToString().PadLeft(5) + StringCatalog.StringLookup.Get(6572) + one.PtName.PadLeft(8) +
                             one.StTime.datetime.ToString(StringCatalog.StringLookup.Get(9792)) + one.EndTime.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                             String.Format(StringCatalog.StringLookup.Get(9832), Lat, Lng, one.h
                                                                       , one.Status, one.Rms / 10 / 1000.0d);
                            //写入文件
                            w.WriteLine(lineRes);
                        }

                        if (isOutputGo)
                        {
                            for (int i = 0; i < res.GoResults.Count; i++)
                            {

                                n++;
                                OneRTKResult one = res.GoResults[i];

                                string Lat = (Math.Abs(one.b * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                    (one.b > 0 ? StringCatalog.StringLookup.Get(2382) : StringCatalog.StringLookup.Get(2358));
                                string Lng = (Math.Abs(one.l * 180 / Math.PI)).ToString(StringCatalog.StringLookup.Get(9784)) +
                                    (one.l > 0 ? StringCatalog.StringLookup.Get(2722) : StringCatalog.StringLookup.Get(2340));


                                // RTK Go lines use format 9914, which takes one more argument: the
                                // satellite count. In place of Rms they print the combined
                                // deviation sqrt(Std_Hori² + Std_Ver²)/10/1000, so Std_Hori 30 and
                                // Std_Ver 40 give 50, printed as 0.005. The double casts make the
                                // squares floating-point whatever numeric type the deviations
                                // have.
                                string lineRes = n.ToString().PadLeft(5) + StringCatalog.StringLookup.Get(6572) +
                                    one.PtName.PadLeft(8) + one.Gt.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                                    one.Gt.datetime.ToString(StringCatalog.StringLookup.Get(9792)) +
                                 String.Format(StringCatalog.StringLookup.Get(9914), Lat, Lng, one.h
                                                                           , one.Status, one.SateNum
                                                                           , Math.Sqrt((double)one.Std_Hori * one.Std_Hori + (double)one.Std_Ver * one.Std_Ver) / 10 / 1000.0d);

                                //写入文件
                                w.WriteLine(lineRes);
                            }
                        }
                    }
                }

                // Close flushes the buffered lines to disk and releases the file.
                w.Close();
            }
            catch (Exception)
            {
                // Any I/O or data error becomes false; the caller turns that into its resource
                // message.
                return false;
            }

            return true;
        }

        /// <summary>
        ///  转换 Rinex 文件
        /// </summary>
        /// <param name="orgFilename"> 源文件名</param>
        /// <param name="ptName">    4位点名</param>
        /// <param name="antType">       天线类型</param>
        /// <param name="roverName">     测站名</param>
        /// <param name="roverID">       测站ID</param>
        /// <param name="antiHeight">    天线高</param>
        /// <param name="leapSecond">     闰秒数</param>
        /// <param name="apxBLHPos">      近似坐标</param>
        /// <param name="data">           观测值数据</param>
        /// <param name="Sates">          GPS 星历</param>
        /// <param name="GloSates">       GLONASS 星历</param>
        /// <param name="CmpSates">       北斗 星历</param>
        /// <param name="GalSates">       Galileo 星历</param>
        /// <param name="outPath">        存储目录</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int ConvertRinex(string orgFilename, string ptName, string antType, string roverName,
                                       string roverID,
                                       double antiHeight, int leapSecond,
                                       double[] apxBLHPos, GPSData.EpochObserv[] data,
                                       GPSData.NavData[] Sates,
                                       GPSData.GLONav[] GloSates,
                                       GPSData.CMPNav[] CmpSates,
                                       GPSData.GALNav[] GalSates,
                                       string outPath)
        {
            //如果数据 为空 则退出
            if (data == null)
                return 0;
            //数据至少5个观测值
            if (data.Length < 5)
                return 0;

            // Returns 0 for null data or fewer than five epochs, -1 when outPath is not an
            // existing directory, -2 for an empty orgFilename, -3 when RinexBuilder throws, and 1
            // on success. The checks run in that order, so a short data array reports 0 even if
            // the directory is also missing. apxBLHPos is read outside any try and needs at least
            // three elements.
            if (!Directory.Exists(outPath))
                return -1;

            // Only the empty string is rejected; a null orgFilename passes this test and is joined
            // into the path as nothing.
            if (orgFilename == "")
                return -2;

            //得到rinex 文件头
            string filename = Path.GetDirectoryName(outPath) + StringCatalog.StringLookup.Get(6954) + orgFilename;

            // The ObsFile carries the header fields set below into RinexBuilder. Its name is the
            // directory part of outPath joined to orgFilename with catalog string 6954, its type
            // is fixed to QUADATIA_FORMAT, and its index is 0. Path.GetDirectoryName returns the
            // parent of outPath when outPath has no trailing separator.
            GPSData.ObsFileType ftype = GPSData.ObsFileType.QUADATIA_FORMAT;
            // A separate project object is created, so this conversion leaves the shared
            // PostProcessMain lists untouched.
            PostProjectDoc ProFile = new PostProjectDoc();

            ObsFile Ofile = new ObsFile(filename, ftype, 0, ProFile);

            // apxBLHPos is taken as B, L, H in that order and converted to a spatial position for
            // the header.
            Ofile.OFileHeader.ApproxPos =
                new GeoPosition(apxBLHPos[0], apxBLHPos[1], apxBLHPos[2]).ConvertToSpatialPosition();
            Ofile.OFileHeader.ant.TYPE = antType;

            int k = 0;
            // The interval is the smallest positive gap between consecutive epoch times, starting
            // from 10000. Times 0, 1, 1, 4 give gaps 1, 0 and 3, so the interval is 1. Zero and
            // negative gaps are skipped, so if no gap is positive the interval stays 10000.
            double InternalV = 10000.0d;
            for (k = 0; k < data.Length - 1; k++)
            {
                double t = data[k + 1].EpochTime - data[k].EpochTime;
                if ((t > 0) && t < InternalV)
                    InternalV = t;
            }


            Ofile.OFileHeader.Internal = InternalV;
            Ofile.OFileHeader.trueAntiHeight = antiHeight;

            // deltaE and deltaN are forced to 0; only the antenna height is taken from the
            // arguments.
            Ofile.OFileHeader.deltaE = 0;
            Ofile.OFileHeader.deltaN = 0;

            // ptName goes into MarkerName without a length check, roverName into the rover Comment
            // and roverID into RoverID.
            Ofile.OFileHeader.MarkerName = ptName;
            Ofile.OFileHeader.rover.Comment = roverName;
            Ofile.OFileHeader.RoverID = roverID;            

            // Start and end times come from the first and last array elements, so data must be in
            // time order for the header to cover the whole set.
            Ofile.OFileHeader.startTime = data[0].EpochTime.Clone();
            Ofile.OFileHeader.endTime = data[data.Length - 1].EpochTime.Clone();
            Ofile.OFileHeader.UTCLeap = leapSecond;



            // Only the builder call is guarded; any exception from it is discarded and reported as
            // -3.
            try
            {
                RinexBuilder.Convert2RinexFile(Ofile, data, Sates, GloSates, CmpSates, GalSates, outPath);
            }
            catch (Exception)
            {
                return -3;
            }

            return 1;
        }

        /// <summary>
        /// 生成动态结果文件 文件头之后为二进制记录 输出的坐标是 大地坐标
        /// </summary>
        /// <param name="filename">  输出文件名</param>
        /// <param name="isOutputGo"> 是否输出GO历元</param>
        /// <param name="dymLine">   解算好的动态基线结果</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool WriteDynamicResultFile(string filename, bool isOutputGo, DynamicLine dymLine)
        {
            // Writes a catalog text header line followed by binary records, one per result, each
            // holding in order: solution type, year, month, day, hour, minute, second, b, l, h, a
            // DOP field, a satellite count and two deviations. BitConverter writes each field in
            // the machine's byte order, with no separators or record count, so a reader must know
            // every field's width. Any exception makes the method return false.
            try
            {
                StreamWriter writer = new StreamWriter(filename, false);
                //文件头
                writer.WriteLine(StringCatalog.StringLookup.Get(10008));


                #region 写观测值数据SCP
                // The text writer is closed before the FileStream reopens the same file in Append
                // mode. This flushes the header and releases the file, so the binary records land
                // after the header.
                writer.Close();

                FileStream f = File.Open(filename, FileMode.Append);

                // As in the text writer, only the first DynamicResultList entry is used, and only
                // if its type matches SolveMode. In RTD mode only epoch results are written and
                // isOutputGo has no effect; the other two modes write period results and add Go
                // results when isOutputGo is true.
                if (dymLine.SolveResultManage.SolveMode == DynamicSloveMode.RTD
                    && dymLine.SolveResultManage.DynamicResultList.Count > 0)
                {
                    if (dymLine.SolveResultManage.DynamicResultList[0] is DynamicSloveRTDResult)
                    {
                        DynamicSloveRTDResult res = dymLine.SolveResultManage.DynamicResultList[0]
                            as DynamicSloveRTDResult;

                        for (int i = 0; i < res.EpochResults.Count; i++)
                        {

                            byte[] bSCP = new byte[0];
                            OneEpochResult one = res.EpochResults[i];

                            //解算类型
                            bSCP = BitConverter.GetBytes(3);
                            // RTD records use the fixed int 3 as their type (four bytes) instead
                            // of converting a status.
                            f.Write(bSCP, 0, bSCP.Length);

                            //年月日
                            bSCP = BitConverter.GetBytes(one.Gt.datetime.Year);
                            // DateTime date and time parts are ints, so each takes four bytes.
                            // Seconds are whole, so any fraction of a second is not stored.
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.Gt.datetime.Month);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.Gt.datetime.Day);
                            f.Write(bSCP, 0, bSCP.Length);


                            //时分秒
                            bSCP = BitConverter.GetBytes(one.Gt.datetime.Hour);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.Gt.datetime.Minute);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.Gt.datetime.Second);
                            f.Write(bSCP, 0, bSCP.Length);


                            //BLH
                            bSCP = BitConverter.GetBytes(one.b);
                            // b, l and h are written unconverted; the text writer turns b and l
                            // from radians into degrees, but this file keeps them as stored.
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.l);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.h);
                            f.Write(bSCP, 0, bSCP.Length);

                            //PDOP
                            bSCP = BitConverter.GetBytes((ushort)(0.04 * 1000));
                            // The DOP field is the constant (ushort)(0.04 * 1000) = 40, two bytes;
                            // only Go records write their own Dop.
                            f.Write(bSCP, 0, bSCP.Length);

                            //卫星数目
                            byte sateNum = ((byte)8);
                            // The count 8 passes through a byte and is widened to short, so it
                            // takes two bytes like the count in the other branches.
                            bSCP = BitConverter.GetBytes((short)sateNum);
                            f.Write(bSCP, 0, bSCP.Length);

                            //Std
                            bSCP = BitConverter.GetBytes(one.Std_Hori);
                            // Std_Hori and then Std_Ver end each record; their widths follow their
                            // declared types.
                            f.Write(bSCP, 0, bSCP.Length);

                            bSCP = BitConverter.GetBytes(one.Std_Ver);
                            f.Write(bSCP, 0, bSCP.Length);




                        }
                    }
                }
                else if (dymLine.SolveResultManage.SolveMode == DynamicSloveMode.StopAndGO
                    && dymLine.SolveResultManage.DynamicResultList.Count > 0)
                {
                    if (dymLine.SolveResultManage.DynamicResultList[0] is DynamicSloveStopAndGoResult)
                    {
                        DynamicSloveStopAndGoResult res = dymLine.SolveResultManage.DynamicResultList[0]
                            as DynamicSloveStopAndGoResult;

                        for (int i = 0; i < res.PeriodResults.Count; i++)
                        {

                            byte[] bSCP = new byte[0];
                            OnePeriodResult one = res.PeriodResults[i];

                            //解算类型
                            bSCP = BitConverter.GetBytes(ConvertSolveStatus(one.Status));
                            // Period records take their type from ConvertSolveStatus, so the int
                            // written depends on the solver status.
                            f.Write(bSCP, 0, bSCP.Length);

                            //年月日
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Year);
                            // Period records are stamped with their start time only; the end time
                            // is not stored in this file.
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Month);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Day);
                            f.Write(bSCP, 0, bSCP.Length);


                            //时分秒
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Hour);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Minute);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Second);
                            f.Write(bSCP, 0, bSCP.Length);


                            //BLH
                            bSCP = BitConverter.GetBytes(one.b);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.l);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.h);
                            f.Write(bSCP, 0, bSCP.Length);

                            //PDOP
                            bSCP = BitConverter.GetBytes((ushort)(0.04 * 1000));
                            f.Write(bSCP, 0, bSCP.Length);

                            //卫星数目
                            bSCP = BitConverter.GetBytes((short)8);
                            f.Write(bSCP, 0, bSCP.Length);

                            //Std
                            bSCP = BitConverter.GetBytes(one.Std_Hori);
                            f.Write(bSCP, 0, bSCP.Length);

                            bSCP = BitConverter.GetBytes(one.Std_Ver);
                            f.Write(bSCP, 0, bSCP.Length);
                        }

                        if (isOutputGo)
                        {
                            // Go records use each result's own Gt, Dop and SateNum. The Dop
                            // field's width follows its declared type, so records keep one size
                            // only if Dop is also two bytes like the constant in period records.
                            for (int i = 0; i < res.GoResults.Count; i++)
                            {

                                byte[] bSCP = new byte[0];
                                OneRTKResult one = res.GoResults[i];

                                //解算类型
                                bSCP = BitConverter.GetBytes(ConvertSolveStatus(one.Status));
                                f.Write(bSCP, 0, bSCP.Length);

                                //年月日
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Year);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Month);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Day);
                                f.Write(bSCP, 0, bSCP.Length);


                                //时分秒
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Hour);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Minute);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Second);
                                f.Write(bSCP, 0, bSCP.Length);


                                //BLH
                                bSCP = BitConverter.GetBytes(one.b);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.l);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.h);
                                f.Write(bSCP, 0, bSCP.Length);

                                //PDOP
                                bSCP = BitConverter.GetBytes(one.Dop);
                                f.Write(bSCP, 0, bSCP.Length);

                                //卫星数目
                                bSCP = BitConverter.GetBytes((short)(one.SateNum));
                                // SateNum is cast to short, so the count takes two bytes, as in
                                // period records.
                                f.Write(bSCP, 0, bSCP.Length);

                                //Std
                                bSCP = BitConverter.GetBytes(one.Std_Hori);
                                f.Write(bSCP, 0, bSCP.Length);

                                bSCP = BitConverter.GetBytes(one.Std_Ver);
                                f.Write(bSCP, 0, bSCP.Length);
                            }
                        }
                    }
                }
                else if (dymLine.SolveResultManage.SolveMode == DynamicSloveMode.RTK
                    && dymLine.SolveResultManage.DynamicResultList.Count > 0)
                {
                    if (dymLine.SolveResultManage.DynamicResultList[0] is DynamicSlovePPKResult)
                    {
                        DynamicSlovePPKResult res = dymLine.SolveResultManage.DynamicResultList[0] as DynamicSlovePPKResult;

                        // Same field order and constants as the StopAndGO period records; only the
                        // enclosing result type differs.
                        for (int i = 0; i < res.PeriodResults.Count; i++)
                        {

                            byte[] bSCP = new byte[0];
                            OnePeriodResult one = res.PeriodResults[i];

                            //解算类型
                            bSCP = BitConverter.GetBytes(ConvertSolveStatus(one.Status));
                            f.Write(bSCP, 0, bSCP.Length);

                            //年月日
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Year);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Month);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Day);
                            f.Write(bSCP, 0, bSCP.Length);


                            //时分秒
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Hour);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Minute);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.StTime.datetime.Second);
                            f.Write(bSCP, 0, bSCP.Length);


                            //BLH
                            bSCP = BitConverter.GetBytes(one.b);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.l);
                            f.Write(bSCP, 0, bSCP.Length);
                            bSCP = BitConverter.GetBytes(one.h);
                            f.Write(bSCP, 0, bSCP.Length);

                            //PDOP
                            bSCP = BitConverter.GetBytes((ushort)(0.04 * 1000));
                            f.Write(bSCP, 0, bSCP.Length);

                            //卫星数目
                            bSCP = BitConverter.GetBytes((short)8);
                            f.Write(bSCP, 0, bSCP.Length);

                            //Std
                            bSCP = BitConverter.GetBytes(one.Std_Hori);
                            f.Write(bSCP, 0, bSCP.Length);

                            bSCP = BitConverter.GetBytes(one.Std_Ver);
                            f.Write(bSCP, 0, bSCP.Length);
                        }

                        if (isOutputGo)
                        {
                            // Same per-record layout as the StopAndGO Go records.
                            for (int i = 0; i < res.GoResults.Count; i++)
                            {

                                byte[] bSCP = new byte[0];
                                OneRTKResult one = res.GoResults[i];

                                //解算类型
                                bSCP = BitConverter.GetBytes(ConvertSolveStatus(one.Status));
                                f.Write(bSCP, 0, bSCP.Length);

                                //年月日
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Year);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Month);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Day);
                                f.Write(bSCP, 0, bSCP.Length);


                                //时分秒
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Hour);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Minute);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.Gt.datetime.Second);
                                f.Write(bSCP, 0, bSCP.Length);


                                //BLH
                                bSCP = BitConverter.GetBytes(one.b);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.l);
                                f.Write(bSCP, 0, bSCP.Length);
                                bSCP = BitConverter.GetBytes(one.h);
                                f.Write(bSCP, 0, bSCP.Length);

                                //PDOP
                                bSCP = BitConverter.GetBytes(one.Dop);
                                f.Write(bSCP, 0, bSCP.Length);

                                //卫星数目
                                bSCP = BitConverter.GetBytes((short)(one.SateNum));
                                f.Write(bSCP, 0, bSCP.Length);

                                //Std
                                bSCP = BitConverter.GetBytes(one.Std_Hori);
                                f.Write(bSCP, 0, bSCP.Length);

                                bSCP = BitConverter.GetBytes(one.Std_Ver);
                                f.Write(bSCP, 0, bSCP.Length);
                            }
                        }
                    }
                }

                // Closing the stream flushes the appended binary records to disk.
                f.Close();
                #endregion
            }
            catch (Exception)
            {
                // Any failure while writing or appending makes the method return false; the caller
                // turns that into its resource message.
                return false;
            }

            return true;
        }
        /// <summary>
        /// 解算状态转换为输出的解算类型
        /// </summary>
        /// <param name="status">解算状态</param>
        /// <returns>输出的解算类型</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static int ConvertSolveStatus(byte status)
        {

            // Maps solver status codes to output type codes: 0→7, 1→6, 2→3, 3 and 4 both→1, and
            // 5→2. Any other value falls through to 6, so a status of 9 is written the same as
            // status 1. The caller writes the result as a four-byte int.
            if (status == 0)//0无未初始化
                return 7;
            else if (status == 1)//1单点
                return 6;
            else if (status == 2)//2伪差
                return 3;
            else if (status == 3)//3浮点解
                return 1;
            else if (status == 4)//4固定浮点解
                return 1;
            else if (status == 5)//5固定解
                return 2;
            else
                return 6;
        }
    }
}
