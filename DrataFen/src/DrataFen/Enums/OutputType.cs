namespace DrataFen.Enums
{
    /// <summary>
    /// File type of a recording; stored in AppConfig as a hex number.
    /// </summary>
    public enum OutputType
    {
        MP4 = 0,
        Gif = 1
    }
}
