/*
 * Declares a Xamarin.Forms button whose look in each state (background, border and text colour,
 * and an image, for resting, mouse-over, mouse-down and disabled) is kept in ButtonStateValues
 * sets instead of in bindable properties. Each set calls back into the button that owns it, and
 * the button raises PropertyChanged under the set's name, so anything watching the button learns
 * of a change to any state value. Styles cannot write into a set directly, so AttachColor builds
 * attached colour properties whose change callback copies the new colour into one state of one
 * set. The two static classes expose those attached properties for the background and text sets.
 */
using System;
using Xamarin.Forms;

namespace DuplicateFinder.Core.Controls
{
    /// <summary>
    /// Mouse state of a desktop button. Default, Normal and Released all name the resting state.
    /// </summary>
    public enum ButtonStates { Default, MouseOver, MouseDown, Normal = Default, Released = Default }

    /// <summary>
    /// One value per button state. Each change is reported to the owner: XDesktopButton raises
    /// PropertyChanged under the name of the whole set, the WPF head's AdvancedButton redraws.
    /// </summary>
    public class ButtonStateValues<T>
    {
        /// <summary>
        /// Called after every write to any of the four slots. There is no equality check, so
        /// assigning the value a slot already holds still reports a change.
        /// </summary>
        private readonly Action changed_;
        /// <summary>
        /// The fourth slot, disabled_, has no counterpart among the ButtonStates values.
        /// </summary>
        private T default_, mouseOver_, mouseDown_, disabled_;

        /// <summary>
        /// changed must not be null: each setter invokes it unguarded and would throw
        /// NullReferenceException.
        /// </summary>
        public ButtonStateValues(Action changed)
        {
            changed_ = changed;
        }

        /// <summary>
        /// The field is stored before the callback runs, so a listener that reads Default inside
        /// the callback sees the new value.
        /// </summary>
        public T Default { get => default_; set { default_ = value; changed_(); } }
        public T MouseOver { get => mouseOver_; set { mouseOver_ = value; changed_(); } }
        public T MouseDown { get => mouseDown_; set { mouseDown_ = value; changed_(); } }
        public T Disabled { get => disabled_; set { disabled_ = value; changed_(); } }
    }

    /// <summary>
    /// A desktop button with caption and description, drawn by the WPF head's renderer, which
    /// writes the mouse state into CurrentButtonState.
    /// </summary>
    public class XDesktopButton : Button
    {
        /// <summary>
        /// Caption and Description default to empty strings, not null.
        /// </summary>
        public static readonly BindableProperty CaptionProperty =
            BindableProperty.Create(nameof(Caption), typeof(string), typeof(XDesktopButton), "");
        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(XDesktopButton), "");
        /// <summary>
        /// Both font sizes default to 0.
        /// </summary>
        public static readonly BindableProperty FontSizeCaptionProperty =
            BindableProperty.Create(nameof(FontSizeCaption), typeof(double), typeof(XDesktopButton), 0d);
        public static readonly BindableProperty FontSizeDescriptionProperty =
            BindableProperty.Create(nameof(FontSizeDescription), typeof(double), typeof(XDesktopButton), 0d);
        /// <summary>
        /// default(CornerRadius) has all four corners at 0.
        /// </summary>
        public static readonly BindableProperty AdvancedCornerRadiusProperty =
            BindableProperty.Create(nameof(AdvancedCornerRadius), typeof(CornerRadius), typeof(XDesktopButton), default(CornerRadius));
        /// <summary>
        /// Starts at rest. Normal and Released are the same value as Default, so assigning either
        /// one does not move the button out of that state.
        /// </summary>
        public static readonly BindableProperty CurrentButtonStateProperty =
            BindableProperty.Create(nameof(CurrentButtonState), typeof(ButtonStates), typeof(XDesktopButton), ButtonStates.Default);

        public XDesktopButton()
        {
            // Each set reports under its own property name, so a listener can tell which set
            // changed but not which state within it.
            BackgroundColors = new ButtonStateValues<Color>(() => OnPropertyChanged(nameof(BackgroundColors)));
            BorderColors = new ButtonStateValues<Color>(() => OnPropertyChanged(nameof(BorderColors)));
            TextColors = new ButtonStateValues<Color>(() => OnPropertyChanged(nameof(TextColors)));
            // The image set starts with null in every state until something assigns it.
            MouseStatesImage = new ButtonStateValues<FileImageSource>(() => OnPropertyChanged(nameof(MouseStatesImage)));
        }

