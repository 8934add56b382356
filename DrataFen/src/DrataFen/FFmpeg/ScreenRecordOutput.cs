namespace DrataFen.FFmpeg
{
    /// <summary>
    /// Recorder back end.
    /// </summary>
    public enum ScreenRecordOutput
    {
        FFmpeg = 0
    }
}
