/*
 * Stores each satellite's residuals keyed by GPStime and scales each value to a whole number of
 * thousandths. ResidualList maps a prn to its Residual and creates that Residual the first time a
 * value is added for the prn. Type 0 goes to the combined list, type 1 goes to the L2 list, and
 * any other type is dropped. Both classes serialize through named entries.
 */
using GPSData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PostProcess
{
    [Serializable]
    public class Residual:ISerializable
    {
        /// <summary>
        /// Kept as a byte, so the int passed to the constructor is narrowed by the cast.
        /// </summary>
        public byte Prn = 0;
        /// <summary>
        /// Values are residuals times 1000, truncated to int by AddResidual.
        /// </summary>
        public SortedList<GPStime, int> CombinResValueList = new SortedList<GPStime, int>();
        public SortedList<GPStime, int> L2ResValueList = new SortedList<GPStime, int>();
        public Residual(int Prn)
        {
            this.Prn = (byte)Prn;
        }
        public double ComResRms
        {
            get
            {
                double moulue = 0;
                foreach (GPStime gt in CombinResValueList.Keys)
                {
                    moulue = moulue + Math.Pow(CombinResValueList[gt],2);
                }
                // The root is truncated toward zero, so values 3 and 4 give sqrt((9+16)/2) = 3.54,
                // returned as 3. An empty list returns 0.
                if (CombinResValueList.Count == 0)
                    return 0;
                int rms = (int)Math.Sqrt(moulue / CombinResValueList.Count);
                return rms;
            }
        }
        public Residual(SerializationInfo info, StreamingContext context)
        {
            try
            {
                // If the stored entry can't be read as a byte, the catch reads it as a signed byte
                // and casts it back.
                Prn= (byte)info.GetByte("Prn");
            }
            catch
            {
                Prn = (byte)info.GetSByte("Prn");
            }
            CombinResValueList = (SortedList<GPStime,int>)info.GetValue("CombinResValueList", typeof(SortedList<GPStime, int>));
            L2ResValueList = (SortedList<GPStime, int>)info.GetValue("L2ResValueList", typeof(SortedList<GPStime, int>));


        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the ones read in the deserialization constructor.
            info.AddValue("Prn", this.Prn);
            info.AddValue("CombinResValueList", this.CombinResValueList);
            info.AddValue("L2ResValueList", this.L2ResValueList);
        }
    }
        [Serializable]
    public class ResidualList : ISerializable
    {
        public Residual this[int prn]
        {
            get
            {
                // Getting an unknown prn throws, while setting one adds it.
                return this.ResDatas[prn];
            }
            set
            {
                this.ResDatas[prn] = value;
            }
        }
        public void AddResidual(int resType, int prn,GPStime gt,double resValue)
        {
            if (!this.ResDatas.Keys.Contains(prn))
            {
                Residual rd = new Residual(prn);
                this.ResDatas.Add(prn, rd);
            }
            if (resType == 0)
            {
                // An entry at the same time is removed first, because SortedList.Add throws on a
                // duplicate key, so the newest value wins.
                if (this[prn].CombinResValueList.ContainsKey(gt))
                    this[prn].CombinResValueList.Remove(gt);
                // Scaling truncates toward zero, so 0.0123456 becomes 12.3456 and is stored as 12.
                this[prn].CombinResValueList.Add(gt.Clone(), (int)(resValue * 1000));
            }
            else if (resType == 1)
            {
                if (this[prn].L2ResValueList.ContainsKey(gt))
                    this[prn].L2ResValueList.Remove(gt);
                this[prn].L2ResValueList.Add(gt.Clone(), (int)(resValue * 1000));
            }
        }
        public SortedList<int, Residual> ResDatas = new SortedList<int, Residual>();
        public ResidualList()
        {
        }
        public ResidualList(SerializationInfo info, StreamingContext context)
        {
            ResDatas = (SortedList<int, Residual>)info.GetValue("ResDatas", typeof(SortedList<int, Residual>));
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ResDatas", this.ResDatas);
        }
    }
}
