/*
 * Draws a filled, bordered rectangle with rounded corners and no shadow pass. OnDraw and both Draw
 * overloads route through DrawRectangle. DrawRectangle passes the shape's own colors, border size,
 * Rectangle and CornerRadius to the seven-argument overload. That overload builds the brush and
 * pen, turns on smoothing for rounded corners, draws through DrawRoundedRectangle and disposes
 * what it made.
 */
using DrataFen.Enums;
using DrataFen.Extensions;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DrataFen.Drawings
{
    public class SolidRectangleDrawingShape : BaseDrawingShape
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

        /// <summary>
        /// Shadow settings are not read here, so this shape never draws a shadow.
        /// </summary>
        protected void DrawRectangle(Graphics g, float scalingFactor = 1)
        {
            DrawRectangle(g, BorderColor, BorderSize, FillColor, Rectangle, CornerRadius, scalingFactor);
        }

        protected void DrawRectangle(Graphics g, Color borderColor, int borderSize, Color fillColor, Rectangle rect, int cornerRadius, float scalingFactor = 1)
        {
            // The brush is created only for a visible fill, and the pen only for a positive size
            // with a visible color. Either may reach DrawRoundedRectangle as null, and finally
            // disposes whatever was created, even on an exception.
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
                // Smoothing is switched on only when corners are rounded, and it is reset to None
                // and Default afterwards rather than to its earlier state.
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
        /// Offsets scale and truncate. At a factor of 1.5 the shifts are 4, -6, 4 and 10, so (0,
        /// 20, 50, 30) becomes (4, 14, 54, 40).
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
        /// Builds the outline from the rect passed in, not the shape's own Rectangle.
        /// </summary>
        public override void OnShapePathRequested(GraphicsPath gp, Rectangle rect)
        {
            gp.AddRoundedRectangle(rect, CornerRadius);
        }

        public override ShapeType ShapeType { get; } = ShapeType.DrawingSolidRectangle;
        /// <summary>
        /// The same radius is used for drawing and for the path; a value of zero or less skips
        /// smoothing.
        /// </summary>
        public int CornerRadius { get; set; } = 3;
    }
}
