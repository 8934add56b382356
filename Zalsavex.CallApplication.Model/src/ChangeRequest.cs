/*
 * Defines a change request with a code, title, description and audit fields, plus the calls, grid
 * rows and old history rows that refer to it. The constructor creates all three collections empty
 * so they can be filled at once. Code and Title are plain strings with no length or uniqueness
 * rule here.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class ChangeRequest
    {
        public ChangeRequest()
        {
            CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            Calls = new HashSet<Call>();
            CallGridViews = new HashSet<CallGridView>();
        }

        public int Id { get; set; }
        public string Code { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }

        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
    }
}
