/*
 * Pulls the results of a static baseline solution out of the SBLProcess engine and stores them on
 * a StaticLine as one StaticResultManage object. SaveSol is the entry point: it reads the solution
 * settings, builds a status message and a success flag with GetSolStat, then collects the
 * triple-difference solution, every float solution and every fixed solution. GetSolBaseData
 * supplies the shared baseline figures for each of the three kinds, selected by a solution-type
 * code. Before the results are stored, GetLghHV converts each baseline vector into horizontal,
 * vertical, east and north components using the line's project datum. Most engine queries are
 * paired: one call returns a count, which sizes the arrays that a second call fills.
 */
using System;
using System.Collections.Generic;
using GPSData;
using Algorithm;
using Position;
using QUADATIA.CoordLib;
using System.Windows.Forms;

namespace PostProcess
{
    /// <summary>
    /// Only static members; all state lives inside SBLProcess and in the result objects built here,
    /// so the engine must already hold a finished solution before any of these methods are called.
    /// </summary>
    public class SaveQUADATIABlCoreSol
    {
        /// <summary>
        /// Fills SolBase with the baseline figures of one solution: soltype 0 reads the
        /// triple-difference solution, 1 reads float solution number index, and 2 reads fixed
        /// solution number index. With any other soltype the engine is not called, so SolBase keeps
        /// its fields, its DXYZ and DxyH matrices are filled with zeros, and SolveMode becomes mode
        /// 0.
        /// </summary>
        public static void GetSolBaseData(int soltype, int index, ref StaticSloveBaseResult SolBase)
        {
            // Receives the solve mode as an int from the engine; it is cast to StaticSloveMode
            // only at the end.
            int SlvMode = 0;
            // The engine returns each 3x3 matrix as nine separate ref values, so two flat buffers
            // collect them before they are copied into SolBase's two-dimensional arrays.
            double[] DxyzArray = new double[9];
            double[] DhvArray = new double[9];
            // The triple-difference query takes no index, because the engine keeps only one
            // triple-difference solution.
            if (soltype == 0)  //1
            {
                SBLProcess.GetTripDiffSol(ref SlvMode, ref SolBase.DX, ref SolBase.DY, ref SolBase.DZ,
                                           ref SolBase.Linelength, ref SolBase.Linelength_Hori,
                                           ref SolBase.LineH, ref SolBase.nFree,
                                           ref SolBase.FCB,
                                           ref DxyzArray[0], ref DxyzArray[1], ref DxyzArray[2],
                                           ref DxyzArray[3], ref DxyzArray[4], ref DxyzArray[5],
                                           ref DxyzArray[6], ref DxyzArray[7], ref DxyzArray[8],
                                           ref DhvArray[0], ref DhvArray[1], ref DhvArray[2],
                                           ref DhvArray[3], ref DhvArray[4], ref DhvArray[5],
                                           ref DhvArray[6], ref DhvArray[7], ref DhvArray[8],
                                           ref SolBase.StdPos, ref SolBase.StdLength,
                                           ref SolBase.RalitiveError, ref SolBase.Rms
                                         );
            }
            else if (soltype == 1)
            {
                // Same output layout as the triple-difference call, but this one reads the float
                // solution at position index.
                SBLProcess.GetFloatSolBaseData(index, ref SlvMode, ref SolBase.DX, ref SolBase.DY, ref SolBase.DZ,
                                           ref SolBase.Linelength, ref SolBase.Linelength_Hori,
                                           ref SolBase.LineH, ref SolBase.nFree,
                                           ref SolBase.FCB,
                                           ref DxyzArray[0], ref DxyzArray[1], ref DxyzArray[2],
                                           ref DxyzArray[3], ref DxyzArray[4], ref DxyzArray[5],
                                           ref DxyzArray[6], ref DxyzArray[7], ref DxyzArray[8],
                                           ref DhvArray[0], ref DhvArray[1], ref DhvArray[2],
                                           ref DhvArray[3], ref DhvArray[4], ref DhvArray[5],
                                           ref DhvArray[6], ref DhvArray[7], ref DhvArray[8],
                                           ref SolBase.StdPos, ref SolBase.StdLength,
                                           ref SolBase.RalitiveError, ref SolBase.Rms
                                         );
            }
            else if (soltype == 2)
            {
                // Same output layout again, for the fixed solution at position index.
                SBLProcess.GetFixedSolBaseData(index, ref SlvMode, ref SolBase.DX, ref SolBase.DY, ref SolBase.DZ,
                                           ref SolBase.Linelength, ref SolBase.Linelength_Hori,
                                           ref SolBase.LineH, ref SolBase.nFree,
                                           ref SolBase.FCB,
                                           ref DxyzArray[0], ref DxyzArray[1], ref DxyzArray[2],
                                           ref DxyzArray[3], ref DxyzArray[4], ref DxyzArray[5],
                                           ref DxyzArray[6], ref DxyzArray[7], ref DxyzArray[8],
                                           ref DhvArray[0], ref DhvArray[1], ref DhvArray[2],
                                           ref DhvArray[3], ref DhvArray[4], ref DhvArray[5],
                                           ref DhvArray[6], ref DhvArray[7], ref DhvArray[8],
                                           ref SolBase.StdPos, ref SolBase.StdLength,
                                           ref SolBase.RalitiveError, ref SolBase.Rms
                                         );
            }

            // Copies the buffer row by row: element r*3+c goes to [r, c], so DxyzArray[5] lands in
            // DXYZ[1, 2]. Both DXYZ and DxyH therefore have to be allocated at least 3x3 already.
            SolBase.DXYZ[0, 0] = DxyzArray[0];
            SolBase.DXYZ[0, 1] = DxyzArray[1];
            SolBase.DXYZ[0, 2] = DxyzArray[2];
            SolBase.DXYZ[1, 0] = DxyzArray[3];
            SolBase.DXYZ[1, 1] = DxyzArray[4];
            SolBase.DXYZ[1, 2] = DxyzArray[5];
            SolBase.DXYZ[2, 0] = DxyzArray[6];
            SolBase.DXYZ[2, 1] = DxyzArray[7];
            SolBase.DXYZ[2, 2] = DxyzArray[8];

            // Same row-by-row copy for the second matrix, here from the DhvArray buffer into DxyH.
            SolBase.DxyH[0, 0] = DhvArray[0];
            SolBase.DxyH[0, 1] = DhvArray[1];
            SolBase.DxyH[0, 2] = DhvArray[2];
            SolBase.DxyH[1, 0] = DhvArray[3];
            SolBase.DxyH[1, 1] = DhvArray[4];
            SolBase.DxyH[1, 2] = DhvArray[5];
            SolBase.DxyH[2, 0] = DhvArray[6];
            SolBase.DxyH[2, 1] = DhvArray[7];
            SolBase.DxyH[2, 2] = DhvArray[8];

            // No range check is made here; an engine value outside the enum is kept as a plain
            // unnamed enum value.
            SolBase.SolveMode = (StaticSloveMode)SlvMode;
        }

