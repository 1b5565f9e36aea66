/*
 * Shared helpers for the scan-library tests. They provide a self-deleting temporary tree, seeded
 * byte content and FileEntry snapshots, and factories that assemble FileScannerService,
 * PersistentHashCache and DuplicateScanPipeline with null loggers. RunAsync fills in any
 * collaborator a test leaves out (the default scanner and a HashingService) and passes a null
 * cache through unchanged, so each test replaces only what it checks. RecordingHasher logs every
 * hash request before forwarding it to the real hasher, and ProgressLog keeps reports in the order
 * they arrive.
 */
using System.Collections.Concurrent;
using DuplicateFinder.Core.Duplicates;
using DuplicateFinder.Core.Hashing;
using DuplicateFinder.Core.Models;
using DuplicateFinder.Core.Pipeline;
using DuplicateFinder.Core.Scanning;
using DuplicateFinder.Stubs;
using Microsoft.Extensions.Logging.Abstractions;

namespace DuplicateFinder.ScanLibrary.Tests;

/// <summary>A temporary folder tree, deleted afterwards.</summary>
public sealed class TempTree : IDisposable
{
    /// <summary>
    /// CreateTempSubdirectory makes a new, uniquely named folder with the prefix "dfscan" under the
    /// system temp path.
    /// </summary>
    public string Root { get; } = Directory.CreateTempSubdirectory("dfscan").FullName;

    /// <summary>
    /// System.IO.Path must be written out in full because this member named Path hides the type.
    /// </summary>
    public string Path(string relative) => System.IO.Path.Combine(Root, relative);

    public string Write(string relative, byte[] content)
    {
        var path = Path(relative);
        // Missing parent folders are created first, so nested relative paths such as
        // "sub/deeper/nested.txt" can be written directly.
        Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, content);
        return path;
    }

    public void Dispose() => Directory.Delete(Root, recursive: true);
}

/// <summary>Composes the library the way the example does, with the stand-ins of stubs/.</summary>
public static class Scan
{
    /// <summary>
    /// The same length and seed always give the same bytes, which is how the tests create identical
    /// copies.
    /// </summary>
    public static byte[] Bytes(int length, int seed)
    {
        var bytes = new byte[length];
        new Random(seed).NextBytes(bytes);
        return bytes;
    }

    /// <summary>
    /// The entry is a snapshot of size and times taken at the moment of the call. Later writes do
    /// not update it, and the cache tests rely on that.
    /// </summary>
    public static FileEntry Entry(string path)
    {
        var info = new FileInfo(path);
        return new FileEntry(info.FullName, info.Length, info.CreationTimeUtc, info.LastWriteTimeUtc, info.Attributes);
    }

    /// <summary>
    /// Both injected sources answer false for every root.
    /// </summary>
    public static FileScannerService Scanner() =>
        new(new UnavailableIndexedSearchService(), new UnavailableNtfsEnumerator(), NullLogger<FileScannerService>.Instance);

    public static PersistentHashCache Cache(string file) => new(file, NullLogger<PersistentHashCache>.Instance);

    public static Task<ScanResult> RunAsync(
        ScanRequest request,
        IFileHasher? hasher = null,
        IHashCache? cache = null,
        IFileScannerService? scanner = null,
        IProgress<ScanProgress>? progress = null) =>
        new DuplicateScanPipeline(
                scanner ?? Scanner(),
                hasher ?? new HashingService(NullLogger<HashingService>.Instance),
                new DuplicateDetectionService(),
                NullLogger<DuplicateScanPipeline>.Instance,
                cache)
            .RunAsync(request, progress, CancellationToken.None);

    /// <summary>
    /// Paths are collected in the order the scanner yields them; callers sort the list when order
    /// does not matter.
    /// </summary>
    public static async Task<List<string>> EnumerateAsync(ScanRequest request)
    {
        var paths = new List<string>();
        await foreach (var entry in Scanner().EnumerateAsync(request, CancellationToken.None))
        {
            paths.Add(entry.FullPath);
        }
        return paths;
    }
}

/// <summary>The real hasher, recording which file was hashed how.</summary>
public sealed class RecordingHasher : IFileHasher
{
    private readonly HashingService _inner = new(NullLogger<HashingService>.Instance);

    /// <summary>
    /// A concurrent queue lets Hash calls from several threads enqueue at the same time.
    /// </summary>
    public ConcurrentQueue<(string Name, HashKind Kind)> Calls { get; } = new();

    public HashResult Hash(FileEntry entry, HashKind kind, int partialHashLength, CancellationToken cancellationToken)
    {
        // Only the file name and the kind are recorded, and this happens before hashing, so a
        // failed hash still appears in the log.
        Calls.Enqueue((System.IO.Path.GetFileName(entry.FullPath), kind));
        return _inner.Hash(entry, kind, partialHashLength, cancellationToken);
    }
}

/// <summary>Reports progress synchronously, in order.</summary>
public sealed class ProgressLog : IProgress<ScanProgress>
{
    public List<ScanProgress> Reports { get; } = [];

    public void Report(ScanProgress value)
    {
        // Unlike Progress<T>, which posts to a synchronization context, this runs on the reporting
        // thread and keeps call order. The lock serializes reports that arrive at the same time.
        lock (Reports) Reports.Add(value);
    }
}
