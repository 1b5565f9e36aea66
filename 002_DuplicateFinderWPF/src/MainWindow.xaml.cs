using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.IoC.Tools;
using DuplicateFinder.WPF.IoC;
using DuplicateFinder.WPF.IoC.Tools;
using DuplicateFinder.WPF.Renderers;
using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Animation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
// The real renderer platform has a LabelRenderer of its own.
using LabelRenderer = DuplicateFinder.WPF.Renderers.LabelRenderer;

[assembly: ExportRenderer(typeof(XDesktopButton), typeof(DesktopButtonRenderer))]
[assembly: ExportRenderer(typeof(XRadialProgress), typeof(RadialProgressRenderer))]
[assembly: ExportRenderer(typeof(XDuplicatesList), typeof(DuplicatesListRenderer))]
[assembly: ExportRenderer(typeof(XDesktopWindowTitleBar), typeof(DesktopWindowTitleBarRenderer))]
[assembly: ExportRenderer(typeof(XTrippleStateControl), typeof(TrippleStateControlRenderer))]
[assembly: ExportRenderer(typeof(Label), typeof(LabelRenderer))]

namespace DuplicateFinder.WPF
{
    /// <summary>
    /// The program's window: it hosts the Xamarin.Forms app of the core. It has no system chrome
    /// (the core draws its title bar) and fades in unless /NoFadeInAnimation is given.
    /// </summary>
    public partial class MainWindow : FormsApplicationPage
    {
        public MainWindow()
        {
            InitializeComponent();
            Forms.Init();

            // Registered before the core App loads: MainPage's Styles scale their sizes through
            // IWPFMainWindow while they load, and with /SearchPath the App asks for IWPFProcess at
            // once.
            DependencyService.Register<IFileSystemHelper, FileSystemHelper>();
            DependencyService.Register<IUpdater, Updater>();
            DependencyService.Register<IExternalCheckModuleManager, ExternalCheckModuleManager>();
            DependencyService.Register<IFolderPicker, FolderPicker>();
            DependencyService.Register<IFilePreviewImage, FilePreviewImage>();
            DependencyService.Register<IWPFMainWindow, WPFMainWindow>();
            DependencyService.Register<IWPFProcess, WPFProcess>();
            DependencyService.Register<ILogger, Logger>();
            DependencyService.Register<IImageTools, ImageTools>();

            // An elevated copy gets its launcher's place and size, so it opens where that one stood.
            var args = GlobalsCore.CommandLineArgs;
            if (args.StartPos.Width != -1 && args.StartPos.Height != -1)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = args.StartPos.Width;
                Top = args.StartPos.Height;
            }
            if (args.StartSize.Width > 0 && args.StartSize.Height > 0)
            {
                Width = args.StartSize.Width;
                Height = args.StartSize.Height;
            }
            if (!args.NoFadeInAnimation)
            {
                Opacity = 0;
            }

            LoadApplication(new DuplicateFinder.App());
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (!GlobalsCore.CommandLineArgs.NoFadeInAnimation)
            {
                BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(500)));
            }
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Events.EventAggregator.Invoke_WindowSizeChanged(this, e);
        }

        /// <summary>
        /// The one folder being dragged, or null for anything else (files, several items).
        /// </summary>
        private static string GetDraggedFolder(DragEventArgs e)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is string[] paths && paths.Length == 1 && Directory.Exists(paths[0]))
            {
                return paths[0];
            }
            return null;
        }

        private void Window_DragEnter(object sender, DragEventArgs e)
        {
            Window_DragOver(sender, e);
            var folder = GetDraggedFolder(e);
            if (folder != null)
            {
                UIEventAggregator.Invoke_DragEnterWithValidPath(this, folder);
            }
        }

        private void Window_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = GetDraggedFolder(e) != null ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private void Window_DragLeave(object sender, DragEventArgs e)
        {
            var folder = GetDraggedFolder(e);
            if (folder != null)
            {
                UIEventAggregator.Invoke_DragLeaveWithValidPath(this, folder);
            }
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            var folder = GetDraggedFolder(e);
            if (folder != null)
            {
                // WPF sends no DragLeave after a drop, so the start view is told the drag ended.
                UIEventAggregator.Invoke_DragLeaveWithValidPath(this, folder);
                UIEventAggregator.Invoke_DropWithValidPath(this, folder);
            }
        }
    }
}
