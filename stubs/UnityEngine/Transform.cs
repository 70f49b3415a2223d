// Stand-in for the Unity engine: Transform, a hierarchy whose position, rotation and scale compose through its parents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Each transform stores only its local position, rotation and scale; world values are derived
	/// on every read by composing through the parent chain, and the world setters convert back into
	/// the parent's space. SetParent records the world pose and the subtree's active states before
	/// relinking, so that it can restore the world pose when asked and pass the old states to
	/// GameObject.apply_activation_changes.
	/// </summary>
	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform m_parent;
		[NonSerialized] internal readonly List<Transform> m_children = new List<Transform>();
		[NonSerialized] Vector3 m_local_position = Vector3.zero;
		[NonSerialized] Quaternion m_local_rotation = Quaternion.identity;
		[NonSerialized] Vector3 m_local_scale = Vector3.one;

		internal Transform() { }

		#region Local and world values
		public Vector3 localPosition { get { return m_local_position; } set { m_local_position = value; hasChanged = true; } }
		public Quaternion localRotation { get { return m_local_rotation; } set { m_local_rotation = value; hasChanged = true; } }
		public Vector3 localScale { get { return m_local_scale; } set { m_local_scale = value; hasChanged = true; } }
		public bool hasChanged { get; set; }

		public Vector3 position
		{
			get { return m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position); }
			set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale
		{
			get { return m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = m_local_position + m_local_rotation * Vector3.Scale(m_local_scale, point);
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}


		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 in_parent = m_parent == null ? point : m_parent.InverseTransformPoint(point);
			Vector3 unrotated = Quaternion.Inverse(m_local_rotation) * (in_parent - m_local_position);
			return new Vector3(divide(unrotated.x, m_local_scale.x), divide(unrotated.y, m_local_scale.y), divide(unrotated.z, m_local_scale.z));
		}

		static float divide(float value, float scale) { return scale == 0f ? 0f : value / scale; }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

		public void Rotate(Vector3 euler_angles) { Rotate(euler_angles, Space.Self); }
		public void Rotate(Vector3 euler_angles, Space relative_to)
		{
			Quaternion delta = Quaternion.Euler(euler_angles);
			if (relative_to == Space.Self) localRotation = m_local_rotation * delta;
			else rotation = delta * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		#endregion

		#region Hierarchy
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToList().GetEnumerator(); }

		public Transform Find(string name)
		{
			Transform current = this;
			foreach (string part in name.Split('/'))
			{
				current = current.m_children.FirstOrDefault(c => c.gameObject.name == part);
				if (current == null) return null;
			}
			return current;
		}



		public void SetParent(Transform new_parent, bool world_position_stays)
		{
			if (m_parent == new_parent) return;
			Vector3 world_position = position;
			Quaternion world_rotation = rotation;
			Vector3 world_scale = lossyScale;
			List<GameObject> subtree = gameObject.hierarchy();
			List<bool> was_active = subtree.Select(go => go.activeInHierarchy).ToList();
			if (m_parent != null) m_parent.m_children.Remove(this);
			m_parent = new_parent;
			if (new_parent != null) new_parent.m_children.Add(this);
			if (world_position_stays)
			{
				position = world_position;
				rotation = world_rotation;
				Vector3 parent_scale = new_parent == null ? Vector3.one : new_parent.lossyScale;
				localScale = new Vector3(divide(world_scale.x, parent_scale.x), divide(world_scale.y, parent_scale.y), divide(world_scale.z, parent_scale.z));
			}
			GameObject.apply_activation_changes(subtree, was_active);
		}
		#endregion
	}
}
