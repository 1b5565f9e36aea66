using System;

namespace DuplicateFinder.Core.Events
{
    /// <summary>
    /// Program-wide requests; App closes the program with the exit code given.
    /// </summary>
    public static class EventAggregator
    {
        public static event EventHandler<int> RequestCloseProgram;

        public static void Invoke_RequestCloseProgram(object sender, int exitCode)
        {
            RequestCloseProgram?.Invoke(sender, exitCode);
        }
    }
}
