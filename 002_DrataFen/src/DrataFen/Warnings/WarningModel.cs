namespace DrataFen.Warnings
{
    /// <summary>
    /// A warning shown in the main window, with the action that resolves it.
    /// </summary>
    public class WarningModel
    {
    }
}
