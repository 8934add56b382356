namespace DrataFen.Helpers
{
    /// <summary>
    /// Small helpers used across the program.
    /// </summary>
    public static class Helpers
    {
    }
}
