/*
 * Plays a one-shot crack animation whose timing comes from the clip length and the projectile's
 * speed, shakes the camera at spawn if both shake settings are positive, and removes itself
 * through ProjectileManager after that same time. A missing animation or controller, or a
 * zero-length clip, destroys it at once. The empty FixedUpdate stops base movement from running.
 */
using UnityEngine;

public class ProjectileMinotaurCrack : ProjectileBase
{
  [SerializeField] private Animation              m_animation;
  [SerializeField] private AnimationControllerSimple m_animation_controller;

  [SerializeField] private float m_fade_duration;
  [SerializeField] private float m_shake_intensity;
  [SerializeField] private float m_shake_duration;

  public override void on_spawned(ProjectileSpawnPayload payload)
  {
    base.on_spawned(payload);

    start_projectile();

    if (m_shake_intensity > 0.0f && m_shake_duration > 0.0f) {
      MonoBehaviourSingleton<CameraShaker>.Instance.shake(m_shake_intensity, m_shake_duration);
    }
  }

  private void start_projectile()
  {
    if (m_animation == null) {
      destroy_projectile();
      return;
    }

    if (m_animation_controller == null) {
      destroy_projectile();
      return;
    }

    float velocity_magnitude = Velocity.magnitude;

    float original_animation_duration = m_animation_controller.AnimationClipLength;
    if (original_animation_duration == 0.0f) {
      destroy_projectile();
      return;
    }

    float modified_animation_duration = original_animation_duration;
    // Subtracts the fade only if time is left over: clip 2 and fade 0.5 give 1.5, while a fade of
    // 3 keeps 2.
    float modified_animation_m_fade_duration = modified_animation_duration - m_fade_duration;
    modified_animation_duration = modified_animation_m_fade_duration > 0.0f
    ? modified_animation_m_fade_duration
    : modified_animation_duration;

    // Divides by the speed: 1.5 at speed 3 gives 0.5.
    float animation_speed = modified_animation_duration / velocity_magnitude;

    m_animation_controller.play_animation(m_animation, animation_speed, 0.0f);

    // Destruction is scheduled after the same value passed to play_animation.
    GameHelper.wait_while_paused(this, destroy_projectile, animation_speed);
  }

  private void destroy_projectile()
  {
    MonoBehaviourSingleton<ProjectileManager>.Instance.destroy(this);
  }

  /// <summary>
  /// Overridden empty, so ProjectileBase.FixedUpdate never runs for this projectile.
  /// </summary>
  protected override void FixedUpdate()
  {
  }
}
