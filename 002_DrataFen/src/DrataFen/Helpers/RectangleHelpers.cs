namespace DrataFen.Helpers
{
    /// <summary>
    /// Screen bounds in device pixels.
    /// </summary>
    public static class RectangleHelpers
    {
    }
}
