/*
 * Tests the closure of loops of solved baselines. For each SingleCel in a Loop, it sums the signed
 * DX, DY and DZ of each baseline's latest correct solution into a misclosure vector and takes that
 * vector's length. It then compares these values with tolerances derived from the project's
 * quality-control standard. Loop holds the station names, the cels, the type code that picks the
 * tolerance formulas, and a PostProjectDoc that supplies both the baseline records and the ProInfo
 * coefficients. QualityCheck drives the whole pass, writes every result onto the cels, and uses
 * ComponentChenck for the shared pass/fail step in some of its branches. ProDoc must be assigned
 * before QualityCheck runs, because serialization keeps only type, stations and cels.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace PostProcess
{
    [Serializable]
    public class Loop : ISerializable
    {
        /// <summary>
        /// Source of the baselines (BaselineList, GetBaseLine) and of ProInfo, whose QcStandard and
        /// coefficients QualityCheck reads. It is not among the serialized values, so a
        /// deserialized Loop has null here until it is assigned again.
        /// </summary>
        public PostProjectDoc ProDoc;

        /// <summary>
        /// //0基线闭合环，1网平差闭合环
        /// </summary>
        public int type;
        /// <summary>
        /// 三角形环名，用三个测站依次连接的方式表示环名
        /// </summary>
        public string LoopName
        {
            get
            {
                // Joins the stations in list order with hyphens, so [A, B, C] gives A-B-C. A
                // single station gives just its name, and an empty list gives an empty string.
                string LoopName = "";
                for (int i = 0; i < this.ThreeStations.Count; i++)
                {
                    LoopName += this.ThreeStations[i];
                    // The hyphen goes only between entries, never after the last one.
                    if (i != this.ThreeStations.Count - 1)
                    {
                        LoopName += "-";
                    }
                }
                return LoopName;
            }
        }
        /// <summary>
        /// 三角形环的三个站
        /// </summary>
        public List<string> ThreeStations = new List<string>();
        /// <summary>
        /// 三角形环里的CEL
        /// </summary>
        public List<SingleCel> CelList = new List<SingleCel>();

        /// <summary>
        /// Leaves ProDoc null and type 0. QualityCheck dereferences ProDoc, so it must be set
        /// before that call.
        /// </summary>
        public Loop()
        {
        }
        /// <summary>
        /// type decides which limit formulas QualityCheck uses: 0 takes the type-0 branches, and
        /// any other value takes the else branches.
        /// </summary>
        public Loop(int type, PostProjectDoc proDoc)
        {
            this.type = type;
            ProDoc = proDoc;
        }
        /// <summary>
        /// Compares each misclosure component with the shared WxyzLimit and Ws with WsLimit, then
        /// writes one flag per item. IsOK is true only when all four items pass. The tests use
        /// strict greater-than, so a value exactly equal to its limit passes. Both limits must
        /// already be stored on the cel before the call, because this method only reads them.
        /// </summary>
        public void ComponentChenck(ref SingleCel cel)
        {
            //检查坐标质检项
            //WZ1基
            if (Math.Abs(cel.Wx) > cel.WxyzLimit)
            {
                cel.IsWx = false;
            }
            else
            {
                cel.IsWx = true;
            }
            //WZ2基
            if (Math.Abs(cel.Wy) > cel.WxyzLimit)
            {
                cel.IsWy = false;
            }
            else
            {
                cel.IsWy = true;
            }
            //WZ3基
            if (Math.Abs(cel.Wz) > cel.WxyzLimit)
            {
                cel.IsWz = false;
            }
            else
            {
                cel.IsWz = true;
            }
            //Ws
            if (Math.Abs(cel.Ws) > cel.WsLimit)
            {
                cel.IsWs = false;
            }
            else
            {
                cel.IsWs = true;
            }
            if (Math.Abs(cel.Wx) > cel.WxyzLimit
                || Math.Abs(cel.Wy) > cel.WxyzLimit
                || Math.Abs(cel.Wz) > cel.WxyzLimit
                || Math.Abs(cel.Ws) > cel.WsLimit)
            {
                cel.IsOK = false;
            }
            else
            {
                cel.IsOK = true;
            }
        }
        /// <summary>
        /// Walks every cel in CelList. For each one it finds the latest correct solutions of the
        /// cel's baselines, forms the misclosures Wx, Wy, Wz and their length Ws, derives limits
        /// from ProDoc.ProInfo.QcStandard and type, and sets the pass flags. QcLevel is read only
        /// under the 2019 urban satellite positioning standard in the second branch. All output
        /// goes onto the cels; nothing is returned.
        /// </summary>
        public void QualityCheck(int QcLevel)
        {
            for (int i = 0; i < this.CelList.Count; i++)
            {
                SingleCel cEL = this.CelList[i];
                // A cel takes the first branch when any nFlag entry is 0, and the scan stops at
                // the first zero. Otherwise every entry is nonzero, and the second branch uses
                // those entries as signs.
                bool IsInSolve = false;
                //判断闭合环是否在网平差中
                for (int j = 0; j < cEL.nFlag.Length; j++)
                {
                    if (cEL.nFlag[j] == 0)
                    {
                        IsInSolve = true;
                        break;
                    }
                }
                //在网平差中使用原始极差闭合环计算方法，不在网平差中使用预处理极差闭合环计算方法
                if (IsInSolve)
                {
                    // The arrays have exactly three slots, one per triangle side, and slot i pairs
                    // with ThreeBSNames[i]. This branch therefore works with exactly three
                    // baseline names.
                    StaticLine[] baselines = new StaticLine[3];
                    StaticSloveBaseResult[] results = new StaticSloveBaseResult[3];
                    //先找到三条基线
                    for (int softeBsIndex = 0; softeBsIndex < cEL.ThreeBSNames.Count; softeBsIndex++)
                    {
                        // Linear search of the project list by LineName, where the first match
                        // wins. A name with no match, or a baseline that is not a StaticLine,
                        // leaves its slot null.
                        for (int proBsIndex = 0; proBsIndex < this.ProDoc.BaselineList.Count; proBsIndex++)
                        {
                            if (cEL.ThreeBSNames[softeBsIndex] == this.ProDoc.BaselineList[proBsIndex].LineName)
                            {
                                baselines[softeBsIndex] = this.ProDoc.BaselineList[proBsIndex] as StaticLine;
                                break;
                            }
                        }
                    }
                    //找到最佳解
                    int SuccessedCount = 0;
                    // A slot counts only if its baseline exists, has been solved, is flagged
                    // correct, and GetLastResult returns a non-null result. That last result is
                    // the one used in the sums.
                    for (int bls = 0; bls < baselines.Length; bls++)
                    {
                        StaticLine staticLine = baselines[bls];
                        if (staticLine != null)
                        {
                            if (staticLine.SolveResultManage.IsHaveSolved && staticLine.SolveResultManage.IsSolveCorrect)
                            {
                                StaticSloveBaseResult staticSloveBaseResult = staticLine.SolveResultManage.GetLastResult();
                                if (staticSloveBaseResult != null)
                                {
                                    results[bls] = staticSloveBaseResult;
                                    SuccessedCount++;
                                }
                            }
                        }
                    }
                    // If any side lacks a usable solution, the misclosures and WxyzLimit are
                    // zeroed, the cel fails, and the loop moves to the next cel. WsLimit and the
                    // per-item flags keep whatever they held before.
                    if (SuccessedCount != baselines.Length)
                    {
                        //有基线未解出
                        cEL.Wx = 0;
                        cEL.Wy = 0;
                        cEL.Wz = 0;
                        cEL.Ws = 0;
                        cEL.WxyzLimit = 0;
                        cEL.IsOK = false;
                        continue;
                    }
                    // Side 0 is taken as given (+1), and sides 1 and 2 each get a sign from how
                    // they share a station with side 0. Sharing the same role (both reference or
                    // both moving) gives -1, and sharing across roles gives +1. The first test
                    // that matches wins, and a side that shares no station with side 0 keeps 0 and
                    // drops out of the sums.
                    int[] CorrectFlag = new int[3] { 1, 0, 0 };
                    if (baselines[1].RefObsfile.ObsStationName == baselines[0].RefObsfile.ObsStationName)
                    {
                        CorrectFlag[1] = -1;
                    }
                    else if (baselines[1].RefObsfile.ObsStationName == baselines[0].MovObsfile.ObsStationName)
                    {
                        CorrectFlag[1] = 1;
                    }
                    else if (baselines[1].MovObsfile.ObsStationName == baselines[0].RefObsfile.ObsStationName)
                    {
                        CorrectFlag[1] = 1;
                    }
                    else if (baselines[1].MovObsfile.ObsStationName == baselines[0].MovObsfile.ObsStationName)
                    {
                        CorrectFlag[1] = -1;
                    }
                    // Side 2 is compared only with side 0, never with side 1, under the same four
                    // tests in the same order.
                    if (baselines[2].RefObsfile.ObsStationName == baselines[0].RefObsfile.ObsStationName)
                    {
                        CorrectFlag[2] = -1;
                    }
                    else if (baselines[2].RefObsfile.ObsStationName == baselines[0].MovObsfile.ObsStationName)
                    {
                        CorrectFlag[2] = 1;
                    }
                    else if (baselines[2].MovObsfile.ObsStationName == baselines[0].RefObsfile.ObsStationName)
                    {
                        CorrectFlag[2] = 1;
                    }
                    else if (baselines[2].MovObsfile.ObsStationName == baselines[0].MovObsfile.ObsStationName)
                    {
                        CorrectFlag[2] = -1;
                    }
                    //此时三条基线是按照0，1，2的顺序连接的,0正1正2正才是顺时针
                    //计算三角形闭合环的X,Y,Z闭合差
                    cEL.Wx = results[0].DX * CorrectFlag[0] + results[1].DX * CorrectFlag[1] + results[2].DX * CorrectFlag[2];
                    cEL.Wy = results[0].DY * CorrectFlag[0] + results[1].DY * CorrectFlag[1] + results[2].DY * CorrectFlag[2];
                    cEL.Wz = results[0].DZ * CorrectFlag[0] + results[1].DZ * CorrectFlag[1] + results[2].DZ * CorrectFlag[2];
                    //直线长度W
                    cEL.Ws = Math.Sqrt(cEL.Wx * cEL.Wx + cEL.Wy * cEL.Wy + cEL.Wz * cEL.Wz);
                    //质检项判断
                    double StandError = 0;
                    // Mean of the three side lengths. It drives the proportional part of the
                    // standard error and is kept on the cel as avgLength.
                    double cx = ((results[0].Linelength) + (results[1].Linelength) + (results[2].Linelength)) / 3;
                    cEL.avgLength = cx;
                    //质检标准方面
                    if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.com)
                    {
                        // The standard error is σ = √(a² + (d·b·10⁻⁶)²): a fixed term plus a
                        // parts-per-million term on the mean length d. For example, a = 3, b = 1
                        // and d = 4,000,000 give √(9 + 16) = 5. Each standard takes its own a and
                        // b pair from ProInfo.
                        StandError = Math.Sqrt(Math.Pow(ProDoc.ProInfo.MaxPosStd, 2) + Math.Pow(cx * ProDoc.ProInfo.MaxRelativeStd * 0.000001, 2));
                    }
                    else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaGlobalSurveyStandard2001)
                    {
                        StandError = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(cx * ProDoc.ProInfo.m_dBaselineB * 0.000001, 2));
                    }
                    else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaGlobalSurveyStandard2009
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.SpecificationsforPortandWaterwayEngineeringSurvey2012)//将GPS领域规范一并添加
                    {
                        // The port and waterway standard with type 0 scales σ by 2√2 (about 2.83).
                        // Otherwise, that standard and the 2009 global survey standard share the
                        // plain formula with m_GPSA and m_GPSB.
                        if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.SpecificationsforPortandWaterwayEngineeringSurvey2012&&this.type==0)
                        {
                            StandError = 2 * Math.Sqrt(2) * Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_GPSA, 2) + Math.Pow(cx * ProDoc.ProInfo.m_GPSB * 0.000001, 2));
                        }
                        else
                        {
                            StandError = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_GPSA , 2) + Math.Pow(cx * ProDoc.ProInfo.m_GPSB * 0.000001, 2));
                        }
                        
                    }
                    else if (ProDoc.ProInfo.QcStandard >= ProjectInfo.QcStandardum.ChinaCitySurveyStandard1997Annulled
                        || ProDoc.ProInfo.QcStandard <= ProjectInfo.QcStandardum.TechnicalStandardForUrbanSurveyingUsingSatellitePositioningSystem2019)
                    {
                        // Used by any remaining standard that satisfies this ordinal range test on
                        // the enum, with the m_dBaselineA and m_dBaselineB pair. If no branch sets
                        // σ, it stays 0, and so does every limit derived from it.
                        StandError = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(cx * ProDoc.ProInfo.m_dBaselineB * 0.000001, 2));
                    }
                    if (this.type == 0)
                    {
                        // Type 0 component limit is 0.2·√3·σ. With σ = 5 this gives WxyzLimit ≈
                        // 1.732, and the next line gives WsLimit = 3.0.
                        cEL.WxyzLimit = 0.2 * Math.Sqrt(3) * StandError;
                        // Ws may reach √3 times the component limit here. Only the highway
                        // reconnaissance branch below replaces this factor.
                        cEL.WsLimit = cEL.WxyzLimit * Math.Sqrt(3);
                        //HEX,HDX,H,VEX,VDX,V,ΔSL门限值是否相同
                        if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard2010 
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaRailwayEngineeringSurvey2009
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaEngineeringSurvey2007
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.TechnicalStandardForUrbanSurveyingUsingSatellitePositioningSystem2019)
                        {
                            //分别做断言
                            //WZ1
                            if (Math.Abs(cEL.Wx) > cEL.WxyzLimit)
                            {
                                // The four standards listed above run the same four comparisons
                                // and overall verdict as ComponentChenck, written out inline.
                                cEL.IsWx = false;
                            }
                            else
                            {
                                cEL.IsWx = true;
                            }
                            //WZ2
                            if (Math.Abs(cEL.Wy) > cEL.WxyzLimit)
                            {
                                cEL.IsWy = false;
                            }
                            else
                            {
                                cEL.IsWy = true;
                            }
                            //WZ3
                            if (Math.Abs(cEL.Wz) > cEL.WxyzLimit)
                            {
                                cEL.IsWz = false;
                            }
                            else
                            {
                                cEL.IsWz = true;
                            }
                            //Ws
                            if (Math.Abs(cEL.Ws) > cEL.WsLimit)
                            {
                                cEL.IsWs = false;
                            }
                            else
                            {
                                cEL.IsWs = true;
                            }
                            if (Math.Abs(cEL.Wx) > cEL.WxyzLimit
                                || Math.Abs(cEL.Wy) > cEL.WxyzLimit
                                || Math.Abs(cEL.Wz) > cEL.WxyzLimit
                                || Math.Abs(cEL.Ws) > cEL.WsLimit)
                            {
                                cEL.IsOK = false;
                            }
                            else
                            {
                                cEL.IsOK = true;
                            }
                        }
                        else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaSpecificationforHighwayReconnaissance2007)
                        {
                            // Highway reconnaissance uses 2 instead of √3. A WxyzLimit of 1.732
                            // therefore lets Ws reach 3.464 before the same four tests run.
                            cEL.WsLimit = cEL.WxyzLimit * 2;
                       
                            if (Math.Abs(cEL.Wx) > cEL.WxyzLimit)
                            {
                                cEL.IsWx = false;
                            }
                            else
                            {
                                cEL.IsWx = true;
                            }
                            if (Math.Abs(cEL.Wy) > cEL.WxyzLimit)
                            {
                                cEL.IsWy = false;
                            }
                            else
                            {
                                cEL.IsWy = true;
                            }
                            //WZ3
                            if (Math.Abs(cEL.Wz) > cEL.WxyzLimit)
                            {
                                cEL.IsWz = false;
                            }
                            else
                            {
                                cEL.IsWz = true;
                            }
                            //Ws
                            if (Math.Abs(cEL.Ws) > cEL.WsLimit)
                            {
                                cEL.IsWs = false;
                            }
                            else
                            {
                                cEL.IsWs = true;
                            }
                            if (Math.Abs(cEL.Wx) > cEL.WxyzLimit
                                || Math.Abs(cEL.Wy) > cEL.WxyzLimit
                                || Math.Abs(cEL.Wz) > cEL.WxyzLimit
                                || Math.Abs(cEL.Ws) > cEL.WsLimit)
                            {
                                cEL.IsOK = false;
                            }
                            else
                            {
                                cEL.IsOK = true;
                            }
                        }
                        else 
                        {
                            if (Math.Abs(cEL.Wx) > cEL.WxyzLimit)
                            {
                                cEL.IsWx = false;
                            }
                            else
                            {
                                cEL.IsWx = true;
                            }
                            if (Math.Abs(cEL.Wy) > cEL.WxyzLimit)
                            {
                                cEL.IsWy = false;
                            }
                            else
                            {
                                cEL.IsWy = true;
                            }
                            if (Math.Abs(cEL.Wz) > cEL.WxyzLimit)
                            {
                                cEL.IsWz = false;
                            }
                            else
                            {
                                cEL.IsWz = true;
                            }
                            //Ws
                            if (Math.Abs(cEL.Ws) > cEL.WsLimit)
                            {
                                cEL.IsWs = false;
                            }
                            else
                            {
                                cEL.IsWs = true;
                            }
                            // Under the remaining standards, the overall verdict checks only the
                            // three components. A Ws beyond WsLimit clears IsWs but leaves IsOK
                            // true.
                            if (Math.Abs(cEL.Wx) > cEL.WxyzLimit
                                || Math.Abs(cEL.Wy) > cEL.WxyzLimit
                                || Math.Abs(cEL.Wz) > cEL.WxyzLimit)
                            {
                                cEL.IsOK = false;
                            }
                            else
                            {
                                cEL.IsOK = true;
                            }
                        }
                    }
                    else
                    {
                        //HEX,HDX,H,VEX,VDX,V门限一样
                        //Ws门限值与它们不一样
                        if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard1997Annulled
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard2010
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaEngineeringSurvey2007)
                        {
                            // For non-zero type, these three standards use 2√3·σ. With σ = 5 that
                            // is about 17.32, and Ws may then reach 30.
                            cEL.WxyzLimit = 2 * Math.Sqrt(3) * StandError;
                            
                        }
                        else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaSpecificationforHighwayReconnaissance2007)
                        {
                            // 4*3/3 is integer arithmetic equal to 4, so this limit is exactly 2σ.
                            cEL.WxyzLimit = Math.Sqrt(4*3/3) * StandError;
                        }
                        else
                        {
                            // Every other standard gets 3√3·σ, about 5.196σ.
                            cEL.WxyzLimit = 3 * Math.Sqrt(3) * StandError;
                        }
                     
                        // Throughout this type branch, Ws may reach √3 times the component limit,
                        // and all four items decide IsOK.
                        cEL.WsLimit = cEL.WxyzLimit * Math.Sqrt(3);
                        if (Math.Abs(cEL.Wx) > cEL.WxyzLimit)
                        {
                            cEL.IsWx = false;
                        }
                        else 
                        {
                            cEL.IsWx = true;
                        }
                        if (Math.Abs(cEL.Wy) > cEL.WxyzLimit)
                        {
                            cEL.IsWy = false;
                        }
                        else
                        {
                            cEL.IsWy = true;
                        }
                        if (Math.Abs(cEL.Wz) > cEL.WxyzLimit)
                        {
                            cEL.IsWz = false;
                        }
                        else
                        {
                            cEL.IsWz = true;
                        }
                        //Ws
                        if (Math.Abs(cEL.Ws) > cEL.WsLimit)
                        {
                            cEL.IsWs = false;
                        }
                        else
                        {
                            cEL.IsWs = true;
                        }
                        if (Math.Abs(cEL.Wx) > cEL.WxyzLimit
                            || Math.Abs(cEL.Wy) > cEL.WxyzLimit
                            || Math.Abs(cEL.Wz) > cEL.WxyzLimit
                            || Math.Abs(cEL.Ws) > cEL.WsLimit)
                        {
                            cEL.IsOK = false;
                        }
                        else
                        {
                            cEL.IsOK = true;
                        }
                    }
                }
                else
                {
                    // In this branch, the arrays are sized by however many baseline names the cel
                    // lists, so loops with any side count n are handled.
                    StaticLine[] baselines = new StaticLine[cEL.ThreeBSNames.Count];
                    StaticSloveBaseResult[] results = new StaticSloveBaseResult[cEL.ThreeBSNames.Count];
                    for (int n = 0; n < cEL.ThreeBSNames.Count; n++)
                    {
                        // GetBaseLine resolves the name. The as cast leaves the slot null for a
                        // missing or non-StaticLine baseline, which the count check below then
                        // treats as unsolved.
                        BaseLine l = this.ProDoc.GetBaseLine(cEL.ThreeBSNames[n]);
                        if (l != null)
                        {
                            baselines[n] = l as StaticLine;
                        }
                    }
                    // Uses the same usable-solution rule as the first branch: solved, flagged
                    // correct, and with a non-null last result.
                    int SuccessedCount = 0;
                    for (int bls = 0; bls < baselines.Length; bls++)
                    {
                        StaticLine staticLine = baselines[bls];
                        if (staticLine != null)
                        {
                            if (staticLine.SolveResultManage.IsHaveSolved && staticLine.SolveResultManage.IsSolveCorrect)
                            {
                                StaticSloveBaseResult staticSloveBaseResult = staticLine.SolveResultManage.GetLastResult();
                                if (staticSloveBaseResult != null)
                                {
                                    results[bls] = staticSloveBaseResult;
                                    SuccessedCount++;
                                }
                            }
                        }
                    }
                    //判断闭合环各项是否满足限差
                    if (SuccessedCount != baselines.Length)
                    {
                        //有基线未解出
                        cEL.Wx = 0;
                        cEL.Wy = 0;
                        cEL.Wz = 0;
                        cEL.Ws = 0;
                        cEL.WxyzLimit = 0;
                        cEL.IsOK = false;
                        continue;
                    }
                    // The += sums below need a zero start, since otherwise values from an earlier
                    // QualityCheck run on the same cel would be added in.
                    cEL.Wx = 0;
                    cEL.Wy = 0;
                    cEL.Wz = 0;
                    double Length = 0;
                    int BaselinesCount = results.Length;
                    for (int j = 0; j < BaselinesCount; j++)
                    {
                        // Signs here come from the cel's own nFlag entries, matched by index to
                        // ThreeBSNames, instead of from station matching. None of these entries is
                        // 0 in this branch, and nFlag needs at least n entries.
                        cEL.Wx += results[j].DX * cEL.nFlag[j];
                        cEL.Wy += results[j].DY * cEL.nFlag[j];
                        cEL.Wz += results[j].DZ * cEL.nFlag[j];
                        // Length is the total of all side lengths. σ uses the mean, while the 2019
                        // urban standard scales WsLimit by this total.
                        Length += results[j].Linelength;
                    }
                    //直线长度W
                    cEL.Ws = Math.Sqrt(cEL.Wx * cEL.Wx + cEL.Wy * cEL.Wy + cEL.Wz * cEL.Wz);
                    //质检项判断
                    double StandError = 0;
                    // Mean side length; for example, sides 1000, 2000 and 3000 give 2000. It is
                    // stored on the cel as avgLength.
                    double AvgLength = Length / BaselinesCount;
                    cEL.avgLength = AvgLength;
                    if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.com)
                    {
                        StandError = Math.Sqrt(Math.Pow(ProDoc.ProInfo.MaxPosStd, 2) + Math.Pow(AvgLength * ProDoc.ProInfo.MaxRelativeStd * 0.000001, 2));
                    }
                    else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaGlobalSurveyStandard2001)
                    {
                        StandError = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(AvgLength * ProDoc.ProInfo.m_dBaselineB * 0.000001, 2));
                    }
                    else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaGlobalSurveyStandard2009
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.HLJ)//将GPS领域规范一并添加
                    {
                        // The HLJ standard with type 0 scales σ by 2√2, as the port standard does
                        // in the first branch.
                        if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.HLJ && this.type == 0)
                        {
                            StandError = 2* Math.Sqrt(2) *Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_GPSA, 2) + Math.Pow(AvgLength * ProDoc.ProInfo.m_GPSB * 0.000001, 2));
                        }
                        else
                        {
                            StandError = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_GPSA, 2) + Math.Pow(AvgLength * ProDoc.ProInfo.m_GPSB * 0.000001, 2));
                        }

                    }
                    else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard1997Annulled
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard2010
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaSpecificationforHighwayReconnaissance2007
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaRailwayEngineeringSurvey2009
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaEngineeringSurvey2007
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaWaterandhydropowerEngineeringSurvey2013
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaHydropowerEngineeringSurvey2014
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.SpecificationsforPortandWaterwayEngineeringSurvey2012
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.CodeForRailwayEngineeringSurvey2018
                        || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.TechnicalStandardForUrbanSurveyingUsingSatellitePositioningSystem2019)
                    {
                        // Only the standards named in this list use the m_dBaselineA and
                        // m_dBaselineB pair. A standard outside all four tests leaves σ at 0, so
                        // its σ-based limits are 0.
                        StandError = Math.Sqrt(Math.Pow(ProDoc.ProInfo.m_dBaselineA, 2) + Math.Pow(AvgLength * ProDoc.ProInfo.m_dBaselineB * 0.000001, 2));
                    }

                    if (this.type == 0)
                    {
                        // The type 0 default scales with √n: 0.2·√n·σ, about 1.732 for n = 3 and σ
                        // = 5. The tests that follow overwrite it for particular standards.
                        cEL.WxyzLimit = 0.2 * Math.Sqrt(BaselinesCount) * StandError;
                        if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard1997Annulled || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.CodeForRailwayEngineeringSurvey2018)
                        {
                            // City 1997 and railway 2018 use ten times the default, 2√n·σ.
                            cEL.WxyzLimit = 2 * Math.Sqrt(BaselinesCount) * StandError;
                        }
                        else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaWaterandhydropowerEngineeringSurvey2013
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaHydropowerEngineeringSurvey2014)
                        {
                            // The water and hydropower standards use 1.5·√n·σ; for example, n = 4
                            // and σ = 2 give 6.
                            cEL.WxyzLimit = StandError * Math.Sqrt(BaselinesCount) * 3.0 / 2;
                        }
                        // Default Ws limit of √3 times the component limit. The highway and 2019
                        // urban branches below replace it.
                        cEL.WsLimit = cEL.WxyzLimit * Math.Sqrt(3);
                        //2.HEX,HDX,H,VEX,VDX,V,ΔSL门限值是否相同
                        if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard2010
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaRailwayEngineeringSurvey2009
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaEngineeringSurvey2007
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.SpecificationsforPortandWaterwayEngineeringSurvey2012)
                        {
                            //分别做断言
                            ComponentChenck(ref cEL);
                        }
                        else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaSpecificationforHighwayReconnaissance2007)
                        {
                            // Highway reconnaissance lets Ws reach twice the component limit.
                            cEL.WsLimit = cEL.WxyzLimit * 2;
                            ComponentChenck(ref cEL);
                        }
                        else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.TechnicalStandardForUrbanSurveyingUsingSatellitePositioningSystem2019)
                        {
                            // The 2019 urban standard ignores σ and sets both limits from lengths.
                            // These first values survive only when QcLevel falls outside 0 to 4.
                            cEL.WxyzLimit = 2 * AvgLength;
                            cEL.WsLimit = 3 * Length;
                            int sj = QcLevel;
                            // Each QcLevel applies a parts-per-million factor: on the mean length
                            // for the components and on the total length for Ws. For example,
                            // QcLevel 1 with sides totalling 6000 and a mean of 2000 gives
                            // WxyzLimit 0.006 and WsLimit 0.03. Levels 3 and 4 use identical
                            // factors.
                            switch (sj)
                            {
                                case 0:
                                    cEL.WxyzLimit = 0.000002 * AvgLength;
                                    cEL.WsLimit = 0.000003 * Length;
                                    break;
                                case 1:
                                    cEL.WxyzLimit = 0.000003 * AvgLength;
                                    cEL.WsLimit = 0.000005 * Length;
                                    break;
                                case 2:
                                    cEL.WxyzLimit = 0.000006 * AvgLength;
                                    cEL.WsLimit = 0.00001 * Length;
                                    break;
                                case 3:
                                    cEL.WxyzLimit = 0.000009 * AvgLength;
                                    cEL.WsLimit = 0.000015 * Length;
                                    break;
                                case 4:
                                    cEL.WxyzLimit = 0.000009 * AvgLength;
                                    cEL.WsLimit = 0.000015 * Length;
                                    break;
                            }
                            ComponentChenck(ref cEL);
                        }
                        else
                        {
                            // Any other standard is checked against the type 0 values computed
                            // above.
                            ComponentChenck(ref cEL);
                        }
                    }
                    else
                    {
                        if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard1997Annulled
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaCitySurveyStandard2010
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaEngineeringSurvey2007
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.TechnicalStandardForUrbanSurveyingUsingSatellitePositioningSystem2019
                            || ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.CodeForRailwayEngineeringSurvey2018)//城市测量改铁路
                        {
                            // For non-zero type, these five standards use 2√n·σ, about 17.32 for n
                            // = 3 and σ = 5.
                            cEL.WxyzLimit = 2 * Math.Sqrt(BaselinesCount) * StandError;
                        }
                        else if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.ChinaSpecificationforHighwayReconnaissance2007)
                        {
                            // 4 * BaselinesCount / 3 is integer division taken before the square
                            // root. For a triangle it equals 4, which gives 2σ.
                            cEL.WxyzLimit = Math.Sqrt(4 * BaselinesCount / 3) * StandError;
                        }
                        else
                        {
                            // All other standards use 3√n·σ.
                            cEL.WxyzLimit = 3 * Math.Sqrt(BaselinesCount) * StandError;
                        }

                        if (ProDoc.ProInfo.QcStandard == ProjectInfo.QcStandardum.CodeForRailwayEngineeringSurvey2018)//铁路工程物理GPS符合性分析
                        {
                            // Railway 2018 sets the Ws limit from σ directly as 2√(3n)·σ. For any
                            // n this equals √3 times its 2√n·σ component limit; for example, n = 3
                            // and σ = 5 give 30.
                            cEL.WsLimit = 2 * Math.Sqrt(3*BaselinesCount) * StandError;
                            ComponentChenck(ref cEL);
                        }
                        else//110规范中提到由于检核条件大多数采用矩形闭合差，并未涉及三维极差闭合环差值质检项(2010年和1997年城测规范略有出入），所以在此做统一判断
                        {
                            // Every other standard takes √3 times the component limit, so all four
                            // items decide IsOK through ComponentChenck.
                            cEL.WsLimit = cEL.WxyzLimit * Math.Sqrt(3);
                            ComponentChenck(ref cEL);
                        }
                    }
                }
            }
        }

        #region 序列化

        /// <summary>
        /// Restores type, ThreeStations and CelList under the same keys that GetObjectData writes.
        /// ProDoc is not stored, so it is null after loading. A key absent from the stream makes
        /// GetValue or GetInt32 throw SerializationException.
        /// </summary>
        public Loop(SerializationInfo info, StreamingContext context)
        {
            this.ThreeStations = (List<string>)info.GetValue("ThreeStations", typeof(List<string>));
            this.CelList = (List<SingleCel>)info.GetValue("CelList", typeof(List<SingleCel>));
            this.type = info.GetInt32("type");
        }
        /// <summary>
        /// Writes only the three persisted members. Each key must match the one the deserialization
        /// constructor reads, or previously saved loops cannot be loaded.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("type", this.type);
            info.AddValue("ThreeStations", this.ThreeStations);
            info.AddValue("CelList", this.CelList);
        }

        #endregion
    }
}
