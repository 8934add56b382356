/*
 * A subcategory entry that belongs to one category. It has a title, an optional order, audit
 * fields, and collections of calls and call-history rows that use it. The constructor creates the
 * three collections empty.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Subcategory
    {
        public Subcategory()
        {
            this.CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.Calls = new HashSet<Call>();
            this.CallHistory = new HashSet<CallHistoryCall>();

        }

        public short Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// CategoryId and the Category navigation are independent. For example, if Category is set
        /// to an object whose Id is 4, CategoryId still holds its old value unless code also sets
        /// it to 4.
        /// </summary>
        public short CategoryId { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        public Nullable<short> Order { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual Category Category { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistory { get; set; }
    }
}
