using DrataFen.Config;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Zalsavex.CallApplication.Model;
using Zalsavex.CallApplication.OutlookAddin.Models;

namespace Zalsavex.CallApplication.OutlookAddin.Classes
{
    /// <summary>
    /// Client of the Meldingensysteem REST service at ApplicationConfig.BaseUrl. Every request
    /// carries the bearer token given to the constructor. The lookups throw when the service
    /// fails; their callers catch it.
    /// </summary>
    public class HttpHelper
    {
        internal static readonly HttpClient Client = new HttpClient();

        private readonly string accessToken;

        public HttpHelper(string accessToken)
        {
            this.accessToken = accessToken;
        }

        /// <summary>
        /// True when the service accepts the token. Runs on the UI thread, so it waits at most
        /// five seconds, and it never throws.
        /// </summary>
        public bool SetCanConnect()
        {
            try
            {
                using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5)))
                using (var response = Client.SendAsync(Request(HttpMethod.Get, "api/users/me"), timeout.Token).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public async Task<IEnumerable<ZALSAVEXApplication>> GetZalsavexApplicationsAsync()
        {
            return await GetAsync<List<ZALSAVEXApplication>>("api/applications").ConfigureAwait(false);
        }

        public async Task<IEnumerable<Model.Environment>> GetEnvironmentsAsync(int zalsavexApplicationId)
        {
            return await GetAsync<List<Model.Environment>>($"api/applications/{zalsavexApplicationId}/environments").ConfigureAwait(false);
        }

        /// <summary>
        /// A null id means no filter on it.
        /// </summary>
        public async Task<IEnumerable<Model.Version>> GetVersionsAsync(int? zalsavexApplicationId, int? environmentId)
        {
            return await GetAsync<List<Model.Version>>($"api/versions?applicationId={zalsavexApplicationId}&environmentId={environmentId}").ConfigureAwait(false);
        }

        /// <summary>
        /// Priorities allowed for the category.
        /// </summary>
        public async Task<IEnumerable<Priority>> GetPrioritiesAsync(int categoryId)
        {
            return await GetAsync<List<Priority>>($"api/categories/{categoryId}/priorities").ConfigureAwait(false);
        }

        public async Task<IEnumerable<Category>> GetCategoriesAsync()
        {
            return await GetAsync<List<Category>>("api/categories").ConfigureAwait(false);
        }

        /// <summary>
        /// All subcategories, of every category.
        /// </summary>
        public async Task<IEnumerable<Subcategory>> GetSubCategoriesAsync()
        {
            return await GetAsync<List<Subcategory>>("api/subcategories").ConfigureAwait(false);
        }

        public async Task<IEnumerable<Status>> GetStatussesAsync()
        {
            return await GetAsync<List<Status>>("api/statuses").ConfigureAwait(false);
        }

        public async Task<IEnumerable<Source>> GetSourcesAsync()
        {
            return await GetAsync<List<Source>>("api/sources").ConfigureAwait(false);
        }

        public async Task<IEnumerable<UserLookupModel>> GetUsersAsync()
        {
            return await GetAsync<List<UserLookupModel>>("api/users").ConfigureAwait(false);
        }

        /// <summary>
        /// Id of the token's owner, or null when the service does not answer.
        /// </summary>
        public async Task<int?> GetUserIdByToken()
        {
            try
            {
                return (await GetAsync<CurrentUser>("api/users/me").ConfigureAwait(false)).Id;
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// True when the token's owner holds the supplier role or the Zalsavex-support role.
        /// </summary>
        public async Task<bool> HasSupplierOrZalsavexSupportRole()
        {
            var user = await GetAsync<CurrentUser>("api/users/me").ConfigureAwait(false);
            return user.RoleIds.Contains(AppConfig.vnabcallapplication_solviviasupplierroleid) || user.RoleIds.Contains(AppConfig.vnabcallapplication_vnabsupportroleid);
        }

        /// <summary>
        /// The meldingen a capture can be added to.
        /// </summary>
        public async Task<IEnumerable<Call>> GetCalls()
        {
            return await GetAsync<List<Call>>("api/calls").ConfigureAwait(false);
        }

        /// <summary>
        /// Null when the service does not create the melding.
        /// </summary>
        public Task<CallAddResultModel> CreateCallAsync(CallAddViewModel call)
        {
            var request = Request(HttpMethod.Post, "api/calls");
            request.Content = new StringContent(JsonConvert.SerializeObject(call), Encoding.UTF8, "application/json");
            return SendForLinkAsync(request);
        }

        /// <summary>
        /// Attaches the mail to the melding as a .msg document named after its subject.
        /// </summary>
        public async Task AddMailToCall(int callId, MailItem mail)
        {
            using (var response = await Upload(callId, MailFile.CreateSafeSharepointFilename(mail.Subject) + ".msg", MailFile.GetBytesFromMailItem(mail)).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        /// <summary>
        /// Attaches the content to the melding as a document named fileName. False when the
        /// service does not take it.
        /// </summary>
        public async Task<bool> AddDocumentToCallAsync(int callId, string fileName, byte[] content)
        {
            try
            {
                using (var response = await Upload(callId, fileName, content).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets the melding's status and appends the log to its remarks. Null when the service
        /// does not update it.
        /// </summary>
        public Task<CallAddResultModel> UpdateCallAsync(int callId, short statusId, string log)
        {
            var request = Request(new HttpMethod("PATCH"), $"api/calls/{callId}");
            request.Content = new StringContent(JsonConvert.SerializeObject(new { statusId, log }), Encoding.UTF8, "application/json");
            return SendForLinkAsync(request);
        }

        /// <summary>
        /// The melding the service answers with, or null when it fails.
        /// </summary>
        private static async Task<CallAddResultModel> SendForLinkAsync(HttpRequestMessage request)
        {
            try
            {
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    return JsonConvert.DeserializeObject<CallAddResultModel>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        private Task<HttpResponseMessage> Upload(int callId, string fileName, byte[] content)
        {
            var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(content), "file", fileName);
            var request = Request(HttpMethod.Post, $"api/calls/{callId}/documents");
            request.Content = form;
            return Client.SendAsync(request);
        }

        private HttpRequestMessage Request(HttpMethod method, string path)
        {
            var request = new HttpRequestMessage(method, ApplicationConfig.BaseUrl.TrimEnd('/') + "/" + path);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            return request;
        }

        private async Task<T> GetAsync<T>(string path)
        {
            using (var response = await Client.SendAsync(Request(HttpMethod.Get, path)).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            }
        }

        /// <summary>
        /// What the service tells about the token's owner.
        /// </summary>
        private class CurrentUser
        {
            public int Id { get; set; }
            public int[] RoleIds { get; set; }
        }
    }
}
