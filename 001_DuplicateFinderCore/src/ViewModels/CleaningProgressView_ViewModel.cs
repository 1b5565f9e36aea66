/*
 * Runs the deletion screen and the result screen that follows it. The progress view model counts
 * the files marked for removal and listens to static deletion events. When started, it gives the
 * marked files to an AsyncFileDeleter. Each progress event updates the text and the bar value. On
 * completion it either goes back to the cleaning view or passes the files that no longer exist on
 * disk to the result view. The result view model turns the files it receives into a count and
 * total-size summary, and offers going back, closing and opening a web page.
 */
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.Core.ViewModels.ListView;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;

namespace DuplicateFinder.Core.ViewModels
{
    #region Progress views

    public class CleaningProgressView_ViewModel : PropertyChangedBase
    {
        #region Member variables

        List<ListItemViewModel_IFileInfo> fileInfoVMs_ = null;
        /// <summary>
        /// Counted once in the constructor and used as the total in every progress text, so marks
        /// changed afterwards do not alter it.
        /// </summary>
        int selectedForRemovalCount_ = 0;
        string progressText_ = null;
        double progressValue_ = 0;
        /// <summary>
        /// Null until StartRemovalOfDuplicates first runs; a new deleter replaces it on each start
        /// that finds no deletion running.
        /// </summary>
        AsyncFileDeleter deleter_ = null;

        #endregion


            #region Member properties

        public Command CloseCommand { get; set; } = null;
        public Command CancelCommand { get; set; } = null;

        public List<ListItemViewModel_IFileInfo> FileInfoVMs
        {
            get { return fileInfoVMs_; }
            set { SetValue(ref fileInfoVMs_, value); }
        }

        public string ProgressText
        { 
            get { return progressText_; }
            set { SetValue(ref progressText_, value); }
        }

        public double ProgressValue 
        { 
            get { return progressValue_; }
			// Only DeleteFilesProgressChanged writes this, from the values carried by deletion
			// events.
			private set { SetValue(ref progressValue_, value); }
        }

        #endregion

        #region Initialization

        public CleaningProgressView_ViewModel(List<ListItemViewModel_IFileInfo> fileInfoVMs)
        {
            this.FileInfoVMs = fileInfoVMs;

            // These are static events; DeleteFilesComplete unsubscribes, so this view model does
            // not get the progress and completion of later deletions.
            ModelEventAggregator.DeleteFilesProgressChanged += DeleteFilesProgressChanged;
            ModelEventAggregator.DeleteFilesComplete += DeleteFilesComplete;


            // Example: five entries with two marked for removal give 2, and the initial text fills
            // the format with 0 as the deleted count and 2 as the total.
            this.selectedForRemovalCount_ = (from fileInfoVM in this.FileInfoVMs
                                             where fileInfoVM.IsSelectedForRemoval == true
                                             select fileInfoVM).ToList().Count;

			this.CloseCommand = new Command(() => EventAggregator.Invoke_RequestCloseProgram(this, 0));
            this.ProgressText = string.Format(AppStrings.CleaningProgressView_ProgressText, 0, selectedForRemovalCount_);
        }

