/*
 * Requests the placed units and map regions of a map. It sends the caller's credentials plus the
 * ID of the user whose map is wanted, under other_user_id. The JSON reply is read into
 * FVPlacedUnitDataAndMapRegions, where the map key fills placedUnitData and the map_region key
 * fills mapRegions.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class LoadMapServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public LoadMapServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, string userIDOftheMapToBeLoaded, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        {
            m_responseHandler = new ResponseHandler();
            m_responseHandler.Init(typeof(FVPlacedUnitDataAndMapRegions), OnRequestCompleted);
        }

        {
			string url = "https://api.gameserver.example/API-V3/rest.php?methodName=map.get";


			m_request = new WWWPostRequest(url, m_mono, m_responseHandler);

            m_request.AddField("applicationKey", "12345");
            m_request.AddField("accessToken", accessKey);
            m_request.AddField("userId", userID);
            m_request.AddField("other_user_id", userIDOftheMapToBeLoaded);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }

    /// <summary>
    /// Holds both arrays from one response. Under Json.NET's default handling, a key missing from
    /// the reply leaves its array null.
    /// </summary>
    public class FVPlacedUnitDataAndMapRegions
    {
        [JsonProperty("map")]
        public FVPlacedUnitData[] placedUnitData;

        [JsonProperty("map_region")]
        public int[] mapRegions;

    }
}
