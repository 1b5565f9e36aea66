using Xamarin.Forms;

namespace DuplicateFinder.Core.IoC.Tools
{
    public interface IImageTools
    {
        /// <summary>
        /// The image's size on screen, scaled for the display's DPI.
        /// </summary>
        Size getDPIScaledSize(string ImagePath);
        Size getOriginalSize(string ImagePath);
    }
}
