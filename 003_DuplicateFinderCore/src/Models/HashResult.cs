/*
 * Outcome of hashing one file: success carries both digests, and failure carries a message plus a
 * flag marking access denial.
 */
namespace DuplicateFinder.Core.Models;

public readonly record struct HashResult(
    bool Success,
    string? Sha256,
    string? Sha512,
    string? Error,
    bool AccessDenied = false)
{
    public static HashResult Ok(string sha256, string sha512)
        => new(true, sha256, sha512, null);

    public static HashResult Ok(FileHashes hashes)
        => Ok(hashes.Sha256, hashes.Sha512);

    /// <summary>
    /// A failed result always has null digests.
    /// </summary>
    public static HashResult Fail(string error, bool accessDenied = false)
        => new(false, null, null, error, accessDenied);

    /// <summary>
    /// Returns true only for a success whose two digests are non-null and well-formed. A success
    /// holding malformed strings returns false while still setting hashes to those strings.
    /// </summary>
    public bool TryGetHashes(out FileHashes hashes)
    {
        if (Success
            && Sha256 is not null
            && Sha512 is not null)
        {
            hashes = new FileHashes(Sha256, Sha512);
            return hashes.IsComplete;
        }

        hashes = default;
        return false;
    }
}
