/*
 * Drives a decorative truck on the map through a repeating loop: it waits at the first configured
 * transform, then after a random 60 to 120 second delay it follows a spline outward, stops once
 * partway to honk, and goes back to waiting when the tween completes. LoadUpdate must run first,
 * because it spawns the truck and picks the origin and delivery points that later calls use.
 * Update, called every frame, counts down the delay and runs InitState only on frames where the
 * state differs from the last one it applied. It also resumes the paused tween once the stop time
 * has run out. Every state change is also written to PlayerPrefs under "AdTruckState".
 */
#region Using Directives

using System;
using UnityEngine;
using Model;

#endregion

public class FVGreedyAdsTruck
{
    #region Types

    /// <summary>
    /// States of the truck loop, persisted as their integer values; UNINITIALIZED is only ever held
    /// in mPrevState, never set as the current state.
    /// </summary>
    public enum eState
    {
        UNINITIALIZED       = -1,
        UNKNOWN             = 0 ,
        WAITING_FOR_TRUCK_TO_PASS,
        STOP_N_HONK,
        MOVING,
        WAITING
    }

    #endregion //Types

    //********************************************
    //                      BEGIN
    //********************************************

    #region Members
    private eState    mState;
    /// <summary>
    /// Last state InitState was run for; Update compares it with mState so each state's entry
    /// effects (teleport, timer, tween) happen once per change, not every frame.
    /// </summary>
    private eState    mPrevState;
    
    private Vector3[] splinePointsOrderBoardToOutside;
    private Vector3[] splinePointsOutsideToOrderBoard;
    
    private GameObject m_truck;
    private FVUserData m_userData;
    private FVPlayerDataAdapter m_playerData;
    private FVOrdersSettings m_ordersSettings;
    private Transform m_originPoint;
    private Transform m_deliveryPoint;
    private Transform m_rewardsGO;
    private Transform m_shipmentGO;
    /// <summary>
    /// Seconds left before a waiting truck departs, drawn once per wait in InitState and counted
    /// down in Update.
    /// </summary>
    private float setDelay;
    private float minDelay = 60f;
    private float maxDelay = 120f;
    private Animation anim_Controller;
    private bool isTimerOn = false;
    private View.FVMap map;
    private bool isLoadingComplete = false;
    /// <summary>
    /// Seconds of tween updates before the single mid-route stop; reset to 7 when a trip completes.
    /// </summary>
    private float stopTimer = 7f;
    /// <summary>
    /// Caps the mid-route stops at one per trip; reset to 0 on completion.
    /// </summary>
    private int stopCount = 0;
    /// <summary>
    /// Seconds the tween stays paused after the honk before Update resumes it; reset to 5 on
    /// completion.
    /// </summary>
    private float truckWaitTimer = 5f;
    private bool isTruckStopped = false;
    /// <summary>
    /// LeanTween id of the current trip, used to pause it in WaitNHonk and resume it in Update.
    /// </summary>
    private int truckMovementID; 
    #endregion //Members

    //********************************************
    //                    CONSTRUCTOR
    //********************************************
    public FVGreedyAdsTruck(View.FVMap map,
        FVPlayerDataAdapter playerdata, FVOrdersSettings ordersSettings)
    {
        m_playerData = playerdata;
        m_userData = playerdata.m_playerData.m_userData;
        m_ordersSettings = ordersSettings;
        this.map = map;
    }

    #region Load
    /// <summary>
    /// Returns true on every call; after the first one it returns at once, so repeated calls never
    /// spawn a second truck.
    /// </summary>
    public bool LoadUpdate()
    {
        if (isLoadingComplete)
        {
            return true;                    
        }
        
        m_truck = Q.Utils.GameObjectUtils.Instantiate(m_ordersSettings.greedyAdTruckSettings.truck, "AdTruck", map.mapCenterRoot, false, true);
        // The origin is the first configured transform and the delivery point the last; WAITING
        // places the truck at the origin facing the delivery point.
        m_originPoint =   m_ordersSettings.greedyAdTruckSettings.truckTransformPointsFromCenterToOuside[0];
        m_deliveryPoint = m_ordersSettings.greedyAdTruckSettings.truckTransformPointsFromCenterToOuside[m_ordersSettings.greedyAdTruckSettings.truckTransformPointsFromCenterToOuside.Length - 1];
        anim_Controller = m_truck.GetComponent<Animation>();

        PlayerPrefs.SetInt("AdTruckState", (int)eState.UNKNOWN);
        SetState(eState.UNKNOWN);
        // UNINITIALIZED can never equal the state InitAfterTimeSkip sets, so the first Update is
        // guaranteed to run InitState.
        mPrevState = eState.UNINITIALIZED;
        // With the state just set to UNKNOWN this moves it to WAITING.
        InitAfterTimeSkip();
        isLoadingComplete = true;
        return true;
    }

    #endregion //Load

    #region DeInit
    public void DeInit()
    {
        MonoBehaviour.Destroy(m_truck);
    }

    #endregion


    //********************************************
    //                      METHODS
    //********************************************

    #region State Changes
    private void SetState(eState state)
    {
        mState = state;
        PlayerPrefs.SetInt("AdTruckState", (int)mState);
        PlayerPrefs.Save();
    }

    #endregion State Changes

