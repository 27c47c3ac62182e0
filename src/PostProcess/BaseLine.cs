/*
 * Describes one baseline between a reference and a moving observation file and keeps its geometry,
 * time span and shared satellite tracking periods. The constructor takes distances and the height
 * difference from the two stations' stored positions. iReadBaselineSateData intersects the two
 * files' per-satellite observation periods, frequency by frequency, to build the baseline's own
 * tracking list. The observation files are held only by name and are looked up through ProDoc
 * whenever they are read, so ProDoc must be set before either file property is read. Instances are
 * compared by station names, tested for equality by LineName, and serialized with custom keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace PostProcess
{
    /// <summary>
    /// 基线类
    /// </summary>
    [Serializable]
    public class BaseLine:ISerializable,IComparable
    {
        /// <summary>
        /// 是否被选中
        /// </summary>
        public bool IsSelected;

        /// <summary>
        /// 基准站的数据文件名
        /// </summary>
        public string RefObsfileName;

        /// <summary>
        /// 流动站的数据文件
        /// </summary>
        public string MovObsfileName;

        /// <summary>
        /// 所属工程文档
        /// </summary>
        public PostProjectDoc ProDoc;

        /// <summary>
        /// 基准站的数据文件
        /// </summary>
        public ObsFile RefObsfile
        {
            // Looks up the file by name in the project on every read rather than holding a
            // reference. The serialization constructor does not restore ProDoc, so it must be
            // assigned before this getter is used.
            get { return ProDoc.GetObsFile(RefObsfileName); }
            // Only the file's ObsBinName is stored; the ObsFile object itself is not kept.
            set { RefObsfileName = value.ObsBinName; }
        }

        /// <summary>
        /// 流动站的数据文件
        /// </summary>
        public ObsFile MovObsfile
        {
            // Same lookup as RefObsfile, using MovObsfileName, and it also depends on ProDoc being
            // set.
            get { return ProDoc.GetObsFile(MovObsfileName); }
            set { MovObsfileName = value.ObsBinName; }
        }

        /// <summary>
        /// 基线名字
        /// </summary>
        private string linename;
        /// <summary>
        /// 基线的名字
        /// </summary>
        public string LineName
        {
            get { return linename; }
            set { linename = value; }
        }

        /// <summary>
        /// 基线长度
        /// </summary>
        private double linelength;
        /// <summary>
        /// 基线长度
        /// </summary>
        public double LineLength
        {
            get { return linelength; }
            set { linelength = value;} 
        }

        /// <summary>
        /// 基线水平投影长度
        /// </summary>
        private double linelength_Hori;
        /// <summary>
        /// 基线水平投影长度
        /// </summary>
        public double LineLength_Hori
        {
            get { return linelength_Hori; }
            set { linelength_Hori = value; }
        }


        /// <summary>
        /// Signed height difference, moving station up component minus reference station up
        /// component, set in the constructor.
        /// </summary>
        private double lineH ;
        public double LineH
        {
            get { return lineH; }
            set { lineH = value; }
        }

        /// <summary>
        /// 采样间隔
        /// </summary>
        private double epochinternal;
        /// <summary>
        /// 采样间隔
        /// </summary>
        public double EpochInternal
        {
            get { return epochinternal; }
            set { epochinternal = value; }
        }

        /// <summary>
        /// 历元数量
        /// </summary>
        private int epochnum;
        /// <summary>
        /// 历元数量
        /// </summary>
        public int EpochNum
        {
            get { return epochnum; }
            set { epochnum = value; }
        }

        /// <summary>
        /// 基线开始时间
        /// </summary>
        private GPSData.GPStime starTime;
        /// <summary>
        /// 基线开始时间
        /// </summary>
        public GPSData.GPStime StartTime
        {
            get { return starTime; }
            set { starTime = value; }
        }

        /// <summary>
        /// 基线结束时间
        /// </summary>
        private GPSData.GPStime endTime;
        /// <summary>
        /// 基线结束时间
        /// </summary>
        public GPSData.GPStime EndTime
        {
            get { return endTime; }
            set { endTime = value; }
        }

        /// <summary>
        /// 基线解算数据文件名称
        /// </summary>
        private string bsprojectpath;
        /// <summary>
        /// 基线解算数据文件名称
        /// </summary>
        public string BsProjectPath
        {
            get { return bsprojectpath; }
            set { bsprojectpath = value; }
        }
        /// <summary>
        /// 基线是否被禁用
        /// </summary>
        private bool isforbidden;

        /// <summary>
        /// Only a stored flag; nothing in this class reads it apart from serialization.
        /// </summary>
        public bool isForbidden
        {
            get { return isforbidden; }
            set { isforbidden = value; }
        }

        /// <summary>
        /// 基线的卫星追踪数据集合
        /// </summary>
        private SateTrackList satetracklist = new SateTrackList();
        /// <summary>
        /// 基线的GPS卫星追踪数据
        /// </summary>
        public SateTrackList SatetrackList
        {
            get { return satetracklist; }
            set { satetracklist = value; }
        }

        /// <summary>
        /// Leaves ProDoc and the file names null and the tracking list empty; the caller fills them
        /// before using the file properties.
        /// </summary>
        public BaseLine() { }
        /// <summary>
        /// Two baselines are equal when their LineName strings match, and LineName is built as
        /// "ref-mov". A-B and B-A are therefore different baselines. Any object that is not a
        /// BaseLine, null included, returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BaseLine)
            {
                BaseLine temp = obj as BaseLine;
                return this.LineName.Equals(temp.LineName);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// ProDoc is assigned first, and LineName is set before bsprojectpath because the path is
        /// built from the name.
        /// </summary>
        public BaseLine(ObsFile refObsfile, ObsFile movObsfile, PostProjectDoc ProDoc)
        {
            this.ProDoc = ProDoc;
            this.RefObsfile = refObsfile;
            this.MovObsfile = movObsfile;
            // The name is ordered reference then moving, so swapping the two files gives a
            // different LineName and therefore an unequal baseline.
            this.LineName = refObsfile.ObsBinName + "-" + movObsfile.ObsBinName;
            // The directory string and the name are joined directly with ".zbl" added, so any path
            // separator must already end BaselineDirect.
            this.bsprojectpath = ProDoc.ProInfo.BaselineDirect + LineName + ".zbl";
            // Straight-line distance between the two stations' WGS spatial positions.
            this.linelength = Position.SpatialPosition.Distance(refObsfile.ObsStation.WGSSpatialPosition, movObsfile.ObsStation.WGSSpatialPosition);
            // Horizontal length comes from Pythagoras with the up-component difference: for a
            // length of 5 and Δu of 3 it gives 4. A Δu larger in magnitude than the length gives a
            // negative radicand, and Math.Sqrt then returns NaN.
            this.linelength_Hori = Math.Sqrt(linelength*linelength
                - (refObsfile.ObsStation.LocalPlanePosition.u - movObsfile.ObsStation.LocalPlanePosition.u) * (refObsfile.ObsStation.LocalPlanePosition.u - movObsfile.ObsStation.LocalPlanePosition.u));

            // Positive when the moving station is higher than the reference station.
            lineH = movObsfile.ObsStation.LocalPlanePosition.u - refObsfile.ObsStation.LocalPlanePosition.u;
        }

        /// <summary>
        /// 翻转基线的方向，即将reference站变为move站，将move站变为reference
        /// </summary>
        public virtual void ChangeDirection(){
        }

        /// <summary>
        /// 读取基线的GPS卫星追踪数据
        /// </summary>
        public void iReadBaselineSateData()
        {
            // Builds a new list that replaces the previous one, so repeated calls do not add up.
            // epochinternal, starTime and endTime must already be set, since they are copied into
            // the new list here.
            satetracklist = new SateTrackList();
            satetracklist.Interval = epochinternal;
            satetracklist.StartTime = this.starTime;
            satetracklist.EndTime = this.endTime;
            // Only satellites present in the reference file are visited; those seen only by the
            // moving file are skipped by this loop, and those seen only by the reference file by
            // the check below.
            List<int> sates = this.RefObsfile.SatetrackList.datas.Keys.ToList();
            for (int i = 0; i < sates.Count; i++)
            {
                //卫星的观测时间在原始观测文件非重合的观测时间段不进行基线解算
                if (this.MovObsfile.SatetrackList.datas.Keys.Contains(sates[i]))
                {
                    #region 读取北斗卫星的观测时间
                    // BeiDou satellites are intersected on L1 and L5. All other systems use L1 and
                    // L2, and Galileo adds L5.
                    if (GPSData.Constant.GetSatSys(sates[i])
                        == GPSData.GNSS_SatSys.CMP)
                    {
                        //L1
                        for (int j = 0; j < this.RefObsfile.SatetrackList[sates[i]].ObsL1PeriodList.Count; j++)
                        {

                            // Every reference period is paired with every moving period, so n and
                            // m periods give n·m candidate overlaps.
                            GPSData.GPStime[] refstimes = this.RefObsfile.SatetrackList[sates[i]].ObsL1PeriodList[j];
                            for (int k = 0; k < this.MovObsfile.SatetrackList[sates[i]].ObsL1PeriodList.Count; k++)
                            {
                                GPSData.GPStime[] movstimes = this.MovObsfile.SatetrackList[sates[i]].ObsL1PeriodList[k];


                                GPSData.GPStime start = null;
                                // The overlap starts at the later of the two starts and ends at
                                // the earlier of the two ends. For ref [10,50] and mov [30,80]
                                // this gives [30,50]. When the starts are equal, the moving start
                                // is taken.
                                if (refstimes[0].CompareTo(movstimes[0]) <= 0)
                                {
                                    // Cloned so that the baseline's periods are separate GPStime
                                    // objects from those held by the observation files.
                                    start = movstimes[0].Clone();
                                }
                                else
                                {
                                    start = refstimes[0].Clone();
                                }

                                GPSData.GPStime end = null;
                                if (refstimes[1].CompareTo(movstimes[1]) <= 0)
                                {
                                    end = refstimes[1].Clone();
                                }
                                else
                                {
                                    end = movstimes[1].Clone();
                                }
                                // Disjoint periods give a negative span and are dropped: ref
                                // [10,20] and mov [30,80] give 20−30 < 0. A span of exactly zero
                                // is kept.
                                if (end - start >= 0)
                                {
                                    GPSData.GPStime[] stimes = new GPSData.GPStime[2];
                                    stimes[0] = start;
                                    stimes[1] = end;
                                    satetracklist.AddPrnObsPeriod(GPSData.GNSS_DATATYPE.L1, sates[i], stimes);
                                }
                            }
                        }
                        //L5
                        for (int j = 0; j < this.RefObsfile.SatetrackList[sates[i]].ObsL5PeriodList.Count; j++)
                        {

                            // Same pairwise overlap as L1, applied to the L5 period lists of a
                            // BeiDou satellite.
                            GPSData.GPStime[] refstimes = this.RefObsfile.SatetrackList[sates[i]].ObsL5PeriodList[j];
                            for (int k = 0; k < this.MovObsfile.SatetrackList[sates[i]].ObsL5PeriodList.Count; k++)
                            {
                                GPSData.GPStime[] movstimes = this.MovObsfile.SatetrackList[sates[i]].ObsL5PeriodList[k];


                                GPSData.GPStime start = null;
                                if (refstimes[0].CompareTo(movstimes[0]) <= 0)
                                {
                                    start = movstimes[0].Clone();
                                }
                                else
                                {
                                    start = refstimes[0].Clone();
                                }

                                GPSData.GPStime end = null;
                                if (refstimes[1].CompareTo(movstimes[1]) <= 0)
                                {
                                    end = refstimes[1].Clone();
                                }
                                else
                                {
                                    end = movstimes[1].Clone();
                                }
                                if (end - start >= 0)
                                {
                                    GPSData.GPStime[] stimes = new GPSData.GPStime[2];
                                    stimes[0] = start;
                                    stimes[1] = end;
                                    satetracklist.AddPrnObsPeriod(GPSData.GNSS_DATATYPE.L5, sates[i], stimes);
                                }
                            }
                        }
                    }
                    #endregion
                    #region 读取非北斗卫星的组合的观测时间
                    else
                    {
                        //L1
                        for (int j = 0; j < this.RefObsfile.SatetrackList[sates[i]].ObsL1PeriodList.Count; j++)
                        {

                            // Non-BeiDou L1 overlap, computed the same way as the BeiDou L1 case
                            // above.
                            GPSData.GPStime[] refstimes = this.RefObsfile.SatetrackList[sates[i]].ObsL1PeriodList[j];
                            for (int k = 0; k < this.MovObsfile.SatetrackList[sates[i]].ObsL1PeriodList.Count; k++)
                            {
                                GPSData.GPStime[] movstimes = this.MovObsfile.SatetrackList[sates[i]].ObsL1PeriodList[k];


                                GPSData.GPStime start = null;
                                if (refstimes[0].CompareTo(movstimes[0]) <= 0)
                                {
                                    start = movstimes[0].Clone();
                                }
                                else
                                {
                                    start = refstimes[0].Clone();
                                }

                                GPSData.GPStime end = null;
                                if (refstimes[1].CompareTo(movstimes[1]) <= 0)
                                {
                                    end = refstimes[1].Clone();
                                }
                                else
                                {
                                    end = movstimes[1].Clone();
                                }
                                if (end - start >= 0)
                                {
                                    GPSData.GPStime[] stimes = new GPSData.GPStime[2];
                                    stimes[0] = start;
                                    stimes[1] = end;
                                    satetracklist.AddPrnObsPeriod(GPSData.GNSS_DATATYPE.L1, sates[i], stimes);
                                }
                            }
                        }
                        //L2
                        for (int j = 0; j < this.RefObsfile.SatetrackList[sates[i]].ObsL2PeriodList.Count; j++)
                        {

                            // L2 overlap for every non-BeiDou satellite, stored under the L2 data
                            // type.
                            GPSData.GPStime[] refstimes = this.RefObsfile.SatetrackList[sates[i]].ObsL2PeriodList[j];
                            for (int k = 0; k < this.MovObsfile.SatetrackList[sates[i]].ObsL2PeriodList.Count; k++)
                            {
                                GPSData.GPStime[] movstimes = this.MovObsfile.SatetrackList[sates[i]].ObsL2PeriodList[k];


                                GPSData.GPStime start = null;
                                if (refstimes[0].CompareTo(movstimes[0]) <= 0)
                                {
                                    start = movstimes[0].Clone();
                                }
                                else
                                {
                                    start = refstimes[0].Clone();
                                }

                                GPSData.GPStime end = null;
                                if (refstimes[1].CompareTo(movstimes[1]) <= 0)
                                {
                                    end = refstimes[1].Clone();
                                }
                                else
                                {
                                    end = movstimes[1].Clone();
                                }
                                if (end - start >= 0)
                                {
                                    GPSData.GPStime[] stimes = new GPSData.GPStime[2];
                                    stimes[0] = start;
                                    stimes[1] = end;
                                    satetracklist.AddPrnObsPeriod(GPSData.GNSS_DATATYPE.L2, sates[i], stimes);
                                }
                            }
                        }
                        // Galileo satellites also get their L5 periods intersected, on top of L1
                        // and L2.
                        if (GPSData.Constant.GetSatSys(sates[i]) == GPSData.GNSS_SatSys.GAL)
                        {
                            //L5
                            for (int j = 0; j < this.RefObsfile.SatetrackList[sates[i]].ObsL5PeriodList.Count; j++)
                            {

                                GPSData.GPStime[] refstimes = this.RefObsfile.SatetrackList[sates[i]].ObsL5PeriodList[j];
                                for (int k = 0; k < this.MovObsfile.SatetrackList[sates[i]].ObsL5PeriodList.Count; k++)
                                {
                                    GPSData.GPStime[] movstimes = this.MovObsfile.SatetrackList[sates[i]].ObsL5PeriodList[k];


                                    GPSData.GPStime start = null;
                                    if (refstimes[0].CompareTo(movstimes[0]) <= 0)
                                    {
                                        start = movstimes[0].Clone();
                                    }
                                    else
                                    {
                                        start = refstimes[0].Clone();
                                    }

                                    GPSData.GPStime end = null;
                                    if (refstimes[1].CompareTo(movstimes[1]) <= 0)
                                    {
                                        end = refstimes[1].Clone();
                                    }
                                    else
                                    {
                                        end = movstimes[1].Clone();
                                    }
                                    if (end - start >= 0)
                                    {
                                        GPSData.GPStime[] stimes = new GPSData.GPStime[2];
                                        stimes[0] = start;
                                        stimes[1] = end;
                                        satetracklist.AddPrnObsPeriod(GPSData.GNSS_DATATYPE.L5, sates[i], stimes);
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                }
            }
        }


        /// <summary>
        /// Orders by reference station name, then by moving station name. Both reads go through
        /// RefObsfile and MovObsfile, so ProDoc must be set on both objects. This uses station
        /// names, while Equals uses LineName built from file names, so two baselines can compare as
        /// 0 and still be unequal. A non-BaseLine argument, null included, throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is BaseLine)
            {
               int compareName= this.RefObsfile.ObsStationName.CompareTo((obj as BaseLine).RefObsfile.ObsStationName);
               if (compareName != 0)
               {
                   return compareName;
               }
               else
               {
                 int   moveCompareName=this.MovObsfile.ObsStationName.CompareTo((obj as BaseLine).MovObsfile.ObsStationName);
                 return moveCompareName;
               }
            }
            else
            {
                throw new ArgumentOutOfRangeException("obj is not BaseLine!");
            }
        }

        #region ISerializable 成员

        /// <summary>
        /// 序列化构造函数
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public BaseLine(SerializationInfo info, StreamingContext context)
        {
            // The keys read here must match those written in GetObjectData. ProDoc is not part of
            // the stored data and has to be assigned afterwards.
            IsSelected = info.GetBoolean("IsSelected");
            this.RefObsfileName = info.GetString("RefObsfileName");
            this.MovObsfileName = info.GetString("MovObsfileName");
            this.linename = info.GetString("linename");
            this.linelength = info.GetDouble("linelength");
            this.linelength_Hori = info.GetDouble("linelength_Hori");
            // When the stored data has no lineH entry, GetDouble throws and the value is rebuilt
            // from the two lengths. That rebuilt value is never negative, so the sign of the
            // height difference is lost in this case.
            try
            {
                this.lineH = info.GetDouble("lineH");
            }
            catch (Exception)
            {
                this.lineH = Math.Sqrt(this.linelength * this.linelength - this.linelength_Hori * this.linelength_Hori);
            }
            this.epochinternal = info.GetDouble("epochinternal");
            this.epochnum = info.GetInt32("epochnum");
            this.starTime = (GPSData.GPStime)info.GetValue("starTime", typeof(GPSData.GPStime));
            this.endTime = (GPSData.GPStime)info.GetValue("endTime", typeof(GPSData.GPStime));
            this.bsprojectpath = info.GetString("bsprojectpath");
            this.isforbidden = info.GetBoolean("isforbidden");
            // The tracking list is restored as stored, so iReadBaselineSateData does not need to
            // run again after loading.
            this.satetracklist = (SateTrackList)info.GetValue("satetracklist", typeof(SateTrackList));



        }
        /// <summary>
        /// 实现序列化接口
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Each key here must stay the same as in the serialization constructor, or loading
            // that value will fail.
            info.AddValue("IsSelected", IsSelected);
            info.AddValue("RefObsfileName", RefObsfileName);
            info.AddValue("MovObsfileName", MovObsfileName);
            info.AddValue("linename", this.linename);
            info.AddValue("linelength", this.linelength);
            info.AddValue("linelength_Hori", this.linelength_Hori);
            info.AddValue("lineH", this.lineH);
            info.AddValue("epochinternal", this.epochinternal);
            info.AddValue("epochnum", this.epochnum);
            info.AddValue("starTime", this.starTime);
            info.AddValue("endTime", this.endTime);
            info.AddValue("bsprojectpath", this.bsprojectpath);
            info.AddValue("isforbidden", this.isforbidden);
            info.AddValue("satetracklist", this.satetracklist);


            // Runs after all base values are added, so a subclass's extra entries are written into
            // the same info object.
            this.WriteObjectData(info, context);
        }
        /// <summary>
        /// 继承本类的类，如果其变量有序列化需求，需要重写此方法，并且调用base.Write(info,context).
        /// </summary>
        /// <param name="info"></param>
        /// <param name="cxt"></param>
        protected virtual void WriteObjectData(SerializationInfo info, StreamingContext cxt)
        {
        }

        #endregion
    }
}