        /// <summary>
        /// Unsubscribing first means no late progress event can overwrite the text after
        /// completion. It goes back to the cleaning view only when the run failed and the model
        /// still holds duplicate groups. A failure with no groups left goes to the result view,
        /// like a success.
        /// </summary>
        private async void DeleteFilesComplete(object sender, bool success)
        {
            ModelEventAggregator.DeleteFilesProgressChanged -= DeleteFilesProgressChanged;
            ModelEventAggregator.DeleteFilesComplete -= DeleteFilesComplete;
			if (success == false && ModelManager.Algorithms.Duplicates.Count > 0)
			{
				GlobalsCore.MainPage.ShowCleaningView();
			}
			else
            {
                // Not all selected files might actually have been removed, remove the once that aren't from the view models. 
                // So that CleaningResultView doesn't claim files that aren't really deleted
                var removedFilesInfoVMs = (from fileInfoVM in this.FileInfoVMs where File.Exists(fileInfoVM.FileInfo.FilePath) == false select fileInfoVM).ToList();

                // The slide-out animation plays only when the current view really is a
                // CleaningProgressView; otherwise the result view appears without it.
                var progressView = GlobalsCore.MainPage.CurrentView as Views.CleaningProgressView;
                if (progressView != null)
                {
                    await progressView.DoMoveLeftAnimation();
                }

                GlobalsCore.MainPage.ShowCleaningResultView(removedFilesInfoVMs);
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Calling this while a deletion is running does nothing, so only one run is active at a
        /// time. The marked entries' file infos go to a fresh deleter, and its progress and
        /// completion come back through the static events subscribed in the constructor.
        /// </summary>
        public void StartRemovalOfDuplicates()
        {
            if (this.deleter_?.IsRunning != true)
            {
                List<IoC.IFileInfo> filesToBeRemoved = new List<IoC.IFileInfo>();
                foreach (var fileInfoVM in this.FileInfoVMs)
                {
                    if (fileInfoVM.IsSelectedForRemoval == true)
                    {
                        filesToBeRemoved.Add(fileInfoVM.FileInfo);
                    }
                }

				deleter_ = new AsyncFileDeleter();
                deleter_.StartRemovalOf(filesToBeRemoved);
            }
        }

		/// <summary>
		/// Example: with 3 files deleted, 4 selected and a Progress of 0.7500004, the format gets 3
		/// and 4 and the bar value becomes 0.75 after rounding to five decimals.
		/// </summary>
		private void DeleteFilesProgressChanged(object sender, ModelEventAggregator.Progress_FileRemoval e)
		{
            ProgressText = string.Format(AppStrings.CleaningProgressView_ProgressText, e.DeletedFilesCount, selectedForRemovalCount_);
            ProgressValue = Math.Round(e.Progress, 5);
		}

        /// <summary>
        /// Returns true only when a running deleter was told to cancel. Before any start or after a
        /// run ends it returns false, so the caller must deal with the request itself.
        /// </summary>
        public bool StartCancel()
        {
            var didCancel = false;

            if (deleter_?.IsRunning == true)
            {
                deleter_.Cancel();
                didCancel = true; // let the parent view know that we handled its request.
            }

            return didCancel;    
        }

		#endregion
	}

	/// <summary>
	/// Receives the entries the progress view model found missing from disk and reports only their
	/// count and summed size.
	/// </summary>
	public class CleaningResultView_ViewModel : PropertyChangedBase
    { 
        #region Member variables

        List<ListItemViewModel_IFileInfo> fileInfoVMs_ = null;
        string resultDetails_;

        #endregion

        #region Member properties

        public Command BackCommand { get; set; } = null;
        public Command CloseCommand { get; set; } = null;
        public Command BuyCommand { get; set; } = null;
        public string ResultDetails 
        { 
            get { return resultDetails_; }
            set { SetValue(ref resultDetails_, value); }
        }

        #endregion


        #region Initialization

        public CleaningResultView_ViewModel(List<ListItemViewModel_IFileInfo> fileInfoVMs)
        {
            this.fileInfoVMs_ = fileInfoVMs;
            this.BackCommand = new Command(OnBackCommand);
			this.CloseCommand = new Command(() => EventAggregator.Invoke_RequestCloseProgram(this, 0));
            this.BuyCommand = new Command(() => System.Diagnostics.Process.Start("https://www.store.example/suite/buy?phash=dupfinder"));

            // Sizes are summed as ulong. Example: files of 1000 and 2500 bytes give a count of 2
            // and a size of 3500, which is passed to SizeInBytesToString.
            ulong removedFilesSize = 0;
            ulong removedFilesCount = 0;
            foreach (var fileInfoVM in fileInfoVMs_)
            {
                removedFilesSize += fileInfoVM.FileInfo.Size;
                removedFilesCount += 1;
            }

			// The singular string is chosen only for a count of exactly 1, so an empty list uses
			// the plural form with 0.
			string removedFilesText = string.Format(removedFilesCount == 1 ? AppStrings.CleaningResultView_FileCleaned : AppStrings.CleaningResultView_FilesCleaned, removedFilesCount);
            string removedFilesSizeText = string.Format(AppStrings.CleaningResultView_SizeCleaned, GlobalsCore.SizeInBytesToString(removedFilesSize, true));
            this.ResultDetails = removedFilesText + "\n" + removedFilesSizeText;
        }

        /// <summary>
        /// The slide-right animation plays only when the current view is a CleaningResultView, and
        /// the start view is shown afterwards in either case.
        /// </summary>
        private async void OnBackCommand()
        {
            var resultView = GlobalsCore.MainPage.CurrentView as Views.CleaningResultView;
            if (resultView != null)
            {
                await resultView.DoMoveRightAnimation();
            }

            GlobalsCore.MainPage.ShowStartView(this);
        }

        #endregion
    }

    #endregion
}
