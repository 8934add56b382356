/*
 * Persists an MSAL user token cache as a binary registry value. The value is encrypted with
 * Windows data protection for the current user and, when a SecureString is given, with its text as
 * extra entropy. EnableSerialization copies the key path, value name and optional secret into
 * static properties and registers the two callbacks that MSAL runs around each cache access. The
 * before callback reads and decrypts the value into the cache, passing null when the value is
 * missing or cannot be decrypted; the after callback writes the encrypted cache back only when it
 * changed. Because all of this state is static, the last EnableSerialization call applies to every
 * hooked cache.
 */
using System;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Identity.Client;
using Microsoft.Win32;

namespace Solvivia.SiliconCore.TeamsIntegration
{
    public static class TokenCacheRegistryHelper
    {
        public static string RegistryKey { get; set; }

        public static string TokenUniqueName { get; set; }

        public static SecureString SecureString { get; set; }

        /// <summary>
        /// Beforeaccessnotifications the specified arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            // RegistryKey must be a full path beginning with a hive name; a missing key or value
            // yields null.
            var objBlob = Registry.GetValue(RegistryKey, TokenUniqueName, null);

            if (SecureString != null)
            {
                try
                {
                    // The SecureString is turned into a plain string only so that its bytes can
                    // serve as entropy.
                    var password = new NetworkCredential(string.Empty, SecureString).Password;

                    // ASCII encoding maps each non-ASCII character to '?', so passwords that
                    // differ only in such characters give the same entropy.
                    byte[] passwordAsBytes = Encoding.ASCII.GetBytes(password);
                    if (objBlob != null)
                    {
                        try
                        {
                            // Decryption fails when the entropy differs from the one used at write
                            // time; the cache then starts from null, and the next change
                            // overwrites the stored value.
                            var bytes = ProtectedData.Unprotect((byte[])objBlob, passwordAsBytes,
                                DataProtectionScope.CurrentUser);

                            args.TokenCache.DeserializeMsalV3(bytes);
                        }
                        catch (Exception ex)
                        {
                            args.TokenCache.DeserializeMsalV3(null);
                        }
                    }
                    else
                    {
                        args.TokenCache.DeserializeMsalV3(null);
                    }
                }
                catch (Exception e)
                {
                    args.TokenCache.DeserializeMsalV3(null);
                }
            }
            else
            {
                try
                {
                    // Without a password only CryptographicException is handled; any other error,
                    // such as a stored value that is not a byte array, leaves the callback.
                    args.TokenCache.DeserializeMsalV3(objBlob != null
                        ? ProtectedData.Unprotect((byte[])objBlob, null,
                            DataProtectionScope.CurrentUser)
                        : null);
                }
                catch (CryptographicException ex)
                {
                    args.TokenCache.DeserializeMsalV3(null);
                }
            }


        }

        /// <summary>
        /// Afteraccessnotifications the specified arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            if (args.HasStateChanged)
            {
                // The entropy must be derived exactly as in BeforeAccessNotification, otherwise
                // the next read cannot decrypt the value.
                if (SecureString != null)
                {
                    var password = new NetworkCredential(string.Empty, SecureString).Password;
                    byte[] passwordAsBytes = Encoding.ASCII.GetBytes(password);

                    // Registry.SetValue creates the key if it does not exist yet.
                    Registry.SetValue(RegistryKey, TokenUniqueName,
                      ProtectedData.Protect(args.TokenCache.SerializeMsalV3(),
                      passwordAsBytes, DataProtectionScope.CurrentUser),
                      RegistryValueKind.Binary);
                }
                else
                {
                    Registry.SetValue(RegistryKey, TokenUniqueName,
                      ProtectedData.Protect(args.TokenCache.SerializeMsalV3(),
                      null, DataProtectionScope.CurrentUser),
                      RegistryValueKind.Binary);
                }
            }
        }

        /// <summary>
        /// Enables the serialization for the unique identifier
        /// </summary>
        /// <param name="tokenCache">Token Cache</param>
        internal static void EnableSerialization(ITokenCache tokenCache, string registryKey, string tokenUniqueName, SecureString securestring = null)
        {
            RegistryKey = registryKey;
            TokenUniqueName = tokenUniqueName;
            // A null secret selects the branches that encrypt and decrypt without entropy.
            SecureString = securestring;

            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
        }
    }
}
