/*
 * Extends User with an optional organisation id, a user-type number and a Windows name. It also
 * carries collections of the calls, history rows, notification settings and grid rows that refer
 * to the user. The constructor fills all seven collections with empty HashSets so they can be
 * added to at once. Calls and Call are two separate collections of Call.
 */
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class CallApplicationUser : User
    {
        public CallApplicationUser()
        {
            CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            Calls = new HashSet<Call>();
            CallUserNotifications = new HashSet<CallUserNotification>();
            CallGridViews_1 = new HashSet<CallGridView>();
            CallHistoryAssignedTo = new HashSet<CallHistoryCall>();
            CallHistoryModifiedBy = new HashSet<CallHistoryCall>();
            Call = new HashSet<Call>();
        }

        public int? OrganisationId { get; set; }
        public short UserTypeInt { get; set; }
        public string WindowsName { get; set; }

        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual Organisation ExternalOrganisation { get; set; }
        public virtual ICollection<CallUserNotification> CallUserNotifications { get; set; }
        public virtual ICollection<CallGridView> CallGridViews_1 { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistoryAssignedTo { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistoryModifiedBy { get; set; }
        public virtual ICollection<Call> Call { get; set; }
    }
}
