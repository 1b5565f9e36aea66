/*
 * Holds the build number and tag as constants, which get inlined where referenced.
 */
namespace Prebuild.Compiler
{
    public static class CiInfo
    {
        public const string BuildNumber = "222";
        public const string BuildTag = "222 built: -";
    }
}
