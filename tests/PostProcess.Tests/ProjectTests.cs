using System;
using System.Collections.Generic;
using System.IO;
using GPSData;
using Position;
using Xunit;

namespace PostProcess.Tests
{
    public class ProjectTests
    {
        [Fact]
        public void LoadObsFile_forms_stations_a_baseline_and_single_point_positions()
        {
            PostProjectDoc doc = TestData.NewProject(null, "BASE0750.24O", "ROV10750.24O");

            Assert.Equal(2, doc.ObsFileList.Count);
            Assert.Equal(new[] { "BASE", "ROV1" }, doc.StationList.ConvertAll(s => s.StationName).ToArray());
            BaseLine line = Assert.Single(doc.BaselineList);
            Assert.IsType<StaticLine>(line);
            Assert.Equal("BASE0750_BASE.zsd-ROV10750_ROV1.zsd", line.LineName);
            Assert.Equal(240, line.EpochNum);
            // stations sit at the header positions (the rover's is off by about 2 m)
            Assert.Equal(2720.32, line.LineLength, 0);
            foreach (ObsFile f in doc.ObsFileList)
            {
                double[] truth = TestData.Station(f.ObsStationName);
                EpochPosResult avg = f.SinglePositionResult.AverageResult;
                SpatialPosition spp = new GeoPosition(avg.b, avg.l, avg.h).ConvertToSpatialPosition();
                Assert.Equal(240, f.SinglePositionResult.EpochPosResultList.Count);
                Assert.True(SpatialPosition.Distance(spp, new SpatialPosition(truth[0], truth[1], truth[2])) < 1.0);
                Assert.True(File.Exists(f.FileProjectPath));
            }
        }

        [Fact]
        public void LoadObsFile_imports_a_collected_data_file_through_the_decoder_its_banner_names()
        {
            // BASE0750.GNS: a 512-byte header (banner, version 96.00 = RTCM 3, date, antenna height,
            // receiver tag, serial number) followed by the RTCM 3 stream of the station BASE.
            string file = TestData.File("BASE0750.GNS");
            PostProjectDoc doc = new PostProjectDoc();
            doc.ProInfo.SetProPath("p", TestData.NewTempDir());

            doc.LoadObsFile(new[] { new loadfileArg(file, ObsFileType.QUADATIA_FORMAT, 1) });

            ObsFile f = Assert.Single(doc.ObsFileList);
            Assert.Equal(9600, f.OFileHeader.iObsVersion);
            Assert.Equal(4, f.OFileHeader.EpochNum);
            Assert.Equal("1234567", f.OFileHeader.RoverID);
            Station s = Assert.Single(doc.StationList);
            Assert.Equal("BASE", s.StationName);
            double[] truth = TestData.Station("BASE");
            Assert.True(SpatialPosition.Distance(s.WGSSpatialPosition, new SpatialPosition(truth[0], truth[1], truth[2])) < 0.01);
            // the stream's own ephemerides give single-point positions
            Assert.Equal(4, f.SinglePositionResult.EpochPosResultList.Count);
            EpochPosResult avg = f.SinglePositionResult.AverageResult;
            Assert.True(SpatialPosition.Distance(new GeoPosition(avg.b, avg.l, avg.h).ConvertToSpatialPosition(), s.WGSSpatialPosition) < 5);
        }

        [Fact]
        public void LoadObsFile_takes_the_ephemerides_of_RTCM_MSM_files_for_single_point_positions_and_their_line()
        {
            // msm_BASE.GNS, msm_ROV1.GNS: the header of BASE0750.GNS with banner ver 111.00 (RTCM 3.2 MSM) and
            // date 2025-06-20, then the 1074, 1005 and 1019 stream of the station, made in tests/data by
            //   python3 /work/shared/tools/gnss_synth.py --start "2025-06-20 14:00:00" --duration 900 --interval 15 --seed 25 --rtcm BASE --msm --out s_
            //   python3 /work/shared/tools/gnss_synth.py --start "2025-06-20 14:00:00" --duration 900 --interval 15 --seed 25 --rtcm ROV1 --msm --out s_
            //   python3 -c "h=open('BASE0750.GNS','rb').read(512).replace(b'ver 96.00 ',b'ver 111.00').replace(b'2024-03-15',b'2025-06-20'); [open('msm_%s.GNS'%s,'wb').write(h+open('s_%s.rtcm3'%s,'rb').read()) for s in ('BASE','ROV1')]"
            // They are imported under names whose first four letters are the stations'.
            string dir = TestData.NewTempDir();
            File.Copy(TestData.File("msm_BASE.GNS"), Path.Combine(dir, "BASE1710.GNS"));
            File.Copy(TestData.File("msm_ROV1.GNS"), Path.Combine(dir, "ROV11710.GNS"));
            PostProjectDoc doc = new PostProjectDoc();
            doc.ProInfo.SetProPath("p", TestData.NewTempDir());

            doc.LoadObsFile(new[] { new loadfileArg(Path.Combine(dir, "BASE1710.GNS"), ObsFileType.QUADATIA_FORMAT, 1),
                                    new loadfileArg(Path.Combine(dir, "ROV11710.GNS"), ObsFileType.QUADATIA_FORMAT, 1) });

            Assert.Equal(2, doc.ObsFileList.Count);
            foreach (ObsFile f in doc.ObsFileList)
            {
                Assert.Equal(new DateTime(2025, 6, 20, 14, 0, 0), f.OFileHeader.startTime.datetime);
                Assert.Equal(60, f.SinglePositionResult.EpochPosResultList.Count);
                double[] truth = TestData.Station(f.ObsStationName);
                EpochPosResult avg = f.SinglePositionResult.AverageResult;
                Assert.True(SpatialPosition.Distance(new GeoPosition(avg.b, avg.l, avg.h).ConvertToSpatialPosition(), new SpatialPosition(truth[0], truth[1], truth[2])) < 5);
            }
            TestData.AssertStaticLineFixesToTruth(doc);
        }

