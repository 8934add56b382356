namespace DrataFen.Enums
{
    /// <summary>
    /// Recording quality; stored in AppConfig as a hex number and listed in this order in the recording window.
    /// </summary>
    public enum RecordingQualityOption
    {
        Normal = 0,
        High = 1
    }
}
