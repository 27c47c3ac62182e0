/*
 * Builds the satellite-tracking summary for a list of observation epochs. It stores the header's
 * start and end time in a new SatetrackList and picks a sampling interval from the session length.
 * It then walks every epoch and every GPS, GLONASS, BeiDou and Galileo observation once. For each
 * signal it keeps two times per satellite: the start of the current continuous arc and the last
 * epoch seen. An arc is closed through AddPrnObsPeriod whenever the gap exceeds the header
 * interval. On epochs whose second is a multiple of the sampling interval, elevation, azimuth and
 * signal strength are computed from broadcast orbits and stored with AddPrnSateInfo, and a final
 * pass closes every arc still open.
 */
using System;
using System.Collections.Generic;


using GPSData;
using Position;


namespace PostProcess
{
    public partial class ObsFile
    {
        /// <summary>
        /// 读取卫星状态信息,卫星图像，统计卫星通视断开信息
        /// </summary>
        public void iReadSateArray_Ex(System.Collections.Generic.List<EpochObserv> GNSSOdatas)
        {
            //程序根据观测时间长度，自行选择统计周期（这个时间长度和track图横坐标显示长度相关）：
            //观测时段长度<=20分钟，按1分钟统计
            //观测时段长度>20分钟 且<=100分钟 ，按2分钟统计
            //观测时段长度>100分钟 且<=300分钟 ，按5分钟统计
            //观测时段长度>300分钟 ，按10分钟统计
            //该功能通过数据结构SateTrackList来实现
            int i = 0;
            int j = 0;
            int count = GNSSOdatas.Count;

            // A fresh list replaces any earlier result on each call. Start and end come from the
            // header rather than from the epochs, so the sampling interval follows the header
            // times even if the epoch list covers less.
            SatetrackList = new SateTrackList();
            SatetrackList.StartTime = obsfileheader.startTime.Clone();
            SatetrackList.EndTime = obsfileheader.endTime.Clone();            
           
            //数据缺记录
            GPStime[] g1pretimearray = new GPStime[180],        //L1前历元时间
                      g2pretimearray = new GPStime[180],        //L2前历元时间
                      g5pretimearray = new GPStime[180],        //L5前历元时间
                      g6pretimearray = new GPStime[180],        //L6前历元时间
                      g7pretimearray = new GPStime[180],        //L7前历元时间
                      g1b3pretimearray = new GPStime[180],      //L1b3前历元时间
                      g5b3pretimearray = new GPStime[180];      //L5b3前历元时间
            
            //观测数据完成时间：第1阶段数据初始时间  
            GPStime[] g1timearray = new GPStime[180],         //L1数据起始时间
                      g2timearray = new GPStime[180],         //L2数据起始时间
                      g5timearray = new GPStime[180],         //L5数据起始时间
                      g6timearray = new GPStime[180],         //L6数据起始时间
                      g7timearray = new GPStime[180],         //L7数据起始时间
                      g1b3timearray = new GPStime[180],       //L1-b3数据起始时间
                      g5b3timearray = new GPStime[180];       //L5-b3数据起始时间

            // All fourteen arrays share one combined satellite index: GPS PRN as is (0–35),
            // GLONASS PRN+35, BeiDou PRN+67 and Galileo PRN+131. The largest case, Galileo PRN 40,
            // gives 171, inside the 180 slots. Every slot starts as a new GPStime, and the code
            // treats Week and Second both zero as "no arc started yet" for that signal.
            for (i = 0; i < g1pretimearray.Length; i++)
            {
                g1pretimearray[i] = new GPStime();
                g2pretimearray[i] = new GPStime();
                g5pretimearray[i] = new GPStime();
                g6pretimearray[i] = new GPStime();
                g7pretimearray[i] = new GPStime();

                g1b3pretimearray[i] = new GPStime();
                g5b3pretimearray[i] = new GPStime();


                g1timearray[i] = new GPStime();
                g2timearray[i] = new GPStime();
                g5timearray[i] = new GPStime();
                g6timearray[i] = new GPStime();
                g7timearray[i] = new GPStime();

                g1b3timearray[i] = new GPStime();
                g5b3timearray[i] = new GPStime();
            }

            //分发统计图像间隔
            int iInteral = 60;
            // Session length in seconds from the GPStime difference. A 2-hour session gives 7200,
            // which falls in the 6000–18000 band and samples every 300 s.
            double dsec = SatetrackList.EndTime - SatetrackList.StartTime;
            if (dsec < 1200)
            {
                // The bands are closed below and open above, so a session of exactly 1200 s
                // already picks 120 s, not 60 s.
                iInteral = 60;
            }
            else if(dsec>=1200 && dsec<6000)
            {
                iInteral = 120;
            }
            else if (dsec >= 6000 && dsec < 18000)
            {
                iInteral = 300;
            }
            else if (dsec >= 18000)
            {
                iInteral = 600;
            }
            // The same value drives the modulo test in every track block below.
            SatetrackList.Interval = iInteral;

            // A single pass in list order. Arc detection expects ascending epoch times, since each
            // gap is measured from the previous epoch seen for that satellite and signal.
            for (i = 0; i < count; i++)
            {
                EpochObserv oneepoch = GNSSOdatas[i];
                #region GPS卫星状态
                    for (j = 0; j < oneepoch.Gps.obsnum; j++)
                    {
                        // GPS PRNs above 35 are skipped entirely, so they get neither arcs nor
                        // track points. Accepted PRNs are used directly as the array index.
                        if (oneepoch.Gps.GpsObsevN[j].Prn <= 35)
                        {
                            int prn = oneepoch.Gps.GpsObsevN[j].Prn;
                            #region GPS L1
                            // A signal counts as present only when both carrier phase and code are
                            // non-zero. Epochs without it leave that signal's arc untouched, so a
                            // missing signal shows up later as a gap.
                            if (System.Math.Abs(oneepoch.Gps.GpsObsevN[j].L1) > 0 && System.Math.Abs(oneepoch.Gps.GpsObsevN[j].C1) > 0)
                            {
                                // The first valid epoch opens the arc. After that, a gap larger
                                // than the header interval closes the arc. Example with interval 1
                                // s: epochs 100, 101, 102, 105 give a gap of 3 at 105, so [100,
                                // 102] is recorded under code 1 and a new arc starts at 105.
                                if (g1timearray[prn].Week == 0 && g1timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g1timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = oneepoch.EpochTime - g1pretimearray[prn];
                                    // Rounding the gap to 0.01 s stops tiny floating-point excess
                                    // from counting as a break. A gap exactly equal to the header
                                    // interval is not a break.
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        // The closed period runs from the arc start to the last
                                        // epoch before the gap, not to the current epoch.
                                        GPStime[] ppp = new GPStime[2] { g1timearray[prn].Clone(), g1pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(1, prn, ppp);
                                        // The current epoch opens the next arc, so the gap itself
                                        // belongs to no period.
                                        g1timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                // Updated on every valid epoch, including the one that opens an
                                // arc, so the next gap is always measured from the latest epoch.
                                g1pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region GPS L2
                            // L2 is present if either the L2/P2 pair or the alternate L2A/C2A pair
                            // is non-zero. Both forms feed one arc recorded under code 2.
                            if ((System.Math.Abs(oneepoch.Gps.GpsObsevN[j].L2) > 0 && System.Math.Abs(oneepoch.Gps.GpsObsevN[j].P2) > 0) || (System.Math.Abs(oneepoch.Gps.GpsObsevN[j].L2A) > 0 && System.Math.Abs(oneepoch.Gps.GpsObsevN[j].C2A) > 0))
                            {
                                if (g2timearray[prn].Week == 0 && g2timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g2timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g2pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g2timearray[prn].Clone(), g2pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(2, prn, ppp);
                                        g2timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g2pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region GPS L5
                            // Same pattern for L5 with the L5/P5 or L5A/P5A pair, recorded under
                            // code 5.
                            if ((System.Math.Abs(oneepoch.Gps.GpsObsevN[j].L5) > 0 && System.Math.Abs(oneepoch.Gps.GpsObsevN[j].P5) > 0) || (System.Math.Abs(oneepoch.Gps.GpsObsevN[j].L5A) > 0 && System.Math.Abs(oneepoch.Gps.GpsObsevN[j].P5A) > 0))
                            {
                                if (g5timearray[prn].Week == 0 && g5timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g5timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g5pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g5timearray[prn].Clone(), g5pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(5, prn, ppp);
                                        g5timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g5pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region track处理
                            // The epoch second is rounded to 0.01 s before the modulo test, so a
                            // stored 119.9999999 counts as 120. With a 300 s interval, second
                            // 345600 is sampled and 345601 is not. The test runs per observation,
                            // so every satellite present at a sampled epoch gets a point.
                            GPStime workgpstime = new GPStime(oneepoch.EpochTime.Week, Math.Round(oneepoch.EpochTime.Second * 100.0) / 100.0);
                            if (workgpstime.Second % iInteral == 0)
                            {
                                // A new info object per satellite and sampled epoch. Fields not
                                // set below keep their default values.
                                SateEpochInfo sateepochinfo = new SateEpochInfo();

                                // Approximate signal travel time: absolute L1 pseudorange divided
                                // by the speed of light. A pseudorange near 22,000 km gives about
                                // 0.073 s, and a zero C1 gives zero travel time.
                                double deltatrans = Math.Abs(oneepoch.Gps.GpsObsevN[j].C1) / 299792458.0;
                                SpatialPosition satepos2;
                                double sateclkbias2;
                                // The broadcast position is evaluated at the emission time, epoch
                                // minus travel time. If this fails, the point is still stored,
                                // with elevation and azimuth zero and no signal strengths set.
                                if (Satellite.GetPositionBRDC(oneepoch.EpochTime - deltatrans, prn, out satepos2, out sateclkbias2))
                                {
                                    // The satellite clock bias returned by the orbit routine is
                                    // added to the travel time before the rotation uses it.
                                    deltatrans = deltatrans + sateclkbias2;
                                    SpatialPosition tempsat = new SpatialPosition();
                                    // Rotates the position about the z axis by Earth rotation rate
                                    // times travel time. This expresses the satellite in the
                                    // Earth-fixed frame of the reception instant; z is unchanged.
                                    tempsat.x = Math.Cos(7.2921151467e-5 * deltatrans) * satepos2.x + Math.Sin(7.2921151467e-5 * deltatrans) * satepos2.y;
                                    tempsat.y = -1.0 * Math.Sin(7.2921151467e-5 * deltatrans) * satepos2.x + Math.Cos(7.2921151467e-5 * deltatrans) * satepos2.y;
                                    tempsat.z = satepos2.z;
                                    satepos2 = tempsat;
                                    // North, east and up offsets of the satellite from the
                                    // header's approximate receiver position.
                                    PlanePosition zxdp = tempsat.ConvertToZxdp(obsfileheader.ApproxPos);
                                    double ff = 0;
                                    // Elevation is atan(up / horizontal distance) in degrees. A
                                    // zero horizontal distance means the satellite is straight
                                    // overhead, so 90 is used instead of dividing by zero.
                                    if ((zxdp.n * zxdp.n + zxdp.e * zxdp.e) != 0)
                                    {
                                        ff = Math.Atan(zxdp.u / Math.Sqrt((zxdp.n * zxdp.n + zxdp.e * zxdp.e))) * 180.0 / Math.PI;
                                    }
                                    else
                                    {
                                        ff = 90.0;
                                    }
                                    // Azimuth from the north and east components, converted from
                                    // radians to degrees.
                                    double aa = Constant.GetAziRad(zxdp.n, zxdp.e) * 180 / Math.PI;
                                    // Angles are stored in hundredths of a degree as ushort,
                                    // truncated: 45.678 degrees becomes 4567.
                                    sateepochinfo.Ele = (ushort)(ff * 100.0);
                                    sateepochinfo.Azi = (ushort)(aa * 100.0);


                                    // Signal strengths are cast to byte, which drops any
                                    // fractional part.
                                    sateepochinfo.SN1 = (byte)oneepoch.Gps.GpsObsevN[j].S1;
                                    sateepochinfo.SN2 = (byte)oneepoch.Gps.GpsObsevN[j].S2;
                                    sateepochinfo.SN5 = (byte)oneepoch.Gps.GpsObsevN[j].S5;

                                    // L2 strength choice. If L2, P2 and S2 are all zero, the
                                    // alternate S2A is used. Otherwise S2A is used when the
                                    // channel fields mark the tracked L2 type and the alternate
                                    // phase and code exist; in every other case S2 is used.
                                    if (oneepoch.Gps.GpsObsevN[j].L2 == 0 && oneepoch.Gps.GpsObsevN[j].P2 == 0 && oneepoch.Gps.GpsObsevN[j].S2 == 0)
                                    { sateepochinfo.SN2 = (byte)oneepoch.Gps.GpsObsevN[j].S2A; }
                                    else
                                    {
                                        if ((oneepoch.Gps.GpsObsevN[j].Ch2 == Channel.L2CH || oneepoch.Gps.GpsObsevN[j].Ch2A == Channel.L2CMCH) && oneepoch.Gps.GpsObsevN[j].C2A != 0 && oneepoch.Gps.GpsObsevN[j].L2A != 0)
                                        { sateepochinfo.SN2 = (byte)oneepoch.Gps.GpsObsevN[j].S2A; }
                                        else if (oneepoch.Gps.GpsObsevN[j].Ch2 == Channel.L2C && oneepoch.Gps.GpsObsevN[j].C2A != 0 && oneepoch.Gps.GpsObsevN[j].L2A != 0)
                                        { sateepochinfo.SN2 = (byte)oneepoch.Gps.GpsObsevN[j].S2A; }
                                        else
                                        {
                                            sateepochinfo.SN2 = (byte)oneepoch.Gps.GpsObsevN[j].S2;
                                        }
                                    }
                                    // Last fallback when the chosen value is zero: take S2 if
                                    // non-zero, then S2A if non-zero, so S2A wins when both are
                                    // set.
                                    if (sateepochinfo.SN2 == 0)
                                    {
                                        if (oneepoch.Gps.GpsObsevN[j].S2 != 0)
                                        {
                                            sateepochinfo.SN2 = (byte)oneepoch.Gps.GpsObsevN[j].S2;
                                        }
                                        if (oneepoch.Gps.GpsObsevN[j].S2A != 0)
                                        {
                                            sateepochinfo.SN2 = (byte)oneepoch.Gps.GpsObsevN[j].S2A;
                                        }
                                    }





                                }
                                else
                                {
                                    //无卫星位置
                                    sateepochinfo.Ele = 0;
                                    sateepochinfo.Azi = 0;
                                }
                                // One point per satellite per sampled epoch, keyed by the combined
                                // index and the unrounded epoch time.
                                SatetrackList.AddPrnSateInfo(prn, oneepoch.EpochTime, sateepochinfo);
                            }
                            #endregion
                        }
                    }
                #endregion

                #region GLONASS卫星位置及状态
                    for (j = 0; j < oneepoch.Glo.obsnum; j++)
                    {
                        // GLONASS slots up to 32 map to indices 36–67; higher slots are skipped.
                        if (oneepoch.Glo.GlonassObsevN[j].Prn <= 32)
                        {
                            int prn = (int)oneepoch.Glo.GlonassObsevN[j].Prn + 35;

                            // Created for every GLONASS observation before the signal checks, but
                            // filled only inside the track block.
                            SateEpochInfo sateepochinfo = new SateEpochInfo();

                            #region GLONASS L1
                            // GLONASS arcs use the same arrays and codes 1, 2 and 5 as GPS. The
                            // index offset keeps the two systems in separate slots.
                            if (System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].L1) > 0 && System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].C1) > 0)
                            {
                                if (g1timearray[prn].Week == 0 && g1timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g1timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = oneepoch.EpochTime - g1pretimearray[prn];
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g1timearray[prn].Clone(), g1pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(1, prn, ppp);
                                        g1timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g1pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region GLONASS L2
                            // As for GPS, either the primary L2/P2 pair or the alternate L2A/C2A
                            // pair marks L2 as present.
                            if ((System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].L2) > 0 && System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].P2) > 0) || (System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].L2A) > 0 && System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].C2A) > 0))
                            {
                                if (g2timearray[prn].Week == 0 && g2timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g2timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g2pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g2timearray[prn].Clone(), g2pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(2, prn, ppp);
                                        g2timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g2pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region GLONASS L5
                            if ((System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].L5) > 0 && System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].P5) > 0) || (System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].L5A) > 0 && System.Math.Abs(oneepoch.Glo.GlonassObsevN[j].P5A) > 0))
                            {
                                if (g5timearray[prn].Week == 0 && g5timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g5timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g5pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g5timearray[prn].Clone(), g5pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(5, prn, ppp);
                                        g5timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g5pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region track处理
                            // Same rounded-second sampling test as GPS, so all systems are sampled
                            // at the same epochs.
                            GPStime workgpstime = new GPStime(oneepoch.EpochTime.Week, Math.Round(oneepoch.EpochTime.Second * 100.0) / 100.0);
                            if (workgpstime.Second % iInteral == 0)
                            {
                                // Travel time from the absolute L1 pseudorange, as for GPS.
                                double deltatrans = Math.Abs(oneepoch.Glo.GlonassObsevN[j].C1) / 299792458.0;

                                double deltautc = Constant.GetUTCSecond(oneepoch.Gps.Gpstime, oneepoch.Glo.tk);

                                
                                    SpatialPosition tempsatpos;
                                    double tempsatclk;
                                    short iFrequency;
                                    // The position is computed in the PZ-90 frame from the GLONASS
                                    // slot (index minus 35) at emission time. A failure stores
                                    // zero elevation and azimuth.
                                    if (GloSatellite.GetGloSatPosInPZ90(prn - 35, oneepoch.EpochTime - deltatrans, out tempsatpos, out tempsatclk, out iFrequency))
                                    {
                                        deltatrans = deltatrans + tempsatclk;
                                        SpatialPosition tempsat = new SpatialPosition();
                                        // Earth-rotation correction as for GPS, with a rate
                                        // constant written to fewer digits.
                                        tempsat.x = Math.Cos(7.2921150e-5 * deltatrans) * tempsatpos.x + Math.Sin(7.2921150e-5 * deltatrans) * tempsatpos.y;
                                        tempsat.y = -1.0 * Math.Sin(7.2921150e-5 * (deltatrans)) * tempsatpos.x + Math.Cos(7.2921150e-5 * deltatrans) * tempsatpos.y;
                                        tempsat.z = tempsatpos.z;
                                        SpatialPosition tempsat2 = new SpatialPosition();
                                        // Fixed offsets are added to each axis before conversion
                                        // to local coordinates. Elevation and azimuth then follow
                                        // the same steps as GPS.
                                        tempsat2.x = -0.36 + tempsat.x;
                                        tempsat2.y = 0.08 + tempsat.y;
                                        tempsat2.z = 0.18 + tempsat.z;
                                        PlanePosition zxdp = tempsat2.ConvertToZxdp(obsfileheader.ApproxPos);
                                        double ff = 0;
                                        if ((zxdp.n * zxdp.n + zxdp.e * zxdp.e) != 0)
                                        {
                                            ff = Math.Atan(zxdp.u / Math.Sqrt((zxdp.n * zxdp.n + zxdp.e * zxdp.e))) * 180.0 / Math.PI;
                                        }
                                        else
                                        {
                                            ff = 90.0;
                                        }
                                        double aa = Constant.GetAziRad(zxdp.n, zxdp.e) * 180 / Math.PI;
                                        sateepochinfo.Ele = (ushort)(ff * 100.0);
                                        sateepochinfo.Azi = (ushort)(aa * 100.0);
                                        // GLONASS fills only SN1, SN2 and SN5, copied directly
                                        // with no alternate-signal selection.
                                        sateepochinfo.SN1 = (byte)oneepoch.Glo.GlonassObsevN[j].S1;
                                        sateepochinfo.SN2 = (byte)oneepoch.Glo.GlonassObsevN[j].S2;
                                        sateepochinfo.SN5 = (byte)oneepoch.Glo.GlonassObsevN[j].S5;
                                    }
                                    else
                                    {
                                        //无卫星位置
                                        sateepochinfo.Ele = 0;
                                        sateepochinfo.Azi = 0;
                                    }
                                    // Stored whether or not the position succeeded.
                                    SatetrackList.AddPrnSateInfo(prn, oneepoch.EpochTime, sateepochinfo);
                                
                            }
                            #endregion
                        }
                    }
                #endregion

                #region BD卫星位置及状态
                    for (j = 0; j < oneepoch.Cmp.obsnum; j++)
                    {
                        // BeiDou PRNs up to 64 map to indices 68–131 with offset 67; for example,
                        // PRN 20 becomes 87.
                        if (oneepoch.Cmp.CmpObsevN[j].Prn <= 64)
                        {
                            int prn = oneepoch.Cmp.CmpObsevN[j].Prn + 35 + 32;
                            #region BD L1
                            // BeiDou L1, L2 and L5 use only the primary phase/code pair, with no
                            // alternate-pair test.
                            if ((System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].L1) > 0 && System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].C1) > 0))
                            {
                                if (g1timearray[prn].Week == 0 && g1timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g1timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = oneepoch.EpochTime - g1pretimearray[prn];
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g1timearray[prn].Clone(), g1pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(1, prn, ppp);
                                        g1timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g1pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region BD L2
                            if ((System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].L2) > 0 && System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].P2) > 0))
                            {
                                if (g2timearray[prn].Week == 0 && g2timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g2timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g2pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g2timearray[prn].Clone(), g2pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(2, prn, ppp);
                                        g2timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g2pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region BD L5
                            if ((System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].L5) > 0 && System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].P5) > 0))
                            {
                                if (g5timearray[prn].Week == 0 && g5timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g5timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g5pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g5timearray[prn].Clone(), g5pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(5, prn, ppp);
                                        g5timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g5pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region BD L1_3
                            // Two further BeiDou signals, L1_3 and L5_3, have their own arrays and
                            // are recorded under codes 13 and 53. These codes appear only for
                            // BeiDou indices.
                            if ((System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].L1_3) > 0 && System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].C1_3) > 0))
                            {
                                if (g1b3timearray[prn].Week == 0 && g1b3timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g1b3timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    // Same gap rule as the other signals: rounded gap above the
                                    // header interval closes [start, last] and opens a new arc.
                                    double dintv = (oneepoch.EpochTime - g1b3pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g1b3timearray[prn].Clone(), g1b3pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(13, prn, ppp);
                                        g1b3timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g1b3pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region BD L5_3
                            if ((System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].L5_3) > 0 && System.Math.Abs(oneepoch.Cmp.CmpObsevN[j].C5_3) > 0))
                            {
                                if (g5b3timearray[prn].Week == 0 && g5b3timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g5b3timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g5b3pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g5b3timearray[prn].Clone(), g5b3pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(53, prn, ppp);
                                        g5b3timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g5b3pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion  

                            #region track处理
                            // Same sampling test as the other systems.
                            GPStime workgpstime = new GPStime(oneepoch.EpochTime.Week, Math.Round(oneepoch.EpochTime.Second * 100.0) / 100.0);
                            if (workgpstime.Second % iInteral == 0)
                            {
                                SateEpochInfo sateepochinfo = new SateEpochInfo();

                                // Travel time from the absolute BeiDou L1 pseudorange.
                                double deltatrans = Math.Abs(oneepoch.Cmp.CmpObsevN[j].C1) / 299792458.0;
                                SpatialPosition satepos2;
                                double sateclkbias2;
                                // The broadcast routine receives the BeiDou PRN, recovered by
                                // subtracting both offsets from the combined index.
                                if (CmpSatellite.GetPositionBRDC(oneepoch.EpochTime - deltatrans, prn - 35 - 32, out satepos2, out sateclkbias2))
                                {
                                    deltatrans = deltatrans + sateclkbias2;

                                    SpatialPosition tempsat = new SpatialPosition();
                                    // Same Earth-rotation correction and rate constant as GPS.
                                    tempsat.x = Math.Cos(7.2921151467e-5 * deltatrans) * satepos2.x + Math.Sin(7.2921151467e-5 * deltatrans) * satepos2.y;
                                    tempsat.y = -1.0 * Math.Sin(7.2921151467e-5 * deltatrans) * satepos2.x + Math.Cos(7.2921151467e-5 * deltatrans) * satepos2.y;
                                    tempsat.z = satepos2.z;
                                    satepos2 = tempsat;
                                    PlanePosition zxdp = tempsat.ConvertToZxdp(obsfileheader.ApproxPos);

                                    double ff = 0;
                                    if ((zxdp.n * zxdp.n + zxdp.e * zxdp.e) != 0)
                                    {
                                        ff = Math.Atan(zxdp.u / Math.Sqrt((zxdp.n * zxdp.n + zxdp.e * zxdp.e))) * 180.0 / Math.PI;
                                    }
                                    else
                                    {
                                        ff = 90.0;
                                    }
                                    double aa = Constant.GetAziRad(zxdp.n, zxdp.e) * 180 / Math.PI;
                                    sateepochinfo.Ele = (ushort)(ff * 100.0);
                                    sateepochinfo.Azi = (ushort)(aa * 100.0);


                                    // Signal strengths are copied as byte. SN1_3 and SN5_3 are set
                                    // only in the BeiDou block.
                                    sateepochinfo.SN1 = (byte)oneepoch.Cmp.CmpObsevN[j].S1;
                                    sateepochinfo.SN2 = (byte)oneepoch.Cmp.CmpObsevN[j].S2;
                                    sateepochinfo.SN5 = (byte)oneepoch.Cmp.CmpObsevN[j].S5;

                                    // SN1_3 takes the observed S1_3 value cast to byte.
                                    if (oneepoch.Cmp.CmpObsevN[j].S1_3 > 0)
                                    {
                                        sateepochinfo.SN1_3 = (byte)oneepoch.Cmp.CmpObsevN[j].S1_3;
                                    }
                                    else
                                    {
                                        sateepochinfo.SN1_3 = (byte)oneepoch.Cmp.CmpObsevN[j].S1_3;
                                    }

                                    // SN5_3 takes the observed S5_3 value cast to byte.
                                    if (oneepoch.Cmp.CmpObsevN[j].S5_3 > 0)
                                    {
                                        sateepochinfo.SN5_3 = (byte)oneepoch.Cmp.CmpObsevN[j].S5_3;
                                    }
                                    else
                                    {
                                        sateepochinfo.SN5_3 = (byte)oneepoch.Cmp.CmpObsevN[j].S5_3;
                                    }
                                }
                                else
                                {
                                    //无卫星位置
                                    sateepochinfo.Ele = 0;
                                    sateepochinfo.Azi = 0;
                                }
                                // Stored whether or not the position succeeded.
                                SatetrackList.AddPrnSateInfo(prn, oneepoch.EpochTime, sateepochinfo);
                            }
                            #endregion
                        }
                    }
                #endregion

                #region Galileo卫星位置及状态
                    for (j = 0; j < oneepoch.Gal.obsnum; j++)
                    {
                        // Galileo PRNs up to 40 map to 132–171 with offset 131. PRN 11 becomes 142
                        // and is passed back as 11 to the broadcast routine.
                        if (oneepoch.Gal.GALObsevN[j].Prn <= 40)
                        {
                            int prn = oneepoch.Gal.GALObsevN[j].Prn + 35 + 32 + 64;
                            #region GAL L1
                            // Galileo has no L2 arc. It tracks L1, L5, L7 and L8, reusing the L1
                            // and L5 arrays at its own indices.
                            if ((System.Math.Abs(oneepoch.Gal.GALObsevN[j].L1) > 0 && System.Math.Abs(oneepoch.Gal.GALObsevN[j].C1) > 0))
                            {
                                if (g1timearray[prn].Week == 0 && g1timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g1timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = oneepoch.EpochTime - g1pretimearray[prn];
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g1timearray[prn].Clone(), g1pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(1, prn, ppp);
                                        g1timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g1pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region GAL L5
                            if ((System.Math.Abs(oneepoch.Gal.GALObsevN[j].L5) > 0 && System.Math.Abs(oneepoch.Gal.GALObsevN[j].C5) > 0))
                            {
                                if (g5timearray[prn].Week == 0 && g5timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g5timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g5pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g5timearray[prn].Clone(), g5pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(5, prn, ppp);
                                        g5timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g5pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion


                            #region GAL L7
                            // L7 uses its own arrays and is recorded under code 7. Only Galileo
                            // fills them in this method.
                            if ((System.Math.Abs(oneepoch.Gal.GALObsevN[j].L7) > 0 && System.Math.Abs(oneepoch.Gal.GALObsevN[j].C7) > 0))
                            {
                                if (g7timearray[prn].Week == 0 && g7timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g7timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g7pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g7timearray[prn].Clone(), g7pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(7, prn, ppp);
                                        g7timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g7pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion

                            #region GAL L8
                            // L8 is held in the g6 arrays but recorded under code 8; the final
                            // pass keeps the same mapping.
                            if ((System.Math.Abs(oneepoch.Gal.GALObsevN[j].L8) > 0 && System.Math.Abs(oneepoch.Gal.GALObsevN[j].C8) > 0))
                            {
                                if (g6timearray[prn].Week == 0 && g6timearray[prn].Second == 0) //L1记录初测时间
                                {
                                    g6timearray[prn] = oneepoch.EpochTime.Clone();
                                }
                                else
                                {
                                    double dintv = (oneepoch.EpochTime - g6pretimearray[prn]);
                                    if (Math.Round(dintv * 100.0) / 100.0 > obsfileheader.Internal) //观测数据缺记录时间段
                                    {
                                        GPStime[] ppp = new GPStime[2] { g6timearray[prn].Clone(), g6pretimearray[prn].Clone() };
                                        satetracklist.AddPrnObsPeriod(8, prn, ppp);
                                        g6timearray[prn] = oneepoch.EpochTime.Clone();
                                    }
                                }
                                g6pretimearray[prn] = oneepoch.EpochTime.Clone();
                            }
                            #endregion
                            #region track处理
                            // Same sampling test as the other systems.
                            GPStime workgpstime = new GPStime(oneepoch.EpochTime.Week, Math.Round(oneepoch.EpochTime.Second * 100.0) / 100.0);
                            if (workgpstime.Second % iInteral == 0)
                            {
                                SateEpochInfo sateepochinfo = new SateEpochInfo();

                                // Travel time from the absolute Galileo L1 pseudorange.
                                double deltatrans = Math.Abs(oneepoch.Gal.GALObsevN[j].C1) / 299792458.0;
                                SpatialPosition satepos2;
                                double sateclkbias2;
                                // Subtracting 131 restores the Galileo PRN for the broadcast
                                // routine.
                                if (GalSatellite.GetPositionBRDC(oneepoch.EpochTime - deltatrans, prn - 131, out satepos2, out sateclkbias2))
                                {
                                    deltatrans = deltatrans + sateclkbias2;
                                    SpatialPosition tempsat = new SpatialPosition();
                                    // Same Earth-rotation correction and rate constant as GPS.
                                    tempsat.x = Math.Cos(7.2921151467e-5 * deltatrans) * satepos2.x + Math.Sin(7.2921151467e-5 * deltatrans) * satepos2.y;
                                    tempsat.y = -1.0 * Math.Sin(7.2921151467e-5 * deltatrans) * satepos2.x + Math.Cos(7.2921151467e-5 * deltatrans) * satepos2.y;
                                    tempsat.z = satepos2.z;
                                    satepos2 = tempsat;
                                    PlanePosition zxdp = tempsat.ConvertToZxdp(obsfileheader.ApproxPos);
                                    double ff = 0;
                                    if ((zxdp.n * zxdp.n + zxdp.e * zxdp.e) != 0)
                                    {
                                        ff = Math.Atan(zxdp.u / Math.Sqrt((zxdp.n * zxdp.n + zxdp.e * zxdp.e))) * 180.0 / Math.PI;
                                    }
                                    else
                                    {
                                        ff = 90.0;
                                    }
                                    double aa = Constant.GetAziRad(zxdp.n, zxdp.e) * 180 / Math.PI;
                                    sateepochinfo.Ele = (ushort)(ff * 100.0);
                                    sateepochinfo.Azi = (ushort)(aa * 100.0);


                                    // Galileo fills SN1, SN5, SN7 and SN8, leaving SN2 at its
                                    // default.
                                    sateepochinfo.SN1 = (byte)oneepoch.Gal.GALObsevN[j].S1;
                                    sateepochinfo.SN5 = (byte)oneepoch.Gal.GALObsevN[j].S5;
                                    sateepochinfo.SN7 = (byte)oneepoch.Gal.GALObsevN[j].S7;
                                    sateepochinfo.SN8 = (byte)oneepoch.Gal.GALObsevN[j].S8;
                                }
                                else
                                {
                                    //无卫星位置
                                    sateepochinfo.Ele = 0;
                                    sateepochinfo.Azi = 0;
                                }
                                // Stored whether or not the position succeeded.
                                SatetrackList.AddPrnSateInfo(prn, oneepoch.EpochTime, sateepochinfo);
                            }
                            #endregion
                        }
                    }
                #endregion
            }
            //记录数据缺记录时间段结束 
            for (i = 0; i < g1timearray.Length; i++)
            {
                // After all epochs, any slot whose start time is set still has an open arc, and it
                // is closed here as [start, last seen]. All 180 indices are scanned for every
                // signal, so each system's arcs are flushed with the same codes used during the
                // pass. Without this step the final arc of every satellite and signal would never
                // be recorded.
                int temp = i;
                if (g1timearray[temp].Week != 0 || g1timearray[temp].Second != 0)
                {
                    GPStime[] ppp = new GPStime[2] { g1timearray[temp].Clone(), g1pretimearray[temp].Clone() };
                    satetracklist.AddPrnObsPeriod(1, temp, ppp);
                }

                if (g2timearray[i].Week != 0 || g2timearray[i].Second != 0)
                {
                    GPStime[] ppp = new GPStime[2] { g2timearray[temp].Clone(), g2pretimearray[temp].Clone() };
                    satetracklist.AddPrnObsPeriod(2, temp, ppp);
                }

                if (g5timearray[i].Week != 0 || g5timearray[i].Second != 0)
                {
                    GPStime[] ppp = new GPStime[2] { g5timearray[temp].Clone(), g5pretimearray[temp].Clone() };
                    satetracklist.AddPrnObsPeriod(5, temp, ppp);
                }

                if (g7timearray[i].Week != 0 || g7timearray[i].Second != 0)
                {
                    GPStime[] ppp = new GPStime[2] { g7timearray[temp].Clone(), g7pretimearray[temp].Clone() };
                    satetracklist.AddPrnObsPeriod(7, temp, ppp);
                }

                if (g6timearray[i].Week != 0 || g6timearray[i].Second != 0)
                {
                    GPStime[] ppp = new GPStime[2] { g6timearray[temp].Clone(), g6pretimearray[temp].Clone() };
                    // The g6 arrays are flushed under code 8, matching the Galileo L8 block.
                    satetracklist.AddPrnObsPeriod(8, temp, ppp);
                }

                if (g1b3timearray[i].Week != 0 || g1b3timearray[i].Second != 0)
                {
                    GPStime[] ppp = new GPStime[2] { g1b3timearray[temp].Clone(), g1b3pretimearray[temp].Clone() };
                    satetracklist.AddPrnObsPeriod(13, temp, ppp);
                }

                if (g5b3timearray[i].Week != 0 || g5b3timearray[i].Second != 0)
                {
                    GPStime[] ppp = new GPStime[2] { g5b3timearray[temp].Clone(), g5b3pretimearray[temp].Clone() };
                    satetracklist.AddPrnObsPeriod(53, temp, ppp);
                }
            }
        }
    }
}
