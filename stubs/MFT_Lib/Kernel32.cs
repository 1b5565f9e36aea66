// Stand-in for MFT_Lib, the third-party library that reads an NTFS volume's master file table
// through kernel32.dll. No registry serves it, so this replacement does the same work through
// System.IO: it lists every file and folder of the volume with its name and its parent's
// reference number, and reads sizes and FILETIME dates. Only the members that the WPF head's
// FileSystemHelper calls are here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MFT_Lib
{
    /// <summary>
    /// One entry of the volume: its own name and the reference number of its folder.
    /// </summary>
    public class FileNameAndFrn
    {
        public FileNameAndFrn(string name, ulong parentFrn)
        {
            Name = name;
            ParentFrn = parentFrn;
        }

        public string Name { get; }
        public ulong ParentFrn { get; }
    }

    public class Kernel32
    {
        /// <summary>
        /// The reference number NTFS gives the root folder.
        /// </summary>
        private const ulong RootFrn = 5;

        /// <summary>
        /// The volume to read, such as "C:".
        /// </summary>
        public string Drive { get; set; }

        /// <summary>
        /// Every folder of the volume by its reference number. The root is named like the volume's
        /// device path ("\\.\C:") and its parent is in no table.
        /// </summary>
        public Dictionary<ulong, FileNameAndFrn> Directories { get; } = new Dictionary<ulong, FileNameAndFrn>();

        /// <summary>
        /// Adds every file of the volume to files and every folder to Directories. With
        /// fileExtensions (without dot) only files of those extensions are added. Folders that
        /// can't be read and the content of reparse points are left out.
        /// </summary>
        public void EnumerateVolume(ref Dictionary<ulong, FileNameAndFrn> files, string[] fileExtensions)
        {
            Directories.Clear();
            ulong nextFrn = RootFrn;
            Directories[RootFrn] = new FileNameAndFrn(@"\\.\" + Drive, 0);

            var pending = new Stack<KeyValuePair<ulong, DirectoryInfo>>();
            pending.Push(new KeyValuePair<ulong, DirectoryInfo>(RootFrn, new DirectoryInfo(Drive.TrimEnd('\\', '/') + Path.DirectorySeparatorChar)));
            while (pending.Count > 0)
            {
                var folder = pending.Pop();
                FileSystemInfo[] entries;
                try
                {
                    entries = folder.Value.GetFileSystemInfos();
                }
                catch (Exception ex) when (ex is UnauthorizedAccessException || ex is IOException)
                {
                    continue;
                }

                foreach (var entry in entries)
                {
                    var frn = ++nextFrn;
                    if (entry is DirectoryInfo dir)
                    {
                        Directories[frn] = new FileNameAndFrn(dir.Name, folder.Key);
                        if ((dir.Attributes & FileAttributes.ReparsePoint) == 0)
                            pending.Push(new KeyValuePair<ulong, DirectoryInfo>(frn, dir));
                    }
                    else if (fileExtensions == null || fileExtensions.Contains(entry.Extension.TrimStart('.'), StringComparer.OrdinalIgnoreCase))
                    {
                        files[frn] = new FileNameAndFrn(entry.Name, folder.Key);
                    }
                }
            }
        }

        public struct FILETIME
        {
            public uint DateTimeLow;
            public uint DateTimeHigh;
        }

        public struct WIN32_FILE_ATTRIBUTE_DATA
        {
            public FileAttributes dwFileAttributes;
            public FILETIME ftCreationTime;
            public FILETIME ftLastAccessTime;
            public FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
        }

        /// <summary>
        /// Reads the standard attribute data (fInfoLevelId 0) of a file or folder; false when it
        /// does not exist.
        /// </summary>
        public static bool GetFileAttributesEx(string lpFileName, int fInfoLevelId, ref WIN32_FILE_ATTRIBUTE_DATA lpFileInformation)
        {
            FileSystemInfo info = new FileInfo(lpFileName);
            if (!info.Exists)
            {
                info = new DirectoryInfo(lpFileName);
                if (!info.Exists)
                    return false;
            }

            ulong size = info is FileInfo file ? (ulong)file.Length : 0;
            lpFileInformation.dwFileAttributes = info.Attributes;
            lpFileInformation.ftCreationTime = ToFileTime(info.CreationTimeUtc);
            lpFileInformation.ftLastAccessTime = ToFileTime(info.LastAccessTimeUtc);
            lpFileInformation.ftLastWriteTime = ToFileTime(info.LastWriteTimeUtc);
            lpFileInformation.nFileSizeHigh = (uint)(size >> 32);
            lpFileInformation.nFileSizeLow = (uint)size;
            return true;
        }

        private static FILETIME ToFileTime(DateTime utc)
        {
            long ticks = utc.ToFileTimeUtc();
            return new FILETIME { DateTimeLow = (uint)ticks, DateTimeHigh = (uint)(ticks >> 32) };
        }
    }
}
