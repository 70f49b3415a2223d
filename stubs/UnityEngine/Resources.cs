// Stand-in for the Unity engine: Resources. Load returns what the host registered under a path (Register exists only in the
// stand-in: the start and tests register the prefabs and assets that a build's Resources folder would hold); a missing
// Texture2D, Sprite, Material, AudioClip or Font is a blank placeholder; a missing prefab or other asset is null, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
		static readonly Type[] s_placeholder_types = { typeof(Texture2D), typeof(Texture), typeof(Sprite), typeof(Material), typeof(AudioClip), typeof(Font) };

		// Registers an asset under its path. A GameObject registered here is a prefab: out of the scene, never awake nor updated;
		// the components added to it afterwards are the prefab's, and Instantiate brings copies into the scene.
		public static void Register(string path, Object asset)
		{
			GameObject go = asset as GameObject;
			if (go == null && asset is Component) go = ((Component)asset).gameObject;
			if (go != null) go.m_is_asset = true;
			s_registered[path] = asset;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type system_type)
		{
			Object asset;
			if (s_registered.TryGetValue(path, out asset) && asset != null)
			{
				if (system_type.IsInstanceOfType(asset)) return asset;
				GameObject go = asset as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(system_type)) return go.GetComponent(system_type);
				return null;
			}
			if (Array.IndexOf(s_placeholder_types, system_type) < 0) return null;
			Object placeholder = (Object)Activator.CreateInstance(system_type == typeof(Texture) ? typeof(Texture2D) : system_type, true);
			placeholder.name = path.Substring(path.LastIndexOf('/') + 1);
			s_registered[path] = placeholder;
			return placeholder;
		}

		public static void UnloadAsset(Object asset_to_unload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void reset() { s_registered.Clear(); }
	}
}
