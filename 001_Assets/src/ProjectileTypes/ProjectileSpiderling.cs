/*
 * Homes normally until within a vertical distance of its target, then plays a leap animation and
 * waits out the leap duration. After that it retargets with pinpoint homing to a point offset from
 * the paddle's launch transform, rescales its speed, and loops a travel-to-death animation. All of
 * this runs inside the vertical-distance homing override, which returns false whenever a required
 * reference is missing or the target is still too far. reset clears both leap flags.
 */
using UnityEngine;

public class ProjectileSpiderling : ProjectileMeshAnimated
{
  [SerializeField] private float                      m_vertical_distance_to_search_player;
  [SerializeField] private AnimationControllerSimple  m_animation_start_leap_at_player;
  [SerializeField] private AnimationControllerSimple  m_animation_travel_to_death;
  [SerializeField] private float                      m_offset_behind_paddle;
  [SerializeField] private float                      m_leap_duration;
  [SerializeField] private float                      m_speed_post_leap;

  private bool m_leap_animation_ended;
  private bool m_leap_animation_started;

  public override void reset()
  {
    base.reset();

    m_leap_animation_ended   = false;
    m_leap_animation_started = false;
  }

  protected override bool on_handle_vertical_distance_homing_approximately(float vertical_distance_to_target)
  {
    Transform launch_transform = MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter;
    if (launch_transform == null) {
      return false;
    }

    if (m_mesh == null) {
      return false;
    }

    if (m_mesh.Animation == null) {
      return false;
    }

    if (m_animation_travel_to_death == null) {
      return false;
    }

    if (m_animation_start_leap_at_player == null) {
      return false;
    }

    if (vertical_distance_to_target > m_vertical_distance_to_search_player) {
      return false;
    }

    // The flag keeps the leap animation from restarting, since this override is entered
    // repeatedly.
    if (!m_leap_animation_started) {
      m_animation_start_leap_at_player.play_animation(m_mesh.Animation, m_leap_duration, 0.0f);
      m_leap_animation_started = true;
    }

    // Sets the ended flag once m_leap_duration has elapsed through GameHelper.wait_while_paused.
    GameHelper.wait_while_paused(
      this, 
      ()=> { 
        m_leap_animation_ended = true; 
      }, 
      m_leap_duration
    );

    // Returns true while the leap plays out, so the projectile does not change course yet.
    if (!m_leap_animation_ended) {
      return true;
    }

    Vector3 target_position = launch_transform.position;
    // The target point sits m_offset_behind_paddle above the launch transform on the y axis.
    target_position.y += m_offset_behind_paddle;
    Transform target_transform = MonoBehaviourSingleton<ProjectileManager>.Instance.get_projectile_target_object(target_position);

    HomingType = ProjectileHomingType.PinPoint;
    Target     = target_transform;
    // Keeps the direction and sets the speed: velocity (3, 4) with post-leap speed 10 becomes (6,
    // 8).
    m_base_velocity = m_base_velocity.normalized * m_speed_post_leap;

    m_animation_travel_to_death.play_animation(m_mesh.Animation, -1f, 0f);

    return true;
  }
}
