/*
 * Aggregates the duplicate groups of one file type, or of all types, into a single filter entry
 * for the cleaning list. The constructor fixes the totals (all files, non-original duplicates and
 * their combined size) and subscribes to every file view model inside every group. Each change in
 * a file's IsSelectedForRemoval updates SelectedCount and rewrites ToolTip. Unless the change came
 * from this entry's own push, it also derives ChildrenSelectionState. Setting
 * ChildrenSelectionState to Selected or UnSelected from outside marks or clears files across all
 * groups, and _isChangedByMe keeps the two directions from feeding each other.
 */
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Converters;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;

namespace DuplicateFinder.Core.ViewModels.ListView
{
    /// <summary>
    /// Stellt einen einzelnen Eintrag in der Listenansicht für die Filter der Dateitypen dar
    /// </summary>
    public class ListItemViewModel_FileTypeFilter : PropertyChangedBase
    {
        #region private fields and properties
        private bool _isSelected;
        private int _duplicatesCount;
        private int _filesCount;
        private int _selectedCount;
        private FileType? _fileType;
        private SelectionStates _childrenSelectionState = SelectionStates.UnSelected;
        /// <summary>
        /// Re-entry guard between the ChildrenSelectionState setter and FileInfo_PropertyChanged.
        /// </summary>
        private bool _isChangedByMe = false;
        private string _toolTip;
        /// <summary>
        /// Sum of the sizes of all non-original files. It is set only in the constructor and shown
        /// in every tool tip.
        /// </summary>
        private ulong _totalDuplicatesSize;
        #endregion
        #region public properties
        /// <summary>
        /// Stellt die Kindelemente der Viewmodels dar
        /// </summary>
        public ObservableCollection<ListItemViewModel_DuplicatesInfo> ChildViewModels { get; private set; }
            = new ObservableCollection<ListItemViewModel_DuplicatesInfo>();
        /// <summary>
        /// Enumwert der Datei, wenn null = Alle Dateitypen
        /// </summary>
        public FileType? FileType
        {
            get => _fileType;
            private set => SetValue(ref _fileType, value);
        }
        public string FileTypeDisplayName { get; private set; }
        /// <summary>
        /// Wird ausgewählt, wenn mindestens ein Kindelement ausgewählt wurde
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetValue(ref _isSelected, value);
        }
        /// <summary>
        /// Anzahl der Dateien; Duplikate + Originale
        /// </summary>
        public int FilesCount
        {
            get => _filesCount;
            set => SetValue(ref _filesCount, value);
        }
        /// <summary>
        /// Anzahl der Duplikate
        /// </summary>
        public int DuplicatesCount
        {
            get => _duplicatesCount;
            set => SetValue(ref _duplicatesCount, value);
        }
        /// <summary>
        /// Anzahl der zum Löschen ausgwählten
        /// </summary>
        public int SelectedCount
        {
            get => _selectedCount;
            set => SetValue(ref _selectedCount, value);
        }
        public SelectionStates ChildrenSelectionState
        {
            get => _childrenSelectionState;
            set
            {
                bool stateChanged = SetValue(ref _childrenSelectionState, value);
                if (stateChanged)
                {
                    // Only Selected and UnSelected are pushed down. The groups subscribe to the
                    // same file view models with their own guard, so each group also recomputes
                    // its own state from these marks, and a push made by a group reaches this
                    // entry's count in the same way.
                    if (ChildrenSelectionState != SelectionStates.PartiallySelected && !_isChangedByMe)
                    {
                        _isChangedByMe = true;

                        foreach (var childViewModel in ChildViewModels)
                        {
                            foreach (var childViewModel2 in childViewModel.ChildViewModels)
                            {
                                // Originals are skipped when marking but cleared on UnSelected.
                                if (!childViewModel2.IsOriginalFile && ChildrenSelectionState == SelectionStates.Selected)
                                {
                                    childViewModel2.IsSelectedForRemoval = true;
                                }
                                else if (ChildrenSelectionState == SelectionStates.UnSelected)
                                {
                                    childViewModel2.IsSelectedForRemoval = false;
                                }
                            }
                        }
                        _isChangedByMe = false;
                    }
                }
            }
        }

        public string ToolTip
        {
            get => _toolTip;
            set => SetValue(ref _toolTip, value);
        }
        #endregion
        #region ctor
        public ListItemViewModel_FileTypeFilter(List<ListItemViewModel_DuplicatesInfo> ViewModelsForThisFilter, FileType? fileType = null)
        {
            FileType = fileType;
            FileTypeDisplayName = (string)new FileTypeToStringConverter().Convert(FileType, typeof(string), null, null);
            foreach (var childViewModel in ViewModelsForThisFilter)
            {
                ChildViewModels.Add(childViewModel);
                // FilesCount counts originals and duplicates, while DuplicatesCount and the size
                // count only non-originals. Two groups of 3 files with one original each give
                // FilesCount 6 and DuplicatesCount 4.
                this.FilesCount += childViewModel.ChildViewModels.Count;
                foreach (var item in childViewModel.ChildViewModels)
                {
                    // Subscribing here means a mark made in any group, or by this entry's own
                    // push, reaches this count.
                    item.PropertyChanged += FileInfo_PropertyChanged;
                    if (!item.IsOriginalFile)
                    {
                        DuplicatesCount++;
                        _totalDuplicatesSize += item.FileInfo.Size;
                    }
                }
            }
        }
        #endregion ctor

        #region private methods
        private void FileInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ListItemViewModel_IFileInfo fileInfo)
            {
                switch (e.PropertyName)
                {
                    case nameof(ListItemViewModel_IFileInfo.IsSelectedForRemoval):
                        int increment = fileInfo.IsSelectedForRemoval ? 1 : -1;
                        SelectedCount += increment;
                        // The size passed to every tool-tip format is the constructor's total over
                        // all duplicates, whatever is currently marked.
                        string selectionSize = GlobalsCore.SizeInBytesToString(_totalDuplicatesSize, true);
                        // The format is chosen by count: more than one includes SelectedCount,
                        // exactly one uses the single form, and zero uses the none-selected form.
                        // ToolTip stays unset until the first mark change.
                        if (SelectedCount > 1)
                        {
                            ToolTip = string.Format(AppStrings.CleaningView_FileTypeFilter_ToolTip, DuplicatesCount, FilesCount, selectionSize, SelectedCount);
                        }
                        else if (SelectedCount == 1)
                        {
                            ToolTip = string.Format(AppStrings.CleaningView_FileTypeFilter_ToolTip_Single, DuplicatesCount, FilesCount, selectionSize);
                        }
                        else
                        {
                            ToolTip = string.Format(AppStrings.CleaningView_FileTypeFilter_ToolTip_NoneSelected, DuplicatesCount, FilesCount, selectionSize);
                        }
                        if (!_isChangedByMe)
                        {
                            _isChangedByMe = true;
                            // Selected means every non-original is marked. With 4 duplicates, 4
                            // marked gives Selected, 2 gives PartiallySelected and 0 gives
                            // UnSelected. Setting the state here with the flag raised stops the
                            // setter from pushing it back down.
                            if (SelectedCount == 0)
                            {
                                ChildrenSelectionState = SelectionStates.UnSelected;
                            }
                            else if (SelectedCount == DuplicatesCount)
                            {
                                ChildrenSelectionState = SelectionStates.Selected;
                            }
                            else
                            {
                                ChildrenSelectionState = SelectionStates.PartiallySelected;
                            }
                            _isChangedByMe = false;
                        }
                        break;
                }
            }
        }
        #endregion private methods
    }
}
