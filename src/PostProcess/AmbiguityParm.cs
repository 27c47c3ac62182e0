/*
 * Defines three serializable records used in post-processing: DN, AmbiguityParm and
 * StaticSolvePeriod. GetObjectData writes each class's fields under string keys. The
 * deserialization constructor reads the same keys back, so a key renamed on one side must be
 * renamed on the other. DN and AmbiguityParm also implement IComparable, so lists or arrays of
 * them can be sorted with the standard Sort methods.
 */
using System;
using System.Runtime.Serialization;

using GPSData;
using Position;
using QUADATIA.CoordLib;

namespace PostProcess
{
    /// <summary>
    /// 模糊度参数类
    /// </summary>
    [Serializable]
    public class DN : IComparable, ISerializable
    {
        /// <summary>
        /// 基准值
        /// </summary>
        public double N = double.NaN;
        /// <summary>
        /// DN's sort key: CompareTo orders instances by this value alone, so two DN objects with
        /// equal sNN compare as 0 whatever their N.
        /// </summary>
        public double sNN;
        /// <summary>
        /// Returns the result of comparing the two sNN values. Any argument that is not a DN,
        /// including null, throws ArgumentException instead of being ordered.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is DN)
            {
                DN dn = (DN)obj;
                return this.sNN.CompareTo(dn.sNN);
            }
            throw new ArgumentException("object is not a DN");
        }

        public DN()
        {

        }
        /// <summary>
        /// Both keys are required; if either is missing, GetDouble throws SerializationException
        /// and deserialization fails.
        /// </summary>
        public DN(SerializationInfo info, StreamingContext context)
        {
            this.N = info.GetDouble("N");
            this.sNN = info.GetDouble("sNN");
        }

        #region ISerializable 成员

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("N", N);
            info.AddValue("sNN", sNN);
        }

        #endregion
    }

    /// <summary>
    /// 模糊度参数类
    /// </summary>
    [Serializable]
    public class AmbiguityParm : IComparable, ISerializable
    {
        public int Prn = -1;
        public int StartIndex = -1;
        public int EndIndex = -1;
        public double RefSdAM1 = 0;
        public double RefSdAM2 = 0;
        /// <summary>
        /// Sets the PRN and the index range. RefSdAM1 and RefSdAM2 stay 0 until assigned elsewhere.
        /// </summary>
        public AmbiguityParm(int prn, int sindex, int eindex)
        {
            this.Prn = prn;
            this.StartIndex = sindex;
            this.EndIndex = eindex;

        }

        /// <summary>
        /// Orders by StartIndex, then EndIndex, then Prn. For example, (Prn 5, 10–20) sorts before
        /// (Prn 3, 10–30): the start indices tie and 20 &lt; 30, so Prn is only consulted when both
        /// indices match.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is AmbiguityParm)
            {
                AmbiguityParm comP = (AmbiguityParm)obj;
                int i = this.StartIndex.CompareTo(comP.StartIndex);
                if (i == 0)
                {
                    i = EndIndex.CompareTo(comP.EndIndex);
                }
                if (i == 0)
                {
                    i = this.Prn.CompareTo(comP.Prn);
                }
                return i;
            }
            else
            {
                throw new ArgumentException("object is not an AmbiguityParm");
            }
        }

        /// <summary>
        /// All five keys are required; unlike StaticSolvePeriod, this constructor has no fallback
        /// for a missing entry.
        /// </summary>
        public AmbiguityParm(SerializationInfo info, StreamingContext context)
        {
            this.Prn = info.GetInt32("Prn");
            this.StartIndex = info.GetInt32("StartIndex");
            this.EndIndex = info.GetInt32("EndIndex");
            this.RefSdAM1 = info.GetDouble("RefSdAM1");
            this.RefSdAM2 = info.GetDouble("RefSdAM2");

        }

        #region ISerializable 成员

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prn", this.Prn);
            info.AddValue("StartIndex", this.StartIndex);
            info.AddValue("EndIndex", this.EndIndex);
            info.AddValue("RefSdAM1", this.RefSdAM1);
            info.AddValue("RefSdAM2", this.RefSdAM2);

        }

        #endregion
    }

    /// <summary>
    /// Describes one solving period by time and by index range, and records a reference satellite
    /// per system. In the index and reference fields, -1 means unset.
    /// </summary>
    [Serializable]
    public class StaticSolvePeriod : ISerializable
    {
        /// <summary>
        /// 解算起始时间
        /// </summary>
        public GPStime StartTime = new GPStime();
        /// <summary>
        /// 解算结束时间
        /// </summary>
        public GPStime EndTime = new GPStime();
        /// <summary>
        /// 解算起始时间序列号
        /// </summary>
        public int StartIndex = -1;
        /// <summary>
        /// 解算结束时间序列号
        /// </summary>
        public int EndIndex = -1;
        public int EpochNum;
        public int RefSate = -1;
        public int RefSateGlo = -1;
        public int RefSateCmp = -1;
        public int RefSateGal = -1;
        public StaticSolvePeriod()
        {

        }

        public StaticSolvePeriod(SerializationInfo info, StreamingContext context)
        {
            this.StartTime = (GPStime)info.GetValue("StartTime", typeof(GPStime));
            this.EndTime = (GPStime)info.GetValue("EndTime", typeof(GPStime));
            this.StartIndex = info.GetInt32("StartIndex");
            this.EndIndex = info.GetInt32("EndIndex");
            this.EpochNum = info.GetInt32("EpochNum");
            this.RefSate = info.GetInt32("RefSate");
            this.RefSateGlo = info.GetInt32("RefSateGlo");
            this.RefSateCmp = info.GetInt32("RefSateCmp");
            // RefSateGal is optional. If the key is absent, GetInt32 throws, the exception is
            // swallowed, and the field keeps -1, because field initializers run before this
            // constructor body.
            try
            {
                this.RefSateGal = info.GetInt32("RefSateGal");
            }
            catch (Exception)
            {
            }

        }
        #region ISerializable 成员

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The GPStime values are stored as objects, so GPStime itself must be serializable for
            // the object graph to save.
            info.AddValue("StartTime", (object)this.StartTime);
            info.AddValue("EndTime", (object)this.EndTime);
            info.AddValue("StartIndex", this.StartIndex);
            info.AddValue("EndIndex", this.EndIndex);
            info.AddValue("EpochNum", this.EpochNum);
            info.AddValue("RefSate", this.RefSate);
            info.AddValue("RefSateGlo", this.RefSateGlo);
            info.AddValue("RefSateCmp", this.RefSateCmp);
            info.AddValue("RefSateGal", this.RefSateGal);

        }


        #endregion
    }
}
