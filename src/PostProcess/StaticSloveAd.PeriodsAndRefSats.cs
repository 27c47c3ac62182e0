/*
 * Splits the single-differenced epochs of a static baseline into solve periods, picks per-period
 * reference satellites for three PRN ranges, and computes a two-frequency antenna height
 * correction. SplitSolvePeriod runs first: it rebuilds each epoch's prnForSolve from the mode's
 * above-cut-angle list, prunes it against the track lists and the excluded PRNs, and fills
 * m_StaPeriodList with contiguous, non-overlapping index ranges. SelectRefSateAndPreProcess then
 * reads both, tallies each satellite's epoch count and mean elevation per period, stores RefSate,
 * RefSateGlo and RefSateCmp, and prunes prnForSolve again in place. AntennaHeightCorrection stands
 * apart and reads only the two observation file headers and its own arguments.
 */
using System;
using System.Collections.Generic;
using GPSData;

namespace PostProcess
{
    public partial class StaticSloveAd
    {
        /// <summary>
        /// Rebuilds m_StaPeriodList and every epoch's prnForSolve from scratch, so a second call
        /// discards earlier periods and earlier pruning. sdObsDatas must hold at least one epoch,
        /// because element 0 is read before the loop. Returns false when no period qualifies.
        /// </summary>
        public bool SplitSolvePeriod()
        {

            int i = 0; 
            int j = 0;
            m_StaPeriodList = new List<StaticSolvePeriod>();
            GPStime startTime = sdObsDatas[0].EpochTime.Clone();
            // epochCount holds the epochs since startIndex before the current one; the current
            // epoch is added as the +1 when a period closes.
            int epochCount = 0; //解算历元数
            int startIndex = 0; //起始历元编号
            //这段代码与计算途中可用星不同，需要搜寻基站和动站同时都可用的星
            for (i = 0; i < sdObsDatas.Count; i++)//检查每个历元
            {
               
                // The solve mode picks which above-cut-angle list seeds the epoch, and any mode
                // other than L1 or L2 uses the list for both frequencies. Copying into a new list
                // lets the pruning below leave the source lists as they are.
                if(usedsolvemode == StaticSloveMode.L1)
                {
                    sdObsDatas[i].prnForSolve = new List<int>(sdObsDatas[i].prnForL1AboveCutAngle);
                }
                else if(usedsolvemode == StaticSloveMode.L2)
                {
                    sdObsDatas[i].prnForSolve = new List<int>(sdObsDatas[i].prnForL2AboveCutAngle);
                }
                else
                {
                    sdObsDatas[i].prnForSolve = new List<int>(sdObsDatas[i].prnForL1L2AboveCutAngle);
                }

                // Walking backward keeps RemoveAt from shifting entries not yet visited. A PRN
                // stays only if none of the three track lists (the line's own, the reference
                // file's and the moving file's) returns 0 from isPrnDeleted at this epoch time;
                // continue ends the checks at the first 0.
                for (j = sdObsDatas[i].prnForSolve.Count - 1; j >= 0; j--)//基站与动站的公用星问题
                {
                    int prn = sdObsDatas[i].prnForSolve[j];
                    if (Staticline.SatetrackList.isPrnDeleted(prn , sdObsDatas[i].EpochTime) == 0)
                    {
                        sdObsDatas[i].prnForSolve.RemoveAt(j);//如果出现观测文件中不含有卫星的情况则舍弃该颗卫星
                        continue;
                    }
                    if (Staticline.RefObsfile.SatetrackList.isPrnDeleted(prn, sdObsDatas[i].EpochTime) == 0)
                    {
                        sdObsDatas[i].prnForSolve.RemoveAt(j);//如果出现观测文件中不含有卫星的情况则舍弃该颗卫星
                        continue;
                    }
                    if (Staticline.MovObsfile.SatetrackList.isPrnDeleted(prn, sdObsDatas[i].EpochTime) == 0)
                    {
                        sdObsDatas[i].prnForSolve.RemoveAt(j);//如果出现观测文件中不含有卫星的情况则舍弃该颗卫星
                        continue;
                    }
                }

                for (j = sdObsDatas[i].prnForSolve.Count - 1; j >= 0; j--)
                {
                    int prn = sdObsDatas[i].prnForSolve[j];
                    // Excluded satellites are dropped after the track checks, so they never reach
                    // the per-period tally in SelectRefSateAndPreProcess.
                    if (bad_prn_List.Contains(prn))
                    {
                        sdObsDatas[i].prnForSolve.RemoveAt(j);//舍弃设置中排除的卫星

                    }
                  
                }

                //当前时间-起始时间 不小于设定时长 且历元数不小于最小解算历元数
                //满足条件说明基线需要进行解算,将上一组解算历元添加到解算时段列表中去

                if (sdObsDatas[i].EpochTime - startTime >= Staticline.SolveConfig.PeriodTime && epochCount + 1 >= Staticline.SolveConfig.MinSloveEpoch)
                {
                    // A period closes at epoch i, inclusive, once the time since startTime reaches
                    // PeriodTime and the epoch total including i reaches MinSloveEpoch. Example:
                    // with MinSloveEpoch 20 and 119 epochs counted, an epoch that passes the time
                    // test closes a period of EpochNum 120 spanning startIndex..i. If the time
                    // test passes before 20 epochs, the period keeps growing until both tests
                    // hold.
                    StaticSolvePeriod period = new StaticSolvePeriod();
                    period.StartTime = startTime.Clone(); //浅拷贝和深拷贝的区分
                    period.StartIndex = startIndex;
                    period.EndTime = sdObsDatas[i].EpochTime.Clone();
                    period.EndIndex = i;
                    period.EpochNum = epochCount + 1;
                    m_StaPeriodList.Add(period);

                    //初始化并进入下一轮循环
                    if (i != sdObsDatas.Count - 1)
                    {
                        // The next period starts at the following epoch. The continue skips the
                        // increment below, so the new count starts at 0. On the last epoch there
                        // is no next one, and the 0 count leaves no tail period.
                        startTime = sdObsDatas[i + 1].EpochTime.Clone();
                        startIndex = i + 1;
                    }
                    epochCount = 0;
                    continue;

                }
                epochCount += 1;
            }//end_for(i)

            //分割中断点最后的那部分
            //最后一个时间段长度大于最小解算历元数的5倍时进行处理
            double minLastEpochs = Staticline.SolveConfig.MinSloveEpoch;
            // Once at least one period exists, the leftover epochs need five times MinSloveEpoch
            // to form a period of their own; otherwise the plain minimum applies. Example:
            // MinSloveEpoch 20 with one period closed needs 100 leftover epochs. With 99 left,
            // those epochs belong to no period and SelectRefSateAndPreProcess never prunes their
            // prnForSolve.
            if (m_StaPeriodList.Count > 0)
                minLastEpochs = Staticline.SolveConfig.MinSloveEpoch * 5 ;
            if (epochCount >= minLastEpochs)
            {
                StaticSolvePeriod period = new StaticSolvePeriod();
                period.StartTime = startTime.Clone(); //浅拷贝和深拷贝的区分
                period.StartIndex = startIndex;
                period.EndTime = sdObsDatas[sdObsDatas.Count - 1].EpochTime.Clone();
                period.EndIndex = sdObsDatas.Count - 1;
                period.EpochNum = epochCount;
                m_StaPeriodList.Add(period);
            }

            //如果段数为0，则表明没有
            if (m_StaPeriodList.Count < 1)
            {
                return false;
            }
            return true;
        }


