namespace LambdaMathMatrix
{
    /// <summary>The matrix the decompositions take and give; they use it only as a type.</summary>
    public interface IMatrix
    {
    }
}
