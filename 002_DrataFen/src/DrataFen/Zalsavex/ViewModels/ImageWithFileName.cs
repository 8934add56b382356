namespace DrataFen.Zalsavex.ViewModels
{
    /// <summary>
    /// A capture attached to a melding, with its file name.
    /// </summary>
    public class ImageWithFileName
    {
    }
}
