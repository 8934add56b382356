namespace DrataFen.Capture
{
    /// <summary>
    /// Finds, installs and configures ffmpeg.
    /// </summary>
    public static class FFMpegManager
    {
    }
}
