using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GPSData;

namespace PostProcess
{
    /// <summary>
    /// The post-processing project: its settings (ProInfo), stations, observation files, baselines,
    /// loops and repeated baselines. Solvers report progress and messages through it.
    /// </summary>
    public class PostProjectDoc
    {
        public ProjectInfo ProInfo = new ProjectInfo();
        public List<Station> StationList = new List<Station>();
        public List<ObsFile> ObsFileList = new List<ObsFile>();
        public List<BaseLine> BaselineList = new List<BaseLine>();
        public List<Loop> SynchLoopList = new List<Loop>();
        public List<Loop> AsynchLoopList = new List<Loop>();
        public List<BaselineRepeat> BsRepeatList = new List<BaselineRepeat>();

        /// <summary>Progress of a long job.</summary>
        public event ProStepEvent StepMsg;
        /// <summary>A message of a job: content, alarm or error.</summary>
        public event ProcessInfoEvent ProinfoMsg;

        public void PostStepMsg(ProStepEventArgs e)
        {
            ProStepEvent handler = StepMsg;
            if (handler != null) handler(this, e);
        }

        public void PostProinfoMsg(ProcessInfoEventArgs e)
        {
            ProcessInfoEvent handler = ProinfoMsg;
            if (handler != null) handler(this, e);
        }

        public ObsFile GetObsFile(string obsBinName)
        {
            return ObsFileList.Find(f => f.ObsBinName == obsBinName);
        }

        public Station GetStation(string name)
        {
            return StationList.Find(s => s.StationName == name);
        }

        public BaseLine GetBaseLine(string lineName)
        {
            return BaselineList.Find(b => b.LineName == lineName);
        }

        /// <summary>
        /// Imports observation files: scans each, stores its epochs and ephemerides in the project,
        /// reads its satellite tracks, computes its single-point positions, attaches it to its
        /// station, then forms the baselines between files that observed at the same time: static
        /// with static, static (reference) with moving. Returns the scan codes of each file (see
        /// ObsFile.iScan); a file with a negative code is not imported.
        /// </summary>
        public List<List<int>> LoadObsFile(loadfileArg[] files)
        {
            List<List<int>> codes = new List<List<int>>();
            List<ObsFile> added = new List<ObsFile>();
            for (int i = 0; i < files.Length; i++)
            {
                PostStepMsg(new ProStepEventArgs(1, i, files.Length, files[i].filefullpath));
                ObsFile obs = new ObsFile(files[i].filefullpath, files[i].filetype, files[i].m_iSubType, this);
                List<EpochObserv> epochs;
                List<NavData> gps, qzs;
                List<GLONav> glo;
                List<CMPNav> cmp;
                List<GALNav> gal;
                List<int> result;
                try
                {
                    result = obs.iScan(out epochs, out gps, out glo, out cmp, out gal, out qzs);
                }
                catch (Exception ex)
                {
                    result = new List<int> { -3 };
                    epochs = null; gps = qzs = null; glo = null; cmp = null; gal = null;
                    PostProinfoMsg(new ProcessInfoEventArgs(ex.Message, ProInfoType.Error, ProInfoSourceType.ObsFile, files[i].filefullpath));
                }
                codes.Add(result);
                foreach (int code in result)
                {
                    PostProinfoMsg(new ProcessInfoEventArgs(code.ToString(), code < 0 ? ProInfoType.Error : ProInfoType.Alarm,
                        ProInfoSourceType.ObsFile, files[i].filefullpath));
                }
                if (result.Exists(c => c < 0) || epochs == null || epochs.Count == 0 || GetObsFile(obs.ObsBinName) != null)
                    continue;

                obs.SerializeBindataToProjiectPath(epochs, gps, glo, cmp, gal, qzs);
                obs.iReadSateArray(epochs);
                obs.GetSinglePosResult(epochs, new StaticSloveConfig().UsedSystem, 0);
                obs.ObsStationName = obs.OFileHeader.MarkerName;
                ObsFileList.Add(obs);
                added.Add(obs);
                if (obs.IsDynamic)
                    UpdateDynamicObsfileStationList(obs);
                else
                    AttachStation(obs);
            }
            for (int i = 0; i < ObsFileList.Count; i++)
            {
                for (int j = 0; j < ObsFileList.Count; j++)
                {
                    if (i != j && (added.Contains(ObsFileList[i]) || added.Contains(ObsFileList[j])))
                        FormBaseline(ObsFileList[i], ObsFileList[j]);
                }
            }
            return codes;
        }

        /// <summary>The station of a static file, created on first use, with the file's position.</summary>
        private void AttachStation(ObsFile obs)
        {
            Station sta = GetStation(obs.ObsStationName);
            if (sta == null)
            {
                sta = new Station(obs.ObsStationName, obs.OFileHeader.MarkerNumber, this);
                StationList.Add(sta);
            }
            Position.SpatialPosition pos = obs.OFileHeader.ApproxPos;
            StationPosSourceType source = obs.OFileHeader.ApproxPosSourceType == 1 ? StationPosSourceType.QUADATIA : StationPosSourceType.Rinex;
            if (pos.x == 0 && pos.y == 0 && pos.z == 0 && obs.SinglePositionResult.EpochPosResultList.Count > 0)
            {
                EpochPosResult avg = obs.SinglePositionResult.AverageResult;
                pos = new Position.GeoPosition(avg.b, avg.l, avg.h).ConvertToSpatialPosition();
                source = StationPosSourceType.SPP;
            }
            int idx = sta.UpdateOneStationPosition(source, obs.ObsBinName, pos);
            if (sta.PosIndex < 0) sta.PosIndex = idx;
        }

