/*
 * A release version record with a description, test and production delivery dates, an active flag,
 * a full number, an integer type and an owning application id. The constructor creates empty
 * HashSets for the calls, call-history rows, grid rows and environments tied to this version. It
 * also creates two plain Lists of other versions. Inside this namespace the name Version binds to
 * this class, not to System.Version from the using directive, so those lists hold this type.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Version
    {
        public Version()
        {
            this.CallHistoryOldCallsDetectedInVersion = new HashSet<CallHistoryOld>();
            this.CallHistoryOldCallsIncludedInPatchVersion = new HashSet<CallHistoryOld>();
            this.CallHistoryOldCallsIncludedInVersion = new HashSet<CallHistoryOld>();
            this.CallsDetectedInFullVersion = new HashSet<Call>();
            this.CallsIncludedInPatchVersion = new HashSet<Call>();
            this.CallsIncludedInVersion = new HashSet<Call>();
            this.Environments = new HashSet<Environment>();
            this.CallGridViewsIncludedInPatchVersion = new HashSet<CallGridView>();
            this.CallGridViewsDetectedInFullVersion = new HashSet<CallGridView>();
            this.CallGridViews = new HashSet<CallGridView>();

            // These two are Lists, not HashSets, so they keep insertion order and allow the same
            // version to appear more than once. They are also declared without virtual, unlike the
            // other collections.
            this.IncludedInVersions = new List<Version>();
            this.DetectedInVersions = new List<Version>();
        }

        public short Id { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Both delivery dates are nullable. Null means the version has not been delivered to that
        /// stage yet; the class does not require test delivery before production delivery.
        /// </summary>
        public Nullable<System.DateTime> DeliveredForTestOnAt { get; set; }
        public Nullable<System.DateTime> DeliveredForProductionOnAt { get; set; }
        /// <summary>
        /// IsActive is not set in the constructor, so a new Version starts inactive.
        /// </summary>
        public bool IsActive { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// FullNumber is free text. Nothing here parses it or ties it to Id or TypeInt.
        /// </summary>
        public string FullNumber { get; set; }
        /// <summary>
        /// TypeInt is a raw short with no mapping to named values in this class.
        /// </summary>
        public short TypeInt { get; set; }
        /// <summary>
        /// Required owner application, loaded through the ZALSAVEXApplication navigation.
        /// </summary>
        public int ZALSAVEXApplicationId { get; set; }

        /// <summary>
        /// IncludedInVersions and DetectedInVersions are built as empty Lists, but the setters can
        /// replace them with null. Code that reads them after an outside assignment should not
        /// assume they are non-null.
        /// </summary>
        public List<Version> IncludedInVersions { get; set; }
        public List<Version> DetectedInVersions { get; set; }

        public virtual ICollection<CallHistoryOld> CallHistoryOldCallsDetectedInVersion { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldCallsIncludedInPatchVersion { get; set; }
        public virtual ICollection<CallHistoryOld> CallHistoryOldCallsIncludedInVersion { get; set; }
        /// <summary>
        /// Calls are kept in three separate sets by the role this version plays for them: detected
        /// in full version, included in patch version, and included in version. The same call can
        /// appear in more than one set.
        /// </summary>
        public virtual ICollection<Call> CallsDetectedInFullVersion { get; set; }
        public virtual ICollection<Call> CallsIncludedInPatchVersion { get; set; }
        public virtual ICollection<Call> CallsIncludedInVersion { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual ICollection<Environment> Environments { get; set; }
        /// <summary>
        /// The grid-row collections follow the call roles above. CallGridViews itself has no role
        /// in its name.
        /// </summary>
        public virtual ICollection<CallGridView> CallGridViewsIncludedInPatchVersion { get; set; }
        public virtual ICollection<CallGridView> CallGridViewsDetectedInFullVersion { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
        /// <summary>
        /// ZALSAVEXApplication is not set by the constructor and starts null. ZALSAVEXApplicationId
        /// is not updated when it is set.
        /// </summary>
        public virtual ZALSAVEXApplication ZALSAVEXApplication { get; set; }
    }
}
