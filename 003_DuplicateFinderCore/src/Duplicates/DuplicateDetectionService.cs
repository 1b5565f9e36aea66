/*
 * Narrows a set of file entries down to likely duplicates and then groups hashed files into
 * reported duplicate groups. Entries are first counted by length, or by length together with file
 * name ignoring case, and only keys seen at least twice are kept as candidates. After hashing,
 * ToGroups uses ClusterBy to bucket entries by hash key and drop single files. It then sorts the
 * groups by digest and gives each one a short id taken from its SHA-256 text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DuplicateFinder.Core.Models;

namespace DuplicateFinder.Core.Duplicates;

/// <summary>
/// Equality and hashing for this key come from SizeNameKeyComparer. The record's own default
/// equality compares Name case-sensitively, so every dictionary or set that uses these keys must be
/// given the comparer.
/// </summary>
public readonly record struct SizeNameKey(long Length, string Name);

public sealed class SizeNameKeyComparer : IEqualityComparer<SizeNameKey>
{
    /// <summary>
    /// The comparer holds no state, so one shared instance serves every collection.
    /// </summary>
    public static SizeNameKeyComparer Instance { get; } = new();

    public bool Equals(SizeNameKey x, SizeNameKey y) =>
        x.Length == y.Length && string.Equals(x.Name, y.Name, StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Hashes the name with the same ignore-case comparer that Equals uses. This keeps "A.txt" and
    /// "a.TXT" of the same length in one bucket.
    /// </summary>
    public int GetHashCode(SizeNameKey obj) =>
        HashCode.Combine(obj.Length, StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Name));
}

public interface IDuplicateDetectionService
{
    Dictionary<long, int> BuildSizeHistogram(IEnumerable<FileEntry> entries);
    HashSet<long> SelectCandidateSizes(IReadOnlyDictionary<long, int> histogram);
    Dictionary<SizeNameKey, int> BuildSizeNameHistogram(IEnumerable<FileEntry> entries);
    HashSet<SizeNameKey> SelectCandidateSizeNames(IReadOnlyDictionary<SizeNameKey, int> histogram);
    bool RequiresFullHash(long length, int partialHashLength);
    List<List<T>> ClusterBy<T>(IEnumerable<T> items, Func<T, string> key);
    IReadOnlyList<DuplicateGroup> ToGroups(IEnumerable<(FileEntry Entry, FileHashes Hashes)> hashed);
}

public sealed class DuplicateDetectionService : IDuplicateDetectionService
{
    /// <summary>
    /// A missing key leaves count at 0, so each length starts at 1; lengths 10, 10, 20 give {10: 2,
    /// 20: 1}.
    /// </summary>
    public Dictionary<long, int> BuildSizeHistogram(IEnumerable<FileEntry> entries)
    {
        var histogram = new Dictionary<long, int>();
        foreach (var entry in entries)
        {
            histogram.TryGetValue(entry.Length, out var count);
            histogram[entry.Length] = count + 1;
        }
        return histogram;
    }

    /// <summary>
    /// A size seen only once cannot have a duplicate, so only counts of 2 or more are kept; an
    /// empty histogram yields an empty set.
    /// </summary>
    public HashSet<long> SelectCandidateSizes(IReadOnlyDictionary<long, int> histogram)
    {
        var result = new HashSet<long>();
        foreach (var pair in histogram)
        {
            if (pair.Value >= 2)
            {
                result.Add(pair.Key);
            }
        }
        return result;
    }

    public Dictionary<SizeNameKey, int> BuildSizeNameHistogram(IEnumerable<FileEntry> entries)
    {
        var histogram = new Dictionary<SizeNameKey, int>(SizeNameKeyComparer.Instance);
        foreach (var entry in entries)
        {
            // Only the file name takes part in the key, not the folder, so same-named files in
            // different directories count together.
            var key = new SizeNameKey(entry.Length, Path.GetFileName(entry.FullPath));
            histogram.TryGetValue(key, out var count);
            histogram[key] = count + 1;
        }
        return histogram;
    }

    public HashSet<SizeNameKey> SelectCandidateSizeNames(IReadOnlyDictionary<SizeNameKey, int> histogram)
    {
        var result = new HashSet<SizeNameKey>(SizeNameKeyComparer.Instance);
        foreach (var pair in histogram)
        {
            if (pair.Value >= 2)
            {
                result.Add(pair.Key);
            }
        }
        return result;
    }

    /// <summary>
    /// For partialHashLength 4096, a 4096-byte file returns false and a 4097-byte file returns
    /// true.
    /// </summary>
    public bool RequiresFullHash(long length, int partialHashLength) => length > partialHashLength;

    /// <summary>
    /// Buckets items by their exact (ordinal) key and returns only buckets holding two or more
    /// items, with items in input order. The order of the buckets themselves is not relied on,
    /// because ToGroups sorts afterwards.
    /// </summary>
    public List<List<T>> ClusterBy<T>(IEnumerable<T> items, Func<T, string> key)
    {
        var groups = new Dictionary<string, List<T>>(StringComparer.Ordinal);
        foreach (var item in items)
        {
            var value = key(item);
            if (!groups.TryGetValue(value, out var list))
            {
                // The new empty list is stored in the dictionary and assigned to list in one step,
                // so the Add below fills the stored list.
                groups[value] = list = [];
            }
            list.Add(item);
        }
        return groups.Values.Where(list => list.Count >= 2).ToList();
    }

    public IReadOnlyList<DuplicateGroup> ToGroups(IEnumerable<(FileEntry Entry, FileHashes Hashes)> hashed)
    {
        // Groups are ordered by the first member's SHA-256 and then SHA-512, compared ordinally,
        // so output order depends on the digests and not on input order.
        var clusters = ClusterBy(hashed, item => item.Hashes.Key)
            .OrderBy(cluster => cluster[0].Hashes.Sha256, StringComparer.Ordinal)
            .ThenBy(cluster => cluster[0].Hashes.Sha512, StringComparer.Ordinal)
            .ToList();
        // Counts how many groups so far share each 12-character prefix, so that ids stay distinct.
        var shortIds = new Dictionary<string, int>(StringComparer.Ordinal);
        var result = new List<DuplicateGroup>();
        foreach (var cluster in clusters)
        {
            var first = cluster[0].Hashes;
            // Takes the first 12 characters of the SHA-256 text, or the whole text if it is
            // shorter.
            var shortId = first.Sha256.Length >= 12 ? first.Sha256[..12] : first.Sha256;
            // The first group with a prefix gets ordinal 1 and id "abc…" (the prefix alone); a
            // second group with the same prefix gets 2 and id "prefix-2".
            shortIds.TryGetValue(shortId, out var ordinal);
            ordinal++;
            shortIds[shortId] = ordinal;
            // Files are sorted by path ignoring case, and the group's Length is read from the
            // first file after sorting.
            var files = cluster.Select(item => item.Entry).OrderBy(file => file.FullPath, StringComparer.OrdinalIgnoreCase).ToList();
            result.Add(new DuplicateGroup
            {
                GroupId = ordinal == 1 ? shortId : $"{shortId}-{ordinal}",
                Sha256 = first.Sha256,
                Sha512 = first.Sha512,
                Length = files[0].Length,
                Files = files
            });
        }
        return result;
    }
}
