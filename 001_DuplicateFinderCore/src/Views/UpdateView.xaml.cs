/*
 * Shows a found update, downloads it with a progress display, then installs it and asks the
 * program to close. The constructor gets a view model for the given UpdateInfo, subscribes to its
 * DownloadComplete event and makes it the binding context. The main button's caption serves as the
 * state: the download caption starts the download, and once the download completes the install
 * caption triggers installation. Only on WPF are the buttons wired to commands here, and the
 * bottom box view's color follows the button's hover and press states.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.Core.ViewModels;
using System.ComponentModel;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.IoC.Tools;

namespace DuplicateFinder.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateView : ContentView
    {
        UpdateInfo _updateInfo;
        UpdateView_ViewModel _viewModel;

        public UpdateView(UpdateInfo UpdateInfo)
        {
            InitializeComponent();

            _updateInfo = UpdateInfo;
            _viewModel = ViewModelManager.GetUpdateViewViewModel(_updateInfo);
            // Subscribed before any download can start, so the completion handler always sees the
            // result.
            _viewModel.DownloadComplete += _viewModel_DownloadComplete;
            BindingContext = _viewModel;

            //init
            imgUpdateFound.Source = ImageSource.FromFile(Helpers.GlobalsCore.ResourceDirectory + ImageNames.ResultViewImgSuccess);
            radialProgress.IsVisible = false;
            lblDownloadedBytes.IsVisible = false;
            // Shows the size of the new file, formatted; it is hidden once downloading begins.
            lblFileSize.Text = Helpers.GlobalsCore.SizeInBytesToString(UpdateInfo.NewFileSize, true);

            //platform specific
            if (Device.RuntimePlatform == "WPF")
            {
                // On other platforms these handlers and commands are not attached by this
                // constructor.
                this.btnCancel.PropertyChanged += Btn_PropertyChanged;
                this.btnCancel.Command = new Command(this.btnCancelClicked);

                this.btnMain.PropertyChanged += Btn_PropertyChanged;
                this.btnMain.Command = new Command(this.btnMainClicked);

                //btnMain width equals to image width
                Size imageSize = DependencyService.Get<IImageTools>().getDPIScaledSize(Helpers.GlobalsCore.ResourceDirectory + ImageNames.ResultViewImgSuccess);
                // Sizes the main button to the DPI-scaled width of the success image.
                btnMain.WidthRequest = imageSize.Width;
                // The bottom box starts in the button's default color.
                boxViewBottom.Color = btnMain.BackgroundColors.Default;
                boxViewBottom.BackgroundColor = boxViewBottom.Color;
            }
        }

        private void _viewModel_DownloadComplete(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // Set first and then overwritten on failure; only a successful, uncancelled download
            // re-enables the main button with the install caption.
            lblSatus.Text = AppStrings.UpdateView_DownloadComplete;

            //error ?
            if (e.Error != null && !e.Cancelled)
            {
                lblSatus.Text = e.Error.Message;
            }
            else if (!e.Cancelled)
            {
                btnMain.IsEnabled = true;
                btnMain.Caption = AppStrings.UpdateView_InstallUpdate;
            }
        }

        void btnCancelClicked()
        {
            // Not awaited, so the start view is shown at once.
            _viewModel.CancelDownloadAsync();
            Helpers.GlobalsCore.MainPage.ShowStartView(this );
        }

        void btnMainClicked()
        {
            // Compares the caption with AppStrings texts, so those texts must stay distinct for
            // the states to be told apart.
            if (btnMain.Caption == AppStrings.UpdateView_DownloadNow)
            {
                // Disabled so a second click cannot start another download; DownloadComplete
                // re-enables it on success.
                btnMain.IsEnabled = false;
                btnMain.Caption = AppStrings.UpdateView_Downloading;

                lblFileSize.IsVisible = false;
                imgUpdateFound.IsVisible = false;
                radialProgress.IsVisible = true;
                lblDownloadedBytes.IsVisible = true;

                _viewModel.StartDownloadAsync();
            }
            else if (this.btnMain.Caption == AppStrings.UpdateView_InstallUpdate)
            {
                this._viewModel.InstallUpdate();
                // Requests program close with code 0 once installation has been started.
                EventAggregator.Invoke_RequestCloseProgram(this, 0);
            }
        }

        /// <summary>
        /// Anim
        /// </summary>
        void Btn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Attached to both buttons, yet the colors always come from btnMain, so hovering
            // Cancel also tints the box with the main button's colors.
            Controls.XDesktopButton btn = (sender as Controls.XDesktopButton);

            if (e.PropertyName == "CurrentButtonState")
            {
                if (btn.CurrentButtonState == Controls.ButtonStates.MouseOver)
                {
                    boxViewBottom.Color = btnMain.BackgroundColors.MouseOver;
                }
                if (btn.CurrentButtonState == Controls.ButtonStates.MouseDown)
                {
                    this.boxViewBottom.Color = btnMain.BackgroundColors.MouseDown;
                }
                if (btn.CurrentButtonState == Controls.ButtonStates.Default)
                {
                    this.boxViewBottom.Color = btnMain.BackgroundColors.Default;
                }
            }
        }
    }
}
