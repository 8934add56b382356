/*
 * A lookup entry with a title, an optional sort order and links to the users who created and last
 * modified it. It also holds three collections of records that point back at it. The constructor
 * creates those collections empty, so code can add to a new instance without checking for null.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class GboPriority
    {
        public GboPriority()
        {
            this.Calls = new HashSet<Call>();
            this.CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.CallGridViews = new HashSet<CallGridView>();
        }

        public short Id { get; set; }
        public string Title { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// Order is nullable, so an entry can have no position at all. Null is a different value
        /// from zero, and code that sorts must decide where such entries go.
        /// </summary>
        public Nullable<short> Order { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
    }
}
