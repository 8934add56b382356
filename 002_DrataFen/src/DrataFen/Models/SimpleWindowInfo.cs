namespace DrataFen.Models
{
    /// <summary>
    /// A top-level window and its bounds.
    /// </summary>
    public class SimpleWindowInfo
    {
    }
}
