// Stand-in for the Unity engine: Collider2D and its circle, box and edge shapes. A collider holds its shape in local
// space and gives it in world space (through its transform) to the Physics2D queries and contacts.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        bool m_is_trigger;
        Vector2 m_offset;

        public bool isTrigger { get { return m_is_trigger; } set { m_is_trigger = value; } }
        public Vector2 offset { get { return m_offset; } set { m_offset = value; } }

        // The body the collider moves with: one on its own object or on a parent.
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        // The world-space bounding box of the shape; empty while the collider does not take part, as in Unity.
        public Bounds bounds
        {
            get
            {
                if (!takes_part) { return new Bounds(); }
                Shape2D shape = world_shape();
                Vector2 min, max;
                shape.aabb(out min, out max);
                float z = transform.position.z;
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        internal bool takes_part { get { return !m_destroyed && enabled && gameObject != null && gameObject.activeInHierarchy; } }

        internal abstract Shape2D world_shape();

        internal Vector2 world_point(Vector2 local) { return transform.TransformPoint(new Vector3(local.x + m_offset.x, local.y + m_offset.y, 0f)); }
    }

    public class CircleCollider2D : Collider2D
    {
        float m_radius = 0.5f;

        public float radius { get { return m_radius; } set { m_radius = value; } }

        internal override Shape2D world_shape()
        {
            Vector3 scale = transform.lossyScale;
            float factor = Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            return Shape2D.circle(world_point(Vector2.zero), m_radius * factor);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_size = new Vector2(1f, 1f);

        public Vector2 size { get { return m_size; } set { m_size = value; } }

        internal override Shape2D world_shape()
        {
            float hx = m_size.x * 0.5f, hy = m_size.y * 0.5f;
            return Shape2D.polygon(new Vector2[] {
                world_point(new Vector2(-hx, -hy)), world_point(new Vector2(hx, -hy)),
                world_point(new Vector2(hx, hy)), world_point(new Vector2(-hx, hy)) });
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        Vector2[] m_points = new Vector2[] { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get { return (Vector2[])m_points.Clone(); }
            set { if (value != null && value.Length >= 2) { m_points = (Vector2[])value.Clone(); } }
        }

        internal override Shape2D world_shape()
        {
            Vector2[] world = new Vector2[m_points.Length];
            for (int i = 0; i < m_points.Length; i++) { world[i] = world_point(m_points[i]); }
            return Shape2D.chain(world);
        }
    }
}
