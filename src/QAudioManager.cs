/*
 * Plays sounds from FVAudioDataList through a fixed pool of AudioSources built from a prefab and
 * grouped by audio type. Init must run first: it loads the list, instantiates the prefab and files
 * each child source by name, and until then Play and FindAudioChannelWhichIsPlaying do nothing.
 * Play takes either a caller-supplied source, required for 3D sounds, or a free pooled one, copies
 * the data's settings onto it and mutes it according to the music or sound flag. OnSettingsChanged
 * reapplies those flags to playing sources and raises OnAudioSettingChanged.
 */
using System;
using System.Collections.Generic;
using Model;
using Q.Utils;
using UnityEngine;


public class QAudioManager
{
	private bool m_inited;
	public Model.FVAudioDataList m_AudioList;
    /// <summary>
    /// Raised by OnSettingsChanged with (music on, sound on), the negations of the two off flags.
    /// </summary>
    public event Action<bool, bool> OnAudioSettingChanged;

    private bool m_isMusicOff;
    /// <summary>
    /// Setting the flag alone changes nothing already playing; OnSettingsChanged applies it.
    /// </summary>
    public bool IsMusicOff
    {
        get
        {
            return m_isMusicOff;
        }
        set
        {
            m_isMusicOff = value;
        }
    }

    private bool m_isSoundOff;
    public bool IsSoundOff
    {
        get
        {
            return m_isSoundOff;
        }
        set
        {
            m_isSoundOff = value;
        }
    }

    private UnityEngine.AssetBundle assetbundle;
    public UnityEngine.AssetBundle Assetbundle => assetbundle;

    /// <summary>
    /// Filled by Init; Stop, GetSource and OnSettingsChanged index it directly, so calling them
    /// before Init throws KeyNotFoundException.
    /// </summary>
    public Dictionary<eAudioType, List<AudioSource>> m_audioSourcesSorted = new Dictionary<eAudioType, List<AudioSource>>();

    /// <summary>
    /// Scratch state for GetSource, reset on every call.
    /// </summary>
    private int m_GetSource_TempLeastPriority = 100;
    private int m_GetSource_TempLeastPriorityIndex;

    public void Init()
    {
		m_AudioList = Resources.Load<Model.FVAudioDataList>("Data/FVAudioDataList");
		m_AudioList.Init();

		var ObjPrefab = Resources.Load("Prefabs/PfAudioSources") as GameObject;
		ObjPrefab = GameObjectUtils.Instantiate(ObjPrefab, ObjPrefab.name, null, true, true);

        m_audioSourcesSorted[eAudioType.MUSIC] = new List<AudioSource>();
        m_audioSourcesSorted[eAudioType.SFX] = new List<AudioSource>();
        m_audioSourcesSorted[eAudioType.VO] = new List<AudioSource>();
        // Children are filed by name substring; a name containing several tags lands in several
        // lists, and one with none is ignored.
        for (int i = 0; i < ObjPrefab.transform.childCount; ++i)
        {
            if(ObjPrefab.transform.GetChild(i).name.Contains("SFX")) m_audioSourcesSorted[eAudioType.SFX].Add(ObjPrefab.transform.GetChild(i).GetComponent<AudioSource>());
            if(ObjPrefab.transform.GetChild(i).name.Contains("MUSIC")) m_audioSourcesSorted[eAudioType.MUSIC].Add(ObjPrefab.transform.GetChild(i).GetComponent<AudioSource>());
            if(ObjPrefab.transform.GetChild(i).name.Contains("VO")) m_audioSourcesSorted[eAudioType.VO].Add(ObjPrefab.transform.GetChild(i).GetComponent<AudioSource>());

        }
        
		m_inited = true;
	}

	public void DeInit()
	{
		Resources.UnloadAsset(m_AudioList);
    }
    /// <summary>
    /// Insists on a caller source so this entry point never falls back to the pool.
    /// </summary>
    protected void Play3DAudio(AudioConstants.SoundName name, AudioSource source)
    {
        if (source == null)
        {
            QDebug.Assert(false, "Source is manditory for playing 3D audio");
            return;
        }
        Play(name, source);
    }

