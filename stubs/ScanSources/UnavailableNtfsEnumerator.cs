// Stand-in for the NTFS USN journal / MFT reader (raw access to an NTFS volume, a device), which
// FileScannerService's caller hands in as INtfsEnumerator. No such volume can be had here, so this
// source never serves a root and the scanner falls back to its directory walk.
using System.Threading.Channels;
using DuplicateFinder.Core.Models;
using DuplicateFinder.Core.Scanning;

namespace DuplicateFinder.Stubs;

public sealed class UnavailableNtfsEnumerator : INtfsEnumerator
{
    public Task<bool> TryStreamAsync(string root, ScanFilter filter, ChannelWriter<FileEntry> writer, CancellationToken cancellationToken)
        => Task.FromResult(false);
}
