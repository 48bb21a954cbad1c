/*
 * Drives the delivery truck through a saved cycle of states: waiting for a shipment, driving out,
 * gone until a server time, driving back with rewards, and waiting for those rewards to be tapped.
 * LoadUpdate spawns the truck once, subscribes to click events, restores the state saved in
 * PlayerPrefs and turns any half-finished drive into its end state. Update runs InitState whenever
 * the state differs from the last one it handled. InitState places the truck, shows or hides the
 * shipment and reward objects and starts tweens. Update then polls the return time and fires the
 * pending movement callback. Reward collection is asynchronous: the chosen next state is applied
 * only when the player-data callback answers.
 */
using Delegates;
using Model;
using Q.Game;
using Q.Utils;
using UnityEngine;
using View;

public class FVTruck
{
    /// <summary>
    /// Values are stored as ints under the TruckState PlayerPrefs key, so renumbering or reordering
    /// members changes which state saved games load into.
    /// </summary>
    public enum eState
    {
        /// <summary>
        /// Only mPrevState ever holds this value, so it never equals a loaded state and forces
        /// InitState on the first Update.
        /// </summary>
        UNINITIALIZED = -1,
        UNKNOWN = 0,
        WAITING_FOR_SHIPMENT,
        DELIVERING_SHIPMENT,
        GONE,
        RECIEVING_REWARDS,
        WAITING_FOR_REWARDS_TO_BE_COLLECTED
    }
    eState mState;
    /// <summary>
    /// The state InitState last ran for; Update compares it with mState to detect entry into a new
    /// state.
    /// </summary>
    eState mPrevState;
    Vector3[] splinePointsOrderBoardToOutside;
    Vector3[] splinePointsOutsideToOrderBoard;

    GameObject m_truck;
    FVUserData m_userData;
    FVPlayerDataAdapter m_playerData;
    FVMap map;
    FVOrdersSettings m_ordersSettings;
    Transform m_originPoint;
    Transform m_deliveryPoint;

    Transform m_rewardsGO;
    Transform m_shipmentGO;

    bool isLoadingComplete = false;

    /// <summary>
    /// Completion callback for the current drive and the seconds left before Update fires it; the
    /// tween itself is not asked to report completion.
    /// </summary>
    System.Action m_truckMovementManualCallback = null;
    float m_truckmovementManualCallbackTime = 0.0f;
    /// <summary>
    /// State to enter when the pending reward collection answers; UNKNOWN means stay in the current
    /// state.
    /// </summary>
    eState nextState;

    /// <summary>
    /// Stays true from the collection request until its callback, so repeated taps send only one
    /// request.
    /// </summary>
    bool rewardsCollectionBeingProcessed = false;
    Collider m_collider;
    public FVTruck(FVMap map, FVPlayerDataAdapter playerdata, FVOrdersSettings ordersSettings)
    {
        m_playerData = playerdata;
        m_userData = playerdata.m_playerData.m_userData;
        m_ordersSettings = ordersSettings;
        this.map = map;
    }

