/*
 * Estimates the rover position relative to a fixed base from L1 and/or L2 carrier phase by
 * iterative weighted least squares on between-epoch changes of single-differenced residuals. For
 * each epoch inside a solve period, every satellite's observed-minus-modelled phase is differenced
 * against that period's reference satellite of its group and compared with the value from the
 * immediately preceding epoch. Each accepted change adds one row to a 3×3 normal system, which may
 * also take an a-priori position constraint. The system is solved and the position updated until
 * the step is tiny or ten passes are done. The final covariance and derived baseline statistics
 * are appended to the result list, and the rover coordinates are overwritten.
 */
using Algorithm;
using System;
using System.Runtime.CompilerServices;

namespace PostProcess
{
	public partial class StaticSloveAd_GLOSd
	{
		/// <summary>
		/// Returns false when the normal matrix cannot be inverted, when any exception is raised,
		/// or when three or fewer observations are accepted in a pass. On success it adds one
		/// StaticSloveTriResult and moves movStation to base plus the solved baseline.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool iTripSolve()
		{
			// Per-satellite memory of the previous epoch, indexed by prn, so prn must be below
			// 135. Column 0 holds the epoch index (−1 means none), columns 1–3 the direction
			// difference and column 4 the phase difference. There is one table per frequency.
			double[,] previousL1 = new double[135, 5];
			double[,] previousL2 = new double[135, 5];
			// A-priori sigma used to scale the constraint and the variance factor. For example,
			// PhaseStd 0.01 gives 0.01 × 0.19029 × 2 × 1.41421 ≈ 0.00538.
			double sigma0 = this.Staticline.SolveConfig.PhaseStd * 0.19029367279836487 * 2.0 * Math.Sqrt(2.0);
			// Works on a clone so that a failed solve leaves movStation untouched; it is written
			// back only after success.
			Position.SpatialPosition position = this.movStation.Clone();
			Matrix covariance = new Matrix();
			int refGps = -1;
			int refGlo = -1;
			int refCmp = -1;
			// Divisor that normalises each change before robust weighting. It starts at 35 and is
			// replaced after every pass by the RMS of that pass, so weighting tightens as the
			// solution converges.
			double scale = 35.0;
			double sumSquares = 0.0;
			double weightedSumSquares = 0.0;
			int usedCount = 0;
			int rejectedCount = 0;
			// At most ten Gauss–Newton style passes. The sums and matrices are rebuilt from
			// scratch each pass around the updated position.
			for (int iteration = 0; iteration < 10; iteration++)
			{
				usedCount = 0;
				rejectedCount = 0;
				sumSquares = 0.0;
				weightedSumSquares = 0.0;
				Matrix normal = new Matrix(3, 3);
				Matrix weightedRhs = new Matrix(3, 1);
				Matrix rhs = new Matrix(3, 1);
				Matrix design = new Matrix(1, 3);
				Matrix residual = new Matrix(1, 1);
				Matrix weight = new Matrix(1, 1);
				// Tracks the period of the previous processed epoch so the previous-epoch tables
				// are cleared when a new period starts.
				int lastPeriod = -1;
				for (int epoch = 0; epoch < this.observations.Count; epoch++)
				{
					int period = -1;
					// The first period whose inclusive index range holds the epoch wins. Epochs in
					// no period are skipped.
					for (int p = 0; p < this.solvePeriods.Count; p++)
					{
						if (epoch >= this.solvePeriods[p].StartIndex && epoch <= this.solvePeriods[p].EndIndex)
						{
							period = p;
							break;
						}
					}
					if (period == -1)
					{
						continue;
					}
					// A period with all three reference numbers at −1 is ignored entirely, and
					// lastPeriod is not updated for it.
					if (this.solvePeriods[period].RefSate != -1 || this.solvePeriods[period].RefSateGlo != -1 || this.solvePeriods[period].RefSateCmp != -1)
					{
						refGps = this.solvePeriods[period].RefSate;
						refGlo = this.solvePeriods[period].RefSateGlo;
						refCmp = this.solvePeriods[period].RefSateCmp;
						// Differences across a period boundary would mix reference satellites, so
						// every stored epoch index is reset to −1 and no change is formed against
						// the old period.
						if (period != lastPeriod)
						{
							for (int l = 0; l < 135; l++)
							{
								previousL1[l, 0] = -1.0;
								previousL2[l, 0] = -1.0;
							}
						}
						lastPeriod = period;
						// First-frequency block, run for every mode except L2. It uses the L1
						// observations and antenna-correction weights (1, 0).
						if (this.solveMode != StaticSloveMode.L2)
						{
							double freqScale = 1.0;
							double wavelength = 0.19029367279836487;
							double[] refGpsVector = new double[3];
							double refGpsValue = 0.0;
							double[] refGloVector = new double[3];
							double refGloValue = 0.0;
							double[] refCmpVector = new double[3];
							double refCmpValue = 0.0;
							bool hasGps = false;
							bool hasGlo = false;
							bool hasCmp = false;
							double refGloWavelength = 0.0;
							// Each present reference gets its model vector and modelled value,
							// less the antenna correction. A missing reference leaves its group
							// unusable this epoch.
							if (this.observations[epoch].prnForSolve.Contains(refGps))
							{
								freqScale = 1.0;
								this.observations[epoch].GetPhaseModSdf(freqScale, refGps, this.basePosition, position, out refGpsVector, out refGpsValue);
								double correction = ComputeAntennaCorrection(1.0, 0.0, 0.19029367279836487, 0.24421021342456825, this.observations[epoch].AEle[refGps], this.observations[epoch].BEle[refGps]);
								refGpsValue -= correction;
								hasGps = true;
							}
							if (this.observations[epoch].prnForSolve.Contains(refGlo))
							{
								// For refGlo, the scale depends on the satellite's channel, so it
								// is recomputed per satellite rather than held fixed.
								freqScale = 2.4819481764E+18 / (GPSData.Constant.GetGloL1Fre((int)this.observations[epoch].channel[refGlo]) * GPSData.Constant.GetGloL1Fre((int)this.observations[epoch].channel[refGlo]));
								this.observations[epoch].GetPhaseModSdf(freqScale, refGlo, this.basePosition, position, out refGloVector, out refGloValue);
								double correction = ComputeAntennaCorrection(1.0, 0.0, GPSData.Constant.GetGloL1B1((int)this.observations[epoch].channel[refGlo]), GPSData.Constant.GetGloL2B2((int)this.observations[epoch].channel[refGlo]), this.observations[epoch].AEle[refGlo], this.observations[epoch].BEle[refGlo]);
								refGloValue -= correction;
								refGloWavelength = GPSData.Constant.GetGloL1B1((int)this.observations[epoch].channel[refGlo]);
								hasGlo = true;
							}
							if (this.observations[epoch].prnForSolve.Contains(refCmp))
							{
								freqScale = 1.0184327918525378;
								this.observations[epoch].GetPhaseModSdf(freqScale, refCmp, this.basePosition, position, out refCmpVector, out refCmpValue);
								double correction = ComputeAntennaCorrection(1.0, 0.0, 0.19203948631027648, 0.2483493695843067, this.observations[epoch].AEle[refCmp], this.observations[epoch].BEle[refCmp]);
								refCmpValue -= correction;
								hasCmp = true;
							}
							// Without any reference present, no difference can be formed, and the
							// loop moves to the next epoch.
							if (!hasGps && !hasGlo && !hasCmp)
							{
								continue;
							}
							for (int s = 0; s < this.observations[epoch].prnForSolve.Count; s++)
							{
								int prn = this.observations[epoch].prnForSolve[s];
								// Reference satellites are never differenced against themselves.
								if (prn != refGps && prn != refGlo && prn != refCmp)
								{
									double[] direction = new double[3];
									double difference = 0.0;
									// The group is chosen by prn: below 35 pairs with refGps, 36
									// to 66 with refGlo, above 67 with refCmp. Other numbers, or a
									// group whose reference is absent, are skipped without
									// touching the tables.
									if (prn < 35 && hasGps)
									{
										freqScale = 1.0;
										this.observations[epoch].GetPhaseModSdf(freqScale, prn, this.basePosition, position, out double[] vector, out double modelValue);
										double correction = ComputeAntennaCorrection(1.0, 0.0, 0.19029367279836487, 0.24421021342456825, this.observations[epoch].AEle[prn], this.observations[epoch].BEle[prn]);
										modelValue -= correction;
										direction[0] = vector[0] - refGpsVector[0];
										direction[1] = vector[1] - refGpsVector[1];
										direction[2] = vector[2] - refGpsVector[2];
										wavelength = 0.19029367279836487;
										// Observed minus modelled range for this satellite, less
										// the same for the reference. For example, 0.30 m and 0.10
										// m give 0.20. For refGlo each side uses its own channel
										// wavelength.
										difference = wavelength * this.observations[epoch].L1[prn] - modelValue - (wavelength * this.observations[epoch].L1[refGps] - refGpsValue);
									}
									else if (prn > 35 && prn < 67 && hasGlo)
									{
										freqScale = 2.4819481764E+18 / (GPSData.Constant.GetGloL1Fre((int)this.observations[epoch].channel[prn]) * GPSData.Constant.GetGloL1Fre((int)this.observations[epoch].channel[prn]));
										this.observations[epoch].GetPhaseModSdf(freqScale, prn, this.basePosition, position, out double[] vector, out double modelValue);
										double correction = ComputeAntennaCorrection(1.0, 0.0, GPSData.Constant.GetGloL1B1((int)this.observations[epoch].channel[prn]), GPSData.Constant.GetGloL2B2((int)this.observations[epoch].channel[prn]), this.observations[epoch].AEle[prn], this.observations[epoch].BEle[prn]);
										modelValue -= correction;
										direction[0] = vector[0] - refGloVector[0];
										direction[1] = vector[1] - refGloVector[1];
										direction[2] = vector[2] - refGloVector[2];
										wavelength = GPSData.Constant.GetGloL1B1((int)this.observations[epoch].channel[prn]);
										difference = wavelength * this.observations[epoch].L1[prn] - modelValue - (refGloWavelength * this.observations[epoch].L1[refGlo] - refGloValue);
									}
									else
									{
										if (prn <= 67 || !hasCmp)
										{
											continue;
										}
										freqScale = 1.0184327918525378;
										this.observations[epoch].GetPhaseModSdf(freqScale, prn, this.basePosition, position, out double[] vector, out double modelValue);
										double correction = ComputeAntennaCorrection(1.0, 0.0, 0.19203948631027648, 0.2483493695843067, this.observations[epoch].AEle[prn], this.observations[epoch].BEle[prn]);
										modelValue -= correction;
										direction[0] = vector[0] - refCmpVector[0];
										direction[1] = vector[1] - refCmpVector[1];
										direction[2] = vector[2] - refCmpVector[2];
										wavelength = 0.19203948631027648;
										difference = wavelength * this.observations[epoch].L1[prn] - modelValue - (wavelength * this.observations[epoch].L1[refCmp] - refCmpValue);
									}
									double delta = 0.0;
									// A change is formed only when the satellite was stored at
									// exactly the previous epoch index. A gap of one or more
									// epochs, or a fresh period, only re-seeds the table.
									if ((double)epoch - previousL1[prn, 0] == 1.0 && previousL1[prn, 0] != -1.0)
									{
										// Change of the single difference between consecutive
										// epochs. For example, 0.20 then 0.23 gives 0.03; with
										// scale 35 the normalised value is about 0.00086.
										delta = difference - previousL1[prn, 4];
										double normalized = delta / scale;
										double threshold = this.Staticline.SolveConfig.GrossErrorTolerance;
										// A robust weight comes from the normalised change, the
										// constant 2.5 and the configured tolerance. A zero weight
										// drops the row and counts it as rejected.
										weight[0, 0] = 1.0 * GPSData.Constant.CalPxishu_Yang(normalized, 2.5, threshold);
										if (weight[0, 0] == 0.0)
										{
											rejectedCount++;
										}
										else
										{
											sumSquares += delta * delta;
											weightedSumSquares += delta * weight[0, 0] * delta;
											// The design row is the change in direction difference
											// between the two epochs, matching the change in the
											// phase difference.
											design[0, 0] = direction[0] - previousL1[prn, 1];
											design[0, 1] = direction[1] - previousL1[prn, 2];
											design[0, 2] = direction[2] - previousL1[prn, 3];
											residual[0, 0] = delta;
											// normal and weightedRhs use the robust weight. rhs is
											// the unweighted sum, kept only to compute the plain
											// RMS after the solve.
											normal += design.Transpose() * weight * design;
											weightedRhs += design.Transpose() * weight * residual;
											rhs += design.Transpose() * residual;
											usedCount++;
										}
									}
									// Stored whether the row was used, rejected or the first
									// sighting, so the next epoch can difference against this one.
									previousL1[prn, 0] = (double)epoch;
									previousL1[prn, 1] = direction[0];
									previousL1[prn, 2] = direction[1];
									previousL1[prn, 3] = direction[2];
									previousL1[prn, 4] = difference;
								}
							}
						}
						// Second-frequency block, run for every mode except L1. It mirrors the
						// first with L2 observations, correction weights (0, 1) and its own table,
						// and adds to the same normal system.
						if (this.solveMode != StaticSloveMode.L1)
						{
							double freqScale = 1.0;
							double wavelength = 0.24421021342456825;
							double[] refGpsVector = new double[3];
							double refGpsValue = 0.0;
							double[] refGloVector = new double[3];
							double refGloValue = 0.0;
							double[] refCmpVector = new double[3];
							double refCmpValue = 0.0;
							bool hasGps = false;
							bool hasGlo = false;
							bool hasCmp = false;
							double refGloWavelength = 0.0;
							if (this.observations[epoch].prnForSolve.Contains(refGps))
							{
								// Scale used when modelling the refGps and prn-below-35 satellites
								// on this frequency. The other groups use their own values.
								freqScale = 1.6469444444444445;
								this.observations[epoch].GetPhaseModSdf(freqScale, refGps, this.basePosition, position, out refGpsVector, out refGpsValue);
								double correction = ComputeAntennaCorrection(0.0, 1.0, 0.19029367279836487, 0.24421021342456825, this.observations[epoch].AEle[refGps], this.observations[epoch].BEle[refGps]);
								refGpsValue -= correction;
								hasGps = true;
							}
							if (this.observations[epoch].prnForSolve.Contains(refGlo))
							{
								freqScale = 2.4819481764E+18 / (GPSData.Constant.GetGloL2Fre((int)this.observations[epoch].channel[refGlo]) * GPSData.Constant.GetGloL2Fre((int)this.observations[epoch].channel[refGlo]));
								this.observations[epoch].GetPhaseModSdf(freqScale, refGlo, this.basePosition, position, out refGloVector, out refGloValue);
								double correction = ComputeAntennaCorrection(0.0, 1.0, GPSData.Constant.GetGloL1B1((int)this.observations[epoch].channel[refGlo]), GPSData.Constant.GetGloL2B2((int)this.observations[epoch].channel[refGlo]), this.observations[epoch].AEle[refGlo], this.observations[epoch].BEle[refGlo]);
								refGloValue -= correction;
								refGloWavelength = GPSData.Constant.GetGloL2B2((int)this.observations[epoch].channel[refGlo]);
								hasGlo = true;
							}
							if (this.observations[epoch].prnForSolve.Contains(refCmp))
							{
								freqScale = 1.7032461936225223;
								this.observations[epoch].GetPhaseModSdf(freqScale, refCmp, this.basePosition, position, out refCmpVector, out refCmpValue);
								double correction = ComputeAntennaCorrection(0.0, 1.0, 0.19203948631027648, 0.2483493695843067, this.observations[epoch].AEle[refCmp], this.observations[epoch].BEle[refCmp]);
								refCmpValue -= correction;
								hasCmp = true;
							}
							if (!hasGps && !hasGlo && !hasCmp)
							{
								continue;
							}
							for (int s = 0; s < this.observations[epoch].prnForSolve.Count; s++)
							{
								int prn = this.observations[epoch].prnForSolve[s];
								if (prn != refGps && prn != refGlo && prn != refCmp)
								{
									double[] direction = new double[3];
									double difference = 0.0;
									if (prn < 35 && hasGps)
									{
										freqScale = 1.6469444444444445;
										this.observations[epoch].GetPhaseModSdf(freqScale, prn, this.basePosition, position, out double[] vector, out double modelValue);
										double correction = ComputeAntennaCorrection(0.0, 1.0, 0.19029367279836487, 0.24421021342456825, this.observations[epoch].AEle[prn], this.observations[epoch].BEle[prn]);
										modelValue -= correction;
										direction[0] = vector[0] - refGpsVector[0];
										direction[1] = vector[1] - refGpsVector[1];
										direction[2] = vector[2] - refGpsVector[2];
										wavelength = 0.24421021342456825;
										difference = wavelength * this.observations[epoch].L2[prn] - modelValue - (wavelength * this.observations[epoch].L2[refGps] - refGpsValue);
									}
									else if (prn > 35 && prn < 67 && hasGlo)
									{
										freqScale = 2.4819481764E+18 / (GPSData.Constant.GetGloL2Fre((int)this.observations[epoch].channel[prn]) * GPSData.Constant.GetGloL2Fre((int)this.observations[epoch].channel[prn]));
										this.observations[epoch].GetPhaseModSdf(freqScale, prn, this.basePosition, position, out double[] vector, out double modelValue);
										double correction = ComputeAntennaCorrection(0.0, 1.0, GPSData.Constant.GetGloL1B1((int)this.observations[epoch].channel[prn]), GPSData.Constant.GetGloL2B2((int)this.observations[epoch].channel[prn]), this.observations[epoch].AEle[prn], this.observations[epoch].BEle[prn]);
										modelValue -= correction;
										direction[0] = vector[0] - refGloVector[0];
										direction[1] = vector[1] - refGloVector[1];
										direction[2] = vector[2] - refGloVector[2];
										wavelength = GPSData.Constant.GetGloL2B2((int)this.observations[epoch].channel[prn]);
										difference = wavelength * this.observations[epoch].L2[prn] - modelValue - (refGloWavelength * this.observations[epoch].L2[refGlo] - refGloValue);
									}
									else
									{
										if (prn <= 67 || !hasCmp)
										{
											continue;
										}
										freqScale = 1.7032461936225223;
										this.observations[epoch].GetPhaseModSdf(freqScale, prn, this.basePosition, position, out double[] vector, out double modelValue);
										double correction = ComputeAntennaCorrection(0.0, 1.0, 0.19203948631027648, 0.2483493695843067, this.observations[epoch].AEle[prn], this.observations[epoch].BEle[prn]);
										modelValue -= correction;
										direction[0] = vector[0] - refCmpVector[0];
										direction[1] = vector[1] - refCmpVector[1];
										direction[2] = vector[2] - refCmpVector[2];
										wavelength = 0.2483493695843067;
										difference = wavelength * this.observations[epoch].L2[prn] - modelValue - (wavelength * this.observations[epoch].L2[refCmp] - refCmpValue);
									}
									double delta = 0.0;
									// Same consecutive-epoch and robust-weight rules as on the
									// first frequency, using previousL2 so the two frequencies
									// keep separate histories.
									if ((double)epoch - previousL2[prn, 0] == 1.0 && previousL2[prn, 0] != -1.0)
									{
										delta = difference - previousL2[prn, 4];
										double normalized = delta / scale;
										double threshold = this.Staticline.SolveConfig.GrossErrorTolerance;
										weight[0, 0] = 1.0 * GPSData.Constant.CalPxishu_Yang(normalized, 2.5, threshold);
										if (weight[0, 0] == 0.0)
										{
											rejectedCount++;
										}
										else
										{
											sumSquares += delta * delta;
											weightedSumSquares += delta * weight[0, 0] * delta;
											design[0, 0] = direction[0] - previousL2[prn, 1];
											design[0, 1] = direction[1] - previousL2[prn, 2];
											design[0, 2] = direction[2] - previousL2[prn, 3];
											residual[0, 0] = delta;
											normal += design.Transpose() * weight * design;
											weightedRhs += design.Transpose() * weight * residual;
											rhs += design.Transpose() * residual;
											usedCount++;
										}
									}
									previousL2[prn, 0] = (double)epoch;
									previousL2[prn, 1] = direction[0];
									previousL2[prn, 2] = direction[1];
									previousL2[prn, 3] = direction[2];
									previousL2[prn, 4] = difference;
								}
							}
						}
					}
				}
				Matrix update = new Matrix();
				try
				{
					// The constraint is applied only when it is enabled, both parts are set and
					// the weight is exactly 3×3. Its inverse times sigma0² acts as a
					// pseudo-observation pulling toward constraintPosition.
					if (this.hasConstraint && this.constraintPosition != null && this.constraintWeight != null && this.constraintWeight.Columns == 3 && this.constraintWeight.Rows == 3)
					{
						Matrix constraintNormal = this.constraintWeight.InvertGaussJordan() * sigma0 * sigma0;
						Matrix constraintOffset = new Matrix(3, 1);
						constraintOffset[0, 0] = this.constraintPosition.x - position.x;
						constraintOffset[1, 0] = this.constraintPosition.y - position.y;
						constraintOffset[2, 0] = this.constraintPosition.z - position.z;
						normal += constraintNormal;
						weightedRhs += constraintNormal * constraintOffset;
						rhs += constraintOffset;
					}
					// A singular normal matrix, for example with no accepted rows and no
					// constraint, makes inversion throw, and the catch returns false.
					Matrix inverse = normal.InvertGaussJordan();
					update = inverse * weightedRhs;
					position.x += update[0, 0];
					position.y += update[1, 0];
					position.z += update[2, 0];
					double updateNorm = Math.Sqrt(update[0, 0] * update[0, 0] + update[1, 0] * update[1, 0] + update[2, 0] * update[2, 0]);
					// The weighted residual sum becomes lᵀPl − (AᵀPl)ᵀ·x, giving vᵀPv without
					// forming residuals.
					weightedSumSquares -= (weightedRhs.Transpose() * update)[0, 0];
					// Redundancy is usedCount − 3. With three or fewer accepted observations the
					// solve fails.
					if (usedCount <= 3) return false;
					// Unit-weight standard deviation over the redundancy usedCount − 3. The
					// covariance is the inverse normal scaled by its square.
					weightedSumSquares = Math.Sqrt(weightedSumSquares / (double)(usedCount - 3));
					covariance = inverse * weightedSumSquares * weightedSumSquares;
					// Same reduction for the unweighted sum. It is divided by usedCount, not by
					// the redundancy, to give the RMS that becomes the next pass's scale.
					sumSquares -= (rhs.Transpose() * update)[0, 0];
					sumSquares = Math.Sqrt(sumSquares / (double)usedCount);
					scale = sumSquares;
					// Converged when the position step is under 0.001 in coordinate units.
					// Otherwise the loop runs until ten passes are done.
					if (updateNorm < 0.001)
					{
						break;
					}
				}
				catch (Exception)
				{
					return false;
				}
			}
			// Built from the last pass, so covariance, sumSquares, weightedSumSquares and
			// usedCount are those of the final iteration.
			StaticSloveTriResult result = new StaticSloveTriResult();
			result.SolveMode = this.solveMode;
			// Any mode other than L1 or L2 is reported as L1L2.
			if (this.solveMode != StaticSloveMode.L1 && this.solveMode != StaticSloveMode.L2)
			{
				result.SolveMode = StaticSloveMode.L1L2;
			}
			result.DX = position.x - this.basePosition.x;
			result.DY = position.y - this.basePosition.y;
			result.DZ = position.z - this.basePosition.z;
			result.DXYZ = new Matrix(covariance);
			Position.GeoPosition roverGeo = position.ConvertToGeoPosition();
			Matrix transform = Position.PositionTransform.GetXYZToxyHDiffMatrix(roverGeo);
			// Rotates the XYZ covariance into the local frame at the rover's geodetic position
			// with C·Σ·Cᵀ.
			result.DxyH = transform * result.DXYZ * transform.Transpose();
			result.StdPos = Math.Sqrt(result.DXYZ[0, 0] + result.DXYZ[1, 1] + result.DXYZ[2, 2]);
			result.Linelength = Math.Sqrt(result.DX * result.DX + result.DY * result.DY + result.DZ * result.DZ);
			// Relative error in parts per million. For example, StdPos 0.005 over a length of 5000
			// gives 1.
			result.RalitiveError = result.StdPos / result.Linelength * 1000000.0;
			// Length standard deviation propagated from the diagonal variances only, each weighted
			// by the squared direction cosine of its component.
			result.StdLength = Math.Sqrt(result.DX * result.DX / result.Linelength / result.Linelength * result.DXYZ[0, 0] + result.DY * result.DY / result.Linelength / result.Linelength * result.DXYZ[1, 1] + result.DZ * result.DZ / result.Linelength / result.Linelength * result.DXYZ[2, 2]);
			Position.PlanePosition basePlane = new Position.PlanePosition();
			Position.PlanePosition roverPlane = new Position.PlanePosition();
			Position.GeoPosition baseGeo = this.basePosition.ConvertToGeoPosition();
			// Both ends are projected with the project's datum and parameters so the height
			// difference uses the same frame for base and rover.
			QUADATIA.CoordLib.Coord.BLHtoxyh(this.Staticline.ProDoc.ProInfo.myDatumPar, this.Staticline.ProDoc.ProInfo.myTempPar, baseGeo.b, baseGeo.l, baseGeo.h, ref basePlane.n, ref basePlane.e, ref basePlane.u);
			QUADATIA.CoordLib.Coord.BLHtoxyh(this.Staticline.ProDoc.ProInfo.myDatumPar, this.Staticline.ProDoc.ProInfo.myTempPar, roverGeo.b, roverGeo.l, roverGeo.h, ref roverPlane.n, ref roverPlane.e, ref roverPlane.u);
			// Horizontal length follows from the slope length and the projected height difference
			// by Pythagoras.
			result.Linelength_Hori = Math.Sqrt(result.Linelength * result.Linelength - (roverPlane.u - basePlane.u) * (roverPlane.u - basePlane.u));
			result.LineH = roverPlane.u - basePlane.u;
			result.nFree = usedCount - 3;
			// Ratio of the estimated variance factor to the a-priori sigma0².
			result.FCB = weightedSumSquares * weightedSumSquares / (sigma0 * sigma0);
			result.Rms = sumSquares;
			this.Staticline.SolveResultManage.StaticResultList.Add(result);
			// Written back only here, after every failure path has already returned.
			this.movStation.x = this.basePosition.x + result.DX;
			this.movStation.y = this.basePosition.y + result.DY;
			this.movStation.z = this.basePosition.z + result.DZ;
			return true;
		}
	}
}
