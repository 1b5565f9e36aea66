using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.ViewModels.ListView;
using DuplicateFinder.WPF.Events;
using DuplicateFinder.WPF.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.WPF.IoC.Tools;
using DuplicateFinder.Core;

namespace DuplicateFinder.WPF.Controls
{
	/// <summary>
	/// Duplicate finder all in one view, 
	/// with these 3 list items: FileTypeFilter, DuplicatesList, FileInfoList 
	/// and a Details for backup when you dont't have enough room to see the 3 lists
	/// </summary>
	public partial class DuplicatesList : UserControl
	{
		/// <summary>
		/// The source collection - all items in the right place
		/// </summary>
		public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(nameof(DataSource), typeof(List<ListItemViewModel_FileTypeFilter>), typeof(DuplicatesList), new PropertyMetadata(null));
		public List<ListItemViewModel_FileTypeFilter> DataSource
		{
			get { return (List<ListItemViewModel_FileTypeFilter>)GetValue(DataSourceProperty); }
			set { SetValue(DataSourceProperty, value); }
		}

		/// <summary>
		/// The current 'FileTypeFilter' - with all his 'DuplicatesInfo' childs
		/// </summary>
		public static readonly DependencyProperty CurrentFileTypeFilterProperty = DependencyProperty.Register(nameof(CurrentFileTypeFilter), typeof(ListItemViewModel_FileTypeFilter), typeof(DuplicatesList));
		public ListItemViewModel_FileTypeFilter CurrentFileTypeFilter
		{
			get { return (ListItemViewModel_FileTypeFilter)GetValue(CurrentFileTypeFilterProperty); }
			set { SetValue(CurrentFileTypeFilterProperty, value); }
		}

		/// <summary>
		/// The current 'DuplicatesInfo' - with all his 'FileInfo' childs
		/// </summary>
		public static readonly DependencyProperty CurrentDuplicateInfoProperty = DependencyProperty.Register(nameof(CurrentDuplicateInfo), typeof(ListItemViewModel_DuplicatesInfo), typeof(DuplicatesList));
		public ListItemViewModel_DuplicatesInfo CurrentDuplicateInfo
		{
			get { return (ListItemViewModel_DuplicatesInfo)GetValue(CurrentDuplicateInfoProperty); }
			set { SetValue(CurrentDuplicateInfoProperty, value); }
		}

		private Cursor _cursorBeforeMouseEnter;


		/// <summary>
		/// Creates the control UI
		/// </summary>
		public DuplicatesList()
		{
			InitializeComponent();
			// Bindings in the XAML target this control's dependency properties, so it is its own
			// data context.
			DataContext = this;

			listView_FileTypeFilter.SelectionChanged += ListView_FileTypeFilter_SelectionChanged;
			listView_Duplicates.SelectionChanged += ListView_Duplicates_SelectionChanged;
			listView_FileInfo.SelectionChanged += ListView_FileInfo_SelectionChanged;

			imgDeleteSelection.Source = GlobalsWPF.getImageFromResources(ImageNames.CleaningViewTrashbinIcon);
            Xamarin.Forms.Size size = new ImageTools().getDPIScaledSize(GlobalsCore.ResourceDirectory + ImageNames.CleaningViewTrashbinIcon);
            imgDeleteSelection.Width = size.Width;
            imgDeleteSelection.Height = size.Height;
            EventAggregator.WindowSizeChanged += EventAggregator_WindowSizeChanged;
            // The event is static, so the handler is removed while the control is out of the
            // window and added again, once, when it returns.
            Unloaded += (s, e) => EventAggregator.WindowSizeChanged -= EventAggregator_WindowSizeChanged;
            Loaded += (s, e) => { EventAggregator.WindowSizeChanged -= EventAggregator_WindowSizeChanged; EventAggregator.WindowSizeChanged += EventAggregator_WindowSizeChanged; };
		}

		private void EventAggregator_WindowSizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Refresh regenerates the item containers, so their templates lay out again for the
			// new window size.
			listView_FileTypeFilter.Items.Refresh();
			listView_Duplicates.Items.Refresh();
			listView_FileInfo.Items.Refresh();
		}

