/*
 * Models one group of identical files for the cleaning list. It holds the file view models, counts
 * how many are marked for removal and keeps a three-way selection state in step with those marks.
 * A child's IsSelectedForRemoval change flows up through FileInfo_PropertyChanged into
 * SelectedCount and ChildrenSelectionState. Setting ChildrenSelectionState from outside flows down
 * and marks or clears the children. The shared _isChangedByMe flag keeps the two directions from
 * triggering each other. Selecting the group also loads a preview image of its first file.
 */
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;

namespace DuplicateFinder.Core.ViewModels.ListView
{
    public class ListItemViewModel_DuplicatesInfo : PropertyChangedBase
    {
        private string _originalFileName;
        private ulong _duplicatesSize;
        private bool _isSelected;
        private bool _isAllSelected;
        private int _selectedCount;
        /// <summary>
        /// Re-entry guard shared by the ChildrenSelectionState setter and FileInfo_PropertyChanged;
        /// while it is true, neither pushes its change back to the other.
        /// </summary>
        private bool _isChangedByMe = false;
        private ImageSource _previewImage;

        public string OriginalFileName
        {
            get => _originalFileName;
            set => SetValue(ref _originalFileName, value);
        }

        public ulong DuplicatesSize
        {
            get => _duplicatesSize;
            set => SetValue(ref _duplicatesSize, value);
        }

        public int SelectedCount
        {
            get => _selectedCount;
            set
            {
                SetValue(ref _selectedCount, value);

                // Recomputed on each count change: a group of 3 files with 3 marked gives true,
                // and 2 marked gives false.
                IsAllSelected = SelectedCount == ChildViewModels.Count;
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetValue(ref _isSelected, value);

                // Only a change to true loads a preview, and each new selection loads it again.
                if (_isSelected)
                {
                    GetPreviewImage();
                }
            }
        }

        public bool IsAllSelected
        {
            get => _isAllSelected;
            set
            {
                SetValue(ref _isAllSelected, value);
            }
        }

        private SelectionStates _childrenSelectionState = SelectionStates.UnSelected;
        public SelectionStates ChildrenSelectionState
        {
            get => _childrenSelectionState;
            set
            {
                bool stateChanged = SetValue(ref _childrenSelectionState, value);
                if (stateChanged)
                {
                    // Only a full Selected or UnSelected is pushed down; PartiallySelected just
                    // reflects mixed children. Without the flag check, a state set by
                    // FileInfo_PropertyChanged would loop back and rewrite the children.
                    if(ChildrenSelectionState != SelectionStates.PartiallySelected && !_isChangedByMe)
                    {
                        _isChangedByMe = true;

                        foreach(var childViewModel in ChildViewModels)
                        {
                            // Selecting marks only non-original files, while UnSelected clears
                            // every child, originals included.
                            if (!childViewModel.IsOriginalFile && ChildrenSelectionState == SelectionStates.Selected)
                            {
                                childViewModel.IsSelectedForRemoval = true;
                            }
                            else if (ChildrenSelectionState == SelectionStates.UnSelected)
                            {
                                childViewModel.IsSelectedForRemoval = false;
                            }
                        }
                        _isChangedByMe = false;
                    }
                }
            }
        }

        public ObservableCollection<ListItemViewModel_IFileInfo> ChildViewModels { get; }
            = new ObservableCollection<ListItemViewModel_IFileInfo>();
        public ListItemViewModel_FileTypeFilter ParentViewModel { get; set; }

        public ImageSource PreviewImage
        {
            get
            {
                return _previewImage;
            }
            set
            {
                SetValue(ref _previewImage, value);
            }
        }

        public ListItemViewModel_DuplicatesInfo(List<ListItemViewModel_IFileInfo> fileInfoVMs)
        {
            foreach (var item in fileInfoVMs)
            {
                ChildViewModels.Add(item);
                // Subscribing to each file means a mark made anywhere, including by this group's
                // own push, updates this group's count.
                item.PropertyChanged += FileInfo_PropertyChanged;
            }
        }


        private void FileInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is ListItemViewModel_IFileInfo fileInfo)
            {
                switch (e.PropertyName)
                {
                    case nameof(ListItemViewModel_IFileInfo.IsSelectedForRemoval):
                        // The count moves by one per notification: +1 when the file is now marked,
                        // -1 when it is not. This runs even while the flag is set, so the count
                        // stays right during a push down.
                        int increment = fileInfo.IsSelectedForRemoval ? 1 : -1;
                        SelectedCount += increment;
                        // A change caused by this group's own push leaves the state alone.
                        // Otherwise the state is derived from the count: with 3 files, 0 marked
                        // gives UnSelected, 3 gives Selected and 1 gives PartiallySelected.
                        if (!_isChangedByMe)
                        {
                            _isChangedByMe = true;
                            if (SelectedCount == 0)
                            {
                                ChildrenSelectionState = SelectionStates.UnSelected;
                            }
                            else if (SelectedCount == ChildViewModels.Count)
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

        private async void GetPreviewImage()
        {
            IFilePreviewImage filePreviewImage = DependencyService.Get<IFilePreviewImage>();
            // The service is resolved on each call. The image is assigned once the awaited task
            // finishes, and it always comes from the first child's path.
            PreviewImage = await filePreviewImage.GetImageSource(ChildViewModels[0].FileInfo.FilePath);
        }
    }
}
