// Stand-in for Google Sign-In's GoogleSignInUser: the signed-in account.
namespace Google
{
    public class GoogleSignInUser
    {
        public string UserId { get; private set; }
        public string Email { get; private set; }
        public string DisplayName { get; private set; }

        internal GoogleSignInUser(string userId, string email, string displayName)
        {
            UserId = userId;
            Email = email;
            DisplayName = displayName;
        }
    }
}
