/*
 * Builds a Xamarin.Forms ImageSource preview for a file from the Windows shell's extra-large
 * thumbnail, on a background task. The thumbnail is encoded as PNG into memory and wrapped in a
 * stream factory. A missing file yields null. Any exception while reading or encoding is logged
 * and also yields null.
 */
using DuplicateFinder.Core.Helpers.Logging;
using DuplicateFinder.Core.IoC;
using Microsoft.WindowsAPICodePack.Shell;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Xamarin.Forms;

namespace DuplicateFinder.WPF.IoC
{
    public class FilePreviewImage : IFilePreviewImage
    {
        public Task<ImageSource> GetImageSource(string FilePath)
        {
            return Task.Factory.StartNew(() => {
                // A path that does not exist skips the shell entirely, and the task completes with
                // null.
                if (File.Exists(FilePath))
                {
                    ImageSource source = null;
                    try
                    {
                        ShellFile File = ShellFile.FromFilePath(FilePath);

                        BitmapSource shellImage;
                        // The thumbnail bitmap is taken before the shell file is disposed, which
                        // happens also when taking it throws.
                        try
                        {
                            shellImage = File.Thumbnail.ExtraLargeBitmapSource;
                        }
                        finally
                        {
                            File.Dispose();
                        }

                        // PNG encoding turns the shell bitmap into plain bytes that the
                        // Xamarin.Forms image source can read back from a stream.
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        MemoryStream stream = new MemoryStream();
                        encoder.Frames.Add(BitmapFrame.Create(shellImage));
                        encoder.Save(stream);

                        // The bytes are taken once; each call gets a fresh stream over them.
                        byte[] png = stream.ToArray();
                        source = ImageSource.FromStream(() => { return new MemoryStream(png); });
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged with the path and leaves source null, so the task
                        // still completes normally rather than faulting.
                        Log.Exception(ex, "Exception at acquiring ExtraLargeBitmapSource(Thumbnail) from file:" + FilePath);
                    }
                    return source;
                }
                return null;
            });
        }
    }
}
