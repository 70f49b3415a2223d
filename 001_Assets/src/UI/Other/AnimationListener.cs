/*
 * Plays the assigned particle system and, when a sound type other than Invalid is set, that sound
 * through SoundManager.
 */
using UnityEngine;


public class AnimationListener : MonoBehaviour
{
	#region Inspector
	[SerializeField] ParticleSystem m_particle_system;
	[SerializeField] SoundType		m_sound_type = SoundType.Invalid;
	#endregion
	
	#region API
	public void play_particle_system()
	{
		m_particle_system.Play();

		if(m_sound_type != SoundType.Invalid)
			MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_type);
	}
	#endregion
}
