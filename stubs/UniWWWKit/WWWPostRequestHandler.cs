// Stand-in for UniWWWKit's WWWPostRequestHandler: posts a WWWPostRequest with the engine's WWW, waits with a timeout, parses the envelope.
using System.Collections;
using System.Diagnostics;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace UniWWWKit
{
    public class WWWPostRequestHandler
    {
        public const string TIMEOUT_ERROR = "timeout";

        readonly WWWPostRequest m_request;
        readonly float m_timeoutSeconds;

        public bool isDone { get; private set; }

        public WWWPostRequestHandler(WWWPostRequest request, float timeoutSeconds = 30f)
        {
            m_request = request;
            m_timeoutSeconds = timeoutSeconds;
        }

        public void Send()
        {
            isDone = false;
            m_request.mono.StartCoroutine(SendRoutine());
        }

        IEnumerator SendRoutine()
        {
            WWW www = new WWW(m_request.url, m_request.form);
            // The network runs in real time, so the timeout is measured in real time, not frames.
            Stopwatch clock = Stopwatch.StartNew();
            while (!www.isDone && clock.Elapsed.TotalSeconds < m_timeoutSeconds)
                yield return null;
            // An answer that took longer than the timeout counts as no answer.
            if (clock.Elapsed.TotalSeconds >= m_timeoutSeconds)
            {
                www.Dispose();
                Finish(null, TIMEOUT_ERROR);
                yield break;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                Finish(null, www.error);
                yield break;
            }

            JObject envelope;
            try
            {
                envelope = JObject.Parse(www.text);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                Finish(null, "invalid response: " + e.Message);
                yield break;
            }

            WWWResponseBase responseBase = new WWWResponseBase();
            responseBase.responseCode = envelope.Value<int?>("responseCode") ?? 0;
            responseBase.responseInfo = envelope.Value<string>("responseInfo");
            JToken data = envelope["data"];
            string response = (data == null || data.Type == JTokenType.Null) ? "" : data.ToString(Newtonsoft.Json.Formatting.None);
            Finish(responseBase, response);
        }

        void Finish(WWWResponseBase responseBase, string responseOrError)
        {
            isDone = true;
            if (responseBase != null)
                m_request.responseHandler.OnResponseReceived(responseOrError, responseBase);
            else
                m_request.responseHandler.OnRequestFailed(responseOrError);
        }
    }
}
