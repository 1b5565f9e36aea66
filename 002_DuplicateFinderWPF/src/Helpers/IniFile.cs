using DuplicateFinder.WPF.IoC;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;

namespace DuplicateFinder.WPF.Helpers
{
    /// <summary>
    /// Create a New INI file to store or load data
    /// </summary>
    public class IniFile
    {
        #region Properties

        private string _path;

        #endregion

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern long WritePrivateProfileString(string Section, string Key, string Value, string FilePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        static extern int GetPrivateProfileString(string Section, string Key, string Default, StringBuilder RetVal, int Size, string FilePath);

        public IniFile(string IniPath)
        {
            // The full path is resolved against the current directory once here, so later
            // directory changes do not move the file.
            _path = new System.IO.FileInfo(IniPath).FullName.ToString();
        }

        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Section"></param>
        /// <returns></returns>
        public string Read(string Key, string Section)
        {
            // Values longer than 1023 characters are cut off, because the buffer also holds the
            // terminating character.
            var RetVal = new StringBuilder(1024);
            GetPrivateProfileString(Section, Key, "", RetVal, 1024, _path);
            var readValue = RetVal.ToString();
            // A missing key and an empty value both give null, so KeyExists is false for a key
            // whose value is empty.
            return readValue != "" ? readValue : null;
        }

        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <param name="Key"></param>
        /// <param name="Value"></param>
        /// <param name="Section"></param>
        public void Write(string Key, string Value, string Section)
        {
            WritePrivateProfileString(Section, Key, Value, _path);
        }

        public void DeleteKey(string Key, string Section)
        {
            // For WritePrivateProfileString, a null value deletes the key and a null key deletes
            // the whole section.
            Write(Key, null, Section);
        }

        public void DeleteSection(string Section)
        {
            Write(null, null, Section);
        }

        public bool KeyExists(string Key, string Section)
        {
            return Read(Key, Section) != null;
        }
    }
}
