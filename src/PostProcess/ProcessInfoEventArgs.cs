/*
 * Two event-argument types carry processing messages and progress. One holds a message text with
 * its type, source kind and source name; the other holds a step type, current and total step
 * counts and a message. All values are set in the constructors.
 */
using System;

namespace PostProcess
{
    public class ProcessInfoEventArgs : EventArgs //消息类
    {
        public string ProcessStr = "";

        public ProInfoType InfoType;

        public ProInfoSourceType SourceType;

        public string Source = "";

        public ProcessInfoEventArgs(string str, ProInfoType inforType, ProInfoSourceType inforsourceType, string source)
        {
            this.ProcessStr = str;
            this.InfoType = inforType;
            this.SourceType = inforsourceType;
            this.Source = source;
        }
    }
    public class ProStepEventArgs : EventArgs//进度类
    {
        public string StepMsg = "";
        public int CurrentStep = 0;
        /// <summary>
        /// The default of 100 is always replaced by the constructor's total.
        /// </summary>
        public int TotalSteps = 100;
        public int Type;
        public ProStepEventArgs(int type, int current,int total, string stepmsg)
        {
            this.Type = type;
            this.CurrentStep = current;
            this.TotalSteps = total;
            this.StepMsg = stepmsg;
        }
    }
}
