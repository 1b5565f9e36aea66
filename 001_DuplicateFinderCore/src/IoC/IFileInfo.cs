using System;

namespace DuplicateFinder.Core.IoC
{
    /// <summary>
    /// The cleaning view shows one filter per value, in this order.
    /// </summary>
    public enum FileType { image, audio, video, document, other }

    public interface IFileInfo
    {
        string FilePath { get; }
        string FullDirPath { get; }
        string FileName { get; }
        ulong Size { get; set; }
        FileType Type { get; }
        DateTime CreationDate { get; set; }
        DateTime LastAccessDate { get; set; }
        DateTime LastWriteDate { get; set; }

        /// <summary>
        /// Hash of the first count bytes, or of the whole file when count is 0.
        /// </summary>
        string GetHash(int count = 0);
        void DeleteFile();
    }
}
