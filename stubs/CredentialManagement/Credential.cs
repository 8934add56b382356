// Stand-in for CredentialManagement: Credential and PersistanceType. The Windows credential store cannot run here;
// saved credentials are kept in memory for the life of the process, by target.
using System.Collections.Generic;

namespace CredentialManagement
{
    public enum PersistanceType
    {
        Enterprise = 3
    }

    public class Credential
    {
        private static readonly Dictionary<string, Credential> Store = new Dictionary<string, Credential>();

        public string Target { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public PersistanceType PersistanceType { get; set; }

        public bool Save()
        {
            lock (Store)
                Store[Target] = new Credential { Target = Target, Username = Username, Password = Password, PersistanceType = PersistanceType };
            return true;
        }

        public bool Load()
        {
            lock (Store)
            {
                if (!Store.TryGetValue(Target, out var saved))
                    return false;
                Username = saved.Username;
                Password = saved.Password;
                PersistanceType = saved.PersistanceType;
                return true;
            }
        }

        public bool Delete()
        {
            lock (Store)
                return Store.Remove(Target);
        }
    }
}
