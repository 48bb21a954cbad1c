/*
 * A sapphire pack button with two setups: a store product handled through an IAP button, or a web
 * product bought through the social controller with the plain button. In both setups a finished
 * purchase calls OnClickBuy, which plays the tap sound and reports type, gem count and price to
 * the callback.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UiInAppGemButton : MonoBehaviour {
    public Image icon;
    public Text title;
    public Text count;
    public Text price;
    public IAPButton iapButton;
    public Button buyButton;


    int Type;
    int itemCount;
    float itemPrice;
    string productId;
    public System.Action<int, int, float> OnClick;

    public void Init(int _Type, string _productId, string _description, float _amount,int _gems, Sprite _icon, System.Action<int, int, float> _OnClick) {
        Type = _Type;
        productId = _productId;
        itemCount = _gems;
        itemPrice =  _amount;

        title.text = _description;
        count.text = itemCount.ToString("N0");
        icon.sprite = _icon;
        OnClick = _OnClick;

        // The product id is set before UpdateText so the IAP button refreshes for this product.
        // The completion listener is added on every Init, and each button the controller creates
        // gets one Init.
        iapButton.productId = productId;
        buyButton.enabled = true;
        iapButton.UpdateText();
        iapButton.onPurchaseComplete.AddListener((product) => {
            OnClickBuy();
        });
        // This runs last so the marker is removed from whatever the title holds after UpdateText.
        title.text = title.text.Replace("(VOW)", string.Empty);
    }

    public void Init(int _Type, SocialController.FBInAppDetails idDetails,UiInAppController.IAPInfo iapInfo, Sprite _icon, System.Action<int, int, float> _OnClick) {
        Type = _Type;
        productId = idDetails.product_id;
        // itemPrice is not set on this path and keeps its previous value, which is 0 for a new
        // button.
        itemCount = iapInfo.gems;

        title.text = idDetails.title;
        count.text = idDetails.description;
        price.text = idDetails.price;
        icon.sprite = _icon;
        OnClick = _OnClick;

        buyButton.enabled = true;
        iapButton.enabled = false;
        buyButton.onClick.AddListener(OnWebInAppClick);
    }

    public void OnWebInAppClick() {
        FVApplication.instance.m_session.SocialController.PurchaseProduct(productId, (x) => { OnClickBuy(); }, null);
    }

    public void OnClickBuy() {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);
        OnClick?.Invoke(Type, itemCount, itemPrice);
    }

}