        /// <summary>
        /// Builds the single triple-difference result by wrapping the shared baseline figures in a
        /// StaticSloveTriResult.
        /// </summary>
        public static StaticSloveTriResult GetTripSol()
        {

            StaticSloveBaseResult SolBase = new StaticSloveBaseResult();
            // The index argument 1 has no effect, because the soltype 0 branch of GetSolBaseData
            // never passes it on.
            GetSolBaseData(0, 1, ref SolBase);

            StaticSloveTriResult SolTri = new StaticSloveTriResult(SolBase);

            return SolTri;
        }

        /// <summary>
        /// Builds float solution number index in three steps: baseline figures from GetSolBaseData,
        /// residual series for each solved satellite, then one ambiguity record per ambiguity plus
        /// their variances.
        /// </summary>
        static StaticSloveFloatResult GetFloatSol(int index)
        {
            int i, j, k;
            // The first call gives a count that sizes the arrays; the second call fills them and
            // returns the number of entries actually written, and that return value bounds the
            // loop below.
            int SatNum = SBLProcess.GetFloatSolSatNum(index);
            int[] SolvedSatLib = new int[SatNum];
            int[] SolvedSatPrnLib = new int[SatNum];
            SatNum = SBLProcess.GetFloatSolSatList(index, SatNum, SolvedSatLib, SolvedSatPrnLib);

            //初始化浮点解基线解
            StaticSloveBaseResult SolBase = new StaticSloveBaseResult();
            GetSolBaseData(1, index, ref SolBase);
            StaticSloveFloatResult SolFloat = new StaticSloveFloatResult(SolBase);

            //添加观测残差
            for (i = 0; i < SatNum; i++)
            {
                int SatGlobalID = 0;
                // The engine codes constellations as bit values 1, 2, 4 and 8, and this chain
                // turns them into the indexes 0 to 3 that Constant.GetSatNo expects. Any other
                // code falls through with index 0.
                if (SolvedSatLib[i] == 1)   //G 星座 1
                {
                    SatGlobalID = 0;
                }
                else if (SolvedSatLib[i] == 2) //R 星座 2
                {
                    SatGlobalID = 1;
                }
                else if (SolvedSatLib[i] == 4) //C 星座 4
                {
                    SatGlobalID = 2;
                }
                else if (SolvedSatLib[i] == 8) //E 星座 8
                {
                    SatGlobalID = 3;
                }
                // Combines constellation index and in-constellation PRN into the single satellite
                // number that the residual list uses as its key.
                int Prn = Constant.GetSatNo(SatGlobalID, SolvedSatPrnLib[i]);

                // Each satellite has two residual series, selected by j equal to 0 or 1; the same
                // j is passed to the engine and to AddResidual, so the two series stay apart.
                for (j = 0; j < 2; j++)
                {
                    int ResNum = SBLProcess.GetFloatSolResListSize(index, SolvedSatLib[i], SolvedSatPrnLib[i], j);
                    int[] ResTow = new int[ResNum];
                    double[] ResSecond = new double[ResNum];
                    int[] ResidualList = new int[ResNum];

                    // As with the satellite list, the count returned here can be smaller than the
                    // array length, and only that many entries are read.
                    ResNum = SBLProcess.GetFloatSolResList(index, SolvedSatLib[i],
                                                           SolvedSatPrnLib[i], 
                                                           j, ResNum, ResTow, 
                                                           ResSecond, ResidualList);
                  
                    for (k = 0; k < ResNum; k++)
                    {

                        // Each residual epoch is rebuilt from its week and seconds-of-week pair.
                        GPStime Time = new GPStime(ResTow[k], ResSecond[k]);
                        // Residuals come from the engine as integers and are scaled by 0.0001, so
                        // a stored value of 125 is saved as 0.0125.
                        SolFloat.Reslist.AddResidual(j, Prn, Time, ResidualList[k] * 0.0001);
                    }
                }
            }

            // SolvedSatLib and SolvedSatPrnLib are reused for the ambiguity list and resized to
            // the ambiguity count, replacing the per-satellite arrays used above.
            int AmbNum = SBLProcess.GetFloatSolAmbNum(index);
            SolvedSatLib = new int[AmbNum];
            SolvedSatPrnLib = new int[AmbNum];
            int[] startIndex = new int[AmbNum];
            int[] endIndex = new int[AmbNum];
            int[] ResStartTow = new int[AmbNum];
            double[] ResStartSecond = new double[AmbNum];
            int[] ResEndTow = new int[AmbNum];
            double[] ResEndSecond = new double[AmbNum];
            double[] CombinRms = new double[AmbNum];
            double[] L2Rms = new double[AmbNum];
            int[] RelatedCombinObsNum = new int[AmbNum];
            int[] RelatedL2ObsNum = new int[AmbNum];
            int[] DeletedCombinObsNum = new int[AmbNum];
            int[] DeletedL2ObsNum = new int[AmbNum];
            double[] NCombinCalued = new double[AmbNum];
            double[] N2Calued = new double[AmbNum];

            // One call fills all per-ambiguity arrays in parallel, so entry i of every array
            // describes the same ambiguity.
            AmbNum = SBLProcess.GetFloatSolAmbListData(index, AmbNum, SolvedSatLib, SolvedSatPrnLib, 
                                                       startIndex, endIndex,ResStartTow,
                                                       ResStartSecond, ResEndTow, ResEndSecond,
                                                       CombinRms, L2Rms, 
                                                       RelatedCombinObsNum, RelatedL2ObsNum, DeletedCombinObsNum,
                                                       DeletedL2ObsNum, NCombinCalued, N2Calued);
            int PrnNo = 0;
            // A single scratch time object is set to each start and end epoch in turn, and a new
            // GPStime is constructed from it for every field that is assigned.
            GPStime time = new GPStime();
            for (i = 0; i < AmbNum; i++)
            {
                AmresultInfo ambinfo = new AmresultInfo();

                int SatGlobalID = 0;
                if (SolvedSatLib[i] == 1)   //G 星座 1
                {
                    SatGlobalID = 0;
                }
                else if (SolvedSatLib[i] == 2) //R 星座 2
                {
                    SatGlobalID = 1;
                }
                else if (SolvedSatLib[i] == 4) //C 星座 4
                {
                    SatGlobalID = 2;
                }
                else if (SolvedSatLib[i] == 8) //E 星座 8
                {
                    SatGlobalID = 3;
                }
                // The same constellation mapping as in the residual loop, applied to the satellite
                // that owns ambiguity i.
                PrnNo = Constant.GetSatNo(SatGlobalID, SolvedSatPrnLib[i]);

                time.Week = ResStartTow[i];
                time.Second = ResStartSecond[i];
                ambinfo.StartGpsTime = new GPStime(time);
                time.Week = ResEndTow[i];
                time.Second = ResEndSecond[i];
                ambinfo.EndGpsTime = new GPStime(time);
                ambinfo.Prn = PrnNo;
                ambinfo.StartIndex = startIndex[i];
                ambinfo.EndIndex = endIndex[i];
                ambinfo.CombinRms = CombinRms[i];
                ambinfo.L2Rms = L2Rms[i];
                ambinfo.RelatedCombinObsNum = RelatedCombinObsNum[i];
                ambinfo.RelatedL2ObsNum = RelatedL2ObsNum[i];
                ambinfo.DeletedCombinObsNum = DeletedCombinObsNum[i];
                ambinfo.DeletedL2ObsNum = DeletedL2ObsNum[i];
                ambinfo.NCombinCalued = NCombinCalued[i];
                ambinfo.N2Calued = N2Calued[i];

                SolFloat.AmFloatList.Add(ambinfo);
            }

            // With L1L2 each ambiguity has two unknowns, so the size doubles: 5 ambiguities give a
            // 10x10 matrix. Every other mode uses one unknown per ambiguity.
            int RankDdCov = SolFloat.SolveMode == StaticSloveMode.L1L2 ? 2 * AmbNum : AmbNum;
            double[] DdAmCov = new double[RankDdCov];
            SolFloat.DAm = new Matrix(RankDdCov, RankDdCov);
            // The engine returns only RankDdCov values, the variances; they go on the diagonal of
            // DAm and every off-diagonal element is left as the Matrix constructor set it.
            SBLProcess.GetFloatAmbCov(index, RankDdCov, DdAmCov);
            for (i = 0; i < RankDdCov; i++)
            {
                SolFloat.DAm[i, i] = DdAmCov[i];
            }

            return SolFloat;
        }

