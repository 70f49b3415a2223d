// Stand-in for the Unity engine: Physics2D. Queries (CircleCast, Raycast, OverlapCircleNonAlloc) are worked out
// geometrically over the colliders that take part (active and enabled), filtered by layer mask and raycastsHitTriggers.
// Simulate, run by the player loop on each fixed step, moves the bodies and sends the contact messages (but between layers
// the layer collision matrix ignores): OnCollisionEnter2D
// and OnCollisionStay2D (a fresh Collision2D each time) or OnTriggerEnter2D, to both sides. Bodies are not pushed apart.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        static bool s_raycasts_hit_triggers = true;

        // The contacts that lasted to the end of the previous step, by collider pair.
        static readonly Dictionary<long, bool> s_contacts = new Dictionary<long, bool>();

        // The layer collision matrix of the project's settings: pairs of layers whose colliders do not touch.
        static readonly bool[,] s_ignored_layers = new bool[32, 32];

        public static bool raycastsHitTriggers { get { return s_raycasts_hit_triggers; } set { s_raycasts_hit_triggers = value; } }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            s_ignored_layers[layer1, layer2] = ignore;
            s_ignored_layers[layer2, layer1] = ignore;
        }

        static List<Collider2D> live_colliders()
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (collider.takes_part) { result.Add(collider); }
            }
            return result;
        }

        static bool passes(Collider2D collider, int layer_mask)
        {
            if (((1 << collider.gameObject.layer) & layer_mask) == 0) { return false; }
            return s_raycasts_hit_triggers || !collider.isTrigger;
        }

        #region Queries

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            return cast(origin, radius, direction, distance, layerMask);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return cast(origin, 0f, direction, distance, layerMask);
        }

        // The first collider met by a circle (a ray when the radius is 0) swept along the direction.
        static RaycastHit2D cast(Vector2 origin, float radius, Vector2 direction, float distance, int layer_mask)
        {
            RaycastHit2D result = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            if (dir.sqrMagnitude == 0f || distance < 0f) { return result; }
            float best = float.MaxValue;
            foreach (Collider2D collider in live_colliders())
            {
                if (!passes(collider, layer_mask)) { continue; }
                float t;
                Vector2 point, normal;
                if (collider.world_shape().cast(origin, dir, distance, radius, out t, out point, out normal) && t < best)
                {
                    best = t;
                    result = new RaycastHit2D(collider, origin + dir * t, point, normal, float.IsInfinity(distance) ? 0f : (distance > 0f ? t / distance : 0f));
                }
            }
            return result;
        }

        // The colliders that touch the circle, as many as the array holds; returns how many were written.

        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int count = 0;
            foreach (Collider2D collider in live_colliders())
            {
                if (count >= results.Length) { break; }
                if (!passes(collider, layerMask)) { continue; }
                if (collider.world_shape().distance_to(point) <= radius) { results[count++] = collider; }
            }
            return count;
        }
        #endregion

        #region Simulation
        // One physics step: moves the bodies, then finds the contacts and sends their messages.
        public static bool Simulate(float step)
        {
            Dictionary<Rigidbody2D, Vector2> moves = new Dictionary<Rigidbody2D, Vector2>();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (body == null) { continue; }
                Vector2 moved = body.step(step);
                if (moved.x != 0f || moved.y != 0f) { moves[body] = moved; }
            }

            List<Collider2D> colliders = live_colliders();
            Shape2D[] shapes = new Shape2D[colliders.Count];
            Rigidbody2D[] bodies = new Rigidbody2D[colliders.Count];
            for (int i = 0; i < colliders.Count; i++)
            {
                shapes[i] = colliders[i].world_shape();
                bodies[i] = colliders[i].attachedRigidbody;
            }

            List<Action> messages = new List<Action>();
            HashSet<long> touching = new HashSet<long>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    if (bodies[i] == null && bodies[j] == null) { continue; }
                    if (bodies[i] != null && bodies[i] == bodies[j]) { continue; }
                    if (s_ignored_layers[colliders[i].gameObject.layer, colliders[j].gameObject.layer]) { continue; }
                    Vector2 point, normal;
                    if (!touch(shapes[i], bodies[i], shapes[j], bodies[j], moves, out point, out normal)) { continue; }

                    Collider2D a = colliders[i], b = colliders[j];
                    long key = ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
                    touching.Add(key);
                    bool trigger = a.isTrigger || b.isTrigger;
                    bool is_new = !s_contacts.ContainsKey(key);
                    s_contacts[key] = trigger;
                    if (trigger)
                    {
                        if (is_new)
                        {
                            messages.Add(() => send(a, "OnTriggerEnter2D", b));
                            messages.Add(() => send(b, "OnTriggerEnter2D", a));
                        }
                    }
                    else
                    {
                        string message = is_new ? "OnCollisionEnter2D" : "OnCollisionStay2D";
                        messages.Add(() => send(a, message, new Collision2D(b, new ContactPoint2D(point, normal))));
                        messages.Add(() => send(b, message, new Collision2D(a, new ContactPoint2D(point, -normal))));
                    }
                }
            }
            foreach (long key in new List<long>(s_contacts.Keys))
            {
                if (!touching.Contains(key)) { s_contacts.Remove(key); }
            }
            foreach (Action message in messages) { message(); }
            return true;
        }

        // Whether two shapes touch at the end of the step: they overlap, or a circle that moved this step passed
        // through the other on its way. The normal points from the second toward the first.
        static bool touch(Shape2D a, Rigidbody2D body_a, Shape2D b, Rigidbody2D body_b, Dictionary<Rigidbody2D, Vector2> moves, out Vector2 point, out Vector2 normal)
        {
            if (Shape2D.contact(a, b, out point, out normal)) { return true; }
            if (swept(a, body_a, b, moves, out point, out normal)) { return true; }
            if (swept(b, body_b, a, moves, out point, out normal)) { normal = -normal; return true; }
            return false;
        }

        static bool swept(Shape2D circle, Rigidbody2D body, Shape2D other, Dictionary<Rigidbody2D, Vector2> moves, out Vector2 point, out Vector2 normal)
        {
            point = Vector2.zero;
            normal = Vector2.up;
            Vector2 moved;
            if (circle.kind != ShapeKind.Circle || body == null || !moves.TryGetValue(body, out moved)) { return false; }
            float length = moved.magnitude;
            float t;
            return other.cast(circle.center - moved, moved / length, length, circle.radius, out t, out point, out normal);
        }

        // A contact message goes to the collider's object and, when the body is on another object, to the body's too.
        static void send(Collider2D collider, string message, object argument)
        {
            if (collider == null) { return; }
            GameObject target = collider.gameObject;
            Rigidbody2D body = collider.attachedRigidbody;
            target.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            if (body != null && body.gameObject != target && body.gameObject != null)
            {
                body.gameObject.SendMessage(message, argument, SendMessageOptions.DontRequireReceiver);
            }
        }
        #endregion
    }

    public struct RaycastHit2D
    {
        Collider2D m_collider;
        Vector2 m_centroid;
        Vector2 m_point;
        Vector2 m_normal;
        float m_fraction;

        internal RaycastHit2D(Collider2D collider, Vector2 centroid, Vector2 point, Vector2 normal, float fraction)
        {
            m_collider = collider;
            m_centroid = centroid;
            m_point = point;
            m_normal = normal;
            m_fraction = fraction;
        }

        public Collider2D collider { get { return m_collider; } }
        // Where the swept circle's centre is when it meets the collider (the point itself for a ray).
        public Vector2 centroid { get { return m_centroid; } set { m_centroid = value; } }
        public Vector2 point { get { return m_point; } set { m_point = value; } }
        public Vector2 normal { get { return m_normal; } set { m_normal = value; } }
        public float fraction { get { return m_fraction; } set { m_fraction = value; } }
    }

    public struct ContactPoint2D
    {
        Vector2 m_point;
        Vector2 m_normal;

        internal ContactPoint2D(Vector2 point, Vector2 normal)
        {
            m_point = point;
            m_normal = normal;
        }

        public Vector2 point { get { return m_point; } }
        // Points from the other collider toward the one the message was sent to.
        public Vector2 normal { get { return m_normal; } }
    }

    // What a receiver of OnCollisionEnter2D/OnCollisionStay2D learns about the other side of the contact.
    public class Collision2D
    {
        readonly Collider2D m_collider;
        readonly ContactPoint2D[] m_contacts;

        internal Collision2D(Collider2D collider, ContactPoint2D contact)
        {
            m_collider = collider;
            m_contacts = new ContactPoint2D[] { contact };
        }

        public Collider2D collider { get { return m_collider; } }
        public GameObject gameObject { get { return m_collider != null ? m_collider.gameObject : null; } }
        public ContactPoint2D[] contacts { get { return m_contacts; } }
    }
}
