/*
 * Shows one inventory item's icon and quantity. When clicked, it hands itself to the callback from
 * Init, so the handler can read its box ID, item and product data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiMarketInventoryButton : MonoBehaviour
{
    public Image icon;
    public Text quantity;

    public Action<UiMarketInventoryButton> OnClick;

    private int m_boxID;
    public int boxID { get { return m_boxID; } }
    private Model.FVInventoryItem m_inventoryItem;
    public Model.FVInventoryItem inventoryItem { get { return m_inventoryItem; } }
    private Model.FVProductData m_productData;
    public Model.FVProductData productData { get { return m_productData; } }

    public void Init(int _boxId, Model.FVInventoryItem _item, Model.FVProductData _productData, int _quantity, Action<UiMarketInventoryButton> _OnClick)
    {
        m_boxID = _boxId;
        m_inventoryItem = _item;
        m_productData = _productData;
        // Product data must be non-null, because its icon is read directly. The displayed count
        // comes from the separate quantity argument, not from the item.
        icon.sprite = m_productData.Icon;
        quantity.text = _quantity.ToString();
        OnClick = _OnClick;
    }

    public void OnBtnClick()
    {
        if (OnClick != null)
        {
            OnClick(this);
        }
    }

}
