namespace DrataFen.Enums
{
    /// <summary>
    /// What was done with a capture; decides the toast that follows.
    /// </summary>
    public enum UserActionType
    {
        SavedToLocal = 0,
        ClipboardCopy = 1,
        OpenTeamsLink = 2,
        OpenZalsavexCallLink = 3
    }
}
