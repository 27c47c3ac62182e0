/*
 * Solves a static baseline from double-differenced carrier phase once the integer ambiguities are
 * fixed, and writes the solution back into the supplied result and into the rover position. It
 * first attaches the fixed values to the GLONASS ambiguity records. It then picks linear
 * combination coefficients for the chosen mode and runs an iterated weighted least-squares fit of
 * three coordinate corrections over every usable epoch. Finally it turns the last correction and
 * its covariance into baseline components, precision figures and plane lengths. State is shared
 * through the instance fields Ambiguities, clonedParams, observations, solvePeriods, basePosition,
 * movStation and Staticline.
 */
using System;
using System.Collections.Generic;
using GPSData;
using Algorithm;
using QUADATIA.CoordLib;
using PostProcess;

namespace PostProcess
{
	public partial class StaticSloveAd_GLOSd
	{
		/// <summary>
		/// Returns false in four cases: the mode differs from sresult.SolveMode, Lc is asked for
		/// with no Lw fixed result, AmFixedList is empty, or the normal matrix cannot be inverted.
		/// Otherwise it iterates the fit on a clone of movStation, fills sresult, appends it to
		/// StaticResultList, moves movStation to the solved point and returns true.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool iFixSolve(StaticSloveMode SolvModeUsed, ref StaticSloveFixedResult sresult)
		{
			bool result;

			// Combination coefficients for the first and second frequency: k2/l2 apply to GPS
			// satellites, k3/l3 to GLONASS and k4/l4 to SatCmp satellites.
			double k2 = 0, k3 = 0, k4 = 0;
			double l2 = 0, l3 = 0, l4 = 0;

			// A mode mismatch returns false before any field is touched.
			if (SolvModeUsed != sresult.SolveMode)
			{
				result = false;
			}
			else
			{
				int i;
				// These codes are compared against Constant.GetSatSys results to route each PRN to
				// its system branch.
				const int SatGps = 0, SatGlo = 1, SatCmp = 2;
				// GLONASS FDMA 非整周模糊度点除
				#region
				if (Staticline.SolveConfig.UsedSystem[1] == 1)
				{
					// Walks backward so RemoveAt does not shift entries still to be visited. A
					// record matches a fixed entry only on equal Prn, StartIndex and EndIndex. A
					// match gets its fixed combined and second-frequency values added to its
					// reference single-difference values. Non-reference records with no match are
					// dropped. Reference records stay even when unmatched.
					for (int j = Ambiguities.Count - 1; j >= 0; j--)
					{
						int l;
						for (l = 0; l < sresult.AmFixedList.Count; l++)
						{
							if (Ambiguities[j].Prn == sresult.AmFixedList[l].Prn &&
								Ambiguities[j].StartIndex == sresult.AmFixedList[l].StartIndex && Ambiguities[j].EndIndex == sresult.AmFixedList[l].EndIndex)
							{
								Ambiguities[j].NCombinCalued = Ambiguities[j].refSdAmComValue + sresult.AmFixedList[l].NCombinCalued;
								Ambiguities[j].N2Calued = Ambiguities[j].refSdAmN2Value+sresult.AmFixedList[l].N2Calued;
								break;
							}
						}
						if (l == sresult.AmFixedList.Count && Ambiguities[j].isRef==false)
						{
							Ambiguities.RemoveAt(j);
						}
					}
				}
				#endregion

				// Fetched for every mode, but read only in Lc, where the Lw fixed ambiguities
				// enter the observation equation.
				StaticSloveFixedResult resr2 = Staticline.SolveResultManage.GetFixedResult(StaticSloveMode.Lw);
				// Mode table as (first, second) weights: L1 and L1L2 give (1,0), L2 gives (0,1),
				// Lw gives (1,-1) and Ln gives (1,1). An unlisted mode leaves every coefficient
				// zero.
				if (SolvModeUsed == StaticSloveMode.L1 || SolvModeUsed == StaticSloveMode.L1L2)
				{
					k2 = 1;
					l2 = 0;
					k3 = 1;
					l3 = 0;
					k4 = 1;
					l4 = 0;

				}
				else if (SolvModeUsed == StaticSloveMode.L2)
				{
					k2 = 0;
					l2 = 1;
					k3 = 0;
					l3 = 1;
					k4 = 0;
					l4 = 1;
				}
				else if (SolvModeUsed == StaticSloveMode.Lw)
				{
					k2 = 1;
					l2 = -1;
					k3 = 1;
					l3 = -1;
					k4 = 1;
					l4 = -1;
				}
				else if (SolvModeUsed == StaticSloveMode.Ln)
				{
					k2 = 1;
					l2 = 1;
					k3 = 1;
					l3 = 1;
					k4 = 1;
					l4 = 1;
				}
				else if (SolvModeUsed == StaticSloveMode.Lc)
				{
					// Lc subtracts Lw ambiguities, so it cannot proceed without them. k3/l3 are
					// set to zero here and filled per GLONASS satellite from its own channel
					// frequencies.
					if (resr2 == null) return false;
					k2 = 2.54572778016316;
					l2 = -1.983683984542722;
					k3 = 0;
					l3 = 0;
					k4 = 2.4871683136169254;
					l4 = -1.9232363106605321;
				}
				// Lc-only ambiguity weights; they are reassigned inside each system branch before
				// use.
				double k2_8 = 0.5620437956204379;
				double l2_8 = 1.983683984542722;
				// One wavelength and coefficient pair is computed for GPS (lw, k_w) and one for
				// SatCmp (lw8, k_w8) because their frequencies are fixed. The GLONASS counterparts
				// lw2 and ck6 are recomputed per satellite, since each channel has its own
				// frequencies.
				double lw = StaticSloveAd.GetCombinedWavelength(k2, l2, 1.57542e9, 1.2276e9);
				double lw2 = 0;
				double lw8 = StaticSloveAd.GetCombinedWavelength(k4, l4, 1.561098e9, 1.20714e9);
				double k_w = StaticSloveAd.GetCombinedIoef(k2, l2, 1.57542e9, 1.2276e9);
				double ck6 = 0;
				double k_w8 = StaticSloveAd.GetCombinedIoef(k4, l4, 1.561098e9, 1.20714e9);

				// All iterations move this copy; movStation is only overwritten after the loop
				// succeeds.
				Position.SpatialPosition np_new = movStation.Clone();

				Algorithm.Matrix CXX = new Algorithm.Matrix();
				int GPSRefPrn = -1, GLORefPrn = -1, CmpRefPrn = -1;

				// Residual scale for the robust weights. The first pass divides by 35.0, and each
				// later pass divides by the previous RMS. For example, a residual of 7 gives 0.2
				// on the first pass.
				double Qxx = 35.0;
				double rmsValue = 0.0;
				double AposteriVariance = 0.0;
				double scale = 0.0;
				int cmt = 0, outCount = 0;

				// At most ten passes. The loop stops early once the position correction is shorter
				// than 0.002.
				for (int k = 0; k < 10; k++)
				{

					if (sresult.AmFixedList.Count < 1)
					{
						return false;
					}
					// Per-ambiguity statistics are cleared every pass so they describe only the
					// final pass.
					for (i = 0; i < sresult.AmFixedList.Count; i++)
					{
						sresult.AmFixedList[i].CombinRms = 0;
						sresult.AmFixedList[i].L2Rms = 0;
						sresult.AmFixedList[i].RelatedCombinObsNum = 0;
						sresult.AmFixedList[i].RelatedL2ObsNum = 0;
						sresult.AmFixedList[i].DeletedCombinObsNum = 0;
						sresult.AmFixedList[i].DeletedL2ObsNum = 0;
					}
					for (i = 0; i < Ambiguities.Count; i++)
					{
						Ambiguities[i].CombinRms = 0;
						Ambiguities[i].L2Rms = 0;
						Ambiguities[i].RelatedCombinObsNum = 0;
						Ambiguities[i].RelatedL2ObsNum = 0;
						Ambiguities[i].DeletedCombinObsNum = 0;
						Ambiguities[i].DeletedL2ObsNum = 0;
					}

					// Recreated each pass so only the last pass's residuals are kept.
					sresult.Reslist = new ResidualList();

					cmt = 0;
					outCount = 0;
					rmsValue = 0;
					AposteriVariance = 0;
					// Three unknowns, the x, y and z corrections. CXX collects HᵀPH, Bn collects
					// HᵀPL and Xn collects HᵀL.
					int xnum = 3;
					CXX = new Algorithm.Matrix(xnum, xnum);
					Algorithm.Matrix Bn = new Algorithm.Matrix(xnum, 1);
					Algorithm.Matrix Xn = new Algorithm.Matrix(xnum, 1);

					// Each epoch belongs to the first solve period whose inclusive index range
					// contains it. Epochs outside every period, or in a period without any
					// reference satellite, are skipped.
					for (i = 0; i < observations.Count; i++)
					{
						int tj = -1;
						for (int j = 0; j < solvePeriods.Count; j++)
						{
							if (i >= solvePeriods[j].StartIndex && i <= solvePeriods[j].EndIndex)
							{
								tj = j;
								break;
							}
						}
						if (tj == -1)
						{
							continue;
						}
						if (solvePeriods[tj].RefSate == -1 && solvePeriods[tj].RefSateGlo == -1 && solvePeriods[tj].RefSateCmp == -1) continue;
						GPSRefPrn = solvePeriods[tj].RefSate;
						GLORefPrn = solvePeriods[tj].RefSateGlo;
						CmpRefPrn = solvePeriods[tj].RefSateCmp;

						// GPSRefPrn参考星卫星号
						// observations[i]用于解算的历元观测数据

						#region 计算卫星端相位改正数
						double[] PhaseCorR_2G_SD = new double[3];
						double PhaseCorN_2G_SD = 0;

						double[] PhaseCorR_8R_SD = new double[3];
						double PhaseCorN_8R_SD = 0;

						double[] PhaseCorR_6C_SD = new double[3];
						double PhaseCorN_6C_SD = 0;

						bool Is2gOk = false, Is8or2RrOk = false, Is6cOk = false;

						double[] PhaseCorR_Sat = new double[3];
						double PhaseCorN_Sat = 0;

						double PhaseAntR = 0;

						double lwGlo = 0, refK8 = 0, a2 = 0, a3 = 0, lwr = 0;
						int GLORms = -1;
						int GLOMs = -1;

						if (observations[i].prnForSolve.Contains(GPSRefPrn))
						{
							// GetPhaseModSdf yields a 3-vector and a scalar. Vector differences
							// between a satellite and its reference become the design row. The
							// scalar, reduced by the antenna term, is subtracted from the scaled
							// carrier.
							observations[i].GetPhaseModSdf(k_w, GPSRefPrn, basePosition, np_new, out PhaseCorR_2G_SD, out PhaseCorN_2G_SD);

							PhaseAntR = ComputeAntennaCorrection(k2, l2, 0.19029367279836487, 0.24421021342456825,
								observations[i].AEle[GPSRefPrn], observations[i].BEle[GPSRefPrn]);

							PhaseCorN_2G_SD -= PhaseAntR;
							Is2gOk = true;
						}
						if (observations[i].prnForSolve.Contains(GLORefPrn))
						{
							// Frequencies come from the reference satellite's channel. In Lc the
							// GLONASS weights are k3 = f1²/(f1²−f2²) and l3 = −f1·f2/(f1²−f2²).
							double f1 = Constant.GetGloL1Fre((int)observations[i].channel[GLORefPrn]);
							double f2 = Constant.GetGloL2Fre((int)observations[i].channel[GLORefPrn]);
							if (SolvModeUsed == StaticSloveMode.Lc)
							{
								l3 = -f1 * f2 / (f1 * f1 - f2 * f2);
								k3 = f1 * f1 / (f1 * f1 - f2 * f2);
							}
							ck6 = StaticSloveAd.GetCombinedIoef(k3, l3, f1, f2);
							observations[i].GetPhaseModSdf(
								ck6,
								GLORefPrn, basePosition, np_new, out PhaseCorR_8R_SD, out PhaseCorN_8R_SD);

							// GLONASS passes wavelength-style values derived from f1 and f2, where
							// the GPS and SatCmp branches pass fixed constants.
							PhaseAntR = ComputeAntennaCorrection(k3, l3, 2.99792458e8 / f1, 2.99792458e8 / f2,
								observations[i].AEle[GLORefPrn], observations[i].BEle[GLORefPrn]);

							PhaseCorN_8R_SD -= PhaseAntR;
							lwGlo = StaticSloveAd.GetCombinedWavelength(k3, l3, f1, f2);

							// The reference's values are saved because k3 and l3 are overwritten
							// by every non-reference GLONASS satellite later in this epoch.
							refK8 = f1 / (f1 + f2);
							a2 = f1 * f2 / (f1 * f1 - f2 * f2);
							a3 = k3;
							lwr = l3;

							// Locates the reference satellite's ambiguity covering this epoch. In
							// Lc a clonedParams entry must also exist before GLONASS observations
							// can be used.
							for (int j = 0; j < Ambiguities.Count; j++)
							{
								if (Ambiguities[j].Prn == GLORefPrn && i >= Ambiguities[j].StartIndex && i <= Ambiguities[j].EndIndex)
								{
									GLORms = j;
									break;
								}
							}
							if (SolvModeUsed == StaticSloveMode.Lc)
							{
								for (int j = 0; j < clonedParams.Count; j++)
								{
									if (clonedParams[j].Prn == GLORefPrn && i >= clonedParams[j].StartIndex && i <= clonedParams[j].EndIndex)
									{
										GLOMs = j;
										break;
									}
								}
								if (GLORms != -1 && GLOMs != -1)
								{
									Is8or2RrOk = true;
								}
							}
							else if (GLORms != -1)
							{
								Is8or2RrOk = true;
							}

						}
						if (observations[i].prnForSolve.Contains(CmpRefPrn))
						{
							observations[i].GetPhaseModSdf(k_w8, CmpRefPrn, basePosition, np_new, out PhaseCorR_6C_SD, out PhaseCorN_6C_SD);

							PhaseAntR = ComputeAntennaCorrection(k4, l4, 0.19203948631027648, 0.2483493695843067,
							observations[i].AEle[CmpRefPrn], observations[i].BEle[CmpRefPrn]);


							PhaseCorN_6C_SD -= PhaseAntR;
							Is6cOk = true;
						}
						// With no usable reference in any system, the epoch contributes nothing.
						if (!Is2gOk && !Is8or2RrOk && !Is6cOk)
						{
							continue;
						}

						#endregion

						// 求解每一历元项的单差观测值
						// 确定非参考星列表

						#region 确定可用于解算的卫星
						SortedList<int, int[]> P = new SortedList<int, int[]>();
						for (int j = 0; j < observations[i].prnForSolve.Count; j++)
						{
							int iprn = observations[i].prnForSolve[j];
							int SatType = Constant.GetSatSys(iprn);

							if (iprn == GPSRefPrn || iprn == GLORefPrn || iprn == CmpRefPrn) continue;

							int GpsAmListNum = -1, Glo2RAmListNum = -1, GpsAmFixListNum = -1, Glo8or2RFixedAmListNum = -1;

							// GPS and SatCmp satellites need a fixed ambiguity covering epoch i,
							// plus a ready reference in their own system. GLONASS satellites need
							// their own ambiguity and the reference's.
							if (SatType == SatGps || SatType == SatCmp)
							{
								for (int j2 = 0; j2 < sresult.AmFixedList.Count; j2++)
								{
									if (sresult.AmFixedList[j2].Prn == iprn && i >= sresult.AmFixedList[j2].StartIndex && i <= sresult.AmFixedList[j2].EndIndex)
									{
										GpsAmListNum = j2;
										break;
									}
								}
								if ((GpsAmListNum == -1) ||
								  ((SatType == SatGps && Is2gOk == false) ||
								   (SatType == SatCmp && Is6cOk == false)))
								{
									continue;
								}
							}
							else if (SatType == SatGlo)
							{
								for (int j2 = 0; j2 < Ambiguities.Count; j2++)
								{
									if (Ambiguities[j2].Prn == iprn &&
										i >= Ambiguities[j2].StartIndex && i <= Ambiguities[j2].EndIndex)
									{
										Glo2RAmListNum = j2;
										break;
									}
								}
								if (Glo2RAmListNum == -1 || GLORms == -1)
								{
									continue;
								}
							}

							// Lc also needs the matching Lw fixed entry for GPS and SatCmp, and
							// the clonedParams entries for GLONASS.
							if (SolvModeUsed == StaticSloveMode.Lc)
							{
								if (SatType == SatGps || SatType == SatCmp)
								{
									for (int j2 = 0; j2 < resr2.AmFixedList.Count; j2++)
									{
										if (resr2.AmFixedList[j2].Prn == iprn && i >= resr2.AmFixedList[j2].StartIndex && i <= resr2.AmFixedList[j2].EndIndex)
										{
											GpsAmFixListNum = j2;
											break;
										}
									}
									if (GpsAmFixListNum == -1) continue;
								}
								if (SatType == SatGlo)
								{
									for (int j2 = 0; j2 < clonedParams.Count; j2++)
									{
										if (clonedParams[j2].Prn == iprn &&
											i >= clonedParams[j2].StartIndex && i <= clonedParams[j2].EndIndex)
										{
											Glo8or2RFixedAmListNum = j2;
											break;
										}
									}
									if (Glo8or2RFixedAmListNum == -1 || GLOMs == -1) continue;
								}
							}

							int[] tmpInt = { GpsAmListNum, GpsAmFixListNum, GLORms, Glo2RAmListNum, GLOMs, Glo8or2RFixedAmListNum };
							P.Add(iprn, tmpInt);

						}
						#endregion

						// Rows skipped later stay all zero in H, L and Pm, so they add nothing to
						// the normal equations.
						int dim = P.Keys.Count;

						Matrix H = new Matrix(dim, xnum);
						Matrix L = new Matrix(dim, 1);
						Matrix Pm = new Matrix(dim, dim);
						scale = 0;
						double[] tmpR = new double[3];
						double sdCarSd = 0;


						#region L2等观测值 除周伸步骤
						for (int j = 0; j < dim; j++)
						{
							int iprn = P.Keys[j];
							int SatType = Constant.GetSatSys(iprn);

							if (SatType == SatGps && Is2gOk)
							{
								observations[i].GetPhaseModSdf(k_w, iprn, basePosition, np_new, out PhaseCorR_Sat, out PhaseCorN_Sat);

								PhaseAntR = ComputeAntennaCorrection(k2, l2, 0.19029367279836487, 0.24421021342456825,
								observations[i].AEle[iprn], observations[i].BEle[iprn]);

								PhaseCorN_Sat -= PhaseAntR;
								tmpR[0] = PhaseCorR_Sat[0] - PhaseCorR_2G_SD[0];
								tmpR[1] = PhaseCorR_Sat[1] - PhaseCorR_2G_SD[1];
								tmpR[2] = PhaseCorR_Sat[2] - PhaseCorR_2G_SD[2];
								// Single-differenced scaled carrier minus the model scalar. The
								// fixed ambiguity is then removed in length units. For example,
								// NCombinCalued 3 with lw 0.2 subtracts 0.6.
								sdCarSd =
									lw * (k2 * observations[i].L1[iprn] + l2 * observations[i].L2[iprn])
									- PhaseCorN_Sat - (lw * (k2 * observations[i].L1[GPSRefPrn] + l2 * observations[i].L2[GPSRefPrn]) - PhaseCorN_2G_SD);

								if (SolvModeUsed == StaticSloveMode.Lc)
								{
									k2_8 = 0.5620437956204379;
									l2_8 = 1.983683984542722;
									// Lc removes a weighted mix of this mode's fixed value and the
									// Lw fixed value for the same satellite.
									sdCarSd -= (k2_8 * sresult.AmFixedList[P[iprn][0]].NCombinCalued + l2_8 * resr2.AmFixedList[P[iprn][1]].NCombinCalued) * (double)lw;
								}
								else
								{
									sdCarSd -= sresult.AmFixedList[P[iprn][0]].NCombinCalued * (double)lw;
								}
								scale = lw;
							}
							else if (SatType == SatGlo && Is8or2RrOk)
							{
								double f1 = Constant.GetGloL1Fre((int)observations[i].channel[iprn]);
								double f2 = Constant.GetGloL2Fre((int)observations[i].channel[iprn]);
								if (SolvModeUsed == StaticSloveMode.Lc)
								{
									l3 = -f1 * f2 / (f1 * f1 - f2 * f2);
									k3 = f1 * f1 / (f1 * f1 - f2 * f2);
								}
								lw2 = StaticSloveAd.GetCombinedWavelength(k3, l3, f1, f2);
								ck6 = StaticSloveAd.GetCombinedIoef(k3, l3, f1, f2);

								observations[i].GetPhaseModSdf(
									ck6,
									iprn, basePosition, np_new, out PhaseCorR_Sat, out PhaseCorN_Sat);

								PhaseAntR = ComputeAntennaCorrection(k3, l3, 2.99792458e8 / f1, 2.99792458e8 / f2,
								observations[i].AEle[iprn], observations[i].BEle[iprn]);


								PhaseCorN_Sat -= PhaseAntR;

								tmpR[0] = PhaseCorR_Sat[0] - PhaseCorR_8R_SD[0];
								tmpR[1] = PhaseCorR_Sat[1] - PhaseCorR_8R_SD[1];
								tmpR[2] = PhaseCorR_Sat[2] - PhaseCorR_8R_SD[2];

								// Satellite and reference use different wavelengths (lw2 vs
								// lwGlo), so each side keeps its own coefficients.
								sdCarSd = lw2 * (k3 * observations[i].L1[iprn] + l3 * observations[i].L2[iprn]) - PhaseCorN_Sat - (lwGlo * (a3 * observations[i].L1[GLORefPrn] + lwr * observations[i].L2[GLORefPrn]) - PhaseCorN_8R_SD);
								if (SolvModeUsed == StaticSloveMode.Lc)
								{
									k2_8 = f1 / (f1 + f2);
									l2_8 = f1 * f2 / (f1 * f1 - f2 * f2);
									// Lc subtracts each side's ambiguity at its own wavelength:
									// Ambiguities entries weighted by k2_8 and refK8, and
									// clonedParams entries weighted by l2_8 and a2.
									sdCarSd = sdCarSd - (lw2 * k2_8 * Ambiguities[P[iprn][3]].NCombinCalued - refK8 * lwGlo * Ambiguities[P[iprn][2]].NCombinCalued) - (lw2 * l2_8 * clonedParams[P[iprn][5]].NCombinCalued - lwGlo * a2 * clonedParams[P[iprn][4]].NCombinCalued);

								}
								else
								{
									// Each ambiguity is scaled by its own wavelength instead of
									// differencing integers first.
									sdCarSd -= (Ambiguities[P[iprn][3]].NCombinCalued * (double)lw2 - Ambiguities[P[iprn][2]].NCombinCalued * (double)lwGlo);
								}
								scale = lw2;
							}
							else if (SatType == SatCmp && Is6cOk)
							{
								observations[i].GetPhaseModSdf(
									k_w8,
									iprn, basePosition, np_new, out PhaseCorR_Sat, out PhaseCorN_Sat);

								PhaseAntR = ComputeAntennaCorrection(k4, l4, 0.19203948631027648, 0.2483493695843067,
								observations[i].AEle[iprn], observations[i].BEle[iprn]);


								PhaseCorN_Sat -= PhaseAntR;

								tmpR[0] = PhaseCorR_Sat[0] - PhaseCorR_6C_SD[0];
								tmpR[1] = PhaseCorR_Sat[1] - PhaseCorR_6C_SD[1];
								tmpR[2] = PhaseCorR_Sat[2] - PhaseCorR_6C_SD[2];
								sdCarSd =
									lw8 * (k4 * observations[i].L1[iprn] + l4 * observations[i].L2[iprn])
									- PhaseCorN_Sat - (lw8 * (k4 * observations[i].L1[CmpRefPrn] + l4 * observations[i].L2[CmpRefPrn]) - PhaseCorN_6C_SD);
								if (SolvModeUsed == StaticSloveMode.Lc)
								{
									k2_8 = 0.5639320029563932;
									l2_8 = 1.9232363106605321;
									sdCarSd -= (k2_8 * sresult.AmFixedList[P[iprn][0]].NCombinCalued + l2_8 * resr2.AmFixedList[P[iprn][1]].NCombinCalued) * (double)lw8;
								}
								else
								{
									sdCarSd -= sresult.AmFixedList[P[iprn][0]].NCombinCalued * (double)lw8;
								}
								scale = lw8;
							}
							#endregion
							else
							{
								continue;
							}

							// The residual scaled by Qxx goes to CalPxishu_Yang with 3 and the
							// configured tolerance. A zero weight rejects the observation: it is
							// counted in outCount and the Deleted counter, and its row stays zero.
							double temp1 = sdCarSd / Qxx;
							double GrossErrorTolerance = Staticline.SolveConfig.GrossErrorTolerance;
							Pm[j, j] = 1.0 * Constant.CalPxishu_Yang(temp1, 3, GrossErrorTolerance);

							if (Pm[j, j] == 0)
							{
								outCount++;
								if (SatType == SatGps || SatType == SatCmp)
								{
									sresult.AmFixedList[P[iprn][0]].DeletedCombinObsNum++;
								}
								else if (SatType == SatGlo)
								{
									Ambiguities[P[iprn][3]].DeletedCombinObsNum++;
								}
								continue;
							}
							// Accepted rows feed the raw and weighted sums of squares. cmt counts
							// accepted rows across both frequency passes of every epoch.
							rmsValue += sdCarSd * sdCarSd;
							AposteriVariance += sdCarSd * Pm[j, j] * sdCarSd;
							H[j, 0] = tmpR[0];
							H[j, 1] = tmpR[1];
							H[j, 2] = tmpR[2];
							L[j, 0] = sdCarSd;
							cmt++;


							//解算失败卫星不保留残差数据
							if (SatType == SatGps || SatType == SatCmp)
							{
								sresult.AmFixedList[P[iprn][0]].RelatedCombinObsNum++;
								sresult.AmFixedList[P[iprn][0]].CombinRms += sdCarSd * sdCarSd;
							}
							else if (SatType == SatGlo)
							{
								// A GLONASS row counts toward both the reference and the satellite
								// ambiguity, but its squared residual is credited only to the
								// satellite.
								Ambiguities[P[iprn][2]].RelatedCombinObsNum++;
								Ambiguities[P[iprn][3]].RelatedCombinObsNum++;
								Ambiguities[P[iprn][3]].CombinRms += sdCarSd * sdCarSd;
							}
							// Residual type 0 marks the combination pass; 730 adds type 1 for the
							// second-frequency pass.
							sresult.Reslist.AddResidual(0, iprn, observations[i].EpochTime, sdCarSd);

						}
						#region 整合

						// The epoch's rows are folded into the running normal equations before the
						// optional second pass reuses H, L and Pm.
						CXX += H.Transpose() * Pm * H;
						Bn += H.Transpose() * Pm * L;
						Xn += H.Transpose() * L;
						#endregion

						#region L2观测值参与计算
						// L1L2 adds a second set of rows from the second frequency alone, weight
						// (0,1), over the same PRNs in P. Reference flags are rebuilt with
						// second-frequency corrections. If none is ready, only the first pass of
						// this epoch counts.
						if (SolvModeUsed == StaticSloveMode.L1L2)
						{
							Is2gOk = false;
							Is8or2RrOk = false;
							Is6cOk = false;
							if (observations[i].prnForSolve.Contains(GPSRefPrn))
							{
								// GPS uses a fixed coefficient for the second-frequency model
								// call. GLONASS derives its coefficient from the channel
								// frequencies through GetCombinedIoef.
								double k1_f2_f1_p = 1.6469444444444445;
								observations[i].GetPhaseModSdf(k1_f2_f1_p, GPSRefPrn, basePosition, np_new, out PhaseCorR_2G_SD, out PhaseCorN_2G_SD);

								PhaseAntR = ComputeAntennaCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
								observations[i].AEle[GPSRefPrn], observations[i].BEle[GPSRefPrn]);


								PhaseCorN_2G_SD -= PhaseAntR;
								Is2gOk = true;
							}
							if (observations[i].prnForSolve.Contains(GLORefPrn))
							{
								double f1_k = Constant.GetGloL1Fre((int)observations[i].channel[GLORefPrn]);
								double f2_k = Constant.GetGloL2Fre((int)observations[i].channel[GLORefPrn]);

								double k1_f2_f1 = StaticSloveAd.GetCombinedIoef(0, 1, f1_k, f2_k);

								observations[i].GetPhaseModSdf(k1_f2_f1, GLORefPrn, basePosition, np_new, out PhaseCorR_8R_SD, out PhaseCorN_8R_SD);

								PhaseAntR = ComputeAntennaCorrection(0, 1, 2.99792458e8 / f1_k, 2.99792458e8 / f2_k,
									observations[i].AEle[GLORefPrn], observations[i].BEle[GLORefPrn]);


								PhaseCorN_8R_SD -= PhaseAntR;
								lwGlo = StaticSloveAd.GetCombinedWavelength(0, 1, f1_k, f2_k);
								for (int j = 0; j < Ambiguities.Count; j++)
								{
									if (Ambiguities[j].Prn == GLORefPrn && i >= Ambiguities[j].StartIndex && i <= Ambiguities[j].EndIndex)
									{
										GLORms = j;
										break;
									}
								}
								if (GLORms != -1)
								{
									Is8or2RrOk = true;
								}
							}
							if (observations[i].prnForSolve.Contains(CmpRefPrn))
							{
								double sd1 = 1.7032461936225223;
								observations[i].GetPhaseModSdf(sd1, CmpRefPrn, basePosition, np_new, out PhaseCorR_6C_SD, out PhaseCorN_6C_SD);

								PhaseAntR = ComputeAntennaCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
									observations[i].AEle[CmpRefPrn], observations[i].BEle[CmpRefPrn]);


								PhaseCorN_6C_SD -= PhaseAntR;
								Is6cOk = true;
							}
							if (!Is2gOk && !Is8or2RrOk && !Is6cOk)
							{
								continue;
							}




							//================第二频率 第三个过程
							H = new Matrix(dim, xnum);
							L = new Matrix(dim, 1);
							Pm = new Matrix(dim, dim);

							#region 回代
							for (int j = 0; j < dim; j++)
							{
								int iprn = P.Keys[j];
								int SatType = Constant.GetSatSys(iprn);
								if (SatType == SatGps && Is2gOk)
								{
									double sd_k = 1.6469444444444445;
									double sd2 = 0.24421021342456825;
									observations[i].GetPhaseModSdf(
										sd_k,
										iprn, basePosition, np_new, out PhaseCorR_Sat, out PhaseCorN_Sat);

									PhaseAntR = ComputeAntennaCorrection(0, 1, 0.19029367279836487, 0.24421021342456825,
									observations[i].AEle[iprn], observations[i].BEle[iprn]);

									PhaseCorN_Sat -= PhaseAntR;
									tmpR[0] = PhaseCorR_Sat[0] - PhaseCorR_2G_SD[0];
									tmpR[1] = PhaseCorR_Sat[1] - PhaseCorR_2G_SD[1];
									tmpR[2] = PhaseCorR_Sat[2] - PhaseCorR_2G_SD[2];
									sdCarSd =
										sd2 * (0 * observations[i].L1[iprn] + 1 * observations[i].L2[iprn])
										- PhaseCorN_Sat - (sd2 * (0 * observations[i].L1[GPSRefPrn] + 1 * observations[i].L2[GPSRefPrn]) - PhaseCorN_2G_SD);
									// Second-frequency ambiguity N2Calued, scaled by the same
									// constant used for the observation.
									sdCarSd -= sresult.AmFixedList[P[iprn][0]].N2Calued * (double)sd2;
									scale = sd2;
								}
								else if (SatType == SatGlo && Is8or2RrOk)
								{
									double f1_k = Constant.GetGloL1Fre((int)observations[i].channel[iprn]);
									double f2_k = Constant.GetGloL2Fre((int)observations[i].channel[iprn]);

									double k1_f2_f1 = StaticSloveAd.GetCombinedIoef(0, 1, f1_k, f2_k);
									double lwGlo2 = StaticSloveAd.GetCombinedWavelength(0, 1, f1_k, f2_k);

									observations[i].GetPhaseModSdf(k1_f2_f1, iprn, basePosition,
										np_new, out PhaseCorR_Sat, out PhaseCorN_Sat);

									PhaseAntR = ComputeAntennaCorrection(0, 1, 2.99792458e8 / f1_k, 2.99792458e8 / f2_k,
									observations[i].AEle[iprn], observations[i].BEle[iprn]);


									PhaseCorN_Sat -= PhaseAntR;


									tmpR[0] = PhaseCorR_Sat[0] - PhaseCorR_8R_SD[0];
									tmpR[1] = PhaseCorR_Sat[1] - PhaseCorR_8R_SD[1];
									tmpR[2] = PhaseCorR_Sat[2] - PhaseCorR_8R_SD[2];

									sdCarSd = lwGlo2 * (0 * observations[i].L1[iprn] +
										1 * observations[i].L2[iprn])
										- PhaseCorN_Sat
										- (lwGlo * (0 * observations[i].L1[GLORefPrn] +
										1 * observations[i].L2[GLORefPrn]) - PhaseCorN_8R_SD);
									// As in the first pass, the satellite and reference
									// ambiguities are scaled by their own second-frequency
									// wavelengths.
									sdCarSd -= Ambiguities[P[iprn][3]].N2Calued * (double)lwGlo2 - Ambiguities[P[iprn][2]].N2Calued * (double)lwGlo;
									scale = lwGlo2;

								}
								else if (SatType == SatCmp && Is6cOk)
								{
									double sd1 = 1.7032461936225223;
									double sd2 = 0.2483493695843067;
									observations[i].GetPhaseModSdf(sd1, iprn, basePosition,
										np_new, out PhaseCorR_Sat, out PhaseCorN_Sat);

									PhaseAntR = ComputeAntennaCorrection(0, 1, 0.19203948631027648, 0.2483493695843067,
									observations[i].AEle[iprn], observations[i].BEle[iprn]);


									PhaseCorN_Sat -= PhaseAntR;


									tmpR[0] = PhaseCorR_Sat[0] - PhaseCorR_6C_SD[0];
									tmpR[1] = PhaseCorR_Sat[1] - PhaseCorR_6C_SD[1];
									tmpR[2] = PhaseCorR_Sat[2] - PhaseCorR_6C_SD[2];

									sdCarSd = sd2 * (0 * observations[i].L1[iprn] +
										1 * observations[i].L2[iprn])
										- PhaseCorN_Sat
										- (sd2 * (0 * observations[i].L1[CmpRefPrn]
										+ 1 * observations[i].L2[CmpRefPrn]) - PhaseCorN_6C_SD);
									sdCarSd -= sresult.AmFixedList[P[iprn][0]].N2Calued * (double)sd2;
									scale = sd2;
								}
								else
								{
									continue;
								}

								// Same robust weighting as the first pass. Rejections are tallied
								// in the second-frequency counters.
								double temp1 = sdCarSd / Qxx;
								double GrossErrorTolerance = Staticline.SolveConfig.GrossErrorTolerance;
								Pm[j, j] = 1.0 * Constant.CalPxishu_Yang(temp1, 3, GrossErrorTolerance);
								if (Pm[j, j] == 0)
								{
									outCount++;
									if (SatType == SatGps || SatType == SatCmp)
									{
										sresult.AmFixedList[P[iprn][0]].DeletedL2ObsNum++;
									}
									else if (SatType == SatGlo)
									{
										Ambiguities[P[iprn][3]].DeletedL2ObsNum++;
									}
									continue;
								}
								rmsValue += sdCarSd * sdCarSd;
								AposteriVariance += sdCarSd * Pm[j, j] * sdCarSd;
								H[j, 0] = tmpR[0];
								H[j, 1] = tmpR[1];
								H[j, 2] = tmpR[2];
								L[j, 0] = sdCarSd;
								cmt++;

								//解算失败卫星不保留残差数据
								if (SatType == SatGps || SatType == SatCmp)
								{
									sresult.AmFixedList[P[iprn][0]].RelatedL2ObsNum++;
									sresult.AmFixedList[P[iprn][0]].L2Rms += sdCarSd * sdCarSd;
								}
								else if (SatType == SatGlo)
								{
									Ambiguities[P[iprn][2]].RelatedL2ObsNum++;
									Ambiguities[P[iprn][3]].RelatedL2ObsNum++;
									Ambiguities[P[iprn][3]].L2Rms += sdCarSd * sdCarSd;
								}
								// Type 1 marks second-frequency residuals.
								sresult.Reslist.AddResidual(1, iprn, observations[i].EpochTime, sdCarSd);

							}
							#endregion

							#region 整合

							CXX += H.Transpose() * Pm * H;
							Bn += H.Transpose() * Pm * L;
							Xn += H.Transpose() * L;
							#endregion

						}
						#endregion
					}

					// Each RMS becomes sqrt(sum of squares / accepted count). For example, 0.0008
					// over 2 observations gives 0.02. -99.99 marks an ambiguity with no accepted
					// observation.
					for (i = sresult.AmFixedList.Count - 1; i >= 0; i--)
					{
						if (sresult.AmFixedList[i].RelatedCombinObsNum > 0)
						{
							sresult.AmFixedList[i].CombinRms =
								Math.Sqrt(sresult.AmFixedList[i].CombinRms / sresult.AmFixedList[i].RelatedCombinObsNum);
						}
						else
						{
							sresult.AmFixedList[i].CombinRms = -99.99;
						}
						if (SolvModeUsed == StaticSloveMode.L1L2)
						{
							if (sresult.AmFixedList[i].RelatedL2ObsNum > 0)
							{
								sresult.AmFixedList[i].L2Rms =
									Math.Sqrt(sresult.AmFixedList[i].L2Rms / sresult.AmFixedList[i].RelatedL2ObsNum);
							}
							else
							{
								sresult.AmFixedList[i].L2Rms = -99.99;
							}
						}
					}
					for (i = Ambiguities.Count - 1; i >= 0; i--)
					{
						if (Ambiguities[i].RelatedCombinObsNum > 0)
						{
							Ambiguities[i].CombinRms =
								Math.Sqrt(Ambiguities[i].CombinRms / Ambiguities[i].RelatedCombinObsNum);
						}
						else
						{
							Ambiguities[i].CombinRms = -99.99;
						}
						if (SolvModeUsed == StaticSloveMode.L1L2)
						{
							if (Ambiguities[i].RelatedL2ObsNum > 0)
							{
								Ambiguities[i].L2Rms =
									Math.Sqrt(Ambiguities[i].L2Rms / Ambiguities[i].RelatedL2ObsNum);
							}
							else
							{
								Ambiguities[i].L2Rms = -99.99;
							}
						}
					}

					Algorithm.Matrix Daa = new Algorithm.Matrix();
					try
					{
						// Inverting fails, and the method returns false, when accepted rows do not
						// constrain all three coordinates.
						Matrix CXX_1 = CXX.InvertGaussJordan();
						Daa = CXX_1 * Bn;

						// Corrections are applied to the clone, and the next pass relinearises
						// about the moved point.
						np_new.x += Daa[0, 0];
						np_new.y += Daa[1, 0];
						np_new.z += Daa[2, 0];
						double linelength = Math.Sqrt(Daa[0, 0] * Daa[0, 0] + Daa[1, 0] * Daa[1, 0] + Daa[2, 0] * Daa[2, 0]);

						// Sigma0 = sqrt((ΣvPv − Bnᵀ·Δ)/(cmt−3)), with three unknowns removed from
						// the degrees of freedom.
						AposteriVariance -= (Bn.Transpose() * Daa)[0, 0];
						AposteriVariance = Math.Sqrt(AposteriVariance / (cmt - 3));

						// CXX now holds the scaled covariance. The next pass rebuilds it, so after
						// the loop it is the last pass's covariance.
						CXX = CXX_1 * AposteriVariance * AposteriVariance;//Propagation of uncertainty

						// The unweighted RMS becomes next pass's Qxx, which tightens the robust
						// weights as the fit improves.
						rmsValue -= (Xn.Transpose() * Daa)[0, 0];
						rmsValue = Math.Sqrt(rmsValue / cmt);
						Qxx = rmsValue;

						if (linelength < 0.002)
						{
							break;
						}
					}
					catch (Exception)
					{
						return false;
					}
				}
				// Baseline components run from the base to the solved point, and DXYZ copies the
				// final covariance.
				sresult.DX = np_new.x - basePosition.x;
				sresult.DY = np_new.y - basePosition.y;
				sresult.DZ = np_new.z - basePosition.z;
				sresult.DXYZ = new Matrix(3, 3);
				for (i = 0; i < 3; i++)
				{
					for (int j = 0; j < 3; j++)
					{
						sresult.DXYZ[i, j] = CXX[i, j];
					}
				}

