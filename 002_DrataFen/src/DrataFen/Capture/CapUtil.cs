using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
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
            Rectangle bounds = SystemInformation.VirtualScreen;
            Bitmap bmp = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
            }
            return bmp;
        }
    }
}
