/*
 * A flat row with no navigation properties, in which each lookup id sits next to its already
 * resolved text. Examples are CategoryId with CategoryTitle, AssignedToUserId with
 * AssignedToUserName and MainCallId with MainCallTitle. Because nothing links back to the lookup
 * types, a renamed category or user appears only after the row is loaded again. There is no
 * constructor, so strings start null, numbers start at 0 and bools start false.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class CallGridView2
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string RemarksLog { get; set; }
        public short CategoryId { get; set; }
        public string CategoryTitle { get; set; }
        public short PriorityId { get; set; }
        public string PriorityTitle { get; set; }
        public short StatusId { get; set; }
        public string StatusTitle { get; set; }
        public int? AssignedToUserId { get; set; }
        public string AssignedToUserName { get; set; }
        public int CreatedByOrganisationId { get; set; }
        public string CreatedByOrganisationName { get; set; }
        public int CreatedByUserId { get; set; }
        public string CreatedByUserName { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public short? IncludedInPatchVersionId { get; set; }
        public short? IncludedInVersionId { get; set; }
        public short? DetectedInFullVersionId { get; set; }
        public short? GboPriorityId { get; set; }
        public short? GboTypeId { get; set; }
        public string OldIxvonexRef { get; set; }
        public int? MainCallId { get; set; }
        public string MainCallTitle { get; set; }
        public short? EnvironmentId { get; set; }
        public int? ChangeRequestId { get; set; }
        /// <summary>
        /// IsMainCall is a separate flag beside MainCallId, and this class does not derive one from
        /// the other, so both must be set together.
        /// </summary>
        public bool IsMainCall { get; set; }
        public bool IsVisibleForMembers { get; set; }
        public string TopList { get; set; }
        public string EnvironmentName { get; set; }
        public string IncludedInVersionFullNumber { get; set; }
        public string DetectedInFullVersionFullNumber { get; set; }
        public DateTime? ReviewAfter { get; set; }
        public int ZALSAVEXApplicationId { get; set; }
        public string ZALSAVEXApplicationName { get; set; }
        public string SolviviaCharacteristic { get; set; }
        public decimal? InternalBudget { get; set; }
        public string InternalCommentSupplier { get; set; }
        /// <summary>
        /// Nullable, so any sort on it needs a rule for rows that have no order.
        /// </summary>
        public short? StatusOrder { get; set; }
        public int? AssignedToOrganisationId { get; set; }
        public string AssignedToOrganisationName { get; set; }
        public DateTime? SLAUpdatedOnAt { get; set; }
        public byte? VNABSLAStatusByte { get; set; }
        /// <summary>
        /// Unlike on Call, the lead times here are nullable and come with percentage and
        /// hours-guideline values that Call does not store. Lead times are in seconds and
        /// guidelines in hours, so comparing them needs a conversion: 5400 seconds is 1.5 hours.
        /// </summary>
        public int? VNABSLALeadTimeSeconds { get; set; }
        public int? VNABSLAPercentage { get; set; }
        public int? VNABSLAHoursGuideline { get; set; }
        public int? SolviviaSLALeadTimeSeconds { get; set; }
        public int? SolviviaSLAHoursGuideline { get; set; }
        public int? SolviviaSLAPercentage { get; set; }
        public byte? SolviviaSLAStatusByte { get; set; }
    }
}
