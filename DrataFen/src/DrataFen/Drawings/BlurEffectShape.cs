/*
 * Blurs what the shape covers: the base ApplyEffect crops that area from the image, this override
 * blurs the crop in place, and the base draws it back.
 */
using DrataFen.Enums;
using DrataFen.Helpers;
using System.Drawing;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Blurs the area under it.
    /// </summary>
    public class BlurEffectShape : BaseEffectShape
    {
        public override ShapeType ShapeType { get; } = ShapeType.EffectBlur;

        public override string OverlayText { get => "Blur"; }

        public override void ApplyEffect(Bitmap bmp)
        {
            ImageHelpers.Blur(bmp, 8);
        }
    }
}
