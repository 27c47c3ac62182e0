namespace LambdaMathMatrix
{
    /// <summary>
    /// Cholesky factorisation A = L·Lᵀ. It only exists when A is symmetric and positive definite,
    /// so check both flags before using Solve or the factor.
    /// </summary>
    public interface ICholeskyDecomposition
    {
        /// <summary>
        /// Solves a set of equation
        /// </summary>
        /// <param name="rhs">
        /// The right-hand-side 
        /// </param>
        /// <returns>
        /// The same result as InverseMatrix * rhs
        /// </returns>
        IMatrix Solve(IMatrix rhs);

        /// <summary>
        /// Whether the input matrix is positive definite metrics
        /// </summary>
        bool IsPositiveDefinite { get; }

        /// <summary>
        /// Whether the input matrix is symmetric
        /// </summary>
        bool IsSymmetric { get; }

        /// <summary>
        /// The Left Triangular Factor
        /// </summary>
        IMatrix LeftTriangularFactor { get; }
    }
}
