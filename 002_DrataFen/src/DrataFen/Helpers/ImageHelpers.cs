using System;
using System.Drawing;

namespace DrataFen.Helpers
{
    /// <summary>
    /// Bitmap creation and image effects.
    /// </summary>
    public static class ImageHelpers
    {
        public static Bitmap CreateBitmap(int width, int height, Color color)
        {
            Bitmap bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(color);
            }
            return bmp;
        }

        public static void HighlightImage(Bitmap bmp, Color color, int strength)
        {
            throw new NotImplementedException();
        }
    }
}
