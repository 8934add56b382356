/*
 * A priority lookup entry with a title, an optional order, a description and creator/modifier
 * links. It also has five collections of records that use it, including category-priority
 * pairings. The constructor creates every collection empty, so an instance can be built up before
 * it is stored.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Priority
    {
        public Priority()
        {
            this.CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.Calls = new HashSet<Call>();
            this.CallGridViews = new HashSet<CallGridView>();
            this.CallHistory = new HashSet<CallHistoryCall>();
            // CategoryPriorities is the one collection here that pairs this priority with
            // categories. The others hold calls, call history and grid rows.
            this.CategoryPriorities = new HashSet<CategoryPriority>();
        }

        public short Id { get; set; }
        public string Title { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// A null Order is a different value from 0. Code that sorts by it must place null entries
        /// itself.
        /// </summary>
        public Nullable<short> Order { get; set; }
        public string Description { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistory { get; set; }
        public virtual ICollection<CategoryPriority> CategoryPriorities { get; set; }
    }
}
