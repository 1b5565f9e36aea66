/*
 * Streams the files under a scan request's root folders to one consumer through a bounded channel,
 * which a background producer fills while the caller reads. The producer drops requested roots
 * covered by another selected root, then scans the remaining roots: one inline, several in
 * parallel. Each root tries Windows Search first, then NTFS file records for whole volumes, then a
 * managed directory walk. Any failure completes the channel with the exception, so the reader sees
 * it. The enumeration's finally block stops the producer and awaits it.
 */
using DuplicateFinder.Core.Models;
using Microsoft.Extensions.Logging;
using System.Threading.Channels;

namespace DuplicateFinder.Core.Scanning;

public sealed partial class FileScannerService : IFileScannerService
{
    private readonly IIndexedSearchService _indexedSearch;
    private readonly INtfsEnumerator _ntfs;
    private readonly ILogger<FileScannerService> _logger;
    private readonly IAccessIssueRecovery? _accessRecovery;

    public FileScannerService(
        IIndexedSearchService indexedSearch,
        INtfsEnumerator ntfs,
        ILogger<FileScannerService> logger,
        IAccessIssueRecovery? accessRecovery = null)
    {
        _indexedSearch = indexedSearch;
        _ntfs = ntfs;
        _logger = logger;
        _accessRecovery = accessRecovery;
    }

