/*
 * Fills one deal slot from an FVMarketBox. It takes the icon and name from the session's product
 * data, or leaves them blank if no product is found. It also shows the seller name, the quantity,
 * the cost and an optional sold marker. It then stores the click callback and activates itself.
 * OnBtnClick hands the button itself to that callback, which reads dealBoxDetails, for example the
 * seller's userID.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Model;

public class UiDealPostButton : MonoBehaviour
{
    public Image icon;
    public Text productName;
    public Text userName;
    public Text quantity;
    public Text price;
    public GameObject soldGrp;
    public Action<UiDealPostButton> OnClick;

    private FVMarketBox m_dealBoxDetails;
    private int itemPrice;

    public FVMarketBox dealBoxDetails
    {
        get { return m_dealBoxDetails; }
    }

    public void Init(FVMarketBox _dealBoxDetails, Action<UiDealPostButton> _OnClick)
    {
        m_dealBoxDetails = _dealBoxDetails;
        FVProductData productData = FVApplication.instance.m_session.GetProduct(_dealBoxDetails.productType);
        if (productData != null)
        {
            icon.sprite = productData.Icon;
            productName.text = productData.Name;
        }
        else
        {
            icon.sprite = null;
            productName.text = string.Empty;
        }
        userName.text = _dealBoxDetails.userName;
        // A quantity of 5 is shown as "x5".
        quantity.text = "x" + _dealBoxDetails.quantity.ToString();
        itemPrice = _dealBoxDetails.cost;
        if (soldGrp != null)
        {
            soldGrp.SetActive(_dealBoxDetails.isSold);
        }
        price.text = itemPrice.ToString();
        OnClick = _OnClick;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Does nothing if Init has not supplied a callback.
    /// </summary>
    public void OnBtnClick()
    {
        if (OnClick != null)
            OnClick(this);
    }
  
}
