/*
 * Defines an operation for an environment. It holds a title and name, an optional threshold and
 * technical id, a category number, and web-service endpoint, action and credential strings. The
 * EnvironmentLogs recorded for it start as an empty set.
 */
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class EnvironmentLogOperation
    {
        public EnvironmentLogOperation()
        {
            EnvironmentLogs = new HashSet<EnvironmentLog>();
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Null means no threshold value is stored; this class does not fix the unit.
        /// </summary>
        public int? Threshold { get; set; }
        public short EnvironmentId { get; set; }
        public byte[] RowVersion { get; set; }
        public int EnvironmentLogOperationCategoryInt { get; set; }
        public int? TechnicalIdToRetrieve { get; set; }
        public string WebServiceEndpoint { get; set; }
        public string WebServiceUserCredentials { get; set; }
        public string WebServiceUserPassword { get; set; }
        public string WebServiceAction { get; set; }

        public virtual Environment Environment { get; set; }
        public virtual ICollection<EnvironmentLog> EnvironmentLogs { get; set; }
    }
}
