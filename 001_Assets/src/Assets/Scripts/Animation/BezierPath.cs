/*
 * Moves a target transform along a smooth curve built from a chain of points stored in this
 * object's local space. The points can be posed in the editor through child control-point objects
 * or driven at runtime by play. validate_transforms rebuilds the children, refresh_points copies
 * their positions into m_points, and refresh_transforms copies the array back onto them. play
 * stores a set of Options and snaps the endpoints to the requested start and end. A coroutine then
 * advances t from T_Start to T_End over Duration seconds, placing the target on each step and
 * firing the play and finished events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class BezierPath : MonoBehaviour
{
    /// <summary>
    /// Per-play settings passed to play or reset_to_beginning; the path keeps its own struct copy,
    /// so handlers added to the caller's value after that call are not seen.
    /// </summary>
    public struct Options
    {
        /// <summary>
        /// Start and End hold either a Transform or a boxed Vector3 in world space; each becomes a
        /// path-local point through InverseTransformPoint, and a value of any other type is
        /// ignored.
        /// </summary>
        public object Start;
        public object End;
        public Vector3 JitterStart;
        public Vector3 JitterWaypoints;
        public Vector3 JitterEnd;
        /// <summary>
        /// Optional limits of t within the 0 to 1 range of the whole curve; null means 0 and 1.
        /// </summary>
        public float? T_Start;
        public float? T_End;
        public float Duration;
        /// <summary>
        /// When true, the end point is read again from End while the target is on the last curved
        /// segment, so a moving Transform can be followed.
        /// </summary>
        public bool IsEndMoving;
        public bool FaceNextPoint;
        public bool LookAtPath;

        public event Action OnPlayEvent;
        public event Action OnFinishedEvent;

        internal void execute_on_play_event()
        {
            if (OnPlayEvent != null)
            {
                OnPlayEvent();
            }
        }

        internal void execute_on_finished_event()
        {
            if (OnFinishedEvent != null)
            {
                OnFinishedEvent();
            }
        }
    }

    private const string CONTROL_POINT = "ControlPoint";

    //How many points there are on the path.
    [SerializeField]
    [Range(3, 40)]
    private int m_num_points = 3;

    //The stored  t, this can be used to serialize the current position on the path. 
    [Range(0f, 1f)]
    [SerializeField]
    private float m_t;

    [HideInInspector]
    [SerializeField]
    private Vector3[] m_points;

    [SerializeField]
    [HideInInspector]
    private List<Transform> m_transforms = null;

    [SerializeField]
    private Vector3 m_jitter_start = Vector3.zero;

    [SerializeField]
    private Vector3 m_jitter_waypoints = Vector3.zero;

    [SerializeField]
    private Vector3 m_jitter_end = Vector3.zero;

    /// <summary>
    /// Options of the current play; replaced with a default value when the play finishes, which
    /// also drops its event handlers.
    /// </summary>
    private Options m_options = new Options();

    [SerializeField]
    private Transform m_target = null;

    [SerializeField]
    private bool m_look_at_path;

    [SerializeField]
    private float m_duration = 0f;

    public bool Playing
    {
        get;
        private set;
    }

    public float Duration
    {
        // A positive option duration wins over the serialized one; when both are zero the
        // coroutine uses one second.
        get { return (m_options.Duration > 0f ? m_options.Duration : m_duration); }
    }

    public Vector3[] Points
    {
        get
        {
            return m_points;
        }

        // Assigning the array also resizes the path to its length, then rebuilds the child points
        // if the count changed and moves them to the new positions.
        set
        {
            m_points = value;
            m_num_points = m_points.Length;
            refresh_transforms();
        }
    }

    public Transform Target
    {
        get { return m_target; }
        set { m_target = value; }
    }

    /// <summary>
    /// Makes every component of the start and waypoint jitter non-negative.
    /// </summary>
    public void validate_jitter()
    {
        MathHelper.abs(ref m_jitter_start);
        MathHelper.abs(ref m_jitter_waypoints);
    }

    /// <summary>
    /// Returns early when the array and child list exist and their counts agree; otherwise rebuilds
    /// the list from the children, deleting strays and extras and creating missing points.
    /// </summary>
    public void validate_transforms(bool use_transforms = true)
    {
        const string CHILD_CONTROL_POINT = CONTROL_POINT;
        if (m_points != null && m_transforms != null && m_num_points == m_transforms.Count)
        {
            return;
        }

        m_transforms = new List<Transform>();
        // The search includes inactive children and this object's own transform, which is removed
        // on the next line.
        m_transforms.AddRange(GetComponentsInChildren<Transform>(true));
        m_transforms.Remove(transform);

        //Clean up fields
        for (int i = 0; i < m_transforms.Count; i++)
        {
            // A child survives only when its name starts with the control-point prefix and it
            // carries a BezierControlPoint; destroyed entries compare equal to null and are
            // dropped by the RemoveAll below.
            if (m_transforms[i].name.IndexOf(CHILD_CONTROL_POINT) != 0
                || m_transforms[i].GetComponent<BezierControlPoint>() == null)
            {
                DestroyImmediate(m_transforms[i].gameObject);
            }
        }

        m_transforms.RemoveAll(x => x == null);
        // Name order sets point order; the two-digit suffix keeps ControlPoint09 before
        // ControlPoint10 across the 3 to 40 range.
        m_transforms.Sort((x, y) => x.name.CompareTo(y.name));
        // Surplus points are destroyed; for example, five children with m_num_points at 3 lose the
        // last two by name.
        for (int i = m_num_points; i < m_transforms.Count; i++)
        {
            DestroyImmediate(m_transforms[i].gameObject);
        }


        m_transforms.RemoveAll(x => x == null);

        for (int i = 0; i < m_num_points; i++)
        {
            if (i >= m_transforms.Count)
            {
                // A new point is named after its index and placed at this object's origin via
                // reset_locals.
                GameObject point_object = new GameObject(CHILD_CONTROL_POINT + i.ToString("00"));
                point_object.transform.parent = transform;
                GameHelper.reset_locals(point_object.transform);

                point_object.AddComponent<BezierControlPoint>().BezierPath = this;
                m_transforms.Add(point_object.transform);
            }
        }
    }

    //Evaluate the curve (in local space) at the point defined by t.
    public Vector3 get_position(float t)
    {
        Vector3 position = Vector3.zero;
        Vector3 direction = Vector3.zero;
        evaluate(t, out position, out direction);
        return position;
    }

    /// <summary>
    /// Needs at least m_num_points entries in m_transforms; each point's scale and rotation are
    /// reset so that only its position carries data.
    /// </summary>
    public void refresh_points()
    {
        m_points = new Vector3[m_num_points];
        for (int i = 0; i < m_num_points; i++)
        {
            m_transforms[i].localScale = Vector3.one;
            m_transforms[i].localRotation = Quaternion.identity;
            m_points[i] = m_transforms[i].transform.localPosition;
        }
    }

    public void refresh_transforms()
    {
        validate_transforms();
        for (int i = 0; i < m_num_points; i++)
        {
            m_transforms[i].localScale = Vector3.one;
            m_transforms[i].localRotation = Quaternion.identity;
            m_transforms[i].transform.localPosition = m_points[i];
        }
    }

    /// <summary>
    /// Sets the endpoints and places the target at t = 0; endpoint jitter is applied only while
    /// Playing is true.
    /// </summary>
    public void reset_to_beginning(Options bezier_params)
    {
        m_options = bezier_params;
        refresh_start();
        refresh_end();
        evaluate(0f);
    }

    public void play(Options bezier_params)
    {
        this.gameObject.SetActive(true);
        // Stopping earlier coroutines ends any play in progress before the new options replace the
        // old ones.
        StopAllCoroutines();
        reset_to_beginning(bezier_params);
        StartCoroutine(play_coroutine());
    }

    /// <summary>
    /// Does nothing when neither option jitter nor serialized waypoint jitter is set; option jitter
    /// takes precedence.
    /// </summary>
    private void apply_waypoint_jitter()
    {
        if (m_jitter_waypoints == Vector3.zero
            && m_options.JitterWaypoints == Vector3.zero)
        {
            return;
        }

        //Go through waypoints and jitter them. Don't jitter end points because that messes up position state.
        for (int i = 1; i < (m_num_points - 1); i++)
        {
            // Each interior point restarts from its child's position before jitter, so repeated
            // plays do not pile up offsets.
            m_points[i] = m_transforms[i].transform.localPosition;
            if (m_options.JitterWaypoints != Vector3.zero)
            {
                MathHelper.jitter(ref m_points[i], m_options.JitterWaypoints);
            }
            else if (m_jitter_waypoints != Vector3.zero)
            {
                MathHelper.jitter(ref m_points[i], m_jitter_waypoints);
            }
        }
    }

    private void refresh_start()
    {
        if (m_options.Start != null)
        {
            if (m_options.Start is Transform)
            {
                m_points[0] = transform.InverseTransformPoint((m_options.Start as Transform).position);
            }
            else if (m_options.Start is Vector3?)
            {
                m_points[0] = transform.InverseTransformPoint((m_options.Start as Vector3?).Value);
            }
        }

        if (Playing)
        {
            // With no explicit start, the point is first reset from the first child so that jitter
            // applies to the posed position rather than to the previous jittered one.
            if (m_options.Start == null && (m_options.JitterStart != Vector3.zero || m_jitter_start != Vector3.zero))
            {
                m_points[0] = m_transforms[0].transform.localPosition;
            }

            if (m_options.JitterStart != Vector3.zero)
            {
                MathHelper.jitter(ref m_points[0], m_options.JitterStart);
            }
            else if (m_jitter_start != Vector3.zero)
            {
                MathHelper.jitter(ref m_points[0], m_jitter_start);
            }
        }
    }

    private void refresh_end()
    {
        // With no End set nothing changes, not even end jitter.
        if (m_options.End == null)
        {
            return;
        }

        if (m_options.End is Transform)
        {
            m_points[m_points.Length - 1] = transform.InverseTransformPoint((m_options.End as Transform).position);
        }
        else if (m_options.End is Vector3?)
        {
            m_points[m_points.Length - 1] = transform.InverseTransformPoint((m_options.End as Vector3?).Value);
        }

        if (Playing)
        {
            if (m_options.JitterEnd != Vector3.zero)
            {
                MathHelper.jitter(ref m_points[m_points.Length - 1], m_options.JitterEnd);
            }
            else if (m_jitter_end != Vector3.zero)
            {
                MathHelper.jitter(ref m_points[m_points.Length - 1], m_jitter_end);
            }
        }
    }

    private IEnumerator play_coroutine()
    {
        Playing = true;
        m_options.execute_on_play_event();

        // The endpoints are refreshed again now that Playing is true, which applies their jitter.
        refresh_start();
        refresh_end();
        apply_waypoint_jitter();

        // dt is the change in t per second; Duration 2 gives 0.5, so a full 0 to 1 pass takes two
        // seconds.
        float dt = 1f / (Duration > 0f ? Duration : 1f);
        float t = m_options.T_Start != null ? m_options.T_Start.Value : 0f;
        float t_end = m_options.T_End != null ? m_options.T_End.Value : 1f;
        // The do-while evaluates at least once, even when T_Start already lies past T_End.
        do
        {
            evaluate(t);
            t += (Time.deltaTime * dt);
            yield return new WaitForFixedUpdate();
        }
        while (t < t_end);
        // Places the target exactly at t_end after the loop has overshot it.
        evaluate(t_end);

        this.gameObject.SetActive(false);
        Playing = false;
        m_options.execute_on_finished_event();
        m_options = new Options();
    }

    /// <summary>
    /// Without a target there is nothing to move, so the method returns before touching the curve.
    /// </summary>
    private void evaluate(float t)
    {
        if (m_target == null)
        {
            return;
        }

        Vector3 position = Vector3.zero;
        Vector3 direction = Vector3.zero;
        evaluate(t, out position, out direction);
        // The local-space curve position is written straight into the target's localPosition.
        m_target.localPosition = position;
        // LookAtPath turns the target along the tangent; otherwise FaceNextPoint mirrors the x
        // scale, so scale.x 2 with direction.x -0.3 becomes -2.
        if (m_look_at_path || m_options.LookAtPath)
        {
            m_target.rotation = Quaternion.LookRotation(direction);
        }
        else if (m_options.FaceNextPoint)
        {
            Vector3 scale = m_target.localScale;
            m_target.localScale = new Vector3(Mathf.Abs(scale.x) * (direction.x < 0f ? -1f : 1f), scale.y, scale.z);
        }
    }

    //Evaluate the curve (in local space) at the point defined by t.
    private void evaluate(float raw_t, out Vector3 position, out Vector3 direction)
    {
        // There are as many segments as points, each covering 1/N of t. With 3 points, segment 0
        // runs straight from point 0 to the midpoint of points 0 and 1. Segment 1 is a quadratic
        // from that midpoint to the midpoint of points 1 and 2, with point 1 as control. Segment 2
        // runs straight into point 2. For example, t = 0.5 gives raw 1.5, segment 1 and local 0.5.
        raw_t *= m_points.Length;

        // Clamping keeps t = 1 in the last segment, where interp_t becomes 1 and the result is the
        // last point.
        int t_i = Mathf.Clamp(Mathf.FloorToInt(raw_t), 0, m_points.Length - 1);
        float interp_t = raw_t - t_i;
        Vector3 start_pos = Vector3.zero;
        Vector3 end_pos = Vector3.zero;
        Vector3 control_pos = Vector3.zero;

        if (t_i == 0)
        {
            start_pos = m_points[0];
            end_pos = (m_points[1] + m_points[0]) * 0.5f;
            position = Vector3.Lerp(start_pos, end_pos, interp_t);
            direction = end_pos - start_pos;
        }
        else if (t_i == m_points.Length - 1)
        {
            int end_index = m_points.Length - 1;
            start_pos = (m_points[end_index - 1] + m_points[end_index]) * 0.5f;
            end_pos = m_points[end_index];
            position = Vector3.Lerp(start_pos, end_pos, interp_t);
            direction = end_pos - start_pos;
        }
        else
        {
            //if this is the last loop, refresh the end position because it may be following a transform
            if (m_options.IsEndMoving && t_i == m_num_points - 2)
            {
                // Runs while the target is on the last curved segment, just before the straight
                // run into the end point.
                refresh_end();
            }

            // Neighbouring segments share these midpoints, which keeps the path continuous.
            start_pos = (m_points[t_i - 1] + m_points[t_i]) * 0.5f;
            end_pos = (m_points[t_i + 1] + m_points[t_i]) * 0.5f;
            control_pos = m_points[t_i];
            position = bezier_interpolate(start_pos, end_pos, control_pos, interp_t);
            direction = bezier_direction(start_pos, end_pos, control_pos, interp_t);
        }
    }

    /// <summary>
    /// Derivative of the quadratic Bezier, 2(1-t)(control-start) + 2t(end-control), multiplied out.
    /// </summary>
    private Vector3 bezier_direction(Vector3 start, Vector3 end, Vector3 control, float t)
    {
        return ((2f * start - 4f * control + 2f * end) * t + 2f * control - 2f * start);
    }

    /// <summary>
    /// Quadratic Bezier: (1-t)^2 start + 2(1-t)t control + t^2 end.
    /// </summary>
    private Vector3 bezier_interpolate(Vector3 start, Vector3 end, Vector3 control, float t)
    {
        float dt = 1f - t;

        return (dt * dt * start + 2f * dt * t * control + t * t * end);
    }
}
