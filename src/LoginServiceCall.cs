/*
 * Builds the login POST request for one of four login kinds, picked from whichever identifiers are
 * given, and reads the reply into ResponseObject. Init asserts that at least one identifier is
 * non-empty. It then picks a type code and its fields in a fixed order: email when there is no
 * Google ID, then device ID, then Facebook token, then Google ID with an optional email.
 * ResponseObject turns the user ID string into an int while Json.NET sets it.
 */
using Model;
using Newtonsoft.Json;
using System;
using UnityEngine;
using UniWWWKit;

public class LoginServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public LoginServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

	public virtual void Init(Action<object> onResponseRecievedCallback, string emailID, string deviceID, string facebookToken, string googleID)
    {
        QDebug.Assert(!string.IsNullOrEmpty(emailID) || !string.IsNullOrEmpty(deviceID) || !string.IsNullOrEmpty(facebookToken) || !string.IsNullOrEmpty(googleID));

        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(ResponseObject), OnRequestCompleted);

		string url = "https://api.gameserver.example/API-V3/rest.php?methodName=user.login";

		m_request = new WWWPostRequest(url, m_mono, m_responseHandler);
        {
            m_request.AddField("applicationKey", "12345");

            if ((string.IsNullOrEmpty(emailID) == false) && string.IsNullOrEmpty(googleID))//emailID is also sent with google login; giving priority to google login.
            {
                // Only the first matching branch sends its fields. Example: with an email and a
                // device ID but no Google ID, this sends type 3 with the email, and the device ID
                // is not sent.
                m_request.AddField("type", 3);
                m_request.AddField("emailId", emailID);
                m_request.AddField("password", "test");
            }
            else if (string.IsNullOrEmpty(deviceID) == false)
            {
                m_request.AddField("type", 2);
                m_request.AddField("device_id", deviceID);
            }
            else if (string.IsNullOrEmpty(facebookToken) == false)
            {
                m_request.AddField("type", 1);
                m_request.AddField("facebook_access_token", facebookToken);
            }
            else if(string.IsNullOrEmpty(googleID) == false)
            {
                // Reached when the Google ID is set and there is neither a device ID nor a
                // Facebook token. Example: an email plus a Google ID sends type 5 with both, but
                // adding a device ID would send type 2 instead.
                m_request.AddField("type", 5);
                m_request.AddField("google_id", googleID);

                if(string.IsNullOrEmpty(emailID) == false)
                {
                    m_request.AddField("emailId", emailID);
                }
            }
            else
            {
                // Reached only when all four identifiers are empty. Every other mix matches one of
                // the branches above.
                QDebug.Assert(false);
            }
        }

        m_requestHandler = new WWWPostRequestHandler(m_request, 60);
    }

    public class ResponseObject
    {
        /// <summary>
        /// JsonIgnore keeps this derived value out of the JSON, so it is only ever set through
        /// user_id.
        /// </summary>
        [JsonIgnore]
        public int userIDCastedToInt;

        private string userid;
        
        public string user_id
        {
            get
            {
                return userid;
            }
            set
            {
                userid = value;
                // Example: "42" sets the int to 42. Int32.Parse throws on a null value, on
                // non-numeric text or on a number outside the int range, and the exception escapes
                // the setter during deserialization.
                userIDCastedToInt = Int32.Parse(userid);
            }
        }

        public string name;
        public string access_token;

        public override string ToString()
        {
            return "userid: " + user_id + "\nname: " + name + "\naccess token: " + access_token;
        }

    }
}
