namespace DrataFen.Users
{
    /// <summary>
    /// The signed-in user.
    /// </summary>
    public class User
    {
    }
}
