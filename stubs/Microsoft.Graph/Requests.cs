// Stand-in for Microsoft.Graph (Graph SDK v4): the requests. Each one is authenticated by the client's
// IAuthenticationProvider, sent with one shared HttpClient and mapped with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Microsoft.Graph
{
    /// <summary>
    /// Carries only a message holding the status and the reply body. The SDK's ServiceException
    /// also exposes StatusCode and the parsed Error.
    /// </summary>
    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message)
        {
        }
    }

    public class BaseRequest
    {
        private readonly GraphServiceClient client;
        private readonly string url;
        private string query = "";

        internal BaseRequest(GraphServiceClient client, string url)
        {
            this.client = client;
            this.url = url;
        }

        /// <summary>
        /// Turns x => x.Id or x => new { x.Id, x.Name } into $select=id,name.
        /// </summary>
        internal void AddSelect(LambdaExpression selectExpression)
        {
            var body = selectExpression.Body is UnaryExpression convert ? convert.Operand : selectExpression.Body;
            var members = body is NewExpression anonymous ? anonymous.Arguments : (IEnumerable<Expression>)new[] { body };
            query = "?$select=" + string.Join(",", members.Cast<MemberExpression>().Select(m => Json.Name(m.Member.Name)));
        }

        internal async Task<T> SendAsync<T>(HttpMethod method, HttpContent content)
        {
            var request = new HttpRequestMessage(method, url + query) { Content = content };
            await client.AuthenticationProvider.AuthenticateRequestAsync(request);
            return await Json.ReadAsync<T>(await GraphServiceClient.HttpClient.SendAsync(request));
        }
    }

    public class EntityRequest<T> : BaseRequest
    {
        internal EntityRequest(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public EntityRequest<T> Select(Expression<Func<T, object>> selectExpression)
        {
            AddSelect(selectExpression);
            return this;
        }

        public Task<T> GetAsync() => SendAsync<T>(HttpMethod.Get, null);
    }

    public class CollectionRequest<T> : BaseRequest
    {
        internal CollectionRequest(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public CollectionRequest<T> Select(Expression<Func<T, object>> selectExpression)
        {
            AddSelect(selectExpression);
            return this;
        }

        public async Task<IList<T>> GetAsync() => (await SendAsync<CollectionResponse<T>>(HttpMethod.Get, null)).Value;

        public Task<T> AddAsync(T item) => SendAsync<T>(HttpMethod.Post, Json.Content(item));
    }

    public class ContentRequest : BaseRequest
    {
        internal ContentRequest(GraphServiceClient client, string url) : base(client, url)
        {
        }

        public Task<T> PutAsync<T>(Stream content) => SendAsync<T>(HttpMethod.Put, new StreamContent(content));
    }

    public class UploadSessionRequest : BaseRequest
    {
        private readonly DriveItemUploadableProperties item;

        internal UploadSessionRequest(GraphServiceClient client, string url, DriveItemUploadableProperties item) : base(client, url)
        {
            this.item = item;
        }

        public Task<UploadSession> PostAsync() => SendAsync<UploadSession>(HttpMethod.Post, Json.Content(new { item }));
    }

    internal class CollectionResponse<T>
    {
        public IList<T> Value { get; set; }
    }

    internal static class Json
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter(new CamelCaseNamingStrategy()) }
        };

        internal static string Name(string member) => new CamelCaseNamingStrategy().GetPropertyName(member, false);

        internal static HttpContent Content(object value) => new StringContent(JsonConvert.SerializeObject(value, Settings), Encoding.UTF8, "application/json");

        /// <summary>
        /// Reads the reply as T; an error status becomes a ServiceException carrying the service's error.
        /// </summary>
        internal static async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            using (response)
            {
                string body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new ServiceException($"{(int)response.StatusCode} {response.StatusCode}: {body}");
                }
                return JsonConvert.DeserializeObject<T>(body, Settings);
            }
        }
    }
}
