/*
 * Indexes product assets by product type after linking each one to its server property data. Init
 * must run before GetProductData; products that have no server entry are left out of the index and
 * are never given property data.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Model
{
    [CreateAssetMenu(fileName = "FVProductDataList", menuName = "ScriptableObjects/FVProductDataList")]
    public class FVProductDataList : ScriptableObject
    {
        [SerializeField]
        private FVProductData[] m_productDataList;

        private Dictionary<eProductType, FVProductData> m_sortedData = new Dictionary<eProductType, FVProductData>();

        public void Init(Dictionary<eProductType, FVProductPropertyData> productProperties)
        {
            if (m_productDataList != null)
            {
                foreach (FVProductData listItem in m_productDataList)
                {
                    // Checked before the server lookup; a duplicate that has server data replaces
                    // the earlier asset in the index.
                    QDebug.Assert(!m_sortedData.ContainsKey(listItem.type), listItem.type.ToString() + " already exists in the product data list. this is a duplicate entry");
                    if (!productProperties.ContainsKey(listItem.type))
                    {
                        QDebug.Assert(false, " Server doesnt contain the details for product :" + listItem.type.ToString());
                        continue;
                    }
                    else
                    {
                        listItem.Init(productProperties[listItem.type]);
                        m_sortedData[listItem.type] = listItem;
                    }
                }
            }
        }

        /// <summary>
        /// A missing type fires the assert and then gives null instead of throwing.
        /// </summary>
        public FVProductData GetProductData(eProductType type)
        {
            QDebug.Assert(m_sortedData.ContainsKey(type), "product type:" + type.ToString() + " is missing");
            if (m_sortedData.ContainsKey(type))
            {
                return m_sortedData[type];
            }
            return null;
        }
    }
}
