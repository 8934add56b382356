using System.Drawing;
using System.Windows.Forms;

namespace DrataFen.Helpers
{
    /// <summary>
    /// Screen bounds in device pixels. The 0-based ones are relative to the virtual screen's top-left,
    /// which lies left of or above the primary screen's origin when a monitor does.
    /// </summary>
    public static class RectangleHelpers
    {
        /// <summary>
        /// All screens in desktop coordinates; X and Y can be negative.
        /// </summary>
        public static Rectangle GetScreenBounds()
        {
            return SystemInformation.VirtualScreen;
        }

        public static Rectangle GetScreenBounds0Based()
        {
            return new Rectangle(Point.Empty, SystemInformation.VirtualScreen.Size);
        }

        public static Rectangle GetPrimaryScreenBounds0Based()
        {
            return ZeroBased(Screen.PrimaryScreen.Bounds);
        }

        /// <summary>
        /// The screen under the cursor.
        /// </summary>
        public static Rectangle GetActiveScreenBounds0Based()
        {
            return ZeroBased(Screen.FromPoint(Control.MousePosition).Bounds);
        }

        private static Rectangle ZeroBased(Rectangle bounds)
        {
            bounds.Offset(-SystemInformation.VirtualScreen.X, -SystemInformation.VirtualScreen.Y);
            return bounds;
        }
    }
}
