/*
 * Base class for every dynamic post-processing result; it carries only the solve mode.
 * GetObjectData writes SolveMode and then calls the virtual WriteObjectData, so a subclass adds
 * its own keys by overriding that hook. Each subclass's serialization constructor chains to the
 * one here, which reads SolveMode back first.
 */
using System;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// 动态事后处理解算结果基类
    /// </summary>
    [Serializable]
    public class DynamicSloveBaseResult : ISerializable
    {
        /// <summary>
        /// 解算模式
        /// </summary>
        public DynamicSloveMode SolveMode = DynamicSloveMode.RTD;


        #region 序列化与反序列化
        public DynamicSloveBaseResult()
        { }
        public DynamicSloveBaseResult(SerializationInfo info, StreamingContext context)
        {
            SolveMode = (DynamicSloveMode)info.GetValue("SolveMode", typeof(DynamicSloveMode));
        }
        /// <summary>
        /// 将数据添加到序列化信息中
        /// </summary>
        /// <param name="info">序列化的数据保存在SerializationInfo 对象的键值对中，而且可以从中获得此键值</param>
        /// <param name="context">流化的目标</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("SolveMode", SolveMode);
            WriteObjectData(info, context);
        }

        /// <summary>
        /// Empty here, so a plain base result serializes SolveMode only. An override must write
        /// exactly the keys its deserialization constructor reads.
        /// </summary>
        protected virtual void WriteObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext cxt)
        {

        }
        #endregion


    }
}
