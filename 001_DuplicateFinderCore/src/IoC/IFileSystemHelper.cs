using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace DuplicateFinder.Core.IoC
{
    /// <summary>
    /// Lists every file under a folder in the background.
    /// </summary>
    public interface IFileSystemHelper : IMyAsyncHelper
    {
        ConcurrentBag<IFileInfo> FileList { get; }
        string CurrentFolderPath { get; }
        Task<ConcurrentBag<IFileInfo>> GetFileListAsync(string folderPath);
    }
}
