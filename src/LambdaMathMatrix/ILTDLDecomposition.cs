namespace LambdaMathMatrix
{
    /// <summary>
    /// Factorisation A = Lᵀ·D·L, the reverse order of LDLT. This form is used for decorrelation in
    /// LAMBDA ambiguity search, so it exposes only factors and has no Solve.
    /// </summary>
    public interface ILTDLDecomposition
    {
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
