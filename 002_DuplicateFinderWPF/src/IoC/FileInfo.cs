/*
 * Describes one file found on disk through settable path, size, type and timestamp properties, and
 * acts on the file named by FilePath. GetHash returns a Base64 MD5 digest of the whole file or of
 * its first bytes. DeleteFile removes the file.
 */
using DuplicateFinder.Core.IoC;
using System;
using System.Collections.Concurrent;
using System.IO;
using DuplicateFinder.Core.Helpers.Logging;
using System.Security.Cryptography;

namespace DuplicateFinder.WPF.IoC
{
    public class FileInfo : IFileInfo
    {
        static MD5 _md5 = MD5.Create();
        public string FilePath { get; set; } = "";
        public string FullDirPath { get; set; } = "";
        public string FileName { get; set; } = "";
        public UInt64 Size { get; set; }
        public FileType Type { get; set; } = FileType.other;
        public override string ToString()
        {
            return FilePath;
        }

        public DateTime CreationDate { get; set; }
        public DateTime LastAccessDate { get; set; }
        public DateTime LastWriteDate { get; set; }



        public string GetHash(int count = 0)
        {
            string hash = "";
            try
            {
                using (FileStream fs = File.OpenRead(FilePath))
                {
                    // A count of zero or less hashes the whole stream; a positive count hashes
                    // only a buffer of that many bytes read from the start of the file.
                    if (count <= 0)
                        hash = Convert.ToBase64String(_md5.ComputeHash(fs));
                    else
                    {
                        byte[] data = new byte[count];
                        // A file shorter than count leaves the rest of the buffer at zero, and
                        // those zero bytes are hashed too.
                        fs.Read(data, 0, count);
                        hash = Convert.ToBase64String(_md5.ComputeHash(data));
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }
            catch (IOException)
            {
            }
            // An access or I/O failure while opening or reading leaves hash as the empty string it
            // started with.
            return hash;
        }

        public void DeleteFile()
        {
            File.Delete(FilePath);
        }
    }
}
