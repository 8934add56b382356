/*
 * A lookup entry with a title, an optional order, an active flag and creator/modifier user links.
 * It also has four collections of call-related records that refer to it. The constructor creates
 * each collection as an empty HashSet, so a new entry is ready to be added to.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class GboType
    {
        public GboType()
        {
            // These HashSets use default equality, and this class does not override it. Adding the
            // same instance twice keeps one copy, but two separate objects with equal Ids are both
            // kept.
            this.CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            this.Calls = new HashSet<Call>();
            this.CallGridViews = new HashSet<CallGridView>();
            this.CallHistories = new HashSet<CallHistoryCall>();
        }
    
        public short Id { get; set; }
        public string Title { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        public Nullable<short> Order { get; set; }
        /// <summary>
        /// The constructor does not set IsActive, so a newly built GboType has the bool default,
        /// false, until code sets it.
        /// </summary>
        public bool IsActive { get; set; }
        
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistories { get; set; }
    }
}
