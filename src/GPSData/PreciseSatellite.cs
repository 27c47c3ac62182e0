using System.Collections.Generic;

namespace GPSData
{
    /// <summary>The precise (SP3) orbits and clocks: one list each for X, Y, Z (m) and the clock.</summary>
    public static class PreciseSatellite
    {
        public static SP3List xlist = new SP3List();
        public static SP3List ylist = new SP3List();
        public static SP3List zlist = new SP3List();
        public static SP3List clist = new SP3List();
    }

    /// <summary>One SP3 quantity: the values of each satellite (solver PRN) by epoch.</summary>
    public class SP3List
    {
        public SortedList<int, SortedList<GPStime, double>> datas = new SortedList<int, SortedList<GPStime, double>>();
    }
}
