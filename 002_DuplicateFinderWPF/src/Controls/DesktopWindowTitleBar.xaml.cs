/*
 * Builds the custom title bar for the application's main window. The control binds to its own
 * Title and Icon properties. It gives the close button a command, three mouse-state images and a
 * size taken from its image file. Dragging the bar moves Application.Current.MainWindow, and
 * double-clicking it switches that window between maximized and normal, whichever window hosts the
 * control.
 */
using DuplicateFinder.WPF.Commands;
using DuplicateFinder.WPF.Events;
using DuplicateFinder.WPF.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DuplicateFinder.WPF.Controls
{
    public partial class DesktopWindowTitleBar : UserControl
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DesktopWindowTitleBar));
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(DesktopWindowTitleBar));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public DesktopWindowTitleBar()
        {
            // The control is its own data context, so XAML bindings to Title and Icon resolve
            // against these dependency properties.
            DataContext = this;

            InitializeComponent();

            // btnClose and lblTitle exist only after InitializeComponent has run, so these
            // assignments must come after it.
            btnClose.CommandMouseClick = new CloseApplicationCommand();
            GlobalsWPF.MouseStateImages closeImages = GlobalsWPF.getImagesFromResources(WPF.Resources.ImageNames.BtnClose);
            btnClose.MouseStatesImage.Default = closeImages.Default;
            btnClose.MouseStatesImage.MouseOver = closeImages.MouseOver;
            btnClose.MouseStatesImage.MouseDown = closeImages.MouseDown;
            // The button's width and height are what getDPIScaledSize returns for the same file
            // the close images come from.
            Xamarin.Forms.Size size = new IoC.Tools.ImageTools().getDPIScaledSize(Core.Helpers.GlobalsCore.ResourceDirectory + WPF.Resources.ImageNames.BtnClose);
            btnClose.Width = size.Width;
            btnClose.Height = size.Height;
            lblTitle.Foreground = new SolidColorBrush(Colors.White);
            lblTitle.FontSize = 16;

            Icon = GlobalsWPF.getImageFromResources(WPF.Resources.ImageNames.AppTitle);
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left button is held, so presses of other buttons are
            // ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                Application.Current.MainWindow.DragMove();
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Every state other than Maximized, including Minimized, is switched to Maximized.
            if (Application.Current.MainWindow.WindowState == WindowState.Maximized)
            {
                Application.Current.MainWindow.WindowState = WindowState.Normal;
            }
            else
            {
                Application.Current.MainWindow.WindowState = WindowState.Maximized;
            }
        }
    }
}
