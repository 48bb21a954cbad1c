/*
 * Runs the shop panel for buying coins with sapphires and buying sapphires as store products.
 * Awake loads the product list from a JSON resource. Init takes the player data and the back
 * action and opens one tab. Each tab clears the button container and creates buttons that all
 * report to OnBuyBtnClicked, which records the chosen type, count and price for the confirmation
 * and completion callbacks that follow. The panel registers for touches at high priority and,
 * while active, marks moved touches as used.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Q.Game;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class UiInAppController : MonoBehaviour, ITouchReciever {
    public enum PurchaseType {
        None,
        Coins,
        Sapphires
    }

    [System.Serializable]
    public class PurchseID {
        public string name;
        public int itemCount;
        public int price;
        public Sprite icon;
    }

    public GameObject inAppCoinBtn;
    public GameObject inAppGemBtn;
    public Transform inAppBtnParent;

    [Header("Storage CoinsIDs")]
    public List<PurchseID> CoinsPurchaseList;
    [Header("Storage SapphirdIDs")]
    public List<PurchseID> SapphirePurchaseList;

    private bool m_isInited;
    private Action m_onbackButtonClicked;
    private FVPlayerDataAdapter m_playerData;

    /// <summary>
    /// Filled from the IAPDetails resource; its order decides which SapphirePurchaseList icon each
    /// product gets.
    /// </summary>
    private List<IAPInfo> iapInfoList;
    private object _userdata;

    /// <summary>
    /// Set by OnBuyBtnClicked and read later by the confirmation and completion handlers, so these
    /// fields always describe the most recent button clicked.
    /// </summary>
    int m_lastselected_purchaseType;
    int m_lastselected_count;
    float m_lastselected_price;

    public bool IsInited
    {
        get
        {
            return m_isInited;
        }
    }

    private void Awake() {
        Debug.Log(IAPButton.IAPButtonStoreManager.Instance.ToString());
        LoadIAPData();
    }

    // Use this for initialization
    void Start()
    {
        // This registration is paired with UnRegister in OnDestroy.
        FVApplication.instance.touchEventSender.Register(this, (int)QAppContext.TouchEventsPriority.HIGH);
    }

    void OnDestroy()
    {
        FVApplication.instance.touchEventSender.UnRegister(this);
    }

    private void LoadIAPData() {
        iapInfoList = new List<IAPInfo>();
        TextAsset textList = Resources.Load<TextAsset>("IAPDetails");
        Debug.Log(textList);
        // Deserializing replaces the empty list created above; if the resource is missing,
        // textList is null and reading .text throws.
        iapInfoList = JsonConvert.DeserializeObject<List<IAPInfo>>(textList.text);
    }

    public void Init(FVPlayerDataAdapter playerData, bool isSapphire, Action onBackButtonClicked)
    {
        m_playerData = playerData;
        m_onbackButtonClicked = onBackButtonClicked;
        if (!isSapphire)
        {
            OnCoinPurchaseTabClick();
        }
        else
        {
            OnSapphirePurchaseTabClick();
        }
        // Set only after the first tab has been built.
        m_isInited = true;
    }

    public void OnCoinPurchaseTabClick() {
        // Clearing first keeps repeated tab clicks from stacking duplicate buttons.
        FVUtilities.DeleteAllChildren(inAppBtnParent);
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);
        PopulateCoinPurchaseView(PurchaseType.Coins, CoinsPurchaseList);
    }

    public void OnSapphirePurchaseTabClick() {
        FVUtilities.DeleteAllChildren(inAppBtnParent);
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP, null, FVApplication.eSessionTypes.Main);
        // The sapphire tab is built from the loaded store products, not from the inspector list.
        PopulateGemPurchaseView(PurchaseType.Sapphires, iapInfoList);
    }

    public void OnBackButtonClicked() {
        FVUtilities.DeleteAllChildren(inAppBtnParent);

        if (m_onbackButtonClicked != null)
        {
            m_onbackButtonClicked.Invoke();
        }
    }

    public void PopulateCoinPurchaseView(PurchaseType purchaseType, List<PurchseID> purchaseIdList) {
        foreach(var purchseID in purchaseIdList) {
            GameObject goOfBtn = Instantiate(inAppCoinBtn);
            goOfBtn.transform.SetParent(inAppBtnParent, false);

            UiInAppCoinButton btn = goOfBtn.GetComponent<UiInAppCoinButton>();
            btn.Init((int)purchaseType, purchseID.name, purchseID.itemCount, purchseID.price, purchseID.icon, OnBuyBtnClicked);
        }
    }
    /// <summary>
    /// Icons come from SapphirePurchaseList at the same index, so that list needs at least as many
    /// entries as the product list; the index is also appended to each button's name.
    /// </summary>
    public void PopulateGemPurchaseView(PurchaseType purchaseType, List<IAPInfo> purchaseIdList) {
        for(int i = 0; i < purchaseIdList.Count; i++) {
            GameObject goOfBtn = Instantiate(inAppGemBtn);
            goOfBtn.transform.SetParent(inAppBtnParent, false);
            UiInAppGemButton btn = goOfBtn.GetComponent<UiInAppGemButton>();
            goOfBtn.name += i.ToString();
            var roductId = purchaseIdList[i];
            btn.Init((int)purchaseType, roductId.productId, roductId.description, roductId.amount, roductId.gems, SapphirePurchaseList[i].icon, OnBuyBtnClicked);
        }
    }


    /// <summary>
    /// This overload pairs three lists by index: store details, loaded IAPInfo entries and icons.
    /// All of them must be at least as long as purchaseIdList.
    /// </summary>
    public void PopulateGemPurchaseView(PurchaseType purchaseType, List<SocialController.FBInAppDetails> purchaseIdList) {
        for(int i = 0; i < purchaseIdList.Count; i++) {
            GameObject goOfBtn = Instantiate(inAppGemBtn);
            goOfBtn.transform.SetParent(inAppBtnParent, false);
            UiInAppGemButton btn = goOfBtn.GetComponent<UiInAppGemButton>();
            goOfBtn.name += i.ToString();
            var roductId = purchaseIdList[i];
            btn.Init((int)purchaseType, purchaseIdList[i], iapInfoList[i], SapphirePurchaseList[i].icon, OnBuyBtnClicked);
        }
    }

    public void OnBuyBtnClicked(int purchaseType, int count, float price) {
        m_lastselected_purchaseType = purchaseType;
        m_lastselected_count = count;
        m_lastselected_price = price;
        Debug.Log("BUY BUTTON CLICKED >>>>>>>>");
        if(purchaseType == (int)PurchaseType.Coins) {
            // For coins, price is a sapphire cost: a pack priced 20 needs 20 sapphires available
            // before the confirmation popup appears; otherwise the player is offered the sapphire
            // tab.
            if(m_playerData.IsCurrencyAvailable(Model.eCurrency.SAPPHIRES, (int)price)) {
                FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Would you like to purchase " + m_lastselected_count.ToString()
                    + " coins for " + m_lastselected_price.ToString() + " Sapphires?", OnPurchaseCoinsWithSapphiresClicked);
            } else {
                FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "You don't have enough Sapphires! Should I take you to Sapphires Store?", OnGoToSapphiresPageClicked);
            }
        }else if(purchaseType == (int)PurchaseType.Sapphires) {
            // Sapphire buttons report only after their purchase finishes, so this requests
            // m_lastselected_count sapphires from the player data with no further prompt.
            OnPurchaseSapphiresClicked(_userdata);
        }
        else {
            QDebug.Assert(false, string.Empty);
        }
    }

    public void OnPurchaseCoinsWithSapphiresClicked(object userData)
    {
        // Runs from the Yes button; the sapphire price is deducted only later, in
        // OnGoldPurchaseCompleted.
        m_playerData.PurchaseCoins(m_lastselected_count, OnGoldPurchaseCompleted);
    }

    public void OnAdRewardsapphire(object userData) {
        m_playerData.PurchaseCoins(2, OnGoldPurchaseCompleted);
    }
    public void OnAdRewardcoins(object userData) {
        m_playerData.PurchaseCoins(200, OnGoldPurchaseCompleted);
    }
    public void OnPurchaseSapphiresClicked(object userData) {
        m_playerData.PurchaseSapphires(m_lastselected_count, OnSapphirePurchaseCompleted);
    }

    void OnSapphirePurchaseCompleted()
    {
        FVApplication.instance.EventManager.raiseSync(new QIEvent((int)CommonEventEnum.eEventType.EVENT_UI_EVENT, (int)CommonEventEnum.eEventID.UI_OnSapphirePurchaseCompleted, null));
        FVApplication.instance.analyticsController.OnCoinNGemPurchase("Sapphire", m_lastselected_count.ToString());
        FireBaseAnalyticController.GetInstance().OnCoinNGemPurchase("Sapphire", m_lastselected_count.ToString());
    }

    void OnGoldPurchaseCompleted() {

        // Deducts the recorded price as a whole number of sapphires. The purchase event and
        // analytics are sent from the service callback whatever its response flag says.
        FVApplication.instance.m_session.m_myPlayerDataAdapter.DeductCurrencyUsingServiceCall((int)m_lastselected_price, 0, (bool response) => {
            FVApplication.instance.EventManager.raiseSync(new QIEvent((int)CommonEventEnum.eEventType.EVENT_UI_EVENT, (int)CommonEventEnum.eEventID.UI_OnCoinsPurchaseCompleted, null));
            FVApplication.instance.analyticsController.OnCoinNGemPurchase("Coins", m_lastselected_count.ToString());
            FireBaseAnalyticController.GetInstance().OnCoinNGemPurchase("Coins", m_lastselected_count.ToString());

            return;
        });
    }

    public void OnGoToSapphiresPageClicked(object userData)
    {
        OnSapphirePurchaseTabClick();
    }

    public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
    }

    public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;
        //remove this to stop blocking mouse events    
        if (this.gameObject.activeSelf)
            touchData.SetAsUsed();
    }

    public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
    {
        if (touchData.isInValid) return;

    }

    public class IAPInfo {
        /// <summary>
        /// Field names are matched against the JSON keys in IAPDetails; amount becomes the button's
        /// price and gems the count it reports.
        /// </summary>
        public string productId;
        public string description;
        public float amount;
        public int gems;
    }

}
