/*
 * Solves a dynamic (kinematic) baseline epoch by epoch, giving a position for the moving receiver
 * at each epoch. For each common epoch, the reference and moving observations are turned into
 * undifferenced data. The mover gets a single-point position, and the two sets are then combined
 * into an SdObsData. CalRTKResult then solves for the mover by iterated, robustly weighted least
 * squares, using one reference satellite per PRN group. Epochs outside any stop interval become
 * per-epoch results. Epochs inside a stop are averaged into one result per stop, which is also
 * written back to the matching project station. SdAmParm is a separate sortable per-satellite
 * record of ambiguity and residual statistics, with a field-by-field Clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GPSData;
using QUADATIA.CoordLib;
using Position;
using Algorithm;

namespace PostProcess
{
    /// <summary>
    /// 动态基线RTD解算
    /// </summary>
    public class RTDSolve
    {
        /// <summary>
        /// 待解的动态基线
        /// </summary>
        public DynamicLine Dynamicline = null;

        /// <summary>
        /// Reference station ECEF position. SolveRTDLine reloads it from the reference file header
        /// before the epoch loop, and CalRTKResult reads it for every satellite model call.
        /// </summary>
        private Position.SpatialPosition _ss = new SpatialPosition();

        //动态基线上的停点信息，动态基线模式下，
        //在上面的方法会列出这个基线上的所有停点
        private List<OneKinematic> _stopList = new List<OneKinematic>();//停点列表
        /// <summary>
        /// 是否发送过程信息
        /// </summary>
        public bool isOutPutMsgOrStep = true;
        /// <summary>
        /// 带参数构造函数
        /// </summary>
        /// <param name="dynamicline"></param>
        public RTDSolve(DynamicLine dynamicline)
        {
            Dynamicline = dynamicline;
        }//带参数构造函数RTDSolve
        /// <summary>
        /// 动态基线的解算方法
        /// </summary>
        /// <returns></returns>
        public void SolveRTDLine(List<GPSData.EpochObserv[]> ComObsList, List<OneKinematic> stopList)
        {
            // Cleared first and set true only on the last line, so the early return for zero
            // common epochs leaves the line marked unsolved.
            Dynamicline.SolveResultManage.IsSolveCorrect = false;
            // Must be assigned before the loop, because GetStopIndex scans this list for every
            // epoch.
            this._stopList = stopList;

            _ss = new SpatialPosition(Dynamicline.RefObsfile.ObsStation.WGSSpatialPosition);

            OutPutMessage(PostProcess.Properties.Resources.SolveLineStartMsg + " " + Dynamicline.LineName, ProInfoType.Content);

            DynamicSloveRTDResult DYResult = new DynamicSloveRTDResult();
            DYResult.Reslist = new ResidualList();


            // Each element pairs two epochs: [0] is the reference station epoch and [1] is the
            // moving station epoch.
            Int32 epochNum = ComObsList.Count;//统计共享卫星历元数
            if (epochNum < 1)
            {
                OutPutMessage(PostProcess.Properties.Resources.SolveLineErrorMsg + PostProcess.Properties.Resources.NoCommonEpochMsg, ProInfoType.Error);
                return;
            }//计算历元数量，为零则报错返回

            //stopResultList 的Key是停点在_stopList中的下标，value是某下标时刻满足条件的所有基线解的坐标
            //利用它们的平均值作为这个停点的结果
            Dictionary<int, List<GeoPosition>> stopResultList = new Dictionary<int, List<GeoPosition>>();
            //记录当前所解算的停点
            string curpt = this.Dynamicline.MovObsfile.OFileHeader.MarkerName;//获取当前站名
            // Base time for the epoch counter in point names. It starts at the first common epoch
            // and is later moved by each stop that is met.
            GPStime stime = ComObsList[0][0].EpochTime;
            //历遍所有的历元
            double currentH = this.Dynamicline.MovObsfile.OFileHeader.trueAntiHeight;
            for (int k = 0; k < epochNum; k++)
            {
                OutPutSolveStep(k, epochNum, "");

                //历遍过程中统计停点时刻，当前要解的时刻被认定为停点
                double  tempdeltaH = currentH;
                // Stop membership is decided on the reference epoch's time, and a result of -1
                // means the epoch is not in any stop.
                Int32 sindex = GetStopIndex(ComObsList[k][0].EpochTime);
                if (sindex<0)//非停点不修改高度信息

                {
                    // Outside a stop, the height of the most recently met stop is kept. Before any
                    // stop has been met, the header antenna height is used.
                    tempdeltaH = currentH; //为上一个停点的具体高度值
                }
                else  //更新当前停点的具体高度信息
                {
                    tempdeltaH = _stopList[sindex].deltaH;
                    currentH = tempdeltaH;
                    curpt = _stopList[sindex].markername;//更新历元对应的停点名.
                    // After a stop is met, later epoch names count from that stop's end time
                    // rather than from its start.
                    stime =_stopList[sindex].endtime;
                }

                EpochObserv refObserv = ComObsList[k][0], movObserv = ComObsList[k][1];

                //转换成可用于解算的信息
                UdObsData div1 = new UdObsData(Dynamicline.SolveConfig.OrbitType, Dynamicline.SolveConfig.UsedSystem, Dynamicline.SolveConfig.TroptypeUsed);
                UdObsData div2 = new UdObsData(Dynamicline.SolveConfig.OrbitType, Dynamicline.SolveConfig.UsedSystem, Dynamicline.SolveConfig.TroptypeUsed);

                div1.GetFromRaw(refObserv);
                // The reference data is refined with the known station position, while the mover's
                // data waits until a single-point solution gives it an approximate position.
                div1.UpdateDetailInfo(_ss, Dynamicline.SolveConfig.eleLimit);

                div2.GetFromRaw(movObserv);
                Position.GeoPosition Geo;
                Position.SpatialPosition movSs;
                EpochPosResult posResult;
                // If single-point positioning fails, the epoch is skipped entirely: no epoch
                // result and no stop sample, though its progress step was already reported.
                if (div2.GetSinglePosition(Dynamicline.MovObsfile.OFileHeader.trueAntiHeight, out posResult))
                {
                    Geo = new GeoPosition(posResult.b, posResult.l, posResult.h);
                    movSs = Geo.ConvertToSpatialPosition();
                }
                else
                {
                    continue;
                }
                div2.UpdateDetailInfo(movSs, Dynamicline.SolveConfig.eleLimit);

                SdObsData rsobj = new SdObsData(Dynamicline.SolveConfig.TroptypeUsed);
                // Combines the reference and moving data into one object, whose satellite lists
                // and elevations CalRTKResult uses.
                rsobj.GetDataFromUdObsData(div1, div2); //双差

                //去掉不能用卫星列表，只需要PrnForL1List
                RemoveUnvisiableSatelliteDynamic(rsobj);

                OneEpochResult CurrentEResult = new OneEpochResult();
                // Name is the current point name plus a three-digit count, (epoch time − stime) /
                // EpochInternal + 1. For example, 10 s after stime with a 5 s interval gives
                // 10/5+1 = 3, so the name is "<name>_003".
                CurrentEResult.ptName=curpt+"_"+((ComObsList[k][0].EpochTime-stime)/Dynamicline.EpochInternal+1).ToString("000");
                CurrentEResult.Gt = ComObsList[k][0].EpochTime.Clone(); //根据Epoch就可知道数据文件的起始和结束时间

                //计算RTD解算的结果
                if (!CalRTKResult(rsobj, tempdeltaH, ref movSs, ref CurrentEResult))
                {
                }
                else
                {
                    // Reached only when CalRTKResult succeeds, and a failed epoch leaves nothing
                    // behind. On success, movSs has been overwritten with the adjusted mover
                    // position.
                    if (sindex<0) //不属于停点
                    {
                        DYResult.UpdateRTDEpochResult(CurrentEResult);
                    }
                    else //进入停点处理
                    {
                        // Converts the adjusted position just returned through the ref parameter,
                        // not the single-point one.
                        Position.GeoPosition Geo1 = movSs.ConvertToGeoPosition(); 
                        // Collects every successful solution of the same stop under that stop's
                        // index, so the stop's samples can be averaged below.
                        if (stopResultList.ContainsKey(sindex))
                        {
                            stopResultList[sindex].Add(Geo1);
                        }
                        else
                        {
                            List<GeoPosition> templist = new List<GeoPosition>() ;
                            templist.Add(Geo1.Clone());
                            stopResultList.Add(sindex, templist);
                        }
                    }
                }

            }

            //停点结果转换处理
            foreach (Int32 myID in stopResultList.Keys)
            {
                // Turns each stop's samples into one result. It stores the mean latitude,
                // longitude and height, plus the population spread of the samples.
                OnePeriodResult result = new OnePeriodResult();
                Int32 nk = stopResultList[myID].Count;
                Int32 tempNum = nk;
                double bsum = 0.0, lsum = 0.0, hsum = 0.0, bsqr = 0.0;
                List<double[]> blh = new List<double[]>();
                for (int i = 0; i < nk; i++)
                {
                    bsum += stopResultList[myID][i].b;
                    lsum += stopResultList[myID][i].l;
                    hsum += stopResultList[myID][i].h;
                    blh.Add(new double[] { stopResultList[myID][i].b, 
                                            stopResultList[myID][i].l,
                                            stopResultList[myID][i].h});
                }
                result.SolveMode = StaticSloveMode.Auto;
                result.Status = 2;
                result.StTime = _stopList[myID].starttime;
                result.EndTime = _stopList[myID].endtime;
                result.PtName = _stopList[myID].markername;
                result.ResultCk = 3;

                // tempNum is at least 1, since a key is only added together with its first sample,
                // so the division is never by zero.
                GeoPosition meanGeo = new GeoPosition(bsum / tempNum, lsum / tempNum, hsum / tempNum);
                double bv, lv, hv;
                bv = 0.0; lv = 0.0; hv = 0.0;
                for (int i = 0; i < tempNum; i++)
                {
                    bv += (blh[i][0] - meanGeo.b) * (blh[i][0] - meanGeo.b);
                    lv += (blh[i][1] - meanGeo.l) * (blh[i][1] - meanGeo.l);
                    hv += (blh[i][2] - meanGeo.h) * (blh[i][2] - meanGeo.h);
                }
                double sdB, sdL, sdH;
                // Latitude and longitude spreads are in radians (Math.Cos is applied to b). They
                // are scaled to metres by 6378137, with longitude also shrunk by cos(latitude).
                // For example, 1e-7 rad of latitude spread gives about 0.64 m.
                sdB = Math.Sqrt(bv / tempNum) * 6378137;
                sdL = Math.Sqrt(lv / tempNum) * 6378137 * Math.Cos(meanGeo.b);
                sdH = Math.Sqrt(hv / tempNum);
                // Metres are stored as UInt16 counts of 0.1 mm, e.g. 0.012 m × 1000 × 10 = 120. A
                // UInt16 holds at most 65535, i.e. 6.5535 m.
                result.Rms = (UInt16)(Math.Sqrt(sdB * sdB + sdL * sdL + sdH * sdH) * 1000 * 10);
                result.Std_Hori = (UInt16)(Math.Sqrt(sdB * sdB + sdL * sdL) * 1000 * 10);
                result.Std_Ver = (UInt16)(sdH * 1000 * 10);
                double N, E, U;
                N = 0.0; E = 0.0; U = 0.0;
                // Projects the mean position with the project's datum and projection parameters to
                // get plane N, E and height U.
                Coord.BLHtoxyh(Dynamicline.ProDoc.ProInfo.myDatumPar, Dynamicline.ProDoc.ProInfo.myTempPar,
                    meanGeo.b, meanGeo.l, meanGeo.h, ref N, ref E, ref U); //添加高斯的东北高
                result.b = meanGeo.b;
                result.l = meanGeo.l;
                result.h = meanGeo.h;
                result.N = N;
                result.E = E;
                result.U = U;
                DYResult.UpdatePeriodResult(result);
            }

            OutPutSolveStep(epochNum, epochNum, "");

            // Only the last entry of DynamicResultList, the result just appended, is copied to
            // stations.
            Dynamicline.SolveResultManage.DynamicResultList.Add(DYResult);
            if (Dynamicline.SolveResultManage.DynamicResultList.Count >0)
            {  
                int lastIdx = Dynamicline.SolveResultManage.DynamicResultList.Count - 1;
                if (Dynamicline.SolveResultManage.DynamicResultList[lastIdx] is DynamicSloveRTDResult)
                {
                    //获取结果保存到固定数据单元
                    DynamicSloveRTDResult dyResult = Dynamicline.SolveResultManage.DynamicResultList[lastIdx]as DynamicSloveRTDResult;
                    for ( int i = 0; i < dyResult.PeriodResults.Count; i++)
                    {
                        // Matches the stop result to a project station by point name. Results with
                        // no matching station are not written back.
                        Station curSt = Dynamicline.ProDoc.GetStation(dyResult.PeriodResults[i].PtName);
                        if (curSt == null)
                        {
                            continue;
                        }
                        GeoPosition Geo=new GeoPosition(dyResult.PeriodResults[i].b,
                                               dyResult.PeriodResults[i].l,
                                               dyResult.PeriodResults[i].h);
                        // Adds this line's coordinate as a baseline-sourced position of the
                        // station, and makes the returned index the station's current position.
                        int index = curSt.UpdateOneStationPosition(StationPosSourceType.BaseLine, Dynamicline.LineName, 
                            Geo.ConvertToSpatialPosition());
                        curSt.PosIndex = index;
                        curSt.Status = (SByte)(dyResult.PeriodResults[i].Status);
                    }
                }
            }
            // Reached only after the whole line has been processed and stored.
            Dynamicline.SolveResultManage.IsSolveCorrect = true;
        }

        /// <summary>
        /// 滤掉在卫星跟踪列表中被删除的卫星
        /// </summary>
        /// <param name="rsobj"></param>
        private void RemoveUnvisiableSatelliteDynamic(SdObsData rsobj)
        {
            int prn;
            int index=0;

            if (rsobj == null)
            {
                return ;
            }

            // Starts from a new copy of the above-cutoff L1 list, so removals here never change
            // prnForL1AboveCutAngle.
            rsobj.prnForSolve = new List<int>(rsobj.prnForL1AboveCutAngle);
            index = rsobj.prnForSolve.Count-1;
            // Walks backwards so that RemoveAt does not shift the entries still to be visited.
            while (index >= 0)
            {
                prn = rsobj.prnForSolve[index];
                // A PRN is dropped when any of the three track lists (line, reference file, moving
                // file) returns 0 for it at this epoch.
                if (Dynamicline.SatetrackList.isPrnDeleted(prn,rsobj.EpochTime) == 0 )
                {
                    rsobj.prnForSolve.RemoveAt(index);
                }
                else if (Dynamicline.RefObsfile.SatetrackList.isPrnDeleted(prn,rsobj.EpochTime) == 0)
                {
                    rsobj.prnForSolve.RemoveAt(index);
                }
                else if (Dynamicline.MovObsfile.SatetrackList.isPrnDeleted(prn, rsobj.EpochTime) == 0)
                {
                    rsobj.prnForSolve.RemoveAt(index);
                }
                else
                {
                }
                index--;
            }


        }//去掉没有列为解算的卫星

        private bool CalRTKResult(SdObsData rsobj, double antHeight, //双差观测值存储空间和方差阵,动态基线流动站停点高度信息
            ref SpatialPosition fixss,//可以更新的初始坐标信息
            ref OneEpochResult resEpoch)  //更新时间和卫星数
        {
            double[] dou;
            double cm, cm2, sumW1, sumW12;
            int j = 0;
            // All iterations work on a copy, so fixss changes only on success, at the very end.
            Position.SpatialPosition _floatss = fixss.Clone();
            Matrix Cof = new Matrix();
            int iref = -1, iref1 = -1, iref2 = -1;
            // Prior standard error used to standardise each misclosure before weighting. After
            // each iteration it is replaced by the residual RMS.
            double v = 35.0; //EAST推荐的初始卡方中误差

            sumW1 = 0.0;
            sumW12 = 0.0;
            //选取高度角最高的卫星作为各类卫星的参考星
            double maxAele = 0.0, maxAele1 = 0.0, maxAele2 = 0.0;
            // Picks, for each PRN group, the satellite with the highest mean of its elevations at
            // the two receivers as that group's reference. A satellite with mean elevation ≤ 0 can
            // never be chosen.
            for (int j1 = 0; j1 < rsobj.prnForSolve.Count; j1++)
            {
                int prn = rsobj.prnForSolve[j1];
                double temp = (rsobj.AEle[prn] + rsobj.BEle[prn]) / 2;
                // Groups are PRN < 35, 36–66 and > 67. PRNs 35 and 67 fall in no group and are
                // never used.
                if (prn < 35)
                {
                    if (temp > maxAele)
                    {
                        iref = prn;
                        maxAele = temp;
                    }
                }
                else if (prn > 35 && prn < 67)
                {
                    if (temp > maxAele1)
                    {
                        iref1 = prn;
                        maxAele1 = temp;
                    }
                }
                else if (prn > 67)
                {
                    if (temp > maxAele2)
                    {
                        iref2 = prn;
                        maxAele2 = temp;
                    }
                }
            }

            //判断是否存在参考星
            if (iref == -1 && iref1 == -1 && iref2 == -1)
            {
                // Without a reference satellite in any group, no double difference can be formed.
                return false;
            }
            //去掉参考星
            List<int> GpsPrnList = new List<int>(rsobj.prnForSolve);
            // Removing -1 for a group that has no reference leaves the list unchanged.
            GpsPrnList.Remove(iref);
            GpsPrnList.Remove(iref1);
            GpsPrnList.Remove(iref2);

            int NN1 = GpsPrnList.Count;
            // At least four non-reference satellites are needed to solve three coordinates with
            // one degree of freedom.
            if (NN1 < 4)
            {
                return false;
            }
            bool isConvegent = false;

            v = 35.0;//EAST推荐的初始卡方中误差
            Matrix Dx = new Matrix();
            // Up to 10 relinearisations about _floatss. The loop ends on convergence, on too few
            // weighted rows, or on a singular normal matrix, and running out of iterations counts
            // as failure.
            for (int it = 0; it < 10; it++)
            {
                //记录有粗差的卫星
                List<int> RemoveSatellitesPrn = new List<int>();

                j = 0;
                sumW1 = 0.0;
                sumW12 = 0.0;
                bool isgotrefgps = false, isgotrefa = false, isgotrefb = false;

                double[] dx_ref = new double[3];
                double dCome_ref = 0.0;
                double dW_ref = 0.0;

                double[] dx_refa = new double[3];
                double dCome_refa = 0.0;
                double dW_refa = 0.0;

                double[] dx_refb = new double[3];
                double dCome_refb = 0.0;
                double dW_refb = 0.0;


                // Models the group reference satellite against the current mover estimate. Its
                // geometry and misclosure are subtracted from every satellite of the same group
                // below.
                if (rsobj.prnForSolve.Contains(iref))
                {
                    rsobj.GetPhaseModSdf(0, iref, _ss, _floatss,
                        ref dx_ref, ref dCome_ref, ref dW_ref);

                    // Antenna-height correction for the reference satellite. k1 = 1, k2 = 0 and
                    // the two constants are passed as the two wavelengths.
                    cm2 = CalHeightCorrection(1.0, 0, 0.19029367279836487, 0.24421021342456825,
                        rsobj.AEle[iref], rsobj.BEle[iref], antHeight);
                    dW_ref -= cm2; //所有星均减去对流层

                    isgotrefgps = true;
                }//gps

                double d11, d22, d1;
                if (rsobj.prnForSolve.Contains(iref1))
                {
                    d22 = 0.0;
                    // In this group the wavelengths depend on the satellite's frequency channel
                    // and are computed as c / frequency.
                    d11 = Constant.GetGloL1Fre(rsobj.channel[iref1]);
                    d1 = Constant.GetGloL2Fre(rsobj.channel[iref1]);

                    rsobj.GetPhaseModSdf(d22, iref1, _ss, _floatss,
                      ref dx_refa, ref dCome_refa, ref dW_refa);
                    cm2 = CalHeightCorrection(1.0, 0, Constant.c / d11, Constant.c / d1,
                        rsobj.AEle[iref1], rsobj.BEle[iref1], antHeight);
                    dW_refa -= cm2; //所有星均减去对流层
                    isgotrefa = true;
                }//glonass

                if (rsobj.prnForSolve.Contains(iref2))
                {
                    rsobj.GetPhaseModSdf(0, iref2, _ss, _floatss,
                        ref dx_refb, ref dCome_refb, ref dW_refb);
                    cm2 = CalHeightCorrection(1.0, 0, 0.19203948631027648, 0.2483493695843067,
                        rsobj.AEle[iref2], rsobj.BEle[iref2], antHeight);
                    dW_refb -= cm2; //所有星均减去对流层
                    isgotrefb = true;


                }


                double[] dx = new double[3];
                double dCome = 0.0;
                double dW = 0.0;
                int n = GpsPrnList.Count;


                // Sized by the current non-reference count n, which shrinks after satellites are
                // removed in an earlier iteration.
                Matrix P = new Matrix(n, n);
                Matrix A = new Matrix(n, 3);
                Matrix W = new Matrix(n, 1);
                Matrix ATPA = new Matrix(3, 3);
                Matrix ATPL = new Matrix(3, 1);
                Matrix ATP = new Matrix();

                // Row i corresponds to GpsPrnList[i]. A satellite whose group has no reference is
                // skipped, is not filled in and is not counted in j.
                for (int i = 0; i < NN1; i++)
                {

                    int prn = GpsPrnList[i];
                    if (prn < 35)
                    {
                        if (!isgotrefgps)
                        {
                            continue;
                        }

                        rsobj.GetPhaseModSdf(0, prn, _ss,
                           _floatss, ref dx, ref dCome, ref dW);

                        cm2 = CalHeightCorrection(1.0, 0, 0.19029367279836487,
                            0.24421021342456825, rsobj.AEle[prn], rsobj.BEle[prn], antHeight);
                        dW -= cm2;

                        // Design row: the satellite's direction terms minus those of its group
                        // reference.
                        dou = new double[] { (dx[0] - dx_ref[0]), (dx[1] - dx_ref[1]), (dx[2] - dx_ref[2]) };
                        // Double-differenced misclosure: this satellite's corrected
                        // observed-minus-modelled value minus the same for the reference.
                        cm = (rsobj.CM[prn] - dW) - (rsobj.CM[iref] -dW_ref);

                    }
                    else if (prn > 35 && prn < 67)
                    {
                        if (!isgotrefa)
                        {
                            continue;
                        }
                        d11 = Constant.GetGloL1Fre(rsobj.channel[prn]);
                        d1 = Constant.GetGloL2Fre(rsobj.channel[prn]);

                        rsobj.GetPhaseModSdf(0, prn, _ss,
                          _floatss, ref dx, ref dCome, ref dW);

                        cm2 = CalHeightCorrection(1.0, 0, Constant.c / d11,
                            Constant.c / d1, rsobj.AEle[prn], rsobj.BEle[prn], antHeight);
                        dW -= cm2;

                        dou = new double[] { (dx[0] - dx_refa[0]), (dx[1] - dx_refa[1]), (dx[2] - dx_refa[2]) };
                        cm = (rsobj.CM[prn] - dW) - (rsobj.CM[iref1] - dW_refa);
                    }//GLONASS
                    else if (prn > 67)
                    {
                        if (!isgotrefb)
                        {
                            continue;
                        }

                        rsobj.GetPhaseModSdf(0, prn, _ss,
                          _floatss, ref dx, ref dCome, ref dW);

                        cm2 = CalHeightCorrection(1.0, 0, 0.19203948631027648,
                            0.2483493695843067, rsobj.AEle[prn], rsobj.BEle[prn], antHeight);
                        dW -= cm2;


                        dou = new double[] { (dx[0] - dx_refb[0]), (dx[1] - dx_refb[1]), (dx[2] - dx_refb[2]) };
                        cm = (rsobj.CM[prn] - dW) - (rsobj.CM[iref2] - dW_refb);
                    }
                    else
                    {
                        continue;
                    }
                    // Standardised misclosure, e.g. cm = 70 with v = 35 gives 2.0, which feeds the
                    // robust weight below.
                    double PrcscInf = cm / v;//先验信息，v为先验中误差，此处单位为粒子数，单位厘米
                    double gp = Dynamicline.SolveConfig.GrossErrorTolerance;
                    // Weight from Constant.CalPxishu_Yang on the standardised misclosure, with 3.0
                    // and the configured gross-error tolerance. A zero weight rejects the
                    // satellite.
                    P[i, i] = 1 / 1.0
                       * Constant.CalPxishu_Yang(PrcscInf, 3.0, gp); //改正数通过残差算得

                    //将每颗卫星的残差平方和加起来
                    if (P[i, i] == 0.0)
                    {
                        // Rejected satellites contribute no row and no residual sum, and are taken
                        // out of GpsPrnList after this iteration.
                        RemoveSatellitesPrn.Add(prn);
                    }
                    else
                    {
                        sumW1 += cm * cm;
                        sumW12 += cm * P[i, i] * cm;

                        A[i, 0] = dou[0];
                        A[i, 1] = dou[1];
                        A[i, 2] = dou[2];

                        W[i, 0] = cm;

                        j++;
                    }
                }

                // Fewer than four weighted rows leaves at most one redundancy, so the solve is
                // abandoned as failed.
                if (j < 4)
                {
                    isConvegent = false;
                    break;
                }
                // ATP is the unweighted Aᵀ·W, used only for the plain residual RMS, while ATPL is
                // the weighted right-hand side.
                ATPA = A.Transpose() * P * A;
                ATPL = A.Transpose() * P * W;
                ATP = A.Transpose() * W;

                Dx = new Matrix();
                try
                {
                    // Gauss–Jordan inversion can throw, e.g. for a singular matrix. The catch
                    // below turns that into failure.
                    Matrix Q = ATPA.InvertGaussJordan();
                    Dx = Q * ATPL;
                    _floatss.x += Dx[0, 0];
                    _floatss.y += Dx[1, 0];
                    _floatss.z += Dx[2, 0];
                    double sm = Math.Sqrt(Dx[0, 0] * Dx[0, 0] + Dx[1, 0] * Dx[1, 0] + Dx[2, 0] * Dx[2, 0]);

                    // Wᵀ P W − (Aᵀ P W)ᵀ Dx is the weighted residual sum VᵀPV. Dividing by j − 3
                    // redundancy gives the unit-weight error used to scale the cofactor matrix.
                    sumW12 -= (ATPL.Transpose() * Dx)[0, 0];
                    sumW12 = Math.Sqrt(sumW12 / (j - 3)); //计算单位权中误差

                    Cof = Q * sumW12 * sumW12;

                    //卡方中误差更换为残差的RMS
                    sumW1 -= (ATP.Transpose() * Dx)[0, 0];
                    // Same reduction without weights over j rows gives the residual RMS, which
                    // becomes next iteration's prior v and the reported Rms.
                    sumW1 = Math.Sqrt(sumW1 / j);
                    v = sumW1;

                    // Converged when the length of the coordinate correction is below 0.05.
                    if (sm < 0.05)
                    {
                        isConvegent = true;
                        break;
                    }
                }
                catch (System.Exception ex)
                {
                    isConvegent = false;
                    break;
                }

                for (int i = 0; i < RemoveSatellitesPrn.Count; i++)
                {
                    // BinarySearch finds the PRN only if GpsPrnList is in ascending order. A
                    // negative result leaves the list unchanged.
                    int r = GpsPrnList.BinarySearch(RemoveSatellitesPrn[i]);
                    if (r >= 0)
                    {
                        GpsPrnList.RemoveAt(r);
                        NN1--;
                        // P is rebuilt from n at the start of the next iteration, so the reduced
                        // list controls the next system's size.
                        P = P.Submatrix(r, r);
                    }
                }
            }

            // Covers both an early break and ten iterations without convergence.
            if (!isConvegent)
            {
                return false;
            }

            //协方差因子确定后，最后的精度平差，
            Position.GeoPosition fGeo = _floatss.ConvertToGeoPosition();
            Algorithm.Matrix M = PositionTransform.GetXYZToxyHDiffMatrix(fGeo);
            // Propagates the XYZ covariance into local axes. The code takes [0,0] + [1,1] as
            // horizontal variance and [2,2] as vertical variance.
            Matrix VNEU = M * Cof * M.Transpose();
            resEpoch.Gt = ((BaseObsData)rsobj).EpochTime.Clone();
            // Counts only the weighted non-reference satellites of the last iteration, not the
            // reference satellites.
            resEpoch.SatNum = (UInt16)(j);
            // RMS and standard deviations are stored as UInt16 counts of 0.1 mm, like the stop
            // results.
            resEpoch.Rms = (UInt16)(sumW1 * 1000 * 10);
            resEpoch.Std_Hori = (UInt16)(Math.Sqrt(VNEU[0, 0] + VNEU[1, 1]) * 1000 * 10);
            resEpoch.Std_Ver = (UInt16)(Math.Sqrt(VNEU[2, 2]) * 10 * 1000);

            double N, E, U;
            N = 0.0; E = 0.0; U = 0.0;
            Coord.BLHtoxyh(Dynamicline.ProDoc.ProInfo.myDatumPar, Dynamicline.ProDoc.ProInfo.myTempPar,
                fGeo.b, fGeo.l, fGeo.h, ref N, ref E, ref U); //添加高斯的东北高
            resEpoch.b = fGeo.b;
            resEpoch.l = fGeo.l;
            resEpoch.h = fGeo.h;
            resEpoch.N = N;
            resEpoch.E = E;
            resEpoch.U = U;

            // Hands the adjusted position back to the caller, which uses it for stop averaging.
            fixss = _floatss.Clone();

            return true;
        }
        /// <summary>
        /// Returns the height-difference term removed from a satellite's misclosure. Each
        /// receiver's height plus phase-centre offset is projected by the sine of its elevation in
        /// radians, and the two frequencies are combined with weights k1, k2. With k1 = 1, k2 = 0
        /// (as every caller passes), the result reduces to dh1. The denominator k1·λ2 + k2·λ1 must
        /// be non-zero.
        /// </summary>
        private double CalHeightCorrection(double k1, double k2,
            double lambda1, double lambda2, double eleRef, double eleMov, double movHeight)
        {
            //L1和L2的波长 lambda1 lambda2
            double AntH1 = 0.0, AntH2 = 0.0;
            double Off1 = 0.0, Off2 = 0.0;
            //
            ObsFileHeader refobsfileinfo = Dynamicline.RefObsfile.OFileHeader;
            // Vertical offsets are used only when antenna data exists and AntHType is not 4. With
            // a single offset entry, both frequencies get the same value.
            if (refobsfileinfo.ant.isHaveAntaData && refobsfileinfo.AntHType != 4)
            {
                Off1 = refobsfileinfo.ant.B_N[0].biasU;
                if (refobsfileinfo.ant.B_N.Length > 1)
                    Off2 = refobsfileinfo.ant.B_N[1].biasU;
                else
                    Off2 = Off1;
            }
            //参考站天线高 + 天线相位偏差
            AntH1 = refobsfileinfo.trueAntiHeight + Off1;
            AntH2 = refobsfileinfo.trueAntiHeight + Off2;

            //
            double offset1 = 0.0, offset2 = 0.0;
            ObsFileHeader movobsfileinfo = Dynamicline.MovObsfile.OFileHeader;
            if (movobsfileinfo.ant.isHaveAntaData && movobsfileinfo.AntHType != 4)
            {
                offset1 = movobsfileinfo.ant.B_N[0].biasU;
                if (movobsfileinfo.ant.B_N.Length > 1)
                    offset2 = movobsfileinfo.ant.B_N[1].biasU;
                else
                    offset2 = offset1;
            }
            //流动站天线高 + 天线相位偏差
            double MovH1 = movHeight + offset1;
            double MovH2 = movHeight + offset2;
            // Example: mover height 1.5 m at 90° elevation gives 1.5, and reference 1.2 m at 30°
            // gives 0.6, so dh1 = 0.9.
            double dh1 = MovH1 * Math.Sin(eleMov) - AntH1 * Math.Sin(eleRef);
            double dh2 = MovH2 * Math.Sin(eleMov) - AntH2 * Math.Sin(eleRef);
            // With k1 = 1, k2 = 0, r0 = λ1, so bresult = (dh1 / λ1) · λ1 = dh1.
            double r0 = lambda2 * lambda1 / (k1 * lambda2 + k2 * lambda1);
            double bresult = (k1 / lambda1 * dh1 + k2 / lambda2 * dh2) * r0;
            return bresult;
        }
        /// <summary>
        /// 历元时刻是否为采集站停点
        /// </summary>
        /// <param name="gt">历元时刻</param>
        /// <returns>在stoplist中没有对应则
        /// 返回-1；否则返回对应的stoplist中的索引值；注意索引值可能为0</returns>
        public Int32 GetStopIndex(GPSData.GPStime gt)
        {
            // Linear scan over every stop. If intervals overlap, the last matching index wins.
            Int32 rindex = -1;
            for (int i = 0; i < this._stopList.Count; i++)
            {
                // Intervals are half-open: an epoch equal to a stop's start time belongs to it,
                // but one equal to its end time does not.
                if (this._stopList[i].starttime.CompareTo(gt) <= 0)
                {
                    if (this._stopList[i].endtime.CompareTo(gt) > 0)
                    {
                        rindex = i;
                    }
                }
            }
            return rindex;
        }
        #region 信息输出
        /// <summary>
        /// 向主界面输出过程信息
        /// </summary>
        /// <param name="ProcessStr"></param>
        /// <param name="InfoType"></param>
        public void OutPutMessage(string ProcessStr, ProInfoType InfoType)
        {
            // When disabled, no message is sent to the project document.
            if (this.isOutPutMsgOrStep)
            {
                ProcessInfoEventArgs processinfo = new ProcessInfoEventArgs(ProcessStr, InfoType, ProInfoSourceType.Baseline, Dynamicline.LineName);
                //激发日志显示事件
                Dynamicline.ProDoc.PostProinfoMsg(processinfo);
            }
        }//OutPutMessage
        /// <summary>
        /// Sends progress as current step of total to the project document. SolveRTDLine calls it
        /// at each epoch and once more with current equal to total.
        /// </summary>
        public void OutPutSolveStep(int currentStep, int totalSteps, string stepMsg)
        {
            if (this.isOutPutMsgOrStep)
            {
                ProStepEventArgs processstep = new ProStepEventArgs(1, currentStep, totalSteps, stepMsg);
                Dynamicline.ProDoc.PostStepMsg(processstep);
            }
        }//OutPutSolveSteps
        #endregion

    }//动态基线处理类
    /// <summary>
    /// 单双差RINEX观测方程系数结构体
    /// </summary>
    public class SdAmParm : IComparable
    {
        /// <summary>
        /// 卫星PRN
        /// </summary>
        public Int32 Prn;
        /// <summary>
        /// 观测方程系数开始历元索引
        /// </summary>
        public Int32 StartIndex;
        /// <summary>
        /// 观测方程系数结束历元索引
        /// </summary>
        public Int32 EndIndex;
        /// <summary>
        /// 是否为参考星
        /// </summary>
        public bool isRef;

        /// <summary>
        /// 1载波相位模糊度近似值
        /// </summary>
        public double ApxAm1;
        /// <summary>
        /// 电离层折射系数近似值
        /// </summary>
        public double ApxAm2;
        /// <summary>
        /// 1载波相位模糊度近似值的方差
        /// </summary>
        public double ApxStdAm1;
        /// <summary>
        /// 电离层折射系数近似值的方差
        /// </summary>
        public double ApxStdAm2;
        /// <summary>
        /// 所有L3观测值求出来的残差
        /// </summary>
        public double CombinRms;
        /// <summary>
        /// 所有L2观测值求出来的残差
        /// </summary>
        public double L2Rms;
        /// <summary>
        /// 跟模糊度相关的L3有效数量
        /// </summary>
        public Int32 RelatedCombinObsNum;
        /// <summary>
        /// 跟模糊度相关的L1有效数量
        /// </summary>
        public Int32 RelatedL2ObsNum;
        /// <summary>
        /// 跟模糊度相关的L3数量
        /// </summary>
        public Int32 DeletedCombinObsNum;
        /// <summary>
        /// 跟模糊度相关的L1数量
        /// </summary>
        public Int32 DeletedL2ObsNum;

        /*******************************下面关于模糊度的*****************************/
        /// <summary>
        /// 参考星卫星的双差模糊度计算值(L3)
        /// </summary>
        public Double NCombinCalued;
        /// <summary>
        /// 参考星卫星的双差模糊度计算值(L1)
        /// </summary>
        public Double N2Calued;
        /// <summary>
        /// 基准星卫星的双差模糊度的RINEX存储形式(L3)
        /// </summary>
        public Double refSdAmComValue;
        /// <summary>
        /// 基准星卫星的双差模糊度的RINEX存储形式(L1)
        /// </summary>
        public Double refSdAmN2Value;

        /// <summary>
        /// Indices and PRN start at -1 and the two computed ambiguities at NaN, while every other
        /// number starts at 0.
        /// </summary>
        public SdAmParm()
        {
            Prn = -1;
            StartIndex = -1;
            EndIndex = -1;
            isRef = false;
            ApxAm1 = 0;
            ApxAm2 = 0;
            ApxStdAm1 = 0;
            ApxStdAm2 = 0;
            CombinRms = 0;
            L2Rms = 0;
            RelatedCombinObsNum = 0;
            RelatedL2ObsNum = 0;
            DeletedCombinObsNum = 0;
            DeletedL2ObsNum = 0;

            NCombinCalued = Double.NaN;
            N2Calued = Double.NaN;
            refSdAmComValue = 0.0;
            refSdAmN2Value = 0.0;
        }
        /// <summary>
        /// RINEX文件存储方式下，参考星不预计算历元公共观测值模糊度改正情形下有效
        /// 把插值样本中所有卫星的观测值存储状态赋成参考星状态
        /// 需要外部调用SdAmParmRef中的该卫星对象为各个Amp赋值
        /// </summary>
        /// <param name="prn"></param>
        /// <param name="sindex"></param>
        /// <param name="eindex"></param>
        /// <param name="refPrn"></param>
        public SdAmParm(Int32 prn, Int32 sindex, Int32 eindex, Int32 refPrn)
        {
            Prn = -1;
            StartIndex = -1;
            EndIndex = -1;
            isRef = false;
            ApxAm1 = 0;
            ApxAm2 = 0;
            ApxStdAm1 = 0;
            ApxStdAm2 = 0;
            CombinRms = 0;
            L2Rms = 0;
            RelatedCombinObsNum = 0;
            RelatedL2ObsNum = 0;
            DeletedCombinObsNum = 0;
            DeletedL2ObsNum = 0;

            NCombinCalued = Double.NaN;
            N2Calued = Double.NaN;
            refSdAmComValue = 0.0;
            refSdAmN2Value = 0.0;

            this.Prn = prn;
            this.StartIndex = sindex;
            this.EndIndex = eindex;

            // The record is marked as reference only when its PRN equals refPrn.
            if (prn == refPrn) this.isRef = true;
            else this.isRef = false;
        }
        /// <summary>
        /// 确定要比较对象的类型 ；比较结构体变量
        /// 目的主要是为了排序
        /// 先比类型；再比开始和结束历元；最后比PRN号
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public Int32 CompareTo(Object obj)
        {
            // Sort order is reference records first, then StartIndex, then EndIndex, then PRN.
            if (obj is SdAmParm)
            {
                SdAmParm refobj = (SdAmParm)obj;
                //参考星少于常规星
                Int32 result = isRef.CompareTo(refobj.isRef) * (-1);
                if (result == 0)
                {
                    result = this.StartIndex.CompareTo(refobj.StartIndex);
                }
                if (result == 0)
                {
                    result = this.EndIndex.CompareTo(refobj.EndIndex);
                }
                if (result == 0)
                {
                    result = this.Prn.CompareTo(refobj.Prn);
                }
                return result;
            }
            // Any argument that is not an SdAmParm throws, null included.
            throw new ArgumentException("obj is not a SdAmParm");
        }

        /// <summary>
        /// 方便外部调用的函数
        /// </summary>
        /// <returns></returns>
        public SdAmParm Clone()
        {
            // Copies all 18 fields. They are all value types, so the copy shares no state with the
            // original.
            SdAmParm newobj = new SdAmParm();
            newobj.Prn = this.Prn;
            newobj.StartIndex = this.StartIndex;
            newobj.EndIndex = this.EndIndex;
            newobj.isRef = this.isRef;
            newobj.ApxAm1 = this.ApxAm1;
            newobj.ApxAm2 = this.ApxAm2;
            newobj.ApxStdAm1 = this.ApxStdAm1;
            newobj.ApxStdAm2 = this.ApxStdAm2;

            newobj.CombinRms = CombinRms;
            newobj.L2Rms = L2Rms;
            newobj.RelatedCombinObsNum = this.RelatedCombinObsNum;
            newobj.RelatedL2ObsNum = this.RelatedL2ObsNum;
            newobj.DeletedCombinObsNum = this.DeletedCombinObsNum;
            newobj.DeletedL2ObsNum = this.DeletedL2ObsNum;
            newobj.NCombinCalued = this.NCombinCalued;
            newobj.N2Calued = this.N2Calued;
            newobj.refSdAmComValue = this.refSdAmComValue;
            newobj.refSdAmN2Value = this.refSdAmN2Value;
            return newobj;
        }
    }
}
