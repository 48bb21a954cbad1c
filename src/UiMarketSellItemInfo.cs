/*
 * Drives the panel where a player sets up one inventory item for sale in a market box: a stepper
 * for quantity and total price, plus a choice of free or paid advertisement. Init loads the item
 * and its server limits and starts both values at their minimums. The +/- buttons report pointer
 * down and up, and Update turns a press held past half a second into one step per frame. The two
 * advertisement toggles are kept mutually exclusive, and the free one is allowed only once server
 * UTC has passed the stored start time. The sell button hands this component to the OnClick
 * callback, which reads its fields.
 */
using System;
using Model;
using UnityEngine;
using UnityEngine.UI;

public class UiMarketSellItemInfo : MonoBehaviour
{
    /// <summary>
    /// Selects which value a +/- press changes. UI events pass it as an int that is cast back. none
    /// matches no case, so such a press only refreshes the labels.
    /// </summary>
    public enum IncrementType
    {
        none,
        quantity,
        cost
    }

    //Ui references
    public Text name;
    public Image icon;
    public Text quantity;
    public Text cost;
    [SerializeField]
    private Text m_freeAdvertizementLabelText;
    [SerializeField]
    private Toggle m_freeAdvertizeToggleButton;
    [SerializeField]
    private Toggle m_paidAdvertizeToggleButton;

    //adding Events
    public Action<UiMarketSellItemInfo> OnClick;

    public bool IsFreeAdvertizementEnabled
    {
        get
        {
            return m_freeAdvertizeToggleButton.isOn;
        }
    }

    public bool IsPaidAdvertizementEnabled
    {
        get
        {
            return m_paidAdvertizeToggleButton.isOn;
        }
    }

    /// <summary>
    /// Called when the sell screen opens and again after user data refreshes. It stores when the
    /// free advertisement becomes usable and pre-checks the free toggle if that time has passed. It
    /// always clears the paid toggle, so the panel starts with either free selected or nothing
    /// selected.
    /// </summary>
    public void SetAdvertizementTime(DateTime freeAdvertizeStartTime)
    {
        m_freeAdvertizeStartTime = freeAdvertizeStartTime;
        
        m_freeAdvertizeToggleButton.isOn = CanFreeAdvertizementBeEnabled();

        m_paidAdvertizeToggleButton.isOn = false;
    }

    [HideInInspector]
    public int boxId;

    [HideInInspector]
    public int currQty;

    /// <summary>
    /// Total price for all currQty units, not a per-unit price.
    /// </summary>
    [HideInInspector]
    public int currPrice;
    /// <summary>
    /// Per-unit price used to rebuild currPrice when the quantity changes; e.g. setPrice 5 with
    /// quantity 3 gives currPrice 15.
    /// </summary>
    int setPrice;

    /// <summary>
    /// True between a +/- pointer down and its pointer up; isMinusDown tells which of the two was
    /// pressed.
    /// </summary>
    bool isHoldDown;
    /// <summary>
    /// Seconds a press must last before Update starts repeating steps; reset to half a second on
    /// every pointer down.
    /// </summary>
    float tapHoldDelay = .5f;
    bool isMinusDown;

    [HideInInspector]
    public FVInventoryItem item;
    FVProductData productData;

    /// <summary>
    /// MinValue makes the free advertisement count as available until SetAdvertizementTime supplies
    /// a real time.
    /// </summary>
    DateTime m_freeAdvertizeStartTime = DateTime.MinValue;

    //Min and Max values of each product and rawItem
    int minQty;
    int maxQty;
    int minPrice;
    int maxPrice;

    IncrementType selectedBtnType;

    //Called upon selecting an product
    public void Init(int _boxId, FVInventoryItem _item, FVProductData _productData, Action<UiMarketSellItemInfo> _OnClick)
    {
        boxId = _boxId;
        item = _item;
        productData = _productData;
        name.text = _productData.Name;
        icon.sprite = productData.Icon;
        OnClick = _OnClick; //adding sell button callback
        icon.gameObject.SetActive(true);
        // Sets the limits and resets quantity, total and per-unit price, so selecting an item
        // always starts over at the minimum.
        GetMinMaxOfProduct();
        quantity.text = currQty.ToString();
        cost.text = currPrice.ToString();
    }