        /// <summary>
        /// The stations of a moving file: one per stop point of its kinematic records (StopPNameList),
        /// each placed at the record's position or, failing that, at the file's position.
        /// </summary>
        public void UpdateDynamicObsfileStationList(ObsFile obs)
        {
            obs.StopPNameList.Clear();
            foreach (OneKinematic k in obs.OFileHeader.KinematicInfo)
            {
                if (string.IsNullOrEmpty(k.markername) || obs.StopPNameList.Contains(k.markername)) continue;
                obs.StopPNameList.Add(k.markername);
                Station sta = GetStation(k.markername);
                if (sta == null)
                {
                    sta = new Station(k.markername, "", this);
                    StationList.Add(sta);
                }
                Position.SpatialPosition pos = (k.X != 0 || k.Y != 0 || k.Z != 0) ? new Position.SpatialPosition(k.X, k.Y, k.Z) : obs.OFileHeader.ApproxPos;
                int idx = sta.UpdateOneStationPosition(StationPosSourceType.Rinex, obs.ObsBinName, pos);
                if (sta.PosIndex < 0) sta.PosIndex = idx;
            }
            if (GetStation(obs.ObsStationName) == null && obs.StopPNameList.Count == 0)
                AttachStation(obs);
        }

        /// <summary>
        /// A baseline from reference file a to file b, when both are at different stations and
        /// observed together for at least the project's least baseline time: static when both are
        /// static, dynamic when a is static and b moving. Each pair of static files gives one line.
        /// </summary>
        private void FormBaseline(ObsFile a, ObsFile b)
        {
            if (a.IsDynamic || (!b.IsDynamic && string.CompareOrdinal(a.ObsBinName, b.ObsBinName) > 0)) return;
            if (a.ObsStation == null || b.ObsStation == null || a.ObsStation == b.ObsStation) return;
            if (GetBaseLine(a.ObsBinName + "-" + b.ObsBinName) != null || GetBaseLine(b.ObsBinName + "-" + a.ObsBinName) != null) return;
            ObsFileHeader ha = a.OFileHeader, hb = b.OFileHeader;
            GPStime start = ha.startTime > hb.startTime ? ha.startTime.Clone() : hb.startTime.Clone();
            GPStime end = ha.endTime < hb.endTime ? ha.endTime.Clone() : hb.endTime.Clone();
            double least = b.IsDynamic ? ProInfo.LeastDynamicBaselineTime : ProInfo.LeastStaticBaselineTime;
            if (end - start < least) return;
            BaseLine line = b.IsDynamic ? (BaseLine)new DynamicLine(a, b, this) : new StaticLine(a, b, this);
            if (line.LineLength > ProInfo.MaxBaselineLength * 1000.0) return;
            line.StartTime = start;
            line.EndTime = end;
            line.EpochInternal = Math.Max(ha.Internal, hb.Internal);
            line.EpochNum = line.EpochInternal > 0 ? (int)Math.Round((end - start) / line.EpochInternal) + 1 : 0;
            line.iReadBaselineSateData();
            BaselineList.Add(line);
        }

        /// <summary>Saves the project (settings and lists) to its project file.</summary>
        public void SaveProject()
        {
            using (FileStream fs = new FileStream(ProInfo.ProExeFullPath, FileMode.Create))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Serialize(fs, ProInfo);
                bf.Serialize(fs, StationList);
                bf.Serialize(fs, ObsFileList);
                bf.Serialize(fs, BaselineList);
                bf.Serialize(fs, SynchLoopList);
                bf.Serialize(fs, AsynchLoopList);
                bf.Serialize(fs, BsRepeatList);
            }
        }

        /// <summary>Opens a project saved by SaveProject and attaches every item to this document.</summary>
        public static PostProjectDoc OpenProject(string projectFile)
        {
            PostProjectDoc doc = new PostProjectDoc();
            using (FileStream fs = new FileStream(projectFile, FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter() { Binder = new ProjectFileBinder() };
                doc.ProInfo = (ProjectInfo)bf.Deserialize(fs);
                doc.StationList = (List<Station>)bf.Deserialize(fs);
                doc.ObsFileList = (List<ObsFile>)bf.Deserialize(fs);
                doc.BaselineList = (List<BaseLine>)bf.Deserialize(fs);
                doc.SynchLoopList = (List<Loop>)bf.Deserialize(fs);
                doc.AsynchLoopList = (List<Loop>)bf.Deserialize(fs);
                doc.BsRepeatList = (List<BaselineRepeat>)bf.Deserialize(fs);
            }
            FileInfo fi = new FileInfo(projectFile);
            doc.ProInfo.SetProPath(Path.GetFileNameWithoutExtension(fi.Name), fi.Directory.Parent.FullName);
            using (FileStream fs = new FileStream(doc.ProInfo.TotalBrodEphData.EphProjectPath, FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter() { Binder = new ProjectFileBinder() };
                bf.Deserialize(fs);
                doc.ProInfo.TotalBrodEphData = (EphemerisInfo)bf.Deserialize(fs);
            }
            doc.StationList.ForEach(s => s.ProDoc = doc);
            doc.ObsFileList.ForEach(f => f.ProDoc = doc);
            doc.BaselineList.ForEach(b => b.ProDoc = doc);
            doc.SynchLoopList.ForEach(l => l.ProDoc = doc);
            doc.AsynchLoopList.ForEach(l => l.ProDoc = doc);
            doc.BsRepeatList.ForEach(r => r.ProDoc = doc);
            return doc;
        }
    }
}
