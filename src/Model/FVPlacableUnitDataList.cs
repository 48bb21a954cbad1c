/*
 * Collects every placeable unit asset and indexes it by unit type after matching each one with
 * server property data. Init must run first: it attaches the matching property data to each unit
 * and adds only units that have server data to the lookup that GetPlacableUnitData reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Model
{
    [CreateAssetMenu(fileName = "FVPlacableUnitDataList", menuName = "ScriptableObjects/FVPlacableUnitDataList")]
    public class FVPlacableUnitDataList : ScriptableObject
    {
        [SerializeField]
        private FVPlacableUnitData[] m_placableUnitList;

        private Dictionary<ePlacableUnitType, FVPlacableUnitPropertyData> m_placableUnitProperties;

        private Dictionary<ePlacableUnitType, FVPlacableUnitData> m_sortedData = new Dictionary<ePlacableUnitType, FVPlacableUnitData>();

        public void Init(Dictionary<ePlacableUnitType, FVPlacableUnitPropertyData> placableUnitProperties)
        {
            if (m_placableUnitList != null)
            {
                m_placableUnitProperties = placableUnitProperties;

                foreach (FVPlacableUnitData unitListItem in m_placableUnitList)
                {
                    // A unit with no server entry is skipped before indexing, so a later
                    // GetPlacableUnitData for its type asserts and then throws
                    // KeyNotFoundException.
                    if (m_placableUnitProperties.ContainsKey(unitListItem.type))
                    {
                        unitListItem.SetPropertyData(m_placableUnitProperties[unitListItem.type]);
                    }
                    else
                    {
                        QDebug.Assert(false, " server doesnt contain details for placable unit of type :" + unitListItem.type.ToString());
                        continue;
                    }

                    // Duplicate unit types trip the assert and the later asset replaces the
                    // earlier one in the lookup.
                    QDebug.Assert(!m_sortedData.ContainsKey(unitListItem.type));

                    m_sortedData[unitListItem.type] = unitListItem;
                }
            }
        }


        public FVPlacableUnitData GetPlacableUnitData(ePlacableUnitType type)
        {
            // NONE is a valid "no unit" value and gives null without touching the lookup.
            if (type == ePlacableUnitType.NONE)
            {
                return null;
            }
            QDebug.Assert(m_sortedData.ContainsKey(type), "type:" + type.ToString() + " doesnt exist");
            return m_sortedData[type];
        }

        /// <summary>
        /// Yields the raw serialized array, so it includes units that Init skipped for lack of
        /// server data.
        /// </summary>
        public System.Collections.IEnumerable GetPlacableUnitListData()
        {
            foreach(FVPlacableUnitData unitData in m_placableUnitList)
            {
                yield return unitData;
            }
        }
    }
}