    private bool CanFreeAdvertizementBeEnabled()
    {
        // A start time in the future means the free advertisement is still waiting.
        return m_freeAdvertizeStartTime < QServerTime.GetUTC;
    }

    private void UpdateAdvertizeValues()
    {
        if (CanFreeAdvertizementBeEnabled())
        {
            m_freeAdvertizementLabelText.text = "Free Advertisement for 5 mins";
        }
        else
        {
            // Shows the remaining wait in whole seconds from server UTC to the start time,
            // formatted by FVUtilities.GetFullTimeString.
            m_freeAdvertizementLabelText.text = "Free advertisement in " + FVUtilities.GetFullTimeString((int)(m_freeAdvertizeStartTime - QServerTime.GetUTC).TotalSeconds);
        }
    }
    //Checking for hold down input on +/- buttons
    public void Update()
    {
        // While a press is held and the delay is not used up, only count the delay down; a short
        // tap is handled by the pointer-up methods instead.
        if (tapHoldDelay > 0 && isHoldDown)
        {
            tapHoldDelay -= Time.deltaTime;
        }
        else
        {
            // Once a held press outlasts the delay, step once per frame until release.
            if (isHoldDown && isMinusDown)
            {
                OnClickMinus((int)selectedBtnType);
            }
            else
            {
                if(isHoldDown)
                {
                    OnClickPlus((int)selectedBtnType);
                }
            }
        }

        // Refreshed every frame so the countdown label keeps pace with server time.
        UpdateAdvertizeValues();
    }

    //getting min and max values of the selected product
    void GetMinMaxOfProduct()
    {
        FVProductPropertyData _property = FVApplication.instance.m_references.m_serverData.GetProductPropertyData(item.type);
        minQty = _property.MinCount;
        // Quantity cap is the smaller of the owned amount and the server maximum; e.g. owning 4
        // with MaxCount 20 caps at 4.
        maxQty = Mathf.Min(item.quantity, _property.MaxCount);
        minPrice = _property.MinCost;
        maxPrice = _property.MaxCost;
        // Quantity starts at minQty, and the total starts at minPrice, which also becomes the
        // per-unit price.
        currQty = minQty;
        currPrice = minPrice;
        setPrice = currPrice;
        quantity.text = currQty.ToString();
        cost.text = currPrice.ToString();
    }

    //Sell button callback
    public void OnSellButtonClicked()
    {
        // At least one advertisement toggle must be on. Otherwise a heads-up text asks for a
        // choice and nothing is handed on.
        if (!m_freeAdvertizeToggleButton.isOn && !m_paidAdvertizeToggleButton.isOn)
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Select advertisment type", 1f, false);
            return;
        }

