/*
 * Keeps file hash results in memory, keyed by normalised full path, loads them from a JSON file
 * when constructed and writes them back on Flush and Dispose. Each entry records length, creation
 * and write ticks, optional partial and full SHA-256/SHA-512 pairs, and a last-access time. A
 * lookup succeeds only when the recorded metadata matches both the given FileEntry and the file on
 * disk. _gate guards the dictionary and the generation counters, and every change bumps
 * _generation. Flush writes only when _generation has moved past _savedGeneration, doing its I/O
 * outside _gate and serialised by _writeGate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Text.Json;
using System.Threading;
using DuplicateFinder.Core.Models;
using Microsoft.Extensions.Logging;

namespace DuplicateFinder.Core.Hashing;

/// <summary>
/// Stores completed SHA-256 results under a cache location configured by the composition root.
/// File size and timestamps remain validation inputs and are never treated as digest material.
/// </summary>
public sealed partial class PersistentHashCache : IHashCache, IDisposable
{
    /// <summary>
    /// Load ignores any document whose Version differs from this value.
    /// </summary>
    private const int CacheVersion = 2;
    /// <summary>
    /// This cap is enforced when loading, through Take, and on every store, through PruneToLimit.
    /// </summary>
    private const int MaximumEntries = 100_000;
    /// <summary>
    /// Entries not accessed within 90 days are dropped when the cache is loaded.
    /// </summary>
    private static readonly TimeSpan MaximumAge = TimeSpan.FromDays(90);
    private static readonly JsonSerializerOptions JsonOptions = new() { WriteIndented = true };

    private readonly string _filePath;
    private readonly ILogger<PersistentHashCache> _logger;
    private readonly object _gate = new();
    private readonly SemaphoreSlim _writeGate = new(1, 1);
    /// <summary>
    /// Keys come from Path.GetFullPath and are compared ignoring case, so spellings of a path that
    /// differ only in case share one entry.
    /// </summary>
    private readonly Dictionary<string, CacheEntry> _entries = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Goes up on every change; _savedGeneration holds the value that was last written to disk.
    /// </summary>
    private long _generation;
    private long _savedGeneration;
    private bool _disposed;

    public PersistentHashCache(string filePath, ILogger<PersistentHashCache> logger)
    {
        _filePath = filePath;
        _logger = logger;
        // Load logs and swallows the I/O and JSON exceptions it lists, so in those cases
        // construction ends with an empty cache instead of throwing.
        Load();
    }

    public bool TryGetHash(FileEntry entry, HashKind kind, int partialHashLength, out FileHashes hashes)
    {
        hashes = default;
        string path = Path.GetFullPath(entry.FullPath);
        CacheEntry cached;
        lock (_gate)
        {
            // First check against the recorded metadata. A stale entry is removed and the
            // generation is bumped so the next flush persists the removal.
            if (_disposed || !_entries.TryGetValue(path, out cached!) || !Matches(cached, entry))
            {
                if (!_disposed && _entries.Remove(path))
                {
                    _generation++;
                }
                return false;
            }
        }

        // The disk check runs outside the lock because it does file I/O; a mismatch means the file
        // changed after the FileEntry was taken.
        if (!MatchesCurrentFile(entry))
        {
            // Removes the entry only if it is still the same object, so an entry stored by another
            // thread in the meantime is kept.
            RemoveIfUnchanged(path, cached);
            return false;
        }

        lock (_gate)
        {
            // The lock was released for the disk check, so this confirms the entry was neither
            // removed nor replaced in between.
            if (_disposed || !_entries.TryGetValue(path, out var current) || !ReferenceEquals(current, cached))
            {
                return false;
            }
            // The access time drives pruning; bumping the generation means even a cache hit makes
            // the next Flush write.
            cached.LastAccessUtcTicks = DateTime.UtcNow.Ticks;
            _generation++;

            // Full lookups return the full pair. Partial lookups hit only when the stored prefix
            // length equals the requested one (stored 4096, requested 8192 is a miss), and either
            // pair must parse as valid SHA-256 and SHA-512 text.
            FileHashes? stored = kind == HashKind.Full
                ? ReadHashes(cached.FullHash, cached.FullSha512)
                : cached.PartialHashLength == partialHashLength
                    ? ReadHashes(cached.PartialHash, cached.PartialSha512)
                    : null;
            if (stored is { } value)
            {
                hashes = value;
                return true;
            }
            return false;
        }
    }

    public void StoreHash(FileEntry entry, HashKind kind, int partialHashLength, FileHashes hashes)
    {
        // Incomplete hashes, or a file that no longer matches on disk, remove any existing entry
        // instead of storing anything.
        if (!hashes.IsComplete || !MatchesCurrentFile(entry))
        {
            Invalidate(entry.FullPath);
            return;
        }

        string path = Path.GetFullPath(entry.FullPath);
        lock (_gate)
        {
            if (_disposed)
            {
                return;
            }
            // An existing entry is reused only while its metadata matches. Otherwise a fresh entry
            // replaces it, which discards hashes of the other kind recorded for the old content.
            if (!_entries.TryGetValue(path, out var cached) || !Matches(cached, entry))
            {
                cached = new CacheEntry
                {
                    Path = path,
                    Length = entry.Length,
                    CreationTimeUtcTicks = entry.CreationTimeUtc.Ticks,
                    LastWriteTimeUtcTicks = entry.LastWriteTimeUtc.Ticks
                };
                _entries[path] = cached;
            }

            if (kind == HashKind.Full)
            {
                cached.FullHash = hashes.Sha256;
                cached.FullSha512 = hashes.Sha512;
            }
            else
            {
                // The prefix length is stored with the partial pair so that lookups with a
                // different length miss.
                cached.PartialHashLength = partialHashLength;
                cached.PartialHash = hashes.Sha256;
                cached.PartialSha512 = hashes.Sha512;
            }
            cached.LastAccessUtcTicks = DateTime.UtcNow.Ticks;
            // Entries evicted here are part of the same change covered by the generation bump
            // below.
            PruneToLimit();
            _generation++;
        }
    }

    public void Invalidate(string path)
    {
        string fullPath = Path.GetFullPath(path);
        lock (_gate)
        {
            if (!_disposed && _entries.Remove(fullPath))
            {
                _generation++;
            }
        }
    }

    /// <summary>
    /// Compares only against the recorded metadata and does not touch the disk.
    /// </summary>
    public void InvalidateIfChanged(FileEntry entry)
    {
        string path = Path.GetFullPath(entry.FullPath);
        lock (_gate)
        {
            if (_entries.TryGetValue(path, out var cached) && !Matches(cached, entry))
            {
                _entries.Remove(path);
                _generation++;
            }
        }
    }

    public void Flush() => Flush(disposing: false);

    /// <summary>
    /// _disposed is set under the lock first, so other calls stop changing entries. Then the final
    /// flush runs, and only after that write is the semaphore disposed.
    /// </summary>
    public void Dispose()
    {
        lock (_gate)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
        }
        Flush(disposing: true);
        _writeGate.Dispose();
    }

    /// <summary>
    /// Writes a detached snapshot only when something changed since the last save; writes are
    /// serialised through _writeGate, and once disposed only Dispose's own flush still writes.
    /// </summary>
    private void Flush(bool disposing)
    {
        CacheDocument document;
        long generation;
        lock (_gate)
        {
            if ((_disposed && !disposing) || _generation == _savedGeneration)
            {
                return;
            }
            generation = _generation;
            // The snapshot is cloned under the lock, so serialising it outside the lock does not
            // see entries that TryGetHash or StoreHash change later.
            document = new CacheDocument { Version = CacheVersion, Entries = _entries.Values.Select(Clone).ToList() };
        }

        _writeGate.Wait();
        try
        {
            // A flush that waited behind a newer one must not overwrite it with an older snapshot.
            lock (_gate)
            {
                if ((_disposed && !disposing) || generation <= _savedGeneration)
                {
                    return;
                }
            }

            // Creates the parent directory when the path has one; GetDirectoryName can return null
            // or empty.
            string? directory = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            File.WriteAllText(_filePath, JsonSerializer.Serialize(document, JsonOptions));
            lock (_gate)
            {
                // Later changes keep _generation above this value, so the next Flush writes again.
                _savedGeneration = generation;
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or NotSupportedException or ArgumentException or SecurityException)
        {
            // _savedGeneration is left unchanged on failure, so a later Flush tries the write
            // again.
            _logger.LogWarning(exception, "Could not save the hash cache to {Path}.", _filePath);
        }
        finally
        {
            _writeGate.Release();
        }
    }

    private void Load()
    {
        try
        {
            if (!File.Exists(_filePath))
            {
                return;
            }

            string json = File.ReadAllText(_filePath);
            var document = JsonSerializer.Deserialize<CacheDocument>(json);
            // A null document, a different version or a null entry list all leave the cache empty.
            if (document is null || document.Version != CacheVersion || document.Entries is null)
            {
                _logger.LogWarning("Ignoring unsupported or empty hash cache at {Path}.", _filePath);
                return;
            }

            // Keeps entries accessed after the cutoff that pass IsUsable, most recently accessed
            // first, up to MaximumEntries.
            long cutoff = DateTime.UtcNow.Subtract(MaximumAge).Ticks;
            foreach (var entry in document.Entries
                         .Where(entry => entry.LastAccessUtcTicks >= cutoff && IsUsable(entry))
                         .OrderByDescending(entry => entry.LastAccessUtcTicks)
                         .Take(MaximumEntries))
            {
                // Stored paths are normalised again so that keys match those built by TryGetHash
                // and StoreHash.
                _entries[Path.GetFullPath(entry.Path)] = entry;
            }
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or JsonException or ArgumentException or SecurityException)
        {
            _logger.LogWarning(exception, "Could not load the hash cache at {Path}; starting with an empty cache.", _filePath);
            // Discards any entries added before the failure, so a partial load never survives.
            _entries.Clear();
        }
    }

    private void RemoveIfUnchanged(string path, CacheEntry cached)
    {
        lock (_gate)
        {
            if (_entries.TryGetValue(path, out var current) && ReferenceEquals(current, cached))
            {
                _entries.Remove(path);
                _generation++;
            }
        }
    }

    /// <summary>
    /// Called from StoreHash while it holds _gate. It evicts the least recently accessed entry
    /// until the count is within MaximumEntries, and the null-key check stops the loop if MinBy
    /// finds nothing.
    /// </summary>
    private void PruneToLimit()
    {
        while (_entries.Count > MaximumEntries)
        {
            var oldest = _entries.MinBy(pair => pair.Value.LastAccessUtcTicks);
            if (oldest.Key is null)
            {
                return;
            }
            _entries.Remove(oldest.Key);
        }
    }

    /// <summary>
    /// Exact tick equality: any change in size or in either timestamp makes the entry stale.
    /// </summary>
    private static bool Matches(CacheEntry cached, FileEntry entry) =>
        cached.Length == entry.Length &&
        cached.CreationTimeUtcTicks == entry.CreationTimeUtc.Ticks &&
        cached.LastWriteTimeUtcTicks == entry.LastWriteTimeUtc.Ticks;

    /// <summary>
    /// Reads the file's current metadata; a missing file or any of the caught exceptions counts as
    /// a mismatch.
    /// </summary>
    private static bool MatchesCurrentFile(FileEntry entry)
    {
        try
        {
            var info = new FileInfo(entry.FullPath);
            return info.Exists &&
                   info.Length == entry.Length &&
                   info.CreationTimeUtc.Ticks == entry.CreationTimeUtc.Ticks &&
                   info.LastWriteTimeUtc.Ticks == entry.LastWriteTimeUtc.Ticks;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException or ArgumentException or SecurityException)
        {
            return false;
        }
    }

    /// <summary>
    /// Rejects a blank path, a negative length, a malformed or half-present hash pair, and a
    /// partial hash whose recorded length is not positive.
    /// </summary>
    private static bool IsUsable(CacheEntry entry) =>
        !string.IsNullOrWhiteSpace(entry.Path) &&
        entry.Length >= 0 &&
        HasValidPair(entry.PartialHash, entry.PartialSha512) &&
        HasValidPair(entry.FullHash, entry.FullSha512) &&
        (entry.PartialHash is null || entry.PartialHashLength > 0);

    /// <summary>
    /// Valid only when both digests are absent or both parse; one without the other fails.
    /// </summary>
    private static bool HasValidPair(string? sha256, string? sha512) =>
        (sha256 is null && sha512 is null) || (FileHashes.IsSha256(sha256) && FileHashes.IsSha512(sha512));

    /// <summary>
    /// Returns null unless both strings are valid digests, which callers treat as a miss.
    /// </summary>
    private static FileHashes? ReadHashes(string? sha256, string? sha512) =>
        FileHashes.IsSha256(sha256) && FileHashes.IsSha512(sha512)
            ? new FileHashes(sha256!, sha512!)
            : null;

    /// <summary>
    /// Copies every field so the flush snapshot shares no objects with live entries.
    /// </summary>
    private static CacheEntry Clone(CacheEntry entry) => new()
    {
        Path = entry.Path,
        Length = entry.Length,
        CreationTimeUtcTicks = entry.CreationTimeUtcTicks,
        LastWriteTimeUtcTicks = entry.LastWriteTimeUtcTicks,
        PartialHash = entry.PartialHash,
        PartialSha512 = entry.PartialSha512,
        PartialHashLength = entry.PartialHashLength,
        FullHash = entry.FullHash,
        FullSha512 = entry.FullSha512,
        LastAccessUtcTicks = entry.LastAccessUtcTicks
    };

    /// <summary>
    /// Root object of the JSON file: a version number plus the list of entries.
    /// </summary>
    private sealed class CacheDocument
    {
        public int Version { get; set; } = CacheVersion;
        public List<CacheEntry> Entries { get; set; } = [];
    }

    /// <summary>
    /// Persisted per-path record, with times stored as UTC tick counts.
    /// </summary>
    private sealed class CacheEntry
    {
        public string Path { get; set; } = "";
        public long Length { get; set; }
        public long CreationTimeUtcTicks { get; set; }
        public long LastWriteTimeUtcTicks { get; set; }
        public string? PartialHash { get; set; }
        public string? PartialSha512 { get; set; }
        public int PartialHashLength { get; set; }
        public string? FullHash { get; set; }
        public string? FullSha512 { get; set; }
        public long LastAccessUtcTicks { get; set; }
    }
}
