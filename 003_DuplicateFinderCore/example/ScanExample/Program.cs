// The library's caller: composes the scanner (with the stand-ins for Windows Search and the NTFS
// reader), the hasher, the detection service, the persistent hash cache and the pipeline, scans the
// folders named on the command line and prints the duplicate groups.
// Usage: ScanExample <folder> [<folder>...] [--cache <file.json>]
using DuplicateFinder.Core.Duplicates;
using DuplicateFinder.Core.Hashing;
using DuplicateFinder.Core.Models;
using DuplicateFinder.Core.Pipeline;
using DuplicateFinder.Core.Scanning;
using DuplicateFinder.Stubs;
using Microsoft.Extensions.Logging;

var roots = new List<string>();
var cachePath = Path.Combine(Path.GetTempPath(), "DuplicateFinder.ScanExample.cache.json");
for (var i = 0; i < args.Length; i++)
{
    if (args[i] == "--cache" && i + 1 < args.Length) cachePath = args[++i];
    else roots.Add(args[i]);
}

if (roots.Count == 0)
{
    Console.Error.WriteLine("Usage: ScanExample <folder> [<folder>...] [--cache <file.json>]");
    return 2;
}

// Log lines go to stderr, so stdout holds only the progress and the results.
using var loggerFactory = LoggerFactory.Create(builder => builder
    .AddSimpleConsole(options => options.SingleLine = true)
    .AddConsole(options => options.LogToStandardErrorThreshold = LogLevel.Trace));

using var cache = new PersistentHashCache(cachePath, loggerFactory.CreateLogger<PersistentHashCache>());
var scanner = new FileScannerService(
    new UnavailableIndexedSearchService(),
    new UnavailableNtfsEnumerator(),
    loggerFactory.CreateLogger<FileScannerService>());
var pipeline = new DuplicateScanPipeline(
    scanner,
    new HashingService(loggerFactory.CreateLogger<HashingService>()),
    new DuplicateDetectionService(),
    loggerFactory.CreateLogger<DuplicateScanPipeline>(),
    cache);

var result = await pipeline.RunAsync(new ScanRequest { Roots = roots }, new ConsoleProgress(), CancellationToken.None);

foreach (var group in result.Groups)
{
    Console.WriteLine($"Group {group.GroupId} ({group.Length:N0} bytes, {group.Files.Count} files):");
    foreach (var file in group.Files)
    {
        Console.WriteLine($"  {file.FullPath}");
    }
}

Console.WriteLine($"Groups: {result.Groups.Count}, files seen: {result.FilesSeen}, candidates: {result.Candidates}, hash failures: {result.HashFailures}");
Console.WriteLine($"Hash cache: {Path.GetFullPath(cachePath)}");
return 0;

/// <summary>Prints each progress report at once, on the reporting thread.</summary>
sealed class ConsoleProgress : IProgress<ScanProgress>
{
    public void Report(ScanProgress value)
    {
        lock (this)
        {
            Console.WriteLine($"[{value.Fraction,4:P0}] {value.Phase}");
        }
    }
}
