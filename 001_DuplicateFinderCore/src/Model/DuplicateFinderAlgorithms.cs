using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Helpers.Logging;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Resources;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DuplicateFinder.Core.Model
{
    /// <summary>
    /// Finds duplicates in three passes over files of equal size: first 200 bytes, then 5120 bytes,
    /// then the whole file. Each pass keeps only groups with two or more members, so later and
    /// costlier passes read fewer files.
    /// </summary>
    public class DuplicateFinderAlgorithms : IMyAsyncHelper
    {
        private Task<Dictionary<string, List<IFileInfo>>> _task;

        public Dictionary<string, List<IFileInfo>> EqualHashes { get; private set; }

        public ObservableCollection<Duplicate> Duplicates { get; private set; } = new ObservableCollection<Duplicate>();

        private CancellationTokenSource _cancelation = new CancellationTokenSource();
        private static long _elapsedMilliseconds;

        public DuplicateFinderAlgorithms()
        {
            // This subscribes to a static event and never unsubscribes, so every instance stays
            // alive with it. ModelManager creates only one.
            ModelEventAggregator.DeleteFilesComplete += DeleteFilesComplete;
        }

        private void DeleteFilesComplete(object sender, bool success)
        {
            if (success == false) //files couldn't deleted 
            {
                RebuildDuplicatesList();
            }
        }

        /// <summary>
        /// Drops deleted files and regroups the rest. If the original is gone, the oldest remaining
        /// copy by LastWriteDate becomes the original. A group is kept when at least one copy still
        /// exists besides the original.
        /// </summary>
        private void RebuildDuplicatesList()
        {
            ObservableCollection<Duplicate> duplicates = new ObservableCollection<Duplicate>();

            foreach (var duplicate in Duplicates)
            {
                //find existing duplicates
                var exists = duplicate.Duplicates.AsParallel().Where(dup => File.Exists(dup.FilePath)).ToList();
                if (exists.Count > 0)
                {
                    var original = duplicate.Original;
                    if (File.Exists(original.FilePath) == false) //change original
                    {
                        //Get new Original
                        original = exists.OrderBy(item => item.LastWriteDate).ToList()[0];
                        exists.Remove(original);
                    }

                    if (exists.Count + 1 >= 2) //there are still multiple duplicates (or only one)
                    {
                        duplicates.Add(new Duplicate(original, exists));
                    }
                }
            }
            // The collection is replaced, not changed in place, so bindings to the old Duplicates
            // object see no update unless they read the property again.
            Duplicates = duplicates;
        }

        /// <summary>Cancelst all searches/caluclations for duplicates</summary>
        public void Cancel()
        {
            _cancelation.Cancel();
        }
        /// <summary>
        /// Both are false before the first search, because _task is null then.
        /// </summary>
        public bool IsRunning => _task?.IsCompleted == false;
        public bool IsCanceled => _task?.IsCanceled == true;

        /// <summary>
        /// Searches and orders duplicates in file system.
        /// </summary>
        /// <returns>Sorted list(by first bytes, by more bytes and by full equal) of duplicates list (keys are hashes for sharp compare)</returns>
        public Task<Dictionary<string, List<IFileInfo>>> GetGroupedByHashesAsync()
        {
            // A new search starts only when none is running. A second call during a search returns
            // the same running task and does not create a new token source.
            if (_task == null || _task?.IsCompleted == true)
            {
                _cancelation = new CancellationTokenSource();
                _task = Task.Run(() => GetGroupedByHashes());
            }
            return _task;
        }

        /// <summary>
        /// Runs synchronously. Cancelling shows up only at the next ReportProgress call, which
        /// raises OperationCanceledException. On cancel, the completion event gets false and the
        /// partial result is returned without setting EqualHashes.
        /// </summary>
        public Dictionary<string, List<IFileInfo>> GetGroupedByHashes()
        {
            Dictionary<string, List<IFileInfo>> result = new Dictionary<string, List<IFileInfo>>();
            Duplicates.Clear();
            try
            {
                ModelEventAggregator.Invoke_GroupedByHashesStarted(this, AppStrings.Algorithms_CalculateHashes_Small);

                //Step 1: calc small hashes
                List<IFileInfo> filteredFileList = GetFilteredBySize(ModelManager.FileSystemHelper.FileList.ToList(), 10 * 1024);

                ConcurrentDictionary<ulong, List<IFileInfo>> groupedBySize = GetGroupedBySize(filteredFileList);

                Stopwatch sw = new Stopwatch();
                sw.Start();

                double counter = 0;
                foreach (KeyValuePair<ulong, List<IFileInfo>> group in groupedBySize)
                {
                    // Progress for this pass runs from 0 to 0.6. The medium pass adds 0.6 to 0.8
                    // and the full pass 0.8 to 0.99. For example, group 3 of 10 here gives 0.18.
                    double progress = (++counter / groupedBySize.Count) * 0.6;
                    ReportProgress(progress, AppStrings.Algorithms_CalculateHashes_Small + " " + counter + "/" + groupedBySize.Count);

                    var SmallhashGrouped = GetGroupedByBytes(group.Value, 200);

                    foreach (var hashGroup in SmallhashGrouped)
                    {
                        // Equal content hashes from size groups of different sizes are merged
                        // under one key.
                        if (result.ContainsKey(hashGroup.Key))
                        {
                            result[hashGroup.Key].AddRange(hashGroup.Value);
                        }
                        else
                        {
                            result[hashGroup.Key] = hashGroup.Value;
                        }
                    }
                }

                //Step 2: calc medium hashes
                Dictionary<string, List<IFileInfo>> previousResult = new Dictionary<string, List<IFileInfo>>(result);

                result.Clear();
                counter = 0;
                foreach (KeyValuePair<string, List<IFileInfo>> group in previousResult)
                {
                    double progress = (++counter / previousResult.Count) * 0.2 + 0.6;
                    ReportProgress(progress, AppStrings.Algorithms_CalculateHashes_Medium + " " + counter + "/" + previousResult.Count);

                    var MediumhashGrouped = GetGroupedByBytes(group.Value, 5120);

                    foreach (var hashGroup in MediumhashGrouped)
                    {
                        if (result.ContainsKey(hashGroup.Key))
                        {
                            result[hashGroup.Key].AddRange(hashGroup.Value);
                        }
                        else
                        {
                            result[hashGroup.Key] = hashGroup.Value;
                        }
                    }
                }

                //Step 3: calc full hashes
                previousResult = new Dictionary<string, List<IFileInfo>>(result);

                result.Clear();
                counter = 0;
                foreach (KeyValuePair<string, List<IFileInfo>> group in previousResult)
                {

                    double progress = (++counter / previousResult.Count) * 0.19 + 0.8;
                    ReportProgress(progress, AppStrings.Algorithms_CalculateHashes_Full + " " + counter + "/" + previousResult.Count);

                    // A count of 0 hashes the whole file, so the groups left after this pass are
                    // the final duplicate sets.
                    var bytehashGrouped = GetGroupedByBytes(group.Value, 0);

                    foreach (var hashGroup in bytehashGrouped)
                    {

                        if (result.ContainsKey(hashGroup.Key))
                        {
                            result[hashGroup.Key].AddRange(hashGroup.Value);
                        }
                        else
                        {
                            result[hashGroup.Key] = hashGroup.Value;
                        }
                    }
                }

                sw.Stop();
                _elapsedMilliseconds = sw.ElapsedMilliseconds;

                foreach (var duplicateFileInfoList in result)
                {
                    // The oldest file by LastWriteDate is taken as the original and the others as
                    // copies. Every group has at least two files, so RemoveAt(0) always leaves at
                    // least one copy.
                    var orgFiles = duplicateFileInfoList.Value.OrderBy(item => item.LastWriteDate).ToList();
                    var copies = orgFiles.ToList();
                    copies.RemoveAt(0);

                    Duplicates.Add(new Duplicate(orgFiles[0], copies));
                };

                EqualHashes = result;
                // Progress ends at 1, the top of the 0 to 1 scale of the passes above.
                ReportProgress(1, "");
                ModelEventAggregator.Invoke_GetGroupedByHashesComplete(this, true);
            }
            catch (OperationCanceledException) //user cancel
            {
                ModelEventAggregator.Invoke_GetGroupedByHashesComplete(this, false);
            }
            return result;
        }

        /// <summary>
        /// Filters files by size.
        /// </summary>
        /// <param name="files">List of files to be filtered.</param>
        /// <param name="lowerBorder">All files with size bigger than this will be selected. if 0 -> no filtering for lower size.</param>
        /// <param name="upperBorder">All files with size smaller than this will be selected. if max:ulong -> no filtering for upper size.</param>
        /// <returns></returns>
        public List<IFileInfo> GetFilteredBySize(List<IFileInfo> files, ulong lowerBorder = 0, ulong upperBorder = ulong.MaxValue)
        {
            // Both borders are exclusive: a file whose size equals either border is never
            // selected. The parallel copy into a ConcurrentBag does not keep the input order.
            IEnumerable<IFileInfo> filtered = files.Where(file => file.Size > lowerBorder && file.Size < upperBorder);
            ConcurrentBag<IFileInfo> result = new ConcurrentBag<IFileInfo>();
            Parallel.ForEach(filtered, file =>
            {
                result.Add(file);
            });

            return result.ToList();
        }

        /// <summary>
        /// Group files by size.
        /// </summary>
        /// <param name="fileList">List of files to group.</param>
        /// <returns></returns>
        private ConcurrentDictionary<ulong, List<IFileInfo>> GetGroupedBySize(List<IFileInfo> fileList)
        {
            // Sizes that occur only once cannot have duplicates and are dropped here.
            var grouped = fileList.AsParallel().GroupBy(file => file.Size).Where(fileGroup => fileGroup.Count() > 1); //more than one item in list

            ConcurrentDictionary<ulong, List<IFileInfo>> result = new ConcurrentDictionary<ulong, List<IFileInfo>>(); // <byte-size, list of items>

            grouped.ForAll(group => { result.TryAdd(group.Key, group.ToList()); });

            return result;
        }

        /// <summary>
        /// Group files by content.
        /// </summary>
        /// <param name="files">List of files to group.</param>
        /// <param name="count">Amount to be read until hash of file its calculated (0 -> whole file)</param>
        /// <returns></returns>
        private ConcurrentDictionary<string, List<IFileInfo>> GetGroupedByBytes(List<IFileInfo> files, int count = 0)
        {
            // GetHash runs one after another here. Only the copying of finished groups is
            // parallel.
            var grouped = files.GroupBy(file => file.GetHash(count)).Where(filegroup => filegroup.Count() > 1);

            ConcurrentDictionary<string, List<IFileInfo>> result = new ConcurrentDictionary<string, List<IFileInfo>>();
            Parallel.ForEach(grouped, group =>
            {
                result[group.Key] = group.ToList();
            });

            return result;
        }

        /// <summary>
        /// If calculation was canceled, an exception is thrown, else the progress is reported
        /// </summary>
        /// <param name="progress">The progress in percent</param>
        /// <param name="progressInfo">The info about the current progress.</param>
        private void ReportProgress(double progress, string progressInfo = "")
        {
            // Cancellation is checked here only, so it takes effect between groups and never in
            // the middle of hashing a file.
            _cancelation.Token.ThrowIfCancellationRequested();
            ModelEventAggregator.Invoke_GetGroupedByHashesProgressChanged(this, progress, progressInfo);
        }
    }
}
