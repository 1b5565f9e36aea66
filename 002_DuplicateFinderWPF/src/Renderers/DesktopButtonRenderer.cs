/*
 * Renders the cross-platform desktop button as a WPF AdvancedButton. OnElementChanged builds the
 * native button once, copying caption, description, command, corner radius, fonts, border and the
 * per-state brushes and images. It then moves the PropertyChanged subscription from the old
 * element to the new one. PropertyChanged later pushes single property updates onto the same
 * control, matching on property-name strings, and ignores names it does not list. Colors pass
 * through RendererHelpers.ConvertToBrush and images through RendererHelpers.GetBitmap on both
 * paths.
 */
using System;
using System.ComponentModel;
using System.Windows;
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Helpers.Logging;
using DuplicateFinder.WPF.Controls;

using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;
using CornerRadius = System.Windows.CornerRadius;
using Thickness = System.Windows.Thickness;

namespace DuplicateFinder.WPF.Renderers
{
   public class DesktopButtonRenderer : ViewRenderer<XDesktopButton, AdvancedButton>
    {
        /// <summary>
        /// Holds the native button built in OnElementChanged; it is the object passed to
        /// SetNativeControl and is reached afterwards as Control.
        /// </summary>
        private AdvancedButton _button;

        /// <summary>
        /// Occurs when a native control is created for the Xamarin.Forms button
        /// </summary>
        /// <param name="e">Parameter contains the old and the new element</param>
        protected override void OnElementChanged(ElementChangedEventArgs<XDesktopButton> e)
        {
            base.OnElementChanged(e);
            // The native button is built only when none exists yet, so a later element change
            // keeps the existing control and only moves the event subscription.
            if (Control == null)
            {
                // Every copy step shares this one try. A throw stops the copying at that step and
                // is logged, and the button is still set as the native control with the values
                // copied so far.
                try
                {
                    _button = new AdvancedButton(Element);
                    _button.Name = RendererHelpers.GetNameOf(Element);
                    _button.Caption = Element.Caption;
                    _button.Description = Element.Description;
                    _button.CommandMouseClick = Element.Command;
                    // WPF takes the radii in the order top-left, top-right, bottom-right,
                    // bottom-left, and the element's four named corners fill them one to one.
                    _button.CornerRadius = new CornerRadius(Element.AdvancedCornerRadius.TopLeft,
                        Element.AdvancedCornerRadius.TopRight, Element.AdvancedCornerRadius.BottomRight,
                        Element.AdvancedCornerRadius.BottomLeft);

                    // A font size of zero or less leaves the AdvancedButton's own caption size in
                    // place; the description size below follows the same rule.
                    if (Element.FontSizeCaption > 0)
                        _button.FontSizeCaption = Element.FontSizeCaption;

                    if (Element.FontSizeDescription > 0)
                        _button.FontSizeDescription = Element.FontSizeDescription;

                    // Zero is accepted and gives no border, while a negative width keeps the
                    // control's current thickness. One width is used for all four sides.
                    if (Element.BorderWidth >= 0)
                    {
                        _button.BorderThickness = new Thickness(Element.BorderWidth);
                    }

                    // GetBitmap returns null for a null image source, and the button then has no
                    // image.
                    _button.Image = RendererHelpers.GetBitmap(Element.Image);
                    _button.CurrentState = Element.CurrentButtonState;
                    // Each visual set has four states: Default, MouseOver, MouseDown and Disabled.
                    // ConvertToBrush maps a default-valued color to either a black brush or no
                    // brush, depending on its alpha.
                    _button.BackgroundBrushes.Default = RendererHelpers.ConvertToBrush(Element.BackgroundColors.Default);
                    _button.BackgroundBrushes.MouseOver = RendererHelpers.ConvertToBrush(Element.BackgroundColors.MouseOver);
                    _button.BackgroundBrushes.MouseDown = RendererHelpers.ConvertToBrush(Element.BackgroundColors.MouseDown);
                    _button.BackgroundBrushes.Disabled = RendererHelpers.ConvertToBrush(Element.BackgroundColors.Disabled);

                    _button.MouseStatesImage.Default = RendererHelpers.GetBitmap(Element.MouseStatesImage.Default);
                    _button.MouseStatesImage.MouseOver = RendererHelpers.GetBitmap(Element.MouseStatesImage.MouseOver);
                    _button.MouseStatesImage.MouseDown = RendererHelpers.GetBitmap(Element.MouseStatesImage.MouseDown);
                    _button.MouseStatesImage.Disabled = RendererHelpers.GetBitmap(Element.MouseStatesImage.Disabled);

                    _button.BorderBrushes.Default = RendererHelpers.ConvertToBrush(Element.BorderColors.Default);
                    _button.BorderBrushes.MouseOver = RendererHelpers.ConvertToBrush(Element.BorderColors.MouseOver);
                    _button.BorderBrushes.MouseDown = RendererHelpers.ConvertToBrush(Element.BorderColors.MouseDown);
                    _button.BorderBrushes.Disabled = RendererHelpers.ConvertToBrush(Element.BorderColors.Disabled);

                    _button.TextBrushes.Default = RendererHelpers.ConvertToBrush(Element.TextColors.Default);
                    _button.TextBrushes.MouseOver = RendererHelpers.ConvertToBrush(Element.TextColors.MouseOver);
                    _button.TextBrushes.MouseDown = RendererHelpers.ConvertToBrush(Element.TextColors.MouseDown);
                    _button.TextBrushes.Disabled = RendererHelpers.ConvertToBrush(Element.TextColors.Disabled);

                    // Without a font family, the WPF button keeps its inherited font. Unlike the
                    // other renderers, this one uses the family name directly instead of looking
                    // it up in the application's font resources.
                    if (Element.FontFamily != null)
                    {
                        _button.FontFamily = new System.Windows.Media.FontFamily(Element.FontFamily);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, "DesktopButtonRenderer Exception: ");
                }

                SetNativeControl(_button);
            }

            // The old element is unhooked before the new one is hooked, so after a swap only the
            // current element's changes reach this renderer.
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
        /// Method occurs when we have a property from xamarin.forms.button changed.In this method we
        /// need to manually update our button's wpf control.
        /// </summary>
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The base renderer's handling runs first; the switch then copies the changed value
            // onto the native control.
            base.OnElementPropertyChanged(sender, e);

            // Cases match the element's property names as literal strings, so renaming a property
            // on the element means renaming its case here as well.
            switch (e.PropertyName)
            {
                case "Caption":
                    Control.Caption = Element.Caption;
                    break;
                case "Description":
                    Control.Description = Element.Description;
                    break;
                // TextColor goes through ToBrush directly rather than ConvertToBrush, and it sets
                // the overall Foreground, not the per-state TextBrushes.
                case "TextColor":
                    //in wpf it's called foreground
                    Control.Foreground = Element.TextColor.ToBrush();
                    break;
                case "FontSizeCaption":
                    Control.FontSizeCaption = Element.FontSizeCaption;
                    break;
                case "FontSizeDescription":
                    Control.FontSizeDescription = Element.FontSizeDescription;
                    break;
                case "Image":
                    Control.Image = RendererHelpers.GetBitmap(Element.Image);
                    break;
                case "CurrentButtonState":
                    Control.CurrentState = Element.CurrentButtonState;
                    break;
                // All four state images are read again whenever this name is raised, as at
                // creation.
                case "MouseStatesImage":
                    Control.MouseStatesImage.Default = RendererHelpers.GetBitmap(Element.MouseStatesImage.Default);
                    Control.MouseStatesImage.MouseOver = RendererHelpers.GetBitmap(Element.MouseStatesImage.MouseOver);
                    Control.MouseStatesImage.MouseDown = RendererHelpers.GetBitmap(Element.MouseStatesImage.MouseDown);
                    Control.MouseStatesImage.Disabled = RendererHelpers.GetBitmap(Element.MouseStatesImage.Disabled);
                    break;
                case "BackgroundColors":
                    Control.BackgroundBrushes.Default = RendererHelpers.ConvertToBrush(Element.BackgroundColors.Default);
                    Control.BackgroundBrushes.MouseOver = RendererHelpers.ConvertToBrush(Element.BackgroundColors.MouseOver);
                    Control.BackgroundBrushes.MouseDown = RendererHelpers.ConvertToBrush(Element.BackgroundColors.MouseDown);
                    Control.BackgroundBrushes.Disabled = RendererHelpers.ConvertToBrush(Element.BackgroundColors.Disabled);
                    break;
                case "BorderColors":
                    Control.BorderBrushes.Default = RendererHelpers.ConvertToBrush(Element.BorderColors.Default);
                    Control.BorderBrushes.MouseOver = RendererHelpers.ConvertToBrush(Element.BorderColors.MouseOver);
                    Control.BorderBrushes.MouseDown = RendererHelpers.ConvertToBrush(Element.BorderColors.MouseDown);
                    Control.BorderBrushes.Disabled = RendererHelpers.ConvertToBrush(Element.BorderColors.Disabled);
                    break;
                case "TextColors":
                    Control.TextBrushes.Default = RendererHelpers.ConvertToBrush(Element.TextColors.Default);
                    Control.TextBrushes.MouseOver = RendererHelpers.ConvertToBrush(Element.TextColors.MouseOver);
                    Control.TextBrushes.MouseDown = RendererHelpers.ConvertToBrush(Element.TextColors.MouseDown);
                    Control.TextBrushes.Disabled = RendererHelpers.ConvertToBrush(Element.TextColors.Disabled);
                    break;
                case "Command":
                    Control.CommandMouseClick = Element.Command;
                    break;
                // The single BackgroundColor replaces only the Default state brush; the MouseOver,
                // MouseDown and Disabled brushes keep their values.
                case "BackgroundColor":
                    Control.BackgroundBrushes.Default = Element.BackgroundColor.ToBrush();
                    break;
                // BorderColor sets the control's plain BorderBrush, which is separate from the
                // per-state BorderBrushes that BorderColors sets.
                case "BorderColor":
                    Control.BorderBrush = Element.BorderColor.ToBrush();
                    break;
                case "BorderWidth":
                    // As at creation, a negative width keeps the current border thickness.
                    if (Element.BorderWidth >= 0)
                        Control.BorderThickness = new Thickness(Element.BorderWidth);
                    break;
            }
        }
    }
}
