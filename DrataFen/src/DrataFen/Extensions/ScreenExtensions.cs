using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DrataFen.Extensions
{
    /// <summary>
    /// Kind of DPI that GetDpiForMonitor reports.
    /// </summary>
    public enum DpiType
    {
        Effective = 0,
        Angular = 1,
        Raw = 2
    }

    public static class ScreenExtensions
    {
        /// <summary>
        /// DPI of the monitor that holds the screen's top-left pixel.
        /// </summary>
        public static void GetDpi(this Screen screen, DpiType dpiType, out uint dpiX, out uint dpiY)
        {
            var point = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            IntPtr monitor = MonitorFromPoint(point, MONITOR_DEFAULTTONEAREST);
            GetDpiForMonitor(monitor, dpiType, out dpiX, out dpiY);
        }

        /// <summary>
        /// Scale of the screen's monitor (effective DPI / 96), or scalingFactor when the DPI
        /// cannot be read.
        /// </summary>
        public static double GetDpiForMonitor(this Screen screen, double scalingFactor)
        {
            var point = new System.Drawing.Point(screen.Bounds.Left + 1, screen.Bounds.Top + 1);
            IntPtr monitor = MonitorFromPoint(point, MONITOR_DEFAULTTONEAREST);
            return GetDpiForMonitor(monitor, DpiType.Effective, out uint dpiX, out _) == 0 ? dpiX / 96d : scalingFactor;
        }

        private const uint MONITOR_DEFAULTTONEAREST = 2;

        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint(System.Drawing.Point pt, uint dwFlags);

        [DllImport("Shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, DpiType dpiType, out uint dpiX, out uint dpiY);
    }
}
