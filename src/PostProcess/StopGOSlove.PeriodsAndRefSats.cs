/*
 * Prepares the single-difference epochs in sdObsList for a static baseline solution and supplies a
 * height-based weighted combination. SplitSolvePeriod must run first: it fills each epoch's
 * prnForSolve from the mode's above-cutoff list, strips deleted and excluded satellites, and cuts
 * the epoch list into consecutive index ranges stored in StaticSolvePeriodList.
 * SelectRefSateAndPreProcess then walks those ranges. For each period and PRN range it picks one
 * reference satellite and prunes the same prnForSolve lists in place, so the two methods share and
 * mutate per-epoch state. GetZpd and GetZpdInit combine antenna heights from the reference and
 * moving observation file headers with two sine terms into one weighted value; they differ only in
 * where the moving height comes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
namespace PostProcess
{
    /// <summary>
    /// 非实时静态后处理差分计算类，针对单基线
    /// </summary>
    public partial class StopGOSlove
    {
        /// <summary>
        /// 静态解基线处理
        /// </summary>
        /// <returns></returns>
        public bool SplitSolvePeriod()
        {
            // Produces StaticSolvePeriodList as consecutive, non-overlapping index ranges over
            // sdObsList. sdObsList must not be empty, because element 0 is read before the loop.
            int n = 0;
            int k=0;
            StaticSolvePeriodList = new List<StaticSolvePeriod>();
            // TempGpsTime, leastEpochTime and numTemp describe the open period: its start time,
            // its start index and how many epochs it holds so far.
            GPSData.GPStime TempGpsTime = sdObsList[0].EpochTime.Clone();
            int numTemp = 0;
            int leastEpochTime = 0;

            // Satellite filtering runs for every epoch, including epochs that end up in no period.
            for (n = 0; n < sdObsList.Count; n++)
            {
                // prnForSolve is rebuilt as a new copy of the mode's above-cutoff list, so the
                // removals below leave the source lists untouched and any earlier contents of
                // prnForSolve are discarded.
                if (mode == StaticSloveMode.L1)
                {
                    sdObsList[n].prnForSolve = new List<int>(sdObsList[n].prnForL1AboveCutAngle);
                }
                else if (mode == StaticSloveMode.L2)
                {
                    sdObsList[n].prnForSolve = new List<int>(sdObsList[n].prnForL2AboveCutAngle);
                }
                else
                {
                    sdObsList[n].prnForSolve = new List<int>(sdObsList[n].prnForL1L2AboveCutAngle);
                }

                //删除流动站或参考站或动态基线中 电离层参数估计出问题的卫星
                // isPrnDeleted answers 0 for a satellite deleted at this epoch (RTKProcess.cs), so a
                // satellite deleted on the line, in the reference file or in the moving file is
                // dropped; one that is kept (1) or has no track (-1) stays.
                for (k = sdObsList[n].prnForSolve.Count - 1; k >= 0; k--)
                {
                    // Walking k downward means RemoveAt only shifts elements already checked, so
                    // no PRN is skipped.
                    int Prn = sdObsList[n].prnForSolve[k];
                    if (Dynamicline.SatetrackList.isPrnDeleted(Prn, sdObsList[n].EpochTime) == 0)
                    {
                        sdObsList[n].prnForSolve.RemoveAt(k);
                        continue;
                    }
                    if (Dynamicline.RefObsfile.SatetrackList.isPrnDeleted(Prn, sdObsList[n].EpochTime) == 0)
                    {
                        sdObsList[n].prnForSolve.RemoveAt(k);
                        continue;
                    }
                    if (Dynamicline.MovObsfile.SatetrackList.isPrnDeleted(Prn, sdObsList[n].EpochTime) == 0)
                    {
                        sdObsList[n].prnForSolve.RemoveAt(k);
                        continue;
                    }
                }

                //剔除不能用于定位的卫星
                for (k = sdObsList[n].prnForSolve.Count - 1; k >= 0; k--)
                {
                    // Any PRN present in iGpsList is dropped at every epoch, after the deletion
                    // checks.
                    int prn = sdObsList[n].prnForSolve[k];
                    if (iGpsList.Contains(prn))
                    {
                        sdObsList[n].prnForSolve.RemoveAt(k);
                        continue;
                    }
                }

                // A period closes at epoch n once the time since its start reaches PeriodTime and
                // it would hold at least MinSloveEpoch epochs counting n. Example with epochs 1
                // apart, PeriodTime 3 and MinSloveEpoch 2: indices 0, 1 and 2 only raise numTemp
                // to 3; at index 3 the difference is 3, so period 0..3 with EpochNum 4 is stored
                // and the next one opens at index 4.
                if (sdObsList[n].EpochTime - TempGpsTime >= Dynamicline.SolveConfig.PeriodTime && numTemp + 1 >= Dynamicline.SolveConfig.MinSloveEpoch)
                {
                    StaticSolvePeriod Period = new StaticSolvePeriod();
                    Period.StartTime = TempGpsTime.Clone();
                    Period.StartIndex = leastEpochTime;
                    Period.EndTime = sdObsList[n].EpochTime.Clone();
                    Period.EndIndex = n;
                    Period.EpochNum = numTemp + 1;
                    StaticSolvePeriodList.Add(Period);
                    // The next period starts at the following epoch; numTemp goes back to 0
                    // because that epoch is counted when the loop reaches it.
                    if (n != sdObsList.Count - 1)
                    {
                        TempGpsTime = sdObsList[n + 1].EpochTime.Clone();
                        leastEpochTime = n + 1;
                        numTemp = 0;
                    }
                    else
                    {
                        numTemp = 1;
                    }
                }
                else
                {
                    numTemp++;
                }
            }
            // Epochs after the last closed period form a period only if numTemp reaches MinEpoch.
            // Once any period exists, the bar is five times higher; for example, MinSloveEpoch 10
            // needs 50 leftover epochs, and a shorter tail belongs to no period.
            double MinEpoch = Dynamicline.SolveConfig.MinSloveEpoch;//单时间段解情况下可用历元最小个数
            if (StaticSolvePeriodList.Count>0)//解分时段情况下可用历元最小个数
            {
                MinEpoch = Dynamicline.SolveConfig.MinSloveEpoch * 5;
            }
            if (numTemp >= MinEpoch)
            {
                StaticSolvePeriod Period = new StaticSolvePeriod();
                Period.StartTime = TempGpsTime.Clone();
                Period.StartIndex = leastEpochTime;
                Period.EndTime = sdObsList[sdObsList.Count - 1].EpochTime.Clone();
                Period.EndIndex = sdObsList.Count - 1;
                Period.EpochNum = numTemp;
                StaticSolvePeriodList.Add(Period);


            }
            // True when at least one period was produced; later steps work only on
            // StaticSolvePeriodList.
            return StaticSolvePeriodList.Count >= 1 ? true : false;
        }
        /// <summary>
        /// 针对每个时段选择一个基准卫星,动态数据预处理
        /// </summary>
        /// <returns></returns>
        public bool SelectRefSateAndPreProcess()
        {
            // Reads StaticSolvePeriodList and each epoch's prnForSolve, so it must follow
            // SplitSolvePeriod. It handles three PRN ranges separately: below 35, between 35 and
            // 67, and above 67. PRNs 35 and 67 fall into none of them and are neither counted nor
            // pruned.
            int n, i, k;
            for (i = 0; i < StaticSolvePeriodList.Count; i++)
            {
                // For each range, parallel lists hold the PRN, the number of epochs in the period
                // where it is usable, and the sum of its per-epoch mean of AEle and BEle. Dividing
                // the sum by the count gives its average elevation over the period.
                List<int> Gpsprn = new List<int>();
                List<int> Gpsnum = new List<int>();
                List<double> Gpsweight = new List<double>();
                List<int> Gloprn = new List<int>();
                List<int> Glonum = new List<int>();
                List<double> Gloweight = new List<double>();
                List<int> Bdprn = new List<int>();
                List<int> Bdnum = new List<int>();
                List<double> Bdweight = new List<double>();
                //根据当前历元每颗卫星的仰角主要选择进入计算的卫星中出现频率最多,
                //且平均仰角最大的卫星作为当前历元的直接作为基准星
                for (n = StaticSolvePeriodList[i].StartIndex; n <= StaticSolvePeriodList[i].EndIndex; n++)
                {
                    for (k = 0; k < sdObsList[n].prnForSolve.Count; k++)
                    {
                        int prn = sdObsList[n].prnForSolve[k];
                        if (prn< 35 )
                        {
                            int pos1 = Gpsprn.IndexOf(prn);
                            if (pos1 == -1)
                            {
                                Gpsprn.Add(prn);//保存所有卫星prn号
                                Gpsnum.Add(1);//保存卫星对应的出现历元个数
                                Gpsweight.Add((sdObsList[n].AEle[prn] + sdObsList[n].BEle[prn])/2);//保存平均仰角
                            }
                            else
                            {
                                Gpsnum[pos1]++;
                                Gpsweight[pos1] += (sdObsList[n].AEle[prn] + sdObsList[n].BEle[prn])/2;
                            }
                        }
                        else if (prn>35 && prn<67)
                        {
                            int pos1 = Gloprn.IndexOf(prn);
                            if (pos1 == -1)
                            {
                                Gloprn.Add(prn);//保存所有卫星prn号
                                Glonum.Add(1);//保存卫星对应的出现历元个数
                                Gloweight.Add((sdObsList[n].AEle[prn] + sdObsList[n].BEle[prn]) / 2);//保存平均仰角
                            }
                            else
                            {
                                Glonum[pos1]++;
                                Gloweight[pos1] += (sdObsList[n].AEle[prn] + sdObsList[n].BEle[prn]) / 2;
                            }
                        }
                        else if (prn>67)
                        {
                            int pos1 = Bdprn.IndexOf(prn);
                            if (pos1 == -1)
                            {
                                Bdprn.Add(prn);//保存所有卫星prn号
                                Bdnum.Add(1);//保存卫星对应的出现历元个数
                                Bdweight.Add((sdObsList[n].AEle[prn] + sdObsList[n].BEle[prn]) / 2);//保存平均仰角
                            }
                            else
                            {
                                Bdnum[pos1]++;
                                Bdweight[pos1] += (sdObsList[n].AEle[prn] + sdObsList[n].BEle[prn]) / 2;
                            }
                        }
                    }
                }
                // tempSat collects PRNs seen in fewer than MinSloveEpoch epochs. The reference is
                // the PRN with the most epochs, with ties broken by higher average elevation and
                // the first one found kept on a full tie. Because maxNum starts at MinSloveEpoch,
                // a PRN needs at least that many epochs, and a positive average when it has
                // exactly that many; otherwise index stays -1. Example with MinSloveEpoch 10: A
                // has 40 epochs and average 30, B has 40 and average 50, C has 8, so B becomes the
                // reference and C goes to tempSat.
                List<int> tempSat = new List<int>();
                int index = -1, maxNum = Dynamicline.SolveConfig.MinSloveEpoch;
                double maxWeight = 0;
                for (n = 0; n < Gpsprn.Count; n++)
                {
                    if (Gpsnum[n] < Dynamicline.SolveConfig.MinSloveEpoch)//当前历元个数小于解算要求最小个数
                    {
                        tempSat.Add(Gpsprn[n]);//保存卫星prn
                    }
                    if (Gpsnum[n] > maxNum)
                    {
                        index = Gpsprn[n];
                        maxNum = Gpsnum[n];
                        maxWeight = Gpsweight[n] / Gpsnum[n];
                    }
                    else if (Gpsnum[n] == maxNum)
                    {
                        if (Gpsweight[n] / Gpsnum[n] > maxWeight)
                        {
                            index = Gpsprn[n];
                            maxWeight = Gpsweight[n] / Gpsnum[n];
                        }
                    }
                }
                StaticSolvePeriodList[i].RefSate = index;
                // In each epoch of the period that lacks the reference, every PRN below 35 is
                // removed. When index is -1, no epoch contains it, so this range is cleared from
                // the whole period. The PRNs in tempSat are then removed from every epoch of the
                // period.
                for (n = StaticSolvePeriodList[i].StartIndex; n <= StaticSolvePeriodList[i].EndIndex; n++)
                {
                    if (!sdObsList[n].prnForSolve.Contains(StaticSolvePeriodList[i].RefSate))
                    {
                        for (k = sdObsList[n].prnForSolve.Count - 1; k >= 0; k--)
                        {
                            if (sdObsList[n].prnForSolve[k] < 35)
                            {
                                sdObsList[n].prnForSolve.RemoveAt(k);
                            }
                        }
                    }
                    for (k = 0; k < tempSat.Count; k++)
                    {
                        int sat = tempSat[k];
                        if (sdObsList[n].prnForSolve.Contains(sat))
                        {
                            sdObsList[n].prnForSolve.Remove(sat);
                        }
                    }
                }


                // The same selection and pruning is repeated for PRNs between 35 and 67, with the
                // result stored in RefSateGlo.
                tempSat = new List<int>();
                index = -1; maxNum = Dynamicline.SolveConfig.MinSloveEpoch;
                maxWeight = 0;
                for (n = 0; n < Gloprn.Count; n++)
                {
                    if (Glonum[n] < Dynamicline.SolveConfig.MinSloveEpoch)//当前历元个数小于解算要求最小个数
                    {
                        tempSat.Add(Gloprn[n]);//保存卫星prn
                    }
                    if (Glonum[n] > maxNum)
                    {
                        index = Gloprn[n];
                        maxNum = Glonum[n];
                        maxWeight = Gloweight[n] / Glonum[n];
                    }
                    else if (Glonum[n] == maxNum)
                    {
                        if (Gloweight[n] / Glonum[n] > maxWeight)
                        {
                            index = Gloprn[n];
                            maxWeight = Gloweight[n] / Glonum[n];
                        }
                    }
                }
                StaticSolvePeriodList[i].RefSateGlo = index;
                for (n = StaticSolvePeriodList[i].StartIndex; n <= StaticSolvePeriodList[i].EndIndex; n++)
                {
                    if (!sdObsList[n].prnForSolve.Contains(StaticSolvePeriodList[i].RefSateGlo))
                    {
                        for (k = sdObsList[n].prnForSolve.Count - 1; k >= 0; k--)
                        {
                            if (sdObsList[n].prnForSolve[k] > 35 && sdObsList[n].prnForSolve[k] < 67)
                            {
                                sdObsList[n].prnForSolve.RemoveAt(k);
                            }
                        }
                    }
                    for (k = 0; k < tempSat.Count; k++)
                    {
                        int sat = tempSat[k];
                        if (sdObsList[n].prnForSolve.Contains(sat))
                        {
                            sdObsList[n].prnForSolve.Remove(sat);
                        }
                    }
                }


                // The same again for PRNs above 67, with the result stored in RefSateCmp.
                tempSat = new List<int>();
                index = -1; maxNum = Dynamicline.SolveConfig.MinSloveEpoch;
                maxWeight = 0;
                for (n = 0; n < Bdprn.Count; n++)
                {
                    if (Bdnum[n] < Dynamicline.SolveConfig.MinSloveEpoch)//当前历元个数小于解算要求最小个数
                    {
                        tempSat.Add(Bdprn[n]);//保存卫星prn
                    }
                    if (Bdnum[n] > maxNum)
                    {
                        index = Bdprn[n];
                        maxNum = Bdnum[n];
                        maxWeight = Bdweight[n] / Bdnum[n];
                    }
                    else if (Bdnum[n] == maxNum)
                    {
                        if (Bdweight[n] / Bdnum[n] > maxWeight)
                        {
                            index = Bdprn[n];
                            maxWeight = Bdweight[n] / Bdnum[n];
                        }
                    }
                }
                StaticSolvePeriodList[i].RefSateCmp = index;
                for (n = StaticSolvePeriodList[i].StartIndex; n <= StaticSolvePeriodList[i].EndIndex; n++)
                {
                    if (!sdObsList[n].prnForSolve.Contains(StaticSolvePeriodList[i].RefSateCmp))
                    {
                        for (k = sdObsList[n].prnForSolve.Count - 1; k >= 0; k--)
                        {
                            if (sdObsList[n].prnForSolve[k] > 67)
                            {
                                sdObsList[n].prnForSolve.RemoveAt(k);
                            }
                        }
                    }
                    for (k = 0; k < tempSat.Count; k++)
                    {
                        int sat = tempSat[k];
                        if (sdObsList[n].prnForSolve.Contains(sat))
                        {
                            sdObsList[n].prnForSolve.Remove(sat);
                        }
                    }
                }
            }
            // Succeeds if any period got a reference in at least one range. Periods where all
            // three are -1 stay in the list, but their epochs keep no PRN from the three ranges.
            bool find = false;
            for (i = 0; i < StaticSolvePeriodList.Count; i++)
            {
                if (StaticSolvePeriodList[i].RefSate != -1 || StaticSolvePeriodList[i].RefSateGlo != -1 || StaticSolvePeriodList[i].RefSateCmp != -1)
                {
                    find = true;
                    break;
                    
                }
            } 
            return find;
        }



        /// <summary>
        /// 电离层天顶延迟的计算方法，详见级联卡尔曼滤波论文
        /// </summary>
        /// <returns></returns>
        private double GetZpd(double a,double b,double c,double e,double f,double h)
        {
            // Reference heights hca and hcm are trueAntiHeight plus the upward bias of the first
            // and second B_N entries. The second reuses the first when B_N has one entry, and both
            // biases stay 0 without antenna data or with height type HDZero.
            double hca= 0, hcm=0, hda=0, hdm=0, Ruhca=0, Ruhcm=0;
            GPSData.ObsFileHeader roof = Dynamicline.RefObsfile.OFileHeader;
            if (roof.ant.isHaveAntaData && roof.AntHType != GPSData.AntennaHType.HDZero)
            {
                Ruhca = roof.ant.B_N[0].biasU;
                if (roof.ant.B_N.Length > 1)
                {
                    Ruhcm = roof.ant.B_N[1].biasU;
                }
                else
                {
                    Ruhcm = Ruhca;
                }
            }
            hca = roof.trueAntiHeight + Ruhca;
            hcm = roof.trueAntiHeight + Ruhcm;

            // Moving heights hda and hdm follow the same rule, using the moving file's header.
            double uhda = 0, uhdm = 0;
            GPSData.ObsFileHeader mob = Dynamicline.MovObsfile.OFileHeader;
            if (mob.ant.isHaveAntaData && mob.AntHType != GPSData.AntennaHType.HDZero)
            {
                uhda = mob.ant.B_N[0].biasU;
                if (mob.ant.B_N.Length > 1)
                {
                    uhdm = mob.ant.B_N[1].biasU;
                }
                else
                {
                    uhdm = uhda;
                }
            }
            hda = mob.trueAntiHeight + uhda;
            hdm = mob.trueAntiHeight + uhdm;

            // Each difference is the moving height times sin(h) minus the reference height times
            // sin(f); f and h go straight into Math.Sin, so they must be in radians.
            double zpdLola = hda * Math.Sin(h) - hca * Math.Sin(f);
            double zpdLolm = hdm * Math.Sin(h) - hcm * Math.Sin(f);
            // Multiplied out, zpd = (a*e*zpdLola + b*c*zpdLolm) / (a*e + b*c), a weighted mean of
            // the two differences with weights a*e and b*c. Example: a=2, b=1, c=1, e=1 with
            // differences 3 and 6 gives (6+6)/3 = 4. c, e and a*e+b*c must be nonzero; with
            // doubles a zero yields infinity or NaN rather than an exception.
            double coefficent = (c * e) / (a * e + b * c);
            double zpd = (((a / c) * zpdLola) + ((b / e) * zpdLolm)) * coefficent;
            return zpd;
        }


        /// <summary>
        /// 电离层天顶延迟的计算方法，详见級联卡尔曼滤波论文
        /// </summary>
        /// <returns></returns>
        private double GetZpdInit(double a, double b, double c, double e, double f, double h, double I)
        {
            double hca = 0, hcm = 0, hda = 0, hdm = 0, Ruhca = 0, Ruhcm = 0;
            GPSData.ObsFileHeader roof = Dynamicline.RefObsfile.OFileHeader;
            if (roof.ant.isHaveAntaData && roof.AntHType != GPSData.AntennaHType.HDZero)
            {
                Ruhca = roof.ant.B_N[0].biasU;
                if (roof.ant.B_N.Length > 1)
                {
                    Ruhcm = roof.ant.B_N[1].biasU;
                }
                else
                {
                    Ruhcm = Ruhca;
                }
            }
            hca = roof.trueAntiHeight + Ruhca;
            hcm = roof.trueAntiHeight + Ruhcm;

            double uhda = 0, uhdm = 0;
            GPSData.ObsFileHeader mob = Dynamicline.MovObsfile.OFileHeader;
            if (mob.ant.isHaveAntaData && mob.AntHType != GPSData.AntennaHType.HDZero)
            {
                uhda = mob.ant.B_N[0].biasU;
                if (mob.ant.B_N.Length > 1)
                {
                    uhdm = mob.ant.B_N[1].biasU;
                }
                else
                {
                    uhdm = uhda;
                }
            }
            hda = I + uhda;
            hdm = I + uhdm;

            // The combination and its nonzero requirements on c, e and a*e+b*c are the same as in
            // GetZpd.
            double zpdLola = hda * Math.Sin(h) - hca * Math.Sin(f);
            double zpdLolm = hdm * Math.Sin(h) - hcm * Math.Sin(f);
            double coefficent = (c * e) / (a * e + b * c);
            double zpd = ((a / c * zpdLola) + (b / e * zpdLolm)) * coefficent;
            return zpd;
        }
    }
}
