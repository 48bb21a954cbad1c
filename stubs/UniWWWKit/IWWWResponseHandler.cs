// Stand-in for UniWWWKit's response-handler interface: what a WWWPostRequestHandler tells when a post ends.
namespace UniWWWKit
{
    public interface IWWWResponseHandler
    {
        void OnResponseReceived(string response, WWWResponseBase responseBase);

        void OnRequestFailed(string error);
    }
}
