namespace DuplicateFinder.WPF.Resources
{
    /// <summary>
    /// Bare file names of the WPF head's own images, found under GlobalsCore.ResourceDirectory.
    /// </summary>
    public class ImageNames
    {
        public ImageNames()
        {
        }

        public static readonly string BtnClose = "btnClose.png";
        public static readonly string AppTitle = "AppTitle.png";
    }
}
