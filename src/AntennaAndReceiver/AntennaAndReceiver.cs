using System;
using System.Collections.Generic;

namespace AntennaAndReceiver
{
    /// <summary>Phase-centre offset of one frequency from the antenna reference point (ARP): north, east, up, m.</summary>
    [Serializable]
    public class AntennaBias
    {
        public double biasN, biasE, biasU;

        public AntennaBias(double n, double e, double u)
        {
            biasN = n;
            biasE = e;
            biasU = u;
        }
    }

    /// <summary>
    /// An antenna model looked up by type in the antenna table: B_N holds the phase-centre offsets
    /// of L1 and L2 (index 0 and 1). isHaveAntaData is false for a type not in the table, whose
    /// B_N is then empty.
    /// </summary>
    [Serializable]
    public class Antenna
    {
        /// <summary>
        /// The table: type (the IGS name without radome), radius of the slant-height mark and
        /// its height above the ARP (m; 0 = not known), then L1 and L2 offsets north, east, up
        /// (m). AOAD/M_T carries the relative (NGS) offsets of the Dorne Margolin choke ring.
        /// </summary>
        internal static readonly Dictionary<string, double[]> Table = new Dictionary<string, double[]>
        {
            { "AOAD/M_T", new double[] { 0.0, 0.0, 0.0, 0.0, 0.110, 0.0, 0.0, 0.128 } },
        };

        public string TYPE;
        public bool isHaveAntaData;
        public AntennaBias[] B_N = new AntennaBias[0];
        /// <summary>Slant-height geometry: radius of the mark and its height above the ARP, m (0 = not known).</summary>
        internal double markRadius, markHeight;

        /// <summary>The antenna of the given type ("TYPE" or "TYPE RADOME"; the radome is not looked at).</summary>
        public Antenna(string type)
        {
            TYPE = type;
            string key = (type ?? "").Trim().Split(' ')[0].ToUpper();
            double[] v;
            if (Table.TryGetValue(key, out v))
            {
                isHaveAntaData = true;
                markRadius = v[0];
                markHeight = v[1];
                B_N = new AntennaBias[] { new AntennaBias(v[2], v[3], v[4]), new AntennaBias(v[5], v[6], v[7]) };
            }
        }
    }

    /// <summary>
    /// A receiver and the reduction of a measured antenna height. Comment names the antenna in use
    /// (by default the receiver name) and gives the geometry through the antenna table.
    /// Height kinds (ObsFileHeader.AntHType): 0 slant height to the mark on the antenna rim,
    /// 1 vertical height to the antenna bottom (ARP), 3 the ARP height of a RINEX header,
    /// 4 (HDZero) a height already reduced to the phase centre.
    /// </summary>
    [Serializable]
    public class Receiver
    {
        public string ReceiverType;
        public string Comment;

        /// <summary>name: receiver (or antenna) name, also the default Comment; version: firmware; type: short receiver type.</summary>
        public Receiver(string name, string version, string type)
        {
            Comment = name;
            ReceiverType = type;
        }

        /// <summary>
        /// The vertical height of the ARP (antenna bottom) above the mark from a measured height
        /// of the given kind, m. False, with the measured value, for an unknown kind or a slant
        /// height of an antenna without slant geometry.
        /// </summary>
        public bool GetBottomHeight(int antHType, double measured, out double height)
        {
            height = measured;
            if (antHType == 1 || antHType == 3 || antHType == 4) return true;
            if (antHType != 0) return false;
            Antenna ant = new Antenna(Comment);
            if (ant.markRadius <= 0 || measured < ant.markRadius) return false;
            height = Math.Sqrt(measured * measured - ant.markRadius * ant.markRadius) - ant.markHeight;
            return true;
        }

        /// <summary>
        /// The height of the L1 phase reference point above the mark, m: the bottom height plus
        /// the L1 up offset of the antenna (0 when it is not in the table); kind 4 is returned as
        /// measured. False as for GetBottomHeight.
        /// </summary>
        public bool GetTruePRPHeight(int antHType, double measured, out double height)
        {
            bool ok = GetBottomHeight(antHType, measured, out height);
            Antenna ant = new Antenna(Comment);
            if (antHType != 4 && ant.isHaveAntaData) height += ant.B_N[0].biasU;
            return ok;
        }
    }
}
