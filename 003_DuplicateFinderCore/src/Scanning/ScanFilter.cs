/*
 * Decides which files and directories a scan takes in, and supplies path helpers for preparing
 * roots and exclusions. A filter built from a request normalizes its extension lists and exclusion
 * prefixes once. Accept then rejects an entry for a system file name, a system directory anywhere
 * in its path, its size bounds, a reparse-point attribute, its extension lists or an exclusion
 * prefix, while ShouldSkipDirectory prunes directories on the same directory and prefix rules.
 * Name and path comparisons ignore case.
 */
using DuplicateFinder.Core.Models;

namespace DuplicateFinder.Core.Scanning;

public sealed class ScanFilter
{
    /// <summary>
    /// Matched against single directory names, not whole paths, at every level of a path.
    /// </summary>
    private static readonly HashSet<string> ExcludedSystemDirectories = new(
        [
            "$Recycle.Bin",
            "System Volume Information",
            "RECYCLER",
            "RECYCLED",
            "WindowsApps"
        ],
        StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Matched against the bare file name only, in whatever folder the file sits.
    /// </summary>
    private static readonly HashSet<string> ExcludedSystemFiles = new(
        [
            "desktop.ini",
            "thumbs.db",
            "ehthumbs.db",
            "ehthumbs_vista.db",
            "iconcache.db",
            "wpsettings.dat",
            "pagefile.sys",
            "hiberfil.sys",
            "swapfile.sys",
            "dumpstack.log.tmp",
            "ntuser.dat",
            "ntuser.dat.log1",
            "ntuser.dat.log2",
            "usrclass.dat",
            "usrclass.dat.log1",
            "usrclass.dat.log2",
            ".ds_store"
        ],
        StringComparer.OrdinalIgnoreCase);

    private readonly HashSet<string> _includeExtensions;
    private readonly HashSet<string> _excludeExtensions;
    /// <summary>
    /// Stored as full paths so IsSameOrUnder compares like with like.
    /// </summary>
    private readonly string[] _excludePrefixes;

    public ScanFilter(ScanRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);
        _includeExtensions = NormalizeExtensions(request.IncludeExtensions);
        _excludeExtensions = NormalizeExtensions(request.ExcludeExtensions);
        _excludePrefixes = request.ExcludePathPrefixes
            .Where(prefix => !string.IsNullOrWhiteSpace(prefix))
            .Select(prefix => Path.GetFullPath(prefix.Trim()))
            .ToArray();
        // A negative minimum becomes 0, and a negative maximum becomes null, which means no upper
        // bound.
        MinSizeBytes = Math.Max(0, request.MinSizeBytes);
        MaxSizeBytes = request.MaxSizeBytes is >= 0 ? request.MaxSizeBytes : null;
        IncludeReparsePoints = request.IncludeReparsePoints;
    }

    public long MinSizeBytes { get; }
    public long? MaxSizeBytes { get; }
    public bool IncludeReparsePoints { get; }

    public bool Accept(FileEntry entry)
    {
        // The system checks run first, so they apply whatever the size or extension settings are.
        if (IsSystemFile(entry.FullPath) || HasExcludedSystemDirectory(entry.FullPath))
        {
            return false;
        }

        if (entry.Length < MinSizeBytes)
        {
            return false;
        }

        if (MaxSizeBytes.HasValue && entry.Length > MaxSizeBytes.Value)
        {
            return false;
        }

        if (!IncludeReparsePoints && entry.Attributes.HasFlag(FileAttributes.ReparsePoint))
        {
            return false;
        }

        var extension = Path.GetExtension(entry.FullPath);
        // An empty include set lets every extension pass. A file with no extension yields "" and
        // fails any non-empty include set.
        if (_includeExtensions.Count > 0 && !_includeExtensions.Contains(extension))
        {
            return false;
        }

        // Extensionless files are never excluded by extension.
        if (extension.Length > 0 && _excludeExtensions.Contains(extension))
        {
            return false;
        }

        return !_excludePrefixes.Any(prefix => IsSameOrUnder(entry.FullPath, prefix));
    }

    public bool ShouldSkipDirectory(string path)
    {
        var fullPath = Path.GetFullPath(path);
        // Trimming the separator first makes a path ending in RECYCLER\ yield the name RECYCLER
        // rather than an empty string.
        var name = Path.GetFileName(Path.TrimEndingDirectorySeparator(fullPath));
        return ExcludedSystemDirectories.Contains(name)
            || HasExcludedSystemDirectory(fullPath)
            || _excludePrefixes.Any(prefix => IsSameOrUnder(fullPath, prefix));
    }

