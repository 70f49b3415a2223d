// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour, with the life cycle of a script
// (Awake once its object is active, OnEnable/OnDisable, Start before its first Update, OnDestroy) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_game_object;

		public GameObject gameObject { get { return m_game_object; } }
		public Transform transform { get { return m_game_object == null ? null : m_game_object.transform; } }
		public override string name { get { return m_game_object == null ? base.name : m_game_object.name; } set { if (m_game_object != null) m_game_object.name = value; } }
		public string tag { get { return m_game_object.tag; } set { m_game_object.tag = value; } }
		public bool CompareTag(string tag) { return m_game_object.tag == tag; }

		// Unity 4's shortcuts to the object's components.
		public Collider collider { get { return m_game_object.collider; } }
		public Collider2D collider2D { get { return m_game_object.collider2D; } }
		public Rigidbody2D rigidbody2D { get { return m_game_object.rigidbody2D; } }

		public T GetComponent<T>() { return m_game_object.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_game_object.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_game_object.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool include_inactive) { return m_game_object.GetComponentInChildren<T>(include_inactive); }
		public T[] GetComponentsInChildren<T>() { return m_game_object.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool include_inactive) { return m_game_object.GetComponentsInChildren<T>(include_inactive); }
		public T GetComponentInParent<T>() { return m_game_object.GetComponentInParent<T>(); }

		public void SendMessage(string method_name, object value, SendMessageOptions options) { m_game_object.SendMessage(method_name, value, options); }
		public void BroadcastMessage(string method_name, SendMessageOptions options) { m_game_object.BroadcastMessage(method_name, options); }

		// Life-cycle hooks the GameObject calls; engine components have none, scripts override them.
		internal virtual void on_object_activated() { }
		internal virtual void on_object_deactivated() { }
		internal virtual void destroy_component(bool was_active) { mark_destroyed(); }

		internal override void destroy_now()
		{
			if (m_destroyed) return;
			// Destroying a Transform here destroys its whole object, unlike Unity, which refuses
			// to destroy a Transform and logs an error.
			if (this is Transform) { m_game_object.destroy_now(); return; }
			destroy_component(m_game_object.activeInHierarchy);
			m_game_object.m_components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				on_enabled_changed();
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_game_object != null && m_game_object.activeInHierarchy; } }

		internal virtual void on_enabled_changed() { }
		internal void set_enabled_silently(bool value) { m_enabled = value; }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal bool m_start_pending;


		internal override void on_object_activated()
		{
			if (!m_awoken)
			{
				m_awoken = true;
				PlayerLoop.register(this);
				Messages.send(this, "Awake", null);
				if (m_destroyed || !m_game_object.activeInHierarchy) return;
			}
			if (enabled) become_enabled();
		}

		internal override void on_object_deactivated()
		{
			if (enabled && m_awoken) Messages.send(this, "OnDisable", null);
			Coroutines.stop_all(this);
		}

		internal override void on_enabled_changed()
		{
			if (!m_awoken || m_destroyed || !m_game_object.activeInHierarchy) return;
			if (enabled) become_enabled();
			else Messages.send(this, "OnDisable", null);
		}

		void become_enabled()
		{
			if (!m_started) m_start_pending = true;
			Messages.send(this, "OnEnable", null);
		}

		internal override void destroy_component(bool was_active)
		{
			if (was_active && enabled && m_awoken) Messages.send(this, "OnDisable", null);
			if (m_awoken) Messages.send(this, "OnDestroy", null);
			Coroutines.stop_all(this);
			mark_destroyed();
		}

		#region Coroutines
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.start(this, routine); }
		public void StopAllCoroutines() { Coroutines.stop_all(this); }
		#endregion

	}
}
