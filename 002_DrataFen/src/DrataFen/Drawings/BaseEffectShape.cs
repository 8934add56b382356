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
    }
}
