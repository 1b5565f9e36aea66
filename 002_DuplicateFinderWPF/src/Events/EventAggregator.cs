/*
 * Static relay: Invoke_WindowSizeChanged passes the sender and size arguments to every
 * WindowSizeChanged subscriber, doing nothing when none exist.
 */
using System;
using System.Windows;

namespace DuplicateFinder.WPF.Events
{
    public class EventAggregator
    {
        static public event EventHandler<SizeChangedEventArgs> WindowSizeChanged;

        static public void Invoke_WindowSizeChanged(object sender, SizeChangedEventArgs args)
        {
            WindowSizeChanged?.Invoke(sender, args);
        }
    }
}
