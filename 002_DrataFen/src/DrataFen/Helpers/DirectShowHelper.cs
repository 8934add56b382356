namespace DrataFen.Helpers
{
    /// <summary>
    /// DirectShow audio devices as ffmpeg sees them.
    /// </summary>
    public static class DirectShowHelper
    {
    }
}
