/*
 * Switches a map hero's animation between walking, random idles and a celebration as it moves
 * along a path. celebrate also reports the clip length so callers can time what follows.
 */
using UnityEngine;

public class WidgetMapHero : MonoBehaviour 
{	
	#region Properties
	[SerializeField] private Animation m_animation;
	[SerializeField] private AnimationClip m_clip_celebration;
	[SerializeField] private AnimationClip m_clip_walking;
	[SerializeField] private AnimationRandom m_random_idle;
	#endregion

	#region Methods
	public void on_path_start()
	{
		// Stops the idle randomizer so it can't replace the walking clip.
		m_random_idle.stop();
		m_animation.CrossFade(m_clip_walking.name);
	}
	
	public void on_path_finished_listener()
	{
		m_random_idle.play_random_animation();
	}

	public float celebrate()
	{
		gameObject.SetActive(true);

		m_random_idle.stop();		
		m_animation.CrossFade(m_clip_celebration.name);
		
		// Clip length in seconds, for the caller to wait on.
		return m_clip_celebration.length;
	}
	#endregion
	
	#region Properties
	public bool IsCelebrating { get { return m_animation.IsPlaying(m_clip_celebration.name); } }
	#endregion
}
