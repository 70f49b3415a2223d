/*
 * Computes a position along a list of points from elapsed time, with no scene object involved.
 * update adds time, turns it into RawT between 0 and 1 over the duration, and reverses it while
 * ping-ponging. It then evaluates the chosen shape: straight segments, straight segments at even
 * speed by distance, or a midpoint-smoothed quadratic Bezier that Arc also uses. Finally it
 * applies the wrap mode to set completion and wrap the time. init or set_points supplies the
 * points before update.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathBaseSimple
{
    private float m_distance;
    private float m_current_time;
    private bool m_is_pinging;
    private PathType m_path_type = PathType.Linear;
    private WrapMode m_wrap_mode = WrapMode.Once;
    private float m_duration = 1f;

    public PathBaseSimple(PathType path_type, WrapMode wrap_mode = WrapMode.Once)
    {
        m_path_type = path_type;
        m_wrap_mode = wrap_mode;
    }

    public List<Vector3> Points
    {
        get;
        set;
    }

    public float RawT
    {
        get;
        private set;
    }

    public bool IsComplete
    {
        get;
        private set;
    }

    public Vector3 init(List<Vector3> points, float duration, PathType path_type, WrapMode wrap_mode = WrapMode.Once)
    {
        m_path_type = path_type;
        m_wrap_mode = wrap_mode;
        m_current_time = 0f;
        return (set_points(points, duration));
    }

    public Vector3 set_points(List<Vector3> points, float duration)
    {
        // The summed segment length is recomputed only here, not when Points is assigned directly.
        m_duration = duration;
        Points = points;

        m_distance = 0f;
        for (int i = 0; i < (points.Count - 1); i++)
        {
            m_distance += Vector3.Distance(points[i], points[i + 1]);
        }

        // Returns the position at the current time without advancing it.
        return update(0f);
    }

    public Vector3 set_time(float time)
    {
        m_current_time = time;
        return update(0f);
    }

    public Vector3 reset_to_beginning()
    {
        m_current_time = 0f;
        return evaluate(0f);
    }

    public Vector3 update(float delta_time)
    {
        m_current_time += delta_time;
        // For example, duration 2 and time 0.5 give 0.25, or 0.75 while ping-ponging back.
        RawT = Mathf.Clamp01(m_current_time / m_duration);

        if (m_is_pinging)
        {
            RawT = 1f - RawT;
        }

        Vector3 position = evaluate(RawT);
        check_for_complete();
        return position;
    }

    private Vector3 evaluate(float raw_t)
    {
        if (Points == null
            || Points.Count == 0)
        {
            return Vector3.zero;
        }

        if (m_path_type == PathType.Bezier || m_path_type == PathType.Arc)
        {
            return evaluate_bezier(raw_t);
        }
        else if (m_path_type == PathType.Linear)
        {
            return evaluate_linear(raw_t);
        }
        else if (m_path_type == PathType.LinearUniform)
        {
            return evaluate_linear_uniform(raw_t);
        }

        return Points[0];
    }

    private Vector3 evaluate_linear(float raw_t)
    {
        // Count-1 segments share t evenly; clamping the index to Count-2 makes t = 1 the end of
        // the last segment. With 3 points, t 0.75 gives raw 1.5, which is halfway between points 1
        // and 2.
        raw_t *= Points.Count - 1;
        int a_index = Mathf.Clamp(Mathf.FloorToInt(raw_t), 0, Points.Count - 2);
        float interp_t = raw_t - a_index;
        Vector3 a = Points[a_index];
        Vector3 b = Points[a_index + 1];

        return Vector3.Lerp(a, b, interp_t);
    }

    private Vector3 evaluate_linear_uniform(float raw_t)
    {
        // Coincident points give zero length, so the first point is returned.
        if (m_distance == 0f)
        {
            return Points[0];
        }

        // Walks the segments until the target distance falls inside one; segment lengths 3 and 1
        // with t 0.5 give distance 2, two units along the first segment.
        float dist = raw_t * m_distance;
        float current_dist = 0f;
        for (int i = 0; i < (Points.Count - 1); i++)
        {
            Vector3 a = Points[i];
            Vector3 b = Points[i + 1];
            float d = Vector3.Distance(a, b);
            if (dist <= (current_dist + d))
            {
                return (a + (b - a).normalized * (dist - current_dist));
            }

            current_dist += d;
        }

        // Reached when rounding leaves dist beyond the summed segment lengths.
        return GameHelper.last(Points);
    }

    /// <summary>
    /// Uses the same scheme as BezierPath: Count segments, a straight half-segment at each end, and
    /// quadratics between neighbouring midpoints with each inner point as the control.
    /// </summary>
    private Vector3 evaluate_bezier(float raw_t)
    {
        raw_t *= Points.Count;

        int t_i = Mathf.Clamp(Mathf.FloorToInt(raw_t), 0, Points.Count - 1);
        float interp_t = raw_t - t_i;
        Vector3 start_pos = Vector3.zero;
        Vector3 end_pos = Vector3.zero;

        if (t_i == 0)
        {
            start_pos = Points[0];
            end_pos = (Points[1] + Points[0]) * 0.5f;
            return Vector3.Lerp(start_pos, end_pos, interp_t);
        }
        else if (t_i == Points.Count - 1)
        {
            int end_index = Points.Count - 1;
            start_pos = (Points[end_index - 1] + Points[end_index]) * 0.5f;
            end_pos = Points[end_index];
            return Vector3.Lerp(start_pos, end_pos, interp_t);
        }

        start_pos = (Points[t_i - 1] + Points[t_i]) * 0.5f;
        end_pos = (Points[t_i + 1] + Points[t_i]) * 0.5f;
        Vector3 control_pos = Points[t_i];
        return bezier_interpolate(start_pos, end_pos, control_pos, interp_t);
    }

    private Vector3 bezier_interpolate(Vector3 start, Vector3 end, Vector3 control, float t)
    {
        float dt = 1f - t;

        return (dt * dt * start + 2f * dt * t * control + t * t * end);
    }

    private void check_for_complete()
    {
        // Recomputed on every update; an empty path counts as complete at once.
        IsComplete = false;

        if (Points == null
            || Points.Count == 0)
        {
            IsComplete = true;
        }
        else if (m_wrap_mode == WrapMode.Once
                 || m_wrap_mode == WrapMode.ClampForever)
        {
            // Once and ClampForever finish at the end; time keeps growing, so RawT stays clamped
            // at 1.
            if (m_current_time >= m_duration)
            {
                IsComplete = true;
                evaluate(1f);
            }
        }
        else if (m_wrap_mode == WrapMode.Default
                 || m_wrap_mode == WrapMode.Clamp)
        {
            if (m_current_time >= m_duration)
            {
                IsComplete = true;
                evaluate(0f);
            }
        }
        else if (m_wrap_mode == WrapMode.PingPong)
        {
            if (m_current_time >= m_duration)
            {
                // Ping-pong never completes: at the duration the direction flips and the overshoot
                // carries over, so duration 1 and time 1.2 becomes 0.2, giving RawT 0.8 on the way
                // back.
                m_is_pinging = !m_is_pinging;
                m_current_time -= m_duration;
                evaluate(1f);
            }
            else if (m_current_time <= 0f)
            {
                // Time at or below zero, as with the update(0) in set_points after init, clears
                // the reverse direction.
                m_is_pinging = false;
                evaluate(0f);
            }
        }
        else if (m_wrap_mode == WrapMode.Loop)
        {
            if (m_current_time >= m_duration)
            {
                // Loop restarts from zero and drops any overshoot past the duration.
                m_current_time = 0f;
                evaluate(1f);
            }
        }
    }
}
