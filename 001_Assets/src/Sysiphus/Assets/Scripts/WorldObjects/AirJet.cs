using System.Collections.Generic;
using UnityEngine;

// The wind of an air jet: a strip of cells in front of the jet, as many as its range, that pushes
// the balls inside it along the jet's direction. The strip is the jet's trigger collider.
public class AirJet : MonoBehaviour
{
  [SerializeField]
  private BoxCollider2D m_collider = null;

  private Vector2 m_force = Vector2.zero;

  private List<Ball> m_balls = new List<Ball>(10);

  public Vector2 Force
  {
    set { m_force = value; }
  }

  public void reset()
  {
    m_force = Vector2.zero;
    m_balls.Clear();

    resize(WorldObjectDirection.None, 0);
  }

  // Lays the strip over the range cells that follow the jet's own cell in the direction.
  public void resize(WorldObjectDirection direction, int range)
  {
    Vector2 direction_vector = get_direction_vector(direction);
    float length = range * Cell.SIZE;

    m_collider.size = new Vector2(direction_vector.x != 0f ? length : Cell.SIZE,
                                  direction_vector.y != 0f ? length : Cell.SIZE);
    m_collider.offset = direction_vector * ((Cell.SIZE + length) * 0.5f);
    m_collider.enabled = range > 0;
  }

  private static Vector2 get_direction_vector(WorldObjectDirection direction)
  {
    switch (direction)
    {
      case WorldObjectDirection.Down:
        return new Vector2(0f, -1f);

      case WorldObjectDirection.Up:
        return new Vector2(0f, 1f);

      case WorldObjectDirection.Left:
        return new Vector2(-1f, 0f);

      case WorldObjectDirection.Right:
        return new Vector2(1f, 0f);
    }

    return Vector2.zero;
  }

  // Whether the ball still touches the strip, as it does from the moment the trigger reports it.
  private bool contains(Ball ball)
  {
    Bounds bounds = m_collider.bounds;
    Vector3 position = ball.Position;
    float radius = ball.Collider.radius;

    return position.x + radius >= bounds.min.x && position.x - radius <= bounds.max.x &&
           position.y + radius >= bounds.min.y && position.y - radius <= bounds.max.y;
  }

  private void OnTriggerEnter2D(Collider2D other)
  {
    var ball = other.GetComponent<Ball>();

    if (ball != null && !m_balls.Contains(ball))
      m_balls.Add(ball);
  }

  // The balls are pushed while they are in the strip; one that has left it is let go.
  private void FixedUpdate()
  {
    if (Main.IsWorldPaused)
      return;

    for (int i = m_balls.Count - 1; i >= 0; --i)
    {
      Ball ball = m_balls[i];

      if (ball == null || !ball.gameObject.activeInHierarchy || !m_collider.enabled || !contains(ball))
      {
        m_balls.RemoveAt(i);
        continue;
      }

      ball.add_impulse(m_force * Time.deltaTime);
    }
  }
}
