// Stand-in for the Unity engine: Transform, a hierarchy whose position, rotation and scale compose through its parents.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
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
		public Vector3 localEulerAngles { get { return m_local_rotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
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

		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 local = m_local_position + m_local_rotation * Vector3.Scale(m_local_scale, point);
			return m_parent == null ? local : m_parent.TransformPoint(local);
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 in_parent = m_parent == null ? point : m_parent.InverseTransformPoint(point);
			Vector3 unrotated = Quaternion.Inverse(m_local_rotation) * (in_parent - m_local_position);
			return new Vector3(divide(unrotated.x, m_local_scale.x), divide(unrotated.y, m_local_scale.y), divide(unrotated.z, m_local_scale.z));
		}

		static float divide(float value, float scale) { return scale == 0f ? 0f : value / scale; }

		public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
		public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }
		public Vector3 TransformVector(Vector3 vector) { return TransformPoint(vector) - TransformPoint(Vector3.zero); }
		public Vector3 InverseTransformVector(Vector3 vector) { return InverseTransformPoint(vector) - InverseTransformPoint(Vector3.zero); }

		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate(Vector3 translation, Space relative_to)
		{
			position += relative_to == Space.World ? translation : TransformDirection(translation);
		}
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public void Rotate(Vector3 euler_angles) { Rotate(euler_angles, Space.Self); }
		public void Rotate(Vector3 euler_angles, Space relative_to)
		{
			Quaternion delta = Quaternion.Euler(euler_angles);
			if (relative_to == Space.Self) localRotation = m_local_rotation * delta;
			else rotation = delta * rotation;
		}
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relative_to)
		{
			Quaternion delta = Quaternion.AngleAxis(angle, axis);
			if (relative_to == Space.Self) localRotation = m_local_rotation * delta;
			else rotation = delta * rotation;
		}

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion delta = Quaternion.AngleAxis(angle, axis);
			position = point + delta * (position - point);
			rotation = delta * rotation;
		}

		public void LookAt(Vector3 world_position) { rotation = Quaternion.LookRotation(world_position - position); }
		public void LookAt(Transform target) { LookAt(target.position); }
		#endregion

		#region Hierarchy
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public Transform root { get { return m_parent == null ? this : m_parent.root; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }
		public IEnumerator GetEnumerator() { return m_children.ToList().GetEnumerator(); }
		public bool IsChildOf(Transform parent) { for (Transform t = this; t != null; t = t.m_parent) { if (t == parent) return true; } return false; }
		public int GetSiblingIndex() { return m_parent == null ? 0 : m_parent.m_children.IndexOf(this); }
		public void SetSiblingIndex(int index) { if (m_parent == null) return; m_parent.m_children.Remove(this); m_parent.m_children.Insert(Mathf.Clamp(index, 0, m_parent.m_children.Count), this); }
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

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

		public Transform FindChild(string name) { return Find(name); }

		public void DetachChildren() { foreach (Transform child in m_children.ToList()) child.SetParent(null, true); }

		public void SetParent(Transform new_parent) { SetParent(new_parent, true); }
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
