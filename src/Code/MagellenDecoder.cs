/*
 * Reassembles a byte stream of "$PASHR," binary messages into GPS ephemerides and per-epoch GPS
 * observations. DecodeStream appends incoming bytes to listBuffer, runs Decode over the whole
 * buffer and drops the prefix Decode reports as used, so a message split across reads can be
 * completed by a later call. SNV messages become ephemerides in GPSNavs, and MPC messages add one
 * satellite each to listobs. A PBN message closes the epoch, joining listobs with the week from
 * the last SNV into an entry of GNSSObservs. Public flags mark new data, and the Get methods hand
 * it out while clearing the matching list, flag or both.
 */
using GPSData;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Code
{
    public class MagellenDecoder
    {

        /// <summary>
        /// Completed epochs, one per PBN message that arrived with pending observations and a known
        /// week.
        /// </summary>
        List<EpochObserv> GNSSObservs = new List<EpochObserv>();
        List<NavData> GPSNavs = new List<NavData>();
        List<GLONav> GLONavs = new List<GLONav>();
        List<double[]> PosBLHlist = new List<double[]>();

        /// <summary>
        /// Replaced with a new object for every completed epoch, so epochs already in GNSSObservs
        /// are not changed later.
        /// </summary>
        EpochObserv GnssEpoch = new EpochObserv();


        /// <summary>
        /// Observations from MPC messages that wait for the next PBN message to close their epoch.
        /// </summary>
        List<GpsObsev> listobs = new List<GpsObsev>();
        int epochFinishStep = 2;

        /// <summary>
        /// Bytes received but not yet used by Decode; Decode always rescans it from index 0.
        /// </summary>
        public List<byte> listBuffer = new List<byte>();
        /// <summary>
        /// GPS week from the latest SNV message; it stays 0 until one arrives, and PBN epochs are
        /// dropped while it is 0.
        /// </summary>
        public int week;
        public bool _bIs_1004Finished = false;
        public bool _bIs_1012Finished = false;
        public bool _bIs_1019Finished = false;
        public bool _bIs_1020Finished = false;
        public bool _bIs_1005Finished = false;
        public bool _bIs_POSBLHFinished = false;


        /// <summary>
        /// Returns every stored epoch and empties the store, but leaves _bIs_1004Finished as it is.
        /// </summary>
        public EpochObserv[] GetGNSSEpochdatas()
        {
            EpochObserv[] read = GNSSObservs.ToArray();
            GNSSObservs.Clear();
            return read;
        }

        /// <summary>
        /// Returns a copy of the station positions, then clears the list and its flag.
        /// </summary>
        public List<double[]> GetStationBLH()
        {
            List<double[]> read = new List<double[]>(PosBLHlist);
            PosBLHlist.Clear();
            _bIs_POSBLHFinished = false;
            return read;

        }
        /// <summary>
        /// Takes the GPS part of each stored epoch without removing the epochs and lowers only
        /// _bIs_1004Finished, so a later call returns the same epochs again.
        /// </summary>
        public Observ[] GetGPSOdatas()
        {
            List<Observ> tempobs = new List<Observ>();
            for (int i = 0; i < GNSSObservs.Count; i++)
            {
                tempobs.Add(GNSSObservs[i].Gps);
            }
            Observ[] rets=tempobs.ToArray();
            tempobs.Clear();
            _bIs_1004Finished = false;
            return rets;
        }
        /// <summary>
        /// Works like GetGPSOdatas but takes the Glo part of each stored epoch and lowers
        /// _bIs_1012Finished.
        /// </summary>
        public GloOneObserv[] GetGLOOdatas()
        {
            List<GloOneObserv> tempobs = new List<GloOneObserv>();
            for (int i = 0; i < GNSSObservs.Count; i++)
            {
                tempobs.Add(GNSSObservs[i].Glo);
            }
            GloOneObserv[] rets = tempobs.ToArray();
            tempobs.Clear();
            _bIs_1012Finished = false;
            return rets;
        }
        public NavData[] GetGPSNdatas()
        {
            NavData[] read = GPSNavs.ToArray();
            GPSNavs.Clear();
            _bIs_1019Finished = false;
            return read;
        }

        public GLONav[] GetGLONdatas()
        {
            GLONav[] read = GLONavs.ToArray();
            GLONavs.Clear();
            _bIs_1020Finished = false;
            return read;
        }

        /// <summary>
        /// Appends length bytes starting at start, decodes, and trims the buffer; the caller must
        /// make sure start + length stays within ReadByts.
        /// </summary>
        public void DecodeStream(byte[] ReadByts, int start, int length)
        {


            for (int i = 0; i < length; i++)
            {
                listBuffer.Add((ReadByts[start + i]));
            }

            byte[] b = listBuffer.ToArray();
            int re = Decode(b);

            // Decode's return value is the number of leading bytes it is finished with, so exactly
            // that many are dropped from the front.
            for (int i = 0; i < re; i++)
            {
                listBuffer.RemoveAt(0);
            }

            // Caps the backlog: once more than 6000 bytes are kept, the oldest 3000 are dropped,
            // which can cut a partial message in half.
            if (listBuffer.Count > 6000)
            {
                listBuffer.RemoveRange(0, 3000);
            }
        }

        /// <summary>
        /// Same steps as the other overload, but takes the whole array.
        /// </summary>
        public void DecodeStream(byte[] read)
        {
            for (int i = 0; i < read.Length; i++)
            {
                listBuffer.Add((read[i]));
            }

            byte[] b = listBuffer.ToArray();
            int re = Decode(b);

            for (int i = 0; i < re; i++)
            {
                listBuffer.RemoveAt(0);
            }

            if (listBuffer.Count > 6000)
            {
                listBuffer.RemoveRange(0, 3000);
            }
        }

        /// <summary>
        /// Satellite counter from the previous MPC message; it is kept between calls so that a rise
        /// in the counter can be seen.
        /// </summary>
        private int PreNum =0;
        /// <summary>
        /// Scans for "$PASHR," headers and decodes SNV, MPC and PBN payloads, returning how many
        /// leading bytes can be dropped; it returns 0 when no complete message was found.
        /// </summary>
        public int Decode(byte[] Buffer)
        {


            int returnbyte = 0;
            // Stopping 28 bytes before the end keeps the header and type checks, which read up to
            // ten bytes past i, inside the array.
            for (int i = 0; i < Buffer.Length - 28; i++)
            {

                if (Buffer[i] == '$' &&
                    Buffer[i + 1] == 'P' &&
                    Buffer[i + 2] == 'A' &&
                    Buffer[i + 3] == 'S' &&
                    Buffer[i + 4] == 'H' &&
                    Buffer[i + 5] == 'R' && Buffer[i + 6] == ',')
                {
                    // i now points at the comma after PASHR; each length check below is counted
                    // from it.
                    i = i + 6;
                    if (Buffer[i + 1] == 'S' && Buffer[i + 2] == 'N' && Buffer[i + 3] == 'V' &&
                        Buffer[i + 4] == ',' && (Buffer.Length - i >= 135))
                    {
                        // i now points at the first payload byte; a field at offset 2*k starts k
                        // 16-bit words into the payload.
                        i = i + 5;
                        // Fields are big-endian: InverBye reverses the bytes so that BitConverter
                        // reads them correctly on a little-endian machine.
                        short gpsweek = BitConverter.ToInt16(InverBye(Buffer, i + 2 * 0, 2), 0);
                        week = gpsweek;
                        long TOC = BitConverter.ToInt32(InverBye(Buffer, i + 2 * 1, 4), 0);
                        float TGD = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 3, 4), 0);
                        int TOE = BitConverter.ToInt32(InverBye(Buffer, i + 2 * 5, 4), 0);
                        long cs = BitConverter.ToInt32(InverBye(Buffer, i + 2 * 7, 4), 0);
                        float clock_0 = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 9, 4), 0);
                        float clock_1 = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 11, 4), 0);
                        float clock_2 = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 13, 4), 0);
                        // Angle terms are multiplied by pi, converting semicircles to radians; for
                        // example, 0.5 becomes about 1.5708.
                        double deltan = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 17, 4), 0) * Math.PI;

                        double M0 = BitConverter.ToDouble(InverBye(Buffer, i + 2 * 19, 8), 0) * Math.PI; ;

                        double E = BitConverter.ToDouble(InverBye(Buffer, i + 2 * 23, 8), 0);


                        double sA = BitConverter.ToDouble(InverBye(Buffer, i + 2 * 27, 8), 0);


                        long toe = BitConverter.ToInt32(InverBye(Buffer, i + 2 * 31, 4), 0);


                        double Cic = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 33, 4), 0);
                        float Crs = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 39, 4), 0);
                        float Cis = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 37, 4), 0);
                        float Cuc = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 41, 4), 0);
                        float Crc = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 35, 4), 0);
                        float Cus = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 43, 4), 0);
                        double Omega = BitConverter.ToDouble(InverBye(Buffer, i + 2 * 45, 8), 0) * 3.1415926535897931;
                        double OmegaW = BitConverter.ToDouble(InverBye(Buffer, i + 2 * 49, 8), 0) * 3.1415926535897931;
                        double OmegaV = BitConverter.ToDouble(InverBye(Buffer, i + 2 * 53, 8), 0) * 3.1415926535897931;

                        double OmegaA = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 57, 4), 0) * 3.1415926535897931;
                        double OmegaS = BitConverter.ToSingle(InverBye(Buffer, i + 2 * 59, 4), 0) * 3.1415926535897931;
                        short Ura = BitConverter.ToInt16(InverBye(Buffer, i + 2 * 61, 2), 0);
                        short health = BitConverter.ToInt16(InverBye(Buffer, i + 2 * 62, 2), 0);
                        short IOD = BitConverter.ToInt16(InverBye(Buffer, i + 2 * 63, 2), 0);
                        // The PRN byte at payload offset 128 is zero-based, so a stored 0 gives
                        // PRN 1.
                        int PRN = Buffer[128 + i] + 1;


                        i = i + 128;
                        GpsSat new_sat = new GpsSat();
                        new_sat.Prn = (short)PRN;

                        new_sat.Clockd = clock_2;
                        new_sat.Clockv = clock_1;
                        new_sat.Clocka = clock_0;
                        new_sat.Crs = Crs;
                        new_sat.deltan = deltan;
                        new_sat.M0 = M0;
                        new_sat.Cuc = Cuc;



                        new_sat.E = E;
                        new_sat.Cus = Cus;
                        new_sat.sA = sA;
                        new_sat.TOE = toe;
                        new_sat.Cic = Cic;
                        new_sat.Omega = Omega;
                        new_sat.Cis = Cis;
                        new_sat.I0 = OmegaV;
                        new_sat.Crc = Crc;
                        new_sat.W = OmegaW;
                        new_sat.Omegadot = OmegaA;


                        new_sat.Idot = OmegaS;
                        new_sat.GpsWeek = gpsweek;
                        new_sat.Crc = Crc;
                        new_sat.TGD = TGD;
                        // The clock reference time is built from the week and the value cs read at
                        // word offset 7.
                        GPStime temptoc = new GPStime(gpsweek, cs);
                        new_sat.TOC = temptoc.datetime;
                        bool isfind = false;
                        // The same PRN with the same toe is stored only once, so repeated
                        // broadcasts of one ephemeris add no duplicates.
                        for (int j = 0; j < GPSNavs.Count; j++)
                        {
                            if ((int)GPSNavs[j].ulPRN == new_sat.Prn && GPSNavs[j].lToe == new_sat.TOE)
                            {
                                isfind = true;
                                break;
                            }
                        }

                        if (!isfind && (new_sat.Prn <= 32) )
                        {
                            GPSNavs.Add(new_sat.GetNavData());
                            this._bIs_1019Finished = true;
                        }
                        // The step back cancels the loop's i++ so scanning resumes right after the
                        // payload. With a header at index 0, i ends at 138 and 132 bytes are
                        // marked as used.
                        i--;
                        returnbyte = Math.Max(0, i - 6);

                    }

                    else if (Buffer[i + 1] == 'M' &&
                      Buffer[i + 2] == 'P' &&
                      Buffer[i + 3] == 'C' &&
                      Buffer[i + 4] == ',' && (Buffer.Length - i >= 108))
                    {
                        // Skips the "MPC," tag and two more bytes, leaving i on the
                        // satellite-count byte.
                        i = i + 5;
                        i = i + 2;

                        int NumSV = (Buffer[i]);

                        // A count larger than the previous one discards the observations gathered
                        // so far.
                        if (NumSV > PreNum)
                        {
                            listobs.Clear();

                        }
                        PreNum = NumSV;
                        // Counts above 50 are mapped with 255 - n, so 254 becomes 1; a message is
                        // decoded only if the result is at most 50.
                        if (NumSV > 50)
                        {
                            NumSV = 255 - NumSV;
                        }
                        if (NumSV <= 50)
                        {
                            int prn = (Buffer[i + 1]);

                            GpsObsev new_Obs = new GpsObsev();
                            new_Obs.Prn = (short)prn;
                            // Each signal block is 29 bytes: SNR at +8, carrier phase at +10, code
                            // time at +18 and Doppler in units of 1/10000 at +26.
                            int SNR1 = Buffer[i + 8];
                            double L1 = BitConverter.ToDouble(InverBye(Buffer, i + 10, 8), 0);
                            double C1 = BitConverter.ToDouble(InverBye(Buffer, i + 10 + 8, 8), 0);
                            double D1 = BitConverter.ToInt32(InverBye(Buffer, i + 10 + 8 + 8, 4), 0) / 10000.0;
                            int CPV = BitConverter.ToInt32(InverBye(Buffer, i + 10 + 8 + 4, 4), 0);
                            new_Obs.L1 = L1;
                            // The code value is in seconds; multiplying by the speed of light
                            // gives meters, for example 0.07 s gives about 20985472 m.
                            new_Obs.C1 = C1 * 2.99792458e8;
                            new_Obs.D1 = D1;
                            new_Obs.S1 = SNR1;
                            // The two steps of 29 skip one whole block, so the second signal read
                            // is the third block.
                            i = i + 29;

                            i = i + 29;
                            int SNR2 = Buffer[i + 8];
                            double L2 = BitConverter.ToDouble(InverBye(Buffer, i + 10, 8), 0);
                            double P2 = BitConverter.ToDouble(InverBye(Buffer, i + 10 + 8, 8), 0);
                            double D2 = BitConverter.ToInt32(InverBye(Buffer, i + 10 + 8 + 8, 4), 0) / 10000.0;
                            int CPV2 = BitConverter.ToInt32(InverBye(Buffer, i + 10 + 8 + 4, 4), 0);
                            new_Obs.L2 = L2;
                            new_Obs.P2 = P2 * 2.99792458e8;
                            new_Obs.D2 = D2;
                            new_Obs.S2 = SNR2;
                            // The second frequency is zeroed when C1 is zero, since the check
                            // below needs it, or when L2 or P2 is infinite.
                            if (Math.Abs(new_Obs.C1) < 0.0000000001 || double.IsInfinity(new_Obs.L2) || double.IsInfinity(new_Obs.P2))
                            {
                                new_Obs.P2 = 0;
                                new_Obs.L2 = 0;
                                new_Obs.D2 = 0;
                                new_Obs.S2 = 0;
                            }
                            // A P2 more than 10 km from C1 is taken as invalid, and the whole
                            // second-frequency set is zeroed.
                            if (Math.Abs(new_Obs.P2 - new_Obs.C1) > 1000 * 10)
                            {
                                new_Obs.P2 = 0;
                                new_Obs.L2 = 0;
                                new_Obs.D2 = 0;
                                new_Obs.S2 = 0;
                            }
                            i = i + 29;
                            // Only PRNs 1 to 32 are kept, the same limit used for ephemerides.
                            if (prn <= 32)
                            {
                                listobs.Add(new_Obs);
                           }
                        }

                        i--;
                        // With a header at index 0, i ends at 99 and 93 bytes are marked as used.
                        returnbyte = Math.Max(0, i - 6);
                    }
                    else if (Buffer[i + 1] == 'P' &&
                             Buffer[i + 2] == 'B' &&
                             Buffer[i + 3] == 'N' &&
                             Buffer[i + 4] == ',' && (Buffer.Length - i >= 60))
                    {
                        i = i + 5;
                        // The first payload field is time of week in milliseconds, so 345600000
                        // becomes 345600 s.
                        double time = BitConverter.ToInt32(InverBye(Buffer, i + 0, 4), 0)/1000.0;

                        // Moves past seven 8-byte fields; the only value used from this message is
                        // the time.
                        i = i + 8 * 7;
                        // An epoch is built only when observations are pending and an SNV message
                        // has already set the week.
                        if (listobs.Count > 0 && week > 0)
                        {
                            Observ newOb = new Observ();
                            GPStime newGPSTime = new GPStime(week, time);
                            newOb.Gpstime = newGPSTime;
                            newOb.Gpstime.datetime = newGPSTime.datetime;
                            newOb.GpsObsevN = listobs.ToArray();
                            newOb.obsnum = newOb.GpsObsevN.Length;
                            
                            // Clearing listobs makes the next MPC messages start a new epoch.
                            listobs.Clear();
                            this.GnssEpoch = new EpochObserv();
                            GnssEpoch.Gps = newOb;
                            GnssEpoch.EpochTime = GnssEpoch.Gps.Gpstime.Clone();
                            this.GNSSObservs.Add(GnssEpoch);
                                this._bIs_1004Finished = true;
                        }
                       
                        i--;
                        // With a header at index 0, i ends at 66 and 60 bytes are marked as used.
                        returnbyte = Math.Max(0, i - 6);


                    }

                    else if (Buffer[i + 1] == 'S' && Buffer[i + 2] == 'N' && Buffer[i + 3] == 'G'
                     && Buffer[i + 4] == ',' )
                    {

                        int leng=Buffer.Length - i;
                    }
                }
            }
            return (returnbyte);
        }

        /// <summary>
        /// Returns a new array of leng bytes copied from source[start] onward in reverse order; for
        /// example, 0x01 0x02 becomes 0x02 0x01, which ToInt16 reads as 258 on a little-endian
        /// machine.
        /// </summary>
        byte[] InverBye(byte[] source, int start, int leng)
        {
            byte[] a = new byte[leng];
            for (int i = 0; i < leng; i++)
            {
                a[i] = source[start + leng - i - 1];

            }
            return a;
        }

    }
}
