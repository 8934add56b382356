using DrataFen.Enums;
using System;
using System.Drawing;

namespace DrataFen.Drawings
{
    /// <summary>
    /// Freehand strokes.
    /// </summary>
    public class FreehandDrawingShape : BaseDrawingShape
    {
        public override ShapeType ShapeType { get; } = ShapeType.DrawingFreehand;

        public override void OnDraw(Graphics g)
        {
            throw new NotImplementedException();
        }

        public override void DrawThingy(Graphics g, float scalingFactor)
        {
            throw new NotImplementedException();
        }

        public override void DrawThingy(Graphics g, float scalingFactor, float alternativeScalingFactor = 1, bool fromEditorWindow = false)
        {
            throw new NotImplementedException();
        }
    }
}
