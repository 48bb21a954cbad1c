/*
 * Plays a configured sound through a given AudioSource via the application's audio manager,
 * skipping NONE.
 */
using UnityEngine;

public class AnimationAudioPlayer : MonoBehaviour
{
    public AudioConstants.SoundName audio;
    public AudioSource audioSource;

    public void PlayAudio()
    {
        if(audio != AudioConstants.SoundName.NONE)
            FVApplication.instance.m_audioManager.Play3DAudio(audio, audioSource, FVApplication.eSessionTypes.Main);
    }
}
