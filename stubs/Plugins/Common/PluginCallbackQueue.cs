// Stand-in for the native plug-in bridge (UnitySendMessage): the vendor SDKs answer their calls on the main thread
// in a later frame, not inside the call. The stand-ins in stubs/Plugins post their answers here and this queue
// delivers them on its next Update, so the game sees replies arrive the way it did on a device.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginCallbackQueue : MonoBehaviour
{
	#region Member Variables

	private static PluginCallbackQueue s_instance = null;

	private List<Action> m_pending = new List<Action>();

	#endregion

	#region Interface

	// Delivers the callback on the next frame. The queue lives on a hidden object; destroying it drops what is pending.
	public static void post(Action callback)
	{
		if (s_instance == null) {
			GameObject queue_go = new GameObject("PluginCallbackQueue");
			DontDestroyOnLoad(queue_go);
			s_instance = queue_go.AddComponent<PluginCallbackQueue>();
		}

		s_instance.m_pending.Add(callback);
	}

	#endregion

	#region MonoBehaviour

	private void Update()
	{
		if (m_pending.Count == 0) {
			return;
		}

		// Answers posted while delivering wait for the next frame.
		Action[] due = m_pending.ToArray();
		m_pending.Clear();

		foreach (Action callback in due) {
			try {
				callback();
			} catch (Exception e) {
				Debug.LogException(e);
			}
		}
	}

	#endregion
}
