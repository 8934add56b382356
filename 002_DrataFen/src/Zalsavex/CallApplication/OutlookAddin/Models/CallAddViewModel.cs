namespace Zalsavex.CallApplication.OutlookAddin.Models
{
    /// <summary>
    /// A new melding as sent to the service.
    /// </summary>
    public class CallAddViewModel
    {
    }
}
