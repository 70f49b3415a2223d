// Stand-in for the Unity engine: ParticleSystem. No particles are drawn; a system keeps its playback and works out from
// Time.time whether it is still playing: it emits for its duration after its start delay (for ever when it loops) and
// lives on until its last particles' lifetime is over.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        float m_duration = 5f;
        bool m_loop = true;
        float m_start_delay;
        float m_start_lifetime = 5f;
        bool m_play_on_awake = true;
        [NonSerialized] bool m_playing;
        [NonSerialized] float m_play_time;

        // Stand-in: the settings a prefab would hold are set by the host.
        public float duration { get { return m_duration; } set { m_duration = value; } }
        public float startDelay { get { return m_start_delay; } set { m_start_delay = value; } }
        public float startLifetime { get { return m_start_lifetime; } set { m_start_lifetime = value; } }

        public bool isPlaying
        {
            get
            {
                if (m_playing && !m_loop && Time.time - m_play_time >= m_start_delay + m_duration + m_start_lifetime) { m_playing = false; }
                return m_playing;
            }
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem system in systems(withChildren))
            {
                if (!system.isPlaying)
                {
                    system.m_playing = true;
                    system.m_play_time = Time.time;
                }
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem system in systems(withChildren)) { system.m_playing = false; }
        }

        // Removes the particles alive now; a playing system goes on emitting.
        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem system in systems(withChildren))
            {
                if (system.isPlaying && !system.m_loop && Time.time - system.m_play_time >= system.m_start_delay + system.m_duration) { system.m_playing = false; }
            }
        }

        ParticleSystem[] systems(bool with_children)
        {
            return with_children ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
        }

        internal override void on_object_activated()
        {
            if (m_play_on_awake) { Play(false); }
        }
    }
}