				Position.GeoPosition tmpgpos = np_new.ConvertToGeoPosition();
				Matrix T1 = Position.PositionTransform.GetXYZToxyHDiffMatrix(tmpgpos);
				// The XYZ covariance is transformed with T1, built at the solved point, as
				// T1·DXYZ·T1ᵀ.
				sresult.DxyH = T1 * sresult.DXYZ * T1.Transpose();

				// StdPos is the square root of the covariance trace. RalitiveError is in parts per
				// million: 0.005 over a length of 1000 gives 5. StdLength propagates only the
				// diagonal variances along the baseline direction cosines.
				sresult.StdPos = Math.Sqrt(sresult.DXYZ[0, 0] + sresult.DXYZ[1, 1] + sresult.DXYZ[2, 2]);
				sresult.Linelength = Math.Sqrt(sresult.DX * sresult.DX + sresult.DY * sresult.DY + sresult.DZ * sresult.DZ);
				sresult.RalitiveError = sresult.StdPos / sresult.Linelength * 1000000;
				sresult.StdLength = Math.Sqrt(sresult.DX * sresult.DX / sresult.Linelength / sresult.Linelength * sresult.DXYZ[0, 0] +
											  sresult.DY * sresult.DY / sresult.Linelength / sresult.Linelength * sresult.DXYZ[1, 1] +
											  sresult.DZ * sresult.DZ / sresult.Linelength / sresult.Linelength * sresult.DXYZ[2, 2]);

