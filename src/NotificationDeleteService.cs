/*
 * Sends a request to delete one notification by its ID and expects a bool result. Init passes a
 * null callback to the base Init, so the caller supplies no handler for the result.
 */
using Model;
using Newtonsoft.Json;
using UnityEngine;
using UniWWWKit;

public class NotificationDeleteService : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public NotificationDeleteService(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int notificationID)
    {
        Init(null);

        {
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=notification.delete";

			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
            m_request.AddField("userId", userID);
            m_request.AddField("accessToken", accessKey);
            // notification_id is the same key that NotificationDetail reads its notificationID
            // from in NotificationGetService.
            m_request.AddField("notification_id", notificationID);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }
}
