/*
 * Launches a stack of magic missiles straight up from the paddle, alternating between its left and
 * right launch points with a fixed delay between shots. Activation adds to a remaining count that
 * also drives IsActive. Update spends it one missile at a time and deactivates when it reaches
 * zero, when the ball goes pending or is lost, or when the level celebration plays.
 */
using UnityEngine;

public class PowerUpMagicMissile : PowerUpBase
{
	[SerializeField] private int m_num_missiles;
    [SerializeField] private float m_launch_delay;

    [SerializeField] private float m_missile_speed;

	private int m_missiles_remaining;
    /// <summary>
    /// Starts at zero, so the first activation fires at once. After each launch it holds the full
    /// delay, and Update stops counting at zero, so a later activation waits that delay before its
    /// first missile.
    /// </summary>
    private float m_launch_timer;
	/// <summary>
	/// Starts false, so the first missile leaves from the right launch point.
	/// </summary>
	private bool m_launch_from_left_side;

	public override bool IsActive
	{
		get { return m_missiles_remaining > 0; }
	}

	public override PlayerResourceType PlayerResourceType
	{
		get { return PlayerResourceType.PowerUpMagicMissile; }
	}

    public override int RequiredProgressionIndex
    {
        get { return ABVariables.POWER_UP_REQUIRED_PROGRESSION_INDEX_MAGIC_MISSILE.Value; }
    }

	protected override bool on_activate()
	{
		// Adding rather than assigning lets a second activation extend missiles still queued.
		m_missiles_remaining += m_num_missiles;
        return true;
	}

    public override void deactivate()
    {
        base.deactivate();

        m_missiles_remaining = 0;
    }

	void on_ball_state_changed_listener(BallState state)
	{
		if(state == BallState.PendingLaunch || state == BallState.Lost)
		{
            deactivate();
		}
	}

    void Update()
    {
        if(Main.IsWorldPaused || m_missiles_remaining == 0)
        {
            return;
        }

        if(LevelCelebration.IsPlaying)
        {
            deactivate();
            return;
        }

        if(MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.PendingLaunch)
        {
            // Returning before the timer is decremented freezes it while the ball awaits launch.
            return;
        }

        m_launch_timer -= Time.deltaTime;
        if(m_launch_timer <= 0.0f)
        {
            Transform launch_transform = m_launch_from_left_side ? 
                MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformLeft :
                MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformRight;
            m_launch_from_left_side = !m_launch_from_left_side;

            ProjectileSpawnPayload payload;
            payload = new ProjectileSpawnPayload()
            {
                HomingType = ProjectileHomingType.Invalid,
                Origin = launch_transform.position,
                Direction = Vector3.up,
                Rotation = launch_transform.rotation,
                Speed = m_missile_speed,
            };

            MonoBehaviourSingleton<ProjectileManager>.Instance.spawn(ProjectileType.MagicMissile, payload);

            m_missiles_remaining--;
            m_launch_timer = m_launch_delay;
        }

        if(m_missiles_remaining == 0)
        {
            deactivate();
        }
    }

    void Awake()
    {
        BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
    }

    void OnDestroy()
    {
        BallManager.on_ball_state_changed_event -= on_ball_state_changed_listener;
    }
}
