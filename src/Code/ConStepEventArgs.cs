/*
 * Event data for progress reporting, holding a current step, a total step count and a message, all
 * set together by the constructor.
 */
using System;

namespace Code
{
    public class ConStepEventArgs : EventArgs
    {
        /// <summary>
        /// These are public writable fields, so handlers can change them after construction.
        /// </summary>
        public int CurrentStep = 0;
        public int TotalSteps = 0;
        public string StepMsg = "";
        /// <summary>
        /// 轨迹解算进度
        /// </summary>
        /// <param name="current">当前计算步骤</param>
        /// <param name="total">总共步骤数</param>
        /// <param name="stepmsg">当前步骤信息提示</param>
        public ConStepEventArgs(int current,int total,string stepmsg)
        {
            this.CurrentStep=current;
            this.TotalSteps=total;
            this.StepMsg=stepmsg;
        }
    }
}
