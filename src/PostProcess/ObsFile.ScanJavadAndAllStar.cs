/*
 * Reads a receiver binary observation file and fills obsfileheader and the caller's epoch and
 * ephemeris lists, for one layout in iScanJavad and several receiver layouts in iScanAllStar. Each
 * method first reads fixed offsets from the opening block of the file: the date, the marker or
 * receiver tag and serial, and the antenna height. It then feeds the rest of the stream, chunk by
 * chunk, to a format decoder whose completion flags are checked after every chunk. Finished epochs
 * are appended, GPS and GLONASS ephemerides are merged by reference time and PRN, and reported
 * station positions are summed. After the stream ends, an approximate position is validated,
 * epochs with no GPS week get one, and the start, end, epoch count and sampling interval are set.
 * The returned list holds status codes such as -4 (no date line) and 3 (fewer than two epochs).
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Code;
using GPSData;
using Position;

namespace PostProcess
{
	public partial class ObsFile : ISerializable
	{
		/// <summary>
		/// Javad文件扫描
		/// </summary>
		/// <param name="BReader"></param>
		/// <param name="GNSSOdatas">GNSS历元数据</param>
		/// <param name="broadcastEphemeris">GPS星历</param>
		/// <param name="GLOEphemeris">GLO星历</param>
		/// <returns>返回异常代码</returns>
		private List<int> iScanJavad(BinaryReader BReader,
			ref List<EpochObserv> GNSSOdatas,
			ref List<NavData> broadcastEphemeris,
			ref List<GLONav> GLOEphemeris)
		{
			// Status codes pile up as the scan proceeds. The -4 case returns at once, so that list
			// holds only -4 and nothing later in the header is set.
			List<int> errVals = new List<int>();

			// Holds 300 bytes: the header uses the first 256, and each loop pass reads up to 300.
			Byte[] byteBuffer = new Byte[256 + 44];
			// Rewinds so that the fixed header offsets below count from the start of the file,
			// wherever the reader was positioned.
			BReader.BaseStream.Seek(0, SeekOrigin.Begin);
			BReader.Read(byteBuffer, 0, 256);

			string strHeader = Encoding.ASCII.GetString(byteBuffer, 23, 1);
			int strtmp = 0;
			if (int.TryParse(strHeader, out strtmp))
			{
			}

			// Substring(5, 10) assumes "Date:" opens the 15-byte field, followed by a 10-character
			// date. DateTime.Parse reads that date with the current culture.
			string strtime = Encoding.ASCII.GetString(byteBuffer, 49, 15);
			if (strtime.IndexOf("Date:") < 0)
			{
				errVals.Add(-4);
				return errVals;
			}
			obsfileheader.quadatiaTime = new GPStime(DateTime.Parse(strtime.Substring(5, 10)));

			// The name is taken only when the field starts with "Pt:". The next 8 bytes are
			// trimmed and their NULs removed, so "Pt:BASE" padded with NULs gives "BASE".
			string strMaker = Encoding.ASCII.GetString(byteBuffer, 75, 11);
			if (strMaker.IndexOf("Pt:") == 0)
			{
				obsfileheader.MarkerName = strMaker.Substring(3, 8).Trim().Replace("\0", "");
			}
			// Without a "Pt:" prefix, MarkerName keeps whatever value it already had, so -1 is
			// added only if that value is empty.
			if (obsfileheader.MarkerName == "")
			{
				errVals.Add(-1);
			}
			// A 16-bit unsigned value read by BitConverter at offset 130 and scaled by 1/1000.
			obsfileheader.AntiHeight = (UInt16)BitConverter.ToUInt16(byteBuffer, 130);
			obsfileheader.AntiHeight /= 1000;
			obsfileheader.AntHType = 1;

			#region 扫描数据文件开始部分

			int byteTotalRead = 0;
			bool bFirstEpoch = true;

			obsfileheader.EpochNum = 0;

			// Starts at MaxValue so that the first positive epoch gap becomes the minimum. If
			// fewer than two epochs are accepted it stays MaxValue, and the rounding below turns
			// it into infinity.
			double inv = Double.MaxValue;
			GPStime quadatiaTime = new GPStime();
			double gpstimeMin = 0;
			int epochTimeCnt = 0;

			double smpos_x = 0;
			double smpos_y = 0;
			double smpos_z = 0;

			double avg_x = 0.0;
			double avg_y = 0.0;
			double avg_z = 0.0;
			bool bFlagPOSB = false;

			obsfileheader.GPSObsType[0] = (byte)1;
			obsfileheader.GPSObsType[4] = (byte)1;

			obsfileheader.GPSObsType[2] = (byte)1;
			obsfileheader.GPSObsType[5] = (byte)1;

			TopconDecoder tpDecoder = new TopconDecoder();

			do
			{
				// The loop stops once a read returns 0, and that final pass still hands the
				// decoder a zero count.
				byteTotalRead = BReader.Read(byteBuffer, 0, 300);
				tpDecoder.ParseByteArray(byteBuffer, byteTotalRead);

				#region 平差数据

				// Flags are checked after every chunk, so epochs are collected as soon as the
				// decoder reports them finished.
				if (tpDecoder._bIs_1004Finished == true)
				{
					EpochObserv[] GNSSOdataTemps = tpDecoder.GetGNSSEpochdatas();

					for (int i = 0; i < GNSSOdataTemps.Length; ++i)
					{
						if (bFirstEpoch == true)
						{
							bFirstEpoch = false;
						}
						else
						{
							// Gaps use seconds of week. Adding 604800 repairs a rollover: a
							// previous value of 604799 and a new value of 1 give -604798 + 604800
							// = 2. A gap of zero or less marks a duplicate or backward epoch,
							// which is dropped without updating gpstimeMin.
							double second = GNSSOdataTemps[i].EpochTime.Second;
							double interval = second - gpstimeMin;
							if (interval < -302400)
							{
								interval += 604800;
							}
							if (interval <= 0)
							{
								continue;
							}
							if (interval < inv)
							{
								inv = interval;
							}
						}

						// The first epoch is accepted unchecked. Each later accepted epoch becomes
						// the reference for the next gap.
						GNSSOdatas.Add(GNSSOdataTemps[i]);

						gpstimeMin = GNSSOdataTemps[i].EpochTime.Second;
					}
				}

				if (tpDecoder._bIs_1019Finished == true)
				{
					// Merge rule: a record with the same reference time and PRN replaces the
					// stored one, and any other record is appended. The lookup is linear.
					// NavStartWeek is taken from the first appended record while it is still 0,
					// and NavEndWeek from the most recently appended one.
					NavData[] navdata = tpDecoder.GetGPSNdatas();
					for (int j = 0; j < navdata.Length; ++j)
					{
						bool bExistPrn = false;
						for (int k = 0; k < broadcastEphemeris.Count; k++)
						{
							if (broadcastEphemeris[k].referenceTime.Equals(navdata[j].referenceTime) && broadcastEphemeris[k].ulPRN == navdata[j].ulPRN)
							{
								bExistPrn = true;
								broadcastEphemeris[k] = (navdata[j]);
								break;
							}
						}
						if (bExistPrn == false)
						{
							broadcastEphemeris.Add(navdata[j]);
							if (obsfileheader.NavStartWeek == 0)
							{
								obsfileheader.NavStartWeek = navdata[j].referenceTime.Week;
							}
							obsfileheader.NavEndWeek = navdata[j].referenceTime.Week;
						}
					}
				}

				if (tpDecoder._bIs_1020Finished == true)
				{
					// GLONASS records merge the same way, keyed by reference time and prn. A
					// leap-second value above 8 in an appended record is written to the
					// project-wide ProDoc.ProInfo.UTCLeap, and the last such record wins.
					GLONav[] glodata = tpDecoder.GetGLONdatas();
					for (int j = 0; j < glodata.Length; ++j)
					{
						bool bExistPrn = false;
						for (int k = 0; k < GLOEphemeris.Count; k++)
						{
							if (GLOEphemeris[k].referenceTime.Equals(glodata[j].referenceTime) && GLOEphemeris[k].prn == glodata[j].prn)
							{
								bExistPrn = true;
								GLOEphemeris[k] = (glodata[j]);
								break;
							}
						}
						if (bExistPrn == false)
						{
							GLOEphemeris.Add(glodata[j]);

							if (glodata[j].leapseconds > 8)
							{
								ProDoc.ProInfo.UTCLeap = glodata[j].leapseconds;
							}
						}
					}
				}

				#endregion 平差数据
			} while (byteTotalRead > 0);

			// Copied only after the whole stream is read, because leap seconds arrive inside
			// GLONASS messages.
			OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;

			// Averaged positions are accepted as latitude within ±π/2, longitude within ±π and
			// height within ±20000. All three below 1e-20 count as no position. A passing triple
			// is converted through GeoPosition to ApproxPos, and anything else adds code 2.
			if (bFlagPOSB == false)
			{
				if (epochTimeCnt != 0)
				{
					avg_x = smpos_x / epochTimeCnt;
					avg_y = smpos_y / epochTimeCnt;
					avg_z = smpos_z / epochTimeCnt;
				}
				bFlagPOSB = true;

				if (Math.Abs(avg_x) > (Math.PI / 2) || Math.Abs(avg_y) > Math.PI || Math.Abs(avg_z) > 20000)
				{
					bFlagPOSB = false;
				}
				else if (Math.Abs(avg_x) < 0.00000000000000000001 && Math.Abs(avg_y) < 0.00000000000000000001 && Math.Abs(avg_z) < 0.00000000000000000001)
				{
					bFlagPOSB = false;
				}
				if (bFlagPOSB)
				{
					obsfileheader.ApproxPos = (new GeoPosition(avg_x, avg_y, avg_z)).ConvertToSpatialPosition();
				}
				else
				{
					errVals.Add(2);
				}
			}

			// Start and end are set before the week repair, because the repair compares each
			// epoch's seconds with theirs.
			if (GNSSOdatas.Count > 0)
			{
				obsfileheader.startTime = GNSSOdatas[0].EpochTime.Clone();
				obsfileheader.endTime = GNSSOdatas[GNSSOdatas.Count - 1].EpochTime.Clone();
			}

			// Repairs epochs whose week is 0 or less. When start seconds exceed end seconds, the
			// data crossed a week boundary. With ephemeris weeks, take start 604000, end 1000 and
			// NavEndWeek 2200: an epoch at 604500 gets 2199 and one at 500 gets 2200. Without a
			// crossing, the epoch gets NavStartWeek. Without ephemeris, the file date's week is
			// used, plus one after the crossing.
			for (int i = 0; i < GNSSOdatas.Count; i++)
			{
				double secondt = GNSSOdatas[i].EpochTime.Second;

				if (GNSSOdatas[i].EpochTime.Week <= 0)
				{
					if (obsfileheader.NavStartWeek > 0)
					{
						if ((secondt > obsfileheader.endTime.Second) && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
						{
							GNSSOdatas[i].EpochTime.Week = obsfileheader.NavEndWeek - 1;
							GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavEndWeek - 1;
						}
						else if (secondt <= obsfileheader.endTime.Second && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
						{
							GNSSOdatas[i].EpochTime.Week = obsfileheader.NavEndWeek;
							GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavEndWeek;
						}
						else
						{
							GNSSOdatas[i].EpochTime.Week = obsfileheader.NavStartWeek;
							GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavStartWeek;
						}
					}
					else
					{
						int zhdweek = obsfileheader.quadatiaTime.Week;
						if (secondt <= obsfileheader.endTime.Second && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
						{
							GNSSOdatas[i].EpochTime.Week = zhdweek + 1;
							GNSSOdatas[i].Gps.Gpstime.Week = zhdweek + 1;
						}
						else
						{
							GNSSOdatas[i].EpochTime.Week = zhdweek;
							GNSSOdatas[i].Gps.Gpstime.Week = zhdweek;
						}
					}
				}
			}

			// Cloned again because the earlier clones still carry the weeks from before the
			// repair.
			if (GNSSOdatas.Count > 0)
			{
				obsfileheader.startTime = GNSSOdatas[0].EpochTime.Clone();
				obsfileheader.endTime = GNSSOdatas[GNSSOdatas.Count - 1].EpochTime.Clone();
			}

			//取～10-2
			obsfileheader.Internal = Math.Round(inv * 100) / 100; ;
			// Internal has just been rounded to two decimals, so 0.99999 becomes 1.
			obsfileheader.EpochNum = GNSSOdatas.Count;
			if (obsfileheader.EpochNum < 2)
			{
				errVals.Add(3);
			}
			#endregion 扫描数据文件开始部分
			return errVals;
		}

		/// <summary>
		/// HD8200,HD8200B,HD5800,C200S的文件读历元,nav文件的读取
		/// </summary>
		/// <param name="BReader"></param>
		/// <param name="GNSSOdatas">GNSS历元数据</param>
		/// <param name="broadcastEphemeris">GPS卫星星历</param>
		/// <param name="GLOEphemeris">GLO星历</param>
		/// <returns>返回异常代码</returns>
		private List<int> iScanAllStar(BinaryReader BReader,
			ref List<EpochObserv> GNSSOdatas,
			ref List<NavData> broadcastEphemeris,
			ref List<GLONav> GLOEphemeris)
		{
			List<int> errVals = new List<int>();

			// The header block is 0x290 bytes and stays in this buffer until the first loop read
			// overwrites it.
			Byte[] byteBuffer = new Byte[1024];
			BReader.BaseStream.Seek(0, SeekOrigin.Begin);
			BReader.Read(byteBuffer, 0, 0x290);

			// Version 2 is chosen only when byte 23 is the digit 2. The version decides the width
			// of the serial field below.
			int Ver = 1;

			string straaa = Encoding.ASCII.GetString(byteBuffer, 23, 1);
			int strtmp = 0;
			if (int.TryParse(straaa, out strtmp))
			{
				if (strtmp == 2)
				{
					Ver = 2;
				}
			}

			Byte monthT = (byte)byteBuffer[0x046];
			Byte dayT = (byte)byteBuffer[0x047];
			UInt16 yearT = (UInt16)BitConverter.ToUInt16(byteBuffer, 0x048);

			// Bytes 0x46 and 0x47 must be 1..31 and 1..12, and the year 1980..2100. Otherwise all
			// three take a fixed 1980 fallback. That date's week later fills missing epoch weeks,
			// and the AllStar decoder also receives it.
			if (monthT <= 0 || monthT > 31
				|| dayT <= 0 || dayT > 12
				|| yearT < 1980 || yearT > 2100)// 距今最近GPS设备生产年份为1980年
			{
				yearT = 1980;
				dayT = 1;
				monthT = 6;
			}
			obsfileheader.quadatiaTime = new GPStime(yearT, dayT, monthT, 0, 0, 0.0);

			// Nothing in this method reads a marker name, so -1 depends only on the value
			// MarkerName already holds.
			if (obsfileheader.MarkerName == "")
			{
				errVals.Add(-1);
			}
			obsfileheader.AntiHeight = (UInt16)BitConverter.ToUInt16(byteBuffer, 130);
			obsfileheader.AntiHeight /= 1000;
			obsfileheader.AntHType = 1;

			string straa = Encoding.ASCII.GetString(byteBuffer, 160, 12);
			// The receiver is chosen from a bracketed tag in the 12 bytes at offset 160. Only the
			// JAVADS and 5800N0 tags set iObsVersion, which selects the decoder below. An unlisted
			// tag uses the text between its brackets, so "[ABC12]" gives "ABC12", and a missing or
			// empty pair gives "unknown".
			if (straa.Contains("[HD8200]"))
			{
				obsfileheader.rover = new AntennaAndReceiver.Receiver("HD8200B Internal Antenna", "", "HD8200B");
			}
			else if (straa.Contains("[HD8201]"))
			{
				obsfileheader.rover = new AntennaAndReceiver.Receiver("HD8200 Internal Antenna", "", "HD8200");
			}
			else if (straa.Contains("[JAVADS]"))
			{
				obsfileheader.iObsVersion = 3500;
				obsfileheader.rover = new AntennaAndReceiver.Receiver("AT2200", "", "AT2200");
			}
			else if (straa.Contains("[5800N0]"))
			{
				obsfileheader.iObsVersion = 5400;
				obsfileheader.rover = new AntennaAndReceiver.Receiver("HD5800", "", "HD5800");
			}
			else if (straa.Contains("[8200S0]"))
			{
				obsfileheader.rover = new AntennaAndReceiver.Receiver("HD8200E", "", "HD8200E");
			}
			else
			{
				string str = "unknown";
				int innn = straa.IndexOf("[");
				int outt = straa.IndexOf("]");
				if (innn >= 0 && outt > (innn + 1))
				{
					str = straa.Substring(innn + 1, outt - innn - 1);
				}
				obsfileheader.rover = new AntennaAndReceiver.Receiver(str, "", str);
			}

			obsfileheader.ant = new AntennaAndReceiver.Antenna("unkown");

			// Streaming resumes at 0x96, so header bytes after that offset also reach the decoder.
			// Fields parsed from here on still come from byteBuffer.
			BReader.BaseStream.Seek(0x096, SeekOrigin.Begin);
			int ivalue = 0;

			if (Ver == 1)
			{
				// The serial is the text starting three characters after "ID", with spaces turned
				// into zeros. For example, "ID:12 3456" gives "12 3456", then 1203456. A parse
				// failure stores a placeholder number and adds -6.
				string snStr = Encoding.ASCII.GetString(byteBuffer, 0xB3, 10);
				bool ret = int.TryParse(snStr.Substring(snStr.IndexOf("ID") + 3, snStr.Length - (snStr.IndexOf("ID") + 3)).Replace(' ', '0'), out ivalue);
				if (!ret)
				{
					ivalue = 1234567;
					errVals.Add(-6);
				}
			}
			else if (Ver == 2)
			{
				string snStrtt = Encoding.ASCII.GetString(byteBuffer, 0xB3, 11);
				bool ret = int.TryParse(snStrtt.Substring(snStrtt.IndexOf("ID") + 3, snStrtt.Length - (snStrtt.IndexOf("ID") + 3)).Replace(' ', '0'), out ivalue);
				if (!ret)
				{
					ivalue = 12345678;
					errVals.Add(-6);
				}
			}
			obsfileheader.RoverID = ivalue.ToString();

			double wantedanth = 0.0;//天线相位中心高

			// isHaveAntaData decides which receiver conversion turns AntiHeight into
			// trueAntiHeight. A failure in either one adds code 1.
			if (!obsfileheader.ant.isHaveAntaData)
			{
				bool bret = obsfileheader.rover.GetTruePRPHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out wantedanth);
				if (!bret)
				{
					errVals.Add(1);
				}
			}
			else
			{
				bool bret = obsfileheader.rover.GetBottomHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out wantedanth);
				if (!bret)
				{
					errVals.Add(1);
				}
			}
			obsfileheader.trueAntiHeight = wantedanth;

			#region 扫描数据文件开始部分

			int byteTotalRead = 0;
			bool bFirstEpoch = true;

			obsfileheader.EpochNum = 0;

			double inv = Double.MaxValue;
			// This local holds the previous accepted epoch time for the 5400 branch. It is
			// separate from obsfileheader.quadatiaTime.
			GPStime quadatiaTime = new GPStime();
			double gpstimeMin = 0;
			int epochTimeCnt = 0;

			double smpos_x = 0;
			double smpos_y = 0;
			double smpos_z = 0;

			double avg_x = 0.0;
			double avg_y = 0.0;
			double avg_z = 0.0;
			bool bFlagPOSB = false;

			// Three stream paths follow: NovatelDecoderEx for 5400, JavadDecoder for 3500, and
			// AllStarDecoder for any other value. Each reads 200-byte chunks.
			if (obsfileheader.iObsVersion == 5400)
			{
				//观测值
				obsfileheader.GPSObsType[0] = (byte)1;
				obsfileheader.GPSObsType[4] = (byte)1;

				obsfileheader.GPSObsType[2] = (byte)1;
				obsfileheader.GPSObsType[5] = (byte)1;

				obsfileheader.GPSObsType[7] = (byte)1;
				obsfileheader.GPSObsType[8] = (byte)1;

				NovatelDecoderEx tpDecoder = new NovatelDecoderEx();

				do
				{
					byteTotalRead = BReader.Read(byteBuffer, 0, 200);
					tpDecoder.DecodeStream(byteBuffer, 0, byteTotalRead);

					#region 平差数据

					if (tpDecoder._bIs_POSBLHFinished)
					{
						// Each reported latitude, longitude and height triple is summed and
						// counted. The sums are averaged after the loop only if no position has
						// been accepted yet.
						List<double[]> bl = tpDecoder.GetStationBLH();
						for (int i = 0; i < bl.Count; i++)
						{
							smpos_x += bl[i][0];
							smpos_y += bl[i][1];
							smpos_z += bl[i][2];
							epochTimeCnt++;
						}
					}

					if (tpDecoder._bIs_1004Finished == true)
					{
						EpochObserv[] GNSSOdataTemps = tpDecoder.GetGNSSEpochdatas();

						for (int i = 0; i < GNSSOdataTemps.Length; ++i)
						{
							if (bFirstEpoch == true)
							{
								obsfileheader.startTime = GNSSOdataTemps[i].EpochTime.Clone();
								obsfileheader.endTime = GNSSOdataTemps[i].EpochTime.Clone();
								bFirstEpoch = false;
							}
							else
							{
								// In this branch gaps come from subtracting full GPStime values
								// rather than seconds of week, so no rollover adjustment is
								// applied. End time grows with each accepted epoch.
								double interval = GNSSOdataTemps[i].EpochTime - quadatiaTime;
								if (interval <= 0)
								{
									continue;
								}
								obsfileheader.endTime = GNSSOdataTemps[i].EpochTime.Clone();
								if (interval < inv)
								{
									inv = interval;
								}
							}

							GNSSOdatas.Add(GNSSOdataTemps[i]);

							quadatiaTime = GNSSOdataTemps[i].EpochTime.Clone();
						}
					}

					if (tpDecoder._bIs_1019Finished == true)
					{
						NavData[] navdata = tpDecoder.GetGPSNdatas();
						for (int j = 0; j < navdata.Length; ++j)
						{
							bool bExistPrn = false;
							for (int k = 0; k < broadcastEphemeris.Count; k++)
							{
								if (broadcastEphemeris[k].referenceTime.Equals(navdata[j].referenceTime) && broadcastEphemeris[k].ulPRN == navdata[j].ulPRN)
								{
									bExistPrn = true;
									broadcastEphemeris[k] = (navdata[j]);
									break;
								}
							}
							if (bExistPrn == false)
							{
								broadcastEphemeris.Add(navdata[j]);
								if (obsfileheader.NavStartWeek == 0)
								{
									obsfileheader.NavStartWeek = navdata[j].referenceTime.Week;
								}
								obsfileheader.NavEndWeek = navdata[j].referenceTime.Week;
							}
						}
					}

					if (tpDecoder._bIs_1020Finished == true)
					{
						GLONav[] glodata = tpDecoder.GetGLONdatas();
						for (int j = 0; j < glodata.Length; ++j)
						{
							bool bExistPrn = false;
							for (int k = 0; k < GLOEphemeris.Count; k++)
							{
								if (GLOEphemeris[k].referenceTime.Equals(glodata[j].referenceTime) && GLOEphemeris[k].prn == glodata[j].prn)
								{
									bExistPrn = true;
									GLOEphemeris[k] = (glodata[j]);
									break;
								}
							}
							if (bExistPrn == false)
							{
								GLOEphemeris.Add(glodata[j]);

								if (glodata[j].leapseconds > 8)
								{
									ProDoc.ProInfo.UTCLeap = glodata[j].leapseconds;
								}
							}
						}
					}

					#endregion 平差数据
				} while (byteTotalRead > 0);
			}
			else if (obsfileheader.iObsVersion == 3500)
			{
				//观测值
				obsfileheader.GPSObsType[0] = (byte)1;
				obsfileheader.GPSObsType[4] = (byte)1;

				obsfileheader.GPSObsType[2] = (byte)1;
				obsfileheader.GPSObsType[5] = (byte)1;

				JavadDecoder tpDecoder = new JavadDecoder();

				do
				{
					byteTotalRead = BReader.Read(byteBuffer, 0, 200);
					tpDecoder.ParseByteArray(byteBuffer, 0, byteTotalRead);

					#region 平差数据

					if (tpDecoder._bIs_POSBLHFinished)
					{
						List<double[]> bl = tpDecoder.GetStationBLH();
						for (int i = 0; i < bl.Count; i++)
						{
							smpos_x += bl[i][0];
							smpos_y += bl[i][1];
							smpos_z += bl[i][2];
							epochTimeCnt++;
						}
					}

					// The 3500 branch handles epochs and GPS ephemerides only, so GLOEphemeris and
					// the leap seconds stay as they were.
					if (tpDecoder._bIs_1004Finished == true)
					{
						EpochObserv[] GNSSOdataTemps = tpDecoder.GetGNSSEpochdatas();

						for (int i = 0; i < GNSSOdataTemps.Length; ++i)
						{
							if (bFirstEpoch == true)
							{
								bFirstEpoch = false;
							}
							else
							{
								double second = GNSSOdataTemps[i].EpochTime.Second;
								double interval = second - gpstimeMin;
								if (interval < -302400)
								{
									interval += 604800;
								}
								if (interval <= 0)
								{
									continue;
								}
								if (interval < inv)
								{
									inv = interval;
								}
							}

							GNSSOdatas.Add(GNSSOdataTemps[i]);

							gpstimeMin = GNSSOdataTemps[i].EpochTime.Second;
						}
					}

					if (tpDecoder._bIs_1019Finished == true)
					{
						NavData[] navdata = tpDecoder.GetGPSNdatas();
						for (int j = 0; j < navdata.Length; ++j)
						{
							bool bExistPrn = false;
							for (int k = 0; k < broadcastEphemeris.Count; k++)
							{
								if (broadcastEphemeris[k].referenceTime.Equals(navdata[j].referenceTime) && broadcastEphemeris[k].ulPRN == navdata[j].ulPRN)
								{
									bExistPrn = true;
									broadcastEphemeris[k] = (navdata[j]);
									break;
								}
							}
							if (bExistPrn == false)
							{
								broadcastEphemeris.Add(navdata[j]);
								if (obsfileheader.NavStartWeek == 0)
								{
									obsfileheader.NavStartWeek = navdata[j].referenceTime.Week;
								}
								obsfileheader.NavEndWeek = navdata[j].referenceTime.Week;
							}
						}
					}

					#endregion 平差数据
				} while (byteTotalRead > 0);
			}
			else
			{
				//观测值
				obsfileheader.GPSObsType[0] = (byte)1;
				obsfileheader.GPSObsType[4] = (byte)1;

				obsfileheader.GPSObsType[2] = (byte)0;
				obsfileheader.GPSObsType[5] = (byte)0;

				//近似位置修改
				avg_x = BitConverter.ToDouble(byteBuffer, 90);
				avg_y = BitConverter.ToDouble(byteBuffer, 98);
				avg_z = BitConverter.ToSingle(byteBuffer, 106);
				bFlagPOSB = true;

				if (Math.Abs(avg_x) > (Math.PI / 2) || Math.Abs(avg_y) > Math.PI || Math.Abs(avg_z) > 20000)
				{
					bFlagPOSB = false;
				}
				else if (Math.Abs(avg_x) < 0.00000000000000000001 && Math.Abs(avg_y) < 0.00000000000000000001 && Math.Abs(avg_z) < 0.00000000000000000001)
				{
					bFlagPOSB = false;
				}
				if (bFlagPOSB)
				{
					obsfileheader.ApproxPos = (new GeoPosition(avg_x, avg_y, avg_z)).ConvertToSpatialPosition();
				}

				AllStarDecoder tpDecoder = new AllStarDecoder();
				// The decoder receives the header date, which may be the 1980 fallback.
				tpDecoder.utcDataTime = obsfileheader.quadatiaTime.datetime;

				do
				{
					byteTotalRead = BReader.Read(byteBuffer, 0, 200);
					tpDecoder.ParseByteArray(byteBuffer, 0, byteTotalRead);

					#region 平差数据
					if (tpDecoder._bIs_POSBLHFinished)
					{
						List<double[]> bl = tpDecoder.GetStationBLH();
						for (int i = 0; i < bl.Count; i++)
						{
							smpos_x += bl[i][0];
							smpos_y += bl[i][1];
							smpos_z += bl[i][2];
							epochTimeCnt++;
						}
					}

					if (tpDecoder._bIs_1004Finished == true)
					{
						EpochObserv[] GNSSOdataTemps = tpDecoder.GetGNSSEpochdatas();

						for (int i = 0; i < GNSSOdataTemps.Length; ++i)
						{
							if (bFirstEpoch == true)
							{
								bFirstEpoch = false;
							}
							else
							{
								double second = GNSSOdataTemps[i].EpochTime.Second;
								double interval = second - gpstimeMin;
								if (interval < -302400)
								{
									interval += 604800;
								}
								if (interval <= 0)
								{
									continue;
								}
								if (interval < inv)
								{
									inv = interval;
								}
							}
							GNSSOdatas.Add(GNSSOdataTemps[i]);

							gpstimeMin = GNSSOdataTemps[i].EpochTime.Second;
						}
					}

					if (tpDecoder._bIs_1019Finished == true)
					{
						NavData[] navdata = tpDecoder.GetGPSNdatas();
						for (int j = 0; j < navdata.Length; ++j)
						{
							bool bExistPrn = false;
							for (int k = 0; k < broadcastEphemeris.Count; k++)
							{
								if (broadcastEphemeris[k].referenceTime.Equals(navdata[j].referenceTime) && broadcastEphemeris[k].ulPRN == navdata[j].ulPRN)
								{
									bExistPrn = true;
									broadcastEphemeris[k] = (navdata[j]);
									break;
								}
							}
							if (bExistPrn == false)
							{
								broadcastEphemeris.Add(navdata[j]);
								if (obsfileheader.NavStartWeek == 0)
								{
									obsfileheader.NavStartWeek = navdata[j].referenceTime.Week;
								}
								obsfileheader.NavEndWeek = navdata[j].referenceTime.Week;
							}
						}
					}

					#endregion 平差数据
				} while (byteTotalRead > 0);
			}

			// Used only when no header position passed. It averages the decoder positions, and
			// failing the bounds adds code 2.
			if (bFlagPOSB == false)
			{
				if (epochTimeCnt != 0)
				{
					avg_x = smpos_x / epochTimeCnt;
					avg_y = smpos_y / epochTimeCnt;
					avg_z = smpos_z / epochTimeCnt;
				}
				bFlagPOSB = true;

				if (Math.Abs(avg_x) > (Math.PI / 2) || Math.Abs(avg_y) > Math.PI || Math.Abs(avg_z) > 20000)
				{
					bFlagPOSB = false;
				}
				else if (Math.Abs(avg_x) < 0.00000000000000000001 && Math.Abs(avg_y) < 0.00000000000000000001 && Math.Abs(avg_z) < 0.00000000000000000001)
				{
					bFlagPOSB = false;
				}
				if (bFlagPOSB)
				{
					obsfileheader.ApproxPos = (new GeoPosition(avg_x, avg_y, avg_z)).ConvertToSpatialPosition();
				}
				else
				{
					errVals.Add(2);
				}
			}

			OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;


			// tk is set only when the leap seconds exceed 8. It is computed from EpochTime before
			// the week repair below changes any weeks.
			for (int i = 0; i < GNSSOdatas.Count; i++)
			{
				if (ProDoc.ProInfo.UTCLeap > 8)
				{
					GNSSOdatas[i].Glo.tk = Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, ProDoc.ProInfo.UTCLeap);
				}
			}

			if (GNSSOdatas.Count > 0)
			{
				obsfileheader.startTime = GNSSOdatas[0].EpochTime.Clone();
				obsfileheader.endTime = GNSSOdatas[GNSSOdatas.Count - 1].EpochTime.Clone();
			}

			// Same week-filling rules as in iScanJavad, applied to both EpochTime and Gps.Gpstime.
			for (int i = 0; i < GNSSOdatas.Count; i++)
			{
				double seconT = GNSSOdatas[i].EpochTime.Second;

				if (GNSSOdatas[i].EpochTime.Week <= 0)
				{
					if (obsfileheader.NavStartWeek > 0)
					{
						if ((seconT > obsfileheader.endTime.Second) && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
						{
							GNSSOdatas[i].EpochTime.Week = obsfileheader.NavEndWeek - 1;
							GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavEndWeek - 1;
						}
						else if (seconT <= obsfileheader.endTime.Second && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
						{
							GNSSOdatas[i].EpochTime.Week = obsfileheader.NavEndWeek;
							GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavEndWeek;
						}
						else
						{
							GNSSOdatas[i].EpochTime.Week = obsfileheader.NavStartWeek;
							GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavStartWeek;
						}
					}
					else
					{
						int zhdweek = obsfileheader.quadatiaTime.Week;
						if (seconT <= obsfileheader.endTime.Second && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
						{
							GNSSOdatas[i].EpochTime.Week = zhdweek + 1;
							GNSSOdatas[i].Gps.Gpstime.Week = zhdweek + 1;
						}
						else
						{
							GNSSOdatas[i].EpochTime.Week = zhdweek;
							GNSSOdatas[i].Gps.Gpstime.Week = zhdweek;
						}
					}
				}
			}

			if (GNSSOdatas.Count > 0)
			{
				obsfileheader.startTime = GNSSOdatas[0].EpochTime.Clone();
				obsfileheader.endTime = GNSSOdatas[GNSSOdatas.Count - 1].EpochTime.Clone();
			}

			//取～10-2
			obsfileheader.Internal = Math.Round(inv * 100) / 100; ;
			// Fewer than two accepted epochs adds code 3. In that case Internal is infinity,
			// because inv never left MaxValue.
			obsfileheader.EpochNum = GNSSOdatas.Count;
			if (obsfileheader.EpochNum < 2)
			{
				errVals.Add(3);
			}
			#endregion 扫描数据文件开始部分
			return errVals;
		}
	}
}
