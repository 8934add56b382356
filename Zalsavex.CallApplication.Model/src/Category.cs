/*
 * Defines the call category lookup and CategoryPriority, which holds hour values for a category
 * and priority pair. Category exposes the calls, grid rows, history rows, subcategories and
 * category-priority rows that point at it. Its constructor creates each of these collections
 * empty. CategoryPriority has no constructor and no collections, only ids, audit fields, the two
 * hour values and references back to its category, priority, users and application.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Category
    {
        public Category()
        {
            CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            Calls = new HashSet<Call>();
            Subcategories = new HashSet<Subcategory>();
            CallGridViews = new HashSet<CallGridView>();
            CallHistory = new HashSet<CallHistoryCall>();
            CategoryPriorities = new HashSet<CategoryPriority>();
        }

        public short Id { get; set; }
        public string Title { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// Nullable, and nothing here makes it unique. Sorting by it needs a rule for categories
        /// with no order and for ties.
        /// </summary>
        public short? Order { get; set; }

        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual ICollection<Subcategory> Subcategories { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistory { get; set; }
        public virtual ICollection<CategoryPriority> CategoryPriorities { get; set; }
    }

    /// <summary>
    /// Ties a category and priority pair to hours per application. ZALSAVEXHours and SolviviaHours
    /// are separate nullable values, and null means no guideline is set.
    /// </summary>
    public class CategoryPriority
    {
        public int Id { get; set; }
        public short CategoryId { get; set; }
        public short PriorityId { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// Whole hours: a value of 8 equals 28800 seconds, the unit of Call's lead-time fields.
        /// </summary>
        public int? ZALSAVEXHours { get; set; }
        public int? SolviviaHours { get; set; }
        public int ZALSAVEXApplicationId { get; set; }

        public virtual Category Category { get; set; }
        public virtual Priority Priority { get; set; }
        /// <summary>
        /// These two User references sit beside CreatedByUserId and ModifiedByUserId, which are the
        /// only user ids on this class.
        /// </summary>
        public virtual User SiliconUser { get; set; }
        public virtual User SiliconUser1 { get; set; }
        public virtual ZALSAVEXApplication ZALSAVEXApplication { get; set; }
    }
}
