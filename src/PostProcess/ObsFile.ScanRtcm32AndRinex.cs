/*
 * Reads a raw GNSS observation recording, either an RTCM stream with a fixed 512-byte leading
 * block or a RINEX observation file plus its navigation files, into caller-supplied epoch and
 * ephemeris lists while filling obsfileheader, and can then write the epochs and header to a
 * project file. iScanRTCM32 takes date, antenna height, receiver, antenna type, agency and ID from
 * fixed offsets in the leading block, then pushes the stream through an RTCM decoder in chunks and
 * repairs week numbers and leap seconds afterwards. iScanRinexFile loads the observation file,
 * calls iScanRinexNFile to merge navigation records, and derives leap seconds, interval and time
 * span. Both scanners report problems as a list of integer codes instead of throwing, and the
 * project leap value in ProDoc.ProInfo.UTCLeap is shared state they read and overwrite. The
 * serializers write whatever obsfileheader currently holds, so they reflect the most recent scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace PostProcess
{
    public partial class ObsFile : ISerializable 
    {
        /// <summary>
        /// Appends to the three ref lists without clearing them. Codes returned: -4 when the date
        /// tag is missing (returns at once), -1 for an empty marker name, -6 when the ID is not
        /// numeric, 1 when the antenna height conversion fails, 2 when no station coordinate was
        /// decoded, -7 for an implausible GPS–GLONASS offset, 3 for fewer than two epochs, and 11
        /// when the time span is too long for the interval.
        /// </summary>
        private List<int> iScanRTCM32(BinaryReader BReader, ref List<GPSData.EpochObserv> GNSSOdatas, ref List<GPSData.NavData> broadcastEphemeris, ref List<GPSData.GLONav> GLOEphemeris)
        {
            int i = 0;
            int j = 0;
            List<int> result = new List<int>();
            byte[] data = new byte[512];
            // The first 512 bytes form a fixed-layout block; every header field below is read from
            // this buffer at a fixed offset.
            BReader.BaseStream.Seek(0x00, SeekOrigin.Begin);
            BReader.Read(data, 0, 512);
            int iRtcmVer = 1;   //1:3.1 2:3.2

            // A single ASCII digit at offset 23 selects the layout: '2' means version 3.2, and any
            // other character, including a non-digit, leaves the 3.1 layout. The choice only
            // changes the width of the ID field read at offset 179.
            string strrtcmver = Encoding.ASCII.GetString(data, 23, 1);
            int ichek_version = 0;
            if (int.TryParse(strrtcmver, out ichek_version) && ichek_version==2)
            {
                iRtcmVer = 2;
            }

            byte month = data[70];
            byte day = data[71];
            UInt16 year = BitConverter.ToUInt16(data, 72);
            // Values outside the accepted ranges are replaced by one fixed default date.
            if (month <= 0 || month > 31 || day <= 0 || day > 12 || year < 1980 || year > 2100)
            {
                year = 1980;
                day = 1;
                month = 6;
            }
            // The 15 bytes at offset 49 must contain the "Date:" tag; without it the file is
            // rejected with -4 before any decoding.
            string date = Encoding.ASCII.GetString(data, 49, 15);
            if (date.IndexOf("Date:") < 0)
            {
                result.Add(-4);
                return result;
            }
            // Substring(5, 10) assumes the tag opens the field and is followed by a 10-character
            // date, which DateTime.Parse reads under the current culture. This date becomes the
            // reference for leap seconds and for the fallback week number.
            obsfileheader.quadatiaTime = new GPSData.GPStime(DateTime.Parse(date.Substring(5, 10)));
            // An empty marker name is only reported as -1; scanning continues.
            if (obsfileheader.MarkerName == "")
            {
                result.Add(-1);
            }
            //get height
            obsfileheader.AntiHeight = BitConverter.ToUInt16(data, 130);
            // The height is stored as a 16-bit count in millimetres, so 1523 becomes 1.523 m.
            // Height type 1 is what the PRP or bottom-height conversion further down receives.
            obsfileheader.AntiHeight /= 1000.0;
            obsfileheader.AntHType = 1;

            //get antenna
            string str8 = Encoding.ASCII.GetString(data, 160, 12);
            // A bracketed tag within the 12 bytes at offset 160 chooses the receiver model; some
            // tag pairs map to the same model.
            if (str8.Contains("[HD188S]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("HD5800", "", "HD5800");
            }
            else if (str8.Contains("[HDV8SS]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("V8", "", "V8");
            }
            else if (str8.Contains("[HDV9SS]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("V9", "", "V9");
            }
            else if (str8.Contains("[HDV30S]") || str8.Contains("[HDV31S]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("V30", "", "V30");
            }

            else if (str8.Contains("[iRTK]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("iRTK", "", "iRTK");
            }
            else if (str8.Contains("[HDH32G]") || str8.Contains("[HDH32S]"))
            {
                obsfileheader.rover = new AntennaAndReceiver.Receiver("H32", "", "H32");
            }
            else
            {
                // Unrecognized tags use the text between the first '[' and the first ']', so
                // "[XY7]" gives "XY7"; missing brackets or empty brackets leave "unknown".
                string antstr = "unknown";
                int pos1 = str8.IndexOf("[");
                int pos2 = str8.IndexOf("]");
                if (pos1>=0 && pos2>pos1+1)
                {
                    antstr = str8.Substring(pos1+1,pos2-pos1-1);
                }
                obsfileheader.rover = new AntennaAndReceiver.Receiver(antstr, "", antstr);
            }
            //get antenna type
            if (data[224] != 0xFF)
            {
                string str9 = Encoding.ASCII.GetString(data, 224, 8);
                int iindex = str9.IndexOf("\0");
                if (iindex > 0)
                {
                    // The receiver's Comment carries the antenna type text; the Antenna object
                    // built below is created from it.
                    obsfileheader.rover.Comment = str9.Substring(0, iindex);
                }
            }
            if (data[232] != 0xFF)
            {
                string str9 = Encoding.ASCII.GetString(data, 232, 20);
                int iindex = str9.IndexOf("\0");
                if (iindex > 0)
                {
                    // Same rule as the antenna type field: 20 bytes, 0xFF means absent, text ends
                    // at the first NUL.
                    obsfileheader.agency = str9.Substring(0, iindex);
                }
            }
            //check antenna type
            obsfileheader.ant = new AntennaAndReceiver.Antenna(obsfileheader.rover.Comment);
            // Chunked decoding starts at offset 150, so the remainder of the 512-byte block is
            // also passed through the decoder.
            BReader.BaseStream.Seek(150, SeekOrigin.Begin);
            int ichallonge = 0;
            if (iRtcmVer==1)
            {
                string strchallonge = Encoding.ASCII.GetString(data, 179, 10);
                // Takes everything from three characters after "ID" (the tag plus one separator)
                // to the end and turns spaces into zeros, e.g. "ID:0012 34" gives "0012034",
                // parsed as 12034. A non-numeric result falls back to a fixed value and reports
                // -6.
                bool isnum = int.TryParse(strchallonge.Substring(strchallonge.IndexOf("ID") + 3, strchallonge.Length - (strchallonge.IndexOf("ID") + 3)).Replace(' ', '0'), out ichallonge);
                if (!isnum)
                {
                    ichallonge = 1234567;
                    result.Add(-6);
                }
            }
            else if (iRtcmVer == 2)
            {
                // Version 3.2 reads 11 bytes here, allowing one more digit than the 3.1 layout.
                string strchallonge = Encoding.ASCII.GetString(data, 179, 11);
                bool isnum = int.TryParse(strchallonge.Substring(strchallonge.IndexOf("ID") + 3, strchallonge.Length - (strchallonge.IndexOf("ID") + 3)).Replace(' ', '0'), out ichallonge);
                if (!isnum)
                {
                    ichallonge = 12345678;
                    result.Add(-6);
                }
            }   
            // Stored from the parsed integer, so leading zeros are lost.
            obsfileheader.RoverID =  ichallonge.ToString();
            double PRP;
            // Without model data for the antenna, the measured height is converted to a PRP height
            // through the receiver; with model data it is converted to a bottom height. A failed
            // conversion adds code 1, but PRP is still assigned because it is an out parameter.
            if (!obsfileheader.ant.isHaveAntaData)
            {
                if (!obsfileheader.rover.GetTruePRPHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out PRP))
                {
                    result.Add(1);
                }
            }
            else
            {
                if (!obsfileheader.rover.GetBottomHeight(obsfileheader.AntHType, obsfileheader.AntiHeight, out PRP))
                {
                    result.Add(1);
                }
            }
            obsfileheader.trueAntiHeight = PRP;
            // RTCM input always gets this same fixed set of six observation type slots flagged.
            obsfileheader.GPSObsType[0] = 1;
            obsfileheader.GPSObsType[4] = 1;
            obsfileheader.GPSObsType[2] = 1;
            obsfileheader.GPSObsType[5] = 1;
            obsfileheader.GPSObsType[7] = 1;
            obsfileheader.GPSObsType[8] = 1;

           

            #region 得到文件中观测数据
            //这里求闰秒高考虑闰秒的特殊情况
            int leapsecond=17;
            // 17 is the fallback passed by ref; the lookup may replace it with the value valid at
            // the header date before the decoder is built with it.
            GPSData.Constant.GetLeapSecond(obsfileheader.quadatiaTime, ref leapsecond);
            Code.RTCM32Decoder m_rtcm32 = new Code.RTCM32Decoder(leapsecond);
            // The decoder is put in file mode with the header date as its UTC reference.
            m_rtcm32.isReal = false;
            m_rtcm32.utcDataTime = obsfileheader.quadatiaTime.datetime;
            int readbytes = 0;
            bool bFirstEpoch = true;
            obsfileheader.EpochNum = 0;
            // dPSecond is the seconds-of-week of the last accepted epoch and interval the smallest
            // positive gap so far. dPSeconOfEpoch and lPCount sum and count GPS–GLONASS offsets,
            // and sumx, sumy, sumz with nsum accumulate station positions for averaging.
            double dPSecond = 0;
            long lPCount = 0;
            double interval = double.MaxValue;
            double dPSeconOfEpoch = 0;
            int nsum = 0;
            double sumx = 0;
            double sumy = 0;
            double sumz = 0;
            do
            {
                // Reads up to 200 bytes per pass; a return of 0 at end of stream still goes
                // through one empty parse before the loop condition stops it.
                readbytes = BReader.Read(data, 0, 200);
                m_rtcm32.ParseByteArray(data, 0, readbytes);
                GPSData.EpochObserv[] epochObs=null ;
                // Only the first finished flag in the order MSM1 to MSM7 is acted on per chunk,
                // and station positions from message 1005 are collected only when no MSM flag is
                // set.
                if (m_rtcm32._bIs_MSM1Finished)
                {
                    epochObs = m_rtcm32.GetGNSSEpochdatas_MSM1();
                }
                else if (m_rtcm32._bIs_MSM2Finished)
                {
                    epochObs = m_rtcm32.GetGNSSEpochdatas_MSM2();
                }
                else if (m_rtcm32._bIs_MSM3Finished)
                {
                    epochObs = m_rtcm32.GetGNSSEpochdatas_MSM3();
                }
                else if (m_rtcm32._bIs_MSM4Finished)
                {
                    epochObs = m_rtcm32.GetGNSSEpochdatas_MSM4();
                }
                else if (m_rtcm32._bIs_MSM5Finished)
                {
                    epochObs = m_rtcm32.GetGNSSEpochdatas_MSM5();
                }
                else if (m_rtcm32._bIs_MSM6Finished)
                {
                    epochObs = m_rtcm32.GetGNSSEpochdatas_MSM6();
                }
                else if (m_rtcm32._bIs_MSM7Finished)
                {
                    epochObs = m_rtcm32.GetGNSSEpochdatas_MSM7();
                }
                else if (m_rtcm32._bIs_1005Finished)
                {
                    // Every reported station position is summed; the mean is formed after the
                    // loop.
                    List<double[]> _stationpos = m_rtcm32.GetStationPosList();
                    for (i = 0; i < _stationpos.Count; i++)
                    {
                        sumx += _stationpos[i][0];
                        sumy += _stationpos[i][1];
                        sumz += _stationpos[i][2];
                        nsum++;
                    }
                }
                if (epochObs != null)
                {
                    for (i = 0; i < epochObs.Length; i++)
                    {
                        // Each epoch gets its GLONASS tk from its own time, using 16 as the
                        // fallback leap value when the lookup does not set one.
                        int leap = 16;
                        GPSData.Constant.GetLeapSecond(epochObs[i].EpochTime, ref leap);
                        epochObs[i].Glo.tk = GPSData.Constant.GetTKFromGT(epochObs[i].EpochTime, leap);
                        if (bFirstEpoch)
                        {
                            bFirstEpoch = false;
                        }
                        else
                        {
                            // The gap is measured in seconds of week only. A drop of more than
                            // half a week (302400 s) is taken as a week rollover: previous 604790,
                            // current 10 gives -604780, plus 604800 is 20.
                            double sec = epochObs[i].EpochTime.Second;
                            double second = sec - dPSecond;
                            if (second < -302400)
                            {
                                second += 604800;
                            }
                            // A zero or negative gap marks a duplicate or backwards epoch; it is
                            // skipped entirely, neither stored nor used as the new previous time.
                            if (second <= 0)
                            {
                                continue;
                            }
                            if (second < interval)
                            {
                                interval = second;
                            }
                        }
                        GNSSOdatas.Add(epochObs[i]);
                        dPSecond = epochObs[i].EpochTime.Second;
                        // Only epochs with both GPS and GLONASS observations give an offset
                        // between GPS time and GLONASS tk; offsets above 8 s are summed as
                        // leap-second evidence.
                        if (epochObs[i].Gps.obsnum > 0 && epochObs[i].Glo.obsnum > 0)
                        {
                            double dUTCSecond = GPSData.Constant.GetUTCSecond(epochObs[i].Gps.Gpstime, epochObs[i].Glo.tk);
                            if (dUTCSecond > 8)
                            {
                                dPSeconOfEpoch += dUTCSecond;
                                lPCount++;
                            }
                        }
                    }
                }
                // GPS and GLONASS ephemerides are checked after every chunk, outside that chain.
                if (m_rtcm32._bIs_1019Finished)
                {
                    GPSData.NavData[] navs = m_rtcm32.GetGPSNdatas();
                    for (i = 0; i < navs.Length; i++)
                    {
                        // NavStartWeek takes the week of the first GPS ephemeris seen while it is
                        // still 0; NavEndWeek follows the last one seen.
                        if (obsfileheader.NavStartWeek == 0)
                        {
                            obsfileheader.NavStartWeek = navs[i].referenceTime.Week;
                        }
                        obsfileheader.NavEndWeek = navs[i].referenceTime.Week;
                        bool bFind = false;
                        for (j = 0; j < broadcastEphemeris.Count; j++)
                        {
                            // An ephemeris with the same reference time and PRN replaces the
                            // stored one in place, so list order follows first arrival and
                            // repeated broadcasts never duplicate entries.
                            if (broadcastEphemeris[j].referenceTime.Equals(navs[i].referenceTime) && broadcastEphemeris[j].ulPRN == navs[i].ulPRN)
                            {
                                bFind = true;
                                broadcastEphemeris[j] = navs[i];
                                break;
                            }
                        }
                        if (!bFind)
                        {
                            broadcastEphemeris.Add(navs[i]);
                        }
                    }
                }
                if (m_rtcm32._bIs_1020Finished)
                {
                    GPSData.GLONav[] glonavs = m_rtcm32.GetGLONdatas();
                    for (i = 0; i < glonavs.Length; i++)
                    {
                        bool bFind = false;
                        for (j = 0; j < GLOEphemeris.Count; j++)
                        {
                            // GLONASS records are matched on Tb and prn in the same way.
                            if (GLOEphemeris[j].Tb.Equals(glonavs[i].Tb) && GLOEphemeris[j].prn == glonavs[i].prn)
                            {
                                bFind = true;
                                GLOEphemeris[j] = glonavs[i];
                                break;
                            }
                        }
                        if (!bFind)
                        {
                            GLOEphemeris.Add(glonavs[i]);
                        }
                    }
                }
            }
            while (readbytes > 0);

            double staX=0;
            double staY=0;
            double staZ=0;
            // Without any 1005 message the coordinate stays zero, and the near-zero test below
            // then reports code 2 instead of setting ApproxPos.
            if (nsum != 0)
            {
                staX = sumx / nsum;
                staY = sumy / nsum;
                staZ = sumz / nsum;
            }
            bool bHaveCoordinate = true;
            if (Math.Abs(staX) < 1e-20 && Math.Abs(staY) < 1e-20 && Math.Abs(staZ) < 1e-20)
            {
                bHaveCoordinate = false;
            }
            //近似坐标
            if (bHaveCoordinate)
                obsfileheader.ApproxPos = new Position.SpatialPosition(staX, staY, staZ);
            else
                result.Add(2);
            // lPCount is nonzero whenever the sum is positive, because both grow together. The
            // mean is accepted when it is within 0.1 of a whole number and strictly between 8 and
            // 25, e.g. 18.0 and 18.02 average to 18.01 and round to 18. It only overwrites a
            // project value of 8 or less, so an already set leap wins; any other mean reports -7.
            if (dPSeconOfEpoch > 0)
            {
                dPSeconOfEpoch /= lPCount;
                if (Math.Abs(dPSeconOfEpoch - Math.Round(dPSeconOfEpoch)) < 0.1 &&
                    Math.Abs(dPSeconOfEpoch) < 25 && Math.Abs(dPSeconOfEpoch) > 8 )
                {
                    if (ProDoc.ProInfo.UTCLeap <= 8)
                    {
                        ProDoc.ProInfo.UTCLeap = (int)Math.Round(dPSeconOfEpoch);
                    }
                }
                else
                {
                    result.Add(-7);
                }
            }
            // The project leap value is copied to OFileHeader and to every GLONASS ephemeris.
            OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;
            for (i = 0; i < GLOEphemeris.Count; i++)
            {
                GLOEphemeris[i].leapseconds = ProDoc.ProInfo.UTCLeap;
            }
            // Provisional start and end times used by the week repair below; they are set again
            // after epochs have been removed.
            if (GNSSOdatas.Count > 0)
            {
                obsfileheader.startTime = GNSSOdatas[0].EpochTime.Clone();
                obsfileheader.endTime = GNSSOdatas[GNSSOdatas.Count - 1].EpochTime.Clone();
            }
            #region 处理卫星升星和落星导致的gps时和周数不同

            for (i = 0; i < GNSSOdatas.Count; i++)
            {
                double dSecond = GNSSOdatas[i].EpochTime.Second;
                // Epochs with week 0 or less get a week assigned. A start second greater than the
                // end second means the recording crossed a week boundary: with start 604000 and
                // end 2000, an epoch at 603500 gets NavEndWeek - 1 and one at 1000 gets
                // NavEndWeek. Without a crossing, NavStartWeek is used.
                if (GNSSOdatas[i].EpochTime.Week <= 0)
                {
                    if (obsfileheader.NavStartWeek > 0)
                    {
                        if (dSecond > obsfileheader.endTime.Second && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
                        {
                            GNSSOdatas[i].EpochTime.Week = obsfileheader.NavEndWeek - 1;
                            GNSSOdatas[i].Gps.Gpstime.Week = obsfileheader.NavEndWeek - 1;
                        }
                        else if (dSecond <= obsfileheader.endTime.Second && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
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
                        // Without GPS ephemerides, the week of the header date is used, plus one
                        // for epochs after a week crossing.
                        int ilatswek = obsfileheader.quadatiaTime.Week;
                        if (dSecond <= obsfileheader.endTime.Second && obsfileheader.startTime.Second > obsfileheader.endTime.Second)
                        {
                            GNSSOdatas[i].EpochTime.Week = ilatswek + 1;
                            GNSSOdatas[i].Gps.Gpstime.Week = ilatswek + 1;
                        }
                        else
                        {
                            GNSSOdatas[i].EpochTime.Week = ilatswek;
                            GNSSOdatas[i].Gps.Gpstime.Week = ilatswek;
                        }
                    }
                }
                //check逐一判断gps时和glo时的间距
                //发现GLO时和GPS时不对应需要取出
                if (GNSSOdatas[i].Gps.obsnum > 0 && GNSSOdatas[i].Glo.obsnum > 0)
                {
                    double dutcsec = GPSData.Constant.GetUTCSecond(GNSSOdatas[i].Gps.Gpstime, GNSSOdatas[i].Glo.tk);
                    if (Math.Abs(ProDoc.ProInfo.UTCLeap - dutcsec) > 0.05)
                    {
                        Trace.WriteLine(this.ObsFileName + GNSSOdatas[i].Gps.Gpstime.datetime.ToBinary() + "GPS时间与GLO时间不对应");   
                        GNSSOdatas.RemoveAt(i);
                        i--;
                        continue;
                    }
                }
            }
            double lastsecond = 0;
            int iwek = 0;
            for (i = 0; i < GNSSOdatas.Count; i++)
            {
                double second = GNSSOdatas[i].EpochTime.Second;
                int week = GNSSOdatas[i].EpochTime.Week; 
                if (i > 0)
                {
                    // A drop of more than half a week against the previous epoch moves this epoch
                    // into the next week, unless its week is already one above the previous.
                    if (lastsecond - second < -302400)
                    {
                        if (iwek - week == -1)
                        {
                            continue;
                        }
                        GNSSOdatas[i].EpochTime.Week++;
                    }
                    //只允许有一次跨周，
                    if (week < iwek)
                    {
                        GNSSOdatas[i].EpochTime.Week = iwek;
                    }
                }
                iwek=GNSSOdatas[i].EpochTime.Week;
                lastsecond = GNSSOdatas[i].EpochTime.Second;
               
            }
            #endregion
            // Only applied once a plausible leap value above 8 is known.
            if (GLOEphemeris.Count > 0 && ProDoc.ProInfo.UTCLeap > 8)
            {
                for (j = 0; j < GLOEphemeris.Count; j++)
                {
                    if (GLOEphemeris[j].leapseconds < 8)
                    {
                        GLOEphemeris[j].leapseconds = ProDoc.ProInfo.UTCLeap;
                    }
                }
            }
            if (GNSSOdatas.Count > 0)
            {
                obsfileheader.startTime = GNSSOdatas[0].EpochTime.Clone();
                obsfileheader.endTime = GNSSOdatas[GNSSOdatas.Count - 1].EpochTime.Clone();
            }
            // The smallest gap is rounded to 0.01 s, e.g. 0.99998 becomes 1.0. With fewer than two
            // accepted epochs no gap is measured and interval keeps its initial maximum.
            obsfileheader.Internal = Math.Round(interval * 100) / 100;
            obsfileheader.EpochNum = GNSSOdatas.Count;
            if (obsfileheader.EpochNum < 2)
            {
                result.Add(3);
            }
            // The span is compared with 129600 intervals: at a 1 s interval anything longer than
            // 129600 s (36 hours) reports code 11.
            if (obsfileheader.endTime - obsfileheader.startTime > 129600 * obsfileheader.Internal)
            {
                result.Add(11);
            }
            #endregion
            return result;
        }

        /// <summary>
        /// Fills GNSSOdatas from the RINEX observation file and the ephemeris lists from the
        /// matching navigation files. GPS and GLONASS lists are cleared first; BeiDou and Galileo
        /// lists are merged into as they are. Codes: -3 load failure (returns at once), -9
        /// navigation failure, -1 no marker name, 4 antenna not recognized, 2 zero position, -7
        /// leap seconds conflicting or unresolved, 3 and 11 as in the RTCM scan.
        /// </summary>
        public List<int> iScanRinexFile(ref List<GPSData.EpochObserv> GNSSOdatas,
                               ref List<GPSData.NavData> broadcastEphemeris, 
                               ref List<GPSData.GLONav> GLOEphemeris,
                               ref List<GPSData.CMPNav> CMPEphemeris,
                               ref List<GPSData.GALNav> GALEphemeris)
        {
            int i = 0;
            broadcastEphemeris.Clear();
            GLOEphemeris.Clear();

          
            List<int> result = new List<int>();
            Code.RinexHeader m_header = new Code.RinexHeader();
            double timeType = 0;
            if (!Code.RinexDecoder.Load_OFile(FileFullPath, GNSSOdatas, ref m_header))
            {
                result.Add(-3);
                return result;
            }
            // A non-empty kinematic info list from the header is kept and switches m_iSubType to
            // 2.
            if (m_header.listinfo!=null && m_header.listinfo.Count>0)
            {
                obsfileheader.KinematicInfo = m_header.listinfo;
                m_iSubType = 2;
            }
            // timeType receives the leap seconds from the navigation header and is compared with
            // the observation header's value below.
            if (!iScanRinexNFile(ref broadcastEphemeris,ref GLOEphemeris, ref CMPEphemeris, ref GALEphemeris, ref timeType))
            {
                result.Add(-9);
            }
            obsfileheader.MarkerName = m_header.markerName;
            obsfileheader.MarkerNumber = m_header.markerNumber;
            obsfileheader.observer = m_header.observer;
            obsfileheader.agency = m_header.agency;
            if (obsfileheader.MarkerName == "")
            {
                result.Add(-1);
            }
            else
            {
                // With a marker name, output names are built from the file name without extension
                // plus "_" and the marker: "site01.21o" with marker "A1" gives "site01_A1.zsd" and
                // "site01_A1.eph", placed in the project's observation and ephemeris directories.
                FileInfo fileInfo = new FileInfo(filefullpath);
            this.ObsFileName = fileInfo.Name;
            this.ObsBinName = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length)+"_"+obsfileheader.MarkerName + ".zsd";
            this.FileProjectPath = ProDoc.ProInfo.ObsBinDataDirect + ObsBinName;
            string NavFileName = fileInfo.Name.Substring(0, fileInfo.Name.Length - fileInfo.Extension.Length) + "_" + obsfileheader.MarkerName + ".eph";
            EphInfo.EphBinName = NavFileName;
            EphInfo.EphProjectPath = ProDoc.ProInfo.EphDataDirect + NavFileName;
            }
            // Height type 3 takes the header's delta H as-is, so the true height equals the given
            // height without conversion.
            obsfileheader.AntHType = 3;
            
            obsfileheader.AntiHeight = m_header.deltaH;
            obsfileheader.trueAntiHeight = m_header.deltaH;
            obsfileheader.deltaE = m_header.deltaE;
            obsfileheader.deltaN = m_header.deltaN;

            string path = System.Windows.Forms.Application.ExecutablePath;
            path = path.Substring(0, path.LastIndexOf("\\") + 1);

            obsfileheader.ant = new AntennaAndReceiver.Antenna(m_header.antennaType);

            if (!obsfileheader.ant.isHaveAntaData)
            {
                // Without antenna model data, "NONE" is removed from the type text, which is then
                // trimmed and upper-cased, e.g. "V30       NONE" becomes "V30"; names outside the
                // accepted list report code 4.
                string strname = obsfileheader.ant.TYPE.Replace("NONE", "").Trim().ToUpper();
                if (strname != "V8" && strname != "V9" && strname != "V30" && strname != "CSI" && strname != "RTCM3" && strname != "IRTK"
                    && strname != "HX-GS408A" && strname != "V90" && strname != "V60" && strname != "V100" && strname != "A10"
                    && strname != "A12" && strname != "IRTK2" && strname != "IRTK2-2")
                {
                    result.Add(4);
                }
            }
            obsfileheader.rover = new AntennaAndReceiver.Receiver(m_header.receiverType, m_header.receiverVersion, "");
            obsfileheader.RoverID = m_header.receiverNumber;
            obsfileheader.ApproxPos = new Position.SpatialPosition(m_header.approxPosX, m_header.approxPosY, m_header.approxPosZ);
            // A squared distance from the origin below 1e-20 means the header gave no approximate
            // position.
            if (obsfileheader.ApproxPos.x * obsfileheader.ApproxPos.x + obsfileheader.ApproxPos.y * obsfileheader.ApproxPos.y + obsfileheader.ApproxPos.z * obsfileheader.ApproxPos.z < 1e-20)
            {
                result.Add(2);
            }
            // A header version containing "3.04" selects the BeiDou-3 variant; either way the
            // header is updated from an array copy of the epochs before the GPS observation types
            // are read from it.
            if (m_header.rinexVersion.IndexOf("3.04") >= 0)
                m_header.MarkWhichObs_BeiDou3(GNSSOdatas.ToArray());
            else
                m_header.MarkWhichObs(GNSSOdatas.ToArray());
            obsfileheader.GPSObsType = m_header.GetGPSObsType();
            // When both sources give a value above 8 and they differ, -7 is reported. The
            // navigation value is preferred, then the observation header; values of 8 or less
            // leave the project value unchanged.
            if (m_header.leapSeconds > 8 && timeType > 8)
            {
                if (m_header.leapSeconds != timeType)
                {
                    result.Add(-7);
                }
            }
            if (timeType > 8)
            {
                ProDoc.ProInfo.UTCLeap = (int)timeType;
            }
            else if (m_header.leapSeconds > 8)
            {
                ProDoc.ProInfo.UTCLeap = (int)m_header.leapSeconds;
            }
            //需要判断是否含有GLONASS观测值 
            bool bHaveGLO = false;
            for (i = 0; i < GNSSOdatas.Count; i++)
            {
                if (GNSSOdatas[i].Glo.GlonassObsevN.Length > 0)
                {
                    bHaveGLO = true;
                    break;
                }
            }
            // Without any GLONASS observations, GLONASS ephemerides are discarded.
            if (!bHaveGLO)
            {
                GLOEphemeris.Clear();
            }
            // bHaveGLO implies at least one epoch, so GNSSOdatas[0] exists. A nonzero return from
            // the table lookup means a value was found; otherwise -7.
            if (bHaveGLO && ProDoc.ProInfo.UTCLeap <= 8)
            {
                int leapseconds = 0;
                if (GPSData.Constant.GetLeapSecond(GNSSOdatas[0].EpochTime, ref leapseconds) != 0)
                {
                    ProDoc.ProInfo.UTCLeap = leapseconds;
                }
                else
                {
                    result.Add(-7);
                }
            }
            // Every GLONASS ephemeris whose leap value differs from the project's is brought into
            // line.
            if (GLOEphemeris.Count > 0 && ProDoc.ProInfo.UTCLeap > 8)
            {
                for (int j = 0; j < GLOEphemeris.Count; j++)
                {
                    if (GLOEphemeris[j].leapseconds < 8 ||
                        GLOEphemeris[j].leapseconds != ProDoc.ProInfo.UTCLeap)
                    {
                        GLOEphemeris[j].leapseconds = ProDoc.ProInfo.UTCLeap;
                    }
                }
            }
            OFileHeader.UTCLeap = ProDoc.ProInfo.UTCLeap;
            GPSData.GPStime oldtime = new GPSData.GPStime();
            double interval = double.MaxValue;
            // The first epoch seeds start, end and the previous time. Each later epoch not
            // strictly after the previous one is removed, with i-- so none is skipped; the others
            // extend the end time and may lower the interval.
            for (i = 0; i < GNSSOdatas.Count; i++)
            {
                if (i == 0)
                {
                    oldtime = GNSSOdatas[i].EpochTime.Clone();
                    obsfileheader.startTime = GNSSOdatas[i].EpochTime.Clone();
                    obsfileheader.endTime = GNSSOdatas[i].EpochTime.Clone();
                }
                else
                {
                    double second =GNSSOdatas[i].EpochTime -oldtime;
                    if (second <= 0)
                    {
                        GNSSOdatas.RemoveAt(i);
                        i--;
                        continue;
                    }
                    obsfileheader.endTime =GNSSOdatas[i].EpochTime.Clone(); 
                    if (second < interval)
                    {
                        interval = second;
                    }
                    oldtime = GNSSOdatas[i].EpochTime.Clone();
                }
                // GLONASS tk is recomputed only once a leap value above 8 is known.
                if (ProDoc.ProInfo.UTCLeap > 8)
                {
                    GNSSOdatas[i].Glo.tk = GPSData.Constant.GetTKFromGT(GNSSOdatas[i].EpochTime, ProDoc.ProInfo.UTCLeap);
                }
            }
            // Same 0.01 s rounding and the same code 3 and code 11 checks as the RTCM scan.
            obsfileheader.Internal = Math.Round(interval * 100) / 100;
            obsfileheader.EpochNum = GNSSOdatas.Count;
            if (obsfileheader.EpochNum < 2)
            {
                result.Add(3);
            }
            if (obsfileheader.endTime - obsfileheader.startTime > 129600 * obsfileheader.Internal)
            {
                result.Add(11);
            }
            return result;
        }
        /// <summary>
        /// N文件解析
        /// </summary>
        /// <param name="broadcastEphemeris"></param>
        /// <param name="GLOEphemeris"></param>
        /// <param name="CMPEphemeris"></param>
        /// <param name="GALEphemeris"></param>
        /// <param name="LeapSecond"></param>
        /// <returns></returns>
        public bool iScanRinexNFile(ref List<GPSData.NavData> broadcastEphemeris, ref List<GPSData.GLONav> GLOEphemeris,
            ref List<GPSData.CMPNav> CMPEphemeris,
             ref List<GPSData.GALNav> GALEphemeris,
            ref double LeapSecond)
        {
            // Loads the GPS, GLONASS, BeiDou and Galileo navigation files named in EphInfo into
            // temporary lists, then merges each into the caller's list. On a load failure it
            // returns false, leaving the lists untouched and LeapSecond at 0.
            int i = 0; int j =0;
            LeapSecond = 0;
            List<GPSData.NavData> tempeph = new List<GPSData.NavData>();
            List<GPSData.GLONav> tempgloeph = new List<GPSData.GLONav>();
            List<GPSData.CMPNav> tempcmpeph = new List<GPSData.CMPNav>();
            List<GPSData.GALNav> GalEph = new List<GPSData.GALNav>();
            // This local hides any member or type named OFileHeader inside this method; it holds
            // the navigation header read by the loader.
            Code.NFileHeader OFileHeader = default(Code.NFileHeader);
            if (Code.RinexDecoder.Load_NAVFile(EphInfo.GPSNavFullPath, EphInfo.GLONavFullPath, EphInfo.CMPNavFullPath, EphInfo.GALNavFullPath, ref tempeph, ref tempgloeph, ref tempcmpeph, ref GalEph, ref OFileHeader))
            {
                for (i = 0; i < tempeph.Count; i++)
                {
                    bool Is_Find = false;
                    for (j = 0; j < broadcastEphemeris.Count; j++)
                    {
                        // Records with the same reference time and PRN replace the stored one in
                        // place; others are appended.
                        if (broadcastEphemeris[j].referenceTime.Equals(tempeph[i].referenceTime)
                            && broadcastEphemeris[j].ulPRN == tempeph[i].ulPRN)
                        {
                            Is_Find = true;
                            broadcastEphemeris[j] = tempeph[i];
                            break;
                        }
                    }
                    if (!Is_Find)
                    {
                        broadcastEphemeris.Add(tempeph[i]);
                    }
                }
                // Start and end weeks come from the first and last list entries, so they depend on
                // list order, not on the smallest and largest week.
                if (broadcastEphemeris.Count > 0)
                {
                    obsfileheader.NavStartWeek = broadcastEphemeris[0].referenceTime.Week;
                    obsfileheader.NavEndWeek = broadcastEphemeris[broadcastEphemeris.Count-1].referenceTime.Week;
                }
                for (i = 0; i < tempgloeph.Count; i++)
                {
                    bool Is_Find = false;
                    for (j = 0; j < GLOEphemeris.Count; j++)
                    {
                        if (GLOEphemeris[j].referenceTime.Equals(tempgloeph[i].referenceTime)
                            && GLOEphemeris[j].prn == tempgloeph[i].prn)
                        {
                            Is_Find = true;
                            GLOEphemeris[j] = tempgloeph[i];
                            break;
                        }
                    }
                    if (!Is_Find)
                    {
                        GLOEphemeris.Add(tempgloeph[i]);
                    }
                }
                for (i = 0; i < tempcmpeph.Count; i++)
                {
                    bool Is_Find = false;
                    for (j = 0; j < CMPEphemeris.Count; j++)
                    {
                        if (CMPEphemeris[j].referenceTime.Equals(tempcmpeph[i].referenceTime)
                            && CMPEphemeris[j].ulPRN == tempcmpeph[i].ulPRN)
                        {
                            Is_Find = true;
                            CMPEphemeris[j] = tempcmpeph[i];
                            break;
                        }
                    }
                    if (!Is_Find)
                    {
                        CMPEphemeris.Add(tempcmpeph[i]);
                    }
                }
                for (i = 0; i < GalEph.Count; i++)
                {
                    bool Is_Find = false;
                    for (j = 0; j < GALEphemeris.Count;j++ )
                    {
                        if (GALEphemeris[j].referenceTime.Equals(GalEph[i].referenceTime)
                            && GALEphemeris[j].ulPRN == GalEph[i].ulPRN)
                        {
                            Is_Find = true;
                            GALEphemeris[j] = GalEph[i];
                            break;
                        }
                    }
                    if (!Is_Find)
                    {
                        GALEphemeris.Add(GalEph[i]);
                    }
                }
                // Ionospheric alpha and beta are copied only when A0 is nonzero, which is taken as
                // their presence.
                if (Math.Abs(OFileHeader.A0) > 1e-20)
                {
                    obsfileheader.IsHaveIonParameters = true;
                    obsfileheader.IonoAlpha[0] = OFileHeader.A0;
                    obsfileheader.IonoAlpha[1] = OFileHeader.A1;
                    obsfileheader.IonoAlpha[2] = OFileHeader.A2;
                    obsfileheader.IonoAlpha[3] = OFileHeader.A3;
                    obsfileheader.IonoBeta[0] = OFileHeader.B0;
                    obsfileheader.IonoBeta[1] = OFileHeader.B1;
                    obsfileheader.IonoBeta[2] = OFileHeader.B2;
                    obsfileheader.IonoBeta[3] = OFileHeader.B3;
                }
                LeapSecond = OFileHeader.LeapSeconds;
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 序列化进工程文件
        /// </summary>
        /// <param name="GNSSOdatas"></param>
        /// <param name="broadcastEphemeris"></param>
        /// <param name="GLOEphemeris"></param>
        /// <param name="CMPEphemeris"></param>
        /// <param name="GALEphemeris"></param>
        /// <param name="QZSEphemeris"></param>
        public void SerializeBindataToProjiectPath(   List<GPSData.EpochObserv> GNSSOdatas,
                                    List<GPSData.NavData> broadcastEphemeris, List<GPSData.GLONav> GLOEphemeris,
                                    List<GPSData.CMPNav> CMPEphemeris, List<GPSData.GALNav> GALEphemeris,
                                    List<GPSData.NavData> QZSEphemeris)
        {
            // Observation data are written first, then the ephemeris lists.
            SerializeGNSSOdataToProjiectPath(GNSSOdatas);
            SerializeGNSSNdataToProjiectPath(broadcastEphemeris,GLOEphemeris,CMPEphemeris,GALEphemeris,QZSEphemeris);
        }

        /// <summary>
        /// 序列化观测文件的观测数据到工程文件中
        /// </summary>
        /// <param name="GNSSOdatas"></param>
        public void SerializeGNSSOdataToProjiectPath(List<GPSData.EpochObserv> GNSSOdatas)
        {
            // File layout in order: version, epoch count, each epoch object, then the header. A
            // reader must follow the same order and relies on the count to know how many epoch
            // objects follow, so EpochNum has to equal the list length, which the scanners set.
            // FileMode.Create overwrites any existing file.
            BinaryFormatter bf = new BinaryFormatter();
            FileStream fs = File.Open(FileProjectPath, FileMode.Create);
            bf.Serialize(fs, ProDoc.ProInfo.CurrentZsdVersion);
            bf.Serialize(fs, obsfileheader.EpochNum);
            for (int i = 0; i < GNSSOdatas.Count; i++)
            {
                bf.Serialize(fs, GNSSOdatas[i]);
            }
            bf.Serialize(fs, obsfileheader);
            fs.Close();
        }
    }
}
