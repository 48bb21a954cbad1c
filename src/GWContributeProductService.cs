/*
 * Contributes a quantity of product to a group task. Init registers the callback with the base and
 * binds a ResponseHandler to GWContributeProductResponse and OnRequestCompleted. It then builds a
 * POST request with the credentials, count and group_id and wraps it in a WWWPostRequestHandler.
 * The response handler must exist before the request, which takes it as a constructor argument.
 */
using System;
using UnityEngine;
using UniWWWKit;
using Newtonsoft.Json;

public class GWContributeProductService : ServiceCallBase 
{
    private MonoBehaviour m_mono;

    public GWContributeProductService( MonoBehaviour mono )
    {
        m_mono = mono;
    }

    public void Init(string userID, string accessKey, int groupId, int itemQty, Action<object> onResponseRecievedCallback)
    {
        Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();

        m_responseHandler.Init(typeof(GWContributeProductResponse), OnRequestCompleted);
        m_request = new WWWPostRequest("https://api.game.example/API-V3/rest.php?methodName=groupTask.contributeProduct", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
		m_request.AddField( "userId", userID );
		m_request.AddField( "accessToken", accessKey );
		// itemQty and groupId are added as ints, with the quantity under the key count.
		m_request.AddField("count", itemQty);
		m_request.AddField("group_id", groupId);
        m_requestHandler = new WWWPostRequestHandler(m_request, 60f);
    }
    
    public class GWContributeProductResponse
    {
        /// <summary>
        /// Names for numeric server codes. They are plain int-backed values, so an int can be cast
        /// to ErrorCodes; for example, 243 casts to PRODUCT_NOT_IN_INVENTORY.
        /// </summary>
        public enum ErrorCodes
        {
            USER_NOT_GROUP_MEMBER = 242,
            PRODUCT_NOT_IN_INVENTORY = 243,
            NO_ACTIVE_TASK = 244,
            USER_INVENTORY_LOW = 247,
        }

        private int m_status;

        [JsonProperty("status")]
        public int Status
        {
            get { return m_status; }
            set { m_status = value; }
        }

        private int totalContribution;

        [JsonProperty("totalContribution")]
        public int TotalContribution
        {
            get { return totalContribution; }
            set { totalContribution = value; }
        }

        private string m_message;

        /// <summary>
        /// The JSON key is status_message, so the property name differs from the wire name.
        /// </summary>
        [JsonProperty("status_message")]
        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        }
    }
}
