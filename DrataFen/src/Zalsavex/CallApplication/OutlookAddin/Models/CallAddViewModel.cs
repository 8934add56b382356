namespace Zalsavex.CallApplication.OutlookAddin.Models
{
    /// <summary>
    /// A new melding as sent to the service. The ids of category, subcategory, status, source,
    /// priority, environment and version are short, as in the model.
    /// </summary>
    public class CallAddViewModel
    {
        public int ZALSAVEXApplicationId { get; set; }
        public short? EnvironmentId { get; set; }
        public string Title { get; set; }
        public bool IsVisibleForMembers { get; set; }
        public short CategoryId { get; set; }
        public short? SubCategoryId { get; set; }
        public short StatusId { get; set; }
        public int? AssignedToUserId { get; set; }
        public int CreatedByUserId { get; set; }
        public short SourceId { get; set; }
        public short PriorityId { get; set; }
        public string Description { get; set; }
        public short? DetectedInFullVersionId { get; set; }
        public string InternalCommentZALSAVEX { get; set; }
        public string InternalCommentZALSAVEXSolvivia { get; set; }
    }
}
