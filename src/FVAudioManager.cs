/*
 * Wraps base audio playback so a sound plays only when the application's active session equals the
 * session it targets, Main by default; for example, a default Play call during a MiniGames session
 * is silent.
 */
using UnityEngine;

public class FVAudioManager : QAudioManager
{
	public FVAudioManager()
	{
	}

	public void Play3DAudio(AudioConstants.SoundName name, AudioSource source, FVApplication.eSessionTypes forSession = FVApplication.eSessionTypes.Main )
	{
		if(FVApplication.instance.CurrentActiveSession == forSession)
		{
			base.Play3DAudio(name, source);
		}
	}

	public void Play(AudioConstants.SoundName name, AudioSource source = null, FVApplication.eSessionTypes forSession = FVApplication.eSessionTypes.Main)
	{
		if(FVApplication.instance.CurrentActiveSession == forSession)
		{
			base.Play(name, source);
		}
	}
}
