namespace DrataFen.Zalsavex.Classes
{
    /// <summary>
    /// A capture attached to a melding, with its file name.
    /// </summary>
    public class ImageWithFileName
    {
    }
}
