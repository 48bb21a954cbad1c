/*
 * Loads the master list of group task properties. The overriding Init chains to the base with the
 * callback, binds the handler to an array of Model.FVGameWeekendTaskPropertyData, and posts only
 * the application key. Reset acts only on the response handler, leaving the request as Init built
 * it.
 */
using System;
using UnityEngine;
using UniWWWKit;

public class GameWeekendTaskPropertiesServiceCall : ServiceCallBase
{
    private MonoBehaviour m_mono;

    public GameWeekendTaskPropertiesServiceCall( MonoBehaviour mono )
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
        m_responseHandler.Init(typeof( Model.FVGameWeekendTaskPropertyData[] ), OnRequestCompleted);

        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=groupTask.masterList", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");		

        m_requestHandler = new WWWPostRequestHandler( m_request, 60f );
    }
}
