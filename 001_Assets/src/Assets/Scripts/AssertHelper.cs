using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;

public static class AssertHelper {
	private static List<string> s_unique_keys = new List<string>();

	#pragma warning disable 0219
	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void assert_unique_key(string key, UnityEngine.Object context) {
		#if UNITY_EDITOR || DEBUG
		s_unique_keys.Add(key);
		#endif
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void assert_dictionary<T, U>(T dictionary_key, Dictionary<T, U> dictionary, UnityEngine.Object context) {
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void assert_unique_array<T>(T[] array, UnityEngine.Object context) {
	}

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void assert_spawner(string save_key_base, WorldObjectBase world_object, UnityEngine.Object context) {
	}

	[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
	public static void assert_spawner(string save_key_base, string unique_id, UnityEngine.Object context) {
	}

	[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
	public static void assert_world_object(WorldObjectBase world_object, UnityEngine.Object context) {
	}

	#pragma warning restore 0219
}
