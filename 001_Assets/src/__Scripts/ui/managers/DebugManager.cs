using System;
using UnityEngine;

/// <summary>
/// The studio logger: passes the host's log on through OnLogEvent, for the messages
/// at or above LogLevel.
/// </summary>
public static class DebugManager
{
	#region Events

	public static event Action<LogLevel, string> OnLogEvent;

	#endregion

	#region Properties

	/// <summary>
	/// The lowest level passed on. Debug builds lower it to Verbose.
	/// </summary>
	public static LogLevel LogLevel { get; set; }

	#endregion

	#region Methods

	static DebugManager()
	{
		LogLevel = LogLevel.Error;
		Application.logMessageReceived += handle_log;
	}

	private static void handle_log(string message, string stack_trace, LogType log_type)
	{
		LogLevel log_level = get_log_level(log_type);
		if (log_level < LogLevel || OnLogEvent == null)
		{
			return;
		}

		OnLogEvent(log_level, message);
	}

	private static LogLevel get_log_level(LogType log_type)
	{
		switch (log_type)
		{
			case LogType.Exception:
				return LogLevel.EXCEPTION;
			case LogType.Error:
			case LogType.Assert:
				return LogLevel.Error;
			case LogType.Warning:
				return LogLevel.Warning;
		}

		return LogLevel.Verbose;
	}

	#endregion
}
