/*
 * Drives an options menu for one or more selected map units, with product, queue and ingredient
 * panels and a progress bar. Init stores the UiOptionMenuController and close callback, resolves
 * the panel parents, sizes per-unit snapshot arrays and runs a first Refresh. Refresh clears the
 * panels, lets a subclass fill them in PopulateOptions, then records each unit's state and queue
 * length. Every Update compares the live units with those snapshots, or sees a pending request,
 * and rebuilds if the subclass's CanIRefresh agrees; otherwise it only redraws the progress bar.
 * Queue, upgrade and instant-completion actions go through the session and player data adapter,
 * and their asynchronous results come back through callbacks.
 */
using UnityEngine;
using System;
using Model;
using System.Linq;
using Q.Game;
using System.Collections.Generic;

using Delegates;
namespace Options
{
	public class UiOptionsMenuBase : MonoBehaviour, ITouchReciever
	{
		public GameObject soilItem; 
		public GameObject collectBtnReference;

		protected int selectedProductIndex;
		protected UiOptionMenuController m_controller;
		protected List<GameObject> dragItemList;
		protected Action m_onCloseCallback;
		protected List<UiIngredientItem> m_ingredientList = new List<UiIngredientItem>();
		protected FVPlayerDataAdapter m_playerDataAdapter;
		
		protected FVUiManager UiManager;
		/// <summary>
		/// Snapshots indexed like m_controller.selectedUnitOnMap, one entry per selected unit,
		/// compared each frame to detect changes since the last Refresh.
		/// </summary>
		ePlacableUnitState[] m_prevState;
		int [] m_prevQueueCount;
		/// <summary>
		/// Set together with selectedProductIndex by ShowIngredients; -1 means the unit has no
		/// products to choose from.
		/// </summary>
		protected int m_selectedProductIndex = -1;
		/// <summary>
		/// Cached by RefreshProgressBar so the longest-running child is not searched for every
		/// frame.
		/// </summary>
		FVUnitOnMap m_unitWithMaxProductionTime;
		/// <summary>
		/// Holds the unit that was clicked when instant completion began, so the asynchronous
		/// callback completes that unit.
		/// </summary>
		FVUnitOnMap m_instantCompletionIAPOnUnitOnMap;
		/// <summary>
		/// Set by DoRequestForRefresh and cleared by Clear; it forces ShouldIRefresh to return
		/// true.
		/// </summary>
		bool m_requestForRefresh;

		#region ProductList
		protected Transform productsParent;
		protected Transform productsQueueParent;
		protected Transform IngredientsParent;
		public GameObject productView;
		public GameObject queuedView;
		public GameObject ingredientView;
		public GameObject productItem;
		public GameObject queuedItem;
		public GameObject ingredientItem;
		/// <summary>
		/// Holds the caller's callback for the single pending AddToQueueAndConfirm; null when none
		/// is pending.
		/// </summary>
		Action<bool> m_AddToQueueAndConfirmCallback;



		#endregion



		/// <summary>
		/// InitVariables must run before Refresh, because Clear empties the panel parents and
		/// dragItemList and the snapshot arrays are filled during Refresh. The collect button
		/// starts hidden here, and a subclass's Clear can show it again during the first Refresh.
		/// </summary>
		internal void Init(UiOptionMenuController _UiOptionMenuController, Action OnClose)
		{
			m_controller = _UiOptionMenuController;
			InitVariables();
			if(collectBtnReference != null)
			{
				collectBtnReference.SetActive(false);
			}
			m_onCloseCallback = OnClose;
			m_playerDataAdapter = FVApplication.instance.m_session.m_myPlayerDataAdapter;
			UiManager = FVApplication.instance.m_references.m_uiCanvas.GetComponent<FVUiManager>();
			Refresh();
		}


		/// <summary>
		/// Runs at the start of every Refresh: it drops the pending request and the cached
		/// longest-running unit, empties all three panels and hides the progress bar.
		/// </summary>
		protected virtual void Clear()
		{
			m_requestForRefresh = false;
			m_unitWithMaxProductionTime = null;
			ClearMenu(true, true, true);
			m_controller.EnableProgressBar(false, false);
		}

