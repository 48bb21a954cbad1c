/*
 * Sorts audio into music, sound effect and voice-over kinds, starting at zero.
 */
using UnityEngine;

namespace Model{
	public enum eAudioType
	{
		MUSIC = 0,
		SFX,
		VO
	}
}
