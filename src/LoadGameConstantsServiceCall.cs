/*
 * Loads server-side game constants. The overriding Init chains to the base with the callback,
 * binds a ResponseHandler to a single Model.FVServerConstantsData, and posts only the application
 * key. Reset acts on the response handler alone.
 */
using System;
using UnityEngine;
using UniWWWKit;

public class LoadGameConstantsServiceCall : ServiceCallBase
{
    private MonoBehaviour m_mono;

    public LoadGameConstantsServiceCall( MonoBehaviour mono )
    {
		m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public override void Init(Action<object> onResponseRecievedCallback)
    {
        base.Init( onResponseRecievedCallback );

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof( Model.FVServerConstantsData ), OnRequestCompleted);

        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=game.getContant", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");		

        m_requestHandler = new WWWPostRequestHandler( m_request, 60f );
    }
}