    /// <summary>
    /// Returns true on every call; the spawning work runs only once.
    /// </summary>
    public bool LoadUpdate()
    {
        if (isLoadingComplete)
        {
            return true;
        }

        //load truck    
        m_truck = m_ordersSettings.truckSettings.truck.Instantiate("Truck", map.mapCenterRoot, false);
        // The origin is the first configured transform and the delivery point the last, so the
        // array must not be empty.
        m_originPoint = m_ordersSettings.truckSettings.truckTransformPointsFromCenterToOuside[0];
        m_deliveryPoint = m_ordersSettings.truckSettings.truckTransformPointsFromCenterToOuside[m_ordersSettings.truckSettings.truckTransformPointsFromCenterToOuside.Length - 1];

        m_rewardsGO = m_truck.transform.Find(m_ordersSettings.truckSettings.truckPrefabPathToRewardsGO);
        m_shipmentGO = m_truck.transform.Find(m_ordersSettings.truckSettings.truckPrefabPathToShipmentGO);
        // The prefab needs a child named Collider carrying a Collider; click handling compares
        // against this exact component.
        m_collider = m_truck.transform.Find("Collider").gameObject.GetComponent<Collider>();


        // Both cargo objects start hidden until InitState sets them for the restored state.
        EnableRewards(false);
        EnableShipment(false);

        //add events
        FVDelegatesAndEvents.OnUserPressed_Event += OnTruckPressed;
        FVDelegatesAndEvents.OnUserClicked_Event += OnTruckClicked;

        // A missing key loads as UNKNOWN; mPrevState is set afterwards so the next Update always
        // runs InitState for whatever state was restored.
        SetState((eState)PlayerPrefs.GetInt("TruckState", (int)eState.UNKNOWN));
        mPrevState = eState.UNINITIALIZED;

        // Must run after the saved state is set, because it converts interrupted drives into the
        // states they would have ended in.
        InitAfterTimeSkip();

        isLoadingComplete = true;
        return true;
    }

    public void DeInit()
    {
        Object.Destroy(m_truck);
    }

