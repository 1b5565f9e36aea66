/*
 * Reads an image file's pixel dimensions and derives a display size from them, divided by three
 * and multiplied by the display's DPI scaling factor.
 */
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.IoC.Tools;
using DuplicateFinder.WPF.Helpers;
using System.IO;
using System.Windows.Media.Imaging;
using Xamarin.Forms;

namespace DuplicateFinder.WPF.IoC.Tools
{
    public class ImageTools : IImageTools
    {

        public Size getOriginalSize(string ImagePath)
        {
            Size imageSize = new Size(-1, -1);

            using (var Stream = new FileStream(ImagePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Opens the file read-only with shared reading and reads just the frame's pixel
                // width and height before the stream is closed.
                BitmapFrame bitmapFrame = BitmapFrame.Create(Stream, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
                
                imageSize.Width = bitmapFrame.PixelWidth;
                imageSize.Height = bitmapFrame.PixelHeight;
            }

            return imageSize;
        }

        public Size getDPIScaledSize(string ImagePath)
        {
            Size realSize = getOriginalSize(ImagePath);

            DisplayInformation di = new DisplayInformation();

            // Example: 300 pixels at factor 1.5 gives 300 / 3 × 1.5 = 150.
            realSize.Height = (realSize.Height / 3) * di.ScalingFactor;
            realSize.Width = (realSize.Width / 3) * di.ScalingFactor;

            return realSize;
        }

    }
}
