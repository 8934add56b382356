namespace DrataFen.FFmpeg
{
    /// <summary>
    /// Records the screen with ffmpeg.
    /// </summary>
    public class ScreenRecorder
    {
    }
}
