/*
 * xUnit tests that drive the real view models from a folder search through the cleaning view, a
 * delete run and the result view, polling the main page's current view between steps. They check
 * the initial marks and how the three-state marks roll up across type, group and file. They also
 * check the progress and completion events of a delete, the rebuild of the list after a cancel,
 * and the result counts. In the folders built by TestApp, files given the same third value end up
 * in one duplicate group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using DuplicateFinder.Core.Controls;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.ViewModels;
using DuplicateFinder.Core.ViewModels.ListView;
using Xunit;

namespace DuplicateFinder.Core.Tests
{
    /// <summary>
    /// The cleaning view, the clean and the cleaning result.
    /// </summary>
    public class CleaningTests
    {
        /// <summary>
        /// Searches the folder and continues from the result view to the cleaning view.
        /// </summary>
        static CleaningView_ViewModel OpenCleaningView(string dir)
        {
            TestApp.Search(dir);
            ViewModelManager.GetResultViewViewModel().ShowNextPageCommand.Execute(null);
            // The view switch triggered by the command is not awaited, so the test polls until the
            // cleaning view is current before reading its view model.
            TestApp.WaitUntil(() => GlobalsCore.MainPage.CurrentView is Views.CleaningView);
            return ViewModelManager.GetCleaningViewViewModel();
        }

        /// <summary>
        /// Single throws if the name is missing or appears twice, so file names must be unique
        /// within a test folder.
        /// </summary>
        static ListItemViewModel_IFileInfo File(CleaningView_ViewModel vm, string name) =>
            vm.FileInfoViewModels.Single(f => f.FileInfo.FileName == name);

        [Fact]
        public void Cleaning_view_filters_by_type_and_marks_types_groups_files_and_folders()
        {
            var vm = OpenCleaningView(TestApp.MakeFolder(("pics/p1.jpg", 20000, 1), ("pics2/p2.jpg", 20000, 1),
                ("docs/d1.txt", 15000, 2), ("docs/d2.txt", 15000, 2), ("docs/d3.txt", 15000, 2),
                ("other/o1.bin", 12000, 3), ("other/o2.bin", 12000, 3)));
            // Index 4 is Documents: index 0 is the all-types filter, followed by one filter per
            // FileType in enum order.
            var docs = vm.FileTypeFilters[4];
            var docGroup = docs.ChildViewModels.Single();

            Assert.Equal(new[] { "All file types", "Pictures", "Audio", "Video", "Documents", "Other" },
                vm.FileTypeFilters.Select(f => f.FileTypeDisplayName));
            // Every copy is marked at start but those of the "other" type.
            Assert.Equal(new[] { "d2.txt", "d3.txt", "p2.jpg" },
                vm.FileInfoViewModels.Where(f => f.IsSelectedForRemoval).Select(f => f.FileInfo.FileName).OrderBy(n => n));
            Assert.Equal(SelectionStates.UnSelected, vm.FileTypeFilters[5].ChildrenSelectionState);
            Assert.Equal(SelectionStates.Selected, docs.ChildrenSelectionState);
            // Three copies are marked: d2 and d3 at 15000 bytes each plus p2 at 20000, giving
            // 50000 bytes.
            Assert.Equal((3, 50000ul), (vm.SelectedCount, vm.SelectedSize));

            // Unmarking the Documents filter also clears its group: 50000 minus 30000 leaves p2's
            // 20000.
            docs.ChildrenSelectionState = SelectionStates.UnSelected;
            Assert.Equal((1, 20000ul), (vm.SelectedCount, vm.SelectedSize));
            Assert.Equal(SelectionStates.UnSelected, docGroup.ChildrenSelectionState);

            // Marking the group marks every copy except the one that is kept, so d1 stays unmarked
            // while the filter reads Selected again.
            docGroup.ChildrenSelectionState = SelectionStates.Selected;
            Assert.False(File(vm, "d1.txt").IsSelectedForRemoval);
            Assert.Equal(SelectionStates.Selected, docs.ChildrenSelectionState);
            Assert.Equal((3, 50000ul), (vm.SelectedCount, vm.SelectedSize));

            // Unmarking one copy makes both the group and the filter partial: 50000 minus 15000
            // gives 35000.
            File(vm, "d3.txt").IsSelectedForRemoval = false;
            Assert.Equal(SelectionStates.PartiallySelected, docGroup.ChildrenSelectionState);
            Assert.Equal(SelectionStates.PartiallySelected, docs.ChildrenSelectionState);
            Assert.Equal((2, 35000ul), (vm.SelectedCount, vm.SelectedSize));

            // Both .bin files sit in other/, so the folder mark selects both of them, including
            // the copy a group mark would keep: 2 + 2 = 4 files and 35000 + 2 × 12000 = 59000
            // bytes.
            File(vm, "o2.bin").FolderSelectedForRemoval = true;
            Assert.True(File(vm, "o1.bin").IsSelectedForRemoval);
            Assert.Equal((4, 59000ul), (vm.SelectedCount, vm.SelectedSize));
        }

        [Fact]
        public void Clean_deletes_the_marked_files_with_progress_and_a_cancel_rebuilds_the_list()
        {
            // Only b.jpg and c.jpg start marked, because copies of the "other" type start
            // unmarked, so two files are deleted.
            var dir = TestApp.MakeFolder(("a.jpg", 20000, 1), ("b.jpg", 20000, 1), ("c.jpg", 20000, 1),
                ("x.bin", 12000, 2), ("y.bin", 12000, 2));
            var vm = OpenCleaningView(dir);
            var progress = new List<double>();
            var completed = new List<bool>();
            EventHandler<ModelEventAggregator.Progress_FileRemoval> onProgress = (s, e) => progress.Add(e.Progress);
            // Queued to the main thread, so the views that earlier handlers asked for are shown by then.
            EventHandler<bool> onComplete = (s, ok) => Xamarin.Forms.Device.BeginInvokeOnMainThread(() => completed.Add(ok));
            var cleaningViews = 0;
            // Counts the switches to a cleaning view, to check how many view models react to the
            // cancel below.
            PropertyChangedEventHandler onView = (s, e) => cleaningViews += e.PropertyName == nameof(MainPage.CurrentView) && GlobalsCore.MainPage.CurrentView is Views.CleaningView ? 1 : 0;
            ModelEventAggregator.DeleteFilesProgressChanged += onProgress;
            ModelEventAggregator.DeleteFilesComplete += onComplete;
            GlobalsCore.MainPage.PropertyChanged += onView;
            try
            {
                vm.DeleteFilesCommand.Execute(null);
                TestApp.WaitUntil(() => GlobalsCore.MainPage.CurrentView is Views.CleaningResultView);
                Assert.Equal(new[] { true }, completed);
                // Two files are deleted, so progress arrives at 1/2 and then 2/2.
                Assert.Equal(new[] { 0.5, 1.0 }, progress);
                Assert.Equal("2 of 2 files deleted", ViewModelManager.GetCleaningProgressViewViewModel().ProgressText);
                Assert.Equal(new[] { "a.jpg", "x.bin", "y.bin" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n));
                // Only the two files gone count, not the five files of the list.
                var result = (CleaningResultView_ViewModel)GlobalsCore.MainPage.CurrentView.BindingContext;
                // 2 × 20000 = 40000 bytes, which in 1024-based units is 39.0625 kB, shown as
                // 39.06.
                Assert.Equal("2 files deleted\n39.06 kB freed", result.ResultDetails);

                // A cancel after the first of eight copies is deleted.
                dir = TestApp.MakeFolder(Enumerable.Range(0, 9).Select(i => ($"f{i}.jpg", 11000, 3)).ToArray());
                vm = OpenCleaningView(dir);
                progress.Clear();
                completed.Clear();
                vm.DeleteFilesCommand.Execute(null);
                // Waiting for the first progress report makes sure at least one copy is gone
                // before the cancel.
                TestApp.WaitUntil(() => progress.Count > 0);
                // Removing the handler and adding it again moves it to the end of the invocation
                // list, after any handlers subscribed since it was first added, so its queued
                // completion runs after theirs.
                ModelEventAggregator.DeleteFilesComplete -= onComplete;
                ModelEventAggregator.DeleteFilesComplete += onComplete;
                // Reset here so that only the view switches caused by this cancel are counted.
                cleaningViews = 0;
                // The cancel must be accepted while the delete is still running.
                Assert.True(ViewModelManager.GetCleaningProgressViewViewModel().StartCancel());
                // The rebuilt view has a new binding context, which tells it apart from the
                // cleaning view opened above.
                TestApp.WaitUntil(() => completed.Count > 0 && GlobalsCore.MainPage.CurrentView is Views.CleaningView view && view.BindingContext != vm);
                Assert.Equal(new[] { false }, completed);
                // Only this clean's view model answers, not the earlier clean's.
                Assert.Equal(1, cleaningViews);
                var left = Directory.GetFiles(dir);
                // At most 8 files remain, because one copy was gone before the cancel. At least 2
                // remain: the kept file plus whatever the cancel spared.
                Assert.InRange(left.Length, 2, 8);
                var rebuilt = ViewModelManager.GetCleaningViewViewModel();
                Assert.NotSame(vm, rebuilt);
                // The rebuilt list holds exactly the files that are still on disk.
                Assert.Equal(left.OrderBy(p => p), rebuilt.FileInfoViewModels.Select(f => f.FileInfo.FilePath).OrderBy(p => p));

                // A deleter cancelled once deletes the whole list of its next run.
                var deleter = new AsyncFileDeleter();
                // Four files with different third values, so none of them are duplicates. They are
                // handed to the deleter directly, with no marks involved.
                var files = Directory.GetFiles(TestApp.MakeFolder(("g0", 10, 4), ("g1", 10, 5), ("g2", 10, 6), ("g3", 10, 7)))
                    .Select(p => (IoC.IFileInfo)new WPF.IoC.FileInfo { FilePath = p }).ToList();
                completed.Clear();
                deleter.StartRemovalOf(files);
                // Cancelled right after starting, so the first run completes with false however
                // far it got.
                deleter.Cancel();
                TestApp.WaitUntil(() => completed.Count == 1);
                // The second run gets the same list, part of which may already be deleted, and is
                // expected to complete with true.
                deleter.StartRemovalOf(files);
                TestApp.WaitUntil(() => completed.Count == 2);
                Assert.Equal(new[] { false, true }, completed);
                Assert.DoesNotContain(files, f => System.IO.File.Exists(f.FilePath));
            }
            finally
            {
                // The events are static and outlive the test, so the handlers are removed even
                // when an assertion fails.
                ModelEventAggregator.DeleteFilesProgressChanged -= onProgress;
                ModelEventAggregator.DeleteFilesComplete -= onComplete;
                GlobalsCore.MainPage.PropertyChanged -= onView;
            }
        }

        [Fact]
        public void Cleaning_result_counts_the_files_it_is_given_and_their_size()
        {
            // There is no search here: the result view model is built directly from a hand-made
            // list.
            TestApp.Start();
            var files = new List<ListItemViewModel_IFileInfo> { new ListItemViewModel_IFileInfo(new WPF.IoC.FileInfo { FilePath = "f0", Size = 20000 }) };

            // 20000 / 1024 = 19.53 kB, and a count of one takes the singular "file".
            Assert.Equal("1 file deleted\n19.53 kB freed", ViewModelManager.GetCleaningResultViewViewModel(files).ResultDetails);
        }
    }
}
