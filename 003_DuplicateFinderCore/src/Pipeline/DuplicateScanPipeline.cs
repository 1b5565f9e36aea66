/*
 * Finds duplicate files in stages. The scanner's tree is walked twice: first to count files per
 * size (or per size and file name), then to collect only the files whose count the detection
 * service keeps as candidates. In one parallel pass, each candidate gets a partial hash, or a full
 * hash when it is small. The results are clustered by length plus hash. Clusters that are not
 * already final get a full hash in a second parallel pass. Every hash goes through the cache
 * first, and an optional access-recovery service brackets the run. Progress is mapped onto bands
 * of 0–0.40 for collecting, 0.40–0.70 for partial hashing and 0.70–1.0 for full hashing, and goes
 * through one shared throttle.
 */
using DuplicateFinder.Core.Duplicates;
using DuplicateFinder.Core.Hashing;
using DuplicateFinder.Core.Models;
using DuplicateFinder.Core.Scanning;
using Microsoft.Extensions.Logging;

namespace DuplicateFinder.Core.Pipeline;

public sealed class DuplicateScanPipeline
{
    /// <summary>
    /// Fraction bands for the stages. Each start equals the previous start plus its weight, so
    /// changing one weight means shifting every later start.
    /// </summary>
    private const double CollectWeight = 0.40;
    private const double PartialStart = 0.40;
    private const double PartialWeight = 0.30;
    private const double FullStart = 0.70;
    private const double FullWeight = 0.30;

    private readonly IFileScannerService _scanner;
    private readonly IFileHasher _hasher;
    private readonly IHashCache _cache;
    private readonly IDuplicateDetectionService _detection;
    private readonly ILogger<DuplicateScanPipeline> _logger;
    /// <summary>
    /// Optional; when it is null, the run opens no recovery scope and files denied access are never
    /// retried.
    /// </summary>
    private readonly IAccessIssueRecovery? _accessRecovery;

    public DuplicateScanPipeline(
        IFileScannerService scanner,
        IFileHasher hasher,
        IDuplicateDetectionService detection,
        ILogger<DuplicateScanPipeline> logger,
        IHashCache? cache = null,
        IAccessIssueRecovery? accessRecovery = null)
    {
        _scanner = scanner;
        _hasher = hasher;
        // Falls back to NullHashCache.Instance so the rest of the pipeline calls _cache without
        // null checks.
        _cache = cache ?? NullHashCache.Instance;
        _detection = detection;
        _logger = logger;
        _accessRecovery = accessRecovery;
    }

