/*
 * Writes timestamped log lines to one append-mode file for the WPF app. The first constructed
 * Logger picks the path, from the command line if given or else from app settings, and opens a
 * static writer that every instance then shares. Each public level method passes its text and the
 * compiler-filled caller details to WriteIntern. WriteIntern formats the main line with
 * CreateMessage and, when detailed logging is on, adds a second line naming the caller.
 */
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.WPF.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DuplicateFinder.WPF.IoC
{
    public class Logger : DuplicateFinder.Core.IoC.ILogger
    {
        private enum LogLVL
        {
            Trace,
            Info,
            Warn,
            Error,
            Fatal,
            Debug
        }

        /// <summary>
        /// Null means the log file has not been set up yet. The constructor only opens the file
        /// while this is null and sets it after the writer exists, so a failed setup is retried by
        /// the next construction.
        /// </summary>
        private static bool? _useDetailedLoggin = null;
        private static int _currentProcessId;
        private static Logger _instance;
        /// <summary>
        /// Shared by all instances. It stays null if no stream was opened, and every write is
        /// null-conditional.
        /// </summary>
        private static StreamWriter _writer;

        #region public methoden

        public static Logger Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Logger();
                return _instance;
            }
        }

        public Logger()
        {
            // Only the first successful construction opens the file, so later instances reuse the
            // same writer instead of opening the file again.
            if (_useDetailedLoggin == null)
            {
                string logFilePath = WPFAppSettings.LogFilePath;
                if (!string.IsNullOrEmpty(GlobalsCore.CommandLineArgs.LogFilePath))
                    logFilePath = GlobalsCore.CommandLineArgs.LogFilePath;
                logFilePath = Environment.ExpandEnvironmentVariables(logFilePath);
                var fs = GetLogFileStream(logFilePath);
                if (fs != null)
                {
                    _writer = new StreamWriter(fs);
                    // AutoFlush pushes each line to disk as it is written, so nothing waits in the
                    // writer's buffer.
                    _writer.AutoFlush = true;
                }
                _useDetailedLoggin = WPFAppSettings.UseDetailedLogging;
            }
        }

        /// <summary>
        /// Creates the directory and file if needed, then opens the file for appending.
        /// </summary>
        private FileStream GetLogFileStream(string logFilePath)
        {
            var dir = Path.GetDirectoryName(logFilePath);
            if (!Directory.Exists(dir)) 
                Directory.CreateDirectory(dir);
            if (!File.Exists(logFilePath))
            {
                // A newly created file gets an access rule that lets the world SID (Everyone)
                // modify it. The file is closed straight away, and the stream below reopens it.
                var fileAccessRule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.Modify, AccessControlType.Allow);
                var fileSecurity = new FileSecurity();
                fileSecurity.SetAccessRule(fileAccessRule);
                File.Create(logFilePath, 10, FileOptions.None, fileSecurity).Close();
            }
            // FileShare.ReadWrite lets other handles read and write the file while this stream
            // holds it open.
            return new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
        }

        public void Debug(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
        }

        public void Error(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Error, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Fatal(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Fatal, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Info(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Info, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Trace(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Trace, memberName, sourceFilePath, sourceLineNumber);
        }

        public void Warn(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern(text, LogLVL.Warn, memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// Writes the outer exception as one Error line in the form "text # type # message". Each
        /// inner exception's message then follows on its own Error line, outermost first, all with
        /// the same caller details.
        /// </summary>
        public void Exception(Exception ex, string text = "", [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            WriteIntern($"{text} # {ex.GetType()} # {ex.Message}", LogLVL.Error, memberName, sourceFilePath, sourceLineNumber);
            for (var inEx = ex.InnerException; inEx != null; inEx = inEx.InnerException)
                WriteIntern(inEx.Message, LogLVL.Error, memberName, sourceFilePath, sourceLineNumber);
        }

        #endregion public methoden

        #region private methoden

        private void WriteIntern(string text, LogLVL lvl, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            _writer?.WriteLine(CreateMessage(lvl, text));
            if (_useDetailedLoggin == true)
            {
                // The offset 15 is the length of "DuplicateFinder", so the path keeps only what
                // follows that word.
                sourceFilePath = sourceFilePath.Substring(sourceFilePath.IndexOf("DuplicateFinder") + 15);
                var detailText = "Membername:" + memberName + " ## SourceFile:" + sourceFilePath + " ## Line:" + sourceLineNumber;
                System.Diagnostics.Trace.IndentLevel = 8;
                System.Diagnostics.Trace.IndentLevel = 0;
                // The two tabs indent the detail line under the message line it belongs to.
                detailText = "\t\t" + detailText;
                _writer?.WriteLine(detailText);
            }
        }

        private string CreateMessage(LogLVL lvl, string text)
        {
            // Zero marks the process id as not yet read. It is fetched once and cached, and each
            // line carries it so writers sharing the file can be told apart.
            if (_currentProcessId == 0)
            {
                _currentProcessId = Process.GetCurrentProcess().Id;
            }
            var now = DateTime.Now;
            // Produces month.day.year hour:minute:second,millisecond with zero padding, for
            // example "03.07.0042 09:05:01,007".
            var logMsg = string.Format("{0:00}.{1:00}.{2:0000} {3:00}:{4:00}:{5:00},{6:000}", now.Month, now.Day, now.Year, now.Hour, now.Minute, now.Second, now.Millisecond);
            logMsg += "  #  ";
            logMsg += _currentProcessId;
            logMsg += "  #  ";
            // Trace lines get no level label. An Error line reads "timestamp  #  pid  #  Error ~~~
            // text", while a Trace line reads "timestamp  #  pid  #  text".
            logMsg += lvl == LogLVL.Trace ? "" : (lvl.ToString() + " ~~~ ");
            logMsg += text;
            return logMsg;
        }
        #endregion private methoden
    }
}
