/*
 * Tests for content hashing and the on-disk hash cache, each run against files written into its
 * own temporary tree. Most tests run the whole pipeline through Scan.RunAsync with a
 * PersistentHashCache backed by a JSON file, then open a second cache on the same file to see
 * which hashes survive. One test edits that JSON to check what a reload rejects, and the last
 * calls HashingService directly. Files written from the same seed and length have identical bytes,
 * which is how the tests create duplicates.
 */
using System.Security.Cryptography;
using DuplicateFinder.Core.Hashing;
using DuplicateFinder.Core.Models;
using Microsoft.Extensions.Logging.Abstractions;
using static DuplicateFinder.ScanLibrary.Tests.Scan;

namespace DuplicateFinder.ScanLibrary.Tests;

public sealed class HashingTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets a fresh folder, and Dispose
    /// deletes it recursively.
    /// </summary>
    private readonly TempTree _tree = new();

    public void Dispose() => _tree.Dispose();

    /// <summary>
    /// Lowercase hex is the form the assertions compare the hasher's Sha256 and Sha512 strings
    /// against.
    /// </summary>
    private static string Hex(byte[] hash) => Convert.ToHexString(hash).ToLowerInvariant();

    [Fact]
    public async Task Cache_SurvivesARestart_SoASecondRunHashesNothing()
    {
        // Both files are written from the same array, so they are byte-identical and should form
        // exactly one group.
        var content = Bytes(200_000, 1);
        _tree.Write("files/a.bin", content);
        _tree.Write("files/b.bin", content);
        var cacheFile = _tree.Path("cache/hashes.json");
        var request = new ScanRequest { Roots = [_tree.Path("files")] };
        // There is no explicit Flush, so the empty call log at the end depends on disposing this
        // cache writing its hashes to cacheFile.
        using (var cache = Cache(cacheFile))
        {
            await RunAsync(request, cache: cache);
        }

        // An empty Calls queue after the second run shows that every hash the pipeline needed came
        // from the reloaded cache.
        var hasher = new RecordingHasher();
        using (var reloaded = Cache(cacheFile))
        {
            var result = await RunAsync(request, hasher, reloaded);
            Assert.Equal(2, Assert.Single(result.Groups).Files.Count);
        }

        Assert.Empty(hasher.Calls);
    }

    [Fact]
    public async Task Cache_FullHashFromAnEarlierRun_StillGroupsWithANewCopy()
    {
        var content = Bytes(200_000, 5);
        _tree.Write("files/a.bin", content);
        _tree.Write("files/b.bin", content);
        var request = new ScanRequest { Roots = [_tree.Path("files")] };
        // A single in-memory cache instance serves both runs. It is not reloaded from the file.
        using var cache = Cache(_tree.Path("cache/hashes.json"));
        await RunAsync(request, cache: cache);
        // c.bin appears only after the first run, so it has no cached hash. The test expects its
        // fresh hash and the cached hashes of a and b to end up in one group of three.
        _tree.Write("files/c.bin", content);

        var result = await RunAsync(request, cache: cache);

        Assert.Equal(3, Assert.Single(result.Groups).Files.Count);
    }

    [Fact]
    public void Cache_AnswersAfterReload_ButNotForAFileChangedSince()
    {
        var path = _tree.Write("f.bin", Bytes(1000, 2));
        var entry = Entry(path);
        // A null length hashes the whole file, which is what gets stored under HashKind.Full.
        var hashes = FileHasher.Compute(path, null, CancellationToken.None);
        var cacheFile = _tree.Path("hashes.json");
        using (var cache = Cache(cacheFile))
        {
            // The cache is keyed by kind and length as well as by the file. That is why a Partial
            // lookup with the same length 64 misses below.
            cache.StoreHash(entry, HashKind.Full, 64, hashes);
            cache.Flush();
        }

        using var reloaded = Cache(cacheFile);
        Assert.True(reloaded.TryGetHash(entry, HashKind.Full, 64, out var answered));
        Assert.Equal(hashes, answered);
        Assert.False(reloaded.TryGetHash(entry, HashKind.Partial, 64, out _));

        // Appending changes the file's length and write time. The old entry's snapshot no longer
        // matches the file on disk, so the lookup misses.
        File.AppendAllText(path, "changed");
        Assert.False(reloaded.TryGetHash(entry, HashKind.Full, 64, out _));
        // A new Entry reflects the new size and time, and no hash was ever stored for those
        // values.
        Assert.False(reloaded.TryGetHash(Entry(path), HashKind.Full, 64, out _));
    }

    [Theory]
    [InlineData("\"Version\": 2", "\"Version\": 1")]
    [InlineData("\"FullSha512\": \"", "\"FullSha512\": \"zz")]
    public void Cache_IgnoresADocumentOfAnotherVersion_OrAnEntryWithABrokenPair(string written, string replacement)
    {
        // In the first case the document's version number is rewritten; in the second, "zz" is put
        // in front of the full SHA-512 hex, so it is no longer a valid digest.
        var path = _tree.Write("f.bin", Bytes(1000, 3));
        var cacheFile = _tree.Path("hashes.json");
        using (var cache = Cache(cacheFile))
        {
            cache.StoreHash(Entry(path), HashKind.Partial, 64, FileHasher.Compute(path, 64, CancellationToken.None));
            cache.StoreHash(Entry(path), HashKind.Full, 64, FileHasher.Compute(path, null, CancellationToken.None));
        }

        var json = File.ReadAllText(cacheFile);
        // This confirms the serialized text contains the exact string (property name and spacing)
        // that the replacement depends on.
        Assert.Contains(written, json);
        File.WriteAllText(cacheFile, json.Replace(written, replacement));

        using var reloaded = Cache(cacheFile);
        // The whole entry is dropped, its intact partial pair included.
        Assert.False(reloaded.TryGetHash(Entry(path), HashKind.Partial, 64, out _));
    }

    [Fact]
    public void Hash_GivesPrefixAndWholeFileDigests_AndFailsWithoutThrowingOnAnUnreadableFile()
    {
        // Past ScanLimits.MemoryMapThreshold, so the whole file is hashed through the mapped view.
        var content = Bytes((int)ScanLimits.MemoryMapThreshold + 12_345, 4);
        var entry = Entry(_tree.Write("big.bin", content));
        var hasher = new HashingService(NullLogger<HashingService>.Instance);

        // With a length of 1000, the partial result should hold SHA-256 and SHA-512 of the first
        // 1000 bytes only.
        var partial = hasher.Hash(entry, HashKind.Partial, 1000, CancellationToken.None);
        var full = hasher.Hash(entry, HashKind.Full, 1000, CancellationToken.None);
        // The copy points to a path that was never written. The test expects a failed result
        // carrying an Error, not an exception.
        var missing = hasher.Hash(entry with { FullPath = _tree.Path("gone.bin") }, HashKind.Full, 1000, CancellationToken.None);

        Assert.Equal((Hex(SHA256.HashData(content.AsSpan(0, 1000))), Hex(SHA512.HashData(content.AsSpan(0, 1000)))), (partial.Sha256, partial.Sha512));
        Assert.Equal((Hex(SHA256.HashData(content)), Hex(SHA512.HashData(content))), (full.Sha256, full.Sha512));
        Assert.False(missing.Success);
        Assert.NotNull(missing.Error);
    }
}
