/*
 * Wraps one pooled instance of a particle prefab. Create instantiates it hidden under a root,
 * SpawnAt or Spawn shows and plays it, and OnCompletedCallback hides it again so it can be reused.
 * Whether an instance is in use is read straight from its GameObject's active state, so showing
 * and hiding are the only pool bookkeeping. Completion comes from one of two places: an attached
 * iParticle script calls back, or a caller counts down deactivateTimer and then calls
 * OnCompletedCallback itself.
 */
using UnityEngine;
using Model;

public class FVParticle
{
    #region param
    GameObject m_particleGO;
    ParticleSystem[] m_particles;
    iParticle m_script;

    FVParticleData m_particleData;
    #endregion

    #region public
    public GameObject particleGo
    {
        get
        {
            return m_particleGO;
        }
    }

    public ParticleSystem[] particles
    {
        get
        {
            return m_particles;
        }
    }

    public iParticle script
    {
        get
        {
            return m_script;
        }
    }

    /// <summary>
    /// -1 marks an instance with no countdown running, and Reset restores it.
    /// </summary>
    float m_deactivateTimer=-1;
    public float deactivateTimer
    {
        get
        {
            return m_deactivateTimer;
        }
        set
        {
            m_deactivateTimer = value;
        }
    }
    #endregion

    #region Spawning
    public bool IsUsed()
    {
        return m_particleGO.activeSelf;
    }

    public void SpawnAt(Vector3 position)
    {
        // Keeps whatever rotation the instance was last left with.
        SpawnAt(position, m_particleGO.transform.rotation);
    }

    public void SpawnAt(Vector3 position, Quaternion rotation)
    {
        m_particleGO.transform.position = position;
        m_particleGO.transform.rotation = rotation;
        m_particleGO.SetActive(true);

        for (int i = 0; i < m_particles.Length; ++i)
            m_particles[i].Play();
    }

    public void Spawn()
    {
        m_particleGO.SetActive(true);

        for (int i = 0; i < m_particles.Length; ++i)
            m_particles[i].Play();
    }
    #endregion

    #region Update
    public void Reset()
    {
        if(m_script!=null)
        {
            m_script.Reset();
        }
        m_deactivateTimer = -1;
    }
    public void OnCompletedCallback()
    {
        if (m_particleGO != null)
        {
            m_particleGO.SetActive(false);
        }
        Reset();
    }
    #endregion

    #region Create
    public void Create(FVParticleData particleData,GameObject root)
    {
        m_particleData = particleData;
        
        //Only allow one existance of the prefab in the source
        if(m_particleData.cachedObject==null)
        {
            // The loaded prefab is stored on the shared data entry, so later instances of the same
            // entry reuse it instead of loading again.
            m_particleData.cachedObject = Resources.Load(particleData.ParticlePath);
        }
        QDebug.Assert(m_particleData.cachedObject != null, string.Empty);

        m_particleGO = Object.Instantiate(m_particleData.cachedObject) as GameObject;
        m_particleGO.transform.SetParent(root.transform);
        // Passing true also collects systems on inactive children, so none are missed while the
        // instance starts hidden.
        m_particles = m_particleGO.GetComponentsInChildren<ParticleSystem>(true);
        if(particleData.hasScript)
        {
            m_script = m_particleGO.GetComponent<iParticle>();
            QDebug.Assert(m_script != null, string.Empty);
        }
        else
        {
        }
        m_particleGO.SetActive(false);
        if(m_script!=null)
        {
            // When the script reports completion, this instance is hidden and reset, which returns
            // it to the pool.
            m_script.RegisterCallbackOnComplete(OnCompletedCallback);
        }
    }
    #endregion
}