        public string Caption
        {
            get => (string)GetValue(CaptionProperty);
            set => SetValue(CaptionProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public double FontSizeCaption
        {
            get => (double)GetValue(FontSizeCaptionProperty);
            set => SetValue(FontSizeCaptionProperty, value);
        }

        public double FontSizeDescription
        {
            get => (double)GetValue(FontSizeDescriptionProperty);
            set => SetValue(FontSizeDescriptionProperty, value);
        }

        public CornerRadius AdvancedCornerRadius
        {
            get => (CornerRadius)GetValue(AdvancedCornerRadiusProperty);
            set => SetValue(AdvancedCornerRadiusProperty, value);
        }

        public ButtonStates CurrentButtonState
        {
            get => (ButtonStates)GetValue(CurrentButtonStateProperty);
            set => SetValue(CurrentButtonStateProperty, value);
        }

        /// <summary>
        /// These are get-only and built once in the constructor, so the callbacks wired there stay
        /// attached for the button's lifetime.
        /// </summary>
        public ButtonStateValues<Color> BackgroundColors { get; }
        public ButtonStateValues<Color> BorderColors { get; }
        public ButtonStateValues<Color> TextColors { get; }
        public ButtonStateValues<FileImageSource> MouseStatesImage { get; }

        /// <summary>
        /// An attached colour that writes itself into one state of one of the button's sets, so
        /// that styles can set the colours.
        /// </summary>
        internal static BindableProperty AttachColor(string name, Type declaringType, Func<XDesktopButton, ButtonStateValues<Color>> colors, Action<ButtonStateValues<Color>, Color> set)
        {
            // The attached value is stored on the bindable object, and the callback copies each
            // new value into the set, in one direction only. A colour written straight into a set
            // is therefore not seen by the matching Get method.
            return BindableProperty.CreateAttached(name, typeof(Color), declaringType, Color.Default,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    // On a bindable that is not an XDesktopButton, the value is stored and nothing
                    // else happens. Example: setting XDesktopButtonBackgroundColors.MouseOver to
                    // Red on a button calls set(button.BackgroundColors, Red), which stores
                    // MouseOver and raises PropertyChanged named BackgroundColors.
                    if (bindable is XDesktopButton button)
                        set(colors(button), (Color)newValue);
                });
        }
    }

    /// <summary>
    /// Attached background colours of XDesktopButton, one per state.
    /// </summary>
    public static class XDesktopButtonBackgroundColors
    {
        /// <summary>
        /// The same name, "Default", is used in both classes, but the declaring type keeps the
        /// properties apart, so the background Default and the text Default are separate
        /// properties.
        /// </summary>
        public static readonly BindableProperty DefaultProperty = XDesktopButton.AttachColor("Default", typeof(XDesktopButtonBackgroundColors), b => b.BackgroundColors, (c, v) => c.Default = v);
        public static readonly BindableProperty MouseOverProperty = XDesktopButton.AttachColor("MouseOver", typeof(XDesktopButtonBackgroundColors), b => b.BackgroundColors, (c, v) => c.MouseOver = v);
        public static readonly BindableProperty MouseDownProperty = XDesktopButton.AttachColor("MouseDown", typeof(XDesktopButtonBackgroundColors), b => b.BackgroundColors, (c, v) => c.MouseDown = v);
        public static readonly BindableProperty DisabledProperty = XDesktopButton.AttachColor("Disabled", typeof(XDesktopButtonBackgroundColors), b => b.BackgroundColors, (c, v) => c.Disabled = v);

        /// <summary>
        /// Returns the attached value, which is Color.Default until something sets it, not what the
        /// set currently holds.
        /// </summary>
        public static Color GetDefault(BindableObject view) => (Color)view.GetValue(DefaultProperty);
        public static void SetDefault(BindableObject view, Color value) => view.SetValue(DefaultProperty, value);
        public static Color GetMouseOver(BindableObject view) => (Color)view.GetValue(MouseOverProperty);
        public static void SetMouseOver(BindableObject view, Color value) => view.SetValue(MouseOverProperty, value);
        public static Color GetMouseDown(BindableObject view) => (Color)view.GetValue(MouseDownProperty);
        public static void SetMouseDown(BindableObject view, Color value) => view.SetValue(MouseDownProperty, value);
        public static Color GetDisabled(BindableObject view) => (Color)view.GetValue(DisabledProperty);
        public static void SetDisabled(BindableObject view, Color value) => view.SetValue(DisabledProperty, value);
    }

    /// <summary>
    /// Attached text colours of XDesktopButton, one per state.
    /// </summary>
    public static class XDesktopButtonTextColors
    {
        /// <summary>
        /// The same pattern as the background class, but it writes into TextColors.
        /// </summary>
        public static readonly BindableProperty DefaultProperty = XDesktopButton.AttachColor("Default", typeof(XDesktopButtonTextColors), b => b.TextColors, (c, v) => c.Default = v);
        public static readonly BindableProperty MouseOverProperty = XDesktopButton.AttachColor("MouseOver", typeof(XDesktopButtonTextColors), b => b.TextColors, (c, v) => c.MouseOver = v);
        public static readonly BindableProperty MouseDownProperty = XDesktopButton.AttachColor("MouseDown", typeof(XDesktopButtonTextColors), b => b.TextColors, (c, v) => c.MouseDown = v);
        public static readonly BindableProperty DisabledProperty = XDesktopButton.AttachColor("Disabled", typeof(XDesktopButtonTextColors), b => b.TextColors, (c, v) => c.Disabled = v);

        public static Color GetDefault(BindableObject view) => (Color)view.GetValue(DefaultProperty);
        public static void SetDefault(BindableObject view, Color value) => view.SetValue(DefaultProperty, value);
        public static Color GetMouseOver(BindableObject view) => (Color)view.GetValue(MouseOverProperty);
        public static void SetMouseOver(BindableObject view, Color value) => view.SetValue(MouseOverProperty, value);
        public static Color GetMouseDown(BindableObject view) => (Color)view.GetValue(MouseDownProperty);
        public static void SetMouseDown(BindableObject view, Color value) => view.SetValue(MouseDownProperty, value);
        public static Color GetDisabled(BindableObject view) => (Color)view.GetValue(DisabledProperty);
        public static void SetDisabled(BindableObject view, Color value) => view.SetValue(DisabledProperty, value);
    }
}
