/*
 * Records one snapshot of a call's state. StatusId is required, while priority, category,
 * subcategory, environment, assignee, modifier, main call and GboTypeId are nullable ids, each
 * paired with a reference property. CallId with HistoryOfCall ties the row to the call it
 * describes, and MainCall links a second Call. The constructor sets IsPreConversionBased to false,
 * so a new row starts with false rather than null even though the property is nullable.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class CallHistoryCall
    {
        public CallHistoryCall()
        {
            IsPreConversionBased = false;
        }

        public int Id { get; set; }
        public int CallId { get; set; }
        public int? AssignedToUserId { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public short StatusId { get; set; }
        public short? PriorityId { get; set; }
        public short? CategoryId { get; set; }
        public short? SubcategoryId { get; set; }
        public short? EnvironmentId { get; set; }
        public int? ModifiedByUserId { get; set; }
        /// <summary>
        /// Whole minutes; for example, 90 is an hour and a half.
        /// </summary>
        public int? ThroughputInMinutes { get; set; }
        public byte[] RowVersion { get; set; }
        public bool? IsPreConversionBased { get; set; }
        public int? MainCallId { get; set; }
        public short? GboTypeId { get; set; }

        public virtual Call HistoryOfCall { get; set; }
        public virtual Category Category { get; set; }
        public virtual Environment Environment { get; set; }
        public virtual Priority Priority { get; set; }
        public virtual Status Status { get; set; }
        public virtual Subcategory Subcategory { get; set; }
        public virtual CallApplicationUser AssignedTo { get; set; }
        public virtual CallApplicationUser ModifiedBy { get; set; }
        public virtual Call MainCall { get; set; }
        public virtual GboType GboType { get; set; }
    }
}
