using DuplicateFinder.Core.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DuplicateFinder.WPF.Controls
{
    /// <summary>
    /// The WPF button behind XDesktopButton and the title bar's close button: caption, description
    /// and image, with a brush and an image per mouse state. Hover, press and rest are written into
    /// the element's CurrentButtonState, and a click runs CommandMouseClick.
    /// </summary>
    public partial class AdvancedButton : UserControl
    {
        public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register(nameof(Caption), typeof(string), typeof(AdvancedButton), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(nameof(Description), typeof(string), typeof(AdvancedButton), new PropertyMetadata(null, Redraw));
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(AdvancedButton));
        public static readonly DependencyProperty FontSizeCaptionProperty = DependencyProperty.Register(nameof(FontSizeCaption), typeof(double), typeof(AdvancedButton), new PropertyMetadata(16.0));
        public static readonly DependencyProperty FontSizeDescriptionProperty = DependencyProperty.Register(nameof(FontSizeDescription), typeof(double), typeof(AdvancedButton), new PropertyMetadata(12.0));
        public static readonly DependencyProperty ImageProperty = DependencyProperty.Register(nameof(Image), typeof(ImageSource), typeof(AdvancedButton), new PropertyMetadata(null, Redraw));
        /// <summary>
        /// Any change of state redraws the button; a new button starts in Default.
        /// </summary>
        public static readonly DependencyProperty CurrentStateProperty = DependencyProperty.Register(nameof(CurrentState), typeof(ButtonStates), typeof(AdvancedButton), new PropertyMetadata(ButtonStates.Default, Redraw));

        public string Caption { get => (string)GetValue(CaptionProperty); set => SetValue(CaptionProperty, value); }
        public string Description { get => (string)GetValue(DescriptionProperty); set => SetValue(DescriptionProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double FontSizeCaption { get => (double)GetValue(FontSizeCaptionProperty); set => SetValue(FontSizeCaptionProperty, value); }
        public double FontSizeDescription { get => (double)GetValue(FontSizeDescriptionProperty); set => SetValue(FontSizeDescriptionProperty, value); }

        /// <summary>
        /// Shown in every state that has no image of its own in MouseStatesImage.
        /// </summary>
        public ImageSource Image { get => (ImageSource)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
        public ButtonStates CurrentState { get => (ButtonStates)GetValue(CurrentStateProperty); set => SetValue(CurrentStateProperty, value); }

        public ICommand CommandMouseClick { get; set; }

        public ButtonStateValues<Brush> BackgroundBrushes { get; }
        public ButtonStateValues<Brush> BorderBrushes { get; }
        public ButtonStateValues<Brush> TextBrushes { get; }
        public ButtonStateValues<ImageSource> MouseStatesImage { get; }

        private readonly XDesktopButton element_;

        public AdvancedButton()
        {
            // The state sets are built before InitializeComponent, so each is given UpdateLook
            // before the parts it draws exist.
            BackgroundBrushes = new ButtonStateValues<Brush>(UpdateLook);
            BorderBrushes = new ButtonStateValues<Brush>(UpdateLook);
            TextBrushes = new ButtonStateValues<Brush>(UpdateLook);
            MouseStatesImage = new ButtonStateValues<ImageSource>(UpdateLook);
            InitializeComponent();
            // The first draw, once InitializeComponent has created the parts.
            UpdateLook();
        }

        /// <summary>
        /// Without an element, the state stays in this control and a click passes a null command
        /// parameter.
        /// </summary>
        public AdvancedButton(XDesktopButton element) : this()
        {
            element_ = element;
        }

        /// <summary>
        /// The value for the state; a state without a value of its own shows the Default one.
        /// </summary>
        private static T For<T>(ButtonStateValues<T> values, ButtonStates state, bool isEnabled) where T : class
        {
            // Disabled wins over any mouse state: a disabled button under the mouse shows
            // Disabled, or Default when Disabled is null.
            T value = !isEnabled ? values.Disabled
                : state == ButtonStates.MouseOver ? values.MouseOver
                : state == ButtonStates.MouseDown ? values.MouseDown
                : values.Default;
            return value ?? values.Default;
        }

        private static void Redraw(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AdvancedButton)d).UpdateLook();
        }

        private void UpdateLook()
        {
            // The states are built before InitializeComponent, when there is nothing to draw yet.
            if (image == null)
                return;

            // With no brush for the state nor for Default the background turns transparent, while
            // border and text keep their current brushes.
            Background = For(BackgroundBrushes, CurrentState, IsEnabled) ?? Brushes.Transparent;
            BorderBrush = For(BorderBrushes, CurrentState, IsEnabled) ?? BorderBrush;
            Foreground = For(TextBrushes, CurrentState, IsEnabled) ?? Foreground;
            // A state with no image of its own, nor a Default one, shows Image.
            image.Source = For(MouseStatesImage, CurrentState, IsEnabled) ?? Image;
            // An empty caption or description is collapsed, so it takes no room.
            txtCaption.Visibility = string.IsNullOrEmpty(Caption) ? Visibility.Collapsed : Visibility.Visible;
            txtDescription.Visibility = string.IsNullOrEmpty(Description) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The views recolour their footers from the element's state.
        /// </summary>
        private void SetState(ButtonStates state)
        {
            CurrentState = state;
            if (element_ != null)
            {
                element_.CurrentButtonState = state;
            }
        }

        private void root_MouseEnter(object sender, MouseEventArgs e)
        {
            if (IsEnabled)
            {
                // Coming back in while the mouse is still captured, pressed and not yet released,
                // shows the pressed look again.
                SetState(IsMouseCaptured ? ButtonStates.MouseDown : ButtonStates.MouseOver);
            }
        }

        private void root_MouseLeave(object sender, MouseEventArgs e)
        {
            // Resets even when disabled, so a button disabled while under the mouse does not stay
            // lit.
            SetState(ButtonStates.Default);
        }

        private void root_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled, so a press on the button does not also move the window (title bar).
            e.Handled = true;
            if (IsEnabled)
            {
                CaptureMouse();
                SetState(ButtonStates.MouseDown);
            }
        }

        private void root_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only a press that began on this button captured the mouse, so a release after a
            // press elsewhere is ignored.
            if (!IsMouseCaptured)
                return;
            e.Handled = true;
            ReleaseMouseCapture();

            // A click counts only when the button is released over the button.
            var position = e.GetPosition(this);
            // Local coordinates, edges included: on a 100 by 40 button, (100, 40) still counts as
            // inside.
            bool inside = position.X >= 0 && position.Y >= 0 && position.X <= ActualWidth && position.Y <= ActualHeight;
            SetState(inside ? ButtonStates.MouseOver : ButtonStates.Default);

            // With no element the command gets null.
            var parameter = element_?.CommandParameter;
            // CanExecute is asked at release, not at press.
            if (inside && CommandMouseClick?.CanExecute(parameter) == true)
            {
                CommandMouseClick.Execute(parameter);
            }
        }

        private void root_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Disabling redraws with the Disabled values but leaves CurrentState as it was.
            UpdateLook();
        }
    }
}
