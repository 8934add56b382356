// Stand-in for Microsoft.Graph (Graph SDK v4): the resource types, with only the properties the Teams
// library reads or sends. Properties the service returns beyond these land in AdditionalData.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Microsoft.Graph
{
    public class Entity
    {
        public string Id { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }

    public class User : Entity
    {
        public string DisplayName { get; set; }

        public string Mail { get; set; }

        public string UserType { get; set; }
    }

    public class Organization : Entity
    {
        public string DisplayName { get; set; }
    }

    public enum TeamVisibilityType
    {
        Private,
        Public,
        HiddenMembership,
        UnknownFutureValue
    }

    public class Team : Entity
    {
        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string WebUrl { get; set; }

        public bool? IsArchived { get; set; }

        public TeamVisibilityType? Visibility { get; set; }
    }

    public enum ChannelMembershipType
    {
        Standard,
        Private,
        Shared,
        UnknownFutureValue
    }

    public class Channel : Entity
    {
        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string Email { get; set; }

        public string WebUrl { get; set; }

        public ChannelMembershipType? MembershipType { get; set; }
    }

    public class DriveItem : Entity
    {
        public string Name { get; set; }

        public string WebUrl { get; set; }

        public ItemReference ParentReference { get; set; }

        public Folder Folder { get; set; }
    }

    public class ItemReference
    {
        public string DriveId { get; set; }
    }

    /// <summary>
    /// Empty here, so fields of the folder facet such as childCount are dropped when read. The
    /// SDK's Folder has ChildCount. Here only whether DriveItem.Folder is null tells anything.
    /// </summary>
    public class Folder
    {
    }

    public class DriveItemUploadableProperties
    {
        [JsonProperty("@odata.type")]
        public string ODataType { get; set; }

        [JsonExtensionData]
        public IDictionary<string, object> AdditionalData { get; set; }
    }

    public class UploadSession
    {
        public string UploadUrl { get; set; }
    }

    public enum BodyType
    {
        Text,
        Html
    }

    public class ItemBody
    {
        public BodyType? ContentType { get; set; }

        public string Content { get; set; }
    }

    public class ChatMessage : Entity
    {
        public string Subject { get; set; }

        public ItemBody Body { get; set; }

        public IEnumerable<ChatMessageAttachment> Attachments { get; set; }

        public IChatMessageHostedContentsCollectionPage HostedContents { get; set; }

        public string WebUrl { get; set; }
    }

    public class ChatMessageAttachment
    {
        public string Id { get; set; }

        public string ContentType { get; set; }

        public string ContentUrl { get; set; }

        public string Content { get; set; }

        public string Name { get; set; }

        public string ThumbnailUrl { get; set; }
    }

    public class ChatMessageHostedContent : Entity
    {
        public byte[] ContentBytes { get; set; }

        public string ContentType { get; set; }
    }

    public interface IChatMessageHostedContentsCollectionPage : IList<ChatMessageHostedContent>
    {
    }

    public class ChatMessageHostedContentsCollectionPage : List<ChatMessageHostedContent>, IChatMessageHostedContentsCollectionPage
    {
    }
}
