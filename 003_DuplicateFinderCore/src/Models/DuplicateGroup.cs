/*
 * Holds one reported set of files under a single length and one pair of SHA-256 and SHA-512
 * values, with a group identifier; every member is set when the object is created.
 */
namespace DuplicateFinder.Core.Models;

public sealed class DuplicateGroup
{
    public required string GroupId { get; init; }
    public required string Sha256 { get; init; }
    public required string Sha512 { get; init; }
    public required long Length { get; init; }
    public required IReadOnlyList<FileEntry> Files { get; init; }
}
