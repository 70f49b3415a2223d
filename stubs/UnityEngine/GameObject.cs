// Stand-in for the Unity engine: GameObject, its components, activation (Awake, OnEnable, OnDisable as Unity calls them),
// layers, tags, messages, and destruction with its children.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> m_components = new List<Component>();
		[NonSerialized] internal bool m_active_self = true;
		[NonSerialized] internal bool m_is_asset;
		[NonSerialized] Transform m_transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_transform = new Transform();
			m_transform.m_game_object = this;
			m_components.Add(m_transform);
			foreach (Type type in components) AddComponent(type);
		}

		// Made by the cloner: a bare object with its Transform, which activates nothing yet.
		internal static GameObject create_bare(string name, bool active_self)
		{
			GameObject go = new GameObject(name);
			go.m_active_self = active_self;
			return go;
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any value is kept here, while Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, while Unity raises an error when the tag is not defined in
		/// the project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		// Unity 4's shortcuts to the object's components.
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
		public bool activeSelf { get { return m_active_self; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed || !m_active_self || m_is_asset) return false;
				Transform parent = m_transform.parent;
				return (object)parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		internal bool is_asset { get { return m_is_asset || ((object)m_transform.parent != null && m_transform.parent.gameObject.is_asset); } }

		#region Activation
		public void SetActive(bool value)
		{
			if (m_destroyed || m_active_self == value) return;
			List<GameObject> subtree = hierarchy();
			List<bool> was_active = subtree.Select(go => go.activeInHierarchy).ToList();
			m_active_self = value;
			apply_activation_changes(subtree, was_active);
		}

		// Every object whose activeInHierarchy changed gets its messages: Awake and OnEnable when it comes on, OnDisable and the end of
		// its coroutines when it goes off.
		internal static void apply_activation_changes(List<GameObject> subtree, List<bool> was_active)
		{
			for (int i = 0; i < subtree.Count; i++)
			{
				GameObject go = subtree[i];
				bool now_active = go.activeInHierarchy;
				if (now_active == was_active[i]) continue;
				foreach (Component component in go.m_components.ToList())
				{
					if (now_active) component.on_object_activated();
					else component.on_object_deactivated();
				}
			}
		}

		// This object and all its descendants, parents first.
		internal List<GameObject> hierarchy()
		{
			List<GameObject> result = new List<GameObject>();
			collect(result);
			return result;
		}

		void collect(List<GameObject> result)
		{
			result.Add(this);
			foreach (Transform child in m_transform.m_children.ToList()) child.gameObject.collect(result);
		}
		#endregion

		#region Components
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && GetComponent(required) == null) AddComponent(required);
				}
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.m_game_object = this;
			m_components.Add(component);
			Serialization.apply_defaults(component);
			if (activeInHierarchy) component.on_object_activated();
			return component;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c)); }
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type) { return m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool include_inactive) { return (T)(object)GetComponentInChildren(typeof(T), include_inactive); }
		public Component GetComponentInChildren(Type type, bool include_inactive) { return components_in_children(type, include_inactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool include_inactive) { return components_in_children(typeof(T), include_inactive).Cast<T>().ToArray(); }

		internal IEnumerable<Component> components_in_children(Type type, bool include_inactive)
		{
			foreach (GameObject go in hierarchy())
			{
				if (!include_inactive && !go.activeInHierarchy) continue;
				foreach (Component c in go.GetComponents(type)) yield return c;
			}
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type) { return GetComponentsInParent(type, false).FirstOrDefault(); }
		public Component[] GetComponentsInParent(Type type, bool include_inactive)
		{
			List<Component> result = new List<Component>();
			for (Transform t = m_transform; (object)t != null; t = t.parent)
			{
				if (!include_inactive && !t.gameObject.activeInHierarchy) continue;
				result.AddRange(t.gameObject.GetComponents(type));
			}
			return result.ToArray();
		}
		#endregion

		#region Messages
		public void SendMessage(string method_name) { SendMessage(method_name, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method_name, object value) { SendMessage(method_name, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method_name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component component in m_components.ToList())
			{
				if (component is MonoBehaviour && !component.m_destroyed) received |= Messages.send(component, method_name, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + method_name + " has no receiver!");
			}
		}

		public void BroadcastMessage(string method_name, SendMessageOptions options) { BroadcastMessage(method_name, null, options); }
		public void BroadcastMessage(string method_name, object parameter, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in hierarchy())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component component in go.m_components.ToList())
				{
					if (component is MonoBehaviour && !component.m_destroyed) received |= Messages.send(component, method_name, parameter);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("BroadcastMessage " + method_name + " has no receiver!");
			}
		}
		#endregion

		#region Find and destroy
		/// <summary>
		/// The name is compared whole, so a name with '/' matches only an object named exactly so,
		/// while Unity reads it as a path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name)
		{
			return s_live.Values.OfType<GameObject>().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
		}

		internal override void destroy_now()
		{
			if (m_destroyed) return;
			foreach (Transform child in m_transform.m_children.ToList()) child.gameObject.destroy_now();
			bool was_active = activeInHierarchy;
			foreach (Component component in m_components.ToList())
			{
				component.destroy_component(was_active);
			}
			if ((object)m_transform.m_parent != null) m_transform.m_parent.m_children.Remove(m_transform);
			m_transform.m_parent = null;
			mark_destroyed();
		}
		#endregion
	}
}
