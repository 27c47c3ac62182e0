using System;
using System.Collections.Generic;
using AntennaAndReceiver;
using Position;

namespace GPSData
{
    /// <summary>What the project keeps of an observation file's header.</summary>
    [Serializable]
    public class ObsFileHeader
    {
        public ObsFileType ObsType;
        public int iObsVersion;
        public string MarkerName = "", MarkerNumber = "", observer = "", agency = "", RoverID = "";
        /// <summary>Measured antenna height, its kind (AntHType), and the height reduced to the reference point.</summary>
        public double AntiHeight, trueAntiHeight, deltaE, deltaN;
        public int AntHType;
        public double Internal;
        public int EpochNum;
        /// <summary>GPS observation types present: C1 P1 P2 P5 L1 L2 L5 D1 D2 D5 S1 S2 S5.</summary>
        public byte[] GPSObsType = new byte[13];
        public SpatialPosition ApproxPos = new SpatialPosition();
        /// <summary>Where ApproxPos came from: 0 RINEX header, 1 collected-data file.</summary>
        public int ApproxPosSourceType;
        public GPStime startTime = new GPStime(), endTime = new GPStime(), quadatiaTime = new GPStime();
        public int NavStartWeek, NavEndWeek, UTCLeap;
        public bool IsHaveIonParameters;
        public double[] IonoAlpha = new double[4], IonoBeta = new double[4];
        public double UTC_A0, UTC_A1;
        public ulong UTC_T;
        public int UTC_W;
        public Antenna ant = new Antenna("");
        public Receiver rover = new Receiver("", "", "");
        public List<OneKinematic> KinematicInfo = new List<OneKinematic>();
    }
}
