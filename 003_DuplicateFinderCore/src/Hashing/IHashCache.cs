using DuplicateFinder.Core.Models;

namespace DuplicateFinder.Core.Hashing;

/// <summary>
/// Supplies persisted SHA-256 results only when the file's current size and timestamps match.
/// A miss means the caller must hash; implementations must never weaken streaming verification.
/// </summary>
public interface IHashCache
{
    /// <summary>
    /// Returns false on any mismatch; a false result means the caller must hash the file.
    /// </summary>
    bool TryGetHash(FileEntry entry, HashKind kind, int partialHashLength, out FileHashes hashes);
    void StoreHash(FileEntry entry, HashKind kind, int partialHashLength, FileHashes hashes);
    /// <summary>
    /// Only the recorded size and timestamps are compared; the disk is not read.
    /// </summary>
    void InvalidateIfChanged(FileEntry entry);
    void Invalidate(string path);
    void Flush();
}
