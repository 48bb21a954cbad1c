// Stand-in for Google Sign-In's GoogleSignInConfiguration: what a sign-in asks for.
namespace Google
{
    public class GoogleSignInConfiguration
    {
        public string WebClientId;
        public bool RequestIdToken;
        public bool RequestEmail;
        public bool UseGameSignIn;
    }
}
