/*
 * Gives the core layer access to the application's main WPF window: its scaling factor, position
 * and size, taskbar visibility, window state, activation and a fade-out animation. Every member
 * works directly on Application.Current.MainWindow, so each must run on the UI thread, except
 * RunCloseAnimation, which dispatches to that thread itself.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using DuplicateFinder.Core.IoC;
using DuplicateFinder.WPF.Helpers;

namespace DuplicateFinder.WPF.IoC
{
    public class WPFMainWindow : IWPFMainWindow
    {

        public double DPIFactor
        {
            get
            {
                return new DisplayInformation().ScalingFactor;
            }
        }

        /// <summary>
        /// Left and Top are truncated to int and returned in a Size, so Width holds the left edge
        /// and Height holds the top edge.
        /// </summary>
        public System.Drawing.Size Position => new System.Drawing.Size((int)System.Windows.Application.Current.MainWindow.Left, (int)System.Windows.Application.Current.MainWindow.Top);

        public System.Drawing.Size Size => new System.Drawing.Size((int)System.Windows.Application.Current.MainWindow.Width, (int)System.Windows.Application.Current.MainWindow.Height);

        public void HideTaskbarIcon()
        {
            System.Windows.Application.Current.MainWindow.ShowInTaskbar = false;
        }

        public void ShowTaskbarIcon()
        {
            System.Windows.Application.Current.MainWindow.ShowInTaskbar = true;
        }

        public void SetWindowState(WPFWindowState WindowState)
        {
            // The cast relies on WPFWindowState having the same numeric values as
            // System.Windows.WindowState.
            System.Windows.Application.Current.MainWindow.WindowState = (WindowState)WindowState;
        }

        public void Activate()
        {
            System.Windows.Application.Current.MainWindow.Activate();
        }

        public void RunCloseAnimation(EventHandler AnimationCompleted)
        {
            // Invoke blocks the caller until the animation has started on the UI thread. Opacity
            // falls from its current value to 0 over 500 ms, and then AnimationCompleted fires;
            // this method does not close the window.
            Application.Current.Dispatcher.Invoke(() => {
                DoubleAnimation anim1 = new DoubleAnimation(0, TimeSpan.FromMilliseconds(500));
                anim1.Completed += AnimationCompleted;
                System.Windows.Application.Current.MainWindow.BeginAnimation(UIElement.OpacityProperty, anim1);
            });
        }

    }
}
