/*
 * Describes one sound as inspector-serialized settings plus a clip loaded at run time. The clip
 * field has no SerializeField, so it is not saved with the asset and stays null until SetAudioClip
 * fills it.
 */
using UnityEngine;
using System;

namespace Model
{
    [Serializable]
    public class FVAudioData
    {
        [SerializeField]
        AudioConstants.SoundName m_audioName;
        /// <summary>
        /// Resources path passed to Resources.Load by FVAudioDataList.
        /// </summary>
        [SerializeField]
        string m_audioPath;
        [SerializeField]
        eAudioType m_type;
        /// <summary>
        /// Copied to AudioSource.priority, where lower numbers win; also compared when a pooled
        /// source is reclaimed.
        /// </summary>
        [SerializeField]
        int m_priority = 50;
        [SerializeField]
        bool m_loop;
        [SerializeField]
        bool m_is3DAudio;
        [SerializeField]
        bool m_cacheAtStart;
        /// <summary>
        /// Clamped to 0..1 before it reaches an AudioSource.
        /// </summary>
        [SerializeField]
        float m_volume01 = 1;

        AudioClip m_cachedClip;

        public AudioConstants.SoundName audioName { get { return m_audioName; } }
		public string audioPath { get { return m_audioPath; } set { m_audioPath = value; } }
        public eAudioType type { get { return m_type; } }
        public int Priority { get { return m_priority; } }
        public bool loop { get { return m_loop; } }
        public bool Is3DAudio { get { return m_is3DAudio; } }
        public bool cacheAtStart { get { return m_cacheAtStart; } }
        public float volume01 { get { return m_volume01; } }
		
        public void SetAudioClip(AudioClip audioClip) { m_cachedClip = audioClip; }
        public AudioClip GetAudioClip() { return m_cachedClip; }
    }
}
