// Stand-in for the Unity engine: the legacy Animation component, AnimationClip and AnimationState. Nothing is drawn or
// moved; a state keeps its playback (time, speed, wrap mode) and works out where it is from Time.time when asked: a
// clip that does not loop plays for its length, then stops and rewinds.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueueMode
    {
        PlayNow = 2
    }

    public sealed class AnimationClip : Object
    {
        float m_length;
        WrapMode m_wrap_mode;

        public AnimationClip() { }

        // Stand-in: a clip has no curves here, so its length is what the host sets (0 for a placeholder).
        public float length { get { return m_length; } set { m_length = value; } }
        public WrapMode wrapMode { get { return m_wrap_mode; } set { m_wrap_mode = value; } }
    }

    public sealed class AnimationState
    {
        readonly Animation m_animation;
        readonly AnimationClip m_clip;
        readonly string m_name;
        bool m_enabled;
        float m_speed = 1f;
        WrapMode m_wrap_mode;
        // The state's time at the moment m_reference (in Time.time) when it was last set; it moves on from there.
        float m_time;
        float m_reference;
        internal bool m_queued_clone;

        internal AnimationState(Animation animation, AnimationClip clip, string name, WrapMode wrap_mode)
        {
            m_animation = animation;
            m_clip = clip;
            m_name = name;
            m_wrap_mode = wrap_mode;
            m_reference = Time.time;
        }

        public string name { get { return m_name; } }
        public AnimationClip clip { get { return m_clip; } }
        public float length { get { return m_clip != null ? m_clip.length : 0f; } }
        public WrapMode wrapMode { get { return m_wrap_mode; } set { settle(); m_wrap_mode = value; } }

        // Whether the state is playing.

        public float speed
        {
            get { return m_speed; }
            set { settle(); m_speed = value; }
        }

        public float time
        {
            get { settle(); return m_time; }
            set { settle(); m_time = value; }
        }

        WrapMode effective_wrap_mode
        {
            get
            {
                if (m_wrap_mode != WrapMode.Default) { return m_wrap_mode; }
                if (m_clip != null && m_clip.wrapMode != WrapMode.Default) { return m_clip.wrapMode; }
                return WrapMode.Once;
            }
        }

        // Brings the time up to Time.time: a playing state advances by its speed (while its Animation is enabled);
        // a clip that plays once stops and rewinds when it passes its end (either way).
        internal void settle() { settle(m_animation.playing_enabled); }

        internal void settle(bool advancing)
        {
            float now = Time.time;
            float elapsed = now - m_reference;
            m_reference = now;
            if (!m_enabled || elapsed <= 0f || !advancing) { return; }
            m_time += elapsed * m_speed;
            WrapMode mode = effective_wrap_mode;
            if (mode == WrapMode.Once && (m_speed > 0f && m_time >= length || m_speed < 0f && m_time <= 0f))
            {
                m_enabled = false;
                m_time = 0f;
            }
        }

        // Starts playing at its current time.
        internal void start()
        {
            settle();
            m_enabled = true;
        }

        internal void stop()
        {
            settle();
            m_enabled = false;
            m_time = 0f;
        }

        internal bool playing { get { settle(); return m_enabled; } }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        AnimationClip m_clip;
        AnimationClip[] m_clips = new AnimationClip[0];
        string[] m_clip_names = new string[0];
        WrapMode m_wrap_mode;
        bool m_play_automatically = true;
        // The states are the component's playback, made from its clips when first needed.
        [NonSerialized] List<AnimationState> m_states;

        // The default clip, played by Play().
        public AnimationClip clip { get { return m_clip; } set { m_clip = value; } }


        // The wrap mode of the states (each state's own unless set here).
        public WrapMode wrapMode
        {
            get { return m_wrap_mode; }
            set
            {
                m_wrap_mode = value;
                foreach (AnimationState state in states) { state.wrapMode = value; }
            }
        }

        // The states move on only while the component is enabled and its object active.
        internal bool playing_enabled { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        List<AnimationState> states
        {
            get
            {
                if (m_states == null)
                {
                    m_states = new List<AnimationState>();
                    for (int i = 0; i < m_clips.Length; i++) { m_states.Add(new AnimationState(this, m_clips[i], m_clip_names[i], m_wrap_mode)); }
                }
                return m_states;
            }
        }

        public AnimationState this[string name] { get { return find(name); } }

        AnimationState find(string name)
        {
            foreach (AnimationState state in states)
            {
                if (state.name == name) { return state; }
            }
            return null;
        }

        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }

        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState existing = find(newName);
            if (existing != null) { states.Remove(existing); }
            int index = Array.IndexOf(m_clip_names, newName);
            AnimationClip[] clips = (AnimationClip[])m_clips.Clone();
            string[] names = (string[])m_clip_names.Clone();
            if (index < 0)
            {
                index = clips.Length;
                Array.Resize(ref clips, index + 1);
                Array.Resize(ref names, index + 1);
            }
            clips[index] = clip;
            names[index] = newName;
            m_clips = clips;
            m_clip_names = names;
            states.Add(new AnimationState(this, clip, newName, m_wrap_mode));
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in states)
                {
                    if (state.playing) { return true; }
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            foreach (AnimationState state in states)
            {
                if ((state.name == name || state.m_queued_clone && state.clip != null && state.clip.name == name) && state.playing) { return true; }
            }
            return false;
        }

        // Plays the default clip, or the named state, stopping the others; a state already playing is not rewound.
        public bool Play()
        {
            return m_clip != null && Play(m_clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState target = find(animation);
            if (target == null) { return false; }
            stop_others(target);
            target.start();
            return true;
        }

        // Fading is not drawn: the state plays at once and the others stop.
        public void CrossFade(string animation) { CrossFade(animation, 0.3f); }

        public void CrossFade(string animation, float fadeLength)
        {
            AnimationState target = find(animation);
            if (target == null) { return; }
            stop_others(target);
            target.start();
        }

        // Plays a copy of the named state at once (QueueMode.PlayNow), the others stopping, and returns the copy.
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
        {
            AnimationState source = find(animation);
            if (source == null) { return null; }
            stop_others(null);
            AnimationState clone = new AnimationState(this, source.clip, source.name + " - Queued Clone", source.wrapMode);
            clone.m_queued_clone = true;
            clone.start();
            states.Add(clone);
            return clone;
        }

        // Blends the named state in without touching the others (weights are not drawn: it simply plays).
        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }


        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState target = find(animation);
            if (target != null) { target.start(); }
        }

        // Stops every state and rewinds it.
        public void Stop()
        {
            foreach (AnimationState state in states) { state.stop(); }
            remove_finished_clones();
        }

        public void Stop(string name)
        {
            AnimationState state = find(name);
            if (state != null) { state.stop(); }
        }

        void stop_others(AnimationState keep)
        {
            foreach (AnimationState state in states)
            {
                if (state != keep) { state.stop(); }
            }
            remove_finished_clones();
        }

        void remove_finished_clones()
        {
            states.RemoveAll(s => s.m_queued_clone && !s.playing);
        }

        // On each change, the states are first brought up to now as they were moving until then.
        internal override void on_object_activated()
        {
            foreach (AnimationState state in states) { state.settle(false); }
            if (m_play_automatically && enabled && m_clip != null) { Play(); }
        }

        internal override void on_object_deactivated()
        {
            foreach (AnimationState state in states) { state.settle(enabled); }
        }

        internal override void on_enabled_changed()
        {
            bool was_moving = !enabled && gameObject != null && gameObject.activeInHierarchy;
            foreach (AnimationState state in states) { state.settle(was_moving); }
        }
    }
}
