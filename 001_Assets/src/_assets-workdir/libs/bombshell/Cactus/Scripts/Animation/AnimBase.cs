/*
 * Replays the choreography endlessly with a random pause before each run. Enabling schedules the
 * first delayed play, and every finished bezier path schedules the next.
 */
using System.Collections;
using UnityEngine;

public class AnimBase : MonoBehaviour
{
	[SerializeField]
	protected Choreography m_choreography;
	[SerializeField, Range(1f, 10.0f)]
	private float m_delay_min = 1f;
	[SerializeField, Range(1f, 10.0f)]
	private float m_delay_max = 1f;
	
	protected virtual void play()
	{
		var options = new BezierPath.Options();

		options.OnFinishedEvent += on_bezier_finished;

		m_choreography.play(options);
	}
	
	private IEnumerator play_coroutine()
	{
		// With the default range of 1 to 1, the pause is exactly one second.
		yield return new WaitForSeconds(Random.Range(m_delay_min, m_delay_max));
		
		play();
	}
	
	private void on_bezier_finished()
	{
		StartCoroutine(play_coroutine());
	}
	
	private void OnEnable()
	{
		StartCoroutine(play_coroutine());
	}
}
