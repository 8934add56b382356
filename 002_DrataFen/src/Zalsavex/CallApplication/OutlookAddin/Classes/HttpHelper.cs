namespace Zalsavex.CallApplication.OutlookAddin.Classes
{
    /// <summary>
    /// Client of the Meldingensysteem REST service.
    /// </summary>
    public class HttpHelper
    {
    }
}
