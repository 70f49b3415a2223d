using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine and the game keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds what a scene or a prefab would hold for a test: a fresh run of the game with its own persistentDataPath, objects with
/// their components and inspector values (through the start's Host), and prefabs registered with Resources.
/// </summary>
public static class Scene
{
	/// <summary>
	/// A new run, as a new start of the app would be: every object destroyed, time and input reset, the game's static state back
	/// to its initial values (as Unity's domain reload leaves it), and persistentDataPath pointed at a new empty folder.
	/// </summary>
	public static string reset()
	{
		string path = Path.Combine(Path.GetTempPath(), "boa-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		Environment.SetEnvironmentVariable(Application.PERSISTENT_DATA_PATH_SETTING, path);
		restart();
		return path;
	}

	/// <summary>
	/// Restarts the app on the same persistentDataPath: what was saved stays, everything else starts afresh.
	/// </summary>
	public static void restart()
	{
		PlayerLoop.Reset();
		reset_statics(typeof(Main).Assembly);
	}

	// A new run starts with no handlers on the game's static events (its scripts subscribe for the app's lifetime), its static
	// auto-properties at their defaults, and with the save state not yet loaded: the first read loads it from the run's own folder.
	static void reset_statics(Assembly assembly)
	{
		foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly)
				{
					field.SetValue(null, initial_handlers(field));
				}
				// Static auto-properties (LevelCelebration.IsPlaying, the popups' Pending flags...) start at their default again.
				else if (field.Name.EndsWith(">k__BackingField") && !field.IsInitOnly)
				{
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
			}
		}
		typeof(SaveSystem).GetField("s_is_loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	// What the field's own initializer put there stays (e.g. GCFacebookManager's `= delegate { }`, made by the static constructor),
	// as a domain reload leaves it; every handler added since is dropped.
	static Delegate initial_handlers(FieldInfo field)
	{
		Delegate value = field.GetValue(null) as Delegate;
		if (value == null) return null;
		return Delegate.Combine(value.GetInvocationList().Where(d => d.Method.Name.Contains("<.cctor>")).ToArray());
	}

	/// <summary>
	/// The boot scene of the start, then frames until Main.Start has run to its end.
	/// </summary>
	public static Main boot()
	{
		Main main = Host.build_boot_scene();
		PlayerLoop.Run(3);
		return main;
	}

	/// <summary>
	/// The boot, for a player who has read every tutorial (the debug build's TutorialManager marks them so): for tests of play
	/// that is not about the tutorials, which a new player's first levels show.
	/// </summary>
	public static Main boot_tutorials_read()
	{
		Main main = boot();
		MonoBehaviourSingleton<TutorialManager>.Instance.debug_toggle_all_tutorials(true, false);
		return main;
	}

	/// <summary>
	/// A new object in the scene with a plain component (no placeholders) whose serialized fields are then set from JSON.
	/// </summary>
	public static T create<T>(string name, string json = null, Transform parent = null) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return add<T>(go, json);
	}

	public static T add<T>(GameObject go, string json = null) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null) component = go.AddComponent<T>();
		if (json != null) JsonUtility.FromJsonOverwrite(json, component);
		return component;
	}

	/// <summary>
	/// A prefab registered under a Resources path: out of the scene until it is instantiated.
	/// </summary>
	public static GameObject prefab(string path, string name = null)
	{
		GameObject go = new GameObject(name ?? path.Substring(path.LastIndexOf('/') + 1));
		Resources.Register(path, go);
		return go;
	}

	/// <summary>
	/// Main, with its recycling bin, for scenes that do not boot: Main.Awake holds the world paused until the boot (Main.Start)
	/// ends, so Main is disabled (no Start) and the world unpaused.
	/// </summary>
	public static Main main(out Transform recycling_bin)
	{
		recycling_bin = new GameObject("RecyclingBin").transform;
		GameObject main_object = new GameObject("Main");
		main_object.SetActive(false);
		Main main = add<Main>(main_object, "{\"m_recycling_bin\":" + Host.reference(recycling_bin) + "}");
		main.enabled = false;
		main_object.SetActive(true);
		Main.unpause_world(main);
		return main;
	}
}

/// <summary>
/// A test that fails on any error or exception its run logs (Debug.LogError, an exception in a message): m_errors holds them.
/// </summary>
public abstract class LoggedTest : IDisposable
{
	protected readonly List<string> m_errors = new List<string>();

	protected LoggedTest()
	{
		Application.logMessageReceived += on_log;
	}

	public virtual void Dispose()
	{
		Application.logMessageReceived -= on_log;
	}

	void on_log(string condition, string stack_trace, LogType type)
	{
		if (type == LogType.Exception || type == LogType.Error) m_errors.Add(condition + "\n" + stack_trace);
	}
}
