using System;
using Model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup with the result of a caterpillar attack: a message and the products the barn lost, one row
/// per product.
/// </summary>
public class UiCaterpillarAttackResultUi : UiPopupBase
{
    public Text messageTxt;
    public Text lostItemsTxt;
    public Transform casualtyParent;
    public GameObject casualtyItem;
    public GameObject noCasualtyGO;

    private Action m_onClose;

    /// <summary>
    /// barnItemCount is the number of items in the barn now, shown beside the number lost.
    /// </summary>
    public void Init(bool wasDefended, int barnItemCount, bool wasUserAwayWhenAttacked, CaterpillarGetStatusServiceCall.Response result, Action onClose)
    {
        m_onClose = onClose;

        int lostCount = 0;
        FVUtilities.DeleteAllChildren(casualtyParent);
        for (int i = 0; i < result.Casualities.Count; i++)
        {
            CaterpillarGetStatusServiceCall.Casuality casuality = result.Casualities[i];
            FVProductData productData = FVApplication.instance.m_session.GetProduct((eProductType)casuality.ProductID);

            GameObject item = Instantiate(casualtyItem);
            item.transform.SetParent(casualtyParent, false);
            item.GetComponentInChildren<Image>().sprite = productData.Icon;
            item.GetComponentInChildren<Text>().text = casuality.Count.ToString();

            lostCount += casuality.Count;
        }

        if (wasDefended || lostCount == 0)
        {
            messageTxt.text = "Your barn was saved from the caterpillars !";
        }
        else if (wasUserAwayWhenAttacked)
        {
            messageTxt.text = "The caterpillars attacked your barn while you were away !";
        }
        else
        {
            messageTxt.text = "The caterpillars damaged your barn !";
        }

        noCasualtyGO.SetActive(lostCount == 0);
        lostItemsTxt.text = "Items lost : " + lostCount + " ( barn has " + barnItemCount + " items )";
    }

    public void OnOkClicked()
    {
        if (m_onClose != null)
        {
            m_onClose();
        }
    }
}
