/*
 * End-to-end tests of DuplicateScanPipeline run through Scan.RunAsync over a temporary tree. They
 * check grouping, the seen/candidate/failure counters, progress phases, which hash kinds are
 * computed for small and large files, name and path filters, and symbolic links. The last test
 * replaces the directory walk with ListScanner so that an entry for a file that does not exist
 * reaches the hasher.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using DuplicateFinder.Core.Models;
using DuplicateFinder.Core.Scanning;
using static DuplicateFinder.ScanLibrary.Tests.Scan;

namespace DuplicateFinder.ScanLibrary.Tests;

public sealed class PipelineTests : IDisposable
{
    private readonly TempTree _tree = new();

    public void Dispose() => _tree.Dispose();

    [Fact]
    public async Task RunAsync_GroupsTheTwoCopies_CountsAndReportsProgress()
    {
        var content = Bytes(200_000, 1);
        var first = _tree.Write("a.bin", content);
        var copy = _tree.Write("sub/copy.bin", content);
        // other.txt has a size no other file shares. It counts as seen (3) but not as a candidate
        // (2).
        _tree.Write("other.txt", Bytes(10, 2));
        var progress = new ProgressLog();

        var result = await RunAsync(new ScanRequest { Roots = [_tree.Root] }, progress: progress);

        var group = Assert.Single(result.Groups);
        // The expected order is the root file first, then the copy in sub.
        Assert.Equal([first, copy], group.Files.Select(file => file.FullPath));
        Assert.Equal(200_000, group.Length);
        Assert.Equal(Convert.ToHexString(SHA256.HashData(content)).ToLowerInvariant(), group.Sha256);
        Assert.Equal(Convert.ToHexString(SHA512.HashData(content)).ToLowerInvariant(), group.Sha512);
        Assert.Equal((3, 2, 0), (result.FilesSeen, result.Candidates, result.HashFailures));
        // ProgressLog records reports synchronously, so index 0 and ^1 really are the first and
        // the last report.
        Assert.StartsWith("Counting sizes", progress.Reports[0].Phase);
        Assert.Equal(("Done", 1.0), (progress.Reports[^1].Phase, progress.Reports[^1].Fraction));
    }

    [Fact]
    public async Task RunAsync_HashesSmallFilesFullyOnce_AndKeepsApartLargeFilesDifferingPastThePrefix()
    {
        var small = Bytes(100, 3);
        _tree.Write("small1.bin", small);
        _tree.Write("small2.bin", small);
        // The small files are 100 bytes each, while the large ones, at 100_000, exceed any partial
        // prefix shorter than their length.
        var large = Bytes(100_000, 4);
        _tree.Write("large1.bin", large);
        // Flipping only the last byte after large1 is written makes the two large files agree on
        // every prefix but differ in their full hash.
        large[^1] ^= 0xFF;
        _tree.Write("large2.bin", large);
        var hasher = new RecordingHasher();

        var result = await RunAsync(new ScanRequest { Roots = [_tree.Root] }, hasher);

        Assert.Equal(["small1.bin", "small2.bin"], Assert.Single(result.Groups).Files.Select(file => Path.GetFileName(file.FullPath)));
        // The test expects small files to get a single Full hash each, and large files a Partial
        // hash followed by a Full one. Order() sorts the log so the check does not depend on the
        // order of the calls.
        Assert.Equal(
            ["large1.bin Full", "large1.bin Partial", "large2.bin Full", "large2.bin Partial", "small1.bin Full", "small2.bin Full"],
            hasher.Calls.Select(call => $"{call.Name} {call.Kind}").Order());
    }

    [Fact]
    public async Task RunAsync_SameNameOnly_GroupsOnlyCopiesSharingTheirName()
    {
        var content = Bytes(500, 5);
        _tree.Write("a/x.bin", content);
        // x.bin and X.BIN differ only in case, while y.bin has the same content under a different
        // name.
        _tree.Write("b/X.BIN", content);
        _tree.Write("c/y.bin", content);

        var result = await RunAsync(new ScanRequest { Roots = [_tree.Root], SameNameOnly = true });

        Assert.Equal(["x.bin", "X.BIN"], Assert.Single(result.Groups).Files.Select(file => Path.GetFileName(file.FullPath)));
        // A candidate count of 2 means y.bin is dropped before hashing, and names are matched
        // without regard to case.
        Assert.Equal(2, result.Candidates);
    }

    [Fact]
    public async Task RunAsync_ExcludedPrefix_LeavesOutThatFolderButNotItsLongerNamedSibling()
    {
        var content = Bytes(500, 6);
        _tree.Write("Data/f.bin", content);
        // "Data" is a string prefix of "Database". The exclusion must match a whole folder name,
        // not the start of a longer one.
        _tree.Write("Database/f.bin", content);
        _tree.Write("Database/g.bin", content);

        var result = await RunAsync(new ScanRequest { Roots = [_tree.Root], ExcludePathPrefixes = [_tree.Path("Data")] });

        Assert.All(Assert.Single(result.Groups).Files, file => Assert.Contains("Database", file.FullPath));
        // The excluded f.bin is not counted as seen at all, only the two Database files.
        Assert.Equal(2, result.FilesSeen);
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 2)]
    public async Task RunAsync_TakesSymbolicLinksOnlyWhenReparsePointsAreIncluded(bool include, int seen)
    {
        var target = _tree.Write("a.bin", Bytes(500, 7));
        // With include set to false only a.bin is seen. With true, the link is counted as a second
        // file.
        File.CreateSymbolicLink(_tree.Path("link.bin"), target);

        var result = await RunAsync(new ScanRequest { Roots = [_tree.Root], IncludeReparsePoints = include });

        Assert.Equal(seen, result.FilesSeen);
    }

    [Fact]
    public async Task RunAsync_CountsAHashFailureForAFileThatCannotBeRead()
    {
        var readable = Entry(_tree.Write("a.bin", Bytes(500, 8)));
        // The copy keeps the readable entry's length, so both become candidates. Only the vanished
        // one should fail to hash, leaving a single good file and no group.
        var vanished = readable with { FullPath = _tree.Path("gone.bin") };

        var result = await RunAsync(new ScanRequest { Roots = [_tree.Root] }, scanner: new ListScanner(readable, vanished));

        Assert.Empty(result.Groups);
        Assert.Equal((2, 2, 1), (result.FilesSeen, result.Candidates, result.HashFailures));
    }

    /// <summary>Lists entries as found, one of which may be gone by the time it is hashed.</summary>
    private sealed class ListScanner(params FileEntry[] entries) : IFileScannerService
    {
        public async IAsyncEnumerable<FileEntry> EnumerateAsync(ScanRequest request, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            foreach (var entry in entries)
            {
                // Task.Yield makes each entry arrive asynchronously, as it would from a real
                // directory walk.
                await Task.Yield();
                yield return entry;
            }
        }
    }
}
