using DuplicateFinder.Core.IoC;
using DuplicateFinder.WPF.IoC;

using Microsoft.WindowsAPICodePack.Dialogs;
using Microsoft.Win32;
using System.Windows;

namespace DuplicateFinder.WPF.IoC
{
    /// <summary>
    /// A wrapper around the CommonOpenFileDialog used as folder picker
    /// </summary>
    internal class FolderPicker : IFolderPicker
    {
        /// <summary>
        /// Folder path
        /// </summary>
        static private string _folderPath;

        /// <summary>
        /// The path is static, so every FolderPicker shares it. It is null until a dialog first
        /// returns Ok.
        /// </summary>
        public string GetSelectedFolder()
        {           
            return _folderPath;
        }

        public DialogResult ShowDialog()
        {
            #region FolderPicker

            CommonOpenFileDialog dialog = new CommonOpenFileDialog();

            dialog.IsFolderPicker = true;
            dialog.Multiselect = false;
            // The dialog reopens at the last chosen folder. A cancel keeps the previous path.
            dialog.InitialDirectory = _folderPath;

            CommonFileDialogResult DialogResult = dialog.ShowDialog();

            //Wenn der Dialog abgeschickt wird dann setzt er den Dateipfad
            if (DialogResult == CommonFileDialogResult.Ok)
            {
                _folderPath = dialog.FileName;
            }

            // This cast assumes CommonFileDialogResult and Core.IoC.DialogResult use the same
            // numeric values.
            return (Core.IoC.DialogResult)DialogResult;

            #endregion        
        }
    }
}