        #region 卫星的联测问题
        /// <summary>
        /// 为每组解算选择共同参考卫星
        /// </summary>
        /// <returns>如果基站和流动站有共同非零卫星返回true，如果无返回false</returns>
        public bool SelectRefSateAndPreProcess()
        {
            // Must run after SplitSolvePeriod, since it reads m_StaPeriodList and the prnForSolve
            // lists built there and prunes those lists in place. The periods do not overlap, so
            // each epoch is pruned for at most one period.
            int i= 0; int j= 0; int k = 0; int d = 0;
        
                
            for (d = 0; d < m_StaPeriodList.Count; d++)
            {

                //用于统计每颗卫星在本段历元中出现的次数
                List<int> gpsPrns = new List<int>();
                // For each system, three parallel lists hold the PRN, the number of epochs it
                // appears in and the sum of its per-epoch mean of the AEle and BEle elevations.
                // Dividing that sum by the count later gives its mean elevation over the period.
                List<int> gpsCount = new List<int>();
                List<double> gpsEleAvg = new List<double>();

                List<int> gloPrns = new List<int>();
                List<int> gloCount = new List<int>();
                List<double> gloEleAvg = new List<double>();

                List<int> cmpPrns = new List<int>();
                List<int> cmpCount = new List<int>();
                List<double> cmpEleAvg = new List<double>();

                for (i = m_StaPeriodList[d].StartIndex; i <= m_StaPeriodList[d].EndIndex; i++)
                {
                    for (j = 0; j < sdObsDatas[i].prnForSolve.Count; j++)
                    {
                        int prn = sdObsDatas[i].prnForSolve[j];//临时卫星变量
                        // PRNs are split into three systems by value: below 35, 36 to 66, and
                        // above 67. PRN 35 and 67 match no branch and are not tallied.
                        if (prn < 35)
                        {
                            int nIndex = gpsPrns.IndexOf(prn);
                            if (nIndex == -1)
                            {
                                gpsPrns.Add(prn);
                                //添加卫星号
                                gpsCount.Add(1);//计数
                                gpsEleAvg.Add((sdObsDatas[i].AEle[prn] + sdObsDatas[i].BEle[prn]) / 2d);
                                //添加平均高度角
                            }
                            else
                            {
                                gpsCount[nIndex] += 1;//计数
                                gpsEleAvg[nIndex] += (sdObsDatas[i].AEle[prn] + sdObsDatas[i].BEle[prn]) / 2d;
                            }
                        }
                        else if (prn > 35 && prn < 67)
                        {
                            int nIndex = gloPrns.IndexOf(prn);
                            if (nIndex == -1)
                            {
                                gloPrns.Add(prn);
                                gloCount.Add(1);
                                gloEleAvg.Add((sdObsDatas[i].AEle[prn] + sdObsDatas[i].BEle[prn]) / 2d);
                            }
                            else
                            {
                                gloCount[nIndex] += 1;

                                gloEleAvg[nIndex] += (sdObsDatas[i].AEle[prn] + sdObsDatas[i].BEle[prn]) / 2d;

                            }
                        }
                        else if (prn > 67)
                        {
                            int nIndex = cmpPrns.IndexOf(prn);
                            if (nIndex == -1)
                            {
                                cmpPrns.Add(prn);
                                cmpCount.Add(1);
                                cmpEleAvg.Add((sdObsDatas[i].AEle[prn] + sdObsDatas[i].BEle[prn]) / 2d);
                            }
                            else
                            {
                                cmpCount[nIndex] += 1;
                                cmpEleAvg[nIndex] += (sdObsDatas[i].AEle[prn] + sdObsDatas[i].BEle[prn]) / 2d;

                            }
                        }

                    }
                }//对每段历元选择参考星

                List<int> gpsRemove = new List<int>();
                int gpsRef = -1;
                //先删除不足要求历元数的卫星；再从剩余卫星中寻找历元数最多的卫星
                //如果有历元数相同的卫星，则寻找平均高度角最大的相同历元数的卫星
                int gpsMaxNum = Staticline.SolveConfig.MinSloveEpoch;
                double gpsMaxEleAvg = 0;
                // Satellites seen in fewer than MinSloveEpoch epochs are queued for removal. The
                // reference is the satellite with the most epochs, and a higher mean elevation
                // breaks ties. Starting gpsMaxNum at MinSloveEpoch and gpsMaxEleAvg at 0 means a
                // candidate needs at least MinSloveEpoch epochs and, at exactly that count, a
                // positive mean elevation. On an equal count and mean, the earlier PRN is kept.
                // Example: counts 120, 120 and 15 with means 0.7, 0.9 and 0.8 pick the second and
                // queue the third. If nothing qualifies, the reference stays -1.
                for (i = 0; i < gpsPrns.Count; i++)//对每颗卫星循环
                {
                    if(gpsCount[i] < Staticline.SolveConfig.MinSloveEpoch)
                        gpsRemove.Add(gpsPrns[i]);
                    //如果卫星历元数不满足最低历元数的设置，则删除
                    if (gpsCount[i] > gpsMaxNum)//如果卫星历元数大于该时段的最大历元数
                    {
                        gpsRef = gpsPrns[i];
                        gpsMaxNum = gpsCount[i];
                        gpsMaxEleAvg = gpsEleAvg[i] / gpsCount[i];
                    }
                    else if (gpsCount[i] == gpsMaxNum)//如果卫星历元数与该时间段的最大历元数相同
                    {
                        if (gpsEleAvg[i] / gpsCount[i] > gpsMaxEleAvg)//如果该颗卫星的平均高度角大于
                        {
                            gpsRef = gpsPrns[i];
                            gpsMaxEleAvg = gpsEleAvg[i] / gpsCount[i];
                        }

                    }


                }
                // A configured RefSate other than -1 is used only if it was tallied in this range
                // and is not queued for removal; otherwise the automatic pick is stored.
                if (Staticline.SolveConfig.RefSate == -1)
                    m_StaPeriodList[d].RefSate = gpsRef;
                else if(gpsPrns.Contains(Staticline.SolveConfig.RefSate) && !gpsRemove.Contains(Staticline.SolveConfig.RefSate))
                    m_StaPeriodList[d].RefSate = Staticline.SolveConfig.RefSate;
                else
                    m_StaPeriodList[d].RefSate = gpsRef;

                ////删除不是参考星且不满足基站和流动站都有共同可视卫星的个数的卫星
                ////注意，这样的做法可能会减少共同卫星的个数，可以将该顶帽子摘掉
                for (i = m_StaPeriodList[d].StartIndex; i <= m_StaPeriodList[d].EndIndex; i++)
                {
                    // An epoch that lacks this system's reference loses every PRN of the system
                    // (below 35 here). When the reference is -1, no epoch holding only real PRNs
                    // contains it, so the system is emptied across the whole period.
                    if (!sdObsDatas[i].prnForSolve.Contains(m_StaPeriodList[d].RefSate))
                    {
                        for (k = sdObsDatas[i].prnForSolve.Count - 1; k >= 0; k--)
                        {
                            if (sdObsDatas[i].prnForSolve[k] < 35)
                            {
                                sdObsDatas[i].prnForSolve.RemoveAt(k);
                            }
                        }
                    }

                    // The queued low-count satellites are then dropped from every epoch of the
                    // period, including the epochs that kept the reference.
                    for (k = 0; k < gpsRemove.Count; k++)
                    {
                        int nIndex = gpsRemove[k];
                        if (sdObsDatas[i].prnForSolve.Contains(nIndex))
                        {
                            sdObsDatas[i].prnForSolve.Remove(nIndex);
                        }
                    }
                }

                //对于Glonass系统也依此选取共同参考卫星
                gpsRemove = new List<int>();
                // The same selection and pruning are repeated for PRNs 36 to 66, reusing the
                // GPS-named variables. RefSateGlo has no configured override and takes the
                // automatic pick.
                gpsRef = -1;
                gpsMaxNum = Staticline.SolveConfig.MinSloveEpoch;
                gpsMaxEleAvg = 0;
                for (i = 0; i < gloPrns.Count; i++)//对每颗卫星循环
                {
                    if (gloCount[i] < Staticline.SolveConfig.MinSloveEpoch)
                        gpsRemove.Add(gloPrns[i]);
                    //如果卫星历元数不满足最低历元数的设置，则删除
                    if (gloCount[i] > gpsMaxNum)//如果卫星历元数大于该时段的最大历元数
                    {
                        gpsRef = gloPrns[i];
                        gpsMaxNum = gloCount[i];
                        gpsMaxEleAvg = gloEleAvg[i] / gloCount[i];
                       
                    }
                    else if (gloCount[i] == gpsMaxNum)//如果卫星历元数与该时间段的最大历元数相同
                    {
                        if (gloEleAvg[i] / gloCount[i] > gpsMaxEleAvg)//如果该颗卫星的平均高度角大于
                        {
                            gpsRef = gloPrns[i];
                            gpsMaxEleAvg = gloEleAvg[i] / gloCount[i];
                        }

                    }


                }
                m_StaPeriodList[d].RefSateGlo = gpsRef;
                for (i = m_StaPeriodList[d].StartIndex; i <= m_StaPeriodList[d].EndIndex; i++)
                {
                    if (!sdObsDatas[i].prnForSolve.Contains(m_StaPeriodList[d].RefSateGlo))
                    {
                        for (k = sdObsDatas[i].prnForSolve.Count - 1; k >= 0; k--)
                        {
                            if (sdObsDatas[i].prnForSolve[k] > 35 && sdObsDatas[i].prnForSolve[k] < 67)
                            {
                                sdObsDatas[i].prnForSolve.RemoveAt(k);
                            }
                        }
                    }

                    for (k = 0; k < gpsRemove.Count; k++)
                    {
                        int nIndex = gpsRemove[k];
                        if (sdObsDatas[i].prnForSolve.Contains(nIndex))
                        {
                            sdObsDatas[i].prnForSolve.Remove(nIndex);
                        }
                    }
                }


                //对于Compass卫星系统，也依此选取共同参考卫星
                gpsRemove = new List<int>();
                // Again the same for PRNs above 67, with the result stored in RefSateCmp and no
                // configured override.
                gpsRef = -1;
                gpsMaxNum = Staticline.SolveConfig.MinSloveEpoch;
                gpsMaxEleAvg = 0;
                for (i = 0; i < cmpPrns.Count; i++)//对每颗卫星循环
                {
                    if (cmpCount[i] < Staticline.SolveConfig.MinSloveEpoch)
                        gpsRemove.Add(cmpPrns[i]);
                    //如果卫星历元数不满足最低历元数的设置，则删除
                    if (cmpCount[i] > gpsMaxNum)//如果卫星历元数大于该时段的最大历元数
                    {
                        gpsRef = cmpPrns[i];
                        gpsMaxNum = cmpCount[i];
                        gpsMaxEleAvg = cmpEleAvg[i] / cmpCount[i];
                    }
                    else if (cmpCount[i] == gpsMaxNum)//如果卫星历元数与该时间段的最大历元数相同
                    {
                        if (cmpEleAvg[i] / cmpCount[i] > gpsMaxEleAvg)//如果该颗卫星的平均高度角大于
                        {
                            gpsRef = cmpPrns[i];
                            gpsMaxEleAvg = cmpEleAvg[i] / cmpCount[i];
                        }

                    }


                }
                m_StaPeriodList[d].RefSateCmp = gpsRef;
                for (i = m_StaPeriodList[d].StartIndex; i <= m_StaPeriodList[d].EndIndex; i++)
                {
                    if (!sdObsDatas[i].prnForSolve.Contains(m_StaPeriodList[d].RefSateCmp))
                    {
                        for (k = sdObsDatas[i].prnForSolve.Count - 1; k >= 0; k--)
                        {
                            if (sdObsDatas[i].prnForSolve[k] > 67)
                            {
                                sdObsDatas[i].prnForSolve.RemoveAt(k);
                            }
                        }
                    }

                    for (k = 0; k < gpsRemove.Count; k++)
                    {
                        int nIndex = gpsRemove[k];
                        if (sdObsDatas[i].prnForSolve.Contains(nIndex))
                        {
                            sdObsDatas[i].prnForSolve.Remove(nIndex);
                        }
                    }
                }

            }

            bool Sucess = false; 
            // Succeeds if any period has at least one of its three references set. A period with
            // all three at -1 stays in the list, and an empty period list gives false.
            for (i = 0; i < m_StaPeriodList.Count; ++i)
            {
                if (m_StaPeriodList[i].RefSate == -1 && m_StaPeriodList[i].RefSateGlo == -1 && m_StaPeriodList[i].RefSateCmp == -1)
                {
                                     
                }
                else
                {
                    Sucess = true;
                    break;
                }
            }

            return Sucess;

        }
        #endregion

