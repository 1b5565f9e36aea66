/*
 * Feeds the result screen with totals for the finished search. UpdateDataAsync snapshots the
 * duplicate groups, the searched folder and the number of files searched from ModelManager. It
 * then returns a task that adds up the found count and size on a worker thread, spread over about
 * 800 ms so the numbers visibly count up. The commands go back to the start view with a slide
 * animation, go on to the cleaning view, open a web page in the browser or request the program to
 * close.
 */
using DuplicateFinder.Core.Events;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DuplicateFinder.Core.ViewModels
{
    public class ResultView_ViewModel : PropertyChangedBase
    {
        #region fields

        private List<Duplicate> _duplicates;
        private string _searchedFolderPath = "";
        private ulong _totalSizeFound;
        private int _totalCountFound;
        private int _totalCountSearched;
        private IFileSystemHelper _fileSystemHelper;

        #endregion

        #region ctors

        public ResultView_ViewModel(IFileSystemHelper FileSystem)
        {
            FileSystemHelper = FileSystem;

            BuyCommand = new Command(() => {
                System.Diagnostics.Process.Start("http://www.zallevio.com");
            });
            BackCommand = new Command(OnBack);
            CloseCommand = new Command(() => { EventAggregator.Invoke_RequestCloseProgram(this, 0); });

            ShowNextPageCommand = new Command(() => {
                GlobalsCore.MainPage.ShowCleaningView();
            });
        }

        #endregion

        #region private methods

        private async void OnBack()
        {
            if (GlobalsCore.MainPage.CurrentView is Views.ResultView view)
            {
                await view.DoMoveRightAnimation();
            }

            GlobalsCore.MainPage.ShowStartView(this);
        }

        #endregion

        #region public methods

        public Task UpdateDataAsync()
        {
            // ToList copies the groups, so the totals are computed over this snapshot.
            _duplicates = ModelManager.Algorithms.Duplicates.ToList();
            SearchedFolderPath = ModelManager.FileSystemHelper.CurrentFolderPath;
            TotalCountSearched = ModelManager.FileSystemHelper.FileList.Count;

            return CalculateTotalDuplicateSize();
        }

        #endregion

        #region Properties

        public ulong TotalSizeFound
        {
            get { return this._totalSizeFound; }
            set { SetValue(ref _totalSizeFound, value); }
        }

        public int TotalCountFound
        {
            get { return this._totalCountFound; }
            set { SetValue(ref _totalCountFound, value); }
        }

        public int TotalCountSearched
        {
            get { return this._totalCountSearched; }
            set { SetValue(ref _totalCountSearched, value); }
        }

        public string SearchedFolderPath
        {
            get { return _searchedFolderPath; }
            set { SetValue(ref _searchedFolderPath, value); }
        }

        public Command BuyCommand { get; private set; }
        public Command ShowNextPageCommand { get; set; }
        public Command BackCommand { get; private set; }
        public Command CloseCommand { get; set; }

        public IFileSystemHelper FileSystemHelper
        {
            get { return _fileSystemHelper; }
            set { _fileSystemHelper = value; }
        }

        #endregion

        #region private methods

        private Task CalculateTotalDuplicateSize()
        {
            return Task.Factory.StartNew(() =>
            {
                // Totals restart at zero on each update, so a repeated call doesn't add onto the
                // previous search.
                TotalSizeFound = 0;
                TotalCountFound = 0;

                // With 200 groups the pause is 4 ms each, about 800 ms in total. With more than
                // 800 groups it falls below 1 ms and no sleep happens. With no groups the loop
                // body never runs.
                double pause = 800.0 / _duplicates.Count; //Das in 800ms fertigstellen, daher sieht man den User alle Dateien

                foreach (Duplicate duplicate in _duplicates)
                {
                    TotalCountFound += duplicate.Duplicates.Count;
                    // Each duplicate is counted at the original's size: an original of 2 MB with 3
                    // duplicates adds 3 to the count and 6 MB to the size.
                    TotalSizeFound += ((ulong)duplicate.Duplicates.Count) * duplicate.Original.Size;

                    if (pause >= 1)
                    {
                        Thread.Sleep((int)pause);
                    }
                }
            } );
        }

        #endregion
    }
}