    /// <summary>
    /// Accepts any mix of separators, with or without a leading "*." or dot. For example, "*.JPG;
    /// png" gives ".JPG" and ".png", which are matched case-insensitively.
    /// </summary>
    public static HashSet<string> NormalizeExtensions(IEnumerable<string> values)
    {
        var normalized = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var value in values)
        {
            foreach (var token in value.Split([',', ';', ' ', '\r', '\n', '\t'], StringSplitOptions.RemoveEmptyEntries))
            {
                var trimmedWildcard = token.StartsWith("*.", StringComparison.Ordinal)
                    ? token[1..]
                    : token;
                var extension = trimmedWildcard.StartsWith('.')
                    ? trimmedWildcard
                    : "." + trimmedWildcard;
                normalized.Add(extension);
            }
        }

        return normalized;
    }

    public static bool IsSameOrUnder(string fullPath, string prefix)
    {
        var file = Path.GetFullPath(fullPath);
        var root = Path.GetFullPath(prefix);
        if (file.Equals(root, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Appending one separator keeps sibling names apart: the prefix C:\Data matches
        // C:\Data\a.txt but not C:\Database\a.txt.
        var rootPrefix = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            + Path.DirectorySeparatorChar;
        return file.StartsWith(rootPrefix, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Lists ancestors from the nearest outward and stops before the volume root. C:\A\B\f.txt
    /// gives C:\A\B, then C:\A, and a file directly under the root gives an empty list.
    /// </summary>
    public static IReadOnlyList<string> GetParentDirectories(string filePath)
    {
        var result = new List<string>();
        var parent = Directory.GetParent(Path.GetFullPath(filePath));
        var volumeRoot = Path.GetPathRoot(Path.GetFullPath(filePath));
        while (parent is not null && !parent.FullName.Equals(volumeRoot, StringComparison.OrdinalIgnoreCase))
        {
            result.Add(parent.FullName);
            parent = parent.Parent;
        }

        return result;
    }

    /// <summary>
    /// Drops a path only when its volume root exists but the path itself does not. Paths on missing
    /// volumes are kept, and a path that cannot be resolved is kept exactly as given, untrimmed.
    /// </summary>
    public static IReadOnlyList<string> RemoveDeletedPathPrefixes(IEnumerable<string> paths)
    {
        var existing = new List<string>();
        foreach (var path in paths.Where(path => !string.IsNullOrWhiteSpace(path)))
        {
            try
            {
                var fullPath = Path.GetFullPath(path.Trim());
                var root = Path.GetPathRoot(fullPath);
                if (!string.IsNullOrEmpty(root) && Directory.Exists(root) && !Directory.Exists(fullPath))
                {
                    continue;
                }

                existing.Add(fullPath);
            }
            catch (Exception ex) when (ex is ArgumentException or IOException or UnauthorizedAccessException or System.Security.SecurityException or NotSupportedException)
            {
                existing.Add(path);
            }
        }

        return existing;
    }

    /// <summary>
    /// Trims, resolves and de-duplicates the roots, then keeps only those not lying under another
    /// root; for example, C:\A and C:\A\B give just C:\A.
    /// </summary>
    public static IReadOnlyList<string> RemoveNestedRoots(IReadOnlyList<string> roots)
    {
        var full = roots
            .Where(root => !string.IsNullOrWhiteSpace(root))
            .Select(root => Path.GetFullPath(root.Trim()))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        return full.Where(root => !full.Any(other =>
                !root.Equals(other, StringComparison.OrdinalIgnoreCase)
                && IsSameOrUnder(root, other)))
            .ToList();
    }

    private static bool IsSystemFile(string path) =>
        ExcludedSystemFiles.Contains(Path.GetFileName(path));

    /// <summary>
    /// Walks up from the file's directory and checks each directory name. It stops when there is no
    /// parent or when the parent equals the current directory.
    /// </summary>
    private static bool HasExcludedSystemDirectory(string path)
    {
        var directory = Path.GetDirectoryName(path);
        while (!string.IsNullOrEmpty(directory))
        {
            var name = Path.GetFileName(Path.TrimEndingDirectorySeparator(directory));
            if (ExcludedSystemDirectories.Contains(name))
            {
                return true;
            }

            var parent = Path.GetDirectoryName(directory);
            if (string.Equals(parent, directory, StringComparison.OrdinalIgnoreCase))
            {
                break;
            }

            directory = parent;
        }

        return false;
    }
}
