/*
 * Immutable progress snapshot produced during a scan. All properties are init-only, so each update
 * is a new instance, and Phase must always be set.
 */
namespace DuplicateFinder.Core.Models;

public sealed class ScanProgress
{
    public required string Phase { get; init; }

    public long FilesSeen { get; init; }

    public long CandidateFiles { get; init; }

    public long BytesHashed { get; init; }

    public long BytesPlanned { get; init; }

    public long HashFailures { get; init; }

    public double Fraction { get; init; }

    public bool Force { get; init; }
}
