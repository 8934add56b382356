namespace DrataFen.Enums
{
    /// <summary>
    /// Result of an update check.
    /// </summary>
    public enum UpdateState
    {
        UpToDate = 0,
        Available = 1
    }
}
