/*
 * Pairs a file's two hex digests. Key joins them with a colon into one string that identifies
 * identical content.
 */
namespace DuplicateFinder.Core.Models;

public readonly record struct FileHashes(string Sha256, string Sha512)
{
    public string Key => $"{Sha256}:{Sha512}";

    public bool IsComplete
        => IsSha256(Sha256) && IsSha512(Sha512);

    /// <summary>
    /// Requires exactly 64 hex digits in either case and rejects null; IsSha512 below requires 128
    /// hex digits.
    /// </summary>
    public static bool IsSha256(string? value)
        => value is { Length: 64 } && value.All(Uri.IsHexDigit);

    public static bool IsSha512(string? value)
        => value is { Length: 128 } && value.All(Uri.IsHexDigit);
}
