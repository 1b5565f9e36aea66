/*
 * A static entry point for logging. Each method looks up the ILogger through DependencyService on
 * every call and forwards the text together with the caller's member name, file and line, which
 * the compiler fills in at the original call site.
 */
using System;
using System.Runtime.CompilerServices;
using DuplicateFinder.Core.IoC;
using Xamarin.Forms;

namespace DuplicateFinder.Core.Helpers.Logging
{
    /// <summary>
    /// Hands each line to the ILogger registered in DependencyService; does nothing while none is.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// This is a property, not a cached field, so a logger registered after startup is picked
        /// up on the next call.
        /// </summary>
        private static ILogger Logger => DependencyService.Get<ILogger>();

        public static void Trace(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            // The caller information must be passed on explicitly. Left to its defaults, the
            // ILogger call would record this Log method and this file instead of the original
            // caller.
            Logger?.Trace(text, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Debug(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger?.Debug(text, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Info(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger?.Info(text, memberName, sourceFilePath, sourceLineNumber);
        }

        public static void Error(string text, [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger?.Error(text, memberName, sourceFilePath, sourceLineNumber);
        }

        /// <summary>
        /// text defaults to an empty string, so an exception can be logged on its own.
        /// </summary>
        public static void Exception(Exception ex, string text = "", [CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            Logger?.Exception(ex, text, memberName, sourceFilePath, sourceLineNumber);
        }
    }
}
