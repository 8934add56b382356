namespace DrataFen.Capture
{
    /// <summary>
    /// Still image or animation (recording).
    /// </summary>
    public enum ImageType
    {
        Static = 0,
        Animated = 1
    }
}
