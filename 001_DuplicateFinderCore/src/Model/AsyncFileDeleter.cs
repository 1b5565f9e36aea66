/*
 * Deletes a list of files on a background task and reports each step and the outcome through
 * ModelEventAggregator. Deletions are paced so a run lasts about five seconds or longer. Cancel
 * only sets the token. That token is checked after each file in ReportProgress, so the current
 * file is still deleted before the run stops and reports completion as false. A failed deletion is
 * logged and the loop moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Helpers.Logging;
using DuplicateFinder.Core.IoC;

namespace DuplicateFinder.Core.Model
{
    public class AsyncFileDeleter : IMyAsyncHelper
    {
        public bool IsCanceled => task_?.IsCanceled == true;
        public bool IsRunning => task_?.IsCompleted == false;

        public void Cancel()
        {
            // Before any start, or once the task has completed, this does nothing.
            if (IsRunning)
            {
                cancelation_.Cancel();
            }
        }

        /// <summary>
        /// Files must be non-empty to be counted for progress; each call replaces task_ and the
        /// token source, so a cancelled run does not stop the next one.
        /// </summary>
        public void StartRemovalOf(List<IFileInfo> Files)
        {
            cancelation_ = new CancellationTokenSource();
            task_ = Task.Factory.StartNew(() =>
            {
                ulong i = 0;

                // Spreads five seconds over the list, for example 10 files give 500 ms each. With
                // 10000 files the result is 0.5, which is raised to 1 ms.
                double sleepTime = 5000d / Files.Count;
                if (sleepTime < 1)
                {
                    sleepTime = 1;
                }

                // With an empty list the loop never runs, so the quotient above is never used.
                foreach (var file in Files)
                {
                    try
                    {
                        // The cast truncates, so 3 files sleep 1666 ms each.
                        Thread.Sleep((int)sleepTime);
                        file.DeleteFile();
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex, "DeleteFile Exception: ");
                    }

                    // This counts every attempted file, including ones whose deletion threw.
                    i++;
                    try
                    {
                        ReportProgress((double)i / Files.Count, i, file);
                    }
                    catch (OperationCanceledException)
                    {
                        ModelEventAggregator.Invoke_DeleteFilesComplete(this, false);
                        return;
                    }
                }

                ModelEventAggregator.Invoke_DeleteFilesComplete(this, true);
            });
        }

        private void ReportProgress(double progress, ulong deletedFilesCount, IFileInfo currentDeletedFile)
        {
            // Throwing before the event means a cancelled run sends no further progress.
            cancelation_.Token.ThrowIfCancellationRequested();
            var p = new ModelEventAggregator.Progress_FileRemoval();
            p.Progress = progress;
            p.DeletedFilesCount = deletedFilesCount;
            p.CurrentDeletedFile = currentDeletedFile;
            ModelEventAggregator.Invoke_DeleteFilesProgressChanged(this, p);
        }

        private CancellationTokenSource cancelation_ = new CancellationTokenSource();
        private Task task_;
    }
}
