/*
 * Asset holding every particle entry. Init indexes the entries by name and prewarms each entry's
 * pool, and GetParticle looks up a name and asks that entry for a free instance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Model
{
    [CreateAssetMenu(fileName = "FVParticleDataList", menuName = "ScriptableObjects/FVParticleDataList")]
    public class FVParticleDataList : ScriptableObject
    {
        [SerializeField]
        FVParticleData[] m_ParticleData;

        SortedDictionary<ParticleConstants.ParticleNames, FVParticleData> m_sortedParticleData = new SortedDictionary<ParticleConstants.ParticleNames, FVParticleData>();
        
        GameObject m_root;
        public void Init(GameObject root)
        {
            m_root = root;

            //Initialize sorted lists
            for (int i = 0; i < m_ParticleData.Length; ++i)
            {
                // When two entries share a name, the first one is the one looked up.
                if (!m_sortedParticleData.ContainsKey(m_ParticleData[i].ParticleName))
                    m_sortedParticleData[m_ParticleData[i].ParticleName] = m_ParticleData[i];
            }

            for (int i = 0; i < m_ParticleData.Length; ++i)
            {
                m_ParticleData[i].Init(root);
                //Check if it needs to be cached
                if(m_ParticleData[i].defaultCacheCount>0)
                {
                    // Each entry gets defaultCacheCount instances now; a count of 3 gives three
                    // hidden instances before any request.
                    for (int cacheCounter = 0; cacheCounter < m_ParticleData[i].defaultCacheCount; ++cacheCounter)
                        m_ParticleData[i].AddParticle();
                }
            }

        }

        public void Reset()
        {
            for (int i = 0; i < m_ParticleData.Length; ++i)
            {
                if (m_sortedParticleData.ContainsKey(m_ParticleData[i].ParticleName))
                    m_sortedParticleData[m_ParticleData[i].ParticleName].Reset();
            }
            // Running Init again after the pools are destroyed prewarms them once more, and names
            // already indexed are not added twice.
            Init(m_root);
        }

        public FVParticle GetParticle(ParticleConstants.ParticleNames name,bool createIfNecessary=false)
        {
            if (m_sortedParticleData.ContainsKey(name))
                return m_sortedParticleData[name].GetUnusedParticle(createIfNecessary);
            // Unknown names give null.
            return null;
        }
    }
}