        /// <summary>
        /// Asks the engine how many float solutions it holds and builds them in engine order, so
        /// list position i matches engine index i. A count of zero gives an empty list.
        /// </summary>
        public static List<StaticSloveFloatResult> GetFloatSol()
        {
            List<StaticSloveFloatResult> SolFloatList = new List<StaticSloveFloatResult>();
          
                int i;

                int SolFloatNum = SBLProcess.GetFloatSolNum();
                for (i = 0; i < SolFloatNum; i++)
                {
                    StaticSloveFloatResult SolFloat = GetFloatSol(i);
                    SolFloatList.Add(SolFloat);
                }
           
            return SolFloatList;
        }

        /// <summary>
        /// Mirrors the float version for fixed solution number index. It adds the ratio value to
        /// the ambiguity data and stores no ambiguity covariance.
        /// </summary>
        static StaticSloveFixedResult GetFixedSol(int index)
        {
            int i, j, k;

            int SatNum = SBLProcess.GetFixedSolSatNum(index);
            int[] SolvedSatLib = new int[SatNum];
            int[] SolvedSatPrnLib = new int[SatNum];
            SatNum = SBLProcess.GetFixedSolSatList(index, SatNum, SolvedSatLib, SolvedSatPrnLib);

            //初始化固定解基线解
            StaticSloveBaseResult SolBase = new StaticSloveBaseResult();
            GetSolBaseData(2, index, ref SolBase);
            StaticSloveFixedResult SolFixed = new StaticSloveFixedResult(SolBase);

            //添加观测残差
            for (i = 0; i < SatNum; i++)
            {
                int SatGlobalID = 0;
                if (SolvedSatLib[i] == 1)   //G 星座 1
                {
                    SatGlobalID = 0;
                }
                else if (SolvedSatLib[i] == 2) //R 星座 2
                {
                    SatGlobalID = 1;
                }
                else if (SolvedSatLib[i] == 4) //C 星座 4
                {
                    SatGlobalID = 2;
                }
                else if (SolvedSatLib[i] == 8) //E 星座 8
                {
                    SatGlobalID = 3;
                }
                int Prn = Constant.GetSatNo(SatGlobalID, SolvedSatPrnLib[i]);

                for (j = 0; j < 2; j++)
                {
                    int ResNum = SBLProcess.GetFixedSolResListSize(index, SolvedSatLib[i], SolvedSatPrnLib[i], j);
                    int[] ResTow = new int[ResNum];
                    double[] ResSecond = new double[ResNum];
                    int[] ResidualList = new int[ResNum];

                    ResNum = SBLProcess.GetFixedSolResList(index, SolvedSatLib[i], SolvedSatPrnLib[i], j, ResNum, ResTow, ResSecond, ResidualList);
                    for (k = 0; k < ResNum; k++)
                    {
                        GPStime Time = new GPStime(ResTow[k], ResSecond[k]);

                        SolFixed.Reslist.AddResidual(j, Prn, Time, ResidualList[k] * 0.0001);
                    }
                }
            }

            // Ratio is filled by the ambiguity-list call below and copied onto the result
            // afterwards.
            int AmbNum = SBLProcess.GetFixedSolAmbNum(index);
            double Ratio = 0.0;
            SolvedSatLib = new int[AmbNum];
            SolvedSatPrnLib = new int[AmbNum];
            int[] startIndex = new int[AmbNum];
            int[] endIndex = new int[AmbNum];
            int[] ResStartTow = new int[AmbNum];
            double[] ResStartSecond = new double[AmbNum];
            int[] ResEndTow = new int[AmbNum];
            double[] ResEndSecond = new double[AmbNum];
            double[] CombinRms = new double[AmbNum];
            double[] L2Rms = new double[AmbNum];
            int[] RelatedCombinObsNum = new int[AmbNum];
            int[] RelatedL2ObsNum = new int[AmbNum];
            int[] DeletedCombinObsNum = new int[AmbNum];
            int[] DeletedL2ObsNum = new int[AmbNum];
            double[] NCombinCalued = new double[AmbNum];
            double[] N2Calued = new double[AmbNum];

            AmbNum = SBLProcess.GetFixedSolAmbListData(index, AmbNum, ref Ratio, SolvedSatLib, SolvedSatPrnLib, startIndex, endIndex,
                                                       ResStartTow, ResStartSecond, ResEndTow, ResEndSecond, CombinRms, L2Rms, RelatedCombinObsNum, RelatedL2ObsNum, DeletedCombinObsNum,
                                                       DeletedL2ObsNum, NCombinCalued, N2Calued);
            // The fixed solution's ratio comes from this ambiguity query, not from the baseline
            // figures in GetSolBaseData.
            SolFixed.Ratio = Ratio;
            int PrnNo = 0;
            GPStime time = new GPStime();
            for (i = 0; i < AmbNum; i++)
            {
                AmresultInfo ambinfo = new AmresultInfo();

                int SatGlobalID = 0;
                if (SolvedSatLib[i] == 1)   //G 星座 1
                {
                    SatGlobalID = 0;
                }
                else if (SolvedSatLib[i] == 2) //R 星座 2
                {
                    SatGlobalID = 1;
                }
                else if (SolvedSatLib[i] == 4) //C 星座 4
                {
                    SatGlobalID = 2;
                }
                else if (SolvedSatLib[i] == 8) //E 星座 8
                {
                    SatGlobalID = 3;
                }
                PrnNo = Constant.GetSatNo(SatGlobalID, SolvedSatPrnLib[i]);

                time.Week = ResStartTow[i];
                time.Second = ResStartSecond[i];
                ambinfo.StartGpsTime = new GPStime(time);
                time.Week = ResEndTow[i];
                time.Second = ResEndSecond[i];
                ambinfo.EndGpsTime = new GPStime(time);
                ambinfo.Prn = PrnNo;
                ambinfo.StartIndex = startIndex[i];
                ambinfo.EndIndex = endIndex[i];
                ambinfo.CombinRms = CombinRms[i];
                ambinfo.L2Rms = L2Rms[i];
                ambinfo.RelatedCombinObsNum = RelatedCombinObsNum[i];
                ambinfo.RelatedL2ObsNum = RelatedL2ObsNum[i];
                ambinfo.DeletedCombinObsNum = DeletedCombinObsNum[i];
                ambinfo.DeletedL2ObsNum = DeletedL2ObsNum[i];
                ambinfo.NCombinCalued = NCombinCalued[i];
                ambinfo.N2Calued = N2Calued[i];

                // Fixed ambiguities go to AmFixedList; the float builder uses AmFloatList for the
                // same record type.
                SolFixed.AmFixedList.Add(ambinfo);
            }
            return SolFixed;
        }

