/*
 * Rectangle shape that draws an optional bordered or filled box and then fits one run of text
 * inside it. Draw and OnDraw both paint the box before the text, so the text lies on top. The
 * DrawText overloads pass their arguments down to the last overload, which checks the text and
 * size and then calls DrawStringInside. DrawStringInside picks the font size by measuring the text
 * at 30 points and scaling that size to fit the rectangle. TextOptions must be set before Draw
 * runs, because Draw reads it directly.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DrataFen.Config;
using DrataFen.Enums;
using DrataFen.Helpers;

namespace DrataFen.Drawings
{
    public class TextDrawingShape : RectangleDrawingShape
    {
        /// <inheritdoc/>
        public override ShapeType ShapeType { get; } = ShapeType.DrawingTextBackground;



        public string Text { get; set; }


        public TextDrawingOptions TextOptions { get; set; }


        /// <summary>
        /// The base value is false; subclasses that support gradients override it.
        /// </summary>
        public virtual bool SupportGradient { get; }


        public bool FromEditorWindow { get; set; }


        /// <summary>
        /// Stored by Draw when the call comes from the editor window; this class only writes it.
        /// </summary>
        public float AlternativeScalingFactor { get; set; }

        public override void OnDraw(Graphics g)
        {
            DrawRectangle(g);
            DrawText(g);
        }


        /// <summary>
        /// The editor values are only ever set, never cleared. Once a call passes true,
        /// FromEditorWindow stays true for every later call.
        /// </summary>
        public override void Draw(Graphics g, float scalingFactor, float alternativeScalingFactor = 1f, bool fromEditorWindow = false)
        {
            if (fromEditorWindow)
            {
                FromEditorWindow = true;
                AlternativeScalingFactor = alternativeScalingFactor;
            }

            // The box is skipped only when both border and background are off; it is drawn with
            // square corners (radius 0).
            if (TextOptions.ShowBorder || TextOptions.ShowBackground)
            {
                DrawRectangle(g, TextOptions.BorderColor, (int)AppConfig.default_line_width, TextOptions.BackgroundColor, Rectangle,
                0, scalingFactor, TextOptions.ShowBorder, TextOptions.ShowBackground);
            }

            DrawText(g, scalingFactor);
        }

        protected void DrawText(Graphics g, float scalingFactor = 1f)
        {
            DrawText(g, Text, TextOptions, Rectangle, scalingFactor);

        }

        protected void DrawText(Graphics g, string text, TextDrawingOptions options, Rectangle rect, float scalingFactor = 1f)
        {
            DrawText(g, text, options.Color, options, rect, scalingFactor);

        }


        /// <summary>
        /// The font is fitted against the unscaled rect and then multiplied by scalingFactor.
        /// Example: text measuring 200x40 at 30 pt in a 100x40 rect gives proportions 0.5 and 1.0,
        /// so the font becomes 15 pt, and 30 pt at scale 2.
        /// </summary>
        protected void DrawStringInside(Graphics g, Rectangle rect, TextDrawingOptions options, Color textColor, string text, float scalingFactor)
        {
            // The text starts 10 units in; the whole box is scaled like the frame.
            RectangleF textRect = new RectangleF((rect.X + 10f) * scalingFactor, rect.Y * scalingFactor, rect.Width * scalingFactor, rect.Height * scalingFactor);

            float fontSize =  30f;
            Font font = new Font(options.Font, fontSize, options.Style);

            // Measure the size of the string with this font size
            SizeF size = g.MeasureString(text, font);
            // This font is used only for measuring; the drawing font is created below with the
            // fitted size.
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

                        // The hint applies only to this call and is then set back to
                        // SystemDefault, so later drawing on the same Graphics keeps the default.
                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                        g.DrawString(text,font, brush, textRect, sf);

                        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
                    }
                }
            }
        }

        protected void DrawText(Graphics g, string text, Color textColor, TextDrawingOptions options, Rectangle rect, float scalingFactor = 1f)
        {
            // This rectangle is used only for the size gate. At scale 1 its width is rect.Width -
            // 9, so text is drawn only when rect is at least 20 wide and 11 high.
            RectangleF textRect = new RectangleF(rect.X + 9f * scalingFactor, rect.Y, rect.Width * scalingFactor - 9f * scalingFactor, rect.Height * scalingFactor);
            if (!string.IsNullOrEmpty(text) && textRect.Width > 10 && textRect.Height > 10)
            {
                DrawStringInside(g, rect, options, textColor, text, scalingFactor);
            }
        }
    }
}
