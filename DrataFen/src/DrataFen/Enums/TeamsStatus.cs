namespace DrataFen.Enums
{
    /// <summary>
    /// Whether the Teams integration is signed in.
    /// </summary>
    public enum TeamsStatus
    {
        NotConnected = 0,
        Connected = 1
    }
}
