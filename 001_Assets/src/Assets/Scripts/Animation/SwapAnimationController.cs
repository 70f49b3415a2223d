/*
 * Plays swap-out and swap-in clips on a list of legacy Animation components and runs an optional
 * callback after the clip's length. The animations freeze and resume with world pause events.
 * Listeners are attached on enable, only in play mode, and detached on disable, which also resets
 * each animation's local scale to one.
 */
using UnityEngine;
using System.Collections.Generic;

public class SwapAnimationController : MonoBehaviour
{
    [SerializeField]
    private AnimationClip m_swap_out_clip;

    [SerializeField]
    private AnimationClip m_swap_in_clip;

    [SerializeField]
    private List<Animation> m_animations;

    private Transform m_transform;

    /// <summary>
    /// The getter also rewrites every state's speed to match Main.IsWorldPaused, and returns true
    /// if any listed animation is playing.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            bool is_playing = false;
            for (int i = 0; i < m_animations.Count; i++)
            {
                foreach (AnimationState anim_state in m_animations[i])
                {
                    anim_state.speed = Main.IsWorldPaused ? 0f : 1f;
                }

                is_playing |= m_animations[i].isPlaying;
            }

            return is_playing;
        }
    }

    public void play_swap_out_animation(System.Action callback = null)
    {
        play_animation_clip(m_swap_out_clip, callback);
    }

    public void play_swap_in_animation(System.Action callback = null)
    {
        // The swap effect spawns at this object's position before the clip starts.
        MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(VisualEffectMiscellaneousType.WorldObjectSwap, m_transform.position, 0f);
        play_animation_clip(m_swap_in_clip, callback);
    }

    private void play_animation_clip(AnimationClip clip, System.Action callback)
    {
        // With nothing to play, the callback runs at once, during this call.
        if (m_animations.Count == 0
            || clip == null)
        {
            if (callback != null)
            {
                callback();
            }

            return;
        }

        foreach (Animation animation in m_animations)
        {
            if (animation.gameObject.activeInHierarchy)
            {
                // The wrap mode is set on the shared clip asset, and Play looks the clip up by
                // name, so it has to be present on each Animation. Animations on inactive objects
                // are skipped.
                clip.wrapMode = WrapMode.Once;
                animation.Play(clip.name);
            }
        }

        if (callback != null)
        {
            GameHelper.wait_to_call(this, callback, clip.length);
        }
    }

    private void on_world_pause_listener()
    {
        // Pause events are ignored while this object is inactive, and animations that are inactive
        // at that moment keep their speed.
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        foreach (Animation animation in m_animations)
        {
            if (animation.gameObject.activeInHierarchy)
            {
                foreach (AnimationState anim_state in animation)
                {
                    anim_state.speed = 0f;
                }
            }
        }
    }
    private void on_world_unpause_listener()
    {
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }

        foreach (Animation animation in m_animations)
        {
            if (animation.gameObject.activeInHierarchy)
            {
                foreach (AnimationState anim_state in animation)
                {
                    anim_state.speed = 1f;
                }
            }
        }
    }

    private void add_listeners()
    {
        // Removing first keeps repeated enables from subscribing twice; removing a handler that
        // was never added does nothing.
        remove_listeners();
        if (Application.isPlaying)
        {
            Main.on_world_pause_event += on_world_pause_listener;
            Main.on_world_unpause_event += on_world_unpause_listener;
        }
    }

    private void remove_listeners()
    {
        Main.on_world_pause_event -= on_world_pause_listener;
        Main.on_world_unpause_event -= on_world_unpause_listener;
    }

    private void OnEnable()
    {
        add_listeners();
    }

    private void OnDisable()
    {
        remove_listeners();
        foreach (Animation animation in m_animations)
        {
            // Returns each animated transform to unit scale when disabled, so a later enable
            // starts from normal size.
            animation.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Virtual so subclasses can extend it; m_transform is needed by play_swap_in_animation.
    /// </summary>
    protected virtual void Awake()
    {
        m_transform = transform;
    }
}
