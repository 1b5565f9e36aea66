using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Xml;
using DuplicateFinder.Core.Helpers;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.Core.Resources;
using DuplicateFinder.WPF.Helpers;
using System.ComponentModel;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace DuplicateFinder.WPF.IoC
{
    /// <summary>
    ///     Updateprogramm class
    /// </summary>
    internal class Updater : IUpdater
    {
        /// <summary>
        /// One WebClient serves every download, so IsBusy and CancelAsync in CancelDownload act on
        /// whichever download is running.
        /// </summary>
        private WebClient _downloadClient;

        private Logger log_ = new Logger();

        /// <summary>
        ///     Constructor
        /// </summary>
        public Updater()
        {
            _downloadClient = new WebClient();

            // The WebClient events are raised again with this Updater as sender, so subscribers
            // never see the WebClient itself.
            _downloadClient.DownloadProgressChanged += new DownloadProgressChangedEventHandler((object me, DownloadProgressChangedEventArgs e) =>
            {
                ProgressChanged?.Invoke(this, e);
            });
            _downloadClient.DownloadFileCompleted += new AsyncCompletedEventHandler((object me, AsyncCompletedEventArgs e) =>
            {
                DownloadComplete?.Invoke(this, e);
            });
        }

        /// <summary>
        ///     Execute Update
        /// </summary>
        public void ExecuteUpdate(UpdateInfo updateInfo)
        {
            // The installer is started only when the downloaded file's SHA256 matches the expected
            // hash. A mismatch or a missing file is logged and nothing is run.
            if (!HashMatches(updateInfo.InstallerPath, updateInfo.SHA256Hash))
            {
                log_.Info("Update not installed, SHA256 hash does not match: " + updateInfo.InstallerPath);
                return;
            }

            log_.Info("Start installation of update: " + updateInfo.InstallerPath);
            Process.Start(updateInfo.InstallerPath, "/NoCheckForUpdate");
        }

        /// <summary>
        ///     Compares the SHA256 hash of the file with the expected hex string
        /// </summary>
        private static bool HashMatches(string filePath, string expectedHash)
        {
            // An empty or whitespace expected hash counts as a mismatch, so an update without a
            // hash is never installed.
            if (string.IsNullOrWhiteSpace(expectedHash) || !File.Exists(filePath))
            {
                return false;
            }

            using (var sha256 = SHA256.Create())
            using (var stream = File.OpenRead(filePath))
            {
                // BitConverter gives pairs like "AB-CD-..." in upper case. With the dashes removed
                // this is 64 hex characters, compared ignoring case against the trimmed expected
                // value.
                string actualHash = BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "");
                return string.Equals(actualHash, expectedHash.Trim(), StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        ///     build download URL
        /// </summary>
        private string BuildRequestURL()
        {
            string updateURL = WPFAppSettings.UpdateURL;
            // For example "de-DE" is sent as "de_DE".
            string productLanguage = CultureInfo.CurrentUICulture.IetfLanguageTag.Replace('-', '_');
            string format = "{0}?program={1}&program_version={2}&program_language={3}";

            // Check if the URL already contains a query
            if (updateURL.Contains("?"))
            {
                // If UpdateURL already has a query, the parameters are appended with '&'. For
                // example "check?x=1" becomes "check?x=1&program=...".
                format = format.Replace("?", "&");
            }

            string requestURL = string.Format(format, updateURL, WPFAppSettings.PatchID, GlobalsCore.MainExeVersion, productLanguage);
            log_.Info("Check for update: " + requestURL);
            return requestURL;
        }

        /// <summary>
        /// Get all informations about an available update
        ///     returns null if no update is available
        /// </summary>
        public Task<UpdateInfo> GetUpdateInfo()
        {
            // Runs on the thread pool. A WebException is logged and the result is null, the same
            // as "no update". Other exceptions, such as malformed XML, fault the task.
            return Task.Factory.StartNew(() =>
            {
                log_.Trace("Check for update online");
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(BuildRequestURL());

                string Response = null;
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    using (var reader = new StreamReader(response.GetResponseStream()))
                    {
                        Response = reader.ReadToEnd();
                    }
                }
                catch (WebException ex)
                {
                    log_.Exception(ex);
                }

                // The server answers with this exact text when no update exists.
                if (Response == null || Response == "no patch found")
                {
                    log_.Info("No update found");
                    return null;
                }

                return ParseResponse(Response);
            });
        }

        /// <summary>
        ///     updateInfo should be the output from <see cref="GetUpdateInfo"/>
        /// </summary>
        public Task StartDownloadAsync(UpdateInfo updateInfo)
        {
            log_.Info("Start update download");
            return _downloadClient.DownloadFileTaskAsync(new Uri(updateInfo.DownloadURL), updateInfo.InstallerPath);
        }

        /// <summary>
        ///     Cancels the download
        /// </summary>
        public void CancelDownload()
        {
            if (_downloadClient.IsBusy)
            {
                log_.Info("Update download canceled");
                _downloadClient.CancelAsync();
            }
        }

        /// <summary>
        ///     Latest version parser from xml response from tracking portal
        /// </summary>
        /// <param name="XmlResponse"></param>
        /// <returns></returns>
        private UpdateInfo ParseResponse(string XmlResponse)
        {
            UpdateInfo updateInfo = null;

            var doc = new XmlDocument();
            // With no resolver, external resources named in the document are not fetched while
            // loading.
            doc.XmlResolver = null;
            doc.LoadXml(XmlResponse);

            // Only the first patch element anywhere in the document is read. Without one, the
            // result is null.
            XmlNode patchNode = doc?.DocumentElement?.SelectSingleNode("//patch");
            
            string version_str = null;
            string url = null;
            string sha256hash_str = null;
            ulong fileSize = 0;

            if (patchNode != null)
            {
                // Read the version number from the tracking data
                version_str = patchNode.Attributes["version"]?.Value;

                // Read Download URL
                url = patchNode.Attributes["url"]?.Value;

                // Read hash of the new file from the tracking data
                sha256hash_str = patchNode.Attributes["sha256hash"]?.Value;

                // Read the file size
                UInt64.TryParse(patchNode.Attributes["filesize"]?.Value, out fileSize);

                log_.Info(string.Format("Update found ({0})", version_str));

                // An UpdateInfo is built unless version or url is missing or the empty string.
                // fileSize stays 0 when the attribute is missing or not numeric.
                if (!string.IsNullOrEmpty(version_str) && !string.IsNullOrEmpty(url))
                {
                    // modify dowloaded filename: whithe version number
                    string filename = Path.GetFileName(version_str + "_" + GlobalsCore.MainExeFileName);
                    
                    // Path.GetFileName keeps only the last path segment. For example version "2.1"
                    // with "App.exe" gives "2.1_App.exe". GetTempPath ends with a separator, so
                    // plain concatenation forms the path.
                    updateInfo = new UpdateInfo()
                    {
                        NewVersion    = version_str,
                        NewFileSize   = fileSize,
                        NewFileName   = filename,

                        DownloadURL   = url,
                        SHA256Hash    = sha256hash_str,

                        InstallerPath = Path.GetTempPath() + filename
                    };
                }
            }
            return updateInfo;
        }

        public event DownloadProgressChangedEventHandler ProgressChanged;

        public event AsyncCompletedEventHandler DownloadComplete;
    }
}
