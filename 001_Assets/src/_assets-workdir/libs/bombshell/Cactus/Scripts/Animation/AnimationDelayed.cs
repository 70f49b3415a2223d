/*
 * Stops the assigned animation on enable and plays it again after a random delay between min and
 * max. With random repeat on, it reschedules itself after the delay plus the clip length, so each
 * cycle gets a fresh random gap.
 */
using UnityEngine;

/// <summary>
/// Class to play animations with an initial delay
/// </summary>
public class AnimationDelayed : MonoBehaviour
{
	[SerializeField]
	private Animation m_animation;
	public Animation Animation 
	{ 
		get
		{
			return m_animation;
		} 
	}

	[SerializeField]
	private float m_delay_min;
	[SerializeField]
	private float m_delay_max;

	[SerializeField]
	private bool m_random_repeat;

	private void play_delayed_animation()
	{
		if (m_animation == null) 
		{
			return;
		}

		// When both delays are zero the script does nothing, leaving the animation untouched.
		if (m_delay_min == 0 && m_delay_max == 0)
		{
			return;
		}

		m_animation.Stop ();
		var delay = UnityEngine.Random.Range (m_delay_min, m_delay_max);

		GameHelper.wait_to_call (this, () => m_animation.Play (), delay, false);

		if(m_random_repeat)
		{
			m_animation.wrapMode = WrapMode.Once;
			GameHelper.wait_to_call (this, play_delayed_animation, delay + m_animation.clip.length, false);
		}
	}

	public void OnEnable()
	{
		play_delayed_animation ();
	}
}
