// Stand-in for the Windows API Code Pack shell package's ShellFile and its thumbnail (the Windows
// shell's thumbnail cache, which exists only on Windows): only the members DuplicateFinder.WPF
// calls. The thumbnail is the file itself decoded as an image by WPF, so image files get one and
// other files throw as the shell does for a file without a thumbnail.
using System;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile : IDisposable
    {
        private ShellFile(string path)
        {
            Thumbnail = new ShellThumbnail(path);
        }

        public ShellThumbnail Thumbnail { get; }

        public static ShellFile FromFilePath(string path)
        {
            return new ShellFile(path);
        }

        public void Dispose()
        {
        }
    }

    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        public BitmapSource ExtraLargeBitmapSource
        {
            get { return BitmapFrame.Create(new Uri(_path), BitmapCreateOptions.None, BitmapCacheOption.OnLoad); }
        }
    }
}
