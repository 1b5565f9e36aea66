/*
 * Drives the progress screen through the two phases of a search: listing the folder's files, then
 * grouping them by hash. The constructor subscribes to the model's start, progress and completion
 * events. A successful file list starts the hash grouping, a successful grouping slides on to the
 * result view, and any failure returns to the start view. Progress from both phases is mapped onto
 * one bar, and external check modules run in the background alongside. StartCancel stops whichever
 * phase is running.
 */
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Model;
using System;
using Xamarin.Forms;
using static DuplicateFinder.Core.Events.ModelEventAggregator;

namespace DuplicateFinder.Core.ViewModels
{
    public class ProgressView_ViewModel : PropertyChangedBase
    {
        private double progressValue_;
        public double ProgressValue
        {
            get { return progressValue_; }
            private set { SetValue(ref progressValue_, value); }
        }

        private string progressText_;
        public string ProgressText
        {
            get { return progressText_; }
            private set { SetValue(ref progressText_, value); }
        }

        private IFileSystemHelper fileSystemHelper_;

        public string FolderPath
        {
            get { return fileSystemHelper_.CurrentFolderPath; }
        }

        public Command CancelCommand { get; set; }
        public Command CloseCommand { get; set; }

        public ProgressView_ViewModel(IFileSystemHelper FileSystem)
        {
            fileSystemHelper_ = FileSystem;
            ModelEventAggregator.GetFileListStarted += GetFileListStarted;
            GetFileListCompleted += OnGetFileListCompleted;
            GetFileListProgressChanged += OnProgressChanged;
            ModelEventAggregator.GroupedByHashesStarted += GroupedByHashesStarted;
            GroupedByHashesProgressChanged += OnProgressChanged;
            ModelEventAggregator.GroupedByHashesComplete += GroupedByHashesComplete;

            CloseCommand = new Command(() => { EventAggregator.Invoke_RequestCloseProgram(this, 0); });

            // If the scan finished before these handlers were attached, the completion handler is
            // called directly so the next step still happens; a canceled scan counts as
            // unsuccessful.
            if (!FileSystem.IsRunning)
            {
                OnGetFileListCompleted(this, !FileSystem.IsCanceled);
            }

            StartExternalChecksAsync();

        }

        private async void StartExternalChecksAsync()
        {
            var externalManager = ModelManager.ExternalCheckModulManager;
            // Without a manager the list is empty, and the completion event reports false because
            // nothing was checked.
            var checkModules = externalManager?.GetLoadedCheckModules() ?? new System.Collections.Generic.List<IExternalCheckModule>();
            // Modules run one after another, each awaited before the next starts.
            foreach (var checkModule in checkModules)
            {
                await externalManager?.ExecuteCheck(checkModule);
            }

            bool fileWasChecked = externalManager != null;
            Invoke_ExternalChecksCompleted(this, fileWasChecked);
        }

        private void GroupedByHashesStarted(object sender, string e)
        {
            ProgressText = e;
        }

        private void GetFileListStarted(object sender, string e)
        {
            ProgressText = e;
        }

        /// <summary>
        /// The file-list phase fills the first half of the bar and hashing fills the second. A
        /// value of 0.4 shows as 0.2 while listing and as 0.7 while hashing. Other senders update
        /// only the text.
        /// </summary>
        private void OnProgressChanged(object sender, Progress progress)
        {
            if (sender is IFileSystemHelper)
            {
                ProgressValue = Math.Round(progress.Value, 5)*0.5;
            }
            else if (sender is DuplicateFinderAlgorithms)
            {
                ProgressValue = (Math.Round(progress.Value, 5)*0.5)+0.5;
            }

            ProgressText = progress.InfoText;
        }

        private async void OnGetFileListCompleted(object sender, bool successful)
        {
            if (successful)
            {
                await ModelManager.Algorithms.GetGroupedByHashesAsync();
            }
            else
            {
                GlobalsCore.MainPage.ShowStartView(this);
            }
        }

        private async void GroupedByHashesComplete(object sender, bool successful)
        {
            if (successful)
            {
                // The slide animation plays only while the progress view is still shown.
                if (GlobalsCore.MainPage.CurrentView is Views.ProgressView view)
                {
                    await view.DoMoveLeftAnimation();
                }

                GlobalsCore.MainPage.ShowResultView();

            }

            else
            {
                GlobalsCore.MainPage.ShowStartView(this);
            }
        }

        public bool StartCancel()
        {
            bool canceled = false;

            // The file scan is checked first, then the hashing. The result tells the caller
            // whether anything was running to cancel.
            if (fileSystemHelper_?.IsRunning ?? false)
            {
                fileSystemHelper_.Cancel();
                canceled = true;
            }
            else if (ModelManager.Algorithms.IsRunning)
            {
                ModelManager.Algorithms.Cancel();
                canceled = true;
            }

            return canceled;
        }
    }
}
