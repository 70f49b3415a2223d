// Stand-in for the studio's metrics SDK: one analytics event as the game builds it, an event name with up to
// two category types and optional extra data. The constructors map their type arguments in order to
// PrimaryType and SecondaryType; the game never passes a tertiary type or an event value.
using System.Collections.Generic;

public class MetricEventData
{
	#region Properties

	public string EventName { get; private set; }
	public string PrimaryType { get; private set; }
	public string SecondaryType { get; private set; }
	public Dictionary<string, string> AdditionalData { get; private set; }

	// None of the constructors takes a tertiary type or an event value.
	public string TertiaryType { get { return null; } }
	public bool HasEventValue { get { return false; } }
	public string ValueToString { get { return string.Empty; } }

	#endregion

	public MetricEventData(string event_name, string primary_type)
		: this(event_name, primary_type, null, null)
	{
	}

	public MetricEventData(string event_name, string primary_type, string secondary_type)
		: this(event_name, primary_type, secondary_type, null)
	{
	}

	public MetricEventData(string event_name, string primary_type, Dictionary<string, string> additional_data)
		: this(event_name, primary_type, null, additional_data)
	{
	}

	public MetricEventData(string event_name, string primary_type, string secondary_type, Dictionary<string, string> additional_data)
	{
		EventName = event_name;
		PrimaryType = primary_type;
		SecondaryType = secondary_type;
		AdditionalData = additional_data;
	}
}
