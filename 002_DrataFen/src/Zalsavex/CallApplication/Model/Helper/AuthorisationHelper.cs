namespace Zalsavex.CallApplication.Model.Helper
{
    /// <summary>
    /// Gets an access token of the Meldingensysteem service.
    /// </summary>
    public static class AuthorisationHelper
    {
    }
}
