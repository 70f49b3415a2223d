// Stand-in for the Unity engine: ScriptableObject, SystemInfo, WWW (no network here: a request ends at once with an error),
// PlayerPrefs (kept in a file under persistentDataPath) and Event (IMGUI's current event).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.apply_defaults(instance);
			return instance;
		}
	}

	public static class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
	}

	public sealed class WWW : IDisposable
	{
		public WWW(string url) { this.url = url; }
		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public string error { get { return "No network in the stand-in: " + url; } }
		public Texture2D texture { get { return null; } }
		public void Dispose() { }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_values;

		static string file_path { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> values
		{
			get
			{
				if (s_values == null)
				{
					s_values = File.Exists(file_path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file_path)) : new Dictionary<string, string>();
				}
				return s_values;
			}
		}

		public static void DeleteAll() { values.Clear(); Save(); }
		public static void Save() { File.WriteAllText(file_path, JsonSerializer.Serialize(values)); }

		internal static void reset() { s_values = null; }
	}

	public class Event
	{
		public static Event current { get; } = new Event();
		/// <summary>
		/// Unity gives this in GUI coordinates, with y measured down from the top of the screen,
		/// while here it is Input.mousePosition unchanged, with y measured up from the bottom.
		/// </summary>
		public Vector2 mousePosition { get { return Input.mousePosition; } }
	}
}
