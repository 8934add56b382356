namespace DrataFen.Windows
{
    /// <summary>
    /// State of the recording window. Selected must follow Intermediate, which must follow None: the window steps through them with State++.
    /// </summary>
    public enum RegionRecordState
    {
        None = 0,
        Intermediate = 1,
        Selected = 2,
        Initial_Load = 3,
        Ready = 4,
        Recording = 5,
        Paused = 6,
        Recorded = 7,
        Save = 8,
        SaveAs = 9,
        Share = 10,
        Copied = 11,
        TeamsShare = 12,
        CreateNewZalsavexMelding = 13,
        AddToExistingZalsavexMelding = 14
    }
}