				Position.PlanePosition pp1 = new Position.PlanePosition();
				Position.PlanePosition pp2 = new Position.PlanePosition();
				Position.GeoPosition gp1 = basePosition.ConvertToGeoPosition();

				// Both ends are projected with the project datum and parameters. The horizontal
				// length removes the plane height difference by Pythagoras: length 5 with height
				// difference 3 gives 4.
				Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, gp1.b, gp1.l, gp1.h, ref pp1.n, ref pp1.e, ref pp1.u);
				Coord.BLHtoxyh(Staticline.ProDoc.ProInfo.myDatumPar, Staticline.ProDoc.ProInfo.myTempPar, tmpgpos.b, tmpgpos.l, tmpgpos.h, ref pp2.n, ref pp2.e, ref pp2.u);
				sresult.Linelength_Hori = Math.Sqrt(sresult.Linelength * sresult.Linelength - (pp2.u - pp1.u) * (pp2.u - pp1.u));
				sresult.LineH = pp2.u - pp1.u;

				// Degrees of freedom: accepted rows minus the three coordinates.
				sresult.nFree = cmt - 3;

				// Uses the GPS wavelength and weights whatever systems contributed. In L1 mode
				// sqrt(k2²+l2²) is 1, so j3 = PhaseStd·lw·2.
				double j3 = Staticline.SolveConfig.PhaseStd * (double)lw * 2.0 * Math.Sqrt(k2 * k2 + l2 * l2);
				sresult.FCB = AposteriVariance * AposteriVariance / (j3 * j3);

				sresult.Rms = rmsValue;
				// The result is stored, then movStation is set to base plus baseline, which is the
				// solved point np_new.
				Staticline.SolveResultManage.StaticResultList.Add(sresult);
				movStation.x = basePosition.x + sresult.DX;
				movStation.y = basePosition.y + sresult.DY;
				movStation.z = basePosition.z + sresult.DZ;
				result = true;
			}
			return result;
		}
	}
}
