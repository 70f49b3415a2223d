/*
 * Draws the aim preview from the paddle's launch point: a circle cast finds the first world bound
 * or world object, the direction is reflected off it once, and the two- or three-point path feeds
 * both a LineRenderer and the child pips that move along it. Pips fade near the end of the path
 * and are tinted by the ball power-ups toggled for preview, which clear when a ball goes into play
 * or the state returns to Idle. Enabling or disabling the object is reported through
 * on_ball_trajectory_toggled_event. BallManager calls set_direction while an accepted touch is
 * held.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BallTrajectory : MonoBehaviour
{
  /// <summary>
  /// Maps one effect combination to the pip color shown when exactly that combination is previewed.
  /// </summary>
  [Serializable]
  class PowerUpDefinition
  {
    [SerializeField]
    private PowerUpBall.EffectType m_power_up_effect_type;

    [SerializeField]
    private Color m_color = new Color();

    public PowerUpBall.EffectType PowerUpEffectType
    {
      get { return m_power_up_effect_type; }
    }

    public Color Color
    {
      get { return m_color; }
    }
  }

  public static event Action<bool> on_ball_trajectory_toggled_event;

  [SerializeField]
  private LineRenderer m_line_renderer;

  [SerializeField]
  private float m_circle_cast_radius;

  [SerializeField]
  private float m_duration;

  [SerializeField]
  private float m_max_distance;

  [SerializeField]
  private float m_fade_distance;

  [SerializeField]
  private PowerUpDefinition[] m_power_up_visuals;

  /// <summary>
  /// Combined preview effects; each toggle event XORs in its effect, so toggling the same power-up
  /// twice cancels out.
  /// </summary>
  private PowerUpBall.EffectType m_preview_power_up_effects;

  private BallTrajectoryPip[] m_pips;

  /* Public Methods */
  public void set_direction(Vector2 direction)
  {
    // Trigger hits are switched off for the cast and the previous global setting restored at the
    // end, so trigger colliders do not stop the preview.
    bool valid_raycast_hits = Physics2D.raycastsHitTriggers;
    Physics2D.raycastsHitTriggers = false;

    direction.Normalize();

    Vector2 origin = (Vector2)MonoBehaviourSingleton<Paddle>.Instance.LaunchTransformCenter.position;

    List<Vector3> points = new List<Vector3>(3);
    points.Add(origin);

    LayerMask mask = (1 << LayerDefinitions.WorldBounds) | (1 << LayerDefinitions.WorldObject);
    RaycastHit2D hit = Physics2D.CircleCast(origin, m_circle_cast_radius, direction.normalized, m_max_distance, mask);

    float remaining_distance = 0.0f;
    if (hit.collider != null)
    {
      // fraction is the hit's share of m_max_distance: max 10 and fraction 0.3 leave 7 units for
      // the reflected segment.
      float distance_to_hit = hit.fraction * m_max_distance;
      remaining_distance = m_max_distance - distance_to_hit;
      // centroid is the circle's centre at contact, keeping the path one radius off the surface.
      points.Add(hit.centroid);

      Vector2 normal = hit.normal;
      // World objects get a corrected normal from CollisionHelper instead of the raw cast normal.
      if (hit.collider.gameObject.layer == LayerDefinitions.WorldObject)
      {
        WorldObjectBase world_object = hit.collider.gameObject.GetComponent<WorldObjectBase>();
        normal = CollisionHelper.fix_world_object_normal(world_object, hit, direction);
      }

      // Reflects only when the direction points into the surface.
      if (Vector2.Dot(normal, direction) < 0)
        direction = MathHelper.reflect(direction, normal);

      points.Add(hit.centroid + direction * remaining_distance);
    }
    else
    {
      points.Add(origin + direction * m_max_distance);
    }

    if (m_line_renderer != null)
    {
      m_line_renderer.SetVertexCount(points.Count);
      for (int i = 0; i < points.Count; ++i)
        m_line_renderer.SetPosition(i, points[i]);
    }

    // Fading starts at total length minus the larger of remaining and fade distance: max 10, hit
    // at 3 (7 remaining), fade 2 gives 3, the bounce point; with no hit it gives 8.
    set_waypoints(points, m_max_distance - Mathf.Max(remaining_distance, m_fade_distance));

    Physics2D.raycastsHitTriggers = valid_raycast_hits;
  }
  
  /* Private Methods */
  private void set_waypoints(List<Vector3> points, float distance)
  {
    if (m_pips == null)
    {
      // Pips are collected on first use and their start times spread evenly over m_duration: five
      // pips with duration 1 start at 0, 0.25, 0.5, 0.75 and 1.
      m_pips = GameHelper.get_components_in_direct_children<BallTrajectoryPip>(transform);

      for (int i = 0; i < m_pips.Length; ++i)
        m_pips[i].init(m_duration * i / (m_pips.Length - 1));
    }

    // The color comes from the entry whose effect equals the whole preview combination.
    Color color = Array.Find(m_power_up_visuals, x => x.PowerUpEffectType == m_preview_power_up_effects).Color;
    // Converted to fractions of the full path: distance 3, fade 2 and max 10 give a fade window of
    // 0.3 to 0.5.
    float start = distance / m_max_distance;
    float end = (distance + m_fade_distance) / m_max_distance;

    for (int i = 0; i < m_pips.Length; ++i)
      m_pips[i].set_values(points, m_duration, start, end, color);
  }

  /***********************
   * Event Methods       *
   ***********************/
  private void on_ball_state_changed_listener(BallState ball_state)
  {
    // Preview effects clear once the ball launches or play ends.
    if (ball_state == BallState.InPlay || ball_state == BallState.Idle)
      m_preview_power_up_effects = PowerUpBall.EffectType.None;
  }

  private void on_power_up_toggled_listener(PowerUpBase power_up, bool active)
  {
    PowerUpBall power_up_ball = power_up as PowerUpBall;
    if (power_up_ball == null)
      return;

    m_preview_power_up_effects ^= power_up_ball.Effect;
  }

  /*********************
   * MonoBehaviour     *
   *********************/
  private void OnEnable()
  {
    if (on_ball_trajectory_toggled_event != null)
      on_ball_trajectory_toggled_event(true);
  }

  private void OnDisable()
  {
    if (on_ball_trajectory_toggled_event != null)
      on_ball_trajectory_toggled_event(false);
  }

  private void Awake()
  {
    BallManager.on_ball_state_changed_event          += on_ball_state_changed_listener;
    PowerUpManager.on_power_up_toggled_event         += on_power_up_toggled_listener;
  }
}
