// Stand-in for the Facebook SDK's AccessToken: the logged-in account's token and user id.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public string TokenString { get; private set; }
        public string UserId { get; private set; }

        internal AccessToken(string tokenString, string userId)
        {
            TokenString = tokenString;
            UserId = userId;
        }
    }
}
