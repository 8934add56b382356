using DrataFen.Config;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DrataFen.Capture
{
    /// <summary>
    /// Screen grabs and image conversion.
    /// </summary>
    public static class CapUtil
    {
        /// <summary>
        /// A frozen copy, so the image may be disposed afterwards.
        /// </summary>
        public static ImageSource ToImageSource(System.Drawing.Image img)
        {
            using (var ms = new MemoryStream())
            {
                img.Save(ms, ImageFormat.Png);
                ms.Position = 0;
                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = ms;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
        }

        /// <summary>
        /// A new bitmap of the whole virtual screen; the caller disposes it.
        /// </summary>
        public static System.Drawing.Image TakeFullScreen()
        {
            return Grab(SystemInformation.VirtualScreen);
        }

        /// <summary>
        /// The pixels of bounds (desktop coordinates), as the screen shows them now.
        /// </summary>
        public static Bitmap Grab(Rectangle bounds)
        {
            Bitmap bmp = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
            }
            return bmp;
        }

        /// <summary>
        /// Grab with the mouse cursor drawn in when show_cursor is set.
        /// </summary>
        public static Bitmap Capture(Rectangle bounds)
        {
            Bitmap bmp = Grab(bounds);
            var info = new CURSORINFO { cbSize = Marshal.SizeOf(typeof(CURSORINFO)) };
            if (AppConfig.show_cursor && GetCursorInfo(ref info) && info.flags == CURSOR_SHOWING)
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    var cursor = new Cursor(info.hCursor);
                    cursor.Draw(g, new Rectangle(info.ptScreenPos.X - cursor.HotSpot.X - bounds.X,
                        info.ptScreenPos.Y - cursor.HotSpot.Y - bounds.Y, cursor.Size.Width, cursor.Size.Height));
                }
            }
            return bmp;
        }

        /// <summary>
        /// The visible, titled top-level windows, topmost first, with their bounds on the desktop.
        /// </summary>
        public static List<(IntPtr Handle, string Title, Rectangle Bounds)> GetWindows()
        {
            var windows = new List<(IntPtr Handle, string Title, Rectangle Bounds)>();
            EnumWindows((handle, param) =>
            {
                int length = GetWindowTextLength(handle);
                // Cloaked windows (suspended apps, other virtual desktops) report visible but show nothing.
                if (length > 0 && IsWindowVisible(handle) && !(DwmGetWindowAttribute(handle, DWMWA_CLOAKED, out int cloaked, sizeof(int)) == 0 && cloaked != 0))
                {
                    var title = new StringBuilder(length + 1);
                    GetWindowText(handle, title, title.Capacity);
                    windows.Add((handle, title.ToString(), GetWindowBounds(handle)));
                }
                return true;
            }, IntPtr.Zero);
            return windows;
        }

        /// <summary>
        /// The window's frame as drawn, without the invisible resize border.
        /// </summary>
        public static Rectangle GetWindowBounds(IntPtr handle)
        {
            DwmGetWindowAttribute(handle, DWMWA_EXTENDED_FRAME_BOUNDS, out RECT r, Marshal.SizeOf(typeof(RECT)));
            return Rectangle.FromLTRB(r.Left, r.Top, r.Right, r.Bottom);
        }

        /// <summary>
        /// Restores the window when it is minimised and makes it the foreground window.
        /// </summary>
        public static void BringToFront(IntPtr handle)
        {
            if (IsIconic(handle))
            {
                ShowWindow(handle, SW_RESTORE);
            }
            SetForegroundWindow(handle);
        }

        /// <summary>
        /// Joins what next shows after a scroll to whole, whose last view was page. Rows that page and
        /// next share at the top and bottom (title, tool and status bars) stay once; of the band
        /// between, the rows page already showed are dropped. Null when next shows nothing new.
        /// </summary>
        public static Bitmap AppendScrolled(Bitmap whole, Bitmap page, Bitmap next)
        {
            long[] a = RowHashes(page), b = RowHashes(next);
            int h = a.Length, top = 0, bottom = 0;
            while (top < h && a[top] == b[top])
            {
                top++;
            }
            if (top == h)
            {
                return null;
            }
            while (a[h - 1 - bottom] == b[h - 1 - bottom])
            {
                bottom++;
            }
            int band = h - top - bottom;
            // The largest overlap: the last k rows of page's band are the first k of next's.
            int k = band - 1;
            while (k > 0 && !RowsEqual(a, top + band - k, b, top, k))
            {
                k--;
            }
            int fresh = band - k;
            Bitmap joined = new Bitmap(whole.Width, whole.Height + fresh);
            using (Graphics g = Graphics.FromImage(joined))
            {
                int kept = whole.Height - bottom;
                g.DrawImage(whole, new Rectangle(0, 0, whole.Width, kept), new Rectangle(0, 0, whole.Width, kept), GraphicsUnit.Pixel);
                g.DrawImage(next, new Rectangle(0, kept, next.Width, fresh + bottom), new Rectangle(0, top + k, next.Width, fresh + bottom), GraphicsUnit.Pixel);
            }
            return joined;
        }

        private static bool RowsEqual(long[] a, int aStart, long[] b, int bStart, int count)
        {
            for (int i = 0; i < count; i++)
            {
                if (a[aStart + i] != b[bStart + i])
                {
                    return false;
                }
            }
            return true;
        }

        private static long[] RowHashes(Bitmap bmp)
        {
            var data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var pixels = new int[bmp.Width * bmp.Height];
            Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
            bmp.UnlockBits(data);
            var rows = new long[bmp.Height];
            for (int y = 0; y < bmp.Height; y++)
            {
                long hash = 17;
                for (int x = 0; x < bmp.Width; x++)
                {
                    hash = hash * 31 + pixels[y * bmp.Width + x];
                }
                rows[y] = hash;
            }
            return rows;
        }

        private const int CURSOR_SHOWING = 1;
        private const int DWMWA_EXTENDED_FRAME_BOUNDS = 9;
        private const int DWMWA_CLOAKED = 14;
        private const int SW_RESTORE = 9;

        [StructLayout(LayoutKind.Sequential)]
        private struct CURSORINFO
        {
            public int cbSize;
            public int flags;
            public IntPtr hCursor;
            public System.Drawing.Point ptScreenPos;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        private delegate bool EnumWindowsProc(IntPtr handle, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool GetCursorInfo(ref CURSORINFO info);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc callback, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr handle);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowTextLength(IntPtr handle);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr handle, StringBuilder text, int maxCount);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr handle);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr handle);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr handle, int command);

        [DllImport("dwmapi.dll")]
        private static extern int DwmGetWindowAttribute(IntPtr handle, int attribute, out RECT value, int size);

        [DllImport("dwmapi.dll")]
        private static extern int DwmGetWindowAttribute(IntPtr handle, int attribute, out int value, int size);
    }
}
