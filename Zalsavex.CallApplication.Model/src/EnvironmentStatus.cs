/*
 * Holds the monitoring state of one environment as plain values: an id and name, activity and
 * status-indication flags, two nullable From/Till windows for disabling the monitor and its
 * notifications, a list of error logs and two alert recipient strings. Every property reads and
 * writes its private field directly, with no checks or derived values, so the class only carries
 * data between other code.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class EnvironmentStatus
    {
        private short environmentId;


        private string environmentName;

        private bool isEnvironmentActive;

        private bool isOnlineStatusIndication;

        private bool isSlowStatusIndication;

        private bool isLogOperationError;

        /// <summary>
        /// Each From/Till pair is nullable and stored as given, without comparing From and Till; on
        /// a new instance all four are null.
        /// </summary>
        private DateTime? disableMonitorNotificationsFrom;

        private DateTime? disableMonitorNotificationsTill;

        private DateTime? disableMonitorFrom;


        private DateTime? disableMonitorTill;


        /// <summary>
        /// Stored on its own; nothing in this class computes it from disableMonitorFrom or
        /// disableMonitorTill.
        /// </summary>
        private bool isMonitorDisabled;


        /// <summary>
        /// Starts as an empty List, so reading ErrorStatusIndicationEnvironmentLogs on a new
        /// instance gives an empty sequence rather than null; the setter accepts any value,
        /// including null, and replaces the list.
        /// </summary>
        private IEnumerable<EnvironmentLog> errorStatusIndicationEnvironmentLogs = new List<EnvironmentLog>();


        private string monitorAlertOutOfAirRecipientEmailAddresses;


        private string monitorAlertSlowRecipientEmailAddresses;

        /// <summary>
        /// Leaves every field at its default: id 0, all flags false, and the name, dates and
        /// recipient strings null.
        /// </summary>
        public EnvironmentStatus()
        {
        }

        public short EnvironmentId { get => environmentId; set => environmentId = value; }
        public string EnvironmentName { get => environmentName; set => environmentName = value; }
        public bool IsEnvironmentActive { get => isEnvironmentActive; set => isEnvironmentActive = value; }
        public DateTime? DisableMonitorNotificationsFrom { get => disableMonitorNotificationsFrom; set => disableMonitorNotificationsFrom = value; }
        public DateTime? DisableMonitorNotificationsTill { get => disableMonitorNotificationsTill; set => disableMonitorNotificationsTill = value; }
        public DateTime? DisableMonitorFrom { get => disableMonitorFrom; set => disableMonitorFrom = value; }
     
        public DateTime? DisableMonitorTill { get => disableMonitorTill; set => disableMonitorTill = value; }
        public bool IsMonitorDisabled { get => isMonitorDisabled; set => isMonitorDisabled = value; }
        public bool IsOnlineStatusIndication { get => isOnlineStatusIndication; set => isOnlineStatusIndication = value; }
        public bool IsSlowStatusIndication { get => isSlowStatusIndication; set => isSlowStatusIndication = value; }
        public bool IsLogOperationError { get => isLogOperationError; set => isLogOperationError = value; }

        public IEnumerable<EnvironmentLog> ErrorStatusIndicationEnvironmentLogs
        {
            get => errorStatusIndicationEnvironmentLogs;
            set => errorStatusIndicationEnvironmentLogs = value;
        }

        public string MonitorAlertOutOfAirRecipientEmailAddresses { get => monitorAlertOutOfAirRecipientEmailAddresses; set => monitorAlertOutOfAirRecipientEmailAddresses = value; }
        public string MonitorAlertSlowRecipientEmailAddresses { get => monitorAlertSlowRecipientEmailAddresses; set => monitorAlertSlowRecipientEmailAddresses = value; }
    }
}
