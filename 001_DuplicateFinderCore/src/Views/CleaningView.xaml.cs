/*
 * Shows the cleaning screen, bound to a view model from ViewModelManager, and keeps the clean
 * button's description in step with the selected item count and size. On WPF it also hooks the
 * back, close and clean buttons so that their hover and press states recolor one shared bottom box
 * view. On WPF the close button also raises a program-close request through EventAggregator.
 */
using System.ComponentModel;
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CleaningView : ContentView
    {
        /// <summary>
        /// The same object is set as BindingContext; the property-changed handler reads the
        /// selection values from here.
        /// </summary>
        CleaningView_ViewModel viewModel_ = null;


        public CleaningView()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            viewModel_ = ViewModelManager.GetCleaningViewViewModel(true);
            BindingContext = viewModel_;
            // The handler runs once by hand before subscribing, so the description matches the
            // current selection even if SelectedCount never changes later.
            ViewModel_PropertyChanged(viewModel_, new PropertyChangedEventArgs(nameof(CleaningView_ViewModel.SelectedCount)));
            viewModel_.PropertyChanged += ViewModel_PropertyChanged;

            InitControls();
        }


        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CleaningView_ViewModel.SelectedCount))
            {
                // Zero shows the empty text, one shows only the size, and more shows the count, a
                // newline, then the size; for 3 items the description has two lines.
                if (viewModel_.SelectedCount == 0)
                {
                    btnClean.Description = AppStrings.CleaningView_BtnMain_DescriptionEmpty;
                }
                else if (viewModel_.SelectedCount == 1)
                {
                    btnClean.Description = string.Format(AppStrings.CleaningView_BtnMain_DescriptionSize,
                        Helpers.GlobalsCore.SizeInBytesToString(viewModel_.SelectedSize, true));
                }
                else
                {
                    string newDescription = string.Format(AppStrings.CleaningView_BtnMain_DescriptionCount, viewModel_.SelectedCount);
                    newDescription += "\n" + string.Format(AppStrings.CleaningView_BtnMain_DescriptionSize, Helpers.GlobalsCore.SizeInBytesToString(viewModel_.SelectedSize, true));
                    btnClean.Description = newDescription;
                }
            }
        }


        void InitControls()
        {
            // On other platforms no button handlers are attached, so the bottom box view keeps
            // whatever the XAML gives it.
            if (Device.RuntimePlatform == "WPF")
            {
                btnBack.PropertyChanged += Btn_PropertyChanged;

                btnClose.PropertyChanged += Btn_PropertyChanged;
                btnClose.Command = new Command(() =>
                {
                    EventAggregator.Invoke_RequestCloseProgram(this, 0);
                });

                btnClean.PropertyChanged += Btn_PropertyChanged;

                boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
                // Both colors start equal, but later hover and press changes set only Color.
                boxViewBottom.BackgroundColor = boxViewBottom.Color;
            }
        }


        /// <summary>
        /// All three buttons share this handler, so whichever button changes state recolors the
        /// bar. Senders that are not XDesktopButton, and states other than the three checked, leave
        /// the color unchanged.
        /// </summary>
        void Btn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            XDesktopButton currentButton = sender as XDesktopButton;
            if (currentButton != null)
            {
                if (e.PropertyName == nameof(XDesktopButton.CurrentButtonState))
                {
                    if (currentButton.CurrentButtonState == Controls.ButtonStates.MouseOver)
                    {
                        boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseOver"];
                    }
                    else if (currentButton.CurrentButtonState == Controls.ButtonStates.MouseDown)
                    {
                        boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseDown"];
                    }
                    else if (currentButton.CurrentButtonState == Controls.ButtonStates.Default)
                    {
                        boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
                    }
                }
            }
        }
    }
}
