namespace DuplicateFinder.Core.Helpers
{
    /// <summary>
    /// Exit codes of an elevated copy; the launching copy comes back on ExternalCleaned.
    /// </summary>
    public enum IdleViewType
    {
        ExternalCleaned = 1
    }
}
