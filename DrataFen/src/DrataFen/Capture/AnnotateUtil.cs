using DrataFen.Config;
using DrataFen.Drawings;
using DrataFen.Extensions;
using DrataFen.Windows.Controls;
using System.Drawing;
using MediaColor = System.Windows.Media.Color;

namespace DrataFen.Capture
{
    /// <summary>
    /// Creates annotation shapes styled like the previous shape of their kind.
    /// </summary>
    public static class AnnotateUtil
    {
        public static LineDrawingShape genArrowDrawingShape(int lineWidth, MediaColor fg, MediaColor bg, ArrowShape previous)
        {
            return Styled(new LineDrawingShape(), bg.ToDrawingColor(), lineWidth, previous?.Shape);
        }

        public static FreehandDrawingShape genFreeHandDrawingShape(int lineWidth, MediaColor fg, string color, int thickness, FreehandShape previous)
        {
            return Styled(new FreehandDrawingShape(), ColorTranslator.FromHtml(color), thickness, previous?.Shape);
        }

        public static RectangleDrawingShape genRectangleDrawingShape(int lineWidth, MediaColor bg, ShapeWrapper previous)
        {
            return Styled(new RectangleDrawingShape(), bg.ToDrawingColor(), lineWidth, previous?.Shape);
        }

        /// <summary>
        /// Filled and outlined in one colour, without a border width of its own.
        /// </summary>
        public static SolidRectangleDrawingShape genSolidRectangleDrawingShape(MediaColor bg, ShapeWrapper previous)
        {
            var shape = Styled(new SolidRectangleDrawingShape(), bg.ToDrawingColor(), 0, previous?.Shape);
            shape.FillColor = shape.BorderColor;
            return shape;
        }

        /// <summary>
        /// A 30 x 30 disc in bg with the number in fg.
        /// </summary>
        public static StepDrawingShape genStepDrawingShape(int number, MediaColor bg, MediaColor fg)
        {
            return new StepDrawingShape
            {
                Number = number,
                FillColor = bg.ToDrawingColor(),
                BorderColor = fg.ToDrawingColor(),
                Rectangle = new Rectangle(0, 0, 30, 30)
            };
        }

        /// <summary>
        /// Without options the text takes the configured defaults, in font when one is given. The
        /// rectangle fits the text at the configured size (FitText).
        /// </summary>
        public static TextDrawingShape genTextDrawingShape(string text, FontFamily font, TextDrawingOptions options = null)
        {
            return Text(new TextDrawingShape(), text, font, options);
        }

        public static TextDrawingWithArrowShape genTextDrawingWithArrowShape(string text, FontFamily font, TextDrawingOptions options = null)
        {
            return Text(new TextDrawingWithArrowShape(), text, font, options);
        }

        public static PixelateEffectShape genPixelateEffectShape()
        {
            return new PixelateEffectShape();
        }

        public static BlurEffectShape getBlurEffectShape()
        {
            return new BlurEffectShape();
        }

        public static HighlightEffectShape genHighlightEffectShape()
        {
            return new HighlightEffectShape();
        }

        /// <summary>
        /// A previous shape of the same kind passes on its border colour and size; otherwise color
        /// and width are used.
        /// </summary>
        internal static T Styled<T>(T shape, Color color, int width, BaseShape previous) where T : BaseDrawingShape
        {
            if (previous is BaseDrawingShape last && last.GetType() == shape.GetType())
            {
                color = last.BorderColor;
                width = last.BorderSize;
            }
            shape.BorderColor = color;
            shape.BorderSize = width;
            return shape;
        }

        private static T Text<T>(T shape, string text, FontFamily font, TextDrawingOptions options) where T : TextDrawingShape
        {
            shape.Text = text;
            shape.TextOptions = options ?? new TextDrawingOptions
            {
                Font = font?.Name ?? AppConfig.defaultFontName,
                Size = AppConfig.default_text_size,
                Color = ColorTranslator.FromHtml(AppConfig.default_text_color),
                BorderColor = ColorTranslator.FromHtml(AppConfig.default_line_color),
                BackgroundColor = ColorTranslator.FromHtml(AppConfig.default_textbackground_color),
                ShowBorder = AppConfig.default_text_border,
                ShowBackground = AppConfig.default_text_background,
                AlignmentHorizontal = StringAlignment.Near,
                AlignmentVertical = StringAlignment.Center
            };
            FitText(shape);
            return shape;
        }

        /// <summary>
        /// Sizes the rectangle to the text at the options' size, plus the 10 units the text is
        /// drawn in from the left; the location stays.
        /// </summary>
        public static void FitText(TextDrawingShape shape)
        {
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(bmp))
            using (Font measureFont = new Font(shape.TextOptions.Font, shape.TextOptions.Size, shape.TextOptions.Style))
            {
                Size size = Size.Ceiling(g.MeasureString(shape.Text, measureFont));
                shape.Rectangle = new Rectangle(shape.Rectangle.Location, new Size(size.Width + 10, size.Height));
            }
        }
    }
}
