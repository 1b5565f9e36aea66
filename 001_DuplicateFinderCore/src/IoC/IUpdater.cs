/*
 * Contract for downloading and running an update described by UpdateInfo, reporting through the
 * standard progress and completion event types.
 */
using System.ComponentModel;
using System.Net;
using System.Threading.Tasks;

namespace DuplicateFinder.Core.IoC
{
    public interface IUpdater
    {
        event DownloadProgressChangedEventHandler ProgressChanged;
        event AsyncCompletedEventHandler DownloadComplete;

        Task StartDownloadAsync(UpdateInfo updateInfo);
        void CancelDownload();
        void ExecuteUpdate(UpdateInfo updateInfo);
    }
}
