/*
 * A single-product order button that shows the product name or icon, the rewards and a have/need
 * quantity, and reports clicks to OnClick by box number. Its MarkAsLoaded shows a heads-up naming
 * the product and flips the button label, and unlike UiOrderProduct it does not skip a repeated
 * call.
 */
using Model;
using System;
using UnityEngine.UI;
using UnityEngine;

public class UiOrderRawItem : UiOrderboardItemBase
{
    public Text name;
    public Image icon;
    public Text price;
    public Text xp;
    public Text quantity;
    public Text LoadTxt;
    public Action<int> OnClick;

    int index;
    FVOrderBoardBox orderBoxData;
    GetProductInInventoryCount m_getProductInInventoryCount;
    bool m_isLoaded;
    /// <summary>
    /// The stock count is passed in once and not read through the delegate, so the quantity text,
    /// such as 2/6 for 2 held and 6 needed, changes only on a new Init. A null or empty product
    /// list returns before OnClick is set.
    /// </summary>
    public void Init(int _index, FVOrderBoardBox _orderBoxData, int _productCount, Action<int> _OnClick, GetProductInInventoryCount getProductInInventoryCount)
    {
        QDebug.Assert(false);

        index = _index;
        m_getProductInInventoryCount = getProductInInventoryCount;
        name.text = string.Empty;
        LoadTxt.text = "Load";
        orderBoxData = _orderBoxData;
        price.text = orderBoxData.Currency.ToString();
        xp.text = orderBoxData.Points.ToString();
        if (orderBoxData.productList == null || orderBoxData.productList.Length == 0)
        {
            QDebug.Assert(false, "Order box data is incorrect. ");
            return;
        }
        quantity.text = _productCount + "/" + (orderBoxData.productList[0].quantity).ToString();
        OnClick = _OnClick;
        FetchingProductData();
    }

    /// <summary>
    /// Uses the product's icon when the session has data for it, and otherwise shows the enum name
    /// as text.
    /// </summary>
    private void FetchingProductData()
    {
        FVProductData item = FVApplication.instance.m_session.GetProduct(orderBoxData.productList[0].productType);
        if (item != null)
        {
            icon.sprite = item.Icon;
        }
        else {
            name.text = orderBoxData.productList[0].productType.ToString();
        }
    }
   
    public override void MarkAsLoaded(bool loaded)
    {

        if (loaded)
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText(orderBoxData.productList[0].productType.ToString() + " Loaded", 1.5f);
            LoadTxt.text = "Unload";
        }
        else
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText(orderBoxData.productList[0].productType.ToString() + " Unloaded", 1.5f);
            LoadTxt.text = "Load";
        }
    }

    public void OnLoadClick()
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
        if (OnClick != null)
        {
            OnClick(index);
        }
    }
}
