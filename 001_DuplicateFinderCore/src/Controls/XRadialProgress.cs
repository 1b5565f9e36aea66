/*
 * Declares a view that holds a round progress bar's value and look as bindable properties. It has
 * no drawing or logic of its own, so each property only stores what its reader will use.
 */
using Xamarin.Forms;

namespace DuplicateFinder.Core.Controls
{
    /// <summary>
    /// A round progress bar, drawn by the WPF head's renderer. Value runs from 0 to 1.
    /// </summary>
    public class XRadialProgress : View
    {
        /// <summary>
        /// Defaults to 0. Nothing here clamps Value, so a value outside 0 to 1 is stored exactly as
        /// given.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(double), typeof(XRadialProgress), 0d);
        /// <summary>
        /// The bar width defaults to 5 and the font size to 14.
        /// </summary>
        public static readonly BindableProperty ProgressBarWidthProperty =
            BindableProperty.Create(nameof(ProgressBarWidth), typeof(double), typeof(XRadialProgress), 5d);
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(XRadialProgress), 14d);
        /// <summary>
        /// The text and the bar both default to white, so both need setting to show against a white
        /// background.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(XRadialProgress), Color.White);
        public static readonly BindableProperty ProgressBarColorProperty =
            BindableProperty.Create(nameof(ProgressBarColor), typeof(Color), typeof(XRadialProgress), Color.White);
        /// <summary>
        /// FontFamily defaults to null, not to an empty string, so a reader of this property must
        /// handle null.
        /// </summary>
        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(XRadialProgress), null);

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double ProgressBarWidth
        {
            get => (double)GetValue(ProgressBarWidthProperty);
            set => SetValue(ProgressBarWidthProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color ProgressBarColor
        {
            get => (Color)GetValue(ProgressBarColorProperty);
            set => SetValue(ProgressBarColorProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }
    }
}
