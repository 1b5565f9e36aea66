/*
 * Plain data holder with public fields: boot time in milliseconds, disk and RAM space in bytes,
 * four category counts and MobileDevSpace.
 */
namespace DuplicateFinder.Core.IoC
{
    public class ResultDetails
    {
        /// <summary>
        /// MilliSeconds
        /// </summary>
        public uint BootTimeInMS;
        public ulong DiskSpaceInByte;
        public ulong RamSpaceInByte;

        public uint PrivacyCount;
        public uint StabilityCount;
        public uint UpdatesCount;
        public uint OthersCount;


        public ulong MobileDevSpace;
    }
}
