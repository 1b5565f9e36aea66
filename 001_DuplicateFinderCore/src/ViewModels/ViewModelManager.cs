/*
 * Holds one shared view model per screen in static fields and hands it out, building it on first
 * request. The start and progress view models subscribe to static events in their constructors, so
 * reusing one instance keeps those subscriptions from piling up. The start, progress, result and
 * update view models are never replaced once built. The cleaning and cleaning-progress view models
 * are rebuilt on request, and the cleaning-result view model is built anew on every call.
 */
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.ViewModels.ListView;
using System.Collections.Generic;

namespace DuplicateFinder.Core.ViewModels
{
    public class ViewModelManager
    {
        private static StartView_ViewModel startViewViewModel_;
        private static ProgressView_ViewModel progressViewViewModel_;
        private static ResultView_ViewModel resultViewViewModel_;
        private static CleaningView_ViewModel cleaningViewViewModel_;
        private static CleaningProgressView_ViewModel cleaningProgressViewViewModel_;
        private static CleaningResultView_ViewModel cleaningResultViewViewModel_;
        private static UpdateView_ViewModel updateViewViewModel_;

        public static StartView_ViewModel GetStartViewViewModel()
        {
            if (startViewViewModel_ == null)
            {
                startViewViewModel_ = new StartView_ViewModel();
            }
            return startViewViewModel_;
        }

        public static ProgressView_ViewModel GetProgressViewViewModel()
        {
            if (progressViewViewModel_ == null)
            {
                // Built with whatever helper ModelManager holds at the first request, and that
                // helper stays for the instance's lifetime.
                progressViewViewModel_ = new ProgressView_ViewModel(ModelManager.FileSystemHelper);
            }
            return progressViewViewModel_;
        }

        public static ResultView_ViewModel GetResultViewViewModel()
        {
            if(resultViewViewModel_ == null)
            {
                resultViewViewModel_ = new ResultView_ViewModel(ModelManager.FileSystemHelper);
            }
            return resultViewViewModel_;
        }

        public static CleaningView_ViewModel GetCleaningViewViewModel(bool MakeNewViewModel = false)
        {
            // MakeNewViewModel replaces the cached instance, and the old one is simply dropped
            // from the field.
            if(cleaningViewViewModel_ == null || MakeNewViewModel)
            {
                cleaningViewViewModel_ = new CleaningView_ViewModel();
            }
            return cleaningViewViewModel_;
        }

        public static CleaningProgressView_ViewModel GetCleaningProgressViewViewModel(
            List<ListItemViewModel_IFileInfo> fileInfoVMs = null, bool MakeNewViewModel = false)
        {
            if (cleaningProgressViewViewModel_ == null || MakeNewViewModel)
            {
                // A list is required only when a new instance must be built; once one is cached,
                // calls without a list return it.
                if(fileInfoVMs == null)
                {
                    throw new System.NullReferenceException();
                }
                cleaningProgressViewViewModel_ = new CleaningProgressView_ViewModel(fileInfoVMs);
            }

            return cleaningProgressViewViewModel_;
        }

        /// <summary>
        /// Each call builds the view model from its list, the files of that cleaning.
        /// </summary>
        public static CleaningResultView_ViewModel GetCleaningResultViewViewModel(List<ListItemViewModel_IFileInfo> fileInfoVMs)
        {
            cleaningResultViewViewModel_ = new CleaningResultView_ViewModel(fileInfoVMs);

            return cleaningResultViewViewModel_;
        }

        public static UpdateView_ViewModel GetUpdateViewViewModel(UpdateInfo UpdateInfo)
        {
            // Later calls return the first instance even when a different UpdateInfo is passed.
            if (updateViewViewModel_ == null)
            {
                updateViewViewModel_ = new UpdateView_ViewModel(UpdateInfo);
            }
            return updateViewViewModel_;
        }
    }
}
