using DrataFen.Helpers;
using System.Drawing;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Base of shapes that change the pixels under them instead of drawing on top.
    /// </summary>
    public abstract class BaseEffectShape : BaseShape
    {
        /// <summary>
        /// Caption shown on the shape while it is edited.
        /// </summary>
        public abstract string OverlayText { get; }

        /// <summary>
        /// Changes bmp, the part of the image that the shape covers, in place.
        /// </summary>
        public abstract void ApplyEffect(Bitmap bmp);

        /// <summary>
        /// Applies the effect to the part of img under rect, given in img's pixels; the part of
        /// rect outside img is left out.
        /// </summary>
        public void ApplyEffect(Image img, Rectangle rect)
        {
            rect.Intersect(new Rectangle(Point.Empty, img.Size));
            if (rect.Width <= 0 || rect.Height <= 0)
            {
                return;
            }
            using (Bitmap part = ImageHelpers.Crop(img, rect))
            using (Graphics g = Graphics.FromImage(img))
            {
                ApplyEffect(part);
                g.DrawImage(part, rect);
            }
        }
    }
}
