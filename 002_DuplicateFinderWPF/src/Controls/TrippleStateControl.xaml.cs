/*
 * A checkbox-like user control whose State property moves its `border` element between named
 * visual states. Backgrounds holds one image string per state in a nested Images object.
 * OnPropertyChanged turns changes to IsEnabled and State into visual-state switches. The mouse
 * handlers show hover states and toggle State on button release, but only while the control is
 * enabled.
 */
using DuplicateFinder.Core.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DuplicateFinder.WPF.Controls
{
    /// <summary>
    /// Interaction logic for TrippleStateControl.xaml
    /// </summary>
    public partial class TrippleStateControl : UserControl
    {
        #region Dependency Properties and backing fields

        /// <summary>
        /// State defaults to Selected. The registered name must stay "State" because
        /// OnPropertyChanged matches on that name.
        /// </summary>
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register("State", typeof(SelectionStates), typeof(TrippleStateControl), new PropertyMetadata(SelectionStates.Selected));
        /// <summary>
        /// No default value is registered, so the constructor supplies the instance. A metadata
        /// default would be one object shared by every control.
        /// </summary>
        public static readonly DependencyProperty CheckBoxImagesProperty = DependencyProperty.Register("Backgrounds", typeof(Images), typeof(TrippleStateControl));

        /// <summary>
        /// Usefull to handle 3 diferent states
        /// </summary>
        public SelectionStates State
        {
            get { return (SelectionStates)GetValue(StateProperty); }
            set { SetValue(StateProperty, value); }
        }


        /// <summary>
        /// Represent the image corresponding at every state of the control
        /// </summary>
        public Images Backgrounds
        {
            get { return (Images)GetValue(CheckBoxImagesProperty); }
            set { SetValue(CheckBoxImagesProperty, value); }
        }

        #endregion Dependency Properties and backing fields



        /// <summary>
        /// Constructor
        /// </summary>
        public TrippleStateControl()
        {
            // Each control gets its own Images before InitializeComponent loads the XAML content.
            this.Backgrounds = new Images();
            this.InitializeComponent();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            switch (e.Property.Name)
            {
                case nameof(IsEnabled):
                    // These names, like the State names below, must exist as visual states on
                    // `border` for the switch to take effect.
                    var state = this.IsEnabled ? "Normal" : "DisabledColor";
                    VisualStateManager.GoToElementState(border, state, true);
                    break;

                case nameof(State):
                    // The enum member name doubles as the visual state name, so
                    // SelectionStates.UnSelected goes to the state "UnSelected". Renaming an enum
                    // member means renaming its state too.
                    var target = this.State.ToString();
                    VisualStateManager.GoToElementState(border, target, true);
                    break;
            }
        }

        /// <summary>
        /// Change the material white layer color
        /// </summary>
        /// <param name="sender">The message sender</param>
        /// <param name="e">the underlying event arguement</param>
        private void border_MouseEvent(object sender, MouseEventArgs e)
        {
            if (this.IsEnabled)
            {
                // One handler serves both enter and leave. It reads IsMouseOver rather than the
                // event type to choose the state.
                string state = this.border.IsMouseOver ? "MouseEnter" : "MouseLeave";
                VisualStateManager.GoToElementState(border, state, true);
            }
        }

        /// <summary>
        /// Toggle between Unchecked and Checked
        /// If in the PartiallChecked state the faction change to Checked on release
        /// </summary>
        /// <param name="sender">The message sender</param>
        /// <param name="e">the underlying event arguement</param>
        private void border_MousePress(object sender, MouseButtonEventArgs e)
        {
            // Only a button release counts, and nothing happens while the control is disabled.
            if (e.ButtonState == MouseButtonState.Released && this.IsEnabled)
            {
                // Only Selected turns into UnSelected. Both UnSelected and PartiallySelected
                // become Selected, so a partial state always resolves to Selected.
                if (this.State == SelectionStates.Selected)
                {
                    State = SelectionStates.UnSelected;
                }
                else
                {
                    State = SelectionStates.Selected;
                }
            }
        }

        #region Nested classe

        public class Images : DependencyObject
        {
            public static readonly DependencyProperty CheckedProperty = DependencyProperty.Register("Selected", typeof(string), typeof(Images), new PropertyMetadata(null));
            public static readonly DependencyProperty UnCheckedProperty = DependencyProperty.Register("UnSelected", typeof(string), typeof(Images), new PropertyMetadata(null));
            public static readonly DependencyProperty PartiallyCheckedProperty = DependencyProperty.Register("PartiallySelected", typeof(string), typeof(Images), new PropertyMetadata(null));

            public string Selected
            {
                get { return (string)GetValue(CheckedProperty); }
                set
                {
                    SetValue(CheckedProperty, value);
                    // Set Selected first and PartiallySelected later, and the partial image is
                    // kept. Set them the other way round and only an empty partial image is
                    // filled. For example, Selected="a.png" alone leaves PartiallySelected as
                    // "a.png" too.
                    if (string.IsNullOrEmpty(this.PartiallySelected))
                    {
                        this.PartiallySelected = this.Selected;
                    }
                }
            }

            public string UnSelected
            {
                get { return (string)GetValue(UnCheckedProperty); }
                set { SetValue(UnCheckedProperty, value); }
            }

            public string PartiallySelected
            {
                get { return (string)GetValue(PartiallyCheckedProperty); }
                set { SetValue(PartiallyCheckedProperty, value); }
            }
        }

        #endregion Nested classe
    }
}
