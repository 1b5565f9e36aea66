/*
 * Fixed sizes, capacities and counts shared by scanning and hashing.
 */
namespace DuplicateFinder.Core.Models;

public static class ScanLimits
{
    public const int PartialHashLength = 64 * 1024;
    public const long MemoryMapThreshold = 1L * 1024 * 1024;
    public const long WorkerProcessThreshold = 256L * 1024 * 1024;
    public const int MapViewSize = 64 * 1024 * 1024;
    public const int ChannelCapacity = 4_096;
    /// <summary>
    /// A quarter of the processor count, clamped to between 1 and 2: 2 cores give 0, raised to 1,
    /// and 16 cores give 4, cut to 2.
    /// </summary>
    public static int WorkerCount => Math.Min(2, Math.Max(1, Environment.ProcessorCount / 4));
}
