// Stand-in: decoders of receiver binary formats that are not in the source tree and that no
// served package decodes (BRIBERIA, BeiDou, EvreNor, ComNav, Septentrio raw streams). Each takes
// the bytes it is fed and decodes nothing: no flag is ever set and every getter returns no
// records, so ObsFile reports such a file as holding no epochs.
using System;
using System.Collections.Generic;
using GPSData;

namespace Code
{
    /// <summary>Stand-in decoder base: accepts bytes, decodes nothing.</summary>
    public abstract class UndecodedStream
    {
        public bool _bIs_1004Finished, _bIs_1005Finished, _bIs_1019Finished, _bIs_1020Finished, _bIs_1021Finished;
        public bool _bIs_1022Finished, _bIs_1023Finished, _bIs_1122Finished, _bIs_ION_Finished, _bIs_POSBLHFinished;

        public void DecodeStream(byte[] buffer, int start, int length)
        {
        }

        public EpochObserv[] GetGNSSEpochdatas() { return new EpochObserv[0]; }
        public NavData[] GetGPSNdatas() { return new NavData[0]; }
        public GLONav[] GetGLONdatas() { return new GLONav[0]; }
        public CMPNav[] GetCMPNdatas() { return new CMPNav[0]; }
        public GALNav[] GetGALNdatas() { return new GALNav[0]; }
        public NFileHeader[] GetIONdatas() { return new NFileHeader[0]; }
        public List<double[]> GetStationBLH() { return new List<double[]>(); }
    }

    public class BRIBERIADecoder : UndecodedStream
    {
        public bool _isUseB3;
        public int V9iden;
        public NavData[] GetQZSNdatas() { return new NavData[0]; }
    }

    public class BeidouDecoder : UndecodedStream
    {
    }

    public class EvreNorDecoder : UndecodedStream
    {
    }

    public class ComNavDecoder : UndecodedStream
    {
    }

    public class SeptentrioDecoder : UndecodedStream
    {
        public NavData[] GetQZSSNdatas() { return new NavData[0]; }
    }
}