        /// <summary>
        /// Builds every fixed solution in engine order; an engine count of zero gives an empty
        /// list.
        /// </summary>
        public static List<StaticSloveFixedResult> GetFixedSol()
        {
            List<StaticSloveFixedResult> SolFixedList = new List<StaticSloveFixedResult>();
           
                int i;
                int SolFixedNum = SBLProcess.GetFixedSolNum();
                for (i = 0; i < SolFixedNum; i++)
                {
                    StaticSloveFixedResult SolFixed = GetFixedSol(i);
                    SolFixedList.Add(SolFixed);
                }
           
            return SolFixedList;
        }

        /// <summary>
        /// Splits the vector DX, DY, DZ starting at PosA into a horizontal length and a height
        /// difference in the project's plane system given by stl.ProDoc.ProInfo.
        /// </summary>
        private static void GetLghHV(StaticLine stl, Position.SpatialPosition PosA, double DX, double DY, double DZ, ref double LgtHor, ref double LgtVer)
        {


            // The far end of the baseline is the start point plus the vector, in the same
            // Cartesian frame.
            Position.SpatialPosition PosB = new Position.SpatialPosition();
            PosB.x = PosA.x + DX;
            PosB.y = PosA.y + DY;
            PosB.z = PosA.z + DZ;
            // Lgt is the straight-line (chord) length of the vector, not a distance measured along
            // the ellipsoid.
            double Lgt = Math.Sqrt(DX * DX + DY * DY + DZ * DZ);
            //直线长度改为用空间距离。20200803

            //切换到高斯投影投去
            Position.GeoPosition GpsB = PosB.ConvertToGeoPosition();
            Position.GeoPosition GpsA = PosA.ConvertToGeoPosition();
            Position.PlanePosition PlaA = new Position.PlanePosition();
            Position.PlanePosition PlaB = new Position.PlanePosition();
            // Both ends go through geodetic latitude, longitude and height, then through BLHtoxyh
            // with the project datum and projection parameters, giving northing, easting and
            // height.
            QUADATIA.CoordLib.Coord.BLHtoxyh(stl.ProDoc.ProInfo.myDatumPar, stl.ProDoc.ProInfo.myTempPar, GpsA.b, GpsA.l, GpsA.h,
            ref PlaA.n, ref PlaA.e, ref PlaA.u);

            QUADATIA.CoordLib.Coord.BLHtoxyh(stl.ProDoc.ProInfo.myDatumPar, stl.ProDoc.ProInfo.myTempPar, GpsB.b, GpsB.l, GpsB.h,
            ref PlaB.n, ref PlaB.e, ref PlaB.u);

            // The horizontal part comes from the chord length less the projected height
            // difference, using Pythagoras: a chord of 5 m with a height difference of 3 m gives 4
            // m. If the height difference is larger than the chord, Math.Sqrt gets a negative
            // value and returns NaN.
            LgtHor = Math.Sqrt(Lgt * Lgt - (PlaB.u - PlaA.u) * (PlaB.u - PlaA.u));
            LgtVer = PlaB.u - PlaA.u;//大地坐标系下的两点高差
       
        }
        /// <summary>
        /// Same computation as the overload above, with the projected east and north differences of
        /// the two ends returned as well; SaveSol uses this overload for every solution it stores.
        /// </summary>
        private static void GetLghHV(StaticLine stl, Position.SpatialPosition PosA, double DX, double DY, double DZ, 
            ref double LgtHor, ref double LgtVer, ref double DE, ref double DN)
        {

            Position.SpatialPosition PosB = new Position.SpatialPosition();
            PosB.x = PosA.x + DX;
            PosB.y = PosA.y + DY;
            PosB.z = PosA.z + DZ;
            double Lgt = Math.Sqrt(DX * DX + DY * DY + DZ * DZ);
            //直线长度改为用空间距离。20200803

            //切换到高斯投影投去
            Position.GeoPosition GpsB = PosB.ConvertToGeoPosition();
            Position.GeoPosition GpsA = PosA.ConvertToGeoPosition();
            Position.PlanePosition PlaA = new Position.PlanePosition();
            Position.PlanePosition PlaB = new Position.PlanePosition();
            QUADATIA.CoordLib.Coord.BLHtoxyh(stl.ProDoc.ProInfo.myDatumPar, stl.ProDoc.ProInfo.myTempPar, GpsA.b, GpsA.l, GpsA.h,
            ref PlaA.n, ref PlaA.e, ref PlaA.u);

            QUADATIA.CoordLib.Coord.BLHtoxyh(stl.ProDoc.ProInfo.myDatumPar, stl.ProDoc.ProInfo.myTempPar, GpsB.b, GpsB.l, GpsB.h,
            ref PlaB.n, ref PlaB.e, ref PlaB.u);

            LgtHor = Math.Sqrt(Lgt * Lgt - (PlaB.u - PlaA.u) * (PlaB.u - PlaA.u));
            LgtVer = PlaB.u - PlaA.u;//大地坐标系下的两点高差

            // DE and DN are grid differences between the projected ends, B minus A, so their signs
            // point from the start point to the far end.
            DE= PlaB.e - PlaA.e;
            DN= PlaB.n - PlaA.n;

        }

