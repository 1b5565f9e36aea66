using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DuplicateFinder.WPF.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using FontWeight = System.Windows.FontWeight;

namespace DuplicateFinder.WPF.Renderers
{
  /// <summary>
  /// Shared conversions from Xamarin.Forms values to WPF values, used by the renderers here.
  /// </summary>
  public  class RendererHelpers
    {
        public static System.Windows.Media.ImageSource GetBitmap(Xamarin.Forms.FileImageSource Source)
        {
            // A null source yields null, so the caller's image is cleared. Source.File must be an
            // absolute path or URI; a relative name makes the Uri constructor throw
            // UriFormatException.
            if (Source != null)
            {
                return new BitmapImage(new Uri(Source.File));
            }

            return null;
        }

        /// <summary>
        /// Returns a brush united by parameter value
        /// </summary>
        /// <param name="color"></param>
        /// <returns>return a Brush</returns>
        public static System.Windows.Media.Brush ConvertToBrush(Xamarin.Forms.Color color)
        {
            // A default color maps to no brush when its alpha is -1 and to black otherwise. Any
            // set color converts directly.
            if (color.IsDefault)
            {
                if (color.A != -1)
                    return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);
                else
                    return null;
            }
            else
                return color.ToBrush();
        }

        /// <summary>
        /// Method converts a xamarin forms lineBreakMode to WPF TextWrapping Enum
        /// </summary>
        /// <param name="lineBreakMode">Specifies how text should wrap or be truncated when the text exceeds the available width</param>
        /// <returns>The matching WPF TextWrapping value</returns>
        public static TextWrapping ConvertToTextWrapping(Xamarin.Forms.LineBreakMode lineBreakMode)
        {
            TextWrapping result;
            switch (lineBreakMode)
            {
                case LineBreakMode.NoWrap:
                    result = TextWrapping.NoWrap;
                    break;
                // WrapWithOverflow breaks only between words, so one long word can run past the
                // edge. Every other mode, including the truncation modes, falls back to plain
                // Wrap.
                case LineBreakMode.WordWrap:
                    result = TextWrapping.WrapWithOverflow;
                    break;
                default:
                    result = TextWrapping.Wrap;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Convert from Xamarin TextAlignment enum to WPF textFormatting enum
        /// </summary>
        /// <param name="horizontalTextAlignment">Describes the alignment of text content on the horizontal axis.</param>
        /// <returns>The matching WPF TextAlignment value</returns>
        public static System.Windows.TextAlignment ConvertToTextAlignment(Xamarin.Forms.TextAlignment horizontalTextAlignment)
        {

            // Justify is returned only for values other than Start, End and Center.
            var result = System.Windows.TextAlignment.Justify;
            switch (horizontalTextAlignment)
            {
                case Xamarin.Forms.TextAlignment.Start:
                    result = System.Windows.TextAlignment.Left;
                    break;
                case Xamarin.Forms.TextAlignment.End:
                    result = System.Windows.TextAlignment.Right;
                    break;
                case Xamarin.Forms.TextAlignment.Center:
                    result = System.Windows.TextAlignment.Center;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Returns a System.Windows.FontStyle that matches the values of Xamarin.FontAttributes parameter
        /// </summary>
        /// <param name="fontAttributes"></param>
        /// <returns>Returns a WPFFontAttributes (custom struct that hold both values for WPF FontStyle abd FontWeight</returns>
        public static WPFFontAttributes ConvertToFontStyle(Xamarin.Forms.FontAttributes fontAttributes)
        {
            var styleConverter = new System.Windows.FontStyleConverter();
            var weightConverter = new System.Windows.FontWeightConverter();
            WPFFontAttributes result = default(WPFFontAttributes);
            result.Style = styleConverter.ConvertFromString("Normal") as System.Windows.FontStyle? ?? System.Windows.FontStyles.Normal;
            // Bold is tested as a flag, so it applies whether or not Italic is also set.
            if ((fontAttributes & FontAttributes.Bold) > 0)
            {
                result.Weight = weightConverter.ConvertFromString("Bold") as FontWeight? ?? System.Windows.FontWeights.Bold;
            }
            else
            {
                result.Weight = System.Windows.FontWeights.Normal;
            }

           // The switch matches exact values, so the Italic style is set when Italic is the sole
           // attribute or comes with Bold.
           switch (fontAttributes)
            {
                case FontAttributes.None:
                    result.Style = styleConverter.ConvertFromString("Normal") as System.Windows.FontStyle? ?? System.Windows.FontStyles.Normal;
                    break;
                case FontAttributes.Italic:
                case FontAttributes.Bold | FontAttributes.Italic:
                    result.Style = styleConverter.ConvertFromString("Italic") as System.Windows.FontStyle? ?? System.Windows.FontStyles.Italic;
                    break;
            }

            return result;
        }


        /// <summary>
        /// Gets Font From Resources path
        /// </summary>
        /// <param name="FamilyName">Font Familly</param>
        /// <returns>Font path in the resources</returns>
        public static System.Windows.Media.FontFamily GetFontFamilyFromResources(string FamilyName)
        {
            // The base pack URI points at the application's Resources/Fonts folder. "./#" plus the
            // name picks that family from the font files there; for example, "Roboto" gives
            // "./#Roboto". The font files must be built into the application as resources.
            return new System.Windows.Media.FontFamily(new Uri("pack://application:,,,/Resources/Fonts/"), "./#" + FamilyName);
        }

        /// <summary>
        /// Expects an Element nested at least five levels deep; otherwise the cast or the Parent
        /// chain throws.
        /// </summary>
        public static string GetNameOf(object xamarinControl)
        {
            var fields = ((Xamarin.Forms.Element)xamarinControl).Parent.Parent.Parent.Parent.Parent.GetType().GetFields();

            foreach (var item in fields)
            {
                item.GetValue(xamarinControl);
            }

            return null;
        }
    }
    
}
