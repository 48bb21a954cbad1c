/*
 * Drives an on-map unit that shows a hover feedback widget for its products. Refresh defers to the
 * base class, then, when player data exists and the unit is not in construction mode, rebuilds the
 * widget: one image per completed item, or the idle state's emoticon when nothing is queued or
 * completed. The unit's state follows its queue and completed lists, and tapping it never collects
 * products directly.
 */
using System;
using UnityEngine;
using Q.Utils; 

public class FVAnimalUnitOnMap : FVUnitOnMap
{
    private bool m_refreshCollectedItemRoot = true;

    public FVAnimalUnitOnMap(Delegates.GetProductData getProductDataDelegate,
        Delegates.CollectItem collectCompletedItem, Action<FVUnitOnMap, Model.eProductType, System.Action<bool>> addItemToQueue) :
        base(getProductDataDelegate, collectCompletedItem, addItemToQueue)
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

    /// <summary>
    /// A false from the base refresh is passed on; the early true returns mean the refresh
    /// succeeded but the widget was left as it was.
    /// </summary>
    public override bool Refresh(bool force = false)
    {
        if (!base.Refresh(force)) return false;
        if (m_placedUnitPlayerData == null) { return true; }
        if (IsInConstructionMode()) { return true; }
        RefreshCompletedItems();
        return true;
    }

   
    #region PlacedUnit

    static Delegates.ReturnBoolDelegate dq;

    private void RefreshCompletedItems()
    {
        if (m_placedUnitPlayerData == null)
        {
            return;
        }
        // The widget is fetched from the particle manager and spawned only once, then reused by
        // later refreshes.
        if (m_feedbackUI == null)
        {
            m_feedbackUI = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.PRODUCT_HOVER_FEEDBACK, true);
            m_feedbackUI.Spawn();
            QDebug.Assert(m_feedbackUI != null, string.Empty);
        }

        (m_feedbackUI.script as UiProductCompletedHoverFeedback).
            Init(m_collectedItemRoot, m_root.transform, false,false, 
            () =>
            {
                // The click gate refuses while IsBarnFullNShowPopup reports a full barn or while
                // the player is a guest; the barn check runs first.
                if (FVApplication.instance.m_session.IsBarnFullNShowPopup()) { return false; }
                if (FVApplication.instance.m_session.AmIAGuest()) { return false; }
                return true;
            }
            , OnFeedBackImageClicked, OnProductFeedbackUIDestroyed);

        (m_feedbackUI.script as UiProductCompletedHoverFeedback).ResetImages();
        // The images were just reset, so each refresh redraws from scratch: three completed items
        // fill slots 0, 1 and 2 and turn the shine on.
        if (m_placedUnitPlayerData.completedItems.Count > 0)
        {
            for (int i = 0; i < m_placedUnitPlayerData.completedItems.Count; ++i)
            {
                (m_feedbackUI.script as UiProductCompletedHoverFeedback).SetProductType(GetProductDataFor(m_placedUnitPlayerData.completedItems[i]), i);
            }
            (m_feedbackUI.script as UiProductCompletedHoverFeedback).EnableShine(true);
        }
        else if (m_placedUnitPlayerData.queueItems.Count == 0 && m_placedUnitPlayerData.completedItems.Count == 0)
        {
            // Show idle emoji
            Model.FVPlacableUnitData.StateProperties prop = m_placableUnitData.GetStateProperty(Model.ePlacableUnitState.IDLE);
            // With items only queued, neither branch runs and the widget stays blank; an idle
            // state lacking an emoticon also leaves it blank.
            if (prop != null && prop.Emoticon != null)
            {
                (m_feedbackUI.script as UiProductCompletedHoverFeedback).SetProductSprite(prop.Emoticon, 0);
                (m_feedbackUI.script as UiProductCompletedHoverFeedback).EnableShine(false);
            }
        }
    }

    protected void OnFeedBackImageClicked()
    {
    }

    protected override void OnProductCollected()
    {
        base.OnProductCollected();
    }


    protected override void OnNewProductCreated()
    {
        base.OnNewProductCreated();
    }

    protected override Model.ePlacableUnitState GetNextState()
    {
        // Assumes completed and queued items never coexist for this unit.
        QDebug.Assert(!(m_placedUnitPlayerData.completedItems.Count > 0 && m_placedUnitPlayerData.queueItems.Count > 0), string.Empty);
        // Queued items win. A queue of 1 gives BUSY; a queue of 0 with 2 completed gives
        // READY_TO_COLLECT; both at 0 gives IDLE.
        return m_placedUnitPlayerData.queueItems.Count  > 0  ? Model.ePlacableUnitState.BUSY : 
            m_placedUnitPlayerData.completedItems.Count > 0 ? Model.ePlacableUnitState.READY_TO_COLLECT : Model.ePlacableUnitState.IDLE;
    }

    /// <summary>
    /// Completed products are not collected by a plain tap on this unit.
    /// </summary>
    public override bool CanCollectProductOnTap()
    {
        return false;
    }


    #endregion
}
