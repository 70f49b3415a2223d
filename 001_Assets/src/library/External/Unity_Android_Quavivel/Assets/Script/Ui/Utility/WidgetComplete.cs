/*
 * Plays a widget's completion effect: it activates the object, then either snaps the tweens to
 * their end or plays a delayed sound, the tweens and the particles, and after the particle
 * duration hides the particles and raises a static event for this widget.
 */
using UnityEngine;

using System;

public class WidgetComplete : MonoBehaviour 
{
	[SerializeField] float			m_sound_complete_delay		= 0.0f;
	[SerializeField] SoundType		m_sound_complete			= SoundType.Invalid;
	[SerializeField] ParticleSystem[]	m_particles_complete	= null;	
	[SerializeField] UITweener[]		m_tweens_complete		= null;
	
	// events
	public static event Action<WidgetComplete> on_particles_complete_event;

	// implementation
	public void play(bool instant)
	{
		NGUITools.SetActive(gameObject, true);
		
		// The instant path plays no sound or particles, so the completion event is not raised.
		if (instant)
		{
			foreach (var tween in m_tweens_complete)
				tween.Sample(1, true);
				
			return;
		}
		
		MonoBehaviourSingleton<SoundManager>.Instance.play_sound(m_sound_complete, m_sound_complete_delay);
				
		UIHelper.play_tweens(m_tweens_complete, true, true);	
		
		NGUITools.SetActive(m_particles_complete, true);
		
		float duration = UIHelper.play_particles(m_particles_complete);
		
		// The delay is the duration that play_particles reports.
		GameHelper.wait_to_call(this, () => on_particles_complete(), duration, false);
	}
	
	public void reset()
	{
		UIHelper.reset_tweens(m_tweens_complete);
	}

	// callback
	void on_particles_complete()
	{
		NGUITools.SetActive(m_particles_complete, false);

		if (on_particles_complete_event != null)
			on_particles_complete_event(this);
	}
}
