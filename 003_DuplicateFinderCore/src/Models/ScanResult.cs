/*
 * Final outcome of a scan: the duplicate groups plus counts of files seen, candidates and hash
 * failures.
 */
namespace DuplicateFinder.Core.Models;

public sealed class ScanResult
{
    public required IReadOnlyList<DuplicateGroup> Groups { get; init; }

    public long FilesSeen { get; init; }

    public long Candidates { get; init; }

    public long HashFailures { get; init; }

    /// <summary>
    /// Recomputed on every access by summing the files in all groups: groups of 2 and 3 files give
    /// 5.
    /// </summary>
    public int DuplicateFileCount => Groups.Sum(group => group.Files.Count);
}
