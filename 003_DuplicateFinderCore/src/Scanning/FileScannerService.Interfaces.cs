/*
 * Declares the scanning interfaces: a scanner that yields FileEntry items asynchronously for a
 * ScanRequest, and two sources, indexed search and NTFS enumeration, that push entries for a root
 * and filter into a channel writer, returning a Boolean.
 */
using System.Collections.Generic;
using System.IO.Enumeration;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using DuplicateFinder.Core.Models;

namespace DuplicateFinder.Core.Scanning;

public interface IFileScannerService
{
    IAsyncEnumerable<FileEntry> EnumerateAsync(ScanRequest request, CancellationToken cancellationToken);
}

public interface IIndexedSearchService
{
    Task<bool> TryStreamAsync(string root, ScanFilter filter, ChannelWriter<FileEntry> writer, CancellationToken cancellationToken);
}

public interface INtfsEnumerator
{
    Task<bool> TryStreamAsync(string root, ScanFilter filter, ChannelWriter<FileEntry> writer, CancellationToken cancellationToken);
}
