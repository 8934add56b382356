/*
 * Draws a text callout whose box and text are moved by fixed offsets that depend on the side the
 * arrow points from. DrawWithArrow draws nothing unless ArrowLine is set. When it is set, it calls
 * DrawRectangle2 for the box, DrawText2 for the text and DrawArrow for the line, which uses a pen
 * with a custom arrowhead. DrawRectangle2 and DrawText2 apply the same shift for each direction,
 * so the text stays inside its box. DrawArrow moves the line endpoints by its own separate
 * amounts. The box and arrow steps set SmoothingMode back to None and PixelOffsetMode back to
 * Default when they finish.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Extensions;
using DrataFen.Windows.Controls;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Text box with an attached arrow. DrawWithArrow paints the box, then the text, then the arrow,
    /// so the arrow line lies over the box border where they meet.
    /// </summary>
    public class TextDrawingWithArrowShape : TextDrawingShape
    {
        /// <inheritdoc/>
        public override ShapeType ShapeType { get; } = ShapeType.DrawingTextBackground;

        public ArrowLine ArrowLine { get; set; }

        /// <summary>
        /// Paints the unshifted box and text with the base helpers; no arrow is drawn.
        /// </summary>
        public override void OnDraw(Graphics g)
        {
            DrawRectangle(g);
            DrawText(g);
        }

        /// <summary>
        /// Draws nothing; the scaled callout is painted through DrawWithArrow.
        /// </summary>
        public override void Draw(Graphics g, float scalingFactor)
        {



        }

        public void DrawWithArrow(Graphics g, float scalingFactor, ArrowPointDirection arrowPointDirection
            , float alternativeScalingFactor = 1f, bool fromEditorWindow = false)
        {

            // The editor values are stored only inside this check, so when ArrowLine is null
            // nothing is stored and nothing is drawn.
            if (this.ArrowLine != null)
            {
                if (fromEditorWindow)
                {
                    FromEditorWindow = true;
                    AlternativeScalingFactor = alternativeScalingFactor;
                }

                if (TextOptions.ShowBorder || TextOptions.ShowBackground)
                {
                    // The border width here is a fixed 3, not the configured default width that
                    // TextDrawingShape.Draw uses.
                    DrawRectangle2(g, TextOptions.BorderColor, 3, TextOptions.BackgroundColor, Rectangle,
                    0, scalingFactor, TextOptions.ShowBorder, TextOptions.ShowBackground, arrowPointDirection);
                }

                DrawText2(g, arrowPointDirection,scalingFactor);


                // The arrow takes the box's border color but its own stroke thickness from
                // ArrowLine.
                DrawArrow(g, this.TextOptions.BorderColor, this.ArrowLine.StrokeThickness, arrowPointDirection, scalingFactor);



            }
        }

        protected void DrawText2(Graphics g, ArrowPointDirection arrowPointDirection,float scalingFactor = 1f)
        {
            DrawText2(g, Text, TextOptions, Rectangle, arrowPointDirection, scalingFactor);

        }

        protected void DrawText2(Graphics g, string text, TextDrawingOptions options, Rectangle rect
            , ArrowPointDirection arrowPointDirection, float scalingFactor = 1f)
        {
            DrawText2(g, text, options.Color, options, rect, arrowPointDirection, scalingFactor);

        }

        protected void DrawText2(Graphics g, string text, Color textColor, TextDrawingOptions options, Rectangle rect
            , ArrowPointDirection arrowPointDirection, float scalingFactor = 1f)
        {
            // Rectangle is a struct, so only this copy moves. At scale 1 the base shift is +10 in
            // x and +2 in y. The text grows by 4 and 7, against 6 and 9 for the box, so the text
            // area is 2 units smaller in each dimension.
            rect.X = rect.X + 6 + (int)(4 * scalingFactor);
            rect.Y = rect.Y + 6 - (int)(4 * scalingFactor);
            rect.Width = rect.Width + 4;
            rect.Height = rect.Height + 7;

            // These shifts must match DrawRectangle2 case for case, or the text drifts out of its
            // box. Any other direction keeps only the base shift. Example: rect (100,50,200,40),
            // scale 1, Left gives X 106, Y 42, size 204x47.
            switch (arrowPointDirection)
            {

                case ArrowPointDirection.Left:

                    rect.X = rect.X - (int)(4 * scalingFactor);
                    rect.Y = rect.Y - (int)(10 * scalingFactor);

                    break;

                case ArrowPointDirection.Top:

                    rect.X = rect.X - (int)(20 * scalingFactor);
                    rect.Y = rect.Y + (int)(3 * scalingFactor);

                    break;


                case ArrowPointDirection.Bottom:

                    rect.X = rect.X - (int)(19 * scalingFactor);
                    rect.Y = rect.Y - (int)(24 * scalingFactor);

                    break;


                case ArrowPointDirection.Right:

                    rect.X = rect.X - (int)(37 * scalingFactor);
                    rect.Y = rect.Y - (int)(10 * scalingFactor);

                    break;

            }


            // The gate uses the shifted, unscaled size, so a 7x4 source rect (11x11 after growth)
            // is the smallest that passes.
            if (!string.IsNullOrEmpty(text) && rect.Width > 10 && rect.Height > 10)
            {
                DrawStringInside(g, rect, options, textColor, text, scalingFactor);

            }
        }


        /// <summary>
        /// Same fitting as the base method but with a 5-unit left inset instead of 10. The base
        /// method is not virtual and this one hides it, so the inherited DrawText overloads still
        /// use the 10-unit version.
        /// </summary>
        protected void DrawStringInside(Graphics g, Rectangle rect, TextDrawingOptions options, Color textColor, string text, float scalingFactor)
        {
            RectangleF textRect = new RectangleF((rect.X + 5f) * scalingFactor, rect.Y * scalingFactor, rect.Width * scalingFactor, rect.Height * scalingFactor);

            float fontSize = 30f;
            // This font is used only for measuring and is disposed right after.
            Font font = new Font(options.Font, fontSize, options.Style);

            // Measure the size of the string with this font size
            SizeF size = g.MeasureString(text, font);
            font.Dispose();

            // Calculate the proportion of the rectangle's dimensions to the string's dimensions
            float widthProportion = rect.Width / size.Width;
            float heightProportion = rect.Height / size.Height;

            // Use the smaller of the two proportions to ensure the rectangle fits within the bounds
            float proportion = Math.Min(widthProportion, heightProportion);

            // Apply the proportion to the font size
            fontSize *= proportion;


            // fontSize was fitted to the unscaled rect, so it is scaled once here to match
            // textRect.
            using (font = new Font(options.Font, fontSize * scalingFactor, options.Style))
            {
                using (Brush brush = new SolidBrush(textColor))
                {
                    using (StringFormat sf = new StringFormat(StringFormat.GenericTypographic)
                    {
                        Alignment = StringAlignment.Near,
                        LineAlignment = StringAlignment.Center
                    })
                    {

                        // The hint is set back to SystemDefault after drawing so later text on
                        // this Graphics is not affected.
                        g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;

                        g.DrawString(text, font, brush, textRect, sf);

                        g.TextRenderingHint = TextRenderingHint.SystemDefault;
                    }
                }
            }
        }


        protected void DrawRectangle2(Graphics g, Color borderColor, int borderSize, Color fillColor, Rectangle rect, int cornerRadius,
    float scalingFactor, bool showBorder, bool showBackground, ArrowPointDirection arrowPointDirection)
        {
            Brush brush = null;
            Pen pen = null;
            // The adjustments change only this copy of the struct, so the shape's own Rectangle
            // stays the same.
            rect.X = rect.X + 6 + (int)(4 * scalingFactor);
            rect.Y = rect.Y + 6 - (int)(4 * scalingFactor);
            rect.Width = rect.Width + 6;
            rect.Height = rect.Height + 9;

            switch (arrowPointDirection)
            {

                case ArrowPointDirection.Left:

                    rect.X = rect.X - (int)(4 * scalingFactor);
                    rect.Y = rect.Y - (int)(10 * scalingFactor);

                    break;

                case ArrowPointDirection.Top:

                    rect.X = rect.X - (int)(20 * scalingFactor);
                    rect.Y = rect.Y + (int)(3 * scalingFactor);

                    break;


                case ArrowPointDirection.Bottom:

                    rect.X = rect.X - (int)(19 * scalingFactor);
                    rect.Y = rect.Y - (int)(24 * scalingFactor);

                    break;


                case ArrowPointDirection.Right:

                    rect.X = rect.X - (int)(37 * scalingFactor);
                    rect.Y = rect.Y - (int)(10 * scalingFactor);

                    break;

            }



            try
            {
                // The brush is created only when background is on and the fill color is not fully
                // transparent; otherwise it stays null.
                if (fillColor.A > 0 & showBackground)
                {

                    brush = new SolidBrush(fillColor);
                }

                // & binds tighter than &&, so this reads borderSize > 0 && (alpha > 0 &
                // showBorder). The pen is created only when all three hold.
                if (borderSize > 0 && borderColor.A > 0 & showBorder)
                {
                    pen = new Pen(borderColor, borderSize);
                }

                // DrawWithArrow passes 0, so this branch is skipped there.
                if (cornerRadius > 0)
                {
                    // Adjust smoothing mode to make shape corners less 'rough'
                    g.SmoothingMode = SmoothingMode.HighQuality;

                    // Adjust pixel offset to draw rectangle fill to include the edges
                    if (borderSize % 2 == 0)
                    {
                        g.PixelOffsetMode = PixelOffsetMode.Half;
                    }
                }

                // The rect holds unscaled positions plus scaled offsets, and the scalingFactor is
                // handed on separately.
                g.DrawRoundedRectangle(brush, pen, rect, cornerRadius, scalingFactor);

                // Reset back to prevent additional shapes from inheriting these properties
                g.SmoothingMode = SmoothingMode.None;
                g.PixelOffsetMode = PixelOffsetMode.Default;
            }
            finally
            {
                // Runs in finally, so the brush and pen are released even if drawing throws.
                brush?.Dispose();
                pen?.Dispose();
            }
        }


        protected Pen CreatePen(Color borderColor, float borderSize)
        {
            // Outline of the arrowhead in cap coordinates, with the line end at the origin and
            // negative y running back along the line. It is a wedge 4 wide and 6 deep, and its
            // curved base dips 1 unit toward the tip.
            using (var gp = new GraphicsPath())
            {

                int width = 2;
                int height = 6;
                int offset = 1;

                gp.AddLine(new Point(0, 0), new Point(-width, -height));
                gp.AddCurve(new Point[]
                {
                    new Point(-width, -height),
                    new Point(0, -height + offset),
                    new Point(width, -height)
                });
                gp.CloseFigure();
                // BaseInset pulls the line end back 5 units so the stroke stops inside the head
                // instead of showing through its tip.
                // The pen keeps its own copy of the cap, so this one is disposed here.
                using (var cap = new CustomLineCap(gp, null) { BaseInset = height - offset })
                {
                    return new Pen(borderColor, borderSize)
                    {
                        CustomEndCap = cap,
                        LineJoin = LineJoin.Round
                    };
                }

            }
        }

        protected void DrawArrow(Graphics g, Color borderColor, double borderSize, ArrowPointDirection arrowPointDirection
            , float scalingFactor = 1f)
        {


            // The even test below uses the original double. Example: 2.0 gets the half-pixel
            // offset and 2.5 does not.
            float strokeThickness = Convert.ToSingle(borderSize);
            g.SmoothingMode = SmoothingMode.HighQuality;
            if (borderSize % 2 == 0)
            {
                g.PixelOffsetMode = PixelOffsetMode.Half;
            }

            using (Pen pen = CreatePen(borderColor, strokeThickness))
            {

                // At scale 1 the raw endpoints are drawn without the per-direction nudges.
                if (scalingFactor != 1)
                {


                    // Each direction nudges the endpoints along its own axis: Left by -2 and -5 in
                    // x, Right by -3 and +5 in x, Top by -4 and -5 in y, Bottom by -3 and +5 in y.
                    // Most coordinates are truncated before scaling. Example: X1 10.6 with Left at
                    // scale 1.5 gives (int)8.6 = 8, times 1.5 = 12.
                    switch (arrowPointDirection)
                    {
                        case ArrowPointDirection.Left:


                            g.DrawLine(pen, (int)(ArrowLine.X1 - 2) * scalingFactor, (int)ArrowLine.Y1 * scalingFactor,
                (int)(ArrowLine.X2 - 5) * scalingFactor, (int)ArrowLine.Y2 * scalingFactor);


                            break;

                        case ArrowPointDirection.Top:


                            // This start y is truncated after scaling, unlike the other
                            // coordinates in this switch.
                            g.DrawLine(pen, (int)(ArrowLine.X1) * scalingFactor, (int)((ArrowLine.Y1 - 4) * scalingFactor),
               (int)ArrowLine.X2 * scalingFactor, (int)(ArrowLine.Y2 - 5) * scalingFactor);


                            break;

                        case ArrowPointDirection.Bottom:


                            g.DrawLine(pen, (int)(ArrowLine.X1) * scalingFactor, (int)((ArrowLine.Y1 - 3) * scalingFactor),
               (int)ArrowLine.X2 * scalingFactor, (int)(ArrowLine.Y2 + 5) * scalingFactor);


                            break;

                        case ArrowPointDirection.Right:

                            g.DrawLine(pen, (int)(ArrowLine.X1 - 3) * scalingFactor, (int)ArrowLine.Y1 * scalingFactor,
               (int)(ArrowLine.X2 + 5) * scalingFactor, (int)ArrowLine.Y2 * scalingFactor);


                            break;
                    }
                }
                else
                {
                    // The coordinates are only truncated to whole units.
                    g.DrawLine(pen, (int)ArrowLine.X1, (int)ArrowLine.Y1, (int)ArrowLine.X2, (int)ArrowLine.Y2);

                }
            }

            // Reset back to prevent additional shapes from inheriting these properties
            g.SmoothingMode = SmoothingMode.None;
            g.PixelOffsetMode = PixelOffsetMode.Default;
        }





    }
}