    /// <summary>
    /// Saves immediately, so quitting during a drive reloads the drive state, which
    /// InitAfterTimeSkip then replaces with its end state.
    /// </summary>
    void SetState(eState state)
    {
        mState = state;
        PlayerPrefs.SetInt("TruckState", (int)mState);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Example: a saved DELIVERING_SHIPMENT becomes GONE, so the truck appears parked at the
    /// delivery point instead of replaying the drive, and OrderBoardDeliverTruck is not called a
    /// second time.
    /// </summary>
    public void InitAfterTimeSkip()
    {
        switch (mState)
        {
            case eState.UNKNOWN:
                SetState(eState.WAITING_FOR_SHIPMENT);
                break;
            case eState.WAITING_FOR_SHIPMENT:
                //do nothing
                break;
            case eState.DELIVERING_SHIPMENT:
                SetState(eState.GONE);
                break;
            case eState.GONE:
                //do nothing
                break;
            case eState.RECIEVING_REWARDS:
                SetState(eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED);
                break;
            case eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED:
                //do nothing
                break;
            default:
                QDebug.Assert(false);//we can't get here unless loaded from PlayerPrefs is invalid
                break;
        }
    }

    /// <summary>
    /// Runs once per entry into a state: waiting states park at the origin facing the delivery
    /// point, GONE parks at the delivery point facing back, and the two moving states teleport to
    /// their start and then tween.
    /// </summary>
    public void InitState()
    {
        switch (mState)
        {
            case eState.UNKNOWN:
                SetState(eState.WAITING_FOR_SHIPMENT);
                break;
            case eState.WAITING_FOR_SHIPMENT:
                TeleportTruck(m_originPoint.position, (m_deliveryPoint.position - m_originPoint.position).normalized);
                EnableShipment(false);
                EnableRewards(false);
                break;
            case eState.DELIVERING_SHIPMENT:
                TeleportTruck(m_originPoint.position, (m_deliveryPoint.position - m_originPoint.position).normalized);
                MoveTruck(m_ordersSettings.truckSettings.truckVectorPointsFromCenterToOuside, OnTruckReachedDestination);
                // Reached on each entry into DELIVERING_SHIPMENT, which comes from DeliverShipment
                // directly or from a reward callback that targets this state.
                m_playerData.OrderBoardDeliverTruck();
                EnableShipment(true);
                EnableRewards(false);
                break;
            case eState.GONE:
                TeleportTruck(m_deliveryPoint.position, (m_originPoint.position - m_deliveryPoint.position).normalized);
                EnableShipment(true);
                EnableRewards(false);
                break;
            case eState.RECIEVING_REWARDS:
                TeleportTruck(m_deliveryPoint.position, (m_originPoint.position - m_deliveryPoint.position).normalized);
                MoveTruck(m_ordersSettings.truckSettings.truckVectorPointsFromOusideToCenter, OnTruckReachedOrigin);
                EnableShipment(false);
                EnableRewards(true);
                break;
            case eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED:
                TeleportTruck(m_originPoint.position, (m_deliveryPoint.position - m_originPoint.position).normalized);
                EnableShipment(false);
                EnableRewards(true);
                break;
            default:
                QDebug.Assert(false);//we can't get here unless loaded from PlayerPrefs is invalid
                break;
        }
    }

    /// <summary>
    /// The owner must call this every frame; it handles both state entry and the countdown that
    /// ends each drive.
    /// </summary>
    public void Update()
    {
        if (mPrevState != mState)
        {
            InitState();
            mPrevState = mState;
        }
        switch (mState)
        {
            case eState.UNKNOWN:
                SetState(eState.WAITING_FOR_SHIPMENT);
                break;
            case eState.WAITING_FOR_SHIPMENT:
                //do nothing
                break;
            case eState.DELIVERING_SHIPMENT:
                //do nothing
                break;
            case eState.GONE:

                // GONE lasts until server UTC passes TruckBackToBaseAtTime; the next Update's
                // InitState then starts the return drive.
                if (QServerTime.GetUTC > m_userData.TruckBackToBaseAtTime)
                {

                    SetState(eState.RECIEVING_REWARDS);
                }
                break;
            case eState.RECIEVING_REWARDS:
                //do nothing
                break;
            case eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED:
                //do nothing
                break;
            default:
                QDebug.Assert(false);//we can't get here unless loaded from PlayerPrefs is invalid
                break;
        }

        // Example: with a truckMovementTime of 3 at 60 fps, the counter reaches 0 after about 180
        // frames, and the callback runs once and is cleared.
        if (m_truckMovementManualCallback != null)
        {
            m_truckmovementManualCallbackTime -= Time.deltaTime;
            if (m_truckmovementManualCallbackTime <= 0)
            {
                m_truckMovementManualCallback();
                m_truckMovementManualCallback = null;
            }
        }
    }

    /// <summary>
    /// Both waiting states accept a delivery; in the rewards case DeliverShipment collects the
    /// rewards first.
    /// </summary>
    public bool IsTruckReadyToDeliver()
    {
        return mState == eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED || mState == eState.WAITING_FOR_SHIPMENT;
    }

    void EnableShipment(bool enable)
    {
        m_shipmentGO.gameObject.SetActive(enable);
    }

    void EnableRewards(bool enable)
    {
        m_rewardsGO.gameObject.SetActive(enable);
    }

    /// <summary>
    /// Starts the truck sound and a spline tween that turns the truck along the path. The countdown
    /// is set to the tween's own duration, and any callback still pending is replaced.
    /// </summary>
    void MoveTruck(Vector3[] points, System.Action callbackOnComplete)
    {
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_TRUCK, null, FVApplication.eSessionTypes.Main);

        LeanTween.moveSpline(m_truck, points, m_ordersSettings.truckSettings.truckMovementTime).setOrientToPath(true);

        m_truckMovementManualCallback = callbackOnComplete;
        m_truckmovementManualCallbackTime = m_ordersSettings.truckSettings.truckMovementTime;
    }

    void OnTruckClicked()
    {
        if (mState == eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED)
        {
            CollectRewardsAndChangeStateToWaitingForShipment();
        }
    }

    /// <summary>
    /// Stops the truck sound and ends the return drive; the assert checks that the drive began in
    /// RECIEVING_REWARDS.
    /// </summary>
    void OnTruckReachedOrigin()
    {

        FVApplication.instance.m_audioManager.Stop(AudioConstants.SoundName.SFX_TRUCK);
        QDebug.Assert(mState == eState.RECIEVING_REWARDS);
        SetState(eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED);
    }

    /// <summary>
    /// Stops the truck sound and ends the outbound drive; the assert checks that the drive began in
    /// DELIVERING_SHIPMENT.
    /// </summary>
    void OnTruckReachedDestination()
    {
        FVApplication.instance.m_audioManager.Stop(AudioConstants.SoundName.SFX_TRUCK);
        QDebug.Assert(mState == eState.DELIVERING_SHIPMENT);
        SetState(eState.GONE);
    }

