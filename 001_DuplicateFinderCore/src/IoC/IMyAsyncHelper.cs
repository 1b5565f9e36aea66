namespace DuplicateFinder.Core.IoC
{
    /// <summary>
    /// Background work that can be asked to stop.
    /// </summary>
    public interface IMyAsyncHelper
    {
        bool IsRunning { get; }
        bool IsCanceled { get; }
        void Cancel();
    }
}
