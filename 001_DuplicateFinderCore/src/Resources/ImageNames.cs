/*
 * Static read-only image file names, without any directory part, for the start, result and
 * cleaning views.
 */
namespace DuplicateFinder.Core.Resources
{
    public class ImageNames
    {
        public ImageNames()
        {
        }

        public static readonly string StartViewBtnOpenFolder = "btnOpenFolder.png";
        public static readonly string ResultViewImgSuccess = "success.png";
        public static readonly string CleaningViewTrashbinIcon = "Icon_trashbin.png";
    }
}
