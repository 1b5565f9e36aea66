/*
 * Computes the SHA-256 and SHA-512 digests of a file in one pass and returns them as lowercase hex
 * in a FileHashes. Compute opens the file and returns the empty-input digests at once for a
 * zero-length file. Otherwise it chooses between two paths. Whole-file hashes of large files are
 * memory-mapped. Partial hashes and smaller files are streamed through a pooled buffer. If mapping
 * fails with one of the listed exception types, the same open stream is rewound and streamed
 * instead. Both paths feed every chunk to both hashes and finalize them through Finish.
 */
using System.Buffers;
using System.IO.MemoryMappedFiles;
using System.Security.Cryptography;
using DuplicateFinder.Core.Models;

namespace DuplicateFinder.Core.Hashing;

public static class FileHasher
{
    /// <summary>
    /// Computes both digests and drops SHA-512, so it costs the same as a full Compute call.
    /// </summary>
    public static string ComputeSha256(
        string path,
        long? maxBytes,
        CancellationToken cancellationToken)
        => Compute(path, maxBytes, cancellationToken).Sha256;

    public static FileHashes Compute(
        string path,
        long? maxBytes,
        CancellationToken cancellationToken)
    {
        cancellationToken.ThrowIfCancellationRequested();

        // Sharing ReadWrite and Delete lets the file be hashed while other handles have it open
        // for writing or deletion.
        using var stream = new FileStream(
            path,
            FileMode.Open,
            FileAccess.Read,
            FileShare.ReadWrite | FileShare.Delete,
            bufferSize: 64 * 1024,
            FileOptions.SequentialScan);

        // An empty file is hashed directly from an empty span, which also keeps the mapped path
        // away from a zero-length file that CreateFromFile with capacity 0 would reject.
        if (stream.Length == 0)
        {
            return new FileHashes(
                ToHex(SHA256.HashData(ReadOnlySpan<byte>.Empty)),
                ToHex(SHA512.HashData(ReadOnlySpan<byte>.Empty)));
        }

        // Only whole-file hashes of at least MemoryMapThreshold (1 MiB) are mapped: a 2 MiB full
        // hash maps, while a 512 KiB file or any partial hash streams.
        if (maxBytes is null && stream.Length >= ScanLimits.MemoryMapThreshold)
        {
            try
            {
                return HashMapped(stream, cancellationToken);
            }
            catch (Exception ex)
                when (ex is IOException
                       or UnauthorizedAccessException
                       or ArgumentException
                       or NotSupportedException)
            {
                // The stream is rewound so that the streaming pass starts over with fresh hash
                // state and covers the whole file.
                if (!stream.CanSeek)
                    throw;

                stream.Position = 0;
                return HashStream(stream, null, cancellationToken);
            }
        }

        return HashStream(stream, maxBytes, cancellationToken);
    }

    private static FileHashes HashStream(
        FileStream stream,
        long? maxBytes,
        CancellationToken cancellationToken)
    {
        using var sha256 = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        using var sha512 = IncrementalHash.CreateHash(HashAlgorithmName.SHA512);

        var buffer = ArrayPool<byte>.Shared.Rent(64 * 1024);
        try
        {
            // A null maxBytes means no limit. With a 100000-byte limit and a 65536-byte buffer,
            // the first read asks for 65536 bytes and the second for 34464, and then the limit
            // reaches 0. The cast to int cannot overflow because the minimum never exceeds the
            // buffer length.
            var limit = maxBytes ?? long.MaxValue;
            while (limit > 0)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var toRead = (int)Math.Min(buffer.Length, limit);
                var read = stream.Read(buffer, 0, toRead);
                // A zero-byte read marks end of file, so a file shorter than the limit is hashed
                // in full.
                if (read == 0)
                    break;

                var chunk = buffer.AsSpan(0, read);
                sha256.AppendData(chunk);
                sha512.AppendData(chunk);
                limit -= read;
            }
        }
        finally
        {
            // The rented buffer goes back to the pool even when cancellation or an I/O error ends
            // the loop.
            ArrayPool<byte>.Shared.Return(buffer);
        }

        return Finish(sha256, sha512);
    }

    private static FileHashes HashMapped(
        FileStream stream,
        CancellationToken cancellationToken)
    {
        var length = stream.Length;
        // Capacity 0 maps the file at its current size. leaveOpen keeps the outer using as owner
        // of the stream, so the fallback can still read it.
        using var mapped = MemoryMappedFile.CreateFromFile(
            stream,
            mapName: null,
            capacity: 0,
            access: MemoryMappedFileAccess.Read,
            HandleInheritability.None,
            leaveOpen: true);

        using var sha256 = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        using var sha512 = IncrementalHash.CreateHash(HashAlgorithmName.SHA512);

        long offset = 0;
        while (offset < length)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The file is hashed in views of at most MapViewSize (64 MiB), and each view is
            // disposed before the next: a 150 MiB file takes views of 64, 64 and 22 MiB.
            var count = (int)Math.Min(ScanLimits.MapViewSize, length - offset);
            using var view = mapped.CreateViewAccessor(
                offset,
                count,
                MemoryMappedFileAccess.Read);
            AppendView(sha256, sha512, view, count);
            offset += count;
        }

        return Finish(sha256, sha512);
    }

    private static unsafe void AppendView(
        IncrementalHash sha256,
        IncrementalHash sha512,
        MemoryMappedViewAccessor view,
        int length)
    {
        byte* pointer = null;
        // AcquirePointer adds a reference to the view handle, and the ReleasePointer in finally
        // balances it.
        view.SafeMemoryMappedViewHandle.AcquirePointer(ref pointer);
        try
        {
            if (pointer == null)
                throw new IOException("The memory-mapped view did not expose an address.");

            // The view's base address is aligned down, so the requested offset lies PointerOffset
            // bytes past the acquired pointer.
            var span = new ReadOnlySpan<byte>(pointer + view.PointerOffset, length);
            sha256.AppendData(span);
            sha512.AppendData(span);
        }
        finally
        {
            view.SafeMemoryMappedViewHandle.ReleasePointer();
        }
    }

    private static FileHashes Finish(IncrementalHash sha256, IncrementalHash sha512)
        => new(
            ToHex(sha256.GetHashAndReset()),
            ToHex(sha512.GetHashAndReset()));

    /// <summary>
    /// Lowercase hex gives 64 characters for SHA-256's 32 bytes and 128 characters for SHA-512's 64
    /// bytes, the lengths FileHashes checks.
    /// </summary>
    public static string ToHex(byte[] hash)
        => Convert.ToHexString(hash).ToLowerInvariant();
}
