// Stand-in for Xamarin.Forms.Platform.WPF's colour extension: a Xamarin.Forms colour as a WPF brush.
namespace Xamarin.Forms.Platform.WPF
{
    public static class ColorExtensions
    {
        public static System.Windows.Media.Brush ToBrush(this Color color)
        {
            return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(
                (byte)(color.A * 255), (byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255)));
        }
    }
}
