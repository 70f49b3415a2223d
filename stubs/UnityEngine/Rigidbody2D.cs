// Stand-in for the Unity engine: Rigidbody2D. A body moves on each physics step: to the position MovePosition asked for,
// else by its velocity. There is no gravity and no response to contacts (the game's code moves and bounces its bodies).
using System;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        Vector2 m_velocity;
        bool m_is_kinematic;
        [NonSerialized] bool m_has_move_target;
        [NonSerialized] Vector2 m_move_target;

        public Vector2 velocity { get { return m_velocity; } set { m_velocity = value; } }
        public bool isKinematic { get { return m_is_kinematic; } set { m_is_kinematic = value; } }

        public Vector2 position
        {
            get { return transform.position; }
            // Moves the transform at once; Unity updates the transform only after the next physics
            // step.
            set { Vector3 current = transform.position; transform.position = new Vector3(value.x, value.y, current.z); }
        }

        // Moves the body to the position in the next physics step.
        public void MovePosition(Vector2 position)
        {
            m_has_move_target = true;
            m_move_target = position;
        }

        // One physics step; returns how far the body moved.
        internal Vector2 step(float dt)
        {
            Vector2 from = position;
            Vector2 to;
            if (m_has_move_target)
            {
                m_has_move_target = false;
                to = m_move_target;
            }
            else
            {
                to = from + m_velocity * dt;
            }
            if (to.x != from.x || to.y != from.y) { position = to; }
            return to - from;
        }
    }
}