        /// <summary>
        /// Builds a readable message from the solve mode and the engine status code, and returns 1
        /// only when stat is the fixed-solution success code for that mode: L1 needs 81, L2 83,
        /// L1L2 85, Lw 71, Ln 75 and Lc 73. For example, mode L1 with stat 85 gives 0.
        /// </summary>
        public static int GetSolStat(StaticSloveMode mode, int stat, ref string msg)
        {
            int RetVal = 0;

            // Any text already in msg is replaced; the message starts with a single space, then
            // mode text, then status text.
            msg = " ";
            switch (mode)
            {
                case StaticSloveMode.L1:
                    msg += PostProcess.Properties.Resources.strSolveByL1Obs;
                    break;
                case StaticSloveMode.L2:
                    msg += PostProcess.Properties.Resources.strSolveByL2Obs;
                    break;
                case StaticSloveMode.L1L2:
                    msg += PostProcess.Properties.Resources.strSolveByL1L2Obs;
                    break;
                case StaticSloveMode.Lw:
                    msg += PostProcess.Properties.Resources.strSolveByLwObs;
                    break;
                case StaticSloveMode.Ln:
                    msg += PostProcess.Properties.Resources.strSolveByLnObs;
                    break;
                case StaticSloveMode.Lc:
                    msg += PostProcess.Properties.Resources.strSolveByLcObs;
                    break;
                default:
                    msg += PostProcess.Properties.Resources.strSolveByUnkownObs;
                    break;
            }

            // This check and the band below both apply to low codes, so stat 10 adds the
            // not-in-preprocessing text and then the no-valid-single-difference text.
            if (stat <= 10)
            {
                msg += PostProcess.Properties.Resources.strStateUnEnterPreprocessing;
            }

            if (stat <= 21)
            {
                // Codes up to 21 cover preprocessing and the triple-difference step. Unlisted
                // codes here, including 15 to 19 and negative values, get the unknown
                // triple-difference error text.
                switch (stat)
                {
                    case 10:
                        msg += PostProcess.Properties.Resources.strStateNoValidSdObs;
                        break;
                    case 11:
                        msg += PostProcess.Properties.Resources.strStateSplitPeriodFailed;
                        break;
                    case 12:
                        msg += PostProcess.Properties.Resources.strStateSplitPeriodSuc;
                        break;
                    case 13:
                        msg += PostProcess.Properties.Resources.strStateNoValidRefSat;
                        break;
                    case 14:
                        msg += PostProcess.Properties.Resources.strStatePreProcessingSuc;
                        break;
                    case 20:
                        msg += PostProcess.Properties.Resources.strStateTripSolFailed;
                        break;
                    case 21:
                        msg += PostProcess.Properties.Resources.strStateTripSolSuc;
                        break;
                    default:
                        msg += PostProcess.Properties.Resources.strStateTripSolFailedByUnkownError;
                        break;
                }
            }
            else if (stat <= 45)
            {
                // Codes 22 to 45 cover float solutions: even codes from 30 upward are failures and
                // the next odd code is the matching success. Unlisted codes in this band get the
                // unknown float error text.
                switch (stat)
                {
                    case 30:
                        msg += PostProcess.Properties.Resources.strStateLwFloatSolFailed;
                        break;
                    case 31:
                        msg += PostProcess.Properties.Resources.strStateLwFloatSolSuc;
                        break;
                    case 32:
                        msg += PostProcess.Properties.Resources.strStateLcFloatSolFailed;
                        break;
                    case 33:
                        msg += PostProcess.Properties.Resources.strStateLcFloatSolSuc;
                        break;
                    case 34:
                        msg += PostProcess.Properties.Resources.strStateLnFloatSolFailed;
                        break;
                    case 35:
                        msg += PostProcess.Properties.Resources.strStateLnFloatSolSuc;
                        break;
                    case 40:
                        msg += PostProcess.Properties.Resources.strStateL1FloatSolFailed;
                        break;
                    case 41:
                        msg += PostProcess.Properties.Resources.strStateL1FloatSolSuc;
                        break;
                    case 42:
                        msg += PostProcess.Properties.Resources.strStateL2FloatSolFailed;
                        break;
                    case 43:
                        msg += PostProcess.Properties.Resources.strStateL2FloatSolSuc;
                        break;
                    case 44:
                        msg += PostProcess.Properties.Resources.strStateL1L2FloatSolFailed;
                        break;
                    case 45:
                        msg += PostProcess.Properties.Resources.strStateL1L2FloatSolSuc;
                        break;
                    default:
                        msg += PostProcess.Properties.Resources.strStateFloatSolFailedByUnkownError;
                        break;
                }

            }
            else if (50 <= stat && stat <= 68)
            {
                // Codes 50 to 68 cover ambiguity fixing, in groups of three per mode: fixing
                // error, validation failure, success. Code 59 falls to the default text.
                switch (stat)
                {
                    case 50:
                        msg += PostProcess.Properties.Resources.strStateLwAmbFixedError;
                        break;
                    case 51:
                        msg += PostProcess.Properties.Resources.strStateLwAmbValidFailed;
                        break;
                    case 52:
                        msg += PostProcess.Properties.Resources.strStateLwAmbFixedSuc;
                        break;
                    case 53:
                        msg += PostProcess.Properties.Resources.strStateLcAmbFixedError;
                        break;
                    case 54:
                        msg += PostProcess.Properties.Resources.strStateLcAmbValidFailed;
                        break;
                    case 55:
                        msg += PostProcess.Properties.Resources.strStateLcAmbFixedSuc;
                        break;
                    case 56:
                        msg += PostProcess.Properties.Resources.strStateLnAmbFixedError;
                        break;
                    case 57:
                        msg += PostProcess.Properties.Resources.strStateLnAmbValidFailed;
                        break;
                    case 58:
                        msg += PostProcess.Properties.Resources.strStateLnAmbFixedSuc;
                        break;
                    case 60:
                        msg += PostProcess.Properties.Resources.strStateL1AmbFixedError;
                        break;
                    case 61:
                        msg += PostProcess.Properties.Resources.strStateL1AmbValidFailed;
                        break;
                    case 62:
                        msg += PostProcess.Properties.Resources.strStateL1AmbFixedSuc;
                        break;
                    case 63:
                        msg += PostProcess.Properties.Resources.strStateL2AmbFixedError;
                        break;
                    case 64:
                        msg += PostProcess.Properties.Resources.strStateL2AmbValidFailed;
                        break;
                    case 65:
                        msg += PostProcess.Properties.Resources.strStateL2AmbFixedSuc;
                        break;
                    case 66:
                        msg += PostProcess.Properties.Resources.strStateL1L2AmbFixedError;
                        break;
                    case 67:
                        msg += PostProcess.Properties.Resources.strStateL1L2AmbValidFailed;
                        break;
                    case 68:
                        msg += PostProcess.Properties.Resources.strStateL1L2AmbFixedSuc;
                        break;
                    default:
                        msg += PostProcess.Properties.Resources.strStateAmbFixedFailedByUnkownError;
                        break;

                }
            }
            else if (70 <= stat && stat <= 85)
            {
                // Codes 70 to 85 cover fixed solutions, again as failure and success pairs. Codes
                // 46 to 49, 69 and anything above 85 match no band and add no status text.
                switch (stat)
                {
                    case 70:
                        msg += PostProcess.Properties.Resources.strStateLwFixedSolFailed;
                        break;
                    case 71:
                        msg += PostProcess.Properties.Resources.strStateLwFixedSolSuc;
                        break;
                    case 72:
                        msg += PostProcess.Properties.Resources.strStateLcFixedSolFailed;
                        break;
                    case 73:
                        msg += PostProcess.Properties.Resources.strStateLcFixedSolSuc;
                        break;
                    case 74:
                        msg += PostProcess.Properties.Resources.strStateLnFixedSolFailed;
                        break;
                    case 75:
                        msg += PostProcess.Properties.Resources.strStateLnFixedSolSuc;
                        break;
                    case 80:
                        msg += PostProcess.Properties.Resources.strStateL1FixedSolFailed;
                        break;
                    case 81:
                        msg += PostProcess.Properties.Resources.strStateL1FixedSolSuc;
                        break;
                    case 82:
                        msg += PostProcess.Properties.Resources.strStateL2FixedSolFailed;
                        break;
                    case 83:
                        msg += PostProcess.Properties.Resources.strStateL2FixedSolSuc;
                        break;
                    case 84:
                        msg += PostProcess.Properties.Resources.strStateL1L2FixedSolFailed;
                        break;
                    case 85:
                        msg += PostProcess.Properties.Resources.strStateL1L2FixedSolSuc;
                        break;
                    default:
                        msg += PostProcess.Properties.Resources.strStateFixedSolFailedByUnkownError;
                        break;
                }
            }

            // The success flag depends on both inputs: the status code must be the fixed-success
            // code of the mode that was requested. Unknown modes always give 0.
            switch (mode)
            {
                case StaticSloveMode.L1:
                    RetVal = stat == 81 ? 1 : 0;
                    break;
                case StaticSloveMode.L2:
                    RetVal = stat == 83 ? 1 : 0;
                    break;
                case StaticSloveMode.L1L2:
                    RetVal = stat == 85 ? 1 : 0;
                    break;
                case StaticSloveMode.Lw:
                    RetVal = stat == 71 ? 1 : 0;
                    break;
                case StaticSloveMode.Ln:
                    RetVal = stat == 75 ? 1 : 0;
                    break;
                case StaticSloveMode.Lc:
                    RetVal = stat == 73 ? 1 : 0;
                    break;
                default:
                    RetVal = 0;
                    break;
            }
            return RetVal;
        }

