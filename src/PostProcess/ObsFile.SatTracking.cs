/*
 * Builds per-satellite tracking arcs and sampled sky-position records for GPS, GLONASS, BeiDou,
 * Galileo and QZSS from a list of epoch observations. A single method walks every epoch and every
 * satellite in it. It keeps the start and the last-seen time of each band's open arc in fixed-size
 * arrays, indexed by a slot number shared by all systems. When the rounded gap since a signal's
 * last sighting exceeds the header's observation interval, the open arc goes to AddPrnObsPeriod
 * and a new one starts; after the walk, every arc still open is sent the same way. On epochs that
 * fall on a sampling grid chosen from the file's length, the satellite's broadcast position is
 * turned into elevation, azimuth and signal strengths and stored through AddPrnSateInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GPSData;
using Position;

namespace PostProcess
{
    public partial class ObsFile : ISerializable
    {
        /// <summary>
        /// Rebuilds SatetrackList from GNSSOdatas. Arcs are split by comparing each epoch with the
        /// previous sighting of the same signal, so the list is expected to run forward in time. An
        /// epoch earlier than the last sighting gives a negative gap, which never splits an arc and
        /// simply moves the last sighting back.
        /// </summary>
        public void iReadSateArray(List<GPSData.EpochObserv> GNSSOdatas)
        {
            int i = 0, j = 0;
            // SetTrueBrodEphData is called first, before the empty-input check, so it runs even
            // when the method goes on to return without adding anything.
            SetTrueBrodEphData();
            // A new list replaces the previous one on every call. Its time span is taken from the
            // header, not from the epochs passed in.
            SatetrackList = new SateTrackList();
            SatetrackList.StartTime = obsfileheader.startTime.Clone();
            SatetrackList.EndTime = obsfileheader.endTime.Clone();
            // The list and its span are set before this check, so a null or empty input leaves a
            // list that has start and end times but no arcs or records.
            if (GNSSOdatas == null || GNSSOdatas.Count == 0) return;
            int num = GNSSOdatas.Count;

            // All satellite systems share one index space of 181 slots per array. GPS PRNs use
            // indices 0 to 35, GLONASS adds 35, BeiDou adds 35+32, Galileo adds 35+32+64, and QZSS
            // adds 35+32+64+40. The tt2 arrays hold the start of the arc that is currently open,
            // and the tt1 arrays hold the last epoch at which that signal was seen.
            GPStime[] l1tt1 = new GPStime[181];
            GPStime[] l2tt1 = new GPStime[181];
            GPStime[] l5tt1 = new GPStime[181];
            GPStime[] l7tt1 = new GPStime[181];
            GPStime[] l8tt1 = new GPStime[181];
            GPStime[] l1tt2 = new GPStime[181];
            GPStime[] l2tt2 = new GPStime[181];
            GPStime[] l5tt2 = new GPStime[181];
            GPStime[] l7tt2 = new GPStime[181];
            GPStime[] l8tt2 = new GPStime[181];
            // The BeiDou bands recorded under codes 13 and 53 keep their last sighting in l9tt1
            // and l10tt1, and their arc start in l9tt3 and l10tt3 rather than a tt2 array. Only
            // BeiDou writes the l9 and l10 arrays, and only Galileo writes the l7 and l8 arrays.
            GPStime[] l9tt1 = new GPStime[181];
            GPStime[] l10tt1 = new GPStime[181];
            GPStime[] l9tt3 = new GPStime[181];
            GPStime[] l10tt3 = new GPStime[181];

            // The arc logic below treats a time with Week 0 and Second 0 as meaning no arc is
            // open. Each slot of every array starts as a new GPStime for that test, so no slot is
            // null when it is first read.
            for (i = 0; i < l1tt1.Length; i++)
            {
                l1tt1[i] = new GPStime();
                l2tt1[i] = new GPStime();
                l5tt1[i] = new GPStime();
                l7tt1[i] = new GPStime();
                l8tt1[i] = new GPStime();
                l9tt1[i] = new GPStime();
                l10tt1[i] = new GPStime();
                l1tt2[i] = new GPStime();
                l2tt2[i] = new GPStime();
                l5tt2[i] = new GPStime();
                l7tt2[i] = new GPStime();
                l8tt2[i] = new GPStime();
                l9tt3[i] = new GPStime();
                l10tt3[i] = new GPStime();
            }

            // The sampling step for sky-position records grows with the header span in seconds.
            // Below 60 gives 5, below 1200 gives 60, below 6000 gives 120, below 18000 gives 300,
            // and anything longer gives 600. For example, a 7200 s file falls in the 6000 to 18000
            // band, so each satellite gets a record every 300 s, about 24 over the file.
            int AddInternal = 1;
            // Period is the header end minus the header start. The starting AddInternal of 1
            // survives only if Period matches none of the branches.
            double Period = SatetrackList.EndTime - SatetrackList.StartTime;
            if (Period < 60)
            {
                AddInternal = 5;
            }
            else if (Period < 1200)
            {
                AddInternal = 60;
            }
            else if (Period >= 1200 && Period < 6000)
            {
                AddInternal = 120;
            }
            else if (Period >= 6000 && Period < 18000)
            {
                AddInternal = 300;
            }
            else if (Period >= 18000)
            {
                AddInternal = 600;
            }
            // The chosen step is stored on the list so readers of the records know how far apart
            // they are.
            SatetrackList.Interval = AddInternal;

            GPStime EpochTime = GNSSOdatas[0].EpochTime;
            // The sampling grid is anchored on the first epoch in the list, rounded to 0.01 s, and
            // not on the header start. The difference for that first epoch is 0, so every
            // satellite that passes its system's PRN filter in that epoch gets a record.
            GPStime startT = new GPStime(EpochTime.Week, Math.Round(EpochTime.Second * 100) / 100);

            // Each epoch is handled system by system in a fixed order: GPS, GLONASS, BeiDou,
            // Galileo, then QZSS. The inner index j is reused by each system's loop.
            for (i = 0; i < num; i++)
            {
                EpochObserv eo = GNSSOdatas[i];
                for (j = 0; j < eo.Gps.obsnum; j++)
                {
                    #region GPS

                    // GPS PRNs above 35 are skipped for both arcs and samples, since the slots
                    // after 35 belong to the other systems in the shared index space.
                    if (eo.Gps.GpsObsevN[j].Prn <= 35)
                    {
                        int tprn = eo.Gps.GpsObsevN[j].Prn;
                        // An L1 sighting counts only when both the carrier phase L1 and the code
                        // C1 are nonzero. Math.Abs makes negative values count as present.
                        if (Math.Abs(eo.Gps.GpsObsevN[j].L1) > 0 && Math.Abs(eo.Gps.GpsObsevN[j].C1) > 0)
                        {
                            // An arc start of Week 0 and Second 0 means no arc is open for this
                            // satellite and band, so the current epoch opens one.
                            if (l1tt2[tprn].Week == 0 && l1tt2[tprn].Second == 0)
                            {
                                l1tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                // The gap to the previous sighting is rounded to 0.01 s before the
                                // comparison, so tiny floating error in the time difference does
                                // not split an arc. With an Internal of 30 and a last sighting at
                                // 1000 s, an epoch at 1090 s gives a gap of 90, which closes the
                                // arc and opens a new one here. An epoch at 1030 s gives 30, which
                                // is not greater, so the arc continues.
                                double sub = eo.EpochTime - l1tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l1tt2[tprn].Clone();
                                    Obs0_ST[1] = l1tt1[tprn].Clone();
                                    // The closed arc goes out as a two-element array of start
                                    // time, then last sighting. It is tagged with band code 1 and
                                    // the slot index, not the raw PRN, and the current epoch
                                    // becomes the start of the next arc.
                                    satetracklist.AddPrnObsPeriod(1, tprn, Obs0_ST);
                                    l1tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            // The last sighting is updated only after the gap test. Updating it
                            // first would make every gap zero, and no arc would ever be split.
                            l1tt1[tprn] = eo.EpochTime.Clone();
                        }

                        // Band 2 counts when either the L2 and P2 pair or the L2A and C2A pair is
                        // present. Both pairs feed the same band-2 arc, so switching between them
                        // does not break it.
                        if ((Math.Abs(eo.Gps.GpsObsevN[j].L2) > 0 && Math.Abs(eo.Gps.GpsObsevN[j].P2) > 0) || (Math.Abs(eo.Gps.GpsObsevN[j].L2A) > 0 && Math.Abs(eo.Gps.GpsObsevN[j].C2A) > 0))
                        {
                            if (l2tt2[tprn].Week == 0 && l2tt2[tprn].Second == 0)
                            {
                                l2tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l2tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l2tt2[tprn].Clone();
                                    Obs0_ST[1] = l2tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(2, tprn, Obs0_ST);
                                    l2tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l2tt1[tprn] = eo.EpochTime.Clone();
                        }

                        // Band 5 counts when either the L5 and P5 pair or the L5A and P5A pair is
                        // present, and it is recorded under code 5.
                        if ((Math.Abs(eo.Gps.GpsObsevN[j].L5) > 0 && Math.Abs(eo.Gps.GpsObsevN[j].P5) > 0) || (Math.Abs(eo.Gps.GpsObsevN[j].L5A) > 0 && Math.Abs(eo.Gps.GpsObsevN[j].P5A) > 0))
                        {
                            if (l5tt2[tprn].Week == 0 && l5tt2[tprn].Second == 0)
                            {
                                l5tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l5tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l5tt2[tprn].Clone();
                                    Obs0_ST[1] = l5tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(5, tprn, Obs0_ST);
                                    l5tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l5tt1[tprn] = eo.EpochTime.Clone();
                        }
                        ///记录卫星跟踪信息 Begin
                        GPStime ct = new GPStime(eo.EpochTime.Week, Math.Round(eo.EpochTime.Second * 100) / 100);
                        // A record is taken only when the rounded epoch second is a whole multiple
                        // of AddInternal after the first epoch. With startT at 3600 s and
                        // AddInternal 60, an epoch at 3720 s gives 120 % 60 = 0 and is sampled,
                        // while 3750 s gives 30 and is skipped. The test uses the Second field
                        // only, and it gives the same answer for every satellite in the same
                        // epoch.
                        if ((ct.Second - startT.Second) % AddInternal == 0)
                        {
                            SateEpochInfo sei = new SateEpochInfo();
                            // The signal flight time is the absolute C1 code range divided by the
                            // speed of light. The position is requested at the reception time
                            // minus this flight time, which is the approximate transmit time.
                            double dif_tmp = Math.Abs(eo.Gps.GpsObsevN[j].C1) / Constant.CLIGHT;
                            SpatialPosition sp;
                            double tk;
                            // The broadcast lookup takes the raw PRN, which for GPS equals the
                            // slot index. Its boolean result decides whether angles and signal
                            // strengths are filled in.
                            if (Satellite.GetPositionBRDC(eo.EpochTime - dif_tmp, tprn, out sp, out tk))
                            {
                                // The tk reported by the lookup is added to the flight time, so
                                // the Earth-rotation angle below uses the sum.
                                dif_tmp += tk;
                                SpatialPosition sp1 = new SpatialPosition();
                                // The position is turned about the z axis by the Earth rotation
                                // rate times dif_tmp: x' = cos·x + sin·y and y' = −sin·x + cos·y,
                                // with z unchanged. This moves the Earth-fixed position at
                                // transmit time into the Earth-fixed frame at reception, because
                                // the Earth turns while the signal is in flight.
                                sp1.x = Math.Cos(Constant.OmegaE_GPS*dif_tmp)*sp.x+Math.Sin(Constant.OmegaE_GPS*dif_tmp)*sp.y;
                                sp1.y = -1*Math.Sin(Constant.OmegaE_GPS*dif_tmp)*sp.x+Math.Cos(Constant.OmegaE_GPS*dif_tmp)*sp.y;
                                sp1.z = sp.z;
                                sp = sp1;
                                // The corrected position is converted to local north, east and up
                                // components relative to the header's approximate station
                                // position. The resulting angles are only as good as ApproxPos.
                                PlanePosition pp = sp1.ConvertToZxdp(obsfileheader.ApproxPos);
                                double ele = 0;
                                // Elevation is the arctangent of up over horizontal distance, in
                                // degrees. For n = 3, e = 4 and u = 5, the horizontal distance is
                                // 5 and the elevation is 45°. A zero horizontal distance would
                                // divide by zero, so that case is set to 90 directly.
                                if (pp.n*pp.n+pp.e*pp.e != 0)
                                {
                                    ele = Math.Atan(pp.u / Math.Sqrt(pp.n * pp.n + pp.e * pp.e)) * 180 / Math.PI;
                                }
                                else
                                {
                                    ele = 90;
                                }
                                // GetAziRad returns the azimuth in radians from the north and east
                                // components, and it is converted to degrees here.
                                double azi = Constant.GetAziRad(pp.n, pp.e) * 180 / Math.PI;
                                // Both angles are stored as hundredths of a degree in ushort
                                // fields, with the fraction dropped. For example, 45.678° becomes
                                // 4567, and an azimuth of 359.99° becomes 35999, which is within
                                // the ushort range.
                                sei.Ele = (ushort)(ele*100);
                                sei.Azi = (ushort)(azi * 100);
                                // Each signal strength takes the primary field when it is
                                // positive, else the A-variant when that is positive, else the
                                // primary value as it is. The cast to byte drops the fraction, so
                                // 45.6 becomes 45.
                                if (eo.Gps.GpsObsevN[j].S1 > 0)
                                {
                                    sei.SN1 = (byte) eo.Gps.GpsObsevN[j].S1;
                                }
                                else if (eo.Gps.GpsObsevN[j].S1A > 0)
                                {
                                    sei.SN1 = (byte)eo.Gps.GpsObsevN[j].S1A;
                                }
                                else
                                {
                                    sei.SN1 = (byte)eo.Gps.GpsObsevN[j].S1;
                                }
                                if (eo.Gps.GpsObsevN[j].S2 > 0)
                                {
                                    sei.SN2 = (byte)eo.Gps.GpsObsevN[j].S2;
                                }
                                else if (eo.Gps.GpsObsevN[j].S2A > 0)
                                {
                                    sei.SN2 = (byte)eo.Gps.GpsObsevN[j].S2A;
                                }
                                else
                                {
                                    sei.SN2 = (byte)eo.Gps.GpsObsevN[j].S2;
                                }
                                if (eo.Gps.GpsObsevN[j].S5 > 0)
                                {
                                    sei.SN5 = (byte)eo.Gps.GpsObsevN[j].S5;
                                }
                                else if (eo.Gps.GpsObsevN[j].S5A > 0)
                                {
                                    sei.SN5 = (byte)eo.Gps.GpsObsevN[j].S5A;
                                }
                                else
                                {
                                    sei.SN5 = (byte)eo.Gps.GpsObsevN[j].S5;
                                }
                            }
                            else
                            {
                                // When no position can be computed, the record keeps zero
                                // elevation and azimuth and gets no signal strengths, but it is
                                // still stored for this epoch.
                                sei.Ele = 0;
                                sei.Azi = 0;
                            }
                            // Records are stored on SatetrackList by slot index and epoch time,
                            // which is the same slot numbering the arcs use.
                            SatetrackList.AddPrnSateInfo(tprn, eo.EpochTime, sei);
                        }
                    }
                    ///记录卫星跟踪信息 End
                    #endregion
                }
                #region GLONASS
                // GLONASS slot numbers up to 32 are kept and shifted by 35 into the shared index
                // space; higher numbers are skipped entirely.
                for (j = 0; j < eo.Glo.obsnum; j++)
                {
                    if (eo.Glo.GlonassObsevN[j].Prn <= 32)
                    {
                        // Slot 1 maps to index 36 and slot 32 to index 67, just after the GPS
                        // range.
                        int tprn = eo.Glo.GlonassObsevN[j].Prn + 35;
                        ///记录卫星跟踪信息 Begin
                        SateEpochInfo sei = new SateEpochInfo();
                        // GLONASS arcs follow the GPS rules band for band, with the same codes 1,
                        // 2 and 5 and the same pair tests. The record object above is created for
                        // every observation, but it is only stored when the epoch is on the
                        // sampling grid.
                        if (Math.Abs(eo.Glo.GlonassObsevN[j].L1) > 0 && Math.Abs(eo.Glo.GlonassObsevN[j].C1) > 0)
                        {
                            if (l1tt2[tprn].Week == 0 && l1tt2[tprn].Second == 0)
                            {
                                l1tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l1tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l1tt2[tprn].Clone();
                                    Obs0_ST[1] = l1tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(1, tprn, Obs0_ST);
                                    l1tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l1tt1[tprn] = eo.EpochTime.Clone();
                        }

                        // Band 2 again accepts either the L2 and P2 pair or the L2A and C2A pair.
                        if ((Math.Abs(eo.Glo.GlonassObsevN[j].L2) > 0 && Math.Abs(eo.Glo.GlonassObsevN[j].P2) > 0) || (Math.Abs(eo.Glo.GlonassObsevN[j].L2A) > 0 && Math.Abs(eo.Glo.GlonassObsevN[j].C2A) > 0))
                        {
                            if (l2tt2[tprn].Week == 0 && l2tt2[tprn].Second == 0)
                            {
                                l2tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l2tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l2tt2[tprn].Clone();
                                    Obs0_ST[1] = l2tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(2, tprn, Obs0_ST);
                                    l2tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l2tt1[tprn] = eo.EpochTime.Clone();
                        }
                        // Band 5 accepts either the L5 and P5 pair or the L5A and P5A pair, as for
                        // GPS.
                        if ((Math.Abs(eo.Glo.GlonassObsevN[j].L5) > 0 && Math.Abs(eo.Glo.GlonassObsevN[j].P5) > 0) || (Math.Abs(eo.Glo.GlonassObsevN[j].L5A) > 0 && Math.Abs(eo.Glo.GlonassObsevN[j].P5A) > 0))
                        {
                            if (l5tt2[tprn].Week == 0 && l5tt2[tprn].Second == 0)
                            {
                                l5tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l5tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l5tt2[tprn].Clone();
                                    Obs0_ST[1] = l5tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(5, tprn, Obs0_ST);
                                    l5tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l5tt1[tprn] = eo.EpochTime.Clone();
                        }

                        GPStime ct = new GPStime(eo.EpochTime.Week, Math.Round(eo.EpochTime.Second * 100) / 100);
                        // The sampling test is the same as for GPS and uses the same anchor, so
                        // all systems are sampled at the same epochs.
                        if ((ct.Second - startT.Second) % AddInternal == 0)
                        {
                            double dif_tmp = Math.Abs(eo.Glo.GlonassObsevN[j].C1) / Constant.CLIGHT;
                            Constant.GetUTCSecond(eo.Gps.Gpstime, eo.Glo.tk);
                            SpatialPosition sp;
                            double tk;
                            short h;
                            // The GLONASS position is requested by slot number, recovered by
                            // taking 35 off the index, at the same transmit time as for GPS. Its
                            // boolean result again decides whether angles are filled in.
                            if (GloSatellite.GetGloSatPosInPZ90(tprn - 35, eo.EpochTime - dif_tmp,out sp,out tk,out h))
                            {
                                dif_tmp += tk;
                                SpatialPosition sp1 = new SpatialPosition();
                                // The Earth-rotation turn is the same as for GPS but uses the
                                // GLONASS rotation constant instead of the GPS one.
                                sp1.x = Math.Cos(Constant.EarthRotateRateGLO *dif_tmp)*sp.x+Math.Sin(Constant.EarthRotateRateGLO *dif_tmp)*sp.y;
                                sp1.y = -1*Math.Sin(Constant.EarthRotateRateGLO *dif_tmp)*sp.x+Math.Cos(Constant.EarthRotateRateGLO *dif_tmp)*sp.y;
                                sp1.z = sp.z;
                                SpatialPosition sp2 = new SpatialPosition();
                                // A fixed offset is added to each axis after the rotation. The
                                // offset position sp2, not sp1, is the one converted to local
                                // angles below.
                                sp2.x = -0.36 + sp1.x;
                                sp2.y = 0.08 + sp1.y;
                                sp2.z = 0.18 + sp1.z;
 
                                PlanePosition pp = sp2.ConvertToZxdp(obsfileheader.ApproxPos);
                                double ele = 0;
                                if (pp.n * pp.n + pp.e * pp.e != 0)
                                {
                                    ele = Math.Atan(pp.u / Math.Sqrt(pp.n * pp.n + pp.e * pp.e)) * 180 / Math.PI;
                                }
                                else
                                {
                                    ele = 90;
                                }
                                double azi = Constant.GetAziRad(pp.n, pp.e) * 180 / Math.PI;
                                sei.Ele = (ushort)(ele * 100);
                                sei.Azi = (ushort)(azi * 100);
                                // The signal-strength fallback from the primary field to the
                                // A-variant is the same as for GPS, for all three bands.
                                if (eo.Glo.GlonassObsevN[j].S1 > 0)
                                {
                                    sei.SN1 = (byte)eo.Glo.GlonassObsevN[j].S1;
                                }
                                else if (eo.Glo.GlonassObsevN[j].S1A > 0)
                                {
                                    sei.SN1 = (byte)eo.Glo.GlonassObsevN[j].S1A;
                                }
                                else
                                {
                                    sei.SN1 = (byte)eo.Glo.GlonassObsevN[j].S1;
                                }
                                if (eo.Glo.GlonassObsevN[j].S2 > 0)
                                {
                                    sei.SN2 = (byte)eo.Glo.GlonassObsevN[j].S2;
                                }
                                else if (eo.Glo.GlonassObsevN[j].S2A > 0)
                                {
                                    sei.SN2 = (byte)eo.Glo.GlonassObsevN[j].S2A;
                                }
                                else
                                {
                                    sei.SN2 = (byte)eo.Glo.GlonassObsevN[j].S2;
                                }
                                if (eo.Glo.GlonassObsevN[j].S5 > 0)
                                {
                                    sei.SN5 = (byte)eo.Glo.GlonassObsevN[j].S5;
                                }
                                else if (eo.Glo.GlonassObsevN[j].S5A > 0)
                                {
                                    sei.SN5 = (byte)eo.Glo.GlonassObsevN[j].S5A;
                                }
                                else
                                {
                                    sei.SN5 = (byte)eo.Glo.GlonassObsevN[j].S5;
                                }
                            }
                            else
                            {
                                sei.Ele = 0;
                                sei.Azi = 0;
                            }
                            // When the lookup fails, the record is still stored with zero angles,
                            // as for GPS.
                            SatetrackList.AddPrnSateInfo(tprn, eo.EpochTime, sei);
                        }
                        ///记录卫星跟踪信息 End
                    }
                }
                #endregion

                #region 北斗
                // BeiDou PRNs up to 64 are kept; larger values are skipped for both arcs and
                // samples.
                for (j = 0; j < eo.Cmp.obsnum; j++)
                {
                    if (eo.Cmp.CmpObsevN[j].Prn <= 64)
                    {
                        // The offset of 35 plus 32 places PRN 1 at index 68 and PRN 64 at index
                        // 131.
                        int tprn = eo.Cmp.CmpObsevN[j].Prn + 35 + 32;
                        // BeiDou keeps five bands: codes 1, 2 and 5 as for GPS, plus codes 13 and
                        // 53 further down.
                        if (Math.Abs(eo.Cmp.CmpObsevN[j].L1) > 0 && Math.Abs(eo.Cmp.CmpObsevN[j].C1) > 0)
                        {
                            if (l1tt2[tprn].Week == 0 && l1tt2[tprn].Second == 0)
                            {
                                l1tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l1tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l1tt2[tprn].Clone();
                                    Obs0_ST[1] = l1tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(1, tprn, Obs0_ST);
                                    l1tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l1tt1[tprn] = eo.EpochTime.Clone();
                        }

                        // Unlike GPS and GLONASS, BeiDou band 2 accepts only the L2 and P2 pair,
                        // and band 5 below accepts only L5 and P5.
                        if ((Math.Abs(eo.Cmp.CmpObsevN[j].L2) > 0 && Math.Abs(eo.Cmp.CmpObsevN[j].P2) > 0))
                        {
                            if (l2tt2[tprn].Week == 0 && l2tt2[tprn].Second == 0)
                            {
                                l2tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l2tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l2tt2[tprn].Clone();
                                    Obs0_ST[1] = l2tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(2, tprn, Obs0_ST);
                                    l2tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l2tt1[tprn] = eo.EpochTime.Clone();
                        }
                        if ((Math.Abs(eo.Cmp.CmpObsevN[j].L5) > 0 && Math.Abs(eo.Cmp.CmpObsevN[j].P5) > 0))
                        {
                            if (l5tt2[tprn].Week == 0 && l5tt2[tprn].Second == 0)
                            {
                                l5tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l5tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l5tt2[tprn].Clone();
                                    Obs0_ST[1] = l5tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(5, tprn, Obs0_ST);
                                    l5tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l5tt1[tprn] = eo.EpochTime.Clone();
                        }
                        // The L1_3 and C1_3 pair forms its own arc under band code 13, using l9tt3
                        // as the arc start and l9tt1 as the last sighting.
                        if (Math.Abs(eo.Cmp.CmpObsevN[j].L1_3) > 0 && Math.Abs(eo.Cmp.CmpObsevN[j].C1_3) > 0)
                        {
                            if (l9tt3[tprn].Week == 0 && l9tt3[tprn].Second == 0)
                            {
                                l9tt3[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l9tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l9tt3[tprn].Clone();
                                    Obs0_ST[1] = l9tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(13, tprn, Obs0_ST);
                                    l9tt3[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l9tt1[tprn] = eo.EpochTime.Clone();
                        }
                        // Likewise, the L5_3 and C5_3 pair forms band code 53, using l10tt3 and
                        // l10tt1.
                        if ((Math.Abs(eo.Cmp.CmpObsevN[j].L5_3) > 0 && Math.Abs(eo.Cmp.CmpObsevN[j].C5_3) > 0))
                        {
                            if (l10tt3[tprn].Week == 0 && l10tt3[tprn].Second == 0)
                            {
                                l10tt3[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l10tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l10tt3[tprn].Clone();
                                    Obs0_ST[1] = l10tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(53, tprn, Obs0_ST);
                                    l10tt3[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l10tt1[tprn] = eo.EpochTime.Clone();
                        }

                        GPStime ct = new GPStime(eo.EpochTime.Week, Math.Round(eo.EpochTime.Second * 100) / 100);
                        // The sampling test is the same grid test used by the other systems.
                        if ((ct.Second - startT.Second) % AddInternal == 0)
                        {
                            SateEpochInfo sei = new SateEpochInfo();
                            double dif_tmp = Math.Abs(eo.Cmp.CmpObsevN[j].C1) / Constant.CLIGHT;
                            SpatialPosition sp;
                            double tk;
                            // The BeiDou lookup gets its raw PRN back by subtracting 67 from the
                            // index. The rotation that follows uses the same rate constant as GPS.
                            if (CmpSatellite.GetPositionBRDC(eo.EpochTime-dif_tmp,tprn - 35 - 32,out sp,out tk))
                            {
                                dif_tmp += tk;
                                SpatialPosition sp1 = new SpatialPosition();
                                sp1.x = Math.Cos(Constant.OmegaE_GPS * dif_tmp) * sp.x + Math.Sin(Constant.OmegaE_GPS * dif_tmp) * sp.y;
                                sp1.y = -1 * Math.Sin(Constant.OmegaE_GPS * dif_tmp) * sp.x + Math.Cos(Constant.OmegaE_GPS * dif_tmp) * sp.y;
                                sp1.z = sp.z;
                                sp = sp1;
                                PlanePosition pp = sp1.ConvertToZxdp(obsfileheader.ApproxPos);
                                double ele = 0;
                                if (pp.n * pp.n + pp.e * pp.e != 0)
                                {
                                    ele = Math.Atan(pp.u / Math.Sqrt(pp.n * pp.n + pp.e * pp.e)) * 180 / Math.PI;
                                }
                                else
                                {
                                    ele = 90;
                                }
                                double azi = Constant.GetAziRad(pp.n, pp.e) * 180 / Math.PI;
                                sei.Ele = (ushort)(ele * 100);
                                sei.Azi = (ushort)(azi * 100);
                                if (eo.Cmp.CmpObsevN[j].S1 > 0)
                                {
                                    sei.SN1 = (byte)eo.Cmp.CmpObsevN[j].S1;
                                }
                                else if (eo.Cmp.CmpObsevN[j].S1A > 0)
                                {
                                    sei.SN1 = (byte)eo.Cmp.CmpObsevN[j].S1A;
                                }
                                else
                                {
                                    sei.SN1 = (byte)eo.Cmp.CmpObsevN[j].S1;
                                }
                                if (eo.Cmp.CmpObsevN[j].S2 > 0)
                                {
                                    sei.SN2 = (byte)eo.Cmp.CmpObsevN[j].S2;
                                }
                                else if (eo.Cmp.CmpObsevN[j].S2A > 0)
                                {
                                    sei.SN2 = (byte)eo.Cmp.CmpObsevN[j].S2A;
                                }
                                else
                                {
                                    sei.SN2 = (byte)eo.Cmp.CmpObsevN[j].S2;
                                }
                                if (eo.Cmp.CmpObsevN[j].S5 > 0)
                                {
                                    sei.SN5 = (byte)eo.Cmp.CmpObsevN[j].S5;
                                }
                                else if (eo.Cmp.CmpObsevN[j].S5A > 0)
                                {
                                    sei.SN5 = (byte)eo.Cmp.CmpObsevN[j].S5A;
                                }
                                else
                                {
                                    sei.SN5 = (byte)eo.Cmp.CmpObsevN[j].S5;
                                }
                                // S1_3 and S5_3 have no alternate field, so both branches copy
                                // them as they are, whether positive or not.
                                if (eo.Cmp.CmpObsevN[j].S1_3 > 0)
                                {
                                    sei.SN1_3 = (byte)eo.Cmp.CmpObsevN[j].S1_3;
                                }
                                else
                                {
                                    sei.SN1_3 = (byte)eo.Cmp.CmpObsevN[j].S1_3;
                                }
                                if (eo.Cmp.CmpObsevN[j].S5_3 > 0)
                                {
                                    sei.SN5_3 = (byte)eo.Cmp.CmpObsevN[j].S5_3;
                                }
                                else
                                {
                                    sei.SN5_3 = (byte)eo.Cmp.CmpObsevN[j].S5_3;
                                }
                            }
                            else
                            {
                                sei.Ele = 0;
                                sei.Azi = 0;
                            }
                            // The record is stored under the BeiDou slot index, the same index its
                            // arcs use.
                            SatetrackList.AddPrnSateInfo(tprn, eo.EpochTime, sei);
                        }
                    }
                }
                #endregion

                #region 伽利略
                // Galileo PRNs up to 40 are kept; larger values are skipped.
                for (j = 0; j < eo.Gal.obsnum; j++)
                {
                    if (eo.Gal.GALObsevN[j].Prn <= 40)
                    {
                        // The offset of 35 plus 32 plus 64 places PRN 1 at index 132 and PRN 40 at
                        // index 171.
                        int tprn = eo.Gal.GALObsevN[j].Prn + 35 + 32 + 64;
                        // Galileo has no band-2 arc. Its four bands are codes 1, 5, 7 and 8, and
                        // each needs its phase and matching C code to be nonzero.
                        if (Math.Abs(eo.Gal.GALObsevN[j].L1) > 0 && Math.Abs(eo.Gal.GALObsevN[j].C1) > 0)
                        {
                            if (l1tt2[tprn].Week == 0 && l1tt2[tprn].Second == 0)
                            {
                                l1tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l1tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l1tt2[tprn].Clone();
                                    Obs0_ST[1] = l1tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(1, tprn, Obs0_ST);
                                    l1tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l1tt1[tprn] = eo.EpochTime.Clone();
                        }
                        if (Math.Abs(eo.Gal.GALObsevN[j].L5) > 0 && Math.Abs(eo.Gal.GALObsevN[j].C5) > 0)
                        {
                            if (l5tt2[tprn].Week == 0 && l5tt2[tprn].Second == 0)
                            {
                                l5tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l5tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l5tt2[tprn].Clone();
                                    Obs0_ST[1] = l5tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(5, tprn, Obs0_ST);
                                    l5tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l5tt1[tprn] = eo.EpochTime.Clone();
                        }
                        // Bands 7 and 8 are the only users of the l7 and l8 arrays.
                        if (Math.Abs(eo.Gal.GALObsevN[j].L7) > 0 && Math.Abs(eo.Gal.GALObsevN[j].C7) > 0)
                        {
                            if (l7tt2[tprn].Week == 0 && l7tt2[tprn].Second == 0)
                            {
                                l7tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l7tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l7tt2[tprn].Clone();
                                    Obs0_ST[1] = l7tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(7, tprn, Obs0_ST);
                                    l7tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l7tt1[tprn] = eo.EpochTime.Clone();
                        }
                        if (Math.Abs(eo.Gal.GALObsevN[j].L8) > 0 && Math.Abs(eo.Gal.GALObsevN[j].C8) > 0)
                        {
                            if (l8tt2[tprn].Week == 0 && l8tt2[tprn].Second == 0)
                            {
                                l8tt2[tprn] = eo.EpochTime.Clone();
                            }
                            else
                            {
                                double sub = eo.EpochTime - l8tt1[tprn];
                                if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                {
                                    GPStime[] Obs0_ST = new GPStime[2];
                                    Obs0_ST[0] = l8tt2[tprn].Clone();
                                    Obs0_ST[1] = l8tt1[tprn].Clone();
                                    satetracklist.AddPrnObsPeriod(8, tprn, Obs0_ST);
                                    l8tt2[tprn] = eo.EpochTime.Clone();
                                }
                            }
                            l8tt1[tprn] = eo.EpochTime.Clone();
                        }
                        ///记录卫星跟踪信息 Begin
                        GPStime ct = new GPStime(eo.EpochTime.Week, Math.Round(eo.EpochTime.Second * 100) / 100);
                        // Galileo samples are taken on the same grid as the other systems.
                        if ((ct.Second - startT.Second) % AddInternal == 0)
                        {
                            SateEpochInfo sei = new SateEpochInfo();
                            double dif_tmp = Math.Abs(eo.Gal.GALObsevN[j].C1) / Constant.CLIGHT;
                            SpatialPosition sp;
                            double tk;
                            // The position comes from GalSatellite, using the raw PRN (the index
                            // minus 131), and is corrected for Earth rotation as for GPS.
                            if (GalSatellite.GetPositionBRDC(eo.EpochTime - dif_tmp, tprn - 35 - 32 - 64, out sp, out tk))
                            {
                                dif_tmp += tk;
                                SpatialPosition sp1 = new SpatialPosition();
                                sp1.x = Math.Cos(Constant.OmegaE_GPS * dif_tmp) * sp.x + Math.Sin(Constant.OmegaE_GPS * dif_tmp) * sp.y;
                                sp1.y = -1 * Math.Sin(Constant.OmegaE_GPS * dif_tmp) * sp.x + Math.Cos(Constant.OmegaE_GPS * dif_tmp) * sp.y;
                                sp1.z = sp.z;
                                sp = sp1;
                                PlanePosition pp = sp1.ConvertToZxdp(obsfileheader.ApproxPos);
                                double ele = 0;
                                if (pp.n * pp.n + pp.e * pp.e != 0)
                                {
                                    ele = Math.Atan(pp.u / Math.Sqrt(pp.n * pp.n + pp.e * pp.e)) * 180 / Math.PI;
                                }
                                else
                                {
                                    ele = 90;
                                }
                                double azi = Constant.GetAziRad(pp.n, pp.e) * 180 / Math.PI;
                                sei.Ele = (ushort)(ele * 100);
                                sei.Azi = (ushort)(azi * 100);
                                // Galileo signal strengths are copied one per band with no
                                // fallback. They are the only ones that fill SN7 and SN8.
                                sei.SN1 = (byte)eo.Gal.GALObsevN[j].S1;
                                sei.SN5 = (byte)eo.Gal.GALObsevN[j].S5;
                                sei.SN7 = (byte)eo.Gal.GALObsevN[j].S7;
                                sei.SN8 = (byte)eo.Gal.GALObsevN[j].S8;
                            }
                            else
                            {
                                sei.Ele = 0;
                                sei.Azi = 0;
                            }
                            // If the lookup failed, the record is still stored with zero angles
                            // and no signal strengths.
                            SatetrackList.AddPrnSateInfo(tprn, eo.EpochTime, sei);
                        }
                        ///记录卫星跟踪信息 End
                    }
                }
                #endregion

                #region QZSS
                // The QZSS pass sits in a try block that catches only IndexOutOfRangeException. If
                // one is thrown, the rest of this epoch's QZSS observations are dropped, but any
                // arc times already updated are kept. The outer loop then goes on with the next
                // epoch.
                try
                {
                    for (j = 0; j < eo.QZS.obsnum; j++)
                    {
                        // QZSS PRNs up to 9 are kept; larger values are skipped.
                        if (eo.QZS.GpsObsevN[j].Prn <= 9)
                        {
                            // The offset of 171 places PRN 1 at index 172 and PRN 9 at index 180,
                            // the last slot of the 181-element arrays.
                            int tprn = eo.QZS.GpsObsevN[j].Prn + 35 + 32 + 64 + 40;
                            // QZSS arcs use the GPS rules: band 1 from L1 and C1, band 2 from
                            // either L2 pair, and band 5 from either L5 pair.
                            if (Math.Abs(eo.QZS.GpsObsevN[j].L1) > 0 && Math.Abs(eo.QZS.GpsObsevN[j].C1) > 0)
                            {
                                if (l1tt2[tprn].Week == 0 && l1tt2[tprn].Second == 0)
                                {
                                    l1tt2[tprn] = eo.EpochTime.Clone();
                                }
                                else
                                {
                                    double sub = eo.EpochTime - l1tt1[tprn];
                                    if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                    {
                                        GPStime[] Obs0_ST = new GPStime[2];
                                        Obs0_ST[0] = l1tt2[tprn].Clone();
                                        Obs0_ST[1] = l1tt1[tprn].Clone();
                                        satetracklist.AddPrnObsPeriod(1, tprn, Obs0_ST);
                                        l1tt2[tprn] = eo.EpochTime.Clone();
                                    }
                                }
                                l1tt1[tprn] = eo.EpochTime.Clone();
                            }

                            if ((Math.Abs(eo.QZS.GpsObsevN[j].L2) > 0 && Math.Abs(eo.QZS.GpsObsevN[j].P2) > 0) || (Math.Abs(eo.QZS.GpsObsevN[j].L2A) > 0 && Math.Abs(eo.QZS.GpsObsevN[j].C2A) > 0))
                            {
                                if (l2tt2[tprn].Week == 0 && l2tt2[tprn].Second == 0)
                                {
                                    l2tt2[tprn] = eo.EpochTime.Clone();
                                }
                                else
                                {
                                    double sub = eo.EpochTime - l2tt1[tprn];
                                    if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                    {
                                        GPStime[] Obs0_ST = new GPStime[2];
                                        Obs0_ST[0] = l2tt2[tprn].Clone();
                                        Obs0_ST[1] = l2tt1[tprn].Clone();
                                        satetracklist.AddPrnObsPeriod(2, tprn, Obs0_ST);
                                        l2tt2[tprn] = eo.EpochTime.Clone();
                                    }
                                }
                                l2tt1[tprn] = eo.EpochTime.Clone();
                            }

                            if ((Math.Abs(eo.QZS.GpsObsevN[j].L5) > 0 && Math.Abs(eo.QZS.GpsObsevN[j].P5) > 0) || (Math.Abs(eo.QZS.GpsObsevN[j].L5A) > 0 && Math.Abs(eo.QZS.GpsObsevN[j].P5A) > 0))
                            {
                                if (l5tt2[tprn].Week == 0 && l5tt2[tprn].Second == 0)
                                {
                                    l5tt2[tprn] = eo.EpochTime.Clone();
                                }
                                else
                                {
                                    double sub = eo.EpochTime - l5tt1[tprn];
                                    if (Math.Round(sub * 100) / 100 > obsfileheader.Internal)
                                    {
                                        GPStime[] Obs0_ST = new GPStime[2];
                                        Obs0_ST[0] = l5tt2[tprn].Clone();
                                        Obs0_ST[1] = l5tt1[tprn].Clone();
                                        satetracklist.AddPrnObsPeriod(5, tprn, Obs0_ST);
                                        l5tt2[tprn] = eo.EpochTime.Clone();
                                    }
                                }
                                l5tt1[tprn] = eo.EpochTime.Clone();
                            }
                            ///记录卫星跟踪信息 Begin
                            GPStime ct = new GPStime(eo.EpochTime.Week, Math.Round(eo.EpochTime.Second * 100) / 100);
                            // The sampling test is the same grid test as the other systems.
                            if ((ct.Second - startT.Second) % AddInternal == 0)
                            {
                                SateEpochInfo sei = new SateEpochInfo();
                                double dif_tmp = Math.Abs(eo.QZS.GpsObsevN[j].C1) / Constant.CLIGHT;
                                SpatialPosition sp;
                                double tk;
                                // QZSS positions come from their own lookup, GetPositionBRDC_QZSS,
                                // with the PRN recovered as the index minus 171. The rotation and
                                // angle steps that follow match GPS.
                                if (Satellite.GetPositionBRDC_QZSS(eo.EpochTime - dif_tmp, tprn - 35 - 32 - 64 - 40, out sp, out tk))
                                {
                                    dif_tmp += tk;
                                    SpatialPosition sp1 = new SpatialPosition();
                                    sp1.x = Math.Cos(Constant.OmegaE_GPS * dif_tmp) * sp.x + Math.Sin(Constant.OmegaE_GPS * dif_tmp) * sp.y;
                                    sp1.y = -1 * Math.Sin(Constant.OmegaE_GPS * dif_tmp) * sp.x + Math.Cos(Constant.OmegaE_GPS * dif_tmp) * sp.y;
                                    sp1.z = sp.z;
                                    sp = sp1;
                                    PlanePosition pp = sp1.ConvertToZxdp(obsfileheader.ApproxPos);
                                    double ele = 0;
                                    if (pp.n * pp.n + pp.e * pp.e != 0)
                                    {
                                        ele = Math.Atan(pp.u / Math.Sqrt(pp.n * pp.n + pp.e * pp.e)) * 180 / Math.PI;
                                    }
                                    else
                                    {
                                        ele = 90;
                                    }
                                    double azi = Constant.GetAziRad(pp.n, pp.e) * 180 / Math.PI;
                                    sei.Ele = (ushort)(ele * 100);
                                    sei.Azi = (ushort)(azi * 100);
                                    if (eo.QZS.GpsObsevN[j].S1 > 0)
                                    {
                                        sei.SN1 = (byte)eo.QZS.GpsObsevN[j].S1;
                                    }
                                    else if (eo.QZS.GpsObsevN[j].S1A > 0)
                                    {
                                        sei.SN1 = (byte)eo.QZS.GpsObsevN[j].S1A;
                                    }
                                    else
                                    {
                                        sei.SN1 = (byte)eo.QZS.GpsObsevN[j].S1;
                                    }
                                    if (eo.QZS.GpsObsevN[j].S2 > 0)
                                    {
                                        sei.SN2 = (byte)eo.QZS.GpsObsevN[j].S2;
                                    }
                                    else if (eo.QZS.GpsObsevN[j].S2A > 0)
                                    {
                                        sei.SN2 = (byte)eo.QZS.GpsObsevN[j].S2A;
                                    }
                                    else
                                    {
                                        sei.SN2 = (byte)eo.QZS.GpsObsevN[j].S2;
                                    }
                                    if (eo.QZS.GpsObsevN[j].S5 > 0)
                                    {
                                        sei.SN5 = (byte)eo.QZS.GpsObsevN[j].S5;
                                    }
                                    else if (eo.QZS.GpsObsevN[j].S5A > 0)
                                    {
                                        sei.SN5 = (byte)eo.QZS.GpsObsevN[j].S5A;
                                    }
                                    else
                                    {
                                        sei.SN5 = (byte)eo.QZS.GpsObsevN[j].S5;
                                    }
                                }
                                else
                                {
                                    sei.Ele = 0;
                                    sei.Azi = 0;
                                }
                                // As for the other systems, the record is stored whether or not
                                // the lookup succeeded.
                                SatetrackList.AddPrnSateInfo(tprn, eo.EpochTime, sei);
                            }
                            ///记录卫星跟踪信息 End
                        }
                    }
                }
                catch (IndexOutOfRangeException)
                {
                }
                #endregion
            }
            #region 判断跳跃
            // Arcs are closed inside the loop only when a gap is seen, so every arc still open
            // after the last epoch is closed here, ending at its last sighting. Without this pass,
            // the final arc of every signal would never reach the track list. That includes the
            // only arc of any signal seen without gaps.
            for (i = 0; i < l1tt2.Length; i++)
            {
                int k = i;
                // Here k and i hold the same value. A nonzero start time in a slot means an arc is
                // still open for that band, and it is sent with the same band code used inside the
                // loop.
                if (l1tt2[k].Week != 0 || l1tt2[k].Second != 0)
                {
                    GPStime[] Obs0_ST = new GPStime[2];
                    Obs0_ST[0] = l1tt2[k].Clone();
                    Obs0_ST[1] = l1tt1[k].Clone();
                    satetracklist.AddPrnObsPeriod(1, k, Obs0_ST);
                }
                if (l2tt2[i].Week != 0 || l2tt2[i].Second != 0)
                {
                    GPStime[] Obs0_ST = new GPStime[2];
                    Obs0_ST[0] = l2tt2[k].Clone();
                    Obs0_ST[1] = l2tt1[k].Clone();
                    satetracklist.AddPrnObsPeriod(2, k, Obs0_ST);
                }
                if (l5tt2[i].Week != 0 || l5tt2[i].Second != 0)
                {
                    GPStime[] Obs0_ST = new GPStime[2];
                    Obs0_ST[0] = l5tt2[k].Clone();
                    Obs0_ST[1] = l5tt1[k].Clone();
                    satetracklist.AddPrnObsPeriod(5, k, Obs0_ST);
                }
                if (l7tt2[i].Week != 0 || l7tt2[i].Second != 0)
                {
                    GPStime[] Obs0_ST = new GPStime[2];
                    Obs0_ST[0] = l7tt2[k].Clone();
                    Obs0_ST[1] = l7tt1[k].Clone();
                    satetracklist.AddPrnObsPeriod(7, k, Obs0_ST);
                }
                if (l8tt2[i].Week != 0 || l8tt2[i].Second != 0)
                {
                    GPStime[] Obs0_ST = new GPStime[2];
                    Obs0_ST[0] = l8tt2[k].Clone();
                    Obs0_ST[1] = l8tt1[k].Clone();
                    satetracklist.AddPrnObsPeriod(8, k, Obs0_ST);
                }
                // The BeiDou extra bands close with the same codes, 13 and 53, reading their start
                // times from l9tt3 and l10tt3.
                if (l9tt3[i].Week != 0 || l9tt3[i].Second != 0)
                {
                    GPStime[] Obs0_ST = new GPStime[2];
                    Obs0_ST[0] = l9tt3[k].Clone();
                    Obs0_ST[1] = l9tt1[k].Clone();
                    satetracklist.AddPrnObsPeriod(13, k, Obs0_ST);
                }
                if (l10tt3[i].Week != 0 || l10tt3[i].Second != 0)
                {
                    GPStime[] Obs0_ST = new GPStime[2];
                    Obs0_ST[0] = l10tt3[k].Clone();
                    Obs0_ST[1] = l10tt1[k].Clone();
                    satetracklist.AddPrnObsPeriod(53, k, Obs0_ST);
                }
            }
            #endregion
        }
    }
}
