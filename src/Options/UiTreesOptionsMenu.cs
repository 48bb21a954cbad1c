/*
 * Tree version of the options menu: it hides all three panels and shows a scythe button with a
 * glow when the clicked tree has completed items. While the scythe is dragged, rebuilds are held
 * off through CanIRefresh, and each frame one completed product is collected from the tree under
 * the pointer. Releasing mouse button 0 ends the drag and puts the scythe back.
 */
using UnityEngine;
using Q;
using Model;

namespace Options
{
	public class UiTreesOptionsMenu : UiOptionsMenuBase {

		public GameObject m_scytheBtn;
		/// <summary>
		/// Captured in Awake and restored when the scythe is released.
		/// </summary>
		Vector3 m_scytheOriginalPosition ;
		public GameObject Glow;
		bool m_isScytheBeingDragged;
		FVUnitOnMap m_currenlyHoveringOverUnit;
		public void Awake()
		{
			m_scytheOriginalPosition = m_scytheBtn.transform.position;
		}

		/// <summary>
		/// Shows the collect button that the base Init hides, and hides the scythe until
		/// PopulateOptions finds completed items.
		/// </summary>
		protected override void Clear()
		{
			base.Clear();
			
			if(collectBtnReference != null)
			{
				collectBtnReference.SetActive(true);
			}
			EnableSythe(false);
		}

		protected override bool CanIRefresh()
		{
			return !m_isScytheBeingDragged;
		}

		/// <summary>
		/// Every tree branch hides the panels; only completed items turn the scythe on. A non-tree
		/// unit only triggers the assert. The progress bar is drawn at the end in every case.
		/// </summary>
		protected override void PopulateOptions()
		{
			base.PopulateOptions();
			ePlacableUnitClassificationInStore classificationInStore = m_controller.clickedUnitOnMap.m_placableUnitData.GetClassification();
			if(classificationInStore == ePlacableUnitClassificationInStore.TREES)
			{
				if(m_controller.clickedUnitOnMap.m_placedUnitPlayerData.completedItems.Count == 0 && m_controller.clickedUnitOnMap.m_placedUnitPlayerData.queueItems.Count == 0)
				{
					EnableUI(false, false, false);
				}
				else if(m_controller.clickedUnitOnMap.m_placedUnitPlayerData.completedItems.Count > 0)
				{
					EnableSythe(true);
					EnableUI(false, false, false);

				}
				else
				{
					EnableUI(false, false, false);
				}
			}
			else
			{
				QDebug.Assert(false, string.Empty);
			}
			RefreshProgressBar();
		}
	
		/// <summary>
		/// Collects the first completed product, or closes the menu when there is none.
		/// </summary>
		internal override void OnCollectButtonClicked ()
		{
			if(m_controller.clickedUnitOnMap.m_placedUnitPlayerData.completedItems.Count > 0)
			{
				m_controller.clickedUnitOnMap.CheckFeedbackAndCollectFirstCompletedProduct();
			}
			else
			{
				OnCloseBtnClick();
			}


		}

		void OnProductDragged(int productIndex)
		{
			
		}


		
		
		/// <summary>
		/// The scythe logic runs only when the base did not rebuild this frame.
		/// </summary>
		protected override bool Update()
		{
			if(!base.Update())
			{
				return false;
			}
			if(m_isScytheBeingDragged && !Input.GetMouseButton(0))
			{
				OnSytheClickUp();
			}
			if(m_isScytheBeingDragged)
			{
				m_currenlyHoveringOverUnit = m_controller.placedUnitAndMapAdapter.currentlyHoveringOver;
				// A collection happens on every frame the pointer stays over a tree that still has
				// completed items, so holding it there collects them one per frame. A full barn
				// shows its popup and skips the collection.
				if(m_currenlyHoveringOverUnit != null && m_currenlyHoveringOverUnit.m_placableUnitData.isThisTreeTypeClassification() && m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems.Count > 0)
				{
					if(FVApplication.instance.m_session.IsBarnFullNShowPopup())
					{
						return true;
					}
					FVProductData productData = m_controller.GetProductDataDelegate(m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems[0]);
					int collectCount = productData.GetProductionQuantity();
					PlayProductCollectEffect(m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems[0], collectCount, m_currenlyHoveringOverUnit.GetGameObject().transform);
					PlayEffectOnCollection(m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems[0], collectCount, m_currenlyHoveringOverUnit.GetGameObject().transform);
					m_currenlyHoveringOverUnit.CheckFeedbackAndCollectFirstCompletedProduct();
					FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_PRODUCT_COLLECTION, null,FVApplication.eSessionTypes.Main);
				}
			}
			return true;
		}
		
		protected void EnableSythe(bool enable)
		{
			m_scytheBtn.SetActive(enable);
			Glow.SetActive(enable);
		}

		/// <summary>
		/// Starting a drag moves the scythe to the touch, stops its effects and hides the glow.
		/// </summary>
		protected void OnSytheClickDown()
		{
			m_scytheBtn.transform.position = FVUtilities.GetTouchPosition();
			m_scytheBtn.transform.GetChild(0).GetComponent<UiApplyEffects>().StopEffects();
			m_isScytheBeingDragged = true;
			Glow.SetActive(false);
		}

		protected void OnSytheClickUp()
		{
			m_scytheBtn.transform.position = m_scytheOriginalPosition;
			m_isScytheBeingDragged = false;
			Glow.SetActive(true);
			m_scytheBtn.transform.GetChild(0).GetComponent<UiApplyEffects>().StartEffects();
		}
		
		protected void OnSytheDrag()
		{
			m_scytheBtn.transform.position = FVUtilities.GetTouchPosition();
		}

		/// <summary>
		/// Deselects the clicked unit whenever this menu is disabled.
		/// </summary>
		void OnDisable()
		{
			if(m_controller != null && m_controller.clickedUnitOnMap != null)
			{
				m_controller.clickedUnitOnMap.OnUnSelected();
			}
		}
	}

}
