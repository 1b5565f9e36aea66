/*
 * Declares a hasher that produces a HashResult for one file entry, given a hash kind, a partial
 * length and a cancellation token.
 */
using System.Threading;
using DuplicateFinder.Core.Models;

namespace DuplicateFinder.Core.Hashing;

public interface IFileHasher
{
    HashResult Hash(FileEntry entry, HashKind kind, int partialHashLength, CancellationToken cancellationToken);
}
