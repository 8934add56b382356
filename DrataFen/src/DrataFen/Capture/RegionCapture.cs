using DrataFen.Config;
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace DrataFen.Capture
{
    /// <summary>
    /// Lets the user drag a region over a frozen screenshot.
    /// </summary>
    public class RegionCapture
    {
        /// <summary>
        /// Which edges a resize drag may move.
        /// </summary>
        public enum LimitDrag
        {
            None,
            LeftRight,
            TopBottom
        }

        /// <summary>
        /// Shows screenshot (the whole virtual screen) over every screen and returns the part the
        /// user drags out; with cap_window_highlight the window under the pointer is framed and a
        /// click takes it. Null when Escape or the right button cancels.
        /// </summary>
        public static Bitmap SelectRegion(Bitmap screenshot)
        {
            Rectangle bounds = new Rectangle(Point.Empty, screenshot.Size);
            Point origin = System.Windows.Forms.SystemInformation.VirtualScreen.Location;
            var windows = AppConfig.cap_window_highlight ? CapUtil.GetWindows().Select(w => new Rectangle(w.Bounds.X - origin.X, w.Bounds.Y - origin.Y, w.Bounds.Width, w.Bounds.Height)).ToList() : new System.Collections.Generic.List<Rectangle>();
            var frame = new System.Windows.Shapes.Rectangle { Stroke = Brushes.Red, StrokeThickness = 2, Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(40, 255, 255, 255)), IsHitTestVisible = false };
            var canvas = new Canvas { Background = new ImageBrush(CapUtil.ToImageSource(screenshot)) };
            canvas.Children.Add(frame);
            var window = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                Topmost = true,
                Left = SystemParameters.VirtualScreenLeft,
                Top = SystemParameters.VirtualScreenTop,
                Width = SystemParameters.VirtualScreenWidth,
                Height = SystemParameters.VirtualScreenHeight,
                Content = canvas,
                Cursor = Cursors.Cross
            };
            Point? start = null;
            Rectangle region = Rectangle.Empty, hovered = Rectangle.Empty;
            // The overlay is laid out in device-independent units; the screenshot is in pixels.
            Func<MouseEventArgs, Point> pixel = e =>
            {
                double scale = screenshot.Width / canvas.ActualWidth;
                System.Windows.Point p = e.GetPosition(canvas);
                return new Point((int)(p.X * scale), (int)(p.Y * scale));
            };
            Action<Rectangle> show = r =>
            {
                double scale = screenshot.Width / canvas.ActualWidth;
                Canvas.SetLeft(frame, r.X / scale);
                Canvas.SetTop(frame, r.Y / scale);
                frame.Width = r.Width / scale;
                frame.Height = r.Height / scale;
            };
            window.MouseLeftButtonDown += (s, e) => { start = pixel(e); canvas.CaptureMouse(); };
            window.MouseMove += (s, e) =>
            {
                Point p = pixel(e);
                if (start == null)
                {
                    hovered = Rectangle.Intersect(windows.FirstOrDefault(w => w.Contains(p)), bounds);
                    show(hovered);
                }
                else
                {
                    region = GetRegion(start.Value, p, bounds);
                    show(region);
                }
            };
            window.MouseLeftButtonUp += (s, e) =>
            {
                canvas.ReleaseMouseCapture();
                if (region.Width == 0 || region.Height == 0)
                {
                    region = hovered;
                }
                if (region.Width > 0 && region.Height > 0)
                {
                    window.DialogResult = true;
                }
                start = null;
            };
            window.MouseRightButtonUp += (s, e) => window.Close();
            window.KeyDown += (s, e) => { if (e.Key == Key.Escape) window.Close(); };
            if (window.ShowDialog() != true)
            {
                return null;
            }
            return screenshot.Clone(region, screenshot.PixelFormat);
        }

        /// <summary>
        /// The rectangle a drag from start to end spans, in whichever direction it went, clamped to
        /// bounds (empty when it lies wholly outside).
        /// </summary>
        public static Rectangle GetRegion(Point start, Point end, Rectangle bounds)
        {
            return Rectangle.Intersect(Rectangle.FromLTRB(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y),
                Math.Max(start.X, end.X), Math.Max(start.Y, end.Y)), bounds);
        }
    }
}