    protected void Play(AudioConstants.SoundName name, AudioSource source = null)
    {
        if(!m_inited)
        {
            return;
        }
        FVAudioData audioData = m_AudioList.GetAudioData(name);
        if (audioData == null)
        {
            QDebug.Assert(false, string.Empty);
            return;
        }
        if (audioData.Is3DAudio && source == null)
        {
            QDebug.Assert(false, "Source is manditory for playing 3D audio");
            return;
        }
        
        // Only a null source draws from the pool, chosen by the data's type and priority; a null
        // from GetSource means nothing plays.
        if(source == null)
            source = GetSource(audioData.type, audioData.Priority);
            
        if (source != null)
        {
            // The source's spatialBlend must match the data: 3D data needs exactly 1 and 2D data
            // exactly 0, so a blend of 0.5 rejects both.
            if (audioData.Is3DAudio && source.spatialBlend < 1.0f)
            { 
                QDebug.Assert(false, "3D audio should not be played through this 2D stream"); 
                return; 
            }
            if (!audioData.Is3DAudio && source.spatialBlend > 0.0f) 
            { 
                QDebug.Assert(false, "2D audio should not be played through this 3D stream"); 
                return; 
            }

            // Loads the clip on first use when it was not cached at start.
            m_AudioList.CacheSoundIfNotCached(audioData);

            source.volume = Mathf.Clamp01(audioData.volume01);
            source.clip = audioData.GetAudioClip();

            source.loop = audioData.loop;
            source.priority = audioData.Priority;

            // A reused source's mute follows the music or sound setting each time it plays.
            source.mute = audioData.type == eAudioType.MUSIC ? m_isMusicOff : m_isSoundOff;

            source.Play();
        }
    }

    public void PhaseOut(AudioConstants.SoundName name)
    {
    }

    /// <summary>
    /// Stops only the first matching source, so another source holding the same clip keeps playing.
    /// </summary>
    public void Stop(AudioConstants.SoundName name)
    {
        AudioSource source = FindAudioChannelWhichIsPlaying(name);
        if(source != null)
        {
            source.Stop();
        }
    }

    public void Stop(eAudioType type)
    {
        List<AudioSource> sources = m_audioSourcesSorted[type];
        for (int i = 0; i < sources.Count; ++i)
        {
            if (sources[i].isPlaying)
                sources[i].Stop();
        }
    }

    /// <summary>
    /// Matches by clip against the data's cached clip among sources of the data's type, without
    /// checking isPlaying.
    /// </summary>
    public AudioSource FindAudioChannelWhichIsPlaying(AudioConstants.SoundName name)
    {
        if (!m_inited)
        {
            return null;
        }
        FVAudioData audioData = m_AudioList.GetAudioData(name);
        if (audioData == null)
        {
			return null;
		}

        List<AudioSource> sources = GetSources(audioData.type);
        for (int i = 0; i < sources.Count; ++i)
        {
            if (sources[i].clip == audioData.GetAudioClip())
            {
                return sources[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Idle sources are skipped because Play sets mute again whenever a source is next used; VO
    /// follows the sound flag.
    /// </summary>
    public void OnSettingsChanged()
    {
        List<AudioSource> sources = m_audioSourcesSorted[eAudioType.MUSIC];
        for (int i = 0; i < sources.Count; ++i)
        {
            if (sources[i].isPlaying)
                sources[i].mute = IsMusicOff;
        }

        sources = m_audioSourcesSorted[eAudioType.SFX];
        for (int i = 0; i < sources.Count; ++i)
        {
            if (sources[i].isPlaying)
                sources[i].mute = IsSoundOff;
        }
        sources = m_audioSourcesSorted[eAudioType.VO];
        for (int i = 0; i < sources.Count; ++i)
        {
            if (sources[i].isPlaying)
                sources[i].mute = IsSoundOff;
        }
        if(OnAudioSettingChanged != null)
        {
            OnAudioSettingChanged(!IsMusicOff, !IsSoundOff);
        }
        

    }

	public void Update()
	{
    }

    /// <summary>
    /// Returns the first idle source; if all are playing, the one with the largest priority number
    /// above the request. Example: a request of 50 with sources playing at 40, 128 and 80 returns
    /// the 128 one, since Unity treats larger numbers as less important; if none exceeds 50, null.
    /// </summary>
    private AudioSource GetSource(eAudioType type, int priority)
    {
        List<AudioSource> sources = m_audioSourcesSorted[type];
        m_GetSource_TempLeastPriority = priority;
        m_GetSource_TempLeastPriorityIndex = -1;
        for (int i = 0; i < sources.Count; ++i)
        {
            if (!sources[i].isPlaying)
            {
                return sources[i];
            }
            if (sources[i].priority > m_GetSource_TempLeastPriority)
            {
                m_GetSource_TempLeastPriority = sources[i].priority;
                m_GetSource_TempLeastPriorityIndex = i;
            }
        }

        if (m_GetSource_TempLeastPriorityIndex > -1)
        {
            return sources[m_GetSource_TempLeastPriorityIndex];
        }

        return null;
    }

    private List<AudioSource> GetSources(eAudioType type)
    {
        return m_audioSourcesSorted[type];
    }

    /// <summary>
    /// Lerp with t of 1 returns its target, so each music source's volume becomes the given value,
    /// e.g. 0.4.
    /// </summary>
    public void ChangeMusicVolume(float pitch)
    {
        for (int i = 0; i < m_audioSourcesSorted[eAudioType.MUSIC].Count; ++i)
        {
            m_audioSourcesSorted[eAudioType.MUSIC][i].volume = Mathf.Lerp(m_audioSourcesSorted[eAudioType.MUSIC][i].volume, pitch,1);
        }
    }
}
