/*
 * Shows a check box drawn from a border, and flips its Checked flag when the mouse button is
 * released over that border. Each change of Checked, IsEnabled or hover becomes a named visual
 * state on the border. The nested Images object holds two image paths, one for the selected look
 * and one for the unselected look, and every control gets its own instance from the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DuplicateFinder.WPF.Controls
{
    public partial class AdvancedCheckBox : UserControl
    {
        /// <summary>
        /// Holds the two image paths as dependency properties so XAML can bind or set them; both
        /// default to null.
        /// </summary>
        public class Images : DependencyObject
        {
            public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Selected", typeof(string), typeof(Images), new PropertyMetadata(null));

            public static readonly DependencyProperty UnCheckedProperty = DependencyProperty.Register("UnSelected", typeof(string), typeof(Images), new PropertyMetadata(null));

            public string Selected
            {
                get
                {
                    return (string)GetValue(CheckedProperty);
                }
                set
                {
                    SetValue(CheckedProperty, value);
                }
            }

            public string UnSelected
            {
                get
                {
                    return (string)GetValue(UnCheckedProperty);
                }
                set
                {
                    SetValue(UnCheckedProperty, value);
                }
            }
        }

        /// <summary>
        /// The registered name is "Checked", which is the name OnPropertyChanged matches on; the
        /// default is unchecked.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("Checked", typeof(bool), typeof(AdvancedCheckBox), new PropertyMetadata(false));

        public static readonly DependencyProperty CheckBoxImagesProperty = DependencyProperty.Register("Backgrounds", typeof(Images), typeof(AdvancedCheckBox));

        public bool Checked
        {
            get
            {
                return (bool)GetValue(StateProperty);
            }
            set
            {
                SetValue(StateProperty, value);
            }
        }

        public Images Backgrounds
        {
            get
            {
                return (Images)GetValue(CheckBoxImagesProperty);
            }
            set
            {
                SetValue(CheckBoxImagesProperty, value);
            }
        }

        public AdvancedCheckBox()
        {
            // Set per instance before the markup loads, so setting Selected or UnSelected on one
            // control cannot change another; a reference default in the metadata would be one
            // object shared by every control.
            Backgrounds = new Images();
            InitializeComponent();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // Matches on registered property names, so renaming a registration silently stops its
            // state switch.
            switch (e.Property.Name)
            {
                case "IsEnabled":
                    {
                        string stateName = IsEnabled ? "Normal" : "DisabledColor";
                        VisualStateManager.GoToElementState(border, stateName, true);
                        break;
                    }
                case "Checked":
                    {
                        string stateName = Checked ? "CheckedState" : "UnCheckedState";
                        VisualStateManager.GoToElementState(border, stateName, true);
                        break;
                    }
            }
        }

        /// <summary>
        /// Serves both enter and leave by reading IsMouseOver instead of the event type; while
        /// disabled no hover state is applied.
        /// </summary>
        private void border_MouseEvent(object sender, MouseEventArgs e)
        {
            if (IsEnabled)
            {
                string stateName = border.IsMouseOver ? "MouseEnter" : "MouseLeave";
                VisualStateManager.GoToElementState(border, stateName, true);
            }
        }

        private void border_MousePress(object sender, MouseButtonEventArgs e)
        {
            // Only the release toggles, so one press and release flips Checked once; the change
            // then reaches OnPropertyChanged, which moves the border to the checked or unchecked
            // state.
            if (e.ButtonState == MouseButtonState.Released && IsEnabled)
            {
                Checked = !Checked;
            }
        }
    }
}
