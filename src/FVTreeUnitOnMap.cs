using UnityEngine;

/// <summary>
/// Controlls FarmVille tree over the map
/// </summary>
public class FVTreeUnitOnMap : FVUnitOnMap
{
    //Highlight shown when selecting tree

    private Transform gridHighlight;

    //Name of the prefabs to be showen for stage.
    //We will not totally destory the gameobject and enable the gameobjects at path in these variable.Pathis from Root.
    protected Model.FVProductData.StageProperties m_prevStageProperties;
    //Previous stage properties. Need this because when refreshing we will cheack if the previous and current stage prop. are different so that we can refresh that component

    //Name of the prefabs to be showen for current stage.
    //We will not totally destory the gameobject.
    protected Model.FVProductData.StageProperties m_currentStageProperties;
    //Current stage properties. Need this because when refreshing we will cheack if the previous and current stage prop. are different so that we can refresh that component

    protected global::Model.FVProductData m_currentProduct;//Current product of the tree.

    private Transform m_rotationTransform;
    private Quaternion m_originalRotation;
    private Quaternion m_finalRotation;

    private Model.FVProductData m_productData; //productData for the different variations 
    private Model.FVProductData.StageProperties m_firstStage; //First stage of the production
    private Model.FVProductData.StageProperties m_lastStage; //Last stage of the production

    public FVTreeUnitOnMap(Delegates.GetProductData getProductDataDelegate, Delegates.CollectItem collectCompletedItem, System.Action<FVUnitOnMap, Model.eProductType, System.Action<bool>> addItemToQueue) : base(getProductDataDelegate, collectCompletedItem, addItemToQueue)
    {

    }

    protected override void InitializeModel()
    {
        base.InitializeModel();

        // cache
        m_rotationTransform = m_GO.transform;
        // The rest rotation is captured once so the sway always blends from the placed pose and
        // never drifts.
        m_originalRotation = m_rotationTransform.localRotation;
        // The sway target is the rest pose tilted -10 degrees about X then turned 5 degrees about
        // Y, both in local space.
        m_finalRotation = m_originalRotation * Quaternion.AngleAxis(-10, new Vector3(1, 0, 0)) * Quaternion.AngleAxis(5, new Vector3(0, 1, 0));

        gridHighlight = m_GO.transform.Find("Grid_Highlight");
        if(gridHighlight != null){
            // The highlight starts hidden and is only shown while the tree is selected.
            gridHighlight.gameObject.SetActive(false);
        }
    }

    protected override void OnNewProductCreated()
    {
        base.OnNewProductCreated();
    }


    //------------------------------------------------
    //-Set Current Stage properties
    //------------------------------------------------
    private void SetCurrentStageProperties(Model.FVProductData.StageProperties stageProperties)
    {
        m_currentStageProperties = stageProperties;
    }
    protected override void InitializeChildren()
    {
        base.InitializeChildren();
    }

    //------------------------------------------------
    //-> Initialize. Do also other necessary operations.
    //------------------------------------------------
    public override void Init()
    {
        base.Init();
        // The tree grows exactly one product type, so only the first entry of the production list
        // is used.
        QDebug.Assert(m_placableUnitData.ProductionList.Count == 1, string.Empty);
        m_productData = GetProductDataFor(m_placableUnitData.ProductionList[0].productType);
        m_firstStage = m_productData.GetFirstStage();
        m_lastStage = m_productData.GetLastStage();

    }

    //------------------------------------------------
    //-Is refresh of this component required
    //------------------------------------------------
    protected override bool IsRefreshRequired()
    {
        // Stage changes are detected by reference, so a refresh runs only when a different
        // StageProperties object has been set.
        return base.IsRefreshRequired() || (m_currentStageProperties != m_prevStageProperties);
    }

    //------------------------------------------------
    //-> Refresh this component. This is called by the framework, don't call this directly.
    //------------------------------------------------
    protected override void RefreshModelsChildren()
    {
        // Without a model there is nothing to show, and no stage should have been set yet.
        if (m_GO == null)
        {
            QDebug.Assert(m_currentStageProperties == null, string.Empty);
            return;
        }

        // A null stage or empty enable path leaves the objects as they are and does not update the
        // previous stage, so the refresh stays pending.
        if(m_currentStageProperties==null || string.IsNullOrEmpty(m_currentStageProperties.enableObjectsPath)){
            return;
        }
            
       
        // Find returns null for a wrong path and the following access then throws; every path is
        // relative to the tree root and must exist in the prefab.
        m_GO.transform.Find(m_currentStageProperties.enableObjectsPath).gameObject.SetActive(true);
        foreach(string path in m_currentStageProperties.disableObjectsPath){
            m_GO.transform.Find(path).gameObject.SetActive(false);
        }
        // Recording the shown stage only after all objects are toggled stops IsRefreshRequired
        // from reporting a change again.
        m_prevStageProperties = m_currentStageProperties;

        
    }

    protected override void PlayAnimation(Model.ePlacableUnitState state, bool queue = false)
    {
        
    }

    protected override Model.ePlacableUnitState GetNextState()
    {
        QDebug.Assert(!(m_placedUnitPlayerData.completedItems.Count > 0 && m_placedUnitPlayerData.queueItems.Count > 0), string.Empty);
        // Queue takes priority over completed items; the assert above holds that both are never
        // non-empty together.
        return (m_placedUnitPlayerData.queueItems.Count > 0) ? Model.ePlacableUnitState.BUSY : (m_placedUnitPlayerData.completedItems.Count > 0) ? Model.ePlacableUnitState.READY_TO_COLLECT : Model.ePlacableUnitState.IDLE;  //If the queue is non zero then the state is busy else idle.
    }