		protected eProductType m_selectedProductType;
		
		/// <summary>
		/// The panel parents are found once, by fixed child paths in the view prefabs (child 1 then
		/// 0 for products, child 0 then 0 for queue and ingredients), so changing those hierarchies
		/// changes what gets cleared and filled.
		/// </summary>
		protected virtual void InitVariables()
		{
			if(productsParent == null)
			{
				productsParent = productView.transform.GetChild(1).GetChild(0);
			}

			if(productsQueueParent == null)
			{
				productsQueueParent = queuedView.transform.GetChild(0).GetChild(0);
			}
			
			if(IngredientsParent == null)
			{
				IngredientsParent = ingredientView.transform.GetChild(0).GetChild(0);
			}
			
			// States start as DIRTY and counts as 0 until the first Refresh records real values.
			m_prevState = new ePlacableUnitState[m_controller.selectedUnitCount];
			m_prevQueueCount = new int[m_controller.selectedUnitCount];
			for(int i = 0; i < m_controller.selectedUnitCount; ++i)
			{
				m_prevState[i] = ePlacableUnitState.DIRTY;
				m_prevQueueCount[i] = 0;
			}
			dragItemList = new List<GameObject>();
		}
		
		/// <summary>
		/// The order matters: the panels are emptied, then rebuilt, and OnRefreshed records queue
		/// counts last, so the next Update compares against what was just drawn.
		/// </summary>
		protected virtual void Refresh()
		{
			Clear();
			PopulateOptions();
			OnRefreshed();
		}

		/// <summary>
		/// The base never lets Update rebuild; subclasses opt in. Init's first Refresh does not
		/// depend on this.
		/// </summary>
		protected virtual bool CanIRefresh()
		{
			return false;
		}

		protected void DoRequestForRefresh()
		{
			m_requestForRefresh = true;
		}
		
		/// <summary>
		/// Example: a unit whose queue went from 2 items to 1 since the snapshot makes this true
		/// even if its state did not change.
		/// </summary>
		protected bool ShouldIRefresh()
		{	
			if(!IsCurrentStateSameAsPreviousState() || m_requestForRefresh || !IsCurrentQueueSameAsPreviousQueue())
			{
				return true;
			}
			return false;
		}
		
		protected virtual void OnRefreshed()
		{
			MakePreviousQueueCountSameAsCurrent();
		}
		
		/// <summary>
		/// Returns false when the selection is missing or the menu was rebuilt this frame, and true
		/// when only the progress bar was redrawn; subclasses use this to skip their own per-frame
		/// work. CanIRefresh is only consulted once a change has been detected.
		/// </summary>
		protected virtual bool Update()
		{
			if(m_controller.selectedUnitOnMap == null)
			{
				QDebug.Assert(false, string.Empty);
				return false;
			}
			if(ShouldIRefresh() && CanIRefresh())
			{
				Refresh();
				return false;
			}
			RefreshProgressBar();
			return true;
		}

