/*
 * Renders a Xamarin.Forms Label as a WPF TextBlock. OnElementChanged creates the TextBlock once
 * and copies text, font size and family, style and weight, alignment, wrapping and colors through
 * RendererHelpers. It then moves the PropertyChanged subscription to the new element.
 * PropertyChanged copies each changed value onto the same TextBlock. For changes to text, size or
 * family, it also re-runs the renderer's width and height updates.
 */
using System;
using System.ComponentModel;
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Helpers.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

using TextAlignment = Xamarin.Forms.TextAlignment;
using TextWrapping = System.Windows.TextWrapping;

namespace DuplicateFinder.WPF.Renderers
{
    public class LabelRenderer : ViewRenderer<Xamarin.Forms.Label, System.Windows.Controls.TextBlock>
    {
        private System.Windows.Controls.TextBlock _textBlock;

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // Creation happens only while no native control exists; a later element change just
            // moves the subscription.
            if (Control == null)
            {
                // A throw at any copy step is logged, and the TextBlock is still set as the native
                // control with whatever was copied.
                try
                {
                    _textBlock = new System.Windows.Controls.TextBlock();
                    _textBlock.Text = Element.Text;
                    _textBlock.FontSize = Element.FontSize;

                    if (Element.FontFamily != null)
                    {
                        // Family names are resolved against the application's Resources/Fonts
                        // folder through a pack URI, so the name must match a font embedded there.
                        _textBlock.FontFamily = RendererHelpers.GetFontFamilyFromResources(Element.FontFamily);
                    }

                    // Style and weight come from the same conversion. Bold and Italic together
                    // give bold italic text; see ConvertToFontStyle.
                    _textBlock.FontStyle = RendererHelpers.ConvertToFontStyle(Element.FontAttributes).Style;
                    _textBlock.FontWeight = RendererHelpers.ConvertToFontStyle(Element.FontAttributes).Weight;
                    // Start maps to Left, End to Right and Center to Center; any other value gives
                    // Justify.
                    _textBlock.TextAlignment = RendererHelpers.ConvertToTextAlignment(Element.HorizontalTextAlignment);
                    // NoWrap stays NoWrap and WordWrap becomes WrapWithOverflow; every other mode
                    // becomes Wrap.
                    _textBlock.TextWrapping = RendererHelpers.ConvertToTextWrapping(Element.LineBreakMode);
                    // A default color gives no brush, so the TextBlock keeps its inherited
                    // foreground.
                    if (!Element.TextColor.IsDefault)
                        _textBlock.Foreground = RendererHelpers.ConvertToBrush(Element.TextColor);
                    // Unlike the foreground above, the background is always assigned, and
                    // ConvertToBrush gives black or no brush for a default color.
                    _textBlock.Background = RendererHelpers.ConvertToBrush(Element.BackgroundColor);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, "LabelRenderer Exception: ");
                }

                SetNativeControl(_textBlock);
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

        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base renderer's handling runs first, then the changed value is copied onto the
            // TextBlock.
            base.OnElementPropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "Text":
                    Control.Text = Element.Text;
                    // Text, font size and font family change the text's measured size, so width
                    // and height are updated after each of them.
                    UpdateWidth();
                    UpdateHeight();
                    break;
                case "FontSize":
                    Control.FontSize = Element.FontSize;
                    UpdateWidth();
                    UpdateHeight();
                    break;
                case "FontFamily":
                   // A null family leaves the current font in place, but the width and height
                   // updates below still run.
                   if (Element.FontFamily != null)
                    {
                        Control.FontFamily = RendererHelpers.GetFontFamilyFromResources(Element.FontFamily);
                    }
                    
                    UpdateWidth();
                    UpdateHeight();
                    break;
                case "FontAttributes":
                    Control.FontStyle = RendererHelpers.ConvertToFontStyle(Element.FontAttributes).Style;
                    Control.FontWeight = RendererHelpers.ConvertToFontStyle(Element.FontAttributes).Weight;
                    break;
                case "HorizontalTextAlignment":
                    Control.TextAlignment = RendererHelpers.ConvertToTextAlignment(Element.HorizontalTextAlignment);
                    break;
                case "LineBreakMode":
                    Control.TextWrapping = RendererHelpers.ConvertToTextWrapping(Element.LineBreakMode);
                    break;
                case "BackgroundColor":
                    Control.Background = RendererHelpers.ConvertToBrush(Element.BackgroundColor);
                    // The TextBlock's own Background is set first, then the renderer's
                    // UpdateBackground runs.
                    UpdateBackground();
                    break;
                case "TextColor":
                    // A default color clears the local brush, so the inherited foreground applies
                    // again.
                    if (Element.TextColor.IsDefault)
                        Control.ClearValue(System.Windows.Controls.TextBlock.ForegroundProperty);
                    else
                        Control.Foreground = RendererHelpers.ConvertToBrush(Element.TextColor);
                    break;
            }
        }
    }
}
