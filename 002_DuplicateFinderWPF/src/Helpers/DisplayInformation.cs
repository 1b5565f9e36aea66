/*
 * Works out the display's DPI scaling factor once and caches it in a static field shared by all
 * instances. It tries, in order, the ratio of physical to logical screen height from GDI, the
 * private DpiX value of SystemParameters divided by 96, and the main window's DpiScaleX, moving on
 * only while the result is exactly 1.0. A non-zero command-line value then overrides whatever was
 * found.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace DuplicateFinder.WPF.Helpers
{
    // get the DPI scaling factor of the display (as seen by the WPF runtime)

    public class DisplayInformation
    {
        private enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117,
            // http://pinvoke.net/default.aspx/gdi32/GetDeviceCaps.html
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern int GetDeviceCaps(IntPtr hdc, int nIndex);
        private static double dpiScalingFactor_;
        public double ScalingFactor
        {
            get
            {
                // Zero marks the value as not yet computed, so a result of exactly zero would be
                // recomputed on the next read.
                if (dpiScalingFactor_ == 0)
                {
                    dpiScalingFactor_ = 1.0;

                    var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
                    IntPtr desktop = g.GetHdc();
                    int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
                    int PhysicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);
                    g.ReleaseHdc(desktop);
                    g.Dispose();

                    // Example: physical 2160 and logical 1440 lines give 1.5.
                    dpiScalingFactor_ = (double)PhysicalScreenHeight / (double)LogicalScreenHeight;

                    if (dpiScalingFactor_ == 1.0)
                    {
                        // A DpiX of 144 gives 1.5.
                        dpiScalingFactor_ = (int)typeof(System.Windows.SystemParameters).GetProperty("DpiX", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(null, null) / 96.0;
                    }

                    if (dpiScalingFactor_ == 1.0 && System.Windows.Application.Current.MainWindow != null)
                    {
                        dpiScalingFactor_ = VisualTreeHelper.GetDpi(System.Windows.Application.Current.MainWindow).DpiScaleX;
                    }

                    if (Core.Helpers.GlobalsCore.CommandLineArgs.DPIScalingFactor != 0)
                    {
                        dpiScalingFactor_ = Core.Helpers.GlobalsCore.CommandLineArgs.DPIScalingFactor;
                    }
                }

                return dpiScalingFactor_;
            }
        }
    }
}
