/*
 * Holds the game's sound definitions as a ScriptableObject asset. Init indexes them by sound name
 * for GetAudioData and preloads every entry flagged cacheAtStart; the rest are loaded on first
 * play through CacheSoundIfNotCached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Model
{
    [CreateAssetMenu(fileName = "FVAudioDataList", menuName = "ScriptableObjects/FVAudioDataList")]
    public class FVAudioDataList : ScriptableObject
    {
        [SerializeField]
        FVAudioData[] m_audioData;

        SortedDictionary<AudioConstants.SoundName, FVAudioData> m_sortedAudioData = new SortedDictionary<AudioConstants.SoundName, FVAudioData>();

        public FVAudioData[] GetAudioDataArray() { return m_audioData; }


        /// <summary>
        /// A duplicate name fails the assert, and the later entry replaces the earlier one in the
        /// index.
        /// </summary>
        public void Init()
        {
            for (int i = 0; i < m_audioData.Length; ++i)
            {
                QDebug.Assert(!m_sortedAudioData.ContainsKey(m_audioData[i].audioName), string.Empty);
                m_sortedAudioData[m_audioData[i].audioName] = m_audioData[i];
            }
            for (int i = 0; i < m_audioData.Length; ++i)
            {
                if (m_audioData[i].cacheAtStart)
                {
                    CacheSoundIfNotCached(m_audioData[i]);
                }
            }
        }

        /// <summary>
        /// Unknown names give null; QAudioManager.Play treats that as an error and plays nothing.
        /// </summary>
        public FVAudioData GetAudioData(AudioConstants.SoundName name)
        {
            if (m_sortedAudioData.ContainsKey(name))
                return m_sortedAudioData[name];
            else
                return null;
        }

        /// <summary>
        /// Loads at most once per entry: a missing resource, or one that is not an AudioClip,
        /// leaves the clip null, so a later call tries to load it again.
        /// </summary>
        public void CacheSoundIfNotCached(FVAudioData data)
        {
            if (data.GetAudioClip() != null)
            {
                return;
            }
            UnityEngine.Object ObjPrefab = Resources.Load(data.audioPath);
            QDebug.Log("data.audioPath:" + data.audioPath.ToString() + " " + (ObjPrefab != null ? "yes" : "no"), 0);
            QDebug.Assert(ObjPrefab != null, string.Empty);
			if (ObjPrefab == null)
			{
				return;
			}
			data.SetAudioClip(ObjPrefab as AudioClip);
        }
    }

}
