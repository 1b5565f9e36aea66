/*
 * Renders the cross-platform window title bar as a WPF DesktopWindowTitleBar. The native control
 * is created once, with no values copied from the element. The PropertyChanged subscription then
 * moves from the old element to the new one, and changes are only forwarded to the base renderer.
 */
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Helpers.Logging;
using DuplicateFinder.WPF.Controls;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace DuplicateFinder.WPF.Renderers
{
    public class DesktopWindowTitleBarRenderer : ViewRenderer<XDesktopWindowTitleBar, DesktopWindowTitleBar>
    {
        private DesktopWindowTitleBar titleBar_;

        protected override void OnElementChanged(ElementChangedEventArgs<XDesktopWindowTitleBar> e)
        {
            base.OnElementChanged(e);
            if (Control == null)
            {
                try
                {
                    // If construction throws, the exception is logged and titleBar_ is passed to
                    // SetNativeControl as it stands.
                    titleBar_ = new DesktopWindowTitleBar();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, "DesktopWindowTitleBarRenderer Exception: ");
                }

                SetNativeControl(titleBar_);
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
            base.OnElementPropertyChanged(sender, e);
        }
    }
}
