/*
 * Specializes a map unit for buildings by adding a grid highlight that follows selection and a
 * hover feedback that shows finished products. Refresh runs the base refresh first and rebuilds
 * the feedback only when placed-unit data exists and the unit is not in construction mode. The
 * feedback particle is fetched on first need, kept in m_feedbackUI, then re-initialized and
 * refilled slot by slot on each refresh. Its click gate refuses when the barn is full or the
 * player is a guest; otherwise a click collects the first completed product.
 */
using UnityEngine;

public class FVBuildingUnitOnMap : FVUnitOnMap
{
    /// <summary>
    /// Looked up in InitializeModel and may stay null when that child is absent, so every use
    /// checks it first.
    /// </summary>
    Transform gridHighlight;
    static Delegates.ReturnBoolDelegate ds;
    public FVBuildingUnitOnMap(Delegates.GetProductData getProductDataDelegate, Delegates.CollectItem collectCompletedItem, System.Action<FVUnitOnMap, Model.eProductType, System.Action<bool>> addItemToQueue) : base(getProductDataDelegate, collectCompletedItem, addItemToQueue)
    {
    }


    public override void Init()
    {
        base.Init();
    }

    public override void DestroySelf()
    {
        base.DestroySelf();
    }

    public override bool Refresh(bool force = false)
    {
        // A false base result is passed straight on, so callers see the whole refresh as failed.
        if (!base.Refresh(force))
        {
            return false;
        }
        if (m_placedUnitPlayerData == null)
        {
            return true;
        }


        if (IsInConstructionMode())
        {
            return true;
        }
        RefreshCompletedItems();

        return true;
    }

    void RefreshCompletedItems()
    {
        if (m_placedUnitPlayerData == null)
        {
            return;
        }

        // With no completed items nothing is shown or changed here.
        if (m_placedUnitPlayerData.completedItems.Count > 0)
        {
            // The particle is requested only once and reused on later refreshes.
            if (m_feedbackUI == null)
            {
                m_feedbackUI = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.PRODUCT_HOVER_FEEDBACK, true);
                m_feedbackUI.Spawn();
                QDebug.Assert(m_feedbackUI != null, string.Empty);
            }

            (m_feedbackUI.script as UiProductCompletedHoverFeedback).Init(m_collectedItemRoot, m_root.transform, true, true, delegate () { if (FVApplication.instance.m_session.IsBarnFullNShowPopup()) { return false; } if (FVApplication.instance.m_session.AmIAGuest()) { return false; } return true; }, OnFeedBackImageClicked, OnProductFeedbackUIDestroyed);
            (m_feedbackUI.script as UiProductCompletedHoverFeedback).ResetImages();

            // Slot index i follows the item's position in completedItems, written after the
            // previous images were reset.
            for (int i = 0; i < m_placedUnitPlayerData.completedItems.Count; ++i)
            {

                (m_feedbackUI.script as UiProductCompletedHoverFeedback).SetProductType(GetProductDataFor(m_placedUnitPlayerData.completedItems[i]), i);
            }

            (m_feedbackUI.script as UiProductCompletedHoverFeedback).EnableShine(true);
        }

    }

    protected void OnFeedBackImageClicked()
    {
        CollectFirstCompletedProduct();

    }

    protected override void OnProductCollected()
    {
        base.OnProductCollected();
    }

    protected override void OnNewProductCreated()
    {
        base.OnNewProductCreated();

    }
    protected override void InitializeModel()
    {
        base.InitializeModel();
        // The path is relative to the model object, and the highlight starts hidden until
        // OnSelected shows it.
        gridHighlight = m_GO.transform.Find("PosRotSc/Grid_Highlight");
        if (gridHighlight != null)
        {
            gridHighlight.gameObject.SetActive(false);
        }
    }
    public override void OnSelected()
    {
        base.OnSelected();
        if (gridHighlight != null)
        {
            gridHighlight.gameObject.SetActive(true);
        }

    }
    public override void OnUnSelected()
    {
        base.OnUnSelected();
        if (gridHighlight != null)
        {
            gridHighlight.gameObject.SetActive(false);
        }
    }


}
