/*
 * Records one timed result for an environment operation. It holds ElapsedTime, a creation time and
 * optional ErrorLog text, and it links to both the environment and the operation.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class EnvironmentLog
    {
        public int Id { get; set; }
        public short EnvironmentId { get; set; }
        public int ElapsedTime { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// This row carries its own EnvironmentId beside the operation's, and nothing here keeps
        /// the two equal.
        /// </summary>
        public int EnvironmentLogOperationId { get; set; }
        public string ErrorLog { get; set; }

        public virtual Environment Environment { get; set; }
        public virtual EnvironmentLogOperation EnvironmentLogOperation { get; set; }
    }
}
