/*
 * Implements IFileHasher on top of FileHasher.Compute and turns expected I/O failures into a
 * failed HashResult instead of an exception. Cancellation is rethrown unchanged. IO,
 * unauthorized-access and security exceptions are logged as warnings and returned with an
 * access-denied flag decided by AccessIssueClassifier. Any other exception propagates to the
 * caller.
 */
using Microsoft.Extensions.Logging;
using DuplicateFinder.Core.Models;
using DuplicateFinder.Core.Scanning;

namespace DuplicateFinder.Core.Hashing;

public sealed class HashingService : IFileHasher
{
    private readonly ILogger<HashingService> _logger;

    public HashingService(ILogger<HashingService> logger)
    {
        _logger = logger;
    }

    public HashResult Hash(
        FileEntry entry,
        HashKind kind,
        int partialHashLength,
        CancellationToken cancellationToken)
    {
        try
        {
            // Partial hashes read at most partialHashLength bytes and every other kind reads the
            // whole file. A file no longer than the limit therefore gets the same digests from
            // both kinds.
            var maxBytes = kind == HashKind.Partial
                ? partialHashLength
                : (long?)null;

            var hashes = FileHasher.Compute(entry.FullPath, maxBytes, cancellationToken);
            return HashResult.Ok(hashes);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
            when (ex is IOException or UnauthorizedAccessException or System.Security.SecurityException)
        {
            _logger.LogWarning(
                "Could not hash {Path}: {Message}",
                entry.FullPath,
                ex.Message);
            return HashResult.Fail(ex.Message, AccessIssueClassifier.IsAccessDenied(ex));
        }
    }
}
