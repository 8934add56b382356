namespace DrataFen.Users
{
    /// <summary>
    /// The signed-in user.
    /// </summary>
    public class User
    {
        public User(string userName)
        {
            UserName = userName;
        }

        /// <summary>
        /// "offline" when the tool is used without signing in.
        /// </summary>
        public string UserName { get; }
    }
}
