/*
 * Drives one placed building or animal on the farm map, built from static unit data
 * (m_placableUnitData) and saved player data (m_placedUnitPlayerData), whose state field is the
 * stored current state. Update runs once per frame: it flags refreshes, advances animations and,
 * unless throttled by m_refreshAfter, either switches state through LeaveState then EnterState or
 * advances the current state in UpdateStates. SetState only queues a state, which GetNextState
 * hands over on a later Update. Refresh then applies the visible state to particles, animation and
 * renderer colours. Production queues, completed items and construction timers all run on server
 * UTC time.
 */
using Model;
using Q;
using Q.Game;
using Q.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps data for a placable on map game object. 
/// Handles states- like being in a queue, processing, completed and READY_TO_COLLECT
/// </summary>
public class FVUnitOnMap {
	public FVPlacableUnitData m_placableUnitData;
	public FVPlacedUnitData m_placedUnitPlayerData;

	/// <summary>
	/// State last applied by Refresh; IsRefreshRequired compares it with GetAppropriateState to
	/// detect a visual change.
	/// </summary>
	protected ePlacableUnitState m_stateWhenPreviouslyRendered = ePlacableUnitState.NONE;

	protected Delegates.GetProductData m_getProductDataDelegate;
	protected Delegates.CollectItem m_collectCompletedItemDelegate;
	protected Action<FVUnitOnMap, eProductType, Action<bool>> m_addItemToQueueDelegate;

	/// <summary>
	/// Update skips every state transition and state update while server time is before this;
	/// UpdateStates sets it to the next production stage boundary, and InstantlyCompleteProduction
	/// resets it to MinValue so the next Update runs at once.
	/// </summary>
	protected DateTime m_refreshAfter = DateTime.MinValue;
	protected eProductStage m_currentProductStage = eProductStage.STAGE_UNDEFINED;
	/// <summary>
	/// Pending state from SetState. GetNextState returns it once and resets it to NONE, so it
	/// overrides the queue-derived state for a single transition.
	/// </summary>
	ePlacableUnitState m_nextState = ePlacableUnitState.NONE;

	/// <summary>
	/// Last secondary grid position handed out by GetPreviousSecondaryPosition; the first call
	/// returns this initial value.
	/// </summary>
	IntVector2 m_previousSecondaryPosition = new IntVector2(-999, -999);

	AudioSource m_3dAudioSource = null;

	protected bool m_isMoving = false;
	protected bool m_isBeingMoved = false;
	protected bool m_isBeingPlanted = false;
	protected bool m_isUnderValidGrid = true;

	FVUnitOnMap m_parent = null;
	List<FVUnitOnMap> m_children = new List<FVUnitOnMap>();

	public GameObject m_root;
	protected GameObject m_GO;
	/// <summary>
	/// Renderers of the spawned instance with particle-layer objects removed, paired by index with
	/// m_originalRenderers from the prefab so RefreshColors can restore prefab materials.
	/// </summary>
	protected List<Renderer> m_renderers = new List<Renderer>();
	protected List<Renderer> m_originalRenderers = new List<Renderer>();

	// construction cover model
	protected GameObject m_constructionModel = null;
	/// <summary>
	/// Hover feedback shown once construction is done; OnProductFeedbackUIDestroyed sets it back to
	/// null so UpdateStates can spawn a new one.
	/// </summary>
	protected FVParticle m_feedbackUI = null;

	// where to show the incoming graphic
	public Transform m_collectedItemRoot = null;

	// flags
	protected bool m_reDraw = false;
	protected bool m_refreshNeeded = false;
	private int m_zPriority;

	/// <summary>
	/// Queue length seen at the last OnRefreshed. It starts at -1, so the first IsRefreshRequired
	/// check with player data present always reports a change.
	/// </summary>
	private int m_previousQueueCount = -1;

	// particles
	protected class Particles {
		public ParticleSystem[] m_onEnterParticles;
		public ParticleSystem[] m_onUpdateParticles;
	}
	/// <summary>
	/// Particle systems per state, filled by InitializeParticles; it stays null when particles are
	/// disabled, and every Play/Stop method then returns early.
	/// </summary>
	protected Dictionary<ePlacableUnitState, Particles> m_particles;
	/// <summary>
	/// State whose particles were last started; the exit handler stops this state's systems, not
	/// the one it is passed.
	/// </summary>
	protected ePlacableUnitState m_prevStateForParticles = ePlacableUnitState.NONE;

	private Animation m_animation;
	/// <summary>
	/// True while the on-click clip plays; UpdateAnimation uses it to go back to the state
	/// animation when the clip ends.
	/// </summary>
	private bool m_onClickAnimationPlaying;

	/// <summary>
	/// Only the product-data delegate is asserted; the collect and queue delegates are called later
	/// without a null check.
	/// </summary>
	public FVUnitOnMap(Delegates.GetProductData getProductDataDelegate, Delegates.CollectItem collectCompletedItem, Action<FVUnitOnMap, eProductType, Action<bool>> addItemToQueue) {
		m_getProductDataDelegate = getProductDataDelegate;
		m_collectCompletedItemDelegate = collectCompletedItem;
		m_addItemToQueueDelegate = addItemToQueue;
		QDebug.Assert(m_getProductDataDelegate != null, string.Empty);
	}

	// ------------- initialization -----------
	public virtual void Init() {
		InitializeEverything();
	}

	/// <summary>
	/// The feedback's completion callback runs before m_root is destroyed, so the feedback can
	/// clean up while the objects it follows still exist.
	/// </summary>
	public virtual void DestroySelf() {
		// cleanup any feedbacks
		if (m_feedbackUI != null) {
			m_feedbackUI.OnCompletedCallback();
		}
		UnityEngine.Object.Destroy(m_root);
	}

	/// <summary>
	/// The starting state is queued through SetState and takes effect on the next Update, via
	/// GetNextState. Units with construction enabled begin with the construction cover.
	/// </summary>
	public void OnBuildingPlacedForTheFirstTime() {
		if (m_placedUnitPlayerData != null) {
			if (m_placableUnitData.renderSettings.constructionEnabled) {
				SetState(ePlacableUnitState.CONSTRUCTING);
			} else {
				SetState(m_placableUnitData.startWithState());
			}
		} else {
			QDebug.Assert(false, string.Empty);
		}
	}

	/// <summary>
	/// Order matters: the model must exist first, because the render list, animations and particles
	/// all search m_GO or m_root for components.
	/// </summary>
	protected void InitializeEverything() {
		InitializeModel();
		InitializeRenderList();
		InitAnimations();
		InitializeParticles();
		InitializeAudio();
	}

