/*
 * Controls an animal placed on the map that wanders on its own. A small state machine keeps it
 * idle for 15 seconds, then sends it along a path to a random empty grid cell, then returns it to
 * idle. SetState only requests a state. Update applies the request once the current state's timer
 * has run out, running the exit step of the old state and the enter step of the new one. While
 * moving, the unit steps through world-space waypoints, updates its secondary grid position as it
 * goes and marks the placed data dirty when it arrives. Events for moved buildings and newly
 * placed units, subscribed in Init and removed in DestroySelf, send it back to idle. Each frame
 * the current state is written to the animator.
 */
using System.Collections.Generic;
using sAstar;
using UnityEngine;

public class FVMovingAnimalUnitOnMap : FVUnitOnMap
{
    /// <summary>
    /// The order matters because (int)currentState goes to the animator's "State" parameter:
    /// WAITING 0, IDLE 1, ON_TOUCH_ANIMATION 2, MOVING 3.
    /// </summary>
    enum State
    {
        WAITING,
        IDLE,
        ON_TOUCH_ANIMATION,
        MOVING
    }

    /// <summary>
    /// currentState is the state being run, and nextState is the pending request. Both start as
    /// WAITING.
    /// </summary>
    State currentState;
    State nextState;

    #region delegates
    Delegates.GetGlobalPositionDelegate getPositionDelegate;
    #endregion

    #region state variables
    /// <summary>
    /// A total of 0 means the state may be left at once, because stateTimeRatio then reports 1.
    /// </summary>
    float totalTimeForState;
    float currentTimeInState;
    #endregion

    Delegates.GetRandomEmptyGridPositionDelegate getRandomEmptyGridPosition;
    IntVector2 targetPosition;
    Vector3 destinationPosition;
    int pathCurrentIndex;
    /// <summary>
    /// The waypoints hold the start position at index 0, then one entry per path node, and the
    /// final slot is overwritten with destinationPosition.
    /// </summary>
    Vector3[] pathToMoveOn;
    List<Node> m_pathList;

    int animatorStateHash = Animator.StringToHash("State");

    IntVector2 previousPosition;

    Animator animator;

    public FVMovingAnimalUnitOnMap(
        Delegates.GetProductData getProductDataDelegate,
        Delegates.CollectItem collectCompletedItem,
        System.Action<FVUnitOnMap, Model.eProductType, System.Action<bool>> addItemToQueue,
        Delegates.GetGlobalPositionDelegate getPositionDelegate,
        Delegates.GetRandomEmptyGridPositionDelegate getRandomEmptyGridPosition)
        : base(getProductDataDelegate, collectCompletedItem, addItemToQueue)
    {
        this.getPositionDelegate = getPositionDelegate;
        this.getRandomEmptyGridPosition = getRandomEmptyGridPosition;
    }

    #region state properties

    float stateTimeRatio
    {
        get
        {
            // For example, 7.5 of 15 seconds gives 0.5, and a zero total gives 1.
            return totalTimeForState > 0 ? currentTimeInState / totalTimeForState : 1f;
        }
    }

    bool isTimeForThisStateCompleted
    {
        get
        {
            return stateTimeRatio >= 1;
        }
    }
    #endregion

    public override void Init()
    {
        base.Init();
        Delegates.FVDelegatesAndEvents.OnBuildingsMovedOnMap_Event += OnAnyBuildingPlacedOrMoved;
        Delegates.FVDelegatesAndEvents.OnNewUnitPlacedOnMap_Event += OnAnyBuildingPlacedOrMoved;
    }

    public override void DestroySelf()
    {
        Delegates.FVDelegatesAndEvents.OnBuildingsMovedOnMap_Event -= OnAnyBuildingPlacedOrMoved;
        Delegates.FVDelegatesAndEvents.OnNewUnitPlacedOnMap_Event -= OnAnyBuildingPlacedOrMoved;
        base.DestroySelf();
    }

    public override void OnBuildingPlaced()
    {
        base.OnBuildingPlaced();

        // The unit snaps to the world position of its stored secondary grid cell. The IDLE request
        // takes effect on the next Update, because WAITING has no duration.
        m_root.gameObject.transform.position = getPositionDelegate(GetSecondaryGridPosition());
        animator = m_root.GetComponentInChildren<Animator>();
        SetState(State.IDLE);
    }

