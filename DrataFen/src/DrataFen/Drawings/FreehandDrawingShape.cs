using DrataFen.Enums;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Freehand strokes, each a polyline with its own colour and width. The points are recorded
    /// already multiplied by the scaling factor, so only the width is scaled when drawing.
    /// </summary>
    public class FreehandDrawingShape : BaseDrawingShape
    {
        public override ShapeType ShapeType { get; } = ShapeType.DrawingFreehand;

        public List<KeyValuePair<List<Point>, KeyValuePair<Color, int>>> positions { get; } = new List<KeyValuePair<List<Point>, KeyValuePair<Color, int>>>();

        public override void OnDraw(Graphics g)
        {
            Draw(g, 1);
        }

        public override void Draw(Graphics g, float scalingFactor)
        {
            g.SmoothingMode = SmoothingMode.HighQuality;
            foreach (var stroke in positions)
            {
                if (stroke.Key.Count < 2)
                {
                    continue;
                }
                using (Pen pen = new Pen(stroke.Value.Key, stroke.Value.Value * scalingFactor) { LineJoin = LineJoin.Round, StartCap = LineCap.Round, EndCap = LineCap.Round })
                {
                    g.DrawLines(pen, stroke.Key.ToArray());
                }
            }
            g.SmoothingMode = SmoothingMode.None;
        }

        public override void Draw(Graphics g, float scalingFactor, float alternativeScalingFactor = 1, bool fromEditorWindow = false)
        {
            Draw(g, scalingFactor);
        }
    }
}