	/// <summary>
	/// Flow per frame: flag a refresh if the visible state or queue length changed, then tick the
	/// click animation, which runs even while throttled. After that, unless m_refreshAfter is still
	/// in the future, either run a full Leave/Enter transition to the state from GetNextState or
	/// advance the current state. A transition always marks a refresh so Refresh redraws the new
	/// state.
	/// </summary>
	public virtual void Update() {
		if (m_placedUnitPlayerData == null) {
			return;
		}
		if (IsRefreshRequired()) {
			MarkAsRefresh();
		}
		UpdateAnimation();
		if (m_refreshAfter > QServerTime.GetUTC) {
			return;
		}
		ePlacableUnitState nextState = GetNextState();
		if (nextState != MyCurrentState) {
			LeaveState(MyCurrentState);
			// The new state is written into the player data through MyCurrentState before
			// EnterState, so EnterState and later saves see it.
			MyCurrentState = nextState;
			EnterState(MyCurrentState);
			MarkAsRefresh();
		} else {
			UpdateStates(MyCurrentState);
		}
	}

	/// <summary>
	/// Particles and state audio are started before the per-state timestamps are written.
	/// CONSTRUCTING and BUSY reuse timeOfQueueStart as the start of their timer, and IDLE stamps
	/// timeOfIdleStart.
	/// </summary>
	protected virtual void EnterState(ePlacableUnitState newState) {
		PlayParticlesForEnterState(newState);
		PlayAudioForEnterState(newState);
		switch (newState) {
			case ePlacableUnitState.CONSTRUCTING:
				m_placedUnitPlayerData.timeOfQueueStart = QServerTime.GetUTC;
				break;
			case ePlacableUnitState.CONSTRUCTION_COMPLETE:
				FVApplication.instance.particleManager.PlayParticles(m_placableUnitData.renderSettings.onConstructionIsCompleted, m_GO.transform.position); 
				break;
			case ePlacableUnitState.IDLE:
				m_placedUnitPlayerData.timeOfIdleStart = QServerTime.GetUTC;
				break;
			case ePlacableUnitState.BUSY:
				QDebug.Assert(m_placedUnitPlayerData.queueItems.Count > 0, "ERROR. Developer bug. Queue is empty. Why are we here then");
				m_placedUnitPlayerData.timeOfQueueStart = QServerTime.GetUTC;
				break;
		}
	}

