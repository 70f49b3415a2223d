// Stand-in for the Unity engine: Application. persistentDataPath is the folder named by the environment variable
// BOA_PERSISTENT_DATA_PATH, else ~/.boa; the platform is Android, outside the editor; there are no scenes to load
// (LoadLevel records the name and completes); Quit ends the player loop.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stack_trace, LogType type);

		public const string PERSISTENT_DATA_PATH_SETTING = "BOA_PERSISTENT_DATA_PATH";

		public static event LogCallback logMessageReceived;
		static LogCallback s_log_callback;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; private set; } = "";
		public static string lastOpenedURL { get; private set; }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable(PERSISTENT_DATA_PATH_SETTING);
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".boa");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Assets"); } }

		public static void Quit() { PlayerLoop.request_quit(); }
		/// <summary>
		/// Unity opens the address in the browser; here it is only stored in lastOpenedURL.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; }
		/// <summary>
		/// Unity saves a screenshot to the file; here nothing is written.
		/// </summary>
		public static void CaptureScreenshot(string filename, int supersize) { }
		public static void RegisterLogCallback(LogCallback handler) { s_log_callback = handler; }

		public static void LoadLevel(int index) { loadedLevelName = index.ToString(); }
		public static void LoadLevel(string name) { loadedLevelName = name; }
		public static AsyncOperation LoadLevelAsync(string name)
		{
			loadedLevelName = name;
			// The operation returned is already done, unlike Unity, where a level load finishes on
			// a later frame.
			return new AsyncOperation();
		}

		internal static void raise_log(string condition, string stack_trace, LogType type)
		{
			if (s_log_callback != null) s_log_callback(condition, stack_trace, type);
			if (logMessageReceived != null) logMessageReceived(condition, stack_trace, type);
		}
	}
}
