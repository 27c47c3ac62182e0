namespace LambdaMathMatrix
{
    /// <summary>
    /// Factorisation A = L·D·Lᵀ with unit lower L and diagonal D. Unlike Cholesky it needs no
    /// square roots.
    /// </summary>
    public interface ILDLTDecomposition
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

        /// <summary>
        /// The Diagonal Factor
        /// </summary>
        IMatrix DiagonalFactor { get; }
    }
}
