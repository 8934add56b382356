namespace DrataFen.Capture
{
    /// <summary>
    /// Creates annotation shapes styled like the previous shape of their kind.
    /// </summary>
    public static class AnnotateUtil
    {
    }
}
