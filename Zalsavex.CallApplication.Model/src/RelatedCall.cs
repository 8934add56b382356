/*
 * Links two calls through CallId and RelatedCallId, with Call and CallAsRelated as their
 * navigations, plus audit fields. Nothing here stops both ids being equal or the same pair being
 * recorded twice.
 */
using System;

namespace Zalsavex.CallApplication.Model
{
    public class RelatedCall
    {
        public int Id { get; set; }
        public int CallId { get; set; }
        public int RelatedCallId { get; set; }
        public System.DateTime CreatedOnAt { get; set; }
        public System.DateTime ModifiedOnAt { get; set; }
        public int CreatedByUserId { get; set; }
        public int ModifiedByUserId { get; set; }
        public byte[] RowVersion { get; set; }
        public virtual Call Call { get; set; }
        public virtual Call CallAsRelated { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
    }
}
