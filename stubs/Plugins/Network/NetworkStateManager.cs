// Stand-in for the studio's network-state client (connectivity and trusted network time).
// Connected unless the setting BOA_OFFLINE (an environment variable) is "1" or "true". While anything listens
// to OnConnectedEvent, a hidden monitor checks the setting every frame and raises the event when it changes.
// query_network_date answers on the next frame through on_date_set_event with this machine's clock (UTC); offline,
// the query gets no answer, as a failed request would. stop() stops monitoring and drops an unanswered query.
using System;
using UnityEngine;

public static class NetworkStateManager
{
	#region Nested Types

	private class NetworkStateMonitor : MonoBehaviour
	{
		public bool m_was_connected;
		public bool m_is_date_query_pending;

		private void Update()
		{
			bool is_connected = NetworkStateManager.isConnected;
			if (is_connected != m_was_connected) {
				m_was_connected = is_connected;
				if (s_on_connected_event != null) {
					s_on_connected_event(is_connected);
				}
			}

			if (m_is_date_query_pending && is_connected) {
				m_is_date_query_pending = false;
				if (on_date_set_event != null) {
					on_date_set_event(DateTime.UtcNow);
				}
			}
		}
	}

	#endregion

	#region Member Variables

	public const string OFFLINE_SETTING = "BOA_OFFLINE";

	private static NetworkStateMonitor s_monitor = null;
	private static Action<bool> s_on_connected_event;

	#endregion

	#region Events

	public static event Action<bool> OnConnectedEvent
	{
		add {
			s_on_connected_event += value;
			start_monitor();
		}
		remove {
			s_on_connected_event -= value;
		}
	}

	public static event Action<DateTime> on_date_set_event;

	#endregion

	#region Properties

	public static bool isConnected
	{
		get {
			string offline = Environment.GetEnvironmentVariable(OFFLINE_SETTING);
			return !(offline == "1" || string.Equals(offline, "true", StringComparison.OrdinalIgnoreCase));
		}
	}

	#endregion

	#region Interface

	public static void query_network_date()
	{
		if (!isConnected) {
			return;
		}

		start_monitor();
		s_monitor.m_is_date_query_pending = true;
	}

	public static void stop()
	{
		if (s_monitor != null) {
			UnityEngine.Object.Destroy(s_monitor.gameObject);
		}
		s_monitor = null;
	}

	#endregion

	#region Internal

	private static void start_monitor()
	{
		if (s_monitor != null) {
			return;
		}

		GameObject monitor_go = new GameObject("NetworkStateMonitor");
		UnityEngine.Object.DontDestroyOnLoad(monitor_go);
		s_monitor = monitor_go.AddComponent<NetworkStateMonitor>();
		s_monitor.m_was_connected = isConnected;
	}

	#endregion
}
