/*
 * Controls a singleton paddle that slides horizontally toward a clamped touch point, deflects
 * balls and can catch them while magnetic. Each Update ticks status effects, acquires loot queued
 * by on_collision, animates bounce and knockback offsets, then handle_input sets m_target and
 * m_move_direction. FixedUpdate, on the physics step, moves the transform toward m_target using
 * that direction. Caught balls wait in m_attached_balls until the next new touch launches them
 * along get_impact_normal. Static event listeners hooked up in Awake reset position, status
 * effects, magnet state and collider width on level and ball-state changes, and show or hide the
 * power-up effect objects.
 */
using System.Collections.Generic;

using UnityEngine;

public class Paddle : MonoBehaviourSingleton<Paddle>
{
    public float ColliderTop { get; private set; }
    public int BallBounces { get; private set; }

    public Transform LaunchTransformCenter
    {
        get { return m_launch_transform_center; }
    }

    public Transform LaunchTransformLeft
    {
        get { return m_launch_transform_left; }
    }

    public Transform LaunchTransformRight
    {
        get { return m_launch_transform_right; }
    }

    public DynamicDifficultyFloat ColliderLength
    {
        get { return m_collider_length; }
    }

    public bool IsMagnetic
    {
        get { return m_is_magnetic; }
        // Assigning also mirrors the state onto the magnet effect object;
        // on_power_up_toggled_listener drives the same object directly.
        set
        {
            m_is_magnetic = value;
            if (m_fx_magnet_paddle != null)
            {
                m_fx_magnet_paddle.SetActive(m_is_magnetic);
            }
        }
    }

