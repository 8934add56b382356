namespace DrataFen.Capture
{
    /// <summary>
    /// Screenshot and recording tasks started from the tiles, menus and hotkeys.
    /// </summary>
    public static class CaptureTasks
    {
    }
}