        /// <summary>
        /// Reads the processing periods from the engine and turns each one into a StaticSolvePeriod
        /// with its time span, epoch index range, epoch count and one reference satellite per
        /// constellation.
        /// </summary>
        public static List<StaticSolvePeriod> GetProcessPeriodList()
        {
            List<StaticSolvePeriod> PeriodList = new List<StaticSolvePeriod>();
            int i;
            // The period count sizes eleven parallel arrays, which a single call then fills so
            // that index i in each array belongs to the same period.
            int ProPeriodNum = SBLProcess.GetProcessPeriodNum();

            int[] StartTow = new int[ProPeriodNum];
            double[] StartSecond = new double[ProPeriodNum];
            int[] EndTow = new int[ProPeriodNum];
            double[] EndSecond = new double[ProPeriodNum];
            int[] StartIndex = new int[ProPeriodNum];
            int[] EndIndex = new int[ProPeriodNum];
            int[] SdEpochNum = new int[ProPeriodNum];
            int[] RefsatG = new int[ProPeriodNum];
            int[] RefsatR = new int[ProPeriodNum];
            int[] RefsatC = new int[ProPeriodNum];
            int[] RefsatE = new int[ProPeriodNum];

            SBLProcess.GetProcessPeriodData(StartTow, StartSecond, EndTow, EndSecond, StartIndex, EndIndex, SdEpochNum, RefsatG, RefsatR, RefsatC, RefsatE);

            for (i = 0; i < ProPeriodNum; i++)
            {
                StaticSolvePeriod period = new StaticSolvePeriod();
                // Fields are set on the StartTime and EndTime objects that the new period already
                // holds; no time objects are created here.
                period.StartTime.Week = StartTow[i];
                period.StartTime.Second = StartSecond[i];
                period.EndTime.Week = EndTow[i];
                period.EndTime.Second = EndSecond[i];
                period.StartIndex = StartIndex[i];
                period.EndIndex = EndIndex[i];
                period.EpochNum = SdEpochNum[i];
                // The four reference satellites are in the order G, R, C, E, the same order the
                // engine call uses for its last four arrays.
                period.RefSate = RefsatG[i];
                period.RefSateGlo = RefsatR[i];
                period.RefSateCmp = RefsatC[i];
                period.RefSateGal = RefsatE[i];
                PeriodList.Add(period);
            }



            return PeriodList;
        }

