/*
 * Sets up the WPF application at startup. The constructor first routes unhandled exceptions from
 * the UI dispatcher, the AppDomain and the task scheduler to the logger. It then applies a
 * language given on the command line to the current cultures and logs start-up details. Unless
 * switched off, it shows a splash image matched to the display scaling and waits for an update
 * check whose result goes into GlobalsCore.UpdateInfo.
 */
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.WPF.Helpers;
using DuplicateFinder.WPF.IoC;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace DuplicateFinder.WPF
{
    public partial class App : System.Windows.Application
    {
        public App()
        {
            // The handlers are attached before any other start-up work, so exceptions from the
            // steps below are logged as well.
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            // Set language in an non-wpf environment (like commandline)
            if (!string.IsNullOrEmpty(GlobalsCore.CommandLineArgs.Language))
            {
                // An unknown language name makes the CultureInfo constructor throw, and that
                // exception escapes the App constructor.
                var culture = new CultureInfo(GlobalsCore.CommandLineArgs.Language);
                CultureInfo.CurrentUICulture = culture;
                CultureInfo.CurrentCulture = culture;
            }

            var wpfProcess = new WPFProcess();
#pragma warning disable 612
            Logger.Instance.Trace("##############################################################################");
            Logger.Instance.Trace("##############################################################################");
#pragma warning restore 612
            Logger.Instance.Trace("START: " + GlobalsCore.MainExePath);
            Logger.Instance.Trace("WorkingDir: " + Directory.GetCurrentDirectory());
            Logger.Instance.Trace("IsAdmin: " + wpfProcess.IsAdmin);
            var exeVersion = GlobalsCore.MainExeVersion;
            Logger.Instance.Trace("Version:" + exeVersion + "(from " + File.GetLastWriteTimeUtc(GlobalsCore.MainExePath).ToUniversalTime() + " UTC)");
            Logger.Instance.Trace("Commandline: " + Environment.CommandLine);

            // The path is built from ResourceDirectory plus the image name chosen for the current
            // scaling factor.
            if (!GlobalsCore.CommandLineArgs.NoSplashScreen)
            {
                // SplashScreen expects the built-in resource's name, a path relative to the
                // application with '/' separators, so the working-directory prefix and its
                // separator are cut off. This relies on ResourceDirectory starting
                // with WorkingDirectory.
                var splashScreenPath = (GlobalsCore.ResourceDirectory + GetSplashScreenFileName()).Substring(GlobalsCore.WorkingDirectory.Length + 1).Replace('\\', '/');
                var splash = new SplashScreen(splashScreenPath);
                // With autoClose the splash closes by itself once the application has finished
                // loading, so no reference to it is kept.
                splash.Show(autoClose: true);
            }

            if (!GlobalsCore.CommandLineArgs.NoCheckForUpdate && WPFAppSettings.CheckForUpdate)
            {
                // Wait() blocks the constructor until the update info has arrived, so UpdateInfo
                // is set before the UI starts. A failure in GetUpdateInfo comes out of the
                // constructor wrapped in an AggregateException.
                CheckForUpdate().Wait();
            }
        }

        private async Task CheckForUpdate()
        {
            GlobalsCore.UpdateInfo = await new Updater().GetUpdateInfo();
        }

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // e.Handled is left false, so the exception is only logged and still goes through
            // WPF's normal unhandled handling.
            Logger.Instance.Exception(e.Exception, "Unhandled Exception on -main UI dispatcher thread- : ");
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Logger.Instance.Exception((Exception)e.ExceptionObject, "Unhandled Exception on -any thread in AppDomain- : ");
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // SetObserved is not called, so the handler only logs the exception.
            Logger.Instance.Exception(e.Exception, "Unhandled Exception on -task scheduler for async operations- : ");
        }

        private static string GetSplashScreenFileName()
        {
            // The largest threshold the scale reaches wins because later checks overwrite earlier
            // ones. For example, 1.75 passes 1.25 and 1.5 but not 2, giving SplashScreen_150.png.
            // Anything below 1.25 keeps the 100 image.
            var di = new DisplayInformation();
            var scale = di.ScalingFactor;
            var srcStr = "SplashScreen_{0}.png";
            var imageFilename = string.Format(srcStr, 100);
            if (scale >= 1.25) imageFilename = string.Format(srcStr, 125);
            if (scale >= 1.5) imageFilename = string.Format(srcStr, 150);
            if (scale >= 2) imageFilename = string.Format(srcStr, 200);
            if (scale >= 2.5) imageFilename = string.Format(srcStr, 250);
            if (scale >= 3) imageFilename = string.Format(srcStr, 300);

            return imageFilename;
        }
    }
}
