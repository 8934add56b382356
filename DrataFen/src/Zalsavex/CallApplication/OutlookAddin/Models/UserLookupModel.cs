namespace Zalsavex.CallApplication.OutlookAddin.Models
{
    /// <summary>
    /// A user of the service in a lookup list.
    /// </summary>
    public class UserLookupModel
    {
        public int Id { get; set; }
        /// <summary>
        /// Windows login name without the domain.
        /// </summary>
        public string WindowsName { get; set; }
        public string FullName { get; set; }

        /// <summary>
        /// The user boxes have no DisplayMemberPath, so they show and search this text.
        /// </summary>
        public override string ToString()
        {
            return FullName;
        }
    }
}
