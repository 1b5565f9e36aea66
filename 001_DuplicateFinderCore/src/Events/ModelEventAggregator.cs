/*
 * Static events let the background workers report to whoever listens without holding references to
 * each other. Each Invoke_ method raises exactly one event, and the two percentage methods wrap
 * their arguments in a new Progress object. The handlers run synchronously on the thread that
 * calls Invoke_. Because the events are static, a subscriber stays reachable until it
 * unsubscribes.
 */
using System;
using DuplicateFinder.Core.IoC;

namespace DuplicateFinder.Core.Events
{
    /// <summary>
    /// Start, progress and completion of the model's background work: listing, hashing, deleting
    /// and the external checks. A completion carries false when the work was canceled.
    /// </summary>
    public static class ModelEventAggregator
    {
        public class Progress
        {
            public double Value { get; set; }
            public string InfoText { get; set; }
        }

        public class Progress_FileRemoval
        {
            /// <summary>
            /// A fraction of the files: the tests expect 0.5 and then 1.0 when two files are
            /// deleted.
            /// </summary>
            public double Progress { get; set; }
            public ulong DeletedFilesCount { get; set; }
            public IFileInfo CurrentDeletedFile { get; set; }
        }

        /// <summary>
        /// A start event carries only a text, and a completion event carries only the success flag.
        /// </summary>
        public static event EventHandler<string> GetFileListStarted;
        public static event EventHandler<bool> GetFileListCompleted;
        public static event EventHandler<Progress> GetFileListProgressChanged;
        public static event EventHandler<string> GroupedByHashesStarted;
        public static event EventHandler<Progress> GroupedByHashesProgressChanged;
        public static event EventHandler<bool> GroupedByHashesComplete;
        public static event EventHandler<Progress_FileRemoval> DeleteFilesProgressChanged;
        public static event EventHandler<bool> DeleteFilesComplete;
        public static event EventHandler<bool> ExternalChecksCompleted;

        public static void Invoke_GetFileListStarted(object sender, string infoText)
        {
            // "?.Invoke" reads the delegate once, so it is never called through null when no
            // handlers are attached.
            GetFileListStarted?.Invoke(sender, infoText);
        }

        public static void Invoke_GetFileListCompleted(object sender, bool success)
        {
            GetFileListCompleted?.Invoke(sender, success);
        }

        public static void Invoke_GetFileListProgressChanged(object sender, double value, string infoText)
        {
            // A new Progress is created on each call, so a handler may keep it without later
            // reports changing it.
            GetFileListProgressChanged?.Invoke(sender, new Progress { Value = value, InfoText = infoText });
        }

        public static void Invoke_GroupedByHashesStarted(object sender, string infoText)
        {
            GroupedByHashesStarted?.Invoke(sender, infoText);
        }

        /// <summary>
        /// Raises GroupedByHashesProgressChanged, even though the method name has a Get prefix that
        /// the event name lacks.
        /// </summary>
        public static void Invoke_GetGroupedByHashesProgressChanged(object sender, double value, string infoText)
        {
            GroupedByHashesProgressChanged?.Invoke(sender, new Progress { Value = value, InfoText = infoText });
        }

        public static void Invoke_GetGroupedByHashesComplete(object sender, bool success)
        {
            GroupedByHashesComplete?.Invoke(sender, success);
        }

        /// <summary>
        /// The caller's object is passed on as it is, without being wrapped.
        /// </summary>
        public static void Invoke_DeleteFilesProgressChanged(object sender, Progress_FileRemoval progress)
        {
            DeleteFilesProgressChanged?.Invoke(sender, progress);
        }

        public static void Invoke_DeleteFilesComplete(object sender, bool success)
        {
            DeleteFilesComplete?.Invoke(sender, success);
        }

        public static void Invoke_ExternalChecksCompleted(object sender, bool success)
        {
            ExternalChecksCompleted?.Invoke(sender, success);
        }
    }
}
