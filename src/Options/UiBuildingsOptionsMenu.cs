/*
 * Runs the options menu for a selected production building. It lists the building's unlocked
 * products, sizes an ingredients button by the number of ingredients, and lets the player drag
 * those ingredients onto a building to queue the selected product. Pressing the button spawns one
 * drag icon per ingredient. Update records the hovered unit while dragging and ends the drag when
 * the mouse button is released. On release the hovered unit is checked step by step and a queue
 * request is sent if every check passes. The icons then fly either to the controller or back to
 * their ingredient slots before being destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Model;

namespace Options
{
    public class UiBuildingsOptionsMenu : UiOptionsMenuBase
    {
        private FVProductData m_currentDraggedProduct;
        public ToggleGroup togglrGroup;

        public GameObject m_IngredientsButton;

        public GameObject dragIcon;

        private Vector3 m_IngredientsOriginalPosition;
        private bool m_isIngredientsDragged;
        private bool isAddedToQueue;

        private FVUnitOnMap m_currenlyHoveringOverUnit;
        /// <summary>
        /// Press counter: only the first press before a release spawns icons, so a repeated press
        /// cannot duplicate them.
        /// </summary>
        private int ingredientsClickCount =0;

        public void Awake()
        {
            m_IngredientsOriginalPosition = m_IngredientsButton.transform.position;
        }

        protected override void Clear()
        {
            base.Clear();
            // On clear the collect button is shown again, and the ingredients button stays hidden
            // until a product is picked.
            if (collectBtnReference != null)
                collectBtnReference.SetActive(true);
            EnableIngredientsButton(false);
        }

        protected override bool CanIRefresh()
        {
            // Refreshing waits while ingredients are being dragged.
            return m_isIngredientsDragged == false;
        }

        protected override void PopulateOptions()
        {
            base.PopulateOptions();

            ePlacableUnitClassificationInStore unitType = m_controller.clickedUnitOnMap.m_placableUnitData.GetClassification();

            switch (unitType)
            {
                case ePlacableUnitClassificationInStore.BUILDING:
                    {
                        if (m_controller.clickedUnitOnMap.IsInConstructionMode())
                        {
                            // A building under construction is not expected here; it trips the
                            // assert and gets no product items.
                            QDebug.Assert(false);
                        }
                        else
                        {
                            EnableUI(true, true);

                            for (int i = 0; i < m_controller.clickedUnitOnMap.m_placableUnitData.ProductionList.Count; i++)
                            {
                                eProductType productType = m_controller.clickedUnitOnMap.m_placableUnitData.ProductionList[i].productType;

                                FVProductData data = m_controller.GetProductDataDelegate(productType);

                                // Locked products get no item, yet Init receives the
                                // production-list index, so indices can have gaps. With only
                                // products 0 and 2 unlocked, the items carry 0 and 2.
                                if (FVApplication.instance.m_session.m_myPlayerDataAdapter.IsProductUnlocked(data.type))
                                {
                                    GameObject obj = GameObject.Instantiate(productItem);
                                    obj.transform.SetParent(productsParent, false);

                                    UiProductItem item = obj.GetComponent<UiProductItem>();

                                    item.Init(i, m_selectedProductIndex, togglrGroup, data, OnProductClicked);
                                }
                            }

                            ShowQueuedItems();

                            // With no prior selection (-1), production index 0 is selected.
                            if (m_selectedProductIndex == -1)
                                OnProductClicked(0);
                            else
                                OnProductClicked(m_selectedProductIndex);
                        }

                    }
                    break;

                default:
                    QDebug.Assert(false);
                    break;
            }

            RefreshProgressBar();
        }

        /// <summary>
        /// All three progress-bar states are turned off for buildings.
        /// </summary>
        protected override bool EnableProgressBarForReadyToCollect()
        {
            return false;
        }

        protected override bool EnableProgressBarForIdle()
        {
            return false;
        }

        protected override bool EnableProgressBarForProgress()
        {
            return false;
        }

        internal override void OnCollectButtonClicked()
        {
            // With completed items, the building's feedback UI handles collection; otherwise the
            // collect button just closes the menu.
            if (m_controller.clickedUnitOnMap.m_placedUnitPlayerData.completedItems.Count > 0)
            {
                m_controller.clickedUnitOnMap.ProcessAnyFeedbackUI();
            }
            else
            {
                OnCloseBtnClick();
            }
        }

        void OnProductClicked(int productIndex)
        {
            ShowIngredients(productIndex, true);
            // The drag button is enabled for every product, and all eligibility checks are left to
            // the drop.
            EnableIngredientsButton(true);
        }

        protected override bool Update()
        {
            if (base.Update() == false)
                return false;

            if (m_isIngredientsDragged)
            {
                // Order matters: the hover is captured before the release check, so
                // OnIngredientsClickUp sees the unit under the pointer on the release frame.
                m_currenlyHoveringOverUnit = m_controller.placedUnitAndMapAdapter.currentlyHoveringOver;
            }

            if (m_isIngredientsDragged)
            {
                if (Input.GetMouseButton(0) == false)
                {
                    this.OnIngredientsClickUp();
                }
            }
            return true;
        }

        public void EnableIngredientsButton(bool enable)
        {
            m_IngredientsButton.SetActive(enable);

            if (enable)
            {
                RectTransform rt = m_IngredientsButton.GetComponent<RectTransform>();
                // Height follows the list filled by ShowIngredients: three or more ingredients
                // give 700, two give 450, and one or none give 250. The width stays as is.
                if (m_ingredientList.Count > 2)
                {
                    m_IngredientsButton.GetComponent<RectTransform>().sizeDelta = new Vector2(rt.rect.width, 700);
                }
                else if (m_ingredientList.Count > 1)
                {
                    m_IngredientsButton.GetComponent<RectTransform>().sizeDelta = new Vector2(rt.rect.width, 450);
                }
                else
                {
                    m_IngredientsButton.GetComponent<RectTransform>().sizeDelta = new Vector2(rt.rect.width, 250);
                }
            }
        }

        public void OnIngredientsClickDown()
        {
            ingredientsClickCount++;
            // The sound plays on every press, including those the counter ignores.
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_DRAG_DROP);
            if (ingredientsClickCount < 2)
            {
                //Instantiate icons at drag
                for (int i = 0; i < m_ingredientList.Count; i++)
                {
                    GameObject instantiatedIcon = Instantiate(dragIcon);
                    instantiatedIcon.transform.SetParent(m_controller.rootForInstantiatedObjects.transform, false);
                    instantiatedIcon.GetComponent<Image>().sprite = m_ingredientList[i].Ingredient_Data.Icon;
                    instantiatedIcon.transform.position = FVUtilities.GetTouchPosition();
                    dragItemList.Add(instantiatedIcon);
                }
                m_isIngredientsDragged = true;
            }
        }

        public void OnIngredientsClickUp()
        {
            //	Return to Original Position
            m_IngredientsButton.transform.position = m_IngredientsOriginalPosition;
            // Resetting the counter lets the next press spawn icons again.
            ingredientsClickCount = 0;

            m_isIngredientsDragged = false;

            // The hovered unit is checked and receives the queue request; a drop on another
            // building of the same type acts on that building.
            if (m_currenlyHoveringOverUnit != null && m_currenlyHoveringOverUnit.m_placableUnitData.isThisBuildingTypeClassification() && m_currenlyHoveringOverUnit.m_placableUnitData.CanProduceProduct(m_selectedProductType))
            {
                // Checks run in order: queue space, no finished products waiting, then enough
                // ingredients. Each failure shows its own heads-up message, and nothing is queued.
                if (m_currenlyHoveringOverUnit.m_placedUnitPlayerData.CanAddItemToQueue())
                {
                    if (m_currenlyHoveringOverUnit.m_placedUnitPlayerData.DoWeHaveAnyFinishedProducts() == false)
                    {
                        if (FVApplication.instance.m_session.userSession.PlayerData.DoIHaveIngredientsToProduceThis(this.m_selectedProductType))
                        {
                            AddToQueueAndConfirm(m_currenlyHoveringOverUnit, m_selectedProductType, (response) =>
                            {
                                if (response)
                                {
                                    isAddedToQueue = true;
                                }
                            });
                        }
                        else
                        {
                            FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Insufficient ingredients", 2f);
                        }
                    }
                    else
                    {
                        // Please Collect the finished products
                        FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Please Collect finished products before you produce more !!", 2f);
                    }
                }
                else
                {
                    FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Production Queue is Full", 2f);
                }
            }

            // Read right after the request. If the confirmation callback has not run by then, the
            // flag is still false and the icons return to their slots.
            if (isAddedToQueue)
            {
                for (int i = 0; i < dragItemList.Count; ++i)
                {
                    MoveToBuilding(dragItemList[i]);
                }
            }
            else
            {
                for (int i = 0; i < dragItemList.Count; ++i)
                {
                    // Pairs drag icon i with ingredient slot i, relying on both lists being filled
                    // in the same order and length.
                    MoveBackToIngredientIcons(dragItemList[i], m_ingredientList[i].transform.position);
                }
            }
            
            dragItemList.Clear();
            // Reset so the next drop starts with no result.
            isAddedToQueue = false;
        }

        protected void OnIngredientsDrag()
        {
            for (int i = 0; i < dragItemList.Count; i++)
            {
                // Staggered tween: icon i takes 0.3·i seconds, so icon 0 snaps and later ones
                // trail.
                LeanTween.move(dragItemList[i], FVUtilities.GetTouchPosition(), 0.3f * i);
            }
        }

        void MoveBackToIngredientIcons(GameObject obj, Vector3 ingredientPos)
        {
            // Flies back in 0.4 s, shrinks in 0.05 s, then is destroyed.
            LeanTween.move(obj, ingredientPos, 0.4f).setOnComplete(() => {
                LeanTween.scale(obj, Vector3.zero, 0.05f).setOnComplete(() => {
                    Destroy(obj);
                });
            });
        }

        void MoveToBuilding(GameObject obj)
        {
            // Flies to the controller's position, not the hovered building, in 0.4 s, then shrinks
            // in 0.2 s and is destroyed.
            LeanTween.move(obj, m_controller.transform.position, 0.4f).setOnComplete(() => {
                LeanTween.scale(obj, Vector3.zero, 0.2f).setOnComplete(() => {
                    Destroy(obj);
                });
            });
        }

        private void OnDisable()
        {
            // Resetting to -1 makes the next PopulateOptions select the first product again. The
            // clicked unit is deselected as the menu goes away.
            m_selectedProductIndex = -1;
            if (m_controller != null && m_controller.clickedUnitOnMap != null)
            {
                 m_controller.clickedUnitOnMap.OnUnSelected();
            }
        }
    }
}
