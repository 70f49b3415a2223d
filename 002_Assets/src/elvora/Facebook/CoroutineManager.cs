using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * @class CoroutineManager
 * @brief Runs coroutines for objects that are not MonoBehaviours.
 * @details The coroutines are kept by owner and name, so they can be stopped by name.
 *			The manager is created on first use, on its own persistent GameObject.
 */
public class CoroutineManager : MonoBehaviour {
	private static CoroutineManager s_instance = null;

	// The running coroutines by owner, then by name: the token of the run that owns the name.
	// A run whose token is no longer here (stopped, or started again) ends at its next step.
	private Dictionary<object, Dictionary<string, object>> m_coroutines = new Dictionary<object, Dictionary<string, object>>();

	public static CoroutineManager Instance
	{
		get
		{
			if (s_instance == null) {
				GameObject manager_object = new GameObject("CoroutineManager");
				DontDestroyOnLoad(manager_object);
				s_instance = manager_object.AddComponent<CoroutineManager>();
			}
			return s_instance;
		}
	}

	// Starts the coroutine under the owner and name; one already running under them is stopped.
	public void start_coroutine(object owner, string name, IEnumerator routine)
	{
		Dictionary<string, object> coroutines;
		if (!m_coroutines.TryGetValue(owner, out coroutines)) {
			coroutines = new Dictionary<string, object>();
			m_coroutines[owner] = coroutines;
		}

		object token = new object();
		coroutines[name] = token;

		StartCoroutine(run_coroutine(owner, name, token, routine));
	}

	public void stop_coroutine(object owner, string name)
	{
		Dictionary<string, object> coroutines;
		if (!m_coroutines.TryGetValue(owner, out coroutines)) {
			return;
		}

		coroutines.Remove(name);
		if (coroutines.Count == 0) {
			m_coroutines.Remove(owner);
		}
	}

	bool is_running(object owner, string name, object token)
	{
		Dictionary<string, object> coroutines;
		object running_token;
		return m_coroutines.TryGetValue(owner, out coroutines) && coroutines.TryGetValue(name, out running_token) && running_token == token;
	}

	IEnumerator run_coroutine(object owner, string name, object token, IEnumerator routine)
	{
		while (is_running(owner, name, token) && routine.MoveNext()) {
			yield return routine.Current;
		}

		if (is_running(owner, name, token)) {
			stop_coroutine(owner, name);
		}
	}
}
