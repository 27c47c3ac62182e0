/*
 * Builds standard-style observation and navigation file names from a header and a list of epoch
 * records. The constructor stores both inputs and immediately computes the start and end of the
 * named time span. The public name builders then join fixed-width parts in a fixed order: site,
 * station and receiver digits, country code, data source, start time, span, interval (observation
 * names only), constellation letter, file type and extension. The static overloads create a
 * one-off instance for a single call.
 */
using Code;

namespace PostProcess.Decoders
{
    public class RinexStandardFileName
    {
        RinexHeader mHeader = null;
        GPSData.EpochObserv[] mData = null;
        /// <summary>
        /// Start and end are set once by init() and are read by getStartTime() and
        /// getTimeSection().
        /// </summary>
        System.DateTime mStartTime;
        System.DateTime mEndTime;

        public RinexStandardFileName(RinexHeader header, GPSData.EpochObserv[] data)
        {
            mHeader = header;
            mData = data;

            init();
        }
        /// <summary>
        /// Clamps the configured RinexBuilder range to the data: the start becomes the later of the
        /// builder start and the first epoch, and the end becomes the earlier of the builder end
        /// and the last epoch. The first and last elements are taken as the earliest and latest
        /// epochs. With an empty array both builder times are kept unchanged.
        /// </summary>
        private void init()
        {
            mStartTime = mData.Length > 0 && RinexBuilder.StartTime < mData[0].EpochTime.datetime
                        ? mData[0].EpochTime.datetime : RinexBuilder.StartTime;
            mEndTime = mData.Length > 0 && RinexBuilder.EndTime > mData[mData.Length - 1].EpochTime.datetime 
                        ? mData[mData.Length - 1].EpochTime.datetime : RinexBuilder.EndTime;
        }
        /// <summary>
        /// The parts are joined with no separators except the underscores shown, so each part's
        /// fixed width keeps the fields aligned.
        /// </summary>
        public string getObservationFileName()
        {
            string fileName = getName() + getStationSignal() + getReceiveSignal() + getCountryCode() + "_" + resourceData + "_"
                + getStartTime() + "_" + getTimeSection() + "_" + getInterval() + "_" + getSystemType()
                + observationSignal + suffixName;

            return fileName;
        }
        public static string getObservationFileName(RinexHeader header, GPSData.EpochObserv[] data)
        {
            RinexStandardFileName rinexObs = new RinexStandardFileName(header, data);
            return rinexObs.getObservationFileName();
        }

        /// <summary>
        /// Same layout as the observation name but without the interval field, and with the
        /// navigation letter.
        /// </summary>
        public string getNavigationFileName()
        {
            string fileName = getName() + getStationSignal() + getReceiveSignal() + getCountryCode() + "_" + resourceData + "_"
                + getStartTime() + "_" + getTimeSection() + "_" + getSystemType()
                + navigationSignal + suffixName;

            return fileName;
        }
        public static string getNavigationFileName(RinexHeader header, GPSData.EpochObserv[] data)
        {
            RinexStandardFileName rinexObs = new RinexStandardFileName(header, data);
            return rinexObs.getNavigationFileName();
        }

