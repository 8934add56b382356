using DrataFen.Enums;
using System;
using System.Drawing;

namespace DrataFen.Drawings
{
    /// <summary>
    /// A numbered step marker.
    /// </summary>
    public class StepDrawingShape : BaseDrawingShape
    {
        public override ShapeType ShapeType { get; } = ShapeType.DrawingStep;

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