		/// <summary>
		/// Picks one of four displays: the busiest child when the parent is clicked, the clicked
		/// unit's running product, ready to collect, or idle.
		/// </summary>
		protected void RefreshProgressBar()
		{
			if(m_controller.parentIfNotClickedUnitOnMap.IsInConstructionMode())
			{
				QDebug.Assert(false, string.Empty);
				return;
			}
			int time = 0;
			int totalTime = 0;
			// When the clicked unit is the parent of the selection, the bar follows the child with
			// the most time left. That child is cached until Clear resets it or its product ends.
			if(m_controller.parentOfSelectedUnitOnMap != null && m_controller.clickedUnitOnMap == m_controller.parentOfSelectedUnitOnMap)
			{
				if(m_unitWithMaxProductionTime == null || m_unitWithMaxProductionTime.GetCurrentProcessingProduct() == null)
				{
					m_unitWithMaxProductionTime = GetUnitWithMaxProductionTime ();
				}
				// No selected child is producing, so the bar shows "Hungry" with no cost.
				if(m_unitWithMaxProductionTime == null)
				{
					time = 0;
					totalTime = 0;
					m_controller.UpdateProgress(ShouldProgressBeShownWhenChildrenAreOnBusy(), ShouldProgressBarInstantCompletionBeShownWhenIHaveChildren() , ((float)totalTime - time)/totalTime, time, 0,"Hungry");
				}
				else
				{
					time = m_unitWithMaxProductionTime.GetTimeLeftToCompleteCurrentProduct();
					totalTime = m_unitWithMaxProductionTime.GetCurrentProcessingProduct().GetTotalTimeInSeconds();
					// The fill is the elapsed fraction: with totalTime 60 and 15 seconds left, (60
					// - 15) / 60 = 0.75. Instant completion is not offered in this branch.
					m_controller.UpdateProgress(ShouldProgressBeShownWhenChildrenAreOnBusy(), false , ((float)totalTime - time)/totalTime, time, m_unitWithMaxProductionTime.GetInstantProductCompletionCost());
				}
			}
			else if (m_controller.clickedUnitOnMap.GetCurrentProcessingProduct() != null)
			{
				time = m_controller.clickedUnitOnMap.GetTimeLeftToCompleteCurrentProduct();
				totalTime = m_controller.clickedUnitOnMap.GetCurrentProcessingProduct().GetTotalTimeInSeconds();
				// Instant completion is offered only while time is left.
				m_controller.UpdateProgress(EnableProgressBarForProgress(), (time > 0) ? true :false,((float)totalTime - time)/totalTime, time, m_controller.clickedUnitOnMap.GetInstantProductCompletionCost());

			}
			else if (m_controller.clickedUnitOnMap.IsReadyToCollect())
			{
				m_controller.UpdateProgress(EnableProgressBarForReadyToCollect(), false, "Ready To Collect", true);
			}
			else
			{
				m_controller.UpdateProgress(EnableProgressBarForIdle(), false, "Idle", false);
			}
		}

		/// <summary>
		/// These three hooks default to true; a subclass overrides one to hide the bar in that
		/// case.
		/// </summary>
		protected virtual bool EnableProgressBarForReadyToCollect()
		{
			return true;
		}

		protected virtual bool EnableProgressBarForIdle()
		{
			return true;
		}

		protected virtual bool EnableProgressBarForProgress()
		{
			return true;
		}


		/// <summary>
		/// The ingredients panel is hidden unless asked for.
		/// </summary>
		protected void EnableUI(bool enableProductView, bool enableQueueView, bool enableIngredientsView = false)
		{
			productView.SetActive(enableProductView);
			queuedView.SetActive(enableQueueView);
			ingredientView.SetActive(enableIngredientsView);
		}

		
		/// <summary>
		/// dragItemList is emptied whichever panels are cleared.
		/// </summary>
		void ClearMenu(bool clearProductView, bool clearQueueView, bool clearIngredientsView)
		{
			if(clearProductView)
			{
				FVUtilities.DeleteAllChildren(productsParent);
			}
			if(clearQueueView)
			{
				FVUtilities.DeleteAllChildren(productsQueueParent);
			}
			if(clearIngredientsView)
			{
				FVUtilities.DeleteAllChildren(IngredientsParent);
			}
			
			dragItemList.Clear();
		}
		

		/// <summary>
		/// Subclasses build their panels here; the base part stores the units' current states as
		/// the new snapshot.
		/// </summary>
		protected virtual void PopulateOptions()
		{
			MakePreviousStateSameAsCurrentState();
		}
		
