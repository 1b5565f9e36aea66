/*
 * Shows a progress panel bound to a view model from ViewModelManager, whose cancel command calls
 * back into this view. On WPF, the mouse state of the cancel and close buttons sets the bottom box
 * view's color from application resources. An animation slides the content so the radial progress
 * ends centered.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ProgressView : ContentView
  {
    private ViewModels.ProgressView_ViewModel viewModel_;

    public ProgressView()
      {
      InitializeComponent();
      viewModel_ = ViewModelManager.GetProgressViewViewModel();
      viewModel_.CancelCommand = new Command(BtnCancelClicked);
      BindingContext = viewModel_;
      BackgroundColor = Color.Transparent;

      if (Device.RuntimePlatform == "WPF")
        {
        btnCancel.PropertyChanged += Btn_PropertyChanged;
        btnClose.PropertyChanged += Btn_PropertyChanged;
        boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
        }

      }


    public Task DoMoveLeftAnimation()
      {
      uint length = 350;
      // Moves the radial progress centre to the view centre: Width 400, X 250, width 100 gives 200
      // - 300 = -100, a shift of 100 to the left.
      var translation = Width / 2 - (radialProgress.X + radialProgress.Width / 2.0);
      Device.BeginInvokeOnMainThread( () => gridTexts.IsVisible = false );
      return contentGrid.TranslateTo( translation, 0, length, Easing.SinInOut );
      }



    private void Btn_PropertyChanged( object? sender, PropertyChangedEventArgs e )
      {
      // Only CurrentButtonState changes matter; any other button state keeps the current color.
      if (sender is XDesktopButton btn && e.PropertyName == "CurrentButtonState")
        {
        if (btn.CurrentButtonState == ButtonStates.MouseOver) boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseOver"];
        if (btn.CurrentButtonState == ButtonStates.MouseDown) boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseDown"];
        if (btn.CurrentButtonState == ButtonStates.Normal) boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
        }
      }





    private void BtnCancelClicked()
      {
      // A null view model or a false StartCancel result leaves the buttons as they are.
      if (viewModel_?.StartCancel() ?? false)
        {
        btnCancel.IsVisible = false;
        lblCanceling.IsVisible = true;
        }
      }

    }

  }
