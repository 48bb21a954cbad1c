/*
 * Renders one shop entry from unit data: name, optional description, icon, price in coins or gems,
 * have/max count and next unlock level. A purchase is reported only after a press-and-hold.
 * OnItemImageClick starts a countdown that Update drains while the first touch stays near the
 * press point; when it runs out, the callback given to Init fires once. Pointer up, or drifting
 * too far, cancels the hold. The hold also runs on a disabled item, which is why the controller's
 * callback checks IsEnabled.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UiShopItem : MonoBehaviour
{
	public Text itemName;
	public Text itemDescription;
	public Image icon;
	public Image itemPickUpTimer;



	/// <summary>
	/// Reads from the stored data, so it works only after Init.
	/// </summary>
	public Model.ePlacableUnitType itemType
	{
		get { return m_itemData.type; }
	}

	private Model.FVPlacableUnitData m_itemData;
    public Button button;
	private System.Action<Model.ePlacableUnitType, UiShopItem> OnItemClick;

    public Text countTxt;

    public GameObject coinsGroup; 
    public Text coinsCountText;  
    public GameObject GemsGroup;
    public Text gemsCountText;  
	public Text unlocksAtText;  

	private bool m_inited;
	public bool IsInited
	{
		get { return m_inited; }
	}

	/// <summary>
	/// Can be called again to refresh an item in place. It overwrites everything it sets, except
	/// the unlock row, which it changes only when haveCount equals maxCount.
	/// </summary>
	public void Init(Model.FVPlacableUnitData _itemData, bool isEnabled, int haveCount, int maxCount, int nextUnlockLevelCount, bool showCount, System.Action<Model.ePlacableUnitType, UiShopItem> _OnItemClick)
	{
		m_itemData = _itemData;
        
		Model.ePlacableUnitClassificationInStore categoryType = m_itemData.GetClassification();

		itemName.text = m_itemData.Name;

		if (itemDescription != null)
		{
			itemDescription.text = m_itemData.Description;
		}

		OnItemClick = _OnItemClick;
		icon.sprite = m_itemData.Icon;

        button.interactable = isEnabled;

        bool isGems;
        // isGems decides which price group is shown with the cost: gems when true, coins
        // otherwise.
        var currencyCount = m_itemData.GetUnitPurchaseCost(out isGems);
        if (isGems == true)
        {
            coinsGroup.SetActive(false);
            GemsGroup.SetActive(true);
            gemsCountText.text = currencyCount.ToString();
        }
        else
        {

            coinsGroup.SetActive(true);
            GemsGroup.SetActive(false);
            coinsCountText.text = currencyCount.ToString();
        }
       
        itemPickUpTimer.gameObject.SetActive(false);

		if (showCount == true)
		{
			// For example, 2 placed against a cap of 5 shows 2/5.
			countTxt.text = haveCount.ToString() + "/" + maxCount.ToString();
		}
		else
		{
			countTxt.text = string.Empty;
		}

        // Default buildings show neither a count nor a price, overriding the lines above.
        if (m_itemData.IsThisDefaultBuilding())
        {
            countTxt.text = string.Empty;
            coinsGroup.SetActive(false);
            GemsGroup.SetActive(false);
        }

		// At the cap, a positive next unlock level shows "Level N" in the unlock row, which is the
		// text's parent; zero or a negative value hides the row.
		if (haveCount == maxCount)
		{
			if (nextUnlockLevelCount > 0)
			{
				unlocksAtText.text = "Level " + nextUnlockLevelCount;
				unlocksAtText.gameObject.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				unlocksAtText.gameObject.transform.parent.gameObject.SetActive(false);
			}
		}

        m_inited = true;
	}

    public bool IsEnabled()
    {
        return button.interactable;
    }

	public void OnDisable()
	{
	}

    /// <summary>
    /// Hold state: whether a hold is armed, the time left and the pointer position at the press.
    /// The hold length is 0.25 seconds unless the inspector sets another value.
    /// </summary>
    private bool m_onTryingToDragPlacableUnit = false;
    private float m_mouseClickTimer;
    private Vector2 m_onMouseClickStartPosition = Vector2.zero;
    [SerializeField]
    private float dragDelay = 0.25f;
    /// <summary>
    /// Shows the timer fill only when the button is interactable, plays the drag sound and arms the
    /// countdown at the press position.
    /// </summary>
    public void OnItemImageClick()
    {
        itemPickUpTimer.gameObject.SetActive(button.IsInteractable());

        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_DRAG_DROP);

        m_mouseClickTimer = dragDelay;
        m_onTryingToDragPlacableUnit = true;

        m_onMouseClickStartPosition = Input.mousePosition;
        
    }

    /// <summary>
    /// Called on pointer up: cancels the hold and resets the fill for the next press.
    /// </summary>
    public void OnItemDroped()
    {
        itemPickUpTimer.fillAmount = 1;
        itemPickUpTimer.gameObject.SetActive(false);
        m_onTryingToDragPlacableUnit = false;
    }

    void Update()
    {
        if (m_onTryingToDragPlacableUnit == true)
        {

            // The hold continues only while a touch is down and the first touch stays within a
            // tenth of the screen width of the press point, for example 108 pixels on a 1080-wide
            // screen.
            if (Input.touchCount == 0 || Vector2.Distance(Input.GetTouch(0).position, m_onMouseClickStartPosition) > (Screen.width / 10f))
            {
                m_onTryingToDragPlacableUnit = false;
                return;
            }
        
            m_mouseClickTimer -= Time.deltaTime;
            // The fill is the fraction of time left: 0.1 s into a 0.25 s hold leaves 0.15 s, so
            // the fill is 0.6.
            itemPickUpTimer.fillAmount = m_mouseClickTimer * (1 / dragDelay);
            if (m_mouseClickTimer < 0)
            {
                if (OnItemClick != null)
                {
                    // Fires once, because the flag is cleared right after; another purchase needs
                    // a new press.
                    OnItemClick(m_itemData.type, this);
                }

                m_onTryingToDragPlacableUnit = false;
            }
        }
    }

   
}
