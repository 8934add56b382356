/*
 * A timed message with text, a start and an end time, two integer-coded kinds and an optional link
 * to a call. Because there is no constructor, Call, CreatedBy and ModifiedBy start out null.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class Notification
    {
        public short Id { get; set; }
        public string Text { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        /// <summary>
        /// TypeInt and TargetAudienceTypeInt are raw ints, and this class maps neither to named
        /// values.
        /// </summary>
        public int TypeInt { get; set; }
        public System.DateTime StartDateTime { get; set; }
        public System.DateTime EndDateTime { get; set; }
        public int TargetAudienceTypeInt { get; set; }
        /// <summary>
        /// A null CallId means the message is tied to no call. Nothing here keeps CallId and Call
        /// in step.
        /// </summary>
        public Nullable<int> CallId { get; set; }
        public virtual Call Call { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
    }
}
