/*
 * Wraps an MSAL public client application that signs the user in against the common authority with
 * the user.read scope. Its token cache is kept either in a registry value or in a file, depending
 * on which constructor is used. TryGetSilentToken and PromptForAuthentication set Authenticated
 * from the result of a silent or an interactive token request. SignOut removes the cached account
 * and the stored cache. GraphServiceClient is not built here; it must be assigned from outside
 * before a TeamsClient is created from this object.
 */
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using System.IO;
using System.Security;
using Microsoft.Win32;

namespace Solvivia.SiliconCore.TeamsIntegration.Models
{
    public class ClientApplication
    {
        private const string TENANT = "common";
        private const string INSTANCE = "https://login.microsoftonline.com/";

        protected string ClientId { get; set; }

        /// <summary>
        /// Set only by the registry constructor; SignOut checks whether it is empty to choose
        /// between clearing registry values and deleting the token file.
        /// </summary>
        private string _registryKey;
        private string _tokenUniqueName;
        /// <summary>
        /// Set only by the file constructor; it stays null when the registry constructor is used.
        /// </summary>
        private string tokenFilePath;
        private IPublicClientApplication _clientApp;

        private bool authenticated = false;
        public bool Authenticated { get => authenticated; set => authenticated = value; }
        /// <summary>
        /// Returns a new array on each read, holding only user.read; both the silent and the
        /// interactive requests use it.
        /// </summary>
        public string[] Scopes => new[] { "user.read" };

        public GraphServiceClient GraphServiceClient { get; set; }

        public IPublicClientApplication PublicClientApp { get => _clientApp; }

        public ClientApplication(string clientId, string registryKey, string tokenUniqueName, SecureString secureString = null)
        {
            this._registryKey = registryKey;
            this._tokenUniqueName = tokenUniqueName;

            _clientApp = PublicClientApplicationBuilder.Create(clientId)
                .WithAuthority(INSTANCE + TENANT, true)
                .WithDefaultRedirectUri()
                .Build();


            // The helper keeps the key, value name and password in static properties, so building
            // another instance with different values changes where every cache hooked to that
            // helper reads and writes.
            TokenCacheRegistryHelper.EnableSerialization(_clientApp.UserTokenCache, registryKey, tokenUniqueName, secureString);
        }

        public ClientApplication(string clientId, string tokenCacheFilePath)
        {
            this.tokenFilePath = tokenCacheFilePath;

            _clientApp = PublicClientApplicationBuilder.Create(clientId)
                .WithAuthority(INSTANCE + TENANT, true)
                .WithDefaultRedirectUri()
                .Build();


            // Also static: the last path given here is the file every file-backed cache uses.
            TokenCacheFileHelper.EnableSerialization(_clientApp.UserTokenCache, tokenCacheFilePath);

        }

        /// <summary>
        /// Tries the get silent token.
        /// </summary>
        public async Task TryGetSilentToken()
        {
            // Callers await this before they read Authenticated, which is set only at its end.
            var accounts = (await _clientApp.GetAccountsAsync()).ToList();
            // With no cached account this is null, and the silent request then fails with
            // MsalUiRequiredException, leaving Authenticated false.
            var account = accounts.FirstOrDefault();
            try
            {
                AuthenticationResult authResult = await _clientApp.AcquireTokenSilent(Scopes, account).ExecuteAsync();
                Authenticated = true;
            }
            catch (MsalUiRequiredException ex)
            {
                // Only MsalUiRequiredException is caught; any other failure reaches the caller and
                // leaves Authenticated at its previous value.
                Authenticated = false;
                /*
                 * If the silent call has failed with an exception, the client application can display an informative message.
                 * In order to acquire a token interactively, the client application needs to invoke an interactive method,
                 * such as with the method AcquireToken.
                 */
            }
        }

        /// <summary>
        /// Prompts for Authentication.
        /// </summary>
        /// <returns>Task<bool>.</returns>
        public async Task<bool> PromptForAuthentication()
        {
            AuthenticationResult authResult = null;
            var accounts = (await _clientApp.GetAccountsAsync());
            // Preselects the first cached account if there is one; Prompt.SelectAccount still
            // shows the account picker.
            IAccount accountToLogin = accounts.FirstOrDefault();

            try
            {
                authResult = await _clientApp.AcquireTokenInteractive(Scopes)
                    .WithAccount(accountToLogin)
                    .WithPrompt(Prompt.SelectAccount)
                    .ExecuteAsync();
            }
            catch (System.Exception)
            {
            }

            // Any exception, including the user cancelling, leaves authResult null, so the method
            // returns false and does not change Authenticated.
            if (authResult != null)
            {
                Authenticated = true;
            }

            return authResult != null;
        }

        /// <summary>
        /// Signs out.
        /// </summary>
        public async void SignOut()
        {
            // Only the first cached account is removed.
            if (PublicClientApp != null)
            {
                var accounts = (await PublicClientApp.GetAccountsAsync()).ToList();
                var account = accounts.FirstOrDefault();
                await PublicClientApp.RemoveAsync(account);
            }

            Authenticated = false;
            // Delete token file.

            if (!string.IsNullOrEmpty(_registryKey))
            {
                // OpenSubKey expects a path relative to the hive, so a key such as
                // HKEY_CURRENT_USER\Software\X becomes Software\X.
                var subKeyPath = _registryKey.Replace("HKEY_CURRENT_USER\\", string.Empty);
                var registryKey = Registry.CurrentUser.OpenSubKey(subKeyPath, true);

                // The key is opened writable; if it is missing the key is null and both deletions
                // are skipped, and each value is deleted only when present.
                if (registryKey?.GetValue("teams") != null)
                {
                    registryKey.DeleteValue("teams");
                }
                if (registryKey?.GetValue("usedPassword") != null)
                {
                    registryKey.DeleteValue("usedPassword");
                }
                registryKey?.Dispose();
            }
            else
            {
                // Reached whenever no registry key was given, which is the case for the file
                // constructor.
                System.IO.File.Delete(tokenFilePath);
            }
        }
    }
}
