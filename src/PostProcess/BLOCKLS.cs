/*
 * Solves a least-squares problem whose normal equations are split into blocks that share one set
 * of common parameters. GetSubResult removes each block's local parameters to form one reduced
 * system for the common parameters and solves it. It then back-substitutes to get each block's
 * local parameters and their cofactor blocks. The public fields keep the intermediate blocks and
 * per-block solutions, and GetRMS reads dXi from them afterwards.
 */
using Algorithm;
namespace PostProcess
{
    public class BLOCKLS
    {
        public Matrix An;
        public Matrix Ln;
        public Matrix[] Ln1;
        public Matrix dX1;
        public Matrix[] Ln2;
        public Matrix[] dX2;
        public int NumP;
        public int totalPara;
        public Matrix[] dXi;
        /// <summary>
        /// Each ANn[i] is nPara[i]×nPara[i] and LNn[i] is nPara[i]×1, with the first Sub rows and
        /// columns taken as the common part. The reduced normal matrix is sum(A − D·C⁻¹·B) and the
        /// reduced right side is sum(L1 − D·C⁻¹·L2). When isCalAll is false, only the common
        /// solution and its inverse are returned. In that case dX2 is left unset and dXi stays
        /// zero.
        /// </summary>
        public Matrix GetSubResult(Matrix[] ANn,Matrix[] LNn, int[] nPara, int Sub, bool isCalAll, out Matrix Qx)
        {
            Matrix result;
            NumP = ANn.Length;
            totalPara = Sub;
            Qx = new Matrix();
            An = new Matrix(Sub, Sub);
            Ln = new Matrix(Sub, 1);
            int i, j, k;

            Matrix[] C = new Matrix[NumP];
            Matrix[] B = new Matrix[NumP];            
            Ln1 = new Matrix[NumP];
            Ln2 = new Matrix[NumP];
            dXi = new Matrix[NumP];
            for (i = 0; i < NumP; i++)
            {
                int param = nPara[i];
                dXi[i] = new Matrix(param, 1);
                // totalPara = Sub + sum(nPara[i] − Sub); for Sub=3, nPara={5,7} it is 3+2+4 = 9.
                totalPara += param - Sub;
                Matrix A = new Matrix(Sub, Sub);
                Matrix D = new Matrix(Sub, param - Sub);
                B[i] = new Matrix(param - Sub, Sub);
                C[i] = new Matrix(param - Sub, param - Sub);

                Ln2[i] = new Matrix(param - Sub, 1);
                A = ANn[i].Submatrix(0, 0, Sub, Sub);
                D = ANn[i].Submatrix(0, Sub, Sub, param - Sub);
                B[i] = ANn[i].Submatrix(Sub, 0, param - Sub, Sub);
                C[i] = ANn[i].Submatrix(Sub, Sub, param - Sub, param - Sub);
                
                
                Ln1[i] = LNn[i].Submatrix(0, 0, Sub, 1);
                Ln2[i] = LNn[i].Submatrix(Sub, 0, param - Sub, 1);

                Matrix E = D.Multiply(C[i].InvertGaussJordan());
                An = An + (A - E.Multiply(B[i]));
                Ln = Ln + (Ln1[i] - E.Multiply(Ln2[i]));
            }

            Matrix Ani = An.InvertGaussJordan();
            dX1 = Ani * Ln;
            if (!isCalAll)
            {
                Qx = Ani;
                return dX1;
            }

            dX2 = new Matrix[NumP];

            Matrix[] QX = new Matrix[NumP];
            for (i = 0; i < NumP; i++)
            {
                Matrix Cinv = C[i].InvertGaussJordan();
                Matrix temp1 = Cinv * Ln2[i];
                Matrix temp2 = Cinv * B[i];
                // Back substitution for the local parameters: dX2 = C⁻¹·(L2 − B·dX1).
                dX2[i] = temp1 - temp2 * dX1;
                QX[i] = temp2 * Ani * temp2.Transpose() + Cinv;
            }

          

            //Estimate all results
            
            result = new Matrix(totalPara, 1);
            Qx = new Matrix(totalPara, totalPara);
            for (i = 0; i < Sub; i++)
            {
                result[i, 0] = dX1[i, 0];
                for (j = 0; j < Sub; j++)
                {
                    Qx[i, j] = Ani[i, j];
                }
                for (j = 0; j < NumP; j++)
                {
                    dXi[j][i, 0] = dX1[i, 0];
                }
            }
            // Layout of result: common parameters come first, then each block's local parameters
            // in order. For Sub=3, nPara={5,7}, block 0 fills rows 3–4 and block 1 fills rows 5–8.
            // Only the diagonal blocks of Qx are filled.
            int start = Sub;
            for (i = 0; i < NumP; i++)
            {
                if (i > 0)
                {
                    start = start + nPara[i - 1] - Sub;
                }
                for (j = 0; j < nPara[i] - Sub; j++)
                {
                    result[start + j, 0] = dX2[i][j, 0];
                    dXi[i][Sub + j, 0] = dX2[i][j, 0];
                    for (k = 0; k < nPara[i] - Sub; k++)
                    {
                        Qx[start + j, start + k] = QX[i][j, k];
                    }
                }
            }
            return result;
        }
      
        /// <summary>
        /// Returns the plain sum of Lnᵢᵀ·dXiᵢ over all blocks, with no root or division. It depends
        /// on GetSubResult having run with isCalAll true so that dXi is filled, and on Ln having
        /// the same length as dXi.
        /// </summary>
        public double GetRMS(Matrix[] Ln)
        {
            double RMS = 0;
            for (int i = 0; i < Ln.Length; i++)
            {
                RMS = RMS+(Ln[i].Transpose() * dXi[i])[0, 0];
            }
            return RMS;
        }
    }
}
