using System;
using System.Collections.Generic;
using Algorithm;

namespace PostProcess
{
    /// <summary>
    /// Ambiguity resolution in the manner of FARA (fast ambiguity resolution approach): the
    /// integer candidates nearest the float solution are each tested by re-estimating the
    /// baseline from the epoch observations with the candidate removed, and ranked by the sum of
    /// squared residuals.
    /// </summary>
    public static class FaraSearch
    {
        private const int Candidates = 10;

        /// <summary>
        /// a, Q: float ambiguities and covariance; nFree: degrees of freedom of the float solution.
        /// Per epoch: L the observed-minus-modelled double differences (m), index the ambiguity of
        /// each row, wave its wavelength (m), A the rows' baseline design. F (n×2): the best and
        /// second candidates; s: their residual sums of squares per degree of freedom, ascending.
        /// Returns false when no candidate can be tested.
        /// </summary>
        public static bool Solve(double[] a, double[,] Q, int nFree, List<Matrix> L, List<int[]> index, List<double[]> wave,
            List<Matrix> A, bool isL1L2, out double[,] F, out double[] s)
        {
            int n = a.Length;
            F = new double[n, 2];
            s = new double[2];
            double[,] cand;
            double[] norm;
            double[,] qz;
            int[,] z;
            LAMBDA.LAMBDA.Solve(a, Q, Math.Max(2, Candidates), out cand, out norm, out qz, out z);
            int m = cand.GetLength(1);
            double[] rss = new double[m];
            for (int c = 0; c < m; c++)
            {
                rss[c] = Residuals(cand, c, L, index, wave, A) / Math.Max(1, nFree);
                if (double.IsNaN(rss[c])) return false;
            }
            int[] order = new int[m];
            for (int i = 0; i < m; i++) order[i] = i;
            Array.Sort(rss, order);
            for (int k = 0; k < 2; k++)
            {
                for (int i = 0; i < n; i++) F[i, k] = cand[i, order[k]];
                s[k] = rss[k];
            }
            return true;
        }

        /// <summary>The residual sum of squares of the baseline re-estimated with candidate c fixed.</summary>
        private static double Residuals(double[,] cand, int c, List<Matrix> L, List<int[]> index, List<double[]> wave, List<Matrix> A)
        {
            Matrix N = new Matrix(3, 3), b = new Matrix(3, 1);
            List<Matrix> fixedL = new List<Matrix>();
            for (int e = 0; e < L.Count; e++)
            {
                Matrix l = new Matrix(L[e]);
                for (int r = 0; r < l.Rows; r++)
                {
                    int k = index[e][r];
                    if (k >= 0 && k < cand.GetLength(0)) l[r, 0] -= wave[e][r] * cand[k, c];
                }
                fixedL.Add(l);
                N += A[e].Transpose() * A[e];
                b += A[e].Transpose() * l;
            }
            Matrix dx = N.InvertGaussJordan() * b;
            double sum = 0;
            for (int e = 0; e < L.Count; e++)
            {
                Matrix v = fixedL[e] - A[e] * dx;
                for (int r = 0; r < v.Rows; r++) sum += v[r, 0] * v[r, 0];
            }
            return sum;
        }
    }
}
