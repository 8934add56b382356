/*
 * A status lookup entry with a title, a description, an optional order and creator/modifier links.
 * It also has four collections of calls, old and current call history, and grid rows that carry
 * this status. The constructor creates each collection empty, so a new status can be wired up
 * without null checks.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Status
    {
        public Status()
        {
            this.CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.Calls = new HashSet<Call>();
            this.CallGridViews = new HashSet<CallGridView>();
            // CallHistory holds CallHistoryCall records, while CallHistoryOldCalls holds
            // CallHistoryOld records. The two types are kept in separate sets.
            this.CallHistory = new HashSet<CallHistoryCall>();
        }

        public short Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        public Nullable<short> Order { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistory { get; set; }
    }
}
