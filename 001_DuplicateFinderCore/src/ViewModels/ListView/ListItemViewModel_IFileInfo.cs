/*
 * Wraps one found file for the list views. It carries flags for its removal mark, a folder-level
 * mark and whether it is the group's original, plus commands that open the file or show it in
 * Explorer. Both commands act only when Device.RuntimePlatform is "WPF" and do nothing on other
 * platforms.
 */
using DuplicateFinder.Core.IoC;
using System.ComponentModel;
using System.Diagnostics;
using Xamarin.Forms;

namespace DuplicateFinder.Core.ViewModels.ListView
{
    public class ListItemViewModel_IFileInfo : Helpers.PropertyChangedBase
    {
        #region private fields and properties
        private bool _isSelectedForRemoval;
        private bool _folderSelectedForRemoval;
        private bool _isOriginalFile;
        private IFileInfo fileInfo_;
        private Xamarin.Forms.Command _openfile;
        private Xamarin.Forms.Command _openInExplorer;

        #endregion
        #region public properties
        public bool IsSelectedForRemoval { 
            get => _isSelectedForRemoval;
            set => SetValue(ref _isSelectedForRemoval, value);
        }
        public bool FolderSelectedForRemoval
        {
            get => _folderSelectedForRemoval;
            set => SetValue(ref _folderSelectedForRemoval, value);
        }
        public bool IsOriginalFile
        {
            get => _isOriginalFile;
            set => SetValue(ref _isOriginalFile, value);
        } 
        public ListItemViewModel_DuplicatesInfo ParentViewModel { get; set; }
        public IFileInfo FileInfo
        {
            get => fileInfo_;
            set => SetValue(ref fileInfo_, value);
        }
        public Command OpenFile
        {
            get => _openfile;
            set => SetValue(ref _openfile, value);
        }
        public Command OpenInExplorer
        {
            get => _openInExplorer;
            set => SetValue(ref _openInExplorer, value);
        }
        #endregion public properties
        #region ctor
        public ListItemViewModel_IFileInfo(IFileInfo FileInfo)
        {
            this.FileInfo = FileInfo;

            // The lambdas capture the constructor parameter FileInfo, which shadows the property
            // here, so later assignments to the property don't change the path the commands use.
            OpenFile = new Command(() => {
                if(Device.RuntimePlatform == "WPF")
                {
                    try
                    {
                        // Starts the file with its associated program; a Win32Exception, such as
                        // when no program is associated, is caught and ignored.
                        Process.Start(FileInfo.FilePath);
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                  
                    }
                }
               
            });

            OpenInExplorer = new Command(() => {
                if (Device.RuntimePlatform == "WPF")
                {
                    // Explorer's /select, switch opens the containing folder with the file
                    // highlighted, and the path is quoted so that spaces survive.
                    Process.Start("explorer.exe", "/select, \"" + FileInfo.FilePath + "\"");
                }

            });

        }
        #endregion ctor
    }
}
