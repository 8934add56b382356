/*
 * Links one call to one document by id, so a document can attach to many calls and a call can hold
 * many documents.
 */
namespace Zalsavex.CallApplication.Model
{
    public class CallDocument
    {
        public int Id { get; set; }
        public int CallId { get; set; }
        public int DocumentId { get; set; }
        public byte[] RowVersion { get; set; }

        public virtual Call Call { get; set; }
        public virtual Document Document { get; set; }
    }
}