		/// <summary>
		/// The product type comes from firstSelectedUnitOnMap's ProductionList, so the index must
		/// be in range whenever that list is not empty. When the list is empty, the type becomes
		/// NONE and the ingredients panel is left untouched.
		/// </summary>
		protected void ShowIngredients(int selectedProductIndex, bool enable = true)
		{
			if(m_controller.firstSelectedUnitOnMap.m_placableUnitData.ProductionList.Count > 0)
			{
				m_selectedProductType = m_controller.firstSelectedUnitOnMap.m_placableUnitData.ProductionList[selectedProductIndex].productType;
				this.selectedProductIndex= selectedProductIndex;
				m_selectedProductIndex = selectedProductIndex;
			}
			else
			{
				m_selectedProductIndex = -1;
				m_selectedProductType = eProductType.NONE;
				this.selectedProductIndex = -1;
			}

			if(m_selectedProductType != eProductType.NONE)
			{
				FVProductData data = m_controller.GetProductDataDelegate(m_selectedProductType);
				List<ProductAndCount> ingredients = data.Ingredients;

				FVUtilities.DeleteAllChildren(IngredientsParent);
				m_ingredientList.Clear();
				// Each row shows the ingredient, how many the player holds and how many the
				// product needs; m_ingredientList is rebuilt to match these rows.
				foreach (ProductAndCount ingredient in ingredients) 
				{
					GameObject productObj = Instantiate(ingredientItem);
					productObj.transform.SetParent (IngredientsParent, false);
					UiIngredientItem item = productObj.GetComponent<UiIngredientItem> ();
					FVProductData ingredientData = m_controller.GetProductDataDelegate(ingredient.productType);
					int inventoryCount = m_playerDataAdapter.GetProductCountInInventory(ingredient.productType);
					item.Init (ingredientData, inventoryCount, ingredient.quantity, null);
					item.SetEnable(enable);
					m_ingredientList.Add(item);
				}
				
			}
		}

		/// <summary>
		/// Draws one slot per level up to GetMaxLevelCount. The first maxQueueCount slots are
		/// product slots, the next one offers a purchase, and the rest are locked. Example: 2
		/// unlocked and 5 levels give product, product, purchase, locked, locked. Nothing is drawn
		/// while no queue slot is unlocked.
		/// </summary>
		protected void ShowQueuedItems()
		{
			if(m_controller.clickedUnitOnMap.m_placedUnitPlayerData.GetMaxUnlockedQueueCount() == 0)
			{
				return;
			}
			int currentQueueCount = m_controller.clickedUnitOnMap.m_placedUnitPlayerData.queueItems.Count;

			int maxQueueCount = m_controller.clickedUnitOnMap.m_placedUnitPlayerData.GetMaxUnlockedQueueCount();
			int maxCount = m_controller.clickedUnitOnMap.m_placableUnitData.GetMaxLevelCount();
			for(int i = 0; i < maxCount ; ++i)
			{
				UiOptionsMenuQueueItem.eType type = UiOptionsMenuQueueItem.eType.SHOW_PURCHASE;
				if(i < maxQueueCount)
				{
					type = UiOptionsMenuQueueItem.eType.SHOW_PRODUCT;
				}
				else if (i < maxQueueCount + 1)
				{
					type = UiOptionsMenuQueueItem.eType.SHOW_PURCHASE;
				}
				else
				{
					type = UiOptionsMenuQueueItem.eType.SHOW_LOCKED;
				}
				GameObject productObj = Instantiate(queuedItem);
				productObj.transform.SetParent (productsQueueParent, false);
				UiOptionsMenuQueueItem item = productObj.GetComponent<UiOptionsMenuQueueItem> ();

				FVProductData productData = null;
				// Only slots below the current queue length carry product data; the rest get null.
				if(i < currentQueueCount)
				{
					productData = m_controller.GetProductDataDelegate(m_controller.clickedUnitOnMap.m_placedUnitPlayerData.queueItems[i]);
				}
				// Each slot gets the sapphire cost of upgrading to level i + 1, a flag for the
				// first slot, and this menu's handlers for purchase and instant completion.
				item.Init(type, i, m_controller.clickedUnitOnMap, productData, m_controller.m_tutorialProperties != null && m_controller.m_tutorialProperties.IsTutorialEnabled(), m_controller.clickedUnitOnMap.m_placableUnitData.GetCostOfUpgrade(i + 1, eCurrency.SAPPHIRES) , i == 0, ShouldLockInstantCompletionButton, OnPurchaseUpgradeClicked, OnInstantCompleteButtonClicked, OnInstantCompleteAfterAd);
			}
		}

		/// <summary>
		/// Called after a product is queued from this menu; it has no body here.
		/// </summary>
		protected void OnNewItemAddedToQueue()
		{
		}