        // The callback reads boxId, item, currQty, currPrice and the toggles, so it must run
        // before the icon and name are cleared.
        if (OnClick != null) OnClick(this);
        icon.gameObject.SetActive(false);
        name.text = string.Empty;
    }

    public void OnAdvertizementClicked()
    {
        // Switching free on while its start time is still ahead turns it back off. A free choice
        // that stays on clears the paid one.
        if(m_freeAdvertizeToggleButton.isOn && !CanFreeAdvertizementBeEnabled())
        {
            m_freeAdvertizeToggleButton.isOn = false;
        }

        if (m_freeAdvertizeToggleButton.isOn)
        {
            m_paidAdvertizeToggleButton.isOn = false;
        }
    }

    public void OnPaidAdvertizementClicked()
    {
        // Switching paid on is undone, with a popup, when the player cannot cover the server's
        // ADVERTISEMENT_COST_PAID. A paid choice that stays on clears the free one.
        if (m_paidAdvertizeToggleButton.isOn &&
            !FVApplication.instance.m_session.m_myPlayerDataAdapter.DoIHaveSufficientItems(new FVCost(FVApplication.instance.m_references.m_serverData.serverConstantsData.ADVERTISEMENT_COST_PAID, 0)))
        {
            FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Make sure you have suffient sapphires", null, null);
            m_paidAdvertizeToggleButton.isOn = false;
        }

        if (m_paidAdvertizeToggleButton.isOn)
        {
            m_freeAdvertizeToggleButton.isOn = false;
        }
    }



    //Called upon Pointer Down
    public void OnClickPlusDown(int Type)
    {
        // Presses are ignored while no item is selected, e.g. after Reset.
        if (item == null) return;

        selectedBtnType = (IncrementType)Type;
        tapHoldDelay = .5f;
        isHoldDown = true;
        isMinusDown = false;
    }

    public void OnClickMinusDown(int Type)
    {
        if (item == null) return;

        selectedBtnType = (IncrementType)Type;
        tapHoldDelay = .5f;
        isHoldDown = true;
        isMinusDown = true;
    }

    //Called upon Pointer up
    public void OnClickPlusUp()
    {
        if (item == null) return;
        isHoldDown = false;
        // A release before the delay runs out counts as one tap and makes one step. After a longer
        // hold, Update has already made the steps, and the release adds none.
        if (tapHoldDelay > 0) OnClickPlus((int)selectedBtnType);
    }
    public void OnClickMinusUp()
    {
        if (item == null) return;
        isHoldDown = false;
        if (tapHoldDelay > 0) OnClickMinus((int)selectedBtnType);
    }

    //Called based on number of taps or based on Pointer Down time(holding down),
    //Increment function - based on type(qty or cost ideally)
    void OnClickPlus(int btnType)
    {
        switch ((IncrementType)btnType)
        {
            case IncrementType.quantity:
                {
                    // Quantity rises only while below both maxQty and a fixed cap of 10. The total
                    // is then recomputed from setPrice; e.g. setPrice 7, quantity 2 to 3, gives
                    // 21.
                    if (currQty < maxQty && currQty < 10)
                    {
                        currQty++;
                        currPrice = setPrice * currQty;
                    }
                    break;
                }
            case IncrementType.cost:
                {
                    // The total may rise up to maxPrice per unit. With one unit, setPrice follows
                    // the total. With more units, only the total rises, so a following quantity
                    // change recomputes the total from the unchanged setPrice.
                    if (currPrice < (maxPrice * currQty))
                    {

                        if (currQty == 1)
                        {
                            currPrice++;
                            setPrice = currPrice;
                        }
                        else
                        {
                            currPrice++;
                        }
                    }
                    break;
                }
        }

        quantity.text = currQty.ToString();
        cost.text = currPrice.ToString();
    }

    //decrement function -  based on type(qty or cost ideally)
    void OnClickMinus(int btnType)
    {
        switch ((IncrementType)btnType)
        {
            case IncrementType.quantity:
                {
                    // Quantity never drops below minQty, and the total is recomputed from
                    // setPrice.
                    if (currQty > minQty)
                    {
                        currQty--;
                        currPrice = setPrice * currQty;
                    }
                    break;
                }
            case IncrementType.cost:
                {
                    // The total may fall only while it stays above minPrice and above minPrice per
                    // unit.
                    if (currPrice > minPrice && currPrice > (currQty * minPrice))
                    {
                        if (currQty != 1)
                        {
                            currPrice--;
                            // Per-unit price becomes the total divided by quantity, rounded up;
                            // e.g. a total of 11 over 3 units gives 3 remainder 2, so setPrice is
                            // 4.
                            setPrice = (currPrice / currQty) + ((currPrice % currQty) > 0 ? 1 : 0);
                        }
                        else
                        {
                            currPrice--;
                            setPrice = currPrice;
                        }
                    }
                    break;
                }
        }

        quantity.text = currQty.ToString();
        cost.text = currPrice.ToString();
    }

    void OnDisable()
    {
        // A disabled panel comes back empty and ignores +/- presses until Init runs again.
        Reset();
    }

    public void Reset()
    {
        // The null item set here is what makes the pointer handlers return early.
        boxId = -1;
        icon.sprite = null;
        item = null;
        currQty = 0;
        currPrice = 0;
        quantity.text = string.Empty;
        cost.text = string.Empty;
        name.text = string.Empty;
        icon.gameObject.SetActive(false);
        item = null;
    }
}
