/*
 * Drives the options menu for a selected animal: it lists the animal's products and handles two
 * drag gestures over the map. Dragging the ingredients button spawns one icon per ingredient and,
 * while held over an eligible animal, queues that animal's first product. Dragging the scythe
 * collects completed products from the animals it passes over. Both drags act only on animals that
 * are children of the selected unit's parent. Press handlers set the drag flags, and Update ends
 * each drag by polling the mouse button, then acts on whatever unit is hovered that frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Model;

namespace Options
{
    public class UiAnimalOptionsMenu : UiOptionsMenuBase
    {
        public GameObject m_scytheGO;
        public Button m_scytheButton;

        private Vector3 m_scytheOriginalPosition;
        private bool m_isScytheBeingDragged;
        public GameObject Glow;

        public GameObject dragIcon;
        public GameObject dragImg;

        private bool isAddedToQueue;
        private float m_messageTimer;

        public GameObject m_IngredientsButton;

        private Vector3 m_IngredientsOriginalPosition;
        private bool m_isIngredientsDragged;

        private FVUnitOnMap m_currenlyHoveringOverUnit;

        public void Awake()
        {
            // Cached so the scythe and the ingredients button can snap back here when a drag ends.
            m_scytheOriginalPosition = m_scytheGO.transform.position;
            m_IngredientsOriginalPosition = m_IngredientsButton.transform.position;
        }

        protected override void Clear()
        {
            base.Clear();
            EnableSythe(false);
        }

        protected override bool CanIRefresh()
        {
            // Refreshing is refused while either drag is in progress, so the menu is not rebuilt
            // mid-gesture.
            return m_isScytheBeingDragged == false && m_isIngredientsDragged == false;
        }

        protected override void PopulateOptions()
        {
            base.PopulateOptions();

            ePlacableUnitClassificationInStore unitType = m_controller.firstSelectedUnitOnMap.m_placableUnitData.GetClassification();

            switch (unitType)
            {
                case ePlacableUnitClassificationInStore.ANIMAL:
                    {
                        EnableUI(false,false);

                        // One product item per production entry, with no toggle group passed.
                        for (int i=0;i<m_controller.firstSelectedUnitOnMap.m_placableUnitData.ProductionList.Count;++i)
                        {
                            eProductType productType = m_controller.firstSelectedUnitOnMap.m_placableUnitData.ProductionList[i].productType;

                            GameObject obj = GameObject.Instantiate(productItem);
                            obj.transform.SetParent(productsParent, false);

                            UiProductItem item = obj.GetComponent<UiProductItem>();

                            FVProductData data = m_controller.GetProductDataDelegate(productType);

                            item.Init(i, m_selectedProductIndex, null, data, OnProductClicked);
                        }

                        ShowQueuedItems();

                        // -1 means nothing is selected yet, so the first product is picked by
                        // default; otherwise the previous selection is restored.
                        if (m_selectedProductIndex == -1)
                            OnProductClicked(0);
                        else
                            OnProductClicked(m_selectedProductIndex);

                        // The scythe appears only when at least one unit is ready to collect.
                        EnableSythe(this.IsAnyUnitInState(ePlacableUnitState.READY_TO_COLLECT));
                    }
                    break;

                default:
                    // Only animal units are expected here; any other classification trips the
                    // assert and builds no items.
                    QDebug.Assert(false);
                    break;
            }

            RefreshProgressBar();
        }

        protected override bool EnableProgressBarForReadyToCollect()
        {
            return false;
        }

        protected override bool EnableProgressBarForIdle()
        {
            return false;
        }

        void OnProductClicked(int productIndex)
        {
            // Ingredients are listed either way, but the drag button is enabled only when some
            // unit is idle.
            bool canShowIngredients = IsAnyUnitInState(ePlacableUnitState.IDLE);
            ShowIngredients(productIndex, canShowIngredients);

            this.EnableIngredientsButton(canShowIngredients);
        }

        protected void EnableIngredientsButton(bool enable)
        {
            m_IngredientsButton.SetActive(enable);
            dragImg.SetActive(enable);
        }

        protected override bool ShouldProgressBeShownWhenChildrenAreOnBusy()
        {
            return true;
        }

        protected override bool Update()
        {
            if (base.Update() == false)
                return false;

            // Throttles the "Insufficient ingredients" message to about once per second while the
            // drag hovers an animal that cannot be fed.
            if (m_messageTimer > 0)
                m_messageTimer -= Time.deltaTime;

            if (m_isIngredientsDragged)
            {
                // Polling the button ends the drag wherever the pointer is released, and the hover
                // check below then skips this frame.
                if (Input.GetMouseButton(0) == false)
                {
                    this.OnIngredientsClickUp();
                }
            }

            if (m_isIngredientsDragged)
            {
                m_currenlyHoveringOverUnit = m_controller.placedUnitAndMapAdapter.currentlyHoveringOver;

                QDebug.Assert(m_controller.parentOfSelectedUnitOnMap != null);
               
                // Eligible target: an animal sharing the selected unit's parent. Only its first
                // production entry is considered.
                if (m_currenlyHoveringOverUnit != null && m_currenlyHoveringOverUnit.m_placableUnitData.isThisAnimalTypeClassification() && m_controller.parentOfSelectedUnitOnMap.GetChildren().Contains(m_currenlyHoveringOverUnit))
                {
                    eProductType type = m_currenlyHoveringOverUnit.m_placableUnitData.ProductionList[0].productType;

                    // The animal is fed only when its queue and completed list are both empty.
                    // This check runs on every frame of the hover.
                    if (m_currenlyHoveringOverUnit.m_placedUnitPlayerData.queueItems.Count == 0 && m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems.Count == 0)
                    {
                        if (FVApplication.instance.m_session.userSession.PlayerData.DoIHaveIngredientsToProduceThis(type))
                        {
                            // On a confirmed response, the feed-drop effect plays at the pointer
                            // and the first ingredient's count is updated.
                            AddToQueueAndConfirm(m_currenlyHoveringOverUnit, type, (response) =>
                               {
                                   if (response)
                                   {
                                       DropFeed();
                                       isAddedToQueue = true;
                                   }
                               });
                        }
                        else
                        {
                            if (m_messageTimer <= 0)
                            {
                                FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Insufficient ingredients", 2f);
                                m_messageTimer = 1f;
                            }
                        }
                    }
                    
                }
                
            }

            if (m_isScytheBeingDragged)
            {
                if (Input.GetMouseButton(0) == false)
                {
                    this.OnSytheClickUp();
                }
            }

            if (m_isScytheBeingDragged)
            {
                m_currenlyHoveringOverUnit = m_controller.placedUnitAndMapAdapter.currentlyHoveringOver;

                QDebug.Assert(m_controller.parentOfSelectedUnitOnMap != null);

                // A collection target must be a sibling animal with at least one completed item.
                if (m_currenlyHoveringOverUnit != null && 
                    m_currenlyHoveringOverUnit.m_placableUnitData.isThisAnimalTypeClassification() &&
                    m_controller.parentOfSelectedUnitOnMap.GetChildren().Contains(m_currenlyHoveringOverUnit) &&
                    m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems.Count > 0)
                {
                    // Returning true skips collection for this frame but keeps the menu running.
                    // The check repeats next frame while the pointer still hovers.
                    if (FVApplication.instance.m_session.IsBarnFullNShowPopup())
                        return true;

                    // Called once per frame while the conditions hold, so holding the scythe over
                    // an animal repeats it on every frame the animal still has completed items.
                    m_currenlyHoveringOverUnit.CheckFeedbackAndCollectFirstCompletedProduct();
                    FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_PRODUCT_COLLECTION);
                }
            }
            
            return true;
        }

        protected void EnableSythe(bool active)
        {
            m_scytheGO.SetActive(active);
            Glow.SetActive(active);
        }

        protected void OnSytheClickDown()
        {
            // Presses, drags and releases are ignored while the scythe button is not interactable.
            if (m_scytheButton.interactable == false)
                return;

            m_scytheGO.transform.position = FVUtilities.GetTouchPosition();
            // The effects on the scythe's first child stop during the drag and restart on release,
            // together with the glow.
            m_scytheGO.transform.GetChild(0).GetComponent<UiApplyEffects>().StopEffects();
            m_isScytheBeingDragged = true;

            Glow.SetActive(false);
        }

        protected void OnSytheClickUp()
        {
            if (m_scytheButton.interactable == false)
                return;

            m_scytheGO.transform.position = m_scytheOriginalPosition;
            m_isScytheBeingDragged = false;

            Glow.SetActive(true);

            m_scytheGO.transform.GetChild(0).GetComponent<UiApplyEffects>().StartEffects();
        }

        protected void OnSytheDrag()
        {
            if (m_scytheButton.interactable == false)
                return;

            m_scytheGO.transform.position = FVUtilities.GetTouchPosition();
        }

        protected void OnIngredientsClickDown()
        {
            //Instantiate icons at drag
            for (int i = 0; i < m_ingredientList.Count; i++)
            {
                // Each ingredient gets its own icon, parented under the controller's root and
                // placed at the touch point.
                GameObject instantiatedIcon = Instantiate(dragIcon);
                instantiatedIcon.transform.SetParent(m_controller.rootForInstantiatedObjects.transform, false);
                instantiatedIcon.GetComponent<Image>().sprite = m_ingredientList[i].Ingredient_Data.Icon;
                instantiatedIcon.transform.position = FVUtilities.GetTouchPosition();
                dragItemList.Add(instantiatedIcon);
            }

            m_isIngredientsDragged = true;
        }

        protected void OnIngredientsClickUp()
        {
            m_IngredientsButton.transform.position = m_IngredientsOriginalPosition;
            for (int i = 0; i < dragItemList.Count; ++i)
            {
                MoveBackToIngredientIcons(dragItemList[i], Input.mousePosition);
            }

            dragItemList.Clear();
            m_isIngredientsDragged = false;
            // Cleared so the next drag can show the insufficient-ingredients message at once.
            m_messageTimer = 0;
            isAddedToQueue = false;
        }

        protected void OnIngredientsDrag()
        {
            // The button follows the mouse but keeps its original z.
            m_IngredientsButton.transform.position = new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_IngredientsOriginalPosition.z);

            for (int i = 0; i < dragItemList.Count; i++)
            {
                // Tween time grows with the index: icon 0 moves at once, while icon 2 takes 0.6 s,
                // so later icons trail behind.
                LeanTween.move(dragItemList[i], FVUtilities.GetTouchPosition(), 0.3f * i);
            }
        }

        void MoveBackToIngredientIcons(GameObject obj, Vector3 ingredientPos)
        {
            // Shrinks the icon to nothing in 0.1 s where it stands, then destroys it, whatever the
            // queue outcome.
            LeanTween.scale(obj, Vector3.zero, 0.1f).setOnComplete(() => {
                Destroy(obj);
            });
        }

        protected void DropFeed()
        {
            FVParticle particle = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.DROP_ITEM);
            particle.SpawnAt(FVUtilities.GetTouchPosition());
            (particle.script as UiDropIcon).Init(m_ingredientList[0].Ingredient_Data.Icon);
            m_ingredientList[0].UpdateCountOnDrop();
        }

        private void OnDisable()
        {
        }
    }
}
