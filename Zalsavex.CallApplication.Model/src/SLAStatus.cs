namespace Zalsavex.CallApplication.Model
{
    // enum met SLA statussen
    public enum SLAStatus
    {
        // Running
        Running,
        // Paused
        Paused,
        // Stopped
        Stopped
    }
}
