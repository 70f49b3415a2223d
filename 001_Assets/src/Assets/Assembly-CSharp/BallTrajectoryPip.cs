/*
 * One marker that loops along the trajectory path and fades through a window of its progress.
 * BallTrajectory calls init once with a staggered start time, then set_values whenever the aim
 * changes; Update advances the path each frame and sets alpha from the path's raw progress.
 */
using UnityEngine;
using System.Collections.Generic;

public class BallTrajectoryPip : MonoBehaviour
{
  [SerializeField]
  private SpriteRenderer m_sprite_renderer;

  private PathBaseSimple m_path;
  private Transform m_transform;
  
  private float m_fade_percent_start;
  private float m_fade_percent_end;
  
  /* Public Methods */
  public void init(float inital_time)
  {
    if (m_transform == null)
      m_transform = transform;

    m_path = new PathBaseSimple(PathType.LinearUniform, WrapMode.Loop);
    m_path.set_time(inital_time);
  }

  public void set_values(List<Vector3> points, float duration, float fade_percent_start, float fade_percent_end, Color color)
  {
    m_fade_percent_start = fade_percent_start;
    m_fade_percent_end = fade_percent_end;

    // set_points returns the position at the current time, applied at once so the pip jumps onto
    // the new path.
    m_transform.position = m_path.set_points(points, duration);

    m_sprite_renderer.color = color;
  }

  /* Event Methods */
  private void Update()
  {
    if (m_path == null)
      return;
    
    m_transform.position = m_path.update(Time.deltaTime);

    if (m_sprite_renderer != null)
    {
      float alpha = 1f;
      
      // Alpha is full before the fade window, zero at or past its end, and 1 - p² inside: start
      // 0.3, end 0.5 and RawT 0.4 give p 0.5 and alpha 0.75.
      if (m_path.RawT >= m_fade_percent_end)
      {
        alpha = 0f;
      }
      else if (m_path.RawT > m_fade_percent_start)
      {
        float percent = Mathf.Clamp01((m_path.RawT - m_fade_percent_start) / (m_fade_percent_end - m_fade_percent_start));
        alpha = 1f - percent*percent;
      }

      // Keeps the tint from set_values and replaces only alpha.
      m_sprite_renderer.color = new Color(m_sprite_renderer.color.r, m_sprite_renderer.color.g, m_sprite_renderer.color.b, alpha);
    }
  }
}
