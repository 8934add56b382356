namespace DrataFen.FFmpeg
{
    /// <summary>
    /// Where ffmpeg is and how it encodes.
    /// </summary>
    public class FFmpegOptions
    {
        public string FFmpegPath { get; set; }
    }
}
