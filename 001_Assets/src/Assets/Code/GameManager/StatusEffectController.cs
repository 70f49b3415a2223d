/*
 * Tracks timed status effects on one owner, keeping one runtime slot per effect source. set_up
 * builds the slots from the serialized descriptions, and it must run before any apply call, since
 * an empty slot makes apply_status_effect return Invalid. apply_status_effect starts or refreshes
 * a slot, update counts the slots down, and reduce_effect_times shortens slots that allow it while
 * playing side shake cues. When a slot completes or is reset, its visual is removed and
 * on_status_effect_removed_event fires, but only if no other slot of the same effect type is still
 * active. SlowFactor multiplies together the contribution of every slow slot.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class StatusEffectController
{
    #region Subclasses & Enumerations

    /// <summary>
    /// A flags enum, so Both sets both side bits and each play routine tests each side with a
    /// bitwise AND.
    /// </summary>
    [Flags]
    public enum Direction
    {
        None    = 0,
        Left    = 1 << 0,
        Right   = 1 << 1,
        Both    = Left | Right,
    }

    [Serializable]
    private class StatusEffectDescription
    {
        [SerializeField]
        private StatusEffectSource     m_source         = StatusEffectSource.Invalid;
        [SerializeField]
        private StatusEffectType       m_effect_type    = StatusEffectType.Invalid;
        [SerializeField]
        private SoundType              m_sound_type     = SoundType.Invalid;
        [SerializeField]
        private bool                   m_allow_time_reduction;
        [SerializeField]
        private ResourceID             m_visual_id;
        [SerializeField]
        private VisualEffectStatusType m_add_effect     = VisualEffectStatusType.Invalid;

        #region Properties

        public StatusEffectSource Source                            { get { return m_source; } }
        public StatusEffectType   StatusEffectType                  { get { return m_effect_type; } }
        public SoundType          SoundType                         { get { return m_sound_type; } }
        public bool               AllowTimeReduction                { get { return m_allow_time_reduction; } }
        public ResourceID         VisualID                          { get { return m_visual_id; } }
        public VisualEffectStatusType   AddEffect                   { get { return m_add_effect; } }

        #endregion
    }

    /// <summary>
    /// Runtime state for one source slot. IsActive depends only on RemainingTime, so setting
    /// RemainingTime to zero is what turns a slot off.
    /// </summary>
    private class StatusEffect
    {
        #region Properties

        public StatusEffectDescription   Description                { get; set; }
        public StatusEffectController    Controller                 { get; set; }
        /// <summary>
        /// Duration is kept next to RemainingTime so SlowFactor can work out what fraction of the
        /// effect has elapsed.
        /// </summary>
        public float                     Duration                   { get; set; }
        public float                     RemainingTime              { get; set; }

        public float                     Value                      { get; set; }

        public StatusEffectVisual        Visual                     { get; set; }
        public bool                      IsActive                   { get { return 0.0f < RemainingTime; } }

        #endregion
    }

    #endregion

    public event Action<StatusEffectType> on_status_effect_removed_event;

    #region Fields

    [SerializeField]
    private Transform                   m_attach_point_center;
    [SerializeField]
    private Transform                   m_attach_point_left;
    [SerializeField]
    private Transform                   m_attach_point_right;

    [SerializeField]
    private float                       m_shake_effect_cooldown;
    [SerializeField]
    private float                       m_slow_dissipate_begin_percent;

    [SerializeField]
    private StatusEffectDescription[]   m_status_effect_descriptions;
    
    /// <summary>
    /// Indexed by (int)StatusEffectSource, so every configured source value must be below 13 or
    /// set_up throws IndexOutOfRangeException. Slots with no description stay null, and every loop
    /// skips them.
    /// </summary>
    private StatusEffect[]              m_status_effects = new StatusEffect[13];
    /// <summary>
    /// Each side has its own shake cooldown. A shake on a side may play only while its timer is at
    /// or below zero.
    /// </summary>
    private float                       m_shake_effect_timer_left;
    private float                       m_shake_effect_timer_right;

    #endregion

    #region Properties

    public Transform AttachPointCenter                  { get { return m_attach_point_center; } }
    public Transform AttachPointLeft                    { get { return m_attach_point_left; } }
    public Transform AttachPointRight                   { get { return m_attach_point_right; } }

    public float SlowFactor
    {
        get
        {
            float result = 1.0f;
            for (int i = 0; i < m_status_effects.Length; ++i)
            {
                var status_effect = m_status_effects[i];
                // The test uses Duration > 0 rather than IsActive. Completion and reset both zero
                // Duration, so finished slots drop out of the product.
                if ((null != status_effect) && 
                    (StatusEffectType.Slow == status_effect.Description.StatusEffectType) && 
                    (0.0f < status_effect.Duration))
                {
                    float duration_percent = (status_effect.Duration - status_effect.RemainingTime) / status_effect.Duration;
                    // The slow stays at full strength until the dissipate begin fraction has
                    // elapsed, then fades linearly to zero at the end. Example with begin 0.6,
                    // Value 0.5 and 80% elapsed: real_slow = clamp01(1 - 0.2/0.4) = 0.5, so this
                    // slot multiplies result by 1 - 0.25 = 0.75. Before 60% has elapsed, the
                    // expression exceeds 1 and is clamped to full strength.
                    float real_slow = Mathf.Clamp01(1.0f - ((duration_percent - m_slow_dissipate_begin_percent) / (1.0f - m_slow_dissipate_begin_percent)));

                    result *= 1.0f - (status_effect.Value * real_slow);
                }
            }

            return result;
        }
    }

    #endregion

    #region Functions

    public StatusEffectType apply_projectile_effect(ProjectileEffectTypeDescription projectile_effect)
    {
        return apply_status_effect(projectile_effect.StatusEffectSource, projectile_effect.Duration, projectile_effect.EffectValue);
    }

    public StatusEffectType apply_status_effect(StatusEffectSource source, float duration, float value)
    {
        // An Invalid source, or a source with no configured slot, returns Invalid, and callers can
        // use that to tell that nothing was applied.
        if (StatusEffectSource.Invalid == source) return StatusEffectType.Invalid;

        StatusEffect status_effect = m_status_effects[(int)source];
        if (null == status_effect) return StatusEffectType.Invalid;

        // Effects applied through this path always attach to the center point.
        activate_status_effect(status_effect, duration, value, m_attach_point_center);

        return status_effect.Description.StatusEffectType;
    }

    public bool is_active(StatusEffectType status_effect)
    {
        if (StatusEffectType.Invalid == status_effect) return false;
        // Several sources can share one effect type, so the type counts as active if any of its
        // slots is running.
        return Array.Exists(m_status_effects, (x) => x != null && x.Description.StatusEffectType == status_effect && x.IsActive);
    }

    public float remaining_time(StatusEffectType status_effect)
    {
        if (StatusEffectType.Invalid == status_effect) return 0;
        // Returns the longest remaining time among slots of this type, or 0 when no slot has the
        // type.
        return m_status_effects.Where(x => x != null && x.Description.StatusEffectType == status_effect).Select(x => x.RemainingTime).DefaultIfEmpty(0.0f).Max();
    }

    public void set_up()
    {
        for (int i = 0; i < m_status_effect_descriptions.Length; ++i)
        {
            var status_effect_desc = m_status_effect_descriptions[i];
            // Descriptions with an Invalid source get no slot. A later description with the same
            // source overwrites the earlier one.
            if (StatusEffectSource.Invalid == status_effect_desc.Source)
            {
                continue;
            }

            StatusEffect status_effect = new StatusEffect() { Description = status_effect_desc, Controller = this, };
            m_status_effects[(int)status_effect_desc.Source] = status_effect;
        }
    }

    /// <summary>
    /// Clears every slot at once. Visuals are removed without the remove cue, and the removed event
    /// fires for slots that were still running.
    /// </summary>
    public void reset()
    {
        for (int i = 0; i < m_status_effects.Length; ++i)
        {
            var status_effect = m_status_effects[i];
            if (null != status_effect)
            {
                reset_status_effect(status_effect);
            }
        }
    }

    public void update(float delta_time)
    {
        // While the world is paused, neither the effects nor the shake cooldowns count down.
        if (Main.IsWorldPaused) return;

        if (0.0f < m_shake_effect_timer_left)
        {
            // Both shake cooldowns tick by Time.deltaTime, not by the delta_time argument that the
            // effect slots use.
            m_shake_effect_timer_left -= Time.deltaTime;
        }

        if (0.0f < m_shake_effect_timer_right)
        {
            m_shake_effect_timer_right -= Time.deltaTime;
        }

        for (int i = 0; i < m_status_effects.Length; ++i)
        {
            var status_effect = m_status_effects[i];
            if (null != status_effect)
            {
                update_status_effect(status_effect, delta_time);
            }
        }
    }

    /// <summary>
    /// The amount is subtracted only from active slots whose description sets AllowTimeReduction.
    /// The direction picks which side's shake cue may play.
    /// </summary>
    public void reduce_effect_times(float amount, Direction direction)
    {
        for (int i = 0; i < m_status_effects.Length; ++i)
        {
            var status_effect = m_status_effects[i];
            if (null != status_effect)
            {
                reduce_time(status_effect, amount, direction);
            }
        }
    }

    #endregion

    #region Backend

    private void activate_status_effect(StatusEffect status_effect, float duration, float value, Transform attach_point)
    {
        // The add effect spawns on every application, including a refresh of an effect that is
        // already running.
        if (status_effect.Description.AddEffect != VisualEffectStatusType.Invalid)
        {
            MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(status_effect.Description.AddEffect, attach_point);
        }

        // The sound and the persistent visual start only when the slot was inactive, so reapplying
        // a running effect does not create a second visual.
        if (!status_effect.IsActive && 0.0f < duration)
        {
            MonoBehaviourSingleton<SoundManager>.Instance.play_sound(status_effect.Description.SoundType, 0f);

            if (status_effect.Description.VisualID.IsValid)
            {
                status_effect.Visual = MonoBehaviourSingleton<ResourceManager>.Instance.create<StatusEffectVisual>(status_effect.Description.VisualID, attach_point, true);
                if (null != status_effect.Visual)
                {
                    status_effect.Visual.ResourceID = status_effect.Description.VisualID.ID;
                    status_effect.Visual.gameObject.SetActive(true);
                }
            }
        }

        // Reapplying replaces the timing instead of stacking it. With 3 s remaining, a new 2 s
        // application leaves 2 s. A duration of zero or less leaves an inactive slot inactive.
        status_effect.Duration = duration;
        status_effect.RemainingTime = duration;
        status_effect.Value = value;
    }

    private void reset_status_effect(StatusEffect status_effect)
    {
        // This has to be read before the fields are zeroed below, or a running effect would look
        // inactive.
        bool send_event = status_effect.RemainingTime > 0;

        status_effect.Duration = 0.0f;
        status_effect.RemainingTime = 0.0f;
        status_effect.Value = 0.0f;

        if (null != status_effect.Visual)
        {
            status_effect.Visual.remove(true);
            status_effect.Visual = null;
        }

        // The event fires only if the slot was running and no other slot of the same type is still
        // active, so listeners hear once per type ending.
        if (send_event && null != on_status_effect_removed_event && !is_active(status_effect.Description.StatusEffectType))
        {
            on_status_effect_removed_event(status_effect.Description.StatusEffectType);
        }
    }

    private void update_status_effect(StatusEffect status_effect, float delta_time)
    {
        // Inactive slots are skipped, so their RemainingTime stays at zero instead of going
        // negative.
        if (false == status_effect.IsActive) return;

        status_effect.RemainingTime -= delta_time;
        // Overshoot is absorbed here. For example, 0.1 s left and a 0.3 s frame gives -0.2, and
        // completion then sets the time back to 0.
        if (0.0f >= status_effect.RemainingTime)
        {
            on_status_effect_complete(status_effect);
        }
    }

    private void reduce_time(StatusEffect status_effect, float amount, Direction direction)
    {
        // Inactive slots and slots whose description disallows time reduction ignore the reduction
        // entirely.
        if (false == status_effect.IsActive || false == status_effect.Description.AllowTimeReduction) return;

        status_effect.RemainingTime -= amount;

        // A reduction that reaches zero ends the effect at once. Any smaller reduction plays a
        // shake cue instead.
        if (0.0f >= status_effect.RemainingTime)
        {
            on_status_effect_complete(status_effect);
        }
        else
        {
            play_shake_effect(status_effect, direction);
        }
    }

    private void on_status_effect_complete(StatusEffect status_effect)
    {
        // Value is left as it is here. SlowFactor still ignores the slot because Duration is now
        // zero.
        status_effect.Duration = 0.0f;
        status_effect.RemainingTime = 0.0f;

        if (null != status_effect.Visual)
        {
            // The remove cue plays on both sides before the visual is removed, because it needs
            // the visual to still exist.
            play_remove_effect(status_effect, Direction.Both);

            status_effect.Visual.remove(false);
            status_effect.Visual = null;
        }

        // The same rule as in reset applies: the event is held back while another slot of this
        // type remains active.
        if (null != on_status_effect_removed_event && !is_active(status_effect.Description.StatusEffectType))
        {
            on_status_effect_removed_event(status_effect.Description.StatusEffectType);
        }
    }

    private void play_remove_effect(StatusEffect status_effect, Direction direction)
    {
        if (null != status_effect.Visual)
        {
            // Each side bit is checked on its own, so Both plays the cue at the left and right
            // attach points.
            if (0 != (direction & Direction.Left))
            {
                status_effect.Visual.play_remove_effect(AttachPointLeft);
            }
            if (0 != (direction & Direction.Right))
            {
                status_effect.Visual.play_remove_effect(AttachPointRight);
            }
        }
    }

    private void play_shake_effect(StatusEffect status_effect, Direction direction)
    {
        if (status_effect.Visual == null)
            return;

        if (0 != (direction & Direction.Left))
        {
            // A side whose cue is still cooling down is skipped. For example, with a 0.5 s
            // cooldown, a second left shake within 0.5 s plays nothing, while the right side is
            // not affected.
            if (m_shake_effect_timer_left <= 0.0f)
            {
                status_effect.Visual.play_shake_effect(AttachPointLeft);
                m_shake_effect_timer_left = m_shake_effect_cooldown;
            }
        }

        if (0 != (direction & Direction.Right))
        {
            if (m_shake_effect_timer_right <= 0.0f)
            {
                status_effect.Visual.play_shake_effect(AttachPointRight);
                m_shake_effect_timer_right = m_shake_effect_cooldown;
            }
        }
    }

    #endregion
}
