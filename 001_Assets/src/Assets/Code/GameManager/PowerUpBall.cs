/*
 * Ball power-ups act on BallManager's launch ball: activating one hands it to that ball, and its
 * active state is read back from that ball, so without a launch ball it can neither activate nor
 * report active.
 */
using System;
using UnityEngine;

public abstract class PowerUpBall : PowerUpBase
{
    [Flags]
    public enum EffectType
    {
        None        = 0,
        Fire        = 1 << 0,
        Lightning   = 1 << 1,

        /// <summary>
        /// Both bits set, so one effect value can carry fire and lightning together.
        /// </summary>
        FireLightning = Fire |Lightning,
    }

    #region Properties

    public abstract EffectType Effect { get; }

    public override bool IsActive
    {
        get
        {
            Ball ball = MonoBehaviourSingleton<BallManager>.Instance.LaunchBall;
            if (ball == null)
                return false;

            return ball.is_power_up_active(this);
        }
    }

    public int Damage
    {
        get { return m_damage; }
    }
    [SerializeField]
    private int m_damage;

    #endregion

    #region Functions

    protected override bool can_activate()
    {
        return MonoBehaviourSingleton<BallManager>.Instance.LaunchBall != null;
    }

    protected override bool on_activate()
    {
        Ball ball = MonoBehaviourSingleton<BallManager>.Instance.LaunchBall;
        if (ball == null)
            return false;

        ball.apply_power_up(this);
        return true;
    }

    #endregion
}
