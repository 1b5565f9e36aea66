/*
 * Stands in for a hash cache that stores nothing: every lookup misses, and every store,
 * invalidation and flush does nothing, so each file is hashed afresh. It holds no state, so the
 * single shared Instance serves every caller.
 */
using DuplicateFinder.Core.Models;

namespace DuplicateFinder.Core.Hashing;

internal sealed class NullHashCache : IHashCache
{
    public static NullHashCache Instance { get; } = new();

    public bool TryGetHash(
        FileEntry entry,
        HashKind kind,
        int partialHashLength,
        out FileHashes hashes)
    {
        // The default FileHashes leaves both digest strings null, so callers must test the return
        // value before using it.
        hashes = default;
        return false;
    }

    public void StoreHash(
        FileEntry entry,
        HashKind kind,
        int partialHashLength,
        FileHashes hashes)
    {
    }

    public void InvalidateIfChanged(FileEntry entry)
    {
    }

    public void Invalidate(string path)
    {
    }

    public void Flush()
    {
    }
}
