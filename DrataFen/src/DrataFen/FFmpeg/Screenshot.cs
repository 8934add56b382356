namespace DrataFen.FFmpeg
{
    /// <summary>
    /// Screen grab settings of a recording.
    /// </summary>
    public class Screenshot
    {
    }
}
