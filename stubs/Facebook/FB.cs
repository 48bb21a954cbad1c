// Stand-in for the Facebook SDK's FB: logs in the test account named by env FB_TEST_TOKEN (cancelled when unset) and answers Graph queries about that account.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public static class FB
    {
        static AccessToken s_token;

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return s_token != null; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        // The login dialog: the test account (env FB_TEST_TOKEN, user id from env FB_TEST_USER_ID or else the token) accepts; with none set the user cancels.
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string token = Environment.GetEnvironmentVariable("FB_TEST_TOKEN");
            LoginResult result = new LoginResult();
            if (string.IsNullOrEmpty(token))
            {
                Debug.Log("[Facebook] login cancelled (FB_TEST_TOKEN unset)");
            }
            else
            {
                string userId = Environment.GetEnvironmentVariable("FB_TEST_USER_ID");
                s_token = new AccessToken(token, string.IsNullOrEmpty(userId) ? token : userId);
                result.AccessToken = s_token;
                Debug.Log("[Facebook] logged in user " + s_token.UserId);
            }
            if (callback != null)
                callback(result);
        }

        public static void LogOut()
        {
            s_token = null;
        }

        // Graph API over the test account: "me" (with "?fields=a,b") is the account (its friends list is empty),
        // "me/picture" its picture, "app/products" lists no products; anything else answers an error.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            GraphResult result = new GraphResult();
            string path = query.Split('?')[0];
            if (s_token == null)
                result.Error = "Not logged in";
            else if (method == HttpMethod.GET && path == "me")
            {
                Dictionary<string, object> me = new Dictionary<string, object>();
                me["id"] = s_token.UserId;
                int fieldsAt = query.IndexOf("fields=", StringComparison.Ordinal);
                if (fieldsAt >= 0)
                    foreach (string field in query.Substring(fieldsAt + 7).Split('&')[0].Split(','))
                        if (field == "friends")
                            me["friends"] = new Dictionary<string, object> { { "data", new List<object>() } };
                result.ResultDictionary = me;
            }
            else if (method == HttpMethod.GET && path == "me/picture")
            {
                // the account's picture: a blank 1x1 PNG
                result.Texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
                result.Texture.LoadImage(Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg=="));
            }
            else if (method == HttpMethod.GET && path == "app/products")
                result.ResultDictionary = new Dictionary<string, object> { { "data", new List<object>() } };
            else
                result.Error = "Unsupported Graph query: " + query;
            Debug.Log("[Facebook] graph " + method + " " + query + (result.Error != null ? " -> " + result.Error : ""));
            if (callback != null)
                callback(result);
        }

        // The invite dialog: prints the request; nobody receives it.
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds,
                                      int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Debug.Log("[Facebook] app request \"" + title + "\": " + message);
        }

        class LoginResult : ILoginResult
        {
            public string Error { get; set; }
            public AccessToken AccessToken { get; set; }
        }

        class GraphResult : IGraphResult
        {
            public string Error { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
            public Texture2D Texture { get; set; }

            public GraphResult()
            {
                ResultDictionary = new Dictionary<string, object>();
            }
        }
    }
}