	/// <summary>
	/// For BUSY, the elapsed time since timeOfQueueStart decides whether the front queue item is
	/// done. For construction, the cover model is created lazily, and the finished state adds a
	/// tap-to-clear feedback.
	/// </summary>
	protected virtual void UpdateStates(ePlacableUnitState state) {
		// update state
		if (state == ePlacableUnitState.BUSY) {
			QDebug.Assert(m_placedUnitPlayerData.queueItems.Count > 0, "ERROR. Developer bug. Queue is empty. Why are we here then");

			FVProductData productData = GetCurrentProcessingProduct();
			int totalTime = productData.GetTotalTimeInSeconds();
			if ((QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds >= totalTime) {

				// move to next product, add current to completedItems 
				m_placedUnitPlayerData.timeOfQueueStart = m_placedUnitPlayerData.timeOfQueueStart.AddSeconds(totalTime);
				m_placedUnitPlayerData.completedItems.Add(m_placedUnitPlayerData.queueItems[0]);
				m_placedUnitPlayerData.queueItems.RemoveAt(0);
				OnNewProductCreated();
			} else {
				// Not finished yet: find the current production stage and sleep Update until the
				// next stage boundary. The -1 is overwritten by the out parameter.
				int nextStagetime = -1;
				FVProductData.StageProperties stage = productData.GetStageWithTime((int)(QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds, out nextStagetime);
				if (stage == null) {
					QDebug.LogWarning("ERROR. Developer bug.\nMy Time:" + (QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds.ToString() + "\nTotalTime of product:" + totalTime.ToString());
					// Returning here leaves m_refreshAfter unchanged, so the same check repeats on
					// the next frame.
					return;
				}

				MarkAsRefresh();
				m_refreshAfter = QServerTime.GetUTC.AddSeconds(nextStagetime);
			}
		} else if (state == ePlacableUnitState.CONSTRUCTING) {
			if (m_constructionModel == null) {
				// The cover is instantiated under m_root and the real model is hidden while it
				// exists; OnConstructionCleared later destroys it and shows the model again.
				m_constructionModel = GameObjectUtils.Instantiate(Resources.Load(m_placableUnitData.constructionSettings.constructionPathInChild), "ConstructionCover", m_root, true, true);
				if (m_constructionModel != null) {
					m_GO.SetActive(false);
				} else {
					QDebug.Assert(false, string.Empty);
				}
			}

			// Elapsed time counts from timeOfQueueStart, which EnterState(CONSTRUCTING) stamped.
			// The switch to CONSTRUCTION_COMPLETE is only queued and happens on the next Update.
			if ((QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds >= m_placableUnitData.constructionSettings.constructionTimeInSeconds) {
				SetState(ePlacableUnitState.CONSTRUCTION_COMPLETE);
			}
		} else if (state == ePlacableUnitState.CONSTRUCTION_COMPLETE) {

			// The cover is created here as well, so a unit loaded straight into
			// CONSTRUCTION_COMPLETE still shows it.
			if (m_constructionModel == null) {
				m_constructionModel = GameObjectUtils.Instantiate(Resources.Load(m_placableUnitData.constructionSettings.constructionPathInChild), "ConstructionCover", m_root, true, true);
				if (m_constructionModel != null) {
					m_GO.SetActive(false);
				} else {
					QDebug.Assert(false, string.Empty);
				}
			}

			// check feedback ui exist?
			if (m_feedbackUI == null) {
				m_feedbackUI = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.PRODUCT_HOVER_FEEDBACK);
				m_feedbackUI.Spawn();
				QDebug.Assert(m_feedbackUI != null, string.Empty);
				(m_feedbackUI.script as UiProductCompletedHoverFeedback).Init(m_collectedItemRoot, m_root.transform, true, false, () => {
					if(FVApplication.instance.m_session.AmIAGuest()) {
						return false;
					}
					return true;
				}, OnConstructionCleared, OnProductFeedbackUIDestroyed);

				(m_feedbackUI.script as UiProductCompletedHoverFeedback).ResetImages();
				(m_feedbackUI.script as UiProductCompletedHoverFeedback).SetProductSprite(m_placableUnitData.constructionSettings.constructionIcon);
				(m_feedbackUI.script as UiProductCompletedHoverFeedback).EnableShine(true);
			}
		}
	}

	/// <summary>
	/// Writes sentinel timestamps for the state being left. DateTime.MaxValue marks the idle or
	/// queue timer as not running. Leaving CONSTRUCTION_COMPLETE starts the idle clock at once, and
	/// EnterState(IDLE) stamps it again if IDLE follows.
	/// </summary>
	protected void LeaveState(ePlacableUnitState state) {
		PlayParticlesForExitState(state);
		switch (state) {
			case ePlacableUnitState.CONSTRUCTING:
				break;
			case ePlacableUnitState.CONSTRUCTION_COMPLETE:
				m_placedUnitPlayerData.timeOfIdleStart = QServerTime.GetUTC;
				break;
			case ePlacableUnitState.IDLE:
				m_placedUnitPlayerData.timeOfIdleStart = System.DateTime.MaxValue;
				break;
			case ePlacableUnitState.BUSY:
				m_placedUnitPlayerData.timeOfQueueStart = System.DateTime.MaxValue;
				break;
		}
	}

	/// <summary>
	/// Priority order: the pending SetState value, then either construction state kept as saved,
	/// then BUSY if any item is queued, else IDLE. This method never produces READY_TO_COLLECT
	/// unless it was queued through SetState.
	/// </summary>
	protected virtual ePlacableUnitState GetNextState() {
		if (m_nextState != ePlacableUnitState.NONE) {
			ePlacableUnitState nextState = m_nextState;
			m_nextState = ePlacableUnitState.NONE;
			return nextState;
		}
		if (m_placedUnitPlayerData.state == ePlacableUnitState.CONSTRUCTING || m_placedUnitPlayerData.state == ePlacableUnitState.CONSTRUCTION_COMPLETE) {
			return m_placedUnitPlayerData.state;
		}
		return m_placedUnitPlayerData.queueItems.Count > 0 ? ePlacableUnitState.BUSY : ePlacableUnitState.IDLE;
	}

	/// <summary>
	/// Deferred: nothing changes until Update consumes m_nextState, so calling this several times
	/// before the next Update keeps only the last value.
	/// </summary>
	protected virtual void SetState(ePlacableUnitState nextState) {
		m_nextState = nextState;
	}

	/// <summary>
	/// Getter abstraction.
	/// for example. Even if we are in IDLE sate, if state is marked as being moved. We display it as being MOVED.
	/// </summary>
	public ePlacableUnitState GetAppropriateState() {
		if (m_isBeingMoved) {
			return MyCurrentState;
		} else if (m_isBeingPlanted) {
			return ePlacableUnitState.IDLE;
		}
		return MyCurrentState;
	}

	/// <summary>
	/// Index 0 of an active queue gives the seconds left on the item in progress; any other index
	/// gives that item's full production time. Outside BUSY, or for an index past the queue end, it
	/// asserts and returns 99999.
	/// </summary>
	public float TimeRemainingToCompleteTheQueueItem(int queueIndex) {
		if (MyCurrentState == ePlacableUnitState.BUSY) {
			if (queueIndex == 0 && AmIProcessingAProduct()) {
				return GetTimeLeftToCompleteCurrentProduct();
			} else {
				FVProductData product = GetProduct(queueIndex);
				if (product != null) {
					return product.GetTotalTimeInSeconds();
				}
			}
		}
		QDebug.Assert(false, string.Empty);
		return 99999;
	}

	public float GetTotalTimeOfTheQueueItem(int queueIndex) {
		if (MyCurrentState == ePlacableUnitState.BUSY) {
			FVProductData product = GetProduct(queueIndex);
			if (product != null) {
				return product.GetTotalTimeInSeconds();
			}
		}
		QDebug.Assert(false, string.Empty);
		return 99999;
	}

	/// <summary>
	/// In diamonds 
	/// </summary>
	public int GetInstantProductCompletionCost() {
		if (MyCurrentState == ePlacableUnitState.BUSY) {
			// The elapsed seconds on the front item, truncated to whole seconds, are passed on so
			// the product data can price the remaining time; outside BUSY it returns -1.
			return GetCurrentProcessingProduct().GetInstantCompletionCost((int)(QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds);
		}
		QDebug.Assert(false, string.Empty);
		return -1;
	}

	public int GetInstantConstructionCompletionCost() {
		QDebug.Assert(IsInConstructionMode());
		// Reuses timeOfQueueStart, which EnterState(CONSTRUCTING) stamped, as the construction
		// start time.
		return m_placableUnitData.GetConstructionInstantCompletionCost((int)(QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds);
	}

	/// <summary>
	/// Instant complete production
	/// </summary>
	public void InstantlyCompleteProduction() {
		if (!AmIProcessingAProduct()) {
			return;
		}
		FVProductData productData = GetCurrentProcessingProduct();
		double diffTime = productData.GetTotalTimeInSeconds();
		if ((QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds <= diffTime) { // move  1 second extra since an 'Update' will be called recursively next second (BUGFIX)
			diffTime -= (QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds + 1;
			m_placedUnitPlayerData.timeOfQueueStart = m_placedUnitPlayerData.timeOfQueueStart.AddSeconds(-diffTime);
		} else {
			QDebug.Assert(false, "we should not be here. Please check");
			return;
		}
		// Clears the stage throttle so Update is not held back by a stage boundary set earlier.
		m_refreshAfter = DateTime.MinValue;
	}

	/// <summary>
	/// Instant construction cover clear
	/// </summary>
	public void InstantlyCompleteConstruction() {
		if (m_placedUnitPlayerData == null) {
			QDebug.Assert(false, string.Empty);
			return;
		}
		// Only a unit still CONSTRUCTING is moved on; a unit already at CONSTRUCTION_COMPLETE is
		// left for the player to clear.
		if (m_placedUnitPlayerData.state == ePlacableUnitState.CONSTRUCTING) {
			SetState(ePlacableUnitState.CONSTRUCTION_COMPLETE);
		}
	}

	/// <summary>
	/// checks if there are any feedback ui to show.
	/// whether feedback ui exists. where as apposed to popping down the first completed product and displaying it on the ground.
	/// </summary>
	public virtual void CheckFeedbackAndCollectFirstCompletedProduct() {
		QDebug.Assert(m_placedUnitPlayerData.completedItems.Count > 0, string.Empty);
		if(IsThereAnyFeedbackUIToProcess() ) {
			ProcessAnyFeedbackUI();
		} else {
			CollectFirstCompletedProduct();
		}
	}

	/// <summary>
	/// Handles collection of completed product
	/// </summary>
	protected void CollectFirstCompletedProduct() {
		QDebug.Assert(!FVApplication.instance.m_session.IsBarnFull(), "Barn is full, why are we collecting products. Handle this");
		// Effects are played before the delegate and the removal, because both read
		// completedItems[0]; after RemoveAt the front item changes. MarkAsDirty then flags the
		// player data as changed.
		FVProductData productData = m_getProductDataDelegate(m_placedUnitPlayerData.completedItems[0]);
		int quantity = productData.GetProductionQuantity();
		PlayProductCollectEffect(m_placedUnitPlayerData.completedItems[0], quantity, m_collectedItemRoot);
		PlayEffectOnCollection(m_placedUnitPlayerData.completedItems[0], quantity, m_collectedItemRoot);

		m_collectCompletedItemDelegate(m_placedUnitPlayerData.completedItems[0], quantity);
		m_placedUnitPlayerData.completedItems.RemoveAt(0);
		m_placedUnitPlayerData.MarkAsDirty();
		// call callback
		OnProductCollected();
	}

	/// <summary>
	/// Another member can produce a product defined for me. 
	/// So I just pass the buck for the action to take.
	/// </summary>
	/// <param name="type"></param>
	public void AddProductToQueue(eProductType type) {
		// The queue delegate receives this unit, so whoever handles the request can queue the
		// product on another unit; the result comes back through OnAddProductToQueueCallback.
		m_addItemToQueueDelegate(this, type, OnAddProductToQueueCallback);
	}

	private void OnAddProductToQueueCallback(bool responce) {
		QDebug.Assert(responce, string.Empty);
	}

	// --------------- FVPlacableUnitOnMap Callback --------------------
	/// <summary>
	/// Call back
	/// </summary>
	protected virtual void OnProductCollected() { }
	/// <summary>
	/// Called from UpdateStates each time one queue item moves to completedItems, so offline
	/// catch-up over several Updates plays the sound once per item.
	/// </summary>
	protected virtual void OnNewProductCreated() {
		FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_PRODUCT_READY, forSession: FVApplication.eSessionTypes.Main);
	}

	/// <summary>
	/// Runs from the construction feedback callback: removes the cover, reveals the model, plays
	/// the reveal particles and queues IDLE for the next Update.
	/// </summary>
	protected void OnConstructionCleared() {
		m_constructionModel.SafeDestroySelf();
		m_GO.SetActive(true);
		FVApplication.instance.particleManager.PlayParticles(m_placableUnitData.renderSettings.onConstructionCoversAreRemoved, m_GO.transform.position);
		SetState(ePlacableUnitState.IDLE);
	}

	public virtual void OnSelected() {
		PlaySelectedAnimation();
		if (m_placableUnitData.sfxOnClick != AudioConstants.SoundName.NONE) {
			FVApplication.instance.m_audioManager.Play(m_placableUnitData.sfxOnClick, forSession: FVApplication.eSessionTypes.Main);
		}
	}

	/// <summary>
	/// Plays the same click animation as selection, without the click sound.
	/// </summary>
	public virtual void OnBuildingUpdated() {
		PlaySelectedAnimation();
	}

	public virtual void OnUnSelected() {
	}

	protected void OnProductFeedbackUIDestroyed() {
		m_feedbackUI = null;
	}

	// -------------- Public methods for derived classes, defined to give high level API  ----------------
	// ---------- setters, getters -----------
	public void SetGridPosition(IntVector2 gridPos) {
		if (m_placedUnitPlayerData != null) {
			m_placedUnitPlayerData.gridPosition = gridPos;
		} else {
			QDebug.Assert(false, string.Empty);
		}
		MarkAsReDraw();
	}

	/// <summary>
	/// The end cell is inclusive: start + size - 1 on each axis. Example: a 3x2 unit at (5,7) spans
	/// (5,7) to (7,8).
	/// </summary>
	public virtual void GetStartingAndEndingGridPositions(out IntVector2 startingGridPos, out IntVector2 endingGridPos) {
		startingGridPos = IntVector2.zero;
		endingGridPos = IntVector2.zero;
		if (m_placedUnitPlayerData != null) {
			startingGridPos = m_placedUnitPlayerData.gridPosition;
			endingGridPos = m_placedUnitPlayerData.gridPosition + new IntVector2(m_placableUnitData.Dimentions.x - 1, m_placableUnitData.Dimentions.y - 1);
		} else {
			QDebug.Assert(false, string.Empty);
		}
	}
	public IntVector2 GetGridPosition() {
		if (m_placedUnitPlayerData != null) {
			return m_placedUnitPlayerData.gridPosition;
		}
		QDebug.Assert(false, string.Empty);
		return IntVector2.zero;
	}

	public virtual IntVector2 GetSecondaryGridPosition() {
		if (m_placedUnitPlayerData != null) {
			return m_placedUnitPlayerData.secondaryGridPosition;
		}
		QDebug.Assert(false, string.Empty);
		return IntVector2.zero;
	}

	public virtual void SetSecondaryGridPosition(IntVector2 secondaryGridPosition) {
		if (m_placedUnitPlayerData != null) {
			m_placedUnitPlayerData.secondaryGridPosition = secondaryGridPosition;
		} else {
			QDebug.Assert(false, string.Empty);
		}
	}

	/// <summary>
	/// Swap-and-record: returns the position stored by the previous call and remembers the current
	/// secondary position for the next one. Requires player data, which is not null-checked here.
	/// </summary>
	public IntVector2 GetPreviousSecondaryPosition() {
		IntVector2 previousSecondary = m_previousSecondaryPosition;
		m_previousSecondaryPosition = m_placedUnitPlayerData.secondaryGridPosition;
		return previousSecondary;
	}

	public void MarkAsUnderValidGrid(bool valid) {
		m_isUnderValidGrid = valid;
	}

	/// <summary>
	/// m_isMoving is true while either moving or planting is flagged; RefreshColors tints the model
	/// only while it is set.
	/// </summary>
	public void MarkAsIsBeingMoved(bool isBeingMoved) {
		m_isBeingMoved = isBeingMoved;
		m_isMoving = (m_isBeingMoved || m_isBeingPlanted);
	}

	public void MarkAsBeingPlanted(bool toBePlanted) {
		m_isBeingPlanted = toBePlanted;
		m_isMoving = (m_isBeingMoved || m_isBeingPlanted);
	}

	public virtual void OnBuildingPlaced() {
		FVApplication.instance.particleManager.PlayParticles(m_placableUnitData.renderSettings.onPlacedOnGroundEffectName, m_GO.transform.position);
	}

	public bool IsMoving {
		get { return m_isMoving; }
	}

	public bool IsUnderValidGrid {
		get { return m_isUnderValidGrid; }
	}

	/// <summary>
	/// Both construction states count, so a unit waiting for its cover to be cleared is still in
	/// construction mode.
	/// </summary>
	public bool IsInConstructionMode() {
		return m_placedUnitPlayerData.state == ePlacableUnitState.CONSTRUCTION_COMPLETE || m_placedUnitPlayerData.state == ePlacableUnitState.CONSTRUCTING;
	}

	public bool IsConstructing() {
		return m_placedUnitPlayerData.state == ePlacableUnitState.CONSTRUCTING;
	}

	public FVUnitOnMap GetParent() {
		return m_parent;
	}

	public bool HasAParent() {
		if (m_parent != null) {
			return true;
		}
		return false;
	}

	public bool CanHaveChildren() {
		return m_placableUnitData.CanHaveChildren();
	}

	public bool HasChildren() {
		return m_children.Count > 0;
	}

	/// <summary>
	/// The assert allows only two transitions: setting a parent when none is set, or clearing an
	/// existing one with null.
	/// </summary>
	public void SetThisAsParent(FVUnitOnMap parent) {
		QDebug.Assert((parent != null && m_parent == null) || (parent == null && m_parent != null), string.Empty);
		m_parent = parent;
	}

	public bool CanChildBeAddedToThisPosition(IntVector2 gridPos) {
		for (int i = 0; i < m_children.Count; i++) {
			if (m_children[i].GetGridPosition() == gridPos) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Children with the same grid position only trigger an assert and are still added. The child
	/// is added only while below MaxChildrenCount; at capacity it is dropped and an assert fires.
	/// </summary>
	public void AddThisAsChild(FVUnitOnMap child) {
		for (int i = 0; i < m_children.Count; i++) {
			if (m_children[i].GetGridPosition() == child.GetGridPosition()) {
				QDebug.Assert(false, "Some issue with animal saving");
			}
		}
		QDebug.Assert(m_placableUnitData.MaxChildrenCount() >= m_children.Count, string.Empty);
		QDebug.Assert(!m_children.Contains(child), string.Empty);
		if (m_placableUnitData.MaxChildrenCount() > m_children.Count) {
			m_children.Add(child);
		} else {
			QDebug.Assert(false, string.Empty);
		}
	}
	
	/// <summary>
	/// List.Remove does nothing if the child is absent, so after the assert the call has no effect.
	/// </summary>
	public void RemoveThisAsChild(FVUnitOnMap child) {
		QDebug.Assert(m_children.Contains(child), string.Empty);
		m_children.Remove(child);
	}

	/// <summary>
	/// Only the type rule is checked here; capacity is checked on the parent by
	/// CanThisBeAddedAsChild.
	/// </summary>
	public bool CanThisBeAddedAsParent(FVUnitOnMap parent) {
		if (!m_placableUnitData.CanBePlacedInsideThisType(parent.m_placableUnitData.type)) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// An existing child is accepted before the capacity check, so a full parent still returns true
	/// for its own child. Others need the parent to allow children of that type and to have a free
	/// slot.
	/// </summary>
	public bool CanThisBeAddedAsChild(FVUnitOnMap child) {
		if (m_children.Contains(child)) {
			return true;
		}

		if (!m_placableUnitData.CanHaveChildren()) {
			return false;
		}

		if (!m_placableUnitData.CanAcceptChildrenType(child.m_placableUnitData.type)) {
			return false;
		}
		QDebug.Assert(m_placableUnitData.MaxChildrenCount() >= m_children.Count, string.Empty);
		if (m_placableUnitData.MaxChildrenCount() <= m_children.Count) {
			return false;
		}
		return true;
	}

	public IntVector2[] GetAllChildPositionsAccessable() {
		return m_placableUnitData.accessibleAreaForChildren;
	}

	/// <summary>
	/// Returns the live list, so changes by callers affect this unit's children directly.
	/// </summary>
	public List<FVUnitOnMap> GetChildren() {
		return m_children;
	}

	// ------------- Refresh our game object -------------------
	public virtual bool Refresh(bool force = false) {
		if (!IsRefreshRequired() && !force) {
			return false;
		}

		ePlacableUnitState state = GetAppropriateState();
		// refresh childs
		RefreshModelsChildren();
		PlayParticlesForUpdateState(state);
		PlayAnimation(state);

		// refresh color
		RefreshColors();

		// refresh any graphics
		MarkAsReDraw();
		OnRefreshed();
		m_stateWhenPreviouslyRendered = state;
		return true;
	}

	/// <summary>
	/// No clone allowed. This we are then using to access the original one all over the place
	/// </summary>
	protected virtual void InitializeModel() {
		if (m_GO != null) {
			return;
		}
		UnityEngine.Object obj = null;
		obj = m_placableUnitData.renderSettings.Object;

		m_GO = obj.Instantiate(obj.name, m_root, true);

		if (m_collectedItemRoot == null) {
			m_collectedItemRoot = m_GO.transform.Find("CollectedItemsMarker");
			m_collectedItemRoot = m_collectedItemRoot != null ? m_collectedItemRoot : m_root.transform;
		}
	}

	protected virtual void InitializeChildren() { }

	/// <summary>
	/// Builds two lists: renderers of the spawned instance and those of the source prefab, both
	/// including inactive ones. Objects on the particle layer are removed from each so indices line
	/// up, and the assert checks the counts match.
	/// </summary>
	protected virtual void InitializeRenderList() {
		if (m_renderers.Count == 0 || m_originalRenderers.Count == 0) {
			UnityEngine.Object obj = null;
			obj = m_placableUnitData.renderSettings.Object;
			
			m_renderers = new List<Renderer>(m_root.GetComponentsInChildren<Renderer>(true));
			m_originalRenderers = new List<Renderer>((obj as GameObject).GetComponentsInChildren<Renderer>(true));
			// remove particles
			for (int i = 0; i < m_renderers.Count; ++i) {
				if (m_renderers[i].gameObject.layer == FVConstants.PARTICLE_LAYER) {
					// The index is stepped back after RemoveAt so the element shifted into slot i
					// is not skipped.
					m_renderers.RemoveAt(i);
					--i;
				}
			}
			// remove particles
			for (int i = 0; i < m_originalRenderers.Count; ++i) {
				if (m_originalRenderers[i].gameObject.layer == FVConstants.PARTICLE_LAYER) {
					m_originalRenderers.RemoveAt(i);
					--i;
				}
			}
			QDebug.Assert(m_originalRenderers.Count == m_renderers.Count, string.Empty);
		}
	}

	protected virtual void RefreshModelsChildren() { }

	/// <summary>
	/// While moving, the instance's material is tinted red for an invalid spot and green for a
	/// valid one. Otherwise the per-instance material is destroyed and replaced with the prefab's
	/// shared material at the same index, undoing the tint.
	/// </summary>
	protected void RefreshColors() {
		Color color = Color.white;
		if (m_isMoving) {
			if (!m_isUnderValidGrid) {
				color = Color.red;
			} else {
				color = Color.green;
			}
		}
		for (int i = 0; i < m_renderers.Count; ++i) {
			if (m_renderers[i] != null) {// HACK. cow ui prefab destruction caused this null reference error
				if (m_isMoving) {
					m_renderers[i].material.SetColor("_Color", color);
				} else {
					Material orgMaterial = null;
					// list rendererers need not be ordered in the same way, the count should be same all the way
					if (m_originalRenderers.Count > i && m_originalRenderers[i].sharedMaterial != null) {
						orgMaterial = m_originalRenderers[i].sharedMaterial;
					}

					if (orgMaterial != null) {
						// Reading .material creates a per-renderer material copy; destroying it
						// before assigning the shared one avoids leaving that copy behind.
						UnityEngine.Object.Destroy(m_renderers[i].material);
						m_renderers[i].material = orgMaterial;
					}
				}
			}
		}
	}

	protected virtual bool IsRefreshRequired() {
		// Queue length counts as a change only when player data exists; without it only the state
		// comparison applies.
		return m_stateWhenPreviouslyRendered != GetAppropriateState() || (m_placedUnitPlayerData != null ? m_previousQueueCount != m_placedUnitPlayerData.queueItems.Count : false);
	}

	public virtual void OnRefreshed() {
		if (m_placedUnitPlayerData != null) {
			m_previousQueueCount = m_placedUnitPlayerData.queueItems.Count;
		}
	}

	public virtual bool ShouldReDraw {
		get { return m_reDraw; }
	}

	public void MarkAsReDraw(bool redraw = true) {
		m_reDraw = redraw;
	}

	public virtual bool ShouldRefresh {
		get { return m_refreshNeeded; }
	}

	public void MarkAsRefresh(bool refresh = true) {
		m_refreshNeeded = refresh;
	}

	/// <summary>
	/// Only sets the flag; unlike MarkAsRefresh it never clears it.
	/// </summary>
	public void MarkAsRefreshIfRequired() {
		if (IsRefreshRequired()) {
			m_refreshNeeded = true;
		}
	}
	
	public void SetZPriority(int zPriority) {
		m_zPriority = zPriority;
	}

	// --------------- Rendering ----------------
	// -------- particles --------
	protected void InitializeParticles() {
		QDebug.Assert(m_placableUnitData != null, string.Empty);
		if (!m_placableUnitData.renderSettings.particlesEnabled) {
			return;
		}
		if (m_particles != null) {
			return;
		}
		m_particles = new Dictionary<ePlacableUnitState, Particles>();
		string[] names;
		int statesCnt = 8;
		List<ParticleSystem> particelSystems = new List<ParticleSystem>();
		Transform tr;
		ParticleSystem system = null;
		for (int stateIndex = 0; stateIndex < statesCnt; ++stateIndex) {
			if (m_placableUnitData.DoesStatePropertyExist((ePlacableUnitState)stateIndex)) {
				names = m_placableUnitData.GetStateProperty((ePlacableUnitState)stateIndex).OnEnterParticleEffectNames;
				m_particles[(ePlacableUnitState)stateIndex] = new Particles();
				if (names != null && names.Length > 0) {
					// The temporary list is reused between states; ToArray copies it, so clearing
					// it does not affect arrays already stored.
					particelSystems.Clear();
					for (int i = 0; i < names.Length; ++i) {
						tr = m_GO.transform.Find(names[i]);
						if (tr != null) {
							system = tr.gameObject.GetComponent<ParticleSystem>();
							if (system != null) {
								particelSystems.Add(system);
							}
						}
					}
					m_particles[(ePlacableUnitState)stateIndex].m_onEnterParticles = particelSystems.ToArray();
				}
				names = m_placableUnitData.GetStateProperty((ePlacableUnitState)stateIndex).OnUpdateParticleEffectNames;
				if (names != null && names.Length > 0) {
					particelSystems.Clear();
					for (int i = 0; i < names.Length; ++i) {
						tr = m_GO.transform.Find(names[i]);
						if (tr != null) {
							system = tr.gameObject.GetComponent<ParticleSystem>();
							if (system != null) {
								particelSystems.Add(system);
							}
						}
					}
					m_particles[(ePlacableUnitState)stateIndex].m_onUpdateParticles = particelSystems.ToArray();
				}
			}
		}
	}

	protected void PlayParticlesForEnterState(ePlacableUnitState newState) {
		if (m_placableUnitData == null || !m_placableUnitData.renderSettings.particlesEnabled || m_particles == null) {
			return;
		}
		// Entering the same state as the last particle state does not restart its enter effects.
		if (newState == m_prevStateForParticles) {
			return;
		}
		if (!m_particles.ContainsKey(newState)) {
			return;
		}
		Particles particles = m_particles[newState];

		if (particles != null && particles.m_onEnterParticles != null) {
			for (int i = 0; i < particles.m_onEnterParticles.Length; ++i) {
				if (particles.m_onEnterParticles[i] != null) {
					particles.m_onEnterParticles[i].gameObject.SetActive(true);
					particles.m_onEnterParticles[i].Play();
				}
			}
		}
		m_prevStateForParticles = newState;
	}

	/// <summary>
	/// Starts only systems whose GameObject is inactive, so repeated refreshes in one state do not
	/// restart looping effects.
	/// </summary>
	protected void PlayParticlesForUpdateState(ePlacableUnitState newState) {
		if (m_placableUnitData == null || !m_placableUnitData.renderSettings.particlesEnabled || m_particles == null) {
			return;
		}
		if (!m_particles.ContainsKey(newState)) {
			return;
		}
		Particles particles = m_particles[newState];

		if (particles != null && particles.m_onUpdateParticles != null) {
			for (int i = 0; i < particles.m_onUpdateParticles.Length; ++i) {
				if (particles.m_onUpdateParticles[i] != null && !particles.m_onUpdateParticles[i].gameObject.activeSelf) {
					particles.m_onUpdateParticles[i].gameObject.SetActive(true);
					particles.m_onUpdateParticles[i].Play();
				}
			}
		}
		m_prevStateForParticles = newState;
	}

	/// <summary>
	/// Stops and deactivates both the enter and update systems of m_prevStateForParticles, which
	/// lets the update-state handler start them again later.
	/// </summary>
	protected void PlayParticlesForExitState(ePlacableUnitState exitState) {
		if (m_placableUnitData == null || !m_placableUnitData.renderSettings.particlesEnabled || m_particles == null) {
			return;
		}
		if (!m_particles.ContainsKey(m_prevStateForParticles)) {
			return;
		}
		Particles particles = m_particles[m_prevStateForParticles];
		if (particles != null) {
			if (particles.m_onEnterParticles != null) {
				for (int i = 0; i < particles.m_onEnterParticles.Length; ++i) {
					if (particles.m_onEnterParticles[i] != null) {
						particles.m_onEnterParticles[i].Stop();
						particles.m_onEnterParticles[i].gameObject.SetActive(false);
					}
				}
			}
			if (particles.m_onUpdateParticles != null) {
				for (int i = 0; i < particles.m_onUpdateParticles.Length; ++i) {
					if (particles.m_onUpdateParticles[i] != null) {
						particles.m_onUpdateParticles[i].Stop();
						particles.m_onUpdateParticles[i].gameObject.SetActive(false);
					}
				}
			}
		}
	}

	// --------------- audio -----------------
	protected virtual void InitializeAudio()
    {
        m_3dAudioSource = m_root.GetComponentInChildren<AudioSource>();
    }
    /// <summary>
    /// Stops anything the unit's source is already playing, so a new state sound replaces the old
    /// one instead of overlapping.
    /// </summary>
    protected void Play3DAudio(AudioConstants.SoundName name)
    {
        QDebug.Assert(m_3dAudioSource != null, "Audio source not found in :" + m_placableUnitData.type.ToString());
        if(m_3dAudioSource != null && m_3dAudioSource.isPlaying)
        {
            m_3dAudioSource.Stop();
        }
        FVApplication.instance.m_audioManager.Play3DAudio(name, m_3dAudioSource, forSession: FVApplication.eSessionTypes.Main);
    }

    protected void Stop3DAudio()
    {
        QDebug.Assert(m_3dAudioSource != null, "Audio source not found in :" + m_placableUnitData.type.ToString());
        if(m_3dAudioSource != null && m_3dAudioSource.isPlaying)
        {
            m_3dAudioSource.Stop();
        }
    }

    /// <summary>
    /// Called from EnterState; states without properties, or whose sound is NONE, stay silent.
    /// </summary>
    protected void PlayAudioForEnterState(ePlacableUnitState newState)
    {
        FVPlacableUnitData.StateProperties stateProperties = m_placableUnitData.GetStateProperty(newState);
        if (stateProperties != null && stateProperties.stateSfx != AudioConstants.SoundName.NONE) {
            Play3DAudio(stateProperties.stateSfx);
        }
    }

    		// ------------- animations -----------
		protected virtual void InitAnimations() {
			if (m_placableUnitData.renderSettings.animationEnabled) {
					Transform anim = m_GO.transform.Find(m_placableUnitData.renderSettings.pathToAnimation);
					if (anim == null) {
						QDebug.LogError("Animation transform not found for " + m_placableUnitData.type);
						return;
					}
					QDebug.Assert(anim != null, string.Empty);
					m_animation = anim.GetComponent<Animation>();
			}
		}

		/// <summary>
		/// The click clip is cross-faded in as a one-shot and is not restarted while already
		/// playing; UpdateAnimation notices when it ends.
		/// </summary>
		protected void PlaySelectedAnimation() {
			if (m_animation != null) {
				if (string.IsNullOrEmpty(m_placableUnitData.renderSettings.onClickAnimationName)) {
					return;// do nothing
				}
				if (m_animation.IsPlaying(m_placableUnitData.renderSettings.onClickAnimationName)) {
					return;
				}
				m_animation.CrossFade(m_placableUnitData.renderSettings.onClickAnimationName);
				m_animation.wrapMode = WrapMode.Once;
				m_onClickAnimationPlaying = true;
			}
		}

		protected void UpdateAnimation() {
			if (m_animation == null) {
				return;
			}
			// Once the click clip stops, the animation for the saved state resumes.
			if (m_onClickAnimationPlaying && !m_animation.IsPlaying(m_placableUnitData.renderSettings.onClickAnimationName)) {
				m_onClickAnimationPlaying = false;
				PlayAnimation(m_placedUnitPlayerData.state);
			}
		}

		/// <summary>
		/// With no clip named for the state, wrapMode is only set to Once, so the clip currently
		/// playing runs out instead of looping.
		/// </summary>
		protected virtual void PlayAnimation(ePlacableUnitState state, bool queue = false) {
			QDebug.Assert(m_GO != null, string.Empty);
			if (m_animation == null) {
				return;
			}
			if (!m_placableUnitData.DoesStatePropertyExist(state)) {
				return;
			}
			FVPlacableUnitData.StateProperties stateProperties = m_placableUnitData.GetStateProperty(state);
			if (string.IsNullOrEmpty(stateProperties.animationName)) {
				m_animation.wrapMode = WrapMode.Once;
				return;
			}
			PlayAnimation(stateProperties.animationName, stateProperties.AnimationCrossFadeDuration, stateProperties.AnimationWrapMode);
		}
		protected void PlayAnimation(string name, float crossFadeDuration, WrapMode mode) {
			m_animation.CrossFade(name, crossFadeDuration);
			m_animation.wrapMode = mode;

			// Only animal units get a random playback speed between 0.8 and 1.2, so several
			// animals do not move in step.
			if(this is FVAnimalUnitOnMap && m_animation[name] != null) {
				m_animation[name].speed = UnityEngine.Random.Range(0.8f, 1.2f); // some random speed variance.
			}
		}

		public void PlayExternalAnimation(string name, float crossFadeDuration, WrapMode mode) {
			PlayAnimation(name, crossFadeDuration, mode);
		}
		// ------------ Read-Only methods ( mostly commonly required ) ----------------
		public virtual bool CanCollectProductOnTap() {
			return false;
		}
		public bool IsReadyToCollect() {
			return m_placedUnitPlayerData.state == ePlacableUnitState.READY_TO_COLLECT;
		}

		/// <summary>
		/// Hides object.GetType with a non-virtual method of the same name; calls through an object
		/// reference still return the runtime System.Type.
		/// </summary>
		public ePlacableUnitType GetType() { // use instead of placableUnitData.type
			return m_placableUnitData.type;
		}
		/// <summary>
		/// MB. is my current state BUSY.
		/// </summary>
		public eProductType GetCurrentProcessingProductType() {
			if (MyCurrentState == ePlacableUnitState.BUSY && m_placedUnitPlayerData.queueItems.Count > 0) {
				return m_placedUnitPlayerData.queueItems[0];
			}
			return eProductType.NONE;
		}

		public FVProductData GetCurrentProcessingProduct() {
			if (MyCurrentState == ePlacableUnitState.BUSY && m_placedUnitPlayerData.queueItems.Count > 0) {
				return m_getProductDataDelegate(m_placedUnitPlayerData.queueItems[0]);
			}
			return null;
		}

		public FVProductData GetFirstFinishedProduct() {
			if (m_placedUnitPlayerData.completedItems.Count > 0) {
				return m_getProductDataDelegate(m_placedUnitPlayerData.completedItems[0]);
			}
			return null;
		}

		public eProductType GetFirstFinishedProductType() {
			if (m_placedUnitPlayerData.completedItems.Count > 0) {
				return m_placedUnitPlayerData.completedItems[0];
			}
			return eProductType.NONE;
		}

		public FVProductData GetProduct(int queueIndex) {
			if (MyCurrentState == ePlacableUnitState.BUSY && m_placedUnitPlayerData.queueItems.Count > queueIndex) {
				return m_getProductDataDelegate(m_placedUnitPlayerData.queueItems[queueIndex]);
			}
			return null;
		}

		public FVProductData GetProductDataFor(eProductType type) {
			return m_getProductDataDelegate(type);
		}

		/// <summary>
		/// Reads and writes go straight to the saved player data, so a state change here persists.
		/// With null player data it throws NullReferenceException, which is why Update returns
		/// early in that case.
		/// </summary>
		public ePlacableUnitState MyCurrentState {
			get { return m_placedUnitPlayerData.state; }
			set { m_placedUnitPlayerData.state = value; }
		}

		public bool CanIProduceThisProduct(eProductType type) {
			for (int i = 0; i < m_placableUnitData.ProductionList.Count; ++i) {
				if (m_placableUnitData.ProductionList[i].productType == type) {
					return true;
				}
			}
			return false;
		}

		public bool AmIProcessingAProduct() {
			return MyCurrentState == ePlacableUnitState.BUSY && m_placedUnitPlayerData.queueItems.Count > 0;
		}

		/// <summary>
		/// only when in construction mode
		/// </summary>
		public int GetTimeToCompleteConstruction() {
			if (m_placedUnitPlayerData == null) {
				return -1;
			}
			if (m_placedUnitPlayerData.state == ePlacableUnitState.CONSTRUCTING) {
				return (int)(m_placableUnitData.constructionSettings.constructionTimeInSeconds - (QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds);
			}
			return 0;
		}
		/// <summary>
		/// only when in construction mode
		/// </summary>
		public int GetTotalTimeForConstruction() {
			if (m_placedUnitPlayerData == null) {
				return -1;
			}
			if (m_placedUnitPlayerData.state == ePlacableUnitState.CONSTRUCTING) {
				return m_placableUnitData.constructionSettings.constructionTimeInSeconds;
			}
			return 0;
		}

		/// <summary>
		/// If busy
		/// </summary>
		public int GetTimeLeftToCompleteCurrentProduct() {
			if (GetCurrentProcessingProduct() == null) {
				return 0;
			}
			return (int)(GetCurrentProcessingProduct().GetTotalTimeInSeconds() - (QServerTime.GetUTC - m_placedUnitPlayerData.timeOfQueueStart).TotalSeconds);
		}
        // for palcement purpose.
        public Vector3 GetGlobalPosition()
        {
            return m_root.transform.position;
        }

        public GameObject GetGameObject() {
            return m_root;
        }
		//  ------------------- animal feedback UI ------------
		public bool IsThereAnyFeedbackUIToProcess() {
			if(m_feedbackUI != null && m_feedbackUI.script is UiProductCompletedHoverFeedback) {
				return (m_feedbackUI.script as UiProductCompletedHoverFeedback).CanIProcessThis();
			}
			return false;
		}

		/// <summary>
		/// Simulates a tap on the hover feedback, so its own registered callbacks run as if the
		/// player had clicked it.
		/// </summary>
		public void ProcessAnyFeedbackUI() {
			if(m_feedbackUI != null) {
				if (m_feedbackUI.script is UiProductCompletedHoverFeedback) {
					(m_feedbackUI.script as UiProductCompletedHoverFeedback).ForceClicked();
				}
				else {
					QDebug.Assert(false, string.Empty);
				}
			} else {
				QDebug.Assert(false, string.Empty);
			}
		}

		// -------------- Effects ---------------
		protected void PlayEffectOnCollection(eProductType type, int count, Transform target)
		{
			// An alias product is resolved to its nonAliasType before the XP lookup; a NONE alias
			// keeps the original type.
			eProductType realType = FVApplication.instance.m_session.GetProduct(type).nonAliasType != eProductType.NONE ? FVApplication.instance.m_session.GetProduct(type).nonAliasType : type;
			FVProductPropertyData data = FVApplication.instance.m_references.m_serverData.GetProductPropertyData(realType);
			FVParticle xpParticle = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.COLLECT_COIN_XP);
            (xpParticle.script as UiVisualFeedback).Init(target, UiVisualFeedback.FxType.Xp, data.XPReward * count, null);
            xpParticle.Spawn();
        }

        protected void PlayProductCollectEffect(eProductType type, int count, Transform target) {
			FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_PRODUCT_COLLECTION, forSession: FVApplication.eSessionTypes.Main);
			FVParticle p = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.COLLECT_ITEM);
			(p.script as UiProductVFX).Init(target, type, count, () => {
				FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.LEVEL_XP_HC_SC_READY_TO_UPDATE, (int)FVMeta.InventoryItems.WHEAT));
			});
			p.Spawn();
		}
	}
