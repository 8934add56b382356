using DrataFen.Enums;
using System;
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
            throw new NotImplementedException();
        }
    }
}
