/*
 * One barn inventory slot showing a product's icon, name and count. A click asks for confirmation,
 * and a yes passes the slot's index and product type to the owner's callback. The owner then calls
 * ReInit with the remaining quantity, which updates the label or removes the slot.
 */
using UnityEngine;
using UnityEngine.UI;

using Model;
using Delegates;
using System;

public class UiBarnSlotButton : MonoBehaviour
{
    FVProductData barnItemData;
    public Image icon;
    public Text name;
    public Text count;
    int itemIndex;
    int quantity;

    public Action<int, eProductType, UiBarnSlotButton> OnClick;

    public void Init(int _itemIndex, FVProductData _barnItemData, int _quantity, Action<int, eProductType, UiBarnSlotButton> _OnClick)
    {
        itemIndex = _itemIndex;
        barnItemData = _barnItemData;
        icon.sprite = barnItemData.Icon;
        quantity = _quantity;
        name.text = barnItemData.Name;
        count.text = quantity.ToString();

        OnClick = _OnClick;
    }

    public void ReInit(int _quantity)
    {
        quantity = _quantity;
        count.text = quantity.ToString();
        // Example: removing the last unit passes 0, so the slot destroys its own GameObject after
        // updating the text.
        if (_quantity <= 0)
        {
            Destroy(gameObject);
        }
    }

    public void OnBtnClick()
    {
        FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "You sure want to remove " + barnItemData.Name + " from your Barn?", RemoveItem);
    }

    /// <summary>
    /// Yes-callback of the confirmation popup; userData is not used, and nothing happens if no
    /// owner callback was given.
    /// </summary>
    public void RemoveItem(System.Object userData)
    {
        if (OnClick != null)
        {
            OnClick(itemIndex, barnItemData.type, this);
        }
    }
}
