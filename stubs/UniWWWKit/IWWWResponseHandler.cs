// Stand-in for UniWWWKit's response-handler interface: what a WWWPostRequestHandler tells when a post ends.
//
// Contract (ServiceCallBase.ResponseHandler implements this):
//   var request = new WWWPostRequest(url, mono, handler);  request.AddField(...) / AddBinaryData(...)
//   var requestHandler = new WWWPostRequestHandler(request[, timeoutSeconds = 30]);
//   requestHandler.Send();   // starts a coroutine on the request's MonoBehaviour; returns at once.
//                            // Each Send posts the form again (a fresh WWW).
// Frames later, exactly one of these is called on the handler:
//   OnResponseReceived(response, responseBase): the server answered with its envelope
//       {"responseCode": int, "responseInfo": text, "data": any}; responseBase holds responseCode/responseInfo,
//       response is the raw JSON text of "data" ("" when absent or null). Called for every responseCode;
//       the handler decides what 1 (success) and other codes mean.
//   OnRequestFailed(error): no envelope came: transport error (WWW.error), an answer that is not the
//       envelope, or no answer within timeoutSeconds (error == WWWPostRequestHandler.TIMEOUT_ERROR).
namespace UniWWWKit
{
    public interface IWWWResponseHandler
    {
        void OnResponseReceived(string response, WWWResponseBase responseBase);

        void OnRequestFailed(string error);
    }
}
