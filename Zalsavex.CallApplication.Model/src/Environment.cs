/*
 * Describes an environment by its name, data set, three URLs, version, visibility flags and
 * monitoring settings. It also holds the calls, history and grid rows, settings, log operations
 * and logs tied to it. The constructor creates all seven collections empty. IsActive,
 * IsMonitorEnabled and every visibility flag are plain bools, so a new Environment starts with all
 * of them false until they are set.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Environment
    {
        public Environment()
        {
            CallHistoryOldCalls = new HashSet<CallHistoryOld>();
            Calls = new HashSet<Call>();
            CallGridViews = new HashSet<CallGridView>();
            CallHistory = new HashSet<CallHistoryCall>();
            EnvironmentSettings = new HashSet<EnvironmentSetting>();
            EnvironmentLogs = new HashSet<EnvironmentLog>();
            EnvironmentLogOperations = new HashSet<EnvironmentLogOperation>();
        }

        public short Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public string DataSet { get; set; }
        public string WsdlUrl { get; set; }
        public string GuiUrl { get; set; }
        public string DocumentationUrl { get; set; }
        /// <summary>
        /// A required short paired with Version, so every environment refers to one version.
        /// </summary>
        public short VersionId { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        public bool IsVisibleForMembers { get; set; }
        public int ZALSAVEXApplicationId { get; set; }
        /// <summary>
        /// The seven IsVisibleFor flags after IsVisibleForMembers are independent, and nothing here
        /// makes one imply another.
        /// </summary>
        public bool IsVisibleForZALSAVEX { get; set; }
        public bool IsVisibleForZALSAVEXMemberBroker { get; set; }
        public bool IsVisibleForZALSAVEXMemberInsurer { get; set; }
        public bool IsVisibleForZALSAVEXMemberExpert { get; set; }
        public bool IsVisibleForNonZALSAVEXMemberBroker { get; set; }
        public bool IsVisibleForNonZALSAVEXMemberInsurer { get; set; }
        public bool IsVisibleForCalmeNex { get; set; }
        public bool IsMonitorEnabled { get; set; }
        /// <summary>
        /// Each alert kind keeps its recipients as one string. This class neither splits nor checks
        /// it, so the separator is whatever writers store.
        /// </summary>
        public string MonitorAlertOutOfAirRecipientEmailAddresses { get; set; }
        public string MonitorAlertSlowRecipientEmailAddresses { get; set; }

        public virtual ICollection<CallHistoryOld> CallHistoryOldCalls { get; set; }
        public virtual ICollection<Call> Calls { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual Version Version { get; set; }
        public virtual ICollection<CallGridView> CallGridViews { get; set; }
        public virtual ICollection<CallHistoryCall> CallHistory { get; set; }
        public virtual ICollection<EnvironmentSetting> EnvironmentSettings { get; set; }
        public virtual ICollection<EnvironmentLog> EnvironmentLogs { get; set; }
        public virtual ICollection<EnvironmentLogOperation> EnvironmentLogOperations { get; set; }
        public virtual ZALSAVEXApplication ZALSAVEXApplication { get; set; }
    }
}
