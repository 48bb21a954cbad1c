/*
 * Displays one farm plot: a soil tile, its highlighted variant and a crop model whose look follows
 * the growth stage of the product in the plot's queue. UpdateStates derives the stage from server
 * time since timeOfQueueStart, stores it in m_currentStageProperties and calls InitializeChildren,
 * which rebuilds the crop object only when the product changes. RefreshModelsChildren then toggles
 * the stage's child objects, and IsRefreshRequired compares the current stage with
 * m_prevStageProperties to request that refresh. Update also sways each non-particle renderer of
 * the crop back and forth.
 */
using System;
using UnityEngine;

using Q.Utils;
using Model;

public class FVFarmUnitOnMap : FVUnitOnMap
{

    //Tiles for Highlighting the Soil
    Transform normalSoilTile;
    Transform highlightedSoilTile;


    /// <summary>
    /// The stage last applied to the crop's children by RefreshModelsChildren, and the stage chosen
    /// by UpdateStates; a difference between them makes IsRefreshRequired true.
    /// </summary>
    protected Model.FVProductData.StageProperties m_prevStageProperties;
    protected Model.FVProductData.StageProperties m_currentStageProperties;
    /// <summary>
    /// Instance of the current product's prefab parented to m_GO; m_currentProduct is the product
    /// it was built from, or null when the plot is empty.
    /// </summary>
    protected GameObject m_childGO;
    protected Model.FVProductData m_currentProduct;


    //Parameters for Rotation of Views
    private Renderer[] m_renderersForRotation;
    /// <summary>
    /// Rest and swung local rotations, one per renderer of m_renderersForRotation that is not on
    /// the particle layer and in the same order; index k walks them in both InitializeChildren and
    /// UpdateFarmAnimations.
    /// </summary>
    private Quaternion[] m_originalRotation;
    private Quaternion[] m_finalRotation;

    public FVFarmUnitOnMap(Delegates.GetProductData getProductDataDelegate, Delegates.CollectItem collectCompletedItem, System.Action<FVUnitOnMap, Model.eProductType, System.Action<bool>> addItemToQueue)
        : base(getProductDataDelegate, collectCompletedItem, addItemToQueue)
    {
    }

    void SetCurrentStageProperties(Model.FVProductData.StageProperties stageProperties)
    {
        m_currentStageProperties = stageProperties;
    }

    /// <summary>
    /// Used to initailize Objects from Vactory
    /// </summary>
    protected override void InitializeModel()
    {
        base.InitializeModel();
        normalSoilTile = m_GO.transform.Find(@"GameObject/Soil");
        highlightedSoilTile = m_GO.transform.Find(@"GameObject/Soil_Highlight");

        highlightedSoilTile.gameObject.SetActive(false);
    }

    /// <summary>
    /// These are Overriden from Base FVUnitOnMap to do Proper Highliting of Soil
    /// </summary>
    public override void OnSelected()
    {
        base.OnSelected();
        normalSoilTile.gameObject.SetActive(false);
        highlightedSoilTile.gameObject.SetActive(true);
    }

    public override void OnUnSelected()
    {
        base.OnUnSelected();
        normalSoilTile.gameObject.SetActive(true);
        highlightedSoilTile.gameObject.SetActive(false);
    }

    protected override void InitializeChildren()
    {
        base.InitializeChildren();

        // The crop object is rebuilt only when the product changes, so stage changes of the same
        // crop keep the existing object and its stored rotations.
        if (m_currentProduct == GetCurrentProduct())
            return;

        //Recreate Product Object from Scratch. You should only come here When New Product is added.
        m_currentProduct = GetCurrentProduct();

        GameObjectUtils.SafeDestroySelf(m_childGO);

        if (null == m_currentProduct)
            return;

        m_childGO = GameObjectUtils.Instantiate(m_currentProduct.Object,
            m_currentProduct.Object.name,
            m_GO,
            UsingParentPosition: true, UsingParentRotationZ: true);

        // Renderers are collected including inactive ones, so objects that later stages enable
        // also sway.
        m_renderersForRotation = m_childGO.GetComponentsInChildren<Renderer>(true);

        if(null != m_renderersForRotation)
        {
            int particleCounter = 0;
            for (int i = 0; i < m_renderersForRotation.Length; ++i)
            {
                if (m_renderersForRotation[i].gameObject.layer == FVConstants.PARTICLE_LAYER)
                    particleCounter++;
            }
            // Particle-layer renderers are counted first so the rotation arrays hold exactly one
            // entry per remaining renderer.
            m_originalRotation = new Quaternion[m_renderersForRotation.Length - particleCounter];
            m_finalRotation = new Quaternion[m_renderersForRotation.Length - particleCounter];

            int k = 0;
            for (int i = 0; i < m_renderersForRotation.Length; ++i)
            {
                if (m_renderersForRotation[i].gameObject.layer == FVConstants.PARTICLE_LAYER)
                    continue;

                m_originalRotation[k] = m_renderersForRotation[i].transform.localRotation;
                // The swing target is the rest rotation turned 20 degrees about the renderer's own
                // up axis.
                m_finalRotation[k] = m_originalRotation[k] * Quaternion.AngleAxis(20.0f, Vector3.up);

                ++k;
            }

        }
    }

