/*
 * Writes GNSS observation epochs to a RINEX 3 text observation file. There are two forms, one per
 * epoch writer pair (WriteHeader/WriteOneEpochData and WriteHeader304/WriteOneEpochData304). The
 * plain form keeps epochs inside the RinexBuilder.StartTime..EndTime window and writes the header
 * lazily, just before the first accepted epoch. The split form writes the header first. It then
 * walks a list of kinematic segments, writing the static epochs around each segment and wrapping
 * each segment's epochs in RINEX event records. Both forms thin epochs to header.dataInterval with
 * the same seconds-remainder test. Both report progress through the shared m_ConvertStepMsg
 * callback.
 */
using System;
using System.Globalization;

using System.Collections.Generic;

using System.Text;
using System.IO;
using System.Windows;

namespace Code
{
    public partial class Rinex301
    {
        /// <summary>
        /// 生成3.02版本Rinex
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="data">历元数据</param>
        /// <param name="header">文件头</param>
        public static void SaveRinexOfile3x(string filename, GPSData.EpochObserv[] data, RinexHeader header)
        {
            // The callback is copied once into a local, so every null check and invocation in this
            // method uses the same delegate even if the shared field changes meanwhile.
            ConStepEvent am = m_ConvertStepMsg;
            // FileMode.Create truncates an existing file of the same name, so a previous
            // conversion output is replaced, not appended to.
            FileStream fs = new FileStream(filename, FileMode.Create);

            // Encoding.Default is used both here and for the marker-name byte cut in WriteHeader,
            // so the 60-byte field widths stay consistent with the bytes actually written.
            StreamWriter sw = new StreamWriter(fs, Encoding.Default);

            // The last-observation time is the earlier of the final epoch's time and
            // RinexBuilder.EndTime. It reads data[data.Length - 1], so data must hold at least one
            // epoch, and it takes the final element as the latest epoch.
            GPSData.GPStime endtime = new GPSData.GPStime();
            endtime.datetime = data[data.Length - 1].EpochTime.datetime > RinexBuilder.EndTime ?
                RinexBuilder.EndTime : data[data.Length - 1].EpochTime.datetime;

            // Delays the header until the first epoch that passes both the time window and the
            // interval test, so that epoch's time becomes the first-observation time. If no epoch
            // passes, the file is created but stays empty.
            bool bIsWrittenHeader = false;
            for (int i = 0; i < data.Length; i++)
            {
                // Epochs before StartTime are skipped, but the first one after EndTime ends the
                // loop, which relies on data being sorted by ascending time.
                if (data[i].EpochTime.datetime < RinexBuilder.StartTime) continue;
                else if (data[i].EpochTime.datetime > RinexBuilder.EndTime) break;

                // Progress is reported as the array index out of data.Length, so skipped leading
                // epochs still advance the count.
                if (am != null)
                {
                    am(null, new ConStepEventArgs(i, data.Length, ""));
                }
                // An Interval of zero writes every epoch in the window. Otherwise only epochs
                // whose time lines up with header.dataInterval are written.
                if (Interval == 0)
                {
                    if (!bIsWrittenHeader)
                    {
                        WriteHeader(sw, header, data[i].EpochTime, endtime);
                        bIsWrittenHeader = true;
                    }
                    WriteOneEpochData(data[i], sw, header);
                }
                else
                {
                    // Only the seconds within the current minute (plus milliseconds) enter the
                    // test. An epoch at 12:03:10.010 gives sec = 10.01.
                    double sec = data[i].EpochTime.datetime.Second + data[i].EpochTime.datetime.Millisecond / 1000.0;
                    double diff = 0.02;
                    //是否是我们要输出的数据间隔历元
                    double yushu = imple_fmod(sec, header.dataInterval);
                    // Accepts the epoch when the value from imple_fmod is within 0.0195 of zero or
                    // of the interval itself, which tolerates clock jitter on either side. With
                    // dataInterval 5, remainders of 0.01 (sec 10.01) and 4.99 (sec 14.99) pass,
                    // while 2.5 (sec 12.5) fails.
                    if (Math.Abs(yushu) < diff - 0.0005 || Math.Abs(yushu - header.dataInterval) < diff - 0.0005)
                    {
                        if (!bIsWrittenHeader)
                        {
                            WriteHeader(sw, header, data[i].EpochTime, endtime);

                            bIsWrittenHeader = true;
                        }
                        WriteOneEpochData(data[i], sw, header);
                    }
                }
            }

            // A final report of Length out of Length signals completion even when the loop broke
            // early at EndTime.
            if (am != null)
            {
                am(null, new ConStepEventArgs(data.Length, data.Length, ""));
            }
            // The writer is closed before the underlying stream so its buffered text is flushed to
            // the file first.
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// 生成3.04版本Rinex
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="data">历元数据</param>
        /// <param name="header">文件头</param>
        public static void SaveRinexOfile304(string filename, GPSData.EpochObserv[] data, RinexHeader header)
        {
            // Same flow as the 3.02 writer above, but the header and epoch records come from
            // WriteHeader304 and WriteOneEpochData304.
            ConStepEvent am = m_ConvertStepMsg;
            FileStream fs = new FileStream(filename, FileMode.Create);

            StreamWriter sw = new StreamWriter(fs, Encoding.Default);

            GPSData.GPStime endtime = new GPSData.GPStime();
            // Reads the last element, so an empty data array is not accepted here either.
            endtime.datetime = data[data.Length - 1].EpochTime.datetime > RinexBuilder.EndTime ?
                RinexBuilder.EndTime : data[data.Length - 1].EpochTime.datetime;

            bool bIsWrittenHeader = false;
            for (int i = 0; i < data.Length; i++)
            {
                // Relies on ascending epoch order. The break stops at the first epoch after
                // EndTime.
                if (data[i].EpochTime.datetime < RinexBuilder.StartTime) continue;
                else if (data[i].EpochTime.datetime > RinexBuilder.EndTime) break;
                if (am != null)
                {
                    am(null, new ConStepEventArgs(i, data.Length, ""));
                }
                if (Interval == 0)
                {
                    if (!bIsWrittenHeader)
                    {
                        // The first epoch that passes the filters supplies the first-observation
                        // time for the 3.04 header.
                        WriteHeader304(sw, header, data[i].EpochTime, endtime);
                        bIsWrittenHeader = true;
                    }
                    WriteOneEpochData304(data[i], sw, header);
                }
                else
                {
                    // Same seconds-within-minute remainder test as the 3.02 writer. Keep the two
                    // in step when changing the tolerance.
                    double sec = data[i].EpochTime.datetime.Second + data[i].EpochTime.datetime.Millisecond / 1000.0;
                    double diff = 0.02;
                    //是否是我们要输出的数据间隔历元
                    double yushu = imple_fmod(sec, header.dataInterval);
                    if (Math.Abs(yushu) < diff - 0.0005 || Math.Abs(yushu - header.dataInterval) < diff - 0.0005)
                    {
                        if (!bIsWrittenHeader)
                        {
                            WriteHeader304(sw, header, data[i].EpochTime, endtime);

                            bIsWrittenHeader = true;
                        }
                        WriteOneEpochData304(data[i], sw, header);
                    }
                }
            }

            if (am != null)
            {
                am(null, new ConStepEventArgs(data.Length, data.Length, ""));
            }
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// 生成3.02版本Rinex[动态拆分]
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="data">历元数据</param>
        /// <param name="header">文件头</param>
        public static void SaveRinexOfile3x(string filename, GPSData.EpochObserv[] data, RinexHeader header, List<GPSData.OneKinematic> listinfo)
        {
            // Splits the output by kinematic segments in listinfo. Epochs before the first
            // segment, between segments and after the last one are written as plain static data.
            // Each segment's epochs are preceded by a new-site event and followed by a
            // start-moving event.
            ConStepEvent am = m_ConvertStepMsg;
            FileStream fs = new FileStream(filename, FileMode.Create);

            StreamWriter sw = new StreamWriter(fs, Encoding.Default);

            // The two-argument header overload writes the header up front, so
            // header.timeOfFirstObs must already be set by the caller. The RinexBuilder time
            // window is not applied in this form.
            WriteHeader(sw, header);

            // Progress here counts segments, not epochs.
            for (int i = 0; i < listinfo.Count; i++)
            {
                if (am != null)
                {
                    am(null, new ConStepEventArgs(i, listinfo.Count, ""));
                }
                // Each segment and its successor are cloned before the leap-second shift, so the
                // caller's listinfo keeps its original times across repeated calls.
                GPSData.OneKinematic info = listinfo[i].Clone();

                GPSData.OneKinematic nextinfo = null;
                if (i < listinfo.Count - 1)
                    nextinfo = listinfo[i + 1].Clone();
                List<GPSData.EpochObserv> tempepoch = new List<GPSData.EpochObserv>();

                // Segment times are shifted by header.leapSeconds before being compared with epoch
                // times. With leapSeconds 18, a segment starting at 10:00:00 is matched against
                // epochs from 10:00:18.
                info.starttime += header.leapSeconds;
                info.endtime += header.leapSeconds;
                if (nextinfo != null)
                {
                    nextinfo.starttime += header.leapSeconds;
                    nextinfo.endtime += header.leapSeconds;
                }
                /***********************************
                 * 第一批数据是静态数据
                 **********************************/

                if (i == 0)
                {
                    // Only the first segment writes the static lead-in: every epoch strictly
                    // earlier than its shifted start time.
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (data[j].EpochTime.datetime < info.starttime.datetime)
                        {
                            tempepoch.Add(data[j]);
                        }
                    }
                    for (int j = 0; j < tempepoch.Count; j++)
                    {
                        // Static lead-in epochs follow the global Interval setting, the same way
                        // the plain writer does.
                        if (Interval == 0)
                        {

                            WriteOneEpochData(tempepoch[j], sw, header);
                        }
                        else
                        {
                            double sec = tempepoch[j].EpochTime.datetime.Second + tempepoch[j].EpochTime.datetime.Millisecond / 1000.0;
                            double diff = 0.02;
                            //是否是我们要输出的数据间隔历元
                            double yushu = imple_fmod(sec, header.dataInterval);
                            if (Math.Abs(yushu) < diff - 0.0005 || Math.Abs(yushu - header.dataInterval) < diff - 0.0005)
                            {
                                WriteOneEpochData(tempepoch[j], sw, header);
                            }
                        }
                    }
                }

                // A fresh list is used so the lead-in epochs are not written again as part of the
                // segment.
                tempepoch = new List<GPSData.EpochObserv>();
                #region 输出中间动态段数据
                // Collects the segment's epochs inclusively at both ends. The start test uses the
                // GPStime comparison operator, while the end test compares the datetime values.
                for (int j = 0; j < data.Length; j++)
                {
                    if (data[j].EpochTime >= info.starttime  && data[j].EpochTime.datetime <= info.endtime.datetime)
                    {
                        tempepoch.Add(data[j]);
                    }
                }
                // A segment with no epochs writes no site records and no trailing static data.
                // Epochs between this segment and the next are still written below.
                if (tempepoch.Count == 0) goto writeStatic302;
                // Builds the event-record time from the shifted segment start. The seconds field
                // is dt.Second plus the sec1 value returned alongside the DateTime.
                double sec1;
                DateTime dt = info.starttime.ConvertToDatetime(out sec1);
                // The {5,11:F7} seconds field is 11 wide with 7 decimals, so 5.5 seconds prints as
                // "  5.5000000".
                string str = string.Format(CultureInfo.InvariantCulture, "> {0,4} {1,2:00} {2,2:00} {3,2:00} {4,2:00}{5,11:F7}",
                                        dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second + sec1);
                // In RINEX 3 an epoch flag of 3 marks a new site occupation, and the trailing 4 is
                // the number of special records that follow. Those are the MARKER NAME, APPROX
                // POSITION XYZ, ANTENNA: DELTA H/E/N and COMMENT lines written below, so adding or
                // removing one of them requires changing this count.
                sw.WriteLine(str + "  3  4");

                // Marker name is padded to the 60-column data field. Unlike the file header, it is
                // not cut to 60 bytes.
                sw.Write(info.markername.PadRight(60));
                sw.WriteLine("MARKER NAME         ");
                // Each coordinate is a 14-wide field with four decimals, and three of them plus 18
                // blanks fill the 60 columns before the label.
                sw.Write(info.X.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write(info.Y.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write(info.Z.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write("".PadLeft(18));
                sw.WriteLine("APPROX POSITION XYZ ");
                sw.Write(info.deltaH.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write(info.deltaE.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write(info.deltaN.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write("".PadLeft(18));
                sw.WriteLine("ANTENNA: DELTA H/E/N");

                // This comment line is the fourth special record counted by the flag-3 event
                // above.
                sw.WriteLine("          --> THIS IS THE START OF A NEW SITE <--           COMMENT             ");

                // Segment epochs always go through the header.dataInterval remainder test,
                // whatever the global Interval value is.
                for (int j = 0; j < tempepoch.Count; j++)
                {
                    double sec2 = tempepoch[j].EpochTime.datetime.Second + tempepoch[j].EpochTime.datetime.Millisecond / 1000.0;
                    double diff = 0.02;
                    //是否是我们要输出的数据间隔历元
                    double yushu = imple_fmod(sec2, header.dataInterval);
                    if (Math.Abs(yushu) < diff - 0.0005 || Math.Abs(yushu - header.dataInterval) < diff - 0.0005)
                    {
                        WriteOneEpochData(tempepoch[j], sw, header);
                    }
                }

                //标记动态数据结束
                DateTime dtEnd = info.endtime.ConvertToDatetime(out sec1);
                // The closing event uses the shifted segment end time in the same fixed-width
                // layout as the opening event.
                string strEnd = string.Format(CultureInfo.InvariantCulture, "> {0,4} {1,2:00} {2,2:00} {3,2:00} {4,2:00}{5,11:F7}",
                                        dtEnd.Year, dtEnd.Month, dtEnd.Day, dtEnd.Hour, dtEnd.Minute, dtEnd.Second + sec1);
                // Epoch flag 2 marks the start of a moving antenna, followed by 1 special record,
                // which is the COMMENT line written next.
                sw.WriteLine(strEnd + "  2  1");

                sw.WriteLine("            *** FROM NOW ON KINEMATIC DATA! ***             COMMENT             ");
                tempepoch = new List<GPSData.EpochObserv>();
                #endregion
                #region 输出动态后面段静态段
                // Reached normally after the closing event, or directly by the goto when the
                // segment had no epochs. In both cases the static epochs after the segment are
                // still written.
                writeStatic302:
                if (nextinfo != null)
                {
                    // With a following segment, the static block holds only the epochs strictly
                    // between this segment's end and the next segment's start, so no epoch is
                    // written twice.
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (data[j].EpochTime.datetime > info.endtime.datetime && data[j].EpochTime.datetime < nextinfo.starttime.datetime)
                        {
                            tempepoch.Add(data[j]);
                        }
                    }
                }
                else
                {
                    // After the last segment, every epoch later than its end is written as
                    // trailing static data.
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (data[j].EpochTime.datetime > info.endtime.datetime)
                        {
                            tempepoch.Add(data[j]);
                        }
                    }
                }
                // Static blocks again follow the global Interval setting, unlike the segment
                // epochs themselves.
                for (int j = 0; j < tempepoch.Count; j++)
                {
                    if (Interval == 0)
                    {
                        WriteOneEpochData(tempepoch[j], sw, header);
                    }
                    else
                    {
                        double sec2 = tempepoch[j].EpochTime.datetime.Second + tempepoch[j].EpochTime.datetime.Millisecond / 1000.0;
                        double diff = 0.02;
                        //是否是我们要输出的数据间隔历元
                        double yushu = imple_fmod(sec2, header.dataInterval);
                        if (Math.Abs(yushu) < diff - 0.0005 || Math.Abs(yushu - header.dataInterval) < diff - 0.0005)
                        {
                            WriteOneEpochData(tempepoch[j], sw, header);
                        }
                    }
                }
                #endregion
            }

            if (am != null)
            {
                // If listinfo is empty, the file holds only the header and this report is 0 out of
                // 0.
                am(null, new ConStepEventArgs(listinfo.Count, listinfo.Count, ""));
            }
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// 生成3.04版本Rinex[动态拆分]
        /// </summary>
        /// <param name="filename">文件名</param>
        /// <param name="data">历元数据</param>
        /// <param name="header">文件头</param>
        public static void SaveRinexOfile304(string filename, GPSData.EpochObserv[] data, RinexHeader header, List<GPSData.OneKinematic> listinfo)
        {
            // Same segmented flow as the 3.02 form, with the 3.04 header and epoch writers.
            ConStepEvent am = m_ConvertStepMsg;
            FileStream fs = new FileStream(filename, FileMode.Create);

            StreamWriter sw = new StreamWriter(fs, Encoding.Default);

            // The header is written before any segment is processed, using timeOfFirstObs already
            // stored in header.
            WriteHeader304(sw, header);

            for (int i = 0; i < listinfo.Count; i++)
            {
                if (am != null)
                {
                    am(null, new ConStepEventArgs(i, listinfo.Count, ""));
                }
                // Cloning keeps the leap-second shift below from altering the caller's segments.
                GPSData.OneKinematic info = listinfo[i].Clone();

                GPSData.OneKinematic nextinfo = null;
                if (i < listinfo.Count - 1)
                    nextinfo = listinfo[i + 1].Clone();
                List<GPSData.EpochObserv> tempepoch = new List<GPSData.EpochObserv>();

                info.starttime += header.leapSeconds;
                info.endtime += header.leapSeconds;
                if (nextinfo != null)
                {
                    nextinfo.starttime += header.leapSeconds;
                    nextinfo.endtime += header.leapSeconds;
                }
                /***********************************
                 * 第一批数据是静态数据
                 **********************************/
                if (i == 0)
                {
                    // Static lead-in before the first segment, taken from epochs strictly before
                    // its shifted start.
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (data[j].EpochTime.datetime < info.starttime.datetime)
                        {
                            tempepoch.Add(data[j]);
                        }
                    }
                    for (int j = 0; j < tempepoch.Count; j++)
                    {
                        if (Interval == 0)
                        {

                            WriteOneEpochData304(tempepoch[j], sw, header);
                        }
                        else
                        {
                            double sec = tempepoch[j].EpochTime.datetime.Second + tempepoch[j].EpochTime.datetime.Millisecond / 1000.0;
                            double diff = 0.02;
                            //是否是我们要输出的数据间隔历元
                            double yushu = imple_fmod(sec, header.dataInterval);
                            if (Math.Abs(yushu) < diff - 0.0005 || Math.Abs(yushu - header.dataInterval) < diff - 0.0005)
                            {
                                WriteOneEpochData304(tempepoch[j], sw, header);
                            }
                        }
                    }
                }

                tempepoch = new List<GPSData.EpochObserv>();
                #region 输出中间动态段数据

                for (int j = 0; j < data.Length; j++)
                {
                    // Inclusive segment bounds, matching the 3.02 split writer.
                    if (data[j].EpochTime >= info.starttime  && data[j].EpochTime.datetime <= info.endtime.datetime)
                    {
                        tempepoch.Add(data[j]);
                    }
                }
                // An empty segment skips both event records and goes straight to the static data
                // after it.
                if (tempepoch.Count == 0) goto writeStatic304;
                double sec1;
                DateTime dt = info.starttime.ConvertToDatetime(out sec1);
                string str = string.Format(CultureInfo.InvariantCulture, "> {0,4} {1,2:00} {2,2:00} {3,2:00} {4,2:00}{5,11:F7}",
                                        dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second + sec1);
                // Flag 3 with four special records, which must match the four lines written below.
                sw.WriteLine(str + "  3  4");

                sw.Write(info.markername.PadRight(60));
                sw.WriteLine("MARKER NAME         ");
                sw.Write(info.X.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write(info.Y.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write(info.Z.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write("".PadLeft(18));
                sw.WriteLine("APPROX POSITION XYZ ");
                sw.Write(info.deltaH.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write(info.deltaE.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write(info.deltaN.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
                sw.Write("".PadLeft(18));
                sw.WriteLine("ANTENNA: DELTA H/E/N");

                sw.WriteLine("          --> THIS IS THE START OF A NEW SITE <--           COMMENT             ");

                for (int j = 0; j < tempepoch.Count; j++)
                {
                    double sec2 = tempepoch[j].EpochTime.datetime.Second + tempepoch[j].EpochTime.datetime.Millisecond / 1000.0;
                    double diff = 0.02;
                    //是否是我们要输出的数据间隔历元
                    double yushu = imple_fmod(sec2, header.dataInterval);
                    if (Math.Abs(yushu) < diff - 0.0005 || Math.Abs(yushu - header.dataInterval) < diff - 0.0005)
                    {
                        WriteOneEpochData304(tempepoch[j], sw, header);
                    }
                }

                //标记动态数据结束
                DateTime dtEnd = info.endtime.ConvertToDatetime(out sec1);
                string strEnd = string.Format(CultureInfo.InvariantCulture, "> {0,4} {1,2:00} {2,2:00} {3,2:00} {4,2:00}{5,11:F7}",
                                        dtEnd.Year, dtEnd.Month, dtEnd.Day, dtEnd.Hour, dtEnd.Minute, dtEnd.Second + sec1);
                // Flag 2 with the single COMMENT record that follows.
                sw.WriteLine(strEnd + "  2  1");

                sw.WriteLine("            *** FROM NOW ON KINEMATIC DATA! ***             COMMENT             ");
                tempepoch = new List<GPSData.EpochObserv>();
                #endregion
                #region 输出动态后面段静态段
                // Shared landing point for normal flow and for empty segments.
                writeStatic304:
                if (nextinfo != null)
                {
                    for (int j = 0; j < data.Length; j++)
                    {
                        // Between-segment static epochs use strict bounds on both sides.
                        if (data[j].EpochTime.datetime > info.endtime.datetime && data[j].EpochTime.datetime < nextinfo.starttime.datetime)
                        {
                            tempepoch.Add(data[j]);
                        }
                    }
                }
                else
                {
                    for (int j = 0; j < data.Length; j++)
                    {
                        if (data[j].EpochTime.datetime > info.endtime.datetime)
                        {
                            tempepoch.Add(data[j]);
                        }
                    }
                }
                for (int j = 0; j < tempepoch.Count; j++)
                {
                    if (Interval == 0)
                    {
                        WriteOneEpochData304(tempepoch[j], sw, header);
                    }
                    else
                    {
                        double sec2 = tempepoch[j].EpochTime.datetime.Second + tempepoch[j].EpochTime.datetime.Millisecond / 1000.0;
                        double diff = 0.02;
                        //是否是我们要输出的数据间隔历元
                        double yushu = imple_fmod(sec2, header.dataInterval);
                        if (Math.Abs(yushu) < diff - 0.0005 || Math.Abs(yushu - header.dataInterval) < diff - 0.0005)
                        {
                            WriteOneEpochData304(tempepoch[j], sw, header);
                        }
                    }
                }
                #endregion
            }
            if (am != null)
            {
                am(null, new ConStepEventArgs(listinfo.Count, listinfo.Count, ""));
            }
            // Closing the writer first flushes buffered records before the stream closes.
            sw.Close();
            fs.Close();
        }

        /// <summary>
        /// 写入Rinex头文件(3.02)
        /// </summary>
        /// <param name="sw"></param>
        /// <param name="header"></param>
        public static void WriteHeader(StreamWriter sw, RinexHeader header)
        {
            // The first header record is version (right-aligned in 9), 11 blanks, file type (20)
            // and satellite system (20), then the label from column 61.
            sw.Write(header.rinexVersion.PadLeft(9));
            sw.Write("".PadLeft(11));
            sw.Write(header.rinexFileType.PadRight(20));
            int i;
            // Counts systems flagged with 1 in UsedSys. More than one selects the mixed system
            // code.
            int nSys = 0;
            for (i = 0; i < header.UsedSys.Length; i++)
            {
                if (header.UsedSys[i] == 1)
                    nSys++;
            }
            if (nSys > 1)
            {
                header.defaultSatelliteSystem = "M (MIXED)";
            }
            else
            {
                // With at most one system flagged, the single matching index among 0 to 4 sets the
                // system. If none is flagged, the value already in header is kept. These reads
                // need UsedSys to hold at least five entries.
                if (header.UsedSys[0] == 1)
                    header.defaultSatelliteSystem = "G (GPS)";
                if (header.UsedSys[1] == 1)
                    header.defaultSatelliteSystem = "R (GLONASS)";
                if (header.UsedSys[2] == 1)
                    header.defaultSatelliteSystem = "C (BDS)";
                if (header.UsedSys[3] == 1)
                    header.defaultSatelliteSystem = "E (GALILEO)";
                if (header.UsedSys[4] == 1)
                    header.defaultSatelliteSystem = "J (QZSS)";
            }
            // defaultSatelliteSystem is assigned on header itself, so the caller's object keeps
            // the chosen value after this call.
            sw.Write(header.defaultSatelliteSystem.PadRight(20));
            sw.WriteLine("RINEX VERSION / TYPE");

            //添加星座提示
            sw.Write("BLANK OR G = GPS, R = GLONASS, C = BDS, E = GAL,".PadRight(60));
            sw.WriteLine("COMMENT             ");
            sw.Write("J = QZSS, M = MIXED".PadRight(60));
            sw.WriteLine("COMMENT             ");

            sw.Write(header.nameOfPGM.PadRight(20));
            sw.Write(header.nameOfAgency.PadRight(20));
            // The run date is the current UTC time in yyyyMMdd HHmmss form followed by " UTC ",
            // padded to its 20-column field.
            sw.Write((DateTime.UtcNow.ToString("yyyyMMdd HHmmss") + " UTC ").PadRight(20));
            sw.WriteLine("PGM / RUN BY / DATE ");
            // The name is padded to 60 characters, encoded, and cut back to 60 bytes, so the field
            // takes exactly 60 bytes in the file's encoding. A name with multibyte characters
            // loses trailing padding or characters to fit.
            byte[] buff = Encoding.Default.GetBytes(header.markerName.PadRight(60));
            string temp = Encoding.Default.GetString(buff, 0, 60);
            sw.Write(temp);
            sw.WriteLine("MARKER NAME         ");
            // Same 60-byte cut for the marker number.
            byte[] buff1 = Encoding.Default.GetBytes(header.markerNumber.PadRight(60));
            string temp1 = Encoding.Default.GetString(buff1, 0, 60);
            sw.Write(temp1);
            sw.WriteLine("MARKER NUMBER       ");
            sw.Write(header.observer.PadRight(20));
            sw.Write(header.agency.PadRight(20));
            sw.Write("".PadLeft(20));
            sw.WriteLine("OBSERVER / AGENCY   ");
            sw.Write(header.receiverNumber.PadRight(20));
            sw.Write(header.receiverType.PadRight(20));
            sw.Write(header.receiverVersion.PadRight(20));
            sw.WriteLine("REC # / TYPE / VERS ");
            sw.Write(header.antennaNumber.PadRight(20));
            // Replaces the literal antenna type "unkown" with "V30" when the receiver type is
            // "HD-V30". The change is made on header and persists after the call.
            if (header.antennaType == "unkown" && header.receiverType == "HD-V30")
            {
                header.antennaType = "V30";
            }
            sw.Write(header.antennaType.PadRight(20));
            sw.Write("".PadRight(20));
            sw.WriteLine("ANT # / TYPE        ");
            sw.Write(header.approxPosX.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.approxPosY.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.approxPosZ.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write("".PadLeft(18));
            sw.WriteLine("APPROX POSITION XYZ ");

            /*****************添加一解说，便于理解天线高的计算方式*****************/
            if (header.CommentType == 0)
            {
                // CommentType 0 writes a comment saying the antenna height is measured to the
                // phase center. Any other value says it is measured to the bottom of the antenna.
                sw.Write("".PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");

                sw.Write("*** Antenna height is from mark to ANTENNA Phase Center.".PadRight(60));
                sw.WriteLine("COMMENT             ");

                sw.Write("".PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
            }
            else
            {
                sw.Write("".PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");

                sw.Write("*** Antenna height is from mark to BOTTOM OF ANTENNA.".PadRight(60));
                sw.WriteLine("COMMENT             ");

                sw.Write("".PadLeft(60, '-'));
                sw.WriteLine("COMMENT             ");
            }

            // Antenna offsets use the same 14-wide, four-decimal layout as the coordinates.
            sw.Write(header.deltaH.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.deltaE.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write(header.deltaN.ToString("#0.0000", CultureInfo.InvariantCulture).PadLeft(14));
            sw.Write("".PadLeft(18));
            sw.WriteLine("ANTENNA: DELTA H/E/N");

            int j;
            // A system with no observation types writes no SYS / # / OBS TYPES record.
            if (header.gps_obstypelist.Count > 0)
            {
                // The record starts with the system letter in 3 columns and the type count in 3
                // columns, which makes the 6 blanks on continuation lines line up.
                sw.Write("G".PadRight(3));//gps
                sw.Write(header.gps_obstypelist.Count.ToString().PadLeft(3));
                // At most 13 types fit on one record, each taking 4 columns: 6 + 13 × 4 = 58
                // columns before the label.
                for (j = 0; j < Math.Min(13, header.gps_obstypelist.Count); j++)
                {
                    sw.Write(" " + header.gps_obstypelist[j].PadRight(3));
                }
                if (header.gps_obstypelist.Count > 13)//For other observation types, use continuation record
                {
                    // Two blanks bring the full first line from column 58 to the label at column
                    // 61.
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; j < header.gps_obstypelist.Count; j++)
                    {
                        // j starts at 13 here, so new continuation lines begin at j = 26, 39 and
                        // so on, giving 13 types per line.
                        if (j > 13 && j % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.gps_obstypelist[j].PadRight(3));
                    }
                    // The padding brings the label to column 61. For 15 types, 2 remain, so 54 - 8
                    // = 46 blanks are written.
                    sw.WriteLine("".PadLeft(54 - ((header.gps_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    // For up to 13 types, 54 minus 4 per type pads to column 60. Eight types give
                    // 22 blanks.
                    sw.WriteLine("".PadLeft(54 - header.gps_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }
            // GLONASS types use the same 13-per-line layout and padding rule as GPS.
            if (header.glo_obstypelist.Count > 0)
            {
                sw.Write("R".PadRight(3));//glo
                sw.Write(header.glo_obstypelist.Count.ToString().PadLeft(3));
                for (j = 0; j < Math.Min(13, header.glo_obstypelist.Count); j++)
                {
                    sw.Write(" " + header.glo_obstypelist[j].PadRight(3));
                }
                if (header.glo_obstypelist.Count > 13)//For other observation types, use continuation record
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; j < header.glo_obstypelist.Count; j++)
                    {
                        if (j > 13 && j % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.glo_obstypelist[j].PadRight(3));
                    }
                    sw.WriteLine("".PadLeft(54 - ((header.glo_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    sw.WriteLine("".PadLeft(54 - header.glo_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }
            // BDS types use the same 13-per-line layout and padding rule as GPS.
            if (header.cmp_obstypelist.Count > 0)
            {
                sw.Write("C".PadRight(3));//bds
                sw.Write(header.cmp_obstypelist.Count.ToString().PadLeft(3));
                for (j = 0; j < Math.Min(13, header.cmp_obstypelist.Count); j++)
                {
                    sw.Write(" " + header.cmp_obstypelist[j].PadRight(3));
                }
                if (header.cmp_obstypelist.Count > 13)//For other observation types, use continuation record
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; j < header.cmp_obstypelist.Count; j++)
                    {
                        if (j > 13 && j % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.cmp_obstypelist[j].PadRight(3));
                    }
                    sw.WriteLine("".PadLeft(54 - ((header.cmp_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    sw.WriteLine("".PadLeft(54 - header.cmp_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }
            // Galileo types use the same 13-per-line layout and padding rule as GPS.
            if (header.geo_obstypelist.Count > 0)
            {
                sw.Write("E".PadRight(3));//gal
                sw.Write(header.geo_obstypelist.Count.ToString().PadLeft(3));
                for (j = 0; j < Math.Min(13, header.geo_obstypelist.Count); j++)
                {
                    sw.Write(" " + header.geo_obstypelist[j].PadRight(3));
                }
                if (header.geo_obstypelist.Count > 13)//For other observation types, use continuation record
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; j < header.geo_obstypelist.Count; j++)
                    {
                        if (j > 13 && j % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.geo_obstypelist[j].PadRight(3));
                    }
                    sw.WriteLine("".PadLeft(54 - ((header.geo_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    sw.WriteLine("".PadLeft(54 - header.geo_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }
            // QZSS types use the same 13-per-line layout and padding rule as GPS.
            if (header.qzs_obstypelist.Count > 0)
            {
                sw.Write("J".PadRight(3));//qzss
                sw.Write(header.qzs_obstypelist.Count.ToString().PadLeft(3));
                for (j = 0; j < Math.Min(13, header.qzs_obstypelist.Count); j++)
                {
                    sw.Write(" " + header.qzs_obstypelist[j].PadRight(3));
                }
                if (header.qzs_obstypelist.Count > 13)//For other observation types, use continuation record
                {
                    sw.WriteLine("  SYS / # / OBS TYPES ");
                    sw.Write("".PadLeft(6));
                    for (; j < header.qzs_obstypelist.Count; j++)
                    {
                        if (j > 13 && j % 13 == 0) { sw.WriteLine("  SYS / # / OBS TYPES "); sw.Write("".PadLeft(6)); }
                        sw.Write(" " + header.qzs_obstypelist[j].PadRight(3));
                    }
                    sw.WriteLine("".PadLeft(54 - ((header.qzs_obstypelist.Count - 1) % 13 + 1) * 4) + "SYS / # / OBS TYPES ");
                }
                else
                {
                    sw.WriteLine("".PadLeft(54 - header.qzs_obstypelist.Count * 4) + "SYS / # / OBS TYPES ");
                }
            }

            // The interval is written with three decimals right-aligned in 10 columns. A 1-second
            // interval prints as "     1.000".
            sw.Write(header.dataInterval.ToString("#0.000", CultureInfo.InvariantCulture).PadLeft(10));
            sw.Write("".PadLeft(50));
            sw.WriteLine("INTERVAL            ");
            // Five 6-wide date fields plus a 13-wide seconds field with 7 decimals fill 43
            // columns. Five blanks follow before the time system.
            string str = string.Format(CultureInfo.InvariantCulture, "{0,6}{1,6}{2,6}{3,6}{4,6}{5,13:F7}     ",
                                    header.timeOfFirstObs.Year, header.timeOfFirstObs.Month, header.timeOfFirstObs.Day,
                                    header.timeOfFirstObs.Hour, header.timeOfFirstObs.Minute, header.timeOfFirstObs.Second + header.timeOfFirstObs.Millisecond / 1000.0);
            // With five blanks before and nine after, the label reaches column 61 only when
            // timetype is three characters long.
            str += header.timetype;
            str += "".PadLeft(9);
            str += "TIME OF FIRST OBS   ";
            sw.Write(str);
            sw.WriteLine();

            // The clock-offset flag is written as given, right-aligned in 6 columns.
            sw.Write(header.rcvClockOffs.PadLeft(6));
            sw.Write("".PadLeft(54));
            sw.WriteLine("RCV CLOCK OFFS APPL ");
            //时间系统改正值
            if (header.leapSeconds != 0)
            {
                // The LEAP SECONDS record is written only when leapSeconds is nonzero. The split
                // writers use the same value to shift segment times.
                sw.Write(header.leapSeconds.ToString().PadLeft(6));
                sw.Write("".PadLeft(54));
                sw.WriteLine("LEAP SECONDS        ");
            }
            // A blank 60-column data field followed by the END OF HEADER label closes the header,
            // and epoch records are written after it.
            sw.Write("".PadLeft(60));
            sw.WriteLine("END OF HEADER       ");

        }
    }
}
