/*
 * Start screen that binds to a shared view model and shows the dragged path while a valid drag
 * hovers over the app. On WPF, the open-folder button uses one image file for all three mouse
 * states and is sized to that image's DPI-scaled size. The text grid's width follows the view's
 * width.
 */
using System.ComponentModel;
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.IoC.Tools;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.Core.ViewModels;
using Xamarin.Forms;

namespace DuplicateFinder.Core.Views
{
    public partial class StartView : ContentView
    {
        private StartView_ViewModel _viewModel;

        public StartView()
        {
            // Subscribed before InitializeComponent, so any property change raised from then on
            // reaches the handler.
            PropertyChanged += StartView_PropertyChanged;

            InitializeComponent();

            btnOpenFolder.AutomationId = "btnOpenFolder";

            _viewModel = ViewModelManager.GetStartViewViewModel();

            // The aggregator passes the dragged path as the string argument.
            UIEventAggregator.DragEnterWithValidPath +=
                DragEnterWithValidPath;
            UIEventAggregator.DragLeaveWithValidPath +=
                DragLeaveWithValidPath;

            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = _viewModel;

            if (Device.RuntimePlatform == "WPF")
            {
                FileImageSource imageSource =
                    (FileImageSource) ImageSource.FromFile(GlobalsCore.ResourceDirectory +
                                                           ImageNames.StartViewBtnOpenFolder);
                btnOpenFolder.MouseStatesImage.Default =
                    imageSource;
                btnOpenFolder.MouseStatesImage.MouseOver =
                    imageSource;
                btnOpenFolder.MouseStatesImage.MouseDown =
                    imageSource;

                // The size comes from the same file as the image, so the button matches the image
                // at the current DPI.
                Size imageSize =  DependencyService.Get<IImageTools>().getDPIScaledSize(GlobalsCore.ResourceDirectory +
                                                                                        ImageNames.StartViewBtnOpenFolder);

                btnOpenFolder.WidthRequest = imageSize.Width;
                btnOpenFolder.HeightRequest = imageSize.Height;
            }
        }

        private void DragLeaveWithValidPath(object sender, string e)
        {
            // Clearing the label hides the path once the drag leaves.
            lblValidPath.Text = "";
        }

        private void DragEnterWithValidPath(object sender, string e)
        {
            // Brings the main window forward so the path is visible during the drag.
            DependencyService.Get<IWPFMainWindow>().Activate();
            lblValidPath.Text = e;
        }

        private void StartView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Width")
            {
                // For example, a width of 900 gives the text grid 300.
                gridTexts.WidthRequest = Width / 3;
            }
        }
    }
}
