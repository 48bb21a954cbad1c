/*
 * Builds and drives the action panel shown for a selected farm soil plot: empty soil lists seed
 * items that can be dragged onto plots, and soil holding finished crops shows a scythe that is
 * dragged over plots to harvest them. PopulateOptions picks which mode to show, and the seed items
 * report presses back through OnProductPressedBeforeDrag, which sets the selected product. Update
 * is polled each frame and plants or harvests on whichever farm unit is under the pointer. The
 * first planting and the first harvest are each limited to the clicked plot until one succeeds.
 * Harvest totals are kept in PlayerPrefs, and seed counts are sent to analytics once a drag ends.
 */
using System;
using Model;
using UnityEngine;
using UnityEngine.UI;

namespace Options
{
    public class UiFarmOptionsMenu : UiOptionsMenuBase
    {
        /// <summary>
        /// Product picked up from a seed item; while it is non-null, Update plants it on empty soil
        /// under the pointer.
        /// </summary>
        private Model.FVProductData m_currentDraggedProduct;

        public GameObject Glow;
        public GameObject m_scytheBtn;
        public GameObject dropIcon;

        /// <summary>
        /// Home position of the scythe, stored in Awake so a released scythe can snap back to it.
        /// </summary>
        private Vector3 m_scytheOriginalPosition;
        private bool m_isScytheBeingDragged;
        /// <summary>
        /// Both first-action flags are reset in InitVariables, which limits the first planting and
        /// the first harvest to the clicked plot.
        /// </summary>
        private bool m_isFirstSoilPlanted;
        private bool m_isFirstHarvestCollected;
        /// <summary>
        /// Harvest total for this menu instance, used only for logging; the total kept across runs
        /// is in PlayerPrefs under "totalCropCount".
        /// </summary>
        private int totalCropsHarvested;
        /// <summary>
        /// Kept after m_currentDraggedProduct is cleared so the purchase popup's Yes callback still
        /// knows which product to buy.
        /// </summary>
        private Model.eProductType m_draggedUnitType;
        private FVUnitOnMap m_currenlyHoveringOverUnit;
        /// <summary>
        /// Name and count of seeds planted during one drag, sent to analytics together and then
        /// reset in Update.
        /// </summary>
        private string lastSelectedCrop = string.Empty;
        private int seedCount;

        /// <summary>
        /// Open purchase popup, if any; while set, Update plants nothing and no second popup is
        /// opened.
        /// </summary>
        private GameObject m_insufficentProductPopup;
        public void Awake()
        {            
            m_scytheOriginalPosition = m_scytheBtn.transform.position;            
        }

        /// <summary>
        /// Clearing the panel also hides the scythe and its glow, so a stale harvest button does
        /// not stay on screen.
        /// </summary>
        protected override void Clear()
        {
            base.Clear();
            EnableSythe(false);
        }

        protected override void InitVariables()
        {
            m_isFirstSoilPlanted = false;
            m_isFirstHarvestCollected = false;
            base.InitVariables();
        }

        /// <summary>
        /// Refreshing is blocked while the scythe is being dragged or a seed product is selected,
        /// so the panel is not rebuilt in the middle of a drag.
        /// </summary>
        protected override bool CanIRefresh()
        {
            return !(m_isScytheBeingDragged || m_currentDraggedProduct);
        }

