/*
 * Immutable snapshot of one file's path, size, timestamps and attributes; record equality compares
 * all five values.
 */
using System.IO;

namespace DuplicateFinder.Core.Models;

public sealed record FileEntry(
    string FullPath,
    long Length,
    DateTime CreationTimeUtc,
    DateTime LastWriteTimeUtc,
    FileAttributes Attributes);
