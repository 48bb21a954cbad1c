/*
 * Loads the player's inventory list. Init registers the callback and binds a ResponseHandler to a
 * Model.FVInventoryItem array, so each entry becomes one item. It then posts the key, token and
 * user id through a WWWPostRequestHandler. Reset acts only on the response handler.
 */
using System;
using UnityEngine;
using UniWWWKit;

public class LoadInventoryListServiceCall : ServiceCallBase
{
    private MonoBehaviour m_mono;

    public LoadInventoryListServiceCall( MonoBehaviour mono )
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
		
        m_responseHandler.Init(typeof( Model.FVInventoryItem[]), OnRequestCompleted);
		
        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=inventory.itemList", m_mono, m_responseHandler);
        m_request.AddField( "applicationKey", "YOUR_APPLICATION_KEY" );
        m_request.AddField( "accessToken", accessKey );
        m_request.AddField( "userId", userID );
		
        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
}
