/*
 * Tests the program's start, close, update download and size texts. Some tests run this assembly
 * as a separate process so the command line is parsed fresh and the exit code can be read. Others
 * register small classes in DependencyService in place of the folder dialog, process elevation,
 * main window and updater, then check the views shown and the calls recorded. The WPF test
 * switches the platform name and sets it back in a finally block, so the other tests keep the
 * non-WPF branches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace DuplicateFinder.Core.Tests
{
    /// <summary>
    /// The start (command line, choice of a folder), the close, the update download and the size texts.
    /// </summary>
    public class StartAndUpdateTests
    {
        /// <summary>
        /// Starts this test assembly as the program (CommandLineProbe) with the given arguments;
        /// returns what it printed and its exit code.
        /// </summary>
        static (string output, int exitCode) Probe(string args)
        {
            // CodeBase, since the runner may load a shadow copy of this assembly.
            var exe = new Uri(typeof(CommandLineProbe).Assembly.CodeBase).LocalPath;
            // Under Mono the assembly cannot run by itself, so it is passed, quoted, as the first
            // argument to mono.
            var mono = Type.GetType("Mono.Runtime") != null;
            var probe = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + args : args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Both streams are read to their end before the wait. Error text is appended so that
            // any exception in the probe shows up in a failed assertion.
            var output = probe.StandardOutput.ReadToEnd().Trim() + probe.StandardError.ReadToEnd();
            probe.WaitForExit();
            return (output, probe.ExitCode);
        }

        [Fact]
        public void Command_line_arguments_are_read_without_regard_to_case()
        {
            // The names are in mixed case, the quoted search path keeps its space, and "800,x"
            // checks how a height that is not a number is read.
            var args = "/SearchPath=\"/tmp/my dir\" /logfilepath=/tmp/df.log /Language=de-DE /NoSplashScreen /nofadeinanimation"
                + " /NoCheckForUpdate /StartedByMe /StartPos=10,20 /StartSize=800,x /DPIScalingFactor=2";

            // The fields come in the order CommandLineProbe joins them; the unreadable height
            // comes back as -1.
            Assert.Equal("/tmp/my dir|/tmp/df.log|de-DE|True|True|True|True|10,20|800,-1|2", Probe(args).output);
        }

        [Fact]
        public void Close_of_a_copy_started_by_another_exits_at_once_with_the_code_passed()
        {
            // Two arguments take the probe's close branch: it prints nothing and exits with the
            // code passed to RequestCloseProgram.
            Assert.Equal(("", 7), Probe("/StartedByMe 7"));
        }

        /// <summary>
        /// The shell's folder dialog in the program; this one answers the folder it is given, or none.
        /// </summary>
        class FolderPicker : IFolderPicker
        {
            /// <summary>
            /// Static, because the test registers only the type and the instance is created by
            /// DependencyService.
            /// </summary>
            public static string Folder;
            public DialogResult ShowDialog() => Folder == null ? DialogResult.Cancel : DialogResult.OK;
            public string GetSelectedFolder() => Folder;
        }

        [Fact]
        public void A_folder_chosen_with_the_button_or_dropped_is_searched()
        {
            TestApp.Start();
            DependencyService.Register<IFolderPicker, FolderPicker>();
            var views = new List<string>();
            PropertyChangedEventHandler shown = (s, e) =>
            {
                // Records the type name of each view the main page shows, so the order of views
                // can be compared.
                if (e.PropertyName == nameof(MainPage.CurrentView)) views.Add(GlobalsCore.MainPage.CurrentView.GetType().Name);
            };
            GlobalsCore.MainPage.PropertyChanged += shown;
            try
            {
                // Queues the start on the main thread and waits for exactly two view changes. It
                // then checks that the file list holds every file under dir, subfolders included.
                void Searched(string dir, Action start)
                {
                    views.Clear();
                    Device.BeginInvokeOnMainThread(start);
                    TestApp.WaitUntil(() => views.Count == 2);
                    Assert.Equal(new[] { "ProgressView", "ResultView" }, views);
                    Assert.Equal(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(p => p),
                        ModelManager.FileSystemHelper.FileList.Select(f => f.FilePath).OrderBy(p => p));
                }
                FolderPicker.Folder = TestApp.MakeFolder(("a.bin", 20000, 1), ("sub/b.bin", 20000, 1));
                Searched(FolderPicker.Folder, () => ViewModelManager.GetStartViewViewModel().BtnClickCommand.Execute(null));
                var dropped = TestApp.MakeFolder(("c.bin", 20000, 2));
                Searched(dropped, () => UIEventAggregator.Invoke_DropWithValidPath(this, dropped));

                // With no folder, the dialog returns Cancel and no search may start.
                FolderPicker.Folder = null;
                ViewModelManager.GetStartViewViewModel().BtnClickCommand.Execute(null);
                var shownSoFar = new ManualResetEventSlim();
                // The main thread runs its queue in order, so once this marker runs, any view
                // change the click caused has already been recorded; the count must still be the 2
                // left from the drop.
                Device.BeginInvokeOnMainThread(shownSoFar.Set);
                Assert.True(shownSoFar.Wait(10000));
                Assert.Equal(2, views.Count);
            }
            finally
            {
                GlobalsCore.MainPage.PropertyChanged -= shown;
            }
        }

        /// <summary>
        /// The program's process helper starts an elevated copy; this one starts a copy that ends at
        /// once with exit code 1, before it shows a window.
        /// </summary>
        class ElevatedCopy : IWPFProcess
        {
            /// <summary>
            /// Static, so the test can read the arguments after DependencyService has created the
            /// instance.
            /// </summary>
            public static string Args;
            public bool IsAdmin { get; set; }
            public Process Elevate(string CommandLineArgs)
            {
                Args = CommandLineArgs;
                // The shell command exits with code 1 at once, which is the case this test checks.
                return Process.Start("sh", "-c \"exit 1\"");
            }
        }

        /// <summary>
        /// The program's main window; this one records what is done with it.
        /// </summary>
        class MainWindow : IWPFMainWindow
        {
            /// <summary>
            /// Static and never cleared, so the whole test's calls are compared as one sequence.
            /// </summary>
            public static readonly List<string> Calls = new List<string>();
            public double DPIFactor => 1;
            /// <summary>
            /// These values come back as /StartPos=10,20 and /StartSize=800,600 in the elevated
            /// copy's arguments.
            /// </summary>
            public System.Drawing.Size Position => new System.Drawing.Size(10, 20);
            public System.Drawing.Size Size => new System.Drawing.Size(800, 600);
            public void HideTaskbarIcon() => Calls.Add("hide");
            public void ShowTaskbarIcon() => Calls.Add("show");
            public void SetWindowState(WPFWindowState WindowState) => Calls.Add(WindowState.ToString());
            public void Activate() => Calls.Add("activate");
            public void RunCloseAnimation(EventHandler AnimationCompleted) { }
        }

        [Fact]
        public void Without_admin_rights_an_elevated_copy_searches_and_this_window_returns_when_it_ends_with_code_1()
        {
            TestApp.Start();
            DependencyService.Register<IWPFProcess, ElevatedCopy>();
            DependencyService.Register<IWPFMainWindow, MainWindow>();
            var platform = (TestPlatform)Device.PlatformServices;
            platform.RuntimePlatform = "WPF";
            try
            {
                // Called on the test thread; the test ends once activate, the last recorded call,
                // appears.
                TestApp.Start().StartDuplicateSearch("/tmp/my dir/");
                TestApp.WaitUntil(() => MainWindow.Calls.Contains("activate"));
            }
            finally
            {
                platform.RuntimePlatform = "Test";
            }
            // The arguments start with a space, and the search path is quoted because it holds a
            // space.
            Assert.Equal(" /NoSplashScreen /StartedByMe /SearchPath=\"/tmp/my dir/\" /StartPos=10,20 /StartSize=800,600 /NoCheckForUpdate", ElevatedCopy.Args);
            Assert.Equal(new[] { "hide", "show", "Minimized", "hide", "show", "Normal", "activate" }, MainWindow.Calls);
        }

        /// <summary>
        /// The program's updater downloads from the update server; this one reports two steps.
        /// </summary>
        class SteppingUpdater : IUpdater
        {
            public event DownloadProgressChangedEventHandler ProgressChanged;
            public event AsyncCompletedEventHandler DownloadComplete;

            /// <summary>
            /// Built through the type's single non-public instance constructor, with the arguments
            /// in order: percent, a null user state, bytes received, total bytes.
            /// </summary>
            static DownloadProgressChangedEventArgs Progress(int percent, long received, long total) =>
                (DownloadProgressChangedEventArgs)typeof(DownloadProgressChangedEventArgs)
                    .GetConstructors(BindingFlags.NonPublic | BindingFlags.Instance).Single()
                    .Invoke(new object[] { percent, null, received, total });

            public Task StartDownloadAsync(UpdateInfo updateInfo) => Task.Run(() =>
            {
                ProgressChanged?.Invoke(this, Progress(25, 768, 3072));
                // Puts more than a second between the two reports before the download completes.
                Thread.Sleep(1100);
                ProgressChanged?.Invoke(this, Progress(100, 3072, 3072));
                DownloadComplete?.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
            });

            public void CancelDownload() { }
            public void ExecuteUpdate(UpdateInfo updateInfo) { }
        }

        /// <summary>
        /// An updater whose download fails.
        /// </summary>
        class FailingUpdater : SteppingUpdater, IUpdater
        {
            /// <summary>
            /// Because the class lists IUpdater again, calls through the interface reach this
            /// method, while the events stay those of SteppingUpdater. The task ends faulted with a
            /// WebException.
            /// </summary>
            Task IUpdater.StartDownloadAsync(UpdateInfo updateInfo) => Task.Run(() => throw new WebException("The remote server returned an error: (404) Not Found."));
        }

        [Fact]
        public void Update_view_shows_the_download_progress_and_speed()
        {
            TestApp.Start();
            DependencyService.Register<IUpdater, SteppingUpdater>();
            // NewFileSize 3072 is 3.00 kB in 1024-based units.
            var vm = ViewModelManager.GetUpdateViewViewModel(new UpdateInfo { NewVersion = "2.0", NewFileSize = 3072 });
            var texts = new List<string>();
            vm.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(vm.DownloadedBytes)) texts.Add(vm.DownloadedBytes); };
            var done = new ManualResetEventSlim();
            vm.DownloadComplete += (s, e) => done.Set();

            vm.StartDownloadAsync();

            Assert.True(done.Wait(10000));
            // 768 is below 1024, so it is written in bytes; 3072 / 1024 gives 3.00 kB.
            Assert.Equal(new[] { "768 Byte of 3.00 kB", "3.00 kB of 3.00 kB" }, texts);
            Assert.Equal(1.0, vm.DownloadProgressValue);
            Assert.Matches(@"^\d+\.\d\d kB/s$", vm.DownloadSpeed);

            // A failed download reaches the view as the completion, with its error.
            DependencyService.Register<IUpdater, FailingUpdater>();
            AsyncCompletedEventArgs failed = null;
            vm.DownloadComplete += (s, e) => failed = e;
            vm.StartDownloadAsync();
            TestApp.WaitUntil(() => failed != null);
            Assert.IsType<WebException>(failed.Error);
        }

        [Fact]
        public void Sizes_are_written_in_1000_or_1024_based_units()
        {
            // The invariant culture fixes "." as the decimal separator in the expected texts.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
            // With true the base is 1024: 1000 stays "1000 Byte", and 2^30 is 1.00 GB. With false
            // the base is 1000: 1500000 gives 1.50 MB and 2000000000000 gives 2.00 TB.
            Assert.Equal("0 Bytes", GlobalsCore.SizeInBytesToString(0, true));
            Assert.Equal("1000 Byte", GlobalsCore.SizeInBytesToString(1000, true));
            Assert.Equal("1.00 kB", GlobalsCore.SizeInBytesToString(1000, false));
            Assert.Equal("1.50 MB", GlobalsCore.SizeInBytesToString(1500000, false));
            Assert.Equal("1.00 GB", GlobalsCore.SizeInBytesToString(1UL << 30, true));
            Assert.Equal("2.00 TB", GlobalsCore.SizeInBytesToString(2000000000000, false));
        }
    }
}
