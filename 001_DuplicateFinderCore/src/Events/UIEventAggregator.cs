using System;

namespace DuplicateFinder.Core.Events
{
    /// <summary>
    /// A folder dragged over the window: the WPF window raises these, the start view listens.
    /// </summary>
    public static class UIEventAggregator
    {
        public static event EventHandler<string> DragEnterWithValidPath;
        public static event EventHandler<string> DragLeaveWithValidPath;
        public static event EventHandler<string> DropWithValidPath;

        public static void Invoke_DragEnterWithValidPath(object sender, string path)
        {
            DragEnterWithValidPath?.Invoke(sender, path);
        }

        public static void Invoke_DragLeaveWithValidPath(object sender, string path)
        {
            DragLeaveWithValidPath?.Invoke(sender, path);
        }

        public static void Invoke_DropWithValidPath(object sender, string path)
        {
            DropWithValidPath?.Invoke(sender, path);
        }
    }
}
