/*
 * Draws text as a glyph outline path instead of with DrawString. The text becomes one GraphicsPath
 * at the configured font, size and alignment. From that path the code paints an optional shadow,
 * then the border stroke, then the solid fill, in that order. Because the stroke is centred on the
 * path, the fill covers its inner half, so only the outer half of the border shows. Shadow, border
 * visibility and offsets come from properties inherited from the base shape.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using DrataFen.Enums;

namespace DrataFen.Drawings
{
    public class TextOutlineDrawingShape : TextDrawingShape
    {
        /// <inheritdoc/>
        public override ShapeType ShapeType { get; } = ShapeType.DrawingTextOutline;

        /// <inheritdoc/>
        public override bool SupportGradient { get; } = true;

        public override void OnDraw(Graphics g)
        {
            // Uses the shape's BorderColor and BorderSize, not TextOptions.BorderColor, and
            // applies no scaling factor.
            DrawTextWithOutline(g, Text, TextOptions, TextOptions.Color, BorderColor, BorderSize, Rectangle);
        }

        protected void DrawTextWithOutline(Graphics g, string text, TextDrawingOptions options, Color textColor, Color borderColor, int borderSize, Rectangle rect)
        {
            if (!string.IsNullOrEmpty(text) && rect.Width > 10 && rect.Height > 10)
            {
                using (var gp = new GraphicsPath())
                {
                    // Winding mode fills areas where glyph contours overlap, instead of leaving
                    // them as holes.
                    gp.FillMode = FillMode.Winding;

                    using (Font font = new Font(options.Font, options.Size, options.Style))
                    {
                        using (StringFormat sf = new StringFormat()
                        {
                            Alignment = options.AlignmentHorizontal,
                            LineAlignment = options.AlignmentVertical
                        })
                        {
                            // AddString expects an em size in device units, so points are
                            // converted with the vertical DPI. Example: 12 pt at 96 DPI gives 16.
                            float emSize = g.DpiY * font.SizeInPoints / 72;
                            gp.AddString(text, font.FontFamily, (int)font.Style, emSize, rect, sf);
                        }
                    }

                    RectangleF rectF = gp.GetBounds();

                    // An empty bound means the text produced no visible glyphs. The method then
                    // returns before any drawing or smoothing change.
                    if (rectF.IsEmpty)
                    {
                        return;
                    }

                    g.SmoothingMode = SmoothingMode.HighQuality;

                    // The path is translated by ShadowOffset and painted in ShadowColor. The
                    // shadow is a stroke when the border is visible and a fill otherwise.
                    if (Shadow)
                    {
                        using (var sm = new Matrix())
                        {
                            sm.Translate(ShadowOffset.X, ShadowOffset.Y);
                            gp.Transform(sm);

                            if (IsBorderVisible)
                            {
                                using (var shadowPen = new Pen(ShadowColor, borderSize) { LineJoin = LineJoin.Round })
                                {
                                    g.DrawPath(shadowPen, gp);
                                }
                            }
                            else
                            {
                                using (var shadowBrush = new SolidBrush(ShadowColor))
                                {
                                    g.FillPath(shadowBrush, gp);
                                }
                            }

                            // Reset clears the first translation, so the inverse one puts the path
                            // back exactly where it was for the real text.
                            sm.Reset();
                            sm.Translate(-ShadowOffset.X, -ShadowOffset.Y);
                            gp.Transform(sm);
                        }
                    }

                    if (IsBorderVisible)
                    {
                        using (var p = new Pen(borderColor, borderSize) { LineJoin = LineJoin.Round })
                        {
                            g.DrawPath(p, gp);
                        }
                    }

                    // Disposed in finally so the brush is released even if FillPath throws.
                    Brush brush = null;
                    try
                    {
                        brush = new SolidBrush(textColor);
                        g.FillPath(brush, gp);
                    }
                    finally
                    {
                        brush?.Dispose();
                    }

                    // Only SmoothingMode was changed in this method, so it is the only setting
                    // restored.
                    g.SmoothingMode = SmoothingMode.None;
                }
            }
        }
    }
}
