/*
 * Sends a generic game update for a user and reads the reply as a bool. DeliverTruckServiceCall
 * reuses this request and adds a key field. The three-argument Init is virtual, so the subclass
 * can run it and then add fields to the request it built.
 */
using System;
using UnityEngine;

public class GameUpdateServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono;

	public GameUpdateServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
		m_responseHandler.Reset();
	}

	public virtual void Init(string userID, string accessKey, Action<System.Object> callback = null)
    {
        // This resolves to ServiceCallBase's one-argument Init, because an Action<object> cannot
        // fill this overload's string parameters.
        Init(callback);
        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=game.update", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("userId", userID);
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }
}

public class DeliverTruckServiceCall : GameUpdateServiceCall
{
	public DeliverTruckServiceCall (MonoBehaviour mono) : base (mono) {}
	public override void Init (string userID, string accessKey, Action<object> callback = null)
	{
		base.Init (userID, accessKey, callback);
		// Added after base.Init, so it lands on the request object that the request handler
		// already wraps.
		m_request.AddField ("key", "truckDeliver");
	}

	public void AddParams (Model.ePlacableUnitType type)
	{
	}
}