    /// <summary>
    /// Ignored unless the ball is in play; otherwise it restarts the bounce dip and counts the
    /// bounce. A magnetic paddle only catches balls with negative vertical velocity, so a ball
    /// already moving upward is deflected as usual.
    /// </summary>
    public void on_ball_collision(Ball ball)
    {
        if (MonoBehaviourSingleton<BallManager>.Instance.BallState != BallState.InPlay)
        {
            return;
        }

        m_bounce_timer = m_bounce_duration;
        BallBounces++;
        if (IsMagnetic && ball.Velocity.y < 0)
        {
            m_attached_balls.Add(ball);
            MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.ImpactPaddle01);
        }
        else
        {
            MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.ImpactPaddle00);
        }
    }

    /// <summary>
    /// Only loot-layer objects are queued, each at most once, and they are acquired later by
    /// handle_pending_loot in Update.
    /// </summary>
    public void on_collision(GameObject other, bool is_trigger)
    {
        if (other == null)
        {
            return;
        }

        if (other.layer == LayerDefinitions.Loot)
        {
            if (!m_pending_loot.Contains(other)) m_pending_loot.Add(other);
        }
    }

    /// <summary>
    /// The status controller decides which effect results; only stun and knockback start an
    /// animation, and any other result plays nothing here.
    /// </summary>
    public void apply_projectile_effect(ProjectileEffectTypeDescription projectile_effect)
    {
        if (MonoBehaviourSingleton<BallManager>.Instance.BallState != BallState.InPlay)
        {
            return;
        }

        StatusEffectType statuseffect_type = m_status_effects.apply_projectile_effect(projectile_effect);

        switch (statuseffect_type)
        {
            case StatusEffectType.Stun:
                play_animation(m_anim_stun);
                break;
            case StatusEffectType.Knockback:
                play_animation(m_state_knockback);
                break;
        }
    }

    /// <summary>
    /// Maps the contact's offset from the paddle centre to a tilt of the upward normal. Example:
    /// length 4, contact 1 right of centre gives f = 0.5; exponent 2 gives 0.25; arc 1.0 rad tilts
    /// up by 0.25 rad toward right. A negative f rotates away from right, toward left. A length of
    /// zero or less keeps f at 0, so the normal points straight up.
    /// </summary>
    public Vector2 get_impact_normal(Vector2 contact_point)
    {
        float t = contact_point.x - m_transform.position.x;
        float f = 0.0f;
        if (ColliderLength.Value > 0)
        {
            f = Mathf.Clamp(2.0f * t / ColliderLength.Value, -1.0f, 1.0f);
            f = Mathf.Pow(Mathf.Abs(f), m_reflection_normal_exponent) * Mathf.Sign(f);
        }

        return Vector3.RotateTowards(Vector3.up, Vector3.right, f * m_reflection_arc_radians, 0.0f);
    }

    /// <summary>
    /// Objects without a LootBase are dropped, and the list is cleared every frame so each queued
    /// object is acquired once.
    /// </summary>
    private void handle_pending_loot()
    {
        foreach (GameObject go in m_pending_loot)
        {
            LootBase loot = go.GetComponent<LootBase>();
            if (loot != null)
            {
                loot.acquire();
            }
        }
        m_pending_loot.Clear();
    }

    /// <summary>
    /// Turns back-and-forth swipes into shorter status effects; a factor of zero or less disables
    /// it and also avoids dividing by zero below.
    /// </summary>
    private void handle_status_recovery_input()
    {
        if (m_status_recovery_factor <= 0)
        {
            return;
        }

        InputState input_state = MonoBehaviourSingleton<InputHandler>.Instance.InputState;
        if (input_state == InputState.Idle)
        {
            return;
        }

        float x = MonoBehaviourSingleton<InputHandler>.Instance.WorldPoint.x;

        // A new touch starts a stroke at the finger's x without counting anything.
        if (input_state == InputState.NewTouch)
        {
            m_status_recovery_swipe_start = m_status_recovery_swipe_pos = x;
            return;
        }
        
        // Signed length of the current stroke, measured before this frame's movement.
        float prev_dir_x = m_status_recovery_swipe_pos - m_status_recovery_swipe_start;

        bool swiped = 
            (input_state == InputState.Release || input_state == InputState.SwipeRelease || input_state == InputState.Hold);

        // During a drag, a stroke longer than the threshold ends when the finger reverses.
        // Example: start 0, pos 3, threshold 1, x 2.5 gives last_dir 1, dir -1, so the stroke
        // counts.
        if (input_state == InputState.Drag && Mathf.Abs(prev_dir_x) > m_recovery_swipe_threshold)
        {
            float last_dir = Mathf.Sign(m_status_recovery_swipe_pos - m_status_recovery_swipe_start);
            float dir = Mathf.Sign(x - m_status_recovery_swipe_pos);
            swiped = (dir != last_dir);
        }

        if (swiped)
        {
            // Continuing the example with factor 2: amount 3 / 2 = 1.5, applied in the Right
            // direction.
            float swipe_amount = Mathf.Abs(prev_dir_x) / m_status_recovery_factor;
            StatusEffectController.Direction direction = StatusEffectController.Direction.None;
            if (prev_dir_x < 0)
            {
                direction = StatusEffectController.Direction.Left;
            }
            else if (prev_dir_x > 0)
            {
                direction = StatusEffectController.Direction.Right;
            }

            if (direction != StatusEffectController.Direction.None)
            {
                m_status_effects.reduce_effect_times(swipe_amount, direction);
            }
        }

        // After a counted stroke the next one begins at the current x; the tracked position moves
        // every frame.
        if (swiped)
        {
            m_status_recovery_swipe_start = x;
        }
        m_status_recovery_swipe_pos = x;
    }

    /// <summary>
    /// Recovery swipes run first so they still work while stunned or knocked back, when movement
    /// input is blocked.
    /// </summary>
    private void handle_input()
    {
        handle_status_recovery_input();

        if (m_status_effects.is_active(StatusEffectType.Stun) ||
            m_status_effects.is_active(StatusEffectType.Knockback))
        {
            return;
        }

        if (MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.NewTouch)
        {
            m_smoothing_time = 0.0f;
            // A new touch with caught balls only launches them, leaving the paddle target
            // unchanged this frame.
            if (m_attached_balls.Count > 0)
            {
                launch_attached_balls();
                return;
            }
        }

        if (MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.NewTouch ||
            MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.Hold ||
            MonoBehaviourSingleton<InputHandler>.Instance.InputState == InputState.Drag)
        {
            // The target is clamped to a band centred on x = 0; a range of 10 allows -5 to 5.
            float half_extend = m_movement_range * 0.5f;
            m_target.x = Mathf.Clamp(MonoBehaviourSingleton<InputHandler>.Instance.WorldPoint.x, -half_extend, half_extend);
        }

        float dir_x = m_target.x - m_transform.position.x;
        float abs_dir_x = Mathf.Abs(dir_x);

        // float.Epsilon makes only an exact match count as idle.
        if (abs_dir_x <= float.Epsilon)
        {
            m_move_direction = MovementDirection.Idle;
            play_animation(m_anim_idle);
        }
        else if (dir_x > 0)
        {
            m_move_direction = MovementDirection.Right;
            // The walk clip restarts only after the shared cooldown runs out, which limits
            // animation flips when the direction alternates quickly.
            if (m_direction_change_cooldown_remaining <= 0.0f)
            {
                play_animation(m_anim_walk_right);
                m_direction_change_cooldown_remaining = m_direction_change_cooldown;
            }
        }
        else if (dir_x < 0)
        {
            m_move_direction = MovementDirection.Left;
            if (m_direction_change_cooldown_remaining <= 0.0f)
            {
                play_animation(m_anim_walk_left);
                m_direction_change_cooldown_remaining = m_direction_change_cooldown;
            }
        }
    }

    /// <summary>
    /// Each ball leaves along the normal at its own position on the paddle, and the list is emptied
    /// so no ball is launched twice.
    /// </summary>
    private void launch_attached_balls()
    {
        foreach (Ball ball in m_attached_balls)
        {
            Vector2 impact_normal = get_impact_normal(ball.Position);
            ball.launch(impact_normal, true);
        }
        m_attached_balls.Clear();
    }

    /// <summary>
    /// A null clip stops all animation. A clip that is already playing is not restarted, so calling
    /// this every frame does not reset it.
    /// </summary>
    private void play_animation(AnimationClip clip)
    {
        if (clip == null)
        {
            m_animation.Stop();
            return;
        }

        if (m_animation.IsPlaying(clip.name))
        {
            return;
        }

        m_animation.enabled = true;
        m_animation.Play(clip.name);
    }

    /// <summary>
    /// Returning to launch or attached states re-centres the paddle at its starting height and
    /// clears effects and magnetism; going in play hides the pre-launch effects.
    /// </summary>
    private void on_ball_state_changed_listener(BallState state)
    {
        play_animation(m_anim_idle);

        if (state == BallState.PendingLaunch || state == BallState.Attached)
        {
            m_transform.position = new Vector3(0.0f, m_starting_y);
            m_target = new Vector2(0.0f, m_starting_y);

            m_status_effects.reset();

            IsMagnetic = false;
        }
        else if (state == BallState.InPlay)
        {
            m_fx_explosive_barrel.SetActive(false);
            m_fx_multi_ball.SetActive(false);
            m_fx_slow_field.SetActive(false);
        }
    }

    private void on_all_objectives_complete_listener(ObjectiveBase final_objective)
    {
        m_status_effects.reset();
    }

    private void on_level_setup_start_listener()
    {
        // ColliderLength.Value is read on setup complete to size the collider.
        m_collider_length.register(this);
    }

    private void on_level_setup_complete_listener()
    {
        m_transform.position = new Vector3(0.0f, m_starting_y);
        m_target = new Vector2(0.0f, m_starting_y);

        m_status_effects.reset();
        IsMagnetic = false;
        m_attached_balls.Clear();
        BallBounces = 0;

        // Only the collider width follows the length; its height is kept.
        Vector2 size = m_paddle_collider.size;
        size.x = ColliderLength.Value;
        m_paddle_collider.size = size;
    }

    private void on_level_quit_listener(LevelQuitSource source)
    {
        // Queued loot and caught balls are dropped so none carry over after quitting.
        m_pending_loot.Clear();
        m_attached_balls.Clear();
        m_fx_explosive_barrel.SetActive(false);
    }

    /// <summary>
    /// Barrel and missile effects show whenever activation starts, but multi-ball and slow-field
    /// effects show only while a launch is pending, and going in play hides them again.
    /// </summary>
    private void on_power_up_activation_start_listener(PowerUpBase power_up)
    {
        if (power_up.PowerUpActivationType == PowerUpActivationType.PreLevel)
        {
            play_animation(m_anim_cast_spell_loop);
        }

        if (power_up is PowerUpExplosiveBarrel)
        {
            m_fx_explosive_barrel.SetActive(true);
        }

        if (power_up is PowerUpMagicMissile)
        {
            m_fx_magic_missile.SetActive(true);
        }

        if (MonoBehaviourSingleton<BallManager>.Instance.BallState != BallState.PendingLaunch)
        {
            return;
        }

        if (power_up is PowerUpMultiBall)
        {
            m_fx_multi_ball.SetActive(true);
        }

        if (power_up is PowerUpSlowField)
        {
            m_fx_slow_field.SetActive(true);
        }
    }

    /// <summary>
    /// The barrel effect ends with activation; missile, multi-ball and slow-field effects wait for
    /// on_power_up_deactivated_listener.
    /// </summary>
    private void on_power_up_activation_complete_listener(PowerUpBase power_up)
    {
        if (power_up.PowerUpActivationType == PowerUpActivationType.PreLevel)
        {
            play_animation(m_anim_idle);
        }

        if (power_up is PowerUpExplosiveBarrel)
        {
            m_fx_explosive_barrel.SetActive(false);
        }
    }

    private void on_power_up_deactivated_listener(PowerUpBase power_up)
    {
        if (power_up is PowerUpMagicMissile)
        {
            m_fx_magic_missile.SetActive(false);
        }

        if (power_up is PowerUpMultiBall)
        {
            m_fx_multi_ball.SetActive(false);
        }

        if (power_up is PowerUpSlowField)
        {
            m_fx_slow_field.SetActive(false);
        }
    }

    private void on_power_up_toggled_listener(PowerUpBase power_up, bool active)
    {
        if (power_up is PowerUpMagnetPaddle)
        {
            m_fx_magnet_paddle.SetActive(active);
        }
    }

    /// <summary>
    /// Draws the impact normal at steps of one eighth of the length across the collider top.
    /// m_transform is set here because Awake may not have run, and get_impact_normal needs it.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        if (m_transform == null)
        {
            m_transform = transform;
        }

        BoxCollider2D box_collider = GetComponentInChildren<BoxCollider2D>();
        // A length of zero or less would make the step zero or negative and the loop endless.
        if (ColliderLength.Value <= 0)
        {
            return;
        }

        int num_rays = 8;
        float x = box_collider.bounds.min.x;
        while(x <= box_collider.bounds.max.x)
        {
            Vector2 ray_start = new Vector2(x, box_collider.bounds.max.y);
            Vector2 ray_dir = get_impact_normal(ray_start);

            Gizmos.color = Color.red;
            Gizmos.DrawRay(ray_start, ray_dir);
            x += ColliderLength.Value / num_rays;
        }
    }

    /// <summary>
    /// While paused or without a level, nothing ticks, not even cooldowns or status timers. Outside
    /// play and celebration, only timers and loot advance.
    /// </summary>
    private void Update()
    {
        if (Main.IsWorldPaused || MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevel == null)
        {
            return;
        }

        m_direction_change_cooldown_remaining -= Time.deltaTime;
        m_status_effects.update(Time.deltaTime);
        handle_pending_loot();

        if (MonoBehaviourSingleton<BallManager>.Instance.BallState != BallState.InPlay && !LevelCelebration.IsPlaying)
        {
            return;
        }

        bool kb = m_status_effects.is_active(StatusEffectType.Knockback);
        bool knocked_back = false;

        // The knockback timer rises while the effect is active and falls after it, so the hero
        // visual sinks and then returns. Example: duration 0.5, extent 1, timer 0.25 gives
        // normalized 0.5 and y about -0.707. Both values must be positive, which also avoids
        // dividing by zero.
        if (kb || m_knockback_timer > 0.0f)
        {
            if (m_knockback_extent > 0.0f && m_knockback_duration > 0.0f)
            {
                float normalized = Mathf.Clamp01(m_knockback_timer / m_knockback_duration);
                float y = -Mathf.Sin(normalized * Mathf.PI * 0.5f) * m_knockback_extent;
                m_hero_visual.localPosition = new Vector3(0.0f, y);
                m_knockback_timer += (kb ? Time.deltaTime : -Time.deltaTime);
                knocked_back = true;
            }
        }

        if (!knocked_back)
        {
            // The bounce moves the whole paddle target, not just the visual: the timer counts down
            // from the duration, and sin(pi * n) dips deepest halfway. Example: duration 0.2,
            // extent 0.1, timer 0.1 gives y = start - 0.1.
            if (m_bounce_timer > 0.0f)
            {
                float normalized = Mathf.Clamp01(1.0f - m_bounce_timer / m_bounce_duration);
                m_target.y = m_starting_y - (Mathf.Sin(normalized * Mathf.PI) * m_bounce_extent);
                m_bounce_timer -= Time.deltaTime;
            }
            else
            {
                m_target.y = m_starting_y;
                m_hero_visual.localPosition = Vector3.zero;
            }
        }

        handle_input();
    }

    /// <summary>
    /// When idle the transform snaps to the target, which applies the bounce height.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_move_direction == MovementDirection.Idle)
        {
            m_transform.position = m_target;
            return;
        }

        if (m_status_effects.is_active(StatusEffectType.Stun) ||
            m_status_effects.is_active(StatusEffectType.Knockback))
        {
            // While stunned or knocked back, the target is pinned to the current position so the
            // paddle does not resume toward an old target afterwards.
            m_target = m_transform.position;
            return;
        }

        float abs_dir_x = Mathf.Abs(m_target.x - m_transform.position.x);

        m_smoothing_time += Time.deltaTime;

        bool slowed = m_status_effects.is_active(StatusEffectType.Slow);
        // Stepped motion is used when the target is beyond the tether distance, during the
        // smoothing period after a touch, or while slowed; otherwise the paddle follows the target
        // directly.
        if (abs_dir_x > DRAG_TETHER_THRESHOLD || m_smoothing_time < m_smoothing_duration || slowed)
        {
            // Speed grows with distance. Example: range 10, distance 5, exponent 2 gives 0.25;
            // with speeds 2 to 10 that is 4 units/s, or 0.08 over a 0.02 s step.
            float normalized = abs_dir_x / m_movement_range;
            normalized = Mathf.Pow(normalized, m_speed_smoothing_exponent);
            float speed = Mathf.Lerp(m_min_speed, m_max_speed, normalized) * Time.deltaTime;

            if (slowed)
            {
                speed *= m_status_effects.SlowFactor;
            }

            // If this step would reach or pass the target, the paddle snaps to it and goes idle
            // instead of overshooting.
            if (speed >= abs_dir_x)
            {
                m_transform.position = m_target;
                m_move_direction = MovementDirection.Idle;
            }
            else
            {
                Vector3 pos = m_transform.position;
                pos.y = m_target.y;
                if (m_move_direction == MovementDirection.Right)
                {
                    pos += Vector3.right * speed;
                }
                else
                {
                    pos -= Vector3.right * speed;
                }
                m_transform.position = pos;
            }
        }
        else
        {
            m_smoothing_time = 0.0f;
            m_transform.position = m_target;
        }
    }

    /// <summary>
    /// Captures the starting height used for every re-centring, and reads ColliderTop once from the
    /// collider bounds.
    /// </summary>
    private void Awake()
    {
        MonoBehaviourSingleton<Paddle>.Instance = this;

        m_transform = transform;
        m_starting_y = m_transform.position.y;
        m_target = m_transform.position;

        ColliderTop = m_paddle_collider.bounds.max.y;
        m_animation = m_hero_visual.GetComponent<Animation>();

        BallManager.on_ball_state_changed_event += on_ball_state_changed_listener;
        LevelBase.on_all_objectives_complete_event += on_all_objectives_complete_listener;
        LevelManager.on_level_setup_start_event += on_level_setup_start_listener;
        LevelManager.on_level_setup_complete_event += on_level_setup_complete_listener;
        LevelManager.on_level_quit_event += on_level_quit_listener;
        PowerUpBase.on_power_up_activation_start_event += on_power_up_activation_start_listener;
        PowerUpBase.on_power_up_activation_complete_event += on_power_up_activation_complete_listener;
        PowerUpBase.on_power_up_deactivated_event += on_power_up_deactivated_listener;
        PowerUpManager.on_power_up_toggled_event += on_power_up_toggled_listener;

        m_status_effects.set_up();
        // Also hides the magnet effect object.
        IsMagnetic = false;
    }

    private enum MovementDirection
    {
        Idle,
        Left,
        Right
    };
    /// <summary>
    /// Written by handle_input and read by FixedUpdate to choose the step sign.
    /// </summary>
    private MovementDirection m_move_direction = MovementDirection.Idle;

    [SerializeField]
    private BoxCollider2D m_paddle_collider = null;
    [SerializeField]
    private Transform m_launch_transform_center = null;
    [SerializeField]
    private Transform m_launch_transform_left = null;
    [SerializeField]
    private Transform m_launch_transform_right = null;
    [SerializeField]
    private Transform m_hero_visual = null;

    [SerializeField]
    private DynamicDifficultyFloat m_collider_length = null;

    [SerializeField]
    private float m_bounce_extent = 0.0f;
    [SerializeField]
    private float m_bounce_duration = 0.0f;
    [SerializeField]
    private float m_knockback_extent = 0.0f;
    [SerializeField]
    private float m_knockback_duration = 0.0f;

    /// <summary>
    /// Largest tilt of the impact normal, reached at either end of the paddle.
    /// </summary>
    [SerializeField]
    private float m_reflection_arc_radians = 0.0f;
    /// <summary>
    /// Values above 1 keep normals near vertical around the centre and steepen them toward the
    /// ends.
    /// </summary>
    [SerializeField]
    private float m_reflection_normal_exponent = 0.0f;

    /// <summary>
    /// Full horizontal travel, centred on x = 0; also the distance that gives maximum speed.
    /// </summary>
    [SerializeField]
    private float m_movement_range = 0.0f;

    [SerializeField]
    private float m_min_speed = 0.0f;
    [SerializeField]
    private float m_max_speed = 0.0f;
    [SerializeField]
    private float m_smoothing_duration = 0.0f;
    [SerializeField]
    private float m_speed_smoothing_exponent = 0.0f;

    /// <summary>
    /// Swipe distance is divided by this before shortening effects; zero or less disables recovery
    /// swipes.
    /// </summary>
    [SerializeField]
    private float m_status_recovery_factor = 0.0f;
    [SerializeField]
    private float m_recovery_swipe_threshold = 0.0f;

    [SerializeField]
    private GameObject m_fx_explosive_barrel = null;
    [SerializeField]
    private GameObject m_fx_magic_missile = null;
    [SerializeField]
    private GameObject m_fx_magnet_paddle = null;
    [SerializeField]
    private GameObject m_fx_multi_ball = null;
    [SerializeField]
    private GameObject m_fx_slow_field = null;

    [SerializeField]
    private StatusEffectController m_status_effects = null;

    [SerializeField]
    private AnimationClip m_anim_idle = null;
    [SerializeField]
    private AnimationClip m_anim_walk_left = null;
    [SerializeField]
    private AnimationClip m_anim_walk_right = null;
    [SerializeField]
    private AnimationClip m_anim_cast_spell_loop = null;
    [SerializeField]
    private AnimationClip m_state_knockback = null;
    [SerializeField]
    private AnimationClip m_anim_stun = null;

    [SerializeField]
    private float m_direction_change_cooldown = 0.0f;

    private const float DRAG_TETHER_THRESHOLD = 3.5f;   // Treat dragging as tethering within this extent

    private Transform m_transform = null;
    /// <summary>
    /// x comes from input and y from the bounce; FixedUpdate moves the transform toward it.
    /// </summary>
    private Vector2 m_target = Vector2.zero;
    private float m_bounce_timer = 0.0f;
    /// <summary>
    /// Runs up while knockback is active and back down after, clamped against the duration when
    /// used.
    /// </summary>
    private float m_knockback_timer = 0.0f;
    private float m_starting_y = 0.0f;
    /// <summary>
    /// Reset on each new touch so the paddle moves smoothly for a short time before following the
    /// finger directly.
    /// </summary>
    private float m_smoothing_time = 0.0f;
    private Animation m_animation = null;

    /// <summary>
    /// Start and last x of the current recovery stroke.
    /// </summary>
    private float m_status_recovery_swipe_start = 0.0f;
    private float m_status_recovery_swipe_pos = 0.0f;

    private bool m_is_magnetic = false;
    /// <summary>
    /// Balls caught by the magnet, waiting for the next new touch.
    /// </summary>
    private List<Ball> m_attached_balls = new List<Ball>(10);

    private List<GameObject> m_pending_loot = new List<GameObject>(10);

    private float m_direction_change_cooldown_remaining = 0.0f;
}
