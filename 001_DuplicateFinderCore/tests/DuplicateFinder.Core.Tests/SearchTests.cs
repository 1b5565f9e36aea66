/*
 * Builds temporary folders of seeded random files, starts a search in the shared core App through
 * TestApp, and checks the results. The checks cover the file list and duplicate groups in
 * ModelManager, the ModelEventAggregator events raised on the way, and the progress and result
 * view models. The App, ModelManager, the view models and these static events stay alive from one
 * test to the next, so each test removes the handlers it added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.ViewModels;
using Xunit;

namespace DuplicateFinder.Core.Tests
{
    /// <summary>
    /// The search and its results.
    /// </summary>
    public class SearchTests
    {
        [Fact]
        public void Search_groups_the_copies_by_hash_with_the_oldest_file_as_original()
        {
            var dir = TestApp.MakeFolder(("a.bin", 20000, 1), ("b.bin", 20000, 1), ("sub/d.jpg", 20000, 1),
                ("c.bin", 20000, 2), ("s1.txt", 10240, 3), ("s2.txt", 10240, 3));
            // Equal to a.bin in its first 5 KB: only the full hash tells them apart.
            var late = File.ReadAllBytes(dir + "a.bin");
            // Flipping one bit at byte 15000 keeps the size at 20000 and the first 5120 bytes
            // equal, so e.bin must not join a.bin's group.
            late[15000] ^= 1;
            File.WriteAllBytes(dir + "e.bin", late);
            var events = new List<string>();
            EventHandler<bool> listed = (s, ok) => events.Add("listed " + ok);
            EventHandler<string> hashing = (s, text) => events.Add("hashing");
            // These events are static and outlive the test, so the handlers are removed right
            // after the search.
            ModelEventAggregator.GetFileListCompleted += listed;
            ModelEventAggregator.GroupedByHashesStarted += hashing;

            TestApp.Search(dir);
            ModelEventAggregator.GetFileListCompleted -= listed;
            ModelEventAggregator.GroupedByHashesStarted -= hashing;

            // Seven files: the six from MakeFolder plus e.bin.
            Assert.Equal(7, ModelManager.FileSystemHelper.FileList.Count);
            var group = Assert.Single(ModelManager.Algorithms.Duplicates);
            // MakeFolder stamps the files one minute apart in the order given, so a.bin is the
            // oldest of the three equal files.
            Assert.Equal(dir + "a.bin", group.Original.FilePath);
            // Sorted, since the order within the group is not part of what is checked.
            Assert.Equal(new[] { dir + "b.bin", dir + "sub/d.jpg" }, group.Duplicates.Select(f => f.FilePath).OrderBy(p => p));
            Assert.Contains("listed True", events);
            Assert.Contains("hashing", events);
            Assert.Equal(1, ViewModelManager.GetProgressViewViewModel().ProgressValue);
        }

        [Fact]
        public void Cancel_ends_the_running_phase_with_the_failure_event_and_returns_to_the_start_view()
        {
            var dir = TestApp.MakeFolder(("a.bin", 20000, 1), ("b.bin", 20000, 1));
            var results = new List<string>();
            bool cancelListing = true, canceled = false;
            // The Cancel button's handler; it cancels the listing first while that still runs.
            // Listing can be canceled once it has reported its start (progress 0).
            EventHandler<ModelEventAggregator.Progress> listing = (s, e) =>
            {
                if (!cancelListing || e.Value != 0) return;
                // As a user, who sees the progress view first.
                TestApp.WaitUntil(() => ModelManager.FileSystemHelper.IsRunning && GlobalsCore.MainPage.CurrentView is Views.ProgressView);
                canceled = ViewModelManager.GetProgressViewViewModel().StartCancel();
            };
            EventHandler<ModelEventAggregator.Progress> hashing = (s, e) =>
            {
                // Skipped in the first round and after a cancel, so StartCancel is called only
                // once per round.
                if (cancelListing || canceled) return;
                TestApp.WaitUntil(() => !ModelManager.FileSystemHelper.IsRunning);
                canceled = ViewModelManager.GetProgressViewViewModel().StartCancel();
            };
            EventHandler<bool> listed = (s, ok) => results.Add("listed " + ok), hashed = (s, ok) => results.Add("hashed " + ok);
            ModelEventAggregator.GetFileListProgressChanged += listing;
            ModelEventAggregator.GetFileListCompleted += listed;
            ModelEventAggregator.GroupedByHashesProgressChanged += hashing;
            ModelEventAggregator.GroupedByHashesComplete += hashed;
            try
            {
                // Queued on the main thread as the start view does; the test thread then only
                // waits.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => TestApp.Start().StartDuplicateSearch(dir));
                TestApp.WaitUntil(() => results.Count == 1);
                Assert.True(canceled);
                Assert.Equal("listed False", results[0]);
                TestApp.WaitUntil(() => GlobalsCore.MainPage.CurrentView is Views.StartView);

                // Only the flags are reset; results keeps the first round's entry, so the second
                // round ends at three entries.
                cancelListing = canceled = false;
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => TestApp.Start().StartDuplicateSearch(dir));
                TestApp.WaitUntil(() => results.Count == 3);
                Assert.True(canceled);
                Assert.Equal(new[] { "listed True", "hashed False" }, results.Skip(1));
                TestApp.WaitUntil(() => GlobalsCore.MainPage.CurrentView is Views.StartView);
            }
            finally
            {
                ModelEventAggregator.GetFileListProgressChanged -= listing;
                ModelEventAggregator.GetFileListCompleted -= listed;
                ModelEventAggregator.GroupedByHashesProgressChanged -= hashing;
                ModelEventAggregator.GroupedByHashesComplete -= hashed;
            }
        }

        [Fact]
        public void Results_count_the_copies_their_size_and_the_files_searched()
        {
            var dir = TestApp.MakeFolder(("a.bin", 20000, 1), ("b.bin", 20000, 1), ("c.bin", 20000, 1),
                ("x.jpg", 15000, 2), ("y.jpg", 15000, 2), ("single.bin", 30000, 3));
            // An earlier search's result view counts up on the same view model for up to 800 ms.
            Thread.Sleep(1000);

            TestApp.Search(dir);

            var vm = ViewModelManager.GetResultViewViewModel();
            // Only duplicates count toward the size: two 20000-byte copies of a.bin plus one
            // 15000-byte copy of x.jpg make 55000.
            TestApp.WaitUntil(() => vm.TotalSizeFound == 2 * 20000 + 15000, 10000);
            // The count is 3, from two copies in the first group and one in the second; single.bin
            // has no copy.
            Assert.Equal(3, vm.TotalCountFound);
            Assert.Equal(6, vm.TotalCountSearched);
            Assert.Equal(dir, vm.SearchedFolderPath);
        }
    }
}
