/*
 * Small data records. loadfileArg bundles a file path, its observation file type and a subtype so
 * they are passed together; fileperiod groups observation files belonging to one time period.
 */
using System.Collections.Generic;

using GPSData;
using Position;


using HQC;

using System.Windows.Forms;

namespace PostProcess
{
    public class loadfileArg
    {
        public string filefullpath;
        public ObsFileType filetype;
        public int m_iSubType;

        public loadfileArg(string path, ObsFileType type, int isubtype)
        {
            filefullpath = path;
            filetype = type;
            m_iSubType = isubtype;
        }
    }
    //网络文件下载用
    /// <summary>
    /// 网络文件按测站名列表数据结构
    /// </summary>
    public class fileperiod
    {
        /// <summary>
        /// Starts as an empty list, so files can be added without creating it first.
        /// </summary>
        public List<ObsFile> ObsFileList = new List<ObsFile>();
        public int period = -1;   //-1为未定义 ，0:00-5:59为小时1;6:00-11:59为小时2;12:00-19:59为小时3;20:00-23:59为小时4

        public fileperiod()
        {
        }
    }
}
