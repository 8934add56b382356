/*
 * Describes a file type by extension and MIME type and lists the documents of that type. IsAllowed
 * starts false until it is set.
 */
using System.Collections.Generic;

namespace Zalsavex.CallApplication.Model
{
    public class DocumentType
    {
        public DocumentType()
        {
            Documents = new HashSet<Document>();
        }

        public int Id { get; set; }
        public string Description { get; set; }
        public string Extension { get; set; }
        public string MimeType { get; set; }
        public byte[] RowVersion { get; set; }
        public bool IsAllowed { get; set; }

        public virtual ICollection<Document> Documents { get; set; }
    }
}
