using DuplicateFinder.WPF.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DuplicateFinder.WPF.Controls
{
    /// <summary>
    /// We can use this Control instead of the traditional image control and it will 
    /// automatically adjust the image size based on the display DPI.
    /// </summary>
    class DPIAwareImage : Image
    {
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            string propertyName = e.Property.Name;

            switch (propertyName)
            {
                case "Source":
                    // Only bitmap sources have pixel sizes. Other sources keep their layout size.
                    if (Source is BitmapSource source)
                    {
                        DisplayInformation displayInfo = new DisplayInformation();
                        // For example, 96 pixels wide at scaling 1.5 gives 96 / 3.0 * 1.5 = 48
                        // units.
                        Width = (source.PixelWidth / 3.0) * displayInfo.ScalingFactor;
                        Height = (source.PixelHeight / 3.0) * displayInfo.ScalingFactor;
                    }
                    break;
            }
        }
    }
}
