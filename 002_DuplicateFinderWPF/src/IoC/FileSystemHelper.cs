/*
 * Builds a list of file records under a folder, either by walking the directory tree with
 * System.IO or, on NTFS drives, by enumerating the volume's master file table and then querying
 * each match's size and dates. GetFileListAsync picks the reader on a background task and starts a
 * new run only when none is running. Cancel signals the shared token source, which ReportProgress
 * checks before raising each progress event. Both readers replace FileList, classify entries with
 * setFileType and raise started, progress and completed events through ModelEventAggregator; a
 * false completed flag marks a canceled or failed read.
 */
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Resources;
using MFT_Lib;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

//Um die MFT auszulesen wird die Klasse MFT_Lib verwendet
//das darin enthaltene Kernel32 fungiert als Wrapper um die im Betriebssystem vorhandene Kernel32.dll 
using Kernel32 = MFT_Lib.Kernel32;

namespace DuplicateFinder.WPF.IoC
{
    public class FileSystemHelper : PropertyChangedBase, IFileSystemHelper, IMyAsyncHelper
    {
        /// <summary>
        /// Last run started by GetFileListAsync, null before the first; IsRunning and IsCanceled
        /// read its state, and a new run starts only once it has completed.
        /// </summary>
        private Task<ConcurrentBag<IFileInfo>> task_;

        /// <summary>
        /// Replaced by a fresh source for each run, so an earlier cancel does not stop the next
        /// one; Cancel and ReportProgress always use the current source.
        /// </summary>
        private CancellationTokenSource cancelation_ = new CancellationTokenSource();

        /// <summary>
        /// Extension lists, written without a dot and matched ignoring case by setFileType, which
        /// checks picture, audio, video and document in that order.
        /// </summary>
        private List<string> picture = new List<string>()
        {
            "jpg","jpeg","tiff","tif","bmp","png","gif","3fr","ari","arw","bay","crw","cr2","cap"
            ,"dcs","dcr","dng","drf","eip","erf","fff","iiq","k25","kdc","mdc","mef","mos","mrw","nef"
            ,"nrw","obm","orf","pef","ptx","pxn","r3d","raf","raw","rwl","rw2","rwz","sr2","srf","srw","x3f"
            ,"ai","ico","ps","psd","svg"
        };   // Welche Dateiendungen sollen erfasst werden

        private List<string> audio = new List<string>()
        {
            "mp3","mpa","wma","wav","aif","aiff","aifc","m4a","m4p","ra","m4b"
        };   // Welche Dateiendungen sollen erfasst werden

        private List<string> video = new List<string>()
        {
            "mpg","mpeg","mov","3gp","3g2","h264","asf","wmv","avi", "divx", "dvr-ms","flv","f4v","f4p"
            ,"f4a", "f4b", "mkv","k3d", "mka", "mks", "mp4","qt","m2p","ts", "m4r", "ogv","rm","m4v","swf", "vob"
        };

        private List<string> document = new List<string>()
        {
            "doc","txt","odt","pdf","rtf","tex","wks","wps","wpd"
        };

        /// <summary>
        /// Each reader assigns a new bag at its start, so a bag returned by an earlier run keeps
        /// its results.
        /// </summary>
        public ConcurrentBag<IFileInfo> FileList { get; set; } = new ConcurrentBag<IFileInfo>();

        public string CurrentFolderPath { get; private set; }
        public bool IsCanceled
        {
            // False before any run; otherwise the task's canceled state, which Task.Run sets when
            // the token is canceled before the work begins.
            get => task_?.IsCanceled ?? false; 
        }
        public bool IsRunning
        {
            get => (task_?.IsCompleted ?? true) == false;
        }

        /// <summary>
        /// Cancellation is only noticed at the two ReportProgress calls, so the loop over files is
        /// never interrupted midway. Any other exception is logged, the completed event is raised
        /// with false, and the partial list is returned.
        /// </summary>
        public ConcurrentBag<IFileInfo> GetFileList(string folderPath)
        {
            CurrentFolderPath = folderPath;
            ModelEventAggregator.Invoke_GetFileListStarted(this, folderPath);

            ReportProgress(0);
            FileList = new ConcurrentBag<IFileInfo>();

            try
            {
                #region System.IO

                //Alle vorhandenen Dateien ins Array einlesen
                string[] files = Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories);


                // Directory.GetFiles lists the whole tree before the loop; a folder that can't be
                // read makes it throw, ending in the general catch with an empty list.
                foreach (string file in files)
                {
                    // FileInfo is the project's record type; the System.IO type is named in full
                    // to read the file's metadata.
                    FileInfo fI_ = new FileInfo();

                    System.IO.FileInfo fsI_ = new System.IO.FileInfo(file);

                    //Datei Informationen in FI_ schreiben
                    fI_.FileName = fsI_.Name;       //Name der Datei
                    fI_.FilePath = file;            //Pfad der Datei inkl. Filename
                    fI_.FullDirPath = fsI_.Directory.FullName;   //Pfad zur Datei
                    fI_.Size = (ulong)fsI_.Length;                  //Dateigröße in Byte
                    fI_.CreationDate = fsI_.CreationTime;           //Datum der Erstellung
                    fI_.LastAccessDate = fsI_.LastAccessTime;       //Datum des letzten Zugriffes
                    fI_.LastWriteDate = fsI_.LastWriteTime;         //Datum des letzten Schreibens
                    // setFileType reads the extension from FilePath, so FilePath must be set
                    // before this call.
                    setFileType(ref fI_);

                    //Datei Informationen zur Liste hinzufügen
                    FileList.Add(fI_);
                }

                //Statusanzeige auf Fertigstellung setzen
                ReportProgress(1);
                #endregion

                ModelEventAggregator.Invoke_GetFileListCompleted(this, true);
            }
            catch (OperationCanceledException)
            {
                // Reached when ReportProgress(1) finds the token canceled, by which point the list
                // is already complete.
                ModelEventAggregator.Invoke_GetFileListCompleted(this, false);
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex, "Exception in GetFileListFast: ");
                ModelEventAggregator.Invoke_GetFileListCompleted(this, false);
            }

