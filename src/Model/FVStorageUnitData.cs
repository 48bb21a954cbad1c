/*
 * Maps storage levels to their properties, such as barn capacity. Init builds a dictionary from
 * the serialized array keyed by each entry's own level number, and GetLevelProperties gives null
 * for any level not found there, including every level before Init has run.
 */
using UnityEngine;
using Model;
using System.Collections.Generic;

namespace Model
{
    [CreateAssetMenu(fileName = "FVStorageUnitData", menuName = "ScriptableObjects/FVStorageUnitData")]
    public class FVStorageUnitData : ScriptableObject
    {
        [System.Serializable]
        public class LevelProperties
        {
            [SerializeField]
            private int m_levelNumber;

            [SerializeField]
            private int m_barnCapacity;

            public int levelNumber
            {
                get { return m_levelNumber; }
            }

            public int barnCapacity
            {
                get { return m_barnCapacity; }
            }
        }

        [SerializeField]
        private LevelProperties[] m_levelProperties;

        private Dictionary<int, LevelProperties> m_levelPropertiesSorted = new Dictionary<int, LevelProperties>();

             /// <summary>
             /// Keys come from levelNumber, not array position, so entries may be listed in any
             /// order; a repeated level number quietly replaces the earlier entry.
             /// </summary>
             public void Init()
        {
            for (int i = 0; i < m_levelProperties.Length; i++)
            {
                m_levelPropertiesSorted[m_levelProperties[i].levelNumber] = m_levelProperties[i];
            }
        }

        public LevelProperties GetLevelProperties(int level)
        {
            if (m_levelPropertiesSorted.ContainsKey(level))
            {
                return m_levelPropertiesSorted[level];
            }
            return null;
        }
    }
}
