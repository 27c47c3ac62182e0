/*
 * Groups the baselines measured between the same two stations and checks whether their solved
 * vectors agree. The station pair is stored in sorted order, so the group is the same whichever
 * direction a baseline runs. QualityCheck looks up each named baseline through ProDoc, uses only
 * those solved correctly, and finds the largest component difference between any two of them. It
 * also averages their lengths, derives a limit from the project's quality standard, and sets IsOK
 * and the relative error. Results are kept in public fields and serialized with custom keys.
 */
using PostProcess;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;



namespace PostProcess
{
    [Serializable]
    public class BaselineRepeat : ISerializable, IComparable
    {
        public bool IsSelected = false;
        /// <summary>
        /// 重复基线名称
        /// </summary>
        public string BaselineRepeatName
        {
            get
            {
                // Built from the sorted pair, so it reads "A-B" whether the group was created as
                // (A,B) or (B,A).
                return this.TwoStations[0] + '-' + this.TwoStations[1];
            }
        }

        /// <summary>
        /// 按照字母排序区分重复的两个测站
        /// </summary>
        public string[] TwoStations = new string[2] { "", "" };
        /// <summary>
        /// Names of the baselines in this group. QualityCheck resolves them through ProDoc, and
        /// names that do not resolve to a StaticLine are skipped.
        /// </summary>
        public List<String> RepeateBSNameList = new List<string>();
        public PostProjectDoc ProDoc;

        /// <summary>
        /// 重复基线名称
        /// </summary>
        /// <param name="Astation">测站名称1</param>
        /// <param name="Bstation">测站名称2</param>
        /// <param name="iProDoc">工程文档</param>
        public BaselineRepeat(String Astation, String Bstation, PostProjectDoc iProDoc)
        {
            // string.CompareTo is culture-sensitive. Equal names keep Astation first.
            if (Astation.CompareTo(Bstation) <= 0)
            {
                TwoStations[0] = Astation;
                TwoStations[1] = Bstation;
            }
            else
            {
                TwoStations[0] = Bstation;
                TwoStations[1] = Astation;
            }
            ProDoc = iProDoc;
        }

