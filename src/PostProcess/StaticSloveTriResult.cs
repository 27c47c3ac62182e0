/*
 * Holds a static triangulated height solve result as a serializable subclass of
 * StaticSloveBaseResult with no state of its own. It can be built empty, copied from a base
 * result, or restored by the base deserialization constructor.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;

namespace PostProcess
{
    /// <summary>
    /// 静态三角高程求解结果
    /// </summary>
    [Serializable()]
    public class StaticSloveTriResult : StaticSloveBaseResult
    {
        public StaticSloveTriResult()
        {
        }

        /// <summary>
        /// Builds a derived result from an existing base result by assigning each listed solution
        /// value in turn. Any base member not assigned here keeps its default.
        /// </summary>
        public StaticSloveTriResult(StaticSloveBaseResult data)
        {
            this.SolveMode = data.SolveMode;
            this.DX = data.DX;
            this.DY = data.DY;
            this.DZ = data.DZ;
            this.Linelength = data.Linelength;
            this.Linelength_Hori = data.Linelength_Hori;
            this.LineH = data.LineH;
            this.nFree = data.nFree;
            this.FCB = data.FCB;
            this.DXYZ = data.DXYZ;
            this.StdPos = data.StdPos;
            this.StdLength = data.StdLength;
            this.DxyH = data.DxyH;
            this.RalitiveError = data.RalitiveError;
            this.Rms = data.Rms;
            this.BLAzimuth = data.BLAzimuth;
            this.DE = data.DE;
            this.DN = data.DN;

        }

        /// <summary>
        /// 反序列化函数
        /// </summary>
        public StaticSloveTriResult(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        /// <summary>
        /// The override body is empty, so this type adds nothing of its own when its data is
        /// written.
        /// </summary>
        protected override void WriteObjectData(SerializationInfo info, StreamingContext cxt)
        {
        }
    }
}
