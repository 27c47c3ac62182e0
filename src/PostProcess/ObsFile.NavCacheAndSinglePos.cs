/*
 * Merges incoming broadcast ephemeris lists for GPS, GLO, CMP, GAL and QZS into the project-wide
 * set and writes both the file's own and the combined set to disk. It also chooses which set is
 * published to the static ephemeris lists in GPSData, then reads serialized epoch observations
 * from the project file and runs single point positioning on epochs spaced by at least a gap. The
 * state shared across these steps is this.EphInfo, ProDoc.ProInfo.TotalBrodEphData and those
 * static lists. GetSinglePosResult calls SetTrueBrodEphData itself, so positioning always uses the
 * set chosen at that moment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GPSData;
using HQC;


namespace PostProcess
{
    /// <summary>
    /// base station file include base station file and ephemeris file
    /// </summary>
    public partial class ObsFile : ISerializable // 观测文件类
    {
        // Functions
        public void SerializeGNSSNdataToProjiectPath(List<NavData> broadcastEphemeris, List<GLONav> GLOEphemeris, List<CMPNav> CMPEphemeris, List<GALNav> GALEphemeris, List<NavData> QZSEphemeris)		 // 移动星历
        {
            // i and j are shared by all five merge loops below; each loop resets them.
            int i = 0;
            int j = 0;
            BinaryFormatter bFormatter = new BinaryFormatter();

            // FileMode.Create replaces any earlier content at EphInfo.EphProjectPath. This stream
            // stays open until the end of the method.
            FileStream newFileStream = File.Open(this.EphInfo.EphProjectPath, FileMode.Create);
            
            // These locals refer to the project's own lists rather than copies, so the
            // replacements and additions below change TotalBrodEphData directly, and that object
            // is what gets written at the end.
            List<NavData> GPSBrdEph = this.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
            List<GLONav> GLOBrdEph = this.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris;
            List<CMPNav> CMPBrdEph = this.ProDoc.ProInfo.TotalBrodEphData.CMPEphemeris;
            List<GALNav> GALBrdEph = this.ProDoc.ProInfo.TotalBrodEphData.GALEphemeris;
            List<NavData> QZSBrdEph = this.ProDoc.ProInfo.TotalBrodEphData.QZSEphemeris;


            // EphInfo takes the caller's list objects as they are, so later changes to those lists
            // show up in EphInfo too.
            this.EphInfo.GPSEphemeris = broadcastEphemeris; // add single epoch GPS data
            this.EphInfo.GLOEphemeris = GLOEphemeris; // single epoch
            this.EphInfo.CMPEphemeris = CMPEphemeris; // single epoch
            this.ephinfo.GALEphemeris = GALEphemeris; // single epoch
            this.EphInfo.QZSEphemeris = QZSEphemeris; // single epoch
            
            // The fallback runs only when the GPS, GLO, CMP and GAL inputs are all empty; QZS is
            // not checked and not replaced. After it, EphInfo shares its list objects with
            // TotalBrodEphData.
            if (this.EphInfo.GPSEphemeris.Count == 0 && this.EphInfo.GLOEphemeris.Count == 0 && this.EphInfo.CMPEphemeris.Count == 0 && this.EphInfo.GALEphemeris.Count == 0)
            {//如果是第一个历元，则将TotalBrodEphData的星历信息拷贝到EphInfo中
                this.EphInfo.GPSEphemeris = this.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
                this.EphInfo.GLOEphemeris = this.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris;
                this.EphInfo.CMPEphemeris = this.ProDoc.ProInfo.TotalBrodEphData.CMPEphemeris;
                this.ephinfo.GALEphemeris = this.ProDoc.ProInfo.TotalBrodEphData.GALEphemeris;
            }

            // Each file holds the version object followed by the ephemeris object, so readers must
            // deserialize them in that same order.
            bFormatter.Serialize(newFileStream, this.ProDoc.ProInfo.CurrentEphVersion); // 存储星历文件版本
            // EphInfo is written before the merge, so this file holds only this call's lists or
            // the fallback lists.
            bFormatter.Serialize(newFileStream, this.EphInfo); // this. update to the current ephemeris file  包括GPS星历和GLO星历

            bool ExistsPRN=false;

            // 遍历所有星历集合，将星历序列化至星历文件（以序列化.TotalBrodEphData）
            for (i = 0; i < broadcastEphemeris.Count; i++)
            {
                // Upsert keyed on referenceTime plus PRN. For example, with PRN 5 at t0 stored, an
                // incoming PRN 5 at t0 replaces it, while PRN 5 at t1 is appended. If the same key
                // appears twice in the input, the second copy replaces the first one just
                // appended. The scan is linear, so the cost grows with the product of both list
                // sizes.
                ExistsPRN = false;
                for (j = 0; j < GPSBrdEph.Count; j++)
                {
                    if (GPSBrdEph[j].referenceTime.Equals(broadcastEphemeris[i].referenceTime)
                        && GPSBrdEph[j].ulPRN == broadcastEphemeris[i].ulPRN)
                    {
                        //数据库中，本地GPS历元时间存在，且与历元对应的星号存在
                        ExistsPRN = true;
                        GPSBrdEph[j] = broadcastEphemeris[i];
                        break;
                    }
                }
                if (!ExistsPRN)
                {
                    GPSBrdEph.Add(broadcastEphemeris[i]);//增加星历数据
                }
            }

            for (i = 0; i < GLOEphemeris.Count; i++)
            {
                ExistsPRN = false;
                for (j = 0; j < GLOBrdEph.Count; j++)
                {
                    // GLO records are matched on prn instead of ulPRN; the replace-or-append rule
                    // is otherwise the same.
                    if (GLOBrdEph[j].referenceTime.Equals(GLOEphemeris[i].referenceTime)
                        && GLOBrdEph[j].prn == GLOEphemeris[i].prn)//新的星历数据包含在定义星历中，将新数据替换频星历数据
                    {
                        ExistsPRN = true;
                        GLOBrdEph[j] = GLOEphemeris[i];//再次读入的存在的星历数据
                        break;
                    }
                }
                if (!ExistsPRN)
                {
                    GLOBrdEph.Add(GLOEphemeris[i]);//首次读入的星历数据
                }
            }
            
            
            for (i = 0; i < CMPEphemeris.Count; i++)
            {
                ExistsPRN = false;
                for (j = 0; j < CMPBrdEph.Count; j++)
                {
                    if (CMPBrdEph[j].referenceTime.Equals(CMPEphemeris[i].referenceTime)
                        && CMPBrdEph[j].ulPRN == CMPEphemeris[i].ulPRN)
                    {
                        ExistsPRN = true;
                        CMPBrdEph[j] = CMPEphemeris[i];
                        break;
                    }
                }
                if (!ExistsPRN)
                {
                    CMPBrdEph.Add(CMPEphemeris[i]);
                }
            }

            for (i = 0; i < GALEphemeris.Count; i++)
            {
                ExistsPRN = false;
                for (j = 0; j < GALBrdEph.Count; j++)
                {
                    if (GALBrdEph[j].referenceTime.Equals(GALEphemeris[i].referenceTime)
                        && GALBrdEph[j].ulPRN == GALEphemeris[i].ulPRN)
                    {
                        ExistsPRN = true;
                        GALBrdEph[j] = GALEphemeris[i];
                        break;
                    }
                }
                if (!ExistsPRN)
                {
                    GALBrdEph.Add(GALEphemeris[i]);
                }
            }
            
            for (i = 0; i < QZSEphemeris.Count; i++)
            {
                ExistsPRN = false;
                for (j = 0; j < QZSBrdEph.Count; j++)
                {
                    if (QZSBrdEph[j].referenceTime.Equals(QZSEphemeris[i].referenceTime)
                        && QZSBrdEph[j].ulPRN == QZSEphemeris[i].ulPRN)
                    {
                        ExistsPRN = true;
                        QZSBrdEph[j] = QZSEphemeris[i];
                        break;
                    }
                }
                if (!ExistsPRN)
                {
                    QZSBrdEph.Add(QZSEphemeris[i]);
                }
            }
            

            // The combined set goes to its own project-wide path with the same version-then-data
            // layout.
            FileStream comEphFileStream = File.Open(this.ProDoc.ProInfo.TotalBrodEphData.EphProjectPath, FileMode.Create);

            bFormatter.Serialize(comEphFileStream, this.ProDoc.ProInfo.CurrentEphVersion);
            bFormatter.Serialize(comEphFileStream, this.ProDoc.ProInfo.TotalBrodEphData); // update to broadcast file

            // Both streams are closed only here, after both writes have finished.
            newFileStream.Close(); // close the ephemeris
            comEphFileStream.Close(); // close the broadcast Ephemeris
        }

        /// <summary>
        /// IsUseComEph selects either the project-wide merged lists or this file's own EphInfo
        /// lists. The assignment goes to static members, so every later computation reading them
        /// uses this choice until the method runs again.
        /// </summary>
        private void SetTrueBrodEphData()
        {
            if (this.ProDoc.ProInfo.IsUseComEph)
            {
                GPSData.Satellite.broadcastEphemeris = this.ProDoc.ProInfo.TotalBrodEphData.GPSEphemeris;
                GPSData.GloSatellite.EphemerisLists = this.ProDoc.ProInfo.TotalBrodEphData.GLOEphemeris; // long ephemeris
                GPSData.CmpSatellite.broadcastEphemeris = this.ProDoc.ProInfo.TotalBrodEphData.CMPEphemeris;
                GPSData.GalSatellite.BrdcEphemeris = this.ProDoc.ProInfo.TotalBrodEphData.GALEphemeris;
                GPSData.Satellite.QZSSBroadcastEphemeris = this.ProDoc.ProInfo.TotalBrodEphData.QZSEphemeris;
            }
            else
            {
                GPSData.Satellite.broadcastEphemeris = this.EphInfo.GPSEphemeris; // long ephemeris
                GPSData.GloSatellite.EphemerisLists = this.EphInfo.GLOEphemeris; // long ephemeris
                GPSData.CmpSatellite.broadcastEphemeris = this.EphInfo.CMPEphemeris;
                GPSData.GalSatellite.BrdcEphemeris = this.EphInfo.GALEphemeris;
                GPSData.Satellite.QZSSBroadcastEphemeris = this.EphInfo.QZSEphemeris;
            }
        }
        
        /// <summary>
        /// 开始计算单点坐标
        /// </summary>
        /// <param name="UsedSystem">使用的卫星系统</param>
        /// <param name="Gap">时间间隔</param>
        /// <returns></returns>
        public bool GetSinglePosResult(int[] UsedSystem, double Gap) // calculate the average position results
        {
            // first read all the observation data
            FileStream fileStream = new FileStream(this.FileProjectPath, FileMode.Open);
            // ProjectFileBinder is set as the binder, so it controls how the stored type names are
            // resolved while reading.
            BinaryFormatter binaryFormatter = new BinaryFormatter() { Binder = new ProjectFileBinder() };
            // The project file layout is a double interval, an int epoch count, then that many
            // EpochObserv objects. The interval is read here so the stream moves past it.
            double interval = (double)binaryFormatter.Deserialize(fileStream);
            int EpochCount = (int)binaryFormatter.Deserialize(fileStream);
            List<EpochObserv> GNSSOdatas=new List<EpochObserv>();
            for (int i = 0; i < EpochCount; i++)
            {
                EpochObserv GNSSOdata = (EpochObserv)binaryFormatter.Deserialize(fileStream);
                GNSSOdatas.Add(GNSSOdata);
            }

            fileStream.Close();

            // The count is checked only after reading. A count of zero or less returns false
            // before any positioning.
            if (EpochCount <= 0)
            {
                return false;
            }

            return GetSinglePosResult(GNSSOdatas, UsedSystem, Gap);
        }
        public bool GetSinglePosResult(List<EpochObserv> GNSSOdatas, int[] UsedSystem, double Gap) // calculate the average position results
        {
            // The static lists must be set before the check and before positioning. The check
            // fails only when the GPS, GLO and CMP lists are all empty; GAL and QZS are not
            // counted.
            SetTrueBrodEphData();
            //读取数据后，判断数据 是否满足条件，包括数据库中的星历只少有一个 星历不能为0
            if (GPSData.Satellite.broadcastEphemeris.Count == 0 && GPSData.GloSatellite.EphemerisLists.Count == 0 && GPSData.CmpSatellite.broadcastEphemeris.Count == 0)
            {
                return false;
            }
            //依据控制器中的信息，更新基站头文件中的电离层参数
            if (this.obsfileheader.IsHaveIonParameters) // chang the ion parameters
            {
                // Ionosphere parameters come from the header when it has them; otherwise
                // ReSetIonParameter is called, so values from a previous file are not reused.
                TropAndIon.IonDelay.SetIonParameter(
                    this.obsfileheader.IonoAlpha, this.obsfileheader.IonoBeta);
            }
            else
            {
                TropAndIon.IonDelay.ReSetIonParameter();
            }
            // remove the result 
            //维护 计算位置结果存储LIST
            this.SinglePositionResult.EpochPosResultList.Clear(); // remove all the records
            // Earlier results are cleared before the null or empty check, so a call with no epochs
            // still wipes the previous results.
            this.SinglePositionResult.AverageResult = new EpochPosResult();
            if (GNSSOdatas == null || GNSSOdatas.Count == 0)
            {
                return false;
            }
            //观测历元总数
            int EpochCount =GNSSOdatas.Count ;
            //存储定位成功数
            int SucessSinglePosEpNum = 0;
            
            // 用于记录上个历元的时间
            GPStime lastEpoTime = new GPStime();
            
            // lastEpoTime starts as a default GPStime and changes only for epochs that pass the
            // gap test. For example, with Gap 30 and epochs 10 apart, the first epoch is
            // processed, the next two are skipped, and the fourth is processed. A Gap of 0 or less
            // passes epochs in time order.
            for (int i = 0; i < EpochCount; i++)
            {
                //获取观测值
                EpochObserv EpochData = GNSSOdatas[i];
                if (EpochData.EpochTime - lastEpoTime < Gap)
                {
                    continue;
                }
                
                // A new UdObsData is built for each epoch from the raw observations, limited to
                // the systems in UsedSystem.
                UdObsData obsData = new UdObsData(0, UsedSystem);
                obsData.GetFromRaw(EpochData);// 数据处理数据提取成为结果类型
                
                
                EpochPosResult posResult;
                // An epoch that fails positioning is not stored, but it still updates lastEpoTime
                // below, so it still takes up its slot in the gap spacing.
                if (obsData.GetSinglePosition(obsfileheader.trueAntiHeight, out posResult))
                { //单点定位成功，则记录
                    // Results are keyed by the epoch time taken from obsData.
                    SinglePositionResult.EpochPosResultList.Add(obsData.EpochTime, posResult);//PosResult是一个历元的定位结果

                    ++SucessSinglePosEpNum; // 定位成功，记录，统计
                }
                lastEpoTime = EpochData.EpochTime;
            }
            // The method returns false unless at least one epoch was positioned; in that case the
            // start/end times and statistics are left untouched.
            if (SucessSinglePosEpNum <= 0) 
            {
                return false;
            }
            // Start and end times come from the header rather than from the first and last
            // positioned epochs, and Internal stores the requested Gap.
            SinglePositionResult.StartTime = this.obsfileheader.startTime.Clone();
            SinglePositionResult.EndTime = this.obsfileheader.endTime.Clone();
            SinglePositionResult.Internal = Gap;
            SinglePositionResult.UsedSystem = UsedSystem;
            // Statistics are computed only after every epoch has been processed, so they cover the
            // whole collected list.
            SinglePositionResult.CalculateStatistics();
            
            return true;
        }

        /// <summary>
        /// Reads the project file with the same layout and binder as GetSinglePosResult, then
        /// passes the epochs to the list overload. This overload does not check for an empty file
        /// first.
        /// </summary>
        public void iReadSateArray()
        { // initialize the sateArray

            // first read all the observation data
            FileStream fileStream = new FileStream(this.FileProjectPath, FileMode.Open);
            BinaryFormatter binaryFormatter = new BinaryFormatter() { Binder = new ProjectFileBinder() };
            double interval = (double)binaryFormatter.Deserialize(fileStream);
            int EpochCount = (int)binaryFormatter.Deserialize(fileStream);
            List<EpochObserv> GNSSOdatas = new List<EpochObserv>();
            for (int i = 0; i < EpochCount; i++)
            {
                EpochObserv GNSSOdata = (EpochObserv)binaryFormatter.Deserialize(fileStream);
                GNSSOdatas.Add(GNSSOdata);
            }

            fileStream.Close();

            iReadSateArray(GNSSOdatas);
        }
    }

    
}
