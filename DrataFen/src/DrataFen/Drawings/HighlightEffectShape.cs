/*
 * Wraps an image effect that passes the bitmap, HighlightColor (yellow by default) and Strength to
 * the shared highlight helper, and always reports "Highlight" as its caption.
 */
using System.Drawing;
using DrataFen.Enums;
using DrataFen.Helpers;

namespace DrataFen.Drawings
{
    public class HighlightEffectShape : BaseEffectShape
    {
        /// <inheritdoc/>
        public override ShapeType ShapeType { get; } = ShapeType.EffectHighlight;


        /// <summary>
        /// Passed to the helper unchanged; it starts at 0 and no range check is done here.
        /// </summary>
        public int Strength { get; set; }

        public override string OverlayText { get => "Highlight"; }

        public Color HighlightColor { get; set; } = Color.Yellow;

        public override void ApplyEffect(Bitmap bmp)
        {
            ImageHelpers.HighlightImage(bmp, HighlightColor, Strength);
        }
    }
}
