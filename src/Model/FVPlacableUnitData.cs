/*
 * Describes one kind of placeable unit as a Unity asset: how it renders, how it is built, which
 * states it has and which moves between them are allowed, which children and products it accepts,
 * and where it occupies or opens grid cells. OnEnable turns the serialized state and production
 * arrays into dictionaries keyed by state or product type. Prices, upgrade costs and construction
 * time come from separate property data that must be attached with SetPropertyData before any cost
 * or purchase method runs, because those methods read it without a null check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Model 
{
    [CreateAssetMenu(fileName = "FVPlacableUnitData", menuName = "ScriptableObjects/FVPlacableUnitData")]
    public class FVPlacableUnitData : ScriptableObject
    {
        [SerializeField]
        private RenderSettings m_renderSettings;

        [SerializeField]
        private ConstructionSettings m_constructionSettings;

        [SerializeField]
        private StateProperties[] m_stateProperties;

        [SerializeField]
        private ePlacableUnitType m_type;

        [SerializeField]
        private string m_name;

        [SerializeField]
        private string m_description;

        [SerializeField]
        private ePlacableUnitType[] m_aliasTypes;

        [SerializeField]
        private ePlacableUnitType[] m_childrenTypes;
    
        [SerializeField]
        private int m_maxChildrenCount;

        [SerializeField]
        private ePlacableUnitClassificationInStore m_classification;

        [SerializeField]
        private ePlacableUnitBehaviorClassication m_behaviorClassification;

        [SerializeField]
        private bool m_isSecondaryGridPositioning;

        [SerializeField]
        private ePlacableUnitType m_canBePlacedInside ;

        [SerializeField]
        private IntVector2 m_dimension;

        [SerializeField]
        private bool m_canBeMovedByUser = true;

        [SerializeField]
        private IntVector2[] m_boundaries;

        [SerializeField]
        private ePlacableUnitState m_startWithState;

        [SerializeField]
        private StateTransferMapping[] m_stateTransferMapping;

        [SerializeField]
        private Object m_effectsOnUpgrade;

        [SerializeField]
        private AudioConstants.SoundName m_sfxOnClick;

        [SerializeField]
        private AudioConstants.SoundName m_sfxOnUpgrade;

        [SerializeField]
        private List<ProductProductionProperties> m_productionListItems;

        [SerializeField]
        private Sprite m_placableUnitIcon;

        // accessible area is area that can be used by children of this unit
        [SerializeField]
        private IntVector2[] m_accessibleAreaForChildren;

        // this is the shadow that this unit creates which obstructs other units from placing
        [SerializeField]
        private IntVector2[] m_shadowArea;


#region Public Properties


        public RenderSettings renderSettings
        {
            get { return m_renderSettings; }
        }

        public ConstructionSettings constructionSettings
        {
            get { return m_constructionSettings; }
        }

        public IntVector2 Dimentions
        {
            get { return m_dimension; }
        }

        public ePlacableUnitType type
        {
            get { return m_type; }
        }

        public ePlacableUnitType[] AliasTypes
        {
            get { return m_aliasTypes; }
        }

        public bool CanBeMovedByUser
        {
            get { return m_canBeMovedByUser; }
        }

        public string Description
        {
            get { return m_description; }
        }

        public bool isThisFarmTypeBehavior()
        {
            return m_behaviorClassification == ePlacableUnitBehaviorClassication.FARM;
        }

        public bool isThisBuildingTypeBehavior()
        {
            return m_behaviorClassification == ePlacableUnitBehaviorClassication.BUILDING;
        }

        public bool isThisAnimalTypeBehavior()
        {
            return m_behaviorClassification == ePlacableUnitBehaviorClassication.ANIMAL;
        }

        public bool isThisStaticBuildingTypeBehavior()
        {
            return m_behaviorClassification == ePlacableUnitBehaviorClassication.STATIC_BUILDINGS;
        }

        public bool isThisTreeTypeBehavior()
        {
            return m_behaviorClassification == ePlacableUnitBehaviorClassication.TREES;
        }

        public bool IsThisMovingAnimalTypeBehavior()
        {
            return m_behaviorClassification == ePlacableUnitBehaviorClassication.MOVING_ANIMALS;
        }

        public bool isThisFarmTypeClassification()
        {
            return m_classification == ePlacableUnitClassificationInStore.FARM;
        }

        public bool isThisBuildingTypeClassification()
        {
            return m_classification == ePlacableUnitClassificationInStore.BUILDING;
        }

        public bool isThisAnimalTypeClassification()
        {
            return m_classification == ePlacableUnitClassificationInStore.ANIMAL;
        }

        public bool isThisTreeTypeClassification()
        {
            return m_classification == ePlacableUnitClassificationInStore.TREES;
        }

        // Behavior Classification is used to initalize a script by
        //          1) Decorator
        //          2) Animal
        //          3) Building
        // The actual type of that behavior is noted in m_type
        public ePlacableUnitBehaviorClassication GetBehaviorClassification()
        {
            return m_behaviorClassification;
        }

        // classification is used to put the object in the right place in the store.
        public ePlacableUnitClassificationInStore GetClassification()
        {
            return m_classification;
        }

        public bool CanBePlacedOnGroundDirectly()
        {
            return m_canBePlacedInside == ePlacableUnitType.NONE;
        }

        public bool CanBePlacedInsideThisType(ePlacableUnitType parentType)
        {
            return m_canBePlacedInside == parentType;
        }

        /// <summary>
        /// Linear scan of the serialized list, not of the dictionary built in OnEnable, so it also
        /// sees entries that come after a duplicate.
        /// </summary>
        public bool CanProduceProduct(eProductType type)
        {
            for (int i = 0;i < m_productionListItems.Count;i++)
            {
                if (m_productionListItems[i].productType == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear scan; a type listed more than once has no extra effect.
        /// </summary>
        public bool CanAcceptChildrenType(ePlacableUnitType childrenType)
        {
            for (int i = 0; i < m_childrenTypes.Length; i++)
            {
                if (m_childrenTypes[i] == childrenType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts only configured child types; m_maxChildrenCount is a separate limit and is not
        /// checked here.
        /// </summary>
        public bool CanHaveChildren()
        {
            return m_childrenTypes.Length > 0;
        }

        public int MaxChildrenCount()
        {
            return m_maxChildrenCount;
        }

        /// <summary>
        /// Hides the inherited Unity object name: reads always return "ERROR" and writes are
        /// dropped, so use Name for the configured display name.
        /// </summary>
        public string name
        {
            get { return "ERROR"; }
            set { ;}
        }

        public string Name
        {
            get { return m_name; }
        }

        public ePlacableUnitState startWithState()
        {
            return m_startWithState;
        }

        public IntVector2[] GetBoundaries()
        {
            return m_boundaries;
        }

        public AudioConstants.SoundName sfxOnClick
        {
            get { return m_sfxOnClick; }
        }

        public AudioConstants.SoundName sfxOnUpgrade
        {
            get { return m_sfxOnUpgrade; }
        }

        public List<ProductProductionProperties> ProductionList
        {
            get
            {
                return m_productionListItems;
            }
        }

        public Sprite Icon
        {
            get
            {
                return m_placableUnitIcon;
            }
        }

        public IntVector2[] accessibleAreaForChildren { get { return m_accessibleAreaForChildren; } }

#endregion
        public IntVector2[] GetShadowArea()
        {
            return m_shadowArea;
        }

        /// <summary>
        /// Filled by OnEnable from m_stateProperties; GetStateProperty and DoesStatePropertyExist
        /// read only this dictionary.
        /// </summary>
        private Dictionary<ePlacableUnitState, StateProperties> m_sortedStateProperties = new Dictionary<ePlacableUnitState, StateProperties>();

        private FVPlacableUnitPropertyData m_propertyData;

        /// <summary>
        /// Also overwrites the serialized construction time with the server value, cast to int so
        /// fractions are dropped (for example 90.7 becomes 90). This changes the settings object
        /// held by this asset, so every later reader of constructionTimeInSeconds sees the new
        /// value.
        /// </summary>
        public void SetPropertyData(FVPlacableUnitPropertyData propertyData)
        {
            m_propertyData = propertyData;

            constructionSettings.SetConstructionTimeInSecs((int)propertyData.ConstructionTime);
        }

        public bool CanWeBuyThisWithSC()
        {
            return m_propertyData.Cost_SC > 0;
        }

        public bool CanWeBuyThisWithHC()
        {
            return m_propertyData.Cost_HC > 0;
        }

        /// <summary>
        /// A building counts as a default building only when the serialized
        /// isThisBuildingPurchasable flag is false; price data is not consulted.
        /// </summary>
        public bool IsThisDefaultBuilding()
        {
            return !isThisBuildingPurchasable;
        }

        /// <summary>
        /// Soft currency wins when both prices are set. Example: Cost_SC 0 and Cost_HC 5 gives 5
        /// with isHC true, while Cost_SC 100 and Cost_HC 5 gives 100 with isHC false. If neither
        /// price is positive, the assert fires and the hard currency value is still returned.
        /// </summary>
        public int GetUnitPurchaseCost(out bool isHC)
        {
            if (CanWeBuyThisWithSC())
            {
                isHC = false;
                return m_propertyData.Cost_SC;
            }
            QDebug.Assert(CanWeBuyThisWithHC());
            isHC = true;
            return m_propertyData.Cost_HC;
        }

        /// <summary>
        /// level is 1-based and indexes the upgrade arrays at level - 1, so level 2 reads index 1.
        /// Here hard currency is checked first, the reverse of the purchase order. A level of 0 or
        /// past the array length throws IndexOutOfRangeException.
        /// </summary>
        public int GetCostOfUpgrade(int level, out bool isHCUpgrade)
        {
            if (m_propertyData.CostOfUpgrades_hc[level - 1] > 0)
            {
                isHCUpgrade = true;
                return m_propertyData.CostOfUpgrades_hc[level - 1];
            }
            QDebug.Assert(m_propertyData.CostOfUpgrades_sc[level - 1] > 0);
            isHCUpgrade = false;
            return m_propertyData.CostOfUpgrades_sc[level - 1];
        }

        /// <summary>
        /// Reads the soft array for COINS and the hard array for every other currency, with the
        /// same 1-based level as the overload above.
        /// </summary>
        public int GetCostOfUpgrade(int level, eCurrency currencyType)
        {
            if (currencyType == eCurrency.COINS)
            {
                return m_propertyData.CostOfUpgrades_sc[level - 1];
            }
            return m_propertyData.CostOfUpgrades_hc[level - 1];
        }

        /// <summary>
        /// The number of levels is taken only from the hard currency upgrade array, so both upgrade
        /// arrays are assumed to have the same length.
        /// </summary>
        public int GetMaxLevelCount()
        {
            if (m_propertyData.CostOfUpgrades_hc == null)
            {
                return 0;
            }
            return m_propertyData.CostOfUpgrades_hc.Length;
        }

        public bool DoesStatePropertyExist(ePlacableUnitState state)
        {
            return m_sortedStateProperties.ContainsKey(state);
        }

        /// <summary>
        /// Returns null for a state that has no configured properties, so callers must handle null
        /// or call DoesStatePropertyExist first.
        /// </summary>
        public StateProperties GetStateProperty(ePlacableUnitState state)
        {
            if (!m_sortedStateProperties.ContainsKey(state))
            {
                return null;
            }
            QDebug.Assert(m_sortedStateProperties.ContainsKey(state), "Could not find properties for state:" + state.ToString());
            return m_sortedStateProperties[state];
        }

        /// <summary>
        /// Unity calls this when the asset loads. A state that appears twice trips the assert and
        /// the later entry replaces the earlier one.
        /// </summary>
        public void OnEnable()
        {
            if (m_stateProperties != null)
            {
                foreach (StateProperties state in m_stateProperties)
                {
                    QDebug.Assert(!m_sortedStateProperties.ContainsKey(state.state));
                    m_sortedStateProperties[state.state] = state;
                }
            }
            else
            {
                QDebug.Assert(false, "State properties is null ");
            }

            // On the first repeated product type the assert fires and the loop stops, so items
            // after it are not added to the sorted dictionary.
            for (int i = 0;i < m_productionListItems.Count;i++)
            {
                if (m_productionListItemsSorted.ContainsKey(m_productionListItems[i].productType))
                {
                    QDebug.Assert(false, "production key is repeating  in " + m_type.ToString());
                    break;
                }
                m_productionListItemsSorted[m_productionListItems[i].productType] = m_productionListItems[i];
            }
        }


        public bool IsThisPositionAccessibleByChildren(int x, int y)
        {
            // Units that accept no child types report no accessible cells, even when an accessible
            // area is configured.
            if (m_accessibleAreaForChildren == null || m_childrenTypes.Length == 0)
            {
                return false;
            }
            for (int i = 0;i < m_accessibleAreaForChildren.Length;i++)
            {
                if (m_accessibleAreaForChildren[i].x == x && m_accessibleAreaForChildren[i].y == y)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any single mapping entry has exactly this from and to pair; transitions are
        /// one-way unless the reverse pair is also listed.
        /// </summary>
        public bool IsThisStateTransferPossible(ePlacableUnitState from, ePlacableUnitState to)
        {
            if (m_stateTransferMapping == null)
            {
                return false;
            }

            // this is to later implement dependent transitions based on which mapping was satisfied.
            // example:
            //          State Change from Sold --> Planted, can either be Tree Planted, Bush Planted, Tree Sapling planted. 
            //          Hence, we need to find which one it is. 
            for (int i = 0; i < m_stateTransferMapping.Length; i++)
            {
                if (m_stateTransferMapping[i].from == from && m_stateTransferMapping[i].to == to)
                {
                    return true;                    
                }
            }

            return false;
        }

        public bool UseSecondaryGridPositioning()
        {
            return m_isSecondaryGridPositioning;
        }

        /// <summary>
        /// The price scales linearly with the share of construction time left and is rounded up.
        /// Example: 100 s total, 25 s done, base cost 10 gives fraction 0.25 and 10 * 0.75 = 7.5,
        /// so 8. Negative progress is clamped to the full cost, and progress past the total is
        /// clamped to 0.
        /// </summary>
        public int GetConstructionInstantCompletionCost(int timecompleted)
        {
            int totalTime = constructionSettings.constructionTimeInSeconds;
            float timeFraction = Mathf.Min(1.0f, Mathf.Max(0, timecompleted / (float)totalTime));
            int instantCompletionCost = Mathf.CeilToInt(m_propertyData.InstantCompletionCost * (1 - timeFraction));
            return instantCompletionCost;
        }

        [System.Serializable]
        public class ConstructionSettings
        {
            [SerializeField]
            private string m_constructionPathInChild;

            [SerializeField]
            private int m_constructionTimeInSeconds;

            [SerializeField]
            private string m_constructionCompletedParticles_PM;

            [SerializeField]
            private string m_constructionClearedParticles_PM;

            [SerializeField]
            private Sprite m_constructionIcon;


            public string constructionPathInChild
            {
                get { return m_constructionPathInChild; }
            }

            public int constructionTimeInSeconds
            {
                get { return m_constructionTimeInSeconds; }
            }

            /// <summary>
            /// Called from SetPropertyData so the server value replaces the value authored in the
            /// inspector.
            /// </summary>
            public void SetConstructionTimeInSecs(int time)
            {
                m_constructionTimeInSeconds = time;
            }

            public string constructionCompletedParticles_PM
            {
                get { return m_constructionCompletedParticles_PM; }
            }

            public string constructionClearedParticles_PM
            {
                get { return m_constructionClearedParticles_PM; }
            }

            public Sprite constructionIcon
            {
                get { return m_constructionIcon; }
            }
        }


        [System.Serializable]
        public class RenderSettings
        {
            [SerializeField]
            private Object m_object;

            [SerializeField]
            private string m_pathToAnimation;

            [SerializeField]
            private string m_onClickAnimationName;

            [SerializeField]
            private ParticleConstants.ParticleNames m_onPlacedOnGroundEffectName;

            [SerializeField]
            private ParticleConstants.ParticleNames m_onBuildingRemovedAfterExpiry;

            [SerializeField]
            private ParticleConstants.ParticleNames m_onConstructionCoversAreRemoved;

            [SerializeField]
            private ParticleConstants.ParticleNames m_onConstructionIsCompleted;

            [SerializeField]
            private bool m_animationEnabled;

            [SerializeField]
            private bool m_particlesEnabled;

            [SerializeField]
            private bool m_constructionEnabled;

            public Object Object
            {
                get { return m_object; }
            }

            public string pathToAnimation
            {
                get { return m_pathToAnimation;  }
            }

            public string onClickAnimationName
            {
                get { return m_onClickAnimationName; }
            }

            public ParticleConstants.ParticleNames onPlacedOnGroundEffectName
            {
                get { return m_onPlacedOnGroundEffectName; }
            }

            public ParticleConstants.ParticleNames onBuildingRemovedAfterExpiry
            {
                get { return m_onBuildingRemovedAfterExpiry; }
            }

            public ParticleConstants.ParticleNames onConstructionCoversAreRemoved
            {
                get { return m_onConstructionCoversAreRemoved; }
            }

            public ParticleConstants.ParticleNames onConstructionIsCompleted
            {
                get { return m_onConstructionIsCompleted; }
            }

            public bool animationEnabled
            {
                get { return m_animationEnabled; }
            }

            public bool particlesEnabled
            {
                get { return m_particlesEnabled; }
            }

            public bool constructionEnabled
            {
                get { return m_constructionEnabled; }
            }
        }


        /// <summary>
        /// One per unit state; the state field is the key that OnEnable uses to index the entry.
        /// </summary>
        [System.Serializable]
        public class StateProperties
        {
            [SerializeField]
            private ePlacableUnitState m_state;

            [SerializeField]
            private AudioConstants.SoundName m_stateSfx;

            [SerializeField]
            private string m_animationName;

            [SerializeField]
            private WrapMode m_animationWrapMode;

            [SerializeField]
            private string[] m_onEnterParticleEffectNames;

            [SerializeField]
            private string[] m_OnUpdateParticleEffectNames;

            [SerializeField]
            private Sprite m_emoticon;

            [SerializeField]
            private float m_animationCrossFadeDuration;

            public ePlacableUnitState state
            {
                get { return m_state; }
            }

            public AudioConstants.SoundName stateSfx
            {
                get { return m_stateSfx;  }
            }

            public string animationName
            {
                get { return m_animationName; }
            }

            public WrapMode AnimationWrapMode
            {
                get { return m_animationWrapMode; }
            }

            public string[] OnEnterParticleEffectNames
            {
                get { return m_onEnterParticleEffectNames; }
            }

            public string[] OnUpdateParticleEffectNames
            {
                get { return m_OnUpdateParticleEffectNames; }
            }

            public Sprite Emoticon
            {
                get { return m_emoticon; }
            }

            public float AnimationCrossFadeDuration
            {
                get { return m_animationCrossFadeDuration; }
            }
        }


        [System.Serializable]
        public class ProductProductionProperties
        {
            [SerializeField]
            private eProductType m_productType;

            public eProductType productType
            {
                get { return m_productType; }
            }
        }

        /// <summary>
        /// Defaults to true, so a unit counts as a default building only when this is switched off
        /// in the asset.
        /// </summary>
        [SerializeField]
        private bool isThisBuildingPurchasable = true;

        /// <summary>
        /// Keyed by product type and filled by OnEnable up to the first duplicate.
        /// </summary>
        private Dictionary<eProductType, ProductProductionProperties> m_productionListItemsSorted = new Dictionary<eProductType, ProductProductionProperties>();
    }
}
