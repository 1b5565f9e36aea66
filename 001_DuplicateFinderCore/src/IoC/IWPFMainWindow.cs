using System;

namespace DuplicateFinder.Core.IoC
{
    /// <summary>
    /// The values of WPF's WindowState.
    /// </summary>
    public enum WPFWindowState { Normal = 0, Minimized = 1, Maximized = 2 }

    public interface IWPFMainWindow
    {
        double DPIFactor { get; }
        /// <summary>
        /// Left and Top of the window.
        /// </summary>
        System.Drawing.Size Position { get; }
        System.Drawing.Size Size { get; }

        void HideTaskbarIcon();
        void ShowTaskbarIcon();
        void SetWindowState(WPFWindowState WindowState);
        void Activate();
        void RunCloseAnimation(EventHandler AnimationCompleted);
    }
}
