namespace DrataFen.Models
{
    /// <summary>
    /// A top-level window and its bounds.
    /// </summary>
    public class SimpleWindowInfo
    {
        public WindowInfo WindowInfo { get; set; }
        /// <summary>
        /// Desktop coordinates in device pixels.
        /// </summary>
        public System.Drawing.Rectangle Rectangle { get; set; }
    }
}
