/*
 * Runs timed caterpillar attacks against one building: each caterpillar spawns, walks a grid path
 * to a free boundary point of the building, attacks it and then leaves or dies, while player taps
 * shorten its life and make it faster. The nested behaviour is a per-caterpillar state machine:
 * requests are queued with SetState, applied in Update once the current state's time has elapsed,
 * and also advanced by animation events. The manager owns the pools of unspawned and active
 * caterpillars and the list of free destination points. It tallies damage and killed sizes, feeds
 * the HUD, and reports results through the completion callback. A full attack is started from
 * server master info, and a mini attack by count. When no attack is running, the manager also
 * counts down to offering a mini attack.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Q;
using Q.Utils;
using Model;

public class FVCaterpillarManager
{
    public class CaterpillarBehaviour
    {
        /// <summary>
        /// The animator receives these values as its integer "state" parameter every frame, so the
        /// numbers themselves matter: INVALID is -1 and the rest run 0 to 8 in declaration order.
        /// Reordering or inserting members changes what the animator sees.
        /// </summary>
        public enum State
        {
            INVALID = -1,
            WAITING_TO_SPAWN,
            SPAWN,
            MOVING,
            TAKING_DAMAGE,
            PREPARING_TO_ATTACK,
            ATTACKING,
            DESTROYING_SELF,
            DESTROYED,
            IDLE,
        }

        FVCaterpillarGameData.CaterpillarData data;
        private IntVector2 centerOfTheTarget;
        FVUnitOnMap targetBuilding;
        Transform parent;
        int currentTapsRequiredToDestoySelf;
        /// <summary>
        /// Number of attack animation cycles left before the caterpillar leaves. Init sets it to
        /// the full tap count, and every tap resets it to the taps that remain.
        /// </summary>
        int playAttackAnimationCount;
        GameObject m_gameobject;
        Delegates.GetGlobalPositionDelegate getPositionDelegate;

        /// <summary>
        /// Length in seconds the current state must last before a queued state may replace it. Only
        /// SPAWN (1) and DESTROYING_SELF (2) set a positive value. IDLE and WAITING_TO_SPAWN keep
        /// whatever value the previous state left.
        /// </summary>
        private float totalTimeForState;
        private float currentTimeInState;
        /// <summary>
        /// currentState is what runs and what the animator sees. nextState is the pending request.
        /// They differ until Update performs the switch.
        /// </summary>
        State currentState = State.INVALID;
        State nextState = State.INVALID;
        int damageValue;
        int maxDamageValue;

        /// <summary>
        /// Waypoints in world space, built once on the first entry into MOVING. pathCurrentIndex is
        /// the waypoint being approached, and it survives leaving and re-entering MOVING.
        /// </summary>
        Vector3[] pathToMoveOn;
        int pathCurrentIndex;
        float currentSpeed;

        public IntVector2 spawnPoint { get; private set; }
        public IntVector2 destinationPoint { get; private set; }
        public IntVector2 destinationPointOffset { get; private set; }
        Animator animator;
        private static readonly int animatorStateHash = Animator.StringToHash("state");
        GameObject rendererParent;
        float idleTime;
        float currentIdleTime;

        Vector3 destinationPosition;
        Vector3 centerPosition;

        public GameObject gameObject { get { return m_gameobject; } set { m_gameobject = value; } }
        /// <summary>
        /// A state with zero length counts as already complete (ratio 1), so its pending request is
        /// applied on the next Update. For example, SPAWN with 1 s after 0.5 s has a ratio of 0.5
        /// and still blocks.
        /// </summary>
        private float stateTimeRatio { get { return (totalTimeForState > 0 ? currentTimeInState / totalTimeForState : 1f); } }
        private bool isTimeForThisStateCompleted { get { return stateTimeRatio >= 1f; } }

        public int GetMaxDamagePossible()
        {
            return maxDamageValue;
        }

        public int GetDamage()
        {
            return damageValue;
        }

        // Destructor
        ~CaterpillarBehaviour()
        {
            if (m_gameobject != null)
            {
                UnityEngine.Object.Destroy(m_gameobject);
            }
        }

        /// <summary>
        /// Stores the setup and queues WAITING_TO_SPAWN; no GameObject exists until SPAWN is
        /// entered. The manager does not update caterpillars that are still unspawned, so Spawn
        /// normally overwrites this request before it is ever applied.
        /// </summary>
        public void Init(FVCaterpillarGameData.CaterpillarData data, IntVector2 spawnPoint, IntVector2 centerOfTheTarget, FVUnitOnMap target, Delegates.GetGlobalPositionDelegate getPositionDelegate, Transform parent)
        {
            this.data = data;
            this.spawnPoint = spawnPoint;
            this.getPositionDelegate = getPositionDelegate;
            this.parent = parent;
            this.centerOfTheTarget = centerOfTheTarget;
            targetBuilding = target;
            QDebug.Assert(targetBuilding != null, string.Empty);
            // With TapsNeededToBeDestroy of 3, the caterpillar needs 3 taps to die, reports 3 as
            // its maximum damage, and would run 3 attack cycles if never tapped.
            playAttackAnimationCount = maxDamageValue = currentTapsRequiredToDestoySelf = data.TapsNeededToBeDestroy;
            currentSpeed = data.Speed;

            // The target centre is converted to world space once. PREPARING_TO_ATTACK turns the
            // caterpillar to face this point.
            centerPosition = getPositionDelegate(centerOfTheTarget);
            SetState(State.WAITING_TO_SPAWN);
        }

        public void SetIdleTime(float idleTime)
        {
            this.idleTime = idleTime;
        }

        /// <summary>
        /// Receives event ids from the AnimatorAnimListener that is registered when SPAWN is
        /// entered. The attack loop runs through it: prepare, then IDLE, then ATTACKING, then back
        /// to IDLE, until playAttackAnimationCount reaches zero.
        /// </summary>
        private void OnAnimEvent(string id)
        {
            if (id == "OnAttackCompleted")
            {
                playAttackAnimationCount--;
                if (playAttackAnimationCount <= 0)
                {
                    SetState(State.DESTROYING_SELF);
                    QDebug.Log("Exiting", 1);
                }
                else
                {
                    SetState(State.IDLE);
                }
            }
            else if (id == "OnPrepareForAttackCompleted")
            {
                SetState(State.IDLE);
            }
            else if (id == "OnTakingDamageEnded")
            {
                SetState(State.MOVING);
            }
            else if (id == "OnCaterpillarHitBarn")
            {
                // This event changes no state. It only plays the attack sound and the target
                // building's "Hit" animation.
                FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_CATERPILLAR_ATTACK);
                targetBuilding.PlayExternalAnimation("Hit", 0f, WrapMode.Once);
            }
        }

        /// <summary>
        /// Only records the request, so the last call made before Update switches states wins. The
        /// switch waits until the current state's time has completed.
        /// </summary>
        void SetState(State state)
        {
            nextState = state;
        }

        /// <summary>
        /// Each frame does three things in order. First it applies a pending state change if the
        /// current state's time is up, running that state's entry actions. Then it advances the
        /// time in the state and runs the per-frame behaviour. Finally it pushes the current state
        /// to the animator.
        /// </summary>
        public void Update()
        {
            if (currentState != nextState)
            {
                if (isTimeForThisStateCompleted)
                {
                    currentState = nextState;
                    // The timer is reset before the entry actions, so any totalTimeForState they
                    // set applies to the new state.
                    currentTimeInState = 0f;

                    switch (currentState)
                    {
                        case State.WAITING_TO_SPAWN:
                            break;

                        case State.SPAWN:
                            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_CATERPILLAR_SPAWN);
                            // The model is picked from the data's random model and parented under
                            // the manager's root. The fields set up here (animator, rendererParent
                            // and the event listener) are used by later states.
                            m_gameobject = GameObjectUtils.Instantiate(data.RandomModel, "caterpillar", parent.gameObject);
                            m_gameobject.transform.position = getPositionDelegate(spawnPoint);
                            animator = m_gameobject.GetComponentInChildren<Animator>();
                            rendererParent = m_gameobject.transform.Find("Renderer").gameObject;
                            m_gameobject.GetComponentInChildren<AnimatorAnimListener>().SetListener(OnAnimEvent);
                            QDebug.Assert(animator != null, string.Empty);
                            // SPAWN lasts 1 second. Its per-frame branch then requests MOVING,
                            // which can only be applied after that second.
                            totalTimeForState = 1f;
                            break;

                        case State.MOVING:
                            totalTimeForState = 0f;
                            // The path is built only once. When TAKING_DAMAGE hands control back
                            // to MOVING, the walk resumes at the same waypoint instead of
                            // searching again.
                            if (pathToMoveOn == null)
                            {
                                List<sAstar.Node> path = FVApplication.instance.m_session.PathFinder.FindingPath(spawnPoint.x, spawnPoint.y, destinationPoint.x, destinationPoint.y, sAstar.PathFinder.eAlgorithmType.STRONG_FIND, false, null);
                                pathCurrentIndex = 0;
                                // With no path found, the caterpillar walks straight from its
                                // current position to the destination.
                                if (path.Count == 0)
                                {
                                    pathToMoveOn = new Vector3[2];
                                    pathToMoveOn[0] = m_gameobject.transform.position;
                                    pathToMoveOn[1] = destinationPosition;
                                }
                                else
                                {
                                    // The array is the start position plus one slot per path node.
                                    // The last slot is then overwritten with the exact
                                    // destination. For example, 3 nodes give [start, n0, n1,
                                    // destination], and n2's position is replaced.
                                    pathToMoveOn = new Vector3[path.Count + 1];
                                    pathToMoveOn[0] = m_gameobject.transform.position;
                                    for (int i = 0; i < path.Count; i++)
                                    {
                                        pathToMoveOn[i + 1] = getPositionDelegate(path[i].PositionInt);
                                    }
                                    pathToMoveOn[pathToMoveOn.Length - 1] = destinationPosition;
                                }
                            }
                            break;
                        case State.TAKING_DAMAGE:
                            FVApplication.instance.particleManager.PlayParticles(ParticleConstants.ParticleNames.CATERPILLAR_DUST_SMALL, m_gameobject.transform.position);
                            totalTimeForState = 0f;
                            break;

                        case State.PREPARING_TO_ATTACK:
                            totalTimeForState = 0f;
                            break;

                        case State.ATTACKING:
                            // The damage dealt equals the taps still remaining when the attack
                            // begins. A caterpillar killed before it ever attacks keeps the
                            // default of 0.
                            damageValue = currentTapsRequiredToDestoySelf;
                            totalTimeForState = 0f;
                            break;

                        case State.DESTROYING_SELF:
                            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_CATERPILLAR_DEAD);
                            rendererParent.SetActive(false);
                            // Taps left above zero means the caterpillar is leaving after its
                            // attacks, so the disappear dust plays. Zero means it was tapped to
                            // death, so the death dust plays.
                            if (currentTapsRequiredToDestoySelf > 0)
                            {
                                FVApplication.instance.particleManager.PlayParticles(ParticleConstants.ParticleNames.CATERPILLIAR_DUST_DISAPPEAR, m_gameobject.transform.position);
                            }
                            else
                            {
                                FVApplication.instance.particleManager.PlayParticles(ParticleConstants.ParticleNames.CATERPILLIAR_DUST_DEAD, m_gameobject.transform.position);
                            }

                            // The hidden caterpillar lingers 2 seconds before DESTROYED removes
                            // its GameObject. Once it is destroyed, IsDestroyed lets the manager
                            // drop it.
                            totalTimeForState = 2f;
                            break;

                        case State.DESTROYED:
                            totalTimeForState = 0f;
                            GameObjectUtils.SafeDestroySelf(m_gameobject);
                            break;

                        case State.INVALID:
                            totalTimeForState = 0f;
                            break;

                        case State.IDLE:
                            // Restarts the wait that must pass before ATTACKING is requested.
                            currentIdleTime = 0f;
                            break;
                        default:
                            QDebug.Assert(false, string.Empty);
                            break;
                    }
                }
            }

            // Time is added after any switch, so a newly entered state already counts this frame's
            // delta.
            currentTimeInState += Time.deltaTime;

            switch (currentState)
            {
                case State.WAITING_TO_SPAWN:
                    break;

                case State.SPAWN:
                    if (isTimeForThisStateCompleted)
                    {
                        SetState(State.MOVING);
                    }
                    break;
                case State.MOVING:
                    // Once every waypoint has been passed, the position snaps exactly onto the
                    // destination before the attack preparation starts.
                    if (pathCurrentIndex >= pathToMoveOn.Length)
                    {
                        m_gameobject.transform.position = destinationPosition;
                        SetState(State.PREPARING_TO_ATTACK);
                    }
                    else
                    {
                        // Moves at most currentSpeed × deltaTime toward the current waypoint and
                        // turns smoothly toward it with a Slerp factor of 5 × deltaTime.
                        m_gameobject.transform.position = Vector3.MoveTowards(m_gameobject.transform.position, pathToMoveOn[pathCurrentIndex], currentSpeed * Time.deltaTime);
                        m_gameobject.transform.rotation = Quaternion.Slerp(m_gameobject.transform.rotation, Quaternion.LookRotation((pathToMoveOn[pathCurrentIndex] - m_gameobject.transform.position).normalized, Vector3.up), Time.deltaTime * 5);

                        // The waypoint counts as reached within 0.1 units, and the next waypoint
                        // becomes the target.
                        if (Vector3.Distance(m_gameobject.transform.position, pathToMoveOn[pathCurrentIndex]) < .1f)
                        {
                            pathCurrentIndex++;
                        }
                    }
                    break;

                case State.TAKING_DAMAGE:
                    // Nothing to do here. All good. It will automatically call the +OnAnimEvent from animator.
                    break;

                case State.PREPARING_TO_ATTACK:
                    // Keeps turning toward the target centre until the animator raises
                    // OnPrepareForAttackCompleted.
                    m_gameobject.transform.rotation = Quaternion.Slerp(m_gameobject.transform.rotation, Quaternion.LookRotation((centerPosition - m_gameobject.transform.position).normalized * 10, Vector3.up), Time.deltaTime * 5);
                    break;

                case State.ATTACKING:
                    // Nothing to do here. All good. It will automatically call the +OnAnimEvent from animator.
                    break;

                case State.DESTROYING_SELF:
                    if (isTimeForThisStateCompleted)
                    {
                        SetState(State.DESTROYED);
                    }
                    break;
                case State.DESTROYED:
                    // do nothing
                    break;
                case State.INVALID:
                    // do nothing
                    break;
                case State.IDLE:
                    // The comparison is strict, so with an idleTime of 0 the attack is requested
                    // on the first frame with a positive deltaTime.
                    currentIdleTime += Time.deltaTime;
                    if (currentIdleTime > idleTime)
                    {
                        SetState(State.ATTACKING);
                    }
                    break;

                default:
                    QDebug.Assert(false, string.Empty);
                    break;
            }

            if (animator != null)
            {
                // The animator is null until SPAWN runs, so nothing is sent before the model
                // exists.
                animator.SetInteger(animatorStateHash, (int)currentState);
            }
        }

        protected virtual State GetNextStateFromMoving()
        {
            return State.PREPARING_TO_ATTACK;
        }

        /// <summary>
        /// Each accepted tap removes one required tap, resets the remaining attack cycles to that
        /// count, and raises the speed. It then requests TAKING_DAMAGE, or DESTROYING_SELF on the
        /// last tap.
        /// </summary>
        public void OnTapped()
        {
            // Once no taps remain, further taps change nothing. This keeps the count from going
            // below zero.
            if (currentTapsRequiredToDestoySelf <= 0)
            {
                return;
            }

            currentTapsRequiredToDestoySelf--;
            playAttackAnimationCount = currentTapsRequiredToDestoySelf;
            // Speed compounds by the data's percentage. With a speed of 2 and 25%, one tap gives
            // 2.5 and a second tap gives 3.125.
            currentSpeed += currentSpeed * data.SpeedIncreasePercentage / 100f;
            if (currentTapsRequiredToDestoySelf <= 0)
            {
                SetState(State.DESTROYING_SELF);
            }
            else
            {
                SetState(State.TAKING_DAMAGE);
            }
        }

        public void DestroySelf()
        {
            SetState(State.DESTROYING_SELF);
        }

        /// <summary>
        /// Called by the manager when it moves this caterpillar into the active list. It fixes the
        /// destination and its offset from the building's grid position, then queues SPAWN.
        /// </summary>
        public void Spawn(IntVector2 destinationPoint, IntVector2 destinationPointOffset)
        {
            this.destinationPoint = destinationPoint;
            destinationPosition = getPositionDelegate(this.destinationPoint);
            this.destinationPointOffset = destinationPointOffset;
            SetState(State.SPAWN);
        }

        /// <summary>
        /// True only after the caterpillar has been tapped to zero. A caterpillar that leaves after
        /// its attacks still has taps left and returns false.
        /// </summary>
        public bool CanThisBeDestroyed()
        {
            return (currentTapsRequiredToDestoySelf <= 0);
        }

        /// <summary>
        /// Returns true only while the caterpillar is leaving or gone. The manager forwards a click
        /// to a caterpillar only when this returns false.
        /// </summary>
        public bool CanTap()
        {
            if (currentState == State.DESTROYED || currentState == State.DESTROYING_SELF)
            {
                return true;
            }

            return false;
        }

        public bool IsDestroyed()
        {
            return currentState == State.DESTROYED;
        }
    }

    public class CaterpillarBehaviorForMini : CaterpillarBehaviour
    {

    }

    /// <summary>
    /// Set only by StartCaterpillarAttack, and cleared in EndCaterpillarAttack. While it or the
    /// mini-attack flag is set, Update runs the attack instead of the mini-attack countdown.
    /// </summary>
    public bool IsUnderAttack { get { return m_isUnderAttack; } }
    private Model.FVCaterpillarGameData m_data;
    private bool m_isUnderAttack;
    public bool IsUnderMiniAttack { get { return m_isUnderMiniAttack; } }
    private bool m_isUnderMiniAttack;
    /// <summary>
    /// Receives the attack id, the total damage, the damage percentage, and whether this was a full
    /// (not mini) attack.
    /// </summary>
    private Action<int, int, float, bool> m_onAttackCompletedCallback;
    private UiUserHUDOptions HudController;
    /// <summary>
    /// Caterpillars created for the current attack that have not yet been given a destination.
    /// SpawnACaterPillar moves them one at a time into m_currentCaterpillars.
    /// </summary>
    private List<CaterpillarBehaviour> m_unspawnedCaterpillars = new List<CaterpillarBehaviour>();
    private List<CaterpillarBehaviour> m_currentCaterpillars = new List<CaterpillarBehaviour>();
    private FVUnitOnMap destinationBuilding;
    GameObject root;

    UiCaterpillarHUDOptions m_caterpillarUI;
    CaterpillarGetStatusServiceCall.MasterInfo m_masterInfo;

    /// The max caterpillar that can attack simultaneously at a time
    int maxCaterpillarAttackingAtATime;

    int totalDamage;
    int attackID;

    /// <summary>
    /// Planned counts per size for the current attack. The curr counters below tally destroyed
    /// caterpillars by size for the UI.
    /// </summary>
    int maxSmallCatCount;
    int maxMediumCatCount;
    int maxHugeCatCount;

    int currSmallCatCount;
    int currMediumCatCount;
    int currHugeCatCount;

    Delegates.ReturnBoolDelegate onCaterpillarMiniAttackDelayTimeCompletedAndGetResponse;
    /// <summary>
    /// Seconds left before the mini-attack delegate is asked. The countdown runs only while no
    /// attack is active.
    /// </summary>
    float caterpillarMiniAttackAutoStartsIn;

    DateTime dontShowCaterpillarSkipPopUpTill = DateTime.MinValue;
    /// <summary>
    /// The popup is shown once server UTC time passes the stored hold time. The hold time defaults
    /// to DateTime.MinValue, which means the popup shows.
    /// </summary>
    public bool ShouldIShowCaterpillarSkipPopup { get { return QServerTime.GetUTC > dontShowCaterpillarSkipPopUpTill; } }

    /// <summary>
    /// Building boundary points not currently claimed as a destination. Entries are matched against
    /// each caterpillar's destinationPointOffset, which is its destination minus the building's
    /// grid position.
    /// </summary>
    List<IntVector2> destinationsPointsWhichAreFree = new List<IntVector2>();

    public bool CaterpillarDefenceHappenedBefore { get; private set; }

    public void Clear()
    {
        CaterpillarDefenceHappenedBefore = false;
    }

    public void EnableRoot(bool enable)
    {
        // root is null until Init runs, and then this call does nothing.
        if (root)
        {
            root.SetActive(enable);
        }
    }

    /// <summary>
    /// Must run before any attack starts. It creates the root that parents every caterpillar model
    /// and subscribes to user clicks for tapping. It also rolls the first mini-attack delay and
    /// loads the skip-popup hold time.
    /// </summary>
    public void Init(FVCaterpillarGameData data, UiUserHUDOptions hudController, FVUnitOnMap destinationBuilding, Delegates.ReturnBoolDelegate onCaterpillarMiniAttackDelayTimeCompletedAndGetResponse)
    {
        m_data = data;
        HudController = hudController;
        this.destinationBuilding = destinationBuilding;
        Delegates.FVDelegatesAndEvents.OnUserClicked_Event += OnColliderClicked;
        CaterpillarDefenceHappenedBefore = false;

        // Setup the parent
        root = new GameObject("CaterpillarRoot");
        root.transform.position = Vector3.zero;

        this.onCaterpillarMiniAttackDelayTimeCompletedAndGetResponse = onCaterpillarMiniAttackDelayTimeCompletedAndGetResponse;
        caterpillarMiniAttackAutoStartsIn = UnityEngine.Random.Range(FVConstants.CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MIN, FVConstants.CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MAX);

        InitCaterpillarHoldStatus();
    }

    /// <summary>
    /// When no attack is running, only the mini-attack countdown runs. During an attack, each frame
    /// spawns at most one caterpillar, ends the attack once nothing is left, removes destroyed
    /// caterpillars and credits their damage, updates the rest, and then refreshes the HUD.
    /// </summary>
    public void Update()
    {
        if (!IsUnderAttack && !IsUnderMiniAttack)
        {
            caterpillarMiniAttackAutoStartsIn -= Time.deltaTime;
            if (caterpillarMiniAttackAutoStartsIn < 0)
            {
                // When the delegate returns false, the delay is rolled again. When it returns
                // true, the timer stays below zero, so the delegate is asked again on every frame
                // that still has no attack active.
                if (onCaterpillarMiniAttackDelayTimeCompletedAndGetResponse())
                {
                }
                else
                {
                    caterpillarMiniAttackAutoStartsIn = UnityEngine.Random.Range(FVConstants.CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MIN, FVConstants.CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MAX);
                }
            }
            return;
        }

        // Start new caterpillars
        if (m_currentCaterpillars.Count < maxCaterpillarAttackingAtATime)
        {
            if (CanSpawnANewCaterpillar())
            {
                SpawnACaterPillar();
            }
        }

        // The end check runs before this frame's removals, so the attack ends on the frame after
        // the last caterpillar has been removed.
        if (m_currentCaterpillars.Count == 0 && !CanSpawnANewCaterpillar())
        {
            EndCaterpillarAttack();
        }

        // Update the caterpillars
        for (int i = 0; i < m_currentCaterpillars.Count; i++)
        {
            CaterpillarBehaviour destroyQueued = m_currentCaterpillars[i];
            if (destroyQueued.IsDestroyed())
            {
                // Caterpillars are tallied by their starting tap count: 1 counts as small, 2 as
                // medium and 3 as huge. Any other value is credited to damage but counted under no
                // size.
                totalDamage += destroyQueued.GetDamage();
                int maxDamagePossible = destroyQueued.GetMaxDamagePossible();
                if (maxDamagePossible == 1)
                {
                    currSmallCatCount++;
                }

                if (maxDamagePossible == 2)
                {
                    currMediumCatCount++;
                }

                if (maxDamagePossible == 3)
                {
                    currHugeCatCount++;
                }
                // Freeing the offset lets a later caterpillar take this boundary point.
                AddThisDestinationToTheList(destroyQueued.destinationPointOffset);
                m_currentCaterpillars.RemoveAt(i);
            }
        }

        for (int i = 0; i < m_currentCaterpillars.Count; i++)
        {
            m_currentCaterpillars[i].Update();
        }

        // Update the UI
        if (m_caterpillarUI != null)
        {
            QDebug.Assert(currSmallCatCount <= maxSmallCatCount, string.Empty);
            QDebug.Assert(currMediumCatCount <= maxMediumCatCount, string.Empty);
            QDebug.Assert(currHugeCatCount <= maxHugeCatCount, string.Empty);
            m_caterpillarUI.SetCurrCaterpillarCount(currSmallCatCount, currMediumCatCount, currHugeCatCount);
            m_caterpillarUI.SetDamageValue(totalDamage);
        }
    }

    /// <summary>
    /// Mini attacks have no attack id, master info or caterpillar HUD, so only the general HUD is
    /// told the attack started. Every caterpillar gets an idle time of 0, so each attack cycle
    /// follows its preparation immediately.
    /// </summary>
    public void StartCaterpillarMiniAttack(int smallCount, int mediumCount, int bigCount, Action<int, int, float, bool> onCaterpillarCompleted)
    {
        /*
        Requirements:
            1. Spawn smallCount small, medCount medium, bigCount big caterpillars
            2. These cats are created in batches. This is because the number of simultaneous cats can vary from designs. For Ex: 
                If the printed cat count 4(0,3,1). Then the simultaneous count can be 2. First : 3 small simultaneously. Second 1 small 1 med. 
                m_data.maxCaterpillarsAttackingAtATime contains this range and it will be constant for one batch of cats that are attacking.
        */

        QDebug.Assert(!IsUnderAttack && !IsUnderMiniAttack, string.Empty);
        m_isUnderMiniAttack = true;
        totalDamage = 0;
        attackID = 0;
        m_caterpillarUI = null;
        m_masterInfo = null;

        CaterpillarDefenceHappenedBefore = true;

        m_onAttackCompletedCallback = onCaterpillarCompleted;

        // The concurrency cap is rolled once per attack and stays fixed until that attack ends.
        maxCaterpillarAttackingAtATime = m_data.maxCaterpillarsAttackingAtATime.GetRandomValue();

        maxSmallCatCount = smallCount;
        maxMediumCatCount = mediumCount;
        maxHugeCatCount = bigCount;

        m_unspawnedCaterpillars = GetSpawnData(maxSmallCatCount, maxMediumCatCount, maxHugeCatCount);
        for (int i = 0; i < m_unspawnedCaterpillars.Count; i++)
        {
            m_unspawnedCaterpillars[i].SetIdleTime(0);
        }

        destinationsPointsWhichAreFree.Clear();
        // Every boundary point of the building starts out free for this attack.
        IntVector2[] boundaries = destinationBuilding.m_placableUnitData.GetBoundaries();
        for (int i = 0; i < boundaries.Length; i++)
        {
            destinationsPointsWhichAreFree.Add(boundaries[i]);
        }

        caterpillarMiniAttackAutoStartsIn = UnityEngine.Random.Range(FVConstants.CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MIN, FVConstants.CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MAX);
        HudController.OnCaterpillarAttackStarted(true);
    }



    /// <summary>
    /// Starts a full attack from server master info: it resets the per-size tallies, creates the
    /// caterpillar pool from the master info counts, and sets the HUD's maximums. Update then
    /// drives the attack until the pool and the active list are both empty.
    /// </summary>
    public void StartCaterpillarAttack(int attackID, CaterpillarGetStatusServiceCall.MasterInfo masterInfo, UiCaterpillarHUDOptions caterpillarUI, Action<int, int, float, bool> onCaterpillarCompleted)
    {
        /*
        Requirements:
            1. Spawn smallCount small, medCount medium, bigCount big caterpillars
            2. These cats are created in batches. This is because the number of simultaneous cats can vary from designs. For Ex: 
                If the printed cat count 4(0,3,1). Then the simultaneous count can be 2. First : 3 small simultaneously. Second 1 small 1 med. 
                m_data.maxCaterpillarsAttackingAtATime contains this range and it will be constant for one batch of cats that are attacking.
        */

        QDebug.Assert(!IsUnderAttack && !IsUnderMiniAttack, string.Empty);
        m_isUnderAttack = true;
        totalDamage = 0;
        this.attackID = attackID;
        m_caterpillarUI = caterpillarUI;
        m_masterInfo = masterInfo;
        currHugeCatCount = 0;
        currMediumCatCount = 0;
        currSmallCatCount = 0;

        CaterpillarDefenceHappenedBefore = true;

        m_onAttackCompletedCallback = onCaterpillarCompleted;

        maxCaterpillarAttackingAtATime = m_data.maxCaterpillarsAttackingAtATime.GetRandomValue();

        maxSmallCatCount = masterInfo.spawnInfo.SmallCaterpillarCount;
        maxMediumCatCount = masterInfo.spawnInfo.MediumCaterpillarCount;
        maxHugeCatCount = masterInfo.spawnInfo.BigCaterpillarCount;

        m_unspawnedCaterpillars = GetSpawnData(maxSmallCatCount, maxMediumCatCount, maxHugeCatCount);
        m_caterpillarUI.SetMaxCaterpillarCounts(maxSmallCatCount, maxMediumCatCount, maxHugeCatCount);

        destinationsPointsWhichAreFree.Clear();
        IntVector2[] boundaries = destinationBuilding.m_placableUnitData.GetBoundaries();
        for (int i = 0; i < boundaries.Length; i++)
        {
            destinationsPointsWhichAreFree.Add(boundaries[i]);
        }

        caterpillarMiniAttackAutoStartsIn = UnityEngine.Random.Range(FVConstants.CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MIN, FVConstants.CATERPILLAR_MINI_ATTACK_STARTS_AFTER_MAX);
    }

    /// <summary>
    /// Reports the result through the callback while m_isUnderAttack still tells a full attack from
    /// a mini one. It then clears both attack flags and shows the final counts on the caterpillar
    /// HUD, if there is one.
    /// </summary>
    void EndCaterpillarAttack()
    {
        QDebug.Assert(!m_isUnderAttack || !m_isUnderAttack, string.Empty);
        HudController.OnCaterpillarAttackStarted(false);
        if (m_onAttackCompletedCallback != null)
        {
            m_onAttackCompletedCallback(attackID, totalDamage, GetAttackDamagePercentage(totalDamage, maxSmallCatCount, maxMediumCatCount, maxHugeCatCount), m_isUnderAttack);
        }

        m_isUnderAttack = false;
        m_isUnderMiniAttack = false;
        // Update the UI
        if (m_caterpillarUI != null)
        {
            m_caterpillarUI.SetCurrCaterpillarCount(maxSmallCatCount, maxMediumCatCount, maxHugeCatCount);
            m_caterpillarUI.SetDamageValue(totalDamage);
        }

        totalDamage = 0;
    }

    /// <summary>
    /// Ends a mini attack without playing it. Damage is set to the full tap total for the given
    /// counts, so the reported percentage is 100 whenever that total is above zero.
    /// </summary>
    public void EndCaterpillarMiniAttackDirty(int totalSmall, int totalMed, int totalHuge, Action<int, int, float, bool> onCaterpillarCompleted)
    {
        attackID = 0;
        maxSmallCatCount = totalSmall;
        maxMediumCatCount = totalMed;
        maxHugeCatCount = totalHuge;
        m_onAttackCompletedCallback = onCaterpillarCompleted;
        totalDamage = m_data.SmallCaterpillarData.TapsNeededToBeDestroy * maxSmallCatCount + m_data.MediumCaterpillarData.TapsNeededToBeDestroy * maxMediumCatCount + m_data.BigCaterpillarData.TapsNeededToBeDestroy * maxHugeCatCount;
        m_isUnderMiniAttack = true;
        EndCaterpillarAttack();
    }

    /// <summary>
    /// Affects only a mini attack. It drops the unspawned caterpillars and makes the active ones
    /// leave. The attack then ends in a later Update, after each of them has spent its 2 seconds in
    /// DESTROYING_SELF and been removed.
    /// </summary>
    public void StopCatepillarAttackIfAny()
    {
        if (IsUnderMiniAttack)
        {
            m_unspawnedCaterpillars.Clear();
            for (int i = 0; i < m_currentCaterpillars.Count; i++)
            {
                m_currentCaterpillars[i].DestroySelf();
            }
        }

        QDebug.Assert(!IsUnderAttack, string.Empty);
    }

    /// <summary>
    /// Reads the hold time saved by MarkCaterpillarSkipOptionAsShown. A value that cannot be parsed
    /// is logged and deleted, so the hold stays at DateTime.MinValue and the popup shows.
    /// </summary>
    void InitCaterpillarHoldStatus()
    {
        DateTime holdTill = DateTime.MinValue;
        if (PlayerPrefs.HasKey("cpOnH"))
        {
            try
            {
                long temp = 0;
                temp = long.Parse(PlayerPrefs.GetString("cpOnH"));
                holdTill = DateTime.FromBinary(temp);
            }
            catch (Exception)
            {
                QDebug.LogError("ERROR. unable to parse data in caterpillar attack");
                PlayerPrefs.DeleteKey("cpOnH");
            }
        }

        dontShowCaterpillarSkipPopUpTill = holdTill;
        Debug.LogWarning("CaterpillarAttackOnHoldTill:" + dontShowCaterpillarSkipPopUpTill);
    }

    public void MarkCaterpillarSkipOptionAsShown()
    {
        // The hold runs from the current server UTC time plus the configured hours. It is stored
        // as DateTime.ToBinary text, so InitCaterpillarHoldStatus can restore it after a restart.
        DateTime holdTill = QServerTime.GetUTC.AddHours(FVConstants.CATERPILLAR_ATTACK_HOLD_HOURS);
        long temp = holdTill.ToBinary();
        PlayerPrefs.SetString("cpOnH", temp.ToString());
        PlayerPrefs.Save();

        dontShowCaterpillarSkipPopUpTill = holdTill;
        Debug.LogWarning("CaterpillarAttackOnHoldTill:" + dontShowCaterpillarSkipPopUpTill);
    }

    /// <summary>
    /// Hits as a percentage of the taps needed to kill every planned caterpillar. For example, if
    /// the sizes needed 1, 2 and 3 taps, 2 small, 1 medium and 1 big would give a maximum of 7, and
    /// 5 hits would give about 71.4. With all counts at zero the float division is by zero: zero
    /// hits give NaN, and any other number of hits gives infinity.
    /// </summary>
    private float GetAttackDamagePercentage(int hits, int smallCount, int mediumCount, int bigCount)
    {
        int maximumHitsPossible = 0;
        maximumHitsPossible += smallCount * m_data.SmallCaterpillarData.TapsNeededToBeDestroy;
        maximumHitsPossible += mediumCount * m_data.MediumCaterpillarData.TapsNeededToBeDestroy;
        maximumHitsPossible += bigCount * m_data.BigCaterpillarData.TapsNeededToBeDestroy;

        return (hits * 100.0f / maximumHitsPossible);
    }

    private void OnColliderClicked(Collider collider)
    {
        if (!IsUnderAttack && !IsUnderMiniAttack)
        {
            // Nothing to do.
            return;
        }

        // Only the first active caterpillar that matches is tapped, so one click removes at most
        // one tap. The match uses the Collider on the caterpillar's root GameObject.
        for (int i = 0; i < m_currentCaterpillars.Count; i++)
        {
            if (!m_currentCaterpillars[i].CanTap())
            {
                if (m_currentCaterpillars[i].gameObject != null)
                {
                    if (m_currentCaterpillars[i].gameObject.GetComponent<Collider>() == collider)
                    {
                        m_currentCaterpillars[i].OnTapped();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a random unspawned caterpillar and sends it to the free boundary point nearest its
    /// spawn point, then marks that point as taken.
    /// </summary>
    private void SpawnACaterPillar()
    {
        if (m_unspawnedCaterpillars.Count == 0)
        {
            QDebug.Assert(false, string.Empty);
            return;
        }

        int random = UnityEngine.Random.Range(0, m_unspawnedCaterpillars.Count);
        CaterpillarBehaviour current = m_unspawnedCaterpillars[random];
        IntVector2 destinationPoint = IntVector2.GetNearestPoint(current.spawnPoint, destinationBuilding.m_placedUnitPlayerData.gridPosition, destinationsPointsWhichAreFree);

        // With no free point left, the caterpillar stays in the unspawned pool. Update tries again
        // on the next frame, and a point frees up when a caterpillar is removed.
        if (destinationPoint == IntVector2.nil)
        {
            QDebug.LogWarning("caterpillar is not created as the destination points are all full");
            return;
        }

        m_unspawnedCaterpillars.RemoveAt(random);
        m_currentCaterpillars.Add(current);
        current.Spawn(destinationPoint, destinationPoint - destinationBuilding.m_placedUnitPlayerData.gridPosition);

        RemoveThisDestinationFromTheList(current.destinationPointOffset);
    }

    private bool CanSpawnANewCaterpillar()
    {
        return (m_unspawnedCaterpillars.Count > 0);
    }

    /// <summary>
    /// Creates the pool in size order: all small, then medium, then big. For example, (2, 1, 0)
    /// gives three behaviours. Spawn order is still random, because SpawnACaterPillar picks by
    /// random index.
    /// </summary>
    private List<CaterpillarBehaviour> GetSpawnData(int smallCaterpillarMaxCount, int mediumCaterpillarMaxCount, int hugeCaterpillarMaxCount)
    {
        List<CaterpillarBehaviour> ret = new List<CaterpillarBehaviour>();
        CaterpillarBehaviour current = null;
        for (int i = 0; i < smallCaterpillarMaxCount; i++)
        {
            current = CreateCaterpillarBehaviour(m_data.SmallCaterpillarData);
            ret.Add(current);
        }

        for (int i = 0; i < mediumCaterpillarMaxCount; i++)
        {
            current = CreateCaterpillarBehaviour(m_data.MediumCaterpillarData);
            ret.Add(current);
        }


        for (int i = 0; i < hugeCaterpillarMaxCount; i++)
        {
            current = CreateCaterpillarBehaviour(m_data.BigCaterpillarData);
            ret.Add(current);
        }

        return ret;
    }

    CaterpillarBehaviour CreateCaterpillarBehaviour(FVCaterpillarGameData.CaterpillarData caterpillarData)
    {
        // Each caterpillar gets its own random spawn point from the game data. The grid's
        // GetPosition is passed as the grid-to-world converter for all of its positions.
        IntVector2 spawnPoint = m_data.RandomSpawnPoint;
        CaterpillarBehaviour ret = new CaterpillarBehaviour();
        ret.Init(caterpillarData, spawnPoint, FVApplication.instance.m_session.GetCenterOfUnit(destinationBuilding), destinationBuilding, FVApplication.instance.m_session.GridSettings.GetPosition, root.transform);
        return ret;
    }

    /// <summary>
    /// This destination point has already been taken by a caterpillar. Make sure someone else doesn't go there.
    /// </summary>
    /// <param name="destination">Destination.</param>
    void RemoveThisDestinationFromTheList(IntVector2 destination)
    {
        // Removes every matching entry, not just the first. The index is stepped back after each
        // removal so that the element shifted into place is also checked.
        for (int i = 0; i < destinationsPointsWhichAreFree.Count; i++)
        {
            if (destinationsPointsWhichAreFree[i] == destination)
            {
                destinationsPointsWhichAreFree.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// This destination point is now free as the caterpillar had destroyed.
    /// </summary>
    /// <param name="destination">Destination.</param>
    void AddThisDestinationToTheList(IntVector2 destination)
    {
        // The point is added only if it is missing, so freeing the same destination twice leaves a
        // single entry.
        bool exists = false;
        for (int i = 0; i < destinationsPointsWhichAreFree.Count; i++)
        {
            if (destinationsPointsWhichAreFree[i] == destination)
            {
                exists = true;
            }
        }
        if (!exists)
        {
            destinationsPointsWhichAreFree.Add(destination);
        }
    }
}