		protected void AddToQueueAndCloseForSelectedUnit(int productIndex)
		{
			AddToQueueAndClose(m_controller.clickedUnitOnMap, productIndex);
		}

		/// <summary>
		/// Only unlocked products are queued, without a completion callback. The menu closes
		/// through the close callback either way.
		/// </summary>
		protected void AddToQueueAndClose(FVUnitOnMap unit, int productIndex)
		{
			if(FVApplication.instance.m_session.m_myPlayerDataAdapter.IsProductUnlocked(unit.m_placableUnitData.ProductionList[productIndex].productType))
			{
				FVApplication.instance.m_session.AddProductToProductionQueue(unit, unit.m_placableUnitData.ProductionList[productIndex].productType, null);
				OnNewItemAddedToQueue();
			}
			OnCloseBtnClick();
		}

		/// <summary>
		/// Only one confirmation can be pending, as the assert checks; the caller's callback is
		/// reached through OnAddToQueueCompleted.
		/// </summary>
		protected void AddToQueueAndConfirm(FVUnitOnMap unitOnMap, eProductType type, Action<bool> oncomplete)
		{
			QDebug.Assert(m_AddToQueueAndConfirmCallback == null, string.Empty);
			m_AddToQueueAndConfirmCallback = oncomplete;
			if(FVApplication.instance.m_session.m_myPlayerDataAdapter.IsProductUnlocked(type))
			{
				FVApplication.instance.m_session.AddProductToProductionQueue(unitOnMap, type, OnAddToQueueCompleted);
			}
		}

		/// <summary>
		/// Requests a rebuild for the next Update, forwards the response, then frees the slot so
		/// another AddToQueueAndConfirm can start.
		/// </summary>
		void OnAddToQueueCompleted(bool response)
		{
			DoRequestForRefresh();
			OnNewItemAddedToQueue();
			if(m_AddToQueueAndConfirmCallback != null)
			{
				m_AddToQueueAndConfirmCallback(response);
			}
			m_AddToQueueAndConfirmCallback = null;
		}

		
		/// <summary>
		/// Passed to every queue slot; it always returns false here.
		/// </summary>
		public bool ShouldLockInstantCompletionButton()
		{
			return false;
		}




		//for selectedUnit
		public void OnInstantCompleteButtonClicked()
		{
			// Does nothing when there is no unit, player data or queued item; otherwise it uses
			// slot id 0 and the unit's current completion cost.
			if(m_controller.clickedUnitOnMap == null || m_controller.clickedUnitOnMap.m_placedUnitPlayerData == null || m_controller.clickedUnitOnMap.m_placedUnitPlayerData.queueItems.Count <= 0)
			{
				return;
			}
			OnInstantCompleteButtonClicked(0, m_controller.clickedUnitOnMap.GetInstantProductCompletionCost());
			
			
		}

