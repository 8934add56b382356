/*
 * Persists an MSAL user token cache to a file encrypted with Windows data protection for the
 * current user. EnableSerialization stores the path in a static property and registers two
 * callbacks that MSAL runs before and after each cache access. The before callback loads the file
 * into the cache, and the after callback writes the cache back only when it changed. A lock keeps
 * these callbacks from reading and writing the file at the same time within the process.
 */
using System.IO;
using System.Security.Cryptography;
using Microsoft.Identity.Client;

namespace Solvivia.SiliconCore.TeamsIntegration
{
    public static class TokenCacheFileHelper
    {
        private static readonly object FileLock = new object();
        public static string CacheFilePath { get; set; }

        public static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                // A missing file passes null instead of reading; a file that cannot be decrypted
                // throws out of the callback.
                byte[] data = File.Exists(CacheFilePath)

                    ? ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath), null,
                                              scope: DataProtectionScope.CurrentUser) : null;

                args.TokenCache.DeserializeMsalV3(data);
            }
        }

        public static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            if (args.HasStateChanged)
            {
                lock (FileLock)
                {
                    byte[] data = ProtectedData.Protect(args.TokenCache.SerializeMsalV3(), null,
                                scope: DataProtectionScope.CurrentUser);
                    // Replaces the whole file with the encrypted, serialized cache.
                    File.WriteAllBytes(CacheFilePath, data);
                }
            }
        }

        /// <summary>
        /// Enables the serialization for the unique identifier.
        /// </summary>
        /// <param name="tokenCache">The token cache.</param>
        internal static void EnableSerialization(ITokenCache tokenCache, string cacheFilePath)
        {
            // Static, so the last call decides the file for every cache hooked to these callbacks.
            CacheFilePath = cacheFilePath;
            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
        }
    }
}
