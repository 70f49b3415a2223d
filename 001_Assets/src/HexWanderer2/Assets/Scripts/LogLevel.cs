/// <summary>
/// Severities rise with the value, so DebugManager drops levels below its own.
/// </summary>
public enum LogLevel
{
	Verbose		= 0,
	Warning		= 1,
	Error		= 2,
	EXCEPTION	= 3,
}
