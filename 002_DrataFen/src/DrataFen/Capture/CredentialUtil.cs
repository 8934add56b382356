namespace DrataFen.Capture
{
    /// <summary>
    /// Stored credentials of the Meldingensysteem login.
    /// </summary>
    public static class CredentialUtil
    {
    }
}
