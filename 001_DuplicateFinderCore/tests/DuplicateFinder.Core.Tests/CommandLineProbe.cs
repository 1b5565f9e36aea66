using System;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using Xamarin.Forms;

namespace DuplicateFinder.Core.Tests
{
    /// <summary>
    /// Entry point of this test assembly when a test starts it as a program: prints what
    /// GlobalsCore read from its command line. Given "/StartedByMe &lt;code&gt;", it starts the App
    /// on the WPF platform instead and asks it to close with that code.
    /// </summary>
    static class CommandLineProbe
    {
        static void Main(string[] args)
        {
            var a = GlobalsCore.CommandLineArgs;
            if (args.Length == 2)
            {
                TestApp.Start();
                ((TestPlatform)Device.PlatformServices).RuntimePlatform = "WPF";
                EventAggregator.Invoke_RequestCloseProgram(null, int.Parse(args[1]));
                return;
            }
            Console.WriteLine(string.Join("|", a.SearchPath, a.LogFilePath, a.Language, a.NoSplashScreen, a.NoFadeInAnimation,
                a.NoCheckForUpdate, a.StartedByMe, a.StartPos.Width + "," + a.StartPos.Height,
                a.StartSize.Width + "," + a.StartSize.Height, a.DPIScalingFactor.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
    }
}
