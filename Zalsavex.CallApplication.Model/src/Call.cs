/*
 * Defines the call record that the rest of the model points to. It holds scalar columns for the
 * title, classification ids, versions, budget, comments, audit stamps and SLA figures, and
 * navigation properties to the lookup and user types. Each classification appears twice, once as a
 * short or int id and once as a reference object, and nothing in this class keeps the two in step,
 * so code that changes one must also update the other. The constructor creates every collection as
 * an empty HashSet and sets IsVisibleForMembers to true. A new call therefore starts visible and
 * can take children, documents and history rows without null checks.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Call
    {
        public Call()
        {
            IsVisibleForMembers = true;
            CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            CallHistoryOldMainCalls = new HashSet<CallHistoryOld>();
            ChildrenCalls = new HashSet<Call>();
            CallDocuments = new HashSet<CallDocument>();
            CallUserNotifications = new HashSet<CallUserNotification>();
            CallHistory = new HashSet<CallHistoryCall>();
            CallHistories1 = new HashSet<CallHistoryCall>();
            RelatedCallsAsParent = new HashSet<RelatedCall>();
            RelatedCalls = new HashSet<RelatedCall>();
            Notifications = new HashSet<Notification>();
        }

        /// <summary>
        /// Computed on every read and never stored. For Id 42 and Title "Login fails" it returns
        /// "42 - Login fails", and a null Title gives "42 - ".
        /// </summary>
        public string FullTitle => $"{Id} - {Title}";
        public int Id { get; set; }
        public string Title { get; set; }
        public short StatusId { get; set; }
        public short? StoppedReasonId { get; set; }
        public short CategoryId { get; set; }
        public short? SubcategoryId { get; set; }
        public short? EnvironmentId { get; set; }
        public short SourceId { get; set; }
        public short PriorityId { get; set; }
        public string Description { get; set; }
        public short? DetectedInFullVersionId { get; set; }
        public short? IncludedInPatchVersionId { get; set; }
        public short? IncludedInVersionId { get; set; }
        public short? GboTypeId { get; set; }
        public short? GboPriorityId { get; set; }
        public string RemarksLog { get; set; }
        /// <summary>
        /// Nullable link to another call, paired with the MainCall reference. ChildrenCalls is
        /// typed for the opposite direction.
        /// </summary>
        public int? MainCallId { get; set; }
        public int? AssignedToUserId { get; set; }
        public int? ApplicationImpactInt { get; set; }
        public decimal? InternalBudget { get; set; }
        public string InternalCommentSupplier { get; set; }
        public string InternalCommentZALSAVEX { get; set; }
        public int? ChangeRequestId { get; set; }
        /// <summary>
        /// The audit dates and user and organisation ids are not nullable, so a freshly built Call
        /// holds DateTime.MinValue and 0 here until a caller sets them.
        /// </summary>
        public DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public int CreatedByOrganisationId { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        /// <summary>
        /// Left null by the constructor, and this class never sets or compares it.
        /// </summary>
        public byte[] RowVersion { get; set; }
        public string CustomReferenceNumber { get; set; }
        public string OldIxvonexRef { get; set; }
        public string TopList { get; set; }
        public int? OldIxvonexCallNumber { get; set; }
        public bool IsVisibleForMembers { get; set; }
        public string SolviviaCharacteristic { get; set; }
        public DateTime? ReviewAfter { get; set; }
        public int ZALSAVEXApplicationId { get; set; }
        public string InternalCommentZALSAVEXSolvivia { get; set; }
        public DateTime? AssignedToGboOnAt { get; set; }
        public DateTime? SLAUpdatedOnAt { get; set; }
        /// <summary>
        /// Each SLA group pairs a nullable status byte with a non-nullable lead time in seconds. An
        /// unset lead time therefore reads as 0 rather than null, and a value of 7200 means two
        /// hours.
        /// </summary>
        public byte? VNABSLAStatusByte { get; set; }
        public int VNABSLALeadTimeSeconds { get; set; }
        public byte? SolviviaSLAStatusByte { get; set; }
        public int SolviviaSLALeadTimeSeconds { get; set; }

        /// <summary>
        /// CallHistoryOld refers to a Call twice, through HistoryOfCallOld and MainCall, and Call
        /// carries one collection of that type for each. CallHistory and CallHistories1 likewise
        /// hold CallHistoryCall, which also has two Call references.
        /// </summary>
        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldMainCalls { get; set; }
        public virtual ICollection<Call> ChildrenCalls { get; set; }
        public virtual Call MainCall { get; set; }
        public virtual Category Category { get; set; }
        public virtual ChangeRequest ChangeRequest { get; set; }
        public virtual ICollection<CallDocument> CallDocuments { get; set; }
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
        /// <summary>
        /// Typed as CallApplicationUser, while CreatedBy and ModifiedBy use the base User type. The
        /// assignee's organisation id and Windows name are therefore reachable here without a cast.
        /// </summary>
        public virtual CallApplicationUser AssignedToUser { get; set; }
        public virtual Version DetectedInFullVersion { get; set; }
        public virtual Version IncludedInPatchVersion { get; set; }
        public virtual Version IncludedInVersion { get; set; }
        public virtual GboPriority GboPriority { get; set; }
        public virtual ICollection<CallUserNotification> CallUserNotifications { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistory { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistories1 { get; set; }
        /// <summary>
        /// Sits alongside CreatedBy but is typed as the derived CallApplicationUser.
        /// </summary>
        public virtual CallApplicationUser CreatedByCallApplicationUser { get; set; }
        public virtual ZALSAVEXApplication ZALSAVEXApplication { get; set; }
        public virtual ICollection<RelatedCall> RelatedCallsAsParent { get; set; }
        public virtual ICollection<RelatedCall> RelatedCalls { get; set; }
        public virtual ICollection<Notification> Notifications { get; set; }
    }
}
