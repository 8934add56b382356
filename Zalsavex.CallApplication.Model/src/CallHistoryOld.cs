/*
 * Mirrors most Call columns as a history row, but makes StatusId, SourceId, CategoryId and
 * PriorityId nullable although Call requires them. It adds a TsBugNumber column that Call lacks,
 * and it lacks Call's SLA, review and application fields. It has no constructor and no
 * collections, so a new instance holds nulls and zeros until it is filled in. CallId with
 * HistoryOfCallOld names the recorded call, and MainCallId with MainCall names a second one.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class CallHistoryOld
    {
        public int Id { get; set; }
        public int CallId { get; set; }
        public string Title { get; set; }
        public short? StatusId { get; set; }
        public short? StoppedReasonId { get; set; }
        public short? CategoryId { get; set; }
        public short? SubcategoryId { get; set; }
        public short? EnvironmentId { get; set; }
        public short? SourceId { get; set; }
        public short? PriorityId { get; set; }
        public string Description { get; set; }
        public short? DetectedInFullVersionId { get; set; }
        public short? IncludedInPatchVersionId { get; set; }
        public short? IncludedInVersionId { get; set; }
        public short? GboTypeId { get; set; }
        public short? GboPriorityId { get; set; }
        public int? MainCallId { get; set; }
        public int? AssignedToUserId { get; set; }
        public int? ApplicationImpactInt { get; set; }
        public decimal? InternalBudget { get; set; }
        public string InternalCommentSupplier { get; set; }
        public string InternalCommentZALSAVEX { get; set; }
        public int? ChangeRequestId { get; set; }
        public string TsBugNumber { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        /// <summary>
        /// Nullable here although Call requires it, so a history row can exist without a creating
        /// organisation.
        /// </summary>
        public int? CreatedByOrganisationId { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        public string CustomReferenceNumber { get; set; }
        public string OldIxvonexRef { get; set; }
        public string TopList { get; set; }
        /// <summary>
        /// bool? here, while Call uses a bool that defaults to true, so turning a null from this
        /// row into Call's value needs an explicit choice.
        /// </summary>
        public bool? IsVisibleForMembers { get; set; }

        public virtual Call HistoryOfCallOld { get; set; }
        public virtual Call MainCall { get; set; }
        public virtual Category Category { get; set; }
        public virtual ChangeRequest ChangeRequest { get; set; }
        public virtual Environment Environment { get; set; }
        public virtual GboType GboType { get; set; }
        public virtual Organisation Organisation { get; set; }
        public virtual Priority Priority { get; set; }
        public virtual Reason StoppedReason { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual Source Source { get; set; }
        public virtual Status Status { get; set; }
        public virtual Subcategory Subcategory { get; set; }
        public virtual CallApplicationUser AssignedToUser { get; set; }
        public virtual Version DetectedInFullVersion { get; set; }
        public virtual Version IncludedInPatchVersion { get; set; }
        public virtual Version IncludedInVersion { get; set; }
        public virtual GboPriority GboPriority { get; set; }
    }
}
