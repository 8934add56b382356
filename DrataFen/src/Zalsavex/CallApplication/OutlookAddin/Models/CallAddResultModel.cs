namespace Zalsavex.CallApplication.OutlookAddin.Models
{
    /// <summary>
    /// The melding the service created, with the link that opens it.
    /// </summary>
    public class CallAddResultModel
    {
        public int Id { get; set; }
        public string CallViewLink { get; set; }
    }
}
