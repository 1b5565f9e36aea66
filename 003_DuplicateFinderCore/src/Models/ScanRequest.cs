/*
 * Options for one scan: the roots to search, size bounds, reparse-point and same-name switches,
 * extension and path-prefix filters, and the partial-hash length.
 */
namespace DuplicateFinder.Core.Models;

public sealed class ScanRequest
{
    public required IReadOnlyList<string> Roots { get; init; }

    public long MinSizeBytes { get; init; }

    public long? MaxSizeBytes { get; init; }

    public bool IncludeReparsePoints { get; init; }

    public bool SameNameOnly { get; init; }

    /// <summary>
    /// The three filter lists default to empty rather than null.
    /// </summary>
    public IReadOnlyList<string> IncludeExtensions { get; init; } = [];

    public IReadOnlyList<string> ExcludeExtensions { get; init; } = [];

    public IReadOnlyList<string> ExcludePathPrefixes { get; init; } = [];

    /// <summary>
    /// Defaults to ScanLimits.PartialHashLength, which is 64 KiB.
    /// </summary>
    public int PartialHashLength { get; init; } = ScanLimits.PartialHashLength;
}
