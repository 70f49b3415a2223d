// Stand-in for the Unity engine: UnityEngine.Object, the base of every engine object (names, instance ids,
// Unity's null for destroyed objects, Destroy at the end of the frame, Instantiate as a deep clone, Find*).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int s_next_instance_id;
		internal static readonly SortedDictionary<int, Object> s_live = new SortedDictionary<int, Object>();
		static readonly List<KeyValuePair<float, Object>> s_timed_destroys = new List<KeyValuePair<float, Object>>();
		static readonly List<Object> s_pending_destroys = new List<Object>();

		[NonSerialized] internal int m_instance_id;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] string m_name = "";

		public Object()
		{
			m_instance_id = ++s_next_instance_id;
			s_live[m_instance_id] = this;
		}

		public virtual string name { get { return m_name; } set { m_name = value ?? ""; } }
		public int GetInstanceID() { return m_instance_id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return m_instance_id; }
		public override bool Equals(object other)
		{
			Object obj = other as Object;
			if (obj == null && other != null && !(other is Object)) return false;
			return compare(this, obj);
		}

		static bool compare(Object lhs, Object rhs)
		{
			bool lhs_null = (object)lhs == null || lhs.m_destroyed;
			bool rhs_null = (object)rhs == null || rhs.m_destroyed;
			if (lhs_null && rhs_null) return true;
			if (lhs_null || rhs_null) return false;
			return lhs.m_instance_id == rhs.m_instance_id;
		}

		public static bool operator ==(Object x, Object y) { return compare(x, y); }
		public static bool operator !=(Object x, Object y) { return !compare(x, y); }
		public static implicit operator bool(Object exists) { return !compare(exists, null); }

		internal static Object find_instance(int id)
		{
			Object obj;
			return s_live.TryGetValue(id, out obj) && !obj.m_destroyed ? obj : null;
		}

		#region Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			if (t > 0f) { s_timed_destroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj)); return; }
			if (!s_pending_destroys.Contains(obj)) s_pending_destroys.Add(obj);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allow_destroying_assets)
		{
			if (obj == null) return;
			obj.destroy_now();
		}

		public static void DontDestroyOnLoad(Object target) { }

		internal virtual void destroy_now() { mark_destroyed(); }

		internal void mark_destroyed()
		{
			m_destroyed = true;
			s_live.Remove(m_instance_id);
		}

		// The end of the frame: what Destroy asked for, and the delayed destroys whose time has come.
		internal static void process_destroys()
		{
			for (int i = s_timed_destroys.Count - 1; i >= 0; i--)
			{
				if (s_timed_destroys[i].Key <= Time.time)
				{
					Object obj = s_timed_destroys[i].Value;
					s_timed_destroys.RemoveAt(i);
					if (obj != null && !s_pending_destroys.Contains(obj)) s_pending_destroys.Add(obj);
				}
			}
			while (s_pending_destroys.Count > 0)
			{
				Object obj = s_pending_destroys[0];
				s_pending_destroys.RemoveAt(0);
				if (obj != null) obj.destroy_now();
			}
		}

		internal static void reset_all()
		{
			s_timed_destroys.Clear();
			s_pending_destroys.Clear();
			// A new run, as a new process: every object is gone, and no script hears of it.
			foreach (Object obj in s_live.Values.ToList()) obj.mark_destroyed();
			s_live.Clear();
		}
		#endregion

		#region Find
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return find_objects(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return find_objects(typeof(T)).Cast<T>().ToArray(); }
		// An array of the type asked for, as Unity's: `FindObjectsOfType(typeof(GameObject)) as GameObject[]` works.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = find_objects(type).ToList();
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		// Live objects of a type, in creation order: components on active objects of the scene, and
		// objects that are not components (assets, scriptable objects).
		static IEnumerable<Object> find_objects(Type type)
		{
			foreach (Object obj in s_live.Values.ToList())
			{
				if (obj.m_destroyed || !type.IsInstanceOfType(obj)) continue;
				Component component = obj as Component;
				GameObject go = obj as GameObject;
				if (component != null)
				{
					if (!component.gameObject.activeInHierarchy) continue;
				}
				else if (go != null && !go.activeInHierarchy) continue;
				yield return obj;
			}
		}
		#endregion

		#region Instantiate
		public static Object Instantiate(Object original) { return Serialization.instantiate(original, null, null, null, false); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		#endregion
	}
}
