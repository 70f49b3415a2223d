using System;
using UnityEngine;

/// <summary>
/// A sound that plays, after its delay, while something (e.g. an AI state) is going on, and stops with it.
/// </summary>
[Serializable]
public class SoundEffectController
{
	[SerializeField]
	private SoundType m_sound_type = SoundType.Invalid;

	[SerializeField]
	private float m_delay = 0.0f;

	public void play()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_type, m_delay);
	}

	public void stop()
	{
		MonoBehaviourSingleton<SoundManager>.Instance.stop_sound(m_sound_type);
	}
}