    public override bool ShouldReDraw
    {
        get
        {
            return false;
        }
    }

    #region anim events
    void OnAnimEvent(string id)
    {
        if (id == "OnAttackCompleted")
        {
        }
    }
    #endregion

    #region state methods
    void SetState(State state)
    {
        // Only the request is stored. A later call in the same frame overwrites an earlier one,
        // and Update applies the latest.
        nextState = state;
    }

    public override void Update()
    {
        base.Update();

        // A transition waits for the current state's time to finish. IDLE therefore cannot be
        // interrupted early, but MOVING, WAITING and ON_TOUCH_ANIMATION can.
        if (currentState != nextState && isTimeForThisStateCompleted)
        {
            //exit
            switch (currentState)
            {
                case State.WAITING: break;
                case State.IDLE: break;
                case State.MOVING: 
                    // Leaving MOVING, including being cut off mid-path, stops the walking sound
                    // started on entry.
                    Stop3DAudio();
                    break;
                case State.ON_TOUCH_ANIMATION: break;
            }

            //enter
            currentState = nextState;
            currentTimeInState = 0;
            switch (currentState)
            {
                case State.WAITING:
                    {
                        totalTimeForState = 0;
                    }
                    break;
                case State.IDLE:
                    {
                        // This is in seconds, because currentTimeInState is advanced by
                        // Time.deltaTime.
                        totalTimeForState = 15;
                    }
                    break;
                case State.MOVING:
                    {
                        // A zero duration lets an IDLE request, such as one from a map event,
                        // interrupt the walk on the very next frame.
                        totalTimeForState = 0;

                        for (int i = 0; i < 1; i++)
                        {
                            targetPosition = getRandomEmptyGridPosition(false);
                            destinationPosition = getPositionDelegate(targetPosition);

                            // The path starts from the stored secondary grid cell, not from the
                            // exact world position.
                            m_pathList = FVApplication.instance.m_session.PathFinder.FindingPath(m_placedUnitPlayerData.secondaryGridPosition.x, m_placedUnitPlayerData.secondaryGridPosition.y,
                                targetPosition.x, targetPosition.y, PathFinder.eAlgorithmType.STRONG_FIND, true, 0);
                            if( m_pathList != null && m_pathList.Count > 0)
                            {
                                break;
                            }
                        }

                        if (m_pathList == null || m_pathList.Count == 0)
                        {
                        
                            // As a fallback, the unit walks straight toward the target until it
                            // meets an obstacle. The destination then becomes the last cell
                            // reached rather than the random target.
                            m_pathList = FVApplication.instance.m_session.PathFinder.FindingPathStraightLineTillObstacle(m_placedUnitPlayerData.secondaryGridPosition.x, m_placedUnitPlayerData.secondaryGridPosition.y,
                                targetPosition.x, targetPosition.y, 0);

                            if (m_pathList != null && m_pathList.Count > 0)
                                destinationPosition = getPositionDelegate(m_pathList[m_pathList.Count - 1].PositionInt);
                        }

                        if (m_pathList == null || m_pathList.Count == 0)
                        {
                            // With no path at all, the IDLE request is applied on the next frame,
                            // because MOVING has zero time, and the 15-second wait starts over.
                            SetState(State.IDLE);
                        }
                        else
                        {
                            pathCurrentIndex = 0;

                            if (m_pathList.Count == 0)
                            {
                                pathToMoveOn = new Vector3[2];
                                pathToMoveOn[0] = m_root.transform.position;
                                pathToMoveOn[1] = destinationPosition;
                            }
                            else
                            {
                                // For example, three nodes give four waypoints: the current
                                // position, the positions of node 0 and node 1, and
                                // destinationPosition in place of node 2's position.
                                pathToMoveOn = new Vector3[m_pathList.Count + 1];
                                pathToMoveOn[0] = m_root.transform.position;

                                for (int i = 0; i < m_pathList.Count; i++)
                                {
                                    pathToMoveOn[i + 1] = getPositionDelegate(m_pathList[i].PositionInt);
                                }
                                pathToMoveOn[pathToMoveOn.Length - 1] = destinationPosition;
                            }
                            Play3DAudio(AudioConstants.SoundName.SFX_HORSE_WALKING);
                        }

                    }
                    break;
                case State.ON_TOUCH_ANIMATION:
                    {
                        totalTimeForState = 0;
                    }
                    break;
                default:
                    QDebug.Assert(false);
                    break;
            }
        }
        // Time is added after any transition, so a fresh state already counts this frame.
        currentTimeInState += Time.deltaTime;

        switch (currentState)
        {
            case State.WAITING:
                break;
            case State.IDLE:
                {
                    if (isTimeForThisStateCompleted)
                    {
                        SetState(State.MOVING);
                    }
                }
                break;
            case State.MOVING:
                {
                    if (pathToMoveOn != null && pathToMoveOn.Length > 0 && m_pathList!=null && m_pathList.Count > 0)
                    {
                        // After the last waypoint, the unit snaps to the destination, stores the
                        // last node as its grid cell, and marks the data dirty so the change is
                        // kept.
                        if (pathCurrentIndex >= pathToMoveOn.Length)
                        {
                            m_root.transform.position = destinationPosition;
                            SetSecondaryGridPosition(m_pathList[m_pathList.Count - 1].PositionInt);
                            m_placedUnitPlayerData.MarkAsDirty();
                            SetState(State.IDLE);
                        }
                        else
                        {
                            // It moves at 0.75 world units per second and turns toward the same
                            // waypoint.
                            m_root.transform.position = Vector3.MoveTowards(m_root.transform.position,
                                                                    pathToMoveOn[pathCurrentIndex], 0.75f * Time.deltaTime);

                            m_root.transform.rotation = Quaternion.Slerp(m_root.transform.rotation, Quaternion.LookRotation((pathToMoveOn[pathCurrentIndex] - m_root.transform.position).normalized, Vector3.up), Time.deltaTime * 5f);

                            // this distance should be some little threshold like 0.1f
                            if (Vector3.Distance(m_root.transform.position, pathToMoveOn[pathCurrentIndex]) < 0.1f)
                            {
                                // On reaching waypoint k, the grid cell becomes m_pathList[k],
                                // which is the node of the next waypoint k+1. The last waypoint, k
                                // == Count, has no node, so nothing changes there.
                                if (pathCurrentIndex < m_pathList.Count)
                                {
                                    SetSecondaryGridPosition(m_pathList[pathCurrentIndex].PositionInt);
                                }
                                pathCurrentIndex++;
                            }
                        }
                    }

                }
                break;
            case State.ON_TOUCH_ANIMATION:
                {
                }
                break;
            default:
                QDebug.Assert(false);
                break;
        }

        if (animator != null)
        {
            // The animator is refreshed each frame, so a change of state shows on the frame it is
            // applied.
            animator.SetInteger(animatorStateHash, (int)currentState);
        }
    }