        /// <summary>
        /// Keeps at most the first four characters of the marker name and left-pads shorter names
        /// with underscores, so "AB" gives "__AB" and "ABCDEFG" gives "ABCD". A null marker name
        /// throws.
        /// </summary>
        private string getName()
        {
            string siteName = mHeader.markerName;
            siteName = (siteName.Length > 4) ? mHeader.markerName.Substring(0, 4) : mHeader.markerName;
            siteName = siteName.PadLeft(4, '_');
            return siteName;
        }
        private string getStationSignal()
        {
            return "0";
        }
        private string getReceiveSignal()
        {
            return "0";
        }
        private string getCountryCode()
        {
            return "CHN";
        }
        private string resourceData
        {
            get { return "R"; }
        }
        /// <summary>
        /// Produces eleven characters: the four-digit year, then the zero-padded day of year, hour
        /// and minute. Day 5 at 07:03 gives the year followed by "0050703".
        /// </summary>
        private string getStartTime()
        {
            string timeFormat = "{0, 4}{1, 3}{2, 2}{3, 2}";
            string startTime;
            startTime = string.Format(timeFormat, mStartTime.Year,
                                       mStartTime.DayOfYear.ToString().PadLeft(3, '0'),
                                       mStartTime.Hour.ToString().PadLeft(2, '0'),
                                       mStartTime.Minute.ToString().PadLeft(2, '0'));
            return startTime;
        }
        /// <summary>
        /// Uses the coarsest unit whose rounded count is below 99. A 90-minute span gives "90M". A
        /// 30-hour span is 1800 minutes, which fails the first test, so it gives "30H". A zero or
        /// negative span gives "00U". Math.Round rounds halves to even, so 2.5 hours becomes 2.
        /// </summary>
        private string getTimeSection()
        {
            System.TimeSpan timeSpan = mEndTime - mStartTime;
            string timeSection = "";

            if (timeSpan.TotalMinutes > 0)
            {
                if (System.Math.Round(timeSpan.TotalMinutes) < 99)
                {
                    int min = System.Convert.ToInt32(System.Math.Round(timeSpan.TotalMinutes));
                    timeSection = min.ToString().PadLeft(2, '0') + "M";
                }
                else if (System.Math.Round(timeSpan.TotalHours) < 99)
                {
                    int hour = System.Convert.ToInt32(System.Math.Round(timeSpan.TotalHours));
                    timeSection = hour.ToString().PadLeft(2, '0') + "H";
                }
                else if (System.Math.Round(timeSpan.TotalDays) < 99)
                {
                    int days = System.Convert.ToInt32(System.Math.Round(timeSpan.TotalDays));
                    timeSection = days.ToString().PadLeft(2, '0') + "D";
                }
                else if (System.Math.Round(timeSpan.TotalDays) > 99)
                {
                    timeSection = System.Convert.ToInt32(System.Math.Round(timeSpan.TotalDays/365)).ToString().PadLeft(2, '0') + "Y";
                }
            }
            else
            {
                timeSection = "00U";
            }
            return timeSection;
        }
        /// <summary>
        /// Sub-second intervals are written as a rate, 1 divided by the interval: 0.05 s gives
        /// "20C" and 0.5 s gives "02Z". Longer intervals are written as counts: 30 s gives "30S"
        /// and 300 s gives "05M". An interval of zero takes the first branch, where 1/0 is infinity
        /// and Convert.ToInt32 throws OverflowException.
        /// </summary>
        private string getInterval()
        {
            string interval = "";

            if (mHeader.dataInterval < 0.1)
            {
                int cs = System.Convert.ToInt32(1 / mHeader.dataInterval);
                interval = cs.ToString().PadLeft(2, '0') + "C";
            }
            else if (mHeader.dataInterval < 1)
            {
                int ms = System.Convert.ToInt32(1 / mHeader.dataInterval);
                interval = ms.ToString().PadLeft(2, '0') + "Z";
            }
            else if (mHeader.dataInterval < 99)
            {
                int s = System.Convert.ToInt32(mHeader.dataInterval);
                interval = s.ToString().PadLeft(2, '0') + "S";
            }
            else if (mHeader.dataInterval < 5940)
            {
                int min = System.Convert.ToInt32(mHeader.dataInterval / 60);
                interval = min.ToString().PadLeft(2, '0') + "M";
            }
            else if (mHeader.dataInterval < 356400)
            {
                int hour = System.Convert.ToInt32(mHeader.dataInterval / 3600);
                interval = hour.ToString().PadLeft(2, '0') + "H";
            }
            else if (mHeader.dataInterval < 4276800)
            {
                interval = System.Convert.ToInt32(mHeader.dataInterval / 43200).ToString().PadLeft(2, '0') + "D";
            }
            else
            {
                interval = string.Format("{0:D2}U", 0);
            }
            return interval;
        }
        /// <summary>
        /// Counts the flags equal to 1, and more than one gives "M". With exactly one flag, its
        /// position 0 to 4 picks the letter. With none, the result is empty. Indexes 0 to 4 are
        /// read directly, so UsedSys needs at least five entries when at most one flag is set.
        /// </summary>
        private string getSystemType()
        {
            int systemTypeCount = 0;
            for (int i = 0; i < mHeader.UsedSys.Length; i++)
            {
                if (mHeader.UsedSys[i] == 1)
                {
                    systemTypeCount++;
                }
            }

            string systemType = "";

            if (systemTypeCount > 1)
            {
                systemType = "M";
            }
            else
            {
                if (mHeader.UsedSys[0] == 1)
                {
                    systemType = "G";
                }
                if (mHeader.UsedSys[1] == 1)
                {
                    systemType = "R";
                }
                if (mHeader.UsedSys[2] == 1)
                {
                    systemType = "C";
                }
                if (mHeader.UsedSys[3] == 1)
                {
                    systemType = "E";
                }
                if (mHeader.UsedSys[4] == 1)
                {
                    systemType = "J";
                }
            }
            return systemType;
        }
        private string observationSignal
        {
            get { return "O"; }
        }
        private string navigationSignal
        {
            get { return "N"; }
        }
        private string atmosphereSignal
        {
            get { return "M"; }
        }
        private string suffixName
        {
            get { return ".RNX"; }
        }

        /// <summary>
        /// Day-of-year from month and day. The leap adjustment comes from the year modulo 4: a
        /// remainder of 0 makes the multiplier 1, and any other remainder makes it 2. For 1 March
        /// in a non-leap year: 91 - 1*2 + 1 - 30 = 60.
        /// </summary>
        private int getDayOfYear(System.DateTime time)
        {
            int d = (int)(System.Math.Floor((double)time.Month * 275.0 / 9.0)
              - System.Math.Floor((double)(time.Month + 9) / 12.0)
              * (System.Math.Floor((double)(time.Year - 4
              * System.Math.Floor((double)time.Year / 4.0) + 2) / 3.0) + 1.0)
              + (double)time.Day - 30.0);

            return d;
        }
    }
}
