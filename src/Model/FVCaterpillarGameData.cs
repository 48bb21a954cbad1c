/*
 * Stores caterpillar spawning settings in a ScriptableObject asset: the grid cells where
 * caterpillars may appear, one CaterpillarData per size tier, and a QMinMaxInt for how many attack
 * at once. The properties only expose the serialised values, except RandomSpawnPoint and
 * RandomModel, which pick one array entry at random on each read.
 */
using System;
using UnityEngine;

namespace Model
{
    [CreateAssetMenu(fileName = "FVCaterpillarGameData", menuName = "ScriptableObjects/FVCaterpillarGameData")]
    public class FVCaterpillarGameData : ScriptableObject
    {
        [SerializeField]
        private IntVector2[] m_spawnPoints;
        [SerializeField]
        private CaterpillarData m_smallCaterpillarData;
        [SerializeField]
        private CaterpillarData m_mediumCaterpillarData;
        [SerializeField]
        private CaterpillarData m_bigCaterpillarData;
        [SerializeField]
        private QMinMaxInt m_maxCaterpillarsAttackingAtATime;



        public IntVector2[] SpawnPoints
        {
            get
            {
                return m_spawnPoints;
            }
        }

        public IntVector2 RandomSpawnPoint
        {
            get
            {
                // Random.Range with int arguments excludes the maximum, so every index from 0 to
                // Length - 1 is equally likely; an empty array throws IndexOutOfRangeException.
                return SpawnPoints[UnityEngine.Random.Range(0, SpawnPoints.Length)];
            }
        }

        public CaterpillarData SmallCaterpillarData
        {
            get
            {
                return m_smallCaterpillarData;
            }
        }

        public CaterpillarData MediumCaterpillarData
        {
            get
            {
                return m_mediumCaterpillarData;
            }
        }

        public CaterpillarData BigCaterpillarData
        {
            get
            {
                return m_bigCaterpillarData;
            }
        }

        public QMinMaxInt maxCaterpillarsAttackingAtATime
        {
            get
            {
                return m_maxCaterpillarsAttackingAtATime;
            }
        }

        /// <summary>
        /// One size tier: candidate models, taps needed to destroy a caterpillar, base speed and a
        /// speed increase percentage, all set in the Inspector.
        /// </summary>
        [Serializable]
        public class CaterpillarData
        {
            [SerializeField]
            private UnityEngine.Object[] model;
            [SerializeField]
            private int tapsNeededToBeDestroy;
            [SerializeField]
            private float speed;
            [SerializeField]
            private float speedInreasePercentage;

            public UnityEngine.Object[] Model
            {
                get
                {
                    return model;
                }
            }


            public UnityEngine.Object RandomModel
            {
                get
                {
                    // Same uniform pick as RandomSpawnPoint, so Model needs at least one entry.
                    return this.Model[UnityEngine.Random.Range(0, this.Model.Length)];
                }
            }

            public int TapsNeededToBeDestroy
            {
                get
                {
                    return tapsNeededToBeDestroy;
                }
            }

            public float Speed
            {
                get
                {
                    return speed;
                }
            }

            public float SpeedIncreasePercentage
            {
                get
                {
                    return speedInreasePercentage;
                }
            }
        }
    }

}
