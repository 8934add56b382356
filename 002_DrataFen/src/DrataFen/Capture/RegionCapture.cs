namespace DrataFen.Capture
{
    /// <summary>
    /// Lets the user drag a region over a frozen screenshot.
    /// </summary>
    public class RegionCapture
    {
    }
}
