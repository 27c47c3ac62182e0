/*
 * Models a survey station and the candidate coordinates collected for it. StationPosition stores
 * one candidate in three forms (WGS Cartesian, WGS geodetic and local plane), identified by its
 * source type and source string. Station keeps a list of candidates and exposes the one chosen by
 * PosIndex through read-only properties. It adds or replaces candidates through
 * UpdateOneStationPosition, which converts between forms using parameters from the owning
 * PostProjectDoc. GetConnectObsFile links the station to the project's observation files by name.
 * Both classes save and load through ISerializable, but the project reference is not stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Position;
using System.Runtime.Serialization;
using QUADATIA.CoordLib;
namespace PostProcess
{
    /// <summary>
    /// 测站坐标类
    /// </summary>
    [Serializable]
    public class StationPosition : ISerializable
    {
        /// <summary>
        /// 测站位置的来源分类
        /// </summary>
        public StationPosSourceType PosSourceType;
        /// <summary>
        /// 记录测站位置附加信息
        /// </summary>
        public string PosSource;
        /// <summary>
        /// 记录WGS系的空间直角坐标
        /// </summary>
        public SpatialPosition WGSSpatialPosition = new SpatialPosition();
        /// <summary>
        /// 记录WGS系的大地坐标
        /// </summary>
        public GeoPosition WGSGeoPosition = new GeoPosition();
        /// <summary>
        /// 记录平面坐标信息
        /// </summary>
        public PlanePosition LocalPlanePosition = new PlanePosition();
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="PosSourceType">测站坐标类型</param>
        /// <param name="PosSource">测站坐标的附加信息</param>
        /// <param name="WGSSpatialPosition">WGS84的空间直角坐标</param>
        /// <param name="LocalPlanePosition">本地的平面坐标</param>
        public StationPosition(StationPosSourceType PosSourceType, string PosSource, SpatialPosition WGSSpatialPosition, PlanePosition LocalPlanePosition)
        {
            this.PosSourceType = PosSourceType;
            this.PosSource = PosSource;
            this.WGSSpatialPosition = WGSSpatialPosition;
            // An all-zero Cartesian position is treated as unset. The geodetic form is left as a
            // default GeoPosition instead of converting the earth-centre point.
            if (WGSSpatialPosition.x == 0 && WGSSpatialPosition.y == 0 && WGSSpatialPosition.z == 0)
            {
                this.WGSGeoPosition = new GeoPosition();
            }
            else
            {
                this.WGSGeoPosition = WGSSpatialPosition.ConvertToGeoPosition();
            }
            this.LocalPlanePosition = LocalPlanePosition;
        }
        /// <summary>
        /// Identity is the pair (PosSourceType, PosSource); coordinates are ignored. List.IndexOf
        /// in Station.UpdateOneStationPosition relies on this to find the entry to replace.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is StationPosition)
            {
                return (this.PosSourceType.Equals(((StationPosition)obj).PosSourceType)) && (this.PosSource.Equals(((StationPosition)obj).PosSource));
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// All five members are read back as stored, including WGSGeoPosition, so nothing is
        /// recomputed from the Cartesian position on load.
        /// </summary>
        public StationPosition(SerializationInfo info, StreamingContext context)
        {
            this.PosSourceType = (StationPosSourceType)info.GetValue("PosSourceType", typeof(StationPosSourceType));
            this.PosSource = info.GetString("PosSource");
            this.WGSSpatialPosition = (SpatialPosition)info.GetValue("WGSSpatialPosition", typeof(SpatialPosition));
            this.WGSGeoPosition = (GeoPosition)info.GetValue("WGSGeoPosition", typeof(GeoPosition));
            this.LocalPlanePosition = (PlanePosition)info.GetValue("LocalPlanePosition", typeof(PlanePosition));
        }
        #region ISerializable 成员

        /// <summary>
        /// 序列化支持
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("PosSourceType", (object)this.PosSourceType);
            info.AddValue("PosSource", (object)this.PosSource);
            info.AddValue("WGSSpatialPosition", (object)this.WGSSpatialPosition);
            info.AddValue("WGSGeoPosition", (object)this.WGSGeoPosition);
            info.AddValue("LocalPlanePosition", (object)this.LocalPlanePosition);

        }


        #endregion
    }
    /// <summary>
    /// 测站类
    /// </summary>
    [Serializable]
    public class Station : ISerializable
    {
        /// <summary>
        /// 标记是否已经被选中
        /// </summary>
        public bool IsSelected;
        /// <summary>
        /// 记录测站名称
        /// </summary>
        private string stationname;
        /// <summary>
        /// 测站名称
        /// </summary>
        public string StationName
        {
            get { return stationname; }
            set { stationname = value; }
        }
        /// <summary>
        /// 标记号，一般为8位mark名称加上3位站序号
        /// </summary>
        private string markerNumber;
        /// <summary>
        /// 标记号，一般为8位mark名称加上3位站序号
        /// </summary>
        public string MarkerNumber
        {
            get { return markerNumber; }
            set { markerNumber = value; }
        }
        /// <summary>
        /// 有关该测站的描述和信息
        /// </summary>
        private string scomment;
        /// <summary>
        /// 注释
        /// </summary>
        public string StComment
        {
            get { return scomment; }
            set { scomment = value; }
        }
        /// <summary>
        /// 测站坐标列表
        /// </summary>
        public List<StationPosition> StationPosList = new List<StationPosition>();
        /// <summary>
        /// 是否为已知点
        /// </summary>
        private bool ishavecontrolpoint = false;
        /// <summary>
        /// 是否为已知点
        /// </summary>
        public bool IsHaveControlPoint
        {
            get { return ishavecontrolpoint; }
            set { ishavecontrolpoint = value; }
        }

        /// <summary>
        /// The five properties here all read StationPosList[PosIndex]. PosIndex starts at -1, so
        /// reading any of them before it holds a valid index throws ArgumentOutOfRangeException.
        /// </summary>
        public StationPosSourceType PositonSourceType
        {
            get { return StationPosList[PosIndex].PosSourceType; }
        }
        public string PosSource
        {
            get { return StationPosList[PosIndex].PosSource; }
        }
        public SpatialPosition WGSSpatialPosition
        {
            get { return StationPosList[PosIndex].WGSSpatialPosition.Clone(); }
        }
        public GeoPosition WGSGeoPosition
        {
            get { return StationPosList[PosIndex].WGSGeoPosition.Clone(); }
        }
        public PlanePosition LocalPlanePosition
        {
            get { return StationPosList[PosIndex].LocalPlanePosition.Clone(); }
        }
        /// <summary>
        /// 指向测站坐标序列中最优坐标的indx
        /// </summary>
        public int PosIndex = -1;
        /// <summary>
        /// 当前测站状态信息，初始化为-1
        /// </summary>
        public sbyte Status = -1;
        /// <summary>
        /// 与该测站关联的工程文件
        /// </summary>
        public PostProjectDoc ProDoc;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="Stationname">测站名称</param>
        /// <param name="MarkerNumer">MarkerNumber</param>
        /// <param name="pro">所依附的工程文件</param>
        public Station(string Stationname, string MarkerNumer, PostProjectDoc pro)
        {
            // GetConnectObsFile and both UpdateOneStationPosition overloads need this reference.
            // It is not serialized, so a loaded Station has ProDoc null until it is assigned
            // again.
            this.ProDoc = pro;
            this.stationname = Stationname;
            this.markerNumber = MarkerNumer;
        }
        /// <summary>
        /// 比较两测站是否等价
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Stations are equal by name alone; a non-Station argument returns false.
            if (obj is Station)
            {
                return this.stationname.Equals(((Station)obj).stationname);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取与该站有关联的ObsFile
        /// </summary>
        /// <returns></returns>
        public List<ObsFile> GetConnectObsFile()
        {
            // Dynamic files match when StopPNameList contains this station's name. Other files
            // match only when ObsStationName equals the name exactly (case-sensitive).
            List<ObsFile> ret = new List<ObsFile>();
            for (int i = 0; i < this.ProDoc.ObsFileList.Count; i++)
            {
                if (this.ProDoc.ObsFileList[i].IsDynamic)
                {
                    if (this.ProDoc.ObsFileList[i].StopPNameList.Contains(this.StationName))
                    {
                        ret.Add(this.ProDoc.ObsFileList[i]);
                    }
                }
                else
                {
                    if (this.ProDoc.ObsFileList[i].ObsStationName == this.StationName)
                    {
                        ret.Add(this.ProDoc.ObsFileList[i]);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Builds a candidate from a Cartesian position, stores it, and returns its index in
        /// StationPosList. PosIndex is not changed, so the caller must set it to the returned index
        /// for this candidate to become current.
        /// </summary>
        public int UpdateOneStationPosition(StationPosSourceType PosSourceType, string PosSource, SpatialPosition spaPos)
        {
            GeoPosition geoPos = new GeoPosition();
            PlanePosition planePos = new PlanePosition();
            // All-zero input is treated as unset, and the geodetic and plane forms stay default.
            // Otherwise the position is converted to latitude, longitude and height, then to plane
            // n, e, u with the ProInfo datum parameters.
            if (spaPos.x == 0 && spaPos.y == 0 && spaPos.z == 0)
            {
                planePos = new PlanePosition();
            }
            else
            {
                geoPos = spaPos.ConvertToGeoPosition();
                Coord.BLHtoxyh(this.ProDoc.ProInfo.myDatumPar, this.ProDoc.ProInfo.myTempPar, geoPos.b, geoPos.l, geoPos.h, ref planePos.n, ref planePos.e, ref planePos.u);
            }
            StationPosition stationPos = new StationPosition(PosSourceType, PosSource, spaPos, planePos);
            // StationPosition.Equals compares only source type and source string, so an entry with
            // the same pair is overwritten in place. Example: with (typeA, "x") at index 0,
            // updating with (typeA, "x") returns 0, while (typeA, "y") is appended and returns 1.
            int subIndex = StationPosList.IndexOf(stationPos);
            if (subIndex >= 0)
            {
                this.StationPosList[subIndex] = stationPos;
            }
            else
            {
                this.StationPosList.Add(stationPos);
                subIndex = this.StationPosList.Count - 1;
            }
            return subIndex;
        }
        /// <summary>
        /// Plane-coordinate counterpart: converts n, e, u back to geodetic and then Cartesian form,
        /// and stores the result the same replace-or-append way. There is no all-zero check here,
        /// so a zero plane position is still converted.
        /// </summary>
        public int UpdateOneStationPosition(StationPosSourceType PosSourceType, string PosSource, PlanePosition planePos)
        {
            PlanePosition calPos = planePos.Clone();
            GeoPosition geoPos = new GeoPosition();
            Coord.xyhtoBLH(this.ProDoc.ProInfo.myDatumPar, this.ProDoc.ProInfo.myTempPar, calPos.n, calPos.e, calPos.u, ref geoPos.b, ref geoPos.l, ref geoPos.h);
            SpatialPosition spaPos = geoPos.ConvertToSpatialPosition();
            // The StationPosition constructor converts spaPos to geodetic form again. The stored
            // geodetic value therefore comes from that second conversion, not directly from
            // geoPos.
            StationPosition stationPos = new StationPosition(PosSourceType, PosSource, spaPos, calPos);
            int subIndex = StationPosList.IndexOf(stationPos);
            if (subIndex >= 0)
            {
                this.StationPosList[subIndex] = stationPos;
            }
            else
            {
                this.StationPosList.Add(stationPos);
                subIndex = this.StationPosList.Count - 1;
            }

            return subIndex;

        }
        #region ISerializable 成员
        /// <summary>
        /// 序列化支持
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public Station(SerializationInfo info, StreamingContext context)
        {
            IsSelected = info.GetBoolean("IsSelected");
            stationname = info.GetString("stationname");
            markerNumber = info.GetString("markerNumber");
            scomment = info.GetString("scomment");
            ishavecontrolpoint = info.GetBoolean("ishavecontrolpoint");
            PosIndex = info.GetInt32("PosIndex");
            // Status is optional; if absent, it stays at its initializer -1.
            try
            {
                Status = info.GetSByte("Status");
            }
            catch (Exception)
            {

            }
            this.StationPosList = (List<StationPosition>)info.GetValue("StationPosList", typeof(List<StationPosition>));
        }
        /// <summary>
        /// Writes the eight keys the constructor reads. ProDoc is left out, so each station must be
        /// reattached to its project after loading.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("IsSelected", IsSelected);
            info.AddValue("stationname", (object)stationname);
            info.AddValue("markerNumber", (object)markerNumber);
            info.AddValue("scomment", (object)scomment);
            info.AddValue("ishavecontrolpoint", ishavecontrolpoint);
            info.AddValue("PosIndex", PosIndex);
            info.AddValue("Status", Status);
            info.AddValue("StationPosList", (object)StationPosList);
        }
        #endregion
    }
}
