namespace DrataFen.FFmpeg
{
    /// <summary>
    /// Options of one screen recording.
    /// </summary>
    public class ScreencastOptions
    {
    }
}
