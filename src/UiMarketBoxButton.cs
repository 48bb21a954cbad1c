/*
 * Displays one market slot and reports clicks with its box id. Init sets the full state, including
 * the id, box, click callback and lock flag. ReInit refreshes the product, price, sale, upgrade
 * and button flags and keeps those other values. Both methods end in Reset, which picks one of
 * three layouts by priority: locked, ready to upgrade, or normal. The normal layout shows either
 * an empty create-deal slot or the listed product with its price, count and buyer name.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UiMarketBoxButton : MonoBehaviour
{
    public Text CountTxt;
    public Text priceTxt;
    public Image productIcon;
    public Text usernameTxt;
    public GameObject slotlockGrp;
    public GameObject createDealGrp;
    public GameObject itemAvailableGrp;
    public GameObject costDetailsGrp;
    public GameObject purchaseButton;
    public GameObject deleteButton;
    public GameObject ClaimButton;
    public GameObject soldGrp;
    public GameObject readyToUpgradeItem;
    public Text upgradeCostText;
   

    /// <summary>
    /// Only Init sets this, and ReInit leaves it unchanged, so a slot's lock state changes only
    /// through another Init call.
    /// </summary>
    public bool isLocked { get; private set; }
    public Action<int> onClickCallback;
    private Model.eProductType m_productType;
    private int m_quantity;
    private int m_price;
    private bool m_sold;
    private int boxId;
    private bool canBeUpgraded;
    private int costOfUpgrade;

    public bool CanBeUpgraded
    {
        get
        {
            return canBeUpgraded;
        }
    }

    public int CostOfUpgrade
    {
        get
        {
            return costOfUpgrade;
        }
    }

    private bool isEnablePurchase;
    private bool isDeleteEnabled;
    private bool enableClaimRewards;

    public bool IsEnablePurchase
    {
        get
        {
            return isEnablePurchase;
        }
    }

    public bool IsDeleteEnabled
    {
        get
        {
            return isDeleteEnabled;
        }
    }

    public bool IsEnableClaimRewards
    {
        get
        {
            return enableClaimRewards;
        }
    }

    private Model.FVMarketBox box;

    public void Init(int _boxId, Model.FVMarketBox box, Model.eProductType _productType, int quantity, int price, bool isSold, bool enablePurchase, bool enableDelete,bool enableClaimRewards,bool canBeUpgraded, int upgradeCost, bool locked, Action<int> _OnClick)
    {
        this.box = box;
        m_productType = _productType;
        boxId = _boxId;
        m_quantity = quantity;
        m_price = price;
        onClickCallback = _OnClick;
        m_sold = isSold;
        isLocked = locked;
        isEnablePurchase = enablePurchase;
        isDeleteEnabled = enableDelete;
        this.enableClaimRewards = enableClaimRewards;
        this.canBeUpgraded = canBeUpgraded;
        costOfUpgrade = upgradeCost;
        upgradeCostText.text = upgradeCost.ToString();
        // Reset runs last so the visuals reflect the fields just assigned.
        Reset();
    }
    public void ReInit(Model.eProductType _productType, int quantity, int price, bool isThisAlreadySold, bool enablePurchase, bool enableDelete, bool enableClaimRewards, bool canBeUpgraded, int upgradeCost, bool locked)
    {
        m_productType = _productType;
        m_quantity = quantity;
        m_price = price;
        m_sold = isThisAlreadySold;
        this.canBeUpgraded = canBeUpgraded;
        costOfUpgrade = upgradeCost;
       
        this.enableClaimRewards = enableClaimRewards;
        isEnablePurchase = enablePurchase;
        isDeleteEnabled = enableDelete;
        upgradeCostText.text = upgradeCost.ToString();
        Reset();
    }

    /// <summary>
    /// Locked takes precedence over upgradable, which takes precedence over the normal layout.
    /// Unity's editor also calls a MonoBehaviour method named Reset when the component is added or
    /// reset in the Inspector.
    /// </summary>
    void Reset()
    {
        if (isLocked)
        {
            slotlockGrp.SetActive(true);
            createDealGrp.SetActive(false);
            itemAvailableGrp.SetActive(false);
            readyToUpgradeItem.SetActive(false);
        }
        else if (canBeUpgraded)
        {
            slotlockGrp.SetActive(false);
            createDealGrp.SetActive(false);
            itemAvailableGrp.SetActive(false);
            readyToUpgradeItem.SetActive(true);
        }
        else
        {
            readyToUpgradeItem.SetActive(false);
            slotlockGrp.SetActive(false);
            costDetailsGrp.SetActive(false);
            // The sold overlay follows m_sold whether the slot is empty or holds a product.
            soldGrp.SetActive(m_sold);
            // NONE means nothing is listed, so the slot offers to create a deal instead of showing
            // a product.
            if (m_productType == Model.eProductType.NONE)
            {
                createDealGrp.SetActive(true);
                itemAvailableGrp.SetActive(false);
                costDetailsGrp.SetActive(false);
            }
            else
            {
                // A type with no product data in the session shows no icon.
                Model.FVProductData productData = FVApplication.instance.m_session.GetProduct(m_productType);
                productIcon.sprite = productData != null ? productData.Icon : null;
                createDealGrp.SetActive(false);
                itemAvailableGrp.SetActive(true);
                costDetailsGrp.SetActive(true);
                // Each button's visibility follows its flag. For example, purchase true and delete
                // false shows only the buy button.
                purchaseButton.SetActive(isEnablePurchase);
                deleteButton.SetActive(isDeleteEnabled);
                ClaimButton.SetActive(enableClaimRewards);
                // Without a box object the buyer name falls back to "Anonymous".
                usernameTxt.text = (box != null)? box.purchasedByUserName : "Anonymous";
                priceTxt.text = m_price.ToString();
                // A quantity of 3 is shown as "3x".
                CountTxt.text = m_quantity.ToString() + "x";
            }
        }
    }

    public void OnMarketButtonClicked()
    {
        if (onClickCallback != null)
        {
            // Passes the id given to Init, so the handler identifies the slot by id and not by
            // this component.
            onClickCallback(boxId);
        }
    }
}
