/*
 * Drives one slot row of a production queue. Init stores the unit, product, cost and callbacks,
 * shows one of the empty, unlocked, purchasable or locked groups, and decides whether the video-ad
 * button is visible. While a product occupies the slot, Update reads the unit's remaining and
 * total time every frame to refresh the timer, progress bar and instant-finish gem cost. The
 * button handlers pass the slot index or the upgrade cost back to the owner through the callbacks
 * given to Init. The ad cooldown is stored under one PlayerPrefs key that every queue item reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class UiOptionsMenuQueueItem : MonoBehaviour
{
    public GameObject grpEmpty;
    public GameObject grpQueueItemUnlocked;
    public GameObject grpQueueItemPurchasable;
    public GameObject grpQueueItemLocked;
    public GameObject grpInstantCompleteAndTimers;
    public Button instantCompletionButton;
    public Button videoAdBtn;
    public Image icon;
    FVUnitOnMap m_unit;
    public Text name;
    public Text Timer;
    public CustomSlider timerSlider;
    public Text upgradeCostText;
    public Text finishNowGemsCountText;


    Model.FVProductData m_productData;

    eType m_type;

    int m_queueIndex;

    Action<int, int> m_OnFinishInstantlyClicked;

    bool m_lockUpgrades;

    int upgradeCost;
    Delegates.ReturnBoolDelegate shouldLockInstantCompletionButton;

    public Action<int> m_onPurchaseUpgradeClicked;
    Action<int> m_onAdClicked;
    bool isBGStopped;
    /// <summary>
    /// UTC instant before which the ad button stays hidden. DateTime.MinValue means there is no
    /// cooldown.
    /// </summary>
    DateTime noAdsTill = DateTime.MinValue;

    public void Init(eType type, int queueIndex, FVUnitOnMap _unit, Model.FVProductData _productData, bool lockUpgrades, int upgradeCost, bool showInstantCompletionButton, Delegates.ReturnBoolDelegate shouldLockInstantCompletionButton, Action<int> onPurchaseUpgradeClicked, Action<int, int> OnFinishInstantlyClicked, Action<int> onAdClicked)
    {
        m_type = type;
        m_unit = _unit;
        m_productData = _productData;
        m_queueIndex = queueIndex;
        m_onAdClicked = onAdClicked;
        m_onPurchaseUpgradeClicked = onPurchaseUpgradeClicked;
        m_OnFinishInstantlyClicked = OnFinishInstantlyClicked;
        m_lockUpgrades = lockUpgrades;
        this.upgradeCost = upgradeCost;

        upgradeCostText.text = upgradeCost.ToString();
        this.shouldLockInstantCompletionButton = shouldLockInstantCompletionButton;
        grpEmpty.gameObject.SetActive(false);
        grpQueueItemUnlocked.gameObject.SetActive(false);
        grpQueueItemPurchasable.gameObject.SetActive(false);
        grpQueueItemLocked.gameObject.SetActive(false);

        if (type == eType.SHOW_PRODUCT)
        {
            if (m_productData != null)
            {
                grpQueueItemUnlocked.gameObject.SetActive(true);
                if (m_productData != null)
                {
                    Model.FVProductData productData = m_productData;
                    icon.sprite = productData.Icon;
                    name.text = productData.type.ToString();
                    // Init shows raw whole seconds, so 90.7 left reads 90. Update replaces this
                    // with the formatted string on the next frame.
                    float left = m_unit.TimeRemainingToCompleteTheQueueItem(m_queueIndex);
                    int seconds = ((int)(left));
                    Timer.text = seconds.ToString();
                    Timer.enabled = true;
                    grpInstantCompleteAndTimers.SetActive(showInstantCompletionButton);
                }
            }
            else
            {
                grpEmpty.SetActive(true);
            }
        }
        else if (type == eType.SHOW_PURCHASE)
        {
            grpQueueItemPurchasable.gameObject.SetActive(true);
        }
        else if (type == eType.SHOW_LOCKED)
        {
            grpQueueItemLocked.gameObject.SetActive(true);
        }

        noAdsTill = DateTime.MinValue;

        if (videoAdBtn != null)
        {
			// When upgrades are locked, the stored cooldown is not read, noAdsTill stays MinValue,
			// and the ad button is shown.
			if (!m_lockUpgrades) {
				if (PlayerPrefs.HasKey ("Instant_Complete_ad")) {
                    try {
						long binary = 0;
						// The stored value is a DateTime.ToBinary long, as AfterAdComplete writes
						// it. A parse failure deletes the key and clears the cooldown.
						binary = long.Parse (PlayerPrefs.GetString ("Instant_Complete_ad"));
						noAdsTill = DateTime.FromBinary (binary);
					} catch (Exception) {
						QDebug.LogError ("ERROR. unable to parse data in Instant_Complete_ad attack");
						PlayerPrefs.DeleteKey ("Instant_Complete_ad");
						noAdsTill = DateTime.MinValue;
					}
				}
			}
		
			videoAdBtn.gameObject.SetActive (QServerTime.GetUTC > noAdsTill);
        }
    }

    private void Update()
    {
        if (m_type == eType.SHOW_PRODUCT && m_productData != null)
        {
            float left = m_unit.TimeRemainingToCompleteTheQueueItem(m_queueIndex);
            int seconds = ((int)(left));
            Timer.text = FVUtilities.GetFullTimeString(seconds);
            // The bar fills with the elapsed fraction. For example, 30 s left of 120 s total gives
            // 1 - 0.25 = 0.75.
            timerSlider.fillBar.fillAmount = 1- m_unit.TimeRemainingToCompleteTheQueueItem(m_queueIndex) / m_unit.GetTotalTimeOfTheQueueItem(m_queueIndex);
            finishNowGemsCountText.text = (m_unit.GetInstantProductCompletionCost()).ToString();
            // The instant-finish button is enabled while at least one whole second remains, and
            // disabled once the truncated seconds reach zero.
            if (seconds > 0 && !instantCompletionButton.isActiveAndEnabled)
            {
                instantCompletionButton.enabled = true;
            }
            else if (seconds < 1)
            {
                instantCompletionButton.enabled = false;
            }
        }
    }

    /// <summary>
    /// Returns -1 for rows that hold no product. FinishNowClick forwards this value unchanged.
    /// </summary>
    public int GetGemCountNeeded()// Only call if type is product
    {
        if (m_type == eType.SHOW_PRODUCT && m_productData != null)
            return m_unit.GetInstantProductCompletionCost();
        else
            return -1;
    }

    public void OnPurchaseUpgradeButtonClicked()
    {
        if (m_onPurchaseUpgradeClicked != null)
            m_onPurchaseUpgradeClicked(upgradeCost);
    }

    public void FinishNowClick()
    {
        // Only the head slot, index 0, is expected to offer instant finishing.
        QDebug.Assert(m_queueIndex == 0, string.Empty);
        if (m_OnFinishInstantlyClicked != null)
            m_OnFinishInstantlyClicked(m_queueIndex, GetGemCountNeeded());
    }

    public void WatchAd()
    {
        FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Watch an Ad video to skip the waiting time & instantly create the item.", ShowAd);
    }

    void ShowAd(object obj)
    {
        // Only stops the background music here. It resumes in AfterAdComplete, when the app
        // unpauses, or when this object is destroyed, whichever comes first.
        isBGStopped = true;
        FVApplication.instance.m_audioManager.Stop(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND);
    }

    private void AfterAdComplete()
    {
        if (isBGStopped)
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND);
            isBGStopped = false;
        }
        // Starts a 30-minute cooldown and saves it so that rows built later read it in Init. The
        // button hides at once because the current time is before noAdsTill.
        noAdsTill = QServerTime.GetUTC.AddHours(0.5f);
        PlayerPrefs.SetString("Instant_Complete_ad", noAdsTill.ToBinary().ToString());
        PlayerPrefs.Save();
        videoAdBtn.gameObject.SetActive(QServerTime.GetUTC > noAdsTill);

        if (m_onAdClicked != null)
            m_onAdClicked(m_queueIndex);
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Music stopped for an ad resumes when the app returns from pause.
        if (!pauseStatus)
            if (isBGStopped)
            {
                isBGStopped = false;
                FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND);
            }
    }

    private void OnDestroy()
    {
        if (isBGStopped)
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.MUSIC_MAIN_BACKGROUND);
            isBGStopped = false;
        }
    }

    /// <summary>
    /// The purchase is confirmed in a popup only when upgrades are not locked.
    /// OnPurchaseUpgradeButtonClicked calls the same callback with no lock check and no popup.
    /// </summary>
    public void OnUpgradeClick()
    {
        if (!m_lockUpgrades)
        {
            FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Do you want to buy this slot for "+ upgradeCost.ToString() + " sapphires?", OnUpgradeYesClicked);
        }
    }

    void OnUpgradeYesClicked(object userData)
    {
        Debug.Log("YES 1.......... ");
        if (m_onPurchaseUpgradeClicked != null)
            m_onPurchaseUpgradeClicked(upgradeCost);
    }

    public enum eType
    {
        SHOW_PRODUCT,
        SHOW_PURCHASE,
        SHOW_LOCKED
    }
}