        [Fact]
        public void LoadObsFile_imports_a_Galileo_MSM7_stream_with_its_E5b_and_AltBOC_observations()
        {
            // msm_GAL.GNS: msm_BASE.GNS with a 1097 (Galileo MSM7) for E11 (E1C, E5b I cells) and E12 (E1C,
            // AltBOC I cells) at TOW 482430000 (14:00:30), put before that epoch's 1074, made in tests/data by
            //   python3 - <<'EOF'
            //   c=299792458.0; u=lambda v,w:format(v&(1<<w)-1,'0%db'%w)
            //   # E11 with E1C (2) and E5b I (14) cells, E12 with E1C (2) and AltBOC I (18) cells: (signal, pseudorange m, phase m)
            //   S={11:[(2,23456789.123,23456787.871),(14,23456791.205,23456788.650)],12:[(2,25012345.678,25012344.512),(18,25012347.456,25012345.004)]}
            //   sig=sorted({s for v in S.values() for s,_,_ in v}); R={p:round(v[0][1]/c*1000*1024)/1024 for p,v in S.items()}
            //   b=u(1097,12)+u(0,12)+u(482430000,30)+'0'*19+''.join('1' if k+1 in S else '0' for k in range(64))+''.join('1' if k+1 in sig else '0' for k in range(32))
            //   b+=''.join('1' if s in [x[0] for x in S[p]] else '0' for p in S for s in sig)
            //   b+=''.join(u(int(R[p]),8) for p in S)+'0000'*len(S)+''.join(u(round(R[p]%1*1024),10) for p in S)+u(-312,14)+u(187,14)
            //   cells=[x for p in S for x in S[p]]; rr=[R[p] for p in S for x in S[p]]
            //   b+=''.join(u(round((x[1]/c*1000-r)*2**29),20) for x,r in zip(cells,rr))+''.join(u(round((x[2]/c*1000-r)*2**31),24) for x,r in zip(cells,rr))
            //   b+=''.join(u(500,10) for x in cells)+'0'*len(cells)+''.join(u(45*16,10) for x in cells)+''.join(u(1234,15) for x in cells)
            //   m=int(b+'0'*(-len(b)%8),2).to_bytes((len(b)+7)//8,'big'); f=bytes([0xD3,len(m)>>8,len(m)&255])+m
            //   k=0
            //   for y in f:
            //     k^=y<<16
            //     for _ in range(8): k=(k<<1)^(0x1864CFB if k&0x800000 else 0)
            //   f+=(k&0xFFFFFF).to_bytes(3,'big'); d=open('msm_BASE.GNS','rb').read(); open('msm_GAL.GNS','wb').write(d[:1438]+f+d[1438:])
            //   EOF
            // The importer does not merge MSM4 and MSM7 epochs; the later of the two at 14:00:30, the GPS one, is dropped.
            string dir = TestData.NewTempDir();
            File.Copy(TestData.File("msm_GAL.GNS"), Path.Combine(dir, "BASE1710.GNS"));
            PostProjectDoc doc = new PostProjectDoc();
            doc.ProInfo.SetProPath("p", TestData.NewTempDir());

            doc.LoadObsFile(new[] { new loadfileArg(Path.Combine(dir, "BASE1710.GNS"), ObsFileType.QUADATIA_FORMAT, 1) });

            ObsFile f = Assert.Single(doc.ObsFileList);
            Assert.Equal(60, f.OFileHeader.EpochNum);
            var epochs = new List<EpochObserv>();
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (FileStream fs = File.OpenRead(f.FileProjectPath))
            {
                bf.Deserialize(fs);
                for (int n = (int)bf.Deserialize(fs); n > 0; n--) epochs.Add((EpochObserv)bf.Deserialize(fs));
            }
            EpochObserv e = Assert.Single(epochs, x => x.Gal.obsnum > 0);
            Assert.Equal(482430, e.EpochTime.Second, 6);
            GALObsev e11 = e.Gal.GALObsevN[0], e12 = e.Gal.GALObsevN[1];
            Assert.Equal(new short[] { 11, 12 }, new[] { e11.Prn, e12.Prn });
            Assert.Equal(23456789.123, e11.C1, 0.01);
            Assert.Equal(Channel.E1C, e11.Ch1);
            Assert.Equal(23456791.205, e11.C7, 0.01);
            Assert.Equal(23456788.650 / 0.2483493695843067, e11.L7, 0.01);
            Assert.Equal(45, e11.S7);
            Assert.Equal(25012347.456, e12.C8, 0.01);
            Assert.Equal(25012345.004 / 0.251547000952345, e12.L8, 0.01);
        }

