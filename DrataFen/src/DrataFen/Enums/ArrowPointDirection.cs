namespace DrataFen.Enums
{
    /// <summary>
    /// Side of a text box that its arrow leaves from.
    /// </summary>
    public enum ArrowPointDirection
    {
        Left = 0,
        Top = 1,
        Right = 2,
        Bottom = 3
    }
}
