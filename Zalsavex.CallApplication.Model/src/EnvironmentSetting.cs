/*
 * Holds one environment's settings as plain properties: web service account names and password,
 * four endpoint addresses, GUI login details, and two optional time windows for switching off
 * monitoring and its notifications. There is no constructor or logic, so every string, the
 * RowVersion array and the Environment link start out null.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class EnvironmentSetting
    {
        public int Id { get; set; }
        /// <summary>
        /// EnvironmentId and the Environment navigation are separate values. Setting one does not
        /// update the other.
        /// </summary>
        public short EnvironmentId { get; set; }
        public string EabsWebserviceUserName { get; set; }
        public string EabsWebserviceOnbehalfUserName { get; set; }
        public string EabsWebserviceUserPassword { get; set; }
        public byte[] RowVersion { get; set; }
        public string EabsUserWebserviceEndpoint { get; set; }
        public string EabsClearingWebserviceEndpoint { get; set; }
        public string EabsPolicyRecordWebserviceEndpoint { get; set; }
        public string EabsClaimWebserviceEndpoint { get; set; }
        /// <summary>
        /// Each From/Till pair is two independent nullable values. The class does not check that
        /// From comes before Till, or that both are set together.
        /// </summary>
        public DateTime? DisableMonitorNotificationsFrom { get; set; }
        public DateTime? DisableMonitorNotificationsTill { get; set; }
        public string EabsGuiUserName { get; set; }
        public string EabsGuiUserPassword { get; set; }
        public DateTime? DisableMonitorFrom { get; set; }
        public DateTime? DisableMonitorTill { get; set; }
        public virtual Environment Environment { get; set; }
    }
}
