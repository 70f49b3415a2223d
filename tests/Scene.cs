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
/// A fresh run of the game for a test, with its own persistentDataPath, booted from the start's Host, and the player's first
/// steps on the map.
/// </summary>
public static class Scene
{
	/// <summary>
	/// A new run, as a new start of the app would be: every object destroyed, time and input reset, the game's static state back
	/// to its initial values (as Unity's domain reload leaves it), and persistentDataPath pointed at a new empty folder.
	/// </summary>
	public static string reset()
	{
		// A new folder for each reset means no file from an earlier run is read.
		string path = Path.Combine(Path.GetTempPath(), "boa-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		// The path is set before the restart, so the run that follows uses it.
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

	// What each static auto-property held at the first reset, before the game ran: its initializer's value or its default.
	static readonly Dictionary<FieldInfo, object> s_initial_values = new Dictionary<FieldInfo, object>();

	// A new run starts with no handlers on the game's static events (its scripts subscribe for the app's lifetime), its static
	// auto-properties at their initial values (a collection new and empty), and with the save state not yet loaded: the first
	// read loads it from the run's own folder.
	static void reset_statics(Assembly assembly)
	{
		// Static fields of open generic types cannot be read or set, so those types are skipped.
		foreach (Type type in assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				// Readonly statics are skipped; setting them through reflection can throw.
				if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly)
				{
					field.SetValue(null, initial_handlers(field));
				}
				// Static auto-properties (LevelCelebration.IsPlaying, the popups' Pending flags, GCCloudSaveManager.header...) start again.
				else if (field.Name.EndsWith(">k__BackingField") && !field.IsInitOnly)
				{
					// Values are captured at the first reset only, which must come before the game
					// runs.
					if (!s_initial_values.ContainsKey(field)) s_initial_values[field] = field.GetValue(null);
					object value = s_initial_values[field];
					// A collection is replaced by a new empty one of the same type so nothing
					// carries over; that type needs a parameterless constructor. Strings and
					// arrays are kept as they were.
					field.SetValue(null, value is System.Collections.IEnumerable && !(value is string) && !(value is Array) ? Activator.CreateInstance(value.GetType()) : value);
				}
			}
		}
		// Clearing the flag forces the next read to load from the run's folder. This throws if the
		// field is missing.
		typeof(SaveSystem).GetField("s_is_loaded", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
	}

	// What the field's own initializer put there stays (e.g. GCFacebookManager's `= delegate { }`, made by the static constructor),
	// as a domain reload leaves it; every handler added since is dropped.
	static Delegate initial_handlers(FieldInfo field)
	{
		Delegate value = field.GetValue(null) as Delegate;
		// A null field means no handler is attached; it stays null.
		if (value == null) return null;
		// Only handlers created in a static constructor are kept. Combine with an empty array
		// returns null.
		return Delegate.Combine(value.GetInvocationList().Where(d => d.Method.Name.Contains("<.cctor>")).ToArray());
	}

	/// <summary>
	/// The boot scene of the start, then frames until Main.Start has run to its end.
	/// </summary>
	public static Main boot()
	{
		Main main = Host.build_boot_scene();
		// Three frames let Main.Start run to its end.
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
	/// A tap on Play on the login screen, then frames until the world map has loaded.
	/// </summary>
	public static ScreenMap open_map()
	{
		ScreenManager screens = MonoBehaviourSingleton<ScreenManager>.Instance;
		screens.get<ScreenLogin>().on_play_click();
		PlayerLoop.RunUntil(() => screens.is_instantiated<ScreenMap>() && screens.get<ScreenMap>().IsShowing && !ScreenMap.IsLoading, 600);
		PlayerLoop.Run(5);
		return screens.get<ScreenMap>();
	}

	/// <summary>
	/// A tap on the map's pin of a level, as a player taps it: the map opened from the login screen, and the popups it shows
	/// first (the story, pending popups) closed with the back key.
	/// </summary>
	public static void tap_pin(int index)
	{
		ScreenMap map = open_map();
		// Back is pressed at most 100 times, 30 frames apart, so a popup that never closes cannot
		// hang the test.
		for (int i = 0; i < 100 && MonoBehaviourSingleton<PopupManager>.Instance.is_any_active(); i++)
		{
			Input.QueueKey(KeyCode.Escape);
			PlayerLoop.Run(30);
		}
		// First throws if no map widget has a pin for this index.
		map.GetComponentsInChildren<WidgetMap>().Select(m => m.get_pip(index)).First(p => p != null).on_click();
		PlayerLoop.Run(2);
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
		// The handler is removed in Dispose, which xUnit calls after each test.
		Application.logMessageReceived += on_log;
	}

	public virtual void Dispose()
	{
		Application.logMessageReceived -= on_log;
	}

	void on_log(string condition, string stack_trace, LogType type)
	{
		// Warnings and plain logs are not collected.
		if (type == LogType.Exception || type == LogType.Error) m_errors.Add(condition + "\n" + stack_trace);
	}
}
