/*
 * Stores one user's two notification switches for one call, linked by CallId and UserId. Both
 * flags start false.
 */
namespace Zalsavex.CallApplication.Model
{
    public class CallUserNotification
    {
        public int Id { get; set; }
        public int CallId { get; set; }
        public int UserId { get; set; }
        public bool ActionNotification { get; set; }
        public bool FollowNotification { get; set; }
        public byte[] RowVersion { get; set; }

        public virtual CallApplicationUser User { get; set; }
        public virtual Call Call { get; set; }
    }
}
