/*
 * Loads the order board. Init registers the callback, binds a ResponseHandler to a
 * Model.FVOrderBoardBox array, and posts the application key, token and user id through a
 * WWWPostRequestHandler. Reset acts only on the response handler, leaving the request and request
 * handler as Init built them.
 */
using System;
using UnityEngine;
using UniWWWKit;

public class LoadAllOrderboardServiceCall : ServiceCallBase
{
    private MonoBehaviour m_mono;

    public LoadAllOrderboardServiceCall( MonoBehaviour mono )
    {
		m_mono = mono;
    }
	
    public override void Reset()
    {
        m_responseHandler.Reset();
    }
	
    public void Init(string userID, string accessKey, Action<object> onResponseRecievedCallback)
    {
        Init( onResponseRecievedCallback );
		
        m_responseHandler = new ResponseHandler();

		m_responseHandler.Init(typeof( Model.FVOrderBoardBox[]), OnRequestCompleted);
		
        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=order.list", m_mono, m_responseHandler);
        m_request.AddField( "applicationKey", "YOUR_APPLICATION_KEY" );
        m_request.AddField( "accessToken", accessKey );
        m_request.AddField( "userId", userID );
		
        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
}
