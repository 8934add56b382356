namespace DrataFen.Zalsavex.ViewModels
{
    /// <summary>
    /// Kind of a file attached to a melding.
    /// </summary>
    public enum FileType
    {
        Image = 0,
        Gif = 1,
        Mp4 = 2,
        Video = 3
    }
}