    /// <summary>
    /// When rewards are still waiting, the switch to DELIVERING_SHIPMENT is deferred until the
    /// collection callback arrives.
    /// </summary>
    public void DeliverShipment()
    {
        QDebug.Assert(mState == eState.WAITING_FOR_SHIPMENT || mState == eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED);

        if (mState == eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED)
        {
            CollectRewards(eState.DELIVERING_SHIPMENT);
        }
        else
        {
            SetState(eState.DELIVERING_SHIPMENT);
        }
    }

    void CollectRewardsAndChangeStateToWaitingForShipment()
    {
        CollectRewards(eState.WAITING_FOR_SHIPMENT);
    }

    /// <summary>
    /// A request is sent only when none is pending and rewards are waiting, but nextState is
    /// written on every call. Example: a tap targets WAITING_FOR_SHIPMENT, then DeliverShipment
    /// before the reply sets DELIVERING_SHIPMENT, which is the target the callback applies.
    /// </summary>
    void CollectRewards(eState nextState = eState.UNKNOWN)
    {
        if (!rewardsCollectionBeingProcessed && mState == eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED)
        {
            rewardsCollectionBeingProcessed = true;
            m_playerData.CollectOrderboardRewards(OnRewardsCollectedAndGoToNextState);
        }

        this.nextState = nextState;
    }

    void OnTruckPressed(Collider collider)
    {
    }

    /// <summary>
    /// Acts only when the clicked collider is this truck's, rewards are waiting and the session's
    /// IsThisMe check passes.
    /// </summary>
    void OnTruckClicked(Collider collider)
    {
        if (collider == m_collider && collider != null && mState == eState.WAITING_FOR_REWARDS_TO_BE_COLLECTED && FVApplication.instance.m_session.IsThisMe())
        {
            CollectRewardsAndChangeStateToWaitingForShipment();
        }
    }

    void OnRewardsCollectedAndGoToNextState(System.Object rewardsObj)
    {
        // Cleared first so that a later tap can send a new request even when this one returned
        // nothing.
        rewardsCollectionBeingProcessed = false;
        CollectOrderboardRewardsServiceCall.Rewards rewards = rewardsObj != null ? (CollectOrderboardRewardsServiceCall.Rewards)rewardsObj : null;
        
        if(rewards != null)
        {
            QDebug.Assert(rewards.points > 0, "Previous order board reward call response had 0 reward points");
            QDebug.Assert(rewards.currency > 0, "Previous order board reward call response had 0 reward currency");

            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Rewards Collected", 3.0f, false);

            // The same particle name is fetched twice: one instance shows the XP points and the
            // other shows the coin currency, both anchored to the truck.
            FVParticle particle = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.COLLECT_COIN_XP);

            (particle.script as UiVisualFeedback).Init(m_truck.transform, UiVisualFeedback.FxType.Xp, rewards.points, null);
            particle.Spawn();

            particle = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.COLLECT_COIN_XP);
            (particle.script as UiVisualFeedback).Init(m_truck.transform, UiVisualFeedback.FxType.Coins, rewards.currency, null);
            particle.Spawn();

            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_TRUCK_COIN_COLLECT, null, FVApplication.eSessionTypes.Main);
        }
        else
        {
            QDebug.Assert(false, "Previous order board reward call response was null");
        }

        // A failed collection keeps the truck waiting so a tap can retry; a shipment already
        // handed over still leaves.
        if (nextState != eState.UNKNOWN && (rewards != null || nextState == eState.DELIVERING_SHIPMENT))
        {
            SetState(nextState);
        }
    }

    /// <summary>
    /// Callers pass a normalized vector from one end point toward the other as the new forward
    /// direction.
    /// </summary>
    void TeleportTruck(Vector3 point, Vector3 direction)
    {
        m_truck.transform.position = point;
        m_truck.transform.forward = direction;
    }
}