		/// <summary>
		/// The first user clicks the left list (FileTypeFilter)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ListView_FileTypeFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Events that only remove items, such as a cleared selection, keep the current file
			// type.
			if (e.AddedItems.Count > 0)
			{
				// Deselect the previous file type's groups before switching, so they carry no
				// selection when that file type is shown again.
				if (CurrentFileTypeFilter != null)
				{
					// clear selection of childs in middle list (DuplicatesInfos)
					foreach (ListItemViewModel_DuplicatesInfo di in CurrentFileTypeFilter?.ChildViewModels)
					{
						di.IsSelected = false;
					}
				}
				// Only the first added item counts. It is null if that item is not a file type
				// filter.
				CurrentFileTypeFilter = e.AddedItems[0] as ListItemViewModel_FileTypeFilter;
			}
		}

		/// <summary>
		/// Now he clicks the middle list (DuplicatesInfo)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ListView_Duplicates_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
                borderPreviewImage.Visibility = Visibility.Visible;
                CurrentDuplicateInfo = e.AddedItems[0] as ListItemViewModel_DuplicatesInfo;
			}
			else
			{
				// Hidden, not Collapsed, keeps the preview's space reserved so the layout does not
				// shift.
				borderPreviewImage.Visibility = Visibility.Hidden;
				CurrentDuplicateInfo = null;
			}
		}

		/// <summary>
		/// And in the right list (FileInfo) he selects one item
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void ListView_FileInfo_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The whole selection counts, not just this event's added items.
			int selectedItemsCount = listView_FileInfo.SelectedItems.Count;

			if (selectedItemsCount > 0)
			{
				imgDeleteSelection.Visibility = Visibility.Visible;
				txtDeleteSelection.Visibility = Visibility.Visible;
			}
			else
			{
				imgDeleteSelection.Visibility = Visibility.Collapsed;
				txtDeleteSelection.Visibility = Visibility.Collapsed;
			}
			if (selectedItemsCount == 1)
			{
				// The first listed file's size stands for every copy, since the files in a group
				// are treated as equal in size.
				string spaceToFree = GlobalsCore.SizeInBytesToString((listView_FileInfo.Items[0] as ListItemViewModel_IFileInfo).FileInfo.Size, true);
				txtDeleteSelection.AnimatedText = String.Format(AppStrings.CleaningPage_OneItemSelectedForRemoval, spaceToFree);
			}
			else if (selectedItemsCount > 1)
			{
				// This is the total number of files in the group, shown beside the selected count.
				int fileCount = listView_FileInfo.Items.Count;
				// For example, 3 of 4 copies selected at 2,000,000 bytes each frees 6,000,000
				// bytes. The cast keeps the product in ulong.
				string spaceToFree = GlobalsCore.SizeInBytesToString((listView_FileInfo.Items[0] as ListItemViewModel_IFileInfo).FileInfo.Size * (ulong)selectedItemsCount, true);
				txtDeleteSelection.AnimatedText = String.Format(AppStrings.CleaningPage_ItemsSelectedForRemoval, selectedItemsCount, fileCount, spaceToFree);
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
		}

		/// <summary>
		/// A CheckBox is unchecked, if we should show an info message
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkBox_Unchecked(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox checkBox)
			{
				if (RuntimeSettings.ShowDuplicatesListCheckBoxMessage)
				{
				}
			}
		}

		private void Image_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Saved so that leaving the image restores whatever cursor was set before.
			_cursorBeforeMouseEnter = this.Cursor;
			this.Cursor = Cursors.Hand;
		}

		private void Image_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			this.Cursor = _cursorBeforeMouseEnter;
		}

		private void Image_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Opens the file selected in the right list, or the first one if several are selected.
			// Does nothing when nothing is selected.
			ListItemViewModel_IFileInfo listItem = listView_FileInfo.SelectedItem as ListItemViewModel_IFileInfo;
			if (listItem != null)
			{
				listItem.OpenFile?.Execute(null);
			}
		}

		private void TextBlock_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is TextBlock textBlock)
			{
				// Now get the ListViewItem like a Breadcrump
				if (textBlock.TemplatedParent is ListViewItem parent)
				{
					if (parent.DataContext is ListItemViewModel_IFileInfo listItem)
					{
						listItem.OpenInExplorer?.Execute(null);
					}
				}
			}
		}
	}
}
