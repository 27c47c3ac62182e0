using System;
using System.IO;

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

        public static string NewTempDir()
        {
            string d = Path.Combine(Path.GetTempPath(), "pptest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }
    }
}