        /// <summary>
        /// Soil with no queued and no completed items shows a seed item for each unlocked product,
        /// soil with completed items shows the scythe unless the tutorial disables harvesting, and
        /// growing soil shows neither.
        /// </summary>
        protected override void PopulateOptions()
        {
            base.PopulateOptions();
            ePlacableUnitType unitType = m_controller.clickedUnitOnMap.m_placableUnitData.type;

            switch (unitType)
            {
                case ePlacableUnitType.SOIL:
                    if (m_controller.clickedUnitOnMap.m_placedUnitPlayerData.completedItems.Count == 0
                        && m_controller.clickedUnitOnMap.m_placedUnitPlayerData.queueItems.Count == 0)
                    {
                        EnableUI(true, false, false);

                        for (int i = 0; i < m_controller.clickedUnitOnMap.m_placableUnitData.ProductionList.Count; ++i)
                        {                            
                            var product = m_controller.clickedUnitOnMap.m_placableUnitData.ProductionList[i].productType;
                            Model.FVProductData data = m_controller.GetProductDataDelegate(product);

                            if (FVApplication.instance.m_session.m_myPlayerDataAdapter.IsProductUnlocked(data.type))
                            {
                                GameObject obj = GameObject.Instantiate(soilItem);
                                obj.transform.SetParent(productsParent, false);
                                UiOptions_SoilDragAndDropItem main = obj.GetComponent<UiOptions_SoilDragAndDropItem>();

                                // The index and the list size are passed so the item can report
                                // its index back through OnProductPressedBeforeDrag.
                                main.Init(i, m_controller.clickedUnitOnMap.m_placableUnitData.ProductionList.Count, data, FVApplication.instance.m_session.m_myPlayerDataAdapter.IsProductUnlocked(data.type), AddToQueueAndCloseForSelectedUnit, OnProductPressedBeforeDrag);
                            }
                        }
                    }
                    else if (m_controller.clickedUnitOnMap.m_placedUnitPlayerData.completedItems.Count > 0)
                    {
                        if (m_controller.m_tutorialProperties.IsFarmHarvestingDisabled())
                        {
                            EnableSythe(false);
                        }
                        else
                        {
                            EnableSythe(true);
                        }

                        EnableUI(false, false, false);
                    }
                    else
                        EnableUI(false, false, false);

                    break;

                default:
                    // Only soil plots are expected to open this menu, so any other unit type hits
                    // this assert.
                    QDebug.Assert(false, string.Empty);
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

        /// <summary>
        /// Selects the product at productIndex for dragging; an index outside the production list
        /// clears the selection instead. When the player has none of it, a purchase popup opens
        /// (only one at a time) and the selection is cleared, so no drag begins.
        /// </summary>
        private void OnProductPressedBeforeDrag(int productIndex)
        {
            if (productIndex >= 0 && productIndex < m_controller.clickedUnitOnMap.m_placableUnitData.ProductionList.Count)
            {
                //SELECT THE PRODUCT DATA TO DRAG
                m_currentDraggedProduct = m_controller.GetProductDataDelegate(m_controller.clickedUnitOnMap.m_placableUnitData.ProductionList[productIndex].productType);
                lastSelectedCrop = m_currentDraggedProduct.Name;
                m_draggedUnitType = m_currentDraggedProduct.type;
                QDebug.Assert(m_currentDraggedProduct != null, string.Empty);
                QDebug.Assert(FVApplication.instance.m_session.m_myPlayerDataAdapter.IsProductUnlocked(m_currentDraggedProduct.type), string.Empty);

                if (FVApplication.instance.m_session.m_myPlayerDataAdapter.GetInventoryItemQuantity(m_currentDraggedProduct.type) <= 0)
                {

                    if (m_insufficentProductPopup == null)
                    {
                        var data = FVApplication.instance.m_references.m_serverData.GetProductPropertyData(m_currentDraggedProduct.type);

                        //Open Buy Product PopUp
                        m_insufficentProductPopup = FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithYesNoButton(string.Empty, "Would you like to purchase it from the store with " + data.PurchaseCost + " Sapphire?", PurchaseProduct, DontPurshaseProduct);
                    }
                    m_currentDraggedProduct = null;
                }
            }
            else
            {
                m_currentDraggedProduct = null;
            }
        }
        /// <summary>
        /// The base class can cancel the frame; returning false skips planting, harvesting and the
        /// analytics flush.
        /// </summary>
        protected override bool Update()
        {
            if (base.Update() == false)
                return false;

            // Planting runs only while a seed is selected and no purchase popup is open.
            if (m_currentDraggedProduct != null && m_insufficentProductPopup == null)
            {
                m_currenlyHoveringOverUnit = m_controller.placedUnitAndMapAdapter.currentlyHoveringOver;

                if (m_currenlyHoveringOverUnit != null && m_currenlyHoveringOverUnit.m_placableUnitData.isThisFarmTypeClassification())
                {
                    switch (m_currenlyHoveringOverUnit.m_placableUnitData.type)
                    {
                        case ePlacableUnitType.SOIL:
                            // Before the first seed lands, only the clicked plot accepts it;
                            // hovering any other soil ends this frame's update early.
                            if (!m_isFirstSoilPlanted && m_currenlyHoveringOverUnit != m_controller.clickedUnitOnMap)
                                return false;

                            // Only soil with nothing growing and nothing ready can take the seed,
                            // and the player must still own at least one.
                            if (m_currenlyHoveringOverUnit.m_placedUnitPlayerData.queueItems.Count == 0 &&
                               m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems.Count == 0 &&
                               m_playerDataAdapter.GetProductCountInInventory(m_currentDraggedProduct.type) > 0)
                            {
                                AddToQueueAndConfirm(m_currenlyHoveringOverUnit, m_currentDraggedProduct.type, (bool response) =>
                                {
                                    if (response)
                                    {
                                        // Effects and the seed count happen only after the queue
                                        // add is confirmed.
                                        DropSeed();
                                        m_isFirstSoilPlanted = true;
                                    }
                                });
                            }
                            break;
                    }
                }
            }
            else if (seedCount > 0)
            {
                FVApplication.instance.analyticsController.OnCropPlanting(lastSelectedCrop, seedCount.ToString());
                seedCount = 0;
                lastSelectedCrop = string.Empty;
            }

            if (m_isScytheBeingDragged)
            {
                // The scythe release is found by polling mouse button 0 each frame; once it is up,
                // the scythe is sent home.
                if (Input.GetMouseButton(0) == false)
                {
                    OnSytheClickUp();
                }
            }

            // The flag is checked again because the release above may have cleared it, so nothing
            // is harvested on the frame of release.
            if (m_isScytheBeingDragged)
            {
                m_currenlyHoveringOverUnit = m_controller.placedUnitAndMapAdapter.currentlyHoveringOver;

                if (m_currenlyHoveringOverUnit != null && m_currenlyHoveringOverUnit.m_placableUnitData.isThisFarmTypeClassification())
                {
                    switch (m_currenlyHoveringOverUnit.m_placableUnitData.type)
                    {
                        case ePlacableUnitType.SOIL:
                            // Before the first harvest, only the clicked plot can be harvested;
                            // hovering another plot ends this frame's update early.
                            if (!m_isFirstHarvestCollected && m_controller.clickedUnitOnMap != m_currenlyHoveringOverUnit)
                                return false;

                            if (m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems.Count > 0)
                            {
                                // Only the first completed item is taken per frame, and its
                                // production quantity is what must fit in the barn.
                                Model.FVProductData productData = m_controller.GetProductDataDelegate(m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems[0]);
                                int cropQuantity = productData.GetProductionQuantity();
                                // If the barn cannot take the crop, the popup is shown and the
                                // crop stays on the soil.
                                if (FVApplication.instance.m_session.CanAddProductToBarn(cropQuantity) == false)
                                {
                                    FVApplication.instance.m_session.ShowBarnFullPopup();
                                    return true;
                                }
                                PlayProductCollectEffect(m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems[0], cropQuantity, m_currenlyHoveringOverUnit.GetGameObject().transform);
                                PlayEffectOnCollection(m_currenlyHoveringOverUnit.m_placedUnitPlayerData.completedItems[0], cropQuantity, m_currenlyHoveringOverUnit.GetGameObject().transform);
                                Debug.Log("Crops harvested : " + cropQuantity);
                                totalCropsHarvested += cropQuantity;
                                Debug.Log("Total Crops Harvested " + totalCropsHarvested);
                                // Adds to the PlayerPrefs total; for example, a saved 45 plus a
                                // harvest of 6 stores 51.
                                UpdateHarvestedCropCount(cropQuantity);
                                m_currenlyHoveringOverUnit.CheckFeedbackAndCollectFirstCompletedProduct();
                                m_isFirstHarvestCollected = true;
                            }
                            break;
                    }
                }
            }            

            return true;
        }

        /// <summary>
        /// Shows or hides the scythe and its glow together.
        /// </summary>
        protected void EnableSythe(bool enable)
        {
            m_scytheBtn.SetActive(enable);
            Glow.SetActive(enable);
        }

        /// <summary>
        /// Starting a drag moves the scythe to the touch point, stops its idle effects and hides
        /// the glow; Update then harvests under it.
        /// </summary>
        protected void OnSytheClickDown()
        {
            m_scytheBtn.transform.position = FVUtilities.GetTouchPosition();
            m_scytheBtn.transform.GetChild(0).GetComponent<UiApplyEffects>().StopEffects();
            m_isScytheBeingDragged = true;

            Glow.SetActive(false);
        }

        /// <summary>
        /// Public entry so tutorial code can end a scythe drag.
        /// </summary>
        public void OnSytheClickUp_ForTutorial()
        {
            OnSytheClickUp();
        }

        /// <summary>
        /// Returns the scythe to its home position, restarts its effects and glow, and then checks
        /// the saved harvest total.
        /// </summary>
        protected void OnSytheClickUp()
        {
            m_scytheBtn.transform.position = m_scytheOriginalPosition;
            m_scytheBtn.transform.GetChild(0).GetComponent<UiApplyEffects>().StartEffects();
            m_isScytheBeingDragged = false;

            Glow.SetActive(true);

            //Check Cropcount and Show Ad. 
            ShowAdAfterCropHarvest();
        }

        protected void OnSytheDrag()
        {
            m_scytheBtn.transform.position = FVUtilities.GetTouchPosition();
        }

        /// <summary>
        /// Plays the seeding sound and a drop particle at the touch point showing the dragged
        /// product's icon, then counts the seed for the analytics event.
        /// </summary>
        protected void DropSeed()
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_SEEDING, null, FVApplication.eSessionTypes.Main);
            FVParticle particle = FVApplication.instance.particleManager.GetParticle(ParticleConstants.ParticleNames.DROP_ITEM, true);
            particle.SpawnAt(FVUtilities.GetTouchPosition());
            ((object)particle.script as UiDropIcon).Init(m_currentDraggedProduct.Icon);
            seedCount++;
        }

