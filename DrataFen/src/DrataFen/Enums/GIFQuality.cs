namespace DrataFen.Enums
{
    /// <summary>
    /// Quality of GIF output; stored in AppConfig as a hex number.
    /// </summary>
    public enum GIFQuality
    {
        Default = 0
    }
}
