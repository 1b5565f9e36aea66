// Stand-in for Windows Search (the Windows indexing service), which FileScannerService's caller hands
// in as IIndexedSearchService. The service can't be had here, so this source never serves a root and
// the scanner falls back to its directory walk.
using System.Threading.Channels;
using DuplicateFinder.Core.Models;
using DuplicateFinder.Core.Scanning;

namespace DuplicateFinder.Stubs;

public sealed class UnavailableIndexedSearchService : IIndexedSearchService
{
    public Task<bool> TryStreamAsync(string root, ScanFilter filter, ChannelWriter<FileEntry> writer, CancellationToken cancellationToken)
        => Task.FromResult(false);
}