    protected override bool IsRefreshRequired()
    {
        return base.IsRefreshRequired() || m_currentStageProperties != m_prevStageProperties;
    }

    protected override void RefreshModelsChildren()
    {
        if (null == m_childGO)
        {
            //Assert as it should be null only when we are not in any state.
            QDebug.Assert(m_currentStageProperties == null);
            return;
        }

        // Turns on the object at the stage's enable path and turns off each disable path, all
        // looked up under the crop object; a stage without an enable path leaves the children as
        // they are.
        if (null != m_currentStageProperties && !String.IsNullOrEmpty(m_currentStageProperties.enableObjectsPath))
        {
            m_childGO.transform.Find(m_currentStageProperties.enableObjectsPath).gameObject.SetActive(true);

            foreach (var pathStr in (m_currentStageProperties.disableObjectsPath))
                m_childGO.transform.Find(pathStr).gameObject.SetActive(false);

            m_prevStageProperties = m_currentStageProperties;
        }
    }
    protected override Model.ePlacableUnitState GetNextState()
    {
        QDebug.Assert(!(m_placedUnitPlayerData.completedItems.Count > 0 && m_placedUnitPlayerData.queueItems.Count > 0));

        // Queued items take precedence: any queued item means BUSY, otherwise any completed item
        // means READY_TO_COLLECT, otherwise IDLE; the assert above expects the two lists not to be
        // filled at once.
        return m_placedUnitPlayerData.queueItems.Count > 0 ? ePlacableUnitState.BUSY : m_placedUnitPlayerData.completedItems.Count > 0 ? ePlacableUnitState.READY_TO_COLLECT : ePlacableUnitState.IDLE;
    }

    protected override void EnterState(ePlacableUnitState newState)
    {
        base.EnterState(newState);

        if (newState == ePlacableUnitState.READY_TO_COLLECT)
        {
            QDebug.Assert(m_placedUnitPlayerData.completedItems.Count > 0);

            // Only the first completed item is looked up here, and only to assert that it has a
            // last stage.
            var completedProductData = m_getProductDataDelegate(m_placedUnitPlayerData.completedItems[0]);

            var lastStageOfCompletedProduct = completedProductData.GetLastStage();
            QDebug.Assert(null != lastStageOfCompletedProduct);
        }
    }

    public override void Update()
    {
        base.Update();

        UpdateFarmAnimations();

    }