    public async IAsyncEnumerable<FileEntry> EnumerateAsync(
        ScanRequest request,
        [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken)
    {
        // Writers are not single because parallel roots write at once; Wait mode makes a fast
        // scanner pause when the consumer falls behind by ScanLimits.ChannelCapacity entries.
        var channel = Channel.CreateBounded<FileEntry>(new BoundedChannelOptions(ScanLimits.ChannelCapacity)
        {
            SingleReader = true,
            SingleWriter = false,
            FullMode = BoundedChannelFullMode.Wait
        });

        // Linked to the caller's token so the producer also stops when enumeration ends early, not
        // only on outside cancellation.
        using var stop = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        // Started before reading begins and left running alongside the reader loop.
        var producer = ProduceAsync(request, channel.Writer, stop.Token);

        try
        {
            await foreach (var entry in channel.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
            {
                yield return entry;
            }
        }
        finally
        {
            // Completing the writer and cancelling the producer here lets it finish if the consumer
            // stops early; awaiting it afterwards surfaces no unobserved task and keeps scanning from
            // outliving the enumeration.
            channel.Writer.TryComplete();
            stop.Cancel();
            await producer.ConfigureAwait(false);
        }
    }

    private async Task ProduceAsync(ScanRequest request, ChannelWriter<FileEntry> writer, CancellationToken cancellationToken)
    {
        try
        {
            var effectiveRoots = ScanFilter.RemoveNestedRoots(request.Roots);
            // Logs each requested root, compared as a full path ignoring case, that
            // RemoveNestedRoots left out, so a dropped root is visible rather than silently
            // ignored.
            foreach (var selectedRoot in request.Roots.Select(Path.GetFullPath).Distinct(StringComparer.OrdinalIgnoreCase))
            {
                if (!effectiveRoots.Contains(selectedRoot, StringComparer.OrdinalIgnoreCase))
                {
                    _logger.LogInformation("Skipping {Root} because a parent folder is already selected.", selectedRoot);
                }
            }

            // With no roots the loop does nothing and the channel completes empty; with three
            // roots on eight cores the parallel branch runs three scans at once.
            if (effectiveRoots.Count <= 1)
            {
                foreach (var root in effectiveRoots)
                {
                    await ScanRootAsync(root, request, writer, cancellationToken).ConfigureAwait(false);
                }
            }
            else
            {
                await Parallel.ForEachAsync(
                    effectiveRoots,
                    new ParallelOptions
                    {
                        CancellationToken = cancellationToken,
                        MaxDegreeOfParallelism = Math.Min(effectiveRoots.Count, Environment.ProcessorCount)
                    },
                    async (root, token) => await ScanRootAsync(root, request, writer, token).ConfigureAwait(false))
                    .ConfigureAwait(false);
            }

            // Completes only after every root finishes, so the reader's loop ends exactly when all
            // scanning is done.
            writer.TryComplete();
        }
        catch (Exception ex)
        {
            // The producer task itself never faults; a failure or cancellation travels to the
            // reader through the channel instead.
            writer.TryComplete(ex);
        }
    }

    private async Task ScanRootAsync(
        string root,
        ScanRequest request,
        ChannelWriter<FileEntry> writer,
        CancellationToken cancellationToken)
    {
        // A missing or non-folder root ends only its own scan, not the other roots.
        if (!TryGetDirectoryAttributes(root, cancellationToken, out _))
        {
            return;
        }

        var filter = new ScanFilter(request);
        if (filter.ShouldSkipDirectory(root))
        {
            _logger.LogInformation("Skipped system or excluded folder {Root}.", root);
            return;
        }

        // A strategy returning false means it did not handle the root, so the next one is tried.
        if (await _indexedSearch.TryStreamAsync(root, filter, writer, cancellationToken).ConfigureAwait(false))
        {
            _logger.LogInformation("Enumerated {Root} with Windows Search.", root);
            return;
        }

        // NTFS record streaming is only tried when the root is a whole volume.
        if (IsVolumeRoot(root) && await _ntfs.TryStreamAsync(root, filter, writer, cancellationToken).ConfigureAwait(false))
        {
            _logger.LogInformation("Enumerated {Root} from the NTFS USN/MFT file records.", root);
            return;
        }

        _logger.LogInformation("Enumerated {Root} with a directory walk.", root);
        await ManagedDirectoryWalker.WalkAsync(root, filter, writer, _logger, cancellationToken, _accessRecovery)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// True for an existing folder; a missing, unreadable or non-folder root is logged and skipped.
    /// </summary>
    private bool TryGetDirectoryAttributes(string root, CancellationToken cancellationToken, out FileAttributes attributes)
    {
        // TryRead logs an unreadable root and may attempt one access recovery first.
        if (!ManagedDirectoryWalker.TryRead(root, File.GetAttributes, _logger, _accessRecovery, cancellationToken, out attributes))
        {
            return false;
        }
        if ((attributes & FileAttributes.Directory) != 0)
        {
            return true;
        }
        _logger.LogWarning("Skipped {Root}: it is not a folder.", root);
        return false;
    }

    internal static bool IsVolumeRoot(string root)
    {
        // For "C:\" the trimmed path and its root both stay "C:\", giving true; for "C:\Data\" the
        // path becomes "C:\Data" against root "C:\", giving false.
        var normalized = Path.TrimEndingDirectorySeparator(Path.GetFullPath(root));
        var volumeRoot = Path.GetPathRoot(normalized);
        if (string.IsNullOrEmpty(volumeRoot)) return false;
        return normalized.Equals(Path.TrimEndingDirectorySeparator(volumeRoot), StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>
/// Recovery hook for paths that fail with access denied; TryRecover returning true asks the caller
/// to retry once.
/// </summary>
public interface IAccessIssueRecovery
{
    bool TryRecover(string path, CancellationToken cancellationToken);

    /// <summary>
    /// Default bodies do nothing, so an implementation need only supply TryRecover.
    /// </summary>
    void BeginScan() { }
    void EndScan() { }
}

public static class AccessIssueClassifier
{
    /// <summary>
    /// An IOException counts when the low 16 bits of its HResult are 5 or 1314; 0x80070005 masks to
    /// 5.
    /// </summary>
    public static bool IsAccessDenied(Exception exception) =>
        exception is UnauthorizedAccessException or System.Security.SecurityException ||
        (exception is IOException io && (io.HResult & 0xFFFF) is 5 or 1314);
}
