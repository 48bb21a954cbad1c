// Stand-in for the Facebook SDK's result interfaces (ILoginResult, IGraphResult, IAppRequestResult): what FB's callbacks receive.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface ILoginResult
    {
        string Error { get; }
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult
    {
        IDictionary<string, object> ResultDictionary { get; }
        Texture2D Texture { get; }
    }

    // The project passes no app-request callback, so nothing of this result is read.
    public interface IAppRequestResult
    {
    }
}
