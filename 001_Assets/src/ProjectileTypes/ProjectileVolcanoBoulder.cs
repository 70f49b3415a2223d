/*
 * Boulder that spawns with its collider off and plays a spawn animation, then after the spawn
 * duration switches to Orbit, enabling the collider and moving effect. FixedUpdate advances
 * m_orbit_percent by deltaTime over the period, wraps it into 0 to 1, and moves the rigidbody to
 * that point on the ellipse given by set_orbit. While the ball is in play the orbit timer counts
 * down; at zero, prepare_for_release schedules the release effect and then release so the boulder
 * leaves at the path's release point. release aims the velocity at the paddle's launch center, and
 * from then on the base FixedUpdate moves it. The path is evaluated every non-paused, non-released
 * step, so set_orbit has to be called before the boulder is stepped.
 */
using System;
using UnityEngine;

public class ProjectileVolcanoBoulder: ProjectileBase
{
  enum State
  {
    None,
    Spawn,
    Orbit,
    ReleasePrep,
    Release
  }

  [SerializeField] private Animation                  m_animation;
  [SerializeField] private AnimationControllerSimple  m_animation_spawn;
  [SerializeField] private AnimationControllerSimple  m_animation_orbiting;

  [SerializeField] private GameObject                 m_moving_effect;
  [SerializeField] private GameObject                 m_release_effect;

  [SerializeField] private float                      m_release_duration;
  [SerializeField] private float                      m_spawn_duration;

  [SerializeField] private float                      m_out_of_bounds_offset;

  public override void on_spawned(ProjectileSpawnPayload payload)
  {
    base.on_spawned(payload);

    m_state = State.Spawn;

    // The collider stays off through the spawn phase; start_orbit turns it back on.
    m_collider.enabled = false;

    if (m_moving_effect != null) {
      m_moving_effect.SetActive(false);
    }

    if (m_release_effect != null) {
      m_release_effect.SetActive(false);
    }

    if (m_animation_spawn != null) {
      m_animation_spawn.init();
      // A positive m_spawn_duration overrides the clip's own duration. The chosen value is both
      // play_animation's second argument and the delay before start_orbit.
      float speed = m_spawn_duration > 0.0f 
      ? m_spawn_duration
      : m_animation_spawn.Duration;
      m_animation_spawn.play_animation(m_animation, speed, 0.0f);

      // Only scheduled when a spawn animation exists; without one the state stays Spawn.
      GameHelper.wait_while_paused(this, start_orbit, speed);
    }

    if (m_animation_orbiting != null) {
      m_animation_orbiting.init();
    }
  }

  public override void reset()
  {
    base.reset();

    m_orbit_path = null;
    m_state      = State.None;
  }
	
  protected override void compute_out_of_bound_limits(float offset)
	{
    base.compute_out_of_bound_limits(offset - m_out_of_bounds_offset);
	}

  public void set_orbit(EllipsePath path, float initial_t, float orbit_period, float orbit_time, bool clockwise)
  {
    m_orbit_path    = path;
    m_orbit_percent = initial_t;
    m_orbit_period  = orbit_period;
    m_orbit_time    = orbit_time;
    if (clockwise) {
      // A negative period means clockwise, so FixedUpdate then decreases the percent.
      m_orbit_period *= -1.0f;
    }
  }

  private void start_orbit()
  {
    m_state = State.Orbit;

    m_collider.enabled = true;

    if (m_moving_effect != null) {
      m_moving_effect.SetActive(true);
    }

    if (m_animation_orbiting != null) {
      // The third argument gets a random value between 0 and the orbit animation's duration.
      float speed_modifier = UnityEngine.Random.Range(0.0f, m_animation_orbiting.Duration);
      m_animation_orbiting.play_animation(m_animation, -1f, speed_modifier);
    }
  }

  private void prepare_for_release()
  {
    m_state = State.ReleasePrep;

    float player_time_delay = 0.0f;
    float release_time_dalay = 0.0f;
    float sign = Mathf.Sign(m_orbit_period);
    float time_to_orbit_release_t = sign > 0.0f ? 0.5f : 0.0f; // Orbit starts t(0.0) at right side of path. t(0.5) is the end of the path and where we release.
    // Example: period 4 and release duration 1 give t = 0.5 − 0.25 = 0.25. At a percent of 0.4, t
    // is already passed, so it moves a lap on to 1.25. The effect delay is (1.25 − 0.4) × 4 = 3.4
    // s, and release comes at 4.4 s, when the percent has wrapped to 0.5.
    float t = time_to_orbit_release_t = time_to_orbit_release_t - (m_release_duration/m_orbit_period);

    if ((sign > 0 && m_orbit_percent > t) || (sign < 0 && m_orbit_percent < t)) {
      t += sign;
      time_to_orbit_release_t += sign;
    }

    // The lap adjustment above keeps this delay from being negative.
    player_time_delay = (t - m_orbit_percent) * m_orbit_period;
    release_time_dalay = player_time_delay + m_release_duration;

    // The release effect turns on m_release_duration seconds before release.
    if (m_release_effect != null) {
      GameHelper.wait_while_paused( 
        this, 
        ()=> { 
          m_release_effect.SetActive(true);
        }, 
        player_time_delay
      );
    }

    GameHelper.wait_while_paused( 
      this, 
      ()=> { 
        release();
      }, 
      release_time_dalay
    );
  }

  private void release()
  {
    m_state = State.Release;

    Vector3 direction = MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position - m_transform.position;
    // Keeps the current speed but points it at the launch center; the cast drops z.
    m_base_velocity = (Vector2)(direction.normalized * m_base_velocity.magnitude);
  }

  protected override void FixedUpdate()
  {
    // While paused, velocity is zeroed and neither the orbit nor the timer advances.
    if (Main.IsWorldPaused) {
      m_rigidbody.velocity = Vector2.zero;
      return;
    }
    
    if (m_state == State.Release) {
      // Handle velocity normally.
      base.FixedUpdate();
      return;
    }

    // The orbit timer only counts down while the ball is in play; ReleasePrep keeps orbiting until
    // release.
    if (m_state == State.Orbit && MonoBehaviourSingleton<BallManager>.Instance.BallState == BallState.InPlay) {
      m_orbit_time -= Time.deltaTime;
      if (m_orbit_time <= 0.0f) {
        prepare_for_release();
      }
    }

    // During Spawn the percent is held, so the boulder sits at its initial_t point.
    if (m_state != State.Spawn) {
      m_orbit_percent += Time.deltaTime / m_orbit_period;
      // Wraps in both directions, e.g. −0.02 becomes 0.98 and 1.03 becomes 0.03.
      if (m_orbit_percent < 0.0f) { 
        m_orbit_percent += 1.0f;
      }
      if (m_orbit_percent >= 1.0f) {
        m_orbit_percent -= 1.0f;
      }
    }

    m_rigidbody.MovePosition(m_orbit_path.evaluate(m_orbit_percent));
  }

  protected override void Awake()
  {
    base.Awake();

    m_collider  = GetComponent<Collider2D>();
    m_rigidbody = GetComponent<Rigidbody2D>();
  }

  private EllipsePath m_orbit_path;

  private float m_orbit_percent;
  private float m_orbit_period;
  private float m_orbit_time;

  private State m_state;

  private Collider2D m_collider;
  private Rigidbody2D m_rigidbody;
}