        /// <summary>
        /// Matches the pair in either order.
        /// </summary>
        public bool IsHaveStations(String Astation, String Bstation)
        {
            if ((TwoStations[0] == Astation && TwoStations[1] == Bstation) || (TwoStations[1] == Astation && TwoStations[0] == Bstation))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 重复基线改正数之差
        /// </summary>
        public double dX = 0;
        public double dY = 0;
        public double dZ = 0;
        public double dLen = 0;

        /// <summary>
        /// 重复基线平均值
        /// </summary>
        public double avgLength;

        /// <summary>
        /// 检核限值
        /// </summary>
        public double Lenglimt;

        /// <summary>
        /// 相对误差
        /// </summary>
        public double relativeError;

        /// <summary>
        /// 是否限差内
        /// </summary>
        public bool IsOK = false;

        /// <summary>
        /// 基线质量检验
        /// </summary>
        public void QualityCheck()
        {
            //检核两两重复基线，去最大值
            double x_Max = Double.MinValue;
            double x_Min = Double.MaxValue;
            double y_Max = Double.MinValue;
            double y_Min = Double.MaxValue;
            double z_Max = Double.MinValue;
            double z_Min = Double.MaxValue;
            double len_Max = Double.MinValue;
            double len_Min = Double.MaxValue;
            int n = 0;
            double totalLength = 0;
            //以下变量用来检验是否对中错误
            String AstationName = "";
            #region  //1  先算出dX dY dZ
            // The loop below removes names as it goes, so it works on a copy and leaves
            // RepeateBSNameList unchanged.
            List<String> listRepeateBSNameList = new List<string>(RepeateBSNameList);
            dLen = 0;
            dX = 0;
            dY = 0;
            dZ = 0;
            for (int i = 0; i < listRepeateBSNameList.Count; i++) //遍历所有重复基线
            {
                // i is forced back to 0, so each pass takes the front name and compares it with
                // all names still left. For [a,b,c] the pairs are ab, ac, then bc, so each
                // unordered pair is compared once. A single name is removed, the list becomes
                // empty, and the loop breaks.
                i = 0;
                String baselinename = listRepeateBSNameList[i];
                listRepeateBSNameList.RemoveAt(i);
                if (listRepeateBSNameList.Count <= 0)
                {
                    break;
                }
                StaticLine reffBS = ProDoc.GetBaseLine(baselinename) as StaticLine;
                if (reffBS != null && reffBS.SolveResultManage.IsHaveSolved && reffBS.SolveResultManage.IsSolveCorrect)
                {
                    StaticSloveBaseResult reffBSSolveResult = reffBS.SolveResultManage.GetLastResult();
                    if (reffBSSolveResult != null)
                    {
                        for (int j = 0; j < listRepeateBSNameList.Count; j++) //遍历所有重复基线
                        {

                            StaticLine movBS = ProDoc.GetBaseLine(listRepeateBSNameList[j]) as StaticLine;
                            if (movBS != null && movBS.SolveResultManage.IsHaveSolved && movBS.SolveResultManage.IsSolveCorrect)
                            {
                                StaticSloveBaseResult movBSSolveResult = movBS.SolveResultManage.GetLastResult();
                                if (movBSSolveResult != null)
                                {
                             
                                        // Differences of absolute components do not depend on
                                        // direction. A→B with DX 100.004 and B→A with DX −100.001
                                        // give 0.003.
                                        double dDX = Math.Abs(reffBSSolveResult.DX) - Math.Abs(movBSSolveResult.DX);
                                        double dDY = Math.Abs(reffBSSolveResult.DY) - Math.Abs(movBSSolveResult.DY);
                                        double dDZ = Math.Abs(reffBSSolveResult.DZ) - Math.Abs(movBSSolveResult.DZ);
                                        double tempDlen = Math.Sqrt(dDX * dDX + dDY * dDY + dDZ * dDZ);
                                        // dLen starts at 0 and is replaced only by a strictly
                                        // larger value. If no pair qualifies, all four fields stay
                                        // 0.
                                        if (tempDlen > dLen)
                                        {
                                            dLen = tempDlen;
                                            dX = dDX;
                                            dY = dDY;
                                            dZ = dDZ;
                                        }
                                        
                                    
                                    
                                }           
                            }
                        }
                    }

                }
            }
            #endregion
       
            #region   //2 检验对中误差
           
            #region  //2.1算出dX dY dZ长度
            for (int i = 0; i < RepeateBSNameList.Count; i++)
            {
                StaticLine line = ProDoc.GetBaseLine(RepeateBSNameList[i]) as StaticLine;
                if (line != null && line.SolveResultManage.IsHaveSolved && line.SolveResultManage.IsSolveCorrect)
                {
                    // The first line's reference station sets the direction. A later line starting
                    // at the other station has its components multiplied by −1, so all vectors
                    // point the same way.
                    int isMultiplyRef1 = 1;
                    if (i == 0)
                    {
                        AstationName = line.RefObsfile.ObsStationName;
                    }
                    else
                    {
                        if (line.RefObsfile.ObsStationName != AstationName)
                        {
                            isMultiplyRef1 = -1;
                        }
                    }

                    StaticSloveBaseResult solveResult = line.SolveResultManage.GetLastResult();
                    if (solveResult != null)
                    {
                        if (isMultiplyRef1 * solveResult.DX < x_Min)
                            x_Min = isMultiplyRef1 * solveResult.DX;
                        if (isMultiplyRef1 * solveResult.DY < y_Min)
                            y_Min = isMultiplyRef1 * solveResult.DY;
                        if (isMultiplyRef1 * solveResult.DZ < z_Min)
                            z_Min = isMultiplyRef1 * solveResult.DZ;

                        if (isMultiplyRef1 * solveResult.DX > x_Max)
                            x_Max = isMultiplyRef1 * solveResult.DX;
                        if (isMultiplyRef1 * solveResult.DY > y_Max)
                            y_Max = isMultiplyRef1 * solveResult.DY;
                        if (isMultiplyRef1 * solveResult.DZ > z_Max)
                            z_Max = isMultiplyRef1 * solveResult.DZ;


                        // Length is direction-free, so it uses the raw components without the sign
                        // factor.
                        double tempLenth = Math.Sqrt(solveResult.DX * solveResult.DX + solveResult.DY * solveResult.DY + solveResult.DZ * solveResult.DZ);
                        if (tempLenth < len_Min)
                            len_Min = tempLenth;
                        if (tempLenth > len_Max)
                            len_Max = tempLenth;
                        totalLength += tempLenth;//计算总和
                        n++;//计算个数
                    }
                }
                #endregion
            }
            #endregion

            //至少有两条重复基线，否则不计算
            if (n < 2)
            {
                dX = 0;
                dY = 0;
                dZ = 0;
                dLen = 0;
                avgLength = 0;
                Lenglimt = 0;
                relativeError = 0;
                IsOK = false;
                return;
            }
            avgLength = totalLength / n;
            // Expressed per million of the average length: a 0.003 difference over an average of
            // 1000 gives 3.
            relativeError = dLen / avgLength * 1000000;

            #region  //3 计算检核限值
            // The limit is 2√2·sqrt(a² + (b·d·10⁻⁶)²). For a = 0.005, b = 1 and d = 1000 this
            // gives sqrt(0.000026) ≈ 0.0051, and times 2.828 that is about 0.0144. Standards not
            // listed below leave the limit at 0, so IsOK ends up false.
            double bslRMSD = 0;//rMd
            double bslRepRMSD = 0;
            if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaGlobalSurveyStandard1992)
            {
                bslRMSD = Math.Sqrt(Math.Pow(ProDoc.ProInfo.MaxPosStd, 2) + Math.Pow(avgLength * ProDoc.ProInfo.MaxRelativeStd * 0.000001, 2));
                bslRepRMSD = 2 * Math.Sqrt(2) * bslRMSD;
            }

            else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaGlobalSurveyStandard2001)
            {
                bslRMSD = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA , 2) + Math.Pow(avgLength * ProDoc.ProInfo.m_dBaselineB * 0.000001, 2));
                bslRepRMSD = 2 * Math.Sqrt(2) * bslRMSD;
            }
            else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaGlobalSurveyStandard2009 ||
                     ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.HLJ)
            {
                 
                bslRMSD = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_GPSA, 2) + Math.Pow(avgLength * ProDoc.ProInfo.m_GPSB * 0.000001, 2));
                bslRepRMSD = 2 * Math.Sqrt(2) * bslRMSD;
            }
            else if (ProDoc.ProInfo.QcStandard >= ProjectInfo.QcStandardum.Hebei2006 && ProDoc.ProInfo.QcStandard <= ProjectInfo.QcStandardum.SH2009HYWanGaoChoukong)
            {
                bslRMSD = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(avgLength * ProDoc.ProInfo.m_dBaselineB * 0.000001, 2));
                bslRepRMSD = 2 * Math.Sqrt(2) * bslRMSD;
            }
            else if (ProDoc.ProInfo.QcStandard ==
                     ProjectInfo.QcStandardum.SpecificationsforPortandWaterwayEngineeringSurvey2012
                     || ProDoc.ProInfo.QcStandard ==
                     ProjectInfo.QcStandardum.TechnicalStandardForUrbanSurveyingUsingSatellitePositioningSystem2019
                     || ProDoc.ProInfo.QcStandard ==
                     ProjectInfo.QcStandardum.CodeForRailwayEngineeringSurvey2018)
            {
                bslRMSD = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(avgLength * ProDoc.ProInfo.m_dBaselineB * 0.000001, 2));
                bslRepRMSD = 2 * Math.Sqrt(2) * bslRMSD;
            }
          

            #endregion
            Lenglimt = bslRepRMSD;
            // The test is strict, so a difference exactly equal to the limit fails.
            if (Math.Abs(dLen) < Lenglimt)
            {
                IsOK = true;
            }
            else
            {
                IsOK = false;
            }
        }

        /// <summary>
        /// std
        /// </summary>
        public double std;
        #region ISerializable 成员


        /// <summary>
        /// Orders groups by their sorted-pair name. A non-BaselineRepeat argument throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is BaselineRepeat)
            {
                return BaselineRepeatName.CompareTo((obj as BaselineRepeat).BaselineRepeatName);
            }
            else
            {
                throw new ArgumentOutOfRangeException("obj is not BaselineRepeat!");
            }
        }

        /// <summary>
        /// avgLength and ProDoc are not among the stored values. After loading, avgLength reads 0
        /// until QualityCheck runs again, and ProDoc must be assigned before that.
        /// </summary>
        public BaselineRepeat(SerializationInfo info, StreamingContext context)
        {
            IsSelected = info.GetBoolean("IsSelected");
            TwoStations = (String[])info.GetValue("TwoStations", typeof(String[]));
            RepeateBSNameList = (List<String>)info.GetValue("RepeateBSNameList", typeof(List<String>));

            dX = info.GetDouble("dX");
            dY = info.GetDouble("dY");
            dZ = info.GetDouble("dZ");
            dLen = info.GetDouble("dLen");
            Lenglimt = info.GetDouble("Lenglimt");
            relativeError = info.GetDouble("relativeError");
            IsOK = info.GetBoolean("IsOK");
            std = info.GetDouble("std");


        }

        /// <summary>
        /// The keys here must match those read in the serialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("IsSelected", IsSelected);
            info.AddValue("TwoStations", TwoStations);
            info.AddValue("RepeateBSNameList", RepeateBSNameList);

            info.AddValue("dX", dX);
            info.AddValue("dY", dY);
            info.AddValue("dZ", dZ);
            info.AddValue("dLen", dLen);
            info.AddValue("Lenglimt", Lenglimt);
            info.AddValue("relativeError", relativeError);
            info.AddValue("IsOK",IsOK);
            info.AddValue("std", std);

        }
        #endregion
    }
}
