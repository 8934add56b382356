namespace DrataFen.Enums
{
    /// <summary>
    /// Image file format of screenshots; stored in AppConfig as a hex number.
    /// </summary>
    public enum EImageFormat
    {
        PNG = 0,
        JPEG = 1,
        GIF = 2,
        BMP = 3
    }
}