            return FileList;
        }

        /// <summary>
        /// Progress runs in two phases: building paths covers 0 to 0.3, reading attributes covers
        /// 0.3 to 1. Each ReportProgress can end either loop between entries on cancel.
        /// </summary>
        public ConcurrentBag<IFileInfo> GetFileListFromMFT(string folderPath)
        {
            CurrentFolderPath = folderPath;

            try
            {
                ModelEventAggregator.Invoke_GetFileListStarted(this, AppStrings.FileSystemHelper_Win_ReadingMFT);
                ReportProgress(0, AppStrings.FileSystemHelper_Win_ReadingMFT);
                FileList = new ConcurrentBag<IFileInfo>();

                Kernel32 mft = new Kernel32();
                Dictionary<ulong, FileNameAndFrn> DicAllFilesAndFolders = new Dictionary<ulong, FileNameAndFrn>();
                // Example: "D:\Photos\" has root "D:\", and removing the backslashes leaves "D:",
                // the form set as the reader's drive.
                string drive = Path.GetPathRoot(folderPath);
                drive = Regex.Replace(drive, @"\\", "");

                mft.Drive = drive;
                mft.EnumerateVolume(ref DicAllFilesAndFolders, null);

                Int64 i = 0;
                double progress_ = 0;

                foreach (KeyValuePair<ulong, FileNameAndFrn> entry in DicAllFilesAndFolders)
                {
                    FileInfo FI_ = new FileInfo();

                    UInt64 FRN_ = entry.Value.ParentFrn;
                    string PATH_ = entry.Value.Name;
                    FI_.FileName = entry.Value.Name;  //Dateiname

                    // Prepends parent folder names until a parent number is not in Directories.
                    // For a.jpg inside Photos, whose parent is not in the map, PATH_ becomes
                    // "Photos\a.jpg".
                    while (mft.Directories.ContainsKey(FRN_))
                    {
                        PATH_ = mft.Directories[FRN_].Name + "\\" + PATH_;
                        FRN_ = mft.Directories[FRN_].ParentFrn;
                    }

                    // Removes \\.\ device-prefix sequences, then collapses doubled backslashes
                    // into one.
                    PATH_ = Regex.Replace(PATH_, @"\\\\.\\", ""); //\\.\ entfernen
                    PATH_ = PATH_.Replace(@"\\", @"\");

                    // This substring test ignores case, as Windows paths do, so "c:\data\" finds
                    // "C:\Data\". The trailing separator added in GetFileListAsync keeps "C:\Data\"
                    // from matching "C:\Data2\".
                    if (PATH_.IndexOf(folderPath, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        FI_.FilePath = PATH_;    //Pfad inkl. Datei
                        FI_.FullDirPath = new System.IO.FileInfo(PATH_).Directory.FullName;  //Pfade zum Ordner
                        // Size and dates stay unset here; the second loop fills them for the kept
                        // entries only, so entries outside the folder cost no attribute lookup.
                        setFileType(ref FI_);

                        FileList.Add(FI_);
                    }

                    Interlocked.Increment(ref i);
                    // Progress counts every volume entry, kept or not: 500 of 1000 gives 500 /
                    // 1000 × 0.3 = 0.15.
                    progress_ = ((double)i / DicAllFilesAndFolders.Count) * 0.3;
                    ReportProgress(progress_, AppStrings.FileSystemHelper_Win_CalculatingPaths);
                }

                // When cancellation was requested this pass is skipped, and ReportProgress(1)
                // below then throws, so completion reports false.
                if (cancelation_.IsCancellationRequested == false)
                {
                    Kernel32.WIN32_FILE_ATTRIBUTE_DATA lpFileData = new Kernel32.WIN32_FILE_ATTRIBUTE_DATA();
                    i = 0;

                    foreach (IFileInfo item in FileList)
                    {
                        // Entries whose attributes can't be read keep their unset size and dates
                        // and don't advance the counter.
                        if (Kernel32.GetFileAttributesEx(item.FilePath, 0, ref lpFileData))
                        {
                            // Joins the 32-bit halves: high 1 and low 5 give 4294967296 + 5 =
                            // 4294967301 bytes.
                            item.Size = ((ulong)lpFileData.nFileSizeHigh << 32 | lpFileData.nFileSizeLow);

                            // The FILETIME halves are combined the same way, and FromFileTime
                            // turns the count into a local DateTime.
                            Int64 creationDateTime = ((Int64)lpFileData.ftCreationTime.DateTimeHigh << 32) + lpFileData.ftCreationTime.DateTimeLow;
                            item.CreationDate = System.DateTime.FromFileTime(creationDateTime);

                            Int64 LastAccessDateTime = ((Int64)lpFileData.ftLastAccessTime.DateTimeHigh << 32) + lpFileData.ftLastAccessTime.DateTimeLow;
                            item.LastAccessDate = DateTime.FromFileTime(LastAccessDateTime);

                            Int64 LastWriteDateTime = ((Int64)lpFileData.ftLastWriteTime.DateTimeHigh << 32) + lpFileData.ftLastWriteTime.DateTimeLow;
                            item.LastWriteDate = DateTime.FromFileTime(LastWriteDateTime);

                            // Example: the 10th of 40 files gives 10 / 40 × 0.7 + 0.3 = 0.475.
                            progress_ = ((double)(++i) / FileList.Count) * 0.7 + 0.3;

                            ReportProgress(progress_, AppStrings.FileSystemHelper_Win_GetFileSizes);
                        }
                    }
                }

                ReportProgress(1);
                ModelEventAggregator.Invoke_GetFileListCompleted(this, true);
            }
            catch (OperationCanceledException)
            {
                ModelEventAggregator.Invoke_GetFileListCompleted(this, false);
            }
            catch (Exception ex)
            {
                Logger.Instance.Exception(ex, "Exception in GetFileList: ");
                ModelEventAggregator.Invoke_GetFileListCompleted(this, false);
            }

            return FileList;
        }

        /// <summary>
        /// Only signals the token; the reader stops at its next ReportProgress. Does nothing when
        /// no run is active.
        /// </summary>
        public void Cancel()
        {
            if (IsRunning)
            {
                cancelation_.Cancel();
            }
        }

        /// <summary>
        /// Gets the file list asynchronous.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <returns></returns>
        public Task<ConcurrentBag<IFileInfo>> GetFileListAsync(string folderPath)
        {
            // While a run is active, the running task is returned and this folderPath is ignored.
            if (task_ == null || task_?.IsCompleted == true)
            {
                try
                {
                    cancelation_ = new CancellationTokenSource();

                    // The token only keeps the delegate from starting if it is already canceled;
                    // once running, cancellation is noticed through ReportProgress.
                    task_ = Task.Run(() =>
                    {
                        // Quotes are trimmed and a trailing backslash added, so "C:\Data" becomes
                        // "C:\Data\" before matching; an empty path makes Last() throw, faulting
                        // the task.
                        folderPath = folderPath.Trim('"');

                        if (folderPath.Last() != '\\' && folderPath.Last() != '/')
                            folderPath += "\\";

                        var drives = DriveInfo.GetDrives();

                        string driveToSearch = Path.GetPathRoot(folderPath);
                        // The drive name comparison ignores case, and First throws when no drive
                        // matches the root, faulting the task. NTFS drives use the MFT reader,
                        // others the tree walk.
                        if (drives.First(x => x.Name.ToLower() == driveToSearch.ToLower())?.DriveFormat == "NTFS")
                        {
                            return GetFileListFromMFT(folderPath);
                        }
                        else
                        {
                            return GetFileList(folderPath);
                        }

                    }, cancelation_.Token);
                }
                catch (OperationCanceledException)
                {
                }
            }

            return task_;
        }

        private void ReportProgress(double progress, string infoText = "")
        {
            // Throws OperationCanceledException once Cancel has run, before the progress event, so
            // no progress is reported after a cancel.
            cancelation_.Token.ThrowIfCancellationRequested();
            ModelEventAggregator.Invoke_GetFileListProgressChanged(this, progress, infoText);
        }
        /// <summary>
        /// Find the file type and save it to fileInfo
        /// </summary>
        /// <param name="fileInfo"></param>
        private void setFileType(ref FileInfo fileInfo)
        {
            // ".JPG" trimmed to "JPG" matches "jpg" ignoring case; a file without an extension
            // gives an empty string and ends as other.
            var extension = Path.GetExtension(fileInfo.FilePath).TrimStart('.');

            if (picture.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                fileInfo.Type = FileType.image;
            }
            else if (audio.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                fileInfo.Type = FileType.audio;
            }
            else if (video.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                fileInfo.Type = FileType.video;
            }
            else if (document.Contains(extension, StringComparer.OrdinalIgnoreCase))
            {
                fileInfo.Type = FileType.document;
            }
            else
            {
                fileInfo.Type = FileType.other;
            }
        }
    }
}
