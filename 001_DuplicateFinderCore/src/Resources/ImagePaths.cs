/*
 * Full image paths, built once at type initialization from GlobalsCore.ResourceDirectory.
 */
using DuplicateFinder.Core.Helpers;

namespace DuplicateFinder.Core.Resources
{
    public class ImagePaths
    {
        public ImagePaths()
        {

        }

        /// <summary>
        /// Plain string concatenation, so the directory must already end with a path separator.
        /// </summary>
        public static readonly string StartViewBackground = GlobalsCore.ResourceDirectory + "Background_WPF.png";
        public static readonly string ProgressBackground = GlobalsCore.ResourceDirectory + "progressBackground.png";
    }
}
