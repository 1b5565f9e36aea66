/*
 * Public fields describe one available update; NewFileSize starts at 0 and the string fields start
 * as null.
 */
namespace DuplicateFinder.Core.IoC
{
    public class UpdateInfo
    {
        public string NewVersion;
        public string NewFileName;
        public ulong NewFileSize=0;
        public string DownloadURL;
        public string SHA256Hash;
        public string InstallerPath;
    }
}
