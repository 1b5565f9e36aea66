using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DuplicateFinder.Core.Tests
{
    /// <summary>
    /// Stands in for the platform part of Xamarin.Forms (the WPF platform in the program): work
    /// for the main thread runs in order on a thread of its own, as on WPF's dispatcher;
    /// animations are off; the platform is named "Test" (the close probe sets "WPF"), so the views take their non-WPF branches.
    /// </summary>
    class TestPlatform : IPlatformServices, ISystemResourcesProvider
    {
        readonly BlockingCollection<Action> mainQueue_ = new BlockingCollection<Action>();
        readonly Thread main_;

        public TestPlatform()
        {
            main_ = new Thread(() =>
            {
                foreach (var action in mainQueue_.GetConsumingEnumerable())
                {
                    try { action(); }
                    catch (Exception ex) { Console.Error.WriteLine(ex); }
                }
            }) { IsBackground = true };
            main_.Start();
        }

        class StillTicker : Ticker
        {
            public override bool SystemEnabled => false;
            protected override void EnableTimer() { }
            protected override void DisableTimer() { }
        }

        public bool IsInvokeRequired => Thread.CurrentThread != main_;
        public string RuntimePlatform { get; set; } = "Test";
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        public void BeginInvokeOnMainThread(Action action) => mainQueue_.Add(action);
        public Ticker CreateTicker() => new StillTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) =>
            string.Concat(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) { }
        public void StartTimer(TimeSpan interval, Func<bool> callback) { }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The file preview the cleaning view asks for; the program's comes from the Windows shell.
    /// </summary>
    class NoPreview : IFilePreviewImage
    {
        public Task<ImageSource> GetImageSource(string FilePath) => Task.FromResult<ImageSource>(null);
    }

    static class TestApp
    {
        static App app_;

        /// <summary>
        /// Sets up the platform, registers the services as the WPF head does, and starts the core
        /// App once for all tests.
        /// </summary>
        public static App Start()
        {
            if (app_ == null)
            {
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                var platform = new TestPlatform();
                Device.PlatformServices = platform;
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
                DependencyService.Register<IFileSystemHelper, WPF.IoC.FileSystemHelper>();
                DependencyService.Register<IFilePreviewImage, NoPreview>();
                app_ = new App();
                // The start view comes through the main thread's queue; tests begin once it shows.
                WaitUntil(() => GlobalsCore.MainPage.CurrentView != null);
            }
            return app_;
        }

        public static void WaitUntil(Func<bool> condition, int timeoutMs = 30000)
        {
            var end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// A new folder with the given files (relative path, size, content seed; equal seeds and
        /// sizes give equal content), written oldest first in the order given.
        /// </summary>
        public static string MakeFolder(params (string path, int size, int seed)[] files)
        {
            var dir = Path.Combine(Path.GetTempPath(), "dfcore_" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            var time = DateTime.Now.AddHours(-files.Length);
            foreach (var (path, size, seed) in files)
            {
                var full = Path.Combine(dir, path);
                Directory.CreateDirectory(Path.GetDirectoryName(full));
                var data = new byte[size];
                new Random(seed).NextBytes(data);
                File.WriteAllBytes(full, data);
                File.SetLastWriteTime(full, time = time.AddMinutes(1));
            }
            return dir;
        }

        /// <summary>
        /// Starts a search on the main thread, as the start view does, and waits for the result view.
        /// </summary>
        public static void Search(string dir)
        {
            var view = Start().MainPage is MainPage page ? page.CurrentView : null;
            Device.BeginInvokeOnMainThread(() => Start().StartDuplicateSearch(dir));
            WaitUntil(() => GlobalsCore.MainPage.CurrentView is Views.ResultView && GlobalsCore.MainPage.CurrentView != view);
        }
    }
}
