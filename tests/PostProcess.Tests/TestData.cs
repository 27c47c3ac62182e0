using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GPSData;
using Xunit;

namespace PostProcess.Tests
{
    /// <summary>Paths of the generated test data and a scratch folder per test.</summary>
    static class TestData
    {
        public static string Dir
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(TestData).Assembly.Location), "data"); }
        }

        public static string File(string name)
        {
            return Path.Combine(Dir, name);
        }

        /// <summary>The true ECEF position of a station in truth.txt.</summary>
        public static double[] Station(string name)
        {
            foreach (string l in System.IO.File.ReadAllLines(File("truth.txt")))
            {
                string[] w = l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (w.Length > 7 && w[0] == "STATION" && w[1] == name)
                    return new[] { Parse(w[3]), Parse(w[5]), Parse(w[7]) };
            }
            throw new ArgumentException(name);
        }

        static double Parse(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>A new project in a temporary folder with the given files of tests/data imported (1 static, 2 moving).</summary>
        public static PostProjectDoc NewProject(List<string> messages, params string[] files)
        {
            PostProjectDoc doc = new PostProjectDoc();
            if (messages != null) doc.ProinfoMsg += (s, e) => messages.Add(e.InfoType + " " + e.ProcessStr);
            doc.ProInfo.SetProPath("p", NewTempDir());
            List<loadfileArg> args = new List<loadfileArg>();
            foreach (string f in files)
            {
                bool moving = f.StartsWith("~");
                string path = moving ? f.Substring(1) : f;
                args.Add(new loadfileArg(Path.IsPathRooted(path) ? path : File(path), ObsFileType.RINEX_FORMAT, moving ? 2 : 1));
            }
            doc.LoadObsFile(args.ToArray());
            return doc;
        }

        /// <summary>Solves the project's one static line, of BASE and ROV1 in either direction, and checks that it fixes to their true vector.</summary>
        public static void AssertStaticLineFixesToTruth(PostProjectDoc doc)
        {
            StaticLine line = Assert.IsType<StaticLine>(Assert.Single(doc.BaselineList));
            line.SloveStaticLine();
            StaticSloveFixedResult r = Assert.IsType<StaticSloveFixedResult>(line.SolveResultManage.GetLastResult());
            double[] a = Station("BASE"), b = Station("ROV1");
            double sign = line.MovObsfile.ObsStationName == "ROV1" ? 1 : -1;
            Assert.Equal(sign * (b[0] - a[0]), r.DX, 2);
            Assert.Equal(sign * (b[1] - a[1]), r.DY, 2);
            Assert.Equal(sign * (b[2] - a[2]), r.DZ, 2);
        }

        public static string NewTempDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "pptest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
