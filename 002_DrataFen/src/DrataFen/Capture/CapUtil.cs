namespace DrataFen.Capture
{
    /// <summary>
    /// Screen grabs and image conversion.
    /// </summary>
    public static class CapUtil
    {
    }
}
