using System.Threading.Tasks;
using Xamarin.Forms;

namespace DuplicateFinder.Core.IoC
{
    public interface IFilePreviewImage
    {
        /// <summary>
        /// A thumbnail of the file, or null.
        /// </summary>
        Task<ImageSource> GetImageSource(string FilePath);
    }
}
