using System;
using DuplicateFinder.Core.Helpers;

namespace DuplicateFinder.Core.Tests
{
    /// <summary>
    /// Entry point of this test assembly when a test starts it as a program: prints what
    /// GlobalsCore read from its command line.
    /// </summary>
    static class CommandLineProbe
    {
        static void Main()
        {
            var a = GlobalsCore.CommandLineArgs;
            Console.WriteLine(string.Join("|", a.SearchPath, a.LogFilePath, a.Language, a.NoSplashScreen, a.NoFadeInAnimation,
                a.NoCheckForUpdate, a.StartedByMe, a.StartPos.Width + "," + a.StartPos.Height,
                a.StartSize.Width + "," + a.StartSize.Height, a.DPIScalingFactor.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
