/*
 * Tests for directory enumeration, run through Scan.EnumerateAsync, and for ScanFilter's Accept
 * rules and static path and extension helpers. They cover roots that are nested in one another or
 * missing, a symbolic link pointing back to an ancestor, the accepted spellings of extensions,
 * negative size limits meaning no limit, and path prefixes that must match whole folder names.
 */
using DuplicateFinder.Core.Models;
using DuplicateFinder.Core.Scanning;
using static DuplicateFinder.ScanLibrary.Tests.Scan;

namespace DuplicateFinder.ScanLibrary.Tests;

public sealed class ScanningTests : IDisposable
{
    private readonly TempTree _tree = new();

    public void Dispose() => _tree.Dispose();

    [Fact]
    public async Task EnumerateAsync_WalksNestedRootsOnce_AndSkipsAMissingRoot()
    {
        var top = _tree.Write("top.txt", [1]);
        var nested = _tree.Write("sub/deeper/nested.txt", [2]);
        _tree.Write("sub/desktop.ini", [3]);

        // sub is already under the root and "missing" does not exist. The test expects each file
        // once and no failure.
        var paths = await EnumerateAsync(new ScanRequest { Roots = [_tree.Root, _tree.Path("sub"), _tree.Path("missing")] });

        // desktop.ini is absent from the expected list, so the walk is expected to skip it.
        Assert.Equal([nested, top], paths.Order());
    }

    [Fact]
    public async Task EnumerateAsync_WalksALinkBackToAnAncestorOnce()
    {
        var file = _tree.Write("sub/f.txt", [1]);
        // The link "up" points from sub back to the root, creating a cycle. With reparse points
        // included, the walk must still end and list f.txt only once.
        Directory.CreateSymbolicLink(_tree.Path("sub/up"), _tree.Root);

        var paths = await EnumerateAsync(new ScanRequest { Roots = [_tree.Root], IncludeReparsePoints = true });

        Assert.Equal([file], paths);
    }

    [Theory]
    [InlineData("JPG")]
    public void Accept_TakesIncludeAndExcludeExtensionsInTheirWrittenForms(string written)
    {
        var jpg = new FileEntry("/d/a.jpg", 1, default, default, FileAttributes.Normal);
        var txt = jpg with { FullPath = "/d/a.txt" };
        // The extensionless file is rejected by the include filter and kept by the exclude filter.
        var bare = jpg with { FullPath = "/d/a" };

        var include = new ScanFilter(new ScanRequest { Roots = [], IncludeExtensions = [written] });
        var exclude = new ScanFilter(new ScanRequest { Roots = [], ExcludeExtensions = [written] });

        Assert.Equal((true, false, false), (include.Accept(jpg), include.Accept(txt), include.Accept(bare)));
        Assert.Equal((false, true, true), (exclude.Accept(jpg), exclude.Accept(txt), exclude.Accept(bare)));
    }

    [Theory]
    [InlineData(-5, null, 0, true)]
    [InlineData(0, -1L, 1_000_000, true)]
    [InlineData(10, null, 9, false)]
    [InlineData(0, 10L, 11, false)]
    [InlineData(10, 10L, 10, true)]
    public void Accept_AppliesSizeLimits_NegativeOnesMeaningNoLimit(long min, long? max, long length, bool accepted)
    {
        var filter = new ScanFilter(new ScanRequest { Roots = [], MinSizeBytes = min, MaxSizeBytes = max });

        Assert.Equal(accepted, filter.Accept(new FileEntry("/d/a.bin", length, default, default, FileAttributes.Normal)));
    }

    [Fact]
    public void PublicPathRules()
    {
        // "*.jpg,png" is split on the comma and the asterisk is dropped, giving ".jpg" and ".png".
        // " .TAR " is trimmed and keeps its case.
        Assert.Equal([".jpg", ".png", ".TAR"], ScanFilter.NormalizeExtensions(["*.jpg,png", " .TAR "]).Order(StringComparer.OrdinalIgnoreCase));

        // The comparison ignores case, so "/d/Data" counts as the same folder as "/d/data".
        Assert.True(ScanFilter.IsSameOrUnder("/d/Data", "/d/data"));
        Assert.True(ScanFilter.IsSameOrUnder("/d/Data/x/f", "/d/Data"));
        Assert.False(ScanFilter.IsSameOrUnder("/d/Database/f", "/d/Data"));

        // "/d/a/b" is dropped because it lies under "/d/a", and "/d/A" because it matches "/d/a"
        // ignoring case. The blank entry is dropped too, while the sibling "/d/ab" stays.
        Assert.Equal(["/d/a", "/d/ab"], ScanFilter.RemoveNestedRoots(["/d/a/b", "/d/a", "/d/ab", "/d/A", " "]));

        // Parents are listed from nearest to farthest, and the filesystem root itself is not
        // included.
        Assert.Equal(["/a/b", "/a"], ScanFilter.GetParentDirectories("/a/b/f.txt"));

        Directory.CreateDirectory(_tree.Path("kept"));
        // Only the folder that exists is kept; the never-created "deleted" path and the empty
        // string are removed.
        Assert.Equal([_tree.Path("kept")], ScanFilter.RemoveDeletedPathPrefixes([_tree.Path("kept"), _tree.Path("deleted"), ""]));
    }
}
