// Stand-in for the product's update server (it can't be had). It serves one installer file on
// 127.0.0.1: a query "<path>?program=..&program_version=..&program_language=.." is answered with
// "no patch found" when the asked version is not older than the installer's, else with the
// <patch version url sha256hash filesize> XML that DuplicateFinder.WPF's Updater parses, computed
// from the file; the file itself is served at that url.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace UpdateServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _installerPath;
        private readonly string _version;
        private readonly string _downloadPath;
        private readonly string _baseUrl;

        /// <summary>
        /// Without a version, the installer's own file version is used. A version that does not
        /// parse counts as 0.0.
        /// </summary>
        public Server(int port, string installerPath, string version = null)
        {
            _installerPath = Path.GetFullPath(installerPath);
            _version = version ?? FileVersionInfo.GetVersionInfo(_installerPath).FileVersion;
            _baseUrl = "http://127.0.0.1:" + port;
            _downloadPath = "/download/" + Uri.EscapeDataString(Path.GetFileName(_installerPath));
            _listener.Prefixes.Add(_baseUrl + "/");
        }

        public void Start()
        {
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                try
                {
                    Answer(context.Request, context.Response);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            if (request.Url.AbsolutePath == _downloadPath)
            {
                using (var file = File.OpenRead(_installerPath))
                {
                    response.ContentLength64 = file.Length;
                    file.CopyTo(response.OutputStream);
                }
                return;
            }

            string text = "no patch found";
            if (ParseVersion(request.QueryString["program_version"]) < ParseVersion(_version))
            {
                var info = new FileInfo(_installerPath);
                text = string.Format("<patches><patch version=\"{0}\" url=\"{1}\" sha256hash=\"{2}\" filesize=\"{3}\" /></patches>",
                    SecurityElementEscape(_version), SecurityElementEscape(_baseUrl + _downloadPath), Sha256(_installerPath), info.Length);
            }
            Console.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.Url.PathAndQuery, text);
            var bytes = Encoding.UTF8.GetBytes(text);
            response.ContentType = "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        private static Version ParseVersion(string text)
        {
            return Version.TryParse(text, out var version) ? version : new Version(0, 0);
        }

        private static string Sha256(string path)
        {
            using (var sha256 = SHA256.Create())
            using (var stream = File.OpenRead(path))
            {
                return BitConverter.ToString(sha256.ComputeHash(stream)).Replace("-", "");
            }
        }

        private static string SecurityElementEscape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }
    }
}
