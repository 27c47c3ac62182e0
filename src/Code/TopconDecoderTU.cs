/*
 * Decodes a raw byte stream into GNSS records through the RTKProcess calls that take no stream
 * index. The parameterless constructor calls RTKProcess.InIRaw before any decoding; the int
 * constructor only stores the index. Each byte goes to DecodeTPS, and when it completes a record,
 * decode reads the fields through further RTKProcess calls. It then appends an observation epoch,
 * a GPS or GLONASS ephemeris, or a set of ionospheric coefficients to a list and sets the matching
 * flag. Callers feed data with ParseByteArray and drain each list with its getter, which resets
 * the flag. A second class only holds paging and frame fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PostProcess;
using GPSData;

namespace Code
{
    public class TopconDecoder
    {
        private int _datalength = 0;
        private int stindex;
        /// <summary>
        /// Set when decode stores an epoch and reset by GetGNSSEpochdatas; the 1019, 1020 and ION
        /// flags work the same way with GPSNavs, GLONavs and IONs.
        /// </summary>
        public bool _bIs_1004Finished;  //是否完成1004数据的解析
        public bool _bIs_1019Finished;
        public bool _bIs_1020Finished;
        public bool _bIs_1021Finished;
        public bool _bIs_POSBLHFinished;
        public bool _bIs_ION_Finished;
        public byte[] _data = new byte[1];
        List<NFileHeader> IONs = new List<NFileHeader>();
        List<EpochObserv> GNSSObservs = new List<EpochObserv>();
        List<Observ> Observs = new List<Observ>();
        List<GloOneObserv> GloObservs = new List<GloOneObserv>();
        List<NavData> GPSNavs = new List<NavData>();
        List<GLONav> GLONavs = new List<GLONav>();
        List<CMPNav> BeidouNavs = new List<CMPNav>();
        /// <summary>
        /// A new object is created for each stored epoch, so later decoding never alters an epoch
        /// already handed to GNSSObservs.
        /// </summary>
        EpochObserv GnssEpoch = new EpochObserv();
       

        //瑞士版查询
        public TopconDecoder()
        {
            // InIRaw runs only in this constructor; an instance built with an index does not call
            // it.
            RTKProcess.InIRaw();
        }
        public TopconDecoder(int ind)
        {
            stindex = ind;
        }


        //瑞士
        public EpochObserv[] GetGNSSEpochdatas()
        {
            // Copies then clears, so a second call with no new data returns an empty array; the
            // flag is reset in either case.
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
        /// Drains GPS ephemerides the same way and clears their flag.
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
            // Keeps only the first length bytes; a length beyond the source array makes Array.Copy
            // throw, and length 0 leaves decode nothing to do.
            byte[] ReadBytsN = new byte[length];
            Array.Copy(ReadByts, ReadBytsN, length);

            this._data = ReadBytsN;
            decode();
        }
        public void decode()
        {
            // Each byte is handed over singly, and several records completed within one buffer are
            // appended in stream order.
            for (int i = 0; i < _data.Length; i++)
            {
                int value = _data[i];

                // The value returned selects the work below: 1 reads an observation epoch, 2 an
                // ephemeris, 9 ionospheric coefficients, and any other value skips to the next
                // byte.
                int ref_value = RTKProcess.DecodeTPS(ref value);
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
                    // Read once per epoch, before its observations, and used as the epoch's GPS
                    // time.
                    RTKProcess.GetTpsEpochTime(ref insFirstTime, ref decFirstTime);  //得到该历元的历元化之后重新计算时间系统
                    #endregion

                    // The counter is passed by ref, and after every non -1 result it is
                    // incremented before the next call; for example, results 0, 1, -1 give two
                    // observations, then the loop stops.
                    while (pumGpsObs != -1)
                    {
                        RTKProcess.GetTPSOneOBS(ref pumGpsObs, ref ddsSysNPrn, ref decC1ObsN, ref decL1ObsN, ref decP2ObsN, ref decL2ObsN, ref decS1ObsN, ref decS2ObsN);

                        if (pumGpsObs == -1)
                        {
                            break;
                        }
                        pumGpsObs++;
                        int sys = 0;
                        int sys_ref = 0;
                        // Result 1 builds a GPS observation and 4 a GLONASS one, with sys as Prn;
                        // any other result discards the values and the loop continues.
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

                    // Epochs with no kept observation are not stored: 0 GPS plus 3 GLONASS is
                    // stored, while 0 plus 0 is skipped without touching the flag.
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
                    // Here the satellite number comes from GetEphSat once the ephemeris is
                    // signalled, and satsys_f then gives the system and prnn.
                    int prn = RTKProcess.GetEphSat();
                    int prnn = 0;
                    int ssys = 0;
                    ssys = RTKProcess.satsys_f(prn, ref prnn);
                    {
                        if (ssys == 1)
                        {
                            NavData gpsnav = new NavData();
                            int week_num = 0;
                            int ref_week = 0;
                            double dFit_Interval = 0;
                            // Orbit and clock fields land directly in gpsnav by ref; week,
                            // reference week and fit interval arrive in locals for conversion
                            // after the call.
                            RTKProcess.GetOneGPSEph(ref prn, ref week_num, ref gpsnav.lToc, ref gpsnav.dAf0, ref gpsnav.dAf1, ref gpsnav.dAf2, ref gpsnav.dSqr_A, ref gpsnav.dE, ref gpsnav.dI, ref gpsnav.dOmega, ref gpsnav.dW, ref gpsnav.dM0, ref gpsnav.dDlta_N, ref gpsnav.dOmegaDot, 
                                ref gpsnav.dIdot, 
                                ref gpsnav.dCrc, ref gpsnav.dCrs, ref gpsnav.dCuc, ref gpsnav.dCus, ref gpsnav.dCic, ref gpsnav.dCis, ref gpsnav.iIODE, 
                                ref gpsnav.dIODC,
                                ref gpsnav.lToe, ref ref_week, ref gpsnav.tom, ref gpsnav.iL2, ref gpsnav.iSatHealth, ref gpsnav.dSatPrec, ref gpsnav.iL2p, ref gpsnav.dTGD, ref dFit_Interval);
                            gpsnav.ulPRN = (UInt64)prnn;
                            gpsnav.lWeek = week_num;
                            // Truncating cast: a fit interval of 6.5 is stored as 6.
                            gpsnav.Fit_Interval = (long)dFit_Interval;
                            gpsnav.ulRefWeek = (ulong)ref_week;
                            // The reference time is formed from the returned week and lToe.
                            gpsnav.referenceTime = new GPStime(week_num, gpsnav.lToe);
                            GPSNavs.Add(gpsnav);
                            _bIs_1019Finished = true;

                        }
                        else if (ssys == 4)
                        {
                            int tow_num = 0;
                            double tow_time = 0;
                            double data_time = 0;
                            GLONav gloevNav = new GLONav();
                            RTKProcess.GetOneGLONavData(ref prn, ref tow_num, ref tow_time, ref data_time, ref gloevNav.TauN, ref gloevNav.GammaN, ref gloevNav.x, ref gloevNav.y, ref gloevNav.z, ref gloevNav.u, ref gloevNav.v, ref gloevNav.w, ref gloevNav.xls, ref gloevNav.yls, ref gloevNav.zls, ref gloevNav.status, ref gloevNav.channel, ref gloevNav.rundays, ref gloevNav.leapseconds);
                            GPStime time = new GPStime(tow_num, tow_time);

                            gloevNav.prn = prnn;

                            // Counts above 8 are kept; a count of 8 or less is passed by ref to
                            // GetLeapSecond with the message time, and only then is Tk computed
                            // from the count.
                            if (gloevNav.leapseconds > 8)
                            {
                                gloevNav.Tk = Constant.GetTKFromGT(time, gloevNav.leapseconds);
                            }
                            else
                            {
                                Constant.GetLeapSecond(time, ref gloevNav.leapseconds);
                                gloevNav.Tk = Constant.GetTKFromGT(time, gloevNav.leapseconds);
                            }

                            // Leap seconds are converted to ticks at 1e7 per second and
                            // subtracted; a count of 18 moves the time back 18 seconds.
                            DateTime dom = time.datetime + new TimeSpan((long)(-gloevNav.leapseconds * 1e7));
                            gloevNav.referenceTime = new GPStime(dom);
                            GLONavs.Add(gloevNav);
                            _bIs_1020Finished = true;
                        }
                    }

                }
                else if (ref_value == 9)
                {
                    NFileHeader ion = new NFileHeader();
                    RTKProcess.GetIonInfo(ref ion.A0, ref ion.A1, ref ion.A2, ref ion.A3, ref ion.B0, ref ion.B1, ref ion.B2, ref ion.B3);
                    // The set is stored only when both A0 and B0 are nonzero; otherwise nothing
                    // changes.
                    if (ion.A0 != 0 && ion.B0 != 0)
                    {
                        IONs.Add(ion);
                        _bIs_ION_Finished = true;
                    }
                }

            }
        }


    }
    /// <summary>
    /// Only public fields with no methods: page and frame counts and lengths, a reply code, a
    /// checksum, an untyped head list and a fixed int queue, all set and read by other code.
    /// </summary>
    public class TrimbleFormat
    {
        public int totalPage;
        public int currentPage;
        public int reply;
        public int countOfPage;
        public int countOfFrame;
        public int lengthOfPage;
        public int lengthOfFrame;
        public int pageCount;
        public int checksum;
        public System.Collections.ArrayList headArray = new System.Collections.ArrayList();
        /// <summary>
        /// Starts with 8 zero entries, so any index used on it must stay within 0 to 7.
        /// </summary>
        public int[] queueArray = new int[8];

    }
}
