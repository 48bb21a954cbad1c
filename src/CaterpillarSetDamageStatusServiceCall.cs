/*
 * Reports the damage dealt in a caterpillar attack and reads back the attack state. Init reuses
 * CaterpillarGetStatusServiceCall.Response as the reply type, so the callback gets the same shape
 * as a status query. The damage is sent as a whole number.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

public class CaterpillarSetDamageStatusServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono;

    public CaterpillarSetDamageStatusServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int caterpillarAttackID,
		float damagePercentage, Action<System.Object> onResponseRecievedCallback)
    {
        this.Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(CaterpillarGetStatusServiceCall.Response), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=caterpillar.updateAttack", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("userId", userID);
        m_request.AddField("caterpillar_attack_id", caterpillarAttackID);
		// Mathf.FloorToInt rounds toward negative infinity, so 42.9 is sent as 42 and -0.5 as -1.
		m_request.AddField("damage", Mathf.FloorToInt(damagePercentage));
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }
}
