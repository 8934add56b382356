namespace Zalsavex.CallApplication.OutlookAddin.Models
{
    /// <summary>
    /// A user of the service in a lookup list.
    /// </summary>
    public class UserLookupModel
    {
    }
}
