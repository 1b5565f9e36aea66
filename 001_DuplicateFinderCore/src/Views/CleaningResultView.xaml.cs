/*
 * Shows the result of a cleaning run and, once external checks have finished, reveals their panel
 * and the buy button. The constructor binds the given view model and builds the XAML; on WPF it
 * also ties the bottom bar's color to the hover and press state of three buttons. Each layout pass
 * either shows the finished checks at once or waits for the completion event. DoMoveRightAnimation
 * hides the content and slides the grid to the right, returning the animation task.
 */
using System;
using System.Threading.Tasks;
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CleaningResultView : ContentView
    {
        private CleaningResultView_ViewModel viewModel_;

        public CleaningResultView(CleaningResultView_ViewModel viewModel)
        {
            LayoutChanged += CleaningResultView_LayoutChanged;
            viewModel_ = viewModel;

            // Set before InitializeComponent, so the bindings built from the XAML already have the
            // view model as their context.
            BindingContext = viewModel_;

            InitializeComponent();

            BackgroundColor = Color.Transparent;

            // The button-state coloring and the file-based success image are set up only on the
            // WPF platform.
            if (Device.RuntimePlatform == "WPF")
            {
                btnBack.PropertyChanged += Btn_PropertyChanged;
                btnClose.PropertyChanged += Btn_PropertyChanged;
                btnBuy.PropertyChanged += Btn_PropertyChanged;

                boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];

                imgDone.Source = ImageSource.FromFile(GlobalsCore.ResourceDirectory + ImageNames.ResultViewImgSuccess);
            }
        }

        /// <summary>
        /// Runs on every layout pass. If checks are still running, the handler is subscribed once;
        /// it unsubscribes when it runs. If checks finished, the result is shown at once; a null
        /// manager makes the comparison false and only subscribes.
        /// </summary>
        private void CleaningResultView_LayoutChanged(object sender, EventArgs e)
        {
            if (ModelManager.ExternalCheckModulManager?.IsRunning == false)
            {
                // The handler does not read the flag, so a canceled run is shown the same way as a
                // completed one.
                ExternalChecksCompleted(this, !ModelManager.ExternalCheckModulManager.IsCanceled);
                return;
            }

            // Removing before adding keeps at most one subscription, even though layout passes
            // happen many times.
            ModelEventAggregator.ExternalChecksCompleted -= ExternalChecksCompleted;
            ModelEventAggregator.ExternalChecksCompleted += ExternalChecksCompleted;
        }

        void ExternalChecksCompleted(object sender, bool e)
        {
            // Unsubscribing first means one completion event places the panel once.
            ModelEventAggregator.ExternalChecksCompleted -= ExternalChecksCompleted;
            Device.BeginInvokeOnMainThread(() =>
            {
                var viewBounds = new Rectangle();
                viewBounds.X = 0;
                // For example, a stackLayoutLeft.Y of 40 and a top margin of 10 give Y = 30, and a
                // width of 200 with side margins of 5 and 5 gives 210.
                viewBounds.Y = stackLayoutLeft.Y - externalChecksView.Margin.Top;
                viewBounds.Width = externalChecksView.Width + externalChecksView.Margin.Left + externalChecksView.Margin.Right;
                viewBounds.Height = externalChecksView.Height + externalChecksView.Margin.Bottom + externalChecksView.Margin.Top;

                // With no flags, the bounds are read as absolute units rather than as proportions
                // of the layout.
                externalChecksView.SetValue(AbsoluteLayout.LayoutFlagsProperty, AbsoluteLayoutFlags.None);
                externalChecksView.SetValue(AbsoluteLayout.LayoutBoundsProperty, viewBounds);
                externalChecksView.IsVisible = true;
                btnBuy.IsVisible = true;
            });
        }

        void Btn_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var btn = sender as XDesktopButton;
            // Only CurrentButtonState changes from XDesktopButton senders recolor the bar, and
            // other states leave the color as it is.
            if (btn != null && e.PropertyName == nameof(XDesktopButton.CurrentButtonState))
            {
                if (btn.CurrentButtonState == ButtonStates.MouseOver)
                {
                    boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseOver"];
                }
                else if (btn.CurrentButtonState == ButtonStates.MouseDown)
                {
                    boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseDown"];
                }
                else if (btn.CurrentButtonState == ButtonStates.Normal)
                {
                    boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
                }
            }
        }

        public Task DoMoveRightAnimation()
        {
            // The resource must be a double here, because .Value is read without a null check.
            var margin = Application.Current.Resources["StartView_BtnOpenFolderMargin"] as double?;
            // For example, a margin of 20 and an image width of 100 give a distance of 70.
            var distance = margin.Value + imgDone.Width / 2;

            Device.BeginInvokeOnMainThread(() =>
            {
                externalChecksView.IsVisible = false;
                stackLayoutLeft.IsVisible = false;
                btnBuy.IsVisible = false;

                btnBack.IsVisible = false;
                btnClose.IsVisible = false;
                boxViewBottom.IsVisible = false;
            });

            // The hiding is posted to the main thread, so it may run before or after the 350 ms
            // slide starts; the returned task ends when the slide ends.
            return contentGrid.TranslateTo(distance, 0, 350, Easing.SinInOut);
        }
    }
}
