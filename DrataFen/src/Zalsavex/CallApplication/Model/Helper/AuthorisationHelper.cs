using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.Http;
using Zalsavex.CallApplication.OutlookAddin.Classes;

namespace Zalsavex.CallApplication.Model.Helper
{
    /// <summary>
    /// Gets an access token of the Meldingensysteem service. Compiled into the program, since it
    /// needs ApplicationConfig.BaseUrl.
    /// </summary>
    public static class AuthorisationHelper
    {
        /// <summary>
        /// Exchanges the user name and password for a bearer token. Null on bad credentials or
        /// when the service does not answer; it never throws.
        /// </summary>
        public static string GetAccessToken(string userName, string password)
        {
            try
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "password" },
                    { "username", userName },
                    { "password", password }
                });
                using (var response = HttpHelper.Client.PostAsync(ApplicationConfig.BaseUrl.TrimEnd('/') + "/token", form).ConfigureAwait(false).GetAwaiter().GetResult())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        return null;
                    }
                    return (string)JObject.Parse(response.Content.ReadAsStringAsync().ConfigureAwait(false).GetAwaiter().GetResult())["access_token"];
                }
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
