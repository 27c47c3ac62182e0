/*
 * Writes the decoded epochs held in GNSSObservs to a text file in a RINEX-style observation
 * layout. For each epoch it emits one '>' header line with the epoch time and the summed satellite
 * count. It then writes one row per satellite, grouped in the fixed order of the systems lettered
 * G, R, C and E. Each row is a system letter, a two-digit PRN and twelve values, each 14 wide with
 * 3 decimals. GloFreqChannelMap is a static table of GLONASS channel numbers kept alongside.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using static Code.BaseData;
namespace Code
{
	public partial class RTCM32Decoder
	{
		/// <summary>
		/// Overwrites outfile if it exists. Each system's rows are driven by its obsnum count, so
		/// obsnum must not exceed the length of that system's observation collection or the
		/// indexing throws.
		/// </summary>
		public void WriteObs(string outfile)
		{
			StreamWriter sw = File.CreateText(outfile);
			for (int i = 0; i < GNSSObservs.Count; i++)
			{
				int obsum = GNSSObservs[i].Gps.obsnum + GNSSObservs[i].Glo.obsnum + GNSSObservs[i].Cmp.obsnum + GNSSObservs[i].Gal.obsnum;
				// The seconds field adds the sub-second part of Ticks (100 ns units) to the whole
				// second, e.g. 30 s plus 5000000 ticks prints 30.5000000; the 0 that follows is
				// the epoch flag, and obsum ends the header.
				string head = "> " + GNSSObservs[i].EpochTime.datetime.Year.ToString() + " " + GNSSObservs[i].EpochTime.datetime.Month.ToString("D2") + " " + GNSSObservs[i].EpochTime.datetime.Day.ToString("D2") + " " + GNSSObservs[i].EpochTime.datetime.Hour.ToString("D2") + " " + GNSSObservs[i].EpochTime.datetime.Minute.ToString("D2") + " " + (GNSSObservs[i].EpochTime.datetime.Second + (GNSSObservs[i].EpochTime.datetime.Ticks % System.TimeSpan.TicksPerSecond) / (double)System.TimeSpan.TicksPerSecond).ToString("F7") + "  0 " + obsum.ToString();

				sw.WriteLine("{0}", head);
				for (int j = 0; j < GNSSObservs[i].Gps.obsnum; j++)
				{
					// {1,1:D2} zero-pads the PRN to two digits, so PRN 5 in the G group prints
					// G05; each value is right-aligned in 14 characters with 3 decimals.
					sw.WriteLine("{0}{1,1:D2} {2,14:f3} {3,14:f3} {4,14:f3} {5,14:f3} {6,14:f3} {7,14:f3} {8,14:f3} {9,14:f3} " +
						 "{10,14:f3} {11,14:f3} {12,14:f3} {13,14:f3} ", "G", GNSSObservs[i].Gps.GpsObsevN[j].Prn,
						GNSSObservs[i].Gps.GpsObsevN[j].C1, GNSSObservs[i].Gps.GpsObsevN[j].L1, GNSSObservs[i].Gps.GpsObsevN[j].D1, GNSSObservs[i].Gps.GpsObsevN[j].S1,
						GNSSObservs[i].Gps.GpsObsevN[j].P2, GNSSObservs[i].Gps.GpsObsevN[j].L2, GNSSObservs[i].Gps.GpsObsevN[j].D2, GNSSObservs[i].Gps.GpsObsevN[j].S2,
						GNSSObservs[i].Gps.GpsObsevN[j].P5, GNSSObservs[i].Gps.GpsObsevN[j].L5, GNSSObservs[i].Gps.GpsObsevN[j].D5, GNSSObservs[i].Gps.GpsObsevN[j].S5);
				}
				for (int j = 0; j < GNSSObservs[i].Glo.obsnum; j++)
				{
					sw.WriteLine("{0}{1,1:D2} {2,14:f3} {3,14:f3} {4,14:f3} {5,14:f3} {6,14:f3} {7,14:f3} {8,14:f3} {9,14:f3} " +
						 "{10,14:f3} {11,14:f3} {12,14:f3} {13,14:f3} ", "R", GNSSObservs[i].Glo.GlonassObsevN[j].Prn,
						GNSSObservs[i].Glo.GlonassObsevN[j].C1, GNSSObservs[i].Glo.GlonassObsevN[j].L1, GNSSObservs[i].Glo.GlonassObsevN[j].D1, GNSSObservs[i].Glo.GlonassObsevN[j].S1,
						GNSSObservs[i].Glo.GlonassObsevN[j].P2, GNSSObservs[i].Glo.GlonassObsevN[j].L2, GNSSObservs[i].Glo.GlonassObsevN[j].D2, GNSSObservs[i].Glo.GlonassObsevN[j].S2,
						GNSSObservs[i].Glo.GlonassObsevN[j].P5, GNSSObservs[i].Glo.GlonassObsevN[j].L5, GNSSObservs[i].Glo.GlonassObsevN[j].D5, GNSSObservs[i].Glo.GlonassObsevN[j].S5);
				}
				for (int j = 0; j < GNSSObservs[i].Cmp.obsnum; j++)
				{
					sw.WriteLine("{0}{1,1:D2} {2,14:f3} {3,14:f3} {4,14:f3} {5,14:f3} {6,14:f3} {7,14:f3} {8,14:f3} {9,14:f3} " +
						 "{10,14:f3} {11,14:f3} {12,14:f3} {13,14:f3} ", "C", GNSSObservs[i].Cmp.CmpObsevN[j].Prn,
						GNSSObservs[i].Cmp.CmpObsevN[j].C1, GNSSObservs[i].Cmp.CmpObsevN[j].L1, GNSSObservs[i].Cmp.CmpObsevN[j].D1, GNSSObservs[i].Cmp.CmpObsevN[j].S1,
						GNSSObservs[i].Cmp.CmpObsevN[j].P2, GNSSObservs[i].Cmp.CmpObsevN[j].L2, GNSSObservs[i].Cmp.CmpObsevN[j].D2, GNSSObservs[i].Cmp.CmpObsevN[j].S2,
						GNSSObservs[i].Cmp.CmpObsevN[j].P5, GNSSObservs[i].Cmp.CmpObsevN[j].L5, GNSSObservs[i].Cmp.CmpObsevN[j].D5, GNSSObservs[i].Cmp.CmpObsevN[j].S5);
				}
				for (int j = 0; j < GNSSObservs[i].Gal.obsnum; j++)
				{
					// For this group, the twelve written columns are the C, L, D and S values of
					// the 1, 5 and 7 sets, in that order.
					sw.WriteLine("{0}{1,1:D2} {2,14:f3} {3,14:f3} {4,14:f3} {5,14:f3} {6,14:f3} {7,14:f3} {8,14:f3} {9,14:f3} " +
						 "{10,14:f3} {11,14:f3} {12,14:f3} {13,14:f3} ", "E", GNSSObservs[i].Gal.GALObsevN[j].Prn,
						GNSSObservs[i].Gal.GALObsevN[j].C1, GNSSObservs[i].Gal.GALObsevN[j].L1, GNSSObservs[i].Gal.GALObsevN[j].D1, GNSSObservs[i].Gal.GALObsevN[j].S1,
						GNSSObservs[i].Gal.GALObsevN[j].C5, GNSSObservs[i].Gal.GALObsevN[j].L5, GNSSObservs[i].Gal.GALObsevN[j].D5, GNSSObservs[i].Gal.GALObsevN[j].S5,
						GNSSObservs[i].Gal.GALObsevN[j].C7, GNSSObservs[i].Gal.GALObsevN[j].L7, GNSSObservs[i].Gal.GALObsevN[j].D7, GNSSObservs[i].Gal.GALObsevN[j].S7,
						GNSSObservs[i].Gal.GALObsevN[j].C8, GNSSObservs[i].Gal.GALObsevN[j].L8, GNSSObservs[i].Gal.GALObsevN[j].D8, GNSSObservs[i].Gal.GALObsevN[j].S8);
				}
			}
			// Closing flushes the buffered rows to the file.
			sw.Close();
		}
		/// <summary>
		/// Thirty-two GLONASS channel numbers, each between -7 and 6, for use with the base and
		/// step frequencies in BaseData.
		/// </summary>
		static public int[] GloFreqChannelMap = {
			-7,1,-4,5,6,1,-4,5,
			6,-2,-7,0,-1,-2,-7,0,
			-1, 4,-3, 3, 2, 4,-3, 3,
			 2,-7,-7,-7,-7,-7,-7,-7 };
	}
	
}
