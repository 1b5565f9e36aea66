using System;
using System.IO;

// The logger opens its shared file in its first constructor, which the program runs once at its
// start; the tests take turns so that no two open it at the same moment.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DuplicateFinder.WPF.Tests
{
    /// <summary>
    /// The folder that the test settings' log file path names through an environment variable; set
    /// before the first Logger opens its file.
    /// </summary>
    internal static class TestFiles
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "DuplicateFinder.WPF.Tests." + Guid.NewGuid().ToString("N"));

        public static string LogFile => Path.Combine(Folder, "DuplicateFinder.log");

        static TestFiles()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("DUPLICATEFINDER_WPF_TESTS", Folder);
        }

        /// <summary>
        /// The log as it stands; the logger keeps the file open for appending.
        /// </summary>
        public static string ReadLog()
        {
            using (var stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