    #region INIT
        /// <summary>
        /// Only maps the stored state to a resumable one: UNKNOWN, WAITING_FOR_TRUCK_TO_PASS and
        /// WAITING all become WAITING, and MOVING stays MOVING; STOP_N_HONK and UNINITIALIZED hit
        /// the assert. The visible effects come later, when Update sees the change and calls
        /// InitState.
        /// </summary>
        public void InitAfterTimeSkip()
        {
            switch (mState)
            {
                case eState.UNKNOWN:
                    SetState(eState.WAITING);
                    break;
                case eState.WAITING_FOR_TRUCK_TO_PASS: //call after some time skips
                    SetState(eState.WAITING);
                    break;
                case eState.WAITING:
                    SetState(eState.WAITING);
                    break;
                case eState.MOVING:
                    SetState(eState.MOVING);
                    break;
                default:
                    QDebug.Assert(false, string.Empty);
                    break;
            }
        }

        /// <summary>
        /// Applies the entry effects of the current state; Update calls it only when the state has
        /// changed since the last call.
        /// </summary>
        public void InitState()
        {
            switch (mState)
            {
                case eState.UNKNOWN:
                    //sets the state to waiting
                    SetState(eState.WAITING);
                    break;
                case eState.WAITING_FOR_TRUCK_TO_PASS:
                    break;                                     
                // The delay is drawn only if no timer is running, so re-entering WAITING
                // mid-countdown keeps the remaining time instead of restarting it.
                case eState.WAITING:
                    //truck waits in origin point, attaches a delay timer               
                    TeleportTruck(m_originPoint.position, (m_deliveryPoint.position - m_originPoint.position).normalized);                    
                    
                    anim_Controller.Stop();
                    
                    if (!isTimerOn)
                    {
                        setDelay = UnityEngine.Random.Range(minDelay, maxDelay);
                        isTimerOn = true;
                    }
                    break;
                // Starts a fresh spline trip; its completion callback sets WAITING, which the next
                // Update turns into a teleport back to the origin and a new delay.
                case eState.MOVING:                                        
                    //is currently moving to the outside position
                    MoveTruck(m_ordersSettings.greedyAdTruckSettings.truckVectorPointsFromCenterToOuside, null);
                    anim_Controller.Play();
                    break;
                default:
                    QDebug.Assert(false, string.Empty);
                    break;
            }
        }
    #endregion

    #region UPDATE
    /// <summary>
    /// Per-frame driver. Example: a drawn delay of 90 at 60 frames per second loses about 0.0167
    /// each frame and sends the truck off after roughly 90 seconds. No countdown happens while in
    /// WAITING_FOR_TRUCK_TO_PASS.
    /// </summary>
    public void Update()
    {
        if (isTimerOn && mState != eState.WAITING_FOR_TRUCK_TO_PASS)
        {
            setDelay -= Time.deltaTime;
            if (setDelay < 0f)
            {
                // Clearing the flag makes the next WAITING draw a new random delay.
                SetState(eState.MOVING);
                isTimerOn = false;
            }                        
        }
        //if in a fix rate loop, the launch of the truck will be uncontrollable, the fix is to listen to the changes of state rather than just an InitState in the Update().        
        if(mPrevState != mState)
        {
            InitState();
            mPrevState = mState;
        }

        // Counts down the honk stop; once 5 seconds pass, the tween paused in WaitNHonk continues
        // from where it stopped.
        if (isTruckStopped)
        {
            truckWaitTimer -= Time.deltaTime;
            if (truckWaitTimer < 0f)
            {
                isTruckStopped = false;
                LeanTween.resume(truckMovementID);
            }
        }
    }
    #endregion

    #region Truck Moveents
    /// <summary>
    /// Plays the truck sound and tweens the truck along the points over the configured movement
    /// time, turning it to face along the path. WaitNHonk runs on each tween update. On completion
    /// the stop counters are reset so the next trip can stop again.
    /// </summary>
    private void MoveTruck(Vector3[] points, Action callbackOnComplete)
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_TRUCK, null, FVApplication.eSessionTypes.Main);
            truckMovementID = LeanTween.moveSpline(m_truck,
                                        points,
                                        m_ordersSettings.greedyAdTruckSettings.truckMovementTime)
                                        .setOnUpdate(WaitNHonk)
                                        .setOrientToPath(true)
                                        .setOnComplete(() =>
                                        {
                                            SetState(eState.WAITING);
                                            stopCount = 0;
                                            stopTimer = 7f;
                                            truckWaitTimer = 5f;
                                        }).id;
        }

        /// <summary>
        /// Also silences the truck sound, since placing the truck at the origin ends any trip in
        /// progress.
        /// </summary>
        private void TeleportTruck(Vector3 point, Vector3 direction)
        {
            FVApplication.instance.m_audioManager.Stop(AudioConstants.SoundName.SFX_TRUCK);
            m_truck.transform.position = point;
            m_truck.transform.forward = direction;
        }
        /// <summary>
        /// Counts frame time while the tween runs. Example: after 7 seconds of movement the tween
        /// is paused, stopCount becomes 1 so no further stop happens this trip, and the honk plays;
        /// Update resumes the tween after truckWaitTimer expires.
        /// </summary>
        private void WaitNHonk(float timer)
        {
            stopTimer -= Time.deltaTime;
            if (stopTimer < 0f && !isTruckStopped && stopCount < 1)
            {
                LeanTween.pause(truckMovementID);
                stopCount++;
                isTruckStopped = true;                
                FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_TRUCK_HONK, null, FVApplication.eSessionTypes.Main);
            }
        }
    #endregion //Truck Movements
}