        /// <summary>
        /// Returns 0 and changes nothing unless at least one fixed solution has a vector of less
        /// than 0.2 mm in total length and in each component. In that case it lengthens every very
        /// short fixed and float vector by 0.1 mm, keeping its direction, and returns 1.
        /// </summary>
        private static int SolCheck(ref List<StaticSloveFloatResult> FloatSolList, ref List<StaticSloveFixedResult> FixedSolList)
        {
            //偏差过小的退化为浮点解
            bool IsSmooth = false;
            int i = 0;
            // Scans from the last fixed solution backwards and stops at the first one that is near
            // zero, so a single match is enough to trigger the adjustment.
            for (i = FixedSolList.Count - 1; (!IsSmooth) && i >= 0; i--)
            {
                double TotalDist = Math.Sqrt(FixedSolList[i].DX * FixedSolList[i].DX + FixedSolList[i].DY * FixedSolList[i].DY + FixedSolList[i].DZ * FixedSolList[i].DZ);
                if (Math.Abs(TotalDist) < 0.0002 &&
                                        Math.Abs(FixedSolList[i].DX) < 0.0002 &&
                                        Math.Abs(FixedSolList[i].DY) < 0.0002 &&
                                        Math.Abs(FixedSolList[i].DZ) < 0.0002)
                {
                    IsSmooth = true;
                    break;
                }
            }
            if (!IsSmooth)
            {
                return 0;
            }
            //避免后面的输出结果不一致。
            for (i = FixedSolList.Count - 1; i >= 0; i--)
            {
                double oldlen = Math.Sqrt(FixedSolList[i].DX * FixedSolList[i].DX + FixedSolList[i].DY * FixedSolList[i].DY + FixedSolList[i].DZ * FixedSolList[i].DZ);
                // Only vectors shorter than 0.1 mm are lengthened. For example, oldlen 0.00005
                // gives newlen 0.00015 and ratio 3, so each component is tripled.
                if (Math.Abs(oldlen) < 0.0001)//0.1mm
                {
                    double newlen = 0.0001 + oldlen;
                    // Vectors of 1e-7 or less are left untouched, because dividing by such a
                    // length would give a huge or undefined ratio and a meaningless direction.
                    if (oldlen > 1e-7)//保持方向不变
                    {
                        double ratio = (double)newlen / oldlen;
                        FixedSolList[i].DX *= ratio;
                        FixedSolList[i].DY *= ratio;
                        FixedSolList[i].DZ *= ratio;
                        // Linelength is set to the new length so that it matches the rescaled
                        // components; the horizontal and vertical fields are not recomputed here.
                        FixedSolList[i].Linelength = newlen;
                    }
                }
            }
            // The same adjustment as for the fixed solutions, applied to every float solution.
            for (i = FloatSolList.Count - 1; i >= 0; i--)
            {
                double oldlen = Math.Sqrt(FloatSolList[i].DX * FloatSolList[i].DX + FloatSolList[i].DY * FloatSolList[i].DY + FloatSolList[i].DZ * FloatSolList[i].DZ);
                if (Math.Abs(oldlen) < 0.0001)//0.1mm
                {
                    double newlen = 0.0001 + oldlen;
                    if (oldlen > 1e-7)//保持方向不变
                    {
                        double ratio = (double)newlen / oldlen;
                        FloatSolList[i].DX *= ratio;
                        FloatSolList[i].DY *= ratio;
                        FloatSolList[i].DZ *= ratio;
                        FloatSolList[i].Linelength = newlen;
                    }
                }
            }
            return 1;
        }