    public override void GetStartingAndEndingGridPositions(out IntVector2 startingGridPos, out IntVector2 endingGridPos)
    {
        // The animal takes up a single cell, so the start and end are the same position.
        startingGridPos = m_placedUnitPlayerData.secondaryGridPosition;
        endingGridPos = m_placedUnitPlayerData.secondaryGridPosition;
    }

    void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0.2f)
    {
        GameObject myLine = new GameObject("LinePath");
        myLine.transform.position = start;
        myLine.AddComponent<LineRenderer>();
        LineRenderer lr = myLine.GetComponent<LineRenderer>();
        lr.material = new Material(Shader.Find("Particles/Additive + 3"));
        lr.SetColors(color, color);
        lr.SetWidth(0.1f, 0.1f);
        lr.SetPosition(0, start + Vector3.up * 0);
        lr.SetPosition(1, end + Vector3.up * 0);
        myLine.transform.parent = GetGameObject().transform;
        GameObject.Destroy(myLine, duration);
    }


    #endregion

    #region reset method
    void OnAnyBuildingPlacedOrMoved(FVUnitOnMap unit)
    {
        // Any building moved or unit placed anywhere sends the animal back to IDLE, so a path
        // planned on the old layout is dropped.
        SetState(State.IDLE);
    }
    #endregion
}