    protected override void EnterState(Model.ePlacableUnitState newState)
    {
        base.EnterState(newState);
        if (newState != Model.ePlacableUnitState.READY_TO_COLLECT) return;
        QDebug.Assert(m_placedUnitPlayerData.completedItems.Count > 0, string.Empty);
        // Only the first completed item decides the ready look; the assert checks it has a last
        // stage with objects to enable.
        Model.FVProductData productData = m_getProductDataDelegate(m_placedUnitPlayerData.completedItems[0]);

        Model.FVProductData.StageProperties lastStageProperties = productData.GetLastStage();
        QDebug.Assert(lastStageProperties != null && lastStageProperties.enableObjectsPath != null, string.Empty);
    }

    public override void Update()
    {
        base.Update();
        UpdateTreeAnimations();
    }


    //------------------------------------------------
    //-> Update the state of this component if required.
    //-------------------------------------------------
    protected override void UpdateStates(Model.ePlacableUnitState state)
    {
        if (state == global::Model.ePlacableUnitState.BUSY)
        {
            QDebug.Assert(m_placedUnitPlayerData.queueItems.Count > 0, "ERROR. Developer bug. Queue is empty. Why are we here then");
            global::Model.FVProductData processingProduct = GetCurrentProcessingProduct();
            int totalTime = processingProduct.GetTotalTimeInSeconds();
            // Elapsed time is measured on server UTC from the queue start, so progress survives
            // the game being closed; a negative value can occur if the stored start is ahead of
            // server time.
            double totalSecondsPassed = (QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds;
            if (totalSecondsPassed >= totalTime)
            {
                //Production is complete.
                m_placedUnitPlayerData.timeOfQueueStart = m_placedUnitPlayerData.timeOfQueueStart.AddSeconds(totalTime);
                m_placedUnitPlayerData.completedItems.Add(m_placedUnitPlayerData.queueItems[0]);
                m_placedUnitPlayerData.queueItems.RemoveAt(0);
                // The tree holds a single production slot, so after moving the item to completed
                // the queue must be empty.
                QDebug.Assert(m_placedUnitPlayerData.queueItems.Count == 0, string.Empty); //Since queueSize = 1. should never be greater than 0.
                SetCurrentStageProperties(processingProduct.GetLastStage());
                InitializeChildren();
                OnNewProductCreated();
            }
            else
            {
                int remainingTime;
                // The stage is picked from whole elapsed seconds; remainingTime is how long until
                // the next stage, e.g. 40 seconds into a stage ending at 60 gives 20.
                global::Model.FVProductData.StageProperties currentStageProperties = processingProduct.GetStageWithTime((int)totalSecondsPassed, out remainingTime);
                if (currentStageProperties == null)
                {
                    QDebug.LogWarning("ERROR. Developer bug.\nMy Time:" + totalSecondsPassed + "\nTotalTime of product:" + totalTime);
                    return;
                }
                SetCurrentStageProperties(currentStageProperties);
                InitializeChildren();
                MarkAsRefresh(true);
                // Schedules the next state check for the moment the stage changes, so the tree is
                // not re-evaluated every frame.
                m_refreshAfter = QServerTime.GetUTC.AddSeconds(remainingTime);
            }
        }
        else if (state == global::Model.ePlacableUnitState.READY_TO_COLLECT)
        {

            // A grown tree always shows the last stage of the first completed item, whatever stage
            // it was in before.
            SetCurrentStageProperties(GetFirstFinishedProduct().GetLastStage());
            InitializeChildren();
            MarkAsRefreshIfRequired();
        }
        else if (state == global::Model.ePlacableUnitState.IDLE)
        {
            SetCurrentStageProperties(null);
            InitializeChildren();
            MarkAsRefreshIfRequired();

            // An idle tree immediately queues its single product again, which is what restarts
            // growth after a harvest.
            AddProductToQueue(m_productData.type);
        }
        else
        {
            QDebug.Assert(false, string.Empty);
        }


    }

    public override void CheckFeedbackAndCollectFirstCompletedProduct()
    {
        base.CheckFeedbackAndCollectFirstCompletedProduct();
    }

    void UpdateTreeAnimations()
    {

        if (m_rotationTransform == null)
        {
            return;
        }

        // Linear PingPong between 0 and 5 seconds
        float t = Mathf.PingPong(Time.time, 5) / 5;

        // Animate rotation

        if (m_rotationTransform != null)
        {
            m_rotationTransform.localRotation = Quaternion.Slerp(m_originalRotation, m_finalRotation, t);
        }
    }

    //Gets the FvProductData
    private global::Model.FVProductData GetCurrentProduct()
    {
        return m_getProductDataDelegate(m_productData.type);
    }

    //Can collect product on tap
    public override bool CanCollectProductOnTap()
    {
        return true;
    }

    //------------------------------------------------
    //-OnSelect show higlight.
    //------------------------------------------------
    public override void OnSelected()
    {
        base.OnSelected();
        if(gridHighlight!=null){
            gridHighlight.gameObject.SetActive(true);
        }
    }

    //------------------------------------------------
    //-OnUnSelect hide higlight.
    //------------------------------------------------
    public override void OnUnSelected()
    {
        base.OnUnSelected();
        if(gridHighlight!=null){
            gridHighlight.gameObject.SetActive(false);
        }
    }
}
