using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GPSData;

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

        /// <summary>
        /// The host's pairing of a dynamic line's epochs, {base, rover} at the same time, read from
        /// the project's observation files as DynamicSlove.GetComData reads them (its list is private).
        /// </summary>
        public static List<EpochObserv[]> CommonEpochs(DynamicLine line)
        {
            List<EpochObserv> a = Epochs(line.RefObsfile.FileProjectPath), b = Epochs(line.MovObsfile.FileProjectPath);
            List<EpochObserv[]> pairs = new List<EpochObserv[]>();
            for (int i = 0, j = 0; i < a.Count && j < b.Count; )
            {
                double dt = a[i].EpochTime - b[j].EpochTime;
                if (dt <= -line.EpochInternal / 10) i++;
                else if (dt >= line.EpochInternal / 10) j++;
                else pairs.Add(new[] { a[i++], b[j++] });
            }
            return pairs;
        }

        static List<EpochObserv> Epochs(string path)
        {
            List<EpochObserv> list = new List<EpochObserv>();
            using (FileStream fs = System.IO.File.Open(path, FileMode.Open))
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Deserialize(fs);
                int n = (int)bf.Deserialize(fs);
                for (int i = 0; i < n; i++) list.Add((EpochObserv)bf.Deserialize(fs));
            }
            return list;
        }

        public static string NewTempDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "pptest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
