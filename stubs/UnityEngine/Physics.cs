// Stand-in for the Unity engine: 3D physics as the code names it (Collider, Ray, RaycastHit, Physics.Raycast). The game
// is 2D and adds no 3D colliders; a ray is tested against the bounds of the 3D colliders there are, with the layer mask.
using System;

namespace UnityEngine
{
    public struct Ray
    {
        Vector3 m_origin;
        Vector3 m_direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_origin = origin;
            m_direction = direction.normalized;
        }

        public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
        public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }
    }

    public class Collider : Component
    {
        bool m_enabled = true;
        Bounds m_bounds;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        // The world-space box the collider fills (its shape is the host's to give).
        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }
    }

    public struct RaycastHit
    {
        Collider m_collider;

        internal RaycastHit(Collider collider)
        {
            m_collider = collider;
        }

        public Collider collider { get { return m_collider; } }
    }

    public static class Physics
    {

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || ((1 << collider.gameObject.layer) & layerMask) == 0) { continue; }
                float t;
                if (ray_box(ray, collider.bounds, out t) && t <= maxDistance && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit(collider);
                }
            }
            return hitInfo.collider != null;
        }

        // The slab test: where the ray enters the box.
        static bool ray_box(Ray ray, Bounds box, out float t)
        {
            t = 0f;
            float t_enter = 0f, t_exit = float.MaxValue;
            Vector3 o = ray.origin, d = ray.direction, min = box.min, max = box.max;
            for (int axis = 0; axis < 3; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-8f)
                {
                    if (o[axis] < min[axis] || o[axis] > max[axis]) { return false; }
                    continue;
                }
                float t1 = (min[axis] - o[axis]) / d[axis];
                float t2 = (max[axis] - o[axis]) / d[axis];
                if (t1 > t2) { float swap = t1; t1 = t2; t2 = swap; }
                t_enter = Math.Max(t_enter, t1);
                t_exit = Math.Min(t_exit, t2);
                if (t_enter > t_exit) { return false; }
            }
            t = t_enter;
            return true;
        }
    }
}
