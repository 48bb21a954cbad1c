/*
 * Defines the order board buttons. UiOrderboardItemBase gives the board one MarkAsLoaded hook and
 * the stock-count delegate type. UiOrderProduct shows an order's product lines and rewards, with
 * stock counts from a delegate that already excludes other loaded orders. A click is checked
 * against that stock, confirmed first when it would use up the last of a seed, and then passed as
 * a box number to OnClick. The board then loads or unloads the order and calls MarkAsLoaded back.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class UiOrderboardItemBase : MonoBehaviour
{
    /// <summary>
    /// Returns the usable stock of a product type; the board supplies one that subtracts loaded
    /// orders.
    /// </summary>
    public delegate int GetProductInInventoryCount(eProductType type);
    public virtual void MarkAsLoaded(bool loaded)
    {
        // for base we do nothing
    }
}

public class UiOrderProduct : UiOrderboardItemBase
{
    public Text price;
    public Text xp;
    public Text descriptionTxt;
    public Text LoadTxt;
    public Action<int> OnClick;


    /// <summary>
    /// One display slot per product line; the prefab's slot count caps how many lines an order may
    /// have.
    /// </summary>
    [Serializable]
    public class ProductsOrder
    {
        public Image icon;
        public Text count;
        public GameObject tickMark;
    }
    [SerializeField]
    public List<ProductsOrder> productsSet;

    int index;
    FVOrderBoardBox orderBoxData;

    FVPlayerDataAdapter m_playerDataAdapter;
    GetProductInInventoryCount m_getProductInInventoryCount;
    bool m_isLoaded;

    /// <summary>
    /// Must run before Refresh or any click, since the other methods read orderBoxData and the
    /// count delegate.
    /// </summary>
    public void Init(int _index, FVOrderBoardBox _orderBoxData, Action<int> _OnClick, GetProductInInventoryCount getProductInInventoryCount)
    {
        m_playerDataAdapter = FVApplication.instance.m_session.m_myPlayerDataAdapter;
        m_getProductInInventoryCount = getProductInInventoryCount;
        index = _index;
        orderBoxData = _orderBoxData;
        price.text = orderBoxData.Currency.ToString();
        xp.text = orderBoxData.Points.ToString();
        OnClick = _OnClick;
        LoadTxt.text = "Load";
        ShowProducts();
    }

    public void Refresh()
    {
        ShowProducts();
    }

    /// <summary>
    /// More lines than slots stops without drawing, and an empty list hides the button. Slots past
    /// the order's line count are left as they are.
    /// </summary>
    public void ShowProducts()
    {
        if (orderBoxData.productList.Length > productsSet.Count)
        {
            QDebug.Assert(false, "More products are giving in a single order than that is programmed for. Contact Designer");
            return;
        }
        else if (orderBoxData.productList.Length < 1)
        {
            QDebug.Assert(false, "There r no item in product list.");
            this.gameObject.SetActive(false);
            return;
        }
        if (m_isLoaded)
        {
            // A loaded order shows each line ticked with its own quantity, such as 5 units Loaded,
            // instead of a stock ratio.
            for (int i = 0; i < orderBoxData.productList.Length; i++)
            {
                productsSet[i].tickMark.SetActive(true);
                productsSet[i].count.text = orderBoxData.productList[i].quantity + " units Loaded";
                productsSet[i].count.gameObject.SetActive(true);
            }
        }
        else
        {
                for (int i = 0; i < orderBoxData.productList.Length; i++)
                {
                    // Shows stock over need: 7 / 5 with the tick on, or 3 / 5 with it off. If the
                    // session has no data for the product, the icon and tick are not touched.
                    int productCount = m_getProductInInventoryCount(orderBoxData.productList[i].productType);
                    int neededProductCount = orderBoxData.productList[i].quantity;
                    productsSet[i].count.text = productCount.ToString() + " / " + neededProductCount.ToString();

                    FVProductData item = FVApplication.instance.m_session.GetProduct(orderBoxData.productList[i].productType);
                    if (item != null)
                    {
                        productsSet[i].icon.sprite = item.Icon;
                    productsSet[i].icon.gameObject.SetActive(true);
                        if (productCount >= neededProductCount)
                        {
                            productsSet[i].tickMark.SetActive(true);
                        productsSet[i].count.gameObject.SetActive(true);
                        }
                        else
                        {
                            productsSet[i].tickMark.SetActive(false);
                        productsSet[i].count.gameObject.SetActive(true);
                        }
                    }
                }
            }
    }

    /// <summary>
    /// True only when every line has at least its quantity in usable stock; an empty product list
    /// gives true.
    /// </summary>
    bool CanBeLoaded()
    {
        for (int i = 0; i < orderBoxData.productList.Length; i++)
        {
            int productCount = m_getProductInInventoryCount(orderBoxData.productList[i].productType);
            int neededProductCount = orderBoxData.productList[i].quantity;
            if (productCount >= neededProductCount)
            {
                continue;
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reports the first seed line whose usable stock exactly equals the amount needed (4 held, 4
    /// needed) and writes its type; otherwise type stays NONE. Holding more than needed, or a
    /// product that is not a seed, does not count.
    /// </summary>
    bool WillThisConsumeLastSeed(ref eProductType type)
    {
        type = eProductType.NONE;
        for (int i = 0; i < orderBoxData.productList.Length; i++)
        {
            int productCount = m_getProductInInventoryCount(orderBoxData.productList[i].productType);
            FVProductData item = FVApplication.instance.m_session.GetProduct(orderBoxData.productList[i].productType);
            int neededProductCount = orderBoxData.productList[i].quantity;
            if (productCount >= neededProductCount)
            {
                if (item != null && item.IsSeed && productCount == neededProductCount)
                {
                    // yeah this would b the last seed we have
                    type = orderBoxData.productList[i].productType;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Requests that match the current state are ignored; otherwise the flag and the button label
    /// are flipped. The board calls this from LoadOrder.
    /// </summary>
    public override void MarkAsLoaded(bool load)
    {
        if (m_isLoaded && load)
        {
            return;
        }
        if (!m_isLoaded && !load)
        {
            return;
        }
        if (load)
        {
            QDebug.Assert(load && CanBeLoaded());
        }
        if (load)
        {
            m_isLoaded = true;
            LoadTxt.text = "UnLoad";
        }
        else
        {
            m_isLoaded = false;
            LoadTxt.text = "Load";
        }
    }

    public void OnLoadClick()
    {

        // Low stock blocks only loading; an unload request goes on to the last-seed check and
        // OnClick.
        if (!m_isLoaded && !CanBeLoaded())
        {
            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Not enough products in Barn", 5f);
        }
        else
        {
            eProductType type = eProductType.NONE;
            if (WillThisConsumeLastSeed(ref type))
            {
                // Asks for confirmation before the last seed is used: the first callback plays the
                // tap and forwards the click, the second drops it.
                FVApplication.instance.m_session.ShowLastProductPopup(type, ()=>
                {
                    FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
                    if (OnClick != null)
                    {
                        OnClick(index);
                    }
                },()=>
                {
                });
            }
            else
            {
                FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_UI_BUTTON_TAP);
                if (OnClick != null)
                {
                    OnClick(index);
                }
            }

        }
    }
}
