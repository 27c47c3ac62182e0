using System;
using System.Collections.Generic;
using GPSData;

namespace PostProcess
{
    /// <summary>The broadcast ephemerides of an observation file or of the project, with the files they came from.</summary>
    [Serializable]
    public class EphemerisInfo
    {
        public string GPSNavFullPath = "", GLONavFullPath = "", CMPNavFullPath = "", GALNavFullPath = "";
        public string EphBinName = "", EphProjectPath = "";
        public List<NavData> GPSEphemeris = new List<NavData>();
        public List<GLONav> GLOEphemeris = new List<GLONav>();
        public List<CMPNav> CMPEphemeris = new List<CMPNav>();
        public List<GALNav> GALEphemeris = new List<GALNav>();
        public List<NavData> QZSEphemeris = new List<NavData>();
    }

    /// <summary>The single-point positions of an observation file and their mean.</summary>
    [Serializable]
    public class SinglePosResult
    {
        public SortedList<GPStime, EpochPosResult> EpochPosResultList = new SortedList<GPStime, EpochPosResult>();
        public EpochPosResult AverageResult = new EpochPosResult();
        public GPStime StartTime = new GPStime(), EndTime = new GPStime();
        public double Internal;
        public int[] UsedSystem;

        /// <summary>AverageResult becomes the mean of the epoch positions (taken in ECEF).</summary>
        public void CalculateStatistics()
        {
            if (EpochPosResultList.Count == 0) return;
            double x = 0, y = 0, z = 0;
            foreach (EpochPosResult r in EpochPosResultList.Values)
            {
                Position.SpatialPosition p = new Position.GeoPosition(r.b, r.l, r.h).ConvertToSpatialPosition();
                x += p.x; y += p.y; z += p.z;
            }
            int n = EpochPosResultList.Count;
            Position.GeoPosition mean = new Position.SpatialPosition(x / n, y / n, z / n).ConvertToGeoPosition();
            AverageResult = new EpochPosResult();
            AverageResult.b = mean.b;
            AverageResult.l = mean.l;
            AverageResult.h = mean.h;
        }
    }

    /// <summary>One closure of a loop: its baselines, their signs, the misclosures with their limits and flags.</summary>
    [Serializable]
    public class SingleCel
    {
        public List<string> ThreeBSNames = new List<string>();
        /// <summary>The sign of each baseline in the closure (±1). A 0 anywhere sends the cel down
        /// Loop.QualityCheck's network-adjustment path, which takes the signs from the stations of its three lines.</summary>
        public int[] nFlag = new int[3];
        public double Wx, Wy, Wz, Ws;
        public double WxyzLimit, WsLimit, avgLength;
        public bool IsWx, IsWy, IsWz, IsWs, IsOK;
    }
}
