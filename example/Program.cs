using System;
using System.Collections.Generic;
using System.IO;
using GPSData;
using PostProcess;

namespace Example
{
    /// <summary>
    /// The host's part of a post-processing session: creates a project, imports observation
    /// files, checks their quality and prints what the project made of them; solves the static
    /// lines, then checks the loop closure of three stations and the repeated baselines; solves
    /// the dynamic lines; saves the project and opens it again.
    /// Usage: Example.exe PROJECT_FOLDER [--rinex OUT_FOLDER] [--stops STOPFILE] [--moving] FILE [[--moving] FILE ...]
    /// (a file after --moving is imported as a moving rover; --rinex converts each file back to RINEX;
    /// the stops of a stop file are given to the moving files and their lines solved stop-and-go, as
    /// ExternalFun does).
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example.exe PROJECT_FOLDER [--rinex OUT_FOLDER] [--stops STOPFILE] [--moving] FILE [[--moving] FILE ...]");
                return 1;
            }
            string project = Path.GetFullPath(args[0]);
            PostProjectDoc doc = new PostProjectDoc();
            doc.ProinfoMsg += (s, e) => Console.WriteLine("  [" + e.InfoType + "] " + e.Source + ": " + e.ProcessStr);
            doc.ProInfo.SetProPath(Path.GetFileName(project), Path.GetDirectoryName(project));

            List<loadfileArg> files = new List<loadfileArg>();
            string convertDir = null, stops = null;
            for (int i = 1; i < args.Length; i++)
            {
                if (args[i] == "--rinex") { convertDir = Path.GetFullPath(args[++i]); continue; }
                if (args[i] == "--stops") { stops = Path.GetFullPath(args[++i]); continue; }
                int subType = 1;
                if (args[i] == "--moving") { subType = 2; i++; }
                string path = Path.GetFullPath(args[i]);
                string ext = Path.GetExtension(path).ToUpper();
                ObsFileType type = ext == ".GNS" || ext == ".SAT" || ext == ".QUADATIA" ? ObsFileType.QUADATIA_FORMAT : ObsFileType.RINEX_FORMAT;
                files.Add(new loadfileArg(path, type, subType));
            }
            Console.WriteLine("Importing " + files.Count + " file(s) into " + project);
            doc.LoadObsFile(files.ToArray());
            if (stops != null)
            {
                // as ExternalFun.ProcessGISDymFile: the stops go to every moving file, whose stations follow them
                foreach (ObsFile f in doc.ObsFileList)
                {
                    if (!f.IsDynamic) continue;
                    f.OFileHeader.KinematicInfo = Code.RinexDecoder.Load_RSPFile(stops, f.OFileHeader.startTime.datetime);
                    doc.UpdateDynamicObsfileStationList(f);
                    Console.WriteLine("Stops of " + f.ObsFileName + ": " + f.OFileHeader.KinematicInfo.Count);
                }
                foreach (BaseLine b in doc.BaselineList)
                    if (b is DynamicLine) ((DynamicLine)b).SolveConfig.SloveMode = DynamicSloveMode.StopAndGO;
            }

            Console.WriteLine("Files:");
            foreach (ObsFile f in doc.ObsFileList)
            {
                ObsFileHeader h = f.OFileHeader;
                Console.WriteLine(string.Format("  {0,-22} station {1,-8} {2} epochs {3} - {4} every {5} s{6}", f.ObsFileName, f.ObsStationName,
                    h.EpochNum, h.startTime.datetime.ToString("yyyy-MM-dd HH:mm:ss"), h.endTime.datetime.ToString("HH:mm:ss"), h.Internal, f.IsDynamic ? " (moving)" : ""));
                EpochPosResult spp = f.SinglePositionResult.AverageResult;
                Console.WriteLine(string.Format("    single point: lat {0:F8} lon {1:F8} h {2:F3} ({3} epochs)", spp.b * 180 / Math.PI, spp.l * 180 / Math.PI, spp.h,
                    f.SinglePositionResult.EpochPosResultList.Count));
                // observation quality: GPS, 10° mask, use ratio 85 %, MP1 0.5 m, MP2 0.65 m, 5 slips per 1000 observations
                f.BeginQulityCheck(new short[] { 1, 0, 0, 0 }, 10, 85, 0.5f, 0.65f, 5, (float)h.Internal);
                HQC.SFileData qc = f.QcResult;
                Console.WriteLine(string.Format("    quality: use ratio {0:F2} % MP1 {1:F3} m MP2 {2:F3} m slips {3} {4}", qc.useRatio, qc.MP1, qc.MP2, qc.slipNum,
                    qc.isQualified ? "passed" : "failed"));
            }
            Console.WriteLine("Stations:");
            foreach (Station s in doc.StationList)
            {
                Position.SpatialPosition p = s.WGSSpatialPosition;
                Console.WriteLine(string.Format("  {0,-8} X {1,14:F4} Y {2,14:F4} Z {3,14:F4}", s.StationName, p.x, p.y, p.z));
            }
            Console.WriteLine("Baselines:");
            foreach (BaseLine b in doc.BaselineList)
            {
                Console.WriteLine(string.Format("  {0,-40} {1,10:F3} m  {2}", b.LineName, b.LineLength, b is DynamicLine ? "dynamic" : "static"));
            }
            foreach (BaseLine b in doc.BaselineList)
            {
                StaticLine line = b as StaticLine;
                if (line == null) continue;
                line.SloveStaticLine();
                StaticSloveBaseResult r = line.SolveResultManage.GetLastResult();
                Console.WriteLine(string.Format("  static {0}: {1}", line.LineName, r == null ? "no solution" :
                    string.Format("{0} dX {1:F4} dY {2:F4} dZ {3:F4} length {4:F4} rms {5:F4}{6}", r.SolveMode, r.DX, r.DY, r.DZ, r.Linelength, r.Rms,
                        r is StaticSloveFixedResult ? " fixed ratio " + ((StaticSloveFixedResult)r).Ratio.ToString("F1") : " float")));
            }
            // Loop closures and repeated baselines: the solved static lines grouped by their two stations.
            List<BaselineRepeat> pairs = new List<BaselineRepeat>();
            foreach (BaseLine b in doc.BaselineList)
            {
                StaticLine line = b as StaticLine;
                if (line == null || !line.SolveResultManage.IsHaveSolved || !line.SolveResultManage.IsSolveCorrect) continue;
                string a = line.RefObsfile.ObsStationName, m = line.MovObsfile.ObsStationName;
                BaselineRepeat pair = pairs.Find(p => p.IsHaveStations(a, m));
                if (pair == null) pairs.Add(pair = new BaselineRepeat(a, m, doc));
                pair.RepeateBSNameList.Add(line.LineName);
            }
            if (doc.StationList.Count == 3 && pairs.Count == 3)
            {
                // type 0: a loop of lines observed together. It runs along the first line of each pair,
                // from station to station; a line run against its direction counts -1.
                List<BaseLine> sides = pairs.ConvertAll(p => doc.GetBaseLine(p.RepeateBSNameList[0]));
                Loop loop = new Loop(0, doc);
                SingleCel cel = new SingleCel();
                string at = sides[0].RefObsfile.ObsStationName;
                for (int k = 0; k < 3; k++)
                {
                    BaseLine side = sides.Find(s => !cel.ThreeBSNames.Contains(s.LineName) && (s.RefObsfile.ObsStationName == at || s.MovObsfile.ObsStationName == at));
                    loop.ThreeStations.Add(at);
                    cel.ThreeBSNames.Add(side.LineName);
                    cel.nFlag[k] = side.RefObsfile.ObsStationName == at ? 1 : -1;
                    at = cel.nFlag[k] == 1 ? side.MovObsfile.ObsStationName : side.RefObsfile.ObsStationName;
                }
                loop.CelList.Add(cel);
                doc.SynchLoopList.Add(loop);
                loop.QualityCheck(doc.ProInfo.QcLevel);
                Console.WriteLine(string.Format("  loop {0}: Wx {1:F5} Wy {2:F5} Wz {3:F5} (limit {4:F5}) Ws {5:F5} (limit {6:F5}) {7}", loop.LoopName,
                    cel.Wx, cel.Wy, cel.Wz, cel.WxyzLimit, cel.Ws, cel.WsLimit, cel.IsOK ? "OK" : "failed"));
            }
            foreach (BaselineRepeat repeat in pairs.FindAll(p => p.RepeateBSNameList.Count > 1))
            {
                doc.BsRepeatList.Add(repeat);
                repeat.QualityCheck();
                Console.WriteLine(string.Format("  repeated {0} ({1} lines): dX {2:F4} dY {3:F4} dZ {4:F4} dLen {5:F4} (limit {6:F4}) {7:F2} ppm {8}", repeat.BaselineRepeatName,
                    repeat.RepeateBSNameList.Count, repeat.dX, repeat.dY, repeat.dZ, repeat.dLen, repeat.Lenglimt, repeat.relativeError, repeat.IsOK ? "OK" : "failed"));
            }
            foreach (BaseLine b in doc.BaselineList)
            {
                DynamicLine line = b as DynamicLine;
                if (line == null) continue;
                line.SloveDymLine();
                Console.WriteLine("  dynamic " + line.LineName + ": " + line.SolveResultManage.SolveMode + (line.SolveResultManage.IsSolveCorrect ? "" : " failed"));
                foreach (DynamicSloveBaseResult r in line.SolveResultManage.DynamicResultList)
                {
                    DynamicSlovePPKResult ppk = r as DynamicSlovePPKResult;
                    DynamicSloveStopAndGoResult sg = r as DynamicSloveStopAndGoResult;
                    List<OneRTKResult> go = ppk != null ? ppk.GoResults : sg != null ? sg.GoResults : null;
                    if (go == null || go.Count == 0) continue;
                    OneRTKResult first = go[0], last = go[go.Count - 1];
                    Console.WriteLine(string.Format("    {0} epochs, {1} fixed; first lat {2:F9} lon {3:F9} h {4:F4}; last lat {5:F9} lon {6:F9} h {7:F4}",
                        go.Count, go.FindAll(g => g.Status == 4).Count, first.b * 180 / Math.PI, first.l * 180 / Math.PI, first.h,
                        last.b * 180 / Math.PI, last.l * 180 / Math.PI, last.h));
                    if (sg != null) PrintStops(sg.PeriodResults);
                }
                if (stops != null)
                {
                    // the same stops through StopGOSlove, on the epochs GetComData pairs; at 1 s its arcs need
                    // MinSloveEpoch epochs free of slip flags, and the default of 180 leaves too few on short
                    // lines, so 60 is asked for as the tests do
                    line.SolveConfig.MinSloveEpoch = 60;
                    DynamicSlove ds = new DynamicSlove(line);
                    ds.SelectSolveMode();
                    if (ds.GetComData(null, null))
                    {
                        ds.RTKSolveLine();
                        DynamicSloveStopAndGoResult sg = line.SolveResultManage.IsSolveCorrect ? line.SolveResultManage.GetLastResult() as DynamicSloveStopAndGoResult : null;
                        Console.WriteLine("  StopGOSlove " + line.LineName + ": " + (sg != null ? sg.PeriodResults.Count + " stops" : "failed"));
                        if (sg != null) PrintStops(sg.PeriodResults);
                    }
                }
                // the PPK epochs also as .pos, .gga, .kml and .csv files beside the solution
                string solution = doc.ProInfo.RinexDirect + Path.GetFileNameWithoutExtension(line.MovObsfileName) + "_ppk_fb.txt";
                if (File.Exists(solution))
                {
                    ResultPos res = dataFormat.ReadPosFile(solution, line.MovObsfile.OFileHeader.UTCLeap);
                    string outName = Path.ChangeExtension(solution, ".txt");
                    Console.WriteLine("    written: " + dataFormat.ConvertToPosfile(res, outName, line.MovObsfile.OFileHeader.UTCLeap) + " .pos, "
                        + dataFormat.ConvertToGGAfile(res, outName) + " .gga, " + dataFormat.ConvertToKmlfile(res, outName) + " .kml, "
                        + dataFormat.ConvertToCSVfile(res, outName, doc.ProInfo.TimeZone, 1) + " .csv");
                }
                // the code-differential (RTD) solution of the same line
                line.SolveConfig.SloveMode = DynamicSloveMode.RTD;
                line.SloveDymLine();
                DynamicSloveRTDResult rtd = line.SolveResultManage.GetLastResult() as DynamicSloveRTDResult;
                if (rtd == null) continue;
                Console.WriteLine("  RTD " + line.LineName + ": " + rtd.EpochResults.Count + " moving epochs" + (rtd.EpochResults.Count == 0 ? "" : string.Format(
                    "; first lat {0:F9} lon {1:F9} h {2:F4}", rtd.EpochResults[0].b * 180 / Math.PI, rtd.EpochResults[0].l * 180 / Math.PI, rtd.EpochResults[0].h)));
                PrintStops(rtd.PeriodResults);
            }
            // The outside API: each imported file's epochs and ephemerides back to RINEX, and the
            // static/dynamic pair through ProcessGISDymFile.
            if (convertDir != null)
            {
                foreach (ObsFile f in doc.ObsFileList)
                {
                    List<EpochObserv> epochs = new List<EpochObserv>();
                    Code.RinexHeader h = new Code.RinexHeader();
                    Code.RinexDecoder.Load_OFile(f.FileFullPath, epochs, ref h);
                    EpochPosResult p = f.SinglePositionResult.AverageResult;
                    int ret = ExternalFun.ConvertRinex(f.ObsFileName, f.ObsStationName, f.OFileHeader.ant.TYPE, f.OFileHeader.rover.ReceiverType, f.OFileHeader.RoverID,
                        f.OFileHeader.trueAntiHeight, f.OFileHeader.UTCLeap, new[] { p.b, p.l, p.h }, epochs.ToArray(), f.EphInfo.GPSEphemeris.ToArray(),
                        f.EphInfo.GLOEphemeris.ToArray(), f.EphInfo.CMPEphemeris.ToArray(), f.EphInfo.GALEphemeris.ToArray(), convertDir);
                    Console.WriteLine("  ConvertRinex " + f.ObsFileName + " -> " + convertDir + ": " + ret);
                }
            }
            DynamicLine dyn = doc.BaselineList.Find(b => b is DynamicLine) as DynamicLine;
            if (dyn != null)
            {
                string log;
                int ret = ExternalFun.ProcessGISDymFile(dyn.RefObsfile.FileFullPath, dyn.MovObsfile.FileFullPath, null, null, true,
                    Path.Combine(project, "gis.dat"), out log);
                Console.WriteLine("  ProcessGISDymFile: " + ret + " " + log.Split('\n')[0]);
            }
            // the project saved and opened again
            doc.SaveProject();
            PostProjectDoc reopened = PostProjectDoc.OpenProject(doc.ProInfo.ProExeFullPath);
            Console.WriteLine(string.Format("Reopened {0}: {1} files, {2} stations, {3} lines ({4} solved)", Path.GetFileName(doc.ProInfo.ProExeFullPath),
                reopened.ObsFileList.Count, reopened.StationList.Count, reopened.BaselineList.Count, reopened.BaselineList.FindAll(b => b is StaticLine ? ((StaticLine)b).SolveResultManage.IsHaveSolved : ((DynamicLine)b).SolveResultManage.IsHaveSolved).Count));
            return 0;
        }

        static void PrintStops(List<OnePeriodResult> stops)
        {
            foreach (OnePeriodResult p in stops)
                Console.WriteLine(string.Format("    stop {0,-8} {1:HH:mm:ss}-{2:HH:mm:ss} lat {3:F9} lon {4:F9} h {5:F4} status {6} rms {7:F4}",
                    p.PtName, p.StTime.datetime, p.EndTime.datetime, p.b * 180 / Math.PI, p.l * 180 / Math.PI, p.h, p.Status, p.Rms / 1e4));
        }
    }
}
