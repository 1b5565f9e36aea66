using DuplicateFinder.WPF.IoC;
using System;
using Xunit;

namespace DuplicateFinder.WPF.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void Lines_go_to_the_log_file_the_settings_name()
        {
            // Reading Folder runs TestFiles' static constructor, which sets the environment
            // variable before Logger.Instance first opens its file.
            var folder = TestFiles.Folder;

            Logger.Instance.Trace("trace line");
            Logger.Instance.Error("error line");
            Logger.Instance.Exception(new InvalidOperationException("outer", new ArgumentException("inner")), "failed:");

            var log = TestFiles.ReadLog();
            Assert.Contains("#  trace line", log);
            Assert.Contains("#  Error ~~~ error line", log);
            // The exception line holds the message, the type and the outer message; the inner
            // exception gets a line of its own.
            Assert.Contains("Error ~~~ failed: # System.InvalidOperationException # outer", log);
            Assert.Contains("Error ~~~ inner", log);
        }
    }
}
