using System;
using Newtonsoft.Json;
using UnityEngine;
using UniWWWKit;

/// <summary>
/// Base of every server call. A call is used in three steps: Init (the subclass builds m_request,
/// m_responseHandler and m_requestHandler), Reset, then DoCall. When the answer arrives the
/// response handler parses it and calls OnRequestCompleted, which hands the parsed object (or null
/// on failure) to the callback given to Init.
/// </summary>
public abstract class ServiceCallBase
{
    /// <summary>
    /// Application key sent by the calls that name it here; the same value as
    /// Wparam.APPLICATION_KEY_VALUE.
    /// </summary>
    protected const string APP_KEY = Model.Wparam.APPLICATION_KEY_VALUE;

    protected WWWPostRequest m_request = null;
    protected WWWPostRequestHandler m_requestHandler = null;
    protected ResponseHandler m_responseHandler = null;
    protected Action<object> m_onResponseRecievedCallback = null;

    /// <summary>
    /// Receives the server's answer for one request. The default accepts only response code 1: it
    /// parses the data into the type given to Init (a bool type is not parsed and reads true) and
    /// reports success; anything else, or no answer at all, is reported as invalid.
    /// </summary>
    public class ResponseHandler : IWWWResponseHandler
    {
        public enum eStatus
        {
            NOT_STARTED,
            IN_PROGRESS,
            COMPLETED_SUCCESS,
            COMPLETED_FAILED,
        }

        protected object m_responseObject = null;
        protected Type m_responseObjectType = null;
        protected Action m_onCompleted = null;
        /// <summary>
        /// Set by SendCallbackOnFailure; when set, failures go here instead of to m_onCompleted.
        /// </summary>
        protected Action m_onFailed = null;
        private bool m_isLowPriority = false;

        public ResponseHandler()
        {
            Status = eStatus.NOT_STARTED;
            shouldResponseBeOnlySuccess = true;
        }

        public eStatus Status { get; set; }

        /// <summary>
        /// True unless SetMultipleResponseCodesExpected was called; then codes other than 1 are
        /// handed to the success path too.
        /// </summary>
        public bool shouldResponseBeOnlySuccess { get; private set; }

        public object Response
        {
            get { return m_responseObject; }
        }

        public virtual void Init(Type responseObjectType, Action onCompleted)
        {
            m_responseObjectType = responseObjectType;
            m_onCompleted = onCompleted;
        }

        public virtual void Reset()
        {
            Status = eStatus.NOT_STARTED;
            m_responseObject = null;
        }

        public void SetMultipleResponseCodesExpected()
        {
            shouldResponseBeOnlySuccess = false;
        }

        /// <summary>
        /// A low priority call's failure is only logged as a warning, not as an error.
        /// </summary>
        public void MarkThisLowPriority(bool isLowPriority)
        {
            m_isLowPriority = isLowPriority;
        }

        public void SendCallbackOnFailure(Action onFailed)
        {
            m_onFailed = onFailed;
        }

        public virtual void OnResponseReceived(string response, WWWResponseBase responseBase)
        {
            Status = eStatus.COMPLETED_SUCCESS;

            if ((responseBase.responseCode == 1 && shouldResponseBeOnlySuccess) || shouldResponseBeOnlySuccess == false)
            {
                object o = null;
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

        /// <summary>
        /// No answer came (transport error or timeout): reported like an invalid answer.
        /// </summary>
        public void OnRequestFailed(string error)
        {
            Status = eStatus.COMPLETED_FAILED;
            OnResponseInvalid(string.Empty, error);
        }

        public virtual void OnResponseSuccess(object responseObject)
        {
            m_responseObject = responseObject;

            if (m_onCompleted != null)
                m_onCompleted();
        }

        public virtual void OnResponseInvalid(string response, string info)
        {
            m_responseObject = null;

            if (m_isLowPriority)
                Debug.LogWarning("Service call failed: " + info + " " + response);
            else
                Debug.LogError("Service call failed: " + info + " " + response);

            if (m_onFailed != null)
                m_onFailed();
            else if (m_onCompleted != null)
                m_onCompleted();
        }
    }

    public virtual void Init(Action<object> onResponseRecievedCallback)
    {
        m_onResponseRecievedCallback = onResponseRecievedCallback;
    }

    public virtual void Reset()
    {
        if (m_responseHandler != null)
            m_responseHandler.Reset();
    }

    /// <summary>
    /// Sends the request built by Init.
    /// </summary>
    public void DoCall()
    {
        m_responseHandler.Status = ResponseHandler.eStatus.IN_PROGRESS;
        m_requestHandler.Send();
    }

    /// <summary>
    /// True from DoCall until the answer (or the failure) of that request has arrived.
    /// </summary>
    public bool IsBusy()
    {
        return m_responseHandler != null && m_responseHandler.Status == ResponseHandler.eStatus.IN_PROGRESS;
    }

    /// <summary>
    /// Called by the response handler when the request has ended. The callback receives the parsed
    /// response object, or null on failure.
    /// </summary>
    public virtual void OnRequestCompleted()
    {
        if (m_onResponseRecievedCallback != null)
            m_onResponseRecievedCallback(m_responseHandler.Response);
    }
}
