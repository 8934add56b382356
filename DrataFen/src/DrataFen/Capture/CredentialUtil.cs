using CredentialManagement;

namespace DrataFen.Capture
{
    /// <summary>
    /// Stored credentials of the Meldingensysteem login.
    /// </summary>
    public static class CredentialUtil
    {
        /// <summary>
        /// Both values are null when nothing is stored under target.
        /// </summary>
        public static (string UserName, string Password) GetCredentialWithUserNameAndPass(string target)
        {
            var credential = new Credential { Target = target };
            if (!credential.Load())
            {
                return (null, null);
            }
            return (credential.Username, credential.Password);
        }

        public static void SetCredentials(string target, string userName, string password, PersistanceType persistanceType)
        {
            new Credential { Target = target, Username = userName, Password = password, PersistanceType = persistanceType }.Save();
        }

        public static void RemoveCredentials(string target)
        {
            new Credential { Target = target }.Delete();
        }
    }
}
