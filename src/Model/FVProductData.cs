/*
 * Describes products made over a series of timed stages, along with the ingredient/count pairs
 * they need. Stage durations add up to the total production time; GetStageWithTime finds the
 * current stage from elapsed seconds, and the instant completion price scales with the time left.
 * Quantity and price come from property data that must be passed to Init first.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Model
{
    [System.Serializable]
    public class ProductAndCount
    {
        [SerializeField]
        protected eProductType m_productType;

        [SerializeField]
        protected int m_count;

        /// <summary>
        /// Virtual so subclasses can change how type and count are read or stored; quantity is
        /// backed by m_count.
        /// </summary>
        public virtual eProductType productType
        {
            get { return m_productType; }
            set { m_productType = value; }
        }

        public virtual int quantity
        {
            get { return m_count; }
            set { m_count = value; }
        }
    }

    [CreateAssetMenu(fileName = "FVProductData", menuName = "ScriptableObjects/FVProductData")]
    public class FVProductData : ScriptableObject
    {
        [SerializeField]
        private StageProperties[] m_stages;

        private FVProductPropertyData m_propertyData;

        [SerializeField]
        private eProductType m_type;

        [SerializeField]
        private eProductType m_nonAliasType;

        [SerializeField]
        private eProductSubType m_subType;

        [SerializeField]
        private string m_name;

        [SerializeField]
        private Sprite m_productIcon;

        [SerializeField]
        private Object m_object;

        [SerializeField]
        private List<ProductAndCount> m_neededIngredients;

        [SerializeField]
        private bool m_isSeed;

        /// <summary>
        /// -1 means not yet computed; GetTotalTimeInSeconds fills it on first use and then returns
        /// the cached sum.
        /// </summary>
        private int m_totalSeconds = -1;

        public void Init(FVProductPropertyData propertyData)
        {
            m_propertyData = propertyData;
        }

        public int GetProductionQuantity()
        {
            QDebug.Assert(m_propertyData != null);
            QDebug.Assert(m_propertyData.GetMaxLevel() >= 1);
            return m_propertyData.GetProductionCount();
        }

        /// <summary>
        /// Adds up stage durations until the sum passes the elapsed time. Example: stages of 10, 20
        /// and 30 s at 15 s gives sums 10 and then 30, so the second stage is returned with 15 s
        /// left. At exactly 10 s the second stage is returned, because the test is strictly
        /// greater. At 60 s or more the result is null with -1 left.
        /// </summary>
        public StageProperties GetStageWithTime(int timeInSeconds, out int timeLeftToCompleteTheStage)
        {
            int totalTime = 0;
            for (int i = 0; i < m_stages.Length; i ++)
            {
                totalTime += m_stages[i].timeToComplete;
                if (totalTime > timeInSeconds)
                {
                    timeLeftToCompleteTheStage = totalTime - timeInSeconds;
                    return m_stages[i];
                }
            }
            timeLeftToCompleteTheStage = -1;
            return null;
        }

        /// <summary>
        /// Index into the stage array without a length check; an empty stage array throws.
        /// </summary>
        public StageProperties GetLastStage()
        {
            return m_stages[m_stages.Length-1];
        }

        public StageProperties GetFirstStage()
        {
            return m_stages[0];
        }

        /// <summary>
        /// Computed once and cached, so stage changes made after the first call are not reflected.
        /// </summary>
        public int GetTotalTimeInSeconds()
        {
            if (m_totalSeconds == -1)
            {
                m_totalSeconds = 0;
                for (int i = 0; i < m_stages.Length; i++)
                {
                    m_totalSeconds += m_stages[i].timeToComplete;
                }
            }
            return m_totalSeconds;
        }

        /// <summary>
        /// Same scheme as construction: the base cost times the share of total stage time
        /// remaining, rounded up. Example: 60 s total, 45 s done, cost 6 gives 6 * 0.25 = 1.5, so
        /// 2.
        /// </summary>
        public int GetInstantCompletionCost(int timecompleted)
        {
            int totalTime = GetTotalTimeInSeconds();
            float timeFraction = Mathf.Min(1.0f, Mathf.Max(0, (timecompleted) / (float)totalTime));
            int instantCompletionCost = Mathf.CeilToInt(m_propertyData.InstantCompletionCost * (1 - timeFraction));
            return instantCompletionCost;
        }

#region Public Properties

        public eProductType type
        {
            get { return m_type; }
        }

        public eProductType nonAliasType
        {
            get { return m_nonAliasType; }
        }

        public eProductSubType subType
        {
            get { return m_subType; }
        }

        /// <summary>
        /// Hides the inherited Unity object name: reads give "ERROR" and writes are dropped; use
        /// Name instead.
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

        public Sprite Icon
        {
            get { return m_productIcon; }
        }

        public Object Object
        {
            get { return m_object; }
        }

        public bool IsSeed
        {
            get { return m_isSeed; }
        }

        public List<ProductAndCount> Ingredients
        {
            get { return m_neededIngredients; }
        }

        [System.Serializable]
        public class StageProperties
        {
            [SerializeField]
            private eProductStage m_stage;

            [SerializeField]
            private int timeOfStageInSecs;

            [SerializeField]
            private string m_enableObjectsPath;

            [SerializeField]
            private string[] m_disableObjectsPath;

            [SerializeField]
            private Sprite m_icon;

            public eProductStage state
            {
                get { return m_stage; }
            }

            public int timeToComplete
            {
                get { return timeOfStageInSecs; }
            }

            public string enableObjectsPath
            {
                get { return m_enableObjectsPath; }
            }

            public string[] disableObjectsPath
            {
                get { return m_disableObjectsPath; }
            }

            public Sprite Icon
            {
                get { return m_icon; }
            }
        }

        [System.Serializable]
        public class ProductInputs
        {
            [SerializeField]
            private eProductType m_requiredProductType;

            [SerializeField]
            private int m_quantityRequired;

            public eProductType requiredProductType
            {
                get { return m_requiredProductType; }
            }

            public int QuantityRequired
            {
                get { return m_quantityRequired; }
            }
        }
#endregion
    }
}
