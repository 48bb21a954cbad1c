/*
 * Fetches the master list of map-region data with only the application key and no user fields, and
 * reads the reply as an array of FVMapRegionData. It overrides the base Init(callback), so a
 * single Init call also builds the handler, the request and the request handler.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class LoadMapRegionPropertiesServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public LoadMapRegionPropertiesServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }
    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public override void Init(Action<object> onResponseRecievedCallback)
    {
        base.Init(onResponseRecievedCallback);

        {
            // Each Init creates a new handler, replacing any earlier one along with its state.
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(FVMapRegionData[]), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=master.mapRegion";

			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
            m_request.AddField("applicationKey", "12345");
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }
}
