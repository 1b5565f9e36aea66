/*
 * Turns the duplicates found by the model layer into a three-level tree: file type filters,
 * duplicate groups, and file entries, where each group's original comes first. An extra filter
 * with no type sits at the head and lists every group of every type. A flat list of all file
 * entries is what the delete command passes on to the progress view. Every file entry's
 * PropertyChanged is hooked. Marking a file adjusts a running selected size and count, and marking
 * a folder spreads the choice to all entries in that directory. The constructor builds the tree,
 * then hooks the events, then sets the initial selection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.ViewModels.ListView;
using Xamarin.Forms;

namespace DuplicateFinder.Core.ViewModels
{
	public class CleaningView_ViewModel : PropertyChangedBase
    {
        #region Member variables

        /// <summary>
        /// The typeless filter built from DuplicatesInfos; it is created last and inserted at index
        /// 0 of FileTypeFilters.
        /// </summary>
        ListItemViewModel_FileTypeFilter _allFileTypesFilter;
        List<ListItemViewModel_FileTypeFilter> _fileTypeFilters = new List<ListItemViewModel_FileTypeFilter>();
        ListItemViewModel_FileTypeFilter _currentFileTypeFilter;

        /// <summary>
        /// Every duplicate group of every type, sorted by original file name.
        /// </summary>
        List<ListItemViewModel_DuplicatesInfo> _duplicatesInfos = new List<ListItemViewModel_DuplicatesInfo>();
        ListItemViewModel_DuplicatesInfo _currentDuplicateInfo;
        /// <summary>
        /// Every file entry of every group, in DuplicatesInfos order with each original before its
        /// copies; deletion and folder selection both work on this list.
        /// </summary>
        List<ListItemViewModel_IFileInfo> _fileInfoViewModels = new List<ListItemViewModel_IFileInfo>();

        /// <summary>
        /// Adjusted step by step in FileInfoVM_PropertyChanged rather than recomputed from the
        /// entries.
        /// </summary>
        ulong selectedDuplicatesSize_ = 0;
        int selectedDuplicatesCount_ = 0;

        #endregion


        #region Member properties

        public Command DeleteFilesCommand { get; private set; } = null;
        public Command CloseCommand { get; private set; } = null;
        public Command BackCommand { get; private set; } = null;

        public List<ListItemViewModel_FileTypeFilter> FileTypeFilters
        {
            get { return _fileTypeFilters; }
            private set { SetValue(ref _fileTypeFilters, value); }
        }

        public ListItemViewModel_FileTypeFilter CurrentFileTypeFilter
        {
            get { return _currentFileTypeFilter; }
            set { SetValue(ref _currentFileTypeFilter, value); }
        }

        public List<ListItemViewModel_DuplicatesInfo> DuplicatesInfos
        {
            get { return _duplicatesInfos; }
            set { SetValue(ref _duplicatesInfos, value); }
        }

        public ListItemViewModel_DuplicatesInfo CurrentDuplicateInfo
        {
            get { return _currentDuplicateInfo; }
            set { SetValue(ref _currentDuplicateInfo, value); }
        }

        public List<ListItemViewModel_IFileInfo> FileInfoViewModels
        {
            get { return _fileInfoViewModels; }
            private set { SetValue(ref _fileInfoViewModels, value); }
        }

        public ulong SelectedSize
        {
            get { return selectedDuplicatesSize_; }
            set { SetValue(ref selectedDuplicatesSize_, value); }
        }

        public int SelectedCount
        {
            get { return selectedDuplicatesCount_; }
            set { SetValue(ref selectedDuplicatesCount_, value); }
        }

		#endregion


		#region Initialization

		/// <summary>
		/// Building must come before index 0 is read, and FileTypeFilters[0].ChildViewModels[0]
		/// needs at least one duplicate group in the model. Hooks are registered before the
		/// selection states are set, so property changes raised by setting them can reach
		/// FileInfoVM_PropertyChanged.
		/// </summary>
		public CleaningView_ViewModel()
        {
			this.DeleteFilesCommand = new Command(() => GlobalsCore.MainPage.ShowCleaningProgressView(this.FileInfoViewModels));
			this.CloseCommand = new Command(() => EventAggregator.Invoke_RequestCloseProgram(this, 0));
			this.BackCommand = new Command(() => GlobalsCore.MainPage.ShowStartView(this));

			BuildViewModels();
            RegisterAtViewModels();

            // Set inital filter "All file types" as selected
            FileTypeFilters[0].IsSelected = true;
            // Set the first duplicate of that filter as selected
            FileTypeFilters[0].ChildViewModels[0].IsSelected = true;

            // Set the inital filter as selected
            FileTypeFilters.Find((x) => !x.FileType.HasValue).ChildrenSelectionState = Controls.SelectionStates.Selected;
            // ... and it is the Other category filter that is inital removed
            FileTypeFilters.Find((x) => x.FileType == FileType.other).ChildrenSelectionState = Controls.SelectionStates.UnSelected;
        }

        /// <summary>
        /// Groups the model's duplicates by type in parallel and wraps each group with its original
        /// first. From that it derives the sorted list of all groups, the flat file list, one
        /// filter per FileType value, the parent links, and finally the typeless head filter.
        /// </summary>
        private void BuildViewModels()
        {
            var filteredDuplicates = new ConcurrentDictionary<FileType, List<ListItemViewModel_DuplicatesInfo>>();
            (from duplicate in ModelManager.Algorithms.Duplicates.AsParallel()
             group duplicate by duplicate.Type into filterGroup
             select filterGroup).ForAll((group) =>
             {
                 foreach (var duplicate in group.ToList())
                 {
                     var fileInfoVMs = new List<ListItemViewModel_IFileInfo>();

                     fileInfoVMs.Add(new ListItemViewModel_IFileInfo(duplicate.Original));
                     // Index 0 is the original; every later entry is a copy.
                     fileInfoVMs[0].IsOriginalFile = true;
                     foreach (var duplicateFileInfo in duplicate.Duplicates)
                     {
                         fileInfoVMs.Add(new ListItemViewModel_IFileInfo(duplicateFileInfo));
                     }

                     var duplicatesInfo = new ListItemViewModel_DuplicatesInfo(fileInfoVMs);
                     duplicatesInfo.OriginalFileName = duplicate.Original.FileName;
                     // Space freed if all copies go. Example: a 2,000,000-byte original with three
                     // duplicates gives 6,000,000.
                     duplicatesInfo.DuplicatesSize = duplicate.Original.Size * ((ulong)duplicate.Duplicates.Count);

                     // Grouping yields distinct keys, so each key's list is created and filled by
                     // a single parallel task; the concurrent dictionary covers the shared
                     // dictionary itself.
                     if (!filteredDuplicates.ContainsKey(group.Key))
                         filteredDuplicates[group.Key] = new List<ListItemViewModel_DuplicatesInfo>();
                     filteredDuplicates[group.Key].Add(duplicatesInfo);
                 }
             });

            // Dictionary enumeration and parallel completion order are not fixed, so the combined
            // list is sorted by name right after.
            var groupedDuplicates = from keyValuePair in filteredDuplicates
                                    from listEntry in keyValuePair.Value
                                    select listEntry;
            DuplicatesInfos.AddRange(groupedDuplicates);
            DuplicatesInfos.Sort(CompareDuplicateInfoByName);


            // Fill the newly created view models in to the flat list
            var flatDuplicates = from duplicate in DuplicatesInfos
                                 from child in duplicate.ChildViewModels
                                 select child;
            // Built after sorting, so the flat list follows the same group order as
            // DuplicatesInfos.
            FileInfoViewModels.AddRange(flatDuplicates);


            // Covert to an ordinary list
            foreach (FileType fileType in Enum.GetValues(typeof(FileType)))
            {
                // A type with no duplicates still gets a filter with an empty list, giving exactly
                // one filter per FileType value before the head filter is added.
                var resultList = new List<ListItemViewModel_DuplicatesInfo>();
                if (filteredDuplicates.ContainsKey(fileType))
                {
                    resultList = filteredDuplicates[fileType];
                }
                FileTypeFilters.Add(new ListItemViewModel_FileTypeFilter(resultList, fileType));
            }

            // Set up parent relationships
            foreach (var fileTypeFilter in FileTypeFilters)
            {
                foreach (var duplicatesInfo in fileTypeFilter.ChildViewModels)
                {
                    // Links are set through the typed filters only, so each group's parent is its
                    // own type filter, not the typeless one.
                    duplicatesInfo.ParentViewModel = fileTypeFilter;

                    foreach (var fileInfoVM in duplicatesInfo.ChildViewModels)
                    {
                        fileInfoVM.ParentViewModel = duplicatesInfo;
                    }
                }
            }

            // All file types filter
            this._allFileTypesFilter = new ListItemViewModel_FileTypeFilter(DuplicatesInfos, null);

            // Add on head to duplicate filter list
            FileTypeFilters.Insert(0, _allFileTypesFilter);
        }

        /// <summary>
        /// Puts null before non-null and treats two nulls as equal; otherwise it uses
        /// string.CompareTo, which compares by the current culture.
        /// </summary>
        private static int CompareDuplicateInfoByName(ListItemViewModel_DuplicatesInfo x, ListItemViewModel_DuplicatesInfo y)
        {
            if (x == null)
            {
                return y == null ? 0 : -1;
            }
            else
            {
                if (y == null)
                    return 1;
                else
                    return x.OriginalFileName.CompareTo(y.OriginalFileName);
            }
        }

        /// <summary>
        /// The typeless filter is skipped. It is built from DuplicatesInfos, which holds the same
        /// group objects as the typed filters, so each entry is reached once through its type.
        /// </summary>
        private void RegisterAtViewModels()
        {
            // Register for events and update the selected info text
            (from fileTypeFilter in FileTypeFilters.AsParallel()
             where fileTypeFilter.FileType.HasValue == true
             from duplicatesInfo in fileTypeFilter.ChildViewModels
             select new { fileTypeFilter, duplicatesInfo }
            into e
             from fileInfoVM in e.duplicatesInfo.ChildViewModels
             select fileInfoVM).ForAll((fileInfoVM) =>
             {
                 fileInfoVM.PropertyChanged += FileInfoVM_PropertyChanged;
             });
        }

        /// <summary>
        /// Example: marking a 4096-byte file adds 4096 to SelectedSize and 1 to SelectedCount, and
        /// unmarking it subtracts the same. This keeps the totals right only if each real toggle is
        /// reported once.
        /// </summary>
        private void FileInfoVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var fileInfoVM = (ListItemViewModel_IFileInfo)sender;

            switch (e.PropertyName)
            {
                case "IsSelectedForRemoval":
                    if (fileInfoVM.IsSelectedForRemoval == true)
                    {
                        SelectedSize += fileInfoVM.FileInfo.Size;
                        SelectedCount++;
                    }
                    else
                    {
                        SelectedSize -= fileInfoVM.FileInfo.Size;
                        SelectedCount--;
                    }
                    break;

                // Copies the sender's folder choice to every entry with the same FullDirPath in
                // any group, the sender included. Each IsSelectedForRemoval it sets that raises a
                // change comes back through the first case and moves the totals.
                case "FolderSelectedForRemoval":
                    foreach (var fileInfoVMFlat in FileInfoViewModels)
                    {
                        if (fileInfoVM.FileInfo.FullDirPath == fileInfoVMFlat.FileInfo.FullDirPath)
                        {
                            fileInfoVMFlat.IsSelectedForRemoval = fileInfoVM.FolderSelectedForRemoval;
                            fileInfoVMFlat.FolderSelectedForRemoval = fileInfoVM.FolderSelectedForRemoval;
                        }
                    }
                    break;
            }
		}

		#endregion
	}
}
