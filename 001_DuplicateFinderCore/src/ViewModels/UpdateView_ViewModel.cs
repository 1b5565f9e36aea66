/*
 * Backs the update screen. It starts the download of the given update through ModelManager.Updater
 * and turns the updater's progress reports into text, a 0-to-1 progress value and a speed. It
 * forwards completion through its own DownloadComplete event and can cancel the download or start
 * the install. Normal completion and thrown failures both end in DownloadComplete, so the view
 * reacts in one place.
 */
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.Helpers.Logging;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Model;
using DuplicateFinder.Core.Resources;
using System;
using System.ComponentModel;
using System.Net;

namespace DuplicateFinder.Core.ViewModels
{
    public class UpdateView_ViewModel : PropertyChangedBase
    {
        private UpdateInfo _updateInfo;
        private double _downloadProgress;
        private string _downloadedBytes;
        private string _downloadSpeed;
        private long _lastBytesReceived;
        public event AsyncCompletedEventHandler DownloadComplete;
        public double DownloadProgressValue
        {
            get => _downloadProgress;
            set => SetValue(ref _downloadProgress, value);
        }

        public string DownloadedBytes
        {
            get => _downloadedBytes;
            set => SetValue(ref _downloadedBytes, value);
        }

        public string DownloadSpeed
        {
            get => _downloadSpeed;
            set => SetValue(ref _downloadSpeed, value);
        }

        /// <summary>
        /// Start of the current speed sample, first set when the view model is built; together with
        /// _lastBytesReceived it marks where the last speed reading was taken.
        /// </summary>
        private DateTime _lastUpdate = DateTime.Now;

        public UpdateView_ViewModel(UpdateInfo UpdateInfo)
        {
            _updateInfo = UpdateInfo;
        }

        /// <summary>
        /// The updater handlers are attached once, however often this is called.
        /// </summary>
        public async void StartDownloadAsync()
        {
            ModelManager.Updater.ProgressChanged -= Updater_ProgressChanged;
            ModelManager.Updater.ProgressChanged += Updater_ProgressChanged;
            ModelManager.Updater.DownloadComplete -= Updater_DownloadComplete;
            ModelManager.Updater.DownloadComplete += Updater_DownloadComplete;

            try
            {
                await ModelManager.Updater.StartDownloadAsync(_updateInfo);
            }
            catch (Exception exc)
            {
                // The failure is logged and handed to the view as the download's completion.
                Log.Exception(exc, "StartDownloadAsync Exception: ");
                // The cancel flag of the event arguments is true only for an
                // OperationCanceledException, so subscribers can tell a cancel from an error.
                DownloadComplete?.Invoke(this, new AsyncCompletedEventArgs(exc, exc is OperationCanceledException, null));
            }
        }

        private void Updater_DownloadComplete(object sender, AsyncCompletedEventArgs e)
        {
            DownloadComplete?.Invoke(this, e);
        }

        public void CancelDownloadAsync()
        {
            ModelManager.Updater.CancelDownload();
        }

        public void InstallUpdate()
        {
            ModelManager.Updater.ExecuteUpdate(_updateInfo);
        }

        private void Updater_ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadedBytes = string.Format(AppStrings.UpdatePage_DownloadProgress,
                GlobalsCore.SizeInBytesToString((ulong)e.BytesReceived, true),
                GlobalsCore.SizeInBytesToString((ulong)e.TotalBytesToReceive, true));
            // ProgressPercentage runs from 0 to 100 and is scaled here to 0 to 1 for the bar.
            DownloadProgressValue = e.ProgressPercentage/100.0;

            DateTime curTime = DateTime.Now;
            TimeSpan diff = curTime - _lastUpdate;
            // Speed is recomputed at most about once a second from the bytes received since the
            // last sample, scaled to one second: 3 MB over 1500 ms shows as 2 MB/s. The first
            // sample counts from construction time and from zero bytes.
            if (diff.TotalMilliseconds > 1000)
            {
                long bytesReceivedSinceLastUpdate = e.BytesReceived-_lastBytesReceived;
                DownloadSpeed = string.Format("{0}/s", GlobalsCore.SizeInBytesToString((ulong)(bytesReceivedSinceLastUpdate*(1000.0/diff.TotalMilliseconds)), true));

                _lastUpdate = curTime;
                _lastBytesReceived = e.BytesReceived;
            }
        }
    }
}
