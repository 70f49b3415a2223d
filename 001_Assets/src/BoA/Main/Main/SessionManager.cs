using UnityEngine;
using System;

// Turns the application's pause and quit messages into session events.
// A return after the app has been away for NEW_SESSION_SECONDS or more starts a new session.
public class SessionManager : MonoBehaviour {
	public static event Action<bool> OnApplicationPauseEvent = null;	// Is a new session on return (not known yet when pausing: false).

	public static event Action OnApplicationQuitEvent = null;

	public static event Action<bool> OnApplicationResumeEvent = null;	// Is a new session on return.

	public const float NEW_SESSION_SECONDS = 30.0f * 60.0f;	// Time away after which a return counts as a new session.

	bool m_is_paused = false;

	float m_time_paused = 0.0f;

	#region MonoBehaviour

	void OnApplicationPause(bool is_paused) {
		// The app starts unpaused: only a change counts.
		if (is_paused == m_is_paused) {
			return;
		}

		m_is_paused = is_paused;

		if (is_paused) {
			m_time_paused = Time.realtimeSinceStartup;

			if (OnApplicationPauseEvent != null) {
				OnApplicationPauseEvent(false);
			}
			return;
		}

		bool is_new_session_on_return = (Time.realtimeSinceStartup - m_time_paused) >= NEW_SESSION_SECONDS;

		if (OnApplicationResumeEvent != null) {
			OnApplicationResumeEvent(is_new_session_on_return);
		}
	}

	void OnApplicationQuit() {
		if (OnApplicationQuitEvent != null) {
			OnApplicationQuitEvent();
		}
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	#endregion
}
