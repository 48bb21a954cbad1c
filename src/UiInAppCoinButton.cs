/*
 * A coin pack button: Init stores the pack's type, count and price and displays them, and a click
 * plays the tap sound, then reports those three values to the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiInAppCoinButton : MonoBehaviour {
    public Image icon;
    public Text title;
    public Text count;
    public Text price;
    int Type;
    int itemCount;
    float itemPrice;
    public System.Action<int, int, float> OnClick;

    public void Init(int _Type, string _title, int _count, float _price, Sprite _icon, Action<int, int, float> _OnClick) {
        Type = _Type;
        itemCount = _count;
        itemPrice = _price;

        title.text = _title;
        // N0 adds group separators and drops decimals, so a fractional price is shown rounded to a
        // whole number.
        count.text = itemCount.ToString("N0");
        price.text = itemPrice.ToString("N0");
        icon.sprite = _icon;
        OnClick = _OnClick;
    }

    public void OnClickBuy() {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);
        OnClick?.Invoke(Type, itemCount, itemPrice);
    }

}
