/*
 * Walks a folder tree depth first with an explicit stack and writes each accepted file to a
 * channel writer, waiting when the channel is full. Each directory is listed, each child's
 * attributes read; folders are pushed unless filtered, reparse points excluded, or already seen by
 * path or link target, while files become FileEntry values passed through the filter. An
 * access-denied error gets at most one recovery and retry: once per directory for listing, once
 * per path read through TryRead. Any other I/O error logs a warning and skips only that path or
 * directory, and cancellation throws.
 */
using DuplicateFinder.Core.Models;
using Microsoft.Extensions.Logging;
using System.Security;
using System.Threading.Channels;

namespace DuplicateFinder.Core.Scanning;

public static partial class ManagedDirectoryWalker
{
    public static async Task WalkAsync(
        string root,
        ScanFilter filter,
        ChannelWriter<FileEntry> writer,
        ILogger logger,
        CancellationToken cancellationToken,
        IAccessIssueRecovery? accessRecovery = null)
    {
        // A stack instead of recursion keeps deep trees off the call stack; seenDirectories, keyed
        // by full path ignoring case, lets each folder be pushed once.
        var stack = new Stack<string>();
        var seenDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        var normalizedRoot = Path.GetFullPath(root);
        stack.Push(normalizedRoot);
        seenDirectories.Add(normalizedRoot);

        while (stack.Count > 0)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var directory = stack.Pop();
            // Kept across a restart of the listing, so children handled before the failure are not
            // emitted twice when the directory is enumerated again.
            var processedChildren = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Shared by the open and MoveNext failures, so one directory gets at most one recovery
            // however it fails.
            var recoveryAttempted = false;

            // Repeats only to reopen the same directory after a successful recovery; every other
            // path breaks out.
            while (true)
            {
                IEnumerator<string> children;
                try
                {
                    children = Directory.EnumerateFileSystemEntries(directory).GetEnumerator();
                }
                catch (Exception ex) when (ex is UnauthorizedAccessException or IOException or System.Security.SecurityException)
                {
                    // A second failure, or a non-access error, skips the whole directory and
                    // therefore its subtree.
                    if (!recoveryAttempted && AccessIssueClassifier.IsAccessDenied(ex) &&
                        (accessRecovery?.TryRecover(directory, cancellationToken) ?? false))
                    {
                        recoveryAttempted = true;
                        continue;
                    }

                    logger.LogWarning("Skipped directory {Directory}: {Message}", directory, ex.Message);
                    break;
                }

                // Set inside the using block so the failed enumerator is disposed before the
                // listing is reopened.
                var restart = false;
                using (children)
                {
                    while (true)
                    {
                        cancellationToken.ThrowIfCancellationRequested();
                        bool moved;
                        try
                        {
                            moved = children.MoveNext();
                        }
                        catch (Exception ex) when (ex is UnauthorizedAccessException or IOException or System.Security.SecurityException)
                        {
                            // A listing can fail partway; entries already handled stay in
                            // processedChildren and the restart resumes past them.
                            if (!recoveryAttempted && AccessIssueClassifier.IsAccessDenied(ex) &&
                                (accessRecovery?.TryRecover(directory, cancellationToken) ?? false))
                            {
                                recoveryAttempted = true;
                                restart = true;
                            }
                            else
                            {
                                logger.LogWarning("Skipped directory {Directory}: {Message}", directory, ex.Message);
                            }

                            break;
                        }

                        if (!moved) break;

                        var child = children.Current;
                        if (!processedChildren.Add(child)) continue;

                        if (!TryGetAttributes(child, logger, accessRecovery, cancellationToken, out var attrs)) continue;
                        var isDirectory = (attrs & FileAttributes.Directory) != 0;
                        // Applies to files and folders alike: an excluded link contributes neither
                        // entries nor a subtree.
                        if ((attrs & FileAttributes.ReparsePoint) != 0 && !filter.IncludeReparsePoints) continue;

                        if (isDirectory)
                        {
                            var normalizedChild = Path.GetFullPath(child);
                            if (filter.ShouldSkipDirectory(normalizedChild)) continue;
                            // A link is also remembered by the folder it leads to, so one pointing
                            // back at an ancestor is not walked again under an ever longer path.
                            string? target = null;
                            // A link whose target cannot be read is skipped; a null result from
                            // ResolveLinkTarget leaves target null and only the path is checked.
                            if ((attrs & FileAttributes.ReparsePoint) != 0 &&
                                !TryRead(child, path => Directory.ResolveLinkTarget(path, returnFinalTarget: true)?.FullName, logger, accessRecovery, cancellationToken, out target)) continue;
                            // Both the path and the target must be new; a link C:\A\loop pointing
                            // to C:\A, already seen as the root, is not pushed. A path seen before
                            // short-circuits, so its target is not recorded.
                            if (seenDirectories.Add(normalizedChild) && (target is null || seenDirectories.Add(target))) stack.Push(normalizedChild);
                            continue;
                        }

                        // A file deleted since listing fails in ReadFileEntry and is logged and
                        // skipped here.
                        if (!TryGetFileEntry(child, logger, accessRecovery, cancellationToken, out var entry) || entry is null) continue;

                        if (filter.Accept(entry))
                        {
                            await writer.WriteAsync(entry, cancellationToken).ConfigureAwait(false);
                        }
                    }
                }

                // Lists the same directory again after recovery; otherwise the directory is done.
                if (restart) continue;
                break;
            }
        }
    }

    private static bool TryGetAttributes(string path, ILogger logger, IAccessIssueRecovery? accessRecovery, CancellationToken cancellationToken, out FileAttributes attributes)
        => TryRead(path, File.GetAttributes, logger, accessRecovery, cancellationToken, out attributes);

    private static bool TryGetFileEntry(string path, ILogger logger, IAccessIssueRecovery? accessRecovery, CancellationToken cancellationToken, out FileEntry? entry)
        => TryRead(path, ReadFileEntry, logger, accessRecovery, cancellationToken, out entry);

    /// <summary>
    /// An access-denied error gets one recovery and one retry, as a directory listing does; any
    /// other I/O error (the path deleted meanwhile, for example) is logged and the path skipped.
    /// </summary>
    internal static bool TryRead<T>(string path, Func<string, T> read, ILogger logger, IAccessIssueRecovery? accessRecovery, CancellationToken cancellationToken, out T value)
    {
        // Per call: if the first read is denied and TryRecover returns true, the read runs once
        // more; a second denial is logged and returns false. Without a recovery object the first
        // denial is final.
        var recoveryAttempted = false;
        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                value = read(path);
                return true;
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException or IOException or SecurityException)
            {
                if (!recoveryAttempted && AccessIssueClassifier.IsAccessDenied(ex) &&
                    (accessRecovery?.TryRecover(path, cancellationToken) ?? false))
                {
                    recoveryAttempted = true;
                    continue;
                }

                logger.LogWarning("Skipped {Path}: {Message}", path, ex.Message);
                // Meaningless when false; callers must check the result before using it.
                value = default!;
                return false;
            }
        }
    }

    private static FileEntry? ReadFileEntry(string path)
    {
        var info = new FileInfo(path);
        // Turns a vanished file into an IOException so TryRead logs it under the path and returns
        // false.
        if (!info.Exists) throw new FileNotFoundException("The file no longer exists.", path);

        return new FileEntry(
            info.FullName,
            info.Length,
            info.CreationTimeUtc,
            info.LastWriteTimeUtc,
            info.Attributes);
    }
}
