/*
 * Boss whose behaviour changes as its HP falls past two thresholds. Each change happens at most
 * once, and only when the state machine has the matching state (A or AA), which on_spawned checks.
 * On crossing a threshold, apply_damage switches to that state and sets a new fallback state.
 * Later damage taken during the listed idle or moving states then triggers a phase-specific hit
 * state.
 */
using UnityEngine;
using System;

public class WorldObjectBossYeti : WorldObjectEnemy
{
    public enum AIStateTypeMapping
    {
        Invalid = -1,

        Idle                    = 0,
        UsePreviousState        = 1,
        Moving                  = 2,
        LaunchProjectile        = 3,
        Hit                     = 5,
        Taunt                   = 6,
        RecoverLaunchProjectile = 7,

        Intro            = 114,

        Enrage                  = 100,
        EnrageIdle              = 101,
        EnrageMoving            = 102,
        EnrageLaunchProjectile  = 103,
        EnrageReLaunchProjectile= 104,
        EnrageLaunchProjectileRecover = 105,
        EnrageTaunt             = 106,
        EnrageHit               = 107,

        Berserk                 = 200,
        BerserkIdle             = 201,
        BerserkMoving           = 202,
        BerserkLaunchProjectile = 203,
        BerserkReLaunchProjectile = 204,
        BerserkLaunchRecover    = 205,
        BerserkTaunt            = 206,
        BerserkHit              = 207,
    }

    [SerializeField] int m_hp_threshold_enrage;
    [SerializeField] int m_hp_threshold_berserk;

    private bool m_can_enrage = false;
    private bool m_can_berserk = false;
    private bool m_has_enraged = false;
    private bool m_has_berserked = false;

    /// <summary>
    /// Only damage taken in these states plays a hit reaction. The check casts the current state
    /// type to this enum, so the two are matched by numeric value.
    /// </summary>
    private readonly AIStateTypeMapping[] CAN_DAMAGE_STATES = 
    {
        AIStateTypeMapping.EnrageIdle, 
        AIStateTypeMapping.BerserkIdle,
        AIStateTypeMapping.EnrageMoving, 
        AIStateTypeMapping.BerserkMoving,
    };

    public override WorldObjectType WorldObjectType { get { return WorldObjectType.BossYeti; } }

    protected override void on_spawned ()
    {
        base.on_spawned();
        if (m_ai_state_machine != null)
        {
            if (m_ai_state_machine.has_state(AIStateType.A))
                m_can_enrage = true;
            if (m_ai_state_machine.has_state(AIStateType.AA))
                m_can_berserk = true;
        }
    }

    public override void apply_damage (DamageEventData damage_event_data)
    {
        base.apply_damage(damage_event_data);

        if (m_ai_state_machine == null)
            return;
        if (CurrentHP <= 0)
            return;

        // The berserk check comes first, so a hit that crosses both thresholds goes straight to
        // AA. For example, with enrage 60, berserk 30 and HP dropping from 75 to 25, the boss goes
        // to AA. m_has_berserked then blocks the enrage branch from then on.
        if (CurrentHP <= m_hp_threshold_berserk && m_can_berserk && !m_has_berserked)
        {
            m_has_berserked = true;
            set_ai_state(AIStateType.AA);
            m_ai_state_machine.set_fallback_state(AIStateType.BB);
            return;
        }
        if (CurrentHP <= m_hp_threshold_enrage && m_can_enrage && !m_has_enraged && !m_has_berserked)
        {
            m_has_enraged = true;
            set_ai_state(AIStateType.A);
            m_ai_state_machine.set_fallback_state(AIStateType.B);
            return;
        }
        // Reached only when this hit caused no phase change. Before either phase has started,
        // neither flag is set, so nothing happens here.
        if (Array.Exists(CAN_DAMAGE_STATES, x => x == (AIStateTypeMapping)m_ai_state_machine.CurrentAIStateType))
        {
            if (m_has_berserked)
                set_ai_state(AIStateType.HH);
            else if (m_has_enraged)
                set_ai_state(AIStateType.H);
        }
    }

    protected override void reset_data()
    {
        // Flags are cleared before the base reset, and on_spawned sets the can-flags again.
        m_can_enrage = false;
        m_can_berserk = false;
        m_has_enraged = false;
        m_has_berserked = false;
        base.reset_data();
    }
}
