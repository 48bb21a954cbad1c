// Stand-in for Google Sign-In's GoogleSignIn: signs in the test account named by env GOOGLE_TEST_ID (e-mail from GOOGLE_TEST_EMAIL); cancelled when unset.
using System;
using System.Threading.Tasks;

namespace Google
{
    public class GoogleSignIn
    {
        public class SignInException : Exception
        {
            public GoogleSignInStatusCode Status { get; private set; }

            public SignInException(GoogleSignInStatusCode status, string message)
                : base(message)
            {
                Status = status;
            }
        }

        static GoogleSignIn s_defaultInstance;

        public static GoogleSignInConfiguration Configuration { get; set; }

        public static GoogleSignIn DefaultInstance
        {
            get
            {
                if (s_defaultInstance == null)
                    s_defaultInstance = new GoogleSignIn();
                return s_defaultInstance;
            }
        }

        GoogleSignInUser m_user;
        bool m_signedOut;

        // The account picker: picks the test account, or is cancelled when there is none.
        public Task<GoogleSignInUser> SignIn()
        {
            m_user = TestAccount();
            m_signedOut = false;
            if (m_user == null)
            {
                Console.WriteLine("[GoogleSignIn] sign-in cancelled (GOOGLE_TEST_ID unset)");
                return Task.FromCanceled<GoogleSignInUser>(new System.Threading.CancellationToken(true));
            }
            Console.WriteLine("[GoogleSignIn] signed in " + m_user.UserId);
            return Task.FromResult(m_user);
        }

        // Signs in without asking: the test account counts as already signed in on this device, until SignOut.
        public Task<GoogleSignInUser> SignInSilently()
        {
            if (m_user == null && !m_signedOut)
                m_user = TestAccount();
            if (m_user == null)
            {
                Console.WriteLine("[GoogleSignIn] silent sign-in: no signed-in account");
                return Task.FromException<GoogleSignInUser>(new SignInException(GoogleSignInStatusCode.SignInRequired, "No account is signed in"));
            }
            return Task.FromResult(m_user);
        }

        public void SignOut()
        {
            m_user = null;
            m_signedOut = true;
            Console.WriteLine("[GoogleSignIn] signed out");
        }

        static GoogleSignInUser TestAccount()
        {
            string id = Environment.GetEnvironmentVariable("GOOGLE_TEST_ID");
            if (string.IsNullOrEmpty(id))
                return null;
            string email = Environment.GetEnvironmentVariable("GOOGLE_TEST_EMAIL") ?? string.Empty;
            return new GoogleSignInUser(id, email, email);
        }
    }
}
