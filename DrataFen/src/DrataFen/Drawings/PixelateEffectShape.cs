/*
 * Pixelates what the shape covers: the base ApplyEffect crops that area from the image, this
 * override pixelates the crop in place, and the base draws it back.
 */
using DrataFen.Enums;
using DrataFen.Helpers;
using System.Drawing;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Pixelates the area under it.
    /// </summary>
    public class PixelateEffectShape : BaseEffectShape
    {
        public override ShapeType ShapeType { get; } = ShapeType.EffectPixelate;

        public override string OverlayText { get => "Pixelate"; }

        public override void ApplyEffect(Bitmap bmp)
        {
            ImageHelpers.Pixelate(bmp, 10);
        }
    }
}
