// Stand-in for Xamarin.Forms.Platform.WPF's ViewRenderer: pairs a Xamarin.Forms view with the WPF
// element that draws it. Without the real renderer platform no element is handed in, so it only
// keeps the native control and offers the members the renderers use.
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Xamarin.Forms.Platform.WPF
{
    public class ViewRenderer<TElement, TNativeElement>
        where TElement : View
        where TNativeElement : FrameworkElement
    {
        public TElement Element { get; }

        public TNativeElement Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected void SetNativeControl(TNativeElement control)
        {
            Control = control;
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected void UpdateWidth()
        {
            Control.Width = Element.WidthRequest >= 0 ? Element.WidthRequest : double.NaN;
        }

        protected void UpdateHeight()
        {
            Control.Height = Element.HeightRequest >= 0 ? Element.HeightRequest : double.NaN;
        }

        protected virtual void UpdateBackground()
        {
            if (Control is Control control && !Element.BackgroundColor.IsDefault)
                control.Background = Element.BackgroundColor.ToBrush();
        }
    }
}