        /// <summary>
        /// Deselects the clicked unit whenever the menu is disabled.
        /// </summary>
        private void OnDisable()
        {
            if (m_controller != null && m_controller.clickedUnitOnMap != null)
            {
                m_controller.clickedUnitOnMap.OnUnSelected();
            }
        }

        /// <summary>
        /// Yes handler of the purchase popup. Clears the popup reference first so dragging and
        /// later popups work again, then either asks for more sapphires or starts the purchase
        /// behind the mini loading screen.
        /// </summary>
        private void PurchaseProduct(object userdata)
        {
            m_insufficentProductPopup = null;

            var data = FVApplication.instance.m_references.m_serverData.GetProductPropertyData(m_draggedUnitType);

            if (!m_playerDataAdapter.IsCurrencyAvailable(eCurrency.SAPPHIRES, data.PurchaseCost))
            {
                FVApplication.instance.m_session.ShowSapphiresRequriedPopup(data.PurchaseCost);
                return;
            }

            FVApplication.instance.EnableMiniLoadingScreen(true);
            FVApplication.instance.m_session.m_myPlayerDataAdapter.PurchaseProduct(m_draggedUnitType, OnPurchaseProductCallback);
        }

        private void DontPurshaseProduct(object userdata)
        {
            //Nothing to do as of now. Just recognize variable as false.
            m_insufficentProductPopup = null;
        }

