/*
 * Builds, epoch by epoch, the linearized rows for a fixed-ambiguity static baseline solution. Each
 * row is a difference between one satellite and the reference satellite of its system (GPS, GLO or
 * Compass). It has three position columns, a misclosure and a wavelength. The ambiguity index for
 * each row goes into a parallel list. The solve mode picks the phase combination coefficients. Lc
 * also needs the fixed Lw result and removes its ambiguities from the misclosures. L1L2 appends a
 * second, L2-only block per epoch. The two output methods forward progress to Staticline.ProDoc
 * only when isOutPutMsgOrStep is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GPSData;
using HQC;
using Position;
using Algorithm;
using System.Runtime.CompilerServices;

namespace PostProcess
{
    public partial class StaticSloveAd_GLOSd
    {
        #region Functions
        /// <summary>
        /// 求解绝对的LL方程
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool iGetFixSolveLL(StaticSloveMode SolvModeUsed,
            List<AmresultInfo> AmFloatList, out List<Matrix> Llist,
            out List<int[]> AmIndexlist, out List<double[]> WaveLenthlist,
            out List<Matrix> Alist)
        {
            // The G, C and E coefficient pairs weight the L1 and L2 phases for GPS, GLO and
            // Compass. Any mode not matched below leaves all six at zero.
            double NewaG1 = 0;
            double NewaG2 = 0;
            double NewaC1 = 0;
            double NewaC2 = 0;
            double NewaE1 = 0;
            double NewaE2 = 0;
            // The out lists are created before the early returns, so a false result still hands
            // the caller empty lists rather than null.
            Llist = new List<Matrix>();
            AmIndexlist = new List<int[]>();
            WaveLenthlist = new List<double[]>();
            Alist = new List<Matrix>();
            // The method refuses to build rows when no float result exists for the requested mode.
            StaticSloveFloatResult floatres = Staticline.SolveResultManage.GetFloatResult(SolvModeUsed);
            if (floatres == null)
            { return false; }
            // The Lw fixed result is fetched for every mode, but only the Lc path reads it. It
            // supplies the wide-lane integers subtracted from each Lc misclosure.
            StaticSloveFixedResult Widefixedres = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);

            // L1 and L1L2 share the pure-L1 weights (1, 0). L1L2 adds its L2 rows later with fixed
            // weights (0, 1).
            if (SolvModeUsed == StaticSloveMode.L1 || SolvModeUsed == StaticSloveMode.L1L2)
            { NewaG1 = 1; NewaG2 = 0; NewaC1 = 1; NewaC2 = 0; NewaE1 = 1; NewaE2 = 0; }
            else if (SolvModeUsed == StaticSloveMode.L2)
            { NewaG1 = 0; NewaG2 = 1; NewaC1 = 0; NewaC2 = 1; NewaE1 = 0; NewaE2 = 1; }
            else if (SolvModeUsed == StaticSloveMode.Lw)
            { NewaG1 = 1; NewaG2 = -1; NewaC1 = 1; NewaC2 = -1; NewaE1 = 1; NewaE2 = -1; }
            else if (SolvModeUsed == StaticSloveMode.Ln)
            { NewaG1 = 1; NewaG2 = 1; NewaC1 = 1; NewaC2 = 1; NewaE1 = 1; NewaE2 = 1; }
            else if (SolvModeUsed == StaticSloveMode.Lc)//载波无电离层
            {
                // Lc cannot form misclosures without fixed wide-lane ambiguities, so a missing Lw
                // result ends the call with false.
                if (Widefixedres == null)
                {
                    return false;
                }
                // These GPS and Compass values equal f1²/(f1²−f2²) and −f1·f2/(f1²−f2²) at the
                // frequencies below. For GPS, 2481948.2/974946.4 ≈ 2.5457 and 1933985.6/974946.4 ≈
                // 1.9837. The GLO branches evaluate the same formulas per channel.
                NewaG1 = 2.54572778016316; NewaG2 = -1.983683984542722; NewaC1 = 0; NewaC2 = 0; NewaE1 = 2.4871683136169254; NewaE2 = -1.9232363106605321;
            }

            // GCoff1 equals f1/(f1+f2) and GCoff2 equals f1·f2/(f1²−f2²) for GPS, so
            // 1575.42/2803.02 ≈ 0.5620. The loop resets or recomputes both before each Lc use,
            // because rows of another system overwrite them.
            double GCoff1 = 0.5620437956204379;
            double GCoff2 = 1.983683984542722;

            //GPS L1 L2
            double GL1Waveleth, GL2Waveleth, GCombinedleth, GCombinedLoef;
            //GLO
            double GLOCombinedleth = 0, GLOCombinedLoef = 0;
            //Compass L1 L2
            double CL1Waveleth, CL2Waveleth, CCombinedleth, CCombinedLoef;
            // Each single-frequency wavelength is the speed of light divided by the carrier
            // frequency.
            GL1Waveleth = 2.99792458e8 / 1.57542e9;
            GL2Waveleth = 2.99792458e8 / 1.2276e9;
            // GPS and Compass combined wavelengths and ionosphere factors are fixed per call. GLO
            // values depend on each satellite's channel, so they are computed inside the loop.
            GCombinedleth = StaticSloveAd.GetCombinedWavelength(NewaG1, NewaG2, 1.57542e9, 1.2276e9);
            CL1Waveleth = 2.99792458e8 / 1.561098e9;
            CL2Waveleth = 2.99792458e8 / 1.20714e9;
            CCombinedleth = StaticSloveAd.GetCombinedWavelength(NewaE1, NewaE2, 1.561098e9, 1.20714e9);
            //GPS
            GCombinedLoef = StaticSloveAd.GetCombinedIoef(NewaG1, NewaG2, 1.57542e9, 1.2276e9);
            //Compass
            CCombinedLoef = StaticSloveAd.GetCombinedIoef(NewaE1, NewaE2, 1.561098e9, 1.20714e9);


            // This position is passed as the station position to every GetPhaseModSdf call in the
            // method.
            SpatialPosition del = movStation.Clone();
            Matrix N = new Matrix();
            int RefprnGPS = -1, RefprnGLO = -1, RefprnCom = -1;
            double mindop = 35;

            double hd = 0, vd = 0;
            int RecordGoodPointCom = 0;
            int RecordGoodPointGPS = 0;

            RecordGoodPointCom = 0;
            RecordGoodPointGPS = 0;
            hd = 0; vd = 0;

            // The design matrix has three columns, one per position component; no clock or
            // ambiguity columns are added here.
            int Loctionnum = 3;

            Matrix A2 = new Matrix(Loctionnum, Loctionnum);

            // Each observation index is one epoch. An epoch contributes one block to each output
            // list, or two blocks in L1L2 mode.
            for (int Dindex = 0; Dindex < observations.Count; Dindex++)
            {
                int Pindex = -1;
                // The first solve period whose StartIndex..EndIndex range contains the epoch wins.
                // For periods [0..99] and [100..199], epoch 150 maps to Pindex 1.
                for (int tempindex = 0; tempindex < solvePeriods.Count; tempindex++)
                {
                    if (Dindex >= solvePeriods[tempindex].StartIndex && Dindex <= solvePeriods[tempindex].EndIndex)
                    {
                        Pindex = tempindex;
                        break;
                    }
                }
                if (Pindex == -1)
                {
                    continue;
                }
                // An epoch is skipped when its period has no reference satellite in any of the
                // three systems.
                if (solvePeriods[Pindex].RefSate == -1 && solvePeriods[Pindex].RefSateGlo == -1 && solvePeriods[Pindex].RefSateCmp == -1)
                {
                    continue;
                }
                // A reference of −1 means that system has none in this period. The Contains checks
                // below then leave that system's flag false.
                RefprnGPS = solvePeriods[Pindex].RefSate;
                RefprnGLO = solvePeriods[Pindex].RefSateGlo;
                RefprnCom = solvePeriods[Pindex].RefSateCmp;

                // These hold the reference satellite's position row and modeled value for each
                // system. Every other satellite of the same system is differenced against them.
                double[] startRef = new double[3];
                double WideStartRef = 0;
                double[] startRefGLO = new double[3];
                double WideStartRefGLO = 0;
                double[] startRefCom = new double[3];
                double WideStartRefCom = 0;
                bool GPSOBSExit = false, GLOOBSexit = false, Comexit = false;
                double[] startsd = new double[3];
                double wide, RefGLOCombinedleth = 0;

                //每颗星按照公式验后的结果为改正数:

                double cdelay;
                // GetPhaseModSdf returns a three-element position row and a modeled range for the
                // reference. The antenna correction for the current combination is then removed
                // from that modeled value.
                if (observations[Dindex].prnForSolve.Contains(RefprnGPS))
                {
                    observations[Dindex].GetPhaseModSdf(GCombinedLoef, RefprnGPS, basePosition, del, out startRef, out WideStartRef);
                    cdelay = ComputeAntennaCorrection(NewaG1, NewaG2, GL1Waveleth, GL2Waveleth, observations[Dindex].AEle[RefprnGPS], observations[Dindex].BEle[RefprnGPS]);

                    WideStartRef -= cdelay;
                    GPSOBSExit = true;
                }

                //GLO
                if (observations[Dindex].prnForSolve.Contains(RefprnGLO))
                {
                    // GLO frequencies depend on the reference satellite's channel, so its
                    // coefficients, ionosphere factor and wavelength are derived here and not
                    // taken from the constants above.
                    double dblGLOL1Fre, dblGLOL2Fre;
                    dblGLOL1Fre = Constant.GetGloL1Fre(observations[Dindex].channel[RefprnGLO]);
                    dblGLOL2Fre = Constant.GetGloL2Fre(observations[Dindex].channel[RefprnGLO]);

                    // In Lc mode NewaC1 and NewaC2 are overwritten with this channel's
                    // ionosphere-free weights. Later GLO rows overwrite them again with their own
                    // channel.
                    if (SolvModeUsed == StaticSloveMode.Lc)
                    {
                        NewaC1 = dblGLOL1Fre * dblGLOL1Fre / (dblGLOL1Fre * dblGLOL1Fre - dblGLOL2Fre * dblGLOL2Fre);
                        NewaC2 = -dblGLOL1Fre * dblGLOL2Fre / (dblGLOL1Fre * dblGLOL1Fre - dblGLOL2Fre * dblGLOL2Fre);
                    }

                    GLOCombinedLoef = StaticSloveAd.GetCombinedIoef(NewaC1, NewaC2, dblGLOL1Fre, dblGLOL2Fre);
                    observations[Dindex].GetPhaseModSdf(GLOCombinedLoef, RefprnGLO, basePosition, del, out startRefGLO, out WideStartRefGLO);
                    cdelay = ComputeAntennaCorrection(NewaC1, NewaC2, 2.99792458e8 / dblGLOL1Fre, 2.99792458e8 / dblGLOL2Fre, observations[Dindex].AEle[RefprnGLO], observations[Dindex].BEle[RefprnGLO]);
                    WideStartRefGLO -= cdelay;
                    // RefGLOCombinedleth keeps the reference channel's wavelength. GLO misclosures
                    // need it because each non-reference GLO satellite has a different wavelength.
                    RefGLOCombinedleth = StaticSloveAd.GetCombinedWavelength(NewaC1, NewaC2, dblGLOL1Fre, dblGLOL2Fre);
                    GLOOBSexit = true;
                }

                if (observations[Dindex].prnForSolve.Contains(RefprnCom))
                {
                    observations[Dindex].GetPhaseModSdf(CCombinedLoef, RefprnCom, basePosition, del, out startRefCom, out WideStartRefCom);

                    cdelay = ComputeAntennaCorrection(NewaE1, NewaE2, CL1Waveleth, CL2Waveleth, observations[Dindex].AEle[RefprnCom], observations[Dindex].BEle[RefprnCom]);
                    WideStartRefCom -= cdelay;
                    Comexit = true;
                }
                // With no reference observed in any system, no difference can be formed, and the
                // epoch adds nothing to the outputs.
                if ((GPSOBSExit == false) && (GLOOBSexit == false) && (Comexit == false))
                {
                    continue;
                }

                // The SortedList orders rows by ascending PRN. A PRN listed twice in prnForSolve
                // would make Add throw.
                SortedList<int, int[]> choosedSatellite = new SortedList<int, int[]>();
                for (int sindex = 0; sindex < observations[Dindex].prnForSolve.Count; sindex++)
                {
                    int Prn = observations[Dindex].prnForSolve[sindex];
                    // Reference satellites never get rows of their own; they only appear as the
                    // subtracted term.
                    if (Prn == RefprnGPS || Prn == RefprnGLO || Prn == RefprnCom)
                    {
                        continue;
                    }
                    int AmGPS = -1, AmGLO = -1, sAmIn = -1;
                    // AmFloatList is searched for the first entry of this PRN whose index range
                    // covers the epoch. Its position becomes the ambiguity index reported for the
                    // row.
                    for (int amIndex = 0; amIndex < AmFloatList.Count; amIndex++)
                    {
                        if ((AmFloatList[amIndex].Prn == Prn) &&
                            Dindex >= AmFloatList[amIndex].StartIndex &&
                            Dindex <= AmFloatList[amIndex].EndIndex)
                        {
                            AmGPS = amIndex;
                            break;
                        }
                    }

                    // Only Lc needs the satellite's fixed wide-lane entry. In other modes AmGLO
                    // stays −1 and is never read.
                    if (SolvModeUsed == StaticSloveMode.Lc)
                    {
                        AmGLO = -1;
                        for (int amIndex = 0; amIndex < Widefixedres.AmFixedList.Count; amIndex++)
                        {
                            if ((Widefixedres.AmFixedList[amIndex].Prn == Prn) &&
                                Dindex >= Widefixedres.AmFixedList[amIndex].StartIndex &&
                                Dindex <= Widefixedres.AmFixedList[amIndex].EndIndex)
                            {
                                AmGLO = amIndex;
                                break;
                            }
                        }
                    }

                    // The ambiguityParams entry supplies RefSdAM1 and RefSdAM2 for the GLO
                    // inter-frequency term. The check below requires it only for PRNs 36–66.
                    for (int amIndex = 0; amIndex < ambiguityParams.Count; amIndex++)
                    {
                        if ((ambiguityParams[amIndex].Prn == Prn) &&
                            Dindex >= ambiguityParams[amIndex].StartIndex &&
                            Dindex <= ambiguityParams[amIndex].EndIndex)
                        {
                            sAmIn = amIndex;
                            break;
                        }
                    }

                    // A satellite with no float ambiguity covering this epoch is dropped from the
                    // epoch entirely.
                    if (AmGPS == -1)
                    {
                        continue;
                    }
                    if (SolvModeUsed == StaticSloveMode.Lc && AmGLO == -1)
                    {
                        continue;
                    }
                    if (sAmIn == -1 && (Prn > 35 && Prn < 67))
                    {
                        continue;
                    }

                    // The stored triple is {float index, wide-lane fixed index, ambiguityParams
                    // index}. Later code reads slot 0 for AmIndexlist, slot 1 for Lc, and slot 2
                    // for GLO.
                    int[] am = { AmGPS, AmGLO, sAmIn };
                    choosedSatellite.Add(Prn, am);
                }
                // All three matrices start zeroed. A row whose PRN matches no system branch keeps
                // zeros in A, L, P and u. It adds nothing to the normal equations but still holds
                // its slot.
                Matrix A = new Matrix(choosedSatellite.Keys.Count, Loctionnum);
                Matrix L = new Matrix(choosedSatellite.Keys.Count, 1);
                Matrix P = new Matrix(choosedSatellite.Keys.Count, choosedSatellite.Keys.Count);
                double[] u = new double[choosedSatellite.Keys.Count];
                double w_ik = 0;
                double[] d_ik = new double[3];
                // Loop invariant: row sindex of A, L, P and u belongs to
                // choosedSatellite.Keys[sindex].
                for (int sindex = 0; sindex < choosedSatellite.Keys.Count; sindex++)
                {
                    int Prn = choosedSatellite.Keys[sindex];
                    w_ik = 0;
                    // PRNs below 35 are GPS, 36–66 GLO and above 67 Compass. PRN 35 and 67 fall to
                    // the final else and stay zero rows.
                    if ((Prn < 35) && (GPSOBSExit))//对于GPS卫星
                    {
                        observations[Dindex].GetPhaseModSdf(GCombinedLoef, Prn, basePosition, del, out startsd, out wide);

                        double fix_w_delay = ComputeAntennaCorrection(NewaG1, NewaG2, GL1Waveleth, GL2Waveleth, observations[Dindex].AEle[Prn], observations[Dindex].BEle[Prn]);

                        wide -= fix_w_delay;

                        d_ik[0] = startsd[0] - startRef[0];
                        d_ik[1] = startsd[1] - startRef[1];
                        d_ik[2] = startsd[2] - startRef[2];
                        // The misclosure is (combined phase in metres − modeled value) for this
                        // satellite minus the same quantity for the reference.
                        w_ik = GCombinedleth * (NewaG1 * observations[Dindex].L1[Prn] +
                            NewaG2 * observations[Dindex].L2[Prn]) - wide -
                            (GCombinedleth * (NewaG1 * observations[Dindex].L1[RefprnGPS] +
                            NewaG2 * observations[Dindex].L2[RefprnGPS]) - WideStartRef);

                        // Lc subtracts the fixed wide-lane integer scaled by GCoff2 and the
                        // combined wavelength. With GCoff2 ≈ 1.9837 and Nw = 3, that is about 5.95
                        // combined wavelengths.
                        if ((SolvModeUsed == StaticSloveMode.Lc))
                        {
                            GCoff1 = 0.5620437956204379;
                            GCoff2 = 1.983683984542722;
                            w_ik = w_ik - (0 + GCoff2 * Widefixedres.AmFixedList[choosedSatellite[Prn][1]].NCombinCalued) * GCombinedleth;
                        }

                        // u records the wavelength of the row's ambiguity. Lc later scales it by
                        // GCoff1.
                        u[sindex] = GCombinedleth;
                    }
                    else if ((Prn > 35) && (Prn < 67) && (GLOOBSexit))//GLO
                    {
                        // Each GLO satellite uses its own channel frequencies. The combined
                        // wavelength and ionosphere factor are therefore recomputed per row.
                        double dblGLOL1Fre, dblGLOL2Fre;
                        dblGLOL1Fre = Constant.GetGloL1Fre(observations[Dindex].channel[Prn]);
                        dblGLOL2Fre = Constant.GetGloL2Fre(observations[Dindex].channel[Prn]);


                        if (SolvModeUsed == StaticSloveMode.Lc)
                        {
                            NewaC1 = dblGLOL1Fre * dblGLOL1Fre / (dblGLOL1Fre * dblGLOL1Fre - dblGLOL2Fre * dblGLOL2Fre);
                            NewaC2 = -dblGLOL1Fre * dblGLOL2Fre / (dblGLOL1Fre * dblGLOL1Fre - dblGLOL2Fre * dblGLOL2Fre);

                        }
                        GLOCombinedleth = StaticSloveAd.GetCombinedWavelength(NewaC1, NewaC2, dblGLOL1Fre, dblGLOL2Fre);
                        GLOCombinedLoef = StaticSloveAd.GetCombinedIoef(NewaC1, NewaC2, dblGLOL1Fre, dblGLOL2Fre);
                        observations[Dindex].GetPhaseModSdf(GLOCombinedLoef, Prn, basePosition, del, out startsd, out wide);
                        double fix_w_delay = ComputeAntennaCorrection(NewaC1, NewaC2, 2.99792458e8 / dblGLOL1Fre, 2.99792458e8 / dblGLOL2Fre, observations[Dindex].AEle[Prn], observations[Dindex].BEle[Prn]);


                        wide -= fix_w_delay;


                        d_ik[0] = startsd[0] - startRefGLO[0];
                        d_ik[1] = startsd[1] - startRefGLO[1];
                        d_ik[2] = startsd[2] - startRefGLO[2];


                        // The last term removes the wavelength difference between this satellite
                        // and the reference. It multiplies that difference by the combined
                        // reference ambiguity from ambiguityParams. When both channels share a
                        // frequency, the term is zero.
                        w_ik = GLOCombinedleth * (NewaC1 * observations[Dindex].L1[Prn] + NewaC2 * observations[Dindex].L2[Prn]) - wide - (RefGLOCombinedleth * (NewaC1 * observations[Dindex].L1[RefprnGLO] + NewaC2 * observations[Dindex].L2[RefprnGLO]) - WideStartRefGLO) - (GLOCombinedleth - RefGLOCombinedleth) * (NewaC1 * ambiguityParams[choosedSatellite[Prn][2]].RefSdAM1 + NewaC2 * ambiguityParams[choosedSatellite[Prn][2]].RefSdAM2);


                        if ((SolvModeUsed == StaticSloveMode.Lc))
                        {
                            // The GLO GCoff values follow the channel formulas. They leave GCoff1
                            // and GCoff2 changed, which is why the GPS and Compass Lc branches
                            // reset them.
                            GCoff1 = dblGLOL1Fre / (dblGLOL1Fre + dblGLOL2Fre);
                            GCoff2 = dblGLOL1Fre * dblGLOL2Fre / (dblGLOL1Fre * dblGLOL1Fre - dblGLOL2Fre * dblGLOL2Fre);
                            w_ik = w_ik - (0 + GCoff2 * Widefixedres.AmFixedList[choosedSatellite[Prn][1]].NCombinCalued) * GLOCombinedleth;
                        }
                        u[sindex] = GLOCombinedleth;
                    }
                    else if ((Prn > 67) && (Comexit))
                    {
                        // The Compass branch mirrors the GPS branch, using the E coefficients and
                        // Compass frequencies.
                        observations[Dindex].GetPhaseModSdf(CCombinedLoef, Prn, basePosition, del, out startsd, out wide);
                        double fix_w_delay = ComputeAntennaCorrection(NewaE1, NewaE2, CL1Waveleth, CL2Waveleth, observations[Dindex].AEle[Prn], observations[Dindex].BEle[Prn]);
                        wide -= fix_w_delay;
                        d_ik[0] = startsd[0] - startRefCom[0];
                        d_ik[1] = startsd[1] - startRefCom[1];
                        d_ik[2] = startsd[2] - startRefCom[2];

                        w_ik = CCombinedleth * (NewaE1 * observations[Dindex].L1[Prn] +
                        NewaE2 * observations[Dindex].L2[Prn]) - wide -
                            (CCombinedleth * (NewaE1 * observations[Dindex].L1[RefprnCom] + NewaE2 * observations[Dindex].L2[RefprnCom]) - WideStartRefCom);

                        if ((SolvModeUsed == StaticSloveMode.Lc))
                        {
                            // 0.5639 equals 1561.098/(1561.098+1207.14), the Compass form of
                            // f1/(f1+f2).
                            GCoff1 = 0.5639320029563932;
                            GCoff2 = 1.9232363106605321;
                            w_ik = w_ik - (0 + GCoff2 * Widefixedres.AmFixedList[choosedSatellite[Prn][1]].NCombinCalued) * CCombinedleth;
                        }
                        u[sindex] = CCombinedleth;
                    }
                    else
                    {
                        // Skipping here also skips the assignments below, leaving a zero row with
                        // zero weight.
                        continue;
                    }

                    // Every filled row gets unit weight, so P is the identity over rows that were
                    // filled.
                    P[sindex, sindex] = 1;
                    A[sindex, 0] = d_ik[0];
                    A[sindex, 1] = d_ik[1];
                    A[sindex, 2] = d_ik[2];
                    L[sindex, 0] = w_ik;
                    // GCoff1 is read after the branch, so it holds the value that branch just set
                    // for this row's system.
                    if (SolvModeUsed == StaticSloveMode.Lc)
                    {
                        u[sindex] = GCoff1 * u[sindex];
                    }


                }
                // A2 accumulates AᵀPA of every block, first-pass and L2 blocks alike.
                A2 = A2 + A.Transpose() * P * A;

                // The L, ambiguity index, wavelength and A entries are appended together. Index k
                // in each list therefore describes the same block.
                Llist.Add(L);
                // AmIndexlist keeps only the float ambiguity index (slot 0) for each row, in row
                // order.
                int[] AmIn = new int[choosedSatellite.Keys.Count];
                for (int sindex = 0; sindex < choosedSatellite.Keys.Count; sindex++)
                {
                    int Prn = choosedSatellite.Keys[sindex];
                    AmIn[sindex] = choosedSatellite[Prn][0];
                }
                AmIndexlist.Add(AmIn);
                WaveLenthlist.Add(u);
                Alist.Add(A);

                // L1L2 adds a second block for the same epoch and the same satellites, using pure
                // L2 weights (0, 1).
                if (SolvModeUsed == StaticSloveMode.L1L2)
                {
                    GPSOBSExit = false;
                    GLOOBSexit = false;
                    Comexit = false;
                    //每颗星按照公式验后的结果为改正数:
                    if (observations[Dindex].prnForSolve.Contains(RefprnGPS))
                    {
                        // 1.6469444444444445 equals (1575.42/1227.6)², the GPS L2 ionosphere
                        // factor on the same scale as the Compass constant.
                        double WCombinedLoef = 1.6469444444444445;
                        observations[Dindex].GetPhaseModSdf(WCombinedLoef, RefprnGPS, basePosition, del, out startRef, out WideStartRef);
                        cdelay = ComputeAntennaCorrection(0, 1, GL1Waveleth, GL2Waveleth, observations[Dindex].AEle[RefprnGPS], observations[Dindex].BEle[RefprnGPS]);
                        WideStartRef -= cdelay;
                        GPSOBSExit = true;
                    }

                    //GLO
                    if (observations[Dindex].prnForSolve.Contains(RefprnGLO))
                    {
                        double dblGLOL1Fre, dblGLOL2Fre;
                        dblGLOL1Fre = Constant.GetGloL1Fre(observations[Dindex].channel[RefprnGLO]);
                        dblGLOL2Fre = Constant.GetGloL2Fre(observations[Dindex].channel[RefprnGLO]);
                        // This RefGLOCombinedleth overwrites the first-pass value with the
                        // reference channel's L2 wavelength for the second block's GLO term.
                        RefGLOCombinedleth = StaticSloveAd.GetCombinedWavelength(0, 1, dblGLOL1Fre, dblGLOL2Fre);
                        double WCombinedLoef = StaticSloveAd.GetCombinedIoef(0, 1, dblGLOL1Fre, dblGLOL2Fre);

                        observations[Dindex].GetPhaseModSdf(WCombinedLoef, RefprnGLO, basePosition, del, out startRefGLO, out WideStartRefGLO);
                        cdelay = ComputeAntennaCorrection(0, 1, 2.99792458e8 / dblGLOL1Fre, 2.99792458e8 / dblGLOL2Fre, observations[Dindex].AEle[RefprnGLO], observations[Dindex].BEle[RefprnGLO]);
                        WideStartRefGLO -= cdelay;
                        GLOOBSexit = true;
                    }

                    if (observations[Dindex].prnForSolve.Contains(RefprnCom))
                    {
                        // 1.7032461936225223 equals (1575.42/1207.14)^2: the B2 ionosphere on the
                        // GPS L1 scale of GetCombinedIoef.
                        double WCombinedLoef = 1.7032461936225223;
                        observations[Dindex].GetPhaseModSdf(WCombinedLoef, RefprnCom, basePosition, del, out startRefCom, out WideStartRefCom);
                        cdelay = ComputeAntennaCorrection(0, 1, CL1Waveleth, CL2Waveleth, observations[Dindex].AEle[RefprnCom], observations[Dindex].BEle[RefprnCom]);
                        WideStartRefCom -= cdelay;
                        Comexit = true;
                    }
                    if ((GPSOBSExit == false) && (GLOOBSexit == false) && (Comexit == false))
                    {
                        continue;
                    }
                    // Fresh matrices are allocated, so the first-pass block already in the lists
                    // is not altered.
                    A = new Matrix(choosedSatellite.Keys.Count, Loctionnum);
                    L = new Matrix(choosedSatellite.Keys.Count, 1);
                    P = new Matrix(choosedSatellite.Keys.Count, choosedSatellite.Keys.Count);
                    u = new double[choosedSatellite.Keys.Count];


                    // Rows reuse the first pass's choosedSatellite, so row order and satellite set
                    // match the L1 block exactly.
                    for (int sindex = 0; sindex < choosedSatellite.Keys.Count; sindex++)
                    {
                        int Prn = choosedSatellite.Keys[sindex];
                        w_ik = 0;
                        if ((Prn < 35) && (GPSOBSExit))//对于GPS卫星
                        {
                            double WCombinedLoef = 1.6469444444444445;
                            // 0.24421021342456825 equals 2.99792458e8 / 1.2276e9, the same value
                            // as GL2Waveleth.
                            double fixwavelength = 0.24421021342456825;
                            observations[Dindex].GetPhaseModSdf(WCombinedLoef, Prn, basePosition, del, out startsd, out wide);
                            double fix_w_delay = ComputeAntennaCorrection(0, 1, GL1Waveleth, GL2Waveleth, observations[Dindex].AEle[Prn], observations[Dindex].BEle[Prn]);
                            wide -= fix_w_delay;
                            d_ik[0] = startsd[0] - startRef[0];
                            d_ik[1] = startsd[1] - startRef[1];
                            d_ik[2] = startsd[2] - startRef[2];

                            w_ik = fixwavelength * (0 * observations[Dindex].L1[Prn] +
                                1 * observations[Dindex].L2[Prn]) - wide -
                                (fixwavelength * (0 * observations[Dindex].L1[RefprnGPS] +
                                1 * observations[Dindex].L2[RefprnGPS]) - WideStartRef);

                            u[sindex] = fixwavelength;
                        }
                        else if ((Prn > 35) && (Prn < 67) && (GLOOBSexit))//GLO
                        {
                            double dblGLOL1Fre, dblGLOL2Fre;
                            dblGLOL1Fre = Constant.GetGloL1Fre(observations[Dindex].channel[Prn]);
                            dblGLOL2Fre = Constant.GetGloL2Fre(observations[Dindex].channel[Prn]);
                            double WCombinedLoef = StaticSloveAd.GetCombinedIoef(0, 1, dblGLOL1Fre, dblGLOL2Fre);
                            double fixwavelength = StaticSloveAd.GetCombinedWavelength(0, 1, dblGLOL1Fre, dblGLOL2Fre);
                            observations[Dindex].GetPhaseModSdf(WCombinedLoef, Prn, basePosition, del, out startsd, out wide);
                            double fix_w_delay = ComputeAntennaCorrection(0, 1, 2.99792458e8 / dblGLOL1Fre, 2.99792458e8 / dblGLOL2Fre, observations[Dindex].AEle[Prn], observations[Dindex].BEle[Prn]);
                            wide -= fix_w_delay;
                            d_ik[0] = startsd[0] - startRefGLO[0];
                            d_ik[1] = startsd[1] - startRefGLO[1];
                            d_ik[2] = startsd[2] - startRefGLO[2];


                            w_ik = fixwavelength * (0 * observations[Dindex].L1[Prn] + 1 * observations[Dindex].L2[Prn]) - wide - (RefGLOCombinedleth * (0 * observations[Dindex].L1[RefprnGLO] + 1 * observations[Dindex].L2[RefprnGLO]) - WideStartRefGLO) - (fixwavelength - RefGLOCombinedleth) * (0 * ambiguityParams[choosedSatellite[Prn][2]].RefSdAM1 + 1 * ambiguityParams[choosedSatellite[Prn][2]].RefSdAM2);
                            u[sindex] = fixwavelength;
                        }
                        else if ((Prn > 67) && (Comexit))
                        {
                            double WCombinedLoef = 1.7032461936225223;
                            // 0.2483493695843067 equals 2.99792458e8 / 1.20714e9, the same value
                            // as CL2Waveleth.
                            double fixwavelength = 0.2483493695843067;
                            observations[Dindex].GetPhaseModSdf(WCombinedLoef, Prn, basePosition, del, out startsd, out wide);
                            double fix_w_delay = ComputeAntennaCorrection(0, 1, CL1Waveleth, CL2Waveleth, observations[Dindex].AEle[Prn], observations[Dindex].BEle[Prn]);
                            wide -= fix_w_delay;

                            d_ik[0] = startsd[0] - startRefCom[0];
                            d_ik[1] = startsd[1] - startRefCom[1];
                            d_ik[2] = startsd[2] - startRefCom[2];

                            w_ik = fixwavelength * (0 * observations[Dindex].L1[Prn] +
                            1 * observations[Dindex].L2[Prn]) - wide -
                                (fixwavelength * (0 * observations[Dindex].L1[RefprnCom] + 1 * observations[Dindex].L2[RefprnCom]) - WideStartRefCom);
                            u[sindex] = fixwavelength;
                        }
                        else
                        {
                            continue;
                        }

                        P[sindex, sindex] = 1;
                        A[sindex, 0] = d_ik[0];
                        A[sindex, 1] = d_ik[1];
                        A[sindex, 2] = d_ik[2];
                        L[sindex, 0] = w_ik;
                    }
                    A2 = A2 + A.Transpose() * P * A;
                    Llist.Add(L);
                    AmIn = new int[choosedSatellite.Keys.Count];
                    for (int sindex = 0; sindex < choosedSatellite.Keys.Count; sindex++)
                    {
                        int Prn = choosedSatellite.Keys[sindex];
                        // L2 ambiguity indices are shifted by AmFloatList.Count. A float entry at
                        // index 4 with 10 float entries becomes 14, so L2 unknowns follow all L1
                        // ones.
                        AmIn[sindex] = choosedSatellite[Prn][0] + AmFloatList.Count;
                    }
                    AmIndexlist.Add(AmIn);
                    WaveLenthlist.Add(u);
                    Alist.Add(A);
                }
            }

            // True is returned even when every epoch was skipped and the lists are empty.
            return true;
        }


        /// <summary>
        /// 输出信息
        /// </summary>
        /// <param name="ProcessStr">进度字符串</param>
        /// <param name="InfoType">进度栏</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OutPutMessage(string ProcessStr, ProInfoType InfoType)
        {
            // When the flag is off, the message is dropped silently.
            if (this.isOutPutMsgOrStep)
            {
                // Each message is tagged as baseline-sourced with this baseline's LineName, so
                // receivers can tell which baseline posted it.
                ProcessInfoEventArgs proinfo = new ProcessInfoEventArgs(ProcessStr, InfoType, ProInfoSourceType.Baseline, Staticline.LineName);
                Staticline.ProDoc.PostProinfoMsg(proinfo);
            }
        }

        /// <summary>
        /// 输出解算步骤
        /// </summary>
        /// <param name="currentStep">当前步骤</param>
        /// <param name="totalSteps">总步骤</param>
        /// <param name="stepMsg">步骤描述</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OutPutSolveStep(int currentStep, int totalSteps, string stepMsg)
        {
            if (this.isOutPutMsgOrStep)
            {
                // The first ProStepEventArgs argument is always 1 here; currentStep, totalSteps
                // and stepMsg pass through unchanged.
                ProStepEventArgs stepInfo = new ProStepEventArgs(1, currentStep, totalSteps, stepMsg);
                Staticline.ProDoc.PostStepMsg(stepInfo);
            }
        }
        #endregion
    }
}
