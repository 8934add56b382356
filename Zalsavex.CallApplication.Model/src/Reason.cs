/*
 * A reason lookup entry with a title, an optional order and creator/modifier links. It also has
 * two collections of calls and old call-history rows that refer to it. The constructor creates
 * both collections empty, so they are never null on a new instance.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Reason
    {
        public Reason()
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
        /// Order may be null, meaning no position. The class sets no default value.
        /// </summary>
        public Nullable<short> Order { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
    }
}
