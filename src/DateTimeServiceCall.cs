/*
 * Asks the server for its current time. Unlike the other calls, it overrides the one-argument
 * Init, sends only the application key, and deserializes into the nested Time class. Newtonsoft
 * parses the time from current_date_time into a DateTime.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// Service call to get the server time
/// </summary>
public class DateTimeServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono;

    public DateTimeServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public override void Init(Action<System.Object> onResponseRecievedCallback)
    {
        base.Init(onResponseRecievedCallback);        
        m_responseHandler = new ResponseHandler();
        // Inside this class the nested Time hides UnityEngine.Time, so typeof(Time) refers to the
        // class below.
        m_responseHandler.Init(typeof(Time), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("http://api.game-server.example/API-V3/rest.php?methodName=config.getTime", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }

    public class Time
    {
        [JsonProperty("current_date_time")]
        public DateTime dateTime;
    }
}
