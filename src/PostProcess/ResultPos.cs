/*
 * Defines one positioning fix (onePos) and a named track that holds a list of such fixes
 * (ResultPos), both saved and restored through .NET custom serialization. Each class writes its
 * fields as named entries in GetObjectData and reads them back by the same names in its
 * SerializationInfo constructor. Serializing a ResultPos writes its Data list, and each element
 * goes through onePos's own GetObjectData. Reading it back rebuilds every onePos the same way. The
 * names used for writing and reading must stay identical on both sides.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


namespace PostProcess
{
    //结果位置数据
    //GPS结果定义
    [Serializable()]
    public class onePos : ISerializable
    {
        public double X;//测站在UTM投影系X
        public double Y;//测站在UTM投影系Y
        public double H;//测站H坐标值，WGS84大地坐标
        public double X_RMS;//测站N方向观测标准差
        public double Y_RMS;//测站E方向观测标准差
        public double H_RMS;//测站H方向观测标准差
        public double DiAg;//几何因子综合值，一般为PDOP值
        public DateTime Time;//观测历元UTC时间
        public double Lon;//经度值
        /// <summary>
        /// No code here derives the degree, minute and second parts from Lon or Lat. Each value is
        /// stored and restored exactly as a caller assigned it, so keeping them consistent is up to
        /// the caller.
        /// </summary>
        public double Lon_du;//经度度
        public double Lon_min;//经度分
        public double Lon_sec;//经度秒
        public double Lat;//纬度值
        public double Lat_du;//纬度度
        public double Lat_min;//纬度分
        public double Lat_sec;//纬度秒
        public double H_Earth;//测站H值，正常高
        public string Sitename;//测站点名
        public double ecef_X;//基线X值
        public double ecef_Y;//基线Y值
        public double ecef_Z;//基线Z值
        public double sateNumber;//锁定卫星数，当参与平差计算的卫星数
        public double result_type;//测站解状态
        public double chafen;//差分数据标志
        public double sdx;//基线X方向解算中误差，WGS84坐标系观测值
        public double sdy;//基线Y方向解算中误差，WGS84坐标系观测值
        public double sdz;//基线Z方向解算中误差，WGS84坐标系观测值
        public double sdxy;//基线XY方向协方差，WGS84坐标系观测值
        public double sdyz;//基线YZ方向协方差，WGS84坐标系观测值
        public double sdzx;//基线ZX方向协方差，WGS84坐标系观测值
        public double age;//数据时效性
        public double ratio;//模糊度检验比率，如果不固定解则为0
        public string PIC_NAME;//图片路径参数
        public double IMU_R;//惯导数据横滚角
        public double IMU_P;//惯导数据航向角
        public double IMU_H;//惯导数据俯仰角
        public double Antiheight;//天线高数据
        public int photoIndex;
        /// <summary>
        /// ImageIndex is not written by GetObjectData or read by the serialization constructor, so
        /// a deserialized onePos always has ImageIndex equal to 0.
        /// </summary>
        public int ImageIndex;
        /// <summary>
        /// This initializer runs before either constructor body. The deserialization constructor
        /// then replaces it with the stored object, which is null if null was serialized.
        /// </summary>
        public Position.PlanePosition ENU = new Position.PlanePosition();//轨迹数据
        public onePos()
        {

        }
        #region CopyConstructor
        /// <summary>
        /// Called by the formatter during deserialization. Each value is looked up by its key
        /// string, so a stream without one of these keys, for example one written without
        /// "photoIndex", makes construction throw SerializationException.
        /// </summary>
        public onePos(SerializationInfo info, StreamingContext ctxt)
        {
            X = (double)info.GetDouble("X");
            Y = (double)info.GetDouble("Y");
            H = (double)info.GetDouble("H");
            X_RMS = (double)info.GetDouble("X_RMS");
            Y_RMS = (double)info.GetDouble("Y_RMS");
            H_RMS = (double)info.GetDouble("H_RMS");
            DiAg = (double)info.GetDouble("DiAg");
            Time = (DateTime)info.GetValue("Time", typeof(DateTime));
            Lon = (double)info.GetDouble("Lon");
            Lon_du = (double)info.GetDouble("Lon_du");
            Lon_min = (double)info.GetDouble("Lon_min");
            Lon_sec = (double)info.GetDouble("Lon_sec");
            Lat = (double)info.GetDouble("Lat");
            Lat_du = (double)info.GetDouble("Lat_du");
            Lat_min = (double)info.GetDouble("Lat_min");
            Lat_sec = (double)info.GetDouble("Lat_sec");
            H_Earth = (double)info.GetDouble("H_Earth");
            Sitename = (string)info.GetString("Sitename");
            ecef_X = (double)info.GetDouble("ecef_X");
            ecef_Y = (double)info.GetDouble("ecef_Y");
            ecef_Z = (double)info.GetDouble("ecef_Z");
            sateNumber = (double)info.GetDouble("sateNumber");
            result_type = (double)info.GetDouble("result_type");
            chafen = (double)info.GetDouble("chafen");
            sdx = (double)info.GetDouble("sdx");
            sdy = (double)info.GetDouble("sdy");
            sdz = (double)info.GetDouble("sdz");
            sdxy = (double)info.GetDouble("sdxy");
            sdyz = (double)info.GetDouble("sdyz");
            sdzx = (double)info.GetDouble("sdzx");
            age = (double)info.GetDouble("age");
            PIC_NAME = (string)info.GetString("PIC_NAME");
            ratio = (double)info.GetDouble("ratio");

            IMU_R = (double)info.GetDouble("IMU_R");
            IMU_P = (double)info.GetDouble("IMU_P");
            IMU_H = (double)info.GetDouble("IMU_H");
            Antiheight = (double)info.GetDouble("Antiheight");
            // Read with GetInt32 because GetObjectData stores photoIndex as an int.
            photoIndex = (int)info.GetInt32("photoIndex");


            ENU = (Position.PlanePosition)info.GetValue("ENU", typeof(Position.PlanePosition));
        }
        /// <summary>
        /// Entries are matched by name, not position, so the write order here may differ from the
        /// read order, as IMU_H and IMU_P do. Adding the same name twice throws
        /// SerializationException. Renaming a key on only one side breaks reading of every stored
        /// object.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("X", X);
            info.AddValue("Y", Y);
            info.AddValue("H", H);
            info.AddValue("X_RMS", X_RMS);
            info.AddValue("Y_RMS", Y_RMS);
            info.AddValue("H_RMS", H_RMS);
            info.AddValue("DiAg", DiAg);
            info.AddValue("Time", Time);
            info.AddValue("Lon", Lon);
            info.AddValue("Lon_du", Lon_du);
            info.AddValue("Lon_min", Lon_min);
            info.AddValue("Lon_sec", Lon_sec);
            info.AddValue("Lat", Lat);
            info.AddValue("Lat_du", Lat_du);
            info.AddValue("Lat_min", Lat_min);
            info.AddValue("Lat_sec", Lat_sec);
            info.AddValue("H_Earth", H_Earth);
            info.AddValue("Sitename", (object)Sitename);
            info.AddValue("ecef_X", ecef_X);
            info.AddValue("ecef_Y", ecef_Y);
            info.AddValue("ecef_Z", ecef_Z);
            info.AddValue("sateNumber", sateNumber);
            info.AddValue("result_type", result_type);
            info.AddValue("chafen", chafen);
            info.AddValue("sdx", sdx);
            info.AddValue("sdy", sdy);
            info.AddValue("sdz", sdz);
            info.AddValue("sdxy", sdxy);
            info.AddValue("sdyz", sdyz);
            info.AddValue("sdzx", sdzx);
            info.AddValue("age", age);
            info.AddValue("ratio", ratio);
            info.AddValue("PIC_NAME", (object)PIC_NAME);
            info.AddValue("IMU_R", IMU_R);
            info.AddValue("IMU_H", IMU_H);
            info.AddValue("IMU_P", IMU_P);
            info.AddValue("Antiheight", Antiheight);
            info.AddValue("photoIndex", photoIndex);
            // ENU is written as part of the object graph, so its type must itself be serializable
            // by the formatter for this call to succeed.
            info.AddValue("ENU", (object)ENU);
        }
        #endregion

    }
    /// <summary>
    /// One named track: an ordered list of fixes, serialized as a whole together with its name.
    /// </summary>
    [Serializable()]
    public class ResultPos : ISerializable//位置与轨迹结果定义
    {


        public String Name;
        /// <summary>
        /// Neither constructor creates this list, so a new ResultPos has Data null and a caller
        /// must assign a list before adding fixes.
        /// </summary>
        public List<onePos> Data = null;//一条轨迹包含多个定位数据点
        public ResultPos()
        {

        }
        #region CopyConstructor
        public ResultPos(SerializationInfo info, StreamingContext ctxt)
        {
            Name = (String)info.GetString("Name");
            // The list is restored as one object, and each element is rebuilt through onePos's
            // serialization constructor.
            Data = (List<onePos>)info.GetValue("Data", typeof(List<onePos>));
        }
        public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
        {
            info.AddValue("Name", (object)Name);
            // A null list is written as null and comes back as null.
            info.AddValue("Data", (object)Data);
        }
        #endregion
    }
}
