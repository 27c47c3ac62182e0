/*
 * Finds which stop-and-go occupation holds a given epoch, reduces a partitioned normal equation
 * system by block elimination, and reports progress messages and solve steps for the dynamic
 * baseline. The two reporting methods share the isOutPutMsgOrStep flag and post through
 * Dynamicline.ProDoc. The elimination method returns the reduced second-block system plus the two
 * N11-inverse products a caller needs to back-substitute the first block.
 */
using System;
using Algorithm;
using GPSData;

namespace PostProcess
{
    public partial class StopGOSlove
    {
        /// <summary>
        /// 输入epoch值，早停止点。如果返回-1，则代表历元位在动态中间。如果返回结果大于等于0，则为支撑点号。
        /// </summary>
        /// <param name="gt">要判断的历元</param>
        /// <returns>动态中间返回-1，否则返回支撑点号</returns>
        public int GetStopIndex(GPStime gt)
        {
            // The loop has no break, so if occupations overlap, the last matching index is
            // returned.
            int stopindex=-1;
            for (int i = 0; i < stopAndGolist.Count; i++)
            {
                // Each occupation is half-open: an epoch equal to starttime belongs to it, but an
                // epoch equal to endtime does not.
                if (stopAndGolist[i].starttime.CompareTo(gt) <= 0 && stopAndGolist[i].endtime.CompareTo(gt) > 0)
                {
                    stopindex = i;
                }                
            }
            // A result of -1 means the epoch lies in no occupation, including when stopAndGolist is empty.
            return stopindex;
        }

        /// <summary>
        /// 分块消去法求解平差模型的N22和L2
        /// </summary>
        /// <param name="AN">法方程系数矩阵</param>
        /// <param name="LN">法方程常数项</param>
        /// <param name="N1row">N11的维数</param>
        /// <param name="oneYN">化简后的N22</param>
        /// <param name="oneUN">化简后的L2</param>
        /// <param name="N11_1B1">N11的逆与B1的乘积</param>
        /// <param name="N11_1N12">N11的逆与N12的乘积</param>
        public void FANMatrix(Matrix AN, Matrix LN, int N1row, out Matrix oneYN, out Matrix oneUN, out Matrix N11_1B1, out Matrix N11_1N12)
        {            
            int row = AN.Rows;
            int col = AN.Columns;

            // AN is split at N1row into N11, N12, N21 and N22, and LN into B1 and B2. For example,
            // with a 5x5 AN and N1row 3, N11 is 3x3, N12 is 3x2, N21 is 2x3 and N22 is 2x2.
            Matrix inputMatrix = new Matrix(N1row, N1row);
            Matrix outpuMatrix = new Matrix(N1row, col - N1row);
            Matrix inputMatrix1 = new Matrix(col - N1row, N1row);
            Matrix outpuMatrix1 = new Matrix(col - N1row, col - N1row);
            Matrix inputULMatrix = new Matrix(N1row, 1);
            Matrix outLUMatrix = new Matrix(col - N1row, 1);

            for (int i = 0; i < inputMatrix.Rows; i++)
            {           

                for (int j = 0; j < inputMatrix.Columns; j++)
                {
                    inputMatrix[i, j] = AN[i, j];
                }
                inputULMatrix[i,0] = LN[i,0];
            }

            for (int i = 0; i < outpuMatrix1.Rows; i++)
            {
                for (int j = 0; j < outpuMatrix1.Columns; j++)
                {
                   outpuMatrix1[i, j] = AN[i + N1row, j + N1row];
                }
                outLUMatrix[i, 0] = LN[i + N1row, 0];
            }
        

            for (int i = 0; i < outpuMatrix.Rows; i++)
            {
                for (int j = 0; j <outpuMatrix.Columns; j++)
                {
                    outpuMatrix[i, j] = AN[i, j + N1row];
                }
            }

            for ( int i = 0; i <inputMatrix1.Rows; i++ )
            {
                for (int j = 0; j <inputMatrix1.Columns; j++ )
                {
                    inputMatrix1[i, j] = AN[i + N1row, j];
                }
            }


            // N11 must be invertible; every returned matrix depends on this inverse.
            Matrix N11_1 = inputMatrix.InvertGaussJordan();
            Matrix N21N11_1 = inputMatrix1 * N11_1;             
            // This reduced matrix is N22 - N21·N11⁻¹·N12, and the next line gives B2 -
            // N21·N11⁻¹·B1. Solving these yields x2, and then x1 = N11_1B1 - N11_1N12·x2.
            oneYN = outpuMatrix1 - N21N11_1 * outpuMatrix;
            oneUN = outLUMatrix - N21N11_1 * inputULMatrix;

            N11_1B1 = N11_1 * inputULMatrix;
            N11_1N12 = N11_1 * outpuMatrix;
        }




        /// <summary>
        /// 输出信息
        /// </summary>
        /// <param name="ProcessStr"></param>
        /// <param name="InfoType"></param>
        public void OutPutMessage(string ProcessStr, ProInfoType InfoType)
        {
            // Messages are posted only when isOutPutMsgOrStep is set; Dynamicline and its ProDoc
            // are used only in that case.
            if (isOutPutMsgOrStep)
            {
                ProcessInfoEventArgs eventmsg = new ProcessInfoEventArgs(ProcessStr, InfoType, ProInfoSourceType.Baseline, Dynamicline.LineName);
                Dynamicline.ProDoc.PostProinfoMsg(eventmsg);
            }
        }

        /// <summary>
        /// 输出计算步骤
        /// </summary>
        /// <param name="currentStep"></param>
        /// <param name="totalSteps"></param>
        /// <param name="stepMsg"></param>
        public void OutPutSolveStep(int currentStep, int totalSteps, String stepMsg)
        {
            if (isOutPutMsgOrStep)
            {
                // The first argument is always 1; only the step counters and text vary between
                // calls.
                ProStepEventArgs eventstep = new ProStepEventArgs(1, currentStep, totalSteps, stepMsg);
                Dynamicline.ProDoc.PostStepMsg(eventstep);
            }
        }
    }
}
