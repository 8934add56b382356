/*
 * Draws a numbered marker by scaling the shape's rectangle, filling it as an ellipse and writing
 * Number centred over it; OnDraw and the longer Draw overload both end in the scaling Draw.
 */
using DrataFen.Enums;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace DrataFen.Drawings
{
    /// <summary>
    /// A numbered step marker: a disc in FillColor with Number in BorderColor.
    /// </summary>
    public class StepDrawingShape : BaseDrawingShape
    {
        public override ShapeType ShapeType { get; } = ShapeType.DrawingStep;

        public int Number { get; set; }

        public override void OnDraw(Graphics g)
        {
            Draw(g, 1);
        }

        public override void Draw(Graphics g, float scalingFactor)
        {
            // Each coordinate is multiplied by scalingFactor: a rectangle at (10, 20) sized 30×30
            // with factor 2 becomes (20, 40) sized 60×60, and the ellipse is a circle only when
            // the rectangle is square.
            RectangleF rect = new RectangleF(Rectangle.X * scalingFactor, Rectangle.Y * scalingFactor, Rectangle.Width * scalingFactor, Rectangle.Height * scalingFactor);

            g.SmoothingMode = SmoothingMode.HighQuality;
            using (Brush fillBrush = new SolidBrush(FillColor))
            {
                g.FillEllipse(fillBrush, rect);
            }

            // The number is half the disc high, centred on it.
            using (Font font = new Font(FontFamily.GenericSansSerif, rect.Height / 2, FontStyle.Bold, GraphicsUnit.Pixel))
            using (Brush textBrush = new SolidBrush(BorderColor))
            using (StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                g.DrawString(Number.ToString(), font, textBrush, rect, sf);
                // Reset here, as SmoothingMode is below, so later drawing on the same Graphics
                // does not keep these settings.
                g.TextRenderingHint = TextRenderingHint.SystemDefault;
            }
            g.SmoothingMode = SmoothingMode.None;
        }

        public override void Draw(Graphics g, float scalingFactor, float alternativeScalingFactor = 1, bool fromEditorWindow = false)
        {
            // alternativeScalingFactor and fromEditorWindow are not used by this shape.
            Draw(g, scalingFactor);
        }
    }
}
