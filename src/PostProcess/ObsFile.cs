/*
 * Represents one GNSS observation file in a post-processing project and turns it into epoch
 * observations and broadcast ephemerides. The constructor derives the binary data and ephemeris
 * file names from the source path and the project's directories. iScan then dispatches on the
 * header's file type and locates the navigation files. For RINEX it does this by swapping letters
 * in the extension, falling back to project defaults or a dialog. It then calls a format reader
 * that fills the caller's lists and returns status codes. iScanQuadatiaFile reads a 150-byte
 * header, derives a numeric version and hands the open reader to a parser chosen by version range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using GPSData;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace PostProcess
{
    [Serializable()]
    public partial class ObsFile : System.Runtime.Serialization.ISerializable
    {
        public bool IsSelected;
        /// <summary>
        /// Grid combo cells kept per file. They are not written by GetObjectData, so a deserialized
        /// object gets fresh empty cells from these initializers.
        /// </summary>
        public DataGridViewComboBoxCell dgcbAnt = new DataGridViewComboBoxCell();
        public DataGridViewComboBoxCell dgcbHgt = new DataGridViewComboBoxCell();
        /// <summary>
        /// Bounds of a time span that is not serialized, so every new or deserialized object starts
        /// with the initializer's start value and the current time as its end.
        /// </summary>
        public DateTime frmRinexBuilderSetS = new DateTime(1980, 1, 1);
        public DateTime frmRinexBuilderSetE = DateTime.Now;
        /// <summary>
        /// Looks up the station by ObsStationName through ProDoc. When that finds nothing and the
        /// file counts as dynamic with at least one stop point name, the first stop point's station
        /// is used; otherwise the result is null. ProDoc has to be assigned before this is read,
        /// which the deserializing constructor does not do.
        /// </summary>
        public Station ObsStation
        {
            get
            {
                Station sta = ProDoc.GetStation(ObsStationName);
                if (sta == null)
                {
                    if (IsDynamic && StopPNameList.Count > 0)
                    {
                        sta = ProDoc.GetStation(StopPNameList[0]);
                    }
                }
                return sta;
            }
        }
        public string ObsStationName;
        /// <summary>
        /// Both counters are saved by GetObjectData but restored only inside the tolerant block of
        /// the deserializing constructor, so data lacking these keys leaves them at zero.
        /// </summary>
        public int rec_num;
        public int per_num;
        /// <summary>
        /// ObsStation falls back to the first entry for dynamic files. The list starts empty, and
        /// deserialization keeps that empty list when its key is absent.
        /// </summary>
        public List<string> StopPNameList = new List<string>();

        public PostProjectDoc ProDoc;

        //文件路径
        private string filefullpath;//OBS文件完整路径名
        private string fileprojectpath;//二进制OBS数据文件完整项目路径名
        private string obsfilename;//OBS文件名
        private string obsbinname;//二进制OBS数据文件名
        private int m_iSubType;//分类标准 0:IP类型 1:静态 2：动态

        public string FileFullPath
        {
            set { filefullpath = value; }
            get { return filefullpath; }
        }
        public string FileProjectPath
        {
            set { fileprojectpath = value; }
            get { return fileprojectpath; }
        }
        public string ObsFileName
        {
            set { obsfilename = value; }
            get { return obsfilename; }
        }
        public string ObsBinName
        {
            set { obsbinname = value; }
            get { return obsbinname; }
        }
        /// <summary>
        /// IsDynamic reads this value: 1 and 2 fix the answer, while 0 defers to the observation
        /// header.
        /// </summary>
        public int SubType
        {
            set { m_iSubType = value; }
            get { return m_iSubType; }
        }

        /// <summary>
        /// Holds the ephemeris file names set by the constructor and the navigation file paths that
        /// iScan fills in. It is not serialized, so after deserialization it is a fresh instance
        /// from the initializer.
        /// </summary>
        public EphemerisInfo EphInfo
        {
            get
            {
                return ephinfo;
            }
            set
            {
                ephinfo = value;
            }
        }
        //OBS文件头
        public ObsFileHeader OFileHeader
        {
            get
            {
                return obsfileheader;
            }
            set
            {
                obsfileheader = value;
            }
        }
        /// <summary>
        /// Compares the binary data path, which is the project directory plus the .zsd name. Direct
        /// calls with an ObsFile argument bind here, while List lookups such as Contains go through
        /// the object override below, which compares only ObsBinName.
        /// </summary>
        public bool Equals(ObsFile obj)
        {
            return FileProjectPath.Equals(obj.FileProjectPath);
        }

        private EphemerisInfo ephinfo = new EphemerisInfo();
        private ObsFileHeader obsfileheader = new ObsFileHeader();

        private SateTrackList satetracklist = new SateTrackList();
        public SateTrackList SatetrackList
        {
            get
            {
                return satetracklist;
            }
            set
            {
                satetracklist = value;
            }
        }
        private SinglePosResult singleposresult = new SinglePosResult();
        public SinglePosResult SinglePositionResult
        {
            get
            {
                return singleposresult;
            }
            set
            {
                singleposresult = value;
            }
        }
        /// <summary>
        /// Deserialization tolerates a missing quality check entry and then keeps the empty
        /// instance from this initializer.
        /// </summary>
        private HQC.SFileData qcresult = new HQC.SFileData();
        public HQC.SFileData QcResult
        {
            get
            {
                return qcresult;
            }
            set
            {
                qcresult = value;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filefullpath"></param>
        /// <param name="filetype"></param>
        public ObsFile(string filefullpath, ObsFileType filetype,int SubType,PostProjectDoc Pro)
        {
            FileFullPath = filefullpath;
            m_iSubType = SubType;
            obsfileheader = new ObsFileHeader(); OFileHeader.ObsType = filetype;
            // The project document is used immediately for the data directories below, so Pro must
            // not be null.
            ProDoc = Pro;
            FileInfo fl = new FileInfo(filefullpath);
            ObsFileName = fl.Name;
            // Swaps the extension for .zsd. A source named ABCD1230.21O gives ObsBinName
            // ABCD1230.zsd, and the ephemeris name built below becomes ABCD1230.eph.
            ObsBinName = fl.Name.Substring(0, fl.Name.Length - fl.Extension.Length) + ".zsd";
            // Plain string concatenation, so ObsBinDataDirect, and EphDataDirect below, must
            // already end with a directory separator for the file to land inside that directory.
            FileProjectPath = ProDoc.ProInfo.ObsBinDataDirect + ObsBinName;
            string strTmp = fl.Name.Substring(0, fl.Name.Length - fl.Extension.Length) + ".eph";
            EphInfo.EphBinName = strTmp;
            EphInfo.EphProjectPath = ProDoc.ProInfo.EphDataDirect + strTmp;
        }

        /// <summary>
        /// Restores the fields written by GetObjectData under the same key names. Field
        /// initializers still run first, so anything not read here takes its initializer value:
        /// EphInfo, the grid cells and the time span. ProDoc stays null.
        /// </summary>
        public ObsFile(SerializationInfo info, StreamingContext ctxt)
        {
            IsSelected = (Boolean)info.GetBoolean("IsSelected");
            ObsStationName = info.GetString("ObsStationName");
            filefullpath = (string)info.GetString("filefullpath");
            fileprojectpath = (string)info.GetString("fileprojectpath");
            obsfilename = (string)info.GetString("obsfilename");
            obsbinname = (string)info.GetString("obsbinname");
            m_iSubType = (int)info.GetInt32("m_iSubType");
            // These three keys are optional: a missing key throws inside the block and the catch
            // ignores it. Because the reads run in order, a missing StopPNameList also skips
            // per_num and rec_num, leaving the empty list and two zeros.
            try
            {
                StopPNameList =(List<string>) info.GetValue("StopPNameList", typeof(List<string>));
                per_num = (int)info.GetInt32("per_num");
                rec_num = (int)info.GetInt32("rec_num");
            }
            catch (Exception ee)
            { }
            // The header, track list and single-point result are required; a missing key here
            // propagates out of the constructor.
            obsfileheader = (ObsFileHeader)info.GetValue("obsfileheader", typeof(ObsFileHeader));
            satetracklist = (SateTrackList)info.GetValue("satetracklist", typeof(SateTrackList));
            singleposresult = (SinglePosResult)info.GetValue("singleposresult", typeof(SinglePosResult));
            // A missing qcresult key is ignored, keeping the empty instance from the field
            // initializer.
            try
            {
                qcresult = (HQC.SFileData)info.GetValue("qcresult", typeof(HQC.SFileData));
            } catch(Exception ee)
            {
               
            }
    
        }

        /// <summary>
        /// Each key name must match the one read in the deserializing constructor. ProDoc, EphInfo,
        /// the grid cells and the time span are not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {

            info.AddValue("IsSelected",IsSelected);
            info.AddValue("ObsStationName", ObsStationName);
            info.AddValue("filefullpath", filefullpath);
            info.AddValue("fileprojectpath", fileprojectpath);
            info.AddValue("obsfilename", obsfilename);
            info.AddValue("obsbinname", obsbinname);
            info.AddValue("m_iSubType", m_iSubType);
            info.AddValue("StopPNameList", StopPNameList);
            info.AddValue("obsfileheader", obsfileheader);
            info.AddValue("satetracklist", satetracklist);
            info.AddValue("singleposresult", singleposresult);
            info.AddValue("qcresult", qcresult);
            info.AddValue("per_num", per_num);
            info.AddValue("rec_num", rec_num);
        }

        /// <summary>
        /// SubType 1 and 2 decide directly, and any value other than 0, 1 or 2 counts as static.
        /// SubType 0 infers motion from the header, so the answer depends on iObsVersion having
        /// been set by iScanQuadatiaFile. For example, version text 40.10 becomes 4010 and counts
        /// as dynamic, while 40.30 gives 4030 and static.
        /// </summary>
        public bool IsDynamic
        {
            get
            {
                if (m_iSubType == 0)//IP类型
                {
                    if (obsfileheader.ObsType == ObsFileType.POSE_FORMAT)
                        return true;
                    else if (obsfileheader.iObsVersion == 4010 || obsfileheader.iObsVersion == 4020)
                        return true;
                    else if (obsfileheader.iObsVersion == 1520)
                        return true;
                    else if (obsfileheader.iObsVersion == 6010)
                        return true;//CSI动态默认为动态
                    else
                        return false;
                }
                else
                {
                    if (m_iSubType == 2)//动态
                        return true;
                    else if (m_iSubType == 1)//静态
                        return false;
                    else//未知
                        return false;
                }
            }
        }

        /// <summary>
        /// 按二进制数据文件名比较两个OBS文件
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(Object obj)
        {
            // Only the .zsd names are compared. ABCD1230.21O and ABCD1230.OBS both map to
            // ABCD1230.zsd, so they compare equal whatever their directories.
            if (obj is ObsFile) return ObsBinName.Equals(((ObsFile)obj).ObsBinName);
            else return false;
        }

        /// <summary>
        /// 扫描观测文件，查找星历文件并读取数据
        /// </summary>
        public List<int> iScan(out List<EpochObserv> GNSSOdatas, out List<NavData> broadcastEphemeris, out List<GLONav> GLOEphemeris, out List<CMPNav> CMPEphemeris, out List<GALNav> GALEphemeris, out List<NavData> QZSEphemeris)
        {
            // Status codes collect here in the order they arise, for example -5 for a rejected
            // extension, -9 for a failed navigation scan, or 5 when the navigation dialog is
            // cancelled. A file type with no case below returns an empty list.
            List<int> result = new List<int>();
            ObsFileType fileType = OFileHeader.ObsType;
            // All six out lists are created before the switch, so callers receive empty, non-null
            // lists even when a branch returns early or no case matches.
            GNSSOdatas = new List<EpochObserv>();
            broadcastEphemeris = new List<NavData>();
            GLOEphemeris = new List<GLONav>();
            CMPEphemeris = new List<CMPNav>();
            GALEphemeris = new List<GALNav>();
            QZSEphemeris = new List<NavData>();
            FileInfo fl = new FileInfo(filefullpath);
            switch (fileType)
            {
                case ObsFileType.QUADATIA_FORMAT:
                    {
                        string ext = fl.Extension.ToUpper();
                        if (!ext.Equals(".QUADATIA") && !ext.Equals(".GNS") && !ext.Equals(".SAT"))
                        {
                            result.Add(-5);
                            return result;
                        }
                        // The same file supplies the ephemerides, so each of the four navigation
                        // paths points at it.
                        EphInfo.GPSNavFullPath = filefullpath;
                        EphInfo.GLONavFullPath = filefullpath;
                        EphInfo.CMPNavFullPath = filefullpath;
                        EphInfo.GALNavFullPath = filefullpath;
                        result.AddRange(iScanQuadatiaFile(ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris, ref QZSEphemeris));
                        // ApproxPosSourceType records where the approximate position came from: 1
                        // for QUADATIA files, 0 for RINEX.
                        OFileHeader.ApproxPosSourceType = 1;
                        break;
                    }
                case ObsFileType.RINEX_FORMAT:
                    {
                        string ext = fl.Extension.ToUpper();
                        int year;
                        // Accepts a four-character extension made of two digits plus O, such as
                        // .21O, or exactly .OBS or .RNX. Anything else, for example .21N or .TXT,
                        // adds -5 and returns.
                        if (ext.Length != 4 || !int.TryParse(ext.Substring(1, 2), out year) || !ext.Substring(3, 1).Equals("O"))
                        {
                            if (!ext.Equals(".OBS") && !ext.Equals(".RNX"))
                            {
                                result.Add(-5);
                                return result;
                            }
                        }
                        // Navigation names come from replacing O in the extension. .21O gives .21N
                        // for GPS, .21P for the mixed file, .21G for GLONASS, .21F and .21C for
                        // CMP, and .21L for Galileo; .OBS maps to .NAV for GPS.
                        string gpsExt = "";
                        if (ext.Equals(".OBS"))
                            gpsExt = ".NAV";
                        else
                            gpsExt = ext.Replace("O", "N");
                        string mixExt = ext.Replace("O", "P");
                        string gloExt = ext.Replace("O", "G");
                        string cmpExtF = ext.Replace("O", "F");
                        string cmpExtC = ext.Replace("O", "C");
                        string galExt = ext.Replace("O", "L");
                        bool gloFound = false;
                        bool cmpFound = false;
                        bool galFound = false;
                        // The full path minus its extension, so the navigation files are looked
                        // for beside the observation file.
                        string baseName = fl.FullName.Substring(0, fl.FullName.Length - fl.Extension.Length);
                        string gpsPath = baseName + gpsExt;
                        string mixPath = baseName + mixExt;
                        string gloPath = baseName + gloExt;
                        string cmpPathF = baseName + cmpExtF;
                        string cmpPathC = baseName + cmpExtC;
                        string galPath = baseName + galExt;
                        // .RNX contains no O, so the Replace calls above left those extensions
                        // unchanged; every path is therefore rebuilt here from a single mixed file
                        // name.
                        if (ext.Equals(".RNX"))
                        {
                            // Drops the last ten characters and appends MN.rnx. A path ending
                            // _01D_30S_MO.rnx looks for _01D_MN.rnx in the same place.
                            mixPath = fl.ToString().Substring(0, fl.ToString().Length - 10) + "MN.rnx";
                            gpsPath = mixPath;
                            gloPath = mixPath;
                            cmpPathF = mixPath;
                            cmpPathC = mixPath;
                            galPath = mixPath;
                        }
                        // Only the first existing candidate in this chain is taken. If the GPS
                        // file exists, the GLONASS, CMP and Galileo paths stay unfound here and
                        // are resolved by the checks after the chain. A mixed file counts for all
                        // four systems.
                        if (File.Exists(gpsPath))
                        {
                            EphInfo.GPSNavFullPath = gpsPath;
                        }
                        else if (File.Exists(mixPath))
                        {
                            EphInfo.GPSNavFullPath = mixPath;
                            EphInfo.GLONavFullPath = mixPath;
                            EphInfo.CMPNavFullPath = mixPath;
                            EphInfo.GALNavFullPath = mixPath;
                            gloFound = true;
                            cmpFound = true;
                            galFound = true;
                        }
                        else if (File.Exists(gloPath))
                        {
                            EphInfo.GLONavFullPath = gloPath;
                            gloFound = true;
                        }
                        else if (File.Exists(cmpPathC))
                        {
                            EphInfo.CMPNavFullPath = cmpPathC;
                            cmpFound = true;
                        }
                        else if (File.Exists(cmpPathF))
                        {
                            EphInfo.CMPNavFullPath = cmpPathF;
                            cmpFound = true;
                        }
                        else if (File.Exists(galPath))
                        {
                            EphInfo.GALNavFullPath = galPath;
                            galFound = true;
                        }
                        else
                        {
                            EphInfo.GPSNavFullPath = "";
                            // None of the candidates exist. Project defaults are used when
                            // enabled, and all found flags are set so the checks after the chain
                            // leave those defaults in place.
                            if (ProDoc.ProInfo.IsUseDefaultEph)
                            {
                                EphInfo.GPSNavFullPath = ProDoc.ProInfo.DefaultGpsNav;
                                EphInfo.GLONavFullPath = ProDoc.ProInfo.DefaultGloNav;
                                EphInfo.CMPNavFullPath = ProDoc.ProInfo.DefaultCmpNav;
                                EphInfo.GALNavFullPath = ProDoc.ProInfo.DefaultGalNav;
                                gloFound = true;
                                cmpFound = true;
                                galFound = true;
                            }
                            else
                            {
                                gloFound = false;
                                cmpFound = false;
                                galFound = false;
                                // Without defaults the user picks files, and only paths that exist
                                // are taken. When both exist, the combined path replaces the GPS
                                // path because it is assigned later.
                                frmNavfileAdd frmNav = new frmNavfileAdd();
                                if (frmNav.ShowDialog() == DialogResult.OK)
                                {
                                    bool anyFound = false;
                                    if (File.Exists(frmNav.GpsNavPath))
                                    {
                                        EphInfo.GPSNavFullPath = frmNav.GpsNavPath;
                                        anyFound = true;
                                    }
                                    if (File.Exists(frmNav.GloNavPath))
                                    {
                                        EphInfo.GLONavFullPath = frmNav.GloNavPath;
                                        gloFound = true;
                                        anyFound = true;
                                    }
                                    if (File.Exists(frmNav.CmpNavPath))
                                    {
                                        EphInfo.CMPNavFullPath = frmNav.CmpNavPath;
                                        cmpFound = true;
                                        anyFound = true;
                                    }
                                    if (File.Exists(frmNav.ComNavPath))
                                    {
                                        EphInfo.GPSNavFullPath = frmNav.ComNavPath;
                                        anyFound = true;
                                    }
                                    if (File.Exists(frmNav.GalNavPath))
                                    {
                                        EphInfo.GALNavFullPath = frmNav.GalNavPath;
                                        galFound = true;
                                        anyFound = true;
                                    }
                                    // With IsUsedSameFile and at least one valid path, the choice
                                    // becomes the project default. Later files without navigation
                                    // files then take the default branch above and skip the
                                    // dialog.
                                    if (frmNav.IsUsedSameFile && anyFound)
                                    {
                                        ProDoc.ProInfo.IsUseDefaultEph = true;
                                        ProDoc.ProInfo.DefaultGpsNav = EphInfo.GPSNavFullPath;
                                        ProDoc.ProInfo.DefaultGloNav = EphInfo.GLONavFullPath;
                                        ProDoc.ProInfo.DefaultCmpNav = EphInfo.CMPNavFullPath;
                                        ProDoc.ProInfo.DefaultGalNav = EphInfo.GALNavFullPath;
                                    }
                                }
                                else
                                {
                                    // Cancelling adds 5, but the RINEX scan below still runs with
                                    // an empty GPS path and whatever the checks below find.
                                    result.Add(5);
                                }
                            }
                        }
                        // Systems still unresolved get one more look beside the observation file,
                        // or an empty path. For CMP this block tries the F file before the C file,
                        // while the chain above tried C first.
                        if (!gloFound)
                        {
                            if (File.Exists(gloPath))
                                EphInfo.GLONavFullPath = gloPath;
                            else
                                EphInfo.GLONavFullPath = "";
                        }
                        if (!cmpFound)
                        {
                            if (File.Exists(cmpPathF))
                                EphInfo.CMPNavFullPath = cmpPathF;
                            else if (File.Exists(cmpPathC))
                                EphInfo.CMPNavFullPath = cmpPathC;
                            else
                                EphInfo.CMPNavFullPath = "";
                        }
                        if (!galFound)
                        {
                            if (File.Exists(galPath))
                                EphInfo.GALNavFullPath = galPath;
                            else
                                EphInfo.GALNavFullPath = "";
                        }
                        // The RINEX reader takes no QZSS list, so QZSEphemeris stays empty for
                        // this type.
                        result.AddRange(iScanRinexFile(ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris));
                        OFileHeader.ApproxPosSourceType = 0;
                        break;
                    }
                case ObsFileType.RINEX_NAV_FORMAT:
                    {
                        // The file itself is navigation data, and its extension decides which
                        // systems' paths point at it: a two-digit P extension or .RNX covers all
                        // four, N GPS, G GLONASS, C CMP and E Galileo. An extension matching none
                        // of these sets no path, but the scan still runs; a false result from it
                        // adds -9.
                        double navValue = 0;
                        int year = 0;
                        string ext = fl.Extension.ToUpper();
                        if (ext.Length == 4 && int.TryParse(ext.Substring(1, 2), out year) && ext.Substring(3, 1).Equals("P"))
                        {
                            EphInfo.GPSNavFullPath = fl.FullName;
                            EphInfo.GLONavFullPath = fl.FullName;
                            EphInfo.CMPNavFullPath = fl.FullName;
                            EphInfo.GALNavFullPath = fl.FullName;
                        }
                        else if (ext.Length == 4 && ext.Equals(".RNX"))
                        {
                            EphInfo.GPSNavFullPath = fl.FullName;
                            EphInfo.GLONavFullPath = fl.FullName;
                            EphInfo.CMPNavFullPath = fl.FullName;
                            EphInfo.GALNavFullPath = fl.FullName;
                        }
                        else if (ext.Length == 4 && int.TryParse(ext.Substring(1, 2), out year) && ext.Substring(3, 1).Equals("N"))
                        {
                            EphInfo.GPSNavFullPath = fl.FullName;
                        }
                        else if (ext.Length == 4 && int.TryParse(ext.Substring(1, 2), out year) && ext.Substring(3, 1).Equals("G"))
                        {
                            EphInfo.GLONavFullPath = fl.FullName;
                        }
                        else if (ext.Length == 4 && int.TryParse(ext.Substring(1, 2), out year) && ext.Substring(3, 1).Equals("C"))
                        {
                            EphInfo.CMPNavFullPath = fl.FullName;
                        }
                        else if (ext.Length == 4 && int.TryParse(ext.Substring(1, 2), out year) && ext.Substring(3, 1).Equals("E"))
                        {
                            EphInfo.GALNavFullPath = fl.FullName;
                        }
                        if (!iScanRinexNFile(ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris, ref navValue))
                        {
                            result.Add(-9);
                        }
                        break;
                    }
                case ObsFileType.POSE_FORMAT:
                    // Only .HDH files are accepted. The GPS and GLONASS paths point at the file
                    // itself and the other two paths are left as they were.
                    if (!fl.Extension.ToUpper().Equals(".HDH"))
                    {
                        result.Add(-5);
                        return result;
                    }
                    EphInfo.GPSNavFullPath = filefullpath;
                    EphInfo.GLONavFullPath = filefullpath;
                    result.AddRange(iScanHdhFile());
                    break;
                // These formats get no extension check or navigation path setup here; their
                // readers alone supply the status codes.
                case ObsFileType.SERCEL_FORMAT:
                    result.AddRange(iScanSercelFile());
                    break;
                case ObsFileType.TRIMBLE_FORMAT:
                    result.AddRange(iScanTrimbleFile());
                    break;
                case ObsFileType.ASHTECH_FORMAT:
                    result.AddRange(iScanAshtechFile());
                    break;
                case ObsFileType.LEICA_LB2_FORMAT:
                    result.AddRange(iScanLeicaLb2File());
                    break;
                case ObsFileType.LEICA_DS_FORMAT:
                    result.AddRange(iScanLeicaDsFile());
                    break;
                case ObsFileType.STH_FORMAT:
                    // Unlike the other checks, a wrong extension adds -5 without returning, so the
                    // reader still runs and its codes follow the -5.
                    if (!fl.Extension.ToUpper().Equals(".STH"))
                    {
                        result.Add(-5);
                    }
                    EphInfo.GPSNavFullPath = FileFullPath;
                    result.AddRange(iScanSthFormat());
                    break;
            }
            return result;
        }

        /// <summary>
        /// 读取ZHD格式文件头，按版本号选择解析方式
        /// </summary>
        public List<int> iScanQuadatiaFile(ref List<EpochObserv> GNSSOdatas, ref List<NavData> broadcastEphemeris, ref List<GLONav> GLOEphemeris, ref List<CMPNav> CMPEphemeris, ref List<GALNav> GALEphemeris, ref List<NavData> QZSEphemeris)
        {
            List<int> result = new List<int>();
            //跳过文件名开头的下划线
            int start = 0;
            // Counts leading underscores so that the marker name starts after them.
            for (int idx = 0; idx < ObsFileName.Length; idx++)
            {
                if (!(ObsFileName.Substring(idx, 1) == "_"))
                    break;
                start++;
            }
            // QUADATIAPtNameType 0 takes the marker name from the first four characters of the file
            // name, any other value takes eight, and both stop four characters before the end. A
            // name no longer than its extension makes end smaller than start, and Substring then
            // throws.
            if (ProDoc.ProInfo.QUADATIAPtNameType == 0)
            {
                // Example: with type 0 and the name _ABCD001.GNS (12 characters), start is 1 and
                // end is Math.Min(4, 8) = 4, so MarkerName is ABC. Leading underscores use up part
                // of the fixed width.
                int end = Math.Min(4, ObsFileName.Length - 4);
                obsfileheader.MarkerName = ObsFileName.Substring(start, end - start);
            }
            else
            {
                int end = Math.Min(8, ObsFileName.Length - 4);
                obsfileheader.MarkerName = ObsFileName.Substring(start, end - start);
            }
            byte[] buffer = new byte[160];
            FileStream fs = null;
            BinaryReader br = null;
            fs = new FileStream(FileFullPath, FileMode.Open, FileAccess.Read);
            br = new BinaryReader(fs);
            // Reads the 150-byte header into the 160-byte buffer; a shorter read adds -2 and
            // nothing more is parsed. Afterwards the stream sits at byte 150, where the
            // version-specific readers below continue.
            int readLen = br.Read(buffer, 0, 150);
            if (readLen == 150)
            {
                string head23 = Encoding.ASCII.GetString(buffer, 0, 23);
                string head26 = Encoding.ASCII.GetString(buffer, 0, 26);
                string verText = null;
                // Each recognised signature selects where the version text lies. The first takes
                // 28 bytes from offset 25, the next two take 31 bytes from offset 28, and the last
                // takes 31 bytes from offset 25. No match adds -4 and leaves verText null.
                if (Encoding.ASCII.GetString(buffer, 0, 28).IndexOf("QUADATIA COLLECTED DATA FILE") >= 0)
                    verText = Encoding.ASCII.GetString(buffer, 25, 28);
                else if (head26.IndexOf("SATLAB COLLECTED DATA FILE") >= 0)
                    verText = Encoding.ASCII.GetString(buffer, 28, 31);
                else if (head26.IndexOf("TERSUS COLLECTED DATA FILE") >= 0)
                    verText = Encoding.ASCII.GetString(buffer, 28, 31);
                else if (head23.IndexOf("HWA COLLECTED DATA FILE") >= 0)
                    verText = Encoding.ASCII.GetString(buffer, 25, 31);
                else
                    result.Add(-4);
                double version = 0;
                int verPos = 0;
                // With verText null, IndexOf throws. The catch closes the reader and stream and
                // returns, so an unrecognised header ends with -4 followed by -5.
                try
                {
                    verPos = verText.IndexOf("ver");
                }
                catch (Exception)
                {
                    br.Close();
                    fs.Close();
                    result.Add(-5);
                    return result;
                }
                if (verPos < 0)
                    verPos = verText.IndexOf("Ver");
                bool parsed = false;
                // The five characters after ver and one separating character are parsed only if
                // they end within 28 characters, that is for verPos up to 19. When neither ver nor
                // Ver is found, verPos is -1 and the check below discards whatever was parsed.
                if (verPos + 4 + 5 <= 28)
                    parsed = double.TryParse(verText.Substring(verPos + 4, 5), out version);
                if (verPos >= 0 && parsed)
                {
                    // Adding 0.005 before scaling stops a binary value just under the intended one
                    // from truncating one step low. Text 40.10 gives (40.10 + 0.005) * 100 =
                    // 4010.5, stored as 4010, which selects the reader for the range 4000 to 4999.
                    obsfileheader.iObsVersion = (int)((version + 0.005) * 100);
                    int ver = obsfileheader.iObsVersion;
                    // Each version range picks a reader that continues from the open BinaryReader.
                    // Values outside the ranges, such as anything under 3000, 8500, 9500, 11000,
                    // 12000, 12700 or 13450, fall through to -4.
                    if (ver > 2999 && ver < 4000)
                        result.AddRange(iScanJavad(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris));
                    else if (ver < 5000 && ver > 3999)
                        result.AddRange(iScanAllStar(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris));
                    else if (ver > 4999 && ver < 6000)
                        result.AddRange(iScanNovAtel(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris, ref QZSEphemeris));
                    else if (ver > 5999 && ver < 7000)
                        result.AddRange(iScanCSI(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris));
                    else if (ver > 6999 && ver < 8000)
                        result.AddRange(iScanAstech(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris));
                    else if (ver > 8999 && ver < 9500)
                        result.AddRange(iScanTrimble(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris, ref QZSEphemeris));
                    else if (ver > 9500 && ver < 10000)
                        result.AddRange(iScanRTCM3(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris));
                    else if (ver > 9999 && ver < 11000)
                        result.AddRange(iScanBeidou(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris));
                    else if (ver > 11000 && ver < 12000)
                        result.AddRange(iScanRTCM32(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris));
                    else if (ver > 12000 && ver < 12500)
                        result.AddRange(iScanComNavFile(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris));
                    else if (ver > 12999 && ver < 13400)
                        result.AddRange(iScanSeptentrio(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris, ref QZSEphemeris));
                    else if (ver > 13499 && ver < 14000)
                        result.AddRange(iScanEvreNor(br, ref GNSSOdatas, ref broadcastEphemeris, ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris));
                    else
                        result.Add(-4);
                }
                else
                {
                    result.Add(-4);
                }
            }
            else
            {
                result.Add(-2);
            }
            // The reader and stream are closed here on every path that reaches the end of the
            // method; the catch above closes them before its own early return.
            if (br != null)
                br.Close();
            if (fs != null)
                fs.Close();
            return result;
        }
    }

}
