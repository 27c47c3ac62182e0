using System;
using System.Text;

namespace Algorithm
{
    /// <summary>A dense matrix of doubles for the least-squares solvers.</summary>
    [Serializable]
    public class Matrix
    {
        private double[,] data;

        public Matrix() : this(0, 0)
        {
        }

        public Matrix(int rows, int columns)
        {
            data = new double[rows, columns];
        }

        public Matrix(Matrix other)
        {
            data = (double[,])other.data.Clone();
        }

        public int Rows
        {
            get { return data.GetLength(0); }
        }

        public int Columns
        {
            get { return data.GetLength(1); }
        }

        public double this[int row, int column]
        {
            get { return data[row, column]; }
            set { data[row, column] = value; }
        }

        public Matrix Transpose()
        {
            Matrix t = new Matrix(Columns, Rows);
            for (int i = 0; i < Rows; i++)
                for (int j = 0; j < Columns; j++)
                    t.data[j, i] = data[i, j];
            return t;
        }

        public Matrix Multiply(Matrix other)
        {
            if (Columns != other.Rows) throw new ArgumentException("matrix sizes do not agree");
            Matrix m = new Matrix(Rows, other.Columns);
            for (int i = 0; i < Rows; i++)
                for (int k = 0; k < Columns; k++)
                {
                    double a = data[i, k];
                    if (a == 0) continue;
                    for (int j = 0; j < other.Columns; j++)
                        m.data[i, j] += a * other.data[k, j];
                }
            return m;
        }

        /// <summary>The inverse by Gauss-Jordan elimination with full pivoting; throws if singular.</summary>
        public Matrix InvertGaussJordan()
        {
            int n = Rows;
            if (n != Columns) throw new InvalidOperationException("matrix is not square");
            double[,] a = (double[,])data.Clone();
            int[] rowOf = new int[n], colOf = new int[n];
            for (int k = 0; k < n; k++)
            {
                double max = 0;
                for (int i = k; i < n; i++)
                    for (int j = k; j < n; j++)
                        if (Math.Abs(a[i, j]) > max) { max = Math.Abs(a[i, j]); rowOf[k] = i; colOf[k] = j; }
                if (max < 1e-300) throw new InvalidOperationException("matrix is singular");
                SwapRows(a, k, rowOf[k]);
                SwapColumns(a, k, colOf[k]);
                a[k, k] = 1.0 / a[k, k];
                for (int j = 0; j < n; j++)
                    if (j != k) a[k, j] *= a[k, k];
                for (int i = 0; i < n; i++)
                    if (i != k)
                        for (int j = 0; j < n; j++)
                            if (j != k) a[i, j] -= a[i, k] * a[k, j];
                for (int i = 0; i < n; i++)
                    if (i != k) a[i, k] = -a[i, k] * a[k, k];
            }
            for (int k = n - 1; k >= 0; k--)
            {
                SwapColumns(a, k, rowOf[k]);
                SwapRows(a, k, colOf[k]);
            }
            return new Matrix { data = a };
        }

        private static void SwapRows(double[,] a, int r1, int r2)
        {
            if (r1 == r2) return;
            for (int j = 0; j < a.GetLength(1); j++) { double t = a[r1, j]; a[r1, j] = a[r2, j]; a[r2, j] = t; }
        }

        private static void SwapColumns(double[,] a, int c1, int c2)
        {
            if (c1 == c2) return;
            for (int i = 0; i < a.GetLength(0); i++) { double t = a[i, c1]; a[i, c1] = a[i, c2]; a[i, c2] = t; }
        }

        /// <summary>This matrix without row <paramref name="row"/> and column <paramref name="column"/>.</summary>
        public Matrix Submatrix(int row, int column)
        {
            Matrix m = new Matrix(Rows - 1, Columns - 1);
            for (int i = 0, mi = 0; i < Rows; i++)
            {
                if (i == row) continue;
                for (int j = 0, mj = 0; j < Columns; j++)
                {
                    if (j == column) continue;
                    m.data[mi, mj++] = data[i, j];
                }
                mi++;
            }
            return m;
        }

        /// <summary>The block of <paramref name="rows"/> × <paramref name="columns"/> starting at (row, column).</summary>
        public Matrix Submatrix(int row, int column, int rows, int columns)
        {
            Matrix m = new Matrix(rows, columns);
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < columns; j++)
                    m.data[i, j] = data[row + i, column + j];
            return m;
        }

        public string ToString(string format)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < Rows; i++)
            {
                for (int j = 0; j < Columns; j++)
                    sb.Append(j == 0 ? "" : " ").Append(data[i, j].ToString(format));
                sb.AppendLine();
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return ToString("G6");
        }

        private static Matrix Combine(Matrix a, Matrix b, int sign)
        {
            if (a.Rows != b.Rows || a.Columns != b.Columns) throw new ArgumentException("matrix sizes do not agree");
            Matrix m = new Matrix(a.Rows, a.Columns);
            for (int i = 0; i < a.Rows; i++)
                for (int j = 0; j < a.Columns; j++)
                    m.data[i, j] = a.data[i, j] + sign * b.data[i, j];
            return m;
        }

        public static Matrix operator +(Matrix a, Matrix b)
        {
            return Combine(a, b, 1);
        }

        public static Matrix operator -(Matrix a, Matrix b)
        {
            return Combine(a, b, -1);
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return a.Multiply(b);
        }

        public static Matrix operator *(Matrix a, double s)
        {
            Matrix m = new Matrix(a.Rows, a.Columns);
            for (int i = 0; i < a.Rows; i++)
                for (int j = 0; j < a.Columns; j++)
                    m.data[i, j] = a.data[i, j] * s;
            return m;
        }

        public static Matrix operator *(double s, Matrix a)
        {
            return a * s;
        }
    }
}
