/*
 * Shows the progress of duplicate removal, bound to the given view model, and starts that removal
 * as soon as it is built. On WPF it wires the cancel command and recolours the bottom strip from
 * application resources as the cancel or close button is hovered, pressed or released. Width
 * changes resize the text grid, and a public animation slides the content so the radial progress
 * sits at the view's centre.
 */
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.ViewModels;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DuplicateFinder.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CleaningProgressView : ContentView
    {
        private CleaningProgressView_ViewModel viewModel_;

        #region Constructors

        public CleaningProgressView(CleaningProgressView_ViewModel ViewModel)
        {
            this.PropertyChanged += CleaningProgressView_PropertyChanged;
            viewModel_ = ViewModel;
            // The binding context is set before InitializeComponent, so the XAML bindings resolve
            // against the view model.
            BindingContext = viewModel_;
            InitializeComponent();
            this.BackgroundColor = Color.Transparent;
            if (Xamarin.Forms.Device.RuntimePlatform == "WPF")
            {
                btnCancel.PropertyChanged += Btn_PropertyChanged;
                btnCancel.Command = new Command(CancelClicked);
                btnClose.PropertyChanged += Btn_PropertyChanged;
                boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
            }
            // Removal starts only after the WPF button wiring, so creating the view launches the
            // work.
            viewModel_.StartRemovalOfDuplicates();
        }

        #endregion Constructors

        #region Events

        private void CleaningProgressView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Width")
            {
                // For example, a width of 900 makes the text grid 300 wide.
                gridTexts.WidthRequest = this.Width / 3;
            }
        }

        private void Btn_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other senders, and states other than the three below, leave the colour unchanged.
            XDesktopButton _sender = sender as XDesktopButton;
            if (_sender != null)
            {
                if (e.PropertyName == "CurrentButtonState")
                {
                    if (_sender.CurrentButtonState == ButtonStates.MouseOver)
                        boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseOver"];
                    if (_sender.CurrentButtonState == ButtonStates.MouseDown)
                        boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_MouseDown"];
                    if (_sender.CurrentButtonState == ButtonStates.Released)
                        boxViewBottom.Color = (Color)Application.Current.Resources["BoxViewBottom_Color_Default"];
                }
            }
        }

        #endregion Events

        #region Methods

        private void CancelClicked()
        {
            // A null view model or a false result keeps the Cancel button showing.
            if (viewModel_?.StartCancel() ?? false)
            {
                btnCancel.IsVisible = false;
                lblCanceling.IsVisible = true;
            }
        }

        public Task DoMoveLeftAnimation()
        {
            // Width 800 with the radial at X 100 and 200 wide: its centre is 200, so the content
            // moves 400 − 200 = 200 to the right.
            double MoveTo = this.Width / 2 - (radialProgress.X + radialProgress.Width / 2);
            return contentGrid.TranslateTo(MoveTo, 0, 350, Easing.SinInOut);
        }

        #endregion Methods
    }
}