        /// <summary>
        /// Shows a heads-up text for the result and always hides the loading screen shown by
        /// PurchaseProduct.
        /// </summary>
        private void OnPurchaseProductCallback(bool sucess)
        {

            if (sucess)
            {
                FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Product Purchased", 3.0f);
            }
            else
            {
                FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Product Purchase failed", 3.0f);
            }

            FVApplication.instance.EnableMiniLoadingScreen(false);
        }

        /// <summary>
        /// Adds cropCount to the "totalCropCount" key, starting the key at cropCount when it does
        /// not exist yet.
        /// </summary>
        private void UpdateHarvestedCropCount(int cropCount)
        {
            if (!PlayerPrefs.HasKey("totalCropCount"))
            {
                PlayerPrefs.SetInt("totalCropCount", cropCount);
            }
            else
            {
                int __cropCount = PlayerPrefs.GetInt("totalCropCount");
                __cropCount = __cropCount + cropCount;
                PlayerPrefs.SetInt("totalCropCount", __cropCount);
            }
        }

        /// <summary>
        /// Creates the key at zero when it is missing. When the total has reached 50 or more (for
        /// example 51 after a 45 + 6 harvest), it is reset to zero and PlayerPrefs is saved to
        /// disk.
        /// </summary>
        private void ShowAdAfterCropHarvest()
        {
            if (!PlayerPrefs.HasKey("totalCropCount"))
            {
                PlayerPrefs.SetInt("totalCropCount", 0);
            }

            int cropCount = PlayerPrefs.GetInt("totalCropCount");
            Debug.Log("Show Ad After Crop Harvest : " + cropCount);
            if (cropCount >= 50)
            {
                PlayerPrefs.SetInt("totalCropCount", 0);
                PlayerPrefs.Save();
            }
        }
    }
}
