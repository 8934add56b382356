// Stand-in for Microsoft.Graph.Auth's InteractiveAuthenticationProvider: puts an MSAL access token on
// every Graph request, taken silently for the first cached account, interactively when MSAL asks for UI.
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace Microsoft.Graph.Auth
{
    public class InteractiveAuthenticationProvider : IAuthenticationProvider
    {
        private readonly IPublicClientApplication clientApplication;
        private readonly IEnumerable<string> scopes;

        public InteractiveAuthenticationProvider(IPublicClientApplication publicClientApplication, IEnumerable<string> scopes)
        {
            clientApplication = publicClientApplication;
            this.scopes = scopes;
        }

        public async Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            var account = (await clientApplication.GetAccountsAsync()).FirstOrDefault();
            AuthenticationResult result;
            try
            {
                result = await clientApplication.AcquireTokenSilent(scopes, account).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                result = await clientApplication.AcquireTokenInteractive(scopes).WithAccount(account).ExecuteAsync();
            }
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", result.AccessToken);
        }
    }
}
