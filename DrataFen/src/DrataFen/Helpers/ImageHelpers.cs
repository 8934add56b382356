using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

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

        /// <summary>
        /// A copy of the part of img under rect, given in img's pixels.
        /// </summary>
        public static Bitmap Crop(Image img, Rectangle rect)
        {
            Bitmap bmp = new Bitmap(rect.Width, rect.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.DrawImage(img, new Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
            }
            return bmp;
        }

        /// <summary>
        /// Tints like a marker: each channel is multiplied by color's, so white turns color and
        /// black stays black. strength (0-100) further blends the result towards color itself.
        /// </summary>
        public static void HighlightImage(Bitmap bmp, Color color, int strength)
        {
            EditPixels(bmp, (pixels, width, height) =>
            {
                for (int i = 0; i < pixels.Length; i++)
                {
                    Color c = Color.FromArgb(pixels[i]);
                    pixels[i] = Color.FromArgb(c.A, Tint(c.R, color.R, strength), Tint(c.G, color.G, strength), Tint(c.B, color.B, strength)).ToArgb();
                }
            });
        }

        private static int Tint(int channel, int tint, int strength)
        {
            int multiplied = channel * tint / 255;
            return multiplied + (tint - multiplied) * strength / 100;
        }

        /// <summary>
        /// Replaces every size x size block, counted from the top-left corner, by its average colour.
        /// </summary>
        public static void Pixelate(Bitmap bmp, int size)
        {
            EditPixels(bmp, (pixels, width, height) =>
            {
                for (int top = 0; top < height; top += size)
                {
                    for (int left = 0; left < width; left += size)
                    {
                        int right = Math.Min(left + size, width), bottom = Math.Min(top + size, height);
                        int[] sum = new int[4];
                        for (int y = top; y < bottom; y++)
                        {
                            for (int x = left; x < right; x++)
                            {
                                Add(sum, pixels[y * width + x]);
                            }
                        }
                        int average = Average(sum, (right - left) * (bottom - top));
                        for (int y = top; y < bottom; y++)
                        {
                            for (int x = left; x < right; x++)
                            {
                                pixels[y * width + x] = average;
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Box blur over (2 * radius + 1) pixels, first along the rows, then along the columns;
        /// the edge pixels repeat beyond the border.
        /// </summary>
        public static void Blur(Bitmap bmp, int radius)
        {
            EditPixels(bmp, (pixels, width, height) =>
            {
                BlurLines(pixels, width, height, 1, width, radius);
                BlurLines(pixels, height, width, width, 1, radius);
            });
        }

        private static void BlurLines(int[] pixels, int length, int lines, int step, int lineStep, int radius)
        {
            int[] line = new int[length];
            for (int l = 0; l < lines; l++)
            {
                for (int i = 0; i < length; i++)
                {
                    line[i] = pixels[l * lineStep + i * step];
                }
                for (int i = 0; i < length; i++)
                {
                    int[] sum = new int[4];
                    for (int k = i - radius; k <= i + radius; k++)
                    {
                        Add(sum, line[Math.Min(length - 1, Math.Max(0, k))]);
                    }
                    pixels[l * lineStep + i * step] = Average(sum, 2 * radius + 1);
                }
            }
        }

        private static void Add(int[] sum, int argb)
        {
            for (int channel = 0; channel < 4; channel++)
            {
                sum[channel] += (argb >> (8 * channel)) & 255;
            }
        }

        private static int Average(int[] sum, int count)
        {
            int argb = 0;
            for (int channel = 0; channel < 4; channel++)
            {
                argb |= sum[channel] / count << (8 * channel);
            }
            return argb;
        }

        /// <summary>
        /// Hands edit the pixels of bmp as 32-bit ARGB values, row after row, and writes them back.
        /// </summary>
        private static void EditPixels(Bitmap bmp, Action<int[], int, int> edit)
        {
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            try
            {
                int[] pixels = new int[bmp.Width * bmp.Height];
                Marshal.Copy(data.Scan0, pixels, 0, pixels.Length);
                edit(pixels, bmp.Width, bmp.Height);
                Marshal.Copy(pixels, 0, data.Scan0, pixels.Length);
            }
            finally
            {
                bmp.UnlockBits(data);
            }
        }
    }
}
