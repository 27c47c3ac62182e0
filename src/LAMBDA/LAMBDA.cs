using System;

namespace LAMBDA
{
    /// <summary>
    /// Integer least-squares ambiguity resolution by the LAMBDA method: the float ambiguities are
    /// decorrelated by an integer Z-transformation (LtDL factorisation with integer Gauss
    /// transformations and permutations) and the best integer candidates are found by a shrinking
    /// search.
    /// </summary>
    public static class LAMBDA
    {
        /// <summary>
        /// a: float ambiguities (n); Q: their covariance (n×n); m: the number of candidates.
        /// F (n×m): the candidates, best first; s (m): their squared norms (a−F)ᵀQ⁻¹(a−F), ascending,
        /// so s[1]/s[0] is the ratio test; Qz: the decorrelated covariance ZᵀQZ; Z: the transformation.
        /// Throws when Q is not positive definite or the search fails.
        /// </summary>
        public static void Solve(double[] a, double[,] Q, int m, out double[,] F, out double[] s, out double[,] Qz, out int[,] Z)
        {
            int n = a.Length;
            double[,] L = new double[n, n];
            double[] D = new double[n];
            Factorize(Q, n, L, D);
            double[,] z = new double[n, n];
            for (int i = 0; i < n; i++) z[i, i] = 1.0;
            Reduce(n, L, D, z);
            double[] za = new double[n];
            for (int j = 0; j < n; j++)
                for (int i = 0; i < n; i++) za[j] += z[i, j] * a[i];
            double[,] E = new double[n, m];
            s = new double[m];
            Search(n, m, L, D, za, E, s);
            // back to the original space: F = Z⁻ᵀ E, solved from Zᵀ F = E
            F = SolveTransposed(z, E, n, m);
            Z = new int[n, n];
            Qz = new double[n, n];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    Z[i, j] = (int)Math.Round(z[i, j]);
                    double v = 0;
                    for (int k = 0; k < n; k++)
                        for (int l = 0; l < n; l++) v += z[k, i] * Q[k, l] * z[l, j];
                    Qz[i, j] = v;
                }
        }

        /// <summary>Q = Lᵀ·diag(D)·L with L unit lower triangular.</summary>
        private static void Factorize(double[,] Q, int n, double[,] L, double[] D)
        {
            double[,] A = (double[,])Q.Clone();
            for (int i = n - 1; i >= 0; i--)
            {
                D[i] = A[i, i];
                if (D[i] <= 0.0) throw new ArgumentException("ambiguity covariance is not positive definite");
                double r = Math.Sqrt(D[i]);
                for (int j = 0; j <= i; j++) L[i, j] = A[i, j] / r;
                for (int j = 0; j <= i - 1; j++)
                    for (int k = 0; k <= j; k++) A[j, k] -= L[i, k] * L[i, j];
                for (int j = 0; j <= i; j++) L[i, j] /= L[i, i];
            }
        }

        /// <summary>Integer Gauss transformation of column j by row i of L.</summary>
        private static void Gauss(int n, double[,] L, double[,] z, int i, int j)
        {
            int mu = (int)Math.Round(L[i, j]);
            if (mu == 0) return;
            for (int k = i; k < n; k++) L[k, j] -= mu * L[k, i];
            for (int k = 0; k < n; k++) z[k, j] -= mu * z[k, i];
        }

        /// <summary>Swaps ambiguities j and j+1, updating the factors.</summary>
        private static void Permute(int n, double[,] L, double[] D, int j, double del, double[,] z)
        {
            double eta = D[j] / del, lam = D[j + 1] * L[j + 1, j] / del;
            D[j] = eta * D[j + 1];
            D[j + 1] = del;
            for (int k = 0; k <= j - 1; k++)
            {
                double a0 = L[j, k], a1 = L[j + 1, k];
                L[j, k] = -L[j + 1, j] * a0 + a1;
                L[j + 1, k] = eta * a0 + lam * a1;
            }
            L[j + 1, j] = lam;
            for (int k = j + 2; k < n; k++)
            {
                double t = L[k, j]; L[k, j] = L[k, j + 1]; L[k, j + 1] = t;
            }
            for (int k = 0; k < n; k++)
            {
                double t = z[k, j]; z[k, j] = z[k, j + 1]; z[k, j + 1] = t;
            }
        }

