/*
 * A source lookup entry with a title, an optional order and creator/modifier links. It also has
 * two collections of calls and old call-history rows that refer to it. The constructor creates
 * both collections empty, so callers can add to them at once.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Source
    {
        public Source()
        {
            this.CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.Calls = new HashSet<Call>();
        }
    
        public short Id { get; set; }
        public string Title { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// Order is nullable. An entry with no order is still valid as far as this class is
        /// concerned.
        /// </summary>
        public Nullable<short> Order { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
    }
}
