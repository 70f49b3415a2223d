/*
 * Moves a pooled 2D ball by hand and works out every bounce itself instead of leaving it to
 * physics. FixedUpdate advances the ball's position, reflects it off the left, right and top
 * edges, and stops it while world-object hits are waiting. The collision callbacks sort contacts
 * by layer: paddle and projectile hits are handled at once, while world-object hits are queued and
 * then resolved in Update, which applies damage, reflects or boosts the ball, and clears the
 * queue. Speed comes from an acceleration curve driven by the longer of the elapsed run time and a
 * boost timer. Power-up flags set the damage bonus and choose which visual set is shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(CircleCollider2D))]
public class Ball : MovingObjectBase, IPoolResource
{
    /// <summary>
    /// Groups the visuals, optional behaviour object and trail for one power-up effect value, so
    /// all of them can be switched together between inactive, idle-preview and in-play.
    /// </summary>
    [Serializable]
    private class PowerUpDefinition
    {
        public enum State
        {
            Inactive,
            Idle,
            InPlay,
        }

        [SerializeField]
        private PowerUpBall.EffectType m_power_up_effect_type;

        [SerializeField]
        private GameObject m_visual_idle;

        [SerializeField]
        private GameObject m_visual_in_play;

        [SerializeField]
        private TrailRenderer m_trail_renderer;

        [SerializeField]
        private GameObject m_behaviour;

        /// <summary>
        /// -1 means the trail's configured time has not been read yet; after the first read it
        /// holds that time, so the trail can be restored after being hidden.
        /// </summary>
        private float m_trail_time = -1;

        public PowerUpBall.EffectType PowerUpEffectType
        {
            get { return m_power_up_effect_type; }
        }

        public GameObject VisualInPlay
        {
            get { return m_visual_in_play; }
        }

        public GameObject VisualIdle
        {
            get { return m_visual_idle; }
        }

        public GameObject Behaviour
        {
            get { return m_behaviour; }
        }

        /// <summary>
        /// Shows at most one of the idle and in-play visuals; Inactive hides both. The behaviour
        /// object and the trail are on only in InPlay.
        /// </summary>
        public void toggle(State state)
        {
            m_visual_idle.SetActive(state == State.Idle);
            m_visual_in_play.SetActive(state == State.InPlay);

            if (m_behaviour != null)
            {
                m_behaviour.SetActive(state == State.InPlay);
            }

            toggle_trail_renderer(state == State.InPlay);
        }

        public void toggle_trail_renderer(bool active)
        {
            if (m_trail_renderer == null)
            {
                return;
            }

            // The trail is hidden by setting its time to 0, so the real time must be cached before
            // the first change or it would be lost.
            if (m_trail_time == -1)
            {
                m_trail_time = m_trail_renderer.time;
            }

            m_trail_renderer.time = active ? m_trail_time : 0;
        }
    }

    /// <summary>
    /// How far the ball is pulled back along its travel direction when it is placed at a
    /// world-object contact, so it does not sit exactly on the surface.
    /// </summary>
    private const float COLLISION_OFFSET_DISTANCE = 0.05f;
    /// <summary>
    /// World-object hits recorded during physics callbacks and resolved in the next Update; while
    /// this list is not empty, FixedUpdate keeps the ball still.
    /// </summary>
    private List<Collision2D> m_pending_collisions = new List<Collision2D>(4);

    [SerializeField]
    private AnimationCurve m_acceleration_curve;

    [SerializeField]
    private float m_minimum_paddle_bounce_angle;

    [SerializeField]
    private float m_minimum_world_object_angle;

    [SerializeField]
    private float m_max_bounce_angle_adjustment;

    [SerializeField]
    private float m_bounce_angle_adjustment_delay;

    [SerializeField]
    private float m_max_assistance_angle;

    [SerializeField]
    private int m_assistance_threshold;

    [SerializeField]
    private int m_assistance_threshold_angle;

    [SerializeField]
    private int m_damage_base;

    [SerializeField]
    private bool m_debug_lines;

    [SerializeField]
    private PowerUpDefinition[] m_power_up_visuals;

    /// <summary>
    /// Static events raised for every ball instance, so listeners get the ball that was launched or
    /// lost.
    /// </summary>
    public static event Action<Ball> on_ball_launched_event;
    public static event Action<Ball> on_ball_lost_event;

    /// <summary>
    /// Position of an edge bounce found in FixedUpdate; Update uses it for the angle adjustment,
    /// sound and effect, then sets it back to null.
    /// </summary>
    private Vector3? m_last_world_impact = null;

    private Rigidbody2D m_rigidbody;

    /// <summary>
    /// The acceleration timer counts up while the ball moves freely; the boost timer is set by
    /// world objects and counts down. Speed uses the larger of the two.
    /// </summary>
    private float m_acceleration_time;
    private float m_boost_decay_modifier;
    private float m_boost_time;

    private float m_min_speed;
    private float m_max_speed;
    private float m_speed;

    private float m_radius;

    private float m_max_x;
    private float m_min_x;
    private float m_max_y;
    private float m_min_y;

    /// <summary>
    /// Kept offset from the paddle's launch point while the ball is held by a magnetic paddle; only
    /// x is set.
    /// </summary>
    private Vector3 m_target_offset = Vector2.zero;

    /// <summary>
    /// Countdown started on launch and on each paddle bounce. While it is positive,
    /// add_bounce_adjustment may steer the ball toward a target; once it reaches zero or less,
    /// random angle changes are used instead.
    /// </summary>
    private float m_bounce_adjustment_time;

    private bool m_is_idle;
    private Transform m_target;

    /// <summary>
    /// Active effects decide damage and in-play visuals; preview effects only decide the idle
    /// visuals while the ball waits to be launched.
    /// </summary>
    private PowerUpBall.EffectType m_active_power_up_effects;
    private PowerUpBall.EffectType m_preview_power_up_effects;

    public int BouncesSinceDamagedObject { get; private set; }
    public int DamageModifier { get; private set; }

    public int ResourceID { get; set; }

    public int PaddleBounces { get; private set; }

    public CircleCollider2D Collider { get; private set; }

    public float AccelerationDuration { get; private set; }

    /// <summary>
    /// For example, with acceleration time 4 and boost time 7, this returns 7, so a boost can push
    /// speed above what elapsed time alone would give.
    /// </summary>
    public float AccelerationTime
    {
        get { return Mathf.Max(m_acceleration_time, m_boost_time); }
    }

    public int DamageTotal
    {
        get { return m_damage_base + DamageModifier; }
    }

    public bool IsAnyPowerUpActive
    {
        get { return m_active_power_up_effects != PowerUpBall.EffectType.None; }
    }

    /// <summary>
    /// The damage bonus rises to the power-up's damage only when its effect is not already active,
    /// and it never goes down here. For example, a bonus of 2 and a new effect with damage 1 leave
    /// the bonus at 2.
    /// </summary>
    public void apply_power_up(PowerUpBall power_up)
    {
        if ((m_active_power_up_effects & power_up.Effect) == 0)
        {
            DamageModifier = Mathf.Max(DamageModifier, power_up.Damage);
        }
        
        m_active_power_up_effects |= power_up.Effect;

        // A definition shows in-play only when its effect value equals the whole combined flag
        // set, so after two different effects are added, only a definition for that exact
        // combination is shown.
        Array.ForEach(m_power_up_visuals, x => x.toggle(x.PowerUpEffectType == m_active_power_up_effects ? PowerUpDefinition.State.InPlay : PowerUpDefinition.State.Inactive));
    }

    public bool is_power_up_active(PowerUpBall power_up)
    {
        return (m_active_power_up_effects & power_up.Effect) != 0;
    }

    /// <summary>
    /// is_attached keeps the acceleration time gained so far, so a ball released from a magnetic
    /// paddle does not drop back to minimum speed. The boost timer is always cleared.
    /// </summary>
    public void launch(Vector2 direction, bool is_attached = false)
    {
        if (!is_attached)
        {
            m_acceleration_time = 0f;
        }

        m_boost_time = 0f;
        m_is_idle = false;
        m_target = null;

        Collider.enabled = true;

        // Acceleration duration and boost decay are read from BallManager on each launch, so
        // changes there take effect at the next launch.
        AccelerationDuration = MonoBehaviourSingleton<BallManager>.Instance.BallAccelerationTime.Value;
        m_boost_decay_modifier = MonoBehaviourSingleton<BallManager>.Instance.BallBoostDecayModifier.Value;
        m_base_velocity = direction.normalized;
        evaluate_speed();

        // Starts the assistance window again, so bounces right after launch use targeted steering
        // rather than random angles.
        m_bounce_adjustment_time = m_bounce_angle_adjustment_delay;

        PaddleBounces = 0;

        // The preview flags are cleared and the visuals switch to in-play for the active effects.
        // The preview only applies while the ball is idle.
        m_preview_power_up_effects = PowerUpBall.EffectType.None;
        Array.ForEach(m_power_up_visuals, x => x.toggle(x.PowerUpEffectType == m_active_power_up_effects ? PowerUpDefinition.State.InPlay : PowerUpDefinition.State.Inactive));


        MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.EventBallLaunchedDefault);

        if(on_ball_launched_event != null)
        {
            on_ball_launched_event(this);
        }
    }

    /// <summary>
    /// Puts the ball back in its idle pooled state: position, speed and timers at zero, the bonus
    /// and all effect flags cleared, and queued hits dropped.
    /// </summary>
    public void reset()
    {
        m_pending_collisions.Clear();

        m_transform.position = Vector2.zero;
        m_base_velocity = Vector2.zero;

        m_speed = 0f;
        m_acceleration_time = 0f;
        m_boost_time = 0f;

        m_is_idle = true;
        DamageModifier = 0;

        // Only definitions whose effect is None show their idle visual after a reset; all other
        // definitions are hidden.
        foreach (PowerUpDefinition definition in m_power_up_visuals)
        {
            if (definition.PowerUpEffectType == PowerUpBall.EffectType.None)
            {
                definition.toggle(PowerUpDefinition.State.Idle);
            }
            else
            {
                definition.toggle(PowerUpDefinition.State.Inactive);
            }
        }

        m_active_power_up_effects = PowerUpBall.EffectType.None;
        m_preview_power_up_effects = PowerUpBall.EffectType.None;
    }

    /// <summary>
    /// Changes the direction but keeps the current speed. If the impulse cancels the velocity
    /// exactly, the result stays zero, because Normalize leaves a zero vector as zero.
    /// </summary>
    public void add_impulse(Vector2 impulse)
    {
        m_base_velocity += impulse;
        m_base_velocity.Normalize();
        m_base_velocity *= m_speed;
    }

    /// <summary>
    /// Progress is AccelerationTime divided by AccelerationDuration, capped at 1, and passed
    /// through the curve. For example, duration 10 and time 5 give progress 0.5. If the duration is
    /// 0 or less, progress stays 0 and the curve's start value is used.
    /// </summary>
    private void evaluate_speed()
    {
        float progress = 0f;
        if(AccelerationDuration > 0f)
        {
            progress = Mathf.Min((AccelerationTime / AccelerationDuration), 1f);
        }

        m_speed = Mathf.Lerp(m_min_speed, m_max_speed, m_acceleration_curve.Evaluate(progress));
        m_base_velocity.Normalize();
        m_base_velocity *= m_speed;
    }

    /// <summary>
    /// Makes the flight angle measured from the horizontal at least the configured minimum, so the
    /// ball cannot move almost flat. For a paddle hit it also forces upward travel.
    /// </summary>
    private void constrain_bounce_angle(bool is_paddle = false)
    {
        // Despite its name, this is the horizontal axis, pointing the same way as the ball's x
        // movement, so the Acos below gives the angle above or below horizontal.
        Vector2 up = Vector2.right;
        if(m_base_velocity.x < 0f)
        {
            up = -up;
        }

        float minimum = is_paddle ? m_minimum_paddle_bounce_angle : m_minimum_world_object_angle;
        float minimum_radians = minimum * Mathf.Deg2Rad;
        float current = Mathf.Acos(Vector2.Dot(m_base_velocity.normalized, up));
        
        // For example, with a minimum of 20 degrees, travel at 10 degrees becomes a unit vector at
        // 20 degrees, about (0.94, 0.34) before the x sign is restored, and is then scaled by the
        // speed.
        if (current < minimum_radians || (is_paddle && m_base_velocity.y < 0f))
        {
            // Wall and object bounces keep their vertical sign. Mathf.Sign returns 1 for 0, so
            // perfectly flat travel turns upward.
            float vertical_direction = is_paddle ? 1f : Mathf.Sign(m_base_velocity.y);

            m_base_velocity.x = Mathf.Cos(minimum_radians);
            m_base_velocity.y = Mathf.Sin(minimum_radians) * vertical_direction;

            if (up.x < 0f)
            {
                m_base_velocity.x = -m_base_velocity.x;
            }

            m_base_velocity *= m_speed;
        }
    }

    /// <summary>
    /// Called from Update when the ball falls below the fail line. The ball resets to idle before
    /// listeners hear that it was lost.
    /// </summary>
    private void on_fail_zone()
    {
        reset();

        MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.EventBallLost);

        if(on_ball_lost_event != null)
        {
            on_ball_lost_event(this);
        }
    }

    /// <summary>
    /// Ignores contacts while the ball is moving up, so repeated Stay callbacks after a bounce do
    /// not bounce it again.
    /// </summary>
    private void handle_collision_paddle(Collision2D collision)
    {
       
        if (m_base_velocity.y > 0f)
        {
            return;
        }

        MonoBehaviourSingleton<Paddle>.Instance.on_ball_collision(this);

        // If the ball has sunk into the paddle, it is lifted to a quarter radius above the
        // collider top before the new direction is set.
        if (Position.y < MonoBehaviourSingleton<Paddle>.Instance.ColliderTop)
        {
            Vector3 pos = Position;
            pos.y = MonoBehaviourSingleton<Paddle>.Instance.ColliderTop + (m_radius * 0.25f);
            Position = pos;
        }

        // A magnetic paddle catches the ball: the collider is turned off, FixedUpdate then follows
        // m_target plus the x offset, and trails are hidden until the next launch.
        if (MonoBehaviourSingleton<Paddle>.Instance.IsMagnetic)
        {
            Collider.enabled = false;
            m_target = MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter;
            m_target_offset = new Vector3(m_transform.position.x - m_target.position.x, 0, 0);
            Array.ForEach(m_power_up_visuals, x => x.toggle_trail_renderer(false));
            return;
        }

        // The outgoing direction comes from the paddle's normal at the impact point. Steering and
        // angle limits are then applied, and the assistance countdown restarts after they are
        // applied.
        Vector2 normal = MonoBehaviourSingleton<Paddle>.Instance.get_impact_normal(Position);
        m_base_velocity = normal * m_speed;

        add_bounce_adjustment();
        constrain_bounce_angle(true);
        m_bounce_adjustment_time = m_bounce_angle_adjustment_delay;

        PaddleBounces++;
        BouncesSinceDamagedObject++;

        evaluate_speed();
    }


    /// <summary>
    /// Only queues the hit and moves the ball to the contact point; damage and reflection happen
    /// later in handle_pending_collisions.
    /// </summary>
    private void handle_collision_world_object(Collision2D collision)
    {
        // A Stay callback for an object that is already queued is ignored, so each object is
        // handled once per resolve.
        if(m_pending_collisions.FindIndex(c => c.gameObject == collision.gameObject) >= 0)
        {
            return;
        }

        Cell cell = CollisionHelper.get_collision_cell(collision);
        Vector2 original_normal = collision.contacts[0].normal;

        #region Multi Collision Check
        // For a diagonal normal on a box, meaning a corner hit, the neighbouring cells in the
        // normal's x and y directions are checked. If both hold other objects, the contact is
        // ignored.
        BoxCollider2D box_collider = collision.collider as BoxCollider2D;
        if (box_collider != null)
        {
            if (!Mathf.Approximately(original_normal.x, 0f) && !Mathf.Approximately(original_normal.y, 0f))
            {
                int col_add = (int)Mathf.Sign(original_normal.x);
                int row_add = (int)Mathf.Sign(original_normal.y);

                WorldObjectBase horizontal = LevelCells.get_world_object(cell.Column + col_add, cell.Row);
                WorldObjectBase vertical = LevelCells.get_world_object(cell.Column, cell.Row + row_add);

                WorldObjectBase col_object = collision.collider.GetComponent<WorldObjectBase>();


                if (horizontal != null && vertical != null && horizontal != col_object && vertical != col_object)
                {
                    return;
                }
            }
        }
        #endregion

        bool reflect = true;
        Vector2 direction = m_base_velocity.normalized;

        // Box normals are snapped to the nearest axis before the facing test, so corner contacts
        // count as side hits. The placement below still uses the raw contact normal.
        if(box_collider != null)
        {
            original_normal = MathHelper.nearest_axis(original_normal);
        }
        // A hit is queued only when the ball is moving into the surface, meaning the dot product
        // is negative. Contacts while moving away are skipped.
        reflect = Vector2.Dot(original_normal, direction) < 0;

        if (reflect)
        {
            m_pending_collisions.Add(collision);
            m_rigidbody.velocity = Vector2.zero;

            Vector2 normal = collision.contacts[0].normal;

            // The ball's centre is placed one radius out along the normal from the contact point,
            // then pulled back slightly along its direction of travel.
            Vector2 offset = (normal * m_radius) - (direction * COLLISION_OFFSET_DISTANCE);
            m_transform.position = collision.contacts[0].point + offset;
        }
    }

    private void handle_collision_world_bounds(Collision2D collision)
    {

    }

    /// <summary>
    /// Damages the projectile right away. The ball reflects only if the projectile survives the
    /// hit, or if it asks for a reflection and the ball has no damage bonus.
    /// </summary>
    private void handle_collision_projectile(Collision2D collsiion)
    {
        // Skips contacts where the ball is already moving away from the projectile's surface.
        if(Vector2.Dot(collsiion.contacts[0].normal, m_base_velocity) >= 0f)
        {
            return;
        }

        ProjectileBase projectile = collsiion.gameObject.GetComponent<ProjectileBase>();
        if(projectile == null)
        {
            return;
        }

        bool reflect = (projectile.DestroyOnApplyDamage == false || (projectile.ShouldBallReflect == true && DamageModifier == 0)) && Vector2.Dot(collsiion.contacts[0].normal, m_base_velocity) < 0;

        DamageEventData damage = new DamageEventData()
        { Culprit = this, Amount = DamageTotal, Direction = (Vector2)(projectile.Position - m_transform.position), Normal = collsiion.contacts[0].normal };
        projectile.apply_damage(damage);
        
        if(reflect)
        {
            reflect_off_normal(collsiion.contacts[0].point, collsiion.contacts[0].normal);
        }
    }

    /// <summary>
    /// Changes the direction without changing its length, and only keeps the change if both
    /// velocity components keep their sign. Mathf.Sign treats 0 as positive.
    /// </summary>
    private void add_bounce_adjustment()
    {
        // Boss levels get no steering and no random angle changes.
        if(MonoBehaviourSingleton<LevelManager>.Instance.CurrentLevelDefinition.LevelType == LevelType.DestroyBoss)
        {
            return;
        }

        // During the assistance window, steering applies only once few Vitality.One objects
        // remain. For example, with a threshold of 3 and 5 objects left, nothing changes until the
        // countdown runs out.
        if(m_bounce_adjustment_time > 0f && MonoBehaviourSingleton<WorldObjectManager>.Instance.get_spawned_object_count(Vitality.One) > m_assistance_threshold)
        {
            return;
        }

        Vector2 adjusted;

        // After the countdown ends, each bounce is rotated by a random angle between -max and +max
        // degrees.
        if(m_bounce_adjustment_time <= 0f)
        {
            float angle = UnityEngine.Random.Range(-m_max_bounce_angle_adjustment, m_max_bounce_angle_adjustment);
            angle *= Mathf.Deg2Rad;

            adjusted = MathHelper.rotate(m_base_velocity, angle);
        }
        else
        {
            // Steering looks for the closest Vitality.One object within the threshold angle of the
            // current heading, then turns toward its centre by a random amount up to the max
            // assistance angle. A max magnitude change of 0 keeps the speed.
            WorldObjectBase focus = MonoBehaviourSingleton<WorldObjectManager>.Instance.get_closest_object(m_transform.position, m_base_velocity, Vitality.One, m_assistance_threshold_angle);
            if(focus == null)
            {
                return;
            }

            Vector3 target = focus.Center - Position;
            float angle = UnityEngine.Random.Range(0f, m_max_assistance_angle);

            adjusted = Vector3.RotateTowards(m_base_velocity, target, angle * Mathf.Deg2Rad, 0f);
        }
    
        if ((Mathf.Sign(m_base_velocity.x) == Mathf.Sign(adjusted.x)) && (Mathf.Sign(m_base_velocity.y) == Mathf.Sign(adjusted.y)))
        {
            m_base_velocity = adjusted;
        }
    }

    /// <summary>
    /// Runs from Update and resolves the hits queued during physics, then empties the queue so
    /// FixedUpdate lets the ball move again.
    /// </summary>
    private void handle_pending_collisions()
    {
        // The assistance countdown runs down every frame, even when nothing is queued.
        m_bounce_adjustment_time -= Time.deltaTime;

        if (m_pending_collisions.Count == 0)
        {
            return;
        }

        // Snapshot of the velocity before any of this frame's reflections, so every queued hit
        // fixes its normal against the same incoming direction.
        Vector2 remaining_velocity = m_base_velocity;

        foreach (Collision2D collision in m_pending_collisions)
        {
            // Objects turned off since the hit was queued, for example destroyed by an earlier
            // entry in this loop, are skipped.
            if (!collision.gameObject.activeInHierarchy)
            {
                continue;
            }

            Vector2 collision_normal = collision.contacts[0].normal;
            bool reflect = true;

            bool should_bounce = false;
            WorldObjectBase world_object = collision.gameObject.GetComponent<WorldObjectBase>();
            should_bounce = do_world_object_damage(world_object, collision,remaining_velocity, ref reflect, ref collision_normal);
            if(!should_bounce)
            {
                continue;
            }

            if (reflect)
            {
                // The world object may change the velocity itself and return a boost time. A
                // positive boost time replaces the boost timer and updates the speed; otherwise a
                // normal reflection is used.
                float boostTime = world_object.reflect_and_boost(ref m_base_velocity, this);
                if (boostTime > 0f)
                {
                    m_boost_time = boostTime;
                    evaluate_speed();
                }
                else
                {
                    reflect_off_normal(collision.contacts[0].point, collision_normal);
                }
            }
        }
        // The queue is cleared even when entries were skipped, so no hit is handled in a later
        // frame.
        m_pending_collisions.Clear();
    }

    /// <summary>
    /// Returns false only when the collided object has no WorldObjectBase. Otherwise it applies
    /// damage, decides whether the ball reflects, and updates the bounce counter through the ref
    /// arguments.
    /// </summary>
    private bool do_world_object_damage(WorldObjectBase world_object, Collision2D collision, Vector3 original_velocity, ref bool reflect, ref Vector2 collision_normal)
    {
        if(world_object == null)
        {
            return false;
        }
        // The collision normal is replaced with one corrected for this object and the incoming
        // velocity. That normal is used for the damage event and for the reflection.
        collision_normal = CollisionHelper.fix_world_object_normal(world_object, collision, original_velocity);

        DamageEventData damage = new DamageEventData()
        { Culprit = this, Amount = DamageTotal, Direction = m_base_velocity, Normal = collision_normal, ContactPoint = collision.contacts[0].point };
        int health_prior = world_object.CurrentHP;
        // A hit is lethal when the HP left after DamageTotal would be 0 or less. Without a damage
        // bonus, such objects are handed to the manager to be doomed instead of damaged directly.
        bool lethal = world_object.CurrentHP - DamageTotal <= 0;

        if (lethal && world_object.ShouldDoomOnLethalDamage && DamageModifier == 0)
        {
            MonoBehaviourSingleton<WorldObjectManager>.Instance.doom_world_object(world_object, damage.DamageType);
        }
        else
        {
            world_object.apply_damage(damage);
        }



        // For objects of Vitality.One or higher, the ball passes through only if its damage bonus
        // is at least the vitality's integer value and the object's HP is now 0. Otherwise it
        // reflects.
        if (world_object.Vitality >= Vitality.One)
        {
            reflect = DamageModifier < (int)world_object.Vitality || world_object.CurrentHP > 0;
        }

        // The counter resets only when HP actually dropped. A hit that does no damage counts as
        // another bounce without damage.
        if (health_prior > world_object.CurrentHP)
        {
            BouncesSinceDamagedObject = 0;
        }
        else
        {
            BouncesSinceDamagedObject++;
        }

        // A reflection is kept only if the ball is still moving into the corrected normal.
        if(reflect)
        {
            reflect = Vector2.Dot(collision_normal, m_base_velocity.normalized) < 0;
        }

        return true;
    }

    /// <summary>
    /// Mirrors the velocity about the normal, then applies the same steering and world-object
    /// minimum angle used for edge bounces.
    /// </summary>
    private void reflect_off_normal(Vector3 collision_contact_point, Vector3 collision_normal)
    {
        m_base_velocity = MathHelper.reflect(m_base_velocity, collision_normal);
        add_bounce_adjustment();
        constrain_bounce_angle(false);
    }

    /// <summary>
    /// Conditional("DEBUG") removes calls to this method from builds without the DEBUG symbol.
    /// Awake also turns the lines off in non-debug builds.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private void debug_draw_velocity(Vector2 position, Color color, bool invert = false)
    {
        if(m_debug_lines)
        {
            Debug.DrawRay(position, m_base_velocity * 0.25f * (invert ? -1f : 1f), color, 2.5f);
        }
    }

    [System.Diagnostics.Conditional("DEBUG")]
    private void debug_draw_lines(Vector2 collision_position, Vector2 collision_normal)
    {
        if (m_debug_lines)
        {
            Debug.DrawRay(collision_position, collision_normal * 2.5f, Color.magenta, 2.5f);
        }
    }

    /// <summary>
    /// Updates only the idle visuals, and only for an active ball that is waiting to launch.
    /// Power-ups that do not affect the ball are ignored.
    /// </summary>
    private void on_power_up_toggled_listener(PowerUpBase power_up, bool active)
    {
        if(!gameObject.activeSelf || !m_is_idle)
        {
            return;
        }

        PowerUpBall power_up_ball = power_up as PowerUpBall;
        if(power_up_ball == null)
        {
            return;
        }

        // XOR flips the toggled effect, then every currently active ball power-up is ORed back in,
        // so the preview always includes the active ones.
        m_preview_power_up_effects ^= power_up_ball.Effect;

        MonoBehaviourSingleton<PowerUpManager>.Instance.
        PowerUps.FindAll(x => x.IsActive && x as PowerUpBall != null).
        ForEach(y => m_preview_power_up_effects |= (y as PowerUpBall).Effect);

        // Like the in-play check, the idle visual appears only for the definition whose effect
        // equals the whole preview flag set.
        Array.ForEach(m_power_up_visuals, x => x.toggle(x.PowerUpEffectType == m_preview_power_up_effects ? PowerUpDefinition.State.Idle : PowerUpDefinition.State.Inactive));
    } 

    /// <summary>
    /// Handles both Enter and Stay callbacks. Idle balls and contacts with no points are ignored.
    /// </summary>
    private void on_collision_enter_or_stay(Collision2D collision)
    {
        if (m_is_idle || collision == null || collision.contacts == null || collision.contacts.Length == 0)
        {
            return;
        }

        // The speed is updated before any handler runs, so reflections use the current
        // acceleration.
        evaluate_speed();

        GameObject collided = collision.gameObject;

        if (collided.layer == LayerDefinitions.WorldObject)
        {
            handle_collision_world_object(collision);
        }
        else if (collided.layer == LayerDefinitions.WorldBounds)
        {
            handle_collision_world_bounds(collision);
        }
        else if (collided.layer == LayerDefinitions.Projectile)
        {
            handle_collision_projectile(collision);
        }
        else if (collided.layer == LayerDefinitions.Paddle)
        {
            handle_collision_paddle(collision);
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        on_collision_enter_or_stay(collision);
    }

    private void OnCollisionStay2D(Collision2D collision)
    {
        on_collision_enter_or_stay(collision);
    }

    /// <summary>
    /// Handles the results of the previous physics steps: edge impacts, falling out of the play
    /// area, and queued world-object hits, in that order.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (m_is_idle || Main.IsWorldPaused)
        {
            return;
        }

        // An edge bounce recorded in FixedUpdate gets its angle adjustment and feedback here, once
        // per impact.
        if (m_last_world_impact != null)
        {
            add_bounce_adjustment();
            constrain_bounce_angle(false);
            MonoBehaviourSingleton<SoundManager>.Instance.play_sound(SoundType.ImpactWorldEdge);
            MonoBehaviourSingleton<VisualEffectsManager>.Instance.spawn_visual_effect(VisualEffectImpactType.WorldEdge, m_last_world_impact.Value);
            m_last_world_impact = null;
        }

        // Below the fail line the ball is lost and reset, and queued hits in that frame are not
        // resolved.
        if (m_transform.position.y < m_min_y)
        {
            on_fail_zone();
        }
        else
        {
            handle_pending_collisions();
        }

        // z follows y at one tenth. For example, y 5 gives z 0.5.
        Vector3 pos = m_transform.position;
        pos.z = pos.y * 0.1f;
        m_transform.position = pos;
    }

    /// <summary>
    /// Moves the ball itself with MovePosition, using a predicted next position. Idle or paused
    /// balls, and balls waiting on queued hits, are held still.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_is_idle || Main.IsWorldPaused)
        {
            m_rigidbody.velocity = Vector2.zero;
            return;
        }

        // While held by a magnetic paddle, the ball follows the launch point, and its timers stay
        // frozen.
        if (m_target != null)
        {
            m_transform.position = m_target.position + m_target_offset;
            m_rigidbody.velocity = Vector2.zero;
        }
        else
        {
            // The boost drains at the BallManager decay rate and never goes below 0. For example,
            // a rate of 2 empties a 1-second boost in 0.5 seconds.
            m_acceleration_time += Time.deltaTime;
            m_boost_time -= Time.deltaTime * m_boost_decay_modifier;
            m_boost_time = Mathf.Max(m_boost_time, 0f);

            if (m_pending_collisions.Count > 0)
            {
                m_rigidbody.velocity = Vector2.zero;
                return;
            }

            bool colliding_world_bounds = false;
            float x = m_rigidbody.position.x + (Velocity.x * Time.deltaTime);
            float y = m_rigidbody.position.y + (Velocity.y * Time.deltaTime);

            // Bounces off the side edges only when the predicted x is past an edge and the ball is
            // moving outward. Clamping and stepping again with the flipped velocity brings it back
            // inside.
            if ((x < m_min_x && m_base_velocity.x < 0f) || (x > m_max_x && m_base_velocity.x > 0f))
            {
                m_base_velocity.x *= -1f;
                x = Mathf.Clamp(x, m_min_x, m_max_x) + (Velocity.x * Time.deltaTime);

                colliding_world_bounds = true;
            }

            // Only the top edge reflects. There is no bottom edge; falling below m_min_y is
            // handled as a lost ball in Update.
            if (y > m_max_y && m_base_velocity.y > 0f)
            {
                m_base_velocity.y *= -1f;
                y = m_max_y + (m_base_velocity.y * Time.deltaTime);

                colliding_world_bounds = true;
            }

            // Records the impact for Update, counts a bounce without damage, and updates the
            // speed.
            if (colliding_world_bounds)
            {
                m_last_world_impact = new Vector3(x, y, 0f);
                BouncesSinceDamagedObject++;
                evaluate_speed();
            }

            m_rigidbody.MovePosition(new Vector2(x, y));
        }
    }

    private void OnDestroy()
    {
        PowerUpManager.on_power_up_toggled_event -= on_power_up_toggled_listener;
    }

    /// <summary>
    /// Reads the speed limits and the level edges once. Bounds set here do not follow edges that
    /// move later.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        m_min_speed = ABVariables.BALL_SPEED_MIN.Value;
        m_max_speed = ABVariables.BALL_SPEED_MAX.Value;

        m_is_idle = true;
        m_rigidbody = GetComponent<Rigidbody2D>();
        Collider = collider2D.GetComponent<CircleCollider2D>();

        m_radius = Collider.radius;
        // Each edge is moved inward by the ball's radius, so the bounds can be compared with the
        // ball's centre. m_min_y is the fail zone plus the radius.
        m_max_x = MonoBehaviourSingleton<LevelManager>.Instance.EdgeRight.transform.position.x - (m_radius);
        m_min_x = MonoBehaviourSingleton<LevelManager>.Instance.EdgeLeft.transform.position.x + (m_radius);
        m_max_y = MonoBehaviourSingleton<LevelManager>.Instance.EdgeTop.transform.position.y - (m_radius);
        m_min_y = MonoBehaviourSingleton<LevelManager>.Instance.FailZone.transform.position.y + m_radius;

        // Subscribes to a static event; OnDestroy unsubscribes so the manager does not keep
        // calling a destroyed ball.
        PowerUpManager.on_power_up_toggled_event += on_power_up_toggled_listener;


        // Debug rays stay off in non-debug builds even if they are enabled in the inspector.
        if(!Debug.isDebugBuild)
        {
            m_debug_lines = false;
        }
    }
}
