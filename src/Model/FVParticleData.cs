/*
 * One serialized entry of the particle list: it names a particle, gives the Resources path of its
 * prefab and says whether that prefab carries an iParticle script. It also holds the pool of
 * FVParticle instances made from it. Init must give it the root first, since AddParticle creates
 * instances parented under that root. GetUnusedParticle hands out the first inactive instance and
 * grows the pool only on request, and Reset destroys every pooled instance but keeps the loaded
 * prefab.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Model
{
    [System.Serializable]
    public class FVParticleData
    {
        [SerializeField]
        ParticleConstants.ParticleNames m_ParticleName;

        [SerializeField]
        string m_ParticlePath;

        [SerializeField]
        bool m_hasScript;

        /// <summary>
        /// Not serialized; it is filled at runtime by the first FVParticle.Create for this entry
        /// and shared by all its instances.
        /// </summary>
        UnityEngine.Object m_cachedObject;

        #region public
        public ParticleConstants.ParticleNames ParticleName
        {
            get
            {
                return m_ParticleName;
            }
        }

        public string ParticlePath
        {
            get
            {
                return m_ParticlePath;
            } 
        }

        public bool hasScript
        {
            get
            {
                return m_hasScript;
            }
        }
        #endregion

        #region Caching
        GameObject m_root;
        [SerializeField]
        int m_defaultCacheCount = 1;
        List<FVParticle> m_cachedParticles = new List<FVParticle>();

        public int defaultCacheCount
        {
            get
            {
                return m_defaultCacheCount;
            }
        }

        public UnityEngine.Object cachedObject
        {
            get
            {
                return m_cachedObject;
            }

            set
            {
                m_cachedObject=value;
            }
        }
        public void Reset()
        {
            for (int i=0;i<m_cachedParticles.Count;++i)
            {
                if (m_cachedParticles[i]!=null && m_cachedParticles[i].particleGo!=null)
                {
                    UnityEngine.Object.Destroy(m_cachedParticles[i].particleGo);
                }
            }
            m_cachedParticles.Clear();
        }
        public FVParticle AddParticle()
        {
            FVParticle add = new FVParticle();
            add.Create(this, m_root);
            m_cachedParticles.Add(add);
            return add;
        }
        public FVParticle GetUnusedParticle(bool createIfNeeded = false)
        {
            //Check for free one
            for (int i = 0; i < m_cachedParticles.Count; ++i)
            {
                // An inactive GameObject counts as free, so a finished instance becomes reusable
                // as soon as it is hidden.
                if (!m_cachedParticles[i].IsUsed())
                {
                    return m_cachedParticles[i];
                }
            }
            if (createIfNeeded)
                return AddParticle();
            // Null when every instance is active and growth was not requested.
            return null;
        }
        #endregion



        #region Init
        public void Init(GameObject root)
        {
            m_root = root;
        }
        #endregion
    }
}
