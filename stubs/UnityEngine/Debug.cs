// Stand-in for the Unity engine: Debug writes to the console with its level and hands each message to the log callbacks;
// this is a debug build.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static bool s_in_callback;

		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { write(LogType.Log, message, null); }
		/// <summary>
		/// The context is ignored here; Unity links the message to that object in the console.
		/// </summary>
		public static void Log(object message, Object context) { write(LogType.Log, message, null); }
		public static void LogWarning(object message) { write(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { write(LogType.Warning, message, null); }
		public static void LogError(object message) { write(LogType.Error, message, null); }
		public static void LogFormat(string format, params object[] args) { write(LogType.Log, string.Format(format, args), null); }
		public static void LogException(Exception exception) { LogException(exception, null); }
		public static void LogException(Exception exception, Object context)
		{
			write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
		}

		/// <summary>
		/// Unity draws these in the Scene view; here they do nothing.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }

		static void write(LogType type, object message, string stack_trace)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine("[" + type + "] " + text + (stack_trace != null ? Environment.NewLine + stack_trace : ""));
			if (s_in_callback) return;
			s_in_callback = true;
			try
			{
				Application.raise_log(text, stack_trace ?? "", type);
			}
			finally
			{
				s_in_callback = false;
			}
		}
	}
}
