/*
 * Holds a file's name and its raw bytes in Data, together with its type, an internal flag and
 * audit fields. CallDocuments lists the links to calls and starts empty.
 */
using System;
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class Document
    {
        public Document()
        {
            CallDocuments = new HashSet<CallDocument>();
        }

        public int Id { get; set; }
        public string FileName { get; set; }
        public int? ModifiedByUserId { get; set; }
        public DateTime ModifiedOnAt { get; set; }
        /// <summary>
        /// The creator and modifier ids are nullable here, unlike on Call, so CreatedBy and
        /// ModifiedBy may be absent.
        /// </summary>
        public int? CreatedByUserId { get; set; }
        public DateTime CreatedOnAt { get; set; }
        public byte[] Data { get; set; }
        public byte[] RowVersion { get; set; }
        public int DocumentTypeId { get; set; }
        public bool IsInternal { get; set; }

        public virtual ICollection<CallDocument> CallDocuments { get; set; }
        public virtual User CreatedBy { get; set; }
        public virtual User ModifiedBy { get; set; }
        public virtual DocumentType DocumentType { get; set; }
    }
}
