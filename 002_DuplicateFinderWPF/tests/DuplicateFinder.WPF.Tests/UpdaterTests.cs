using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.WPF.IoC;
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DuplicateFinder.WPF.Tests
{
    /// <summary>
    /// The Updater against the update server's stand-in, at the port the test settings' UpdateURL
    /// names.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private const int Port = 48761;
        private readonly string installer_;
        /// <summary>
        /// 300 KB from a seeded Random(7), so every run serves the same bytes.
        /// </summary>
        private readonly byte[] installerBytes_ = new byte[300 * 1024];

        public UpdaterTests()
        {
            new Random(7).NextBytes(installerBytes_);
            // A GUID in the name keeps each test's installer apart; Dispose deletes it.
            installer_ = Path.Combine(TestFiles.Folder, "setup" + Guid.NewGuid().ToString("N") + ".exe");
            File.WriteAllBytes(installer_, installerBytes_);
        }

        public void Dispose()
        {
            File.Delete(installer_);
        }

        [Fact]
        public async Task No_update_when_the_server_has_the_running_version()
        {
            // The running version is the main module's file version: DuplicateFinder.WPF.exe's in
            // the program, but under Mono the main module is the runtime itself, which has none.
            using (var server = new UpdateServer.Server(Port, installer_, GlobalsCore.MainExeVersion ?? ""))
            {
                server.Start();
                // Null means no update is offered.
                Assert.Null(await new Updater().GetUpdateInfo());
            }
        }

        [Fact]
        public async Task A_newer_version_is_downloaded_with_progress_and_a_wrong_hash_is_not_installed()
        {
            using (var server = new UpdateServer.Server(Port, installer_, "99.1.0.0"))
            {
                server.Start();
                var updater = new Updater();

                UpdateInfo info = await updater.GetUpdateInfo();

                Assert.Equal("99.1.0.0", info.NewVersion);
                Assert.Equal("http://127.0.0.1:" + Port + "/download/" + Path.GetFileName(installer_), info.DownloadURL);
                Assert.Equal((ulong)installerBytes_.Length, info.NewFileSize);
                using (var sha = SHA256.Create())
                {
                    // The expected hash is uppercase hex without dashes: "AB-CD" becomes "ABCD".
                    Assert.Equal(BitConverter.ToString(sha.ComputeHash(installerBytes_)).Replace("-", ""), info.SHA256Hash);
                }

                long lastReceived = 0;
                AsyncCompletedEventArgs completed = null;
                // Max keeps the largest count, because events may arrive out of order.
                updater.ProgressChanged += (s, e) => lastReceived = Math.Max(lastReceived, e.BytesReceived);
                updater.DownloadComplete += (s, e) => completed = e;
                try
                {
                    await updater.StartDownloadAsync(info);

                    Assert.Equal(installerBytes_, File.ReadAllBytes(info.InstallerPath));
                    // Progress events are posted to the thread pool and may trail the download.
                    Assert.True(SpinWait.SpinUntil(() => Interlocked.Read(ref lastReceived) == installerBytes_.Length, 5000));
                    Assert.True(completed != null && completed.Error == null && !completed.Cancelled);

                    // A hash of the right length that differs from the download's, so the install
                    // must be refused and logged.
                    info.SHA256Hash = new string('0', 64);
                    updater.ExecuteUpdate(info);
                    Assert.Contains("Update not installed, SHA256 hash does not match: " + info.InstallerPath, TestFiles.ReadLog());
                }
                finally
                {
                    // The download is removed even when an assert fails.
                    File.Delete(info.InstallerPath);
                }
            }
        }
    }
}
