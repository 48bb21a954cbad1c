 /*
  * Buys an upgrade for a unit already placed on the map, identified by its user placeable unit ID,
  * paying with coins or sapphires through the map upgrade method. Init stores the callback and
  * sets a bool-typed handler bound to OnRequestCompleted. It then fills in the credentials, unit
  * ID and currency code and wraps the request.
  */
 using System;
using UnityEngine;
using Newtonsoft.Json;
using UniWWWKit;

using Model;

public class PurchasePlacableUnitUpgradeServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono = null;

    public PurchasePlacableUnitUpgradeServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, int placableUnitID, eCurrency currencyType, Action<object> onResponseRecievedCallback)
    {
        base.Init(onResponseRecievedCallback);

        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(bool), OnRequestCompleted);

        m_request = new WWWPostRequest(QGlobalConstants.SERVER_URL + Wparam.METHOD + Wparam.map_upgradePlaceableUnit, m_mono, m_responseHandler);

        m_request.AddField(Wparam.APPLICATION_KEY, Wparam.APPLICATION_KEY_VALUE);
        m_request.AddField(Wparam.ACCESS_TOKEN, accessKey);
        m_request.AddField(Wparam.USER_ID, userID);
        m_request.AddField(Wparam.USER_PLACEABLE_UNIT_ID, placableUnitID);

        // customized for the server
        if (currencyType == eCurrency.COINS)
        {
            // eCurrency.COINS becomes the server's COIN code and SAPPHIRES becomes its SAPPHIRE
            // code, both sent as integers. Any other currency hits the assert and leaves the
            // currency field out of the request.
            m_request.AddField(Wparam.CURRENCY_TYPE, (int)Wparam.currency_TYPE.COIN);
        }
        else if (currencyType == eCurrency.SAPPHIRES)
        {
            m_request.AddField(Wparam.CURRENCY_TYPE, (int)Wparam.currency_TYPE.SAPPHIRE);
        }
        else
        {
            QDebug.Assert(false, string.Empty);
        }

        m_requestHandler = new WWWPostRequestHandler(m_request);
    }
}
