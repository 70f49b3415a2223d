// Stand-in for the studio's metrics SDK (Leanplum analytics behind Metrics). There is no analytics server here:
// tracked events are kept in memory in the order they arrive, each with a copy of the global event data set at
// that moment, and can be read back with get_tracked_events. As the SDK did, it honours the LEANPLUM_* A/B
// variables: nothing is kept while metrics are disabled, nor events whose name is listed as disabled.
using System;
using System.Collections.Generic;

public static class Metrics
{
	#region Nested Types

	public class TrackedEvent
	{
		public MetricEventData Data { get; private set; }
		public Dictionary<string, string> GlobalData { get; private set; }

		public TrackedEvent(MetricEventData data, Dictionary<string, string> global_data)
		{
			Data = data;
			GlobalData = global_data;
		}
	}

	#endregion

	#region Member Variables

	private static Dictionary<string, string> s_global_event_data = new Dictionary<string, string>();
	private static List<TrackedEvent> s_tracked_events = new List<TrackedEvent>();

	#endregion

	#region Interface

	// The SDK tagged its server session with these; there is no server here.
	public static void initialize(string advertiser_id, bool is_first_session, bool is_debug_build)
	{
	}

	public static void add_global_event_data(string key, string value)
	{
		s_global_event_data[key] = value;
	}

	public static void track_event(MetricEventData data)
	{
		if (data == null || !ABVariables.LEANPLUM_METRICS_ENABLED.Value) {
			return;
		}

		string[] disabled_events = ABVariables.LEANPLUM_DISABLED_EVENTS.Value.Split(new char[] { ',', ';', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string disabled_event in disabled_events) {
			if (disabled_event.Trim() == data.EventName) {
				return;
			}
		}

		s_tracked_events.Add(new TrackedEvent(data, new Dictionary<string, string>(s_global_event_data)));
	}

	// What has been tracked so far, oldest first.
	public static List<TrackedEvent> get_tracked_events()
	{
		return new List<TrackedEvent>(s_tracked_events);
	}

	#endregion
}
