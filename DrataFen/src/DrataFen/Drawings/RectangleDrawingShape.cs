/*
 * Draws a rounded-corner rectangle with optional fill, border and shadow. OnDraw and both Draw
 * overloads go through DrawRectangle. That method first decides whether and how to draw the
 * shadow, then draws the shape with the seven-argument overload. The overload builds the brush and
 * pen, sets smoothing and passes them to DrawRoundedRectangle. OnShapePathRequested supplies the
 * same rounded outline as a path, and CornerRadius, default 3, serves both.
 */
using DrataFen.Enums;
using DrataFen.Extensions;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DrataFen.Drawings
{
    public class RectangleDrawingShape : BaseDrawingShape
    {
        public override void OnDraw(Graphics g)
        {
            DrawRectangle(g);
        }

        public override void Draw(Graphics g, float scalingFactor)
        {
            DrawRectangle(g, scalingFactor);
        }

        public override void Draw(Graphics g, float scalingFactor, float alternativeScalingFactor = 1, bool fromEditorWindow = false)
        {
            DrawRectangle(g, scalingFactor);
        }

        protected void DrawRectangle(Graphics g, float scalingFactor = 1)
        {
            if (Shadow)
            {
                // With a visible border, the shadow is only an outline of the same width. Without
                // one, it is a filled shape, but only when the fill is fully opaque, so a
                // borderless shape with a translucent fill casts no shadow.
                if (IsBorderVisible)
                {
                    DrawRectangle(g, ShadowColor, BorderSize, Color.Transparent, Rectangle.LocationOffset(ShadowOffset), CornerRadius, scalingFactor);
                }
                else if (FillColor.A == 255)
                {
                    DrawRectangle(g, Color.Transparent, 0, ShadowColor, Rectangle.LocationOffset(ShadowOffset), CornerRadius, scalingFactor);
                }
            }

            DrawRectangle(g, BorderColor, BorderSize, FillColor, Rectangle, CornerRadius, scalingFactor);
        }

        protected void DrawRectangle(Graphics g, Color borderColor, int borderSize, Color fillColor, Rectangle rect, int cornerRadius, float scalingFactor = 1)
        {
            // The brush stays null for a fully transparent fill, and the pen stays null for a zero
            // size or transparent color, so DrawRoundedRectangle may get either as null. The
            // finally block disposes whichever was created, even if drawing throws.
            Brush fillBrush = null;
            Pen borderPen = null;

            try
            {
                if (fillColor.A > 0)
                {
                    fillBrush = new SolidBrush(fillColor);
                }
                if (borderSize > 0 && borderColor.A > 0)
                {
                    borderPen = new Pen(borderColor, borderSize);
                }
                // Anti-aliasing is turned on only for rounded corners; square corners are drawn
                // without smoothing.
                if (cornerRadius > 0)
                {
                    g.SmoothingMode = SmoothingMode.HighQuality;

                    if (borderSize % 2 == 0)
                    {
                        g.PixelOffsetMode = PixelOffsetMode.Half;
                    }
                }

                g.DrawRoundedRectangle(fillBrush, borderPen, rect, cornerRadius, scalingFactor);

                g.SmoothingMode = SmoothingMode.None;
                g.PixelOffsetMode = PixelOffsetMode.Default;
            }
            finally
            {
                if (fillBrush != null) fillBrush.Dispose();
                if (borderPen != null) borderPen.Dispose();
            }
        }
        
        /// <summary>
        /// Shifts and grows the rectangle by amounts scaled and truncated. At a factor of 2, (10,
        /// 10, 100, 50) becomes (16, 2, 106, 64). showBorder and showBackground can suppress the
        /// pen and brush even when their colors are visible.
        /// </summary>
        protected void DrawRectangle(Graphics g, Color borderColor, int borderSize, Color fillColor, Rectangle rect, int cornerRadius, float scalingFactor, bool showBorder, bool showBackground)
        {
            Brush fillBrush = null;
            Pen borderPen = null;

            rect.X = rect.X + (int)(3 * scalingFactor);
            rect.Y = rect.Y - (int)(4 * scalingFactor);
            rect.Width = rect.Width + (int)(3 * scalingFactor);
            rect.Height = rect.Height + (int)(7 * scalingFactor);

            try
            {
                if (fillColor.A > 0 & showBackground)
                {
                    fillBrush = new SolidBrush(fillColor);
                }
                if (borderSize > 0 && borderColor.A > 0 & showBorder)
                {
                    borderPen = new Pen(borderColor, borderSize);
                }
                if (cornerRadius > 0)
                {
                    g.SmoothingMode = SmoothingMode.HighQuality;

                    if (borderSize % 2 == 0)
                    {
                        g.PixelOffsetMode = PixelOffsetMode.Half;
                    }
                }

                g.DrawRoundedRectangle(fillBrush, borderPen, rect, cornerRadius, scalingFactor);

                g.SmoothingMode = SmoothingMode.None;
                g.PixelOffsetMode = PixelOffsetMode.Default;
            }
            finally
            {
                if (fillBrush != null) fillBrush.Dispose();
                if (borderPen != null) borderPen.Dispose();
            }
        }

        /// <summary>
        /// Uses the rect passed in, not the shape's own Rectangle, with CornerRadius.
        /// </summary>
        public override void OnShapePathRequested(GraphicsPath gp, Rectangle rect)
        {
            gp.AddRoundedRectangle(rect, CornerRadius);
        }

        public override ShapeType ShapeType { get; } = ShapeType.DrawingRectangle;
        public int CornerRadius { get; set; } = 3;
    }
}
