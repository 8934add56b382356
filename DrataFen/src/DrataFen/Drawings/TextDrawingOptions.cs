/*
 * Plain settable values with no defaults or checks, so a new instance has a null Font name, a zero
 * Size, Near alignment and Color.Empty colours until each is set.
 */
using System.Drawing;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Font and colours of a text shape.
    /// </summary>
    public class TextDrawingOptions
    {
        public string Font { get; set; }

        public FontStyle Style { get; set; }

        public int Size { get; set; }

        public Color Color { get; set; }

        public StringAlignment AlignmentHorizontal { get; set; }

        public StringAlignment AlignmentVertical { get; set; }

        public bool ShowBorder { get; set; }

        public bool ShowBackground { get; set; }

        public Color BorderColor { get; set; }

        public Color BackgroundColor { get; set; }
    }
}
