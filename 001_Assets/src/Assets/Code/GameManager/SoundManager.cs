/*
 * Plays sound effects and one music track through AudioSources that Awake adds to this object, so
 * Awake must run before load sets the mute flags on them. Clips are cached in m_clips on first
 * use, and setup fills the cache for every SoundType. Delayed sounds and music requests wait with
 * absolute Time.time stamps and are applied from Update. In update_music the music moves between
 * MusicState values, and fade_music steps the volume each frame. The two mute flags persist
 * through SaveSystem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns all of the game's audio: sound effects on a small set of AudioSources, and one music track
/// that fades in and out, ducks under other content and lifts back. Clips are loaded with
/// Resources.Load from "Sounds/" + the SoundType's name (e.g. "Sounds/ButtonAccept00").
/// </summary>
public class SoundManager : MonoBehaviourSingletonVersioned<SoundManager>
{
    #region Const

    public const string MUTE_MUSIC_SAVE_KEY = "SoundManager::MuteMusic";
    public const string MUTE_SFX_SAVE_KEY = "SoundManager::MuteSFX";

    private const string RESOURCE_PATH = "Sounds/";

    #endregion

    #region Subclasses

    // A music change waiting for its time: a track to play, or SoundType.Invalid to stop.
    private class MusicRequest
    {
        public SoundType Music;
        public bool Fade;
        public bool Loop;
        public float Time;
    }

    private struct PendingSound
    {
        public SoundType SoundType;
        public float Time;
    }

    #endregion

    #region Fields

    [SerializeField] private int m_num_sfx_sources = 8;
    [SerializeField] private float m_music_volume = 1.0f;
    [SerializeField] private float m_music_ducked_volume = 0.3f;
    /// <summary>
    /// Seconds for a fade across the whole range from 0 to m_music_volume. Shorter moves take a
    /// share of that time, and 0 or less makes fades jump at once.
    /// </summary>
    [SerializeField] private float m_music_fade_duration = 1.0f;

    private AudioSource m_music_source;
    private AudioSource[] m_sfx_sources;
    /// <summary>
    /// Index of the source to cut when none is free; it advances past whichever source was used
    /// last.
    /// </summary>
    private int m_next_sfx_source;

    /// <summary>
    /// Also keeps a null for any clip that Resources.Load did not find, so that load is not tried
    /// again.
    /// </summary>
    private Dictionary<SoundType, AudioClip> m_clips = new Dictionary<SoundType, AudioClip>();
    private List<PendingSound> m_pending_sounds = new List<PendingSound>();

    private MusicState m_music_state = MusicState.Stopped;
    private SoundType m_music = SoundType.Invalid;
    /// <summary>
    /// Only the latest play or stop waits here; a new request replaces an older one that has not
    /// applied yet.
    /// </summary>
    private MusicRequest m_music_request;
    /// <summary>
    /// Track to start once the current fade-out reaches silence; any newer request clears it.
    /// </summary>
    private MusicRequest m_next_music;
    /// <summary>
    /// Kept apart from m_music_state so that a track started or faded in while ducked ends at the
    /// ducked volume.
    /// </summary>
    private bool m_is_ducked;

    private bool m_mute_music;
    private bool m_mute_sfx;

    #endregion

    #region Properties

    public bool MuteMusic
    {
        get { return m_mute_music; }
        set
        {
            m_mute_music = value;
            m_music_source.mute = value;
        }
    }

    public bool MuteSFX
    {
        get { return m_mute_sfx; }
        set
        {
            m_mute_sfx = value;
            Array.ForEach(m_sfx_sources, x => x.mute = value);

            if (value)
            {
                // Delayed sounds are dropped rather than held, so unmuting does not release a
                // burst of old sounds.
                m_pending_sounds.Clear();
            }
        }
    }

    public override int SystemVersion
    {
        get { return 1; }
    }

    protected override string SystemSaveKey
    {
        get { return "SoundManager"; }
    }

    private float MusicTargetVolume
    {
        get { return m_is_ducked ? m_music_ducked_volume : m_music_volume; }
    }

    #endregion

    #region Functions

    public void setup()
    {
        foreach (SoundType sound_type in Enum.GetValues(typeof(SoundType)))
        {
            get_clip(sound_type);
        }
    }

    public override void load()
    {
        base.load();

        MuteMusic = SaveSystem.get_bool(MUTE_MUSIC_SAVE_KEY, false);
        MuteSFX = SaveSystem.get_bool(MUTE_SFX_SAVE_KEY, false);
    }

    public override void save()
    {
        base.save();

        SaveSystem.set_bool(MUTE_MUSIC_SAVE_KEY, m_mute_music);
        SaveSystem.set_bool(MUTE_SFX_SAVE_KEY, m_mute_sfx);
    }

    public void play_sound(SoundType sound_type, float delay = 0.0f)
    {
        if (sound_type == SoundType.Invalid || m_mute_sfx)
        {
            return;
        }

        if (delay > 0.0f)
        {
            // Time.time does not advance while Time.timeScale is 0, so a delayed sound waits out a
            // pause.
            m_pending_sounds.Add(new PendingSound() { SoundType = sound_type, Time = Time.time + delay });
            return;
        }

        // a free source, or else the next one in turn
        AudioSource source = Array.Find(m_sfx_sources, x => !x.isPlaying);
        if (source == null)
        {
            source = m_sfx_sources[m_next_sfx_source];
        }
        // The next source to cut follows the one just used. With 8 sources and source 7 just used,
        // it wraps to 0.
        m_next_sfx_source = (Array.IndexOf(m_sfx_sources, source) + 1) % m_sfx_sources.Length;

        source.clip = get_clip(sound_type);
        source.loop = false;
        source.Play();
    }

    // Stops the sound wherever it plays, and drops its pending plays.
    public void stop_sound(SoundType sound_type)
    {
        if (sound_type == SoundType.Invalid)
        {
            return;
        }

        // Pending plays are removed first, so a delayed copy cannot start after the stop.
        m_pending_sounds.RemoveAll(x => x.SoundType == sound_type);

        AudioClip clip = get_clip(sound_type);
        foreach (AudioSource source in m_sfx_sources)
        {
            if (source.clip == clip && source.isPlaying)
            {
                source.Stop();
            }
        }
    }

    public void play_music(SoundType music, bool fade_in = true, float delay = 0.0f, bool loop = true)
    {
        // With a delay of 0 or less, request_music applies the request at once; otherwise
        // update_music applies it when Time.time reaches the stamp.
        request_music(new MusicRequest() { Music = music, Fade = fade_in, Loop = loop, Time = Time.time + delay });
    }

    public void stop_music(bool fade_out = true, float delay = 0.0f)
    {
        request_music(new MusicRequest() { Music = SoundType.Invalid, Fade = fade_out, Time = Time.time + delay });
    }

    // Lowers the music under other content, until lift_music.
    public void duck_music()
    {
        m_is_ducked = true;

        // The other states keep running. FadingIn already heads for MusicTargetVolume, which now
        // gives the ducked volume, so it ends in Ducked.
        if (m_music_state == MusicState.Playing || m_music_state == MusicState.Lifting)
        {
            m_music_state = MusicState.Ducking;
        }
    }

    public void lift_music()
    {
        m_is_ducked = false;

        if (m_music_state == MusicState.Ducked || m_music_state == MusicState.Ducking)
        {
            m_music_state = MusicState.Lifting;
        }
    }

    #endregion

    #region Backend

    private AudioClip get_clip(SoundType sound_type)
    {
        if (sound_type == SoundType.Invalid)
        {
            return null;
        }

        AudioClip clip = null;
        if (!m_clips.TryGetValue(sound_type, out clip))
        {
            clip = Resources.Load(RESOURCE_PATH + sound_type.ToString(), typeof(AudioClip)) as AudioClip;
            m_clips[sound_type] = clip;
        }

        return clip;
    }

    private void request_music(MusicRequest request)
    {
        m_music_request = request;

        if (request.Time <= Time.time)
        {
            apply_music_request();
        }
    }

    private void apply_music_request()
    {
        MusicRequest request = m_music_request;
        m_music_request = null;
        // A new request cancels any track queued behind a fade-out.
        m_next_music = null;

        // A track that is fading out counts as stopped. A stop request during FadingOut returns at
        // once but has already cleared m_next_music, so the fade ends in silence. The same track
        // requested during FadingOut is queued and starts fresh afterwards.
        bool is_playing = m_music_state != MusicState.Stopped && m_music_state != MusicState.FadingOut;

        // stop
        if (request.Music == SoundType.Invalid)
        {
            if (!is_playing)
            {
                return;
            }

            if (request.Fade)
            {
                m_music_state = MusicState.FadingOut;
            }
            else
            {
                stop_music_source();
            }

            return;
        }

        // the track is already on
        if (is_playing && request.Music == m_music)
        {
            m_music_source.loop = request.Loop;
            return;
        }

        // fade the current track out before the new one comes in
        if (m_music_state != MusicState.Stopped && request.Fade)
        {
            m_next_music = request;
            m_music_state = MusicState.FadingOut;
            return;
        }

        start_music(request);
    }

    private void start_music(MusicRequest request)
    {
        m_music = request.Music;

        m_music_source.clip = get_clip(request.Music);
        m_music_source.loop = request.Loop;
        m_music_source.volume = request.Fade ? 0.0f : MusicTargetVolume;
        m_music_source.Play();

        m_music_state = request.Fade ? MusicState.FadingIn : (m_is_ducked ? MusicState.Ducked : MusicState.Playing);
    }

    private void stop_music_source()
    {
        m_music_source.Stop();
        m_music = SoundType.Invalid;
        m_music_state = MusicState.Stopped;
    }

    // Moves the music volume toward the target; returns whether it is there.
    private bool fade_music(float target)
    {
        // The rate is in volume units per second. With a volume of 1 and a duration of 1, ducking
        // to 0.3 takes 0.7 seconds; the MaxValue rate reaches any target in one step.
        float rate = m_music_fade_duration > 0.0f ? m_music_volume / m_music_fade_duration : float.MaxValue;
        m_music_source.volume = Mathf.MoveTowards(m_music_source.volume, target, rate * Time.deltaTime);

        // An exact comparison works here because MoveTowards returns the target itself once it is
        // within the step.
        return m_music_source.volume == target;
    }

    private void update_pending_sounds()
    {
        for (int i = 0; i < m_pending_sounds.Count; ++i)
        {
            PendingSound pending = m_pending_sounds[i];
            if (pending.Time > Time.time)
            {
                continue;
            }

            // The i-- keeps the index on the item that moved into this slot. play_sound gets no
            // delay, so nothing is queued again during the loop.
            m_pending_sounds.RemoveAt(i--);
            play_sound(pending.SoundType);
        }
    }

    private void update_music()
    {
        if (m_music_request != null && m_music_request.Time <= Time.time)
        {
            apply_music_request();
        }

        switch (m_music_state)
        {
            case MusicState.FadingIn:
            case MusicState.Lifting:
                if (fade_music(MusicTargetVolume))
                {
                    m_music_state = m_is_ducked ? MusicState.Ducked : MusicState.Playing;
                }
                break;

            case MusicState.Ducking:
                if (fade_music(m_music_ducked_volume))
                {
                    m_music_state = MusicState.Ducked;
                }
                break;

            case MusicState.FadingOut:
                if (fade_music(0.0f))
                {
                    // stop_music_source sets Stopped first, so start_music begins the queued track
                    // from a clean state, faded in if that request asked for a fade.
                    stop_music_source();

                    if (m_next_music != null)
                    {
                        start_music(m_next_music);
                        m_next_music = null;
                    }
                }
                break;

            case MusicState.Playing:
            case MusicState.Ducked:
                // a track that does not loop ends by itself
                if (!m_music_source.isPlaying)
                {
                    stop_music_source();
                }
                break;
        }
    }

    private void Update()
    {
        update_pending_sounds();
        update_music();
    }

    private void Awake()
    {
        MonoBehaviourSingleton<SoundManager>.Instance = this;

        m_music_source = gameObject.AddComponent<AudioSource>();

        // There is at least one source, so the modulo in play_sound never divides by zero and
        // there is always a source to use.
        m_sfx_sources = new AudioSource[Mathf.Max(1, m_num_sfx_sources)];
        for (int i = 0; i < m_sfx_sources.Length; ++i)
        {
            m_sfx_sources[i] = gameObject.AddComponent<AudioSource>();
        }
    }

    #endregion
}
