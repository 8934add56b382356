namespace DrataFen.Zalsavex.Classes
{
    /// <summary>
    /// State shared by the Meldingensysteem forms.
    /// </summary>
    public static class ZalsavexGlobals
    {
    }
}
