// Stand-in for the Unity engine: AudioSource. Nothing is heard; a source keeps its settings and works out from Time.time
// whether its clip is still playing (a clip that does not loop plays for its length at the source's pitch).
using System;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        AudioClip m_clip;
        float m_volume = 1f;
        float m_pitch = 1f;
        bool m_loop;
        bool m_mute;
        bool m_play_on_awake = true;
        [NonSerialized] bool m_playing;
        [NonSerialized] float m_play_time;

        public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
        public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        public bool mute { get { return m_mute; } set { m_mute = value; } }

        public bool isPlaying
        {
            get
            {
                if (m_playing && !m_loop && elapsed >= (m_clip != null ? m_clip.length : 0f)) { m_playing = false; }
                return m_playing;
            }
        }

        float elapsed { get { return (Time.time - m_play_time) * Math.Abs(m_pitch); } }

        // Plays the clip from its start.
        public void Play()
        {
            if (m_clip == null || !isActiveAndEnabled) { return; }
            m_playing = true;
            m_play_time = Time.time;
        }

        public void Stop() { m_playing = false; }

        internal override void on_object_activated()
        {
            if (m_play_on_awake && enabled) { Play(); }
        }

        internal override void on_object_deactivated() { m_playing = false; }
    }
}
