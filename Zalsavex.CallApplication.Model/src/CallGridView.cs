/*
 * A reduced copy of the call columns with the same ids and nullability as Call. It references the
 * same lookup types but has no history, document or notification collections. The constructor only
 * creates the empty ChildrenCalls set. IsVisibleForMembers is left false, so a new CallGridView
 * does not match the default of a new Call.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class CallGridView
    {
        public CallGridView()
        {
            ChildrenCalls = new HashSet<CallGridView>();
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public short CategoryId { get; set; }
        public short PriorityId { get; set; }
        public short StatusId { get; set; }
        public int? AssignedToUserId { get; set; }
        public int CreatedByOrganisationId { get; set; }
        public int CreatedByUserId { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public string Description { get; set; }
        public short? IncludedInPatchVersionId { get; set; }
        public short? IncludedInVersionId { get; set; }
        public short? DetectedInFullVersionId { get; set; }
        public short? GboPriorityId { get; set; }
        public short? GboTypeId { get; set; }
        public string OldIxvonexRef { get; set; }
        public string RemarksLog { get; set; }
        /// <summary>
        /// MainCall and ChildrenCalls resolve to CallGridView rather than Call, so walking the
        /// parent chain from a grid row stays inside this type.
        /// </summary>
        public int? MainCallId { get; set; }
        public short? EnvironmentId { get; set; }
        public int? ChangeRequestId { get; set; }
        public bool IsVisibleForMembers { get; set; }

        public virtual Category Category { get; set; }
        public virtual Status Status { get; set; }
        public virtual Organisation Organisation { get; set; }
        /// <summary>
        /// AssignedToUser uses the derived CallApplicationUser, while CreatedBy is a plain User,
        /// matching how Call types the same two links.
        /// </summary>
        public virtual CallApplicationUser AssignedToUser { get; set; }
        public virtual Priority Priority { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual GboType GboType { get; set; }
        public virtual Version IncludedInPatchVersion { get; set; }
        public virtual Version DetectedInFullVersion { get; set; }
        public virtual Version IncludedInVersion { get; set; }
        public virtual GboPriority GboPriority { get; set; }
        public virtual Environment Environment { get; set; }
        public virtual ChangeRequest ChangeRequest { get; set; }
        public virtual CallGridView MainCall { get; set; }
        public virtual ICollection<CallGridView> ChildrenCalls { get; set; }
    }
}
