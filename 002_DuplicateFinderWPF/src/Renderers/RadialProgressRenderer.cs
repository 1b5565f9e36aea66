/*
 * Renders the radial progress element as a WPF RadialProgress control. The native control is
 * created once, with bar width, value, colors, font size and family copied from the element. The
 * PropertyChanged subscription then moves to the new element. Later changes are matched by name
 * and copied over. Value is multiplied by 100 on both paths, and colors go through
 * XamarinToWpfColor.
 */
using DuplicateFinder.Core.Controls;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using DuplicateFinder.WPF.Controls;

namespace DuplicateFinder.WPF.Renderers
{
    public class RadialProgressRenderer : ViewRenderer<XRadialProgress, RadialProgress>
    {    
        private RadialProgress _radialProgress;

        protected override void OnElementChanged(ElementChangedEventArgs<XRadialProgress> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                // Value is copied at creation, scaled by 100 as in PropertyChanged, so the ring
                // starts at the element's value.
                _radialProgress = new RadialProgress()
                {
                    ProgressBarWidth = Element.ProgressBarWidth,
                    Value = Element.Value*100,
                    TextColor = XamarinToWpfColor(Element.TextColor),
                    ProgressBarColor = XamarinToWpfColor(Element.ProgressBarColor),
                    FontSize = Element.FontSize
                };

                // A null family keeps the control's default font; other names are looked up in the
                // application's font resources.
                if (Element.FontFamily != null)
                {
                    _radialProgress.FontFamily = RendererHelpers.GetFontFamilyFromResources(Element.FontFamily);
                }
                
                SetNativeControl(_radialProgress);
            }

            if (e.OldElement != null)
            {
                // Unsubscribe
                e.OldElement.PropertyChanged -= PropertyChanged;
            }

            if (e.NewElement != null)
            {
                // Subscribe
                e.NewElement.PropertyChanged += PropertyChanged;
            }
        }

        /// <summary>
        /// Unlike the button and label renderers, this handler does not call
        /// base.OnElementPropertyChanged, so only the six names below reach the native control.
        /// </summary>
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value":
                    // An element value of 0.25 becomes 25 on the control.
                    Control.Value = Element.Value*100;
                    break;
                case "ProgressBarColor":
                    Control.ProgressBarColor = XamarinToWpfColor(Element.ProgressBarColor);
                    break;
                case "ProgressBarWidth":
                    Control.ProgressBarWidth = Element.ProgressBarWidth;
                    break;
                case "TextColor":
                    Control.TextColor = XamarinToWpfColor(Element.TextColor);
                    break;
                case "FontSize":
                    Control.FontSize = Element.FontSize;
                    break;
                case "FontFamily":
                    // A null family leaves the current font unchanged.
                    if (Element.FontFamily != null)
                    {
                        Control.FontFamily = RendererHelpers.GetFontFamilyFromResources(Element.FontFamily);
                    }
                    break;
            }
        }

        /// <summary>
        /// Converts xamarin forms color to wpf color
        /// </summary>
        /// <param name="XamarinColor">Parameter from xamarin control</param>
        /// <returns></returns>
        private System.Windows.Media.Color XamarinToWpfColor(Xamarin.Forms.Color XamarinColor)
        {
             // Each channel in the 0 to 1 range is scaled to 0 to 255 and then cast, which
             // truncates: 0.5 gives 127.5 and stores 127, while 1.0 gives 255.
             return new System.Windows.Media.Color() {R = (byte)(XamarinColor.R * 255), B = (byte)(XamarinColor.B * 255), G = (byte)(XamarinColor.G * 255) , A = (byte)(XamarinColor.A * 255) };
        }
    }
}
