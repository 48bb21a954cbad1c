/*
 * Loads level property data. The overriding Init chains to the base with the callback, binds a
 * ResponseHandler to a Model.FVLevelPropertyData array, and posts only the application key through
 * a WWWPostRequestHandler. Reset acts only on the response handler.
 */
using System;
using UnityEngine;
using UniWWWKit;

public class LoadLevelPropertiesServiceCall : ServiceCallBase
{
    private MonoBehaviour m_mono;

    public LoadLevelPropertiesServiceCall( MonoBehaviour mono )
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
        m_responseHandler.Init(typeof( Model.FVLevelPropertyData[] ), OnRequestCompleted);

        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=master.level", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");		

        m_requestHandler = new WWWPostRequestHandler( m_request, 60f );
    }
}
