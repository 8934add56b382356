/*
 * Declares nested helper types for the window: GDI device-capability indices, pointer drag modes,
 * and a point struct.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

namespace DrataFen.Windows
{
    public partial class RegionRecordWindow : Window
    {
        /// <summary>
        /// Values match the GDI GetDeviceCaps indices of the same names.
        /// </summary>
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117,
            LOGPIXELSY = 90,
        }

        public enum DragMode
        {
            Move,
            ResizeTL,
            ResizeTR,
            ResizeBL,
            ResizeBR
        }

        /// <summary>
        /// Two sequential ints, X then Y, matching the Win32 POINT layout.
        /// </summary>
        internal struct Win32Point
        {
            public int X;
            public int Y;
        }
    }
}
