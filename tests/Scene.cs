using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds what a scene or a prefab would hold for a test: a fresh engine with its own persistentDataPath, objects with their
/// components and inspector values, and prefabs registered with Resources.
/// </summary>
public static class Scene
{
	/// <summary>
	/// Destroys every object, resets time and input, and points persistentDataPath at a new empty folder.
	/// </summary>
	public static string reset()
	{
		string path = Path.Combine(Path.GetTempPath(), "boa-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		Environment.SetEnvironmentVariable(Application.PERSISTENT_DATA_PATH_SETTING, path);
		PlayerLoop.Reset();
		return path;
	}

	/// <summary>
	/// A new object in the scene with a component whose serialized fields are set from JSON, as the inspector would.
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
	/// A child object under a parent (for a prefab's parts).
	/// </summary>
	public static GameObject child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}
}
