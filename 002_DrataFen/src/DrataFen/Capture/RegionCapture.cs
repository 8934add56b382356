namespace DrataFen.Capture
{
    /// <summary>
    /// Lets the user drag a region over a frozen screenshot.
    /// </summary>
    public class RegionCapture
    {
        /// <summary>
        /// Which edges a resize drag may move.
        /// </summary>
        public enum LimitDrag
        {
            None,
            LeftRight,
            TopBottom
        }
    }
}
