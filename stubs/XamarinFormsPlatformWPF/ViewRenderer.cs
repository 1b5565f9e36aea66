// Stand-in for Xamarin.Forms.Platform.WPF's ViewRenderer: pairs a Xamarin.Forms view with the WPF
// element that draws it and carries the common view properties over.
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
            if (control == null || Element == null)
                return;
            UpdateWidth();
            UpdateHeight();
            UpdateBackground();
            control.IsEnabled = Element.IsEnabled;
            control.Visibility = Element.IsVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Control == null)
                return;
            if (e.PropertyName == VisualElement.WidthRequestProperty.PropertyName)
                UpdateWidth();
            else if (e.PropertyName == VisualElement.HeightRequestProperty.PropertyName)
                UpdateHeight();
            else if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
                UpdateBackground();
            else if (e.PropertyName == VisualElement.IsEnabledProperty.PropertyName)
                Control.IsEnabled = Element.IsEnabled;
            else if (e.PropertyName == VisualElement.IsVisibleProperty.PropertyName)
                Control.Visibility = Element.IsVisible ? Visibility.Visible : Visibility.Collapsed;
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
