/*
 * Turns a raw byte stream into GNSS records by handing each byte to RTKProcess together with the
 * stream index stindex given at construction. When a byte completes a record, decode reads that
 * record's fields through further index-taking RTKProcess calls. It appends the result to a list
 * and sets the matching flag: an epoch of GPS and GLONASS observations, a GPS or GLONASS
 * ephemeris, or a set of ionospheric coefficients. Callers feed data through ParseByteArray, check
 * the flags, and drain each list with its getter, which also clears the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PostProcess;
using GPSData;

namespace Code
{
    //瑞士版,可分区解算
    public class TopconDecoderM
    {
        private int _datalength = 0;
        /// <summary>
        /// Passed as the first argument to every RTKProcess call that reads a record; the
        /// parameterless constructor leaves it at 0.
        /// </summary>
        private int stindex;
        /// <summary>
        /// Set when decode stores an observation epoch and cleared by GetGNSSEpochdatas; the 1019,
        /// 1020 and ION flags pair the same way with GPSNavs, GLONavs and IONs and their getters.
        /// </summary>
        public bool _bIs_1004Finished;  //是否完成1004数据的解析
        public bool _bIs_1019Finished;
        public bool _bIs_1020Finished;
        public bool _bIs_1021Finished;
        public bool _bIs_POSBLHFinished;
        public bool _bIs_ION_Finished;
        /// <summary>
        /// Replaced by ParseByteArray with a copy of the caller's data; decode walks whatever array
        /// is here.
        /// </summary>
        public byte[] _data = new byte[1];
        List<NFileHeader> IONs = new List<NFileHeader>();
        List<EpochObserv> GNSSObservs = new List<EpochObserv>();
        List<NavData> GPSNavs = new List<NavData>();
        List<GLONav> GLONavs = new List<GLONav>();
        List<CMPNav> BeidouNavs = new List<CMPNav>();
        /// <summary>
        /// Reassigned to a fresh object for every stored epoch, so epochs already in GNSSObservs
        /// are not changed by later decoding.
        /// </summary>
        EpochObserv GnssEpoch = new EpochObserv();


        //瑞士版，可分段解算
        public TopconDecoderM()
        {

        }
        public TopconDecoderM(int ind)
        {
            stindex = ind;
        }

        #region new tps for topcon tu
        //瑞士
        public EpochObserv[] GetGNSSEpochdatas()
        {
            // Snapshot first, then clear, so each stored epoch is handed out once; with nothing
            // stored it returns an empty array and still resets the flag.
            EpochObserv[] arrayGNSS = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            _bIs_1004Finished = false;
            return arrayGNSS;
        }

        public NFileHeader[] GetIONdatas()
        {
            NFileHeader[] arrayION = IONs.ToArray();
            IONs.Clear();
            _bIs_ION_Finished = false;
            return arrayION;
        }

        /// <summary>
        /// Same drain-and-reset pattern, for GPS ephemerides collected by the ephemeris branch of
        /// decode.
        /// </summary>
        public NavData[] GetGPSNdatas()
        {
            NavData[] arrayGPS = GPSNavs.ToArray();
            GPSNavs.Clear();
            this._bIs_1019Finished = false;
            return arrayGPS;
        }


        public GLONav[] GetGLONdatas()
        {
            GLONav[] arrayGLO = GLONavs.ToArray();
            GLONavs.Clear();
            this._bIs_1020Finished = false;
            return arrayGLO;
        }

        public CMPNav[] GetCMPNdatas()
        {

            CMPNav[] arrayBd = BeidouNavs.ToArray();
            BeidouNavs.Clear();
            this._bIs_1021Finished = false;
            return arrayBd;
        }

        public void ParseByteArray(byte[] ReadByts, int length)  //for tps
        {
            // Only the first length bytes are kept, so the caller's buffer may be larger than its
            // data and may be reused after this returns; a length larger than ReadByts makes
            // Array.Copy throw.
            byte[] ReadBytsN = new byte[length];
            Array.Copy(ReadByts, ReadBytsN, length);

            this._data = ReadBytsN;
            // Decoding runs before this returns, so the lists and flags already reflect this
            // buffer.
            decode();
        }
        public void decode()
        {
            // Bytes go in one at a time; one buffer can complete several records, and each is
            // appended in the order its completing byte arrives.
            for (int i = 0; i < _data.Length; i++)
            {
                int value = _data[i];

                int prn = 0;
                int ref_value = 0;
                // prn is filled by this call and read only in the ephemeris branch; the result
                // picks the branch: 1 reads an observation epoch, 2 an ephemeris, 9 ionospheric
                // coefficients, and any other value does nothing for this byte.
                ref_value = RTKProcess.DecodeTPSM(ref value,stindex,ref prn);
                if (ref_value == 1)
                {
                    List<GpsObsev> gpsobs = new List<GpsObsev>();
                    List<GlonassObsev> gloobs = new List<GlonassObsev>();
                    int pumGpsObs = 0;
                    int insFirstTime = 0;
                    short ddsSysNPrn = 0;
                    double decFirstTime = 0;
                    double decC1ObsN = 0;
                    double decL1ObsN = 0;
                    double decP2ObsN = 0;
                    double decL2ObsN = 0;
                    double decS1ObsN = 0;

                    double decS2ObsN = 0;
                    #region
                    // The epoch time is read before the observations and later becomes the GPS
                    // time of the epoch.
                    RTKProcess.GetTpsEpochTimeM(stindex, ref insFirstTime, ref decFirstTime);  //得到该历元的历元化之后重新计算时间系统
                    #endregion

                    // pumGpsObs starts at 0 and goes in and out of each call by ref; after a non
                    // -1 result it is incremented, so the next call receives the following value.
                    // For example, results 0, 1, 2, -1 yield three observations.
                    while (pumGpsObs != -1)
                    {
                        RTKProcess.GetTPSOneOBSM(stindex, ref pumGpsObs, ref ddsSysNPrn, ref decC1ObsN, ref decL1ObsN, ref decP2ObsN, ref decL2ObsN, ref decS1ObsN, ref decS2ObsN);

                        if (pumGpsObs == -1)
                        {
                            break;
                        }
                        pumGpsObs++;
                        int sys = 0;
                        int sys_ref = 0;
                        // sys receives the number stored as Prn; result 1 files the values as GPS,
                        // 4 as GLONASS, and any other result drops this observation while the loop
                        // goes on.
                        sys_ref = RTKProcess.satsys_f(ddsSysNPrn, ref sys);  //确定卫星的系统
                        if (sys_ref == 1)
                        {
                            GpsObsev gobsev = new GpsObsev();
                            gobsev.Prn = (short)sys;
                            gobsev.C1 = decC1ObsN;
                            gobsev.L1 = decL1ObsN;
                            gobsev.P2 = decP2ObsN;
                            gobsev.L2 = decL2ObsN;
                            gobsev.S1 = decS1ObsN;
                            gobsev.S2 = decS2ObsN;
                            gpsobs.Add(gobsev);
                        }
                        else if (sys_ref == 4)
                        {
                            GlonassObsev glonassObsev = new GlonassObsev();
                            glonassObsev.Prn = (short)sys;
                            glonassObsev.C1 = decC1ObsN;
                            glonassObsev.L1 = decL1ObsN;
                            glonassObsev.P2 = decP2ObsN;
                            glonassObsev.L2 = decL2ObsN;
                            glonassObsev.S1 = decS1ObsN;
                            glonassObsev.S2 = decS2ObsN;

                            gloobs.Add(glonassObsev);
                        }
                    }
                    Observ obs = new Observ();
                    obs.GpsObsevN = gpsobs.ToArray();
                    obs.obsnum = gpsobs.Count;
                    obs.Gpstime = new GPStime(insFirstTime, decFirstTime);

                    GloOneObserv gobs = new GloOneObserv();
                    gobs.GlonassObsevN = gloobs.ToArray();
                    gobs.obsnum = gloobs.Count;

                    // An epoch is kept only when at least one observation survived: 5 GPS and 0
                    // GLONASS is stored, but 0 and 0 is dropped and the flag keeps its previous
                    // value.
                    if (obs.obsnum + gobs.obsnum > 0)
                    {
                        GnssEpoch = new EpochObserv();
                        GnssEpoch.Gps = obs;
                        GnssEpoch.Glo = gobs;
                        GnssEpoch.EpochTime = obs.Gpstime.Clone();
                        GNSSObservs.Add(GnssEpoch);
                        _bIs_1004Finished = true;
                    }

                }
                else if (ref_value == 2)
                {
                    int prnn = 0;
                    int ssys = 0;
                    // prnn receives the satellite number stored in the ephemeris; ssys 1 reads a
                    // GPS ephemeris, 4 a GLONASS one, and any other system stores nothing.
                    ssys = RTKProcess.satsys_f(prn, ref prnn);
                    {
                        if (ssys == 1)
                        {
                            NavData gpsnav = new NavData();

                            #region
                            int week_num = 0;
                            int ref_week = 0;
                            double dFit_Interval = 0;
                            // Most fields are written straight into gpsnav by ref; week, reference
                            // week and fit interval come back in locals and are converted below.
                            RTKProcess.GetOneGPSEphM(stindex, ref prn, ref week_num, ref gpsnav.lToc, ref gpsnav.dAf0, ref gpsnav.dAf1, ref gpsnav.dAf2, ref gpsnav.dSqr_A, ref gpsnav.dE, ref gpsnav.dI, ref gpsnav.dOmega, ref gpsnav.dW, ref gpsnav.dM0, ref gpsnav.dDlta_N, ref gpsnav.dOmegaDot,
                                ref gpsnav.dIdot,
                                ref gpsnav.dCrc, ref gpsnav.dCrs, ref gpsnav.dCuc, ref gpsnav.dCus, ref gpsnav.dCic, ref gpsnav.dCis, ref gpsnav.iIODE,
                                ref gpsnav.dIODC,
                                ref gpsnav.lToe, ref ref_week, ref gpsnav.tom, ref gpsnav.iL2, ref gpsnav.iSatHealth, ref gpsnav.dSatPrec, ref gpsnav.iL2p, ref gpsnav.dTGD, ref dFit_Interval);
                            gpsnav.ulPRN = (UInt64)prnn;
                            gpsnav.lWeek = week_num;
                            // The cast drops any fraction, so 4.9 becomes 4.
                            gpsnav.Fit_Interval = (long)dFit_Interval;
                            gpsnav.ulRefWeek = (ulong)ref_week;
                            // The reference time pairs the returned week with lToe.
                            gpsnav.referenceTime = new GPStime(week_num, gpsnav.lToe);
                            #endregion
                            GPSNavs.Add(gpsnav);
                            _bIs_1019Finished = true;
                        }
                        else if (ssys == 4)
                        {
                            GLONav gloRinexNav = new GLONav();

                            #region
                            int tow_num = 0;
                            double tow_time = 0;
                            double data_time = 0;
                            RTKProcess.GetOneGLONavDataM(stindex, ref prn, ref tow_num, ref tow_time, ref data_time, ref gloRinexNav.TauN, ref gloRinexNav.GammaN, ref gloRinexNav.x, ref gloRinexNav.y, ref gloRinexNav.z, ref gloRinexNav.u, ref gloRinexNav.v, ref gloRinexNav.w, ref gloRinexNav.xls, ref gloRinexNav.yls, ref gloRinexNav.zls, ref gloRinexNav.status, ref gloRinexNav.channel, ref gloRinexNav.rundays, ref gloRinexNav.leapseconds);
                            GPStime time = new GPStime(tow_num, tow_time);

                            gloRinexNav.prn = prnn;

                            // A decoded leap-second count above 8 is used as it is; otherwise it
                            // is passed by ref to GetLeapSecond with the message time before Tk is
                            // computed, so both paths compute Tk after the count is settled.
                            if (gloRinexNav.leapseconds > 8)
                            {
                                gloRinexNav.Tk = Constant.GetTKFromGT(time, gloRinexNav.leapseconds);
                            }
                            else
                            {
                                Constant.GetLeapSecond(time, ref gloRinexNav.leapseconds);
                                gloRinexNav.Tk = Constant.GetTKFromGT(time, gloRinexNav.leapseconds);
                            }

                            // Leap seconds are turned into ticks at 1e7 per second and subtracted;
                            // with 18 the result is time.datetime minus 18 seconds.
                            DateTime dom = time.datetime + new TimeSpan((long)(-gloRinexNav.leapseconds * 1e7));

                            gloRinexNav.referenceTime = new GPStime(dom);
                            #endregion
                            GLONavs.Add(gloRinexNav);
                            _bIs_1020Finished = true;
                        }
                    }

                }
                else if (ref_value == 9)
                {
                    NFileHeader ion = new NFileHeader();
                    RTKProcess.GetIonInfoM(stindex, ref ion.A0, ref ion.A1, ref ion.A2, ref ion.A3, ref ion.B0, ref ion.B1, ref ion.B2, ref ion.B3);
                    // A coefficient set whose A0 or B0 is zero is dropped, and the flag is left as
                    // it was.
                    if (ion.A0 != 0 && ion.B0 != 0)
                    {
                        IONs.Add(ion);
                        _bIs_ION_Finished = true;
                    }
                }
            }
        }
        #endregion


    }
}
