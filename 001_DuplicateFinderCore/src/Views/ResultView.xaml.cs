/*
 * Shows the result of a duplicate search, driven by a view model that it binds to and listens to.
 * The constructor gets the view model, subscribes to its property changes, sets up the controls
 * and starts the data load. Count and size changes are posted to the main thread, where they
 * update labels and the continue button. On WPF, three buttons recolor a bottom box as their hover
 * or press state changes. DoMoveRightAnimation hides the surrounding controls and slides the
 * success image right.
 */
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC.Tools;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.Core.ViewModels;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResultView : ContentView
    {
        private ResultView_ViewModel viewModel_;

        public ResultView()
        {
            InitializeComponent();

            viewModel_ = ViewModelManager.GetResultViewViewModel();
            this.BindingContext = viewModel_;

            // Subscribing before UpdateDataAsync starts lets the view see the property changes
            // that the load raises.
            viewModel_.PropertyChanged += ViewModel_PropertyChanged;

            InitControls();

            // The returned task is not awaited, so the constructor returns before loading
            // finishes, and results arrive only through PropertyChanged.
            viewModel_.UpdateDataAsync();
        }

        private void InitControls()
        {
            imgSuccess.Source = ImageSource.FromFile(GlobalsCore.ResourceDirectory + ImageNames.ResultViewImgSuccess);

            if (Device.RuntimePlatform == "WPF")
            {
                // Only the width of the DPI-scaled image size is used below, to make the continue
                // button as wide as the success image.
                var imgSuccessSize = DependencyService.Get<IImageTools>().getDPIScaledSize(GlobalsCore.ResourceDirectory + ImageNames.ResultViewImgSuccess);

                btnBack.PropertyChanged += Btn_PropertyChanged;
                btnClose.PropertyChanged += Btn_PropertyChanged;
                btnContinue.PropertyChanged += Btn_PropertyChanged;

                btnContinue.WidthRequest = imgSuccessSize.Width; 

                boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
                // BackgroundColor is copied from Color only here; Btn_PropertyChanged later
                // changes Color alone.
                boxViewBottom.BackgroundColor = boxViewBottom.Color;
            }
        }

        /// <summary>
        /// Returns null instead of a task when the margin resource is not a double, so callers must
        /// check before awaiting.
        /// </summary>
        public Task DoMoveRightAnimation()
        {
            var btnFolderMargin_ = Application.Current.Resources["StartView_BtnOpenFolderMargin"] as double?;
            if (btnFolderMargin_ != null)
            {
                var btnFolderMargin = (double)(btnFolderMargin_);

                // For an image 200 wide and a margin of 20, the image moves 200 / 2 + 20 = 120
                // units right.
                var lengthToMove = imgSuccess.Width / 2 + btnFolderMargin;

                // Hiding is queued to the main thread, while the 350 ms translation below starts
                // at once.
                Device.BeginInvokeOnMainThread(() =>
                {
                    stackLayoutLeft.IsVisible = false;
                    btnBack.IsVisible = false;
                    btnClose.IsVisible = false;
                    btnContinue.IsVisible = false;
                    boxViewBottom.IsVisible = false;

                });

                return imgSuccess.TranslateTo(lengthToMove, 0, 350, Easing.SinInOut);
            }

            return null;
        }

        /// <summary>
        /// Maps each of three button states to a color resource; any other state leaves the current
        /// color.
        /// </summary>
        private void Btn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var btn = sender as XDesktopButton;

            if ((btn != null) && (e.PropertyName == nameof(btn.CurrentButtonState)))
            {
                if (btn.CurrentButtonState == ButtonStates.MouseOver)
                {
                    boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseOver"];
                }

                if (btn.CurrentButtonState == ButtonStates.MouseDown)
                {
                    boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseDown"];
                }

                if (btn.CurrentButtonState == ButtonStates.Default)
                {
                    boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
                }
            }
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(viewModel_.TotalCountFound):

                    // Label and button updates are posted to the main thread, whichever thread
                    // raised the event.
                    Device.BeginInvokeOnMainThread(() =>
                    {

                        if (viewModel_.TotalCountFound > 0)
                        {
                            lblTotalDuplicatesCount.Text = string.Format(AppStrings.ResultView_DuplicatesFound, viewModel_.TotalCountFound);
                            // The continue button is only ever shown here; the no-duplicates
                            // branch does not hide it.
                            btnContinue.IsVisible = true;
                        }
                        else
                        {
                            lblTotalDuplicatesCount.Text = AppStrings.ResultView_NoDuplicatesFound;
                        }
                    });

                break;
                case nameof(viewModel_.TotalSizeFound):
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The size label is hidden when the total size found is zero.
                        lblTotalSizeFound.IsVisible = viewModel_.TotalSizeFound != 0;
                    });
                break;
            }
        }
    }
}
