namespace DrataFen.Enums
{
    /// <summary>
    /// Kind of an annotation shape.
    /// </summary>
    public enum ShapeType
    {
        DrawingLine = 0,
        DrawingRectangle = 1,
        DrawingSolidRectangle = 2,
        DrawingTextBackground = 3,
        DrawingTextOutline = 4,
        DrawingStep = 5,
        DrawingFreehand = 6,
        EffectHighlight = 7,
        EffectPixelate = 8,
        EffectBlur = 9
    }
}
