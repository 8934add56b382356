namespace DrataFen.Enums
{
    /// <summary>
    /// A problem found at start-up that the issues popup offers to fix.
    /// </summary>
    public enum IssueTypes
    {
        NoFfmpeg = 0
    }
}
