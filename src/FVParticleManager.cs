/*
 * Front end to the particle pool. Init loads the data list asset and prewarms it, PlayParticles
 * takes a free instance and spawns it, and Update counts down lifetimes for instances that have no
 * completion script. Only those script-less instances go on the manual update list, and each is
 * removed once its timer runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;


public class FVParticleManager
{
    public FVParticleDataList m_ParticleList;

    #region Init
    public void Init(GameObject root)
    {
        m_ParticleList=Resources.Load<FVParticleDataList>("Data/FVParticleDataList");
        m_ParticleList.Init(root);
    }

    public void DeInit()
    {
        Resources.UnloadAsset(m_ParticleList);
    }
    public void Reset()
    {
        m_ParticleList.Reset();
    }

    #endregion

    #region Update
    FVParticle m_temp_particleOnUpdate;
    List<FVParticle> m_manuallyUpdateParticles=new List<FVParticle>();
    
    public void Update()
    {
        for(int i =0;i<m_manuallyUpdateParticles.Count;++i)
        {
            m_temp_particleOnUpdate = m_manuallyUpdateParticles[i];

            m_temp_particleOnUpdate.deactivateTimer -= Time.deltaTime;
            if ( m_temp_particleOnUpdate.deactivateTimer< 0 )
            {
                m_temp_particleOnUpdate.OnCompletedCallback();
                // Removing an entry shifts later entries down one slot, so i is stepped back to
                // visit the element that moved into this index.
                m_manuallyUpdateParticles.RemoveAt(i);
                i--;
            }
            else
            {
            } 
        }
    }
    #endregion

    #region Misc
    public FVParticle GetParticle(ParticleConstants.ParticleNames name,bool createIfNecessary=true)
    {
        return m_ParticleList.GetParticle(name,createIfNecessary);
    }

    public void PlayParticles(ParticleConstants.ParticleNames name,Vector3 position,bool createIfNecessary = true)
    {
        // The zero enum value is treated as no particle and plays nothing.
        if (name == 0)
            return;
        FVParticle particle = GetParticle(name,createIfNecessary);
        QDebug.Assert(particle!=null, string.Empty);

        //Play particle
        particle.SpawnAt(position);

        if(particle.script == null)
        {
            // Lifetime is the longest duration among the instance's systems. For durations 1.5 and
            // 2.0 the timer starts at 2.0, and Update retires the instance on the first frame its
            // remaining time falls below zero.
            float maxTime = 0;
            for (int i=0;i<particle.particles.Length;++i)
            {
                if(particle.particles[i].duration>maxTime)
                {
                    maxTime = particle.particles[i].duration;
                }
            }
            QDebug.Assert(maxTime > 0, string.Empty);
            particle.deactivateTimer = maxTime;
            m_manuallyUpdateParticles.Add(particle);
        }
    }
    #endregion
}
