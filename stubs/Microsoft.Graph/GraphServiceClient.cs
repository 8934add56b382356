// Stand-in for Microsoft.Graph (Graph SDK v4): the client, the authentication contract and the request
// builders the Teams library calls. Builders only compose the Graph v1.0 url; requests send it.
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class GraphServiceClient
    {
        /// <summary>
        /// Every GraphServiceClient here sends through this one static HttpClient. In the SDK, each
        /// client sends through its own HttpProvider.
        /// </summary>
        internal static readonly HttpClient HttpClient = new HttpClient();

        public GraphServiceClient(IAuthenticationProvider authenticationProvider)
        {
            AuthenticationProvider = authenticationProvider;
        }

        internal IAuthenticationProvider AuthenticationProvider { get; }

        public string BaseUrl { get; set; } = "https://graph.microsoft.com/v1.0";

        public UserRequestBuilder Me => new UserRequestBuilder(this, BaseUrl + "/me");

        public RequestBuilderIndex<TeamRequestBuilder> Teams => new RequestBuilderIndex<TeamRequestBuilder>(id => new TeamRequestBuilder(this, BaseUrl + "/teams/" + Uri.EscapeDataString(id)));

        public RequestBuilderIndex<DriveRequestBuilder> Drives => new RequestBuilderIndex<DriveRequestBuilder>(id => new DriveRequestBuilder(this, BaseUrl + "/drives/" + Uri.EscapeDataString(id)));

        public CollectionRequestBuilder<Organization> Organization => new CollectionRequestBuilder<Organization>(this, BaseUrl + "/organization");
    }

    public class RequestBuilderIndex<T>
    {
        private readonly Func<string, T> create;

        internal RequestBuilderIndex(Func<string, T> create)
        {
            this.create = create;
        }

        public T this[string id] => create(id);
    }

    public class BaseRequestBuilder
    {
        internal BaseRequestBuilder(GraphServiceClient client, string url)
        {
            Client = client;
            Url = url;
        }

        internal GraphServiceClient Client { get; }

        internal string Url { get; }
    }

    public class EntityRequestBuilder<T> : BaseRequestBuilder
    {
        internal EntityRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public EntityRequest<T> Request() => new EntityRequest<T>(Client, Url);
    }

    public class CollectionRequestBuilder<T> : BaseRequestBuilder
    {
        internal CollectionRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public CollectionRequest<T> Request() => new CollectionRequest<T>(Client, Url);
    }

    public class UserRequestBuilder : EntityRequestBuilder<User>
    {
        internal UserRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public CollectionRequestBuilder<Team> JoinedTeams => new CollectionRequestBuilder<Team>(Client, Url + "/joinedTeams");
    }

    public class TeamRequestBuilder : BaseRequestBuilder
    {
        internal TeamRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public ChannelsRequestBuilder Channels => new ChannelsRequestBuilder(Client, Url + "/channels");

        public EntityRequestBuilder<Channel> PrimaryChannel => new EntityRequestBuilder<Channel>(Client, Url + "/primaryChannel");
    }

    public class ChannelsRequestBuilder : CollectionRequestBuilder<Channel>
    {
        internal ChannelsRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public ChannelRequestBuilder this[string id] => new ChannelRequestBuilder(Client, Url + "/" + Uri.EscapeDataString(id));
    }

    public class ChannelRequestBuilder : BaseRequestBuilder
    {
        internal ChannelRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public EntityRequestBuilder<DriveItem> FilesFolder => new EntityRequestBuilder<DriveItem>(Client, Url + "/filesFolder");

        public CollectionRequestBuilder<ChatMessage> Messages => new CollectionRequestBuilder<ChatMessage>(Client, Url + "/messages");
    }

    public class DriveRequestBuilder : BaseRequestBuilder
    {
        internal DriveRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public RequestBuilderIndex<DriveItemRequestBuilder> Items => new RequestBuilderIndex<DriveItemRequestBuilder>(id => new DriveItemRequestBuilder(Client, Url + "/items/" + Uri.EscapeDataString(id)));
    }

    public class DriveItemRequestBuilder : BaseRequestBuilder
    {
        internal DriveItemRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public CollectionRequestBuilder<DriveItem> Children => new CollectionRequestBuilder<DriveItem>(Client, Url + "/children");

        public ContentRequestBuilder Content => new ContentRequestBuilder(Client, Url + "/content");

        /// <summary>
        /// Addresses a path below this item, as /items/{id}:/{path}:.
        /// </summary>
        public DriveItemRequestBuilder ItemWithPath(string path) => new DriveItemRequestBuilder(Client, Url + ":/" + string.Join("/", path.Split('/').Select(Uri.EscapeDataString)) + ":");

        public UploadSessionRequestBuilder CreateUploadSession(DriveItemUploadableProperties item) => new UploadSessionRequestBuilder(Client, Url + "/createUploadSession", item);
    }

    public class ContentRequestBuilder : BaseRequestBuilder
    {
        internal ContentRequestBuilder(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public ContentRequest Request() => new ContentRequest(Client, Url);
    }

    public class UploadSessionRequestBuilder : BaseRequestBuilder
    {
        private readonly DriveItemUploadableProperties item;

        internal UploadSessionRequestBuilder(GraphServiceClient client, string url, DriveItemUploadableProperties item) : base(client, url)
        {
            this.item = item;
        }

        public UploadSessionRequest Request() => new UploadSessionRequest(Client, Url, item);
    }
}
