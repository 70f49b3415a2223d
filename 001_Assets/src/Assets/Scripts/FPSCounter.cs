/*
 * Measures frame rate over windows of at least 0.2 seconds of real time. It keeps the latest
 * window's rate, a running mean of all windows, and the lowest value that mean has reached.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
	private const int MIN_SAMPLE_COUNT_FOR_LOWEST = 10;

	private int m_count;
	private int m_frames;
	private float m_last_interval;

	private float m_update_interval = 0.2f;

	private float m_fps;
	private float m_current_avg_fps;
	private float m_lowest_fps = float.MaxValue;

	public float FPS{
		get{ return m_fps; }
	}

	public float AverageFPS{
		get{ return m_current_avg_fps; }
	}

	public float LowestFPS{
		get{ return m_lowest_fps; }
	}

	void Update(){
		++m_frames;

		float interval_time = Time.realtimeSinceStartup;
		if (interval_time > m_last_interval + m_update_interval) {
			// 13 frames over 0.25 seconds gives 52 fps.
			m_fps = (float)m_frames / (interval_time - m_last_interval);
			m_last_interval = interval_time;
			m_frames = 0;

			// This is an incremental mean: windows of 60 then 40 fps give 60, then 60 + (40 - 60)
			// / 2 = 50.
			m_current_avg_fps += (m_fps - m_current_avg_fps) / (float)++m_count;

			// LowestFPS tracks the running mean, not single windows, and stays float.MaxValue
			// until the tenth window.
			if (m_count >= MIN_SAMPLE_COUNT_FOR_LOWEST && m_current_avg_fps < m_lowest_fps) {
				m_lowest_fps = m_current_avg_fps;
			}
		}
	}

	void Awake(){
		m_last_interval = Time.realtimeSinceStartup;
	}
}
