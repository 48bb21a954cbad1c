// Stand-in for Google Sign-In's GoogleSignInStatusCode: why a sign-in failed.
namespace Google
{
    public enum GoogleSignInStatusCode
    {
        SignInRequired
    }
}
