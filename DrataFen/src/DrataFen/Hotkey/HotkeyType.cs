namespace DrataFen.Hotkey
{
    /// <summary>
    /// A global hotkey action; stored by number in the hotkey file.
    /// </summary>
    public enum HotkeyType
    {
        Fullscreen = 0,
        Region = 1,
        SelectWindow = 2,
        ActiveWindow = 3,
        ActiveScreen = 4,
        Recording = 5,
        RegionRecording = 6,
        FullscreenRecording = 7,
        ActiveScreenRecording = 8,
        Show = 9,
        RecordingHotKeyType = 10,
        StopRecordingHotKeyType = 11,
        PauseRecordingHotKeyType = 12,
        ShowHideHotKeyType = 13
    }
}