        /// <summary>Decorrelation: integer Gauss transformations and permutations until ordered.</summary>
        private static void Reduce(int n, double[,] L, double[] D, double[,] z)
        {
            int j = n - 2, k = n - 2;
            while (j >= 0)
            {
                if (j <= k)
                    for (int i = j + 1; i < n; i++) Gauss(n, L, z, i, j);
                double del = D[j] + L[j + 1, j] * L[j + 1, j] * D[j + 1];
                if (del + 1e-6 < D[j + 1])
                {
                    Permute(n, L, D, j, del, z);
                    k = j;
                    j = n - 2;
                }
                else j--;
            }
        }

        /// <summary>Depth-first search of the m best integer vectors in the decorrelated space.</summary>
        private static void Search(int n, int m, double[,] L, double[] D, double[] zs, double[,] zn, double[] s)
        {
            const int LoopMax = 100000;
            double[,] S = new double[n, n];
            double[] dist = new double[n], zb = new double[n], z = new double[n], step = new double[n];
            int k = n - 1, nn = 0, imax = 0;
            double maxdist = 1e99;
            dist[k] = 0.0;
            zb[k] = zs[k];
            z[k] = Math.Round(zb[k]);
            double y = zb[k] - z[k];
            step[k] = Math.Sign(y) == 0 ? 1 : Math.Sign(y);
            int c;
            for (c = 0; c < LoopMax; c++)
            {
                double newdist = dist[k] + y * y / D[k];
                if (newdist < maxdist)
                {
                    if (k != 0)
                    {
                        dist[--k] = newdist;
                        for (int i = 0; i <= k; i++) S[k, i] = S[k + 1, i] + (z[k + 1] - zb[k + 1]) * L[k + 1, i];
                        zb[k] = zs[k] + S[k, k];
                        z[k] = Math.Round(zb[k]);
                        y = zb[k] - z[k];
                        step[k] = Math.Sign(y) == 0 ? 1 : Math.Sign(y);
                    }
                    else
                    {
                        if (nn < m)
                        {
                            if (nn == 0 || newdist > s[imax]) imax = nn;
                            for (int i = 0; i < n; i++) zn[i, nn] = z[i];
                            s[nn++] = newdist;
                        }
                        else
                        {
                            if (newdist < s[imax])
                            {
                                for (int i = 0; i < n; i++) zn[i, imax] = z[i];
                                s[imax] = newdist;
                                for (int i = imax = 0; i < m; i++) if (s[imax] < s[i]) imax = i;
                            }
                            maxdist = s[imax];
                        }
                        z[0] += step[0];
                        y = zb[0] - z[0];
                        step[0] = -step[0] - Math.Sign(step[0]);
                    }
                }
                else
                {
                    if (k == n - 1) break;
                    k++;
                    z[k] += step[k];
                    y = zb[k] - z[k];
                    step[k] = -step[k] - Math.Sign(step[k]);
                }
            }
            if (c >= LoopMax || nn < m) throw new InvalidOperationException("ambiguity search failed");
            // sort the candidates by their norms
            for (int i = 0; i < m - 1; i++)
                for (int j = i + 1; j < m; j++)
                {
                    if (s[i] <= s[j]) continue;
                    double t = s[i]; s[i] = s[j]; s[j] = t;
                    for (int l = 0; l < n; l++) { t = zn[l, i]; zn[l, i] = zn[l, j]; zn[l, j] = t; }
                }
        }

        /// <summary>X with Zᵀ X = E (Z is unimodular, so X is integer up to rounding).</summary>
        private static double[,] SolveTransposed(double[,] z, double[,] E, int n, int m)
        {
            Algorithm.Matrix zt = new Algorithm.Matrix(n, n);
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++) zt[i, j] = z[j, i];
            Algorithm.Matrix inv = zt.InvertGaussJordan();
            double[,] F = new double[n, m];
            for (int i = 0; i < n; i++)
                for (int j = 0; j < m; j++)
                {
                    double v = 0;
                    for (int k = 0; k < n; k++) v += inv[i, k] * E[k, j];
                    F[i, j] = Math.Round(v);
                }
            return F;
        }
    }
}
