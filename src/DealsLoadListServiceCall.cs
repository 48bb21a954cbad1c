/*
 * Fetches the list of advertised market items for a user, but reuses a saved raw response while it
 * is younger than a given number of seconds. InitAndDoCallIfNecessary either builds and sends a
 * POST request and reports a full refresh window through timeLeft, or replays the saved JSON
 * through the nested handler's success path. The nested handler keeps the saved text and its fetch
 * time. Because the handler object is kept across calls, the saved response lasts as long as this
 * instance does.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class DealsLoadListServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public DealsLoadListServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void InitAndDoCallIfNecessary(string userID, string accessKey, int maxTimeBeforeRefresh, ref int timeLeft, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        // The handler is created only once and then reused, because it holds the saved response
        // and its time. Creating a new one on every call would empty that store.
        if (m_responseHandler == null)
        {
            m_responseHandler = new ResponseHandlerForDeals();
        }
        
        // A new fetch happens when nothing is saved or the saved response is at least
        // maxTimeBeforeRefresh seconds old. Example: with a limit of 300 and a response fetched
        // 120 seconds ago, both checks pass and the saved response is reused.
        if (myResponseHandler.DoIHaveResponseSaved() == false || myResponseHandler.IsResponseFetchedWithIn(maxTimeBeforeRefresh) == false)
        {
            m_responseHandler.Init(typeof(FVMarketBox[]), OnRequestCompleted);

            {
				string url = "https://api.gameserver.example/API-V3/rest.php?methodName=market.getAdvertisedItem";


				m_request = new WWWPostRequest(url, m_mono, m_responseHandler);

                m_request.AddField("applicationKey", "12345");
                m_request.AddField("accessToken", accessKey);
                m_request.AddField("userId", userID);
            }

            m_requestHandler = new WWWPostRequestHandler(m_request, 60);
            // Reset runs after the handler is set up. m_localResponse and m_responseTime are
            // private to ResponseHandlerForDeals, which does not override Reset, so the saved
            // response survives it.
            Reset();
            DoCall();

            // timeLeft gets the full window when the request is sent, not when its reply arrives.
            timeLeft = maxTimeBeforeRefresh;
        }
        else
        {
            // The handler is re-initialized here too, so the replay goes to this call's
            // OnRequestCompleted with the expected result type.
            m_responseHandler.Init(typeof(FVMarketBox[]), OnRequestCompleted);
            // Example: with a limit of 300 and a response fetched 120 seconds ago, this gives 180.
            timeLeft = myResponseHandler.GetTimeLeft(maxTimeBeforeRefresh);
            // Unlike the network branch, the replay parses and reports the saved JSON right away,
            // inside this call.
            myResponseHandler.FakeResponse();
        }
    }

    /// <summary>
    /// The downcast holds because this class only assigns a ResponseHandlerForDeals to
    /// m_responseHandler.
    /// </summary>
    private ResponseHandlerForDeals myResponseHandler
    {
        get
        {
            return (ResponseHandlerForDeals)m_responseHandler;
        }
    }

    /// <summary>
    /// Adds a single saved response to the standard handler. OnResponseReceived stores the raw text
    /// and server time on success, and the helper methods below read them to decide freshness or to
    /// replay the response.
    /// </summary>
    public class ResponseHandlerForDeals : ResponseHandler
    {
        private string m_localResponse = string.Empty;
        private DateTime m_responseTime = DateTime.MinValue;

        public override void OnResponseReceived(string response, WWWResponseBase responseBase)
        {
            // The status is set to success before the response code is checked, so it already
            // reads success when the invalid branch runs.
            Status = eStatus.COMPLETED_SUCCESS;

            m_localResponse = string.Empty;//must be reset in both success and failure case
            m_responseTime = DateTime.MinValue;

            // Only a response code of 1 is saved and parsed. Any other code leaves the store
            // cleared by the lines above.
            if (responseBase.responseCode == 1)
            {
                m_localResponse = response;
                // The time is stamped from QServerTime so that the age checks below use the same
                // clock.
                m_responseTime = QServerTime.GetUTC;

                object o = null;
                // When the result type is bool, JSON parsing is skipped and the reported result is
                // simply true.
                if (m_responseObjectType != typeof(bool))
                {
                    o = JsonConvert.DeserializeObject(response, m_responseObjectType);
                }
                else
                {
                    o = true;
                }

                OnResponseSuccess(o);
            }
            else
            {
                OnResponseInvalid(response, responseBase.responseInfo);
            }
        }

        public void FakeResponse()
        {
            object o = null;
            if (m_responseObjectType != typeof(bool))
            {
                // The saved text is parsed again on each replay, so every replay yields a new
                // object.
                o = JsonConvert.DeserializeObject(m_localResponse, m_responseObjectType);
            }
            else
            {
                o = true;
            }

            OnResponseSuccess(o);
        }

        public bool DoIHaveResponseSaved()
        {
            return (string.IsNullOrEmpty(m_localResponse) == false);
        }

        public bool IsResponseFetchedWithIn(int secs)
        {
            // While nothing has been saved, m_responseTime is DateTime.MinValue, so the age is
            // huge and the check fails.
            return ((QServerTime.GetUTC - m_responseTime).TotalSeconds < secs);
        }

        public int GetTimeLeft(int secs)
        {
            // The elapsed seconds are subtracted from the window and the result is cut toward zero
            // when cast to int. Example: 300 minus 120.7 gives 179.
            return (int)(secs - ((QServerTime.GetUTC - m_responseTime).TotalSeconds));
        }
    }


}