    /// <summary>
    /// This correctly calculate all crop in growing State.
    /// </summary>
    protected override void UpdateStates(ePlacableUnitState state)
    {
        if (state == ePlacableUnitState.BUSY)
        {
            QDebug.Assert(m_placedUnitPlayerData.queueItems.Count > 0, "ERROR. Developer bug. Queue is empty. Why are we here then");
            var productData = GetCurrentProcessingProduct();

            // Elapsed time is measured from timeOfQueueStart on server UTC; for example, with
            // totalTime 60 a start 70 seconds ago finishes the product, while a start 25 seconds
            // ago selects the stage for second 25.
            int totalTime = productData.GetTotalTimeInSeconds();

            //Check if Product Is Created 
            if ((QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds >= totalTime)
            {
                // The start moves forward by exactly totalTime rather than to now, so in the
                // 70-second example it ends up 10 seconds in the past.
                m_placedUnitPlayerData.timeOfQueueStart = m_placedUnitPlayerData.timeOfQueueStart.AddSeconds(totalTime);
                m_placedUnitPlayerData.completedItems.Add(m_placedUnitPlayerData.queueItems[0]);
                m_placedUnitPlayerData.queueItems.RemoveAt(0);

                // Finishing expects a single queued item, so the queue is empty once it moves to
                // completed.
                QDebug.Assert(m_placedUnitPlayerData.queueItems.Count == 0);

                //Last stage of Corresponding item in queue is Picked up.
                SetCurrentStageProperties(productData.GetLastStage());
                // While the state is still BUSY with an empty queue, GetCurrentProduct falls back
                // to the first completed item, the same product, so the crop object is kept.
                InitializeChildren();
                OnNewProductCreated();
            }
            else
            {
                int nextStageTime;
                var stageData = productData.GetStageWithTime(
                                                (int)(QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds,
                                                out nextStageTime);

                // A null stage means the elapsed time matched no stage; the plot keeps its
                // previous stage and no refresh time is set.
                if (null == stageData)
                {
                    QDebug.LogWarning("ERROR. Developer bug.\nMy Time:" + (QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds.ToString() +
                                                      "\nTotalTime of product:" + totalTime.ToString());
                    return;
                }

                SetCurrentStageProperties(stageData);
                InitializeChildren();

                MarkAsRefresh(refresh: true);
                // m_refreshAfter is set nextStageTime seconds after now, using the value
                // GetStageWithTime returned for the current elapsed time.
                m_refreshAfter = QServerTime.GetUTC.AddSeconds(nextStageTime);
            }
        }
        else if (state == ePlacableUnitState.READY_TO_COLLECT)
        {
            SetCurrentStageProperties(GetFirstFinishedProduct().GetLastStage());
            InitializeChildren();

            MarkAsRefreshIfRequired();
        }
        else if (state == ePlacableUnitState.IDLE)
        {
            // With no stage and, in IDLE, no product, InitializeChildren destroys the crop object
            // and leaves m_currentProduct null.
            SetCurrentStageProperties(null);
            InitializeChildren();

            MarkAsRefreshIfRequired();
        }
        else
        {
            QDebug.Assert(false);
        }
    }

    public override void CheckFeedbackAndCollectFirstCompletedProduct()
    {
        base.CheckFeedbackAndCollectFirstCompletedProduct();
    }

    /// <summary>
    /// Used to animate the crop(Corn, pumkin, Callabash. etc..)
    /// Function is called inside update func of UnitOnMap.
    /// </summary>
    private void UpdateFarmAnimations()
    {
        if (null == m_renderersForRotation)
            return;

        // PingPong runs from 0 to 5 and back over ten seconds, so ratio sweeps 0 to 1 and back; at
        // Time.time 7 it is 3 / 5 = 0.6.
        float ratio = Mathf.PingPong(Time.time, 5) / 5;
        int k = 0;
        for (int i = 0; i < m_renderersForRotation.Length; ++i)
        {
            // Renderers whose objects were destroyed compare equal to null and are skipped, as are
            // particle renderers; k advances only for renderers that have rotation entries,
            // matching how InitializeChildren filled them.
            if (m_renderersForRotation[i] == null || m_renderersForRotation[i].gameObject.layer == FVConstants.PARTICLE_LAYER)
                continue;

            if (k < m_originalRotation.Length && m_renderersForRotation[i].transform != null)
                m_renderersForRotation[i].transform.localRotation = Quaternion.Slerp(m_originalRotation[k], m_finalRotation[k], ratio);

            ++k;
        }
    }

    #region HELPER_FUNCS
    Model.FVProductData GetCurrentProduct()
    {
        //We can send complete Product Data
        if (MyCurrentState == Model.ePlacableUnitState.BUSY && m_placedUnitPlayerData.queueItems.Count > 0)
        {
            // The product in progress comes first; a BUSY plot with an empty queue but a completed
            // item, as right after UpdateStates finishes one, still shows that item, and IDLE
            // returns null.
            return m_getProductDataDelegate(m_placedUnitPlayerData.queueItems[0]);
        }

        else if (MyCurrentState == Model.ePlacableUnitState.BUSY && m_placedUnitPlayerData.completedItems.Count > 0)
        {
            return m_getProductDataDelegate(m_placedUnitPlayerData.completedItems[0]);
        }
        else if (MyCurrentState == Model.ePlacableUnitState.READY_TO_COLLECT && m_placedUnitPlayerData.completedItems.Count > 0)
        {
            return m_getProductDataDelegate(m_placedUnitPlayerData.completedItems[0]);
        }

        return null;
    }
    #endregion HELPER_FUNCS

    protected override void OnNewProductCreated()
    {
        base.OnNewProductCreated();
    }
}
