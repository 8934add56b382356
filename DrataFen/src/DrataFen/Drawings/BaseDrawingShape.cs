using System.Drawing;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Base of shapes that draw with a border, a fill and an optional shadow. Draw paints the
    /// shape at scalingFactor times its image coordinates.
    /// </summary>
    public abstract class BaseDrawingShape : BaseShape
    {
        public Color BorderColor { get; set; } = Color.Red;

        public int BorderSize { get; set; } = 3;

        public Color FillColor { get; set; } = Color.Transparent;

        public bool Shadow { get; set; }

        public Color ShadowColor { get; set; } = Color.FromArgb(125, 0, 0, 0);

        public Point ShadowOffset { get; set; } = new Point(0, 3);

        public bool IsBorderVisible => BorderSize > 0 && BorderColor.A > 0;

        public abstract void OnDraw(Graphics g);

        public abstract void Draw(Graphics g, float scalingFactor);

        public abstract void Draw(Graphics g, float scalingFactor, float alternativeScalingFactor = 1, bool fromEditorWindow = false);
    }
}
