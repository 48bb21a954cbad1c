/*
 * Drives the options panel for a selected unit on the map. Init or ReInit store the adapter, the
 * delegates and the close callback, and Init builds a classification-to-menu lookup from the
 * inspector list. Show then works out the clicked unit, its parent and the group of sibling units,
 * centres the camera and sets the title. It activates the matching UiOptionsMenuBase unless the
 * unit is constructing or otherwise blocked. While a construction runs, Update refreshes a
 * progress bar every frame and calls Show again when the construction ends; the touch handlers
 * mark touches as used while the panel is up.
 */
using Model;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Options
{
    public class UiOptionMenuController : MonoBehaviour, ITouchReciever
    {
        /// <summary>
        /// Set by Init only; ReInit leaves it unchanged.
        /// </summary>
        private bool m_isInited;
        private FVPlacedUnitAndMapAdapter m_placedUnitAndMapAdapter;
        /// <summary>
        /// Non-null only when the selection has a parent or can hold children; Show resets it to
        /// null before deciding.
        /// </summary>
        private FVUnitOnMap m_parentOfSelectedUnitOnMap;
        /// <summary>
        /// Units the active menu works on: the parent's children, or just the clicked unit. Show
        /// asserts that they all share one classification.
        /// </summary>
        private FVUnitOnMap[] m_selectedUnitsOnMap;
        private FVUnitOnMap m_clickedUnitOnMap;
        private View.FVMap m_map;
        private Action m_onClosecallback;

        private ePlacableUnitClassificationInStore selectedUnitClass;
        /// <summary>
        /// Inspector list; each classification should appear once, which Init asserts while copying
        /// the entries into the lookup below.
        /// </summary>
        [SerializeField] private List<OptionMenuClassification> m_optionMenuList = new List<OptionMenuClassification>();
        /// <summary>
        /// Filled only while empty, so only the first Init call builds it; the menu choice and the
        /// exception checks read it by classification.
        /// </summary>
        private Dictionary<ePlacableUnitClassificationInStore, OptionMenuClassification> m_optionMenusListSorted = new Dictionary<ePlacableUnitClassificationInStore, OptionMenuClassification>();
        /// <summary>
        /// Entry whose menu is currently active. Clear and HideOptions set it to null, and Show
        /// asserts this before choosing a new one.
        /// </summary>
        [HideInInspector] public OptionMenuClassification m_currentOptionsMenu;
        private Delegates.GetProductData m_getProductDataDelegate;
        Action<FVUnitOnMap> m_centerTheCameraDelegate;
        internal TutorialProperties m_tutorialProperties;
        /// <summary>
        /// Objects that Clear switches off each time the panel is rebuilt.
        /// </summary>
        [SerializeField] private GameObject[] sharedGameObjects;
        [SerializeField] private Text buildingName;
        /// <summary>
        /// Parent whose children Clear destroys before each Show.
        /// </summary>
        public GameObject rootForInstantiatedObjects;

        /// <summary>
        /// Inspector entry that links a store classification to the menu handling it. Unit types in
        /// exceptionList get no menu even though their classification has one.
        /// </summary>
        [Serializable]
        public class OptionMenuClassification
        {
            public UiOptionsMenuBase optionsMenu;
            public ePlacableUnitClassificationInStore classification;
            public ePlacableUnitType[] exceptionList;
        }

        public bool IsInited { get { return m_isInited; } }
        internal FVPlacedUnitAndMapAdapter placedUnitAndMapAdapter { get { return m_placedUnitAndMapAdapter; } }
        internal FVUnitOnMap parentOfSelectedUnitOnMap { get { return m_parentOfSelectedUnitOnMap; } }

        internal FVUnitOnMap[] selectedUnitOnMap { get { return m_selectedUnitsOnMap; } }
        internal FVUnitOnMap clickedUnitOnMap { get { return m_clickedUnitOnMap; } }
        /// <summary>
        /// Throws if the selection array is null or empty.
        /// </summary>
        internal FVUnitOnMap firstSelectedUnitOnMap { get { return m_selectedUnitsOnMap[0]; } }
        /// <summary>
        /// For grouped units this is the parent, otherwise the clicked unit; camera centring,
        /// construction timing and instant-completion cost all use it.
        /// </summary>
        internal FVUnitOnMap parentIfNotClickedUnitOnMap { get { if (parentOfSelectedUnitOnMap != null) return parentOfSelectedUnitOnMap; return clickedUnitOnMap; } }
        internal int selectedUnitCount { get { return m_selectedUnitsOnMap.Length; } }
        internal Delegates.GetProductData GetProductDataDelegate { get { return m_getProductDataDelegate; } }


        /// <summary>
        /// Registers for touch callbacks when the object starts; the map is read only if the
        /// application instance exists.
        /// </summary>
        private void Start()
        {
            if (FVApplication.instance)
            {
                m_map = FVApplication.instance.m_session.Map;
            }
            FVApplication.instance.touchEventSender.Register(this, 3);
        }

        /// <summary>
        /// Returns the panel to a blank state before Show fills it again. It also clears the
        /// construction flag, so the progress bar stays hidden unless the newly shown unit is
        /// constructing.
        /// </summary>
        private void Clear()
        {
            isConstructionActive = false;
            progressRoot.gameObject.SetActive(false);
            if (sharedGameObjects != null)
            {
                for (int i = 0; i < sharedGameObjects.Length; ++i)
                {
                    if (sharedGameObjects[i] != null)
                        sharedGameObjects[i].SetActive(false);
                }
            }

            if (m_currentOptionsMenu != null && m_currentOptionsMenu.optionsMenu != null)
            {
               m_currentOptionsMenu.optionsMenu.gameObject.SetActive(false);
            }
            m_currentOptionsMenu = null;

            // DestroyImmediate removes the child at once, so childCount falls on each pass.
            // Destroy is deferred to the end of the frame, so with it this loop would never end.
            while (rootForInstantiatedObjects.transform.childCount > 0)
            {
                DestroyImmediate(rootForInstantiatedObjects.transform.GetChild(0).gameObject);
            }
        }

        /// <summary>
        /// Calling Init again replaces the stored delegates but keeps the lookup built the first
        /// time.
        /// </summary>
        public void Init(FVPlacedUnitAndMapAdapter placedUnitAndMapAdapter, Delegates.GetProductData getproductDataDelegate, Action<FVUnitOnMap> centerTheCameraDelegate, TutorialProperties tutorialProperties, Action OnCloseCallback)
        {
            m_placedUnitAndMapAdapter = placedUnitAndMapAdapter;
            m_onClosecallback = OnCloseCallback;

            m_getProductDataDelegate = getproductDataDelegate;
            m_centerTheCameraDelegate = centerTheCameraDelegate;
            m_tutorialProperties = tutorialProperties;

            if (m_optionMenusListSorted.Count == 0)
            {
                for (int i = 0; i < m_optionMenuList.Count; ++i)
                {
                    // A duplicate classification trips the assert; otherwise the indexer would let
                    // the later entry overwrite the earlier one.
                    QDebug.Assert(false == m_optionMenusListSorted.ContainsKey(m_optionMenuList[i].classification));
                    m_optionMenusListSorted[m_optionMenuList[i].classification] = m_optionMenuList[i];
                }
            }

            m_isInited = true;
        }
        /// <summary>
        /// Replaces only the adapter, product delegate, tutorial settings and close callback. The
        /// camera delegate and the lookup come from the earlier Init, so Init must have run first.
        /// </summary>
        public void ReInit(FVPlacedUnitAndMapAdapter placedUnitAndMapAdapter, Delegates.GetProductData getproductDataDelegate, Action<FVUnitOnMap> centerTheCameraDelegate, TutorialProperties tutorialProperties, Action OnCloseCallback)
        {
            m_tutorialProperties = tutorialProperties;
            m_placedUnitAndMapAdapter = placedUnitAndMapAdapter;
            m_onClosecallback = OnCloseCallback;
            m_getProductDataDelegate = getproductDataDelegate;
        }

        /// <summary>
        /// Rebuilds the panel from the adapter's current selection; UpdateConstruction also calls
        /// it when a construction ends.
        /// </summary>
        public void Show()
        {
            Clear();

            m_parentOfSelectedUnitOnMap = null;
            // The clicked unit is a child, so the selection becomes every child of its parent.
            if (m_placedUnitAndMapAdapter.selectedUnitOnMap.HasAParent())
            {
                m_clickedUnitOnMap = m_placedUnitAndMapAdapter.selectedUnitOnMap;

                m_parentOfSelectedUnitOnMap = m_placedUnitAndMapAdapter.selectedUnitOnMap.GetParent();
                m_selectedUnitsOnMap = m_parentOfSelectedUnitOnMap.GetChildren().ToArray();
            }

            else if (m_placedUnitAndMapAdapter.selectedUnitOnMap.CanHaveChildren())
            {
                // A unit that can hold children was clicked directly, so it acts as its own parent
                // and its children form the selection, which may be empty.
                m_clickedUnitOnMap = m_placedUnitAndMapAdapter.selectedUnitOnMap;

                m_parentOfSelectedUnitOnMap = m_clickedUnitOnMap;
                m_selectedUnitsOnMap = m_parentOfSelectedUnitOnMap.GetChildren().ToArray();
            }

            else
            {
                // A standalone unit: there is no parent and the selection is just this unit.
                m_clickedUnitOnMap = m_placedUnitAndMapAdapter.selectedUnitOnMap;

                m_selectedUnitsOnMap = new FVUnitOnMap[] { m_placedUnitAndMapAdapter.selectedUnitOnMap };
            }

            m_centerTheCameraDelegate(parentIfNotClickedUnitOnMap);

            //Overriding building names for farm building - based on content planned on building
            if(clickedUnitOnMap.m_placableUnitData.GetClassification() == ePlacableUnitClassificationInStore.FARM)
            {
                // For farms the title is the first completed product, then the first queued one,
                // then the building's own name. For example, with no completed items and a queue
                // starting with product X, the title is X's name.
                if (clickedUnitOnMap.m_placedUnitPlayerData.completedItems.Count > 0)
                {
                    FVProductData product = FVApplication.instance.m_session.GetProduct(clickedUnitOnMap.m_placedUnitPlayerData.completedItems[0]);
                    buildingName.text = product.Name;
                }
                else if(clickedUnitOnMap.m_placedUnitPlayerData.queueItems.Count > 0)
                {
                    FVProductData product = FVApplication.instance.m_session.GetProduct(clickedUnitOnMap.m_placedUnitPlayerData.queueItems[0]);
                    buildingName.text = product.Name;
                }
                else
                {
                    FVPlacableUnitData placableItem = FVApplication.instance.m_session.GetPlacableUnit(clickedUnitOnMap.m_placableUnitData.type);
                    buildingName.text = placableItem.Name;
                }
            }
            else
            {
                FVPlacableUnitData placableItem = FVApplication.instance.m_session.GetPlacableUnit(clickedUnitOnMap.m_placableUnitData.type);
                buildingName.text = placableItem.Name;
            }
            //Overriding building names for farm building - based on content planned on building ends here

            QDebug.Assert(m_selectedUnitsOnMap.Length > 0);

            // Starts at 1 because each unit is compared with the one at index 0.
            for (int i = 1; i < m_selectedUnitsOnMap.Length; ++i)
            {
                QDebug.Assert(m_selectedUnitsOnMap[0].m_placableUnitData.GetClassification() == m_selectedUnitsOnMap[i].m_placableUnitData.GetClassification());
            }

            QDebug.Assert(m_currentOptionsMenu == null);
            // Cleared by any of the three checks below; when it is false, no options menu is
            // activated.
            bool keepItActive = true;

            // Starts the per-frame progress updates for a unit that is being built, unless they
            // are already running.
            if (m_clickedUnitOnMap.IsConstructing())
            {
                if (!isConstructionActive)
                {
                    EnableConstructionButton(true);
                }
                keepItActive = false;
            }

            // A parent that can hold children but holds none gets no menu.
            if (IsAnimalBuildingWithNoAnimals(parentIfNotClickedUnitOnMap))
                keepItActive = false;

            if (m_clickedUnitOnMap.IsInConstructionMode())
                keepItActive = false;

            InitOptionsMenuBasedOnItsClassification(keepItActive);

        }


        #region Menu classifictions

        /// <summary>
        /// Chooses the menu from the first selected unit's classification, and only when that unit
        /// has a non-empty ProductionList. The dictionary indexer throws KeyNotFoundException for a
        /// classification with no inspector entry.
        /// </summary>
        private void InitOptionsMenuBasedOnItsClassification(bool keepItActive)
        {
            if (keepItActive == false)
                return;

            if ((m_selectedUnitsOnMap != null && m_selectedUnitsOnMap.Length > 0) && m_selectedUnitsOnMap[0] != null)
            {
                if (m_selectedUnitsOnMap[0].m_placableUnitData != null)
                {
                    if (m_selectedUnitsOnMap[0].m_placableUnitData.ProductionList.Count > 0)
                    {
                        m_currentOptionsMenu = m_optionMenusListSorted[m_selectedUnitsOnMap[0].m_placableUnitData.GetClassification()];
                        QDebug.Assert(m_currentOptionsMenu != null);

                        if (keepItActive == true)
                        {
                            // The menu receives this controller and Close, so it can read the
                            // selection and close the panel.
                            m_currentOptionsMenu.optionsMenu.Init(this, Close);
                            m_currentOptionsMenu.optionsMenu.gameObject.SetActive(keepItActive);
                        }
                    }
                }
            }
        }
        #endregion


        /// <summary>
        /// Advances construction progress every frame; the q key also closes the panel.
        /// </summary>
        void Update()
        {
            UpdateConstruction();

            if (Input.GetKeyDown("q"))
            {
                Close();
            }
        }

        /// <summary>
        /// While true, UpdateConstruction refreshes the bar every frame, and the sapphires button
        /// buys instant construction instead of passing the click to the menu.
        /// </summary>
        private bool isConstructionActive;

        /// <summary>
        /// Records the frame on which it runs, so the touch handlers still mark touches as used on
        /// that frame.
        /// </summary>
        public void HideOptions()
        {
            this.gameObject.SetActive(false);
            if (m_currentOptionsMenu != null && m_currentOptionsMenu.optionsMenu != null)
            {
                m_currentOptionsMenu.optionsMenu.gameObject.SetActive(false);
            }
            m_currentOptionsMenu = null;
            m_closedFrameCount = Time.frameCount;
        }

        /// <summary>
        /// Does no hiding itself: it only calls the callback from Init or ReInit, and does nothing
        /// if that callback is null.
        /// </summary>
        public void Close()
        {
            if (m_onClosecallback != null)
            {
                m_onClosecallback();
            }

        }

        /// <summary>
        /// Ignores invalid touches. Otherwise a touch is marked used while the panel is active, and
        /// also on the frame HideOptions ran, so the tap that hid the panel still counts as used.
        /// </summary>
        public void OnMousePressed(Vector3 touchPosition, TouchProps touchData)
        {
            if (touchData.isInValid)
                return;
            if (this.gameObject.activeSelf || (m_closedFrameCount == Time.frameCount))
            {
                touchData.SetAsUsed();
            }
        }

        /// <summary>
        /// Applies the same rule as OnMousePressed to pointer movement.
        /// </summary>
        public void OnMouseMoved(Vector3 touchPosition, TouchProps touchData)
        {
            if (touchData.isInValid)
                return;
            if (this.gameObject.activeSelf || (m_closedFrameCount == Time.frameCount))
            {
                touchData.SetAsUsed();
            }

        }

        public void OnMouseReleased(Vector3 touchPosition, TouchProps touchData)
        {
            if (touchData.isInValid)
                return;
            if (this.gameObject.activeSelf || (m_closedFrameCount == Time.frameCount))
            {
                touchData.SetAsUsed();
            }
        }

        /// <summary>
        /// Returns true when the type is in the exception list for that classification, and false
        /// when the classification has no entry.
        /// </summary>
        bool IsThisInExceptionList(ePlacableUnitClassificationInStore classification, ePlacableUnitType type)
        {
            if (m_optionMenusListSorted.ContainsKey(classification))
            {
                OptionMenuClassification tempMenuClassification = m_optionMenusListSorted[classification];

                for (int i = 0; i < tempMenuClassification.exceptionList.Length; ++i)
                {
                    if (type == tempMenuClassification.exceptionList[i])
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks run in this order: null unit, no menu for its classification, excluded type.
        /// Last, the adapter's current selection, not the argument, must have placable data.
        /// </summary>
        public bool CanOptionsMenuBeShownForThis(FVUnitOnMap unitOnMap)
        {
            if (unitOnMap == null)
                return false;

            if (m_optionMenusListSorted.ContainsKey(unitOnMap.m_placableUnitData.GetClassification()) == false)
                return false;

            if (IsThisInExceptionList(unitOnMap.m_placableUnitData.GetClassification(), unitOnMap.m_placableUnitData.type))
                return false;

            if (m_placedUnitAndMapAdapter.selectedUnitOnMap != null && m_placedUnitAndMapAdapter.selectedUnitOnMap.m_placableUnitData != null)
                return true;

            return false;
        }

        /// <summary>
        /// Frame of the last HideOptions call, compared with Time.frameCount in the touch handlers.
        /// </summary>
        private int m_closedFrameCount;

        /// <summary>
        /// True only for a unit that can hold children and holds none; a unit that cannot hold
        /// children gives false.
        /// </summary>
        private bool IsAnimalBuildingWithNoAnimals(FVUnitOnMap unit)
        {
            if (unit.CanHaveChildren())
            {
                return (unit.GetChildren().Count <= 0);
            }

            return false;
        }

        /// <summary>
        /// Guards against overlapping purchases. It is set when handling starts and cleared on
        /// every exit path, inside the service callback in the paid case, so taps while a request
        /// is pending are ignored.
        /// </summary>
        bool isQuickFinishClicked;
        /// <summary>
        /// While a construction runs, this buys instant completion; otherwise the click goes to the
        /// active menu, if there is one.
        /// </summary>
        public void OnSapphiresButtonClicked()
        {
            if (isConstructionActive && !isQuickFinishClicked)
            {
                isQuickFinishClicked = true;

                // Only a confirmed double tap goes ahead; a single tap shows a heads-up asking for
                // a second one.
                if(FVUtilities.IsDoubleTapConfirmationed(1, 3f))
                {
                    int instantConstructCost = parentIfNotClickedUnitOnMap.GetInstantConstructionCompletionCost();
                    // Sapphires are charged unless tutorial settings exist and enable free
                    // sapphires, in which case the construction completes at no cost.
                    if (m_tutorialProperties == null || !m_tutorialProperties.IsFreeSapphiresEnabled())
                    {
                        if (FVApplication.instance.m_session.m_myPlayerDataAdapter.IsCurrencyAvailable(eCurrency.SAPPHIRES, instantConstructCost))
                        {
                            // The loading screen covers the wait for the service call, and the
                            // callback hides it whatever the result.
                            FVApplication.instance.EnableMiniLoadingScreen(true);
                            FVApplication.instance.m_session.m_myPlayerDataAdapter.DeductCurrencyUsingServiceCall(instantConstructCost, 0, (success) =>
                                                                                                                                                            {
                                                                                                                                                                FVApplication.instance.EnableMiniLoadingScreen(false);
                                                                                                                                                                if (success)
                                                                                                                                                                {
                                                                                                                                                                    clickedUnitOnMap.InstantlyCompleteConstruction();
                                                                                                                                                                    FVApplication.instance.m_session.Uimanager.CloseCurrentUI();
                                                                                                                                                                }
                                                                                                                                                                else
                                                                                                                                                                {
                                                                                                                                                                    FVApplication.instance.m_references.m_popUpManager.ShowNormalPopupWithOkButton(string.Empty, "Instant completion failed");
                                                                                                                                                                }
                                                                                                                                                                 isQuickFinishClicked = false;
                                                                                                                                                            });
                        }
                        else
                        {
                            // Not enough sapphires: nothing is deducted and the popup is given the
                            // cost.
                            FVApplication.instance.m_session.ShowSapphiresRequriedPopup(instantConstructCost);
                            isQuickFinishClicked = false;
                        }
                    }
                    else
                    {
                        clickedUnitOnMap.InstantlyCompleteConstruction();
                        isQuickFinishClicked = false;
                    }
                }
                else
                {
                    FVApplication.instance.m_references.m_popUpManager.ShowHeadsUpText("Click once again to confirm !!");
                    isQuickFinishClicked = false;
                }
            }
            else
            {
            if (m_currentOptionsMenu != null)
                m_currentOptionsMenu.optionsMenu.OnInstantCompleteButtonClicked();
            }
        }

        /// <summary>
        /// Does nothing without an active menu. With completed products, collection stops if
        /// IsBarnFullNShowPopup returns true; with none, the button just closes the panel.
        /// </summary>
        public void CollectButtonClicked()
        {
            if (m_currentOptionsMenu != null)
            {
                if (m_currentOptionsMenu.optionsMenu.AreThereAnyCompletedProducts() == true)
                {
                    if (FVApplication.instance.m_session.IsBarnFullNShowPopup())
                        return;

                    m_currentOptionsMenu.optionsMenu.OnCollectButtonClicked();

                }
                else
                {
                    Close();
                }
            }
        }

        public GameObject progressRoot;
        public CustomSlider progressSlider;
        public GameObject progressBarSapphireButton;
        public Text progressBarSapphiresButtonText;
        public GameObject timerProgressBarRoot;
        public Text progressSliderTimeRemainingTxt;
        public GameObject textProgressBarRoot;
        public Text textProgressSliderTxt;
        /// <summary>
        /// Calls SetActive only when the state differs, because UpdateConstruction calls this every
        /// frame.
        /// </summary>
        public void EnableProgressBar(bool enable, bool enableInstantCompletion)
        {
            if (progressRoot.gameObject.activeSelf != enable)
                progressRoot.gameObject.SetActive(enable);

            if (progressBarSapphireButton.gameObject.activeSelf != enableInstantCompletion)
                progressBarSapphireButton.gameObject.SetActive(enableInstantCompletion);
        }
        /// <summary>
        /// For bars that are only full or empty: fill is 1 or 0, while time and cost are zero, so
        /// the cost label reads "+0".
        /// </summary>
        public void UpdateProgress(bool enable, bool enableInstantCompletion, string overrideText, bool fillProgressBar)
        {
            EnableProgressBar(enable, enableInstantCompletion);
            UpdateProgress(fillProgressBar ? 1f : 0f, 0, 0, overrideText);
        }

        public void UpdateProgress(bool enable, bool enableInstantCompletion, float fillRatio, int timeRemaining, int instantCompletionCost, string overrideText = null)
        {
            EnableProgressBar(enable, enableInstantCompletion);
            UpdateProgress(fillRatio, timeRemaining, instantCompletionCost, overrideText);
        }

        int m_prevProgressTime = -2;
        /// <summary>
        /// Clamps the inputs: a timeRemaining of -5 becomes 0, and fillRatio 1.3 becomes 1 while
        /// -0.2 becomes 0. A null or empty overrideText shows the formatted timer; any other text
        /// replaces the timer.
        /// </summary>
        public void UpdateProgress(float fillRatio, int timeRemaining, int instantCompletionCost, string overrideText = null)
        {
            timeRemaining = Mathf.Max(0, timeRemaining);
            fillRatio = Mathf.Max(0, Mathf.Min(1, fillRatio));
            progressSlider.fillBar.fillAmount = fillRatio;

            m_prevProgressTime = timeRemaining;

            if (string.IsNullOrEmpty(overrideText))
            {
                timerProgressBarRoot.SetActive(true);
                textProgressBarRoot.SetActive(false);
                progressSliderTimeRemainingTxt.text = FVUtilities.GetFullTimeStringForProduction(timeRemaining);
            }
            else
            {
                timerProgressBarRoot.SetActive(false);
                textProgressBarRoot.SetActive(true);
                textProgressSliderTxt.text = overrideText;
            }

            // The cost gets a plus sign, so 12 is shown as "+12".
            progressBarSapphiresButtonText.text = "+" + instantCompletionCost.ToString();
        }

        public bool IsProgressBarVisible()
        {
            return progressRoot.gameObject.activeSelf;
        }


        /// <summary>
        /// Runs from Update every frame, but does nothing unless the construction flag is set.
        /// </summary>
        public void UpdateConstruction()
        {
            if (!isConstructionActive)
                return;

            if (parentIfNotClickedUnitOnMap.IsConstructing())
            {
                float timeLeft = parentIfNotClickedUnitOnMap.GetTimeToCompleteConstruction();
                float totalTime = parentIfNotClickedUnitOnMap.GetTotalTimeForConstruction();
                // Fill is elapsed time over total time. With totalTime 100 and timeLeft 25 the
                // fill is 0.75 and 25 is shown as remaining, with any fraction dropped by the int
                // cast.
                UpdateProgress(true, true, (totalTime - timeLeft) / totalTime, (int)timeLeft, parentIfNotClickedUnitOnMap.GetInstantConstructionCompletionCost());
            }
            else
            {
                // When building ends, the flag is cleared and Show rebuilds the panel, which can
                // now activate the normal menu.
                EnableConstructionButton(false);
                Show();
            }
        }

        /// <summary>
        /// Only sets the flag; the bar itself appears through UpdateConstruction on the next
        /// Update.
        /// </summary>
        public void EnableConstructionButton(bool enable)
        {
            isConstructionActive = enable;
        }
    }
}