		/// <summary>
		/// Outside a free-sapphire tutorial the balance is checked first, and a shortfall shows the
		/// sapphires popup. A tutorial without free sapphires stops with a logged error. A nonzero
		/// cost needs a confirming second tap, checked with this id and 3f; the first tap only
		/// shows the heads-up text.
		/// </summary>
		public void OnInstantCompleteButtonClicked(int id, int gemsCountRequired)
		{
			QDebug.Assert(gemsCountRequired > 0, string.Empty);
			if(m_controller.m_tutorialProperties == null || !m_controller.m_tutorialProperties.IsFreeSapphiresEnabled())
			{
				if(!FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.SAPPHIRES, gemsCountRequired))
				{
					FVApplication.instance.m_session.ShowSapphiresRequriedPopup(gemsCountRequired);
					return;
				}
			}
			if(m_controller.m_tutorialProperties != null && m_controller.m_tutorialProperties.IsTutorialEnabled() && !m_controller.m_tutorialProperties.IsFreeSapphiresEnabled())
			{
				QDebug.LogError("In Tutorial when user is trying to spend more sapphires. what are we supposed to do");
				return;
			}
			

			
			m_instantCompletionIAPOnUnitOnMap = m_controller.clickedUnitOnMap;
			if(gemsCountRequired == 0 || FVUtilities.IsDoubleTapConfirmationed(id, 3f))
			{
				QDebug.Assert(!m_controller.clickedUnitOnMap.IsInConstructionMode(), string.Empty);
				// Inside a tutorial, completion happens for free, and only when free sapphires are
				// enabled; otherwise the sapphires are deducted through a service call behind the
				// mini loading screen.
				if(m_controller.m_tutorialProperties != null && m_controller.m_tutorialProperties.IsTutorialEnabled())
				{
					if(m_controller.m_tutorialProperties.IsFreeSapphiresEnabled())
					{
						OnInstantlyCompleteCallback(true);
					}
				}
				else
				{
					FVApplication.instance.EnableMiniLoadingScreen(true);
					FVApplication.instance.m_session.m_myPlayerDataAdapter.DeductCurrencyUsingServiceCall(gemsCountRequired, 0, OnInstantlyCompleteCallback);
				}
			}
			else
			{
				FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Click once again to confirm !!", 2, false);
			}
		}
		/// <summary>
		/// Always hides the loading screen; production is completed only on success and only if a
		/// unit was captured.
		/// </summary>
		void OnInstantlyCompleteCallback(bool success)
		{
			FVApplication.instance.EnableMiniLoadingScreen(false);
			QDebug.Assert(success, string.Empty);
			if(success && m_instantCompletionIAPOnUnitOnMap != null)
			{
				m_instantCompletionIAPOnUnitOnMap.InstantlyCompleteProduction();
			}
		}
		
		
		/// <summary>
		/// The balance is checked before the upgrade is requested for the clicked unit's objectId,
		/// paid in sapphires.
		/// </summary>
		void OnPurchaseUpgradeClicked(int costInGems)
		{			
			if(!FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.SAPPHIRES, costInGems))
			{
				FVApplication.instance.m_session.ShowSapphiresRequriedPopup(costInGems);
				return;
			}
			FVApplication.instance.EnableMiniLoadingScreen(true);
			FVApplication.instance.m_session.m_myPlayerDataAdapter.UpgradeBuilding(m_controller.clickedUnitOnMap.m_placedUnitPlayerData.objectId, eCurrency.SAPPHIRES, OnPurchaseUpgradeCompletionCallback);
		}

		/// <summary>
		/// The refresh request lets the next Update redraw the queue slots for the new level.
		/// </summary>
		void OnPurchaseUpgradeCompletionCallback()
		{
			FVApplication.instance.EnableMiniLoadingScreen(false);
			DoRequestForRefresh();
		}

		/// <summary>
		/// Passes a cost of 0 to the overload, which skips the confirming second tap.
		/// </summary>
		public void OnInstantCompleteAfterAd(int id)
		{
			OnInstantCompleteButtonClicked(id, 0);
		}

		/// <summary>
		/// These two hooks default to false and only affect the display used when the parent of the
		/// selection is clicked.
		/// </summary>
		protected virtual bool ShouldProgressBeShownWhenChildrenAreOnBusy()
		{
			return false;
		}
		protected virtual bool ShouldProgressBarInstantCompletionBeShownWhenIHaveChildren()
		{
			return false;
		}


		protected void PlayEffectOnCollection(eProductType type, int count, Transform target)
		{
			//play particles to come out.
			FVProductPropertyData productProperty = FVApplication.instance.m_references.m_serverData.GetProductPropertyData(type);
			FVParticle productXPParticle = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.COLLECT_COIN_XP, true);
			(productXPParticle.script as UiVisualFeedback).Init(target, UiVisualFeedback.FxType.Xp , (productProperty.XPReward*count), null);
			productXPParticle.Spawn();
		}

		protected void PlayProductCollectEffect(eProductType type, int count, Transform target)
		{

			FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_PRODUCT_COLLECTION, null,FVApplication.eSessionTypes.Main);
			FVParticle productXPParticle = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.COLLECT_ITEM, true);
			(productXPParticle.script as UiProductVFX).Init(target, type, count, ()=>{FVApplication.instance.EventManager.raiseSync(new QIEvent(FVEventTypes.BARN, FVEventSubTypes.BARN_ITEMS_ADDED, null));});
			productXPParticle.Spawn();
		}
		
		/// <summary>
		/// Reads m_placedUnitPlayerData.state for each selected unit and relies on m_prevState
		/// having one entry per selected unit.
		/// </summary>
		protected bool IsCurrentStateSameAsPreviousState()
		{
			for(int i = 0; i < m_controller.selectedUnitCount; ++i)
			{
				if(m_controller.selectedUnitOnMap[i].m_placedUnitPlayerData.state != m_prevState[i])
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Only the queue lengths are compared, so a different item at the same length is not seen
		/// as a change.
		/// </summary>
		protected bool IsCurrentQueueSameAsPreviousQueue()
		{
			for(int i = 0; i < m_controller.selectedUnitCount; ++i)
			{
				if(m_controller.selectedUnitOnMap[i].m_placedUnitPlayerData.queueItems.Count != m_prevQueueCount[i])
				{
					return false;
				}
			}
			return true;
		}
		
		protected void MakePreviousStateSameAsCurrentState()
		{
			for(int i = 0; i < m_controller.selectedUnitCount; ++i)
			{
				m_prevState[i] = m_controller.selectedUnitOnMap[i].m_placedUnitPlayerData.state;
			}
		}
		
		protected bool IsProductingProduct()
		{
			for(int i = 0; i < m_controller.selectedUnitCount; ++i)
			{
				if(m_controller.selectedUnitOnMap[i].GetCurrentProcessingProduct() != null)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Uses MyCurrentState, not the m_placedUnitPlayerData.state stored in the snapshots.
		/// </summary>
		protected bool IsAnyUnitInState(ePlacableUnitState state)
		{
			for(int i = 0; i < m_controller.selectedUnitCount; ++i)
			{
				if(m_controller.selectedUnitOnMap[i].MyCurrentState == state)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Returns null when no unit is producing. The strict comparison keeps the first of equal
		/// times: remaining times of 30, 90 and 90 pick the second unit, and a unit with 0 seconds
		/// left is never picked.
		/// </summary>
		protected FVUnitOnMap GetUnitWithMaxProductionTime()
		{
			if(!IsProductingProduct())
			{
				return null;
			}
			int maxTime = 0;
			FVUnitOnMap unit = null;
			for(int i = 0; i < m_controller.selectedUnitCount; ++i)
			{
				if(m_controller.selectedUnitOnMap[i].GetTimeLeftToCompleteCurrentProduct() > maxTime)
				{
					maxTime = m_controller.selectedUnitOnMap[i].GetTimeLeftToCompleteCurrentProduct();
					unit = m_controller.selectedUnitOnMap[i];
				}
			}
			return unit;
		}
		
		protected void MakePreviousQueueCountSameAsCurrent()
		{
			for(int i = 0; i < m_controller.selectedUnitCount; ++i)
			{
				m_prevQueueCount[i] = m_controller.selectedUnitOnMap[i].m_placedUnitPlayerData.queueItems.Count;
			}
		}

		internal virtual bool AreThereAnyCompletedProducts()
		{
			return m_controller.clickedUnitOnMap.m_placedUnitPlayerData.completedItems.Count > 0;
		}

		/// <summary>
		/// The base does nothing; the tree menu collects here.
		/// </summary>
		internal virtual void OnCollectButtonClicked()
		{

		}
	
		
		
		public void OnCloseBtnClick()
		{
			if(m_onCloseCallback != null)
			{
				m_onCloseCallback();
			}
		}

		#region ITouchReciever implementation
		
		/// <summary>
		/// These touch handlers have no body here.
		/// </summary>
		public void OnMousePressed (Vector3 touchPosition, TouchProps touchData)
		{
		}
		
		public void OnMouseMoved (Vector3 touchPosition, TouchProps touchData)
		{
			
		}
		
		public void OnMouseReleased (Vector3 touchPosition, TouchProps touchData)
		{
			
		}
		
		#endregion
		
		
	}
	
}