        [Fact]
        public void LoadObsFile_takes_the_ionosphere_model_of_a_NovAtel_file_for_its_single_point_positions()
        {
            // nov_BASE.GNS: banner ver 56.00, the RINEX of BASE of the session above as RAWEPHEM and RANGE
            // logs, with an IONUTC log (the model of s_BRDC_GN.rnx, leap 18) after the header, made in tests/data by
            //   python3 /work/shared/tools/raw/novatel.py s_BASE_GO.rnx s_BRDC_GN.rnx nov_BASE.GNS
            //   python3 -c "import sys,struct; sys.path.insert(0,'/work/shared/tools/raw'); import novatel as n; d=open('nov_BASE.GNS','rb').read(); b=struct.pack('<8dIIddIIiiI',1.1176e-08,1.4901e-08,-5.9605e-08,-1.1921e-07,1.0445e+05,3.2768e+04,-1.9661e+05,-1.3107e+05,2371,0,0.0,0.0,2371,6,18,18,0); open('nov_BASE.GNS','wb').write(d[:512]+n.log(8,b,2371,482400000)+d[512:])"
            PostProjectDoc doc = new PostProjectDoc();
            doc.ProInfo.SetProPath("p", TestData.NewTempDir());

            doc.LoadObsFile(new[] { new loadfileArg(TestData.File("nov_BASE.GNS"), ObsFileType.QUADATIA_FORMAT, 1) });

            ObsFile f = Assert.Single(doc.ObsFileList);
            Assert.Equal(60, f.SinglePositionResult.EpochPosResultList.Count);
            // without the model the heights are about 3 m high
            double[] truth = TestData.Station("BASE");
            EpochPosResult avg = f.SinglePositionResult.AverageResult;
            Assert.True(SpatialPosition.Distance(new GeoPosition(avg.b, avg.l, avg.h).ConvertToSpatialPosition(), new SpatialPosition(truth[0], truth[1], truth[2])) < 1);
        }

        [Fact]
        public void BeginQulityCheck_reports_use_ratio_and_multipath()
        {
            PostProjectDoc doc = TestData.NewProject(null, "BASE0750.24O");
            ObsFile f = doc.ObsFileList[0];
            f.BeginQulityCheck(new short[] { 1, 0, 0, 0 }, 10, 85, 0.5f, 0.65f, 5, 15);

            HQC.SFileData qc = f.QcResult;
            Assert.True(qc.useRatio > 99);
            Assert.InRange(qc.MP1, 0.2, 0.6);
            Assert.Equal(0, qc.slipNum);
        }

        [Fact]
        public void BeginQulityCheck_takes_every_epoch_of_5_Hz_data()
        {
            // 12 s at 0.2 s: gnss_synth.py --out h_ --interval 0.2 --duration 12 (BASE)
            PostProjectDoc doc = TestData.NewProject(null, "HZ5B0750.24O");
            ObsFile f = doc.ObsFileList[0];
            f.BeginQulityCheck(new short[] { 1, 0, 0, 0 }, 10, 85, 0.5f, 0.65f, 5, 0.2f);

            Assert.Equal(60, f.QcResult.epochNum);
            Assert.True(f.QcResult.useRatio > 99);
        }

        [Fact]
        public void LoadObsFile_reports_and_skips_a_file_that_is_not_RINEX()
        {
            string dir = TestData.NewTempDir();
            string junk = Path.Combine(dir, "JUNK0750.24O");
            File.WriteAllText(junk, "not a RINEX file\n");
            File.Copy(TestData.File("BASE0750.24N"), Path.Combine(dir, "JUNK0750.24N"));
            string txt = Path.Combine(dir, "BASE.txt");
            File.Copy(TestData.File("BASE0750.24O"), txt);
            var messages = new List<string>();

            PostProjectDoc doc = TestData.NewProject(messages, junk, txt);

            Assert.Empty(doc.ObsFileList);
            Assert.Empty(doc.StationList);
            Assert.Contains("Error -3", messages);
            Assert.Contains("Error -5", messages);
        }
    }
}