        /// <summary>
        /// 保存静态处理后的数据
        /// </summary>
        /// <param name="stl"></param>@参数1:解算状态，参数2 基线 参数3 基线起点 结果写入基线中  参数4：操作后的信息反馈
        /// <returns>所选解算方式下得到固定解时为1，否则为0</returns>
        public static int SaveSol(int stat, ref StaticLine stl, SpatialPosition PosA, ref string msg)
        {
            // Collects the whole result set: engine settings and quality figures, the status
            // message, then the triple-difference, float and fixed solutions with their plane
            // components, and stores everything on stl. The return value is the success flag from
            // GetSolStat.
            int i;
            msg = "";
            StaticResultManage solresmng = new StaticResultManage();
            //获取处理的基本配置
            int SolveMode = 0;
            // Quality limits, ratio, FCB and the standard deviations with their limits are written
            // directly into the new manager object's fields by reference.
            SBLProcess.GetSolveResultsBaseData(ref SolveMode,
                                               ref solresmng.IsHaveSolved,
                                               ref solresmng.IsSolveCorrect,
                                               ref solresmng.IsEligible,
                                               ref solresmng.QcStandard,
                                               ref solresmng.ratio,
                                               ref solresmng.ratiolimit,
                                               ref solresmng.FCB,
                                               ref solresmng.FCBLimitMax,
                                               ref solresmng.StdLength,
                                               ref solresmng.StdLengthlimit,
                                               ref solresmng.Stdpos,
                                               ref solresmng.Stdposlimit,
                                               ref solresmng.StdposHorizontal,
                                               ref solresmng.StdposHorizontallimit,
                                               ref solresmng.StdposVertical,
                                               ref solresmng.StdposVerticallimit);

            // Mode codes outside 0 to 6 are replaced with 0 before the cast, so a bad engine value
            // selects mode 0 instead of an undefined enum value.
            solresmng.SolveMode = (StaticSloveMode)(0 <= SolveMode && SolveMode <= 6 ? SolveMode : 0);
            // GetSolStat sets msg completely, so the empty string assigned above only applies if
            // this call is skipped.
            int UsedSolveMode = GetSolStat(solresmng.SolveMode, stat, ref msg);
            

         

            // All three result kinds are read from the engine before any geometry is computed;
            // each read goes through GetSolBaseData with its own solution-type code.
            StaticSloveTriResult TripSol = GetTripSol(); //获取三差解
            List<StaticSloveFloatResult> FloatSolList = GetFloatSol();
            List<StaticSloveFixedResult> FixedSolList = GetFixedSol();


            // The engine's horizontal length and height difference are overwritten with values
            // from the project plane system, and DE and DN are filled for the first time.
            GetLghHV(stl, PosA, TripSol.DX, TripSol.DY, TripSol.DZ, ref TripSol.Linelength_Hori, ref TripSol.LineH,
                ref TripSol.DE, ref TripSol.DN);
            double AngHor = Math.Sqrt(TripSol.Linelength_Hori * TripSol.Linelength_Hori + TripSol.LineH * TripSol.LineH);
            // The list order is fixed: the triple-difference solution first, then the float
            // solutions, then the fixed solutions, each kind in engine index order.
            solresmng.StaticResultList.Add(TripSol);


            for (i = 0; i < FloatSolList.Count; i++)
            {
                GetLghHV(stl, PosA, FloatSolList[i].DX, FloatSolList[i].DY, FloatSolList[i].DZ,
                    ref FloatSolList[i].Linelength_Hori, ref FloatSolList[i].LineH,
                     ref FloatSolList[i].DE, ref FloatSolList[i].DN);
                solresmng.StaticResultList.Add(FloatSolList[i]);
            }
            for (i = 0; i < FixedSolList.Count; i++)
            {
                // Fixed solutions get the same plane conversion from the same start point PosA as
                // the float ones.
                GetLghHV(stl, PosA, FixedSolList[i].DX, FixedSolList[i].DY, FixedSolList[i].DZ,
                    ref FixedSolList[i].Linelength_Hori, ref FixedSolList[i].LineH,
                    ref FixedSolList[i].DE, ref FixedSolList[i].DN);
                solresmng.StaticResultList.Add(FixedSolList[i]);
            }

            // The manager is assigned only after every entry is complete, so stl never holds a
            // partly built result set from this method.
            stl.SolveResultManage = solresmng;

            return UsedSolveMode;
        }
    }

    /// <summary>
    /// 存储发生参考星变化的观测时段
    /// 目前发参考卫星变化的历元作为时段标记，分离解是停止解算
    /// </summary>
    public class ProcessPeriodRefsat
    {
        /// <summary>
        /// Holds one observation period together with its reference satellite for each
        /// constellation and the satellites left out of that period.
        /// </summary>
        public GPSData.GPStime StartTime = new GPSData.GPStime();
        public GPSData.GPStime EndTime = new GPSData.GPStime();
        /// <summary>
        /// -1 marks a constellation for which no reference satellite has been set; the four fields
        /// are in the order G, R, C, E.
        /// </summary>
        public int RefSate = -1;
        public int RefSateGlo = -1;
        public int RefSateCmp = -1;
        public int RefSateGal = -1;
        /// <summary>
        /// Sets the period times and reference satellites, and appends the given excluded
        /// satellites to the lists already held. Because the lists are not cleared first, calling
        /// Update twice keeps the entries from both calls.
        /// </summary>
        public void Update(GPSData.GPStime StartTime, GPSData.GPStime EndTime, int RefSatG,int RefsatR,int RefsatC,int RefsatE,
            List<int> ExcludedSatG, List<int> ExcludedSatR, List<int> ExcludedSatC, List<int> ExcludedSatE)
        {
            // The time parameters are assigned directly to the fields, so the period holds the
            // objects passed in.
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.RefSate = RefSatG;
            this.RefSateGlo = RefsatR;
            this.RefSateCmp = RefsatC;
            this.RefSateGal = RefsatE;
            // Each excluded number is added one by one, so the instance's lists stay separate from
            // the caller's lists; a null list argument throws when Count is read.
            for (int i = 0; i < ExcludedSatG.Count; i++)
            {
                this.ExcludedSatG.Add(ExcludedSatG[i]);
            }
            for (int i = 0; i < ExcludedSatR.Count; i++)
            {
                this.ExcludedSatR.Add(ExcludedSatR[i]);
            }
            for (int i = 0; i < ExcludedSatC.Count; i++)
            {
                this.ExcludedSatC.Add(ExcludedSatC[i]);
            }
            for (int i = 0; i < ExcludedSatE.Count; i++)
            {
                this.ExcludedSatE.Add(ExcludedSatE[i]);
            }
        }
        /// <summary>
        /// These excluded-satellite lists start empty and are only ever added to by Update.
        /// </summary>
        public List<int> ExcludedSatG = new List<int>();
        public List<int> ExcludedSatR = new List<int>();
        public List<int> ExcludedSatC = new List<int>();
        public List<int> ExcludedSatE = new List<int>();
    }
}
