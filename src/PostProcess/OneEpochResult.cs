/*
 * Holds one epoch's position solution: the time, satellite count, ushort quality figures, the b,
 * l, h, N, E and U values, and a station name tag. Custom serialization stores each field under
 * its own key. Gt goes under the lowercase key "gt" and the name under "ptName", so those strings
 * must stay unchanged for existing data to load.
 */
using System;
using System.Text;
using System.Runtime.Serialization;
using GPSData;

namespace PostProcess
{
    [Serializable]
    public class OneEpochResult : ISerializable
    {
        public GPStime Gt = new GPSData.GPStime();

        public ushort SatNum=0;

        public ushort Rms;
        public ushort Std_Hori;
        public ushort Std_Ver;

        public double b = 0.0d;
        public double l = 0.0d;
        public double h = 0.0d;
        public double N = 0.0d;
        public double E = 0.0d;
        public double U = 0.0d;

        public string ptName = "";//测站名,用于进行标志
        
        public OneEpochResult()
        { }

        #region 序列化与反序列化

        public OneEpochResult(SerializationInfo info, StreamingContext context)
        {
            // Gt and ptName are each read in their own try block. A missing key leaves the new
            // GPStime or the empty string from the field initializers.
            try
            {
                Gt = (GPStime)info.GetValue("gt", typeof(GPSData.GPStime));
            }
            catch (Exception)
            { //兼容旧数据
            }
            try
            {
                ptName = info.GetString("ptName");
            }
            catch (Exception)
            { //兼容旧数据
            }
            
            // From here on every key is required, and GetUInt16 or GetDouble throws when one is
            // absent. A new field therefore needs its own try block, like the two above, if
            // streams written without it must still load.
            SatNum = info.GetUInt16("SatNum");
            Rms = info.GetUInt16("Rms");
            Std_Hori = info.GetUInt16("Std_Hori");
            Std_Ver = info.GetUInt16("Std_Ver");
            b = info.GetDouble("b");
            l = info.GetDouble("l");
            h = info.GetDouble("h");
            N = info.GetDouble("N");
            E = info.GetDouble("E");
            U = info.GetDouble("U");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Key names must match the constructor exactly: "gt" is lowercase here, while
            // OneRTKResult stores its time under "Gt".
            info.AddValue("gt", Gt);
            info.AddValue("ptName", ptName);
            info.AddValue("SatNum", SatNum);
            info.AddValue("Rms", Rms);
            info.AddValue("Std_Hori", Std_Hori);
            info.AddValue("Std_Ver", Std_Ver);
            info.AddValue("b", b);
            info.AddValue("l", l);
            info.AddValue("h", h);
            info.AddValue("N", N);
            info.AddValue("E", E);
            info.AddValue("U", U);
        }

        #endregion
    }
}