    public async Task<ScanResult> RunAsync(
        ScanRequest request,
        IProgress<ScanProgress>? progress,
        CancellationToken cancellationToken)
    {
        // One recovery scope covers the whole run, including the concurrent
        // hashing loops.
        _accessRecovery?.BeginScan();
        // EndScan runs in finally, so the scope is closed even when the core run throws or is
        // cancelled.
        try
        {
            return await RunCoreAsync(request, progress, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            _accessRecovery?.EndScan();
        }
    }

    private async Task<ScanResult> RunCoreAsync(
        ScanRequest request,
        IProgress<ScanProgress>? progress,
        CancellationToken cancellationToken)
    {
        ArgumentNullException.ThrowIfNull(request);
        // A non-positive requested length falls back to ScanLimits.PartialHashLength. The one
        // value then drives the small-file test, the hashing and the cache lookups, so they stay
        // consistent.
        var partialLength = request.PartialHashLength > 0 ? request.PartialHashLength : ScanLimits.PartialHashLength;
        var gate = new ProgressGate(progress);
        // seen counts first-pass files and later serves as the denominator for collecting
        // progress.
        long seen = 0;

        gate.Report(CountProgress(seen, force: true));

        // The first pass scans the whole tree and counts files per size, or
        // per (size, file name) when only same-name duplicates are wanted.
        Dictionary<long, int>? sizeHistogram = request.SameNameOnly ? null : new();
        // Exactly one histogram is non-null, chosen by SameNameOnly; later code tells the mode
        // from which one was built.
        Dictionary<SizeNameKey, int>? nameHistogram = request.SameNameOnly ? new(SizeNameKeyComparer.Instance) : null;
        await foreach (var found in _scanner.EnumerateAsync(request, cancellationToken).ConfigureAwait(false))
        {
            _cache.InvalidateIfChanged(found); // drop a stale row before deciding "file hasn't changed"
            seen++;
            if (nameHistogram is not null)
            {
                var key = new SizeNameKey(found.Length, Path.GetFileName(found.FullPath));
                // For a new key, TryGetValue leaves count at 0, so the first sighting stores 1.
                nameHistogram.TryGetValue(key, out var count);
                nameHistogram[key] = count + 1;
            }
            else
            {
                sizeHistogram!.TryGetValue(found.Length, out var count);
                sizeHistogram[found.Length] = count + 1;
            }

            // An unforced report goes out every 64 files (at 64, 128, …), and the gate may still
            // drop it if it comes within 100 ms of the last one.
            if ((seen & 63) == 0)
            {
                gate.Report(CountProgress(seen, force: false));
            }
        }

        gate.Report(CountProgress(seen, force: true));

        var candidateSizes = sizeHistogram is null ? null : _detection.SelectCandidateSizes(sizeHistogram);
        var candidateNames = nameHistogram is null ? null : _detection.SelectCandidateSizeNames(nameHistogram);
        var candidates = new List<FileEntry>();
        long pass = 0;
        // Files from the first pass are not kept, so the tree is enumerated again and each file is
        // matched against the candidate set. If the tree changed in between, pass can exceed seen,
        // and Portion then caps the fraction at the end of the band.
        await foreach (var found in _scanner.EnumerateAsync(request, cancellationToken).ConfigureAwait(false))
        {
            pass++;
            // The key must be built exactly as in the first pass, from the length plus
            // Path.GetFileName, or same-name candidates would not match.
            var isCandidate = candidateNames is not null
                ? candidateNames.Contains(new SizeNameKey(found.Length, Path.GetFileName(found.FullPath)))
                : candidateSizes!.Contains(found.Length);
            if (isCandidate)
            {
                candidates.Add(found);
            }

            if ((pass & 63) == 0)
            {
                gate.Report(CollectProgress(seen, pass, candidates.Count, force: false));
            }
        }

        gate.Report(CollectProgress(seen, pass, candidates.Count, force: true));

        _logger.LogInformation(
            "Size pass kept {Candidates:N0} candidate files out of {Seen:N0}.",
            candidates.Count,
            seen);

        // failures is shared by both parallel passes and updated with Interlocked, so the final
        // count covers partial-hash and full-hash failures alike.
        long failures = 0;
        long hashedCount = 0;

        // Every candidate gets a partial hash, or a full hash when the file is
        // small.
        var partialResults = new System.Collections.Concurrent.ConcurrentBag<(FileEntry Entry, FileHashes Hashes, bool IsFinal)>();
        await Parallel.ForEachAsync(
            candidates,
            Parallelism(cancellationToken),
            (entry, token) =>
            {
                // When RequiresFullHash is false, the file is treated as small, and its full hash
                // is computed here in place of a partial one.
                var small = !_detection.RequiresFullHash(entry.Length, partialLength);
                // A small file's cached full hash skips hashing entirely and counts as final. A larger
                // file still takes its partial hash, so it clusters with uncached copies of its size.
                if (small && _cache.TryGetHash(entry, HashKind.Full, partialLength, out var cachedFull))
                {
                    partialResults.Add((entry, cachedFull, true));
                    var doneCached = Interlocked.Increment(ref hashedCount);
                    gate.Report(HashProgress("Partial hash", doneCached, candidates.Count, failures, PartialStart, PartialWeight, force: false));
                    return ValueTask.CompletedTask;
                }

                // GetHash checks the cache again for the chosen kind, so a larger file's cached
                // partial hash also avoids rereading the file.
                var result = GetHash(entry, small ? HashKind.Full : HashKind.Partial, partialLength, token);
                var done = Interlocked.Increment(ref hashedCount);
                // A failed file is counted and logged but left out of partialResults, so it cannot
                // reach any group.
                if (!result.TryGetHashes(out var hashes))
                {
                    Interlocked.Increment(ref failures);
                    _logger.LogWarning("Hash failed for {Path}: {Error}", entry.FullPath, result.Error);
                }
                else
                {
                    partialResults.Add((entry, hashes, IsFinal: small));
                }

                gate.Report(HashProgress("Partial hash", done, candidates.Count, failures, PartialStart, PartialWeight, force: false));
                return ValueTask.CompletedTask;
            }).ConfigureAwait(false);

        // Cluster by partial hash within equal size. Every file of a sizeable
        // cluster still needs a full hash (it may differ past the prefix);
        // small files that matched on bytes are already final.
        var ready = new List<(FileEntry Entry, FileHashes Hashes)>();
        var needFull = new List<FileEntry>();
        // The key is the length as 16 hex digits plus the hash key. For example, a 4096-byte file
        // with key K gives "0000000000001000:K", so equal hashes of different lengths never merge.
        foreach (var cluster in _detection.ClusterBy(partialResults, item => $"{item.Entry.Length:x16}:{item.Hashes.Key}"))
        {
            // Only clusters in which every member already holds a full hash skip the second pass.
            // Otherwise every member of the cluster is sent on, and GetHash looks up its full hash
            // in the cache first.
            if (cluster.All(item => item.IsFinal))
            {
                ready.AddRange(cluster.Select(item => (item.Entry, item.Hashes)));
            }
            else
            {
                needFull.AddRange(cluster.Select(item => item.Entry));
            }
        }

        _logger.LogInformation(
            "Full hash required for {Count:N0} files that share a size and a prefix hash.",
            needFull.Count);

        // A separate counter lets the second pass run from 0 to needFull.Count within its own
        // band.
        long fullDone = 0;

        // Full hash only for the files that still need one.
        await Parallel.ForEachAsync(
            needFull,
            Parallelism(cancellationToken),
            (entry, token) =>
            {
                var result = GetHash(entry, HashKind.Full, partialLength, token);
                var done = Interlocked.Increment(ref fullDone);
                if (!result.TryGetHashes(out var hashes))
                {
                    Interlocked.Increment(ref failures);
                    _logger.LogWarning("Full hash failed for {Path}: {Error}", entry.FullPath, result.Error);
                }
                else
                {
                    // ready is a plain List shared by the parallel workers, so additions are
                    // serialized under a lock on it; it is read again only after ForEachAsync
                    // completes.
                    lock (ready)
                    {
                        ready.Add((entry, hashes));
                    }
                }

                gate.Report(HashProgress("Full hash", done, needFull.Count, Interlocked.Read(ref failures), FullStart, FullWeight, force: false));
                return ValueTask.CompletedTask;
            }).ConfigureAwait(false);

        // ToGroups receives only successfully hashed files: those from all-final clusters plus the
        // results of the full pass.
        var groups = _detection.ToGroups(ready);
        var hashFailures = Interlocked.Read(ref failures);
        // Force bypasses the 100 ms throttle, so the closing report with Fraction 1.0 is always
        // forwarded.
        gate.Report(new ScanProgress { Phase = "Done", FilesSeen = seen, CandidateFiles = candidates.Count, HashFailures = hashFailures, Fraction = 1.0, Force = true });
        _logger.LogInformation(
            "Found {Groups:N0} duplicate groups ({Files:N0} files). Hash failures: {Failures:N0}.",
            groups.Count,
            groups.Sum(group => group.Files.Count),
            hashFailures);

        return new ScanResult
        {
            Groups = groups,
            FilesSeen = seen,
            Candidates = candidates.Count,
            HashFailures = hashFailures
        };
    }

    /// <summary>
    /// Throttles reports from both the sequential passes and the parallel workers. An unforced
    /// update within 100 ms of the last forwarded one is dropped, while a forced one always passes
    /// and resets the timer.
    /// </summary>
    private sealed class ProgressGate
    {
        public ProgressGate(IProgress<ScanProgress>? progress) => this.progress = progress;

        private readonly IProgress<ScanProgress>? progress;
        /// <summary>
        /// Millisecond tick of the last forwarded report, accessed through Interlocked because
        /// workers report concurrently.
        /// </summary>
        private long _lastReport;

        public void Report(ScanProgress update)
        {
            var now = Environment.TickCount64;
            if (!update.Force && now - Interlocked.Read(ref _lastReport) < 100)
            {
                return;
            }

            Interlocked.Exchange(ref _lastReport, now);
            progress?.Report(update);
        }
    }

    /// <summary>
    /// A cache hit returns at once; otherwise the hasher runs. On an access-denied failure,
    /// recovery gets one chance, and if it reports success the hash is retried exactly once. Only
    /// successful results are stored, so a failed file is hashed again on a later run.
    /// </summary>
    private HashResult GetHash(FileEntry entry, HashKind kind, int partialLength, CancellationToken cancellationToken)
    {
        if (_cache.TryGetHash(entry, kind, partialLength, out var cached))
        {
            return HashResult.Ok(cached);
        }

        var result = _hasher.Hash(entry, kind, partialLength, cancellationToken);
        // With no recovery service, the ?? false short-circuits the condition, so no retry
        // happens.
        if (!result.Success && result.AccessDenied && (_accessRecovery?.TryRecover(entry.FullPath, cancellationToken) ?? false))
        {
            // Access was recovered: retry once, in place.
            result = _hasher.Hash(entry, kind, partialLength, cancellationToken);
        }

        if (result.TryGetHashes(out var hashes))
        {
            _cache.StoreHash(entry, kind, partialLength, hashes);
        }

        return result;
    }

    /// <summary>
    /// Builds fresh options for each pass, with one worker per logical processor and at least one.
    /// On cancellation, ForEachAsync stops taking new items and throws OperationCanceledException.
    /// </summary>
    private static ParallelOptions Parallelism(CancellationToken cancellationToken) => new()
    {
        CancellationToken = cancellationToken,
        MaxDegreeOfParallelism = Math.Max(1, Environment.ProcessorCount)
    };

    /// <summary>
    /// Counting has no known total, so its fraction stays at 0 for the whole first pass.
    /// </summary>
    private static ScanProgress CountProgress(long seen, bool force) => new()
    {
        Phase = $"Counting sizes ({seen:N0} files)",
        FilesSeen = seen,
        Fraction = 0,
        Force = force
    };

    private static ScanProgress CollectProgress(long seen, long pass, int candidates, bool force) => new()
    {
        Phase = $"Collecting candidates ({candidates:N0})",
        FilesSeen = seen,
        CandidateFiles = candidates,
        Fraction = Portion(0, CollectWeight, pass, seen),
        Force = force
    };

    private static ScanProgress HashProgress(string phase, long done, int total, long failures, double start, double weight, bool force) => new()
    {
        Phase = $"{phase} ({done:N0} / {total:N0})",
        CandidateFiles = total,
        HashFailures = failures,
        Fraction = Portion(start, weight, done, total),
        Force = force
    };

    /// <summary>
    /// Maps done/total into [start, start + weight], capped at the end of the band, and a zero
    /// total gives start. For example, 150 of 600 done in the partial band gives 0.40 + 0.30 × 0.25
    /// = 0.475.
    /// </summary>
    private static double Portion(double start, double weight, long done, long total) =>
        total <= 0 ? start : start + weight * Math.Min(1.0, done / (double)total);
}
