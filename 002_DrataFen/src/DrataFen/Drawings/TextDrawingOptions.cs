namespace DrataFen.Drawings
{
    /// <summary>
    /// Font and colours of a text shape.
    /// </summary>
    public class TextDrawingOptions
    {
    }
}
