using System.Diagnostics;

namespace DuplicateFinder.Core.IoC
{
    public interface IWPFProcess
    {
        bool IsAdmin { get; set; }

        /// <summary>
        /// Starts an elevated copy of the program with these arguments; null when none started.
        /// </summary>
        Process Elevate(string CommandLineArgs);
    }
}