        /// <summary>
        /// Returns a weighted mean of two height differences, one per frequency. After cancelling,
        /// it equals (f1·d2·h1 + f2·d1·h2)/(f1·d2 + f2·d1), where each h is the moving minus the
        /// reference antenna height, each scaled by the sine of its station's elevation. Example:
        /// f1=f2=d1=d2=1 gives (h1+h2)/2, and f2=0 gives h1. The elevations go to Math.Sin, so they
        /// are in radians. A zero denominator yields Infinity or NaN, because all operands are
        /// double, rather than an exception.
        /// </summary>
        private double AntennaHeightCorrection(double factor1, double factor2, double divisor1, double divisor2, double refElevation, double movElevation)
        {
            double refHeight1 = 0;
            double movHeight1 = 0;
            double refHeight2 = 0;
            double movHeight2 = 0;
            double refBias1 = 0;
            double refBias2 = 0;
            ObsFileHeader refHeader = Staticline.RefObsfile.OFileHeader;

            // Offsets from B_N are added only when the header carries antenna data and AntHType is
            // not 4. B_N[0] gives the first frequency's biasU and B_N[1] the second; a
            // single-entry array reuses the first for both. Otherwise both offsets stay 0 and the
            // height is trueAntiHeight alone.
            if (refHeader.ant.isHaveAntaData && refHeader.AntHType != 4)
            {
                refBias1 = refHeader.ant.B_N[0].biasU;
                if (refHeader.ant.B_N.Length > 1)
                {
                    refBias2 = refHeader.ant.B_N[1].biasU;
                }
                else { refBias2 = refBias1; }
            }

            refHeight1 = refHeader.trueAntiHeight + refBias1;//基站天线计算高
            refHeight2 = refHeader.trueAntiHeight + refBias2;

            double movBias1 = 0;
            double movBias2 = 0;
            ObsFileHeader movHeader = Staticline.MovObsfile.OFileHeader;

            // The moving station's header follows the same rule as the reference station's above.
            if (movHeader.ant.isHaveAntaData && movHeader.AntHType != 4)
            {
                movBias1 = movHeader.ant.B_N[0].biasU;
                if (movHeader.ant.B_N.Length > 1)
                {
                    movBias2 = movHeader.ant.B_N[1].biasU;
                }
                else { movBias2 = movBias1; }
            }

            movHeight1 = movHeader.trueAntiHeight + movBias1;//动站天线计算高
            movHeight2 = movHeader.trueAntiHeight + movBias2;//动站天线计算高

            // Example: a moving height of 1.5 and a reference height of 1.2, with both elevations
            // at π/6 (sine 0.5), give 0.75 − 0.6 = 0.15.
            double heightDiff1 = movHeight1 * System.Math.Sin(movElevation) - refHeight1 * System.Math.Sin(refElevation);
            double heightDiff2 = movHeight2 * System.Math.Sin(movElevation) - refHeight2 * System.Math.Sin(refElevation);
            double scale = (divisor1 * divisor2) / (factor1 * divisor2 + factor2 * divisor1);
            double correction = (factor1 / divisor1 * heightDiff1 + factor2 / divisor2 * heightDiff2) * scale;
            return correction;
        }
    }
}
