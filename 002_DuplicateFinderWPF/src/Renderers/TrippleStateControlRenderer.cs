/*
 * Declares the renderer for the three-state control with empty handler bodies, so no native
 * control is built or updated here.
 */
using System.ComponentModel;
using System.Windows.Media.Media3D;
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.ViewModels;
using DuplicateFinder.WPF.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.WPF;

namespace DuplicateFinder.WPF.Renderers
{
    class TrippleStateControlRenderer : ViewRenderer<XTrippleStateControl, DuplicateFinder.WPF.Controls.TrippleStateControl>
    {
        /// <summary>
        /// The empty override calls neither base.OnElementChanged nor SetNativeControl.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<XTrippleStateControl> e)
        {
        }

        private void ControlStatesBackground_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
