namespace DrataFen.Models
{
    /// <summary>
    /// Whether a top-level window can be seen.
    /// </summary>
    public class WindowInfo
    {
        public bool IsVisible { get; set; }
        public bool IsMinimized { get; set; }
        /// <summary>
        /// Hidden by the desktop window manager, e.g. an app on another virtual desktop.
        /// </summary>
        public bool IsCloaked { get; set; }
    }
}
